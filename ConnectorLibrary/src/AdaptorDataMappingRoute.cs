using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using EcommerceStandardsDocuments;

namespace ConnectorLibrary
{
    // class to represent adaptors routing records
    public partial class AdaptorDataMappingRoute
    {
        public int adaptorRouteDataMappingID;
        /// <summary>
        /// Defaults are only seen if a caller reads fields before the constructor assigns them; the
        /// constructor always overwrites all five.
        /// </summary>
        public int dataMappingID = 0;
        public string dataMappingName = "";
        public int routingConnectorAdaptorID = 0;
        /// <summary>
        /// The routing method is compared by string equality with the ROUTING_METHOD_ constants. A
        /// value matching none of them makes the routed methods stop after the first lookup without
        /// calling the adaptor.
        /// </summary>
        public string routingMethod = ROUTING_METHOD_NO_ROUTING;

        public AdaptorDataMappingRoute(int adaptorRouteDataMappingID, int dataMappingID, string dataMappingName, 
            int routingConnectorAdaptorID, string routingMethod)
        {
            this.adaptorRouteDataMappingID = adaptorRouteDataMappingID;
            this.dataMappingID = dataMappingID;
            this.dataMappingName = dataMappingName;
            this.routingConnectorAdaptorID = routingConnectorAdaptorID;
            this.routingMethod = routingMethod;
        }

        // static function to retrieve a dictionary list of AdaptorDataMappingRouting objects, with the dataMappingName as they key and the AdaptorDataMappingRouting object as value
        public static Dictionary<string, AdaptorDataMappingRoute> getAdaptorDataMappingRoutes(int connectorAdaptorID,
            string localDataSourceLocation)
        {
            Dictionary<string, AdaptorDataMappingRoute> newAdaptorDataMappings = new Dictionary<string, AdaptorDataMappingRoute>();
            // The CASE turns a NULL RoutingConnectorAdaptor_id into 0, so Convert.ToInt32 on
            // column 3 never sees DBNull. A mapping with no paired adaptor therefore loads with
            // routingConnectorAdaptorID 0. The column positions 0 to 4 read below must match the
            // order of this SELECT list.
            dbResult fndMappings = LocalDatabaseConnector.executeQuery("SELECT AdaptorRouteDataMapping_id," +
                    " data_mapping.DataMapping_id," +
                    " data_mapping.DataMappingName," +
                    " CASE WHEN RoutingConnectorAdaptor_id IS NULL THEN 0 ELSE RoutingConnectorAdaptor_id END," +
                    " RoutingMethod" +
                    " FROM adaptor_route_data_mapping" +
                    " INNER JOIN data_mapping ON (data_mapping.DataMapping_id = adaptor_route_data_mapping.DataMapping_id)" +
                    " WHERE ConnectorAdaptor_id = " + connectorAdaptorID, localDataSourceLocation);
            // If the query fails, the error is logged and an empty dictionary is returned. An
            // adaptor then has no routes at all, and every routed call below starts with a failed
            // TryGetValue on it.
            if (fndMappings.result)
            {
                for (int i = 0; i < fndMappings.resultSet.Rows.Count; i++)
                {
                    // The data mapping name becomes the dictionary key. The routed methods look it
                    // up with fixed lowercase keys such as "inventory" or "importordersale", and
                    // Dictionary lookups are case sensitive.
                    string dataMappingName = fndMappings.resultSet.Rows[i][2].ToString();

                    AdaptorDataMappingRoute newAdaptorDataMappingRoute = new AdaptorDataMappingRoute(
                            Convert.ToInt32(fndMappings.resultSet.Rows[i][0]),
                            Convert.ToInt32(fndMappings.resultSet.Rows[i][1]),
                            dataMappingName,
                            Convert.ToInt32(fndMappings.resultSet.Rows[i][3]),
                            fndMappings.resultSet.Rows[i][4].ToString()
                        );

                    // Dictionary.Add throws ArgumentException if two rows for the same adaptor
                    // share a DataMappingName. So each adaptor may have at most one route per data
                    // mapping.
                    newAdaptorDataMappings.Add(dataMappingName, newAdaptorDataMappingRoute);
                }
            }
            else
            {
                MessageLogEvent.addMessage("Config Host Config", "Unable to (re)load data mapping routing into adaptor ID: " + connectorAdaptorID,
                            fndMappings.message, MessageLogEvent.ERROR_SEVERE); // log error
            }

            return newAdaptorDataMappings;
        }

