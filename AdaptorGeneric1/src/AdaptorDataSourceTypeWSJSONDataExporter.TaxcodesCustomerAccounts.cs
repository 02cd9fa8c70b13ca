/*
 * Exports tax codes and customer accounts from a JSON web service data source into standards
 * documents. Each public get method starts from a document preset to an unknown-error state,
 * checks that the mapping has a built query, then calls requestRecordData with a callback that
 * turns each JSON record into a list entry or a dictionary entry. For customer accounts, payment
 * type IDs and location IDs are first gathered into dictionaries keyed by upper-cased account ID;
 * the accounts are then fetched and those lists attached to them, and a failure in either side
 * export stops the account export. On success, incomplete-file cleanup runs for the mappings, then
 * the records, a dataFields config and a success status are set. The callbacks carry state between
 * calls through their ref key parameters and the shared collections they receive.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json.Linq;

using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeWSJSONDataExporter
    {
        #region Taxcode

        /// <summary>
        /// The document's status stays RESULT_ERROR_UNKNOWN unless a branch below overwrites it,
        /// and it reports success only when the data request returns status 1 and no exception is
        /// thrown.
        /// </summary>
        public static ESDocumentTaxcode getTaxcodes(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string dataSourceSessionID)
        {
            // Starting with an error status, message code 5 and an empty record array means every
            // path returns a well-formed document even if no branch sets a status.
            ESDocumentTaxcode taxcodeDocument = new ESDocumentTaxcode(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                "Taxcode", 5), new ESDRecordTaxcode[0], null);
            AdaptorDataMapping taxcodeExport = dataExport;

            List<ESDRecordTaxcode> recordList = new List<ESDRecordTaxcode>();
            // Filled only on success, with a single dataFields entry describing the mapped
            // columns.
            Dictionary<string, string> configs = new Dictionary<string, string>();
            // The single success flag: it gates both the incomplete-file cleanup and the final
            // copy of records into the document.
            bool dataExportFiledsExist = false;

            // An absent mapping or an empty built query goes to the else branch and is reported as
            // a connector configuration error without any request being made.
            if (taxcodeExport != null && taxcodeExport.builtDataQuery.Length > 0)
            {
                try
                {
                    //Create Empty JSON Object
                    JObject requestParams = new JObject();

                    // requestRecordData calls addTaxcodeRecordToList for each JSON record and that
                    // callback appends to recordList; no dictionary is used here, hence the null
                    // argument.
                    ESDocument taxcodeExportResultDocument = requestRecordData(new AddRecordToDataExportList<ESDRecordTaxcode>(AdaptorDataSourceTypeWSJSONDataExporter.addTaxcodeRecordToList), recordList, null, adaptor,
                        dataExport, "Taxcode", requestParams, dataSourceSessionID);

                    // Only status 1 counts as success; the column list for dataFields is generated
                    // from the mapping's exportFieldMap, not from the records received.
                    if (taxcodeExportResultDocument.resultStatus == 1)
                    {
                        configs.Add("dataFields", AdaptorDataSourceTypeWSJSONDataExporter.generateColumnList(taxcodeExport.exportFieldMap));

                        dataExportFiledsExist = true;
                    }
                    else
                    {
                        // The data source's own status and message are passed through so the
                        // caller sees why the request failed; the success flag stays false.
                        taxcodeDocument.resultStatus = taxcodeExportResultDocument.resultStatus;
                        taxcodeDocument.message = taxcodeExportResultDocument.message;
                    }

                }
                catch (Exception ex)
                {
                    // Any exception from the request or the column list becomes message code 4
                    // carrying the exception text, with a data source processing error status; no
                    // records are returned.
                    taxcodeDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Taxcode", 4, ex.Message);
                    taxcodeDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

            }
            else
            {
                //No valid export fields nothing to export
                taxcodeDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                    "Taxcode", 6);
                // Reached when there is nothing to query, so the error is classed as configuration
                // rather than processing.
                taxcodeDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }


            if (dataExportFiledsExist)
            {
                //Check to See if there is any .tmp file which indicates one of the dataExports was incomplete
                //which means this dataExports (per SyncDefType) is not complete
                List<AdaptorDataMapping> dataMappingList = new List<AdaptorDataMapping>();
                // Only the tax code mapping takes part in the cleanup for this export.
                dataMappingList.Add(taxcodeExport);
                // The flag passed here is always true, since this call sits inside the same check.
                removeDataExportsResponseDataDirectoryIncompleteFiles(dataExportFiledsExist, dataMappingList);
            }


            if (dataExportFiledsExist)
            {
                // ToArray copies the accumulated records, so the document holds its own array
                // independent of recordList.
                taxcodeDocument.dataRecords = recordList.ToArray();
                taxcodeDocument.configs = configs;
                // Success overwrites whatever status the document held before.
                taxcodeDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                taxcodeDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                    "Taxcode", 1);
            }


            return taxcodeDocument;
        }

        /// <summary>
        /// Collapses only runs of consecutive rows with the same keyTaxcodeID, keeping the first of
        /// each run; non-adjacent repeats are all added. For keys A, A, B, A the list becomes A, B,
        /// A. The second and third last-key refs, the unique key set and requestParams are not used
        /// here.
        /// </summary>
        public static ESDRecordTaxcode addTaxcodeRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber,
            ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordTaxcode> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            ESDRecordTaxcode taxcodeRecord = new ESDRecordTaxcode();
            // The key is always read; the other fields are read only when the mapping includes
            // them, so unmapped fields keep the record's default values.
            taxcodeRecord.keyTaxcodeID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyTaxcodeID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

            // The comparison is exact and case-sensitive, so "a" after "A" starts a new record.
            if (lastKeyRecordID != taxcodeRecord.keyTaxcodeID)
            {

                if (export.exportFieldMap.ContainsKey("description"))
                {
                    taxcodeRecord.description = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("description"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("taxcodePercentageRate"))
                {
                    taxcodeRecord.taxcodePercentageRate = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("taxcodePercentageRate"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("taxcode"))
                {
                    taxcodeRecord.taxcode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("taxcode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("taxcodeLabel"))
                {
                    taxcodeRecord.taxcodeLabel = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("taxcodeLabel"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                // A record whose key matches the previous row is built but never added, so the
                // caller only sees it through the return value.
                recordList.Add(taxcodeRecord);
            }

            // Updated on every row, added or not, so a whole run of equal keys stays collapsed to
            // its first row.
            lastKeyRecordID = taxcodeRecord.keyTaxcodeID;

            return taxcodeRecord;
        }

        #endregion


        #region Customer Account

        /// <summary>
        /// Runs up to three requests in order: payment types, locations, then accounts. The two
        /// side exports are optional and run only when their mapping is present, uses the JSON web
        /// service source type and maps both key fields; when skipped, their dictionary stays empty
        /// and accounts get no IDs of that kind.
        /// </summary>
        public static ESDocumentCustomerAccount getCustomerAccounts(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, AdaptorDataMapping locationCustomerAccountExport,
            AdaptorDataMapping customerAccountPaymentTypesExport, string dataSourceSessionID)
        {
            ESDocumentCustomerAccount customerAccountDocument = new ESDocumentCustomerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                "Customer Account", 5), new ESDRecordCustomerAccount[0], null);
            AdaptorDataMapping customerAccountExport = dataExport;

            List<ESDRecordCustomerAccount> recordList = new List<ESDRecordCustomerAccount>();
            Dictionary<string, string> configs = new Dictionary<string, string>();
            // Keyed by upper-cased account ID; each value lists payment type IDs in the order the
            // rows arrived.
            Dictionary<string, List<string>> customerAccountPaymentTypeDictionary = new Dictionary<string, List<string>>();
            // Same shape as the payment type dictionary, but holding location IDs.
            Dictionary<string, List<string>> customerAccountLocationDictionary = new Dictionary<string, List<string>>();
            bool dataExportFiledsExist = false;
            // Cleared when a side export fails, which skips every later request, including the
            // account export itself.
            bool tryCustomerAccount = true;

            HashSet<string> uniqueKeyRecordIDList = new HashSet<string>();
            // The same requestParams object is passed to all three requests, so anything one
            // request puts into it is present for the next.
            JObject requestParams = new JObject();

            if (customerAccountExport != null && customerAccountExport.builtDataQuery.Length > 0)
            {
                try
                {
                    //Customer Account Payment Types
                    if (customerAccountPaymentTypesExport != null && customerAccountPaymentTypesExport.adaptorDataSource != null && customerAccountPaymentTypesExport.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON &&
                        customerAccountPaymentTypesExport.exportFieldMap.ContainsKey("keyCustomerAccountID") &&
                        customerAccountPaymentTypesExport.exportFieldMap.ContainsKey("keyPaymentTypeID"))
                    {

                        // addCustomerAccountPaymentTypeRecordToDictionary fills
                        // customerAccountPaymentTypeDictionary row by row; no record list is used,
                        // hence the null argument.
                        ESDocument customerAccountPaymentTypeExportResultDocument = requestRecordData(
                            new AddRecordToDataExportDictionary<List<string>>(AdaptorDataSourceTypeWSJSONDataExporter.addCustomerAccountPaymentTypeRecordToDictionary),
                            customerAccountPaymentTypeDictionary, null, adaptor, customerAccountPaymentTypesExport,
                            "Customer Account", requestParams, dataSourceSessionID);

                        // A failed payment type export copies its status and message into the
                        // result and stops the whole export, leaving no cleanup and no records.
                        if (customerAccountPaymentTypeExportResultDocument.resultStatus != 1)
                        {
                            customerAccountDocument.resultStatus = customerAccountPaymentTypeExportResultDocument.resultStatus;
                            customerAccountDocument.message = customerAccountPaymentTypeExportResultDocument.message;

                            dataExportFiledsExist = false;
                            tryCustomerAccount = false;
                        }
                    }

                    //Customer Account Locations
                    if (tryCustomerAccount &&
                        locationCustomerAccountExport != null && locationCustomerAccountExport.adaptorDataSource != null && locationCustomerAccountExport.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON &&
                        locationCustomerAccountExport.exportFieldMap.ContainsKey("keyAccountID") &&
                        locationCustomerAccountExport.exportFieldMap.ContainsKey("keyLocationID"))
                    {

                        ESDocument locationCustomerExportResultDocument = requestRecordData(
                            new AddRecordToDataExportDictionary<List<string>>(AdaptorDataSourceTypeWSJSONDataExporter.addCustomerAccountLocationRecordToDictionary),
                            customerAccountLocationDictionary, null, adaptor, locationCustomerAccountExport,
                            "Customer Account", requestParams, dataSourceSessionID);

                        // Handled the same way as a failed payment type export: the result takes
                        // this status and message and the account export is skipped.
                        if (locationCustomerExportResultDocument.resultStatus != 1)
                        {
                            customerAccountDocument.resultStatus = locationCustomerExportResultDocument.resultStatus;
                            customerAccountDocument.message = locationCustomerExportResultDocument.message;

                            dataExportFiledsExist = false;
                            tryCustomerAccount = false;
                        }
                    }

                    if (tryCustomerAccount)
                    {
                        // Accounts are fetched last so both dictionaries are complete before the
                        // IDs are attached below.
                        ESDocument customerAccountExportResultDocument = requestRecordData(new AddRecordToDataExportList<ESDRecordCustomerAccount>(AdaptorDataSourceTypeWSJSONDataExporter.addCustomerAccountRecordToList),
                            recordList, null, adaptor, customerAccountExport, "Customer Account", requestParams, dataSourceSessionID);

                        if (customerAccountExportResultDocument.resultStatus == 1)
                        {
                            List<string> customerAccountPaymentTypeList = null;
                            // Attaches payment type IDs by upper-casing each account ID, matching
                            // the upper-cased dictionary keys; for example, a dictionary entry
                            // "ABC" holding CASH and CARD gives account "abc" the array CASH,
                            // CARD. Accounts with no entry keep their default keyPaymentTypeIDs.
                            // The account callback only adds records with non-blank IDs, so
                            // ToUpper has a value here.
                            foreach (ESDRecordCustomerAccount customerAccount in recordList)
                            {
                                customerAccountPaymentTypeList = null;
                                // Each match is converted with ToArray, so the account holds its
                                // own copy of the ID list.
                                if (customerAccountPaymentTypeDictionary.TryGetValue(customerAccount.keyCustomerAccountID.ToUpper(), out customerAccountPaymentTypeList))
                                {
                                    customerAccount.keyPaymentTypeIDs = customerAccountPaymentTypeList.ToArray();
                                }
                            }

                            List<string> customerAccountLocationList = null;
                            // Attaches location IDs the same way, by upper-cased account ID;
                            // accounts with no matching entry keep their default keyLocationIDs.
                            foreach (ESDRecordCustomerAccount customerAccount in recordList)
                            {
                                customerAccountLocationList = null;
                                if (customerAccountLocationDictionary.TryGetValue(customerAccount.keyCustomerAccountID.ToUpper(), out customerAccountLocationList))
                                {
                                    customerAccount.keyLocationIDs = customerAccountLocationList.ToArray();
                                }
                            }


                            // dataFields describes only the customer account mapping's columns,
                            // not those of the payment type or location mappings.
                            configs.Add("dataFields", AdaptorDataSourceTypeWSJSONDataExporter.generateColumnList(customerAccountExport.exportFieldMap));

                            dataExportFiledsExist = true;
                        }
                        else
                        {
                            // A failed account request passes its status and message through; the
                            // dictionaries already filled are discarded.
                            customerAccountDocument.resultStatus = customerAccountExportResultDocument.resultStatus;
                            customerAccountDocument.message = customerAccountExportResultDocument.message;
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Any exception from the three requests or the attaching loops ends up here
                    // with message code 4 and a data source processing error.
                    customerAccountDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                        "Customer Account", 4, ex.Message);
                    customerAccountDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

            }
            else
            {
                //No valid export fields nothing to export
                customerAccountDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                    "Customer Account", 6);
                // Side exports are never attempted when the main account mapping has no built
                // query.
                customerAccountDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }


            if (dataExportFiledsExist)
            {
                //Check to See if there is any .tmp file which indicates one of the dataExports was incomplete
                //which means this dataExports (per SyncDefType) is not complete
                List<AdaptorDataMapping> dataMappingList = new List<AdaptorDataMapping>();
                // The cleanup list holds the payment type mapping and the account mapping, in that
                // order; the location mapping is not added.
                dataMappingList.Add(customerAccountPaymentTypesExport);
                dataMappingList.Add(customerAccountExport);
                removeDataExportsResponseDataDirectoryIncompleteFiles(dataExportFiledsExist, dataMappingList);
            }


            if (dataExportFiledsExist)
            {
                // Records are copied to an array only here, after both ID lists have been
                // attached.
                customerAccountDocument.dataRecords = recordList.ToArray();
                customerAccountDocument.configs = configs;
                customerAccountDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                customerAccountDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME,
                    "Customer Account", 1);
            }


            return customerAccountDocument;
        }

        /// <summary>
        /// Adds a row's payment type ID to its account's list when both IDs are non-blank and the
        /// pair differs from the previous row's pair. Repeats are caught only when adjacent: rows
        /// (c1,P1), (c1,P1), (c1,P2), (c1,P1) give "C1" the list P1, P2, P1. The comparison with
        /// the previous row is case-sensitive while the dictionary key is upper-cased, so (c1,P1)
        /// then (C1,P1) adds P1 twice. Returns the existing list after the add, or null when a new
        /// entry was created or the row was skipped.
        /// </summary>
        public static List<string> addCustomerAccountPaymentTypeRecordToDictionary(AdaptorDataMapping dataExport, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber,
            ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, Dictionary<string, List<string>> recordDictionary, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            string keyCustomerAccountID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("keyCustomerAccountID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            string keyPaymentTypeID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("keyPaymentTypeID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            List<string> paymentTypeIDList = null;

            if (!String.IsNullOrWhiteSpace(keyCustomerAccountID) && !String.IsNullOrWhiteSpace(keyPaymentTypeID) && (keyCustomerAccountID != lastKeyRecordID || keyPaymentTypeID != lastKeyRecordID2))
            {
                // Upper-casing the key makes "c1" and "C1" share one list; the payment type ID
                // itself is stored unchanged.
                if (recordDictionary.TryGetValue(keyCustomerAccountID.ToUpper(), out paymentTypeIDList))
                {
                    paymentTypeIDList.Add(keyPaymentTypeID);
                }
                else
                {
                    recordDictionary.Add(keyCustomerAccountID.ToUpper(), new List<string>() { keyPaymentTypeID });
                }
            }

            // Both last values are updated on every row, including skipped or blank ones, so a
            // blank row between two equal pairs lets the second one through.
            lastKeyRecordID = keyCustomerAccountID;
            lastKeyRecordID2 = keyPaymentTypeID;

            return paymentTypeIDList;
        }
        /// <summary>
        /// Works exactly like the payment type callback, but reads keyAccountID and keyLocationID
        /// and appends location IDs; the local named paymentTypeIDList holds location IDs here.
        /// Returns the existing list after the add, or null when a new entry was created or the row
        /// was skipped.
        /// </summary>
        public static List<string> addCustomerAccountLocationRecordToDictionary(AdaptorDataMapping dataExport, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber,
            ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, Dictionary<string, List<string>> recordDictionary, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            string keyCustomerAccountID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("keyAccountID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            string keyLocationID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("keyLocationID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            List<string> paymentTypeIDList = null;

            // A row is used only when both IDs are non-blank and the (account, location) pair
            // differs from the previous row's pair; the comparison is case-sensitive.
            if (!String.IsNullOrWhiteSpace(keyCustomerAccountID) && !String.IsNullOrWhiteSpace(keyLocationID) && (keyCustomerAccountID != lastKeyRecordID || keyLocationID != lastKeyRecordID2))
            {
                if (recordDictionary.TryGetValue(keyCustomerAccountID.ToUpper(), out paymentTypeIDList))
                {
                    paymentTypeIDList.Add(keyLocationID);
                }
                else
                {
                    recordDictionary.Add(keyCustomerAccountID.ToUpper(), new List<string>() { keyLocationID });
                }
            }

            // Updated on every row, skipped or not, so adjacent repeats of a pair are only
            // compared with the row just before them.
            lastKeyRecordID = keyCustomerAccountID;
            lastKeyRecordID2 = keyLocationID;

            return paymentTypeIDList;
        }

        /// <summary>
        /// Unlike the tax code callback, this one removes duplicates across the whole export:
        /// uniqueKeyRecordIDList holds every upper-cased account ID already added, so "abc"
        /// appearing anywhere after "ABC" is dropped. A blank or repeated ID returns null and
        /// resets lastKeyRecordID to an empty string. recordNumber, pageNumber's neighbours
        /// lastKeyRecordID2 and 3, and requestParams are not used.
        /// </summary>
        public static ESDRecordCustomerAccount addCustomerAccountRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber,
            ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordCustomerAccount> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            ESDRecordCustomerAccount customerAccountRecord = new ESDRecordCustomerAccount();
            customerAccountRecord.keyCustomerAccountID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyCustomerAccountID"), dataRecord, recordIndex, recordSetIndex, pageNumber);

            // Blank IDs are rejected before ToUpper is called, so the set lookup never sees a null
            // key.
            if (!String.IsNullOrWhiteSpace(customerAccountRecord.keyCustomerAccountID) && !uniqueKeyRecordIDList.Contains(customerAccountRecord.keyCustomerAccountID.ToUpper()))
            {

                // Each optional field is read only when the mapping lists it; unmapped fields keep
                // the record's defaults.
                if (export.exportFieldMap.ContainsKey("keyPriceLevelID"))
                {
                    customerAccountRecord.keyPriceLevelID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyPriceLevelID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("contactName"))
                {
                    customerAccountRecord.contactName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("contactName"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("orgName"))
                {
                    customerAccountRecord.orgName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("orgName"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("email"))
                {
                    customerAccountRecord.email = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("email"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("phone"))
                {
                    customerAccountRecord.phone = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("phone"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("accountClass"))
                {
                    customerAccountRecord.accountClass = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("accountClass"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("paymentTypes"))
                {
                    customerAccountRecord.paymentTypes = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("paymentTypes"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("keySalesRepID"))
                {
                    customerAccountRecord.keySalesRepID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keySalesRepID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("discount"))
                {
                    // Decimal fields use the decimal reader, which takes an extra 0 argument that
                    // the string reader does not.
                    customerAccountRecord.discount = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("discount"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("shippingMethod"))
                {
                    customerAccountRecord.shippingMethod = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("shippingMethod"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("territory"))
                {
                    customerAccountRecord.territory = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("territory"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                if (export.exportFieldMap.ContainsKey("isOnHold"))
                {
                    // Normalised to a strict flag: only an exact, case-sensitive "Y" stays "Y";
                    // anything else, including "y", "Yes" or an empty value, becomes "N".
                    customerAccountRecord.isOnHold = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("isOnHold"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    if (customerAccountRecord.isOnHold == "Y")
                    {
                        customerAccountRecord.isOnHold = "Y";
                    }
                    else
                    {
                        customerAccountRecord.isOnHold = "N";
                    }
                }
                if (export.exportFieldMap.ContainsKey("onHoldAction"))
                {
                    customerAccountRecord.onHoldAction = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("onHoldAction"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("outTermsAction"))
                {
                    customerAccountRecord.outTermsAction = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("outTermsAction"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("outCreditAction"))
                {
                    customerAccountRecord.outCreditAction = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("outCreditAction"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("customerAccountCode"))
                {
                    customerAccountRecord.customerAccountCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("customerAccountCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("authorityNumbers"))
                {
                    // The source supplies a single value, which is wrapped as a one-element array.
                    customerAccountRecord.authorityNumbers = (new string[] { UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("authorityNumbers"), dataRecord, recordIndex, recordSetIndex, pageNumber) });
                }
                if (export.exportFieldMap.ContainsKey("limit"))
                {
                    // Read the same way as discount, through the decimal reader with the extra 0
                    // argument.
                    customerAccountRecord.limit = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("limit"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("balance"))
                {
                    customerAccountRecord.balance = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("balance"), dataRecord, recordIndex, 0, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("termsType"))
                {
                    customerAccountRecord.termsType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("termsType"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("termsValue1"))
                {
                    customerAccountRecord.termsValue1 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("termsValue1"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("termsValue2"))
                {
                    customerAccountRecord.termsValue2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("termsValue2"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("termsDescription"))
                {
                    customerAccountRecord.termsDescription = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("termsDescription"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("isOutsideBalance"))
                {
                    // Same strict rule as isOnHold: only an exact "Y" is kept, every other value
                    // becomes "N".
                    customerAccountRecord.isOutsideBalance = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("isOutsideBalance"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    if (customerAccountRecord.isOutsideBalance == "Y")
                    {
                        customerAccountRecord.isOutsideBalance = "Y";
                    }
                    else
                    {
                        customerAccountRecord.isOutsideBalance = "N";
                    }
                }
                if (export.exportFieldMap.ContainsKey("isOutsideTerms"))
                {
                    // Same strict rule again: an exact "Y" stays "Y", anything else is stored as
                    // "N".
                    customerAccountRecord.isOutsideTerms = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("isOutsideTerms"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    if (customerAccountRecord.isOutsideTerms == "Y")
                    {
                        customerAccountRecord.isOutsideTerms = "Y";
                    }
                    else
                    {
                        customerAccountRecord.isOutsideTerms = "N";
                    }
                }
                if (export.exportFieldMap.ContainsKey("accountName"))
                {
                    customerAccountRecord.accountName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("accountName"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }


                // A mapped isOnHold is already "Y" or "N" at this point, so this clears only a
                // value that did not pass through the normalisation above, such as an unmapped
                // field.
                string _isOnHold = customerAccountRecord.isOnHold;
                if (_isOnHold != "Y" && _isOnHold != "N")
                {
                    customerAccountRecord.isOnHold = null;
                }

                string onHoldAction = customerAccountRecord.onHoldAction;
                string outTermsAction = customerAccountRecord.outTermsAction;
                string outCreditAction = customerAccountRecord.outCreditAction;
                // Each action field is kept only when it is exactly OFF, BLOCK, WARN or WARNCC;
                // any other value, including "Block", "warn" or an unmapped field, is set to null.
                if (
                    onHoldAction != "OFF" &&
                    onHoldAction != "BLOCK" &&
                    onHoldAction != "WARN" &&
                    onHoldAction != "WARNCC"
                    )
                {
                    customerAccountRecord.onHoldAction = null;
                }
                // Same allowed set and case-sensitive test for outTermsAction: "WARNCC" is kept,
                // while "warncc" or a blank value becomes null.
                if (
                    outTermsAction != "OFF" &&
                    outTermsAction != "BLOCK" &&
                    outTermsAction != "WARN" &&
                    outTermsAction != "WARNCC"
                    )
                {
                    customerAccountRecord.outTermsAction = null;
                }
                // Same allowed set for outCreditAction; a value outside it, for example "HOLD",
                // becomes null.
                if (
                    outCreditAction != "OFF" &&
                    outCreditAction != "BLOCK" &&
                    outCreditAction != "WARN" &&
                    outCreditAction != "WARNCC"
                    )
                {
                    customerAccountRecord.outCreditAction = null;
                }


                // The record is added and its upper-cased ID recorded together, so a later row
                // with the same ID in any case is rejected by the check above.
                recordList.Add(customerAccountRecord);
                uniqueKeyRecordIDList.Add(customerAccountRecord.keyCustomerAccountID.ToUpper());
                // Stores the raw ID, not the upper-cased one.
                lastKeyRecordID = customerAccountRecord.keyCustomerAccountID;
            }
            else
            {
                // Returning null lets the caller tell that the row was not added; clearing
                // lastKeyRecordID keeps a rejected row from standing in as the previous key.
                customerAccountRecord = null;
                lastKeyRecordID = "";
            }

            return customerAccountRecord;
        }

        #endregion
    }
}
