/*
 * Builds the report documents this adaptor returns, each as an ESDocument carrying a result
 * status, a message made by setDataExportMessage, records and optional configs. Customer account
 * enquiry lines, item relations, item groups, surcharges and purchasers are not read from any
 * source: each returns an error-status document whose message says the adaptor does not support
 * exporting data. Payment types are a fixed list of seven records built in code and returned with
 * success status. Supplier accounts are the one report read from the data source. That method
 * looks up the "exportsupplieraccount" entry in adaptorDataMappingList, runs its builtDataQuery
 * over ODBC against the DSN named by the DataSourceName property, and copies each mapped column
 * into a record. The status and message it returns depend on whether it stopped at the mapping, at
 * the connection, at the query or reached the end.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Net.Mail;
using System.Data.Odbc;

namespace AdaptorMYOBPrem195
{
    public partial class AdaptorMYOBPrem195 : ConnectorLibrary.Adaptor
    {
        #region Reports

        /// <summary>
        /// Get Report On Customer Account Enquiry Line Report
        /// </summary>
        /// <param name="keyCustomerAccountID">Customer Account ID</param>
        /// <param name="recordType">Report Type</param>
        /// <param name="reportID">Report Key</param>
        /// <param name="orderByField">Order By</param>
        /// <param name="orderByDirection">Order By Asc / Desc</param>
        /// <param name="pageNumber">Page Number</param>
        /// <param name="numberOfRecords">Number Of Records</param>
        /// <returns> Return CustomerAccountEnquiryLine Object</returns>
        public override EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiryLine getCustomerAccountEnquiryLineReport(string keyCustomerAccountID, string recordType, string reportID, string orderByField, string orderByDirection, int pageNumber, int numberOfRecords)
        {
            // Placeholder document with unknown-error status and null records; none of the
            // method's parameters are read anywhere in the body, so every call returns the same
            // result.
            EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiryLine rESDocument =
                new EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiryLine(
                    ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN,
                    ConnectorLibrary.Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry Line Report", 5, ""),
                    null);

            // The returned document keeps RESULT_ERROR_UNKNOWN as its status and carries the "does
            // not support exporting data" text. Its record argument is null, where the other
            // unsupported reports below pass empty arrays, so callers of this method must handle a
            // null record list.
            rESDocument = new EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiryLine(
                ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN,
                ConnectorLibrary.Adaptor.setDataExportMessage(
                    CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry Line Report", 1, "Adaptor does not support exporting data."), null);

            // Callers always get this error document, whatever key, paging or ordering values they
            // pass.
            return rESDocument;
        }

        /// <summary>
        /// Get Item Relations Report
        /// </summary>
        /// <returns> Return ItemRelation Object</returns>
        public override EcommerceStandardsDocuments.ESDocumentItemRelation getItemRelations()
        {
            // Placeholder with unknown-error status and an empty ESDRecordItemRelation array; it
            // is replaced before anything reads it.
            EcommerceStandardsDocuments.ESDocumentItemRelation rESDocument =
                new EcommerceStandardsDocuments.ESDocumentItemRelation(
                    ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN,
                    ConnectorLibrary.Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Item Relations", 5, ""),
                    new EcommerceStandardsDocuments.ESDRecordItemRelation[0],
                    null);

            // Unsupported report: the status stays RESULT_ERROR_UNKNOWN, the records are an empty
            // array rather than null, and there are no configs.
            rESDocument = new EcommerceStandardsDocuments.ESDocumentItemRelation(
                ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN,
                ConnectorLibrary.Adaptor.setDataExportMessage(
                    CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Item Relations", 1, "Adaptor does not support exporting data."),
                new EcommerceStandardsDocuments.ESDRecordItemRelation[0], null);

            return rESDocument;
        }

        /// <summary>
        /// Get Item Groups Report
        /// </summary>
        /// <returns> Return ItemGroup Object</returns>
        public override EcommerceStandardsDocuments.ESDocumentItemGroup getItemGroups()
        {
            // Placeholder with unknown-error status and an empty item-group array, replaced on the
            // next statement.
            EcommerceStandardsDocuments.ESDocumentItemGroup rESDocument =
                new EcommerceStandardsDocuments.ESDocumentItemGroup(
                    ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN,
                    ConnectorLibrary.Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Item Groups", 5, ""),
                    new EcommerceStandardsDocuments.ESDRecordItemGroup[0],
                    null);

            // Unsupported report: the same error status and message as the other stubs, with an
            // empty record array and null configs.
            rESDocument = new EcommerceStandardsDocuments.ESDocumentItemGroup(
                ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN,
                ConnectorLibrary.Adaptor.setDataExportMessage(
                    CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Item Groups", 1, "Adaptor does not support exporting data."),
                new EcommerceStandardsDocuments.ESDRecordItemGroup[0], null);

            return rESDocument;
        }

        /// <summary>
        /// Get Surcharges Report
        /// </summary>
        /// <returns> Return Surcharge Object</returns>
        public override EcommerceStandardsDocuments.ESDocumentSurcharge getSurcharges()
        {
            // Placeholder with unknown-error status and an empty surcharge array, replaced on the
            // next statement.
            EcommerceStandardsDocuments.ESDocumentSurcharge rESDocument =
                new EcommerceStandardsDocuments.ESDocumentSurcharge(
                    ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN,
                    ConnectorLibrary.Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Surcharges", 5, ""),
                    new EcommerceStandardsDocuments.ESDRecordSurcharge[0],
                    null);

            // Unsupported report: the status stays RESULT_ERROR_UNKNOWN, and callers receive zero
            // surcharge records and no configs.
            rESDocument = new EcommerceStandardsDocuments.ESDocumentSurcharge(
                ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN,
                ConnectorLibrary.Adaptor.setDataExportMessage(
                    CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Surcharges", 1, "Adaptor does not support exporting data."),
                new EcommerceStandardsDocuments.ESDRecordSurcharge[0], null);

            return rESDocument;
        }

        /// <summary>
        /// Get Payment Types Report
        /// </summary>
        /// <returns> Return PaymentType Object</returns>
        public override EcommerceStandardsDocuments.ESDocumentPaymentType getPaymentTypes()
        {
            // Placeholder with unknown-error status and no records. It is overwritten at the end
            // once the fixed list is built, so no path returns it.
            EcommerceStandardsDocuments.ESDocumentPaymentType rESDocument =
                new EcommerceStandardsDocuments.ESDocumentPaymentType(
                    ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN,
                    ConnectorLibrary.Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Payment Types", 5, ""),
                    new EcommerceStandardsDocuments.ESDRecordPaymentType[0],
                    null);

            // The records are added in the order written below, and that order is kept in the
            // exported array.
            List<EcommerceStandardsDocuments.ESDRecordPaymentType> dataRecords = new List<EcommerceStandardsDocuments.ESDRecordPaymentType>();
            // Holds a single "dataFields" entry naming the record properties filled in for each
            // payment type.
            Dictionary<string, string> dataConfigs = new Dictionary<string, string>();

            //create data
            EcommerceStandardsDocuments.ESDRecordPaymentType tmpESDRecord = new EcommerceStandardsDocuments.ESDRecordPaymentType();
            // Each record uses the same two-letter string as both keyPaymentTypeID and
            // paymentTypeCode, an upper-case paymentMethod, and display text for the label and
            // description. For example, this first record is key "CC", method "CREDITCARD", label
            // "Credit Card".
            tmpESDRecord.keyPaymentTypeID = "CC";
            tmpESDRecord.paymentMethod = "CREDITCARD";
            tmpESDRecord.paymentTypeCode = "CC";
            tmpESDRecord.paymentTypeLabel = "Credit Card";
            tmpESDRecord.description = "Pay By Credit Card";
            dataRecords.Add(tmpESDRecord);

            // A new instance is needed before each record. Reusing tmpESDRecord without it would
            // add the same object seven times, and every entry would end up with the last values
            // assigned.
            tmpESDRecord = new EcommerceStandardsDocuments.ESDRecordPaymentType();
            tmpESDRecord.keyPaymentTypeID = "DD";
            tmpESDRecord.paymentMethod = "DIRECTDEPOSIT";
            tmpESDRecord.paymentTypeCode = "DD";
            tmpESDRecord.paymentTypeLabel = "Direct Deposit";
            tmpESDRecord.description = "Pay By Direct Deposit";
            dataRecords.Add(tmpESDRecord);

            // Key and code "PP" with the method "PROPRIETARY"; the label and description name the
            // payment service.
            tmpESDRecord = new EcommerceStandardsDocuments.ESDRecordPaymentType();
            tmpESDRecord.keyPaymentTypeID = "PP";
            tmpESDRecord.paymentMethod = "PROPRIETARY";
            tmpESDRecord.paymentTypeCode = "PP";
            tmpESDRecord.paymentTypeLabel = "PayPal";
            tmpESDRecord.description = "Pay By PayPal";
            dataRecords.Add(tmpESDRecord);

            // This entry's method is "QUOTE" and its description is "Request A Quote", so it
            // stands for asking for a quote rather than for taking a payment.
            tmpESDRecord = new EcommerceStandardsDocuments.ESDRecordPaymentType();
            tmpESDRecord.keyPaymentTypeID = "RQ";
            tmpESDRecord.paymentMethod = "QUOTE";
            tmpESDRecord.paymentTypeCode = "RQ";
            tmpESDRecord.paymentTypeLabel = "Running Quote";
            tmpESDRecord.description = "Request A Quote";
            dataRecords.Add(tmpESDRecord);

            // Key and code "AC" with the method "ACCOUNT", described as paying later on account.
            tmpESDRecord = new EcommerceStandardsDocuments.ESDRecordPaymentType();
            tmpESDRecord.keyPaymentTypeID = "AC";
            tmpESDRecord.paymentMethod = "ACCOUNT";
            tmpESDRecord.paymentTypeCode = "AC";
            tmpESDRecord.paymentTypeLabel = "On Account";
            tmpESDRecord.description = "Pay Later On Account";
            dataRecords.Add(tmpESDRecord);

            // Key and code "CD" with the method "COD", for cash on delivery.
            tmpESDRecord = new EcommerceStandardsDocuments.ESDRecordPaymentType();
            tmpESDRecord.keyPaymentTypeID = "CD";
            tmpESDRecord.paymentMethod = "COD";
            tmpESDRecord.paymentTypeCode = "CD";
            tmpESDRecord.paymentTypeLabel = "Cash On Delivery";
            tmpESDRecord.description = "Pay Cash On Delivery";
            dataRecords.Add(tmpESDRecord);

            // Key and code "NA" with the method "NONE", for orders that need no payment; it is the
            // last of the seven records.
            tmpESDRecord = new EcommerceStandardsDocuments.ESDRecordPaymentType();
            tmpESDRecord.keyPaymentTypeID = "NA";
            tmpESDRecord.paymentMethod = "NONE";
            tmpESDRecord.paymentTypeCode = "NA";
            tmpESDRecord.paymentTypeLabel = "No Payment";
            tmpESDRecord.description = "No Payment Required";
            dataRecords.Add(tmpESDRecord);

            // A comma-separated list with no spaces naming the five properties set on every record
            // above. A property added to the records needs adding here as well, because the list
            // and the records are built separately.
            dataConfigs.Add("dataFields", "keyPaymentTypeID,paymentMethod,paymentTypeCode,paymentTypeLabel,description");

            // Success status with all seven records and the configs. The message detail text is
            // empty because there is no query to report.
            rESDocument = new EcommerceStandardsDocuments.ESDocumentPaymentType(
                ConnectorLibrary.WebResultConstants.RESULT_SUCCESS,
                ConnectorLibrary.Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Payment Types", 1, ""),
                dataRecords.ToArray(), dataConfigs);

            return rESDocument;
        }

        /// <summary>
        /// Get Purchasers Report
        /// </summary>
        /// <returns> Return Purchaser Object</returns>
        public override EcommerceStandardsDocuments.ESDocumentPurchaser getPurchasers()
        {
            EcommerceStandardsDocuments.ESDocumentPurchaser rESDocument =
                new EcommerceStandardsDocuments.ESDocumentPurchaser(
                    ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN,
                    ConnectorLibrary.Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Purchasers", 5, ""),
                    new EcommerceStandardsDocuments.ESDRecordPurchaser[0],
                    null);

            rESDocument = new EcommerceStandardsDocuments.ESDocumentPurchaser(
                ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN,
                ConnectorLibrary.Adaptor.setDataExportMessage(
                    CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Purchasers", 1, "Adaptor does not support exporting data."),
                new EcommerceStandardsDocuments.ESDRecordPurchaser[0], null);

            return rESDocument;
        }

        /// <summary>
        /// Get Supplier Accounts Report
        /// </summary>
        /// <returns> Return SupplierAccount Object</returns>
        public override EcommerceStandardsDocuments.ESDocumentSupplierAccount getSupplierAccounts()
        {
            // Starts as unknown error with null records and configs. Each branch below overwrites
            // the message and status, but records and configs are attached only when the export
            // finishes, so any failure returns null dataRecords.
            EcommerceStandardsDocuments.ESDocumentSupplierAccount rESDocument =
                new EcommerceStandardsDocuments.ESDocumentSupplierAccount(
                    ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN,
                    ConnectorLibrary.Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", 5, ""),
                    null,
                    null);

            // Collects one record for each returned row whose key column is mapped and not null.
            List<EcommerceStandardsDocuments.ESDRecordSupplierAccount> dataRecords = new List<EcommerceStandardsDocuments.ESDRecordSupplierAccount>();
            EcommerceStandardsDocuments.ESDRecordSupplierAccount tmpESDRecord = null;
            // Becomes true only after the whole reader loop and the column list complete without
            // an exception; it is the only gate on attaching records and setting success at the
            // end.
            bool exportData = false;
            Dictionary<string, string> dataConfigs = new Dictionary<string, string>();
            // Stays null when the mapping list has no "exportsupplieraccount" entry, which sends
            // control to the incorrect-configuration branch.
            ConnectorLibrary.AdaptorDataMapping mapping = null;

            if (adaptorDataMappingList.ContainsKey("exportsupplieraccount"))
            {
                mapping = adaptorDataMappingList["exportsupplieraccount"];
            }

            // A mapping whose builtDataQuery is empty is treated the same as a missing mapping,
            // and nothing is sent to the data source.
            if (mapping != null && mapping.builtDataQuery.Length > 0)
            {
                try
                {
                    // The ODBC connection string names a DSN taken from the DataSourceName adaptor
                    // property and adds SUPPRESS_WARNINGS=true. Any exception from reading the
                    // property, building the connection or opening it falls to the outer catch.
                    string connectStr = "dsn=" + properties.getAdaptorProperty("DataSourceName") + ";SUPPRESS_WARNINGS=true;";
                    OdbcConnection conn = new OdbcConnection(connectStr);
                    OdbcCommand comm = new OdbcCommand(mapping.builtDataQuery, conn);

                    // The two try levels keep the failure kinds apart. Exceptions from opening the
                    // connection reach the outer catch and give an incorrect-configuration status,
                    // while exceptions from running the query or reading rows reach the inner
                    // catch and give a data-source-processing status.
                    conn.Open();
                    try
                    {
                        OdbcDataReader RecordSet = comm.ExecuteReader();
                        while (RecordSet.Read())
                        {
                            // A row becomes a record only if keySupplierAccountID is in
                            // exportFieldMap and its column is not DBNull. The && checks the map
                            // first, so an unmapped alias is never looked up in the row. If the
                            // key is not mapped at all, every row is skipped and the export still
                            // succeeds with an empty array.
                            if ((mapping.exportFieldMap.ContainsKey("keySupplierAccountID")) && (RecordSet[mapping.getDataMappingFieldAlias("keySupplierAccountID")] != System.DBNull.Value))
                            {
                                tmpESDRecord = new EcommerceStandardsDocuments.ESDRecordSupplierAccount();
                                // Every text value is converted with ToString and trimmed, so a
                                // value such as "SUP001   " is stored as "SUP001".
                                tmpESDRecord.keySupplierAccountID = RecordSet[mapping.getDataMappingFieldAlias("keySupplierAccountID")].ToString().Trim();

                                /* keyPriceLevelID */
                                if ((mapping.exportFieldMap.ContainsKey("keyPriceLevelID")) && (RecordSet[mapping.getDataMappingFieldAlias("keyPriceLevelID")] != System.DBNull.Value))
                                {
                                    // Optional fields all follow the same rule: if the field is
                                    // mapped and its column is not null, it is copied as trimmed
                                    // text; otherwise the record keeps its default value.
                                    tmpESDRecord.keyPriceLevelID = RecordSet[mapping.getDataMappingFieldAlias("keyPriceLevelID")].ToString().Trim();
                                }

                                /* supplierAccountCode */
                                if ((mapping.exportFieldMap.ContainsKey("supplierAccountCode")) && (RecordSet[mapping.getDataMappingFieldAlias("supplierAccountCode")] != System.DBNull.Value))
                                {
                                    tmpESDRecord.supplierAccountCode = RecordSet[mapping.getDataMappingFieldAlias("supplierAccountCode")].ToString().Trim();
                                }

                                /* accountName */
                                if ((mapping.exportFieldMap.ContainsKey("accountName")) && (RecordSet[mapping.getDataMappingFieldAlias("accountName")] != System.DBNull.Value))
                                {
                                    tmpESDRecord.accountName = RecordSet[mapping.getDataMappingFieldAlias("accountName")].ToString().Trim();
                                }

                                /* contactName */
                                if ((mapping.exportFieldMap.ContainsKey("contactName")) && (RecordSet[mapping.getDataMappingFieldAlias("contactName")] != System.DBNull.Value))
                                {
                                    tmpESDRecord.contactName = RecordSet[mapping.getDataMappingFieldAlias("contactName")].ToString().Trim();
                                }

                                /* orgName */
                                if ((mapping.exportFieldMap.ContainsKey("orgName")) && (RecordSet[mapping.getDataMappingFieldAlias("orgName")] != System.DBNull.Value))
                                {
                                    tmpESDRecord.orgName = RecordSet[mapping.getDataMappingFieldAlias("orgName")].ToString().Trim();
                                }

                                /* authorityNumbers */
                                if ((mapping.exportFieldMap.ContainsKey("authorityNumbers")) && (RecordSet[mapping.getDataMappingFieldAlias("authorityNumbers")] != System.DBNull.Value))
                                {
                                    // The authority fields take a single column value and wrap it
                                    // in a one-element array; the value is not split.
                                    tmpESDRecord.authorityNumbers = new string[] { RecordSet[mapping.getDataMappingFieldAlias("authorityNumbers")].ToString().Trim() };
                                }

                                /* authorityNumberLabels */
                                if ((mapping.exportFieldMap.ContainsKey("authorityNumberLabels")) && (RecordSet[mapping.getDataMappingFieldAlias("authorityNumberLabels")] != System.DBNull.Value))
                                {
                                    tmpESDRecord.authorityNumberLabels = new string[] { RecordSet[mapping.getDataMappingFieldAlias("authorityNumberLabels")].ToString().Trim() };
                                }

                                /* authorityNumberTypes */
                                if ((mapping.exportFieldMap.ContainsKey("authorityNumberTypes")) && (RecordSet[mapping.getDataMappingFieldAlias("authorityNumberTypes")] != System.DBNull.Value))
                                {
                                    try
                                    {
                                        // If the column text is not an integer, Convert.ToInt32
                                        // throws and the empty catch leaves authorityNumberTypes
                                        // unset, while the record is still kept. For example, "2"
                                        // becomes {2}, and "X" leaves the field unset.
                                        tmpESDRecord.authorityNumberTypes = new int[] { Convert.ToInt32(RecordSet[mapping.getDataMappingFieldAlias("authorityNumberTypes")].ToString()) };
                                    }
                                    catch
                                    {
                                    }
                                }

                                /* email */
                                if ((mapping.exportFieldMap.ContainsKey("email")) && (RecordSet[mapping.getDataMappingFieldAlias("email")] != System.DBNull.Value))
                                {
                                    // Email and phone are copied as trimmed text without any
                                    // format check.
                                    tmpESDRecord.email = RecordSet[mapping.getDataMappingFieldAlias("email")].ToString().Trim();
                                }

                                /* phone */
                                if ((mapping.exportFieldMap.ContainsKey("phone")) && (RecordSet[mapping.getDataMappingFieldAlias("phone")] != System.DBNull.Value))
                                {
                                    tmpESDRecord.phone = RecordSet[mapping.getDataMappingFieldAlias("phone")].ToString().Trim();
                                }

                                /* accountClass */
                                if ((mapping.exportFieldMap.ContainsKey("accountClass")) && (RecordSet[mapping.getDataMappingFieldAlias("accountClass")] != System.DBNull.Value))
                                {
                                    tmpESDRecord.accountClass = RecordSet[mapping.getDataMappingFieldAlias("accountClass")].ToString().Trim();
                                }

                                /* paymentTypes */
                                if ((mapping.exportFieldMap.ContainsKey("paymentTypes")) && (RecordSet[mapping.getDataMappingFieldAlias("paymentTypes")] != System.DBNull.Value))
                                {
                                    // paymentTypes is stored as one trimmed string exactly as the
                                    // column holds it.
                                    tmpESDRecord.paymentTypes = RecordSet[mapping.getDataMappingFieldAlias("paymentTypes")].ToString().Trim();
                                }

                                /* keyPurchaserID */
                                if ((mapping.exportFieldMap.ContainsKey("keyPurchaserID")) && (RecordSet[mapping.getDataMappingFieldAlias("keyPurchaserID")] != System.DBNull.Value))
                                {
                                    // keyPurchaserID is copied as text; nothing checks it against
                                    // getPurchasers, which returns no records.
                                    tmpESDRecord.keyPurchaserID = RecordSet[mapping.getDataMappingFieldAlias("keyPurchaserID")].ToString().Trim();
                                }

                                /* territory */
                                if ((mapping.exportFieldMap.ContainsKey("territory")) && (RecordSet[mapping.getDataMappingFieldAlias("territory")] != System.DBNull.Value))
                                {
                                    tmpESDRecord.territory = RecordSet[mapping.getDataMappingFieldAlias("territory")].ToString().Trim();
                                }

                                /* shippingMethod */
                                if ((mapping.exportFieldMap.ContainsKey("shippingMethod")) && (RecordSet[mapping.getDataMappingFieldAlias("shippingMethod")] != System.DBNull.Value))
                                {
                                    tmpESDRecord.shippingMethod = RecordSet[mapping.getDataMappingFieldAlias("shippingMethod")].ToString().Trim();
                                }

                                /* isOnHold */
                                if ((mapping.exportFieldMap.ContainsKey("isOnHold")) && (RecordSet[mapping.getDataMappingFieldAlias("isOnHold")] != System.DBNull.Value))
                                {
                                    // Present flags are normalised to "Y" or "N". Only the exact
                                    // trimmed value "Y" gives "Y", so "y", "1" or "Yes" all become
                                    // "N", because the comparison is exact and case-sensitive.
                                    string tmpFlag = RecordSet[mapping.getDataMappingFieldAlias("isOnHold")].ToString().Trim();
                                    tmpESDRecord.isOnHold = "N"; //ESD cannot accept NULL
                                    if (tmpFlag == "Y")
                                    {
                                        tmpESDRecord.isOnHold = "Y";
                                    }
                                }

                                /* isOutsideBalance */
                                if ((mapping.exportFieldMap.ContainsKey("isOutsideBalance")) && (RecordSet[mapping.getDataMappingFieldAlias("isOutsideBalance")] != System.DBNull.Value))
                                {
                                    // Same normalisation as isOnHold: a mapped, non-null column
                                    // gives "Y" only for the exact trimmed text "Y", and "N"
                                    // otherwise.
                                    string tmpFlag = RecordSet[mapping.getDataMappingFieldAlias("isOutsideBalance")].ToString().Trim();
                                    tmpESDRecord.isOutsideBalance = "N"; //ESD cannot accept NULL
                                    if (tmpFlag == "Y")
                                    {
                                        tmpESDRecord.isOutsideBalance = "Y";
                                    }
                                }

                                /* isOutsideTerms */
                                if ((mapping.exportFieldMap.ContainsKey("isOutsideTerms")) && (RecordSet[mapping.getDataMappingFieldAlias("isOutsideTerms")] != System.DBNull.Value))
                                {
                                    // Same normalisation again; an unmapped or null column leaves
                                    // the flag at the record's default rather than "N".
                                    string tmpFlag = RecordSet[mapping.getDataMappingFieldAlias("isOutsideTerms")].ToString().Trim();
                                    tmpESDRecord.isOutsideTerms = "N"; //ESD cannot accept NULL
                                    if (tmpFlag == "Y")
                                    {
                                        tmpESDRecord.isOutsideTerms = "Y";
                                    }
                                }

                                /* balance */
                                if ((mapping.exportFieldMap.ContainsKey("balance")) && (RecordSet[mapping.getDataMappingFieldAlias("balance")] != System.DBNull.Value))
                                {
                                    try
                                    {
                                        // Converts the raw column value, not trimmed text. A value
                                        // that cannot be converted falls back to 0.00; for
                                        // example, "abc" gives 0.00 and 125.5 gives 125.50. A null
                                        // column skips this block entirely, so the balance keeps
                                        // its default.
                                        tmpESDRecord.balance = Convert.ToDecimal(RecordSet[mapping.getDataMappingFieldAlias("balance")]);
                                    }
                                    catch (Exception)
                                    {
                                        tmpESDRecord.balance = 0.00M;
                                    }
                                }

                                /* limit */
                                if ((mapping.exportFieldMap.ContainsKey("limit")) && (RecordSet[mapping.getDataMappingFieldAlias("limit")] != System.DBNull.Value))
                                {
                                    try
                                    {
                                        // The limit follows the same rule as balance: it is
                                        // converted directly, and any conversion failure stores
                                        // 0.00.
                                        tmpESDRecord.limit = Convert.ToDecimal(RecordSet[mapping.getDataMappingFieldAlias("limit")]);
                                    }
                                    catch (Exception)
                                    {
                                        tmpESDRecord.limit = 0.00M;
                                    }
                                }

                                /* termsType */
                                if ((mapping.exportFieldMap.ContainsKey("termsType")) && (RecordSet[mapping.getDataMappingFieldAlias("termsType")] != System.DBNull.Value))
                                {
                                    // termsType is kept only if it exactly matches one of five
                                    // payment-terms constants taken from ESDRecordCustomerAccount.
                                    // Any other text, including an empty string or a different
                                    // letter case, is replaced with ACCOUNT_PAYMENT_TERMS_NA.
                                    tmpESDRecord.termsType = RecordSet[mapping.getDataMappingFieldAlias("termsType")].ToString().Trim();
                                    if (!(tmpESDRecord.termsType == EcommerceStandardsDocuments.ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_CASH_ON_DELIVERY ||
                                        tmpESDRecord.termsType == EcommerceStandardsDocuments.ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH ||
                                        tmpESDRecord.termsType == EcommerceStandardsDocuments.ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH_AFTER_DAY_OF_MONTH ||
                                        tmpESDRecord.termsType == EcommerceStandardsDocuments.ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_GIVEN_NO_DAYS ||
                                        tmpESDRecord.termsType == EcommerceStandardsDocuments.ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NO_DAYS_AFTER_END_OF_MONTH
                                        ))
                                    {
                                        tmpESDRecord.termsType = EcommerceStandardsDocuments.ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NA;
                                    }
                                }

                                /* termsDescription */
                                if ((mapping.exportFieldMap.ContainsKey("termsDescription")) && (RecordSet[mapping.getDataMappingFieldAlias("termsDescription")] != System.DBNull.Value))
                                {
                                    // The terms description is copied as trimmed text; it is not
                                    // checked against termsType.
                                    tmpESDRecord.termsDescription = RecordSet[mapping.getDataMappingFieldAlias("termsDescription")].ToString().Trim();
                                }

                                /* termsValue1 */
                                if ((mapping.exportFieldMap.ContainsKey("termsValue1")) && (RecordSet[mapping.getDataMappingFieldAlias("termsValue1")] != System.DBNull.Value))
                                {
                                    // termsValue1 is kept as text and is not parsed, so a
                                    // non-numeric value passes through unchanged.
                                    tmpESDRecord.termsValue1 = RecordSet[mapping.getDataMappingFieldAlias("termsValue1")].ToString().Trim();
                                }

                                /* termsValue2 */
                                if ((mapping.exportFieldMap.ContainsKey("termsValue2")) && (RecordSet[mapping.getDataMappingFieldAlias("termsValue2")] != System.DBNull.Value))
                                {
                                    // termsValue2 follows the same rule as termsValue1: trimmed
                                    // text with no parsing.
                                    tmpESDRecord.termsValue2 = RecordSet[mapping.getDataMappingFieldAlias("termsValue2")].ToString().Trim();
                                }

                                // The record is added only inside the key check, so every exported
                                // record has a keySupplierAccountID.
                                dataRecords.Add(tmpESDRecord);
                            }
                        }

                        // The column list comes from exportFieldMap through generateColumnList, so
                        // it reflects what the mapping declares, not which values were actually
                        // present in the rows.
                        dataConfigs.Add("dataFields", generateColumnList(mapping.exportFieldMap));
                        exportData = true;

                        // On success, the message detail text carries the query that was run.
                        rESDocument.message = ConnectorLibrary.Adaptor.setDataExportMessage(
                      CONNECTOR_INTERNAL_NAME,
                      CONNECTOR_EXTERNAL_NAME,
                      "Supplier Accounts",
                      1,
                      mapping.builtDataQuery);
                    }
                    catch (Exception exData)
                    {
                        // A failure while querying or reading puts the exception text in the
                        // message and sets a data-source-processing status. exportData stays
                        // false, so any records read before the failure are discarded.
                        rESDocument.message = ConnectorLibrary.Adaptor.setDataExportMessage(
                            CONNECTOR_INTERNAL_NAME,
                            CONNECTOR_EXTERNAL_NAME,
                            "Supplier Accounts",
                            4,
                            exData.Message);

                        rESDocument.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // This line runs whether the inner block succeeded or failed, because the
                    // inner catch does not rethrow.
                    conn.Close();
                }
                catch (Exception exConn)
                {
                    // A failure before or during opening the connection records the exception text
                    // and reports incorrect configuration; no query has run on this path.
                    rESDocument.message = ConnectorLibrary.Adaptor.setDataExportMessage(
                        CONNECTOR_INTERNAL_NAME,
                        CONNECTOR_EXTERNAL_NAME,
                        "Supplier Accounts",
                        3,
                        exConn.Message);

                    rESDocument.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                }
            }
            else
            {
                // No usable mapping or query: the message detail text is empty, and the status
                // marks the connector configuration as incorrect.
                rESDocument.message = ConnectorLibrary.Adaptor.setDataExportMessage(
                    CONNECTOR_INTERNAL_NAME,
                    CONNECTOR_EXTERNAL_NAME,
                    "Supplier Accounts",
                    6,
                    "");

                rESDocument.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Only a finished export attaches records and configs and changes the status to
            // success; the message was already set inside the try.
            if (exportData)
            {
                //add documents
                rESDocument.dataRecords = dataRecords.ToArray();
                rESDocument.configs = dataConfigs;
                rESDocument.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_SUCCESS;
            }

            // The document returned here holds either the full success result or the status and
            // message from whichever step failed, with null records.
            return rESDocument;
        }

        #endregion

    }
}
