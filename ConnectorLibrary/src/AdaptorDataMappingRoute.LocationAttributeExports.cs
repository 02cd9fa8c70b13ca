using EcommerceStandardsDocuments;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ConnectorLibrary
{
    public partial class AdaptorDataMappingRoute
    {
		/// <summary>
		/// Walks the "warehouse" route chain from the given adaptor, calling getLocations on each
		/// adaptor whose routing method is NO_ROUTING or PROCESS_AND_ROUTE, and merges three config
		/// lists: dataFields, dataFieldsLocation and dataFieldsLocationStock. Example: A has
		/// PROCESS_AND_ROUTE pointing at B, and B has NO_ROUTING. A is fetched, the walk moves to
		/// B, B is fetched and stops the walk, loopCount ends at 2, and A's document is returned
		/// holding the records of both.
		/// </summary>
		public static ESDocumentLocation getRoutedDataExportLocations(ConnectorLibrary.Adaptor adaptor)
		{
			// Default result, returned when no adaptor along the walk is fetched; its status is
			// RESULT_ERROR_UNKNOWN and its message comes from setDataExportMessage.
			ESDocumentLocation outDoc = new ESDocumentLocation(WebResultConstants.RESULT_ERROR_UNKNOWN, ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Location", 5), new ESDRecordLocation[0], new Dictionary<string, string>());
			AdaptorDataMappingRoute mappingRoute = null;
			bool doRoute = true;
			bool useFirstReturn = true;
			// adp is the adaptor visited in the current pass, while adaptor stays the starting one
			// and supplies the name used in progress messages and the ID that stops a route
			// leading back to it.
			ConnectorLibrary.Adaptor adp = adaptor;
			int loopCount = 0;

			//Collect data
			List<ESDRecordLocation> locationRecords = new List<ESDRecordLocation>();
			// IDs of adaptors already routed to; the starting adaptor is not added here because
			// the routing check compares against its ID separately.
			HashSet<int> visitedAdaptor = new HashSet<int>();
			// Sets keep a field named by several adaptors to one entry in the merged config; the
			// set's enumeration order, not source order, decides the joined order.
			HashSet<string> dataFields = new HashSet<string>();
			HashSet<string> dataFieldsLocation = new HashSet<string>();
			HashSet<string> dataFieldsLocationStock = new HashSet<string>();

			// Each pass handles one adaptor; doRoute is cleared by a failed fetch, by a route
			// method that does not continue, by a refused next adaptor, or by the cycle cap below.
			while (doRoute)
			{
				if (adp.dataMappingRoutes.TryGetValue("warehouse", out mappingRoute))
				{
					//Process the records as the source doc first
					if (mappingRoute.routingMethod == AdaptorDataMappingRoute.ROUTING_METHOD_NO_ROUTING || mappingRoute.routingMethod == AdaptorDataMappingRoute.ROUTING_METHOD_PROCESS_AND_ROUTE)
					{
						// Progress message for the adaptor now being fetched; the returned value
						// is not used here.
						ConnectorLibrary.Adaptor.setDataExportMessage(adp.connectorAdaptorID.ToString(), adaptor.adaptorName, "Location", 8, "Routing Adaptor: " + adp.adaptorName);
						ESDocumentLocation exportDoc = adp.getLocations();

						// A null document or any status other than 1 counts as a failure.
						if (exportDoc !=null && exportDoc.resultStatus == 1)
						{
							
							// The first successful document becomes the result object, so its
							// status, message and other configs are what the caller sees; later
							// successes only add records and field names.
							if (useFirstReturn)
							{
								outDoc = exportDoc;
								useFirstReturn = false;
							}
							// Records from every successful adaptor are appended in visiting
							// order, so the first adaptor's records come first.
							locationRecords.AddRange(exportDoc.dataRecords);
							
							String configDataFields;
							if (exportDoc.configs.TryGetValue("dataFields", out configDataFields))
							{
								// Splitting drops empty pieces, so "code,,name" yields code and
								// name; each new name goes into the set and a repeat is ignored.
								String[] fields = configDataFields.Split(new char[] { ',' },StringSplitOptions.RemoveEmptyEntries);
								for (int i = 0; i < fields.Length; i++)
								{
									if (!dataFields.Contains(fields[i])) dataFields.Add(fields[i]);
								}
							}

							String configDataFieldsLocation;
							if (exportDoc.configs.TryGetValue("dataFieldsLocation", out configDataFieldsLocation))
							{
								String[] fields = configDataFieldsLocation.Split(new char[] { ',' },StringSplitOptions.RemoveEmptyEntries);
								for (int i = 0; i < fields.Length; i++)
								{
									if (!dataFieldsLocation.Contains(fields[i])) dataFieldsLocation.Add(fields[i]);
								}
							}

							String configDataFieldsLocationStock;
							if (exportDoc.configs.TryGetValue("dataFieldsLocationStock", out configDataFieldsLocationStock))
							{
								String[] fields = configDataFieldsLocationStock.Split(new char[] { ',' },StringSplitOptions.RemoveEmptyEntries);
								for (int i = 0; i < fields.Length; i++)
								{
									if (!dataFieldsLocationStock.Contains(fields[i])) dataFieldsLocationStock.Add(fields[i]);
								}
							}


						}else
						{
							// A failure replaces the result with the failed document, which may be
							// null, and the records gathered from earlier adaptors are dropped
							// because the merge below needs status 1.
							outDoc = exportDoc;
							doRoute = false;
						}
					}
					//Do routing if required
					if (doRoute && (mappingRoute.routingMethod == AdaptorDataMappingRoute.ROUTING_METHOD_ROUTE || mappingRoute.routingMethod == AdaptorDataMappingRoute.ROUTING_METHOD_PROCESS_AND_ROUTE))
					{
						// The next adaptor is looked up by the ID stored on this route; this runs
						// only when no failure has stopped the walk and the method is ROUTE or
						// PROCESS_AND_ROUTE.
						ConnectorLibrary.Adaptor newAdaptor = ConnectorLibrary.ConnectorHostConfig.tryGetAdaptor(mappingRoute.routingConnectorAdaptorID);
						// Moving on needs a found adaptor that is neither the starting one nor
						// already visited, which stops loops such as A to B and back to A.
						if (newAdaptor != null && (newAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID) && !visitedAdaptor.Contains(newAdaptor.connectorAdaptorID))
						{
							adp = newAdaptor;
							visitedAdaptor.Add(adp.connectorAdaptorID);
						}
						else
						{
							doRoute = false;
						}
					}else
					{
						// NO_ROUTING, or any other method value, ends the walk after this adaptor.
						doRoute = false;
					}
				}

				// The counter rises on every pass, including a pass where the adaptor has no route
				// for the key. With MAX_ADAPTOR_ROUTING_CYCLES at N, the loop runs at most N + 1
				// passes.
				loopCount++;
				if (loopCount > MAX_ADAPTOR_ROUTING_CYCLES) doRoute = false;
			}

			//Return needs to be based on the pirmary adaptor
			if (outDoc != null && outDoc.resultStatus == 1 && loopCount > 1)
			{
				// Reached only when the loop ran more than once and the result succeeded; the
				// first successful adaptor's document has its records, count and three field lists
				// replaced by the merged values. After a single pass the document is returned as
				// that adaptor built it.
				outDoc.dataRecords = locationRecords.ToArray();
				outDoc.totalDataRecords = locationRecords.Count;
				outDoc.configs["dataFields"] = String.Join(",", dataFields.ToArray());
				outDoc.configs["dataFieldsLocation"] = String.Join(",", dataFieldsLocation.ToArray());
				outDoc.configs["dataFieldsLocationStock"] = String.Join(",", dataFieldsLocationStock.ToArray());
			}

			// Returns the first successful document (merged when routing happened), the failed
			// document that ended the walk, or the default error document.
			return outDoc;
		}


		/// <summary>
		/// Same walk as the location export, keyed on "exportlocationcontact" and calling
		/// getLocationContacts; only the dataFields config is merged.
		/// </summary>
		public static ESDocumentLocationContact getRoutedDataExportLocationContacts(ConnectorLibrary.Adaptor adaptor)
		{
			ESDocumentLocationContact outDoc = new ESDocumentLocationContact(WebResultConstants.RESULT_ERROR_UNKNOWN, ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Location Contacts", 5), new ESDRecordContact[0], new Dictionary<string, string>());
			AdaptorDataMappingRoute mappingRoute = null;
			bool doRoute = true;
			bool useFirstReturn = true;
			ConnectorLibrary.Adaptor adp = adaptor;
			int loopCount = 0;

			//Collect data
			List<ESDRecordContact> contactRecords = new List<ESDRecordContact>();
			HashSet<int> visitedAdaptor = new HashSet<int>();
			HashSet<string> dataFields = new HashSet<string>();

			while (doRoute)
			{
				// Route key for contact exports; an adaptor without it is neither fetched nor
				// routed from on this pass.
				if (adp.dataMappingRoutes.TryGetValue("exportlocationcontact", out mappingRoute))
				{
					//Process the records as the source doc first
					if (mappingRoute.routingMethod == AdaptorDataMappingRoute.ROUTING_METHOD_NO_ROUTING || mappingRoute.routingMethod == AdaptorDataMappingRoute.ROUTING_METHOD_PROCESS_AND_ROUTE)
					{
						ConnectorLibrary.Adaptor.setDataExportMessage(adp.connectorAdaptorID.ToString(), adaptor.adaptorName, "Location Contacts", 8, "Routing Adaptor: " + adp.adaptorName);
						ESDocumentLocationContact exportDoc = adp.getLocationContacts();

						if (exportDoc != null && exportDoc.resultStatus == 1)
						{
							if (useFirstReturn)
							{
								outDoc = exportDoc;
								useFirstReturn = false;
							}
							// Contact records from each successful adaptor are appended in the
							// order the adaptors are visited.
							contactRecords.AddRange(exportDoc.dataRecords);

							
							String configDataFields;
							if (exportDoc.configs.TryGetValue("dataFields", out configDataFields))
							{
								String[] fields = configDataFields.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
								for (int i = 0; i < fields.Length; i++)
								{
									if (!dataFields.Contains(fields[i])) dataFields.Add(fields[i]);
								}
							}
						}
						else
						{
							// As in the location export, a failed or null document becomes the
							// result and ends the walk.
							outDoc = exportDoc;
							doRoute = false;
						}
					}
					//Do routing if required
					if (doRoute && (mappingRoute.routingMethod == AdaptorDataMappingRoute.ROUTING_METHOD_ROUTE || mappingRoute.routingMethod == AdaptorDataMappingRoute.ROUTING_METHOD_PROCESS_AND_ROUTE))
					{
						ConnectorLibrary.Adaptor newAdaptor = ConnectorLibrary.ConnectorHostConfig.tryGetAdaptor(mappingRoute.routingConnectorAdaptorID);
						// Same guard as the other exports: a null lookup, the starting adaptor or
						// a revisited ID stops routing.
						if (newAdaptor != null && (newAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID) && !visitedAdaptor.Contains(newAdaptor.connectorAdaptorID))
						{
							adp = newAdaptor;
							visitedAdaptor.Add(adp.connectorAdaptorID);
						}
						else
						{
							doRoute = false;
						}
					}
					else
					{
						doRoute = false;
					}
				}

				loopCount++;
				if (loopCount > MAX_ADAPTOR_ROUTING_CYCLES) doRoute = false;
			}

			//Return needs to be based on the pirmary adaptor
			if (outDoc != null && outDoc.resultStatus == 1 && loopCount > 1)
			{
				// Merged contact records and their count replace the first document's own;
				// dataFields holds the union of field names from all successful adaptors.
				outDoc.dataRecords = contactRecords.ToArray();
				outDoc.totalDataRecords = contactRecords.Count;
				outDoc.configs["dataFields"] = String.Join(",", dataFields.ToArray());
			}

			return outDoc;
		}


		/// <summary>
		/// Attribute export over the "productattribute" route, calling getProductAttributes; each
		/// successful document gives both attribute profiles and value records, kept in separate
		/// lists.
		/// </summary>
		public static ESDocumentAttribute getRoutedDataExportAttributes(ConnectorLibrary.Adaptor adaptor)
		{
			// The default document carries empty arrays for both profiles and values.
			ESDocumentAttribute outDoc = new ESDocumentAttribute(WebResultConstants.RESULT_ERROR_UNKNOWN, ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Product Attribute", 5), new ESDRecordAttributeProfile[0], new ESDRecordAttributeValue[0], new Dictionary<string, string>());
			AdaptorDataMappingRoute mappingRoute = null;
			bool doRoute = true;
			bool useFirstReturn = true;
			ConnectorLibrary.Adaptor adp = adaptor;
			int loopCount = 0;

			//Collect data
			List<ESDRecordAttributeValue> valueRecords = new List<ESDRecordAttributeValue>();
			List<ESDRecordAttributeProfile> profileRecords = new List<ESDRecordAttributeProfile>();
			HashSet<int> visitedAdaptor = new HashSet<int>();
			HashSet<string> dataFields = new HashSet<string>();

			while (doRoute)
			{
				if (adp.dataMappingRoutes.TryGetValue("productattribute", out mappingRoute))
				{
					//Process the records as the source doc first
					if (mappingRoute.routingMethod == AdaptorDataMappingRoute.ROUTING_METHOD_NO_ROUTING || mappingRoute.routingMethod == AdaptorDataMappingRoute.ROUTING_METHOD_PROCESS_AND_ROUTE)
					{
						ConnectorLibrary.Adaptor.setDataExportMessage(adp.connectorAdaptorID.ToString(), adaptor.adaptorName, "Product Attribute", 8, "Routing Adaptor: " + adp.adaptorName);
						ESDocumentAttribute exportDoc = adp.getProductAttributes();

						if (exportDoc != null && exportDoc.resultStatus == 1)
						{
							if (useFirstReturn)
							{
								outDoc = exportDoc;
								useFirstReturn = false;
							}
							// Profiles and values are appended independently; entries from
							// different adaptors are placed side by side, with no combining of
							// matching entries.
							profileRecords.AddRange(exportDoc.attributeProfiles);
							valueRecords.AddRange(exportDoc.dataRecords);

							String configDataFields;
							if (exportDoc.configs.TryGetValue("dataFields", out configDataFields))
							{
								String[] fields = configDataFields.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
								for (int i = 0; i < fields.Length; i++)
								{
									if (!dataFields.Contains(fields[i])) dataFields.Add(fields[i]);
								}
							}

						}
						else
						{
							outDoc = exportDoc;
							doRoute = false;
						}
					}
					//Do routing if required
					if (doRoute && (mappingRoute.routingMethod == AdaptorDataMappingRoute.ROUTING_METHOD_ROUTE || mappingRoute.routingMethod == AdaptorDataMappingRoute.ROUTING_METHOD_PROCESS_AND_ROUTE))
					{
						ConnectorLibrary.Adaptor newAdaptor = ConnectorLibrary.ConnectorHostConfig.tryGetAdaptor(mappingRoute.routingConnectorAdaptorID);
						if (newAdaptor != null && (newAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID) && !visitedAdaptor.Contains(newAdaptor.connectorAdaptorID))
						{
							adp = newAdaptor;
							visitedAdaptor.Add(adp.connectorAdaptorID);
						}
						else
						{
							doRoute = false;
						}
					}
					else
					{
						doRoute = false;
					}
				}

				loopCount++;
				if (loopCount > MAX_ADAPTOR_ROUTING_CYCLES) doRoute = false;
			}

			//Return needs to be based on the pirmary adaptor
			if (outDoc != null && outDoc.resultStatus == 1 && loopCount > 1)
			{
				// Profiles and values are replaced together, and totalDataRecords counts only
				// value records, so adaptors returning 3 and 4 values give 7 whatever the profile
				// count.
				outDoc.attributeProfiles = profileRecords.ToArray();
				outDoc.dataRecords = valueRecords.ToArray();
				outDoc.totalDataRecords = valueRecords.Count;
				outDoc.configs["dataFields"] = String.Join(",", dataFields.ToArray());
			}

			return outDoc;
		}


		/// <summary>
		/// Product combination export over the "productcombination" route, calling
		/// getProductCombinations; combination profiles and parent records are gathered in separate
		/// lists.
		/// </summary>
		public static ESDocumentProductCombination getRoutedDataExportProductCombinations(ConnectorLibrary.Adaptor adaptor)
		{
			ESDocumentProductCombination outDoc = new ESDocumentProductCombination(WebResultConstants.RESULT_ERROR_UNKNOWN, ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Product Combination", 5), new ESDRecordProductCombinationParent[0], new ESDRecordCombinationProfile[0], new Dictionary<string, string>());
			AdaptorDataMappingRoute mappingRoute = null;
			bool doRoute = true;
			bool useFirstReturn = true;
			ConnectorLibrary.Adaptor adp = adaptor;
			int loopCount = 0;

			//Collect data
			List<ESDRecordProductCombinationParent> parentRecords = new List<ESDRecordProductCombinationParent>();
			List<ESDRecordCombinationProfile> profileRecords = new List<ESDRecordCombinationProfile>();
			HashSet<int> visitedAdaptor = new HashSet<int>();
			HashSet<string> dataFields = new HashSet<string>();

			while (doRoute)
			{
				if (adp.dataMappingRoutes.TryGetValue("productcombination", out mappingRoute))
				{
					//Process the records as the source doc first
					if (mappingRoute.routingMethod == AdaptorDataMappingRoute.ROUTING_METHOD_NO_ROUTING || mappingRoute.routingMethod == AdaptorDataMappingRoute.ROUTING_METHOD_PROCESS_AND_ROUTE)
					{
						ConnectorLibrary.Adaptor.setDataExportMessage(adp.connectorAdaptorID.ToString(), adaptor.adaptorName, "Product Combination", 8, "Routing Adaptor: " + adp.adaptorName);
						ESDocumentProductCombination exportDoc = adp.getProductCombinations();

						if (exportDoc != null && exportDoc.resultStatus == 1)
						{
							if (useFirstReturn)
							{
								outDoc = exportDoc;
								useFirstReturn = false;
							}
							// Profiles and parent records from each successful adaptor are
							// appended in visiting order.
							profileRecords.AddRange(exportDoc.combinationProfiles);
							parentRecords.AddRange(exportDoc.dataRecords);
							String configDataFields;
							if (exportDoc.configs.TryGetValue("dataFields", out configDataFields))
							{
								String[] fields = configDataFields.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
								for (int i = 0; i < fields.Length; i++)
								{
									if (!dataFields.Contains(fields[i])) dataFields.Add(fields[i]);
								}
							}

						}
						else
						{
							outDoc = exportDoc;
							doRoute = false;
						}
					}
					//Do routing if required
					if (doRoute && (mappingRoute.routingMethod == AdaptorDataMappingRoute.ROUTING_METHOD_ROUTE || mappingRoute.routingMethod == AdaptorDataMappingRoute.ROUTING_METHOD_PROCESS_AND_ROUTE))
					{
						ConnectorLibrary.Adaptor newAdaptor = ConnectorLibrary.ConnectorHostConfig.tryGetAdaptor(mappingRoute.routingConnectorAdaptorID);
						// Same routing guard as the other exports.
						if (newAdaptor != null && (newAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID) && !visitedAdaptor.Contains(newAdaptor.connectorAdaptorID))
						{
							adp = newAdaptor;
							visitedAdaptor.Add(adp.connectorAdaptorID);
						}
						else
						{
							doRoute = false;
						}
					}
					else
					{
						doRoute = false;
					}
				}

				loopCount++;
				if (loopCount > MAX_ADAPTOR_ROUTING_CYCLES) doRoute = false;
			}
			
			//Return needs to be based on the pirmary adaptor
			if (outDoc != null && outDoc.resultStatus == 1 && loopCount > 1)
			{
				outDoc.combinationProfiles = profileRecords.ToArray();
				outDoc.dataRecords = parentRecords.ToArray();
				// The count comes from parent records only; combination profiles do not add to
				// totalDataRecords.
				outDoc.totalDataRecords = parentRecords.Count;
				outDoc.configs["dataFields"] = String.Join(",", dataFields.ToArray());
			}

			return outDoc;
		}


		/// <summary>
		/// Fetches customer account records of the given type for the given account and record
		/// keys, passing the three arguments unchanged to getCustomerAccountRecord on each adaptor
		/// processed along the route chain.
		/// </summary>
		public static ESDocumentCustomerAccountEnquiry getRoutedDataExportCustomerAccountEnquiryRecord(ConnectorLibrary.Adaptor adaptor, String keyCustomerAccountID, String recordType, String keyRecordID)
		{
			// This default is returned unchanged when recordType matches none of the branches
			// below.
			ESDocumentCustomerAccountEnquiry outDoc = new ESDocumentCustomerAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.connectorAdaptorID.ToString(), adaptor.adaptorName, "Customer Account Enquiry", 5), new Dictionary<string, string>());
			AdaptorDataMappingRoute mappingRoute = null;
			bool doRoute = true;
			bool useFirstReturn = true;
			ConnectorLibrary.Adaptor adp = adaptor;
			int loopCount = 0;

			//Collect data
			List<ESDRecordCustomerAccountEnquiryBackOrder> backOrderRecords = new List<ESDRecordCustomerAccountEnquiryBackOrder>();
			List<ESDRecordCustomerAccountEnquiryCredit> creditRecords = new List<ESDRecordCustomerAccountEnquiryCredit>();
			List<ESDRecordCustomerAccountEnquiryInvoice> invoiceRecords = new List<ESDRecordCustomerAccountEnquiryInvoice>();
			List<ESDRecordCustomerAccountEnquiryOrderSale> orderSaleRecords = new List<ESDRecordCustomerAccountEnquiryOrderSale>();
			List<ESDRecordCustomerAccountEnquiryPayment> paymentRecords = new List<ESDRecordCustomerAccountEnquiryPayment>();
			List<ESDRecordCustomerAccountEnquiryTransaction> transactionRecords = new List<ESDRecordCustomerAccountEnquiryTransaction>();
			List<ESDRecordCustomerAccountEnquiryQuote> quoteRecords = new List<ESDRecordCustomerAccountEnquiryQuote>();
			HashSet<int> visitedAdaptor = new HashSet<int>();
			HashSet<string> dataFields = new HashSet<string>();
			// Route key chosen from recordType below; it stays empty only when doRoute is also
			// cleared.
			String mappingRouteName = "";

			// Each supported record type maps to its own route key; for example RECORD_TYPE_CREDIT
			// selects "customeraccountrecordcreditline". Any other value clears doRoute, so the
			// loop never runs, loopCount stays 0 and the default error document is returned.
			if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE) mappingRouteName = "customeraccountrecordinvoiceline";
			else if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE) mappingRouteName = "customeraccountrecordordersaleline";
			else if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER) mappingRouteName = "customeraccountrecordorderbackline";
			else if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT) mappingRouteName = "customeraccountrecordcreditline";
			else if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT) mappingRouteName = "customeraccountrecordpaymentline";
			else if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_TYPE_QUOTE) mappingRouteName = "exportcustomeraccountrecordquote";
			else doRoute = false;

			while (doRoute)
			{
				if (adp.dataMappingRoutes.TryGetValue(mappingRouteName, out mappingRoute))
				{
					//Process the records as the source doc first
					if (mappingRoute.routingMethod == AdaptorDataMappingRoute.ROUTING_METHOD_NO_ROUTING || mappingRoute.routingMethod == AdaptorDataMappingRoute.ROUTING_METHOD_PROCESS_AND_ROUTE)
					{
						ConnectorLibrary.Adaptor.setDataExportMessage(adp.connectorAdaptorID.ToString(), adaptor.adaptorName, "Customer Account Enquiry", 8, "Routing Adaptor: " + adp.adaptorName);
						// The same account, type and record keys are sent to every adaptor that
						// processes.
						ESDocumentCustomerAccountEnquiry exportDoc = adp.getCustomerAccountRecord(keyCustomerAccountID, recordType, keyRecordID);

						if (exportDoc != null && exportDoc.resultStatus == 1)
						{
							if (useFirstReturn)
							{
								outDoc = exportDoc;
								useFirstReturn = false;
							}
							// Only the list matching recordType is filled, and a null array on the
							// returned document is skipped instead of appended.
							if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE)
							{
								if (exportDoc.invoiceRecords != null) invoiceRecords.AddRange(exportDoc.invoiceRecords);
							}else if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE)
							{
								if (exportDoc.orderSaleRecords != null) orderSaleRecords.AddRange(exportDoc.orderSaleRecords);
							}else if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER)
							{
								if (exportDoc.backOrderRecords != null) backOrderRecords.AddRange(exportDoc.backOrderRecords);
							}else if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT)
							{
								if (exportDoc.creditRecords != null) creditRecords.AddRange(exportDoc.creditRecords);
							}else if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT)
							{
								if (exportDoc.paymentRecords != null) paymentRecords.AddRange(exportDoc.paymentRecords);
							}
							else if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_TYPE_QUOTE)
							{
								if (exportDoc.quoteRecords != null) quoteRecords.AddRange(exportDoc.quoteRecords);
							}
							

							String configDataFields;
							if (exportDoc.configs.TryGetValue("dataFields", out configDataFields))
							{
								String[] fields = configDataFields.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
								for (int i = 0; i < fields.Length; i++)
								{
									if (!dataFields.Contains(fields[i])) dataFields.Add(fields[i]);
								}
							}

						}
						else
						{
							// A failed or null document becomes the result and ends the walk, as
							// in the other exports.
							outDoc = exportDoc;
							doRoute = false;
						}
					}
					//Do routing if required
					if (doRoute && (mappingRoute.routingMethod == AdaptorDataMappingRoute.ROUTING_METHOD_ROUTE || mappingRoute.routingMethod == AdaptorDataMappingRoute.ROUTING_METHOD_PROCESS_AND_ROUTE))
					{
						ConnectorLibrary.Adaptor newAdaptor = ConnectorLibrary.ConnectorHostConfig.tryGetAdaptor(mappingRoute.routingConnectorAdaptorID);
						if (newAdaptor != null && (newAdaptor.connectorAdaptorID != adaptor.connectorAdaptorID) && !visitedAdaptor.Contains(newAdaptor.connectorAdaptorID))
						{
							adp = newAdaptor;
							visitedAdaptor.Add(adp.connectorAdaptorID);
						}
						else
						{
							doRoute = false;
						}
					}
					else
					{
						doRoute = false;
					}
				}

				// Cycle cap shared with the other exports.
				loopCount++;
				if (loopCount > MAX_ADAPTOR_ROUTING_CYCLES) doRoute = false;
			}

			//Return needs to be based on the pirmary adaptor
			if (outDoc != null && outDoc.resultStatus == 1 && loopCount > 1)
			{
				// Every record array on the result is replaced by its merged list, so arrays for
				// types that were not requested become empty.
				outDoc.backOrderRecords = backOrderRecords.ToArray();
				outDoc.creditRecords = creditRecords.ToArray();
				outDoc.invoiceRecords = invoiceRecords.ToArray();
				outDoc.orderSaleRecords = orderSaleRecords.ToArray();
				outDoc.paymentRecords = paymentRecords.ToArray();
				outDoc.transactionRecords = transactionRecords.ToArray();
				outDoc.quoteRecords = quoteRecords.ToArray();

				// totalDataRecords counts only the list for the requested type; for example two
				// adaptors returning 2 and 5 invoice lines give 7.
				if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE)
				{
					outDoc.totalDataRecords = invoiceRecords.Count;
				}
				else if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE)
				{
					outDoc.totalDataRecords = orderSaleRecords.Count;
				}
				else if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER)
				{
					outDoc.totalDataRecords = backOrderRecords.Count;
				}
				else if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT)
				{
					outDoc.totalDataRecords = creditRecords.Count;
				}
				else if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT)
				{
					outDoc.totalDataRecords = paymentRecords.Count;
				}
				else if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_TYPE_QUOTE)
				{
					outDoc.totalDataRecords = quoteRecords.Count;
				}

				// Unlike the other exports, dataFields is written back only when the result
				// already has a configs dictionary containing that key; otherwise the configs are
				// left as they are.
				if (outDoc.configs != null && outDoc.configs.ContainsKey("dataFields")) outDoc.configs["dataFields"] = String.Join(",", dataFields.ToArray());
			}

			// Same three possible results as the other exports.
			return outDoc;
		}


	}
}
