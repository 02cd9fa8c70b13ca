/*
 * Exports payment types and supplier account data as standard e-commerce documents, and answers
 * several other report and catalogue requests with a not-supported result. Each method starts from
 * a document marked unknown error with a working message, then replaces or updates that document
 * before returning it. Payment types come from a fixed list built in code. Supplier accounts and
 * their addresses are read page by page from the web service through a named data mapping, which
 * supplies the URI template, the JSON path to the records and the fields to export. Records reach
 * the document only when every page succeeds; page failures, exceptions while paging and missing
 * configuration are reported through the document's status and message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using EcommerceStandardsDocuments;
using ConnectorLibrary;

namespace AdaptorMYOBAccountRight2016
{
    public partial class AdaptorMYOBAccountRight2016 : Adaptor
    {
        //########################################################  Reports
        public override ESDocumentCustomerAccountEnquiryLine getCustomerAccountEnquiryLineReport(string keyCustomerAccountID, string recordType, string reportID, string orderByField, string orderByDirection, int pageNumber, int numberOfRecords)
        {
            // None of the parameters are read, so the key, record type, report ID, ordering and
            // paging arguments make no difference to the result. Unlike the other unsupported
            // exports, this constructor takes no record array.
            ESDocumentCustomerAccountEnquiryLine document = new ESDocumentCustomerAccountEnquiryLine(
                                                                WebResultConstants.RESULT_ERROR_UNKNOWN,
                                                                setDataExportMessage(
                                                                    CONNECTOR_INTERNAL_NAME,
                                                                    CONNECTOR_EXTERNAL_NAME,
                                                                    "Customer Account Enquiry Line Report",
                                                                    WebResultConstants.DATA_EXPORT_MSG_WORKING,
                                                                    ""),
                                                                null);


            // This is the document actually returned. The status stays RESULT_ERROR_UNKNOWN, while
            // the message switches from the working state to connector-no-support with a fixed
            // explanation. The caller therefore receives a non-success status together with the
            // reason.
            document = new ESDocumentCustomerAccountEnquiryLine(
                                                                WebResultConstants.RESULT_ERROR_UNKNOWN,
                                                                setDataExportMessage(
                                                                    CONNECTOR_INTERNAL_NAME,
                                                                    CONNECTOR_EXTERNAL_NAME,
                                                                    "Customer Account Enquiry Line Report",
                                                                    WebResultConstants.DATA_EXPORT_MSG_CONNECTOR_NO_SUPPORT,
                                                                    "Adaptor does not support exporting data."),
                                                                null);
            return document;
        }


        /// <summary>
        /// Item relations are not exported. No mapping is consulted and no web request is made, so
        /// every call returns the same not-supported document.
        /// </summary>
        public override ESDocumentItemRelation getItemRelations()
        {
            ESDocumentItemRelation document = new ESDocumentItemRelation(
                                                    WebResultConstants.RESULT_ERROR_UNKNOWN,
                                                    setDataExportMessage(
                                                        CONNECTOR_INTERNAL_NAME,
                                                        CONNECTOR_EXTERNAL_NAME,
                                                        "Item Relations",
                                                        WebResultConstants.DATA_EXPORT_MSG_WORKING,
                                                        ""),
                                                    new ESDRecordItemRelation[] { },
                                                    null);


            // An empty record array is passed rather than null, so the returned document carries
            // zero item relation records and null configs.
            document = new ESDocumentItemRelation(
                                                WebResultConstants.RESULT_ERROR_UNKNOWN,
                                                setDataExportMessage(
                                                    CONNECTOR_INTERNAL_NAME,
                                                    CONNECTOR_EXTERNAL_NAME,
                                                    "Item Relations",
                                                    WebResultConstants.DATA_EXPORT_MSG_CONNECTOR_NO_SUPPORT,
                                                    "Adaptor does not support exporting data."),
                                                new ESDRecordItemRelation[] { },
                                                null);
            return document;
        }


        /// <summary>
        /// Item groups follow the same not-supported pattern: no mapping lookup, no web request and
        /// a fixed error-status result.
        /// </summary>
        public override ESDocumentItemGroup getItemGroups()
        {
            ESDocumentItemGroup document = new ESDocumentItemGroup(
                                                WebResultConstants.RESULT_ERROR_UNKNOWN,
                                                setDataExportMessage(
                                                    CONNECTOR_INTERNAL_NAME,
                                                    CONNECTOR_EXTERNAL_NAME,
                                                    "Item Groups",
                                                    WebResultConstants.DATA_EXPORT_MSG_WORKING,
                                                    ""),
                                                new ESDRecordItemGroup[] { },
                                                null);


            // The status remains RESULT_ERROR_UNKNOWN. Only the message changes, to
            // connector-no-support, and the record array stays empty.
            document = new ESDocumentItemGroup(
                                            WebResultConstants.RESULT_ERROR_UNKNOWN,
                                            setDataExportMessage(
                                                CONNECTOR_INTERNAL_NAME,
                                                CONNECTOR_EXTERNAL_NAME,
                                                "Item Groups",
                                                WebResultConstants.DATA_EXPORT_MSG_CONNECTOR_NO_SUPPORT,
                                                "Adaptor does not support exporting data."),
                                            new ESDRecordItemGroup[] { },
                                            null);
            return document;
        }


        /// <summary>
        /// Surcharges are likewise not exported, so the result never depends on configuration or on
        /// the data source.
        /// </summary>
        public override ESDocumentSurcharge getSurcharges()
        {
            ESDocumentSurcharge document = new ESDocumentSurcharge(
                                                WebResultConstants.RESULT_ERROR_UNKNOWN,
                                                setDataExportMessage(
                                                    CONNECTOR_INTERNAL_NAME,
                                                    CONNECTOR_EXTERNAL_NAME,
                                                    "Surcharges",
                                                    WebResultConstants.DATA_EXPORT_MSG_WORKING,
                                                    ""),
                                                new ESDRecordSurcharge[] { },
                                                null);


            // Returned as built, with an empty surcharge array and null configs. Only the message
            // distinguishes it from the initial working document.
            document = new ESDocumentSurcharge(
                                        WebResultConstants.RESULT_ERROR_UNKNOWN,
                                        setDataExportMessage(
                                            CONNECTOR_INTERNAL_NAME,
                                            CONNECTOR_EXTERNAL_NAME,
                                            "Surcharges",
                                            WebResultConstants.DATA_EXPORT_MSG_CONNECTOR_NO_SUPPORT,
                                            "Adaptor does not support exporting data."),
                                        new ESDRecordSurcharge[] { },
                                        null);
            return document;
        }



        /// <summary>
        /// Payment types are built entirely in code rather than read from the accounting data
        /// source, so the result is identical on every call. No data mapping, token or web request
        /// is involved. The initial document below is always replaced by the success document,
        /// because this path has no failure branch.
        /// </summary>
        public override ESDocumentPaymentType getPaymentTypes()
        {
            ESDocumentPaymentType document = new ESDocumentPaymentType(
                                                WebResultConstants.RESULT_ERROR_UNKNOWN,
                                                setDataExportMessage(
                                                    CONNECTOR_INTERNAL_NAME,
                                                    CONNECTOR_EXTERNAL_NAME,
                                                    "Payment Types",
                                                    WebResultConstants.DATA_EXPORT_MSG_WORKING,
                                                    ""),
                                                new ESDRecordPaymentType[] { },
                                                null);

            // Records are appended in the order written below, and the exported array keeps that
            // order: CC, DD, PP, RQ, AC, CD, NA, seven entries in all.
            List<ESDRecordPaymentType> dataRecords = new List<ESDRecordPaymentType>();

            // Holds the column list sent with the document. Unlike the unsupported exports,
            // configs here is a populated dictionary rather than null.
            Dictionary<string, string> configs = new Dictionary<string, string>();

            // Each payment type gets its own record object. dataRecord is reassigned to a fresh
            // instance before every block, so each list entry is a separate object and later
            // assignments do not overwrite earlier entries.
            ESDRecordPaymentType dataRecord = new ESDRecordPaymentType();

            //keyPaymentTypeID,paymentMethod,paymentTypeCode,paymentTypeLabel,description

            dataRecord.keyPaymentTypeID = "CC";
            // paymentMethod holds the upper-case method name. The key ID above and the code below
            // share the same two-letter value, here and in every later entry.
            dataRecord.paymentMethod = "CREDITCARD";
            dataRecord.paymentTypeCode = "CC";
            // The label is the short display text; the description below is the longer phrase.
            dataRecord.paymentTypeLabel = "Credit Card";
            dataRecord.description = "Pay By Credit Card";
            dataRecords.Add(dataRecord);


            dataRecord = new ESDRecordPaymentType();

            dataRecord.keyPaymentTypeID = "DD";
            dataRecord.paymentMethod = "DIRECTDEPOSIT";
            dataRecord.paymentTypeCode = "DD";
            dataRecord.paymentTypeLabel = "Direct Deposit";
            dataRecord.description = "Pay By Direct Deposit";
            dataRecords.Add(dataRecord);


            dataRecord = new ESDRecordPaymentType();

            dataRecord.keyPaymentTypeID = "PP";
            dataRecord.paymentMethod = "PROPRIETARY";
            dataRecord.paymentTypeCode = "PP";
            // The PayPal entry uses the generic PROPRIETARY method rather than a method named
            // after the service.
            dataRecord.paymentTypeLabel = "PayPal";
            dataRecord.description = "Pay By PayPal";
            dataRecords.Add(dataRecord);


            dataRecord = new ESDRecordPaymentType();

            dataRecord.keyPaymentTypeID = "RQ";
            // The RQ entry maps to the QUOTE method.
            dataRecord.paymentMethod = "QUOTE";
            dataRecord.paymentTypeCode = "RQ";
            dataRecord.paymentTypeLabel = "Running Quote";
            dataRecord.description = "Request A Quote";
            dataRecords.Add(dataRecord);


            dataRecord = new ESDRecordPaymentType();

            dataRecord.keyPaymentTypeID = "AC";
            dataRecord.paymentMethod = "ACCOUNT";
            dataRecord.paymentTypeCode = "AC";
            dataRecord.paymentTypeLabel = "On Account";
            dataRecord.description = "Pay Later On Account";
            dataRecords.Add(dataRecord);


            dataRecord = new ESDRecordPaymentType();

            dataRecord.keyPaymentTypeID = "CD";
            dataRecord.paymentMethod = "COD";
            dataRecord.paymentTypeCode = "CD";
            dataRecord.paymentTypeLabel = "Cash On Delivery";
            dataRecord.description = "Pay Cash On Delivery";
            dataRecords.Add(dataRecord);

            dataRecord = new ESDRecordPaymentType();

            dataRecord.keyPaymentTypeID = "NA";
            // The NA entry uses the NONE method for orders where no payment is required.
            dataRecord.paymentMethod = "NONE";
            dataRecord.paymentTypeCode = "NA";
            dataRecord.paymentTypeLabel = "No Payment";
            dataRecord.description = "No Payment Required";
            dataRecords.Add(dataRecord);


            // The dataFields value names the five fields filled on each record, in the same order
            // as the comment at the top of the list. Keep it in step if a field is added or
            // removed.
            configs.Add("dataFields", "keyPaymentTypeID,paymentMethod,paymentTypeCode,paymentTypeLabel,description");


            // The success status and success message are set together. The seven records are
            // copied into a new array with ToArray, so later changes to the list would not affect
            // the document.
            document = new ESDocumentPaymentType(
                                                WebResultConstants.RESULT_SUCCESS,
                                                setDataExportMessage(
                                                    CONNECTOR_INTERNAL_NAME,
                                                    CONNECTOR_EXTERNAL_NAME,
                                                    "Payment Types",
                                                    WebResultConstants.DATA_EXPORT_MSG_SUCCESS,
                                                    ""),
                                                dataRecords.ToArray(),
                                                configs);
            return document;
        }


        /// <summary>
        /// Purchasers are not exported; the method returns a fixed not-supported document with no
        /// records.
        /// </summary>
        public override ESDocumentPurchaser getPurchasers()
        {
            ESDocumentPurchaser document = new ESDocumentPurchaser(
                                                WebResultConstants.RESULT_ERROR_UNKNOWN,
                                                setDataExportMessage(
                                                    CONNECTOR_INTERNAL_NAME,
                                                    CONNECTOR_EXTERNAL_NAME,
                                                    "Purchasers",
                                                    WebResultConstants.DATA_EXPORT_MSG_WORKING,
                                                    ""),
                                                new ESDRecordPurchaser[] { },
                                                null);


            // Replaces the working document. The status stays RESULT_ERROR_UNKNOWN, and the
            // message explains that export is unsupported.
            document = new ESDocumentPurchaser(
                                            WebResultConstants.RESULT_ERROR_UNKNOWN,
                                            setDataExportMessage(
                                                CONNECTOR_INTERNAL_NAME,
                                                CONNECTOR_EXTERNAL_NAME,
                                                "Purchasers",
                                                WebResultConstants.DATA_EXPORT_MSG_CONNECTOR_NO_SUPPORT,
                                                "Adaptor does not support exporting data."),
                                            new ESDRecordPurchaser[] { },
                                            null);
            return document;
        }


        /// <summary>
        /// Reads supplier accounts from the web service page by page, using the
        /// exportsupplieraccount mapping. A record is kept only when its key ID is non-blank, and
        /// optional fields are filled only when they appear in the mapping's export field map.
        /// Records reach the document only if every page request succeeds.
        /// </summary>
        public override ESDocumentSupplierAccount getSupplierAccounts()
        {
            // Starting state: unknown-error status, working message, empty records and null
            // configs. Every failure path below changes only the status and message, so an error
            // result still carries this empty array and null configs.
            ESDocumentSupplierAccount document = new ESDocumentSupplierAccount(
                                                    WebResultConstants.RESULT_ERROR_UNKNOWN,
                                                    setDataExportMessage(
                                                        CONNECTOR_INTERNAL_NAME,
                                                        CONNECTOR_EXTERNAL_NAME,
                                                        "Supplier Accounts",
                                                        WebResultConstants.DATA_EXPORT_MSG_WORKING,
                                                        ""),
                                                    new ESDRecordSupplierAccount[] { },
                                                    null);


            // Stays null when the mapping list has no exportsupplieraccount entry, which leads to
            // the configuration error branch.
            AdaptorDataMapping adaptorDataMapping = null;

            List<ESDRecordSupplierAccount> dataRecords = new List<ESDRecordSupplierAccount>();

            Dictionary<string, string> configs = new Dictionary<string, string>();

            // Set to false by a failed page request, by an exception or by missing configuration.
            // The collected records, configs and success status are written to the document only
            // when it stays true.
            bool resultIsOkay = true;

            // Starts empty and is passed by ref to each page request. Any value a request writes
            // back is therefore carried into the next page's request within this call.
            string authorizationToken = "";

            ESDRecordSupplierAccount dataRecord = null;

            // The lookup key is lower case and must match the key under which the mapping was
            // stored.
            if (adaptorDataMappingList.ContainsKey("exportsupplieraccount"))
            {
                adaptorDataMapping = (AdaptorDataMapping)(adaptorDataMappingList["exportsupplieraccount"]);
            }

            // Both a mapping and a non-empty built query are required; otherwise the configuration
            // error branch runs and no request is made.
            if ((adaptorDataMapping != null) && (adaptorDataMapping.builtDataQuery.Length > 0))
            {
                try
                {
                    // Starts true so that at least one request is made. Each pass resets it and
                    // sets it again only when the page came back full.
                    bool moreResults = true;

                    // Page numbers are one-based. The URI uses the zero-based record offset
                    // derived from them.
                    int pageOffset = 1;

                    while (moreResults)
                    {
                        moreResults = false;

                        JToken jsonResults;

                        // Fills the mapping's URI template and appends the result to the base web
                        // service URI. {recordsPerPage} becomes API_RECORDS_PER_PAGE, and
                        // {pageOffset} becomes (pageOffset - 1) times that size. With a page size
                        // of 100, pages 1, 2 and 3 request offsets 0, 100 and 200.
                        string uri = getWebServiceURI() + (adaptorDataMapping.sourceURILocation.Replace("{recordsPerPage}", API_RECORDS_PER_PAGE.ToString()).Replace("{pageOffset}", ((pageOffset - 1) * API_RECORDS_PER_PAGE).ToString()));

                        setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", WebResultConstants.DATA_EXPORT_MSG_INFO, "API URI: " + uri);

                        // The AccountRightEnvironment adaptor property is passed through to the
                        // request. The parsed JSON body comes back in jsonResults and the outcome
                        // in result.
                        WebResultHTTPResponse result = getExportDataFromWebService(adaptorDataMapping, uri, "Supplier Accounts", properties.getAdaptorProperty("AccountRightEnvironment"), ref authorizationToken, out jsonResults);

                        // A page counts as usable only when the status is success and a JSON body
                        // was returned. Anything else is treated as a failure of the whole export.
                        if ((result.resultStatus == WebResultConstants.RESULT_SUCCESS) && jsonResults != null)
                        {
                            // The mapping's sourceTable is used as a JSON path that selects the
                            // individual account records in the response. A path that matches
                            // nothing yields zero records, which also ends the paging.
                            IEnumerable<JToken> jsonRecordSet = jsonResults.SelectTokens(adaptorDataMapping.sourceTable);

                            // Counts every record seen on this page, including ones skipped for a
                            // blank key. It is passed to each field lookup as the record's
                            // position, and it decides below whether another page is requested.
                            int recordNumberPerPage = 0;

                            foreach (JToken jsonRecord in jsonRecordSet)
                            {
                                // A fresh record is created for each JSON element, so values never
                                // carry over from the previous supplier account.
                                dataRecord = new ESDRecordSupplierAccount();

                                // The key is read before any other field because it decides
                                // whether the record is kept. getDataMappingSourceField turns the
                                // export field name into the mapped source field.
                                dataRecord.keySupplierAccountID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("keySupplierAccountID"), jsonRecord, recordNumberPerPage);


                                // Records whose key is null, empty or only whitespace are dropped
                                // without error and without reading their other fields. They still
                                // count toward the page size check.
                                if (!String.IsNullOrWhiteSpace(dataRecord.keySupplierAccountID))
                                {
                                    //set all the properties for the give record type


                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("keyPriceLevelID"))
                                    {
                                        // Each optional field is read only when the mapping's
                                        // export field map contains it, so unmapped fields keep
                                        // whatever value a new record starts with. The same field
                                        // map produces the dataFields column list at the end.
                                        dataRecord.keyPriceLevelID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("keyPriceLevelID"), jsonRecord, recordNumberPerPage);
                                    }


                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("contactName"))
                                    {
                                        dataRecord.contactName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("contactName"), jsonRecord, recordNumberPerPage);
                                    }


                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("orgName"))
                                    {
                                        dataRecord.orgName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("orgName"), jsonRecord, recordNumberPerPage);
                                    }


                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("email"))
                                    {
                                        dataRecord.email = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("email"), jsonRecord, recordNumberPerPage);
                                    }


                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("phone"))
                                    {
                                        dataRecord.phone = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("phone"), jsonRecord, recordNumberPerPage);
                                    }


                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("accountClass"))
                                    {
                                        dataRecord.accountClass = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("accountClass"), jsonRecord, recordNumberPerPage);
                                    }


                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("paymentTypes"))
                                    {
                                        dataRecord.paymentTypes = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("paymentTypes"), jsonRecord, recordNumberPerPage);
                                    }


                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("keyPurchaserID"))
                                    {
                                        dataRecord.keyPurchaserID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("keyPurchaserID"), jsonRecord, recordNumberPerPage);
                                    }


                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("shippingMethod"))
                                    {
                                        dataRecord.shippingMethod = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("shippingMethod"), jsonRecord, recordNumberPerPage);
                                    }


                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("isOnHold"))
                                    {
                                        // isOnHold is normalised to a flag: an exact Y stays Y,
                                        // and any other value becomes N, including an empty value,
                                        // a lower-case y or null.
                                        dataRecord.isOnHold = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("isOnHold"), jsonRecord, recordNumberPerPage);

                                        if (dataRecord.isOnHold == "Y")
                                        {
                                            dataRecord.isOnHold = "Y";
                                        }
                                        else
                                        {
                                            dataRecord.isOnHold = "N";
                                        }
                                    }


                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("supplierAccountCode"))
                                    {
                                        dataRecord.supplierAccountCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("supplierAccountCode"), jsonRecord, recordNumberPerPage);
                                    }


                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("territory"))
                                    {
                                        dataRecord.territory = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("territory"), jsonRecord, recordNumberPerPage);
                                    }


                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("authorityNumbers"))
                                    {
                                        // The three authority fields are each read as a single
                                        // value and wrapped in a one-element array. A supplier
                                        // exported here therefore carries at most one authority
                                        // number, label and type.
                                        dataRecord.authorityNumbers = new string[] { UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("authorityNumbers"), jsonRecord, recordNumberPerPage) };
                                    }


                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("authorityNumberLabels"))
                                    {
                                        dataRecord.authorityNumberLabels = new string[] { UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("authorityNumberLabels"), jsonRecord, recordNumberPerPage) };
                                    }


                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("authorityNumberTypes"))
                                    {
                                        // Authority number types are read with the integer parser,
                                        // unlike the string fields around them.
                                        dataRecord.authorityNumberTypes = new int[] { UtilsDataParserWebServiceJSON.getRecordFieldValueInt(adaptorDataMapping.getDataMappingSourceField("authorityNumberTypes"), jsonRecord, recordNumberPerPage) };
                                    }


                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("limit"))
                                    {
                                        // limit and balance are read with the decimal parser.
                                        dataRecord.limit = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("limit"), jsonRecord, recordNumberPerPage);
                                    }


                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("balance"))
                                    {
                                        dataRecord.balance = UtilsDataParserWebServiceJSON.getRecordFieldValueDecimal(adaptorDataMapping.getDataMappingSourceField("balance"), jsonRecord, recordNumberPerPage);
                                    }


                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("termsType"))
                                    {
                                        dataRecord.termsType = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("termsType"), jsonRecord, recordNumberPerPage);
                                    }


                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("termsValue1"))
                                    {
                                        dataRecord.termsValue1 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("termsValue1"), jsonRecord, recordNumberPerPage);
                                    }


                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("termsValue2"))
                                    {
                                        dataRecord.termsValue2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("termsValue2"), jsonRecord, recordNumberPerPage);
                                    }


                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("termsDescription"))
                                    {
                                        dataRecord.termsDescription = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("termsDescription"), jsonRecord, recordNumberPerPage);
                                    }


                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("isOutsideBalance"))
                                    {
                                        // Same flag rule as isOnHold: only an exact Y is kept, and
                                        // everything else becomes N.
                                        dataRecord.isOutsideBalance = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("isOutsideBalance"), jsonRecord, recordNumberPerPage);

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
                                        // isOutsideTerms follows the same Y or N rule.
                                        dataRecord.isOutsideTerms = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("isOutsideTerms"), jsonRecord, recordNumberPerPage);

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
                                        dataRecord.accountName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("accountName"), jsonRecord, recordNumberPerPage);
                                    }



                                    // When isOnHold was mapped, it is already Y or N and passes
                                    // through unchanged. When it was not mapped, whatever value
                                    // the new record started with is replaced by null unless it is
                                    // exactly Y or N.
                                    if ((dataRecord.isOnHold != "Y") && (dataRecord.isOnHold != "N"))
                                    {
                                        dataRecord.isOnHold = null;
                                    }


                                    // Only records with a non-blank key reach the list.
                                    dataRecords.Add(dataRecord);
                                }

                                // Incremented for every JSON record, kept or skipped. With a page
                                // size of 100, a page of 100 elements that includes some blank
                                // keys still counts as full.
                                recordNumberPerPage += 1;
                            }

                            // A full page is taken as a sign that more records may follow. With a
                            // page size of 100, a first page of 100 records triggers a second
                            // request, and a second page of 40 stops the paging. When the total is
                            // an exact multiple of the page size, one final request returns zero
                            // records and ends the loop.
                            if (recordNumberPerPage >= API_RECORDS_PER_PAGE)
                            {
                                moreResults = true;
                            }
                        }
                        else
                        {
                            // The failed response's status and message replace the document's.
                            // moreResults is still false, so the loop ends after this page, and
                            // records gathered from earlier pages are never attached.
                            document.resultStatus = result.resultStatus;
                            document.message = result.message;
                            resultIsOkay = false;
                        }


                        // Advances even after a failure, but the loop does not run again because
                        // moreResults was not set.
                        pageOffset += 1;
                    }

                    // The dataFields entry is built from the mapping's export field map only when
                    // every page succeeded.
                    if (resultIsOkay)
                    {
                        configs.Add("dataFields", generateColumnList(adaptorDataMapping.exportFieldMap));
                    }
                }
                catch (Exception e)
                {
                    // Any exception raised while building URIs, requesting pages or parsing fields
                    // ends the whole export with a data-source-processing error that carries the
                    // exception text. Records already collected are discarded.
                    document.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", WebResultConstants.DATA_EXPORT_MSG_ERROR, e.Message);
                    document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    resultIsOkay = false;
                }
            }
            else
            {
                // Reached when the mapping is absent or its built query is empty; no request is
                // made.
                document.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", WebResultConstants.DATA_EXPORT_MSG_MISSING_CONFIG, "");
                document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                resultIsOkay = false;
            }


            // Success is recorded only here. Records, configs, status and message are set
            // together, so a failed export never carries a partial record list.
            if (resultIsOkay)
            {
                // An export with zero kept records still succeeds here, returning an empty array
                // along with the column list.
                document.dataRecords = dataRecords.ToArray();
                document.configs = configs;

                document.resultStatus = WebResultConstants.RESULT_SUCCESS;
                document.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", WebResultConstants.DATA_EXPORT_MSG_SUCCESS, "");
            }

            return document;
        }

        /// <summary>
        /// Reads supplier account addresses with the exportsupplieraccountaddress mapping. It uses
        /// the same paging, failure handling and final success step as the supplier account export
        /// above. It differs in the record type, in the field list, and in requiring two non-blank
        /// keys for each address.
        /// </summary>
        public override ESDocumentSupplierAccountAddress getSupplierAccountAddresses()
        {
            // Error results keep this empty address array and null configs.
            ESDocumentSupplierAccountAddress document = new ESDocumentSupplierAccountAddress(
                                                            WebResultConstants.RESULT_ERROR_UNKNOWN,
                                                            setDataExportMessage(
                                                                CONNECTOR_INTERNAL_NAME,
                                                                CONNECTOR_EXTERNAL_NAME,
                                                                "Supplier Account Addresses",
                                                                WebResultConstants.DATA_EXPORT_MSG_WORKING,
                                                                ""),
                                                            new ESDRecordSupplierAccountAddress[] { },
                                                            null);


            AdaptorDataMapping adaptorDataMapping = null;

            List<ESDRecordSupplierAccountAddress> dataRecords = new List<ESDRecordSupplierAccountAddress>();

            Dictionary<string, string> configs = new Dictionary<string, string>();

            bool resultIsOkay = true;

            // Local to this call, so a token obtained here is not shared with the supplier account
            // export.
            string authorizationToken = "";

            ESDRecordSupplierAccountAddress dataRecord = null;

            // The address export has its own mapping entry, separate from the account mapping,
            // with its own URI template, record path and field map.
            if (adaptorDataMappingList.ContainsKey("exportsupplieraccountaddress"))
            {
                adaptorDataMapping = (AdaptorDataMapping)(adaptorDataMappingList["exportsupplieraccountaddress"]);
            }

            if ((adaptorDataMapping != null) && (adaptorDataMapping.builtDataQuery.Length > 0))
            {
                try
                {
                    bool moreResults = true;

                    int pageOffset = 1;

                    while (moreResults)
                    {
                        moreResults = false;

                        JToken jsonResults;

                        // Same offset arithmetic as the account export: page n requests offset (n
                        // - 1) times API_RECORDS_PER_PAGE.
                        string uri = getWebServiceURI() + (adaptorDataMapping.sourceURILocation.Replace("{recordsPerPage}", API_RECORDS_PER_PAGE.ToString()).Replace("{pageOffset}", ((pageOffset - 1) * API_RECORDS_PER_PAGE).ToString()));

                        setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", WebResultConstants.DATA_EXPORT_MSG_INFO, "API URI: " + uri);

                        WebResultHTTPResponse result = getExportDataFromWebService(adaptorDataMapping, uri, "Supplier Account Addresses", properties.getAdaptorProperty("AccountRightEnvironment"), ref authorizationToken, out jsonResults);

                        if ((result.resultStatus == WebResultConstants.RESULT_SUCCESS) && jsonResults != null)
                        {
                            // The mapping's sourceTable path selects each address element in the
                            // response.
                            IEnumerable<JToken> jsonRecordSet = jsonResults.SelectTokens(adaptorDataMapping.sourceTable);

                            int recordNumberPerPage = 0;

                            foreach (JToken jsonRecord in jsonRecordSet)
                            {
                                dataRecord = new ESDRecordSupplierAccountAddress();

                                // Both the account key and the address key are read before any
                                // other field, because the record is kept only if both are
                                // present.
                                dataRecord.keySupplierAccountID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("keySupplierAccountID"), jsonRecord, recordNumberPerPage);
                                dataRecord.keyAddressID = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("keyAddressID"), jsonRecord, recordNumberPerPage);


                                // An address is kept only when both keys are non-blank. If either
                                // is missing, the record is skipped but still counts toward the
                                // page size.
                                if (!String.IsNullOrWhiteSpace(dataRecord.keySupplierAccountID) && !String.IsNullOrWhiteSpace(dataRecord.keyAddressID))
                                {
                                    //set all the properties for the give record type


                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("description"))
                                    {
                                        // Optional address fields are filled only when they are
                                        // present in the export field map; unmapped fields keep
                                        // their initial values.
                                        dataRecord.description = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("description"), jsonRecord, recordNumberPerPage);
                                    }


                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("contact"))
                                    {
                                        dataRecord.contact = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("contact"), jsonRecord, recordNumberPerPage);
                                    }


                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("orgName"))
                                    {
                                        dataRecord.orgName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("orgName"), jsonRecord, recordNumberPerPage);
                                    }


                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("contact"))
                                    {
                                        dataRecord.contact = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("contact"), jsonRecord, recordNumberPerPage);
                                    }


                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("orgName"))
                                    {
                                        dataRecord.orgName = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("orgName"), jsonRecord, recordNumberPerPage);
                                    }


                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("phone"))
                                    {
                                        dataRecord.phone = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("phone"), jsonRecord, recordNumberPerPage);
                                    }


                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("fax"))
                                    {
                                        dataRecord.fax = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("fax"), jsonRecord, recordNumberPerPage);
                                    }


                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("address1"))
                                    {
                                        dataRecord.address1 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("address1"), jsonRecord, recordNumberPerPage);
                                    }


                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("address2"))
                                    {
                                        dataRecord.address2 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("address2"), jsonRecord, recordNumberPerPage);
                                    }


                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("address3"))
                                    {
                                        dataRecord.address3 = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("address3"), jsonRecord, recordNumberPerPage);
                                    }


                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("region"))
                                    {
                                        dataRecord.region = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("region"), jsonRecord, recordNumberPerPage);
                                    }


                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("country"))
                                    {
                                        dataRecord.country = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("country"), jsonRecord, recordNumberPerPage);
                                    }


                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("postcode"))
                                    {
                                        dataRecord.postcode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("postcode"), jsonRecord, recordNumberPerPage);
                                    }


                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("freightCode"))
                                    {
                                        dataRecord.freightCode = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("freightCode"), jsonRecord, recordNumberPerPage);
                                    }


                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("isDelivery"))
                                    {
                                        // isDelivery becomes Y only for an exact Y, and N for
                                        // anything else, including an empty source value.
                                        dataRecord.isDelivery = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("isDelivery"), jsonRecord, recordNumberPerPage);

                                        if (dataRecord.isDelivery == "Y")
                                        {
                                            dataRecord.isDelivery = "Y";
                                        }
                                        else
                                        {
                                            dataRecord.isDelivery = "N";
                                        }
                                    }


                                    if (adaptorDataMapping.exportFieldMap.ContainsKey("isPrimary"))
                                    {
                                        // isPrimary follows the same rule. Unlike the account
                                        // export, no later step resets unmapped flags to null.
                                        dataRecord.isPrimary = UtilsDataParserWebServiceJSON.getRecordFieldValueString(adaptorDataMapping.getDataMappingSourceField("isPrimary"), jsonRecord, recordNumberPerPage);

                                        if (dataRecord.isPrimary == "Y")
                                        {
                                            dataRecord.isPrimary = "Y";
                                        }
                                        else
                                        {
                                            dataRecord.isPrimary = "N";
                                        }
                                    }


                                    // Kept addresses are appended in the order the JSON path
                                    // returned them, page after page.
                                    dataRecords.Add(dataRecord);
                                }

                                recordNumberPerPage += 1;
                            }

                            // Same page-size test as the account export, with skipped addresses
                            // counted too.
                            if (recordNumberPerPage >= API_RECORDS_PER_PAGE)
                            {
                                moreResults = true;
                            }
                        }
                        else
                        {
                            // A failed page ends the loop and leaves the document with the
                            // response's status and message and no records.
                            document.resultStatus = result.resultStatus;
                            document.message = result.message;
                            resultIsOkay = false;
                        }


                        pageOffset += 1;
                    }


                    if (resultIsOkay)
                    {
                        // The column list comes from the address mapping's export field map.
                        configs.Add("dataFields", generateColumnList(adaptorDataMapping.exportFieldMap));
                    }
                }
                catch (Exception e)
                {
                    // Exceptions become a data-source-processing error carrying the exception
                    // text.
                    document.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", WebResultConstants.DATA_EXPORT_MSG_ERROR, e.Message);
                    document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    resultIsOkay = false;
                }
            }
            else
            {
                // A missing mapping or an empty built query gives the incorrect-configuration
                // status.
                document.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", WebResultConstants.DATA_EXPORT_MSG_MISSING_CONFIG, "");
                document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                resultIsOkay = false;
            }


            // Records and configs are attached only after all pages succeed.
            if (resultIsOkay)
            {
                document.dataRecords = dataRecords.ToArray();
                document.configs = configs;

                document.resultStatus = WebResultConstants.RESULT_SUCCESS;
                document.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", WebResultConstants.DATA_EXPORT_MSG_SUCCESS, "");
            }

            return document;
        }
    }
}
