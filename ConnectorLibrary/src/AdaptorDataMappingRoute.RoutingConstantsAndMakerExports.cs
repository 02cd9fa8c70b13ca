/*
 * Follows a chain of adaptors for one kind of exported data and gathers what they return into one
 * result. Each public method handles one data type. It reads the current adaptor's route entry for
 * a fixed key. If the routing method says to process, it fetches that adaptor's data. If the
 * method says to route, it moves on to the adaptor the route names. The chain stops on a failed
 * fetch, on a next adaptor that is missing, already visited or the starting one, on a no-routing
 * or unknown method, or at the cycle cap. The document exports then return the first successful
 * document, carrying all gathered records when two or more passes ran; the status method returns
 * the first successful status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using EcommerceStandardsDocuments;

namespace ConnectorLibrary
{
    public partial class AdaptorDataMappingRoute
    {
        /// <summary>
        /// Routing method value for "fetch this adaptor's own data and end the chain here". The
        /// methods below compare routingMethod with these strings using ==, which in C# compares
        /// string contents, so a stored value must match exactly, including case and spaces.
        /// </summary>
        public static string ROUTING_METHOD_NO_ROUTING = "NO ROUTING";
        /// <summary>
        /// Routing method value for "fetch nothing from this adaptor and move straight on to the
        /// adaptor named by routingConnectorAdaptorID".
        /// </summary>
        public static string ROUTING_METHOD_ROUTE = "ROUTE";
        /// <summary>
        /// Routing method value for both steps: the adaptor's data is fetched and gathered, and
        /// then the chain moves on. A routingMethod that matches none of the three strings fetches
        /// nothing and ends the chain on that pass.
        /// </summary>
        public static string ROUTING_METHOD_PROCESS_AND_ROUTE = "PROCESS AND ROUTE";

        /// <summary>
        /// Upper bound on loop passes. The counter goes up after every pass, and the loop stops
        /// once it exceeds this value. So at most 51 passes run, and at most 51 adaptors are
        /// fetched from in one chain. The cap is also what ends the loop when the current adaptor
        /// has no route entry for the data type, because nothing else clears proceed on such a
        /// pass.
        /// </summary>
        public static int MAX_ADAPTOR_ROUTING_CYCLES = 50;

        /// <summary>
        /// Returns sell units gathered along the export route chain that starts at the given
        /// adaptor. The result is one of three documents: the first successful one (with merged
        /// records when more than one pass ran), the failing one that stopped the chain, or the
        /// not-completed error document built first when nothing was fetched.
        /// </summary>
        public static ESDocumentSellUnit getRoutedDataExportSellUnit(Adaptor adaptor)
        {
            //****************************************************************************************************************************
            ESDocumentSellUnit esDocumentSellUnit = new ESDocumentSellUnit(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                Adaptor.setDataExportMessage(
                    adaptor.connectorAdaptorID.ToString(), 
                    adaptor.adaptorName, 
                    "Sell Units", 
                    (int)ECOMMERCE_SYNC_STATUS_CODES.ECOMMERCE_SYNC_STATUS_NOT_COMPLETED), 
                new ESDRecordSellUnit[0], 
                new Dictionary<string, string>());
            // A second reference to the error document, needed because esDocumentSellUnit may be
            // replaced by a fetched document; a later null fetch falls back to this one.
            ESDocumentSellUnit notCompletedDocument = esDocumentSellUnit;
            //****************************************************************************************************************************
            AdaptorDataMappingRoute adaptorDataMappingRoute = null;
            // proceed drives the loop. first stays true until a fetch succeeds, so only the
            // earliest success becomes the returned object.
            bool proceed = true, first = true;
            // The adaptor whose route entry is read on the current pass. It starts as the given
            // adaptor and is replaced each time the chain routes onward.
            Adaptor currentAdaptor = adaptor;
            // Number of finished passes. It is checked against the cap inside the loop and, after
            // the loop, decides whether records from several passes need merging.
            int count = 0;
            // Records from every successful fetch, in chain order. For example, 3 from the first
            // adaptor followed by 2 from the next gives 5 records here.
            List<EcommerceStandardsDocuments.ESDRecordSellUnit> routeRecords = new List<EcommerceStandardsDocuments.ESDRecordSellUnit>();
            // IDs of adaptors already routed to. The starting adaptor is never added; a separate
            // comparison in the routing check excludes it.
            HashSet<int> hashAdaptors = new HashSet<int>();
            // Union of the comma-separated dataFields config values of every successful document,
            // held as a set so a field named by several adaptors appears once.
            HashSet<string> hashDataFields = new HashSet<string>();
            //****************************************************************************************************************************
            while (proceed)
            {
                // Route entry for sell unit export on the current adaptor. If the key is absent,
                // the pass only raises the counter and the same adaptor is read again until the
                // cap stops the loop. Whatever result was already set is then returned.
                if (currentAdaptor.dataMappingRoutes.TryGetValue("exportsellunit", out adaptorDataMappingRoute))
                {
                    // Fetch step. It runs for NO ROUTING and PROCESS AND ROUTE but not for ROUTE,
                    // which only forwards to the next adaptor.
                    if(adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_NO_ROUTING || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    { 
                        // Reports the export-process-task status under the current adaptor's ID,
                        // keeps the starting adaptor's name, and adds the current adaptor's name
                        // as extra text. The call's return value is not used here.
                        Adaptor.setDataExportMessage(
                            currentAdaptor.connectorAdaptorID.ToString(), 
                            adaptor.adaptorName, 
                            "Sell Units", 
                            (int)ECOMMERCE_SYNC_STATUS_CODES.ECOMMERCE_SYNC_STATUS_EXPORT_PROCESS_TASK, 
                            "Routing Adaptor: " + currentAdaptor.adaptorName);
                        //********************************************************************************************************
                        ESDocumentSellUnit esDocumentObjectRoute = currentAdaptor.getSellUnits();
                        //********************************************************************************************************
                        if (esDocumentObjectRoute != null && 
                            esDocumentObjectRoute.resultStatus == (int)WebResultType.Success)
                        {
                            // Only the first successful document is kept as the result object.
                            // Later successes add their records and field names but not their
                            // message, status or other configs.
                            if (first)
                            {
                                // The fetched object itself becomes the result, so the merge after
                                // the loop writes the combined records and dataFields into this
                                // adaptor's document.
                                esDocumentSellUnit = esDocumentObjectRoute;
                                first = false;
                            }
                            // A successful document needs a non-null dataRecords array and configs
                            // dictionary here, because List.AddRange throws on a null collection.
                            routeRecords.AddRange(esDocumentObjectRoute.dataRecords);
                            //********************************************************************************************
                            string dataFields;
                            // A document with no dataFields config adds no field names, but its
                            // records are still gathered.
                            if (esDocumentObjectRoute.configs.TryGetValue("dataFields", out dataFields))
                            {
                                // Empty entries are dropped but entries are not trimmed.
                                // "code,,name," gives code and name, while "code, name" gives code
                                // and " name" with its leading space, which counts as a different
                                // field.
                                string[] fields = dataFields.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int i = 0; i < fields.Length; i++)
                                {
                                    if (!hashDataFields.Contains(fields[i]))
                                    {
                                        // A field named again by a later adaptor, such as name
                                        // from two adaptors, is kept once.
                                        hashDataFields.Add(fields[i]);
                                    }
                                }
                            }
                            //********************************************************************************************
                        }
                        else
                        {
                            // An unsuccessful document, or an error document in place of a null,
                            // becomes the result and stops the chain. Records gathered from
                            // earlier adaptors are then not merged in.
                            esDocumentSellUnit = esDocumentObjectRoute ?? notCompletedDocument;
                            // Clearing proceed also blocks the routing step below, which needs
                            // proceed to still be true.
                            proceed = false;
                        }
                    }
                    //************************************************************************************************************
                    if (proceed && (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_ROUTE || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE))
                    {
                        // Looks up the adaptor named by the route entry. A null result ends the
                        // chain in the else branch below.
                        Adaptor route = ConnectorHostConfig.tryGetAdaptor(adaptorDataMappingRoute.routingConnectorAdaptorID);
                        // Three guards keep the chain finite apart from the cap: the next adaptor
                        // must exist, must not be the starting adaptor, and must not have been
                        // visited. For A to B and back to A, the second test stops the chain; for
                        // A to B to C and back to B, the third does.
                        if (route != null && route.connectorAdaptorID != adaptor.connectorAdaptorID && !hashAdaptors.Contains(route.connectorAdaptorID))
                        {
                            // The next pass reads this adaptor's own route entry under the same
                            // key.
                            currentAdaptor = route;
                            // Recorded once accepted, so any later route back to this adaptor ends
                            // the chain.
                            hashAdaptors.Add(route.connectorAdaptorID);
                        }
                        else
                        {
                            // Ends the chain without changing the result, so data already fetched
                            // is still merged below.
                            proceed = false;
                        }
                    }
                    else
                    {
                        // Reached for NO ROUTING, for any unrecognised routing method, and after a
                        // failed fetch has already cleared proceed.
                        proceed = false;
                    }
                }
                //********************************************************************************************************************
                count++;
                //********************************************************************************************************************
                if(count > MAX_ADAPTOR_ROUTING_CYCLES)
                {
                    // Pass 51 ends with count at 51, which exceeds 50 and stops the loop even if
                    // routing would go on.
                    proceed = false;;
                }
            }
            //****************************************************************************************************************************
            if(esDocumentSellUnit.resultStatus == (int)WebResultType.Success && count > 1)
            {
                // Merging runs only when the result succeeded and at least two passes ran. With
                // one pass (NO ROUTING on the start adaptor), the document is returned untouched.
                // Example: A is PROCESS AND ROUTE and gives 3 records with fields code,name; B is
                // NO ROUTING and gives 2 records with fields name,price. Count ends at 2, and A's
                // document gets all 5 records.
                esDocumentSellUnit.dataRecords = routeRecords.ToArray();
                // Reset to the merged count so it agrees with dataRecords: 5 in the example above.
                esDocumentSellUnit.totalDataRecords = routeRecords.Count;
                // Overwrites the first document's own dataFields with the union (code, name and
                // price in the example). HashSet enumeration order is not specified, so the joined
                // order need not follow first appearance.
                esDocumentSellUnit.configs["dataFields"] = string.Join(",", hashDataFields.ToArray());                
            }
            //****************************************************************************************************************************
            return esDocumentSellUnit;
        }

        /// <summary>
        /// Returns makers gathered along the export maker route chain, with the same steps as the
        /// sell unit export. The first successful document is the result, and after two or more
        /// passes it carries all gathered records and the union of data field names.
        /// </summary>
        public static ESDocumentMaker getRoutedDataExportMaker(Adaptor adaptor)
        {
            //****************************************************************************************************************
            ESDocumentMaker esDocumentMaker = new ESDocumentMaker(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                Adaptor.setDataExportMessage(
                    adaptor.connectorAdaptorID.ToString(), 
                    adaptor.adaptorName, 
                    "Makers", 
                    (int)ECOMMERCE_SYNC_STATUS_CODES.ECOMMERCE_SYNC_STATUS_NOT_COMPLETED), 
                new ESDRecordMaker[0], 
                new Dictionary<string, string>());
            // Held apart from esDocumentMaker so a null fetch can still return the not-completed
            // error document after that variable was replaced.
            ESDocumentMaker notCompletedDocument = esDocumentMaker;
            //****************************************************************************************************************
            AdaptorDataMappingRoute adaptorDataMappingRoute = null;
            // proceed keeps the loop running; first is cleared by the first successful maker
            // fetch.
            bool proceed = true, first = true;
            Adaptor currentAdaptor = adaptor;
            // Counts passes for the cap and for the merge condition after the loop.
            int count = 0;
            // Maker records from each successful adaptor, appended in the order the chain visits
            // them.
            List<EcommerceStandardsDocuments.ESDRecordMaker> routeRecords = new List<EcommerceStandardsDocuments.ESDRecordMaker>();
            // IDs of adaptors routed to so far; the starting adaptor is excluded separately.
            HashSet<int> hashAdaptors = new HashSet<int>();
            HashSet<string> hashDataFields = new HashSet<string>();
            //****************************************************************************************************************
            while (proceed)
            {
                // Route entry under the maker export key. Without it, the pass only counts toward
                // the cap.
                if (currentAdaptor.dataMappingRoutes.TryGetValue("exportmaker", out adaptorDataMappingRoute))
                {
                    // ROUTE skips this fetch; the other two known methods fetch makers from the
                    // current adaptor.
                    if(adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_NO_ROUTING || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    {
                        // Status report for the adaptor about to be fetched from; the call's
                        // result is discarded.
                        Adaptor.setDataExportMessage(
                            currentAdaptor.connectorAdaptorID.ToString(), 
                            adaptor.adaptorName, 
                            "Makers", 
                            (int)ECOMMERCE_SYNC_STATUS_CODES.ECOMMERCE_SYNC_STATUS_EXPORT_PROCESS_TASK, 
                            "Routing Adaptor: " + currentAdaptor.adaptorName);
                        //********************************************************************************************************
                        ESDocumentMaker esDocumentObjectRoute = currentAdaptor.getMakers();
                        //********************************************************************************************************
                        if (esDocumentObjectRoute != null && 
                            esDocumentObjectRoute.resultStatus == (int)WebResultType.Success)
                        {
                            // A chain that begins with ROUTE sets the result from the second
                            // adaptor's document, because the first adaptor fetched nothing.
                            if (first)
                            {
                                esDocumentMaker = esDocumentObjectRoute;
                                first = false;
                            }
                            // Records are added in every successful pass, including the first, so
                            // the merged array starts with the result document's own records.
                            routeRecords.AddRange(esDocumentObjectRoute.dataRecords);
                            //********************************************************************************************
                            string dataFields;
                            if (esDocumentObjectRoute.configs.TryGetValue("dataFields", out dataFields))
                            {
                                // Field lists such as "code,name" from one maker document and
                                // "name,url" from another combine into code, name and url.
                                string[] fields = dataFields.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int i = 0; i < fields.Length; i++)
                                {
                                    if (!hashDataFields.Contains(fields[i]))
                                    {
                                        hashDataFields.Add(fields[i]);
                                    }
                                }
                            }
                            //********************************************************************************************
                        }
                        else
                        {
                            // The failing document, or an error document in place of a null,
                            // becomes the result. The merge below then does not run.
                            esDocumentMaker = esDocumentObjectRoute ?? notCompletedDocument;
                            // With proceed false, the routing step is skipped and the else branch
                            // below is not reached either, so the loop ends after the counter
                            // step.
                            proceed = false;
                        }
                    }
                    //************************************************************************************************************
                    if (proceed && (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_ROUTE || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE))
                    {
                        // A null lookup, the starting adaptor or an adaptor already visited ends
                        // the chain in the else branch.
                        Adaptor route = ConnectorHostConfig.tryGetAdaptor(adaptorDataMappingRoute.routingConnectorAdaptorID);
                        if (route != null && route.connectorAdaptorID != adaptor.connectorAdaptorID && !hashAdaptors.Contains(route.connectorAdaptorID))
                        {
                            // The chain moves on; the next pass reads this adaptor's own maker
                            // route entry.
                            currentAdaptor = route;
                            hashAdaptors.Add(route.connectorAdaptorID);
                        }
                        else
                        {
                            // The result keeps whatever was fetched so far, and the merge below
                            // still applies.
                            proceed = false;
                        }
                    }
                    else
                    {
                        // NO ROUTING, an unknown method, or an earlier failed fetch all end here.
                        proceed = false;
                    }
                }
                //********************************************************************************************************************
                count++;
                //********************************************************************************************************************
                if(count > MAX_ADAPTOR_ROUTING_CYCLES)
                {
                    // The cap applies per call, because each call starts its own counter at zero.
                    proceed = false;;
                }
            }
            //****************************************************************************************************************************
            if(esDocumentMaker.resultStatus == (int)WebResultType.Success && count > 1)
            {
                // Gathered makers replace the first successful document's own array; this needs a
                // success and at least two passes.
                esDocumentMaker.dataRecords = routeRecords.ToArray();
                esDocumentMaker.totalDataRecords = routeRecords.Count;
                // Union of field names from all successful maker documents; the joined order is
                // not fixed.
                esDocumentMaker.configs["dataFields"] = string.Join(",", hashDataFields.ToArray());                
            }
            //****************************************************************************************************************
            return esDocumentMaker;
        }

        /// <summary>
        /// Returns maker models through the route chain for the exportmakermodel key, with the same
        /// stop rules, first-success result and merge as the other exports.
        /// </summary>
        public static ESDocumentMakerModel getRoutedDataExportMakerModel(Adaptor adaptor)
        {
            //****************************************************************************************************************
            ESDocumentMakerModel esDocumentMakerModel = new ESDocumentMakerModel(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                Adaptor.setDataExportMessage(
                    adaptor.connectorAdaptorID.ToString(), 
                    adaptor.adaptorName, 
                    "Maker Models", 
                    (int)ECOMMERCE_SYNC_STATUS_CODES.ECOMMERCE_SYNC_STATUS_NOT_COMPLETED), 
                new ESDRecordMakerModel[0], 
                new Dictionary<string, string>());
            // Fallback for a null fetch, kept because the result variable is replaced on success.
            ESDocumentMakerModel notCompletedDocument = esDocumentMakerModel;
            //****************************************************************************************************************
            AdaptorDataMappingRoute adaptorDataMappingRoute = null;
            // first ensures that later successful maker model documents never replace the returned
            // object.
            bool proceed = true, first = true;
            Adaptor currentAdaptor = adaptor;
            // One pass per loop turn; at most 51 passes before the cap stops the chain.
            int count = 0;
            // Maker model records across the chain, in visiting order.
            List<EcommerceStandardsDocuments.ESDRecordMakerModel> routeRecords = new List<EcommerceStandardsDocuments.ESDRecordMakerModel>();
            // Adaptors routed to in this call, so a route back to one of them ends the chain.
            HashSet<int> hashAdaptors = new HashSet<int>();
            HashSet<string> hashDataFields = new HashSet<string>();
            //****************************************************************************************************************
            while (proceed)
            {
                // Each data type has its own route entry, so an adaptor may route maker models
                // differently from makers.
                if (currentAdaptor.dataMappingRoutes.TryGetValue("exportmakermodel", out adaptorDataMappingRoute))
                {
                    // Maker models are fetched only under NO ROUTING or PROCESS AND ROUTE.
                    if(adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_NO_ROUTING || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    { 
                        // Reports progress for the adaptor being fetched from, under the starting
                        // adaptor's name.
                        Adaptor.setDataExportMessage(
                            currentAdaptor.connectorAdaptorID.ToString(), 
                            adaptor.adaptorName, 
                            "Maker Models", 
                            (int)ECOMMERCE_SYNC_STATUS_CODES.ECOMMERCE_SYNC_STATUS_EXPORT_PROCESS_TASK, 
                            "Routing Adaptor: " + currentAdaptor.adaptorName);
                        //********************************************************************************************************
                        ESDocumentMakerModel esDocumentObjectRoute = currentAdaptor.getMakerModels();
                        //********************************************************************************************************
                        if (esDocumentObjectRoute != null && 
                            esDocumentObjectRoute.resultStatus == (int)WebResultType.Success)
                        {
                            // The earliest successful document becomes the returned object, and
                            // the merge writes into it.
                            if (first)
                            {
                                esDocumentMakerModel = esDocumentObjectRoute;
                                first = false;
                            }
                            // An adaptor returning an empty array still counts as a success and
                            // adds nothing here.
                            routeRecords.AddRange(esDocumentObjectRoute.dataRecords);
                            //********************************************************************************************
                            string dataFields;
                            if (esDocumentObjectRoute.configs.TryGetValue("dataFields", out dataFields))
                            {
                                // Comma-separated names; empty entries from doubled or trailing
                                // commas are dropped.
                                string[] fields = dataFields.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int i = 0; i < fields.Length; i++)
                                {
                                    if (!hashDataFields.Contains(fields[i]))
                                    {
                                        hashDataFields.Add(fields[i]);
                                    }
                                }
                            }
                            //********************************************************************************************
                        }
                        else
                        {
                            // A failed document ends the chain and becomes the return value; a
                            // null is returned as an error document.
                            esDocumentMakerModel = esDocumentObjectRoute ?? notCompletedDocument;
                            // The routing step below needs proceed, so it does not run after this.
                            proceed = false;
                        }
                    }
                    //************************************************************************************************************
                    if (proceed && (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_ROUTE || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE))
                    {
                        // Next adaptor named by this maker model route.
                        Adaptor route = ConnectorHostConfig.tryGetAdaptor(adaptorDataMappingRoute.routingConnectorAdaptorID);
                        // Rejects a missing adaptor, a loop back to the start, or a revisit.
                        if (route != null && route.connectorAdaptorID != adaptor.connectorAdaptorID && !hashAdaptors.Contains(route.connectorAdaptorID))
                        {
                            // Later passes read the maker model route of this adaptor.
                            currentAdaptor = route;
                            hashAdaptors.Add(route.connectorAdaptorID);
                        }
                        else
                        {
                            // Stops the chain; maker models already fetched are still merged.
                            proceed = false;
                        }
                    }
                    else
                    {
                        // A route that only processes, or whose method is not recognised, ends the
                        // chain here.
                        proceed = false;
                    }
                }
                //********************************************************************************************************************
                count++;
                //********************************************************************************************************************
                if(count > MAX_ADAPTOR_ROUTING_CYCLES)
                {
                    // Reached on pass 51 when nothing else has stopped the chain.
                    proceed = false;;
                }
            }
            //****************************************************************************************************************************
            if(esDocumentMakerModel.resultStatus == (int)WebResultType.Success && count > 1)
            {
                // Example: a chain that fetched 4, then 0, then 6 maker models ends with count 3
                // and a merged array of 10.
                esDocumentMakerModel.dataRecords = routeRecords.ToArray();
                // Matches the merged array length: 10 in the example above.
                esDocumentMakerModel.totalDataRecords = routeRecords.Count;
                // Replaces the first document's dataFields with the union from all successful
                // passes.
                esDocumentMakerModel.configs["dataFields"] = string.Join(",", hashDataFields.ToArray());                
            }
            //****************************************************************************************************************
            return esDocumentMakerModel;
        }

        /// <summary>
        /// Returns maker model mappings through the exportmakermodelmapping route chain, merging
        /// records and field names from every successful adaptor into the first successful
        /// document.
        /// </summary>
        public static ESDocumentMakerModelMapping getRoutedDataExportMakerModelMapping(Adaptor adaptor)
        {
            //****************************************************************************************************************
            ESDocumentMakerModelMapping esDocumentMakerModelMapping = new ESDocumentMakerModelMapping(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                Adaptor.setDataExportMessage(
                    adaptor.connectorAdaptorID.ToString(), 
                    adaptor.adaptorName, 
                    "Maker Model Mappings", 
                    (int)ECOMMERCE_SYNC_STATUS_CODES.ECOMMERCE_SYNC_STATUS_NOT_COMPLETED), 
                new ESDRecordMakerModelMapping[0], 
                new Dictionary<string, string>());
            // Kept so a null fetch can still be answered with the not-completed error document.
            ESDocumentMakerModelMapping notCompletedDocument = esDocumentMakerModelMapping;
            //****************************************************************************************************************
            AdaptorDataMappingRoute adaptorDataMappingRoute = null;
            // first marks whether a mapping document has been taken as the result yet.
            bool proceed = true, first = true;
            Adaptor currentAdaptor = adaptor;
            int count = 0;
            // Mapping records gathered across all successful passes.
            List<EcommerceStandardsDocuments.ESDRecordMakerModelMapping> routeRecords = new List<EcommerceStandardsDocuments.ESDRecordMakerModelMapping>();
            // Visited adaptor IDs for this chain only; the starting adaptor is excluded
            // separately.
            HashSet<int> hashAdaptors = new HashSet<int>();
            HashSet<string> hashDataFields = new HashSet<string>();
            //****************************************************************************************************************
            while (proceed)
            {
                // Route entry for maker model mappings on the current adaptor; without it, only
                // the cap ends the loop.
                if (currentAdaptor.dataMappingRoutes.TryGetValue("exportmakermodelmapping", out adaptorDataMappingRoute))
                {
                    // Fetching happens for NO ROUTING and PROCESS AND ROUTE.
                    if(adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_NO_ROUTING || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    {
                        // Progress report naming the current adaptor; its return value is not
                        // used.
                        Adaptor.setDataExportMessage(
                            currentAdaptor.connectorAdaptorID.ToString(), 
                            adaptor.adaptorName, 
                            "Maker Model Mappings", 
                            (int)ECOMMERCE_SYNC_STATUS_CODES.ECOMMERCE_SYNC_STATUS_EXPORT_PROCESS_TASK, 
                            "Routing Adaptor: " + currentAdaptor.adaptorName);
                        //********************************************************************************************************
                        ESDocumentMakerModelMapping esDocumentObjectRoute = currentAdaptor.getMakerModelMappings();
                        //********************************************************************************************************
                        if (esDocumentObjectRoute != null && 
                            esDocumentObjectRoute.resultStatus == (int)WebResultType.Success)
                        {
                            // The first success becomes the result; later successes only add
                            // records and fields.
                            if (first)
                            {
                                esDocumentMakerModelMapping = esDocumentObjectRoute;
                                first = false;
                            }
                            // Mapping records are appended in chain order after those of earlier
                            // adaptors.
                            routeRecords.AddRange(esDocumentObjectRoute.dataRecords);
                            //********************************************************************************************
                            string dataFields;
                            if (esDocumentObjectRoute.configs.TryGetValue("dataFields", out dataFields))
                            {
                                // A dataFields value of ",," yields no names, since all entries
                                // are empty.
                                string[] fields = dataFields.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int i = 0; i < fields.Length; i++)
                                {
                                    if (!hashDataFields.Contains(fields[i]))
                                    {
                                        hashDataFields.Add(fields[i]);
                                    }
                                }
                            }
                            //********************************************************************************************
                        }
                        else
                        {
                            // A failed fetch ends the chain and is returned in place of any
                            // earlier successes. A null fetch is replaced by the not-completed
                            // error document.
                            esDocumentMakerModelMapping = esDocumentObjectRoute ?? notCompletedDocument;
                            // The routing step below is skipped once proceed is false.
                            proceed = false;
                        }
                    }
                    //************************************************************************************************************
                    if (proceed && (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_ROUTE || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE))
                    {
                        // Next adaptor for mappings, looked up by the route's adaptor ID.
                        Adaptor route = ConnectorHostConfig.tryGetAdaptor(adaptorDataMappingRoute.routingConnectorAdaptorID);
                        // The chain continues only to an existing adaptor that is neither the
                        // start nor one already visited.
                        if (route != null && route.connectorAdaptorID != adaptor.connectorAdaptorID && !hashAdaptors.Contains(route.connectorAdaptorID))
                        {
                            currentAdaptor = route;
                            // Marks the adaptor so it cannot be entered twice in this chain.
                            hashAdaptors.Add(route.connectorAdaptorID);
                        }
                        else
                        {
                            // Routing stops; mappings already gathered stay in the result.
                            proceed = false;
                        }
                    }
                    else
                    {
                        // NO ROUTING, an unknown method, or a failed fetch ends the chain here.
                        proceed = false;
                    }
                }
                //********************************************************************************************************************
                count++;
                //********************************************************************************************************************
                if(count > MAX_ADAPTOR_ROUTING_CYCLES)
                {
                    // Cap on passes; the loop exits after this pass.
                    proceed = false;;
                }
            }
            //****************************************************************************************************************************
            if(esDocumentMakerModelMapping.resultStatus == (int)WebResultType.Success && count > 1)
            {
                // After two or more passes with a successful result, the merged mappings replace
                // the first document's own array.
                esDocumentMakerModelMapping.dataRecords = routeRecords.ToArray();
                // Total kept equal to the merged array length.
                esDocumentMakerModelMapping.totalDataRecords = routeRecords.Count;
                // Joined union of mapping field names; the order comes from set enumeration.
                esDocumentMakerModelMapping.configs["dataFields"] = string.Join(",", hashDataFields.ToArray());                
            }
            //****************************************************************************************************************
            return esDocumentMakerModelMapping;
        }

        /// <summary>
        /// Returns general ledger accounts through the exportgeneralledgeraccount route chain. The
        /// result is the first successful document, and after two or more passes it carries all
        /// gathered accounts.
        /// </summary>
        public static ESDocumentGeneralLedgerAccount getRoutedDataExportGeneralLedgerAccount(Adaptor adaptor)
        {
            //**********************************************************************************************************************
            ESDocumentGeneralLedgerAccount esDocumentGeneralLedgerAccount = new ESDocumentGeneralLedgerAccount(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                Adaptor.setDataExportMessage(
                        adaptor.connectorAdaptorID.ToString(), 
                        adaptor.adaptorName, 
                        "General Ledger Accounts", 
                        (int)ECOMMERCE_SYNC_STATUS_CODES.ECOMMERCE_SYNC_STATUS_NOT_COMPLETED), 
                new ESDRecordGeneralLedgerAccount[0], 
                new Dictionary<string, string>());
            // Error document kept for the case where an adaptor returns null.
            ESDocumentGeneralLedgerAccount notCompletedDocument = esDocumentGeneralLedgerAccount;
            //**********************************************************************************************************************
            AdaptorDataMappingRoute adaptorDataMappingRoute = null;
            // first is cleared by the first successful account fetch, which fixes the returned
            // object.
            bool proceed = true, first = true;
            Adaptor currentAdaptor = adaptor;
            int count = 0;
            // Account records from every successful adaptor, in visiting order.
            List<EcommerceStandardsDocuments.ESDRecordGeneralLedgerAccount> routeRecords = new List<EcommerceStandardsDocuments.ESDRecordGeneralLedgerAccount>();
            // Adaptors already routed to in this chain.
            HashSet<int> hashAdaptors = new HashSet<int>();
            HashSet<string> hashDataFields = new HashSet<string>();
            //**********************************************************************************************************************
            while (proceed)
            {
                // Ledger account route entry for the current adaptor.
                if (currentAdaptor.dataMappingRoutes.TryGetValue("exportgeneralledgeraccount", out adaptorDataMappingRoute))
                {
                    // ROUTE alone fetches nothing from this adaptor.
                    if(adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_NO_ROUTING || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    {
                        // Progress report for the ledger account fetch from the current adaptor.
                        Adaptor.setDataExportMessage(
                            currentAdaptor.connectorAdaptorID.ToString(), 
                            adaptor.adaptorName, 
                            "General Ledger Accounts", 
                            (int)ECOMMERCE_SYNC_STATUS_CODES.ECOMMERCE_SYNC_STATUS_EXPORT_PROCESS_TASK, 
                            "Routing Adaptor: " + currentAdaptor.adaptorName);
                        //********************************************************************************************************
                        ESDocumentGeneralLedgerAccount esDocumentObjectRoute = currentAdaptor.getGeneralLedgerAccounts();
                        //********************************************************************************************************
                        if (esDocumentObjectRoute != null && 
                            esDocumentObjectRoute.resultStatus == (int)WebResultType.Success)
                        {
                            // Later adaptors never replace the result object, only add to the
                            // merged data.
                            if (first)
                            {
                                esDocumentGeneralLedgerAccount = esDocumentObjectRoute;
                                first = false;
                            }
                            // Needs a non-null dataRecords array on every successful document.
                            routeRecords.AddRange(esDocumentObjectRoute.dataRecords);
                            //********************************************************************************************
                            string dataFields;
                            if (esDocumentObjectRoute.configs.TryGetValue("dataFields", out dataFields))
                            {
                                // Split on commas; names are taken as written, without trimming.
                                string[] fields = dataFields.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int i = 0; i < fields.Length; i++)
                                {
                                    if (!hashDataFields.Contains(fields[i]))
                                    {
                                        hashDataFields.Add(fields[i]);
                                    }
                                }
                            }
                            //********************************************************************************************
                        }
                        else
                        {
                            // The failed document, or an error document in place of a null, is
                            // returned without merged records.
                            esDocumentGeneralLedgerAccount = esDocumentObjectRoute ?? notCompletedDocument;
                            // Ends the loop after this pass's counter step, because routing needs
                            // proceed.
                            proceed = false;
                        }
                    }
                    //************************************************************************************************************
                    if (proceed && (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_ROUTE || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE))
                    {
                        // Adaptor that the ledger account route points to.
                        Adaptor route = ConnectorHostConfig.tryGetAdaptor(adaptorDataMappingRoute.routingConnectorAdaptorID);
                        // A missing adaptor, the starting adaptor or a repeat ends the chain.
                        if (route != null && route.connectorAdaptorID != adaptor.connectorAdaptorID && !hashAdaptors.Contains(route.connectorAdaptorID))
                        {
                            currentAdaptor = route;
                            // Remembered so a later route back to it stops the chain.
                            hashAdaptors.Add(route.connectorAdaptorID);
                        }
                        else
                        {
                            // Stops routing; accounts already gathered are kept.
                            proceed = false;
                        }
                    }
                    else
                    {
                        // Ends the chain for NO ROUTING, an unknown method, or a failed fetch.
                        proceed = false;
                    }
                }
                //********************************************************************************************************************
                count++;
                //********************************************************************************************************************
                if(count > MAX_ADAPTOR_ROUTING_CYCLES)
                {
                    // Reached after pass 51 at most.
                    proceed = false;;
                }
            }
            //****************************************************************************************************************************
            if(esDocumentGeneralLedgerAccount.resultStatus == (int)WebResultType.Success && count > 1)
            {
                // Merged accounts replace the first document's array only after two or more passes
                // and a successful result.
                esDocumentGeneralLedgerAccount.dataRecords = routeRecords.ToArray();
                // Kept consistent with the merged array.
                esDocumentGeneralLedgerAccount.totalDataRecords = routeRecords.Count;
                // Union of account field names from all successful documents.
                esDocumentGeneralLedgerAccount.configs["dataFields"] = string.Join(",", hashDataFields.ToArray());                
            }
            //****************************************************************************************************************
            return esDocumentGeneralLedgerAccount;
        }

        /// <summary>
        /// Returns currency exchange rates through the exportcurrencyexchangerate route chain,
        /// under the same routing, stop and merge rules as the other exports.
        /// </summary>
        public static ESDocumentCurrencyExchangeRate getRoutedDataExportCurrencyExchangeRate(Adaptor adaptor)
        {
            //**********************************************************************************************************************
            ESDocumentCurrencyExchangeRate esDocumentCurrencyExchangeRate = new ESDocumentCurrencyExchangeRate(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                Adaptor.setDataExportMessage(
                        adaptor.connectorAdaptorID.ToString(), 
                        adaptor.adaptorName, 
                        "Currency Exchange Rates", 
                        (int)ECOMMERCE_SYNC_STATUS_CODES.ECOMMERCE_SYNC_STATUS_NOT_COMPLETED), 
                new ESDRecordCurrencyExchangeRate[0], 
                new Dictionary<string, string>());
            // Fallback returned when an adaptor's fetch gives null.
            ESDocumentCurrencyExchangeRate notCompletedDocument = esDocumentCurrencyExchangeRate;
            //**********************************************************************************************************************
            AdaptorDataMappingRoute adaptorDataMappingRoute = null;
            // first ensures only the earliest successful rate document is returned.
            bool proceed = true, first = true;
            Adaptor currentAdaptor = adaptor;
            int count = 0;
            // Rate records from each successful adaptor.
            List<EcommerceStandardsDocuments.ESDRecordCurrencyExchangeRate> routeRecords = new List<EcommerceStandardsDocuments.ESDRecordCurrencyExchangeRate>();
            // Adaptors entered so far; prevents the chain from revisiting one.
            HashSet<int> hashAdaptors = new HashSet<int>();
            HashSet<string> hashDataFields = new HashSet<string>();
            //**********************************************************************************************************************
            while (proceed)
            {
                // Exchange rate route entry of the current adaptor.
                if (currentAdaptor.dataMappingRoutes.TryGetValue("exportcurrencyexchangerate", out adaptorDataMappingRoute))
                {
                    // Rates are fetched only for NO ROUTING or PROCESS AND ROUTE.
                    if(adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_NO_ROUTING || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    {
                        
                        // Progress report for the rate fetch; the returned value is dropped.
                        Adaptor.setDataExportMessage(
                            currentAdaptor.connectorAdaptorID.ToString(), 
                            adaptor.adaptorName, 
                            "Currency Exchange Rates", 
                            (int)ECOMMERCE_SYNC_STATUS_CODES.ECOMMERCE_SYNC_STATUS_EXPORT_PROCESS_TASK, 
                            "Routing Adaptor: " + currentAdaptor.adaptorName);
                        //********************************************************************************************************
                        ESDocumentCurrencyExchangeRate esDocumentObjectRoute = currentAdaptor.getCurrencyExchangeRates();
                        //********************************************************************************************************
                        if (esDocumentObjectRoute != null && 
                            esDocumentObjectRoute.resultStatus == (int)WebResultType.Success)
                        {
                            // The first successful rate document is the object that the merge
                            // writes into.
                            if (first)
                            {
                                esDocumentCurrencyExchangeRate = esDocumentObjectRoute;
                                first = false;
                            }
                            // Added in chain order, so the merged array lists the earlier
                            // adaptors' rates first.
                            routeRecords.AddRange(esDocumentObjectRoute.dataRecords);
                            //********************************************************************************************
                            string dataFields;
                            if (esDocumentObjectRoute.configs.TryGetValue("dataFields", out dataFields))
                            {
                                // E.g. "code,rate" and "rate,date" from two adaptors give code,
                                // rate and date.
                                string[] fields = dataFields.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int i = 0; i < fields.Length; i++)
                                {
                                    if (!hashDataFields.Contains(fields[i]))
                                    {
                                        hashDataFields.Add(fields[i]);
                                    }
                                }
                            }
                            //********************************************************************************************
                        }
                        else
                        {
                            // The failed document, or an error document in place of a null, is
                            // returned without merged records.
                            esDocumentCurrencyExchangeRate = esDocumentObjectRoute ?? notCompletedDocument;
                            // Once proceed is false, the routing step is skipped and the loop
                            // ends.
                            proceed = false;
                        }
                    }
                    //************************************************************************************************************
                    if (proceed && (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_ROUTE || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE))
                    {
                        // Next adaptor for exchange rates.
                        Adaptor route = ConnectorHostConfig.tryGetAdaptor(adaptorDataMappingRoute.routingConnectorAdaptorID);
                        // Only an existing, unvisited adaptor other than the start continues the
                        // chain.
                        if (route != null && route.connectorAdaptorID != adaptor.connectorAdaptorID && !hashAdaptors.Contains(route.connectorAdaptorID))
                        {
                            currentAdaptor = route;
                            // Added so any later route back here ends the chain.
                            hashAdaptors.Add(route.connectorAdaptorID);
                        }
                        else
                        {
                            // Routing ends; rates fetched so far are still merged.
                            proceed = false;
                        }
                    }
                    else
                    {
                        // The chain ends for NO ROUTING, an unknown method, or after a failed
                        // fetch.
                        proceed = false;
                    }
                }
                //********************************************************************************************************************
                count++;
                //********************************************************************************************************************
                if(count > MAX_ADAPTOR_ROUTING_CYCLES)
                {
                    // Stops after the 51st pass.
                    proceed = false;;
                }
            }
            //****************************************************************************************************************************
            if(esDocumentCurrencyExchangeRate.resultStatus == (int)WebResultType.Success && count > 1)
            {
                // Merged rates replace the first document's records when two or more passes ran
                // and the result succeeded.
                esDocumentCurrencyExchangeRate.dataRecords = routeRecords.ToArray();
                // Total matches the merged array.
                esDocumentCurrencyExchangeRate.totalDataRecords = routeRecords.Count;
                // Union of rate field names, joined with commas.
                esDocumentCurrencyExchangeRate.configs["dataFields"] = string.Join(",", hashDataFields.ToArray());                
            }
            //****************************************************************************************************************
            return esDocumentCurrencyExchangeRate;
        }

        /// <summary>
        /// Returns sales orders through the exportordersales route chain. Each fetch along the
        /// chain receives the same ecommerceSystemID; the result and merge rules match the other
        /// exports.
        /// </summary>
        public static ESDocumentOrderSale getRoutedDataExportOrderSale(Adaptor adaptor, int ecommerceSystemID)
        {
            //**********************************************************************************************************************
            ESDocumentOrderSale esDocumentOrderSale = new ESDocumentOrderSale(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                Adaptor.setDataExportMessage(
                        adaptor.connectorAdaptorID.ToString(), 
                        adaptor.adaptorName, 
                        "Sales Orders", 
                        (int)ECOMMERCE_SYNC_STATUS_CODES.ECOMMERCE_SYNC_STATUS_NOT_COMPLETED), 
                new ESDRecordOrderSale[0], 
                new Dictionary<string, string>());
            // Kept so a null fetch can return the not-completed error document.
            ESDocumentOrderSale notCompletedDocument = esDocumentOrderSale;
            //**********************************************************************************************************************
            AdaptorDataMappingRoute adaptorDataMappingRoute = null;
            // first marks whether a sales order document has been taken as the result.
            bool proceed = true, first = true;
            Adaptor currentAdaptor = adaptor;
            int count = 0;
            // Sales order records from every successful adaptor, in visiting order.
            List<EcommerceStandardsDocuments.ESDRecordOrderSale> routeRecords = new List<EcommerceStandardsDocuments.ESDRecordOrderSale>();
            // Visited adaptor IDs for this call.
            HashSet<int> hashAdaptors = new HashSet<int>();
            HashSet<string> hashDataFields = new HashSet<string>();
            //**********************************************************************************************************************
            while (proceed)
            {
                // Route entry under the exportordersales key on the current adaptor.
                if (currentAdaptor.dataMappingRoutes.TryGetValue("exportordersales", out adaptorDataMappingRoute))
                {
                    // ROUTE forwards without fetching; the other two known methods fetch orders.
                    if(adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_NO_ROUTING || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    {
                        // Progress report for the order fetch from the current adaptor.
                        Adaptor.setDataExportMessage(
                            currentAdaptor.connectorAdaptorID.ToString(), 
                            adaptor.adaptorName, 
                            "Sales Orders", 
                            (int)ECOMMERCE_SYNC_STATUS_CODES.ECOMMERCE_SYNC_STATUS_EXPORT_PROCESS_TASK, 
                            "Routing Adaptor: " + currentAdaptor.adaptorName);
                        //********************************************************************************************************
                        ESDocumentOrderSale esDocumentObjectRoute = currentAdaptor.getOrderSales(ecommerceSystemID);
                        //********************************************************************************************************
                        if (esDocumentObjectRoute != null && 
                            esDocumentObjectRoute.resultStatus == (int)WebResultType.Success)
                        {
                            // The earliest successful order document is returned and receives the
                            // merged data.
                            if (first)
                            {
                                esDocumentOrderSale = esDocumentObjectRoute;
                                first = false;
                            }
                            // Orders from this adaptor follow those of earlier adaptors.
                            routeRecords.AddRange(esDocumentObjectRoute.dataRecords);
                            //********************************************************************************************
                            string dataFields;
                            if (esDocumentObjectRoute.configs.TryGetValue("dataFields", out dataFields))
                            {
                                // Order field names; empty entries are dropped and spaces are
                                // kept.
                                string[] fields = dataFields.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int i = 0; i < fields.Length; i++)
                                {
                                    if (!hashDataFields.Contains(fields[i]))
                                    {
                                        hashDataFields.Add(fields[i]);
                                    }
                                }
                            }
                            //********************************************************************************************
                        }
                        else
                        {
                            // A failed order fetch is returned as the result and ends the chain. A
                            // null fetch is replaced by the not-completed error document.
                            esDocumentOrderSale = esDocumentObjectRoute ?? notCompletedDocument;
                            // Skips the routing step below.
                            proceed = false;
                        }
                    }
                    //************************************************************************************************************
                    if (proceed && (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_ROUTE || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE))
                    {
                        // Adaptor named by the order route.
                        Adaptor route = ConnectorHostConfig.tryGetAdaptor(adaptorDataMappingRoute.routingConnectorAdaptorID);
                        // Ends the chain on a missing adaptor, a route back to the start, or a
                        // revisit.
                        if (route != null && route.connectorAdaptorID != adaptor.connectorAdaptorID && !hashAdaptors.Contains(route.connectorAdaptorID))
                        {
                            currentAdaptor = route;
                            // Recorded so it cannot be entered again.
                            hashAdaptors.Add(route.connectorAdaptorID);
                        }
                        else
                        {
                            // Routing stops; orders already fetched are kept.
                            proceed = false;
                        }
                    }
                    else
                    {
                        // NO ROUTING, an unknown method, or a failed fetch ends the chain.
                        proceed = false;
                    }
                }
                //********************************************************************************************************************
                count++;
                //********************************************************************************************************************
                if(count > MAX_ADAPTOR_ROUTING_CYCLES)
                {
                    // Cap reached after 51 passes.
                    proceed = false;;
                }
            }
            //****************************************************************************************************************************
            if(esDocumentOrderSale.resultStatus == (int)WebResultType.Success && count > 1)
            {
                // After two or more passes with a successful result, the merged orders replace the
                // first document's array.
                esDocumentOrderSale.dataRecords = routeRecords.ToArray();
                // Kept equal to the merged order count.
                esDocumentOrderSale.totalDataRecords = routeRecords.Count;
                // Union of order field names, in set enumeration order.
                esDocumentOrderSale.configs["dataFields"] = string.Join(",", hashDataFields.ToArray());                
            }
            //****************************************************************************************************************
            return esDocumentOrderSale;
        }

        /// <summary>
        /// Follows the exportadaptorstatus route chain and returns the first successful status
        /// result, or the unsuccessful result that ended the chain. Unlike the document exports,
        /// nothing is merged: later successes only let the chain go on.
        /// </summary>
        public static WebResult getRoutedDataAdaptorStatus(Adaptor adaptor)
        {
            //**********************************************************************************************************************
            WebResult webResult = new WebResult(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                Adaptor.setDataExportMessage(
                        adaptor.connectorAdaptorID.ToString(), 
                        adaptor.adaptorName, 
                        "Adaptor Status", 
                        (int)ECOMMERCE_SYNC_STATUS_CODES.ECOMMERCE_SYNC_STATUS_NOT_COMPLETED));
            //**********************************************************************************************************************
            AdaptorDataMappingRoute adaptorDataMappingRoute = null;
            // first keeps the earliest successful result; count only feeds the cap here.
            bool proceed = true, first = true;
            Adaptor currentAdaptor = adaptor;
            int count = 0;
            List<EcommerceStandardsDocuments.ESDRecordTaxcode> routeRecords = new List<EcommerceStandardsDocuments.ESDRecordTaxcode>();
            HashSet<int> hashAdaptors = new HashSet<int>();
            HashSet<string> hashDataFields = new HashSet<string>();
            //**********************************************************************************************************************
            while (proceed)
            {
                // Status route entry of the current adaptor.
                if (currentAdaptor.dataMappingRoutes.TryGetValue("exportadaptorstatus", out adaptorDataMappingRoute))
                {
                    // Status is fetched only for NO ROUTING or PROCESS AND ROUTE.
                    if(adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_NO_ROUTING || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    {
                        // Progress report for the status check of the current adaptor.
                        Adaptor.setDataExportMessage(
                            currentAdaptor.connectorAdaptorID.ToString(), 
                            adaptor.adaptorName, 
                            "Adaptor Status", 
                            (int)ECOMMERCE_SYNC_STATUS_CODES.ECOMMERCE_SYNC_STATUS_EXPORT_PROCESS_TASK, 
                            "Routing Adaptor: " + currentAdaptor.adaptorName);
                        //********************************************************************************************************
                        WebResult webResultObjectRoute = currentAdaptor.getAdaptorStatus();
                        //********************************************************************************************************
                        if (webResultObjectRoute != null && 
                            webResultObjectRoute.resultStatus == (int)WebResultType.Success)
                        {
                            // Only the first successful status is returned; later ones are checked
                            // but not kept.
                            if (first)
                            {
                                webResult = webResultObjectRoute;
                                first = false;
                            }
                        }
                        else
                        {
                            // An unsuccessful result replaces any earlier success and is returned
                            // as it stands.
                            webResult = webResultObjectRoute;
                            proceed = false;
                        }
                    }
                    //************************************************************************************************************
                    if (proceed && (adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_ROUTE || adaptorDataMappingRoute.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE))
                    {
                        // Next adaptor to ask for status.
                        Adaptor route = ConnectorHostConfig.tryGetAdaptor(adaptorDataMappingRoute.routingConnectorAdaptorID);
                        // The same three guards as the exports: the adaptor must exist, must not
                        // be the start, and must not have been visited.
                        if (route != null && route.connectorAdaptorID != adaptor.connectorAdaptorID && !hashAdaptors.Contains(route.connectorAdaptorID))
                        {
                            currentAdaptor = route;
                            hashAdaptors.Add(route.connectorAdaptorID);
                        }
                        else
                        {
                            proceed = false;
                        }
                    }
                    else
                    {
                        proceed = false;
                    }
                }
                //********************************************************************************************************************
                count++;
                //********************************************************************************************************************
                if(count > MAX_ADAPTOR_ROUTING_CYCLES)
                {
                    // The status chain also stops after 51 passes.
                    proceed = false;;
                }
            }
            //****************************************************************************************************************************
            return webResult;
        }
    }
}
