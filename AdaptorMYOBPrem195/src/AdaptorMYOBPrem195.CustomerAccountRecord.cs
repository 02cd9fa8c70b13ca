/*
 * Fetches one customer account enquiry record for an account and copies it into an
 * ESDocumentCustomerAccountEnquiry. The record is an invoice, sales order, back order, credit or
 * payment, and the data is read from an ODBC data source. The account column used to match rows
 * comes from the user account data mapping. Invoices and sales orders fill a mapped query
 * template, while back orders, credits and payments use fixed SQL against the sales and payment
 * tables. After the header row is read, a second query on the same connection may fetch its lines.
 * The response starts as an unknown error and becomes a success only when the whole query block
 * finishes without throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using System.Data.SQLite;
using System.Data.Odbc;

namespace AdaptorMYOBPrem195
{
    public partial class AdaptorMYOBPrem195 : Adaptor 
    {

        /// <summary>
        /// Returns a document in which at most one record array is filled, chosen by recordType.
        /// For the mapped invoice and sales order types, keyRecordID is matched against the mapped
        /// key column. For credits and back orders it is matched against InvoiceNumber, and for
        /// payments it is parsed as a numeric CustomerPaymentID. When no row matches, no record is
        /// built, but the method still ends with a success status and no records attached.
        /// </summary>
        public override ESDocumentCustomerAccountEnquiry getCustomerAccountRecord(string keyCustomerAccountID, string recordType, string keyRecordID)
        {
            // Logged at debug level before any validation, so the requested account ID is recorded
            // even for requests that are later rejected as an invalid type or configuration.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get customer account enquiry record for customer account ID: " + keyCustomerAccountID + " in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            //Error by Default
            ESDocumentCustomerAccountEnquiry response = new ESDocumentCustomerAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain a customer account enquiry record from the accounting/ERP system. Please inform us of this issue.", null);
            // Set true only at the end of the inner query block. It is the only trigger for
            // replacing the preset error status with success at the end of the method, so every
            // rejecting branch and every caught exception leaves an error status in the response.
            bool success = false;
            // Never filled in this method; the empty dictionary is attached to the response only
            // in the success block at the end.
            Dictionary<string, string> configs = new Dictionary<string, string>();
            // Holds the sale key that the line query binds as its SaleID parameter. It is filled
            // from the mapped invoice key, the mapped sales order key or the back order's
            // SalesRecordID. If none of these is read, it stays empty and an empty string is
            // bound.
            string invoiceID = "";
            // Chooses the line table for the second query. "S" reads service sale lines joined to
            // jobs, and "I" reads item sale lines joined to items. Any other value, including the
            // empty default when the column is unmapped or null, attaches the header record with
            // no lines.
            string invoiceTypeId = "";
            bool dataQueried = false;

            //Account Invoice Record variables for app-specific querying
            List<ESDRecordCustomerAccountEnquiryInvoice> recordInvoices = null;
            // Declared here rather than inside the reader block so the line loop further down can
            // attach lines to the same object already held in recordInvoices.
            ESDRecordCustomerAccountEnquiryInvoice invoice = null;

            //Account Order Sale Record variables for app-specific querying
            List<ESDRecordCustomerAccountEnquiryOrderSale> recordOrderSales = null;
            // Shared between the header copy and the later line loop in the same way as the
            // invoice object.
            ESDRecordCustomerAccountEnquiryOrderSale orderSale = null;

            //Account BackOrder Record variables for app-specific querying
            List<ESDRecordCustomerAccountEnquiryBackOrder> recordBackOrders = null;
            // Filled only from the fixed back order query columns; the later line loop adds its
            // lines to this same instance.
            ESDRecordCustomerAccountEnquiryBackOrder backOrder = null;

            //Account Payment Record variables for app-specific querying
            List<ESDRecordCustomerAccountEnquiryPayment> recordPayments = null;
            // Filled from the fixed payment query; its lines come from a second query that joins
            // payment lines to sales.
            ESDRecordCustomerAccountEnquiryPayment payment = null;

            //Account Credit Record variables for app-specific querying
            List<ESDRecordCustomerAccountEnquiryCredit> recordCredits = null;
            // Credits never run a line query; a single line is built directly from the header row,
            // and the record is attached to the response immediately.
            ESDRecordCustomerAccountEnquiryCredit credit = null;

            //Our base date for the DateTime serial value integer conversions (using UTC timezone)
            DateTime baseDate = new DateTime(1970, 01, 01, 0, 0, 0, DateTimeKind.Utc);
            // Names which of the four ShipToAddressLine columns holds the delivery organisation
            // name. It is used by the back order branch and substituted into the mapped templates.
            // Convert.ToInt32 returns 0 for a null string and throws FormatException for
            // non-numeric text. This call sits outside every try block, so such an exception
            // leaves the method instead of being turned into an error response.
            int pOrderDeliveryAddressOrgNameLineNumber = Convert.ToInt32(properties.getAdaptorProperty("OrderDeliveryAddressOrgNameLineNumber"));

            // The item code that marks a line as free text in every line loop below. A null, empty
            // or whitespace value turns that conversion off.
            string recordCommentItemNumber = properties.getAdaptorProperty("RecordCommentItemNumber");

            //Check record type is valid for this system
            if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE ||
                recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_ORDER_SALE ||
                recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER ||
                recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT ||
                recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT)
            {
                // Holds the user account mapping first. It is then replaced by the invoice or
                // sales order export mapping when one of those types is requested. The credit,
                // back order and payment branches read only the alias taken from it.
                AdaptorDataMapping dataMapping = null;
                string[] aliasFields;
                // Column expression for the account ID. Its text is written verbatim into the
                // fixed SQL for credits, back orders and payments, with the account value itself
                // bound as a parameter.
                string strUserAccountMatchExportFieldAlias = "";

                //Get the user account mapping record so we insert the right account ID column into the query WHERE clause
                if (adaptorDataMappingList.TryGetValue("useraccount", out dataMapping)) //this gets changed to export for to one of the export types below if the export type is configured
                {
                    // Only the first alias configured for the account ID key is used. If the
                    // mapping or the key is missing, the alias stays empty and the configuration
                    // error branch further down is taken.
                    if (dataMapping.exportFieldMap.TryGetValue(SALES_ORDER_CUSTOMER_ID_FIELD_KEY_CUSTOMER_ACCOUNT_ID, out aliasFields))
                    {
                        strUserAccountMatchExportFieldAlias = aliasFields[0];
                    }
                }

                // Every record type is rejected here when no account column is configured. This
                // includes invoices and sales orders, even though their templates take the account
                // ID through a placeholder rather than this alias.
                if (!String.IsNullOrWhiteSpace(strUserAccountMatchExportFieldAlias))
                {
                    //Built the sql query and attempt to get the customer account enquiry record from the database
                    string strQuery = "";
                    // Stays empty unless a header row selects a line query. The second query runs
                    // only when this is non-empty, so credits, which never set it, skip that step.
                    string strLineQuery = "";
                    // OdbcCommand binds ? markers by position and ignores parameter names.
                    // Parameters must therefore be added in the same order as their markers appear
                    // in the SQL text.
                    List<OdbcParameter> queryParameters = new List<OdbcParameter>();
                    List<OdbcParameter> lineQueryParameters = new List<OdbcParameter>();

                    //INVOICE Record
                    if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE)
                    {
                        //Get the export field mapping for the account invoice record
                        if (adaptorDataMappingList.ContainsKey("exportcustomeraccountrecordinvoice"))
                        {
                            // Swaps in the invoice export mapping, which supplies every alias read
                            // from the row below. If this key is absent, strQuery stays empty and
                            // dataMapping keeps the user account mapping.
                            dataMapping = adaptorDataMappingList["exportcustomeraccountrecordinvoice"];
                            dataQueried = true;

                            // Narrows the template to one record by testing the mapped source
                            // column of keyInvoiceID for equality. The result is substituted at
                            // the template's {whereClause} placeholder.
                            string strWhere = " AND " + dataMapping.getDataMappingSourceField("keyInvoiceID") + " = ";
                            long longOut = 0;
                            // Numeric keys are written unquoted and any other key is quoted:
                            // "1042" gives "= 1042", while "INV-7" gives "= 'INV-7'".
                            // long.TryParse also accepts a leading minus sign and surrounding
                            // spaces, so " 12 " is inserted without quotes exactly as given.
                            if (long.TryParse(keyRecordID, out longOut))
                            {
                                strWhere += keyRecordID;
                            }
                            else
                            {
                                // Single quotes and backslashes are each doubled before the value
                                // is wrapped in quotes. For example, AB'C becomes 'AB''C'. The
                                // same escaping is applied to the account ID and record key
                                // placeholders in the template.
                                strWhere += "'" + keyRecordID.Replace("'", "''").Replace("\\", "\\\\") + "'";
                            }

                            //Build query results for Invoice record
                            strQuery = dataMapping.builtDataQuery
                                .Replace("{keyCustomerAccountID}", keyCustomerAccountID.Replace("'", "''").Replace("\\", "\\\\"))
                                .Replace("{recordType}", recordType)
                                .Replace("{keyRecordID}", keyRecordID.Replace("'", "''").Replace("\\", "\\\\"))
                                .Replace("{whereClause}", strWhere)
                                .Replace("{pageNumber}", "1")
                                .Replace("{numberOfRecords}", "1")
                                .Replace("{orderByClause}", "")
                                .Replace("{limitClause}", "")
                                .Replace("{orderDeliveryAddressOrgNameLineNumber}", pOrderDeliveryAddressOrgNameLineNumber.ToString());

                            // Records the final SQL after every placeholder is filled. Paging is
                            // fixed at page 1 with one record, and the ordering and limit
                            // placeholders are emptied because only a single row is wanted.
                            setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "SQL Query: " + strQuery);
                        }
                    }
                    //ORDER SALE Record
                    else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_ORDER_SALE)
                    {
                        //Get the export field mapping for the account order sale record
                        if (adaptorDataMappingList.ContainsKey("exportcustomeraccountrecordordersale"))
                        {
                            // Built like the invoice branch, with the same escaping and fixed
                            // paging. Here the equality test targets the mapped source column of
                            // keyOrderSaleID, and the aliases read below come from the sales order
                            // export mapping.
                            dataMapping = adaptorDataMappingList["exportcustomeraccountrecordordersale"];
                            dataQueried = true;

                            string strWhere = " AND " + dataMapping.getDataMappingSourceField("keyOrderSaleID") + " = ";
                            long longOut = 0;
                            // The same numeric test applies: "55" is compared unquoted, while
                            // "SO55" is compared as the quoted text 'SO55'.
                            if (long.TryParse(keyRecordID, out longOut))
                            {
                                strWhere += keyRecordID;
                            }
                            else
                            {
                                strWhere += "'" + keyRecordID.Replace("'", "''").Replace("\\", "\\\\") + "'";
                            }

                            //Build query results for Order Sale record
                            strQuery = dataMapping.builtDataQuery
                                .Replace("{keyCustomerAccountID}", keyCustomerAccountID.Replace("'", "''").Replace("\\", "\\\\"))
                                .Replace("{recordType}", recordType)
                                .Replace("{keyRecordID}", keyRecordID.Replace("'", "''").Replace("\\", "\\\\"))
                                .Replace("{whereClause}", strWhere)
                                .Replace("{pageNumber}", "1")
                                .Replace("{numberOfRecords}", "1")
                                .Replace("{orderByClause}", "")
                                .Replace("{limitClause}", "")
                                .Replace("{orderDeliveryAddressOrgNameLineNumber}", pOrderDeliveryAddressOrgNameLineNumber.ToString());

                            // If the sales order mapping key is absent, strQuery stays empty at
                            // this point, as in the invoice branch.
                            setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "SQL Query: " + strQuery);
                        }
                    }
                    //CREDIT OR BACKORDER Record
                    else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT || recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER)
                    {
                        //Build query results for Credit of Backorder record
                        strQuery = "SELECT " +
                                    "Sales.SaleID AS SalesRecordID, " +
                                    "InvoiceTypeID, " +
                                    "Customers.CardRecordID AS AccountCardRecordID, " +
                                    "InvoiceDate, " +
                                    "InvoiceNumber, " +
                                    "CustomerPONumber, " +
                                    "ShipToAddressLine1, " +
                                    "ShipToAddressLine2, " +
                                    "ShipToAddressLine3, " +
                                    "ShipToAddressLine4, " +
                                    "Street, " +
                                    "City, " +
                                    "State, " +
                                    "Country, " +
                                    "TotalLines, " +
                                    "TotalTax, " +
                                    "TaxExclusiveFreight, " +
                                    "TotalCredits, " +
                                    "Comment, " +
                                    "Terms.TermsOfPaymentID AS TermsID, " +
                                    "Terms.BalanceDueDays AS TermsDueDays, " +
                                    "Terms.BalanceDueDate AS TermsDueDate, " +
                                    "ShippingMethod, " +
                                    "ShippingMethods.ShippingMethodID AS FreightCarrierCode, " +
                                    "PromisedDate, " +
                                    "OutstandingBalance, " +
                                    "DECODE(Customers.IsIndividual,'N',Customers.Name,'') AS BillingOrgName " +
                            "FROM Sales, Customers " +
                            "LEFT JOIN Address ON (Address.CardRecordID=Customers.CardRecordID AND Address.Location=1) " +
                            "LEFT JOIN Terms ON (Sales.TermsID = Terms.TermsID) " +
                            "LEFT JOIN ShippingMethods ON(Sales.ShippingMethodID = ShippingMethods.ShippingMethodID) " +
                            "WHERE " +
                                    "Sales.CardRecordID = Customers.CardRecordID AND " +
                                    strUserAccountMatchExportFieldAlias + " = ? AND " +
                                    "InvoiceNumber = ?";
                        // The two values fill the two ? markers in order: first the account ID
                        // against the alias column, then keyRecordID against InvoiceNumber. The
                        // row is therefore found by invoice number, not by sale ID. The query
                        // joins the card's address at Location 1 for billing fields. DECODE
                        // returns the customer name only when IsIndividual is 'N' and returns an
                        // empty string otherwise.
                        queryParameters.Add(new OdbcParameter("AccountID", OdbcType.VarChar) { Value = keyCustomerAccountID });
                        queryParameters.Add(new OdbcParameter("InvoiceNumber", OdbcType.VarChar) { Value = keyRecordID });
                    }
                    //PAYMENT Record
                    else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT)
                    {
                        // TryParse's result is ignored. A non-numeric keyRecordID leaves
                        // paymentRecordID at 0, and the query then looks for payment ID 0.
                        long paymentRecordID = 0;
                        long.TryParse(keyRecordID, out paymentRecordID);

                        //Build query results for Payment record
                        strQuery = "SELECT " +
                                        "CustomerPaymentID, " +
                                        "CustomerPaymentNumber, " +
                                        "TransactionDate, " +
                                        "Memo, " +
                                        "TotalCustomerPayment, " +
                                        "Memo " +
                                    "FROM CustomerPayments, Customers " +
                                    "WHERE " +
                                        "CustomerPayments.CardRecordID = Customers.CardRecordID AND " +
                                        strUserAccountMatchExportFieldAlias + " = ? AND " +
                                        "CustomerPaymentID=" + paymentRecordID;
                        // Only the account ID is bound, because the payment ID is concatenated
                        // into the SQL as a number and leaves a single ? marker.
                        queryParameters.Add(new OdbcParameter("AccountID", OdbcType.VarChar) { Value = keyCustomerAccountID });
                    }

                    //Now try to connect to the database and run the query
                    try
                    {
                        // open a connection
                        string connectionString = "UID=;PWD=;DSN=" + properties.getAdaptorProperty("DataSourceName") + ";";

                        // This one connection serves both the header command and the optional line
                        // command. The data source name comes from the DataSourceName property,
                        // and the user and password are left blank.
                        OdbcConnection myConnection = new OdbcConnection(connectionString);
                        OdbcCommand cmd = new OdbcCommand(strQuery, myConnection);
                        // For invoices and sales orders this list is empty, because the template
                        // is already fully substituted and contains no markers.
                        cmd.Parameters.AddRange(queryParameters.ToArray());

                        // A failure here, or in creating the connection, skips the inner try. It
                        // is reported through the outer catch as a connection error, not as a
                        // processing error.
                        myConnection.Open();

                        //Try to query the record
                        try
                        {
                            // Any exception from here up to setting the success flag is caught
                            // below as a data processing error. This includes a cast of a null
                            // column to decimal or DateTime. Records already placed on the
                            // response stay there, but the status remains an error.
                            OdbcDataReader Rec = cmd.ExecuteReader();

                            // Only the first row is read, and any further matching rows are
                            // ignored. If nothing matches, no record object is created,
                            // invoiceTypeId stays empty, no line query is chosen, and the method
                            // still finishes as a success with no records.
                            if (Rec.Read())
                            {
                                //Invoice
                                if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE)
                                {
                                    //Create new invoice list object and invoice object
                                    recordInvoices = new List<ESDRecordCustomerAccountEnquiryInvoice>();
                                    // The list holds just this invoice. It becomes the response
                                    // array either after its lines are read or in the branch that
                                    // attaches records without lines.
                                    invoice = new ESDRecordCustomerAccountEnquiryInvoice();

                                    //Add the new invoice record to the request response
                                    recordInvoices.Add(invoice);

                                    //--- Read the selected export fields and output to ESD Document object ---
                                    //Only active if export field mappping has field and our data object reader has valid values

                                    if (dataMapping.exportFieldMap.ContainsKey(SALES_ORDER_CUSTOMER_ID_FIELD_KEY_CUSTOMER_ACCOUNT_ID) && !Rec[dataMapping.getDataMappingFieldAlias(SALES_ORDER_CUSTOMER_ID_FIELD_KEY_CUSTOMER_ACCOUNT_ID)].Equals(DBNull.Value)) { invoice.keyCustomerAccountID = Rec[dataMapping.getDataMappingFieldAlias(SALES_ORDER_CUSTOMER_ID_FIELD_KEY_CUSTOMER_ACCOUNT_ID)].ToString(); }
                                    // Every copy in this block needs two things: the field must be
                                    // mapped, and the row's value must not be DBNull. Otherwise
                                    // the field keeps its default value. Text fields go through
                                    // ToString without further conversion.
                                    if (dataMapping.exportFieldMap.ContainsKey("referenceNumber") && !Rec[dataMapping.getDataMappingFieldAlias("referenceNumber")].Equals(DBNull.Value)) { invoice.referenceNumber = Rec[dataMapping.getDataMappingFieldAlias("referenceNumber")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("invoiceID") && !Rec[dataMapping.getDataMappingFieldAlias("invoiceID")].Equals(DBNull.Value)) { invoice.invoiceID = Rec[dataMapping.getDataMappingFieldAlias("invoiceID")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("referenceType") && !Rec[dataMapping.getDataMappingFieldAlias("referenceType")].Equals(DBNull.Value)) { invoice.referenceType = Rec[dataMapping.getDataMappingFieldAlias("referenceType")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("keyInvoiceID") && !Rec[dataMapping.getDataMappingFieldAlias("keyInvoiceID")].Equals(DBNull.Value))
                                    {
                                        invoice.keyInvoiceID = Rec[dataMapping.getDataMappingFieldAlias("keyInvoiceID")].ToString();
                                        // Also kept as the SaleID for the line query. If
                                        // keyInvoiceID is unmapped or null, invoiceID stays empty,
                                        // and an empty string is bound as the SaleID.
                                        invoiceID = invoice.keyInvoiceID;
                                    }

                                    if (dataMapping.exportFieldMap.ContainsKey("referenceKeyID") && !Rec[dataMapping.getDataMappingFieldAlias("referenceKeyID")].Equals(DBNull.Value)) { invoice.referenceKeyID = Rec[dataMapping.getDataMappingFieldAlias("referenceKeyID")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("customerAccountCode") && !Rec[dataMapping.getDataMappingFieldAlias("customerAccountCode")].Equals(DBNull.Value)) { invoice.customerAccountCode = Rec[dataMapping.getDataMappingFieldAlias("customerAccountCode")].ToString(); }
                                    // A DateTime value becomes milliseconds since the 1970 base.
                                    // Subtraction uses raw ticks and ignores DateTimeKind, so the
                                    // stored time is treated as if it were UTC. For example,
                                    // 1970-01-02 00:00 gives 86400000. A value of any other type
                                    // goes through Convert.ToInt64 with no scaling.
                                    if (dataMapping.exportFieldMap.ContainsKey("invoiceDate") && !Rec[dataMapping.getDataMappingFieldAlias("invoiceDate")].Equals(DBNull.Value))
                                    {
                                        if (Rec[dataMapping.getDataMappingFieldAlias("invoiceDate")] is DateTime)
                                        {
                                            TimeSpan ts = Convert.ToDateTime(Rec[dataMapping.getDataMappingFieldAlias("invoiceDate")]) - baseDate;
                                            invoice.invoiceDate = (long)ts.TotalMilliseconds;
                                        }
                                        else
                                        {
                                            // Convert.ToInt64 throws for text that is not a
                                            // number. That exception ends the whole request with a
                                            // processing error.
                                            invoice.invoiceDate = Convert.ToInt64(Rec[dataMapping.getDataMappingFieldAlias("invoiceDate")]);
                                        }
                                    }
                                    if (dataMapping.exportFieldMap.ContainsKey("invoiceNumber") && !Rec[dataMapping.getDataMappingFieldAlias("invoiceNumber")].Equals(DBNull.Value)) { invoice.invoiceNumber = Rec[dataMapping.getDataMappingFieldAlias("invoiceNumber")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingAddress1") && !Rec[dataMapping.getDataMappingFieldAlias("billingAddress1")].Equals(DBNull.Value)) { invoice.billingAddress1 = Rec[dataMapping.getDataMappingFieldAlias("billingAddress1")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingAddress2") && !Rec[dataMapping.getDataMappingFieldAlias("billingAddress2")].Equals(DBNull.Value)) { invoice.billingAddress2 = Rec[dataMapping.getDataMappingFieldAlias("billingAddress2")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingAddress3") && !Rec[dataMapping.getDataMappingFieldAlias("billingAddress3")].Equals(DBNull.Value)) { invoice.billingAddress3 = Rec[dataMapping.getDataMappingFieldAlias("billingAddress3")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingCountry") && !Rec[dataMapping.getDataMappingFieldAlias("billingCountry")].Equals(DBNull.Value)) { invoice.billingCountry = Rec[dataMapping.getDataMappingFieldAlias("billingCountry")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingStateProvince") && !Rec[dataMapping.getDataMappingFieldAlias("billingStateProvince")].Equals(DBNull.Value)) { invoice.billingStateProvince = Rec[dataMapping.getDataMappingFieldAlias("billingStateProvince")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("comment") && !Rec[dataMapping.getDataMappingFieldAlias("comment")].Equals(DBNull.Value)) { invoice.comment = Rec[dataMapping.getDataMappingFieldAlias("comment")].ToString(); }
                                    // Uses the same millisecond conversion as the invoice date.
                                    // The record's creation date is taken only from this mapped
                                    // column.
                                    if (dataMapping.exportFieldMap.ContainsKey("creationDate") && !Rec[dataMapping.getDataMappingFieldAlias("creationDate")].Equals(DBNull.Value))
                                    {
                                        if (Rec[dataMapping.getDataMappingFieldAlias("creationDate")] is DateTime)
                                        {
                                            TimeSpan ts = Convert.ToDateTime(Rec[dataMapping.getDataMappingFieldAlias("creationDate")]) - baseDate;
                                            invoice.creationDate = (long)ts.TotalMilliseconds;
                                        }
                                        else
                                        {
                                            invoice.creationDate = Convert.ToInt64(Rec[dataMapping.getDataMappingFieldAlias("creationDate")]);
                                        }
                                    }
                                    // When currencyCode is unmapped or null, the company currency
                                    // from the CompanyCurrencyISOCode property is used. The field
                                    // is therefore assigned in both cases.
                                    if (dataMapping.exportFieldMap.ContainsKey("currencyCode") && !Rec[dataMapping.getDataMappingFieldAlias("currencyCode")].Equals(DBNull.Value)) { invoice.currencyCode = Rec[dataMapping.getDataMappingFieldAlias("currencyCode")].ToString(); }
                                    else { invoice.currencyCode = properties.getAdaptorProperty("CompanyCurrencyISOCode"); }
                                    if (dataMapping.exportFieldMap.ContainsKey("customerReference") && !Rec[dataMapping.getDataMappingFieldAlias("customerReference")].Equals(DBNull.Value)) { invoice.customerReference = Rec[dataMapping.getDataMappingFieldAlias("customerReference")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryAddress1") && !Rec[dataMapping.getDataMappingFieldAlias("deliveryAddress1")].Equals(DBNull.Value)) { invoice.deliveryAddress1 = Rec[dataMapping.getDataMappingFieldAlias("deliveryAddress1")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryAddress2") && !Rec[dataMapping.getDataMappingFieldAlias("deliveryAddress2")].Equals(DBNull.Value)) { invoice.deliveryAddress2 = Rec[dataMapping.getDataMappingFieldAlias("deliveryAddress2")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryAddress3") && !Rec[dataMapping.getDataMappingFieldAlias("deliveryAddress3")].Equals(DBNull.Value)) { invoice.deliveryAddress3 = Rec[dataMapping.getDataMappingFieldAlias("deliveryAddress3")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryCountry") && !Rec[dataMapping.getDataMappingFieldAlias("deliveryCountry")].Equals(DBNull.Value)) { invoice.deliveryCountry = Rec[dataMapping.getDataMappingFieldAlias("deliveryCountry")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryStateProvince") && !Rec[dataMapping.getDataMappingFieldAlias("deliveryStateProvince")].Equals(DBNull.Value)) { invoice.deliveryStateProvince = Rec[dataMapping.getDataMappingFieldAlias("deliveryStateProvince")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryContact") && !Rec[dataMapping.getDataMappingFieldAlias("deliveryContact")].Equals(DBNull.Value)) { invoice.deliveryContact = Rec[dataMapping.getDataMappingFieldAlias("deliveryContact")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryOrgName") && !Rec[dataMapping.getDataMappingFieldAlias("deliveryOrgName")].Equals(DBNull.Value)) { invoice.deliveryOrgName = Rec[dataMapping.getDataMappingFieldAlias("deliveryOrgName")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryCountryCodeISO2") && !Rec[dataMapping.getDataMappingFieldAlias("deliveryCountryCodeISO2")].Equals(DBNull.Value)) { invoice.deliveryCountryCodeISO2 = Rec[dataMapping.getDataMappingFieldAlias("deliveryCountryCodeISO2")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryCountryCodeISO3") && !Rec[dataMapping.getDataMappingFieldAlias("deliveryCountryCodeISO3")].Equals(DBNull.Value)) { invoice.deliveryCountryCodeISO3 = Rec[dataMapping.getDataMappingFieldAlias("deliveryCountryCodeISO3")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryPostcode") && !Rec[dataMapping.getDataMappingFieldAlias("deliveryPostcode")].Equals(DBNull.Value)) { invoice.deliveryPostcode = Rec[dataMapping.getDataMappingFieldAlias("deliveryPostcode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingContact") && !Rec[dataMapping.getDataMappingFieldAlias("billingContact")].Equals(DBNull.Value)) { invoice.billingContact = Rec[dataMapping.getDataMappingFieldAlias("billingContact")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingOrgName") && !Rec[dataMapping.getDataMappingFieldAlias("billingOrgName")].Equals(DBNull.Value)) { invoice.billingOrgName = Rec[dataMapping.getDataMappingFieldAlias("billingOrgName")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingCountryCodeISO2") && !Rec[dataMapping.getDataMappingFieldAlias("billingCountryCodeISO2")].Equals(DBNull.Value)) { invoice.billingCountryCodeISO2 = Rec[dataMapping.getDataMappingFieldAlias("billingCountryCodeISO2")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingCountryCodeISO3") && !Rec[dataMapping.getDataMappingFieldAlias("billingCountryCodeISO3")].Equals(DBNull.Value)) { invoice.billingCountryCodeISO3 = Rec[dataMapping.getDataMappingFieldAlias("billingCountryCodeISO3")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingPostcode") && !Rec[dataMapping.getDataMappingFieldAlias("billingPostcode")].Equals(DBNull.Value)) { invoice.billingPostcode = Rec[dataMapping.getDataMappingFieldAlias("billingPostcode")].ToString(); }

                                    // Expected and delivered dates use the same DateTime-or-number
                                    // rule as the invoice date.
                                    if (dataMapping.exportFieldMap.ContainsKey("expectedDeliveryDate") && !Rec[dataMapping.getDataMappingFieldAlias("expectedDeliveryDate")].Equals(DBNull.Value))
                                    {
                                        if (Rec[dataMapping.getDataMappingFieldAlias("expectedDeliveryDate")] is DateTime)
                                        {
                                            TimeSpan ts = Convert.ToDateTime(Rec[dataMapping.getDataMappingFieldAlias("expectedDeliveryDate")]) - baseDate;
                                            invoice.expectedDeliveryDate = (long)ts.TotalMilliseconds;
                                        }
                                        else
                                        {
                                            invoice.expectedDeliveryDate = Convert.ToInt64(Rec[dataMapping.getDataMappingFieldAlias("expectedDeliveryDate")]);
                                        }
                                    }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveredDate") && !Rec[dataMapping.getDataMappingFieldAlias("deliveredDate")].Equals(DBNull.Value))
                                    {
                                        if (Rec[dataMapping.getDataMappingFieldAlias("deliveredDate")] is DateTime)
                                        {
                                            TimeSpan ts = Convert.ToDateTime(Rec[dataMapping.getDataMappingFieldAlias("deliveredDate")]) - baseDate;
                                            invoice.deliveredDate = (long)ts.TotalMilliseconds;
                                        }
                                        else
                                        {
                                            invoice.deliveredDate = Convert.ToInt64(Rec[dataMapping.getDataMappingFieldAlias("deliveredDate")]);
                                        }
                                    }
                                    if (dataMapping.exportFieldMap.ContainsKey("freightCarrierCode") && !Rec[dataMapping.getDataMappingFieldAlias("freightCarrierCode")].Equals(DBNull.Value)) { invoice.freightCarrierCode = Rec[dataMapping.getDataMappingFieldAlias("freightCarrierCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("freightCarrierName") && !Rec[dataMapping.getDataMappingFieldAlias("freightCarrierName")].Equals(DBNull.Value)) { invoice.freightCarrierName = Rec[dataMapping.getDataMappingFieldAlias("freightCarrierName")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("freightSystemRefCode") && !Rec[dataMapping.getDataMappingFieldAlias("freightSystemRefCode")].Equals(DBNull.Value)) { invoice.freightSystemRefCode = Rec[dataMapping.getDataMappingFieldAlias("freightSystemRefCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("freightCarrierConsignCode") && !Rec[dataMapping.getDataMappingFieldAlias("freightCarrierConsignCode")].Equals(DBNull.Value)) { invoice.freightCarrierConsignCode = Rec[dataMapping.getDataMappingFieldAlias("freightCarrierConsignCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("freightCarrierTrackingCode") && !Rec[dataMapping.getDataMappingFieldAlias("freightCarrierTrackingCode")].Equals(DBNull.Value)) { invoice.freightCarrierTrackingCode = Rec[dataMapping.getDataMappingFieldAlias("freightCarrierTrackingCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("freightCarrierServiceCode") && !Rec[dataMapping.getDataMappingFieldAlias("freightCarrierServiceCode")].Equals(DBNull.Value)) { invoice.freightCarrierServiceCode = Rec[dataMapping.getDataMappingFieldAlias("freightCarrierServiceCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("freightCarrierAccountCode") && !Rec[dataMapping.getDataMappingFieldAlias("freightCarrierAccountCode")].Equals(DBNull.Value)) { invoice.freightCarrierAccountCode = Rec[dataMapping.getDataMappingFieldAlias("freightCarrierAccountCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("description") && !Rec[dataMapping.getDataMappingFieldAlias("description")].Equals(DBNull.Value)) { invoice.description = Rec[dataMapping.getDataMappingFieldAlias("description")].ToString(); }
                                    // A dueDate copied here can be overwritten further down by the
                                    // terms calculation, when termsID is mapped and that
                                    // calculation returns a real date.
                                    if (dataMapping.exportFieldMap.ContainsKey("dueDate") && !Rec[dataMapping.getDataMappingFieldAlias("dueDate")].Equals(DBNull.Value))
                                    {
                                        if (Rec[dataMapping.getDataMappingFieldAlias("dueDate")] is DateTime)
                                        {
                                            TimeSpan ts = Convert.ToDateTime(Rec[dataMapping.getDataMappingFieldAlias("dueDate")]) - baseDate;
                                            invoice.dueDate = (long)ts.TotalMilliseconds;
                                        }
                                        else
                                        {
                                            invoice.dueDate = Convert.ToInt64(Rec[dataMapping.getDataMappingFieldAlias("dueDate")]);
                                        }
                                    }
                                    if (dataMapping.exportFieldMap.ContainsKey("language") && !Rec[dataMapping.getDataMappingFieldAlias("language")].Equals(DBNull.Value)) { invoice.language = Rec[dataMapping.getDataMappingFieldAlias("language")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("locationCode") && !Rec[dataMapping.getDataMappingFieldAlias("locationCode")].Equals(DBNull.Value)) { invoice.locationCode = Rec[dataMapping.getDataMappingFieldAlias("locationCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("keyLocationID") && !Rec[dataMapping.getDataMappingFieldAlias("keyLocationID")].Equals(DBNull.Value)) { invoice.keyLocationID = Rec[dataMapping.getDataMappingFieldAlias("keyLocationID")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("locationLabel") && !Rec[dataMapping.getDataMappingFieldAlias("locationLabel")].Equals(DBNull.Value)) { invoice.locationLabel = Rec[dataMapping.getDataMappingFieldAlias("locationLabel")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("locationType") && !Rec[dataMapping.getDataMappingFieldAlias("locationType")].Equals(DBNull.Value)) { invoice.locationType = Rec[dataMapping.getDataMappingFieldAlias("locationType")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("salesRepCode") && !Rec[dataMapping.getDataMappingFieldAlias("salesRepCode")].Equals(DBNull.Value)) { invoice.salesRepCode = Rec[dataMapping.getDataMappingFieldAlias("salesRepCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("salesRepName") && !Rec[dataMapping.getDataMappingFieldAlias("salesRepName")].Equals(DBNull.Value)) { invoice.salesRepName = Rec[dataMapping.getDataMappingFieldAlias("salesRepName")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("taxNumber") && !Rec[dataMapping.getDataMappingFieldAlias("taxNumber")].Equals(DBNull.Value)) { invoice.taxNumber = Rec[dataMapping.getDataMappingFieldAlias("taxNumber")].ToString(); }
                                    // Numeric fields go through Convert.ToDecimal. Text that is
                                    // not a number throws and ends the request with a processing
                                    // error, rather than leaving just this field empty.
                                    if (dataMapping.exportFieldMap.ContainsKey("taxRate") && !Rec[dataMapping.getDataMappingFieldAlias("taxRate")].Equals(DBNull.Value)) { invoice.taxRate = Convert.ToDecimal(Rec[dataMapping.getDataMappingFieldAlias("taxRate")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalDiscountsExTax") && !Rec[dataMapping.getDataMappingFieldAlias("totalDiscountsExTax")].Equals(DBNull.Value)) { invoice.totalDiscountsExTax = Convert.ToDecimal(Rec[dataMapping.getDataMappingFieldAlias("totalDiscountsExTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalDiscountsIncTax") && !Rec[dataMapping.getDataMappingFieldAlias("totalDiscountsIncTax")].Equals(DBNull.Value)) { invoice.totalDiscountsIncTax = Convert.ToDecimal(Rec[dataMapping.getDataMappingFieldAlias("totalDiscountsIncTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalExTax") && !Rec[dataMapping.getDataMappingFieldAlias("totalExTax")].Equals(DBNull.Value)) { invoice.totalExTax = Convert.ToDecimal(Rec[dataMapping.getDataMappingFieldAlias("totalExTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalExtraChargesExTax") && !Rec[dataMapping.getDataMappingFieldAlias("totalExtraChargesExTax")].Equals(DBNull.Value)) { invoice.totalExtraChargesExTax = Convert.ToDecimal(Rec[dataMapping.getDataMappingFieldAlias("totalExtraChargesExTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalExtraChargesIncTax") && !Rec[dataMapping.getDataMappingFieldAlias("totalExtraChargesIncTax")].Equals(DBNull.Value)) { invoice.totalExtraChargesIncTax = Convert.ToDecimal(Rec[dataMapping.getDataMappingFieldAlias("totalExtraChargesIncTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalFreightExTax") && !Rec[dataMapping.getDataMappingFieldAlias("totalFreightExTax")].Equals(DBNull.Value)) { invoice.totalFreightExTax = Convert.ToDecimal(Rec[dataMapping.getDataMappingFieldAlias("totalFreightExTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalFreightIncTax") && !Rec[dataMapping.getDataMappingFieldAlias("totalFreightIncTax")].Equals(DBNull.Value)) { invoice.totalFreightIncTax = Convert.ToDecimal(Rec[dataMapping.getDataMappingFieldAlias("totalFreightIncTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalIncTax") && !Rec[dataMapping.getDataMappingFieldAlias("totalIncTax")].Equals(DBNull.Value)) { invoice.totalIncTax = Convert.ToDecimal(Rec[dataMapping.getDataMappingFieldAlias("totalIncTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalLeviesExTax") && !Rec[dataMapping.getDataMappingFieldAlias("totalLeviesExTax")].Equals(DBNull.Value)) { invoice.totalLeviesExTax = Convert.ToDecimal(Rec[dataMapping.getDataMappingFieldAlias("totalLeviesExTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalLeviesIncTax") && !Rec[dataMapping.getDataMappingFieldAlias("totalLeviesIncTax")].Equals(DBNull.Value)) { invoice.totalLeviesIncTax = Convert.ToDecimal(Rec[dataMapping.getDataMappingFieldAlias("totalLeviesIncTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalPaid") && !Rec[dataMapping.getDataMappingFieldAlias("totalPaid")].Equals(DBNull.Value)) { invoice.totalPaid = Convert.ToDecimal(Rec[dataMapping.getDataMappingFieldAlias("totalPaid")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalQuantity") && !Rec[dataMapping.getDataMappingFieldAlias("totalQuantity")].Equals(DBNull.Value)) { invoice.totalQuantity = Convert.ToDecimal(Rec[dataMapping.getDataMappingFieldAlias("totalQuantity")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalTax") && !Rec[dataMapping.getDataMappingFieldAlias("totalTax")].Equals(DBNull.Value)) { invoice.totalTax = Convert.ToDecimal(Rec[dataMapping.getDataMappingFieldAlias("totalTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("balance") && !Rec[dataMapping.getDataMappingFieldAlias("balance")].Equals(DBNull.Value)) { invoice.balance = Convert.ToDecimal(Rec[dataMapping.getDataMappingFieldAlias("balance")]); }

                                    // Not stored on the invoice. It only selects the line table
                                    // once the reader is closed.
                                    if (dataMapping.exportFieldMap.ContainsKey("invoiceTypeID") && !Rec[dataMapping.getDataMappingFieldAlias("invoiceTypeID")].Equals(DBNull.Value)) { invoiceTypeId = Rec[dataMapping.getDataMappingFieldAlias("invoiceTypeID")].ToString(); }

                                    //If the source query from sales has a Terms column then we check the terms table for the Due Date
                                    if (dataMapping.exportFieldMap.ContainsKey("termsID") && !Rec[dataMapping.getDataMappingFieldAlias("termsID")].Equals(DBNull.Value))
                                    {   
                                        // Empty strings are passed to the terms helper when the
                                        // day count or the fixed due date column is null.
                                        string termDueDays = "";
                                        string termDueDate = "";

                                        if (!Rec[dataMapping.getDataMappingFieldAlias("termsDueDays")].Equals(DBNull.Value))
                                        {
                                            termDueDays = Rec[dataMapping.getDataMappingFieldAlias("termsDueDays")].ToString();
                                        }

                                        if (!Rec[dataMapping.getDataMappingFieldAlias("termsDueDate")].Equals(DBNull.Value))
                                        {
                                            termDueDate = Rec[dataMapping.getDataMappingFieldAlias("termsDueDate")].ToString();
                                        }

                                        try
                                        {
                                            // The helper receives the terms ID, both terms values
                                            // as text, and the invoice date as a DateTime.
                                            // Convert.ToDateTime throws if invoiceDate holds a
                                            // number or DBNull. That exception is caught below,
                                            // and any mapped dueDate keeps its value.
                                            DateTime dueDate = getAccountRecordTermsDueDate(
                                                Rec[dataMapping.getDataMappingFieldAlias("termsID")].ToString(),
                                                termDueDays,
                                                termDueDate,
                                                Convert.ToDateTime(Rec[dataMapping.getDataMappingFieldAlias("invoiceDate")]));

                                            // DateTime.MinValue is treated as no result. Only a
                                            // later date overrides dueDate, converted to
                                            // milliseconds with the same base as the other dates.
                                            if (dueDate > DateTime.MinValue)
                                            {
                                                TimeSpan ts = dueDate - baseDate;
                                                invoice.dueDate = (long)ts.TotalMilliseconds;
                                            }
                                        }
                                        catch (Exception exc)
                                        {
                                            // The error is logged and the row copy continues, so a
                                            // failed due date calculation does not fail the
                                            // request.
                                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error occurred whilst trying to calculate the due date of a customer account invoice.", "Technical details: " + exc.Message, MessageLogEvent.ERROR);
                                        }
                                    }
                                }

                                //Order Sale
                                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_ORDER_SALE)
                                {
                                    //Create new order sale list object and order sale object
                                    recordOrderSales = new List<ESDRecordCustomerAccountEnquiryOrderSale>();
                                    // Like the invoice branch, this single order is attached to
                                    // the response only after its lines are read or in the branch
                                    // for records without lines.
                                    orderSale = new ESDRecordCustomerAccountEnquiryOrderSale();

                                    //Add the new order sale record to the request response
                                    recordOrderSales.Add(orderSale);

                                    //--- Read the selected export fields and output to ESD Document object ---
                                    //Only active if export field mappping has field and our data object reader has valid values
                                    if (dataMapping.exportFieldMap.ContainsKey(SALES_ORDER_CUSTOMER_ID_FIELD_KEY_CUSTOMER_ACCOUNT_ID) && !Rec[dataMapping.getDataMappingFieldAlias(SALES_ORDER_CUSTOMER_ID_FIELD_KEY_CUSTOMER_ACCOUNT_ID)].Equals(DBNull.Value)) { orderSale.keyCustomerAccountID = Rec[dataMapping.getDataMappingFieldAlias(SALES_ORDER_CUSTOMER_ID_FIELD_KEY_CUSTOMER_ACCOUNT_ID)].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("referenceNumber") && !Rec[dataMapping.getDataMappingFieldAlias("referenceNumber")].Equals(DBNull.Value)) { orderSale.referenceNumber = Rec[dataMapping.getDataMappingFieldAlias("referenceNumber")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("orderID") && !Rec[dataMapping.getDataMappingFieldAlias("orderID")].Equals(DBNull.Value)) { orderSale.orderID = Rec[dataMapping.getDataMappingFieldAlias("orderID")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("referenceType") && !Rec[dataMapping.getDataMappingFieldAlias("referenceType")].Equals(DBNull.Value)) { orderSale.referenceType = Rec[dataMapping.getDataMappingFieldAlias("referenceType")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("keyOrderSaleID") && !Rec[dataMapping.getDataMappingFieldAlias("keyOrderSaleID")].Equals(DBNull.Value))
                                    {
                                        orderSale.keyOrderSaleID = Rec[dataMapping.getDataMappingFieldAlias("keyOrderSaleID")].ToString();
                                        // The order key goes into invoiceID because both line
                                        // queries bind that variable as their SaleID.
                                        invoiceID = orderSale.keyOrderSaleID;
                                    }

                                    if (dataMapping.exportFieldMap.ContainsKey("referenceKeyID") && !Rec[dataMapping.getDataMappingFieldAlias("referenceKeyID")].Equals(DBNull.Value)) { orderSale.referenceKeyID = Rec[dataMapping.getDataMappingFieldAlias("referenceKeyID")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("customerAccountCode") && !Rec[dataMapping.getDataMappingFieldAlias("customerAccountCode")].Equals(DBNull.Value)) { orderSale.customerAccountCode = Rec[dataMapping.getDataMappingFieldAlias("customerAccountCode")].ToString(); }
                                    // orderDate follows the same DateTime-or-number rule as the
                                    // invoice date. It is also the date passed to the terms
                                    // calculation below.
                                    if (dataMapping.exportFieldMap.ContainsKey("orderDate") && !Rec[dataMapping.getDataMappingFieldAlias("orderDate")].Equals(DBNull.Value))
                                    {
                                        if (Rec[dataMapping.getDataMappingFieldAlias("orderDate")] is DateTime)
                                        {
                                            TimeSpan ts = Convert.ToDateTime(Rec[dataMapping.getDataMappingFieldAlias("orderDate")]) - baseDate;
                                            orderSale.orderDate = (long)ts.TotalMilliseconds;
                                        }
                                        else
                                        {
                                            orderSale.orderDate = Convert.ToInt64(Rec[dataMapping.getDataMappingFieldAlias("orderDate")]);
                                        }
                                    }
                                    if (dataMapping.exportFieldMap.ContainsKey("orderNumber") && !Rec[dataMapping.getDataMappingFieldAlias("orderNumber")].Equals(DBNull.Value)) { orderSale.orderNumber = Rec[dataMapping.getDataMappingFieldAlias("orderNumber")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingAddress1") && !Rec[dataMapping.getDataMappingFieldAlias("billingAddress1")].Equals(DBNull.Value)) { orderSale.billingAddress1 = Rec[dataMapping.getDataMappingFieldAlias("billingAddress1")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingAddress2") && !Rec[dataMapping.getDataMappingFieldAlias("billingAddress2")].Equals(DBNull.Value)) { orderSale.billingAddress2 = Rec[dataMapping.getDataMappingFieldAlias("billingAddress2")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingAddress3") && !Rec[dataMapping.getDataMappingFieldAlias("billingAddress3")].Equals(DBNull.Value)) { orderSale.billingAddress3 = Rec[dataMapping.getDataMappingFieldAlias("billingAddress3")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingCountry") && !Rec[dataMapping.getDataMappingFieldAlias("billingCountry")].Equals(DBNull.Value)) { orderSale.billingCountry = Rec[dataMapping.getDataMappingFieldAlias("billingCountry")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingStateProvince") && !Rec[dataMapping.getDataMappingFieldAlias("billingStateProvince")].Equals(DBNull.Value)) { orderSale.billingStateProvince = Rec[dataMapping.getDataMappingFieldAlias("billingStateProvince")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("comment") && !Rec[dataMapping.getDataMappingFieldAlias("comment")].Equals(DBNull.Value)) { orderSale.comment = Rec[dataMapping.getDataMappingFieldAlias("comment")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("creationDate") && !Rec[dataMapping.getDataMappingFieldAlias("creationDate")].Equals(DBNull.Value))
                                    {
                                        if (Rec[dataMapping.getDataMappingFieldAlias("creationDate")] is DateTime)
                                        {
                                            TimeSpan ts = Convert.ToDateTime(Rec[dataMapping.getDataMappingFieldAlias("creationDate")]) - baseDate;
                                            orderSale.creationDate = (long)ts.TotalMilliseconds;
                                        }
                                        else
                                        {
                                            orderSale.creationDate = Convert.ToInt64(Rec[dataMapping.getDataMappingFieldAlias("creationDate")]);
                                        }
                                    }
                                    // Falls back to the company currency property in the same way
                                    // as the invoice branch.
                                    if (dataMapping.exportFieldMap.ContainsKey("currencyCode") && !Rec[dataMapping.getDataMappingFieldAlias("currencyCode")].Equals(DBNull.Value)) { orderSale.currencyCode = Rec[dataMapping.getDataMappingFieldAlias("currencyCode")].ToString(); }
                                    else { orderSale.currencyCode = properties.getAdaptorProperty("CompanyCurrencyISOCode"); }
                                    if (dataMapping.exportFieldMap.ContainsKey("customerReference") && !Rec[dataMapping.getDataMappingFieldAlias("customerReference")].Equals(DBNull.Value)) { orderSale.customerReference = Rec[dataMapping.getDataMappingFieldAlias("customerReference")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryAddress1") && !Rec[dataMapping.getDataMappingFieldAlias("deliveryAddress1")].Equals(DBNull.Value)) { orderSale.deliveryAddress1 = Rec[dataMapping.getDataMappingFieldAlias("deliveryAddress1")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryAddress2") && !Rec[dataMapping.getDataMappingFieldAlias("deliveryAddress2")].Equals(DBNull.Value)) { orderSale.deliveryAddress2 = Rec[dataMapping.getDataMappingFieldAlias("deliveryAddress2")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryAddress3") && !Rec[dataMapping.getDataMappingFieldAlias("deliveryAddress3")].Equals(DBNull.Value)) { orderSale.deliveryAddress3 = Rec[dataMapping.getDataMappingFieldAlias("deliveryAddress3")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryCountry") && !Rec[dataMapping.getDataMappingFieldAlias("deliveryCountry")].Equals(DBNull.Value)) { orderSale.deliveryCountry = Rec[dataMapping.getDataMappingFieldAlias("deliveryCountry")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryStateProvince") && !Rec[dataMapping.getDataMappingFieldAlias("deliveryStateProvince")].Equals(DBNull.Value)) { orderSale.deliveryStateProvince = Rec[dataMapping.getDataMappingFieldAlias("deliveryStateProvince")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryContact") && !Rec[dataMapping.getDataMappingFieldAlias("deliveryContact")].Equals(DBNull.Value)) { orderSale.deliveryContact = Rec[dataMapping.getDataMappingFieldAlias("deliveryContact")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryOrgName") && !Rec[dataMapping.getDataMappingFieldAlias("deliveryOrgName")].Equals(DBNull.Value)) { orderSale.deliveryOrgName = Rec[dataMapping.getDataMappingFieldAlias("deliveryOrgName")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryCountryCodeISO2") && !Rec[dataMapping.getDataMappingFieldAlias("deliveryCountryCodeISO2")].Equals(DBNull.Value)) { orderSale.deliveryCountryCodeISO2 = Rec[dataMapping.getDataMappingFieldAlias("deliveryCountryCodeISO2")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryCountryCodeISO3") && !Rec[dataMapping.getDataMappingFieldAlias("deliveryCountryCodeISO3")].Equals(DBNull.Value)) { orderSale.deliveryCountryCodeISO3 = Rec[dataMapping.getDataMappingFieldAlias("deliveryCountryCodeISO3")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryPostcode") && !Rec[dataMapping.getDataMappingFieldAlias("deliveryPostcode")].Equals(DBNull.Value)) { orderSale.deliveryPostcode = Rec[dataMapping.getDataMappingFieldAlias("deliveryPostcode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingContact") && !Rec[dataMapping.getDataMappingFieldAlias("billingContact")].Equals(DBNull.Value)) { orderSale.billingContact = Rec[dataMapping.getDataMappingFieldAlias("billingContact")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingOrgName") && !Rec[dataMapping.getDataMappingFieldAlias("billingOrgName")].Equals(DBNull.Value)) { orderSale.billingOrgName = Rec[dataMapping.getDataMappingFieldAlias("billingOrgName")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingCountryCodeISO2") && !Rec[dataMapping.getDataMappingFieldAlias("billingCountryCodeISO2")].Equals(DBNull.Value)) { orderSale.billingCountryCodeISO2 = Rec[dataMapping.getDataMappingFieldAlias("billingCountryCodeISO2")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingCountryCodeISO3") && !Rec[dataMapping.getDataMappingFieldAlias("billingCountryCodeISO3")].Equals(DBNull.Value)) { orderSale.billingCountryCodeISO3 = Rec[dataMapping.getDataMappingFieldAlias("billingCountryCodeISO3")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("billingPostcode") && !Rec[dataMapping.getDataMappingFieldAlias("billingPostcode")].Equals(DBNull.Value)) { orderSale.billingPostcode = Rec[dataMapping.getDataMappingFieldAlias("billingPostcode")].ToString(); }

                                    if (dataMapping.exportFieldMap.ContainsKey("expectedDeliveryDate") && !Rec[dataMapping.getDataMappingFieldAlias("expectedDeliveryDate")].Equals(DBNull.Value))
                                    {
                                        if (Rec[dataMapping.getDataMappingFieldAlias("expectedDeliveryDate")] is DateTime)
                                        {
                                            TimeSpan ts = Convert.ToDateTime(Rec[dataMapping.getDataMappingFieldAlias("expectedDeliveryDate")]) - baseDate;
                                            orderSale.expectedDeliveryDate = (long)ts.TotalMilliseconds;
                                        }
                                        else
                                        {
                                            orderSale.expectedDeliveryDate = Convert.ToInt64(Rec[dataMapping.getDataMappingFieldAlias("expectedDeliveryDate")]);
                                        }
                                    }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveredDate") && !Rec[dataMapping.getDataMappingFieldAlias("deliveredDate")].Equals(DBNull.Value))
                                    {
                                        if (Rec[dataMapping.getDataMappingFieldAlias("deliveredDate")] is DateTime)
                                        {
                                            TimeSpan ts = Convert.ToDateTime(Rec[dataMapping.getDataMappingFieldAlias("deliveredDate")]) - baseDate;
                                            orderSale.deliveredDate = (long)ts.TotalMilliseconds;
                                        }
                                        else
                                        {
                                            orderSale.deliveredDate = Convert.ToInt64(Rec[dataMapping.getDataMappingFieldAlias("deliveredDate")]);
                                        }
                                    }
                                    if (dataMapping.exportFieldMap.ContainsKey("freightCarrierCode") && !Rec[dataMapping.getDataMappingFieldAlias("freightCarrierCode")].Equals(DBNull.Value)) { orderSale.freightCarrierCode = Rec[dataMapping.getDataMappingFieldAlias("freightCarrierCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("freightCarrierName") && !Rec[dataMapping.getDataMappingFieldAlias("freightCarrierName")].Equals(DBNull.Value)) { orderSale.freightCarrierName = Rec[dataMapping.getDataMappingFieldAlias("freightCarrierName")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("freightSystemRefCode") && !Rec[dataMapping.getDataMappingFieldAlias("freightSystemRefCode")].Equals(DBNull.Value)) { orderSale.freightSystemRefCode = Rec[dataMapping.getDataMappingFieldAlias("freightSystemRefCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("freightCarrierConsignCode") && !Rec[dataMapping.getDataMappingFieldAlias("freightCarrierConsignCode")].Equals(DBNull.Value)) { orderSale.freightCarrierConsignCode = Rec[dataMapping.getDataMappingFieldAlias("freightCarrierConsignCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("freightCarrierTrackingCode") && !Rec[dataMapping.getDataMappingFieldAlias("freightCarrierTrackingCode")].Equals(DBNull.Value)) { orderSale.freightCarrierTrackingCode = Rec[dataMapping.getDataMappingFieldAlias("freightCarrierTrackingCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("freightCarrierServiceCode") && !Rec[dataMapping.getDataMappingFieldAlias("freightCarrierServiceCode")].Equals(DBNull.Value)) { orderSale.freightCarrierServiceCode = Rec[dataMapping.getDataMappingFieldAlias("freightCarrierServiceCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("freightCarrierAccountCode") && !Rec[dataMapping.getDataMappingFieldAlias("freightCarrierAccountCode")].Equals(DBNull.Value)) { orderSale.freightCarrierAccountCode = Rec[dataMapping.getDataMappingFieldAlias("freightCarrierAccountCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("description") && !Rec[dataMapping.getDataMappingFieldAlias("description")].Equals(DBNull.Value)) { orderSale.description = Rec[dataMapping.getDataMappingFieldAlias("description")].ToString(); }

                                    // Can be replaced by the terms calculation below, which uses
                                    // orderDate rather than invoiceDate as its starting date.
                                    if (dataMapping.exportFieldMap.ContainsKey("dueDate") && !Rec[dataMapping.getDataMappingFieldAlias("dueDate")].Equals(DBNull.Value))
                                    {
                                        if (Rec[dataMapping.getDataMappingFieldAlias("dueDate")] is DateTime)
                                        {
                                            TimeSpan ts = Convert.ToDateTime(Rec[dataMapping.getDataMappingFieldAlias("dueDate")]) - baseDate;
                                            orderSale.dueDate = (long)ts.TotalMilliseconds;
                                        }
                                        else
                                        {
                                            orderSale.dueDate = Convert.ToInt64(Rec[dataMapping.getDataMappingFieldAlias("dueDate")]);
                                        }
                                    }
                                    if (dataMapping.exportFieldMap.ContainsKey("language") && !Rec[dataMapping.getDataMappingFieldAlias("language")].Equals(DBNull.Value)) { orderSale.language = Rec[dataMapping.getDataMappingFieldAlias("language")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("locationCode") && !Rec[dataMapping.getDataMappingFieldAlias("locationCode")].Equals(DBNull.Value)) { orderSale.locationCode = Rec[dataMapping.getDataMappingFieldAlias("locationCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("keyLocationID") && !Rec[dataMapping.getDataMappingFieldAlias("keyLocationID")].Equals(DBNull.Value)) { orderSale.keyLocationID = Rec[dataMapping.getDataMappingFieldAlias("keyLocationID")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("locationLabel") && !Rec[dataMapping.getDataMappingFieldAlias("locationLabel")].Equals(DBNull.Value)) { orderSale.locationLabel = Rec[dataMapping.getDataMappingFieldAlias("locationLabel")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("locationType") && !Rec[dataMapping.getDataMappingFieldAlias("locationType")].Equals(DBNull.Value)) { orderSale.locationType = Rec[dataMapping.getDataMappingFieldAlias("locationType")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("salesRepCode") && !Rec[dataMapping.getDataMappingFieldAlias("salesRepCode")].Equals(DBNull.Value)) { orderSale.salesRepCode = Rec[dataMapping.getDataMappingFieldAlias("salesRepCode")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("salesRepName") && !Rec[dataMapping.getDataMappingFieldAlias("salesRepName")].Equals(DBNull.Value)) { orderSale.salesRepName = Rec[dataMapping.getDataMappingFieldAlias("salesRepName")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("taxNumber") && !Rec[dataMapping.getDataMappingFieldAlias("taxNumber")].Equals(DBNull.Value)) { orderSale.taxNumber = Rec[dataMapping.getDataMappingFieldAlias("taxNumber")].ToString(); }
                                    if (dataMapping.exportFieldMap.ContainsKey("taxRate") && !Rec[dataMapping.getDataMappingFieldAlias("taxRate")].Equals(DBNull.Value)) { orderSale.taxRate = Convert.ToDecimal(Rec[dataMapping.getDataMappingFieldAlias("taxRate")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalDiscountsExTax") && !Rec[dataMapping.getDataMappingFieldAlias("totalDiscountsExTax")].Equals(DBNull.Value)) { orderSale.totalDiscountsExTax = Convert.ToDecimal(Rec[dataMapping.getDataMappingFieldAlias("totalDiscountsExTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalDiscountsIncTax") && !Rec[dataMapping.getDataMappingFieldAlias("totalDiscountsIncTax")].Equals(DBNull.Value)) { orderSale.totalDiscountsIncTax = Convert.ToDecimal(Rec[dataMapping.getDataMappingFieldAlias("totalDiscountsIncTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalExTax") && !Rec[dataMapping.getDataMappingFieldAlias("totalExTax")].Equals(DBNull.Value)) { orderSale.totalExTax = Convert.ToDecimal(Rec[dataMapping.getDataMappingFieldAlias("totalExTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalExtraChargesExTax") && !Rec[dataMapping.getDataMappingFieldAlias("totalExtraChargesExTax")].Equals(DBNull.Value)) { orderSale.totalExtraChargesExTax = Convert.ToDecimal(Rec[dataMapping.getDataMappingFieldAlias("totalExtraChargesExTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalExtraChargesIncTax") && !Rec[dataMapping.getDataMappingFieldAlias("totalExtraChargesIncTax")].Equals(DBNull.Value)) { orderSale.totalExtraChargesIncTax = Convert.ToDecimal(Rec[dataMapping.getDataMappingFieldAlias("totalExtraChargesIncTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalFreightExTax") && !Rec[dataMapping.getDataMappingFieldAlias("totalFreightExTax")].Equals(DBNull.Value)) { orderSale.totalFreightExTax = Convert.ToDecimal(Rec[dataMapping.getDataMappingFieldAlias("totalFreightExTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalFreightIncTax") && !Rec[dataMapping.getDataMappingFieldAlias("totalFreightIncTax")].Equals(DBNull.Value)) { orderSale.totalFreightIncTax = Convert.ToDecimal(Rec[dataMapping.getDataMappingFieldAlias("totalFreightIncTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalIncTax") && !Rec[dataMapping.getDataMappingFieldAlias("totalIncTax")].Equals(DBNull.Value)) { orderSale.totalIncTax = Convert.ToDecimal(Rec[dataMapping.getDataMappingFieldAlias("totalIncTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalLeviesExTax") && !Rec[dataMapping.getDataMappingFieldAlias("totalLeviesExTax")].Equals(DBNull.Value)) { orderSale.totalLeviesExTax = Convert.ToDecimal(Rec[dataMapping.getDataMappingFieldAlias("totalLeviesExTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalLeviesIncTax") && !Rec[dataMapping.getDataMappingFieldAlias("totalLeviesIncTax")].Equals(DBNull.Value)) { orderSale.totalLeviesIncTax = Convert.ToDecimal(Rec[dataMapping.getDataMappingFieldAlias("totalLeviesIncTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalPaid") && !Rec[dataMapping.getDataMappingFieldAlias("totalPaid")].Equals(DBNull.Value)) { orderSale.totalPaid = Convert.ToDecimal(Rec[dataMapping.getDataMappingFieldAlias("totalPaid")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalQuantity") && !Rec[dataMapping.getDataMappingFieldAlias("totalQuantity")].Equals(DBNull.Value)) { orderSale.totalQuantity = Convert.ToDecimal(Rec[dataMapping.getDataMappingFieldAlias("totalQuantity")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("totalTax") && !Rec[dataMapping.getDataMappingFieldAlias("totalTax")].Equals(DBNull.Value)) { orderSale.totalTax = Convert.ToDecimal(Rec[dataMapping.getDataMappingFieldAlias("totalTax")]); }
                                    if (dataMapping.exportFieldMap.ContainsKey("balance") && !Rec[dataMapping.getDataMappingFieldAlias("balance")].Equals(DBNull.Value)) { orderSale.balance = Convert.ToDecimal(Rec[dataMapping.getDataMappingFieldAlias("balance")]); }

                                    if (dataMapping.exportFieldMap.ContainsKey("invoiceTypeID") && !Rec[dataMapping.getDataMappingFieldAlias("invoiceTypeID")].Equals(DBNull.Value)) { invoiceTypeId = Rec[dataMapping.getDataMappingFieldAlias("invoiceTypeID")].ToString(); }

                                    //If the source query from sales has a Terms column then we check the terms table for the Due Date
                                    if (dataMapping.exportFieldMap.ContainsKey("termsID") && !Rec[dataMapping.getDataMappingFieldAlias("termsID")].Equals(DBNull.Value))
                                    {
                                        string termDueDays = "";
                                        string termDueDate = "";

                                        if (!Rec[dataMapping.getDataMappingFieldAlias("termsDueDays")].Equals(DBNull.Value))
                                        {
                                            termDueDays = Rec[dataMapping.getDataMappingFieldAlias("termsDueDays")].ToString();
                                        }

                                        if (!Rec[dataMapping.getDataMappingFieldAlias("termsDueDate")].Equals(DBNull.Value))
                                        {
                                            termDueDate = Rec[dataMapping.getDataMappingFieldAlias("termsDueDate")].ToString();
                                        }

                                        try
                                        {
                                            string termsId = Rec[dataMapping.getDataMappingFieldAlias("termsID")].ToString();
                                            // If orderDate is unmapped or holds a number, this
                                            // conversion throws. The exception is caught below and
                                            // leaves dueDate unchanged.
                                            DateTime dueDate = getAccountRecordTermsDueDate(
                                                termsId,
                                                termDueDays,
                                                termDueDate,
                                                Convert.ToDateTime(Rec[dataMapping.getDataMappingFieldAlias("orderDate")]));

                                            // Only a result later than DateTime.MinValue replaces
                                            // the order's dueDate.
                                            if (dueDate > DateTime.MinValue)
                                            {
                                                TimeSpan ts = dueDate - baseDate;
                                                orderSale.dueDate = (long)ts.TotalMilliseconds;
                                            }
                                        }
                                        catch (Exception exc)
                                        {
                                            // Logged, and the order record continues to be built
                                            // without a calculated due date.
                                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error occurred whilst trying to calculate the due date of a customer account invoice.", "Technical details: " + exc.Message, MessageLogEvent.ERROR);
                                        }
                                    }
                                }

                                else if(recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER)
                                {
                                    // Back orders read the fixed query's column names directly
                                    // instead of going through a data mapping. InvoiceTypeID and
                                    // SalesRecordID drive the line query in the same way as for
                                    // invoices.
                                    invoiceTypeId = Rec["InvoiceTypeID"].ToString();
                                    invoiceID = Rec["SalesRecordID"].ToString();
                                    // The card record ID is used as both the key and the code of
                                    // the account on the record, rather than the requested
                                    // keyCustomerAccountID.
                                    string keyCustomerID = Rec["AccountCardRecordID"].ToString();
                                    // InvoiceDate is converted without a null check.
                                    // Convert.ToDateTime of DBNull throws, and the request ends
                                    // with a processing error.
                                    TimeSpan baseDiff = Convert.ToDateTime(Rec["InvoiceDate"]) - baseDate;
                                    long invoiceDate = (long)baseDiff.TotalMilliseconds;
                                    string invoiceNumber = Rec["InvoiceNumber"].ToString();
                                    string customerRef = Rec["CustomerPONumber"].ToString();

                                    //Calculate which of the 4 ShipToAddressLineXX fields hold the delivery organisation name and the delivery address lines
                                    string deliveryOrgName = "";
                                    // Only values 1 to 4 choose an organisation line. With 0 or
                                    // any other number, the name stays empty and all four ship-to
                                    // lines feed the address. DBNull.ToString returns an empty
                                    // string, so null lines become empty text.
                                    if (pOrderDeliveryAddressOrgNameLineNumber >= 1 && pOrderDeliveryAddressOrgNameLineNumber <= 4) { deliveryOrgName = Rec["ShipToAddressLine" + pOrderDeliveryAddressOrgNameLineNumber].ToString(); }
                                    string deliveryAddressLine1 = (pOrderDeliveryAddressOrgNameLineNumber == 1) ? "" : Rec["ShipToAddressLine1"].ToString();
                                    string deliveryAddressLine2 = "";
                                    string deliveryAddressLine3 = "";

                                    if (pOrderDeliveryAddressOrgNameLineNumber == 1) { deliveryAddressLine1 = Rec["ShipToAddressLine2"].ToString(); }
                                    else if (pOrderDeliveryAddressOrgNameLineNumber != 2) { deliveryAddressLine2 = Rec["ShipToAddressLine2"].ToString(); }

                                    if (pOrderDeliveryAddressOrgNameLineNumber == 4) { deliveryAddressLine3 = Rec["ShipToAddressLine3"].ToString(); }
                                    else if (pOrderDeliveryAddressOrgNameLineNumber != 3) { deliveryAddressLine2 += ((deliveryAddressLine2.Length > 0) ? " " : "") + Rec["ShipToAddressLine3"].ToString(); }
                                    deliveryAddressLine3 = (pOrderDeliveryAddressOrgNameLineNumber == 4) ? deliveryAddressLine3 : Rec["ShipToAddressLine4"].ToString();

                                    // The totals are converted without null checks.
                                    // Convert.ToDecimal of DBNull throws and ends the request as a
                                    // processing error.
                                    decimal totalExTax = Convert.ToDecimal(Rec["TotalLines"]);
                                    decimal totalTax = Convert.ToDecimal(Rec["TotalTax"]);
                                    decimal totalFreightExTax = Convert.ToDecimal(Rec["TaxExclusiveFreight"]);
                                    // The inclusive total is lines plus tax plus freight excluding
                                    // tax. For 100, 10 and 20 it is 130, and no tax on freight is
                                    // added.
                                    decimal totalIncTax = totalExTax + totalTax + totalFreightExTax;

                                    string billingAddress1 = "";
                                    string billingAddress2 = "";
                                    string billingAddress3 = "";
                                    string billingOrgName = "";

                                    // Billing lines come from the card's Location 1 address, which
                                    // is left-joined. Without an address row, these columns are
                                    // null and the fields stay empty.
                                    if (!Rec["Street"].Equals(DBNull.Value)) { billingAddress1 = Rec["Street"].ToString(); }
                                    if (!Rec["City"].Equals(DBNull.Value)) { billingAddress2 = Rec["City"].ToString(); }
                                    if (!Rec["State"].Equals(DBNull.Value)) { billingAddress3 = Rec["State"].ToString(); }
                                    // Country is appended after a space. State NSW and Country
                                    // Australia give "NSW Australia", while a null State gives "
                                    // Australia" with a leading space.
                                    if (!Rec["Country"].Equals(DBNull.Value)) { billingAddress3 = billingAddress3 + " " + Rec["Country"].ToString(); }
                                    // Empty for individual customers, because the DECODE in the
                                    // query returns an empty string unless IsIndividual is 'N'.
                                    if (!Rec["BillingOrgName"].Equals(DBNull.Value)) { billingOrgName = Rec["BillingOrgName"].ToString(); }

                                    //Create new BackOrder list object and BackOrder object
                                    recordBackOrders = new List<ESDRecordCustomerAccountEnquiryBackOrder>();
                                    backOrder = new ESDRecordCustomerAccountEnquiryBackOrder();

                                    //Add the new BackOrder record to the request response
                                    recordBackOrders.Add(backOrder);
                                    
                                    // The sales record ID becomes the key, and the invoice number
                                    // serves as both the back order ID and number. The customer PO
                                    // number fills both reference fields.
                                    backOrder.keyBackOrderID = invoiceID;
                                    backOrder.backOrderID = invoiceNumber;
                                    backOrder.backOrderNumber = invoiceNumber;
                                    backOrder.referenceNumber = customerRef;
                                    backOrder.customerReference = customerRef;
                                    backOrder.deliveryAddress1 = deliveryAddressLine1;
                                    backOrder.deliveryAddress2 = deliveryAddressLine2;
                                    backOrder.deliveryAddress3 = deliveryAddressLine3;
                                    backOrder.deliveryOrgName = deliveryOrgName;
                                    backOrder.billingAddress1 = billingAddress1;
                                    backOrder.billingAddress2 = billingAddress2;
                                    backOrder.billingAddress3 = billingAddress3;
                                    backOrder.billingOrgName = billingOrgName;
                                    // The invoice date, in milliseconds, is used for both the
                                    // creation date and the back order date.
                                    backOrder.creationDate = invoiceDate;
                                    backOrder.backOrderDate = invoiceDate;
                                    backOrder.keyCustomerAccountID = keyCustomerID;
                                    backOrder.customerAccountCode = keyCustomerID;
                                    // The language is fixed rather than read from the data source.
                                    // The same constant is used for credits, payments and every
                                    // line item.
                                    backOrder.language = WebResultConstants.LANG_EN_AU;
                                    backOrder.totalExTax = totalExTax;
                                    backOrder.totalTax = totalTax;
                                    backOrder.totalFreightExTax = totalFreightExTax;
                                    backOrder.totalIncTax = totalIncTax;
                                    // The comment is copied, trimmed, only when it is neither null
                                    // nor empty. Otherwise the field keeps its default value.
                                    if (!Rec["Comment"].Equals(DBNull.Value) && !String.IsNullOrEmpty(Rec["Comment"].ToString()))
                                    {
                                        backOrder.comment = Rec["Comment"].ToString().Trim();
                                    }

                                    if (invoiceTypeId == "S")
                                    {
                                        strLineQuery = "SELECT JobNumber, JobName, Description, TaxExclusiveAmount FROM ServiceSaleLines "
                                            + "LEFT JOIN Jobs ON (ServiceSaleLines.JobID = Jobs.JobID) "
                                            + "WHERE SaleID = ?";
                                        // SaleID is bound from invoiceID, which here is the
                                        // SalesRecordID read from this row.
                                        lineQueryParameters = new List<OdbcParameter> { new OdbcParameter("SaleID", OdbcType.VarChar) { Value = invoiceID } };
                                    }
                                    else if (invoiceTypeId == "I")
                                    {
                                        strLineQuery = "SELECT Items.ItemNumber AS ItmNum, Description, Quantity, TaxExclusiveTotal, TaxExclusiveUnitPrice FROM ItemSaleLines, Items "
                                            + "WHERE ItemSaleLines.ItemID = Items.ItemID "
                                            + "AND SaleID = ?";
                                        lineQueryParameters = new List<OdbcParameter> { new OdbcParameter("SaleID", OdbcType.VarChar) { Value = invoiceID } };
                                    }
                                }
                                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT)
                                {
                                    //Create new credit list object and credit object
                                    recordCredits = new List<ESDRecordCustomerAccountEnquiryCredit>();
                                    credit = new ESDRecordCustomerAccountEnquiryCredit();

                                    //Add the new credit record to the request response
                                    recordCredits.Add(credit);

                                    // The credit's key is the sale ID. Its ID and number are the
                                    // invoice number that the query matched against keyRecordID.
                                    credit.keyCreditID = Rec["SalesRecordID"].ToString();
                                    credit.creditID = Rec["InvoiceNumber"].ToString();
                                    credit.creditNumber = credit.creditID;
                                    credit.keyCustomerAccountID = Rec["AccountCardRecordID"].ToString();
                                    credit.customerAccountCode = credit.keyCustomerAccountID;
                                    credit.referenceNumber = Rec["CustomerPONumber"].ToString();
                                    credit.customerReference = credit.referenceNumber;
                                    credit.referenceKeyID = credit.creditID;
                                    // The credit is labelled as referring to an invoice. Through
                                    // referenceKeyID it points back at its own invoice number.
                                    credit.referenceType = ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE;
                                    // This conversion has no null check, so a null InvoiceDate
                                    // throws and the request ends as a processing error.
                                    TimeSpan ts = Convert.ToDateTime(Rec["InvoiceDate"]) - baseDate;
                                    credit.creationDate = (long)ts.TotalMilliseconds;
                                    credit.creditDate = credit.creationDate;
                                    credit.language = WebResultConstants.LANG_EN_AU;
                                    // Comment is copied without a null check. DBNull.ToString
                                    // gives an empty description rather than throwing.
                                    credit.description = Rec["Comment"].ToString();

                                    // The sign is flipped and freight is left out. For example,
                                    // TotalLines -100 and TotalTax -10 give 110, and positive
                                    // totals would give a negative result.
                                    credit.totalIncTax = (Convert.ToDecimal(Rec["TotalLines"]) + Convert.ToDecimal(Rec["TotalTax"]))*-1;
                                    // TotalCredits is negated in the same way: -50 gives 50.
                                    credit.appliedAmount = Convert.ToDecimal(Rec["TotalCredits"])*-1;

                                    // A single built line stands in for line detail. It carries
                                    // the credit's date, number and inclusive total, and no line
                                    // query runs for credits.
                                    ESDRecordCustomerAccountEnquiryCreditLine creditLine = new ESDRecordCustomerAccountEnquiryCreditLine();

                                    creditLine.lineType = ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_INVOICE;
                                    // The invoice date is written as yyyy-MM-dd text, which is
                                    // used as the line's description.
                                    creditLine.description = Convert.ToDateTime(Rec["InvoiceDate"]).ToString("yyyy-MM-dd");
                                    creditLine.totalPriceIncTax = credit.totalIncTax;
                                    creditLine.lineItemCode = credit.creditNumber;
                                    creditLine.lineItemID = creditLine.lineItemCode;

                                    credit.lines = new ESDRecordCustomerAccountEnquiryCreditLine[] { creditLine };

                                    // Credits are attached to the response here because no line
                                    // query follows them.
                                    response.creditRecords = recordCredits.ToArray();
                                }
                                //Payment
                                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT)
                                {
                                    //Create new payment list object and payment object
                                    recordPayments = new List<ESDRecordCustomerAccountEnquiryPayment>();
                                    payment = new ESDRecordCustomerAccountEnquiryPayment();

                                    //Add the new payment record to the request response
                                    recordPayments.Add(payment);

                                    // The payment ID column supplies the key, ID and number.
                                    // CustomerPaymentNumber supplies both reference fields.
                                    payment.keyPaymentID = Rec["CustomerPaymentID"].ToString();
                                    payment.paymentID = payment.keyPaymentID;
                                    payment.paymentNumber = payment.paymentID;
                                    // TransactionDate is converted without a null check and is
                                    // used for both the creation date and the payment date.
                                    TimeSpan ts = Convert.ToDateTime(Rec["TransactionDate"]) - baseDate;
                                    payment.creationDate = (long)ts.TotalMilliseconds;
                                    payment.paymentDate = payment.creationDate;
                                    payment.referenceNumber = Rec["CustomerPaymentNumber"].ToString();
                                    payment.customerReference = payment.referenceNumber;
                                    payment.description = Rec["Memo"].ToString();
                                    payment.totalAmount = Convert.ToDecimal(Rec["TotalCustomerPayment"]);
                                    // The account fields echo the requested account ID rather than
                                    // a column from the row.
                                    payment.keyCustomerAccountID = keyCustomerAccountID;
                                    payment.customerAccountCode = keyCustomerAccountID;
                                    payment.language = WebResultConstants.LANG_EN_AU;

                                    // The payment ID text read from the row is appended directly
                                    // to the SQL. Each line's amount is the linked sale's lines
                                    // plus tax plus freight, for example 100 + 10 + 20 = 130,
                                    // rather than any amount column of CustomerPaymentLines.
                                    strLineQuery = "SELECT InvoiceNumber, Date, (TotalLines + TotalTax + TaxExclusiveFreight) AS TotalPriceIncTax FROM CustomerPaymentLines, Sales "
                                        + "WHERE sales.saleID = CustomerPaymentLines.saleId "
                                        + "AND CustomerPaymentID =" + payment.keyPaymentID;
                                }
                            }
                            // Closes the header reader before a second command is created on the
                            // same connection.
                            Rec.Close();

                            //Only run the second query to get line item records for orders, invoices, back-orders
                            if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE ||
                                recordType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE ||
                                recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER)
                            {
                                //Find if line item is Item or Service Sale
                                if (invoiceTypeId == "S")
                                {
                                    // Rebuilds the service line query. If no sale key was read,
                                    // the bound SaleID is an empty string.
                                    strLineQuery = "SELECT JobNumber, JobName, Description, TaxExclusiveAmount FROM ServiceSaleLines "
                                        + "LEFT JOIN Jobs ON (ServiceSaleLines.JobID = Jobs.JobID) "
                                        + "WHERE SaleID = ?";
                                    lineQueryParameters = new List<OdbcParameter> { new OdbcParameter("SaleID", OdbcType.VarChar) { Value = invoiceID } };
                                }
                                else if (invoiceTypeId == "I")
                                {
                                    // ItemNumber is aliased as ItmNum to match the column name
                                    // read in the line loops below.
                                    strLineQuery = "SELECT Items.ItemNumber AS ItmNum, Description, Quantity, TaxExclusiveTotal, TaxExclusiveUnitPrice FROM ItemSaleLines, Items "
                                        + "WHERE ItemSaleLines.ItemID = Items.ItemID "
                                        + "AND SaleID = ?";
                                    lineQueryParameters = new List<OdbcParameter> { new OdbcParameter("SaleID", OdbcType.VarChar) { Value = invoiceID } };
                                }
                                else
                                {
                                    //No line query for this type, so attach the record without lines
                                    if (recordInvoices != null) response.invoiceRecords = recordInvoices.ToArray();
                                    // When invoiceTypeId is neither S nor I, including the empty
                                    // default, any built header record is attached without lines.
                                    // A null list, which is the case when no row was read,
                                    // attaches nothing.
                                    if (recordOrderSales != null) response.orderSaleRecords = recordOrderSales.ToArray();
                                    if (recordBackOrders != null) response.backOrderRecords = recordBackOrders.ToArray();
                                }
                            }
                            //Try the line item data query
                            if (strLineQuery != string.Empty)
                            {
                                // A new command runs on the still-open connection. The header
                                // command's parameters are not carried over; only the line
                                // parameters are added.
                                cmd = new OdbcCommand(strLineQuery, myConnection);
                                cmd.Parameters.AddRange(lineQueryParameters.ToArray());
                                // This reader is not closed explicitly; closing the connection at
                                // the end of the block ends it.
                                Rec = cmd.ExecuteReader();

                                List<WebDataAccountRecordLine> arrLines = new List<WebDataAccountRecordLine>();

                                //Invoice Record Lines
                                if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE)
                                {
                                    if (invoice != null)
                                    {
                                        List<ESDRecordCustomerAccountEnquiryInvoiceLine> recordLines = new List<ESDRecordCustomerAccountEnquiryInvoiceLine>();

                                        // Each line row becomes one line item. An empty result
                                        // still attaches the invoice, with an empty lines array.
                                        while (Rec.Read())
                                        {
                                            ESDRecordCustomerAccountEnquiryInvoiceLine lineItem = new ESDRecordCustomerAccountEnquiryInvoiceLine();

                                            // Every line starts as an item line and is switched to
                                            // a text line below if its code equals
                                            // recordCommentItemNumber.
                                            lineItem.lineType = ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ITEM;
                                            lineItem.language = WebResultConstants.LANG_EN_AU;

                                            if (invoiceTypeId == "S")
                                            {
                                                // Service lines use the job number as their code, ID
                                                // and line key, so two lines on the same job share
                                                // one key.
                                                lineItem.lineItemCode = Rec["JobNumber"].ToString();
                                                lineItem.lineItemID = lineItem.lineItemCode;
                                                lineItem.keyInvoiceLineID = lineItem.lineItemCode;
                                                // The description is "Job: " plus the job name, a
                                                // space and the line description. For example, name
                                                // Fitout and description Stage 2 give "Job: Fitout
                                                // Stage 2".
                                                lineItem.description = "Job: " + Rec["JobName"].ToString() + " " + Rec["Description"].ToString();
                                                // Service lines carry only an ex-tax total.
                                                // Quantities and unit price keep their defaults.
                                                lineItem.totalPriceExTax = Convert.ToDecimal(Rec["TaxExclusiveAmount"]);
                                            }
                                            else if (invoiceTypeId == "I")
                                            {
                                                lineItem.lineItemCode = Rec["ItmNum"].ToString();
                                                lineItem.lineItemID = lineItem.lineItemCode;
                                                lineItem.keyInvoiceLineID = lineItem.lineItemCode;
                                                lineItem.description = Rec["Description"].ToString();
                                                // The delivered quantity is copied from the ordered
                                                // quantity, and the backordered quantity is set to
                                                // zero. No separate delivery or backorder columns
                                                // are read.
                                                lineItem.quantityOrdered = Convert.ToDecimal(Rec["Quantity"]);
                                                lineItem.quantityDelivered = lineItem.quantityOrdered;
                                                lineItem.quantityBackordered = Decimal.Zero;
                                                lineItem.priceExTax = Convert.ToDecimal(Rec["TaxExclusiveUnitPrice"]);
                                                lineItem.totalPriceExTax = Convert.ToDecimal(Rec["TaxExclusiveTotal"]);
                                            }

                                            //If custom text then translate
                                            if (!String.IsNullOrWhiteSpace(recordCommentItemNumber) && recordCommentItemNumber == lineItem.lineItemCode)
                                            {
                                                lineItem.lineType = ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_TEXT;
                                            }

                                            recordLines.Add(lineItem);
                                        }

                                        // The lines are set on the same invoice object that
                                        // recordInvoices already holds, so the array built next
                                        // includes them.
                                        invoice.lines = recordLines.ToArray();
                                        response.invoiceRecords = recordInvoices.ToArray();
                                    }
                                }
                                //Order Sale Record Lines
                                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE)
                                {
                                    if (orderSale != null)
                                    {
                                        List<ESDRecordCustomerAccountEnquiryOrderSaleLine> recordLines = new List<ESDRecordCustomerAccountEnquiryOrderSaleLine>();

                                        // Same loop as for invoice lines, but it fills sales order
                                        // line types and their keyOrderSaleLineID.
                                        while (Rec.Read())
                                        {
                                            ESDRecordCustomerAccountEnquiryOrderSaleLine lineItem = new ESDRecordCustomerAccountEnquiryOrderSaleLine();

                                            lineItem.lineType = ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ITEM;
                                            lineItem.language = WebResultConstants.LANG_EN_AU;

                                            // invoiceTypeId here is the value read from the mapped
                                            // sales order row.
                                            if (invoiceTypeId == "S")
                                            {
                                                lineItem.lineItemCode = Rec["JobNumber"].ToString();
                                                lineItem.lineItemID = lineItem.lineItemCode;
                                                lineItem.keyOrderSaleLineID = lineItem.lineItemCode;
                                                lineItem.description = "Job: " + Rec["JobName"].ToString() + " " + Rec["Description"].ToString();
                                                lineItem.totalPriceExTax = Convert.ToDecimal(Rec["TaxExclusiveAmount"]);
                                            }
                                            else if (invoiceTypeId == "I")
                                            {
                                                lineItem.lineItemCode = Rec["ItmNum"].ToString();
                                                lineItem.lineItemID = lineItem.lineItemCode;
                                                lineItem.keyOrderSaleLineID = lineItem.lineItemCode;
                                                lineItem.description = Rec["Description"].ToString();
                                                lineItem.quantityOrdered = Convert.ToDecimal(Rec["Quantity"]);
                                                lineItem.quantityDelivered = lineItem.quantityOrdered;
                                                lineItem.quantityBackordered = Decimal.Zero;
                                                lineItem.priceExTax = Convert.ToDecimal(Rec["TaxExclusiveUnitPrice"]);
                                                lineItem.totalPriceExTax = Convert.ToDecimal(Rec["TaxExclusiveTotal"]);
                                            }

                                            //If custom text then translate
                                            if (!String.IsNullOrWhiteSpace(recordCommentItemNumber) && recordCommentItemNumber == lineItem.lineItemCode)
                                            {
                                                lineItem.lineType = ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_TEXT;
                                            }

                                            recordLines.Add(lineItem);
                                        }

                                        // Lines are attached to the order held in recordOrderSales
                                        // before the list is copied into the response.
                                        orderSale.lines = recordLines.ToArray();
                                        response.orderSaleRecords = recordOrderSales.ToArray();
                                    }
                                }
                                //BackOrder Record Lines
                                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER)
                                {
                                    if (backOrder != null)
                                    {
                                        List<ESDRecordCustomerAccountEnquiryBackOrderLine> recordLines = new List<ESDRecordCustomerAccountEnquiryBackOrderLine>();

                                        // Same loop as for invoice lines, filling back order line
                                        // types and their keyBackOrderLineID.
                                        while (Rec.Read())
                                        {
                                            ESDRecordCustomerAccountEnquiryBackOrderLine lineItem = new ESDRecordCustomerAccountEnquiryBackOrderLine();

                                            lineItem.lineType = ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ITEM;
                                            lineItem.language = WebResultConstants.LANG_EN_AU;

                                            if (invoiceTypeId == "S")
                                            {
                                                lineItem.lineItemCode = Rec["JobNumber"].ToString();
                                                lineItem.lineItemID = lineItem.lineItemCode;
                                                lineItem.keyBackOrderLineID = lineItem.lineItemCode;
                                                lineItem.description = "Job: " + Rec["JobName"].ToString() + " " + Rec["Description"].ToString();
                                                lineItem.totalPriceExTax = Convert.ToDecimal(Rec["TaxExclusiveAmount"]);
                                            }
                                            else if (invoiceTypeId == "I")
                                            {
                                                lineItem.lineItemCode = Rec["ItmNum"].ToString();
                                                lineItem.lineItemID = lineItem.lineItemCode;
                                                lineItem.keyBackOrderLineID = lineItem.lineItemCode;
                                                lineItem.description = Rec["Description"].ToString();
                                                lineItem.quantityOrdered = Convert.ToDecimal(Rec["Quantity"]);
                                                // Back order lines also report delivered equal to
                                                // ordered and zero backordered, since no other
                                                // quantity columns are read.
                                                lineItem.quantityDelivered = lineItem.quantityOrdered;
                                                lineItem.quantityBackordered = Decimal.Zero;
                                                lineItem.priceExTax = Convert.ToDecimal(Rec["TaxExclusiveUnitPrice"]);
                                                lineItem.totalPriceExTax = Convert.ToDecimal(Rec["TaxExclusiveTotal"]);
                                            }

                                            //If custom text then translate
                                            if (!String.IsNullOrWhiteSpace(recordCommentItemNumber) && recordCommentItemNumber == lineItem.lineItemCode)
                                            {
                                                lineItem.lineType = ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_TEXT;
                                            }

                                            recordLines.Add(lineItem);
                                        }

                                        // The back order is attached only here or in the no-lines
                                        // branch. Its header fields were set before the reader
                                        // closed.
                                        backOrder.lines = recordLines.ToArray();
                                        response.backOrderRecords = recordBackOrders.ToArray();
                                    }
                                }
                                //Payment Record Lines
                                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT)
                                {
                                    if (payment != null)
                                    {
                                        List<ESDRecordCustomerAccountEnquiryPaymentLine> recordLines = new List<ESDRecordCustomerAccountEnquiryPaymentLine>();

                                        // Each payment line is one sale settled by this payment,
                                        // as given by the join of CustomerPaymentLines to Sales.
                                        while (Rec.Read())
                                        {
                                            ESDRecordCustomerAccountEnquiryPaymentLine lineItem = new ESDRecordCustomerAccountEnquiryPaymentLine();

                                            // Payment lines are typed as invoice lines and
                                            // switched to text only when the invoice number equals
                                            // recordCommentItemNumber.
                                            lineItem.lineType = ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_INVOICE;
                                            // Uses the sale's Date column as yyyy-MM-dd text for
                                            // the description. A null date throws and ends the
                                            // request as a processing error.
                                            lineItem.description = Convert.ToDateTime(Rec["Date"]).ToString("yyyy-MM-dd");
                                            lineItem.amount = Convert.ToDecimal(Rec["TotalPriceIncTax"]);
                                            // The invoice number serves as both the line code and
                                            // the payment line key.
                                            lineItem.lineItemCode = Rec["InvoiceNumber"].ToString();
                                            lineItem.keyPaymentLineID = lineItem.lineItemCode;

                                            //If custom text then translate
                                            if (!String.IsNullOrWhiteSpace(recordCommentItemNumber) && recordCommentItemNumber == lineItem.lineItemCode)
                                            {
                                                lineItem.lineType = ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_TEXT;
                                            }

                                            recordLines.Add(lineItem);
                                        }

                                        // The payment is attached only after its line query.
                                        // Without a matching header row, strLineQuery stays empty
                                        // and nothing is attached.
                                        payment.lines = recordLines.ToArray();
                                        response.paymentRecords = recordPayments.ToArray();
                                    }
                                }
                            }

                            //Success!
                            success = true;

                            // Both SQL texts are logged together at debug level; the second part
                            // is empty when no line query ran.
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Customer Account Enquiry record data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", strQuery + " " + strLineQuery, MessageLogEvent.DEBUG);
                        }
                        catch (Exception exc)
                        {
                            //Code is unable to query the data source, log the error connection
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain a Customer Account Enquiry record from " + CONNECTOR_INTERNAL_NAME + " data source.", exc.Message + " Query1: " + strQuery + " Query2: " + strLineQuery, MessageLogEvent.ERROR);
                            // Reached for any failure after the connection opened. success stays
                            // false, so this message and status are returned. The connection is
                            // still closed below, because Close comes after this catch.
                            response.message = "An error occurred whilst trying to obtain a Customer Account Enquiry record from the accounting/ERP system. Either gathering the data has become unresponsive or a data error has occurred. Try requesting the data again or informing us of the issue if it still occurs.";
                            // This status marks a failure while querying or copying data, as
                            // distinct from a failure to connect.
                            response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }
                        //Try to close the connection
                        myConnection.Close();
                    }
                    catch (Exception exc)
                    {
                        //Code is unable to connect to the data source, log the error connection
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_INTERNAL_NAME + " datasource or close its connection.", exc.Message, MessageLogEvent.ERROR);
                        // Covers creating, opening and closing the connection. If Close throws
                        // after a successful query, success is already true, so the block at the
                        // end overwrites this message and status with success.
                        response.message = "The Customer Account Enquiry record could not be retrived from the accounting/ERP system due to a connection issue. Please inform us of this issue.";
                        // Returned only while success is still false, which means the connection
                        // could not be made or opened.
                        response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                    }
                }
                else
                {
                    //Invalid Account ID field for matching
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Customer Account Enquiry record cannot be obtained.", "Unable to determine the account ID field used to match records with, please check the User Accounts Export settings.", MessageLogEvent.ERROR);
                    // Reached when the user account mapping gives no account column, before any
                    // SQL is built or any connection is opened.
                    response.message = "The Customer Account Enquiry record could not be retrived from the accounting/ERP system due to configuration issue. Please inform us of this issue.";
                    // This status is shared with the invalid record type branch below.
                    response.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                }
            }
            else
            {
                //Invalid record type
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Customer Account Enquiry record cannot be obtained.", "An invalid record type was requested.", MessageLogEvent.ERROR);
                // Reached for any record type other than the five listed, before any mapping is
                // read or connection is made.
                response.message = "The Customer Account Enquiry record could not be retrived from the accounting/ERP system since an invalid record type was requested. Please inform us of this issue";
                response.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Reached with success true only after the query block completes. An empty result
            // counts as a success.
            if (success)
            {
                // The configs dictionary is attached empty, since nothing in this method adds to
                // it.
                response.configs = configs;
                // Overwrites any status set earlier, including a connection error raised while
                // closing the connection.
                response.resultStatus = WebResultConstants.RESULT_SUCCESS;
                response.message = "Data successfully obtained.";
            }

            // Returned in every path. The records, if any, were attached to this same response
            // object inside the query block.
            return response;
        }
    }
}