        // process and take into account the order sales routing methods when inserting an order sale
        public static ESDocument insertedRoutedDataImportOrderSale(Adaptor adaptor, ESDRecordOrderSale salesOrderRecord)
        {
            // the return result which a main instance of this method call must provide back to the call
            ESDocument returnResult = new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, // error code, the default should be some error
                    Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), // connector ID
                        adaptor.adaptorName, // adaptor name
                        "Order Sale", // data record type
                        5, // processed status
                        "", // source database system
                        "" // destination database system
                    )
                );

            // Rebound by TryGetValue on every pass, so it always holds the route of the adaptor
            // currently offering.
            AdaptorDataMappingRoute adaptorDataMappingRoute = null;
            // Stays true while the chain should continue. Every exit path sets it false except a
            // missing route on the current adaptor; in that case only the cycle cap ends the loop.
            bool runNextDataProcess = true;
            // True until the first successful adaptor result is kept. The first success wins, and
            // later successes do not replace it.
            bool hasMainResult = true;

            // the adaptor to use to import order and process any routing
            Adaptor offeringAdaptor = adaptor;

            // Counts loop passes, including passes where the current adaptor had no
            // "importordersale" route. The loop runs at most MAX_ADAPTOR_ROUTING_CYCLES + 1
            // passes. For example, with a cap of 10 the eleventh pass raises the count to 11 and
            // stops the loop.
            int routingCyclesPerformed = 0;
            // Holds adaptors already routed to, so a chain A -> B -> C -> B stops instead of
            // revisiting B. The starting adaptor is not added here; it is excluded separately by
            // comparing against adaptor.connectorAdaptorID.
            HashSet<int> cyclingRouteAdaptors = new HashSet<int>();

            // process any data import routing and call on export of same type
            while (runNextDataProcess)
            {
                // check that a data mapping exist using the "Order Sale" category needs to be handled
                if (offeringAdaptor.dataMappingRoutes.TryGetValue("importordersale", out adaptorDataMappingRoute))
                {
                    // if the "NO_ROUTING" or "PROCESS_AND_ROUTE" method than process through the current offering adaptor
                    if (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_NO_ROUTING
                        || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    {
                        // update the extra message to actual adaptor being processed
                        Adaptor.setDataExportMessage(offeringAdaptor.connectorAdaptorID.ToString(), // connector ID
                                adaptor.adaptorName, // feed adaptor name
                                "Order Sale", // data record type
                                8, // processed status
                                "Routing Adaptor: " + offeringAdaptor.adaptorName // extra message
                            );

                        // attempt to call the export on the adaptor which will provide the data or return an error
                        ESDocument adaptorResultDoc = offeringAdaptor.importOrderSale(salesOrderRecord);
                        // check if we the results are valid and if we should remember them or overwrite previous records based on the hasMainResult flag
                        if (adaptorResultDoc != null && adaptorResultDoc.resultStatus == 1)
                        {
                            // Only the first successful import is returned. Later adaptors in the
                            // chain still import the same record, but their documents are
                            // discarded.
                            if (hasMainResult)
                            {
                                // The status message built with processed status 8 is not stored,
                                // so a successful result carries whatever message the adaptor
                                // itself set.
                                returnResult = adaptorResultDoc; // update the main result
                                hasMainResult = false; // we have recorded a value in main return results from main routine
                            }
                        }
                        else
                        {
                            // pass through to the return result, the mail processing loop spoke failed
                            returnResult = adaptorResultDoc;
                            // A failure at any step ends the chain and replaces any earlier
                            // success. The caller then sees the failing document, which may be
                            // null if the adaptor returned null.
                            runNextDataProcess = false; // end the loop processing as there are no more passes along the routing routine.
                        }
                    }

                    // if the routingMethod is "ROUTE" or "PROCESS_AND_ROUTE", than switch offering adaptor to the paired adaptor
                    if (runNextDataProcess == true
                        && (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_ROUTE
                        || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    )
                    {
                        // attempt to fetch the next adaptor in the routing
                        Adaptor routeAdaptor = ConnectorHostConfig.tryGetAdaptor(adaptorDataMappingRoute.routingConnectorAdaptorID);
                        // if there is a routing adaptor, and it differs from the original adaptor, than switch to this adaptor and do the routing process
                        if (routeAdaptor != null && routeAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID
                            && cyclingRouteAdaptors.Contains(routeAdaptor.connectorAdaptorID) == false
                        )
                        {
                            // The next pass looks up "importordersale" on this adaptor's own
                            // routes. Each hop is therefore configured on the adaptor being routed
                            // to, not on the starting adaptor.
                            offeringAdaptor = routeAdaptor; // set the new offering adaptor
                            // Recorded before that adaptor is processed, so a later route pointing
                            // back to it ends the chain.
                            cyclingRouteAdaptors.Add(routeAdaptor.connectorAdaptorID);
                        }
                        else
                        {
                            // if there are not more adaptors to route, no errors occur to stop it, but the routing results will be lost
                            runNextDataProcess = false; // end the loop processing as there are no more passes along the routing routine.
                        }
                    }
                    else
                    {
                        // routing method is NO_ROUTING, than end the loop processing as there is no other adaptor to route, but the routing results will still be lost
                        runNextDataProcess = false; // end the loop processing as there are no more passes along the routing routine.
                    }
                }

                // finish conditions of the loop (mainly to guard against long or infinite looping caused by incorrect data mapping routing)
                routingCyclesPerformed++;
                // The cap is checked after every pass, including passes that already set the flag
                // false, so it only ever shortens the loop.
                if (routingCyclesPerformed > MAX_ADAPTOR_ROUTING_CYCLES)
                {
                    runNextDataProcess = false;
                }
            }

            // Without any "importordersale" route on the starting adaptor, nothing is called and
            // the default RESULT_ERROR_UNKNOWN document is returned after the cap is reached.
            return returnResult;
        }

        // process and take into account the purchase orders routing methods when inserting an purchase order
        public static ESDocument insertedRoutedDataImportOrderPurchase(Adaptor adaptor, ESDRecordOrderPurchase purchaseOrderRecord)
        {
            // the return result which a main instance of this method call must provide back to the call
            ESDocument returnResult = new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, // error code, the default should be some error
                    Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), // connector ID
                        adaptor.adaptorName, // adaptor name
                        "Order Purchase", // data record type
                        5, // processed status
                        "", // source database system
                        "" // destination database system
                    )
                );

            // Rebound on each pass to the current adaptor's "importorderpurchase" route.
            AdaptorDataMappingRoute adaptorDataMappingRoute = null;
            // Only a missing route on the current adaptor leaves this true; that case is ended by
            // the cycle cap alone.
            bool runNextDataProcess = true;
            // The first successful purchase order import is kept as the result, and later ones are
            // discarded.
            bool hasMainResult = true;

            // the adaptor to use to import order and process any routing
            Adaptor offeringAdaptor = adaptor;

            // Passes are counted whether or not an import ran, giving at most
            // MAX_ADAPTOR_ROUTING_CYCLES + 1 passes.
            int routingCyclesPerformed = 0;
            // Adaptors routed to so far. The starting adaptor is excluded by ID comparison rather
            // than by membership here.
            HashSet<int> cyclingRouteAdaptors = new HashSet<int>();

            // process any data import routing and call on export of same type
            while (runNextDataProcess)
            {
                // check that a data mapping exist using the "Order Purchase" category needs to be handled
                if (offeringAdaptor.dataMappingRoutes.TryGetValue("importorderpurchase", out adaptorDataMappingRoute))
                {
                    // if the "NO_ROUTING" or "PROCESS_AND_ROUTE" method than process through the current offering adaptor
                    if (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_NO_ROUTING
                        || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    {
                        // update the extra message to actual adaptor being processed
                        Adaptor.setDataExportMessage(offeringAdaptor.connectorAdaptorID.ToString(), // connector ID
                                adaptor.adaptorName, // feed adaptor name
                                "Order Purchase", // data record type
                                8, // processed status
                                "Routing Adaptor: " + offeringAdaptor.adaptorName // extra message
                            );

                        // attempt to call the export on the adaptor which will provide the data or return an error
                        ESDocument adaptorResultDoc = offeringAdaptor.importOrderPurchase(purchaseOrderRecord);
                        // check if we the results are valid and if we should remember them or overwrite previous records based on the hasMainResult flag
                        if (adaptorResultDoc != null && adaptorResultDoc.resultStatus == 1)
                        {
                            // Later successes in the chain still perform their import but do not
                            // change what is returned.
                            if (hasMainResult)
                            {
                                // The document from the first adaptor that processed successfully.
                                returnResult = adaptorResultDoc; // update the main result
                                hasMainResult = false; // we have recorded a value in main return results from main routine
                            }
                        }
                        else
                        {
                            // pass through to the return result, the mail processing loop spoke failed
                            returnResult = adaptorResultDoc;
                            // A failure ends the chain and overrides an earlier success, possibly
                            // with null.
                            runNextDataProcess = false; // end the loop processing as there are no more passes along the routing routine.
                        }
                    }

                    // if the routingMethod is "ROUTE" or "PROCESS_AND_ROUTE", than switch offering adaptor to the paired adaptor
                    if (runNextDataProcess == true
                        && (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_ROUTE
                        || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    )
                    {
                        // attempt to fetch the next adaptor in the routing
                        Adaptor routeAdaptor = ConnectorHostConfig.tryGetAdaptor(adaptorDataMappingRoute.routingConnectorAdaptorID);
                        // if there is a routing adaptor, and it differs from the original adaptor, than switch to this adaptor and do the routing process
                        if (routeAdaptor != null && routeAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID
                            && cyclingRouteAdaptors.Contains(routeAdaptor.connectorAdaptorID) == false
                        )
                        {
                            // From here the route lookup uses this adaptor's own
                            // "importorderpurchase" mapping.
                            offeringAdaptor = routeAdaptor; // set the new offering adaptor
                            // Added before processing, so a route that points back to this adaptor
                            // stops the chain.
                            cyclingRouteAdaptors.Add(routeAdaptor.connectorAdaptorID);
                        }
                        else
                        {
                            // if there are not more adaptors to route, no errors occur to stop it, but the routing results will be lost
                            runNextDataProcess = false; // end the loop processing as there are no more passes along the routing routine.
                        }
                    }
                    else
                    {
                        // routing method is NO_ROUTING, than end the loop processing as there is no other adaptor to route, but the routing results will still be lost
                        runNextDataProcess = false; // end the loop processing as there are no more passes along the routing routine.
                    }
                }

                // finish conditions of the loop (mainly to guard against long or infinite looping caused by incorrect data mapping routing)
                routingCyclesPerformed++;
                // The cap is checked after every pass and only ever ends the loop early.
                if (routingCyclesPerformed > MAX_ADAPTOR_ROUTING_CYCLES)
                {
                    runNextDataProcess = false;
                }
            }

            // Returns either the first success, the last failure, or the default error document if
            // no adaptor processed the record.
            return returnResult;
        }

        // process and take into account the customer account payment routing methods when inserting a customer account payment
        public static ESDocument insertedRoutedDataImportCustomerAccountPayment(Adaptor adaptor, ESDRecordCustomerAccountPayment customerAccountPaymentRecord)
        {
            // the return result which a main instance of this method call must provide back to the call
            ESDocument returnResult = new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, // error code, the default should be some error
                    Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), // connector ID
                        adaptor.adaptorName, // adaptor name
                        "Customer Account Payment", // data record type
                        5, // processed status
                        "", // source database system
                        "" // destination database system
                    )
                );

            // Rebound on each pass to the current adaptor's "importcustomeraccountpayment" route.
            AdaptorDataMappingRoute adaptorDataMappingRoute = null;
            // A missing route on the current adaptor keeps this true, and the loop then only ends
            // when the cycle cap is reached.
            bool runNextDataProcess = true;
            // The first successful payment import is returned, and later successes are ignored for
            // the result.
            bool hasMainResult = true;

            // the adaptor to use to import order and process any routing
            Adaptor offeringAdaptor = adaptor;

            // Counts every pass, giving at most MAX_ADAPTOR_ROUTING_CYCLES + 1 passes.
            int routingCyclesPerformed = 0;
            // Routed-to adaptors, which guard against revisiting one. The starting adaptor is
            // checked by ID instead.
            HashSet<int> cyclingRouteAdaptors = new HashSet<int>();

            // process any data import routing and call on export of same type
            while (runNextDataProcess)
            {
                // check that a data mapping exist using the "Customer Account Payment" category needs to be handled
                if (offeringAdaptor.dataMappingRoutes.TryGetValue("importcustomeraccountpayment", out adaptorDataMappingRoute))
                {
                    // if the "NO_ROUTING" or "PROCESS_AND_ROUTE" method than process through the current offering adaptor
                    if (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_NO_ROUTING
                        || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    {
                        // update the extra message to actual adaptor being processed
                        Adaptor.setDataExportMessage(offeringAdaptor.connectorAdaptorID.ToString(), // connector ID
                                adaptor.adaptorName, // feed adaptor name
                                "Customer Account Payment", // data record type
                                8, // processed status
                                "Routing Adaptor: " + offeringAdaptor.adaptorName // extra message
                            );

                        // attempt to call the export on the adaptor which will provide the data or return an error
                        ESDocument adaptorResultDoc = offeringAdaptor.importCustomerAccountPayment(customerAccountPaymentRecord);
                        // check if we the results are valid and if we should remember them or overwrite previous records based on the hasMainResult flag
                        if (adaptorResultDoc != null && adaptorResultDoc.resultStatus == 1)
                        {
                            // Adaptors later in the chain still import the payment, but their
                            // documents are not returned.
                            if (hasMainResult)
                            {
                                // Keeps the first successful adaptor's document.
                                returnResult = adaptorResultDoc; // update the main result
                                hasMainResult = false; // we have recorded a value in main return results from main routine
                            }
                        }
                        else
                        {
                            // pass through to the return result, the mail processing loop spoke failed
                            returnResult = adaptorResultDoc;
                            // Any failure ends routing and replaces an earlier success, possibly
                            // with null.
                            runNextDataProcess = false; // end the loop processing as there are no more passes along the routing routine.
                        }
                    }

                    // if the routingMethod is "ROUTE" or "PROCESS_AND_ROUTE", than switch offering adaptor to the paired adaptor
                    if (runNextDataProcess == true
                        && (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_ROUTE
                        || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    )
                    {
                        // attempt to fetch the next adaptor in the routing
                        Adaptor routeAdaptor = ConnectorHostConfig.tryGetAdaptor(adaptorDataMappingRoute.routingConnectorAdaptorID);
                        // if there is a routing adaptor, than switch to this adaptor and do the routing process
                        if (routeAdaptor != null && routeAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID
                            && cyclingRouteAdaptors.Contains(routeAdaptor.connectorAdaptorID) == false
                        )
                        {
                            // The next pass reads the route configured on this adaptor.
                            offeringAdaptor = routeAdaptor; // set the new offering adaptor
                            // Recorded before processing, so a cycle back to this adaptor ends the
                            // chain.
                            cyclingRouteAdaptors.Add(routeAdaptor.connectorAdaptorID);
                        }
                        else
                        {
                            // if there are not more adaptors to route, no errors occur to stop it, but the routing results will be lost
                            runNextDataProcess = false; // end the loop processing as there are no more passes along the routing routine.
                        }
                    }
                    else
                    {
                        // routing method is NO_ROUTING, than end the loop processing as there is no other adaptor to route, but the routing results will still be lost
                        runNextDataProcess = false; // end the loop processing as there are no more passes along the routing routine.
                    }
                }

                // finish conditions of the loop (mainly to guard against long or infinite looping caused by incorrect data mapping routing)
                routingCyclesPerformed++;
                // Checked after every pass; it can only stop the loop.
                if (routingCyclesPerformed > MAX_ADAPTOR_ROUTING_CYCLES)
                {
                    runNextDataProcess = false;
                }
            }

            // The default error document is returned when no adaptor in the chain processed the
            // payment.
            return returnResult;
        }

        // process and take into account the supplier invoice routing methods when inserting a supplier invoice
        public static ESDocument insertedRoutedDataImportSupplierInvoice(Adaptor adaptor, ESDRecordSupplierInvoice supplierInvoiceRecord)
        {
            // the return result which a main instance of this method call must provide back to the call
            ESDocument returnResult = new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, // error code, the default should be some error
                    Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), // connector ID
                        adaptor.adaptorName, // adaptor name
                        "Supplier Invoice", // data record type
                        5, // processed status
                        "", // source database system
                        "" // destination database system
                    )
                );

            // Rebound on each pass to the current adaptor's "importsupplierinvoice" route.
            AdaptorDataMappingRoute adaptorDataMappingRoute = null;
            // Stays true when the current adaptor has no route, and the cycle cap is then the only
            // way out.
            bool runNextDataProcess = true;
            // Only the first successful supplier invoice import becomes the result.
            bool hasMainResult = true;

            // the adaptor to use to import order and process any routing
            Adaptor offeringAdaptor = adaptor;

            // Passes are counted even when nothing was imported, giving at most
            // MAX_ADAPTOR_ROUTING_CYCLES + 1 passes.
            int routingCyclesPerformed = 0;
            // Routed-to adaptors. The starting adaptor is excluded by ID comparison.
            HashSet<int> cyclingRouteAdaptors = new HashSet<int>();

            // process any data import routing and call on export of same type
            while (runNextDataProcess)
            {
                // check that a data mapping exist using the "Supplier Invoice" category needs to be handled
                if (offeringAdaptor.dataMappingRoutes.TryGetValue("importsupplierinvoice", out adaptorDataMappingRoute))
                {
                    // if the "NO_ROUTING" or "PROCESS_AND_ROUTE" method than process through the current offering adaptor
                    if (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_NO_ROUTING
                        || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    {
                        // update the extra message to actual adaptor being processed
                        Adaptor.setDataExportMessage(offeringAdaptor.connectorAdaptorID.ToString(), // connector ID
                                adaptor.adaptorName, // feed adaptor name
                                "Supplier Invoice", // data record type
                                8, // processed status
                                "Routing Adaptor: " + offeringAdaptor.adaptorName // extra message
                            );

                        // attempt to call the export on the adaptor which will provide the data or return an error
                        ESDocument adaptorResultDoc = offeringAdaptor.importSupplierInvoice(supplierInvoiceRecord);
                        // check if we the results are valid and if we should remember them or overwrite previous records based on the hasMainResult flag
                        if (adaptorResultDoc != null && adaptorResultDoc.resultStatus == 1)
                        {
                            // Later successful imports happen but do not change the returned
                            // document.
                            if (hasMainResult)
                            {
                                // Keeps the first successful document.
                                returnResult = adaptorResultDoc; // update the main result
                                hasMainResult = false; // we have recorded a value in main return results from main routine
                            }
                        }
                        else
                        {
                            // pass through to the return result, the mail processing loop spoke failed
                            returnResult = adaptorResultDoc;
                            // A failure ends the chain and wins over any earlier success; it may
                            // be null.
                            runNextDataProcess = false; // end the loop processing as there are no more passes along the routing routine.
                        }
                    }

                    // if the routingMethod is "ROUTE" or "PROCESS_AND_ROUTE", than switch offering adaptor to the paired adaptor
                    if (runNextDataProcess == true
                        && (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_ROUTE
                        || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    )
                    {
                        // attempt to fetch the next adaptor in the routing
                        Adaptor routeAdaptor = ConnectorHostConfig.tryGetAdaptor(adaptorDataMappingRoute.routingConnectorAdaptorID);
                        // if there is a routing adaptor, than switch to this adaptor and do the routing process
                        if (routeAdaptor != null && routeAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID
                            && cyclingRouteAdaptors.Contains(routeAdaptor.connectorAdaptorID) == false
                        )
                        {
                            // Subsequent hops follow the routes stored on this adaptor.
                            offeringAdaptor = routeAdaptor; // set the new offering adaptor
                            // Added before processing, so routing back here stops the chain.
                            cyclingRouteAdaptors.Add(routeAdaptor.connectorAdaptorID);
                        }
                        else
                        {
                            // if there are not more adaptors to route, no errors occur to stop it, but the routing results will be lost
                            runNextDataProcess = false; // end the loop processing as there are no more passes along the routing routine.
                        }
                    }
                    else
                    {
                        // routing method is NO_ROUTING, than end the loop processing as there is no other adaptor to route, but the routing results will still be lost
                        runNextDataProcess = false; // end the loop processing as there are no more passes along the routing routine.
                    }
                }

                // finish conditions of the loop (mainly to guard against long or infinite looping caused by incorrect data mapping routing)
                routingCyclesPerformed++;
                // The pass cap only shortens the loop.
                if (routingCyclesPerformed > MAX_ADAPTOR_ROUTING_CYCLES)
                {
                    runNextDataProcess = false;
                }
            }

            // Returns the first success, the failure that ended the chain, or the default error
            // document.
            return returnResult;
        }

        // process and take into account the product item routing methods when getting product items
        public static ESDocumentProduct getRoutedDataExportProducts(Adaptor adaptor)
        {
            // the return result which a main instance of this method call must provide back to the call
            ESDocumentProduct returnResult = new ESDocumentProduct(WebResultConstants.RESULT_ERROR_UNKNOWN, // error code, the default should be some error
                    Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), // connector ID
                        adaptor.adaptorName, // adaptor name
                        "Product", // data record type
                        5, // processed status
                        "", // source database system
                        "" // destination database system
                    ), new ESDRecordProduct[] { }, new Dictionary<string, string>() // empty
                );

            // Rebound on each pass to the current adaptor's "inventory" route.
            AdaptorDataMappingRoute adaptorDataMappingRoute = null;
            // A missing "inventory" route on the current adaptor leaves this true, and the loop
            // then idles until the cycle cap.
            bool runNextDataProcess = true;
            // The first successful document becomes the container that is returned; its records
            // and dataFields are replaced by the merged values below.
            bool hasMainResult = true;

            // the adaptor to use to export and process any routing
            Adaptor offeringAdaptor = adaptor;

            // Also gates the merge step: the merge only runs when more than one pass happened.
            int routingCyclesPerformed = 0;
            // Records from every successful adaptor in pass order, including the first. Duplicates
            // across adaptors are kept, not merged.
            List<ESDRecordProduct> routedExportedRecords = new List<ESDRecordProduct>();
            // Routed-to adaptors. The starting adaptor is excluded by ID comparison.
            HashSet<int> cyclingRouteAdaptors = new HashSet<int>();
            // Union of the field names reported by the adaptors. For example, "code,name" and
            // "name,price" give {code, name, price}. A HashSet does not promise its enumeration
            // order.
            HashSet<string> routedMappingFields = new HashSet<string>();

            // process any data export routing and call on export of same type
            while (runNextDataProcess)
            {
                // check that a data mapping exist using the "Inventory" category needs to be handled
                if (offeringAdaptor.dataMappingRoutes.TryGetValue("inventory", out adaptorDataMappingRoute))
                {
                    // if the "NO_ROUTING" or "PROCESS_AND_ROUTE" method than process through the current offering adaptor
                    if (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_NO_ROUTING
                        || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    {
                        // update the extra message to actual adaptor being processed
                        Adaptor.setDataExportMessage(offeringAdaptor.connectorAdaptorID.ToString(), // connector ID
                                adaptor.adaptorName, // feed adaptor name
                                "Product", // data record type
                                8, // processed status
                                "Routing Adaptor: " + offeringAdaptor.adaptorName // extra message
                            );

                        // attempt to call the export on the adaptor which will provide the data or return an error
                        ESDocumentProduct adaptorResultDoc = offeringAdaptor.getProducts();
                        // check if we the results are valid and if we should remember them or overwrite previous records based on the hasMainResult flag
                        if (adaptorResultDoc != null && adaptorResultDoc.resultStatus == 1)
                        {
                            // Every success contributes records below, but only the first becomes
                            // the returned document.
                            if (hasMainResult)
                            {
                                // The same object is modified after the loop, so the adaptor's own
                                // document is altered in place.
                                returnResult = adaptorResultDoc; // update the main result
                                hasMainResult = false; // we have recorded a value in main return results from main routine
                            }

                            // requried attributes to process the exported values corectly
                            routedExportedRecords.AddRange(adaptorResultDoc.dataRecords);

                            // The field list is read from the configs key "dataFields" as
                            // comma-separated names. An adaptor without this key adds records but
                            // no fields.
                            string adaptorResultDocDataFields;
                            if (adaptorResultDoc.configs.TryGetValue("dataFields", out adaptorResultDocDataFields))
                            {
                                // RemoveEmptyEntries drops blanks from input such as "a,,b," but
                                // does not trim spaces, so "a" and " a" count as different fields.
                                string[] splitMappingFields = adaptorResultDocDataFields.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int fi = 0; fi < splitMappingFields.Length; fi++)
                                {
                                    // The Contains check is redundant with HashSet.Add, which
                                    // ignores duplicates; the result is the same either way.
                                    if (routedMappingFields.Contains(splitMappingFields[fi]) == false)
                                    {
                                        routedMappingFields.Add(splitMappingFields[fi]);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // pass through to the return result, the mail processing loop spoke failed
                            returnResult = adaptorResultDoc;
                            // A failure ends routing and replaces any earlier success, discarding
                            // the records gathered so far, because the merge step below requires
                            // resultStatus 1.
                            runNextDataProcess = false; // end the loop processing as there are no more passes along the routing routine.
                        }
                    }

                    // if the routingMethod is "ROUTE" or "PROCESS_AND_ROUTE", than switch offering adaptor to the paired adaptor
                    if (runNextDataProcess == true
                        && (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_ROUTE
                        || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    )
                    {
                        // attempt to fetch the next adaptor in the routing
                        Adaptor routeAdaptor = ConnectorHostConfig.tryGetAdaptor(adaptorDataMappingRoute.routingConnectorAdaptorID);
                        // if there is a routing adaptor, and it differs from the original adaptor, than switch to this adaptor and do the routing process
                        if (routeAdaptor != null && routeAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID
                            && cyclingRouteAdaptors.Contains(routeAdaptor.connectorAdaptorID) == false
                        )
                        {
                            // The next pass uses this adaptor's own "inventory" route.
                            offeringAdaptor = routeAdaptor; // set the new offering adaptor
                            // Recorded before processing, so a cycle back here ends routing.
                            cyclingRouteAdaptors.Add(routeAdaptor.connectorAdaptorID);
                        }
                        else
                        {
                            // if there are not more adaptors to route, no errors occur to stop it, but the routing results will be lost
                            runNextDataProcess = false; // end the loop processing as there are no more passes along the routing routine.
                        }
                    }
                    else
                    {
                        // routing method is NO_ROUTING, than end the loop processing as there is no other adaptor to route, but the routing results will still be lost
                        runNextDataProcess = false; // end the loop processing as there are no more passes along the routing routine.
                    }
                }

                // finish conditions of the loop (mainly to guard against long or infinite looping caused by incorrect data mapping routing)
                routingCyclesPerformed++;
                // The pass cap only stops the loop.
                if (routingCyclesPerformed > MAX_ADAPTOR_ROUTING_CYCLES)
                {
                    runNextDataProcess = false;
                }
            }

            // update the results records to include all other records from the routing process
            if (returnResult != null && returnResult.resultStatus == 1 && routingCyclesPerformed > 1)
            {
                // Replaces the first adaptor's records with all gathered records. For example, 3
                // records then 2 records give 5 records.
                returnResult.dataRecords = routedExportedRecords.ToArray();
                // Kept equal to the merged array length, not to any count reported by the
                // adaptors.
                returnResult.totalDataRecords = routedExportedRecords.Count;
                // The indexer adds the key if the first document lacked it. The joined order
                // follows HashSet enumeration.
                returnResult.configs["dataFields"] = String.Join(",", routedMappingFields.ToArray());
            }

            // With a single pass, the first adaptor's document is returned unchanged. On failure,
            // the failing document or null is returned.
            return returnResult;
        }

        // process and take into account the taxcode item routing methods when getting taxcode items
        public static ESDocumentTaxcode getRoutedDataExportTaxcodes(Adaptor adaptor)
        {
            // the return result which a main instance of this method call must provide back to the call
            ESDocumentTaxcode returnResult = new ESDocumentTaxcode(WebResultConstants.RESULT_ERROR_UNKNOWN, // error code, the default should be some error
                    Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), // connector ID
                        adaptor.adaptorName, // adaptor name
                        "Taxcode", // data record type
                        5, // processed status
                        "", // source database system
                        "" // destination database system
                    ), new ESDRecordTaxcode[] { }, new Dictionary<string, string>() // empty
                );

            // Rebound on each pass to the current adaptor's "taxcode" route.
            AdaptorDataMappingRoute adaptorDataMappingRoute = null;
            // A missing "taxcode" route on the current adaptor leaves this true until the cycle
            // cap.
            bool runNextDataProcess = true;
            // The first successful document is returned and receives the merged records and
            // fields.
            bool hasMainResult = true;

            // the adaptor to use to export and process any routing
            Adaptor offeringAdaptor = adaptor;

            // Also decides whether the merge runs (more than one pass).
            int routingCyclesPerformed = 0;
            // Tax code records from all successful adaptors, in order. Duplicates are kept.
            List<ESDRecordTaxcode> routedExportedRecords = new List<ESDRecordTaxcode>();
            // Routed-to adaptors. The starting adaptor is excluded by ID comparison.
            HashSet<int> cyclingRouteAdaptors = new HashSet<int>();
            // Union of the "dataFields" names across adaptors. Order is not guaranteed.
            HashSet<string> routedMappingFields = new HashSet<string>();

            // process any data export routing and call on export of same type
            while (runNextDataProcess)
            {
                // check that a data mapping exist using the "Taxcode" category needs to be handled
                if (offeringAdaptor.dataMappingRoutes.TryGetValue("taxcode", out adaptorDataMappingRoute))
                {
                    // if the "NO_ROUTING" or "PROCESS_AND_ROUTE" method than process through the current offering adaptor
                    if (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_NO_ROUTING
                        || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    {
                        // update the extra message to actual adaptor being processed
                        Adaptor.setDataExportMessage(offeringAdaptor.connectorAdaptorID.ToString(), // connector ID
                                adaptor.adaptorName, // feed adaptor name
                                "Taxcode", // data record type
                                8, // processed status
                                "Routing Adaptor: " + offeringAdaptor.adaptorName // extra message
                            );

                        // attempt to call the export on the adaptor which will provide the data or return an error
                        ESDocumentTaxcode adaptorResultDoc = offeringAdaptor.getTaxcodes();
                        // check if we the results are valid and if we should remember them or overwrite previous records based on the hasMainResult flag
                        if (adaptorResultDoc != null && adaptorResultDoc.resultStatus == 1)
                        {
                            // Every success adds records, but only the first document is returned.
                            if (hasMainResult)
                            {
                                // Modified in place after the loop.
                                returnResult = adaptorResultDoc; // update the main result
                                hasMainResult = false; // we have recorded a value in main return results from main routine
                            }

                            // requried attributes to process the exported values corectly
                            routedExportedRecords.AddRange(adaptorResultDoc.dataRecords);

                            // The field list is read from "dataFields" as comma-separated names;
                            // the key may be absent.
                            string adaptorResultDocDataFields;
                            if (adaptorResultDoc.configs.TryGetValue("dataFields", out adaptorResultDocDataFields))
                            {
                                // Empty entries are dropped, but whitespace is not trimmed.
                                string[] splitMappingFields = adaptorResultDocDataFields.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int fi = 0; fi < splitMappingFields.Length; fi++)
                                {
                                    // HashSet.Add already ignores duplicates, so this check
                                    // changes nothing.
                                    if (routedMappingFields.Contains(splitMappingFields[fi]) == false)
                                    {
                                        routedMappingFields.Add(splitMappingFields[fi]);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // pass through to the return result, the mail processing loop spoke failed
                            returnResult = adaptorResultDoc;
                            // A failure discards the gathered records, because the merge requires
                            // resultStatus 1.
                            runNextDataProcess = false; // end the loop processing as there are no more passes along the routing routine.
                        }
                    }

                    // if the routingMethod is "ROUTE" or "PROCESS_AND_ROUTE", than switch offering adaptor to the paired adaptor
                    if (runNextDataProcess == true
                        && (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_ROUTE
                        || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    )
                    {
                        // attempt to fetch the next adaptor in the routing
                        Adaptor routeAdaptor = ConnectorHostConfig.tryGetAdaptor(adaptorDataMappingRoute.routingConnectorAdaptorID);
                        // if there is a routing adaptor, and it differs from the original adaptor, than switch to this adaptor and do the routing process
                        if (routeAdaptor != null && routeAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID
                            && cyclingRouteAdaptors.Contains(routeAdaptor.connectorAdaptorID) == false
                        )
                        {
                            // The next hop uses this adaptor's "taxcode" route.
                            offeringAdaptor = routeAdaptor; // set the new offering adaptor
                            // Added before processing, which blocks cycles back here.
                            cyclingRouteAdaptors.Add(routeAdaptor.connectorAdaptorID);
                        }
                        else
                        {
                            // if there are not more adaptors to route, no errors occur to stop it, but the routing results will be lost
                            runNextDataProcess = false; // end the loop processing as there are no more passes along the routing routine.
                        }
                    }
                    else
                    {
                        // routing method is NO_ROUTING, than end the loop processing as there is no other adaptor to route, but the routing results will still be lost
                        runNextDataProcess = false; // end the loop processing as there are no more passes along the routing routine.
                    }
                }

                // finish conditions of the loop (mainly to guard against long or infinite looping caused by incorrect data mapping routing)
                routingCyclesPerformed++;
                // The pass cap only ends the loop.
                if (routingCyclesPerformed > MAX_ADAPTOR_ROUTING_CYCLES)
                {
                    runNextDataProcess = false;
                }
            }

            // update the results records to include all other records from the routing process
            if (returnResult != null && returnResult.resultStatus == 1 && routingCyclesPerformed > 1)
            {
                // Concatenation across adaptors. For example, 4 tax codes and 1 tax code give 5.
                returnResult.dataRecords = routedExportedRecords.ToArray();
                // Set to the merged length.
                returnResult.totalDataRecords = routedExportedRecords.Count;
                // Adds or overwrites the key with the union of the field names.
                returnResult.configs["dataFields"] = String.Join(",", routedMappingFields.ToArray());
            }

            // A single pass returns the adaptor's document as it came back.
            return returnResult;
        }

        // process and take into account the price level routing methods when getting price levels
        public static ESDocumentPriceLevel getRoutedDataExportPriceLevels(Adaptor adaptor)
        {
            // the return result which a main instance of this method call must provide back to the call
            ESDocumentPriceLevel returnResult = new ESDocumentPriceLevel(WebResultConstants.RESULT_ERROR_UNKNOWN, // error code, the default should be some error
                    Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), // connector ID
                        adaptor.adaptorName, // adaptor name
                        "Price Level", // data record type
                        5, // processed status
                        "", // source database system
                        "" // destination database system
                    ), new ESDRecordPriceLevel[] { }, new Dictionary<string, string>() // empty
                );

            // Rebound on each pass to the current adaptor's "pricelevel" route.
            AdaptorDataMappingRoute adaptorDataMappingRoute = null;
            // A missing "pricelevel" route leaves this true until the cycle cap.
            bool runNextDataProcess = true;
            // The first successful document is the one returned, with merged contents.
            bool hasMainResult = true;

            // the adaptor to use to export and process any routing
            Adaptor offeringAdaptor = adaptor;

            // More than one pass triggers the merge below.
            int routingCyclesPerformed = 0;
            // Price level records from all successful adaptors, in order. Duplicates are kept.
            List<ESDRecordPriceLevel> routedExportedRecords = new List<ESDRecordPriceLevel>();
            // Routed-to adaptors. The starting adaptor is excluded by ID comparison.
            HashSet<int> cyclingRouteAdaptors = new HashSet<int>();
            // Union of the field names, in no guaranteed order.
            HashSet<string> routedMappingFields = new HashSet<string>();

            // process any data export routing and call on export of same type
            while (runNextDataProcess)
            {
                // check that a data mapping exist using the "Price Level" category needs to be handled
                if (offeringAdaptor.dataMappingRoutes.TryGetValue("pricelevel", out adaptorDataMappingRoute))
                {
                    // if the "NO_ROUTING" or "PROCESS_AND_ROUTE" method than process through the current offering adaptor
                    if (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_NO_ROUTING
                        || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    {
                        // update the extra message to actual adaptor being processed
                        Adaptor.setDataExportMessage(offeringAdaptor.connectorAdaptorID.ToString(), // connector ID
                                adaptor.adaptorName, // feed adaptor name
                                "Price Level", // data record type
                                8, // processed status
                                "Routing Adaptor: " + offeringAdaptor.adaptorName // extra message
                            );

                        // attempt to call the export on the adaptor which will provide the data or return an error
                        ESDocumentPriceLevel adaptorResultDoc = offeringAdaptor.getPriceLevels();
                        // check if we the results are valid and if we should remember them or overwrite previous records based on the hasMainResult flag
                        if (adaptorResultDoc != null && adaptorResultDoc.resultStatus == 1)
                        {
                            // Only the first success becomes the returned document; all successes
                            // add records.
                            if (hasMainResult)
                            {
                                // The merge below changes this object in place.
                                returnResult = adaptorResultDoc; // update the main result
                                hasMainResult = false; // we have recorded a value in main return results from main routine
                            }

                            // requried attributes to process the exported values corectly
                            routedExportedRecords.AddRange(adaptorResultDoc.dataRecords);

                            // The "dataFields" config is optional and comma-separated.
                            string adaptorResultDocDataFields;
                            if (adaptorResultDoc.configs.TryGetValue("dataFields", out adaptorResultDocDataFields))
                            {
                                // Blank entries are dropped; spaces are kept.
                                string[] splitMappingFields = adaptorResultDocDataFields.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int fi = 0; fi < splitMappingFields.Length; fi++)
                                {
                                    // Redundant with HashSet.Add's own duplicate handling.
                                    if (routedMappingFields.Contains(splitMappingFields[fi]) == false)
                                    {
                                        routedMappingFields.Add(splitMappingFields[fi]);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // pass through to the return result, the mail processing loop spoke failed
                            returnResult = adaptorResultDoc;
                            // A failure loses the gathered records, because the merge requires
                            // resultStatus 1.
                            runNextDataProcess = false; // end the loop processing as there are no more passes along the routing routine.
                        }
                    }

                    // if the routingMethod is "ROUTE" or "PROCESS_AND_ROUTE", than switch offering adaptor to the paired adaptor
                    if (runNextDataProcess == true
                        && (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_ROUTE
                        || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    )
                    {
                        // attempt to fetch the next adaptor in the routing
                        Adaptor routeAdaptor = ConnectorHostConfig.tryGetAdaptor(adaptorDataMappingRoute.routingConnectorAdaptorID);
                        // if there is a routing adaptor, and it differs from the original adaptor, than switch to this adaptor and do the routing process
                        if (routeAdaptor != null && routeAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID
                            && cyclingRouteAdaptors.Contains(routeAdaptor.connectorAdaptorID) == false
                        )
                        {
                            // The next hop follows this adaptor's "pricelevel" route.
                            offeringAdaptor = routeAdaptor; // set the new offering adaptor
                            // Recorded before processing, which stops cycles.
                            cyclingRouteAdaptors.Add(routeAdaptor.connectorAdaptorID);
                        }
                        else
                        {
                            // if there are not more adaptors to route, no errors occur to stop it, but the routing results will be lost
                            runNextDataProcess = false; // end the loop processing as there are no more passes along the routing routine.
                        }
                    }
                    else
                    {
                        // routing method is NO_ROUTING, than end the loop processing as there is no other adaptor to route, but the routing results will still be lost
                        runNextDataProcess = false; // end the loop processing as there are no more passes along the routing routine.
                    }
                }

                // finish conditions of the loop (mainly to guard against long or infinite looping caused by incorrect data mapping routing)
                routingCyclesPerformed++;
                // The pass cap only stops the loop.
                if (routingCyclesPerformed > MAX_ADAPTOR_ROUTING_CYCLES)
                {
                    runNextDataProcess = false;
                }
            }

            // update the results records to include all other records from the routing process
            if (returnResult != null && returnResult.resultStatus == 1 && routingCyclesPerformed > 1)
            {
                // Combines the records from every successful adaptor.
                returnResult.dataRecords = routedExportedRecords.ToArray();
                // Matches the merged array length.
                returnResult.totalDataRecords = routedExportedRecords.Count;
                // Adds or replaces the key with the field union.
                returnResult.configs["dataFields"] = String.Join(",", routedMappingFields.ToArray());
            }

            // A single pass returns the adaptor's document unchanged.
            return returnResult;
        }

        // process and take into account the customer account routing methods when getting customer accounts
        public static ESDocumentCustomerAccount getRoutedDataExportCustomerAccounts(Adaptor adaptor)
        {
            // the return result which a main instance of this method call must provide back to the call
            ESDocumentCustomerAccount returnResult = new ESDocumentCustomerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, // error code, the default should be some error
                    Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), // connector ID
                        adaptor.adaptorName, // adaptor name
                        "Customer Account", // data record type
                        5, // processed status
                        "", // source database system
                        "" // destination database system
                    ), new ESDRecordCustomerAccount[] { }, new Dictionary<string, string>() // empty
                );

            // Rebound on each pass to the current adaptor's "useraccount" route, which is the key
            // for customer accounts.
            AdaptorDataMappingRoute adaptorDataMappingRoute = null;
            // A missing "useraccount" route leaves this true until the cycle cap.
            bool runNextDataProcess = true;
            // The first successful document is returned and receives the merged data.
            bool hasMainResult = true;

            // the adaptor to use to export and process any routing
            Adaptor offeringAdaptor = adaptor;

            // More than one pass triggers the merge.
            int routingCyclesPerformed = 0;
            // Customer account records from all successful adaptors. The same account from two
            // adaptors appears twice.
            List<ESDRecordCustomerAccount> routedExportedRecords = new List<ESDRecordCustomerAccount>();
            // Routed-to adaptors. The starting adaptor is excluded by ID comparison.
            HashSet<int> cyclingRouteAdaptors = new HashSet<int>();
            // Union of field names, in no guaranteed order.
            HashSet<string> routedMappingFields = new HashSet<string>();

            // process any data export routing and call on export of same type
            while (runNextDataProcess)
            {
                // check that a data mapping exist using the "Customer Account" category needs to be handled
                if (offeringAdaptor.dataMappingRoutes.TryGetValue("useraccount", out adaptorDataMappingRoute))
                {
                    // if the "NO_ROUTING" or "PROCESS_AND_ROUTE" method than process through the current offering adaptor
                    if (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_NO_ROUTING
                        || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    {
                        // update the extra message to actual adaptor being processed
                        Adaptor.setDataExportMessage(offeringAdaptor.connectorAdaptorID.ToString(), // connector ID
                                adaptor.adaptorName, // feed adaptor name
                                "Customer Account", // data record type
                                8, // processed status
                                "Routing Adaptor: " + offeringAdaptor.adaptorName // extra message
                            );

                        // attempt to call the export on the adaptor which will provide the data or return an error
                        ESDocumentCustomerAccount adaptorResultDoc = offeringAdaptor.getCustomerAccounts();
                        // check if we the results are valid and if we should remember them or overwrite previous records based on the hasMainResult flag
                        if (adaptorResultDoc != null && adaptorResultDoc.resultStatus == 1)
                        {
                            // All successes add records; only the first document is returned.
                            if (hasMainResult)
                            {
                                // Modified in place by the merge below.
                                returnResult = adaptorResultDoc; // update the main result
                                hasMainResult = false; // we have recorded a value in main return results from main routine
                            }

                            // requried attributes to process the exported values corectly
                            routedExportedRecords.AddRange(adaptorResultDoc.dataRecords);

                            // "dataFields" is optional and comma-separated.
                            string adaptorResultDocDataFields;
                            if (adaptorResultDoc.configs.TryGetValue("dataFields", out adaptorResultDocDataFields))
                            {
                                // Blanks are dropped, without trimming.
                                string[] splitMappingFields = adaptorResultDocDataFields.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int fi = 0; fi < splitMappingFields.Length; fi++)
                                {
                                    // HashSet.Add already handles duplicates.
                                    if (routedMappingFields.Contains(splitMappingFields[fi]) == false)
                                    {
                                        routedMappingFields.Add(splitMappingFields[fi]);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // pass through to the return result, the mail processing loop spoke failed
                            returnResult = adaptorResultDoc;
                            // A failure discards the gathered records, because the merge requires
                            // resultStatus 1.
                            runNextDataProcess = false; // end the loop processing as there are no more passes along the routing routine.
                        }
                    }

                    // if the routingMethod is "ROUTE" or "PROCESS_AND_ROUTE", than switch offering adaptor to the paired adaptor
                    if (runNextDataProcess == true
                        && (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_ROUTE
                        || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    )
                    {
                        // attempt to fetch the next adaptor in the routing
                        Adaptor routeAdaptor = ConnectorHostConfig.tryGetAdaptor(adaptorDataMappingRoute.routingConnectorAdaptorID);
                        // if there is a routing adaptor, and it differs from the original adaptor, than switch to this adaptor and do the routing process
                        if (routeAdaptor != null && routeAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID
                            && cyclingRouteAdaptors.Contains(routeAdaptor.connectorAdaptorID) == false
                        )
                        {
                            // The next hop uses this adaptor's "useraccount" route.
                            offeringAdaptor = routeAdaptor; // set the new offering adaptor
                            // Added before processing, so cycles back here stop.
                            cyclingRouteAdaptors.Add(routeAdaptor.connectorAdaptorID);
                        }
                        else
                        {
                            // if there are not more adaptors to route, no errors occur to stop it, but the routing results will be lost
                            runNextDataProcess = false; // end the loop processing as there are no more passes along the routing routine.
                        }
                    }
                    else
                    {
                        // routing method is NO_ROUTING, than end the loop processing as there is no other adaptor to route, but the routing results will still be lost
                        runNextDataProcess = false; // end the loop processing as there are no more passes along the routing routine.
                    }
                }

                // finish conditions of the loop (mainly to guard against long or infinite looping caused by incorrect data mapping routing)
                routingCyclesPerformed++;
                // The pass cap only stops the loop.
                if (routingCyclesPerformed > MAX_ADAPTOR_ROUTING_CYCLES)
                {
                    runNextDataProcess = false;
                }
            }

            // update the results records to include all other records from the routing process
            if (returnResult != null && returnResult.resultStatus == 1 && routingCyclesPerformed > 1)
            {
                // Combines the records from every successful adaptor.
                returnResult.dataRecords = routedExportedRecords.ToArray();
                // Matches the merged length.
                returnResult.totalDataRecords = routedExportedRecords.Count;
                // Adds or replaces the key with the field union.
                returnResult.configs["dataFields"] = String.Join(",", routedMappingFields.ToArray());
            }

            // A single pass returns the adaptor's document unchanged.
            return returnResult;
        }

        // process and take into account the customer account status routing methods when getting a customer account's status
        public static ESDocumentCustomerAccount getRoutedDataExportCustomerAccountStatus(Adaptor adaptor, 
                string keyCustomerAccountID, string checkOnHold, string checkBalance, string checkTerms)
        {
            // the return result which a main instance of this method call must provide back to the call
            ESDocumentCustomerAccount returnResult = new ESDocumentCustomerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, // error code, the default should be some error
                    Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), // connector ID
                        adaptor.adaptorName, // adaptor name
                        "Customer Account", // data record type
                        5, // processed status
                        "", // source database system
                        "" // destination database system
                    ), new ESDRecordCustomerAccount[] { }, new Dictionary<string, string>() // empty
                );

            // Rebound on each pass to the current adaptor's "exportcustomeraccountstatus" route.
            AdaptorDataMappingRoute adaptorDataMappingRoute = null;
            // A missing route leaves this true until the cycle cap.
            bool runNextDataProcess = true;
            // Every adaptor in the chain is asked with the same account key and check flags; the
            // first success is returned.
            bool hasMainResult = true;

            // the adaptor to use to export and process any routing
            Adaptor offeringAdaptor = adaptor;

            // More than one pass triggers the merge, so a routed status query can return several
            // status records for the one account.
            int routingCyclesPerformed = 0;
            // Status records from all successful adaptors, in order.
            List<ESDRecordCustomerAccount> routedExportedRecords = new List<ESDRecordCustomerAccount>();
            // Routed-to adaptors. The starting adaptor is excluded by ID comparison.
            HashSet<int> cyclingRouteAdaptors = new HashSet<int>();
            // Union of field names, in no guaranteed order.
            HashSet<string> routedMappingFields = new HashSet<string>();

            // process any data export routing and call on export of same type
            while (runNextDataProcess)
            {
                // check that a data mapping exist using the "Customer Account Status" category needs to be handled
                if (offeringAdaptor.dataMappingRoutes.TryGetValue("exportcustomeraccountstatus", out adaptorDataMappingRoute))
                {
                    // if the "NO_ROUTING" or "PROCESS_AND_ROUTE" method than process through the current offering adaptor
                    if (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_NO_ROUTING
                        || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    {
                        // update the extra message to actual adaptor being processed
                        Adaptor.setDataExportMessage(offeringAdaptor.connectorAdaptorID.ToString(), // connector ID
                                adaptor.adaptorName, // feed adaptor name
                                "Customer Account", // data record type
                                8, // processed status
                                "Routing Adaptor: " + offeringAdaptor.adaptorName // extra message
                            );

                        // attempt to call the export on the adaptor which will provide the data or return an error
                        ESDocumentCustomerAccount adaptorResultDoc = offeringAdaptor.getCustomerAccountStatus(keyCustomerAccountID, checkOnHold, checkBalance, checkTerms);
                        // check if we the results are valid and if we should remember them or overwrite previous records based on the hasMainResult flag
                        if (adaptorResultDoc != null && adaptorResultDoc.resultStatus == 1)
                        {
                            // Later successes add records but are not the returned document.
                            if (hasMainResult)
                            {
                                // Modified in place after the loop.
                                returnResult = adaptorResultDoc; // update the main result
                                hasMainResult = false; // we have recorded a value in main return results from main routine
                            }

                            // requried attributes to process the exported values corectly
                            routedExportedRecords.AddRange(adaptorResultDoc.dataRecords);

                            // "dataFields" is optional and comma-separated.
                            string adaptorResultDocDataFields;
                            if (adaptorResultDoc.configs.TryGetValue("dataFields", out adaptorResultDocDataFields))
                            {
                                // Blanks are dropped; spaces are kept.
                                string[] splitMappingFields = adaptorResultDocDataFields.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int fi = 0; fi < splitMappingFields.Length; fi++)
                                {
                                    // Duplicate handling already done by HashSet.Add.
                                    if (routedMappingFields.Contains(splitMappingFields[fi]) == false)
                                    {
                                        routedMappingFields.Add(splitMappingFields[fi]);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // pass through to the return result, the mail processing loop spoke failed
                            returnResult = adaptorResultDoc;
                            // A failure replaces the result and drops the gathered records.
                            runNextDataProcess = false; // end the loop processing as there are no more passes along the routing routine.
                        }
                    }

                    // if the routingMethod is "ROUTE" or "PROCESS_AND_ROUTE", than switch offering adaptor to the paired adaptor
                    if (runNextDataProcess == true
                        && (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_ROUTE
                        || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    )
                    {
                        // attempt to fetch the next adaptor in the routing
                        Adaptor routeAdaptor = ConnectorHostConfig.tryGetAdaptor(adaptorDataMappingRoute.routingConnectorAdaptorID);
                        // if there is a routing adaptor, and it differs from the original adaptor, than switch to this adaptor and do the routing process
                        if (routeAdaptor != null && routeAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID
                            && cyclingRouteAdaptors.Contains(routeAdaptor.connectorAdaptorID) == false
                        )
                        {
                            // The next hop uses this adaptor's own status route.
                            offeringAdaptor = routeAdaptor; // set the new offering adaptor
                            // Recorded before processing, which blocks cycles.
                            cyclingRouteAdaptors.Add(routeAdaptor.connectorAdaptorID);
                        }
                        else
                        {
                            // if there are not more adaptors to route, no errors occur to stop it, but the routing results will be lost
                            runNextDataProcess = false; // end the loop processing as there are no more passes along the routing routine.
                        }
                    }
                    else
                    {
                        // routing method is NO_ROUTING, than end the loop processing as there is no other adaptor to route, but the routing results will still be lost
                        runNextDataProcess = false; // end the loop processing as there are no more passes along the routing routine.
                    }
                }

                // finish conditions of the loop (mainly to guard against long or infinite looping caused by incorrect data mapping routing)
                routingCyclesPerformed++;
                // The pass cap only stops the loop.
                if (routingCyclesPerformed > MAX_ADAPTOR_ROUTING_CYCLES)
                {
                    runNextDataProcess = false;
                }
            }

            // update the results records to include all other records from the routing process
            if (returnResult != null && returnResult.resultStatus == 1 && routingCyclesPerformed > 1)
            {
                // Combines the status records of all successful adaptors.
                returnResult.dataRecords = routedExportedRecords.ToArray();
                // Matches the merged length.
                returnResult.totalDataRecords = routedExportedRecords.Count;
                // Adds or replaces the key with the field union.
                returnResult.configs["dataFields"] = String.Join(",", routedMappingFields.ToArray());
            }

            // A single pass returns the adaptor's document as received.
            return returnResult;
        }
    }
}
