/*
 * Exports customer account status, a fixed set of price levels and product pricing from the
 * AccountRight web service into Ecommerce Standards documents. Each data export method starts with
 * a document preset to an unknown-error result and looks up a named data mapping. It then builds a
 * request URI from the mapping's source location, fetches JSON through
 * getExportDataFromWebService, and copies the mapped fields of each token matched by the mapping's
 * sourceTable path into records. A local exportResult flag tracks failure, and records, the
 * dataFields config and a success status are written into the document only while that flag is
 * still true. Any failure therefore returns an empty record set carrying the error status and
 * message. Account-specific product prices and contracts are answered with empty documents without
 * any request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using EcommerceStandardsDocuments;
using ConnectorLibrary;

namespace AdaptorMYOBAccountRight2016
{
    public partial class AdaptorMYOBAccountRight2016 : Adaptor
    {
        /// <summary>
        /// Reads the status of one customer account. The account ID is substituted into the
        /// mapping's source URI, the response is queried with sourceTable, and the first matched
        /// token becomes the only candidate record. checkOnHold, checkBalance and checkTerms act as
        /// switches: only the exact string "Y" makes the method read the matching flag from the
        /// data, and any other value, including null, "y" or "N", leaves that flag unread.
        /// </summary>
        public override ESDocumentCustomerAccount getCustomerAccountStatus(string keyCustomerAccountID, string checkOnHold, string checkBalance, string checkTerms)
        {
            // Preset to an unknown-error result with an empty record array, so every path returns
            // a well-formed document; the success block at the end replaces status and message
            // only when nothing failed.
            ESDocumentCustomerAccount exportDocumentCustomerAccount = new ESDocumentCustomerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account", 5, ""), new ESDRecordCustomerAccount[] { }, null);
            // Stays null when the map file has no exportcustomeraccountstatus entry, which sends
            // the method to the incorrect-configuration branch without any web request.
            AdaptorDataMapping adaptorDataMapping = null;

            // Records and configs are collected locally and attached to the returned document only
            // in the final success block, so a failure part way through never exposes partial
            // results.
            List<ESDRecordCustomerAccount> dataRecords = new List<ESDRecordCustomerAccount>();
            Dictionary<string, string> configs = new Dictionary<string, string>();

            // Check if an error occured so we know whether the configs should parsed.
            bool exportResult = true;

            // Passed by reference into getExportDataFromWebService; this method never reads it
            // afterwards.
            string validateStatus = "";

            // Define pointers re-used for each product record.
            ESDRecordCustomerAccount productRecord = null;

            // Check file mapping is actually present in the MAP file.
            if (adaptorDataMappingList.ContainsKey("exportcustomeraccountstatus"))
                adaptorDataMapping = adaptorDataMappingList["exportcustomeraccountstatus"];

            // Only continue if the configuration for the map file is good.
            if (adaptorDataMapping != null && adaptorDataMapping.builtDataQuery.Length > 0)
            {
                // Any exception from building the URI, the request or the JSON parsing is caught
                // below and reported as a data source processing error carrying the exception
                // text.
                try
                {
                    // Get the customer account status from the JSON stream based on 
                    // the customer account id passed through and check some specific data formats.

                    JToken jSONObject = null;
                    // Only perform this action if we have returned from our checks and have set the web service as successful.
                    string sourceURI = this.getWebServiceURI() + adaptorDataMapping.sourceURILocation.Replace("{keyCustomerAccountID}", keyCustomerAccountID);

                    setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account", 10, "API URI: " + sourceURI);
                    // The AccountRightEnvironment adaptor property is handed to the request helper
                    // together with the mapping; the helper reports the HTTP outcome through the
                    // returned response and the parsed body through jSONObject.
                    WebResultHTTPResponse httpResponsePage = this.getExportDataFromWebService(adaptorDataMapping, sourceURI, "Customer Account", properties.getAdaptorProperty("AccountRightEnvironment"), ref validateStatus, out jSONObject);

                    // A resultStatus of 1 together with a parsed body is the only path that reads
                    // records; a status of 1 with a null body also falls to the else branch, which
                    // copies the response's status and message into the document.
                    if (httpResponsePage.resultStatus == 1 && jSONObject != null)
                    {
                        // recordCounter is passed to every field read as the record index but is
                        // not incremented in this method, so it is 0 for the single record
                        // processed.
                        int recordCounter = 0;
                        // sourceTable is a JSONPath expression taken from the map file; if it
                        // matches no tokens the loop body never runs and the method still succeeds
                        // with an empty record array.
                        IEnumerable<JToken> _Account_status = jSONObject.SelectTokens(adaptorDataMapping.sourceTable);

                        foreach (JToken jSONProductRecord in _Account_status)
                        {
                            // A fresh record per token; any property whose field name is not a key
                            // of exportFieldMap keeps its initial value.
                            productRecord = new ESDRecordCustomerAccount();

                            // The account ID is read whether or not exportFieldMap lists it; a
                            // null, empty or whitespace ID skips every field below and adds no
                            // record, but the break further down still ends the loop.
                            productRecord.keyCustomerAccountID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("keyCustomerAccountID"), jSONProductRecord, recordCounter);
                            if (!String.IsNullOrWhiteSpace(productRecord.keyCustomerAccountID))
                            {

                                // Each optional field below is copied only when its name is a key
                                // of exportFieldMap, so dropping a field from the map file leaves
                                // that property at its initial value instead of causing an error.
                                if (adaptorDataMapping.exportFieldMap.ContainsKey("keyPriceLevelID"))
                                {
                                    productRecord.keyPriceLevelID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("keyPriceLevelID"), jSONProductRecord, recordCounter);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("contactName"))
                                {
                                    productRecord.contactName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("contactName"), jSONProductRecord, recordCounter);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("orgName"))
                                {
                                    productRecord.orgName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("orgName"), jSONProductRecord, recordCounter);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("email"))
                                {
                                    productRecord.email = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("email"), jSONProductRecord, recordCounter);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("accountClass"))
                                {
                                    productRecord.accountClass = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("accountClass"), jSONProductRecord, recordCounter);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("paymentTypes"))
                                {
                                    productRecord.paymentTypes = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("paymentTypes"), jSONProductRecord, recordCounter);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("keySalesRepID"))
                                {
                                    productRecord.keySalesRepID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("keySalesRepID"), jSONProductRecord, recordCounter);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("discount"))
                                {
                                    // discount, limit and balance go through the decimal reader;
                                    // every other field here is read as a string.
                                    productRecord.discount = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("discount"), jSONProductRecord, recordCounter);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("shippingMethod"))
                                {
                                    productRecord.shippingMethod = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("shippingMethod"), jSONProductRecord, recordCounter);
                                }

                                // Without an isOnHold entry in exportFieldMap the checkOnHold
                                // argument has no effect and the flag is never read.
                                if (adaptorDataMapping.exportFieldMap.ContainsKey("isOnHold"))
                                {
                                    // The on-hold flag is fetched only when the caller passes
                                    // exactly "Y"; otherwise isOnHold keeps its initial value and
                                    // is cleared by the validation after all fields are read
                                    // unless that value is already Y or N.
                                    if (checkOnHold == "Y")
                                    {
                                        productRecord.isOnHold = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("isOnHold"), jSONProductRecord, recordCounter);
                                        // Collapses the source value to Y or N: only an exact "Y"
                                        // stays Y, while anything else, for example "true", "yes",
                                        // "y" or an empty value, is stored as N.
                                        if (productRecord.isOnHold == "Y")
                                        {
                                            productRecord.isOnHold = "Y";
                                        }
                                        else
                                        {
                                            productRecord.isOnHold = "N";
                                        }
                                    }
                                }

                                // The three action strings are copied raw here and checked against
                                // the allowed set only after every field has been read.
                                if (adaptorDataMapping.exportFieldMap.ContainsKey("onHoldAction"))
                                {
                                    productRecord.onHoldAction = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("onHoldAction"), jSONProductRecord, recordCounter);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("outTermsAction"))
                                {
                                    productRecord.outTermsAction = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("outTermsAction"), jSONProductRecord, recordCounter);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("outCreditAction"))
                                {
                                    productRecord.outCreditAction = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("outCreditAction"), jSONProductRecord, recordCounter);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("customerAccountCode"))
                                {
                                    productRecord.customerAccountCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("customerAccountCode"), jSONProductRecord, recordCounter);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("authorityNumbers"))
                                {
                                    // authorityNumbers is an array property but the mapping yields
                                    // a single string, so the record gets a one-element array
                                    // holding whatever value the string reader returns.
                                    productRecord.authorityNumbers = new string[] { UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("authorityNumbers"), jSONProductRecord, recordCounter) };
                                }

                                // limit and balance are copied but not compared with each other,
                                // so isOutsideBalance comes only from the source data, never from
                                // a balance that exceeds its limit.
                                if (adaptorDataMapping.exportFieldMap.ContainsKey("limit"))
                                {
                                    productRecord.limit = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("limit"), jSONProductRecord, recordCounter);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("balance"))
                                {
                                    productRecord.balance = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("balance"), jSONProductRecord, recordCounter);
                                }

                                // Terms fields are copied as plain strings; isOutsideTerms is
                                // likewise taken from the data rather than worked out from these
                                // values.
                                if (adaptorDataMapping.exportFieldMap.ContainsKey("termsType"))
                                {
                                    productRecord.termsType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("termsType"), jSONProductRecord, recordCounter);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("termsValue1"))
                                {
                                    productRecord.termsValue1 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("termsValue1"), jSONProductRecord, recordCounter);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("termsValue2"))
                                {
                                    productRecord.termsValue2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("termsValue2"), jSONProductRecord, recordCounter);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("termsDescription"))
                                {
                                    productRecord.termsDescription = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("termsDescription"), jSONProductRecord, recordCounter);
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("isOutsideBalance"))
                                {
                                    // Same Y/N collapsing as the on-hold flag, gated by
                                    // checkBalance; for example a source value of "N", "false" or
                                    // "1" is stored as N.
                                    if (checkBalance == "Y")
                                    {
                                        productRecord.isOutsideBalance = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("isOutsideBalance"), jSONProductRecord, recordCounter);
                                        if (productRecord.isOutsideBalance == "Y")
                                        {
                                            productRecord.isOutsideBalance = "Y";
                                        }
                                        else
                                        {
                                            productRecord.isOutsideBalance = "N";
                                        }
                                    }
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey("isOutsideTerms"))
                                {
                                    // Same Y/N collapsing again, gated by checkTerms; when
                                    // checkTerms is not exactly "Y" isOutsideTerms keeps its
                                    // initial value.
                                    if (checkTerms == "Y")
                                    {
                                        productRecord.isOutsideTerms = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("isOutsideTerms"), jSONProductRecord, recordCounter);
                                        if (productRecord.isOutsideTerms == "Y")
                                        {
                                            productRecord.isOutsideTerms = "Y";
                                        }
                                        else
                                        {
                                            productRecord.isOutsideTerms = "N";
                                        }
                                    }
                                }

                                // accountName is the last mapped field; everything after this
                                // point only validates values already read.
                                if (adaptorDataMapping.exportFieldMap.ContainsKey("accountName"))
                                {
                                    productRecord.accountName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("accountName"), jSONProductRecord, recordCounter);
                                }

                                // A value other than Y or N, such as the initial value left when
                                // the flag was not read, is cleared to null; isOutsideBalance and
                                // isOutsideTerms get no such pass, though their read paths only
                                // ever store Y or N.
                                if (productRecord.isOnHold != "Y" && productRecord.isOnHold != "N")
                                {
                                    productRecord.isOnHold = null;
                                }

                                // Each of the three action fields accepts only OFF, BLOCK, WARN or
                                // WARNCC, compared case-sensitively; anything else, for example
                                // "warn", "Block", an empty string or an unmapped value, is
                                // cleared to null.
                                if (productRecord.onHoldAction != "OFF" && productRecord.onHoldAction != "BLOCK" && productRecord.onHoldAction != "WARN" && productRecord.onHoldAction != "WARNCC")
                                {
                                    productRecord.onHoldAction = null;
                                }

                                if (productRecord.outTermsAction != "OFF" && productRecord.outTermsAction != "BLOCK" && productRecord.outTermsAction != "WARN" && productRecord.outTermsAction != "WARNCC")
                                {
                                    productRecord.outTermsAction = null;
                                }

                                if (productRecord.outCreditAction != "OFF" && productRecord.outCreditAction != "BLOCK" && productRecord.outCreditAction != "WARN" && productRecord.outCreditAction != "WARNCC")
                                {
                                    productRecord.outCreditAction = null;
                                }

                                
                                dataRecords.Add(productRecord);
                            }
                            // Unconditional break: only the first token matched by sourceTable is
                            // examined, so at most one record is returned even if the path matches
                            // several accounts, and a blank ID on that first token gives an empty
                            // result even when later tokens have IDs.
                            break;
                        }
                    }
                    else
                    {
                        // Add error information and update our export flow status. This error may be a 404 returned, which means simply the source file was not found.
                        exportDocumentCustomerAccount.resultStatus = httpResponsePage.resultStatus;
                        exportDocumentCustomerAccount.message = httpResponsePage.message;
                        // Clearing the flag stops the success block at the end from overwriting
                        // the status and message just copied from the response.
                        exportResult = false;
                    }

                    // Only update the configs if the connection to the data source was successful.
                    if (exportResult)
                    {
                        // The config value is derived from the whole exportFieldMap rather than
                        // from the fields actually filled, so it does not vary with checkOnHold,
                        // checkBalance or checkTerms.
                        configs.Add("dataFields", generateColumnList(adaptorDataMapping.exportFieldMap));
                    }
                }
                catch (Exception ex)
                {
                    // Because exportResult becomes false, any record already gathered is discarded
                    // and the document keeps its empty preset array.
                    exportDocumentCustomerAccount.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account", 4, ex.Message);
                    exportResult = false;
                    exportDocumentCustomerAccount.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
            }
            else
            {
                // Reached when the mapping entry is missing or its builtDataQuery is empty; no
                // request is made and no records are returned.
                exportDocumentCustomerAccount.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account", 6, "");
                exportResult = false;
                exportDocumentCustomerAccount.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Finished. Update the final returned records and configuration with JSON array stream.
            if (exportResult)
            {
                // Records and configs are attached only here, and the success status and message
                // replace the preset unknown-error values.
                exportDocumentCustomerAccount.dataRecords = dataRecords.ToArray();
                exportDocumentCustomerAccount.configs = configs;
                exportDocumentCustomerAccount.resultStatus = WebResultConstants.RESULT_SUCCESS;
                exportDocumentCustomerAccount.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account", 1, "");
            }

            return exportDocumentCustomerAccount;

        }

        /// <summary>
        /// Answers an account-specific product price enquiry without any request or mapping:
        /// keyCustomerAccountID, keyProductID and quantity are ignored, and the result carries no
        /// records, the RESULT_ERROR_UNKNOWN status and a message saying the adaptor does not
        /// support exporting data.
        /// </summary>
        public override ESDocumentCustomerAccountEnquiryProductPrice getProductCustomerAccountPrice(string keyCustomerAccountID, string keyProductID, decimal quantity)
        {
            ESDocumentCustomerAccountEnquiryProductPrice exportDocumentCustomerAccount = new ESDocumentCustomerAccountEnquiryProductPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product Customer Account Pricing", 5, ""), new ESDRecordCustomerAccountEnquiryProductPrice[] { }, null);

            // Setup output.
            exportDocumentCustomerAccount = new ESDocumentCustomerAccountEnquiryProductPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product Customer Account Pricing", 1, "Adaptor does not support exporting data."), new ESDRecordCustomerAccountEnquiryProductPrice[] { }, null);

            return exportDocumentCustomerAccount;
        }

        /// <summary>
        /// Product contracts are answered the same way: no request, no records, the unknown-error
        /// status and the same not-supported message text.
        /// </summary>
        public override ESDocumentCustomerAccountContract getUserAccountProductContracts()
        {
            ESDocumentCustomerAccountContract exportDocumentCustomerAccount = new ESDocumentCustomerAccountContract(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Contract", 5, ""), new ESDRecordCustomerAccountContract[] { }, null);

            // Setup output.
            exportDocumentCustomerAccount = new ESDocumentCustomerAccountContract(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Contract", 1, "Adaptor does not support exporting data."), new ESDRecordCustomerAccountContract[] { }, null);

            return exportDocumentCustomerAccount;
        }

        /// <summary>
        /// Returns a fixed list of price levels with a success status; no mapping, map file entry
        /// or web request is involved, so the result does not depend on configuration or
        /// connectivity.
        /// </summary>
        public override ESDocumentPriceLevel getPriceLevels()
        {
            // The preset error message is always replaced further down, since this method has no
            // branch that stops before the success assignments.
            ESDocumentPriceLevel exportDocumentPriceLevel = new ESDocumentPriceLevel(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product Price Level Pricing", 5, ""), new ESDRecordPriceLevel[] { }, null);

            // Create a collection of pricelevels, we have to hardcode these as MYOB will only let us get prices not an output of the price levels.
            List<ESDRecordPriceLevel> priceLevels = new List<ESDRecordPriceLevel>();
            ESDRecordPriceLevel pricelevel = null;
            // A new record object is created for each level before the variable is reassigned, so
            // each list entry keeps its own ID and label.
            pricelevel = new ESDRecordPriceLevel();
            // The order of additions is the order of the returned array: BSP first, then LevelA
            // through LevelF, seven entries in all.
            pricelevel.keyPriceLevelID = "BSP";
            pricelevel.label = "Price Level Base Selling Price";
            priceLevels.Add(pricelevel);
            pricelevel = new ESDRecordPriceLevel();
            pricelevel.keyPriceLevelID = "LevelA";
            pricelevel.label = "Price Level A";
            priceLevels.Add(pricelevel);
            pricelevel = new ESDRecordPriceLevel();
            pricelevel.keyPriceLevelID = "LevelB";
            pricelevel.label = "Price Level B";
            priceLevels.Add(pricelevel);
            pricelevel = new ESDRecordPriceLevel();
            pricelevel.keyPriceLevelID = "LevelC";
            pricelevel.label = "Price Level C";
            priceLevels.Add(pricelevel);
            pricelevel = new ESDRecordPriceLevel();
            pricelevel.keyPriceLevelID = "LevelD";
            pricelevel.label = "Price Level D";
            priceLevels.Add(pricelevel);
            pricelevel = new ESDRecordPriceLevel();
            pricelevel.keyPriceLevelID = "LevelE";
            pricelevel.label = "Price Level E";
            priceLevels.Add(pricelevel);
            pricelevel = new ESDRecordPriceLevel();
            pricelevel.keyPriceLevelID = "LevelF";
            pricelevel.label = "Price Level F";
            priceLevels.Add(pricelevel);

            Dictionary<string, string> configs = new Dictionary<string, string>();
            // dataFields is written out by hand here, naming the only two properties this method
            // sets on each record.
            configs.Add("dataFields", "keyPriceLevelID,label");

            exportDocumentPriceLevel.dataRecords = priceLevels.ToArray();
            exportDocumentPriceLevel.configs = configs;
            exportDocumentPriceLevel.resultStatus = WebResultConstants.RESULT_SUCCESS;
            exportDocumentPriceLevel.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Price Level", 1, "");

            return exportDocumentPriceLevel;
        }

        /// <summary>
        /// Exports one price per product and price level by paging through the web service until a
        /// page comes back short. Each page's URI fills {recordsPerPage} and {pageOffset} in the
        /// mapping's source location, and each matched token becomes a candidate record. A failed
        /// page stops the loop and turns the whole export into an error with no records.
        /// </summary>
        public override ESDocumentPrice getProductPricing()
        {
            ESDocumentPrice exportDocumentProductPricing = new ESDocumentPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product Price Level Pricing", 5, ""), new ESDRecordPrice[] { }, null);
            AdaptorDataMapping adaptorDataMapping = null;

            // Result storage.
            List<ESDRecordPrice> dataRecords = new List<ESDRecordPrice>();
            ESDRecordPrice productRecord;
            Dictionary<string, string> configs = new Dictionary<string, string>();

            // Check if an error occured so we know whether the configs should parsed.
            bool exportResult = true;

            // Shared by reference across every page request in the loop below.
            string validateStatus = "";

            // Check file mapping is actually present in the MAP file.
            if (adaptorDataMappingList.ContainsKey("exportproductpricelevelpricing"))
                adaptorDataMapping = adaptorDataMappingList["exportproductpricelevelpricing"];

            // Only continue if the configuration for the map file is good.
            if (adaptorDataMapping != null && adaptorDataMapping.builtDataQuery.Length > 0)
            {
                try
                {

                    // loadNextPage starts true so the first page is always requested; each pass
                    // resets it to false and only a full page sets it again.
                    bool loadNextPage = true;
                    int page = 1;

                    // Pages are addressed by record offset, (page - 1) * API_RECORDS_PER_PAGE;
                    // with a page size of 100, pages 1, 2 and 3 request offsets 0, 100 and 200,
                    // each asking for 100 records.
                    while (loadNextPage)
                    {
                        // Get the products from the JSON stream.
                        loadNextPage = false;
                        JToken jSONObject = null;

                        // Only perform this action if we have returned from our checks and have set the web service as successful.
                        string sourceURI = this.getWebServiceURI() + adaptorDataMapping.sourceURILocation.Replace("{recordsPerPage}", API_RECORDS_PER_PAGE.ToString()).Replace("{pageOffset}", ((page - 1) * API_RECORDS_PER_PAGE).ToString());

                        setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product Price Level Pricing", 10, "API URI: " + sourceURI);
                        WebResultHTTPResponse httpResponsePage = this.getExportDataFromWebService(adaptorDataMapping, sourceURI, "Product Price Level Pricing", properties.getAdaptorProperty("AccountRightEnvironment"), ref validateStatus, out jSONObject);

                        // A failed page, including one after earlier successful pages, leaves
                        // loadNextPage false so the loop ends, and the prices gathered so far are
                        // then dropped because exportResult is false.
                        if (httpResponsePage.resultStatus == 1 && jSONObject != null)
                        {
                            // recordCounter counts every token on this page, including ones
                            // skipped for a blank key, so it measures whether the page was full
                            // rather than how many records were kept.
                            int recordCounter = 0;
                            IEnumerable<JToken> products = jSONObject.SelectTokens(adaptorDataMapping.sourceTable);

                            foreach (JToken jSONProductRecord in products)
                            {
                                productRecord = new ESDRecordPrice();

                                // keyProductID and keyPriceLevelID are read whether or not
                                // exportFieldMap lists them, because together they key the price;
                                // a token missing either one adds no record.
                                productRecord.keyProductID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("keyProductID"), jSONProductRecord, recordCounter);
                                productRecord.keyPriceLevelID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("keyPriceLevelID"), jSONProductRecord, recordCounter);

                                if (!String.IsNullOrWhiteSpace(productRecord.keyProductID) && !String.IsNullOrWhiteSpace(productRecord.keyPriceLevelID))
                                {
                                    // The remaining fields are optional and copied only when named
                                    // in exportFieldMap; price and taxRate go through the decimal
                                    // reader.
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("price"))
                                    {
                                        productRecord.price = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("price"), jSONProductRecord, recordCounter);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("keySellUnitID"))
                                    {
                                        productRecord.keySellUnitID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("keySellUnitID"), jSONProductRecord, recordCounter);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("taxRate"))
                                    {
                                        productRecord.taxRate = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("taxRate"), jSONProductRecord, recordCounter);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("referenceID"))
                                    {
                                        productRecord.referenceID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("referenceID"), jSONProductRecord, recordCounter);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("referenceType"))
                                    {
                                        productRecord.referenceType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("referenceType"), jSONProductRecord, recordCounter);
                                    }

                                    dataRecords.Add(productRecord);
                                }
                                recordCounter++;
                            }

                            // A page holding at least API_RECORDS_PER_PAGE tokens is treated as
                            // full and the next page is fetched; with a page size of 100, 250
                            // prices take pages of 100, 100 and 50, and the short third page ends
                            // the loop, while an exact multiple such as 200 needs one more request
                            // that returns no tokens.
                            if (recordCounter >= API_RECORDS_PER_PAGE)
                                loadNextPage = true;
                        }
                        else
                        {
                            // Add error information and update our export flow status. This error may be a 404 returned, which means simply the source file was not found.
                            exportDocumentProductPricing.resultStatus = httpResponsePage.resultStatus;
                            exportDocumentProductPricing.message = httpResponsePage.message;
                            exportResult = false;
                        }

                        // page advances after every pass, including a failed one, but only the
                        // next iteration's offset uses it.
                        page++;
                    }
                    // Only update the configs if the connection to the data source was successful.
                    if (exportResult)
                    {
                        // The config value is derived from the mapping's whole exportFieldMap, not
                        // from which optional fields the records actually carry.
                        configs.Add("dataFields", generateColumnList(adaptorDataMapping.exportFieldMap));
                    }
                }
                catch (Exception ex)
                {
                    // An exception on any page abandons the remaining pages and, because
                    // exportResult becomes false, discards every price already collected.
                    exportDocumentProductPricing.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product Price Level Pricing", 4, ex.Message);
                    exportResult = false;
                    exportDocumentProductPricing.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
            }
            else
            {
                // Reached when the exportproductpricelevelpricing entry is missing or its
                // builtDataQuery is empty; no request is made.
                exportDocumentProductPricing.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product Price Level Pricing", 6, "");
                exportResult = false;
                exportDocumentProductPricing.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Finished. Update the final returned records and configuration with JSON array stream.
            if (exportResult)
            {
                // Records from all pages are attached together, in the order the pages and tokens
                // were read.
                exportDocumentProductPricing.dataRecords = dataRecords.ToArray();
                exportDocumentProductPricing.configs = configs;
                exportDocumentProductPricing.resultStatus = WebResultConstants.RESULT_SUCCESS;
                exportDocumentProductPricing.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product Price Level Pricing", 1, "");
            }

            return exportDocumentProductPricing;
        }


        /// <summary>
        /// Exports quantity break prices with the same paging loop as getProductPricing, using the
        /// exportproductpricelevelquantitypricing mapping. Each record also carries a quantity, and
        /// only tokens with a product ID, a price level ID and a quantity above zero are kept. Any
        /// failed page or exception returns an error document with no records.
        /// </summary>
        public override ESDocumentPrice getProductQuantityPricing()
        {
            ESDocumentPrice exportDocumentProductQuantityPricing = new ESDocumentPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product Price Level Quantity Pricing", 5, ""), new ESDRecordPrice[] { }, null);
            AdaptorDataMapping adaptorDataMapping = null;

            // Result storage.
            List<ESDRecordPrice> dataRecords = new List<ESDRecordPrice>();
            ESDRecordPrice productRecord;
            Dictionary<string, string> configs = new Dictionary<string, string>();

            // Check if an error occured so we know whether the configs should parsed.
            bool exportResult = true;

            // Shared by reference across every page request in the loop below.
            string validateStatus = "";

            // Check file mapping is actually present in the MAP file.
            if (adaptorDataMappingList.ContainsKey("exportproductpricelevelquantitypricing"))
                adaptorDataMapping = adaptorDataMappingList["exportproductpricelevelquantitypricing"];

            // Only continue if the configuration for the map file is good.
            if (adaptorDataMapping != null && adaptorDataMapping.builtDataQuery.Length > 0)
            {
                try
                {

                    // Starts true so the first page is always fetched; each pass resets it and
                    // only a full page sets it again.
                    bool loadNextPage = true;
                    int page = 1;

                    // Offsets follow the same formula as getProductPricing, (page - 1) *
                    // API_RECORDS_PER_PAGE, so with a page size of 50 the fourth page starts at
                    // offset 150.
                    while (loadNextPage)
                    {
                        // Get the products from the JSON stream.
                        loadNextPage = false;
                        JToken jSONObject = null;

                        // Only perform this action if we have returned from our checks and have set the web service as successful.
                        string sourceURI = this.getWebServiceURI() + adaptorDataMapping.sourceURILocation.Replace("{recordsPerPage}", API_RECORDS_PER_PAGE.ToString()).Replace("{pageOffset}", ((page - 1) * API_RECORDS_PER_PAGE).ToString());

                        setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product Price Level Quantity Pricing", 10, "API URI: " + sourceURI);
                        WebResultHTTPResponse httpResponsePage = this.getExportDataFromWebService(adaptorDataMapping, sourceURI, "Product Price Level Quantity Pricing", properties.getAdaptorProperty("AccountRightEnvironment"), ref validateStatus, out jSONObject);

                        // A failed page ends the loop and, through exportResult, discards every
                        // quantity price gathered from earlier pages.
                        if (httpResponsePage.resultStatus == 1 && jSONObject != null)
                        {
                            int recordCounter = 0;
                            IEnumerable<JToken> products = jSONObject.SelectTokens(adaptorDataMapping.sourceTable);

                            foreach (JToken jSONProductRecord in products)
                            {
                                productRecord = new ESDRecordPrice();

                                productRecord.keyProductID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("keyProductID"), jSONProductRecord, recordCounter);
                                productRecord.keyPriceLevelID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("keyPriceLevelID"), jSONProductRecord, recordCounter);
                                // quantity is read whether or not exportFieldMap lists it, because
                                // it is part of what identifies a quantity price.
                                productRecord.quantity = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("quantity"), jSONProductRecord, recordCounter);

                                // A quantity of 0 or below drops the token, as does a blank
                                // product or price level ID; the token still counts toward page
                                // fullness because recordCounter is incremented outside this
                                // check.
                                if (!String.IsNullOrWhiteSpace(productRecord.keyProductID) && !String.IsNullOrWhiteSpace(productRecord.keyPriceLevelID) && productRecord.quantity > 0)
                                {
                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("price"))
                                    {
                                        productRecord.price = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("price"), jSONProductRecord, recordCounter);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("keySellUnitID"))
                                    {
                                        productRecord.keySellUnitID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("keySellUnitID"), jSONProductRecord, recordCounter);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("taxRate"))
                                    {
                                        productRecord.taxRate = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("taxRate"), jSONProductRecord, recordCounter);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("referenceID"))
                                    {
                                        productRecord.referenceID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("referenceID"), jSONProductRecord, recordCounter);
                                    }

                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("referenceType"))
                                    {
                                        productRecord.referenceType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("referenceType"), jSONProductRecord, recordCounter);
                                    }

                                    dataRecords.Add(productRecord);
                                }
                                recordCounter++;
                            }

                            // Same short-page rule as getProductPricing: the loop continues only
                            // while pages return at least API_RECORDS_PER_PAGE tokens, counting
                            // skipped ones.
                            if (recordCounter >= API_RECORDS_PER_PAGE)
                                loadNextPage = true;
                        }
                        else
                        {
                            // Add error information and update our export flow status. This error may be a 404 returned, which means simply the source file was not found.
                            exportDocumentProductQuantityPricing.resultStatus = httpResponsePage.resultStatus;
                            exportDocumentProductQuantityPricing.message = httpResponsePage.message;
                            exportResult = false;
                        }

                        page++;
                    }
                    // Only update the configs if the connection to the data source was successful.
                    if (exportResult)
                    {
                        // The config value is derived from the mapping's whole exportFieldMap,
                        // whichever optional fields the records actually carry.
                        configs.Add("dataFields", generateColumnList(adaptorDataMapping.exportFieldMap));
                    }
                }
                catch (Exception ex)
                {
                    // An exception on any page abandons the remaining pages and discards every
                    // quantity price already collected.
                    exportDocumentProductQuantityPricing.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product Price Level Quantity Pricing", 4, ex.Message);
                    exportResult = false;
                    exportDocumentProductQuantityPricing.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
            }
            else
            {
                // Reached when the exportproductpricelevelquantitypricing entry is missing or its
                // builtDataQuery is empty; no request is made.
                exportDocumentProductQuantityPricing.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product Price Level Quantity Pricing", 6, "");
                exportResult = false;
                exportDocumentProductQuantityPricing.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Finished. Update the final returned records and configuration with JSON array stream.
            if (exportResult)
            {
                // Records from all pages are attached together here, and the success status and
                // message replace the preset unknown-error values.
                exportDocumentProductQuantityPricing.dataRecords = dataRecords.ToArray();
                exportDocumentProductQuantityPricing.configs = configs;
                exportDocumentProductQuantityPricing.resultStatus = WebResultConstants.RESULT_SUCCESS;
                exportDocumentProductQuantityPricing.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Product Price Level Quantity Pricing", 1, "");
            }

            return exportDocumentProductQuantityPricing;
        }

    }

}
