/*
 * Reads data for export from an ODBC data source into ecommerce standards documents, and answers
 * several other export requests with documents that report them as unsupported. Supplier account
 * addresses come from a query stored in a named data mapping, with mapped columns copied into
 * records. Organisation details come from a fixed parameterised query against the company control
 * table. Both data-source methods start from an error document and switch it to success only after
 * reading finishes without an exception. loadAdaptorProperties must run first, because it fills
 * the properties object and the mapping dictionary that the export, reload, property and status
 * methods read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Odbc;
using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorEllanor29
{
    public partial class AdaptorEllanor29 : ConnectorLibrary.Adaptor
    {
        #region Data Exports

        /// <summary>
        /// This method gives you valuable information about your Supplier Account Addresses
        /// </summary>
        /// <returns>Return result of getting the information.</returns>
        public override ESDocumentSupplierAccountAddress getSupplierAccountAddresses()
        {
            // The document starts as an unknown error with message code 5. Each later branch
            // either overwrites the message and status with a specific failure or, when
            // recordsLoaded ends up true, with success.
            ESDocumentSupplierAccountAddress accountingDocument = new ESDocumentSupplierAccountAddress(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 5, ""));

            // Collects accepted rows and becomes the document's dataRecords array only when
            // recordsLoaded is true.
            List<ESDRecordSupplierAccountAddress> adaptorRecords = new List<ESDRecordSupplierAccountAddress>();
            // Holds the row being built; a new instance is created for each accepted row, so the
            // list never holds the same object twice.
            ESDRecordSupplierAccountAddress supplierAccountAddressRecord = null;
            // Set only after the whole reader loop finishes, so an exception partway through
            // leaves the document in an error state and drops any rows already read.
            bool recordsLoaded = false;
            // Filled with the "dataFields" entry only on success and attached to the document
            // together with the records.
            Dictionary<string, string> configs = new Dictionary<string, string>();

            // The mapping is looked up by its fixed key on every call, so a mapping replaced
            // through reloadAdaptorDataMapping takes effect on the next export.
            AdaptorDataMapping exportSupplierAccountAddressMapping = null;
            if (adaptorDataMappingList.ContainsKey("exportsupplieraccountaddress"))
                exportSupplierAccountAddressMapping = adaptorDataMappingList["exportsupplieraccountaddress"];
            // With no mapping or an empty built query, no connection is opened and the else branch
            // reports incorrect configuration with message code 6.
            if (exportSupplierAccountAddressMapping != null && exportSupplierAccountAddressMapping.builtDataQuery.Length > 0)
            {
                try
                {
                    // The connection string comes from getDatabaseConnectionString with the loaded
                    // properties, whereas getOrganisationDetails builds its own DSN string.
                    OdbcConnection connection = new OdbcConnection(getDatabaseConnectionString(properties));
                    OdbcCommand command = new OdbcCommand(exportSupplierAccountAddressMapping.builtDataQuery, connection);

                    // If opening fails, control jumps to the outer catch, which reports incorrect
                    // configuration with message code 3 and the exception text.
                    connection.Open();

                    try
                    {
                        // Failures while executing the query or reading rows go to the inner catch
                        // (message code 4, data source processing status), after which
                        // connection.Close still runs.
                        OdbcDataReader reader = command.ExecuteReader();

                        while (reader.Read())
                        {
                            // A row is kept only when both key columns are mapped and non-null;
                            // otherwise it is skipped without any message. ContainsKey is tested
                            // first so the short-circuiting && never indexes the reader with the
                            // alias of an unmapped field.
                            if (exportSupplierAccountAddressMapping.exportFieldMap.ContainsKey("keyAddressID") == true && reader[exportSupplierAccountAddressMapping.getDataMappingFieldAlias("keyAddressID")] != DBNull.Value &&
                                exportSupplierAccountAddressMapping.exportFieldMap.ContainsKey("keySupplierAccountID") == true && reader[exportSupplierAccountAddressMapping.getDataMappingFieldAlias("keySupplierAccountID")] != DBNull.Value)
                            {
                                supplierAccountAddressRecord = new ESDRecordSupplierAccountAddress();
                                // Both keys are trimmed text, so a padded value such as "  S100 "
                                // is exported as "S100".
                                supplierAccountAddressRecord.keyAddressID = reader[exportSupplierAccountAddressMapping.getDataMappingFieldAlias("keyAddressID")].ToString().Trim();
                                supplierAccountAddressRecord.keySupplierAccountID = reader[exportSupplierAccountAddressMapping.getDataMappingFieldAlias("keySupplierAccountID")].ToString().Trim();

                                // Each optional field follows the same rule: it is copied as
                                // trimmed text only when it is mapped and not DBNull, and
                                // otherwise keeps the record's default value.
                                if (exportSupplierAccountAddressMapping.exportFieldMap.ContainsKey("description") == true && reader[exportSupplierAccountAddressMapping.getDataMappingFieldAlias("description")] != DBNull.Value)
                                    supplierAccountAddressRecord.description = reader[exportSupplierAccountAddressMapping.getDataMappingFieldAlias("description")].ToString().Trim();
                                if (exportSupplierAccountAddressMapping.exportFieldMap.ContainsKey("orgName") == true && reader[exportSupplierAccountAddressMapping.getDataMappingFieldAlias("orgName")] != DBNull.Value)
                                    supplierAccountAddressRecord.orgName = reader[exportSupplierAccountAddressMapping.getDataMappingFieldAlias("orgName")].ToString().Trim();
                                if (exportSupplierAccountAddressMapping.exportFieldMap.ContainsKey("contact") == true && reader[exportSupplierAccountAddressMapping.getDataMappingFieldAlias("contact")] != DBNull.Value)
                                    supplierAccountAddressRecord.contact = reader[exportSupplierAccountAddressMapping.getDataMappingFieldAlias("contact")].ToString().Trim();
                                if (exportSupplierAccountAddressMapping.exportFieldMap.ContainsKey("phone") == true && reader[exportSupplierAccountAddressMapping.getDataMappingFieldAlias("phone")] != DBNull.Value)
                                    supplierAccountAddressRecord.phone = reader[exportSupplierAccountAddressMapping.getDataMappingFieldAlias("phone")].ToString().Trim();
                                if (exportSupplierAccountAddressMapping.exportFieldMap.ContainsKey("fax") == true && reader[exportSupplierAccountAddressMapping.getDataMappingFieldAlias("fax")] != DBNull.Value)
                                    supplierAccountAddressRecord.fax = reader[exportSupplierAccountAddressMapping.getDataMappingFieldAlias("fax")].ToString().Trim();
                                if (exportSupplierAccountAddressMapping.exportFieldMap.ContainsKey("address1") == true && reader[exportSupplierAccountAddressMapping.getDataMappingFieldAlias("address1")] != DBNull.Value)
                                    supplierAccountAddressRecord.address1 = reader[exportSupplierAccountAddressMapping.getDataMappingFieldAlias("address1")].ToString().Trim();
                                if (exportSupplierAccountAddressMapping.exportFieldMap.ContainsKey("address2") == true && reader[exportSupplierAccountAddressMapping.getDataMappingFieldAlias("address2")] != DBNull.Value)
                                    supplierAccountAddressRecord.address2 = reader[exportSupplierAccountAddressMapping.getDataMappingFieldAlias("address2")].ToString().Trim();
                                if (exportSupplierAccountAddressMapping.exportFieldMap.ContainsKey("address3") == true && reader[exportSupplierAccountAddressMapping.getDataMappingFieldAlias("address3")] != DBNull.Value)
                                    supplierAccountAddressRecord.address3 = reader[exportSupplierAccountAddressMapping.getDataMappingFieldAlias("address3")].ToString().Trim();
                                if (exportSupplierAccountAddressMapping.exportFieldMap.ContainsKey("region") == true && reader[exportSupplierAccountAddressMapping.getDataMappingFieldAlias("region")] != DBNull.Value)
                                    supplierAccountAddressRecord.region = reader[exportSupplierAccountAddressMapping.getDataMappingFieldAlias("region")].ToString().Trim();
                                if (exportSupplierAccountAddressMapping.exportFieldMap.ContainsKey("country") == true && reader[exportSupplierAccountAddressMapping.getDataMappingFieldAlias("country")] != DBNull.Value)
                                    supplierAccountAddressRecord.country = reader[exportSupplierAccountAddressMapping.getDataMappingFieldAlias("country")].ToString().Trim();
                                if (exportSupplierAccountAddressMapping.exportFieldMap.ContainsKey("postcode") == true && reader[exportSupplierAccountAddressMapping.getDataMappingFieldAlias("postcode")] != DBNull.Value)
                                    supplierAccountAddressRecord.postcode = reader[exportSupplierAccountAddressMapping.getDataMappingFieldAlias("postcode")].ToString().Trim();
                                if (exportSupplierAccountAddressMapping.exportFieldMap.ContainsKey("freightCode") == true && reader[exportSupplierAccountAddressMapping.getDataMappingFieldAlias("freightCode")] != DBNull.Value)
                                    supplierAccountAddressRecord.freightCode = reader[exportSupplierAccountAddressMapping.getDataMappingFieldAlias("freightCode")].ToString().Trim();
                                // Flag fields are normalised. Only the exact trimmed text "Y"
                                // gives "Y"; any other value, such as "y", "1" or "Yes", gives
                                // "N". An unmapped or null column leaves the flag unset rather
                                // than "N".
                                if (exportSupplierAccountAddressMapping.exportFieldMap.ContainsKey("isPrimary") == true && reader[exportSupplierAccountAddressMapping.getDataMappingFieldAlias("isPrimary")] != DBNull.Value)
                                {
                                    string isPrimary = reader[exportSupplierAccountAddressMapping.getDataMappingFieldAlias("isPrimary")].ToString().Trim();
                                    supplierAccountAddressRecord.isPrimary = "N";
                                    if (isPrimary == "Y")
                                        supplierAccountAddressRecord.isPrimary = "Y";
                                }
                                // Uses the same normalisation as isPrimary, so a stored " Y "
                                // becomes "Y" after trimming, while "T" becomes "N".
                                if (exportSupplierAccountAddressMapping.exportFieldMap.ContainsKey("isDelivery") == true && reader[exportSupplierAccountAddressMapping.getDataMappingFieldAlias("isDelivery")] != DBNull.Value)
                                {
                                    string isDelivery = reader[exportSupplierAccountAddressMapping.getDataMappingFieldAlias("isDelivery")].ToString().Trim();
                                    supplierAccountAddressRecord.isDelivery = "N";
                                    if (isDelivery == "Y")
                                        supplierAccountAddressRecord.isDelivery = "Y";
                                }

                                // Reached only for rows whose two keys passed the check above.
                                adaptorRecords.Add(supplierAccountAddressRecord);
                            }
                        }

                        // Records which mapped columns the records carry. It is added once after
                        // the loop, so the key is present only on the success path.
                        configs.Add("dataFields", generateColumnList(exportSupplierAccountAddressMapping.exportFieldMap));

                        // Set only after the loop and the configs entry both succeed; zero
                        // matching rows still counts as loaded.
                        recordsLoaded = true;
                        // On success the message uses code 1 and carries the query text that was
                        // run.
                        accountingDocument.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 1, exportSupplierAccountAddressMapping.builtDataQuery);
                    }
                    catch (Exception e)
                    {
                        accountingDocument.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 4, e.Message);
                        accountingDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Runs after either outcome of the inner try. An exception thrown here goes to
                    // the outer catch and is reported as a configuration error.
                    connection.Close();
                }
                catch (Exception e)
                {
                    accountingDocument.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 3, e.Message);
                    accountingDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                }
            }
            else
            {
                accountingDocument.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 6, "");
                accountingDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Records, configs and success status are attached only here. After any failure,
            // dataRecords and configs stay unset and the error status chosen earlier remains. An
            // empty result set gives success with an empty array.
            if (recordsLoaded == true)
            {
                accountingDocument.dataRecords = adaptorRecords.ToArray();
                accountingDocument.configs = configs;
                accountingDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return accountingDocument;
        }

        /// <summary>
        /// Exporting a supplier account enquiry record is not supported by this adaptor.
        /// </summary>
        /// <param name="keySupplierAccountID">The key supplier account ID field of the record.</param>
        /// <param name="recordType">The type of outstanding records being returned.</param>
        /// <param name="keyRecordID">The primary key of the record being returned.</param>
        /// <returns>Returns a document stating that the export is not supported.</returns>
        public override ESDocumentSupplierAccountEnquiry getSupplierAccountRecord(string keySupplierAccountID, string recordType, string keyRecordID)
        {
            ESDocumentSupplierAccountEnquiry accountingDocument = new ESDocumentSupplierAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 5, ""));

            // This replaces the first document. The status stays RESULT_ERROR_UNKNOWN, so callers
            // see a non-success result while message code 1 carries the not-supported text. None
            // of the parameters are read.
            accountingDocument = new ESDocumentSupplierAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 1, "Adaptor does not support exporting data."));

            return accountingDocument;
        }

        /// <summary>
        /// Exporting supplier account enquiry records is not supported by this adaptor.
        /// </summary>
        /// <param name="keySupplierAccountID">The key supplier account ID field of the record.</param>
        /// <param name="recordType">The type of outstanding records being returned.</param>
        /// <param name="beginDate">Begin date of the primary date range</param>
        /// <param name="endDate">End date of the primary date range</param>
        /// <param name="pageNumber">Page number of records to export</param>
        /// <param name="numberOfRecords">Max number of records to export per page</param>
        /// <param name="outstandingRecords">String used to identify record type</param>
        /// <param name="searchString">String used to search</param>
        /// <param name="keyRecordIDs">Comma delimited string used to specify particular records</param>
        /// <param name="searchType">String used to alter type of search being done</param>
        /// <param name="orderByField">String used to specify field for sorting returned records</param>
        /// <param name="orderByDirection">String used to specify order sorting direction for returned records</param>
        /// <returns>Returns a document stating that the export is not supported.</returns>
        public override ESDocumentSupplierAccountEnquiry getSupplierAccountRecords(string keySupplierAccountID, string recordType, long beginDate, long endDate,
            int pageNumber, int numberOfRecords, string outstandingRecords, string searchString, string keyRecordIDs, string searchType, string orderByField, string orderByDirection)
        {

            ESDocumentSupplierAccountEnquiry accountingDocument = new ESDocumentSupplierAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 5, ""));

            // The paging, search, date-range and ordering arguments are all ignored, and callers
            // always get the not-supported document with a non-success status.
            accountingDocument = new ESDocumentSupplierAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 1, "Adaptor does not support exporting data."));

            return accountingDocument;
        }

        /// <summary>
        /// This function gets hardcoded information for the sell units since Ellanor does not have a built in way to get this data.
        /// </summary>
        /// <returns>Return a hardcoded list of sell units.</returns>
        public override ESDocumentSellUnit getSellUnits()
        {
            // Starts with an empty record array; it is replaced by the success document built at
            // the end.
            ESDocumentSellUnit accountingDocument = new ESDocumentSellUnit(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Sell Units", 5, ""), new ESDRecordSellUnit[] { });

            List<ESDRecordSellUnit> adaptorRecords = new List<ESDRecordSellUnit>();
            Dictionary<string, string> configs = new Dictionary<string, string>();

            // The base unit, EA, has key "1" and base quantity 1. The other units link to it
            // through keySellUnitParentID.
            ESDRecordSellUnit ua = new ESDRecordSellUnit();
            ua.keySellUnitID = "1";
            ua.sellUnitCode = "EA";
            ua.sellUnitLabel = "EACH";
            ua.isBaseUnit = "Y";
            ua.baseQuantity = 1;
            adaptorRecords.Add(ua);

            // PK names "1" as its parent, making it a child of EA. The parent key is a string and
            // must match keySellUnitID exactly for the link to resolve.
            ua = new ESDRecordSellUnit();
            ua.keySellUnitID = "2";
            ua.sellUnitCode = "PK";
            ua.sellUnitLabel = "PACK";
            ua.isBaseUnit = "N";
            ua.keySellUnitParentID = "1";
            adaptorRecords.Add(ua);

            // CN names "2" as its parent, so the units form the chain EA, then PK, then CN.
            ua = new ESDRecordSellUnit();
            ua.keySellUnitID = "3";
            ua.sellUnitCode = "CN";
            ua.sellUnitLabel = "Container";
            ua.isBaseUnit = "N";
            ua.keySellUnitParentID = "2";
            adaptorRecords.Add(ua);

            // The "dataFields" list is fixed text here, not generated from a field map as in
            // getSupplierAccountAddresses.
            configs.Add("dataFields", "keySellUnitID,sellUnitCode,sellUnitLabel,isBaseUnit,keySellUnitParentID");

            // Built directly with RESULT_SUCCESS and message code 1, because no data source is
            // read and nothing can fail.
            accountingDocument = new ESDocumentSellUnit(WebResultConstants.RESULT_SUCCESS, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Sell Units", 1, ""), adaptorRecords.ToArray(), configs);

            return accountingDocument;
        }

        /// <summary>
        /// Exporting makers is not supported by this adaptor.
        /// </summary>
        /// <returns>Returns a document stating that the export is not supported.</returns>
        public override ESDocumentMaker getMakers()
        {
            ESDocumentMaker accountingDocument = new ESDocumentMaker(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Makers", 5, ""), new ESDRecordMaker[] { });

            // The returned document replaces the first one. It has an empty record array and
            // RESULT_ERROR_UNKNOWN status, so callers do not treat it as a successful export.
            accountingDocument = new ESDocumentMaker(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Makers", 1, "Adaptor does not support exporting data."), new ESDRecordMaker[] { });

            return accountingDocument;
        }

        /// <summary>
        /// Exporting maker models is not supported by this adaptor.
        /// </summary>
        /// <returns>Returns a document stating that the export is not supported.</returns>
        public override ESDocumentMakerModel getMakerModels()
        {
            ESDocumentMakerModel accountingDocument = new ESDocumentMakerModel(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Maker Models", 5, ""), new ESDRecordMakerModel[] { });

            // Same pattern as getMakers: an empty array, a non-success status, and the
            // not-supported text under message code 1.
            accountingDocument = new ESDocumentMakerModel(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Maker Models", 1, "Adaptor does not support exporting data."), new ESDRecordMakerModel[] { });
            
            return accountingDocument;
        }

        /// <summary>
        /// Exporting maker model mappings is not supported by this adaptor.
        /// </summary>
        /// <returns>Returns a document stating that the export is not supported.</returns>
        public override ESDocumentMakerModelMapping getMakerModelMappings()
        {
            ESDocumentMakerModelMapping accountingDocument = new ESDocumentMakerModelMapping(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Maker Model Mappings", 5, ""), new ESDRecordMakerModelMapping[] { });

            // Returns no mappings and keeps a non-success status, so nothing is exported for this
            // data type.
            accountingDocument = new ESDocumentMakerModelMapping(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Maker Model Mappings", 1, "Adaptor does not support exporting data."), new ESDRecordMakerModelMapping[] { });
            
            return accountingDocument;
        }


        /// <summary>
        /// Exporting general ledger accounts is not supported by this adaptor.
        /// </summary>
        /// <returns>Returns a document stating that the export is not supported.</returns>
        public override ESDocumentGeneralLedgerAccount getGeneralLedgerAccounts()
        {
            ESDocumentGeneralLedgerAccount accountingDocument = new ESDocumentGeneralLedgerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "General Ledger Accounts", 5, ""), new ESDRecordGeneralLedgerAccount[] { });

            // General ledger accounts are never read; the document always holds an empty array.
            accountingDocument = new ESDocumentGeneralLedgerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "General Ledger Accounts", 1, "Adaptor does not support exporting data."), new ESDRecordGeneralLedgerAccount[] { });

            return accountingDocument;
        }

        /// <summary>
        /// Exporting currency exchange rates is not supported by this adaptor.
        /// </summary>
        /// <returns>Returns a document stating that the export is not supported.</returns>
        public override ESDocumentCurrencyExchangeRate getCurrencyExchangeRates()
        {
            ESDocumentCurrencyExchangeRate accountingDocument = new ESDocumentCurrencyExchangeRate(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Currency Exchange Rates", 5, ""), new ESDRecordCurrencyExchangeRate[] { });

            // No exchange rates are read; callers get an empty array with a non-success status.
            accountingDocument = new ESDocumentCurrencyExchangeRate(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Currency Exchange Rates", 1, "Adaptor does not support exporting data."), new ESDRecordCurrencyExchangeRate[] { });

            return accountingDocument;
        }

        /// <summary>
        /// Exporting sales orders is not supported by this adaptor.
        /// </summary>
        /// <returns>Returns a document stating that the export is not supported.</returns>
        public override ESDocumentOrderSale getOrderSales(int ecommerceSystemID)
        {
            ESDocumentOrderSale accountingDocument = new ESDocumentOrderSale(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Sales Orders", 5, ""), new ESDRecordOrderSale[] { });

            // ecommerceSystemID is not used; every call gets the same not-supported document.
            accountingDocument = new ESDocumentOrderSale(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Sales Orders", 1, "Adaptor does not support exporting data."), new ESDRecordOrderSale[] { });

            return accountingDocument;
        }

        /// <summary>
        /// Reads the organisation's number, name and registration number for the configured company
        /// code and returns them as a single customer account record. On success the document has
        /// at most one record.
        /// </summary>
        public ESDocumentCustomerAccount getOrganisationDetails()
        {
            // Logged at debug level before any data source access, so the request shows in the log
            // even if the connection fails.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get the organisation details in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            // Failure messages here are free text rather than setDataExportMessage codes; each
            // catch below replaces this default.
            ESDocumentCustomerAccount document = new ESDocumentCustomerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to get the organisation details from the accounting system. Please inform us of this issue.");

            bool recordsLoaded = false;

            List<ESDRecordCustomerAccount> accountingRecords = new List<ESDRecordCustomerAccount>();
            ESDRecordCustomerAccount record = null;

            // If the property is null, the query parameter is bound to "" instead.
            string companyAccountingCode = properties.getAdaptorProperty("CompanyAccountingCode");
            // "?" is an ODBC positional placeholder, so the value is bound by position, not by the
            // name given when the parameter is added.
            string statementString = "SELECT " +
                                            "COMP_NO, " +
                                            "COMP_NAME, " +
                                            "COMP_REGO " +
                                     "FROM COMPANY_CONTROL_FILE " +
                                     "WHERE COMP_NO = ?";

            try
            {
                // Built from the DSN, user and password properties, which are the same three
                // values getAdaptorStatus passes to the connection test.
                string connectionString = "dsn=" + properties.getAdaptorProperty("DataSourceName") + ";UID=" + properties.getAdaptorProperty("DataSourceUser") + ";PWD=" + properties.getAdaptorProperty("DataSourcePass");

                OdbcConnection connection = new OdbcConnection(connectionString);
                OdbcCommand command = new OdbcCommand(statementString, connection);
                // Binding the company code as a parameter keeps its text out of the SQL string.
                command.Parameters.AddWithValue("COMP_NO", companyAccountingCode ?? "");

                connection.Open();

                try
                {
                    OdbcDataReader reader = command.ExecuteReader();

                    // Only the first returned row is read. If no row matches, the list stays
                    // empty, yet recordsLoaded is still set, so the result is success with zero
                    // records.
                    if (reader.Read())
                    {
                        record = new ESDRecordCustomerAccount();
                        // COMP_NO is used as both the account code and the key. Values are not
                        // trimmed, unlike the supplier address export, and a DBNull column's
                        // ToString gives "".
                        record.customerAccountCode = reader["COMP_NO"].ToString();
                        record.keyCustomerAccountID = reader["COMP_NO"].ToString();
                        record.orgName = reader["COMP_NAME"].ToString();
                        // The registration number becomes a one-element array, with "" when the
                        // column is null.
                        record.authorityNumbers = new string[] { reader["COMP_REGO"].ToString() };

                        accountingRecords.Add(record);
                    }

                    // Reached even when no row matched, which is why an empty result still counts
                    // as loaded.
                    recordsLoaded = true;

                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Organisation detail data obtained from " + CONNECTOR_EXTERNAL_NAME + " data source.", statementString, MessageLogEvent.DEBUG);
                }
                catch (Exception e)
                {
                    // The exception text goes only to the error log; the document gets generic
                    // guidance and a data source processing status.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain organisation detail data from " + CONNECTOR_EXTERNAL_NAME + " data source.", e.Message, MessageLogEvent.ERROR);
                    document.message = "An error occurred whilst trying to obtain organisation detail data from " + CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                    document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                // Runs after either outcome of the inner try. A failure here is caught by the
                // outer handler.
                connection.Close();
            }
            catch (Exception e)
            {
                // This handler covers both failure to open and failure to close, and sets the
                // connection-missing status.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_INTERNAL_NAME + " datasource or close its connection.", e.Message, MessageLogEvent.ERROR);
                document.message = "The organisation detail data could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
            }

            if (recordsLoaded == true)
            {
                document.dataRecords = accountingRecords.ToArray();
                // configs is left null here, unlike the supplier address export, which sets a
                // "dataFields" entry.
                document.configs = null;
                document.resultStatus = WebResultConstants.RESULT_SUCCESS;
                // Replaces whatever message an earlier stage set, so a successful read always
                // reports the same text.
                document.message = "Data successfully obtained.";
            }

            return document;
        }

        /// <summary>
        /// Turns millisecond Unix timestamps into a date condition on the given column, with
        /// inclusive bounds at both ends. A value of 0 means that bound is open; both 0 gives an
        /// empty string.
        /// </summary>
        public static string setAccountingRecordDateClause(long beginDate, long endDate, string columnName)
        {
            string dateClause = "";

            // The Unix epoch in UTC; each timestamp is added to it as milliseconds.
            DateTime microsoftDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Branches are tested in order, so when both bounds are set the range form wins over
            // the single-bound forms.
            if (beginDate != 0 && endDate != 0)
            {
                // The time of day is dropped after conversion to the machine's local zone. For
                // example, 86400000 is 1970-01-02 00:00 UTC, which formats as '1970-01-02' in a
                // UTC+10 zone but as '1970-01-01' in a UTC-5 zone.
                dateClause = " AND " + columnName + " >= '" + microsoftDate.AddMilliseconds(beginDate).ToLocalTime().ToString("yyyy-MM-dd") + "' AND " + columnName + " <='" + microsoftDate.AddMilliseconds(endDate).ToLocalTime().ToString("yyyy-MM-dd") + "'";
            }
            else if (beginDate != 0)
            {
                // Only a lower bound: for beginDate 86400000 in UTC this gives " AND col >=
                // '1970-01-02'".
                dateClause = " AND " + columnName + " >= '" + microsoftDate.AddMilliseconds(beginDate).ToLocalTime().ToString("yyyy-MM-dd") + "'";
            }
            else if (endDate != 0)
            {
                // Only an upper bound, applied when beginDate is 0.
                dateClause = " AND " + columnName + " <= '" + microsoftDate.AddMilliseconds(endDate).ToLocalTime().ToString("yyyy-MM-dd") + "'";
            }

            // Every non-empty clause starts with " AND ", so callers must append it to a query
            // that already has a WHERE condition.
            return dateClause;
        }

        #endregion

        /// <summary>
        /// This function loads the adaptor properties to be used.
        /// </summary>
        /// <param name="adaptorDataMappings">The list of data mappings to be loaded by the adaptor.</param>
        /// <returns>Returns whether the properties and the data exports loaded successfully.</returns>
        public override bool loadAdaptorProperties(Dictionary<string, AdaptorDataMapping> adaptorDataMappings)
        {
            // A new properties object replaces any earlier one on each call, then loads its values
            // for connectorAdaptorID.
            properties = new AdaptorPropertiesEllanor29();
            bool loadResult = properties.loadAdaptorProperties(connectorAdaptorID);
            //Load in the various data processor:
            bool dataMappingsLoaded = false;
            try
            {
                // A null argument leaves dataMappingsLoaded false and keeps any earlier mapping
                // list, so the method returns false.
                if (adaptorDataMappings != null)
                {
                    // The caller's dictionary is stored by reference, so later changes through
                    // reloadAdaptorDataMapping modify that same dictionary.
                    adaptorDataMappingList = adaptorDataMappings;
                    dataMappingsLoaded = true;
                }
            }
            catch (Exception e)
            {
                // An exception is logged rather than thrown, and the method then returns false.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error whilst loading adaptor exports and imports.", e.Message, MessageLogEvent.ERROR);
            }
            //Finish the loading of properties:
            if (loadResult == true && dataMappingsLoaded == true)
                return true;
            else
                return false;
        }


        /// <summary>
        /// This function reloads the adaptor data mapping in the specified spot.
        /// </summary>
        /// <param name="dataMappingName">The name of the data mapping being reloaded.</param>
        /// <param name="dataMapping">The adaptor data mapping object to be loaded.</param>
        /// <returns>Returns whether the data mapping was loaded successfully.</returns>
        public override bool reloadAdaptorDataMapping(string dataMappingName, AdaptorDataMapping dataMapping)
        {
            // The list exists only after loadAdaptorProperties has stored one; before that,
            // nothing is written and false is returned.
            if (adaptorDataMappingList != null)
            {
                // The indexer adds a new name or replaces an existing one. The next export that
                // looks up this name uses the new mapping.
                adaptorDataMappingList[dataMappingName] = dataMapping;
                return true;
            }

            return false;
        }

        /// <summary>
        /// This function gets an adaptor property.
        /// </summary>
        /// <param name="propertyName">The name of the property to be found in the list of properties.</param>
        /// <returns>The property looked for.</returns>
        public override string getAdaptorProperty(string propertyName)
        {
            // Before loadAdaptorProperties has run, every property reads as "".
            if (properties != null)
                return properties.getAdaptorProperty(propertyName);
            return "";
        }

        /// <summary>
        /// Tests the connection to the accounting system with the stored DSN, user and password. A
        /// failed test keeps the status returned by the test but replaces its message with generic
        /// guidance.
        /// </summary>
        public override WebResult getAdaptorStatus()
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to adaptor status.", "", MessageLogEvent.DEBUG);

            // Reads the properties object directly, so loadAdaptorProperties must already have
            // run.
            WebResult result = AdaptorEllanor29.testAccountingSystemConnection(properties.getAdaptorProperty("DataSourceName"), properties.getAdaptorProperty("DataSourceUser"), properties.getAdaptorProperty("DataSourcePass"));
            if (result.resultStatus != WebResultConstants.RESULT_SUCCESS)
            {
                // The original failure text is logged at DEBUG level before it is overwritten, so
                // it can be found only in the log.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error occurred whilst accounting status was being checked.", result.message, MessageLogEvent.DEBUG);
                result.message = "Unable to connect to the accounting system, please check your accounting system and ensure it has been set up in the connector correctly.";
            }

            // On success the test's own result, including its message, is returned unchanged.
            return result;
        }
    }
}
