using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EcommerceStandardsDocuments;
using ConnectorLibrary;
using System.Dynamic;
using System.Data.Odbc;
using System.Web;
using System.Data.Common;
using System.Data.SQLite;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeODBC
    {
        /// <summary>
        /// Returns the document for every input that gets past the first line, because exceptions
        /// raised inside the try below are caught and turned into resultStatus codes rather than
        /// rethrown. recordType chooses one of seven branches, and any other value leaves the
        /// initial unknown-error document untouched. keyRecordIDs is a comma-separated list,
        /// outstandingRecords is compared with "TRUE" ignoring case, and pageNumber with
        /// numberOfRecords drive a LIMIT clause. beginDate and endDate are only handed to the two
        /// date-clause helpers, and only when the branch's own date field is mapped.
        /// </summary>
        public static ESDocumentCustomerAccountEnquiry getCustomerAccountEnquiryRecords(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string keyCustomerAccountID, string recordType, long beginDate, long endDate, int pageNumber, int numberOfRecords, string outstandingRecords, string searchString, string keyRecordIDs, string searchType)
        {
            // The starting status RESULT_ERROR_UNKNOWN and the code 5 message are what the caller
            // receives when recordType matches no branch, since nothing below then touches the
            // document. Every branch that does run later overwrites resultStatus, either with
            // success in the final block or with an error in one of the catch blocks.
            ESDocumentCustomerAccountEnquiry eSDocumentROOT = new ESDocumentCustomerAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 5));
            // Set only after a reader loop finishes without throwing, including when that loop
            // read zero rows. It gates the final block, so a failed read returns no record arrays
            // and keeps whatever error status the catch set.
            bool rowsReceived = false;
            // Receives its single "dataFields" entry only in the success path of a branch. Exactly
            // one branch runs per call, so the Add below never meets a duplicate key.
            Dictionary<string, string> dictionaryConfig = new Dictionary<string, string>();

            Dictionary<string, int> dictionaryRecordsSummary = new Dictionary<string, int>();
            // Each list stays null unless its own branch runs; the final block checks both the
            // record type and that the list is non-null before copying it into the document, so
            // only one record array is ever filled.
            List<ESDRecordCustomerAccountEnquiryInvoice> listRecords = null;
            // Shared holder for the invoice row being built; the loop assigns a new object on
            // every row before filling it, so the entries added to the list never alias one
            // another.
            ESDRecordCustomerAccountEnquiryInvoice eSDRecord = null;
            // Sales-order holders, used only when recordType equals RECORD_LINE_TYPE_ORDER_SALE,
            // which is the constant the third branch compares against.
            List<ESDRecordCustomerAccountEnquiryOrderSale> listOrderSaleRecords = null;
            ESDRecordCustomerAccountEnquiryOrderSale eSDOrderSaleRecord = null;
            // Transaction holders; that branch fills far fewer fields than the others and applies
            // no ID, search or outstanding filters.
            List<ESDRecordCustomerAccountEnquiryTransaction> listTransactionRecords = null;
            ESDRecordCustomerAccountEnquiryTransaction eSDTransactionRecord = null;
            List<ESDRecordCustomerAccountEnquiryBackOrder> listBackOrderRecords = null;
            ESDRecordCustomerAccountEnquiryBackOrder eSDBackOrderRecord = null;
            List<ESDRecordCustomerAccountEnquiryPayment> listPaymentRecords = null;
            ESDRecordCustomerAccountEnquiryPayment eSDPaymentRecord = null;
            // Credit holders; the credit branch reads neither balance nor totalPaid, unlike the
            // invoice, order and quote branches.
            List<ESDRecordCustomerAccountEnquiryCredit> listCreditRecords = null;
            ESDRecordCustomerAccountEnquiryCredit eSDCreditRecord = null;
            List<ESDRecordCustomerAccountEnquiryQuote> listQuoteRecords = null;
            ESDRecordCustomerAccountEnquiryQuote eSDQuoteRecord = null;
            // Unix epoch in UTC. Date columns returned as DateTime are subtracted from it to give
            // milliseconds, so 2020-01-01 00:00:00 becomes 1577836800000. DateTime subtraction
            // works on ticks and ignores Kind, so a driver value with Unspecified kind is treated
            // as though it were UTC.
            DateTime origin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            // Anything thrown while reading the mapping, building or binding a query, casting the
            // data source or opening the connection lands in the outer catch, which reports a
            // configuration error. Failures while executing the query or reading rows are caught
            // inside each branch instead and reported as data source errors.
            try
            {
                // Asks the field mapping whether the customer account key is numeric; the answer
                // decides whether the key is bound as a long or as the caller's original string.
                bool isCodeInteger = isDataMappingFieldANumber(dataExport.exportFieldMap, "keyCustomerAccountID", true);
                long valLong = 0;
                // Defaults to the raw string, so a text mapping, an unparsable value or a null key
                // passes through unchanged; long.TryParse simply returns false for null rather
                // than throwing.
                object keyCustomerAccountValue = keyCustomerAccountID;
                // Example with a numeric mapping: "00123" binds 123L, while "AB12" fails to parse
                // and stays the string "AB12". TryParse uses NumberStyles.Integer, so surrounding
                // spaces and a leading sign such as " -5 " are accepted.
                if (isCodeInteger == true && long.TryParse(keyCustomerAccountID, out valLong) == true)
                {
                    // Boxing the parsed long lets the ODBC parameter carry a numeric type, so a
                    // numeric key column is compared with a number rather than with text.
                    keyCustomerAccountValue = valLong;
                }


                // Invoice branch. Like every branch it builds its own where text, parameter list,
                // two date fragments, paging and ordering, then binds the template, runs it and
                // maps each row into its own record type.
                if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE) {
                    // Created before any filtering, so an empty result still gives a non-null list
                    // and, on success, an empty invoiceRecords array rather than none.
                    listRecords = new List<ESDRecordCustomerAccountEnquiryInvoice>();
                    // Each filter below appends a fragment that starts with " AND ", so the
                    // template must put {whereClause} after an existing condition such as the
                    // customer key test; left empty it adds no restriction.
                    string whereClause1 = "";
                    // Values for the '?' markers in whereClause1, added in the same order as the
                    // markers are appended. bindCustomerAccountEnquiryQuery copies this whole list
                    // once for every where placeholder the template contains.
                    List<object> whereParameters1 = new List<object>();
                    //Record IDs
                    if (!string.IsNullOrWhiteSpace(keyRecordIDs) && dataExport.exportFieldMap.ContainsKey("keyInvoiceID"))
                    {
                        // Holds one "?" per ID; only its length matters, because the values
                        // themselves go into whereParameters1.
                        List<string> listRecordIDs1 = new List<string>();
                        // RemoveEmptyEntries drops blanks left by stray commas, so "101,,205,"
                        // gives ["101","205"]. Entries are not trimmed, so " 205" keeps its
                        // leading space on the string path.
                        string[] array1 = keyRecordIDs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        // Checked once for the whole list; each ID can still fall back to a string
                        // when it does not parse.
                        bool isIDInteger = isDataMappingFieldANumber(dataExport.exportFieldMap, "keyInvoiceID", true);

                        foreach (string id1 in array1)
                        {
                            long valLong1 = 0;
                            // Example with a numeric mapping: "205" binds 205L, while "INV-9"
                            // fails to parse and falls through to the decoded string. With a text
                            // mapping every ID takes the decode path, even when it looks numeric.
                            if (isIDInteger == true && long.TryParse(id1, out valLong1) == true)
                            {
                                whereParameters1.Add(valLong1);
                            }
                            else
                            {
                                // UrlDecode turns %XX sequences and '+' back into characters, so
                                // an ID that itself contains a comma can arrive as "A%2C1" and be
                                // matched as "A,1" without being broken by the comma split above.
                                whereParameters1.Add(HttpUtility.UrlDecode(id1));
                            }

                            // One marker per value added just above, so the IN list and the
                            // parameter list always have the same length and stay aligned.
                            listRecordIDs1.Add("?");
                        }

                        // Guards input made only of commas, such as ",,": it is not blank, yet
                        // splits into nothing, and an empty IN() is rejected by most SQL dialects.
                        if (listRecordIDs1.Count > 0)
                        {
                            // The mapped source column name is pasted into the text while the IDs
                            // stay as markers, so two IDs give " AND <keyInvoiceID source column>
                            // IN(?,?) ".
                            whereClause1 += " AND " + dataExport.getDataMappingSourceField("keyInvoiceID") + " IN(" + string.Join(",", listRecordIDs1) + ") ";
                        }
                    }

                    // A non-blank searchType selects one of three targeted searches and suppresses
                    // the plain invoiceNumber search below. A searchType that matches none of
                    // them, or whose fields are not mapped, adds no search filter at all.
                    if (!string.IsNullOrWhiteSpace(searchType))
                    {
                        // ToLower makes the type name case-insensitive, so "ReferenceRecordID"
                        // also matches; the search text is then compared against the mapped
                        // invoiceID column.
                        if (searchType.ToLower() == "referencerecordid" && dataExport.exportFieldMap.ContainsKey("invoiceID"))
                        {
                            whereClause1 += " AND " + dataExport.getDataMappingSourceField("invoiceID") + " LIKE ? ";
                            // A blank searchString becomes "%%", which LIKE treats as matching
                            // every non-null value, so the filter then only drops rows whose
                            // invoiceID is null.
                            whereParameters1.Add("%" + (!string.IsNullOrWhiteSpace(searchString) ? searchString : "") + "%");
                        }else if (searchType.ToLower() == "orderid" && dataExport.exportFieldMap.ContainsKey("referenceNumber") && dataExport.exportFieldMap.ContainsKey("referenceType")) //IN SALES
                        {
                            // Searches invoices by the sales order they refer to: referenceNumber
                            // is matched with LIKE and referenceType must equal the order-sale
                            // constant, written between quotes straight into the SQL text. Only
                            // the search text is a parameter, so one value is added below for the
                            // single marker.
                            whereClause1 += " AND " + dataExport.getDataMappingSourceField("referenceNumber") + " LIKE ? AND " + dataExport.getDataMappingSourceField("referenceType") + " = '" + ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE + "' ";
                            whereParameters1.Add("%" + (!string.IsNullOrWhiteSpace(searchString) ? searchString : "") + "%");
                        }else if(searchType.ToLower() == "customerreference" && dataExport.exportFieldMap.ContainsKey("customerReference"))
                        {
                            // Matches the customer's own reference on the invoice; without a
                            // mapped customerReference this search type is silently skipped.
                            whereClause1 += " AND " + dataExport.getDataMappingSourceField("customerReference") + " LIKE ? ";
                            whereParameters1.Add("%" + (!string.IsNullOrWhiteSpace(searchString) ? searchString : "") + "%");
                        }
                    }
                    else if (!string.IsNullOrWhiteSpace(searchString) && dataExport.exportFieldMap.ContainsKey("invoiceNumber"))
                    {
                        // Default search when no searchType is given: "123" becomes the parameter
                        // "%123%", matching any invoice number that contains 123. It needs both
                        // non-blank search text and a mapped invoiceNumber.
                        whereClause1 += " AND " + dataExport.getDataMappingSourceField("invoiceNumber") + " LIKE ? ";
                        whereParameters1.Add("%" + searchString + "%");
                    }

                    //Outstanding 
                    if (!string.IsNullOrWhiteSpace(outstandingRecords) && outstandingRecords.ToUpper() == "TRUE" && !string.IsNullOrWhiteSpace(outstandingRecords) && dataExport.exportFieldMap.ContainsKey("balance"))
                    {
                        // Applied only when outstandingRecords is "true" in any letter case and
                        // balance is mapped; values such as "1" or "yes" leave it off. The
                        // fragment has no marker, so no parameter is added for it.
                        whereClause1 += " AND " + dataExport.getDataMappingSourceField("balance") + " > 0 ";
                    }

                    //Record Date
                    string whereClauseDateStringMatching1 = "";
                    // Two date fragments are built from the same invoiceDate column by
                    // setAccountingRecordDateClause and setRecordDateStringClause. The first is
                    // joined to whereClause1 for {whereClause} and the second for
                    // {whereClauseDateStringMatching}, so a template can use whichever form its
                    // data source needs.
                    string whereClauseNetSuite1 = "";
                    // Without a mapped invoiceDate both fragments stay empty, and beginDate and
                    // endDate then have no effect on this query.
                    if (dataExport.exportFieldMap.ContainsKey("invoiceDate"))
                    {
                        // The trailing space keeps the date text apart from the " AND ..." filters
                        // concatenated after it. No parameters are added for either date fragment
                        // in this method.
                        whereClauseNetSuite1 = setAccountingRecordDateClause(beginDate, endDate, dataExport.getDataMappingSourceField("invoiceDate")) + " ";
                        whereClauseDateStringMatching1 = setRecordDateStringClause(beginDate, endDate, dataExport.getDataMappingSourceField("invoiceDate")) + " ";
                    }


                    // Stays empty when numberOfRecords is zero or negative, so {limitClause} is
                    // removed and every matching row is returned in one call.
                    string limitClause1 = "";
                    if (numberOfRecords > 0)
                    {
                        int startNum1 = 0;
                        // Page numbers of 1 or less, including 0 and negatives, all start at
                        // offset 0 and so return the first page.
                        if (pageNumber > 1)
                        {
                            // The offset is the number of rows on earlier pages: pageNumber 3 with
                            // 50 per page gives (3 - 1) * 50 = 100, so rows 101 to 150 are
                            // requested.
                            startNum1 = (pageNumber - 1) * numberOfRecords;
                        }
                        // Uses the "LIMIT offset, count" form, so the example becomes " LIMIT 100,
                        // 50"; the data source's SQL dialect must accept that form for paging to
                        // work.
                        limitClause1 = " LIMIT " + startNum1.ToString() + ", " + numberOfRecords.ToString();
                    }

                    // Empty when invoiceDate is unmapped; {orderByClause} then disappears and page
                    // boundaries depend on whatever order the source happens to return.
                    string orderClause1 = "";
                    if (dataExport.exportFieldMap.ContainsKey("invoiceDate"))
                    {
                        // Newest invoices first, which makes page 1 hold the most recent records
                        // when paging is used.
                        orderClause1 = " ORDER BY " + dataExport.getDataMappingSourceField("invoiceDate") + " DESC ";
                    }

                    // Starts empty and is filled by bindCustomerAccountEnquiryQuery in marker
                    // order; it is the only list handed to the command below.
                    List<object> queryParameters1 = new List<object>();
                    // The plain Replace calls run first and insert text that carries no
                    // parameters; the bind step afterwards handles only the three placeholders
                    // that carry values. Replace returns new strings, so dataExport.builtDataQuery
                    // itself stays unchanged. recordType here always equals the invoice constant,
                    // since that is how this branch was entered.
                    string query1 = bindCustomerAccountEnquiryQuery(dataExport.builtDataQuery.Replace("{recordType}", recordType)
                                .Replace("{pageNumber}", pageNumber.ToString())
                                .Replace("{numberOfRecords}", numberOfRecords.ToString())
                                .Replace("{orderByClause}", orderClause1)
                                .Replace("{limitClause}", limitClause1),
                                keyCustomerAccountValue, whereClauseNetSuite1 + whereClause1, whereClauseDateStringMatching1 + whereClause1, whereParameters1, queryParameters1);

                    // A direct cast: if adaptorDataSource is some other type it throws
                    // InvalidCastException, which the outer catch reports as a configuration
                    // error.
                    AdaptorDataSourceODBC connectODBC1 = ((AdaptorDataSourceODBC)dataExport.adaptorDataSource);


                    // A new connection is created for this call from the configured data source
                    // name, user name and password, with getODBCConnectionString building the
                    // connection string.
                    OdbcConnection myConnODBC1 = new OdbcConnection(getODBCConnectionString(connectODBC1.dataSourceName, connectODBC1.dataSourceUserName, connectODBC1.dataSourceUserPassword));
                    OdbcCommand myCommand1 = new OdbcCommand(query1, myConnODBC1);
                    foreach (object queryParameter in queryParameters1)
                    {
                        // ODBC binds parameters by position rather than by name, so every value is
                        // added under "?" and the order of queryParameters1 must match the order
                        // of markers in query1.
                        myCommand1.Parameters.AddWithValue("?", queryParameter);
                    }

                    // Opened before the inner try: a connection failure goes to the outer catch,
                    // is reported as a configuration error, and skips the Close call below.
                    myConnODBC1.Open();
                    // Errors from executing the SQL or from reading and converting any row are
                    // caught here, so one bad row discards every row read so far.
                    try
                    {

                        // The query is sent to the source at this call; the reader is then
                        // consumed forward-only by the loop below.
                        OdbcDataReader dr1 = myCommand1.ExecuteReader();
                        // Read returns false once rows run out; a query that matches nothing skips
                        // the loop entirely but still counts as success.
                        while (dr1.Read())
                        {
                            // Unmapped fields and null columns leave this new record's properties
                            // at their default values.
                            eSDRecord = new ESDRecordCustomerAccountEnquiryInvoice();

                            // Every field follows the same two checks: the field must appear in
                            // exportFieldMap, and the column named by getDataMappingFieldAlias
                            // must not be DBNull. If a mapped alias is not a column in the result
                            // set, the reader's indexer throws and the catch below ends the whole
                            // read.
                            if (dataExport.exportFieldMap.ContainsKey("keyCustomerAccountID") && dr1[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")] != DBNull.Value)
                            {
                                // ToString formats with the current culture, so a numeric key
                                // column holding 12 becomes "12".
                                eSDRecord.keyCustomerAccountID = dr1[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")].ToString();
                            }
                            // referenceNumber is the column that the orderid search type filters
                            // on, read back here as text.
                            if (dataExport.exportFieldMap.ContainsKey("referenceNumber") && dr1[dataExport.getDataMappingFieldAlias("referenceNumber")] != DBNull.Value)
                            {
                                eSDRecord.referenceNumber = dr1[dataExport.getDataMappingFieldAlias("referenceNumber")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("invoiceID") && dr1[dataExport.getDataMappingFieldAlias("invoiceID")] != DBNull.Value)
                            {
                                eSDRecord.invoiceID = dr1[dataExport.getDataMappingFieldAlias("invoiceID")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("referenceType") && dr1[dataExport.getDataMappingFieldAlias("referenceType")] != DBNull.Value)
                            {
                                eSDRecord.referenceType = dr1[dataExport.getDataMappingFieldAlias("referenceType")].ToString();
                            }
                            // The record's own key is returned as text even when the mapping marks
                            // it numeric, so a caller can pass these values back in keyRecordIDs
                            // and have them parsed again.
                            if (dataExport.exportFieldMap.ContainsKey("keyInvoiceID") && dr1[dataExport.getDataMappingFieldAlias("keyInvoiceID")] != DBNull.Value)
                            {
                                eSDRecord.keyInvoiceID = dr1[dataExport.getDataMappingFieldAlias("keyInvoiceID")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("referenceKeyID") && dr1[dataExport.getDataMappingFieldAlias("referenceKeyID")] != DBNull.Value)
                            {
                                eSDRecord.referenceKeyID = dr1[dataExport.getDataMappingFieldAlias("referenceKeyID")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("customerAccountCode") && dr1[dataExport.getDataMappingFieldAlias("customerAccountCode")] != DBNull.Value)
                            {
                                eSDRecord.customerAccountCode = dr1[dataExport.getDataMappingFieldAlias("customerAccountCode")].ToString();
                            }
                            // Date fields accept two column shapes: a DateTime converted relative
                            // to the 1970 UTC origin, or a number stored unchanged.
                            if (dataExport.exportFieldMap.ContainsKey("invoiceDate") && dr1[dataExport.getDataMappingFieldAlias("invoiceDate")] != DBNull.Value)
                            {
                                if (dr1[dataExport.getDataMappingFieldAlias("invoiceDate")] is DateTime)
                                {
                                    // Subtracting the origin gives a TimeSpan, so 2021-01-01
                                    // 00:00:00 yields 1609459200000 milliseconds. The cast to long
                                    // drops any fraction of a millisecond.
                                    TimeSpan diff = Convert.ToDateTime(dr1[dataExport.getDataMappingFieldAlias("invoiceDate")]) - origin;
                                    eSDRecord.invoiceDate = (long)diff.TotalMilliseconds;
                                }
                                else
                                {
                                    // Numeric or numeric-text values are stored as they are, so
                                    // such a column must already hold milliseconds since 1970 to
                                    // agree with the DateTime branch. Non-numeric text throws
                                    // FormatException and aborts the read.
                                    eSDRecord.invoiceDate = Convert.ToInt64(dr1[dataExport.getDataMappingFieldAlias("invoiceDate")]);
                                }
                            }
                            // invoiceNumber is also the column the default search text is matched
                            // against above.
                            if (dataExport.exportFieldMap.ContainsKey("invoiceNumber") && dr1[dataExport.getDataMappingFieldAlias("invoiceNumber")] != DBNull.Value)
                            {
                                eSDRecord.invoiceNumber = dr1[dataExport.getDataMappingFieldAlias("invoiceNumber")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingAddress1") && dr1[dataExport.getDataMappingFieldAlias("billingAddress1")] != DBNull.Value)
                            {
                                eSDRecord.billingAddress1 = dr1[dataExport.getDataMappingFieldAlias("billingAddress1")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingAddress2") && dr1[dataExport.getDataMappingFieldAlias("billingAddress2")] != DBNull.Value)
                            {
                                eSDRecord.billingAddress2 = dr1[dataExport.getDataMappingFieldAlias("billingAddress2")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingAddress3") && dr1[dataExport.getDataMappingFieldAlias("billingAddress3")] != DBNull.Value)
                            {
                                eSDRecord.billingAddress3 = dr1[dataExport.getDataMappingFieldAlias("billingAddress3")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingCountry") && dr1[dataExport.getDataMappingFieldAlias("billingCountry")] != DBNull.Value)
                            {
                                eSDRecord.billingCountry = dr1[dataExport.getDataMappingFieldAlias("billingCountry")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingStateProvince") && dr1[dataExport.getDataMappingFieldAlias("billingStateProvince")] != DBNull.Value)
                            {
                                eSDRecord.billingStateProvince = dr1[dataExport.getDataMappingFieldAlias("billingStateProvince")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("comment") && dr1[dataExport.getDataMappingFieldAlias("comment")] != DBNull.Value)
                            {
                                eSDRecord.comment = dr1[dataExport.getDataMappingFieldAlias("comment")].ToString();
                            }
                            // creationDate uses the same two-way conversion; a DateTime of
                            // 1970-01-02 00:00:00 gives 86400000.
                            if (dataExport.exportFieldMap.ContainsKey("creationDate") && dr1[dataExport.getDataMappingFieldAlias("creationDate")] != DBNull.Value)
                            {
                                if (dr1[dataExport.getDataMappingFieldAlias("creationDate")] is DateTime)
                                {
                                    TimeSpan diff2 = Convert.ToDateTime(dr1[dataExport.getDataMappingFieldAlias("creationDate")]) - origin;
                                    eSDRecord.creationDate = (long)diff2.TotalMilliseconds;
                                }
                                else
                                {
                                    eSDRecord.creationDate = Convert.ToInt64(dr1[dataExport.getDataMappingFieldAlias("creationDate")]);
                                }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("currencyCode") && dr1[dataExport.getDataMappingFieldAlias("currencyCode")] != DBNull.Value)
                            {
                                eSDRecord.currencyCode = dr1[dataExport.getDataMappingFieldAlias("currencyCode")].ToString();
                            }
                            // customerReference is the column searched when searchType is
                            // customerreference.
                            if (dataExport.exportFieldMap.ContainsKey("customerReference") && dr1[dataExport.getDataMappingFieldAlias("customerReference")] != DBNull.Value)
                            {
                                eSDRecord.customerReference = dr1[dataExport.getDataMappingFieldAlias("customerReference")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryAddress1") && dr1[dataExport.getDataMappingFieldAlias("deliveryAddress1")] != DBNull.Value)
                            {
                                eSDRecord.deliveryAddress1 = dr1[dataExport.getDataMappingFieldAlias("deliveryAddress1")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryAddress2") && dr1[dataExport.getDataMappingFieldAlias("deliveryAddress2")] != DBNull.Value)
                            {
                                eSDRecord.deliveryAddress2 = dr1[dataExport.getDataMappingFieldAlias("deliveryAddress2")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryAddress3") && dr1[dataExport.getDataMappingFieldAlias("deliveryAddress3")] != DBNull.Value)
                            {
                                eSDRecord.deliveryAddress3 = dr1[dataExport.getDataMappingFieldAlias("deliveryAddress3")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryCountry") && dr1[dataExport.getDataMappingFieldAlias("deliveryCountry")] != DBNull.Value)
                            {
                                eSDRecord.deliveryCountry = dr1[dataExport.getDataMappingFieldAlias("deliveryCountry")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryStateProvince") && dr1[dataExport.getDataMappingFieldAlias("deliveryStateProvince")] != DBNull.Value)
                            {
                                eSDRecord.deliveryStateProvince = dr1[dataExport.getDataMappingFieldAlias("deliveryStateProvince")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryContact") && dr1[dataExport.getDataMappingFieldAlias("deliveryContact")] != DBNull.Value)
                            {
                                eSDRecord.deliveryContact = dr1[dataExport.getDataMappingFieldAlias("deliveryContact")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryOrgName") && dr1[dataExport.getDataMappingFieldAlias("deliveryOrgName")] != DBNull.Value)
                            {
                                eSDRecord.deliveryOrgName = dr1[dataExport.getDataMappingFieldAlias("deliveryOrgName")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryCountryCodeISO2") && dr1[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO2")] != DBNull.Value)
                            {
                                eSDRecord.deliveryCountryCodeISO2 = dr1[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO2")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryCountryCodeISO3") && dr1[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO3")] != DBNull.Value)
                            {
                                eSDRecord.deliveryCountryCodeISO3 = dr1[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO3")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryPostcode") && dr1[dataExport.getDataMappingFieldAlias("deliveryPostcode")] != DBNull.Value)
                            {
                                eSDRecord.deliveryPostcode = dr1[dataExport.getDataMappingFieldAlias("deliveryPostcode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryPurchaseOrderCode") && dr1[dataExport.getDataMappingFieldAlias("deliveryPurchaseOrderCode")] != DBNull.Value)
                            {
                                eSDRecord.deliveryPurchaseOrderCode = dr1[dataExport.getDataMappingFieldAlias("deliveryPurchaseOrderCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingContact") && dr1[dataExport.getDataMappingFieldAlias("billingContact")] != DBNull.Value)
                            {
                                eSDRecord.billingContact = dr1[dataExport.getDataMappingFieldAlias("billingContact")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingOrgName") && dr1[dataExport.getDataMappingFieldAlias("billingOrgName")] != DBNull.Value)
                            {
                                eSDRecord.billingOrgName = dr1[dataExport.getDataMappingFieldAlias("billingOrgName")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingCountryCodeISO2") && dr1[dataExport.getDataMappingFieldAlias("billingCountryCodeISO2")] != DBNull.Value)
                            {
                                eSDRecord.billingCountryCodeISO2 = dr1[dataExport.getDataMappingFieldAlias("billingCountryCodeISO2")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingCountryCodeISO3") && dr1[dataExport.getDataMappingFieldAlias("billingCountryCodeISO3")] != DBNull.Value)
                            {
                                eSDRecord.billingCountryCodeISO3 = dr1[dataExport.getDataMappingFieldAlias("billingCountryCodeISO3")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingPostcode") && dr1[dataExport.getDataMappingFieldAlias("billingPostcode")] != DBNull.Value)
                            {
                                eSDRecord.billingPostcode = dr1[dataExport.getDataMappingFieldAlias("billingPostcode")].ToString();
                            }
                            // expectedDeliveryDate follows the same rule; a date before 1970 gives
                            // a negative count, so 1969-12-31 00:00:00 becomes -86400000.
                            if (dataExport.exportFieldMap.ContainsKey("expectedDeliveryDate") && dr1[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")] != DBNull.Value)
                            {
                                if (dr1[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")] is DateTime)
                                {
                                    TimeSpan diff2 = Convert.ToDateTime(dr1[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")]) - origin;
                                    eSDRecord.expectedDeliveryDate = (long)diff2.TotalMilliseconds;
                                }
                                else
                                {
                                    eSDRecord.expectedDeliveryDate = Convert.ToInt64(dr1[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")]);
                                }
                            }
                            // deliveredDate: a DateTime of 1970-01-01 00:00:01.5 gives 1500, since
                            // the whole millisecond count is kept.
                            if (dataExport.exportFieldMap.ContainsKey("deliveredDate") && dr1[dataExport.getDataMappingFieldAlias("deliveredDate")] != DBNull.Value)
                            {
                                if (dr1[dataExport.getDataMappingFieldAlias("deliveredDate")] is DateTime)
                                {
                                    TimeSpan diff2 = Convert.ToDateTime(dr1[dataExport.getDataMappingFieldAlias("deliveredDate")]) - origin;
                                    eSDRecord.deliveredDate = (long)diff2.TotalMilliseconds;
                                }
                                else
                                {
                                    eSDRecord.deliveredDate = Convert.ToInt64(dr1[dataExport.getDataMappingFieldAlias("deliveredDate")]);
                                }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierCode") && dr1[dataExport.getDataMappingFieldAlias("freightCarrierCode")] != DBNull.Value)
                            {
                                eSDRecord.freightCarrierCode = dr1[dataExport.getDataMappingFieldAlias("freightCarrierCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierName") && dr1[dataExport.getDataMappingFieldAlias("freightCarrierName")] != DBNull.Value)
                            {
                                eSDRecord.freightCarrierName = dr1[dataExport.getDataMappingFieldAlias("freightCarrierName")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("freightSystemRefCode") && dr1[dataExport.getDataMappingFieldAlias("freightSystemRefCode")] != DBNull.Value)
                            {
                                eSDRecord.freightSystemRefCode = dr1[dataExport.getDataMappingFieldAlias("freightSystemRefCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierConsignCode") && dr1[dataExport.getDataMappingFieldAlias("freightCarrierConsignCode")] != DBNull.Value)
                            {
                                eSDRecord.freightCarrierConsignCode = dr1[dataExport.getDataMappingFieldAlias("freightCarrierConsignCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierTrackingCode") && dr1[dataExport.getDataMappingFieldAlias("freightCarrierTrackingCode")] != DBNull.Value)
                            {
                                eSDRecord.freightCarrierTrackingCode = dr1[dataExport.getDataMappingFieldAlias("freightCarrierTrackingCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierServiceCode") && dr1[dataExport.getDataMappingFieldAlias("freightCarrierServiceCode")] != DBNull.Value)
                            {
                                eSDRecord.freightCarrierServiceCode = dr1[dataExport.getDataMappingFieldAlias("freightCarrierServiceCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierAccountCode") && dr1[dataExport.getDataMappingFieldAlias("freightCarrierAccountCode")] != DBNull.Value)
                            {
                                eSDRecord.freightCarrierAccountCode = dr1[dataExport.getDataMappingFieldAlias("freightCarrierAccountCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("description") && dr1[dataExport.getDataMappingFieldAlias("description")] != DBNull.Value)
                            {
                                eSDRecord.description = dr1[dataExport.getDataMappingFieldAlias("description")].ToString();
                            }
                            // dueDate follows the same rule; 2000-01-01 00:00:00 gives
                            // 946684800000.
                            if (dataExport.exportFieldMap.ContainsKey("dueDate") && dr1[dataExport.getDataMappingFieldAlias("dueDate")] != DBNull.Value)
                            {
                                if (dr1[dataExport.getDataMappingFieldAlias("dueDate")] is DateTime)
                                {
                                    TimeSpan diff = Convert.ToDateTime(dr1[dataExport.getDataMappingFieldAlias("dueDate")]) - origin;
                                    eSDRecord.dueDate = (long)diff.TotalMilliseconds;
                                }
                                else
                                {
                                    eSDRecord.dueDate = Convert.ToInt64(dr1[dataExport.getDataMappingFieldAlias("dueDate")]);
                                }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("language") && dr1[dataExport.getDataMappingFieldAlias("language")] != DBNull.Value)
                            {
                                eSDRecord.language = dr1[dataExport.getDataMappingFieldAlias("language")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("locationCode") && dr1[dataExport.getDataMappingFieldAlias("locationCode")] != DBNull.Value)
                            {
                                eSDRecord.locationCode = dr1[dataExport.getDataMappingFieldAlias("locationCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("keyLocationID") && dr1[dataExport.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value)
                            {
                                eSDRecord.keyLocationID = dr1[dataExport.getDataMappingFieldAlias("keyLocationID")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("locationLabel") && dr1[dataExport.getDataMappingFieldAlias("locationLabel")] != DBNull.Value)
                            {
                                eSDRecord.locationLabel = dr1[dataExport.getDataMappingFieldAlias("locationLabel")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("locationType") && dr1[dataExport.getDataMappingFieldAlias("locationType")] != DBNull.Value)
                            {
                                eSDRecord.locationType = dr1[dataExport.getDataMappingFieldAlias("locationType")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("salesRepCode") && dr1[dataExport.getDataMappingFieldAlias("salesRepCode")] != DBNull.Value)
                            {
                                eSDRecord.salesRepCode = dr1[dataExport.getDataMappingFieldAlias("salesRepCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("salesRepName") && dr1[dataExport.getDataMappingFieldAlias("salesRepName")] != DBNull.Value)
                            {
                                eSDRecord.salesRepName = dr1[dataExport.getDataMappingFieldAlias("salesRepName")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("taxNumber") && dr1[dataExport.getDataMappingFieldAlias("taxNumber")] != DBNull.Value)
                            {
                                eSDRecord.taxNumber = dr1[dataExport.getDataMappingFieldAlias("taxNumber")].ToString();
                            }
                            // Rates and amounts use Convert.ToDecimal, which accepts numeric
                            // column types and numeric text; text is parsed with the current
                            // culture, so "12,5" and "12.5" can read differently on different
                            // machines.
                            if (dataExport.exportFieldMap.ContainsKey("taxRate") && dr1[dataExport.getDataMappingFieldAlias("taxRate")] != DBNull.Value)
                            {
                                eSDRecord.taxRate = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("taxRate")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalDiscountsExTax") && dr1[dataExport.getDataMappingFieldAlias("totalDiscountsExTax")] != DBNull.Value)
                            {
                                eSDRecord.totalDiscountsExTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalDiscountsExTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalDiscountsIncTax") && dr1[dataExport.getDataMappingFieldAlias("totalDiscountsIncTax")] != DBNull.Value)
                            {
                                eSDRecord.totalDiscountsIncTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalDiscountsIncTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalExTax") && dr1[dataExport.getDataMappingFieldAlias("totalExTax")] != DBNull.Value)
                            {
                                eSDRecord.totalExTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalExTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalExtraChargesExTax") && dr1[dataExport.getDataMappingFieldAlias("totalExtraChargesExTax")] != DBNull.Value)
                            {
                                eSDRecord.totalExtraChargesExTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalExtraChargesExTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalExtraChargesIncTax") && dr1[dataExport.getDataMappingFieldAlias("totalExtraChargesIncTax")] != DBNull.Value)
                            {
                                eSDRecord.totalExtraChargesIncTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalExtraChargesIncTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalFreightExTax") && dr1[dataExport.getDataMappingFieldAlias("totalFreightExTax")] != DBNull.Value)
                            {
                                eSDRecord.totalFreightExTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalFreightExTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalFreightIncTax") && dr1[dataExport.getDataMappingFieldAlias("totalFreightIncTax")] != DBNull.Value)
                            {
                                eSDRecord.totalFreightIncTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalFreightIncTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalIncTax") && dr1[dataExport.getDataMappingFieldAlias("totalIncTax")] != DBNull.Value)
                            {
                                eSDRecord.totalIncTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalIncTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalLeviesExTax") && dr1[dataExport.getDataMappingFieldAlias("totalLeviesExTax")] != DBNull.Value)
                            {
                                eSDRecord.totalLeviesExTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalLeviesExTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalLeviesIncTax") && dr1[dataExport.getDataMappingFieldAlias("totalLeviesIncTax")] != DBNull.Value)
                            {
                                eSDRecord.totalLeviesIncTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalLeviesIncTax")]);
                            }
                            // totalPaid is copied as the source reports it; none of these totals
                            // is recalculated from the others.
                            if (dataExport.exportFieldMap.ContainsKey("totalPaid") && dr1[dataExport.getDataMappingFieldAlias("totalPaid")] != DBNull.Value)
                            {
                                eSDRecord.totalPaid = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalPaid")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalQuantity") && dr1[dataExport.getDataMappingFieldAlias("totalQuantity")] != DBNull.Value)
                            {
                                eSDRecord.totalQuantity = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalQuantity")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalTax") && dr1[dataExport.getDataMappingFieldAlias("totalTax")] != DBNull.Value)
                            {
                                eSDRecord.totalTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalTax")]);
                            }
                            // balance is read for every row; the outstanding option only decides
                            // whether the query drops rows whose balance is zero or less.
                            if (dataExport.exportFieldMap.ContainsKey("balance") && dr1[dataExport.getDataMappingFieldAlias("balance")] != DBNull.Value)
                            {
                                eSDRecord.balance = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("balance")]);
                            }
                            // Rows keep the order the query returned them in, which is newest
                            // first when invoiceDate is mapped.
                            listRecords.Add(eSDRecord);
                        }


                        // Added only after every row is read; generateColumnList receives the
                        // whole export map rather than just the fields found in the rows.
                        dictionaryConfig.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                        // Marks success even for zero rows; an exception anywhere above skips this
                        // line and leaves rowsReceived false.
                        rowsReceived = true;

                        // Message code 1 with the bound query text, which shows '?' markers rather
                        // than the values. The final block replaces this message on success.
                        eSDocumentROOT.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, query1, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception ex)
                    {
                        // Only ex.Message is passed in the invoice branch. The document's message
                        // is not reassigned here, so it keeps the code 5 message set at the start.
                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                        // The status becomes a data source processing error; since rowsReceived
                        // stays false, the final block leaves it in place and no records are
                        // returned.
                        eSDocumentROOT.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Reached after both success and a caught read failure, so the connection is
                    // closed in either case.
                    myConnODBC1.Close();
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER)
                {
                    // Back-order branch: the record-ID filter and the backOrderNumber search are
                    // alternatives, and searchType can add a further filter on top of either of
                    // them.
                    listBackOrderRecords = new List<ESDRecordCustomerAccountEnquiryBackOrder>();
                    // Collects " AND ..." fragments, starting empty, exactly as in the invoice
                    // branch.
                    string whereClause3 = "";
                    List<object> whereParameters3 = new List<object>();
                    //Record IDs
                    if (!string.IsNullOrWhiteSpace(keyRecordIDs) && dataExport.exportFieldMap.ContainsKey("keyBackOrderID"))
                    {
                        List<string> listRecordIDs3 = new List<string>();
                        // Split as above: "7,8" gives two IDs and ",,," gives none, which the
                        // count check below then handles.
                        string[] array3 = keyRecordIDs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        // Checks whether keyBackOrderID is numeric, deciding how each ID below is
                        // bound.
                        bool isIDInteger = isDataMappingFieldANumber(dataExport.exportFieldMap, "keyBackOrderID", true);

                        foreach (string id3 in array3)
                        {
                            long valLong3 = 0;
                            // With a numeric mapping "0042" binds 42L; a value that is not a whole
                            // number keeps its decoded text form.
                            if (isIDInteger == true && long.TryParse(id3, out valLong3) == true)
                            {
                                whereParameters3.Add(valLong3);
                            }
                            else
                            {
                                // Decoding happens only on the string path, so "BO%2D1" becomes
                                // "BO-1" while parsed numbers are used exactly as parsed.
                                whereParameters3.Add(HttpUtility.UrlDecode(id3));
                            }

                            // Keeps markers and values equal in number so the positional binding
                            // stays aligned.
                            listRecordIDs3.Add("?");
                        }

                        // Skips the IN clause when every entry was empty after splitting.
                        if (listRecordIDs3.Count > 0)
                        {
                            // Restricts results to the listed back orders, for example " AND
                            // <keyBackOrderID column> IN(?,?,?) " for three IDs.
                            whereClause3 += " AND " + dataExport.getDataMappingSourceField("keyBackOrderID") + " IN(" + string.Join(",", listRecordIDs3) + ") ";
                        }
                    }else if (!string.IsNullOrWhiteSpace(searchString) && dataExport.exportFieldMap.ContainsKey("backOrderNumber"))
                    {
                        // Runs only when keyRecordIDs is blank or keyBackOrderID is unmapped,
                        // because it is the else of the ID filter. It does not depend on
                        // searchType, so with both a searchType and search text set, this LIKE and
                        // the searchType LIKE each receive the same "%text%" value.
                        whereClause3 += " AND " + dataExport.getDataMappingSourceField("backOrderNumber") + " LIKE ? ";
                        whereParameters3.Add("%" + searchString + "%");
                    }

                    // Two searchType values are handled here; customerreference has no case in
                    // this branch and adds nothing.
                    if (!string.IsNullOrWhiteSpace(searchType))
                    {
                        // Matches the search text against the mapped backOrderID column.
                        if (searchType.ToLower() == "referencerecordid" && dataExport.exportFieldMap.ContainsKey("backOrderID"))
                        {
                            whereClause3 += " AND " + dataExport.getDataMappingSourceField("backOrderID") + " LIKE ? ";
                            whereParameters3.Add("%" + (!string.IsNullOrWhiteSpace(searchString) ? searchString : "") + "%");
                        }
                        else if (searchType.ToLower() == "orderid" && dataExport.exportFieldMap.ContainsKey("referenceNumber") && dataExport.exportFieldMap.ContainsKey("referenceType")) //IN SALES
                        {
                            // Finds back orders that refer to a sales order: referenceNumber LIKE
                            // the text, with referenceType fixed to the order-sale constant inside
                            // the SQL text.
                            whereClause3 += " AND " + dataExport.getDataMappingSourceField("referenceNumber") + " LIKE ? AND " + dataExport.getDataMappingSourceField("referenceType") + " = '" + ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE + "' ";
                            whereParameters3.Add("%" + (!string.IsNullOrWhiteSpace(searchString) ? searchString : "") + "%");
                        }
                    }

                    //Outstanding 
                    if (!string.IsNullOrWhiteSpace(outstandingRecords) && outstandingRecords.ToUpper() == "TRUE" && !string.IsNullOrWhiteSpace(outstandingRecords) && dataExport.exportFieldMap.ContainsKey("balance"))
                    {
                        // Same outstanding rule as invoices: only "true" in any case, and only
                        // with balance mapped.
                        whereClause3 += " AND " + dataExport.getDataMappingSourceField("balance") + " > 0 ";
                    }

                    //Record Date
                    string whereClauseDateStringMatching3 = "";
                    string whereClauseNetSuite3 = "";
                    // Date filtering and ordering both hinge on backOrderDate being mapped;
                    // without it, beginDate and endDate are ignored.
                    if (dataExport.exportFieldMap.ContainsKey("backOrderDate"))
                    {
                        // Date fragments go in front of whereClause3 in both placeholder texts,
                        // separated by a trailing space.
                        whereClauseNetSuite3 = setAccountingRecordDateClause(beginDate, endDate, dataExport.getDataMappingSourceField("backOrderDate")) + " ";
                        whereClauseDateStringMatching3 = setRecordDateStringClause(beginDate, endDate, dataExport.getDataMappingSourceField("backOrderDate")) + " ";
                    }


                    string limitClause3 = "";
                    // No paging at all when numberOfRecords is zero or negative.
                    if (numberOfRecords > 0)
                    {
                        int startNum3 = 0;
                        if (pageNumber > 1)
                        {
                            // pageNumber 2 with 20 per page gives an offset of 20, so the clause
                            // reads " LIMIT 20, 20".
                            startNum3 = (pageNumber - 1) * numberOfRecords;
                        }
                        limitClause3 = " LIMIT " + startNum3.ToString() + ", " + numberOfRecords.ToString();
                    }

                    string orderClause3 = "";
                    if (dataExport.exportFieldMap.ContainsKey("backOrderDate"))
                    {
                        // Newest back orders first, so page 1 holds the latest.
                        orderClause3 = " ORDER BY " + dataExport.getDataMappingSourceField("backOrderDate") + " DESC ";
                    }

                    List<object> queryParameters3 = new List<object>();
                    // Binds the key and where parameters; each occurrence of {whereClause} or
                    // {whereClauseDateStringMatching} in the template appends its own copy of
                    // whereParameters3.
                    string query3 = bindCustomerAccountEnquiryQuery(dataExport.builtDataQuery.Replace("{recordType}", recordType)
                                .Replace("{pageNumber}", pageNumber.ToString())
                                .Replace("{numberOfRecords}", numberOfRecords.ToString())
                                .Replace("{orderByClause}", orderClause3)
                                .Replace("{limitClause}", limitClause3),
                                keyCustomerAccountValue, whereClauseNetSuite3 + whereClause3, whereClauseDateStringMatching3 + whereClause3, whereParameters3, queryParameters3);

                    // Same cast as every branch; a data source of the wrong type ends in the outer
                    // catch as a configuration error.
                    AdaptorDataSourceODBC connectODBC1 = ((AdaptorDataSourceODBC)dataExport.adaptorDataSource);


                    // A fresh connection for this call only, closed again at the end of the
                    // branch.
                    OdbcConnection myConnODBC1 = new OdbcConnection(getODBCConnectionString(connectODBC1.dataSourceName, connectODBC1.dataSourceUserName, connectODBC1.dataSourceUserPassword));
                    OdbcCommand myCommand1 = new OdbcCommand(query3, myConnODBC1);
                    foreach (object queryParameter in queryParameters3)
                    {
                        // Positional binding: the order of queryParameters3 must match the order
                        // of '?' markers in query3.
                        myCommand1.Parameters.AddWithValue("?", queryParameter);
                    }

                    // An Open failure bypasses both the inner catch and the Close call below.
                    myConnODBC1.Open();
                    try
                    {

                        // A SQL error in the template or the inserted fragments is thrown here and
                        // handled by the inner catch.
                        OdbcDataReader dr1 = myCommand1.ExecuteReader();
                        while (dr1.Read())
                        {
                            // New record per row; unmapped fields and null columns keep default
                            // values.
                            eSDBackOrderRecord = new ESDRecordCustomerAccountEnquiryBackOrder();
                            // Same mapped-and-not-null test as every other field; a mapped alias
                            // missing from the result set throws and ends the whole read.
                            if (dataExport.exportFieldMap.ContainsKey("keyCustomerAccountID") && dr1[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.keyCustomerAccountID = dr1[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("referenceNumber") && dr1[dataExport.getDataMappingFieldAlias("referenceNumber")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.referenceNumber = dr1[dataExport.getDataMappingFieldAlias("referenceNumber")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("customerReference") && dr1[dataExport.getDataMappingFieldAlias("customerReference")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.customerReference = dr1[dataExport.getDataMappingFieldAlias("customerReference")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("backOrderID") && dr1[dataExport.getDataMappingFieldAlias("backOrderID")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.backOrderID = dr1[dataExport.getDataMappingFieldAlias("backOrderID")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("referenceType") && dr1[dataExport.getDataMappingFieldAlias("referenceType")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.referenceType = dr1[dataExport.getDataMappingFieldAlias("referenceType")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("keyBackOrderID") && dr1[dataExport.getDataMappingFieldAlias("keyBackOrderID")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.keyBackOrderID = dr1[dataExport.getDataMappingFieldAlias("keyBackOrderID")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("referenceKeyID") && dr1[dataExport.getDataMappingFieldAlias("referenceKeyID")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.referenceKeyID = dr1[dataExport.getDataMappingFieldAlias("referenceKeyID")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("customerAccountCode") && dr1[dataExport.getDataMappingFieldAlias("customerAccountCode")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.customerAccountCode = dr1[dataExport.getDataMappingFieldAlias("customerAccountCode")].ToString();
                            }
                            // backOrderDate is both the date filter column and the sort column for
                            // this branch.
                            if (dataExport.exportFieldMap.ContainsKey("backOrderDate") && dr1[dataExport.getDataMappingFieldAlias("backOrderDate")] != DBNull.Value)
                            {
                                if (dr1[dataExport.getDataMappingFieldAlias("backOrderDate")] is DateTime)
                                {
                                    // Example: 2015-01-01 00:00:00 gives 1420070400000.
                                    TimeSpan diff = Convert.ToDateTime(dr1[dataExport.getDataMappingFieldAlias("backOrderDate")]) - origin;
                                    eSDBackOrderRecord.backOrderDate = (long)diff.TotalMilliseconds;
                                }
                                else
                                {
                                    // Numeric values pass through without conversion, so they must
                                    // already be epoch milliseconds.
                                    eSDBackOrderRecord.backOrderDate = Convert.ToInt64(dr1[dataExport.getDataMappingFieldAlias("backOrderDate")]);
                                }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("backOrderNumber") && dr1[dataExport.getDataMappingFieldAlias("backOrderNumber")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.backOrderNumber = dr1[dataExport.getDataMappingFieldAlias("backOrderNumber")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingAddress1") && dr1[dataExport.getDataMappingFieldAlias("billingAddress1")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.billingAddress1 = dr1[dataExport.getDataMappingFieldAlias("billingAddress1")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingAddress2") && dr1[dataExport.getDataMappingFieldAlias("billingAddress2")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.billingAddress2 = dr1[dataExport.getDataMappingFieldAlias("billingAddress2")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingAddress3") && dr1[dataExport.getDataMappingFieldAlias("billingAddress3")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.billingAddress3 = dr1[dataExport.getDataMappingFieldAlias("billingAddress3")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingCountry") && dr1[dataExport.getDataMappingFieldAlias("billingCountry")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.billingCountry = dr1[dataExport.getDataMappingFieldAlias("billingCountry")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingStateProvince") && dr1[dataExport.getDataMappingFieldAlias("billingStateProvince")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.billingStateProvince = dr1[dataExport.getDataMappingFieldAlias("billingStateProvince")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("comment") && dr1[dataExport.getDataMappingFieldAlias("comment")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.comment = dr1[dataExport.getDataMappingFieldAlias("comment")].ToString();
                            }
                            // creationDate follows the same two-way conversion as backOrderDate.
                            if (dataExport.exportFieldMap.ContainsKey("creationDate") && dr1[dataExport.getDataMappingFieldAlias("creationDate")] != DBNull.Value)
                            {
                                if (dr1[dataExport.getDataMappingFieldAlias("creationDate")] is DateTime)
                                {
                                    TimeSpan diff2 = Convert.ToDateTime(dr1[dataExport.getDataMappingFieldAlias("creationDate")]) - origin;
                                    eSDBackOrderRecord.creationDate = (long)diff2.TotalMilliseconds;
                                }
                                else
                                {
                                    eSDBackOrderRecord.creationDate = Convert.ToInt64(dr1[dataExport.getDataMappingFieldAlias("creationDate")]);
                                }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("currencyCode") && dr1[dataExport.getDataMappingFieldAlias("currencyCode")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.currencyCode = dr1[dataExport.getDataMappingFieldAlias("currencyCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryAddress1") && dr1[dataExport.getDataMappingFieldAlias("deliveryAddress1")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.deliveryAddress1 = dr1[dataExport.getDataMappingFieldAlias("deliveryAddress1")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryAddress2") && dr1[dataExport.getDataMappingFieldAlias("deliveryAddress2")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.deliveryAddress2 = dr1[dataExport.getDataMappingFieldAlias("deliveryAddress2")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryAddress3") && dr1[dataExport.getDataMappingFieldAlias("deliveryAddress3")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.deliveryAddress3 = dr1[dataExport.getDataMappingFieldAlias("deliveryAddress3")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryCountry") && dr1[dataExport.getDataMappingFieldAlias("deliveryCountry")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.deliveryCountry = dr1[dataExport.getDataMappingFieldAlias("deliveryCountry")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryStateProvince") && dr1[dataExport.getDataMappingFieldAlias("deliveryStateProvince")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.deliveryStateProvince = dr1[dataExport.getDataMappingFieldAlias("deliveryStateProvince")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryContact") && dr1[dataExport.getDataMappingFieldAlias("deliveryContact")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.deliveryContact = dr1[dataExport.getDataMappingFieldAlias("deliveryContact")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryOrgName") && dr1[dataExport.getDataMappingFieldAlias("deliveryOrgName")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.deliveryOrgName = dr1[dataExport.getDataMappingFieldAlias("deliveryOrgName")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryCountryCodeISO2") && dr1[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO2")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.deliveryCountryCodeISO2 = dr1[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO2")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryCountryCodeISO3") && dr1[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO3")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.deliveryCountryCodeISO3 = dr1[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO3")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryPostcode") && dr1[dataExport.getDataMappingFieldAlias("deliveryPostcode")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.deliveryPostcode = dr1[dataExport.getDataMappingFieldAlias("deliveryPostcode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryPurchaseOrderCode") && dr1[dataExport.getDataMappingFieldAlias("deliveryPurchaseOrderCode")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.deliveryPurchaseOrderCode = dr1[dataExport.getDataMappingFieldAlias("deliveryPurchaseOrderCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingContact") && dr1[dataExport.getDataMappingFieldAlias("billingContact")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.billingContact = dr1[dataExport.getDataMappingFieldAlias("billingContact")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingOrgName") && dr1[dataExport.getDataMappingFieldAlias("billingOrgName")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.billingOrgName = dr1[dataExport.getDataMappingFieldAlias("billingOrgName")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingCountryCodeISO2") && dr1[dataExport.getDataMappingFieldAlias("billingCountryCodeISO2")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.billingCountryCodeISO2 = dr1[dataExport.getDataMappingFieldAlias("billingCountryCodeISO2")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingCountryCodeISO3") && dr1[dataExport.getDataMappingFieldAlias("billingCountryCodeISO3")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.billingCountryCodeISO3 = dr1[dataExport.getDataMappingFieldAlias("billingCountryCodeISO3")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingPostcode") && dr1[dataExport.getDataMappingFieldAlias("billingPostcode")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.billingPostcode = dr1[dataExport.getDataMappingFieldAlias("billingPostcode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("description") && dr1[dataExport.getDataMappingFieldAlias("description")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.description = dr1[dataExport.getDataMappingFieldAlias("description")].ToString();
                            }
                            // dueDate: the cast truncates, so a DateTime 0.9 ms after the epoch
                            // gives 0 rather than 1.
                            if (dataExport.exportFieldMap.ContainsKey("dueDate") && dr1[dataExport.getDataMappingFieldAlias("dueDate")] != DBNull.Value)
                            {
                                if (dr1[dataExport.getDataMappingFieldAlias("dueDate")] is DateTime)
                                {
                                    TimeSpan diff = Convert.ToDateTime(dr1[dataExport.getDataMappingFieldAlias("dueDate")]) - origin;
                                    eSDBackOrderRecord.dueDate = (long)diff.TotalMilliseconds;
                                }
                                else
                                {
                                    eSDBackOrderRecord.dueDate = Convert.ToInt64(dr1[dataExport.getDataMappingFieldAlias("dueDate")]);
                                }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("language") && dr1[dataExport.getDataMappingFieldAlias("language")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.language = dr1[dataExport.getDataMappingFieldAlias("language")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("locationCode") && dr1[dataExport.getDataMappingFieldAlias("locationCode")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.locationCode = dr1[dataExport.getDataMappingFieldAlias("locationCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("keyLocationID") && dr1[dataExport.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.keyLocationID = dr1[dataExport.getDataMappingFieldAlias("keyLocationID")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("locationLabel") && dr1[dataExport.getDataMappingFieldAlias("locationLabel")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.locationLabel = dr1[dataExport.getDataMappingFieldAlias("locationLabel")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("locationType") && dr1[dataExport.getDataMappingFieldAlias("locationType")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.locationType = dr1[dataExport.getDataMappingFieldAlias("locationType")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("salesRepCode") && dr1[dataExport.getDataMappingFieldAlias("salesRepCode")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.salesRepCode = dr1[dataExport.getDataMappingFieldAlias("salesRepCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("salesRepName") && dr1[dataExport.getDataMappingFieldAlias("salesRepName")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.salesRepName = dr1[dataExport.getDataMappingFieldAlias("salesRepName")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("taxNumber") && dr1[dataExport.getDataMappingFieldAlias("taxNumber")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.taxNumber = dr1[dataExport.getDataMappingFieldAlias("taxNumber")].ToString();
                            }
                            // Rates and totals are parsed with Convert.ToDecimal; a non-numeric
                            // string throws and discards the whole page.
                            if (dataExport.exportFieldMap.ContainsKey("taxRate") && dr1[dataExport.getDataMappingFieldAlias("taxRate")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.taxRate = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("taxRate")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalDiscountsExTax") && dr1[dataExport.getDataMappingFieldAlias("totalDiscountsExTax")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.totalDiscountsExTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalDiscountsExTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalDiscountsIncTax") && dr1[dataExport.getDataMappingFieldAlias("totalDiscountsIncTax")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.totalDiscountsIncTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalDiscountsIncTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalExTax") && dr1[dataExport.getDataMappingFieldAlias("totalExTax")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.totalExTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalExTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalExtraChargesExTax") && dr1[dataExport.getDataMappingFieldAlias("totalExtraChargesExTax")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.totalExtraChargesExTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalExtraChargesExTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalExtraChargesIncTax") && dr1[dataExport.getDataMappingFieldAlias("totalExtraChargesIncTax")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.totalExtraChargesIncTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalExtraChargesIncTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalFreightExTax") && dr1[dataExport.getDataMappingFieldAlias("totalFreightExTax")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.totalFreightExTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalFreightExTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalFreightIncTax") && dr1[dataExport.getDataMappingFieldAlias("totalFreightIncTax")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.totalFreightIncTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalFreightIncTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalIncTax") && dr1[dataExport.getDataMappingFieldAlias("totalIncTax")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.totalIncTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalIncTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalLeviesExTax") && dr1[dataExport.getDataMappingFieldAlias("totalLeviesExTax")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.totalLeviesExTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalLeviesExTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalLeviesIncTax") && dr1[dataExport.getDataMappingFieldAlias("totalLeviesIncTax")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.totalLeviesIncTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalLeviesIncTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalPaid") && dr1[dataExport.getDataMappingFieldAlias("totalPaid")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.totalPaid = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalPaid")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalQuantity") && dr1[dataExport.getDataMappingFieldAlias("totalQuantity")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.totalQuantity = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalQuantity")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalTax") && dr1[dataExport.getDataMappingFieldAlias("totalTax")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.totalTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalTax")]);
                            }
                            // balance is the column that the outstanding filter tests against
                            // zero.
                            if (dataExport.exportFieldMap.ContainsKey("balance") && dr1[dataExport.getDataMappingFieldAlias("balance")] != DBNull.Value)
                            {
                                eSDBackOrderRecord.balance = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("balance")]);
                            }
                            // Appended in query order, which is newest first when backOrderDate is
                            // mapped.
                            listBackOrderRecords.Add(eSDBackOrderRecord);
                        }


                        // The dataFields entry comes from the whole export map, as in every
                        // branch.
                        dictionaryConfig.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                        // Zero rows still count as received and lead to success.
                        rowsReceived = true;

                        // Code 1 message with query3, later replaced by the final block on
                        // success.
                        eSDocumentROOT.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, query3, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception ex)
                    {
                        // This branch appends the bound query text to the exception message it
                        // passes on.
                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, ex.Message+" Query: "+query3, DATA_SOURCE_INTERNAL_NAME);
                        // The error status stays because rowsReceived is still false.
                        eSDocumentROOT.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Closed whether the read succeeded or failed.
                    myConnODBC1.Close();
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE)
                {
                    // Sales-order branch, entered when recordType equals
                    // RECORD_LINE_TYPE_ORDER_SALE. Its searchType options are referencerecordid
                    // and invoiceid, and the plain orderNumber search applies only when searchType
                    // is blank.
                    listOrderSaleRecords = new List<ESDRecordCustomerAccountEnquiryOrderSale>();
                    string whereClause2 = "";
                    List<object> whereParameters2 = new List<object>();
                    //Record IDs
                    if (!string.IsNullOrWhiteSpace(keyRecordIDs) && dataExport.exportFieldMap.ContainsKey("keyOrderSaleID"))
                    {
                        List<string> listRecordIDs2 = new List<string>();
                        // Example: "S1,S2" splits into two IDs; leading or trailing commas add
                        // nothing.
                        string[] array2 = keyRecordIDs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        // Determines whether keyOrderSaleID values are sent as longs or as decoded
                        // text.
                        bool isIDInteger = isDataMappingFieldANumber(dataExport.exportFieldMap, "keyOrderSaleID", true);

                        foreach (string id2 in array2)
                        {
                            long valLong2 = 0;
                            // With a numeric mapping "15" binds 15L, while "15.0" does not parse
                            // as a long and is sent as text.
                            if (isIDInteger == true && long.TryParse(id2, out valLong2) == true)
                            {
                                whereParameters2.Add(valLong2);
                            }
                            else
                            {
                                // Non-numeric IDs are URL-decoded, so "ORD+1" is matched as "ORD
                                // 1".
                                whereParameters2.Add(HttpUtility.UrlDecode(id2));
                            }

                            // One marker per ID, matching the value just added.
                            listRecordIDs2.Add("?");
                        }

                        // No IN clause when the split left nothing.
                        if (listRecordIDs2.Count > 0)
                        {
                            // Adds " AND <keyOrderSaleID column> IN(...) " with one marker per ID.
                            whereClause2 += " AND " + dataExport.getDataMappingSourceField("keyOrderSaleID") + " IN(" + string.Join(",", listRecordIDs2) + ") ";
                        }
                    }


                    // Unlike the back-order branch, the ID filter and the search filters are
                    // independent here, so IDs and search text can both restrict the same query.
                    if (!string.IsNullOrWhiteSpace(searchType))
                    {
                        // Matches the search text against the mapped orderID column.
                        if (searchType.ToLower() == "referencerecordid" && dataExport.exportFieldMap.ContainsKey("orderID"))
                        {
                            whereClause2 += " AND " + dataExport.getDataMappingSourceField("orderID") + " LIKE ? ";
                            // Blank search text becomes "%%", matching any non-null orderID.
                            whereParameters2.Add("%" + (!string.IsNullOrWhiteSpace(searchString) ? searchString : "") + "%");
                        }
                        else if (searchType.ToLower() == "invoiceid" && dataExport.exportFieldMap.ContainsKey("referenceNumber") && dataExport.exportFieldMap.ContainsKey("referenceType")) //IN INVOICE
                        {
                            // Finds orders that refer to an invoice: referenceType must equal the
                            // invoice constant written into the SQL text, and referenceNumber must
                            // contain the search text.
                            whereClause2 += " AND " + dataExport.getDataMappingSourceField("referenceNumber") + " LIKE ? AND " + dataExport.getDataMappingSourceField("referenceType") + " = '" + ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_INVOICE + "' ";
                            whereParameters2.Add("%" + (!string.IsNullOrWhiteSpace(searchString) ? searchString : "") + "%");
                        }
                    }
                    else if (!string.IsNullOrWhiteSpace(searchString) && dataExport.exportFieldMap.ContainsKey("orderNumber"))
                    {
                        // Reached only when searchType is blank; "500" searches for order numbers
                        // containing 500.
                        whereClause2 += " AND " + dataExport.getDataMappingSourceField("orderNumber") + " LIKE ? ";
                        whereParameters2.Add("%" + searchString + "%");
                    }

                    //Outstanding 
                    if (!string.IsNullOrWhiteSpace(outstandingRecords) && outstandingRecords.ToUpper() == "TRUE" && !string.IsNullOrWhiteSpace(outstandingRecords) && dataExport.exportFieldMap.ContainsKey("balance"))
                    {
                        // Outstanding sales orders are those with balance greater than zero,
                        // applied only when requested and when balance is mapped.
                        whereClause2 += " AND " + dataExport.getDataMappingSourceField("balance") + " > 0 ";
                    }

                    //Record Date
                    string whereClauseDateStringMatching2 = "";
                    string whereClauseNetSuite2 = "";
                    // orderDate drives both the date fragments and the sort order.
                    if (dataExport.exportFieldMap.ContainsKey("orderDate"))
                    {
                        // Both date fragments are placed in front of whereClause2, one per where
                        // placeholder.
                        whereClauseNetSuite2 = setAccountingRecordDateClause(beginDate, endDate, dataExport.getDataMappingSourceField("orderDate")) + " ";
                        whereClauseDateStringMatching2 = setRecordDateStringClause(beginDate, endDate, dataExport.getDataMappingSourceField("orderDate")) + " ";
                    }


                    string limitClause2 = "";
                    if (numberOfRecords > 0)
                    {
                        int startNum2 = 0;
                        if (pageNumber > 1)
                        {
                            // pageNumber 4 with 25 per page gives an offset of 75, so the clause
                            // reads " LIMIT 75, 25".
                            startNum2 = (pageNumber - 1) * numberOfRecords;
                        }
                        limitClause2 = " LIMIT " + startNum2.ToString() + ", " + numberOfRecords.ToString();
                    }

                    string orderClause2 = "";
                    if (dataExport.exportFieldMap.ContainsKey("orderDate"))
                    {
                        // Newest orders first.
                        orderClause2 = " ORDER BY " + dataExport.getDataMappingSourceField("orderDate") + " DESC ";
                    }

                    List<object> queryParameters2 = new List<object>();
                    // Bound after the text replacements, so command parameters come only from the
                    // customer key and whereParameters2.
                    string query2 = bindCustomerAccountEnquiryQuery(dataExport.builtDataQuery.Replace("{recordType}", recordType)
                                .Replace("{pageNumber}", pageNumber.ToString())
                                .Replace("{numberOfRecords}", numberOfRecords.ToString())
                                .Replace("{orderByClause}", orderClause2)
                                .Replace("{limitClause}", limitClause2),
                                keyCustomerAccountValue, whereClauseNetSuite2 + whereClause2, whereClauseDateStringMatching2 + whereClause2, whereParameters2, queryParameters2);

                    AdaptorDataSourceODBC connectODBC1 = ((AdaptorDataSourceODBC)dataExport.adaptorDataSource);


                    // The connection string is built from the configured data source credentials;
                    // one connection is opened per call.
                    OdbcConnection myConnODBC1 = new OdbcConnection(getODBCConnectionString(connectODBC1.dataSourceName, connectODBC1.dataSourceUserName, connectODBC1.dataSourceUserPassword));
                    OdbcCommand myCommand1 = new OdbcCommand(query2, myConnODBC1);
                    foreach (object queryParameter in queryParameters2)
                    {
                        // Added in marker order so positional binding lines up.
                        myCommand1.Parameters.AddWithValue("?", queryParameter);
                    }

                    // Opened outside the inner try, so a failure here is reported as a
                    // configuration error.
                    myConnODBC1.Open();
                    try
                    {

                        // Executes the bound sales-order query.
                        OdbcDataReader dr1 = myCommand1.ExecuteReader();
                        while (dr1.Read())
                        {
                            // Fresh record per row; fields stay default when unmapped or null.
                            eSDOrderSaleRecord = new ESDRecordCustomerAccountEnquiryOrderSale();
                            if (dataExport.exportFieldMap.ContainsKey("keyCustomerAccountID") && dr1[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.keyCustomerAccountID = dr1[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("referenceNumber") && dr1[dataExport.getDataMappingFieldAlias("referenceNumber")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.referenceNumber = dr1[dataExport.getDataMappingFieldAlias("referenceNumber")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("customerReference") && dr1[dataExport.getDataMappingFieldAlias("customerReference")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.customerReference = dr1[dataExport.getDataMappingFieldAlias("customerReference")].ToString();
                            }
                            // orderID is the field that the referencerecordid search targets in
                            // this branch.
                            if (dataExport.exportFieldMap.ContainsKey("orderID") && dr1[dataExport.getDataMappingFieldAlias("orderID")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.orderID = dr1[dataExport.getDataMappingFieldAlias("orderID")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("referenceType") && dr1[dataExport.getDataMappingFieldAlias("referenceType")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.referenceType = dr1[dataExport.getDataMappingFieldAlias("referenceType")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("keyOrderSaleID") && dr1[dataExport.getDataMappingFieldAlias("keyOrderSaleID")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.keyOrderSaleID = dr1[dataExport.getDataMappingFieldAlias("keyOrderSaleID")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("referenceKeyID") && dr1[dataExport.getDataMappingFieldAlias("referenceKeyID")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.referenceKeyID = dr1[dataExport.getDataMappingFieldAlias("referenceKeyID")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("customerAccountCode") && dr1[dataExport.getDataMappingFieldAlias("customerAccountCode")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.customerAccountCode = dr1[dataExport.getDataMappingFieldAlias("customerAccountCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("orderDate") && dr1[dataExport.getDataMappingFieldAlias("orderDate")] != DBNull.Value)
                            {
                                if (dr1[dataExport.getDataMappingFieldAlias("orderDate")] is DateTime)
                                {
                                    // Example: 2010-01-01 00:00:00 gives 1262304000000.
                                    TimeSpan diff = Convert.ToDateTime(dr1[dataExport.getDataMappingFieldAlias("orderDate")]) - origin;
                                    eSDOrderSaleRecord.orderDate = (long)diff.TotalMilliseconds;
                                }
                                else
                                {
                                    // Numeric values are stored as they are, so they must already
                                    // be milliseconds since 1970.
                                    eSDOrderSaleRecord.orderDate = Convert.ToInt64(dr1[dataExport.getDataMappingFieldAlias("orderDate")]);
                                }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("orderNumber") && dr1[dataExport.getDataMappingFieldAlias("orderNumber")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.orderNumber = dr1[dataExport.getDataMappingFieldAlias("orderNumber")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingAddress1") && dr1[dataExport.getDataMappingFieldAlias("billingAddress1")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.billingAddress1 = dr1[dataExport.getDataMappingFieldAlias("billingAddress1")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingAddress2") && dr1[dataExport.getDataMappingFieldAlias("billingAddress2")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.billingAddress2 = dr1[dataExport.getDataMappingFieldAlias("billingAddress2")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingAddress3") && dr1[dataExport.getDataMappingFieldAlias("billingAddress3")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.billingAddress3 = dr1[dataExport.getDataMappingFieldAlias("billingAddress3")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingCountry") && dr1[dataExport.getDataMappingFieldAlias("billingCountry")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.billingCountry = dr1[dataExport.getDataMappingFieldAlias("billingCountry")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingStateProvince") && dr1[dataExport.getDataMappingFieldAlias("billingStateProvince")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.billingStateProvince = dr1[dataExport.getDataMappingFieldAlias("billingStateProvince")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("comment") && dr1[dataExport.getDataMappingFieldAlias("comment")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.comment = dr1[dataExport.getDataMappingFieldAlias("comment")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("creationDate") && dr1[dataExport.getDataMappingFieldAlias("creationDate")] != DBNull.Value)
                            {
                                if (dr1[dataExport.getDataMappingFieldAlias("creationDate")] is DateTime)
                                {
                                    TimeSpan diff2 = Convert.ToDateTime(dr1[dataExport.getDataMappingFieldAlias("creationDate")]) - origin;
                                    eSDOrderSaleRecord.creationDate = (long)diff2.TotalMilliseconds;
                                }
                                else
                                {
                                    eSDOrderSaleRecord.creationDate = Convert.ToInt64(dr1[dataExport.getDataMappingFieldAlias("creationDate")]);
                                }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("currencyCode") && dr1[dataExport.getDataMappingFieldAlias("currencyCode")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.currencyCode = dr1[dataExport.getDataMappingFieldAlias("currencyCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryAddress1") && dr1[dataExport.getDataMappingFieldAlias("deliveryAddress1")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.deliveryAddress1 = dr1[dataExport.getDataMappingFieldAlias("deliveryAddress1")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryAddress2") && dr1[dataExport.getDataMappingFieldAlias("deliveryAddress2")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.deliveryAddress2 = dr1[dataExport.getDataMappingFieldAlias("deliveryAddress2")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryAddress3") && dr1[dataExport.getDataMappingFieldAlias("deliveryAddress3")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.deliveryAddress3 = dr1[dataExport.getDataMappingFieldAlias("deliveryAddress3")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryCountry") && dr1[dataExport.getDataMappingFieldAlias("deliveryCountry")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.deliveryCountry = dr1[dataExport.getDataMappingFieldAlias("deliveryCountry")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryStateProvince") && dr1[dataExport.getDataMappingFieldAlias("deliveryStateProvince")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.deliveryStateProvince = dr1[dataExport.getDataMappingFieldAlias("deliveryStateProvince")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryContact") && dr1[dataExport.getDataMappingFieldAlias("deliveryContact")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.deliveryContact = dr1[dataExport.getDataMappingFieldAlias("deliveryContact")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryOrgName") && dr1[dataExport.getDataMappingFieldAlias("deliveryOrgName")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.deliveryOrgName = dr1[dataExport.getDataMappingFieldAlias("deliveryOrgName")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryCountryCodeISO2") && dr1[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO2")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.deliveryCountryCodeISO2 = dr1[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO2")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryCountryCodeISO3") && dr1[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO3")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.deliveryCountryCodeISO3 = dr1[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO3")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryPostcode") && dr1[dataExport.getDataMappingFieldAlias("deliveryPostcode")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.deliveryPostcode = dr1[dataExport.getDataMappingFieldAlias("deliveryPostcode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryPurchaseOrderCode") && dr1[dataExport.getDataMappingFieldAlias("deliveryPurchaseOrderCode")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.deliveryPurchaseOrderCode = dr1[dataExport.getDataMappingFieldAlias("deliveryPurchaseOrderCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingContact") && dr1[dataExport.getDataMappingFieldAlias("billingContact")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.billingContact = dr1[dataExport.getDataMappingFieldAlias("billingContact")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingOrgName") && dr1[dataExport.getDataMappingFieldAlias("billingOrgName")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.billingOrgName = dr1[dataExport.getDataMappingFieldAlias("billingOrgName")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingCountryCodeISO2") && dr1[dataExport.getDataMappingFieldAlias("billingCountryCodeISO2")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.billingCountryCodeISO2 = dr1[dataExport.getDataMappingFieldAlias("billingCountryCodeISO2")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingCountryCodeISO3") && dr1[dataExport.getDataMappingFieldAlias("billingCountryCodeISO3")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.billingCountryCodeISO3 = dr1[dataExport.getDataMappingFieldAlias("billingCountryCodeISO3")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingPostcode") && dr1[dataExport.getDataMappingFieldAlias("billingPostcode")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.billingPostcode = dr1[dataExport.getDataMappingFieldAlias("billingPostcode")].ToString();
                            }
                            // expectedDeliveryDate is read for sales orders, invoices and quotes;
                            // the back-order branch reads neither it nor deliveredDate.
                            if (dataExport.exportFieldMap.ContainsKey("expectedDeliveryDate") && dr1[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")] != DBNull.Value)
                            {
                                if (dr1[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")] is DateTime)
                                {
                                    TimeSpan diff2 = Convert.ToDateTime(dr1[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")]) - origin;
                                    eSDOrderSaleRecord.expectedDeliveryDate = (long)diff2.TotalMilliseconds;
                                }
                                else
                                {
                                    eSDOrderSaleRecord.expectedDeliveryDate = Convert.ToInt64(dr1[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")]);
                                }
                            }
                            // deliveredDate uses the same conversion as the other date fields.
                            if (dataExport.exportFieldMap.ContainsKey("deliveredDate") && dr1[dataExport.getDataMappingFieldAlias("deliveredDate")] != DBNull.Value)
                            {
                                if (dr1[dataExport.getDataMappingFieldAlias("deliveredDate")] is DateTime)
                                {
                                    TimeSpan diff2 = Convert.ToDateTime(dr1[dataExport.getDataMappingFieldAlias("deliveredDate")]) - origin;
                                    eSDOrderSaleRecord.deliveredDate = (long)diff2.TotalMilliseconds;
                                }
                                else
                                {
                                    eSDOrderSaleRecord.deliveredDate = Convert.ToInt64(dr1[dataExport.getDataMappingFieldAlias("deliveredDate")]);
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierCode") && dr1[dataExport.getDataMappingFieldAlias("freightCarrierCode")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.freightCarrierCode = dr1[dataExport.getDataMappingFieldAlias("freightCarrierCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierName") && dr1[dataExport.getDataMappingFieldAlias("freightCarrierName")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.freightCarrierName = dr1[dataExport.getDataMappingFieldAlias("freightCarrierName")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("freightSystemRefCode") && dr1[dataExport.getDataMappingFieldAlias("freightSystemRefCode")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.freightSystemRefCode = dr1[dataExport.getDataMappingFieldAlias("freightSystemRefCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierConsignCode") && dr1[dataExport.getDataMappingFieldAlias("freightCarrierConsignCode")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.freightCarrierConsignCode = dr1[dataExport.getDataMappingFieldAlias("freightCarrierConsignCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierTrackingCode") && dr1[dataExport.getDataMappingFieldAlias("freightCarrierTrackingCode")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.freightCarrierTrackingCode = dr1[dataExport.getDataMappingFieldAlias("freightCarrierTrackingCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierServiceCode") && dr1[dataExport.getDataMappingFieldAlias("freightCarrierServiceCode")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.freightCarrierServiceCode = dr1[dataExport.getDataMappingFieldAlias("freightCarrierServiceCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierAccountCode") && dr1[dataExport.getDataMappingFieldAlias("freightCarrierAccountCode")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.freightCarrierAccountCode = dr1[dataExport.getDataMappingFieldAlias("freightCarrierAccountCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("description") && dr1[dataExport.getDataMappingFieldAlias("description")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.description = dr1[dataExport.getDataMappingFieldAlias("description")].ToString();
                            }
                            // dueDate: 2022-01-01 00:00:00 gives 1640995200000.
                            if (dataExport.exportFieldMap.ContainsKey("dueDate") && dr1[dataExport.getDataMappingFieldAlias("dueDate")] != DBNull.Value)
                            {
                                if (dr1[dataExport.getDataMappingFieldAlias("dueDate")] is DateTime)
                                {
                                    TimeSpan diff2 = Convert.ToDateTime(dr1[dataExport.getDataMappingFieldAlias("dueDate")]) - origin;
                                    eSDOrderSaleRecord.dueDate = (long)diff2.TotalMilliseconds;
                                }
                                else
                                {
                                    eSDOrderSaleRecord.dueDate = Convert.ToInt64(dr1[dataExport.getDataMappingFieldAlias("dueDate")]);
                                }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("language") && dr1[dataExport.getDataMappingFieldAlias("language")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.language = dr1[dataExport.getDataMappingFieldAlias("language")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("locationCode") && dr1[dataExport.getDataMappingFieldAlias("locationCode")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.locationCode = dr1[dataExport.getDataMappingFieldAlias("locationCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("keyLocationID") && dr1[dataExport.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.keyLocationID = dr1[dataExport.getDataMappingFieldAlias("keyLocationID")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("locationLabel") && dr1[dataExport.getDataMappingFieldAlias("locationLabel")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.locationLabel = dr1[dataExport.getDataMappingFieldAlias("locationLabel")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("locationType") && dr1[dataExport.getDataMappingFieldAlias("locationType")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.locationType = dr1[dataExport.getDataMappingFieldAlias("locationType")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("salesRepCode") && dr1[dataExport.getDataMappingFieldAlias("salesRepCode")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.salesRepCode = dr1[dataExport.getDataMappingFieldAlias("salesRepCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("salesRepName") && dr1[dataExport.getDataMappingFieldAlias("salesRepName")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.salesRepName = dr1[dataExport.getDataMappingFieldAlias("salesRepName")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("taxNumber") && dr1[dataExport.getDataMappingFieldAlias("taxNumber")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.taxNumber = dr1[dataExport.getDataMappingFieldAlias("taxNumber")].ToString();
                            }
                            // Decimal conversions throw on non-numeric text, which aborts the
                            // whole read and returns no rows.
                            if (dataExport.exportFieldMap.ContainsKey("taxRate") && dr1[dataExport.getDataMappingFieldAlias("taxRate")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.taxRate = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("taxRate")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalDiscountsExTax") && dr1[dataExport.getDataMappingFieldAlias("totalDiscountsExTax")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.totalDiscountsExTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalDiscountsExTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalDiscountsIncTax") && dr1[dataExport.getDataMappingFieldAlias("totalDiscountsIncTax")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.totalDiscountsIncTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalDiscountsIncTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalExTax") && dr1[dataExport.getDataMappingFieldAlias("totalExTax")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.totalExTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalExTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalExtraChargesExTax") && dr1[dataExport.getDataMappingFieldAlias("totalExtraChargesExTax")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.totalExtraChargesExTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalExtraChargesExTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalExtraChargesIncTax") && dr1[dataExport.getDataMappingFieldAlias("totalExtraChargesIncTax")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.totalExtraChargesIncTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalExtraChargesIncTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalFreightExTax") && dr1[dataExport.getDataMappingFieldAlias("totalFreightExTax")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.totalFreightExTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalFreightExTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalFreightIncTax") && dr1[dataExport.getDataMappingFieldAlias("totalFreightIncTax")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.totalFreightIncTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalFreightIncTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalIncTax") && dr1[dataExport.getDataMappingFieldAlias("totalIncTax")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.totalIncTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalIncTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalLeviesExTax") && dr1[dataExport.getDataMappingFieldAlias("totalLeviesExTax")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.totalLeviesExTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalLeviesExTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalLeviesIncTax") && dr1[dataExport.getDataMappingFieldAlias("totalLeviesIncTax")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.totalLeviesIncTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalLeviesIncTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalPaid") && dr1[dataExport.getDataMappingFieldAlias("totalPaid")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.totalPaid = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalPaid")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalQuantity") && dr1[dataExport.getDataMappingFieldAlias("totalQuantity")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.totalQuantity = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalQuantity")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalTax") && dr1[dataExport.getDataMappingFieldAlias("totalTax")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.totalTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalTax")]);
                            }
                            // balance is the value the outstanding filter compares with zero.
                            if (dataExport.exportFieldMap.ContainsKey("balance") && dr1[dataExport.getDataMappingFieldAlias("balance")] != DBNull.Value)
                            {
                                eSDOrderSaleRecord.balance = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("balance")]);
                            }
                            // Rows keep the order the query returned.
                            listOrderSaleRecords.Add(eSDOrderSaleRecord);
                        }


                        // dataFields entry built from the whole export map.
                        dictionaryConfig.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                        // Success even when no rows came back.
                        rowsReceived = true;

                        // Code 1 message with query2, overwritten later on success.
                        eSDocumentROOT.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, query2, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception ex)
                    {
                        // Failure message carries the bound query text after the exception
                        // message.
                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, ex.Message + " Query: " + query2, DATA_SOURCE_INTERNAL_NAME);
                        // Read failure status; rowsReceived stays false so no records are
                        // returned.
                        eSDocumentROOT.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Closed after success or after a caught failure.
                    myConnODBC1.Close();
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_TRANSACTION)
                {
                    // Transaction branch: only the date range and paging narrow the query.
                    // keyRecordIDs, searchString, searchType and outstandingRecords are not read
                    // here.
                    listTransactionRecords = new List<ESDRecordCustomerAccountEnquiryTransaction>();
                    // Never appended to, so both where placeholders receive only the date
                    // fragment, or nothing when transactionDate is unmapped.
                    string whereClause4 = "";
                    // Stays empty, so the bound command carries only key values, one for each
                    // {keyCustomerAccountID} in the template.
                    List<object> whereParameters4 = new List<object>();

                    //Record Date
                    string whereClauseDateStringMatching4 = "";
                    string whereClauseNetSuite4 = "";
                    // A mapped transactionDate enables both date filtering and ordering.
                    if (dataExport.exportFieldMap.ContainsKey("transactionDate"))
                    {
                        // Date fragment followed by the empty whereClause4.
                        whereClauseNetSuite4 = setAccountingRecordDateClause(beginDate, endDate, dataExport.getDataMappingSourceField("transactionDate")) + " ";
                        whereClauseDateStringMatching4 = setRecordDateStringClause(beginDate, endDate, dataExport.getDataMappingSourceField("transactionDate")) + " ";
                    }


                    string limitClause4 = "";
                    if (numberOfRecords > 0)
                    {
                        int startNum4 = 0;
                        if (pageNumber > 1)
                        {
                            // pageNumber 5 with 10 per page gives offset 40, so the clause reads "
                            // LIMIT 40, 10".
                            startNum4 = (pageNumber - 1) * numberOfRecords;
                        }
                        limitClause4 = " LIMIT " + startNum4.ToString() + ", " + numberOfRecords.ToString();
                    }

                    string orderClause4 = "";
                    if (dataExport.exportFieldMap.ContainsKey("transactionDate"))
                    {
                        // Newest transactions first.
                        orderClause4 = " ORDER BY " + dataExport.getDataMappingSourceField("transactionDate") + " DESC ";
                    }

                    List<object> queryParameters4 = new List<object>();
                    // Same binding path as the other branches, but any where placeholder adds no
                    // parameters because whereParameters4 is empty.
                    string query4 = bindCustomerAccountEnquiryQuery(dataExport.builtDataQuery.Replace("{recordType}", recordType)
                                .Replace("{pageNumber}", pageNumber.ToString())
                                .Replace("{numberOfRecords}", numberOfRecords.ToString())
                                .Replace("{orderByClause}", orderClause4)
                                .Replace("{limitClause}", limitClause4),
                                keyCustomerAccountValue, whereClauseNetSuite4 + whereClause4, whereClauseDateStringMatching4 + whereClause4, whereParameters4, queryParameters4);

                    AdaptorDataSourceODBC connectODBC1 = ((AdaptorDataSourceODBC)dataExport.adaptorDataSource);


                    // One connection per call from the configured data source settings.
                    OdbcConnection myConnODBC1 = new OdbcConnection(getODBCConnectionString(connectODBC1.dataSourceName, connectODBC1.dataSourceUserName, connectODBC1.dataSourceUserPassword));
                    OdbcCommand myCommand1 = new OdbcCommand(query4, myConnODBC1);
                    foreach (object queryParameter in queryParameters4)
                    {
                        // Only customer key values reach this loop in this branch.
                        myCommand1.Parameters.AddWithValue("?", queryParameter);
                    }

                    // An Open failure goes to the outer catch and skips Close.
                    myConnODBC1.Open();
                    try
                    {

                        // Executes the bound transaction query.
                        OdbcDataReader dr1 = myCommand1.ExecuteReader();
                        while (dr1.Read())
                        {
                            // New record per row.
                            eSDTransactionRecord = new ESDRecordCustomerAccountEnquiryTransaction();
                            if (dataExport.exportFieldMap.ContainsKey("keyCustomerAccountID") && dr1[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")] != DBNull.Value)
                            {
                                eSDTransactionRecord.keyCustomerAccountID = dr1[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("transactionDate") && dr1[dataExport.getDataMappingFieldAlias("transactionDate")] != DBNull.Value)
                            {
                                if (dr1[dataExport.getDataMappingFieldAlias("transactionDate")] is DateTime)
                                {
                                    // Example: 2001-09-09 01:46:40 gives 1000000000000.
                                    TimeSpan diff = Convert.ToDateTime(dr1[dataExport.getDataMappingFieldAlias("transactionDate")]) - origin;
                                    eSDTransactionRecord.transactionDate = (long)diff.TotalMilliseconds;
                                }
                                else
                                {
                                    // Numeric dates are stored unchanged.
                                    eSDTransactionRecord.transactionDate = Convert.ToInt64(dr1[dataExport.getDataMappingFieldAlias("transactionDate")]);
                                }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("referenceNumber") && dr1[dataExport.getDataMappingFieldAlias("referenceNumber")] != DBNull.Value)
                            {
                                eSDTransactionRecord.referenceNumber = dr1[dataExport.getDataMappingFieldAlias("referenceNumber")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("transactionID") && dr1[dataExport.getDataMappingFieldAlias("transactionID")] != DBNull.Value)
                            {
                                eSDTransactionRecord.transactionID = dr1[dataExport.getDataMappingFieldAlias("transactionID")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("referenceType") && dr1[dataExport.getDataMappingFieldAlias("referenceType")] != DBNull.Value)
                            {
                                eSDTransactionRecord.referenceType = dr1[dataExport.getDataMappingFieldAlias("referenceType")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("referenceKeyID") && dr1[dataExport.getDataMappingFieldAlias("referenceKeyID")] != DBNull.Value)
                            {
                                eSDTransactionRecord.referenceKeyID = dr1[dataExport.getDataMappingFieldAlias("referenceKeyID")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("transactionNumber") && dr1[dataExport.getDataMappingFieldAlias("transactionNumber")] != DBNull.Value)
                            {
                                eSDTransactionRecord.transactionNumber = dr1[dataExport.getDataMappingFieldAlias("transactionNumber")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("keyTransactionID") && dr1[dataExport.getDataMappingFieldAlias("keyTransactionID")] != DBNull.Value)
                            {
                                eSDTransactionRecord.keyTransactionID = dr1[dataExport.getDataMappingFieldAlias("keyTransactionID")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("creationDate") && dr1[dataExport.getDataMappingFieldAlias("creationDate")] != DBNull.Value)
                            {
                                if (dr1[dataExport.getDataMappingFieldAlias("creationDate")] is DateTime)
                                {
                                    TimeSpan diff2 = Convert.ToDateTime(dr1[dataExport.getDataMappingFieldAlias("creationDate")]) - origin;
                                    eSDTransactionRecord.creationDate = (long)diff2.TotalMilliseconds;
                                }
                                else
                                {
                                    eSDTransactionRecord.creationDate = Convert.ToInt64(dr1[dataExport.getDataMappingFieldAlias("creationDate")]);
                                }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("currencyCode") && dr1[dataExport.getDataMappingFieldAlias("currencyCode")] != DBNull.Value)
                            {
                                eSDTransactionRecord.currencyCode = dr1[dataExport.getDataMappingFieldAlias("currencyCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("customerAccountCode") && dr1[dataExport.getDataMappingFieldAlias("customerAccountCode")] != DBNull.Value)
                            {
                                eSDTransactionRecord.customerAccountCode = dr1[dataExport.getDataMappingFieldAlias("customerAccountCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("language") && dr1[dataExport.getDataMappingFieldAlias("language")] != DBNull.Value)
                            {
                                eSDTransactionRecord.language = dr1[dataExport.getDataMappingFieldAlias("language")].ToString();
                            }

                            // Transactions carry balance, debitAmount and creditAmount, each
                            // converted with Convert.ToDecimal; a null column leaves the property
                            // at its default.
                            if (dataExport.exportFieldMap.ContainsKey("balance") && dr1[dataExport.getDataMappingFieldAlias("balance")] != DBNull.Value)
                            {
                                eSDTransactionRecord.balance = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("balance")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("debitAmount") && dr1[dataExport.getDataMappingFieldAlias("debitAmount")] != DBNull.Value)
                            {
                                eSDTransactionRecord.debitAmount = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("debitAmount")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("creditAmount") && dr1[dataExport.getDataMappingFieldAlias("creditAmount")] != DBNull.Value)
                            {
                                eSDTransactionRecord.creditAmount = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("creditAmount")]);
                            }
                            // Added in query order.
                            listTransactionRecords.Add(eSDTransactionRecord);
                        }


                        // dataFields entry from the full export map.
                        dictionaryConfig.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                        // Zero rows still mark success.
                        rowsReceived = true;

                        // Code 1 message with query4, replaced by the final block on success.
                        eSDocumentROOT.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, query4, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception ex)
                    {
                        // Failure message includes the bound query text.
                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, ex.Message + " Query: " + query4, DATA_SOURCE_INTERNAL_NAME);
                        // Read failure status; no records are returned.
                        eSDocumentROOT.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Closed after success or a caught failure.
                    myConnODBC1.Close();
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT)
                {
                    // Credit branch: IDs and search text are independent filters that can both
                    // apply, searchType is not read, and there is no outstanding filter.
                    listCreditRecords = new List<ESDRecordCustomerAccountEnquiryCredit>();
                    string whereClause5 = "";
                    List<object> whereParameters5 = new List<object>();
                    //Record IDs
                    if (!string.IsNullOrWhiteSpace(keyRecordIDs) && dataExport.exportFieldMap.ContainsKey("keyCreditID"))
                    {
                        List<string> listRecordIDs5 = new List<string>();
                        // Example: "C1,C2" gives two IDs; a blank entry between commas is dropped.
                        string[] array5 = keyRecordIDs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        // Numeric check for keyCreditID, deciding how each ID is bound.
                        bool isIDInteger = isDataMappingFieldANumber(dataExport.exportFieldMap, "keyCreditID", true);

                        foreach (string id5 in array5)
                        {
                            long valLong5 = 0;
                            // With a numeric mapping "300" binds 300L.
                            if (isIDInteger == true && long.TryParse(id5, out valLong5) == true)
                            {
                                whereParameters5.Add(valLong5);
                            }
                            else
                            {
                                // Otherwise the URL-decoded text is bound.
                                whereParameters5.Add(HttpUtility.UrlDecode(id5));
                            }

                            listRecordIDs5.Add("?");
                        }

                        if (listRecordIDs5.Count > 0)
                        {
                            // Restricts results to the listed credits.
                            whereClause5 += " AND " + dataExport.getDataMappingSourceField("keyCreditID") + " IN(" + string.Join(",", listRecordIDs5) + ") ";
                        }
                    }
                    // A separate if rather than an else: when keyRecordIDs and searchString are
                    // both given, a credit must be in the ID list and also have a matching
                    // creditNumber.
                    if (!string.IsNullOrWhiteSpace(searchString) && dataExport.exportFieldMap.ContainsKey("creditNumber"))
                    {
                        // Example: "CR9" becomes the parameter "%CR9%".
                        whereClause5 += " AND " + dataExport.getDataMappingSourceField("creditNumber") + " LIKE ? ";
                        whereParameters5.Add("%" + searchString + "%");
                    }

                    //Record Date
                    string whereClauseDateStringMatching5 = "";
                    string whereClauseNetSuite5 = "";
                    // A mapped creditDate enables date filtering and sorting.
                    if (dataExport.exportFieldMap.ContainsKey("creditDate"))
                    {
                        // Date fragments precede whereClause5 in both placeholder texts.
                        whereClauseNetSuite5 = setAccountingRecordDateClause(beginDate, endDate, dataExport.getDataMappingSourceField("creditDate")) + " ";
                        whereClauseDateStringMatching5 = setRecordDateStringClause(beginDate, endDate, dataExport.getDataMappingSourceField("creditDate")) + " ";
                    }


                    string limitClause5 = "";
                    if (numberOfRecords > 0)
                    {
                        int startNum5 = 0;
                        if (pageNumber > 1)
                        {
                            // pageNumber 2 with 100 per page gives offset 100, so " LIMIT 100,
                            // 100".
                            startNum5 = (pageNumber - 1) * numberOfRecords;
                        }
                        limitClause5 = " LIMIT " + startNum5.ToString() + ", " + numberOfRecords.ToString();
                    }

                    string orderClause5 = "";
                    if (dataExport.exportFieldMap.ContainsKey("creditDate"))
                    {
                        // Newest credits first.
                        orderClause5 = " ORDER BY " + dataExport.getDataMappingSourceField("creditDate") + " DESC ";
                    }

                    List<object> queryParameters5 = new List<object>();
                    // Text placeholders are replaced first, then the key and whereParameters5 are
                    // bound in marker order.
                    string query5 = bindCustomerAccountEnquiryQuery(dataExport.builtDataQuery.Replace("{recordType}", recordType)
                                .Replace("{pageNumber}", pageNumber.ToString())
                                .Replace("{numberOfRecords}", numberOfRecords.ToString())
                                .Replace("{orderByClause}", orderClause5)
                                .Replace("{limitClause}", limitClause5),
                                keyCustomerAccountValue, whereClauseNetSuite5 + whereClause5, whereClauseDateStringMatching5 + whereClause5, whereParameters5, queryParameters5);

                    // Wrong data source type throws here and is reported by the outer catch.
                    AdaptorDataSourceODBC connectODBC1 = ((AdaptorDataSourceODBC)dataExport.adaptorDataSource);


                    OdbcConnection myConnODBC1 = new OdbcConnection(getODBCConnectionString(connectODBC1.dataSourceName, connectODBC1.dataSourceUserName, connectODBC1.dataSourceUserPassword));
                    OdbcCommand myCommand1 = new OdbcCommand(query5, myConnODBC1);
                    foreach (object queryParameter in queryParameters5)
                    {
                        myCommand1.Parameters.AddWithValue("?", queryParameter);
                    }

                    // Opened outside the inner try.
                    myConnODBC1.Open();
                    try
                    {

                        // Executes the bound credit query.
                        OdbcDataReader dr1 = myCommand1.ExecuteReader();
                        while (dr1.Read())
                        {
                            // New record per row; unmapped or null fields keep defaults.
                            eSDCreditRecord = new ESDRecordCustomerAccountEnquiryCredit();
                            if (dataExport.exportFieldMap.ContainsKey("keyCustomerAccountID") && dr1[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")] != DBNull.Value)
                            {
                                eSDCreditRecord.keyCustomerAccountID = dr1[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("creditDate") && dr1[dataExport.getDataMappingFieldAlias("creditDate")] != DBNull.Value)
                            {
                                if (dr1[dataExport.getDataMappingFieldAlias("creditDate")] is DateTime)
                                {
                                    // Example: 2020-06-01 00:00:00 gives 1590969600000.
                                    TimeSpan diff = Convert.ToDateTime(dr1[dataExport.getDataMappingFieldAlias("creditDate")]) - origin;
                                    eSDCreditRecord.creditDate = (long)diff.TotalMilliseconds;
                                }
                                else
                                {
                                    eSDCreditRecord.creditDate = Convert.ToInt64(dr1[dataExport.getDataMappingFieldAlias("creditDate")]);
                                }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("referenceNumber") && dr1[dataExport.getDataMappingFieldAlias("referenceNumber")] != DBNull.Value)
                            {
                                eSDCreditRecord.referenceNumber = dr1[dataExport.getDataMappingFieldAlias("referenceNumber")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("customerReference") && dr1[dataExport.getDataMappingFieldAlias("customerReference")] != DBNull.Value)
                            {
                                eSDCreditRecord.customerReference = dr1[dataExport.getDataMappingFieldAlias("customerReference")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("creditID") && dr1[dataExport.getDataMappingFieldAlias("creditID")] != DBNull.Value)
                            {
                                eSDCreditRecord.creditID = dr1[dataExport.getDataMappingFieldAlias("creditID")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("referenceType") && dr1[dataExport.getDataMappingFieldAlias("referenceType")] != DBNull.Value)
                            {
                                eSDCreditRecord.referenceType = dr1[dataExport.getDataMappingFieldAlias("referenceType")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("referenceKeyID") && dr1[dataExport.getDataMappingFieldAlias("referenceKeyID")] != DBNull.Value)
                            {
                                eSDCreditRecord.referenceKeyID = dr1[dataExport.getDataMappingFieldAlias("referenceKeyID")].ToString();
                            }
                            // appliedAmount is read only in the credit branch and is converted to
                            // decimal like the totals.
                            if (dataExport.exportFieldMap.ContainsKey("appliedAmount") && dr1[dataExport.getDataMappingFieldAlias("appliedAmount")] != DBNull.Value)
                            {
                                eSDCreditRecord.appliedAmount = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("appliedAmount")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("customerAccountCode") && dr1[dataExport.getDataMappingFieldAlias("customerAccountCode")] != DBNull.Value)
                            {
                                eSDCreditRecord.customerAccountCode = dr1[dataExport.getDataMappingFieldAlias("customerAccountCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("creditNumber") && dr1[dataExport.getDataMappingFieldAlias("creditNumber")] != DBNull.Value)
                            {
                                eSDCreditRecord.creditNumber = dr1[dataExport.getDataMappingFieldAlias("creditNumber")].ToString();
                            }

                            // keyCreditID is returned as text and can be passed back later as a
                            // keyRecordIDs entry.
                            if (dataExport.exportFieldMap.ContainsKey("keyCreditID") && dr1[dataExport.getDataMappingFieldAlias("keyCreditID")] != DBNull.Value)
                            {
                                eSDCreditRecord.keyCreditID = dr1[dataExport.getDataMappingFieldAlias("keyCreditID")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingAddress1") && dr1[dataExport.getDataMappingFieldAlias("billingAddress1")] != DBNull.Value)
                            {
                                eSDCreditRecord.billingAddress1 = dr1[dataExport.getDataMappingFieldAlias("billingAddress1")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingAddress2") && dr1[dataExport.getDataMappingFieldAlias("billingAddress2")] != DBNull.Value)
                            {
                                eSDCreditRecord.billingAddress2 = dr1[dataExport.getDataMappingFieldAlias("billingAddress2")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingAddress3") && dr1[dataExport.getDataMappingFieldAlias("billingAddress3")] != DBNull.Value)
                            {
                                eSDCreditRecord.billingAddress3 = dr1[dataExport.getDataMappingFieldAlias("billingAddress3")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingCountry") && dr1[dataExport.getDataMappingFieldAlias("billingCountry")] != DBNull.Value)
                            {
                                eSDCreditRecord.billingCountry = dr1[dataExport.getDataMappingFieldAlias("billingCountry")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingStateProvince") && dr1[dataExport.getDataMappingFieldAlias("billingStateProvince")] != DBNull.Value)
                            {
                                eSDCreditRecord.billingStateProvince = dr1[dataExport.getDataMappingFieldAlias("billingStateProvince")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("comment") && dr1[dataExport.getDataMappingFieldAlias("comment")] != DBNull.Value)
                            {
                                eSDCreditRecord.comment = dr1[dataExport.getDataMappingFieldAlias("comment")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("creationDate") && dr1[dataExport.getDataMappingFieldAlias("creationDate")] != DBNull.Value)
                            {
                                if (dr1[dataExport.getDataMappingFieldAlias("creationDate")] is DateTime)
                                {
                                    TimeSpan diff2 = Convert.ToDateTime(dr1[dataExport.getDataMappingFieldAlias("creationDate")]) - origin;
                                    eSDCreditRecord.creationDate = (long)diff2.TotalMilliseconds;
                                }
                                else
                                {
                                    eSDCreditRecord.creationDate = Convert.ToInt64(dr1[dataExport.getDataMappingFieldAlias("creationDate")]);
                                }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("currencyCode") && dr1[dataExport.getDataMappingFieldAlias("currencyCode")] != DBNull.Value)
                            {
                                eSDCreditRecord.currencyCode = dr1[dataExport.getDataMappingFieldAlias("currencyCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryAddress1") && dr1[dataExport.getDataMappingFieldAlias("deliveryAddress1")] != DBNull.Value)
                            {
                                eSDCreditRecord.deliveryAddress1 = dr1[dataExport.getDataMappingFieldAlias("deliveryAddress1")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryAddress2") && dr1[dataExport.getDataMappingFieldAlias("deliveryAddress2")] != DBNull.Value)
                            {
                                eSDCreditRecord.deliveryAddress2 = dr1[dataExport.getDataMappingFieldAlias("deliveryAddress2")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryAddress3") && dr1[dataExport.getDataMappingFieldAlias("deliveryAddress3")] != DBNull.Value)
                            {
                                eSDCreditRecord.deliveryAddress3 = dr1[dataExport.getDataMappingFieldAlias("deliveryAddress3")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryCountry") && dr1[dataExport.getDataMappingFieldAlias("deliveryCountry")] != DBNull.Value)
                            {
                                eSDCreditRecord.deliveryCountry = dr1[dataExport.getDataMappingFieldAlias("deliveryCountry")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryStateProvince") && dr1[dataExport.getDataMappingFieldAlias("deliveryStateProvince")] != DBNull.Value)
                            {
                                eSDCreditRecord.deliveryStateProvince = dr1[dataExport.getDataMappingFieldAlias("deliveryStateProvince")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryContact") && dr1[dataExport.getDataMappingFieldAlias("deliveryContact")] != DBNull.Value)
                            {
                                eSDCreditRecord.deliveryContact = dr1[dataExport.getDataMappingFieldAlias("deliveryContact")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryOrgName") && dr1[dataExport.getDataMappingFieldAlias("deliveryOrgName")] != DBNull.Value)
                            {
                                eSDCreditRecord.deliveryOrgName = dr1[dataExport.getDataMappingFieldAlias("deliveryOrgName")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryCountryCodeISO2") && dr1[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO2")] != DBNull.Value)
                            {
                                eSDCreditRecord.deliveryCountryCodeISO2 = dr1[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO2")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryCountryCodeISO3") && dr1[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO3")] != DBNull.Value)
                            {
                                eSDCreditRecord.deliveryCountryCodeISO3 = dr1[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO3")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryPostcode") && dr1[dataExport.getDataMappingFieldAlias("deliveryPostcode")] != DBNull.Value)
                            {
                                eSDCreditRecord.deliveryPostcode = dr1[dataExport.getDataMappingFieldAlias("deliveryPostcode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryPurchaseOrderCode") && dr1[dataExport.getDataMappingFieldAlias("deliveryPurchaseOrderCode")] != DBNull.Value)
                            {
                                eSDCreditRecord.deliveryPurchaseOrderCode = dr1[dataExport.getDataMappingFieldAlias("deliveryPurchaseOrderCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingContact") && dr1[dataExport.getDataMappingFieldAlias("billingContact")] != DBNull.Value)
                            {
                                eSDCreditRecord.billingContact = dr1[dataExport.getDataMappingFieldAlias("billingContact")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingOrgName") && dr1[dataExport.getDataMappingFieldAlias("billingOrgName")] != DBNull.Value)
                            {
                                eSDCreditRecord.billingOrgName = dr1[dataExport.getDataMappingFieldAlias("billingOrgName")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingCountryCodeISO2") && dr1[dataExport.getDataMappingFieldAlias("billingCountryCodeISO2")] != DBNull.Value)
                            {
                                eSDCreditRecord.billingCountryCodeISO2 = dr1[dataExport.getDataMappingFieldAlias("billingCountryCodeISO2")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingCountryCodeISO3") && dr1[dataExport.getDataMappingFieldAlias("billingCountryCodeISO3")] != DBNull.Value)
                            {
                                eSDCreditRecord.billingCountryCodeISO3 = dr1[dataExport.getDataMappingFieldAlias("billingCountryCodeISO3")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingPostcode") && dr1[dataExport.getDataMappingFieldAlias("billingPostcode")] != DBNull.Value)
                            {
                                eSDCreditRecord.billingPostcode = dr1[dataExport.getDataMappingFieldAlias("billingPostcode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("description") && dr1[dataExport.getDataMappingFieldAlias("description")] != DBNull.Value)
                            {
                                eSDCreditRecord.description = dr1[dataExport.getDataMappingFieldAlias("description")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("language") && dr1[dataExport.getDataMappingFieldAlias("language")] != DBNull.Value)
                            {
                                eSDCreditRecord.language = dr1[dataExport.getDataMappingFieldAlias("language")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("locationCode") && dr1[dataExport.getDataMappingFieldAlias("locationCode")] != DBNull.Value)
                            {
                                eSDCreditRecord.locationCode = dr1[dataExport.getDataMappingFieldAlias("locationCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("keyLocationID") && dr1[dataExport.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value)
                            {
                                eSDCreditRecord.keyLocationID = dr1[dataExport.getDataMappingFieldAlias("keyLocationID")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("locationLabel") && dr1[dataExport.getDataMappingFieldAlias("locationLabel")] != DBNull.Value)
                            {
                                eSDCreditRecord.locationLabel = dr1[dataExport.getDataMappingFieldAlias("locationLabel")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("locationType") && dr1[dataExport.getDataMappingFieldAlias("locationType")] != DBNull.Value)
                            {
                                eSDCreditRecord.locationType = dr1[dataExport.getDataMappingFieldAlias("locationType")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("salesRepCode") && dr1[dataExport.getDataMappingFieldAlias("salesRepCode")] != DBNull.Value)
                            {
                                eSDCreditRecord.salesRepCode = dr1[dataExport.getDataMappingFieldAlias("salesRepCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("salesRepName") && dr1[dataExport.getDataMappingFieldAlias("salesRepName")] != DBNull.Value)
                            {
                                eSDCreditRecord.salesRepName = dr1[dataExport.getDataMappingFieldAlias("salesRepName")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("taxNumber") && dr1[dataExport.getDataMappingFieldAlias("taxNumber")] != DBNull.Value)
                            {
                                eSDCreditRecord.taxNumber = dr1[dataExport.getDataMappingFieldAlias("taxNumber")].ToString();
                            }
                            // Credit totals omit totalPaid and balance; this branch reads neither.
                            if (dataExport.exportFieldMap.ContainsKey("taxRate") && dr1[dataExport.getDataMappingFieldAlias("taxRate")] != DBNull.Value)
                            {
                                eSDCreditRecord.taxRate = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("taxRate")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalDiscountsExTax") && dr1[dataExport.getDataMappingFieldAlias("totalDiscountsExTax")] != DBNull.Value)
                            {
                                eSDCreditRecord.totalDiscountsExTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalDiscountsExTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalDiscountsIncTax") && dr1[dataExport.getDataMappingFieldAlias("totalDiscountsIncTax")] != DBNull.Value)
                            {
                                eSDCreditRecord.totalDiscountsIncTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalDiscountsIncTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalExTax") && dr1[dataExport.getDataMappingFieldAlias("totalExTax")] != DBNull.Value)
                            {
                                eSDCreditRecord.totalExTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalExTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalExtraChargesExTax") && dr1[dataExport.getDataMappingFieldAlias("totalExtraChargesExTax")] != DBNull.Value)
                            {
                                eSDCreditRecord.totalExtraChargesExTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalExtraChargesExTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalExtraChargesIncTax") && dr1[dataExport.getDataMappingFieldAlias("totalExtraChargesIncTax")] != DBNull.Value)
                            {
                                eSDCreditRecord.totalExtraChargesIncTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalExtraChargesIncTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalFreightExTax") && dr1[dataExport.getDataMappingFieldAlias("totalFreightExTax")] != DBNull.Value)
                            {
                                eSDCreditRecord.totalFreightExTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalFreightExTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalFreightIncTax") && dr1[dataExport.getDataMappingFieldAlias("totalFreightIncTax")] != DBNull.Value)
                            {
                                eSDCreditRecord.totalFreightIncTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalFreightIncTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalIncTax") && dr1[dataExport.getDataMappingFieldAlias("totalIncTax")] != DBNull.Value)
                            {
                                eSDCreditRecord.totalIncTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalIncTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalLeviesExTax") && dr1[dataExport.getDataMappingFieldAlias("totalLeviesExTax")] != DBNull.Value)
                            {
                                eSDCreditRecord.totalLeviesExTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalLeviesExTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalLeviesIncTax") && dr1[dataExport.getDataMappingFieldAlias("totalLeviesIncTax")] != DBNull.Value)
                            {
                                eSDCreditRecord.totalLeviesIncTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalLeviesIncTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalQuantity") && dr1[dataExport.getDataMappingFieldAlias("totalQuantity")] != DBNull.Value)
                            {
                                eSDCreditRecord.totalQuantity = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalQuantity")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalTax") && dr1[dataExport.getDataMappingFieldAlias("totalTax")] != DBNull.Value)
                            {
                                eSDCreditRecord.totalTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalTax")]);
                            }
                            // Added in query order.
                            listCreditRecords.Add(eSDCreditRecord);
                        }


                        // dataFields entry from the full export map.
                        dictionaryConfig.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                        // Zero rows still mark success.
                        rowsReceived = true;

                        // Code 1 message with query5, replaced on success by the final block.
                        eSDocumentROOT.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, query5, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception ex)
                    {
                        // Failure message includes the bound query text.
                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, ex.Message + " Query: " + query5, DATA_SOURCE_INTERNAL_NAME);
                        // Read failure status; no records are returned.
                        eSDocumentROOT.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Closed after success or a caught failure.
                    myConnODBC1.Close();
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT)
                {
                    // Payment branch: same filter shape as credits, with keyPaymentID for the ID
                    // list and paymentNumber for the search text; searchType and
                    // outstandingRecords are not read.
                    listPaymentRecords = new List<ESDRecordCustomerAccountEnquiryPayment>();
                    string whereClause6 = "";
                    List<object> whereParameters6 = new List<object>();
                    //Record IDs
                    if (!string.IsNullOrWhiteSpace(keyRecordIDs) && dataExport.exportFieldMap.ContainsKey("keyPaymentID"))
                    {
                        List<string> listRecordIDs6 = new List<string>();
                        // Example: "P1,P2," gives two IDs.
                        string[] array6 = keyRecordIDs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        // Numeric check for keyPaymentID.
                        bool isIDInteger = isDataMappingFieldANumber(dataExport.exportFieldMap, "keyPaymentID", true);

                        foreach (string id6 in array6)
                        {
                            long valLong6 = 0;
                            // With a numeric mapping "77" binds 77L.
                            if (isIDInteger == true && long.TryParse(id6, out valLong6) == true)
                            {
                                whereParameters6.Add(valLong6);
                            }
                            else
                            {
                                // Example: "P%2F1" is decoded and bound as "P/1".
                                whereParameters6.Add(HttpUtility.UrlDecode(id6));
                            }

                            listRecordIDs6.Add("?");
                        }

                        if (listRecordIDs6.Count > 0)
                        {
                            // Restricts results to the listed payments.
                            whereClause6 += " AND " + dataExport.getDataMappingSourceField("keyPaymentID") + " IN(" + string.Join(",", listRecordIDs6) + ") ";
                        }
                    }
                    // Independent of the ID filter, so both can narrow the same query.
                    if (!string.IsNullOrWhiteSpace(searchString) && dataExport.exportFieldMap.ContainsKey("paymentNumber"))
                    {
                        // Example: "88" becomes "%88%", matching payment numbers containing 88.
                        whereClause6 += " AND " + dataExport.getDataMappingSourceField("paymentNumber") + " LIKE ? ";
                        whereParameters6.Add("%" + searchString + "%");
                    }

                    //Record Date
                    string whereClauseDateStringMatching6 = "";
                    string whereClauseNetSuite6 = "";
                    // A mapped paymentDate enables date filtering and ordering.
                    if (dataExport.exportFieldMap.ContainsKey("paymentDate"))
                    {
                        // Date fragments precede whereClause6 in both placeholder texts.
                        whereClauseNetSuite6 = setAccountingRecordDateClause(beginDate, endDate, dataExport.getDataMappingSourceField("paymentDate")) + " ";
                        whereClauseDateStringMatching6 = setRecordDateStringClause(beginDate, endDate, dataExport.getDataMappingSourceField("paymentDate")) + " ";
                    }


                    string limitClause6 = "";
                    if (numberOfRecords > 0)
                    {
                        int startNum6 = 0;
                        if (pageNumber > 1)
                        {
                            // pageNumber 6 with 15 per page gives offset 75, so " LIMIT 75, 15".
                            startNum6 = (pageNumber - 1) * numberOfRecords;
                        }
                        limitClause6 = " LIMIT " + startNum6.ToString() + ", " + numberOfRecords.ToString();
                    }

                    string orderClause6 = "";
                    if (dataExport.exportFieldMap.ContainsKey("paymentDate"))
                    {
                        // Newest payments first.
                        orderClause6 = " ORDER BY " + dataExport.getDataMappingSourceField("paymentDate") + " DESC ";
                    }

                    List<object> queryParameters6 = new List<object>();
                    // Binds the key and whereParameters6 in marker order after the text
                    // replacements.
                    string query6 = bindCustomerAccountEnquiryQuery(dataExport.builtDataQuery.Replace("{recordType}", recordType)
                                .Replace("{pageNumber}", pageNumber.ToString())
                                .Replace("{numberOfRecords}", numberOfRecords.ToString())
                                .Replace("{orderByClause}", orderClause6)
                                .Replace("{limitClause}", limitClause6),
                                keyCustomerAccountValue, whereClauseNetSuite6 + whereClause6, whereClauseDateStringMatching6 + whereClause6, whereParameters6, queryParameters6);

                    // A data source of another type throws here and ends in the outer catch.
                    AdaptorDataSourceODBC connectODBC1 = ((AdaptorDataSourceODBC)dataExport.adaptorDataSource);


                    OdbcConnection myConnODBC1 = new OdbcConnection(getODBCConnectionString(connectODBC1.dataSourceName, connectODBC1.dataSourceUserName, connectODBC1.dataSourceUserPassword));
                    OdbcCommand myCommand1 = new OdbcCommand(query6, myConnODBC1);
                    foreach (object queryParameter in queryParameters6)
                    {
                        myCommand1.Parameters.AddWithValue("?", queryParameter);
                    }

                    // Opened outside the inner try.
                    myConnODBC1.Open();
                    try
                    {

                        // Executes the bound payment query.
                        OdbcDataReader dr1 = myCommand1.ExecuteReader();
                        while (dr1.Read())
                        {
                            // New record per row.
                            eSDPaymentRecord = new ESDRecordCustomerAccountEnquiryPayment();
                            if (dataExport.exportFieldMap.ContainsKey("keyCustomerAccountID") && dr1[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")] != DBNull.Value)
                            {
                                eSDPaymentRecord.keyCustomerAccountID = dr1[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("paymentDate") && dr1[dataExport.getDataMappingFieldAlias("paymentDate")] != DBNull.Value)
                            {
                                if (dr1[dataExport.getDataMappingFieldAlias("paymentDate")] is DateTime)
                                {
                                    // Example: 1970-01-01 00:01:00 gives 60000.
                                    TimeSpan diff = Convert.ToDateTime(dr1[dataExport.getDataMappingFieldAlias("paymentDate")]) - origin;
                                    eSDPaymentRecord.paymentDate = (long)diff.TotalMilliseconds;
                                }
                                else
                                {
                                    // Numeric dates are stored unchanged.
                                    eSDPaymentRecord.paymentDate = Convert.ToInt64(dr1[dataExport.getDataMappingFieldAlias("paymentDate")]);
                                }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("referenceNumber") && dr1[dataExport.getDataMappingFieldAlias("referenceNumber")] != DBNull.Value)
                            {
                                eSDPaymentRecord.referenceNumber = dr1[dataExport.getDataMappingFieldAlias("referenceNumber")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("customerReference") && dr1[dataExport.getDataMappingFieldAlias("customerReference")] != DBNull.Value)
                            {
                                eSDPaymentRecord.customerReference = dr1[dataExport.getDataMappingFieldAlias("customerReference")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("paymentID") && dr1[dataExport.getDataMappingFieldAlias("paymentID")] != DBNull.Value)
                            {
                                eSDPaymentRecord.paymentID = dr1[dataExport.getDataMappingFieldAlias("paymentID")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("referenceType") && dr1[dataExport.getDataMappingFieldAlias("referenceType")] != DBNull.Value)
                            {
                                eSDPaymentRecord.referenceType = dr1[dataExport.getDataMappingFieldAlias("referenceType")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("referenceKeyID") && dr1[dataExport.getDataMappingFieldAlias("referenceKeyID")] != DBNull.Value)
                            {
                                eSDPaymentRecord.referenceKeyID = dr1[dataExport.getDataMappingFieldAlias("referenceKeyID")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("keyPaymentID") && dr1[dataExport.getDataMappingFieldAlias("keyPaymentID")] != DBNull.Value)
                            {
                                eSDPaymentRecord.keyPaymentID = dr1[dataExport.getDataMappingFieldAlias("keyPaymentID")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("customerAccountCode") && dr1[dataExport.getDataMappingFieldAlias("customerAccountCode")] != DBNull.Value)
                            {
                                eSDPaymentRecord.customerAccountCode = dr1[dataExport.getDataMappingFieldAlias("customerAccountCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("comment") && dr1[dataExport.getDataMappingFieldAlias("comment")] != DBNull.Value)
                            {
                                eSDPaymentRecord.comment = dr1[dataExport.getDataMappingFieldAlias("comment")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("creationDate") && dr1[dataExport.getDataMappingFieldAlias("creationDate")] != DBNull.Value)
                            {
                                if (dr1[dataExport.getDataMappingFieldAlias("creationDate")] is DateTime)
                                {
                                    TimeSpan diff2 = Convert.ToDateTime(dr1[dataExport.getDataMappingFieldAlias("creationDate")]) - origin;
                                    eSDPaymentRecord.creationDate = (long)diff2.TotalMilliseconds;
                                }
                                else
                                {
                                    eSDPaymentRecord.creationDate = Convert.ToInt64(dr1[dataExport.getDataMappingFieldAlias("creationDate")]);
                                }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("currencyCode") && dr1[dataExport.getDataMappingFieldAlias("currencyCode")] != DBNull.Value)
                            {
                                eSDPaymentRecord.currencyCode = dr1[dataExport.getDataMappingFieldAlias("currencyCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("description") && dr1[dataExport.getDataMappingFieldAlias("description")] != DBNull.Value)
                            {
                                eSDPaymentRecord.description = dr1[dataExport.getDataMappingFieldAlias("description")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("language") && dr1[dataExport.getDataMappingFieldAlias("language")] != DBNull.Value)
                            {
                                eSDPaymentRecord.language = dr1[dataExport.getDataMappingFieldAlias("language")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("paymentNumber") && dr1[dataExport.getDataMappingFieldAlias("paymentNumber")] != DBNull.Value)
                            {
                                eSDPaymentRecord.paymentNumber = dr1[dataExport.getDataMappingFieldAlias("paymentNumber")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("referenceKeyID") && dr1[dataExport.getDataMappingFieldAlias("referenceKeyID")] != DBNull.Value)
                            {
                                eSDPaymentRecord.referenceKeyID = dr1[dataExport.getDataMappingFieldAlias("referenceKeyID")].ToString();
                            }
                            // totalAmount is the only amount read for a payment, converted with
                            // Convert.ToDecimal.
                            if (dataExport.exportFieldMap.ContainsKey("totalAmount") && dr1[dataExport.getDataMappingFieldAlias("totalAmount")] != DBNull.Value)
                            {
                                eSDPaymentRecord.totalAmount = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalAmount")]);
                            }
                            // Added in query order.
                            listPaymentRecords.Add(eSDPaymentRecord);
                        }


                        // dataFields entry from the full export map.
                        dictionaryConfig.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                        // Zero rows still mark success.
                        rowsReceived = true;

                        // Code 1 message with query6, replaced on success.
                        eSDocumentROOT.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, query6, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception ex)
                    {
                        // Failure message includes the bound query text.
                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, ex.Message + " Query: " + query6, DATA_SOURCE_INTERNAL_NAME);
                        // Read failure status; no records are returned.
                        eSDocumentROOT.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Closed after success or a caught failure.
                    myConnODBC1.Close();
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_QUOTE)
                {
                    // Quote branch: an ID filter, searchType searches against quoteID or
                    // sales-order references, a quoteNumber fallback search when searchType is
                    // blank, and the outstanding filter.
                    listQuoteRecords = new List<ESDRecordCustomerAccountEnquiryQuote>();
                    string whereClause7 = "";
                    List<object> whereParameters7 = new List<object>();
                    //Record IDs
                    if (!string.IsNullOrWhiteSpace(keyRecordIDs) && dataExport.exportFieldMap.ContainsKey("keyQuoteID"))
                    {
                        List<string> listRecordIDs7 = new List<string>();
                        // Example: "Q1,Q2" gives two IDs.
                        string[] array7 = keyRecordIDs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        // Numeric check for keyQuoteID.
                        bool isIDInteger = isDataMappingFieldANumber(dataExport.exportFieldMap, "keyQuoteID", true);

                        foreach (string id7 in array7)
                        {
                            long valLong7 = 0;
                            // With a numeric mapping "9" binds 9L.
                            if (isIDInteger == true && long.TryParse(id7, out valLong7) == true)
                            {
                                whereParameters7.Add(valLong7);
                            }
                            else
                            {
                                // Otherwise the URL-decoded text is bound.
                                whereParameters7.Add(HttpUtility.UrlDecode(id7));
                            }

                            listRecordIDs7.Add("?");
                        }

                        if (listRecordIDs7.Count > 0)
                        {
                            // Restricts results to the listed quotes.
                            whereClause7 += " AND " + dataExport.getDataMappingSourceField("keyQuoteID") + " IN(" + string.Join(",", listRecordIDs7) + ") ";
                        }
                    }

                    // A non-blank searchType replaces the quoteNumber search; unrecognised values
                    // add no search filter.
                    if (!string.IsNullOrWhiteSpace(searchType))
                    {
                        if (searchType.ToLower() == "referencerecordid" && dataExport.exportFieldMap.ContainsKey("quoteID"))//IN QUOTES
                        {
                            // Matches the search text against the mapped quoteID column.
                            whereClause7 += " AND " + dataExport.getDataMappingSourceField("quoteID") + " LIKE ? ";
                            // Blank search text becomes "%%", matching any non-null quoteID.
                            whereParameters7.Add("%" + (!string.IsNullOrWhiteSpace(searchString) ? searchString : "") + "%");
                        }
                        else if (searchType.ToLower() == "orderid" && dataExport.exportFieldMap.ContainsKey("referenceNumber") && dataExport.exportFieldMap.ContainsKey("referenceType")) //IN SALES
                        {
                            // Finds quotes that refer to a sales order, with referenceType fixed
                            // to the order-sale constant in the SQL text.
                            whereClause7 += " AND " + dataExport.getDataMappingSourceField("referenceNumber") + " LIKE ? AND " + dataExport.getDataMappingSourceField("referenceType") + " = '" + ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE + "' ";
                            whereParameters7.Add("%" + (!string.IsNullOrWhiteSpace(searchString) ? searchString : "") + "%");
                        }
                    }
                    else if (!string.IsNullOrWhiteSpace(searchString) && dataExport.exportFieldMap.ContainsKey("quoteNumber"))
                    {
                        // Fallback search: "Q12" becomes "%Q12%" against quoteNumber.
                        whereClause7 += " AND " + dataExport.getDataMappingSourceField("quoteNumber") + " LIKE ? ";
                        whereParameters7.Add("%" + searchString + "%");
                    }

                    //Outstanding 
                    if (!string.IsNullOrWhiteSpace(outstandingRecords) && outstandingRecords.ToUpper() == "TRUE" && !string.IsNullOrWhiteSpace(outstandingRecords) && dataExport.exportFieldMap.ContainsKey("balance"))
                    {
                        // Outstanding quotes are those with balance above zero, only when
                        // requested and balance is mapped.
                        whereClause7 += " AND " + dataExport.getDataMappingSourceField("balance") + " > 0 ";
                    }

                    //Record Date
                    string whereClauseDateStringMatching7 = "";
                    string whereClauseNetSuite7 = "";
                    // A mapped quoteDate enables date filtering and ordering.
                    if (dataExport.exportFieldMap.ContainsKey("quoteDate"))
                    {
                        // Date fragments precede whereClause7 in both placeholder texts.
                        whereClauseNetSuite7 = setAccountingRecordDateClause(beginDate, endDate, dataExport.getDataMappingSourceField("quoteDate")) + " ";
                        whereClauseDateStringMatching7 = setRecordDateStringClause(beginDate, endDate, dataExport.getDataMappingSourceField("quoteDate")) + " ";
                    }


                    string limitClause7 = "";
                    // No paging when numberOfRecords is zero or negative.
                    if (numberOfRecords > 0)
                    {
                        int startNum7 = 0;
                        if (pageNumber > 1)
                        {
                            // pageNumber 10 with 30 per page gives offset 270, so " LIMIT 270,
                            // 30".
                            startNum7 = (pageNumber - 1) * numberOfRecords;
                        }
                        limitClause7 = " LIMIT " + startNum7.ToString() + ", " + numberOfRecords.ToString();
                    }

                    string orderClause7 = "";
                    if (dataExport.exportFieldMap.ContainsKey("quoteDate"))
                    {
                        // Newest quotes first.
                        orderClause7 = " ORDER BY " + dataExport.getDataMappingSourceField("quoteDate") + " DESC ";
                    }

                    List<object> queryParameters7 = new List<object>();
                    // Binds the key and whereParameters7 in marker order after the text
                    // replacements.
                    string query7 = bindCustomerAccountEnquiryQuery(dataExport.builtDataQuery.Replace("{recordType}", recordType)
                                .Replace("{pageNumber}", pageNumber.ToString())
                                .Replace("{numberOfRecords}", numberOfRecords.ToString())
                                .Replace("{orderByClause}", orderClause7)
                                .Replace("{limitClause}", limitClause7),
                                keyCustomerAccountValue, whereClauseNetSuite7 + whereClause7, whereClauseDateStringMatching7 + whereClause7, whereParameters7, queryParameters7);

                    // A data source of another type throws here and ends in the outer catch.
                    AdaptorDataSourceODBC connectODBC1 = ((AdaptorDataSourceODBC)dataExport.adaptorDataSource);


                    OdbcConnection myConnODBC1 = new OdbcConnection(getODBCConnectionString(connectODBC1.dataSourceName, connectODBC1.dataSourceUserName, connectODBC1.dataSourceUserPassword));
                    OdbcCommand myCommand1 = new OdbcCommand(query7, myConnODBC1);
                    foreach (object queryParameter in queryParameters7)
                    {
                        myCommand1.Parameters.AddWithValue("?", queryParameter);
                    }

                    // Opened outside the inner try.
                    myConnODBC1.Open();
                    try
                    {

                        // Executes the bound quote query.
                        OdbcDataReader dr1 = myCommand1.ExecuteReader();
                        while (dr1.Read())
                        {
                            // New record per row.
                            eSDQuoteRecord = new ESDRecordCustomerAccountEnquiryQuote();
                            if (dataExport.exportFieldMap.ContainsKey("keyCustomerAccountID") && dr1[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")] != DBNull.Value)
                            {
                                eSDQuoteRecord.keyCustomerAccountID = dr1[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("referenceNumber") && dr1[dataExport.getDataMappingFieldAlias("referenceNumber")] != DBNull.Value)
                            {
                                eSDQuoteRecord.referenceNumber = dr1[dataExport.getDataMappingFieldAlias("referenceNumber")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("customerReference") && dr1[dataExport.getDataMappingFieldAlias("customerReference")] != DBNull.Value)
                            {
                                eSDQuoteRecord.customerReference = dr1[dataExport.getDataMappingFieldAlias("customerReference")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("quoteID") && dr1[dataExport.getDataMappingFieldAlias("quoteID")] != DBNull.Value)
                            {
                                eSDQuoteRecord.quoteID = dr1[dataExport.getDataMappingFieldAlias("quoteID")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("referenceType") && dr1[dataExport.getDataMappingFieldAlias("referenceType")] != DBNull.Value)
                            {
                                eSDQuoteRecord.referenceType = dr1[dataExport.getDataMappingFieldAlias("referenceType")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("keyQuoteID") && dr1[dataExport.getDataMappingFieldAlias("keyQuoteID")] != DBNull.Value)
                            {
                                eSDQuoteRecord.keyQuoteID = dr1[dataExport.getDataMappingFieldAlias("keyQuoteID")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("referenceKeyID") && dr1[dataExport.getDataMappingFieldAlias("referenceKeyID")] != DBNull.Value)
                            {
                                eSDQuoteRecord.referenceKeyID = dr1[dataExport.getDataMappingFieldAlias("referenceKeyID")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("customerAccountCode") && dr1[dataExport.getDataMappingFieldAlias("customerAccountCode")] != DBNull.Value)
                            {
                                eSDQuoteRecord.customerAccountCode = dr1[dataExport.getDataMappingFieldAlias("customerAccountCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("quoteDate") && dr1[dataExport.getDataMappingFieldAlias("quoteDate")] != DBNull.Value)
                            {
                                if (dr1[dataExport.getDataMappingFieldAlias("quoteDate")] is DateTime)
                                {
                                    // Example: 2023-01-01 00:00:00 gives 1672531200000.
                                    TimeSpan diff = Convert.ToDateTime(dr1[dataExport.getDataMappingFieldAlias("quoteDate")]) - origin;
                                    eSDQuoteRecord.quoteDate = (long)diff.TotalMilliseconds;
                                }
                                else
                                {
                                    // Numeric dates are stored unchanged.
                                    eSDQuoteRecord.quoteDate = Convert.ToInt64(dr1[dataExport.getDataMappingFieldAlias("quoteDate")]);
                                }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("quoteNumber") && dr1[dataExport.getDataMappingFieldAlias("quoteNumber")] != DBNull.Value)
                            {
                                eSDQuoteRecord.quoteNumber = dr1[dataExport.getDataMappingFieldAlias("quoteNumber")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingAddress1") && dr1[dataExport.getDataMappingFieldAlias("billingAddress1")] != DBNull.Value)
                            {
                                eSDQuoteRecord.billingAddress1 = dr1[dataExport.getDataMappingFieldAlias("billingAddress1")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingAddress2") && dr1[dataExport.getDataMappingFieldAlias("billingAddress2")] != DBNull.Value)
                            {
                                eSDQuoteRecord.billingAddress2 = dr1[dataExport.getDataMappingFieldAlias("billingAddress2")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingAddress3") && dr1[dataExport.getDataMappingFieldAlias("billingAddress3")] != DBNull.Value)
                            {
                                eSDQuoteRecord.billingAddress3 = dr1[dataExport.getDataMappingFieldAlias("billingAddress3")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingCountry") && dr1[dataExport.getDataMappingFieldAlias("billingCountry")] != DBNull.Value)
                            {
                                eSDQuoteRecord.billingCountry = dr1[dataExport.getDataMappingFieldAlias("billingCountry")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingStateProvince") && dr1[dataExport.getDataMappingFieldAlias("billingStateProvince")] != DBNull.Value)
                            {
                                eSDQuoteRecord.billingStateProvince = dr1[dataExport.getDataMappingFieldAlias("billingStateProvince")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("comment") && dr1[dataExport.getDataMappingFieldAlias("comment")] != DBNull.Value)
                            {
                                eSDQuoteRecord.comment = dr1[dataExport.getDataMappingFieldAlias("comment")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("creationDate") && dr1[dataExport.getDataMappingFieldAlias("creationDate")] != DBNull.Value)
                            {
                                if (dr1[dataExport.getDataMappingFieldAlias("creationDate")] is DateTime)
                                {
                                    TimeSpan diff2 = Convert.ToDateTime(dr1[dataExport.getDataMappingFieldAlias("creationDate")]) - origin;
                                    eSDQuoteRecord.creationDate = (long)diff2.TotalMilliseconds;
                                }
                                else
                                {
                                    eSDQuoteRecord.creationDate = Convert.ToInt64(dr1[dataExport.getDataMappingFieldAlias("creationDate")]);
                                }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("currencyCode") && dr1[dataExport.getDataMappingFieldAlias("currencyCode")] != DBNull.Value)
                            {
                                eSDQuoteRecord.currencyCode = dr1[dataExport.getDataMappingFieldAlias("currencyCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryAddress1") && dr1[dataExport.getDataMappingFieldAlias("deliveryAddress1")] != DBNull.Value)
                            {
                                eSDQuoteRecord.deliveryAddress1 = dr1[dataExport.getDataMappingFieldAlias("deliveryAddress1")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryAddress2") && dr1[dataExport.getDataMappingFieldAlias("deliveryAddress2")] != DBNull.Value)
                            {
                                eSDQuoteRecord.deliveryAddress2 = dr1[dataExport.getDataMappingFieldAlias("deliveryAddress2")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryAddress3") && dr1[dataExport.getDataMappingFieldAlias("deliveryAddress3")] != DBNull.Value)
                            {
                                eSDQuoteRecord.deliveryAddress3 = dr1[dataExport.getDataMappingFieldAlias("deliveryAddress3")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryCountry") && dr1[dataExport.getDataMappingFieldAlias("deliveryCountry")] != DBNull.Value)
                            {
                                eSDQuoteRecord.deliveryCountry = dr1[dataExport.getDataMappingFieldAlias("deliveryCountry")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryStateProvince") && dr1[dataExport.getDataMappingFieldAlias("deliveryStateProvince")] != DBNull.Value)
                            {
                                eSDQuoteRecord.deliveryStateProvince = dr1[dataExport.getDataMappingFieldAlias("deliveryStateProvince")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryContact") && dr1[dataExport.getDataMappingFieldAlias("deliveryContact")] != DBNull.Value)
                            {
                                eSDQuoteRecord.deliveryContact = dr1[dataExport.getDataMappingFieldAlias("deliveryContact")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryOrgName") && dr1[dataExport.getDataMappingFieldAlias("deliveryOrgName")] != DBNull.Value)
                            {
                                eSDQuoteRecord.deliveryOrgName = dr1[dataExport.getDataMappingFieldAlias("deliveryOrgName")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryCountryCodeISO2") && dr1[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO2")] != DBNull.Value)
                            {
                                eSDQuoteRecord.deliveryCountryCodeISO2 = dr1[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO2")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryCountryCodeISO3") && dr1[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO3")] != DBNull.Value)
                            {
                                eSDQuoteRecord.deliveryCountryCodeISO3 = dr1[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO3")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryPostcode") && dr1[dataExport.getDataMappingFieldAlias("deliveryPostcode")] != DBNull.Value)
                            {
                                eSDQuoteRecord.deliveryPostcode = dr1[dataExport.getDataMappingFieldAlias("deliveryPostcode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("deliveryPurchaseOrderCode") && dr1[dataExport.getDataMappingFieldAlias("deliveryPurchaseOrderCode")] != DBNull.Value)
                            {
                                eSDQuoteRecord.deliveryPurchaseOrderCode = dr1[dataExport.getDataMappingFieldAlias("deliveryPurchaseOrderCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingContact") && dr1[dataExport.getDataMappingFieldAlias("billingContact")] != DBNull.Value)
                            {
                                eSDQuoteRecord.billingContact = dr1[dataExport.getDataMappingFieldAlias("billingContact")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingOrgName") && dr1[dataExport.getDataMappingFieldAlias("billingOrgName")] != DBNull.Value)
                            {
                                eSDQuoteRecord.billingOrgName = dr1[dataExport.getDataMappingFieldAlias("billingOrgName")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingCountryCodeISO2") && dr1[dataExport.getDataMappingFieldAlias("billingCountryCodeISO2")] != DBNull.Value)
                            {
                                eSDQuoteRecord.billingCountryCodeISO2 = dr1[dataExport.getDataMappingFieldAlias("billingCountryCodeISO2")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingCountryCodeISO3") && dr1[dataExport.getDataMappingFieldAlias("billingCountryCodeISO3")] != DBNull.Value)
                            {
                                eSDQuoteRecord.billingCountryCodeISO3 = dr1[dataExport.getDataMappingFieldAlias("billingCountryCodeISO3")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("billingPostcode") && dr1[dataExport.getDataMappingFieldAlias("billingPostcode")] != DBNull.Value)
                            {
                                eSDQuoteRecord.billingPostcode = dr1[dataExport.getDataMappingFieldAlias("billingPostcode")].ToString();
                            }
                            // Quotes read expectedDeliveryDate but not deliveredDate.
                            if (dataExport.exportFieldMap.ContainsKey("expectedDeliveryDate") && dr1[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")] != DBNull.Value)
                            {
                                if (dr1[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")] is DateTime)
                                {
                                    TimeSpan diff2 = Convert.ToDateTime(dr1[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")]) - origin;
                                    eSDQuoteRecord.expectedDeliveryDate = (long)diff2.TotalMilliseconds;
                                }
                                else
                                {
                                    eSDQuoteRecord.expectedDeliveryDate = Convert.ToInt64(dr1[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")]);
                                }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierCode") && dr1[dataExport.getDataMappingFieldAlias("freightCarrierCode")] != DBNull.Value)
                            {
                                eSDQuoteRecord.freightCarrierCode = dr1[dataExport.getDataMappingFieldAlias("freightCarrierCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierName") && dr1[dataExport.getDataMappingFieldAlias("freightCarrierName")] != DBNull.Value)
                            {
                                eSDQuoteRecord.freightCarrierName = dr1[dataExport.getDataMappingFieldAlias("freightCarrierName")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("freightSystemRefCode") && dr1[dataExport.getDataMappingFieldAlias("freightSystemRefCode")] != DBNull.Value)
                            {
                                eSDQuoteRecord.freightSystemRefCode = dr1[dataExport.getDataMappingFieldAlias("freightSystemRefCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierConsignCode") && dr1[dataExport.getDataMappingFieldAlias("freightCarrierConsignCode")] != DBNull.Value)
                            {
                                eSDQuoteRecord.freightCarrierConsignCode = dr1[dataExport.getDataMappingFieldAlias("freightCarrierConsignCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierTrackingCode") && dr1[dataExport.getDataMappingFieldAlias("freightCarrierTrackingCode")] != DBNull.Value)
                            {
                                eSDQuoteRecord.freightCarrierTrackingCode = dr1[dataExport.getDataMappingFieldAlias("freightCarrierTrackingCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierServiceCode") && dr1[dataExport.getDataMappingFieldAlias("freightCarrierServiceCode")] != DBNull.Value)
                            {
                                eSDQuoteRecord.freightCarrierServiceCode = dr1[dataExport.getDataMappingFieldAlias("freightCarrierServiceCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierAccountCode") && dr1[dataExport.getDataMappingFieldAlias("freightCarrierAccountCode")] != DBNull.Value)
                            {
                                eSDQuoteRecord.freightCarrierAccountCode = dr1[dataExport.getDataMappingFieldAlias("freightCarrierAccountCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("description") && dr1[dataExport.getDataMappingFieldAlias("description")] != DBNull.Value)
                            {
                                eSDQuoteRecord.description = dr1[dataExport.getDataMappingFieldAlias("description")].ToString();
                            }
                            // expiryDate is read only in the quote branch, with the same
                            // conversion; 2024-01-01 00:00:00 gives 1704067200000.
                            if (dataExport.exportFieldMap.ContainsKey("expiryDate") && dr1[dataExport.getDataMappingFieldAlias("expiryDate")] != DBNull.Value)
                            {
                                if (dr1[dataExport.getDataMappingFieldAlias("expiryDate")] is DateTime)
                                {
                                    TimeSpan diff = Convert.ToDateTime(dr1[dataExport.getDataMappingFieldAlias("expiryDate")]) - origin;
                                    eSDQuoteRecord.expiryDate = (long)diff.TotalMilliseconds;
                                }
                                else
                                {
                                    eSDQuoteRecord.expiryDate = Convert.ToInt64(dr1[dataExport.getDataMappingFieldAlias("expiryDate")]);
                                }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("language") && dr1[dataExport.getDataMappingFieldAlias("language")] != DBNull.Value)
                            {
                                eSDQuoteRecord.language = dr1[dataExport.getDataMappingFieldAlias("language")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("locationCode") && dr1[dataExport.getDataMappingFieldAlias("locationCode")] != DBNull.Value)
                            {
                                eSDQuoteRecord.locationCode = dr1[dataExport.getDataMappingFieldAlias("locationCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("keyLocationID") && dr1[dataExport.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value)
                            {
                                eSDQuoteRecord.keyLocationID = dr1[dataExport.getDataMappingFieldAlias("keyLocationID")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("locationLabel") && dr1[dataExport.getDataMappingFieldAlias("locationLabel")] != DBNull.Value)
                            {
                                eSDQuoteRecord.locationLabel = dr1[dataExport.getDataMappingFieldAlias("locationLabel")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("locationType") && dr1[dataExport.getDataMappingFieldAlias("locationType")] != DBNull.Value)
                            {
                                eSDQuoteRecord.locationType = dr1[dataExport.getDataMappingFieldAlias("locationType")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("salesRepCode") && dr1[dataExport.getDataMappingFieldAlias("salesRepCode")] != DBNull.Value)
                            {
                                eSDQuoteRecord.salesRepCode = dr1[dataExport.getDataMappingFieldAlias("salesRepCode")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("salesRepName") && dr1[dataExport.getDataMappingFieldAlias("salesRepName")] != DBNull.Value)
                            {
                                eSDQuoteRecord.salesRepName = dr1[dataExport.getDataMappingFieldAlias("salesRepName")].ToString();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("taxNumber") && dr1[dataExport.getDataMappingFieldAlias("taxNumber")] != DBNull.Value)
                            {
                                eSDQuoteRecord.taxNumber = dr1[dataExport.getDataMappingFieldAlias("taxNumber")].ToString();
                            }

                            // taxLabel is read only in the quote branch, as text.
                            if (dataExport.exportFieldMap.ContainsKey("taxLabel") && dr1[dataExport.getDataMappingFieldAlias("taxLabel")] != DBNull.Value)
                            {
                                eSDQuoteRecord.taxLabel = dr1[dataExport.getDataMappingFieldAlias("taxLabel")].ToString();
                            }

                            // Rates and totals throw on non-numeric text, which discards the page.
                            if (dataExport.exportFieldMap.ContainsKey("taxRate") && dr1[dataExport.getDataMappingFieldAlias("taxRate")] != DBNull.Value)
                            {
                                eSDQuoteRecord.taxRate = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("taxRate")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalDiscountsExTax") && dr1[dataExport.getDataMappingFieldAlias("totalDiscountsExTax")] != DBNull.Value)
                            {
                                eSDQuoteRecord.totalDiscountsExTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalDiscountsExTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalDiscountsIncTax") && dr1[dataExport.getDataMappingFieldAlias("totalDiscountsIncTax")] != DBNull.Value)
                            {
                                eSDQuoteRecord.totalDiscountsIncTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalDiscountsIncTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalExTax") && dr1[dataExport.getDataMappingFieldAlias("totalExTax")] != DBNull.Value)
                            {
                                eSDQuoteRecord.totalExTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalExTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalExtraChargesExTax") && dr1[dataExport.getDataMappingFieldAlias("totalExtraChargesExTax")] != DBNull.Value)
                            {
                                eSDQuoteRecord.totalExtraChargesExTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalExtraChargesExTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalExtraChargesIncTax") && dr1[dataExport.getDataMappingFieldAlias("totalExtraChargesIncTax")] != DBNull.Value)
                            {
                                eSDQuoteRecord.totalExtraChargesIncTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalExtraChargesIncTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalFreightExTax") && dr1[dataExport.getDataMappingFieldAlias("totalFreightExTax")] != DBNull.Value)
                            {
                                eSDQuoteRecord.totalFreightExTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalFreightExTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalFreightIncTax") && dr1[dataExport.getDataMappingFieldAlias("totalFreightIncTax")] != DBNull.Value)
                            {
                                eSDQuoteRecord.totalFreightIncTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalFreightIncTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalIncTax") && dr1[dataExport.getDataMappingFieldAlias("totalIncTax")] != DBNull.Value)
                            {
                                eSDQuoteRecord.totalIncTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalIncTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalLeviesExTax") && dr1[dataExport.getDataMappingFieldAlias("totalLeviesExTax")] != DBNull.Value)
                            {
                                eSDQuoteRecord.totalLeviesExTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalLeviesExTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalLeviesIncTax") && dr1[dataExport.getDataMappingFieldAlias("totalLeviesIncTax")] != DBNull.Value)
                            {
                                eSDQuoteRecord.totalLeviesIncTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalLeviesIncTax")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalPaid") && dr1[dataExport.getDataMappingFieldAlias("totalPaid")] != DBNull.Value)
                            {
                                eSDQuoteRecord.totalPaid = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalPaid")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalQuantity") && dr1[dataExport.getDataMappingFieldAlias("totalQuantity")] != DBNull.Value)
                            {
                                eSDQuoteRecord.totalQuantity = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalQuantity")]);
                            }
                            if (dataExport.exportFieldMap.ContainsKey("totalTax") && dr1[dataExport.getDataMappingFieldAlias("totalTax")] != DBNull.Value)
                            {
                                eSDQuoteRecord.totalTax = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("totalTax")]);
                            }
                            // balance is the column the outstanding filter tests.
                            if (dataExport.exportFieldMap.ContainsKey("balance") && dr1[dataExport.getDataMappingFieldAlias("balance")] != DBNull.Value)
                            {
                                eSDQuoteRecord.balance = Convert.ToDecimal(dr1[dataExport.getDataMappingFieldAlias("balance")]);
                            }
                            // Added in query order.
                            listQuoteRecords.Add(eSDQuoteRecord);
                        }


                        // dataFields entry from the full export map.
                        dictionaryConfig.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                        // Zero rows still mark success.
                        rowsReceived = true;

                        // Code 1 message with query7, replaced on success.
                        eSDocumentROOT.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, query7, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception ex)
                    {
                        // As in the invoice branch, only ex.Message is passed, without the query
                        // text.
                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                        // Read failure status; no records are returned.
                        eSDocumentROOT.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Closed after success or a caught failure.
                    myConnODBC1.Close();
                }
            }
            catch (Exception ex)
            {
                // Reached for failures outside the row-reading try: mapping lookups, building or
                // binding the query, the data source cast, creating the connection or opening it.
                // None of those steps sets rowsReceived, so such a failure returns without
                // records. The message gets code 2 with the exception text.
                eSDocumentROOT.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 2, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                // Reported as incorrect connector configuration, distinct from the processing
                // error used when the query itself fails.
                eSDocumentROOT.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Only a branch whose reader loop completed gets here; its records are copied and
            // success is set.
            if (rowsReceived)
            {
                // Both the type and a non-null list are checked; only the list of the branch that
                // ran is non-null.
                if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE && listRecords != null)
                {
                    // ToArray copies the list into the invoiceRecords array.
                    eSDocumentROOT.invoiceRecords = listRecords.ToArray();
                    // totalDataRecords counts the rows returned by this call, so with paging it is
                    // at most numberOfRecords rather than the total across all pages.
                    eSDocumentROOT.totalDataRecords = eSDocumentROOT.invoiceRecords.Length;
                }else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_TRANSACTION && listTransactionRecords != null)
                {
                    // Transaction rows copied, with the count set the same way.
                    eSDocumentROOT.transactionRecords = listTransactionRecords.ToArray();
                    eSDocumentROOT.totalDataRecords = eSDocumentROOT.transactionRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE && listOrderSaleRecords != null)
                {
                    // Sales-order rows copied; the type test uses the same
                    // RECORD_LINE_TYPE_ORDER_SALE constant as the branch.
                    eSDocumentROOT.orderSaleRecords = listOrderSaleRecords.ToArray();
                    eSDocumentROOT.totalDataRecords = eSDocumentROOT.orderSaleRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER && listBackOrderRecords != null)
                {
                    // Back-order rows copied.
                    eSDocumentROOT.backOrderRecords = listBackOrderRecords.ToArray();
                    eSDocumentROOT.totalDataRecords = eSDocumentROOT.backOrderRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT && listPaymentRecords != null)
                {
                    // Payment rows copied.
                    eSDocumentROOT.paymentRecords = listPaymentRecords.ToArray();
                    eSDocumentROOT.totalDataRecords = eSDocumentROOT.paymentRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT && listCreditRecords != null)
                {
                    // Credit rows copied.
                    eSDocumentROOT.creditRecords = listCreditRecords.ToArray();
                    eSDocumentROOT.totalDataRecords = eSDocumentROOT.creditRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_QUOTE && listQuoteRecords != null)
                {
                    // Quote rows copied.
                    eSDocumentROOT.quoteRecords = listQuoteRecords.ToArray();
                    eSDocumentROOT.totalDataRecords = eSDocumentROOT.quoteRecords.Length;
                }

                // Holds the single dataFields entry added by the branch.
                eSDocumentROOT.configs = dictionaryConfig;
                // Success replaces the initial unknown-error status.
                eSDocumentROOT.resultStatus = WebResultConstants.RESULT_SUCCESS;

                // Replaces the branch's message. dataExport.builtDataQuery was never modified by
                // the Replace calls, since strings are immutable, so this message holds the
                // template with its placeholders rather than the bound query.
                eSDocumentROOT.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
            }
            // Returned at the end of every path, carrying either the records with success or an
            // error status and no records.
            return eSDocumentROOT;
        }

        /// <summary>
        /// Copies the template left to right, replacing {keyCustomerAccountID} with a '?' plus the
        /// key value and each where placeholder with its fragment plus every where parameter, so
        /// queryParameters ends up in the same order as the markers. Example: "...
        /// a={keyCustomerAccountID}{whereClause}" with " AND n LIKE ? ", ["%7%"] and key 42L gives
        /// "... a=? AND n LIKE ? " and [42, "%7%"]. Each fragment must hold as many markers as
        /// whereParameters has entries, and the caller passes an empty queryParameters.
        /// </summary>
        private static string bindCustomerAccountEnquiryQuery(string query, object keyCustomerAccountValue, string whereClause, string whereClauseDateStringMatching, List<object> whereParameters, List<object> queryParameters)
        {
            // The array index identifies the placeholder below: 0 is the key, 1 the plain where
            // clause, 2 the date-string variant.
            string[] placeholders = { "{keyCustomerAccountID}", "{whereClause}", "{whereClauseDateStringMatching}" };
            // The result is built separately, so inserted fragments are never searched for
            // placeholders again.
            StringBuilder boundQuery = new StringBuilder();
            // Start of the still unscanned part of the original query, not of the result.
            int position = 0;
            // Ends when no placeholder remains at or after position.
            while (true)
            {
                // -1 means nothing found yet in this pass.
                int nextIndex = -1;
                int nextPlaceholder = -1;
                // Finds the earliest of the three placeholders. Two can never start at the same
                // index, because "{whereClause}" and "{whereClauseDateStringMatching}" differ at
                // their thirteenth character.
                for (int i = 0; i < placeholders.Length; i++)
                {
                    // Ordinal search: the braces and letter case must match exactly, independent
                    // of culture.
                    int index = query.IndexOf(placeholders[i], position, StringComparison.Ordinal);
                    // Keeps a hit when it is the first found or lies earlier than the current
                    // best.
                    if (index >= 0 && (nextIndex < 0 || index < nextIndex))
                    {
                        nextIndex = index;
                        nextPlaceholder = i;
                    }
                }
                // No more placeholders, so only the tail remains to copy.
                if (nextIndex < 0)
                {
                    break;
                }
                // Copies the literal text between the previous placeholder and this one; a count
                // of zero appends nothing.
                boundQuery.Append(query, position, nextIndex - position);
                if (nextPlaceholder == 0)
                {
                    // The key always becomes a marker, so a template using {keyCustomerAccountID}
                    // twice binds the key value twice.
                    boundQuery.Append("?");
                    queryParameters.Add(keyCustomerAccountValue);
                }
                else
                {
                    // Index 1 inserts whereClause, index 2 inserts whereClauseDateStringMatching;
                    // both carry the same filter fragments.
                    boundQuery.Append(nextPlaceholder == 1 ? whereClause : whereClauseDateStringMatching);
                    // The full list is appended for every occurrence, because each inserted
                    // fragment repeats the same markers.
                    queryParameters.AddRange(whereParameters);
                }
                // Skips past the placeholder: "{whereClause}" is 13 characters, so a hit at index
                // 20 moves position to 33.
                position = nextIndex + placeholders[nextPlaceholder].Length;
            }
            // Copies everything after the last placeholder; with no placeholders at all the query
            // is returned unchanged and queryParameters stays as it was.
            boundQuery.Append(query, position, query.Length - position);
            return boundQuery.ToString();
        }
    }
}
