/*
 * Gathers one kind of product-related export data by following an adaptor's data-mapping routes
 * from adaptor to adaptor and merging what each one returns. Each method follows the same pattern
 * for its record type, under its own route key. It starts from the given adaptor, processes that
 * adaptor when its route method asks for it, then moves to the adaptor the route points at, and
 * stops on a failure, a dead end, a repeated adaptor or the cycle cap. The first successful
 * document becomes the result. When more than one pass ran, that document's records and its
 * "dataFields" config are replaced by the merged records and fields of every successful adaptor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.Serialization.Json;
using System.Web;
using System.Linq.Expressions;
using Newtonsoft.Json;
using EcommerceStandardsDocuments;

namespace ConnectorLibrary
{
    public partial class AdaptorDataMappingRoute
    {
        /// <summary>getRoutedDataExportCategoryTreeImages</summary>
        public static ESDocumentImage getRoutedDataExportCategoryTreeImages(Adaptor adaptor)
        {
            // Default result: an unknown-error document with no records and empty configs, whose
            // message comes from setDataExportMessage. It is returned unchanged when no adaptor in
            // the chain produces a successful document.
            ESDocumentImage eSDocument = new ESDocumentImage(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Category Tree Image", 0x5, "", ""), new ESDRecordImage[0], new Dictionary<string, string>());

            AdaptorDataMappingRoute routeMap = null;
            bool loopAdaptors = true;
            // Stays true until the first successful document is taken as the result object, so
            // later adaptors only add records and fields to it.
            bool firstDoc = true;
            Adaptor loopAdaptor = adaptor;
            // Counts passes through the loop, one per adaptor visited. It is both the safety cap
            // at the bottom of the loop and the test at the end that decides whether merging is
            // needed.
            int loopCount = 0;

            List<ESDRecordImage> outDataRecords = new List<ESDRecordImage>();
            // Holds adaptors reached by routing. The starting adaptor is never added here; it is
            // guarded separately by comparing against adaptor.connectorAdaptorID.
            HashSet<int> usedAdaptorIDs = new HashSet<int>();
            // Union of the comma-separated field names reported by each successful adaptor; the
            // set keeps each name once.
            HashSet<string> dataFields = new HashSet<string>();

            // Each pass works on loopAdaptor, which is reassigned only when a route leads to a new
            // adaptor.
            while (loopAdaptors)
            {
                // Routes are looked up per adaptor, so each adaptor in the chain uses its own
                // "exportcategorytreeimage" route to decide whether to process and where to go
                // next.
                if (loopAdaptor.dataMappingRoutes.TryGetValue("exportcategorytreeimage", out routeMap))
                {
                    // Only NO_ROUTING and PROCESS_AND_ROUTE fetch data here; a ROUTE-only adaptor
                    // is skipped over and contributes nothing.
                    if (routeMap.routingMethod == ROUTING_METHOD_NO_ROUTING || routeMap.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    {
                        // The message pairs the visited adaptor's ID with the originating
                        // adaptor's name, so progress is reported under the adaptor the export was
                        // requested for.
                        Adaptor.setDataExportMessage(loopAdaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Category Tree Image", 0x8, "Routing Adaptor: " + loopAdaptor.adaptorName);
                        ESDocumentImage eSDocumentLoop = loopAdaptor.getCategoryTreeImages();

                        // A resultStatus of 1 is what counts as success here; anything else, or a
                        // null document, ends the chain at once.
                        if (eSDocumentLoop != null && eSDocumentLoop.resultStatus == 1)
                        {
                            // The first success supplies the returned object, including its
                            // message and configs. Later successes never replace it.
                            if (firstDoc)
                            {
                                eSDocument = eSDocumentLoop;
                                firstDoc = false;
                            }

                            // Records are gathered in visiting order. List.AddRange throws on a
                            // null collection, so a successful document must carry a non-null
                            // dataRecords array.
                            outDataRecords.AddRange(eSDocumentLoop.dataRecords);
                            string loopFields;
                            if (eSDocumentLoop.configs.TryGetValue("dataFields", out loopFields))
                            {
                                // RemoveEmptyEntries drops blanks, so "code,,name," yields "code"
                                // and "name". Names are not trimmed, so " name" and "name" stay
                                // distinct.
                                string[] unmappedDataFieldArray = loopFields.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int j = 0; j < unmappedDataFieldArray.Length; j++)
                                {
                                    // Keeps only the first occurrence of each field name across
                                    // adaptors.
                                    if (!dataFields.Contains(unmappedDataFieldArray[j]))
                                    {
                                        dataFields.Add(unmappedDataFieldArray[j]);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A failed or null document becomes the result as-is, and the records
                            // gathered so far are dropped, because the merge step at the end
                            // requires a successful document.
                            eSDocument = eSDocumentLoop;
                            loopAdaptors = false;
                        }
                    }

                    // Checking loopAdaptors first keeps a failure from routing onward. Only ROUTE
                    // and PROCESS_AND_ROUTE move to another adaptor.
                    if (loopAdaptors && (routeMap.routingMethod == ROUTING_METHOD_ROUTE || routeMap.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE))
                    {
                        Adaptor routeAdaptor = ConnectorHostConfig.tryGetAdaptor(routeMap.routingConnectorAdaptorID);
                        // Moving on needs an existing adaptor that is neither the starting one nor
                        // already visited. For example, if A routes to B and B routes back to A,
                        // the pass on B stops at this check, so A is not processed twice.
                        if (routeAdaptor != null && routeAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID && !usedAdaptorIDs.Contains(routeAdaptor.connectorAdaptorID))
                        {
                            loopAdaptor = routeAdaptor;
                            usedAdaptorIDs.Add(routeAdaptor.connectorAdaptorID);
                        }
                        else
                        {
                            loopAdaptors = false;
                        }
                    }
                    else
                    {
                        // NO_ROUTING, or any other method value, ends the chain after this
                        // adaptor.
                        loopAdaptors = false;
                    }
                }

                loopCount++;
                // Hard cap on passes, so the loop ends after MAX_ADAPTOR_ROUTING_CYCLES plus one
                // passes however routes are configured.
                if (loopCount > MAX_ADAPTOR_ROUTING_CYCLES)
                {
                    loopAdaptors = false;
                }
            }

            // A single pass leaves the first document untouched. Example: A (PROCESS_AND_ROUTE)
            // returns 3 records with "code,name", then B (NO_ROUTING) returns 2 with "code,price".
            // loopCount reaches 2, so the result gets 5 records, totalDataRecords 5, and the
            // fields code, name and price.
            if (eSDocument != null && eSDocument.resultStatus == 1 && loopCount > 1)
            {
                eSDocument.dataRecords = outDataRecords.ToArray();
                eSDocument.totalDataRecords = outDataRecords.Count;
                // Overwrites whatever the first document reported. The order of the joined names
                // follows HashSet enumeration, which the set does not promise to match first-seen
                // order.
                eSDocument.configs["dataFields"] = String.Join(",", dataFields.ToArray());
            }

            return eSDocument;
        }

        /// <summary>getRoutedDataExportFlags</summary>
        public static ESDocumentFlag getRoutedDataExportFlags(Adaptor adaptor)
        {
            // Unknown-error default for the flag export, returned when no adaptor in the chain
            // succeeds. It is built with an empty flag-mapping array.
            ESDocumentFlag eSDocument = new ESDocumentFlag(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Flag", 0x5, "", ""), new ESDRecordFlagMapping[0], new Dictionary<string, string>());

            AdaptorDataMappingRoute routeMap = null;
            bool loopAdaptors = true;
            // Marks whether a successful flag document has been taken as the result yet.
            bool firstDoc = true;
            Adaptor loopAdaptor = adaptor;
            int loopCount = 0;

            List<ESDRecordFlagMapping> outDataRecords = new List<ESDRecordFlagMapping>();
            // Routed-to adaptors visited so far; together with the check against the starting
            // adaptor, it keeps any adaptor from being processed twice.
            HashSet<int> usedAdaptorIDs = new HashSet<int>();
            HashSet<string> dataFields = new HashSet<string>();

            while (loopAdaptors)
            {
                // Uses each adaptor's "productflag" route. The chain logic matches the category
                // tree image export; only the route key, label and fetch call differ.
                if (loopAdaptor.dataMappingRoutes.TryGetValue("productflag", out routeMap))
                {
                    if (routeMap.routingMethod == ROUTING_METHOD_NO_ROUTING || routeMap.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    {
                        Adaptor.setDataExportMessage(loopAdaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Flag", 0x8, "Routing Adaptor: " + loopAdaptor.adaptorName);
                        // Each processing adaptor supplies its own flag mappings through
                        // getProductFlagMappings.
                        ESDocumentFlag eSDocumentLoop = loopAdaptor.getProductFlagMappings();

                        // Null or non-1 status is treated as failure and ends the chain.
                        if (eSDocumentLoop != null && eSDocumentLoop.resultStatus == 1)
                        {
                            if (firstDoc)
                            {
                                eSDocument = eSDocumentLoop;
                                firstDoc = false;
                            }

                            // Flag mapping records from every successful adaptor are appended in
                            // chain order.
                            outDataRecords.AddRange(eSDocumentLoop.dataRecords);
                            string loopFields;
                            if (eSDocumentLoop.configs.TryGetValue("dataFields", out loopFields))
                            {
                                // Field lists are comma-separated; empty segments are skipped.
                                string[] unmappedDataFieldArray = loopFields.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int j = 0; j < unmappedDataFieldArray.Length; j++)
                                {
                                    if (!dataFields.Contains(unmappedDataFieldArray[j]))
                                    {
                                        dataFields.Add(unmappedDataFieldArray[j]);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // On failure, the failing document (possibly null) is returned, and no
                            // merge happens.
                            eSDocument = eSDocumentLoop;
                            loopAdaptors = false;
                        }
                    }

                    // Routing is attempted only while the chain is still running and the route
                    // method permits it.
                    if (loopAdaptors && (routeMap.routingMethod == ROUTING_METHOD_ROUTE || routeMap.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE))
                    {
                        Adaptor routeAdaptor = ConnectorHostConfig.tryGetAdaptor(routeMap.routingConnectorAdaptorID);
                        // The candidate must exist, differ from the originating adaptor, and not
                        // appear in usedAdaptorIDs.
                        if (routeAdaptor != null && routeAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID && !usedAdaptorIDs.Contains(routeAdaptor.connectorAdaptorID))
                        {
                            loopAdaptor = routeAdaptor;
                            usedAdaptorIDs.Add(routeAdaptor.connectorAdaptorID);
                        }
                        else
                        {
                            loopAdaptors = false;
                        }
                    }
                    else
                    {
                        loopAdaptors = false;
                    }
                }

                loopCount++;
                // Stops the chain once the pass count exceeds the configured maximum.
                if (loopCount > MAX_ADAPTOR_ROUTING_CYCLES)
                {
                    loopAdaptors = false;
                }
            }

            // Merging runs only when more than one pass ran and the result is a success.
            if (eSDocument != null && eSDocument.resultStatus == 1 && loopCount > 1)
            {
                eSDocument.dataRecords = outDataRecords.ToArray();
                eSDocument.totalDataRecords = outDataRecords.Count;
                // Replaces the "dataFields" config with the merged union.
                eSDocument.configs["dataFields"] = String.Join(",", dataFields.ToArray());
            }

            return eSDocument;
        }

        /// <summary>getRoutedDataExportKits</summary>
        public static ESDocumentKit getRoutedDataExportKits(Adaptor adaptor)
        {
            // Unknown-error kit document with no kit components, returned when no adaptor in the
            // chain succeeds.
            ESDocumentKit eSDocument = new ESDocumentKit(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Kit", 0x5, "", ""), new ESDRecordKitComponent[0], new Dictionary<string, string>());

            AdaptorDataMappingRoute routeMap = null;
            bool loopAdaptors = true;
            bool firstDoc = true;
            Adaptor loopAdaptor = adaptor;
            int loopCount = 0;

            // Collects kit component records from all successful adaptors.
            List<ESDRecordKitComponent> outRecords = new List<ESDRecordKitComponent>();
            HashSet<int> usedAdaptorIDs = new HashSet<int>();
            HashSet<string> dataFields = new HashSet<string>();

            while (loopAdaptors)
            {
                // The "productkit" route drives both processing and routing for each adaptor in
                // turn.
                if (loopAdaptor.dataMappingRoutes.TryGetValue("productkit", out routeMap))
                {
                    if (routeMap.routingMethod == ROUTING_METHOD_NO_ROUTING || routeMap.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    {
                        Adaptor.setDataExportMessage(loopAdaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Kit", 0x8, "Routing Adaptor: " + loopAdaptor.adaptorName);
                        // getProductKits is called once per processing adaptor; its document is
                        // judged by resultStatus.
                        ESDocumentKit eSDocumentLoop = loopAdaptor.getProductKits();

                        if (eSDocumentLoop != null && eSDocumentLoop.resultStatus == 1)
                        {
                            if (firstDoc)
                            {
                                // The first successful kit document is kept as the result object
                                // and is later mutated in place by the merge.
                                eSDocument = eSDocumentLoop;
                                firstDoc = false;
                            }

                            // Components are appended whole; no deduplication is done on records,
                            // only on field names.
                            outRecords.AddRange(eSDocumentLoop.dataRecords);
                            string loopFields;
                            if (eSDocumentLoop.configs.TryGetValue("dataFields", out loopFields))
                            {
                                // Field names from each kit document are split on commas and added
                                // to the set.
                                string[] unmappedDataFieldArray = loopFields.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int j = 0; j < unmappedDataFieldArray.Length; j++)
                                {
                                    if (!dataFields.Contains(unmappedDataFieldArray[j]))
                                    {
                                        dataFields.Add(unmappedDataFieldArray[j]);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A kit failure ends the chain and hands back the failing document
                            // instead of partial results.
                            eSDocument = eSDocumentLoop;
                            loopAdaptors = false;
                        }
                    }

                    if (loopAdaptors && (routeMap.routingMethod == ROUTING_METHOD_ROUTE || routeMap.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE))
                    {
                        Adaptor routeAdaptor = ConnectorHostConfig.tryGetAdaptor(routeMap.routingConnectorAdaptorID);
                        // Visiting the starting adaptor again or a repeated routed adaptor ends
                        // the chain rather than looping.
                        if (routeAdaptor != null && routeAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID && !usedAdaptorIDs.Contains(routeAdaptor.connectorAdaptorID))
                        {
                            loopAdaptor = routeAdaptor;
                            usedAdaptorIDs.Add(routeAdaptor.connectorAdaptorID);
                        }
                        else
                        {
                            loopAdaptors = false;
                        }
                    }
                    else
                    {
                        // NO_ROUTING, or any other method value, ends the chain.
                        loopAdaptors = false;
                    }
                }

                loopCount++;
                // Cycle cap, as in the other exports.
                if (loopCount > MAX_ADAPTOR_ROUTING_CYCLES)
                {
                    loopAdaptors = false;
                }
            }

            // With two or more passes, the merged components and count replace those of the first
            // successful document.
            if (eSDocument != null && eSDocument.resultStatus == 1 && loopCount > 1)
            {
                eSDocument.dataRecords = outRecords.ToArray();
                eSDocument.totalDataRecords = outRecords.Count;
                eSDocument.configs["dataFields"] = String.Join(",", dataFields.ToArray());
            }

            return eSDocument;
        }

        /// <summary>getRoutedDataExportProductImages</summary>
        public static ESDocumentImage getRoutedDataExportProductImages(Adaptor adaptor)
        {
            // Unknown-error product image document used when no adaptor succeeds; it shares
            // ESDocumentImage with the category tree image export but uses a different route key.
            ESDocumentImage eSDocument = new ESDocumentImage(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Product Image", 0x5, "", ""), new ESDRecordImage[0], new Dictionary<string, string>());

            AdaptorDataMappingRoute routeMap = null;
            bool loopAdaptors = true;
            bool firstDoc = true;
            Adaptor loopAdaptor = adaptor;
            // Incremented once per pass; a value above 1 at the end triggers the merge.
            int loopCount = 0;

            List<ESDRecordImage> outDataRecords = new List<ESDRecordImage>();
            HashSet<int> usedAdaptorIDs = new HashSet<int>();
            HashSet<string> dataFields = new HashSet<string>();

            while (loopAdaptors)
            {
                // Each adaptor's "productimage" route decides whether it supplies images and where
                // the chain goes next.
                if (loopAdaptor.dataMappingRoutes.TryGetValue("productimage", out routeMap))
                {
                    if (routeMap.routingMethod == ROUTING_METHOD_NO_ROUTING || routeMap.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    {
                        Adaptor.setDataExportMessage(loopAdaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Product Image", 0x8, "Routing Adaptor: " + loopAdaptor.adaptorName);
                        // getProductImages is the data source for each processing adaptor.
                        ESDocumentImage eSDocumentLoop = loopAdaptor.getProductImages();

                        if (eSDocumentLoop != null && eSDocumentLoop.resultStatus == 1)
                        {
                            if (firstDoc)
                            {
                                // The first success becomes the returned object.
                                eSDocument = eSDocumentLoop;
                                firstDoc = false;
                            }

                            // Image records accumulate across the chain in visiting order.
                            outDataRecords.AddRange(eSDocumentLoop.dataRecords);
                            string loopFields;
                            if (eSDocumentLoop.configs.TryGetValue("dataFields", out loopFields))
                            {
                                // Splits the reported field list on commas, ignoring empty
                                // segments.
                                string[] unmappedDataFieldArray = loopFields.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int j = 0; j < unmappedDataFieldArray.Length; j++)
                                {
                                    if (!dataFields.Contains(unmappedDataFieldArray[j]))
                                    {
                                        dataFields.Add(unmappedDataFieldArray[j]);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Failure stops the chain and discards the images gathered so far.
                            eSDocument = eSDocumentLoop;
                            loopAdaptors = false;
                        }
                    }

                    if (loopAdaptors && (routeMap.routingMethod == ROUTING_METHOD_ROUTE || routeMap.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE))
                    {
                        Adaptor routeAdaptor = ConnectorHostConfig.tryGetAdaptor(routeMap.routingConnectorAdaptorID);
                        // Candidate adaptor guards: exists, is not the start, and has not been
                        // visited.
                        if (routeAdaptor != null && routeAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID && !usedAdaptorIDs.Contains(routeAdaptor.connectorAdaptorID))
                        {
                            loopAdaptor = routeAdaptor;
                            // Recording the adaptor before its pass is what blocks a later route
                            // back to it.
                            usedAdaptorIDs.Add(routeAdaptor.connectorAdaptorID);
                        }
                        else
                        {
                            loopAdaptors = false;
                        }
                    }
                    else
                    {
                        loopAdaptors = false;
                    }
                }

                loopCount++;
                // Ends the chain at the cycle limit.
                if (loopCount > MAX_ADAPTOR_ROUTING_CYCLES)
                {
                    loopAdaptors = false;
                }
            }

            // Merge only after a multi-pass successful chain.
            if (eSDocument != null && eSDocument.resultStatus == 1 && loopCount > 1)
            {
                eSDocument.dataRecords = outDataRecords.ToArray();
                eSDocument.totalDataRecords = outDataRecords.Count;
                // Stores the combined, deduplicated field list.
                eSDocument.configs["dataFields"] = String.Join(",", dataFields.ToArray());
            }

            return eSDocument;
        }

        /// <summary>getRoutedDataExportProductAttachments</summary>
        public static ESDocumentAttachment getRoutedDataExportProductAttachments(Adaptor adaptor)
        {
            // Unknown-error attachment document with no records, used when no adaptor in the chain
            // succeeds.
            ESDocumentAttachment eSDocument = new ESDocumentAttachment(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Product Attachment", 0x5, "", ""), new ESDRecordAttachment[0], new Dictionary<string, string>());

            AdaptorDataMappingRoute routeMap = null;
            bool loopAdaptors = true;
            bool firstDoc = true;
            Adaptor loopAdaptor = adaptor;
            int loopCount = 0;

            // Attachment records from every successful adaptor, in chain order.
            List<ESDRecordAttachment> outRecords = new List<ESDRecordAttachment>();
            HashSet<int> usedAdaptorIDs = new HashSet<int>();
            HashSet<string> dataFields = new HashSet<string>();

            while (loopAdaptors)
            {
                // Each adaptor's "productattachment" route drives processing and routing.
                if (loopAdaptor.dataMappingRoutes.TryGetValue("productattachment", out routeMap))
                {
                    if (routeMap.routingMethod == ROUTING_METHOD_NO_ROUTING || routeMap.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    {
                        // Progress is reported under the original adaptor's name with the visited
                        // adaptor's ID.
                        Adaptor.setDataExportMessage(loopAdaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Product", 0x8, "Routing Adaptor: " + loopAdaptor.adaptorName);
                        // getProductAttachments supplies each processing adaptor's attachments.
                        ESDocumentAttachment eSDocumentLoop = loopAdaptor.getProductAttachments();

                        if (eSDocumentLoop != null && eSDocumentLoop.resultStatus == 1)
                        {
                            if (firstDoc)
                            {
                                // The first success becomes the returned attachment document.
                                eSDocument = eSDocumentLoop;
                                firstDoc = false;
                            }

                            // Appends this adaptor's attachment records.
                            outRecords.AddRange(eSDocumentLoop.dataRecords);
                            string loopFields;
                            if (eSDocumentLoop.configs.TryGetValue("dataFields", out loopFields))
                            {
                                // The field list is split on commas with blanks removed.
                                string[] unmappedDataFieldArray = loopFields.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int j = 0; j < unmappedDataFieldArray.Length; j++)
                                {
                                    if (!dataFields.Contains(unmappedDataFieldArray[j]))
                                    {
                                        dataFields.Add(unmappedDataFieldArray[j]);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Failure returns this document (possibly null) and ends the chain.
                            eSDocument = eSDocumentLoop;
                            loopAdaptors = false;
                        }
                    }

                    if (loopAdaptors && (routeMap.routingMethod == ROUTING_METHOD_ROUTE || routeMap.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE))
                    {
                        Adaptor routeAdaptor = ConnectorHostConfig.tryGetAdaptor(routeMap.routingConnectorAdaptorID);
                        // Routing continues only to an existing, unvisited adaptor other than the
                        // start.
                        if (routeAdaptor != null && routeAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID && !usedAdaptorIDs.Contains(routeAdaptor.connectorAdaptorID))
                        {
                            loopAdaptor = routeAdaptor;
                            usedAdaptorIDs.Add(routeAdaptor.connectorAdaptorID);
                        }
                        else
                        {
                            loopAdaptors = false;
                        }
                    }
                    else
                    {
                        // Anything other than ROUTE or PROCESS_AND_ROUTE ends the chain here.
                        loopAdaptors = false;
                    }
                }

                loopCount++;
                // Cycle cap.
                if (loopCount > MAX_ADAPTOR_ROUTING_CYCLES)
                {
                    loopAdaptors = false;
                }
            }

            // For multi-pass successes, the merged attachment list replaces the first document's
            // records.
            if (eSDocument != null && eSDocument.resultStatus == 1 && loopCount > 1)
            {
                eSDocument.dataRecords = outRecords.ToArray();
                eSDocument.totalDataRecords = outRecords.Count;
                eSDocument.configs["dataFields"] = String.Join(",", dataFields.ToArray());
            }

            return eSDocument;
        }

        /// <summary>getRoutedDataExportStockQuantities</summary>
        public static ESDocumentStockQuantity getRoutedDataExportStockQuantities(Adaptor adaptor, string keyProductID, string obtainAll)
        {
            // Unknown-error stock quantity document, returned when no adaptor in the chain
            // succeeds.
            ESDocumentStockQuantity eSDocument = new ESDocumentStockQuantity(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Product Stock Quantity", 0x5, "", ""), new ESDRecordStockQuantity[0], new Dictionary<string, string>());

            AdaptorDataMappingRoute routeMap = null;
            bool loopAdaptors = true;
            bool firstDoc = true;
            Adaptor loopAdaptor = adaptor;
            int loopCount = 0;

            // Stock quantity records from every successful adaptor, in the order the adaptors were
            // visited.
            List<ESDRecordStockQuantity> outDataRecords = new List<ESDRecordStockQuantity>();
            HashSet<int> usedAdaptorIDs = new HashSet<int>();
            HashSet<string> dataFields = new HashSet<string>();

            while (loopAdaptors)
            {
                // Uses each adaptor's "productstock" route.
                if (loopAdaptor.dataMappingRoutes.TryGetValue("productstock", out routeMap))
                {
                    if (routeMap.routingMethod == ROUTING_METHOD_NO_ROUTING || routeMap.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    {
                        Adaptor.setDataExportMessage(loopAdaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Product Stock Quantity", 0x8, "Routing Adaptor: " + loopAdaptor.adaptorName);
                        // keyProductID and obtainAll are passed unchanged to every processing
                        // adaptor, so each applies the same filter.
                        ESDocumentStockQuantity eSDocumentLoop = loopAdaptor.getProductStockQuantities(keyProductID, obtainAll);

                        if (eSDocumentLoop != null && eSDocumentLoop.resultStatus == 1)
                        {
                            if (firstDoc)
                            {
                                // The first successful stock document is the result object.
                                eSDocument = eSDocumentLoop;
                                firstDoc = false;
                            }

                            // Quantities from different adaptors are appended, not combined; the
                            // same product can appear once per adaptor.
                            outDataRecords.AddRange(eSDocumentLoop.dataRecords);
                            string loopFields;
                            if (eSDocumentLoop.configs.TryGetValue("dataFields", out loopFields))
                            {
                                // Splits this adaptor's field list on commas, skipping empty
                                // entries.
                                string[] unmappedDataFieldArray = loopFields.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int j = 0; j < unmappedDataFieldArray.Length; j++)
                                {
                                    if (!dataFields.Contains(unmappedDataFieldArray[j]))
                                    {
                                        dataFields.Add(unmappedDataFieldArray[j]);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Any stock fetch failure ends the chain and returns that document.
                            eSDocument = eSDocumentLoop;
                            loopAdaptors = false;
                        }
                    }

                    if (loopAdaptors && (routeMap.routingMethod == ROUTING_METHOD_ROUTE || routeMap.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE))
                    {
                        Adaptor routeAdaptor = ConnectorHostConfig.tryGetAdaptor(routeMap.routingConnectorAdaptorID);
                        // Moves only to an existing adaptor that is neither the start nor already
                        // visited.
                        if (routeAdaptor != null && routeAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID && !usedAdaptorIDs.Contains(routeAdaptor.connectorAdaptorID))
                        {
                            loopAdaptor = routeAdaptor;
                            usedAdaptorIDs.Add(routeAdaptor.connectorAdaptorID);
                        }
                        else
                        {
                            loopAdaptors = false;
                        }
                    }
                    else
                    {
                        // NO_ROUTING, or any other method value, ends the chain.
                        loopAdaptors = false;
                    }
                }

                loopCount++;
                // Stops once the pass count exceeds MAX_ADAPTOR_ROUTING_CYCLES.
                if (loopCount > MAX_ADAPTOR_ROUTING_CYCLES)
                {
                    loopAdaptors = false;
                }
            }

            // Merge only when the chain ran more than one pass and ended successfully.
            if (eSDocument != null && eSDocument.resultStatus == 1 && loopCount > 1)
            {
                eSDocument.dataRecords = outDataRecords.ToArray();
                eSDocument.totalDataRecords = outDataRecords.Count;
                // Writes the union of stock field names.
                eSDocument.configs["dataFields"] = String.Join(",", dataFields.ToArray());
            }

            return eSDocument;
        }

        /// <summary>getRoutedDataExportSalesReps</summary>
        public static ESDocumentSalesRep getRoutedDataExportSalesReps(Adaptor adaptor)
        {
            // Unknown-error sales rep document with no records, returned when no adaptor in the
            // chain succeeds.
            ESDocumentSalesRep eSDocument = new ESDocumentSalesRep(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Sales Representative", 0x5, "", ""), new ESDRecordSalesRep[0], new Dictionary<string, string>());

            AdaptorDataMappingRoute routeMap = null;
            bool loopAdaptors = true;
            bool firstDoc = true;
            Adaptor loopAdaptor = adaptor;
            int loopCount = 0;

            // Sales rep records gathered across the chain.
            List<ESDRecordSalesRep> outDataRecords = new List<ESDRecordSalesRep>();
            HashSet<int> usedAdaptorIDs = new HashSet<int>();
            HashSet<string> dataFields = new HashSet<string>();

            while (loopAdaptors)
            {
                // Each adaptor's "salesrep" route controls its part in the chain.
                if (loopAdaptor.dataMappingRoutes.TryGetValue("salesrep", out routeMap))
                {
                    if (routeMap.routingMethod == ROUTING_METHOD_NO_ROUTING || routeMap.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    {
                        Adaptor.setDataExportMessage(loopAdaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Sales Representative", 0x8, "Routing Adaptor: " + loopAdaptor.adaptorName);
                        // getSalesReps provides each processing adaptor's sales reps.
                        ESDocumentSalesRep eSDocumentLoop = loopAdaptor.getSalesReps();

                        if (eSDocumentLoop != null && eSDocumentLoop.resultStatus == 1)
                        {
                            if (firstDoc)
                            {
                                // Keeps the first successful sales rep document as the result
                                // object.
                                eSDocument = eSDocumentLoop;
                                firstDoc = false;
                            }

                            // Appends this adaptor's sales reps; duplicates across adaptors are
                            // kept.
                            outDataRecords.AddRange(eSDocumentLoop.dataRecords);
                            string loopFields;
                            if (eSDocumentLoop.configs.TryGetValue("dataFields", out loopFields))
                            {
                                // Splits the comma-separated field list, skipping blanks.
                                string[] unmappedDataFieldArray = loopFields.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int j = 0; j < unmappedDataFieldArray.Length; j++)
                                {
                                    if (!dataFields.Contains(unmappedDataFieldArray[j]))
                                    {
                                        dataFields.Add(unmappedDataFieldArray[j]);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A failure ends the chain with this document as the result.
                            eSDocument = eSDocumentLoop;
                            loopAdaptors = false;
                        }
                    }

                    if (loopAdaptors && (routeMap.routingMethod == ROUTING_METHOD_ROUTE || routeMap.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE))
                    {
                        Adaptor routeAdaptor = ConnectorHostConfig.tryGetAdaptor(routeMap.routingConnectorAdaptorID);
                        // The candidate adaptor must exist, not be the start, and not be visited
                        // yet.
                        if (routeAdaptor != null && routeAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID && !usedAdaptorIDs.Contains(routeAdaptor.connectorAdaptorID))
                        {
                            loopAdaptor = routeAdaptor;
                            usedAdaptorIDs.Add(routeAdaptor.connectorAdaptorID);
                        }
                        else
                        {
                            loopAdaptors = false;
                        }
                    }
                    else
                    {
                        // The chain stops for NO_ROUTING or any other method value.
                        loopAdaptors = false;
                    }
                }

                loopCount++;
                // Cycle cap.
                if (loopCount > MAX_ADAPTOR_ROUTING_CYCLES)
                {
                    loopAdaptors = false;
                }
            }

            // After more than one pass, the first document takes the merged sales reps.
            if (eSDocument != null && eSDocument.resultStatus == 1 && loopCount > 1)
            {
                eSDocument.dataRecords = outDataRecords.ToArray();
                eSDocument.totalDataRecords = outDataRecords.Count;
                // Stores the merged sales rep field names.
                eSDocument.configs["dataFields"] = String.Join(",", dataFields.ToArray());
            }

            return eSDocument;
        }

        /// <summary>getRoutedDataExportAlternateCodes</summary>
        public static ESDocumentAlternateCode getRoutedDataExportAlternateCodes(Adaptor adaptor)
        {
            // Unknown-error alternate code document, returned when no adaptor in the chain
            // succeeds.
            ESDocumentAlternateCode eSDocument = new ESDocumentAlternateCode(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Product Alternate Code", 0x5, "", ""), new ESDRecordAlternateCode[0], new Dictionary<string, string>());

            AdaptorDataMappingRoute routeMap = null;
            bool loopAdaptors = true;
            bool firstDoc = true;
            Adaptor loopAdaptor = adaptor;
            int loopCount = 0;

            // Alternate code records collected from each successful adaptor.
            List<ESDRecordAlternateCode> outRecords = new List<ESDRecordAlternateCode>();
            HashSet<int> usedAdaptorIDs = new HashSet<int>();
            HashSet<string> dataFields = new HashSet<string>();

            while (loopAdaptors)
            {
                // Each adaptor's "productalternatecode" route decides processing and routing.
                if (loopAdaptor.dataMappingRoutes.TryGetValue("productalternatecode", out routeMap))
                {
                    if (routeMap.routingMethod == ROUTING_METHOD_NO_ROUTING || routeMap.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE)
                    {
                        Adaptor.setDataExportMessage(loopAdaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Product Alternate Code", 0x8, "Routing Adaptor: " + loopAdaptor.adaptorName);
                        // getProductAlternateCodes is the source for each processing adaptor.
                        ESDocumentAlternateCode eSDocumentLoop = loopAdaptor.getProductAlternateCodes();

                        if (eSDocumentLoop != null && eSDocumentLoop.resultStatus == 1)
                        {
                            if (firstDoc)
                            {
                                // The first success becomes the result object.
                                eSDocument = eSDocumentLoop;
                                firstDoc = false;
                            }

                            // Adds this adaptor's alternate codes in chain order.
                            outRecords.AddRange(eSDocumentLoop.dataRecords);
                            string loopFields;
                            if (eSDocumentLoop.configs.TryGetValue("dataFields", out loopFields))
                            {
                                // Field names are comma-separated; empty entries are removed.
                                string[] unmappedDataFieldArray = loopFields.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                for (int j = 0; j < unmappedDataFieldArray.Length; j++)
                                {
                                    if (!dataFields.Contains(unmappedDataFieldArray[j]))
                                    {
                                        dataFields.Add(unmappedDataFieldArray[j]);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Failure returns the failing document and drops accumulated codes.
                            eSDocument = eSDocumentLoop;
                            loopAdaptors = false;
                        }
                    }

                    if (loopAdaptors && (routeMap.routingMethod == ROUTING_METHOD_ROUTE || routeMap.routingMethod == ROUTING_METHOD_PROCESS_AND_ROUTE))
                    {
                        Adaptor routeAdaptor = ConnectorHostConfig.tryGetAdaptor(routeMap.routingConnectorAdaptorID);
                        // Routing skips missing, starting or already visited adaptors by ending
                        // the chain.
                        if (routeAdaptor != null && routeAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID && !usedAdaptorIDs.Contains(routeAdaptor.connectorAdaptorID))
                        {
                            loopAdaptor = routeAdaptor;
                            usedAdaptorIDs.Add(routeAdaptor.connectorAdaptorID);
                        }
                        else
                        {
                            loopAdaptors = false;
                        }
                    }
                    else
                    {
                        // NO_ROUTING, or any other method value, ends the chain.
                        loopAdaptors = false;
                    }
                }

                loopCount++;
                // Stops at the cycle cap.
                if (loopCount > MAX_ADAPTOR_ROUTING_CYCLES)
                {
                    loopAdaptors = false;
                }
            }

            // Only a successful chain with more than one pass gets merged results.
            if (eSDocument != null && eSDocument.resultStatus == 1 && loopCount > 1)
            {
                eSDocument.dataRecords = outRecords.ToArray();
                eSDocument.totalDataRecords = outRecords.Count;
                // Writes the merged alternate code field list.
                eSDocument.configs["dataFields"] = String.Join(",", dataFields.ToArray());
            }

            return eSDocument;
        }
    }
}
