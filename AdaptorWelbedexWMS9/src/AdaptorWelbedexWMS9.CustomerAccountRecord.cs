/*
 * Reads one customer account enquiry record (an invoice, sales order, credit or payment) from an
 * ODBC data source and returns it inside an ESDocumentCustomerAccountEnquiry. A header query
 * matches the customer card ID and the record key, and the first row read fills a single record.
 * For invoices, orders and payments that row also builds a second query for lines, which runs on
 * the same open connection once the header reader is closed. The sale's InvoiceTypeID picks the
 * service or the item line query, and the shared recordTypeID carries that choice into line
 * parsing. The response starts as an unknown-error result, and each failing check or catch
 * replaces it with a specific status, while finishing both query stages marks it a success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorWelbedexWMS9
{
	public partial class AdaptorWelbedexWMS9 : ConnectorLibrary.Adaptor
	{
        /// <summary>
        /// Retrieves a specific customer account record from a customer's uploaded data source used by the client's accounting/ERP system.
        /// </summary>
        /// <param name="keyCustomerAccountID">The key Account ID field value of the customer record.</param>
        /// <param name="recordType">The type of enquiry to obtain data for.</param>
        /// <param name="keyRecordID">The key ID of the record to obtain data for.</param>
        public override ESDocumentCustomerAccountEnquiry getCustomerAccountRecord(string keyCustomerAccountID, string recordType, string keyRecordID)
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get customer account enquiry record for customer account ID: " + keyCustomerAccountID + " in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            // This default status and message are returned unchanged only if no later branch
            // overwrites them. Every path below either sets its own error status or reaches the
            // success block at the end.
            ESDocumentCustomerAccountEnquiry customerAccountEnquiry = new ESDocumentCustomerAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain a customer account enquiry record from the accounting/ERP system. Please inform us of this issue.", null);
            // Set to true only at the end of the inner try, after all reading has finished without
            // an exception. The success block near the return depends on it.
            bool success = false;

            Dictionary<String, String> configsReceived = new Dictionary<string, string>();

            // Holds the sale's InvoiceTypeID ("S" or "I") from the header row. The line loops read
            // it again, so the header and line stages must agree on its value.
            string recordTypeID = "";
            string recordTypeCode = "";
            // Each list and single record stays null unless its type's header row was read. The
            // line stage checks the single record for null before adding lines, and the no-lines
            // path checks the list before attaching it.
            List<ESDRecordCustomerAccountEnquiryInvoice> invoiceRecords = null;
            ESDRecordCustomerAccountEnquiryInvoice invoiceRecord = null;
            List<ESDRecordCustomerAccountEnquiryOrderSale> orderSaleRecords = null;
            ESDRecordCustomerAccountEnquiryOrderSale orderSaleRecord = null;
            List<ESDRecordCustomerAccountEnquiryBackOrder> backOrderRecords = null;
            ESDRecordCustomerAccountEnquiryBackOrder backOrderRecord = null;
            List<ESDRecordCustomerAccountEnquiryPayment> paymentRecords = null;
            ESDRecordCustomerAccountEnquiryPayment paymentRecord = null;
            List<ESDRecordCustomerAccountEnquiryCredit> creditRecords = null;
            ESDRecordCustomerAccountEnquiryCredit creditRecord = null;

            //Get rough Epoch for later date conversions.
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            //Check the record type requested is valid.
            if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE || recordType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE || recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT || recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT)
            {
                //Get the field name to search by for getting customer details.
                string fieldName = "Customers.CardRecordID";
                if (!string.IsNullOrWhiteSpace(fieldName))
                {
                    // Both query strings start empty. An empty sqlStrLines after the header stage
                    // means no line query runs.
                    string sqlStrHeaders = "";
                    string sqlStrLines = "";
                    // These lists feed the positional ODBC "?" markers in the order they are
                    // added, so their order must match the markers in the SQL text.
                    List<string> headerParams = new List<string>();
                    List<string> lineParams = new List<string>();

                    //Get the query's needed to obtain the customer account enquiry details
                    if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE || recordType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE || recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT)
                    {
                        // The LEFT JOIN to Address keeps customers with no address row, and their
                        // address columns then come back as DBNull, which the billing checks below
                        // allow for. The two "?" markers take the customer card ID first and the
                        // invoice number second.
                        sqlStrHeaders = "SELECT Sales.SaleID AS SalesRecordID, InvoiceTypeID, Customers.CardRecordID AS AccountCardRecordID, InvoiceDate, InvoiceNumber, CustomerPONumber, ShipToAddressLine1, ShipToAddressLine2, ShipToAddressLine3, ShipToAddressLine4, Street, City, State, Country, TotalLines, TotalTax, TaxExclusiveFreight, TotalCredits, Comment FROM Sales, Customers LEFT JOIN Address ON (Address.CardRecordID=Customers.CardRecordID) WHERE Sales.CardRecordID = Customers.CardRecordID AND " + fieldName + " = ? AND InvoiceNumber = ?";
                        // Added in marker order: the customer ID fills the first "?" and
                        // keyRecordID fills the InvoiceNumber "?".
                        headerParams.Add(keyCustomerAccountID);
                        headerParams.Add(keyRecordID);
                    }
                    else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT)
                    {
                        // Only the digits of keyRecordID are kept in the text: "P-0042" becomes
                        // "0042". If no digits remain, the statement ends in "=", execution
                        // throws, and the inner catch sets the processing-error status. Only the
                        // customer ID is bound as a parameter here.
                        sqlStrHeaders = "SELECT CustomerPaymentID, CustomerPaymentNumber, TransactionDate, Memo, TotalCustomerPayment, Memo FROM CustomerPayments, Customers WHERE CustomerPayments.CardRecordID = Customers.CardRecordID AND " + fieldName + " = ? AND CustomerPaymentID=" + new string(keyRecordID.Where(char.IsDigit).ToArray());
                        headerParams.Add(keyCustomerAccountID);
                    }

                    try
                    {
                        // The DSN comes from the ODBCAccountRightDSN adaptor property, and the
                        // user and password are left empty.
                        string connectionStr = "UID=;PWD=;DSN=" + this.properties.getAdaptorProperty("ODBCAccountRightDSN") + ";";

                        // Building the connection and command, and calling Open, all sit in the
                        // outer try. A failure in any of them is reported as a missing data source
                        // connection, not as a processing error.
                        System.Data.Odbc.OdbcConnection dataSourceCon = new System.Data.Odbc.OdbcConnection(connectionStr);

                        System.Data.Odbc.OdbcCommand dataSourceQuery = new System.Data.Odbc.OdbcCommand(sqlStrHeaders, dataSourceCon);
                        foreach (string headerParam in headerParams)
                        {
                            // ODBC ignores the parameter name "?" and binds values by position, so
                            // the loop order is what maps each value to its marker.
                            dataSourceQuery.Parameters.AddWithValue("?", headerParam);
                        }

                        // If Open throws, control skips the inner try and goes to the outer catch,
                        // which sets RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING.
                        dataSourceCon.Open();

                        try
                        {
                            // Any exception from here until the success flag is set goes to the
                            // inner catch. That includes conversion errors on DBNull columns.
                            System.Data.Odbc.OdbcDataReader dataSourceQueryRead = dataSourceQuery.ExecuteReader();

                            // Only the first matching row is used, and any further rows are
                            // ignored. If no row matches, no record is built, no line query is
                            // set, and the method still reports success with no records attached.
                            if (dataSourceQueryRead.Read())
                            {
                                //The most common fields for invoices and orders - more below as applicable
                                if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE || recordType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE)
                                {
                                    // InvoiceTypeID decides how the lines are read. "S" selects
                                    // service lines and "I" selects item lines. Any other value
                                    // sets no line query, and such a record is then attached to
                                    // the response without lines.
                                    recordTypeID = dataSourceQueryRead["InvoiceTypeID"].ToString();
                                    // These values are shared by the invoice and order branches,
                                    // so they are read once before the record type is chosen.
                                    string salesRecordID = dataSourceQueryRead["SalesRecordID"].ToString();
                                    string customerAccountID = dataSourceQueryRead["AccountCardRecordID"].ToString();
                                    // DateTime subtraction ignores DateTimeKind, so the stored
                                    // date is measured against the UTC epoch as if it were UTC.
                                    // For example, 1970-01-02 00:00 gives 86,400,000 ms. A DBNull
                                    // date makes Convert.ToDateTime throw, which goes to the inner
                                    // catch.
                                    TimeSpan recordDateSpan = (Convert.ToDateTime(dataSourceQueryRead["InvoiceDate"]) - epoch);
                                    long recordCreationDate = (long)recordDateSpan.TotalMilliseconds;
                                    string recordNumber = dataSourceQueryRead["InvoiceNumber"].ToString();
                                    string customerRef = dataSourceQueryRead["CustomerPONumber"].ToString();
                                    
                                    string shipAddressLine1 = dataSourceQueryRead["ShipToAddressLine1"].ToString();
                                    string shipAddressLine2 = dataSourceQueryRead["ShipToAddressLine2"].ToString() + " " + dataSourceQueryRead["ShipToAddressLine3"].ToString();
                                    string shipAddressLine3 = dataSourceQueryRead["ShipToAddressLine4"].ToString();

                                    string billingAddressLine1 = "";
                                    string billingAddressLine2 = "";
                                    string billingAddressLine3 = "";

                                    // Convert.ToDecimal throws on DBNull, so a sale missing any of
                                    // these totals ends in the processing-error status.
                                    decimal totalExTax = Convert.ToDecimal(dataSourceQueryRead["TotalLines"]);
                                    decimal totalTax = Convert.ToDecimal(dataSourceQueryRead["TotalTax"]);
                                    decimal totalFreightExTax = Convert.ToDecimal(dataSourceQueryRead["TaxExclusiveFreight"]);
                                    // The inclusive total adds lines, tax and tax-exclusive
                                    // freight. For example, 100 + 10 + 5 gives 115. Freight tax is
                                    // not added separately.
                                    decimal totalIncTax = totalExTax + totalTax + totalFreightExTax;

                                    // Each billing line is set only when its column is not DBNull,
                                    // so customers with no address row keep empty strings.
                                    if (dataSourceQueryRead["Street"] != DBNull.Value) billingAddressLine1 = dataSourceQueryRead["Street"].ToString();
                                    if (dataSourceQueryRead["City"] != DBNull.Value) billingAddressLine2 = dataSourceQueryRead["City"].ToString();

                                    if (dataSourceQueryRead["State"] != DBNull.Value) billingAddressLine3 = dataSourceQueryRead["State"].ToString();
                                    if (dataSourceQueryRead["Country"] != DBNull.Value) billingAddressLine3 = billingAddressLine3 + " " + dataSourceQueryRead["Country"].ToString();

                                    if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE)
                                    {
                                        // The single record is added to the list before its fields
                                        // are set. The list therefore holds the same object that
                                        // the line stage later fills with lines.
                                        invoiceRecords = new List<ESDRecordCustomerAccountEnquiryInvoice>();
                                        invoiceRecord = new ESDRecordCustomerAccountEnquiryInvoice();
                                        invoiceRecords.Add(invoiceRecord);

                                        // The key is the internal sale ID, while both the display
                                        // ID and the number use the invoice number.
                                        invoiceRecord.keyInvoiceID = salesRecordID;
                                        invoiceRecord.invoiceID = recordNumber;
                                        invoiceRecord.invoiceNumber = recordNumber;
                                        invoiceRecord.referenceNumber = customerRef;

                                        invoiceRecord.deliveryAddress1 = shipAddressLine1;
                                        invoiceRecord.deliveryAddress2 = shipAddressLine2;
                                        invoiceRecord.deliveryAddress3 = shipAddressLine3;

                                        invoiceRecord.billingAddress1 = billingAddressLine1;
                                        invoiceRecord.billingAddress2 = billingAddressLine2;
                                        invoiceRecord.billingAddress3 = billingAddressLine3;

                                        // Creation and invoice date are the same millisecond
                                        // value, since the header query gives only one date.
                                        invoiceRecord.creationDate = recordCreationDate;
                                        invoiceRecord.invoiceDate = recordCreationDate;

                                        // The card record ID serves as both the key and the
                                        // account code.
                                        invoiceRecord.keyCustomerAccountID = customerAccountID;
                                        invoiceRecord.customerAccountCode = customerAccountID;

                                        invoiceRecord.language = WebResultConstants.LANG_EN_AU;
                                        invoiceRecord.totalExTax = totalExTax;
                                        invoiceRecord.totalTax = totalTax;
                                        invoiceRecord.totalFreightExTax = totalFreightExTax;
                                        invoiceRecord.totalIncTax = totalIncTax;

                                        // The currency comes from the WMSCurrencyCode adaptor
                                        // property and is not read from the sale row.
                                        invoiceRecord.currencyCode = properties.getAdaptorProperty("WMSCurrencyCode");

                                        
                                    }
                                    else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE)
                                    {
                                        // This mirrors the invoice branch field for field. The
                                        // sale ID becomes the key, and the invoice number becomes
                                        // the order ID and number.
                                        orderSaleRecords = new List<ESDRecordCustomerAccountEnquiryOrderSale>();
                                        orderSaleRecord = new ESDRecordCustomerAccountEnquiryOrderSale();
                                        orderSaleRecords.Add(orderSaleRecord);

                                        orderSaleRecord.keyOrderSaleID = salesRecordID;
                                        orderSaleRecord.orderID = recordNumber;
                                        orderSaleRecord.orderNumber = recordNumber;
                                        orderSaleRecord.referenceNumber = customerRef;

                                        orderSaleRecord.deliveryAddress1 = shipAddressLine1;
                                        orderSaleRecord.deliveryAddress2 = shipAddressLine2;
                                        orderSaleRecord.deliveryAddress3 = shipAddressLine3;

                                        orderSaleRecord.billingAddress1 = billingAddressLine1;
                                        orderSaleRecord.billingAddress2 = billingAddressLine2;
                                        orderSaleRecord.billingAddress3 = billingAddressLine3;

                                        // Creation and order date both take the invoice date in
                                        // epoch milliseconds.
                                        orderSaleRecord.creationDate = recordCreationDate;
                                        orderSaleRecord.orderDate = recordCreationDate;

                                        orderSaleRecord.keyCustomerAccountID = customerAccountID;
                                        orderSaleRecord.customerAccountCode = customerAccountID;

                                        orderSaleRecord.language = WebResultConstants.LANG_EN_AU;
                                        orderSaleRecord.totalExTax = totalExTax;
                                        orderSaleRecord.totalTax = totalTax;
                                        orderSaleRecord.totalFreightExTax = totalFreightExTax;
                                        orderSaleRecord.totalIncTax = totalIncTax;

                                        // The currency is taken from the same adaptor property as
                                        // invoices.
                                        orderSaleRecord.currencyCode = properties.getAdaptorProperty("WMSCurrencyCode"); ;

                                        
                                    }

                                    //After invoice and order differences set, set record number for getting lines.
                                    if (recordTypeID == "S")
                                    {
                                        //Set to get service sale lines
                                        sqlStrLines = "SELECT JobNumber, JobName, Description, TaxExclusiveAmount FROM ServiceSaleLines LEFT JOIN Jobs ON (ServiceSaleLines.JobID = Jobs.JobID) WHERE SaleID = ?";
                                        // The sale ID from the header row is bound to the line
                                        // query's single "?" marker.
                                        lineParams.Add(salesRecordID);
                                    }
                                    else if (recordTypeID == "I")
                                    {
                                        //Set to get item sale lines
                                        sqlStrLines = "SELECT Items.ItemNumber AS ItmNum, Description, Quantity, TaxExclusiveTotal, TaxExclusiveUnitPrice FROM ItemSaleLines, Items WHERE ItemSaleLines.ItemID = Items.ItemID AND SaleID = ?";
                                        // Item lines join ItemSaleLines to Items for the item
                                        // number, which is aliased ItmNum and read by that alias
                                        // in the line loops.
                                        lineParams.Add(salesRecordID);
                                    }
                                    else
                                    {
                                        //No line query for this type, so attach the record without lines
                                        if (invoiceRecords != null) customerAccountEnquiry.invoiceRecords = invoiceRecords.ToArray();
                                        // Only one of the two lists can be non-null here, since
                                        // each is set by its own record-type branch above.
                                        if (orderSaleRecords != null) customerAccountEnquiry.orderSaleRecords = orderSaleRecords.ToArray();
                                    }
                                }
                                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT)
                                {
                                    // Credits get no line query. A single summary line is built
                                    // from the header row instead.
                                    creditRecords = new List<ESDRecordCustomerAccountEnquiryCredit>();
                                    creditRecord = new ESDRecordCustomerAccountEnquiryCredit();
                                    creditRecords.Add(creditRecord);

                                    // The sale ID becomes the key, and the invoice number becomes
                                    // both the credit ID and the credit number.
                                    creditRecord.keyCreditID = dataSourceQueryRead["SalesRecordID"].ToString();
                                    creditRecord.creditID = dataSourceQueryRead["InvoiceNumber"].ToString();
                                    creditRecord.creditNumber = creditRecord.creditID;

                                    creditRecord.keyCustomerAccountID = dataSourceQueryRead["AccountCardRecordID"].ToString();
                                    creditRecord.customerAccountCode = creditRecord.keyCustomerAccountID;

                                    creditRecord.referenceNumber = dataSourceQueryRead["CustomerPONumber"].ToString();

                                    // The reference points back to the credit's own number and is
                                    // typed as an invoice.
                                    creditRecord.referenceKeyID = creditRecord.creditID;
                                    creditRecord.referenceType = ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE;

                                    // This converts the date to epoch milliseconds, the same way
                                    // as invoices and orders.
                                    TimeSpan recordDateSpan = (Convert.ToDateTime(dataSourceQueryRead["InvoiceDate"]) - epoch);
                                    creditRecord.creationDate = (long)recordDateSpan.TotalMilliseconds;
                                    creditRecord.creditDate = creditRecord.creationDate;

                                    creditRecord.language = WebResultConstants.LANG_EN_AU;
                                    // Comment is the only free-text field carried onto the credit.
                                    creditRecord.description = dataSourceQueryRead["Comment"].ToString();

                                    // The sign of lines plus tax is flipped, and freight is not
                                    // included. A stored 100 and 10 give -110.
                                    creditRecord.totalIncTax = (Convert.ToDecimal(dataSourceQueryRead["TotalLines"]) + Convert.ToDecimal(dataSourceQueryRead["TotalTax"])) * -1;
                                    // The sign is flipped the same way: a stored TotalCredits of
                                    // 50 gives -50.
                                    creditRecord.appliedAmount = Convert.ToDecimal(dataSourceQueryRead["TotalCredits"]) * -1;

                                    ESDRecordCustomerAccountEnquiryCreditLine creditLine = new ESDRecordCustomerAccountEnquiryCreditLine();
                                    creditLine.lineType = ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_INVOICE;
                                    // The line description turns the epoch milliseconds back into
                                    // a date. 86,400,000 becomes "1970-01-02".
                                    creditLine.description = epoch.AddMilliseconds(creditRecord.creditDate).ToString("yyyy-MM-dd");
                                    // The single line carries the credit's full signed total, so
                                    // line and header totals match.
                                    creditLine.totalPriceIncTax = creditRecord.totalIncTax;
                                    creditLine.lineItemCode = creditRecord.creditNumber;
                                    creditLine.lineItemID = creditLine.lineItemCode;

                                    creditLine.currencyCode = properties.getAdaptorProperty("WMSCurrencyCode");

                                    // The credit is attached right away because sqlStrLines stays
                                    // empty for credits and the line stage is skipped.
                                    creditRecord.lines = new ESDRecordCustomerAccountEnquiryCreditLine[] { creditLine };

                                    customerAccountEnquiry.creditRecords = creditRecords.ToArray();
                                }
                                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT)
                                {
                                    // The payment record is built from the payment query's
                                    // columns, which differ from the sales header columns.
                                    paymentRecords = new List<ESDRecordCustomerAccountEnquiryPayment>();
                                    paymentRecord = new ESDRecordCustomerAccountEnquiryPayment();
                                    paymentRecords.Add(paymentRecord);

                                    // One payment ID fills the key, the ID and the number. The
                                    // payment number column goes to referenceNumber below.
                                    paymentRecord.keyPaymentID = dataSourceQueryRead["CustomerPaymentID"].ToString();
                                    paymentRecord.paymentID = paymentRecord.keyPaymentID;
                                    paymentRecord.paymentNumber = paymentRecord.paymentID;

                                    // The transaction date is turned into epoch milliseconds the
                                    // same way as sales dates.
                                    TimeSpan recordDateSpan = (Convert.ToDateTime(dataSourceQueryRead["TransactionDate"]) - epoch);
                                    paymentRecord.creationDate = (long)recordDateSpan.TotalMilliseconds;
                                    paymentRecord.paymentDate = paymentRecord.creationDate;

                                    paymentRecord.referenceNumber = dataSourceQueryRead["CustomerPaymentNumber"].ToString();
                                    paymentRecord.description = dataSourceQueryRead["Memo"].ToString();
                                    paymentRecord.totalAmount = Convert.ToDecimal(dataSourceQueryRead["TotalCustomerPayment"]);


                                    // The account ID is taken from the request parameter, because
                                    // the payment query does not select a card ID column.
                                    paymentRecord.keyCustomerAccountID = keyCustomerAccountID;
                                    paymentRecord.customerAccountCode = keyCustomerAccountID;

                                    paymentRecord.language = WebResultConstants.LANG_EN_AU;


                                    paymentRecord.currencyCode = properties.getAdaptorProperty("WMSCurrencyCode");

                                    //After payment headers, get the payment lines records
                                    sqlStrLines = "SELECT InvoiceNumber, Date, (TotalLines + TotalTax + TaxExclusiveFreight) AS TotalPriceIncTax FROM CustomerPaymentLines, Sales WHERE sales.saleID = CustomerPaymentLines.saleId AND CustomerPaymentID =" + paymentRecord.keyPaymentID;
                                }
                            }
                            dataSourceQueryRead.Close();

                            // The line stage runs only when a header branch set a line query. That
                            // covers invoices and orders of type "S" or "I", and payments whose
                            // row was read.
                            if (sqlStrLines != string.Empty)
                            {
                                //If line query string has been set get the lines
                                dataSourceQuery = new System.Data.Odbc.OdbcCommand(sqlStrLines, dataSourceCon);
                                // Payments add nothing to lineParams because their ID is already
                                // in the SQL text. This loop therefore binds only the sale ID for
                                // invoices and orders.
                                foreach (string lineParam in lineParams)
                                {
                                    dataSourceQuery.Parameters.AddWithValue("?", lineParam);
                                }
                                dataSourceQueryRead = dataSourceQuery.ExecuteReader();

                                List<WebDataAccountRecordLine> lines = new List<WebDataAccountRecordLine>();

                                // The null check confirms the header row was read and an invoice
                                // record exists before lines are attached to it.
                                if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE && invoiceRecord != null)
                                {
                                    List<ESDRecordCustomerAccountEnquiryInvoiceLine> invoiceLines = new List<ESDRecordCustomerAccountEnquiryInvoiceLine>();

                                    while (dataSourceQueryRead.Read())
                                    {
                                        ESDRecordCustomerAccountEnquiryInvoiceLine invoiceLine = new ESDRecordCustomerAccountEnquiryInvoiceLine();

                                        // Both service and item lines are typed as item lines,
                                        // whichever query produced them.
                                        invoiceLine.lineType = ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ITEM;

                                        invoiceLine.language = WebResultConstants.LANG_EN_AU;
                                        // Service lines set only a code, a description and an
                                        // ex-tax total, with no quantity or unit price. A DBNull
                                        // job column becomes an empty string, so a line with no
                                        // job reads "Job:  " followed by its description.
                                        if (recordTypeID == "S")
                                        {
                                            invoiceLine.lineItemCode = dataSourceQueryRead["JobNumber"].ToString();
                                            invoiceLine.lineItemID = invoiceLine.lineItemCode;
                                            // The key line ID reuses the item or job code. Two
                                            // lines with the same code therefore share a key.
                                            invoiceLine.keyInvoiceLineID = invoiceLine.lineItemCode;
                                            invoiceLine.description = "Job: " + dataSourceQueryRead["JobName"].ToString() + " " + dataSourceQueryRead["Description"].ToString();

                                            invoiceLine.totalPriceExTax = Convert.ToDecimal(dataSourceQueryRead["TaxExclusiveAmount"]);
                                        }
                                        else if (recordTypeID == "I")
                                        {
                                            invoiceLine.lineItemCode = dataSourceQueryRead["ItmNum"].ToString();
                                            invoiceLine.lineItemID = invoiceLine.lineItemCode;
                                            invoiceLine.keyInvoiceLineID = invoiceLine.lineItemCode;
                                            invoiceLine.description = dataSourceQueryRead["Description"].ToString();
                                            // Invoiced quantity counts as fully delivered:
                                            // delivered equals ordered, and backordered is 0.
                                            invoiceLine.quantityOrdered = Convert.ToDecimal(dataSourceQueryRead["Quantity"]);
                                            invoiceLine.quantityDelivered = invoiceLine.quantityOrdered;
                                            invoiceLine.quantityBackordered = 0;

                                            invoiceLine.priceExTax = Convert.ToDecimal(dataSourceQueryRead["TaxExclusiveUnitPrice"]);
                                            invoiceLine.totalPriceExTax = Convert.ToDecimal(dataSourceQueryRead["TaxExclusiveTotal"]);
                                        }

                                        invoiceLines.Add(invoiceLine);
                                    }

                                    invoiceRecord.lines = invoiceLines.ToArray();
                                    // Invoice records with a line query are attached here, after
                                    // their lines are read.
                                    customerAccountEnquiry.invoiceRecords = invoiceRecords.ToArray();

                                }
                                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE && orderSaleRecord != null)
                                {
                                    // Order lines are read the same way as invoice lines. The "S"
                                    // and "I" branches set the same fields, with order-line key
                                    // names.
                                    List<ESDRecordCustomerAccountEnquiryOrderSaleLine> orderSaleLines = new List<ESDRecordCustomerAccountEnquiryOrderSaleLine>();

                                    while (dataSourceQueryRead.Read())
                                    {
                                        ESDRecordCustomerAccountEnquiryOrderSaleLine orderSaleLine = new ESDRecordCustomerAccountEnquiryOrderSaleLine();

                                        orderSaleLine.lineType = ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ITEM;

                                        orderSaleLine.language = WebResultConstants.LANG_EN_AU;
                                        if (recordTypeID == "S")
                                        {
                                            // A job line takes its code from JobNumber and its
                                            // description from the job name and text.
                                            orderSaleLine.lineItemCode = dataSourceQueryRead["JobNumber"].ToString();
                                            orderSaleLine.lineItemID = orderSaleLine.lineItemCode;
                                            orderSaleLine.keyOrderSaleLineID = orderSaleLine.lineItemCode;
                                            orderSaleLine.description = "Job: " + dataSourceQueryRead["JobName"].ToString() + " " + dataSourceQueryRead["Description"].ToString();

                                            orderSaleLine.totalPriceExTax = Convert.ToDecimal(dataSourceQueryRead["TaxExclusiveAmount"]);
                                        }
                                        else if (recordTypeID == "I")
                                        {
                                            // An item line takes its quantity and unit price from
                                            // the item query, with delivered set equal to ordered.
                                            orderSaleLine.lineItemCode = dataSourceQueryRead["ItmNum"].ToString();
                                            orderSaleLine.lineItemID = orderSaleLine.lineItemCode;
                                            orderSaleLine.keyOrderSaleLineID = orderSaleLine.lineItemCode;
                                            orderSaleLine.description = dataSourceQueryRead["Description"].ToString();
                                            orderSaleLine.quantityOrdered = Convert.ToDecimal(dataSourceQueryRead["Quantity"]);
                                            orderSaleLine.quantityDelivered = orderSaleLine.quantityOrdered;
                                            orderSaleLine.quantityBackordered = 0;

                                            orderSaleLine.priceExTax = Convert.ToDecimal(dataSourceQueryRead["TaxExclusiveUnitPrice"]);
                                            orderSaleLine.totalPriceExTax = Convert.ToDecimal(dataSourceQueryRead["TaxExclusiveTotal"]);
                                        }

                                        orderSaleLines.Add(orderSaleLine);
                                    }

                                    orderSaleRecord.lines = orderSaleLines.ToArray();
                                    // Order records with a line query are attached here, after
                                    // their lines are read.
                                    customerAccountEnquiry.orderSaleRecords = orderSaleRecords.ToArray();

                                }
                                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT && paymentRecord != null)
                                {
                                    // Each payment line represents one invoice that the payment
                                    // was applied to.
                                    List<ESDRecordCustomerAccountEnquiryPaymentLine> paymentLines = new List<ESDRecordCustomerAccountEnquiryPaymentLine>();

                                    while (dataSourceQueryRead.Read())
                                    {
                                        ESDRecordCustomerAccountEnquiryPaymentLine paymentLine = new ESDRecordCustomerAccountEnquiryPaymentLine();

                                        paymentLine.lineType = ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_INVOICE;
                                        // The line description holds the sale's date in yyyy-MM-dd
                                        // form.
                                        paymentLine.description = Convert.ToDateTime(dataSourceQueryRead["Date"]).ToString("yyyy-MM-dd"); //For invoices put payment date here
                                        // This amount is the TotalPriceIncTax column that the line
                                        // query computes as lines plus tax plus freight. For
                                        // example, 100 + 10 + 5 gives 115.
                                        paymentLine.amount = Convert.ToDecimal(dataSourceQueryRead["TotalPriceIncTax"]);

                                        paymentLine.lineItemCode = dataSourceQueryRead["InvoiceNumber"].ToString();
                                        // The invoice number serves as both the item code and the
                                        // line key.
                                        paymentLine.keyPaymentLineID = paymentLine.lineItemCode;

                                        paymentLines.Add(paymentLine);
                                    }

                                    paymentRecord.lines = paymentLines.ToArray();
                                    // The payment record is attached only after its lines are
                                    // read. A payment with no matching lines gets an empty lines
                                    // array.
                                    customerAccountEnquiry.paymentRecords = paymentRecords.ToArray();
                                }
                            }

                            //Record data successfully obtained.
                            success = true;
                            
                            // Both query strings are logged with the debug message, and
                            // sqlStrLines is empty when no line stage ran.
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Customer Account Enquiry record data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", sqlStrHeaders + " " + sqlStrLines, MessageLogEvent.DEBUG);
                        }
                        catch (Exception ex)
                        {
                            // Any failure while reading or converting rows lands here. Arrays
                            // attached before the failure stay on the response, but the status
                            // becomes a processing error.
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain a Customer Account Enquiry record from " + CONNECTOR_INTERNAL_NAME + " data source.", ex.Message + " Query1: " + sqlStrHeaders + " Query2: " + sqlStrLines, MessageLogEvent.ERROR);
                            customerAccountEnquiry.message = "An error occurred whilst trying to obtain a Customer Account Enquiry record from the accounting/ERP system. Either gathering the data has become unresponsive or a data error has occurred. Try requesting the data again or informing us of the issue if it still occurs.";
                            customerAccountEnquiry.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }

                        // This is reached after success and after an inner-catch error alike,
                        // because the inner catch does not rethrow. An exception thrown by Close
                        // itself goes to the outer catch.
                        dataSourceCon.Close();
                    }
                    catch (Exception ex)
                    {
                        // This catches failures in building or opening the connection and command,
                        // and in closing it.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_INTERNAL_NAME + " datasource or close its connection.", ex.Message, MessageLogEvent.ERROR);
                        customerAccountEnquiry.message = "The Customer Account Enquiry record could not be retrived from the accounting/ERP system due to a connection issue. Please inform us of this issue.";
                        customerAccountEnquiry.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                    }
                }
                else
                {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Customer Account Enquiry record cannot be obtained.", "Unable to determine the account ID field used to match records with, please check the User Accounts Export settings.", MessageLogEvent.ERROR);
                    customerAccountEnquiry.message = "The Customer Account Enquiry record could not be retrived from the accounting/ERP system due to configuration issue. Please inform us of this issue.";
                    customerAccountEnquiry.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                }
            }
            else
            {
                // This is reached for any other recordType value, including null, and reports it
                // as a configuration error.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Customer Account Enquiry record cannot be obtained.", "An invalid record type was requested.", MessageLogEvent.ERROR);
                customerAccountEnquiry.message = "The Customer Account Enquiry record could not be retrived from the accounting/ERP system since an invalid record type was requested. Please inform us of this issue";
                customerAccountEnquiry.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            //Record the data obtained.
            if (success == true)
            {
                customerAccountEnquiry.configs = configsReceived;

                // Success replaces both the default unknown-error status and its message. This
                // block is reached only when the inner try finished.
                customerAccountEnquiry.resultStatus = WebResultConstants.RESULT_SUCCESS;
                customerAccountEnquiry.message = "Data successfully obtained.";
            }

            // The same document object is returned on every path, carrying whichever status was
            // set last.
            return customerAccountEnquiry;
        }
    }
}
