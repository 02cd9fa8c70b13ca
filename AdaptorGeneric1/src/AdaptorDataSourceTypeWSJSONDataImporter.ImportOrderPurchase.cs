/*
 * Builds the request bodies that push one purchase order record to a web-service data source, then
 * sends or writes them. The record is serialised to JSON and stored in the shared request
 * parameters. Tax, delivery, attribute value and attribute profile templates are filled first,
 * innermost outward, and each finished child text is spliced into its parent's placeholder. The
 * order template receives the finished lines, surcharges and payments last. The order text is then
 * split into one or more requests; each is evaluated, optionally converted to XML, and written to
 * a local file or sent over HTTP, with paging values passed forward between requests.
 */
using EcommerceStandardsDocuments;
using ConnectorLibrary;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AdaptorGeneric1
{
	public partial class AdaptorDataSourceTypeWSJSONDataImporter
	{
		/// <summary>
		/// Returns an ESDocument whose resultStatus and message describe the outcome. Exceptions
		/// raised inside the main try block become a status rather than escaping to the caller. A
		/// child mapping contributes only if it is non-null, its data source is of the web-service
		/// JSON type, and it has the same adaptorDataSourceID as orderPurchaseImport; otherwise its
		/// placeholder ends up empty. orderPurchaseImport must be non-null and its data source must
		/// cast to AdaptorDataSourceWSJSON, otherwise the catch reports an incorrect-configuration
		/// status. dataSourceSessionID replaces the session hook in every template before that
		/// template is evaluated.
		/// </summary>
		public static ESDocument importOrderPurchase(
			AdaptorGeneric1 adaptor,
			ESDRecordOrderPurchase esRecordPurchasesOrder,
			AdaptorDataMapping orderPurchaseImport,
			AdaptorDataMapping orderPurchaseImportLine,
			AdaptorDataMapping orderPurchaseImportLineText,
			AdaptorDataMapping orderPurchaseImportLineTax,
			AdaptorDataMapping orderPurchaseImportLineAttribute,
			AdaptorDataMapping orderPurchaseImportLineAttributeProfile,
			AdaptorDataMapping orderPurchaseImportPayment,
			AdaptorDataMapping orderPurchaseImportProductDelivery,
			AdaptorDataMapping orderPurchaseImportSurcharge,
			AdaptorDataMapping orderPurchaseImportSurchargeTax,
			String dataSourceSessionID
		)
		{
			// The document starts with the message returned by setDataImportMessage. That message
			// stays unless the send loop, a failure path or the final success check overwrites it,
			// so when no request runs and resultSet stays false, this initial document is what the
			// caller receives.
			ESDocument esdOrderPurchaseExportResult = new ESDocument(
				3,
				Adaptor.setDataImportMessage(
					adaptor.CONNECTOR_INTERNAL_NAME,
					adaptor.CONNECTOR_EXTERNAL_NAME,
					"Order Purchase",
					105,
					"",
					DATA_SOURCE_INTERNAL_NAME
				)
			);

			// resultSet becomes true in only three places: a successful write to a local file, a
			// successful web request that is the last one, or a skip on the last of two or more
			// requests. It is read once, after the try/catch, where a true value forces the
			// success status and message.
			bool resultSet = false;
			// importFieldsCommon is reused in turn by the product line, text line, surcharge,
			// payment and order-header stages. Every stage clears it after its substitution, so
			// the header stage starts with an empty list. A stage that did not clear it would
			// leave its entries in front of the next template's entries, and those would win the
			// substitution.
			List<DataMappingImportField> importFieldsCommon = new List<DataMappingImportField>();
			// Each child collection has its own list, and each list is cleared at the end of every
			// item. As a result, a list only ever holds the entries of the item currently being
			// filled, and filling a child never touches the parent's list.
			List<DataMappingImportField> importFieldsOrderPurchaseLineTax           = new List<DataMappingImportField>();
			List<DataMappingImportField> importFieldsOrderPurchaseSurchargeTax      = new List<DataMappingImportField>();
			List<DataMappingImportField> importFieldsOrderPurchaseProductDelivery   = new List<DataMappingImportField>();
			List<DataMappingImportField> importFieldsOrderPurchaseLineAttributeProfile = new List<DataMappingImportField>();
			List<DataMappingImportField> importFieldsOrderPurchaseLineAttribute     = new List<DataMappingImportField>();

			// These accumulators hold the text that the order template receives through {lines},
			// {surcharges} and {payments}. They stay empty when the matching mapping is missing or
			// lives on another data source, and in that case the placeholder is replaced with
			// nothing.
			String importDataSerializedLines   = "";
			String importDataSerializedSurches = "";
			String importDataSerializedPayment = "";

			WebResultHTTPResponse webResultHTTPResponse = new WebResultHTTPResponse(
				10,
				"Unable to upload the ESD data to the data source."
			);
			// parameters is the JSON object passed to every evaluateJSONExpression call below. It
			// receives the whole order record before any template is evaluated, and the paging
			// keys before the send loop, so both are present for every evaluation.
			JToken parameters = UtilsDataParserWebServiceJSON.getRequestParams();
			// Fragments of one collection are joined with a comma, as between JSON array elements.
			// For a CSV data source the separator is empty, so three tax fragments a, b and c join
			// to abc instead of a,b,c.
			String lineItemSeperator = ",";

			// Everything from the cast through the send loop runs inside this try. A failed cast,
			// a null mapping, a null lineType, an exception from the evaluator or an XML
			// conversion error therefore all end in the catch at the bottom instead of reaching
			// the caller.
			try
			{
				// The cast requires the header mapping's data source to be an
				// AdaptorDataSourceWSJSON. If the mapping is null or the type differs, this line
				// throws, and the outer catch records an incorrect-configuration status before
				// anything is built.
				AdaptorDataSourceWSJSON dataSourceConnector = (AdaptorDataSourceWSJSON)orderPurchaseImport.adaptorDataSource;
				// This ID is compared against every child mapping's adaptorDataSourceID. A child
				// mapping configured on a different data source is skipped entirely rather than
				// sent separately.
				int dataSourceConnectorID = orderPurchaseImport.adaptorDataSource.adaptorDataSourceID;
				// The comparison is case-sensitive, so only the exact value CSV drops the
				// separator; later the exact value XML likewise triggers the conversion.
				if (dataSourceConnector.dataSourceDataType == "CSV")
				{
					lineItemSeperator = "";
				}

				#region SET ESD DATA INTO PARAMETERS

				// Populate does not carry the Ignore flag, so members holding default values are
				// still written. Together with NullValueHandling.Include, members of the record
				// are written even when they are null or default, so queries such as lines[*] meet
				// a key with a null value rather than a missing key.
				JsonSerializer jsonESD = new JsonSerializer();
				jsonESD.DefaultValueHandling = DefaultValueHandling.Populate;
				jsonESD.NullValueHandling = NullValueHandling.Include;
				// jsonOrderRecord is used in two ways: as the token the header fields are read
				// from, and as the root for the lines, surcharges and payments queries. Storing it
				// under orderRecord also puts the whole order into parameters, which every
				// evaluation below receives.
				JToken jsonOrderRecord = JToken.FromObject(esRecordPurchasesOrder, jsonESD);
				parameters["orderRecord"] = jsonOrderRecord;

				#endregion SET ESD DATA INTO PARAMETERS

				#region GENERATE ORDER PURCHASE LINE DATA FOR IMPORT
				/*
				 * Generate the import message for the purchase order lines
				 */

				if (orderPurchaseImportLine != null || orderPurchaseImportLineText != null)
				{
					// The return value is discarded here and in the other progress calls that
					// follow, so those calls matter only for their side effects. Only the initial
					// call and the calls on the error paths set the document's message.
					Adaptor.setDataImportMessage(
						adaptor.CONNECTOR_INTERNAL_NAME,
						adaptor.CONNECTOR_EXTERNAL_NAME,
						"Order Purchase",
						108,
						"Generating JSON data for purchase order lines.",
						DATA_SOURCE_INTERNAL_NAME
					);

					// Each level keeps two counters. The Master counter is 1-based and fills the
					// Number entries; the other is 0-based, fills the Index entries and is passed
					// to the evaluator as the item index. Both advance for every line, whether
					// product or text, and even for lines no mapping handles, so the third element
					// of lines always gets lineNumber 3 and lineIndex 2.
					int lineIndexMasterLine = 0;
					int lineIndexLine = -1;

					// SelectTokens with lines[*] yields the array elements in order. That order
					// must match esRecordPurchasesOrder.lines, because the type tests below index
					// the object list with the same counter. If lines is null in the token, the
					// query yields nothing and no line fragment is built.
					var purchaseOrderLines = jsonOrderRecord.SelectTokens("lines[*]");
					foreach (JToken purchaseOrderLine in purchaseOrderLines)
					{
						lineIndexMasterLine += 1;
						// lineIndexLine also indexes esRecordPurchasesOrder.lines for the two
						// lineType tests below. Any line whose lineType, upper-cased, is not TEXT
						// takes the product path; TEXT in any casing takes the text path. A null
						// lineType throws on ToUpper and ends the whole import through the outer
						// catch.
						lineIndexLine += 1;

						//
						// Generated order purchase line XML data
						//
						if (esRecordPurchasesOrder.lines[lineIndexLine].lineType.ToUpper() != "TEXT" &&
							orderPurchaseImportLine != null &&
							orderPurchaseImportLine.adaptorDataSource != null &&
							orderPurchaseImportLine.adaptorDataSource.dataSourceTypeID == DATA_SOURCE_TYPE_WEB_SERVICE_JSON &&
							orderPurchaseImportLine.adaptorDataSource.adaptorDataSourceID == dataSourceConnectorID
						)
						{
							//
							// Generated order purchase line tax XML data
							//
							String importSerializedPurchaseOrderLineTax = "";
							// Tax fragments are built before the line itself because the finished
							// tax text is substituted into the line template's {taxes}
							// placeholder. When the tax mapping is absent or on another data
							// source, the string stays empty and {taxes} is simply removed.
							if (orderPurchaseImportLineTax != null &&
								orderPurchaseImportLineTax.adaptorDataSource != null &&
								orderPurchaseImportLineTax.adaptorDataSource.dataSourceTypeID == DATA_SOURCE_TYPE_WEB_SERVICE_JSON &&
								orderPurchaseImportLineTax.adaptorDataSource.adaptorDataSourceID == dataSourceConnectorID)
							{
								// Tax counters restart for every line, so taxes are numbered 1, 2
								// and so on within their own line. The lineNumber and lineIndex
								// entries below carry the parent line's position rather than the
								// tax's.
								int lineIndexLineTaxMaster = 0;
								int lineIndexLineTax = -1;

								var purchaseOrderLineTaxes = purchaseOrderLine.SelectTokens("taxes[*]");
								foreach (JToken purchaseOrderLineTax in purchaseOrderLineTaxes)
								{
									lineIndexLineTaxMaster += 1;
									lineIndexLineTax += 1;
									importFieldsOrderPurchaseLineTax.Add(
										new DataMappingImportField("lineNumber", lineIndexLineTaxMaster)
									);
									importFieldsOrderPurchaseLineTax.Add(
										new DataMappingImportField("taxLineIndex", lineIndexLineTax)
									);
									importFieldsOrderPurchaseLineTax.Add(
										new DataMappingImportField("lineNumber", lineIndexMasterLine)
									);
									// This entry fills {lineIndex} in a tax template with the
									// parent line's 0-based position; the tax's own 0-based
									// position goes under taxLineIndex.
									importFieldsOrderPurchaseLineTax.Add(
										new DataMappingImportField("lineIndex", lineIndexLine)
									);

									// Each call passes the helper a field name, a content-type
									// constant, a default string (empty here), the list by ref,
									// the tax mapping, the tax token and the tax's index. The
									// entries left in the list afterwards are exactly what the
									// replace loop below substitutes into the tax template.
									addDataRecordFieldToImportFieldList(
										"keyPurchaseOrderID",
										DATA_CONTENT_TYPE_STRING,
										"",
										ref importFieldsOrderPurchaseLineTax,
										orderPurchaseImportLineTax,
										purchaseOrderLineTax,
										lineIndexLineTax
									);

									addDataRecordFieldToImportFieldList(
										"keyPurchaseOrderLineID",
										DATA_CONTENT_TYPE_STRING,
										"",
										ref importFieldsOrderPurchaseLineTax,
										orderPurchaseImportLineTax,
										purchaseOrderLineTax,
										lineIndexLineTax
									);

									addDataRecordFieldToImportFieldList(
										"keyTaxcodeID",
										DATA_CONTENT_TYPE_STRING,
										"",
										ref importFieldsOrderPurchaseLineTax,
										orderPurchaseImportLineTax,
										purchaseOrderLineTax,
										lineIndexLineTax
									);

									addDataRecordFieldToImportFieldList(
										"taxcode",
										DATA_CONTENT_TYPE_STRING,
										"",
										ref importFieldsOrderPurchaseLineTax,
										orderPurchaseImportLineTax,
										purchaseOrderLineTax,
										lineIndexLineTax
									);

									addDataRecordFieldToImportFieldList(
										"taxcodeLabel",
										DATA_CONTENT_TYPE_STRING,
										"",
										ref importFieldsOrderPurchaseLineTax,
										orderPurchaseImportLineTax,
										purchaseOrderLineTax,
										lineIndexLineTax
									);

									// Apart from the field name, the only thing that differs
									// between these otherwise identical calls is the content type:
									// taxRate, quantity and the price fields pass
									// DATA_CONTENT_TYPE_DECIMAL, while codes, labels and language
									// pass the string type.
									addDataRecordFieldToImportFieldList(
										"taxRate",
										DATA_CONTENT_TYPE_DECIMAL,
										"",
										ref importFieldsOrderPurchaseLineTax,
										orderPurchaseImportLineTax,
										purchaseOrderLineTax,
										lineIndexLineTax
									);

									addDataRecordFieldToImportFieldList(
										"language",
										DATA_CONTENT_TYPE_STRING,
										"",
										ref importFieldsOrderPurchaseLineTax,
										orderPurchaseImportLineTax,
										purchaseOrderLineTax,
										lineIndexLineTax
									);

									addDataRecordFieldToImportFieldList(
										"quantity",
										DATA_CONTENT_TYPE_DECIMAL,
										"",
										ref importFieldsOrderPurchaseLineTax,
										orderPurchaseImportLineTax,
										purchaseOrderLineTax,
										lineIndexLineTax
									);

									addDataRecordFieldToImportFieldList(
										"priceTax",
										DATA_CONTENT_TYPE_DECIMAL,
										"",
										ref importFieldsOrderPurchaseLineTax,
										orderPurchaseImportLineTax,
										purchaseOrderLineTax,
										lineIndexLineTax
									);

									addDataRecordFieldToImportFieldList(
										"priceTotalTax",
										DATA_CONTENT_TYPE_DECIMAL,
										"",
										ref importFieldsOrderPurchaseLineTax,
										orderPurchaseImportLineTax,
										purchaseOrderLineTax,
										lineIndexLineTax
									);

									// For taxes, internalID is passed as a string with an empty
									// default. Product lines, text lines, surcharges and payments
									// pass it as an integer with default 0.
									addDataRecordFieldToImportFieldList(
										"internalID",
										DATA_CONTENT_TYPE_STRING,
										"",
										ref importFieldsOrderPurchaseLineTax,
										orderPurchaseImportLineTax,
										purchaseOrderLineTax,
										lineIndexLineTax
									);

									// sourceContent is the tax mapping's template. Each {name} in
									// it is replaced with the ToString of the matching entry's
									// value. A placeholder with no entry is left as written and
									// reaches the evaluator unchanged.
									String orderPurchaseLineTaxContent = orderPurchaseImportLineTax.sourceContent;
									foreach (DataMappingImportField dataMappingImportFieldLineTax in importFieldsOrderPurchaseLineTax)
									{
										orderPurchaseLineTaxContent = orderPurchaseLineTaxContent.Replace(
											"{" + dataMappingImportFieldLineTax.sourceFieldName + "}",
											dataMappingImportFieldLineTax.destinationFieldValue.ToString()
										);
									}

									// Each tax fragment is filled in this order: field
									// placeholders, then the session hook, then
									// evaluateJSONExpression with parameters and this tax's
									// 0-based index. The separator is added only when that index
									// is above 0, so two taxes give first,second with no leading
									// comma.
									importSerializedPurchaseOrderLineTax += (lineIndexLineTax > 0 ? lineItemSeperator : "") +
										UtilsDataParserWebServiceJSON.evaluateJSONExpression(
											orderPurchaseLineTaxContent.Replace(
												DATA_SOURCE_SESSION_HOOK_NAME,
												dataSourceSessionID
											),
											parameters,
											lineIndexLineTax,
											0,
											1
										);
									// Clearing here keeps the next tax from seeing this tax's
									// entries. Since the first matching entry consumes a
									// placeholder, stale entries left at the front of the list
									// would fill the next tax's template with this tax's values.
									importFieldsOrderPurchaseLineTax.Clear();
								}
							}
							//
							// Generated order purchase line product delivery XML data
							//
							String importSerializedPurchaseOrderLineProduceDelivery = "";
							// Product deliveries follow the same build-then-embed pattern as
							// taxes. Their joined text ends up in the line template's
							// {productDeliveries} placeholder, or the placeholder becomes empty if
							// the delivery mapping does not qualify.
							if (orderPurchaseImportProductDelivery != null &&
								orderPurchaseImportProductDelivery.adaptorDataSource != null &&
								orderPurchaseImportProductDelivery.adaptorDataSource.dataSourceTypeID == DATA_SOURCE_TYPE_WEB_SERVICE_JSON &&
								orderPurchaseImportProductDelivery.adaptorDataSource.adaptorDataSourceID == dataSourceConnectorID)
							{
								int lineIndexLineDeliveryMaster = 0;
								int lineIndexLineDelivery = -1;

								var purchaseOrderLineProductDeliveries = purchaseOrderLine.SelectTokens("productDeliveries[*]");
								foreach (JToken purchaseOrderLineProductDelivery in purchaseOrderLineProductDeliveries)
								{
									lineIndexLineDeliveryMaster += 1;
									lineIndexLineDelivery += 1;
									// A delivery's own position uses the deliveryLineNumber and
									// deliveryLineIndex names, while lineNumber and lineIndex
									// carry the parent line, so a delivery template can refer to
									// both without a name clash.
									importFieldsOrderPurchaseProductDelivery.Add(
										new DataMappingImportField("deliveryLineNumber", lineIndexLineDeliveryMaster)
									);
									importFieldsOrderPurchaseProductDelivery.Add(
										new DataMappingImportField("deliveryLineIndex", lineIndexLineDelivery)
									);
									importFieldsOrderPurchaseProductDelivery.Add(
										new DataMappingImportField("lineNumber", lineIndexMasterLine)
									);
									importFieldsOrderPurchaseProductDelivery.Add(
										new DataMappingImportField("lineIndex", lineIndexLine)
									);

									addDataRecordFieldToImportFieldList(
										"keyPurchaseOrderID",
										DATA_CONTENT_TYPE_STRING,
										"",
										ref importFieldsOrderPurchaseProductDelivery,
										orderPurchaseImportProductDelivery,
										purchaseOrderLineProductDelivery,
										lineIndexLineDelivery
									);

									addDataRecordFieldToImportFieldList(
										"keyPurchaseOrderLineID",
										DATA_CONTENT_TYPE_STRING,
										"",
										ref importFieldsOrderPurchaseProductDelivery,
										orderPurchaseImportProductDelivery,
										purchaseOrderLineProductDelivery,
										lineIndexLineDelivery
									);

									addDataRecordFieldToImportFieldList(
										"quantity",
										DATA_CONTENT_TYPE_DECIMAL,
										"",
										ref importFieldsOrderPurchaseProductDelivery,
										orderPurchaseImportProductDelivery,
										purchaseOrderLineProductDelivery,
										lineIndexLineDelivery
									);

									addDataRecordFieldToImportFieldList(
										"deliveryDate",
										DATA_CONTENT_TYPE_STRING,
										"",
										ref importFieldsOrderPurchaseProductDelivery,
										orderPurchaseImportProductDelivery,
										purchaseOrderLineProductDelivery,
										lineIndexLineDelivery
									);

									addDataRecordFieldToImportFieldList(
										"invoiceCode",
										DATA_CONTENT_TYPE_STRING,
										"",
										ref importFieldsOrderPurchaseProductDelivery,
										orderPurchaseImportProductDelivery,
										purchaseOrderLineProductDelivery,
										lineIndexLineDelivery
									);

									addDataRecordFieldToImportFieldList(
										"invoiceLineCode",
										DATA_CONTENT_TYPE_STRING,
										"",
										ref importFieldsOrderPurchaseProductDelivery,
										orderPurchaseImportProductDelivery,
										purchaseOrderLineProductDelivery,
										lineIndexLineDelivery
									);

									addDataRecordFieldToImportFieldList(
										"deliveryCode",
										DATA_CONTENT_TYPE_STRING,
										"",
										ref importFieldsOrderPurchaseProductDelivery,
										orderPurchaseImportProductDelivery,
										purchaseOrderLineProductDelivery,
										lineIndexLineDelivery
									);

									addDataRecordFieldToImportFieldList(
										"deliveryLineCode",
										DATA_CONTENT_TYPE_STRING,
										"",
										ref importFieldsOrderPurchaseProductDelivery,
										orderPurchaseImportProductDelivery,
										purchaseOrderLineProductDelivery,
										lineIndexLineDelivery
									);

									addDataRecordFieldToImportFieldList(
										"internalID",
										DATA_CONTENT_TYPE_STRING,
										"",
										ref importFieldsOrderPurchaseProductDelivery,
										orderPurchaseImportProductDelivery,
										purchaseOrderLineProductDelivery,
										lineIndexLineDelivery
									);

									String orderPurchaseLineProductDeliveryContent = orderPurchaseImportProductDelivery.sourceContent;
									foreach (DataMappingImportField dataMappingImportFieldLineDelivery in importFieldsOrderPurchaseProductDelivery)
									{
										orderPurchaseLineProductDeliveryContent = orderPurchaseLineProductDeliveryContent.Replace(
											"{" + dataMappingImportFieldLineDelivery.sourceFieldName + "}",
											dataMappingImportFieldLineDelivery.destinationFieldValue.ToString()
										);
									}

									// The session hook is replaced after the field values have
									// been substituted. A field value that happens to contain the
									// hook text therefore also receives the session ID.
									importSerializedPurchaseOrderLineProduceDelivery += (lineIndexLineDelivery > 0 ? lineItemSeperator : "") +
										UtilsDataParserWebServiceJSON.evaluateJSONExpression(
											orderPurchaseLineProductDeliveryContent.Replace(
												DATA_SOURCE_SESSION_HOOK_NAME,
												dataSourceSessionID
											),
											parameters,
											lineIndexLineDelivery,
											0,
											1
										);
									importFieldsOrderPurchaseProductDelivery.Clear();
								}
							}
							//
							// Generated order purchase line attribute XML data
							//
							String importSerializedPurchaseOrderLineAttributeSet = "";

							// Attributes nest two levels deep: each profile in the line's
							// attributes array carries its own values array. Values are built only
							// inside a qualifying profile mapping, so a value mapping without a
							// profile mapping produces no output at all.
							if (orderPurchaseImportLineAttributeProfile != null &&
								orderPurchaseImportLineAttributeProfile.adaptorDataSource != null &&
								orderPurchaseImportLineAttributeProfile.adaptorDataSource.dataSourceTypeID == DATA_SOURCE_TYPE_WEB_SERVICE_JSON &&
								orderPurchaseImportLineAttributeProfile.adaptorDataSource.adaptorDataSourceID == dataSourceConnectorID
							)
							{
								// Profile counters restart for every line, and value counters
								// restart for every profile. For example, the second value of the
								// third profile gets attributeLineNumber 2 and
								// attributeProfileLineNumber 3.
								int lineIndexLineAttributeProfileMaster = 0;
								int lineIndexLineAttributeProfile = -1;

								var purchaseOrderLineAttributeProfiles = purchaseOrderLine.SelectTokens("attributes[*]");
								foreach (JToken purchaseOrderLineAttributeProfile in purchaseOrderLineAttributeProfiles)
								{
									lineIndexLineAttributeProfileMaster += 1;
									lineIndexLineAttributeProfile += 1;

									// This string is declared inside the profile loop, so each
									// profile's {values} holds only its own values. If it were
									// declared outside the loop, earlier profiles' values would be
									// carried into later profiles.
									String importSerializedPurchaseOrderLineAttributeValue = "";
									if (orderPurchaseImportLineAttribute != null &&
										orderPurchaseImportLineAttribute.adaptorDataSource != null &&
										orderPurchaseImportLineAttribute.adaptorDataSource.dataSourceTypeID == DATA_SOURCE_TYPE_WEB_SERVICE_JSON &&
										orderPurchaseImportLineAttribute.adaptorDataSource.adaptorDataSourceID == dataSourceConnectorID
									)
									{
										int lineIndexLineAttributeMaster = 0;
										int lineIndexLineAttribute = -1;

										// values[*] is queried on the profile token, not on the
										// line, so only values nested under this profile are
										// visited.
										var purchaseOrderLineAttributes = purchaseOrderLineAttributeProfile.SelectTokens("values[*]");
										foreach (JToken purchaseOrderLineAttribute in purchaseOrderLineAttributes)
										{
											lineIndexLineAttributeMaster += 1;
											lineIndexLineAttribute += 1;

											// Value fragments get six positional entries: their
											// own position, the enclosing profile's and the
											// line's, so a value template can address all three
											// levels.
											importFieldsOrderPurchaseLineAttribute.Add(
												new DataMappingImportField("attributeProfileLineNumber", lineIndexLineAttributeProfileMaster)
											);
											importFieldsOrderPurchaseLineAttribute.Add(
												new DataMappingImportField("attributeProfileLineIndex", lineIndexLineAttributeProfile)
											);
											importFieldsOrderPurchaseLineAttribute.Add(
												new DataMappingImportField("attributeLineNumber", lineIndexLineAttributeMaster)
											);
											importFieldsOrderPurchaseLineAttribute.Add(
												new DataMappingImportField("attributeLineIndex", lineIndexLineAttribute)
											);
											importFieldsOrderPurchaseLineAttribute.Add(
												new DataMappingImportField("lineNumber", lineIndexMasterLine)
											);
											importFieldsOrderPurchaseLineAttribute.Add(
												new DataMappingImportField("lineIndex", lineIndexLine)
											);

											addDataRecordFieldToImportFieldList(
												"keyPurchaseOrderID",
												DATA_CONTENT_TYPE_STRING,
												"",
												ref importFieldsOrderPurchaseLineAttribute,
												orderPurchaseImportLineAttribute,
												purchaseOrderLineAttribute,
												lineIndexLineAttribute
											);

											addDataRecordFieldToImportFieldList(
												"keyPurchaseOrderLineID",
												DATA_CONTENT_TYPE_STRING,
												"",
												ref importFieldsOrderPurchaseLineAttribute,
												orderPurchaseImportLineAttribute,
												purchaseOrderLineAttribute,
												lineIndexLineAttribute
											);

											// The value token is the source even for profile-level
											// keys such as keyAttributeProfileID and
											// keyPurchaseOrderLineAttributeProfileID, so the
											// helper looks them up on each value, not on the
											// enclosing profile.
											addDataRecordFieldToImportFieldList(
												"keyAttributeProfileID",
												DATA_CONTENT_TYPE_STRING,
												"",
												ref importFieldsOrderPurchaseLineAttribute,
												orderPurchaseImportLineAttribute,
												purchaseOrderLineAttribute,
												lineIndexLineAttribute
											);

											addDataRecordFieldToImportFieldList(
												"keyPurchaseOrderLineAttributeProfileID",
												DATA_CONTENT_TYPE_STRING,
												"",
												ref importFieldsOrderPurchaseLineAttribute,
												orderPurchaseImportLineAttribute,
												purchaseOrderLineAttribute,
												lineIndexLineAttribute
											);

											addDataRecordFieldToImportFieldList(
												"keyAttributeID",
												DATA_CONTENT_TYPE_STRING,
												"",
												ref importFieldsOrderPurchaseLineAttribute,
												orderPurchaseImportLineAttribute,
												purchaseOrderLineAttribute,
												lineIndexLineAttribute
											);

											addDataRecordFieldToImportFieldList(
												"attributeCode",
												DATA_CONTENT_TYPE_STRING,
												"",
												ref importFieldsOrderPurchaseLineAttribute,
												orderPurchaseImportLineAttribute,
												purchaseOrderLineAttribute,
												lineIndexLineAttribute
											);

											addDataRecordFieldToImportFieldList(
												"attributeName",
												DATA_CONTENT_TYPE_STRING,
												"",
												ref importFieldsOrderPurchaseLineAttribute,
												orderPurchaseImportLineAttribute,
												purchaseOrderLineAttribute,
												lineIndexLineAttribute
											);

											addDataRecordFieldToImportFieldList(
												"attributeValue",
												DATA_CONTENT_TYPE_STRING,
												"",
												ref importFieldsOrderPurchaseLineAttribute,
												orderPurchaseImportLineAttribute,
												purchaseOrderLineAttribute,
												lineIndexLineAttribute
											);

											addDataRecordFieldToImportFieldList(
												"internalID",
												DATA_CONTENT_TYPE_STRING,
												"",
												ref importFieldsOrderPurchaseLineAttribute,
												orderPurchaseImportLineAttribute,
												purchaseOrderLineAttribute,
												lineIndexLineAttribute
											);

											String orderPurchaseLineAttributeValueContent = orderPurchaseImportLineAttribute.sourceContent;
											foreach (DataMappingImportField dataMappingImportFieldLineAttribute in importFieldsOrderPurchaseLineAttribute)
											{
												orderPurchaseLineAttributeValueContent = orderPurchaseLineAttributeValueContent.Replace(
													"{" + dataMappingImportFieldLineAttribute.sourceFieldName + "}",
													dataMappingImportFieldLineAttribute.destinationFieldValue.ToString()
												);
											}

											// Values are joined per profile. Because
											// lineIndexLineAttribute restarts at -1 for each
											// profile, the first value of every profile gets no
											// leading separator.
											importSerializedPurchaseOrderLineAttributeValue += (lineIndexLineAttribute > 0 ? lineItemSeperator : "") +
												UtilsDataParserWebServiceJSON.evaluateJSONExpression(
													orderPurchaseLineAttributeValueContent.Replace(
														DATA_SOURCE_SESSION_HOOK_NAME,
														dataSourceSessionID
													),
													parameters,
													lineIndexLineAttribute,
													0,
													1
												);
											importFieldsOrderPurchaseLineAttribute.Clear();
										}
									}
									//
									// Generated order purchase line attribute profile XML data
									//
									importFieldsOrderPurchaseLineAttributeProfile.Add(
										new DataMappingImportField("attributeProfileLineNumber", lineIndexLineAttributeProfileMaster)
									);
									// The profile's own entries are added only after its values
									// are finished, so this list holds nothing from the values
									// stage. This block runs even when the value mapping does not
									// qualify; in that case {values} becomes an empty string.
									importFieldsOrderPurchaseLineAttributeProfile.Add(
										new DataMappingImportField("attributeProfileLineIndex", lineIndexLineAttributeProfile)
									);
									importFieldsOrderPurchaseLineAttributeProfile.Add(
										new DataMappingImportField("lineNumber", lineIndexMasterLine)
									);
									importFieldsOrderPurchaseLineAttributeProfile.Add(
										new DataMappingImportField("lineIndex", lineIndexLine)
									);

									addDataRecordFieldToImportFieldList(
										"keyPurchaseOrderID",
										DATA_CONTENT_TYPE_STRING,
										"",
										ref importFieldsOrderPurchaseLineAttributeProfile,
										orderPurchaseImportLineAttributeProfile,
										purchaseOrderLineAttributeProfile,
										lineIndexLineAttributeProfile
									);

									addDataRecordFieldToImportFieldList(
										"keyPurchaseOrderLineID",
										DATA_CONTENT_TYPE_STRING,
										"",
										ref importFieldsOrderPurchaseLineAttributeProfile,
										orderPurchaseImportLineAttributeProfile,
										purchaseOrderLineAttributeProfile,
										lineIndexLineAttributeProfile
									);

									addDataRecordFieldToImportFieldList(
										"keyAttributeProfileID",
										DATA_CONTENT_TYPE_STRING,
										"",
										ref importFieldsOrderPurchaseLineAttributeProfile,
										orderPurchaseImportLineAttributeProfile,
										purchaseOrderLineAttributeProfile,
										lineIndexLineAttributeProfile
									);

									addDataRecordFieldToImportFieldList(
										"profileCode",
										DATA_CONTENT_TYPE_STRING,
										"",
										ref importFieldsOrderPurchaseLineAttributeProfile,
										orderPurchaseImportLineAttributeProfile,
										purchaseOrderLineAttributeProfile,
										lineIndexLineAttributeProfile
									);

									addDataRecordFieldToImportFieldList(
										"profileName",
										DATA_CONTENT_TYPE_STRING,
										"",
										ref importFieldsOrderPurchaseLineAttributeProfile,
										orderPurchaseImportLineAttributeProfile,
										purchaseOrderLineAttributeProfile,
										lineIndexLineAttributeProfile
									);

									addDataRecordFieldToImportFieldList(
										"internalID",
										DATA_CONTENT_TYPE_STRING,
										"",
										ref importFieldsOrderPurchaseLineAttributeProfile,
										orderPurchaseImportLineAttributeProfile,
										purchaseOrderLineAttributeProfile,
										lineIndexLineAttributeProfile
									);

									String orderPurchaseLineAttributeProfileContent = orderPurchaseImportLineAttributeProfile.sourceContent;
									foreach (DataMappingImportField dataMappingImportFieldLineAttributeProfile in importFieldsOrderPurchaseLineAttributeProfile)
									{
										orderPurchaseLineAttributeProfileContent = orderPurchaseLineAttributeProfileContent.Replace(
											"{" + dataMappingImportFieldLineAttributeProfile.sourceFieldName + "}",
											dataMappingImportFieldLineAttributeProfile.destinationFieldValue.ToString()
										);
									}

									// {values} is replaced after the field loop, so the value
									// fragments go in as finished text and none of the profile's
									// fields can substitute into them.
									orderPurchaseLineAttributeProfileContent = orderPurchaseLineAttributeProfileContent.Replace(
										"{values}",
										importSerializedPurchaseOrderLineAttributeValue
									);

									// Each profile fragment is evaluated with its filled-in values
									// inside it, then appended to the attribute set that the line
									// template later receives as {attributes}.
									importSerializedPurchaseOrderLineAttributeSet += (lineIndexLineAttributeProfile > 0 ? lineItemSeperator : "") +
										UtilsDataParserWebServiceJSON.evaluateJSONExpression(
											orderPurchaseLineAttributeProfileContent.Replace(
												DATA_SOURCE_SESSION_HOOK_NAME,
												dataSourceSessionID
											),
											parameters,
											lineIndexLineAttributeProfile,
											0,
											1
										);

									// The profile list is cleared for the next profile.
									// importFieldsCommon is still empty at this point, because the
									// line's own entries are added only after all children are
									// built.
									importFieldsOrderPurchaseLineAttributeProfile.Clear();
								}
							}
							//
							// Generated order purchase line XML data
							//
							importFieldsCommon.Add(
								new DataMappingImportField("lineNumber", lineIndexMasterLine)
							);
							// The line's own entries go in last, after taxes, deliveries and
							// attributes are finished, because importFieldsCommon is needed only
							// for the line template.
							importFieldsCommon.Add(
								new DataMappingImportField("lineIndex", lineIndexLine)
							);

							// Line fields are read from the line token with the line's 0-based
							// index, using the product line mapping rather than any child mapping.
							addDataRecordFieldToImportFieldList(
								"keyPurchaseOrderID",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"lineType",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"salesOrderLineCode",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"salesOrderLineNumber",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"locationCode",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"locationName",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"keyLocationID",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"UNSPSC",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"language",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"quantity",
								DATA_CONTENT_TYPE_DECIMAL,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"priceExTax",
								DATA_CONTENT_TYPE_DECIMAL,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"priceIncTax",
								DATA_CONTENT_TYPE_DECIMAL,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"priceTax",
								DATA_CONTENT_TYPE_DECIMAL,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"priceUndiscountedExTax",
								DATA_CONTENT_TYPE_DECIMAL,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"priceUndiscountedIncTax",
								DATA_CONTENT_TYPE_DECIMAL,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"priceUndiscountedTax",
								DATA_CONTENT_TYPE_DECIMAL,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"priceTotalExTax",
								DATA_CONTENT_TYPE_DECIMAL,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"priceTotalIncTax",
								DATA_CONTENT_TYPE_DECIMAL,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"priceTotalTax",
								DATA_CONTENT_TYPE_DECIMAL,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"priceTotalUndiscountedExTax",
								DATA_CONTENT_TYPE_DECIMAL,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"priceTotalUndiscountedIncTax",
								DATA_CONTENT_TYPE_DECIMAL,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"priceTotalUndiscountedTax",
								DATA_CONTENT_TYPE_DECIMAL,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"isPriceFree",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"entitySetPrice",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"keySellUnitID",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"sellUnitBaseQuantity",
								DATA_CONTENT_TYPE_DECIMAL,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"unitName",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"priceReferenceCode",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"priceReferenceType",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"isKitted",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"kittedProductSetPrice",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"isReserved",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"keyProductID",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"productCode",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"productName",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"productDescription",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"salesOrderProductCode",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"width",
								DATA_CONTENT_TYPE_DECIMAL,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"height",
								DATA_CONTENT_TYPE_DECIMAL,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"depth",
								DATA_CONTENT_TYPE_DECIMAL,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"volume",
								DATA_CONTENT_TYPE_DECIMAL,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"weight",
								DATA_CONTENT_TYPE_DECIMAL,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"widthUnitMeasureCode",
								DATA_CONTENT_TYPE_DECIMAL,
								"0",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"heightUnitMeasureCode",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"depthUnitMeasureCode",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"volumeUnitMeasureCode",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"weightUnitMeasureCode",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"keyDownloadID",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"downloadCode",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"downloadName",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"downloadDescription",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"salesOrderDownloadCode",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"keyLabourID",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"labourCode",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"labourName",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"labourDescription",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"salesOrderLabourCode",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"supplierItemCode",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon, orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							// internalID is the only product line field passed as an integer; its
							// default is 0 instead of an empty string.
							addDataRecordFieldToImportFieldList(
								"internalID",
								DATA_CONTENT_TYPE_INT,
								"0",
								ref importFieldsCommon,
								orderPurchaseImportLine,
								purchaseOrderLine,
								lineIndexLine
							);

							// Entries are applied in the order they were added, and each one
							// replaces every occurrence of its {name}. Once a placeholder is
							// filled, a later entry with the same name has nothing left to
							// replace.
							String importDataSerializedLineContent = orderPurchaseImportLine.sourceContent;
							foreach (DataMappingImportField dataMappingImportField in importFieldsCommon)
							{
								importDataSerializedLineContent = importDataSerializedLineContent.Replace(
									"{" + dataMappingImportField.sourceFieldName + "}",
									dataMappingImportField.destinationFieldValue.ToString()
								);
							}

							// The child texts are spliced in only after the line's own fields, so
							// any {name} text inside a child fragment is not overwritten by the
							// line's values. A child whose mapping did not qualify contributes an
							// empty string here.
							importDataSerializedLineContent = importDataSerializedLineContent
								.Replace("{taxes}", importSerializedPurchaseOrderLineTax)
								.Replace("{productDeliveries}", importSerializedPurchaseOrderLineProduceDelivery)
								.Replace("{attributes}", importSerializedPurchaseOrderLineAttributeSet);

							// A separator goes before every fragment but the first one output.
							// The child fragments inserted above
							// were already evaluated once and are evaluated again as part of this
							// line's text.
							importDataSerializedLines += (importDataSerializedLines.Length > 0 ? lineItemSeperator : "") +
								UtilsDataParserWebServiceJSON.evaluateJSONExpression(
									importDataSerializedLineContent.Replace(
										DATA_SOURCE_SESSION_HOOK_NAME,
										dataSourceSessionID
									),
									parameters,
									lineIndexLine,
									0,
									1
								);

							// The test on the accumulated length matters here because a line can
							// produce nothing. Take lines TEXT then PRODUCT with no text mapping:
							// the first line outputs nothing, and the product line has index 1 but
							// gets no leading comma because the accumulator is still empty.
							importFieldsCommon.Clear();
						}

						//
						// Generated order purchase line text XML data
						//
						if (esRecordPurchasesOrder.lines[lineIndexLine].lineType.ToUpper() == "TEXT" &&
							orderPurchaseImportLineText != null &&
							orderPurchaseImportLineText.adaptorDataSource != null &&
							orderPurchaseImportLineText.adaptorDataSource.dataSourceTypeID == DATA_SOURCE_TYPE_WEB_SERVICE_JSON &&
							orderPurchaseImportLineText.adaptorDataSource.adaptorDataSourceID == dataSourceConnectorID
						)
						{
							// Text lines use the line text mapping and the same importFieldsCommon
							// list, which the product branch left empty. The text path builds no
							// taxes, deliveries or attributes of its own.
							importFieldsCommon.Add(
								new DataMappingImportField("lineNumber", lineIndexMasterLine)
							);
							importFieldsCommon.Add(
								new DataMappingImportField("lineIndex", lineIndexLine)
							);

							addDataRecordFieldToImportFieldList(
								"keyPurchaseOrderID",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"lineType",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"salesOrderLineCode",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"salesOrderLineNumber",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"locationCode",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"locationName",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"keyLocationID",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"UNSPSC",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"language",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"quantity",
								DATA_CONTENT_TYPE_DECIMAL,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"priceExTax",
								DATA_CONTENT_TYPE_DECIMAL,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"priceIncTax",
								DATA_CONTENT_TYPE_DECIMAL,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"priceTax",
								DATA_CONTENT_TYPE_DECIMAL,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"priceUndiscountedExTax",
								DATA_CONTENT_TYPE_DECIMAL,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"priceUndiscountedIncTax",
								DATA_CONTENT_TYPE_DECIMAL,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"priceUndiscountedTax",
								DATA_CONTENT_TYPE_DECIMAL,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"priceTotalExTax",
								DATA_CONTENT_TYPE_DECIMAL,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"priceTotalIncTax",
								DATA_CONTENT_TYPE_DECIMAL,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"priceTotalTax",
								DATA_CONTENT_TYPE_DECIMAL,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"priceTotalUndiscountedExTax",
								DATA_CONTENT_TYPE_DECIMAL,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"priceTotalUndiscountedIncTax",
								DATA_CONTENT_TYPE_DECIMAL,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine, lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"priceTotalUndiscountedTax",
								DATA_CONTENT_TYPE_DECIMAL,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"isPriceFree",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"entitySetPrice",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"keySellUnitID",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"sellUnitBaseQuantity",
								DATA_CONTENT_TYPE_DECIMAL,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"unitName",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList("priceReferenceCode",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"priceReferenceType",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"isKitted",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"kittedProductSetPrice",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"isReserved",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"keyProductID",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"productCode",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"productName",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"productDescription",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"salesOrderProductCode",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"width",
								DATA_CONTENT_TYPE_DECIMAL,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"height",
								DATA_CONTENT_TYPE_DECIMAL,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"depth",
								DATA_CONTENT_TYPE_DECIMAL,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"volume",
								DATA_CONTENT_TYPE_DECIMAL,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"weight",
								DATA_CONTENT_TYPE_DECIMAL,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"widthUnitMeasureCode",
								DATA_CONTENT_TYPE_DECIMAL,
								"0",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"heightUnitMeasureCode",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"depthUnitMeasureCode",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"volumeUnitMeasureCode",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"weightUnitMeasureCode",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"keyDownloadID",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"downloadCode",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"downloadName",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"downloadDescription",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"salesOrderDownloadCode",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"keyLabourID",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"labourCode",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"labourName",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"labourDescription",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"salesOrderLabourCode",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							// textDescription is requested only on the text path. A
							// {textDescription} placeholder in a product line template therefore
							// has no entry and stays as written.
							addDataRecordFieldToImportFieldList(
								"textDescription",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"supplierItemCode",
								DATA_CONTENT_TYPE_STRING,
								"",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							addDataRecordFieldToImportFieldList(
								"internalID",
								DATA_CONTENT_TYPE_INT,
								"0",
								ref importFieldsCommon,
								orderPurchaseImportLineText,
								purchaseOrderLine,
								lineIndexLine
							);

							// Only field placeholders are filled in the text template. {taxes},
							// {productDeliveries} and {attributes} are not replaced on this path,
							// so any of them left in the text template reach the evaluator as
							// written.
							String importDataSerializedLineContentText = orderPurchaseImportLineText.sourceContent;
							foreach (DataMappingImportField dataMappingImportField in importFieldsCommon)
							{
								importDataSerializedLineContentText = importDataSerializedLineContentText.Replace(
									"{" + dataMappingImportField.sourceFieldName + "}",
									dataMappingImportField.destinationFieldValue.ToString()
								);
							}

							// Text line fragments share the lines output and the same separator
							// rule.
							importDataSerializedLines += (importDataSerializedLines.Length > 0 ? lineItemSeperator : "") +
								UtilsDataParserWebServiceJSON.evaluateJSONExpression(
									importDataSerializedLineContentText.Replace(
										DATA_SOURCE_SESSION_HOOK_NAME,
										dataSourceSessionID
									),
									parameters,
									lineIndexLine,
									0,
									1
								);

							// The shared list is cleared again so the next line, or the surcharge
							// stage after the loop, starts empty.
							importFieldsCommon.Clear();
						}
					}
				}

				#endregion GENERATE ORDER PURCHASE LINE DATA FOR IMPORT

				#region GENERATE ORDER PURCHASE SURCHARGE DATA FOR IMPORT
				/*
				 * Generate the import message for the purchase order surchares
				 */

				if (orderPurchaseImportSurcharge != null &&
					orderPurchaseImportSurcharge.adaptorDataSource != null &&
					orderPurchaseImportSurcharge.adaptorDataSource.dataSourceTypeID == DATA_SOURCE_TYPE_WEB_SERVICE_JSON &&
					orderPurchaseImportSurcharge.adaptorDataSource.adaptorDataSourceID == dataSourceConnectorID
				)
				{
					// The surcharge stage runs only when the surcharge mapping itself qualifies; a
					// qualifying surcharge tax mapping is not enough on its own.
					Adaptor.setDataImportMessage(
						adaptor.CONNECTOR_INTERNAL_NAME,
						adaptor.CONNECTOR_EXTERNAL_NAME,
						"Order Purchase",
						108,
						"Generating JSON data for purchase order surcharges.",
						DATA_SOURCE_INTERNAL_NAME
					);

					int lineIndexMasterSurchargeLine = 0;
					int lineIndexSurchargeLine = -1;

					// Surcharges are read from the record's surcharges array, independently of
					// lines. Their counters start fresh, so surcharge numbering begins at 1
					// whatever the line count.
					var purchasePaymentSurcharges = jsonOrderRecord.SelectTokens("surcharges[*]");
					foreach (JToken purchasePaymentSurcharge in purchasePaymentSurcharges)
					{
						lineIndexMasterSurchargeLine += 1;
						lineIndexSurchargeLine += 1;

						// Surcharge taxes are rebuilt for every surcharge and end up in that
						// surcharge's {taxes} placeholder. They are empty when the tax mapping
						// does not qualify.
						String importSerializedPurchaseOrderSurchargeTax = "";
						if (orderPurchaseImportSurchargeTax != null &&
							orderPurchaseImportSurchargeTax.adaptorDataSource != null &&
							orderPurchaseImportSurchargeTax.adaptorDataSource.dataSourceTypeID == DATA_SOURCE_TYPE_WEB_SERVICE_JSON &&
							orderPurchaseImportSurchargeTax.adaptorDataSource.adaptorDataSourceID == dataSourceConnectorID
						)
						{
							int lineIndexMasterSurchargeTaxLine = 0;
							int lineIndexSurchargeTaxLine = -1;

							var purchasePaymentSurchargeTaxes = purchasePaymentSurcharge.SelectTokens("taxes[*]");
							foreach (JToken purchasePaymentSurchargeTax in purchasePaymentSurchargeTaxes)
							{
								lineIndexMasterSurchargeTaxLine += 1;
								lineIndexSurchargeTaxLine += 1;

								// Surcharge tax entries give their own position as
								// taxSurchargeLineNumber and taxSurchargeLineIndex, and the parent
								// surcharge's position as surchargeLineNumber and
								// surchargeLineIndex, rather than using the lineNumber and
								// lineIndex names.
								importFieldsOrderPurchaseSurchargeTax.Add(
									new DataMappingImportField("taxSurchargeLineNumber", lineIndexMasterSurchargeTaxLine)
								);
								importFieldsOrderPurchaseSurchargeTax.Add(
									new DataMappingImportField("taxSurchargeLineIndex", lineIndexSurchargeTaxLine)
								);
								importFieldsOrderPurchaseSurchargeTax.Add(
									new DataMappingImportField("surchargeLineNumber", lineIndexMasterSurchargeLine)
								);
								importFieldsOrderPurchaseSurchargeTax.Add(
									new DataMappingImportField("surchargeLineIndex", lineIndexSurchargeLine)
								);

								// Surcharge tax fields come from the tax token under the
								// surcharge, with the tax's index and the surcharge tax mapping.
								addDataRecordFieldToImportFieldList(
									"keyPurchaseOrderID",
									DATA_CONTENT_TYPE_STRING,
									"",
									ref importFieldsOrderPurchaseSurchargeTax,
									orderPurchaseImportSurchargeTax,
									purchasePaymentSurchargeTax,
									lineIndexSurchargeTaxLine
								);

								addDataRecordFieldToImportFieldList(
									"keySurchargeID",
									DATA_CONTENT_TYPE_STRING,
									"",
									ref importFieldsOrderPurchaseSurchargeTax,
									orderPurchaseImportSurchargeTax,
									purchasePaymentSurchargeTax,
									lineIndexSurchargeTaxLine
								);

								addDataRecordFieldToImportFieldList(
									"keyTaxcodeID",
									DATA_CONTENT_TYPE_STRING,
									"",
									ref importFieldsOrderPurchaseSurchargeTax,
									orderPurchaseImportSurchargeTax,
									purchasePaymentSurchargeTax,
									lineIndexSurchargeTaxLine
								);

								addDataRecordFieldToImportFieldList(
									"taxcode",
									DATA_CONTENT_TYPE_STRING,
									"",
									ref importFieldsOrderPurchaseSurchargeTax,
									orderPurchaseImportSurchargeTax,
									purchasePaymentSurchargeTax,
									lineIndexSurchargeTaxLine
								);

								addDataRecordFieldToImportFieldList(
									"taxcodeLabel",
									DATA_CONTENT_TYPE_STRING,
									"",
									ref importFieldsOrderPurchaseSurchargeTax,
									orderPurchaseImportSurchargeTax,
									purchasePaymentSurchargeTax,
									lineIndexSurchargeTaxLine
								);

								addDataRecordFieldToImportFieldList(
									"taxRate",
									DATA_CONTENT_TYPE_DECIMAL,
									"",
									ref importFieldsOrderPurchaseSurchargeTax,
									orderPurchaseImportSurchargeTax,
									purchasePaymentSurchargeTax,
									lineIndexSurchargeTaxLine
								);

								addDataRecordFieldToImportFieldList(
									"language",
									DATA_CONTENT_TYPE_STRING,
									"",
									ref importFieldsOrderPurchaseSurchargeTax,
									orderPurchaseImportSurchargeTax,
									purchasePaymentSurchargeTax,
									lineIndexSurchargeTaxLine
								);

								addDataRecordFieldToImportFieldList(
									"quantity",
									DATA_CONTENT_TYPE_DECIMAL,
									"",
									ref importFieldsOrderPurchaseSurchargeTax,
									orderPurchaseImportSurchargeTax,
									purchasePaymentSurchargeTax,
									lineIndexSurchargeTaxLine
								);

								addDataRecordFieldToImportFieldList(
									"priceTax",
									DATA_CONTENT_TYPE_DECIMAL,
									"",
									ref importFieldsOrderPurchaseSurchargeTax,
									orderPurchaseImportSurchargeTax,
									purchasePaymentSurchargeTax,
									lineIndexSurchargeTaxLine
								);

								addDataRecordFieldToImportFieldList(
									"priceTotalTax",
									DATA_CONTENT_TYPE_DECIMAL,
									"",
									ref importFieldsOrderPurchaseSurchargeTax,
									orderPurchaseImportSurchargeTax,
									purchasePaymentSurchargeTax,
									lineIndexSurchargeTaxLine
								);

								addDataRecordFieldToImportFieldList(
									"internalID",
									DATA_CONTENT_TYPE_STRING,
									"",
									ref importFieldsOrderPurchaseSurchargeTax,
									orderPurchaseImportSurchargeTax,
									purchasePaymentSurchargeTax,
									lineIndexSurchargeTaxLine
								);

								String importPurchaseSurchargeTax = orderPurchaseImportSurchargeTax.sourceContent;
								foreach (DataMappingImportField dataMappingImportFieldTax in importFieldsOrderPurchaseSurchargeTax)
								{
									importPurchaseSurchargeTax = importPurchaseSurchargeTax.Replace(
										"{" + dataMappingImportFieldTax.sourceFieldName + "}",
										dataMappingImportFieldTax.destinationFieldValue.ToString()
									);
								}

								// Every tax yields a fragment, so testing the index gives exactly
								// one separator between neighbouring taxes of the same surcharge.
								importSerializedPurchaseOrderSurchargeTax += (lineIndexSurchargeTaxLine > 0 ? lineItemSeperator : "") +
									UtilsDataParserWebServiceJSON.evaluateJSONExpression(
										importPurchaseSurchargeTax.Replace(
											DATA_SOURCE_SESSION_HOOK_NAME,
											dataSourceSessionID
										),
										parameters,
										lineIndexSurchargeTaxLine,
										0,
										1
									);

								importFieldsOrderPurchaseSurchargeTax.Clear();
							}
						}

						// The surcharge's own position uses the generic lineNumber and lineIndex
						// names, the same names the lines and payments stages use.
						importFieldsCommon.Add(
							new DataMappingImportField("lineNumber", lineIndexMasterSurchargeLine)
						);
						importFieldsCommon.Add(
							new DataMappingImportField("lineIndex", lineIndexSurchargeLine)
						);

						addDataRecordFieldToImportFieldList(
							"keyPurchaseOrderID",
							DATA_CONTENT_TYPE_STRING,
							"",
							ref importFieldsCommon,
							orderPurchaseImportSurcharge,
							purchasePaymentSurcharge,
							lineIndexSurchargeLine
						);

						addDataRecordFieldToImportFieldList(
							"keySurchargeID",
							DATA_CONTENT_TYPE_STRING,
							"",
							ref importFieldsCommon,
							orderPurchaseImportSurcharge,
							purchasePaymentSurcharge,
							lineIndexSurchargeLine
						);

						addDataRecordFieldToImportFieldList(
							"surchargeCode",
							DATA_CONTENT_TYPE_STRING,
							"",
							ref importFieldsCommon,
							orderPurchaseImportSurcharge,
							purchasePaymentSurcharge,
							lineIndexSurchargeLine
						);

						addDataRecordFieldToImportFieldList(
							"surchargeLabel",
							DATA_CONTENT_TYPE_STRING,
							"",
							ref importFieldsCommon,
							orderPurchaseImportSurcharge,
							purchasePaymentSurcharge,
							lineIndexSurchargeLine
						);

						addDataRecordFieldToImportFieldList(
							"surchargeDescription",
							DATA_CONTENT_TYPE_STRING,
							"",
							ref importFieldsCommon,
							orderPurchaseImportSurcharge,
							purchasePaymentSurcharge,
							lineIndexSurchargeLine
						);

						addDataRecordFieldToImportFieldList(
							"language",
							DATA_CONTENT_TYPE_STRING,
							"",
							ref importFieldsCommon,
							orderPurchaseImportSurcharge,
							purchasePaymentSurcharge,
							lineIndexSurchargeLine
						);

						addDataRecordFieldToImportFieldList(
							"priceExTax",
							DATA_CONTENT_TYPE_DECIMAL,
							"",
							ref importFieldsCommon,
							orderPurchaseImportSurcharge,
							purchasePaymentSurcharge,
							lineIndexSurchargeLine
						);

						addDataRecordFieldToImportFieldList(
							"priceIncTax",
							DATA_CONTENT_TYPE_DECIMAL,
							"",
							ref importFieldsCommon,
							orderPurchaseImportSurcharge,
							purchasePaymentSurcharge,
							lineIndexSurchargeLine
						);

						addDataRecordFieldToImportFieldList(
							"priceTax",
							DATA_CONTENT_TYPE_DECIMAL,
							"",
							ref importFieldsCommon,
							orderPurchaseImportSurcharge,
							purchasePaymentSurcharge,
							lineIndexSurchargeLine
						);

						addDataRecordFieldToImportFieldList(
							"priceUndiscountedExTax",
							DATA_CONTENT_TYPE_DECIMAL,
							"",
							ref importFieldsCommon,
							orderPurchaseImportSurcharge,
							purchasePaymentSurcharge,
							lineIndexSurchargeLine
						);

						addDataRecordFieldToImportFieldList(
							"priceUndiscountedIncTax",
							DATA_CONTENT_TYPE_DECIMAL,
							"",
							ref importFieldsCommon,
							orderPurchaseImportSurcharge,
							purchasePaymentSurcharge,
							lineIndexSurchargeLine
						);

						addDataRecordFieldToImportFieldList(
							"priceUndiscountedTax",
							DATA_CONTENT_TYPE_DECIMAL,
							"",
							ref importFieldsCommon,
							orderPurchaseImportSurcharge,
							purchasePaymentSurcharge,
							lineIndexSurchargeLine
						);

						// Here the helper is asked for a surchargeLineNumber field of the
						// surcharge token. The surcharge's position is supplied only through the
						// lineNumber and lineIndex entries above.
						addDataRecordFieldToImportFieldList(
							"surchargeLineNumber",
							DATA_CONTENT_TYPE_STRING,
							"",
							ref importFieldsCommon,
							orderPurchaseImportSurcharge,
							purchasePaymentSurcharge,
							lineIndexSurchargeLine
						);

						// As for lines and payments, internalID is typed as an integer with
						// default 0.
						addDataRecordFieldToImportFieldList(
							"internalID",
							DATA_CONTENT_TYPE_INT,
							"0",
							ref importFieldsCommon,
							orderPurchaseImportSurcharge,
							purchasePaymentSurcharge,
							lineIndexSurchargeLine
						);

						String importSurchargeDataSerializedLine = orderPurchaseImportSurcharge.sourceContent;
						foreach (DataMappingImportField dataMappingImportField in importFieldsCommon)
						{
							importSurchargeDataSerializedLine = importSurchargeDataSerializedLine.Replace(
								"{" + dataMappingImportField.sourceFieldName + "}",
								dataMappingImportField.destinationFieldValue.ToString()
							);
						}

						// {taxes} is filled after the surcharge's fields, so the tax fragments go
						// in unchanged and are evaluated a second time as part of the surcharge
						// text.
						importSurchargeDataSerializedLine = importSurchargeDataSerializedLine.Replace(
							"{taxes}",
							importSerializedPurchaseOrderSurchargeTax
						);

						// Every surcharge in the array yields a fragment. Testing the index
						// instead of the accumulated length therefore still places exactly one
						// separator between neighbours.
						importDataSerializedSurches += (lineIndexSurchargeLine > 0 ? lineItemSeperator : "") +
							UtilsDataParserWebServiceJSON.evaluateJSONExpression(
								importSurchargeDataSerializedLine.Replace(
									DATA_SOURCE_SESSION_HOOK_NAME,
									dataSourceSessionID
								),
								parameters,
								lineIndexSurchargeLine,
								0,
								1
							);

						// Clearing here leaves importFieldsCommon empty for the payment stage and
						// for the order header.
						importFieldsCommon.Clear();
					}
				}


				#endregion GENERATE ORDER PURCHASE SURCHARGE DATA FOR IMPORT

				#region GENERATE ORDER PURCHASE PAYMENT DATA FOR IMPORT
				/*
				 * Generate the import message for the purchase order payments
				 */
				if (orderPurchaseImportPayment != null &&
					orderPurchaseImportPayment.adaptorDataSource != null &&
					orderPurchaseImportPayment.adaptorDataSource.dataSourceTypeID == DATA_SOURCE_TYPE_WEB_SERVICE_JSON &&
					orderPurchaseImportPayment.adaptorDataSource.adaptorDataSourceID == dataSourceConnectorID
				)
				{
					Adaptor.setDataImportMessage(
						adaptor.CONNECTOR_INTERNAL_NAME,
						adaptor.CONNECTOR_EXTERNAL_NAME,
						"Order Purchase",
						108,
						"Generating JSON data for purchase order payments.",
						DATA_SOURCE_INTERNAL_NAME
					);

					// Payments have no child collections. Each payment becomes a single fragment,
					// filled from its own token and appended to the {payments} text.
					int lineIndexMasterPaymentLine = 0;
					int lineIndexPaymentLine = -1;

					var purchaseOrderPayments = jsonOrderRecord.SelectTokens("payments[*]");
					foreach (JToken purchaseOrderPayment in purchaseOrderPayments)
					{
						lineIndexMasterPaymentLine += 1;
						lineIndexPaymentLine += 1;

						// Payment position uses lineNumber and lineIndex, counted from 1 and 0
						// within the payments array.
						importFieldsCommon.Add(
							new DataMappingImportField("lineNumber", lineIndexMasterPaymentLine)
						);
						importFieldsCommon.Add(
							new DataMappingImportField("lineIndex", lineIndexPaymentLine)
						);

						addDataRecordFieldToImportFieldList(
							"keyPurchaseOrderID",
							DATA_CONTENT_TYPE_STRING,
							"",
							ref importFieldsCommon,
							orderPurchaseImportPayment,
							purchaseOrderPayment,
							lineIndexPaymentLine
						);

						addDataRecordFieldToImportFieldList(
							"paymentMethod",
							DATA_CONTENT_TYPE_STRING,
							"",
							ref importFieldsCommon,
							orderPurchaseImportPayment,
							purchaseOrderPayment,
							lineIndexPaymentLine
						);

						// paymentAmount is the only payment field passed as a decimal; the other
						// payment fields except internalID are strings with empty defaults.
						addDataRecordFieldToImportFieldList(
							"paymentAmount",
							DATA_CONTENT_TYPE_DECIMAL,
							"",
							ref importFieldsCommon,
							orderPurchaseImportPayment,
							purchaseOrderPayment,
							lineIndexPaymentLine
						);

						addDataRecordFieldToImportFieldList(
							"paymentReceipt",
							DATA_CONTENT_TYPE_STRING,
							"",
							ref importFieldsCommon,
							orderPurchaseImportPayment,
							purchaseOrderPayment,
							lineIndexPaymentLine
						);

						addDataRecordFieldToImportFieldList(
							"paymentProprietaryCode",
							DATA_CONTENT_TYPE_STRING,
							"",
							ref importFieldsCommon,
							orderPurchaseImportPayment,
							purchaseOrderPayment,
							lineIndexPaymentLine
						);

						addDataRecordFieldToImportFieldList(
							"internalID",
							DATA_CONTENT_TYPE_INT,
							"0",
							ref importFieldsCommon,
							orderPurchaseImportPayment,
							purchaseOrderPayment,
							lineIndexPaymentLine
						);

						String importPaymentDataSerializedLine = orderPurchaseImportPayment.sourceContent;
						foreach (DataMappingImportField dataMappingImportField in importFieldsCommon)
						{
							importPaymentDataSerializedLine = importPaymentDataSerializedLine.Replace(
								"{" + dataMappingImportField.sourceFieldName + "}",
								dataMappingImportField.destinationFieldValue.ToString()
							);
						}

						// The separator depends on the index, as for surcharges; every payment
						// outputs a fragment, so an index above 0 always means an earlier payment
						// was output.
						importDataSerializedPayment += (lineIndexPaymentLine > 0 ? lineItemSeperator : "") +
							UtilsDataParserWebServiceJSON.evaluateJSONExpression(
								importPaymentDataSerializedLine.Replace(
									DATA_SOURCE_SESSION_HOOK_NAME,
									dataSourceSessionID
								),
								parameters,
								lineIndexPaymentLine,
								0,
								1
							);

						// This last clear is what lets the header stage below begin with an empty
						// list.
						importFieldsCommon.Clear();
					}
				}

				#endregion GENERATE ORDER PURCHASE PAYMENT DATA FOR IMPORT

				Adaptor.setDataImportMessage(
					adaptor.CONNECTOR_INTERNAL_NAME,
					adaptor.CONNECTOR_EXTERNAL_NAME,
					"Order Purchase",
					108,
					"Generating JSON data for the purchase order.",
					DATA_SOURCE_INTERNAL_NAME
				);

				#region GENERATE PURCHASE ORDER DATA FOR IMPORT

				// Header fields are read from the whole serialized record with index 0. This stage
				// adds no positional entries of its own, so any {lineNumber} or {lineIndex} in the
				// order template has no matching entry here.
				addDataRecordFieldToImportFieldList(
					"internalID",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"keyPurchaseOrderID",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"purchaseOrderCode",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"purchaseOrderNumber",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"keySupplierAccountID",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"supplierAccountCode",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"supplierAccountName",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"sentDate",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"processedDate",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"dispatchedDate",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"receivedDate",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"modifiedDate",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"createdDate",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"eCommerceUserID",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"eCommerceSystemID",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"eCommerceUserName",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"keyPurchaserID",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"purchaserCode",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"purchaserName",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"purchaserIndividual",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"supplierEntity",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"supplierPersonName",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"supplierOrgName",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"supplierAuthorityNumbers",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport, 
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"supplierAuthorityNumberLabels",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"supplierAuthorityNumberTypes",
					DATA_CONTENT_TYPE_INT,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"currencyISOCode",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"keyPaymentTypeID",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"paymentStatus",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"paymentMethod",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"paymentProprietaryCode",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"paymentReceipt",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				// paymentAmount is the only header field with a non-empty default, 0.
				addDataRecordFieldToImportFieldList(
					"paymentAmount",
					DATA_CONTENT_TYPE_DECIMAL,
					"0",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"salesOrderNumber",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"purchaserSystemID",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"purchaserSystemName",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"purchaserSystemCode",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"sellerSystemID",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"sellerSystemName",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"sellerSystemCode",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"invoiceNumbers",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"deliveryDescription",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"deliveryContact",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"deliveryOrgName",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"deliveryEmail",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"deliveryPhone",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"deliveryFax",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"deliveryAddress1",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"deliveryAddress2",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"deliveryAddress3",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"deliveryPostcode",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"deliveryRegionName",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"deliveryCountryName",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"deliveryCountryCodeISO2",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"deliveryCountryCodeISO3",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"deliveryPurchaseOrderCode",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"billingDescription",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"billingContact",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"billingOrgName",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"billingEmail",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"billingPhone",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"billingFax",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"billingAddress1",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"billingAddress2",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"billingAddress3",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"billingPostcode",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"billingRegionName",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"billingCountryName",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"billingCountryCodeISO2",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"billingCountryCodeISO3",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"email",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				// The totals are read from the record as stored. Nothing here recomputes them from
				// the lines, surcharges or payments built above, so they are passed on exactly as
				// the record holds them.
				addDataRecordFieldToImportFieldList(
					"totalLines",
					DATA_CONTENT_TYPE_INT,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"totalProducts",
					DATA_CONTENT_TYPE_INT,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"totalLabour",
					DATA_CONTENT_TYPE_INT,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"totalDownloads",
					DATA_CONTENT_TYPE_INT,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"totalPriceExTax",
					DATA_CONTENT_TYPE_DECIMAL,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"totalPriceIncTax",
					DATA_CONTENT_TYPE_DECIMAL,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"totalTax",
					DATA_CONTENT_TYPE_DECIMAL,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"totalWeight",
					DATA_CONTENT_TYPE_DECIMAL,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"totalVolume",
					DATA_CONTENT_TYPE_DECIMAL,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"totalSurchargeItems",
					DATA_CONTENT_TYPE_DECIMAL,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"totalSurchargeExTax",
					DATA_CONTENT_TYPE_DECIMAL,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"totalSurchargeIncTax",
					DATA_CONTENT_TYPE_DECIMAL,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"totalSurchargeTax",
					DATA_CONTENT_TYPE_DECIMAL,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"totalPriceUndiscountedExTax",
					DATA_CONTENT_TYPE_DECIMAL,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"totalPriceUndiscountedIncTax",
					DATA_CONTENT_TYPE_DECIMAL,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"totalPriceUndiscountedTax",
					DATA_CONTENT_TYPE_DECIMAL,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"instructions",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"freightCarrierCode",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"freightCarrierName",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"freightSystemRefCode",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"freightCarrierConsignCode",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"freightCarrierTrackingCode",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"freightCarrierServiceCode",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"freightCarrierAccountCode",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"isDropship",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"keyLocationID",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"locationCode",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"locationName",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"isMultiLocation",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"externalKeyLocationID",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"externalLocationCode",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"externalLocationName",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"shippingMethod",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"accountDiscountRate",
					DATA_CONTENT_TYPE_DECIMAL,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"accountTerritory",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"isProductsDelivered",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"totalVolumeMeasureCode",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				addDataRecordFieldToImportFieldList(
					"totalWeightMeasureCode",
					DATA_CONTENT_TYPE_STRING,
					"",
					ref importFieldsCommon,
					orderPurchaseImport,
					jsonOrderRecord, 0
				);

				#endregion GENERATE PURCHASE ORDER DATA FOR IMPORT

				// The order template uses the same substitution rule as the child templates, and
				// importFieldsCommon now holds only header entries. The session hook is not
				// replaced here; that happens per request inside the loop below.
				String importDataSerializedOrderPurchase = orderPurchaseImport.sourceContent;
				foreach (DataMappingImportField dataMappingImportField in importFieldsCommon)
				{
					importDataSerializedOrderPurchase = importDataSerializedOrderPurchase.Replace(
						"{" + dataMappingImportField.sourceFieldName + "}",
						dataMappingImportField.destinationFieldValue.ToString()
					);
				}

				// {lines}, {surcharges} and {payments} are replaced after the header fields, so
				// the fragment text goes in unchanged. Each fragment was already evaluated once
				// with its item index. A collection whose mapping did not qualify contributes an
				// empty string.
				importDataSerializedOrderPurchase = importDataSerializedOrderPurchase
					.Replace("{lines}", importDataSerializedLines)
					.Replace("{surcharges}", importDataSerializedSurches)
					.Replace("{payments}", importDataSerializedPayment);
				// The order text is not evaluated as a whole. getDataImportRequests turns it into
				// an array with one element per request, and each element is evaluated separately
				// inside the loop with that request's number.
				String[] dataImportRequestContents = getDataImportRequests(importDataSerializedOrderPurchase);

				// The header mapping's headers, location, result and intervalField texts are
				// turned into arrays the same way, and all five arrays count toward the number of
				// iterations.
				String[] dataImportRequestHeadersContents = getDataImportRequests(orderPurchaseImport.sourceHeaders);
				String[] dataImportRequestURILocationContents = getDataImportRequests(orderPurchaseImport.sourceURILocation);
				String[] dataImportRequestResults = getDataImportRequests(orderPurchaseImport.sourceResult);
				String[] dataImportRequestMessage = getDataImportRequests(orderPurchaseImport.intervalField);

				/*
				 * Work out how many iterations we're going to need to loop round for
				 * each of the data source requests mapped for a purchase order
				 */
				List<int> itemsList = new List<int>()
				{
					dataImportRequestContents.Length,
					dataImportRequestHeadersContents.Length,
					dataImportRequestURILocationContents.Length,
					dataImportRequestResults.Length,
					dataImportRequestMessage.Length
				};
				// iterations is the length of the longest of the five arrays. Two header blocks
				// with a single body therefore still yield two iterations, and that one body is
				// sent twice.
				int iterations = itemsList.Max();

				//
				// Initialize the page scripting variables
				//
				parameters["pageIdentifier"] = "";
				// Before request 1 the paging keys are empty, page 1 and index 0. After a
				// successful request that is not the last, they take that request's ID and number.
				// With three requests, request 2 sees pageNumber 1 and pageIdentifierPage1 set to
				// request 1's ID, and request 3 sees pageNumber 2 and pageIdentifierPage2.
				parameters["pageIdentifierPage1"] = "";
				parameters["pageNumber"] = 1;
				parameters["pageIndex"] = 0;

				// The full order text is logged before any request is evaluated, so the log shows
				// the text prior to request splitting and session hook replacement.
				Adaptor.setDataImportMessage(
					adaptor.CONNECTOR_INTERNAL_NAME,
					adaptor.CONNECTOR_EXTERNAL_NAME,
					"Order Purchase",
					108,
					"Total Data Imports To Be Made: " + iterations +
						"\n\nGenerated Raw JSON Data:\n\n" + importDataSerializedOrderPurchase,
					DATA_SOURCE_INTERNAL_NAME
				);

				// Requests are numbered from 1, and this number is passed to the evaluator and to
				// importDataIntoWebService.
				for (int index = 1; index <= iterations; ++index)
				{
					// Each array is indexed by the 1-based request number, and an array shorter
					// than iterations repeats its last element. With three bodies and one
					// location, requests 1 to 3 use bodies 0, 1 and 2 and location 0 each time.
					// Trim strips whitespace around each element.
					String dataImportURI = dataImportRequestContents[index <= dataImportRequestContents.Length ? index - 1 : dataImportRequestContents.Length - 1].Trim();
					String dataImportHeaders = dataImportRequestHeadersContents[index <= dataImportRequestHeadersContents.Length ? index - 1 : dataImportRequestHeadersContents.Length - 1].Trim();
					String dataImportLocation = dataImportRequestURILocationContents[index <= dataImportRequestURILocationContents.Length ? index - 1 : dataImportRequestURILocationContents.Length - 1].Trim();
					String dataImportResult = dataImportRequestResults[index <= dataImportRequestResults.Length ? index - 1 : dataImportRequestResults.Length - 1].Trim();
					String dataImportMessage = dataImportRequestMessage[index <= dataImportRequestMessage.Length ? index - 1 : dataImportRequestMessage.Length - 1].Trim();

					// The body element gets the session hook replaced and is then evaluated with
					// the current parameters and this request's number. It therefore sees any
					// paging values stored by the previous successful request.
					String dataImportContent = UtilsDataParserWebServiceJSON.evaluateJSONExpression(
						dataImportURI.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID),
						parameters,
						0,
						0,
						index
					);

					// The parameters are logged after the body has been evaluated, so the log
					// shows the values this request was built with.
					Adaptor.setDataImportMessage(
						adaptor.CONNECTOR_INTERNAL_NAME,
						adaptor.CONNECTOR_EXTERNAL_NAME,
						"Order Purchase",
						108,
						"JSON Request Parameters:\n\n" + parameters.ToString(),
						DATA_SOURCE_INTERNAL_NAME
					);

					//
					// Skip this current request if we're being asked to by one of the scripts
					//
					if (dataImportContent.Trim() == "==DATA-REQUEST-SKIP==")
					{
						// A skip counts as success only when it is the last request and there were
						// at least two. With three requests, a skipped third request sets
						// resultSet. A single request that is skipped leaves it false, so the
						// initial document is returned. Skipped requests never update the paging
						// values.
						if (index >= iterations && index != 1)
						{
							resultSet = true;
						}
						Adaptor.setDataImportMessage(
							adaptor.CONNECTOR_INTERNAL_NAME,
							adaptor.CONNECTOR_EXTERNAL_NAME,
							"Order Purchase",
							108,
							"Skipping request since body contains skip command. Page number: " + index,
							DATA_SOURCE_INTERNAL_NAME
						);
						// The loop moves on without converting, sending or writing anything for
						// this request.
						continue;
					}

					Adaptor.setDataImportMessage(
						adaptor.CONNECTOR_INTERNAL_NAME,
						adaptor.CONNECTOR_EXTERNAL_NAME,
						"Order Purchase",
						108,
						"Generated JSON Data:\n\n" + dataImportContent,
						DATA_SOURCE_INTERNAL_NAME
					);

					// Conversion happens only for the exact data type XML. All templates are still
					// written as JSON, and only the final body is changed.
					if (dataSourceConnector.dataSourceDataType == "XML")
					{
						Adaptor.setDataImportMessage(
							adaptor.CONNECTOR_INTERNAL_NAME,
							adaptor.CONNECTOR_EXTERNAL_NAME,
							"Order Purchase",
							108,
							"Attempting to covert JSON data to XML",
							DATA_SOURCE_INTERNAL_NAME
						);
						// DateParseHandling.None keeps date-like strings as their exact text. With
						// the default setting, Json.NET would parse them into DateTime while
						// reading, and the XML text could come out reformatted.
						JsonSerializerSettings jsonLDSerializerSettings = new JsonSerializerSettings()
						{
							Converters = { new Newtonsoft.Json.Converters.XmlNodeConverter() },
							DateParseHandling = DateParseHandling.None,
						};

						// For an XmlDocument target, the XmlNodeConverter needs a JSON object with
						// a single top-level property to use as the root element. Other shapes
						// make it throw, and the outer catch turns that into an
						// incorrect-configuration status.
						var converted = JsonConvert.DeserializeObject<System.Xml.XmlDocument>(dataImportContent, jsonLDSerializerSettings);
						dataImportContent = converted.OuterXml;

						Adaptor.setDataImportMessage(
							adaptor.CONNECTOR_INTERNAL_NAME,
							adaptor.CONNECTOR_EXTERNAL_NAME,
							"Order Purchase",
							108,
							"Generated XML Data: \n\n" + dataImportContent,
							DATA_SOURCE_INTERNAL_NAME
						);
					}

					// The target is built from the connector's protocol, its address and this
					// request's location element, with the session hook replaced. It is evaluated
					// with the same parameters and request number as the body.
					String dataImportLocationURI = UtilsDataParserWebServiceJSON.evaluateJSONExpression(
						dataSourceConnector.dataSourceHTTPProtocol +
							dataSourceConnector.dataSourceAddress +
							dataImportLocation.Replace(DATA_SOURCE_SESSION_HOOK_NAME, dataSourceSessionID),
						parameters,
						0,
						0,
						index
					);

					// This test uses Contains, so the marker anywhere in the evaluated location
					// skips the request; the body, by contrast, must trim to exactly the marker.
					// Because this test runs after the XML conversion, a body that cannot be
					// converted fails the import even when its location would have been skipped.
					if (dataImportLocationURI.Contains("==DATA-REQUEST-SKIP=="))
					{
						if (index >= iterations && index != 1)
						{
							resultSet = true;
						}
						Adaptor.setDataImportMessage(
							adaptor.CONNECTOR_INTERNAL_NAME,
							adaptor.CONNECTOR_EXTERNAL_NAME,
							"Order Purchase",
							108,
							"Skipping request since request contains skip command. Page number: " + index,
							DATA_SOURCE_INTERNAL_NAME
						);
						continue;
					}

					// The local-file test looks at the start of the full evaluated location. That
					// string begins with dataSourceHTTPProtocol, so it is the connector's protocol
					// setting, or an evaluation that rewrites the start, that selects file output
					// over HTTP.
					if (dataImportLocationURI.StartsWith(URL_PROTOCOL_LOCAL_FILE_SUFFIX))
					{
						// {#} is replaced with the record's internalID after the prefix is
						// removed, and after evaluation, so the evaluator sees the literal {#}. A
						// location containing it yields one file per order.
						dataImportLocationURI = dataImportLocationURI
							.Substring(URL_PROTOCOL_LOCAL_FILE_SUFFIX.Length)
							.Replace("{#}", esRecordPurchasesOrder.internalID);

						Adaptor.setDataImportMessage(
								adaptor.CONNECTOR_INTERNAL_NAME,
								adaptor.CONNECTOR_EXTERNAL_NAME,
								"Order Purchase",
								108,
								"Attempting to write data to a file: " + dataImportLocationURI,
								DATA_SOURCE_INTERNAL_NAME
							);

						try
						{
							// WriteAllText creates the file or overwrites an existing one. If two
							// requests resolve to the same path, only the last body written
							// remains.
							File.WriteAllText(dataImportLocationURI, dataImportContent);
							// Unlike the web path, every successful file write sets resultSet, not
							// only the last one. Paging values are not updated after a file write.
							resultSet = true;
						}
						catch (Exception e)
						{
							esdOrderPurchaseExportResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
							esdOrderPurchaseExportResult.message = Adaptor.setDataImportMessage(
								adaptor.CONNECTOR_INTERNAL_NAME,
								adaptor.CONNECTOR_EXTERNAL_NAME,
								"Order Purchase",
								104,
								"An error occurred while trying to write data to file. Error: " + e.Message +
									" File Path: " + dataImportLocationURI,
								DATA_SOURCE_INTERNAL_NAME
							);
							// A failed write clears resultSet, overriding a success recorded by an
							// earlier request. The loop then stops with the processing-error
							// status and the path in the message.
							resultSet = false;
							break;
						}
					}
					else
					{
						String requestID;
						// The call receives the evaluated location and body, the mapping's full
						// sourceHeaders and sourceResult texts, its sourceMethod, the
						// intervalField element for this request, and the 1-based request number.
						// requestID comes back for use by later requests.
						webResultHTTPResponse = importDataIntoWebService(
							adaptor,
							dataSourceConnector,
							dataSourceConnector.dataSourceDataType,
							dataImportLocationURI,
							dataSourceSessionID,
							"Order Purchase",
							dataImportContent,
							orderPurchaseImport.sourceHeaders,
							orderPurchaseImport.sourceResult,
							orderPurchaseImport.sourceMethod,
							dataImportMessage,
							index,
							out requestID
						);

						if (webResultHTTPResponse.resultStatus == WebResultConstants.RESULT_SUCCESS)
						{
							// Only the last request marks the import complete. Earlier successes
							// just record paging values so the following request's templates can
							// use them.
							if (index >= iterations)
							{
								resultSet = true;
							}
							else
							{
								// Both the rolling key and a per-page key are written. A later
								// request can therefore read the ID of any earlier successful
								// request, for example pageIdentifierPage1 during request 3.
								parameters["pageIdentifier"] = requestID;
								parameters["pageIdentifierPage" + index] = requestID;
								parameters["pageNumber"] = index;
								parameters["pageIndex"] = index - 1;
							}
							// These values are what the caller sees unless resultSet ends true, in
							// which case the final check replaces them with the fixed success
							// status and message.
							esdOrderPurchaseExportResult.resultStatus = webResultHTTPResponse.resultStatus;
							esdOrderPurchaseExportResult.message = webResultHTTPResponse.message;
						}
						else
						{
							esdOrderPurchaseExportResult.resultStatus = webResultHTTPResponse.resultStatus;
							esdOrderPurchaseExportResult.message = webResultHTTPResponse.message;
							// A failed request stops the loop, so later requests are never sent.
							// The response's status and message become the result unless resultSet
							// was already true.
							break;
						}
					}
				}
			}
			catch (Exception e)
			{
				// Only the exception's message text is kept in the result. Any request sent before
				// the failure is not undone.
				esdOrderPurchaseExportResult.message = Adaptor.setDataImportMessage(
					adaptor.CONNECTOR_INTERNAL_NAME,
					adaptor.CONNECTOR_EXTERNAL_NAME,
					"Order Purchase",
					104,
					"Unable to complete processing purchase order data. Error: " + e.Message,
					DATA_SOURCE_INTERNAL_NAME
				);
				// Every exception inside the try maps to this one status, including those raised
				// while evaluating, converting or sending.
				esdOrderPurchaseExportResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
			}

			// When resultSet is true, the status and message recorded by the loop or the catch are
			// replaced with a fixed success status and message. When it is false, the document
			// keeps whatever the last step wrote, which is the initial message if no request ran.
			if (resultSet)
			{
				esdOrderPurchaseExportResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
				esdOrderPurchaseExportResult.message = "Data Successfully Imported into the adaptor's configured data source";
			}

			// The caller always receives a document and never an exception from the try block;
			// success or failure is read from resultStatus.
			return esdOrderPurchaseExportResult;
		}
	}
}
