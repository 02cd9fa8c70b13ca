/*
 * Exports product attribute and product combination data from JSON web service data sources into
 * Ecommerce Standards documents. Each public get method runs a chain of requestRecordData calls,
 * one per data mapping, and passes a static callback with each. The callback turns each JSON
 * record into a record object and collects it in a dictionary or list that the method owns. Later
 * steps look up these collections by key to attach child records to their parents. Steps run in a
 * fixed order, and a failed request's status and message are copied into the returned document.
 * Records are attached and the status set to success only when the exports count as written.
 */
namespace AdaptorGeneric1
{
	using System;
	using System.Windows.Forms;
	using System.Collections.Generic;
	using System.Linq;
	using ConnectorLibrary;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;

	using EcommerceStandardsDocuments;

	public partial class AdaptorDataSourceTypeWSJSONDataExporter
	{
		/// <summary>
		/// Builds the attribute document from three ordered requests: attribute profiles, then
		/// their attributes, then per-product attribute values. The first two mappings may be null
		/// or of another data source type, and then their step is skipped. The product value
		/// mapping is read without a null check. Profiles and attributes are matched by upper-cased
		/// profile ID, so "ab1" and "AB1" meet in the same profile.
		/// </summary>
		public static ESDocumentAttribute getProductAttributes(AdaptorGeneric1 adaptor,
			AdaptorDataMapping attributeProfileProductValueExport,
			AdaptorDataMapping attributeProfileExport,
			AdaptorDataMapping attributeProfileAttributeExport,
			String dataSourceSessionID)
		{ 
			// Starts as an unknown-error document with message code 5. It stays that way unless a
			// step copies in its own failure, an exception is caught, or the exports end up marked
			// as written.
			ESDocumentAttribute esDocument = new ESDocumentAttribute(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attribute", 5, "", AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME), null, null, null);

			List<ESDRecordAttributeValue> attributeValues = new List<ESDRecordAttributeValue>();
			// Keyed by upper-cased keyAttributeProfileID and filled by
			// addAttributeProfileRecordToDictionary.
			Dictionary<string, ESDRecordAttributeProfile> attributeProfiles = new Dictionary<string, ESDRecordAttributeProfile>();
			// Keyed by upper-cased profile ID. Each list holds that profile's attributes in record
			// order and is filled by addAttributeProfileAttributeRecordToDictionary.
			Dictionary<string, List<ESDRecordAttribute>> attributeProfileAttributes = new Dictionary<string, List<ESDRecordAttribute>>();

			// Decides at the end whether records are attached and the status becomes success. The
			// attribute step sets it, and the value step resets it and sets it again.
			bool areDataExportsWritten = false;

			Dictionary<string, string> configOptions = new Dictionary<string, string>();

			bool okToProceed = true;

			JObject requestParams = new JObject();

			try
			{
				//proceed with data export - product attribute profiles and attribute (these must exist)
				if (attributeProfileExport != null
				    && attributeProfileExport.adaptorDataSource != null
				    && attributeProfileExport.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON
				    && attributeProfileExport.exportFieldMap.ContainsKey("keyAttributeProfileID"))
				{
					ESDocument documentResult = requestRecordData<ESDRecordAttributeProfile>(addAttributeProfileRecordToDictionary, attributeProfiles, null, adaptor, attributeProfileExport, "Product Attribute", requestParams, dataSourceSessionID);
					// A non-success result stops the later steps and surfaces that request's
					// status and message.
					if (documentResult.resultStatus != WebResultConstants.RESULT_SUCCESS)
					{
						esDocument.resultStatus = documentResult.resultStatus;
						esDocument.message = documentResult.message;
						okToProceed = false;
					}
				}

				if (okToProceed)
				{
					if (attributeProfileAttributeExport != null
					    && attributeProfileAttributeExport.adaptorDataSource != null
					    && attributeProfileAttributeExport.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON
					    && attributeProfileAttributeExport.exportFieldMap.ContainsKey("keyAttributeProfileID")
					    && attributeProfileAttributeExport.exportFieldMap.ContainsKey("keyAttributeID"))
					{
						// Each request starts from an empty parameter object.
						requestParams = new JObject();
						ESDocument documentResultAttr = requestRecordData<List<ESDRecordAttribute>>(addAttributeProfileAttributeRecordToDictionary, attributeProfileAttributes, null, adaptor, attributeProfileAttributeExport, "Product Attribute", requestParams, dataSourceSessionID);
						if (documentResultAttr.resultStatus == WebResultConstants.RESULT_SUCCESS)
						{
							// Attributes are joined onto profiles only after both requests
							// succeed. A profile with no matching list keeps the empty array it
							// was given when read. Attribute lists whose profile ID was never read
							// as a profile are not placed in the document.
							foreach (ESDRecordAttributeProfile attrProfile in attributeProfiles.Values)
							{
								if (attributeProfileAttributes.ContainsKey(attrProfile.keyAttributeProfileID.ToUpper()))
								{
									attrProfile.attributes = attributeProfileAttributes[attrProfile.keyAttributeProfileID.ToUpper()].ToArray();
								}
							}
							// Set here so that a run with no usable product value mapping still
							// returns the profiles.
							areDataExportsWritten = true;
						}
						else
						{
							esDocument.resultStatus = documentResultAttr.resultStatus;
							esDocument.message = documentResultAttr.message;
							okToProceed = false;
						}
					}
				}

				if (okToProceed)
				{
					// Values are requested only when the mapping has all three keys and at least
					// one of numberValue or stringValue. Otherwise the outcome of the attribute
					// step decides success.
					if (attributeProfileProductValueExport.exportFieldMap.ContainsKey("keyAttributeProfileID")
					    && attributeProfileProductValueExport.exportFieldMap.ContainsKey("keyAttributeID")
					    && attributeProfileProductValueExport.exportFieldMap.ContainsKey("keyProductID")
					    && (attributeProfileProductValueExport.exportFieldMap.ContainsKey("numberValue")
					        || attributeProfileProductValueExport.exportFieldMap.ContainsKey("stringValue")))
					{
						// Cleared first so that a failed or throwing value request cannot fall
						// back on the earlier success.
						areDataExportsWritten = false;

						requestParams = new JObject();					
						ESDocument documentResultAttrValue = requestRecordData<ESDRecordAttributeValue>(addProductAttributeValueRecordToList, attributeValues, null, adaptor, attributeProfileProductValueExport, "Product Attribute", requestParams, dataSourceSessionID);
						if (documentResultAttrValue.resultStatus == WebResultConstants.RESULT_SUCCESS)
						{
							// generateColumnList turns the value mapping's field map into the
							// column list stored under the "dataFields" config key.
							configOptions.Add("dataFields", generateColumnList(attributeProfileProductValueExport.exportFieldMap));
							areDataExportsWritten = true;
						}
						else
						{
							// No later step follows, so okToProceed is not needed here.
							// areDataExportsWritten stays false, so the document keeps this
							// failure.
							esDocument.resultStatus = documentResultAttrValue.resultStatus;
							esDocument.message = documentResultAttrValue.message;
						}
					}
				}
			}
			catch (Exception ex)
			{
				// The exception text is reported with message code 4 and an
				// incorrect-configuration status.
				esDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attribute", 4, ex.Message, AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME);
				esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
			}

			if (areDataExportsWritten)
			{
				removeDataExportsResponseDataDirectoryIncompleteFiles(areDataExportsWritten, new List<AdaptorDataMapping>() { attributeProfileExport, attributeProfileAttributeExport, attributeProfileProductValueExport });

				// Product attribute values become the document's data records. Profiles, with
				// their attributes attached, go into attributeProfiles below.
				esDocument.dataRecords = attributeValues.ToArray();

				esDocument.configs = configOptions;

				esDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
				// The success message code 1 replaces the code 5 message set at construction.
				esDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Attribute", 1, "");

				esDocument.attributeProfiles = attributeProfiles.Values.ToArray();
			}

			return esDocument;
		}

		/// <summary>
		/// Callback for the profile request. A record becomes a stored profile only when its ID is
		/// non-blank and differs, with exact case, from the previous record's ID held in the ref
		/// lastKeyRecordID. So rows P1, P1, P2 store P1 once. A repeat that is not adjacent
		/// overwrites the stored entry under the same upper-cased key. uniqueKeyRecordIDList and
		/// requestParams are not read here.
		/// </summary>
		public static ESDRecordAttributeProfile addAttributeProfileRecordToDictionary(AdaptorDataMapping dataExport, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, Dictionary<string, ESDRecordAttributeProfile> recordDictionary, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
		{
			ESDRecordAttributeProfile profile = new ESDRecordAttributeProfile();

			profile.keyAttributeProfileID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("keyAttributeProfileID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
			if (!String.IsNullOrWhiteSpace(profile.keyAttributeProfileID) && lastKeyRecordID != profile.keyAttributeProfileID)
			{
				// Profiles start with no attributes; getProductAttributes fills them in after the
				// attribute request.
				profile.attributes = new ESDRecordAttribute[0];
				if (dataExport.exportFieldMap.ContainsKey("description"))
				{
					profile.description = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("description"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}
				if (dataExport.exportFieldMap.ContainsKey("name"))
				{
					profile.name = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("name"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}
				profile.attributes = new ESDRecordAttribute[0];

				// The key is upper-cased so attribute rows find the profile whatever their case;
				// the profile keeps its ID as read.
				recordDictionary[profile.keyAttributeProfileID.ToUpper()] = profile;
			}
			// Updated on every record, including blank or skipped ones. So a blank row between two
			// P1 rows makes the second P1 be stored again under the same key.
			lastKeyRecordID = profile.keyAttributeProfileID;

			// Returned even when not stored; a skipped record yields a profile holding only its
			// ID.
			return profile;
		}
		
		/// <summary>
		/// Callback for the profile-attribute request. An attribute is built only when both IDs are
		/// non-blank and the pair differs from the previous record's pair, held in lastKeyRecordID
		/// and lastKeyRecordID2. Rows (P1,A), (P1,A), (P1,B) therefore give A and B once each,
		/// while a repeat that is not adjacent is appended again.
		/// </summary>
		public static List<ESDRecordAttribute> addAttributeProfileAttributeRecordToDictionary(AdaptorDataMapping dataExport, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, Dictionary<string, List<ESDRecordAttribute>> recordDictionary, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
		{
			string keyAttributeProfileID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("keyAttributeProfileID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
			string keyAttributeID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("keyAttributeID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

			List<ESDRecordAttribute> profileAttr = null;
			ESDRecordAttribute attribute = null;
			if (!String.IsNullOrWhiteSpace(keyAttributeProfileID) && !String.IsNullOrWhiteSpace(keyAttributeID) && (keyAttributeProfileID != lastKeyRecordID || keyAttributeID != lastKeyRecordID2))
			{
				attribute = new ESDRecordAttribute();
				attribute.keyAttributeID = keyAttributeID;
				if (dataExport.exportFieldMap.ContainsKey("name"))
				{
					attribute.name = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("name"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}
				if (dataExport.exportFieldMap.ContainsKey("dataType"))
				{
					attribute.dataType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("dataType"), dataRecord, recordIndex, recordSetIndex, pageNumber);
					// The trimmed, upper-cased text is compared with DATA_TYPE_NUMBER, and
					// anything else, including unknown names, becomes DATA_TYPE_STRING. When
					// dataType is not mapped, it is left unset.
					if (attribute.dataType.ToUpper().Trim() == ESDRecordAttribute.DATA_TYPE_NUMBER)
					{
						attribute.dataType = ESDRecordAttribute.DATA_TYPE_NUMBER;
					}
					else
					{
						attribute.dataType = ESDRecordAttribute.DATA_TYPE_STRING;
					}
				}

				//add record to dictionary (if the parent exists, add to the parents existing profile)
				if (recordDictionary.TryGetValue(keyAttributeProfileID.ToUpper(), out profileAttr))
				{
					profileAttr.Add(attribute);
				}
				else
				{
					// A profile's first attribute creates its list under the upper-cased profile
					// ID, the same key form used for profiles.
					profileAttr = new List<ESDRecordAttribute>() { attribute };
					recordDictionary.Add(keyAttributeProfileID.ToUpper(), profileAttr);
				}
			}
			// The previous keys are updated for skipped rows too, so the adjacency check always
			// compares with the row just read.
			lastKeyRecordID = keyAttributeProfileID;
			lastKeyRecordID2 = keyAttributeID;

			// Returns the profile's whole list so far, or null when the row was skipped.
			return profileAttr;
		}

		/// <summary>
		/// Callback for the product value request. Every row with non-blank profile, attribute and
		/// product IDs becomes one value appended to recordList. There is no check against previous
		/// rows, so duplicate rows give duplicate values. The last-key refs are set in both
		/// branches but not read here.
		/// </summary>
		public static ESDRecordAttributeValue addProductAttributeValueRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordAttributeValue> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
		{
			string keyAttributeProfileID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyAttributeProfileID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
			string keyAttributeID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyAttributeID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
			string keyProductID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyProductID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

			ESDRecordAttributeValue attrVal = null;
			if (!String.IsNullOrWhiteSpace(keyAttributeProfileID) && !String.IsNullOrWhiteSpace(keyAttributeID) && !String.IsNullOrWhiteSpace(keyProductID))
			{
				attrVal = new ESDRecordAttributeValue();
				attrVal.keyProductID = keyProductID;
				attrVal.keyAttributeProfileID = keyAttributeProfileID;
				attrVal.keyAttributeID = keyAttributeID;
				if (export.exportFieldMap.ContainsKey("numberValue"))
				{
					try
					{
						// 0M is passed as the parser's default, and a read that throws also falls
						// back to zero.
						attrVal.numberValue = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("numberValue"), dataRecord, recordIndex, 0M, recordSetIndex, pageNumber);
					}
					catch (Exception)
					{
						attrVal.numberValue = 0.00M;
					}
					
				}
				// Both values are set when both fields are mapped.
				if (export.exportFieldMap.ContainsKey("stringValue"))
				{
					attrVal.stringValue = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("stringValue"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}

				recordList.Add(attrVal);

				lastKeyRecordID = keyAttributeProfileID;
				lastKeyRecordID2 = keyAttributeID;
				lastKeyRecordID3 = keyProductID;
			}
			else
			{
				lastKeyRecordID = keyAttributeProfileID;
				lastKeyRecordID2 = keyAttributeID;
				lastKeyRecordID3 = keyProductID;

				attrVal = null;
			}

			// null marks a skipped row.
			return attrVal;
		}

		/// <summary>
		/// Builds the combination document from five ordered requests: combination profiles, their
		/// fields, the field values, the parent products, and finally the child products with the
		/// field values that make up each combination. Unlike getProductAttributes, success is
		/// assumed from the start. Mappings whose condition fails are skipped without error, so a
		/// run where every step is skipped still returns success with empty arrays. The mappings
		/// themselves are dereferenced without null checks.
		/// </summary>
		public static ESDocumentProductCombination getProductCombinations(AdaptorGeneric1 adaptor,
			AdaptorDataMapping combinationProfileProductParentsExport,
			AdaptorDataMapping combinationProfileExport,
			AdaptorDataMapping combinationProfileFieldExport,
			AdaptorDataMapping combinationProfileFieldValueExport,
			AdaptorDataMapping combinationProfileProductsExport,
			String dataSourceSessionID)
		{
			ESDocumentProductCombination esDocument = new ESDocumentProductCombination(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination", 5, "", AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME), null, null, null);

			// Parent records returned as data records. The last step fills in their
			// productCombinations through the shared references.
			List<ESDRecordProductCombinationParent> dataRecords = new List<ESDRecordProductCombinationParent>();
			// Holds the same profile objects as combinationProfilesDict and outlives it, so fields
			// attached later still appear here.
			List<ESDRecordCombinationProfile> combinationProfiles = new List<ESDRecordCombinationProfile>();
			// Keyed by keyComboProfileID exactly as read, without upper-casing.
			Dictionary<string, ESDRecordCombinationProfile> combinationProfilesDict = new Dictionary<string, ESDRecordCombinationProfile>();
			Dictionary<string, List<ESDRecordCombinationProfileField>> combinationProfileFieldsDict = new Dictionary<string, List<ESDRecordCombinationProfileField>>();
			// Maps each keyComboProfileFieldID to its field object across all profiles and is used
			// to attach field values. A field ID shared by two profiles ends up pointing at the
			// later one.
			Dictionary<string, ESDRecordCombinationProfileField> combinationProfileFieldsForValueIDs = new Dictionary<string, ESDRecordCombinationProfileField>();
			// Per field ID, the (value ID, value) pairs read by the field value request.
			Dictionary<string, List<Tuple<string, string>>> combinationProfileFieldValues = new Dictionary<string, List<Tuple<string, string>>>();
			// Parent records built by addProductCombinationParentRecordToDictionary. The last step
			// looks them up by the keys of combinationProductValueIDsDict.
			Dictionary<string, ESDRecordProductCombinationParent> combinationChildParents = new Dictionary<string, ESDRecordProductCombinationParent>();
			// Per key, tuples of field ID, field value ID, child product ID and a
			// default-combination flag, read by the child product request.
			Dictionary<string, List<Tuple<string, string, string, bool>>> combinationProductValueIDsDict = new Dictionary<string, List<Tuple<string, string, string, bool>>>();

			// Reused across loop iterations to hold the combination that the current tuple is
			// added to.
			ESDRecordProductCombination recordProductCombination = null;

			// Starts true; only a failed request or an exception clears it.
			bool areDataExportsWritten = true;

			//Do not send any config at the moment
			Dictionary<string, string> configOptions = new Dictionary<string, string>();

			bool okToProceed = true;

			JObject requestParams = new JObject();

			try
			{
				//proceed with data export - combination profiles and fields for those profiles (these must exist)
				if (combinationProfileExport.adaptorDataSource != null
				    && combinationProfileExport.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON
				    && combinationProfileExport.exportFieldMap.ContainsKey("keyComboProfileID"))
				{
					ESDocument documentResult = requestRecordData<ESDRecordCombinationProfile>(addCombinationProfileRecordToDictionary, combinationProfilesDict, null, adaptor, combinationProfileExport, "Product Combination", requestParams, dataSourceSessionID);
					if (documentResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
					{
						// Copies profile references in dictionary enumeration order.
						foreach (ESDRecordCombinationProfile profile in combinationProfilesDict.Values)
						{
							combinationProfiles.Add(profile);
						}
					}
					else
					{
						esDocument.resultStatus = documentResult.resultStatus;
						esDocument.message = documentResult.message;
						okToProceed = false;
						areDataExportsWritten = false;
					}
				}

				if (okToProceed)
				{
					if (combinationProfileFieldExport.adaptorDataSource != null
					    && combinationProfileFieldExport.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON
					    && combinationProfileFieldExport.exportFieldMap.ContainsKey("keyComboProfileID")
						&& combinationProfileFieldExport.exportFieldMap.ContainsKey("keyComboProfileFieldID"))
					{
						requestParams = new JObject();
						ESDocument documentResultField = requestRecordData<List<ESDRecordCombinationProfileField>>(addCombinationProfileFieldRecordToDictionary, combinationProfileFieldsDict, null, adaptor, combinationProfileFieldExport, "Product Combination", requestParams, dataSourceSessionID);
						if (documentResultField.resultStatus == WebResultConstants.RESULT_SUCCESS)
						{
							// Attaches each profile's field list when that profile was read. Every
							// field is indexed by its ID, even when its profile is missing.
							foreach (string profileKeyID in combinationProfileFieldsDict.Keys)
							{
								if (combinationProfilesDict.ContainsKey(profileKeyID))
								{
									combinationProfilesDict[profileKeyID].combinationFields = combinationProfileFieldsDict[profileKeyID].ToArray();
								}
								foreach (ESDRecordCombinationProfileField profileField in combinationProfileFieldsDict[profileKeyID])
								{
									combinationProfileFieldsForValueIDs[profileField.keyComboProfileFieldID] = profileField;
								}
							}
						}
						else
						{
							esDocument.resultStatus = documentResultField.resultStatus;
							esDocument.message = documentResultField.message;
							okToProceed = false;
							areDataExportsWritten = false;
						}
					}
				}
					
				if (okToProceed)
				{
					if (combinationProfileFieldValueExport.adaptorDataSource != null
					    && combinationProfileFieldValueExport.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON
					    && combinationProfileFieldValueExport.exportFieldMap.ContainsKey("keyFieldValueID")
					    && combinationProfileFieldValueExport.exportFieldMap.ContainsKey("keyComboProfileFieldID"))
					{
						requestParams = new JObject();
						ESDocument documentResultFieldValue = requestRecordData<List<Tuple<string, string>>>(addCombinationProfileFieldValueRecordToDictionary, combinationProfileFieldValues, null, adaptor, combinationProfileFieldValueExport, "Product Combination", requestParams, dataSourceSessionID);
						if (documentResultFieldValue.resultStatus == WebResultConstants.RESULT_SUCCESS)
						{
							// Each value list is split into two parallel arrays on the shared
							// field object. For example, pairs (V1,"Red") and (V2,"Blue") give
							// fieldValueIDs [V1,V2] and fieldValues ["Red","Blue"]. The profiles
							// hold the same field objects, so they pick these up. Values for
							// unknown field IDs are dropped.
							foreach (string profileFieldKeyID in combinationProfileFieldValues.Keys)
							{
								if (combinationProfileFieldsForValueIDs.ContainsKey(profileFieldKeyID))
								{
									List<string> keyFieldIDList = new List<string>();
									List<string> fieldValueList = new List<string>();
									foreach (Tuple<string, string> fieldValueData in combinationProfileFieldValues[profileFieldKeyID])
									{
										keyFieldIDList.Add(fieldValueData.Item1);
										fieldValueList.Add(fieldValueData.Item2);
									}
									combinationProfileFieldsForValueIDs[profileFieldKeyID].fieldValueIDs = keyFieldIDList.ToArray();
									combinationProfileFieldsForValueIDs[profileFieldKeyID].fieldValues = fieldValueList.ToArray();
								}
							}
						}
						else
						{
							esDocument.resultStatus = documentResultFieldValue.resultStatus;
							esDocument.message = documentResultFieldValue.message;
							okToProceed = false;
							areDataExportsWritten = false;
						}
					}
				}

				if (okToProceed)
				{
					// The lookup tables are no longer needed. The profiles and their fields stay
					// reachable through combinationProfiles.
					combinationProfilesDict.Clear();
					combinationProfileFieldsDict.Clear();
					combinationProfileFieldsForValueIDs.Clear();
					combinationProfileFieldValues.Clear();

					if (combinationProfileProductParentsExport.adaptorDataSource != null
					    && combinationProfileProductParentsExport.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON
					    && combinationProfileProductParentsExport.exportFieldMap.ContainsKey("keyComboProfileID")
					    && combinationProfileProductParentsExport.exportFieldMap.ContainsKey("keyProductID"))
					{
						ESDocument documentResultChildParents = requestRecordData<ESDRecordProductCombinationParent>(addProductCombinationParentRecordToDictionary, combinationChildParents, null, adaptor, combinationProfileProductParentsExport, "Product Combination", requestParams, dataSourceSessionID);
						if (documentResultChildParents.resultStatus == WebResultConstants.RESULT_SUCCESS)
						{
							// Parents are copied by reference, so the combinations added below
							// show up in dataRecords.
							foreach (ESDRecordProductCombinationParent parent in combinationChildParents.Values)
							{
								dataRecords.Add(parent);
							}
						}
						else
						{
							esDocument.resultStatus = documentResultChildParents.resultStatus;
							esDocument.message = documentResultChildParents.message;
							okToProceed = false;
							areDataExportsWritten = false;
						}
					}
				}
				
				if (okToProceed)
				{
					if (combinationProfileProductsExport.adaptorDataSource != null
					    && combinationProfileProductsExport.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON
					    && combinationProfileProductsExport.exportFieldMap.ContainsKey("keyComboProfileFieldID") 
					    && combinationProfileProductsExport.exportFieldMap.ContainsKey("keyFieldValueID") 
					    && combinationProfileProductsExport.exportFieldMap.ContainsKey("keyParentProductID")
					    && combinationProfileProductsExport.exportFieldMap.ContainsKey("keyProductID"))
					{
						requestParams = new JObject();
						ESDocument documentResultChildProduct = requestRecordData<List<Tuple<string, string, string, bool>>>(addProductCombinationChildProductRecordToDictionary, combinationProductValueIDsDict, null, adaptor, combinationProfileProductsExport, "Product Combination", requestParams, dataSourceSessionID);
						if (documentResultChildProduct.resultStatus == WebResultConstants.RESULT_SUCCESS)
						{
							// Child rows whose key has no parent record are ignored.
							foreach (string productKeyID in combinationProductValueIDsDict.Keys)
							{
								ESDRecordProductCombinationParent parent = null;
								if (combinationChildParents.TryGetValue(productKeyID, out parent))
								{
									foreach (Tuple<string, string, string, bool> combo in combinationProductValueIDsDict[productKeyID])
									{
										string keyComboProfileFieldID = combo.Item1;
										string fieldValueID = combo.Item2;
										string keyProductID = combo.Item3;
										bool isDefaultCombination = combo.Item4;

										bool foundProductCombination = false;
										int index = 0;
										// Looks for an existing combination for this child
										// product. index ends at that combination's position, or
										// at the array length when none is found, which is where
										// the new one is appended. This requires
										// productCombinations to be non-null on the parent.
										foreach (ESDRecordProductCombination productCombination in parent.productCombinations)
										{
											if (productCombination.keyProductID == keyProductID)
											{
												recordProductCombination = productCombination;
												foundProductCombination = true;
												break;
											}
											index++;
										}

										if (!foundProductCombination)
										{
											// A new child product gets an empty combination
											// appended by growing the array by one. For example,
											// with combinations for products A and B, product C is
											// added at index 2.
											recordProductCombination = new ESDRecordProductCombination();
											recordProductCombination.fieldValueCombinations = new string[0][];
											ESDRecordProductCombination[] productCombinations = parent.productCombinations;
											Array.Resize(ref productCombinations, productCombinations.Length + 1);
											productCombinations[productCombinations.Length - 1] = recordProductCombination;
											parent.productCombinations = productCombinations;
										}
										recordProductCombination.keyProductID = keyProductID;

										// Each tuple adds one [field ID, value ID] pair. A child
										// with rows (Colour,Red) and (Size,L) ends with
										// [[Colour,Red],[Size,L]].
										string[][] fieldValueCombinations = recordProductCombination.fieldValueCombinations;
										Array.Resize(ref fieldValueCombinations, fieldValueCombinations.Length + 1);
										fieldValueCombinations[fieldValueCombinations.Length - 1] = new string[] { keyComboProfileFieldID, fieldValueID };
										recordProductCombination.fieldValueCombinations = fieldValueCombinations;

										// The default is stored as the combination's position in
										// productCombinations. If several rows are flagged, the
										// last one processed wins.
										if (isDefaultCombination)
										{
											parent.defaultCombination = index;
										}
									}
								}
							}
						}
						else
						{
							esDocument.resultStatus = documentResultChildProduct.resultStatus;
							esDocument.message = documentResultChildProduct.message;
							okToProceed = false;
							areDataExportsWritten = false;
						}
					}
				}
			}
			catch (Exception ex)
			{
				esDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination", 4, ex.Message, AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME);
				esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
				// Clearing the flag skips the success block, so the document keeps the code 4
				// message and the incorrect-configuration status.
				areDataExportsWritten = false;
			}

			if (areDataExportsWritten)
			{
				// Removes incomplete response files for all five mappings before the records are
				// attached.
				removeDataExportsResponseDataDirectoryIncompleteFiles(areDataExportsWritten, new List<AdaptorDataMapping>() { combinationProfileExport, combinationProfileFieldExport, combinationProfileFieldValueExport, combinationProfileProductParentsExport, combinationProfileProductsExport });
				esDocument.dataRecords = dataRecords.ToArray();
				esDocument.configs = configOptions;
				esDocument.combinationProfiles = combinationProfiles.ToArray();
				esDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
			}

			return esDocument;
		}

		/// <summary>
		/// Adds the combination profile record to dictionary.
		/// The dictionary is a temporary Dictionary used for processing related data together.
		/// The expectation is that every record added to the dictionary is then added to the overall export document.
		/// </summary>
		/// <returns>The combination profile record to dictionary.</returns>
		/// <param name="dataExport">Data export.</param>
		/// <param name="dataRecord">Data record.</param>
		/// <param name="recordNumber">Record number.</param>
		/// <param name="recordSetIndex">Record set index.</param>
		/// <param name="recordIndex">Record index.</param>
		/// <param name="pageNumber">Page number.</param>
		/// <param name="lastKeyRecordID">Last key record ID.</param>
		/// <param name="lastKeyRecordID2">Last key record ID 2.</param>
		/// <param name="lastKeyRecordID3">Last key record ID 3.</param>
		/// <param name="recordDictionary">Record dictionary.</param>
		public static ESDRecordCombinationProfile addCombinationProfileRecordToDictionary(AdaptorDataMapping dataExport, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, Dictionary<string, ESDRecordCombinationProfile> recordDictionary, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
		{
			// Callback for the combination profile request, using the same adjacent-duplicate rule
			// as the attribute profile callback. A non-blank ID that differs from lastKeyRecordID
			// creates a profile, stored under the ID as read with exact case. Skipped rows return
			// null rather than a partial profile, and lastKeyRecordID is updated on every row.
			string keyComboProfileID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("keyComboProfileID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
			ESDRecordCombinationProfile comboProfile = null;
			if (!String.IsNullOrWhiteSpace(keyComboProfileID) && lastKeyRecordID != keyComboProfileID)
			{
				comboProfile = new ESDRecordCombinationProfile();
				comboProfile.keyComboProfileID = keyComboProfileID;
				if (dataExport.exportFieldMap.ContainsKey("name"))
				{
					comboProfile.profileName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("name"), dataRecord, recordIndex, recordSetIndex, pageNumber);
				}
				// Starts empty; getProductCombinations attaches the fields after the field
				// request.
				comboProfile.combinationFields = new ESDRecordCombinationProfileField[0];

				recordDictionary[comboProfile.keyComboProfileID] = comboProfile;
			}
			lastKeyRecordID = keyComboProfileID;

			return comboProfile;
		}
	}
}
