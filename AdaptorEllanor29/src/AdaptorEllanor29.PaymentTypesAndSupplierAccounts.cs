/*
 * Answers several of a connector adaptor's export requests. Each answer is a document holding a
 * result status, a message from setDataExportMessage, a record array and an optional configs map.
 * Item relations, item groups, surcharges, purchasers and the customer account enquiry report each
 * replace their first document with an unknown-error document saying exporting is not supported.
 * Payment types come from a fixed in-code list of seven records returned with success. Supplier
 * accounts are read over ODBC using the query and field map in the "exportsupplieraccount" entry
 * of adaptorDataMappingList, and records, configs and success are attached only after every row
 * has been read.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;

using EcommerceStandardsDocuments;
using ConnectorLibrary;

namespace AdaptorEllanor29
{
    public partial class AdaptorEllanor29 : Adaptor
    {
        /// <summary>
        /// Gets accounting reports for the customer account.
        /// </summary>
        /// <param name="keyCustomerAccountID">^CP^Key Customer Account ID. For example, for order based reports this is a Key Customer Account ID (KCAID) but for invoice based reports this value is a Key Location ID (KLID).^C^</param>
        /// <param name="recordType">^CP^Type of records to display. May be either 'INV' (Invoice), 'ORD' (Order), 'PMT' (Payment), 'CRN' (Credit Note) or 'All' for all.^C^</param>
        /// <param name="reportID">^CP^Unique Report ID from report definition file.^C^</param>
        /// <param name="orderByField">^CP^Field to order request records by.^C^</param>
        /// <param name="orderByDirection">^CP^Sort direction of order. Value 'A' = ascending or 'D' = descending.^C^</param>
        /// <param name="pageNumber">^CP^Current page number if pagination is enabled.^C^</param>
        /// <param name="numberOfRecords">^CP^Number of records returned if pagination is enabled, -1 gets all records.^C^</param>
        /// <returns>^CDOC^ESD.CustomerAccountEnquiryLine^CDOC^</returns>
        public override ESDocumentCustomerAccountEnquiryLine getCustomerAccountEnquiryLineReport(
            string keyCustomerAccountID,
            string recordType,
            string reportID,
            string orderByField,
            string orderByDirection,
            int pageNumber,
            int numberOfRecords
        )
        {
            // This first document is only a starting value with an unknown-error status; the
            // assignment further down replaces it unconditionally, so it never reaches the caller.
            ESDocumentCustomerAccountEnquiryLine responseDoc = new ESDocumentCustomerAccountEnquiryLine(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry Line Report", 5, ""),
                null
            );
            // These assets are for internal use by the API, do not alter.
            bool reportSuccessfullyBuilt = false;
            AdaptorDataMapping aboutDataMapping = null;

            // Alter the section below.
            responseDoc = new ESDocumentCustomerAccountEnquiryLine(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry Line Report", 1, "Adaptor does not support exporting data."),
                null
            );

            // The returned document carries a null record array here, while the other unsupported
            // exports in this file pass an empty array, so callers reading dataRecords must allow
            // for null from this report.
            return responseDoc;
        }

        /// <summary>
        /// Gets item relations.
        /// </summary>
        /// <returns>^CDOC^ESD.ItemRelation^CDOC^</returns>
        public override ESDocumentItemRelation getItemRelations()
        {
            // Starting value only; it is replaced below before the method returns, so its message
            // is never seen by the caller.
            ESDocumentItemRelation responseDoc = new ESDocumentItemRelation(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Item Relations", 5, ""),
                new ESDRecordItemRelation[0],
                null
            );
            // These assets are for internal use by the API, do not alter.
            bool reportSuccessfullyBuilt = false;
            AdaptorDataMapping aboutDataMapping = null;

            // Alter the section below.
            responseDoc = new ESDocumentItemRelation(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Item Relations", 1, "Adaptor does not support exporting data."),
                new ESDRecordItemRelation[0],
                null
            );

            // Returns an unknown-error status with an empty ESDRecordItemRelation array and null
            // configs, so a caller iterating the records sees zero entries rather than a null
            // array.
            return responseDoc;
        }

        /// <summary>
        /// Gets item groups.
        /// </summary>
        /// <returns>^CDOC^ESD.ItemGroup^CDOC^</returns>
        public override ESDocumentItemGroup getItemGroups()
        {
            // Starting value only; the unsupported-export document built below replaces it in
            // every call.
            ESDocumentItemGroup responseDoc = new ESDocumentItemGroup(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Item Groups", 5, ""),
                new ESDRecordItemGroup[0],
                null
            );
            // These assets are for internal use by the API, do not alter.
            bool reportSuccessfullyBuilt = false;
            AdaptorDataMapping aboutDataMapping = null;

            // Alter the section below.
            responseDoc = new ESDocumentItemGroup(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Item Groups", 1, "Adaptor does not support exporting data."),
                new ESDRecordItemGroup[0],
                null
            );


            // Returns an unknown-error status, an empty ESDRecordItemGroup array and null configs.
            return responseDoc;
        }

        /// <summary>
        /// Gets surcharges.
        /// </summary>
        /// <returns>^CDOC^ESD.Surcharge^CDOC^</returns>
        public override ESDocumentSurcharge getSurcharges()
        {
            // Starting value only; the unsupported-export document built below replaces it in
            // every call.
            ESDocumentSurcharge responseDoc = new ESDocumentSurcharge(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Surcharges", 5, ""),
                new ESDRecordSurcharge[0],
                null
            );
            // These assets are for internal use by the API, do not alter.
            bool reportSuccessfullyBuilt = false;
            AdaptorDataMapping aboutDataMapping = null;

            // Alter the section below.
            responseDoc = new ESDocumentSurcharge(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Surcharges", 11, "Adaptor does not support exporting data."),
                new ESDRecordSurcharge[0],
                null
            );

            // Returns an unknown-error status with an empty ESDRecordSurcharge array and null
            // configs.
            return responseDoc;
        }

        /// <summary>
        /// Gets payment types.
        /// </summary>
        /// <returns>^CDOC^ESD.PaymentType^CDOC^</returns>
        public override ESDocumentPaymentType getPaymentTypes()
        {
            // Placeholder document; it is unconditionally replaced by the success document built
            // at the end of the method, since nothing between can fail on external input.
            ESDocumentPaymentType responseDoc = new ESDocumentPaymentType(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Payment Types", 5, ""),
                new ESDRecordPaymentType[0],
                null
            );
            // The returned array keeps the order of the Add calls below: CC, DD, PP, RQ, AC, CD,
            // then NA.
            List<ESDRecordPaymentType> paymentTypeList = new List<ESDRecordPaymentType>();
            // Holds only the "dataFields" entry, which tells the receiver which record fields are
            // populated.
            Dictionary<string, string> configs = new Dictionary<string, string>();

            // A new record object is created before each entry because the list stores references;
            // filling and re-adding one shared object would leave all seven list slots pointing at
            // the values of the last entry.
            ESDRecordPaymentType tempRecord = new ESDRecordPaymentType();
            // TempRecord 0 => credit card.
            tempRecord.keyPaymentTypeID = "CC";
            // In every entry keyPaymentTypeID and paymentTypeCode are set to the same two-letter
            // value, while paymentMethod holds a separate upper-case method name.
            tempRecord.paymentMethod = "CREDITCARD";
            tempRecord.paymentTypeCode = "CC";
            tempRecord.paymentTypeLabel = "Credit Card";
            tempRecord.description = "Pay By Credit Card";
            paymentTypeList.Add(tempRecord);

            // TempRecord 1 => direct deposit.
            tempRecord = new ESDRecordPaymentType();
            tempRecord.keyPaymentTypeID = "DD";
            tempRecord.paymentMethod = "DIRECTDEPOSIT";
            tempRecord.paymentTypeCode = "DD";
            tempRecord.paymentTypeLabel = "Direct Deposit";
            tempRecord.description = "Pay By Direct Deposit";
            paymentTypeList.Add(tempRecord);

            // TempRecord 2 => PayPal.
            tempRecord = new ESDRecordPaymentType();
            tempRecord.keyPaymentTypeID = "PP";
            // This entry uses the method name "PROPRIETARY" rather than a name for the payment
            // kind, with the label and description carrying "PayPal".
            tempRecord.paymentMethod = "PROPRIETARY";
            tempRecord.paymentTypeCode = "PP";
            tempRecord.paymentTypeLabel = "PayPal";
            tempRecord.description = "Pay By PayPal";
            paymentTypeList.Add(tempRecord);

            // TempRecord => 3 Running Quote.
            tempRecord = new ESDRecordPaymentType();
            tempRecord.keyPaymentTypeID = "RQ";
            // This entry uses method "QUOTE", which the record's own label and description present
            // as requesting a quote rather than paying.
            tempRecord.paymentMethod = "QUOTE";
            tempRecord.paymentTypeCode = "RQ";
            tempRecord.paymentTypeLabel = "Running Quote";
            tempRecord.description = "Request A Quote";
            paymentTypeList.Add(tempRecord);

            // TempRecord => 4 AC = Account.
            tempRecord = new ESDRecordPaymentType();
            tempRecord.keyPaymentTypeID = "AC";
            // Account payment is labelled "On Account" and described as paying later, with method
            // "ACCOUNT".
            tempRecord.paymentMethod = "ACCOUNT";
            tempRecord.paymentTypeCode = "AC";
            tempRecord.paymentTypeLabel = "On Account";
            tempRecord.description = "Pay Later On Account";
            paymentTypeList.Add(tempRecord);

            // TempRecord => 5 cash-on-delivery.
            tempRecord = new ESDRecordPaymentType();
            tempRecord.keyPaymentTypeID = "CD";
            tempRecord.paymentMethod = "COD";
            tempRecord.paymentTypeCode = "CD";
            tempRecord.paymentTypeLabel = "Cash On Delivery";
            tempRecord.description = "Pay Cash On Delivery";
            paymentTypeList.Add(tempRecord);

            // TempRecord => 6 none.
            tempRecord = new ESDRecordPaymentType();
            tempRecord.keyPaymentTypeID = "NA";
            // The "NA" entry with method "NONE" is kept in the list so a no-payment choice is
            // offered alongside the others.
            tempRecord.paymentMethod = "NONE";
            tempRecord.paymentTypeCode = "NA";
            tempRecord.paymentTypeLabel = "No Payment";
            tempRecord.description = "No Payment Required";
            paymentTypeList.Add(tempRecord);

            // The comma-separated names, without spaces, must match the five fields set on every
            // record above; a field added to the records needs adding here too or the receiver
            // will not be told it is populated.
            configs.Add(
                "dataFields",
                "keyPaymentTypeID,paymentMethod,paymentTypeCode,paymentTypeLabel,description"
            );
            // The records are copied into an array for the document, and the status is success
            // with an empty message detail.
            responseDoc = new ESDocumentPaymentType(
                WebResultConstants.RESULT_SUCCESS,
                setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Payment Types", 1, ""),
                paymentTypeList.ToArray(),
                configs
            );

            // The result never depends on a database or on the data mappings, so this export
            // succeeds even when the adaptor has no connection configured.
            return responseDoc;
        }

        /// <summary>
        /// Gets the purchasers.
        /// </summary>
        /// <returns>^CDOC^ESD.Purchaser^CDOC^</returns>
        public override ESDocumentPurchaser getPurchasers()
        {
            // Starting value only; the unsupported-export document built below replaces it in
            // every call.
            ESDocumentPurchaser responseDoc = new ESDocumentPurchaser(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Purchasers", 5, ""),
                new ESDRecordPurchaser[0],
                null
            );
            // These assets are for internal use by the API, do not alter.
            bool reportSuccessfullyBuilt = false;
            AdaptorDataMapping aboutDataMapping = null;

            // Alter the section below.
            responseDoc = new ESDocumentPurchaser(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Purchasers", 1, "Adaptor does not support exporting data."),
                new ESDRecordPurchaser[0],
                null
            );

            // Returns an unknown-error status, an empty ESDRecordPurchaser array and null configs.
            return responseDoc;
        }

        /// <summary>
        /// Gets the supplier accounts.
        /// </summary>
        /// <returns>Document containing the records requested.</returns>
        /// <returns>^CDOC^ESD.SupplierAccount^CDOC^</returns>
        public override ESDocumentSupplierAccount getSupplierAccounts()
        {
            // Records and configs start null and are set only in the success block at the end, so
            // every failure path returns a document with null dataRecords and null configs.
            ESDocumentSupplierAccount responseDoc = new ESDocumentSupplierAccount(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", 5, ""),
                null,
                null
            );
            // Collects one record per qualifying database row, in the order the query returns
            // them.
            List<ESDRecordSupplierAccount> listResponseRecords = new List<ESDRecordSupplierAccount>();
            // Reassigned to a new instance for each qualifying row, so list entries never share an
            // object.
            ESDRecordSupplierAccount tempRecord = null;
            // This is for internal use by API, do not alter.
            bool reportSuccessfullyBuilt = false;
            // Receives only "dataFields" after a full successful read.
            Dictionary<string, string> configs = new Dictionary<string, string> { };
            Dictionary<string, int> exportCustomerRecordProcessingSummary = new Dictionary<string, int> { };
            AdaptorDataMapping aboutDataMapping = null;
            // The key is checked first because the dictionary indexer would throw for a missing
            // key; without a mapping, aboutDataMapping stays null and the method takes the
            // configuration-error branch.
            if (adaptorDataMappingList.ContainsKey("exportsupplieraccount"))
            {
                aboutDataMapping = adaptorDataMappingList["exportsupplieraccount"];
            }

            // Alter the section below.
            if (aboutDataMapping != null && aboutDataMapping.builtDataQuery.Length > 0)
            {
                // This outer try covers building and opening the connection; an exception here is
                // reported with message code 3 and an incorrect-configuration status, and the
                // records list is not used.
                try
                {
                    // The connection string is produced by getDatabaseConnectionString from the
                    // adaptor's properties.
                    OdbcConnection dbConnection = new OdbcConnection(getDatabaseConnectionString(properties));
                    // The mapping's builtDataQuery is run exactly as stored, and the mapped field
                    // aliases are expected to appear as column names in its result.
                    OdbcCommand dbCommand = new OdbcCommand(aboutDataMapping.builtDataQuery, dbConnection);
                    // The connection must be open before ExecuteReader is called on the command
                    // below.
                    dbConnection.Open();

                    // This inner try covers executing the query and reading rows; an exception
                    // here reports code 4 with a data-source-processing status, and records
                    // already collected are dropped because the success flag is never set.
                    try
                    {
                        // The reader is forward-only, so each column is read from the current row
                        // while building that row's record.
                        OdbcDataReader dbResult = dbCommand.ExecuteReader();
                        // Read moves to the next row and returns false once the results are
                        // exhausted, which ends the loop.
                        while (dbResult.Read())
                        {
                            // Rows whose key is NULL are skipped entirely. If keySupplierAccountID
                            // is not in exportFieldMap, no row yields a record and the result is
                            // success with an empty array. The ContainsKey test comes first and &&
                            // stops evaluation, so the reader is never indexed by the alias of an
                            // unmapped field.
                            if (
                                   aboutDataMapping.exportFieldMap.ContainsKey("keySupplierAccountID")
                                   && !(dbResult[aboutDataMapping.getDataMappingFieldAlias("keySupplierAccountID")] is DBNull)
                               )
                            {
                                // Each qualifying row gets its own record, so later rows cannot
                                // overwrite values already added to the list.
                                tempRecord = new ESDRecordSupplierAccount();
                                // Values go through ToString and Trim, so a padded fixed-width
                                // column such as "SUP01   " is stored as "SUP01".
                                tempRecord.keySupplierAccountID = dbResult[aboutDataMapping.getDataMappingFieldAlias("keySupplierAccountID")].ToString().Trim();
                                // Every optional field follows the same rule as the key: it is set
                                // only when the field is mapped and the column is not NULL,
                                // otherwise it keeps the record's default value.
                                if (
                                    aboutDataMapping.exportFieldMap.ContainsKey("keyPriceLevelID")
                                    && !(dbResult[aboutDataMapping.getDataMappingFieldAlias("keyPriceLevelID")] is DBNull)
                                )
                                {
                                    tempRecord.keyPriceLevelID = dbResult[aboutDataMapping.getDataMappingFieldAlias("keyPriceLevelID")].ToString().Trim();
                                }
                                if (
                                    aboutDataMapping.exportFieldMap.ContainsKey("supplierAccountCode")
                                    && !(dbResult[aboutDataMapping.getDataMappingFieldAlias("supplierAccountCode")] is DBNull)
                                )
                                {
                                    tempRecord.supplierAccountCode = dbResult[aboutDataMapping.getDataMappingFieldAlias("supplierAccountCode")].ToString().Trim();
                                }
                                if (
                                    aboutDataMapping.exportFieldMap.ContainsKey("accountName")
                                    && !(dbResult[aboutDataMapping.getDataMappingFieldAlias("accountName")] is DBNull)
                                )
                                {
                                    tempRecord.accountName = dbResult[aboutDataMapping.getDataMappingFieldAlias("accountName")].ToString().Trim();
                                }
                                if (
                                    aboutDataMapping.exportFieldMap.ContainsKey("contactName")
                                    && !(dbResult[aboutDataMapping.getDataMappingFieldAlias("contactName")] is DBNull)
                                )
                                {
                                    tempRecord.contactName = dbResult[aboutDataMapping.getDataMappingFieldAlias("contactName")].ToString().Trim();
                                }
                                if (
                                    aboutDataMapping.exportFieldMap.ContainsKey("orgName")
                                    && !(dbResult[aboutDataMapping.getDataMappingFieldAlias("orgName")] is DBNull)
                                )
                                {
                                    tempRecord.orgName = dbResult[aboutDataMapping.getDataMappingFieldAlias("orgName")].ToString().Trim();
                                }
                                if (
                                    aboutDataMapping.exportFieldMap.ContainsKey("authorityNumbers")
                                    && !(dbResult[aboutDataMapping.getDataMappingFieldAlias("authorityNumbers")] is DBNull)
                                )
                                {
                                    // The record field is an array, but one column fills it with a
                                    // single trimmed element, e.g. a column value "ABN 123"
                                    // becomes an array holding just "ABN 123".
                                    tempRecord.authorityNumbers = new string[]{dbResult[aboutDataMapping.getDataMappingFieldAlias("authorityNumbers")].ToString().Trim()};
                                }
                                if (
                                    aboutDataMapping.exportFieldMap.ContainsKey("authorityNumberLabels")
                                    && !(dbResult[aboutDataMapping.getDataMappingFieldAlias("authorityNumberLabels")] is DBNull)
                                )
                                {
                                    // Same single-element rule as authorityNumbers, so the label
                                    // array lines up with the one-element number array when both
                                    // are mapped.
                                    tempRecord.authorityNumberLabels = new string[]{dbResult[aboutDataMapping.getDataMappingFieldAlias("authorityNumberLabels")].ToString().Trim()};
                                }
                                if (
                                    aboutDataMapping.exportFieldMap.ContainsKey("authorityNumberTypes")
                                    && !(dbResult[aboutDataMapping.getDataMappingFieldAlias("authorityNumberTypes")] is DBNull)
                                )
                                {
                                    // The column text is parsed to an int and wrapped in a
                                    // one-element array, e.g. "2" becomes [2]. A value that does
                                    // not parse, such as "abc", throws inside this try, leaves
                                    // authorityNumberTypes at its default, and the row is still
                                    // exported.
                                    try
                                    {
                                        tempRecord.authorityNumberTypes = new int[]{Convert.ToInt32(dbResult[aboutDataMapping.getDataMappingFieldAlias("authorityNumberTypes")].ToString())};
                                    }
                                    catch { }
                                }
                                if (
                                    aboutDataMapping.exportFieldMap.ContainsKey("email")
                                    && !(dbResult[aboutDataMapping.getDataMappingFieldAlias("email")] is DBNull)
                                )
                                {
                                    tempRecord.email = dbResult[aboutDataMapping.getDataMappingFieldAlias("email")].ToString().Trim();
                                }
                                if (
                                    aboutDataMapping.exportFieldMap.ContainsKey("phone")
                                    && !(dbResult[aboutDataMapping.getDataMappingFieldAlias("phone")] is DBNull)
                                )
                                {
                                    tempRecord.phone = dbResult[aboutDataMapping.getDataMappingFieldAlias("phone")].ToString().Trim();
                                }
                                if (
                                    aboutDataMapping.exportFieldMap.ContainsKey("accountClass")
                                    && !(dbResult[aboutDataMapping.getDataMappingFieldAlias("accountClass")] is DBNull)
                                )
                                {
                                    tempRecord.accountClass = dbResult[aboutDataMapping.getDataMappingFieldAlias("accountClass")].ToString().Trim();
                                }
                                if (
                                    aboutDataMapping.exportFieldMap.ContainsKey("paymentTypes")
                                    && !(dbResult[aboutDataMapping.getDataMappingFieldAlias("paymentTypes")] is DBNull)
                                )
                                {
                                    tempRecord.paymentTypes = dbResult[aboutDataMapping.getDataMappingFieldAlias("paymentTypes")].ToString().Trim();
                                }
                                if (
                                    aboutDataMapping.exportFieldMap.ContainsKey("keyPurchaserID")
                                    && !(dbResult[aboutDataMapping.getDataMappingFieldAlias("keyPurchaserID")] is DBNull)
                                )
                                {
                                    tempRecord.keyPurchaserID = dbResult[aboutDataMapping.getDataMappingFieldAlias("keyPurchaserID")].ToString().Trim();
                                }
                                if (
                                    aboutDataMapping.exportFieldMap.ContainsKey("territory")
                                    && !(dbResult[aboutDataMapping.getDataMappingFieldAlias("territory")] is DBNull)
                                )
                                {
                                    tempRecord.territory = dbResult[aboutDataMapping.getDataMappingFieldAlias("territory")].ToString().Trim();
                                }
                                if (
                                    aboutDataMapping.exportFieldMap.ContainsKey("shippingMethod")
                                    && !(dbResult[aboutDataMapping.getDataMappingFieldAlias("shippingMethod")] is DBNull)
                                )
                                {
                                    tempRecord.shippingMethod = dbResult[aboutDataMapping.getDataMappingFieldAlias("shippingMethod")].ToString().Trim();
                                }
                                if (
                                    aboutDataMapping.exportFieldMap.ContainsKey("isOnHold")
                                    && !(dbResult[aboutDataMapping.getDataMappingFieldAlias("isOnHold")] is DBNull)
                                )
                                {
                                    // Only an exact "Y" after trimming yields "Y"; any other
                                    // non-NULL value, including "y", "Yes" or "1", yields "N". A
                                    // NULL column leaves the field at its default instead of "N".
                                    string temp = dbResult[aboutDataMapping.getDataMappingFieldAlias("isOnHold")].ToString().Trim();
                                    tempRecord.isOnHold = "N";
                                    if (temp == "Y")
                                    {
                                        tempRecord.isOnHold = "Y";
                                    }
                                }
                                if (
                                    aboutDataMapping.exportFieldMap.ContainsKey("isOutsideBalance")
                                    && !(dbResult[aboutDataMapping.getDataMappingFieldAlias("isOutsideBalance")] is DBNull)
                                )
                                {
                                    // Same rule as isOnHold: exactly "Y" after trimming becomes
                                    // "Y", every other non-NULL value becomes "N".
                                    string temp = dbResult[aboutDataMapping.getDataMappingFieldAlias("isOutsideBalance")].ToString().Trim();
                                    tempRecord.isOutsideBalance = "N";
                                    if (temp == "Y")
                                    {
                                        tempRecord.isOutsideBalance = "Y";
                                    }
                                }
                                if (
                                    aboutDataMapping.exportFieldMap.ContainsKey("isOutsideTerms")
                                    && !(dbResult[aboutDataMapping.getDataMappingFieldAlias("isOutsideTerms")] is DBNull)
                                )
                                {
                                    // Same rule as isOnHold: exactly "Y" after trimming becomes
                                    // "Y", every other non-NULL value becomes "N".
                                    string temp = dbResult[aboutDataMapping.getDataMappingFieldAlias("isOutsideTerms")].ToString().Trim();
                                    tempRecord.isOutsideTerms = "N";
                                    if (temp == "Y")
                                    {
                                        tempRecord.isOutsideTerms = "Y";
                                    }
                                }
                                if (
                                    aboutDataMapping.exportFieldMap.ContainsKey("balance")
                                    && !(dbResult[aboutDataMapping.getDataMappingFieldAlias("balance")] is DBNull)
                                )
                                {
                                    // Convert.ToDecimal receives the raw column value, so numeric
                                    // columns convert directly and text columns are parsed with
                                    // the current culture. A value that cannot be converted, such
                                    // as "n/a", is caught and stored as 0, so the row still
                                    // exports.
                                    try
                                    {
                                        tempRecord.balance = Convert.ToDecimal(dbResult[aboutDataMapping.getDataMappingFieldAlias("balance")]);
                                    }
                                    catch (Exception ex)
                                    {
                                        // Was a number but something wrong with it, just insert as zero.
                                        tempRecord.balance = (decimal)0;
                                    }
                                }
                                if (
                                    aboutDataMapping.exportFieldMap.ContainsKey("limit")
                                    && !(dbResult[aboutDataMapping.getDataMappingFieldAlias("limit")] is DBNull)
                                )
                                {
                                    // Same conversion as balance: the raw value is converted to
                                    // decimal, and any conversion failure stores 0 rather than
                                    // failing the whole export.
                                    try
                                    {
                                        tempRecord.limit = Convert.ToDecimal(dbResult[aboutDataMapping.getDataMappingFieldAlias("limit")]);
                                    }
                                    catch (Exception ex)
                                    {
                                        // Was a number but something wrong with it, just insert as zero.
                                        tempRecord.limit = (decimal)0;
                                    }
                                }
                                if (
                                    aboutDataMapping.exportFieldMap.ContainsKey("termsType")
                                    && !(dbResult[aboutDataMapping.getDataMappingFieldAlias("termsType")] is DBNull)
                                )
                                {
                                    // The trimmed value is kept only if it equals, exactly and
                                    // case-sensitively, one of the five payment-terms constants
                                    // defined on ESDRecordCustomerAccount. Anything else, such as
                                    // a lower-case variant or an unknown code, is replaced with
                                    // ACCOUNT_PAYMENT_TERMS_NA.
                                    tempRecord.termsType = dbResult[aboutDataMapping.getDataMappingFieldAlias("termsType")].ToString().Trim();
                                    if (
                                       !(
                                            tempRecord.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_CASH_ON_DELIVERY
                                            || tempRecord.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH
                                            || tempRecord.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH_AFTER_DAY_OF_MONTH
                                            || tempRecord.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_GIVEN_NO_DAYS
                                            || tempRecord.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NO_DAYS_AFTER_END_OF_MONTH
                                       )
                                    ) {
                                        tempRecord.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NA;
                                   }
                                }
                                if (
                                    aboutDataMapping.exportFieldMap.ContainsKey("termsDescription")
                                    && !(dbResult[aboutDataMapping.getDataMappingFieldAlias("termsDescription")] is DBNull)
                                )
                                {
                                    // Kept as free text with no check against termsType.
                                    tempRecord.termsDescription = dbResult[aboutDataMapping.getDataMappingFieldAlias("termsDescription")].ToString().Trim();
                                }
                                if (
                                    aboutDataMapping.exportFieldMap.ContainsKey("termsValue1")
                                    && !(dbResult[aboutDataMapping.getDataMappingFieldAlias("termsValue1")] is DBNull)
                                )
                                {
                                    // Stored as trimmed text without numeric parsing or checks
                                    // against termsType, so a non-numeric value passes through
                                    // unchanged.
                                    tempRecord.termsValue1 = dbResult[aboutDataMapping.getDataMappingFieldAlias("termsValue1")].ToString().Trim();
                                }
                                if (
                                    aboutDataMapping.exportFieldMap.ContainsKey("termsValue2")
                                    && !(dbResult[aboutDataMapping.getDataMappingFieldAlias("termsValue2")] is DBNull)
                                )
                                {
                                    // Stored as trimmed text in the same way as termsValue1,
                                    // without validation.
                                    tempRecord.termsValue2 = dbResult[aboutDataMapping.getDataMappingFieldAlias("termsValue2")].ToString().Trim();
                                }
                                // The record is added no matter how many optional fields were
                                // filled; only the key is required.
                                listResponseRecords.Add(tempRecord);
                            }
                        }
                        // The column list comes from generateColumnList over the mapping's whole
                        // exportFieldMap, so it names every mapped field even if some rows had
                        // NULL in that column.
                        configs.Add("dataFields", generateColumnList(aboutDataMapping.exportFieldMap));
                        // Set only after the loop has read every row without throwing; this flag
                        // alone decides whether records, configs and success are attached at the
                        // end.
                        reportSuccessfullyBuilt = true;
                        // On success the message detail carries the query text that was run.
                        responseDoc.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", 1, aboutDataMapping.builtDataQuery);
                    }
                    catch (Exception internalExportEx)
                    {
                        // The exception text goes into the message and the status becomes a
                        // data-source-processing error, while dataRecords stays null because the
                        // success flag is still false.
                        responseDoc.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", 4, internalExportEx.Message);
                        responseDoc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    // Placed after the inner try-catch, so it runs whether reading succeeded or
                    // was reported as failed. It is skipped when the exception comes from the
                    // outer try.
                    dbConnection.Close();
                }
                catch (Exception connectEx)
                {
                    // Failures in connection creation or Open land here with message code 3 and an
                    // incorrect-configuration status.
                    responseDoc.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", 3, connectEx.Message);
                    responseDoc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                }
            }
            else
            {
                // Reached when no "exportsupplieraccount" mapping exists or its built query is
                // empty, and reported with message code 6 and an incorrect-configuration status
                // without touching the database.
                responseDoc.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", 6, "");
                responseDoc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Records and configs are attached only here, after a complete read, so a failure
            // partway through never returns a partial list.
            if (reportSuccessfullyBuilt)
            {
                // ToArray copies the collected records; when no row qualified, this is an empty
                // array rather than null.
                responseDoc.dataRecords = listResponseRecords.ToArray();
                responseDoc.configs = configs;
                responseDoc.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            // The status is success only if the flag was set; otherwise it holds whichever error
            // status the failing path assigned.
            return responseDoc;
        }
    }
}
