/*
 * Builds location and location-contact export documents from JSON web-service data sources.
 * getLocations makes up to three requests in a fixed order. It first loads location stock rows and
 * location attribute values into dictionaries keyed by upper-cased location ID. It then loads the
 * locations themselves and attaches the matching stock and attribute lists to each one. Each
 * request receives a per-record callback from this file, and those callbacks keep the previous
 * record's keys in ref parameters so they can skip blank or repeated rows. getLocationContacts
 * makes one request parsed by the shared contact handler, while convertDocument, exportDocument
 * and runRoutine return fixed results.
 */
using System;
using System.Windows.Forms;
using EcommerceStandardsDocuments;
using ConnectorLibrary;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Collections.Generic;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeWSJSONDataExporter
    {
        /// <summary>
        /// Returns a location document whose status starts as unknown error and is overwritten at
        /// each step. Stock and attribute lists are requested before the locations so that both
        /// dictionaries are complete by the time the location list is walked. A failure in either
        /// of those first requests stops the location request, and the document keeps that
        /// failure's status and message. Success requires the location request to return status 1,
        /// and only then are dataRecords and configs filled in.
        /// </summary>
        public static ESDocumentLocation getLocations(AdaptorGeneric1 adaptor, AdaptorDataMapping locationExport, AdaptorDataMapping locationProductExport, AdaptorDataMapping locationAttributeExport, string dataSourceSessionID)
        {
            // This is the starting state, with message code 5 and an empty record array. The
            // branches below replace the status and message on every path they reach.
            ESDocumentLocation esDocument = new ESDocumentLocation(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location", 5, ""), new ESDRecordLocation[0], null);
            List<ESDRecordLocation> esLists = new List<ESDRecordLocation>();
            // Both dictionaries use keys upper-cased by the callbacks, and the lookups below
            // upper-case too. For example, stock rows for "wh1" and "WH1" land in one list under
            // "WH1" and attach to a location whose ID is "Wh1".
            Dictionary<string, List<ESDRecordStockQuantity>> locationProductsDictionary = new Dictionary<string, List<ESDRecordStockQuantity>>();
            Dictionary<string, List<ESDRecordAttributeValue>> locationAttributesDictionary = new Dictionary<string, List<ESDRecordAttributeValue>>();
            Dictionary<string, string> configs = new Dictionary<string, string>();

            bool haveLocations = false;
            // Cleared when either the stock request or the attribute request returns a non-1
            // status, so the location request is skipped.
            bool doFinalRequest = true;

            // The same JObject is passed to both sub-requests. It is replaced at the location step
            // so that request starts from an empty object, whatever the earlier requests left in
            // it.
            JObject requestParams = new JObject();
            // Only web-service JSON locations sources with a non-empty built query are processed.
            // Anything else yields an incorrect-configuration error with message code 6 and no
            // records.
            if (locationExport != null && locationExport.adaptorDataSource != null && locationExport.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON && locationExport.builtDataQuery.Length > 0)
            {
                try
                {
                    //REQUEST location products FULL LIST
                    if (locationProductExport != null && locationProductExport.adaptorDataSource != null && locationProductExport.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON && locationProductExport.exportFieldMap.ContainsKey(AdaptorDataMapping.DATA_KEY_NAME_KEY_LOCATION_ID) && locationProductExport.exportFieldMap.ContainsKey(AdaptorDataMapping.DATA_KEY_NAME_KEY_PRODUCT_ID))
                    {
                        // Runs only when the stock mapping exists, is a JSON web service, and maps
                        // both location ID and product ID. If those conditions fail, this step is
                        // skipped without error and locations get no productStock.
                        ESDocument locationProductQueryResult = requestRecordData<List<ESDRecordStockQuantity>>(addLocationProductRecordToDictionary, locationProductsDictionary, null, adaptor, locationProductExport, "Location", requestParams, dataSourceSessionID);
                        // A status of 1 is the only one treated as success here. Any other value
                        // is copied onto the result and blocks the location request.
                        if (locationProductQueryResult.resultStatus != 1)
                        {
                            esDocument.resultStatus = locationProductQueryResult.resultStatus;
                            esDocument.message = locationProductQueryResult.message;
                            doFinalRequest = false;
                        }
                    }

                    //REQUEST location attributes FULL LIST
                    if (locationAttributeExport != null && locationAttributeExport.adaptorDataSource != null && locationAttributeExport.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON && locationAttributeExport.exportFieldMap.ContainsKey(AdaptorDataMapping.DATA_KEY_NAME_KEY_LOCATION_ID) && locationAttributeExport.exportFieldMap.ContainsKey(AdaptorDataMapping.DATA_KEY_NAME_KEY_ATTRIBUTE_PROFILE_ID))
                    {
                        // Runs only when the attribute mapping maps location ID and attribute
                        // profile ID. The callback also needs a non-blank attribute ID and a
                        // mapped number or string value for each row to be kept.
                        ESDocument locationAttributeQueryResult = requestRecordData<List<ESDRecordAttributeValue>>(addLocationAttributeValueRecordToDictionary, locationAttributesDictionary, null, adaptor, locationAttributeExport, "Location", requestParams, dataSourceSessionID);
                        if (locationAttributeQueryResult.resultStatus != 1)
                        {
                            esDocument.resultStatus = locationAttributeQueryResult.resultStatus;
                            esDocument.message = locationAttributeQueryResult.message;
                            // If both sub-requests fail, this assignment runs last, so the
                            // attribute failure's status and message replace the stock one.
                            doFinalRequest = false;
                        }
                    }

                    //RESULT for unique locations (and location products & attributes retrieved above)
                    if (doFinalRequest)
                    {
                        requestParams = new JObject();
                        // addLocationRecordToList appends each distinct location to esLists in the
                        // order the rows arrive.
                        ESDocument locationQueryResult = requestRecordData<ESDRecordLocation>(addLocationRecordToList, esLists, null, adaptor, locationExport, "Location", requestParams, dataSourceSessionID);

                        if (locationQueryResult.resultStatus == 1)
                        {
                            //finally add the product and attribute lists to the location object
                            foreach (ESDRecordLocation esdrLocation in esLists)
                            {
                                List<ESDRecordStockQuantity> esdrProductStock;
                                // A location with no matching dictionary entry keeps whatever
                                // productStock the record already had. The same applies to
                                // attributes below.
                                if (locationProductsDictionary.TryGetValue(esdrLocation.keyLocationID.ToUpper(), out esdrProductStock))
                                {
                                    // Stock is attached as an array copy of the list. Attributes
                                    // at the next assignment are attached as the list itself.
                                    esdrLocation.productStock = esdrProductStock.ToArray();
                                }

                                List<ESDRecordAttributeValue> esdrAttributes;
                                if (locationAttributesDictionary.TryGetValue(esdrLocation.keyLocationID.ToUpper(), out esdrAttributes))
                                {
                                    esdrLocation.attributes = esdrAttributes;
                                }
                            }

                            // These column lists are stored in configs under two keys.
                            // "dataFieldsLocationStock" is an empty string when there is no stock
                            // mapping, and no key is written for attribute columns.
                            configs.Add("dataFieldsLocation", generateColumnList(locationExport.exportFieldMap));
                            configs.Add("dataFieldsLocationStock", locationProductExport != null ? generateColumnList(locationProductExport.exportFieldMap) : "");
                            haveLocations = true;
                        }
                        else
                        {
                            esDocument.resultStatus = locationQueryResult.resultStatus;
                            esDocument.message = locationQueryResult.message;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any exception in the try, including one thrown inside a record callback,
                    // becomes a data-source processing error with message code 4 and the exception
                    // text. haveLocations stays false, so no records are returned.
                    esDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location", 4, e.Message);
                    esDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
            }
            else
            {
                // Reached when the locations mapping is null, is not a JSON web service, or has an
                // empty built query.
                esDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location", 6, "");
                esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            //successful data retrieval
            if (haveLocations)
            {
                // Called only after a successful location request. Only the stock and location
                // mappings are passed in this list.
                removeDataExportsResponseDataDirectoryIncompleteFiles(haveLocations, new List<AdaptorDataMapping>() { locationProductExport, locationExport });

                // The records now carry the stock and attribute lists attached in the loop above,
                // and the success message uses code 1.
                esDocument.dataRecords = esLists.ToArray();
                esDocument.configs = configs;
                esDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                esDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location", 1, "");
            }

            return esDocument;
        }

        /// <summary>
        /// Callback for the stock request. It returns the location's stock list after adding a row,
        /// or null when the row is skipped. A row is skipped when its location or product ID is
        /// blank, or when both IDs equal the previous row's. For example, rows (WH1,P1), (WH1,P1),
        /// (WH1,P2) add P1 once and then P2. A repeat that is not directly consecutive, such as
        /// (WH1,P1), (WH2,P1), (WH1,P1), is added twice.
        /// </summary>
        public static List<ESDRecordStockQuantity> addLocationProductRecordToDictionary(AdaptorDataMapping dataExport, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, Dictionary<string, List<ESDRecordStockQuantity>> recordDictionary, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            string keyLocationID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField(AdaptorDataMapping.DATA_KEY_NAME_KEY_LOCATION_ID), dataRecord, recordIndex, recordSetIndex, pageNumber);
            string keyProductID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField(AdaptorDataMapping.DATA_KEY_NAME_KEY_PRODUCT_ID), dataRecord, recordIndex, recordSetIndex, pageNumber);

            List<ESDRecordStockQuantity> esLists = null;
            ESDRecordStockQuantity esd = null;
            // The duplicate check compares the raw IDs, while the dictionary key is upper-cased.
            // So (wh1,P1) followed by (WH1,P1) adds two rows to the same "WH1" list.
            if (!String.IsNullOrWhiteSpace(keyLocationID) && !String.IsNullOrWhiteSpace(keyProductID) && (keyLocationID != lastKeyRecordID || keyProductID != lastKeyRecordID2))
            {
                esd = new ESDRecordStockQuantity();
                esd.keyProductID = keyProductID;

                // qtyAvailable is read only when mapped; otherwise the record keeps its default.
                if (dataExport.exportFieldMap.ContainsKey(AdaptorDataMapping.DATA_KEY_NAME_QTY_AVAILABLE))
                {
                    try
                    {
                        // If reading the quantity throws, the value falls back to zero instead of
                        // failing the whole export.
                        esd.qtyAvailable = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(dataExport.getDataMappingSourceField(AdaptorDataMapping.DATA_KEY_NAME_QTY_AVAILABLE), dataRecord, recordIndex, Decimal.Zero, recordSetIndex, pageNumber);
                    }
                    catch (Exception)
                    {
                        esd.qtyAvailable = Decimal.Zero;
                    }
                }

                // The first row for a location creates its list. Later rows append to it in
                // arrival order.
                if (recordDictionary.TryGetValue(keyLocationID.ToUpper(), out esLists))
                {
                    esLists.Add(esd);
                }
                else
                {
                    esLists = new List<ESDRecordStockQuantity>() { esd };
                    recordDictionary.Add(keyLocationID.ToUpper(), esLists);
                }

            }
            // Updated even for skipped rows. For example, (WH1,P1), then a blank row, then
            // (WH1,P1) adds the third row again, because the blank row reset the previous keys.
            lastKeyRecordID = keyLocationID;
            lastKeyRecordID2 = keyProductID;
            return esLists;
        }

        /// <summary>
        /// Callback for the attribute request. It returns the location's attribute list after
        /// adding a row, or null when nothing was added. A row is kept only if a number or string
        /// value is mapped and the attribute profile ID, attribute ID and location ID are all
        /// non-blank. This callback does not compare a row against the previous row's keys; it only
        /// writes them for later use.
        /// </summary>
        public static List<ESDRecordAttributeValue> addLocationAttributeValueRecordToDictionary(AdaptorDataMapping dataExport, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, Dictionary<string, List<ESDRecordAttributeValue>> recordDictionary, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            bool haveValidData = false;
            ESDRecordAttributeValue esd = new ESDRecordAttributeValue();
            // The profile ID and attribute ID are read before validation, so a rejected row still
            // produces values for the ref keys below.
            esd.keyAttributeProfileID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField(AdaptorDataMapping.DATA_KEY_NAME_KEY_ATTRIBUTE_PROFILE_ID), dataRecord, recordIndex, recordSetIndex, pageNumber);
            esd.keyAttributeID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField(AdaptorDataMapping.DATA_KEY_NAME_KEY_ATTRIBUTE_ID), dataRecord, recordIndex, recordSetIndex, pageNumber);
            string keyLocationID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField(AdaptorDataMapping.DATA_KEY_NAME_KEY_LOCATION_ID), dataRecord, recordIndex, recordSetIndex, pageNumber);

            List<ESDRecordAttributeValue> esLists = null;

            if (dataExport.exportFieldMap.ContainsKey(AdaptorDataMapping.DATA_KEY_NAME_NUMBER_VALUE))
            {
                try
                {
                    // A failed number parse falls back to zero, and the row still counts as having
                    // data.
                    esd.numberValue = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(dataExport.getDataMappingSourceField(AdaptorDataMapping.DATA_KEY_NAME_NUMBER_VALUE), dataRecord, recordIndex, Decimal.Zero, recordSetIndex, pageNumber);
                }
                catch (Exception)
                {
                    esd.numberValue = Decimal.Zero;
                }
                // Set whenever the mapping exists, even if parsing fell back to zero. A row with
                // only a number mapping therefore always passes this part of the check.
                haveValidData = true;
            }


            if (dataExport.exportFieldMap.ContainsKey(AdaptorDataMapping.DATA_KEY_NAME_STRING_VALUE))
            {
                // Like the number value, a mapped string value marks the row as having data even
                // when the string read is empty.
                esd.stringValue = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField(AdaptorDataMapping.DATA_KEY_NAME_STRING_VALUE), dataRecord, recordIndex, recordSetIndex, pageNumber);
                haveValidData = true;
            }

            if (haveValidData && !String.IsNullOrWhiteSpace(esd.keyAttributeProfileID) && !String.IsNullOrWhiteSpace(esd.keyAttributeID) && !String.IsNullOrWhiteSpace(keyLocationID))
            {
                // The key is upper-cased to match the location lookup in getLocations.
                if (!recordDictionary.TryGetValue(keyLocationID.ToUpper(), out esLists))
                {
                    esLists = new List<ESDRecordAttributeValue>();
                    recordDictionary[keyLocationID.ToUpper()] = esLists;
                }

                esLists.Add(esd);
            }
            // All three ref keys are written on every call, whether or not the row was kept.
            lastKeyRecordID = keyLocationID;
            lastKeyRecordID2 = esd.keyAttributeProfileID;
            lastKeyRecordID3 = esd.keyAttributeID;
            return esLists;
        }

        /// <summary>
        /// Callback for the location request. It builds a location from whichever fields are mapped
        /// and appends it to recordList. It returns the new record, or null when the row is
        /// skipped. A row is skipped when its location ID is blank or equals the previous row's ID
        /// exactly, which is a case-sensitive comparison. For example, "WH1" then "wh1" produces
        /// two locations.
        /// </summary>
        public static ESDRecordLocation addLocationRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordLocation> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            ESDRecordLocation esd = new ESDRecordLocation();
            esd.keyLocationID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField(AdaptorDataMapping.DATA_KEY_NAME_KEY_LOCATION_ID), dataRecord, recordIndex, recordSetIndex, pageNumber);

            if (!String.IsNullOrWhiteSpace(esd.keyLocationID) && lastKeyRecordID != esd.keyLocationID)
            {
                // Each optional field is read only when its mapping key is present. Unmapped
                // fields keep ESDRecordLocation's defaults.
                if (export.exportFieldMap.ContainsKey(AdaptorDataMapping.DATA_KEY_NAME_ADDRESS_1))
                {
                    esd.address1 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField(AdaptorDataMapping.DATA_KEY_NAME_ADDRESS_1), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey(AdaptorDataMapping.DATA_KEY_NAME_ADDRESS_2))
                {
                    esd.address2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField(AdaptorDataMapping.DATA_KEY_NAME_ADDRESS_2), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey(AdaptorDataMapping.DATA_KEY_NAME_ADDRESS_3))
                {
                    esd.address3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField(AdaptorDataMapping.DATA_KEY_NAME_ADDRESS_3), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey(AdaptorDataMapping.DATA_KEY_NAME_CONTACT))
                {
                    esd.contact = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField(AdaptorDataMapping.DATA_KEY_NAME_CONTACT), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey(AdaptorDataMapping.DATA_KEY_NAME_COUNTRY))
                {
                    esd.country = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField(AdaptorDataMapping.DATA_KEY_NAME_COUNTRY), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey(AdaptorDataMapping.DATA_KEY_NAME_IS_ACTIVE))
                {
                    string isActive = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField(AdaptorDataMapping.DATA_KEY_NAME_IS_ACTIVE), dataRecord, recordIndex, recordSetIndex, pageNumber);

                    // Any value other than the exact YES constant, including an empty or
                    // differently cased value, becomes NO.
                    esd.isActive = WebResult.FIELD_VALUE_OPTION_NO;
                    if (isActive == WebResult.FIELD_VALUE_OPTION_YES)
                    {
                        esd.isActive = WebResult.FIELD_VALUE_OPTION_YES;
                    }
                }

                if (export.exportFieldMap.ContainsKey(AdaptorDataMapping.DATA_KEY_NAME_LATITUDE))
                {
                    // This read is not wrapped in a try, unlike the stock quantity read. Any
                    // exception it throws reaches the catch in getLocations and fails the whole
                    // export. The same holds for longitude.
                    esd.latitude = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField(AdaptorDataMapping.DATA_KEY_NAME_LATITUDE), dataRecord, recordIndex, Decimal.Zero, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey(AdaptorDataMapping.DATA_KEY_NAME_LOCATION_CODE))
                {
                    esd.locationCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField(AdaptorDataMapping.DATA_KEY_NAME_LOCATION_CODE), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey(AdaptorDataMapping.DATA_KEY_NAME_LOCATION_NAME))
                {
                    esd.locationName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField(AdaptorDataMapping.DATA_KEY_NAME_LOCATION_NAME), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey(AdaptorDataMapping.DATA_KEY_NAME_LONGITUDE))
                {
                    esd.longitude = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField(AdaptorDataMapping.DATA_KEY_NAME_LONGITUDE), dataRecord, recordIndex, Decimal.Zero, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey(AdaptorDataMapping.DATA_KEY_NAME_PHONE))
                {
                    esd.phone = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField(AdaptorDataMapping.DATA_KEY_NAME_PHONE), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey(AdaptorDataMapping.DATA_KEY_NAME_POSTCODE))
                {
                    esd.postcode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField(AdaptorDataMapping.DATA_KEY_NAME_POSTCODE), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey(AdaptorDataMapping.DATA_KEY_NAME_REGION))
                {
                    esd.region = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField(AdaptorDataMapping.DATA_KEY_NAME_REGION), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey(AdaptorDataMapping.DATA_KEY_NAME_FAX))
                {
                    esd.fax = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField(AdaptorDataMapping.DATA_KEY_NAME_FAX), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey(AdaptorDataMapping.DATA_KEY_NAME_EMAIL))
                {
                    esd.email = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField(AdaptorDataMapping.DATA_KEY_NAME_EMAIL), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey(AdaptorDataMapping.DATA_KEY_NAME_WEBSITE))
                {
                    esd.website = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField(AdaptorDataMapping.DATA_KEY_NAME_WEBSITE), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey(AdaptorDataMapping.DATA_KEY_NAME_LOCATION_TYPE))
                {
                    esd.locationType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField(AdaptorDataMapping.DATA_KEY_NAME_LOCATION_TYPE), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey(AdaptorDataMapping.DATA_KEY_NAME_IS_GEOGRAPHIC))
                {
                    string isGeographic = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField(AdaptorDataMapping.DATA_KEY_NAME_IS_GEOGRAPHIC), dataRecord, recordIndex, recordSetIndex, pageNumber);

                    // Normalised the same way as isActive: only the exact YES constant is kept,
                    // and anything else becomes NO.
                    esd.isGeographic = WebResult.FIELD_VALUE_OPTION_NO;
                    if (isGeographic == WebResult.FIELD_VALUE_OPTION_YES)
                    {
                        esd.isGeographic = WebResult.FIELD_VALUE_OPTION_YES;
                    }
                }

                recordList.Add(esd);
                // The upper-cased ID is added to the set the caller supplies alongside the list.
                uniqueKeyRecordIDList.Add(esd.keyLocationID.ToUpper());
                lastKeyRecordID = esd.keyLocationID;
            }
            else
            {
                // A skipped row still updates the previous ID, so a blank row between two
                // identical IDs lets the second one be added.
                lastKeyRecordID = esd.keyLocationID;
                esd = null;
            }
            return esd;
        }

        /// <summary>
        /// Returns a location contact document built from one request. Unlike getLocations, the
        /// data source type is not checked here; the mapping only needs to be non-null with a
        /// non-empty built query. On success, configs holds the mapping's column list under
        /// "dataFields".
        /// </summary>
        public static ESDocumentLocationContact getLocationContacts(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string dataSourceSessionID)
        {
            ESDocumentLocationContact esDocument = new ESDocumentLocationContact(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location Contacts", 5, ""), new ESDRecordContact[0], null);
            AdaptorDataMapping locationContactExport = dataExport;
            List<ESDRecordContact> esLists = new List<ESDRecordContact>();
            Dictionary<string, string> configs = new Dictionary<string, string>();

            bool haveRecords = false;

            JObject requestParams = new JObject();
            if (locationContactExport != null && locationContactExport.builtDataQuery.Length > 0)
            {
                try
                {
                    // locationContactExport is the same object as dataExport, so the request and
                    // the config-building step below read one mapping.
                    ESDocument locationContactQueryResult = requestRecordData<ESDRecordContact>(addLocationContactRecordToList, esLists, null, adaptor, dataExport, "Location Contacts", requestParams, dataSourceSessionID);
                    // As in getLocations, only status 1 counts as success. Any other status and
                    // message are copied onto the result.
                    if (locationContactQueryResult.resultStatus == 1)
                    {
                        configs.Add("dataFields", generateColumnList(locationContactExport.exportFieldMap));
                        haveRecords = true;
                    }
                    else
                    {
                        esDocument.resultStatus = locationContactQueryResult.resultStatus;
                        esDocument.message = locationContactQueryResult.message;
                    }
                }
                catch (Exception e)
                {
                    // An exception during the request becomes a data-source processing error with
                    // message code 4 and the exception text.
                    esDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location Contacts", 4, e.Message);
                    esDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
            }
            else
            {
                esDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location Contacts", 6, "");
                esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            //successful data retrieval
            if (haveRecords)
            {
                // Called only on success, with the contact mapping as the only entry in the list.
                removeDataExportsResponseDataDirectoryIncompleteFiles(haveRecords, new List<AdaptorDataMapping>() { locationContactExport });

                esDocument.dataRecords = esLists.ToArray();
                esDocument.configs = configs;
                esDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                esDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Location Contacts", 1, "");
            }

            return esDocument;
        }

        /// <summary>
        /// Has the same callback signature as the other record handlers, so getLocationContacts can
        /// pass it to requestRecordData.
        /// </summary>
        public static ESDRecordContact addLocationContactRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordContact> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            // Delegates all parsing to the shared contact handler, passing CONTACT_DOCUMENT_TYPE_WAREHOUSE.
            return addContactRecordToList(export, CONTACT_DOCUMENT_TYPE_WAREHOUSE, dataRecord, recordNumber, recordSetIndex, recordIndex, pageNumber, ref lastKeyRecordID, ref lastKeyRecordID2, ref lastKeyRecordID3, recordList, uniqueKeyRecordIDList, requestParams);
        }

        /// <summary>
        /// Returns an empty stream for every call. Neither rawDocumentBody nor requestParams is
        /// read.
        /// </summary>
        public static MemoryStream convertDocument(AdaptorGeneric1 adaptor, System.IO.Stream rawDocumentBody, Dictionary<string, string> requestParams)
        {
            return new MemoryStream(new byte[0]);
        }

        /// <summary>
        /// Always returns a connector processing error; no export is attempted.
        /// </summary>
        public static WebResult exportDocument(AdaptorGeneric1 adaptor)
        {
            return new WebResult(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to export any documents");
        }

        /// <summary>
        /// Logs a debug message and returns the failure result for every routine ID.
        /// adaptorRoutineID and dataSourceSessionID are not read.
        /// </summary>
        public static WebResult runRoutine(AdaptorGeneric1 adaptor, int adaptorRoutineID, string dataSourceSessionID)
        {
            WebResult webResult = new WebResult();
            webResult.resultStatus = WebResult.WEB_RESULT_STATUS_FAIL;
            webResult.message = "The adaptor routine was not found or could not be run.";
            MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Request called to run a routine for " + adaptor.CONNECTOR_INTERNAL_NAME + " adaptor.", "", MessageLogEvent.DEBUG);
            return webResult;
        }
    }
}
