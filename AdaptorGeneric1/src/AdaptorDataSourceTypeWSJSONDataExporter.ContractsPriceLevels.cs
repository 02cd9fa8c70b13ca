/*
 * Turns JSON web-service responses into customer account, contract and price level records,
 * reading each field through the source field mapped in an AdaptorDataMapping and skipping fields
 * absent from its exportFieldMap. The get methods pass a per-record callback and a target list or
 * dictionary to requestRecordData, then wrap the collected records in an ESDocument with a status,
 * message and a dataFields config. The callbacks share one signature and keep state between calls
 * only through the ref lastKeyRecordID values and the uniqueKeyRecordIDList set. For contracts,
 * the product and account links are gathered into dictionaries keyed by upper-cased contract ID
 * before the contracts are read, and are then attached to each contract.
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
        /// Builds one customer account status record, but only for the account named in
        /// requestParams: a blank key, or a key not exactly equal to
        /// requestParams["keyCustomerAccountID"], returns null and adds nothing. requestParams must
        /// hold keyCustomerAccountID, because ToString is called on the indexer result, and it must
        /// hold checkOnHold, checkBalance or checkTerms whenever isOnHold, isOutsideBalance or
        /// isOutsideTerms is mapped. uniqueKeyRecordIDList and the lastKeyRecordID refs are never
        /// read or written here.
        /// </summary>
        public static ESDRecordCustomerAccount addCustomerAccountStatusRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordCustomerAccount> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            ESDRecordCustomerAccount recordCustomerAccount = new ESDRecordCustomerAccount();
            recordCustomerAccount.keyCustomerAccountID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyCustomerAccountID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            if (!string.IsNullOrWhiteSpace(recordCustomerAccount.keyCustomerAccountID))
            {
                // This is an ordinal, case-sensitive match, unlike the contract and price level
                // callbacks, which upper-case keys. An account "abc" does not match a request for
                // "ABC".
                if (requestParams["keyCustomerAccountID"].ToString() == recordCustomerAccount.keyCustomerAccountID)
                {
                    if (export.exportFieldMap.ContainsKey("keyPriceLevelID"))
                    {
                        recordCustomerAccount.keyPriceLevelID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyPriceLevelID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    }
                    if (export.exportFieldMap.ContainsKey("contactName"))
                    {
                        recordCustomerAccount.contactName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("contactName"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    }
                    if (export.exportFieldMap.ContainsKey("orgName"))
                    {
                        recordCustomerAccount.orgName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("orgName"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    }
                    if (export.exportFieldMap.ContainsKey("email"))
                    {
                        recordCustomerAccount.email = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("email"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    }
                    if (export.exportFieldMap.ContainsKey("accountClass"))
                    {
                        recordCustomerAccount.accountClass = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("accountClass"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    }
                    if (export.exportFieldMap.ContainsKey("paymentTypes"))
                    {
                        recordCustomerAccount.paymentTypes = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("paymentTypes"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    }
                    if (export.exportFieldMap.ContainsKey("keySalesRepID"))
                    {
                        recordCustomerAccount.keySalesRepID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keySalesRepID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    }
                    if (export.exportFieldMap.ContainsKey("discount"))
                    {
                        // discount, limit and balance are read as decimals and receive the same
                        // decimal.Zero argument. All other mapped fields are read as strings.
                        recordCustomerAccount.discount = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("discount"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
                    }
                    if (export.exportFieldMap.ContainsKey("shippingMethod"))
                    {
                        recordCustomerAccount.shippingMethod = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("shippingMethod"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    }
                    // isOnHold is read only when it is mapped and the request sets checkOnHold to
                    // exactly "Y". Because && short-circuits, checkOnHold is looked up only when
                    // isOnHold is mapped.
                    if (export.exportFieldMap.ContainsKey("isOnHold") && (requestParams["checkOnHold"].ToString() == "Y"))
                    {
                        recordCustomerAccount.isOnHold = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("isOnHold"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                        // Any value other than an exact "Y" becomes "N". For example, "Y" stays
                        // "Y", while "y", "yes" or an empty string all become "N".
                        if (recordCustomerAccount.isOnHold == "Y")
                        {
                            recordCustomerAccount.isOnHold = "Y";
                        }
                        else
                        {
                            recordCustomerAccount.isOnHold = "N";
                        }
                    }
                    if (export.exportFieldMap.ContainsKey("onHoldAction"))
                    {
                        recordCustomerAccount.onHoldAction = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("onHoldAction"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    }
                    if (export.exportFieldMap.ContainsKey("outTermsAction"))
                    {
                        recordCustomerAccount.outTermsAction = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("outTermsAction"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    }
                    if (export.exportFieldMap.ContainsKey("outCreditAction"))
                    {
                        recordCustomerAccount.outCreditAction = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("outCreditAction"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    }
                    if (export.exportFieldMap.ContainsKey("customerAccountCode"))
                    {
                        recordCustomerAccount.customerAccountCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("customerAccountCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    }
                    if (export.exportFieldMap.ContainsKey("authorityNumbers"))
                    {
                        // The single mapped value is wrapped in a one-element array. It is not
                        // split, so "A1,B2" becomes one entry, not two.
                        recordCustomerAccount.authorityNumbers = new String[] { UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("authorityNumbers"), dataRecord, recordIndex, recordSetIndex, pageNumber) };
                    }
                    if (export.exportFieldMap.ContainsKey("limit"))
                    {
                        recordCustomerAccount.limit = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("limit"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
                    }
                    if (export.exportFieldMap.ContainsKey("balance"))
                    {
                        recordCustomerAccount.balance = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(export.getDataMappingSourceField("balance"), dataRecord, recordIndex, decimal.Zero, recordSetIndex, pageNumber);
                    }
                    if (export.exportFieldMap.ContainsKey("termsType"))
                    {
                        recordCustomerAccount.termsType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("termsType"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    }
                    if (export.exportFieldMap.ContainsKey("termsValue1"))
                    {
                        recordCustomerAccount.termsValue1 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("termsValue1"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    }
                    if (export.exportFieldMap.ContainsKey("termsValue2"))
                    {
                        recordCustomerAccount.termsValue2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("termsValue2"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    }
                    if (export.exportFieldMap.ContainsKey("termsDescription"))
                    {
                        recordCustomerAccount.termsDescription = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("termsDescription"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    }
                    // This follows the same pattern as isOnHold, gated by checkBalance. When the
                    // flag is read, it always ends up as "Y" or "N".
                    if (export.exportFieldMap.ContainsKey("isOutsideBalance") && (requestParams["checkBalance"].ToString() == "Y"))
                    {
                        recordCustomerAccount.isOutsideBalance = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("isOutsideBalance"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                        if (recordCustomerAccount.isOutsideBalance == "Y")
                        {
                            recordCustomerAccount.isOutsideBalance = "Y";
                        }
                        else
                        {
                            recordCustomerAccount.isOutsideBalance = "N";
                        }
                    }
                    // This follows the same pattern again, gated by checkTerms, and it also
                    // normalises to "Y" or "N".
                    if (export.exportFieldMap.ContainsKey("isOutsideTerms") && (requestParams["checkTerms"].ToString() == "Y"))
                    {
                        recordCustomerAccount.isOutsideTerms = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("isOutsideTerms"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                        if (recordCustomerAccount.isOutsideTerms == "Y")
                        {
                            recordCustomerAccount.isOutsideTerms = "Y";
                        }
                        else
                        {
                            recordCustomerAccount.isOutsideTerms = "N";
                        }
                    }
                    if (export.exportFieldMap.ContainsKey("accountName"))
                    {
                        recordCustomerAccount.accountName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("accountName"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    }
                    // After the reads, isOnHold can hold only "Y", "N" or null, whatever value the
                    // record started with. Note that isOutsideBalance and isOutsideTerms are not
                    // given this final check.
                    if ((recordCustomerAccount.isOnHold != "Y") && (recordCustomerAccount.isOnHold != "N"))
                    {
                        recordCustomerAccount.isOnHold = null;
                    }
                    // Each of the three action fields keeps only the exact upper-case values OFF,
                    // BLOCK, WARN or WARNCC. Anything else becomes null, including "block", so
                    // case matters here.
                    if ((recordCustomerAccount.onHoldAction != "OFF") && (recordCustomerAccount.onHoldAction != "BLOCK") && (recordCustomerAccount.onHoldAction != "WARN") && (recordCustomerAccount.onHoldAction != "WARNCC"))
                    {
                        recordCustomerAccount.onHoldAction = null;
                    }
                    if ((recordCustomerAccount.outTermsAction != "OFF") && (recordCustomerAccount.outTermsAction != "BLOCK") && (recordCustomerAccount.outTermsAction != "WARN") && (recordCustomerAccount.outTermsAction != "WARNCC"))
                    {
                        recordCustomerAccount.outTermsAction = null;
                    }
                    if ((recordCustomerAccount.outCreditAction != "OFF") && (recordCustomerAccount.outCreditAction != "BLOCK") && (recordCustomerAccount.outCreditAction != "WARN") && (recordCustomerAccount.outCreditAction != "WARNCC"))
                    {
                        recordCustomerAccount.outCreditAction = null;
                    }
                    // Only the single matching record is added. If the response holds that account
                    // twice, both copies are added, because no duplicate set is checked here.
                    recordList.Add(recordCustomerAccount);       
                    return recordCustomerAccount;
                }
                else
                    return null;
            }
            // A blank account key yields null without consulting requestParams.
            return null;
        }

        /// <summary>
        /// Builds the contract document in three requests that run in order: contract-product
        /// links, contract-account links, then the contracts themselves. Each link request is
        /// optional and is skipped when its mapping is missing or incomplete. A failed link request
        /// stops every later request and returns that request's status and message.
        /// </summary>
        public static ESDocumentCustomerAccountContract getContracts(AdaptorGeneric1 adaptor, AdaptorDataMapping contractExport, AdaptorDataMapping contractCustomerAccountExport, AdaptorDataMapping contractProductExport, string dataSourceSessionID)
        {
            // The document starts as an unknown error with message code 5 and no records. Every
            // path below either overwrites these values or leaves them for the caller to see.
            ESDocumentCustomerAccountContract dataDocument = new ESDocumentCustomerAccountContract(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Contract", 5),
                new ESDRecordCustomerAccountContract[] { },
                null);

            AdaptorDataMapping export = contractExport;
            List<ESDRecordCustomerAccountContract> recordList = new List<ESDRecordCustomerAccountContract>();
            Dictionary<string, string> configs = new Dictionary<string, string>();
            Dictionary<string, List<string>> recordDictionaryContractProducts = new Dictionary<string, List<string>>();
            Dictionary<string, List<string>> recordDictionaryContractCustomerAccounts = new Dictionary<string, List<string>>();
            bool bExportedContract = false;
            // This flag starts true, so skipped link exports do not block the contract request. It
            // becomes false only when a link request returns a status other than 1.
            bool bExportedContractProducts = true;
            HashSet<string> uniqueKeyRecordIDList = new HashSet<string>();
            JObject requestParams = new JObject();

            // A null export or an empty builtDataQuery is reported as an incorrect connector
            // configuration, and no request is made.
            if ((export != null) && export.builtDataQuery.Length > 0)
            {
                try
                {
                    //start with contract products & contract customer accounts so to have lists ready while processing contracts
                    if ((contractProductExport !=null) && (contractProductExport.adaptorDataSource!=null) && contractProductExport.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON && contractProductExport.exportFieldMap.ContainsKey("keyContractID") && contractProductExport.exportFieldMap.ContainsKey("keyProductID"))
                    {
                        // The products request runs only when the mapping exists, has a data
                        // source of the JSON web-service type, and maps both keyContractID and
                        // keyProductID. Otherwise contracts get no keyProductIDs from this step.
                        ESDocument contractProductdocument = requestRecordData<List<string>>(addContractProductRecordToDictionary, recordDictionaryContractProducts, null, adaptor, contractProductExport, "Contract", requestParams, dataSourceSessionID);
                        // A status of 1 is treated as success. Any other status is copied into the
                        // result along with its message, and the flags are cleared so that no
                        // further request runs.
                        if (contractProductdocument.resultStatus != 1)
                        {
                            dataDocument.resultStatus = contractProductdocument.resultStatus;
                            dataDocument.message = contractProductdocument.message;
                            bExportedContract = false;
                            bExportedContractProducts = false;
                        }
                    }
                    // The accounts request runs only if the products step did not fail, and only
                    // when its mapping maps both keyAccountID and keyContractID.
                    if (bExportedContractProducts && (contractCustomerAccountExport != null) && (contractCustomerAccountExport.adaptorDataSource != null) && contractCustomerAccountExport.adaptorDataSource.dataSourceTypeID == AdaptorDataSource.DATA_SOURCE_TYPE_WEB_SERVICE_JSON && contractCustomerAccountExport.exportFieldMap.ContainsKey("keyAccountID") && contractCustomerAccountExport.exportFieldMap.ContainsKey("keyContractID"))
                    {
                        // addContractCustomerAccountRecordToDictionary fills
                        // recordDictionaryContractCustomerAccounts with account IDs grouped by
                        // upper-cased contract ID.
                        ESDocument contractCustomerAccountdocument = requestRecordData<List<string>>(addContractCustomerAccountRecordToDictionary, recordDictionaryContractCustomerAccounts, null, adaptor, contractCustomerAccountExport, "Contract", requestParams, dataSourceSessionID);
                        if (contractCustomerAccountdocument.resultStatus != 1)
                        {
                            dataDocument.resultStatus = contractCustomerAccountdocument.resultStatus;
                            dataDocument.message = contractCustomerAccountdocument.message;
                            bExportedContract = false;
                            bExportedContractProducts = false;
                        }
                    }

                    // The contracts are read only after both link dictionaries are complete, so
                    // each contract can be matched against them in one pass.
                    if (bExportedContractProducts)
                    {
                        // addContractRecordToList drops blank contract IDs and any contract ID
                        // already seen when compared case-insensitively, so recordList holds one
                        // record per contract.
                        ESDocument document = requestRecordData<ESDRecordCustomerAccountContract>(addContractRecordToList, recordList, null, adaptor, contractExport, "Contract", requestParams, dataSourceSessionID);
                        if (document.resultStatus == 1)
                        {
                            foreach (ESDRecordCustomerAccountContract recordContract in recordList)
                            {
                                List<string> recordIDList = null;
                                // The lookup upper-cases the contract ID to match the dictionary
                                // keys. A contract "ab1" therefore picks up product rows keyed
                                // "AB1" or "ab1". A contract with no product rows keeps whatever
                                // keyProductIDs it was built with.
                                if (recordDictionaryContractProducts.TryGetValue(recordContract.keyContractID.ToUpper(), out recordIDList))
                                {
                                    recordContract.keyProductIDs = recordIDList.ToArray();
                                }
                            }

                            foreach (ESDRecordCustomerAccountContract recordContract in recordList)
                            {
                                List<string> recordIDList = null;
                                // The account IDs are attached in the same way as the product IDs,
                                // using the upper-cased contract key.
                                if (recordDictionaryContractCustomerAccounts.TryGetValue(recordContract.keyContractID.ToUpper(), out recordIDList))
                                {
                                    recordContract.keyAccountIDs = recordIDList.ToArray();
                                }
                            }

                            // dataFields lists only the columns of the contract export's field
                            // map, not the columns of the link exports.
                            configs.Add("dataFields", generateColumnList(export.exportFieldMap));
                            // This is set as the last step in the try block, so an exception
                            // anywhere above leaves it false and no records are returned.
                            bExportedContract = true;
                        }
                        else
                        {
                            dataDocument.resultStatus = document.resultStatus;
                            dataDocument.message = document.message;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception during any of the three requests replaces the result with
                    // message code 4 carrying the exception text and a data source processing
                    // status.
                    dataDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Contract", 4, ex.Message);
                    dataDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
            }
            else
            {
                dataDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Contract", 6);
                dataDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            if (bExportedContract)
            {
                // This runs only after a full success. It is given all three mappings, including
                // link mappings that may have been skipped.
                removeDataExportsResponseDataDirectoryIncompleteFiles(bExportedContract, new List<AdaptorDataMapping> { contractCustomerAccountExport, contractProductExport, export });
                dataDocument.dataRecords = recordList.ToArray();
                ((ESDocument)dataDocument).configs = configs;
                // The success message and status replace any earlier values, and dataRecords
                // receives the contracts with their attached link arrays.
                dataDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Contract", 1);
                dataDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }
            return dataDocument;
        }

        /// <summary>
        /// Creates one contract record from a JSON record. It returns null, and resets
        /// lastKeyRecordID to "", when the key is blank or its upper-cased form is already in
        /// uniqueKeyRecordIDList. Otherwise it fills the mapped fields, adds the record, and
        /// registers its key.
        /// </summary>
        public static ESDRecordCustomerAccountContract addContractRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordCustomerAccountContract> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            ESDRecordCustomerAccountContract recordContract = new ESDRecordCustomerAccountContract();
            recordContract.keyContractID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyContractID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            if (!string.IsNullOrWhiteSpace(recordContract.keyContractID) && !uniqueKeyRecordIDList.Contains(recordContract.keyContractID.ToUpper()))
            {
                if (export.exportFieldMap.ContainsKey("contractCode"))
                {
                    recordContract.contractCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("contractCode"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("description"))
                {
                    recordContract.description = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("description"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("type"))
                {
                    recordContract.type = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("type"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }
                if (export.exportFieldMap.ContainsKey("expireDate"))
                {
                    string sTemp = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("expireDate"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    Int64 iTemp = 0;
                    // A purely numeric expireDate is stored unchanged as the long value. Other
                    // text is parsed as a date and converted to milliseconds since the start of
                    // 1970.
                    if (Int64.TryParse(sTemp, out iTemp))
                    {
                        recordContract.expireDate = iTemp;
                    }
                    else
                    {
                        try
                        {
                            // DateTime.Parse follows the current culture. For example, a value one
                            // day past the start of 1970 gives 86400000. A null string makes Parse
                            // throw, which lands in the catch below.
                            recordContract.expireDate = (long)(DateTime.Parse(sTemp) - new DateTime(1970, 1, 1)).TotalMilliseconds;
                        }
                        catch
                        {
                            // Text that cannot be parsed, and a null value, both fall back to the
                            // milliseconds up to 9999-12-12, a far-future value, instead of
                            // failing the record.
                            recordContract.expireDate = (long)(new DateTime(9999, 12, 12) - new DateTime(1970, 1, 1)).TotalMilliseconds;
                        }
                    }
                }
                if (export.exportFieldMap.ContainsKey("forceContractPrice"))
                {
                    string sTemp = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("forceContractPrice"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                    // forceContractPrice defaults to "N" and becomes "Y" only for "y" or "Y",
                    // because the comparison is made after ToUpper.
                    recordContract.forceContractPrice = "N";
                    if (sTemp.ToUpper() == "Y")
                    {
                        recordContract.forceContractPrice = "Y";
                    }
                }
                recordList.Add(recordContract);
                // The key is stored upper-cased, so a later record whose ID differs only in case
                // is dropped, and the first record read wins.
                uniqueKeyRecordIDList.Add(recordContract.keyContractID.ToUpper());
                lastKeyRecordID = recordContract.keyContractID;
            }
            else
            {
                lastKeyRecordID = "";
                recordContract = null;
            }
            return recordContract;
        }

        /// <summary>
        /// Adds one contract-to-product link to recordDictionary, grouping product IDs under the
        /// upper-cased contract ID. It returns the contract's existing list after the append, or
        /// null when the contract was new or the row was skipped.
        /// </summary>
        public static List<string> addContractProductRecordToDictionary(AdaptorDataMapping dataExport, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, Dictionary<string, List<string>> recordDictionary, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            string sKeyContractID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("keyContractID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            string sKeyProductID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("keyProductID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            List<string> recordProductIDList = null;

            if (!string.IsNullOrWhiteSpace(sKeyContractID) && !string.IsNullOrWhiteSpace(sKeyProductID))
            {
                // Only a row identical to the immediately preceding row is skipped, and the
                // comparison is case-sensitive. For example, rows (C1,P1), (C1,P1), (C1,P2),
                // (C1,P1) give C1 → P1, P2, P1, so repeats that are not adjacent are kept.
                if ((sKeyContractID != lastKeyRecordID) || (sKeyProductID != lastKeyRecordID2))
                {
                    if (recordDictionary.TryGetValue(sKeyContractID.ToUpper(), out recordProductIDList))
                    {
                        recordProductIDList.Add(sKeyProductID);
                    }
                    else
                    {
                        // The first product seen for a contract starts its list. The list is
                        // stored under the upper-cased key so that getContracts can find it with
                        // keyContractID.ToUpper().
                        recordDictionary.Add(sKeyContractID.ToUpper(), new List<string> { sKeyProductID });
                    }
                }
            }

            // The last keys are updated even for blank or skipped rows, so a blank row in between
            // stops the next row from counting as a repeat.
            lastKeyRecordID = sKeyContractID;
            lastKeyRecordID2 = sKeyProductID;

            return recordProductIDList;
        }

        /// <summary>
        /// Mirrors the product callback for contract-to-account links: it groups account IDs under
        /// the upper-cased contract ID and skips only rows identical to the one just before them.
        /// </summary>
        public static List<string> addContractCustomerAccountRecordToDictionary(AdaptorDataMapping dataExport, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, Dictionary<string, List<string>> recordDictionary, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            string sKeyContractID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("keyContractID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            string sKeyAccountID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(dataExport.getDataMappingSourceField("keyAccountID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            List<string> recordAccountIDList = null;

            if (!string.IsNullOrWhiteSpace(sKeyContractID) && !string.IsNullOrWhiteSpace(sKeyAccountID))
            {
                // Because only adjacent identical rows are skipped, an account that is repeated
                // later under the same contract is appended again.
                if ((sKeyContractID != lastKeyRecordID) || (sKeyAccountID != lastKeyRecordID2))
                {
                    if (recordDictionary.TryGetValue(sKeyContractID.ToUpper(), out recordAccountIDList))
                    {
                        recordAccountIDList.Add(sKeyAccountID);
                    }
                    else
                    {
                        recordDictionary.Add(sKeyContractID.ToUpper(), new List<string> { sKeyAccountID });
                    }
                }
            }

            // The last keys are updated on every call, including for rows with a blank contract ID
            // or account ID.
            lastKeyRecordID = sKeyContractID;
            lastKeyRecordID2 = sKeyAccountID;

            return recordAccountIDList;
        }

        /// <summary>
        /// Reads all price levels with a single request through addPriceLevelRecordToList, and
        /// reports success, the request's own failure, an exception, or a missing query in the same
        /// way as getContracts.
        /// </summary>
        public static ESDocumentPriceLevel getPriceLevels(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string dataSourceSessionID)
        {
            ESDocumentPriceLevel dataDocument = new ESDocumentPriceLevel(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Price Level", 5),
                new ESDRecordPriceLevel[] { },
                null);

            AdaptorDataMapping export = dataExport;
            List<ESDRecordPriceLevel> recordList = new List<ESDRecordPriceLevel>();
            Dictionary<string, string> configs = new Dictionary<string, string>();
            bool bExported = false;
            JObject requestParams = new JObject();

            // A null export or an empty builtDataQuery gives the incorrect configuration status,
            // and no request is sent.
            if ((export != null) && export.builtDataQuery.Length > 0)
            {
                try
                {
                    ESDocument document = requestRecordData<ESDRecordPriceLevel>(addPriceLevelRecordToList, recordList, null, adaptor, dataExport, "Price Level", requestParams, dataSourceSessionID);
                    // A status of 1 counts as success. Any other status and message from the
                    // request are passed through unchanged, and no records are returned.
                    if (document.resultStatus == 1)
                    {
                        configs.Add("dataFields", generateColumnList(export.exportFieldMap));
                        bExported = true;
                    }
                    else
                    {
                        dataDocument.resultStatus = document.resultStatus;
                        dataDocument.message = document.message;
                    }
                }
                catch (Exception ex)
                {
                    dataDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Price Level", 4, ex.Message);
                    dataDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
            }
            else
            {
                dataDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Price Level", 6);
                dataDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            if (bExported)
            {
                // The incomplete response files are cleared, and the records, configs and success
                // message are set, only when bExported is true.
                removeDataExportsResponseDataDirectoryIncompleteFiles(bExported, new List<AdaptorDataMapping> { export });
                dataDocument.dataRecords = recordList.ToArray();
                ((ESDocument)dataDocument).configs = configs;
                dataDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Price Level", 1);
                dataDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }
            return dataDocument;
        }

        /// <summary>
        /// Adds one price level per distinct key, comparing keys upper-cased, and reads label when
        /// it is mapped. Unlike the contract callback, it returns the built record even when the
        /// key was blank or a repeat and the record was not added.
        /// </summary>
        public static ESDRecordPriceLevel addPriceLevelRecordToList(AdaptorDataMapping export, JToken dataRecord, int recordNumber, int recordSetIndex, int recordIndex, int pageNumber, ref string lastKeyRecordID, ref string lastKeyRecordID2, ref string lastKeyRecordID3, List<ESDRecordPriceLevel> recordList, HashSet<string> uniqueKeyRecordIDList, JObject requestParams)
        {
            ESDRecordPriceLevel recordPriceLevel = new ESDRecordPriceLevel();
            recordPriceLevel.keyPriceLevelID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("keyPriceLevelID"), dataRecord, recordIndex, recordSetIndex, pageNumber);
            // A repeat such as "Retail" after "RETAIL" is skipped, because both upper-case to the
            // same key.
            if (!string.IsNullOrWhiteSpace(recordPriceLevel.keyPriceLevelID) && !uniqueKeyRecordIDList.Contains(recordPriceLevel.keyPriceLevelID.ToUpper()))
            {
                if (export.exportFieldMap.ContainsKey("label"))
                {
                    recordPriceLevel.label = UtilsDataParserWebServiceJSON.getRecordFieldValueString(export.getDataMappingSourceField("label"), dataRecord, recordIndex, recordSetIndex, pageNumber);
                }

                recordList.Add(recordPriceLevel);
                uniqueKeyRecordIDList.Add(recordPriceLevel.keyPriceLevelID.ToUpper());
            }
            // lastKeyRecordID is set to the record's key on every call, including a blank or
            // repeated key.
            lastKeyRecordID = recordPriceLevel.keyPriceLevelID;
            return recordPriceLevel;
        }

    }
}
