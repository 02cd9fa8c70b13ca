/*
 * Builds export documents for a connector: a fixed list of payment types, an empty purchasers
 * document, and supplier accounts and their addresses read from a SQL Server database. The
 * database-backed methods look up a named entry in adaptorDataMappingList and run its prebuilt
 * query over a connection built from adaptor properties. For each row, they copy every mapped,
 * non-null column into a trimmed record field. Each document starts with an unknown-error status.
 * Setup failures change it to incorrect configuration and query failures to data source
 * processing, and only a completed read attaches records, configs and a success status. The
 * methods share only the inherited mapping list and properties, so they can be called in any
 * order.
 */
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
namespace AdaptorMYOBEXO86 {
    public partial class AdaptorMYOBEXO86 : Adaptor {

        /// <summary>
        /// Returns seven hard-coded payment types without touching any data source, so every call
        /// yields the same records in the order they are added below.
        /// </summary>
        public override ESDocumentPaymentType getPaymentTypes() {
            // Placeholder document with an unknown-error status and an empty record array; it is
            // replaced once the list is built, so callers never see this version.
            ESDocumentPaymentType exportData = new ESDocumentPaymentType(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Payment Types", WebResultConstants.MESSAGE_ERROR_UNKNOWN, ""), new ESDRecordPaymentType[0], null);
            // Records are appended in the order written below, and that order is kept in the
            // returned array by ToArray.
            List<ESDRecordPaymentType> dataList = new List<ESDRecordPaymentType>();
            // Configs
            Dictionary<string, string> exportConfigs = new Dictionary<string, string>();


            // Record
            ESDRecordPaymentType exportDataRecord = new ESDRecordPaymentType();
            // In every record here keyPaymentTypeID and paymentTypeCode hold the same two-letter
            // value, so a consumer matching on either gets the same record.
            exportDataRecord.keyPaymentTypeID = "CC";
            exportDataRecord.paymentMethod = "CREDITCARD";
            exportDataRecord.paymentTypeCode = "CC";
            exportDataRecord.paymentTypeLabel = "Credit Card";
            exportDataRecord.description = "Pay By Credit Card";
            dataList.Add(exportDataRecord);

            // Record
            exportDataRecord = new ESDRecordPaymentType();
            // Each record reuses the same local variable but gets a fresh object first, so the
            // entries already added to dataList are not overwritten.
            exportDataRecord.keyPaymentTypeID = "DD";
            exportDataRecord.paymentMethod = "DIRECTDEPOSIT";
            exportDataRecord.paymentTypeCode = "DD";
            exportDataRecord.paymentTypeLabel = "Direct Deposit";
            exportDataRecord.description = "Pay By Direct Deposit";
            dataList.Add(exportDataRecord);

            // Record
            exportDataRecord = new ESDRecordPaymentType();
            // PayPal is reported under the generic PROPRIETARY payment method; only the label and
            // description name the provider.
            exportDataRecord.keyPaymentTypeID = "PP";
            exportDataRecord.paymentMethod = "PROPRIETARY";
            exportDataRecord.paymentTypeCode = "PP";
            exportDataRecord.paymentTypeLabel = "PayPal";
            exportDataRecord.description = "Pay By PayPal";
            dataList.Add(exportDataRecord);

            // Record
            exportDataRecord = new ESDRecordPaymentType();
            // The quote entry uses the QUOTE method, so an order placed with it carries no
            // payment, only a quote request.
            exportDataRecord.keyPaymentTypeID = "RQ";
            exportDataRecord.paymentMethod = "QUOTE";
            exportDataRecord.paymentTypeCode = "RQ";
            exportDataRecord.paymentTypeLabel = "Running Quote";
            exportDataRecord.description = "Request A Quote";
            dataList.Add(exportDataRecord);

            // Record
            exportDataRecord = new ESDRecordPaymentType();
            exportDataRecord.keyPaymentTypeID = "AC";
            exportDataRecord.paymentMethod = "ACCOUNT";
            exportDataRecord.paymentTypeCode = "AC";
            exportDataRecord.paymentTypeLabel = "On Account";
            exportDataRecord.description = "Pay Later On Account";
            dataList.Add(exportDataRecord);

            // Record
            exportDataRecord = new ESDRecordPaymentType();
            exportDataRecord.keyPaymentTypeID = "CD";
            exportDataRecord.paymentMethod = "COD";
            exportDataRecord.paymentTypeCode = "CD";
            exportDataRecord.paymentTypeLabel = "Cash On Delivery";
            exportDataRecord.description = "Pay Cash On Delivery";
            dataList.Add(exportDataRecord);

            // Record
            exportDataRecord = new ESDRecordPaymentType();
            // NA with method NONE is the entry for orders that need no payment at all.
            exportDataRecord.keyPaymentTypeID = "NA";
            exportDataRecord.paymentMethod = "NONE";
            exportDataRecord.paymentTypeCode = "NA";
            exportDataRecord.paymentTypeLabel = "No Payment";
            exportDataRecord.description = "No Payment Required";
            dataList.Add(exportDataRecord);

            // Main
            exportConfigs.Add("dataFields", "keyPaymentTypeID,paymentMethod,paymentTypeCode,paymentTypeLabel,description");
            // The dataFields config lists exactly the five fields filled in each record above,
            // comma separated; a field added to the records needs adding here as well for
            // consumers reading this list.
            exportData = new ESDocumentPaymentType(WebResultConstants.RESULT_SUCCESS, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Payment Types", WebResultConstants.MESSAGE_SUCCESS, ""), dataList.ToArray(), exportConfigs);

            // Return
            return exportData;
        }

        /// <summary>
        /// Reports that purchaser export is not supported: the document holds zero records and null
        /// configs, and its detail text explains that no data is exported.
        /// </summary>
        public override ESDocumentPurchaser getPurchasers() {
            ESDocumentPurchaser exportData = new ESDocumentPurchaser(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Purchasers", WebResultConstants.MESSAGE_ERROR_UNKNOWN, ""), new ESDRecordPurchaser[0], null);

            bool exportSuccess = false;

            AdaptorDataMapping exportMapping = null;

            // NOT CURRENTLY READING ANY DATA
            exportData = new ESDocumentPurchaser(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Purchasers", WebResultConstants.MESSAGE_SUCCESS, "Adaptor does not support exporting data."), new ESDRecordPurchaser[0], null);

            // Callers always get a document object with an empty record array here, never null.
            return exportData;
        }

        /// <summary>
        /// Reads supplier accounts through the mapping named exportsupplieraccount. It builds one
        /// record per row that has a non-null account key, and fills each other field only when
        /// that field is mapped and the row's value is not DBNull. Text values are trimmed strings,
        /// flags are reduced to Y or N, amounts are decimals, and terms types outside the known set
        /// become NA.
        /// </summary>
        public override ESDocumentSupplierAccount getSupplierAccounts() {
            // Records and configs start as null, so every failure path returns a document whose
            // dataRecords is null; only the success block at the end replaces them.
            ESDocumentSupplierAccount exportData = new ESDocumentSupplierAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", WebResultConstants.MESSAGE_ERROR_UNKNOWN, ""), null, null);

            List<ESDRecordSupplierAccount> dataList = new List<ESDRecordSupplierAccount>();

            // Record
            ESDRecordSupplierAccount exportDataRecord = null;

            // Set only after every row has been read and the configs built; the final check uses
            // it to decide whether records, configs and success status are attached.
            bool exportSuccess = false;

            // Configs
            Dictionary<string, string> exportConfigs = new Dictionary<string, string>();

            // Reading mapping
            string exportMappingID = "exportsupplieraccount";

            // Column data
            Dictionary<string, int> dataColumnPositions = new Dictionary<string, int>();

            AdaptorDataMapping exportMapping = null;

            // Mapping Reader
            if (adaptorDataMappingList.ContainsKey(exportMappingID)) {
                // The mapping must be stored under exactly this id; if it is absent exportMapping
                // stays null and control goes to the configuration-error branch.
                exportMapping = adaptorDataMappingList[exportMappingID];
            }

            // Validate required mappings exist
            if (exportMapping != null && exportMapping.builtDataQuery.Length > 0) {
                try {
                    // Read data
                    var exportConnectionStringBuilder = new SqlConnectionStringBuilder();
                    // Server, database, user ID and password all come from adaptor properties, so
                    // this uses SQL Server login credentials rather than the Windows account of
                    // the process.
                    exportConnectionStringBuilder.DataSource = properties.getAdaptorProperty("DataSourceURI");
                    exportConnectionStringBuilder.InitialCatalog = properties.getAdaptorProperty("DataSourceSchema");
                    exportConnectionStringBuilder.UserID = properties.getAdaptorProperty("DataSourceUserID");
                    exportConnectionStringBuilder.Password = properties.getAdaptorProperty("DataSourcePassword");
                    // Any error while building the connection string or opening the connection is
                    // caught by the outer handler and reported as an adaptor setup problem.
                    var exportConnection = new SqlConnection(exportConnectionStringBuilder.ConnectionString);

                    // Open connection
                    exportConnection.Open();

                    // try reading data from database connection, failures up to this point banal
                    try {
                        // The mapping's prebuilt query text runs unchanged with no parameters. Its
                        // result columns must be named as getDataMappingFieldAlias returns for
                        // each mapped field, or the reader lookups below throw.
                        var exportCommand = new SqlCommand(exportMapping.builtDataQuery, exportConnection);
                        var exportCommandReader = exportCommand.ExecuteReader();

                        // Rows are processed one at a time as the reader advances, and each
                        // accepted row adds one record to dataList.
                        while (exportCommandReader.Read()) {
                            // A row becomes a record only if keySupplierAccountID is mapped and
                            // not DBNull in that row; other rows are skipped, so the record count
                            // can be lower than the row count. The ContainsKey test runs first and
                            // short-circuits, so the reader is never asked for a column of an
                            // unmapped field.
                            if (exportMapping.exportFieldMap.ContainsKey("keySupplierAccountID") && exportCommandReader[exportMapping.getDataMappingFieldAlias("keySupplierAccountID")] != DBNull.Value) {
                                exportDataRecord = new ESDRecordSupplierAccount();
                                // ToString turns any SQL type into text, and Trim removes
                                // surrounding spaces such as the padding of fixed-width char
                                // columns.
                                exportDataRecord.keySupplierAccountID = (exportCommandReader[exportMapping.getDataMappingFieldAlias("keySupplierAccountID")]).ToString().Trim();
                                if (exportMapping.exportFieldMap.ContainsKey("keyPriceLevelID") && exportCommandReader[exportMapping.getDataMappingFieldAlias("keyPriceLevelID")] != DBNull.Value) {
                                    exportDataRecord.keyPriceLevelID = (exportCommandReader[exportMapping.getDataMappingFieldAlias("keyPriceLevelID")]).ToString().Trim();
                                }
                                if (exportMapping.exportFieldMap.ContainsKey("supplierAccountCode") && exportCommandReader[exportMapping.getDataMappingFieldAlias("supplierAccountCode")] != DBNull.Value) {
                                    exportDataRecord.supplierAccountCode = (exportCommandReader[exportMapping.getDataMappingFieldAlias("supplierAccountCode")]).ToString().Trim();
                                }
                                if (exportMapping.exportFieldMap.ContainsKey("accountName") && exportCommandReader[exportMapping.getDataMappingFieldAlias("accountName")] != DBNull.Value) {
                                    exportDataRecord.accountName = (exportCommandReader[exportMapping.getDataMappingFieldAlias("accountName")]).ToString().Trim();
                                }
                                if (exportMapping.exportFieldMap.ContainsKey("contactName") && exportCommandReader[exportMapping.getDataMappingFieldAlias("contactName")] != DBNull.Value) {
                                    exportDataRecord.contactName = (exportCommandReader[exportMapping.getDataMappingFieldAlias("contactName")]).ToString().Trim();
                                }
                                if (exportMapping.exportFieldMap.ContainsKey("orgName") && exportCommandReader[exportMapping.getDataMappingFieldAlias("orgName")] != DBNull.Value) {
                                    exportDataRecord.orgName = (exportCommandReader[exportMapping.getDataMappingFieldAlias("orgName")]).ToString().Trim();
                                }
                                if (exportMapping.exportFieldMap.ContainsKey("authorityNumbers") && exportCommandReader[exportMapping.getDataMappingFieldAlias("authorityNumbers")] != DBNull.Value) {
                                    // The single authority number column becomes a one-element
                                    // array, so each account exported this way carries at most one
                                    // authority number.
                                    exportDataRecord.authorityNumbers = new string[]{ (exportCommandReader[exportMapping.getDataMappingFieldAlias("authorityNumbers")]).ToString().Trim() };
                                }
                                if (exportMapping.exportFieldMap.ContainsKey("authorityNumberLabels") && exportCommandReader[exportMapping.getDataMappingFieldAlias("authorityNumberLabels")] != DBNull.Value) {
                                    // Built the same one-element way as authorityNumbers, so index
                                    // 0 of each array refers to the same authority entry.
                                    exportDataRecord.authorityNumberLabels = new string[]{ (exportCommandReader[exportMapping.getDataMappingFieldAlias("authorityNumberLabels")]).ToString().Trim() };
                                }
                                if (exportMapping.exportFieldMap.ContainsKey("authorityNumberTypes") && exportCommandReader[exportMapping.getDataMappingFieldAlias("authorityNumberTypes")] != DBNull.Value) {
                                    try {
                                        // The value is converted through its text: "12" becomes
                                        // 12. Text that is not a whole number, such as "A1",
                                        // throws inside this try and the exception is discarded,
                                        // leaving authorityNumberTypes unassigned for that record
                                        // while the row is still exported.
                                        exportDataRecord.authorityNumberTypes = new int[] { Convert.ToInt32(exportCommandReader[exportMapping.getDataMappingFieldAlias("authorityNumberTypes")].ToString())};
                                    } catch (Exception ex) {}
                                }
                                if (exportMapping.exportFieldMap.ContainsKey("email") && exportCommandReader[exportMapping.getDataMappingFieldAlias("email")] != DBNull.Value) {
                                    exportDataRecord.email = (exportCommandReader[exportMapping.getDataMappingFieldAlias("email")]).ToString().Trim();
                                }
                                if (exportMapping.exportFieldMap.ContainsKey("phone") && exportCommandReader[exportMapping.getDataMappingFieldAlias("phone")] != DBNull.Value) {
                                    exportDataRecord.phone = (exportCommandReader[exportMapping.getDataMappingFieldAlias("phone")]).ToString().Trim();
                                }
                                if (exportMapping.exportFieldMap.ContainsKey("accountClass") && exportCommandReader[exportMapping.getDataMappingFieldAlias("accountClass")] != DBNull.Value) {
                                    exportDataRecord.accountClass = (exportCommandReader[exportMapping.getDataMappingFieldAlias("accountClass")]).ToString().Trim();
                                }
                                if (exportMapping.exportFieldMap.ContainsKey("paymentTypes") && exportCommandReader[exportMapping.getDataMappingFieldAlias("paymentTypes")] != DBNull.Value) {
                                    exportDataRecord.paymentTypes = (exportCommandReader[exportMapping.getDataMappingFieldAlias("paymentTypes")]).ToString().Trim();
                                }
                                if (exportMapping.exportFieldMap.ContainsKey("keyPurchaserID") && exportCommandReader[exportMapping.getDataMappingFieldAlias("keyPurchaserID")] != DBNull.Value) {
                                    exportDataRecord.keyPurchaserID = (exportCommandReader[exportMapping.getDataMappingFieldAlias("keyPurchaserID")]).ToString().Trim();
                                }
                                if (exportMapping.exportFieldMap.ContainsKey("territory") && exportCommandReader[exportMapping.getDataMappingFieldAlias("territory")] != DBNull.Value) {
                                    exportDataRecord.territory = (exportCommandReader[exportMapping.getDataMappingFieldAlias("territory")]).ToString().Trim();
                                }
                                if (exportMapping.exportFieldMap.ContainsKey("shippingMethod") && exportCommandReader[exportMapping.getDataMappingFieldAlias("shippingMethod")] != DBNull.Value) {
                                    exportDataRecord.shippingMethod = (exportCommandReader[exportMapping.getDataMappingFieldAlias("shippingMethod")]).ToString().Trim();
                                }
                                if (exportMapping.exportFieldMap.ContainsKey("isOnHold") && exportCommandReader[exportMapping.getDataMappingFieldAlias("isOnHold")] != DBNull.Value) {
                                    // Flags are normalised after trimming: only an exact "Y" gives
                                    // "Y", and every other non-null value ("y", "1", "Yes", "N")
                                    // gives "N". A DBNull value leaves the field unassigned.
                                    string isOnHold = (exportCommandReader[exportMapping.getDataMappingFieldAlias("isOnHold")]).ToString().Trim();
                                    exportDataRecord.isOnHold = "N";
                                    if (isOnHold == "Y") { exportDataRecord.isOnHold = "Y"; }
                                }
                                if (exportMapping.exportFieldMap.ContainsKey("isOutsideBalance") && exportCommandReader[exportMapping.getDataMappingFieldAlias("isOutsideBalance")] != DBNull.Value) {
                                    // Same exact-"Y" rule as isOnHold, applied to the
                                    // outside-balance flag.
                                    string isOutsideBalance = (exportCommandReader[exportMapping.getDataMappingFieldAlias("isOutsideBalance")]).ToString().Trim();
                                    exportDataRecord.isOutsideBalance = "N";
                                    if (isOutsideBalance == "Y") { exportDataRecord.isOutsideBalance = "Y"; }
                                }
                                if (exportMapping.exportFieldMap.ContainsKey("isOutsideTerms") && exportCommandReader[exportMapping.getDataMappingFieldAlias("isOutsideTerms")] != DBNull.Value) {
                                    // Same exact-"Y" rule as isOnHold, applied to the
                                    // outside-terms flag.
                                    string isOutsideTerms = (exportCommandReader[exportMapping.getDataMappingFieldAlias("isOutsideTerms")]).ToString().Trim();
                                    exportDataRecord.isOutsideTerms = "N";
                                    if (isOutsideTerms == "Y") { exportDataRecord.isOutsideTerms = "Y"; }
                                }
                                if (exportMapping.exportFieldMap.ContainsKey("balance") && exportCommandReader[exportMapping.getDataMappingFieldAlias("balance")] != DBNull.Value) {
                                    try {
                                        // The raw column value goes straight to Convert.ToDecimal,
                                        // so numeric columns convert directly and text such as
                                        // "125.50" is parsed. Anything that cannot convert falls
                                        // back to 0.00 rather than failing the whole export.
                                        exportDataRecord.balance = Convert.ToDecimal(exportCommandReader[exportMapping.getDataMappingFieldAlias("balance")]);
                                    } catch (Exception ex) {
                                        exportDataRecord.balance = 0.00M;
                                    }
                                }
                                if (exportMapping.exportFieldMap.ContainsKey("limit") && exportCommandReader[exportMapping.getDataMappingFieldAlias("limit")] != DBNull.Value) {
                                    try {
                                        // Same conversion and 0.00 fallback as balance, applied to
                                        // the limit column.
                                        exportDataRecord.limit = Convert.ToDecimal(exportCommandReader[exportMapping.getDataMappingFieldAlias("limit")]);
                                    } catch (Exception ex) {
                                        exportDataRecord.limit = 0.00M;
                                    }
                                }
                                if (exportMapping.exportFieldMap.ContainsKey("termsType") && exportCommandReader[exportMapping.getDataMappingFieldAlias("termsType")] != DBNull.Value) {
                                    exportDataRecord.termsType = (exportCommandReader[exportMapping.getDataMappingFieldAlias("termsType")]).ToString().Trim();

                                    // termsType is kept only if it equals one of five
                                    // payment-terms constants from ESDRecordCustomerAccount. Any
                                    // other value, including an empty string after trimming, is
                                    // replaced with ACCOUNT_PAYMENT_TERMS_NA, so the exported
                                    // field always holds one of six known values when mapped.
                                    if (exportDataRecord.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_CASH_ON_DELIVERY &&
                                        exportDataRecord.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH &&
                                        exportDataRecord.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH_AFTER_DAY_OF_MONTH &&
                                        exportDataRecord.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_GIVEN_NO_DAYS &&
                                        exportDataRecord.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NO_DAYS_AFTER_END_OF_MONTH) {
                                        exportDataRecord.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NA;
                                    }
                                }
                                if (exportMapping.exportFieldMap.ContainsKey("termsDescription") && exportCommandReader[exportMapping.getDataMappingFieldAlias("termsDescription")] != DBNull.Value) {
                                    exportDataRecord.termsDescription = (exportCommandReader[exportMapping.getDataMappingFieldAlias("termsDescription")]).ToString().Trim();
                                }
                                if (exportMapping.exportFieldMap.ContainsKey("termsValue1") && exportCommandReader[exportMapping.getDataMappingFieldAlias("termsValue1")] != DBNull.Value) {
                                    // termsValue1 and termsValue2 stay as trimmed strings and are
                                    // not checked against termsType here.
                                    exportDataRecord.termsValue1 = (exportCommandReader[exportMapping.getDataMappingFieldAlias("termsValue1")]).ToString().Trim();
                                }
                                if (exportMapping.exportFieldMap.ContainsKey("termsValue2") && exportCommandReader[exportMapping.getDataMappingFieldAlias("termsValue2")] != DBNull.Value) {
                                    exportDataRecord.termsValue2 = (exportCommandReader[exportMapping.getDataMappingFieldAlias("termsValue2")]).ToString().Trim();
                                }

                                // Only records that passed the key check reach the list; a row
                                // with a null key adds nothing.
                                dataList.Add(exportDataRecord);
                            }
                        }

                        // Configs
                        exportConfigs.Add("dataFields", generateColumnList(exportMapping.exportFieldMap));

                        // Reached only if the query and every row read finish without an exception
                        // escaping. Conversion errors caught per field inside the loop do not
                        // prevent this.
                        exportSuccess = true;

                        // On success the detail part of the message holds the query text that was
                        // run.
                        exportData.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", WebResultConstants.MESSAGE_SUCCESS, exportMapping.builtDataQuery);
                    } catch (Exception ex) {
                        // Errors from running the query or reading rows land here. The message
                        // carries the exception text, and exportSuccess stays false, so any
                        // records already collected are discarded rather than returned.
                        exportData.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", WebResultConstants.MESSAGE_ERROR_DATA_SOURCE_PROCESSING, string.Format("{0}", ex.Message));
                        exportData.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    // Runs after both the success path and the handled-failure path of the inner
                    // block, since that block catches all its own exceptions.
                    exportConnection.Close();
                } catch (Exception ex) {
                    // Errors raised before the inner block, such as an unreachable server or
                    // rejected login on Open, are reported as an adaptor setup error with the
                    // incorrect-configuration status.
                    exportData.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", WebResultConstants.MESSAGE_ERROR_ADAPTOR_SETUP, ex.Message);
                    exportData.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                }
            } else {
                // The mapping is missing or its query is empty; detail text is an empty string.
                exportData.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", WebResultConstants.MESSAGE_ERROR_ADAPTOR_SETUP_MAPPING, string.Format(""));
                exportData.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // The single place where records, configs and success status are attached; every path
            // that skips it returns the error status already set.
            if (exportSuccess) {
                exportData.dataRecords = dataList.ToArray();
                exportData.configs = exportConfigs;
                exportData.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return exportData;
        }

        /// <summary>
        /// Reads supplier account addresses from a required billing mapping and an optional
        /// delivery mapping, running both queries over one connection. Rows from both go into a
        /// single list. A row becomes a record only when its address ID and supplier account ID are
        /// mapped and non-null. An error in either pass fails the whole export.
        /// </summary>
        public override ESDocumentSupplierAccountAddress getSupplierAccountAddresses() {
            ESDocumentSupplierAccountAddress exportData = new ESDocumentSupplierAccountAddress(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", WebResultConstants.MESSAGE_ERROR_UNKNOWN, ""), null, null);

            List<ESDRecordSupplierAccountAddress> dataList = new List<ESDRecordSupplierAccountAddress>();

            // Record
            ESDRecordSupplierAccountAddress exportDataRecord = null;

            bool exportSuccess = false;

            // Configs
            Dictionary<string, string> exportConfigs = new Dictionary<string, string>();

            // Column data
            Dictionary<string, int> dataColumnPositions = new Dictionary<string, int>();

            // Points at whichever mapping is being read in the current pass; after the loop it is
            // the last one used, whose query text goes into the success message.
            AdaptorDataMapping exportMapping = null;

            // Billing address specific variables
            AdaptorDataMapping billingMapping = null;
            // Optional: when absent or with an empty query, only billing addresses are exported
            // and no error is reported.
            AdaptorDataMapping deliveryMapping = null;

            // Columns used
            Dictionary<string, bool> dataColumnsUsed = new Dictionary<string, bool>();

            // Mapping Reader
            if (adaptorDataMappingList.ContainsKey("exportsupplieraccountdeliveryaddress")) {
                // Looked up before the billing mapping, but only consulted on the second pass of
                // the loop.
                deliveryMapping = adaptorDataMappingList["exportsupplieraccountdeliveryaddress"];
            }

            if (adaptorDataMappingList.ContainsKey("exportsupplieraccountbillingaddress")) {
                billingMapping = adaptorDataMappingList["exportsupplieraccountbillingaddress"];
            }

            // Validate required mappings exist
            if (billingMapping != null && billingMapping.builtDataQuery.Length > 0) {
                try {
                    // Read data
                    var exportConnectionStringBuilder = new SqlConnectionStringBuilder();
                    exportConnectionStringBuilder.DataSource = properties.getAdaptorProperty("DataSourceURI");
                    exportConnectionStringBuilder.InitialCatalog = properties.getAdaptorProperty("DataSourceSchema");
                    exportConnectionStringBuilder.UserID = properties.getAdaptorProperty("DataSourceUserID");
                    exportConnectionStringBuilder.Password = properties.getAdaptorProperty("DataSourcePassword");
                    var exportConnection = new SqlConnection(exportConnectionStringBuilder.ConnectionString);

                    // Open connection
                    exportConnection.Open();

                    // try reading data from database connection, failures up to this point banal
                    try {
                        // The first pass always reads the billing mapping.
                        exportMapping = billingMapping;

                        // Two passes at most: i = 0 reads billing, and i = 1 switches to delivery
                        // when its query is non-empty. Otherwise break ends the loop after one
                        // pass, and the later steps behave the same either way.
                        for (int i = 0; i < 2; i++) {
                            if (i == 1) {
                                if (deliveryMapping != null && deliveryMapping.builtDataQuery.Length > 0) {
                                    exportMapping = deliveryMapping;
                                } else {
                                    // Skip delivery address
                                    break;
                                }
                            }

                            // Each pass opens a new reader on the same connection. The previous
                            // reader is closed at the end of its pass, which is needed because a
                            // SqlConnection without multiple active result sets allows only one
                            // open reader at a time.
                            var exportCommand = new SqlCommand(exportMapping.builtDataQuery, exportConnection);
                            var exportCommandReader = exportCommand.ExecuteReader();

                            while (exportCommandReader.Read()) {
                                // Both keys must be mapped and non-null in the row; a row missing
                                // either is skipped without error.
                                if (exportMapping.exportFieldMap.ContainsKey("keyAddressID") && exportCommandReader[exportMapping.getDataMappingFieldAlias("keyAddressID")] != DBNull.Value && exportMapping.exportFieldMap.ContainsKey("keySupplierAccountID") && exportCommandReader[exportMapping.getDataMappingFieldAlias("keySupplierAccountID")] != DBNull.Value) {
                                    exportDataRecord = new ESDRecordSupplierAccountAddress();
                                    // Billing and delivery rows land in the same list with nothing
                                    // added to mark their source, apart from isDelivery when
                                    // mapped; an address ID returned by both queries produces two
                                    // records.
                                    exportDataRecord.keyAddressID = (exportCommandReader[exportMapping.getDataMappingFieldAlias("keyAddressID")]).ToString().Trim();
                                    exportDataRecord.keySupplierAccountID = (exportCommandReader[exportMapping.getDataMappingFieldAlias("keySupplierAccountID")]).ToString().Trim();
                                    if (exportMapping.exportFieldMap.ContainsKey("description") && exportCommandReader[exportMapping.getDataMappingFieldAlias("description")] != DBNull.Value) {
                                        exportDataRecord.description = (exportCommandReader[exportMapping.getDataMappingFieldAlias("description")]).ToString().Trim();
                                    }
                                    if (exportMapping.exportFieldMap.ContainsKey("orgName") && exportCommandReader[exportMapping.getDataMappingFieldAlias("orgName")] != DBNull.Value) {
                                        exportDataRecord.orgName = (exportCommandReader[exportMapping.getDataMappingFieldAlias("orgName")]).ToString().Trim();
                                    }
                                    if (exportMapping.exportFieldMap.ContainsKey("contact") && exportCommandReader[exportMapping.getDataMappingFieldAlias("contact")] != DBNull.Value) {
                                        exportDataRecord.contact = (exportCommandReader[exportMapping.getDataMappingFieldAlias("contact")]).ToString().Trim();
                                    }
                                    if (exportMapping.exportFieldMap.ContainsKey("phone") && exportCommandReader[exportMapping.getDataMappingFieldAlias("phone")] != DBNull.Value) {
                                        exportDataRecord.phone = (exportCommandReader[exportMapping.getDataMappingFieldAlias("phone")]).ToString().Trim();
                                    }
                                    if (exportMapping.exportFieldMap.ContainsKey("fax") && exportCommandReader[exportMapping.getDataMappingFieldAlias("fax")] != DBNull.Value) {
                                        exportDataRecord.fax = (exportCommandReader[exportMapping.getDataMappingFieldAlias("fax")]).ToString().Trim();
                                    }
                                    if (exportMapping.exportFieldMap.ContainsKey("address1") && exportCommandReader[exportMapping.getDataMappingFieldAlias("address1")] != DBNull.Value) {
                                        exportDataRecord.address1 = (exportCommandReader[exportMapping.getDataMappingFieldAlias("address1")]).ToString().Trim();
                                    }
                                    if (exportMapping.exportFieldMap.ContainsKey("address2") && exportCommandReader[exportMapping.getDataMappingFieldAlias("address2")] != DBNull.Value) {
                                        exportDataRecord.address2 = (exportCommandReader[exportMapping.getDataMappingFieldAlias("address2")]).ToString().Trim();
                                    }
                                    if (exportMapping.exportFieldMap.ContainsKey("address3") && exportCommandReader[exportMapping.getDataMappingFieldAlias("address3")] != DBNull.Value) {
                                        exportDataRecord.address3 = (exportCommandReader[exportMapping.getDataMappingFieldAlias("address3")]).ToString().Trim();
                                    }
                                    if (exportMapping.exportFieldMap.ContainsKey("region") && exportCommandReader[exportMapping.getDataMappingFieldAlias("region")] != DBNull.Value) {
                                        exportDataRecord.region = (exportCommandReader[exportMapping.getDataMappingFieldAlias("region")]).ToString().Trim();
                                    }
                                    if (exportMapping.exportFieldMap.ContainsKey("country") && exportCommandReader[exportMapping.getDataMappingFieldAlias("country")] != DBNull.Value) {
                                        exportDataRecord.country = (exportCommandReader[exportMapping.getDataMappingFieldAlias("country")]).ToString().Trim();
                                    }
                                    if (exportMapping.exportFieldMap.ContainsKey("postcode") && exportCommandReader[exportMapping.getDataMappingFieldAlias("postcode")] != DBNull.Value) {
                                        exportDataRecord.postcode = (exportCommandReader[exportMapping.getDataMappingFieldAlias("postcode")]).ToString().Trim();
                                    }
                                    if (exportMapping.exportFieldMap.ContainsKey("freightCode") && exportCommandReader[exportMapping.getDataMappingFieldAlias("freightCode")] != DBNull.Value) {
                                        exportDataRecord.freightCode = (exportCommandReader[exportMapping.getDataMappingFieldAlias("freightCode")]).ToString().Trim();
                                    }
                                    if (exportMapping.exportFieldMap.ContainsKey("isPrimary") && exportCommandReader[exportMapping.getDataMappingFieldAlias("isPrimary")] != DBNull.Value) {
                                        // Same exact-"Y" rule as the supplier account flags: after
                                        // trimming, only "Y" stays "Y" and any other non-null
                                        // value becomes "N".
                                        string isPrimary = (exportCommandReader[exportMapping.getDataMappingFieldAlias("isPrimary")]).ToString().Trim();
                                        exportDataRecord.isPrimary = "N";
                                        if (isPrimary == "Y") { exportDataRecord.isPrimary = "Y"; }
                                    }
                                    if (exportMapping.exportFieldMap.ContainsKey("isDelivery") && exportCommandReader[exportMapping.getDataMappingFieldAlias("isDelivery")] != DBNull.Value) {
                                        string isDelivery = (exportCommandReader[exportMapping.getDataMappingFieldAlias("isDelivery")]).ToString().Trim();
                                        exportDataRecord.isDelivery = "N";
                                        if (isDelivery == "Y") { exportDataRecord.isDelivery = "Y"; }
                                    }

                                    // Store all the columns we are using
                                    string[] exportMapFields = exportMapping.exportFieldMap.Keys.ToArray();

                                    // Each accepted row marks every field name in the current
                                    // mapping as used, and dictionary keys remove names shared by
                                    // both mappings. For example, billing fields keyAddressID,
                                    // address1 and delivery fields keyAddressID, postcode give
                                    // three names. If neither pass accepts a row, dataFields ends
                                    // up as an empty string.
                                    for (int j = 0; j < exportMapFields.Length; j++) {
                                        dataColumnsUsed[exportMapFields[j]] = true;
                                    }

                                    // Added after the column bookkeeping, so a mapping's fields
                                    // appear in dataFields only if it produced at least one
                                    // record.
                                    dataList.Add(exportDataRecord);
                                }
                            }

                            // Close the reader
                            exportCommandReader.Close();

                            // Configs
                            exportConfigs["dataFields"] = string.Join(",", dataColumnsUsed.Keys.ToArray());
                        }

                        // Set even when both queries returned no qualifying rows, so success can
                        // come with an empty record array.
                        exportSuccess = true;

                        // The detail shows only the last query run: the delivery query when the
                        // second pass ran, otherwise the billing query.
                        exportData.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", WebResultConstants.MESSAGE_SUCCESS, exportMapping.builtDataQuery);
                    } catch (Exception ex) {
                        // A failure in the delivery pass also discards the billing records already
                        // read, because exportSuccess stays false.
                        exportData.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", WebResultConstants.MESSAGE_ERROR_DATA_SOURCE_PROCESSING, string.Format("{0}", ex.Message));
                        exportData.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    // Runs after both the success and the handled-failure paths of the inner
                    // block.
                    exportConnection.Close();
                } catch (Exception ex) {
                    // Errors before any query runs, such as failing to open the connection, are
                    // reported as setup errors with the incorrect-configuration status.
                    exportData.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", WebResultConstants.MESSAGE_ERROR_ADAPTOR_SETUP, ex.Message);
                    exportData.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                }
            } else {
                exportData.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", WebResultConstants.MESSAGE_ERROR_ADAPTOR_SETUP_MAPPING, string.Format(""));
                exportData.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Records, configs and success status are attached only here, after both passes
            // completed without an escaping exception.
            if (exportSuccess) {
                exportData.dataRecords = dataList.ToArray();
                exportData.configs = exportConfigs;
                exportData.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return exportData;
        }
    }
}
