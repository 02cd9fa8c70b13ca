/*
 * Reads one kind of customer account record from a SQL Server database and returns the rows as an
 * ESDocumentCustomerAccountEnquiry. The recordType argument selects at most one branch. Each
 * branch opens its own connection from the export's data source settings and turns the request
 * arguments and the export's field map into WHERE, OFFSET/FETCH and ORDER BY fragments. It
 * substitutes those fragments into the export's query template and may pass the result through the
 * JSON expression evaluator. It then copies every mapped, non-null column of each row into a
 * record. The branches share only the lists and flags declared at the top, and the closing block
 * moves whichever list was filled into the document.
 */
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeMSSQLServer
    {
        /// <summary>
        /// Parameters as this method uses them. recordType must match one of the branch values
        /// exactly, including letter case. keyRecordIDs is a comma-separated list of URL-encoded
        /// IDs. searchType picks which column searchString is matched against. outstandingRecords
        /// has an effect only when it reads TRUE in any case. pageNumber counts from 1, and a
        /// numberOfRecords of zero or less turns paging off. Failures raised inside the try are
        /// reported through the returned document's resultStatus and message and are not thrown to
        /// the caller.
        /// </summary>
        public static ESDocumentCustomerAccountEnquiry getCustomerAccountEnquiryRecords(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string keyCustomerAccountID, string recordType, long beginDate, long endDate, int pageNumber, int numberOfRecords, string outstandingRecords, string searchString, string keyRecordIDs, string searchType)
        {
            // The document starts as an unknown error with no records. If recordType matches none
            // of the seven branch values, no branch runs and requestProcessedOK stays false. The
            // caller then gets exactly this object back, so an unsupported record type surfaces as
            // RESULT_ERROR_UNKNOWN with this first message.
            ESDocumentCustomerAccountEnquiry customerAccountEnquiry = new ESDocumentCustomerAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 5, ""), null);
            // This flag becomes true only at the end of a branch's inner try, after every row has
            // been read without error. It is the only gate for the closing block. A failure on any
            // row therefore discards all rows already read, and no partial page is returned.
            bool requestProcessedOK = false;
            // Receives a single entry, dataFields, from whichever branch succeeds. At most one
            // branch runs, so Add is called at most once here and cannot raise the duplicate-key
            // exception that Dictionary.Add throws. Adding a second key with the same name in one
            // call would need that exception handled.
            Dictionary<string, string> requestConfigs = new Dictionary<string, string>();
            Dictionary<string, int> responseConfigs = new Dictionary<string, int>();
            // Each record list stays null unless its own branch runs. The closing block tests both
            // recordType and the list for null, so the list that reaches the document is always
            // the one this call filled.
            List<ESDRecordCustomerAccountEnquiryInvoice> invoiceRecord_list = null;
            // The per-row variables are declared once for the whole method. Each loop iteration
            // assigns a fresh instance before filling it, so every element added to a list is a
            // separate object.
            ESDRecordCustomerAccountEnquiryInvoice invoiceRecord;
            List<ESDRecordCustomerAccountEnquiryOrderSale> orderSaleRecord_list = null;
            ESDRecordCustomerAccountEnquiryOrderSale orderSaleRecord;
            List<ESDRecordCustomerAccountEnquiryTransaction> transactionRecord_list = null;
            ESDRecordCustomerAccountEnquiryTransaction transactionRecord;
            List<ESDRecordCustomerAccountEnquiryBackOrder> backOrderRecord_list = null;
            ESDRecordCustomerAccountEnquiryBackOrder backOrderRecord;
            List<ESDRecordCustomerAccountEnquiryPayment> paymentRecord_list = null;
            ESDRecordCustomerAccountEnquiryPayment paymentRecord;
            List<ESDRecordCustomerAccountEnquiryCredit> creditRecord_list = null;
            ESDRecordCustomerAccountEnquiryCredit creditRecord;
            List<ESDRecordCustomerAccountEnquiryQuote> quoteRecord_list = null;
            ESDRecordCustomerAccountEnquiryQuote quoteRecord;
            // Reference instant for turning DateTime columns into epoch milliseconds. DateTime
            // subtraction ignores Kind, so a value read from the database, which is not marked as
            // UTC, is measured as though it were UTC. A value one day after this instant gives
            // 86,400,000, and any earlier value gives a negative number. Date columns that arrive
            // as numbers skip this conversion and are stored unchanged.
            DateTime unix_1970_1_1 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Anything thrown outside a branch's inner query try is caught by the catch at the
            // end. This covers a data source of the wrong type, a failed Open, a null
            // keyCustomerAccountID at the placeholder step, and an error from the JSON evaluator.
            // Those cases report RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION. Failures while
            // executing the query or reading rows report a data source processing error instead.
            try
            {
                //==================================================================================================//
                //============== Process Invoice Records ==============
                if (recordType == "INVOICE")
                {
                    //declare record data list
                    invoiceRecord_list = new List<ESDRecordCustomerAccountEnquiryInvoice>();

                    //establish connection
                    AdaptorDataSourceMSSQLServer ConnectorDataSource = ((AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource);
                    // The connection string is built from the four settings of the export's data
                    // source. The cast just above throws InvalidCastException when that data
                    // source is any other type, and the outer catch reports this as incorrect
                    // configuration.
                    SqlConnectionStringBuilder ConnectionStringBuilder = new SqlConnectionStringBuilder();
                    ConnectionStringBuilder.DataSource = ConnectorDataSource.dataSourceLocation;
                    ConnectionStringBuilder.InitialCatalog = ConnectorDataSource.dataSourceName;
                    // Setting UserID and Password uses SQL Server authentication, because
                    // Integrated Security is left at its default of false.
                    ConnectionStringBuilder.UserID = ConnectorDataSource.dataSourceUserName;
                    ConnectionStringBuilder.Password = ConnectorDataSource.dataSourceUserPassword;
                    SqlConnection mssqlServerConnect = new SqlConnection(ConnectionStringBuilder.ConnectionString);
                    // The connection is opened before any query text exists. An unreachable server
                    // or a rejected login therefore fails here and is reported by the outer catch.
                    // The inner catch covers only executing the command and reading rows.
                    mssqlServerConnect.Open();

                    //set Date clause
                    string strWhereDateClause = "";
                    // The date range applies only when invoiceDate is mapped. Without that
                    // mapping, beginDate and endDate never reach this branch's WHERE text and are
                    // visible to the query only through the JSON request parameters. The trailing
                    // space keeps the next appended fragment from running into the date text.
                    if (dataExport.exportFieldMap.ContainsKey("invoiceDate"))
                    {
                        // Filters name the column through getDataMappingSourceField, while rows
                        // are later read through getDataMappingFieldAlias. SQL Server does not let
                        // a WHERE clause refer to a SELECT-list alias, so the filter has to use
                        // the source column or expression.
                        strWhereDateClause = setAccountingRecordDateClause(beginDate, endDate, dataExport.getDataMappingSourceField("invoiceDate")) + " ";
                    }

                    //check for Key Record IDs
                    if (!string.IsNullOrWhiteSpace(keyRecordIDs) && dataExport.exportFieldMap.ContainsKey("keyInvoiceID"))
                    {
                        // Holds each requested ID already wrapped as a SQL string literal, ready
                        // to be joined into the IN list.
                        List<string> invoiceIDList = new List<string>();
                        // Splitting drops empty pieces, so "a,,b," yields two IDs. An ID that
                        // contains a comma must arrive URL-encoded as %2C. Decoding happens only
                        // after the split, so "x%2Cy" stays one ID and becomes x,y.
                        string[] invoiceIDs_array = keyRecordIDs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                        // Each piece is URL-decoded, which also turns a plus sign into a space.
                        // Single quotes are then doubled and the result is wrapped in quotes, so
                        // the piece O%27Neil becomes 'O''Neil'. Doubling the quote keeps an
                        // apostrophe inside the value from ending the SQL literal.
                        foreach (string invoiceID in invoiceIDs_array)
                        {
                            //URL Decode string and add quote token
                            string strInvoiceID = "'" + System.Web.HttpUtility.UrlDecode(invoiceID).Replace("'", "''") + "'";

                            invoiceIDList.Add(strInvoiceID);
                        }

                        // keyRecordIDs can pass the whitespace check yet contain only commas, such
                        // as ",,". The split then yields nothing, and this guard keeps an empty
                        // IN() out of the query, which SQL Server would reject as a syntax error.
                        if (invoiceIDList.Count > 0)
                        {
                            // Every fragment appended after the date clause starts with AND, so
                            // the template must place {whereClause} after an existing condition.
                            // With IDs 12 and A-7, this adds AND, the mapped keyInvoiceID column
                            // and IN('12','A-7'). Every ID is quoted here, even numeric ones,
                            // unlike the quote branch.
                            strWhereDateClause += " AND " + dataExport.getDataMappingSourceField("keyInvoiceID") + " IN(" + string.Join(",", invoiceIDList) + ") ";
                        }
                    }

                    // A non-blank searchType replaces the default invoice number search entirely.
                    // searchType is lower-cased before comparison, so ReferenceRecordID and
                    // referencerecordid behave the same. An unrecognised value, or a known value
                    // whose fields are not mapped, adds no search condition, and searchString is
                    // then ignored.
                    if (!string.IsNullOrWhiteSpace(searchType))
                    {
                        // referencerecordid matches the search text anywhere inside the invoice's
                        // own ID column. This case is taken only when invoiceID is mapped.
                        if (searchType.ToLower() == "referencerecordid" && dataExport.exportFieldMap.ContainsKey("invoiceID"))
                        {
                            // A blank searchString produces LIKE '%%', which matches every
                            // non-null invoiceID. Rows whose invoiceID is NULL are still excluded,
                            // because LIKE is never true for NULL.
                            strWhereDateClause += " AND " + dataExport.getDataMappingSourceField("invoiceID") + " LIKE '%" + (!string.IsNullOrWhiteSpace(searchString) ? searchString.Replace("'", "''") : "") + "%' ";
                        }
                        else if (searchType.ToLower() == "orderid" && dataExport.exportFieldMap.ContainsKey("referenceNumber") && dataExport.exportFieldMap.ContainsKey("referenceType"))
                        {
                            // orderid selects invoices that point at a sales order. The reference
                            // number must contain the search text, and the reference type must
                            // equal RECORD_LINE_TYPE_ORDER_SALE. Both referenceNumber and
                            // referenceType must be mapped for this case to apply.
                            strWhereDateClause += " AND " + dataExport.getDataMappingSourceField("referenceNumber") + " LIKE '%" + (!string.IsNullOrWhiteSpace(searchString) ? searchString.Replace("'", "''") : "") + "%' AND " + dataExport.getDataMappingSourceField("referenceType") + " = '" + ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE + "'";
                        }
                        else if (searchType.ToLower() == "customerreference" && dataExport.exportFieldMap.ContainsKey("customerReference"))
                        {
                            // customerreference matches the customer's own reference text. Single
                            // quotes are doubled, so a search for PO'5 becomes LIKE '%PO''5%'.
                            strWhereDateClause += " AND " + dataExport.getDataMappingSourceField("customerReference") + " LIKE '%" + searchString.Replace("'", "''") + "%' ";
                        }
                    }
                    else
                    {
                        // When searchType is blank, a non-blank searchString is matched against
                        // the invoice number, provided invoiceNumber is mapped. Otherwise no
                        // search condition is added.
                        if (!string.IsNullOrWhiteSpace(searchString) && dataExport.exportFieldMap.ContainsKey("invoiceNumber"))
                        {
                            // The search text's own % and _ characters are not escaped, so they
                            // keep their LIKE meaning. A search for 10_ therefore matches 100, 10A
                            // and 10_ alike.
                            strWhereDateClause += " AND " + dataExport.getDataMappingSourceField("invoiceNumber") + " LIKE '%" + searchString.Replace("'", "''") + "%' ";
                        }
                    }

                    // Outstanding filtering needs outstandingRecords to read TRUE in any letter
                    // case. The text is not trimmed, so " true" leaves the filter off.
                    if (!string.IsNullOrWhiteSpace(outstandingRecords) && outstandingRecords.ToUpper() == "TRUE")
                    {
                        // Only rows whose balance column is greater than zero are kept, and only
                        // when balance is mapped. With the filter on, a zero or negative balance
                        // counts as not outstanding.
                        if (!string.IsNullOrWhiteSpace(outstandingRecords) && dataExport.exportFieldMap.ContainsKey("balance"))
                        {
                            strWhereDateClause += " AND " + dataExport.getDataMappingSourceField("balance") + " > 0 ";
                        }
                    }

                    //Paginate records
                    string strLimitClause = "";
                    // A numberOfRecords of zero or less leaves strLimitClause empty. Every
                    // matching row is then returned at once, and pageNumber reaches the query only
                    // through its {pageNumber} placeholder.
                    if (numberOfRecords > 0)
                    {
                        int recordOffset = 0;
                        // Page numbers start at 1. The values 0, 1 and any negative number all
                        // give offset 0 and return the first page.
                        if (pageNumber > 1)
                        {
                            // Rows to skip: page 3 with 20 records per page skips (3 - 1) * 20 =
                            // 40 rows and returns rows 41 to 60.
                            recordOffset = (pageNumber - 1) * numberOfRecords;
                        }
                        // SQL Server accepts OFFSET ... FETCH only after an ORDER BY. When
                        // invoiceDate is unmapped, strOrderByClause stays empty, and the template
                        // itself must supply the ordering for a paged query to run.
                        strLimitClause = " OFFSET " + recordOffset + " ROWS FETCH NEXT " + numberOfRecords + " ROWS ONLY ";
                    }

                    //sort by date
                    string strOrderByClause = "";
                    // Invoices are returned newest first. The same ORDER BY text is also passed to
                    // the JSON evaluator as orderByClause.
                    if (dataExport.exportFieldMap.ContainsKey("invoiceDate"))
                    {
                        strOrderByClause = " ORDER BY " + dataExport.getDataMappingSourceField("invoiceDate") + " DESC ";
                    }

                    //Replace SQL Query parameters
                    string strSQLQuery = dataExport.builtDataQuery.Replace("{keyCustomerAccountID}", keyCustomerAccountID.Replace("'", "''")).Replace("{recordType}", recordType).Replace("{pageNumber}", pageNumber.ToString()).Replace("{numberOfRecords}", numberOfRecords.ToString()).Replace("{orderByClause}", strOrderByClause).Replace("{limitClause}", strLimitClause).Replace("{whereClause}", strWhereDateClause);

                    // The query is logged straight after placeholder substitution. A placeholder
                    // the template lacks is simply ignored, since Replace with no match changes
                    // nothing. keyCustomerAccountID is the only argument whose quotes are doubled
                    // at this step. recordType and the page numbers go in as they are. A null
                    // keyCustomerAccountID makes its Replace call throw, and the outer catch
                    // reports that. {whereClause} is replaced last, after the other values are
                    // already in the text.
                    Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "SQL: " + strSQLQuery);

                    //==== JSON function handling
                    if (strSQLQuery.Trim().Contains("==JSON-FUNC-EVAL=="))
                    {
                        //load request param variables and other 
                        JToken requestParams = UtilsDataParserWebServiceJSON.getRequestParams();
                        // The JSON path starts from the parameters returned by getRequestParams
                        // and adds this call's arguments under fixed names. keyCustomerAccountID
                        // is offered twice: here with quotes doubled, for use inside SQL literals,
                        // and raw as keyCustomerAccountIDRaw.
                        requestParams["keyCustomerAccountID"] = keyCustomerAccountID.Replace("'", "''");
                        requestParams["keyCustomerAccountIDRaw"] = keyCustomerAccountID;
                        requestParams["recordType"] = recordType;
                        // Numbers are stored as text, so an expression sees pageNumber 2 as "2"
                        // and beginDate as its decimal digits.
                        requestParams["pageNumber"] = pageNumber.ToString();
                        requestParams["numberOfRecords"] = numberOfRecords.ToString();
                        requestParams["beginDate"] = beginDate.ToString();
                        requestParams["endDate"] = endDate.ToString();
                        // Only the ORDER BY text is passed as a separate parameter. The WHERE and
                        // OFFSET/FETCH text reach the evaluator only inside the query string,
                        // where they were already substituted.
                        requestParams["orderByClause"] = !string.IsNullOrWhiteSpace(strOrderByClause) ? strOrderByClause.ToString() : "";
                        // The value is normalised to exactly true or false. Only null is excluded
                        // here, while the filter above also excludes blank text. Both still treat
                        // a blank value as false, because upper-cased blank text never equals
                        // TRUE.
                        requestParams["outstandingRecords"] = outstandingRecords != null && outstandingRecords.ToUpper() == "TRUE" ? "true" : "false";
                        // Blank or null strings are passed as empty text, so an expression never
                        // meets a null value for these names. keyRecordIDs is passed still
                        // URL-encoded, as it was received.
                        requestParams["searchString"] = !string.IsNullOrWhiteSpace(searchString) ? searchString.ToString() : "";
                        requestParams["keyRecordIDs"] = !string.IsNullOrWhiteSpace(keyRecordIDs) ? keyRecordIDs.ToString() : "";
                        requestParams["searchType"] = !string.IsNullOrWhiteSpace(searchType) ? searchType.ToString() : "";

                        // The unevaluated query and the full parameter set are logged together
                        // before evaluation, so the exact input to the evaluator appears in the
                        // log.
                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "SQL to evaluate: " + strSQLQuery + "\nRequest Parameters:\n" + requestParams.ToString());
                        //do JSON expression evaluation
                        strSQLQuery = UtilsDataParserWebServiceJSON.evaluateJSONExpression(strSQLQuery.Trim(), requestParams, 0, 0, pageNumber);
                        // The evaluator receives the trimmed query and pageNumber and returns the
                        // text that is actually executed. An exception it throws is outside the
                        // inner try, so the outer catch reports it as incorrect configuration.
                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "Evaluated SQL: " + strSQLQuery);
                    }

                    // The inner try covers only executing the query and reading rows. A failure
                    // here sets RESULT_ERROR_DATA_SOURCE_PROCESSING and logs the error with the
                    // full query text. The document's message keeps its initial value, because the
                    // return value of that log call is discarded.
                    try
                    {
                        SqlCommand sqlCommand = new SqlCommand(strSQLQuery, mssqlServerConnect);
                        // ExecuteReader runs the final text as one batch. Its first result set is
                        // read through this reader, which is closed together with the connection
                        // below.
                        SqlDataReader sqlReader = sqlCommand.ExecuteReader();

                        // One invoice record is built per row, in the order the query returns the
                        // rows. An empty result leaves the list empty and still counts as success.
                        while (sqlReader.Read())
                        {
                            invoiceRecord = new ESDRecordCustomerAccountEnquiryInvoice();

                            // Every field uses the same two-part guard: the field must be in
                            // exportFieldMap, and its aliased column must not hold DBNull. A
                            // mapped field whose alias is missing from the result set makes the
                            // reader's name indexer throw IndexOutOfRangeException, which fails
                            // the whole request. A field that is unmapped or NULL keeps the value
                            // a new record starts with.
                            if (dataExport.exportFieldMap.ContainsKey("keyCustomerAccountID") && sqlReader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")] != DBNull.Value)
                            {
                                // Text fields are copied with ToString, so a numeric key column
                                // holding 1042 arrives as the string "1042".
                                invoiceRecord.keyCustomerAccountID = sqlReader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("referenceNumber") && sqlReader[dataExport.getDataMappingFieldAlias("referenceNumber")] != DBNull.Value)
                            {
                                invoiceRecord.referenceNumber = sqlReader[dataExport.getDataMappingFieldAlias("referenceNumber")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("invoiceID") && sqlReader[dataExport.getDataMappingFieldAlias("invoiceID")] != DBNull.Value)
                            {
                                // invoiceID is the column searched by referencerecordid above. It
                                // is read separately from keyInvoiceID, which is the column that
                                // keyRecordIDs is matched against.
                                invoiceRecord.invoiceID = sqlReader[dataExport.getDataMappingFieldAlias("invoiceID")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("referenceType") && sqlReader[dataExport.getDataMappingFieldAlias("referenceType")] != DBNull.Value)
                            {
                                invoiceRecord.referenceType = sqlReader[dataExport.getDataMappingFieldAlias("referenceType")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("keyInvoiceID") && sqlReader[dataExport.getDataMappingFieldAlias("keyInvoiceID")] != DBNull.Value)
                            {
                                // keyInvoiceID is the value that keyRecordIDs filters on. Passing
                                // these values back in a later call selects the same invoices.
                                invoiceRecord.keyInvoiceID = sqlReader[dataExport.getDataMappingFieldAlias("keyInvoiceID")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("referenceKeyID") && sqlReader[dataExport.getDataMappingFieldAlias("referenceKeyID")] != DBNull.Value)
                            {
                                invoiceRecord.referenceKeyID = sqlReader[dataExport.getDataMappingFieldAlias("referenceKeyID")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("customerAccountCode") && sqlReader[dataExport.getDataMappingFieldAlias("customerAccountCode")] != DBNull.Value)
                            {
                                invoiceRecord.customerAccountCode = sqlReader[dataExport.getDataMappingFieldAlias("customerAccountCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("invoiceDate") && sqlReader[dataExport.getDataMappingFieldAlias("invoiceDate")] != DBNull.Value)
                            {
                                // invoiceDate must arrive as a number or as numeric text.
                                // Convert.ToInt64 throws InvalidCastException for a DateTime
                                // value, which fails the request; expectedDeliveryDate below
                                // accepts both forms. A decimal such as 2.5 is rounded to the
                                // nearest even integer, 2.
                                invoiceRecord.invoiceDate = Convert.ToInt64(sqlReader[dataExport.getDataMappingFieldAlias("invoiceDate")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("invoiceNumber") && sqlReader[dataExport.getDataMappingFieldAlias("invoiceNumber")] != DBNull.Value)
                            {
                                invoiceRecord.invoiceNumber = sqlReader[dataExport.getDataMappingFieldAlias("invoiceNumber")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingAddress1") && sqlReader[dataExport.getDataMappingFieldAlias("billingAddress1")] != DBNull.Value)
                            {
                                invoiceRecord.billingAddress1 = sqlReader[dataExport.getDataMappingFieldAlias("billingAddress1")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingAddress2") && sqlReader[dataExport.getDataMappingFieldAlias("billingAddress2")] != DBNull.Value)
                            {
                                invoiceRecord.billingAddress2 = sqlReader[dataExport.getDataMappingFieldAlias("billingAddress2")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingAddress3") && sqlReader[dataExport.getDataMappingFieldAlias("billingAddress3")] != DBNull.Value)
                            {
                                invoiceRecord.billingAddress3 = sqlReader[dataExport.getDataMappingFieldAlias("billingAddress3")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingCountry") && sqlReader[dataExport.getDataMappingFieldAlias("billingCountry")] != DBNull.Value)
                            {
                                invoiceRecord.billingCountry = sqlReader[dataExport.getDataMappingFieldAlias("billingCountry")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingStateProvince") && sqlReader[dataExport.getDataMappingFieldAlias("billingStateProvince")] != DBNull.Value)
                            {
                                invoiceRecord.billingStateProvince = sqlReader[dataExport.getDataMappingFieldAlias("billingStateProvince")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("comment") && sqlReader[dataExport.getDataMappingFieldAlias("comment")] != DBNull.Value)
                            {
                                invoiceRecord.comment = sqlReader[dataExport.getDataMappingFieldAlias("comment")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("creationDate") && sqlReader[dataExport.getDataMappingFieldAlias("creationDate")] != DBNull.Value)
                            {
                                // creationDate follows the same numeric-only rule as invoiceDate.
                                // It gets no DateTime conversion in this branch.
                                invoiceRecord.creationDate = Convert.ToInt64(sqlReader[dataExport.getDataMappingFieldAlias("creationDate")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("currencyCode") && sqlReader[dataExport.getDataMappingFieldAlias("currencyCode")] != DBNull.Value)
                            {
                                invoiceRecord.currencyCode = sqlReader[dataExport.getDataMappingFieldAlias("currencyCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("customerReference") && sqlReader[dataExport.getDataMappingFieldAlias("customerReference")] != DBNull.Value)
                            {
                                invoiceRecord.customerReference = sqlReader[dataExport.getDataMappingFieldAlias("customerReference")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryAddress1") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryAddress1")] != DBNull.Value)
                            {
                                invoiceRecord.deliveryAddress1 = sqlReader[dataExport.getDataMappingFieldAlias("deliveryAddress1")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryAddress2") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryAddress2")] != DBNull.Value)
                            {
                                invoiceRecord.deliveryAddress2 = sqlReader[dataExport.getDataMappingFieldAlias("deliveryAddress2")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryAddress3") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryAddress3")] != DBNull.Value)
                            {
                                invoiceRecord.deliveryAddress3 = sqlReader[dataExport.getDataMappingFieldAlias("deliveryAddress3")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryCountry") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryCountry")] != DBNull.Value)
                            {
                                invoiceRecord.deliveryCountry = sqlReader[dataExport.getDataMappingFieldAlias("deliveryCountry")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryStateProvince") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryStateProvince")] != DBNull.Value)
                            {
                                invoiceRecord.deliveryStateProvince = sqlReader[dataExport.getDataMappingFieldAlias("deliveryStateProvince")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryContact") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryContact")] != DBNull.Value)
                            {
                                invoiceRecord.deliveryContact = sqlReader[dataExport.getDataMappingFieldAlias("deliveryContact")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryOrgName") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryOrgName")] != DBNull.Value)
                            {
                                invoiceRecord.deliveryOrgName = sqlReader[dataExport.getDataMappingFieldAlias("deliveryOrgName")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryCountryCodeISO2") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO2")] != DBNull.Value)
                            {
                                invoiceRecord.deliveryCountryCodeISO2 = sqlReader[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO2")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryCountryCodeISO3") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO3")] != DBNull.Value)
                            {
                                invoiceRecord.deliveryCountryCodeISO3 = sqlReader[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO3")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryPostcode") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryPostcode")] != DBNull.Value)
                            {
                                invoiceRecord.deliveryPostcode = sqlReader[dataExport.getDataMappingFieldAlias("deliveryPostcode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryPurchaseOrderCode") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryPurchaseOrderCode")] != DBNull.Value)
                            {
                                invoiceRecord.deliveryPurchaseOrderCode = sqlReader[dataExport.getDataMappingFieldAlias("deliveryPurchaseOrderCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingContact") && sqlReader[dataExport.getDataMappingFieldAlias("billingContact")] != DBNull.Value)
                            {
                                invoiceRecord.billingContact = sqlReader[dataExport.getDataMappingFieldAlias("billingContact")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingOrgName") && sqlReader[dataExport.getDataMappingFieldAlias("billingOrgName")] != DBNull.Value)
                            {
                                invoiceRecord.billingOrgName = sqlReader[dataExport.getDataMappingFieldAlias("billingOrgName")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingCountryCodeISO2") && sqlReader[dataExport.getDataMappingFieldAlias("billingCountryCodeISO2")] != DBNull.Value)
                            {
                                invoiceRecord.billingCountryCodeISO2 = sqlReader[dataExport.getDataMappingFieldAlias("billingCountryCodeISO2")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingCountryCodeISO3") && sqlReader[dataExport.getDataMappingFieldAlias("billingCountryCodeISO3")] != DBNull.Value)
                            {
                                invoiceRecord.billingCountryCodeISO3 = sqlReader[dataExport.getDataMappingFieldAlias("billingCountryCodeISO3")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingPostcode") && sqlReader[dataExport.getDataMappingFieldAlias("billingPostcode")] != DBNull.Value)
                            {
                                invoiceRecord.billingPostcode = sqlReader[dataExport.getDataMappingFieldAlias("billingPostcode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("expectedDeliveryDate") && sqlReader[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")] != DBNull.Value)
                            {
                                // Testing the boxed value with `is DateTime` lets this field
                                // accept either a datetime column or a number that is already in
                                // epoch milliseconds.
                                if (sqlReader[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")] is DateTime)
                                {
                                    // The difference from the epoch reference gives elapsed time.
                                    // For example, a value 36 hours after that instant yields
                                    // 129,600,000 ms.
                                    TimeSpan expectedDeliveryTSMilli = Convert.ToDateTime(sqlReader[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")]) - unix_1970_1_1;
                                    // The cast truncates toward zero, so a fractional 1.9 ms
                                    // becomes 1.
                                    invoiceRecord.expectedDeliveryDate = (long)expectedDeliveryTSMilli.TotalMilliseconds;
                                }
                                else
                                {
                                    // Non-DateTime values go through Convert.ToInt64 unchanged in
                                    // unit. A numeric string is parsed, and a decimal is rounded
                                    // to the nearest even integer.
                                    invoiceRecord.expectedDeliveryDate = Convert.ToInt64(sqlReader[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")]);
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveredDate") && sqlReader[dataExport.getDataMappingFieldAlias("deliveredDate")] != DBNull.Value)
                            {
                                // deliveredDate uses the same dual handling as
                                // expectedDeliveryDate, so either storage form of the column
                                // works.
                                if (sqlReader[dataExport.getDataMappingFieldAlias("deliveredDate")] is DateTime)
                                {
                                    TimeSpan deliveredTSMilli = Convert.ToDateTime(sqlReader[dataExport.getDataMappingFieldAlias("deliveredDate")]) - unix_1970_1_1;
                                    invoiceRecord.deliveredDate = (long)deliveredTSMilli.TotalMilliseconds;
                                }
                                else
                                {
                                    invoiceRecord.deliveredDate = Convert.ToInt64(sqlReader[dataExport.getDataMappingFieldAlias("deliveredDate")]);
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierCode") && sqlReader[dataExport.getDataMappingFieldAlias("freightCarrierCode")] != DBNull.Value)
                            {
                                invoiceRecord.freightCarrierCode = sqlReader[dataExport.getDataMappingFieldAlias("freightCarrierCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierName") && sqlReader[dataExport.getDataMappingFieldAlias("freightCarrierName")] != DBNull.Value)
                            {
                                invoiceRecord.freightCarrierName = sqlReader[dataExport.getDataMappingFieldAlias("freightCarrierName")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("freightSystemRefCode") && sqlReader[dataExport.getDataMappingFieldAlias("freightSystemRefCode")] != DBNull.Value)
                            {
                                invoiceRecord.freightSystemRefCode = sqlReader[dataExport.getDataMappingFieldAlias("freightSystemRefCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierConsignCode") && sqlReader[dataExport.getDataMappingFieldAlias("freightCarrierConsignCode")] != DBNull.Value)
                            {
                                invoiceRecord.freightCarrierConsignCode = sqlReader[dataExport.getDataMappingFieldAlias("freightCarrierConsignCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierTrackingCode") && sqlReader[dataExport.getDataMappingFieldAlias("freightCarrierTrackingCode")] != DBNull.Value)
                            {
                                invoiceRecord.freightCarrierTrackingCode = sqlReader[dataExport.getDataMappingFieldAlias("freightCarrierTrackingCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierServiceCode") && sqlReader[dataExport.getDataMappingFieldAlias("freightCarrierServiceCode")] != DBNull.Value)
                            {
                                invoiceRecord.freightCarrierServiceCode = sqlReader[dataExport.getDataMappingFieldAlias("freightCarrierServiceCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierAccountCode") && sqlReader[dataExport.getDataMappingFieldAlias("freightCarrierAccountCode")] != DBNull.Value)
                            {
                                invoiceRecord.freightCarrierAccountCode = sqlReader[dataExport.getDataMappingFieldAlias("freightCarrierAccountCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("description") && sqlReader[dataExport.getDataMappingFieldAlias("description")] != DBNull.Value)
                            {
                                invoiceRecord.description = sqlReader[dataExport.getDataMappingFieldAlias("description")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("dueDate") && sqlReader[dataExport.getDataMappingFieldAlias("dueDate")] != DBNull.Value)
                            {
                                // dueDate takes the numeric-only path, so a datetime column mapped
                                // here fails the whole request through the inner catch.
                                invoiceRecord.dueDate = Convert.ToInt64(sqlReader[dataExport.getDataMappingFieldAlias("dueDate")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("language") && sqlReader[dataExport.getDataMappingFieldAlias("language")] != DBNull.Value)
                            {
                                invoiceRecord.language = sqlReader[dataExport.getDataMappingFieldAlias("language")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("locationCode") && sqlReader[dataExport.getDataMappingFieldAlias("locationCode")] != DBNull.Value)
                            {
                                invoiceRecord.locationCode = sqlReader[dataExport.getDataMappingFieldAlias("locationCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("keyLocationID") && sqlReader[dataExport.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value)
                            {
                                invoiceRecord.keyLocationID = sqlReader[dataExport.getDataMappingFieldAlias("keyLocationID")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("locationLabel") && sqlReader[dataExport.getDataMappingFieldAlias("locationLabel")] != DBNull.Value)
                            {
                                invoiceRecord.locationLabel = sqlReader[dataExport.getDataMappingFieldAlias("locationLabel")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("locationType") && sqlReader[dataExport.getDataMappingFieldAlias("locationType")] != DBNull.Value)
                            {
                                invoiceRecord.locationType = sqlReader[dataExport.getDataMappingFieldAlias("locationType")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("salesRepCode") && sqlReader[dataExport.getDataMappingFieldAlias("salesRepCode")] != DBNull.Value)
                            {
                                invoiceRecord.salesRepCode = sqlReader[dataExport.getDataMappingFieldAlias("salesRepCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("salesRepName") && sqlReader[dataExport.getDataMappingFieldAlias("salesRepName")] != DBNull.Value)
                            {
                                invoiceRecord.salesRepName = sqlReader[dataExport.getDataMappingFieldAlias("salesRepName")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("taxNumber") && sqlReader[dataExport.getDataMappingFieldAlias("taxNumber")] != DBNull.Value)
                            {
                                invoiceRecord.taxNumber = sqlReader[dataExport.getDataMappingFieldAlias("taxNumber")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("taxRate") && sqlReader[dataExport.getDataMappingFieldAlias("taxRate")] != DBNull.Value)
                            {
                                // Rates and amounts use Convert.ToDecimal, which accepts any
                                // numeric column type. A text column is parsed with the current
                                // culture, so "1,5" and "1.5" can give different values depending
                                // on the culture the process runs under.
                                invoiceRecord.taxRate = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("taxRate")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalDiscountsExTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalDiscountsExTax")] != DBNull.Value)
                            {
                                invoiceRecord.totalDiscountsExTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalDiscountsExTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalDiscountsIncTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalDiscountsIncTax")] != DBNull.Value)
                            {
                                invoiceRecord.totalDiscountsIncTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalDiscountsIncTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalExTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalExTax")] != DBNull.Value)
                            {
                                invoiceRecord.totalExTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalExTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalExtraChargesExTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalExtraChargesExTax")] != DBNull.Value)
                            {
                                invoiceRecord.totalExtraChargesExTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalExtraChargesExTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalExtraChargesIncTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalExtraChargesIncTax")] != DBNull.Value)
                            {
                                invoiceRecord.totalExtraChargesIncTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalExtraChargesIncTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalFreightExTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalFreightExTax")] != DBNull.Value)
                            {
                                invoiceRecord.totalFreightExTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalFreightExTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalFreightIncTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalFreightIncTax")] != DBNull.Value)
                            {
                                invoiceRecord.totalFreightIncTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalFreightIncTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalIncTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalIncTax")] != DBNull.Value)
                            {
                                invoiceRecord.totalIncTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalIncTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalLeviesExTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalLeviesExTax")] != DBNull.Value)
                            {
                                invoiceRecord.totalLeviesExTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalLeviesExTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalLeviesIncTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalLeviesIncTax")] != DBNull.Value)
                            {
                                invoiceRecord.totalLeviesIncTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalLeviesIncTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalPaid") && sqlReader[dataExport.getDataMappingFieldAlias("totalPaid")] != DBNull.Value)
                            {
                                invoiceRecord.totalPaid = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalPaid")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalQuantity") && sqlReader[dataExport.getDataMappingFieldAlias("totalQuantity")] != DBNull.Value)
                            {
                                invoiceRecord.totalQuantity = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalQuantity")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalTax")] != DBNull.Value)
                            {
                                invoiceRecord.totalTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("balance") && sqlReader[dataExport.getDataMappingFieldAlias("balance")] != DBNull.Value)
                            {
                                // balance is the field whose source column the outstanding filter
                                // compares with zero. Here it is read through its alias like any
                                // other amount.
                                invoiceRecord.balance = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("balance")]);
                            }

                            // A record is added only after all its fields are set. A conversion
                            // error on any field abandons this row and, through
                            // requestProcessedOK, every earlier row as well.
                            invoiceRecord_list.Add(invoiceRecord);
                        }

                        // Stores the column list that generateColumnList builds from
                        // exportFieldMap in the configs that the closing block attaches to the
                        // document.
                        requestConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                        // Set only here, after the last row has been read without error.
                        requestProcessedOK = true;
                        // The message that carries the executed SQL is stored now. The closing
                        // block replaces it, so on success the caller sees the closing block's
                        // message instead.
                        customerAccountEnquiry.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, strSQLQuery, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception sqlEx)
                    {
                        // The exception text and the query are written to the export log only.
                        // Neither is copied into the returned document.
                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, sqlEx.Message + " query: " + strSQLQuery, DATA_SOURCE_INTERNAL_NAME);
                        // This status separates a query or read failure from the configuration
                        // errors of the outer catch. Rows read before the failure are discarded
                        // because requestProcessedOK stays false.
                        customerAccountEnquiry.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Close runs after success and after an inner failure alike. It also releases
                    // the reader, which has no Close call of its own.
                    mssqlServerConnect.Close();
                }
                //==================================================================================================//

                //==================================================================================================//
                //============== Process Back Order Records ==============
                else if (recordType == "BACKORDER")
                {
                    //declare record data list
                    backOrderRecord_list = new List<ESDRecordCustomerAccountEnquiryBackOrder>();

                    //establish connection
                    AdaptorDataSourceMSSQLServer ConnectorDataSource = ((AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource);
                    // Back orders use their own connection, built from the same four data source
                    // settings as the invoice branch. No connection is reused between branches or
                    // between calls.
                    SqlConnectionStringBuilder ConnectionStringBuilder = new SqlConnectionStringBuilder();
                    ConnectionStringBuilder.DataSource = ConnectorDataSource.dataSourceLocation;
                    ConnectionStringBuilder.InitialCatalog = ConnectorDataSource.dataSourceName;
                    ConnectionStringBuilder.UserID = ConnectorDataSource.dataSourceUserName;
                    ConnectionStringBuilder.Password = ConnectorDataSource.dataSourceUserPassword;
                    SqlConnection mssqlServerConnect = new SqlConnection(ConnectionStringBuilder.ConnectionString);
                    // The connection opens before the back order query is assembled. A connection
                    // failure therefore goes straight to the outer catch, and no back order SQL is
                    // logged.
                    mssqlServerConnect.Open();

                    //set Date clause
                    string strWhereDateClause = "";
                    // Back orders are filtered, and later sorted, by backOrderDate only when it is
                    // mapped. Without that mapping, back orders of any date are returned.
                    if (dataExport.exportFieldMap.ContainsKey("backOrderDate"))
                    {
                        strWhereDateClause = setAccountingRecordDateClause(beginDate, endDate, dataExport.getDataMappingSourceField("backOrderDate")) + " ";
                    }

                    //check for Key Record IDs
                    if (!string.IsNullOrWhiteSpace(keyRecordIDs) && dataExport.exportFieldMap.ContainsKey("keyBackOrderID"))
                    {
                        List<string> backOrderIDList = new List<string>();
                        // Splitting works as for invoices: empty pieces are dropped and each piece
                        // is decoded after the split. "B1,B%202" becomes the literals 'B1' and 'B
                        // 2'.
                        string[] backOrderIDs_array = keyRecordIDs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                        foreach (string backOrderID in backOrderIDs_array)
                        {
                            //URL Decode string and add quote token
                            string strBackOrderID = "'" + System.Web.HttpUtility.UrlDecode(backOrderID).Replace("'", "''") + "'";

                            backOrderIDList.Add(strBackOrderID);
                        }

                        // The guard keeps an all-comma keyRecordIDs from producing an empty IN()
                        // list.
                        if (backOrderIDList.Count > 0)
                        {
                            // Requested IDs are matched against the keyBackOrderID source column.
                            strWhereDateClause += " AND " + dataExport.getDataMappingSourceField("keyBackOrderID") + " IN(" + string.Join(",", backOrderIDList) + ") ";
                        }
                    }

                    // Only two search types are recognised here. customerreference, which the
                    // invoice branch supports, adds nothing for back orders, and searchString is
                    // then ignored.
                    if (!string.IsNullOrWhiteSpace(searchType))
                    {
                        if (searchType.ToLower() == "referencerecordid" && dataExport.exportFieldMap.ContainsKey("backOrderID"))
                        {
                            // referencerecordid matches the search text anywhere inside
                            // backOrderID. A blank search turns into LIKE '%%', which keeps every
                            // row with a non-null backOrderID.
                            strWhereDateClause += " AND " + dataExport.getDataMappingSourceField("backOrderID") + " LIKE '%" + (!string.IsNullOrWhiteSpace(searchString) ? searchString.Replace("'", "''") : "") + "%' ";
                        }
                        else if (searchType.ToLower() == "orderid" && dataExport.exportFieldMap.ContainsKey("referenceNumber") && dataExport.exportFieldMap.ContainsKey("referenceType"))
                        {
                            // orderid finds back orders linked to a sales order. The reference
                            // number must contain the search text, and the reference type must
                            // equal RECORD_LINE_TYPE_ORDER_SALE.
                            strWhereDateClause += " AND " + dataExport.getDataMappingSourceField("referenceNumber") + " LIKE '%" + (!string.IsNullOrWhiteSpace(searchString) ? searchString.Replace("'", "''") : "") + "%' AND " + dataExport.getDataMappingSourceField("referenceType") + " = '" + ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE + "'";
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(searchString) && dataExport.exportFieldMap.ContainsKey("backOrderNumber"))
                        {
                            // With no searchType, the search text is matched inside
                            // backOrderNumber, with quotes doubled.
                            strWhereDateClause += " AND " + dataExport.getDataMappingSourceField("backOrderNumber") + " LIKE '%" + searchString.Replace("'", "''") + "%' ";
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(outstandingRecords) && outstandingRecords.ToUpper() == "TRUE")
                    {
                        if (!string.IsNullOrWhiteSpace(outstandingRecords) && dataExport.exportFieldMap.ContainsKey("balance"))
                        {
                            // The outstanding filter keeps back orders whose balance column is
                            // above zero. It needs outstandingRecords to read TRUE and balance to
                            // be mapped.
                            strWhereDateClause += " AND " + dataExport.getDataMappingSourceField("balance") + " > 0 ";
                        }
                    }

                    //Paginate records
                    string strLimitClause = "";
                    if (numberOfRecords > 0)
                    {
                        int recordOffset = 0;
                        if (pageNumber > 1)
                        {
                            // Page 2 with 50 records per page gives an offset of 50, so the clause
                            // becomes OFFSET 50 ROWS FETCH NEXT 50 ROWS ONLY.
                            recordOffset = (pageNumber - 1) * numberOfRecords;
                        }
                        // As in the invoice branch, this paging text needs an ORDER BY: either the
                        // backOrderDate sort below or one written into the template.
                        strLimitClause = " OFFSET " + recordOffset + " ROWS FETCH NEXT " + numberOfRecords + " ROWS ONLY ";
                    }

                    //sort by date
                    string strOrderByClause = "";
                    if (dataExport.exportFieldMap.ContainsKey("backOrderDate"))
                    {
                        // Back orders are returned newest first by their mapped date column.
                        strOrderByClause = " ORDER BY " + dataExport.getDataMappingSourceField("backOrderDate") + " DESC ";
                    }

                    //Replace SQL Query parameters
                    string strSQLQuery = dataExport.builtDataQuery.Replace("{keyCustomerAccountID}", keyCustomerAccountID.Replace("'", "''")).Replace("{recordType}", recordType).Replace("{pageNumber}", pageNumber.ToString()).Replace("{numberOfRecords}", numberOfRecords.ToString()).Replace("{orderByClause}", strOrderByClause).Replace("{limitClause}", strLimitClause).Replace("{whereClause}", strWhereDateClause);

                    // The logged text is the query after placeholder substitution and before any
                    // JSON evaluation.
                    Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "SQL: " + strSQLQuery);

                    //==== JSON function handling
                    if (strSQLQuery.Trim().Contains("==JSON-FUNC-EVAL=="))
                    {
                        //load request param variables and other 
                        JToken requestParams = UtilsDataParserWebServiceJSON.getRequestParams();
                        // The parameter set is the same as in the invoice branch, except that
                        // recordType carries BACKORDER. Expressions written for several record
                        // types can branch on it.
                        requestParams["keyCustomerAccountID"] = keyCustomerAccountID.Replace("'", "''");
                        requestParams["keyCustomerAccountIDRaw"] = keyCustomerAccountID;
                        requestParams["recordType"] = recordType;
                        requestParams["pageNumber"] = pageNumber.ToString();
                        requestParams["numberOfRecords"] = numberOfRecords.ToString();
                        requestParams["beginDate"] = beginDate.ToString();
                        requestParams["endDate"] = endDate.ToString();
                        requestParams["orderByClause"] = !string.IsNullOrWhiteSpace(strOrderByClause) ? strOrderByClause.ToString() : "";
                        requestParams["outstandingRecords"] = outstandingRecords != null && outstandingRecords.ToUpper() == "TRUE" ? "true" : "false";
                        requestParams["searchString"] = !string.IsNullOrWhiteSpace(searchString) ? searchString.ToString() : "";
                        requestParams["keyRecordIDs"] = !string.IsNullOrWhiteSpace(keyRecordIDs) ? keyRecordIDs.ToString() : "";
                        requestParams["searchType"] = !string.IsNullOrWhiteSpace(searchType) ? searchType.ToString() : "";

                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "SQL to evaluate: " + strSQLQuery + "\nRequest Parameters:\n" + requestParams.ToString());
                        //do JSON expression evaluation
                        strSQLQuery = UtilsDataParserWebServiceJSON.evaluateJSONExpression(strSQLQuery.Trim(), requestParams, 0, 0, pageNumber);
                        // The evaluated text replaces the query entirely. The back order WHERE
                        // text survives only if the evaluated expression keeps it.
                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "Evaluated SQL: " + strSQLQuery);
                    }

                    // Executing and reading are guarded separately so that they report a data
                    // source processing error instead of a configuration error.
                    try
                    {
                        SqlCommand sqlCommand = new SqlCommand(strSQLQuery, mssqlServerConnect);
                        SqlDataReader sqlReader = sqlCommand.ExecuteReader();

                        // Each row becomes a back order record, and rows are kept in query order.
                        while (sqlReader.Read())
                        {
                            backOrderRecord = new ESDRecordCustomerAccountEnquiryBackOrder();

                            // The same guard applies to every field: it must be mapped, and its
                            // aliased column must be present in the result and not NULL.
                            if (dataExport.exportFieldMap.ContainsKey("keyCustomerAccountID") && sqlReader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")] != DBNull.Value)
                            {
                                backOrderRecord.keyCustomerAccountID = sqlReader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("referenceNumber") && sqlReader[dataExport.getDataMappingFieldAlias("referenceNumber")] != DBNull.Value)
                            {
                                backOrderRecord.referenceNumber = sqlReader[dataExport.getDataMappingFieldAlias("referenceNumber")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("customerReference") && sqlReader[dataExport.getDataMappingFieldAlias("customerReference")] != DBNull.Value)
                            {
                                backOrderRecord.customerReference = sqlReader[dataExport.getDataMappingFieldAlias("customerReference")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("backOrderID") && sqlReader[dataExport.getDataMappingFieldAlias("backOrderID")] != DBNull.Value)
                            {
                                backOrderRecord.backOrderID = sqlReader[dataExport.getDataMappingFieldAlias("backOrderID")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("referenceType") && sqlReader[dataExport.getDataMappingFieldAlias("referenceType")] != DBNull.Value)
                            {
                                backOrderRecord.referenceType = sqlReader[dataExport.getDataMappingFieldAlias("referenceType")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("keyBackOrderID") && sqlReader[dataExport.getDataMappingFieldAlias("keyBackOrderID")] != DBNull.Value)
                            {
                                // keyBackOrderID is the column that keyRecordIDs filters on, read
                                // here as text.
                                backOrderRecord.keyBackOrderID = sqlReader[dataExport.getDataMappingFieldAlias("keyBackOrderID")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("referenceKeyID") && sqlReader[dataExport.getDataMappingFieldAlias("referenceKeyID")] != DBNull.Value)
                            {
                                backOrderRecord.referenceKeyID = sqlReader[dataExport.getDataMappingFieldAlias("referenceKeyID")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("customerAccountCode") && sqlReader[dataExport.getDataMappingFieldAlias("customerAccountCode")] != DBNull.Value)
                            {
                                backOrderRecord.customerAccountCode = sqlReader[dataExport.getDataMappingFieldAlias("customerAccountCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("backOrderDate") && sqlReader[dataExport.getDataMappingFieldAlias("backOrderDate")] != DBNull.Value)
                            {
                                // backOrderDate must be numeric, because a datetime value makes
                                // Convert.ToInt64 throw and fails the request. This branch has no
                                // DateTime conversion for any field.
                                backOrderRecord.backOrderDate = Convert.ToInt64(sqlReader[dataExport.getDataMappingFieldAlias("backOrderDate")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("backOrderNumber") && sqlReader[dataExport.getDataMappingFieldAlias("backOrderNumber")] != DBNull.Value)
                            {
                                backOrderRecord.backOrderNumber = sqlReader[dataExport.getDataMappingFieldAlias("backOrderNumber")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingAddress1") && sqlReader[dataExport.getDataMappingFieldAlias("billingAddress1")] != DBNull.Value)
                            {
                                backOrderRecord.billingAddress1 = sqlReader[dataExport.getDataMappingFieldAlias("billingAddress1")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingAddress2") && sqlReader[dataExport.getDataMappingFieldAlias("billingAddress2")] != DBNull.Value)
                            {
                                backOrderRecord.billingAddress2 = sqlReader[dataExport.getDataMappingFieldAlias("billingAddress2")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingAddress3") && sqlReader[dataExport.getDataMappingFieldAlias("billingAddress3")] != DBNull.Value)
                            {
                                backOrderRecord.billingAddress3 = sqlReader[dataExport.getDataMappingFieldAlias("billingAddress3")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingCountry") && sqlReader[dataExport.getDataMappingFieldAlias("billingCountry")] != DBNull.Value)
                            {
                                backOrderRecord.billingCountry = sqlReader[dataExport.getDataMappingFieldAlias("billingCountry")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingStateProvince") && sqlReader[dataExport.getDataMappingFieldAlias("billingStateProvince")] != DBNull.Value)
                            {
                                backOrderRecord.billingStateProvince = sqlReader[dataExport.getDataMappingFieldAlias("billingStateProvince")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("comment") && sqlReader[dataExport.getDataMappingFieldAlias("comment")] != DBNull.Value)
                            {
                                backOrderRecord.comment = sqlReader[dataExport.getDataMappingFieldAlias("comment")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("creationDate") && sqlReader[dataExport.getDataMappingFieldAlias("creationDate")] != DBNull.Value)
                            {
                                // creationDate has the same numeric-only rule for back orders.
                                backOrderRecord.creationDate = Convert.ToInt64(sqlReader[dataExport.getDataMappingFieldAlias("creationDate")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("currencyCode") && sqlReader[dataExport.getDataMappingFieldAlias("currencyCode")] != DBNull.Value)
                            {
                                backOrderRecord.currencyCode = sqlReader[dataExport.getDataMappingFieldAlias("currencyCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryAddress1") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryAddress1")] != DBNull.Value)
                            {
                                backOrderRecord.deliveryAddress1 = sqlReader[dataExport.getDataMappingFieldAlias("deliveryAddress1")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryAddress2") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryAddress2")] != DBNull.Value)
                            {
                                backOrderRecord.deliveryAddress2 = sqlReader[dataExport.getDataMappingFieldAlias("deliveryAddress2")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryAddress3") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryAddress3")] != DBNull.Value)
                            {
                                backOrderRecord.deliveryAddress3 = sqlReader[dataExport.getDataMappingFieldAlias("deliveryAddress3")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryCountry") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryCountry")] != DBNull.Value)
                            {
                                backOrderRecord.deliveryCountry = sqlReader[dataExport.getDataMappingFieldAlias("deliveryCountry")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryStateProvince") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryStateProvince")] != DBNull.Value)
                            {
                                backOrderRecord.deliveryStateProvince = sqlReader[dataExport.getDataMappingFieldAlias("deliveryStateProvince")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryContact") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryContact")] != DBNull.Value)
                            {
                                backOrderRecord.deliveryContact = sqlReader[dataExport.getDataMappingFieldAlias("deliveryContact")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryOrgName") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryOrgName")] != DBNull.Value)
                            {
                                backOrderRecord.deliveryOrgName = sqlReader[dataExport.getDataMappingFieldAlias("deliveryOrgName")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryCountryCodeISO2") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO2")] != DBNull.Value)
                            {
                                backOrderRecord.deliveryCountryCodeISO2 = sqlReader[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO2")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryCountryCodeISO3") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO3")] != DBNull.Value)
                            {
                                backOrderRecord.deliveryCountryCodeISO3 = sqlReader[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO3")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryPostcode") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryPostcode")] != DBNull.Value)
                            {
                                backOrderRecord.deliveryPostcode = sqlReader[dataExport.getDataMappingFieldAlias("deliveryPostcode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryPurchaseOrderCode") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryPurchaseOrderCode")] != DBNull.Value)
                            {
                                backOrderRecord.deliveryPurchaseOrderCode = sqlReader[dataExport.getDataMappingFieldAlias("deliveryPurchaseOrderCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingContact") && sqlReader[dataExport.getDataMappingFieldAlias("billingContact")] != DBNull.Value)
                            {
                                backOrderRecord.billingContact = sqlReader[dataExport.getDataMappingFieldAlias("billingContact")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingOrgName") && sqlReader[dataExport.getDataMappingFieldAlias("billingOrgName")] != DBNull.Value)
                            {
                                backOrderRecord.billingOrgName = sqlReader[dataExport.getDataMappingFieldAlias("billingOrgName")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingCountryCodeISO2") && sqlReader[dataExport.getDataMappingFieldAlias("billingCountryCodeISO2")] != DBNull.Value)
                            {
                                backOrderRecord.billingCountryCodeISO2 = sqlReader[dataExport.getDataMappingFieldAlias("billingCountryCodeISO2")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingCountryCodeISO3") && sqlReader[dataExport.getDataMappingFieldAlias("billingCountryCodeISO3")] != DBNull.Value)
                            {
                                backOrderRecord.billingCountryCodeISO3 = sqlReader[dataExport.getDataMappingFieldAlias("billingCountryCodeISO3")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingPostcode") && sqlReader[dataExport.getDataMappingFieldAlias("billingPostcode")] != DBNull.Value)
                            {
                                backOrderRecord.billingPostcode = sqlReader[dataExport.getDataMappingFieldAlias("billingPostcode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("description") && sqlReader[dataExport.getDataMappingFieldAlias("description")] != DBNull.Value)
                            {
                                backOrderRecord.description = sqlReader[dataExport.getDataMappingFieldAlias("description")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("dueDate") && sqlReader[dataExport.getDataMappingFieldAlias("dueDate")] != DBNull.Value)
                            {
                                // dueDate is numeric-only in this branch too.
                                backOrderRecord.dueDate = Convert.ToInt64(sqlReader[dataExport.getDataMappingFieldAlias("dueDate")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("language") && sqlReader[dataExport.getDataMappingFieldAlias("language")] != DBNull.Value)
                            {
                                backOrderRecord.language = sqlReader[dataExport.getDataMappingFieldAlias("language")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("locationCode") && sqlReader[dataExport.getDataMappingFieldAlias("locationCode")] != DBNull.Value)
                            {
                                backOrderRecord.locationCode = sqlReader[dataExport.getDataMappingFieldAlias("locationCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("keyLocationID") && sqlReader[dataExport.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value)
                            {
                                backOrderRecord.keyLocationID = sqlReader[dataExport.getDataMappingFieldAlias("keyLocationID")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("locationLabel") && sqlReader[dataExport.getDataMappingFieldAlias("locationLabel")] != DBNull.Value)
                            {
                                backOrderRecord.locationLabel = sqlReader[dataExport.getDataMappingFieldAlias("locationLabel")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("locationType") && sqlReader[dataExport.getDataMappingFieldAlias("locationType")] != DBNull.Value)
                            {
                                backOrderRecord.locationType = sqlReader[dataExport.getDataMappingFieldAlias("locationType")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("salesRepCode") && sqlReader[dataExport.getDataMappingFieldAlias("salesRepCode")] != DBNull.Value)
                            {
                                backOrderRecord.salesRepCode = sqlReader[dataExport.getDataMappingFieldAlias("salesRepCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("salesRepName") && sqlReader[dataExport.getDataMappingFieldAlias("salesRepName")] != DBNull.Value)
                            {
                                backOrderRecord.salesRepName = sqlReader[dataExport.getDataMappingFieldAlias("salesRepName")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("taxNumber") && sqlReader[dataExport.getDataMappingFieldAlias("taxNumber")] != DBNull.Value)
                            {
                                backOrderRecord.taxNumber = sqlReader[dataExport.getDataMappingFieldAlias("taxNumber")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("taxRate") && sqlReader[dataExport.getDataMappingFieldAlias("taxRate")] != DBNull.Value)
                            {
                                // Back order amounts and rates are decimals converted with
                                // Convert.ToDecimal. A non-numeric text value throws
                                // FormatException and fails the whole page.
                                backOrderRecord.taxRate = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("taxRate")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalDiscountsExTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalDiscountsExTax")] != DBNull.Value)
                            {
                                backOrderRecord.totalDiscountsExTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalDiscountsExTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalDiscountsIncTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalDiscountsIncTax")] != DBNull.Value)
                            {
                                backOrderRecord.totalDiscountsIncTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalDiscountsIncTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalExTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalExTax")] != DBNull.Value)
                            {
                                backOrderRecord.totalExTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalExTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalExtraChargesExTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalExtraChargesExTax")] != DBNull.Value)
                            {
                                backOrderRecord.totalExtraChargesExTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalExtraChargesExTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalExtraChargesIncTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalExtraChargesIncTax")] != DBNull.Value)
                            {
                                backOrderRecord.totalExtraChargesIncTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalExtraChargesIncTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalFreightExTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalFreightExTax")] != DBNull.Value)
                            {
                                backOrderRecord.totalFreightExTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalFreightExTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalFreightIncTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalFreightIncTax")] != DBNull.Value)
                            {
                                backOrderRecord.totalFreightIncTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalFreightIncTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalIncTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalIncTax")] != DBNull.Value)
                            {
                                backOrderRecord.totalIncTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalIncTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalLeviesExTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalLeviesExTax")] != DBNull.Value)
                            {
                                backOrderRecord.totalLeviesExTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalLeviesExTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalLeviesIncTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalLeviesIncTax")] != DBNull.Value)
                            {
                                backOrderRecord.totalLeviesIncTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalLeviesIncTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalPaid") && sqlReader[dataExport.getDataMappingFieldAlias("totalPaid")] != DBNull.Value)
                            {
                                backOrderRecord.totalPaid = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalPaid")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalQuantity") && sqlReader[dataExport.getDataMappingFieldAlias("totalQuantity")] != DBNull.Value)
                            {
                                backOrderRecord.totalQuantity = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalQuantity")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalTax")] != DBNull.Value)
                            {
                                backOrderRecord.totalTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("balance") && sqlReader[dataExport.getDataMappingFieldAlias("balance")] != DBNull.Value)
                            {
                                // The balance read here comes from the same mapped field that the
                                // outstanding filter compares with zero.
                                backOrderRecord.balance = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("balance")]);
                            }

                            // The record is added only after all its fields have been set.
                            backOrderRecord_list.Add(backOrderRecord);
                        }

                        // Only one branch runs per call, so this is the sole Add of dataFields.
                        requestConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                        requestProcessedOK = true;
                        // This success message is replaced later by the closing block.
                        customerAccountEnquiry.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, strSQLQuery, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception sqlEx)
                    {
                        // The failure is logged together with the query. The document keeps its
                        // initial message.
                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, sqlEx.Message + " query: " + strSQLQuery, DATA_SOURCE_INTERNAL_NAME);
                        // Back order rows read before the failure are dropped, because
                        // requestProcessedOK stays false.
                        customerAccountEnquiry.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // The connection closes after both the success path and the inner failure
                    // path.
                    mssqlServerConnect.Close();
                }
                //==================================================================================================//

                //==================================================================================================//
                //============== Process Order Sale Records ==============
                else if (recordType == "ORDER_SALE")
                {
                    //declare record data list
                    orderSaleRecord_list = new List<ESDRecordCustomerAccountEnquiryOrderSale>();

                    //establish connection
                    AdaptorDataSourceMSSQLServer ConnectorDataSource = ((AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource);
                    // Sales orders get a fresh connection built from the data source settings,
                    // just as the other branches do.
                    SqlConnectionStringBuilder ConnectionStringBuilder = new SqlConnectionStringBuilder();
                    ConnectionStringBuilder.DataSource = ConnectorDataSource.dataSourceLocation;
                    ConnectionStringBuilder.InitialCatalog = ConnectorDataSource.dataSourceName;
                    ConnectionStringBuilder.UserID = ConnectorDataSource.dataSourceUserName;
                    ConnectionStringBuilder.Password = ConnectorDataSource.dataSourceUserPassword;
                    SqlConnection mssqlServerConnect = new SqlConnection(ConnectionStringBuilder.ConnectionString);
                    // Opening first means a login or network failure is reported as incorrect
                    // configuration before any order SQL is built.
                    mssqlServerConnect.Open();

                    //set Date clause
                    string strWhereDateClause = "";
                    // Sales orders are filtered and sorted by orderDate only when that field is
                    // mapped.
                    if (dataExport.exportFieldMap.ContainsKey("orderDate"))
                    {
                        strWhereDateClause = setAccountingRecordDateClause(beginDate, endDate, dataExport.getDataMappingSourceField("orderDate")) + " ";
                    }

                    //check for Key Record IDs
                    if (!string.IsNullOrWhiteSpace(keyRecordIDs) && dataExport.exportFieldMap.ContainsKey("keyOrderSaleID"))
                    {
                        List<string> orderSaleIDList = new List<string>();
                        // The ID list is split on commas with empty pieces dropped. Each piece is
                        // URL-decoded and quoted, so "S%2B1" becomes 'S+1'.
                        string[] orderSaleIDs_array = keyRecordIDs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                        foreach (string orderSaleID in orderSaleIDs_array)
                        {
                            //URL Decode string and add quote token
                            string strOrderSaleID = "'" + System.Web.HttpUtility.UrlDecode(orderSaleID).Replace("'", "''") + "'";

                            orderSaleIDList.Add(strOrderSaleID);
                        }

                        // An all-comma input leaves the list empty, and no IN clause is added.
                        if (orderSaleIDList.Count > 0)
                        {
                            // Requested IDs are matched against the keyOrderSaleID source column.
                            strWhereDateClause += " AND " + dataExport.getDataMappingSourceField("keyOrderSaleID") + " IN(" + string.Join(",", orderSaleIDList) + ") ";
                        }
                    }

                    // For sales orders, the second search type is invoiceid instead of orderid.
                    // The search goes the other way, to orders whose reference points at an
                    // invoice.
                    if (!string.IsNullOrWhiteSpace(searchType))
                    {
                        if (searchType.ToLower() == "referencerecordid" && dataExport.exportFieldMap.ContainsKey("orderID"))
                        {
                            // referencerecordid matches inside orderID. A blank search keeps every
                            // row with a non-null orderID.
                            strWhereDateClause += " AND " + dataExport.getDataMappingSourceField("orderID") + " LIKE '%" + (!string.IsNullOrWhiteSpace(searchString) ? searchString.Replace("'", "''") : "") + "%' ";
                        }
                        else if (searchType.ToLower() == "invoiceid" && dataExport.exportFieldMap.ContainsKey("referenceNumber") && dataExport.exportFieldMap.ContainsKey("referenceType"))
                        {
                            // invoiceid requires the reference number to contain the search text
                            // and the reference type to equal RECORD_LINE_TYPE_INVOICE. Both
                            // fields must be mapped.
                            strWhereDateClause += " AND " + dataExport.getDataMappingSourceField("referenceNumber") + " LIKE '%" + (!string.IsNullOrWhiteSpace(searchString) ? searchString.Replace("'", "''") : "") + "%' AND " + dataExport.getDataMappingSourceField("referenceType") + " = '" + ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_INVOICE + "'";
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(searchString) && dataExport.exportFieldMap.ContainsKey("orderNumber"))
                        {
                            // With no searchType, the search matches inside orderNumber, provided
                            // it is mapped.
                            strWhereDateClause += " AND " + dataExport.getDataMappingSourceField("orderNumber") + " LIKE '%" + searchString.Replace("'", "''") + "%' ";
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(outstandingRecords) && outstandingRecords.ToUpper() == "TRUE")
                    {
                        if (!string.IsNullOrWhiteSpace(outstandingRecords) && dataExport.exportFieldMap.ContainsKey("balance"))
                        {
                            // With outstandingRecords set to TRUE and balance mapped, only orders
                            // with a balance above zero remain.
                            strWhereDateClause += " AND " + dataExport.getDataMappingSourceField("balance") + " > 0 ";
                        }
                    }

                    //Paginate records
                    string strLimitClause = "";
                    if (numberOfRecords > 0)
                    {
                        int recordOffset = 0;
                        if (pageNumber > 1)
                        {
                            // Page 4 with 25 records per page skips 75 rows and returns rows 76 to
                            // 100.
                            recordOffset = (pageNumber - 1) * numberOfRecords;
                        }
                        // This paging text needs an ORDER BY, either from orderDate below or from
                        // the template.
                        strLimitClause = " OFFSET " + recordOffset + " ROWS FETCH NEXT " + numberOfRecords + " ROWS ONLY ";
                    }

                    //sort by date
                    string strOrderByClause = "";
                    if (dataExport.exportFieldMap.ContainsKey("orderDate"))
                    {
                        // Orders are returned newest first by the mapped orderDate column.
                        strOrderByClause = " ORDER BY " + dataExport.getDataMappingSourceField("orderDate") + " DESC ";
                    }

                    //Replace SQL Query parameters
                    string strSQLQuery = dataExport.builtDataQuery.Replace("{keyCustomerAccountID}", keyCustomerAccountID.Replace("'", "''")).Replace("{recordType}", recordType).Replace("{pageNumber}", pageNumber.ToString()).Replace("{numberOfRecords}", numberOfRecords.ToString()).Replace("{orderByClause}", strOrderByClause).Replace("{limitClause}", strLimitClause).Replace("{whereClause}", strWhereDateClause);

                    // The logged query is the template with all seven placeholders replaced.
                    Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "SQL: " + strSQLQuery);

                    //==== JSON function handling
                    if (strSQLQuery.Trim().Contains("==JSON-FUNC-EVAL=="))
                    {
                        //load request param variables and other 
                        JToken requestParams = UtilsDataParserWebServiceJSON.getRequestParams();
                        // The same request parameters are passed here, with recordType set to
                        // ORDER_SALE.
                        requestParams["keyCustomerAccountID"] = keyCustomerAccountID.Replace("'", "''");
                        requestParams["keyCustomerAccountIDRaw"] = keyCustomerAccountID;
                        requestParams["recordType"] = recordType;
                        requestParams["pageNumber"] = pageNumber.ToString();
                        requestParams["numberOfRecords"] = numberOfRecords.ToString();
                        requestParams["beginDate"] = beginDate.ToString();
                        requestParams["endDate"] = endDate.ToString();
                        requestParams["orderByClause"] = !string.IsNullOrWhiteSpace(strOrderByClause) ? strOrderByClause.ToString() : "";
                        requestParams["outstandingRecords"] = outstandingRecords != null && outstandingRecords.ToUpper() == "TRUE" ? "true" : "false";
                        requestParams["searchString"] = !string.IsNullOrWhiteSpace(searchString) ? searchString.ToString() : "";
                        requestParams["keyRecordIDs"] = !string.IsNullOrWhiteSpace(keyRecordIDs) ? keyRecordIDs.ToString() : "";
                        requestParams["searchType"] = !string.IsNullOrWhiteSpace(searchType) ? searchType.ToString() : "";

                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "SQL to evaluate: " + strSQLQuery + "\nRequest Parameters:\n" + requestParams.ToString());
                        //do JSON expression evaluation
                        strSQLQuery = UtilsDataParserWebServiceJSON.evaluateJSONExpression(strSQLQuery.Trim(), requestParams, 0, 0, pageNumber);
                        // The evaluated query is logged before it is executed, so a failed
                        // execution can be matched with this log line.
                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "Evaluated SQL: " + strSQLQuery);
                    }

                    try
                    {
                        SqlCommand sqlCommand = new SqlCommand(strSQLQuery, mssqlServerConnect);
                        // The reader reads the first result set of the evaluated or substituted
                        // query.
                        SqlDataReader sqlReader = sqlCommand.ExecuteReader();

                        // Rows are kept in query order, which is newest first when orderDate is
                        // mapped and no evaluated expression changed the ordering.
                        while (sqlReader.Read())
                        {
                            orderSaleRecord = new ESDRecordCustomerAccountEnquiryOrderSale();

                            // Every order field follows the same mapped-and-not-NULL guard, and a
                            // mapped alias missing from the result fails the request.
                            if (dataExport.exportFieldMap.ContainsKey("keyCustomerAccountID") && sqlReader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")] != DBNull.Value)
                            {
                                orderSaleRecord.keyCustomerAccountID = sqlReader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("referenceNumber") && sqlReader[dataExport.getDataMappingFieldAlias("referenceNumber")] != DBNull.Value)
                            {
                                orderSaleRecord.referenceNumber = sqlReader[dataExport.getDataMappingFieldAlias("referenceNumber")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("customerReference") && sqlReader[dataExport.getDataMappingFieldAlias("customerReference")] != DBNull.Value)
                            {
                                orderSaleRecord.customerReference = sqlReader[dataExport.getDataMappingFieldAlias("customerReference")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("orderID") && sqlReader[dataExport.getDataMappingFieldAlias("orderID")] != DBNull.Value)
                            {
                                // orderID is the column that referencerecordid searches.
                                // keyOrderSaleID, a few fields below, is the column that
                                // keyRecordIDs filters on.
                                orderSaleRecord.orderID = sqlReader[dataExport.getDataMappingFieldAlias("orderID")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("referenceType") && sqlReader[dataExport.getDataMappingFieldAlias("referenceType")] != DBNull.Value)
                            {
                                orderSaleRecord.referenceType = sqlReader[dataExport.getDataMappingFieldAlias("referenceType")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("keyOrderSaleID") && sqlReader[dataExport.getDataMappingFieldAlias("keyOrderSaleID")] != DBNull.Value)
                            {
                                orderSaleRecord.keyOrderSaleID = sqlReader[dataExport.getDataMappingFieldAlias("keyOrderSaleID")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("referenceKeyID") && sqlReader[dataExport.getDataMappingFieldAlias("referenceKeyID")] != DBNull.Value)
                            {
                                orderSaleRecord.referenceKeyID = sqlReader[dataExport.getDataMappingFieldAlias("referenceKeyID")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("customerAccountCode") && sqlReader[dataExport.getDataMappingFieldAlias("customerAccountCode")] != DBNull.Value)
                            {
                                orderSaleRecord.customerAccountCode = sqlReader[dataExport.getDataMappingFieldAlias("customerAccountCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("orderDate") && sqlReader[dataExport.getDataMappingFieldAlias("orderDate")] != DBNull.Value)
                            {
                                // orderDate must be numeric epoch milliseconds. A datetime column
                                // mapped here throws during conversion.
                                orderSaleRecord.orderDate = Convert.ToInt64(sqlReader[dataExport.getDataMappingFieldAlias("orderDate")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("orderNumber") && sqlReader[dataExport.getDataMappingFieldAlias("orderNumber")] != DBNull.Value)
                            {
                                orderSaleRecord.orderNumber = sqlReader[dataExport.getDataMappingFieldAlias("orderNumber")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingAddress1") && sqlReader[dataExport.getDataMappingFieldAlias("billingAddress1")] != DBNull.Value)
                            {
                                orderSaleRecord.billingAddress1 = sqlReader[dataExport.getDataMappingFieldAlias("billingAddress1")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingAddress2") && sqlReader[dataExport.getDataMappingFieldAlias("billingAddress2")] != DBNull.Value)
                            {
                                orderSaleRecord.billingAddress2 = sqlReader[dataExport.getDataMappingFieldAlias("billingAddress2")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingAddress3") && sqlReader[dataExport.getDataMappingFieldAlias("billingAddress3")] != DBNull.Value)
                            {
                                orderSaleRecord.billingAddress3 = sqlReader[dataExport.getDataMappingFieldAlias("billingAddress3")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingCountry") && sqlReader[dataExport.getDataMappingFieldAlias("billingCountry")] != DBNull.Value)
                            {
                                orderSaleRecord.billingCountry = sqlReader[dataExport.getDataMappingFieldAlias("billingCountry")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingStateProvince") && sqlReader[dataExport.getDataMappingFieldAlias("billingStateProvince")] != DBNull.Value)
                            {
                                orderSaleRecord.billingStateProvince = sqlReader[dataExport.getDataMappingFieldAlias("billingStateProvince")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("comment") && sqlReader[dataExport.getDataMappingFieldAlias("comment")] != DBNull.Value)
                            {
                                orderSaleRecord.comment = sqlReader[dataExport.getDataMappingFieldAlias("comment")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("creationDate") && sqlReader[dataExport.getDataMappingFieldAlias("creationDate")] != DBNull.Value)
                            {
                                // creationDate is numeric-only for sales orders, unlike the quote
                                // branch.
                                orderSaleRecord.creationDate = Convert.ToInt64(sqlReader[dataExport.getDataMappingFieldAlias("creationDate")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("currencyCode") && sqlReader[dataExport.getDataMappingFieldAlias("currencyCode")] != DBNull.Value)
                            {
                                orderSaleRecord.currencyCode = sqlReader[dataExport.getDataMappingFieldAlias("currencyCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryAddress1") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryAddress1")] != DBNull.Value)
                            {
                                orderSaleRecord.deliveryAddress1 = sqlReader[dataExport.getDataMappingFieldAlias("deliveryAddress1")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryAddress2") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryAddress2")] != DBNull.Value)
                            {
                                orderSaleRecord.deliveryAddress2 = sqlReader[dataExport.getDataMappingFieldAlias("deliveryAddress2")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryAddress3") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryAddress3")] != DBNull.Value)
                            {
                                orderSaleRecord.deliveryAddress3 = sqlReader[dataExport.getDataMappingFieldAlias("deliveryAddress3")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryCountry") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryCountry")] != DBNull.Value)
                            {
                                orderSaleRecord.deliveryCountry = sqlReader[dataExport.getDataMappingFieldAlias("deliveryCountry")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryStateProvince") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryStateProvince")] != DBNull.Value)
                            {
                                orderSaleRecord.deliveryStateProvince = sqlReader[dataExport.getDataMappingFieldAlias("deliveryStateProvince")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryContact") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryContact")] != DBNull.Value)
                            {
                                orderSaleRecord.deliveryContact = sqlReader[dataExport.getDataMappingFieldAlias("deliveryContact")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryOrgName") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryOrgName")] != DBNull.Value)
                            {
                                orderSaleRecord.deliveryOrgName = sqlReader[dataExport.getDataMappingFieldAlias("deliveryOrgName")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryCountryCodeISO2") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO2")] != DBNull.Value)
                            {
                                orderSaleRecord.deliveryCountryCodeISO2 = sqlReader[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO2")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryCountryCodeISO3") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO3")] != DBNull.Value)
                            {
                                orderSaleRecord.deliveryCountryCodeISO3 = sqlReader[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO3")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryPostcode") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryPostcode")] != DBNull.Value)
                            {
                                orderSaleRecord.deliveryPostcode = sqlReader[dataExport.getDataMappingFieldAlias("deliveryPostcode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryPurchaseOrderCode") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryPurchaseOrderCode")] != DBNull.Value)
                            {
                                orderSaleRecord.deliveryPurchaseOrderCode = sqlReader[dataExport.getDataMappingFieldAlias("deliveryPurchaseOrderCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingContact") && sqlReader[dataExport.getDataMappingFieldAlias("billingContact")] != DBNull.Value)
                            {
                                orderSaleRecord.billingContact = sqlReader[dataExport.getDataMappingFieldAlias("billingContact")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingOrgName") && sqlReader[dataExport.getDataMappingFieldAlias("billingOrgName")] != DBNull.Value)
                            {
                                orderSaleRecord.billingOrgName = sqlReader[dataExport.getDataMappingFieldAlias("billingOrgName")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingCountryCodeISO2") && sqlReader[dataExport.getDataMappingFieldAlias("billingCountryCodeISO2")] != DBNull.Value)
                            {
                                orderSaleRecord.billingCountryCodeISO2 = sqlReader[dataExport.getDataMappingFieldAlias("billingCountryCodeISO2")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingCountryCodeISO3") && sqlReader[dataExport.getDataMappingFieldAlias("billingCountryCodeISO3")] != DBNull.Value)
                            {
                                orderSaleRecord.billingCountryCodeISO3 = sqlReader[dataExport.getDataMappingFieldAlias("billingCountryCodeISO3")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingPostcode") && sqlReader[dataExport.getDataMappingFieldAlias("billingPostcode")] != DBNull.Value)
                            {
                                orderSaleRecord.billingPostcode = sqlReader[dataExport.getDataMappingFieldAlias("billingPostcode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("expectedDeliveryDate") && sqlReader[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")] != DBNull.Value)
                            {
                                // expectedDeliveryDate accepts either a datetime or a number. A
                                // datetime value is converted to milliseconds since the epoch
                                // reference.
                                if (sqlReader[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")] is DateTime)
                                {
                                    TimeSpan expectedDeliveryTSMilli = Convert.ToDateTime(sqlReader[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")]) - unix_1970_1_1;
                                    // Fractional milliseconds are dropped by the cast to long.
                                    orderSaleRecord.expectedDeliveryDate = (long)expectedDeliveryTSMilli.TotalMilliseconds;
                                }
                                else
                                {
                                    orderSaleRecord.expectedDeliveryDate = Convert.ToInt64(sqlReader[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")]);
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveredDate") && sqlReader[dataExport.getDataMappingFieldAlias("deliveredDate")] != DBNull.Value)
                            {
                                // deliveredDate uses the same dual handling, so a value 90 minutes
                                // after the epoch reference gives 5,400,000.
                                if (sqlReader[dataExport.getDataMappingFieldAlias("deliveredDate")] is DateTime)
                                {
                                    TimeSpan deliveredTSMilli = Convert.ToDateTime(sqlReader[dataExport.getDataMappingFieldAlias("deliveredDate")]) - unix_1970_1_1;
                                    orderSaleRecord.deliveredDate = (long)deliveredTSMilli.TotalMilliseconds;
                                }
                                else
                                {
                                    orderSaleRecord.deliveredDate = Convert.ToInt64(sqlReader[dataExport.getDataMappingFieldAlias("deliveredDate")]);
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierCode") && sqlReader[dataExport.getDataMappingFieldAlias("freightCarrierCode")] != DBNull.Value)
                            {
                                orderSaleRecord.freightCarrierCode = sqlReader[dataExport.getDataMappingFieldAlias("freightCarrierCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierName") && sqlReader[dataExport.getDataMappingFieldAlias("freightCarrierName")] != DBNull.Value)
                            {
                                orderSaleRecord.freightCarrierName = sqlReader[dataExport.getDataMappingFieldAlias("freightCarrierName")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("freightSystemRefCode") && sqlReader[dataExport.getDataMappingFieldAlias("freightSystemRefCode")] != DBNull.Value)
                            {
                                orderSaleRecord.freightSystemRefCode = sqlReader[dataExport.getDataMappingFieldAlias("freightSystemRefCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierConsignCode") && sqlReader[dataExport.getDataMappingFieldAlias("freightCarrierConsignCode")] != DBNull.Value)
                            {
                                orderSaleRecord.freightCarrierConsignCode = sqlReader[dataExport.getDataMappingFieldAlias("freightCarrierConsignCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierTrackingCode") && sqlReader[dataExport.getDataMappingFieldAlias("freightCarrierTrackingCode")] != DBNull.Value)
                            {
                                orderSaleRecord.freightCarrierTrackingCode = sqlReader[dataExport.getDataMappingFieldAlias("freightCarrierTrackingCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierServiceCode") && sqlReader[dataExport.getDataMappingFieldAlias("freightCarrierServiceCode")] != DBNull.Value)
                            {
                                orderSaleRecord.freightCarrierServiceCode = sqlReader[dataExport.getDataMappingFieldAlias("freightCarrierServiceCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierAccountCode") && sqlReader[dataExport.getDataMappingFieldAlias("freightCarrierAccountCode")] != DBNull.Value)
                            {
                                orderSaleRecord.freightCarrierAccountCode = sqlReader[dataExport.getDataMappingFieldAlias("freightCarrierAccountCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("description") && sqlReader[dataExport.getDataMappingFieldAlias("description")] != DBNull.Value)
                            {
                                orderSaleRecord.description = sqlReader[dataExport.getDataMappingFieldAlias("description")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("dueDate") && sqlReader[dataExport.getDataMappingFieldAlias("dueDate")] != DBNull.Value)
                            {
                                // dueDate takes no DateTime path here.
                                orderSaleRecord.dueDate = Convert.ToInt64(sqlReader[dataExport.getDataMappingFieldAlias("dueDate")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("language") && sqlReader[dataExport.getDataMappingFieldAlias("language")] != DBNull.Value)
                            {
                                orderSaleRecord.language = sqlReader[dataExport.getDataMappingFieldAlias("language")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("locationCode") && sqlReader[dataExport.getDataMappingFieldAlias("locationCode")] != DBNull.Value)
                            {
                                orderSaleRecord.locationCode = sqlReader[dataExport.getDataMappingFieldAlias("locationCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("keyLocationID") && sqlReader[dataExport.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value)
                            {
                                orderSaleRecord.keyLocationID = sqlReader[dataExport.getDataMappingFieldAlias("keyLocationID")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("locationLabel") && sqlReader[dataExport.getDataMappingFieldAlias("locationLabel")] != DBNull.Value)
                            {
                                orderSaleRecord.locationLabel = sqlReader[dataExport.getDataMappingFieldAlias("locationLabel")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("locationType") && sqlReader[dataExport.getDataMappingFieldAlias("locationType")] != DBNull.Value)
                            {
                                orderSaleRecord.locationType = sqlReader[dataExport.getDataMappingFieldAlias("locationType")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("salesRepCode") && sqlReader[dataExport.getDataMappingFieldAlias("salesRepCode")] != DBNull.Value)
                            {
                                orderSaleRecord.salesRepCode = sqlReader[dataExport.getDataMappingFieldAlias("salesRepCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("salesRepName") && sqlReader[dataExport.getDataMappingFieldAlias("salesRepName")] != DBNull.Value)
                            {
                                orderSaleRecord.salesRepName = sqlReader[dataExport.getDataMappingFieldAlias("salesRepName")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("taxNumber") && sqlReader[dataExport.getDataMappingFieldAlias("taxNumber")] != DBNull.Value)
                            {
                                orderSaleRecord.taxNumber = sqlReader[dataExport.getDataMappingFieldAlias("taxNumber")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("taxRate") && sqlReader[dataExport.getDataMappingFieldAlias("taxRate")] != DBNull.Value)
                            {
                                // Tax rates and totals are decimals, and a value that cannot be
                                // converted fails the whole page.
                                orderSaleRecord.taxRate = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("taxRate")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalDiscountsExTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalDiscountsExTax")] != DBNull.Value)
                            {
                                orderSaleRecord.totalDiscountsExTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalDiscountsExTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalDiscountsIncTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalDiscountsIncTax")] != DBNull.Value)
                            {
                                orderSaleRecord.totalDiscountsIncTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalDiscountsIncTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalExTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalExTax")] != DBNull.Value)
                            {
                                orderSaleRecord.totalExTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalExTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalExtraChargesExTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalExtraChargesExTax")] != DBNull.Value)
                            {
                                orderSaleRecord.totalExtraChargesExTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalExtraChargesExTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalExtraChargesIncTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalExtraChargesIncTax")] != DBNull.Value)
                            {
                                orderSaleRecord.totalExtraChargesIncTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalExtraChargesIncTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalFreightExTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalFreightExTax")] != DBNull.Value)
                            {
                                orderSaleRecord.totalFreightExTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalFreightExTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalFreightIncTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalFreightIncTax")] != DBNull.Value)
                            {
                                orderSaleRecord.totalFreightIncTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalFreightIncTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalIncTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalIncTax")] != DBNull.Value)
                            {
                                orderSaleRecord.totalIncTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalIncTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalLeviesExTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalLeviesExTax")] != DBNull.Value)
                            {
                                orderSaleRecord.totalLeviesExTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalLeviesExTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalLeviesIncTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalLeviesIncTax")] != DBNull.Value)
                            {
                                orderSaleRecord.totalLeviesIncTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalLeviesIncTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalPaid") && sqlReader[dataExport.getDataMappingFieldAlias("totalPaid")] != DBNull.Value)
                            {
                                orderSaleRecord.totalPaid = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalPaid")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalQuantity") && sqlReader[dataExport.getDataMappingFieldAlias("totalQuantity")] != DBNull.Value)
                            {
                                orderSaleRecord.totalQuantity = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalQuantity")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalTax")] != DBNull.Value)
                            {
                                orderSaleRecord.totalTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("balance") && sqlReader[dataExport.getDataMappingFieldAlias("balance")] != DBNull.Value)
                            {
                                // balance is read through its alias, while the outstanding filter
                                // uses its source column.
                                orderSaleRecord.balance = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("balance")]);
                            }

                            // The order record is added once all its mapped fields are set.
                            orderSaleRecord_list.Add(orderSaleRecord);
                        }

                        // dataFields is recorded only after a successful read.
                        requestConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                        requestProcessedOK = true;
                        // This message is temporary, because the closing block overwrites it on
                        // success.
                        customerAccountEnquiry.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, strSQLQuery, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception sqlEx)
                    {
                        // The error and the query go to the export log only.
                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, sqlEx.Message + " query: " + strSQLQuery, DATA_SOURCE_INTERNAL_NAME);
                        // The status marks a query or read failure, and the order rows read so far
                        // are not returned.
                        customerAccountEnquiry.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // The connection is closed on both paths out of the inner try.
                    mssqlServerConnect.Close();
                }
                //==================================================================================================//


                //==================================================================================================//
                //============== Process Transaction Records ==============
                else if (recordType == "TRANSACTION")
                {
                    //declare record data list
                    transactionRecord_list = new List<ESDRecordCustomerAccountEnquiryTransaction>();

                    //establish connection
                    AdaptorDataSourceMSSQLServer ConnectorDataSource = ((AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource);
                    // Transactions use a fresh connection built from the same settings.
                    SqlConnectionStringBuilder ConnectionStringBuilder = new SqlConnectionStringBuilder();
                    ConnectionStringBuilder.DataSource = ConnectorDataSource.dataSourceLocation;
                    ConnectionStringBuilder.InitialCatalog = ConnectorDataSource.dataSourceName;
                    ConnectionStringBuilder.UserID = ConnectorDataSource.dataSourceUserName;
                    ConnectionStringBuilder.Password = ConnectorDataSource.dataSourceUserPassword;
                    SqlConnection mssqlServerConnect = new SqlConnection(ConnectionStringBuilder.ConnectionString);
                    // A failure to open is reported by the outer catch.
                    mssqlServerConnect.Open();

                    //set Date clause
                    string strWhereDateClause = "";
                    // Transactions are filtered only by date. keyRecordIDs, searchType,
                    // searchString and outstandingRecords add nothing to this WHERE text and reach
                    // the query only through the JSON parameters.
                    if (dataExport.exportFieldMap.ContainsKey("transactionDate"))
                    {
                        // When transactionDate is unmapped, strWhereDateClause stays empty and
                        // {whereClause} is replaced with nothing.
                        strWhereDateClause = setAccountingRecordDateClause(beginDate, endDate, dataExport.getDataMappingSourceField("transactionDate")) + " ";
                    }

                    //Paginate records
                    string strLimitClause = "";
                    if (numberOfRecords > 0)
                    {
                        int recordOffset = 0;
                        if (pageNumber > 1)
                        {
                            // Page 5 with 10 records per page gives an offset of 40.
                            recordOffset = (pageNumber - 1) * numberOfRecords;
                        }
                        // As elsewhere, this paging text only works together with an ORDER BY.
                        strLimitClause = " OFFSET " + recordOffset + " ROWS FETCH NEXT " + numberOfRecords + " ROWS ONLY ";
                    }

                    //sort by date
                    string strOrderByClause = "";
                    if (dataExport.exportFieldMap.ContainsKey("transactionDate"))
                    {
                        // Transactions are sorted newest first when transactionDate is mapped.
                        strOrderByClause = " ORDER BY " + dataExport.getDataMappingSourceField("transactionDate") + " DESC ";
                    }

                    //Replace SQL Query parameters
                    string strSQLQuery = dataExport.builtDataQuery.Replace("{keyCustomerAccountID}", keyCustomerAccountID.Replace("'", "''")).Replace("{recordType}", recordType).Replace("{pageNumber}", pageNumber.ToString()).Replace("{numberOfRecords}", numberOfRecords.ToString()).Replace("{orderByClause}", strOrderByClause).Replace("{limitClause}", strLimitClause).Replace("{whereClause}", strWhereDateClause);

                    // The logged query contains at most the date condition in its WHERE text.
                    Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "SQL: " + strSQLQuery);

                    //==== JSON function handling
                    if (strSQLQuery.Trim().Contains("==JSON-FUNC-EVAL=="))
                    {
                        //load request param variables and other 
                        JToken requestParams = UtilsDataParserWebServiceJSON.getRequestParams();
                        // Transactions still receive the full parameter set, including
                        // keyRecordIDs and search values. An evaluated expression can apply
                        // filters that the substitution step skips for this record type.
                        requestParams["keyCustomerAccountID"] = keyCustomerAccountID.Replace("'", "''");
                        requestParams["keyCustomerAccountIDRaw"] = keyCustomerAccountID;
                        requestParams["recordType"] = recordType;
                        requestParams["pageNumber"] = pageNumber.ToString();
                        requestParams["numberOfRecords"] = numberOfRecords.ToString();
                        requestParams["beginDate"] = beginDate.ToString();
                        requestParams["endDate"] = endDate.ToString();
                        requestParams["orderByClause"] = !string.IsNullOrWhiteSpace(strOrderByClause) ? strOrderByClause.ToString() : "";
                        requestParams["outstandingRecords"] = outstandingRecords != null && outstandingRecords.ToUpper() == "TRUE" ? "true" : "false";
                        requestParams["searchString"] = !string.IsNullOrWhiteSpace(searchString) ? searchString.ToString() : "";
                        requestParams["keyRecordIDs"] = !string.IsNullOrWhiteSpace(keyRecordIDs) ? keyRecordIDs.ToString() : "";
                        requestParams["searchType"] = !string.IsNullOrWhiteSpace(searchType) ? searchType.ToString() : "";

                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "SQL to evaluate: " + strSQLQuery + "\nRequest Parameters:\n" + requestParams.ToString());
                        //do JSON expression evaluation
                        strSQLQuery = UtilsDataParserWebServiceJSON.evaluateJSONExpression(strSQLQuery.Trim(), requestParams, 0, 0, pageNumber);
                        // The evaluated text is what the command below executes.
                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "Evaluated SQL: " + strSQLQuery);
                    }

                    try
                    {
                        SqlCommand sqlCommand = new SqlCommand(strSQLQuery, mssqlServerConnect);
                        // Execution errors from here onward are reported as a data source
                        // processing error.
                        SqlDataReader sqlReader = sqlCommand.ExecuteReader();

                        // Each row becomes a transaction record, in query order.
                        while (sqlReader.Read())
                        {
                            transactionRecord = new ESDRecordCustomerAccountEnquiryTransaction();

                            // Transaction fields use the same mapped-and-not-NULL guard as the
                            // other record types.
                            if (dataExport.exportFieldMap.ContainsKey("keyCustomerAccountID") && sqlReader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")] != DBNull.Value)
                            {
                                transactionRecord.keyCustomerAccountID = sqlReader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("transactionDate") && sqlReader[dataExport.getDataMappingFieldAlias("transactionDate")] != DBNull.Value)
                            {
                                // transactionDate must be numeric epoch milliseconds, because
                                // Convert.ToInt64 rejects datetime values.
                                transactionRecord.transactionDate = Convert.ToInt64(sqlReader[dataExport.getDataMappingFieldAlias("transactionDate")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("referenceNumber") && sqlReader[dataExport.getDataMappingFieldAlias("referenceNumber")] != DBNull.Value)
                            {
                                transactionRecord.referenceNumber = sqlReader[dataExport.getDataMappingFieldAlias("referenceNumber")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("transactionID") && sqlReader[dataExport.getDataMappingFieldAlias("transactionID")] != DBNull.Value)
                            {
                                // transactionID and keyTransactionID are read from separate
                                // columns. Neither is used for filtering in this branch.
                                transactionRecord.transactionID = sqlReader[dataExport.getDataMappingFieldAlias("transactionID")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("referenceType") && sqlReader[dataExport.getDataMappingFieldAlias("referenceType")] != DBNull.Value)
                            {
                                transactionRecord.referenceType = sqlReader[dataExport.getDataMappingFieldAlias("referenceType")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("referenceKeyID") && sqlReader[dataExport.getDataMappingFieldAlias("referenceKeyID")] != DBNull.Value)
                            {
                                transactionRecord.referenceKeyID = sqlReader[dataExport.getDataMappingFieldAlias("referenceKeyID")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("transactionNumber") && sqlReader[dataExport.getDataMappingFieldAlias("transactionNumber")] != DBNull.Value)
                            {
                                transactionRecord.transactionNumber = sqlReader[dataExport.getDataMappingFieldAlias("transactionNumber")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("keyTransactionID") && sqlReader[dataExport.getDataMappingFieldAlias("keyTransactionID")] != DBNull.Value)
                            {
                                transactionRecord.keyTransactionID = sqlReader[dataExport.getDataMappingFieldAlias("keyTransactionID")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("creationDate") && sqlReader[dataExport.getDataMappingFieldAlias("creationDate")] != DBNull.Value)
                            {
                                // creationDate is numeric-only for transactions.
                                transactionRecord.creationDate = Convert.ToInt64(sqlReader[dataExport.getDataMappingFieldAlias("creationDate")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("currencyCode") && sqlReader[dataExport.getDataMappingFieldAlias("currencyCode")] != DBNull.Value)
                            {
                                transactionRecord.currencyCode = sqlReader[dataExport.getDataMappingFieldAlias("currencyCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("customerAccountCode") && sqlReader[dataExport.getDataMappingFieldAlias("customerAccountCode")] != DBNull.Value)
                            {
                                transactionRecord.customerAccountCode = sqlReader[dataExport.getDataMappingFieldAlias("customerAccountCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("language") && sqlReader[dataExport.getDataMappingFieldAlias("language")] != DBNull.Value)
                            {
                                transactionRecord.language = sqlReader[dataExport.getDataMappingFieldAlias("language")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("balance") && sqlReader[dataExport.getDataMappingFieldAlias("balance")] != DBNull.Value)
                            {
                                // balance, debitAmount and creditAmount are read as separate
                                // decimals. The record keeps each amount as stored, and nothing
                                // combines or re-signs them.
                                transactionRecord.balance = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("balance")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("debitAmount") && sqlReader[dataExport.getDataMappingFieldAlias("debitAmount")] != DBNull.Value)
                            {
                                // A debit and a credit amount can both be set on the same record
                                // if both columns hold values.
                                transactionRecord.debitAmount = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("debitAmount")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("creditAmount") && sqlReader[dataExport.getDataMappingFieldAlias("creditAmount")] != DBNull.Value)
                            {
                                transactionRecord.creditAmount = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("creditAmount")]);
                            }

                            // The transaction record is added once its fields are set.
                            transactionRecord_list.Add(transactionRecord);
                        }

                        // dataFields is recorded after the last transaction row is read.
                        requestConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                        requestProcessedOK = true;
                        // The closing block replaces this message on success.
                        customerAccountEnquiry.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, strSQLQuery, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception sqlEx)
                    {
                        // The error and the query are logged. The document's message is left
                        // unchanged.
                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, sqlEx.Message + " query: " + strSQLQuery, DATA_SOURCE_INTERNAL_NAME);
                        // Transactions read before the failure are discarded.
                        customerAccountEnquiry.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // The connection closes after either outcome of the inner try.
                    mssqlServerConnect.Close();
                }
                //==================================================================================================//

                //==================================================================================================//
                //============== Process Credit Records ==============
                else if (recordType == "CREDIT")
                {
                    //declare record data list
                    creditRecord_list = new List<ESDRecordCustomerAccountEnquiryCredit>();

                    //establish connection
                    AdaptorDataSourceMSSQLServer ConnectorDataSource = ((AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource);
                    // Credits use their own connection, built from the same data source settings.
                    SqlConnectionStringBuilder ConnectionStringBuilder = new SqlConnectionStringBuilder();
                    ConnectionStringBuilder.DataSource = ConnectorDataSource.dataSourceLocation;
                    ConnectionStringBuilder.InitialCatalog = ConnectorDataSource.dataSourceName;
                    ConnectionStringBuilder.UserID = ConnectorDataSource.dataSourceUserName;
                    ConnectionStringBuilder.Password = ConnectorDataSource.dataSourceUserPassword;
                    SqlConnection mssqlServerConnect = new SqlConnection(ConnectionStringBuilder.ConnectionString);
                    // An open failure here skips the credit query entirely and is reported as
                    // incorrect configuration.
                    mssqlServerConnect.Open();

                    //set Date clause
                    string strWhereDateClause = "";
                    // Credits are filtered and sorted by creditDate only when it is mapped.
                    if (dataExport.exportFieldMap.ContainsKey("creditDate"))
                    {
                        strWhereDateClause = setAccountingRecordDateClause(beginDate, endDate, dataExport.getDataMappingSourceField("creditDate")) + " ";
                    }

                    //check for Key Record IDs
                    if (!string.IsNullOrWhiteSpace(keyRecordIDs) && dataExport.exportFieldMap.ContainsKey("keyCreditID"))
                    {
                        List<string> creditIDList = new List<string>();
                        // IDs are split on commas with empties dropped, then decoded and quoted as
                        // in the other branches.
                        string[] creditIDs_array = keyRecordIDs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                        foreach (string creditID in creditIDs_array)
                        {
                            //URL Decode string and add quote token
                            string strCreditID = "'" + System.Web.HttpUtility.UrlDecode(creditID).Replace("'", "''") + "'";

                            creditIDList.Add(strCreditID);
                        }

                        // The list is empty only when every piece was empty. In that case no IN
                        // clause is written.
                        if (creditIDList.Count > 0)
                        {
                            // Requested IDs are matched against the keyCreditID source column.
                            strWhereDateClause += " AND " + dataExport.getDataMappingSourceField("keyCreditID") + " IN(" + string.Join(",", creditIDList) + ") ";
                        }
                    }

                    // Credits ignore searchType. A non-blank searchString is always matched inside
                    // creditNumber, and there is no outstanding filter for credits.
                    if (!string.IsNullOrWhiteSpace(searchString) && dataExport.exportFieldMap.ContainsKey("creditNumber"))
                    {
                        // For example, a search for CR-1 adds AND, the creditNumber column and
                        // LIKE '%CR-1%'.
                        strWhereDateClause += " AND " + dataExport.getDataMappingSourceField("creditNumber") + " LIKE '%" + searchString.Replace("'", "''") + "%' ";
                    }

                    //Paginate records
                    string strLimitClause = "";
                    if (numberOfRecords > 0)
                    {
                        int recordOffset = 0;
                        if (pageNumber > 1)
                        {
                            // Page 2 with 100 records per page skips the first 100 credits.
                            recordOffset = (pageNumber - 1) * numberOfRecords;
                        }
                        // This paging text needs an ORDER BY, from creditDate or from the
                        // template.
                        strLimitClause = " OFFSET " + recordOffset + " ROWS FETCH NEXT " + numberOfRecords + " ROWS ONLY ";
                    }

                    //sort by date
                    string strOrderByClause = "";
                    if (dataExport.exportFieldMap.ContainsKey("creditDate"))
                    {
                        // Credits are sorted newest first by creditDate.
                        strOrderByClause = " ORDER BY " + dataExport.getDataMappingSourceField("creditDate") + " DESC ";
                    }

                    //Replace SQL Query parameters
                    string strSQLQuery = dataExport.builtDataQuery.Replace("{keyCustomerAccountID}", keyCustomerAccountID.Replace("'", "''")).Replace("{recordType}", recordType).Replace("{pageNumber}", pageNumber.ToString()).Replace("{numberOfRecords}", numberOfRecords.ToString()).Replace("{orderByClause}", strOrderByClause).Replace("{limitClause}", strLimitClause).Replace("{whereClause}", strWhereDateClause);

                    // The query text with every placeholder substituted is logged here.
                    Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "SQL: " + strSQLQuery);

                    //==== JSON function handling
                    if (strSQLQuery.Trim().Contains("==JSON-FUNC-EVAL=="))
                    {
                        //load request param variables and other 
                        JToken requestParams = UtilsDataParserWebServiceJSON.getRequestParams();
                        // Credits receive the same parameter set, including searchType, which the
                        // substitution step itself ignores for this record type.
                        requestParams["keyCustomerAccountID"] = keyCustomerAccountID.Replace("'", "''");
                        requestParams["keyCustomerAccountIDRaw"] = keyCustomerAccountID;
                        requestParams["recordType"] = recordType;
                        requestParams["pageNumber"] = pageNumber.ToString();
                        requestParams["numberOfRecords"] = numberOfRecords.ToString();
                        requestParams["beginDate"] = beginDate.ToString();
                        requestParams["endDate"] = endDate.ToString();
                        requestParams["orderByClause"] = !string.IsNullOrWhiteSpace(strOrderByClause) ? strOrderByClause.ToString() : "";
                        requestParams["outstandingRecords"] = outstandingRecords != null && outstandingRecords.ToUpper() == "TRUE" ? "true" : "false";
                        requestParams["searchString"] = !string.IsNullOrWhiteSpace(searchString) ? searchString.ToString() : "";
                        requestParams["keyRecordIDs"] = !string.IsNullOrWhiteSpace(keyRecordIDs) ? keyRecordIDs.ToString() : "";
                        requestParams["searchType"] = !string.IsNullOrWhiteSpace(searchType) ? searchType.ToString() : "";

                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "SQL to evaluate: " + strSQLQuery + "\nRequest Parameters:\n" + requestParams.ToString());
                        //do JSON expression evaluation
                        strSQLQuery = UtilsDataParserWebServiceJSON.evaluateJSONExpression(strSQLQuery.Trim(), requestParams, 0, 0, pageNumber);
                        // The evaluated query text is logged before execution.
                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "Evaluated SQL: " + strSQLQuery);
                    }

                    try
                    {
                        SqlCommand sqlCommand = new SqlCommand(strSQLQuery, mssqlServerConnect);
                        // Credit rows are read from the first result set.
                        SqlDataReader sqlReader = sqlCommand.ExecuteReader();

                        while (sqlReader.Read())
                        {
                            // One credit record is built per row.
                            creditRecord = new ESDRecordCustomerAccountEnquiryCredit();

                            // Each credit field must be mapped, present in the result, and not
                            // NULL before it is copied.
                            if (dataExport.exportFieldMap.ContainsKey("keyCustomerAccountID") && sqlReader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")] != DBNull.Value)
                            {
                                creditRecord.keyCustomerAccountID = sqlReader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("creditDate") && sqlReader[dataExport.getDataMappingFieldAlias("creditDate")] != DBNull.Value)
                            {
                                // creditDate is numeric-only, so a datetime column fails the
                                // request here.
                                creditRecord.creditDate = Convert.ToInt64(sqlReader[dataExport.getDataMappingFieldAlias("creditDate")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("referenceNumber") && sqlReader[dataExport.getDataMappingFieldAlias("referenceNumber")] != DBNull.Value)
                            {
                                creditRecord.referenceNumber = sqlReader[dataExport.getDataMappingFieldAlias("referenceNumber")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("customerReference") && sqlReader[dataExport.getDataMappingFieldAlias("customerReference")] != DBNull.Value)
                            {
                                creditRecord.customerReference = sqlReader[dataExport.getDataMappingFieldAlias("customerReference")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("creditID") && sqlReader[dataExport.getDataMappingFieldAlias("creditID")] != DBNull.Value)
                            {
                                creditRecord.creditID = sqlReader[dataExport.getDataMappingFieldAlias("creditID")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("referenceType") && sqlReader[dataExport.getDataMappingFieldAlias("referenceType")] != DBNull.Value)
                            {
                                creditRecord.referenceType = sqlReader[dataExport.getDataMappingFieldAlias("referenceType")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("referenceKeyID") && sqlReader[dataExport.getDataMappingFieldAlias("referenceKeyID")] != DBNull.Value)
                            {
                                creditRecord.referenceKeyID = sqlReader[dataExport.getDataMappingFieldAlias("referenceKeyID")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("appliedAmount") && sqlReader[dataExport.getDataMappingFieldAlias("appliedAmount")] != DBNull.Value)
                            {
                                // appliedAmount is converted with Convert.ToDecimal. A numeric
                                // column of any type works, and text is parsed with the current
                                // culture.
                                creditRecord.appliedAmount = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("appliedAmount")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("customerAccountCode") && sqlReader[dataExport.getDataMappingFieldAlias("customerAccountCode")] != DBNull.Value)
                            {
                                creditRecord.customerAccountCode = sqlReader[dataExport.getDataMappingFieldAlias("customerAccountCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("creditNumber") && sqlReader[dataExport.getDataMappingFieldAlias("creditNumber")] != DBNull.Value)
                            {
                                // creditNumber is the column that searchString was matched against
                                // above.
                                creditRecord.creditNumber = sqlReader[dataExport.getDataMappingFieldAlias("creditNumber")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("keyCreditID") && sqlReader[dataExport.getDataMappingFieldAlias("keyCreditID")] != DBNull.Value)
                            {
                                // keyCreditID is the column that keyRecordIDs filtered on.
                                creditRecord.keyCreditID = sqlReader[dataExport.getDataMappingFieldAlias("keyCreditID")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingAddress1") && sqlReader[dataExport.getDataMappingFieldAlias("billingAddress1")] != DBNull.Value)
                            {
                                creditRecord.billingAddress1 = sqlReader[dataExport.getDataMappingFieldAlias("billingAddress1")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingAddress2") && sqlReader[dataExport.getDataMappingFieldAlias("billingAddress2")] != DBNull.Value)
                            {
                                creditRecord.billingAddress2 = sqlReader[dataExport.getDataMappingFieldAlias("billingAddress2")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingAddress3") && sqlReader[dataExport.getDataMappingFieldAlias("billingAddress3")] != DBNull.Value)
                            {
                                creditRecord.billingAddress3 = sqlReader[dataExport.getDataMappingFieldAlias("billingAddress3")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingCountry") && sqlReader[dataExport.getDataMappingFieldAlias("billingCountry")] != DBNull.Value)
                            {
                                creditRecord.billingCountry = sqlReader[dataExport.getDataMappingFieldAlias("billingCountry")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingStateProvince") && sqlReader[dataExport.getDataMappingFieldAlias("billingStateProvince")] != DBNull.Value)
                            {
                                creditRecord.billingStateProvince = sqlReader[dataExport.getDataMappingFieldAlias("billingStateProvince")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("comment") && sqlReader[dataExport.getDataMappingFieldAlias("comment")] != DBNull.Value)
                            {
                                creditRecord.comment = sqlReader[dataExport.getDataMappingFieldAlias("comment")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("creationDate") && sqlReader[dataExport.getDataMappingFieldAlias("creationDate")] != DBNull.Value)
                            {
                                // creationDate is numeric-only for credits.
                                creditRecord.creationDate = Convert.ToInt64(sqlReader[dataExport.getDataMappingFieldAlias("creationDate")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("currencyCode") && sqlReader[dataExport.getDataMappingFieldAlias("currencyCode")] != DBNull.Value)
                            {
                                creditRecord.currencyCode = sqlReader[dataExport.getDataMappingFieldAlias("currencyCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryAddress1") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryAddress1")] != DBNull.Value)
                            {
                                creditRecord.deliveryAddress1 = sqlReader[dataExport.getDataMappingFieldAlias("deliveryAddress1")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryAddress2") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryAddress2")] != DBNull.Value)
                            {
                                creditRecord.deliveryAddress2 = sqlReader[dataExport.getDataMappingFieldAlias("deliveryAddress2")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryAddress3") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryAddress3")] != DBNull.Value)
                            {
                                creditRecord.deliveryAddress3 = sqlReader[dataExport.getDataMappingFieldAlias("deliveryAddress3")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryCountry") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryCountry")] != DBNull.Value)
                            {
                                creditRecord.deliveryCountry = sqlReader[dataExport.getDataMappingFieldAlias("deliveryCountry")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryStateProvince") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryStateProvince")] != DBNull.Value)
                            {
                                creditRecord.deliveryStateProvince = sqlReader[dataExport.getDataMappingFieldAlias("deliveryStateProvince")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("description") && sqlReader[dataExport.getDataMappingFieldAlias("description")] != DBNull.Value)
                            {
                                creditRecord.description = sqlReader[dataExport.getDataMappingFieldAlias("description")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryContact") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryContact")] != DBNull.Value)
                            {
                                creditRecord.deliveryContact = sqlReader[dataExport.getDataMappingFieldAlias("deliveryContact")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryOrgName") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryOrgName")] != DBNull.Value)
                            {
                                creditRecord.deliveryOrgName = sqlReader[dataExport.getDataMappingFieldAlias("deliveryOrgName")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryPurchaseOrderCode") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryPurchaseOrderCode")] != DBNull.Value)
                            {
                                creditRecord.deliveryPurchaseOrderCode = sqlReader[dataExport.getDataMappingFieldAlias("deliveryPurchaseOrderCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryCountryCodeISO2") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO2")] != DBNull.Value)
                            {
                                creditRecord.deliveryCountryCodeISO2 = sqlReader[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO2")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryCountryCodeISO3") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO3")] != DBNull.Value)
                            {
                                creditRecord.deliveryCountryCodeISO3 = sqlReader[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO3")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryPostcode") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryPostcode")] != DBNull.Value)
                            {
                                creditRecord.deliveryPostcode = sqlReader[dataExport.getDataMappingFieldAlias("deliveryPostcode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingContact") && sqlReader[dataExport.getDataMappingFieldAlias("billingContact")] != DBNull.Value)
                            {
                                creditRecord.billingContact = sqlReader[dataExport.getDataMappingFieldAlias("billingContact")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingOrgName") && sqlReader[dataExport.getDataMappingFieldAlias("billingOrgName")] != DBNull.Value)
                            {
                                creditRecord.billingOrgName = sqlReader[dataExport.getDataMappingFieldAlias("billingOrgName")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingCountryCodeISO2") && sqlReader[dataExport.getDataMappingFieldAlias("billingCountryCodeISO2")] != DBNull.Value)
                            {
                                creditRecord.billingCountryCodeISO2 = sqlReader[dataExport.getDataMappingFieldAlias("billingCountryCodeISO2")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingCountryCodeISO3") && sqlReader[dataExport.getDataMappingFieldAlias("billingCountryCodeISO3")] != DBNull.Value)
                            {
                                creditRecord.billingCountryCodeISO3 = sqlReader[dataExport.getDataMappingFieldAlias("billingCountryCodeISO3")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingPostcode") && sqlReader[dataExport.getDataMappingFieldAlias("billingPostcode")] != DBNull.Value)
                            {
                                creditRecord.billingPostcode = sqlReader[dataExport.getDataMappingFieldAlias("billingPostcode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("language") && sqlReader[dataExport.getDataMappingFieldAlias("language")] != DBNull.Value)
                            {
                                creditRecord.language = sqlReader[dataExport.getDataMappingFieldAlias("language")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("locationCode") && sqlReader[dataExport.getDataMappingFieldAlias("locationCode")] != DBNull.Value)
                            {
                                creditRecord.locationCode = sqlReader[dataExport.getDataMappingFieldAlias("locationCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("keyLocationID") && sqlReader[dataExport.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value)
                            {
                                creditRecord.keyLocationID = sqlReader[dataExport.getDataMappingFieldAlias("keyLocationID")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("locationLabel") && sqlReader[dataExport.getDataMappingFieldAlias("locationLabel")] != DBNull.Value)
                            {
                                creditRecord.locationLabel = sqlReader[dataExport.getDataMappingFieldAlias("locationLabel")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("locationType") && sqlReader[dataExport.getDataMappingFieldAlias("locationType")] != DBNull.Value)
                            {
                                creditRecord.locationType = sqlReader[dataExport.getDataMappingFieldAlias("locationType")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("salesRepCode") && sqlReader[dataExport.getDataMappingFieldAlias("salesRepCode")] != DBNull.Value)
                            {
                                creditRecord.salesRepCode = sqlReader[dataExport.getDataMappingFieldAlias("salesRepCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("salesRepName") && sqlReader[dataExport.getDataMappingFieldAlias("salesRepName")] != DBNull.Value)
                            {
                                creditRecord.salesRepName = sqlReader[dataExport.getDataMappingFieldAlias("salesRepName")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("taxNumber") && sqlReader[dataExport.getDataMappingFieldAlias("taxNumber")] != DBNull.Value)
                            {
                                creditRecord.taxNumber = sqlReader[dataExport.getDataMappingFieldAlias("taxNumber")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("taxRate") && sqlReader[dataExport.getDataMappingFieldAlias("taxRate")] != DBNull.Value)
                            {
                                // Tax rate and totals are decimals, and credits carry no balance
                                // or totalPaid field in this branch.
                                creditRecord.taxRate = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("taxRate")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalDiscountsExTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalDiscountsExTax")] != DBNull.Value)
                            {
                                creditRecord.totalDiscountsExTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalDiscountsExTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalDiscountsIncTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalDiscountsIncTax")] != DBNull.Value)
                            {
                                creditRecord.totalDiscountsIncTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalDiscountsIncTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalExTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalExTax")] != DBNull.Value)
                            {
                                creditRecord.totalExTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalExTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalExtraChargesExTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalExtraChargesExTax")] != DBNull.Value)
                            {
                                creditRecord.totalExtraChargesExTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalExtraChargesExTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalExtraChargesIncTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalExtraChargesIncTax")] != DBNull.Value)
                            {
                                creditRecord.totalExtraChargesIncTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalExtraChargesIncTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalFreightExTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalFreightExTax")] != DBNull.Value)
                            {
                                creditRecord.totalFreightExTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalFreightExTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalFreightIncTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalFreightIncTax")] != DBNull.Value)
                            {
                                creditRecord.totalFreightIncTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalFreightIncTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalIncTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalIncTax")] != DBNull.Value)
                            {
                                creditRecord.totalIncTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalIncTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalLeviesExTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalLeviesExTax")] != DBNull.Value)
                            {
                                creditRecord.totalLeviesExTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalLeviesExTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalLeviesIncTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalLeviesIncTax")] != DBNull.Value)
                            {
                                creditRecord.totalLeviesIncTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalLeviesIncTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalQuantity") && sqlReader[dataExport.getDataMappingFieldAlias("totalQuantity")] != DBNull.Value)
                            {
                                creditRecord.totalQuantity = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalQuantity")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalTax")] != DBNull.Value)
                            {
                                creditRecord.totalTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalTax")]);
                            }

                            // The credit record is added after all its fields are set.
                            creditRecord_list.Add(creditRecord);
                        }

                        // dataFields is added once, for the credit export's field map.
                        requestConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                        requestProcessedOK = true;
                        // The closing block replaces this message.
                        customerAccountEnquiry.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, strSQLQuery, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception sqlEx)
                    {
                        // The error and the query are logged. The document keeps its initial
                        // message.
                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, sqlEx.Message + " query: " + strSQLQuery, DATA_SOURCE_INTERNAL_NAME);
                        // Credit rows read so far are discarded on failure.
                        customerAccountEnquiry.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // The connection is closed after either outcome.
                    mssqlServerConnect.Close();
                }
                //==================================================================================================//

                //==================================================================================================//
                //============== Process Payment Records ==============
                else if (recordType == "PAYMENT")
                {
                    //declare record data list
                    paymentRecord_list = new List<ESDRecordCustomerAccountEnquiryPayment>();

                    //establish connection
                    AdaptorDataSourceMSSQLServer ConnectorDataSource = ((AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource);
                    // Payments use a fresh connection built from the data source settings.
                    SqlConnectionStringBuilder ConnectionStringBuilder = new SqlConnectionStringBuilder();
                    ConnectionStringBuilder.DataSource = ConnectorDataSource.dataSourceLocation;
                    ConnectionStringBuilder.InitialCatalog = ConnectorDataSource.dataSourceName;
                    ConnectionStringBuilder.UserID = ConnectorDataSource.dataSourceUserName;
                    ConnectionStringBuilder.Password = ConnectorDataSource.dataSourceUserPassword;
                    SqlConnection mssqlServerConnect = new SqlConnection(ConnectionStringBuilder.ConnectionString);
                    // A connection failure here is reported as incorrect configuration, before any
                    // payment SQL is built.
                    mssqlServerConnect.Open();

                    //set Date clause
                    string strWhereDateClause = "";
                    // Payments are filtered and sorted by paymentDate only when it is mapped.
                    if (dataExport.exportFieldMap.ContainsKey("paymentDate"))
                    {
                        strWhereDateClause = setAccountingRecordDateClause(beginDate, endDate, dataExport.getDataMappingSourceField("paymentDate")) + " ";
                    }

                    //check for Key Record IDs
                    if (!string.IsNullOrWhiteSpace(keyRecordIDs) && dataExport.exportFieldMap.ContainsKey("keyPaymentID"))
                    {
                        List<string> paymentIDList = new List<string>();
                        // The comma-separated IDs are split, with empty pieces dropped, and each
                        // is decoded and quoted, so "P%271" becomes 'P''1'.
                        string[] paymentIDs_array = keyRecordIDs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                        foreach (string paymentID in paymentIDs_array)
                        {
                            //URL Decode string and add quote token
                            string strPaymentID = "'" + System.Web.HttpUtility.UrlDecode(paymentID).Replace("'", "''") + "'";

                            paymentIDList.Add(strPaymentID);
                        }

                        // An input made only of commas yields no IDs and no IN clause.
                        if (paymentIDList.Count > 0)
                        {
                            // Requested IDs are matched against the keyPaymentID source column.
                            strWhereDateClause += " AND " + dataExport.getDataMappingSourceField("keyPaymentID") + " IN(" + string.Join(",", paymentIDList) + ") ";
                        }
                    }

                    // Payments ignore searchType. A non-blank searchString is matched inside
                    // paymentNumber, and outstandingRecords has no effect here.
                    if (!string.IsNullOrWhiteSpace(searchString) && dataExport.exportFieldMap.ContainsKey("paymentNumber"))
                    {
                        strWhereDateClause += " AND " + dataExport.getDataMappingSourceField("paymentNumber") + " LIKE '%" + searchString.Replace("'", "''") + "%' ";
                    }

                    //Paginate records
                    string strLimitClause = "";
                    if (numberOfRecords > 0)
                    {
                        int recordOffset = 0;
                        if (pageNumber > 1)
                        {
                            // Page 3 with 15 records per page gives an offset of 30.
                            recordOffset = (pageNumber - 1) * numberOfRecords;
                        }
                        // This paging text needs an ORDER BY, from paymentDate or from the
                        // template.
                        strLimitClause = " OFFSET " + recordOffset + " ROWS FETCH NEXT " + numberOfRecords + " ROWS ONLY ";
                    }

                    //sort by date
                    string strOrderByClause = "";
                    if (dataExport.exportFieldMap.ContainsKey("paymentDate"))
                    {
                        // Payments are sorted newest first by paymentDate.
                        strOrderByClause = " ORDER BY " + dataExport.getDataMappingSourceField("paymentDate") + " DESC ";
                    }

                    //Replace SQL Query parameters
                    string strSQLQuery = dataExport.builtDataQuery.Replace("{keyCustomerAccountID}", keyCustomerAccountID.Replace("'", "''")).Replace("{recordType}", recordType).Replace("{pageNumber}", pageNumber.ToString()).Replace("{numberOfRecords}", numberOfRecords.ToString()).Replace("{orderByClause}", strOrderByClause).Replace("{limitClause}", strLimitClause).Replace("{whereClause}", strWhereDateClause);

                    // The substituted query is logged before any evaluation.
                    Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "SQL: " + strSQLQuery);

                    //==== JSON function handling
                    if (strSQLQuery.Trim().Contains("==JSON-FUNC-EVAL=="))
                    {
                        //load request param variables and other 
                        JToken requestParams = UtilsDataParserWebServiceJSON.getRequestParams();
                        // Payments receive the full parameter set, even values that this branch
                        // does not use in its own WHERE text.
                        requestParams["keyCustomerAccountID"] = keyCustomerAccountID.Replace("'", "''");
                        requestParams["keyCustomerAccountIDRaw"] = keyCustomerAccountID;
                        requestParams["recordType"] = recordType;
                        requestParams["pageNumber"] = pageNumber.ToString();
                        requestParams["numberOfRecords"] = numberOfRecords.ToString();
                        requestParams["beginDate"] = beginDate.ToString();
                        requestParams["endDate"] = endDate.ToString();
                        requestParams["orderByClause"] = !string.IsNullOrWhiteSpace(strOrderByClause) ? strOrderByClause.ToString() : "";
                        requestParams["outstandingRecords"] = outstandingRecords != null && outstandingRecords.ToUpper() == "TRUE" ? "true" : "false";
                        requestParams["searchString"] = !string.IsNullOrWhiteSpace(searchString) ? searchString.ToString() : "";
                        requestParams["keyRecordIDs"] = !string.IsNullOrWhiteSpace(keyRecordIDs) ? keyRecordIDs.ToString() : "";
                        requestParams["searchType"] = !string.IsNullOrWhiteSpace(searchType) ? searchType.ToString() : "";

                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "SQL to evaluate: " + strSQLQuery + "\nRequest Parameters:\n" + requestParams.ToString());
                        //do JSON expression evaluation
                        strSQLQuery = UtilsDataParserWebServiceJSON.evaluateJSONExpression(strSQLQuery.Trim(), requestParams, 0, 0, pageNumber);
                        // The evaluated text becomes the executed query.
                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "Evaluated SQL: " + strSQLQuery);
                    }

                    try
                    {
                        SqlCommand sqlCommand = new SqlCommand(strSQLQuery, mssqlServerConnect);
                        // Reading errors from here on are reported as a data source processing
                        // error.
                        SqlDataReader sqlReader = sqlCommand.ExecuteReader();

                        while (sqlReader.Read())
                        {
                            // One payment record is built per row, in query order.
                            paymentRecord = new ESDRecordCustomerAccountEnquiryPayment();

                            // Payment fields follow the same mapped-and-not-NULL guard.
                            if (dataExport.exportFieldMap.ContainsKey("keyCustomerAccountID") && sqlReader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")] != DBNull.Value)
                            {
                                paymentRecord.keyCustomerAccountID = sqlReader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("paymentDate") && sqlReader[dataExport.getDataMappingFieldAlias("paymentDate")] != DBNull.Value)
                            {
                                // paymentDate must be numeric epoch milliseconds, because a
                                // datetime value fails the conversion.
                                paymentRecord.paymentDate = Convert.ToInt64(sqlReader[dataExport.getDataMappingFieldAlias("paymentDate")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("referenceNumber") && sqlReader[dataExport.getDataMappingFieldAlias("referenceNumber")] != DBNull.Value)
                            {
                                paymentRecord.referenceNumber = sqlReader[dataExport.getDataMappingFieldAlias("referenceNumber")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("customerReference") && sqlReader[dataExport.getDataMappingFieldAlias("customerReference")] != DBNull.Value)
                            {
                                paymentRecord.customerReference = sqlReader[dataExport.getDataMappingFieldAlias("customerReference")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("paymentID") && sqlReader[dataExport.getDataMappingFieldAlias("paymentID")] != DBNull.Value)
                            {
                                paymentRecord.paymentID = sqlReader[dataExport.getDataMappingFieldAlias("paymentID")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("referenceType") && sqlReader[dataExport.getDataMappingFieldAlias("referenceType")] != DBNull.Value)
                            {
                                paymentRecord.referenceType = sqlReader[dataExport.getDataMappingFieldAlias("referenceType")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("referenceKeyID") && sqlReader[dataExport.getDataMappingFieldAlias("referenceKeyID")] != DBNull.Value)
                            {
                                paymentRecord.referenceKeyID = sqlReader[dataExport.getDataMappingFieldAlias("referenceKeyID")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("keyPaymentID") && sqlReader[dataExport.getDataMappingFieldAlias("keyPaymentID")] != DBNull.Value)
                            {
                                // keyPaymentID is the column that keyRecordIDs filtered on.
                                paymentRecord.keyPaymentID = sqlReader[dataExport.getDataMappingFieldAlias("keyPaymentID")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("customerAccountCode") && sqlReader[dataExport.getDataMappingFieldAlias("customerAccountCode")] != DBNull.Value)
                            {
                                paymentRecord.customerAccountCode = sqlReader[dataExport.getDataMappingFieldAlias("customerAccountCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("comment") && sqlReader[dataExport.getDataMappingFieldAlias("comment")] != DBNull.Value)
                            {
                                paymentRecord.comment = sqlReader[dataExport.getDataMappingFieldAlias("comment")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("creationDate") && sqlReader[dataExport.getDataMappingFieldAlias("creationDate")] != DBNull.Value)
                            {
                                // creationDate is numeric-only for payments.
                                paymentRecord.creationDate = Convert.ToInt64(sqlReader[dataExport.getDataMappingFieldAlias("creationDate")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("currencyCode") && sqlReader[dataExport.getDataMappingFieldAlias("currencyCode")] != DBNull.Value)
                            {
                                paymentRecord.currencyCode = sqlReader[dataExport.getDataMappingFieldAlias("currencyCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("description") && sqlReader[dataExport.getDataMappingFieldAlias("description")] != DBNull.Value)
                            {
                                paymentRecord.description = sqlReader[dataExport.getDataMappingFieldAlias("description")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("language") && sqlReader[dataExport.getDataMappingFieldAlias("language")] != DBNull.Value)
                            {
                                paymentRecord.language = sqlReader[dataExport.getDataMappingFieldAlias("language")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("paymentNumber") && sqlReader[dataExport.getDataMappingFieldAlias("paymentNumber")] != DBNull.Value)
                            {
                                // paymentNumber is the column that searchString was matched
                                // against.
                                paymentRecord.paymentNumber = sqlReader[dataExport.getDataMappingFieldAlias("paymentNumber")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("referenceKeyID") && sqlReader[dataExport.getDataMappingFieldAlias("referenceKeyID")] != DBNull.Value)
                            {
                                paymentRecord.referenceKeyID = sqlReader[dataExport.getDataMappingFieldAlias("referenceKeyID")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalAmount") && sqlReader[dataExport.getDataMappingFieldAlias("totalAmount")] != DBNull.Value)
                            {
                                // totalAmount is converted to a decimal, and a value that cannot
                                // be converted fails the page.
                                paymentRecord.totalAmount = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalAmount")]);
                            }

                            // The payment record is added once its fields are set.
                            paymentRecord_list.Add(paymentRecord);
                        }

                        // dataFields is recorded for the payment export.
                        requestConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                        requestProcessedOK = true;
                        // The closing block replaces this message on success.
                        customerAccountEnquiry.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, strSQLQuery, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception sqlEx)
                    {
                        // The error and the query are logged. The document keeps its initial
                        // message.
                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, sqlEx.Message + " query: " + strSQLQuery, DATA_SOURCE_INTERNAL_NAME);
                        // Payments read before the failure are discarded.
                        customerAccountEnquiry.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // The connection closes after either outcome.
                    mssqlServerConnect.Close();
                }
                //==================================================================================================//

                //==================================================================================================//
                //============== Process Quote Records ==============
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_QUOTE)
                {
                    //declare record data list
                    quoteRecord_list = new List<ESDRecordCustomerAccountEnquiryQuote>();

                    //set Key Clause
                    string strWhereClause = "";

                    //check for Key Record IDs
                    if (!string.IsNullOrWhiteSpace(keyRecordIDs) && dataExport.exportFieldMap.ContainsKey("keyQuoteID"))
                    {
                        // Quote IDs may end up as bare numbers or as quoted literals, depending on
                        // how keyQuoteID is mapped.
                        List<string> quoteIDList = new List<string>();
                        // Empty pieces are dropped, so "5,,6" gives two IDs.
                        string[] quoteIDs_array = keyRecordIDs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        // Computed once for the whole list. It decides whether pieces that parse
                        // as whole numbers may go into the IN list unquoted.
                        bool quoteIdIsNumber = isDataMappingFieldANumber(dataExport.exportFieldMap, "keyQuoteID", true);

                        // Each piece is tested on its raw, undecoded text. "17" stays the bare
                        // number 17, while "%31" fails long.TryParse and becomes the quoted
                        // literal '1'.
                        foreach (string quoteID in quoteIDs_array)
                        {
                            string strQuoteID = "";
                            // longQuoteID only receives the parse result. The number written to
                            // the query is the original text.
                            long longQuoteID = 0;

                            // Both conditions must hold. A numeric-looking ID under a text mapping
                            // is still quoted, and a non-numeric ID under a numeric mapping is
                            // quoted.
                            if (quoteIdIsNumber && long.TryParse(quoteID, out longQuoteID))
                            {
                                // The piece is inserted as it is. For example, "17,Q-9" with a
                                // numeric mapping produces 17 and 'Q-9' in the IN list.
                                strQuoteID = quoteID;
                            }
                            else
                            {
                                //URL Decode string and add quote token
                                strQuoteID = "'" + System.Web.HttpUtility.UrlDecode(quoteID).Replace("'", "''") + "'";
                            }

                            // Numeric and quoted entries can appear side by side in one list.
                            quoteIDList.Add(strQuoteID);
                        }

                        // An input made only of commas leaves the list empty, and no IN clause is
                        // added.
                        if (quoteIDList.Count > 0)
                        {
                            // The quote branch collects its key and search conditions in
                            // strWhereClause. The date text is put in front of them later, so the
                            // final order matches the other branches.
                            strWhereClause += " AND " + dataExport.getDataMappingSourceField("keyQuoteID") + " IN(" + string.Join(",", quoteIDList) + ") ";
                        }
                    }

                    // Quotes support the same two search types as invoices and back orders. Any
                    // other non-blank searchType adds nothing.
                    if (!string.IsNullOrWhiteSpace(searchType))
                    {
                        if (searchType.ToLower() == "referencerecordid" && dataExport.exportFieldMap.ContainsKey("quoteID"))
                        {
                            // referencerecordid matches inside quoteID. A blank search keeps every
                            // row with a non-null quoteID.
                            strWhereClause += " AND " + dataExport.getDataMappingSourceField("quoteID") + " LIKE '%" + (!string.IsNullOrWhiteSpace(searchString) ? searchString.Replace("'", "''") : "") + "%' ";
                        }
                        else if (searchType.ToLower() == "orderid" && dataExport.exportFieldMap.ContainsKey("referenceNumber") && dataExport.exportFieldMap.ContainsKey("referenceType"))
                        {
                            // orderid finds quotes linked to a sales order by reference number and
                            // the RECORD_LINE_TYPE_ORDER_SALE reference type.
                            strWhereClause += " AND " + dataExport.getDataMappingSourceField("referenceNumber") + " LIKE '%" + (!string.IsNullOrWhiteSpace(searchString) ? searchString.Replace("'", "''") : "") + "%' AND " + dataExport.getDataMappingSourceField("referenceType") + " = '" + ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE + "'";
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(searchString) && dataExport.exportFieldMap.ContainsKey("quoteNumber"))
                        {
                            // With no searchType, the search matches inside quoteNumber, provided
                            // it is mapped.
                            strWhereClause += " AND " + dataExport.getDataMappingSourceField("quoteNumber") + " LIKE '%" + searchString.Replace("'", "''") + "%' ";
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(outstandingRecords) && outstandingRecords.ToUpper() == "TRUE")
                    {
                        if (!string.IsNullOrWhiteSpace(outstandingRecords) && dataExport.exportFieldMap.ContainsKey("balance"))
                        {
                            // The outstanding filter applies to quotes as well and keeps only rows
                            // whose balance is above zero.
                            strWhereClause += " AND " + dataExport.getDataMappingSourceField("balance") + " > 0 ";
                        }
                    }

                    //set Date clause
                    string strWhereDateClause = "";
                    if (dataExport.exportFieldMap.ContainsKey("quoteDate"))
                    {
                        // The date condition comes from quoteDate when it is mapped. It is built
                        // after the key and search text but placed before them in the query.
                        strWhereDateClause = setAccountingRecordDateClause(beginDate, endDate, dataExport.getDataMappingSourceField("quoteDate"))+" ";
                    }

                    //Paginate records
                    string strLimitClause = "";
                    if (numberOfRecords > 0)
                    {
                        int recordOffset = 0;
                        if (pageNumber > 1)
                        {
                            // Page 2 with 30 records per page skips 30 rows.
                            recordOffset = (pageNumber - 1) * numberOfRecords;
                        }
                        // This paging text needs an ORDER BY, from quoteDate or from the template.
                        strLimitClause = " OFFSET " + recordOffset + " ROWS FETCH NEXT " + numberOfRecords + " ROWS ONLY ";
                    }

                    //sort by date
                    string strOrderByClause = "";
                    if (dataExport.exportFieldMap.ContainsKey("quoteDate"))
                    {
                        // Quotes are returned newest first by quoteDate.
                        strOrderByClause = " ORDER BY " + dataExport.getDataMappingSourceField("quoteDate") + " DESC ";
                    }

                    //Replace SQL Query parameters
                    string strSQLQuery = dataExport.builtDataQuery.Replace("{keyCustomerAccountID}", keyCustomerAccountID.Replace("'", "''")).Replace("{recordType}", recordType).Replace("{pageNumber}", pageNumber.ToString()).Replace("{numberOfRecords}", numberOfRecords.ToString()).Replace("{orderByClause}", strOrderByClause).Replace("{limitClause}", strLimitClause).Replace("{whereClause}", strWhereDateClause + strWhereClause);

                    // The logged query has the date text followed by the key, search and
                    // outstanding conditions inside {whereClause}.
                    Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "SQL: " + strSQLQuery);

                    //==== JSON function handling
                    if (strSQLQuery.Trim().Contains("==JSON-FUNC-EVAL=="))
                    {
                        //load request param variables and other 
                        JToken requestParams = UtilsDataParserWebServiceJSON.getRequestParams();
                        // Quotes receive the same parameter set as the other branches.
                        requestParams["keyCustomerAccountID"] = keyCustomerAccountID.Replace("'", "''");
                        requestParams["keyCustomerAccountIDRaw"] = keyCustomerAccountID;
                        requestParams["recordType"] = recordType;
                        requestParams["pageNumber"] = pageNumber.ToString();
                        requestParams["numberOfRecords"] = numberOfRecords.ToString();
                        requestParams["beginDate"] = beginDate.ToString();
                        requestParams["endDate"] = endDate.ToString();
                        requestParams["orderByClause"] = !string.IsNullOrWhiteSpace(strOrderByClause) ? strOrderByClause.ToString() : "";
                        requestParams["outstandingRecords"] = outstandingRecords != null && outstandingRecords.ToUpper() == "TRUE" ? "true" : "false";
                        requestParams["searchString"] = !string.IsNullOrWhiteSpace(searchString) ? searchString.ToString() : "";
                        requestParams["keyRecordIDs"] = !string.IsNullOrWhiteSpace(keyRecordIDs) ? keyRecordIDs.ToString() : "";
                        requestParams["searchType"] = !string.IsNullOrWhiteSpace(searchType) ? searchType.ToString() : "";

                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "SQL to evaluate: " + strSQLQuery + "\nRequest Parameters:\n" + requestParams.ToString());
                        //do JSON expression evaluation
                        strSQLQuery = UtilsDataParserWebServiceJSON.evaluateJSONExpression(strSQLQuery.Trim(), requestParams, 0, 0, pageNumber);
                        // The query is fully built and evaluated before any connection exists. An
                        // evaluation error here therefore leaves no connection to close.
                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "Evaluated SQL: " + strSQLQuery);
                    }

                    //establish connection
                    AdaptorDataSourceMSSQLServer ConnectorDataSource = ((AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource);
                    // Unlike the other branches, the quote branch builds its connection only after
                    // the query text is final.
                    SqlConnectionStringBuilder ConnectionStringBuilder = new SqlConnectionStringBuilder();
                    ConnectionStringBuilder.DataSource = ConnectorDataSource.dataSourceLocation;
                    ConnectionStringBuilder.InitialCatalog = ConnectorDataSource.dataSourceName;
                    ConnectionStringBuilder.UserID = ConnectorDataSource.dataSourceUserName;
                    ConnectionStringBuilder.Password = ConnectorDataSource.dataSourceUserPassword;
                    SqlConnection mssqlServerConnect = new SqlConnection(ConnectionStringBuilder.ConnectionString);
                    // The command is created before Open. It only holds the text and the
                    // connection until it is executed.
                    SqlCommand sqlCommand = new SqlCommand(strSQLQuery, mssqlServerConnect);
                    // An open failure here goes to the outer catch, after the quote SQL has
                    // already been logged.
                    mssqlServerConnect.Open();

                    // Only executing and reading are inside this try. Their failures report a data
                    // source processing error.
                    try
                    {
                        SqlDataReader sqlReader = sqlCommand.ExecuteReader();

                        // One quote record is built per row, in query order.
                        while (sqlReader.Read())
                        {
                            quoteRecord = new ESDRecordCustomerAccountEnquiryQuote();

                            // Quote fields use the same mapped-and-not-NULL guard. A mapped alias
                            // that is missing from the result fails the whole page.
                            if (dataExport.exportFieldMap.ContainsKey("keyCustomerAccountID") && sqlReader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")] != DBNull.Value)
                            {
                                quoteRecord.keyCustomerAccountID = sqlReader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("referenceNumber") && sqlReader[dataExport.getDataMappingFieldAlias("referenceNumber")] != DBNull.Value)
                            {
                                quoteRecord.referenceNumber = sqlReader[dataExport.getDataMappingFieldAlias("referenceNumber")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("customerReference") && sqlReader[dataExport.getDataMappingFieldAlias("customerReference")] != DBNull.Value)
                            {
                                quoteRecord.customerReference = sqlReader[dataExport.getDataMappingFieldAlias("customerReference")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("quoteID") && sqlReader[dataExport.getDataMappingFieldAlias("quoteID")] != DBNull.Value)
                            {
                                quoteRecord.quoteID = sqlReader[dataExport.getDataMappingFieldAlias("quoteID")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("referenceType") && sqlReader[dataExport.getDataMappingFieldAlias("referenceType")] != DBNull.Value)
                            {
                                quoteRecord.referenceType = sqlReader[dataExport.getDataMappingFieldAlias("referenceType")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("keyQuoteID") && sqlReader[dataExport.getDataMappingFieldAlias("keyQuoteID")] != DBNull.Value)
                            {
                                // keyQuoteID is read as text here, even when the IN filter treated
                                // it as a number.
                                quoteRecord.keyQuoteID = sqlReader[dataExport.getDataMappingFieldAlias("keyQuoteID")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("referenceKeyID") && sqlReader[dataExport.getDataMappingFieldAlias("referenceKeyID")] != DBNull.Value)
                            {
                                quoteRecord.referenceKeyID = sqlReader[dataExport.getDataMappingFieldAlias("referenceKeyID")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("customerAccountCode") && sqlReader[dataExport.getDataMappingFieldAlias("customerAccountCode")] != DBNull.Value)
                            {
                                quoteRecord.customerAccountCode = sqlReader[dataExport.getDataMappingFieldAlias("customerAccountCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("quoteDate") && sqlReader[dataExport.getDataMappingFieldAlias("quoteDate")] != DBNull.Value)
                            {
                                // quoteDate accepts either form. A datetime column is converted to
                                // milliseconds since the epoch reference, and any other value is
                                // treated as epoch milliseconds already.
                                if (sqlReader[dataExport.getDataMappingFieldAlias("quoteDate")] is DateTime)
                                {
                                    TimeSpan quoteTSMilli = Convert.ToDateTime(sqlReader[dataExport.getDataMappingFieldAlias("quoteDate")]) - unix_1970_1_1;
                                    // A quote two days after the epoch reference gives
                                    // 172,800,000. The cast drops fractional milliseconds.
                                    quoteRecord.quoteDate = (long)quoteTSMilli.TotalMilliseconds;
                                }
                                else
                                {
                                    quoteRecord.quoteDate = Convert.ToInt64(sqlReader[dataExport.getDataMappingFieldAlias("quoteDate")]);
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("quoteNumber") && sqlReader[dataExport.getDataMappingFieldAlias("quoteNumber")] != DBNull.Value)
                            {
                                quoteRecord.quoteNumber = sqlReader[dataExport.getDataMappingFieldAlias("quoteNumber")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingAddress1") && sqlReader[dataExport.getDataMappingFieldAlias("billingAddress1")] != DBNull.Value)
                            {
                                quoteRecord.billingAddress1 = sqlReader[dataExport.getDataMappingFieldAlias("billingAddress1")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingAddress2") && sqlReader[dataExport.getDataMappingFieldAlias("billingAddress2")] != DBNull.Value)
                            {
                                quoteRecord.billingAddress2 = sqlReader[dataExport.getDataMappingFieldAlias("billingAddress2")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingAddress3") && sqlReader[dataExport.getDataMappingFieldAlias("billingAddress3")] != DBNull.Value)
                            {
                                quoteRecord.billingAddress3 = sqlReader[dataExport.getDataMappingFieldAlias("billingAddress3")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingCountry") && sqlReader[dataExport.getDataMappingFieldAlias("billingCountry")] != DBNull.Value)
                            {
                                quoteRecord.billingCountry = sqlReader[dataExport.getDataMappingFieldAlias("billingCountry")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingStateProvince") && sqlReader[dataExport.getDataMappingFieldAlias("billingStateProvince")] != DBNull.Value)
                            {
                                quoteRecord.billingStateProvince = sqlReader[dataExport.getDataMappingFieldAlias("billingStateProvince")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("comment") && sqlReader[dataExport.getDataMappingFieldAlias("comment")] != DBNull.Value)
                            {
                                quoteRecord.comment = sqlReader[dataExport.getDataMappingFieldAlias("comment")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("creationDate") && sqlReader[dataExport.getDataMappingFieldAlias("creationDate")] != DBNull.Value)
                            {
                                // Only the quote branch accepts a datetime creationDate. The other
                                // branches require a number for this field.
                                if (sqlReader[dataExport.getDataMappingFieldAlias("creationDate")] is DateTime)
                                {
                                    TimeSpan createTSMilli = Convert.ToDateTime(sqlReader[dataExport.getDataMappingFieldAlias("creationDate")]) - unix_1970_1_1;
                                    // The elapsed time is truncated to whole milliseconds.
                                    quoteRecord.creationDate = (long)createTSMilli.TotalMilliseconds;
                                }
                                else
                                {
                                    quoteRecord.creationDate = Convert.ToInt64(sqlReader[dataExport.getDataMappingFieldAlias("creationDate")]);
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("currencyCode") && sqlReader[dataExport.getDataMappingFieldAlias("currencyCode")] != DBNull.Value)
                            {
                                quoteRecord.currencyCode = sqlReader[dataExport.getDataMappingFieldAlias("currencyCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryAddress1") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryAddress1")] != DBNull.Value)
                            {
                                quoteRecord.deliveryAddress1 = sqlReader[dataExport.getDataMappingFieldAlias("deliveryAddress1")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryAddress2") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryAddress2")] != DBNull.Value)
                            {
                                quoteRecord.deliveryAddress2 = sqlReader[dataExport.getDataMappingFieldAlias("deliveryAddress2")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryAddress3") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryAddress3")] != DBNull.Value)
                            {
                                quoteRecord.deliveryAddress3 = sqlReader[dataExport.getDataMappingFieldAlias("deliveryAddress3")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryCountry") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryCountry")] != DBNull.Value)
                            {
                                quoteRecord.deliveryCountry = sqlReader[dataExport.getDataMappingFieldAlias("deliveryCountry")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryStateProvince") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryStateProvince")] != DBNull.Value)
                            {
                                quoteRecord.deliveryStateProvince = sqlReader[dataExport.getDataMappingFieldAlias("deliveryStateProvince")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryContact") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryContact")] != DBNull.Value)
                            {
                                quoteRecord.deliveryContact = sqlReader[dataExport.getDataMappingFieldAlias("deliveryContact")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryOrgName") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryOrgName")] != DBNull.Value)
                            {
                                quoteRecord.deliveryOrgName = sqlReader[dataExport.getDataMappingFieldAlias("deliveryOrgName")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryCountryCodeISO2") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO2")] != DBNull.Value)
                            {
                                quoteRecord.deliveryCountryCodeISO2 = sqlReader[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO2")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryCountryCodeISO3") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO3")] != DBNull.Value)
                            {
                                quoteRecord.deliveryCountryCodeISO3 = sqlReader[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO3")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryPostcode") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryPostcode")] != DBNull.Value)
                            {
                                quoteRecord.deliveryPostcode = sqlReader[dataExport.getDataMappingFieldAlias("deliveryPostcode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryPurchaseOrderCode") && sqlReader[dataExport.getDataMappingFieldAlias("deliveryPurchaseOrderCode")] != DBNull.Value)
                            {
                                quoteRecord.deliveryPurchaseOrderCode = sqlReader[dataExport.getDataMappingFieldAlias("deliveryPurchaseOrderCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingContact") && sqlReader[dataExport.getDataMappingFieldAlias("billingContact")] != DBNull.Value)
                            {
                                quoteRecord.billingContact = sqlReader[dataExport.getDataMappingFieldAlias("billingContact")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingOrgName") && sqlReader[dataExport.getDataMappingFieldAlias("billingOrgName")] != DBNull.Value)
                            {
                                quoteRecord.billingOrgName = sqlReader[dataExport.getDataMappingFieldAlias("billingOrgName")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingCountryCodeISO2") && sqlReader[dataExport.getDataMappingFieldAlias("billingCountryCodeISO2")] != DBNull.Value)
                            {
                                quoteRecord.billingCountryCodeISO2 = sqlReader[dataExport.getDataMappingFieldAlias("billingCountryCodeISO2")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingCountryCodeISO3") && sqlReader[dataExport.getDataMappingFieldAlias("billingCountryCodeISO3")] != DBNull.Value)
                            {
                                quoteRecord.billingCountryCodeISO3 = sqlReader[dataExport.getDataMappingFieldAlias("billingCountryCodeISO3")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("billingPostcode") && sqlReader[dataExport.getDataMappingFieldAlias("billingPostcode")] != DBNull.Value)
                            {
                                quoteRecord.billingPostcode = sqlReader[dataExport.getDataMappingFieldAlias("billingPostcode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("expectedDeliveryDate") && sqlReader[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")] != DBNull.Value)
                            {
                                // expectedDeliveryDate has the same dual handling as in the
                                // invoice and order branches.
                                if (sqlReader[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")] is DateTime)
                                {
                                    TimeSpan expectedDeliveryTSMilli = Convert.ToDateTime(sqlReader[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")]) - unix_1970_1_1;
                                    quoteRecord.expectedDeliveryDate = (long)expectedDeliveryTSMilli.TotalMilliseconds;
                                }
                                else
                                {
                                    quoteRecord.expectedDeliveryDate = Convert.ToInt64(sqlReader[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")]);
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierCode") && sqlReader[dataExport.getDataMappingFieldAlias("freightCarrierCode")] != DBNull.Value)
                            {
                                quoteRecord.freightCarrierCode = sqlReader[dataExport.getDataMappingFieldAlias("freightCarrierCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierName") && sqlReader[dataExport.getDataMappingFieldAlias("freightCarrierName")] != DBNull.Value)
                            {
                                quoteRecord.freightCarrierName = sqlReader[dataExport.getDataMappingFieldAlias("freightCarrierName")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("freightSystemRefCode") && sqlReader[dataExport.getDataMappingFieldAlias("freightSystemRefCode")] != DBNull.Value)
                            {
                                quoteRecord.freightSystemRefCode = sqlReader[dataExport.getDataMappingFieldAlias("freightSystemRefCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierConsignCode") && sqlReader[dataExport.getDataMappingFieldAlias("freightCarrierConsignCode")] != DBNull.Value)
                            {
                                quoteRecord.freightCarrierConsignCode = sqlReader[dataExport.getDataMappingFieldAlias("freightCarrierConsignCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierTrackingCode") && sqlReader[dataExport.getDataMappingFieldAlias("freightCarrierTrackingCode")] != DBNull.Value)
                            {
                                quoteRecord.freightCarrierTrackingCode = sqlReader[dataExport.getDataMappingFieldAlias("freightCarrierTrackingCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierServiceCode") && sqlReader[dataExport.getDataMappingFieldAlias("freightCarrierServiceCode")] != DBNull.Value)
                            {
                                quoteRecord.freightCarrierServiceCode = sqlReader[dataExport.getDataMappingFieldAlias("freightCarrierServiceCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierAccountCode") && sqlReader[dataExport.getDataMappingFieldAlias("freightCarrierAccountCode")] != DBNull.Value)
                            {
                                quoteRecord.freightCarrierAccountCode = sqlReader[dataExport.getDataMappingFieldAlias("freightCarrierAccountCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("description") && sqlReader[dataExport.getDataMappingFieldAlias("description")] != DBNull.Value)
                            {
                                quoteRecord.description = sqlReader[dataExport.getDataMappingFieldAlias("description")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("expiryDate") && sqlReader[dataExport.getDataMappingFieldAlias("expiryDate")] != DBNull.Value)
                            {
                                // expiryDate accepts a datetime or a number. Only quotes carry
                                // this field.
                                if (sqlReader[dataExport.getDataMappingFieldAlias("expiryDate")] is DateTime)
                                {
                                    TimeSpan expiredTSMilli = Convert.ToDateTime(sqlReader[dataExport.getDataMappingFieldAlias("expiryDate")]) - unix_1970_1_1;
                                    // An expiry 12 hours after the epoch reference gives
                                    // 43,200,000.
                                    quoteRecord.expiryDate = (long)expiredTSMilli.TotalMilliseconds;
                                }
                                else
                                {
                                    quoteRecord.expiryDate = Convert.ToInt64(sqlReader[dataExport.getDataMappingFieldAlias("expiryDate")]);
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("language") && sqlReader[dataExport.getDataMappingFieldAlias("language")] != DBNull.Value)
                            {
                                quoteRecord.language = sqlReader[dataExport.getDataMappingFieldAlias("language")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("locationCode") && sqlReader[dataExport.getDataMappingFieldAlias("locationCode")] != DBNull.Value)
                            {
                                quoteRecord.locationCode = sqlReader[dataExport.getDataMappingFieldAlias("locationCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("keyLocationID") && sqlReader[dataExport.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value)
                            {
                                quoteRecord.keyLocationID = sqlReader[dataExport.getDataMappingFieldAlias("keyLocationID")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("locationLabel") && sqlReader[dataExport.getDataMappingFieldAlias("locationLabel")] != DBNull.Value)
                            {
                                quoteRecord.locationLabel = sqlReader[dataExport.getDataMappingFieldAlias("locationLabel")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("locationType") && sqlReader[dataExport.getDataMappingFieldAlias("locationType")] != DBNull.Value)
                            {
                                quoteRecord.locationType = sqlReader[dataExport.getDataMappingFieldAlias("locationType")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("salesRepCode") && sqlReader[dataExport.getDataMappingFieldAlias("salesRepCode")] != DBNull.Value)
                            {
                                quoteRecord.salesRepCode = sqlReader[dataExport.getDataMappingFieldAlias("salesRepCode")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("salesRepName") && sqlReader[dataExport.getDataMappingFieldAlias("salesRepName")] != DBNull.Value)
                            {
                                quoteRecord.salesRepName = sqlReader[dataExport.getDataMappingFieldAlias("salesRepName")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("taxNumber") && sqlReader[dataExport.getDataMappingFieldAlias("taxNumber")] != DBNull.Value)
                            {
                                quoteRecord.taxNumber = sqlReader[dataExport.getDataMappingFieldAlias("taxNumber")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("taxLabel") && sqlReader[dataExport.getDataMappingFieldAlias("taxLabel")] != DBNull.Value)
                            {
                                // taxLabel appears only in the quote branch's field list.
                                quoteRecord.taxLabel = sqlReader[dataExport.getDataMappingFieldAlias("taxLabel")].ToString();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("taxRate") && sqlReader[dataExport.getDataMappingFieldAlias("taxRate")] != DBNull.Value)
                            {
                                // Quote amounts are decimals converted with Convert.ToDecimal, and
                                // a failed conversion fails the page.
                                quoteRecord.taxRate = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("taxRate")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalDiscountsExTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalDiscountsExTax")] != DBNull.Value)
                            {
                                quoteRecord.totalDiscountsExTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalDiscountsExTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalDiscountsIncTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalDiscountsIncTax")] != DBNull.Value)
                            {
                                quoteRecord.totalDiscountsIncTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalDiscountsIncTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalExTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalExTax")] != DBNull.Value)
                            {
                                quoteRecord.totalExTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalExTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalExtraChargesExTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalExtraChargesExTax")] != DBNull.Value)
                            {
                                quoteRecord.totalExtraChargesExTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalExtraChargesExTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalExtraChargesIncTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalExtraChargesIncTax")] != DBNull.Value)
                            {
                                quoteRecord.totalExtraChargesIncTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalExtraChargesIncTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalFreightExTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalFreightExTax")] != DBNull.Value)
                            {
                                quoteRecord.totalFreightExTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalFreightExTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalFreightIncTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalFreightIncTax")] != DBNull.Value)
                            {
                                quoteRecord.totalFreightIncTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalFreightIncTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalIncTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalIncTax")] != DBNull.Value)
                            {
                                quoteRecord.totalIncTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalIncTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalLeviesExTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalLeviesExTax")] != DBNull.Value)
                            {
                                quoteRecord.totalLeviesExTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalLeviesExTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalLeviesIncTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalLeviesIncTax")] != DBNull.Value)
                            {
                                quoteRecord.totalLeviesIncTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalLeviesIncTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalPaid") && sqlReader[dataExport.getDataMappingFieldAlias("totalPaid")] != DBNull.Value)
                            {
                                quoteRecord.totalPaid = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalPaid")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalQuantity") && sqlReader[dataExport.getDataMappingFieldAlias("totalQuantity")] != DBNull.Value)
                            {
                                quoteRecord.totalQuantity = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalQuantity")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("totalTax") && sqlReader[dataExport.getDataMappingFieldAlias("totalTax")] != DBNull.Value)
                            {
                                quoteRecord.totalTax = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("totalTax")]);
                            }

                            if (dataExport.exportFieldMap.ContainsKey("balance") && sqlReader[dataExport.getDataMappingFieldAlias("balance")] != DBNull.Value)
                            {
                                // balance is read through its alias, while the outstanding filter
                                // above used its source column.
                                quoteRecord.balance = Convert.ToDecimal(sqlReader[dataExport.getDataMappingFieldAlias("balance")]);
                            }

                            // The quote record is added after all its fields are set.
                            quoteRecord_list.Add(quoteRecord);
                        }

                        // dataFields is recorded only after every quote row is read.
                        requestConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                        requestProcessedOK = true;
                        // The closing block replaces this message on success.
                        customerAccountEnquiry.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, strSQLQuery, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception sqlEx)
                    {
                        // In this branch the log carries only the exception message, without the
                        // query text.
                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, sqlEx.Message, DATA_SOURCE_INTERNAL_NAME);
                        // Quotes read before the failure are discarded, because requestProcessedOK
                        // stays false.
                        customerAccountEnquiry.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Close also runs after an inner failure, because the inner catch does not
                    // rethrow.
                    mssqlServerConnect.Close();
                }
                //==================================================================================================//
            }
            catch (Exception ex)
            {
                // Unlike the inner catch, this handler stores its message in the document, so the
                // caller sees the exception text.
                customerAccountEnquiry.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 2, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                // Connection, cast, placeholder and evaluation errors all map to this status.
                // requestProcessedOK stays false, so no records are attached.
                customerAccountEnquiry.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Records and success status are attached only after a branch read every row without
            // error. Every other path returns the status set earlier.
            if (requestProcessedOK)
            {
                // Each check pairs recordType with its list. A branch that ran but failed never
                // reaches this point, because the flag gates the whole block.
                if (recordType == "INVOICE" && invoiceRecord_list != null)
                {
                    customerAccountEnquiry.invoiceRecords = invoiceRecord_list.ToArray();
                    // totalDataRecords counts the rows of this page only. If 45 rows match and the
                    // request asks for page 3 of 20, it reads 5, not 45.
                    customerAccountEnquiry.totalDataRecords = customerAccountEnquiry.invoiceRecords.Length;
                }
                else if (recordType == "TRANSACTION" && transactionRecord_list != null)
                {
                    customerAccountEnquiry.transactionRecords = transactionRecord_list.ToArray();
                    // For transactions, the count likewise reflects the page that was returned.
                    customerAccountEnquiry.totalDataRecords = customerAccountEnquiry.transactionRecords.Length;
                }
                else if (recordType == "ORDER_SALE" && orderSaleRecord_list != null)
                {
                    customerAccountEnquiry.orderSaleRecords = orderSaleRecord_list.ToArray();
                    // The order count is the number of order rows read on this page.
                    customerAccountEnquiry.totalDataRecords = customerAccountEnquiry.orderSaleRecords.Length;
                }
                else if (recordType == "BACKORDER" && backOrderRecord_list != null)
                {
                    customerAccountEnquiry.backOrderRecords = backOrderRecord_list.ToArray();
                    // The back order count is the number of rows on this page.
                    customerAccountEnquiry.totalDataRecords = customerAccountEnquiry.backOrderRecords.Length;
                }
                else if (recordType == "PAYMENT" && paymentRecord_list != null)
                {
                    customerAccountEnquiry.paymentRecords = paymentRecord_list.ToArray();
                    // The payment count is the number of rows on this page.
                    customerAccountEnquiry.totalDataRecords = customerAccountEnquiry.paymentRecords.Length;
                }
                else if (recordType == "CREDIT" && creditRecord_list != null)
                {
                    customerAccountEnquiry.creditRecords = creditRecord_list.ToArray();
                    // The credit count is the number of rows on this page.
                    customerAccountEnquiry.totalDataRecords = customerAccountEnquiry.creditRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_QUOTE && quoteRecord_list != null)
                {
                    // RECORD_TYPE_QUOTE is compared here again, the same constant the quote branch
                    // was chosen by.
                    customerAccountEnquiry.quoteRecords = quoteRecord_list.ToArray();
                    customerAccountEnquiry.totalDataRecords = customerAccountEnquiry.quoteRecords.Length;
                }

                // configs receives the dictionary holding dataFields from the branch that ran.
                customerAccountEnquiry.configs = requestConfigs;
                // Success replaces the initial unknown-error status.
                customerAccountEnquiry.resultStatus = WebResultConstants.RESULT_SUCCESS;
                // This message replaces the SQL-bearing message set inside the branch, so the
                // returned document carries this empty-detail message instead.
                customerAccountEnquiry.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, "", DATA_SOURCE_INTERNAL_NAME);
            }

            // The same document object is returned on every path: filled on success, or holding
            // the status and message set on failure.
            return customerAccountEnquiry;
        }
    }
}
