/*
 * Fetches one customer account enquiry record of a requested type, together with its lines, from a
 * JSON web service data source and returns it as an ESDocumentCustomerAccountEnquiry. The method
 * first fills up to five request filter clauses from a JSON object built from the call's
 * parameters. It then substitutes the keys and those clauses into the URI, table, body, header and
 * result templates of the lines mapping. For the chosen record type it loads the headers through
 * getCustomerAccountEnquiryRecords, picks the matching record, and requests that record's lines
 * through requestRecordData with a type-specific add callback. Only a line request with status 1
 * sets the success flag, and only that flag leads to the cleanup call, the one-record result array
 * and the success status and message.
 */
using System;
using System.Collections.Generic;
using System.Web;

using EcommerceStandardsDocuments;
using Newtonsoft.Json.Linq;

using ConnectorLibrary;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeWSJSONDataExporter
    {
        /// <summary>
        /// dataExport supplies the header mapping and its data source, and dataLinesExport supplies
        /// the lines mapping. recordType is compared with == against INVOICE, ORDER_SALE,
        /// BACKORDER, CREDIT, PAYMENT and QUOTE, so the match is case-sensitive and exact; any
        /// other value runs no branch. The result is either the header document from
        /// getCustomerAccountEnquiryRecords, returned unchanged on an early exit, or returnDocument
        /// carrying a status and message set below.
        /// </summary>
        public static ESDocumentCustomerAccountEnquiry getCustomerAccountEnquiryRecord(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, AdaptorDataMapping dataLinesExport, String keyCustomerAccountID, String recordType, String keyRecordID, String dataSourceSessionID)
        {
            // Default result: unknown-error status, message code 5 and no records. It comes back
            // untouched when recordType matches no branch. A branch overwrites its status and
            // message only on a line failure, and the success block does so on success.
            ESDocumentCustomerAccountEnquiry returnDocument = new ESDocumentCustomerAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 5, ""), null);
            // Set to true only when a line request returns status 1. It is the single gate for all
            // of the success handling after the try block.
            Boolean exportDataSuccess = false;
            AdaptorDataMapping dataLines = dataLinesExport;
            AdaptorDataSourceWSJSON dataSource = null;
            // Nothing assigns this variable later, so every {whereClause} placeholder in the
            // templates is replaced with an empty string, which removes it.
            String whereClause = "";
            // Receives a single "dataFields" entry. Because recordType can equal only one branch
            // value per call, Add never meets a duplicate key.
            Dictionary<String, String> configs = new Dictionary<string, string>();
            Dictionary<String, Int32> dataFieldsRowCounter = new Dictionary<string, Int32>();
            List<ESDRecordCustomerAccountEnquiryInvoice> invoices = null;
            ESDRecordCustomerAccountEnquiryInvoice invoice = null;
            List<ESDRecordCustomerAccountEnquiryInvoiceLine> invoiceLines = null;
            List<ESDRecordCustomerAccountEnquiryOrderSale> orderSales = null;
            ESDRecordCustomerAccountEnquiryOrderSale orderSale = null;
            List<ESDRecordCustomerAccountEnquiryOrderSaleLine> orderSaleLines = null;
            List<ESDRecordCustomerAccountEnquiryBackOrder> backOrders = null;
            ESDRecordCustomerAccountEnquiryBackOrder backOrder = null;
            List<ESDRecordCustomerAccountEnquiryBackOrderLine> backOrderLines = null;
            List<ESDRecordCustomerAccountEnquiryCredit> credits = null;
            ESDRecordCustomerAccountEnquiryCredit credit = null;
            List<ESDRecordCustomerAccountEnquiryCreditLine> creditLines = null;
            List<ESDRecordCustomerAccountEnquiryPayment> payments = null;
            ESDRecordCustomerAccountEnquiryPayment payment = null;
            List<ESDRecordCustomerAccountEnquiryPaymentLine> paymentLines = null;
            List<ESDRecordCustomerAccountEnquiryQuote> quotes = null;
            ESDRecordCustomerAccountEnquiryQuote quote = null;
            List<ESDRecordCustomerAccountEnquiryQuoteLine> quoteLines = null;
            DateTime epochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // One slot for each of the filter clause fields requestFilterClause1 through
            // requestFilterClause5, with clause i stored at index i-1. A clause that is not mapped
            // leaves its slot null.
            Int32 sourceSelectMethodNameParametersSize = 5;
            String[] sourceSelectMethodNameParameters = new String[sourceSelectMethodNameParametersSize];

            try
            {
                // This is a direct cast. If the header mapping's data source is not an
                // AdaptorDataSourceWSJSON, the InvalidCastException goes to the catch below and
                // the call reports an incorrect configuration.
                dataSource = (AdaptorDataSourceWSJSON) dataExport.adaptorDataSource;

                // Holds the raw call arguments keyed by name, with no URL encoding. Filter clause
                // values are resolved from this object, and it is also passed on to
                // requestRecordData.
                JObject requestMethodParameters = new JObject();
                requestMethodParameters.Add("keyCustomerAccountID", keyCustomerAccountID);
                requestMethodParameters.Add("recordType", recordType);
                requestMethodParameters.Add("keyRecordID", keyRecordID);
                requestMethodParameters.Add("dataSourceSessionID", dataSourceSessionID);

                #region Load Request Method variables
                // For i from 1 to 5, a clause is computed only when the lines mapping has a field
                // named requestFilterClause plus i. That field's source, the parameter object and
                // the position i go to getRecordFieldValueString. Example: if only
                // requestFilterClause2 is mapped, index 1 gets a value and indexes 0, 2, 3 and 4
                // stay null.
                for (int i = 1; i <= sourceSelectMethodNameParameters.Length; i++)
                    if (dataLines.allFieldsMap.ContainsKey("requestFilterClause" + i))
                        sourceSelectMethodNameParameters[i - 1] = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataLines.getMappingAllSourceField("requestFilterClause" + i), requestMethodParameters, i);
                #endregion

                #region Load request query variables to replace
                // Each template gets two forms of each key. {keyCustomerAccountID} and
                // {keyRecordID} take the HttpUtility.UrlEncode form, so "AB 12&3" becomes
                // "AB+12%263", while the ...Raw placeholders take the value unchanged. recordType
                // is always inserted without encoding. Every placeholder includes its closing
                // brace, so replacing {keyRecordID} never touches {keyRecordIDRaw}, and the order
                // of the Replace calls does not matter. sourceResult gets no key substitution
                // here, only the filter clauses below.
                String sourceResult = dataLines.sourceResult,
                    builtURIQuery = dataLines.sourceURILocation.Replace("{keyCustomerAccountID}", HttpUtility.UrlEncode(keyCustomerAccountID)).Replace("{keyCustomerAccountIDRaw}", keyCustomerAccountID)
                        .Replace("{recordType}", recordType)
                        .Replace("{keyRecordID}", HttpUtility.UrlEncode(keyRecordID))
                        .Replace("{keyRecordIDRaw}", keyRecordID)
                        .Replace("{whereClause}", whereClause),
                    builtTableQuery = dataLines.sourceTable.Replace("{recordType}", recordType)
                        .Replace("{keyRecordID}", HttpUtility.UrlEncode(keyRecordID))
                        .Replace("{keyRecordIDRaw}", keyRecordID)
                        .Replace("{whereClause}", whereClause)
                        .Replace("{keyCustomerAccountID}", HttpUtility.UrlEncode(keyCustomerAccountID))
                        .Replace("{keyCustomerAccountIDRaw}", keyCustomerAccountID),
                    builtBodyQuery = dataLines.sourceContent.Replace("{recordType}", recordType)
                        .Replace("{keyRecordID}", HttpUtility.UrlEncode(keyRecordID))
                        .Replace("{keyRecordIDRaw}", keyRecordID)
                        .Replace("{whereClause}", whereClause)
                        .Replace("{keyCustomerAccountID}", HttpUtility.UrlEncode(keyCustomerAccountID))
                        .Replace("{keyCustomerAccountIDRaw}", keyCustomerAccountID),
                    builtHeadersQuery = dataLines.sourceHeaders.Replace("{recordType}", recordType)
                        .Replace("{keyRecordID}", HttpUtility.UrlEncode(keyRecordID))
                        .Replace("{keyRecordIDRaw}", keyRecordID)
                        .Replace("{whereClause}", whereClause)
                        .Replace("{keyCustomerAccountID}", HttpUtility.UrlEncode(keyCustomerAccountID))
                        .Replace("{keyCustomerAccountIDRaw}", keyCustomerAccountID);
                #endregion

                // Clause substitution runs after the key substitution, so any placeholder text
                // inside a clause value is left literal. A null slot makes String.Replace remove
                // the {requestFilterClauseN} token, so unmapped clauses disappear from all five
                // strings.
                for (int i = 1; i <= sourceSelectMethodNameParameters.Length; i++)
                {
                    builtURIQuery = builtURIQuery.Replace("{requestFilterClause" + i + "}", sourceSelectMethodNameParameters[i - 1]);
                    builtTableQuery = builtTableQuery.Replace("{requestFilterClause" + i + "}", sourceSelectMethodNameParameters[i - 1]);
                    builtBodyQuery = builtBodyQuery.Replace("{requestFilterClause" + i + "}", sourceSelectMethodNameParameters[i - 1]);
                    builtHeadersQuery = builtHeadersQuery.Replace("{requestFilterClause" + i + "}", sourceSelectMethodNameParameters[i - 1]);
                    sourceResult = sourceResult.Replace("{requestFilterClause" + i + "}", sourceSelectMethodNameParameters[i - 1]);
                }

                #region INVOICE
                // Every record type branch follows the same steps: load the headers, pick one
                // record, request its lines, then attach the lines to that record.
                if (recordType == "INVOICE")
                {
                    // Loads the headers through the header mapping, passing the URL-encoded
                    // keyRecordID, while the line request below receives the raw key. The numeric
                    // arguments are all 0 and the flag argument is "false".
                    ESDocumentCustomerAccountEnquiry customerAccountEnquiry = getCustomerAccountEnquiryRecords(adaptor, dataExport, keyCustomerAccountID, recordType, 0, 0, 0, 0, "false", "", HttpUtility.UrlEncode(keyRecordID), "", dataSourceSessionID);

                    // Returns the header result unchanged, with no lines attached, in any of these
                    // cases: the lookup did not succeed, it found no invoice, the lines mapping
                    // has no data source, or that data source is not the JSON web service type.
                    if (customerAccountEnquiry.resultStatus != WebResultConstants.RESULT_SUCCESS || customerAccountEnquiry.invoiceRecords.Length < 1 || dataLinesExport.adaptorDataSource == null || dataLinesExport.adaptorDataSource.dataSourceTypeID != AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON)
                        return customerAccountEnquiry;
                    invoices = new List<ESDRecordCustomerAccountEnquiryInvoice>();
                    invoiceLines = new List<ESDRecordCustomerAccountEnquiryInvoiceLine>();
                    // When several invoices come back, the first one whose keyInvoiceID equals
                    // keyRecordID is taken, using an ordinal, case-sensitive comparison. When
                    // exactly one comes back, it is used without comparing keys.
                    if (customerAccountEnquiry.invoiceRecords.Length > 1)
                    {
                        for (var x = 0; x < customerAccountEnquiry.invoiceRecords.Length; x++)
                            if (customerAccountEnquiry.invoiceRecords[x].keyInvoiceID == keyRecordID)
                            {
                                invoice = customerAccountEnquiry.invoiceRecords[x];
                                break;
                            }
                    }
                    else invoice = customerAccountEnquiry.invoiceRecords[0];
                    // No returned invoice matched the key. The header document is returned with an
                    // empty invoice array and keeps its own status and message.
                    if (invoice == null)
                    {
                        customerAccountEnquiry.invoiceRecords = invoices.ToArray();
                        return customerAccountEnquiry;
                    }
                    // This list holds only the chosen invoice. The success block later copies it
                    // into returnDocument, so totalDataRecords ends up as 1.
                    invoices.Add(invoice);
                    // Requests the lines using the lines mapping and the built URI, table, body,
                    // header and result strings. The add callback collects the lines into
                    // invoiceLines, and the set of wanted keys holds only the raw keyRecordID.
                    ESDocument returnResult = requestRecordData<ESDRecordCustomerAccountEnquiryInvoiceLine>(addCustomerAccountEnquiryInvoiceLineRecordToList, invoiceLines, new HashSet<String>() { keyRecordID }, adaptor, dataLines, "Customer Account Enquiry", requestMethodParameters, dataSourceSessionID, builtURIQuery, builtTableQuery, builtBodyQuery, builtHeadersQuery, sourceResult);

                    // A status of 1 from the line request counts as success. The lines are stored
                    // on the invoice object itself, which is the same object held in invoices, so
                    // the record returned later carries them.
                    if (returnResult.resultStatus == 1)
                    {
                        configs.Add("dataFields", generateColumnList(dataLines.exportFieldMap));
                        invoice.lines = invoiceLines.ToArray();
                        exportDataSuccess = true;
                    }
                    else
                    {
                        // On failure the line request's status and message are copied onto
                        // returnDocument. No records are attached, and exportDataSuccess stays
                        // false.
                        returnDocument.resultStatus = returnResult.resultStatus;
                        returnDocument.message = returnResult.message;
                    }
                }
                #endregion
                #region ORDER_SALE
                // Same steps as the invoice branch. The match is on keyOrderSaleID, the lines are
                // collected into orderSaleLines, and on success they are attached to the chosen
                // order sale.
                if (recordType == "ORDER_SALE")
                {
                    ESDocumentCustomerAccountEnquiry customerAccountEnquiry = getCustomerAccountEnquiryRecords(adaptor, dataExport, keyCustomerAccountID, recordType, 0, 0, 0, 0, "false", "", HttpUtility.UrlEncode(keyRecordID), "", dataSourceSessionID);

                    // Returns the header result unchanged if the lookup failed, found no order
                    // sale, or the lines mapping's data source is missing or not the JSON web
                    // service type.
                    if (customerAccountEnquiry.resultStatus != WebResultConstants.RESULT_SUCCESS || customerAccountEnquiry.orderSaleRecords.Length < 1 || dataLinesExport.adaptorDataSource == null || dataLinesExport.adaptorDataSource.dataSourceTypeID != AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON)
                        return customerAccountEnquiry;
                    orderSales = new List<ESDRecordCustomerAccountEnquiryOrderSale>();
                    orderSaleLines = new List<ESDRecordCustomerAccountEnquiryOrderSaleLine>();
                    if (customerAccountEnquiry.orderSaleRecords.Length > 1)
                    {
                        for (var x = 0; x < customerAccountEnquiry.orderSaleRecords.Length; x++)
                            if (customerAccountEnquiry.orderSaleRecords[x].keyOrderSaleID == keyRecordID)
                            {
                                orderSale = customerAccountEnquiry.orderSaleRecords[x];
                                break;
                            }
                    }
                    else orderSale = customerAccountEnquiry.orderSaleRecords[0];
                    // No order sale matched keyRecordID among several results, so the header
                    // document goes back with an empty orderSaleRecords array.
                    if (orderSale == null)
                    {
                        customerAccountEnquiry.orderSaleRecords = orderSales.ToArray();
                        return customerAccountEnquiry;
                    }
                    orderSales.Add(orderSale);
                    ESDocument returnResult = requestRecordData<ESDRecordCustomerAccountEnquiryOrderSaleLine>(addCustomerAccountEnquiryOrderSaleLineRecordToList, orderSaleLines, new HashSet<String>() { keyRecordID }, adaptor, dataLines, "Customer Account Enquiry", requestMethodParameters, dataSourceSessionID, builtURIQuery, builtTableQuery, builtBodyQuery, builtHeadersQuery, sourceResult);

                    if (returnResult.resultStatus == 1)
                    {
                        configs.Add("dataFields", generateColumnList(dataLines.exportFieldMap));
                        orderSale.lines = orderSaleLines.ToArray();
                        exportDataSuccess = true;
                    }
                    else
                    {
                        returnDocument.resultStatus = returnResult.resultStatus;
                        returnDocument.message = returnResult.message;
                    }
                }
                #endregion
                #region BACKORDER
                // Same steps as the invoice branch. The match is on keyBackOrderID, and the lines
                // are collected into backOrderLines.
                if (recordType == "BACKORDER")
                {
                    ESDocumentCustomerAccountEnquiry customerAccountEnquiry = getCustomerAccountEnquiryRecords(adaptor, dataExport, keyCustomerAccountID, recordType, 0, 0, 0, 0, "false", "", HttpUtility.UrlEncode(keyRecordID), "", dataSourceSessionID);

                    if (customerAccountEnquiry.resultStatus != WebResultConstants.RESULT_SUCCESS || customerAccountEnquiry.backOrderRecords.Length < 1 || dataLinesExport.adaptorDataSource == null || dataLinesExport.adaptorDataSource.dataSourceTypeID != AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON)
                        return customerAccountEnquiry;
                    backOrders = new List<ESDRecordCustomerAccountEnquiryBackOrder>();
                    backOrderLines = new List<ESDRecordCustomerAccountEnquiryBackOrderLine>();
                    if (customerAccountEnquiry.backOrderRecords.Length > 1)
                    {
                        for (var x = 0; x < customerAccountEnquiry.backOrderRecords.Length; x++)
                            if (customerAccountEnquiry.backOrderRecords[x].keyBackOrderID == keyRecordID)
                            {
                                backOrder = customerAccountEnquiry.backOrderRecords[x];
                                break;
                            }
                    }
                    else backOrder = customerAccountEnquiry.backOrderRecords[0];
                    // No back order matched the key, so an empty backOrderRecords array is
                    // returned inside the header document.
                    if (backOrder == null)
                    {
                        customerAccountEnquiry.backOrderRecords = backOrders.ToArray();
                        return customerAccountEnquiry;
                    }
                    backOrders.Add(backOrder);
                    ESDocument returnResult = requestRecordData<ESDRecordCustomerAccountEnquiryBackOrderLine>(addCustomerAccountEnquiryBackOrderLineRecordToList, backOrderLines, new HashSet<String>() { keyRecordID }, adaptor, dataLines, "Customer Account Enquiry", requestMethodParameters, dataSourceSessionID, builtURIQuery, builtTableQuery, builtBodyQuery, builtHeadersQuery, sourceResult);

                    if (returnResult.resultStatus == 1)
                    {
                        configs.Add("dataFields", generateColumnList(dataLines.exportFieldMap));
                        backOrder.lines = backOrderLines.ToArray();
                        exportDataSuccess = true;
                    }
                    else
                    {
                        returnDocument.resultStatus = returnResult.resultStatus;
                        returnDocument.message = returnResult.message;
                    }
                }
                #endregion
                #region CREDIT
                // Same steps as the invoice branch. The match is on keyCreditID, and the lines are
                // collected into creditLines.
                if (recordType == "CREDIT")
                {
                    ESDocumentCustomerAccountEnquiry customerAccountEnquiry = getCustomerAccountEnquiryRecords(adaptor, dataExport, keyCustomerAccountID, recordType, 0, 0, 0, 0, "false", "", HttpUtility.UrlEncode(keyRecordID), "", dataSourceSessionID);

                    if (customerAccountEnquiry.resultStatus != WebResultConstants.RESULT_SUCCESS || customerAccountEnquiry.creditRecords.Length < 1 || dataLinesExport.adaptorDataSource == null || dataLinesExport.adaptorDataSource.dataSourceTypeID != AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON)
                        return customerAccountEnquiry;
                    credits = new List<ESDRecordCustomerAccountEnquiryCredit>();
                    creditLines = new List<ESDRecordCustomerAccountEnquiryCreditLine>();
                    if (customerAccountEnquiry.creditRecords.Length > 1)
                    {
                        for (var x = 0; x < customerAccountEnquiry.creditRecords.Length; x++)
                            if (customerAccountEnquiry.creditRecords[x].keyCreditID == keyRecordID)
                            {
                                credit = customerAccountEnquiry.creditRecords[x];
                                break;
                            }
                    }
                    else credit = customerAccountEnquiry.creditRecords[0];
                    // No credit matched the key, so the header document is returned with an empty
                    // creditRecords array.
                    if (credit == null)
                    {
                        customerAccountEnquiry.creditRecords = credits.ToArray();
                        return customerAccountEnquiry;
                    }
                    credits.Add(credit);
                    ESDocument returnResult = requestRecordData<ESDRecordCustomerAccountEnquiryCreditLine>(addCustomerAccountEnquiryCreditLineRecordToList, creditLines, new HashSet<String>() { keyRecordID }, adaptor, dataLines, "Customer Account Enquiry", requestMethodParameters, dataSourceSessionID, builtURIQuery, builtTableQuery, builtBodyQuery, builtHeadersQuery, sourceResult);

                    if (returnResult.resultStatus == 1)
                    {
                        configs.Add("dataFields", generateColumnList(dataLines.exportFieldMap));
                        credit.lines = creditLines.ToArray();
                        exportDataSuccess = true;
                    }
                    else
                    {
                        returnDocument.resultStatus = returnResult.resultStatus;
                        returnDocument.message = returnResult.message;
                    }
                }
                #endregion
                #region PAYMENT
                // Same steps as the invoice branch. The match is on keyPaymentID, and the lines
                // are collected into paymentLines.
                if (recordType == "PAYMENT")
                {
                    ESDocumentCustomerAccountEnquiry customerAccountEnquiry = getCustomerAccountEnquiryRecords(adaptor, dataExport, keyCustomerAccountID, recordType, 0, 0, 0, 0, "false", "", HttpUtility.UrlEncode(keyRecordID), "", dataSourceSessionID);

                    if (customerAccountEnquiry.resultStatus != WebResultConstants.RESULT_SUCCESS || customerAccountEnquiry.paymentRecords.Length < 1 || dataLinesExport.adaptorDataSource == null || dataLinesExport.adaptorDataSource.dataSourceTypeID != AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON)
                        return customerAccountEnquiry;
                    payments = new List<ESDRecordCustomerAccountEnquiryPayment>();
                    paymentLines = new List<ESDRecordCustomerAccountEnquiryPaymentLine>();
                    if (customerAccountEnquiry.paymentRecords.Length > 1)
                    {
                        for (var x = 0; x < customerAccountEnquiry.paymentRecords.Length; x++)
                            if (customerAccountEnquiry.paymentRecords[x].keyPaymentID == keyRecordID)
                            {
                                payment = customerAccountEnquiry.paymentRecords[x];
                                break;
                            }
                    }
                    else payment = customerAccountEnquiry.paymentRecords[0];
                    // No payment matched the key, so the header document is returned with an empty
                    // paymentRecords array.
                    if (payment == null)
                    {
                        customerAccountEnquiry.paymentRecords = payments.ToArray();
                        return customerAccountEnquiry;
                    }
                    payments.Add(payment);
                    ESDocument returnResult = requestRecordData<ESDRecordCustomerAccountEnquiryPaymentLine>(addCustomerAccountEnquiryPaymentLineRecordToList, paymentLines, new HashSet<String>() { keyRecordID }, adaptor, dataLines, "Customer Account Enquiry", requestMethodParameters, dataSourceSessionID, builtURIQuery, builtTableQuery, builtBodyQuery, builtHeadersQuery, sourceResult);

                    if (returnResult.resultStatus == 1)
                    {
                        configs.Add("dataFields", generateColumnList(dataLines.exportFieldMap));
                        payment.lines = paymentLines.ToArray();
                        exportDataSuccess = true;
                    }
                    else
                    {
                        returnDocument.resultStatus = returnResult.resultStatus;
                        returnDocument.message = returnResult.message;
                    }
                }
                #endregion
                #region QUOTE
                else if (recordType == "QUOTE")
                {
                    // Same steps as the invoice branch. The match is on keyQuoteID, and the lines
                    // are collected into quoteLines.
                    ESDocumentCustomerAccountEnquiry customerAccountEnquiry = getCustomerAccountEnquiryRecords(adaptor, dataExport, keyCustomerAccountID, recordType, 0, 0, 0, 0, "false", "", HttpUtility.UrlEncode(keyRecordID), "", dataSourceSessionID);

                    if (customerAccountEnquiry.resultStatus != WebResultConstants.RESULT_SUCCESS || customerAccountEnquiry.quoteRecords.Length < 1 || dataLinesExport.adaptorDataSource == null || dataLinesExport.adaptorDataSource.dataSourceTypeID != AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON)
                        return customerAccountEnquiry;
                    quotes = new List<ESDRecordCustomerAccountEnquiryQuote>();
                    quoteLines = new List<ESDRecordCustomerAccountEnquiryQuoteLine>();
                    if (customerAccountEnquiry.quoteRecords.Length > 1)
                    {
                        for (var x = 0; x < customerAccountEnquiry.quoteRecords.Length; x++)
                            if (customerAccountEnquiry.quoteRecords[x].keyQuoteID == keyRecordID)
                            {
                                quote = customerAccountEnquiry.quoteRecords[x];
                                break;
                            }
                    }
                    else quote = customerAccountEnquiry.quoteRecords[0];
                    // No quote matched the key, so the header document is returned with an empty
                    // quoteRecords array.
                    if (quote == null)
                    {
                        customerAccountEnquiry.quoteRecords = quotes.ToArray();
                        return customerAccountEnquiry;
                    }
                    quotes.Add(quote);
                    ESDocument returnResult = requestRecordData<ESDRecordCustomerAccountEnquiryQuoteLine>(addCustomerAccountEnquiryQuoteLineRecordToList, quoteLines, new HashSet<String>() { keyRecordID }, adaptor, dataLines, "Customer Account Enquiry", requestMethodParameters, dataSourceSessionID, builtURIQuery, builtTableQuery, builtBodyQuery, builtHeadersQuery, sourceResult);

                    if (returnResult.resultStatus == 1)
                    {
                        configs.Add("dataFields", generateColumnList(dataLines.exportFieldMap));
                        quote.lines = quoteLines.ToArray();
                        exportDataSuccess = true;
                    }
                    else
                    {
                        returnDocument.resultStatus = returnResult.resultStatus;
                        returnDocument.message = returnResult.message;
                    }
                }
                #endregion
            }
            catch (Exception e)
            {
                // Any exception thrown in the try block ends here, such as the failed cast above.
                // The message uses code 2 with the exception text, and the status becomes
                // incorrect configuration. In each branch every statement that can throw comes
                // before exportDataSuccess is set, so after a catch the flag is still false and
                // this error status is what gets returned.
                returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 2, e.Message, AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME);
                returnDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            // True only after a line request for the requested type returned status 1 and its
            // lines were attached to the chosen record.
            if (exportDataSuccess)
            {
                // Both the header mapping and the lines mapping are passed, since both took part
                // in this export.
                removeDataExportsResponseDataDirectoryIncompleteFiles(true, new List<AdaptorDataMapping>() { dataExport, dataLinesExport });

                #region Select documents records returned and set total
                // Copies the one-record list of the requested type into the matching array on
                // returnDocument and sets totalDataRecords to its length, which is 1. The null
                // checks matter because only the list of the branch that ran was created.
                if (recordType == "INVOICE" && invoices != null)
                {
                    returnDocument.invoiceRecords = invoices.ToArray();
                    returnDocument.totalDataRecords = returnDocument.invoiceRecords.Length;
                }
                else if (recordType == "PAYMENT" && payments != null)
                {
                    returnDocument.paymentRecords = payments.ToArray();
                    returnDocument.totalDataRecords = returnDocument.paymentRecords.Length;
                }
                else if (recordType == "CREDIT" && credits != null)
                {
                    returnDocument.creditRecords = credits.ToArray();
                    returnDocument.totalDataRecords = returnDocument.creditRecords.Length;
                }
                else if (recordType == "BACKORDER" && backOrders != null)
                {
                    returnDocument.backOrderRecords = backOrders.ToArray();
                    returnDocument.totalDataRecords = returnDocument.backOrderRecords.Length;
                }
                else if (recordType == "ORDER_SALE" && orderSales != null)
                {
                    returnDocument.orderSaleRecords = orderSales.ToArray();
                    returnDocument.totalDataRecords = returnDocument.orderSaleRecords.Length;
                }
                else if (recordType == "QUOTE" && quotes != null)
                {
                    returnDocument.quoteRecords = quotes.ToArray();
                    returnDocument.totalDataRecords = returnDocument.quoteRecords.Length;
                }
                #endregion

                // configs carries the "dataFields" column list that generateColumnList built from
                // the lines mapping's export field map.
                returnDocument.configs = configs;

                returnDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                // The success message uses code 1 and includes the header mapping's
                // builtDataQuery, not the built line request strings.
                returnDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, dataExport.builtDataQuery, AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME);
            }
            // At this point returnDocument holds one of four outcomes: the default unknown error,
            // a copied line-request failure, the configuration error from the catch, or the
            // success document with one record and its lines.
            return returnDocument;
        }
    }
}
