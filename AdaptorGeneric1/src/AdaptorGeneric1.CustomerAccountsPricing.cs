using EcommerceStandardsDocuments;
using ConnectorLibrary;
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace AdaptorGeneric1
{
    public partial class AdaptorGeneric1 : Adaptor
    {
        /// <summary>
        /// Returns customer account addresses exported by the source configured under the
        /// "accountaddress" mapping key. The result is whatever document the chosen exporter
        /// returns, or the default built below when no case ran or the session could not be opened.
        /// </summary>
        public override ESDocumentCustomerAccountAddress getCustomerAccountAddresses()
        {
            // Starts as an error document with RESULT_ERROR_UNKNOWN, the export message for code
            // 5, zero records and a null final argument. Every early return and every unmatched
            // path therefore still hands back a non-null document with an empty record array.
            ESDocumentCustomerAccountAddress esDocumentCustomerAccountAddress = new ESDocumentCustomerAccountAddress(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(this.CONNECTOR_INTERNAL_NAME, this.CONNECTOR_EXTERNAL_NAME, "Customer Account Address", 5, ""), new ESDRecordCustomerAccountAddress[0], null);

            // Set by each case that recognises the data source type. It stays false when the
            // mapping is absent or has no data source, or when its type ID is none of the six
            // cases, and that triggers the configuration error at the end.
            bool dataSourceMatched = false;
            AdaptorDataMapping customerDataExport = null;
            // Only createDataSourceSession assigns this, through its out parameter, and only the
            // HTTP_WS_JSON path reads it.
            string dataSourceSessionID = "";

            // Checking the key first keeps a missing mapping away from the indexer. When the key
            // is absent, customerDataExport stays null and the method ends in the configuration
            // error.
            if (adaptorDataMappingList.ContainsKey("accountaddress"))
            {
                customerDataExport = (AdaptorDataMapping)adaptorDataMappingList["accountaddress"];
            }
            // Both checks are needed because the switch dereferences adaptorDataSource. A mapping
            // without a data source is handled exactly like a missing mapping.
            if (customerDataExport != null && customerDataExport.adaptorDataSource != null)
            {
                // Each case passes this adaptor and the mapping to a static exporter for that
                // source type, and that exporter builds its own document. A type ID outside these
                // cases leaves the switch without changing anything.
                switch (customerDataExport.adaptorDataSource.dataSourceTypeID)
                {
                    case (int)AdaptorDataSource.DataSourceTypes.CSV:
                        dataSourceMatched = true;
                        esDocumentCustomerAccountAddress = AdaptorDataSourceTypeCSV.getCustomerAccountAddresses(this, customerDataExport);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                        dataSourceMatched = true;
                        string message = "";
                        int requestStatus = 3;
                        // The wrapper is handed the default document. The request's message and
                        // status come back through out parameters, which C# requires the callee to
                        // assign, so requestStatus is replaced before it is read.
                        AdaptorDataSourceTypeESDocument<ESDocumentCustomerAccountAddress> adaptorESDocument = new AdaptorDataSourceTypeESDocument<ESDocumentCustomerAccountAddress>(esDocumentCustomerAccountAddress);
                        esDocumentCustomerAccountAddress = adaptorESDocument.requestESDocumentOverHTTP(this, customerDataExport, "Customer Account Address", out message, out requestStatus);
                        // The returned document's message is replaced by the request message, and
                        // its version is fixed at 1.5 regardless of what the response carried.
                        esDocumentCustomerAccountAddress.message = message;
                        esDocumentCustomerAccountAddress.version = 1.5m;
                        // Counts the records actually present and treats a null array as zero. For
                        // example, a response with 12 address records reports 12, and one whose
                        // dataRecords is null reports 0 instead of throwing.
                        esDocumentCustomerAccountAddress.totalDataRecords = (esDocumentCustomerAccountAddress.dataRecords != null) ? esDocumentCustomerAccountAddress.dataRecords.Length : 0;
                        // Only a request status of 1 writes the debug log entry with the record
                        // count. Any other status adds nothing to the log here.
                        if (requestStatus == 1)
                        {
                            adaptorESDocument.logConnectorMessage("Customer Account Address", AdaptorDataSourceTypeESDocument<ESDocumentCustomerAccountAddress>.MESSAGE_TYPE_REQUEST_SUCCESS, "", requestStatus, esDocumentCustomerAccountAddress.totalDataRecords, MessageLogEvent.DEBUG);
                        }
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER: // Microsoft SQL Server
                        dataSourceMatched = true;
                        esDocumentCustomerAccountAddress = AdaptorDataSourceTypeMSSQLServer.getCustomerAccountAddresses(this, customerDataExport);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                        dataSourceMatched = true;
                        esDocumentCustomerAccountAddress = AdaptorDataSourceTypeODBC.getCustomerAccountAddresses(this, customerDataExport);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON: // Web Service JSON
                        dataSourceMatched = true;
                        // The JSON web service exporter needs a session: this call returns a base
                        // document and fills dataSourceSessionID.
                        ESDocument esDocumentCustomerAccountAddressResultBase = createDataSourceSession(out dataSourceSessionID);
                        // If the session fails, the default document is returned at once. The
                        // caller then sees RESULT_ERROR_UNKNOWN with message code 5, not the
                        // configuration error, because this return skips the dataSourceMatched
                        // check.
                        if (esDocumentCustomerAccountAddressResultBase.resultStatus != WebResultConstants.RESULT_SUCCESS)
                        {
                            return esDocumentCustomerAccountAddress;
                        }

                        // The session ID goes to the exporter, and the session is destroyed only
                        // after the export has returned, so these two lines must stay in this
                        // order.
                        esDocumentCustomerAccountAddress = AdaptorDataSourceTypeWSJSONDataExporter.getCustomerAccountAddresses(this, customerDataExport, dataSourceSessionID);
                        destroyDataSourceSession(dataSourceSessionID);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.SQLITE3: // SQLite DB
                        dataSourceMatched = true;
                        esDocumentCustomerAccountAddress = AdaptorDataSourceTypeSQLiteDB.getCustomerAccountAddresses(this, customerDataExport);
                        break;
                }
            }
            // Replaces only the message and status of the document held, which on this path is
            // still the default with zero records.
            if (!dataSourceMatched)
            {
                esDocumentCustomerAccountAddress.message = Adaptor.setDataExportMessage(this.CONNECTOR_INTERNAL_NAME, this.CONNECTOR_EXTERNAL_NAME, "Customer Account Address", 6, "");
                esDocumentCustomerAccountAddress.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            return esDocumentCustomerAccountAddress;
        }//getCustomerAccountAddresses

        /// <summary>
        /// Same dispatch as getCustomerAccountAddresses, but it reads the
        /// "exportcustomeraccountcontact" mapping and yields ESDRecordContact records. Each method
        /// in this file repeats the shared steps, so a change made to one is not carried to the
        /// others.
        /// </summary>
        public override ESDocumentCustomerAccountContact getCustomerAccountContacts()
        {
            // This default, with RESULT_ERROR_UNKNOWN and an empty ESDRecordContact array, is what
            // the caller receives when the session step fails.
            ESDocumentCustomerAccountContact esDocumentCustomerAccountContact = new ESDocumentCustomerAccountContact(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(this.CONNECTOR_INTERNAL_NAME, this.CONNECTOR_EXTERNAL_NAME, "Customer Account Contact", 5, ""), new ESDRecordContact[0], null);

            bool dataSourceMatched = false;
            AdaptorDataMapping customerDataExport = null;
            string dataSourceSessionID = "";

            // The key carries an "export" prefix that the other keys in this file lack, so the
            // mapping must be stored under exactly this string or the method reports a
            // configuration error.
            if (adaptorDataMappingList.ContainsKey("exportcustomeraccountcontact"))
            {
                customerDataExport = (AdaptorDataMapping)adaptorDataMappingList["exportcustomeraccountcontact"];
            }
            if (customerDataExport != null && customerDataExport.adaptorDataSource != null)
            {
                switch (customerDataExport.adaptorDataSource.dataSourceTypeID)
                {
                    case (int)AdaptorDataSource.DataSourceTypes.CSV:
                        dataSourceMatched = true;
                        esDocumentCustomerAccountContact = AdaptorDataSourceTypeCSV.getCustomerAccountContacts(this, customerDataExport);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                        dataSourceMatched = true;
                        string message = "";
                        int requestStatus = 3;
                        AdaptorDataSourceTypeESDocument<ESDocumentCustomerAccountContact> adaptorESDocument = new AdaptorDataSourceTypeESDocument<ESDocumentCustomerAccountContact>(esDocumentCustomerAccountContact);
                        // Uses the overload without a JSON body. The label "Customer Account
                        // Contact" is passed both here and to the log call below, so the request
                        // and its log entry name the same export.
                        esDocumentCustomerAccountContact = adaptorESDocument.requestESDocumentOverHTTP(this, customerDataExport, "Customer Account Contact", out message, out requestStatus);
                        esDocumentCustomerAccountContact.message = message;
                        esDocumentCustomerAccountContact.version = 1.5m;
                        // For example, a response holding 3 contacts gives totalDataRecords 3, and
                        // a null record array gives 0.
                        esDocumentCustomerAccountContact.totalDataRecords = (esDocumentCustomerAccountContact.dataRecords != null) ? esDocumentCustomerAccountContact.dataRecords.Length : 0;
                        // As in the other HTTP_ESD branches, a successful request is logged only
                        // when the status equals 1.
                        if (requestStatus == 1)
                        {
                            adaptorESDocument.logConnectorMessage("Customer Account Contact", AdaptorDataSourceTypeESDocument<ESDocumentCustomerAccountContact>.MESSAGE_TYPE_REQUEST_SUCCESS, "", requestStatus, esDocumentCustomerAccountContact.totalDataRecords, MessageLogEvent.DEBUG);
                        }
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER: // Microsoft SQL Server
                        dataSourceMatched = true;
                        esDocumentCustomerAccountContact = AdaptorDataSourceTypeMSSQLServer.getCustomerAccountContacts(this, customerDataExport);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                        dataSourceMatched = true;
                        esDocumentCustomerAccountContact = AdaptorDataSourceTypeODBC.getCustomerAccountContacts(this, customerDataExport);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON: // Web Service JSON
                        dataSourceMatched = true;
                        // A session is opened before the web service export, and its ID is later
                        // passed to the exporter.
                        ESDocument esDocumentCustomerAccountContactResultBase = createDataSourceSession(out dataSourceSessionID);
                        // A failed session returns the contact default early, bypassing the
                        // configuration message at the end.
                        if (esDocumentCustomerAccountContactResultBase.resultStatus != WebResultConstants.RESULT_SUCCESS)
                        {
                            return esDocumentCustomerAccountContact;
                        }

                        esDocumentCustomerAccountContact = AdaptorDataSourceTypeWSJSONDataExporter.getCustomerAccountContacts(this, customerDataExport, dataSourceSessionID);
                        // Destroyed right after the exporter returns, so the session lives only
                        // for this one export.
                        destroyDataSourceSession(dataSourceSessionID);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.SQLITE3: // SQLite DB
                        dataSourceMatched = true;
                        esDocumentCustomerAccountContact = AdaptorDataSourceTypeSQLiteDB.getCustomerAccountContacts(this, customerDataExport);
                        break;
                }
            }
            // Reached when no case matched. The default's message code 5 is replaced by code 6 and
            // its status by the configuration error.
            if (!dataSourceMatched)
            {
                esDocumentCustomerAccountContact.message = Adaptor.setDataExportMessage(this.CONNECTOR_INTERNAL_NAME, this.CONNECTOR_EXTERNAL_NAME, "Customer Account Contact", 6, "");
                esDocumentCustomerAccountContact.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            return esDocumentCustomerAccountContact;
        }

        /// <summary>
        /// Fetches one customer account's status through the "customeraccountstatus" mapping. The
        /// key ID and the three check flags are forwarded as strings to every exporter, and the
        /// HTTP_ESD path sends them as a JSON body instead.
        /// </summary>
        public override ESDocumentCustomerAccount getCustomerAccountStatus(string keyCustomerAccountID, string checkOnHold, string checkBalance, string checkTerms)
        {
            // The default has no status records, so a failed session or an unmatched type returns
            // an empty ESDRecordCustomerAccount array.
            ESDocumentCustomerAccount esDocumentCustomerAccountStatus = new ESDocumentCustomerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(this.CONNECTOR_INTERNAL_NAME, this.CONNECTOR_EXTERNAL_NAME, "Customer Account Status", 5, ""), new ESDRecordCustomerAccount[0], null);

            bool dataSourceMatched = false;
            AdaptorDataMapping customerDataExport = null;
            string dataSourceSessionID = "";

            if (adaptorDataMappingList.ContainsKey("customeraccountstatus"))
            {
                customerDataExport = (AdaptorDataMapping)adaptorDataMappingList["customeraccountstatus"];
            }
            if (customerDataExport != null && customerDataExport.adaptorDataSource != null)
            {
                switch (customerDataExport.adaptorDataSource.dataSourceTypeID)
                {
                    case (int)AdaptorDataSource.DataSourceTypes.CSV:
                        dataSourceMatched = true;
                        // The four arguments are passed to the CSV exporter unchanged and in
                        // declaration order, the same order the SQL Server, ODBC and SQLite calls
                        // use.
                        esDocumentCustomerAccountStatus = AdaptorDataSourceTypeCSV.getCustomerAccountStatus(this, customerDataExport, keyCustomerAccountID, checkOnHold, checkBalance, checkTerms);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                        dataSourceMatched = true;
                        string message = "";

                        string sourceURILocation = "";
                        if (!String.IsNullOrWhiteSpace(customerDataExport.sourceURILocation))
                        {
                            sourceURILocation = "/" + customerDataExport.sourceURILocation;
                        }

                        // Builds the HTTP_ESD request body from the method arguments. JObject.Add
                        // throws on a repeated property name, so each name here appears once.
                        JObject json = new JObject();
                        json.Add("keyCustomerAccountID", keyCustomerAccountID);
                        json.Add("checkOnHold", checkOnHold);
                        json.Add("checkBalance", checkBalance);
                        json.Add("checkTerms", checkTerms);
                        // No session is opened on the HTTP_ESD path, so this sends the value
                        // dataSourceSessionID was declared with.
                        json.Add("dataSourceSessionID", dataSourceSessionID);
                        json.Add("lastKeyRecordID", "");

                        int requestStatus = 3;
                        AdaptorDataSourceTypeESDocument<ESDocumentCustomerAccount> adaptorESDocument = new AdaptorDataSourceTypeESDocument<ESDocumentCustomerAccount>(esDocumentCustomerAccountStatus);     
                        // Unlike the other HTTP_ESD branches in this file, this call uses the
                        // overload that takes the JSON body built above.
                        esDocumentCustomerAccountStatus = adaptorESDocument.requestESDocumentOverHTTP(this, customerDataExport, "Customer Account Status", json, out message, out requestStatus);
                        esDocumentCustomerAccountStatus.message = message;
                        esDocumentCustomerAccountStatus.version = 1.5m;
                        // For a single-account lookup this is typically 1 record, or 0 when the
                        // response has none or a null array.
                        esDocumentCustomerAccountStatus.totalDataRecords = (esDocumentCustomerAccountStatus.dataRecords != null) ? esDocumentCustomerAccountStatus.dataRecords.Length : 0;
                        if (requestStatus == 1)
                        {
                            adaptorESDocument.logConnectorMessage("Customer Account Status", AdaptorDataSourceTypeESDocument<ESDocumentCustomerAccount>.MESSAGE_TYPE_REQUEST_SUCCESS, "", requestStatus, esDocumentCustomerAccountStatus.totalDataRecords, MessageLogEvent.DEBUG);
                        }
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER: // Microsoft SQL Server
                        dataSourceMatched = true;
                        esDocumentCustomerAccountStatus = AdaptorDataSourceTypeMSSQLServer.getCustomerAccountStatus(this, customerDataExport, keyCustomerAccountID, checkOnHold, checkBalance, checkTerms);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                        dataSourceMatched = true;
                        esDocumentCustomerAccountStatus = AdaptorDataSourceTypeODBC.getCustomerAccountStatus(this, customerDataExport, keyCustomerAccountID, checkOnHold, checkBalance, checkTerms);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON: // Web Service JSON
                        dataSourceMatched = true;
                        // The web service path opens its own session here, so its exporter
                        // receives a real session ID rather than the value sent on the HTTP_ESD
                        // path.
                        ESDocument esDocumentCustomerAccountResultBase = createDataSourceSession(out dataSourceSessionID);
                        if (esDocumentCustomerAccountResultBase.resultStatus != WebResultConstants.RESULT_SUCCESS)
                        {
                            return esDocumentCustomerAccountStatus;
                        }

                        // The session ID is the last argument, after the four status parameters.
                        esDocumentCustomerAccountStatus = AdaptorDataSourceTypeWSJSONDataExporter.getCustomerAccountStatus(this, customerDataExport, keyCustomerAccountID, checkOnHold, checkBalance, checkTerms, dataSourceSessionID);
                        destroyDataSourceSession(dataSourceSessionID);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.SQLITE3: // SQLite DB
                        dataSourceMatched = true;
                        esDocumentCustomerAccountStatus = AdaptorDataSourceTypeSQLiteDB.getCustomerAccountStatus(this, customerDataExport, keyCustomerAccountID, checkOnHold, checkBalance, checkTerms);
                        break;
                }
            }
            // Any case that ran, even one whose exporter reported an error, skips this block, so
            // the exporter's own status is kept.
            if (!dataSourceMatched)
            {
                esDocumentCustomerAccountStatus.message = Adaptor.setDataExportMessage(this.CONNECTOR_INTERNAL_NAME, this.CONNECTOR_EXTERNAL_NAME, "Customer Account Status", 6, "");
                esDocumentCustomerAccountStatus.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            return esDocumentCustomerAccountStatus;
        }

        /// <summary>
        /// Answers every price enquiry with RESULT_SUCCESS, a fixed message, an empty record array
        /// and an empty dictionary. It reads no mapping and none of its arguments, so callers get
        /// an empty successful result rather than an error.
        /// </summary>
        public override ESDocumentCustomerAccountEnquiryProductPrice getProductCustomerAccountPrice(string keyCustomerAccountID, string keyProductID, decimal quantity)
        {
            ESDocumentCustomerAccountEnquiryProductPrice esDocumentCustomerAccountEnquiryProductPrice = new ESDocumentCustomerAccountEnquiryProductPrice(WebResultConstants.RESULT_SUCCESS, "No data is set to return from the accounting connector.", new ESDRecordCustomerAccountEnquiryProductPrice[0], new Dictionary<string, string>());
            return esDocumentCustomerAccountEnquiryProductPrice;
        }

        /// <summary>
        /// Exports customer account contracts. The "contract" mapping decides the data source, and
        /// the "contractcustomeraccount" and "contractproduct" mappings are looked up separately
        /// and passed alongside it.
        /// </summary>
        public override ESDocumentCustomerAccountContract getUserAccountProductContracts()
        {
            ESDocumentCustomerAccountContract esDocumentCustomerAccountContract = new ESDocumentCustomerAccountContract(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(this.CONNECTOR_INTERNAL_NAME, this.CONNECTOR_EXTERNAL_NAME, "Contract", 5, ""), new ESDRecordCustomerAccountContract[0], null);

            bool dataSourceMatched = false;
            AdaptorDataMapping customerDataExport = null;
            // The two companion mappings stay null when their keys are absent and are then passed
            // to the exporters as null. Only the absence of the main mapping produces the
            // configuration error.
            AdaptorDataMapping customerAccountContractCustomerAccountDataExport = null;
            AdaptorDataMapping customerAccountContractProductDataExport = null;
            string dataSourceSessionID = "";

            if (adaptorDataMappingList.ContainsKey("contractcustomeraccount"))
            {
                customerAccountContractCustomerAccountDataExport = (AdaptorDataMapping)adaptorDataMappingList["contractcustomeraccount"];
            }
            if (adaptorDataMappingList.ContainsKey("contractproduct"))
            {
                customerAccountContractProductDataExport = (AdaptorDataMapping)adaptorDataMappingList["contractproduct"];
            }
            if (adaptorDataMappingList.ContainsKey("contract"))
            {
                customerDataExport = (AdaptorDataMapping)adaptorDataMappingList["contract"];
            }
            // The branch is chosen solely from the main contract mapping's data source type.
            if (customerDataExport != null && customerDataExport.adaptorDataSource != null)
            {
                switch (customerDataExport.adaptorDataSource.dataSourceTypeID)
                {
                    case (int)AdaptorDataSource.DataSourceTypes.CSV:
                        dataSourceMatched = true;
                        // The exporter receives the main mapping followed by the account mapping
                        // and then the product mapping. The SQL Server, ODBC, web service and
                        // SQLite calls keep this same order.
                        esDocumentCustomerAccountContract = AdaptorDataSourceTypeCSV.getContracts(this, customerDataExport, customerAccountContractCustomerAccountDataExport, customerAccountContractProductDataExport);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                        dataSourceMatched = true;
                        string message = "";
                        int requestStatus = 3;
                        AdaptorDataSourceTypeESDocument<ESDocumentCustomerAccountContract> adaptorESDocument = new AdaptorDataSourceTypeESDocument<ESDocumentCustomerAccountContract>(esDocumentCustomerAccountContract);
                        // Only the main mapping goes to the HTTP_ESD request; the two companion
                        // mappings are not passed on this path.
                        esDocumentCustomerAccountContract = adaptorESDocument.requestESDocumentOverHTTP(this, customerDataExport, "Contract", out message, out requestStatus);
                        esDocumentCustomerAccountContract.message = message;
                        esDocumentCustomerAccountContract.version = 1.5m;
                        // For example, a response with 40 contract records sets totalDataRecords
                        // to 40.
                        esDocumentCustomerAccountContract.totalDataRecords = (esDocumentCustomerAccountContract.dataRecords != null) ? esDocumentCustomerAccountContract.dataRecords.Length : 0;
                        if (requestStatus == 1)
                        {
                            adaptorESDocument.logConnectorMessage("Contract", AdaptorDataSourceTypeESDocument<ESDocumentCustomerAccountContract>.MESSAGE_TYPE_REQUEST_SUCCESS, "", requestStatus, esDocumentCustomerAccountContract.totalDataRecords, MessageLogEvent.DEBUG);
                        }
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER: // Microsoft SQL Server
                        dataSourceMatched = true;
                        esDocumentCustomerAccountContract = AdaptorDataSourceTypeMSSQLServer.getContracts(this, customerDataExport, customerAccountContractCustomerAccountDataExport, customerAccountContractProductDataExport);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                        dataSourceMatched = true;
                        esDocumentCustomerAccountContract = AdaptorDataSourceTypeODBC.getContracts(this, customerDataExport, customerAccountContractCustomerAccountDataExport, customerAccountContractProductDataExport);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON: // Web Service JSON
                        dataSourceMatched = true;
                        // This variable is declared in the HTTP_WS_JSON section and reused by the
                        // SQLITE3 section below, which C# allows because the whole switch block is
                        // one scope.
                        ESDocument esDocumentCustomerAccountContractResultBase = createDataSourceSession(out dataSourceSessionID);
                        if (esDocumentCustomerAccountContractResultBase.resultStatus != WebResultConstants.RESULT_SUCCESS)
                        {
                            return esDocumentCustomerAccountContract;
                        }

                        // The session ID is appended after the three mappings.
                        esDocumentCustomerAccountContract = AdaptorDataSourceTypeWSJSONDataExporter.getContracts(this, customerDataExport, customerAccountContractCustomerAccountDataExport, customerAccountContractProductDataExport, dataSourceSessionID);
                        destroyDataSourceSession(dataSourceSessionID);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.SQLITE3: // SQLite DB
                        dataSourceMatched = true;
                        // The SQLite contract export also opens a session first, assigning the
                        // shared result variable before reading it. No other SQLite branch in this
                        // file does this.
                        esDocumentCustomerAccountContractResultBase = createDataSourceSession(out dataSourceSessionID);
                        if (esDocumentCustomerAccountContractResultBase.resultStatus != WebResultConstants.RESULT_SUCCESS)
                        {
                            // A failed session returns the default contract document, skipping the
                            // configuration check, just as on the web service path.
                            return esDocumentCustomerAccountContract;
                        }

                        // The SQLite exporter is not given dataSourceSessionID. The session opened
                        // above is destroyed once the exporter returns.
                        esDocumentCustomerAccountContract = AdaptorDataSourceTypeSQLiteDB.getContracts(this, customerDataExport, customerAccountContractCustomerAccountDataExport, customerAccountContractProductDataExport);
                        destroyDataSourceSession(dataSourceSessionID);
                        break;
                }
            }
            if (!dataSourceMatched)
            {
                esDocumentCustomerAccountContract.message = Adaptor.setDataExportMessage(this.CONNECTOR_INTERNAL_NAME, this.CONNECTOR_EXTERNAL_NAME, "Contract", 6, "");
                esDocumentCustomerAccountContract.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            return esDocumentCustomerAccountContract;
        }//getUserAccountProductContracts

        /// <summary>
        /// Exports price levels from the "pricelevel" mapping. Here the lookup and null checks sit
        /// inside the key check, but the outcome matches the other methods: any missing piece
        /// leaves dataSourceMatched false.
        /// </summary>
        public override ESDocumentPriceLevel getPriceLevels()
        {
            ESDocumentPriceLevel esDocumentPriceLevel = new ESDocumentPriceLevel(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(this.CONNECTOR_INTERNAL_NAME, this.CONNECTOR_EXTERNAL_NAME, "Price Level", 5, ""), new ESDRecordPriceLevel[0], null);

            bool dataSourceMatched = false;
            string dataSourceSessionID = "";
            if (adaptorDataMappingList.ContainsKey("pricelevel"))
            {
                // The mapping is cast and tested inside this block, so it is never read when the
                // key is absent.
                AdaptorDataMapping priceLevelAdaptorDataMapping = (AdaptorDataMapping)adaptorDataMappingList["pricelevel"];

                if (priceLevelAdaptorDataMapping != null && priceLevelAdaptorDataMapping.adaptorDataSource != null)
                {
                    switch (priceLevelAdaptorDataMapping.adaptorDataSource.dataSourceTypeID)
                    {
                        case (int)AdaptorDataSource.DataSourceTypes.CSV:
                            dataSourceMatched = true;
                            esDocumentPriceLevel = AdaptorDataSourceTypeCSV.getPriceLevels(this, priceLevelAdaptorDataMapping);
                            break;
                        case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                            dataSourceMatched = true;
                            string message = "";
                            int requestStatus = 3;
                            AdaptorDataSourceTypeESDocument<ESDocumentPriceLevel> adaptorESDocument = new AdaptorDataSourceTypeESDocument<ESDocumentPriceLevel>(esDocumentPriceLevel);
                            // The label "Price Level" links this request to its success log entry
                            // below.
                            esDocumentPriceLevel = adaptorESDocument.requestESDocumentOverHTTP(this, priceLevelAdaptorDataMapping, "Price Level", out message, out requestStatus);
                            esDocumentPriceLevel.message = message;
                            esDocumentPriceLevel.version = 1.5m;
                            // For example, a source defining 5 price levels yields
                            // totalDataRecords 5.
                            esDocumentPriceLevel.totalDataRecords = (esDocumentPriceLevel.dataRecords != null) ? esDocumentPriceLevel.dataRecords.Length : 0;
                            if (requestStatus == 1)
                            {
                                adaptorESDocument.logConnectorMessage("Price Level", AdaptorDataSourceTypeESDocument<ESDocumentPriceLevel>.MESSAGE_TYPE_REQUEST_SUCCESS, "", requestStatus, esDocumentPriceLevel.totalDataRecords, MessageLogEvent.DEBUG);
                            }
                            break;
                        case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER: // Microsoft SQL Server
                            dataSourceMatched = true;
                            esDocumentPriceLevel = AdaptorDataSourceTypeMSSQLServer.getPriceLevels(this, priceLevelAdaptorDataMapping);
                            break;
                        case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                            dataSourceMatched = true;
                            esDocumentPriceLevel = AdaptorDataSourceTypeODBC.getPriceLevels(this, priceLevelAdaptorDataMapping);
                            break;
                        case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON: // Web Service JSON
                            dataSourceMatched = true;
                            // The session must exist before the exporter runs, because the
                            // exporter receives its ID.
                            ESDocument esDocumentPriceLevelResultBase = createDataSourceSession(out dataSourceSessionID);
                            if (esDocumentPriceLevelResultBase.resultStatus != WebResultConstants.RESULT_SUCCESS)
                            {
                                // The early return gives the price level default with
                                // RESULT_ERROR_UNKNOWN and zero records.
                                return esDocumentPriceLevel;
                            }

                            esDocumentPriceLevel = AdaptorDataSourceTypeWSJSONDataExporter.getPriceLevels(this, priceLevelAdaptorDataMapping, dataSourceSessionID);
                            destroyDataSourceSession(dataSourceSessionID);
                            break;
                        case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                            dataSourceMatched = true;
                            esDocumentPriceLevel = AdaptorDataSourceTypeSQLiteDB.getPriceLevels(this, priceLevelAdaptorDataMapping);
                            break;
                    }
                }
            }
            // Code 6 replaces the code 5 message only when no case ran.
            if (!dataSourceMatched)
            {
                esDocumentPriceLevel.message = Adaptor.setDataExportMessage(this.CONNECTOR_INTERNAL_NAME, this.CONNECTOR_EXTERNAL_NAME, "Price Level", 6, "");
                esDocumentPriceLevel.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            return esDocumentPriceLevel;
        }//getPriceLevels

        /// <summary>
        /// Exports product prices per price level from the "productpricing" mapping into an
        /// ESDocumentPrice. getProductQuantityPricing returns the same document type but reads a
        /// different mapping and calls the quantity exporters.
        /// </summary>
        public override ESDocumentPrice getProductPricing()
        {
            ESDocumentPrice esDocumentPrice = new ESDocumentPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(this.CONNECTOR_INTERNAL_NAME, this.CONNECTOR_EXTERNAL_NAME, "Product Price Level Pricing", 5, ""), new ESDRecordPrice[0], null);

            bool dataSourceMatched = false;
            AdaptorDataMapping productPricingDataExport = null;
            string dataSourceSessionID = "";

            // An absent "productpricing" key leaves the mapping null, and the method then reports
            // a configuration error instead of an empty price list.
            if (adaptorDataMappingList.ContainsKey("productpricing"))
            {
                productPricingDataExport = (AdaptorDataMapping)adaptorDataMappingList["productpricing"];
            }
            if (productPricingDataExport != null && productPricingDataExport.adaptorDataSource != null)
            {
                switch (productPricingDataExport.adaptorDataSource.dataSourceTypeID)
                {
                    case (int)AdaptorDataSource.DataSourceTypes.CSV:
                        dataSourceMatched = true;
                        esDocumentPrice = AdaptorDataSourceTypeCSV.getProductPriceLevelPricing(this, productPricingDataExport);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                        dataSourceMatched = true;
                        string message = "";
                        int requestStatus = 3;
                        AdaptorDataSourceTypeESDocument<ESDocumentPrice> adaptorESDocument = new AdaptorDataSourceTypeESDocument<ESDocumentPrice>(esDocumentPrice);
                        // "Product Price Level Pricing" is used for the default message, the
                        // request, the log entry and the configuration message, keeping all four
                        // consistent.
                        esDocumentPrice = adaptorESDocument.requestESDocumentOverHTTP(this, productPricingDataExport, "Product Price Level Pricing", out message, out requestStatus);
                        esDocumentPrice.message = message;
                        esDocumentPrice.version = 1.5m;
                        // A null record array counts as 0, so totalDataRecords is never left unset
                        // on this path.
                        esDocumentPrice.totalDataRecords = (esDocumentPrice.dataRecords != null) ? esDocumentPrice.dataRecords.Length : 0;
                        if (requestStatus == 1)
                        {
                            adaptorESDocument.logConnectorMessage("Product Price Level Pricing", AdaptorDataSourceTypeESDocument<ESDocumentPrice>.MESSAGE_TYPE_REQUEST_SUCCESS, "", requestStatus, esDocumentPrice.totalDataRecords, MessageLogEvent.DEBUG);
                        }
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER: // Microsoft SQL Server
                        dataSourceMatched = true;
                        esDocumentPrice = AdaptorDataSourceTypeMSSQLServer.getProductPriceLevelPricing(this, productPricingDataExport);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                        dataSourceMatched = true;
                        esDocumentPrice = AdaptorDataSourceTypeODBC.getProductPriceLevelPricing(this, productPricingDataExport);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON: // Web Service JSON
                        dataSourceMatched = true;
                        // Opens the session needed by the JSON web service exporter.
                        ESDocument esDocumentProductResultBase = createDataSourceSession(out dataSourceSessionID);
                        if (esDocumentProductResultBase.resultStatus != WebResultConstants.RESULT_SUCCESS)
                        {
                            return esDocumentPrice;
                        }

                        // The session is destroyed right after this returns.
                        esDocumentPrice = AdaptorDataSourceTypeWSJSONDataExporter.getProductPriceLevelPricing(this, productPricingDataExport, dataSourceSessionID);
                        destroyDataSourceSession(dataSourceSessionID);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                        dataSourceMatched = true;
                        esDocumentPrice = AdaptorDataSourceTypeSQLiteDB.getProductPriceLevelPricing(this, productPricingDataExport);
                        break;
                }
            }
            if (!dataSourceMatched)
            {
                // Overwrites the message and status of the default, which still holds zero
                // records.
                esDocumentPrice.message = Adaptor.setDataExportMessage(this.CONNECTOR_INTERNAL_NAME, this.CONNECTOR_EXTERNAL_NAME, "Product Price Level Pricing", 6, "");
                esDocumentPrice.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            
            return esDocumentPrice;
        }//getProductPricing

        /// <summary>
        /// Exports price level quantity pricing from the "productquantitypricing" mapping. Apart
        /// from the key, the label and the exporter methods, it follows getProductPricing step for
        /// step, and it returns the same ESDocumentPrice type.
        /// </summary>
        public override ESDocumentPrice getProductQuantityPricing()
        {
            // Same default shape as getProductPricing, with its own label, so a failure message
            // shows which of the two price exports failed.
            ESDocumentPrice esDocumentProductPrice = new ESDocumentPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(this.CONNECTOR_INTERNAL_NAME, this.CONNECTOR_EXTERNAL_NAME, "Product Price Level Quantity Pricing", 5, ""), new ESDRecordPrice[0], null);
            
            bool dataSourceMatched = false;
            AdaptorDataMapping productPricingDataExport = null;
            string dataSourceSessionID = "";

            // This key is distinct from "productpricing", so the two price exports can use
            // different data sources.
            if (adaptorDataMappingList.ContainsKey("productquantitypricing"))
            {
                productPricingDataExport = (AdaptorDataMapping)adaptorDataMappingList["productquantitypricing"];
            }
            if (productPricingDataExport != null && productPricingDataExport.adaptorDataSource != null)
            {
                switch (productPricingDataExport.adaptorDataSource.dataSourceTypeID)
                {
                    case (int)AdaptorDataSource.DataSourceTypes.CSV:
                        dataSourceMatched = true;
                        esDocumentProductPrice = AdaptorDataSourceTypeCSV.getProductPriceLevelQuantityPricing(this, productPricingDataExport);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                        dataSourceMatched = true;
                        string message = "";
                        int requestStatus = 3;
                        AdaptorDataSourceTypeESDocument<ESDocumentPrice> adaptorESDocument = new AdaptorDataSourceTypeESDocument<ESDocumentPrice>(esDocumentProductPrice);
                        // The request label differs from getProductPricing, which keeps their
                        // requests and log entries apart.
                        esDocumentProductPrice = adaptorESDocument.requestESDocumentOverHTTP(this, productPricingDataExport, "Product Price Level Quantity Pricing", out message, out requestStatus);
                        esDocumentProductPrice.message = message;
                        esDocumentProductPrice.version = 1.5m;
                        // For example, a product with 4 quantity-break rows across price levels
                        // contributes 4 to totalDataRecords.
                        esDocumentProductPrice.totalDataRecords = (esDocumentProductPrice.dataRecords != null) ? esDocumentProductPrice.dataRecords.Length : 0;
                        // Only status 1 is logged as a successful request.
                        if (requestStatus == 1)
                        {
                            adaptorESDocument.logConnectorMessage("Product Price Level Quantity Pricing", AdaptorDataSourceTypeESDocument<ESDocumentPrice>.MESSAGE_TYPE_REQUEST_SUCCESS, "", requestStatus, esDocumentProductPrice.totalDataRecords, MessageLogEvent.DEBUG);
                        }
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER: // Microsoft SQL Server
                        dataSourceMatched = true;
                        esDocumentProductPrice = AdaptorDataSourceTypeMSSQLServer.getProductPriceLevelQuantityPricing(this, productPricingDataExport);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                        dataSourceMatched = true;
                        esDocumentProductPrice = AdaptorDataSourceTypeODBC.getProductPriceLevelQuantityPricing(this, productPricingDataExport);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON: // Web Service JSON
                        dataSourceMatched = true;
                        // Session creation comes first; on failure nothing is exported and no
                        // session is destroyed.
                        ESDocument esDocumentProductResultBase = createDataSourceSession(out dataSourceSessionID);
                        if (esDocumentProductResultBase.resultStatus != WebResultConstants.RESULT_SUCCESS)
                        {
                            // Returns the default early, so the configuration check below does not
                            // run.
                            return esDocumentProductPrice;
                        }

                        // Uses the quantity exporter with the new session ID, then destroys the
                        // session.
                        esDocumentProductPrice = AdaptorDataSourceTypeWSJSONDataExporter.getProductPriceLevelQuantityPricing(this, productPricingDataExport, dataSourceSessionID);
                        destroyDataSourceSession(dataSourceSessionID);
                        break;
                    case (int)AdaptorDataSource.DataSourceTypes.SQLITE3: // SQLite DB
                        dataSourceMatched = true;
                        esDocumentProductPrice = AdaptorDataSourceTypeSQLiteDB.getProductPriceLevelQuantityPricing(this, productPricingDataExport);
                        break;
                }
            }
            // Only an unmatched or unconfigured data source reaches this block.
            if (!dataSourceMatched)
            {
                esDocumentProductPrice.message = Adaptor.setDataExportMessage(this.CONNECTOR_INTERNAL_NAME, this.CONNECTOR_EXTERNAL_NAME, "Product Price Level Quantity Pricing", 6, "");
                esDocumentProductPrice.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            
            return esDocumentProductPrice;
        }//getProductQuantityPricing
    }
}
