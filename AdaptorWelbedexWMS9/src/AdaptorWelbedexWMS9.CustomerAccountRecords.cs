using ConnectorLibrary;
using EcommerceStandardsDocuments;
using System;
using System.Collections.Generic;
using System.Data.Odbc;

namespace AdaptorWelbedexWMS9
{
    /// <summary>
    /// Adaptor class for Welbedex WMS Version 9 connections, allowing the connector to communicate with Welbedex WMS Version 9 datasources and provide 
    /// data through standard objects.
    /// </summary>
    /// <remarks>Must inherit from the Adaptor class to be usable via the connector. This adaptor uses an ODBC connection.</remarks>
    public partial class AdaptorWelbedexWMS9 : Adaptor
    {
        /// <summary>
        /// The key function that returns customer account enquiry records (unpaid/outstanding invoices and existing invoices (sales)).
        /// </summary>
        /// <param name="keyCustomerAccountID">ID of the customer account to return customer account enquiry records for.</param>
        /// <param name="recordType">The type of record to return.</param>
        /// <param name="beginDate">The date to start returning records from (unix timestamp in milliseconds) or if searching using searchType being referenceRecordID, the record ID search term.</param>
        /// <param name="endDate">The date to finish returning records from (unix timestamp in milliseconds), if 0 then we return all records from the start date specified to todays date.</param>
        /// <param name="pageNumber">The paginated page of records to return, starts from page 1, returns max records (per numberOfRecords) for this page on.</param>
        /// <param name="numberOfRecords">The max number of records to return for the data set, default is 100, this will limit the records to return and set the end of the pages. This parameter can be overridden by a connector configuration item.</param>
        /// <param name="outstandingRecords">If true, the connector only returns records that are outstanding, ie. have any unpaid amount for invoices, sales and credits.</param>
        /// <param name="searchString">A string to search record IDs using where record ID's contain the string. If specified the begin and end dates are ignored.</param>
        /// <param name="keyRecordIDs">A comma-separated (no spaces) string list of record ID's to return the details for, used by getStockItem type calls that are called when polling and the full list of record ID's is already known.
        /// Normally set to a blank string where all the records matching other criteria are returned for the page.</param>
        /// <param name="searchType">If "referenceRecordID" then it matches records based on their customer order number (ie. purchaseOrderNumber), if "purchaseOrderNumber" then matches records based on their customer order number (or purchaseOrderNumber), 
        /// if "createdByUserAccountID" then matches records based on the account ID that created the record, if "invoiceRecordID" then matches records based on the invoice (record) ID and 
        /// returns a single invoice or sale record (leave keyCustomerAccountID blank), if blank then matches based on the record ID (commonly an invoice number) and begin and end dates.</param>
        /// <returns>The ESDocumentCustomerAccountEnquiry object that contains the list of customer account enquiry records that match the given criteria.</returns>
        public override ESDocumentCustomerAccountEnquiry getCustomerAccountRecords(string keyCustomerAccountID, string recordType, long beginDate, long endDate, int pageNumber, int numberOfRecords, string outstandingRecords, string searchString, string keyRecordIDs, string searchType)
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get customer account enquiry records for customer account ID: " + keyCustomerAccountID + " in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);
            // The result starts as an unknown error. Each failure path replaces the message and
            // status, and only a completed read switches it to success.
            ESDocumentCustomerAccountEnquiry records = new ESDocumentCustomerAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain customer account enquiry records from the accounting/ERP system. Please inform us of this issue.", null);

            bool dataCollected = false;
            Dictionary<string, string> configSettings = new Dictionary<string, string>();
            string queryString = "";
            List<OdbcParameter> queryParameters = new List<OdbcParameter>();
            decimal currentBalance;
            currentBalance = 0;
            bool previousAmounts = false;

            //Customer table record id
            int customerRecordID = 0;
       
            //Invoice array list to hold collected invoices
            List<ESDRecordCustomerAccountEnquiryInvoice> invoices = null;
            ESDRecordCustomerAccountEnquiryInvoice invoice = null;

            //Sales array list to hold collected sales
            List<ESDRecordCustomerAccountEnquiryOrderSale> orderSales = null;
            ESDRecordCustomerAccountEnquiryOrderSale orderSale = null;

