/*
 * Answers customer account enquiry, account enquiry line report, item relation and item group
 * requests. Each method picks a configured data mapping by a fixed key and hands it to the handler
 * for that mapping's data source type: CSV, HTTP ESD, SQL Server, ODBC, JSON web service or
 * SQLite. Every method starts from an error document and replaces it with whatever the handler
 * returns. A hasDataSources flag records whether any branch ran; if none did, the document gets
 * the incorrect-configuration status. Each session from createDataSourceSession is paired with
 * destroyDataSourceSession, and a failed create returns the starting document at once.
 */
using System;
using System.Collections.Generic;
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using Newtonsoft.Json.Linq;

namespace AdaptorGeneric1
{
    public partial class AdaptorGeneric1 : ConnectorLibrary.Adaptor
    {
        /// <summary>
        /// Fetches one customer account record of the given type together with its lines. The
        /// record type picks two mapping keys, a header mapping and a line mapping, and either may
        /// be absent. Only the header mapping decides the data source; the line mapping, possibly
        /// null, is passed to the file, database and JSON web service handlers. For example,
        /// RECORD_TYPE_INVOICE with a CSV-backed customeraccountrecordinvoice mapping ends in
        /// AdaptorDataSourceTypeCSV.getCustomerAccountEnquiryRecord with
        /// customeraccountrecordinvoiceline as the line mapping.
        /// </summary>
        public override ESDocumentCustomerAccountEnquiry getCustomerAccountRecord(string keyCustomerAccountID, string recordType, string keyRecordID)
        {
            // The default result is RESULT_ERROR_UNKNOWN with export message code 5. The caller
            // gets it unchanged if the JSON web service session cannot be created, and it is
            // handed to the HTTP ESD wrapper's constructor.
            ESDocumentCustomerAccountEnquiry customerAccountRecords = new ESDocumentCustomerAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 5,
                ""));
            // Set to true by each switch branch that runs. It stays false when the record type is
            // unrecognised, its mapping is missing or has no data source, or the data source type
            // matches no case.
            Boolean hasDataSources = false;

            AdaptorDataMapping adaptorDataMapping = null;
            // Line mapping for handlers that also return record lines; it stays null when the
            // matching line key is not configured.
            AdaptorDataMapping adaptorDataMappingRecordLine = null;

