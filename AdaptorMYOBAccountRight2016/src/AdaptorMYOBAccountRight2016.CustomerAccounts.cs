/*
 * Pulls customer account records and customer account address records from a paged web service and
 * turns them into the connector library's standard export documents. Each of the two working
 * methods looks up its field mapping in adaptorDataMappingList. It builds one URI per page from
 * the mapping's sourceURILocation and the shared API_RECORDS_PER_PAGE, fetches each page through
 * getExportDataFromWebService, picks out record tokens with the mapping's JSONPath sourceTable,
 * and copies only the fields listed in exportFieldMap. Paging stops at the first short page or
 * failed request, and records reach the returned document only if every page succeeded. The three
 * contact methods fetch nothing and return an empty document carrying a not-supported message.
 */
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AdaptorMYOBAccountRight2016
{
    public partial class AdaptorMYOBAccountRight2016 : Adaptor
    {
        /// <summary>
        /// Returns a customer account document whose status and message start as an unknown error.
        /// They are overwritten by whichever path runs: configuration error, web service failure,
        /// exception, or success with all collected records and a dataFields config entry.
        /// </summary>
        public override ESDocumentCustomerAccount getCustomerAccounts()
        {

            // The document starts with an empty record array and null configs, so every failure
            // path returns no records even if some pages were already read.
            ESDocumentCustomerAccount processResult = new ESDocumentCustomerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account", 5, ""), new ESDRecordCustomerAccount[0], null);
       
            AdaptorDataMapping adaptorDataMapping = null;
            // Records from every page build up here and are copied into the document in one step
            // at the end, and only on success.
            List<ESDRecordCustomerAccount> dataRecords = new List<ESDRecordCustomerAccount>();
            // Holds only the dataFields entry, which is added after all pages have been read
            // successfully.
            Dictionary<string, string> documentConfigs = new Dictionary<string, string>();
            // Cleared by any failure; it both gates the dataFields config and decides whether the
            // collected records are published.
            bool exportStatus = true;
            // Passed by reference into every page request, so the same variable is shared across
            // all page requests of this call.
            string errorMessageCaptured = "";
            // Reassigned for each token; although it is declared outside the loop, each record
            // added to the list is a separate instance.
            ESDRecordCustomerAccount dataRecord = null;

            // Get required source document structure for mapping export
            if (adaptorDataMappingList.ContainsKey("exportcustomeraccount"))
            {
                // Without an "exportcustomeraccount" entry the mapping stays null and the method
                // returns the incorrect configuration status below.
                adaptorDataMapping = adaptorDataMappingList["exportcustomeraccount"];
            }

            // Check if AdaptorDataMapping model is not null and has been initialized correctly
            if ((adaptorDataMapping != null) && (adaptorDataMapping.builtDataQuery.Length > 0))
            {

                // Any exception while building URIs, requesting pages or reading fields lands in
                // the catch below, which discards everything collected so far.
                try
                {

                    // Extract from datasource and transform for the target output format
                    bool requestMoreData = true;
                    // Pages are numbered from 1, and the offset placed in the URI is (requestPage
                    // - 1) * API_RECORDS_PER_PAGE. With a page size of 100, page 1 asks for offset
                    // 0 and page 3 for offset 200.
                    int requestPage = 1;

                    // The flag is cleared at the top of every pass and set again only when a
                    // successful page came back full, so a short page, an empty page or a failed
                    // request ends the loop.
                    while (requestMoreData)
                    {

                        // Initial value
                        requestMoreData = false;

                        // Filled through the out parameter of getExportDataFromWebService; it is
                        // read only when the call reports status 1.
                        JToken dataResponse = null;
                        // The {recordsPerPage} and {pageOffset} placeholders are plain text
                        // substitutions on the mapping's location string, which is then appended
                        // to getWebServiceURI().
                        string sourceURI = getWebServiceURI() + adaptorDataMapping.sourceURILocation
					.Replace("{recordsPerPage}", API_RECORDS_PER_PAGE.ToString())
					.Replace("{pageOffset}", (((requestPage - 1)*API_RECORDS_PER_PAGE)).ToString());

                        // The full page URI is handed to setDataExportMessage before the request;
                        // the string it returns is not kept.
                        setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account", 10, "API URI: " + sourceURI);

                        // Besides the mapping and URI, the request receives the adaptor property
                        // AccountRightEnvironment and the entity label used in messages.
                        WebResultHTTPResponse webResult = this.getExportDataFromWebService(adaptorDataMapping, sourceURI, "Customer Account", this.properties.getAdaptorProperty("AccountRightEnvironment"), ref errorMessageCaptured, out dataResponse);

                        // A page counts as successful only when the result status is 1 and a JSON
                        // body came back; anything else takes the failure branch.
                        if ((webResult.resultStatus == 1) && (dataResponse != null))
                        {

                            // sourceTable is a JSONPath expression evaluated by Newtonsoft's
                            // SelectTokens, so each matched token is one source record. No match
                            // gives an empty sequence and a recordCount of 0.
                            IEnumerable<JToken> dataRecordResult = dataResponse.SelectTokens(adaptorDataMapping.sourceTable);

                            // Iterate and process all records
                            int recordCount = 0;
                            // recordCount is the zero-based position of the token within this page
                            // and is passed to every field reader along with the token.
                            foreach (var pathItem in dataRecordResult)
                            {

                                // A fresh record is made per token, so fields left unmapped keep
                                // whatever the record type sets them to initially.
                                dataRecord = new ESDRecordCustomerAccount();

                                // The ID is read without consulting exportFieldMap, unlike every
                                // other field below.
                                dataRecord.keyCustomerAccountID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("keyCustomerAccountID"), pathItem, recordCount);

                                // Tokens whose ID is null, empty or whitespace are skipped
                                // entirely, but they are still counted in recordCount below.
                                if (!string.IsNullOrWhiteSpace(dataRecord.keyCustomerAccountID))
                                {

                                    // optional fields
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("keyPriceLevelID"))
                                    {
                                        // Each optional field is read only when its name is a key
                                        // of exportFieldMap, so the mapping configuration decides
                                        // which properties get filled.
                                        dataRecord.keyPriceLevelID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("keyPriceLevelID"), pathItem, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("contactName"))
                                    {
                                        dataRecord.contactName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("contactName"), pathItem, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("orgName"))
                                    {
                                        dataRecord.orgName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("orgName"), pathItem, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("email"))
                                    {
                                        dataRecord.email = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("email"), pathItem, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("phone"))
                                    {
                                        dataRecord.phone = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("phone"), pathItem, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("accountClass"))
                                    {
                                        dataRecord.accountClass = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("accountClass"), pathItem, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("paymentTypes"))
                                    {
                                        dataRecord.paymentTypes = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("paymentTypes"), pathItem, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("keySalesRepID"))
                                    {
                                        dataRecord.keySalesRepID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("keySalesRepID"), pathItem, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("discount"))
                                    {
                                        // Numeric fields go through the decimal reader with 0
                                        // supplied as its last argument; limit and balance are
                                        // read the same way.
                                        dataRecord.discount = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("discount"), pathItem, recordCount, (decimal)0);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("shippingMethod"))
                                    {
                                        dataRecord.shippingMethod = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("shippingMethod"), pathItem, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("isOnHold"))
                                    {
                                        // The raw value is folded to a flag: exactly "Y" stays
                                        // "Y", and anything else, including "y", "Yes", empty or
                                        // null, becomes "N".
                                        dataRecord.isOnHold = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("isOnHold"), pathItem, recordCount);
                                        if (dataRecord.isOnHold == "Y")
                                        {
                                            dataRecord.isOnHold = "Y";
                                        }
                                        else
                                        {
                                            dataRecord.isOnHold = "N";
                                        }
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("onHoldAction"))
                                    {
                                        dataRecord.onHoldAction = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("onHoldAction"), pathItem, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("outTermsAction"))
                                    {
                                        dataRecord.outTermsAction = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("outTermsAction"), pathItem, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("outCreditAction"))
                                    {
                                        dataRecord.outCreditAction = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("outCreditAction"), pathItem, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("customerAccountCode"))
                                    {
                                        dataRecord.customerAccountCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("customerAccountCode"), pathItem, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("authorityNumbers"))
                                    {
                                        // Only one value is read, so the array always holds a
                                        // single element: whatever the string reader returns for
                                        // that field.
                                        dataRecord.authorityNumbers = new string[] { UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("authorityNumbers"), pathItem, recordCount) };
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("limit"))
                                    {
                                        dataRecord.limit = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("limit"), pathItem, recordCount, (decimal)0);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("balance"))
                                    {
                                        dataRecord.balance = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("balance"), pathItem, recordCount, (decimal)0);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("termsType"))
                                    {
                                        dataRecord.termsType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("termsType"), pathItem, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("termsValue1"))
                                    {
                                        dataRecord.termsValue1 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("termsValue1"), pathItem, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("termsValue2"))
                                    {
                                        dataRecord.termsValue2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("termsValue2"), pathItem, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("termsDescription"))
                                    {
                                        dataRecord.termsDescription = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("termsDescription"), pathItem, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("isOutsideBalance"))
                                    {
                                        // Same folding as isOnHold, where exact "Y" is kept and
                                        // every other value becomes "N"; isOutsideTerms below
                                        // follows the same rule.
                                        dataRecord.isOutsideBalance = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("isOutsideBalance"), pathItem, recordCount);
                                        if (dataRecord.isOutsideBalance == "Y")
                                        {
                                            dataRecord.isOutsideBalance = "Y";
                                        }
                                        else
                                        {
                                            dataRecord.isOutsideBalance = "N";
                                        }
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("isOutsideTerms"))
                                    {
                                        dataRecord.isOutsideTerms = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("isOutsideTerms"), pathItem, recordCount);
                                        if (dataRecord.isOutsideTerms == "Y")
                                        {
                                            dataRecord.isOutsideTerms = "Y";
                                        }
                                        else
                                        {
                                            dataRecord.isOutsideTerms = "N";
                                        }
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("accountName"))
                                    {
                                        dataRecord.accountName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("accountName"), pathItem, recordCount);
                                    }

                                    // This final check runs for every record whether or not the
                                    // field was mapped. A mapped isOnHold is already "Y" or "N"
                                    // and passes, while any other value left on the record becomes
                                    // null.
                                    if ((dataRecord.isOnHold != "Y") && (dataRecord.isOnHold != "N"))
                                    {
                                        dataRecord.isOnHold = null;
                                    }

                                    // onHoldAction must be exactly one of OFF, BLOCK, WARN or
                                    // WARNCC, compared case-sensitively. For example, "warn" or
                                    // "Block" is replaced by null rather than corrected, and so is
                                    // an unmapped value.
                                    if ((dataRecord.onHoldAction != "OFF") && (dataRecord.onHoldAction != "BLOCK") && (dataRecord.onHoldAction != "WARN") && (dataRecord.onHoldAction != "WARNCC"))
                                    {
                                        dataRecord.onHoldAction = null;
                                    }


                                    // Same four-value rule for outTermsAction: unmapped or
                                    // unrecognised values end up null.
                                    if ((dataRecord.outTermsAction != "OFF") && (dataRecord.outTermsAction != "BLOCK") && (dataRecord.outTermsAction != "WARN") && (dataRecord.outTermsAction != "WARNCC"))
                                    {
                                        dataRecord.outTermsAction = null;

                                    }
                                    // Same four-value rule for outCreditAction, applied after the
                                    // other two checks.
                                    if ((dataRecord.outCreditAction != "OFF") && (dataRecord.outCreditAction != "BLOCK") && (dataRecord.outCreditAction != "WARN") && (dataRecord.outCreditAction != "WARNCC"))
                                    {
                                        dataRecord.outCreditAction = null;
                                    }

                                    // Add record
                                    dataRecords.Add(dataRecord);
                                }

                                // Incremented for skipped tokens too, so the page-size test below
                                // counts the raw tokens returned, not the records kept.
                                recordCount++;

                            }

                            // A page with at least API_RECORDS_PER_PAGE tokens means more may
                            // follow. With a page size of 100, a page of 100 tokens requests the
                            // next page and 99 stops. A source whose total is an exact multiple
                            // costs one extra request that returns a short or empty page.
                            if (!(recordCount < API_RECORDS_PER_PAGE))
                            {
                                requestMoreData = true;
                            }

                        }
                        else
                        {

                            // Set status
                            processResult.resultStatus = webResult.resultStatus;
                            // Set data export message
                            processResult.message = webResult.message;
                            // The service's own status and message are passed through, and because
                            // requestMoreData is still false the loop ends after this page.
                            exportStatus = false;

                        }

                        // Advanced on both branches; after a failure the loop exits anyway, so the
                        // new value is not used.
                        requestPage++;

                    }


                    if (exportStatus == true)
                    {
                        // The column list is added only when every page succeeded, and it is built
                        // from the mapping's exportFieldMap, not from which fields actually held
                        // data.
                        documentConfigs.Add("dataFields", this.generateColumnList(adaptorDataMapping.exportFieldMap));
                    }

                }
                catch (Exception exp)
                {
                    // Set data export message
                    processResult.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account", 4, exp.Message);
                    // Any records gathered before the exception are dropped, since the list is
                    // copied into the document only on success.
                    exportStatus = false;
                    // Set status
                    processResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
            }
            else
            {
                // Set data export message
                processResult.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account", 6, "");
                // Reached when the mapping key is missing or its builtDataQuery is empty, before
                // any request is made.
                exportStatus = false;
                // Set status
                processResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }


            // Process and build return document
            if (exportStatus == true)
            {

                // Set export result to records
                processResult.dataRecords = dataRecords.ToArray();

                // configs stays null on every failure path and is set only here.
                processResult.configs = documentConfigs;

                // Set status
                processResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                // Set data export message
                processResult.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account", 1, "");

            }

            // Callers should check resultStatus; on failure dataRecords is the empty array set at
            // construction.
            return processResult;

        }
        /// <summary>
        /// Mirrors getCustomerAccounts for address records, using the
        /// "exportcustomeraccountaddress" mapping and the same paging, failure and success
        /// handling, but requiring two key fields per record.
        /// </summary>
        public override ESDocumentCustomerAccountAddress getCustomerAccountAddresses()
        {

            // Starts as an unknown error with no records and null configs, so every failure path
            // returns an empty address list.
            ESDocumentCustomerAccountAddress processResult = new ESDocumentCustomerAccountAddress(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Address", 5, ""), new ESDRecordCustomerAccountAddress[0], null);

            AdaptorDataMapping adaptorDataMapping = null;
            List<ESDRecordCustomerAccountAddress> dataRecords = new List<ESDRecordCustomerAccountAddress>();
            Dictionary<string, string> documentConfigs = new Dictionary<string, string>();
            bool exportStatus = true;
            string errorMessageCaptured = "";
            ESDRecordCustomerAccountAddress dataRecord = null;

            // Get required source document structure for mapping export
            if (adaptorDataMappingList.ContainsKey("exportcustomeraccountaddress"))
            {
                // Without this mapping entry the method ends with the incorrect configuration
                // status.
                adaptorDataMapping = adaptorDataMappingList["exportcustomeraccountaddress"];
            }

            // Check if AdaptorDataMapping model is not null and has been initialized correctly
            if ((adaptorDataMapping != null) && (adaptorDataMapping.builtDataQuery.Length > 0))
            {

                try
                {

                    // Extract from datasource and transform for the target output format
                    bool requestMoreData = true;
                    // Same paging as for customer accounts: the offset is (requestPage - 1) *
                    // API_RECORDS_PER_PAGE, so page 2 with 100 per page asks for offset 100.
                    int requestPage = 1;

                    while (requestMoreData)
                    {

                        // Initial value
                        requestMoreData = false;

                        JToken dataResponse = null;
                        // The page-size and offset placeholders in the address mapping's location
                        // are filled in, and the result is appended to the base URI.
                        string sourceURI = getWebServiceURI() + adaptorDataMapping.sourceURILocation
					.Replace("{recordsPerPage}", API_RECORDS_PER_PAGE.ToString())
					.Replace("{pageOffset}", (((requestPage - 1)*API_RECORDS_PER_PAGE)).ToString());

                        setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Address", 10, "API URI: " + sourceURI);

                        WebResultHTTPResponse webResult = this.getExportDataFromWebService(adaptorDataMapping, sourceURI, "Customer Account Address", this.properties.getAdaptorProperty("AccountRightEnvironment"), ref errorMessageCaptured, out dataResponse);

                        // Status 1 with a non-null body is the only success case; anything else
                        // stops paging and reports the service's status and message.
                        if ((webResult.resultStatus == 1) && (dataResponse != null))
                        {

                            IEnumerable<JToken> dataRecordResult = dataResponse.SelectTokens(adaptorDataMapping.sourceTable);

                            // Iterate and process all records
                            int recordCount = 0;
                            foreach (var pathItem in dataRecordResult)
                            {

                                dataRecord = new ESDRecordCustomerAccountAddress();

                                // Both keys are read for every token regardless of exportFieldMap,
                                // and each must hold text for the token to become a record.
                                dataRecord.keyCustomerAccountID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("keyCustomerAccountID"), pathItem, recordCount);
                                dataRecord.keyAddressID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("keyAddressID"), pathItem, recordCount);

                                // A token missing either key, or holding only whitespace in it, is
                                // skipped but still counted toward the page size.
                                if ((!string.IsNullOrWhiteSpace(dataRecord.keyCustomerAccountID)) && (!string.IsNullOrWhiteSpace(dataRecord.keyAddressID)))
                                {

                                    // optional fields
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("description"))
                                    {
                                        // Optional address fields are filled only when named in
                                        // exportFieldMap.
                                        dataRecord.description = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("description"), pathItem, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("contact"))
                                    {
                                        dataRecord.contact = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("contact"), pathItem, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("orgName"))
                                    {
                                        dataRecord.orgName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("orgName"), pathItem, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("contact"))
                                    {
                                        dataRecord.contact = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("contact"), pathItem, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("orgName"))
                                    {
                                        dataRecord.orgName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("orgName"), pathItem, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("phone"))
                                    {
                                        dataRecord.phone = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("phone"), pathItem, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("fax"))
                                    {
                                        dataRecord.fax = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("fax"), pathItem, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("address1"))
                                    {
                                        dataRecord.address1 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("address1"), pathItem, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("address2"))
                                    {
                                        dataRecord.address2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("address2"), pathItem, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("address3"))
                                    {
                                        dataRecord.address3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("address3"), pathItem, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("region"))
                                    {
                                        dataRecord.region = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("region"), pathItem, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("country"))
                                    {
                                        dataRecord.country = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("country"), pathItem, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("postcode"))
                                    {
                                        dataRecord.postcode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("postcode"), pathItem, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("freightCode"))
                                    {
                                        dataRecord.freightCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("freightCode"), pathItem, recordCount);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("isDelivery"))
                                    {
                                        // Exact "Y" stays "Y", and any other value, including
                                        // lower case or null, becomes "N"; isPrimary below uses
                                        // the same rule.
                                        dataRecord.isDelivery = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("isDelivery"), pathItem, recordCount);
                                        if (dataRecord.isDelivery == "Y")
                                        {
                                            dataRecord.isDelivery = "Y";
                                        }
                                        else
                                        {
                                            dataRecord.isDelivery = "N";
                                        }
                                    }

                                    // Address flags get no later check like the account flags do,
                                    // so an unmapped isDelivery or isPrimary keeps the record
                                    // type's initial value.
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("isPrimary"))
                                    {
                                        dataRecord.isPrimary = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("isPrimary"), pathItem, recordCount);
                                        if (dataRecord.isPrimary == "Y")
                                        {
                                            dataRecord.isPrimary = "Y";
                                        }
                                        else
                                        {
                                            dataRecord.isPrimary = "N";
                                        }
                                    }

                                    // Add record
                                    dataRecords.Add(dataRecord);
                                }

                                // Counts skipped tokens too, so the next-page test reflects how
                                // many tokens the service returned.
                                recordCount++;

                            }

                            // A full page requests another, while a short or empty page ends
                            // paging.
                            if (!(recordCount < API_RECORDS_PER_PAGE))
                            {
                                requestMoreData = true;
                            }

                        }
                        else
                        {

                            // Set status
                            processResult.resultStatus = webResult.resultStatus;
                            // Set data export message
                            processResult.message = webResult.message;
                            // A failure stops the loop because requestMoreData stays false, and it
                            // clears the flag that publishes records.
                            exportStatus = false;

                        }

                        requestPage++;

                    }


                    if (exportStatus == true)
                    {
                        // The dataFields config lists the mapped columns and is added only after
                        // all pages succeeded.
                        documentConfigs.Add("dataFields", this.generateColumnList(adaptorDataMapping.exportFieldMap));
                    }

                }
                catch (Exception exp)
                {
                    // Set data export message
                    processResult.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Address", 4, exp.Message);
                    // Records read before the exception are discarded along with the rest.
                    exportStatus = false;
                    // Set status
                    processResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
            }
            else
            {
                // Set data export message
                processResult.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Address", 6, "");
                // A missing address mapping or an empty builtDataQuery ends here without any
                // request.
                exportStatus = false;
                // Set status
                processResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }


            // Process and build return document
            if (exportStatus == true)
            {

                // Set export result to records
                processResult.dataRecords = dataRecords.ToArray();

                // Configs are attached only on success; failures leave them null.
                processResult.configs = documentConfigs;

                // Set status
                processResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                // Set data export message
                processResult.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Address", 1, "");

            }

            // On failure the caller gets the empty record array set at construction, together with
            // the failure status.
            return processResult;

        }

        /// <summary>
        /// Makes no request and reads no mapping; it returns an empty contact document.
        /// </summary>
        public override ESDocumentCustomerAccountContact getCustomerAccountContacts()
        {

            ESDocumentCustomerAccountContact processResult = new ESDocumentCustomerAccountContact(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Contact", 5, ""), new ESDRecordContact[0], null);


            // The first document is replaced at once. The returned one keeps RESULT_ERROR_UNKNOWN
            // as its status, an empty ESDRecordContact array and null configs, and carries the
            // not-supported text in its message.
            processResult = new ESDocumentCustomerAccountContact(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Contact", 1, "Adaptor does not support exporting data."), new ESDRecordContact[0], null);

            return processResult;

        }
        /// <summary>
        /// Follows the same pattern as getCustomerAccountContacts for supplier account contacts: no
        /// request and no records.
        /// </summary>
        public override ESDocumentSupplierAccountContact getSupplierAccountContacts()
        {

            ESDocumentSupplierAccountContact processResult = new ESDocumentSupplierAccountContact(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Contacts", 5, ""), new ESDRecordContact[0], null);


            // Returned as is, with unknown-error status, no records, null configs and a message
            // built from the not-supported text.
            processResult = new ESDocumentSupplierAccountContact(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Contacts", 1, "Adaptor does not support exporting data."), new ESDRecordContact[0], null);

            return processResult;

        }
        /// <summary>
        /// Location contacts are handled the same way, and nothing is fetched.
        /// </summary>
        public override ESDocumentLocationContact getLocationContacts()
        {

            ESDocumentLocationContact processResult = new ESDocumentLocationContact(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Location Contacts", 5, ""), new ESDRecordContact[0], null);


            // Replaces the first document, so callers receive the unknown-error status with an
            // empty record array.
            processResult = new ESDocumentLocationContact(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Location Contacts", 1, "Adaptor does not support exporting data."), new ESDRecordContact[0], null);

            return processResult;

        }
    }
}
