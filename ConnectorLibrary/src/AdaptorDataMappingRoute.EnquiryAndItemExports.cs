/*
 * Collects export data by walking a chain of adaptors linked through their data mapping routes. It
 * handles four kinds of data: customer account enquiry records, customer account enquiry line
 * reports, item relations and item groups. Each method looks up a named route on the current
 * adaptor and calls that adaptor for data when the route's method is NO_ROUTING or
 * PROCESS_AND_ROUTE. It then moves to the adaptor named by the route when the method is ROUTE or
 * PROCESS_AND_ROUTE. The first successful document becomes the returned document; after more than
 * one loop pass, its records, record count and dataFields config are rebuilt from every successful
 * adaptor. A failed or null document ends the walk and becomes the result, and each method keeps
 * its own lists and visited set, so calls share no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EcommerceStandardsDocuments;


namespace ConnectorLibrary
{
    // Summary:
    //     Class Representing data mapping route used by Connector Adaptor.
    public partial class AdaptorDataMappingRoute
    {
        /// <summary>
        /// Returns one enquiry document of the given record type, merged across the routed
        /// adaptors. Every adaptor gets the same filters, page number and page size, so a merged
        /// result can hold more than numberOfRecords: with a page size of 20 and two adaptors each
        /// returning 20 invoices, the result carries 40.
        /// </summary>
        public static ESDocumentCustomerAccountEnquiry getRoutedDataExportCustomerAccountEnquiryRecords(Adaptor adaptor, string keyCustomerAccountID, string recordType, long beginDate, long endDate, int pageNumber, int numberOfRecords, string outstandingRecords, string searchString = null, string keyRecordIDs = null, string searchType = null)
        {
            // Starts as an unknown-error document. It is returned unchanged when no adaptor on the
            // chain is ever called, for example when the record type is unsupported.
            ESDocumentCustomerAccountEnquiry result = new ESDocumentCustomerAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Customer Account Enquiry", 5), new Dictionary<string, string>());
            ConnectorLibrary.AdaptorDataMappingRoute route = null;
            // Cleared to end the walk by an unsupported record type, a failed adaptor document, a
            // route that does not forward, an unusable next adaptor, or the cycle cap.
            bool goRouting = true;
            // Only the first successful document is kept as the result object; later successful
            // documents add only their records and data field names.
            bool firstDocument = true;
            // The adaptor whose routes are read on the current pass. It starts at the requesting
            // adaptor and advances along routingConnectorAdaptorID.
            Adaptor routedAdaptor = adaptor;
            // Counts loop passes. A count above one after the loop means the gathered lists are
            // written into the result.
            int routingLoopCount = 0;
            // One accumulator per record type, but only the list matching recordType is ever
            // filled; the others stay empty and become empty arrays in a merged result.
            List<ESDRecordCustomerAccountEnquiryBackOrder> outputBackOrderList = new List<ESDRecordCustomerAccountEnquiryBackOrder>();
            List<ESDRecordCustomerAccountEnquiryCredit> outputCreditList = new List<ESDRecordCustomerAccountEnquiryCredit>();
            List<ESDRecordCustomerAccountEnquiryInvoice> outputInvoiceList = new List<ESDRecordCustomerAccountEnquiryInvoice>();
            List<ESDRecordCustomerAccountEnquiryOrderSale> outputOrderSaleList = new List<ESDRecordCustomerAccountEnquiryOrderSale>();
            List<ESDRecordCustomerAccountEnquiryPayment> outputPaymentList = new List<ESDRecordCustomerAccountEnquiryPayment>();
            List<ESDRecordCustomerAccountEnquiryTransaction> outputTransactionList = new List<ESDRecordCustomerAccountEnquiryTransaction>();
            List<ESDRecordCustomerAccountEnquiryQuote> outputQuoteList = new List<ESDRecordCustomerAccountEnquiryQuote>();
            // IDs of adaptors already forwarded to, which stops a chain that loops back. The
            // requesting adaptor is never added here; the separate ID comparison keeps the walk
            // from returning to it.
            HashSet<int> adaptorProcessed = new HashSet<int>();
            // Union of the comma-separated dataFields configs from each successful document, so a
            // field named by two adaptors appears once.
            HashSet<string> dataFieldHashSet = new HashSet<string>();

            // Each supported record type maps to the route name looked up on every adaptor in the
            // chain. An unmatched type turns routing off, and the initial unknown-error document
            // is returned.
            string dataMappingRouteName = "";
            if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE)
            {
                dataMappingRouteName = "customeraccountrecordinvoice";
            }
            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE)
            {
                dataMappingRouteName = "customeraccountrecordordersale";
            }
            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER)
            {
                dataMappingRouteName = "customeraccountrecordorderback";
            }
            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT)
            {
                dataMappingRouteName = "customeraccountrecordcredit";
            }
            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT)
            {
                dataMappingRouteName = "customeraccountrecordpayment";
            }
            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_TRANSACTION)
            {
                dataMappingRouteName = "customeraccountrecordtransaction";
            }
            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_QUOTE)
            {
                dataMappingRouteName = "exportcustomeraccountrecordquote";
            }
            else
            {
                goRouting = false;
            }
            // Tracks the step in progress so that the exception message in the catch block reports
            // where the walk stopped.
            string lastAction = "Starting routing";
            try
            {
                while (goRouting)
                {
                    lastAction = "Getting next route";
                    // When the current adaptor has no route of this name, the pass changes nothing
                    // except the count, and the cycle cap then ends the loop.
                    if (routedAdaptor.dataMappingRoutes.TryGetValue(dataMappingRouteName, out route))
                    {
                        // NO_ROUTING and PROCESS_AND_ROUTE both mean this adaptor supplies data
                        // itself; a ROUTE-only route skips straight to forwarding.
                        if (route.routingMethod == ROUTING_METHOD_NO_ROUTING || route.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                        {
                            // The progress message is logged under the routed adaptor's ID but
                            // with the requesting adaptor's name.
                            Adaptor.setDataExportMessage(routedAdaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Customer Account Enquiry", 8, "Routing Adaptor: " + routedAdaptor.adaptorName);
                            lastAction = "Calling adaptor to get data";
                            ESDocumentCustomerAccountEnquiry outputDocument = routedAdaptor.getCustomerAccountRecords(keyCustomerAccountID, recordType, beginDate, endDate, pageNumber, numberOfRecords, outstandingRecords, searchString, keyRecordIDs, searchType);
                            lastAction = "Checking adaptor returned data";
                            // Only a non-null document with resultStatus 1 counts as success;
                            // anything else stops the walk in the else branch.
                            if ((outputDocument != null) && (outputDocument.resultStatus == 1))
                            {
                                lastAction = "Adaptor returned data";
                                if (firstDocument == true)
                                {
                                    lastAction = "First document found";
                                    // The first successful document object itself becomes the
                                    // result, so the merge after the loop overwrites that
                                    // document's own arrays and configs.
                                    result = outputDocument;
                                    firstDocument = false;
                                }

                                lastAction = "Obtaining records from document";
                                // Only the array matching recordType is read. A null array adds
                                // nothing, but the document still counts as a success.
                                if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE)
                                {
                                    if (outputDocument.invoiceRecords != null)
                                    {
                                        outputInvoiceList.AddRange(outputDocument.invoiceRecords);
                                    }
                                }
                                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE)
                                {
                                    if (outputDocument.orderSaleRecords != null)
                                    {
                                        outputOrderSaleList.AddRange(outputDocument.orderSaleRecords);
                                    }
                                }
                                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER)
                                {
                                    if (outputDocument.backOrderRecords != null)
                                    {
                                        outputBackOrderList.AddRange(outputDocument.backOrderRecords);
                                    }
                                }
                                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT)
                                {
                                    if (outputDocument.creditRecords != null)
                                    {
                                        outputCreditList.AddRange(outputDocument.creditRecords);
                                    }
                                }
                                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT)
                                {
                                    if (outputDocument.paymentRecords != null)
                                    {
                                        outputPaymentList.AddRange(outputDocument.paymentRecords);
                                    }
                                }
                                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_TRANSACTION)
                                {
                                    if (outputDocument.transactionRecords != null)
                                    {
                                        outputTransactionList.AddRange(outputDocument.transactionRecords);
                                    }
                                }
                                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_QUOTE)
                                {
                                    if (outputDocument.quoteRecords != null)
                                    {
                                        outputQuoteList.AddRange(outputDocument.quoteRecords);
                                    }
                                }

                                lastAction = "Obtaining data fields from document";
                                string dataFields;
                                // Example: fields "a,b" from one adaptor and "b,,c" from another
                                // leave a, b and c in the set, because empty entries are dropped
                                // and repeats are skipped.
                                if (outputDocument.configs.TryGetValue("dataFields", out dataFields))
                                {
                                    string[] dataFieldArray = dataFields.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
                                    for (int i = 0; i < dataFieldArray.Length; ++i)
                                    {
                                        if (dataFieldHashSet.Contains(dataFieldArray[i]) == false)
                                        {
                                            dataFieldHashSet.Add(dataFieldArray[i]);
                                        }
                                    }
                                }

                            }
                            else
                            {
                                // The failing document, even a null one, replaces any earlier
                                // success, so records gathered from earlier adaptors are not
                                // returned.
                                result = outputDocument;
                                goRouting = false;
                            }
                        }


                        lastAction = "Getting next adaptor to route";
                        // Forwarding happens only while no failure has occurred and the method is
                        // ROUTE or PROCESS_AND_ROUTE; a NO_ROUTING route ends the walk after this
                        // adaptor.
                        if ((goRouting == true) && (route.routingMethod == ROUTING_METHOD_ROUTE || route.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE))
                        {
                            Adaptor routedToAdaptor = ConnectorHostConfig.tryGetAdaptor(route.routingConnectorAdaptorID);
                            lastAction = "Finding details of next adaptor to route";
                            // The next adaptor must exist, must not be the requesting adaptor and
                            // must not have been visited. A chain A to B to A therefore stops
                            // after B.
                            if ((routedToAdaptor != null) && (routedToAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID) && (adaptorProcessed.Contains(routedToAdaptor.connectorAdaptorID) == false))
                            {
                                routedAdaptor = routedToAdaptor;
                                adaptorProcessed.Add(routedToAdaptor.connectorAdaptorID);
                            }
                            else
                            {
                                goRouting = false;
                            }
                        }
                        else
                        {
                            goRouting = false;
                        }
                    }

                    // Passes are counted at the end of each iteration, so the loop runs at most
                    // MAX_ADAPTOR_ROUTING_CYCLES plus one times; with a cap of 3 it would stop
                    // after the fourth pass.
                    ++routingLoopCount;

                    lastAction = "end of route";
                    if (routingLoopCount > MAX_ADAPTOR_ROUTING_CYCLES)
                    {
                        goRouting = false;
                    }
                }

                lastAction = "getting final status of route";
                // After a single pass, the adaptor's document is returned untouched, with its own
                // count and dataFields. After several passes, the result is rebuilt from the
                // accumulators even when only one adaptor supplied data.
                if ((result.resultStatus == 1) && (routingLoopCount > 1))
                {
                    lastAction = "adding record list to final document";
                    // All seven arrays are overwritten. Those not matching recordType become
                    // empty, even if the first document had filled them.
                    result.backOrderRecords = outputBackOrderList.ToArray();
                    result.creditRecords = outputCreditList.ToArray();
                    result.invoiceRecords = outputInvoiceList.ToArray();
                    result.orderSaleRecords = outputOrderSaleList.ToArray();
                    result.paymentRecords = outputPaymentList.ToArray();
                    result.transactionRecords = outputTransactionList.ToArray();
                    result.quoteRecords = outputQuoteList.ToArray();

                    lastAction = "adding record count to final document";
                    // The count becomes the merged list size, replacing the first document's
                    // value: 10 invoices from one adaptor and 5 from the next give 15.
                    if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE)
                    {
                        result.totalDataRecords = outputInvoiceList.Count;
                    }
                    else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE)
                    {
                        result.totalDataRecords = outputOrderSaleList.Count;
                    }
                    else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER)
                    {
                        result.totalDataRecords = outputBackOrderList.Count;
                    }
                    else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT)
                    {
                        result.totalDataRecords = outputCreditList.Count;
                    }
                    else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT)
                    {
                        result.totalDataRecords = outputPaymentList.Count;
                    }
                    else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_TRANSACTION)
                    {
                        result.totalDataRecords = outputTransactionList.Count;
                    }
                    else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_QUOTE)
                    {
                        result.totalDataRecords = outputQuoteList.Count;
                    }

                    lastAction = "adding data fields to final document";
                    // dataFields is rewritten only when the first document already had that key;
                    // otherwise the gathered names are not added.
                    if (result.configs != null && result.configs.ContainsKey("dataFields"))
                    {
                        result.configs["dataFields"] = String.Join(",", dataFieldHashSet.ToArray());
                    }
                }
            }
            catch (Exception e)
            {
                // Logs the exception with the last recorded step. It then returns whatever result
                // held at that moment, which may be a first document that has not been merged yet.
                Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Customer Account Enquiry", 4, "Unable to get customer account enquiry records due to exception. Error: " + e.Message + " Last Action: " + lastAction);
            }


            return result;
        }


        /// <summary>
        /// Line-report variant of the enquiry walk, with no exception handling, so an exception
        /// from an adaptor call reaches the caller. Only the invoice record type is given a route
        /// name here.
        /// </summary>
        public static ESDocumentCustomerAccountEnquiryLine getRoutedDataExportCustomerAccountEnquiryLineReport(Adaptor adaptor, string keyCustomerAccountID, string recordType, string reportID, string orderByField, string orderByDirection, int pageNumber, int numberOfRecords)
        {
            // Unknown-error starting document, returned as is when no adaptor is called.
            ESDocumentCustomerAccountEnquiryLine result = new ESDocumentCustomerAccountEnquiryLine(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Customer Account Enquiry Line Report", 5), new Dictionary<string, string>());
            ConnectorLibrary.AdaptorDataMappingRoute route = null;
            bool goRouting = true;
            bool firstDocument = true;
            Adaptor routedAdaptor = adaptor;
            // Counted after every iteration; the value after the loop decides whether the gathered
            // lines are merged into the result.
            int routingLoopCount = 0;
            List<ESDRecordCustomerAccountEnquiryBackOrderLine> outputBackOrderList = new List<ESDRecordCustomerAccountEnquiryBackOrderLine>();
            List<ESDRecordCustomerAccountEnquiryCreditLine> outputCreditList = new List<ESDRecordCustomerAccountEnquiryCreditLine>();
            List<ESDRecordCustomerAccountEnquiryInvoiceLine> outputInvoiceList = new List<ESDRecordCustomerAccountEnquiryInvoiceLine>();
            List<ESDRecordCustomerAccountEnquiryOrderSaleLine> outputOrderSaleList = new List<ESDRecordCustomerAccountEnquiryOrderSaleLine>();
            List<ESDRecordCustomerAccountEnquiryPaymentLine> outputPaymentList = new List<ESDRecordCustomerAccountEnquiryPaymentLine>();
            // Visited adaptor IDs; together with the check against the requesting adaptor, this
            // ends chains that loop back.
            HashSet<int> adaptorProcessed = new HashSet<int>();
            HashSet<string> dataFieldHashSet = new HashSet<string>();

            string dataMappingRouteName = "";
            if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE)
            {
                dataMappingRouteName = "exportcustomeraccountreportinvoiceline";
            }
            while (goRouting)
            {
                if (routedAdaptor.dataMappingRoutes.TryGetValue(dataMappingRouteName, out route))
                {
                    // This adaptor supplies line data itself only for NO_ROUTING or
                    // PROCESS_AND_ROUTE routes.
                    if (route.routingMethod == ROUTING_METHOD_NO_ROUTING || route.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    {
                        Adaptor.setDataExportMessage(routedAdaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Customer Account Enquiry Line Report", 8, "Routing Adaptor: " + routedAdaptor.adaptorName);
                        ESDocumentCustomerAccountEnquiryLine outputDocument = routedAdaptor.getCustomerAccountEnquiryLineReport(keyCustomerAccountID, recordType, reportID, orderByField, orderByDirection, pageNumber, numberOfRecords);
                        // Success needs a non-null document with resultStatus 1. Otherwise that
                        // document, even null, becomes the result and the walk stops.
                        if ((outputDocument != null) && (outputDocument.resultStatus == 1))
                        {
                            if (firstDocument == true)
                            {
                                result = outputDocument;
                                firstDocument = false;
                            }

                            // Each branch also needs the matching array to be non-null; a null
                            // array adds nothing, and the document still counts as a success.
                            if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE && outputDocument.invoiceLineRecords != null)
                            {
                                outputInvoiceList.AddRange(outputDocument.invoiceLineRecords);
                            }
                            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE && outputDocument.orderSaleLineRecords != null)
                            {
                                outputOrderSaleList.AddRange(outputDocument.orderSaleLineRecords);
                            }
                            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER && outputDocument.backOrderLineRecords != null)
                            {
                                outputBackOrderList.AddRange(outputDocument.backOrderLineRecords);
                            }
                            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT && outputDocument.creditLineRecords != null)
                            {
                                outputCreditList.AddRange(outputDocument.creditLineRecords);
                            }
                            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT && outputDocument.paymentLineRecords != null)
                            {
                                outputPaymentList.AddRange(outputDocument.paymentLineRecords);
                            }

                            string dataFields;
                            // Unlike in the enquiry method, a document without configs is accepted
                            // here and simply adds no field names.
                            if (outputDocument.configs != null && outputDocument.configs.TryGetValue("dataFields", out dataFields))
                            {
                                string[] dataFieldArray = dataFields.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
                                for (int i = 0; i < dataFieldArray.Length; ++i)
                                {
                                    if (dataFieldHashSet.Contains(dataFieldArray[i]) == false)
                                    {
                                        dataFieldHashSet.Add(dataFieldArray[i]);
                                    }
                                }
                            }
                        }
                        else
                        {
                            result = outputDocument;
                            goRouting = false;
                        }
                    }

                    // Forwards only when nothing has failed and the route is ROUTE or
                    // PROCESS_AND_ROUTE.
                    if ((goRouting == true) && (route.routingMethod == ROUTING_METHOD_ROUTE || route.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE))
                    {
                        Adaptor routedToAdaptor = ConnectorHostConfig.tryGetAdaptor(route.routingConnectorAdaptorID);
                        // The same rules as the enquiry walk apply: the next adaptor must exist,
                        // must not be the requesting adaptor and must not have been visited.
                        if ((routedToAdaptor != null) && (routedToAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID) && (adaptorProcessed.Contains(routedToAdaptor.connectorAdaptorID) == false))
                        {
                            routedAdaptor = routedToAdaptor;
                            adaptorProcessed.Add(routedToAdaptor.connectorAdaptorID);
                        }
                        else
                        {
                            goRouting = false;
                        }
                    }
                    else
                    {
                        goRouting = false;
                    }
                }

                ++routingLoopCount;

                // Caps the walk at MAX_ADAPTOR_ROUTING_CYCLES plus one passes.
                if (routingLoopCount > MAX_ADAPTOR_ROUTING_CYCLES)
                {
                    goRouting = false;
                }
            }

            // The null check covers a failing adaptor that returned null, which then comes back to
            // the caller as null.
            if ((result != null) && (result.resultStatus == 1) && (routingLoopCount > 1))
            {
                // All five line arrays are replaced; those not matching recordType become empty.
                result.backOrderLineRecords = outputBackOrderList.ToArray();
                result.creditLineRecords = outputCreditList.ToArray();
                result.invoiceLineRecords = outputInvoiceList.ToArray();
                result.orderSaleLineRecords = outputOrderSaleList.ToArray();
                result.paymentLineRecords = outputPaymentList.ToArray();

                if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE)
                {
                    result.totalDataRecords = outputInvoiceList.Count;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE)
                {
                    result.totalDataRecords = outputOrderSaleList.Count;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER)
                {
                    result.totalDataRecords = outputBackOrderList.Count;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT)
                {
                    result.totalDataRecords = outputCreditList.Count;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT)
                {
                    result.totalDataRecords = outputPaymentList.Count;
                }
                // Unlike the enquiry method, the dataFields key is written whether or not the
                // first document had it.
                result.configs["dataFields"] = String.Join(",", dataFieldHashSet.ToArray());
            }
            return result;
        }

        /// <summary>
        /// Merges item relation records from every adaptor on the exportitemrelation route chain.
        /// The adaptor call takes no filter or paging arguments, so each adaptor is asked for the
        /// same export.
        /// </summary>
        public static ESDocumentItemRelation getRoutedDataExportItemRelations(Adaptor adaptor)
        {
            // Starts as an unknown-error document with an empty record array, returned as is when
            // no adaptor supplies a document.
            ESDocumentItemRelation result = new ESDocumentItemRelation(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Item Relations", 5), new ESDRecordItemRelation[0], new Dictionary<string, string>());
            ConnectorLibrary.AdaptorDataMappingRoute route = null;
            bool goRouting = true;
            bool firstDocument = true;
            Adaptor routedAdaptor = adaptor;
            int routingLoopCount = 0;
            List<ESDRecordItemRelation> outputList = new List<ESDRecordItemRelation>();
            HashSet<int> adaptorProcessed = new HashSet<int>();
            HashSet<string> dataFieldHashSet = new HashSet<string>();

            while (goRouting)
            {
                // The route name is fixed, so every adaptor in the chain is looked up under the
                // same key.
                if (routedAdaptor.dataMappingRoutes.TryGetValue("exportitemrelation", out route))
                {
                    if (route.routingMethod == ROUTING_METHOD_NO_ROUTING || route.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    {
                        Adaptor.setDataExportMessage(routedAdaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Item Relations", 8, "Routing Adaptor: " + routedAdaptor.adaptorName);
                        ESDocumentItemRelation outputDocument = routedAdaptor.getItemRelations();
                        // A null or non-success document ends the walk in the else branch and
                        // becomes the result.
                        if ((outputDocument != null) && (outputDocument.resultStatus == 1))
                        {
                            if (firstDocument == true)
                            {
                                result = outputDocument;
                                firstDocument = false;
                            }

                            // Records are appended in chain order, so the first adaptor's
                            // relations come first; the same relation from two adaptors is kept
                            // twice.
                            outputList.AddRange(outputDocument.dataRecords);

                            string dataFields;
                            // Field names from each document are merged into the set so the final
                            // dataFields lists each name once.
                            if (outputDocument.configs.TryGetValue("dataFields", out dataFields))
                            {
                                string[] dataFieldArray = dataFields.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
                                for (int i = 0; i < dataFieldArray.Length; ++i)
                                {
                                    if (dataFieldHashSet.Contains(dataFieldArray[i]) == false)
                                    {
                                        dataFieldHashSet.Add(dataFieldArray[i]);
                                    }
                                }
                            }
                        }
                        else
                        {
                            result = outputDocument;
                            goRouting = false;
                        }
                    }

                    if ((goRouting == true) && (route.routingMethod == ROUTING_METHOD_ROUTE || route.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE))
                    {
                        Adaptor routedToAdaptor = ConnectorHostConfig.tryGetAdaptor(route.routingConnectorAdaptorID);
                        // Stops when the next adaptor is missing, is the requesting adaptor or was
                        // already visited.
                        if ((routedToAdaptor != null) && (routedToAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID) && (adaptorProcessed.Contains(routedToAdaptor.connectorAdaptorID) == false))
                        {
                            routedAdaptor = routedToAdaptor;
                            adaptorProcessed.Add(routedToAdaptor.connectorAdaptorID);
                        }
                        else
                        {
                            goRouting = false;
                        }
                    }
                    else
                    {
                        goRouting = false;
                    }
                }

                ++routingLoopCount;

                // Caps the walk at MAX_ADAPTOR_ROUTING_CYCLES plus one passes.
                if (routingLoopCount > MAX_ADAPTOR_ROUTING_CYCLES)
                {
                    goRouting = false;
                }
            }

            // Records, count and dataFields are replaced only after more than one pass; for
            // example, 12 relations from one adaptor and 8 from the next give totalDataRecords 20.
            if ((result != null) && (result.resultStatus == 1) && (routingLoopCount > 1))
            {
                result.dataRecords = outputList.ToArray();
                result.totalDataRecords = outputList.Count();
                result.configs["dataFields"] = String.Join(",", dataFieldHashSet.ToArray());
            }
            return result;
        }


        /// <summary>
        /// Item group variant of the same walk over the exportitemgroup route chain. It merges
        /// groups in the same way as item relations.
        /// </summary>
        public static ESDocumentItemGroup getRoutedDataExportItemGroups(Adaptor adaptor)
        {
            // Unknown-error starting document with an empty group array, returned as is when no
            // adaptor on the chain is called.
            ESDocumentItemGroup result = new ESDocumentItemGroup(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Item Groups", 5), new ESDRecordItemGroup[0], new Dictionary<string, string>());
            ConnectorLibrary.AdaptorDataMappingRoute route = null;
            bool goRouting = true;
            bool firstDocument = true;
            Adaptor routedAdaptor = adaptor;
            int routingLoopCount = 0;
            List<ESDRecordItemGroup> outputList = new List<ESDRecordItemGroup>();
            HashSet<int> adaptorProcessed = new HashSet<int>();
            HashSet<string> dataFieldHashSet = new HashSet<string>();

            while (goRouting)
            {
                // The route is looked up again on each adaptor in turn, so each link in the chain
                // decides on its own whether to supply data and whether to forward.
                if (routedAdaptor.dataMappingRoutes.TryGetValue("exportitemgroup", out route))
                {
                    if (route.routingMethod == ROUTING_METHOD_NO_ROUTING || route.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    {
                        Adaptor.setDataExportMessage(routedAdaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Item Groups", 8, "Routing Adaptor: " + routedAdaptor.adaptorName);
                        ESDocumentItemGroup outputDocument = routedAdaptor.getItemGroups();
                        // A failing or null document stops the walk and becomes the result,
                        // discarding groups gathered earlier.
                        if ((outputDocument != null) && (outputDocument.resultStatus == 1))
                        {
                            if (firstDocument == true)
                            {
                                result = outputDocument;
                                firstDocument = false;
                            }



                            // Groups accumulate in chain order, and a group returned by two
                            // adaptors appears twice.
                            outputList.AddRange(outputDocument.dataRecords);

                            string dataFields;
                            if (outputDocument.configs.TryGetValue("dataFields", out dataFields))
                            {
                                string[] dataFieldArray = dataFields.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
                                for (int i = 0; i < dataFieldArray.Length; ++i)
                                {
                                    if (dataFieldHashSet.Contains(dataFieldArray[i]) == false)
                                    {
                                        dataFieldHashSet.Add(dataFieldArray[i]);
                                    }
                                }
                            }
                        }
                        else
                        {
                            result = outputDocument;
                            goRouting = false;
                        }
                    }

                    if ((goRouting == true) && (route.routingMethod == ROUTING_METHOD_ROUTE || route.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE))
                    {
                        Adaptor routedToAdaptor = ConnectorHostConfig.tryGetAdaptor(route.routingConnectorAdaptorID);
                        // The same rules apply: the next adaptor must exist, must not be the
                        // requesting adaptor and must not have been visited.
                        if ((routedToAdaptor != null) && (routedToAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID) && (adaptorProcessed.Contains(routedToAdaptor.connectorAdaptorID) == false))
                        {
                            routedAdaptor = routedToAdaptor;
                            adaptorProcessed.Add(routedToAdaptor.connectorAdaptorID);
                        }
                        else
                        {
                            goRouting = false;
                        }
                    }
                    else
                    {
                        goRouting = false;
                    }
                }

                ++routingLoopCount;

                if (routingLoopCount > MAX_ADAPTOR_ROUTING_CYCLES)
                {
                    goRouting = false;
                }
            }

            // After a single pass, the adaptor's document is returned unchanged. After more
            // passes, its groups, count and dataFields are replaced with the merged values.
            if ((result != null) && (result.resultStatus == 1) && (routingLoopCount > 1))
            {
                result.dataRecords = outputList.ToArray();
                result.totalDataRecords = outputList.Count();
                result.configs["dataFields"] = String.Join(",", dataFieldHashSet.ToArray());
            }

            return result;
        }
    }
}