            string dataSourceSessionID = "";
            // Record types are compared by string value against the document's constants. A type
            // outside these six, including RECORD_TYPE_TRANSACTION, which only the list method
            // below accepts, leaves both mappings null.
            if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE)
            {
                // ContainsKey is checked before each lookup, so a missing key leaves the variable
                // null instead of reaching the indexer.
                if (adaptorDataMappingList.ContainsKey("customeraccountrecordinvoice"))
                {
                    adaptorDataMapping = adaptorDataMappingList["customeraccountrecordinvoice"];
                }
                if (adaptorDataMappingList.ContainsKey("customeraccountrecordinvoiceline"))
                {
                    adaptorDataMappingRecordLine = adaptorDataMappingList["customeraccountrecordinvoiceline"];
                }
            }
            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_ORDER_SALE)
            {
                if (adaptorDataMappingList.ContainsKey("customeraccountrecordordersale"))
                {
                    adaptorDataMapping = adaptorDataMappingList["customeraccountrecordordersale"];
                }
                if (adaptorDataMappingList.ContainsKey("customeraccountrecordordersaleline"))
                {
                    adaptorDataMappingRecordLine = adaptorDataMappingList["customeraccountrecordordersaleline"];
                }
            }
            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER)
            {
                if (adaptorDataMappingList.ContainsKey("customeraccountrecordorderback"))
                {
                    adaptorDataMapping = adaptorDataMappingList["customeraccountrecordorderback"];
                }
                if (adaptorDataMappingList.ContainsKey("customeraccountrecordorderbackline"))
                {
                    adaptorDataMappingRecordLine = adaptorDataMappingList["customeraccountrecordorderbackline"];
                }
            }
            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT)
            {
                if (adaptorDataMappingList.ContainsKey("customeraccountrecordcredit"))
                {
                    adaptorDataMapping = adaptorDataMappingList["customeraccountrecordcredit"];
                }
                if (adaptorDataMappingList.ContainsKey("customeraccountrecordcreditline"))
                {
                    adaptorDataMappingRecordLine = adaptorDataMappingList["customeraccountrecordcreditline"];
                }
            }
            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT)
            {
                if (adaptorDataMappingList.ContainsKey("customeraccountrecordpayment"))
                {
                    adaptorDataMapping = adaptorDataMappingList["customeraccountrecordpayment"];
                }
                if (adaptorDataMappingList.ContainsKey("customeraccountrecordpaymentline"))
                {
                    adaptorDataMappingRecordLine = adaptorDataMappingList["customeraccountrecordpaymentline"];
                }
            }
            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_QUOTE)
            {
                // Quote mappings use keys with an export prefix, unlike the other record types in
                // this method.
                if (adaptorDataMappingList.ContainsKey("exportcustomeraccountrecordquote"))
                {
                    adaptorDataMapping = adaptorDataMappingList["exportcustomeraccountrecordquote"];
                }
                if (adaptorDataMappingList.ContainsKey("exportcustomeraccountrecordquoteline"))
                {
                    adaptorDataMappingRecordLine = adaptorDataMappingList["exportcustomeraccountrecordquoteline"];
                }
            }

            // A mapping without a data source is treated like a missing mapping and ends in the
            // incorrect-configuration status below.
            if (adaptorDataMapping != null && adaptorDataMapping.adaptorDataSource != null)
            {
                // The switch has no default case, so a dataSourceTypeID not listed here also
                // leaves hasDataSources false.
                switch (adaptorDataMapping.adaptorDataSource.dataSourceTypeID)
                {
                    case (int)AdaptorDataSource.DataSourceTypes.CSV:
                        hasDataSources = true;
                        // The handler receives the adaptor itself, both mappings and the three
                        // request keys. The document it returns replaces the default one entirely,
                        // status and message included.
                        customerAccountRecords = AdaptorDataSourceTypeCSV.getCustomerAccountEnquiryRecord(this, adaptorDataMapping,
                            adaptorDataMappingRecordLine, keyCustomerAccountID, recordType, keyRecordID);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                        hasDataSources = true;
                        // Parameters for the remote ESD endpoint. No session is opened on this
                        // path, so dataSourceSessionID goes out with the value it was initialised
                        // with. The line mapping is not sent.
                        JObject jDataSourceParameters = new JObject();
                        jDataSourceParameters.Add("keyCustomerAccountID", keyCustomerAccountID);
                        jDataSourceParameters.Add("recordType", recordType);
                        jDataSourceParameters.Add("keyRecordID", keyRecordID);
                        jDataSourceParameters.Add("dataSourceSessionID", dataSourceSessionID);
                        
                        string apiResponseMessage = "";
                        // Overwritten through the out parameter of requestESDocumentOverHTTP; only
                        // a returned value of 1 leads to the success log below.
                        int dataSourceProcessingStatus = 3;

                        // The wrapper receives the current error document in its constructor, and
                        // the request's return value then replaces customerAccountRecords.
                        AdaptorDataSourceTypeESDocument<ESDocumentCustomerAccountEnquiry> adaptorESDocument = new AdaptorDataSourceTypeESDocument<ESDocumentCustomerAccountEnquiry>(customerAccountRecords);
                        customerAccountRecords = adaptorESDocument.requestESDocumentOverHTTP(this, adaptorDataMapping,
                                                                                     "Customer Account Enquiry",
                                                                                     jDataSourceParameters, out apiResponseMessage,
                                                                                     out dataSourceProcessingStatus);

                        // In this branch the returned document's message is always replaced by the
                        // API response message, and its version is fixed at 1.5, whatever the
                        // endpoint put there.
                        customerAccountRecords.message = apiResponseMessage;
                        customerAccountRecords.version = 1.5m;

                        // Success is logged at DEBUG level with the count taken from
                        // totalDataRecords; no other status is logged here.
                        if (dataSourceProcessingStatus == 1)
                            adaptorESDocument.logConnectorMessage("Customer Account Enquiry", AdaptorDataSourceTypeESDocument<ESDocumentCustomerAccountEnquiry>.MESSAGE_TYPE_REQUEST_SUCCESS, "",
                                                         dataSourceProcessingStatus, customerAccountRecords.totalDataRecords,
                                                         MessageLogEvent.DEBUG);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
                        hasDataSources = true;
                        // Same call shape as the CSV branch; only the handler class differs, and
                        // the same holds for the ODBC and SQLite branches.
                        customerAccountRecords = AdaptorDataSourceTypeMSSQLServer.getCustomerAccountEnquiryRecord(this, adaptorDataMapping,
                            adaptorDataMappingRecordLine, keyCustomerAccountID, recordType, keyRecordID);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                        hasDataSources = true;
                        customerAccountRecords = AdaptorDataSourceTypeODBC.getCustomerAccountEnquiryRecord(this, adaptorDataMapping,
                            adaptorDataMappingRecordLine, keyCustomerAccountID, recordType, keyRecordID);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
                        hasDataSources = true;
                        // The JSON web service handler needs a session. If one cannot be created,
                        // the method returns the starting error document straight away, skipping
                        // the incorrect-configuration check below, so the caller sees message code
                        // 5 rather than 6.
                        if (createDataSourceSession(out dataSourceSessionID).resultStatus != WebResultConstants.RESULT_SUCCESS)
                            return customerAccountRecords;
                        customerAccountRecords = AdaptorDataSourceTypeWSJSONDataExporter.getCustomerAccountEnquiryRecord(this, adaptorDataMapping,
                            adaptorDataMappingRecordLine, keyCustomerAccountID, recordType, keyRecordID, dataSourceSessionID);
                        // The session is closed only after the handler returns, since the handler
                        // is given its ID.
                        destroyDataSourceSession(dataSourceSessionID);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                        hasDataSources = true;
                        customerAccountRecords = AdaptorDataSourceTypeSQLiteDB.getCustomerAccountEnquiryRecord(this, adaptorDataMapping,
                            adaptorDataMappingRecordLine, keyCustomerAccountID, recordType, keyRecordID);
                        break;
                }

            }
            // Reached with hasDataSources false only when no branch ran. Message code 6 and
            // RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION then replace the defaults; a document
            // produced by a handler is returned as it came back.
            if (!hasDataSources)
            {
                customerAccountRecords.message =
                    setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 6, "");
                customerAccountRecords.resultStatus =
                    WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            return customerAccountRecords;

        }

        /// <summary>
        /// Fetches a page of customer account records of one type, filtered by date range,
        /// outstanding flag, search string, record IDs and search type. Unlike
        /// getCustomerAccountRecord, it uses only the header mapping and also accepts
        /// RECORD_TYPE_TRANSACTION. This method applies none of the filters or paging itself; every
        /// argument is passed unchanged to the chosen handler or remote endpoint.
        /// </summary>
        public override ESDocumentCustomerAccountEnquiry getCustomerAccountRecords(string keyCustomerAccountID, string recordType, long beginDate, long endDate, int pageNumber, int numberOfRecords, string outstandingRecords, string searchString, string keyRecordIDs, string searchType)
        {
            ESDocumentCustomerAccountEnquiry customerAccountRecords = new ESDocumentCustomerAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 5,
                ""));
            // Same rule as in getCustomerAccountRecord: false unless a switch branch runs.
            Boolean hasDataSources = false;

            AdaptorDataMapping adaptorDataMapping = null;
            
            string dataSourceSessionID = "";
            // Maps each of seven record types to one mapping key. An unknown type or a missing key
            // leaves the mapping null, which leads to the configuration error below.
            if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE)
            {
                if (adaptorDataMappingList.ContainsKey("customeraccountrecordinvoice"))
                {
                    adaptorDataMapping = adaptorDataMappingList["customeraccountrecordinvoice"];
                }
            }
            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_ORDER_SALE)
            {
                if (adaptorDataMappingList.ContainsKey("customeraccountrecordordersale"))
                {
                    adaptorDataMapping = adaptorDataMappingList["customeraccountrecordordersale"];
                }
            }
            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER)
            {
                if (adaptorDataMappingList.ContainsKey("customeraccountrecordorderback"))
                {
                    adaptorDataMapping = adaptorDataMappingList["customeraccountrecordorderback"];
                }
            }
            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT)
            {
                if (adaptorDataMappingList.ContainsKey("customeraccountrecordcredit"))
                {
                    adaptorDataMapping = adaptorDataMappingList["customeraccountrecordcredit"];
                }
            }
            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT)
            {
                if (adaptorDataMappingList.ContainsKey("customeraccountrecordpayment"))
                {
                    adaptorDataMapping = adaptorDataMappingList["customeraccountrecordpayment"];
                }
            }
            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_TRANSACTION)
            {
                if (adaptorDataMappingList.ContainsKey("customeraccountrecordtransaction"))
                {
                    adaptorDataMapping = adaptorDataMappingList["customeraccountrecordtransaction"];
                }
            }
            else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_QUOTE)
            {
                if (adaptorDataMappingList.ContainsKey("exportcustomeraccountrecordquote"))
                {
                    adaptorDataMapping = adaptorDataMappingList["exportcustomeraccountrecordquote"];
                }
            }

            if (adaptorDataMapping != null && adaptorDataMapping.adaptorDataSource != null)
            {
                switch (adaptorDataMapping.adaptorDataSource.dataSourceTypeID)
                {
                    case (int)AdaptorDataSource.DataSourceTypes.CSV:
                        hasDataSources = true;
                        // Forwards all ten request arguments in the same order as this method's
                        // own signature.
                        customerAccountRecords = AdaptorDataSourceTypeCSV.getCustomerAccountEnquiryRecords(this, adaptorDataMapping, keyCustomerAccountID, recordType, beginDate, endDate, pageNumber, numberOfRecords, outstandingRecords, searchString, keyRecordIDs, searchType);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                        hasDataSources = true;
                        // Each argument is sent under its own name, with beginDate and endDate as
                        // the long values given. Two more entries follow: dataSourceSessionID,
                        // which no code on this path sets, and lastKeyRecordID, sent as an empty
                        // string.
                        JObject jDataSourceParameters = new JObject();
                        jDataSourceParameters.Add("keyCustomerAccountID", keyCustomerAccountID);
                        jDataSourceParameters.Add("recordType", recordType);
                        jDataSourceParameters.Add("beginDate", beginDate);
                        jDataSourceParameters.Add("endDate", endDate);
                        jDataSourceParameters.Add("pageNumber", pageNumber);
                        jDataSourceParameters.Add("numberOfRecords", numberOfRecords);
                        jDataSourceParameters.Add("outstandingRecords", outstandingRecords);
                        jDataSourceParameters.Add("searchString", searchString);
                        jDataSourceParameters.Add("keyRecordIDs", keyRecordIDs);
                        jDataSourceParameters.Add("searchType", searchType);
                        jDataSourceParameters.Add("dataSourceSessionID", dataSourceSessionID);
                        jDataSourceParameters.Add("lastKeyRecordID", "");

                        string apiResponseMessage = "";
                        int dataSourceProcessingStatus = 3;

                        AdaptorDataSourceTypeESDocument<ESDocumentCustomerAccountEnquiry> adaptorESDocument = new AdaptorDataSourceTypeESDocument<ESDocumentCustomerAccountEnquiry>(customerAccountRecords);
                        customerAccountRecords = adaptorESDocument.requestESDocumentOverHTTP(this, adaptorDataMapping,
                                                                                     "Customer Account Enquiry",
                                                                                     jDataSourceParameters, out apiResponseMessage,
                                                                                     out dataSourceProcessingStatus);

                        // As in the single-record method, message and version are overwritten
                        // after the request, whatever status it returned.
                        customerAccountRecords.message = apiResponseMessage;
                        customerAccountRecords.version = 1.5m;

                        if (dataSourceProcessingStatus == 1)
                            adaptorESDocument.logConnectorMessage("Customer Account Enquiry", AdaptorDataSourceTypeESDocument<ESDocumentCustomerAccountEnquiry>.MESSAGE_TYPE_REQUEST_SUCCESS, "",
                                                         dataSourceProcessingStatus, customerAccountRecords.totalDataRecords,
                                                         MessageLogEvent.DEBUG);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
                        hasDataSources = true;
                        customerAccountRecords = AdaptorDataSourceTypeMSSQLServer.getCustomerAccountEnquiryRecords(this, adaptorDataMapping, keyCustomerAccountID, recordType, beginDate, endDate, pageNumber, numberOfRecords, outstandingRecords, searchString, keyRecordIDs, searchType);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                        hasDataSources = true;
                        customerAccountRecords = AdaptorDataSourceTypeODBC.getCustomerAccountEnquiryRecords(this, adaptorDataMapping, keyCustomerAccountID, recordType, beginDate, endDate, pageNumber, numberOfRecords, outstandingRecords, searchString, keyRecordIDs, searchType);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
                        hasDataSources = true;
                        // A failed session create returns the starting error document at once. On
                        // success, the session is destroyed right after the handler returns.
                        if (createDataSourceSession(out dataSourceSessionID).resultStatus != WebResultConstants.RESULT_SUCCESS)
                            return customerAccountRecords;
                        customerAccountRecords = AdaptorDataSourceTypeWSJSONDataExporter.getCustomerAccountEnquiryRecords(this, adaptorDataMapping, keyCustomerAccountID, recordType, beginDate, endDate, pageNumber, numberOfRecords, outstandingRecords, searchString, keyRecordIDs, searchType, dataSourceSessionID);
                        destroyDataSourceSession(dataSourceSessionID);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                        hasDataSources = true;
                        customerAccountRecords = AdaptorDataSourceTypeSQLiteDB.getCustomerAccountEnquiryRecords(this, adaptorDataMapping, keyCustomerAccountID, recordType, beginDate, endDate, pageNumber, numberOfRecords, outstandingRecords, searchString, keyRecordIDs, searchType);
                        break;
                }

            }
            // Applies only when no branch ran; handler results keep their own status and message.
            if (!hasDataSources)
            {
                customerAccountRecords.message =
                    setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 6, "");
                customerAccountRecords.resultStatus =
                    WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            return customerAccountRecords;

        }

        /// <summary>
        /// Fetches a page of a customer account line report. Only RECORD_TYPE_INVOICE has a mapping
        /// key here, exportcustomeraccountreportinvoiceline. The request's reportID must match the
        /// mapping's reportID source field, ignoring case, or an empty successful document comes
        /// back. For example, a source field of "Sales" accepts "sales" or "SALES" but rejects
        /// "sales2".
        /// </summary>
        public override ESDocumentCustomerAccountEnquiryLine getCustomerAccountEnquiryLineReport(string keyCustomerAccountID, string recordType, string reportID, string orderByField, string orderByDirection, int pageNumber, int numberOfRecords)
        {
            // Starts as RESULT_ERROR_UNKNOWN with code 5; this is what the early return after a
            // failed session create hands back.
            ESDocumentCustomerAccountEnquiryLine outputDocument = new ESDocumentCustomerAccountEnquiryLine(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry Line Report", 5,
                ""));
            Boolean hasDataSources = false;

            AdaptorDataMapping adaptorDataMapping = null;
            // Lower-cased reportID source field from the mapping; it keeps its initial value when
            // the mapping defines no reportID field.
            string report_ID = "";
            string dataSourceSessionID = "";
            // Unlike the two enquiry methods, a session is opened before anything else, so a
            // failed create returns the default document even for sources that never use it. Every
            // later path reaches the destroy call after the switch, except the early return in the
            // JSON web service branch.
            if (createDataSourceSession(out dataSourceSessionID).resultStatus != WebResultConstants.RESULT_SUCCESS)
                return outputDocument;

            if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE)
            {
                if (adaptorDataMappingList.ContainsKey("exportcustomeraccountreportinvoiceline"))
                {
                    adaptorDataMapping = adaptorDataMappingList["exportcustomeraccountreportinvoiceline"];
                    // The invoice line array is set to empty as soon as the mapping is found, so a
                    // report ID mismatch returns an empty array rather than null.
                    outputDocument.invoiceLineRecords = new ESDRecordCustomerAccountEnquiryInvoiceLine[0];
                }
            }

            // For any record type other than invoice, or when the invoice mapping is missing, this
            // block is skipped. The session is still destroyed and the configuration error is set.
            if (adaptorDataMapping != null && adaptorDataMapping.adaptorDataSource != null)
            {
                // allFieldsMap is checked first, so getMappingAllSourceField is only called for a
                // mapping that defines reportID.
                if (adaptorDataMapping.allFieldsMap.ContainsKey("reportID"))
                {
                    report_ID = adaptorDataMapping.getMappingAllSourceField("reportID").ToLower();
                }
                // Both sides are lower-cased, so the match ignores case.
                if (report_ID == reportID.ToLower())
                {
                    switch (adaptorDataMapping.adaptorDataSource.dataSourceTypeID)
                    {
                        case (int)AdaptorDataSource.DataSourceTypes.CSV:
                            hasDataSources = true;
                            outputDocument = AdaptorDataSourceTypeCSV.getCustomerAccountEnquiryLineReport(this, adaptorDataMapping, keyCustomerAccountID, recordType, reportID, orderByField, pageNumber, numberOfRecords);
                            break;
                        case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                            hasDataSources = true;
                            // Unlike the enquiry methods, the session ID sent here is the one
                            // opened at the start of this method.
                            JObject jDataSourceParameters = new JObject();
                            jDataSourceParameters.Add("keyCustomerAccountID", keyCustomerAccountID);
                            jDataSourceParameters.Add("recordType", recordType);
                            jDataSourceParameters.Add("reportID", reportID);
                            jDataSourceParameters.Add("orderByField", orderByField);
                            jDataSourceParameters.Add("orderByDirection", orderByDirection);
                            jDataSourceParameters.Add("pageNumber", pageNumber);
                            jDataSourceParameters.Add("numberOfRecords", numberOfRecords);
                            jDataSourceParameters.Add("dataSourceSessionID", dataSourceSessionID);
                            jDataSourceParameters.Add("lastKeyRecordID", "");

                            string apiResponseMessage = "";
                            int dataSourceProcessingStatus = 3;

                            // Typed for the line document, so the request returns an
                            // ESDocumentCustomerAccountEnquiryLine, and the wrapper starts from
                            // the document that already holds the empty invoice line array.
                            AdaptorDataSourceTypeESDocument<ESDocumentCustomerAccountEnquiryLine> adaptorESDocument = new AdaptorDataSourceTypeESDocument<ESDocumentCustomerAccountEnquiryLine>(outputDocument);
                            outputDocument = adaptorESDocument.requestESDocumentOverHTTP(this, adaptorDataMapping,
                                                                                         "Customer Account Enquiry Line Report",
                                                                                         jDataSourceParameters, out apiResponseMessage,
                                                                                         out dataSourceProcessingStatus);

                            outputDocument.message = apiResponseMessage;
                            outputDocument.version = 1.5m;

                            if (dataSourceProcessingStatus == 1)
                                adaptorESDocument.logConnectorMessage("Customer Account Enquiry Line Report", AdaptorDataSourceTypeESDocument<ESDocumentCustomerAccountEnquiryLine>.MESSAGE_TYPE_REQUEST_SUCCESS, "",
                                                             dataSourceProcessingStatus, outputDocument.totalDataRecords,
                                                             MessageLogEvent.DEBUG);
                            break;
                        case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
                            hasDataSources = true;
                            outputDocument = AdaptorDataSourceTypeMSSQLServer.getCustomerAccountEnquiryLineReport(this, adaptorDataMapping, keyCustomerAccountID, recordType, reportID, orderByField, orderByDirection, pageNumber, numberOfRecords);
                            break;
                        case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                            hasDataSources = true;
                            outputDocument = AdaptorDataSourceTypeODBC.getCustomerAccountEnquiryLineReport(this, adaptorDataMapping, keyCustomerAccountID, recordType, reportID, orderByField, orderByDirection, pageNumber, numberOfRecords);
                            break;
                        case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
                            hasDataSources = true;
                            // This source closes the session opened at the start of the method
                            // and opens its own.
                            destroyDataSourceSession(dataSourceSessionID);
                            // The new ID is stored back in dataSourceSessionID, so the destroy
                            // call after the switch closes this session rather than the first. If
                            // this create fails, the method returns the document as it stands.
                            if (createDataSourceSession(out dataSourceSessionID).resultStatus != WebResultConstants.RESULT_SUCCESS)
                                return outputDocument;
                            outputDocument = AdaptorDataSourceTypeWSJSONDataExporter.getCustomerAccountEnquiryLineReport(this, adaptorDataMapping, keyCustomerAccountID, recordType, reportID, orderByField, orderByDirection, pageNumber, numberOfRecords, dataSourceSessionID);
                            break;
                        case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                            hasDataSources = true;
                            outputDocument = AdaptorDataSourceTypeSQLiteDB.getCustomerAccountEnquiryLineReport(this, adaptorDataMapping, keyCustomerAccountID, recordType, reportID, orderByField, orderByDirection, pageNumber, numberOfRecords);
                            break;
                    }
                }
                else
                {
                    // A mismatched report ID is not treated as an error. The document returns with
                    // RESULT_SUCCESS, zero records, an empty configs dictionary and a message
                    // naming both IDs. hasDataSources is set so the configuration error below does
                    // not overwrite it.
                    outputDocument.message =
                        setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry Line Report", 1,
                            "Report ID does not match, Given Report ID: " + reportID.ToLower() + " Expected ID: " + report_ID);
                    outputDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                    outputDocument.totalDataRecords = 0;
                    outputDocument.configs = new Dictionary<string, string>();
                    hasDataSources = true;
                }

            }
            // Closes whichever session dataSourceSessionID holds at this point, including when no
            // mapping was found or the report ID did not match.
            destroyDataSourceSession(dataSourceSessionID);
            if (!hasDataSources)
            {
                outputDocument.message =
                    setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry Line Report", 6, "");
                outputDocument.resultStatus =
                    WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            return outputDocument;
        }

        /// <summary>
        /// Fetches all item relations through the exportitemrelation mapping. The starting document
        /// already holds an empty ESDRecordItemRelation array, so error paths return an empty array
        /// rather than null records. A session is opened only for the JSON web service source.
        /// </summary>
        public override ESDocumentItemRelation getItemRelations()
        {
            ESDocumentItemRelation outputDocument = new ESDocumentItemRelation(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Item Relations", 5, ""), new ESDRecordItemRelation[0]);
            Boolean hasDataSources = false;

            AdaptorDataMapping adaptorDataMapping = null;

            string dataSourceSessionID = "";

            if (adaptorDataMappingList.ContainsKey("exportitemrelation"))
            {
                adaptorDataMapping = adaptorDataMappingList["exportitemrelation"];
            }
            if (adaptorDataMapping != null && adaptorDataMapping.adaptorDataSource != null)
            {
                switch (adaptorDataMapping.adaptorDataSource.dataSourceTypeID)
                {
                   
                    case (int)AdaptorDataSource.DataSourceTypes.CSV:
                        hasDataSources = true;
                        outputDocument = AdaptorDataSourceTypeCSV.getItemRelations(this, adaptorDataMapping);
                        break;
                    // This overload of requestESDocumentOverHTTP takes no parameter object, since
                    // the request carries no arguments.
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                        hasDataSources = true;
                        string apiResponseMessage = "";
                        int dataSourceProcessingStatus = 3;

                        AdaptorDataSourceTypeESDocument<ESDocumentItemRelation> adaptorESDocument = new AdaptorDataSourceTypeESDocument<ESDocumentItemRelation>(outputDocument);
                        outputDocument = adaptorESDocument.requestESDocumentOverHTTP(this, adaptorDataMapping,
                                                                                     "Item Relations",
                                                                                     out apiResponseMessage,
                                                                                     out dataSourceProcessingStatus);

                        outputDocument.message = apiResponseMessage;
                        outputDocument.version = 1.5m;
                        // totalDataRecords is recomputed from the returned array and is 0 when
                        // that array is null. For example, 12 returned relations give 12, which is
                        // also the count the success log reports.
                        outputDocument.totalDataRecords = outputDocument.dataRecords != null ? outputDocument.dataRecords.Length : 0;

                        if (dataSourceProcessingStatus == 1)
                            adaptorESDocument.logConnectorMessage("Item Relations", AdaptorDataSourceTypeESDocument<ESDocumentItemRelation>.MESSAGE_TYPE_REQUEST_SUCCESS, "",
                                                         dataSourceProcessingStatus, outputDocument.totalDataRecords,
                                                         MessageLogEvent.DEBUG);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
                        hasDataSources = true;
                        outputDocument = AdaptorDataSourceTypeMSSQLServer.getItemRelations(this, adaptorDataMapping);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                        hasDataSources = true;
                        outputDocument = AdaptorDataSourceTypeODBC.getItemRelations(this, adaptorDataMapping);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
                        hasDataSources = true;
                        // A failed create returns the starting document, with its empty array and
                        // RESULT_ERROR_UNKNOWN, and skips the configuration check.
                        if (createDataSourceSession(out dataSourceSessionID).resultStatus != WebResultConstants.RESULT_SUCCESS)
                            return outputDocument;
                        outputDocument = AdaptorDataSourceTypeWSJSONDataExporter.getItemRelations(this, adaptorDataMapping, dataSourceSessionID);
                        destroyDataSourceSession(dataSourceSessionID);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                        hasDataSources = true;
                        outputDocument = AdaptorDataSourceTypeSQLiteDB.getItemRelations(this, adaptorDataMapping);
                        break;
                }

            }
            if (!hasDataSources)
            {
                outputDocument.message =
                    setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Item Relations", 6, "");
                outputDocument.resultStatus =
                    WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            return outputDocument;
        }

        /// <summary>
        /// Fetches all item groups through exportitemgroup, with the optional
        /// exportitemgroupproduct mapping alongside. The product mapping is passed, null when
        /// absent, to every handler except the HTTP ESD one, and the data source type is taken from
        /// the item group mapping alone.
        /// </summary>
        public override ESDocumentItemGroup getItemGroups()
        {
            ESDocumentItemGroup outputDocument = new ESDocumentItemGroup(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Item Groups", 5, ""), new ESDRecordItemGroup[0]);
            Boolean hasDataSources = false;

            AdaptorDataMapping adaptorDataMapping = null;
            AdaptorDataMapping adaptorDataMappingItemGrpProduct = null;

            string dataSourceSessionID = "";
            // A session is opened for every request, before the mappings are read, and closed
            // after the switch; only the JSON web service handler is given its ID. A failed create
            // returns the starting document with its empty group array and RESULT_ERROR_UNKNOWN.
            if (createDataSourceSession(out dataSourceSessionID).resultStatus != WebResultConstants.RESULT_SUCCESS)
                return outputDocument;


            if (adaptorDataMappingList.ContainsKey("exportitemgroup"))
            {
                adaptorDataMapping = adaptorDataMappingList["exportitemgroup"];
            }
            if (adaptorDataMappingList.ContainsKey("exportitemgroupproduct"))
            {
                adaptorDataMappingItemGrpProduct = adaptorDataMappingList["exportitemgroupproduct"];
            }
            // Without an item group mapping and data source, the product mapping is never used and
            // the configuration error follows.
            if (adaptorDataMapping != null && adaptorDataMapping.adaptorDataSource != null)
            {
                switch (adaptorDataMapping.adaptorDataSource.dataSourceTypeID)
                {

                    case (int)AdaptorDataSource.DataSourceTypes.CSV:
                        hasDataSources = true;
                        outputDocument = AdaptorDataSourceTypeCSV.getItemGroups(this, adaptorDataMapping, adaptorDataMappingItemGrpProduct);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                        hasDataSources = true;
                        string apiResponseMessage = "";
                        int dataSourceProcessingStatus = 3;

                        AdaptorDataSourceTypeESDocument<ESDocumentItemGroup> adaptorESDocument = new AdaptorDataSourceTypeESDocument<ESDocumentItemGroup>(outputDocument);
                        // The product mapping plays no part in this request; only the item group
                        // mapping's settings are used.
                        outputDocument = adaptorESDocument.requestESDocumentOverHTTP(this, adaptorDataMapping,
                                                                                     "Item Groups",
                                                                                     out apiResponseMessage,
                                                                                     out dataSourceProcessingStatus);

                        outputDocument.message = apiResponseMessage;
                        outputDocument.version = 1.5m;
                        // Same count rule as item relations: the length of the returned array, or
                        // 0 when it is null.
                        outputDocument.totalDataRecords = outputDocument.dataRecords != null ? outputDocument.dataRecords.Length : 0;

                        if (dataSourceProcessingStatus == 1)
                            adaptorESDocument.logConnectorMessage("Item Groups", AdaptorDataSourceTypeESDocument<ESDocumentItemGroup>.MESSAGE_TYPE_REQUEST_SUCCESS, "",
                                                         dataSourceProcessingStatus, outputDocument.totalDataRecords,
                                                         MessageLogEvent.DEBUG);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
                        hasDataSources = true;
                        outputDocument = AdaptorDataSourceTypeMSSQLServer.getItemGroups(this, adaptorDataMapping, adaptorDataMappingItemGrpProduct);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                        hasDataSources = true;
                        outputDocument = AdaptorDataSourceTypeODBC.getItemGroups(this, adaptorDataMapping, adaptorDataMappingItemGrpProduct);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
                        hasDataSources = true;
                        // Uses the session opened at the start of the method rather than opening
                        // its own.
                        outputDocument = AdaptorDataSourceTypeWSJSONDataExporter.getItemGroups(this, adaptorDataMapping, adaptorDataMappingItemGrpProduct, dataSourceSessionID);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                        hasDataSources = true;
                        outputDocument = AdaptorDataSourceTypeSQLiteDB.getItemGroups(this, adaptorDataMapping, adaptorDataMappingItemGrpProduct);
                        break;
                }

            }
            // Runs on every path after a successful session create, including when no mapping
            // matched.
            destroyDataSourceSession(dataSourceSessionID);
            if (!hasDataSources)
            {
                outputDocument.message =
                    setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Item Groups", 6, "");
                outputDocument.resultStatus =
                    WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            return outputDocument;
        }

     }
}
