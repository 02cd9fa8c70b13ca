/*
 * Exports surcharges, payment types, purchasers, supplier accounts, supplier account addresses,
 * supplier account contacts and a single supplier account enquiry record. Each method picks its
 * data source reader from the adaptor's configured data mappings. Each method looks up a mapping
 * under a fixed key in adaptorDataMappingList (the enquiry does so only for ORDER_PURCHASE
 * records) and switches on the mapping's data source type. It then hands this adaptor and the
 * mapping to a static reader for CSV, MSSQL Server, ODBC or SQLite, to a generic HTTP requester
 * for ESD documents, or to a JSON web service exporter. The JSON web service path needs a fixed
 * order of calls: open a data source session, pass its ID to the exporter, then destroy the
 * session. When there is no mapping, no data source or an unrecognised type, the pre-built error
 * document is returned, marked as a connector configuration error.
 */
using System.Web;
using EcommerceStandardsDocuments;
using ConnectorLibrary;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AdaptorGeneric1
{
    public partial class AdaptorGeneric1 : Adaptor
    {
        /// <summary>
        /// Returns the surcharge document built by whichever reader matches the data source of the
        /// exportsurcharge mapping, or the default document flagged as a configuration error when
        /// no reader applies.
        /// </summary>
        public override ESDocumentSurcharge getSurcharges()
        {
            // Starts from an error document with RESULT_ERROR_UNKNOWN, message code 5 and an empty
            // record array. The caller receives it unchanged if the JSON web service session
            // cannot be opened, and the configuration-error branch at the end amends it when no
            // reader runs.
            ESDocumentSurcharge response = new ESDocumentSurcharge(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Surcharges", 5, ""), new ESDRecordSurcharge[] { }, null);

            // Set to true only inside a recognised switch case. It alone decides whether the
            // configuration-error branch below runs, whatever status the reader returned.
            bool bValidDataSource = false;
            AdaptorDataMapping adm = null;
            // Assigned only by createDataSourceSession in the JSON web service case. The other
            // cases never use it.
            string dataSourceSessionID = "";


            // A missing key leaves adm null, which skips the whole switch and ends as a
            // configuration error.
            if (adaptorDataMappingList.ContainsKey("exportsurcharge"))
            {
                // The stored value is cast to AdaptorDataMapping before use. A value of another
                // type under this key would make the cast throw instead of falling back to the
                // error document.
                adm = (AdaptorDataMapping)adaptorDataMappingList["exportsurcharge"];
            }


            if (adm != null)
            {
                // A mapping without a data source is handled exactly like a missing mapping.
                if (adm.adaptorDataSource != null)
                {
                    // Any dataSourceTypeID outside the six cases below matches nothing, so
                    // bValidDataSource stays false.
                    switch (adm.adaptorDataSource.dataSourceTypeID)
                    {
                        case (int)AdaptorDataSource.DataSourceTypes.CSV:
                            bValidDataSource = true;
                            // The CSV reader builds the whole response document, replacing the
                            // default one, including its status and message.
                            response = AdaptorDataSourceTypeCSV.getSurcharges(this, adm);
                            break;

                        case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                            bValidDataSource = true;

                            string httpErrorMessage = "";
                            int messageAction = 3;

                            // The default response is handed to the requester, and the document it
                            // returns is the one used from here on.
                            AdaptorDataSourceTypeESDocument<ESDocumentSurcharge> httpRequest = new AdaptorDataSourceTypeESDocument<ESDocumentSurcharge>(response);
                            // The out parameters give back a message text for the caller and a
                            // messageAction value that decides the logging below.
                            response = httpRequest.requestESDocumentOverHTTP(this, adm, "Surcharges", out httpErrorMessage, out messageAction);

                            // The requester's message overwrites whatever message the returned
                            // document carried.
                            response.message = httpErrorMessage;
                            // The version is forced to 1.5 on whatever document the HTTP source
                            // returned.
                            response.version = 1.5m;
                            // The count comes from the records actually received. For example, 12
                            // records give 12, and a null record array gives 0 instead of
                            // throwing.
                            response.totalDataRecords = (response.dataRecords != null) ? response.dataRecords.Length : 0;

                            // A debug success entry with the record count is written only when
                            // messageAction is 1. Any other value logs nothing here.
                            if (messageAction == 1)
                            {
                                httpRequest.logConnectorMessage("Surcharges", AdaptorDataSourceTypeESDocument<ESDocumentSurcharge>.MESSAGE_TYPE_REQUEST_SUCCESS, "", messageAction, response.totalDataRecords, MessageLogEvent.DEBUG);
                            }

                            break;

                        case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
                            bValidDataSource = true;
                            // The SQL Server reader receives this adaptor and the mapping and
                            // returns the complete document.
                            response = AdaptorDataSourceTypeMSSQLServer.getSurcharges(this, adm);
                            break;

                        case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                            bValidDataSource = true;
                            // The ODBC reader works the same way as the SQL Server one, with this
                            // adaptor and the mapping.
                            response = AdaptorDataSourceTypeODBC.getSurcharges(this, adm);
                            break;

                        case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
                            bValidDataSource = true;

                            // Opens a session whose ID must be passed to the exporter and released
                            // afterwards.
                            ESDocument dataSourceSessionStatus = createDataSourceSession(out dataSourceSessionID);

                            // If the session fails, the untouched default document
                            // (RESULT_ERROR_UNKNOWN, message code 5) is returned at once. This
                            // bypasses the configuration-error branch, and there is no session to
                            // destroy.
                            if (dataSourceSessionStatus.resultStatus != WebResultConstants.RESULT_SUCCESS)
                            {
                                return response;
                            }

                            // The exporter runs inside the session just opened, identified by
                            // dataSourceSessionID.
                            response = AdaptorDataSourceTypeWSJSONDataExporter.getSurcharges(this, adm, dataSourceSessionID);

                            // Releases the session after the exporter returns. It is reached only
                            // if the exporter call completes normally.
                            destroyDataSourceSession(dataSourceSessionID);
                            break;

                        case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                            bValidDataSource = true;
                            // The SQLite reader takes this adaptor and the mapping and returns the
                            // complete document.
                            response = AdaptorDataSourceTypeSQLiteDB.getSurcharges(this, adm);
                            break;

                    }
                }
            }

            // Reached when there is no mapping, no data source or no recognised type. The message
            // changes from code 5 to code 6 and the status to
            // RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION, while the empty record array from
            // the default is kept.
            if (bValidDataSource == false)
            {
                response.message = Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Surcharges", 6, "");
                response.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Whatever a reader returned is passed through as is. Only the HTTP ESD case adjusts
            // message, version and count on the way.
            return response;
        }



        /// <summary>
        /// Exports payment types through the mapping stored under exportpaymenttype, following the
        /// same lookup, dispatch and fallback rules as getSurcharges.
        /// </summary>
        public override ESDocumentPaymentType getPaymentTypes()
        {
            // The default document, with RESULT_ERROR_UNKNOWN, message code 5 and no records, is
            // what a failed JSON web service session returns unchanged.
            ESDocumentPaymentType response = new ESDocumentPaymentType(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Payment Types", 5, ""), new ESDRecordPaymentType[] { }, null);

            bool bValidDataSource = false;
            AdaptorDataMapping adm = null;
            string dataSourceSessionID = "";


            // Without this key adm stays null and the result is a configuration error.
            if (adaptorDataMappingList.ContainsKey("exportpaymenttype"))
            {
                adm = (AdaptorDataMapping)adaptorDataMappingList["exportpaymenttype"];
            }


            if (adm != null)
            {
                if (adm.adaptorDataSource != null)
                {
                    // Six data source types are recognised. Any other ID leaves bValidDataSource
                    // false.
                    switch (adm.adaptorDataSource.dataSourceTypeID)
                    {
                        case (int)AdaptorDataSource.DataSourceTypes.CSV:
                            bValidDataSource = true;
                            response = AdaptorDataSourceTypeCSV.getPaymentTypes(this, adm);
                            break;

                        case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                            bValidDataSource = true;

                            string httpErrorMessage = "";
                            int messageAction = 3;

                            AdaptorDataSourceTypeESDocument<ESDocumentPaymentType> httpRequest = new AdaptorDataSourceTypeESDocument<ESDocumentPaymentType>(response);
                            // The requester returns the document to use. Its message is then
                            // replaced by httpErrorMessage, and the version is fixed at 1.5.
                            response = httpRequest.requestESDocumentOverHTTP(this, adm, "Payment Types", out httpErrorMessage, out messageAction);

                            response.message = httpErrorMessage;
                            response.version = 1.5m;
                            // A null record array counts as 0 records. Otherwise the count is the
                            // array length.
                            response.totalDataRecords = (response.dataRecords != null) ? response.dataRecords.Length : 0;

                            // Only messageAction 1 produces the debug success log entry.
                            if (messageAction == 1)
                            {
                                httpRequest.logConnectorMessage("Payment Types", AdaptorDataSourceTypeESDocument<ESDocumentPaymentType>.MESSAGE_TYPE_REQUEST_SUCCESS, "", messageAction, response.totalDataRecords, MessageLogEvent.DEBUG);
                            }

                            break;

                        case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
                            bValidDataSource = true;
                            response = AdaptorDataSourceTypeMSSQLServer.getPaymentTypes(this, adm);
                            break;

                        case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                            bValidDataSource = true;
                            response = AdaptorDataSourceTypeODBC.getPaymentTypes(this, adm);
                            break;

                        case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
                            bValidDataSource = true;

                            // The session ID from this call must reach both the exporter and
                            // destroyDataSourceSession.
                            ESDocument dataSourceSessionStatus = createDataSourceSession(out dataSourceSessionID);

                            // On session failure the default document is returned directly, so the
                            // status stays RESULT_ERROR_UNKNOWN rather than the configuration
                            // error.
                            if (dataSourceSessionStatus.resultStatus != WebResultConstants.RESULT_SUCCESS)
                            {
                                return response;
                            }

                            response = AdaptorDataSourceTypeWSJSONDataExporter.getPaymentTypes(this, adm, dataSourceSessionID);

                            // The session is released only after the exporter has returned its
                            // document.
                            destroyDataSourceSession(dataSourceSessionID);
                            break;

                        case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                            bValidDataSource = true;
                            response = AdaptorDataSourceTypeSQLiteDB.getPaymentTypes(this, adm);
                            break;

                    }
                }
            }

            // No reader ran, so the default document is relabelled with message code 6 and the
            // incorrect-configuration status.
            if (bValidDataSource == false)
            {
                response.message = Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Payment Types", 6, "");
                response.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            return response;
        }




        /// <summary>
        /// Exports purchasers from the data source of the exportpurchaser mapping, using the same
        /// per-type dispatch and fallback as the other list exports here.
        /// </summary>
        public override ESDocumentPurchaser getPurchasers()
        {
            // The empty ESDRecordPurchaser array keeps dataRecords non-null in the fallback and
            // configuration-error results.
            ESDocumentPurchaser response = new ESDocumentPurchaser(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Purchasers", 5, ""), new ESDRecordPurchaser[] { }, null);

            bool bValidDataSource = false;
            AdaptorDataMapping adm = null;
            string dataSourceSessionID = "";


            // The lookup key is fixed. No mapping under it means a configuration error.
            if (adaptorDataMappingList.ContainsKey("exportpurchaser"))
            {
                adm = (AdaptorDataMapping)adaptorDataMappingList["exportpurchaser"];
            }


            if (adm != null)
            {
                if (adm.adaptorDataSource != null)
                {
                    // Each recognised case sets bValidDataSource before calling its reader, so
                    // even a failing reader avoids the configuration-error label.
                    switch (adm.adaptorDataSource.dataSourceTypeID)
                    {
                        case (int)AdaptorDataSource.DataSourceTypes.CSV:
                            bValidDataSource = true;
                            response = AdaptorDataSourceTypeCSV.getPurchasers(this, adm);
                            break;

                        case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                            bValidDataSource = true;

                            string httpErrorMessage = "";
                            int messageAction = 3;

                            AdaptorDataSourceTypeESDocument<ESDocumentPurchaser> httpRequest = new AdaptorDataSourceTypeESDocument<ESDocumentPurchaser>(response);
                            // The requester's returned document replaces the default one, and its
                            // message, version and count are then overwritten.
                            response = httpRequest.requestESDocumentOverHTTP(this, adm, "Purchasers", out httpErrorMessage, out messageAction);

                            response.message = httpErrorMessage;
                            response.version = 1.5m;
                            // The record count is recomputed here rather than trusted from the
                            // source, with 0 for a null array.
                            response.totalDataRecords = (response.dataRecords != null) ? response.dataRecords.Length : 0;

                            if (messageAction == 1)
                            {
                                httpRequest.logConnectorMessage("Purchasers", AdaptorDataSourceTypeESDocument<ESDocumentPurchaser>.MESSAGE_TYPE_REQUEST_SUCCESS, "", messageAction, response.totalDataRecords, MessageLogEvent.DEBUG);
                            }

                            break;

                        case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
                            bValidDataSource = true;
                            response = AdaptorDataSourceTypeMSSQLServer.getPurchasers(this, adm);
                            break;

                        case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                            bValidDataSource = true;
                            response = AdaptorDataSourceTypeODBC.getPurchasers(this, adm);
                            break;

                        case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
                            bValidDataSource = true;

                            // The session must exist before the exporter call. Its ID travels in
                            // dataSourceSessionID.
                            ESDocument dataSourceSessionStatus = createDataSourceSession(out dataSourceSessionID);

                            // Returns the untouched default document when the session result is
                            // anything but RESULT_SUCCESS.
                            if (dataSourceSessionStatus.resultStatus != WebResultConstants.RESULT_SUCCESS)
                            {
                                return response;
                            }

                            response = AdaptorDataSourceTypeWSJSONDataExporter.getPurchasers(this, adm, dataSourceSessionID);

                            // Ends the session opened above once the purchasers have been fetched.
                            destroyDataSourceSession(dataSourceSessionID);
                            break;

                        case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                            bValidDataSource = true;
                            response = AdaptorDataSourceTypeSQLiteDB.getPurchasers(this, adm);
                            break;

                    }
                }
            }

            // Marks the default document as a connector configuration error with message code 6.
            if (bValidDataSource == false)
            {
                response.message = Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Purchasers", 6, "");
                response.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            return response;
        }





        /// <summary>
        /// Exports supplier accounts from the data source of the exportsupplieraccount mapping,
        /// with the same dispatch and error handling as getSurcharges.
        /// </summary>
        public override ESDocumentSupplierAccount getSupplierAccounts()
        {
            // The default is an unknown-error document with message code 5 and an empty
            // ESDRecordSupplierAccount array.
            ESDocumentSupplierAccount response = new ESDocumentSupplierAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", 5, ""), new ESDRecordSupplierAccount[] { }, null);

            bool bValidDataSource = false;
            AdaptorDataMapping adm = null;
            string dataSourceSessionID = "";


            // A missing exportsupplieraccount key leaves adm null, so the method ends in the
            // configuration-error branch.
            if (adaptorDataMappingList.ContainsKey("exportsupplieraccount"))
            {
                adm = (AdaptorDataMapping)adaptorDataMappingList["exportsupplieraccount"];
            }



            if (adm != null)
            {
                if (adm.adaptorDataSource != null)
                {
                    // The switch selects the reader by the mapping's data source type. Unmatched
                    // types fall through silently.
                    switch (adm.adaptorDataSource.dataSourceTypeID)
                    {
                        case (int)AdaptorDataSource.DataSourceTypes.CSV:
                            bValidDataSource = true;
                            response = AdaptorDataSourceTypeCSV.getSupplierAccounts(this, adm);
                            break;

                        case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                            bValidDataSource = true;

                            string httpErrorMessage = "";
                            int messageAction = 3;

                            AdaptorDataSourceTypeESDocument<ESDocumentSupplierAccount> httpRequest = new AdaptorDataSourceTypeESDocument<ESDocumentSupplierAccount>(response);
                            // The data name passed to the requester is also the name used in its
                            // success log entry.
                            response = httpRequest.requestESDocumentOverHTTP(this, adm, "Supplier Accounts", out httpErrorMessage, out messageAction);

                            response.message = httpErrorMessage;
                            response.version = 1.5m;
                            // For example, 40 returned accounts set totalDataRecords to 40, and a
                            // null array sets it to 0.
                            response.totalDataRecords = (response.dataRecords != null) ? response.dataRecords.Length : 0;

                            if (messageAction == 1)
                            {
                                httpRequest.logConnectorMessage("Supplier Accounts", AdaptorDataSourceTypeESDocument<ESDocumentSupplierAccount>.MESSAGE_TYPE_REQUEST_SUCCESS, "", messageAction, response.totalDataRecords, MessageLogEvent.DEBUG);
                            }

                            break;

                        case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
                            bValidDataSource = true;
                            response = AdaptorDataSourceTypeMSSQLServer.getSupplierAccounts(this, adm);
                            break;

                        case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                            bValidDataSource = true;
                            response = AdaptorDataSourceTypeODBC.getSupplierAccounts(this, adm);
                            break;

                        case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
                            bValidDataSource = true;

                            // The session opened here is used by the exporter and then destroyed.
                            ESDocument dataSourceSessionStatus = createDataSourceSession(out dataSourceSessionID);

                            // A failed session returns the default document without running the
                            // exporter.
                            if (dataSourceSessionStatus.resultStatus != WebResultConstants.RESULT_SUCCESS)
                            {
                                return response;
                            }

                            response = AdaptorDataSourceTypeWSJSONDataExporter.getSupplierAccounts(this, adm, dataSourceSessionID);

                            // Releases the session after the supplier accounts are exported.
                            destroyDataSourceSession(dataSourceSessionID);
                            break;

                        case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                            bValidDataSource = true;
                            response = AdaptorDataSourceTypeSQLiteDB.getSupplierAccounts(this, adm);
                            break;

                    }
                }
            }

            // Relabels the default document as an incorrect-configuration error when no reader
            // ran.
            if (bValidDataSource == false)
            {
                response.message = Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", 6, "");
                response.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }


            return response;
        }



        /// <summary>
        /// Exports supplier account addresses using the exportsupplieraccountaddress mapping and
        /// the same per-source dispatch as the other list exports.
        /// </summary>
        public override ESDocumentSupplierAccountAddress getSupplierAccountAddresses()
        {
            // The default document carries message code 5, RESULT_ERROR_UNKNOWN and an empty
            // ESDRecordSupplierAccountAddress array.
            ESDocumentSupplierAccountAddress response = new ESDocumentSupplierAccountAddress(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 5, ""), new ESDRecordSupplierAccountAddress[] { }, null);

            bool bValidDataSource = false;
            AdaptorDataMapping adm = null;
            string dataSourceSessionID = "";


            // Without this key the method returns a configuration error.
            if (adaptorDataMappingList.ContainsKey("exportsupplieraccountaddress"))
            {
                adm = (AdaptorDataMapping)adaptorDataMappingList["exportsupplieraccountaddress"];
            }



            if (adm != null)
            {
                if (adm.adaptorDataSource != null)
                {
                    // Any unrecognised data source type leaves the default document to be
                    // relabelled below.
                    switch (adm.adaptorDataSource.dataSourceTypeID)
                    {
                        case (int)AdaptorDataSource.DataSourceTypes.CSV:
                            bValidDataSource = true;
                            response = AdaptorDataSourceTypeCSV.getSupplierAccountAddresses(this, adm);
                            break;

                        case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                            bValidDataSource = true;

                            string httpErrorMessage = "";
                            int messageAction = 3;

                            AdaptorDataSourceTypeESDocument<ESDocumentSupplierAccountAddress> httpRequest = new AdaptorDataSourceTypeESDocument<ESDocumentSupplierAccountAddress>(response);
                            // The returned document becomes the response, and message, version 1.5
                            // and the record count are then set on it.
                            response = httpRequest.requestESDocumentOverHTTP(this, adm, "Supplier Account Addresses", out httpErrorMessage, out messageAction);

                            response.message = httpErrorMessage;
                            response.version = 1.5m;
                            response.totalDataRecords = (response.dataRecords != null) ? response.dataRecords.Length : 0;

                            // Success is logged at debug level only for messageAction 1.
                            if (messageAction == 1)
                            {
                                httpRequest.logConnectorMessage("Supplier Account Addresses", AdaptorDataSourceTypeESDocument<ESDocumentSupplierAccountAddress>.MESSAGE_TYPE_REQUEST_SUCCESS, "", messageAction, response.totalDataRecords, MessageLogEvent.DEBUG);
                            }

                            break;

                        case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
                            bValidDataSource = true;
                            response = AdaptorDataSourceTypeMSSQLServer.getSupplierAccountAddresses(this, adm);
                            break;

                        case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                            bValidDataSource = true;
                            response = AdaptorDataSourceTypeODBC.getSupplierAccountAddresses(this, adm);
                            break;

                        case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
                            bValidDataSource = true;

                            // Opens the session the exporter needs. Its ID is written to
                            // dataSourceSessionID.
                            ESDocument dataSourceSessionStatus = createDataSourceSession(out dataSourceSessionID);

                            // On failure, the default unknown-error document is returned
                            // immediately.
                            if (dataSourceSessionStatus.resultStatus != WebResultConstants.RESULT_SUCCESS)
                            {
                                return response;
                            }

                            response = AdaptorDataSourceTypeWSJSONDataExporter.getSupplierAccountAddresses(this, adm, dataSourceSessionID);

                            // Ends the session after the export call returns.
                            destroyDataSourceSession(dataSourceSessionID);
                            break;

                        case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                            bValidDataSource = true;
                            response = AdaptorDataSourceTypeSQLiteDB.getSupplierAccountAddresses(this, adm);
                            break;
                    }
                }
            }

            // No mapping, no data source or an unknown type ends here with message code 6.
            if (bValidDataSource == false)
            {
                response.message = Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 6, "");
                response.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            return response;
        }



        /// <summary>
        /// Exports supplier account contacts from the exportsupplieraccountcontact mapping. The
        /// records are ESDRecordContact entries rather than a supplier-specific record type.
        /// </summary>
        public override ESDocumentSupplierAccountContact getSupplierAccountContacts()
        {
            // The default document holds an empty ESDRecordContact array, message code 5 and
            // RESULT_ERROR_UNKNOWN.
            ESDocumentSupplierAccountContact response = new ESDocumentSupplierAccountContact(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Contacts", 5, ""), new ESDRecordContact[] { }, null);

            bool bValidDataSource = false;
            AdaptorDataMapping adm = null;
            string dataSourceSessionID = "";


            // A missing exportsupplieraccountcontact key ends as a configuration error.
            if (adaptorDataMappingList.ContainsKey("exportsupplieraccountcontact"))
            {
                adm = (AdaptorDataMapping)adaptorDataMappingList["exportsupplieraccountcontact"];
            }



            if (adm != null)
            {
                if (adm.adaptorDataSource != null)
                {
                    // Each recognised data source type routes to a reader that builds the whole
                    // contact document.
                    switch (adm.adaptorDataSource.dataSourceTypeID)
                    {
                        case (int)AdaptorDataSource.DataSourceTypes.CSV:
                            bValidDataSource = true;
                            response = AdaptorDataSourceTypeCSV.getSupplierAccountContacts(this, adm);
                            break;

                        case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                            bValidDataSource = true;

                            string httpErrorMessage = "";
                            int messageAction = 3;

                            AdaptorDataSourceTypeESDocument<ESDocumentSupplierAccountContact> httpRequest = new AdaptorDataSourceTypeESDocument<ESDocumentSupplierAccountContact>(response);
                            // The requester receives the default document and returns the one used
                            // from here on.
                            response = httpRequest.requestESDocumentOverHTTP(this, adm, "Supplier Account Contacts", out httpErrorMessage, out messageAction);

                            response.message = httpErrorMessage;
                            response.version = 1.5m;
                            // The count is the length of the returned contact array, or 0 when it
                            // is null.
                            response.totalDataRecords = (response.dataRecords != null) ? response.dataRecords.Length : 0;

                            // The debug success entry is logged only for messageAction 1.
                            if (messageAction == 1)
                            {
                                httpRequest.logConnectorMessage("Supplier Account Contacts", AdaptorDataSourceTypeESDocument<ESDocumentSupplierAccountContact>.MESSAGE_TYPE_REQUEST_SUCCESS, "", messageAction, response.totalDataRecords, MessageLogEvent.DEBUG);
                            }

                            break;

                        case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
                            bValidDataSource = true;
                            response = AdaptorDataSourceTypeMSSQLServer.getSupplierAccountContacts(this, adm);
                            break;

                        case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                            bValidDataSource = true;
                            response = AdaptorDataSourceTypeODBC.getSupplierAccountContacts(this, adm);
                            break;

                        case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
                            bValidDataSource = true;

                            // The session must be opened before the exporter call.
                            ESDocument dataSourceSessionStatus = createDataSourceSession(out dataSourceSessionID);

                            // When the session cannot be opened, the default document is returned
                            // without relabelling.
                            if (dataSourceSessionStatus.resultStatus != WebResultConstants.RESULT_SUCCESS)
                            {
                                return response;
                            }

                            response = AdaptorDataSourceTypeWSJSONDataExporter.getSupplierAccountContacts(this, adm, dataSourceSessionID);

                            // The session is released after the contacts have been exported.
                            destroyDataSourceSession(dataSourceSessionID);
                            break;

                        case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                            bValidDataSource = true;
                            response = AdaptorDataSourceTypeSQLiteDB.getSupplierAccountContacts(this, adm);
                            break;
                    }
                }
            }

            // Relabels the default document as an incorrect-configuration error when no reader
            // ran.
            if (bValidDataSource == false)
            {
                response.message = Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Contacts", 6, "");
                response.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            return response;
        }



        /// <summary>
        /// Fetches one record of the given type for one supplier account. A header mapping and a
        /// line mapping are passed to the reader chosen by the header mapping's data source type.
        /// </summary>
        public override ESDocumentSupplierAccountEnquiry getSupplierAccountRecord(string keySupplierAccountID, string recordType, string keyRecordID)
        {
            // Unlike the list exports, this default document is built without a record array.
            ESDocumentSupplierAccountEnquiry response = new ESDocumentSupplierAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 5, ""), null);

            bool bValidDataSource = false;
            AdaptorDataMapping adm = null;
            // Holds the line-level mapping that goes to the readers together with the header
            // mapping.
            AdaptorDataMapping childAdm = null;
            string dataSourceSessionID = "";


            // The comparison is exact and case-sensitive. Any other recordType, including null,
            // leaves adm null and ends as a configuration error.
            if (recordType == "ORDER_PURCHASE")
            {
                if (adaptorDataMappingList.ContainsKey("exportsupplieraccountrecordorderpurchase"))
                {
                    adm = (AdaptorDataMapping)adaptorDataMappingList["exportsupplieraccountrecordorderpurchase"];
                }
                // The line mapping is looked up separately. If it is absent, childAdm stays null
                // and is still passed to every reader except the HTTP ESD requester.
                if (adaptorDataMappingList.ContainsKey("exportsupplieraccountrecordorderpurchaseline"))
                {
                    childAdm = (AdaptorDataMapping)adaptorDataMappingList["exportsupplieraccountrecordorderpurchaseline"];
                }
            }
            


            if (adm != null)
            {
                if (adm.adaptorDataSource != null)
                {

                    // Read once before the switch and passed to every reader except the HTTP ESD
                    // requester, which receives only its request variables.
                    string supplierAccountEnquirySetTextLinesInInstructions = this.properties.getAdaptorProperty("SupplierAccountEnquiryPOSetTextLinesInInstructions");

                    switch (adm.adaptorDataSource.dataSourceTypeID)
                    {
                        case (int)AdaptorDataSource.DataSourceTypes.CSV:
                            bValidDataSource = true;
                            response = AdaptorDataSourceTypeCSV.getSupplierAccountEnquiryRecord(this, adm, childAdm, keySupplierAccountID, recordType, keyRecordID, supplierAccountEnquirySetTextLinesInInstructions);
                            break;
                        
                        case (int)AdaptorDataSource.DataSourceTypes.HTTP_ESD:
                            bValidDataSource = true;

                            // The record keys go to the HTTP source as named variables, because
                            // the requester has no direct parameters for them.
                            JObject httpGetVariables = new JObject();
                            httpGetVariables.Add("keySupplierAccountID", keySupplierAccountID);
                            httpGetVariables.Add("recordType", recordType);
                            httpGetVariables.Add("keyRecordID", keyRecordID);
                            // No session is opened on this path, so the value sent is still the
                            // one dataSourceSessionID was initialised with.
                            httpGetVariables.Add("dataSourceSessionID", dataSourceSessionID);

                            string httpErrorMessage = "";
                            int messageAction = 3;

                            AdaptorDataSourceTypeESDocument<ESDocumentSupplierAccountEnquiry> httpRequest = new AdaptorDataSourceTypeESDocument<ESDocumentSupplierAccountEnquiry>(response);
                            // Uses the requester overload that takes the variables object. The out
                            // parameters work as in the list exports.
                            response = httpRequest.requestESDocumentOverHTTP(this, adm, "Supplier Account Enquiry", httpGetVariables, out httpErrorMessage, out messageAction);

                            response.message = httpErrorMessage;
                            // totalDataRecords is not recomputed here, so the success log reports
                            // whatever count the returned document holds.
                            response.version = 1.5m;

                            if (messageAction == 1)
                            {
                                httpRequest.logConnectorMessage("Supplier Account Enquiry", AdaptorDataSourceTypeESDocument<ESDocumentSupplierAccountEnquiry>.MESSAGE_TYPE_REQUEST_SUCCESS, "", messageAction, response.totalDataRecords, MessageLogEvent.DEBUG);
                            }

                            break;

                        case (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER:
                            bValidDataSource = true;
                            // The SQL Server reader receives both mappings, the record keys and
                            // the text-lines property.
                            response = AdaptorDataSourceTypeMSSQLServer.getSupplierAccountEnquiryRecord(this, adm, childAdm, keySupplierAccountID, recordType, keyRecordID, supplierAccountEnquirySetTextLinesInInstructions);
                            break;

                        case (int)AdaptorDataSource.DataSourceTypes.ODBC:
                            bValidDataSource = true;
                            response = AdaptorDataSourceTypeODBC.getSupplierAccountEnquiryRecord(this, adm, childAdm, keySupplierAccountID, recordType, keyRecordID, supplierAccountEnquirySetTextLinesInInstructions);
                            break;

                        case (int)AdaptorDataSource.DataSourceTypes.HTTP_WS_JSON:
                            bValidDataSource = true;

                            // The session is opened only for the JSON web service and must be
                            // destroyed after the exporter call.
                            ESDocument dataSourceSessionStatus = createDataSourceSession(out dataSourceSessionID);

                            // On session failure the default enquiry document is returned without
                            // any record and without the configuration-error label.
                            if (dataSourceSessionStatus.resultStatus != WebResultConstants.RESULT_SUCCESS)
                            {
                                return response;
                            }


                            // The exporter also receives the session ID, after the same arguments
                            // the other readers get.
                            response = AdaptorDataSourceTypeWSJSONDataExporter.getSupplierAccountEnquiryRecord(this, adm, childAdm, keySupplierAccountID, recordType, keyRecordID, supplierAccountEnquirySetTextLinesInInstructions, dataSourceSessionID);

                            // Releases the session once the enquiry record has been fetched.
                            destroyDataSourceSession(dataSourceSessionID);
                            break;


                        case (int)AdaptorDataSource.DataSourceTypes.SQLITE3:
                            bValidDataSource = true;
                            response = AdaptorDataSourceTypeSQLiteDB.getSupplierAccountEnquiryRecord(this, adm, childAdm, keySupplierAccountID, recordType, keyRecordID, supplierAccountEnquirySetTextLinesInInstructions);
                            break;

                    }
                }
            }

            // Reached for non-ORDER_PURCHASE types, a missing header mapping or data source, or an
            // unrecognised type, and relabels the result with message code 6 and the
            // incorrect-configuration status.
            if (bValidDataSource == false)
            {
                response.message = Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 6, "");
                response.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            return response;
        }
    }
}
