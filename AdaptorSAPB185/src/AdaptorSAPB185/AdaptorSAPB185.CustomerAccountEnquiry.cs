/*
 * Serves customer account enquiries from the accounting system's SQL Server database, and answers
 * several other export requests with fixed data. Both enquiry methods build a connection string
 * from the adaptor properties, query OINV joined to OSLP and map each row onto an invoice record.
 * Each sets its status in layers: an unknown-error default, then the status from whichever catch
 * fires, then a success status written last only if every read finished. getCustomerAccountRecord
 * fetches one invoice and then its lines in a second query on the same connection.
 * getCustomerAccountRecords returns invoice headers only, filtered by dates, search text, an ID
 * list and open status.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using ConnectorLibrary;

namespace AdaptorSAPB185
{
    /// <summary>
    /// The SAPB185 Adaptor which is responsible for connecting to the local installation of SAP B1 using the SAPB185 data source defined in the SAPB185 Connector.
    /// </summary>
    public partial class AdaptorSAPB185 : Adaptor
    {
        /// <summary>
        /// Looks up one invoice by customer code and DocNum and returns it with its lines. Any
        /// recordType other than RECORD_TYPE_INVOICE ends in the incorrect-configuration status
        /// without opening a connection.
        /// </summary>
        public override EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry getCustomerAccountRecord(string keyCustomerAccountID, string recordType, string keyRecordID)
        {
            MessageLogEvent.addMessage("SAPB185 Connector", "Request called to get an account record in SAPB185.", "", MessageLogEvent.DEBUG);
            // Default result, which stays as the unknown error unless a later branch overwrites
            // its status and message.
            EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry result = new EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain an account record from the accounting system. Please inform us of this issue.", null);
            bool isSuccess = false;
            // Stays empty in this method and is attached to the result only on success.
            Dictionary<string, string> resultConfigs = new Dictionary<string, string>();
            List<EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryInvoice> records = null;
            EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryInvoice invoiceRecord = null;
            // Reference point for turning database dates into milliseconds. Subtracting DateTime
            // values ignores Kind, so the unspecified-kind values read from the database are
            // measured as if they were UTC; a date exactly one day after this point gives
            // 86,400,000.
            DateTime epochDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE)
            {
                // Connection settings are read from the adaptor properties on each call to this
                // method.
                SqlConnectionStringBuilder connBuilder = new SqlConnectionStringBuilder();
                connBuilder.DataSource = properties.getAdaptorProperty("DataSourceURI");
                connBuilder.InitialCatalog = properties.getAdaptorProperty("DataSourceSchema");
                connBuilder.UserID = properties.getAdaptorProperty("DataSourceUserID");
                connBuilder.Password = properties.getAdaptorProperty("DataSourcePassword");

                string query = "";
                string linesQuery = "";
                List<SqlParameter> queryParameters = new List<SqlParameter>();
                if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE)
                {
                    // Both keys are bound as parameters. The LEFT JOIN keeps invoices with no
                    // matching OSLP row; their sales rep columns come back as DBNull, which
                    // ToString turns into empty strings.
                    query = "SELECT DocEntry, DocNum, CardCode, DocDate, CreateDate, DocDueDate, NumAtCard, OSLP.SlpCode "
                          + " AS SalesRepCode, OSLP.SlpName AS SalesRepName, Address2, Address, VatSum, VatPercent, TotalExpns, "
                          + "TaxOnExp, DocTotal, PaidSum, DiscSum, DocCur, Comments "
                          + "FROM OINV LEFT JOIN OSLP ON (OINV.SlpCode = OSLP.SlpCode) WHERE DocType='I' AND CardCode=@keyCustomerAccountID AND DocNum=@keyRecordID";
                    queryParameters.Add(new SqlParameter("@keyCustomerAccountID", keyCustomerAccountID));
                    queryParameters.Add(new SqlParameter("@keyRecordID", keyRecordID));
                }

                // The outer handler covers opening and closing the connection and yields the
                // connection-missing status. Errors while querying or mapping are caught first by
                // the inner handler, so Close still runs after them.
                try
                {
                    SqlConnection sqlConn = new SqlConnection(connBuilder.ConnectionString);
                    sqlConn.Open();
                    try
                    {
                        SqlCommand cmd = new SqlCommand(query, sqlConn);
                        cmd.Parameters.AddRange(queryParameters.ToArray());
                        SqlDataReader reader = cmd.ExecuteReader();

                        // Only the first matching row is read. If none matches, no invoice record
                        // is created and the lines query is skipped, yet the method still reports
                        // success without assigning invoiceRecords.
                        if (reader.Read())
                        {
                            if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE)
                            {
                                records = new List<EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryInvoice>();
                                invoiceRecord = new EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryInvoice();
                                // DocNum feeds keyInvoiceID, invoiceID and invoiceNumber alike, so
                                // all three identifiers hold the same value.
                                invoiceRecord.keyInvoiceID = reader["DocNum"].ToString();
                                invoiceRecord.invoiceID = invoiceRecord.keyInvoiceID;
                                invoiceRecord.invoiceNumber = invoiceRecord.keyInvoiceID;
                                invoiceRecord.keyCustomerAccountID = reader["CardCode"].ToString();
                                invoiceRecord.customerAccountCode = invoiceRecord.keyCustomerAccountID;
                                // Each date becomes whole milliseconds since the epoch, and the
                                // long cast drops any fraction. A DBNull date makes
                                // Convert.ToDateTime throw, which the inner catch reports as a
                                // processing error.
                                TimeSpan dateDiff = Convert.ToDateTime(reader["CreateDate"]) - epochDate;
                                invoiceRecord.creationDate = (long)dateDiff.TotalMilliseconds;
                                dateDiff = Convert.ToDateTime(reader["DocDate"]) - epochDate;
                                invoiceRecord.invoiceDate = (long)dateDiff.TotalMilliseconds;
                                dateDiff = Convert.ToDateTime(reader["DocDueDate"]) - epochDate;
                                invoiceRecord.dueDate = (long)dateDiff.TotalMilliseconds;
                                // NumAtCard becomes both the reference key and the reference
                                // number, with the reference typed as a sale order.
                                invoiceRecord.referenceKeyID = reader["NumAtCard"].ToString();
                                invoiceRecord.referenceNumber = invoiceRecord.referenceKeyID;
                                invoiceRecord.referenceType = EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE;
                                invoiceRecord.salesRepCode = reader["SalesRepCode"].ToString();
                                invoiceRecord.salesRepName = reader["SalesRepName"].ToString();
                                invoiceRecord.deliveryAddress1 = reader["Address2"].ToString();
                                invoiceRecord.billingAddress1 = reader["Address"].ToString();
                                // Convert.ToDecimal throws on DBNull, so a null amount in any of
                                // these columns fails the whole request through the inner catch.
                                invoiceRecord.totalTax = Convert.ToDecimal(reader["VatSum"]);
                                invoiceRecord.taxRate = Convert.ToDecimal(reader["VatPercent"]);
                                invoiceRecord.totalFreightIncTax = Convert.ToDecimal(reader["TotalExpns"]);
                                // Freight excluding tax is derived rather than read: TotalExpns
                                // 11.00 with TaxOnExp 1.00 gives 10.00.
                                invoiceRecord.totalFreightExTax = invoiceRecord.totalFreightIncTax - Convert.ToDecimal(reader["TaxOnExp"]);
                                invoiceRecord.totalIncTax = Convert.ToDecimal(reader["DocTotal"]);
                                // totalExTax is DocTotal minus VatSum, e.g. 110.00 - 10.00 =
                                // 100.00. The balance below is DocTotal minus PaidSum, so 40.00
                                // paid leaves 70.00.
                                invoiceRecord.totalExTax = invoiceRecord.totalIncTax - invoiceRecord.totalTax;
                                invoiceRecord.totalPaid = Convert.ToDecimal(reader["PaidSum"]);
                                invoiceRecord.balance = invoiceRecord.totalIncTax - invoiceRecord.totalPaid;
                                invoiceRecord.totalDiscountsIncTax = Convert.ToDecimal(reader["DiscSum"]);
                                invoiceRecord.currencyCode = reader["DocCur"].ToString();
                                invoiceRecord.comment = reader["Comments"].ToString();
                                invoiceRecord.language = ConnectorLibrary.WebResultConstants.LANG_EN_AU;

                                records.Add(invoiceRecord);

                                // DocEntry is written straight into the SQL text. Convert.ToInt32
                                // turns it into an integer first, and a value that cannot convert
                                // throws into the inner catch. Lines come back in ascending
                                // LineNum order.
                                linesQuery = "SELECT LineNum, ItemCode, Dscription, OrderedQty, DelivrdQty, PriceBefDi, TaxPerUnit, VatSum, LineTotal, GTotal, Currency, TaxCode, WhsCode "
                                           + "FROM INV1 WHERE DocEntry=" + Convert.ToInt32(reader["DocEntry"]) + " ORDER BY LineNum ASC";
                            }
                        }
                        // The header reader must be closed before the second command runs, because
                        // SqlClient allows one open reader per connection unless multiple active
                        // result sets are enabled. DocEntry has already been copied into
                        // linesQuery.
                        reader.Close();

                        // Skipped when no header row was found, since linesQuery and invoiceRecord
                        // then still hold their initial values.
                        if (linesQuery != string.Empty && invoiceRecord != null)
                        {
                            // The new command carries no parameters, because the DocEntry value is
                            // already in its text.
                            cmd = new SqlCommand(linesQuery, sqlConn);
                            reader = cmd.ExecuteReader();

                            if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE && invoiceRecord != null)
                            {
                                // An invoice with no INV1 rows gets an empty lines array rather
                                // than null.
                                List<EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryInvoiceLine> invoiceRecordLines = new List<EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryInvoiceLine>();
                                while (reader.Read())
                                {
                                    EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryInvoiceLine lineItemDetails = new EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryInvoiceLine();
                                    // LineNum serves as both the line item ID and the invoice line
                                    // key.
                                    lineItemDetails.lineItemID = reader["LineNum"].ToString();
                                    lineItemDetails.keyInvoiceLineID = lineItemDetails.lineItemID;
                                    lineItemDetails.lineItemCode = reader["ItemCode"].ToString();
                                    lineItemDetails.lineType = EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ITEM;
                                    lineItemDetails.description = reader["Dscription"].ToString();
                                    lineItemDetails.quantityOrdered = Convert.ToDecimal(reader["OrderedQty"]);
                                    lineItemDetails.quantityDelivered = Convert.ToDecimal(reader["DelivrdQty"]);
                                    lineItemDetails.priceExTax = Convert.ToDecimal(reader["PriceBefDi"]);
                                    lineItemDetails.priceTax = Convert.ToDecimal(reader["TaxPerUnit"]);
                                    // Unit price including tax is the sum of the two unit columns:
                                    // PriceBefDi 20.00 plus TaxPerUnit 2.00 gives 22.00. The line
                                    // totals below are taken as stored, not recomputed from
                                    // quantity and price.
                                    lineItemDetails.priceIncTax = lineItemDetails.priceExTax + lineItemDetails.priceTax;
                                    lineItemDetails.totalPriceTax = Convert.ToDecimal(reader["VatSum"]);
                                    lineItemDetails.totalPriceExTax = Convert.ToDecimal(reader["LineTotal"]);
                                    lineItemDetails.totalPriceIncTax = Convert.ToDecimal(reader["GTotal"]);
                                    lineItemDetails.taxCode = reader["TaxCode"].ToString();
                                    lineItemDetails.currencyCode = reader["Currency"].ToString();
                                    lineItemDetails.language = ConnectorLibrary.WebResultConstants.LANG_EN_AU;
                                    // WhsCode becomes both the location key and the location code.
                                    lineItemDetails.keyLocationID = reader["WhsCode"].ToString();
                                    lineItemDetails.locationCode = lineItemDetails.keyLocationID;

                                    invoiceRecordLines.Add(lineItemDetails);
                                }

                                // Lines are attached to the same object already held in records,
                                // so the array built next includes them.
                                invoiceRecord.lines = invoiceRecordLines.ToArray();

                                // invoiceRecords is set only inside this branch, so it stays
                                // unassigned when no header was found.
                                result.invoiceRecords = records.ToArray();
                            }
                        }

                        // Reached only when both queries and all mapping finished without an
                        // exception; the final block turns this flag into the success status.
                        isSuccess = true;
                        MessageLogEvent.addMessage("SAPB185 Connector", "Account record data obtained from SAPB185 data source.", query, MessageLogEvent.DEBUG);
                    }
                    catch (Exception e)
                    {
                        // Status and message are replaced, but isSuccess stays false, so the final
                        // block leaves them as they are.
                        MessageLogEvent.addMessage("SAPB185 Connector", "Error whilst trying to obtain an account record from SAPB185 data source.", e.Message, MessageLogEvent.ERROR);
                        result.message = "An error occurred whilst trying to obtain an account record from the accounting system. Either gathering the data has become unresponsive or a data error has occurred. Try requesting the data again or informing us of the issue if it still occurs.";
                        result.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    // Runs after both the inner success path and the inner catch, because that
                    // catch does not rethrow. A failure in Open skips it and goes to the outer
                    // catch.
                    sqlConn.Close();
                }
                catch (Exception e)
                {
                    MessageLogEvent.addMessage("SAPB185 Connector", "Unable to connect to SAPB1 datasource or close its connection.", e.Message, MessageLogEvent.ERROR);
                    result.message = "The accounting record could not be retrived from the accounting system due to a connection issue. Please inform us of this issue.";
                    result.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // Reached for any recordType other than RECORD_TYPE_INVOICE, before any connection
                // is built.
                MessageLogEvent.addMessage("SAPB185 Connector", "Accounting record cannot be obtained.", "An invalid record type was requested.", MessageLogEvent.ERROR);
                result.message = "The accounting record could not be retrived from the accounting system since an invalid record type was requested. Please inform us of this issue";
                result.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // On success the default unknown-error status and message are overwritten, and the
            // empty config map is attached.
            if (isSuccess)
            {
                result.configs = resultConfigs;
                result.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_SUCCESS;
                result.message = "Data successfully obtained.";
            }

            return result;
        }

        /// <summary>
        /// Lists a customer's invoice headers, newest DocDate first, without their lines. beginDate
        /// and endDate take effect only when searchString is blank and keyRecordIDs is empty.
        /// </summary>
        public override EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry getCustomerAccountRecords(string keyCustomerAccountID, string recordType, long beginDate, long endDate, int pageNumber, int numberOfRecords, string outstandingRecords, string searchString, string keyRecordIDs, string searchType)
        {
            ConnectorLibrary.MessageLogEvent.addMessage(CONNECTOR_EXTERNAL_NAME, "Request called to get customer account enquiry records for user account ID: " + keyCustomerAccountID + " in " + CONNECTOR_INTERNAL_NAME + ".", "", ConnectorLibrary.MessageLogEvent.DEBUG);
            EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry result = new EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain customer account enquiry records from the accounting/ERP system. Please inform us of this issue.", null);
            bool isSuccess = false;
            Dictionary<string, string> resultConfigs = new Dictionary<string, string>();
            DateTime epochDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            List<EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryInvoice> recordsInvoice = null;
            EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryInvoice recordInvoice = null;

            if (EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE == recordType)
            {
                /* Set up the SQL database connection builder */
                SqlConnectionStringBuilder connBuilder = new SqlConnectionStringBuilder();
                connBuilder.DataSource = properties.getAdaptorProperty("DataSourceURI");
                connBuilder.InitialCatalog = properties.getAdaptorProperty("DataSourceSchema");
                connBuilder.UserID = properties.getAdaptorProperty("DataSourceUserID");
                connBuilder.Password = properties.getAdaptorProperty("DataSourcePassword");

                /* Initialize the SQL query */
                string query = "";
                List<SqlParameter> queryParameters = new List<SqlParameter>();
                // This inner check compares against RECORD_LINE_TYPE_INVOICE. recordsInvoice is
                // created only when it matches, and the final block checks it for null before use.
                if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_INVOICE)
                {
                    recordsInvoice = new List<EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryInvoice>();
                    string filterOutstanding = "";
                    // The comparison is exact and case-sensitive: only the string "true" adds the
                    // DocStatus='O' filter, while "True" or null leaves every status in.
                    if (outstandingRecords == "true")
                    {
                        filterOutstanding = " AND DocStatus='O' ";
                    }
                    string filterDates = "";
                    // A non-blank search string replaces the date filter. The parameter is wrapped
                    // in wildcards inside the SQL, so searching 12 matches any DocNum containing
                    // 12, such as 12, 112 or 1203.
                    if (!string.IsNullOrWhiteSpace(searchString))
                    {
                        filterDates = " AND DocNum LIKE '%' + @searchString + '%' ";
                        queryParameters.Add(new SqlParameter("@searchString", searchString));
                    }
                    else
                    {
                        // With no search string, the date restriction on DocDate is whatever
                        // clause setAccountingRecordDateClause returns for the two millisecond
                        // values.
                        filterDates = setAccountingRecordDateClause(beginDate, endDate, "DocDate");
                    }
                    // An ID list overrides both the search filter and the date filter by
                    // reassigning filterDates. Each comma-separated part gets its own parameter:
                    // "12,15" builds ",@keyRecordID0,@keyRecordID1", and Substring(1) drops the
                    // leading comma to give IN (@keyRecordID0,@keyRecordID1). Parts are not
                    // trimmed, so "12, 15" passes " 15".
                    if (!string.IsNullOrWhiteSpace(keyRecordIDs))
                    {
                        string[] invoiceIDs = keyRecordIDs.Split(new char[] { ',' });
                        string invoiceIDClause = "";
                        for (int i = 0; i < invoiceIDs.Length; i++)
                        {
                            invoiceIDClause += ",@keyRecordID" + i;
                            queryParameters.Add(new SqlParameter("@keyRecordID" + i, invoiceIDs[i]));
                        }
                        filterDates = " AND DocNum IN (" + invoiceIDClause.Substring(1) + ") ";
                    }
                    // Uses the same header columns and join as the single-record lookup. The
                    // optional filters are spliced in as text between the customer condition and
                    // ORDER BY DocDate DESC.
                    query = "SELECT DocEntry, DocNum, CardCode, DocDate, CreateDate, DocDueDate, NumAtCard, OSLP.SlpCode "
                          + " AS SalesRepCode, OSLP.SlpName AS SalesRepName, Address2, Address, VatSum, VatPercent, TotalExpns, "
                          + "TaxOnExp, DocTotal, PaidSum, DiscSum, DocCur, Comments "
                          + "FROM OINV LEFT JOIN OSLP ON (OINV.SlpCode = OSLP.SlpCode) WHERE DocType='I' AND CardCode=@keyCustomerAccountID " + filterDates + " " + filterOutstanding + "ORDER BY DocDate DESC";
                    // This parameter is added after the optional ones; the order in the collection
                    // does not matter, because SqlClient matches parameters by name.
                    queryParameters.Add(new SqlParameter("@keyCustomerAccountID", keyCustomerAccountID));
                }
                else if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_TYPE_TRANSACTION) { query = ""; }
                else if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_TYPE_ORDER_SALE) { query = "SELECT * FROM ORDR"; }
                else if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER) { query = ""; }
                else if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT) { query = "ORIN"; }

                // The outer handler covers the connection and the inner one covers querying and
                // mapping, as in getCustomerAccountRecord.
                try
                {
                    SqlConnection sqlConn = new SqlConnection(connBuilder.ConnectionString);
                    sqlConn.Open();
                    try
                    {
                        SqlCommand cmd = new SqlCommand(query, sqlConn);
                        cmd.Parameters.AddRange(queryParameters.ToArray());
                        SqlDataReader reader = cmd.ExecuteReader();

                        // Every returned row is mapped, kept in the query's DocDate-descending
                        // order.
                        while (reader.Read())
                        {
                            if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_INVOICE)
                            {
                                // The mapping matches getCustomerAccountRecord field for field,
                                // except that referenceType uses RECORD_TYPE_ORDER_SALE and no
                                // lines are fetched.
                                recordInvoice = new EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryInvoice();
                                recordInvoice.invoiceID = reader["DocNum"].ToString();
                                recordInvoice.keyInvoiceID = recordInvoice.invoiceID;
                                recordInvoice.invoiceNumber = recordInvoice.invoiceID;
                                recordInvoice.keyCustomerAccountID = reader["CardCode"].ToString();
                                recordInvoice.customerAccountCode = recordInvoice.keyCustomerAccountID;
                                TimeSpan dateDiff = Convert.ToDateTime(reader["CreateDate"]) - epochDate;
                                recordInvoice.creationDate = (long)dateDiff.TotalMilliseconds;
                                dateDiff = Convert.ToDateTime(reader["DocDate"]) - epochDate;
                                recordInvoice.invoiceDate = (long)dateDiff.TotalMilliseconds;
                                dateDiff = Convert.ToDateTime(reader["DocDueDate"]) - epochDate;
                                recordInvoice.dueDate = (long)dateDiff.TotalMilliseconds;
                                recordInvoice.referenceKeyID = reader["NumAtCard"].ToString();
                                recordInvoice.referenceNumber = recordInvoice.referenceKeyID;
                                recordInvoice.referenceType = EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_TYPE_ORDER_SALE;
                                recordInvoice.salesRepCode = reader["SalesRepCode"].ToString();
                                recordInvoice.salesRepName = reader["SalesRepName"].ToString();
                                recordInvoice.deliveryAddress1 = reader["Address2"].ToString();
                                recordInvoice.billingAddress1 = reader["Address"].ToString();
                                recordInvoice.totalTax = Convert.ToDecimal(reader["VatSum"]);
                                recordInvoice.taxRate = Convert.ToDecimal(reader["VatPercent"]);
                                recordInvoice.totalFreightIncTax = Convert.ToDecimal(reader["TotalExpns"]);
                                // TotalExpns minus TaxOnExp, e.g. 11.00 - 1.00 = 10.00.
                                recordInvoice.totalFreightExTax = recordInvoice.totalFreightIncTax - Convert.ToDecimal(reader["TaxOnExp"]);
                                recordInvoice.totalIncTax = Convert.ToDecimal(reader["DocTotal"]);
                                recordInvoice.totalExTax = recordInvoice.totalIncTax - recordInvoice.totalTax;
                                recordInvoice.totalPaid = Convert.ToDecimal(reader["PaidSum"]);
                                // DocTotal minus PaidSum, e.g. 110.00 - 40.00 = 70.00. A DBNull in
                                // any amount column throws and fails the whole list.
                                recordInvoice.balance = recordInvoice.totalIncTax - recordInvoice.totalPaid;
                                recordInvoice.totalDiscountsIncTax = Convert.ToDecimal(reader["DiscSum"]);
                                recordInvoice.currencyCode = reader["DocCur"].ToString();
                                recordInvoice.comment = reader["Comments"].ToString();
                                recordInvoice.language = ConnectorLibrary.WebResultConstants.LANG_EN_AU;

                                recordsInvoice.Add(recordInvoice);
                            }
                        }

                        reader.Close();

                        // When recordsInvoice was created, an empty result set still counts as
                        // success and yields an empty invoiceRecords array.
                        isSuccess = true;
                        ConnectorLibrary.MessageLogEvent.addMessage(CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry records data obtained from " + CONNECTOR_EXTERNAL_NAME + " data source.", query, ConnectorLibrary.MessageLogEvent.DEBUG);
                    }
                    catch (Exception e)
                    {
                        // Leaves isSuccess false, so the rows mapped before the failure are
                        // discarded.
                        ConnectorLibrary.MessageLogEvent.addMessage(CONNECTOR_EXTERNAL_NAME, "Error whilst trying to obtain Customer Account Enquiry records from " + CONNECTOR_EXTERNAL_NAME + " data source.", e.Message, ConnectorLibrary.MessageLogEvent.ERROR);
                        result.message = "An error occurred whilst trying to obtain Customer Account Enquiry records from the accounting/ERP system. Either gathering the data has become unresponsive or a data error has occurred. Try requesting the data again or informing us of the issue if it still occurs.";
                        result.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    sqlConn.Close();
                }
                catch (Exception e)
                {
                    // Reached when opening the connection fails, or when closing it throws after
                    // the inner block.
                    ConnectorLibrary.MessageLogEvent.addMessage(CONNECTOR_EXTERNAL_NAME, "Unable to connect to " + CONNECTOR_EXTERNAL_NAME + " datasource or close its connection.", e.Message, ConnectorLibrary.MessageLogEvent.ERROR);
                    result.message = "The Customer Account Enquiry records could not be retrived from the accounting/ERP system due to a connection issue. Please inform us of this issue.";
                    result.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // Reached for any recordType other than RECORD_TYPE_INVOICE, before any connection
                // is built.
                ConnectorLibrary.MessageLogEvent.addMessage(CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry records cannot be obtained.", "An invalid record type was requested.", ConnectorLibrary.MessageLogEvent.ERROR);
                result.message = "The Customer Account Enquiry records could not be retrived from the accounting/ERP system since an invalid record type was requested. Please inform us of this issue";
                result.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            if (isSuccess)
            {
                // invoiceRecords is assigned only here, after success, so a failed read never
                // returns a partial list even when some rows were mapped before the exception.
                if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE && recordsInvoice != null)
                {
                    result.invoiceRecords = recordsInvoice.ToArray();
                }

                result.configs = resultConfigs;
                result.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_SUCCESS;
                result.message = "Customer Account Enquiry data successfully obtained.";
            }

            return result;
        }

        /// <summary>
        /// Answers with an unknown-error status, no records and null configs. The message comes
        /// from setDataExportMessage and says the adaptor does not support exporting data; the
        /// first result built is replaced before return.
        /// </summary>
        public override EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiryLine getCustomerAccountEnquiryLineReport(string keyCustomerAccountID, string recordType, string reportID, string orderByField, string orderByDirection, int pageNumber, int numberOfRecords)
        {
            EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiryLine result = new EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiryLine(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry Line Report", 5, ""), null);

            result = new EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiryLine(WebResultConstants.RESULT_ERROR_UNKNOWN, ConnectorLibrary.Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry Line Report", 1, "Adaptor does not support exporting data."), null);

            return result;
        }

        /// <summary>
        /// Answers with an unknown-error status, an empty item relation array and the
        /// unsupported-export message from setDataExportMessage.
        /// </summary>
        public override EcommerceStandardsDocuments.ESDocumentItemRelation getItemRelations()
        {
            EcommerceStandardsDocuments.ESDocumentItemRelation result = new EcommerceStandardsDocuments.ESDocumentItemRelation(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, ConnectorLibrary.Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Item Relations", 5, ""), new EcommerceStandardsDocuments.ESDRecordItemRelation[0], null);

            result = new EcommerceStandardsDocuments.ESDocumentItemRelation(WebResultConstants.RESULT_ERROR_UNKNOWN, ConnectorLibrary.Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Item Relations", 1, "Adaptor does not support exporting data."), new EcommerceStandardsDocuments.ESDRecordItemRelation[0], null);

            return result;
        }

        /// <summary>
        /// Answers with an unknown-error status, an empty item group array and the
        /// unsupported-export message from setDataExportMessage.
        /// </summary>
        public override EcommerceStandardsDocuments.ESDocumentItemGroup getItemGroups()
        {
            EcommerceStandardsDocuments.ESDocumentItemGroup result = new EcommerceStandardsDocuments.ESDocumentItemGroup(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, ConnectorLibrary.Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Item Groups", 5, ""), new EcommerceStandardsDocuments.ESDRecordItemGroup[0], null);

            result = new EcommerceStandardsDocuments.ESDocumentItemGroup(WebResultConstants.RESULT_ERROR_UNKNOWN, ConnectorLibrary.Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Item Groups", 1, "Adaptor does not support exporting data."), new EcommerceStandardsDocuments.ESDRecordItemGroup[0], null);

            return result;
        }
        
        /// <summary>
        /// Answers with an unknown-error status, an empty surcharge array and the
        /// unsupported-export message from setDataExportMessage.
        /// </summary>
        public override EcommerceStandardsDocuments.ESDocumentSurcharge getSurcharges()
        {
            EcommerceStandardsDocuments.ESDocumentSurcharge result = new EcommerceStandardsDocuments.ESDocumentSurcharge(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, ConnectorLibrary.Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Surcharges", 5, ""), new EcommerceStandardsDocuments.ESDRecordSurcharge[0], null);

            result = new EcommerceStandardsDocuments.ESDocumentSurcharge(WebResultConstants.RESULT_ERROR_UNKNOWN, ConnectorLibrary.Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Surcharges", 1, "Adaptor does not support exporting data."), new EcommerceStandardsDocuments.ESDRecordSurcharge[0], null);

            return result;
        }

        /// <summary>
        /// Returns a fixed list of seven payment types with a success status and never reads the
        /// database. In every entry keyPaymentTypeID equals paymentTypeCode.
        /// </summary>
        public override EcommerceStandardsDocuments.ESDocumentPaymentType getPaymentTypes()
        {
            EcommerceStandardsDocuments.ESDocumentPaymentType result = new EcommerceStandardsDocuments.ESDocumentPaymentType(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, ConnectorLibrary.Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Payment Types", 5, ""), new EcommerceStandardsDocuments.ESDRecordPaymentType[0], null);
            List<EcommerceStandardsDocuments.ESDRecordPaymentType> records = new List<EcommerceStandardsDocuments.ESDRecordPaymentType>();
            Dictionary<string, string> resultConfigs = new Dictionary<string, string>();

            #region diplaying data
            // One variable is reused: each entry is a new object that is filled and added before
            // the variable points to the next one.
            EcommerceStandardsDocuments.ESDRecordPaymentType record = new EcommerceStandardsDocuments.ESDRecordPaymentType();
            record.keyPaymentTypeID = "CC";
            record.paymentMethod = "CREDITCARD";
            record.paymentTypeCode = "CC";
            record.paymentTypeLabel = "Credit Card";
            record.description = "Pay By Credit Card";

            records.Add(record);

            record = new EcommerceStandardsDocuments.ESDRecordPaymentType();
            record.keyPaymentTypeID = "DD";
            record.paymentMethod = "DIRECTDEPOSIT";
            record.paymentTypeCode = "DD";
            record.paymentTypeLabel = "Direct Deposit";
            record.description = "Pay By Direct Deposit";

            records.Add(record);

            record = new EcommerceStandardsDocuments.ESDRecordPaymentType();
            record.keyPaymentTypeID = "PP";
            record.paymentMethod = "PROPRIETARY";
            record.paymentTypeCode = "PP";
            record.paymentTypeLabel = "PayPal";
            record.description = "Pay By PayPal";

            records.Add(record);

            record = new EcommerceStandardsDocuments.ESDRecordPaymentType();
            record.keyPaymentTypeID = "RQ";
            record.paymentMethod = "QUOTE";
            record.paymentTypeCode = "RQ";
            record.paymentTypeLabel = "Running Quote";
            record.description = "Request A Quote";

            records.Add(record);
            record = new EcommerceStandardsDocuments.ESDRecordPaymentType();
            record.keyPaymentTypeID = "AC";
            record.paymentMethod = "ACCOUNT";
            record.paymentTypeCode = "AC";
            record.paymentTypeLabel = "On Account";
            record.description = "Pay Later On Account";

            records.Add(record);
            record = new EcommerceStandardsDocuments.ESDRecordPaymentType();
            record.keyPaymentTypeID = "CD";
            record.paymentMethod = "COD";
            record.paymentTypeCode = "CD";
            record.paymentTypeLabel = "Cash On Delivery";
            record.description = "Pay Cash On Delivery";

            records.Add(record);
            record = new EcommerceStandardsDocuments.ESDRecordPaymentType();
            record.keyPaymentTypeID = "NA";
            record.paymentMethod = "NONE";
            record.paymentTypeCode = "NA";
            record.paymentTypeLabel = "No Payment";
            record.description = "No Payment Required";

            records.Add(record);

            #endregion
            // dataFields names the five record fields filled above, comma-separated in the order
            // they are set.
            resultConfigs.Add("dataFields", "keyPaymentTypeID,paymentMethod,paymentTypeCode,paymentTypeLabel,description");
            // Replaces the starting result with a success document that carries the seven records
            // and the configs.
            result = new EcommerceStandardsDocuments.ESDocumentPaymentType(WebResultConstants.RESULT_SUCCESS, ConnectorLibrary.Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Payment Types", 1, ""), records.ToArray(), resultConfigs);
            return result;
        }
    }
}
