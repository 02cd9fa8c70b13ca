/*
 * Answers a customer account enquiry by reading one customer's invoices, sales orders, backorders,
 * credits or payments from an ODBC data source and returning them in an
 * ESDocumentCustomerAccountEnquiry. A first query turns the caller's account key into the numeric
 * CardRecordID. A second query then fetches the records. Invoices and sales orders use a
 * configurable mapping template with placeholders, while backorders, credits and payments use
 * fixed SQL. Each row is copied into a record object and added to a list for its type. The lists
 * are copied into the response as arrays only after every step succeeds; failures in the guarded
 * steps leave a status and message instead.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Data.Common;
using System.Net.Mail;
using System.Linq;
using System.Web;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Windows.Forms;

using ConnectorLibrary;
using EcommerceStandardsDocuments;

using AdaptorMYOBPrem195;

namespace AdaptorMYOBPrem195
{
    // Define class to run the connector
    /// <summary>
    /// Adaptor class for communication with MYOB A/R Premium 19.5 via ODBC connections and remote web service call communication.
    /// </summary>
    public partial class AdaptorMYOBPrem195 : Adaptor
    {
        // Public Methods
        /// <summary>
        /// Queries and retrieves customer account enquiry record information from the accounting/ERP system for a particluar customer account.
        /// </summary>
        /// <param name="keyCustomerAccountID">The unique system ID of the account/contact entity to use to get records for.</param>
        /// <param name="recordType">The type of customer account record being requested for, see RECORD_TYPE constants.</param>
        /// <param name="beginDate">A filter parameter that determines the start date timestamp that records should come after.</param>
        /// <param name="endDate">A filter parameter that determines the end date timestamp that records should come before.</param>
        /// <param name="pageNumber">The page number of records to select, e.g. 1, 2, 3.</param>
        /// <param name="numberOfRecords">The number of records to restrict the data query by, e.g. 0 = all.</param>
        /// <param name="outstandingRecords">Indicates whether to restrict the data request to outstanding records only, e.g. backorders/invoices.</param>
        /// <param name="searchString">Filter string parameter to find matching records to.</param>
        /// <param name="keyRecordIDs">Filter string paramter that contains a list of record IDs, e.g. invoiceIDs, payment numbers etc.</param>
        /// <param name="searchType">Filter string parameter that indicates what record field to search against for arameter 'searchString' string.</param>
        /// <returns>Returns an ESDocument object containing the customer account enquiry record data.</returns>
        public override ESDocumentCustomerAccountEnquiry getCustomerAccountRecords(string keyCustomerAccountID, string recordType, long beginDate, long endDate, int pageNumber, int numberOfRecords, string outstandingRecords, string searchString, string keyRecordIDs, string searchType)
        {
            // Log record
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get customer account enquiry records for customer account ID: " + keyCustomerAccountID + " in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            // Setup reuseable objects
            ESDocumentCustomerAccountEnquiry responseData = new ESDocumentCustomerAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain customer account enquiry records from the accounting/ERP system. Please inform us of this issue.");
            // Set to true only at the end of the inner query block, after every row has been read
            // without an exception. The final assembly step checks it, so a failure at any earlier
            // point leaves the response holding the error status and message set on that path.
            bool successResponse = false;
            // Stays empty throughout the method and is attached to the response as-is on success,
            // so callers always receive an empty configs dictionary rather than null when the
            // request works.
            Dictionary<string, string> configs = new Dictionary<string,string>();
            string dataQuery = "";
            decimal startBalance = 0.00M;
            // Holds the CardRecordID found by the first Customers query. The fixed backorder,
            // credit and payment queries filter on it, and those record types also report it as
            // their keyCustomerAccountID and customerAccountCode in place of the key the caller
            // passed in.
            int keyCustomerAccountIDNumber = 0;
            // Each list below starts as null and is created only inside the branch for the
            // requested record type. The row loop and the final assembly both test for a non-null
            // list, so only the branch that built its query ever receives rows.
            List<ESDRecordCustomerAccountEnquiryInvoice> responseInvoiceRecords = null;
            ESDRecordCustomerAccountEnquiryInvoice responseInvoice = null;
            List<ESDRecordCustomerAccountEnquiryOrderSale> responseOrderSaleRecords = null;
            ESDRecordCustomerAccountEnquiryOrderSale responseOrderSale = null;
            List<ESDRecordCustomerAccountEnquiryTransaction> responseTransactionRecords = null;
            ESDRecordCustomerAccountEnquiryTransaction responseTransaction = null;
            List<ESDRecordCustomerAccountEnquiryBackOrder> responseBackOrderRecords = null;
            ESDRecordCustomerAccountEnquiryBackOrder responseBackOrder = null;
            List<ESDRecordCustomerAccountEnquiryPayment> responcePaymentRecords = null;
            ESDRecordCustomerAccountEnquiryPayment responsePayment = null;
            List<ESDRecordCustomerAccountEnquiryCredit> responseCreditRecords = null;
            ESDRecordCustomerAccountEnquiryCredit responseCredit = null;
            // The Unix epoch is the base for every timestamp in the response. A date read from the
            // data source has this value subtracted and the difference is expressed in whole
            // milliseconds. DateTime subtraction uses ticks only, so a reader value of unspecified
            // kind is treated as if it were already UTC.
            DateTime tsBaseDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            // Get export mapping for User Accounts to determine which field the keyCustomerAccountID is matched against which helps construct the accounting/ERP query
            AdaptorDataMapping dataMappingSalesOrderHeaderExport = null;
            // Set only in the invoice and sales order branches. Those are the only record types
            // whose columns are read through mapping aliases; backorders, credits and payments
            // read fixed column names instead.
            AdaptorDataMapping dataMapping = null;
            string[] dataMappingFieldCustomerAccountID;
            String dataSourceCustomerAccountIDField = "";
            // Passed into the mapping template through the {orderDeliveryAddressOrgNameLineNumber}
            // placeholder. A missing property converts to 0. A non-numeric value throws here,
            // before any try block, so that exception leaves this method instead of being reported
            // on the response.
            int orderDeliveryAddressOrgNameLineNumber = Convert.ToInt32(properties.getAdaptorProperty("OrderDeliveryAddressOrgNameLineNumber"));
            // Obtain field used for comparing with orders, e.g. customer account ID
            if (adaptorDataMappingList.TryGetValue("useraccount", out dataMappingSalesOrderHeaderExport))
            {
                // Looks up the export field configured for the customer account ID key inside the
                // "useraccount" mapping. If either the mapping or the key is absent, the field
                // name stays empty and the configuration error path below is taken.
                if (dataMappingSalesOrderHeaderExport.exportFieldMap.TryGetValue(SALES_ORDER_CUSTOMER_ID_FIELD_KEY_CUSTOMER_ACCOUNT_ID, out dataMappingFieldCustomerAccountID))
                {
                    // Only the first entry of the mapped field array is used. It becomes the
                    // column name in the Customers lookup, inserted into the SQL as-is rather than
                    // as a quoted value.
                    dataSourceCustomerAccountIDField = dataMappingFieldCustomerAccountID[0];
                }
            }

            // Without a customer column there is no way to match the caller's key to a customer
            // row. The method then logs the problem, returns
            // RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION and never opens a connection.
            if (!String.IsNullOrWhiteSpace(dataSourceCustomerAccountIDField))
            {
                // Check if a suitable record type has been specified
                if ((recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE) || (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_ORDER_SALE) || (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER) || (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT) || (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT))
                {
                    // This outer try covers opening the connection, the customer lookup, query
                    // building and closing the connection. Any exception there is reported as
                    // RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING. Errors while running the
                    // records query and reading its rows are caught by the inner try further down
                    // and reported with a different status.
                    try
                    {
                        // Open connecion to MYOB ODBC source (and create if needed)
                        string connStr = "dsn=" + properties.getAdaptorProperty("DataSourceName") + ";SUPPRESS_WARNINGS=true;";
                        // The connection string names only the DSN from the DataSourceName adaptor
                        // property and adds SUPPRESS_WARNINGS=true. Any credentials or driver
                        // settings must therefore come from the DSN's own configuration.
                        OdbcConnection conn = new OdbcConnection(connStr);

                        // Determine key ID of the Customers record
                        OdbcCommand cmd1 = new OdbcCommand("SELECT CardRecordID FROM Customers WHERE " + dataSourceCustomerAccountIDField + " = '" + keyCustomerAccountID.Replace("'", "''").Replace("\\", "\\\\") + "' ", conn);
                        // The lookup command is built before the connection is opened, which
                        // ADO.NET allows; the connection only has to be open when ExecuteReader
                        // runs. The caller's key has single quotes doubled and backslashes doubled
                        // before it is placed inside the quoted literal. For example, O'Neil
                        // becomes O''Neil.
                        conn.Open();
                        OdbcDataReader reader1 = cmd1.ExecuteReader();
                        // Only the first matching Customers row is read. If several customers
                        // share the same value in the configured column, the first one the driver
                        // returns decides the CardRecordID. If no row matches, the
                        // account-not-found path below is taken.
                        if (reader1.Read())
                        {
                            // Get record ID of user account record
                            keyCustomerAccountIDNumber = Convert.ToInt32(reader1["CardRecordID"]);

                            // Lets build the data query based on the record type to retrieve
                            if ((recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE) && adaptorDataMappingList.ContainsKey("exportcustomeraccountrecordinvoice"))
                            {
                                // The invoice branch is chosen only when a mapping named
                                // "exportcustomeraccountrecordinvoice" exists. Without it, no
                                // branch sets dataQuery, and the query runs with an empty string,
                                // which normally fails in the inner catch and returns a data
                                // source processing error.
                                dataMapping = adaptorDataMappingList["exportcustomeraccountrecordinvoice"];

                                // Creating the list here is what allows the row loop and the final
                                // assembly to handle invoice rows. It stays empty if the query
                                // returns no rows, and success is then reported with zero records.
                                responseInvoiceRecords = new List<ESDRecordCustomerAccountEnquiryInvoice>();

                                // Lets figure out the settings for SQL paging, not all drivers will support this
                                string whereClauseOutstandingRecords = "";
                                // The flag is compared with the exact lowercase string "true"; any
                                // other value, including "True", means every invoice is returned.
                                // When set, it adds an SQL condition on OutstandingBalance and
                                // also causes the row filter on balance further down.
                                if (outstandingRecords == "true")
                                {
                                    whereClauseOutstandingRecords = " AND (OutstandingBalance > 0) ";
                                }
                                string whereClauseDateRange = "";
                                // A non-empty search string takes the place of the date range
                                // entirely, so the begin and end dates are ignored while
                                // searching. The variable keeps its name even though it may hold a
                                // search condition rather than a date condition.
                                if (!String.IsNullOrWhiteSpace(searchString))
                                {
                                    // Check search type to determine what record field to search on
                                    if (!String.IsNullOrWhiteSpace(searchType) && (searchType == "referenceRecordID"))
                                    {
                                        // A referenceRecordID search and a purchaseOrderNumber or
                                        // referenceNumber search both produce the same condition:
                                        // a substring match on CustomerPONumber. For example,
                                        // searchString "123" gives " AND CustomerPONumber LIKE
                                        // '%123%' ".
                                        whereClauseDateRange = " AND CustomerPONumber LIKE '%" + searchString.Replace("'", "''").Replace("\\", "\\\\") + "%' ";
                                    }
                                    else if (!String.IsNullOrWhiteSpace(searchType) && ((searchType == "purchaseOrderNumber") || (searchType == "referenceNumber")))
                                    {
                                        whereClauseDateRange = " AND CustomerPONumber LIKE '%" + searchString.Replace("'", "''").Replace("\\", "\\\\") + "%' ";
                                    }
                                    else
                                    {
                                        // Any other search type, including none, matches the
                                        // search string as a substring of InvoiceNumber. Quotes
                                        // and backslashes in the search string are doubled exactly
                                        // as for the account key.
                                        whereClauseDateRange = " AND InvoiceNumber LIKE '%" + searchString.Replace("'", "''").Replace("\\", "\\\\") + "%' ";
                                    }
                                }
                                else
                                {
                                    // With no search string, the clause comes from
                                    // setAccountingRecordDateClause using the begin and end
                                    // timestamps against Sales.InvoiceDate.
                                    whereClauseDateRange = setAccountingRecordDateClause(beginDate, endDate, "Sales.InvoiceDate");
                                }
                                // Check for selection by record IDs if a list is provided
                                if (!String.IsNullOrWhiteSpace(keyRecordIDs))
                                {
                                    // A comma-separated list of record IDs replaces whatever
                                    // search or date clause was built above, so the IDs are the
                                    // only filter besides the account key and the outstanding
                                    // flag. Each piece is used exactly as split, without trimming
                                    // spaces.
                                    String[] recordIDs = keyRecordIDs.Split(',');
                                    String recordIDsList = "";
                                    for(int idx = 0; idx < recordIDs.Length; idx++)
                                    {
                                        // Each ID is escaped, wrapped in quotes and prefixed with
                                        // a comma. For example, "12,34" builds ",'12','34'".
                                        recordIDsList += ",'" + recordIDs[idx].Replace("'", "''").Replace("\\", "\\\\") + "'";
                                    }
                                    // Substring(1) removes the leading comma, giving " AND
                                    // Sales.SaleID IN ('12','34') " for the example above.
                                    whereClauseDateRange = " AND Sales.SaleID IN (" + recordIDsList.Substring(1) + ") ";
                                }

                                string limitSQLOrderByClause = "";
                                // Newest invoices are sorted first only when the mapping defines
                                // invoiceDate. The ORDER BY uses the mapping's source field rather
                                // than its alias. Without that field the clause stays empty and
                                // the row order, and so what each page contains, depends on the
                                // driver.
                                if (dataMapping.exportFieldMap.ContainsKey("invoiceDate"))
                                {
                                    limitSQLOrderByClause = " ORDER BY " + dataMapping.getDataMappingSourceField("invoiceDate") + " DESC ";
                                }
                            
                                string limitSQLClause = "";
                                // A numberOfRecords of 0 or less means no LIMIT clause, so every
                                // matching row is returned and pageNumber has no effect.
                                if (numberOfRecords > 0)
                                {
                                    // Check for which page of records to obtain
                                    int limitSQLStart = 0;
                                    if (pageNumber > 1)
                                    {
                                        // Pages are 1-based. For example, pageNumber 3 with
                                        // numberOfRecords 20 gives a start offset of (3 - 1) * 20
                                        // = 40. A pageNumber of 0, 1 or less keeps the offset at
                                        // 0, so it returns the first page.
                                        limitSQLStart = (pageNumber - 1) * numberOfRecords;
                                    }
                                    // This produces the MySQL-style "LIMIT offset, count" form, "
                                    // LIMIT 40, 20" in the example. The data source driver must
                                    // accept that syntax, or the query fails in the inner catch.
                                    limitSQLClause = " LIMIT " + limitSQLStart.ToString() + ", " + numberOfRecords.ToString();
                                }

                                // The mapping's prebuilt query is a template, and each placeholder
                                // is swapped in turn. The escaped account key, record type, paging
                                // numbers, ORDER BY and LIMIT clauses are inserted. The
                                // {whereClause} placeholder receives the search, date or ID clause
                                // joined by a space to the outstanding clause. A placeholder
                                // missing from the template is silently left out, so its filter or
                                // paging does not apply.
                                dataQuery = dataMapping.builtDataQuery.Replace("{keyCustomerAccountID}", keyCustomerAccountID.Replace("'", "''").Replace("\\", "\\\\")).Replace("{recordType}", recordType).Replace("{pageNumber}", pageNumber.ToString()).Replace("{numberOfRecords}", numberOfRecords.ToString()).Replace("{orderByClause}", limitSQLOrderByClause).Replace("{limitClause}", limitSQLClause).Replace("{whereClause}", whereClauseDateRange + " " + whereClauseOutstandingRecords).Replace("{orderDeliveryAddressOrgNameLineNumber}", orderDeliveryAddressOrgNameLineNumber.ToString());
                            }
                            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_TRANSACTION)
                            {
                            }
                            else if ((recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_ORDER_SALE) && adaptorDataMappingList.ContainsKey("exportcustomeraccountrecordordersale"))
                            {
                                // The sales order branch depends on the
                                // "exportcustomeraccountrecordordersale" mapping in the same way
                                // the invoice branch depends on its own mapping. Without that
                                // mapping no query is built here.
                                dataMapping = adaptorDataMappingList["exportcustomeraccountrecordordersale"];

                                responseOrderSaleRecords = new List<ESDRecordCustomerAccountEnquiryOrderSale>();

                                // Lets figure out the settings for SQL paging, not all drivers will support this
                                string whereClauseDateRange = setAccountingRecordDateClause(beginDate, endDate, "Sales.InvoiceDate");
                                // Unlike invoices, a sales order search applies only when
                                // searchType is "purchaseOrderNumber". It then replaces the date
                                // clause with a CustomerPONumber substring match. Any other search
                                // type keeps the date range and ignores searchString.
                                if ((!String.IsNullOrWhiteSpace(searchType)) && (searchType == "purchaseOrderNumber"))
                                {
                                    whereClauseDateRange = " AND CustomerPONumber LIKE '%" + searchString.Replace("'", "''").Replace("\\", "\\\\") + "%' ";
                                }
                                string limitSQLOrderByClause = "";
                                // Sales orders are sorted newest first by the mapping's orderDate
                                // source field when that field is mapped. Otherwise no ORDER BY is
                                // added.
                                if (dataMapping.exportFieldMap.ContainsKey("orderDate"))
                                {
                                    limitSQLOrderByClause = " ORDER BY " + dataMapping.getDataMappingSourceField("orderDate") + " DESC ";
                                }
                                string limitSQLClause = "";
                                // Paging uses the same arithmetic as the invoice branch: with
                                // numberOfRecords 10 and pageNumber 2 the clause is " LIMIT 10,
                                // 10".
                                if (numberOfRecords > 0)
                                {
                                    // Check for which page of records to obtain
                                    int limitSQLStart = 0;
                                    if (pageNumber > 1)
                                    {
                                        limitSQLStart = (pageNumber - 1) * numberOfRecords;
                                    }
                                    limitSQLClause = " LIMIT " + limitSQLStart.ToString() + ", " + numberOfRecords.ToString();
                                }

                                // The substitution matches the invoice branch except that
                                // {whereClause} receives only the date or purchase order clause.
                                // The outstanding flag has no effect on sales orders.
                                dataQuery = dataMapping.builtDataQuery.Replace("{keyCustomerAccountID}", keyCustomerAccountID.Replace("'", "''").Replace("\\", "\\\\")).Replace("{recordType}", recordType).Replace("{pageNumber}", pageNumber.ToString()).Replace("{numberOfRecords}", numberOfRecords.ToString()).Replace("{orderByClause}", limitSQLOrderByClause).Replace("{limitClause}", limitSQLClause).Replace("{whereClause}", whereClauseDateRange).Replace("{orderDeliveryAddressOrgNameLineNumber}", orderDeliveryAddressOrgNameLineNumber.ToString());
                            }
                            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER)
                            {
                                // Backorders use no mapping. Their query and column names are
                                // fixed in the code below, and the record fields are read by those
                                // fixed names.
                                responseBackOrderRecords = new List<ESDRecordCustomerAccountEnquiryBackOrder>();

                                // Get data
                                string whereClauseDateRange = setAccountingRecordDateClause(beginDate, endDate, "Sales.InvoiceDate");
                                // Searching by purchase order number replaces the date range with
                                // a CustomerPONumber substring match. The same clause is reused in
                                // all three SELECTs of the backorder query.
                                if ((!String.IsNullOrWhiteSpace(searchType)) && (searchType == "purchaseOrderNumber"))
                                {
                                    whereClauseDateRange = " AND CustomerPONumber LIKE '%" + searchString.Replace("'", "''").Replace("\\", "\\\\") + "%' ";
                                }
                                // The query returns the customer's Sales rows with InvoiceStatusID
                                // 'OR' whose BackorderSaleID appears on more than one of the
                                // customer's sales within the same filter. The row with the lowest
                                // SaleID in each such group is excluded. For example, if sales 10,
                                // 15 and 22 share one BackorderSaleID, sale 10 is dropped and 15
                                // and 22 are kept when their status matches. A BackorderSaleID
                                // used only once yields nothing. No paging is applied to
                                // backorders.
                                dataQuery = "SELECT InvoiceNumber, CustomerPONumber, InvoiceDate, ShipToAddress, Employees.Name AS EmployeeName, ShippingMethod, ShippingMethods.ShippingMethodID AS FreightCarrierCode, PromisedDate, Comment FROM Sales LEFT JOIN Employees ON (Sales.SalespersonID = Employees.CardRecordID) LEFT JOIN ShippingMethods ON(Sales.ShippingMethodID = ShippingMethods.ShippingMethodID) WHERE Sales.CardRecordID = " + keyCustomerAccountIDNumber + " " + whereClauseDateRange + " AND InvoiceStatusID = 'OR' AND Sales.SaleID NOT IN (SELECT MIN(Sales.SaleID) FROM Sales WHERE Sales.CardRecordID = " + keyCustomerAccountIDNumber + " " + whereClauseDateRange + " GROUP BY BackorderSaleID HAVING COUNT(BackorderSaleID) > 1) AND Sales.BackorderSaleID IN (SELECT BackorderSaleID FROM Sales WHERE Sales.CardRecordID = " + keyCustomerAccountIDNumber + " " + whereClauseDateRange + " GROUP BY BackorderSaleID HAVING COUNT(BackorderSaleID) > 1) ORDER BY InvoiceDate DESC";
                            }
                            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT)
                            {
                                // Credits also use fixed SQL against the Sales table, with no
                                // mapping and no paging.
                                responseCreditRecords = new List<ESDRecordCustomerAccountEnquiryCredit>();

                                // Get data
                                string whereClauseDateRange = "";
                                // A non-empty search string is matched exactly against
                                // InvoiceNumber, not as a substring. It takes priority over both
                                // the purchase order search type and the date range.
                                if (!String.IsNullOrWhiteSpace(searchString))
                                {
                                    whereClauseDateRange = " AND InvoiceNumber = '" + searchString.Replace("'", "''").Replace("\\", "\\\\") + "'";
                                }
                                else if ((!String.IsNullOrWhiteSpace(searchType)) && (searchType == "purchaseOrderNumber"))
                                {
                                    // This branch is reached only when searchString is empty or
                                    // whitespace. It then builds a purchase order condition from
                                    // that empty or whitespace text instead of applying the date
                                    // range.
                                    whereClauseDateRange = " AND CustomerPONumber LIKE '%" + searchString.Replace("'", "''").Replace("\\", "\\\\") + "%' ";
                                }
                                else
                                {
                                    // With no search, credits are limited by
                                    // setAccountingRecordDateClause on Sales.InvoiceDate, the same
                                    // date column used for invoices.
                                    whereClauseDateRange = setAccountingRecordDateClause(beginDate, endDate, "Sales.InvoiceDate");
                                }
                                // Only sales with TotalCredits above zero are returned. The
                                // amounts are negated so that credits read as negative values. For
                                // example, TotalLines 100 and TotalTax 10 give Amount -110, and
                                // TotalCredits 50 gives AmountApplied -50.
                                dataQuery = "SELECT InvoiceNumber, CustomerPONumber, InvoiceDate, Comment, (TotalLines + TotalTax) * -1 AS Amount, TotalCredits * -1 AS AmountApplied FROM Sales WHERE Sales.CardRecordID = " + keyCustomerAccountIDNumber + " " + whereClauseDateRange + " AND TotalCredits > 0 ORDER BY Sales.InvoiceDate DESC";
                            }
                            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT)
                            {
                                // Payments come from the CustomerPayments table through fixed SQL,
                                // with no mapping and no paging.
                                responcePaymentRecords = new List<ESDRecordCustomerAccountEnquiryPayment>();

                                // Get data
                                string whereClauseDateRange = "";
                                if (!String.IsNullOrWhiteSpace(searchString))
                                {
                                    int searchStringNumeric = -1;
                                    int.TryParse(searchString, out searchStringNumeric);
                                    // The search string is treated as a numeric payment ID and
                                    // added without quotes. int.TryParse sets its output to 0 when
                                    // parsing fails. A non-numeric search such as "ABC" therefore
                                    // becomes " AND CustomerPaymentID = 0", replacing the initial
                                    // -1.
                                    whereClauseDateRange = " AND CustomerPaymentID = " + searchStringNumeric;
                                }
                                else
                                {
                                    // Without a search, payments are limited by TransactionDate
                                    // rather than an invoice date column.
                                    whereClauseDateRange = setAccountingRecordDateClause(beginDate, endDate, "TransactionDate");
                                }
                                // TotalCustomerPayment is selected twice. Reading a column by name
                                // returns the first match, so the loop below sees one value. Rows
                                // are sorted newest first by TransactionDate.
                                dataQuery = "SELECT CustomerPaymentID, CustomerPaymentNumber, TransactionDate, Memo, TotalCustomerPayment, TotalCustomerPayment FROM CustomerPayments WHERE CustomerPayments.CardRecordID = " + keyCustomerAccountIDNumber + " " + whereClauseDateRange + " ORDER BY TransactionDate DESC";
                            }

                            // The final SQL text is reported through setDataExportMessage before
                            // it runs. The same text is also included in the debug and error log
                            // entries below, so a failing query can be inspected.
                            setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "SQL Query: " + dataQuery);

                            // Build ODBC command
                            cmd1 = new OdbcCommand(dataQuery, conn);
                            try
                            {
                                // The records query reuses the connection already opened for the
                                // customer lookup. Any exception from here until the success flag
                                // is set is handled by the inner catch, including bad SQL, a
                                // missing column or a failed type conversion.
                                reader1 = cmd1.ExecuteReader();
                                while (reader1.Read())
                                {
                                    // The record type and the non-null list together pick the
                                    // branch for each row. If the invoice mapping was missing, the
                                    // list is still null, so no invoice rows are added even if a
                                    // query ran.
                                    if ((recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE) && (responseInvoiceRecords != null))
                                    {
                                        // Get the invoice record value fields
                                        responseInvoice = new ESDRecordCustomerAccountEnquiryInvoice();

                                        // Each mapped field is copied only when the mapping
                                        // defines it and the row's value is not DBNull. Otherwise
                                        // the record keeps its default. The column is read by the
                                        // mapping's alias, so the alias must match a column name
                                        // the template selects, or the reader throws and the whole
                                        // request fails.
                                        if (dataMapping.exportFieldMap.ContainsKey(SALES_ORDER_CUSTOMER_ID_FIELD_KEY_CUSTOMER_ACCOUNT_ID) && (reader1[dataMapping.getDataMappingFieldAlias(SALES_ORDER_CUSTOMER_ID_FIELD_KEY_CUSTOMER_ACCOUNT_ID)] != DBNull.Value))
                                        {
                                            responseInvoice.keyCustomerAccountID = reader1[dataMapping.getDataMappingFieldAlias(SALES_ORDER_CUSTOMER_ID_FIELD_KEY_CUSTOMER_ACCOUNT_ID)].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("referenceNumber") && (reader1[dataMapping.getDataMappingFieldAlias("referenceNumber")] != DBNull.Value))
                                        {
                                            responseInvoice.referenceNumber = reader1[dataMapping.getDataMappingFieldAlias("referenceNumber")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("invoiceID") && (reader1[dataMapping.getDataMappingFieldAlias("invoiceID")] != DBNull.Value))
                                        {
                                            responseInvoice.invoiceID = reader1[dataMapping.getDataMappingFieldAlias("invoiceID")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("referenceType") && (reader1[dataMapping.getDataMappingFieldAlias("referenceType")] != DBNull.Value))
                                        {
                                            responseInvoice.referenceType = reader1[dataMapping.getDataMappingFieldAlias("referenceType")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("keyInvoiceID") && (reader1[dataMapping.getDataMappingFieldAlias("keyInvoiceID")] != DBNull.Value))
                                        {
                                            responseInvoice.keyInvoiceID = reader1[dataMapping.getDataMappingFieldAlias("keyInvoiceID")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("referenceKeyID") && (reader1[dataMapping.getDataMappingFieldAlias("referenceKeyID")] != DBNull.Value))
                                        {
                                            responseInvoice.referenceKeyID = reader1[dataMapping.getDataMappingFieldAlias("referenceKeyID")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("customerAccountCode") && (reader1[dataMapping.getDataMappingFieldAlias("customerAccountCode")] != DBNull.Value))
                                        {
                                            responseInvoice.customerAccountCode = reader1[dataMapping.getDataMappingFieldAlias("customerAccountCode")].ToString();
                                        }
                                        // Date fields arrive either as DateTime values or as
                                        // numbers. A DateTime is converted to milliseconds since
                                        // the Unix epoch. Any other value is assumed to be a
                                        // millisecond timestamp already and is converted to Int64
                                        // directly.
                                        if (dataMapping.exportFieldMap.ContainsKey("invoiceDate") && (reader1[dataMapping.getDataMappingFieldAlias("invoiceDate")] != DBNull.Value))
                                        {
                                            if (reader1[dataMapping.getDataMappingFieldAlias("invoiceDate")] is DateTime)
                                            {
                                                TimeSpan ts = Convert.ToDateTime(reader1[dataMapping.getDataMappingFieldAlias("invoiceDate")]) - tsBaseDate;
                                                // For example, an invoice dated 2 January 1970 at
                                                // 00:00 gives a TimeSpan of one day, 86,400,000
                                                // milliseconds. The cast to long drops any
                                                // fractional millisecond.
                                                responseInvoice.invoiceDate = (long)ts.TotalMilliseconds;
                                            }
                                            else
                                            {
                                                // A string or decimal holding a valid integer
                                                // converts. A value that is not a number throws, and
                                                // the inner catch then fails the whole request.
                                                responseInvoice.invoiceDate = Convert.ToInt64(reader1[dataMapping.getDataMappingFieldAlias("invoiceDate")]);
                                            }
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("invoiceNumber") && (reader1[dataMapping.getDataMappingFieldAlias("invoiceNumber")] != DBNull.Value))
                                        {
                                            responseInvoice.invoiceNumber = reader1[dataMapping.getDataMappingFieldAlias("invoiceNumber")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("billingAddress1") && (reader1[dataMapping.getDataMappingFieldAlias("billingAddress1")] != DBNull.Value))
                                        {
                                            responseInvoice.billingAddress1 = reader1[dataMapping.getDataMappingFieldAlias("billingAddress1")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("billingAddress2") && (reader1[dataMapping.getDataMappingFieldAlias("billingAddress2")] != DBNull.Value))
                                        {
                                            responseInvoice.billingAddress2 = reader1[dataMapping.getDataMappingFieldAlias("billingAddress2")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("billingAddress3") && (reader1[dataMapping.getDataMappingFieldAlias("billingAddress3")] != DBNull.Value))
                                        {
                                            responseInvoice.billingAddress3 = reader1[dataMapping.getDataMappingFieldAlias("billingAddress3")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("billingCountry") && (reader1[dataMapping.getDataMappingFieldAlias("billingCountry")] != DBNull.Value))
                                        {
                                            responseInvoice.billingCountry = reader1[dataMapping.getDataMappingFieldAlias("billingCountry")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("billingStateProvince") && (reader1[dataMapping.getDataMappingFieldAlias("billingStateProvince")] != DBNull.Value))
                                        {
                                            responseInvoice.billingStateProvince = reader1[dataMapping.getDataMappingFieldAlias("billingStateProvince")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("comment") && (reader1[dataMapping.getDataMappingFieldAlias("comment")] != DBNull.Value))
                                        {
                                            responseInvoice.comment = reader1[dataMapping.getDataMappingFieldAlias("comment")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("creationDate") && (reader1[dataMapping.getDataMappingFieldAlias("creationDate")] != DBNull.Value))
                                        {
                                            if (reader1[dataMapping.getDataMappingFieldAlias("creationDate")] is DateTime)
                                            {
                                                TimeSpan ts = Convert.ToDateTime(reader1[dataMapping.getDataMappingFieldAlias("creationDate")]) - tsBaseDate;
                                                responseInvoice.creationDate = (long)ts.TotalMilliseconds;
                                            }
                                            else
                                            {
                                                responseInvoice.creationDate = Convert.ToInt64(reader1[dataMapping.getDataMappingFieldAlias("creationDate")]);
                                            }

                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("currencyCode") && (reader1[dataMapping.getDataMappingFieldAlias("currencyCode")] != DBNull.Value))
                                        {
                                            responseInvoice.currencyCode = reader1[dataMapping.getDataMappingFieldAlias("currencyCode")].ToString();
                                        }
                                        else
                                        {
                                            // When currencyCode is not mapped or is null for this
                                            // row, the company currency from the
                                            // CompanyCurrencyISOCode adaptor property is used.
                                            // Every invoice therefore has a currency code,
                                            // provided that property is set.
                                            responseInvoice.currencyCode = properties.getAdaptorProperty("CompanyCurrencyISOCode");
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("customerReference") && (reader1[dataMapping.getDataMappingFieldAlias("customerReference")] != DBNull.Value))
                                        {
                                            responseInvoice.customerReference = reader1[dataMapping.getDataMappingFieldAlias("customerReference")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("deliveryAddress1") && (reader1[dataMapping.getDataMappingFieldAlias("deliveryAddress1")] != DBNull.Value))
                                        {
                                            responseInvoice.deliveryAddress1 = reader1[dataMapping.getDataMappingFieldAlias("deliveryAddress1")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("deliveryAddress2") && (reader1[dataMapping.getDataMappingFieldAlias("deliveryAddress2")] != DBNull.Value))
                                        {
                                            responseInvoice.deliveryAddress2 = reader1[dataMapping.getDataMappingFieldAlias("deliveryAddress2")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("deliveryAddress3") && (reader1[dataMapping.getDataMappingFieldAlias("deliveryAddress3")] != DBNull.Value))
                                        {
                                            responseInvoice.deliveryAddress3 = reader1[dataMapping.getDataMappingFieldAlias("deliveryAddress3")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("deliveryCountry") && (reader1[dataMapping.getDataMappingFieldAlias("deliveryCountry")] != DBNull.Value))
                                        {
                                            responseInvoice.deliveryCountry = reader1[dataMapping.getDataMappingFieldAlias("deliveryCountry")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("deliveryStateProvince") && (reader1[dataMapping.getDataMappingFieldAlias("deliveryStateProvince")] != DBNull.Value))
                                        {
                                            responseInvoice.deliveryStateProvince = reader1[dataMapping.getDataMappingFieldAlias("deliveryStateProvince")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("deliveryContact") && (reader1[dataMapping.getDataMappingFieldAlias("deliveryContact")] != DBNull.Value))
                                        {
                                            responseInvoice.deliveryContact = reader1[dataMapping.getDataMappingFieldAlias("deliveryContact")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("deliveryOrgName") && (reader1[dataMapping.getDataMappingFieldAlias("deliveryOrgName")] != DBNull.Value))
                                        {
                                            responseInvoice.deliveryOrgName = reader1[dataMapping.getDataMappingFieldAlias("deliveryOrgName")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("deliveryCountryCodeISO2") && (reader1[dataMapping.getDataMappingFieldAlias("deliveryCountryCodeISO2")] != DBNull.Value))
                                        {
                                            responseInvoice.deliveryCountryCodeISO2 = reader1[dataMapping.getDataMappingFieldAlias("deliveryCountryCodeISO2")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("deliveryCountryCodeISO3") && (reader1[dataMapping.getDataMappingFieldAlias("deliveryCountryCodeISO3")] != DBNull.Value))
                                        {
                                            responseInvoice.deliveryCountryCodeISO3 = reader1[dataMapping.getDataMappingFieldAlias("deliveryCountryCodeISO3")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("deliveryPostcode") && (reader1[dataMapping.getDataMappingFieldAlias("deliveryPostcode")] != DBNull.Value))
                                        {
                                            responseInvoice.deliveryPostcode = reader1[dataMapping.getDataMappingFieldAlias("deliveryPostcode")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("billingContact") && (reader1[dataMapping.getDataMappingFieldAlias("billingContact")] != DBNull.Value))
                                        {
                                            responseInvoice.billingContact = reader1[dataMapping.getDataMappingFieldAlias("billingContact")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("billingOrgName") && (reader1[dataMapping.getDataMappingFieldAlias("billingOrgName")] != DBNull.Value))
                                        {
                                            responseInvoice.billingOrgName = reader1[dataMapping.getDataMappingFieldAlias("billingOrgName")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("billingCountryCodeISO2") && (reader1[dataMapping.getDataMappingFieldAlias("billingCountryCodeISO2")] != DBNull.Value))
                                        {
                                            responseInvoice.billingCountryCodeISO2 = reader1[dataMapping.getDataMappingFieldAlias("billingCountryCodeISO2")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("billingCountryCodeISO3") && (reader1[dataMapping.getDataMappingFieldAlias("billingCountryCodeISO3")] != DBNull.Value))
                                        {
                                            responseInvoice.billingCountryCodeISO3 = reader1[dataMapping.getDataMappingFieldAlias("billingCountryCodeISO3")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("billingPostcode") && (reader1[dataMapping.getDataMappingFieldAlias("billingPostcode")] != DBNull.Value))
                                        {
                                            responseInvoice.billingPostcode = reader1[dataMapping.getDataMappingFieldAlias("billingPostcode")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("expectedDeliveryDate") && (reader1[dataMapping.getDataMappingFieldAlias("expectedDeliveryDate")] != DBNull.Value))
                                        {
                                            if (reader1[dataMapping.getDataMappingFieldAlias("expectedDeliveryDate")] is DateTime)
                                            {
                                                TimeSpan ts = Convert.ToDateTime(reader1[dataMapping.getDataMappingFieldAlias("expectedDeliveryDate")]) - tsBaseDate;
                                                responseInvoice.expectedDeliveryDate = (long)ts.TotalMilliseconds;
                                            }
                                            else
                                            {
                                                responseInvoice.expectedDeliveryDate = Convert.ToInt64(reader1[dataMapping.getDataMappingFieldAlias("expectedDeliveryDate")]);
                                            }                                            
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("deliveredDate") && (reader1[dataMapping.getDataMappingFieldAlias("deliveredDate")] != DBNull.Value))
                                        {
                                            if (reader1[dataMapping.getDataMappingFieldAlias("deliveredDate")] is DateTime)
                                            {
                                                TimeSpan ts = Convert.ToDateTime(reader1[dataMapping.getDataMappingFieldAlias("deliveredDate")]) - tsBaseDate;
                                                responseInvoice.deliveredDate = (long)ts.TotalMilliseconds;
                                            }
                                            else
                                            {
                                                responseInvoice.deliveredDate = Convert.ToInt64(reader1[dataMapping.getDataMappingFieldAlias("deliveredDate")]);
                                            }
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("freightCarrierCode") && (reader1[dataMapping.getDataMappingFieldAlias("freightCarrierCode")] != DBNull.Value))
                                        {
                                            responseInvoice.freightCarrierCode = reader1[dataMapping.getDataMappingFieldAlias("freightCarrierCode")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("freightCarrierName") && (reader1[dataMapping.getDataMappingFieldAlias("freightCarrierName")] != DBNull.Value))
                                        {
                                            responseInvoice.freightCarrierName = reader1[dataMapping.getDataMappingFieldAlias("freightCarrierName")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("freightSystemRefCode") && (reader1[dataMapping.getDataMappingFieldAlias("freightSystemRefCode")] != DBNull.Value))
                                        {
                                            responseInvoice.freightSystemRefCode = reader1[dataMapping.getDataMappingFieldAlias("freightSystemRefCode")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("freightCarrierConsignCode") && (reader1[dataMapping.getDataMappingFieldAlias("freightCarrierConsignCode")] != DBNull.Value))
                                        {
                                            responseInvoice.freightCarrierConsignCode = reader1[dataMapping.getDataMappingFieldAlias("freightCarrierConsignCode")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("freightCarrierTrackingCode") && (reader1[dataMapping.getDataMappingFieldAlias("freightCarrierTrackingCode")] != DBNull.Value))
                                        {
                                            responseInvoice.freightCarrierTrackingCode = reader1[dataMapping.getDataMappingFieldAlias("freightCarrierTrackingCode")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("freightCarrierServiceCode") && (reader1[dataMapping.getDataMappingFieldAlias("freightCarrierServiceCode")] != DBNull.Value))
                                        {
                                            responseInvoice.freightCarrierServiceCode = reader1[dataMapping.getDataMappingFieldAlias("freightCarrierServiceCode")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("freightCarrierAccountCode") && (reader1[dataMapping.getDataMappingFieldAlias("freightCarrierAccountCode")] != DBNull.Value))
                                        {
                                            responseInvoice.freightCarrierAccountCode = reader1[dataMapping.getDataMappingFieldAlias("freightCarrierAccountCode")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("description") && (reader1[dataMapping.getDataMappingFieldAlias("description")] != DBNull.Value))
                                        {
                                            responseInvoice.description = reader1[dataMapping.getDataMappingFieldAlias("description")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("dueDate") && (reader1[dataMapping.getDataMappingFieldAlias("dueDate")] != DBNull.Value))
                                        {
                                            if (reader1[dataMapping.getDataMappingFieldAlias("dueDate")] is DateTime)
                                            {
                                                TimeSpan ts = Convert.ToDateTime(reader1[dataMapping.getDataMappingFieldAlias("dueDate")]) - tsBaseDate;
                                                responseInvoice.dueDate = (long)ts.TotalMilliseconds;
                                            }
                                            else
                                            {
                                                responseInvoice.dueDate = Convert.ToInt64(reader1[dataMapping.getDataMappingFieldAlias("dueDate")]);
                                            }
                                        }                                        
                                        if (dataMapping.exportFieldMap.ContainsKey("language") && (reader1[dataMapping.getDataMappingFieldAlias("language")] != DBNull.Value))
                                        {
                                            responseInvoice.language = reader1[dataMapping.getDataMappingFieldAlias("language")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("locationCode") && (reader1[dataMapping.getDataMappingFieldAlias("locationCode")] != DBNull.Value))
                                        {
                                            responseInvoice.locationCode = reader1[dataMapping.getDataMappingFieldAlias("locationCode")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("keyLocationID") && (reader1[dataMapping.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value))
                                        {
                                            responseInvoice.keyLocationID = reader1[dataMapping.getDataMappingFieldAlias("keyLocationID")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("locationLabel") && (reader1[dataMapping.getDataMappingFieldAlias("locationLabel")] != DBNull.Value))
                                        {
                                            responseInvoice.locationLabel = reader1[dataMapping.getDataMappingFieldAlias("locationLabel")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("locationType") && (reader1[dataMapping.getDataMappingFieldAlias("locationType")] != DBNull.Value))
                                        {
                                            responseInvoice.locationType = reader1[dataMapping.getDataMappingFieldAlias("locationType")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("salesRepCode") && (reader1[dataMapping.getDataMappingFieldAlias("salesRepCode")] != DBNull.Value))
                                        {
                                            responseInvoice.salesRepCode = reader1[dataMapping.getDataMappingFieldAlias("salesRepCode")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("salesRepName") && (reader1[dataMapping.getDataMappingFieldAlias("salesRepName")] != DBNull.Value))
                                        {
                                            responseInvoice.salesRepName = reader1[dataMapping.getDataMappingFieldAlias("salesRepName")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("taxNumber") && (reader1[dataMapping.getDataMappingFieldAlias("taxNumber")] != DBNull.Value))
                                        {
                                            responseInvoice.taxNumber = reader1[dataMapping.getDataMappingFieldAlias("taxNumber")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("taxRate") && (reader1[dataMapping.getDataMappingFieldAlias("taxRate")] != DBNull.Value))
                                        {
                                            // Numeric totals and rates are converted with
                                            // Convert.ToDecimal. Integer and floating-point
                                            // columns are accepted. Non-numeric text throws and
                                            // fails the whole request through the inner catch.
                                            responseInvoice.taxRate = Convert.ToDecimal(reader1[dataMapping.getDataMappingFieldAlias("taxRate")]);
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("totalDiscountsExTax") && (reader1[dataMapping.getDataMappingFieldAlias("totalDiscountsExTax")] != DBNull.Value))
                                        {
                                            responseInvoice.totalDiscountsExTax = Convert.ToDecimal(reader1[dataMapping.getDataMappingFieldAlias("totalDiscountsExTax")]);
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("totalDiscountsIncTax") && (reader1[dataMapping.getDataMappingFieldAlias("totalDiscountsIncTax")] != DBNull.Value))
                                        {
                                            responseInvoice.totalDiscountsIncTax = Convert.ToDecimal(reader1[dataMapping.getDataMappingFieldAlias("totalDiscountsIncTax")]);
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("totalExTax") && (reader1[dataMapping.getDataMappingFieldAlias("totalExTax")] != DBNull.Value))
                                        {
                                            responseInvoice.totalExTax = Convert.ToDecimal(reader1[dataMapping.getDataMappingFieldAlias("totalExTax")]);
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("totalExtraChargesExTax") && (reader1[dataMapping.getDataMappingFieldAlias("totalExtraChargesExTax")] != DBNull.Value))
                                        {
                                            responseInvoice.totalExtraChargesExTax = Convert.ToDecimal(reader1[dataMapping.getDataMappingFieldAlias("totalExtraChargesExTax")]);
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("totalExtraChargesIncTax") && (reader1[dataMapping.getDataMappingFieldAlias("totalExtraChargesIncTax")] != DBNull.Value))
                                        {
                                            responseInvoice.totalExtraChargesIncTax = Convert.ToDecimal(reader1[dataMapping.getDataMappingFieldAlias("totalExtraChargesIncTax")]);
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("totalFreightExTax") && (reader1[dataMapping.getDataMappingFieldAlias("totalFreightExTax")] != DBNull.Value))
                                        {
                                            responseInvoice.totalFreightExTax = Convert.ToDecimal(reader1[dataMapping.getDataMappingFieldAlias("totalFreightExTax")]);
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("totalFreightIncTax") && (reader1[dataMapping.getDataMappingFieldAlias("totalFreightIncTax")] != DBNull.Value))
                                        {
                                            responseInvoice.totalFreightIncTax = Convert.ToDecimal(reader1[dataMapping.getDataMappingFieldAlias("totalFreightIncTax")]);
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("totalIncTax") && (reader1[dataMapping.getDataMappingFieldAlias("totalIncTax")] != DBNull.Value))
                                        {
                                            responseInvoice.totalIncTax = Convert.ToDecimal(reader1[dataMapping.getDataMappingFieldAlias("totalIncTax")]);
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("totalLeviesExTax") && (reader1[dataMapping.getDataMappingFieldAlias("totalLeviesExTax")] != DBNull.Value))
                                        {
                                            responseInvoice.totalLeviesExTax = Convert.ToDecimal(reader1[dataMapping.getDataMappingFieldAlias("totalLeviesExTax")]);
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("totalLeviesIncTax") && (reader1[dataMapping.getDataMappingFieldAlias("totalLeviesIncTax")] != DBNull.Value))
                                        {
                                            responseInvoice.totalLeviesIncTax = Convert.ToDecimal(reader1[dataMapping.getDataMappingFieldAlias("totalLeviesIncTax")]);
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("totalPaid") && (reader1[dataMapping.getDataMappingFieldAlias("totalPaid")] != DBNull.Value))
                                        {
                                            responseInvoice.totalPaid = Convert.ToDecimal(reader1[dataMapping.getDataMappingFieldAlias("totalPaid")]);
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("totalQuantity") && (reader1[dataMapping.getDataMappingFieldAlias("totalQuantity")] != DBNull.Value))
                                        {
                                            responseInvoice.totalQuantity = Convert.ToDecimal(reader1[dataMapping.getDataMappingFieldAlias("totalQuantity")]);
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("totalTax") && (reader1[dataMapping.getDataMappingFieldAlias("totalTax")] != DBNull.Value))
                                        {
                                            responseInvoice.totalTax = Convert.ToDecimal(reader1[dataMapping.getDataMappingFieldAlias("totalTax")]);
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("balance") && (reader1[dataMapping.getDataMappingFieldAlias("balance")] != DBNull.Value))
                                        {
                                            // The balance read here is what the outstanding filter
                                            // below tests. If balance is not mapped, or the column
                                            // is null, the record keeps its default balance for
                                            // that test.
                                            responseInvoice.balance = Convert.ToDecimal(reader1[dataMapping.getDataMappingFieldAlias("balance")]);
                                        }
                                        // Get the order due date
                                        if (dataMapping.exportFieldMap.ContainsKey("termsID") && (reader1[dataMapping.getDataMappingFieldAlias("termsID")] != DBNull.Value))
                                        {
                                            string orderDueDays = "";
                                            string orderDueDate = "";
                                            // The due-days and due-date columns are read by their
                                            // mapping aliases whenever termsID is present. Only
                                            // termsID is checked against the mapping, so the
                                            // template must also return both of these columns.
                                            // Null values are passed on as empty strings.
                                            if (reader1[dataMapping.getDataMappingFieldAlias("termsDueDays")] != DBNull.Value)
                                            {
                                                orderDueDays = reader1[dataMapping.getDataMappingFieldAlias("termsDueDays")].ToString();
                                            }
                                            if (reader1[dataMapping.getDataMappingFieldAlias("termsDueDate")] != DBNull.Value)
                                            {
                                                orderDueDate = reader1[dataMapping.getDataMappingFieldAlias("termsDueDate")].ToString();
                                            }
                                            try
                                            {
                                                // The terms ID, due days and due date text, plus the
                                                // invoice date, are passed to
                                                // getAccountRecordTermsDueDate. The invoice date
                                                // must convert to a DateTime here; a numeric
                                                // timestamp column throws, and that error is caught
                                                // just below.
                                                DateTime orderDateTime = getAccountRecordTermsDueDate(reader1[dataMapping.getDataMappingFieldAlias("termsID")].ToString(), orderDueDays, orderDueDate, Convert.ToDateTime(reader1[dataMapping.getDataMappingFieldAlias("invoiceDate")]));
                                                // A result of DateTime.MinValue means no due date
                                                // could be worked out, and any dueDate already set
                                                // from the dueDate mapping is kept. Any later date
                                                // replaces it with the calculated timestamp.
                                                if (orderDateTime > DateTime.MinValue)
                                                {
                                                    // Convert date to timestamp
                                                    TimeSpan ts = orderDateTime - tsBaseDate;
                                                    responseInvoice.dueDate = (long)ts.TotalMilliseconds;
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                // A due date failure is logged but does not stop the
                                                // row. The invoice is still added without the
                                                // calculated due date, and the remaining rows
                                                // continue.
                                                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error occurred whilst trying to calculate the due date of a customer account invoice.", "Technical details: " + ex.Message, MessageLogEvent.ERROR);
                                            }
                                        }

                                        // Check if we need to exlude paid orders
                                        if (outstandingRecords == "true")
                                        {
                                            // When outstanding records are requested, this filter
                                            // runs on top of the SQL OutstandingBalance condition.
                                            // An invoice is kept only if its mapped balance is
                                            // above zero. Because LIMIT is applied in SQL first, a
                                            // page can hold fewer than numberOfRecords invoices
                                            // after this filter.
                                            if (responseInvoice.balance > 0.00M)
                                            {
                                                responseInvoiceRecords.Add(responseInvoice);
                                            }
                                        }
                                        else
                                        {
                                            // Without the outstanding flag every row read is
                                            // added, whatever its balance.
                                            responseInvoiceRecords.Add(responseInvoice);
                                        }
                                    }
                                    else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_TRANSACTION)
                                    {
                                    }
                                    else if ((recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_ORDER_SALE) && (responseOrderSaleRecords != null))
                                    {
                                        // Get the order sale record value fields
                                        responseOrderSale = new ESDRecordCustomerAccountEnquiryOrderSale();

                                        // Sales order rows follow the same pattern as invoices. A
                                        // field is copied only when it is mapped and its column is
                                        // not DBNull, and it is read through the alias from the
                                        // sales order mapping.
                                        if (dataMapping.exportFieldMap.ContainsKey(SALES_ORDER_CUSTOMER_ID_FIELD_KEY_CUSTOMER_ACCOUNT_ID) && (reader1[dataMapping.getDataMappingFieldAlias(SALES_ORDER_CUSTOMER_ID_FIELD_KEY_CUSTOMER_ACCOUNT_ID)] != DBNull.Value))
                                        {
                                            responseOrderSale.keyCustomerAccountID = reader1[dataMapping.getDataMappingFieldAlias(SALES_ORDER_CUSTOMER_ID_FIELD_KEY_CUSTOMER_ACCOUNT_ID)].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("referenceNumber") && (reader1[dataMapping.getDataMappingFieldAlias("referenceNumber")] != DBNull.Value))
                                        {
                                            responseOrderSale.referenceNumber = reader1[dataMapping.getDataMappingFieldAlias("referenceNumber")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("orderID") && (reader1[dataMapping.getDataMappingFieldAlias("orderID")] != DBNull.Value))
                                        {
                                            responseOrderSale.orderID = reader1[dataMapping.getDataMappingFieldAlias("orderID")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("referenceType") && (reader1[dataMapping.getDataMappingFieldAlias("referenceType")] != DBNull.Value))
                                        {
                                            responseOrderSale.referenceType = reader1[dataMapping.getDataMappingFieldAlias("referenceType")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("keyOrderSaleID") && (reader1[dataMapping.getDataMappingFieldAlias("keyOrderSaleID")] != DBNull.Value))
                                        {
                                            responseOrderSale.keyOrderSaleID = reader1[dataMapping.getDataMappingFieldAlias("keyOrderSaleID")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("referenceKeyID") && (reader1[dataMapping.getDataMappingFieldAlias("referenceKeyID")] != DBNull.Value))
                                        {
                                            responseOrderSale.referenceKeyID = reader1[dataMapping.getDataMappingFieldAlias("referenceKeyID")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("customerAccountCode") && (reader1[dataMapping.getDataMappingFieldAlias("customerAccountCode")] != DBNull.Value))
                                        {
                                            responseOrderSale.customerAccountCode = reader1[dataMapping.getDataMappingFieldAlias("customerAccountCode")].ToString();
                                        }
                                        // orderDate goes through the same conversion as the
                                        // invoice dates. A DateTime becomes epoch milliseconds and
                                        // any other value is taken as a millisecond timestamp.
                                        if (dataMapping.exportFieldMap.ContainsKey("orderDate") && (reader1[dataMapping.getDataMappingFieldAlias("orderDate")] != DBNull.Value))
                                        {
                                            if (reader1[dataMapping.getDataMappingFieldAlias("orderDate")] is DateTime)
                                            {
                                                TimeSpan ts = Convert.ToDateTime(reader1[dataMapping.getDataMappingFieldAlias("orderDate")]) - tsBaseDate;
                                                responseOrderSale.orderDate = (long)ts.TotalMilliseconds;
                                            }
                                            else
                                            {
                                                responseOrderSale.orderDate = Convert.ToInt64(reader1[dataMapping.getDataMappingFieldAlias("orderDate")]);
                                            }
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("orderNumber") && (reader1[dataMapping.getDataMappingFieldAlias("orderNumber")] != DBNull.Value))
                                        {
                                            responseOrderSale.orderNumber = reader1[dataMapping.getDataMappingFieldAlias("orderNumber")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("billingAddress1") && (reader1[dataMapping.getDataMappingFieldAlias("billingAddress1")] != DBNull.Value))
                                        {
                                            responseOrderSale.billingAddress1 = reader1[dataMapping.getDataMappingFieldAlias("billingAddress1")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("billingAddress2") && (reader1[dataMapping.getDataMappingFieldAlias("billingAddress2")] != DBNull.Value))
                                        {
                                            responseOrderSale.billingAddress2 = reader1[dataMapping.getDataMappingFieldAlias("billingAddress2")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("billingAddress3") && (reader1[dataMapping.getDataMappingFieldAlias("billingAddress3")] != DBNull.Value))
                                        {
                                            responseOrderSale.billingAddress3 = reader1[dataMapping.getDataMappingFieldAlias("billingAddress3")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("billingCountry") && (reader1[dataMapping.getDataMappingFieldAlias("billingCountry")] != DBNull.Value))
                                        {
                                            responseOrderSale.billingCountry = reader1[dataMapping.getDataMappingFieldAlias("billingCountry")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("billingStateProvince") && (reader1[dataMapping.getDataMappingFieldAlias("billingStateProvince")] != DBNull.Value))
                                        {
                                            responseOrderSale.billingStateProvince = reader1[dataMapping.getDataMappingFieldAlias("billingStateProvince")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("comment") && (reader1[dataMapping.getDataMappingFieldAlias("comment")] != DBNull.Value))
                                        {
                                            responseOrderSale.comment = reader1[dataMapping.getDataMappingFieldAlias("comment")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("creationDate") && (reader1[dataMapping.getDataMappingFieldAlias("creationDate")] != DBNull.Value))
                                        {
                                            if (reader1[dataMapping.getDataMappingFieldAlias("creationDate")] is DateTime)
                                            {
                                                TimeSpan ts = Convert.ToDateTime(reader1[dataMapping.getDataMappingFieldAlias("creationDate")]) - tsBaseDate;
                                                responseOrderSale.creationDate = (long)ts.TotalMilliseconds;
                                            }
                                            else
                                            {
                                                responseOrderSale.creationDate = Convert.ToInt64(reader1[dataMapping.getDataMappingFieldAlias("creationDate")]);
                                            }

                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("currencyCode") && (reader1[dataMapping.getDataMappingFieldAlias("currencyCode")] != DBNull.Value))
                                        {
                                            responseOrderSale.currencyCode = reader1[dataMapping.getDataMappingFieldAlias("currencyCode")].ToString();
                                        }
                                        else
                                        {
                                            // As for invoices, a missing or null currency code
                                            // falls back to the company currency property.
                                            responseOrderSale.currencyCode = properties.getAdaptorProperty("CompanyCurrencyISOCode");
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("customerReference") && (reader1[dataMapping.getDataMappingFieldAlias("customerReference")] != DBNull.Value))
                                        {
                                            responseOrderSale.customerReference = reader1[dataMapping.getDataMappingFieldAlias("customerReference")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("deliveryAddress1") && (reader1[dataMapping.getDataMappingFieldAlias("deliveryAddress1")] != DBNull.Value))
                                        {
                                            responseOrderSale.deliveryAddress1 = reader1[dataMapping.getDataMappingFieldAlias("deliveryAddress1")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("deliveryAddress2") && (reader1[dataMapping.getDataMappingFieldAlias("deliveryAddress2")] != DBNull.Value))
                                        {
                                            responseOrderSale.deliveryAddress2 = reader1[dataMapping.getDataMappingFieldAlias("deliveryAddress2")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("deliveryAddress3") && (reader1[dataMapping.getDataMappingFieldAlias("deliveryAddress3")] != DBNull.Value))
                                        {
                                            responseOrderSale.deliveryAddress3 = reader1[dataMapping.getDataMappingFieldAlias("deliveryAddress3")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("deliveryCountry") && (reader1[dataMapping.getDataMappingFieldAlias("deliveryCountry")] != DBNull.Value))
                                        {
                                            responseOrderSale.deliveryCountry = reader1[dataMapping.getDataMappingFieldAlias("deliveryCountry")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("deliveryStateProvince") && (reader1[dataMapping.getDataMappingFieldAlias("deliveryStateProvince")] != DBNull.Value))
                                        {
                                            responseOrderSale.deliveryStateProvince = reader1[dataMapping.getDataMappingFieldAlias("deliveryStateProvince")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("deliveryContact") && (reader1[dataMapping.getDataMappingFieldAlias("deliveryContact")] != DBNull.Value))
                                        {
                                            responseOrderSale.deliveryContact = reader1[dataMapping.getDataMappingFieldAlias("deliveryContact")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("deliveryOrgName") && (reader1[dataMapping.getDataMappingFieldAlias("deliveryOrgName")] != DBNull.Value))
                                        {
                                            responseOrderSale.deliveryOrgName = reader1[dataMapping.getDataMappingFieldAlias("deliveryOrgName")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("deliveryCountryCodeISO2") && (reader1[dataMapping.getDataMappingFieldAlias("deliveryCountryCodeISO2")] != DBNull.Value))
                                        {
                                            responseOrderSale.deliveryCountryCodeISO2 = reader1[dataMapping.getDataMappingFieldAlias("deliveryCountryCodeISO2")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("deliveryCountryCodeISO3") && (reader1[dataMapping.getDataMappingFieldAlias("deliveryCountryCodeISO3")] != DBNull.Value))
                                        {
                                            responseOrderSale.deliveryCountryCodeISO3 = reader1[dataMapping.getDataMappingFieldAlias("deliveryCountryCodeISO3")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("deliveryPostcode") && (reader1[dataMapping.getDataMappingFieldAlias("deliveryPostcode")] != DBNull.Value))
                                        {
                                            responseOrderSale.deliveryPostcode = reader1[dataMapping.getDataMappingFieldAlias("deliveryPostcode")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("billingContact") && (reader1[dataMapping.getDataMappingFieldAlias("billingContact")] != DBNull.Value))
                                        {
                                            responseOrderSale.billingContact = reader1[dataMapping.getDataMappingFieldAlias("billingContact")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("billingOrgName") && (reader1[dataMapping.getDataMappingFieldAlias("billingOrgName")] != DBNull.Value))
                                        {
                                            responseOrderSale.billingOrgName = reader1[dataMapping.getDataMappingFieldAlias("billingOrgName")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("billingCountryCodeISO2") && (reader1[dataMapping.getDataMappingFieldAlias("billingCountryCodeISO2")] != DBNull.Value))
                                        {
                                            responseOrderSale.billingCountryCodeISO2 = reader1[dataMapping.getDataMappingFieldAlias("billingCountryCodeISO2")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("billingCountryCodeISO3") && (reader1[dataMapping.getDataMappingFieldAlias("billingCountryCodeISO3")] != DBNull.Value))
                                        {
                                            responseOrderSale.billingCountryCodeISO3 = reader1[dataMapping.getDataMappingFieldAlias("billingCountryCodeISO3")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("billingPostcode") && (reader1[dataMapping.getDataMappingFieldAlias("billingPostcode")] != DBNull.Value))
                                        {
                                            responseOrderSale.billingPostcode = reader1[dataMapping.getDataMappingFieldAlias("billingPostcode")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("expectedDeliveryDate") && (reader1[dataMapping.getDataMappingFieldAlias("expectedDeliveryDate")] != DBNull.Value))
                                        {
                                            if (reader1[dataMapping.getDataMappingFieldAlias("expectedDeliveryDate")] is DateTime)
                                            {
                                                TimeSpan ts = Convert.ToDateTime(reader1[dataMapping.getDataMappingFieldAlias("expectedDeliveryDate")]) - tsBaseDate;
                                                responseOrderSale.expectedDeliveryDate = (long)ts.TotalMilliseconds;
                                            }
                                            else
                                            {
                                                responseOrderSale.expectedDeliveryDate = Convert.ToInt64(reader1[dataMapping.getDataMappingFieldAlias("expectedDeliveryDate")]);
                                            }
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("deliveredDate") && (reader1[dataMapping.getDataMappingFieldAlias("deliveredDate")] != DBNull.Value))
                                        {
                                            if (reader1[dataMapping.getDataMappingFieldAlias("deliveredDate")] is DateTime)
                                            {
                                                TimeSpan ts = Convert.ToDateTime(reader1[dataMapping.getDataMappingFieldAlias("deliveredDate")]) - tsBaseDate;
                                                responseOrderSale.deliveredDate = (long)ts.TotalMilliseconds;
                                            }
                                            else
                                            {
                                                responseOrderSale.deliveredDate = Convert.ToInt64(reader1[dataMapping.getDataMappingFieldAlias("deliveredDate")]);
                                            }
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("freightCarrierCode") && (reader1[dataMapping.getDataMappingFieldAlias("freightCarrierCode")] != DBNull.Value))
                                        {
                                            responseOrderSale.freightCarrierCode = reader1[dataMapping.getDataMappingFieldAlias("freightCarrierCode")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("freightCarrierName") && (reader1[dataMapping.getDataMappingFieldAlias("freightCarrierName")] != DBNull.Value))
                                        {
                                            responseOrderSale.freightCarrierName = reader1[dataMapping.getDataMappingFieldAlias("freightCarrierName")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("freightSystemRefCode") && (reader1[dataMapping.getDataMappingFieldAlias("freightSystemRefCode")] != DBNull.Value))
                                        {
                                            responseOrderSale.freightSystemRefCode = reader1[dataMapping.getDataMappingFieldAlias("freightSystemRefCode")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("freightCarrierConsignCode") && (reader1[dataMapping.getDataMappingFieldAlias("freightCarrierConsignCode")] != DBNull.Value))
                                        {
                                            responseOrderSale.freightCarrierConsignCode = reader1[dataMapping.getDataMappingFieldAlias("freightCarrierConsignCode")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("freightCarrierTrackingCode") && (reader1[dataMapping.getDataMappingFieldAlias("freightCarrierTrackingCode")] != DBNull.Value))
                                        {
                                            responseOrderSale.freightCarrierTrackingCode = reader1[dataMapping.getDataMappingFieldAlias("freightCarrierTrackingCode")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("freightCarrierServiceCode") && (reader1[dataMapping.getDataMappingFieldAlias("freightCarrierServiceCode")] != DBNull.Value))
                                        {
                                            responseOrderSale.freightCarrierServiceCode = reader1[dataMapping.getDataMappingFieldAlias("freightCarrierServiceCode")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("freightCarrierAccountCode") && (reader1[dataMapping.getDataMappingFieldAlias("freightCarrierAccountCode")] != DBNull.Value))
                                        {
                                            responseOrderSale.freightCarrierAccountCode = reader1[dataMapping.getDataMappingFieldAlias("freightCarrierAccountCode")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("description") && (reader1[dataMapping.getDataMappingFieldAlias("description")] != DBNull.Value))
                                        {
                                            responseOrderSale.description = reader1[dataMapping.getDataMappingFieldAlias("description")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("dueDate") && (reader1[dataMapping.getDataMappingFieldAlias("dueDate")] != DBNull.Value))
                                        {
                                            if (reader1[dataMapping.getDataMappingFieldAlias("dueDate")] is DateTime)
                                            {
                                                TimeSpan ts = Convert.ToDateTime(reader1[dataMapping.getDataMappingFieldAlias("dueDate")]) - tsBaseDate;
                                                responseOrderSale.dueDate = (long)ts.TotalMilliseconds;
                                            }
                                            else
                                            {
                                                responseOrderSale.dueDate = Convert.ToInt64(reader1[dataMapping.getDataMappingFieldAlias("dueDate")]);
                                            }
                                        }  
                                        if (dataMapping.exportFieldMap.ContainsKey("language") && (reader1[dataMapping.getDataMappingFieldAlias("language")] != DBNull.Value))
                                        {
                                            responseOrderSale.language = reader1[dataMapping.getDataMappingFieldAlias("language")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("locationCode") && (reader1[dataMapping.getDataMappingFieldAlias("locationCode")] != DBNull.Value))
                                        {
                                            responseOrderSale.locationCode = reader1[dataMapping.getDataMappingFieldAlias("locationCode")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("keyLocationID") && (reader1[dataMapping.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value))
                                        {
                                            responseOrderSale.keyLocationID = reader1[dataMapping.getDataMappingFieldAlias("keyLocationID")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("locationLabel") && (reader1[dataMapping.getDataMappingFieldAlias("locationLabel")] != DBNull.Value))
                                        {
                                            responseOrderSale.locationLabel = reader1[dataMapping.getDataMappingFieldAlias("locationLabel")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("locationType") && (reader1[dataMapping.getDataMappingFieldAlias("locationType")] != DBNull.Value))
                                        {
                                            responseOrderSale.locationType = reader1[dataMapping.getDataMappingFieldAlias("locationType")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("salesRepCode") && (reader1[dataMapping.getDataMappingFieldAlias("salesRepCode")] != DBNull.Value))
                                        {
                                            responseOrderSale.salesRepCode = reader1[dataMapping.getDataMappingFieldAlias("salesRepCode")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("salesRepName") && (reader1[dataMapping.getDataMappingFieldAlias("salesRepName")] != DBNull.Value))
                                        {
                                            responseOrderSale.salesRepName = reader1[dataMapping.getDataMappingFieldAlias("salesRepName")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("taxNumber") && (reader1[dataMapping.getDataMappingFieldAlias("taxNumber")] != DBNull.Value))
                                        {
                                            responseOrderSale.taxNumber = reader1[dataMapping.getDataMappingFieldAlias("taxNumber")].ToString();
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("taxRate") && (reader1[dataMapping.getDataMappingFieldAlias("taxRate")] != DBNull.Value))
                                        {
                                            responseOrderSale.taxRate = Convert.ToDecimal(reader1[dataMapping.getDataMappingFieldAlias("taxRate")]);
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("totalDiscountsExTax") && (reader1[dataMapping.getDataMappingFieldAlias("totalDiscountsExTax")] != DBNull.Value))
                                        {
                                            responseOrderSale.totalDiscountsExTax = Convert.ToDecimal(reader1[dataMapping.getDataMappingFieldAlias("totalDiscountsExTax")]);
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("totalDiscountsIncTax") && (reader1[dataMapping.getDataMappingFieldAlias("totalDiscountsIncTax")] != DBNull.Value))
                                        {
                                            responseOrderSale.totalDiscountsIncTax = Convert.ToDecimal(reader1[dataMapping.getDataMappingFieldAlias("totalDiscountsIncTax")]);
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("totalExTax") && (reader1[dataMapping.getDataMappingFieldAlias("totalExTax")] != DBNull.Value))
                                        {
                                            responseOrderSale.totalExTax = Convert.ToDecimal(reader1[dataMapping.getDataMappingFieldAlias("totalExTax")]);
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("totalExtraChargesExTax") && (reader1[dataMapping.getDataMappingFieldAlias("totalExtraChargesExTax")] != DBNull.Value))
                                        {
                                            responseOrderSale.totalExtraChargesExTax = Convert.ToDecimal(reader1[dataMapping.getDataMappingFieldAlias("totalExtraChargesExTax")]);
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("totalExtraChargesIncTax") && (reader1[dataMapping.getDataMappingFieldAlias("totalExtraChargesIncTax")] != DBNull.Value))
                                        {
                                            responseOrderSale.totalExtraChargesIncTax = Convert.ToDecimal(reader1[dataMapping.getDataMappingFieldAlias("totalExtraChargesIncTax")]);
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("totalFreightExTax") && (reader1[dataMapping.getDataMappingFieldAlias("totalFreightExTax")] != DBNull.Value))
                                        {
                                            responseOrderSale.totalFreightExTax = Convert.ToDecimal(reader1[dataMapping.getDataMappingFieldAlias("totalFreightExTax")]);
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("totalFreightIncTax") && (reader1[dataMapping.getDataMappingFieldAlias("totalFreightIncTax")] != DBNull.Value))
                                        {
                                            responseOrderSale.totalFreightIncTax = Convert.ToDecimal(reader1[dataMapping.getDataMappingFieldAlias("totalFreightIncTax")]);
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("totalIncTax") && (reader1[dataMapping.getDataMappingFieldAlias("totalIncTax")] != DBNull.Value))
                                        {
                                            responseOrderSale.totalIncTax = Convert.ToDecimal(reader1[dataMapping.getDataMappingFieldAlias("totalIncTax")]);
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("totalLeviesExTax") && (reader1[dataMapping.getDataMappingFieldAlias("totalLeviesExTax")] != DBNull.Value))
                                        {
                                            responseOrderSale.totalLeviesExTax = Convert.ToDecimal(reader1[dataMapping.getDataMappingFieldAlias("totalLeviesExTax")]);
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("totalLeviesIncTax") && (reader1[dataMapping.getDataMappingFieldAlias("totalLeviesIncTax")] != DBNull.Value))
                                        {
                                            responseOrderSale.totalLeviesIncTax = Convert.ToDecimal(reader1[dataMapping.getDataMappingFieldAlias("totalLeviesIncTax")]);
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("totalPaid") && (reader1[dataMapping.getDataMappingFieldAlias("totalPaid")] != DBNull.Value))
                                        {
                                            responseOrderSale.totalPaid = Convert.ToDecimal(reader1[dataMapping.getDataMappingFieldAlias("totalPaid")]);
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("totalQuantity") && (reader1[dataMapping.getDataMappingFieldAlias("totalQuantity")] != DBNull.Value))
                                        {
                                            responseOrderSale.totalQuantity = Convert.ToDecimal(reader1[dataMapping.getDataMappingFieldAlias("totalQuantity")]);
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("totalTax") && (reader1[dataMapping.getDataMappingFieldAlias("totalTax")] != DBNull.Value))
                                        {
                                            responseOrderSale.totalTax = Convert.ToDecimal(reader1[dataMapping.getDataMappingFieldAlias("totalTax")]);
                                        }
                                        if (dataMapping.exportFieldMap.ContainsKey("balance") && (reader1[dataMapping.getDataMappingFieldAlias("balance")] != DBNull.Value))
                                        {
                                            // Sales order balances are copied but never used to
                                            // filter, since the outstanding flag applies only to
                                            // invoices.
                                            responseOrderSale.balance = Convert.ToDecimal(reader1[dataMapping.getDataMappingFieldAlias("balance")]);
                                        }
                                        // Get the order due date
                                        if (dataMapping.exportFieldMap.ContainsKey("termsID") && (reader1[dataMapping.getDataMappingFieldAlias("termsID")] != DBNull.Value))
                                        {
                                            string orderDueDays = "";
                                            string orderDueDate = "";
                                            if (reader1[dataMapping.getDataMappingFieldAlias("termsDueDays")] != DBNull.Value)
                                            {
                                                orderDueDays = reader1[dataMapping.getDataMappingFieldAlias("termsDueDays")].ToString();
                                            }
                                            if (reader1[dataMapping.getDataMappingFieldAlias("termsDueDate")] != DBNull.Value)
                                            {
                                                orderDueDate = reader1[dataMapping.getDataMappingFieldAlias("termsDueDate")].ToString();
                                            }
                                            try
                                            {
                                                // The order date, not an invoice date, is the
                                                // starting point for the terms calculation here. It
                                                // must also be a DateTime value, or the exception is
                                                // logged and the row is still added.
                                                DateTime orderDateTime = getAccountRecordTermsDueDate(reader1[dataMapping.getDataMappingFieldAlias("termsID")].ToString(), orderDueDays, orderDueDate, Convert.ToDateTime(reader1[dataMapping.getDataMappingFieldAlias("orderDate")]));
                                                if (orderDateTime > DateTime.MinValue)
                                                {
                                                    // Convert date to timestamp
                                                    TimeSpan ts = orderDateTime - tsBaseDate;
                                                    responseOrderSale.dueDate = (long)ts.TotalMilliseconds;
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                // The logged text mentions an invoice even for a
                                                // sales order row. The failure affects only this
                                                // row's due date.
                                                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error occurred whilst trying to calculate the due date of a customer account invoice.", "Technical details: " + ex.Message, MessageLogEvent.ERROR);
                                            }
                                        }

                                        // Add to response
                                        responseOrderSaleRecords.Add(responseOrderSale);
                                    }
                                    else if ((recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER) && (responseBackOrderRecords != null))
                                    {
                                        // Get the backorder value fields
                                        responseBackOrder = new ESDRecordCustomerAccountEnquiryBackOrder();
                                        // The trimmed invoice number serves as the backorder's
                                        // key, ID and number. Trimming removes any padding the
                                        // driver returns around fixed-width text.
                                        responseBackOrder.keyBackOrderID = reader1["InvoiceNumber"].ToString().Trim();
                                        responseBackOrder.backOrderID = responseBackOrder.keyBackOrderID;
                                        responseBackOrder.backOrderNumber = responseBackOrder.keyBackOrderID;
                                        // InvoiceDate is converted directly, without a DBNull
                                        // check. A null date throws, and the inner catch then
                                        // fails the whole request. The same timestamp is used for
                                        // both creationDate and backOrderDate.
                                        TimeSpan ts = Convert.ToDateTime(reader1["InvoiceDate"]) - tsBaseDate;
                                        responseBackOrder.creationDate = (long)ts.TotalMilliseconds;
                                        responseBackOrder.backOrderDate = responseBackOrder.creationDate;
                                        // The ship-to address text is stored in locationLabel. No
                                        // delivery address fields are filled for backorders.
                                        responseBackOrder.locationLabel = reader1["ShipToAddress"].ToString().Trim();
                                        // The language is fixed at LANG_EN_AU for backorders,
                                        // credits and payments, because their fixed queries select
                                        // no language column.
                                        responseBackOrder.language = WebResultConstants.LANG_EN_AU;
                                        // The numeric CardRecordID found earlier is used as both
                                        // the account key and the account code, rather than the
                                        // value the caller passed in.
                                        responseBackOrder.keyCustomerAccountID = keyCustomerAccountIDNumber.ToString();
                                        responseBackOrder.customerAccountCode = responseBackOrder.keyCustomerAccountID;

                                        // Check optional field mappings
                                        if (reader1["EmployeeName"] != DBNull.Value)
                                        {
                                            responseBackOrder.salesRepName = reader1["EmployeeName"].ToString().Trim();
                                        }
                                        // The comment is copied only when it is neither null nor
                                        // empty. Whitespace-only text passes this test and is
                                        // trimmed to an empty string.
                                        if ((reader1["Comment"] != DBNull.Value) && (!String.IsNullOrEmpty(reader1["Comment"].ToString())))
                                        {
                                            responseBackOrder.comment = reader1["Comment"].ToString().Trim();
                                        }
                                        // When the purchase order number is present, it fills both
                                        // referenceNumber and customerReference with the same
                                        // trimmed text.
                                        if (reader1["CustomerPONumber"] != DBNull.Value)
                                        {
                                            responseBackOrder.referenceNumber = reader1["CustomerPONumber"].ToString().Trim();
                                            responseBackOrder.customerReference = responseBackOrder.referenceNumber;
                                        }

                                        // Add to response
                                        responseBackOrderRecords.Add(responseBackOrder);
                                    }
                                    else if ((recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT) && (responseCreditRecords != null))
                                    {
                                        // Get the credit value fields
                                        responseCredit = new ESDRecordCustomerAccountEnquiryCredit();
                                        // The trimmed invoice number fills the credit's ID, key
                                        // and number.
                                        responseCredit.creditID = reader1["InvoiceNumber"].ToString().Trim();
                                        responseCredit.keyCreditID = responseCredit.creditID;
                                        responseCredit.creditNumber = responseCredit.creditID;
                                        // CustomerPONumber and Comment are read without DBNull
                                        // checks. DBNull.ToString() returns an empty string, so a
                                        // null value becomes "" rather than failing.
                                        responseCredit.referenceNumber = reader1["CustomerPONumber"].ToString().Trim();
                                        TimeSpan ts = Convert.ToDateTime(reader1["InvoiceDate"]) - tsBaseDate;
                                        responseCredit.creationDate = (long)ts.TotalMilliseconds;
                                        responseCredit.creditDate = responseCredit.creationDate;
                                        responseCredit.description = reader1["Comment"].ToString();
                                        // Amount and AmountApplied come already negated from the
                                        // query. A DBNull here throws in Convert.ToDecimal and
                                        // fails the whole request.
                                        responseCredit.totalIncTax = Convert.ToDecimal(reader1["Amount"]);
                                        responseCredit.appliedAmount = Convert.ToDecimal(reader1["AmountApplied"]);
                                        responseCredit.language = WebResultConstants.LANG_EN_AU;
                                        responseCredit.keyCustomerAccountID = keyCustomerAccountIDNumber.ToString();
                                        responseCredit.customerAccountCode = responseCredit.keyCustomerAccountID;

                                        // Add to response
                                        responseCreditRecords.Add(responseCredit);
                                    }
                                    else if ((recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT) && (responcePaymentRecords != null))
                                    {
                                        // Get the payment value fields
                                        responsePayment = new ESDRecordCustomerAccountEnquiryPayment();
                                        // The numeric payment ID becomes the payment's ID, number
                                        // and key. The payment number column goes into
                                        // referenceNumber instead.
                                        responsePayment.paymentID = reader1["CustomerPaymentID"].ToString();
                                        responsePayment.paymentNumber = responsePayment.paymentID;
                                        responsePayment.keyPaymentID = responsePayment.paymentID;
                                        responsePayment.referenceNumber = reader1["CustomerPaymentNumber"].ToString().Trim();
                                        // TransactionDate becomes both creationDate and
                                        // paymentDate as epoch milliseconds. A null date throws
                                        // and fails the request.
                                        TimeSpan ts = Convert.ToDateTime(reader1["TransactionDate"]) - tsBaseDate;
                                        responsePayment.creationDate = (long)ts.TotalMilliseconds;
                                        responsePayment.paymentDate = responsePayment.creationDate;
                                        // A null Memo turns into an empty description through
                                        // DBNull.ToString().
                                        responsePayment.description = reader1["Memo"].ToString();
                                        // Only the first TotalCustomerPayment column in the row is
                                        // read. The amount is not negated, unlike credit amounts.
                                        responsePayment.totalAmount = Convert.ToDecimal(reader1["TotalCustomerPayment"]);
                                        responsePayment.language = WebResultConstants.LANG_EN_AU;
                                        responsePayment.keyCustomerAccountID = keyCustomerAccountIDNumber.ToString();
                                        responsePayment.customerAccountCode = responsePayment.keyCustomerAccountID;

                                        // Add to response
                                        responcePaymentRecords.Add(responsePayment);
                                    }
                                }

                                // Add in balance value if a transaction request type
                                reader1.Close();
                                if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_TRANSACTION)
                                {
                                    responseTransaction = new ESDRecordCustomerAccountEnquiryTransaction();
                                    responseTransaction.description = "Start Balance";
                                    responseTransaction.balance = startBalance;
                                    responseTransaction.language = WebResultConstants.LANG_EN_AU;
                                    responseTransactionRecords.Add(responseTransaction);
                                }

                                // Reaching this point means every row was read and converted
                                // without an exception. Setting the flag here lets the final step
                                // build a successful response.
                                successResponse = true;
                                // The debug entry carries the executed query as its detail, so the
                                // SQL behind a successful request can be traced.
                                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Customer Account Enquiry records data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", dataQuery, MessageLogEvent.DEBUG);
                            }
                            catch (Exception ex)
                            {
                                // An error at any point in the records query or row loop discards
                                // the rows collected so far. The success flag stays false, so none
                                // of them are returned.
                                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Customer Account Enquiry records from " + CONNECTOR_INTERNAL_NAME + " data source.", ex.Message + " Query: " + dataQuery, MessageLogEvent.ERROR);
                                responseData.message = "An error occurred whilst trying to obtain Customer Account Enquiry records from the accounting/ERP system. Either gathering the data has become unresponsive or a data error has occurred. Try requesting the data again or informing us of the issue if it still occurs.";
                                // This status separates data processing problems, such as a bad
                                // query or an unconvertible column, from the connection failures
                                // reported by the outer catch.
                                responseData.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            }
                            // The connection is closed after both the success and the inner-catch
                            // paths. An exception thrown by Close itself goes to the outer catch
                            // and is reported as a connection failure.
                            conn.Close();
                        }
                        else
                        {
                            // No Customers row matched the key in the configured column. The
                            // request ends with RESULT_ERROR_DATA_SOURCE_INVALID_DATA and no
                            // records query is run.
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to find and obtain Customer Account Enquiry records from " + CONNECTOR_INTERNAL_NAME + " data source.", "Couldn't find record with the ID: " + keyCustomerAccountID, MessageLogEvent.ERROR);
                            responseData.message = "Unable to obtain Customer Account Enquiry records from the accounting/ERP system since the account could not be found. Either the account has been changed or does not exist. Please inform us of this issue.";
                            responseData.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_INVALID_DATA;
                        }
                    }
                    catch (Exception ex)
                    {
                        // The logged detail includes dataQuery, which is still empty if the
                        // failure happened before any records query was built, such as while
                        // opening the connection.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_INTERNAL_NAME + " datasource or close its connection.", ex.Message + "\nQuery: " + dataQuery, MessageLogEvent.ERROR);
                        responseData.message = "The Customer Account Enquiry records could not be retrived from the accounting/ERP system due to a connection issue. Please inform us of this issue.";
                        // Any exception that escapes the inner blocks ends up here. That includes
                        // a failed connection open, a failed customer lookup and a failed close,
                        // and they all share this status.
                        responseData.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                    }
                }
                else
                {
                    // Log general error and return result
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Customer Account Enquiry records cannot be obtained.", "An invalid record type was requested.", MessageLogEvent.ERROR);
                    // Only invoices, sales orders, backorders, credits and payments pass the
                    // record type check. Any other value, including null or a different letter
                    // case, is treated as a configuration error before any connection is opened.
                    responseData.message = "The Customer Account Enquiry records could not be retrived from the accounting/ERP system since an invalid record type was requested. Please inform us of this issue";
                    responseData.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                }
            }
            else
            {
                // Log general error and return result
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Customer Account Enquiry records cannot be obtained.", "Unable to determine the account ID field used to match records with, please check the User Accounts Export settings.", MessageLogEvent.ERROR);
                responseData.message = "The Customer Account Enquiry records could not be retrived from the accounting/ERP system due to configuration issue. Please inform us of this issue.";
                // The configuration error status tells the caller the connector settings need
                // attention, not the data source.
                responseData.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // When a failure path ran, the response keeps the status and message from that path,
            // or its initial unknown-error values, and no record arrays are attached.
            if (successResponse)
            {
                // Put all the data together
                if ((recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE) && (responseInvoiceRecords != null))
                {
                    // The list becomes an array so it can be set on the response. An empty list
                    // gives an empty array, not null.
                    responseData.invoiceRecords = responseInvoiceRecords.ToArray();
                    // totalDataRecords counts only the records returned in this response, after
                    // LIMIT paging and the outstanding filter, not every matching row in the data
                    // source.
                    responseData.totalDataRecords = responseData.invoiceRecords.Length;
                }
                else if ((recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_TRANSACTION) && (responseTransactionRecords != null))
                {
                    responseData.transactionRecords = responseTransactionRecords.ToArray();
                    responseData.totalDataRecords = responseData.transactionRecords.Length;
                }
                else if ((recordType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE) && (responseOrderSaleRecords != null))
                {
                    responseData.orderSaleRecords = responseOrderSaleRecords.ToArray();
                    responseData.totalDataRecords = responseData.orderSaleRecords.Length;
                }
                else if ((recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER) && (responseBackOrderRecords != null))
                {
                    // Backorders are unpaged, so this count is every backorder the fixed query
                    // matched.
                    responseData.backOrderRecords = responseBackOrderRecords.ToArray();
                    responseData.totalDataRecords = responseData.backOrderRecords.Length;
                }
                else if ((recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT) && (responcePaymentRecords != null))
                {
                    // Payments are unpaged as well, so the count is every payment in the date
                    // range or every match for the searched ID.
                    responseData.paymentRecords = responcePaymentRecords.ToArray();
                    responseData.totalDataRecords = responseData.paymentRecords.Length;
                }
                else if ((recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT) && (responseCreditRecords != null))
                {
                    // The credit count includes every sale with a positive TotalCredits that
                    // passed the search or date filter.
                    responseData.creditRecords = responseCreditRecords.ToArray();
                    responseData.totalDataRecords = responseData.creditRecords.Length;
                }

                responseData.configs = configs;
                // The success status and message replace the initial unknown-error values only
                // here, after the matching record array has been attached.
                responseData.resultStatus = WebResultConstants.RESULT_SUCCESS;
                responseData.message = "Customer Account Enquiry Record data successfully obtained.";
            }

            // Return data
            return responseData;
        }
    }
}
