/*
 * Builds one customer-account enquiry document for a single invoice, credit, payment, sales order
 * or backorder by reading a header row and then its lines from a Sql Server database. The record
 * type picks the header query. A connection is opened from adaptor properties and one header row
 * is read into a record of the matching type. A second query, keyed on that header's sequence
 * number, then fills the record's lines. Locals declared at the top carry the header record and
 * the tax-inclusive flag from the header pass into the line pass, and failures at each stage leave
 * an error status and message on the returned document instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using System.Linq;

namespace AdaptorMYOBEXO86
{
    /// <summary>
    /// Connector for use with MYOB EXO 8.6 using a Microsoft Sql Server database.
    /// </summary>
    public partial class AdaptorMYOBEXO86 : Adaptor
    {
        /// <summary>
        /// Gets an accounting account record from the database using supplied keys.
        /// </summary>
        /// <param name="keyCustomerAccountID">Key Customer Account ID.</param>
        /// <param name="recordType">Record type to retrieve.</param>
        /// <param name="keyRecordID">Key Record ID.</param>
        /// <returns>Standard Customer Account Enquiry document containing the requested accounting data.</returns>
        public override ESDocumentCustomerAccountEnquiry getCustomerAccountRecord(string keyCustomerAccountID, string recordType, string keyRecordID)
        {
            // This is logged before any validation, so even a request with an unknown record type
            // leaves a debug entry naming the account.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get account record for customer account ID: " + keyCustomerAccountID + " in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            // The document starts as an unknown-error result. Every later path overwrites its
            // status and message, so this text is only what a caller sees if none of them runs.
            ESDocumentCustomerAccountEnquiry document = new ESDocumentCustomerAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain an customer account record from the accounting/ERP system. Please inform us of this issue.", null);
            // This flag is set only after both queries and all record mapping finish without an
            // exception. It alone decides whether the success status is written at the end.
            bool successfulRequest = false;
            // The map is never filled here. It is attached to the document only on success, so a
            // successful response carries an empty map rather than null.
            Dictionary<string, string> configs = new Dictionary<string, string>();
            // Each record type has a list and a single record. Only the pair matching recordType
            // is created, during the header pass, and the line pass later hangs its lines on that
            // same record and copies the list into the document; the other pairs stay null.
            List<ESDRecordCustomerAccountEnquiryInvoice> invoiceRecords = null;
            ESDRecordCustomerAccountEnquiryInvoice invoiceRecord = null;
            List<ESDRecordCustomerAccountEnquiryOrderSale> orderSaleRecords = null;
            ESDRecordCustomerAccountEnquiryOrderSale orderSaleRecord = null;
            List<ESDRecordCustomerAccountEnquiryBackOrder> backorderRecords = null;
            ESDRecordCustomerAccountEnquiryBackOrder backorderRecord = null;
            List<ESDRecordCustomerAccountEnquiryPayment> paymentRecords = null;
            ESDRecordCustomerAccountEnquiryPayment paymentRecord = null;
            List<ESDRecordCustomerAccountEnquiryCredit> creditRecords = null;
            ESDRecordCustomerAccountEnquiryCredit creditRecord = null;
            // This epoch turns database timestamps into milliseconds since 1970-01-01. Subtracting
            // DateTime values ignores their Kind, so a database time is measured as if it were
            // UTC; for example 1970-01-02 00:00 gives 86,400,000.
            DateTime unixStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // The flag is set only by the order and backorder header read, from the TAXINC column.
            // It is read again for each line to decide whether UNITPRICE and LINETOTAL are treated
            // as including or excluding tax.
            bool recordTaxInclusive = false;

            // The type must match one of the five supported values exactly, including case.
            // Anything else, including null, skips all database access and falls to the else
            // branch at the end, which sets an incorrect-configuration status.
            if (recordType == "INVOICE" || recordType == "ORDER_SALE" || recordType == "CREDIT" || recordType == "PAYMENT" || recordType == "BACKORDER")
            {
                // query2 stays empty unless the header query returns a row, and that empty value
                // is how the line query gets skipped for a record that was not found.
                string query1 = "";
                string query2 = "";
                // headerSeqNo is set from the header row's key so that the line query reads only
                // lines belonging to that header.
                string headerSeqNo = "";
                // Invoices, credits and payments share one transaction table. The query matches on
                // account and SEQNO only, and TRANSTYPE is selected but not used in the filter, so
                // the requested type decides how the row is mapped.
                if (recordType == "INVOICE" || recordType == "CREDIT" || recordType == "PAYMENT")
                {
                    // The join takes the account name and billing address from the customer
                    // account, while the delivery address comes from the transaction itself. Both
                    // keys are bound, so a row is found only when the record belongs to the given
                    // account.
                    query1 = "SELECT SEQNO, TRANSTYPE, DR_ACCS.ACCNO AS AccountingAccountID, DR_ACCS.NAME As AccountName, SO_SEQNO, POSTTIME, TRANSDATE, INVNO, CUSTORDERNO, DR_TRANS.DELIVADDR1 AS DeliveryAddress1, DR_TRANS.DELIVADDR2 AS DeliveryAddress2, DR_TRANS.DELIVADDR3 AS DeliveryAddress3, DR_TRANS.DELIVADDR4 AS DeliveryAddress4, DR_TRANS.DELIVADDR5 AS DeliveryAddress5, DR_TRANS.DELIVADDR6 AS DeliveryAddress6, DR_ACCS.ADDRESS1 AS BillingAddress1, DR_ACCS.ADDRESS2 AS BillingAddress2, DR_ACCS.ADDRESS3 AS BillingAddress3, DR_ACCS.ADDRESS4 AS BillingAddress4, DR_ACCS.ADDRESS5 AS BillingAddress5, SUBTOTAL, TAXTOTAL, AMOUNT, REF1, REF2, REF3 FROM DR_TRANS INNER JOIN DR_ACCS ON (DR_ACCS.ACCNO = DR_TRANS.ACCNO) WHERE DR_ACCS.ACCNO = @keyCustomerAccountID AND SEQNO = @keyRecordID";
                }
                // Sales orders and backorders share the order header table; the WAS_BACKORDERED
                // filter appended below is what separates them.
                if (recordType == "BACKORDER" || recordType == "ORDER_SALE")
                {
                    // The LEFT JOIN keeps orders that have no narrative, leaving OrderNarrative as
                    // DBNull instead of dropping the row. TAXINC is selected so that line prices
                    // can be interpreted later.
                    query1 = "SELECT SALESORD_HDR.SEQNO AS SalesSeqNo, DR_ACCS.ACCNO AS AccountingAccountID, CREATE_DATE, REFERENCE, ORDERDATE, CUSTORDERNO, SALESORD_HDR.ADDRESS1 AS DeliveryAddress1, SALESORD_HDR.ADDRESS2 AS DeliveryAddress2, SALESORD_HDR.ADDRESS3 AS DeliveryAddress3, SALESORD_HDR.ADDRESS4 AS DeliveryAddress4, SALESORD_HDR.ADDRESS5 AS DeliveryAddress5, SALESORD_HDR.ADDRESS6  AS DeliveryAddress6, DR_ACCS.ADDRESS1 AS BillingAddress1, DR_ACCS.ADDRESS2 AS BillingAddress2, DR_ACCS.ADDRESS3 AS BillingAddress3, DR_ACCS.ADDRESS4 AS BillingAddress4, DR_ACCS.ADDRESS5 AS BillingAddress5, SUBTOTAL, TAXTOTAL, ORDTOTAL, NARRATIVES.NARRATIVE AS OrderNarrative, TAXINC FROM SALESORD_HDR INNER JOIN DR_ACCS ON (DR_ACCS.ACCNO = SALESORD_HDR.ACCNO) LEFT JOIN NARRATIVES ON (SALESORD_HDR.NARRATIVE_SEQNO = NARRATIVES.SEQNO) WHERE DR_ACCS.ACCNO = @keyCustomerAccountID AND SALESORD_HDR.SEQNO = @keyRecordID";
                    // Because of this filter, asking for ORDER_SALE on an order flagged 'Y', or
                    // for BACKORDER on one flagged 'N', finds no header row, and the response then
                    // carries no record.
                    if (recordType == "ORDER_SALE")
                    {
                        query1 += " AND WAS_BACKORDERED='N'";
                    } else if (recordType == "BACKORDER")
                    {
                        query1 += " AND WAS_BACKORDERED='Y'";
                    }
                }
                // This outer try covers building the connection string and opening and closing the
                // connection. Errors in the queries themselves are caught by the inner try, which
                // reports a different status.
                try
                {
                    // Server, database, user and password all come from adaptor properties, so the
                    // connection logs in with a SQL user ID and password; integrated security is
                    // left at its default of off.
                    SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder();
                    connectionStringBuilder.DataSource = properties.getAdaptorProperty("DataSourceURI");
                    connectionStringBuilder.InitialCatalog = properties.getAdaptorProperty("DataSourceSchema");
                    connectionStringBuilder.UserID = properties.getAdaptorProperty("DataSourceUserID");
                    connectionStringBuilder.Password = properties.getAdaptorProperty("DataSourcePassword");

                    // The connection is opened once and reused for both the header query and the
                    // line query. It is closed only after both finish or the inner catch runs.
                    SqlConnection sqlConnection = new SqlConnection(connectionStringBuilder.ConnectionString);
                    sqlConnection.Open();
                    // Both keys are bound as parameters with the caller's strings, not
                    // concatenated into the SQL text.
                    SqlCommand sqlCommand1 = new SqlCommand(query1, sqlConnection);
                    sqlCommand1.Parameters.AddWithValue("@keyCustomerAccountID", keyCustomerAccountID);
                    sqlCommand1.Parameters.AddWithValue("@keyRecordID", keyRecordID);
                    try
                    {
                        SqlDataReader reader;
                        reader = sqlCommand1.ExecuteReader();
                        // Only the first row is read; SEQNO is matched exactly, so at most one
                        // header is expected. When there is no row, no record is built, query2
                        // stays empty and the request still ends as a success with no records on
                        // the document.
                        if (reader.Read())
                        {
                            if (recordType == "INVOICE" || recordType == "CREDIT" || recordType == "PAYMENT")
                            {
                                // SEQNO is kept as the record key and also becomes headerSeqNo for
                                // the line query.
                                string keyRecord = reader["SEQNO"].ToString();
                                string accountingAccountID = reader["AccountingAccountID"].ToString();
                                // POSTTIME becomes the creation date and TRANSDATE the invoice,
                                // credit or payment date, both in epoch milliseconds.
                                // Convert.ToDateTime throws on DBNull, so a null in either column
                                // fails the whole request through the inner catch.
                                long creationDate = (long)(Convert.ToDateTime(reader["POSTTIME"]) - unixStart).TotalMilliseconds;
                                long invoiceDate = (long)(Convert.ToDateTime(reader["TRANSDATE"]) - unixStart).TotalMilliseconds;
                                // SUBTOTAL, TAXTOTAL and AMOUNT are converted without null checks,
                                // so a null total also throws and ends in the processing-error
                                // status.
                                decimal totalAmount = Convert.ToDecimal(reader["SUBTOTAL"]);
                                decimal totalTax = Convert.ToDecimal(reader["TAXTOTAL"]);
                                // Freight is not read from the transaction and is reported as
                                // zero.
                                decimal totalFreight = 0;
                                decimal totalIncTax = Convert.ToDecimal(reader["AMOUNT"]);
                                // Each address is packed into three lines. The row's six delivery
                                // columns, and the account name plus five billing columns, are
                                // joined with spaces below and then trimmed.
                                string deliveryAddress1 = "";
                                string deliveryAddress2 = "";
                                string deliveryAddress3 = "";
                                string billingAddress1 = "";
                                string billingAddress2 = "";
                                string billingAddress3 = "";
                                string orderRef = "";
                                string invNum = "";
                                string invRef = "";
                                // INVNO serves as the number shown for the invoice, credit or
                                // payment. It stays empty when the column is null.
                                if (reader["INVNO"] != DBNull.Value)
                                {
                                    invNum = reader["INVNO"].ToString();
                                }
                                // SO_SEQNO links a transaction to its sales order and becomes the
                                // invoice's reference number. It is empty for transactions with no
                                // linked order.
                                if (reader["SO_SEQNO"] != DBNull.Value)
                                {
                                    orderRef = reader["SO_SEQNO"].ToString();
                                }
                                // REF1 to REF3 are joined with single spaces into one reference
                                // string; for example REF1 'A', REF2 null and REF3 'C' give 'A C'.
                                if (reader["REF1"] != DBNull.Value)
                                {
                                    invRef = reader["REF1"].ToString();
                                }
                                if (reader["REF2"] != DBNull.Value)
                                {
                                    invRef = invRef + " " + reader["REF2"].ToString();
                                }
                                if (reader["REF3"] != DBNull.Value)
                                {
                                    invRef = invRef + " " + reader["REF3"].ToString();
                                }
                                if (reader["DeliveryAddress1"] != DBNull.Value)
                                {
                                    deliveryAddress1 = reader["DeliveryAddress1"].ToString();
                                }
                                if (reader["DeliveryAddress2"] != DBNull.Value)
                                {
                                    deliveryAddress2 = reader["DeliveryAddress2"].ToString();
                                }
                                // Appending to a possibly empty value leaves a leading space:
                                // column 2 null and column 3 'Unit 4' give ' Unit 4'. The Trim
                                // calls below remove it.
                                if (reader["DeliveryAddress3"] != DBNull.Value)
                                {
                                    deliveryAddress2 = deliveryAddress2 + " " + reader["DeliveryAddress3"].ToString();
                                }
                                if (reader["DeliveryAddress4"] != DBNull.Value)
                                {
                                    deliveryAddress3 = " " + reader["DeliveryAddress4"].ToString();
                                }
                                if (reader["DeliveryAddress5"] != DBNull.Value)
                                {
                                    deliveryAddress3 = deliveryAddress3 + " " + reader["DeliveryAddress5"].ToString();
                                }
                                if (reader["DeliveryAddress6"] != DBNull.Value)
                                {
                                    deliveryAddress3 = deliveryAddress3 + " " + reader["DeliveryAddress6"].ToString();
                                }
                                if (reader["AccountName"] != DBNull.Value)
                                {
                                    billingAddress1 = reader["AccountName"].ToString();
                                }
                                if (reader["BillingAddress1"] != DBNull.Value)
                                {
                                    billingAddress2 = reader["BillingAddress1"].ToString();
                                }
                                if (reader["BillingAddress2"] != DBNull.Value)
                                {
                                    billingAddress2 = billingAddress2 + " " + reader["BillingAddress2"].ToString();
                                }
                                if (reader["BillingAddress3"] != DBNull.Value)
                                {
                                    billingAddress2 = billingAddress2 + " " + reader["BillingAddress3"].ToString();
                                }
                                if (reader["BillingAddress4"] != DBNull.Value)
                                {
                                    billingAddress3 = " " + reader["BillingAddress4"].ToString();
                                }
                                if (reader["BillingAddress5"] != DBNull.Value)
                                {
                                    billingAddress3 = billingAddress3 + " " + reader["BillingAddress5"].ToString();
                                }
                                // Trim strips the leading spaces the joins leave when an earlier
                                // column is null. A column holding an empty string rather than
                                // null still adds a space, which can leave a double space inside a
                                // line.
                                deliveryAddress1 = deliveryAddress1.Trim();
                                deliveryAddress2 = deliveryAddress2.Trim();
                                deliveryAddress3 = deliveryAddress3.Trim();
                                billingAddress1 = billingAddress1.Trim();
                                billingAddress2 = billingAddress2.Trim();
                                billingAddress3 = billingAddress3.Trim();
                                orderRef = orderRef.Trim();

                                // Only the branch matching recordType creates its list and record.
                                // The record is added to its list before it is filled, and the
                                // same object later receives its lines.
                                if (recordType == "INVOICE")
                                {
                                    invoiceRecords = new List<ESDRecordCustomerAccountEnquiryInvoice>();
                                    invoiceRecord = new ESDRecordCustomerAccountEnquiryInvoice();
                                    invoiceRecords.Add(invoiceRecord);
                                    // keyInvoiceID carries the database SEQNO, while invoiceID and
                                    // invoiceNumber both carry INVNO, so the key and the displayed
                                    // number differ.
                                    invoiceRecord.keyInvoiceID = keyRecord;
                                    invoiceRecord.invoiceID = invNum;
                                    invoiceRecord.invoiceNumber = invNum;
                                    // The invoice's reference number is the linked sales order
                                    // sequence number, and its customer reference is the joined
                                    // REF fields.
                                    invoiceRecord.referenceNumber = orderRef;
                                    invoiceRecord.customerReference = invRef;
                                    invoiceRecord.deliveryAddress1 = deliveryAddress1;
                                    invoiceRecord.deliveryAddress2 = deliveryAddress2;
                                    invoiceRecord.deliveryAddress3 = deliveryAddress3;
                                    invoiceRecord.billingAddress1 = billingAddress1;
                                    invoiceRecord.billingAddress2 = billingAddress2;
                                    invoiceRecord.billingAddress3 = billingAddress3;
                                    invoiceRecord.creationDate = creationDate;
                                    invoiceRecord.invoiceDate = invoiceDate;
                                    invoiceRecord.keyCustomerAccountID = accountingAccountID;
                                    invoiceRecord.customerAccountCode = accountingAccountID;
                                    invoiceRecord.language = WebResultConstants.LANG_EN_AU;
                                    // The three totals are copied from SUBTOTAL, TAXTOTAL and
                                    // AMOUNT as stored, not recomputed from each other.
                                    invoiceRecord.totalExTax = totalAmount;
                                    invoiceRecord.totalTax = totalTax;
                                    invoiceRecord.totalFreightExTax = totalFreight;
                                    invoiceRecord.totalIncTax = totalIncTax;
                                }
                                else if (recordType == "CREDIT")
                                {
                                    creditRecords = new List<ESDRecordCustomerAccountEnquiryCredit>();
                                    creditRecord = new ESDRecordCustomerAccountEnquiryCredit();
                                    creditRecords.Add(creditRecord);
                                    // For a credit, the ID and key are both SEQNO and INVNO
                                    // becomes the credit number. Unlike an invoice, the joined REF
                                    // fields become the reference number, and SO_SEQNO is not
                                    // used.
                                    creditRecord.keyCreditID = keyRecord;
                                    creditRecord.creditID = creditRecord.keyCreditID;
                                    creditRecord.creditNumber = invNum;
                                    creditRecord.referenceNumber = invRef;
                                    creditRecord.deliveryAddress1 = deliveryAddress1;
                                    creditRecord.deliveryAddress2 = deliveryAddress2;
                                    creditRecord.deliveryAddress3 = deliveryAddress3;
                                    creditRecord.billingAddress1 = billingAddress1;
                                    creditRecord.billingAddress2 = billingAddress2;
                                    creditRecord.billingAddress3 = billingAddress3;
                                    creditRecord.creationDate = creationDate;
                                    // TRANSDATE, read into invoiceDate above, becomes the credit
                                    // date.
                                    creditRecord.creditDate = invoiceDate;
                                    creditRecord.keyCustomerAccountID = accountingAccountID;
                                    creditRecord.customerAccountCode = accountingAccountID;
                                    creditRecord.language = WebResultConstants.LANG_EN_AU;
                                    creditRecord.totalExTax = totalAmount;
                                    creditRecord.totalTax = totalTax;
                                    creditRecord.totalFreightExTax = totalFreight;
                                    creditRecord.totalIncTax = totalIncTax;
                                }
                                else if (recordType == "PAYMENT")
                                {
                                    // A payment record carries no addresses and no tax split. Its
                                    // total is the row's AMOUNT, and only the dates, IDs, number
                                    // and reference are copied besides it.
                                    paymentRecords = new List<ESDRecordCustomerAccountEnquiryPayment>();
                                    paymentRecord = new ESDRecordCustomerAccountEnquiryPayment();
                                    paymentRecords.Add(paymentRecord);
                                    paymentRecord.keyPaymentID = keyRecord;
                                    paymentRecord.paymentID = paymentRecord.keyPaymentID;
                                    paymentRecord.paymentNumber = invNum;
                                    paymentRecord.referenceNumber = invRef;
                                    paymentRecord.creationDate = creationDate;
                                    paymentRecord.paymentDate = invoiceDate;
                                    paymentRecord.totalAmount = totalIncTax;
                                    paymentRecord.keyCustomerAccountID = accountingAccountID;
                                    paymentRecord.customerAccountCode = accountingAccountID;
                                    paymentRecord.language = WebResultConstants.LANG_EN_AU;
                                }
                                // Invoices, credits and payments all read their lines from the
                                // same invoice-lines table, keyed by the header's SEQNO.
                                query2 = "SELECT STOCKCODE, DESCRIPTION, QUANTITY, ORDERQTY, BKORDQTY, UNITPRICE, UNITPRICE_INCTAX, LINETOTAL_TAX, LINETOTAL, LINETOTAL_INCTAX  FROM DR_INVLINES WHERE HDR_SEQNO = @headerSeqNo";
                                headerSeqNo = keyRecord;
                            }
                            else if (recordType == "ORDER_SALE" || recordType == "BACKORDER")
                            {
                                // SalesSeqNo is the aliased order header SEQNO. It is the record
                                // key and also the header key for the line query.
                                string keyRecord = reader["SalesSeqNo"].ToString();
                                string accountingAccountID = reader["AccountingAccountID"].ToString();
                                // ORDERDATE is converted without a null check. orderDate copies it
                                // here, before the CREATE_DATE override below, so the override
                                // changes only the creation date; an order with no CREATE_DATE
                                // reports equal creation and order dates.
                                long creationDate = (long)(Convert.ToDateTime(reader["ORDERDATE"]) - unixStart).TotalMilliseconds;
                                long orderDate = creationDate;
                                decimal totalAmount = Convert.ToDecimal(reader["SUBTOTAL"]);
                                decimal totalTax = Convert.ToDecimal(reader["TAXTOTAL"]);
                                decimal totalFreight = 0;
                                // ORDTOTAL fills the including-tax total, and freight is again
                                // fixed at zero.
                                decimal totalIncTax = Convert.ToDecimal(reader["ORDTOTAL"]);
                                string deliveryAddress1 = "";
                                string deliveryAddress2 = "";
                                string deliveryAddress3 = "";
                                string billingAddress1 = "";
                                string billingAddress2 = "";
                                string billingAddress3 = "";
                                string orderRef = "";
                                string orderRef2 = "";
                                string orderRef3 = "";
                                if (reader["CREATE_DATE"] != DBNull.Value)
                                {
                                    creationDate = (long)(Convert.ToDateTime(reader["CREATE_DATE"]) - unixStart).TotalMilliseconds;
                                }
                                // Only the exact value 'Y' marks the order as tax-inclusive; null
                                // or any other value leaves the flag false. The flag then governs
                                // the pricing of every line of this order.
                                if (reader["TAXINC"] != DBNull.Value)
                                {
                                    recordTaxInclusive = reader["TAXINC"].ToString() == "Y";
                                }
                                // REFERENCE becomes the order's reference key and number,
                                // CUSTORDERNO becomes its order number, and the narrative becomes
                                // its description.
                                if (reader["REFERENCE"] != DBNull.Value)
                                {
                                    orderRef = reader["REFERENCE"].ToString();
                                }
                                //Turned into actual order number
                                if (reader["CUSTORDERNO"] != DBNull.Value)
                                {
                                    orderRef2 = reader["CUSTORDERNO"].ToString();
                                }
                                // OrderNarrative is DBNull when the left join found no narrative,
                                // which leaves the description empty.
                                if (reader["OrderNarrative"] != DBNull.Value)
                                {
                                    orderRef3 = reader["OrderNarrative"].ToString();
                                }
                                // Delivery columns are grouped as for transactions: column 1
                                // alone, columns 2 and 3, then columns 4 to 6.
                                if (reader["DeliveryAddress1"] != DBNull.Value)
                                {
                                    deliveryAddress1 = reader["DeliveryAddress1"].ToString();
                                }
                                if (reader["DeliveryAddress2"] != DBNull.Value)
                                {
                                    deliveryAddress2 = reader["DeliveryAddress2"].ToString();
                                }
                                if (reader["DeliveryAddress3"] != DBNull.Value)
                                {
                                    deliveryAddress2 = deliveryAddress2 + " " + reader["DeliveryAddress3"].ToString();
                                }
                                if (reader["DeliveryAddress4"] != DBNull.Value)
                                {
                                    deliveryAddress3 = " " + reader["DeliveryAddress4"].ToString();
                                }
                                if (reader["DeliveryAddress5"] != DBNull.Value)
                                {
                                    deliveryAddress3 = deliveryAddress3 + " " + reader["DeliveryAddress5"].ToString();
                                }
                                if (reader["DeliveryAddress6"] != DBNull.Value)
                                {
                                    deliveryAddress3 = deliveryAddress3 + " " + reader["DeliveryAddress6"].ToString();
                                }
                                if (reader["BillingAddress1"] != DBNull.Value)
                                {
                                    billingAddress1 = reader["BillingAddress1"].ToString();
                                }
                                if (reader["BillingAddress2"] != DBNull.Value)
                                {
                                    billingAddress2 = billingAddress2 + reader["BillingAddress2"].ToString();
                                }
                                if (reader["BillingAddress3"] != DBNull.Value)
                                {
                                    billingAddress2 = billingAddress2 + " " + reader["BillingAddress3"].ToString();
                                }
                                if (reader["BillingAddress4"] != DBNull.Value)
                                {
                                    billingAddress3 = " " + reader["BillingAddress4"].ToString();
                                }
                                if (reader["BillingAddress5"] != DBNull.Value)
                                {
                                    billingAddress3 = billingAddress3 + " " + reader["BillingAddress5"].ToString();
                                }
                                // As for transactions, trimming removes spaces left by null
                                // columns, but empty-string columns still add one.
                                deliveryAddress1 = deliveryAddress1.Trim();
                                deliveryAddress2 = deliveryAddress2.Trim();
                                deliveryAddress3 = deliveryAddress3.Trim();
                                billingAddress1 = billingAddress1.Trim();
                                billingAddress2 = billingAddress2.Trim();
                                billingAddress3 = billingAddress3.Trim();

                                // keyOrderSaleID and orderID carry the database sequence number,
                                // while the customer's order number and the REFERENCE value fill
                                // the displayed fields.
                                if (recordType == "ORDER_SALE")
                                {
                                    orderSaleRecords = new List<ESDRecordCustomerAccountEnquiryOrderSale>();
                                    orderSaleRecord = new ESDRecordCustomerAccountEnquiryOrderSale();
                                    orderSaleRecords.Add(orderSaleRecord);
                                    orderSaleRecord.keyOrderSaleID = keyRecord;
                                    orderSaleRecord.orderID = orderSaleRecord.keyOrderSaleID;
                                    orderSaleRecord.orderNumber = orderRef2;
                                    //Do not store any Order IDs to "reference" the order (the keyOrderSaleID) which is a DB ID ... Instead, store the MYOB ID, which is the reference field.
                                    orderSaleRecord.referenceKeyID = orderRef;
                                    orderSaleRecord.referenceNumber = orderRef;
                                    // referenceType marks the reference value as pointing at a
                                    // sales order.
                                    orderSaleRecord.referenceType = "ORDER_SALE";
                                    orderSaleRecord.deliveryAddress1 = deliveryAddress1;
                                    orderSaleRecord.deliveryAddress2 = deliveryAddress2;
                                    orderSaleRecord.deliveryAddress3 = deliveryAddress3;
                                    orderSaleRecord.billingAddress1 = billingAddress1;
                                    orderSaleRecord.billingAddress2 = billingAddress2;
                                    orderSaleRecord.billingAddress3 = billingAddress3;
                                    orderSaleRecord.creationDate = creationDate;
                                    orderSaleRecord.orderDate = orderDate;
                                    orderSaleRecord.keyCustomerAccountID = accountingAccountID;
                                    orderSaleRecord.customerAccountCode = accountingAccountID;
                                    orderSaleRecord.description = orderRef3;
                                    orderSaleRecord.language = WebResultConstants.LANG_EN_AU;
                                    orderSaleRecord.totalExTax = totalAmount;
                                    orderSaleRecord.totalTax = totalTax;
                                    orderSaleRecord.totalFreightExTax = totalFreight;
                                    orderSaleRecord.totalIncTax = totalIncTax;
                                }
                                else if (recordType == "BACKORDER")
                                {
                                    // A backorder is mapped exactly like a sales order but into
                                    // backorder fields. Its referenceType is also 'ORDER_SALE', so
                                    // its reference points at a sales order.
                                    backorderRecords = new List<ESDRecordCustomerAccountEnquiryBackOrder>();
                                    backorderRecord = new ESDRecordCustomerAccountEnquiryBackOrder();
                                    backorderRecords.Add(backorderRecord);
                                    backorderRecord.keyBackOrderID = keyRecord;
                                    backorderRecord.backOrderID = backorderRecord.keyBackOrderID;
                                    backorderRecord.backOrderNumber = orderRef2;
                                    //Do not store any Order IDs to "reference" the order (the keyOrderSaleID) which is a DB ID ... Instead, store the MYOB ID, which is the reference field.
                                    backorderRecord.referenceKeyID = orderRef;
                                    backorderRecord.referenceNumber = orderRef;
                                    backorderRecord.referenceType = "ORDER_SALE";
                                    backorderRecord.deliveryAddress1 = deliveryAddress1;
                                    backorderRecord.deliveryAddress2 = deliveryAddress2;
                                    backorderRecord.deliveryAddress3 = deliveryAddress3;
                                    backorderRecord.billingAddress1 = billingAddress1;
                                    backorderRecord.billingAddress2 = billingAddress2;
                                    backorderRecord.billingAddress3 = billingAddress3;
                                    backorderRecord.creationDate = creationDate;
                                    backorderRecord.backOrderDate = orderDate;
                                    backorderRecord.keyCustomerAccountID = accountingAccountID;
                                    backorderRecord.customerAccountCode = accountingAccountID;
                                    backorderRecord.description = orderRef3;
                                    backorderRecord.language = WebResultConstants.LANG_EN_AU;
                                    backorderRecord.totalExTax = totalAmount;
                                    backorderRecord.totalTax = totalTax;
                                    backorderRecord.totalFreightExTax = totalFreight;
                                    backorderRecord.totalIncTax = totalIncTax;
                                }
                                // Order lines come from the sales order lines table. Each line
                                // carries a discount and a tax rate, which the line pass uses to
                                // derive prices instead of reading stored tax values.
                                query2 = "SELECT STOCKCODE, DESCRIPTION, ORD_QUANT, BKORD_QUANT, UNITPRICE, LINETOTAL, DISCOUNT, TAXRATE FROM SALESORD_LINES WHERE HDR_SEQNO = @headerSeqNo";
                                headerSeqNo = keyRecord;
                            }
                        }
                        // The header reader must be closed before the second command runs, because
                        // by default a connection cannot keep two readers open at once.
                        reader.Close();
                        // query2 is empty when no header row was found. In that case no line query
                        // runs and no record list is placed on the document.
                        if (query2 != string.Empty)
                        {
                            // The first command variable is reused for the line query, bound to
                            // the header's key.
                            sqlCommand1 = new SqlCommand(query2, sqlConnection);
                            sqlCommand1.Parameters.AddWithValue("@headerSeqNo", headerSeqNo);
                            reader = sqlCommand1.ExecuteReader();
                            // Each branch below uses the record built in the header pass. That
                            // record always exists here, because query2 is set only in the branch
                            // that creates it.
                            if (recordType == "INVOICE")
                            {
                                List<ESDRecordCustomerAccountEnquiryInvoiceLine> lines = new List<ESDRecordCustomerAccountEnquiryInvoiceLine>();
                                while (reader.Read())
                                {
                                    ESDRecordCustomerAccountEnquiryInvoiceLine line = new ESDRecordCustomerAccountEnquiryInvoiceLine();

                                    // Every line is an ITEM. The stock code serves as line item
                                    // code, item ID and line key, so two lines with the same stock
                                    // code share a key.
                                    line.lineType = "ITEM";
                                    line.lineItemCode = reader["STOCKCODE"].ToString();
                                    line.lineItemID = line.lineItemCode;
                                    line.keyInvoiceLineID = line.lineItemID;
                                    line.description = reader["DESCRIPTION"].ToString();
                                    // quantityOrdered uses ORDERQTY rather than QUANTITY, and
                                    // quantityDelivered is zero. The totals and unit prices are
                                    // copied as stored.
                                    line.quantityOrdered = Convert.ToDecimal(reader["ORDERQTY"]);
                                    line.quantityDelivered = Convert.ToDecimal(0);
                                    line.quantityBackordered = Convert.ToDecimal(reader["BKORDQTY"]);
                                    line.totalPriceExTax = Convert.ToDecimal(reader["LINETOTAL"]);
                                    line.totalPriceIncTax = Convert.ToDecimal(reader["LINETOTAL_INCTAX"]);
                                    line.totalPriceTax = Convert.ToDecimal(reader["LINETOTAL_TAX"]);
                                    line.priceIncTax = Convert.ToDecimal(reader["UNITPRICE_INCTAX"]);
                                    line.priceExTax = Convert.ToDecimal(reader["UNITPRICE"]);
                                    // Unit tax is the difference of the stored unit prices; for
                                    // example 110 including tax and 100 excluding tax give 10. The
                                    // line tax total stays the stored LINETOTAL_TAX.
                                    line.priceTax = line.priceIncTax - line.priceExTax;
                                    line.language = WebResultConstants.LANG_EN_AU;
                                    lines.Add(line);
                                }
                                // The lines are attached to the header record before the list is
                                // copied into the document, so the document's array holds that
                                // same record carrying its lines.
                                invoiceRecord.lines = lines.ToArray();
                                document.invoiceRecords = invoiceRecords.ToArray();
                            }
                            else if (recordType == "CREDIT")
                            {
                                List<ESDRecordCustomerAccountEnquiryCreditLine> lines = new List<ESDRecordCustomerAccountEnquiryCreditLine>();
                                while (reader.Read())
                                {
                                    ESDRecordCustomerAccountEnquiryCreditLine line = new ESDRecordCustomerAccountEnquiryCreditLine();

                                    line.lineType = "ITEM";
                                    line.lineItemCode = reader["STOCKCODE"].ToString();
                                    line.lineItemID = line.lineItemCode;
                                    line.keyCreditLineID = line.lineItemID;
                                    line.description = reader["DESCRIPTION"].ToString();
                                    // A credit line has a single quantity, taken from ORDERQTY.
                                    line.quantity = Convert.ToDecimal(reader["ORDERQTY"]);
                                    line.totalPriceExTax = Convert.ToDecimal(reader["LINETOTAL"]);
                                    line.totalPriceIncTax = Convert.ToDecimal(reader["LINETOTAL_INCTAX"]);
                                    line.totalPriceTax = Convert.ToDecimal(reader["LINETOTAL_TAX"]);
                                    line.priceIncTax = Convert.ToDecimal(reader["UNITPRICE_INCTAX"]);
                                    line.priceExTax = Convert.ToDecimal(reader["UNITPRICE"]);
                                    line.priceTax = line.priceIncTax - line.priceExTax;
                                    line.language = WebResultConstants.LANG_EN_AU;
                                    lines.Add(line);
                                }
                                creditRecord.lines = lines.ToArray();
                                document.creditRecords = creditRecords.ToArray();
                            }
                            else if (recordType == "PAYMENT")
                            {
                                // Payment lines reuse the invoice-lines rows. Each line's amount
                                // ends up as LINETOTAL_INCTAX.
                                List<ESDRecordCustomerAccountEnquiryPaymentLine> lines = new List<ESDRecordCustomerAccountEnquiryPaymentLine>();
                                while (reader.Read())
                                {
                                    ESDRecordCustomerAccountEnquiryPaymentLine line = new ESDRecordCustomerAccountEnquiryPaymentLine();

                                    line.lineType = "ITEM";
                                    line.lineItemCode = reader["STOCKCODE"].ToString();
                                    line.lineItemID = line.lineItemCode;
                                    line.keyPaymentLineID = line.lineItemID;
                                    line.description = reader["DESCRIPTION"].ToString();
                                    line.amount = Convert.ToDecimal(reader["ORDERQTY"]);
                                    line.amount = Convert.ToDecimal(reader["LINETOTAL_INCTAX"]);
                                    line.language = WebResultConstants.LANG_EN_AU;
                                    lines.Add(line);
                                }
                                paymentRecord.lines = lines.ToArray();
                                document.paymentRecords = paymentRecords.ToArray();
                            }
                            else if (recordType == "ORDER_SALE")
                            {
                                List<ESDRecordCustomerAccountEnquiryOrderSaleLine> lines = new List<ESDRecordCustomerAccountEnquiryOrderSaleLine>();
                                while (reader.Read())
                                {
                                    ESDRecordCustomerAccountEnquiryOrderSaleLine line = new ESDRecordCustomerAccountEnquiryOrderSaleLine();

                                    line.lineType = "ITEM";
                                    line.lineItemCode = reader["STOCKCODE"].ToString();
                                    line.lineItemID = line.lineItemCode;
                                    line.keyOrderSaleLineID = line.lineItemID;
                                    line.description = reader["DESCRIPTION"].ToString();
                                    line.quantityOrdered = Convert.ToDecimal(reader["ORD_QUANT"]);
                                    line.quantityDelivered = Convert.ToDecimal(0);
                                    line.quantityBackordered = Convert.ToDecimal(reader["BKORD_QUANT"]);

                                    // A null tax rate counts as zero, which makes the
                                    // including-tax and excluding-tax unit prices equal.
                                    decimal taxRate = new decimal(0);
                                    if (reader["TAXRATE"] != DBNull.Value)
                                    {
                                        taxRate = Convert.ToDecimal(reader["TAXRATE"]);
                                    }
                                    // The order's TAXINC flag decides which stored figures include
                                    // tax. Inclusive orders keep LINETOTAL as the including-tax
                                    // total and derive excluding-tax figures from UNITPRICE;
                                    // exclusive orders do the reverse.
                                    if (recordTaxInclusive)
                                    {
                                        line.totalPriceIncTax = Convert.ToDecimal(reader["LINETOTAL"]);
                                        line.priceIncTax = Convert.ToDecimal(reader["UNITPRICE"]);

                                        // DISCOUNT is treated as a percentage taken off the unit
                                        // price. The stored LINETOTAL is kept as is, without
                                        // applying the discount again.
                                        decimal priceDiscount = Convert.ToDecimal(reader["DISCOUNT"]);

                                        //This cannot be done for totals recorded in the table, as there is no way to split the discount value between tax and non tax
                                        //For this reason, the value of tax will always be inaccurate for discounted lines
                                        line.priceIncTax = line.priceIncTax - (priceDiscount / 100 * line.priceIncTax);
                                        line.priceTax = Convert.ToDecimal(reader["UNITPRICE"]);
                                        // For example, UNITPRICE 110, DISCOUNT 10, TAXRATE 10 and
                                        // quantity 2 give priceIncTax 99, priceExTax 90, priceTax
                                        // 9, totalPriceExTax 180 and totalPriceTax 18.
                                        // totalPriceIncTax keeps the stored LINETOTAL.
                                        line.priceExTax = line.priceIncTax / (1 + (taxRate / 100));
                                        line.priceTax = line.priceIncTax - line.priceExTax;
                                        // Totals are built from the ordered quantity, not the
                                        // backordered quantity.
                                        line.totalPriceExTax = line.priceExTax * line.quantityOrdered;
                                        line.totalPriceTax = line.priceTax * line.quantityOrdered;
                                    }
                                    else
                                    {
                                        // In the exclusive branch, LINETOTAL is the excluding-tax
                                        // total, and tax is added on top of the discounted unit
                                        // price.
                                        line.totalPriceExTax = Convert.ToDecimal(reader["LINETOTAL"]);
                                        line.priceExTax = Convert.ToDecimal(reader["UNITPRICE"]);

                                        decimal priceDiscount = Convert.ToDecimal(reader["DISCOUNT"]);

                                        line.priceExTax = line.priceExTax - (priceDiscount / 100 * line.priceExTax);
                                        line.priceTax = Convert.ToDecimal(reader["UNITPRICE"]);
                                        // For example, UNITPRICE 100, DISCOUNT 10, TAXRATE 10 and
                                        // quantity 3 give priceExTax 90, priceIncTax 99, priceTax
                                        // 9, totalPriceIncTax 297 and totalPriceTax 27.
                                        line.priceIncTax = line.priceExTax * (1 + (taxRate / 100));
                                        line.priceTax = line.priceIncTax - line.priceExTax;
                                        line.totalPriceIncTax = line.priceIncTax * line.quantityOrdered;
                                        line.totalPriceTax = line.priceTax * line.quantityOrdered;
                                    }

                                    line.language = WebResultConstants.LANG_EN_AU;
                                    lines.Add(line);
                                }
                                // As for invoices, the lines are attached before the list is
                                // copied into the document.
                                orderSaleRecord.lines = lines.ToArray();
                                document.orderSaleRecords = orderSaleRecords.ToArray();
                            }
                            else if (recordType == "BACKORDER")
                            {
                                // Backorder lines use the same columns and pricing rules as sales
                                // order lines, including the order's tax-inclusive flag.
                                List<ESDRecordCustomerAccountEnquiryBackOrderLine> lines = new List<ESDRecordCustomerAccountEnquiryBackOrderLine>();
                                while (reader.Read())
                                {
                                    ESDRecordCustomerAccountEnquiryBackOrderLine line = new ESDRecordCustomerAccountEnquiryBackOrderLine();

                                    line.lineType = "ITEM";
                                    line.lineItemCode = reader["STOCKCODE"].ToString();
                                    line.lineItemID = line.lineItemCode;
                                    line.keyBackOrderLineID = line.lineItemID;
                                    line.description = reader["DESCRIPTION"].ToString();
                                    line.quantityOrdered = Convert.ToDecimal(reader["ORD_QUANT"]);
                                    line.quantityDelivered = Convert.ToDecimal(0);
                                    line.quantityBackordered = Convert.ToDecimal(reader["BKORD_QUANT"]);

                                    decimal taxRate = new decimal(0);
                                    if (reader["TAXRATE"] != DBNull.Value)
                                    {
                                        taxRate = Convert.ToDecimal(reader["TAXRATE"]);
                                    }
                                    if (recordTaxInclusive)
                                    {
                                        line.totalPriceIncTax = Convert.ToDecimal(reader["LINETOTAL"]);
                                        line.priceIncTax = Convert.ToDecimal(reader["UNITPRICE"]);

                                        decimal priceDiscount = Convert.ToDecimal(reader["DISCOUNT"]);

                                        //This cannot be done for totals recorded in the table, as there is no way to split the discount value between tax and non tax
                                        //For this reason, the value of tax will always be inaccurate for discounted lines
                                        line.priceIncTax = line.priceIncTax - (priceDiscount / 100 * line.priceIncTax);
                                        line.priceTax = Convert.ToDecimal(reader["UNITPRICE"]);
                                        // With the same figures as the sales order example (110,
                                        // 10 percent discount, 10 percent tax), the unit price
                                        // excluding tax is 90 and the unit tax is 9.
                                        line.priceExTax = line.priceIncTax / (1 + (taxRate / 100));
                                        line.priceTax = line.priceIncTax - line.priceExTax;
                                        line.totalPriceExTax = line.priceExTax * line.quantityOrdered;
                                        line.totalPriceTax = line.priceTax * line.quantityOrdered;
                                    }
                                    else
                                    {
                                        line.totalPriceExTax = Convert.ToDecimal(reader["LINETOTAL"]);
                                        line.priceExTax = Convert.ToDecimal(reader["UNITPRICE"]);

                                        decimal priceDiscount = Convert.ToDecimal(reader["DISCOUNT"]);

                                        line.priceExTax = line.priceExTax - (priceDiscount / 100 * line.priceExTax);
                                        line.priceTax = Convert.ToDecimal(reader["UNITPRICE"]);
                                        // Tax is added after the discount, so 100 with a 10
                                        // percent discount and a 10 percent rate gives 99
                                        // including tax.
                                        line.priceIncTax = line.priceExTax * (1 + (taxRate / 100));
                                        line.priceTax = line.priceIncTax - line.priceExTax;
                                        line.totalPriceIncTax = line.priceIncTax * line.quantityOrdered;
                                        line.totalPriceTax = line.priceTax * line.quantityOrdered;
                                    }

                                    line.language = WebResultConstants.LANG_EN_AU;
                                    lines.Add(line);
                                }

                                // The lines are attached before the list reaches the document, as
                                // in the other branches.
                                backorderRecord.lines = lines.ToArray();
                                document.backOrderRecords = backorderRecords.ToArray();
                            }
                        }
                        // This is reached when both readers finish without an exception, including
                        // the case where no header was found.
                        successfulRequest = true;

                        // The debug entry records both query texts but not the bound parameter
                        // values.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Account record data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", query1 + " " + query2, MessageLogEvent.DEBUG);
                    }
                    catch (Exception e)
                    {
                        // Any exception while reading or mapping ends here, such as a null in a
                        // column converted without a check. successfulRequest stays false, so the
                        // end of the method does not override this processing-error status.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain an account record from " + CONNECTOR_INTERNAL_NAME + " data source.", e.Message + " Query1: " + query1 + " Query2: " + query2, MessageLogEvent.ERROR);
                        document.message = "An error occurred whilst trying to obtain an account record from the accounting system. Either gathering the data has become unresponsive or a data error has occurred. Try requesting the data again or informing us of the issue if it still occurs.";
                        document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    // The connection is closed whether the inner try finishes or catches. An
                    // exception from Close itself is reported by the outer catch as a connection
                    // problem, overwriting any processing-error message.
                    sqlConnection.Close();
                }
                catch (Exception e)
                {
                    // This is reached when, for example, the connection string cannot be built,
                    // the connection cannot be opened, or Close fails. The document then carries
                    // the connection-missing status.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_INTERNAL_NAME + " datasource or close its connection.", e.Message, MessageLogEvent.ERROR);
                    document.message = "The accounting record could not be retrived from the accounting system due to a connection issue. Please inform us of this issue.";
                    document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // An unknown record type is reported as a connector configuration problem, not as
                // a data error.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Accounting record cannot be obtained.", "An invalid record type was requested.", MessageLogEvent.ERROR);
                document.message = "The accounting record could not be retrived from the accounting system since an invalid record type was requested. Please inform us of this issue";
                document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            // Success overwrites the default status and message and attaches the empty configs
            // map. Any record arrays were already placed on the document during the line pass.
            if (successfulRequest)
            {
                document.configs = configs;
                document.resultStatus = WebResultConstants.RESULT_SUCCESS;
                document.message = "Data successfully obtained.";
            }

            // The document is returned in every case, so callers must check resultStatus rather
            // than expect an exception.
            return document;
        }
    }
}
