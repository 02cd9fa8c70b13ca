/*
 * Builds a customer account enquiry document for one record, chosen by account, record type and
 * record ID, and fills in its line items from the accounting web service. getCustomerAccountRecord
 * first picks an export data mapping for the record type from adaptorDataMappingList. It then
 * fetches the record header through getCustomerAccountRecords, requests line data from a URI built
 * from the mapping's template, and turns each JSON token matched by the mapping's sourceTable path
 * into a typed line record. The order sale, invoice, payment and credit branches follow the same
 * sequence and differ only in the line class and the fields they copy. A shared success flag
 * decides at the end whether the header and its lines, the configs and a success status go into
 * the returned document. If it does not, the document keeps whichever error status and message
 * were set along the way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorMYOBAccountRight2016 {
    public partial class AdaptorMYOBAccountRight2016 : Adaptor {


        /// <summary>
        /// Returns one of three results. If the header lookup failed or found nothing, the header
        /// enquiry is returned unchanged. On success, a document holds exactly one header record
        /// with its lines attached. Otherwise the document built below carries an error status and
        /// message. keyRecordID is used twice: URL-encoded as a filter for the header lookup, and
        /// substituted into the line URI template.
        /// </summary>
        public override ESDocumentCustomerAccountEnquiry getCustomerAccountRecord(string keyCustomerAccountID, string recordType, string keyRecordID) {
            
            // Starts as an unknown-error result with message code 5 and no records. These values
            // reach the caller unchanged when the record type matches none of the branches or no
            // line mapping exists, because nothing later overwrites them on that path.
            ESDocumentCustomerAccountEnquiry esDocCustomerAccount = new ESDocumentCustomerAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 5, ""), null);
            // Stays null unless a line mapping exists for the requested record type. Every branch
            // below requires it to be non-null, so a missing mapping falls through to the final
            // else and fails the call.
            AdaptorDataMapping exportFieldDataMapping = null;
            // Cleared by a failed line request, by an unmatched record type or mapping, or by any
            // exception. It alone gates the final block that publishes the records, the configs
            // and the success status.
            bool success = true;
            // Receives a single dataFields entry from whichever branch succeeds. Dictionary.Add
            // throws on a duplicate key, but only one branch can run per call, so the key is added
            // at most once.
            Dictionary<string, string> configs = new Dictionary<string, string>();
            Dictionary<string, int> configCounts = new Dictionary<string, int>();
            //account records
            List<ESDRecordCustomerAccountEnquiryOrderSale> recordsOrderSale = null;
            // The header record taken from the header lookup. Its lines array is assigned only
            // after the line requests succeed, so on failure it never reaches the returned
            // document.
            ESDRecordCustomerAccountEnquiryOrderSale recordOrderSale = null;

            //account records
            List<ESDRecordCustomerAccountEnquiryOrderSaleLine> recordLinesOrderSale = null;
            // Rebuilt for every JSON line token before its fields are copied, so each entry added
            // to the list is a separate line object.
            ESDRecordCustomerAccountEnquiryOrderSaleLine recordLineOrderSale = null;

            //account records
            List<ESDRecordCustomerAccountEnquiryInvoice> recordsInvoice = null;
            // Invoice header. It follows the same rule as the order sale header: lines are
            // attached only on success.
            ESDRecordCustomerAccountEnquiryInvoice recordInvoice = null;

            //account records
            List<ESDRecordCustomerAccountEnquiryInvoiceLine> recordLinesInvoice = null;
            // Invoice line, created afresh for each token in the invoice branch.
            ESDRecordCustomerAccountEnquiryInvoiceLine recordLineInvoice = null;

            //account records
            List<ESDRecordCustomerAccountEnquiryPayment> recordsPayment = null;
            // Payment header. Its lines array is set only when every payment line request
            // succeeded.
            ESDRecordCustomerAccountEnquiryPayment recordPayment = null;

            //account records
            List<ESDRecordCustomerAccountEnquiryPaymentLine> recordLinesPayment = null;
            // Payment line, created afresh for each token in the payment branch.
            ESDRecordCustomerAccountEnquiryPaymentLine recordLinePayment = null;

            //account records
            List<ESDRecordCustomerAccountEnquiryCredit> recordsCredit = null;
            // Credit header. Its lines array is set only when every credit line request succeeded.
            ESDRecordCustomerAccountEnquiryCredit recordCredit = null;

            //account records
            List<ESDRecordCustomerAccountEnquiryCreditLine> recordLinesCredit = null;
            // Credit line, created afresh for each token in the credit branch.
            ESDRecordCustomerAccountEnquiryCreditLine recordLineCredit = null;

            DateTime initialJan1st1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            // Passed by ref to every getExportDataFromWebService call below, so all line requests
            // in one call share and extend the same log string.
            string adaptorWebTransactionLog = "";
            // The record type picks the line mapping. Keys are built from
            // exportcustomeraccountrecord, the type and line; an invoice, for example, looks up
            // exportcustomeraccountrecordinvoiceline. A type that matches none of the four
            // constants leaves the mapping null.
            if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_ORDER_SALE) {
                //order sale data mapping
                if (adaptorDataMappingList.ContainsKey("exportcustomeraccountrecordordersaleline")) {
                    // ContainsKey is checked before indexing because the indexer would throw
                    // KeyNotFoundException for a missing key.
                    exportFieldDataMapping = adaptorDataMappingList["exportcustomeraccountrecordordersaleline"];
                }
            }else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE) {
                //invoice data mapping
                if (adaptorDataMappingList.ContainsKey("exportcustomeraccountrecordinvoiceline")) {
                    // Same guarded lookup, for the invoice line mapping.
                    exportFieldDataMapping = adaptorDataMappingList["exportcustomeraccountrecordinvoiceline"];
                }
            } else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT) {
                //payment data mapping
                if (adaptorDataMappingList.ContainsKey("exportcustomeraccountrecordpaymentline")) {
                    // Same guarded lookup, for the payment line mapping.
                    exportFieldDataMapping = adaptorDataMappingList["exportcustomeraccountrecordpaymentline"];
                }
            } else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT) {
                //credit data mapping
                if (adaptorDataMappingList.ContainsKey("exportcustomeraccountrecordcreditline")) {
                    // Same guarded lookup, for the credit line mapping.
                    exportFieldDataMapping = adaptorDataMappingList["exportcustomeraccountrecordcreditline"];
                }
            }
            
            
            // Any exception from the four branches lands in the catch below. That covers the
            // header lookup, the web request, JSON path evaluation, field parsing and configs.Add.
            // Each is reported as a connector configuration error.
            try {

                // The branches compare recordType with literal names, while the mapping lookup
                // above uses the ESDocumentCustomerAccountEnquiry constants. A branch runs only
                // when its literal matches and a mapping was found.
                if (recordType == "ORDER_SALE" && exportFieldDataMapping != null) {

                    

                    // Pages are numbered from 1, so the first line request uses page number 1 and
                    // offset 0.
                    int recordPage = 1;

                    // Reuses the list method to fetch the header. The four numeric filters are 0,
                    // the other arguments are "false" and empty strings, and the record ID is
                    // URL-encoded, so characters such as spaces or ampersands are escaped in that
                    // query.
                    ESDocumentCustomerAccountEnquiry returnCustomerAccountEnquiry = getCustomerAccountRecords(keyCustomerAccountID, recordType, 0, 0, 0, 0, "false", "", HttpUtility.UrlEncode(keyRecordID), "");
                    // A failed header lookup, or zero order sale records, ends the call here and
                    // returns that enquiry as it is, with its own status and message. Only with at
                    // least one record is index 0 safe to read below.
                    if (returnCustomerAccountEnquiry.resultStatus != WebResultConstants.RESULT_SUCCESS || returnCustomerAccountEnquiry.orderSaleRecords.Length < 1) {

                        // The caller receives the header enquiry's own document, not
                        // esDocCustomerAccount, so none of the line mapping work happens on this
                        // path.
                        return returnCustomerAccountEnquiry;
                    }
                    // Both lists are created only after the header check passes. A null
                    // recordsOrderSale later therefore means this branch never got this far.
                    recordsOrderSale = new List<ESDRecordCustomerAccountEnquiryOrderSale>();
                    recordLinesOrderSale = new List<ESDRecordCustomerAccountEnquiryOrderSaleLine>();
                    // Only the first returned header is kept, even if the lookup matched several
                    // records. The final document therefore holds exactly one order sale record.
                    recordOrderSale = returnCustomerAccountEnquiry.orderSaleRecords[0];
                    recordsOrderSale.Add(recordOrderSale);

                   
                    // The loop flag is set to true so the loop body runs at least once. Each pass
                    // clears it at the top, so the loop continues only if something in the pass
                    // sets it again.
                    bool exportRecordsOrderSale = true;
                    while (exportRecordsOrderSale) {
                        exportRecordsOrderSale = false;

                        // Filled through the out parameter of getExportDataFromWebService with the
                        // parsed response. If it stays null, the status check below treats the
                        // page as failed even when the HTTP status looks fine.
                        JToken jRecordLineOrderSale = null;

                        // The page size comes from API_RECORDS_PER_PAGE and is substituted into
                        // the {recordsPerPage} placeholder.
                        int recordsPerPage = API_RECORDS_PER_PAGE;
                        // Counts the records that come before this page. Page 1 gives 0; with a
                        // page size of, say, 50, page 3 would give (3 - 1) * 50 = 100.
                        int pageOffset = ((recordPage - 1) * API_RECORDS_PER_PAGE);

                        // sourceURILocation is a template. Each placeholder is replaced by
                        // ordinal, case-sensitive String.Replace, and the result is appended to
                        // the service base URI. A template may use the offset form, the page
                        // number form, or neither; placeholders it lacks are simply skipped. On
                        // the first request {pageNumber} becomes 1 and {pageOffset} becomes 0.
                        string uri = getWebServiceURI() + exportFieldDataMapping.sourceURILocation.Replace("{keyCustomerAccountID}", keyCustomerAccountID).Replace("{recordType}", recordType).Replace("{keyRecordID}", keyRecordID).Replace("{recordsPerPage}", recordsPerPage.ToString()).Replace("{pageOffset}", pageOffset.ToString()).Replace("{pageNumber}", recordPage.ToString());

                        //clear the messages - to display the results of this request only
                        Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "API URI: " + uri);

                        // Sends the request using the AccountRightEnvironment adaptor property and
                        // the order sale line mapping. It returns the HTTP outcome, and the parsed
                        // JSON body arrives separately through jRecordLineOrderSale.
                        WebResultHTTPResponse recordsResultsPage = getExportDataFromWebService(exportFieldDataMapping, uri, "Customer Account Enquiry", properties.getAdaptorProperty("AccountRightEnvironment"), ref adaptorWebTransactionLog, out jRecordLineOrderSale);
                        // Status 1 together with a parsed body is the only path that reads lines.
                        // Any other status, or a null body, goes to the else branch and fails the
                        // whole call.
                        if (recordsResultsPage.resultStatus == 1 && jRecordLineOrderSale != null) {
                            // sourceTable is a JSON path evaluated by Newtonsoft's SelectTokens.
                            // Each matching token becomes one line, in document order. A path that
                            // matches nothing yields zero lines, not an error, so the header is
                            // returned with an empty lines array.
                            IEnumerable<JToken> jRecordsLineOrderSale = jRecordLineOrderSale.SelectTokens(exportFieldDataMapping.sourceTable);

                            // Counts the lines on this page. It is passed as the index argument to
                            // every field read and compared with the page size after the loop.
                            int recordLinesOrderSaleCount = 0;
                           
                            // Each field is copied only if the export field map contains its name.
                            // Fields left out of the map keep the default value of a new line
                            // record, so the mapping configuration alone controls which columns
                            // are filled.
                            foreach (JToken jRecordRecordLineOrderSale in jRecordsLineOrderSale) {
                                //fill the data fields with the data from the sale order line 
                                recordLineOrderSale = new ESDRecordCustomerAccountEnquiryOrderSaleLine();
                                //fill the keyOrderSaleLineID
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("keyOrderSaleLineID")) {
                                    // The mapping's source field for keyOrderSaleLineID is fetched
                                    // with getDataMappingSourceField and read as a string from the
                                    // current token, passing the line's index on this page.
                                    recordLineOrderSale.keyOrderSaleLineID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("keyOrderSaleLineID"), jRecordRecordLineOrderSale, recordLinesOrderSaleCount);
                                }
                                //fill the description
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("description")) {
                                    // Text fields such as description use the same string read:
                                    // the mapped source field, the current token and the
                                    // page-relative index.
                                    recordLineOrderSale.description = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("description"), jRecordRecordLineOrderSale, recordLinesOrderSaleCount);
                                }
                                //fill the currencyCode
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("currencyCode")) {
                                    // currencyCode is taken per line from the mapped source, not
                                    // from the header record.
                                    recordLineOrderSale.currencyCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("currencyCode"), jRecordRecordLineOrderSale, recordLinesOrderSaleCount);
                                }
                                //fill the lineItemCode
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("lineItemCode")) {
                                    recordLineOrderSale.lineItemCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("lineItemCode"), jRecordRecordLineOrderSale, recordLinesOrderSaleCount);
                                }
                                //fill the lineItemID
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("lineItemID")) {
                                    // lineItemID and lineItemCode are separate mapped fields, so a
                                    // mapping may fill either one, both or neither.
                                    recordLineOrderSale.lineItemID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("lineItemID"), jRecordRecordLineOrderSale, recordLinesOrderSaleCount);
                                }
                                //fill the lineType
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("lineType")) {
                                    recordLineOrderSale.lineType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("lineType"), jRecordRecordLineOrderSale, recordLinesOrderSaleCount);
                                }
                                //fill the locationCode
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("locationCode")) {
                                    recordLineOrderSale.locationCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("locationCode"), jRecordRecordLineOrderSale, recordLinesOrderSaleCount);
                                }
                                //fill the keyLocationID
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("keyLocationID")) {
                                    // locationCode and keyLocationID are independent map entries,
                                    // each read from its own mapped source field.
                                    recordLineOrderSale.keyLocationID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("keyLocationID"), jRecordRecordLineOrderSale, recordLinesOrderSaleCount);
                                }
                                //fill the quantityBackordered
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("quantityBackordered")) {
                                    // Quantities and prices are read as decimals. Each decimal
                                    // read passes decimal.Zero as an extra last argument, which
                                    // the string reads do not have.
                                    recordLineOrderSale.quantityBackordered = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(exportFieldDataMapping.getDataMappingSourceField("quantityBackordered"), jRecordRecordLineOrderSale, recordLinesOrderSaleCount, decimal.Zero);
                                }
                                //fill the quantityDelivered
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("quantityDelivered")) {
                                    recordLineOrderSale.quantityDelivered = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(exportFieldDataMapping.getDataMappingSourceField("quantityDelivered"), jRecordRecordLineOrderSale, recordLinesOrderSaleCount, decimal.Zero);
                                }
                                //fill the quantityOrdered
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("quantityOrdered")) {
                                    // The ordered, delivered and backordered quantities are three
                                    // separate mapped decimals. The code does not check that they
                                    // agree with each other.
                                    recordLineOrderSale.quantityOrdered = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(exportFieldDataMapping.getDataMappingSourceField("quantityOrdered"), jRecordRecordLineOrderSale, recordLinesOrderSaleCount, decimal.Zero);
                                }
                                //fill the taxCode
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("taxCode")) {
                                    recordLineOrderSale.taxCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("taxCode"), jRecordRecordLineOrderSale, recordLinesOrderSaleCount);
                                }
                                //fill the totalPriceExTax
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("totalPriceExTax")) {
                                    // The ex-tax, inc-tax and tax totals are each read from their
                                    // own mapped field. None is derived from the others, so a
                                    // mapping that omits one leaves it at its default.
                                    recordLineOrderSale.totalPriceExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(exportFieldDataMapping.getDataMappingSourceField("totalPriceExTax"), jRecordRecordLineOrderSale, recordLinesOrderSaleCount, decimal.Zero);
                                }
                                //fill the totalPriceIncTax
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("totalPriceIncTax")) {
                                    recordLineOrderSale.totalPriceIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(exportFieldDataMapping.getDataMappingSourceField("totalPriceIncTax"), jRecordRecordLineOrderSale, recordLinesOrderSaleCount, decimal.Zero);
                                }
                                //fill the totalPriceTax
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("totalPriceTax")) {
                                    recordLineOrderSale.totalPriceTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(exportFieldDataMapping.getDataMappingSourceField("totalPriceTax"), jRecordRecordLineOrderSale, recordLinesOrderSaleCount, decimal.Zero);
                                }
                                //fill the unit
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("unit")) {
                                    recordLineOrderSale.unit = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("unit"), jRecordRecordLineOrderSale, recordLinesOrderSaleCount);
                                }
                                //fill the priceExTax
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("priceExTax")) {
                                    // The unit prices are read independently in the same way, not
                                    // computed from the totals or the quantities.
                                    recordLineOrderSale.priceExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(exportFieldDataMapping.getDataMappingSourceField("priceExTax"), jRecordRecordLineOrderSale, recordLinesOrderSaleCount, decimal.Zero);
                                }
                                //priceIncTax
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("priceIncTax")) {
                                    recordLineOrderSale.priceIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(exportFieldDataMapping.getDataMappingSourceField("priceIncTax"), jRecordRecordLineOrderSale, recordLinesOrderSaleCount, decimal.Zero);
                                }
                                //priceTax
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("priceTax")) {
                                    recordLineOrderSale.priceTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(exportFieldDataMapping.getDataMappingSourceField("priceTax"), jRecordRecordLineOrderSale, recordLinesOrderSaleCount, decimal.Zero);
                                }
                                //fill the language
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("language")) {
                                    recordLineOrderSale.language = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("language"), jRecordRecordLineOrderSale, recordLinesOrderSaleCount);
                                }
                                //fill the referenceLineCode
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("referenceLineCode")) {
                                    // The reference line fields are copied as strings only when
                                    // present in the map, like every other field.
                                    recordLineOrderSale.referenceLineCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("referenceLineCode"), jRecordRecordLineOrderSale, recordLinesOrderSaleCount);
                                }
                                //fill the referenceLineItemCode
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("referenceLineItemCode")) {
                                    recordLineOrderSale.referenceLineItemCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("referenceLineItemCode"), jRecordRecordLineOrderSale, recordLinesOrderSaleCount);
                                }

                                // Lines are appended in the order the tokens were returned, so the
                                // lines array keeps the source order.
                                recordLinesOrderSale.Add(recordLineOrderSale);

                                // Incremented after the Add, so the first line on each page is
                                // read with index 0.
                                recordLinesOrderSaleCount++;
                            }
                            //make sure all the records have been extracted and not just the number of page size
                            if (recordLinesOrderSaleCount >= API_RECORDS_PER_PAGE) {
                                    exportRecordsOrderSale = true;
                            }
                        }else {
                            //setup the failure result
                            esDocCustomerAccount.resultStatus = recordsResultsPage.resultStatus;
                            esDocCustomerAccount.message = recordsResultsPage.message;
                            
                            //fail adaptor export
                            success = false;
                        }
                        if (recordPage == 0) {
                            recordPage++;
                        } else {
                            exportRecordsOrderSale = false;
                        }
                    }
                    
                    // On success the column list generated from the export field map is recorded
                    // under dataFields, and the collected lines are attached to the header record
                    // as an array.
                    if(success) {
                        //fill export configuration
                        configs.Add("dataFields", generateColumnList(exportFieldDataMapping.exportFieldMap));
                        //fill the lines array
                        recordOrderSale.lines = recordLinesOrderSale.ToArray();
                    }

                }else if (recordType == "INVOICE" && exportFieldDataMapping != null) {



                    // The invoice branch repeats the order sale sequence: header lookup, line
                    // request from the URI template, then field copying. It differs only in the
                    // record arrays and line class it uses.
                    int recordPage = 1;

                    // Same header lookup as the order sale branch, with the record ID URL-encoded
                    // and every other filter left at its empty or zero value.
                    ESDocumentCustomerAccountEnquiry returnCustomerAccountEnquiry = getCustomerAccountRecords(keyCustomerAccountID, recordType, 0, 0, 0, 0, "false", "", HttpUtility.UrlEncode(keyRecordID), "");
                    // Here invoiceRecords is the array checked. A failed lookup, or an empty
                    // array, returns that enquiry directly without any line request.
                    if (returnCustomerAccountEnquiry.resultStatus != WebResultConstants.RESULT_SUCCESS || returnCustomerAccountEnquiry.invoiceRecords.Length < 1) {

                        return returnCustomerAccountEnquiry;
                    }
                    recordsInvoice = new List<ESDRecordCustomerAccountEnquiryInvoice>();
                    recordLinesInvoice = new List<ESDRecordCustomerAccountEnquiryInvoiceLine>();
                    // Only the first invoice header is kept, so totalDataRecords ends up as 1 on
                    // success.
                    recordInvoice = returnCustomerAccountEnquiry.invoiceRecords[0];
                    recordsInvoice.Add(recordInvoice);


                    // Loop control works as in the order sale branch: the flag is cleared at the
                    // start of each pass.
                    bool exportRecordsInvoice = true;
                    while (exportRecordsInvoice) {
                        exportRecordsInvoice = false;

                        JToken jRecordLineInvoice = null;

                        int recordsPerPage = API_RECORDS_PER_PAGE;
                        // Page 1 again gives offset 0. The offset grows by one page size per page
                        // number.
                        int pageOffset = ((recordPage - 1) * API_RECORDS_PER_PAGE);

                        // The invoice line mapping's own template is filled with the same six
                        // placeholders, so invoice lines may come from a different endpoint than
                        // order sale lines.
                        string uri = getWebServiceURI() + exportFieldDataMapping.sourceURILocation.Replace("{keyCustomerAccountID}", keyCustomerAccountID).Replace("{recordType}", recordType).Replace("{keyRecordID}", keyRecordID).Replace("{recordsPerPage}", recordsPerPage.ToString()).Replace("{pageOffset}", pageOffset.ToString()).Replace("{pageNumber}", recordPage.ToString());

                        //clear the messages - to display the results of this request only
                        Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "API URI: " + uri);

                        // The parsed invoice line body arrives in jRecordLineInvoice. The shared
                        // transaction log string is extended by ref.
                        WebResultHTTPResponse recordsResultsPage = getExportDataFromWebService(exportFieldDataMapping, uri, "Customer Account Enquiry", properties.getAdaptorProperty("AccountRightEnvironment"), ref adaptorWebTransactionLog, out jRecordLineInvoice);
                        if (recordsResultsPage.resultStatus == 1 && jRecordLineInvoice != null) {
                            // The mapping's JSON path selects the invoice line tokens. No match
                            // means an invoice with an empty lines array.
                            IEnumerable<JToken> jRecordsLineInvoice = jRecordLineInvoice.SelectTokens(exportFieldDataMapping.sourceTable);

                            int recordLinesInvoiceCount = 0;


                            // Invoice lines copy the same field set as order sale lines, keyed by
                            // keyInvoiceLineID instead of keyOrderSaleLineID. Each field is still
                            // gated by the export map.
                            foreach (JToken jRecordRecordLineInvoice in jRecordsLineInvoice) {
                                //fill the data fields with the data from the invoice line 
                                recordLineInvoice = new ESDRecordCustomerAccountEnquiryInvoiceLine();
                                //fill the keyInvoiceLineID
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("keyInvoiceLineID")) {
                                    recordLineInvoice.keyInvoiceLineID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("keyInvoiceLineID"), jRecordRecordLineInvoice, recordLinesInvoiceCount);
                                }
                                //fill the description
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("description")) {
                                    recordLineInvoice.description = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("description"), jRecordRecordLineInvoice, recordLinesInvoiceCount);
                                }
                                //fill the currencyCode
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("currencyCode")) {
                                    recordLineInvoice.currencyCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("currencyCode"), jRecordRecordLineInvoice, recordLinesInvoiceCount);
                                }
                                //fill the lineItemCode
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("lineItemCode")) {
                                    recordLineInvoice.lineItemCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("lineItemCode"), jRecordRecordLineInvoice, recordLinesInvoiceCount);
                                }
                                //fill the lineItemID
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("lineItemID")) {
                                    recordLineInvoice.lineItemID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("lineItemID"), jRecordRecordLineInvoice, recordLinesInvoiceCount);
                                }
                                //fill the lineType
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("lineType")) {
                                    recordLineInvoice.lineType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("lineType"), jRecordRecordLineInvoice, recordLinesInvoiceCount);
                                }
                                //fill the locationCode
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("locationCode")) {
                                    recordLineInvoice.locationCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("locationCode"), jRecordRecordLineInvoice, recordLinesInvoiceCount);
                                }
                                //fill the keyLocationID
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("keyLocationID")) {
                                    recordLineInvoice.keyLocationID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("keyLocationID"), jRecordRecordLineInvoice, recordLinesInvoiceCount);
                                }
                                //fill the quantityBackordered
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("quantityBackordered")) {
                                    // The three quantities on an invoice line are read
                                    // independently, with decimal.Zero passed to each decimal
                                    // read.
                                    recordLineInvoice.quantityBackordered = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(exportFieldDataMapping.getDataMappingSourceField("quantityBackordered"), jRecordRecordLineInvoice, recordLinesInvoiceCount, decimal.Zero);
                                }
                                //fill the quantityDelivered
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("quantityDelivered")) {
                                    recordLineInvoice.quantityDelivered = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(exportFieldDataMapping.getDataMappingSourceField("quantityDelivered"), jRecordRecordLineInvoice, recordLinesInvoiceCount, decimal.Zero);
                                }
                                //fill the quantityOrdered
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("quantityOrdered")) {
                                    recordLineInvoice.quantityOrdered = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(exportFieldDataMapping.getDataMappingSourceField("quantityOrdered"), jRecordRecordLineInvoice, recordLinesInvoiceCount, decimal.Zero);
                                }
                                //fill the taxCode
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("taxCode")) {
                                    recordLineInvoice.taxCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("taxCode"), jRecordRecordLineInvoice, recordLinesInvoiceCount);
                                }
                                //fill the totalPriceExTax
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("totalPriceExTax")) {
                                    // The invoice totals and unit prices are each taken from their
                                    // own mapped field, not computed.
                                    recordLineInvoice.totalPriceExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(exportFieldDataMapping.getDataMappingSourceField("totalPriceExTax"), jRecordRecordLineInvoice, recordLinesInvoiceCount, decimal.Zero);
                                }
                                //fill the totalPriceIncTax
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("totalPriceIncTax")) {
                                    recordLineInvoice.totalPriceIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(exportFieldDataMapping.getDataMappingSourceField("totalPriceIncTax"), jRecordRecordLineInvoice, recordLinesInvoiceCount, decimal.Zero);
                                }
                                //fill the totalPriceTax
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("totalPriceTax")) {
                                    recordLineInvoice.totalPriceTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(exportFieldDataMapping.getDataMappingSourceField("totalPriceTax"), jRecordRecordLineInvoice, recordLinesInvoiceCount, decimal.Zero);
                                }
                                //fill the unit
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("unit")) {
                                    recordLineInvoice.unit = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("unit"), jRecordRecordLineInvoice, recordLinesInvoiceCount);
                                }
                                //fill the priceExTax
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("priceExTax")) {
                                    recordLineInvoice.priceExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(exportFieldDataMapping.getDataMappingSourceField("priceExTax"), jRecordRecordLineInvoice, recordLinesInvoiceCount, decimal.Zero);
                                }
                                //priceIncTax
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("priceIncTax")) {
                                    recordLineInvoice.priceIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(exportFieldDataMapping.getDataMappingSourceField("priceIncTax"), jRecordRecordLineInvoice, recordLinesInvoiceCount, decimal.Zero);
                                }
                                //priceTax
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("priceTax")) {
                                    recordLineInvoice.priceTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(exportFieldDataMapping.getDataMappingSourceField("priceTax"), jRecordRecordLineInvoice, recordLinesInvoiceCount, decimal.Zero);
                                }
                                //fill the language
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("language")) {
                                    recordLineInvoice.language = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("language"), jRecordRecordLineInvoice, recordLinesInvoiceCount);
                                }
                                //fill the referenceLineCode
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("referenceLineCode")) {
                                    recordLineInvoice.referenceLineCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("referenceLineCode"), jRecordRecordLineInvoice, recordLinesInvoiceCount);
                                }
                                //fill the referenceLineItemCode
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("referenceLineItemCode")) {
                                    recordLineInvoice.referenceLineItemCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("referenceLineItemCode"), jRecordRecordLineInvoice, recordLinesInvoiceCount);
                                }

                                // Invoice lines keep the order in which the JSON path returned
                                // their tokens.
                                recordLinesInvoice.Add(recordLineInvoice);

                                recordLinesInvoiceCount++;
                            }
                            //make sure all the records have been extracted and not just the number of page size
                            if (recordLinesInvoiceCount >= API_RECORDS_PER_PAGE) {
                                    exportRecordsInvoice = true;
                            }
                        }else {
                            //setup the failure result
                            esDocCustomerAccount.resultStatus = recordsResultsPage.resultStatus;
                            esDocCustomerAccount.message = recordsResultsPage.message;
                            
                            //fail adaptor export
                            success = false;
                        }
                        if (recordPage == 0) {
                            recordPage++;
                        } else {
                            exportRecordsInvoice = false;
                        }
                    }
                    
                    // The dataFields column list and the invoice's lines are set only if no
                    // request failed and no exception was raised.
                    if(success) {
                        //fill export configuration
                        configs.Add("dataFields", generateColumnList(exportFieldDataMapping.exportFieldMap));
                        //fill the lines array
                        recordInvoice.lines = recordLinesInvoice.ToArray();
                    }

                }else if (recordType == "PAYMENT" && exportFieldDataMapping != null) {



                    // The payment branch follows the same header-then-lines sequence, using
                    // payment records and payment line records.
                    int recordPage = 1;

                    // The payment header comes from the same list lookup, with the record type
                    // passed through unchanged.
                    ESDocumentCustomerAccountEnquiry returnCustomerAccountEnquiry = getCustomerAccountRecords(keyCustomerAccountID, recordType, 0, 0, 0, 0, "false", "", HttpUtility.UrlEncode(keyRecordID), "");
                    // An unsuccessful lookup, or no paymentRecords, returns the lookup's document
                    // directly.
                    if (returnCustomerAccountEnquiry.resultStatus != WebResultConstants.RESULT_SUCCESS || returnCustomerAccountEnquiry.paymentRecords.Length < 1) {

                        return returnCustomerAccountEnquiry;
                    }
                    recordsPayment = new List<ESDRecordCustomerAccountEnquiryPayment>();
                    recordLinesPayment = new List<ESDRecordCustomerAccountEnquiryPaymentLine>();
                    // The first payment header is kept and later receives the payment lines.
                    recordPayment = returnCustomerAccountEnquiry.paymentRecords[0];
                    recordsPayment.Add(recordPayment);


                    bool exportRecordsPayment = true;
                    while (exportRecordsPayment) {
                        exportRecordsPayment = false;

                        JToken jRecordLinePayment = null;

                        int recordsPerPage = API_RECORDS_PER_PAGE;
                        int pageOffset = ((recordPage - 1) * API_RECORDS_PER_PAGE);

                        // The payment line mapping's template receives the same placeholders,
                        // including {recordType} as the literal value passed in.
                        string uri = getWebServiceURI() + exportFieldDataMapping.sourceURILocation.Replace("{keyCustomerAccountID}", keyCustomerAccountID).Replace("{recordType}", recordType).Replace("{keyRecordID}", keyRecordID).Replace("{recordsPerPage}", recordsPerPage.ToString()).Replace("{pageOffset}", pageOffset.ToString()).Replace("{pageNumber}", recordPage.ToString());

                        //clear the messages - to display the results of this request only
                        Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "API URI: " + uri);

                        // The parsed payment line body is returned through jRecordLinePayment.
                        WebResultHTTPResponse recordsResultsPage = getExportDataFromWebService(exportFieldDataMapping, uri, "Customer Account Enquiry", properties.getAdaptorProperty("AccountRightEnvironment"), ref adaptorWebTransactionLog, out jRecordLinePayment);
                        // As in the other branches, both status 1 and a non-null body are needed
                        // before any line is read.
                        if (recordsResultsPage.resultStatus == 1 && jRecordLinePayment != null) {
                            IEnumerable<JToken> jRecordsLinePayment = jRecordLinePayment.SelectTokens(exportFieldDataMapping.sourceTable);

                            int recordLinesPaymentCount = 0;


                            // Payment lines copy a smaller field set: identifiers, line type,
                            // description, language, currency and one decimal amount. They have no
                            // quantities, unit prices, totals or tax code.
                            foreach (JToken jRecordRecordLinePayment in jRecordsLinePayment) {
                                //fill the data fields with the data from the payment line 
                                recordLinePayment = new ESDRecordCustomerAccountEnquiryPaymentLine();
                                //fill the keyPaymentLineID
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("keyPaymentLineID")) {
                                    // keyPaymentLineID is the payment line's own key, read as a
                                    // string from its mapped source field.
                                    recordLinePayment.keyPaymentLineID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("keyPaymentLineID"), jRecordRecordLinePayment, recordLinesPaymentCount);
                                }
                                //fill the lineItemID
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("lineItemID")) {
                                    recordLinePayment.lineItemID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("lineItemID"), jRecordRecordLinePayment, recordLinesPaymentCount);
                                }
                                //fill the lineItemCode
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("lineItemCode")) {
                                    recordLinePayment.lineItemCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("lineItemCode"), jRecordRecordLinePayment, recordLinesPaymentCount);
                                }
                                //fill the lineType
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("lineType")) {
                                    recordLinePayment.lineType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("lineType"), jRecordRecordLinePayment, recordLinesPaymentCount);
                                }
                                //fill the lineItemID
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("lineItemID")) {
                                    // lineItemID is read here a second time from the same mapped
                                    // source, token and index, so the value stored is the result
                                    // of this read.
                                    recordLinePayment.lineItemID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("lineItemID"), jRecordRecordLinePayment, recordLinesPaymentCount);
                                }
                                //fill the description
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("description")) {
                                    recordLinePayment.description = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("description"), jRecordRecordLinePayment, recordLinesPaymentCount);
                                }
                                //fill the language
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("language")) {
                                    recordLinePayment.language = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("language"), jRecordRecordLinePayment, recordLinesPaymentCount);
                                }
                                //fill the currencyCode
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("currencyCode")) {
                                    recordLinePayment.currencyCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("currencyCode"), jRecordRecordLinePayment, recordLinesPaymentCount);
                                }
                                //fill the amount
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("amount")) {
                                    // amount is the only decimal on a payment line and, like the
                                    // other decimal reads, passes decimal.Zero.
                                    recordLinePayment.amount = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(exportFieldDataMapping.getDataMappingSourceField("amount"), jRecordRecordLinePayment, recordLinesPaymentCount, decimal.Zero);
                                }
                                
                                // Each payment line is added after all of its mapped fields have
                                // been set.
                                recordLinesPayment.Add(recordLinePayment);

                                recordLinesPaymentCount++;
                            }
                            //make sure all the records have been extracted and not just the number of page size
                            if (recordLinesPaymentCount >= API_RECORDS_PER_PAGE) {
                                    exportRecordsPayment = true;
                            }
                        }else {
                            //setup the failure result
                            esDocCustomerAccount.resultStatus = recordsResultsPage.resultStatus;
                            esDocCustomerAccount.message = recordsResultsPage.message;
                            
                            //fail adaptor export
                            success = false;
                        }
                        if (recordPage == 0) {
                            recordPage++;
                        } else {
                            exportRecordsPayment = false;
                        }
                    }
                    
                    // Only a successful payment branch records dataFields and attaches the payment
                    // lines.
                    if(success) {
                        //fill export configuration
                        configs.Add("dataFields", generateColumnList(exportFieldDataMapping.exportFieldMap));
                        //fill the lines array
                        recordPayment.lines = recordLinesPayment.ToArray();
                    }

                } else if (recordType == "CREDIT" && exportFieldDataMapping != null) {



                    // The credit branch follows the same sequence, using credit records and credit
                    // line records.
                    int recordPage = 1;

                    // The credit header is fetched with the same arguments as the other branches.
                    ESDocumentCustomerAccountEnquiry returnCustomerAccountEnquiry = getCustomerAccountRecords(keyCustomerAccountID, recordType, 0, 0, 0, 0, "false", "", HttpUtility.UrlEncode(keyRecordID), "");
                    // Here creditRecords is the array checked. A failed lookup, or no credit
                    // record, returns the lookup document as it is.
                    if (returnCustomerAccountEnquiry.resultStatus != WebResultConstants.RESULT_SUCCESS || returnCustomerAccountEnquiry.creditRecords.Length < 1) {

                        return returnCustomerAccountEnquiry;
                    }
                    recordsCredit = new List<ESDRecordCustomerAccountEnquiryCredit>();
                    recordLinesCredit = new List<ESDRecordCustomerAccountEnquiryCreditLine>();
                    // The first credit header is the one that receives the credit lines and is
                    // returned on success.
                    recordCredit = returnCustomerAccountEnquiry.creditRecords[0];
                    recordsCredit.Add(recordCredit);


                    bool exportRecordsCredit = true;
                    while (exportRecordsCredit) {
                        exportRecordsCredit = false;

                        JToken jRecordLineCredit = null;

                        int recordsPerPage = API_RECORDS_PER_PAGE;
                        int pageOffset = ((recordPage - 1) * API_RECORDS_PER_PAGE);

                        // The credit line mapping's template receives the same placeholder
                        // substitutions.
                        string uri = getWebServiceURI() + exportFieldDataMapping.sourceURILocation.Replace("{keyCustomerAccountID}", keyCustomerAccountID).Replace("{recordType}", recordType).Replace("{keyRecordID}", keyRecordID).Replace("{recordsPerPage}", recordsPerPage.ToString()).Replace("{pageOffset}", pageOffset.ToString()).Replace("{pageNumber}", recordPage.ToString());

                        //clear the messages - to display the results of this request only
                        Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "API URI: " + uri);

                        // The parsed credit line body arrives through jRecordLineCredit, and the
                        // shared log string is extended by ref.
                        WebResultHTTPResponse recordsResultsPage = getExportDataFromWebService(exportFieldDataMapping, uri, "Customer Account Enquiry", properties.getAdaptorProperty("AccountRightEnvironment"), ref adaptorWebTransactionLog, out jRecordLineCredit);
                        if (recordsResultsPage.resultStatus == 1 && jRecordLineCredit != null) {
                            // The mapping's JSON path picks the credit line tokens. Zero matches
                            // give an empty lines array.
                            IEnumerable<JToken> jRecordsLineCredit = jRecordLineCredit.SelectTokens(exportFieldDataMapping.sourceTable);

                            int recordLinesCreditCount = 0;


                            // Credit lines carry a single quantity instead of separate ordered,
                            // delivered and backordered quantities. They also have a unit, unit
                            // prices, totals and a tax code.
                            foreach (JToken jRecordRecordLineCredit in jRecordsLineCredit) {
                                //fill the data fields with the data from the credit line 
                                recordLineCredit = new ESDRecordCustomerAccountEnquiryCreditLine();
                                //fill the keyCreditLineID
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("keyCreditLineID")) {
                                    recordLineCredit.keyCreditLineID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("keyCreditLineID"), jRecordRecordLineCredit, recordLinesCreditCount);
                                }
                                //fill the lineItemID
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("lineItemID")) {
                                    recordLineCredit.lineItemID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("lineItemID"), jRecordRecordLineCredit, recordLinesCreditCount);
                                }
                                //fill the lineItemCode
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("lineItemCode")) {
                                    recordLineCredit.lineItemCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("lineItemCode"), jRecordRecordLineCredit, recordLinesCreditCount);
                                }
                                //fill the lineType
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("lineType")) {
                                    recordLineCredit.lineType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("lineType"), jRecordRecordLineCredit, recordLinesCreditCount);
                                }
                                //fill the lineItemID
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("lineItemID")) {
                                    // lineItemID is read a second time from the same source, so
                                    // this later read determines the stored value.
                                    recordLineCredit.lineItemID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("lineItemID"), jRecordRecordLineCredit, recordLinesCreditCount);
                                }
                                //fill the description
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("description")) {
                                    recordLineCredit.description = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("description"), jRecordRecordLineCredit, recordLinesCreditCount);
                                }
                                //fill the unit
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("unit")) {
                                    recordLineCredit.unit = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("unit"), jRecordRecordLineCredit, recordLinesCreditCount);
                                }
                                //fill the language
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("language")) {
                                    recordLineCredit.language = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("language"), jRecordRecordLineCredit, recordLinesCreditCount);
                                }
                                //fill the currencyCode
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("currencyCode")) {
                                    recordLineCredit.currencyCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("currencyCode"), jRecordRecordLineCredit, recordLinesCreditCount);
                                }
                                //fill the quantity
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("quantity")) {
                                    // quantity is the credit line's only quantity field, read as a
                                    // decimal with decimal.Zero passed in.
                                    recordLineCredit.quantity = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(exportFieldDataMapping.getDataMappingSourceField("quantity"), jRecordRecordLineCredit, recordLinesCreditCount, decimal.Zero);
                                }
                                //fill the priceExTax
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("priceExTax")) {
                                    recordLineCredit.priceExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(exportFieldDataMapping.getDataMappingSourceField("priceExTax"), jRecordRecordLineCredit, recordLinesCreditCount, decimal.Zero);
                                }
                                //priceIncTax
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("priceIncTax")) {
                                    recordLineCredit.priceIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(exportFieldDataMapping.getDataMappingSourceField("priceIncTax"), jRecordRecordLineCredit, recordLinesCreditCount, decimal.Zero);
                                }
                                //fill the priceTax
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("priceTax")) {
                                    recordLineCredit.priceTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(exportFieldDataMapping.getDataMappingSourceField("priceTax"), jRecordRecordLineCredit, recordLinesCreditCount, decimal.Zero);
                                }
                                //fill the totalPriceExTax
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("totalPriceExTax")) {
                                    // Credit totals are read from their mapped fields as given,
                                    // not calculated from the quantity and the prices.
                                    recordLineCredit.totalPriceExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(exportFieldDataMapping.getDataMappingSourceField("totalPriceExTax"), jRecordRecordLineCredit, recordLinesCreditCount, decimal.Zero);
                                }
                                //fill the totalPriceIncTax
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("totalPriceIncTax")) {
                                    recordLineCredit.totalPriceIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(exportFieldDataMapping.getDataMappingSourceField("totalPriceIncTax"), jRecordRecordLineCredit, recordLinesCreditCount, decimal.Zero);
                                }
                                //fill the totalPriceTax
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("totalPriceTax")) {
                                    recordLineCredit.totalPriceTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(exportFieldDataMapping.getDataMappingSourceField("totalPriceTax"), jRecordRecordLineCredit, recordLinesCreditCount, decimal.Zero);
                                }
                                //fill the taxCode
                                if (exportFieldDataMapping.exportFieldMap.ContainsKey("taxCode")) {
                                    recordLineCredit.taxCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(exportFieldDataMapping.getDataMappingSourceField("taxCode"), jRecordRecordLineCredit, recordLinesCreditCount);
                                }

                                
                                // Credit lines keep the token order returned by the JSON path.
                                recordLinesCredit.Add(recordLineCredit);

                                recordLinesCreditCount++;
                            }
                            //make sure all the records have been extracted and not just the number of page size
                            if (recordLinesCreditCount >= API_RECORDS_PER_PAGE) {
                                    exportRecordsCredit = true;
                            }
                        }else {
                            //setup the failure result
                            esDocCustomerAccount.resultStatus = recordsResultsPage.resultStatus;
                            esDocCustomerAccount.message = recordsResultsPage.message;
                            
                            //fail adaptor export
                            success = false;
                        }
                        if (recordPage == 0) {
                            recordPage++;
                        } else {
                            exportRecordsCredit = false;
                        }
                    }
                    
                    // Only a successful credit branch records dataFields and attaches the credit
                    // lines to its header.
                    if(success) {
                        //fill export configuration
                        configs.Add("dataFields", generateColumnList(exportFieldDataMapping.exportFieldMap));
                        //fill the lines array
                        recordCredit.lines = recordLinesCredit.ToArray();
                    }

                } else {
                    // Reached when the record type matches none of the four literal names, or when
                    // no line mapping was found for it. The document keeps its initial
                    // unknown-error status and code 5 message.
                    success = false;
                }
            }catch(Exception e) {
                // The exception text goes into the message with code 2, whatever the exception
                // was.
                esDocCustomerAccount.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 2, e.Message);
                // Every exception is reported with the incorrect-configuration status, whether it
                // came from a web request, JSON parsing or a mapping lookup.
                esDocCustomerAccount.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                success = false;
            }


            // Only the branch that ran has a non-null record list, and that list holds exactly one
            // header. On success, totalDataRecords is therefore always 1.
            if (success) {

                // The recordType check and the null check together make sure each records array is
                // assigned only from its own branch's list.
                if (recordType == "ORDER_SALE" && recordsOrderSale != null) {
                    esDocCustomerAccount.orderSaleRecords = recordsOrderSale.ToArray();
                    esDocCustomerAccount.totalDataRecords = esDocCustomerAccount.orderSaleRecords.Length;
                } else if (recordType == "INVOICE" && recordsInvoice != null) {
                    esDocCustomerAccount.invoiceRecords = recordsInvoice.ToArray();
                    esDocCustomerAccount.totalDataRecords = esDocCustomerAccount.invoiceRecords.Length;
                } else if (recordType == "PAYMENT" && recordsPayment != null) {
                    esDocCustomerAccount.paymentRecords = recordsPayment.ToArray();
                    esDocCustomerAccount.totalDataRecords = esDocCustomerAccount.paymentRecords.Length;
                } else if (recordType == "CREDIT" && recordsCredit != null) {
                    esDocCustomerAccount.creditRecords = recordsCredit.ToArray();
                    esDocCustomerAccount.totalDataRecords = esDocCustomerAccount.creditRecords.Length;
                } 

                // configs holds only the dataFields entry added by the successful branch.
                esDocCustomerAccount.configs = configs;

                // Overwrites the initial unknown-error status, and only on this path.
                esDocCustomerAccount.resultStatus = WebResultConstants.RESULT_SUCCESS;
                
                // The message code 1 message replaces the message built when the document was
                // created.
                esDocCustomerAccount.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, "");
            }
            // Depending on the path, the document returned here carries either the success results
            // set above, or an error status and message with no records or configs assigned by
            // this method.
            return esDocCustomerAccount;
        }
    }

}
