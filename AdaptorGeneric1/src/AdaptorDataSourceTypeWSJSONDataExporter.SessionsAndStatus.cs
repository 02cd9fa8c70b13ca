/*
 * Turns JSON web-service records into order sub-records (line attributes, surcharges, payments)
 * and runs session-creation, session-destroy and status requests against a JSON data source. Each
 * record builder first checks that a field appears in the mapping's exportFieldMap, then reads it
 * through the source-field path from getDataMappingSourceField. The session and status methods
 * build a URI from the data source's protocol and address plus the mapping's location, call
 * getExportDataFromWebService, split sourceTable on "--UNION--" into JSON paths and walk the
 * tokens each path selects. createDataSourceSession hands back an ID through its out parameter,
 * and destroyDataSourceSession and getAdaptorStatus take such an ID and pass it to the web-service
 * call. The date helpers turn millisecond timestamps into filter-clause fragments or range checks.
 */
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeWSJSONDataExporter
    {
        /// <summary>
        /// Unix epoch in UTC; setRecordDateStringClause adds millisecond timestamps to it to get a
        /// DateTime it can format.
        /// </summary>
        public static DateTime epochDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        //Create Order related objects
        //*************************************************************************************************************************************************

        /// <summary>
        /// Adds ESDRecordOrderLineAttribute record to a dictionary.
        /// </summary>
        public static List<ESDRecordOrderLineAttribute> addSalesOrderLineAttributeRecordToDictionary(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, 
            ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, Dictionary<string, List<ESDRecordOrderLineAttribute>> recordDictionary,
            HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            // Grouping key: every attribute read with the same profile ID lands in one list, so
            // attributes from separate JSON records end up under one key.
            string recordIDToLookup = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyAttributeProfileID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

            // TryGetValue below overwrites this, leaving null when the key is new, so the method
            // returns a list only if the key already existed.
            List<ESDRecordOrderLineAttribute> recordList = null;

            // A blank profile ID skips the whole record: nothing is read, nothing is added and
            // null is returned.
            if (string.IsNullOrWhiteSpace(recordIDToLookup) == false)
            {
                ESDRecordOrderLineAttribute newESDAttributeRecord = new ESDRecordOrderLineAttribute();

                // Each field is read only if the mapping names it; unmapped fields keep the
                // record's own defaults, which the blank check below then sees.
                if (export.exportFieldMap.ContainsKey("keyAttributeID") == true)
                    newESDAttributeRecord.keyAttributeID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyAttributeID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

                if (export.exportFieldMap.ContainsKey("attributeCode") == true)
                    newESDAttributeRecord.attributeCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("attributeCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);

                //Check to see if attribute is blank
                if (string.IsNullOrWhiteSpace(newESDAttributeRecord.keyAttributeID) == false || string.IsNullOrWhiteSpace(newESDAttributeRecord.attributeCode) == false)
                {
                    // Name, value and internal ID are read only after the blank check passes, so
                    // an attribute with neither ID nor code costs no further lookups.
                    if (export.exportFieldMap.ContainsKey("attributeName") == true)
                        newESDAttributeRecord.attributeName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("attributeName"), dataRecord, recordIndex, recordSetIndex, pageNumber);

                    // Read as a string like the other attribute fields; no type conversion is done
                    // here.
                    if (export.exportFieldMap.ContainsKey("attributeValue") == true)
                        newESDAttributeRecord.attributeValue = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("attributeValue"), dataRecord, recordIndex, recordSetIndex, pageNumber);                  

                    // Uses the same "internalID" mapping key as the payment builder, so one
                    // mapping entry serves whichever record type the mapping describes.
                    if (export.exportFieldMap.ContainsKey("internalID") == true)
                        newESDAttributeRecord.internalID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("internalID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

                    //Add to record dictionary
                    if (recordDictionary.TryGetValue(recordIDToLookup, out recordList) == true)
                    {
                        // Existing key: the attribute is appended to the list already stored, and
                        // that same list is what the method returns.
                        recordList.Add(newESDAttributeRecord);
                    }
                    else
                    {
                        // First attribute for this profile ID: a new one-element list is stored,
                        // but recordList stays null from the failed TryGetValue, so null is
                        // returned even though a record was added.
                        recordDictionary.Add(recordIDToLookup, new List<ESDRecordOrderLineAttribute>() { newESDAttributeRecord });
                    }
                }
            }
            // Callers get the list only on the append path; for a first entry, a blank profile ID
            // or a blank attribute the result is null, so the dictionary is the reliable place to
            // read results.
            return recordList;
        }

        /// <summary>
        /// Adds ESDRecordOrderSurcharge record to a list
        /// </summary>
        public static ESDRecordOrderSurcharge addSalesOrderSurchargeRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, 
            int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordOrderSurcharge> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            // Built before the blank check and returned either way, so callers always get an
            // object even when nothing was added to the list.
            ESDRecordOrderSurcharge newESDSurchargeRecord = new ESDRecordOrderSurcharge();

            // Key ID and code are read first because the blank check below depends only on these
            // two.
            if (export.exportFieldMap.ContainsKey("keySurchargeID") == true)
                newESDSurchargeRecord.keySurchargeID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keySurchargeID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

            if (export.exportFieldMap.ContainsKey("surchargeCode") == true)
                newESDSurchargeRecord.surchargeCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("surchargeCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);

            //Check to see if surcharge is blank
            if (string.IsNullOrWhiteSpace(newESDSurchargeRecord.keySurchargeID) == false || string.IsNullOrWhiteSpace(newESDSurchargeRecord.surchargeCode) == false)
            {
                // Label, description and language are read only for a non-blank surcharge.
                if (export.exportFieldMap.ContainsKey("surchargeLabel") == true)
                    newESDSurchargeRecord.surchargeLabel = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("surchargeLabel"), dataRecord, recordIndex, recordSetIndex, pageNumber);

                if (export.exportFieldMap.ContainsKey("surchargeDescription") == true)
                    newESDSurchargeRecord.surchargeDescription = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("surchargeDescription"), dataRecord, recordIndex, recordSetIndex, pageNumber);

                if (export.exportFieldMap.ContainsKey("language") == true)
                    newESDSurchargeRecord.language = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("language"), dataRecord, recordIndex, recordSetIndex, pageNumber);

                // The six price fields use the decimal reader with decimal.Zero passed in; a
                // mapped field is read, an unmapped one keeps the record's own default.
                if (export.exportFieldMap.ContainsKey("priceExTax") == true)
                    newESDSurchargeRecord.priceExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("priceExTax"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);                

                if (export.exportFieldMap.ContainsKey("priceIncTax") == true)
                    newESDSurchargeRecord.priceIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("priceIncTax"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);

                if (export.exportFieldMap.ContainsKey("priceTax") == true)
                    newESDSurchargeRecord.priceTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("priceTax"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);

                if (export.exportFieldMap.ContainsKey("priceUndiscountedExTax") == true)
                    newESDSurchargeRecord.priceUndiscountedExTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("priceUndiscountedExTax"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);

                if (export.exportFieldMap.ContainsKey("priceUndiscountedIncTax") == true)
                    newESDSurchargeRecord.priceUndiscountedIncTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("priceUndiscountedIncTax"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);

                if (export.exportFieldMap.ContainsKey("priceUndiscountedTax") == true)
                    newESDSurchargeRecord.priceUndiscountedTax = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("priceUndiscountedTax"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
                
                //Add to record list
                recordList.Add(newESDSurchargeRecord);
            }

            // The caller cannot tell from this value alone whether it was appended; a blank
            // surcharge is returned but was not put in recordList.
            return newESDSurchargeRecord;
        }

        /// <summary>
        /// Adds ESDRecordOrderPayment record to a list
        /// </summary>
        public static ESDRecordOrderPayment addSalesOrderPaymentRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex,
            int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordOrderPayment> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            // Unlike the surcharge builder, this record is appended whatever the blank check
            // decides.
            ESDRecordOrderPayment newESDPaymentRecord = new ESDRecordOrderPayment();

            // Payment method and type ID are the two fields the blank check looks at.
            if (export.exportFieldMap.ContainsKey("paymentMethod") == true)
                newESDPaymentRecord.paymentMethod = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("paymentMethod"), dataRecord, recordIndex, recordSetIndex, pageNumber);

            if (export.exportFieldMap.ContainsKey("keyPaymentTypeID") == true)
                newESDPaymentRecord.keyPaymentTypeID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyPaymentTypeID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

            //Check to see if payment is blank
            if (string.IsNullOrWhiteSpace(newESDPaymentRecord.paymentMethod) == false || string.IsNullOrWhiteSpace(newESDPaymentRecord.keyPaymentTypeID) == false)
            {
                // Receipt, proprietary code, internal ID and amount are filled only when method or
                // type ID is present.
                if (export.exportFieldMap.ContainsKey("paymentReceipt") == true)
                    newESDPaymentRecord.paymentReceipt = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("paymentReceipt"), dataRecord, recordIndex, recordSetIndex, pageNumber);

                if (export.exportFieldMap.ContainsKey("paymentProprietaryCode") == true)
                    newESDPaymentRecord.paymentProprietaryCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("paymentProprietaryCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);

                if (export.exportFieldMap.ContainsKey("internalID") == true)
                    newESDPaymentRecord.internalID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("internalID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

                // Amount goes through the decimal reader with decimal.Zero passed in, like the
                // surcharge prices.
                if (export.exportFieldMap.ContainsKey("paymentAmount") == true)
                    newESDPaymentRecord.paymentAmount = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("paymentAmount"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);

            }
            //Add to record list
            recordList.Add(newESDPaymentRecord);
            // The add sits outside the blank check, so a record with neither method nor type ID is
            // still in recordList, holding only those two read fields.
            return newESDPaymentRecord;
        }

        //*************************************************************************************************************************************************

        //Export Data Source Session helper functions
        //*************************************************************************************************************************************************

        public static ESDocument createDataSourceSession(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, out string dataSourceSessionID)
        {
            // Label passed to every message this method builds, so all its messages name the
            // session-creation step.
            string dataExportTypeDesc = "Data Source Session Creation";
            // The result starts as an unknown error; any path that never overwrites it reports
            // failure, e.g. a successful response with no matching record leaves this status.
            ESDocument result = new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                dataExportTypeDesc, 5,"",AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME));

            AdaptorDataMapping export = dataExport;
            AdaptorDataSourceWSJSON dataSource = null;
            Dictionary<string, string>  resultConfigs = new Dictionary<string, string>();
            // Empty until a successful record supplies one; the final success check depends on it,
            // so it must start blank rather than carry a value from earlier.
            dataSourceSessionID = "";
            // Session creation reads a single response, so the page number stays 1 for every field
            // read.
            int pageNumber = 1;
            JObject requestParams = new JObject();

            // A null mapping or an empty built query is treated as a configuration error and no
            // request is made.
            if (export != null && export.builtDataQuery.Length > 0)
            {
                try
                {
                    List<JToken> responseRecordSets = new List<JToken>();
                    // Direct cast: a data source of any other type throws InvalidCastException,
                    // which the catch below turns into a processing error.
                    dataSource = (AdaptorDataSourceWSJSON)dataExport.adaptorDataSource;
                    // The parts are joined with no separator, so protocol, address and location
                    // must already carry their own slashes.
                    string URIPath = dataSource.dataSourceHTTPProtocol + dataSource.dataSourceAddress + export.sourceURILocation;
                    string postData = export.sourceContent;

                    // The returned message is not stored, so this call matters only for whatever
                    // the call itself does with it.
                    Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataExportTypeDesc, 10, "API URI: " + URIPath);

                    // The blank session ID is sent because no session exists yet; the record sets
                    // come back through the out parameter.
                    WebResultHTTPResponse responseResult = getExportDataFromWebService(adaptor, dataSource, URIPath, dataSourceSessionID, dataExportTypeDesc, postData, export.sourceHeaders, 
                        export.sourceResult, export.sourceMethod, export.sourceResponseStorageLocation, pageNumber, out responseRecordSets, out requestParams);

                    // A successful status with a null record-set list falls into the else branch
                    // and copies that status and message.
                    if (responseResult.resultStatus == WebResultConstants.RESULT_SUCCESS && responseRecordSets != null)
                    {
                        foreach (JToken dataRecordsRoot in responseRecordSets)
                        {
                            // Starts at -1 so the increment at the top of the path loop makes the
                            // first path index 0.
                            int recordSetIndex = -1;

                            //Split table path in case of union tables and get enumerator
                            string[] dataRecordsPathList = System.Text.RegularExpressions.Regex.Split(export.sourceTable, "--UNION--");

                            // For "$.a --UNION-- $.b" the loop runs twice with recordSetIndex 0
                            // then 1; each path is trimmed before SelectTokens, so spaces around
                            // the separator are harmless.
                            foreach (string dataRecordsPath in dataRecordsPathList)
                            {
                                // Counts paths per response root and resets for each root, so the
                                // same path gets the same index in every root.
                                recordSetIndex++;
                                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataExportTypeDesc, 10, "Record Set Path: " + dataRecordsPath);

                                //Iterate through the result data records
                                var dataRecords = dataRecordsRoot.SelectTokens(dataRecordsPath.Trim());

                                // A path that selects nothing simply adds no records, leaving the
                                // result as it was.
                                foreach (JToken dataRecord in dataRecords)
                                {
                                    // Both values are read from the same record with record index
                                    // 0, so the expected value may itself come from the response
                                    // or from the mapping.
                                    string resultFieldValue = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("resultFieldName"), dataRecord, 0, recordSetIndex, pageNumber);
                                    string resultSuccessFieldValue = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("resultSuccessFieldValue"), dataRecord, 0, recordSetIndex, pageNumber);

                                    //Check to see status was successful
                                    if (resultFieldValue == resultSuccessFieldValue)
                                    {
                                        // A later successful record overwrites an earlier ID, so
                                        // the last matching record in the response wins.
                                        if (export.exportFieldMap.ContainsKey("dataSourceSessionID") == true)
                                            dataSourceSessionID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("dataSourceSessionID"), dataRecord, 0, recordSetIndex, pageNumber);
                                    }
                                    else
                                    {
                                        //Log error
                                        if (string.IsNullOrWhiteSpace(dataSourceSessionID) == true)
                                        {
                                            // The error is kept only while no ID has been
                                            // captured, so a mismatch after a successful record
                                            // does not override it.
                                            result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataExportTypeDesc, 4, "Server response doesn't match expected value. Expected: " + resultSuccessFieldValue + " Received: " + resultFieldValue);
                                            result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                        }
                                    }
                                }
                            } //sourceTable
                        }
                    }
                    else
                    {
                        // Transport or HTTP failures keep the web-service status and message
                        // unchanged.
                        result.resultStatus = responseResult.resultStatus;
                        result.message = responseResult.message;
                    }

                }
                catch (Exception err)
                {
                    // Exceptions from the cast, the request or the JSON path lookup end here as a
                    // processing error with the exception message.
                    result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataExportTypeDesc, 4, err.Message);
                    result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
            }
            else
            {
                // Message code 6 pairs with the incorrect-configuration status for a missing
                // mapping or empty query.
                result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataExportTypeDesc, 6, "");
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            //If generation process was successful then set the results
            if (string.IsNullOrWhiteSpace(dataSourceSessionID) == false)
            {
                // Any captured session ID forces success, even over an earlier mismatch error or
                // an exception thrown after the ID was read.
                result.configs = resultConfigs;
                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
                result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataExportTypeDesc, 1, "Session ID: " + dataSourceSessionID);
            }

            return result;
        }

        public static ESDocument destroyDataSourceSession(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string dataSourceSessionID)
        {
            string dataExportTypeDesc = "Data Source Session Destroy";
            // Same unknown-error default as session creation: without a matching record this
            // status is what the caller gets.
            ESDocument result = new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                dataExportTypeDesc, 5, "", AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME));

            AdaptorDataMapping export = dataExport;
            AdaptorDataSourceWSJSON dataSource = null;
            Dictionary<string, string> resultConfigs = new Dictionary<string, string>();
            int pageNumber = 1;
            JObject requestParams = new JObject();

            if (export != null && export.builtDataQuery.Length > 0)
            {
                try
                {
                    List<JToken> responseRecordSets = new List<JToken>();
                    dataSource = (AdaptorDataSourceWSJSON)dataExport.adaptorDataSource;
                    string URIPath = dataSource.dataSourceHTTPProtocol + dataSource.dataSourceAddress + export.sourceURILocation;
                    string postData = export.sourceContent;

                    Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataExportTypeDesc, 10, "API URI: " + URIPath);

                    // The existing session ID goes with the request so the server knows which
                    // session to end.
                    WebResultHTTPResponse responseResult = getExportDataFromWebService(adaptor, dataSource, URIPath, dataSourceSessionID, dataExportTypeDesc, postData, export.sourceHeaders, 
                        export.sourceResult, export.sourceMethod, export.sourceResponseStorageLocation, pageNumber, out responseRecordSets, out requestParams);

                    if (responseResult.resultStatus == WebResultConstants.RESULT_SUCCESS && responseRecordSets != null)
                    {
                        foreach (JToken dataRecordsRoot in responseRecordSets)
                        {
                            int recordSetIndex = -1;

                            //Split table path in case of union tables and get enumerator
                            string[] dataRecordsPathList = System.Text.RegularExpressions.Regex.Split(export.sourceTable, "--UNION--");

                            foreach (string dataRecordsPath in dataRecordsPathList)
                            {
                                recordSetIndex++;
                                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataExportTypeDesc, 10, "Record Set Path: " + dataRecordsPath);

                                //Iterate through the result data records
                                var dataRecords = dataRecordsRoot.SelectTokens(dataRecordsPath.Trim());

                                // Every record in every selected path is checked; a mismatch does
                                // not stop the loop.
                                foreach (JToken dataRecord in dataRecords)
                                {
                                    string resultFieldValue = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("resultFieldName"), dataRecord, 0, recordSetIndex, pageNumber);
                                    string resultSuccessFieldValue = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("resultSuccessFieldValue"), dataRecord, 0, recordSetIndex, pageNumber);

                                    //Check to see status was successful
                                    if (resultFieldValue == resultSuccessFieldValue)
                                    {
                                        // Any one matching record sets success, and later
                                        // mismatches do not undo it because the else branch never
                                        // touches the result.
                                        result.configs = resultConfigs;
                                        result.resultStatus = WebResultConstants.RESULT_SUCCESS;
                                        result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataExportTypeDesc, 1, "");
                                    }
                                    else
                                    {
                                        // Only a message is built here; the result is left as it
                                        // was, so a response with no matching record stays an
                                        // unknown error.
                                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataExportTypeDesc, 10, "Error: Session failed to be destroyed. API URI: " + URIPath);
                                    }
                                }
                            } //sourceTable
                        }
                    }
                    else
                    {
                        // A failed request passes the web-service status and message straight
                        // through.
                        result.resultStatus = responseResult.resultStatus;
                        result.message = responseResult.message;
                    }

                }
                catch (Exception err)
                {
                    result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataExportTypeDesc, 4, err.Message);
                    result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
            }
            else
            {
                result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataExportTypeDesc, 6, "");
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            return result;
        }

        /// <summary>
        /// Zero means an open bound; the clause starts with andOperator so it can be appended to an
        /// existing condition.
        /// </summary>
        public static string setRecordDateClause(long beginDate, long endDate, string columnName, string andOperator, string lessThanEqualOperator, string greaterThanEqualOperator)
        {
            string dateWhereClause = "";

            if (beginDate != 0 && endDate != 0)
            {
                // With beginDate 100, endDate 200, column "date" and operators " AND ", "<=", ">="
                // this yields " AND date>=100 AND date<=200"; operators carry their own spacing.
                dateWhereClause = andOperator + columnName + greaterThanEqualOperator + beginDate + andOperator + columnName + lessThanEqualOperator + endDate;
            }
            else if (beginDate != 0)
            {
                dateWhereClause = andOperator + columnName + greaterThanEqualOperator + beginDate;
            }
            else if (endDate != 0)
            {
                dateWhereClause = andOperator + columnName + lessThanEqualOperator + endDate;
            }

            return dateWhereClause;
        }

        /// <summary>
        /// When ignoreZeroDates is false both bounds are used literally, so zero is a real bound
        /// rather than an open one.
        /// </summary>
        public static bool isDateWithinRange(long beginDate, long endDate, long date, bool ignoreZeroDates)
        {
            var isWithinRange = false;

            // && binds tighter than ||, so this is (both set) OR (zeros not ignored); with
            // ignoreZeroDates false, begin 0, end 0 and date 5 the result is false, while begin 0,
            // end 100, date 50 is true.
            if (beginDate != 0 && endDate != 0 || ignoreZeroDates == false)
            {
                isWithinRange = date >= beginDate && date <= endDate;
            }
            else if (beginDate != 0)
            {
                isWithinRange = date >= beginDate;
            }
            else if (endDate != 0)
            {
                isWithinRange = date <= endDate;
            }
            else if (ignoreZeroDates == true && beginDate == 0 && endDate == 0)
            {
                // Reached only with ignoreZeroDates true and both bounds zero, so an unbounded
                // range accepts every date.
                isWithinRange = true;
            }

            return isWithinRange;
        }

        /// <summary>
        /// Like setRecordDateClause but writes each bound as formatted text instead of the raw
        /// number; zero again means that bound is left out.
        /// </summary>
        public static string setRecordDateStringClause(long beginDate, long endDate, string columnName, string dateFormat, string andOperator, string lessThanEqualOperator, string greaterThanEqualOperator)
        {
            string dateWhereClause = "";

            if (beginDate != 0 && endDate != 0)
            {
                // Timestamps are milliseconds from the UTC epoch, turned into the host's local
                // time before formatting; 86400000 is one day past the epoch in UTC, then shifted
                // by the host's offset.
                dateWhereClause = andOperator + columnName + greaterThanEqualOperator + epochDateTime.AddMilliseconds(beginDate).ToLocalTime().ToString(dateFormat) + andOperator + columnName + lessThanEqualOperator + epochDateTime.AddMilliseconds(endDate).ToLocalTime().ToString(dateFormat);
            }
            else if (beginDate != 0)
            {
                dateWhereClause = andOperator + columnName + greaterThanEqualOperator + epochDateTime.AddMilliseconds(beginDate).ToLocalTime().ToString(dateFormat);
            }
            else if (endDate != 0)
            {
                dateWhereClause = andOperator + columnName + lessThanEqualOperator + epochDateTime.AddMilliseconds(endDate).ToLocalTime().ToString(dateFormat);
            }

            return dateWhereClause;
        }

        /// <summary>
        /// Pages through the status endpoint and reports success when every page request succeeds;
        /// the returned configs list the mapped field names.
        /// </summary>
        public static WebResult getAdaptorStatus(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string dataSourceSessionID)
        {
            string dataExportTypeDesc = "Adaptor Status";
            WebResult result = new WebResult(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                dataExportTypeDesc, 5, "", AdaptorDataSourceTypeWSJSONDataImporter.DATA_SOURCE_INTERNAL_NAME));

            AdaptorDataMapping export = dataExport;
            AdaptorDataSourceWSJSON dataSource = null;
            Dictionary<string, string> resultConfigs = new Dictionary<string, string>();
            // Stays true only if every page request succeeded and nothing threw; it alone decides
            // the final success block.
            bool ok = true;
            JObject requestParams = new JObject();
            // Blank for the first page, then set from each response so the next page request can
            // send it.
            string pageIdentifier = "";

            if (export != null && export.builtDataQuery.Length > 0)
            {
                try
                {
                    // Starts true only to enter the loop; each pass resets it and only
                    // hasMorePagesOfRecords can set it again.
                    bool hasMorePages = true;
                    int pageNumber = 1;

                    while (hasMorePages == true)
                    {
                        // A failed request or a page judged to be the last leaves this false,
                        // ending the loop.
                        hasMorePages = false;
                        List<JToken> responseRecordSets = new List<JToken>();
                        dataSource = (AdaptorDataSourceWSJSON)dataExport.adaptorDataSource;

                        // The Replace calls bind to sourceURILocation only, so placeholders in
                        // protocol or address are not replaced. With 50 records per page and
                        // pageNumber 3: {recordsPerPage}=50, {pageOffset}=100, {pageNumber}=3,
                        // {pageIndex}=2.
                        string URIPath = dataSource.dataSourceHTTPProtocol + dataSource.dataSourceAddress + export.sourceURILocation
                            .Replace("{recordsPerPage}", dataSource.recordsPerPageCount.ToString())
                            .Replace("{pageOffset}", ((pageNumber - 1) * dataSource.recordsPerPageCount).ToString())
                            .Replace("{pageNumber}", (pageNumber).ToString())
                            .Replace("{pageIndex}", (pageNumber - 1).ToString());

                        // The request body gets the same four placeholder values as the URI
                        // location.
                        string postData = export.sourceContent
                            .Replace("{recordsPerPage}", dataSource.recordsPerPageCount.ToString())
                            .Replace("{pageOffset}", ((pageNumber - 1) * dataSource.recordsPerPageCount).ToString())
                            .Replace("{pageNumber}", (pageNumber).ToString())
                            .Replace("{pageIndex}", (pageNumber - 1).ToString());

                        // Headers go through the shared hook replacer, which also gets the current
                        // pageIdentifier; the three blank arguments fill its other slots.
                        string sourceHeaders = replaceDataExportMappingHooks(export.sourceHeaders, dataSource.recordsPerPageCount, pageNumber, "", "", "", pageIdentifier);
                        // Written before the call so the request can use them; the out parameter
                        // then replaces requestParams with what the call returns.
                        requestParams["pageNumber"] = pageNumber;
                        requestParams["pageIdentifier"] = pageIdentifier;

                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Sell Units", 10, "API URI: " + URIPath + " Page Number: " + pageNumber);

                        // This overload also takes the current requestParams, and the same
                        // variable receives the updated object.
                        WebResultHTTPResponse responseResult = getExportDataFromWebService(adaptor, dataSource, URIPath, dataSourceSessionID, dataExportTypeDesc, postData, sourceHeaders,
                            export.sourceResult, export.sourceMethod, export.sourceResponseStorageLocation, pageNumber, requestParams, out responseRecordSets, out requestParams);

                        if (responseResult.resultStatus == WebResultConstants.RESULT_SUCCESS && responseRecordSets != null)
                        {
                            // Counts records across all roots and paths of this page and restarts
                            // at 0 each page; it is the record count handed to the more-pages
                            // check.
                            int recordIndex = 0;

                            foreach (JToken dataRecordsRoot in responseRecordSets)
                            {
                                int recordSetIndex = -1;

                                //Split table path in case of union tables and get enumerator
                                string[] dataRecordsPathList = System.Text.RegularExpressions.Regex.Split(export.sourceTable, "--UNION--");
                                
                                foreach (string dataRecordsPath in dataRecordsPathList)
                                {
                                    recordSetIndex++;
                                    Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataExportTypeDesc, 10, "Record Set Path: " + dataRecordsPath);
                                    
                                    //Iterate through the result data records
                                    var dataRecords = dataRecordsRoot.SelectTokens(dataRecordsPath.Trim());

                                    foreach (JToken dataRecord in dataRecords)
                                    {
                                        // Without an "isAvailable" mapping no record is checked,
                                        // and only the request outcome decides the result.
                                        if (export.exportFieldMap.ContainsKey("isAvailable") == true)
                                        {
                                            var isAvailable = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("isAvailable"), dataRecord, recordIndex); 

                                            if (isAvailable == "Y")
                                            {
                                                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
                                                result.message = "";
                                                // Leaves only the record loop of the current path,
                                                // skipping the increment below, so the matching
                                                // record is not counted in recordIndex; other paths
                                                // and roots are still processed.
                                                break;
                                            }
                                        }

                                        // Also serves as the record index for field reads, so each
                                        // record on a page gets its own index even across union
                                        // paths.
                                        recordIndex++;
                                    }
                                }

                                //Get the pageIdentifier
                                if (string.IsNullOrWhiteSpace(dataExport.intervalField) == false)
                                {
                                    // The interval field has its hooks replaced, is evaluated
                                    // against requestParams and used as a path into the response
                                    // root; with several roots, the last root's value is the one
                                    // the next page uses.
                                    pageIdentifier = UtilsDataParserWebServiceJSON.getRecordFieldValueString(UtilsDataParserWebServiceJSON.evaluateJSONExpression(replaceDataExportMappingHooks(dataExport.intervalField, dataSource.recordsPerPageCount, pageNumber, null, null, null, pageIdentifier), requestParams, 0, 0, pageNumber), dataRecordsRoot, 0, 0, pageNumber);
                                }
                            }

                            //Evaluate the rest of the intervals to see if there are records in the next page
                            if (hasMorePages == false)
                            {
                                // Decides paging from this page's record count, the page size, the
                                // page identifier and the interval table.
                                hasMorePages = hasMorePagesOfRecords(adaptor, dataExportTypeDesc, recordIndex, dataSource.recordsPerPageCount, pageNumber, pageIdentifier, requestParams, dataExport.intervalTable, responseRecordSets);
                            } //hasMorePages

                        }
                        else
                        {
                            result.resultStatus = responseResult.resultStatus;
                            result.message = responseResult.message;
                            ok = false;
                        }

                        // Increments even after a failure, but the loop has already been set to
                        // end because hasMorePages stays false.
                        pageNumber++;
                    } //hasMorePages = true

                    if (ok == true)
                    {
                        // Fresh dictionary with this single Add per call, so the duplicate-key
                        // exception of Add cannot occur here.
                        resultConfigs.Add("dataFields",generateColumnList(export.exportFieldMap));
                    }

                }
                catch (Exception err)
                {
                    result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataExportTypeDesc, 4, err.Message);
                    result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                    ok = false;
                }
            }
            else
            {
                result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataExportTypeDesc, 6, "");
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                ok = false;
            }

            //If generation process was successful then set the results
            if (ok == true)
            {
                // Overwrites whatever the page loop set, giving a plain success message with the
                // field list in configs.
                result.configs = resultConfigs;
                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
                result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, dataExportTypeDesc, 1, "");
            }

            return result;
        }

        /// <summary>
        /// Joins the keys with commas in the dictionary's enumeration order; an empty dictionary
        /// gives "" and the string arrays are ignored.
        /// </summary>
        public static string generateColumnList(Dictionary<string, string[]> columnDictionary)
        {
            string columnStr = "";
            string delimiter = "";

            foreach (KeyValuePair<string, string[]> columnField in columnDictionary)
            {
                // The delimiter is empty on the first pass, so keys "isAvailable" and "internalID"
                // give "isAvailable,internalID" with no leading or trailing comma.
                columnStr = columnStr + delimiter + columnField.Key;
                delimiter = ",";
            }

            return columnStr;
        }
    }
}
//*************************************************************************************************************************************************
