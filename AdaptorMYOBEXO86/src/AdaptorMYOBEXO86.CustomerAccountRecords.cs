/*
 * Fetches a customer's account enquiry records from the accounting database and returns them in an
 * ESDocumentCustomerAccountEnquiry; the other overrides here return fixed "not supported"
 * documents. getCustomerAccountRecords checks the record type, opens a SqlConnection from the
 * adaptor properties and looks up the account in DR_ACCS. It then builds one SQL query for the
 * requested type, reads each row into the matching record list and copies that list into the
 * document. The document starts with an unknown-error status, and each failure path overwrites its
 * message and status. Only a fully successful read sets the success status and attaches records.
 * The running balance for transactions is carried across rows in the shared viewBalance local, so
 * the descending date order of that query matters.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AdaptorMYOBEXO86
{
    public partial class AdaptorMYOBEXO86 : Adaptor
    {

        #region Customer Account Enquiry Records
        /// <summary>
        /// Returns a document in every case, never throws out: the result comes from whichever
        /// branch runs. Those branches are an invalid record type, a connection or lookup failure,
        /// an unknown account, a query failure, or success with one populated record array. Only
        /// the parameter matching recordType is consulted for filtering, and each record type reads
        /// a different table or TRANSTYPE slice. The record type must match one of the six
        /// upper-case names exactly or nothing is queried.
        /// </summary>
        public override ESDocumentCustomerAccountEnquiry getCustomerAccountRecords(string keyCustomerAccountID, string recordType, long beginDate, long endDate, int pageNumber, int numberOfRecords, string outstandingRecords, string searchString, string keyRecordIDs, string searchType)
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get account enquiry records for customer account ID: " + keyCustomerAccountID + " in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            //All records start as error unknown and are changed at different points of logic.
            ESDocumentCustomerAccountEnquiry xmlDoc = new ESDocumentCustomerAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain customer account enquiry records from the accounting/ERP system. Please inform us of this issue.", null);

            // Set to true only after the records query has been read to the end without an
            // exception; it alone decides whether records are attached and the success status is
            // set.
            bool returnBool = false; //True is returned when request was successful.

            //Parameters
            Dictionary<string, string> requestMessages = new Dictionary<string, string>();

            // Declared outside the try blocks so both catch handlers can include the failing SQL
            // text in the logged error.
            string query = "";
            // Only the INVOICE branch adds parameters (search wildcard or record IDs); every other
            // branch builds SQL without placeholders, so the list stays empty for them.
            List<SqlParameter> queryParameters = new List<SqlParameter>();
            // Holds the account balance with its sign flipped, and for TRANSACTION it is reused as
            // the running balance walked backwards through the rows.
            decimal viewBalance = 0;
            // Numeric account number read back from DR_ACCS; the record queries embed it directly
            // in their WHERE clauses and every record's account fields are set from it.
            int accountNumber = 0;

            //Useful epoch to easily convert dates into milliseconds and back into datetime objects
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            //Records
            List<ESDRecordCustomerAccountEnquiryInvoice> invoiceRecords = null;
            // Each list stays null except the one for the requested record type, which lets the
            // row loop and the final packaging pick the right branch by checking both the type and
            // the non-null list.
            ESDRecordCustomerAccountEnquiryInvoice invoiceRecord = null;

            List<ESDRecordCustomerAccountEnquiryOrderSale> orderSaleRecords = null;
            ESDRecordCustomerAccountEnquiryOrderSale orderSaleRecord = null;

            List<ESDRecordCustomerAccountEnquiryTransaction> transactionRecords = null;
            ESDRecordCustomerAccountEnquiryTransaction transactionRecord = null;

            List<ESDRecordCustomerAccountEnquiryBackOrder> backOrderRecords = null;
            ESDRecordCustomerAccountEnquiryBackOrder backOrderRecord = null;

            List<ESDRecordCustomerAccountEnquiryPayment> paymentRecords = null;
            ESDRecordCustomerAccountEnquiryPayment paymentRecord = null;

            List<ESDRecordCustomerAccountEnquiryCredit> creditRecords = null;
            ESDRecordCustomerAccountEnquiryCredit creditRecord = null;

            //Check record type is valid
            if (recordType == "INVOICE" || recordType == "ORDER_SALE" || recordType == "BACKORDER" || recordType == "CREDIT" || recordType == "PAYMENT" || recordType == "TRANSACTION")
            {
                // Covers the connection, the account lookup and query building; failures there end
                // up in the connection-missing handler, while query execution and row reading have
                // their own inner handler.
                try
                {
                    //Connect to data source.
                    SqlConnectionStringBuilder connectionBuilder = new SqlConnectionStringBuilder();
                    // All four connection values come from the adaptor's configured properties, so
                    // a wrong property value shows up as a connection failure rather than a data
                    // error.
                    connectionBuilder.DataSource = properties.getAdaptorProperty("DataSourceURI");
                    connectionBuilder.InitialCatalog = properties.getAdaptorProperty("DataSourceSchema");
                    connectionBuilder.UserID = properties.getAdaptorProperty("DataSourceUserID");
                    connectionBuilder.Password = properties.getAdaptorProperty("DataSourcePassword");
                    SqlConnection connection = new SqlConnection(connectionBuilder.ConnectionString);
                    connection.Open();

                    //Find customer account

                    SqlCommand cmd = new SqlCommand("SELECT ACCNO, BALANCE FROM DR_ACCS WHERE ACCNO = @keyCustomerAccountID ", connection);
                    // The caller's account ID is bound as a parameter here, unlike the later
                    // record queries, which use the converted integer accountNumber.
                    cmd.Parameters.AddWithValue("@keyCustomerAccountID", keyCustomerAccountID);
                    SqlDataReader reader;
                    reader = cmd.ExecuteReader();

                    // No matching row means the account is unknown; that branch closes the reader
                    // and connection and reports invalid data instead of an empty result.
                    if (reader.Read())
                    {

                        // Convert.ToInt32 throws if ACCNO is not numeric, which is caught by the
                        // outer handler and reported as a connection problem.
                        accountNumber = Convert.ToInt32(reader["ACCNO"]);
                        // The stored balance is negated for presentation; a stored BALANCE of 100
                        // becomes a viewBalance of -100.
                        viewBalance = -Convert.ToDecimal(reader["BALANCE"]);
                        // The reader must be closed before another command runs on the same
                        // connection, because a SqlConnection cannot have a second open reader
                        // here.
                        reader.Close();

                        //Get records

                        if (recordType == "INVOICE") //Get invoices
                        {
                            invoiceRecords = new List<ESDRecordCustomerAccountEnquiryInvoice>();

                            string amount = "";
                            // Only the exact lower-case string "true" enables outstanding-only
                            // filtering; any other value, including null, returns all invoices.
                            if (outstandingRecords == "true")
                            {
                                // Limits invoices in SQL to those not fully allocated and with a
                                // positive amount; the row loop applies a second, balance-based
                                // check after rounding.
                                amount = " AND (ALLOCATED != 2 AND AMOUNT > 0) ";
                            }

                            //Filtering search and date
                            string dateFilter = "";
                            // A non-blank search string replaces the date range entirely, so
                            // searching ignores beginDate and endDate.
                            if (!string.IsNullOrWhiteSpace(searchString))
                            {
                                // searchType "referenceRecordID" searches REF1; any other or blank
                                // value searches the invoice number INVNO.
                                if (!string.IsNullOrWhiteSpace(searchType) && searchType == "referenceRecordID")
                                {
                                    dateFilter = " AND REF1 LIKE @searchString ";
                                }
                                else
                                {
                                    dateFilter = " AND INVNO LIKE @searchString ";
                                }
                                // The term is wrapped for a contains match, so "123" becomes
                                // "%123%" and matches any value with 123 inside it.
                                queryParameters.Add(new SqlParameter("@searchString", "%" + searchString + "%"));
                            }
                            else
                            {
                                // The helper's returned clause for the TRANSDATE column is
                                // appended to the WHERE clause as the invoice filter.
                                dateFilter = setAccountingRecordDateClause(beginDate, endDate, "TRANSDATE");
                            }
                            // An explicit ID list takes precedence over both the search string and
                            // the date range, because it overwrites dateFilter.
                            if (!string.IsNullOrWhiteSpace(keyRecordIDs))
                            {
                                string[] invNumbers = keyRecordIDs.Split(',');
                                string invNumbersSql = "";
                                // Clearing drops any @searchString parameter added above, since
                                // the replacement filter no longer references it.
                                queryParameters.Clear();
                                for (int i = 0; i < invNumbers.Length; i++)
                                {
                                    string parameterName = "@keyRecordID" + i;
                                    invNumbersSql += "," + parameterName;
                                    queryParameters.Add(new SqlParameter(parameterName, invNumbers[i]));
                                }
                                // Each ID gets its own numbered placeholder; for keyRecordIDs
                                // "12,15" invNumbersSql is ",@keyRecordID0,@keyRecordID1", and
                                // Substring(1) strips the leading comma to give "IN
                                // (@keyRecordID0,@keyRecordID1)".
                                dateFilter = " AND DR_TRANS.SEQNO IN (" + invNumbersSql.Substring(1) + ") ";
                            }

                            //Get invoice data
                            query = "SELECT DR_TRANS.SEQNO AS INVSEQNO, INVNO, REF1, TRANSDATE, REF2, (DR_TRANS.SUBTOTAL + DR_TRANS.TAXTOTAL), DR_TRANS.TAXTOTAL AS INVTAXTOTAL, DR_TRANS.SUBTOTAL AS INVSUBTOTAL, (AMOUNT - ALLOCATEDBAL), ALLOCATEDBAL, DR_TRANS.DUEDATE AS INVDUEDATE, SO_SEQNO FROM DR_TRANS LEFT JOIN SALESORD_HDR ON (SALESORD_HDR.SEQNO = DR_TRANS.SO_SEQNO) WHERE DR_TRANS.ACCNO = " + accountNumber + " " + dateFilter + " " + amount + " AND TRANSTYPE = 1 ORDER BY TRANSDATE DESC";
                        }
                        else if (recordType == "TRANSACTION") //Get transactions
                        {
                            transactionRecords = new List<ESDRecordCustomerAccountEnquiryTransaction>();

                            // Transactions are filtered by date range only; searchString,
                            // keyRecordIDs and outstandingRecords play no part. The newest-first
                            // ordering is required for the running balance computed in the row
                            // loop.
                            query = "SELECT SEQNO, INVNO, TRANSTYPE, SO_SEQNO, TRANSDATE, AMOUNT FROM DR_TRANS WHERE ACCNO = " + accountNumber + " " + setAccountingRecordDateClause(beginDate, endDate, "TRANSDATE") + " ORDER BY TRANSDATE DESC";

                            //Add closing balance first
                            transactionRecord = new ESDRecordCustomerAccountEnquiryTransaction();
                            // The closing balance row goes first so the list reads from the
                            // current balance backwards; it carries only a description, balance
                            // and language, with no ID or date.
                            transactionRecord.description = "Closing Balance";
                            transactionRecord.balance = viewBalance;
                            transactionRecord.language = WebResultConstants.LANG_EN_AU;
                            transactionRecords.Add(transactionRecord);
                        }
                        else if (recordType == "ORDER_SALE" || recordType == "BACKORDER")
                        {
                            // Order sales and backorders share one query against SALESORD_HDR and
                            // differ only in the WAS_BACKORDERED flag and in whether a search
                            // string is honoured.
                            if (recordType == "BACKORDER")
                            {
                                backOrderRecords = new List<ESDRecordCustomerAccountEnquiryBackOrder>();
                            }
                            else
                            {
                                orderSaleRecords = new List<ESDRecordCustomerAccountEnquiryOrderSale>();
                            }

                            string backOrderQuery = "";
                            if (recordType == "ORDER_SALE")
                            {
                                // Orders are split by the WAS_BACKORDERED flag: 'N' rows become
                                // order sales and 'Y' rows become backorders, so no order appears
                                // in both lists.
                                backOrderQuery += " AND WAS_BACKORDERED='N' ";
                            }
                            else if (recordType == "BACKORDER")
                            {
                                backOrderQuery += " AND WAS_BACKORDERED='Y' ";
                            }

                            string dateFilter = "";
                            if (recordType == "BACKORDER")
                            {
                                // For backorders a search string looks up one order by SEQNO;
                                // order sales have no search and always use the ORDERDATE range.
                                if (!string.IsNullOrWhiteSpace(searchString))
                                {
                                    int searchNumber = -1;
                                    // int.TryParse sets searchNumber to 0 when parsing fails,
                                    // overriding the -1, so a non-numeric search becomes "SEQNO =
                                    // 0".
                                    int.TryParse(searchString, out searchNumber);
                                    dateFilter = " AND SEQNO = " + searchNumber;
                                }
                                else
                                {
                                    dateFilter = setAccountingRecordDateClause(beginDate, endDate, "ORDERDATE");
                                }
                            }
                            else
                            {
                                dateFilter = setAccountingRecordDateClause(beginDate, endDate, "ORDERDATE");
                            }

                            // The LEFT JOIN keeps orders whose SALESNO has no STAFF row; STAFFNAME
                            // is then null and the sales rep name is left unset.
                            query = "SELECT SEQNO, CUSTORDERNO, ORDERDATE, STAFF.NAME AS STAFFNAME FROM SALESORD_HDR LEFT JOIN STAFF ON (STAFF.STAFFNO = SALESORD_HDR.SALESNO) WHERE ACCNO = " + accountNumber + backOrderQuery + dateFilter + " ORDER BY ORDERDATE DESC"; //Get order sales or backorders.
                        }
                        else if (recordType == "CREDIT") //Get credits
                        {
                            creditRecords = new List<ESDRecordCustomerAccountEnquiryCredit>();

                            //Searchstring or daterange
                            string dateFilter = "";
                            // Same rule as backorders: a search string means an exact SEQNO match,
                            // and a non-numeric string parses to 0.
                            if (!string.IsNullOrWhiteSpace(searchString))
                            {
                                int searchNumber = -1;
                                int.TryParse(searchString, out searchNumber);
                                dateFilter = " AND SEQNO = " + searchNumber;
                            }
                            else
                            {
                                dateFilter = setAccountingRecordDateClause(beginDate, endDate, "TRANSDATE");
                            }

                            //Credits are stored in invoice table.
                            query = "SELECT SEQNO, INVNO, REF1, TRANSDATE, REF2, REF3, (SUBTOTAL + TAXTOTAL), TAXTOTAL, SUBTOTAL, AMOUNT, ALLOCATEDBAL, POSTTIME, DUEDATE FROM DR_TRANS WHERE ACCNO = " + accountNumber + " " + dateFilter + "  AND TRANSTYPE = 5 ORDER BY TRANSDATE DESC"; //5 is credit sales.
                        }
                        else if (recordType == "PAYMENT") //Get payments.
                        {
                            // Payments use the same search-or-date rule as credits, then read the
                            // DR_TRANS rows flagged as cash transactions.
                            paymentRecords = new List<ESDRecordCustomerAccountEnquiryPayment>();

                            //Searchstring or daterange
                            string dateFilter = "";
                            if (!string.IsNullOrWhiteSpace(searchString))
                            {
                                int searchNumber = -1;
                                int.TryParse(searchString, out searchNumber);
                                dateFilter = " AND SEQNO = " + searchNumber;
                            }
                            else
                            {
                                dateFilter = setAccountingRecordDateClause(beginDate, endDate, "TRANSDATE");

                            }

                            //Payments are stored in invoice table.
                            query = "SELECT SEQNO, INVNO, REF1, TRANSDATE, REF2, AMOUNT FROM DR_TRANS WHERE ACCNO = " + accountNumber + " " + dateFilter + "  AND TRANSTYPE = 4 ORDER BY TRANSDATE DESC"; //TRANSTYPE 4 = cash
                        }

                        // A new command replaces the lookup command; for every type except INVOICE
                        // the parameter array added is empty.
                        cmd = new SqlCommand(query, connection);
                        cmd.Parameters.AddRange(queryParameters.ToArray());

                        // Failures while executing or reading the query are caught here and
                        // reported as a processing error, and the connection is still closed
                        // below.
                        try
                        {
                            reader = cmd.ExecuteReader();

                            while (reader.Read())
                            {
                                // The type check picks the mapping, and the non-null list check
                                // matches the list created for that type during query building.
                                if (recordType == "INVOICE" && invoiceRecords != null)
                                {
                                    //Get Invoices

                                    invoiceRecord = new ESDRecordCustomerAccountEnquiryInvoice();

                                    //Basic Invoice Info
                                    invoiceRecord.keyInvoiceID = reader["INVSEQNO"].ToString().Trim();
                                    // The key ID is the DR_TRANS sequence number, while invoiceID
                                    // and invoiceNumber both carry the human-facing invoice number
                                    // INVNO.
                                    invoiceRecord.invoiceID = reader["INVNO"].ToString().Trim();
                                    invoiceRecord.invoiceNumber = invoiceRecord.invoiceID;
                                    invoiceRecord.keyCustomerAccountID = accountNumber.ToString();
                                    invoiceRecord.customerAccountCode = invoiceRecord.keyCustomerAccountID;

                                    // DateTime minus the Unix epoch gives elapsed time; a
                                    // TRANSDATE one day after the epoch yields 86,400,000
                                    // milliseconds.
                                    TimeSpan date = Convert.ToDateTime(reader["TRANSDATE"]) - epoch;
                                    invoiceRecord.creationDate = (long)date.TotalMilliseconds;
                                    invoiceRecord.invoiceDate = invoiceRecord.creationDate;
                                    // Columns 5 and 8 are unnamed computed expressions in the
                                    // SELECT (subtotal plus tax, and amount minus allocated), so
                                    // they are read by position and depend on the SELECT column
                                    // order staying fixed.
                                    invoiceRecord.totalIncTax = decimal.Round(Convert.ToDecimal(reader[5]), 2, MidpointRounding.AwayFromZero);
                                    invoiceRecord.totalTax = Convert.ToDecimal(reader["INVTAXTOTAL"]);
                                    invoiceRecord.totalExTax = Convert.ToDecimal(reader["INVSUBTOTAL"]);
                                    // Balance is AMOUNT minus ALLOCATEDBAL rounded to cents with
                                    // midpoints away from zero, so 10.005 becomes 10.01 and
                                    // -10.005 becomes -10.01.
                                    invoiceRecord.balance = decimal.Round(Convert.ToDecimal(reader[8]), 2, MidpointRounding.AwayFromZero);
                                    invoiceRecord.totalPaid = Convert.ToDecimal(reader["ALLOCATEDBAL"]);
                                    invoiceRecord.language = WebResultConstants.LANG_EN_AU;

                                    //Reference to order sale.
                                    if (reader["SO_SEQNO"] != DBNull.Value && reader["SO_SEQNO"].ToString() != "0") {
                                        // Only a non-null SO_SEQNO other than "0" links the
                                        // invoice to a sales order; a zero value is treated as no
                                        // order.
                                        invoiceRecord.referenceKeyID = reader["SO_SEQNO"].ToString().Trim();
                                        invoiceRecord.referenceNumber = invoiceRecord.referenceKeyID;
                                        invoiceRecord.referenceType = "ORDER_SALE";
                                    }

                                    //Description
                                    if (reader["REF1"] != DBNull.Value) {
                                        // REF1 and REF2 are joined with a space behind a single
                                        // "Reference: " prefix; if only REF2 exists, it receives
                                        // the prefix itself.
                                        invoiceRecord.description = "Reference: " + reader["REF1"].ToString().Trim();
                                    }
                                    if (reader["REF2"] != DBNull.Value)
                                    {
                                        if (string.IsNullOrWhiteSpace(invoiceRecord.description)) {
                                            invoiceRecord.description = "Reference: " + reader["REF2"].ToString().Trim();
                                        }
                                        else {
                                            invoiceRecord.description = invoiceRecord.description + " " + reader["REF2"].ToString().Trim();
                                        }
                                    }

                                    //Due Date
                                    if (reader["INVDUEDATE"] != DBNull.Value) {
                                        // The due date is left unset when INVDUEDATE is null
                                        // instead of converting a null.
                                        date = Convert.ToDateTime(reader["INVDUEDATE"]) - epoch;
                                        invoiceRecord.dueDate = (long)date.TotalMilliseconds;
                                    }

                                    //Check if must be outstanding only, otherwise add
                                    if (outstandingRecords == "true")
                                    {
                                        // Even rows passing the SQL outstanding filter are dropped
                                        // here unless their rounded balance is above zero.
                                        if (invoiceRecord.balance > 0)
                                        {
                                            invoiceRecords.Add(invoiceRecord);
                                        }
                                    }
                                    else {
                                        invoiceRecords.Add(invoiceRecord);
                                    }

                                }
                                else if (recordType == "TRANSACTION" && transactionRecords != null)
                                {
                                    //Get transaction

                                    transactionRecord = new ESDRecordCustomerAccountEnquiryTransaction();
                                    // The transaction's ID and key both use the DR_TRANS sequence
                                    // number, trimmed.
                                    transactionRecord.transactionID = reader["SEQNO"].ToString().Trim();
                                    transactionRecord.keyTransactionID = transactionRecord.transactionID;
                                    transactionRecord.keyCustomerAccountID = accountNumber.ToString();
                                    transactionRecord.customerAccountCode = transactionRecord.keyCustomerAccountID;

                                    TimeSpan date = Convert.ToDateTime(reader["TRANSDATE"]) - epoch;
                                    transactionRecord.creationDate = (long)date.TotalMilliseconds;
                                    transactionRecord.transactionDate = transactionRecord.creationDate;

                                    transactionRecord.language = WebResultConstants.LANG_EN_AU;

                                    string transactionType = "";
                                    // Only types 1, 4 and 5 get a description and a reference.
                                    // Types 2 and 3, and any other value, leave the description
                                    // empty and set no reference.
                                    switch (Convert.ToInt32(reader["TRANSTYPE"])) {
                                        case 1:
                                            transactionType = "Invoice";

                                            // Invoices reference their INVNO only when it is not
                                            // null; payments and credits reference their own
                                            // sequence number.
                                            if (reader["INVNO"] != DBNull.Value)
                                            {
                                                transactionRecord.referenceKeyID = reader["INVNO"].ToString().Trim();
                                                transactionRecord.referenceNumber = transactionRecord.referenceKeyID;
                                                transactionRecord.referenceType = "INVOICE";
                                            }

                                            break;
                                        case 2:
                                            transactionType = "";
                                            break;
                                        case 3:
                                            transactionType = "";
                                            break;
                                        case 4:
                                            transactionType = "Payment";
                                            transactionRecord.referenceKeyID = transactionRecord.transactionID;
                                            transactionRecord.referenceNumber = transactionRecord.referenceKeyID;
                                            transactionRecord.referenceType = "PAYMENT";
                                            break;
                                        case 5:
                                            transactionType = "Credit Adjustment Note";

                                            transactionRecord.referenceKeyID = transactionRecord.transactionID;
                                            transactionRecord.referenceNumber = transactionRecord.referenceKeyID;
                                            transactionRecord.referenceType = "CREDIT";

                                            break;
                                    }

                                    transactionRecord.description = transactionType;

                                    //We swap debit and credit around as a debit is positive and credit is negative unlike in MYOB
                                    decimal amount = Convert.ToDecimal(reader["AMOUNT"]);

                                    // Signs are flipped: a stored amount of 30 becomes debitAmount
                                    // -30, and -20 becomes creditAmount 20. Zero falls into the
                                    // credit branch as 0.
                                    if (amount > 0)
                                    {
                                        transactionRecord.debitAmount = -amount;
                                    }
                                    else {
                                        transactionRecord.creditAmount = -amount;
                                    }

                                    //Handle balance, we go in reverse order due to transactions being sorted by most recent first descending.
                                    transactionRecord.balance = viewBalance;
                                    // Each row shows the balance after it, then the balance is
                                    // rolled back by its amount. With viewBalance -100, a row of
                                    // 30 shows -100 and leaves -70; a following row of -20 shows
                                    // -70 and leaves -90 for the start balance.
                                    viewBalance += amount;

                                    transactionRecords.Add(transactionRecord);
                                }
                                else if (recordType == "ORDER_SALE" && orderSaleRecords != null)
                                {
                                    //Get Order Sales (SALESORD_HDR)

                                    orderSaleRecord = new ESDRecordCustomerAccountEnquiryOrderSale();

                                    // The order's SEQNO serves as key, order ID and order number
                                    // alike.
                                    orderSaleRecord.keyOrderSaleID = reader["SEQNO"].ToString().Trim();
                                    orderSaleRecord.orderID = orderSaleRecord.keyOrderSaleID;
                                    orderSaleRecord.orderNumber = orderSaleRecord.keyOrderSaleID;
                                    orderSaleRecord.keyCustomerAccountID = accountNumber.ToString();
                                    orderSaleRecord.customerAccountCode = orderSaleRecord.keyCustomerAccountID;

                                    TimeSpan date = Convert.ToDateTime(reader["ORDERDATE"]) - epoch;
                                    orderSaleRecord.creationDate = (long)date.TotalMilliseconds;
                                    orderSaleRecord.orderDate = orderSaleRecord.creationDate;

                                    // Staff name and customer order number are optional and are
                                    // set only when the joined or stored value is not null.
                                    if (reader["STAFFNAME"] != DBNull.Value)
                                    {
                                        orderSaleRecord.salesRepName = reader["STAFFNAME"].ToString().Trim();
                                    }
                                    if (reader["CUSTORDERNO"] != DBNull.Value)
                                    {
                                        orderSaleRecord.referenceNumber = reader["CUSTORDERNO"].ToString().Trim();
                                    }

                                    orderSaleRecords.Add(orderSaleRecord);
                                }
                                else if (recordType == "BACKORDER" && backOrderRecords != null)
                                {
                                    //Get Backorders (SALESORD_HDR)

                                    backOrderRecord = new ESDRecordCustomerAccountEnquiryBackOrder();

                                    // Backorders map exactly like order sales, with SEQNO as key,
                                    // ID and number.
                                    backOrderRecord.keyBackOrderID = reader["SEQNO"].ToString().Trim();
                                    backOrderRecord.backOrderID = backOrderRecord.keyBackOrderID;
                                    backOrderRecord.backOrderNumber = backOrderRecord.keyBackOrderID;
                                    backOrderRecord.keyCustomerAccountID = accountNumber.ToString();
                                    backOrderRecord.customerAccountCode = backOrderRecord.keyCustomerAccountID;

                                    TimeSpan date = Convert.ToDateTime(reader["ORDERDATE"]) - epoch;
                                    backOrderRecord.creationDate = (long)date.TotalMilliseconds;
                                    backOrderRecord.backOrderDate = backOrderRecord.creationDate;

                                    if (reader["STAFFNAME"] != DBNull.Value)
                                    {
                                        backOrderRecord.salesRepName = reader["STAFFNAME"].ToString().Trim();
                                    }
                                    if (reader["CUSTORDERNO"] != DBNull.Value)
                                    {
                                        backOrderRecord.referenceNumber = reader["CUSTORDERNO"].ToString().Trim();
                                    }

                                    backOrderRecords.Add(backOrderRecord);
                                }
                                else if (recordType == "CREDIT" && creditRecords != null)
                                {
                                    //Get credits - credits are stored in the DR_TRANS invoice table.

                                    creditRecord = new ESDRecordCustomerAccountEnquiryCredit();

                                    // A credit's own identity is its sequence number, and its
                                    // INVNO becomes an INVOICE-type reference.
                                    creditRecord.keyCreditID = reader["SEQNO"].ToString().Trim();
                                    creditRecord.creditID = creditRecord.keyCreditID;
                                    creditRecord.creditNumber = creditRecord.keyCreditID;
                                    creditRecord.keyCustomerAccountID = accountNumber.ToString();
                                    creditRecord.customerAccountCode = creditRecord.keyCustomerAccountID;

                                    creditRecord.referenceKeyID = reader["INVNO"].ToString().Trim();
                                    creditRecord.referenceNumber = creditRecord.referenceKeyID;
                                    creditRecord.referenceType = "INVOICE";

                                    // Stored credit amounts are negative, so multiplying by -1
                                    // makes them positive; an AMOUNT of -50 gives totalIncTax 50.
                                    creditRecord.totalIncTax = Convert.ToDecimal(reader["AMOUNT"]) * -1; //Credits are negative in MYOB so we make it positive as protocol
                                    creditRecord.appliedAmount = Convert.ToDecimal(reader["ALLOCATEDBAL"]); //Allocated amount of the credit e.g payment

                                    // creationDate comes from the posting time and creditDate from
                                    // the transaction date, so the two can differ.
                                    TimeSpan date = Convert.ToDateTime(reader["POSTTIME"]) - epoch;
                                    creditRecord.creationDate = (long)date.TotalMilliseconds;

                                    date = Convert.ToDateTime(reader["TRANSDATE"]) - epoch;
                                    creditRecord.creditDate = (long)date.TotalMilliseconds;

                                    // Description joins whichever of REF1, REF2 and REF3 are
                                    // non-null, in that order, with single spaces between them.
                                    if (reader["REF1"] != DBNull.Value) {
                                        creditRecord.description = reader["REF1"].ToString().Trim();
                                    }
                                    if (reader["REF2"] != DBNull.Value)
                                    {
                                        if (string.IsNullOrWhiteSpace(creditRecord.description)) {
                                            creditRecord.description = reader["REF2"].ToString().Trim();
                                        }
                                        else {
                                            creditRecord.description = creditRecord.description + " " + reader["REF2"].ToString().Trim();
                                        }
                                    }
                                    if (reader["REF3"] != DBNull.Value)
                                    {
                                        if (string.IsNullOrWhiteSpace(creditRecord.description)) {
                                            creditRecord.description = reader["REF3"].ToString().Trim();
                                        }
                                        else {
                                            creditRecord.description = creditRecord.description + " " + reader["REF3"].ToString().Trim();
                                        }
                                    }

                                    creditRecords.Add(creditRecord);
                                }
                                else if (recordType == "PAYMENT" && paymentRecords != null)
                                {
                                    //Get payments - all payments are in DR_TRANS invoice table.

                                    paymentRecord = new ESDRecordCustomerAccountEnquiryPayment();

                                    // The sequence number fills the key, ID and number fields.
                                    paymentRecord.keyPaymentID = reader["SEQNO"].ToString();
                                    paymentRecord.paymentID = paymentRecord.keyPaymentID;
                                    paymentRecord.paymentNumber = paymentRecord.keyPaymentID;
                                    paymentRecord.keyCustomerAccountID = accountNumber.ToString();
                                    paymentRecord.customerAccountCode = paymentRecord.keyCustomerAccountID;

                                    // REF2 becomes the reference number and INVNO the description.
                                    paymentRecord.referenceNumber = reader["REF2"].ToString().Trim();

                                    TimeSpan date = Convert.ToDateTime(reader["TRANSDATE"]) - epoch;
                                    paymentRecord.creationDate = (long)date.TotalMilliseconds;
                                    paymentRecord.paymentDate = paymentRecord.creationDate;

                                    paymentRecord.description = reader["INVNO"].ToString();

                                    // The stored payment amount is negated; an AMOUNT of -200
                                    // gives a totalAmount of 200.
                                    paymentRecord.totalAmount = Convert.ToDecimal(reader["AMOUNT"]) * -1;

                                    paymentRecords.Add(paymentRecord);
                                }
                            }
                            // Closed before the final bookkeeping so the connection can be closed
                            // after this try block.
                            reader.Close();

                            // After all rows are walked back, viewBalance holds the balance before
                            // the oldest returned transaction, which becomes the closing row of
                            // the list.
                            if (recordType == "TRANSACTION")
                            {
                                //Add starting balance
                                transactionRecord = new ESDRecordCustomerAccountEnquiryTransaction();
                                transactionRecord.description = "Start Balance";
                                transactionRecord.balance = viewBalance;
                                transactionRecord.language = WebResultConstants.LANG_EN_AU;
                                transactionRecords.Add(transactionRecord);
                            }

                            // Reached only when every row mapped without an exception; a single
                            // bad row value fails the whole request through the catch below.
                            returnBool = true; //Successfully obtain records
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Customer Account Enquiry records data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", query, MessageLogEvent.DEBUG);
                        }
                        catch (Exception ex)
                        {
                            // The query text is logged with the error; the document's message
                            // stays generic and its status marks a processing failure.
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain customer account enquiry records from " + CONNECTOR_INTERNAL_NAME + " data source.", ex.Message + " Query: " + query, MessageLogEvent.ERROR);
                            xmlDoc.message = "An error occurred whilst trying to obtain account records from the accounting system. Either gathering the data has become unresponsive or a data error has occurred. Try requesting the data again or informing us of the issue if it still occurs.";
                            xmlDoc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }
                        // Runs after the inner try/catch on both the success and the failure path
                        // for the records query.
                        connection.Close();
                    }
                    else {
                        // The empty lookup reader is closed along with the connection before
                        // reporting that the account was not found.
                        reader.Close();
                        connection.Close();
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to find and obtain customer account enquiry records from " + CONNECTOR_INTERNAL_NAME + " data source.", "Couldn't find record with the customer account ID: " + keyCustomerAccountID, MessageLogEvent.ERROR);
                        xmlDoc.message = "Unable to obtain customer account enquiry records from the accounting/ERP system since the account could not be found. Either the account has been changed or does not exist. Please inform us of this issue.";
                        xmlDoc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_INVALID_DATA;
                    }
                }
                catch (Exception ex)
                {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_INTERNAL_NAME + " datasource or close its connection.", ex.Message + "\nQuery: " + query, MessageLogEvent.ERROR);
                    xmlDoc.message = "The customer account enquiry records could not be retrived from the accounting/ERP system due to a connection issue. Please inform us of this issue.";
                    xmlDoc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else {
                // Unknown record types are reported as a connector configuration error without
                // touching the database.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Customer Account Enquiry records cannot be obtained.", "An invalid record type was requested.", MessageLogEvent.ERROR);
                xmlDoc.message = "The customer account enquiry records could not be retrived from the accounting/ERP system since an invalid record type was requested. Please inform us of this issue";
                xmlDoc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Only the list for the requested type is copied into the document. totalDataRecords
            // is that list's count, which for TRANSACTION includes the closing and start balance
            // rows.
            if (returnBool)
            {
                if (recordType == "INVOICE" && invoiceRecords != null)
                {
                    xmlDoc.invoiceRecords = invoiceRecords.ToArray();
                    xmlDoc.totalDataRecords = xmlDoc.invoiceRecords.Length;
                }
                else if (recordType == "TRANSACTION" && transactionRecords != null)
                {
                    xmlDoc.transactionRecords = transactionRecords.ToArray();
                    xmlDoc.totalDataRecords = xmlDoc.transactionRecords.Length;
                }
                else if (recordType == "ORDER_SALE" && orderSaleRecords != null)
                {
                    xmlDoc.orderSaleRecords = orderSaleRecords.ToArray();
                    xmlDoc.totalDataRecords = xmlDoc.orderSaleRecords.Length;
                }
                else if (recordType == "BACKORDER" && backOrderRecords != null)
                {
                    xmlDoc.backOrderRecords = backOrderRecords.ToArray();
                    xmlDoc.totalDataRecords = xmlDoc.backOrderRecords.Length;
                }
                else if (recordType == "PAYMENT" && paymentRecords != null)
                {
                    xmlDoc.paymentRecords = paymentRecords.ToArray();
                    xmlDoc.totalDataRecords = xmlDoc.paymentRecords.Length;
                }
                else if (recordType == "CREDIT" && creditRecords != null)
                {
                    xmlDoc.creditRecords = creditRecords.ToArray();
                    xmlDoc.totalDataRecords = xmlDoc.creditRecords.Length;
                }

                // configs receives an empty dictionary, and success status and message replace the
                // initial unknown-error values.
                xmlDoc.configs = requestMessages;
                xmlDoc.resultStatus = WebResultConstants.RESULT_SUCCESS;
                xmlDoc.message = "Customer account enquiry data successfully obtained."; //SET success message
            }

            return xmlDoc;
        }
        #endregion
        #region Customer Account Enquiry Lines Report
        /// <summary>
        /// Returns an ESDocumentCustomerAccountEnquiryLine whose status stays unknown-error and
        /// whose message, built by setDataExportMessage, says the adaptor does not support
        /// exporting this data; no parameter is used.
        /// </summary>
        public override ESDocumentCustomerAccountEnquiryLine getCustomerAccountEnquiryLineReport(string keyCustomerAccountID, string recordType, string reportID, string orderByField, string orderByDirection, int pageNumber, int numberOfRecords)
        {
            ESDocumentCustomerAccountEnquiryLine xmlDoc = new ESDocumentCustomerAccountEnquiryLine(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry Line Report", 5, ""), null);

            // This second construction replaces the first, so only the "does not support exporting
            // data" message reaches the caller.
            xmlDoc = new ESDocumentCustomerAccountEnquiryLine(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry Line Report", 1, "Adaptor does not support exporting data."), null);

            return xmlDoc;
        }
        #endregion
        #region Item Relations
        /// <summary>
        /// Returns an unknown-error item relation document with an empty record array and the
        /// not-supported export message; only the second construction is returned.
        /// </summary>
        public override ESDocumentItemRelation getItemRelations()
        {
            ESDocumentItemRelation xmlDoc = new ESDocumentItemRelation(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Item Relations", 5, ""), new ESDRecordItemRelation[] { }, null);

            xmlDoc = new ESDocumentItemRelation(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Item Relations", 1, "Adaptor does not support exporting data."), new ESDRecordItemRelation[] { }, null);

            return xmlDoc;


        }
        #endregion
        #region Item Groups
        /// <summary>
        /// Same pattern as item relations: the returned document holds an empty item group array
        /// and the not-supported export message.
        /// </summary>
        public override ESDocumentItemGroup getItemGroups()
        {

            ESDocumentItemGroup xmlDoc = new ESDocumentItemGroup(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Item Groups", 5, ""), new ESDRecordItemGroup[] { }, null);

            xmlDoc = new ESDocumentItemGroup(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Item Groups", 1, "Adaptor does not support exporting data."), new ESDRecordItemGroup[] { }, null);

            return xmlDoc;
        }
        #endregion
        #region Surcharges
        /// <summary>
        /// Same pattern again: the returned surcharge document holds an empty array, an
        /// unknown-error status and the not-supported export message.
        /// </summary>
        public override ESDocumentSurcharge getSurcharges()
        {
            ESDocumentSurcharge xmlDoc = new ESDocumentSurcharge(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Surcharges", 5, ""), new ESDRecordSurcharge[] { }, null);

            xmlDoc = new ESDocumentSurcharge(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Surcharges", 1, "Adaptor does not support exporting data."), new ESDRecordSurcharge[] { }, null);

            return xmlDoc;
        }
        #endregion
    }
}
