/*
 * Exports purchase orders for one supplier account from the accounting system's web API as a
 * Supplier Account Enquiry document, and also supplies two fixed helper documents.
 * getSupplierAccountRecords first picks the adaptor data mapping for the requested record type. It
 * then turns the date range, key IDs, search term and outstanding flag into an OData-style
 * condition string, plus $top/$skip and $orderby fragments, and substitutes all of them into the
 * mapping's URI template. Each JSON record in the response is read through the mapping's source
 * field names. The partial class supplies shared state and helpers such as adaptorDataMappingList,
 * properties, getExportDataFromWebService and setDataExportMessage. getSellUnits returns a
 * hard-coded EACH/PACK unit list without any request, and getMakers answers that makers are not
 * exported.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics.Eventing;
using System.IO.Compression;
using System.Linq;
using System.Web;
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace AdaptorMYOBAccountRight2016
{
    public partial class AdaptorMYOBAccountRight2016 : ConnectorLibrary.Adaptor
    {
        #region Get data functions

        /// <summary>
        /// A method to export records from the target system in the format of a Supplier Account Enquiry eStandards document.
        /// </summary>
        /// <param name="keySupplierAccountID">
        /// A string containing the identifier for the supplier that is the focus of this Supplier Account Enquiry.
        ///
        /// If no records are to be exported then specify the value 'NONE'.
        ///
        /// If all records of the <recordType> recordType are to be exported then specify the value 'ALL'.
        ///
        /// The value specified is from the <keySupplierID> element in a previous eStandards document such as an Supplier List document or a Query result document.
        /// </param>
        /// <param name="recordType">
        /// A string containing the filter type requested to provide a subset of all Supplier Account Enquiry contained in the Accounting System.
        ///
        /// Refer eStandards specifications for permitted values, except Adaptors may return records that are of a type that is not permitted in response to a request.
        /// </param>
        /// <param name="beginDate">
        /// A long integer in the format YYYYMMDD e.g. 20160927, representing the lower boundary for the transaction date range of orders to return.
        /// </param>
        /// <param name="endDate">
        /// A long integer in the format YYYYMMDD e.g. 20160927, representing the upper boundary for the transaction date range of orders to return.
        /// </param>
        /// <param name="pageNumber">
        /// The page number of the results.
        /// </param>
        /// <param name="numberOfRecords">
        /// The number of requested records per page of results.
        /// </param>
        /// <param name="outstandingRecords">
        /// A string containing the values: "true" or "false".
        ///
        /// If the parameter contains the value 'true' then the Adaptor should export all Supplier Account Enquiry records with a balance greater than zero.
        ///
        /// If the parameter is empty or contains the value 'false' then the Adaptor should export all records.
        /// </param>
        /// <param name="searchString">
        /// A string indicating the value to search for in a relevant field of the Supplier Account Enquiry record.
        /// </param>
        /// <param name="keyRecordIDs">
        /// A comma separated list of purchase order key identifiers to limit the exported records to. Can be specified as 'null' or ''.
        /// </param>
        /// <param name="searchType">
        /// A string indicating the data field to search in, if <searchString> is specified.
        ///
        /// The permitted values, which can be specified by the buyer in preference to a searchPath, are: "referenceRecordID", "invoiceID".
        ///
        /// If <searchType>="referenceRecordID" then export all records with an invoiceID containing the searchString value.
        ///
        /// If <searchType>="invoiceID" then export all records of the invoice reference type with a referenceNumber containing the searchString value.
        ///
        /// If <searchType>="" then export all orders with an orderNumber containing the searchString value.
        /// </param>
        /// <param name="orderByField">
        /// Not used by this adaptor.
        /// </param>
        /// <param name="orderByDirection">
        /// Not used by this adaptor.
        /// </param>
        ///
        /// <returns>
        /// The data records retrieved from the accounting system in the form of a Supplier Account Enquiry document.
        /// </returns>
        ///
        public override ESDocumentSupplierAccountEnquiry getSupplierAccountRecords(string keySupplierAccountID, string recordType, long beginDate, long endDate, int pageNumber, int numberOfRecords, string outstandingRecords, string searchString, string keyRecordIDs, string searchType, string orderByField, string orderByDirection)
        {
            // define result document
            ESDocumentSupplierAccountEnquiry esdSupplierAccountEnquiry = new ESDocumentSupplierAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 5, ""), null);
            // The result document above starts with an unknown-error status and no records. Each
            // failure path either keeps that status or overwrites it with a more specific one, and
            // only the compile step at the end marks it successful. The mapping stays null unless
            // recordType matches the order purchase constant and the mapping list holds the exact
            // "exportsupplieraccountrecordorderpurchase" entry.
            AdaptorDataMapping adaptorDataMapping = null;
            // Receives a single "dataFields" entry, and only after every page pass finished
            // without error. It is attached to the document in the compile step, so a failed
            // export returns no configs.
            Dictionary<string, string> resultDocumentConfigs = new Dictionary<string, string>();
            // Starts true and is cleared by an unmatched record type or missing mapping, by a
            // failed API response, or by any exception. It alone decides whether the collected
            // records and the success status are written into the result document.
            bool exportDataSuccess = true;
            // Passed by reference to getExportDataFromWebService on every request, so it holds
            // whatever that call last wrote into it. Nothing later in this method reads it.
            string webResponse = "";

            // define datasets
            List<ESDRecordSupplierAccountEnquiryOrderPurchase> orderPurchaseRecords = null;

            // Holds the record currently being filled. A fresh instance is created for each JSON
            // token before any field is set, so records already added to the list are never
            // changed by later tokens.
            ESDRecordSupplierAccountEnquiryOrderPurchase orderPurchaseRecord = null;

            // define dateTime base value
            DateTime dateTimeBase = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            // identify the correct adaptor mapping
            if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_ORDER_PURCHASE)
            {
                // Only the order purchase record type is handled, and the comparison uses the
                // Customer Account Enquiry constant for it. Any other recordType, or a mapping
                // list without this key, leaves adaptorDataMapping null, and the method returns
                // without contacting the API.
                if (this.adaptorDataMappingList.ContainsKey("exportsupplieraccountrecordorderpurchase"))
                {
                    // The mapping supplies everything the export depends on: the URI template in
                    // sourceURILocation, the JSON path to the record array in sourceTable, the
                    // exportFieldMap that switches each optional field and filter on, and the
                    // source field names used in both the conditions and the reads.
                    adaptorDataMapping = this.adaptorDataMappingList["exportsupplieraccountrecordorderpurchase"];
                }
            }

            // check for a valid adaptor mapping
            if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_ORDER_PURCHASE && adaptorDataMapping != null)
            {
                // Created only in the matched branch. It collects records across every page pass,
                // so it holds all pages read together. When the branch is not taken it stays null,
                // and the compile step is skipped anyway because exportDataSuccess is false.
                orderPurchaseRecords = new List<ESDRecordSupplierAccountEnquiryOrderPurchase>();

                // Any exception is caught below, whether it comes from building the clauses,
                // calling the API or reading a record field. Records gathered before the exception
                // are then not returned, because the catch clears exportDataSuccess.
                try
                {
                    // build filter clause for date range
                    string whereClause = "";

                    // Every fragment appended after this point begins with " and ", so the
                    // finished clause reads as one conjunction of OData conditions. When orderDate
                    // is not in exportFieldMap, no date condition is written and the string begins
                    // with that " and ".
                    if (adaptorDataMapping.exportFieldMap.ContainsKey("orderDate"))
                    {
                        // Date filtering depends on orderDate being exported, but the condition
                        // itself is built by setRecordDateClause from the mapping's
                        // "record_where_order_date_field" source field. beginDate and endDate keep
                        // their YYYYMMDD long form when they are passed in. The trailing space
                        // separates this condition from the next fragment.
                        whereClause = setRecordDateClause(beginDate, endDate, adaptorDataMapping.getMappingAllSourceField("record_where_order_date_field")) + " ";
                    }

                    // add key record values
                    if (!String.IsNullOrWhiteSpace(keyRecordIDs) && adaptorDataMapping.exportFieldMap.ContainsKey("keyOrderPurchaseID"))
                    {
                        // Holds one guid literal per usable key. If it ends up empty, the block
                        // adds no condition at all.
                        List<string> conditionStringList = new List<string>();

                        // RemoveEmptyEntries drops only zero-length segments, so "a,,b," yields
                        // two keys, while a segment made only of spaces is kept as a key.
                        string[] keyRecordIDList = keyRecordIDs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                        foreach (string key in keyRecordIDList)
                        {
                            // Keys are decoded one at a time after splitting, so an encoded comma
                            // inside a key (%2C) does not split it into two keys.
                            string value = HttpUtility.UrlDecode(key);
                            // Doubling single quotes is the OData string-literal escape. Each
                            // value is then wrapped as a guid literal, so the key must be in GUID
                            // form for the API to match it. Example: the key ab'c becomes
                            // guid'ab''c'.
                            value = "guid'" + value.Replace("'", "''") + "'";

                            conditionStringList.Add(value);
                        }

                        // Can be false even though keyRecordIDs is non-blank. A value made only of
                        // commas, such as ",,", produces no keys and therefore adds no condition.
                        if (conditionStringList.Count > 0)
                        {
                            // The separator repeats the field name and eq, so each key is compared
                            // on its own and the comparisons are ORed inside parentheses. Example:
                            // keys k1,k2 with source field F give " and (F eq guid'k1' or F eq
                            // guid'k2') ". The key field name is used here without the
                            // dot-to-slash replacement.
                            whereClause = whereClause + " and (" + adaptorDataMapping.getDataMappingSourceField("keyOrderPurchaseID") + " eq " + String.Join(" or " + adaptorDataMapping.getDataMappingSourceField("keyOrderPurchaseID") + " eq ", conditionStringList) + ") ";
                        }
                    }

                    // build API search clause for search term
                    if (!String.IsNullOrWhiteSpace(searchType))
                    {
                        // searchType is matched case-insensitively through ToLower. A non-blank
                        // searchType that is neither recognised value, or whose fields are not
                        // mapped, adds no search condition. Because the orderNumber search sits in
                        // the else branch, that default search is also skipped in this case.
                        if (searchType.ToLower() == "referencerecordid" && adaptorDataMapping.exportFieldMap.ContainsKey("invoiceID"))
                        {
                            // Builds substringof('term', path) against the invoiceID source field.
                            // Quotes in the term are doubled, a blank searchString becomes an
                            // empty literal, and dots in the field name become "/", the OData
                            // property path separator. Example: term O'Neil with field
                            // Invoice.Number gives " and substringof('O''Neil',Invoice/Number) ".
                            whereClause = whereClause + " and substringof('" + (!String.IsNullOrWhiteSpace(searchString) ? searchString.Replace("'", "''") : "")
                                                      + "'," + adaptorDataMapping.getDataMappingSourceField("invoiceID").Replace(".", "/") + ") ";
                        }
                        else if (searchType.ToLower() == "invoiceid" && adaptorDataMapping.exportFieldMap.ContainsKey("referenceNumber") && adaptorDataMapping.exportFieldMap.ContainsKey("referenceType"))
                        {
                            // Matches the term inside referenceNumber and also limits results to
                            // rows whose referenceType equals the invoice line type constant. Both
                            // fields must be in exportFieldMap for this branch to run. The
                            // referenceType field name is used without the dot replacement.
                            whereClause = whereClause + " and substringof('" + (!String.IsNullOrWhiteSpace(searchString) ? searchString.Replace("'", "''") : "")
                                                      + "'," + adaptorDataMapping.getDataMappingSourceField("referenceNumber").Replace(".", "/") + ") and "
                                                      + adaptorDataMapping.getDataMappingSourceField("referenceType") + " eq '" + ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_INVOICE + "' ";
                        }
                    }
                    else if (!String.IsNullOrWhiteSpace(searchString) && adaptorDataMapping.exportFieldMap.ContainsKey("orderNumber"))
                    {
                        // With no searchType, a non-blank term searches orderNumber, provided
                        // orderNumber is mapped. The term is escaped and the field path is
                        // converted in the same way as in the other search branches.
                        whereClause = whereClause + " and substringof('" + (!String.IsNullOrWhiteSpace(searchString) ? searchString.Replace("'", "''") : "")
                                                    + "'," + adaptorDataMapping.getDataMappingSourceField("orderNumber").Replace(".", "/") + ") ";
                    }

                    // build the API filter clause for outstanding only
                    if (!String.IsNullOrWhiteSpace(outstandingRecords) && outstandingRecords.ToUpper() == "TRUE" && !String.IsNullOrWhiteSpace(outstandingRecords) && adaptorDataMapping.exportFieldMap.ContainsKey("balance"))
                    {
                        // The value is compared to "TRUE" after ToUpper, so "true" and "True" both
                        // qualify. Any other value, or an unmapped balance field, keeps records of
                        // every balance. The condition uses the balance source field name as
                        // given, followed by gt 0.
                        whereClause = whereClause + " and " + adaptorDataMapping.getDataMappingSourceField("balance") + " gt 0 ";
                    }

                    // build pagination statements
                    string limitClause = "";
                    // pageOffset and recordsPerPage fill the {pageOffset} and {recordsPerPage}
                    // placeholders in the URI template as well as the limit fragment. Both can
                    // change between passes when the call starts with pageNumber 0.
                    int pageOffset = 0;
                    // Without a positive numberOfRecords, the page size falls back to
                    // API_RECORDS_PER_PAGE. The same constant is also the threshold that decides,
                    // after each pass, whether another page may follow.
                    int recordsPerPage = API_RECORDS_PER_PAGE;

                    if (numberOfRecords > 0)
                    {
                        if (pageNumber > 1)
                        {
                            // Pages 0 and 1 both start at offset 0. Example: pageNumber 3 with
                            // numberOfRecords 20 gives pageOffset 40, so the limit fragment
                            // becomes "&$top=20&$skip=40".
                            pageOffset = (pageNumber - 1) * numberOfRecords;
                        }

                        // $top and $skip are the OData page-size and offset options. Both this
                        // fragment and the order-by fragment start with "&", so the URI template
                        // must place them after an existing query parameter. With numberOfRecords
                        // at 0 or below, the first request sends no limit, starts at offset 0 and
                        // recordsPerPage keeps the API default.
                        limitClause = "&$top=" + numberOfRecords.ToString() + "&$skip=" + pageOffset.ToString();

                        // From here on, recordsPerPage equals the caller's page size. This is also
                        // the step by which the offset advances if a pageNumber 0 call goes on to
                        // a further pass.
                        recordsPerPage = numberOfRecords;
                    }

                    // Stays empty unless orderDate is mapped. Otherwise results are requested
                    // newest first.
                    string orderByClause = "";

                    if (adaptorDataMapping.exportFieldMap.ContainsKey("orderDate"))
                    {
                        // Sorts on the same "record_where_order_date_field" source field that the
                        // date filter uses, taken without the dot replacement. The trailing space
                        // is part of the fragment that is inserted into the URI.
                        orderByClause = "&$orderby=" + adaptorDataMapping.getMappingAllSourceField("record_where_order_date_field") + " desc ";
                    }


                    // execute API query and process results
                    bool loopThruAllPages = true;

                    // The request URI is rebuilt at the start of each pass from the current
                    // page offset and limit.
                    while (loopThruAllPages)
                    {
                        // The loop ends after this pass unless two things hold: the page comes
                        // back full, and the pageNumber 0 branch below leaves the flag set. A
                        // failed request leaves the flag false.
                        loopThruAllPages = false;

                        // build API query statement
                        string requestURI = getWebServiceURI() + adaptorDataMapping.sourceURILocation.Replace("{keySupplierAccountID}", keySupplierAccountID.Replace("'", "''"))
                                                                                                      .Replace("{recordType}", recordType)
                                                                                                      .Replace("{pageNumber}", pageNumber.ToString())
                                                                                                      .Replace("{numberOfRecords}", numberOfRecords.ToString())
                                                                                                      .Replace("{orderByClause}", orderByClause)
                                                                                                      .Replace("{limitClause}", limitClause)
                                                                                                      .Replace("{whereClause}", whereClause)
                                                                                                      .Replace("{recordsPerPage}", recordsPerPage.ToString())
                                                                                                      .Replace("{pageOffset}", pageOffset.ToString());

                        // get data from web service api
                        JToken jtokenData = null;

                        // submit request
                        setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 10, "API URI: " + requestURI);

                        // The URI above replaces each {placeholder} in the mapping's template with
                        // the matching value; placeholders missing from the template are simply
                        // not used. A null keySupplierAccountID makes its Replace throw, and the
                        // catch turns that into a processing error. The call passes the mapping,
                        // the URI and the AccountRightEnvironment adaptor property, and returns
                        // the parsed JSON through jtokenData.
                        WebResultHTTPResponse response = getExportDataFromWebService(adaptorDataMapping, requestURI, "Supplier Account Enquiry", properties.getAdaptorProperty("AccountRightEnvironment"), ref webResponse, out jtokenData);

                        // Records are read only when the response status is 1 and parsed JSON came
                        // back. Otherwise the else branch copies the response's status and message
                        // into the result document and fails the export.
                        if (response.resultStatus == 1 && jtokenData != null)
                        {
                            // read data source records
                            IEnumerable<JToken> jtokenDataRecords = jtokenData.SelectTokens(adaptorDataMapping.sourceTable);

                            // Counts every token on this page, including tokens dropped for
                            // missing keys, and is handed to each field reader along with the
                            // token. It restarts at 0 on every pass.
                            int recordCount = 0;

                            // SelectTokens evaluates sourceTable as a JSON path against the
                            // response. A path that matches nothing yields zero tokens, which
                            // leaves the page count at 0 and ends the loop.
                            foreach (JToken jtokenRecord in jtokenDataRecords)
                            {
                                // A new record for each token, so values read from one token never
                                // carry over to the next.
                                orderPurchaseRecord = new ESDRecordSupplierAccountEnquiryOrderPurchase();

                                // The two key fields and orderID are read for every token before
                                // the validity test below, whether or not exportFieldMap lists
                                // them.
                                orderPurchaseRecord.keyOrderPurchaseID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("keyOrderPurchaseID"), jtokenRecord, recordCount);
                                orderPurchaseRecord.keySupplierAccountID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("keySupplierAccountID"), jtokenRecord, recordCount);
                                // orderID is filled for every record but plays no part in deciding
                                // whether the record is kept.
                                orderPurchaseRecord.orderID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("orderID"), jtokenRecord, recordCount);

                                // A record is kept only when both keyOrderPurchaseID and
                                // keySupplierAccountID are non-blank. Other tokens still count
                                // toward recordCount but are not added to the list.
                                if (!String.IsNullOrWhiteSpace(orderPurchaseRecord.keyOrderPurchaseID) && !String.IsNullOrWhiteSpace(orderPurchaseRecord.keySupplierAccountID))
                                {
                                    // optional data items from adaptor mapping
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("supplierAccountCode"))
                                    {
                                        // Each optional field from here on is read only when
                                        // exportFieldMap contains its name; otherwise the property
                                        // keeps the record's default value. The source field name
                                        // comes from getDataMappingSourceField under that same
                                        // key.
                                        orderPurchaseRecord.supplierAccountCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("supplierAccountCode"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("orderNumber"))
                                    {
                                        // orderNumber is also the field searched by default when a
                                        // search term arrives without a searchType.
                                        orderPurchaseRecord.orderNumber = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("orderNumber"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("creationDate"))
                                    {
                                        // Date-type fields (creationDate, orderDate, dueDate, and
                                        // later expectedDeliveryDate and deliveredDate) are read
                                        // as long values through getRecordFieldValueLong rather
                                        // than as strings.
                                        orderPurchaseRecord.creationDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(adaptorDataMapping.getDataMappingSourceField("creationDate"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("orderDate"))
                                    {
                                        // Having orderDate in exportFieldMap also switches on the
                                        // date-range condition and the descending sort built
                                        // above, so removing it from the mapping changes both the
                                        // query and this output field.
                                        orderPurchaseRecord.orderDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(adaptorDataMapping.getDataMappingSourceField("orderDate"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("dueDate"))
                                    {
                                        orderPurchaseRecord.dueDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(adaptorDataMapping.getDataMappingSourceField("dueDate"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("keyLocationID"))
                                    {
                                        // Location fields are independent of each other. Mapping
                                        // keyLocationID does not fill locationCode, locationLabel
                                        // or locationType, and each of those needs its own mapping
                                        // entry.
                                        orderPurchaseRecord.keyLocationID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("keyLocationID"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("locationCode"))
                                    {
                                        orderPurchaseRecord.locationCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("locationCode"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("locationLabel"))
                                    {
                                        orderPurchaseRecord.locationLabel = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("locationLabel"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("locationType"))
                                    {
                                        orderPurchaseRecord.locationType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("locationType"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("referenceKeyID"))
                                    {
                                        orderPurchaseRecord.referenceKeyID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("referenceKeyID"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("referenceType"))
                                    {
                                        // referenceType is also the field that the "invoiceID"
                                        // search compares against the invoice line type constant.
                                        orderPurchaseRecord.referenceType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("referenceType"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("referenceNumber"))
                                    {
                                        // referenceNumber is the field the "invoiceID" search
                                        // matches the term inside.
                                        orderPurchaseRecord.referenceNumber = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("referenceNumber"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("purchaserCode"))
                                    {
                                        orderPurchaseRecord.purchaserCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("purchaserCode"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("purchaserName"))
                                    {
                                        orderPurchaseRecord.purchaserName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("purchaserName"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryContact"))
                                    {
                                        orderPurchaseRecord.deliveryContact = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryContact"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryOrgName"))
                                    {
                                        orderPurchaseRecord.deliveryOrgName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryOrgName"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryCountryCodeISO2"))
                                    {
                                        // The ISO2 and ISO3 delivery country codes are read from
                                        // separate mapped fields, so mapping one never fills the
                                        // other. The same holds for the billing codes further
                                        // down.
                                        orderPurchaseRecord.deliveryCountryCodeISO2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryCountryCodeISO2"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryCountryCodeISO3"))
                                    {
                                        orderPurchaseRecord.deliveryCountryCodeISO3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryCountryCodeISO3"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryPostcode"))
                                    {
                                        orderPurchaseRecord.deliveryPostcode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryPostcode"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryAddress1"))
                                    {
                                        orderPurchaseRecord.deliveryAddress1 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryAddress1"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryAddress2"))
                                    {
                                        orderPurchaseRecord.deliveryAddress2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryAddress2"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryAddress3"))
                                    {
                                        orderPurchaseRecord.deliveryAddress3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryAddress3"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryStateProvince"))
                                    {
                                        orderPurchaseRecord.deliveryStateProvince = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryStateProvince"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryPurchaseOrderCode"))
                                    {
                                        // Read as a plain string like the other delivery fields,
                                        // with no validation or trimming done here.
                                        orderPurchaseRecord.deliveryPurchaseOrderCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryPurchaseOrderCode"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("billingContact"))
                                    {
                                        orderPurchaseRecord.billingContact = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("billingContact"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("billingOrgName"))
                                    {
                                        orderPurchaseRecord.billingOrgName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("billingOrgName"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("billingCountryCodeISO2"))
                                    {
                                        orderPurchaseRecord.billingCountryCodeISO2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("billingCountryCodeISO2"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("billingCountryCodeISO3"))
                                    {
                                        orderPurchaseRecord.billingCountryCodeISO3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("billingCountryCodeISO3"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("billingPostcode"))
                                    {
                                        orderPurchaseRecord.billingPostcode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("billingPostcode"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveryCountry"))
                                    {
                                        // deliveryCountry is read among the billing fields. The
                                        // order of these reads has no effect, since each one
                                        // writes only its own property.
                                        orderPurchaseRecord.deliveryCountry = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("deliveryCountry"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("billingAddress1"))
                                    {
                                        orderPurchaseRecord.billingAddress1 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("billingAddress1"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("billingAddress2"))
                                    {
                                        orderPurchaseRecord.billingAddress2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("billingAddress2"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("billingAddress3"))
                                    {
                                        orderPurchaseRecord.billingAddress3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("billingAddress3"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("billingStateProvince"))
                                    {
                                        orderPurchaseRecord.billingStateProvince = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("billingStateProvince"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("billingCountry"))
                                    {
                                        orderPurchaseRecord.billingCountry = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("billingCountry"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("taxNumber"))
                                    {
                                        orderPurchaseRecord.taxNumber = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("taxNumber"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("taxLabel"))
                                    {
                                        orderPurchaseRecord.taxLabel = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("taxLabel"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("taxRate"))
                                    {
                                        // Decimal fields, from taxRate through totalQuantity, go
                                        // through getRecordFieldValueDecimal with a zero Decimal
                                        // as the final argument, unlike the string and long
                                        // readers, which take no such argument.
                                        orderPurchaseRecord.taxRate = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("taxRate"), jtokenRecord, recordCount, new Decimal(0));
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("totalExTax"))
                                    {
                                        orderPurchaseRecord.totalExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalExTax"), jtokenRecord, recordCount, new Decimal(0));
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("totalIncTax"))
                                    {
                                        orderPurchaseRecord.totalIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalIncTax"), jtokenRecord, recordCount, new Decimal(0));
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("totalTax"))
                                    {
                                        orderPurchaseRecord.totalTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalTax"), jtokenRecord, recordCount, new Decimal(0));
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("totalFreightIncTax"))
                                    {
                                        orderPurchaseRecord.totalFreightIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalFreightIncTax"), jtokenRecord, recordCount, new Decimal(0));
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("totalFreightExTax"))
                                    {
                                        orderPurchaseRecord.totalFreightExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalFreightExTax"), jtokenRecord, recordCount, new Decimal(0));
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("totalExtraChargesIncTax"))
                                    {
                                        orderPurchaseRecord.totalExtraChargesIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalExtraChargesIncTax"), jtokenRecord, recordCount, new Decimal(0));
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("totalExtraChargesExTax"))
                                    {
                                        orderPurchaseRecord.totalExtraChargesExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalExtraChargesExTax"), jtokenRecord, recordCount, new Decimal(0));
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("totalDiscountsIncTax"))
                                    {
                                        orderPurchaseRecord.totalDiscountsIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalDiscountsIncTax"), jtokenRecord, recordCount, new Decimal(0));
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("totalDiscountsExTax"))
                                    {
                                        orderPurchaseRecord.totalDiscountsExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalDiscountsExTax"), jtokenRecord, recordCount, new Decimal(0));
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("totalLeviesIncTax"))
                                    {
                                        orderPurchaseRecord.totalLeviesIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalLeviesIncTax"), jtokenRecord, recordCount, new Decimal(0));
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("totalLeviesExTax"))
                                    {
                                        orderPurchaseRecord.totalLeviesExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalLeviesExTax"), jtokenRecord, recordCount, new Decimal(0));
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("totalPaid"))
                                    {
                                        orderPurchaseRecord.totalPaid = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalPaid"), jtokenRecord, recordCount, new Decimal(0));
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("balance"))
                                    {
                                        // balance is also the field filtered with gt 0 when
                                        // outstandingRecords is "true", so the outstanding filter
                                        // only takes effect when balance is in exportFieldMap.
                                        orderPurchaseRecord.balance = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("balance"), jtokenRecord, recordCount, new Decimal(0));
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("currencyCode"))
                                    {
                                        // currencyCode is read as a string, separately from the
                                        // decimal totals, and is not used to convert any amount
                                        // here.
                                        orderPurchaseRecord.currencyCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("currencyCode"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("totalQuantity"))
                                    {
                                        orderPurchaseRecord.totalQuantity = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("totalQuantity"), jtokenRecord, recordCount, new Decimal(0));
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("description"))
                                    {
                                        orderPurchaseRecord.description = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("description"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("language"))
                                    {
                                        orderPurchaseRecord.language = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("language"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("comment"))
                                    {
                                        orderPurchaseRecord.comment = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("comment"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("expectedDeliveryDate"))
                                    {
                                        // Read with the long reader like the other date fields,
                                        // and only when expectedDeliveryDate is mapped.
                                        orderPurchaseRecord.expectedDeliveryDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(adaptorDataMapping.getDataMappingSourceField("expectedDeliveryDate"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("deliveredDate"))
                                    {
                                        orderPurchaseRecord.deliveredDate = UtilsDataParserWebServiceJSON.getRecordFieldValueLong(adaptorDataMapping.getDataMappingSourceField("deliveredDate"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("freightCarrierCode"))
                                    {
                                        // The freight carrier fields are all strings, each gated
                                        // by its own exportFieldMap entry.
                                        orderPurchaseRecord.freightCarrierCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("freightCarrierCode"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("freightCarrierName"))
                                    {
                                        orderPurchaseRecord.freightCarrierName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("freightCarrierName"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("freightSystemRefCode"))
                                    {
                                        orderPurchaseRecord.freightSystemRefCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("freightSystemRefCode"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("freightCarrierConsignCode"))
                                    {
                                        orderPurchaseRecord.freightCarrierConsignCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("freightCarrierConsignCode"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("freightCarrierTrackingCode"))
                                    {
                                        orderPurchaseRecord.freightCarrierTrackingCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("freightCarrierTrackingCode"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("freightCarrierServiceCode"))
                                    {
                                        orderPurchaseRecord.freightCarrierServiceCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("freightCarrierServiceCode"), jtokenRecord, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("freightCarrierAccountCode"))
                                    {
                                        orderPurchaseRecord.freightCarrierAccountCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("freightCarrierAccountCode"), jtokenRecord, recordCount);
                                    }

                                    // The kept record joins the list shared across all passes.
                                    orderPurchaseRecords.Add(orderPurchaseRecord);
                                }

                                // Incremented for kept and dropped tokens alike, so the page-full
                                // test below counts raw tokens.
                                recordCount++;
                            }

                            // A page is treated as possibly having a successor when its token
                            // count reaches API_RECORDS_PER_PAGE. The comparison uses that
                            // constant, not recordsPerPage, and counts dropped tokens too.
                            if (!(recordCount < API_RECORDS_PER_PAGE))
                            {
                                loopThruAllPages = true;
                            }
                        }
                        else
                        {
                            // The response's status and message replace the document's.
                            // loopThruAllPages is already false from the top of the pass, so no
                            // further page is requested, and records from earlier passes are not
                            // returned.
                            esdSupplierAccountEnquiry.resultStatus = response.resultStatus;
                            esdSupplierAccountEnquiry.message = response.message;
                            exportDataSuccess = false;
                        }

                        // Only a call that arrives with pageNumber 0 can continue: the number
                        // moves to 1, the offset grows by recordsPerPage and the limit fragment is
                        // rebuilt. Example: with numberOfRecords 0, the first URI carries no
                        // limit, and the next one carries $top and $skip both equal to
                        // API_RECORDS_PER_PAGE.
                        if (pageNumber == 0)
                        {
                            pageNumber++;
                            pageOffset += recordsPerPage;
                            limitClause = "&$top=" + recordsPerPage.ToString() + "&$skip=" + pageOffset.ToString();
                        }
                        else
                        {
                            // A nonzero page number ends the loop after this pass. Because the
                            // branch above sets pageNumber to 1, this else is also reached on the
                            // pass that follows a pageNumber 0 call.
                            loopThruAllPages = false;
                        }
                    }

                    if (exportDataSuccess)
                    {
                        // Lists the columns from every field in exportFieldMap, not only the
                        // fields that held values. It is recorded only when all passes succeeded.
                        resultDocumentConfigs.Add("dataFields", generateColumnList(adaptorDataMapping.exportFieldMap));
                    }
                }
                catch(Exception e)
                {
                    // The exception message becomes the document's message and the status becomes
                    // a data source processing error. Records collected so far are not attached,
                    // because exportDataSuccess turns false.
                    esdSupplierAccountEnquiry.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 4, e.Message);
                    esdSupplierAccountEnquiry.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                    exportDataSuccess = false;
                }
            }
            else
            {
                // An unmatched record type or missing mapping fails without any request. The
                // document keeps its initial unknown-error status and message, since nothing
                // overwrites them on this path.
                exportDataSuccess = false;
            }

            // compile document results
            if (exportDataSuccess)
            {
                // totalDataRecords counts only the records kept across all passes, not the tokens
                // read, so it can be lower than the number of rows the API returned.
                if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_ORDER_PURCHASE && orderPurchaseRecords != null)
                {
                    esdSupplierAccountEnquiry.orderPurchaseRecords = orderPurchaseRecords.ToArray();
                    esdSupplierAccountEnquiry.totalDataRecords = esdSupplierAccountEnquiry.orderPurchaseRecords.Length;
                }

                // Success replaces the initial unknown-error status and message, and the configs
                // carry the dataFields column list built after the loop.
                esdSupplierAccountEnquiry.configs = resultDocumentConfigs;
                esdSupplierAccountEnquiry.resultStatus = WebResultConstants.RESULT_SUCCESS;
                esdSupplierAccountEnquiry.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 1, "");
            }

            return esdSupplierAccountEnquiry;
        }



        #endregion


        #region Helper functions

        // a function to generate the units of measure, conversions and packsizes
        public override ESDocumentSellUnit getSellUnits()
        {
            // The starting document is replaced before returning. No mapping or data source is
            // consulted, so the result is always the two units defined here.
            ESDocumentSellUnit esdUnitsMeasure = new ESDocumentSellUnit(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Sell Units", 5, ""), new ESDRecordSellUnit[0]);

            List<ESDRecordSellUnit> unitsOfMeasureList = new List<ESDRecordSellUnit>();
            Dictionary<string, string> resultDocumentConfigs = new Dictionary<string, string>();

            ESDRecordSellUnit unitOfMeasure = new ESDRecordSellUnit();

            // EACH is the base unit, with id "1" and a baseQuantity of 1.
            unitOfMeasure.keySellUnitID = "1";
            unitOfMeasure.sellUnitCode = "EA";
            unitOfMeasure.sellUnitLabel = "EACH";
            unitOfMeasure.isBaseUnit = "Y";
            unitOfMeasure.baseQuantity = 1;

            unitsOfMeasureList.Add(unitOfMeasure);

            // PACK points to EACH through keySellUnitParentID "1". Its baseQuantity is never set,
            // so it keeps the record's default.
            unitOfMeasure = new ESDRecordSellUnit();
            unitOfMeasure.keySellUnitID = "2";
            unitOfMeasure.sellUnitCode = "PK";
            unitOfMeasure.sellUnitLabel = "PACK";
            unitOfMeasure.isBaseUnit = "N";
            unitOfMeasure.keySellUnitParentID = "1";

            unitsOfMeasureList.Add(unitOfMeasure);

            // Names the five fields exported. baseQuantity, although set on EACH, is not in the
            // list.
            resultDocumentConfigs.Add("dataFields", "keySellUnitID,sellUnitCode,sellUnitLabel,isBaseUnit,keySellUnitParentID");

            // Built with the success status, the two-unit array and the configs, replacing the
            // initial document.
            esdUnitsMeasure = new ESDocumentSellUnit(WebResultConstants.RESULT_SUCCESS, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Sell Units", 1, ""), unitsOfMeasureList.ToArray(), resultDocumentConfigs);

            return esdUnitsMeasure;
        }


        // a function to return the makers, which this adaptor does not support exporting
        public override ESDocumentMaker getMakers()
        {
            // This first document is replaced before return, and the local flag and mapping
            // declared next are not used afterwards.
            ESDocumentMaker esdMaker = new ESDocumentMaker(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Makers", 5, ""), new ESDRecordMaker[0]);

            bool exportDataSuccess = false;

            AdaptorDataMapping adaptorDataMapping = null;

            // Always returns this unknown-error document with an empty maker array and a message
            // saying the adaptor does not export this data. No mapping lookup or API request takes
            // place.
            esdMaker = new ESDocumentMaker(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Makers", 1, "Adaptor does not support exporting data."), new ESDRecordMaker[0]);

            return esdMaker;
        }


        #endregion
    }
}
