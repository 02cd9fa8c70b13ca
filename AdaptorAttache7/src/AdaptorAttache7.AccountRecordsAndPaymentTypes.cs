/*
 * Reads one customer account's enquiry records from an ODBC data source, maps each row into
 * enquiry records and answers several other export requests. getCustomerAccountRecords picks a
 * record type and builds one SQL query for it. It runs the query on a single connection and maps
 * each row into the matching record list. That list is copied into the returned document only if
 * every row was read without an exception. For transaction enquiries it first calls
 * getCustomerAccountStatus to seed a running balance, which the row loop then carries from row to
 * row. The item relation, item group, surcharge and enquiry line methods return a fixed
 * not-supported document, and getPaymentTypes returns a fixed list built in memory without
 * touching any data source.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Data.SQLite;
using System.Windows.Forms;
using EcommerceStandardsDocuments;
using ConnectorLibrary;

namespace AdaptorAttache7
{
    public partial class AdaptorAttache7 : Adaptor
    {
        /// <summary>
        /// Fills only one record array per call, chosen by recordType. The returned status stays at
        /// the unknown-error default unless the query ran and the reader was fully consumed. A read
        /// or mapping failure and a connection failure each set their own status and message
        /// instead.
        /// </summary>
        public override ESDocumentCustomerAccountEnquiry getCustomerAccountRecords(string keyCustomerAccountID, string recordType, long beginDate, long endDate, int pageNumber, int numberOfRecords, string outstandingRecords, string searchString, string keyRecordIDs, string searchType)
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get customer account enquiry records for user account ID: " + keyCustomerAccountID + " in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            // This default error result is what the caller receives when no later branch
            // overwrites the status and message.
            ESDocumentCustomerAccountEnquiry esDocument = new ESDocumentCustomerAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain customer account enquiry records from the accounting system. Please inform us of this issue.", null);
            // Set true only after the reader has been read to the end without throwing. It gates
            // copying the record list into the document at the end, so a part-filled list is never
            // returned.
            bool dataObtained = false;
            Dictionary<string, string> cdata = new Dictionary<string, string>();
            //Declare variables for running parent/child transactions and balance
            string query = "";
            // Values bound to the '?' markers, in order. Only the invoice branch fills it, and
            // only when keyRecordIDs is given, so every other query runs with no parameters.
            List<object> queryParameters = new List<object>();
            // Seeded from the account's current balance. Each transaction row then moves it by
            // that row's amount.
            decimal runningBalance = 0;
            // Stays false when the account status call fails or does not return exactly one
            // record; the row loop then leaves debit, credit, balance and description unset on
            // every transaction.
            bool runningBalanceSet = false;
            //Lists of different record types
            List<ESDRecordCustomerAccountEnquiryInvoice> invoiceRecords = null;
            ESDRecordCustomerAccountEnquiryInvoice invoiceRecord = null;
            List<ESDRecordCustomerAccountEnquiryOrderSale> orderSaleRecords = null;
            ESDRecordCustomerAccountEnquiryOrderSale orderSaleRecord = null;
            List<ESDRecordCustomerAccountEnquiryTransaction> transactionRecords = null;
            ESDRecordCustomerAccountEnquiryTransaction transactionRecord = null;
            List<ESDRecordCustomerAccountEnquiryBackOrder> backOrderRecords = null;
            List<ESDRecordCustomerAccountEnquiryPayment> paymentRecords = null;
            ESDRecordCustomerAccountEnquiryPayment paymentRecord = null;
            List<ESDRecordCustomerAccountEnquiryCredit> creditRecords = null;
            ESDRecordCustomerAccountEnquiryCredit creditRecord = null;
            // Unix epoch in UTC. Subtracting it from a row date gives milliseconds since the
            // epoch; for example, a row date one day after it yields 86400000. DateTime
            // subtraction compares raw ticks, so the row date's Kind is not converted first.
            DateTime epochTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            // Only these five types create a connection and run a query. Any other value is logged
            // and returns an incorrect-configuration status without contacting the data source.
            if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE || recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_TRANSACTION || recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_ORDER_SALE || recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT || recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT)
            {
                // The connection is created here but opened only inside the try below, so a bad
                // data source name or bad credentials show up as a connection-missing status.
                OdbcConnection attacheConnection = new OdbcConnection(getODBCConnectionString(properties.getAdaptorProperty("DataSourceName"), properties.getAdaptorProperty("DataSourceUserID"), properties.getAdaptorProperty("DataSourceUserPassword")));

                if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE)
                {
                    invoiceRecords = new List<ESDRecordCustomerAccountEnquiryInvoice>();
                    string outstandingRecordsClause = "";
                    // This is an exact, case-sensitive string compare, so "True" or "1" adds no
                    // restriction.
                    if (outstandingRecords == "true")
                    {
                        outstandingRecordsClause = " AND Completed=0 ";
                    }
                    string dateClause = "";
                    // A non-blank searchString replaces the date range with a substring match on
                    // DocNum. Single quotes and backslashes are doubled inside the literal, so O'B
                    // becomes O''B.
                    if (!string.IsNullOrWhiteSpace(searchString))
                    {
                        dateClause = " AND DocNum LIKE '%" + searchString.Replace("\'", "\'\'").Replace("\\", "\\\\") + "%' ";
                    }
                    else
                    {
                        // With no search text, the helper builds the date-range clause on DocDate
                        // from beginDate and endDate.
                        dateClause = setAccountingRecordDateClause(beginDate, endDate, "DocDate");
                    }
                    // Determine if this request is for specific records by searching for the records' primary key IDs
                    if (!string.IsNullOrWhiteSpace(keyRecordIDs))
                    {
                        // Each comma-separated ID adds one '?' marker and one value in the same
                        // order, because ODBC binds by position. Empty entries between commas are
                        // skipped, so "12,,A7" gives "?,?" with the values 12 as a long and "A7"
                        // as a string. An entry of only spaces is not empty, so it trims to an
                        // empty string value.
                        List<string> placeholders = new List<string>();
                        foreach (string keyRecordID in keyRecordIDs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            string recordID = keyRecordID.Trim();
                            long numericRecordID;
                            placeholders.Add("?");
                            // Numeric IDs are bound as long and all others as strings.
                            if (long.TryParse(recordID, out numericRecordID))
                            {
                                queryParameters.Add(numericRecordID);
                            }
                            else
                            {
                                queryParameters.Add(recordID);
                            }
                        }
                        // Overwrites dateClause, so when record IDs are given, both the search
                        // text and the date range are dropped and only the IN list filters DocNum.
                        // The outstanding filter still applies.
                        dateClause = " AND DocNum IN (" + string.Join(",", placeholders) + ")";
                    }
                    //DocType=1 is Invoice
                    query = setDatabaseSQLQueryHooks("SELECT InternalDocNum, DocNum, Refer, DocDate, InvOrderNum, TaxTotal, SubTotal FROM {dataTableNamePrefix}INVOICE_HEADER WHERE DocType=1 AND Code='" + keyCustomerAccountID.Replace("\'", "\'\'").Replace("\\", "\\\\") + "' " + dateClause + " " + outstandingRecordsClause + "ORDER BY InternalDocNum DESC");

                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_TRANSACTION)
                {
                    transactionRecords = new List<ESDRecordCustomerAccountEnquiryTransaction>();
                    // Transactions are filtered only by the TranDate range; search text, record
                    // IDs and the outstanding flag are not applied. Sorting newest first is what
                    // lets the balance walk start from the current balance.
                    string dateClause = setAccountingRecordDateClause(beginDate, endDate, "TranDate");
                    query = setDatabaseSQLQueryHooks("SELECT CUSTOMER_TRANSACTIONS.DocNum, InvNum, TranDate, TranType, InvAmt, CUSTOMER_TRANSACTIONS.Refer, InvEntrySeqNum FROM {dataTableNamePrefix}CUSTOMER_TRANSACTIONS WHERE  Code='" + keyCustomerAccountID.Replace("\'", "\'\'").Replace("\\", "\\\\") + "' " + dateClause + " ORDER BY TranDate DESC");

                    // Fetches the account status to read its current balance. The three "N"
                    // arguments are passed as given.
                    ESDocumentCustomerAccount esDocumentCustomerAccount = getCustomerAccountStatus(keyCustomerAccountID, "N", "N", "N");
                    if (esDocumentCustomerAccount.resultStatus == WebResultConstants.RESULT_SUCCESS)
                    {
                        // The balance is seeded only when exactly one account record comes back.
                        // Otherwise no closing balance row is added.
                        if (esDocumentCustomerAccount.dataRecords.Length == 1)
                        {
                            // The closing balance row goes first in the list, ahead of every data
                            // row.
                            runningBalance = esDocumentCustomerAccount.dataRecords[0].balance;
                            runningBalanceSet = true;
                            // Set first transaction as closing balance. Start balance done at end after loop
                            transactionRecord = new ESDRecordCustomerAccountEnquiryTransaction();
                            transactionRecord.description = "Closing Balance";
                            transactionRecord.balance = runningBalance;
                            transactionRecord.language = WebResultConstants.LANG_EN_AU;
                            transactionRecords.Add(transactionRecord);
                        }
                    }

                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_ORDER_SALE)
                {
                    orderSaleRecords = new List<ESDRecordCustomerAccountEnquiryOrderSale>();
                    string dateClause = setAccountingRecordDateClause(beginDate, endDate, "DocDate");
                    // The LEFT JOIN keeps orders whose SalesRep code matches no rep row;
                    // SalesRepName is then DBNull and is skipped in the loop. Only rows with
                    // DocType 9 are selected.
                    query = setDatabaseSQLQueryHooks("SELECT DocNum, DocDate, Refer, InternalDocNum, Location, SALES_REPS.Name AS SalesRepName FROM {dataTableNamePrefix}INVOICE_HEADER LEFT JOIN {dataTableNamePrefix}SALES_REPS ON (SALES_REPS.Code = INVOICE_HEADER.SalesRep) WHERE DocType=9 AND INVOICE_HEADER.Code='" + keyCustomerAccountID.Replace("\'", "\'\'").Replace("\\", "\\\\") + "' " + dateClause + " ORDER BY InternalDocNum DESC");

                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT)
                {
                    creditRecords = new List<ESDRecordCustomerAccountEnquiryCredit>();
                    string dateClause = setAccountingRecordDateClause(beginDate, endDate, "DocDate");
                    // Same shape as the invoice query, but it selects DocType 2 and has no search,
                    // outstanding or record ID filters.
                    query = setDatabaseSQLQueryHooks("SELECT InternalDocNum, DocNum, DocDate, InvOrderNum, TaxTotal, SubTotal FROM {dataTableNamePrefix}INVOICE_HEADER WHERE DocType=2 AND Code='" + keyCustomerAccountID.Replace("\'", "\'\'").Replace("\\", "\\\\") + "' " + dateClause + " ORDER BY InternalDocNum DESC");

                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT)
                {
                    paymentRecords = new List<ESDRecordCustomerAccountEnquiryPayment>();
                    string dateClause = setAccountingRecordDateClause(beginDate, endDate, "TranDate");
                    // Selects only rows with TranType 3 and InvNum 'unalloc'. In the ORDER BY,
                    // DESC applies only to DocEntrySeqNum, so dates run ascending and, within one
                    // date, the higher sequence number comes first.
                    query = setDatabaseSQLQueryHooks("SELECT DocNum, TranDate, InvNum, InvAmt FROM {dataTableNamePrefix}CUSTOMER_TRANSACTIONS WHERE TranType=3 AND InvNum='unalloc' AND Code='" + keyCustomerAccountID.Replace("\'", "\'\'").Replace("\\", "\\\\") + "' " + dateClause + " ORDER BY TranDate, DocEntrySeqNum DESC");

                }

                // The outer try covers building the command, opening and closing. The inner try
                // covers reading and mapping, so data errors get a different status from
                // connection errors.
                try
                {
                    //Attempt to execute the command
                    OdbcCommand attacheCommand = new OdbcCommand(query, attacheConnection);
                    for (int i = 0; i < queryParameters.Count; i++)
                    {
                        // The ODBC provider ignores these names and binds values to '?' markers by
                        // position, so the order of adding must match the placeholder order built
                        // above.
                        attacheCommand.Parameters.AddWithValue("@p" + i, queryParameters[i]);
                    }
                    attacheConnection.Open();
                    try
                    {
                        // Each branch below repeats the recordType test plus a non-null list
                        // check, matching the list created when the query was built.
                        OdbcDataReader attacheDataReader = attacheCommand.ExecuteReader();
                        while (attacheDataReader.Read())
                        {
                            if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE && invoiceRecords != null)
                            {
                                invoiceRecord = new ESDRecordCustomerAccountEnquiryInvoice();
                                invoiceRecord.keyInvoiceID = attacheDataReader["InternalDocNum"].ToString().Trim();
                                invoiceRecord.invoiceNumber = attacheDataReader["DocNum"].ToString().Trim();
                                invoiceRecord.invoiceID = invoiceRecord.invoiceNumber;
                                // Convert.ToDateTime throws on a DBNull date. That exception lands
                                // in the inner catch and produces the processing-error status.
                                invoiceRecord.creationDate = (long)(Convert.ToDateTime(attacheDataReader["DocDate"]) - epochTime).TotalMilliseconds;
                                invoiceRecord.invoiceDate = invoiceRecord.creationDate;
                                // SubTotal is taken as the tax-inclusive total and the ex-tax
                                // amount is derived from it. For example, SubTotal 110 and
                                // TaxTotal 10 give totalExTax 100, and since totalPaid is fixed at
                                // 0, balance is 110.
                                invoiceRecord.totalIncTax = Convert.ToDecimal(attacheDataReader["SubTotal"]);
                                invoiceRecord.totalTax = Convert.ToDecimal(attacheDataReader["TaxTotal"]);
                                invoiceRecord.totalExTax = invoiceRecord.totalIncTax - invoiceRecord.totalTax;
                                invoiceRecord.totalPaid = 0;
                                invoiceRecord.balance = invoiceRecord.totalIncTax - invoiceRecord.totalPaid;
                                invoiceRecord.language = WebResultConstants.LANG_EN_AU;
                                invoiceRecord.keyCustomerAccountID = keyCustomerAccountID;
                                invoiceRecord.customerAccountCode = keyCustomerAccountID;

                                //When Attache doesn't have an invoice number it puts a 0. We don't want any ID containing the number 0 under our system because users can submit the ID as 0 
                                //and we will assume a valid ID
                                if (invoiceRecord.invoiceNumber == "0")
                                {
                                    // Only invoiceNumber is blanked. invoiceID was copied from it
                                    // earlier and keeps "0".
                                    invoiceRecord.invoiceNumber = "";
                                }

                                // The description is set only when Refer is present; otherwise it
                                // keeps the record's default.
                                if (attacheDataReader["Refer"] != DBNull.Value)
                                {
                                    invoiceRecord.description = "Reference: " + attacheDataReader["Refer"].ToString().Trim();
                                }

                                // When DocNum is present, InvOrderNum becomes the reference and is
                                // typed as an order sale link. A null InvOrderNum turns into an
                                // empty string through ToString.
                                if (attacheDataReader["DocNum"] != DBNull.Value)
                                {
                                    invoiceRecord.referenceNumber = (attacheDataReader["InvOrderNum"].ToString()).Trim();
                                    invoiceRecord.referenceKeyID = invoiceRecord.referenceNumber;
                                    invoiceRecord.referenceType = ESDocumentCustomerAccountEnquiry.RECORD_TYPE_ORDER_SALE;
                                }

                                invoiceRecords.Add(invoiceRecord);

                            }
                            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_TRANSACTION && transactionRecords != null)
                            {
                                transactionRecord = new ESDRecordCustomerAccountEnquiryTransaction();

                                // Converting a DBNull TranType or InvAmt throws, which fails the
                                // whole read through the inner catch.
                                int tranType = Convert.ToInt32(attacheDataReader["TranType"]);
                                decimal transactionAmount = Convert.ToDecimal(attacheDataReader["InvAmt"]);

                                string invoiceNum = attacheDataReader["InvNum"].ToString().Trim();

                                //Only calculate debit and credit if the running balance has been set. If it hasn't this section is ignored and the debit, credit and balance will be null for the records
                                //due to the limit of requests from Attache to support this calculation for a large number of records
                                if (runningBalanceSet)
                                {
                                    // For type 1, zero and positive amounts go to debit and
                                    // negative amounts go to credit with their sign kept. TranType
                                    // values outside 1 to 4 get no amount or description but still
                                    // receive a balance below.
                                    if (tranType == 1)
                                    {
                                        if (transactionAmount >= 0)
                                        {
                                            transactionRecord.debitAmount = transactionAmount;
                                        }
                                        else
                                        {
                                            transactionRecord.creditAmount = transactionAmount;
                                        }
                                        transactionRecord.description = "Invoice";
                                    }
                                    else if (tranType == 2 || tranType == 3 || tranType == 4)
                                    {
                                        // This uses > 0 where type 1 uses >= 0, so a zero amount
                                        // on types 2 to 4 lands in creditAmount.
                                        if (transactionAmount > 0)
                                        {
                                            transactionRecord.debitAmount = transactionAmount;
                                        }
                                        else
                                        {
                                            transactionRecord.creditAmount = transactionAmount;
                                        }
                                        if (tranType == 2)
                                        {
                                            transactionRecord.description = "Credit Adjustment Note";
                                        }
                                        else if (tranType == 3)
                                        {
                                            transactionRecord.description = "Payments";
                                        }
                                        else if (tranType == 4)
                                        {
                                            transactionRecord.description = "Adjustments";
                                        }
                                    }

                                    // Each row records the balance before its own amount, and then
                                    // the running total moves by that amount. For example, with a
                                    // closing balance of 500 and a first row of 120, that row
                                    // shows 500 and the total becomes 620. A next row of -20 then
                                    // shows 620 and leaves 600.
                                    transactionRecord.balance = runningBalance;
                                    transactionRecord.language = WebResultConstants.LANG_EN_AU;
                                    transactionRecord.keyCustomerAccountID = keyCustomerAccountID;
                                    transactionRecord.customerAccountCode = keyCustomerAccountID;
                                    runningBalance = runningBalance + transactionAmount;
                                }

                                // The row links to an invoice only when InvNum is neither null nor
                                // 'unalloc'. A null InvNum became an empty string above and is
                                // excluded by the DBNull test. The stored reference is untrimmed,
                                // unlike the compared value.
                                if (invoiceNum != "unalloc" && attacheDataReader["InvNum"] != DBNull.Value)
                                {
                                    transactionRecord.referenceKeyID = attacheDataReader["InvNum"].ToString();
                                    transactionRecord.referenceNumber = transactionRecord.referenceKeyID;
                                    transactionRecord.referenceType = ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE;
                                }

                                // Refer is preferred as the transaction ID, with DocNum as the
                                // fallback. Neither value is trimmed.
                                if (attacheDataReader["Refer"] != DBNull.Value)
                                {
                                    transactionRecord.transactionID = attacheDataReader["Refer"].ToString();
                                    transactionRecord.keyTransactionID = transactionRecord.transactionID;
                                    transactionRecord.transactionNumber = transactionRecord.transactionID;
                                }
                                else
                                {
                                    transactionRecord.transactionID = attacheDataReader["DocNum"].ToString();
                                    transactionRecord.keyTransactionID = transactionRecord.transactionID;
                                    transactionRecord.transactionNumber = transactionRecord.transactionID;
                                }

                                transactionRecord.creationDate = (long)(Convert.ToDateTime(attacheDataReader["TranDate"]) - epochTime).TotalMilliseconds;
                                transactionRecord.transactionDate = transactionRecord.creationDate;

                                // Rows are appended in query order, newest first, after the
                                // closing balance row.
                                transactionRecords.Add(transactionRecord);

                            }
                            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_ORDER_SALE && orderSaleRecords != null)
                            {
                                orderSaleRecord = new ESDRecordCustomerAccountEnquiryOrderSale();
                                // InternalDocNum serves as the key, ID and number for the order.
                                orderSaleRecord.keyOrderSaleID = attacheDataReader["InternalDocNum"].ToString().Trim();
                                orderSaleRecord.orderID = orderSaleRecord.keyOrderSaleID;
                                orderSaleRecord.orderNumber = orderSaleRecord.keyOrderSaleID;

                                orderSaleRecord.creationDate = (long)(Convert.ToDateTime(attacheDataReader["DocDate"]) - epochTime).TotalMilliseconds;
                                orderSaleRecord.orderDate = orderSaleRecord.creationDate;

                                orderSaleRecord.locationCode = attacheDataReader["Location"].ToString().Trim();
                                orderSaleRecord.locationLabel = orderSaleRecord.locationCode;

                                orderSaleRecord.language = WebResultConstants.LANG_EN_AU;
                                orderSaleRecord.keyCustomerAccountID = keyCustomerAccountID;
                                orderSaleRecord.customerAccountCode = keyCustomerAccountID;

                                // The rep name is set only when the LEFT JOIN found a matching
                                // rep.
                                if (attacheDataReader["SalesRepName"] != DBNull.Value)
                                {
                                    orderSaleRecord.salesRepName = attacheDataReader["SalesRepName"].ToString().Trim();
                                }

                                // A missing Refer gives an empty string rather than leaving the
                                // field unset.
                                if (attacheDataReader["Refer"] != DBNull.Value)
                                {
                                    orderSaleRecord.referenceNumber = attacheDataReader["Refer"].ToString().Trim();
                                }
                                else
                                {
                                    orderSaleRecord.referenceNumber = "";
                                }

                                orderSaleRecords.Add(orderSaleRecord);

                            }
                            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT && creditRecords != null)
                            {
                                creditRecord = new ESDRecordCustomerAccountEnquiryCredit();
                                // InternalDocNum becomes the credit's key, ID and number, while
                                // DocNum becomes its reference. Totals are copied with their
                                // stored sign, and no ex-tax total is derived.
                                creditRecord.creditID = attacheDataReader["InternalDocNum"].ToString().Trim();
                                creditRecord.keyCreditID = creditRecord.creditID;
                                creditRecord.creditNumber = creditRecord.creditID;
                                creditRecord.referenceNumber = attacheDataReader["DocNum"].ToString().Trim();
                                creditRecord.creationDate = (long)(Convert.ToDateTime(attacheDataReader["DocDate"]) - epochTime).TotalMilliseconds;
                                creditRecord.creditDate = creditRecord.creationDate;
                                creditRecord.totalTax = Convert.ToDecimal(attacheDataReader["TaxTotal"]);
                                creditRecord.totalIncTax = Convert.ToDecimal(attacheDataReader["SubTotal"]);
                                creditRecord.language = WebResultConstants.LANG_EN_AU;
                                creditRecord.keyCustomerAccountID = keyCustomerAccountID;
                                creditRecord.customerAccountCode = keyCustomerAccountID;
                                creditRecords.Add(creditRecord);

                            }
                            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT && paymentRecords != null)
                            {
                                paymentRecord = new ESDRecordCustomerAccountEnquiryPayment();
                                // paymentID keeps DocNum untrimmed, while referenceNumber below is
                                // the trimmed form.
                                paymentRecord.paymentID = attacheDataReader["DocNum"].ToString();
                                paymentRecord.paymentNumber = paymentRecord.paymentID;
                                paymentRecord.keyPaymentID = paymentRecord.paymentID;
                                paymentRecord.referenceNumber = (attacheDataReader["DocNum"].ToString()).Trim();
                                paymentRecord.creationDate = (long)(Convert.ToDateTime(attacheDataReader["TranDate"]) - epochTime).TotalMilliseconds;
                                paymentRecord.paymentDate = paymentRecord.creationDate;
                                paymentRecord.description = "Payment";
                                // The amount is copied as stored, with its sign unchanged.
                                paymentRecord.totalAmount = Convert.ToDecimal(attacheDataReader["InvAmt"]);
                                paymentRecord.keyCustomerAccountID = keyCustomerAccountID;
                                paymentRecord.customerAccountCode = keyCustomerAccountID;
                                paymentRecord.language = WebResultConstants.LANG_EN_AU;
                                paymentRecords.Add(paymentRecord);
                            }
                        }

                        // The reader is closed before the start balance row is built; the loop has
                        // already consumed every row.
                        attacheDataReader.Close();
                        // The start balance row is appended last, carrying the final
                        // runningBalance. It is added even when runningBalanceSet is false; in
                        // that case its balance is 0 and there is no closing row. Continuing the
                        // earlier example, it shows 600, so the list reads closing balance, rows
                        // newest first, then start balance.
                        if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_TRANSACTION)
                        {
                            //At the end of the parent/child set the start balance transaction
                            transactionRecord = new ESDRecordCustomerAccountEnquiryTransaction();
                            transactionRecord.description = "Start Balance";
                            transactionRecord.balance = runningBalance;
                            transactionRecord.language = WebResultConstants.LANG_EN_AU;
                            transactionRecords.Add(transactionRecord);
                        }
                        // Reached only when every row mapped without throwing.
                        dataObtained = true;
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Account records data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", query, MessageLogEvent.DEBUG);
                    }
                    catch (Exception ex)
                    {
                        // Any read or mapping exception lands here. The part-filled list is
                        // dropped because dataObtained stays false, and the connection is still
                        // closed below.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain account records from " + CONNECTOR_INTERNAL_NAME + " data source.", ex.Message + " Query: " + query, MessageLogEvent.ERROR);
                        esDocument.message = "An error occurred whilst trying to obtain account records from the accounting system. Either gathering the data has become unresponsive or a data error has occurred. Try requesting the data again or informing us of the issue if it still occurs.";
                        esDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    // Runs after the inner catch as well, so the connection is closed after read
                    // errors.
                    attacheConnection.Close();
                }
                catch (Exception ex)
                {
                    // Catches failures while creating the command, opening the connection or
                    // closing it.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_INTERNAL_NAME + " datasource or close its connection.", ex.Message + "\nQuery: " + query, MessageLogEvent.ERROR);
                    esDocument.message = "The accounting records could not be retrived from the accounting system due to a connection issue. Please inform us of this issue.";
                    esDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }

            }
            else
            {
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Accounting record cannot be obtained.", "An invalid record type was requested.", MessageLogEvent.ERROR);
                esDocument.message = "The accounting records could not be retrived from the accounting system since an invalid record type was requested. Please inform us of this issue";
                esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Copies the one non-null list into its array. For transactions, totalDataRecords also
            // counts the two balance rows, so 3 data rows give 5.
            if (dataObtained)
            {

                if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE && invoiceRecords != null)
                {
                    esDocument.invoiceRecords = invoiceRecords.ToArray();
                    esDocument.totalDataRecords = esDocument.invoiceRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_TRANSACTION && transactionRecords != null)
                {
                    esDocument.transactionRecords = transactionRecords.ToArray();
                    esDocument.totalDataRecords = esDocument.transactionRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_ORDER_SALE && orderSaleRecords != null)
                {
                    esDocument.orderSaleRecords = orderSaleRecords.ToArray();
                    esDocument.totalDataRecords = esDocument.orderSaleRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER && backOrderRecords != null)
                {
                    esDocument.backOrderRecords = backOrderRecords.ToArray();
                    esDocument.totalDataRecords = esDocument.backOrderRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT && paymentRecords != null)
                {
                    esDocument.paymentRecords = paymentRecords.ToArray();
                    esDocument.totalDataRecords = esDocument.paymentRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT && creditRecords != null)
                {
                    esDocument.creditRecords = creditRecords.ToArray();
                    esDocument.totalDataRecords = esDocument.creditRecords.Length;
                }

                // cdata is passed on as an empty dictionary here.
                esDocument.configs = cdata;

                // The success status and message are set last, overwriting the default error.
                esDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                esDocument.message = "Record data successfully obtained.";
            }

            return esDocument;
        }
        /// <summary>
        /// Returns an unknown-error document whose export message says the adaptor does not support
        /// exporting. The first document is replaced before return, and no argument is read.
        /// </summary>
        public override ESDocumentCustomerAccountEnquiryLine getCustomerAccountEnquiryLineReport(string keyCustomerAccountID, string recordType, string reportID, string orderByField, string orderByDirection, int pageNumber, int numberOfRecords)
        {
            ESDocumentCustomerAccountEnquiryLine esDocument = new ESDocumentCustomerAccountEnquiryLine(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry Line Report", 5, ""), null);

            esDocument = new ESDocumentCustomerAccountEnquiryLine(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry Line Report", 1, "Adaptor does not support exporting data."), null);
            return esDocument;
        }
        /// <summary>
        /// Returns an unknown-error document with an empty record array and the not-supported
        /// export message. The first object built is replaced before it is returned.
        /// </summary>
        public override ESDocumentItemRelation getItemRelations()
        {
            ESDocumentItemRelation esDocument = new ESDocumentItemRelation(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Item Relations", 5, ""), new ESDRecordItemRelation[0], null);

            esDocument = new ESDocumentItemRelation(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Item Relations", 1, "Adaptor does not support exporting data."), new ESDRecordItemRelation[0], null);
            return esDocument;
        }
        /// <summary>
        /// Same pattern as getItemRelations: an empty array, an unknown-error status and the
        /// not-supported message.
        /// </summary>
        public override ESDocumentItemGroup getItemGroups()
        {
            ESDocumentItemGroup esDocument = new ESDocumentItemGroup(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Item Groups", 5, ""), new ESDRecordItemGroup[0], null);

            esDocument = new ESDocumentItemGroup(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Item Groups", 1, "Adaptor does not support exporting data."), new ESDRecordItemGroup[0], null);
            return esDocument;
        }
        /// <summary>
        /// Same pattern: an empty surcharge array with an unknown-error status and the
        /// not-supported message.
        /// </summary>
        public override ESDocumentSurcharge getSurcharges()
        {
            ESDocumentSurcharge esDocument = new ESDocumentSurcharge(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Surcharges", 5, ""), new ESDRecordSurcharge[0], null);

            esDocument = new ESDocumentSurcharge(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Surcharges", 1, "Adaptor does not support exporting data."), new ESDRecordSurcharge[0], null);
            return esDocument;
        }
        /// <summary>
        /// Builds nine fixed payment types in memory, with no data source access, and always
        /// returns success. Each record's key ID and code are the same two-letter string, and three
        /// of them share the PROPRIETARY method.
        /// </summary>
        public override ESDocumentPaymentType getPaymentTypes()
        {
            ESDocumentPaymentType esDocument = new ESDocumentPaymentType(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Payment Types", 5, ""), new ESDRecordPaymentType[0], null);
            List<ESDRecordPaymentType> esDPaymentTypeRecords = new List<ESDRecordPaymentType>();
            Dictionary<string, string> cdata = new Dictionary<string, string>();
            // The variable is reused, but a new instance is created before each type, so the list
            // holds distinct records.
            ESDRecordPaymentType esDPaymentTypeRecord = new ESDRecordPaymentType();
            esDPaymentTypeRecord.keyPaymentTypeID = "CC";
            esDPaymentTypeRecord.paymentMethod = "CREDITCARD";
            esDPaymentTypeRecord.paymentTypeCode = "CC";
            esDPaymentTypeRecord.paymentTypeLabel = "Credit Card";
            esDPaymentTypeRecord.description = "Pay By Credit Card";
            esDPaymentTypeRecords.Add(esDPaymentTypeRecord);
            esDPaymentTypeRecord = new ESDRecordPaymentType();
            esDPaymentTypeRecord.keyPaymentTypeID = "DD";
            esDPaymentTypeRecord.paymentMethod = "DIRECTDEPOSIT";
            esDPaymentTypeRecord.paymentTypeCode = "DD";
            esDPaymentTypeRecord.paymentTypeLabel = "Direct Deposit";
            esDPaymentTypeRecord.description = "Pay By Direct Deposit";
            esDPaymentTypeRecords.Add(esDPaymentTypeRecord);
            esDPaymentTypeRecord = new ESDRecordPaymentType();
            esDPaymentTypeRecord.keyPaymentTypeID = "PP";
            esDPaymentTypeRecord.paymentMethod = "PROPRIETARY";
            esDPaymentTypeRecord.paymentTypeCode = "PP";
            esDPaymentTypeRecord.paymentTypeLabel = "PayPal";
            esDPaymentTypeRecord.description = "Pay By PayPal";
            esDPaymentTypeRecords.Add(esDPaymentTypeRecord);
            esDPaymentTypeRecord = new ESDRecordPaymentType();
            esDPaymentTypeRecord.keyPaymentTypeID = "AP";
            esDPaymentTypeRecord.paymentMethod = "PROPRIETARY";
            esDPaymentTypeRecord.paymentTypeCode = "AP";
            esDPaymentTypeRecord.paymentTypeLabel = "Afterpay";
            esDPaymentTypeRecord.description = "Pay By Afterpay";
            esDPaymentTypeRecords.Add(esDPaymentTypeRecord);
            esDPaymentTypeRecord = new ESDRecordPaymentType();
            esDPaymentTypeRecord.keyPaymentTypeID = "ZP";
            esDPaymentTypeRecord.paymentMethod = "PROPRIETARY";
            esDPaymentTypeRecord.paymentTypeCode = "ZP";
            esDPaymentTypeRecord.paymentTypeLabel = "Zippay";
            esDPaymentTypeRecord.description = "Pay By Zippay";
            esDPaymentTypeRecords.Add(esDPaymentTypeRecord);
            esDPaymentTypeRecord = new ESDRecordPaymentType();
            esDPaymentTypeRecord.keyPaymentTypeID = "RQ";
            esDPaymentTypeRecord.paymentMethod = "QUOTE";
            esDPaymentTypeRecord.paymentTypeCode = "RQ";
            esDPaymentTypeRecord.paymentTypeLabel = "Running Quote";
            esDPaymentTypeRecord.description = "Request A Quote";
            esDPaymentTypeRecords.Add(esDPaymentTypeRecord);
            esDPaymentTypeRecord = new ESDRecordPaymentType();
            esDPaymentTypeRecord.keyPaymentTypeID = "AC";
            esDPaymentTypeRecord.paymentMethod = "ACCOUNT";
            esDPaymentTypeRecord.paymentTypeCode = "AC";
            esDPaymentTypeRecord.paymentTypeLabel = "On Account";
            esDPaymentTypeRecord.description = "Pay Later On Account";
            esDPaymentTypeRecords.Add(esDPaymentTypeRecord);
            esDPaymentTypeRecord = new ESDRecordPaymentType();
            esDPaymentTypeRecord.keyPaymentTypeID = "CD";
            esDPaymentTypeRecord.paymentMethod = "COD";
            esDPaymentTypeRecord.paymentTypeCode = "CD";
            esDPaymentTypeRecord.paymentTypeLabel = "Cash On Delivery";
            esDPaymentTypeRecord.description = "Pay Cash On Delivery";
            esDPaymentTypeRecords.Add(esDPaymentTypeRecord);
            esDPaymentTypeRecord = new ESDRecordPaymentType();
            esDPaymentTypeRecord.keyPaymentTypeID = "NA";
            esDPaymentTypeRecord.paymentMethod = "NONE";
            esDPaymentTypeRecord.paymentTypeCode = "NA";
            esDPaymentTypeRecord.paymentTypeLabel = "No Payment";
            esDPaymentTypeRecord.description = "No Payment Required";
            esDPaymentTypeRecords.Add(esDPaymentTypeRecord);

            // Lists the five fields set on every record as a comma-separated value under
            // dataFields.
            cdata.Add("dataFields", "keyPaymentTypeID,paymentMethod,paymentTypeCode,paymentTypeLabel,description");

            // Replaces the placeholder document with one carrying success status, the record array
            // and cdata.
            esDocument = new ESDocumentPaymentType(WebResultConstants.RESULT_SUCCESS, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Payment Types", 1, ""), esDPaymentTypeRecords.ToArray(), cdata);

            return esDocument;
        }
    }
}
