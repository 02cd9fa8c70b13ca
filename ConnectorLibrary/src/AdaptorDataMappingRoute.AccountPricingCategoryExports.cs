/*
 * Collects one kind of export document (customer account addresses, contacts, contracts, three
 * kinds of product pricing, categories and category images) by following a chain of data mapping
 * routes from one adaptor to the next. Every method runs the same loop. It looks up the route for
 * its data type on the current adaptor and fetches data from that adaptor if the route says to
 * process. It then hops to the adaptor the route points at if the route says to route. The first
 * successful document becomes the returned object, and after more than one pass its records,
 * record count and field lists are replaced by the totals from every processed adaptor. A failed
 * or null fetch ends the walk and is returned in place of anything already collected.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ConnectorLibrary
{
    public partial class AdaptorDataMappingRoute
    {
        /// <summary>
        /// Walks the route chain stored under the accountaddress key, starting at the given
        /// adaptor, and returns one address document that merges the records of every adaptor it
        /// processed.
        /// </summary>
        public static EcommerceStandardsDocuments.ESDocumentCustomerAccountAddress getRoutedDataExportCustomerAccountAddresses(Adaptor adaptor)
        {
            // Placeholder result for when no adaptor is read successfully: unknown-error status,
            // an empty record array and an empty configs dictionary. Building its message calls
            // setDataExportMessage once before any routing happens.
            EcommerceStandardsDocuments.ESDocumentCustomerAccountAddress outputESD = new EcommerceStandardsDocuments.ESDocumentCustomerAccountAddress(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Customer Account Address", 5, "", ""), new EcommerceStandardsDocuments.ESDRecordCustomerAccountAddress[0], new Dictionary<string, string>());
            // Filled by TryGetValue on each pass; it holds the route of the adaptor currently
            // being visited.
            AdaptorDataMappingRoute adaptorDataMappingRoute = null;
            // Cleared by a failed fetch, a route that does not hop, a rejected next adaptor or the
            // cycle cap; the loop has no other exit.
            bool doRouting = true;
            // True until the first successful fetch. That document is then kept as the result and
            // later overwritten with the merged data, instead of building a new document.
            bool setFirstRoutedResult = true;
            // Current adaptor in the chain; it starts at the requested adaptor and moves at most
            // one hop per pass.
            Adaptor routingAdaptor = adaptor;
            // Counts passes, including passes that only route. It serves both as the loop cap and
            // as the test for whether merging is needed at the end.
            int routingCycles = 0;
            // Records from every successfully processed adaptor, in visiting order.
            List<EcommerceStandardsDocuments.ESDRecordCustomerAccountAddress> collatedEsdDataRecords = new List<EcommerceStandardsDocuments.ESDRecordCustomerAccountAddress>();
            // IDs of adaptors hopped to so far. The starting adaptor is never added here; a
            // separate comparison keeps the walk from returning to it.
            HashSet<int > routingConnectorAdaptorIDs = new HashSet<int>();
            // Union of the column names reported by the processed adaptors. Because it is a set, a
            // field reported by two adaptors is listed once.
            HashSet<string> dataFields = new HashSet<string>();
            
            // Each pass handles exactly one adaptor: it optionally processes it, then optionally
            // chooses the next one.
            while (doRouting == true)
            {
                // Routes are keyed by data type, so this walk follows only the address route on
                // each adaptor, even if the adaptor has routes for other data.
                if (routingAdaptor.dataMappingRoutes.TryGetValue("accountaddress", out adaptorDataMappingRoute) == true)
                {
                    // NO_ROUTING and PROCESS_AND_ROUTE both read data from the current adaptor.
                    // ROUTE alone skips reading and only hops onward.
                    if (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_NO_ROUTING || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    {
                        // Logs which adaptor is being read. The ID is the current adaptor's, but
                        // the name is the starting adaptor's, and the returned message is
                        // discarded.
                        Adaptor.setDataExportMessage(routingAdaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Customer Account Address", 8, "Routing Adaptor: " + routingAdaptor.adaptorName);

                        // Asks the current adaptor for its own address data; the routing logic
                        // does not shape the request.
                        EcommerceStandardsDocuments.ESDocumentCustomerAccountAddress esdCustomerAccountAddress = routingAdaptor.getCustomerAccountAddresses();
                        // Success requires a non-null document whose resultStatus is 1; anything
                        // else goes to the failure branch.
                        if (esdCustomerAccountAddress != null && esdCustomerAccountAddress.resultStatus == 1)
                        {
                            // Only the first successful adaptor's document is kept as the result
                            // object. Later adaptors add their records and fields but not their
                            // other document properties.
                            if (setFirstRoutedResult == true)
                            {
                                // Kept by reference, so the overrides made after the loop change
                                // this same document object.
                                outputESD = esdCustomerAccountAddress;
                                setFirstRoutedResult = false;
                            }

                            // Append the data records
                            collatedEsdDataRecords.AddRange(esdCustomerAccountAddress.dataRecords);

                            // Get the data fields
                            string dataFieldsCsv;
                            // Adaptors report their columns as a comma-separated string under
                            // dataFields. A document without that key adds no fields, but its
                            // records are still collated.
                            if (esdCustomerAccountAddress.configs.TryGetValue("dataFields", out dataFieldsCsv) == true)
                            {
                                // Empty entries are dropped, so "code,,name," yields only code and
                                // name.
                                string[] batchFields = dataFieldsCsv.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int f = 0; f < batchFields.Length; f++)
                                {
                                    // A field already seen from an earlier adaptor is skipped, so
                                    // the union keeps each name once.
                                    if (dataFields.Contains(batchFields[f]) == false)
                                    {
                                        dataFields.Add(batchFields[f]);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Failed result. cease trying to get data from routing adaptors
                            outputESD = esdCustomerAccountAddress;
                            // Records gathered from earlier adaptors are abandoned. The failed
                            // document replaces outputESD, and because its status is not 1 the
                            // merge after the loop is skipped. If the getter returned null, the
                            // method itself returns null.
                            doRouting = false;
                        }                        
                    }

                    // Checked after processing, so a failed fetch stops the walk before any hop is
                    // attempted.
                    if (doRouting == true && (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_ROUTE || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE))
                    {
                        // Resolves the route's target ID through the host configuration; an ID it
                        // cannot resolve yields null and ends the walk.
                        Adaptor nextRoutingAdaptor = ConnectorHostConfig.tryGetAdaptor(adaptorDataMappingRoute.routingConnectorAdaptorID);
                        // A hop is taken only to an adaptor that resolves and is neither the
                        // starting adaptor nor one already visited. Example: A routes to B and B
                        // routes back to A. On the second pass B's route resolves to the starting
                        // adaptor, so the walk stops with routingCycles at 2.
                        if (nextRoutingAdaptor != null && nextRoutingAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID && routingConnectorAdaptorIDs.Contains(nextRoutingAdaptor.connectorAdaptorID) == false)
                        {
                            // The next pass reads this adaptor's route under the same key.
                            routingAdaptor = nextRoutingAdaptor;
                            // Marks the adaptor as visited so a later route back to it ends the
                            // walk instead of repeating it.
                            routingConnectorAdaptorIDs.Add(nextRoutingAdaptor.connectorAdaptorID);
                        }
                        else
                        {
                            // A rejected target ends the walk but keeps what was gathered; the
                            // merge after the loop still applies.
                            doRouting = false;
                        }
                        
                    }
                    else
                    {
                        // NO_ROUTING, or any routing method value other than the ones tested, ends
                        // the walk after this pass.
                        doRouting = false;
                    }
                }

                // Counted on every pass, whether or not a route was found or data was read.
                routingCycles++;

                // A hard cap that applies in addition to the visited-ID checks.
                if (routingCycles > MAX_ADAPTOR_ROUTING_CYCLES)
                {
                    // stop the routing as we are likely in a routing loop
                    doRouting = false;
                }
            }

            // Merging happens only after more than one pass; with one pass the first document is
            // returned unchanged. Example: A (PROCESS_AND_ROUTE) returns 3 records with fields
            // code,name and routes to B (NO_ROUTING), which returns 2 records with fields
            // name,phone. After two passes A's document holds all 5 records, totalDataRecords is
            // 5, and dataFields lists code, name and phone.
            if (outputESD != null && outputESD.resultStatus == 1 && routingCycles > 1)
            {
                // Override the data records
                outputESD.dataRecords = collatedEsdDataRecords.ToArray();
                // Kept equal to the merged array length, so it no longer reflects any single
                // adaptor's count.
                outputESD.totalDataRecords = collatedEsdDataRecords.Count;
                // Rebuilt from the set and always written. If no processed adaptor reported
                // fields, the key is set to an empty string.
                outputESD.configs["dataFields"] = String.Join(",",dataFields.ToArray());
            }

            // Returns the placeholder, a failed document, null, or the first successful document
            // with merged contents.
            return outputESD;
        }

        /// <summary>
        /// Runs the same route walk for customer account contacts, reading each adaptor through
        /// getCustomerAccountContacts and following the route stored under
        /// exportcustomeraccountcontact.
        /// </summary>
        public static EcommerceStandardsDocuments.ESDocumentCustomerAccountContact getRoutedDataExportCustomerAccountContacts(Adaptor adaptor)
        {
            // The placeholder is typed with ESDRecordContact records, the same record type
            // collated below, so the merged array can replace the first document's records
            // directly.
            EcommerceStandardsDocuments.ESDocumentCustomerAccountContact outputESD = new EcommerceStandardsDocuments.ESDocumentCustomerAccountContact(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Customer Account Contact", 5, "", ""), new EcommerceStandardsDocuments.ESDRecordContact[0], new Dictionary<string, string>());
            AdaptorDataMappingRoute adaptorDataMappingRoute = null;
            bool doRouting = true;
            bool setFirstRoutedResult = true;
            Adaptor routingAdaptor = adaptor;
            // A pass that only routes still counts, so a route-only first adaptor followed by one
            // processing adaptor still reaches the merge step with a single source.
            int routingCycles = 0;
            List<EcommerceStandardsDocuments.ESDRecordContact> collatedEsdDataRecords = new List<EcommerceStandardsDocuments.ESDRecordContact>();
            HashSet<int> routingConnectorAdaptorIDs = new HashSet<int>();
            HashSet<string> dataFields = new HashSet<string>();

            while (doRouting == true)
            {
                // This key differs from the address walk's key, so an adaptor can route contacts
                // and addresses to different adaptors.
                if (routingAdaptor.dataMappingRoutes.TryGetValue("exportcustomeraccountcontact", out adaptorDataMappingRoute) == true)
                {
                    if (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_NO_ROUTING || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    {
                        Adaptor.setDataExportMessage(routingAdaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Customer Account Contact", 8, "Routing Adaptor: " + routingAdaptor.adaptorName);

                        // A NO_ROUTING route on the very first adaptor means only this call is
                        // made, and its document is returned as-is.
                        EcommerceStandardsDocuments.ESDocumentCustomerAccountContact esdCustomerAccountContact = routingAdaptor.getCustomerAccountContacts();
                        // Any status other than 1, or a null document, ends the walk on this
                        // adaptor.
                        if (esdCustomerAccountContact != null && esdCustomerAccountContact.resultStatus == 1)
                        {
                            if (setFirstRoutedResult == true)
                            {
                                // Later successful adaptors never replace this object; they only
                                // add records and field names to the collated lists.
                                outputESD = esdCustomerAccountContact;
                                setFirstRoutedResult = false;
                            }

                            // Append the data records
                            collatedEsdDataRecords.AddRange(esdCustomerAccountContact.dataRecords);

                            // Get the data fields
                            string dataFieldsCsv;
                            if (esdCustomerAccountContact.configs.TryGetValue("dataFields", out dataFieldsCsv) == true)
                            {
                                // Field names are split on commas only; spaces around names are
                                // kept as part of the name.
                                string[] batchFields = dataFieldsCsv.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int f = 0; f < batchFields.Length; f++)
                                {
                                    if (dataFields.Contains(batchFields[f]) == false)
                                    {
                                        dataFields.Add(batchFields[f]);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Failed result. cease trying to get data from routing adaptors
                            outputESD = esdCustomerAccountContact;
                            // outputESD may become null here, and the merge check after the loop
                            // guards against that before touching it.
                            doRouting = false;
                        }
                    }

                    // doRouting is tested first because the failure branch above may already have
                    // cleared it.
                    if (doRouting == true && (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_ROUTE || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE))
                    {
                        Adaptor nextRoutingAdaptor = ConnectorHostConfig.tryGetAdaptor(adaptorDataMappingRoute.routingConnectorAdaptorID);
                        // Prevents revisiting an adaptor, which bounds the walk by the number of
                        // distinct adaptors before the cycle cap is reached.
                        if (nextRoutingAdaptor != null && nextRoutingAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID && routingConnectorAdaptorIDs.Contains(nextRoutingAdaptor.connectorAdaptorID) == false)
                        {
                            routingAdaptor = nextRoutingAdaptor;
                            routingConnectorAdaptorIDs.Add(nextRoutingAdaptor.connectorAdaptorID);
                        }
                        else
                        {
                            doRouting = false;
                        }
                    }
                    else
                    {
                        // Ends the walk for NO_ROUTING and for unrecognised routing methods.
                        doRouting = false;
                    }
                }

                // Incremented once per loop pass.
                routingCycles++;

                if (routingCycles > MAX_ADAPTOR_ROUTING_CYCLES)
                {
                    // stop the routing as we are likely in a routing loop
                    doRouting = false;
                }
            }

            // Requires a successful document and at least two passes before overwriting records
            // and fields.
            if (outputESD != null && outputESD.resultStatus == 1 && routingCycles > 1)
            {
                // Override the data records
                outputESD.dataRecords = collatedEsdDataRecords.ToArray();
                outputESD.totalDataRecords = collatedEsdDataRecords.Count;
                // The order of names in the joined string follows the set's enumeration, not any
                // single adaptor's order.
                outputESD.configs["dataFields"] = String.Join(",", dataFields.ToArray());
            }

            // Returns the placeholder, a failed or null document, or the merged first document.
            return outputESD;
        }

        /// <summary>
        /// Runs the same route walk for customer account contracts. The route key is
        /// useraccountproductcontract and the getter is getUserAccountProductContracts, and
        /// progress messages use the label Contract.
        /// </summary>
        public static EcommerceStandardsDocuments.ESDocumentCustomerAccountContract getRoutedDataExportCustomerAccountContracts(Adaptor adaptor)
        {
            // Until a fetch succeeds, the caller receives this unknown-error document with no
            // records.
            EcommerceStandardsDocuments.ESDocumentCustomerAccountContract outputESD = new EcommerceStandardsDocuments.ESDocumentCustomerAccountContract(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Contract", 5, "", ""), new EcommerceStandardsDocuments.ESDRecordCustomerAccountContract[0], new Dictionary<string, string>());
            AdaptorDataMappingRoute adaptorDataMappingRoute = null;
            bool doRouting = true;
            // Set false once, on the first successful contract document.
            bool setFirstRoutedResult = true;
            Adaptor routingAdaptor = adaptor;
            int routingCycles = 0;
            List<EcommerceStandardsDocuments.ESDRecordCustomerAccountContract> collatedEsdDataRecords = new List<EcommerceStandardsDocuments.ESDRecordCustomerAccountContract>();
            // Visited targets only; routes that resolve to the requesting adaptor are rejected by
            // a direct ID comparison instead.
            HashSet<int > routingConnectorAdaptorIDs = new HashSet<int>();
            HashSet<string> dataFields = new HashSet<string>();

            while (doRouting == true)
            {
                // The contract route is looked up under this key on every adaptor in the chain,
                // not just the first one.
                if (routingAdaptor.dataMappingRoutes.TryGetValue("useraccountproductcontract", out adaptorDataMappingRoute) == true)
                {
                    // Reading happens before routing within a pass, so a PROCESS_AND_ROUTE adaptor
                    // contributes its contracts before the walk moves on.
                    if (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_NO_ROUTING || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    {
                        Adaptor.setDataExportMessage(routingAdaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Contract", 8, "Routing Adaptor: " + routingAdaptor.adaptorName);

                        // Each adaptor supplies its own contracts through its getter; only the
                        // collation here is shared.
                        EcommerceStandardsDocuments.ESDocumentCustomerAccountContract esdCustomerAccountContract = routingAdaptor.getUserAccountProductContracts();
                        // Both null and non-success statuses are treated alike and stop the walk.
                        if (esdCustomerAccountContract != null && esdCustomerAccountContract.resultStatus == 1)
                        {
                            if (setFirstRoutedResult == true)
                            {
                                outputESD = esdCustomerAccountContract;
                                setFirstRoutedResult = false;
                            }

                            // Append the data records
                            collatedEsdDataRecords.AddRange(esdCustomerAccountContract.dataRecords);

                            // Get the data fields
                            string dataFieldsCsv;
                            // A missing dataFields config is skipped without affecting the
                            // collected records.
                            if (esdCustomerAccountContract.configs.TryGetValue("dataFields", out dataFieldsCsv) == true)
                            {
                                string[] batchFields = dataFieldsCsv.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int f = 0; f < batchFields.Length; f++)
                                {
                                    if (dataFields.Contains(batchFields[f]) == false)
                                    {
                                        dataFields.Add(batchFields[f]);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Failed result. cease trying to get data from routing adaptors
                            outputESD = esdCustomerAccountContract;
                            // Any contracts gathered earlier are not returned once a later adaptor
                            // fails.
                            doRouting = false;
                        }
                    }

                    // ROUTE and PROCESS_AND_ROUTE are the only methods that move to another
                    // adaptor.
                    if (doRouting == true && (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_ROUTE || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE))
                    {
                        Adaptor nextRoutingAdaptor = ConnectorHostConfig.tryGetAdaptor(adaptorDataMappingRoute.routingConnectorAdaptorID);
                        // All three conditions must hold; otherwise the walk ends with the data
                        // collected so far.
                        if (nextRoutingAdaptor != null && nextRoutingAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID && routingConnectorAdaptorIDs.Contains(nextRoutingAdaptor.connectorAdaptorID) == false)
                        {
                            routingAdaptor = nextRoutingAdaptor;
                            routingConnectorAdaptorIDs.Add(nextRoutingAdaptor.connectorAdaptorID);
                        }
                        else
                        {
                            doRouting = false;
                        }
                    }
                    else
                    {
                        // No hop for this routing method, so this was the last pass.
                        doRouting = false;
                    }
                }

                routingCycles++;

                // Stops the loop once the pass count exceeds the configured maximum.
                if (routingCycles > MAX_ADAPTOR_ROUTING_CYCLES)
                {
                    // stop the routing as we are likely in a routing loop
                    doRouting = false;
                }
            }

            // The merge is skipped when the result is null, failed, or came from a single pass.
            if (outputESD != null && outputESD.resultStatus == 1 && routingCycles > 1)
            {
                // Override the data records
                outputESD.dataRecords = collatedEsdDataRecords.ToArray();
                outputESD.totalDataRecords = collatedEsdDataRecords.Count;
                // The field list is rewritten from the union, replacing the first adaptor's own
                // list.
                outputESD.configs["dataFields"] = String.Join(",", dataFields.ToArray());
            }

            // Returns the contract document for the whole chain.
            return outputESD;
        }

        /// <summary>
        /// Runs the same route walk for price-level pricing, following productpricing routes and
        /// reading each adaptor through getProductPricing.
        /// </summary>
        public static EcommerceStandardsDocuments.ESDocumentPrice getRoutedDataExportProductPriceLevelPricing(Adaptor adaptor)
        {
            // The placeholder uses ESDocumentPrice with ESDRecordPrice records, the same document
            // type as the quantity and account pricing walks below.
            EcommerceStandardsDocuments.ESDocumentPrice outputESD = new EcommerceStandardsDocuments.ESDocumentPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Product Price Level Pricing", 5, "", ""), new EcommerceStandardsDocuments.ESDRecordPrice[0], new Dictionary<string, string>());
            AdaptorDataMappingRoute adaptorDataMappingRoute = null;
            bool doRouting = true;
            bool setFirstRoutedResult = true;
            Adaptor routingAdaptor = adaptor;
            int routingCycles = 0;
            // Price records from every processed adaptor, appended in visiting order.
            List<EcommerceStandardsDocuments.ESDRecordPrice> collatedEsdDataRecords = new List<EcommerceStandardsDocuments.ESDRecordPrice>();
            HashSet<int> routingConnectorAdaptorIDs = new HashSet<int>();
            HashSet<string> dataFields = new HashSet<string>();

            while (doRouting == true)
            {
                // Only productpricing routes are followed, even though other pricing walks also
                // produce ESDocumentPrice documents.
                if (routingAdaptor.dataMappingRoutes.TryGetValue("productpricing", out adaptorDataMappingRoute) == true)
                {
                    if (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_NO_ROUTING || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    {
                        Adaptor.setDataExportMessage(routingAdaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Product Price Level Pricing", 8, "Routing Adaptor: " + routingAdaptor.adaptorName);

                        // The document returned here supplies the records and the dataFields list
                        // that are merged.
                        EcommerceStandardsDocuments.ESDocumentPrice esdProductLevelPricing = routingAdaptor.getProductPricing();
                        // A successful status of 1 is required before anything from this adaptor
                        // is used.
                        if (esdProductLevelPricing != null && esdProductLevelPricing.resultStatus == 1)
                        {
                            if (setFirstRoutedResult == true)
                            {
                                // Only this first pricing document's other properties survive;
                                // later pricing documents contribute records and fields only.
                                outputESD = esdProductLevelPricing;
                                setFirstRoutedResult = false;
                            }

                            // Append the data records
                            collatedEsdDataRecords.AddRange(esdProductLevelPricing.dataRecords);

                            // Get the data fields
                            string dataFieldsCsv;
                            if (esdProductLevelPricing.configs.TryGetValue("dataFields", out dataFieldsCsv) == true)
                            {
                                // Splits the adaptor's field list into names, ignoring empty
                                // entries between commas.
                                string[] batchFields = dataFieldsCsv.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int f = 0; f < batchFields.Length; f++)
                                {
                                    if (dataFields.Contains(batchFields[f]) == false)
                                    {
                                        dataFields.Add(batchFields[f]);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Failed result. cease trying to get data from routing adaptors
                            outputESD = esdProductLevelPricing;
                            // Stops reading further adaptors and returns this document, even if
                            // earlier adaptors succeeded.
                            doRouting = false;
                        }
                    }

                    if (doRouting == true && (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_ROUTE || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE))
                    {
                        Adaptor nextRoutingAdaptor = ConnectorHostConfig.tryGetAdaptor(adaptorDataMappingRoute.routingConnectorAdaptorID);
                        // Guards against a route that resolves back to the requesting adaptor or
                        // to any adaptor already visited.
                        if (nextRoutingAdaptor != null && nextRoutingAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID && routingConnectorAdaptorIDs.Contains(nextRoutingAdaptor.connectorAdaptorID) == false)
                        {
                            routingAdaptor = nextRoutingAdaptor;
                            routingConnectorAdaptorIDs.Add(nextRoutingAdaptor.connectorAdaptorID);
                        }
                        else
                        {
                            doRouting = false;
                        }
                    }
                    else
                    {
                        // The chain ends here when the route does not call for a hop.
                        doRouting = false;
                    }
                }

                routingCycles++;

                // Caps the number of passes even when every target is distinct.
                if (routingCycles > MAX_ADAPTOR_ROUTING_CYCLES)
                {
                    // stop the routing as we are likely in a routing loop
                    doRouting = false;
                }
            }

            // Requires success and more than one pass; otherwise the document from the loop is
            // returned untouched.
            if (outputESD != null && outputESD.resultStatus == 1 && routingCycles > 1)
            {
                // Override the data records
                outputESD.dataRecords = collatedEsdDataRecords.ToArray();
                // The count matches the merged array, which combines the record counts of all
                // processed adaptors.
                outputESD.totalDataRecords = collatedEsdDataRecords.Count;
                outputESD.configs["dataFields"] = String.Join(",", dataFields.ToArray());
            }

            return outputESD;
        }

        /// <summary>
        /// Runs the same route walk for price-level quantity pricing, following
        /// productquantitypricing routes and reading through getProductQuantityPricing.
        /// </summary>
        public static EcommerceStandardsDocuments.ESDocumentPrice getRoutedDataExportProductPriceLevelQuantityPricing(Adaptor adaptor)
        {
            // Same document type as the price-level pricing walk, but built with its own label for
            // the progress message.
            EcommerceStandardsDocuments.ESDocumentPrice outputESD = new EcommerceStandardsDocuments.ESDocumentPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Product Price Level Quantity Pricing", 5, "", ""), new EcommerceStandardsDocuments.ESDRecordPrice[0], new Dictionary<string, string>());
            AdaptorDataMappingRoute adaptorDataMappingRoute = null;
            bool doRouting = true;
            bool setFirstRoutedResult = true;
            Adaptor routingAdaptor = adaptor;
            int routingCycles = 0;
            List<EcommerceStandardsDocuments.ESDRecordPrice> collatedEsdDataRecords = new List<EcommerceStandardsDocuments.ESDRecordPrice>();
            // Adaptors already hopped to on this walk.
            HashSet<int > routingConnectorAdaptorIDs = new HashSet<int>();
            HashSet<string> dataFields = new HashSet<string>();

            while (doRouting == true)
            {
                // The quantity pricing route is independent of the productpricing route, so the
                // two walks can visit different adaptor chains.
                if (routingAdaptor.dataMappingRoutes.TryGetValue("productquantitypricing", out adaptorDataMappingRoute) == true)
                {
                    if (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_NO_ROUTING || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    {
                        Adaptor.setDataExportMessage(routingAdaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Product Price Level Quantity Pricing", 8, "Routing Adaptor: " + routingAdaptor.adaptorName);

                        // Fetches this adaptor's quantity pricing.
                        EcommerceStandardsDocuments.ESDocumentPrice esdProductLevelPricing = routingAdaptor.getProductQuantityPricing();
                        // A non-success or null result is returned as the final result.
                        if (esdProductLevelPricing != null && esdProductLevelPricing.resultStatus == 1)
                        {
                            if (setFirstRoutedResult == true)
                            {
                                outputESD = esdProductLevelPricing;
                                setFirstRoutedResult = false;
                            }

                            // Append the data records
                            collatedEsdDataRecords.AddRange(esdProductLevelPricing.dataRecords);

                            // Get the data fields
                            string dataFieldsCsv;
                            if (esdProductLevelPricing.configs.TryGetValue("dataFields", out dataFieldsCsv) == true)
                            {
                                // Field names from this adaptor are merged into the shared set one
                                // by one.
                                string[] batchFields = dataFieldsCsv.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int f = 0; f < batchFields.Length; f++)
                                {
                                    if (dataFields.Contains(batchFields[f]) == false)
                                    {
                                        dataFields.Add(batchFields[f]);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Failed result. cease trying to get data from routing adaptors
                            outputESD = esdProductLevelPricing;
                            // Ends routing on the first failure.
                            doRouting = false;
                        }
                    }

                    // Decides whether to continue to the adaptor this route names.
                    if (doRouting == true && (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_ROUTE || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE))
                    {
                        Adaptor nextRoutingAdaptor = ConnectorHostConfig.tryGetAdaptor(adaptorDataMappingRoute.routingConnectorAdaptorID);
                        // The next adaptor must resolve and must not be the starting adaptor or an
                        // already visited one.
                        if (nextRoutingAdaptor != null && nextRoutingAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID && routingConnectorAdaptorIDs.Contains(nextRoutingAdaptor.connectorAdaptorID) == false)
                        {
                            routingAdaptor = nextRoutingAdaptor;
                            routingConnectorAdaptorIDs.Add(nextRoutingAdaptor.connectorAdaptorID);
                        }
                        else
                        {
                            doRouting = false;
                        }
                    }
                    else
                    {
                        doRouting = false;
                    }
                }

                routingCycles++;

                // Bounds the walk by MAX_ADAPTOR_ROUTING_CYCLES passes.
                if (routingCycles > MAX_ADAPTOR_ROUTING_CYCLES)
                {
                    // stop the routing as we are likely in a routing loop
                    doRouting = false;
                }
            }

            // Overwrites the first successful document only after more than one pass.
            if (outputESD != null && outputESD.resultStatus == 1 && routingCycles > 1)
            {
                // Override the data records
                outputESD.dataRecords = collatedEsdDataRecords.ToArray();
                outputESD.totalDataRecords = collatedEsdDataRecords.Count;
                outputESD.configs["dataFields"] = String.Join(",", dataFields.ToArray());
            }

            // Returns the quantity pricing result for the chain.
            return outputESD;
        }

        /// <summary>
        /// Runs the same route walk for customer account pricing, following productaccountpricing
        /// routes. It also merges each adaptor's price group map into one map.
        /// </summary>
        public static EcommerceStandardsDocuments.ESDocumentPrice getRoutedDataExportProductCustomerAccountPricing(Adaptor adaptor)
        {
            // The placeholder has no price groups of its own; they are only set by the merge after
            // the loop.
            EcommerceStandardsDocuments.ESDocumentPrice outputESD = new EcommerceStandardsDocuments.ESDocumentPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Product Customer Account Pricing", 5, "", ""), new EcommerceStandardsDocuments.ESDRecordPrice[0], new Dictionary<string, string>());
            AdaptorDataMappingRoute adaptorDataMappingRoute = null;
            bool doRouting = true;
            bool setFirstRoutedResult = true;
            Adaptor routingAdaptor = adaptor;
            int routingCycles = 0;
            List<EcommerceStandardsDocuments.ESDRecordPrice> collatedEsdDataRecords = new List<EcommerceStandardsDocuments.ESDRecordPrice>();
            // Price group map merged across adaptors. Each key maps to the concatenation of every
            // processed adaptor's arrays for that key.
            Dictionary<string, string[] > collatedEsdPriceGroups = new Dictionary<string, string[]>();
            // Scratch list used to build a combined array when a key is already present.
            List<string> tempPriceGroups;
            HashSet<int> routingConnectorAdaptorIDs = new HashSet<int>();
            HashSet<string> dataFields = new HashSet<string>();

            while (doRouting == true)
            {
                // Account pricing routes are read under this key on every adaptor in the chain.
                if (routingAdaptor.dataMappingRoutes.TryGetValue("productaccountpricing", out adaptorDataMappingRoute) == true)
                {
                    if (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_NO_ROUTING || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    {
                        Adaptor.setDataExportMessage(routingAdaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Product Customer Account Pricing", 8, "Routing Adaptor: " + routingAdaptor.adaptorName);

                        // Each adaptor supplies its own account prices and optional price groups.
                        EcommerceStandardsDocuments.ESDocumentPrice esdProductAccountPricing = routingAdaptor.getProductAccountPricing();
                        // Price groups, like records, are merged only from successful documents.
                        if (esdProductAccountPricing != null && esdProductAccountPricing.resultStatus == 1)
                        {
                            if (setFirstRoutedResult == true)
                            {
                                outputESD = esdProductAccountPricing;
                                setFirstRoutedResult = false;
                            }

                            // Append the data records
                            collatedEsdDataRecords.AddRange(esdProductAccountPricing.dataRecords);

                            // Append the price groups
                            if (esdProductAccountPricing.priceGroups != null)
                            {
                                // merge the price groups
                                foreach (string priceGroakeyName in esdProductAccountPricing.priceGroups.Keys)
                                {
                                    // Keys seen before get their arrays concatenated, with no
                                    // de-duplication. Example: the first adaptor gives G1 -> [a]
                                    // and the second gives G1 -> [b, a]; the merged entry becomes
                                    // [a, b, a].
                                    if (collatedEsdPriceGroups.ContainsKey(priceGroakeyName) == true)
                                    {
                                        // Copies the existing array into a list so new names can
                                        // be appended without changing the earlier array.
                                        tempPriceGroups = new List<string>(collatedEsdPriceGroups[priceGroakeyName]);
                                        // Every name from this adaptor for the key is appended in
                                        // its original order.
                                        foreach (string newPriceGroupName in esdProductAccountPricing.priceGroups[priceGroakeyName])
                                        {
                                            tempPriceGroups.Add(newPriceGroupName);
                                        }
                                        // Replaces the entry with a new array rather than changing
                                        // the one already stored.
                                        collatedEsdPriceGroups[priceGroakeyName] = tempPriceGroups.ToArray();
                                    }
                                    else
                                    {
                                        // A key not seen before stores this adaptor's own array
                                        // reference.
                                        collatedEsdPriceGroups.Add(priceGroakeyName, esdProductAccountPricing.priceGroups[priceGroakeyName]);

                                    }
                                }
                            }

                            // Get the data fields
                            string dataFieldsCsv;
                            // Field names are merged the same way as in the other walks,
                            // independently of the price groups.
                            if (esdProductAccountPricing.configs.TryGetValue("dataFields", out dataFieldsCsv) == true)
                            {
                                string[] batchFields = dataFieldsCsv.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int f = 0; f < batchFields.Length; f++)
                                {
                                    if (dataFields.Contains(batchFields[f]) == false)
                                    {
                                        dataFields.Add(batchFields[f]);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Failed result. cease trying to get data from routing adaptors
                            outputESD = esdProductAccountPricing;
                            // The failed document is returned and its price groups are not merged.
                            doRouting = false;
                        }
                    }

                    if (doRouting == true && (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_ROUTE || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE))
                    {
                        Adaptor nextRoutingAdaptor = ConnectorHostConfig.tryGetAdaptor(adaptorDataMappingRoute.routingConnectorAdaptorID);
                        // The target must resolve and must not be the starting adaptor or a
                        // visited one.
                        if (nextRoutingAdaptor != null && nextRoutingAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID && routingConnectorAdaptorIDs.Contains(nextRoutingAdaptor.connectorAdaptorID) == false)
                        {
                            routingAdaptor = nextRoutingAdaptor;
                            routingConnectorAdaptorIDs.Add(nextRoutingAdaptor.connectorAdaptorID);
                        }
                        else
                        {
                            doRouting = false;
                        }
                    }
                    else
                    {
                        // No hop for this routing method, so the walk ends.
                        doRouting = false;
                    }
                }

                routingCycles++;

                // Stops after the maximum number of passes.
                if (routingCycles > MAX_ADAPTOR_ROUTING_CYCLES)
                {
                    // stop the routing as we are likely in a routing loop
                    doRouting = false;
                }
            }

            // On a multi-pass success, the first document's price groups are replaced by the
            // merged map, along with its records and fields.
            if (outputESD != null && outputESD.resultStatus == 1 && routingCycles > 1)
            {
                // Override the data records
                outputESD.priceGroups = collatedEsdPriceGroups;
                // Merged account price records from all processed adaptors.
                outputESD.dataRecords = collatedEsdDataRecords.ToArray();
                outputESD.totalDataRecords = collatedEsdDataRecords.Count;
                // Field union written as a comma-separated list.
                outputESD.configs["dataFields"] = String.Join(",", dataFields.ToArray());
            }

            // Returns the account pricing document.
            return outputESD;
        }

        /// <summary>
        /// Runs the same route walk for categories. Besides category records, it also merges
        /// category tree records and a second field list kept under the dataFieldsCategoryTree
        /// config key.
        /// </summary>
        public static EcommerceStandardsDocuments.ESDocumentCategory getRoutedDataExportCategories(Adaptor adaptor)
        {
            // The placeholder starts with no category tree records, and only category records are
            // passed to its constructor.
            EcommerceStandardsDocuments.ESDocumentCategory outputESD = new EcommerceStandardsDocuments.ESDocumentCategory(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Category", 5, "", ""), new EcommerceStandardsDocuments.ESDRecordCategory[0], new Dictionary<string, string>());
            AdaptorDataMappingRoute adaptorDataMappingRoute = null;
            bool doRouting = true;
            bool setFirstRoutedResult = true;
            Adaptor routingAdaptor = adaptor;
            int routingCycles = 0;
            // Category records from every processed adaptor.
            List<EcommerceStandardsDocuments.ESDRecordCategory> collatedEsdDataRecords = new List<EcommerceStandardsDocuments.ESDRecordCategory>();
            // Category tree records, collated separately from category records.
            List<EcommerceStandardsDocuments.ESDRecordCategoryTree> collatedEsdCategoryTreeDataRecords = new List<EcommerceStandardsDocuments.ESDRecordCategoryTree>();
            HashSet<int> routingConnectorAdaptorIDs = new HashSet<int>();
            // Field names for category records.
            HashSet<string> dataFields = new HashSet<string>();
            // Field names for category tree records, kept in their own set so the two lists are
            // never mixed.
            HashSet<string> dataFieldsCategoryTree = new HashSet<string>();

            while (doRouting == true)
            {
                // Follows routes stored under category on each adaptor.
                if (routingAdaptor.dataMappingRoutes.TryGetValue("category", out adaptorDataMappingRoute) == true)
                {
                    if (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_NO_ROUTING || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    {
                        Adaptor.setDataExportMessage(routingAdaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Category", 8, "Routing Adaptor: " + routingAdaptor.adaptorName);

                        // Each adaptor returns categories and may also return category tree
                        // records.
                        EcommerceStandardsDocuments.ESDocumentCategory esdCategory = routingAdaptor.getCategories();
                        // Only a non-null document with status 1 contributes categories, trees or
                        // field names.
                        if (esdCategory != null && esdCategory.resultStatus == 1 )
                        {
                            if (setFirstRoutedResult == true)
                            {
                                // The first successful category document becomes the result
                                // object.
                                outputESD = esdCategory;
                                setFirstRoutedResult = false;
                            }

                            // Append the data records
                            collatedEsdDataRecords.AddRange(esdCategory.dataRecords);

                            // Append the category tree data records
                            if (esdCategory.categoryTreeRecords != null)
                            {
                                // Tree records are optional per adaptor; a null array adds
                                // nothing.
                                collatedEsdCategoryTreeDataRecords.AddRange(esdCategory.categoryTreeRecords);
                            }

                            // Get the data fields
                            string dataFieldsCsv;
                            // Category record field names come from the dataFields key.
                            if (esdCategory.configs.TryGetValue("dataFields", out dataFieldsCsv) == true)
                            {
                                string[] batchFields = dataFieldsCsv.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int f = 0; f < batchFields.Length; f++)
                                {
                                    if (dataFields.Contains(batchFields[f]) == false)
                                    {
                                        dataFields.Add(batchFields[f]);
                                    }
                                }
                            }
                            // The tree field list is read from its own key, separately from the
                            // category field list above.
                            string dataFieldsCategoryTreeCsv;
                            // A document without this key adds no tree field names.
                            if (esdCategory.configs.TryGetValue("dataFieldsCategoryTree", out dataFieldsCategoryTreeCsv) == true)
                            {
                                // Empty entries between commas are dropped, as with the category
                                // fields.
                                string[] batchFields = dataFieldsCategoryTreeCsv.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int f = 0; f < batchFields.Length; f++)
                                {
                                    // Skips tree field names already collected from another
                                    // adaptor.
                                    if (dataFieldsCategoryTree.Contains(batchFields[f]) == false)
                                    {
                                        dataFieldsCategoryTree.Add(batchFields[f]);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Failed result. cease trying to get data from routing adaptors
                            outputESD = esdCategory;
                            // The failed document is returned, and the collected categories and
                            // trees are dropped.
                            doRouting = false;
                        }
                    }

                    if (doRouting == true && (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_ROUTE || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE))
                    {
                        Adaptor nextRoutingAdaptor = ConnectorHostConfig.tryGetAdaptor(adaptorDataMappingRoute.routingConnectorAdaptorID);
                        // A hop is allowed only to an adaptor that resolves, is not the starting
                        // adaptor, and has not been visited.
                        if (nextRoutingAdaptor != null && nextRoutingAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID && routingConnectorAdaptorIDs.Contains(nextRoutingAdaptor.connectorAdaptorID) == false)
                        {
                            routingAdaptor = nextRoutingAdaptor;
                            routingConnectorAdaptorIDs.Add(nextRoutingAdaptor.connectorAdaptorID);
                        }
                        else
                        {
                            doRouting = false;
                        }
                    }
                    else
                    {
                        // The walk ends when the route does not call for a hop.
                        doRouting = false;
                    }
                }

                routingCycles++;

                // Stops after the maximum number of passes.
                if (routingCycles > MAX_ADAPTOR_ROUTING_CYCLES)
                {
                    // stop the routing as we are likely in a routing loop
                    doRouting = false;
                }
            }

            // On a multi-pass success, both record arrays and both field lists are overwritten.
            // Example: two adaptors each return 4 categories and 2 tree records, giving 8 category
            // records, 2 plus 2 tree records, and totalDataRecords of 8. Tree records are not
            // included in that count.
            if (outputESD != null && outputESD.resultStatus == 1 && routingCycles > 1)
            {
                // Override the data records
                outputESD.categoryTreeRecords = collatedEsdCategoryTreeDataRecords.ToArray();
                outputESD.dataRecords = collatedEsdDataRecords.ToArray();
                outputESD.totalDataRecords = collatedEsdDataRecords.Count;
                // Written even when empty, so the key exists after any multi-pass merge.
                outputESD.configs["dataFieldsCategoryTree"] = String.Join(",", dataFieldsCategoryTree.ToArray());
                // Category record fields, rebuilt from their own set.
                outputESD.configs["dataFields"] = String.Join(",", dataFields.ToArray());
            }

            // Returns the category document.
            return outputESD;
        }

        /// <summary>
        /// Runs the same route walk for category images, following exportcategoryimage routes and
        /// reading each adaptor through getCategoryImages.
        /// </summary>
        public static EcommerceStandardsDocuments.ESDocumentImage getRoutedDataExportCategoryImages(Adaptor adaptor)
        {
            // The placeholder uses image records, matching the collated list below.
            EcommerceStandardsDocuments.ESDocumentImage outputESD = new EcommerceStandardsDocuments.ESDocumentImage(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Category Image", 5, "", ""), new EcommerceStandardsDocuments.ESDRecordImage[0], new Dictionary<string, string>());
            AdaptorDataMappingRoute adaptorDataMappingRoute = null;
            bool doRouting = true;
            bool setFirstRoutedResult = true;
            Adaptor routingAdaptor = adaptor;
            int routingCycles = 0;
            List<EcommerceStandardsDocuments.ESDRecordImage> collatedEsdDataRecords = new List<EcommerceStandardsDocuments.ESDRecordImage>();
            // Adaptors hopped to during this walk.
            HashSet<int > routingConnectorAdaptorIDs = new HashSet<int>();
            HashSet<string> dataFields = new HashSet<string>();

            while (doRouting == true)
            {
                // Category image routes are followed under this key only.
                if (routingAdaptor.dataMappingRoutes.TryGetValue("exportcategoryimage", out adaptorDataMappingRoute) == true)
                {
                    if (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_NO_ROUTING || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    {
                        Adaptor.setDataExportMessage(routingAdaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Category Image", 8, "Routing Adaptor: " + routingAdaptor.adaptorName);

                        // Fetches this adaptor's category image records.
                        EcommerceStandardsDocuments.ESDocumentImage esdCategoryImage = routingAdaptor.getCategoryImages();
                        // Null or non-success stops the walk and becomes the result.
                        if (esdCategoryImage != null && esdCategoryImage.resultStatus == 1)
                        {
                            if (setFirstRoutedResult == true)
                            {
                                // The first successful image document is kept and later
                                // overwritten on a multi-pass merge.
                                outputESD = esdCategoryImage;
                                setFirstRoutedResult = false;
                            }

                            // Append the data records
                            collatedEsdDataRecords.AddRange(esdCategoryImage.dataRecords);

                            // Get the data fields
                            string dataFieldsCsv;
                            if (esdCategoryImage.configs.TryGetValue("dataFields", out dataFieldsCsv) == true)
                            {
                                // Splits the image field list on commas and drops empty entries.
                                string[] batchFields = dataFieldsCsv.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int f = 0; f < batchFields.Length; f++)
                                {
                                    if (dataFields.Contains(batchFields[f]) == false)
                                    {
                                        dataFields.Add(batchFields[f]);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Failed result. cease trying to get data from routing adaptors
                            outputESD = esdCategoryImage;
                            // Ends the walk and returns the failed document.
                            doRouting = false;
                        }
                    }

                    if (doRouting == true && (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_ROUTE || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE))
                    {
                        Adaptor nextRoutingAdaptor = ConnectorHostConfig.tryGetAdaptor(adaptorDataMappingRoute.routingConnectorAdaptorID);
                        // The target must resolve and must not be the starting adaptor or a
                        // visited one.
                        if (nextRoutingAdaptor != null && nextRoutingAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID && routingConnectorAdaptorIDs.Contains(nextRoutingAdaptor.connectorAdaptorID) == false)
                        {
                            routingAdaptor = nextRoutingAdaptor;
                            routingConnectorAdaptorIDs.Add(nextRoutingAdaptor.connectorAdaptorID);
                        }
                        else
                        {
                            doRouting = false;
                        }
                    }
                    else
                    {
                        // The walk ends without a hop.
                        doRouting = false;
                    }
                }

                routingCycles++;

                // Stops after the maximum number of passes.
                if (routingCycles > MAX_ADAPTOR_ROUTING_CYCLES)
                {
                    // stop the routing as we are likely in a routing loop
                    doRouting = false;
                }
            }

            // Merges image records and fields only after more than one pass ending in success.
            if (outputESD != null && outputESD.resultStatus == 1 && routingCycles > 1)
            {
                // Override the data records
                outputESD.dataRecords = collatedEsdDataRecords.ToArray();
                // The count matches the merged image records.
                outputESD.totalDataRecords = collatedEsdDataRecords.Count;
                outputESD.configs["dataFields"] = String.Join(",", dataFields.ToArray());
            }

            // Returns the category image document.
            return outputESD;
        }
    }
}
