/*
 * Reads one customer account's order, invoice, payment or credit records from a web service and
 * returns them in an ESDocumentCustomerAccountEnquiry. recordType picks a data mapping from
 * adaptorDataMappingList. That mapping's exportFieldMap decides which OData-style filters go into
 * the query and which record fields are read, and its sourceURILocation template receives the
 * filter, sort and paging text. Each branch makes at most two requests and adds each JSON token
 * that has both key IDs to one list. A failed request or a caught exception clears
 * validParameters, so the final block returns the error status and message instead of records;
 * otherwise it returns the records, a dataFields column list and a success status.
 */
using EcommerceStandardsDocuments;
using ConnectorLibrary;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace AdaptorMYOBAccountRight2016
{
    public partial class AdaptorMYOBAccountRight2016 : Adaptor
    {
        /// <summary>
        /// This operation is used to get the invoice, sales order, payment or credit records of a customer account.  These are mapped to the
        /// EcommerceStandards CustomerAccountEnquiry DataTransfer object as defined in the schema documentation.
        /// </summary>
        /// <param name="keyCustomerAccountID">The unique ID of the customer account as used within the business application.</param>
        /// <returns>Returns an ESDocumentCustomerAccountEnquiry object containing the matching records, or the error status and message on a failure.</returns>
        public override ESDocumentCustomerAccountEnquiry getCustomerAccountRecords(string keyCustomerAccountID, string recordType, long beginDate, long endDate, int pageNumber, int numberOfRecords, string outstandingRecords, string searchString, string keyRecordIDs, string searchType)
        {
            // The reply starts out as an error, with RESULT_ERROR_UNKNOWN and a message built by
            // setDataExportMessage. The error paths below overwrite both status and message with
            // the service's or the exception's details. The final block overwrites them with
            // success when validParameters is still true at the end.
            ESDocumentCustomerAccountEnquiry returnData = new ESDocumentCustomerAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 5, ""), null);
            // Single success flag for the whole call. A failed web response or a caught exception
            // clears it, and the final block then returns the error without records. It is not
            // cleared when no mapping is found. An unknown or unmapped recordType therefore
            // reaches the final block as a success, with no record array assigned and an empty
            // configs dictionary.
            bool validParameters = true;
            // Stays null unless the recordType lookup below finds a mapping under its key. Each
            // processing branch tests it for null, so a null here skips all web requests.
            AdaptorDataMapping adaptorDataMapping = null;
            // Receives one dataFields entry after a branch finishes without error, and is handed
            // back as returnData.configs.
            Dictionary<string, string> configValues = new Dictionary<string, string>();
            // Shared control flag for whichever request loop runs. It starts true so that the
            // first pass of that loop runs; the loop itself decides whether it stays on.
            bool executeAPILoop = true;

            // INVOICE
            ESDRecordCustomerAccountEnquiryInvoice invoiceRecord = null;
            // Each record list is created inside its own branch, so the lists for other record
            // types stay null. The final block tests for null before publishing, so it never reads
            // a list that was not built.
            List<ESDRecordCustomerAccountEnquiryInvoice> invoiceRecordList = null;

            // ORDER SALE
            ESDRecordCustomerAccountEnquiryOrderSale orderSaleRecord = null;
            List<ESDRecordCustomerAccountEnquiryOrderSale> orderSaleRecordList = null;

            // TRANSACTION
            ESDRecordCustomerAccountEnquiryTransaction transactionRecord = null;
            List<ESDRecordCustomerAccountEnquiryTransaction> transactionRecordList = null;

            // BACKORDER
            ESDRecordCustomerAccountEnquiryBackOrder backOrderRecord = null;
            List<ESDRecordCustomerAccountEnquiryBackOrder> backOrderRecordList = null;

            // PAYMENT
            ESDRecordCustomerAccountEnquiryPayment paymentRecord = null;
            List<ESDRecordCustomerAccountEnquiryPayment> paymentRecordList = null;

            // CREDIT
            ESDRecordCustomerAccountEnquiryCredit creditRecord = null;
            List<ESDRecordCustomerAccountEnquiryCredit> creditRecordList = null;

            DateTime dateBase = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Passed by ref into each getExportDataFromWebService call. A value written during one
            // pass is what the next pass hands back in.
            string actualURL = "";

            // Picks the data mapping by recordType. Each lookup is guarded by ContainsKey, so a
            // key absent from adaptorDataMappingList leaves adaptorDataMapping null instead of
            // throwing KeyNotFoundException. A recordType that matches none of these four tests
            // also leaves it null.
            if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE)
            {
                if (adaptorDataMappingList.ContainsKey("exportcustomeraccountrecordinvoice"))
                {
                    adaptorDataMapping = adaptorDataMappingList["exportcustomeraccountrecordinvoice"];
                }
            }
            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE)
            {
                if (adaptorDataMappingList.ContainsKey("exportcustomeraccountrecordordersale"))
                {
                    adaptorDataMapping = adaptorDataMappingList["exportcustomeraccountrecordordersale"];
                }
            }
            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT)
            {
                if (adaptorDataMappingList.ContainsKey("exportcustomeraccountrecordcredit"))
                {
                    adaptorDataMapping = adaptorDataMappingList["exportcustomeraccountrecordcredit"];
                }
            }
            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT)
            {
                if (adaptorDataMappingList.ContainsKey("exportcustomeraccountrecordpayment"))
                {
                    adaptorDataMapping = adaptorDataMappingList["exportcustomeraccountrecordpayment"];
                }
            }

            // ORDER SALE
            if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_ORDER_SALE && adaptorDataMapping != null)
            {
                // Runs when recordType equals RECORD_TYPE_ORDER_SALE and a mapping was found. The
                // list is created before the try so that records from both request passes land in
                // one list. If the try ends in the catch, the list is still non-null, but
                // validParameters is false, so nothing in it is published.
                orderSaleRecordList = new List<ESDRecordCustomerAccountEnquiryOrderSale>();
                // Everything from clause building to record mapping sits inside this try. For
                // example, a null keyCustomerAccountID throws NullReferenceException when the URI
                // is built. That exception ends in the catch below with
                // RESULT_ERROR_DATA_SOURCE_PROCESSING and does not escape the method.
                try
                {
                    // The filter is built as one string. The optional date clause comes first; the
                    // later fragments each begin with " and " and end with a space. With a date
                    // clause and one key ID it reads "<date clause>  and (F eq guid'x') ", where F
                    // is the mapped source field.
                    string whereClause = "";
                    if (adaptorDataMapping.exportFieldMap.ContainsKey("orderDate"))
                    {
                        // setRecordDateClause builds the date range from beginDate, endDate and
                        // the mapping's record_where_order_date_field source field. It is added
                        // only when orderDate is in exportFieldMap. The $orderby clause further
                        // down uses the same test and the same source field, so the filter and the
                        // sort use one date column.
                        whereClause = setRecordDateClause(beginDate, endDate, adaptorDataMapping.getMappingAllSourceField("record_where_order_date_field")) + " ";
                    }

                    // KEY RECORD IDS
                    if (!String.IsNullOrWhiteSpace(keyRecordIDs) && adaptorDataMapping.exportFieldMap.ContainsKey("keyOrderSaleID"))
                    {
                        // Holds one OData guid literal per requested ID. The key filter applies
                        // only when keyRecordIDs has non-whitespace text and keyOrderSaleID is in
                        // exportFieldMap.
                        List<string> keyIDList = new List<string>();
                        // The comma split drops empty pieces, so "a,,b," gives ["a", "b"]. Pieces
                        // made only of spaces are kept as they are, because RemoveEmptyEntries
                        // removes only zero-length entries and nothing here trims.
                        string[] keyIDs = keyRecordIDs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string entry in keyIDs)
                        {
                            // Each ID is URL-decoded before quoting, so "%27" becomes a quote and
                            // "+" a space. Any quote is then doubled so it stays inside the
                            // literal: "ab%27c" becomes guid'ab''c'. Because decoding happens
                            // after the split, an encoded comma (%2C) stays inside one ID and does
                            // not split it.
                            string theEntry = "guid'" + System.Web.HttpUtility.UrlDecode(entry).Replace("'", "''") + "'";
                            keyIDList.Add(theEntry);
                        }
                        // A keyRecordIDs of only commas, such as ",,", passes the whitespace test
                        // but splits into nothing. Without this count check, String.Join would
                        // return an empty string and the clause would read "(F eq )".
                        if (keyIDList.Count > 0)
                        {
                            // The IDs become one parenthesised OR chain on the mapped
                            // keyOrderSaleID field F. The separator passed to String.Join repeats
                            // "or F eq", so IDs a and b give " and (F eq guid'a' or F eq guid'b')
                            // ", and any one listed ID matches.
                            whereClause += " and (" + adaptorDataMapping.getDataMappingSourceField("keyOrderSaleID") + " eq " + String.Join(" or " + adaptorDataMapping.getDataMappingSourceField("keyOrderSaleID") + " eq ", keyIDList) + ") ";
                        }
                    }

                    // SEARCH
                    if (!String.IsNullOrWhiteSpace(searchType))
                    {
                        // searchType is lower-cased and compared with four values. When searchType
                        // is non-blank, the orderNumber fallback below is skipped. An unrecognised
                        // searchType therefore adds no search filter, even when searchString has
                        // text, and so does a recognised one whose fields are not mapped.
                        if (searchType.ToLower() == "referencerecordid" && adaptorDataMapping.exportFieldMap.ContainsKey("invoiceID"))
                        {
                            // referencerecordid searches the invoiceID field by substring. Dots in
                            // the mapped field name become slashes, the OData separator between
                            // property path segments, so a field mapped as A.B is sent as A/B. A
                            // blank searchString still produces substringof('',A/B).
                            whereClause += " and substringof('" + (!String.IsNullOrWhiteSpace(searchString) ? searchString.Replace("'", "''") : "") + "'," + adaptorDataMapping.getDataMappingSourceField("invoiceID").Replace(".", "/") + ") ";
                        }
                        else if (searchType.ToLower() == "invoiceid" && adaptorDataMapping.exportFieldMap.ContainsKey("referenceNumber") && adaptorDataMapping.exportFieldMap.ContainsKey("referenceType"))
                        {
                            // invoiceid searches referenceNumber by substring and also requires
                            // referenceType to equal RECORD_LINE_TYPE_INVOICE, so only orders
                            // whose reference is typed as an invoice match. Both fields must be in
                            // exportFieldMap, or this case adds nothing.
                            whereClause += " and substringof('" + (!String.IsNullOrWhiteSpace(searchString) ? searchString.Replace("'", "''") : "") + "'," + adaptorDataMapping.getDataMappingSourceField("referenceNumber").Replace(".", "/") + ") and " + adaptorDataMapping.getDataMappingSourceField("referenceType") + " eq '" + ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_INVOICE + "' ";
                        }
                        else if (searchType.ToLower() == "customerponumber" || searchType.ToLower() == "purchaseordernumber")
                        {
                            // Purchase order searches use the fixed property name
                            // CustomerPurchaseOrderNumber, not a mapped field, and an exact eq
                            // match rather than a substring. A null searchString is sent as ''.
                            // Either customerponumber or purchaseordernumber selects this case,
                            // and it does not check exportFieldMap.
                            whereClause += " and CustomerPurchaseOrderNumber eq '" + (searchString ?? "").Replace("'", "''") + "' ";
                        }
                    }
                    else if (!String.IsNullOrWhiteSpace(searchString) && adaptorDataMapping.exportFieldMap.ContainsKey("orderNumber"))
                    {
                        // With searchString AB'C and orderNumber mapped to N, this appends " and
                        // substringof('AB''C',N) ". Doubling the quote closes the literal at the
                        // right place.
                        whereClause += " and substringof('" + searchString.Replace("'", "''") + "'," + adaptorDataMapping.getDataMappingSourceField("orderNumber").Replace(".", "/") + ") ";
                    }

                    // OUTSTANDING ONLY
                    if (!String.IsNullOrWhiteSpace(outstandingRecords) && outstandingRecords.ToUpper() == "TRUE")
                    {
                        if (!String.IsNullOrWhiteSpace(outstandingRecords) && adaptorDataMapping.exportFieldMap.ContainsKey("balance"))
                        {
                            // Keeps only orders whose mapped balance field is above zero. It needs
                            // balance in exportFieldMap; without it the request goes out with no
                            // balance filter, even though outstanding records were asked for.
                            whereClause += " and " + adaptorDataMapping.getDataMappingSourceField("balance") + " gt 0 ";
                        }
                    }

                    string limitClause = "";
                    int pageOffset = 0;
                    int recordsPerPage = API_RECORDS_PER_PAGE;
                    // When numberOfRecords is 0 or negative, no $top or $skip is sent at first.
                    // recordsPerPage then keeps API_RECORDS_PER_PAGE for the {recordsPerPage}
                    // placeholder.
                    if (numberOfRecords > 0)
                    {
                        // Pages are numbered from 1 here, so pageNumber 0 and pageNumber 1 both
                        // start at offset 0. For pageNumber 3 with numberOfRecords 25, the offset
                        // is (3 - 1) * 25 = 50.
                        if (pageNumber > 1)
                        {
                            pageOffset = (pageNumber - 1) * numberOfRecords;
                        }
                        // For that example the clause is "&$top=25&$skip=50", which asks the
                        // service for records 51 to 75 of the filtered set.
                        limitClause = "&$top=" + numberOfRecords.ToString() + "&$skip=" + pageOffset.ToString();
                        // From here on, the caller's page size fills the {recordsPerPage}
                        // placeholder and sets the offset step used if a second pass runs.
                        recordsPerPage = numberOfRecords;
                    }

                    string orderByClause = "";
                    if (adaptorDataMapping.exportFieldMap.ContainsKey("orderDate"))
                    {
                        // Sorts newest first on the same date source field the date filter uses.
                        // When orderDate is not mapped there is no $orderby, and the service
                        // decides the order of a paged result.
                        orderByClause = "&$orderby=" + adaptorDataMapping.getMappingAllSourceField("record_where_order_date_field") + " desc ";
                    }

                    // CALL AN API AND PROCESS
                    // At most two requests are made. A call with pageNumber 0 can repeat once, and
                    // only when its first response was a full page. pageNumber then becomes 1, so
                    // the second pass always ends the loop. A call with any other pageNumber makes
                    // exactly one request. apiURI is rebuilt on each pass from the current offset,
                    // and both passes add to the same record list.
                    while (executeAPILoop)
                    {
                        // Cleared at the start of every pass, so another pass happens only if
                        // something in this pass sets it again. A failed response leaves it false.
                        executeAPILoop = false;
                        // The mapping's sourceURILocation is a template in which each {name} token
                        // is replaced with a current value. String.Replace leaves the text
                        // unchanged for tokens the template does not contain, so the template
                        // decides which pieces are sent. Quotes in the account ID are doubled for
                        // the OData literal. The URI is rebuilt on each pass, so a second pass
                        // carries the advanced {pageNumber}, {pageOffset} and {limitClause}
                        // values.
                        string apiURI = getWebServiceURI() + adaptorDataMapping.sourceURILocation.
                            Replace("{keyCustomerAccountID}", keyCustomerAccountID.Replace("'", "''")).
                            Replace("{recordType}", recordType).
                            Replace("{pageNumber}", pageNumber.ToString()).
                            Replace("{numberOfRecords}", numberOfRecords.ToString()).
                            Replace("{orderByClause}", orderByClause).
                            Replace("{limitClause}", limitClause).
                            Replace("{whereClause}", whereClause).
                            Replace("{recordsPerPage}", recordsPerPage.ToString()).
                            Replace("{pageOffset}", pageOffset.ToString());
                        JToken jsonSourceData = null;
                        // Builds a progress message that holds the full request URI for this pass.
                        // The returned text is not kept, and returnData.message is not touched by
                        // this line.
                        setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "API URI: " + apiURI);
                        // Sends the request with the mapping and the adaptor's
                        // AccountRightEnvironment property. The status comes back as the return
                        // value and the parsed JSON through the out parameter. The label "Customer
                        // Account Enquiry" matches the one in every message this method builds.
                        WebResultHTTPResponse resultAccount = getExportDataFromWebService(adaptorDataMapping, apiURI, "Customer Account Enquiry", properties.getAdaptorProperty("AccountRightEnvironment"), ref actualURL, out jsonSourceData);
                        // A response is usable only when resultStatus is 1 and JSON came back. A
                        // status of 1 with null data is handled like any other failure and takes
                        // the else path.
                        if (resultAccount.resultStatus == 1 && jsonSourceData != null)
                        {
                            // sourceTable is a JSONPath expression evaluated by Newtonsoft's
                            // SelectTokens. A path that matches nothing gives an empty sequence,
                            // which is not an error. The pass then adds no records, does not count
                            // as a full page, and the call still ends in success.
                            IEnumerable<JToken> tableData = jsonSourceData.SelectTokens(adaptorDataMapping.sourceTable);
                            // Counts every token the path returned, whether kept or skipped. It is
                            // passed to each field reader and compared with API_RECORDS_PER_PAGE
                            // after the loop, and it restarts at 0 on a second pass.
                            int recordIndex = 0;
                            foreach (JToken packageRecord in tableData)
                            {
                                // ORDER DETAIL
                                orderSaleRecord = new ESDRecordCustomerAccountEnquiryOrderSale();

                                // Key Customer Account ID
                                orderSaleRecord.keyOrderSaleID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("keyOrderSaleID"), packageRecord, recordIndex);
                                // The key ID, the account ID and orderID are read for every token
                                // without an exportFieldMap check, because the two key IDs decide
                                // below whether the record is kept. orderID is read but is not
                                // part of that test.
                                orderSaleRecord.keyCustomerAccountID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("keyCustomerAccountID"), packageRecord, recordIndex);
                                orderSaleRecord.orderID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("orderID"), packageRecord, recordIndex);
                                // A token is kept only when both keyOrderSaleID and
                                // keyCustomerAccountID are non-blank. Tokens that fail this are
                                // dropped without any message, but they still count toward the
                                // full-page check.
                                if (!String.IsNullOrWhiteSpace(orderSaleRecord.keyOrderSaleID) && !String.IsNullOrWhiteSpace(orderSaleRecord.keyCustomerAccountID))
                                {
                                    // From here each optional field follows one rule: it is read
                                    // only when its name is a key of exportFieldMap. An unmapped
                                    // field keeps whatever default the new record object has. The
                                    // name passed to getDataMappingSourceField is the same name
                                    // tested here.
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("customerAccountCode"))
                                    {
                                        orderSaleRecord.customerAccountCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("customerAccountCode"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("orderNumber"))
                                    {
                                        orderSaleRecord.orderNumber = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("orderNumber"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("creationDate"))
                                    {
                                        // Date fields go through the long reader and are stored as
                                        // long values, the same type as the beginDate and endDate
                                        // parameters.
                                        orderSaleRecord.creationDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(adaptorDataMapping.getDataMappingSourceField("creationDate"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("orderDate"))
                                    {
                                        orderSaleRecord.orderDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(adaptorDataMapping.getDataMappingSourceField("orderDate"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("dueDate"))
                                    {
                                        orderSaleRecord.dueDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(adaptorDataMapping.getDataMappingSourceField("dueDate"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("keyLocationID"))
                                    {
                                        orderSaleRecord.keyLocationID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("keyLocationID"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("locationCode"))
                                    {
                                        orderSaleRecord.locationCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("locationCode"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("locationLabel"))
                                    {
                                        orderSaleRecord.locationLabel = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("locationLabel"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("locationType"))
                                    {
                                        orderSaleRecord.locationType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("locationType"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("customerReference"))
                                    {
                                        orderSaleRecord.customerReference = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("customerReference"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("referenceKeyID"))
                                    {
                                        orderSaleRecord.referenceKeyID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("referenceKeyID"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("referenceType"))
                                    {
                                        orderSaleRecord.referenceType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("referenceType"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("referenceNumber"))
                                    {
                                        orderSaleRecord.referenceNumber = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("referenceNumber"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("salesRepCode"))
                                    {
                                        orderSaleRecord.salesRepCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("salesRepCode"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("salesRepName"))
                                    {
                                        orderSaleRecord.salesRepName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("salesRepName"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryContact"))
                                    {
                                        orderSaleRecord.deliveryContact = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryContact"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryOrgName"))
                                    {
                                        orderSaleRecord.deliveryOrgName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryOrgName"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryCountryCodeISO2"))
                                    {
                                        orderSaleRecord.deliveryCountryCodeISO2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryCountryCodeISO2"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryCountryCodeISO3"))
                                    {
                                        orderSaleRecord.deliveryCountryCodeISO3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryCountryCodeISO3"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryPostcode"))
                                    {
                                        orderSaleRecord.deliveryPostcode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryPostcode"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryPurchaseOrderCode"))
                                    {
                                        orderSaleRecord.deliveryPurchaseOrderCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryPurchaseOrderCode"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryAddress2"))
                                    {
                                        orderSaleRecord.deliveryAddress2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryAddress2"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryAddress3"))
                                    {
                                        orderSaleRecord.deliveryAddress3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryAddress3"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryAddress1"))
                                    {
                                        orderSaleRecord.deliveryAddress1 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryAddress1"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryStateProvince"))
                                    {
                                        orderSaleRecord.deliveryStateProvince = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryStateProvince"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("billingContact"))
                                    {
                                        orderSaleRecord.billingContact = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("billingContact"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("billingOrgName"))
                                    {
                                        orderSaleRecord.billingOrgName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("billingOrgName"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("billingCountryCodeISO2"))
                                    {
                                        orderSaleRecord.billingCountryCodeISO2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("billingCountryCodeISO2"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("billingCountryCodeISO3"))
                                    {
                                        orderSaleRecord.billingCountryCodeISO3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("billingCountryCodeISO3"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("billingPostcode"))
                                    {
                                        orderSaleRecord.billingPostcode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("billingPostcode"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryCountry"))
                                    {
                                        orderSaleRecord.deliveryCountry = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryCountry"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("billingAddress1"))
                                    {
                                        orderSaleRecord.billingAddress1 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("billingAddress1"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("billingAddress2"))
                                    {
                                        orderSaleRecord.billingAddress2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("billingAddress2"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("billingAddress3"))
                                    {
                                        orderSaleRecord.billingAddress3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("billingAddress3"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("billingStateProvince"))
                                    {
                                        orderSaleRecord.billingStateProvince = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("billingStateProvince"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("billingCountry"))
                                    {
                                        orderSaleRecord.billingCountry = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("billingCountry"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("taxNumber"))
                                    {
                                        orderSaleRecord.taxNumber = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("taxNumber"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("taxLabel"))
                                    {
                                        orderSaleRecord.taxLabel = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("taxLabel"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("taxRate"))
                                    {
                                        // Numeric fields use the decimal reader and pass
                                        // Convert.ToDecimal(0.00), which is decimal zero, as the
                                        // fallback argument.
                                        orderSaleRecord.taxRate = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("taxRate"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("totalExTax"))
                                    {
                                        orderSaleRecord.totalExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalExTax"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("totalIncTax"))
                                    {
                                        orderSaleRecord.totalIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalIncTax"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("totalTax"))
                                    {
                                        orderSaleRecord.totalTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalTax"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("totalFreightIncTax"))
                                    {
                                        orderSaleRecord.totalFreightIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalFreightIncTax"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("totalFreightExTax"))
                                    {
                                        orderSaleRecord.totalFreightExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalFreightExTax"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("totalExtraChargesIncTax"))
                                    {
                                        orderSaleRecord.totalExtraChargesIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalExtraChargesIncTax"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("totalExtraChargesExTax"))
                                    {
                                        orderSaleRecord.totalExtraChargesExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalExtraChargesExTax"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("totalDiscountsIncTax"))
                                    {
                                        orderSaleRecord.totalDiscountsIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalDiscountsIncTax"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("totalDiscountsExTax"))
                                    {
                                        orderSaleRecord.totalDiscountsExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalDiscountsExTax"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("totalLeviesIncTax"))
                                    {
                                        orderSaleRecord.totalLeviesIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalLeviesIncTax"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("totalLeviesExTax"))
                                    {
                                        orderSaleRecord.totalLeviesExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalLeviesExTax"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("totalPaid"))
                                    {
                                        orderSaleRecord.totalPaid = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalPaid"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("balance"))
                                    {
                                        // balance reads the same mapped source field that the
                                        // outstanding filter compares with zero.
                                        orderSaleRecord.balance = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("balance"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("currencyCode"))
                                    {
                                        orderSaleRecord.currencyCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("currencyCode"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("totalQuantity"))
                                    {
                                        orderSaleRecord.totalQuantity = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalQuantity"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("description"))
                                    {
                                        orderSaleRecord.description = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("description"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("language"))
                                    {
                                        orderSaleRecord.language = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("language"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("comment"))
                                    {
                                        orderSaleRecord.comment = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("comment"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("expectedDeliveryDate"))
                                    {
                                        orderSaleRecord.expectedDeliveryDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(adaptorDataMapping.getDataMappingSourceField("expectedDeliveryDate"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveredDate"))
                                    {
                                        orderSaleRecord.deliveredDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(adaptorDataMapping.getDataMappingSourceField("deliveredDate"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("freightCarrierCode"))
                                    {
                                        orderSaleRecord.freightCarrierCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("freightCarrierCode"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("freightCarrierName"))
                                    {
                                        orderSaleRecord.freightCarrierName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("freightCarrierName"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("freightSystemRefCode"))
                                    {
                                        orderSaleRecord.freightSystemRefCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("freightSystemRefCode"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("freightCarrierConsignCode"))
                                    {
                                        orderSaleRecord.freightCarrierConsignCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("freightCarrierConsignCode"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("freightCarrierTrackingCode"))
                                    {
                                        orderSaleRecord.freightCarrierTrackingCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("freightCarrierTrackingCode"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("freightCarrierServiceCode"))
                                    {
                                        orderSaleRecord.freightCarrierServiceCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("freightCarrierServiceCode"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("freightCarrierAccountCode"))
                                    {
                                        orderSaleRecord.freightCarrierAccountCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("freightCarrierAccountCode"), packageRecord, recordIndex);
                                    }

                                    // The list lives outside the request loop, so records from a
                                    // second pass are appended after those of the first and do not
                                    // replace them.
                                    orderSaleRecordList.Add(orderSaleRecord);
                                }
                                // Incremented for every token, including tokens skipped by the key
                                // test, so the index stays aligned with the token's position in
                                // this response.
                                recordIndex++;
                            }

                            // Request again if a full page was returned
                            if (recordIndex >= API_RECORDS_PER_PAGE)
                            {
                                // A full page means recordIndex reached API_RECORDS_PER_PAGE,
                                // whatever numberOfRecords asked for. For example, with
                                // numberOfRecords 20 and a larger API_RECORDS_PER_PAGE, a 20-token
                                // reply does not set this flag.
                                executeAPILoop = true;
                            }
                        }
                        else
                        {
                            // On a failed response, the service's own status and message go into
                            // returnData and validParameters is cleared. executeAPILoop is still
                            // false from the start of the pass, so the loop ends even when
                            // pageNumber is 0. Records gathered by an earlier pass are then not
                            // returned.
                            returnData.resultStatus = resultAccount.resultStatus;
                            returnData.message = resultAccount.message;
                            validParameters = false;
                        }

                        // Set the API loop false if this is not page 0
                        if (pageNumber == 0)
                        {
                            // pageNumber moves from 0 to 1 only after the first pass. On the next
                            // pass this sends control to the else branch, so the loop cannot run a
                            // third time. The second pass asks for the page after the first.
                            pageNumber++;
                            // With numberOfRecords 0, the first request has no $top or $skip. If
                            // it returns a full page, the second request sends "&$top=P&$skip=P",
                            // where P is API_RECORDS_PER_PAGE. With numberOfRecords 20, the
                            // requests send "&$top=20&$skip=0" and then "&$top=20&$skip=20".
                            pageOffset += recordsPerPage;
                            // limitClause is rebuilt here because the next pass reads it when
                            // assembling the URI. Changing pageOffset alone would leave $skip in
                            // limitClause at its old value; only a template that uses {pageOffset}
                            // would see the new offset.
                            limitClause = "&$top=" + recordsPerPage.ToString() + "&$skip=" + pageOffset.ToString();
                        }
                        else
                        {
                            // A call that did not start at pageNumber 0 stops here after one
                            // request, and so does the second pass of a call that did start at 0.
                            executeAPILoop = false;
                        }
                    }

                    // Included the file headers
                    if (validParameters)
                    {
                        // Column names for the reply come from the mapping's exportFieldMap
                        // through generateColumnList and are stored under dataFields.
                        // Dictionary.Add throws ArgumentException on a duplicate key; within this
                        // branch this line runs once, after the loop, and only when no request
                        // failed.
                        configValues.Add("dataFields", generateColumnList(adaptorDataMapping.exportFieldMap));
                    }
                }
                catch (Exception ex)
                {
                    // Any exception thrown in this branch lands here. The message is built from
                    // ex.Message and the status becomes RESULT_ERROR_DATA_SOURCE_PROCESSING.
                    // Clearing validParameters means records already added to orderSaleRecordList
                    // are not returned.
                    returnData.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, ex.Message);
                    validParameters = false;
                    returnData.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
            }

            // INVOICE
            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE && adaptorDataMapping != null)
            {
                // Runs when recordType is RECORD_TYPE_INVOICE and the
                // exportcustomeraccountrecordinvoice mapping was found. It follows the order
                // branch step by step, but uses the invoice date field, key field, search options
                // and reference type.
                invoiceRecordList = new List<ESDRecordCustomerAccountEnquiryInvoice>();
                try
                {
                   string whereClause = "";
                   if (adaptorDataMapping.exportFieldMap.ContainsKey("invoiceDate")) {
                       // The invoice filter starts from the date range on
                       // record_where_invoice_date_field, which is added only when invoiceDate is
                       // mapped. The other fragments follow, each with a leading " and ".
                       whereClause = setRecordDateClause(beginDate, endDate, adaptorDataMapping.getMappingAllSourceField("record_where_invoice_date_field")) + " ";
                   }

                   // KEY RECORD IDS
                   if (!String.IsNullOrWhiteSpace(keyRecordIDs) && adaptorDataMapping.exportFieldMap.ContainsKey("keyInvoiceID"))
                   {
                       // Key IDs are handled as for orders, but matched against the mapped
                       // keyInvoiceID field. This filter applies only when keyInvoiceID is in
                       // exportFieldMap.
                       List<string> keyIDList = new List<string>();
                       string[] keyIDs = keyRecordIDs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                       foreach (string entry in keyIDs)
                       {
                           // With keyRecordIDs "x%2Cy,z", the split gives "x%2Cy" and "z".
                           // Decoding turns the first into "x,y", so the literals are guid'x,y'
                           // and guid'z'.
                           string theEntry = "guid'" + System.Web.HttpUtility.UrlDecode(entry).Replace("'", "''") + "'";
                           keyIDList.Add(theEntry);
                       }
                       // A value made only of commas leaves keyIDList empty, and this check then
                       // adds no key filter.
                       if (keyIDList.Count > 0)
                       {
                           // IDs a and b, with keyInvoiceID mapped to K, give " and (K eq guid'a'
                           // or K eq guid'b') ". An invoice matching any one listed ID passes.
                           whereClause += " and (" + adaptorDataMapping.getDataMappingSourceField("keyInvoiceID") + " eq " + String.Join(" or " + adaptorDataMapping.getDataMappingSourceField("keyInvoiceID") + " eq ", keyIDList) + ") ";
                       }
                   }

                   // SEARCH BASIC
                   if (!String.IsNullOrWhiteSpace(searchType))
                   {
                       // Invoice searches accept referencerecordid, orderid, customerponumber and
                       // purchaseordernumber in any letter case. Where the order branch has
                       // invoiceid, this branch has orderid. A non-blank searchType that matches
                       // nothing here adds no filter and also bypasses the invoiceNumber fallback.
                       if (searchType.ToLower() == "referencerecordid" && adaptorDataMapping.exportFieldMap.ContainsKey("invoiceID"))
                       {
                           // referencerecordid looks for searchString inside the invoice's own
                           // invoiceID field; dots in the field name are sent as slashes.
                           whereClause += " and substringof('" + (!String.IsNullOrWhiteSpace(searchString) ? searchString.Replace("'", "''") : "") + "'," + adaptorDataMapping.getDataMappingSourceField("invoiceID").Replace(".", "/") + ") ";
                       }
                       else if (searchType.ToLower() == "orderid" && adaptorDataMapping.exportFieldMap.ContainsKey("referenceNumber") && adaptorDataMapping.exportFieldMap.ContainsKey("referenceType"))
                       {
                           // orderid looks for searchString inside referenceNumber and requires
                           // referenceType to equal RECORD_LINE_TYPE_ORDER_SALE, which limits
                           // results to invoices whose reference is an order. With searchString 12
                           // and fields R and T, this appends " and substringof('12',R) and T eq
                           // '<order-sale constant>' ".
                           whereClause += " and substringof('" + (!String.IsNullOrWhiteSpace(searchString) ? searchString.Replace("'", "''") : "") + "'," + adaptorDataMapping.getDataMappingSourceField("referenceNumber").Replace(".", "/") + ") and " + adaptorDataMapping.getDataMappingSourceField("referenceType") + " eq '" + ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE + "' ";
                       }
                       else if (searchType.ToLower() == "customerponumber" || searchType.ToLower() == "purchaseordernumber")
                       {
                           // The purchase order search compares CustomerPurchaseOrderNumber for
                           // exact equality, as in the order branch. The property name is fixed in
                           // code and does not pass through the mapping.
                           whereClause += " and CustomerPurchaseOrderNumber eq '" + (searchString ?? "").Replace("'", "''") + "' ";
                       }
                   }
                   else if (!String.IsNullOrWhiteSpace(searchString) && adaptorDataMapping.exportFieldMap.ContainsKey("invoiceNumber"))
                   {
                       // With searchString INV-7 and invoiceNumber mapped to Number, this appends
                       // " and substringof('INV-7',Number) ".
                       whereClause += " and substringof('" + searchString.Replace("'", "''") + "'," + adaptorDataMapping.getDataMappingSourceField("invoiceNumber").Replace(".", "/") + ") ";
                   }

                   // OUTSTANDING ONLY
                   if (!String.IsNullOrWhiteSpace(outstandingRecords) && outstandingRecords.ToUpper() == "TRUE")
                   {
                       if (!String.IsNullOrWhiteSpace(outstandingRecords) && adaptorDataMapping.exportFieldMap.ContainsKey("balance"))
                       {
                           // Outstanding invoices are those whose mapped balance field is greater
                           // than zero. The switch accepts the text true in any letter case.
                           whereClause += " and " + adaptorDataMapping.getDataMappingSourceField("balance") + " gt 0 ";
                       }
                   }

                   string limitClause = "";
                   int pageOffset = 0;
                   int recordsPerPage = API_RECORDS_PER_PAGE;
                   if (numberOfRecords > 0)
                   {
                       if (pageNumber > 1)
                       {
                           // For pageNumber 2 with numberOfRecords 50, the offset is 50.
                           // pageNumber 0 or 1 keeps the offset at 0, so both ask for the first 50
                           // records.
                           pageOffset = (pageNumber - 1) * numberOfRecords;
                       }
                       // The first request sends $top and $skip only when numberOfRecords is
                       // positive. Otherwise the service decides how many records come back.
                       limitClause = "&$top=" + numberOfRecords.ToString() + "&$skip=" + pageOffset.ToString();
                       // recordsPerPage follows the caller's size here. It fills {recordsPerPage}
                       // in the URI and sets the step added to pageOffset if a second pass runs.
                       recordsPerPage = numberOfRecords;
                   }

                   string orderByClause = "";
                   if (adaptorDataMapping.exportFieldMap.ContainsKey("invoiceDate"))
                   {
                       // Lists the newest invoices first, sorted on the same source field the date
                       // filter uses. The clause is built only when invoiceDate is mapped.
                       orderByClause = "&$orderby=" + adaptorDataMapping.getMappingAllSourceField("record_where_invoice_date_field") + " desc ";
                   }

                   // CALL AN API AND PROCESS
                   // This loop has the same two-request limit as the order loop. A second pass
                   // happens only from pageNumber 0 after a full first page.
                   while (executeAPILoop)
                   {
                       // Turned off on entry, so a failed or short response ends the loop.
                       executeAPILoop = false;
                       // The template is expanded as in the order branch. Tokens the template
                       // lacks are not sent, quotes in keyCustomerAccountID are doubled, and a
                       // null keyCustomerAccountID throws into the catch below. Rebuilding the URI
                       // inside the loop picks up the updated page values on a second pass.
                       string apiURI = getWebServiceURI() + adaptorDataMapping.sourceURILocation.
                           Replace("{keyCustomerAccountID}", keyCustomerAccountID.Replace("'", "''")).
                           Replace("{recordType}", recordType).
                           Replace("{pageNumber}", pageNumber.ToString()).
                           Replace("{numberOfRecords}", numberOfRecords.ToString()).
                           Replace("{orderByClause}", orderByClause).
                           Replace("{limitClause}", limitClause).
                           Replace("{whereClause}", whereClause).
                           Replace("{recordsPerPage}", recordsPerPage.ToString()).
                           Replace("{pageOffset}", pageOffset.ToString());
                       JToken jsonSourceData = null;
                       // Records the invoice request URI for this pass through
                       // setDataExportMessage; the returned text is discarded.
                       setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "API URI: " + apiURI);
                       // Makes the same call as the other branches, with the invoice mapping.
                       // jsonSourceData receives the parsed reply through the out parameter, and
                       // actualURL is shared across passes by ref.
                       WebResultHTTPResponse resultAccount = getExportDataFromWebService(adaptorDataMapping, apiURI, "Customer Account Enquiry", properties.getAdaptorProperty("AccountRightEnvironment"), ref actualURL, out jsonSourceData);
                       // The reply needs both a status of 1 and non-null JSON. Anything else
                       // copies the response's status and message into returnData.
                       if (resultAccount.resultStatus == 1 && jsonSourceData != null)
                       {
                           // Invoice rows are the tokens matched by the mapping's sourceTable
                           // path. No match means an empty page and a successful, empty result.
                           IEnumerable<JToken> tableData = jsonSourceData.SelectTokens(adaptorDataMapping.sourceTable);
                           // Token counter for the field readers and for the full-page test; it is
                           // reset to zero on each pass.
                           int recordIndex = 0;
                           foreach (JToken packageRecord in tableData)
                           {
                               // INVOICE DETAIL
                               invoiceRecord = new ESDRecordCustomerAccountEnquiryInvoice();

                               // Key Customer Account ID
                               invoiceRecord.keyInvoiceID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("keyInvoiceID"), packageRecord, recordIndex);
                               // The three identifying fields are read for every token, before the
                               // keep test, without an exportFieldMap check.
                               invoiceRecord.keyCustomerAccountID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("keyCustomerAccountID"), packageRecord, recordIndex);
                               invoiceRecord.invoiceID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("invoiceID"), packageRecord, recordIndex);
                               // Invoices without both a keyInvoiceID and a keyCustomerAccountID
                               // are skipped. invoiceID is not part of this test, so a kept
                               // invoice may have a blank invoiceID.
                               if (!String.IsNullOrWhiteSpace(invoiceRecord.keyInvoiceID) && !String.IsNullOrWhiteSpace(invoiceRecord.keyCustomerAccountID))
                               {
                                   // Each remaining field is copied only when exportFieldMap names
                                   // it. An unmapped name leaves the property at the new object's
                                   // default.
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("customerAccountCode"))
                                   {
                                       invoiceRecord.customerAccountCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("customerAccountCode"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("invoiceNumber"))
                                   {
                                       invoiceRecord.invoiceNumber = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("invoiceNumber"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("creationDate"))
                                   {
                                       // creationDate, invoiceDate, dueDate, expectedDeliveryDate
                                       // and deliveredDate are all read with the long reader.
                                       invoiceRecord.creationDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(adaptorDataMapping.getDataMappingSourceField("creationDate"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("invoiceDate"))
                                   {
                                       invoiceRecord.invoiceDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(adaptorDataMapping.getDataMappingSourceField("invoiceDate"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("dueDate"))
                                   {
                                       invoiceRecord.dueDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(adaptorDataMapping.getDataMappingSourceField("dueDate"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("keyLocationID"))
                                   {
                                       invoiceRecord.keyLocationID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("keyLocationID"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("locationCode"))
                                   {
                                       invoiceRecord.locationCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("locationCode"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("locationLabel"))
                                   {
                                       invoiceRecord.locationLabel = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("locationLabel"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("locationType"))
                                   {
                                       invoiceRecord.locationType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("locationType"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("referenceKeyID"))
                                   {
                                       invoiceRecord.referenceKeyID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("referenceKeyID"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("referenceType"))
                                   {
                                       invoiceRecord.referenceType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("referenceType"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("referenceNumber"))
                                   {
                                       invoiceRecord.referenceNumber = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("referenceNumber"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("customerReference"))
                                   {
                                       invoiceRecord.customerReference = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("customerReference"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("salesRepCode"))
                                   {
                                       invoiceRecord.salesRepCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("salesRepCode"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("salesRepName"))
                                   {
                                       invoiceRecord.salesRepName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("salesRepName"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryContact"))
                                   {
                                       invoiceRecord.deliveryContact = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryContact"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryOrgName"))
                                   {
                                       invoiceRecord.deliveryOrgName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryOrgName"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryCountryCodeISO2"))
                                   {
                                       invoiceRecord.deliveryCountryCodeISO2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryCountryCodeISO2"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryCountryCodeISO3"))
                                   {
                                       invoiceRecord.deliveryCountryCodeISO3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryCountryCodeISO3"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryPostcode"))
                                   {
                                       invoiceRecord.deliveryPostcode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryPostcode"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryAddress1"))
                                   {
                                       invoiceRecord.deliveryAddress1 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryAddress1"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryAddress2"))
                                   {
                                       invoiceRecord.deliveryAddress2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryAddress2"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryAddress3"))
                                   {
                                       invoiceRecord.deliveryAddress3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryAddress3"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryStateProvince"))
                                   {
                                       invoiceRecord.deliveryStateProvince = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryStateProvince"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryCountry"))
                                   {
                                       invoiceRecord.deliveryCountry = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryCountry"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryPurchaseOrderCode"))
                                   {
                                       invoiceRecord.deliveryPurchaseOrderCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryPurchaseOrderCode"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("billingContact"))
                                   {
                                       invoiceRecord.billingContact = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("billingContact"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("billingOrgName"))
                                   {
                                       invoiceRecord.billingOrgName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("billingOrgName"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("billingCountryCodeISO2"))
                                   {
                                       invoiceRecord.billingCountryCodeISO2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("billingCountryCodeISO2"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("billingCountryCodeISO3"))
                                   {
                                       invoiceRecord.billingCountryCodeISO3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("billingCountryCodeISO3"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("billingPostcode"))
                                   {
                                       invoiceRecord.billingPostcode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("billingPostcode"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("billingAddress1"))
                                   {
                                       invoiceRecord.billingAddress1 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("billingAddress1"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("billingAddress2"))
                                   {
                                       invoiceRecord.billingAddress2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("billingAddress2"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("billingAddress3"))
                                   {
                                       invoiceRecord.billingAddress3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("billingAddress3"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("billingStateProvince"))
                                   {
                                       invoiceRecord.billingStateProvince = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("billingStateProvince"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("billingCountry"))
                                   {
                                       invoiceRecord.billingCountry = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("billingCountry"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("taxNumber"))
                                   {
                                       invoiceRecord.taxNumber = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("taxNumber"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("taxLabel"))
                                   {
                                       invoiceRecord.taxLabel = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("taxLabel"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("taxRate"))
                                   {
                                       // taxRate and the totals are read with the decimal reader,
                                       // with decimal zero as the fallback argument.
                                       invoiceRecord.taxRate = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("taxRate"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("totalExTax"))
                                   {
                                       invoiceRecord.totalExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalExTax"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("totalIncTax"))
                                   {
                                       invoiceRecord.totalIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalIncTax"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("totalTax"))
                                   {
                                       invoiceRecord.totalTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalTax"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("totalFreightIncTax"))
                                   {
                                       invoiceRecord.totalFreightIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalFreightIncTax"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("totalFreightExTax"))
                                   {
                                       invoiceRecord.totalFreightExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalFreightExTax"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("totalExtraChargesIncTax"))
                                   {
                                       invoiceRecord.totalExtraChargesIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalExtraChargesIncTax"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("totalExtraChargesExTax"))
                                   {
                                       invoiceRecord.totalExtraChargesExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalExtraChargesExTax"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("totalDiscountsIncTax"))
                                   {
                                       invoiceRecord.totalDiscountsIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalDiscountsIncTax"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("totalDiscountsExTax"))
                                   {
                                       invoiceRecord.totalDiscountsExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalDiscountsExTax"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("totalLeviesIncTax"))
                                   {
                                       invoiceRecord.totalLeviesIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalLeviesIncTax"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("totalLeviesExTax"))
                                   {
                                       invoiceRecord.totalLeviesExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalLeviesExTax"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("totalPaid"))
                                   {
                                       invoiceRecord.totalPaid = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalPaid"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("balance"))
                                   {
                                       // This balance comes from the same mapped field that the
                                       // outstanding filter compares with zero.
                                       invoiceRecord.balance = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("balance"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("currencyCode"))
                                   {
                                       invoiceRecord.currencyCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("currencyCode"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("totalQuantity"))
                                   {
                                       invoiceRecord.totalQuantity = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalQuantity"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("description"))
                                   {
                                       invoiceRecord.description = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("description"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("language"))
                                   {
                                       invoiceRecord.language = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("language"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("comment"))
                                   {
                                       invoiceRecord.comment = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("comment"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("expectedDeliveryDate"))
                                   {
                                       invoiceRecord.expectedDeliveryDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(adaptorDataMapping.getDataMappingSourceField("expectedDeliveryDate"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveredDate"))
                                   {
                                       invoiceRecord.deliveredDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(adaptorDataMapping.getDataMappingSourceField("deliveredDate"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("freightCarrierCode"))
                                   {
                                       invoiceRecord.freightCarrierCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("freightCarrierCode"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("freightCarrierName"))
                                   {
                                       invoiceRecord.freightCarrierName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("freightCarrierName"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("freightSystemRefCode"))
                                   {
                                       invoiceRecord.freightSystemRefCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("freightSystemRefCode"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("freightCarrierConsignCode"))
                                   {
                                       invoiceRecord.freightCarrierConsignCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("freightCarrierConsignCode"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("freightCarrierTrackingCode"))
                                   {
                                       invoiceRecord.freightCarrierTrackingCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("freightCarrierTrackingCode"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("freightCarrierServiceCode"))
                                   {
                                       invoiceRecord.freightCarrierServiceCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("freightCarrierServiceCode"), packageRecord, recordIndex);
                                   }
                                   if (adaptorDataMapping.exportFieldMap.ContainsKey("freightCarrierAccountCode"))
                                   {
                                       invoiceRecord.freightCarrierAccountCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("freightCarrierAccountCode"), packageRecord, recordIndex);
                                   }

                                   // Kept invoices are appended to the one list that both passes
                                   // share.
                                   invoiceRecordList.Add(invoiceRecord);
                               }
                               // Skipped tokens are counted too, so a page full of tokens without
                               // keys can still trigger a second request.
                               recordIndex++;
                           }

                           // Request again if a full page was returned
                           if (recordIndex >= API_RECORDS_PER_PAGE)
                           {
                               // A reply of API_RECORDS_PER_PAGE or more tokens asks for another
                               // pass. It takes effect only when pageNumber is 0, because
                               // otherwise the else branch below clears the flag.
                               executeAPILoop = true;
                           }
                       }
                       else
                       {
                           // The failed response's status and message replace those in returnData.
                           // Clearing validParameters keeps any records already in
                           // invoiceRecordList from being returned.
                           returnData.resultStatus = resultAccount.resultStatus;
                           returnData.message = resultAccount.message;
                           validParameters = false;
                       }

                       // Set the API loop false if this is not page 0
                       if (pageNumber == 0)
                       {
                           // With pageNumber 0 and numberOfRecords 0, pass one sends no limit.
                           // pageNumber then becomes 1 and pageOffset becomes
                           // API_RECORDS_PER_PAGE, and pass two, if requested, sends {pageNumber}
                           // as 1.
                           pageNumber++;
                           // pageOffset advances by the page size in force: the caller's
                           // numberOfRecords when positive, else API_RECORDS_PER_PAGE.
                           pageOffset += recordsPerPage;
                           // The limit is rebuilt from the new offset before the loop test,
                           // because the next pass reads limitClause when it builds the URI.
                           limitClause = "&$top=" + recordsPerPage.ToString() + "&$skip=" + pageOffset.ToString();
                       }
                       else
                       {
                           // A call that started on a non-zero page makes one request only.
                           executeAPILoop = false;
                       }
                   }

                   // Included the file headers
                   if (validParameters)
                   {
                       // The dataFields column list is added only when every request succeeded. On
                       // failure, returnData.configs is not assigned at all.
                       configValues.Add("dataFields", generateColumnList(adaptorDataMapping.exportFieldMap));
                   }
               }
               catch (Exception ex)
               {
                   // Exceptions in the invoice branch become RESULT_ERROR_DATA_SOURCE_PROCESSING,
                   // with ex.Message in the built message.
                   returnData.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, ex.Message);
                   validParameters = false;
                   returnData.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
               }
            }

            // PAYMENT
            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT && adaptorDataMapping != null)
            {
                // Runs for RECORD_TYPE_PAYMENT with the exportcustomeraccountrecordpayment
                // mapping. It is narrower than the order and invoice branches: it has no
                // searchType options and no outstanding filter, so searchType and
                // outstandingRecords do not affect payment requests.
                paymentRecordList = new List<ESDRecordCustomerAccountEnquiryPayment>();
                try
                {
                    string whereClause = "";
                    if (adaptorDataMapping.exportFieldMap.ContainsKey("paymentDate"))
                    {
                        // The date range uses record_where_payment_date_field and is added only
                        // when paymentDate is in exportFieldMap.
                        whereClause = setRecordDateClause(beginDate, endDate, adaptorDataMapping.getMappingAllSourceField("record_where_payment_date_field")) + " ";
                    }

                    // KEY RECORD IDS
                    if (!String.IsNullOrWhiteSpace(keyRecordIDs) && adaptorDataMapping.exportFieldMap.ContainsKey("keyPaymentID"))
                    {
                        // Key IDs are matched against the mapped keyPaymentID field, with the same
                        // split, decoding, quote doubling and guid wrapping as in the other
                        // branches.
                        List<string> keyIDList = new List<string>();
                        string[] keyIDs = keyRecordIDs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string entry in keyIDs)
                        {
                            // With an entry "id+1", decoding turns the plus into a space, giving
                            // the literal guid'id 1'.
                            string theEntry = "guid'" + System.Web.HttpUtility.UrlDecode(entry).Replace("'", "''") + "'";
                            keyIDList.Add(theEntry);
                        }
                        // When no literals were produced, for input such as ",", no key filter is
                        // added.
                        if (keyIDList.Count > 0)
                        {
                            // Builds the OR chain of eq comparisons over the mapped keyPaymentID
                            // field.
                            whereClause += " and (" + adaptorDataMapping.getDataMappingSourceField("keyPaymentID") + " eq " + String.Join(" or " + adaptorDataMapping.getDataMappingSourceField("keyPaymentID") + " eq ", keyIDList) + ") ";
                        }
                    }

                    // SEARCH BASIC
                    if (!String.IsNullOrWhiteSpace(searchString) && adaptorDataMapping.exportFieldMap.ContainsKey("paymentNumber"))
                    {
                        // A non-blank searchString searches the mapped paymentNumber field by
                        // substring, with dotted field names sent using slashes. searchType is not
                        // consulted.
                        whereClause += " and substringof('" + searchString.Replace("'", "''") + "'," + adaptorDataMapping.getDataMappingSourceField("paymentNumber").Replace(".", "/") + ") ";
                    }

                    string limitClause = "";
                    int pageOffset = 0;
                    int recordsPerPage = API_RECORDS_PER_PAGE;
                    if (numberOfRecords > 0)
                    {
                        if (pageNumber > 1)
                        {
                            // With pageNumber 4 and numberOfRecords 10, the offset is 30 and the
                            // clause is "&$top=10&$skip=30".
                            pageOffset = (pageNumber - 1) * numberOfRecords;
                        }
                        limitClause = "&$top=" + numberOfRecords.ToString() + "&$skip=" + pageOffset.ToString();
                        // recordsPerPage takes the caller's size, both for the template and for
                        // the offset step on a second pass.
                        recordsPerPage = numberOfRecords;
                    }

                    string orderByClause = "";
                    if (adaptorDataMapping.exportFieldMap.ContainsKey("paymentDate"))
                    {
                        // Sorts payments newest first by the date source field the filter uses,
                        // when paymentDate is mapped.
                        orderByClause = "&$orderby=" + adaptorDataMapping.getMappingAllSourceField("record_where_payment_date_field") + " desc ";
                    }

                    // CALL AN API AND PROCESS
                    // This loop has the same limit of at most two requests, the second only from
                    // pageNumber 0 after a full page.
                    while (executeAPILoop)
                    {
                        // Turned off first, so a failed request cannot start another pass.
                        executeAPILoop = false;
                        // The payment URI is built from the same tokens as in the other branches.
                        // sourceURILocation from the payment mapping decides which of them appear.
                        string apiURI = getWebServiceURI() + adaptorDataMapping.sourceURILocation.
                            Replace("{keyCustomerAccountID}", keyCustomerAccountID.Replace("'", "''")).
                            Replace("{recordType}", recordType).
                            Replace("{pageNumber}", pageNumber.ToString()).
                            Replace("{numberOfRecords}", numberOfRecords.ToString()).
                            Replace("{orderByClause}", orderByClause).
                            Replace("{limitClause}", limitClause).
                            Replace("{whereClause}", whereClause).
                            Replace("{recordsPerPage}", recordsPerPage.ToString()).
                            Replace("{pageOffset}", pageOffset.ToString());
                        JToken jsonSourceData = null;
                        setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "API URI: " + apiURI);
                        // Payments are fetched with the same environment property and by-ref
                        // actualURL as the other branches.
                        WebResultHTTPResponse resultAccount = getExportDataFromWebService(adaptorDataMapping, apiURI, "Customer Account Enquiry", properties.getAdaptorProperty("AccountRightEnvironment"), ref actualURL, out jsonSourceData);
                        // Only status 1 with JSON continues; otherwise the error path copies the
                        // response's status and message.
                        if (resultAccount.resultStatus == 1 && jsonSourceData != null)
                        {
                            // sourceTable selects the payment tokens. An empty match gives a
                            // successful reply with no payment records.
                            IEnumerable<JToken> tableData = jsonSourceData.SelectTokens(adaptorDataMapping.sourceTable);
                            // Counts each payment token for the field readers and the full-page
                            // test, starting again at zero on each pass.
                            int recordIndex = 0;
                            foreach (JToken packageRecord in tableData)
                            {
                                // PAYMENT DETAIL
                                paymentRecord = new ESDRecordCustomerAccountEnquiryPayment();

                                // Key Customer Account ID
                                paymentRecord.keyPaymentID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("keyPaymentID"), packageRecord, recordIndex);
                                // keyCustomerAccountID and paymentID are read for every token,
                                // before the keep test.
                                paymentRecord.keyCustomerAccountID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("keyCustomerAccountID"), packageRecord, recordIndex);
                                paymentRecord.paymentID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("paymentID"), packageRecord, recordIndex);
                                // Payments that lack a keyPaymentID or keyCustomerAccountID are
                                // dropped, but they still count toward a full page.
                                if (!String.IsNullOrWhiteSpace(paymentRecord.keyPaymentID) && !String.IsNullOrWhiteSpace(paymentRecord.keyCustomerAccountID))
                                {
                                    // Payments copy a smaller set of fields than orders or
                                    // invoices: account code, number, dates, references, amount,
                                    // currency and text fields, each only when mapped.
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("customerAccountCode"))
                                    {
                                        paymentRecord.customerAccountCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("customerAccountCode"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("paymentNumber"))
                                    {
                                        paymentRecord.paymentNumber = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("paymentNumber"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("creationDate"))
                                    {
                                        paymentRecord.creationDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(adaptorDataMapping.getDataMappingSourceField("creationDate"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("paymentDate"))
                                    {
                                        paymentRecord.paymentDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(adaptorDataMapping.getDataMappingSourceField("paymentDate"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("referenceKeyID"))
                                    {
                                        paymentRecord.referenceKeyID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("referenceKeyID"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("referenceType"))
                                    {
                                        paymentRecord.referenceType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("referenceType"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("customerReference"))
                                    {
                                        paymentRecord.customerReference = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("customerReference"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("referenceNumber"))
                                    {
                                        paymentRecord.referenceNumber = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("referenceNumber"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("totalAmount"))
                                    {
                                        // totalAmount is the one decimal field read for payments,
                                        // with decimal zero as the fallback argument.
                                        paymentRecord.totalAmount = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalAmount"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("currencyCode"))
                                    {
                                        paymentRecord.currencyCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("currencyCode"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("description"))
                                    {
                                        paymentRecord.description = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("description"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("language"))
                                    {
                                        paymentRecord.language = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("language"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("comment"))
                                    {
                                        paymentRecord.comment = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("comment"), packageRecord, recordIndex);
                                    }

                                    // Appends to the list shared across both passes.
                                    paymentRecordList.Add(paymentRecord);
                                }
                                recordIndex++;
                            }

                            // Request again if a full page was returned
                            if (recordIndex >= API_RECORDS_PER_PAGE)
                            {
                                // A full page, counted in tokens against API_RECORDS_PER_PAGE,
                                // asks for a second pass.
                                executeAPILoop = true;
                            }
                        }
                        else
                        {
                            // A failed payment request records its status and message, and
                            // clearing validParameters stops payment records from being published.
                            returnData.resultStatus = resultAccount.resultStatus;
                            returnData.message = resultAccount.message;
                            validParameters = false;
                        }

                        // Set the API loop false if this is not page 0
                        if (pageNumber == 0)
                        {
                            // From pageNumber 0, the second pass is sent with {pageNumber} as 1
                            // and the offset moved on by one page.
                            pageNumber++;
                            pageOffset += recordsPerPage;
                            // With numberOfRecords 15, the second pass sends "&$top=15&$skip=15".
                            limitClause = "&$top=" + recordsPerPage.ToString() + "&$skip=" + pageOffset.ToString();
                        }
                        else
                        {
                            // Calls that started on a numbered page stop after one request.
                            executeAPILoop = false;
                        }
                    }

                    // Included the file headers
                    if (validParameters)
                    {
                        // The dataFields list is built from the payment mapping's exportFieldMap.
                        configValues.Add("dataFields", generateColumnList(adaptorDataMapping.exportFieldMap));
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions end the payment branch with RESULT_ERROR_DATA_SOURCE_PROCESSING.
                    // The three assignments here do not read each other, so their order has no
                    // effect.
                    validParameters = false;
                    returnData.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, ex.Message);
                    returnData.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
            }

            // CREDIT
            if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT && adaptorDataMapping != null)
            {
                // Runs for RECORD_TYPE_CREDIT with the exportcustomeraccountrecordcredit mapping.
                // This block starts with its own if rather than continuing the else-if chain, so
                // its condition alone decides whether it runs. Like the payment branch, it has no
                // searchType options and no outstanding filter.
                creditRecordList = new List<ESDRecordCustomerAccountEnquiryCredit>();
                try
                {
                    string whereClause = "";
                    if (adaptorDataMapping.exportFieldMap.ContainsKey("creditDate"))
                    {
                        // record_where_credit_date_field supplies the date column, and the range
                        // is added only when creditDate is mapped.
                        whereClause = setRecordDateClause(beginDate, endDate, adaptorDataMapping.getMappingAllSourceField("record_where_credit_date_field")) + " ";
                    }

                    // KEY RECORD IDS
                    if (!String.IsNullOrWhiteSpace(keyRecordIDs) && adaptorDataMapping.exportFieldMap.ContainsKey("keyCreditID"))
                    {
                        // Credit key IDs are matched against the mapped keyCreditID field.
                        List<string> keyIDList = new List<string>();
                        string[] keyIDs = keyRecordIDs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string entry in keyIDs)
                        {
                            // With the input "c1, c2", the split gives "c1" and " c2". The leading
                            // space is not trimmed, so the second literal is guid' c2'.
                            string theEntry = "guid'" + System.Web.HttpUtility.UrlDecode(entry).Replace("'", "''") + "'";
                            keyIDList.Add(theEntry);
                        }
                        // Input made only of commas produces no literals, and this check then adds
                        // no key filter.
                        if (keyIDList.Count > 0)
                        {
                            // Joins the literals into one parenthesised OR chain on keyCreditID.
                            whereClause += " and (" + adaptorDataMapping.getDataMappingSourceField("keyCreditID") + " eq " + String.Join(" or " + adaptorDataMapping.getDataMappingSourceField("keyCreditID") + " eq ", keyIDList) + ") ";
                        }
                    }

                    // SEARCH BASIC
                    if (!String.IsNullOrWhiteSpace(searchString) && adaptorDataMapping.exportFieldMap.ContainsKey("creditNumber"))
                    {
                        // searchString alone drives credit searches, by substring on the mapped
                        // creditNumber field.
                        whereClause += " and substringof('" + searchString.Replace("'", "''") + "'," + adaptorDataMapping.getDataMappingSourceField("creditNumber").Replace(".", "/") + ") ";
                    }

                    string limitClause = "";
                    int pageOffset = 0;
                    int recordsPerPage = API_RECORDS_PER_PAGE;
                    if (numberOfRecords > 0)
                    {
                        if (pageNumber > 1)
                        {
                            // With pageNumber 2 and numberOfRecords 100, the offset is 100 and the
                            // clause becomes "&$top=100&$skip=100".
                            pageOffset = (pageNumber - 1) * numberOfRecords;
                        }
                        limitClause = "&$top=" + numberOfRecords.ToString() + "&$skip=" + pageOffset.ToString();
                        // The caller's page size replaces API_RECORDS_PER_PAGE for
                        // {recordsPerPage} and for the second-pass offset step.
                        recordsPerPage = numberOfRecords;
                    }

                    string orderByClause = "";
                    if (adaptorDataMapping.exportFieldMap.ContainsKey("creditDate"))
                    {
                        // Sorts credits newest first on the same source field the date filter
                        // uses, when creditDate is mapped.
                        orderByClause = "&$orderby=" + adaptorDataMapping.getMappingAllSourceField("record_where_credit_date_field") + " desc ";
                    }

                    // CALL AN API AND PROCESS
                    // This loop has the same limit of at most two requests, the second only from
                    // pageNumber 0 after a full first page.
                    while (executeAPILoop)
                    {
                        // Turned off on entry, so only a full page on a pageNumber 0 call can lead
                        // to another pass.
                        executeAPILoop = false;
                        // Builds the credit URI from the credit mapping's template; the page
                        // values change on a second pass.
                        string apiURI = getWebServiceURI() + adaptorDataMapping.sourceURILocation.
                            Replace("{keyCustomerAccountID}", keyCustomerAccountID.Replace("'", "''")).
                            Replace("{recordType}", recordType).
                            Replace("{pageNumber}", pageNumber.ToString()).
                            Replace("{numberOfRecords}", numberOfRecords.ToString()).
                            Replace("{orderByClause}", orderByClause).
                            Replace("{limitClause}", limitClause).
                            Replace("{whereClause}", whereClause).
                            Replace("{recordsPerPage}", recordsPerPage.ToString()).
                            Replace("{pageOffset}", pageOffset.ToString());
                        JToken jsonSourceData = null;
                        setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "API URI: " + apiURI);
                        // Fetches credit data with the same arguments as the other branches, apart
                        // from the mapping.
                        WebResultHTTPResponse resultAccount = getExportDataFromWebService(adaptorDataMapping, apiURI, "Customer Account Enquiry", properties.getAdaptorProperty("AccountRightEnvironment"), ref actualURL, out jsonSourceData);
                        // Status 1 with non-null JSON is required to read records; anything else
                        // takes the error path.
                        if (resultAccount.resultStatus == 1 && jsonSourceData != null)
                        {
                            // Credit tokens come from the sourceTable path; no match gives an
                            // empty, successful page.
                            IEnumerable<JToken> tableData = jsonSourceData.SelectTokens(adaptorDataMapping.sourceTable);
                            // Counts each credit token for the readers and the full-page test,
                            // restarting at zero on each pass.
                            int recordIndex = 0;
                            foreach (JToken packageRecord in tableData)
                            {
                                // CREDIT DETAIL
                                creditRecord = new ESDRecordCustomerAccountEnquiryCredit();

                                // Key Customer Account ID
                                creditRecord.keyCreditID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("keyCreditID"), packageRecord, recordIndex);
                                // The account ID and creditID are read for every token, before the
                                // keep test and without an exportFieldMap check.
                                creditRecord.keyCustomerAccountID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("keyCustomerAccountID"), packageRecord, recordIndex);
                                creditRecord.creditID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("creditID"), packageRecord, recordIndex);
                                // A credit is kept only when keyCreditID and keyCustomerAccountID
                                // are both non-blank.
                                if (!String.IsNullOrWhiteSpace(creditRecord.keyCreditID) && !String.IsNullOrWhiteSpace(creditRecord.keyCustomerAccountID))
                                {
                                    // Credit fields match the invoice set closely, but without
                                    // totalPaid, balance, delivery dates or freight fields, and
                                    // with appliedAmount added; each is copied only when mapped.
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("customerAccountCode"))
                                    {
                                        creditRecord.customerAccountCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("customerAccountCode"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("creditNumber"))
                                    {
                                        creditRecord.creditNumber = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("creditNumber"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("creationDate"))
                                    {
                                        creditRecord.creationDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(adaptorDataMapping.getDataMappingSourceField("creationDate"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("creditDate"))
                                    {
                                        creditRecord.creditDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(adaptorDataMapping.getDataMappingSourceField("creditDate"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("keyLocationID"))
                                    {
                                        creditRecord.keyLocationID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("keyLocationID"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("locationCode"))
                                    {
                                        creditRecord.locationCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("locationCode"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("locationLabel"))
                                    {
                                        creditRecord.locationLabel = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("locationLabel"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("locationType"))
                                    {
                                        creditRecord.locationType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("locationType"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("referenceKeyID"))
                                    {
                                        creditRecord.referenceKeyID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("referenceKeyID"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("referenceType"))
                                    {
                                        creditRecord.referenceType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("referenceType"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("referenceNumber"))
                                    {
                                        creditRecord.referenceNumber = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("referenceNumber"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("customerReference"))
                                    {
                                        creditRecord.customerReference = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("customerReference"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("salesRepCode"))
                                    {
                                        creditRecord.salesRepCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("salesRepCode"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("salesRepName"))
                                    {
                                        creditRecord.salesRepName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("salesRepName"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryContact"))
                                    {
                                        creditRecord.deliveryContact = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryContact"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryOrgName"))
                                    {
                                        creditRecord.deliveryOrgName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryOrgName"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryCountryCodeISO2"))
                                    {
                                        creditRecord.deliveryCountryCodeISO2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryCountryCodeISO2"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryCountryCodeISO3"))
                                    {
                                        creditRecord.deliveryCountryCodeISO3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryCountryCodeISO3"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryPostcode"))
                                    {
                                        creditRecord.deliveryPostcode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryPostcode"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryAddress1"))
                                    {
                                        creditRecord.deliveryAddress1 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryAddress1"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryAddress2"))
                                    {
                                        creditRecord.deliveryAddress2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryAddress2"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryAddress3"))
                                    {
                                        creditRecord.deliveryAddress3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryAddress3"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryStateProvince"))
                                    {
                                        creditRecord.deliveryStateProvince = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryStateProvince"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryCountry"))
                                    {
                                        creditRecord.deliveryCountry = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryCountry"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryPurchaseOrderCode"))
                                    {
                                        creditRecord.deliveryPurchaseOrderCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryPurchaseOrderCode"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("billingContact"))
                                    {
                                        creditRecord.billingContact = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("billingContact"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("billingOrgName"))
                                    {
                                        creditRecord.billingOrgName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("billingOrgName"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("billingCountryCodeISO2"))
                                    {
                                        creditRecord.billingCountryCodeISO2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("billingCountryCodeISO2"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("billingCountryCodeISO3"))
                                    {
                                        creditRecord.billingCountryCodeISO3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("billingCountryCodeISO3"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("billingPostcode"))
                                    {
                                        creditRecord.billingPostcode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("billingPostcode"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("billingAddress1"))
                                    {
                                        creditRecord.billingAddress1 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("billingAddress1"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("billingAddress2"))
                                    {
                                        creditRecord.billingAddress2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("billingAddress2"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("billingAddress3"))
                                    {
                                        creditRecord.billingAddress3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("billingAddress3"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("billingStateProvince"))
                                    {
                                        creditRecord.billingStateProvince = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("billingStateProvince"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("billingCountry"))
                                    {
                                        creditRecord.billingCountry = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("billingCountry"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("taxNumber"))
                                    {
                                        creditRecord.taxNumber = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("taxNumber"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("taxLabel"))
                                    {
                                        creditRecord.taxLabel = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("taxLabel"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("taxRate"))
                                    {
                                        creditRecord.taxRate = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("taxRate"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("totalExTax"))
                                    {
                                        creditRecord.totalExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalExTax"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("totalIncTax"))
                                    {
                                        creditRecord.totalIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalIncTax"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("totalTax"))
                                    {
                                        creditRecord.totalTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalTax"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("totalFreightIncTax"))
                                    {
                                        creditRecord.totalFreightIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalFreightIncTax"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("totalFreightExTax"))
                                    {
                                        creditRecord.totalFreightExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalFreightExTax"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("totalExtraChargesIncTax"))
                                    {
                                        creditRecord.totalExtraChargesIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalExtraChargesIncTax"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("totalExtraChargesExTax"))
                                    {
                                        creditRecord.totalExtraChargesExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalExtraChargesExTax"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("totalDiscountsIncTax"))
                                    {
                                        creditRecord.totalDiscountsIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalDiscountsIncTax"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("totalDiscountsExTax"))
                                    {
                                        creditRecord.totalDiscountsExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalDiscountsExTax"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("totalLeviesIncTax"))
                                    {
                                        creditRecord.totalLeviesIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalLeviesIncTax"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("totalLeviesExTax"))
                                    {
                                        creditRecord.totalLeviesExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalLeviesExTax"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("currencyCode"))
                                    {
                                        creditRecord.currencyCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("currencyCode"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("totalQuantity"))
                                    {
                                        creditRecord.totalQuantity = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalQuantity"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("appliedAmount"))
                                    {
                                        // appliedAmount is read only in the credit branch, as a
                                        // decimal with zero as the fallback argument.
                                        creditRecord.appliedAmount = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("appliedAmount"), packageRecord, recordIndex, Convert.ToDecimal(0.00));
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("description"))
                                    {
                                        creditRecord.description = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("description"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("language"))
                                    {
                                        creditRecord.language = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("language"), packageRecord, recordIndex);
                                    }
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("comment"))
                                    {
                                        creditRecord.comment = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("comment"), packageRecord, recordIndex);
                                    }

                                    // Appends to the credit list shared by both passes.
                                    creditRecordList.Add(creditRecord);
                                }
                                // Counts every token, kept or not, for the full-page check.
                                recordIndex++;
                            }

                            // Request again if a full page was returned
                            if (recordIndex >= API_RECORDS_PER_PAGE)
                            {
                                // A token count of API_RECORDS_PER_PAGE or more requests a second
                                // pass, which happens only when pageNumber is 0.
                                executeAPILoop = true;
                            }
                        }
                        else
                        {
                            // A failed credit request copies its status and message into
                            // returnData, and clearing validParameters withholds creditRecordList.
                            returnData.resultStatus = resultAccount.resultStatus;
                            returnData.message = resultAccount.message;
                            validParameters = false;
                        }

                        // Set the API loop false if this is not page 0
                        if (pageNumber == 0)
                        {
                            // Moves pageNumber from 0 to 1, so a second pass reports {pageNumber}
                            // as 1.
                            pageNumber++;
                            pageOffset += recordsPerPage;
                            // The offset moves by one page, and the rebuilt limit is what the next
                            // pass puts into the URI.
                            limitClause = "&$top=" + recordsPerPage.ToString() + "&$skip=" + pageOffset.ToString();
                        }
                        else
                        {
                            // A non-zero pageNumber ends the loop after this one request.
                            executeAPILoop = false;
                        }
                    }

                    // Included the file headers
                    if (validParameters)
                    {
                        // Adds the credit mapping's column list under dataFields when no request
                        // failed.
                        configValues.Add("dataFields", generateColumnList(adaptorDataMapping.exportFieldMap));
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions in the credit branch clear validParameters and report
                    // RESULT_ERROR_DATA_SOURCE_PROCESSING with ex.Message.
                    validParameters = false;
                    returnData.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, ex.Message);
                    returnData.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
            }

            // Set the return data if successful
            if (validParameters)
            {
                // Publishes the list for the requested type as an array. Each test also requires
                // that list to be non-null. When no branch ran for the recordType, no array is set
                // and totalDataRecords is not assigned here.
                if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE && invoiceRecordList != null)
                {
                    returnData.invoiceRecords = invoiceRecordList.ToArray();
                    // totalDataRecords is the number of records in this reply, both passes
                    // combined and after key filtering. It is not a count of all matching records
                    // on the service.
                    returnData.totalDataRecords = returnData.invoiceRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_TRANSACTION && transactionRecordList != null)
                {
                    returnData.transactionRecords = transactionRecordList.ToArray();
                    returnData.totalDataRecords = returnData.transactionRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE && orderSaleRecordList != null)
                {
                    // Order records are published under RECORD_LINE_TYPE_ORDER_SALE, the constant
                    // also used at the top to pick the order mapping.
                    returnData.orderSaleRecords = orderSaleRecordList.ToArray();
                    returnData.totalDataRecords = returnData.orderSaleRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER && backOrderRecordList != null)
                {
                    returnData.backOrderRecords = backOrderRecordList.ToArray();
                    returnData.totalDataRecords = returnData.backOrderRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT && paymentRecordList != null)
                {
                    returnData.paymentRecords = paymentRecordList.ToArray();
                    // The payment count equals the array length, so it only counts payments that
                    // passed the key test.
                    returnData.totalDataRecords = returnData.paymentRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT && creditRecordList != null)
                {
                    returnData.creditRecords = creditRecordList.ToArray();
                    // The credit count likewise equals the number of kept credit records.
                    returnData.totalDataRecords = returnData.creditRecords.Length;
                }

                // configs receives configValues, which holds dataFields when a branch completed
                // and is empty when no mapping was found.
                returnData.configs = configValues;
                // Success is set whenever validParameters is still true, including when no branch
                // ran.
                returnData.resultStatus = WebResultConstants.RESULT_SUCCESS;
                // The success message is built by setDataExportMessage with an empty detail text.
                returnData.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, "");
            }
            // On failure, returnData still holds the status and message set by the failing
            // response or by the catch, and this method has assigned no record array to it.
            return returnData;
        }

    }
}