            //Transactions array list to hold collected transactions
            List<ESDRecordCustomerAccountEnquiryTransaction> transactions = null;
            ESDRecordCustomerAccountEnquiryTransaction transaction = null;

            //BackOrder array list to hold collected transactions
            List<ESDRecordCustomerAccountEnquiryBackOrder> backOrders = null;
            ESDRecordCustomerAccountEnquiryBackOrder backOrder = null;

            //Payments array list to hold collected transactions
            List<ESDRecordCustomerAccountEnquiryPayment> payments = null;
            ESDRecordCustomerAccountEnquiryPayment payment = null;

            //Credits array list to hold collected transactions
            List<ESDRecordCustomerAccountEnquiryCredit> credits = null;
            ESDRecordCustomerAccountEnquiryCredit credit = null;

            DateTime unixStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            //Check to see we can find the account ID field used to match each ESD record with
            string keyCustomerAccountFieldName = "Customers.CardRecordID";
            if (!string.IsNullOrWhiteSpace(keyCustomerAccountFieldName))
            {
                // Only invoices, order sales, credits and payments reach the database. Any other
                // type, including transactions and back orders, ends with the configuration error
                // below.
                if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE || recordType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE || recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT ||
                    recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT)
                {
                    OdbcConnection wmsV9Connect = null;
                    try
                    {
                        //Connect to the Welbedex WMS v9 datasource to get the Sales and Transaction data
                        string wmsV9ConnectionString = "dsn=" + this.properties.getAdaptorProperty("ODBCAccountRightDSN") + ";" + "SUPPRESS_WARNINGS=true;";
                        wmsV9Connect = new OdbcConnection(wmsV9ConnectionString);

                        //Get the customer table record id
                        OdbcCommand customerInfoCmd = new OdbcCommand("SELECT CardRecordID FROM Customers WHERE " + keyCustomerAccountFieldName + " = ? ", wmsV9Connect);
                        customerInfoCmd.Parameters.AddWithValue("?", keyCustomerAccountID);

                        // The connection opens only after the lookup command is built; every query
                        // below shares it.
                        wmsV9Connect.Open();
                        OdbcDataReader customerReader = customerInfoCmd.ExecuteReader();
                        // If no customer row is found, the result below becomes an invalid-data
                        // error and no records query runs.
                        if (customerReader.Read())
                        {
                            customerRecordID = Convert.ToInt32(customerReader["CardRecordID"]);

                            if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE)
                            {
                                invoices = new List<ESDRecordCustomerAccountEnquiryInvoice>();
                                string paidSearch = "";
                                if (outstandingRecords == "true")
                                {
                                    // Outstanding filtering happens twice: here in SQL and again
                                    // when each invoice is added. Both keep only balances greater
                                    // than 0.
                                    paidSearch = " AND (OutstandingBalance > 0) ";
                                }

                                string recordDateSearch = "";
                                //Obviously we only use either dates or a record search
                                if (!string.IsNullOrWhiteSpace(searchString))
                                {
                                    // referenceRecordID and purchaseOrderNumber both search the
                                    // customer PO number. Any other searchType searches the
                                    // invoice number.
                                    if (!string.IsNullOrWhiteSpace(searchType) && searchType == "referenceRecordID")
                                    {
                                        //Based on the purchaseOrderNumber if requested, this is part of the API specifications
                                        recordDateSearch = " AND CustomerPONumber LIKE ? ";
                                    }
                                    else if (!string.IsNullOrWhiteSpace(searchType) && searchType == "purchaseOrderNumber")
                                    {
                                        //Based on the purchaseOrderNumber if requested
                                        recordDateSearch = " AND CustomerPONumber LIKE ? ";
                                    }
                                    else
                                    {
                                        //Based on the record ID if not requested
                                        recordDateSearch = " AND InvoiceNumber LIKE ? ";
                                    }
                                    // The term is wrapped for a contains match; "123" becomes
                                    // "%123%". Any % or _ typed in searchString also acts as a
                                    // LIKE wildcard.
                                    queryParameters.Add(new OdbcParameter("?", "%" + searchString + "%"));
                                }
                                else
                                {
                                    // No parameter is added for the date clause, so any
                                    // placeholder in the returned text would go unbound.
                                    recordDateSearch = setAccountingRecordDateClause(beginDate, endDate, "InvoiceDate");
                                }

                                if (!string.IsNullOrWhiteSpace(keyRecordIDs))
                                {
                                    string[] recordIDs = keyRecordIDs.Split(',');
                                    string recordIDSqlString = "";
                                    // Clearing drops any search value added above, because the IN
                                    // clause replaces the search or date clause entirely.
                                    // keyRecordIDs therefore overrides both searchString and the
                                    // date range.
                                    queryParameters.Clear();
                                    for (int i = 0; i < recordIDs.Length; i++)
                                    {
                                        // Each ID gets its own placeholder. For "A1,A2" this
                                        // builds ",?,?", which Substring(1) below trims to "?,?".
                                        // Empty entries from a trailing or doubled comma are still
                                        // bound as empty strings.
                                        recordIDSqlString = recordIDSqlString + ",?";
                                        queryParameters.Add(new OdbcParameter("?", recordIDs[i]));
                                    }
                                    // Substring(1) drops the leading comma. An empty keyRecordIDs
                                    // never reaches this point, so the string always has at least
                                    // one ",?".
                                    recordDateSearch = " AND InvoiceNumber IN (" + recordIDSqlString.Substring(1) + ") ";
                                }

                                //Create the records SQL query for invoices (WMS sales).
                                queryString = "SELECT InvoiceNumber, CustomerPONumber, InvoiceDate, Comment, (TotalLines + TotalTax + TaxExclusiveFreight), TotalTax, OutstandingBalance, Terms.TermsOfPaymentID AS TermsID, Terms.BalanceDueDays AS TermsDueDays, " +
                                    "Terms.BalanceDueDate AS TermsDueDate FROM Sales LEFT JOIN Terms ON (Sales.TermsID = Terms.TermsID) WHERE Sales.CardRecordID = " + customerRecordID + " " + recordDateSearch + " " + paidSearch + " AND InvoiceStatusID != 'OR' AND InvoiceNumber!='SPS' ORDER BY InvoiceDate DESC";

                            }
                            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_TRANSACTION)
                            {
                            }
                            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE)
                            {
                                orderSales = new List<ESDRecordCustomerAccountEnquiryOrderSale>();
                                // The date range applies unless the purchase order search below
                                // replaces it.
                                string recordDateSearch = setAccountingRecordDateClause(beginDate, endDate, "Sales.InvoiceDate");

                                // With purchaseOrderNumber, the PO search replaces the date range
                                // even when searchString is empty. The pattern is then "%%", which
                                // matches every sale with a non-null PO number. Other searchType
                                // values leave searchString unused here.
                                if (!string.IsNullOrWhiteSpace(searchType) && searchType == "purchaseOrderNumber")
                                {
                                    recordDateSearch = " AND CustomerPONumber LIKE ? ";
                                    queryParameters.Add(new OdbcParameter("?", "%" + searchString + "%"));
                                }

                                queryString = "SELECT InvoiceNumber, CustomerPONumber, InvoiceDate, ShipToAddress, Employees.Name AS EmployeeName FROM Sales LEFT JOIN Employees ON " +
                                    "(Sales.SalespersonID = Employees.CardRecordID) WHERE Sales.CardRecordID = " + customerRecordID + " " + recordDateSearch + " ORDER BY InvoiceDate DESC";

                            }
                            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT)
                            {
                                credits = new List<ESDRecordCustomerAccountEnquiryCredit>();
                                string recordDateSearch = "";
                                // A PO search needs both a searchString and searchType
                                // purchaseOrderNumber. A searchString alone matches the invoice
                                // number instead.
                                if (!string.IsNullOrWhiteSpace(searchString) && !string.IsNullOrWhiteSpace(searchType) && searchType == "purchaseOrderNumber")
                                {
                                    //Based on the purchaseOrderNumber if requested
                                    recordDateSearch = " AND CustomerPONumber LIKE ? ";
                                    queryParameters.Add(new OdbcParameter("?", "%" + searchString + "%"));
                                }
                                else if (!string.IsNullOrWhiteSpace(searchString))
                                {
                                    // Unlike the invoice search, a credit search by record ID must
                                    // match the invoice number exactly, not as a substring.
                                    recordDateSearch = " AND InvoiceNumber = ?";
                                    queryParameters.Add(new OdbcParameter("?", searchString));
                                }
                                else
                                {
                                    recordDateSearch = setAccountingRecordDateClause(beginDate, endDate, "Sales.InvoiceDate");
                                }

                                // Both amounts are negated so credits come out negative. For
                                // example, TotalLines 100 and TotalTax 10 give Amount -110.
                                // TotalCredits > 0 limits results to sales that have credits
                                // applied.
                                queryString = "SELECT InvoiceNumber, CustomerPONumber, InvoiceDate, Comment, (TotalLines + TotalTax) * -1 AS Amount, TotalCredits * -1 AS AmountApplied FROM Sales WHERE " +
                                    "Sales.CardRecordID = " + customerRecordID + " " + recordDateSearch + " AND TotalCredits > 0 ORDER BY Sales.InvoiceDate DESC";
                            }
                            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT)
                            {
                                payments = new List<ESDRecordCustomerAccountEnquiryPayment>();
                                string recordDateSearch = "";
                                if (!string.IsNullOrWhiteSpace(searchString))
                                {
                                    int paymentID = -1;
                                    // If parsing fails, TryParse sets paymentID to 0, replacing
                                    // the -1 above, so a non-numeric search looks for
                                    // CustomerPaymentID 0.
                                    int.TryParse(searchString, out paymentID); //Only an integer is placed in the query so a non-numeric search term cannot make it fail
                                    recordDateSearch = " AND CustomerPaymentID = " + paymentID;
                                }
                                else
                                {
                                    // Payments are dated by TransactionDate rather than
                                    // InvoiceDate.
                                    recordDateSearch = setAccountingRecordDateClause(beginDate, endDate, "TransactionDate");
                                }

                                queryString = "SELECT CustomerPaymentID, CustomerPaymentNumber, TransactionDate, Memo, TotalCustomerPayment, TotalCustomerPayment FROM CustomerPayments " +
                                    "WHERE CustomerPayments.CardRecordID = " + customerRecordID + " " + recordDateSearch + " ORDER BY TransactionDate DESC";
                            }

                            customerInfoCmd = new OdbcCommand(queryString, wmsV9Connect);
                            // ODBC binds "?" placeholders by position, not by name, so
                            // queryParameters must hold values in the same order the placeholders
                            // appear in queryString. Every branch above adds at most one search
                            // value, or the IN list, which keeps that order simple.
                            customerInfoCmd.Parameters.AddRange(queryParameters.ToArray());
                            try
                            {
                                customerReader = customerInfoCmd.ExecuteReader();

                                while (customerReader.Read())
                                {
                                    if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE && invoices != null)
                                    {
                                        //Get the slaes invoices
                                        invoice = new ESDRecordCustomerAccountEnquiryInvoice();

                                        invoice.invoiceID = customerReader["InvoiceNumber"].ToString().Trim();
                                        // The same invoice number fills the ID, key and number
                                        // fields.
                                        invoice.keyInvoiceID = invoice.invoiceID;
                                        invoice.invoiceNumber = invoice.invoiceID;
                                        // The account code returned is the numeric CardRecordID,
                                        // not the key passed in.
                                        invoice.keyCustomerAccountID = customerRecordID.ToString();
                                        invoice.customerAccountCode = invoice.keyCustomerAccountID;

                                        // Subtraction ignores DateTimeKind, so the database date
                                        // is treated as if it were UTC. For example, 2 Jan 1970
                                        // 00:00 gives 86,400,000 milliseconds.
                                        TimeSpan difference = Convert.ToDateTime(customerReader["InvoiceDate"]) - unixStart;
                                        invoice.creationDate = (long)difference.TotalMilliseconds;
                                        invoice.invoiceDate = invoice.creationDate;

                                        // Column 4 is the unnamed (TotalLines + TotalTax +
                                        // TaxExclusiveFreight) expression, so it is read by
                                        // ordinal. Inserting or reordering columns before it in
                                        // the invoice SELECT would silently read the wrong value.
                                        invoice.totalIncTax = Convert.ToDecimal(customerReader[4]);
                                        invoice.totalTax = Convert.ToDecimal(customerReader["TotalTax"]);
                                        // Example: totalIncTax 110 and totalTax 10 give totalExTax
                                        // 100.
                                        invoice.totalExTax = invoice.totalIncTax - invoice.totalTax;
                                        invoice.balance = Convert.ToDecimal(customerReader["OutstandingBalance"]);
                                        // Example: totalIncTax 110 with an outstanding balance of
                                        // 30 gives totalPaid 80. A negative balance would make
                                        // totalPaid exceed the total.
                                        invoice.totalPaid = invoice.totalIncTax - invoice.balance;
                                        invoice.language = WebResultConstants.LANG_EN_AU;
                                        // The currency is read from the adaptor property for every
                                        // record rather than from the sale.
                                        invoice.currencyCode = this.properties.getAdaptorProperty("WMSCurrencyCode");

                                        if (customerReader["CustomerPONumber"] != DBNull.Value)
                                        {
                                            invoice.referenceNumber = customerReader["CustomerPONumber"].ToString().Trim();
                                        }

                                        if (customerReader["Comment"] != DBNull.Value)
                                        {
                                            // A non-null comment is prefixed with "Reference: " in
                                            // the description.
                                            invoice.description = "Reference: " + customerReader["Comment"].ToString().Trim();
                                        }

                                        //Calculate the terms due date
                                        if (customerReader["TermsID"] != DBNull.Value)
                                        {
                                            string termsDueDays = "";
                                            string termsDueDate = "";

                                            if (customerReader["TermsDueDays"] != DBNull.Value)
                                            {
                                                termsDueDays = customerReader["TermsDueDays"].ToString();
                                            }

                                            if (customerReader["TermsDueDate"] != DBNull.Value)
                                            {
                                                termsDueDate = customerReader["TermsDueDate"].ToString();
                                            }

                                            // A failed due-date calculation is only logged; the
                                            // invoice is still added, without a due date.
                                            try
                                            {
                                                // Null TermsDueDays or TermsDueDate values are
                                                // passed as empty strings, not null.
                                                DateTime dateCalc = getAccountRecordTermsDueDate(customerReader["TermsID"].ToString(), termsDueDays, termsDueDate, Convert.ToDateTime(customerReader["InvoiceDate"]));

                                                // Only a calculated date later than
                                                // DateTime.MinValue sets dueDate; otherwise dueDate
                                                // keeps its default.
                                                if (dateCalc > DateTime.MinValue)
                                                {
                                                    difference = dateCalc - unixStart;
                                                    invoice.dueDate = (long)difference.TotalMilliseconds;
                                                }
                                            }
                                            catch (Exception exp)
                                            {
                                                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error occurred whilst trying to calculate the due date of a customer account invoice. Please notify us of this issue.", "Technical details: " + exp.Message, MessageLogEvent.ERROR);
                                            }
                                        }

                                        //You can check if the invoice is closed here, use the above outstandingRecords boolean value to decide
                                        //whether you should be using this code
                                        if (outstandingRecords == "true")
                                        {
                                            // This repeats the SQL OutstandingBalance filter, so a
                                            // change to one rule should be matched in the other.
                                            if (invoice.balance > 0)
                                            {
                                                invoices.Add(invoice);
                                            }
                                        }
                                        else
                                        {
                                            invoices.Add(invoice);
                                        }
                                    }
                                    else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_TRANSACTION)
                                    {
                                    }
                                    else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE && orderSales != null)
                                    {
                                        orderSale = new ESDRecordCustomerAccountEnquiryOrderSale();

                                        // The invoice number doubles as the order ID, key and
                                        // number.
                                        orderSale.keyOrderSaleID = customerReader["InvoiceNumber"].ToString().Trim();
                                        orderSale.orderID = orderSale.keyOrderSaleID;
                                        orderSale.orderNumber = orderSale.keyOrderSaleID;
                                        TimeSpan difference = Convert.ToDateTime(customerReader["InvoiceDate"]) - unixStart;
                                        orderSale.creationDate = (long)difference.TotalMilliseconds;
                                        orderSale.orderDate = orderSale.creationDate;
                                        // A null ShipToAddress becomes an empty location label.
                                        orderSale.locationLabel = customerReader["ShipToAddress"].ToString().Trim();
                                        orderSale.language = WebResultConstants.LANG_EN_AU;
                                        orderSale.keyCustomerAccountID = customerRecordID.ToString();
                                        orderSale.customerAccountCode = orderSale.keyCustomerAccountID;
                                        orderSale.currencyCode = this.properties.getAdaptorProperty("WMSCurrencyCode");

                                        if (customerReader["EmployeeName"] != DBNull.Value)
                                        {
                                            orderSale.salesRepName = customerReader["EmployeeName"].ToString().Trim();
                                        }
                                        if (customerReader["CustomerPONumber"] != DBNull.Value)
                                        {
                                            orderSale.referenceNumber = customerReader["CustomerPONumber"].ToString().Trim();
                                        }

                                        orderSales.Add(orderSale);
                                    }
                                    else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT && credits != null)
                                    {
                                        credit = new ESDRecordCustomerAccountEnquiryCredit();

                                        credit.creditID = customerReader["InvoiceNumber"].ToString().Trim();
                                        credit.keyCreditID = credit.creditID;
                                        credit.creditNumber = credit.creditID;
                                        // No DBNull check here. DBNull.Value.ToString() returns an
                                        // empty string, so a null PO number gives an empty
                                        // reference instead of an exception.
                                        credit.referenceNumber = customerReader["CustomerPONumber"].ToString().Trim();

                                        TimeSpan difference = Convert.ToDateTime(customerReader["InvoiceDate"]) - unixStart;
                                        credit.creationDate = (long)difference.TotalMilliseconds;
                                        credit.creditDate = credit.creationDate;

                                        // A null Comment likewise becomes an empty description,
                                        // with no "Reference: " prefix as on invoices.
                                        credit.description = customerReader["Comment"].ToString();
                                        credit.totalIncTax = Convert.ToDecimal(customerReader["Amount"]);
                                        credit.appliedAmount = Convert.ToDecimal(customerReader["AmountApplied"]);
                                        credit.language = WebResultConstants.LANG_EN_AU;

                                        credit.keyCustomerAccountID = customerRecordID.ToString();
                                        credit.customerAccountCode = credit.keyCustomerAccountID;
                                        credit.currencyCode = this.properties.getAdaptorProperty("WMSCurrencyCode");

                                        credits.Add(credit);
                                    }
                                    else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT && payments != null)
                                    {
                                        payment = new ESDRecordCustomerAccountEnquiryPayment();

                                        // The payment's database ID, not its payment number,
                                        // becomes the ID; the payment number becomes the
                                        // reference.
                                        payment.paymentID = customerReader["CustomerPaymentID"].ToString();
                                        payment.paymentNumber = payment.paymentID;
                                        payment.keyPaymentID = payment.paymentID;
                                        payment.referenceNumber = customerReader["CustomerPaymentNumber"].ToString().Trim();

                                        TimeSpan difference = Convert.ToDateTime(customerReader["TransactionDate"]) - unixStart;
                                        payment.creationDate = (long)difference.TotalMilliseconds;
                                        payment.paymentDate = payment.creationDate;

                                        // A null Memo becomes an empty description.
                                        payment.description = customerReader["Memo"].ToString();
                                        payment.totalAmount = Convert.ToDecimal(customerReader["TotalCustomerPayment"]);

                                        payment.language = WebResultConstants.LANG_EN_AU;

                                        payment.keyCustomerAccountID = customerRecordID.ToString();
                                        payment.customerAccountCode = payment.keyCustomerAccountID;
                                        payment.currencyCode = this.properties.getAdaptorProperty("WMSCurrencyCode");

                                        payments.Add(payment);
                                    }
                                }
                                customerReader.Close(); //Need to close before starting another

                                if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_TRANSACTION)
                                {
                                    //Add a row with the start balance of the account
                                    transaction = new ESDRecordCustomerAccountEnquiryTransaction();
                                    transaction.description = "Start Balance";
                                    transaction.balance = currentBalance;
                                    transaction.language = WebResultConstants.LANG_EN_AU;
                                    transactions.Add(transaction);
                                }

                                // This is set only after every row has been read without an
                                // exception, so a failure part-way through returns no records.
                                dataCollected = true;
                                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Customer Account Enquiry records data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", queryString, MessageLogEvent.DEBUG);
                            }
                            catch (Exception exp)
                            {
                                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Customer Account Enquiry records from " + CONNECTOR_INTERNAL_NAME + " data source.", exp.Message + " Query: " + queryString, MessageLogEvent.ERROR);
                                records.message = "An error occurred whilst trying to obtain Customer Account Enquiry records from the accounting/ERP system. Either gathering the data has become unresponsive or a data error has occurred. Try requesting the data again or informing us of the issue if it still occurs.";
                                records.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            }
                            wmsV9Connect.Close();
                        }
                        else
                        {
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to find and obtain Customer Account Enquiry records from " + CONNECTOR_INTERNAL_NAME + " data source.", "Couldn't find record with the ID: " + keyCustomerAccountID, MessageLogEvent.ERROR);
                            records.message = "Unable to obtain Customer Account Enquiry records from the accounting/ERP system since the account could not be found. Either the account has been changed or does not exist. Please inform us of this issue.";
                            records.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_INVALID_DATA;
                        }
                    }
                    catch (Exception exp)
                    {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_INTERNAL_NAME + " datasource or close its connection.", exp.Message + "\nQuery: " + queryString, MessageLogEvent.ERROR);
                        records.message = "The Customer Account Enquiry records could not be retrived from the accounting/ERP system due to a connection issue. Please inform us of this issue.";
                        records.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                    }
                    finally
                    {
                        if (wmsV9Connect != null)
                        {
                            wmsV9Connect.Close();
                        }
                    }
                }
                else
                {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Customer Account Enquiry records cannot be obtained.", "An invalid record type was requested.", MessageLogEvent.ERROR);
                    records.message = "The Customer Account Enquiry records could not be retrived from the accounting/ERP system since an invalid record type was requested. Please inform us of this issue";
                    records.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                }

            }
            else
            {
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Customer Account Enquiry records cannot be obtained.", "Unable to determine the account ID field used to match records with, please check the User Accounts Export settings.", MessageLogEvent.ERROR);
                records.message = "The Customer Account Enquiry records could not be retrived from the accounting/ERP system due to configuration issue. Please inform us of this issue.";
                records.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // When no data was collected, the error status and message set on the failed path are
            // returned unchanged.
            if (dataCollected)
            {
                // Each branch also requires its list to be non-null. Only the list created for the
                // requested type is set, so exactly one record array is filled.
                if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE && invoices != null)
                {
                    records.invoiceRecords = invoices.ToArray();
                    records.totalDataRecords = records.invoiceRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_TRANSACTION && transactions != null)
                {
                    records.transactionRecords = transactions.ToArray();
                    records.totalDataRecords = records.transactionRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE && orderSales != null)
                {
                    records.orderSaleRecords = orderSales.ToArray();
                    records.totalDataRecords = records.orderSaleRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER && backOrders != null)
                {
                    records.backOrderRecords = backOrders.ToArray();
                    records.totalDataRecords = records.backOrderRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT && payments != null)
                {
                    records.paymentRecords = payments.ToArray();
                    records.totalDataRecords = records.paymentRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT && credits != null)
                {
                    records.creditRecords = credits.ToArray();
                    records.totalDataRecords = records.creditRecords.Length;
                }

                // configSettings is never populated here, so the returned configs are always
                // empty.
                records.configs = configSettings;
                records.resultStatus = WebResultConstants.RESULT_SUCCESS;
                records.message = "Customer Account Enquiry Record data successfully obtained.";
            }

            return records;
        }

        /// <summary>
        /// The key function that returns Customer Account Enquiry included line report items record data (detailed invoice lines).
        /// </summary>
        /// <param name="keyCustomerAccountID">ID of the customer account to return customer account enquiry records for.</param>
        /// <param name="recordType">The type of record to return.</param>
        /// <param name="reportID">The connector configured report ID to fetch.</param>
        /// <param name="orderByField">The report ID field name to order/sort the data by.</param>
        /// <param name="orderByDirection">The direction to sort the report data by, ASC or DESC.</param>
        /// <param name="pageNumber">The paginated page of records to return, starts from page 1, returns max records (per numberOfRecords) for this page on.</param>
        /// <param name="numberOfRecords">The max number of records to return for the data set, default is 100, this will limit the records to return and set the end of the pages. This parameter can be overridden by a connector configuration item.</param>
        /// <returns>The ESDocumentCustomerAccountEnquiryLine object that contains the list of customer account enquiry line items report records.</returns>
        public override ESDocumentCustomerAccountEnquiryLine getCustomerAccountEnquiryLineReport(string keyCustomerAccountID, string recordType, string reportID, string orderByField, string orderByDirection, int pageNumber, int numberOfRecords)
        {
            ESDocumentCustomerAccountEnquiryLine records = new ESDocumentCustomerAccountEnquiryLine(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry Line Report"));
            bool dataCollected = false;

            //Note you can check this class to see how to map application data to the standard records, for now we will return none
            AdaptorDataMapping mapper = null;

            // The first document is replaced, so this method always reports that line reports are
            // unsupported, with status RESULT_ERROR_UNKNOWN.
            records = new ESDocumentCustomerAccountEnquiryLine(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry Line Report", 1, "Adaptor does not support exporting data."));

            return records;
        }

        /// <summary>
        /// The key function that returns maker records (vehicle marks).
        /// </summary>
        /// <returns>The ESDocumentMaker object that contains the collection of maker records</returns>
        public override ESDocumentMaker getMakers()
        {
            ESDocumentMaker records = new ESDocumentMaker(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Makers"), new ESDRecordMaker[0]);
            bool dataCollected = false;

            //Note you can check this class to see how to map application data to the standard records, for now we will return none
            AdaptorDataMapping mapper = null;

            // Always returns an empty maker list with the unsupported message.
            records = new ESDocumentMaker(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Makers", 1, "Adaptor does not support exporting data."), new ESDRecordMaker[0]);

            return records;
        }

        /// <summary>
        /// The key function that returns maker model records (vehicle models).
        /// </summary>
        /// <returns>The ESDocumentMakerModel object that contains the collection of maker model records</returns>
        public override ESDocumentMakerModel getMakerModels()
        {
            ESDocumentMakerModel records = new ESDocumentMakerModel(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Maker Models"), new ESDRecordMakerModel[0]);
            bool dataCollected = false;

            //Note you can check this class to see how to map application data to the standard records, for now we will return none
            AdaptorDataMapping mapper = null;

            // Always returns an empty maker model list with the unsupported message.
            records = new ESDocumentMakerModel(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Maker Models", 1, "Adaptor does not support exporting data."), new ESDRecordMakerModel[0]);

            return records;
        }

        /// <summary>
        /// The key function that returns maker model mapping records (mapping between vehicle models and parts).
        /// </summary>
        /// <returns>The ESDocumentMakerModelMapping object that contains the collection of maker model mapping records</returns>
        public override ESDocumentMakerModelMapping getMakerModelMappings()
        {
            ESDocumentMakerModelMapping records = new ESDocumentMakerModelMapping(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Maker Model Mappings"), new ESDRecordMakerModelMapping[0]);
            bool dataCollected = false;

            //Note you can check this class to see how to map application data to the standard records, for now we will return none
            AdaptorDataMapping mapper = null;

            // Always returns an empty mapping list with the unsupported message.
            records = new ESDocumentMakerModelMapping(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Maker Model Mappings", 1, "Adaptor does not support exporting data."), new ESDRecordMakerModelMapping[0]);

            return records;
        }

        /// <summary>
        /// The key function that returns general ledger account records.
        /// </summary>
        /// <returns>The ESDocumentGeneralLedgerAccount object that contains the collection of general ledger account records</returns>
        public override ESDocumentGeneralLedgerAccount getGeneralLedgerAccounts()
        {
            ESDocumentGeneralLedgerAccount records = new ESDocumentGeneralLedgerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "General Ledger Accounts"), new ESDRecordGeneralLedgerAccount[0]);
            bool dataCollected = false;

            //Note you can check this class to see how to map application data to the standard records, for now we will return none
            AdaptorDataMapping mapper = null;

            // Always returns an empty ledger account list with the unsupported message.
            records = new ESDocumentGeneralLedgerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "General Ledger Accounts", 1, "Adaptor does not support exporting data."), new ESDRecordGeneralLedgerAccount[0]);

            return records;
        }
    }
}
