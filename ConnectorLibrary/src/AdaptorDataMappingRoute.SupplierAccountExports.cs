/*
 * Exports surcharges, payment types, purchasers, supplier accounts, their addresses and contacts,
 * and supplier account enquiry records by walking a chain of adaptors and merging what they
 * return. Each method starts at the given adaptor and looks up that adaptor's route entry for one
 * mapping code. Depending on the entry's routing method, it fetches data from the adaptor, moves
 * on to the adaptor named by routingConnectorAdaptorID, or does both. The first successful result
 * becomes the returned document; when the walk took more than one pass, that document's records
 * are replaced by those gathered from every successful adaptor, and its dataFields config by the
 * union of their field names. A null or failed result ends the walk and is returned as is, and the
 * walk also stops at an unusable next adaptor or once the pass count exceeds
 * MAX_ADAPTOR_ROUTING_CYCLES.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using EcommerceStandardsDocuments;

namespace ConnectorLibrary
{
    public partial class AdaptorDataMappingRoute
    {
        /*
         * ### Surcharges ###
         */


        public static ESDocumentSurcharge getRoutedDataExportSurcharges(Adaptor adaptor) {

            // Default result: an unknown-error status whose message is built with code 5 from the
            // starting adaptor's ID and name, plus empty records and configs. It is returned only
            // when the walk ends without any fetch, for example when the start adaptor routes to
            // an adaptor that is then refused.
            ESDocumentSurcharge document = new ESDocumentSurcharge(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Surcharges", 5, "", ""), new ESDRecordSurcharge[0], new Dictionary<string, string>());
            AdaptorDataMappingRoute dataMappingRoute = null;
            // Loop flag. It is cleared by a failed fetch, by NO_ROUTING or an unrecognised routing
            // method, by an unusable next adaptor, or by the cycle cap.
            bool routeData = true;
            // Stays true until the first successful result is adopted. Later successes add only
            // records and field names, and never replace that result's status or message.
            bool setFirstResult = true;
            Adaptor currentRoutingAdaptor = adaptor;
            // Counts loop passes, including pass-through passes that only route. It both caps the
            // walk and decides whether the merge after the loop runs.
            int routingCount = 0;
            // Records from every successful adaptor in visiting order, the first adaptor's
            // included, so they can replace the first result's own array without losing it.
            List<ESDRecordSurcharge> dataRecordsMerged = new List<ESDRecordSurcharge>();
            // IDs of adaptors already routed to. The starting adaptor is never added here; the
            // routing check excludes it by a separate ID comparison.
            HashSet<int> routingAdaptorIDs = new HashSet<int>();
            // Union of field names taken from each result's dataFields config.
            HashSet<string> dataFieldsMerged = new HashSet<string>();

            while (routeData) {

                // Route entries are keyed by mapping code. When the current adaptor has no entry
                // for this code, nothing in the pass clears routeData, so the walk ends only
                // through the cycle cap.
                if (currentRoutingAdaptor.dataMappingRoutes.TryGetValue("exportsurcharge", out dataMappingRoute)) {

                    // NO_ROUTING and PROCESS_AND_ROUTE fetch from this adaptor. ROUTE skips
                    // straight to the routing step, so a pure pass-through adaptor contributes no
                    // records.
                    if (dataMappingRoute.routingMethod == ROUTING_METHOD_NO_ROUTING || dataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE) {
                        //process the mappings
                        Adaptor.setDataExportMessage(currentRoutingAdaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Surcharges", 8, "Routing Adaptor: " + currentRoutingAdaptor.adaptorName);

                        // The progress message above uses code 8 with the current adaptor's ID but
                        // the starting adaptor's name.
                        ESDocumentSurcharge result = currentRoutingAdaptor.getSurcharges();

                        // Only status 1 counts as success. A successful result must carry non-null
                        // dataRecords and configs, because AddRange and TryGetValue read them
                        // without checks.
                        if (result != null && result.resultStatus == 1) {

                            if (setFirstResult) {
                                // The returned document is this result object itself, so the merge
                                // after the loop edits the first adaptor's result in place.
                                document = result;
                                setFirstResult = false;
                            }

                            //collect the records
                            dataRecordsMerged.AddRange(result.dataRecords);

                            //collect the configs
                            string dataFields;
                            // Merges this result's comma-separated field list when it has one.
                            // Example: "code,price" from one adaptor and "price,tax" from the next
                            // leave the set holding code, price and tax.
                            if (result.configs.TryGetValue("dataFields", out dataFields)) {

                                // RemoveEmptyEntries drops the blanks left by doubled or trailing
                                // commas, so "a,,b," yields only a and b.
                                string[] split = dataFields.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int i = 0; i < split.Length; i++) {
                                    //make sure there are no dulplicates in the merging
                                    if (!dataFieldsMerged.Contains(split[i])) {
                                        dataFieldsMerged.Add(split[i]);
                                    }
                                }

                            }

                        } else {

                            // A null or unsuccessful result ends the walk and becomes the returned
                            // document, and the records gathered so far are dropped. The merge
                            // below then does not run, because the document is null or its status
                            // is not 1.
                            document = result;
                            routeData = false;

                        }

                    }

                    // Routing is tried only while the walk is still live, so a failed fetch never
                    // moves on. Every method other than ROUTE and PROCESS_AND_ROUTE, NO_ROUTING
                    // included, falls to the else branch and stops.
                    if ((routeData) && (dataMappingRoute.routingMethod == ROUTING_METHOD_ROUTE || dataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)) {
                        //route to next adaptor

                        Adaptor processingRouteAdaptor = ConnectorHostConfig.tryGetAdaptor(dataMappingRoute.routingConnectorAdaptorID);

                        // The next adaptor is refused when the lookup returns null, when it is the
                        // starting adaptor, or when it was visited before, which stops loops such
                        // as A to B to A.
                        if (processingRouteAdaptor != null && processingRouteAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID && !routingAdaptorIDs.Contains(processingRouteAdaptor.connectorAdaptorID)) {
                            currentRoutingAdaptor = processingRouteAdaptor;
                            routingAdaptorIDs.Add(processingRouteAdaptor.connectorAdaptorID);
                        } else {
                            routeData = false;
                        }

                    } else {

                        // Reached after a successful NO_ROUTING fetch, or for any unrecognised
                        // routing method.
                        routeData = false;

                    }

                }

                // Counted once per pass, whatever happened in it. Example: the start routes
                // (ROUTE) to B, and B has NO_ROUTING. Pass one only routes (count 1), pass two
                // fetches from B (count 2), so the merge runs.
                routingCount++;
                if (routingCount > MAX_ADAPTOR_ROUTING_CYCLES) {
                    routeData = false;
                }

            }

            //if we have any merged records we update the document
            if (document != null && document.resultStatus == 1 && routingCount > 1) {

                //updated the data records
                document.dataRecords = dataRecordsMerged.ToArray();
                // The total follows the merged list, not any adaptor's own count. With a single
                // pass, such as one NO_ROUTING adaptor, the first result is returned untouched.
                document.totalDataRecords = dataRecordsMerged.Count;

                //update the data fields
                document.configs["dataFields"] = string.Join(",", dataFieldsMerged.ToArray());

            }

            // Null when a visited adaptor returned null.
            return document;

        }





        /*
         * ### Payment Types ###
         */


        public static ESDocumentPaymentType getRoutedDataExportPaymentTypes(Adaptor adaptor) {

            // Unknown-error default for payment types, kept only if the walk ends before any
            // adaptor is fetched from.
            ESDocumentPaymentType document = new ESDocumentPaymentType(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Payment Types", 5, "", ""), new ESDRecordPaymentType[0], new Dictionary<string, string>());
            AdaptorDataMappingRoute dataMappingRoute = null;
            bool routeData = true;
            // Guards adopting the first successful payment type result as the object to return.
            bool setFirstResult = true;
            Adaptor currentRoutingAdaptor = adaptor;
            int routingCount = 0;
            List<ESDRecordPaymentType> dataRecordsMerged = new List<ESDRecordPaymentType>();
            // Visited adaptor IDs for loop detection; each call builds a fresh set, so separate
            // exports never block each other.
            HashSet<int> routingAdaptorIDs = new HashSet<int>();
            HashSet<string> dataFieldsMerged = new HashSet<string>();

            while (routeData) {

                // Payment type routes use their own mapping code, so this chain can differ from
                // the one an adaptor uses for other exports.
                if (currentRoutingAdaptor.dataMappingRoutes.TryGetValue("exportpaymenttype", out dataMappingRoute)) {

                    if (dataMappingRoute.routingMethod == ROUTING_METHOD_NO_ROUTING || dataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE) {
                        //process the mappings
                        Adaptor.setDataExportMessage(currentRoutingAdaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Payment Types", 8, "Routing Adaptor: " + currentRoutingAdaptor.adaptorName);

                        // Records from several adaptors are concatenated, not de-duplicated, so a
                        // payment type returned by two adaptors appears twice in the merged list.
                        ESDocumentPaymentType result = currentRoutingAdaptor.getPaymentTypes();

                        // Any status other than 1, or a null result, is handled as a failure in
                        // the else branch.
                        if (result != null && result.resultStatus == 1) {

                            if (setFirstResult) {
                                document = result;
                                setFirstResult = false;
                            }

                            //collect the records
                            dataRecordsMerged.AddRange(result.dataRecords);

                            //collect the configs
                            string dataFields;
                            // A result without a dataFields config still contributes its records;
                            // it just adds no field names.
                            if (result.configs.TryGetValue("dataFields", out dataFields)) {

                                string[] split = dataFields.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int i = 0; i < split.Length; i++) {
                                    //make sure there are no dulplicates in the merging
                                    if (!dataFieldsMerged.Contains(split[i])) {
                                        dataFieldsMerged.Add(split[i]);
                                    }
                                }

                            }

                        } else {

                            // The failing result is handed back as is, and earlier adaptors' data
                            // is not kept.
                            document = result;
                            routeData = false;

                        }

                    }

                    // PROCESS_AND_ROUTE reaches this step after a successful fetch; ROUTE reaches
                    // it without fetching at all.
                    if ((routeData) && (dataMappingRoute.routingMethod == ROUTING_METHOD_ROUTE || dataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)) {
                        //route to next adaptor

                        Adaptor processingRouteAdaptor = ConnectorHostConfig.tryGetAdaptor(dataMappingRoute.routingConnectorAdaptorID);

                        // Checking the starting adaptor's ID as well as the visited set keeps the
                        // walk from coming back to where it began, since the start is never in the
                        // set.
                        if (processingRouteAdaptor != null && processingRouteAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID && !routingAdaptorIDs.Contains(processingRouteAdaptor.connectorAdaptorID)) {
                            currentRoutingAdaptor = processingRouteAdaptor;
                            routingAdaptorIDs.Add(processingRouteAdaptor.connectorAdaptorID);
                        } else {
                            routeData = false;
                        }

                    } else {

                        routeData = false;

                    }

                }

                // The cap check runs after the increment, so an endless chain of fresh adaptors
                // stops after MAX_ADAPTOR_ROUTING_CYCLES + 1 passes.
                routingCount++;
                if (routingCount > MAX_ADAPTOR_ROUTING_CYCLES) {
                    routeData = false;
                }

            }

            //if we have any merged records we update the document
            if (document != null && document.resultStatus == 1 && routingCount > 1) {

                //updated the data records
                document.dataRecords = dataRecordsMerged.ToArray();
                // dataRecords and totalDataRecords are replaced together, so the count always
                // matches the merged array's length.
                document.totalDataRecords = dataRecordsMerged.Count;

                //update the data fields
                document.configs["dataFields"] = string.Join(",", dataFieldsMerged.ToArray());

            }

            return document;

        }






        /*
        * ### Purchasers ###
        */


        public static ESDocumentPurchaser getRoutedDataExportPurchasers(Adaptor adaptor) {

            // Unknown-error default for purchasers, built the same way as the other exports'
            // defaults.
            ESDocumentPurchaser document = new ESDocumentPurchaser(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Purchasers", 5, "", ""), new ESDRecordPurchaser[0], new Dictionary<string, string>());
            AdaptorDataMappingRoute dataMappingRoute = null;
            bool routeData = true;
            // After the first success, later purchaser results are read only for their records and
            // field names, then dropped.
            bool setFirstResult = true;
            Adaptor currentRoutingAdaptor = adaptor;
            int routingCount = 0;
            List<ESDRecordPurchaser> dataRecordsMerged = new List<ESDRecordPurchaser>();
            HashSet<int> routingAdaptorIDs = new HashSet<int>();
            HashSet<string> dataFieldsMerged = new HashSet<string>();

            while (routeData) {

                // Purchaser routes are looked up per visited adaptor, so each adaptor on the path
                // needs its own entry under this code to take part.
                if (currentRoutingAdaptor.dataMappingRoutes.TryGetValue("exportpurchaser", out dataMappingRoute)) {

                    if (dataMappingRoute.routingMethod == ROUTING_METHOD_NO_ROUTING || dataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE) {
                        //process the mappings
                        Adaptor.setDataExportMessage(currentRoutingAdaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Purchasers", 8, "Routing Adaptor: " + currentRoutingAdaptor.adaptorName);

                        // After routing, this is the adaptor reached through the chain, not
                        // necessarily the one passed in.
                        ESDocumentPurchaser result = currentRoutingAdaptor.getPurchasers();

                        // Success needs both a non-null result and status 1; checking null first
                        // keeps resultStatus from being read on null.
                        if (result != null && result.resultStatus == 1) {

                            if (setFirstResult) {
                                document = result;
                                setFirstResult = false;
                            }

                            //collect the records
                            dataRecordsMerged.AddRange(result.dataRecords);

                            //collect the configs
                            string dataFields;
                            // Field names are merged even from adaptors reached late in the chain,
                            // as long as their fetch succeeded.
                            if (result.configs.TryGetValue("dataFields", out dataFields)) {

                                string[] split = dataFields.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int i = 0; i < split.Length; i++) {
                                    //make sure there are no dulplicates in the merging
                                    if (!dataFieldsMerged.Contains(split[i])) {
                                        dataFieldsMerged.Add(split[i]);
                                    }
                                }

                            }

                        } else {

                            // Ends the walk with whatever the failing adaptor returned, which may
                            // be null.
                            document = result;
                            routeData = false;

                        }

                    }

                    if ((routeData) && (dataMappingRoute.routingMethod == ROUTING_METHOD_ROUTE || dataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)) {
                        //route to next adaptor

                        Adaptor processingRouteAdaptor = ConnectorHostConfig.tryGetAdaptor(dataMappingRoute.routingConnectorAdaptorID);

                        // A null lookup for routingConnectorAdaptorID ends the walk with the
                        // results gathered so far.
                        if (processingRouteAdaptor != null && processingRouteAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID && !routingAdaptorIDs.Contains(processingRouteAdaptor.connectorAdaptorID)) {
                            currentRoutingAdaptor = processingRouteAdaptor;
                            routingAdaptorIDs.Add(processingRouteAdaptor.connectorAdaptorID);
                        } else {
                            routeData = false;
                        }

                    } else {

                        routeData = false;

                    }

                }

                // Route-only passes also count here, so a long pass-through chain uses up the
                // cycle budget even when it fetches nothing.
                routingCount++;
                if (routingCount > MAX_ADAPTOR_ROUTING_CYCLES) {
                    routeData = false;
                }

            }

            //if we have any merged records we update the document
            if (document != null && document.resultStatus == 1 && routingCount > 1) {

                //updated the data records
                document.dataRecords = dataRecordsMerged.ToArray();
                // Merged purchasers keep visiting order: the first adaptor's records come first,
                // then each later one's.
                document.totalDataRecords = dataRecordsMerged.Count;

                //update the data fields
                document.configs["dataFields"] = string.Join(",", dataFieldsMerged.ToArray());

            }

            // Either the merged first result, a failing result, or the unknown-error default.
            return document;

        }






        /*
        * ### Supplier Accounts ###
        */


        public static ESDocumentSupplierAccount getRoutedDataExportSupplierAccount(Adaptor adaptor) {

            // Unknown-error default for supplier accounts, messaged under the starting adaptor.
            ESDocumentSupplierAccount document = new ESDocumentSupplierAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Supplier Accounts", 5, "", ""), new ESDRecordSupplierAccount[0], new Dictionary<string, string>());
            AdaptorDataMappingRoute dataMappingRoute = null;
            bool routeData = true;
            // Reset only once per call: the first successful supplier account result becomes the
            // document.
            bool setFirstResult = true;
            Adaptor currentRoutingAdaptor = adaptor;
            int routingCount = 0;
            List<ESDRecordSupplierAccount> dataRecordsMerged = new List<ESDRecordSupplierAccount>();
            HashSet<int> routingAdaptorIDs = new HashSet<int>();
            // Each field name is kept once, even when several adaptors list it.
            HashSet<string> dataFieldsMerged = new HashSet<string>();

            while (routeData) {

                // A supplier account chain follows only entries stored under this mapping code.
                if (currentRoutingAdaptor.dataMappingRoutes.TryGetValue("exportsupplieraccount", out dataMappingRoute)) {

                    if (dataMappingRoute.routingMethod == ROUTING_METHOD_NO_ROUTING || dataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE) {
                        //process the mappings
                        Adaptor.setDataExportMessage(currentRoutingAdaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Supplier Accounts", 8, "Routing Adaptor: " + currentRoutingAdaptor.adaptorName);

                        // Fetches every supplier account the current adaptor provides; no filter
                        // is passed in.
                        ESDocumentSupplierAccount result = currentRoutingAdaptor.getSupplierAccounts();

                        if (result != null && result.resultStatus == 1) {

                            if (setFirstResult) {
                                // Adopting the result itself means its message and other configs
                                // survive into the final document.
                                document = result;
                                setFirstResult = false;
                            }

                            //collect the records
                            dataRecordsMerged.AddRange(result.dataRecords);

                            //collect the configs
                            string dataFields;
                            // Field names appear in the merged config only when some successful
                            // adaptor reports them.
                            if (result.configs.TryGetValue("dataFields", out dataFields)) {

                                string[] split = dataFields.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int i = 0; i < split.Length; i++) {
                                    //make sure there are no dulplicates in the merging
                                    if (!dataFieldsMerged.Contains(split[i])) {
                                        dataFieldsMerged.Add(split[i]);
                                    }
                                }

                            }

                        } else {

                            // A failure after earlier successes still replaces the document, so
                            // partial merges are never returned.
                            document = result;
                            routeData = false;

                        }

                    }

                    // A successful fetch under NO_ROUTING falls through to the else branch here
                    // and ends the walk.
                    if ((routeData) && (dataMappingRoute.routingMethod == ROUTING_METHOD_ROUTE || dataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)) {
                        //route to next adaptor

                        Adaptor processingRouteAdaptor = ConnectorHostConfig.tryGetAdaptor(dataMappingRoute.routingConnectorAdaptorID);

                        // Refusing revisits means each adaptor is fetched from at most once per
                        // call.
                        if (processingRouteAdaptor != null && processingRouteAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID && !routingAdaptorIDs.Contains(processingRouteAdaptor.connectorAdaptorID)) {
                            currentRoutingAdaptor = processingRouteAdaptor;
                            routingAdaptorIDs.Add(processingRouteAdaptor.connectorAdaptorID);
                        } else {
                            routeData = false;
                        }

                    } else {

                        routeData = false;

                    }

                }

                // Incremented after routing, so the pass that reached a new adaptor has already
                // been counted when that adaptor is fetched from.
                routingCount++;
                if (routingCount > MAX_ADAPTOR_ROUTING_CYCLES) {
                    routeData = false;
                }

            }

            //if we have any merged records we update the document
            if (document != null && document.resultStatus == 1 && routingCount > 1) {

                //updated the data records
                document.dataRecords = dataRecordsMerged.ToArray();
                // totalDataRecords is rewritten to the merged count, whatever each adaptor
                // reported.
                document.totalDataRecords = dataRecordsMerged.Count;

                //update the data fields
                document.configs["dataFields"] = string.Join(",", dataFieldsMerged.ToArray());

            }

            // The caller receives the first successful adaptor's object, now holding every
            // gathered record.
            return document;

        }



        /*
         * ### Supplier Account Addresses ###
         */


        public static ESDocumentSupplierAccountAddress getRoutedDataExportSupplierAccountAddress(Adaptor adaptor) {

            // Unknown-error default for supplier account addresses.
            ESDocumentSupplierAccountAddress document = new ESDocumentSupplierAccountAddress(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Supplier Account Addresses", 5, "", ""), new ESDRecordSupplierAccountAddress[0], new Dictionary<string, string>());
            AdaptorDataMappingRoute dataMappingRoute = null;
            bool routeData = true;
            // Marks whether an address result has been adopted as the returned document.
            bool setFirstResult = true;
            Adaptor currentRoutingAdaptor = adaptor;
            int routingCount = 0;
            List<ESDRecordSupplierAccountAddress> dataRecordsMerged = new List<ESDRecordSupplierAccountAddress>();
            HashSet<int> routingAdaptorIDs = new HashSet<int>();
            HashSet<string> dataFieldsMerged = new HashSet<string>();

            while (routeData) {

                if (currentRoutingAdaptor.dataMappingRoutes.TryGetValue("exportsupplieraccount", out dataMappingRoute)) {

                    if (dataMappingRoute.routingMethod == ROUTING_METHOD_NO_ROUTING || dataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE) {
                        //process the mappings
                        Adaptor.setDataExportMessage(currentRoutingAdaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Supplier Account Addresses", 8, "Routing Adaptor: " + currentRoutingAdaptor.adaptorName);

                        // Addresses are fetched from whichever adaptor the chain has reached.
                        ESDocumentSupplierAccountAddress result = currentRoutingAdaptor.getSupplierAccountAddresses();

                        if (result != null && result.resultStatus == 1) {

                            if (setFirstResult) {
                                // The first successful address result is the object whose records
                                // and dataFields are replaced after the loop.
                                document = result;
                                setFirstResult = false;
                            }

                            //collect the records
                            dataRecordsMerged.AddRange(result.dataRecords);

                            //collect the configs
                            string dataFields;
                            // Merges the address result's comma-separated field names into the
                            // shared set.
                            if (result.configs.TryGetValue("dataFields", out dataFields)) {

                                string[] split = dataFields.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int i = 0; i < split.Length; i++) {
                                    //make sure there are no dulplicates in the merging
                                    if (!dataFieldsMerged.Contains(split[i])) {
                                        dataFieldsMerged.Add(split[i]);
                                    }
                                }

                            }

                        } else {

                            // Stops the address walk on the first null or failed result.
                            document = result;
                            routeData = false;

                        }

                    }

                    if ((routeData) && (dataMappingRoute.routingMethod == ROUTING_METHOD_ROUTE || dataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)) {
                        //route to next adaptor

                        Adaptor processingRouteAdaptor = ConnectorHostConfig.tryGetAdaptor(dataMappingRoute.routingConnectorAdaptorID);

                        // The next adaptor must exist, differ from the starting adaptor, and not
                        // have been visited before.
                        if (processingRouteAdaptor != null && processingRouteAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID && !routingAdaptorIDs.Contains(processingRouteAdaptor.connectorAdaptorID)) {
                            currentRoutingAdaptor = processingRouteAdaptor;
                            routingAdaptorIDs.Add(processingRouteAdaptor.connectorAdaptorID);
                        } else {
                            routeData = false;
                        }

                    } else {

                        routeData = false;

                    }

                }

                // Enforces the same cycle cap as the other exports.
                routingCount++;
                if (routingCount > MAX_ADAPTOR_ROUTING_CYCLES) {
                    routeData = false;
                }

            }

            //if we have any merged records we update the document
            if (document != null && document.resultStatus == 1 && routingCount > 1) {

                //updated the data records
                document.dataRecords = dataRecordsMerged.ToArray();
                // The address total is set from the merged list length.
                document.totalDataRecords = dataRecordsMerged.Count;

                //update the data fields
                document.configs["dataFields"] = string.Join(",", dataFieldsMerged.ToArray());

            }

            // Returns the merged, failed, or default address document.
            return document;

        }






        /*
        * ### Supplier Account Contacts ###
        */


        public static ESDocumentSupplierAccountContact getRoutedDataExportSupplierAccountContacts(Adaptor adaptor) {

            // Unknown-error default for supplier account contacts, whose records use the contact
            // record type.
            ESDocumentSupplierAccountContact document = new ESDocumentSupplierAccountContact(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Supplier Account Contacts", 5, "", ""), new ESDRecordContact[0], new Dictionary<string, string>());
            AdaptorDataMappingRoute dataMappingRoute = null;
            bool routeData = true;
            // Ensures only the first successful contacts result becomes the returned object.
            bool setFirstResult = true;
            Adaptor currentRoutingAdaptor = adaptor;
            int routingCount = 0;
            List<ESDRecordContact> dataRecordsMerged = new List<ESDRecordContact>();
            HashSet<int> routingAdaptorIDs = new HashSet<int>();
            HashSet<string> dataFieldsMerged = new HashSet<string>();

            while (routeData) {

                // Contact exports have their own mapping code, so a chain for contacts can differ
                // from the one used for accounts.
                if (currentRoutingAdaptor.dataMappingRoutes.TryGetValue("exportsupplieraccountcontact", out dataMappingRoute)) {

                    if (dataMappingRoute.routingMethod == ROUTING_METHOD_NO_ROUTING || dataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE) {
                        //process the mappings
                        Adaptor.setDataExportMessage(currentRoutingAdaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Supplier Account Contacts", 8, "Routing Adaptor: " + currentRoutingAdaptor.adaptorName);

                        // Fetches the contacts held by the current adaptor in the chain.
                        ESDocumentSupplierAccountContact result = currentRoutingAdaptor.getSupplierAccountContacts();

                        if (result != null && result.resultStatus == 1) {

                            if (setFirstResult) {
                                // Later successful results only add their contacts to the merged
                                // list.
                                document = result;
                                setFirstResult = false;
                            }

                            //collect the records
                            dataRecordsMerged.AddRange(result.dataRecords);

                            //collect the configs
                            string dataFields;
                            // Contact field names from each successful adaptor are combined here.
                            if (result.configs.TryGetValue("dataFields", out dataFields)) {

                                string[] split = dataFields.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int i = 0; i < split.Length; i++) {
                                    //make sure there are no dulplicates in the merging
                                    if (!dataFieldsMerged.Contains(split[i])) {
                                        dataFieldsMerged.Add(split[i]);
                                    }
                                }

                            }

                        } else {

                            // The failing contacts result, or null, becomes the answer and earlier
                            // records are dropped.
                            document = result;
                            routeData = false;

                        }

                    }

                    if ((routeData) && (dataMappingRoute.routingMethod == ROUTING_METHOD_ROUTE || dataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)) {
                        //route to next adaptor

                        Adaptor processingRouteAdaptor = ConnectorHostConfig.tryGetAdaptor(dataMappingRoute.routingConnectorAdaptorID);

                        // Prevents revisiting an adaptor, so no adaptor's contacts are added twice
                        // through a loop in the routes.
                        if (processingRouteAdaptor != null && processingRouteAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID && !routingAdaptorIDs.Contains(processingRouteAdaptor.connectorAdaptorID)) {
                            currentRoutingAdaptor = processingRouteAdaptor;
                            routingAdaptorIDs.Add(processingRouteAdaptor.connectorAdaptorID);
                        } else {
                            routeData = false;
                        }

                    } else {

                        routeData = false;

                    }

                }

                // Stops the contacts walk once the pass count exceeds MAX_ADAPTOR_ROUTING_CYCLES.
                routingCount++;
                if (routingCount > MAX_ADAPTOR_ROUTING_CYCLES) {
                    routeData = false;
                }

            }

            //if we have any merged records we update the document
            if (document != null && document.resultStatus == 1 && routingCount > 1) {

                //updated the data records
                document.dataRecords = dataRecordsMerged.ToArray();
                // The contact total mirrors the merged array after a multi-pass walk.
                document.totalDataRecords = dataRecordsMerged.Count;

                //update the data fields
                document.configs["dataFields"] = string.Join(",", dataFieldsMerged.ToArray());

            }

            // Returns the contacts document for the whole chain.
            return document;

        }




        /*
        * ### Supplier Account Enquiry No Full Detail ###
        */


        public static ESDocumentSupplierAccountEnquiry getRoutedDataExportSupplierAccountEnquiryRecord(Adaptor adaptor, string keySupplierAccountID, string recordType, string keyRecordID) {

            // Default for a single enquiry record; unlike the list exports, this constructor takes
            // no records array.
            ESDocumentSupplierAccountEnquiry document = new ESDocumentSupplierAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Supplier Account Enquiry", 5, "", ""), new Dictionary<string, string>());
            AdaptorDataMappingRoute dataMappingRoute = null;
            bool routeData = true;
            bool setFirstResult = true;
            Adaptor currentRoutingAdaptor = adaptor;
            int routingCount = 0;
            // Only purchase order lines are gathered, so the merged list holds
            // ESDRecordSupplierAccountEnquiryOrderPurchase records.
            List<ESDRecordSupplierAccountEnquiryOrderPurchase> dataRecordsMerged = new List<ESDRecordSupplierAccountEnquiryOrderPurchase>();
            HashSet<int> routingAdaptorIDs = new HashSet<int>();
            HashSet<string> dataFieldsMerged = new HashSet<string>();
            string lookupMappingCode = "";

            // Only ORDER_PURCHASE is given a mapping code here; any other record type leaves
            // lookupMappingCode unset.
            if (recordType == "ORDER_PURCHASE") {
                 lookupMappingCode = "exportsupplieraccountrecordorderpurchaseline";
            }

            while (routeData) {

                // The route lookup uses the line-level mapping code picked above.
                if (currentRoutingAdaptor.dataMappingRoutes.TryGetValue(lookupMappingCode, out dataMappingRoute)) {

                    if (dataMappingRoute.routingMethod == ROUTING_METHOD_NO_ROUTING || dataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE) {
                        //process the mappings
                        Adaptor.setDataExportMessage(currentRoutingAdaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Supplier Account Enquiry", 8, "Routing Adaptor: " + currentRoutingAdaptor.adaptorName);

                        // The same account ID, record type and record ID are passed unchanged to
                        // every adaptor that fetches.
                        ESDocumentSupplierAccountEnquiry result = currentRoutingAdaptor.getSupplierAccountRecord(keySupplierAccountID, recordType, keyRecordID);

                        if (result != null && result.resultStatus == 1) {

                            if (setFirstResult) {
                                // The first successful enquiry result is the document returned and
                                // edited later.
                                document = result;
                                setFirstResult = false;
                            }

                            // Records are collected from orderPurchaseRecords only for
                            // ORDER_PURCHASE; other record types contribute only field names.
                            if (recordType == "ORDER_PURCHASE") {
                                //collect the records
                                dataRecordsMerged.AddRange(result.orderPurchaseRecords);
                            }

                            //collect the configs
                            string dataFields;
                            // Field names are merged for every record type, not only
                            // ORDER_PURCHASE.
                            if (result.configs.TryGetValue("dataFields", out dataFields)) {
                                
                                string[] split = dataFields.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int i = 0; i < split.Length; i++) {
                                    //make sure there are no dulplicates in the merging
                                    if (!dataFieldsMerged.Contains(split[i])) {
                                        dataFieldsMerged.Add(split[i]);
                                    }
                                }

                            }

                        } else {

                            // A failed enquiry fetch ends the walk and is returned unchanged.
                            document = result;
                            routeData = false;

                        }

                    }

                    if ((routeData) && (dataMappingRoute.routingMethod == ROUTING_METHOD_ROUTE || dataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)) {
                        //route to next adaptor

                        Adaptor processingRouteAdaptor = ConnectorHostConfig.tryGetAdaptor(dataMappingRoute.routingConnectorAdaptorID);

                        // Same refusal rules as the other exports: a null lookup, the starting
                        // adaptor, or an already visited adaptor ends the walk.
                        if (processingRouteAdaptor != null && processingRouteAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID && !routingAdaptorIDs.Contains(processingRouteAdaptor.connectorAdaptorID)) {
                            currentRoutingAdaptor = processingRouteAdaptor;
                            routingAdaptorIDs.Add(processingRouteAdaptor.connectorAdaptorID);
                        } else {
                            routeData = false;
                        }

                    } else {

                        routeData = false;

                    }

                }

                // Uses the shared MAX_ADAPTOR_ROUTING_CYCLES cap.
                routingCount++;
                if (routingCount > MAX_ADAPTOR_ROUTING_CYCLES) {
                    routeData = false;
                }

            }

            //if we have any merged records we update the document
            if (document != null && document.resultStatus == 1 && routingCount > 1) {

                //updated the data records
                document.orderPurchaseRecords = dataRecordsMerged.ToArray();
                // orderPurchaseRecords is replaced for every record type above, while the total is
                // updated only for ORDER_PURCHASE.
                if (recordType == "ORDER_PURCHASE") {
                    document.totalDataRecords = dataRecordsMerged.Count;
                }               

                //update the data fields
                document.configs["dataFields"] = string.Join(",", dataFieldsMerged.ToArray());

            }

            // Returns the enquiry document for the requested record.
            return document;

        }




        /*
        * ### Supplier Account Enquiry records ###
        */


        public static ESDocumentSupplierAccountEnquiry getRoutedDataExportSupplierAccountEnquiryRecords(Adaptor adaptor, string keySupplierAccountID, string recordType, long beginDate, long endDate, int pageNumber, int numberOfRecords, string outstandingRecords, string searchString, string keyRecordIDs, string searchType, string orderByField, string orderByDirection) {

            // Default for a paged enquiry record list, built like the single-record default.
            ESDocumentSupplierAccountEnquiry document = new ESDocumentSupplierAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Supplier Account Enquiry", 5, "", ""), new Dictionary<string, string>());
            AdaptorDataMappingRoute dataMappingRoute = null;
            bool routeData = true;
            bool setFirstResult = true;
            Adaptor currentRoutingAdaptor = adaptor;
            int routingCount = 0;
            // Collects purchase order records across adaptors for the list export.
            List<ESDRecordSupplierAccountEnquiryOrderPurchase> dataRecordsMerged = new List<ESDRecordSupplierAccountEnquiryOrderPurchase>();
            HashSet<int> routingAdaptorIDs = new HashSet<int>();
            HashSet<string> dataFieldsMerged = new HashSet<string>();
            string lookupMappingCode = "";

            // Only ORDER_PURCHASE maps to a route code; this code is for record lists, while the
            // single-record method uses a line-level code.
            if (recordType == "ORDER_PURCHASE") {
                lookupMappingCode = "exportsupplieraccountrecordorderpurchase";
            }

            while (routeData) {

                // Each visited adaptor needs its own entry under this list-level code to join the
                // chain.
                if (currentRoutingAdaptor.dataMappingRoutes.TryGetValue(lookupMappingCode, out dataMappingRoute)) {

                    if (dataMappingRoute.routingMethod == ROUTING_METHOD_NO_ROUTING || dataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE) {
                        //process the mappings
                        Adaptor.setDataExportMessage(currentRoutingAdaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Supplier Account Enquiry", 8, "Routing Adaptor: " + currentRoutingAdaptor.adaptorName);

                        // Every processing adaptor receives the same date range, page, search,
                        // ordering and key arguments, so the merged list is the concatenation of
                        // each adaptor's own page.
                        ESDocumentSupplierAccountEnquiry result = currentRoutingAdaptor.getSupplierAccountRecords(keySupplierAccountID, recordType, beginDate, endDate, pageNumber, numberOfRecords, outstandingRecords, searchString, keyRecordIDs, searchType, orderByField, orderByDirection);

                        if (result != null && result.resultStatus == 1) {

                            if (setFirstResult) {
                                // The first successful page becomes the document returned to the
                                // caller.
                                document = result;
                                setFirstResult = false;
                            }

                            // Records are gathered only for ORDER_PURCHASE, matching the single
                            // mapping code handled above.
                            if (recordType == "ORDER_PURCHASE") {
                                //collect the records
                                dataRecordsMerged.AddRange(result.orderPurchaseRecords);
                            }

                            //collect the configs
                            string dataFields;
                            // Unions the field names reported with each page.
                            if (result.configs.TryGetValue("dataFields", out dataFields)) {

                                string[] split = dataFields.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int i = 0; i < split.Length; i++) {
                                    //make sure there are no dulplicates in the merging
                                    if (!dataFieldsMerged.Contains(split[i])) {
                                        dataFieldsMerged.Add(split[i]);
                                    }
                                }

                            }

                        } else {

                            // A null or failed page ends the walk and replaces any pages merged so
                            // far.
                            document = result;
                            routeData = false;

                        }

                    }

                    if ((routeData) && (dataMappingRoute.routingMethod == ROUTING_METHOD_ROUTE || dataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)) {
                        //route to next adaptor

                        Adaptor processingRouteAdaptor = ConnectorHostConfig.tryGetAdaptor(dataMappingRoute.routingConnectorAdaptorID);

                        // An adaptor is queried at most once per call, so a loop in the routes
                        // cannot repeat a page.
                        if (processingRouteAdaptor != null && processingRouteAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID && !routingAdaptorIDs.Contains(processingRouteAdaptor.connectorAdaptorID)) {
                            currentRoutingAdaptor = processingRouteAdaptor;
                            routingAdaptorIDs.Add(processingRouteAdaptor.connectorAdaptorID);
                        } else {
                            routeData = false;
                        }

                    } else {

                        routeData = false;

                    }

                }

                // Counts the pass and stops the walk past the cycle cap.
                routingCount++;
                if (routingCount > MAX_ADAPTOR_ROUTING_CYCLES) {
                    routeData = false;
                }

            }

            //if we have any merged records we update the document
            if (document != null && document.resultStatus == 1 && routingCount > 1) {

                //updated the data records
                document.orderPurchaseRecords = dataRecordsMerged.ToArray();
                // For ORDER_PURCHASE, the total becomes the number of merged records; a single
                // pass leaves the first adaptor's own total.
                if (recordType == "ORDER_PURCHASE") {
                    document.totalDataRecords = dataRecordsMerged.Count;
                }

                //update the data fields
                document.configs["dataFields"] = string.Join(",", dataFieldsMerged.ToArray());

            }

            // Returns the merged enquiry page, the failing result, or the default.
            return document;

        }




    }






}
