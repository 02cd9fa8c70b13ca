/*
 * Builds a sales order document by calling JSON web services described by Connector data mappings.
 * getOrderSales first requests a list of order summaries. For each summary that has a key and is
 * not yet recorded as exported, it fills order placeholders into every child mapping, requests the
 * order details, then in a fixed order its lines, line taxes, line attribute profiles, line
 * attribute values, surcharges, surcharge taxes and payments. Every request goes through
 * requestRecordData with a callback that adds parsed records to a list or dictionary, and a child
 * step can read from the order JSON already fetched instead of making a new request. A single
 * failed request or failed duplicate check stops the whole run, and the document then carries an
 * error instead of records.
 */
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Web;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeWSJSONDataExporter
    {

        /// <summary>
        /// Retrieves data from a JSON web service data source and processes data into records that can be exported to an Ecommerce system.
        /// This function specifically handles JSON data
        /// </summary>
        /// <param name="adaptor">Connector Adaptor after being initialised</param>
        /// <param name="ecommerceSystemID">Ecommerce System ID assigned to the adaptor record in Connector Portal Adaptor Management table</param>
        /// <param name="orderSalesExport">Connector Adaptor Data Mapping - Export Group that references the Sales Orders DS Web Service data source that can be used to get the list of sales orders (Sales Order Header Summaries) which the adaptor should request details for</param>
        /// <param name="orderSaleExport">Connector Adaptor Data Mapping - Export Group that references the Sales Orders DS Web Service data source that can be used to get details of a sales order. The export field list will be the list of export fields for the paret record of a sales order</param>
        /// <param name="salesOrderLineExport">Connector Adaptor Data Mapping - Export Group that references the Sales Orders DS Web Service data source that can be used to get the lines of a sales order</param>
        /// <param name="salesOrderLineTaxExport">Connector Adaptor Data Mapping - Export Group that references the Sales Orders DS Web Service data source that can be used to get the taxes applied to each line of a sales order</param>
        /// <param name="salesOrderLineAttributeProfileExport">Connector Adaptor Data Mapping - Export Group that references the Sales Orders DS Web Service data source that can be used to get the attribute profile for each line of a sales order</param>
        /// <param name="salesOrderLineAttributeExport">Connector Adaptor Data Mapping - Export Group that references the Sales Orders DS Web Service data source that can be used to get the attribute values for each line of a sales order</param>
        /// <param name="salesOrderSurchargeExport">Connector Adaptor Data Mapping - Export Group that references the Sales Orders DS Web Service data source that can be used to get the surcharges associated with a sales order.</param>
        /// <param name="salesOrderSurchargeTaxExport">Connector Adaptor Data Mapping - Export Group that references the Sales Orders DS Web Service data source that can be used to get the tax that applies to a sales order surcharge</param>
        /// <param name="salesOrderPaymentExport">Connector Adaptor Data Mapping - Export Group that references the Sales Orders DS Web Service data source that can be used to get the payment information that applies to a sales order</param>
        public static ESDocumentOrderSale getOrderSales(AdaptorGeneric1 adaptor, int ecommerceSystemID, AdaptorDataMapping orderSalesExport, AdaptorDataMapping orderSaleExport, AdaptorDataMapping salesOrderLineExport, AdaptorDataMapping salesOrderLineTaxExport, AdaptorDataMapping salesOrderLineAttributeProfileExport, AdaptorDataMapping salesOrderLineAttributeExport, AdaptorDataMapping salesOrderSurchargeExport, AdaptorDataMapping salesOrderSurchargeTaxExport, AdaptorDataMapping salesOrderPaymentExport, string dataSourceSessionID)
        {
            // Default result with message code 5, an empty record array and null configs. Every
            // branch below overwrites the status and message, and records are only filled on the
            // success path.
            ESDocumentOrderSale document = new ESDocumentOrderSale(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Sales Orders", 5, ""), new ESDRecordOrderSale[0], null);

            // Receives one summary record per order from the list request. Only the key, code,
            // customer and created-date fields of these summaries are read later.
            List<ESDRecordOrderSale> docOrderSales = new List<ESDRecordOrderSale>();
            // Holds the orders whose details were found. Each order is added before its child
            // requests run, and later steps change that same object, so lines, surcharges and
            // payments show up on these entries by reference.
            List<ESDRecordOrderSale> dataExportSalesOrders = new List<ESDRecordOrderSale>();
            // Ends up holding only the dataFields entry, and is attached to the document only when
            // the run succeeds.
            Dictionary<string, string> configInfo = new Dictionary<string, string>();
            // Set only when the whole run finishes without error. It gates both the
            // incomplete-file cleanup and the success result at the end.
            bool dataFound = false;

            // Passed to the summary request as an empty object, then replaced with order values at
            // the top of each order's pass.
            JObject orderHeaders = new JObject();
            // Cleared by the first failed child request or failed duplicate check. Once false, the
            // remaining steps for the order are skipped and the order loop ends.
            bool noError = true;

            // Maps each mapping object to its URI, table, body and headers after placeholder
            // substitution for the current order. Entries are overwritten on every pass, so they
            // always describe the order being processed.
            Dictionary<AdaptorDataMapping, Tuple<string, string, string, string>> adaptorExportTartgetURILocations = new Dictionary<AdaptorDataMapping, Tuple<string, string, string, string>>();
            // The eight per-order mappings in one list so substitution can run over all of them.
            // Optional ones may be null and are skipped, and each child step checks its own
            // mapping again before use.
            List<AdaptorDataMapping> adaptorExportTypes = new List<AdaptorDataMapping>() { orderSaleExport, salesOrderLineExport, salesOrderLineTaxExport, salesOrderLineAttributeProfileExport, salesOrderLineAttributeExport, salesOrderSurchargeExport, salesOrderSurchargeTaxExport, salesOrderPaymentExport };

            // Needs a summary mapping with a built query and a details mapping whose data source
            // is the JSON web service type. Otherwise nothing is requested and the configuration
            // error in the else branch is returned. All child mappings are optional.
            if (orderSalesExport != null && orderSalesExport.builtDataQuery.Length > 0 && orderSaleExport != null && orderSaleExport.adaptorDataSource != null && orderSaleExport.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON)
            {
                // Any exception from the requests or the record callbacks lands in the catch
                // below, which discards every order collected so far. The list request fills
                // docOrderSales through addSalesOrderSummaryRecordToList and passes no parent
                // data.
                try
                {
                    //get the order list
                    ESDocument orderListResult = requestRecordData(addSalesOrderSummaryRecordToList, docOrderSales, null, adaptor, orderSalesExport, "Sales Orders", orderHeaders, dataSourceSessionID);
                    // Status 1 counts as success for every request in this method. When the list
                    // request fails, the loop is skipped and the list's status and message are
                    // copied to the document further down.
                    if (orderListResult.resultStatus == 1)
                    {
                        // Orders are handled one at a time in list order. Index i still advances
                        // for skipped orders, so salesOrderIndex matches the position in the
                        // summary list and not the position in the output.
                        for (int i = 0; i < docOrderSales.Count; i++)
                        {
                            ESDRecordOrderSale orderSmryRecord = docOrderSales[i];
                            ESDRecordOrderSale orderDetailsRecord = null;
                            bool processingSucceeded = false;
                            int salesOrderIndex = i;

                            // Without a key, neither the duplicate check nor the key placeholders
                            // can work. The order is logged at debug level and left out, and no
                            // error is recorded.
                            if (String.IsNullOrWhiteSpace(orderSmryRecord.keySalesOrderID))
                            {
                                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "For sales order record index " + i + " keySalesOrderID is not set, skipping order.", "Key Sales Order ID: " + orderSmryRecord.keySalesOrderID + " Sales Order Code: " + orderSmryRecord.salesOrderCode + " Key Customer Account ID: " + orderSmryRecord.keyCustomerAccountID + " Customer Account Code: " + orderSmryRecord.customerAccountCode + " Created Date: " + orderSmryRecord.createdDate, MessageLogEvent.DEBUG);
                                continue;
                            }

                            // orderListResult holds the status of the last request made. Any
                            // failure ends the loop, so the status is still 1 whenever this check
                            // is reached.
                            if (orderListResult.resultStatus == 1)
                            {
                                AdaptorRecordOrderSale connectorSalesOrder;
                                // Looks up the order key among the export records for this adaptor
                                // and ecommerce system in the local data source. The result
                                // reports whether the lookup itself ran, and connectorSalesOrder
                                // is non-null when the order was already sent.
                                dbResult connectorSaleOrderCheckResult = ConnectorLibrary.AdaptorRecordOrderSale.doesExportSalesOrderExistInDatabase(adaptor.connectorAdaptorID, orderSmryRecord.keySalesOrderID, ecommerceSystemID, ConnectorHostConfig.localDataSourceLocation, out connectorSalesOrder);
                                if (connectorSaleOrderCheckResult.result == true)
                                {
                                    // A found record means the order went out in an earlier
                                    // export. It is skipped so it is not sent twice, and this is
                                    // not treated as an error.
                                    if (connectorSalesOrder != null)
                                    {
                                        MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "For sales order record index " + i + " the order has already been sent to Ecommerce system, skipping order.", "Connector Sales Order ID: "+ connectorSalesOrder.adaptorOrderSaleID + "Key Sales Order ID: " + orderSmryRecord.keySalesOrderID + " Sales Order Code: " + orderSmryRecord.salesOrderCode + " Key Customer Account ID: " + orderSmryRecord.keyCustomerAccountID + " Customer Account Code: " + orderSmryRecord.customerAccountCode + " Created Date: " + orderSmryRecord.createdDate, MessageLogEvent.DEBUG);
                                        continue;
                                    }
                                }
                                else
                                {
                                    // A failed lookup aborts the whole export rather than risk
                                    // sending the order again. orderListResult still reports
                                    // success here, so the final check keeps this message and
                                    // status.
                                    document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Sales Orders", 4, "Unable to check if sales order record index " + i + " has been already sent to the Ecommerce System, aborting export. Error: " + connectorSaleOrderCheckResult.message);
                                    document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                    noError = false;
                                    break;
                                }
                            }

                            // Fresh collections for each order, so records from one order never
                            // mix into the next.
                            List<ESDRecordOrderSale> docOrderDetails = new List<ESDRecordOrderSale>();
                            List<ESDRecordOrderSaleLine> docOrderLines = new List<ESDRecordOrderSaleLine>();
                            List<ESDRecordOrderSurcharge> docOrderSurcharges = new List<ESDRecordOrderSurcharge>();

                            // parentData receives the order's JSON from the details request.
                            // linedBackUpData is a single list per order, passed by reference to
                            // every child request that reads from that parent data.
                            List<JToken> parentData = new List<JToken>();
                            List<JToken> linedBackUpData = new List<JToken>();

                            // Rebuilt for each order with the summary fields, the session ID and
                            // the summary-list index, and passed to every request made for this
                            // order.
                            orderHeaders = new JObject();
                            orderHeaders.Add("keySalesOrderID", orderSmryRecord.keySalesOrderID);
                            orderHeaders.Add("salesOrderCode", orderSmryRecord.salesOrderCode);
                            orderHeaders.Add("keyCustomerAccountID", orderSmryRecord.keyCustomerAccountID);
                            orderHeaders.Add("customerAccountCode", orderSmryRecord.customerAccountCode);
                            orderHeaders.Add("createdDate", orderSmryRecord.createdDate);
                            orderHeaders.Add("dataSourceSessionID", dataSourceSessionID);
                            orderHeaders.Add("salesOrderIndex", salesOrderIndex);

                            // Fills order values into each configured mapping. Plain placeholders
                            // take the URL-encoded value and the Raw forms take it unchanged. For
                            // example, a code of "SO 1&2" gives "SO+1%262" for {salesOrderCode}
                            // and "SO 1&2" for {salesOrderCodeRaw}. Each placeholder ends in a
                            // brace, so plain forms never match inside Raw forms and the
                            // replacement order does not matter.
                            foreach (AdaptorDataMapping adstc in adaptorExportTypes)
                            {
                                if (adstc != null)
                                {
                                    string URILocation = adstc.sourceURILocation;
                                    URILocation = URILocation.Replace("{keySalesOrderID}", HttpUtility.UrlEncode(orderSmryRecord.keySalesOrderID));
                                    URILocation = URILocation.Replace("{keySalesOrderIDRaw}", orderSmryRecord.keySalesOrderID);
                                    URILocation = URILocation.Replace("{salesOrderCodeRaw}", orderSmryRecord.salesOrderCode);
                                    URILocation = URILocation.Replace("{salesOrderCode}", HttpUtility.UrlEncode(orderSmryRecord.salesOrderCode));
                                    URILocation = URILocation.Replace("{keyCustomerAccountID}", HttpUtility.UrlEncode(orderSmryRecord.keyCustomerAccountID));
                                    URILocation = URILocation.Replace("{keyCustomerAccountIDRaw}", orderSmryRecord.keyCustomerAccountID);
                                    URILocation = URILocation.Replace("{customerAccountCode}", HttpUtility.UrlEncode(orderSmryRecord.customerAccountCode));
                                    URILocation = URILocation.Replace("{customerAccountCodeRaw}", orderSmryRecord.customerAccountCode);
                                    // createdDate is inserted as its ToString form without
                                    // encoding, the same way in all four sections.
                                    URILocation = URILocation.Replace("{createdDate}", orderSmryRecord.createdDate.ToString());
                                    // {lineIndex} is deliberately left in place here. The per-line
                                    // and per-surcharge steps fill it later for each item.
                                    URILocation = URILocation.Replace("{salesOrderIndex}", salesOrderIndex.ToString());

                                    // The source table receives the same substitutions as the URI,
                                    // so a table path can vary by order.
                                    string table = adstc.sourceTable;
                                    table = table.Replace("{salesOrderCodeRaw}", orderSmryRecord.salesOrderCode);
                                    table = table.Replace("{salesOrderCode}", HttpUtility.UrlEncode(orderSmryRecord.salesOrderCode));
                                    table = table.Replace("{keySalesOrderID}", HttpUtility.UrlEncode(orderSmryRecord.keySalesOrderID));
                                    table = table.Replace("{keySalesOrderIDRaw}", orderSmryRecord.keySalesOrderID);
                                    table = table.Replace("{keyCustomerAccountID}", HttpUtility.UrlEncode(orderSmryRecord.keyCustomerAccountID));
                                    table = table.Replace("{keyCustomerAccountIDRaw}", orderSmryRecord.keyCustomerAccountID);
                                    table = table.Replace("{customerAccountCode}", HttpUtility.UrlEncode(orderSmryRecord.customerAccountCode));
                                    table = table.Replace("{customerAccountCodeRaw}", orderSmryRecord.customerAccountCode);
                                    table = table.Replace("{createdDate}", orderSmryRecord.createdDate.ToString());
                                    table = table.Replace("{salesOrderIndex}", salesOrderIndex.ToString());

                                    // The request body receives the same substitutions, letting a
                                    // POST body carry the order key or code.
                                    string content = adstc.sourceContent;
                                    content = content.Replace("{keySalesOrderID}", HttpUtility.UrlEncode(orderSmryRecord.keySalesOrderID));
                                    content = content.Replace("{keySalesOrderIDRaw}", orderSmryRecord.keySalesOrderID);
                                    content = content.Replace("{salesOrderCodeRaw}", orderSmryRecord.salesOrderCode);
                                    content = content.Replace("{salesOrderCode}", HttpUtility.UrlEncode(orderSmryRecord.salesOrderCode));
                                    content = content.Replace("{keyCustomerAccountID}", HttpUtility.UrlEncode(orderSmryRecord.keyCustomerAccountID));
                                    content = content.Replace("{keyCustomerAccountIDRaw}", orderSmryRecord.keyCustomerAccountID);
                                    content = content.Replace("{customerAccountCode}", HttpUtility.UrlEncode(orderSmryRecord.customerAccountCode));
                                    content = content.Replace("{customerAccountCodeRaw}", orderSmryRecord.customerAccountCode);
                                    content = content.Replace("{createdDate}", orderSmryRecord.createdDate.ToString());
                                    content = content.Replace("{salesOrderIndex}", salesOrderIndex.ToString());

                                    // Header text receives the same substitutions as the other
                                    // three sections.
                                    string headers = adstc.sourceHeaders;
                                    headers = headers.Replace("{keySalesOrderID}", HttpUtility.UrlEncode(orderSmryRecord.keySalesOrderID));
                                    headers = headers.Replace("{keySalesOrderIDRaw}", orderSmryRecord.keySalesOrderID);
                                    headers = headers.Replace("{salesOrderCodeRaw}", orderSmryRecord.salesOrderCode);
                                    headers = headers.Replace("{salesOrderCode}", HttpUtility.UrlEncode(orderSmryRecord.salesOrderCode));
                                    headers = headers.Replace("{keyCustomerAccountID}", HttpUtility.UrlEncode(orderSmryRecord.keyCustomerAccountID));
                                    headers = headers.Replace("{keyCustomerAccountIDRaw}", orderSmryRecord.keyCustomerAccountID);
                                    headers = headers.Replace("{customerAccountCode}", HttpUtility.UrlEncode(orderSmryRecord.customerAccountCode));
                                    headers = headers.Replace("{customerAccountCodeRaw}", orderSmryRecord.customerAccountCode);
                                    headers = headers.Replace("{createdDate}", orderSmryRecord.createdDate.ToString());
                                    headers = headers.Replace("{salesOrderIndex}", salesOrderIndex.ToString());

                                    // Stored under the mapping object itself, replacing the
                                    // strings left by the previous order.
                                    adaptorExportTartgetURILocations[adstc] = new Tuple<string, string, string, string>(URILocation, table, content, headers);
                                }
                            }

                            string sourceResultSO = orderSaleExport.sourceResult;
                            // The details mapping was checked for null before the loop and is in
                            // the substituted list, so its entry always exists at this point.
                            string sourceURILocationSO = adaptorExportTartgetURILocations[orderSaleExport].Item1;
                            string sourceTableSO = adaptorExportTartgetURILocations[orderSaleExport].Item2;
                            string sourceContentSO = adaptorExportTartgetURILocations[orderSaleExport].Item3;
                            string sourceHeaderSO = adaptorExportTartgetURILocations[orderSaleExport].Item4;

                            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to obtain details of sales order.", "Key Sales Order ID: " + orderSmryRecord.keySalesOrderID + " Sales Order Code: " + orderSmryRecord.salesOrderCode + " Key Customer Account ID: " + orderSmryRecord.keyCustomerAccountID + " Customer Account Code: " + orderSmryRecord.customerAccountCode + " Created Date: " + orderSmryRecord.createdDate, MessageLogEvent.DEBUG);
                            // Requests the order's details with a fresh HashSet and the true flag,
                            // collecting records in docOrderDetails. Through ref, parentData
                            // receives the order's JSON tokens, which the success log prints and
                            // which the child steps can be handed.
                            orderListResult = requestRecordData(addSalesOrderRecordToList, docOrderDetails, new HashSet<string>(), adaptor, orderSaleExport, "Sales Orders", orderHeaders, dataSourceSessionID, sourceURILocationSO, sourceTableSO, sourceContentSO, sourceHeaderSO, orderSaleExport.sourceResult, null, true, ref parentData);

                            if (orderListResult.resultStatus == 1)
                            {
                                // Only the first returned record is used as the order. A
                                // successful request with no records skips the order without an
                                // error, and processingSucceeded stays false, so every child step
                                // below is bypassed.
                                if (docOrderDetails.Count > 0)
                                {
                                    // Added to the output before its children are fetched. The
                                    // later steps assign lines, surcharges and payments to this
                                    // same object.
                                    orderDetailsRecord = docOrderDetails[0];
                                    dataExportSalesOrders.Add(docOrderDetails[0]);
                                    processingSucceeded = true;
                                    // Logs the first parent JSON token, or an empty string when
                                    // none was collected.
                                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Details of sales order obtained.", "Obtained Sales Order Json Data:\r\n" + (parentData.Count>0?parentData[0].ToString():""), MessageLogEvent.DEBUG);
                                }
                                else
                                {
                                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Unable to obtain details for the sales order, skipping order.", "Key Sales Order ID: " + orderSmryRecord.keySalesOrderID, MessageLogEvent.DEBUG);
                                }
                            }
                            else
                            {
                                // A failed details request ends processing: the child steps are
                                // skipped and the loop breaks at the end of this pass.
                                noError = false;
                            }

                            //get sales order lines
                            if (processingSucceeded == true && noError == true && salesOrderLineExport != null && salesOrderLineExport.adaptorDataSource != null && salesOrderLineExport.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON)
                            {
                                // Each child step runs only if the details were found, nothing has
                                // failed yet, and its own mapping uses the JSON web service
                                // source. The dictionary entry exists because substitution covered
                                // every non-null mapping.
                                string sourceURILocationSOL = adaptorExportTartgetURILocations[salesOrderLineExport].Item1;                                
                                string sourceTableSOL = adaptorExportTartgetURILocations[salesOrderLineExport].Item2;
                                string sourceContentSOL = adaptorExportTartgetURILocations[salesOrderLineExport].Item3;
                                string sourceHeaderSOL = adaptorExportTartgetURILocations[salesOrderLineExport].Item4;


                                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to obtain lines of sales order.", "Key Sales Order ID: " + orderSmryRecord.keySalesOrderID + " Sales Order Code: " + orderSmryRecord.salesOrderCode + " Key Customer Account ID: " + orderSmryRecord.keyCustomerAccountID + " Customer Account Code: " + orderSmryRecord.customerAccountCode + " Created Date: " + orderSmryRecord.createdDate, MessageLogEvent.DEBUG);

                                // When neither a URI nor a body is configured, there is no new
                                // request location. The call is instead given parentData, the
                                // order JSON already fetched, along with linedBackUpData.
                                // Otherwise a separate request is built from the substituted
                                // strings. Every child step below makes the same choice.
                                if (String.IsNullOrWhiteSpace(sourceURILocationSOL) && String.IsNullOrWhiteSpace(sourceContentSOL))
                                {
                                    orderListResult = requestRecordData(addSalesOrderLineRecordToList, docOrderLines, null, adaptor, salesOrderLineExport, "Sales Orders", orderHeaders, dataSourceSessionID, sourceURILocationSOL, sourceTableSOL, sourceContentSOL, sourceHeaderSOL, salesOrderLineExport.sourceResult, parentData, false, ref linedBackUpData);
                                }
                                else
                                {
                                    orderListResult = requestRecordData(addSalesOrderLineRecordToList, docOrderLines, null, adaptor, salesOrderLineExport, "Sales Orders", orderHeaders, dataSourceSessionID, sourceURILocationSOL, sourceTableSOL, sourceContentSOL, sourceHeaderSOL, salesOrderLineExport.sourceResult);
                                }

                                if (orderListResult.resultStatus == 1)
                                {
                                    // Sets the lines on the order record. The per-line steps below
                                    // iterate orderDetailsRecord.lines.
                                    orderDetailsRecord.lines = docOrderLines;
                                }
                                else
                                {
                                    // A failure here skips every later step for this order and
                                    // ends the order loop.
                                    noError = false;
                                }
                            }

                            //get sales order line taxes
                            if (processingSucceeded == true && noError == true && salesOrderLineTaxExport != null && salesOrderLineTaxExport.adaptorDataSource != null && salesOrderLineTaxExport.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON)
                            {
                                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to obtain line taxes of sales order.", "Key Sales Order ID: " + orderSmryRecord.keySalesOrderID + " Line Count: " + orderDetailsRecord.lines.Count, MessageLogEvent.DEBUG);

                                // Zero-based line position used for {lineIndex}. For the third
                                // line, the URI, table, body and headers receive "2".
                                int lineIndex = 0;
                                foreach (ESDRecordOrderSaleLine line in orderDetailsRecord.lines)
                                {
                                    // Only {lineIndex} is replaced here, because the order
                                    // placeholders were filled earlier. The stored strings stay
                                    // untouched, so the next line starts again from the template.
                                    string sourceURILocationLTX = adaptorExportTartgetURILocations[salesOrderLineTaxExport].Item1.Replace("{lineIndex}", lineIndex.ToString());
                                    string sourceTableLTX = adaptorExportTartgetURILocations[salesOrderLineTaxExport].Item2.Replace("{lineIndex}", lineIndex.ToString());
                                    string sourceContentLTX = adaptorExportTartgetURILocations[salesOrderLineTaxExport].Item3.Replace("{lineIndex}", lineIndex.ToString());
                                    string sourceHeadersLTX = adaptorExportTartgetURILocations[salesOrderLineTaxExport].Item4.Replace("{lineIndex}", lineIndex.ToString());

                                    // A new list for each line, so each line holds only its own
                                    // taxes.
                                    List<ESDRecordOrderLineTax> docOrderLinesTax = new List<ESDRecordOrderLineTax>();

                                    // Each line repeats the same choice between reading the parent
                                    // JSON and making its own request.
                                    if (String.IsNullOrWhiteSpace(sourceURILocationLTX) && String.IsNullOrWhiteSpace(sourceContentLTX))
                                    {
                                        orderListResult = requestRecordData(addSalesOrderLineTaxRecordToList, docOrderLinesTax, null, adaptor, salesOrderLineTaxExport, "Sales Orders", orderHeaders, dataSourceSessionID, sourceURILocationLTX, sourceTableLTX, sourceContentLTX, sourceHeadersLTX, salesOrderLineTaxExport.sourceResult, parentData, false, ref linedBackUpData);
                                    }
                                    else
                                    {
                                        orderListResult = requestRecordData(addSalesOrderLineTaxRecordToList, docOrderLinesTax, null, adaptor, salesOrderLineTaxExport, "Sales Orders", orderHeaders, dataSourceSessionID, sourceURILocationLTX, sourceTableLTX, sourceContentLTX, sourceHeadersLTX, salesOrderLineTaxExport.sourceResult);
                                    }

                                    if (orderListResult.resultStatus == 1)
                                    {
                                        // Taxes are attached to the line object, which is shared
                                        // with the order record in the output list.
                                        line.taxes = docOrderLinesTax;
                                    }
                                    else
                                    {
                                        // The first failing line stops the tax loop. The lines
                                        // after it get no taxes, and all later steps are skipped.
                                        noError = false;
                                        break;
                                    }
                                    // Incremented only after success, because a failure breaks out
                                    // before this point.
                                    lineIndex++;
                                }
                            }

                            //get sales order line attribute profiles
                            if (processingSucceeded == true && noError == true && salesOrderLineAttributeProfileExport != null && salesOrderLineAttributeProfileExport.adaptorDataSource != null && salesOrderLineAttributeProfileExport.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON)
                            {
                                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to obtain line attribute profiles of sales order.", "Key Sales Order ID: " + orderSmryRecord.keySalesOrderID + " Line Count: " + orderDetailsRecord.lines.Count, MessageLogEvent.DEBUG);

                                int lineIndex = 0;
                                foreach (ESDRecordOrderSaleLine line in orderDetailsRecord.lines)
                                {
                                    // {lineIndex} is replaced with the line position, the same way
                                    // as in the tax step.
                                    string sourceURILocationLAP = adaptorExportTartgetURILocations[salesOrderLineAttributeProfileExport].Item1.Replace("{lineIndex}", lineIndex.ToString());
                                    string sourceTableLAP = adaptorExportTartgetURILocations[salesOrderLineAttributeProfileExport].Item2.Replace("{lineIndex}", lineIndex.ToString());
                                    string sourceContentLAP = adaptorExportTartgetURILocations[salesOrderLineAttributeProfileExport].Item3.Replace("{lineIndex}", lineIndex.ToString());
                                    string sourceHeadersLAP = adaptorExportTartgetURILocations[salesOrderLineAttributeProfileExport].Item4.Replace("{lineIndex}", lineIndex.ToString());

                                    // A new profile list for each line.
                                    List<ESDRecordOrderLineAttributeProfile> docOrderLinesAttributeProfile = new List<ESDRecordOrderLineAttributeProfile>();

                                    if (String.IsNullOrWhiteSpace(sourceURILocationLAP) && String.IsNullOrWhiteSpace(sourceContentLAP))
                                    {
                                        orderListResult = requestRecordData(addSalesOrderLineAttributeProfileRecordToList, docOrderLinesAttributeProfile, null, adaptor, salesOrderLineAttributeProfileExport, "Sales Orders", orderHeaders, dataSourceSessionID, sourceURILocationLAP, sourceTableLAP, sourceContentLAP, sourceHeadersLAP, salesOrderLineAttributeProfileExport.sourceResult, parentData, false, ref linedBackUpData);
                                    }
                                    else
                                    {
                                        orderListResult = requestRecordData(addSalesOrderLineAttributeProfileRecordToList, docOrderLinesAttributeProfile, null, adaptor, salesOrderLineAttributeProfileExport, "Sales Orders", orderHeaders, dataSourceSessionID, sourceURILocationLAP, sourceTableLAP, sourceContentLAP, sourceHeadersLAP, salesOrderLineAttributeProfileExport.sourceResult);
                                    }

                                    if (orderListResult.resultStatus == 1)
                                    {
                                        // Profiles are stored in line.attributes. The attribute
                                        // value step below reads this list, so the profile step
                                        // has to run first.
                                        line.attributes = docOrderLinesAttributeProfile;
                                    }
                                    else
                                    {
                                        // A failed profile request stops the line loop, skips
                                        // later steps and ends the order loop.
                                        noError = false;
                                        break;
                                    }
                                    lineIndex++;
                                }
                            }

                            //get sales order line attribute values
                            if (processingSucceeded == true && noError == true && salesOrderLineAttributeExport != null && salesOrderLineAttributeExport.adaptorDataSource != null && salesOrderLineAttributeExport.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON)
                            {
                                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to obtain line attribute values of sales order.", "Key Sales Order ID: " + orderSmryRecord.keySalesOrderID + " Line Count: " + orderDetailsRecord.lines.Count, MessageLogEvent.DEBUG);

                                int lineIndex = 0;
                                foreach (ESDRecordOrderSaleLine line in orderDetailsRecord.lines)
                                {
                                    // The same {lineIndex} substitution is used for the attribute
                                    // value requests.
                                    string sourceURILocationLAV = adaptorExportTartgetURILocations[salesOrderLineAttributeExport].Item1.Replace("{lineIndex}", lineIndex.ToString());
                                    string sourceTableLAV = adaptorExportTartgetURILocations[salesOrderLineAttributeExport].Item2.Replace("{lineIndex}", lineIndex.ToString());
                                    string sourceContentLAV = adaptorExportTartgetURILocations[salesOrderLineAttributeExport].Item3.Replace("{lineIndex}", lineIndex.ToString());
                                    string sourceHeadersLAV = adaptorExportTartgetURILocations[salesOrderLineAttributeExport].Item4.Replace("{lineIndex}", lineIndex.ToString());

                                    // addSalesOrderLineAttributeRecordToDictionary groups the
                                    // values by attribute profile key, so they can be matched to
                                    // the line's profiles.
                                    Dictionary<string, List<ESDRecordOrderLineAttribute>> docOrderLinesAttributeValues = new Dictionary<string, List<ESDRecordOrderLineAttribute>>();

                                    if (String.IsNullOrWhiteSpace(sourceURILocationLAV) && String.IsNullOrWhiteSpace(sourceContentLAV))
                                    {
                                        orderListResult = requestRecordData(addSalesOrderLineAttributeRecordToDictionary, docOrderLinesAttributeValues, null, adaptor, salesOrderLineAttributeExport, "Sales Orders", orderHeaders, dataSourceSessionID, sourceURILocationLAV, sourceTableLAV, sourceContentLAV, sourceHeadersLAV, salesOrderLineAttributeExport.sourceResult, parentData, false, ref linedBackUpData);
                                    }
                                    else
                                    {
                                        orderListResult = requestRecordData(addSalesOrderLineAttributeRecordToDictionary, docOrderLinesAttributeValues, null, adaptor, salesOrderLineAttributeExport, "Sales Orders", orderHeaders, dataSourceSessionID, sourceURILocationLAV, sourceTableLAV, sourceContentLAV, sourceHeadersLAV, salesOrderLineAttributeExport.sourceResult);
                                    }

                                    if (orderListResult.resultStatus == 1)
                                    {
                                        // Each profile whose keyAttributeProfileID has an entry
                                        // receives that value list. Profiles without an entry are
                                        // left as they are, and keys with no matching profile are
                                        // ignored. For example, entries for P1 and P2 on a line
                                        // that has only a P1 profile set just P1's values.
                                        foreach (ESDRecordOrderLineAttributeProfile profile in line.attributes)
                                        {
                                            if (docOrderLinesAttributeValues.ContainsKey(profile.keyAttributeProfileID))
                                            {
                                                profile.values = docOrderLinesAttributeValues[profile.keyAttributeProfileID];
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A failure stops the value loop for the remaining lines
                                        // and ends the order loop.
                                        noError = false;
                                        break;
                                    }
                                    lineIndex++;
                                }
                            }

                            //get sales order Surcharge
                            if (processingSucceeded == true && noError == true && salesOrderSurchargeExport != null && salesOrderSurchargeExport.adaptorDataSource != null && salesOrderSurchargeExport.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON)
                            {
                                // Surcharges are requested once per order, so only order
                                // placeholders apply here and no line index is used.
                                string sourceURILocationSOS = adaptorExportTartgetURILocations[salesOrderSurchargeExport].Item1;
                                string sourceTableSOS = adaptorExportTartgetURILocations[salesOrderSurchargeExport].Item2;
                                string sourceContentSOS = adaptorExportTartgetURILocations[salesOrderSurchargeExport].Item3;
                                string sourceHeaderSOS = adaptorExportTartgetURILocations[salesOrderSurchargeExport].Item4;

                                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to obtain surcharges of sales order.", "Key Sales Order ID: " + orderSmryRecord.keySalesOrderID, MessageLogEvent.DEBUG);

                                // Uses the parent JSON when no URI or body is configured, and a
                                // separate request otherwise.
                                if (String.IsNullOrWhiteSpace(sourceURILocationSOS) && String.IsNullOrWhiteSpace(sourceContentSOS))
                                {
                                    orderListResult = requestRecordData(addSalesOrderSurchargeRecordToList, docOrderSurcharges, null, adaptor, salesOrderSurchargeExport, "Sales Orders", orderHeaders, dataSourceSessionID, sourceURILocationSOS, sourceTableSOS, sourceContentSOS, sourceHeaderSOS, salesOrderSurchargeExport.sourceResult, parentData, false, ref linedBackUpData);
                                }
                                else
                                {
                                    orderListResult = requestRecordData(addSalesOrderSurchargeRecordToList, docOrderSurcharges, null, adaptor, salesOrderSurchargeExport, "Sales Orders", orderHeaders, dataSourceSessionID, sourceURILocationSOS, sourceTableSOS, sourceContentSOS, sourceHeaderSOS, salesOrderSurchargeExport.sourceResult);
                                }

                                if (orderListResult.resultStatus == 1)
                                {
                                    // Surcharges are stored on the order record. The surcharge tax
                                    // step below iterates this list.
                                    orderDetailsRecord.surcharges = docOrderSurcharges;
                                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "obtained " +  docOrderSurcharges.Count + " surcharges of sales order.", "Key Sales Order ID: " + orderSmryRecord.keySalesOrderID, MessageLogEvent.DEBUG);
                                }
                                else
                                {
                                    // A failed surcharge request skips the surcharge tax and
                                    // payment steps and ends the order loop.
                                    noError = false;
                                }
                            }

                            //get sales order surcharge taxes
                            if (processingSucceeded == true && noError == true && salesOrderSurchargeTaxExport != null && salesOrderSurchargeTaxExport.adaptorDataSource != null && salesOrderSurchargeTaxExport.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON)
                            {
                                // Runs over the surcharges set by the previous step.
                                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to obtain surcharges of sales order.", "Key Sales Order ID: " + orderSmryRecord.keySalesOrderID + " Surcharge Count: " + orderDetailsRecord.surcharges.Count, MessageLogEvent.DEBUG);

                                // The surcharge position fills the same {lineIndex} placeholder
                                // that the line steps use. For the second surcharge it becomes
                                // "1".
                                int surchargeIndex = 0;
                                foreach (ESDRecordOrderSurcharge surcharge in orderDetailsRecord.surcharges)
                                {
                                    string sourceURILocationSOST = adaptorExportTartgetURILocations[salesOrderSurchargeTaxExport].Item1.Replace("{lineIndex}", surchargeIndex.ToString());
                                    string sourceTableSOST = adaptorExportTartgetURILocations[salesOrderSurchargeTaxExport].Item2.Replace("{lineIndex}", surchargeIndex.ToString());
                                    string sourceContentSOST = adaptorExportTartgetURILocations[salesOrderSurchargeTaxExport].Item3.Replace("{lineIndex}", surchargeIndex.ToString());
                                    string sourceHeadersSOST = adaptorExportTartgetURILocations[salesOrderSurchargeTaxExport].Item4.Replace("{lineIndex}", surchargeIndex.ToString());

                                    // Surcharge taxes are parsed with the same callback and record
                                    // type as line taxes.
                                    List<ESDRecordOrderLineTax> docOrderLinesTax = new List<ESDRecordOrderLineTax>();

                                    if (String.IsNullOrWhiteSpace(sourceURILocationSOST) && String.IsNullOrWhiteSpace(sourceContentSOST))
                                    {
                                        orderListResult = requestRecordData(addSalesOrderLineTaxRecordToList, docOrderLinesTax, null, adaptor, salesOrderSurchargeTaxExport, "Sales Orders", orderHeaders, dataSourceSessionID, sourceURILocationSOST, sourceTableSOST, sourceContentSOST, sourceHeadersSOST, salesOrderSurchargeTaxExport.sourceResult, parentData, false, ref linedBackUpData);
                                    }
                                    else
                                    {
                                        orderListResult = requestRecordData(addSalesOrderLineTaxRecordToList, docOrderLinesTax, null, adaptor, salesOrderSurchargeTaxExport, "Sales Orders", orderHeaders, dataSourceSessionID, sourceURILocationSOST, sourceTableSOST, sourceContentSOST, sourceHeadersSOST, salesOrderSurchargeTaxExport.sourceResult);
                                    }

                                    if (orderListResult.resultStatus == 1)
                                    {
                                        // Taxes are attached to the surcharge object held in the
                                        // order's surcharge list.
                                        surcharge.taxes = docOrderLinesTax;
                                    }
                                    else
                                    {
                                        // The first failing surcharge stops the loop. The
                                        // surcharges after it get no taxes, and payments are
                                        // skipped.
                                        noError = false;
                                        break;
                                    }
                                    
                                    // Logged only after a successful request, because a failure
                                    // breaks out above.
                                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "obtained " + docOrderLinesTax.Count + " surcharge taxes of sales order.", "Key Sales Order ID: " + orderSmryRecord.keySalesOrderID, MessageLogEvent.DEBUG);
                                    surchargeIndex++;
                                }
                            }

                            //get sales order payment
                            if (processingSucceeded == true && noError == true && salesOrderPaymentExport != null && salesOrderPaymentExport.adaptorDataSource != null && salesOrderPaymentExport.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON)
                            {
                                // Payments are requested once per order using the order-level
                                // substituted strings.
                                string sourceURILocationSOP = adaptorExportTartgetURILocations[salesOrderPaymentExport].Item1;
                                string sourceTableSOP = adaptorExportTartgetURILocations[salesOrderPaymentExport].Item2;
                                string sourceContentSOP = adaptorExportTartgetURILocations[salesOrderPaymentExport].Item3;
                                string sourceHeaderSOP = adaptorExportTartgetURILocations[salesOrderPaymentExport].Item4;

                                // A new payment list for this order.
                                List<ESDRecordOrderPayment> docPayments = new List<ESDRecordOrderPayment>();
                                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to obtain payments of sales order.","Key Sales Order ID: " + orderSmryRecord.keySalesOrderID, MessageLogEvent.DEBUG);

                                // Uses the parent JSON when no URI or body is configured, and a
                                // separate request otherwise.
                                if (String.IsNullOrWhiteSpace(sourceURILocationSOP) && String.IsNullOrWhiteSpace(sourceContentSOP))
                                {
                                    orderListResult = requestRecordData(addSalesOrderPaymentRecordToList, docPayments, null, adaptor, salesOrderPaymentExport, "Sales Orders", orderHeaders, dataSourceSessionID, sourceURILocationSOP, sourceTableSOP, sourceContentSOP, sourceHeaderSOP, salesOrderPaymentExport.sourceResult, parentData, false, ref linedBackUpData);
                                }
                                else
                                {
                                    orderListResult = requestRecordData(addSalesOrderPaymentRecordToList, docPayments, null, adaptor, salesOrderPaymentExport, "Sales Orders", orderHeaders, dataSourceSessionID, sourceURILocationSOP, sourceTableSOP, sourceContentSOP, sourceHeaderSOP, salesOrderPaymentExport.sourceResult);
                                }

                                if (orderListResult.resultStatus == 1)
                                {
                                    // Payments are stored on the order record that is already in
                                    // the output list.
                                    orderDetailsRecord.payments = docPayments;
                                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "obtained " + docPayments.Count + " payments of sales order.", "Key Sales Order ID: " + orderSmryRecord.keySalesOrderID, MessageLogEvent.DEBUG);
                                }
                                else
                                {
                                    // A failed payment request ends the order loop below.
                                    noError = false;
                                }
                            }

                            // Any failure in this order stops the run, so no later order is
                            // processed and none of the collected orders is returned.
                            if (!noError)
                            {
                                break;
                            }
                        }
                    }

                    // Success needs noError and a final status of 1. When the list is empty or
                    // every order was skipped, both still hold, so the result is a success with
                    // zero records. dataFields comes from generateColumnList on the details
                    // mapping's export field map.
                    if (noError && orderListResult.resultStatus == 1)
                    {
                        configInfo.Add("dataFields", generateColumnList(orderSaleExport.exportFieldMap));
                        dataFound = true;
                    }
                    else if (orderListResult.resultStatus != 1)
                    {
                        document.resultStatus = orderListResult.resultStatus;
                        document.message = orderListResult.message;
                    }
                }
                catch (Exception e1)
                {
                    // Uses message code 4 and the processing error status, the same as a failed
                    // duplicate check. dataFound stays false, so nothing collected is returned.
                    document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Sales Orders", 4, e1.Message);
                    document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
            }
            else
            {
                // Returned with message code 6 when the precondition fails; no request is made.
                document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Sales Orders", 6, "");
                document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Runs only after a successful run, and only when the summary mapping names a response
            // storage location. The incomplete-file helper is then called on that location.
            if (dataFound && orderSalesExport != null && !String.IsNullOrWhiteSpace(orderSalesExport.sourceResponseStorageLocation))
            {
                removeResponseDataDirectoryIncompleteFile(orderSalesExport.sourceResponseStorageLocation);
            }

            if (dataFound)
            {
                // The batch helper receives only the summary mapping, not any of the child
                // mappings.
                removeDataExportsResponseDataDirectoryIncompleteFiles(dataFound, new List<AdaptorDataMapping> { orderSalesExport });
                // Records are the orders whose details were found and which passed the duplicate
                // check, in summary-list order. configs carries dataFields.
                document.dataRecords = dataExportSalesOrders.ToArray();
                document.configs = configInfo;
                document.resultStatus = WebResultConstants.RESULT_SUCCESS;
                document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Sales Orders", 1, "");
            }

            // Returned on every path. dataRecords stays an empty array unless resultStatus is
            // success.
            return document;
        }
    }
}
