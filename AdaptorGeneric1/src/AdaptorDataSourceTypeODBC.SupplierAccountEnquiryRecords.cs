/*
 * Reads purchase-order records for one supplier account from an ODBC data source and returns them
 * in an ESDocumentSupplierAccountEnquiry. The caller's filters (key list, search text, outstanding
 * flag, date range, paging and sort field) are turned into SQL fragments. These fragments are
 * substituted into the placeholders of the data mapping's prebuilt query text. The query runs over
 * an ODBC connection, and each result row is copied field by field into a record, using the
 * mapping's aliases as column names. The result starts as an error and becomes a success only
 * after every row has been read. Only the ORDER_PURCHASE record type is handled, and connection or
 * configuration failures are reported with a different status than query or reading failures.
 */
using EcommerceStandardsDocuments;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using ConnectorLibrary;
using System.Data.Odbc;
using System.Web;
using System.Data.SQLite;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeODBC
    {
        /// <summary>
        /// Returns a document whose resultStatus tells the caller whether orderPurchaseRecords can
        /// be used. Any recordType other than "ORDER_PURCHASE" skips all work and returns the
        /// initial unknown-error object unchanged. The comparison is case-sensitive, so
        /// "order_purchase" is also rejected. beginDate and endDate go only to the date clause
        /// helpers. pageNumber and numberOfRecords drive the LIMIT clause and are also substituted
        /// as raw numbers into the query template.
        /// </summary>
        public static ESDocumentSupplierAccountEnquiry getSupplierAccountEnquiryRecords(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, String keySupplierAccountID, String recordType, long beginDate, long endDate, int pageNumber, int numberOfRecords, String outstandingRecords, string searchString, string keyRecordIDs, String searchType, String orderByField, String orderByDirection)
        {
            // The document starts as an unknown error with message code 5. Every later path
            // overwrites the status and message only when it reaches its own outcome, so any path
            // that never sets them returns this default.
            ESDocumentSupplierAccountEnquiry adapterObject = new ESDocumentSupplierAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 5, ""), null);

            // Set to true only at the end of the inner try, after the reader loop has finished, so
            // a failure partway through the rows never publishes a partial list.
            bool exportSuccess = false;
            // Holds extra settings for the response. Only the "dataFields" entry is added, and
            // only after a successful read.
            Dictionary<string, string> recordConfigs = new Dictionary<string, string>();

            Dictionary<String, int> recordFieldMapDetails = new Dictionary<String, int>();

            // Stays null for unsupported record types; the check before publishing the records
            // relies on this.
            List<ESDRecordSupplierAccountEnquiryOrderPurchase> orderPurchaseRecords = null;
            // Reassigned to a fresh object for every row, so fields left unset on one row never
            // carry values from the previous row.
            ESDRecordSupplierAccountEnquiryOrderPurchase orderPurchaseRecord = null;
            // The Unix epoch, used to turn DateTime columns into milliseconds since 1970-01-01.
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            try
            {
                if (recordType == "ORDER_PURCHASE")
                {
                    orderPurchaseRecords = new List<ESDRecordSupplierAccountEnquiryOrderPurchase>();

                    // Build Extra Where Clauses 
                    String extraWhere = "";
                    // The key filter is applied only when keys were passed and the mapping defines
                    // keyOrderPurchaseID; otherwise the keys are ignored and no error is raised.
                    if (!string.IsNullOrWhiteSpace(keyRecordIDs) && dataExport.exportFieldMap.ContainsKey("keyOrderPurchaseID"))
                    {
                        // Decides whether key values may be written into the SQL as bare numbers
                        // or must be quoted as strings.
                        bool convertToLong = isDataMappingFieldANumber(dataExport.exportFieldMap, "keyOrderPurchaseID", true);

                        // Setup array of keys passed into the search
                        List<String> recordIDArray = new List<String>();
                        // Empty entries are dropped, so "12,,abc," yields two keys, "12" and
                        // "abc". Whitespace around a key is kept as part of the value.
                        String[] keys = keyRecordIDs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (String keyValue in keys)
                        {
                            String cleanKeyVal = "";
                            long tempKeyVal = 0;

                            // A key stays unquoted only if the mapping is numeric and the key
                            // parses as a long. With a numeric mapping, "12" becomes 12, while
                            // "abc" falls through to the quoted form.
                            if (convertToLong && long.TryParse(keyValue, out tempKeyVal))
                            {
                                cleanKeyVal = keyValue;
                            }
                            else
                            {
                                // The key is URL-decoded first and then single quotes are doubled,
                                // so "O%27Brien" becomes 'O''Brien' in the SQL literal.
                                cleanKeyVal = "'" + HttpUtility.UrlDecode(keyValue).Replace("'", "''") + "'";
                            }
                            recordIDArray.Add(cleanKeyVal);
                        }

                        // If there are any records in the key array then add the where IN statement
                        if (recordIDArray.Count > 0)
                        {
                            // Produces a fragment such as " AND <source field> IN(12,'abc') ". It
                            // is appended to extraWhere, which ends up inside both where-clause
                            // placeholders.
                            extraWhere += " AND " + dataExport.getDataMappingSourceField("keyOrderPurchaseID") + " IN(" + String.Join(",", recordIDArray) + ") ";
                        }
                    }

                    // When searchType is given, it alone picks the search column, matched
                    // case-insensitively. A searchType matching neither branch adds no text filter
                    // at all. The orderNumber search applies only when searchType is blank.
                    if (!string.IsNullOrWhiteSpace(searchType))
                    {
                        // The "referencerecordid" search type filters on the invoiceID mapping.
                        // Nothing is added if invoiceID is not mapped.
                        if (searchType.ToLower() == "referencerecordid" && dataExport.exportFieldMap.ContainsKey("invoiceID"))
                        {
                            // A blank searchString produces LIKE '%%', which keeps every row whose
                            // mapped value is non-null.
                            extraWhere += " AND " + dataExport.getDataMappingSourceField("invoiceID") + " LIKE '%" + (!string.IsNullOrWhiteSpace(searchString) ? searchString.Replace("'", "''") : "") + "%' ";
                        }
                        else if (searchType.ToLower() == "invoiceid" && dataExport.exportFieldMap.ContainsKey("referenceNumber") && dataExport.exportFieldMap.ContainsKey("referenceType"))
                        {
                            // The "invoiceid" search type needs both referenceNumber and
                            // referenceType to be mapped. It matches the text against
                            // referenceNumber and also restricts referenceType to the invoice line
                            // type constant.
                            extraWhere += " AND " + dataExport.getDataMappingSourceField("referenceNumber") + " LIKE '%" + (!string.IsNullOrWhiteSpace(searchString) ? searchString.Replace("'", "''") : "") + "%' AND " + dataExport.getDataMappingSourceField("referenceType") + " = '" + ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_INVOICE + "'";
                        }
                    }
                    else if (!string.IsNullOrWhiteSpace(searchString) && dataExport.exportFieldMap.ContainsKey("orderNumber"))
                    {
                        // The default text search is a substring match on orderNumber, with single
                        // quotes doubled.
                        extraWhere += " AND " + dataExport.getDataMappingSourceField("orderNumber") + " LIKE '%" + searchString.Replace("'", "''") + "%' ";
                    }

                    // The outstanding filter applies only when the flag equals "TRUE"
                    // case-insensitively and balance is mapped. It keeps rows with a positive
                    // balance, so credit balances below zero are excluded as well as settled ones.
                    if (!string.IsNullOrWhiteSpace(outstandingRecords) && outstandingRecords.ToUpper() == "TRUE" && !string.IsNullOrWhiteSpace(outstandingRecords) && dataExport.exportFieldMap.ContainsKey("balance"))
                    {
                        extraWhere += " AND " + dataExport.getDataMappingSourceField("balance") + " > 0 ";
                    }

                    String recordWhereClause = "";
                    String recordStringDateClause = "";
                    // Without an orderDate mapping, both date clauses stay empty and no date range
                    // filter is applied.
                    if (dataExport.exportFieldMap.ContainsKey("orderDate"))
                    {
                        // This clause fills the {whereClause} placeholder. It is built from
                        // beginDate and endDate against the source field mapped for orderDate.
                        recordWhereClause = setAccountingRecordDateClause(beginDate, endDate, dataExport.getDataMappingSourceField("orderDate")) + " ";
                        // This alternative clause fills {whereClauseDateStringMatching}. A query
                        // template can use whichever placeholder suits how its date column is
                        // stored.
                        recordStringDateClause = setRecordDateStringClause(beginDate, endDate, dataExport.getDataMappingSourceField("orderDate")) + " ";
                    }

                    String limitClause = "";
                    // A numberOfRecords of zero or less means no LIMIT clause, so every matching
                    // row is returned.
                    if (numberOfRecords > 0)
                    {
                        int startingRecord = 0;
                        // Page numbers of 1 or below all start at offset 0. For example, page 3
                        // with 50 records gives startingRecord 100 and the clause " LIMIT 100,
                        // 50".
                        if (pageNumber > 1)
                        {
                            startingRecord = (pageNumber - 1) * numberOfRecords;
                        }
                        limitClause = " LIMIT " + (startingRecord).ToString() + ", " + (numberOfRecords).ToString();
                    }

                    String orderByClause = "";
                    // Only names that are keys of exportFieldMap are accepted as sort fields, and
                    // each is translated to its source field. The direction is DESC only for
                    // "desc" in any case; every other value, including blank, sorts ascending.
                    if (!String.IsNullOrEmpty(orderByField) && dataExport.exportFieldMap.ContainsKey(orderByField))
                    {
                        orderByClause = " ORDER BY " + dataExport.getDataMappingSourceField(orderByField) + (!String.IsNullOrWhiteSpace(orderByDirection) && orderByDirection.ToUpper() == "DESC" ? " DESC " : " ASC ");
                    }
                    else
                    { // Default Order By in case map down defaults not added
                        // An unmapped or missing sort field falls back to the newest orderDate
                        // first. If orderDate is not mapped either, the clause stays empty.
                        if (dataExport.exportFieldMap.ContainsKey("orderDate"))
                        {
                            orderByClause = " ORDER BY " + dataExport.getDataMappingSourceField("orderDate") + " DESC ";
                        }
                    }

                    // Check for number data mapping that does not require single quotes 
                    bool convertToQuotedPkId = isDataMappingFieldANumber(dataExport.exportFieldMap, "keySupplierAccountID", true);

                    long longAccountID = 0;
                    // For example, "1042" with a numeric mapping stays 1042, while "ACC'1" becomes
                    // 'ACC''1'. A null ID reaches Replace and throws, which the outer catch
                    // reports as an incorrect configuration.
                    if (!convertToQuotedPkId || !long.TryParse(keySupplierAccountID, out longAccountID))
                    {
                        keySupplierAccountID = "'" + keySupplierAccountID.Replace("'", "''") + "'";
                    }

                    // Each placeholder in the mapping's query text is replaced with the value
                    // built above. Both where-clause placeholders receive the same extraWhere
                    // after their own date clause. A template that lacks a placeholder simply
                    // ignores that filter.
                    String strSQLQuery = dataExport.builtDataQuery.Replace("{keySupplierAccountID}", keySupplierAccountID).Replace("{recordType}", recordType).Replace("{pageNumber}", pageNumber.ToString()).Replace("{numberOfRecords}", numberOfRecords.ToString()).Replace("{orderByClause}", orderByClause).Replace("{limitClause}", limitClause).Replace("{whereClause}", recordWhereClause + extraWhere).Replace("{whereClauseDateStringMatching}", recordStringDateClause + extraWhere);

                    // The data source must be an AdaptorDataSourceODBC. Any other type throws an
                    // InvalidCastException, which the outer catch turns into an
                    // incorrect-configuration result.
                    AdaptorDataSourceODBC dataSource = (AdaptorDataSourceODBC)dataExport.adaptorDataSource;

                    // The connection string is built from the data source name and credentials. A
                    // failure to open here skips the inner try and reaches the outer catch with
                    // message code 2.
                    OdbcConnection DbConnection = new OdbcConnection(getODBCConnectionString(dataSource.dataSourceName, dataSource.dataSourceUserName, dataSource.dataSourceUserPassword));
                    OdbcCommand DbCommand = new OdbcCommand(strSQLQuery, DbConnection);
                    DbConnection.Open();

                    // Failures while running the query or reading rows are caught here, so they
                    // are reported as data source processing errors rather than configuration
                    // errors.
                    try
                    {
                        OdbcCommand cmd = new OdbcCommand(strSQLQuery, DbConnection);
                        // The reader is read forward once, and each row is turned into one record
                        // immediately.
                        OdbcDataReader reader = cmd.ExecuteReader();

                        while (reader.Read())
                        {
                            orderPurchaseRecord = new ESDRecordSupplierAccountEnquiryOrderPurchase();
                            // Each field is copied only when the mapping defines it and the row
                            // value is not DBNull; otherwise it keeps the record's default value.
                            // Columns are looked up by the mapping's alias. A mapped alias missing
                            // from the result set makes the indexer throw
                            // IndexOutOfRangeException, which fails the whole read.
                            if (dataExport.exportFieldMap.ContainsKey("keySupplierAccountID") && reader[dataExport.getDataMappingFieldAlias("keySupplierAccountID")] != DBNull.Value)
                            { orderPurchaseRecord.keySupplierAccountID = reader[dataExport.getDataMappingFieldAlias("keySupplierAccountID")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("referenceNumber") && reader[dataExport.getDataMappingFieldAlias("referenceNumber")] != DBNull.Value)
                            { orderPurchaseRecord.referenceNumber = reader[dataExport.getDataMappingFieldAlias("referenceNumber")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("orderID") && reader[dataExport.getDataMappingFieldAlias("orderID")] != DBNull.Value)
                            { orderPurchaseRecord.orderID = reader[dataExport.getDataMappingFieldAlias("orderID")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("referenceType") && reader[dataExport.getDataMappingFieldAlias("referenceType")] != DBNull.Value)
                            { orderPurchaseRecord.referenceType = reader[dataExport.getDataMappingFieldAlias("referenceType")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("keyOrderPurchaseID") && reader[dataExport.getDataMappingFieldAlias("keyOrderPurchaseID")] != DBNull.Value)
                            { orderPurchaseRecord.keyOrderPurchaseID = reader[dataExport.getDataMappingFieldAlias("keyOrderPurchaseID")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("referenceKeyID") && reader[dataExport.getDataMappingFieldAlias("referenceKeyID")] != DBNull.Value)
                            { orderPurchaseRecord.referenceKeyID = reader[dataExport.getDataMappingFieldAlias("referenceKeyID")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("supplierAccountCode") && reader[dataExport.getDataMappingFieldAlias("supplierAccountCode")] != DBNull.Value)
                            { orderPurchaseRecord.supplierAccountCode = reader[dataExport.getDataMappingFieldAlias("supplierAccountCode")].ToString(); }

                            // Date fields accept either a DateTime column or a numeric one. A
                            // numeric value is taken as milliseconds since the epoch exactly as
                            // stored.
                            if (dataExport.exportFieldMap.ContainsKey("orderDate") && reader[dataExport.getDataMappingFieldAlias("orderDate")] != DBNull.Value)
                            {
                                // A DateTime column is turned into milliseconds since the epoch.
                                // The subtraction ignores DateTimeKind, so the stored value is
                                // treated as if it were UTC.
                                if (reader[dataExport.getDataMappingFieldAlias("orderDate")] is DateTime)
                                {
                                    // For example, 1970-01-02 00:00:00 gives a TimeSpan of one
                                    // day, and the cast below turns it into 86400000. Fractions of
                                    // a millisecond are truncated.
                                    TimeSpan timeSpan = Convert.ToDateTime(reader[dataExport.getDataMappingFieldAlias("orderDate")]) - epoch;
                                    orderPurchaseRecord.orderDate = (long)timeSpan.TotalMilliseconds;
                                }
                                else
                                {
                                    // A value that is neither a DateTime nor convertible to a
                                    // long, such as a non-numeric string, throws here and fails
                                    // the whole read.
                                    orderPurchaseRecord.orderDate = Convert.ToInt64(reader[dataExport.getDataMappingFieldAlias("orderDate")]);
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("orderNumber") && reader[dataExport.getDataMappingFieldAlias("orderNumber")] != DBNull.Value)
                            { orderPurchaseRecord.orderNumber = reader[dataExport.getDataMappingFieldAlias("orderNumber")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("billingAddress1") && reader[dataExport.getDataMappingFieldAlias("billingAddress1")] != DBNull.Value)
                            { orderPurchaseRecord.billingAddress1 = reader[dataExport.getDataMappingFieldAlias("billingAddress1")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("billingAddress2") && reader[dataExport.getDataMappingFieldAlias("billingAddress2")] != DBNull.Value)
                            { orderPurchaseRecord.billingAddress2 = reader[dataExport.getDataMappingFieldAlias("billingAddress2")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("billingAddress3") && reader[dataExport.getDataMappingFieldAlias("billingAddress3")] != DBNull.Value)
                            { orderPurchaseRecord.billingAddress3 = reader[dataExport.getDataMappingFieldAlias("billingAddress3")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("billingCountry") && reader[dataExport.getDataMappingFieldAlias("billingCountry")] != DBNull.Value)
                            { orderPurchaseRecord.billingCountry = reader[dataExport.getDataMappingFieldAlias("billingCountry")].ToString(); }

							if (dataExport.exportFieldMap.ContainsKey("billingStateProvince") && reader[dataExport.getDataMappingFieldAlias("billingStateProvince")] != DBNull.Value)
                            { orderPurchaseRecord.billingStateProvince = reader[dataExport.getDataMappingFieldAlias("billingStateProvince")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("comment") && reader[dataExport.getDataMappingFieldAlias("comment")] != DBNull.Value)
                            { orderPurchaseRecord.comment = reader[dataExport.getDataMappingFieldAlias("comment")].ToString(); }

                            // creationDate uses the same DateTime-or-milliseconds conversion as
                            // orderDate.
                            if (dataExport.exportFieldMap.ContainsKey("creationDate") && reader[dataExport.getDataMappingFieldAlias("creationDate")] != DBNull.Value)
                            {
                                if (reader[dataExport.getDataMappingFieldAlias("creationDate")] is DateTime)
                                {
                                    TimeSpan timeSpan = Convert.ToDateTime(reader[dataExport.getDataMappingFieldAlias("creationDate")]) - epoch;
                                    orderPurchaseRecord.creationDate = (long)timeSpan.TotalMilliseconds;
                                }
                                else
                                {
                                    orderPurchaseRecord.creationDate = Convert.ToInt64(reader[dataExport.getDataMappingFieldAlias("creationDate")]);
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("currencyCode") && reader[dataExport.getDataMappingFieldAlias("currencyCode")] != DBNull.Value)
                            { orderPurchaseRecord.currencyCode = reader[dataExport.getDataMappingFieldAlias("currencyCode")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryAddress1") && reader[dataExport.getDataMappingFieldAlias("deliveryAddress1")] != DBNull.Value)
                            { orderPurchaseRecord.deliveryAddress1 = reader[dataExport.getDataMappingFieldAlias("deliveryAddress1")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryAddress2") && reader[dataExport.getDataMappingFieldAlias("deliveryAddress2")] != DBNull.Value)
                            { orderPurchaseRecord.deliveryAddress2 = reader[dataExport.getDataMappingFieldAlias("deliveryAddress2")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryAddress3") && reader[dataExport.getDataMappingFieldAlias("deliveryAddress3")] != DBNull.Value)
                            { orderPurchaseRecord.deliveryAddress3 = reader[dataExport.getDataMappingFieldAlias("deliveryAddress3")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryCountry") && reader[dataExport.getDataMappingFieldAlias("deliveryCountry")] != DBNull.Value)
                            { orderPurchaseRecord.deliveryCountry = reader[dataExport.getDataMappingFieldAlias("deliveryCountry")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryStateProvince") && reader[dataExport.getDataMappingFieldAlias("deliveryStateProvince")] != DBNull.Value)
                            { orderPurchaseRecord.deliveryStateProvince = reader[dataExport.getDataMappingFieldAlias("deliveryStateProvince")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryContact") && reader[dataExport.getDataMappingFieldAlias("deliveryContact")] != DBNull.Value)
                            { orderPurchaseRecord.deliveryContact = reader[dataExport.getDataMappingFieldAlias("deliveryContact")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryOrgName") && reader[dataExport.getDataMappingFieldAlias("deliveryOrgName")] != DBNull.Value)
                            { orderPurchaseRecord.deliveryOrgName = reader[dataExport.getDataMappingFieldAlias("deliveryOrgName")].ToString(); }

							if (dataExport.exportFieldMap.ContainsKey("deliveryCountryCodeISO2") && reader[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO2")] != DBNull.Value)
                            { orderPurchaseRecord.deliveryCountryCodeISO2 = reader[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO2")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryCountryCodeISO3") && reader[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO3")] != DBNull.Value)
                            { orderPurchaseRecord.deliveryCountryCodeISO3 = reader[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO3")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("deliveryPostcode") && reader[dataExport.getDataMappingFieldAlias("deliveryPostcode")] != DBNull.Value)
                            { orderPurchaseRecord.deliveryPostcode = reader[dataExport.getDataMappingFieldAlias("deliveryPostcode")].ToString(); }


                            if (dataExport.exportFieldMap.ContainsKey("deliveryPurchaseOrderCode") && reader[dataExport.getDataMappingFieldAlias("deliveryPurchaseOrderCode")] != DBNull.Value)
                            { orderPurchaseRecord.deliveryPurchaseOrderCode = reader[dataExport.getDataMappingFieldAlias("deliveryPurchaseOrderCode")].ToString(); }

							if (dataExport.exportFieldMap.ContainsKey("billingContact") && reader[dataExport.getDataMappingFieldAlias("billingContact")] != DBNull.Value)
								{ orderPurchaseRecord.billingContact = reader[dataExport.getDataMappingFieldAlias("billingContact")].ToString(); }

							if (dataExport.exportFieldMap.ContainsKey("billingOrgName") && reader[dataExport.getDataMappingFieldAlias("billingOrgName")] != DBNull.Value)
								{ orderPurchaseRecord.billingOrgName = reader[dataExport.getDataMappingFieldAlias("billingOrgName")].ToString(); }

							if (dataExport.exportFieldMap.ContainsKey("billingCountryCodeISO2") && reader[dataExport.getDataMappingFieldAlias("billingCountryCodeISO2")] != DBNull.Value)
								{ orderPurchaseRecord.billingCountryCodeISO2 = reader[dataExport.getDataMappingFieldAlias("billingCountryCodeISO2")].ToString(); }

							if (dataExport.exportFieldMap.ContainsKey("billingCountryCodeISO3") && reader[dataExport.getDataMappingFieldAlias("billingCountryCodeISO3")] != DBNull.Value)
								{ orderPurchaseRecord.billingCountryCodeISO3 = reader[dataExport.getDataMappingFieldAlias("billingCountryCodeISO3")].ToString(); }

							if (dataExport.exportFieldMap.ContainsKey("billingPostcode") && reader[dataExport.getDataMappingFieldAlias("billingPostcode")] != DBNull.Value)
								{ orderPurchaseRecord.billingPostcode = reader[dataExport.getDataMappingFieldAlias("billingPostcode")].ToString(); }

							// expectedDeliveryDate uses the same conversion rule as the other date
							// fields.
							if (dataExport.exportFieldMap.ContainsKey("expectedDeliveryDate") && reader[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")] != DBNull.Value)
                            {
                                if (reader[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")] is DateTime)
                                {
                                    TimeSpan timeSpan = Convert.ToDateTime(reader[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")]) - epoch;
                                    orderPurchaseRecord.expectedDeliveryDate = (long)timeSpan.TotalMilliseconds;
                                }
                                else
                                {
                                    orderPurchaseRecord.expectedDeliveryDate = Convert.ToInt64(reader[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")]);
                                }
                            }

                            // deliveredDate follows the same conversion rule; a null value leaves
                            // the record's default.
                            if (dataExport.exportFieldMap.ContainsKey("deliveredDate") && reader[dataExport.getDataMappingFieldAlias("deliveredDate")] != DBNull.Value)
                            {
                                if (reader[dataExport.getDataMappingFieldAlias("deliveredDate")] is DateTime)
                                {
                                    TimeSpan timeSpan = Convert.ToDateTime(reader[dataExport.getDataMappingFieldAlias("deliveredDate")]) - epoch;
                                    orderPurchaseRecord.deliveredDate = (long)timeSpan.TotalMilliseconds;
                                }
                                else
                                {
                                    orderPurchaseRecord.deliveredDate = Convert.ToInt64(reader[dataExport.getDataMappingFieldAlias("deliveredDate")]);
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierCode") && reader[dataExport.getDataMappingFieldAlias("freightCarrierCode")] != DBNull.Value)
                            { orderPurchaseRecord.freightCarrierCode = reader[dataExport.getDataMappingFieldAlias("freightCarrierCode")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierName") && reader[dataExport.getDataMappingFieldAlias("freightCarrierName")] != DBNull.Value)
                            { orderPurchaseRecord.freightCarrierName = reader[dataExport.getDataMappingFieldAlias("freightCarrierName")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("freightSystemRefCode") && reader[dataExport.getDataMappingFieldAlias("freightSystemRefCode")] != DBNull.Value)
                            { orderPurchaseRecord.freightSystemRefCode = reader[dataExport.getDataMappingFieldAlias("freightSystemRefCode")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierConsignCode") && reader[dataExport.getDataMappingFieldAlias("freightCarrierConsignCode")] != DBNull.Value)
                            { orderPurchaseRecord.freightCarrierConsignCode = reader[dataExport.getDataMappingFieldAlias("freightCarrierConsignCode")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("freightCarrierTrackingCode") && reader[dataExport.getDataMappingFieldAlias("freightCarrierTrackingCode")] != DBNull.Value)
                            { orderPurchaseRecord.freightCarrierTrackingCode = reader[dataExport.getDataMappingFieldAlias("freightCarrierTrackingCode")].ToString(); }

							if (dataExport.exportFieldMap.ContainsKey("freightCarrierServiceCode") && reader[dataExport.getDataMappingFieldAlias("freightCarrierServiceCode")] != DBNull.Value)
								{ orderPurchaseRecord.freightCarrierServiceCode = reader[dataExport.getDataMappingFieldAlias("freightCarrierServiceCode")].ToString(); }

							if (dataExport.exportFieldMap.ContainsKey("freightCarrierAccountCode") && reader[dataExport.getDataMappingFieldAlias("freightCarrierAccountCode")] != DBNull.Value)
								{ orderPurchaseRecord.freightCarrierAccountCode = reader[dataExport.getDataMappingFieldAlias("freightCarrierAccountCode")].ToString(); }

							if (dataExport.exportFieldMap.ContainsKey("description") && reader[dataExport.getDataMappingFieldAlias("description")] != DBNull.Value)
                            { orderPurchaseRecord.description = reader[dataExport.getDataMappingFieldAlias("description")].ToString(); }

                            // dueDate uses the same conversion rule as the other date fields.
                            if (dataExport.exportFieldMap.ContainsKey("dueDate") && reader[dataExport.getDataMappingFieldAlias("dueDate")] != DBNull.Value)
                            {
                                if (reader[dataExport.getDataMappingFieldAlias("dueDate")] is DateTime)
                                {
                                    TimeSpan timeSpan = Convert.ToDateTime(reader[dataExport.getDataMappingFieldAlias("dueDate")]) - epoch;
                                    orderPurchaseRecord.dueDate = (long)timeSpan.TotalMilliseconds;
                                }
                                else
                                {
                                    orderPurchaseRecord.dueDate = Convert.ToInt64(reader[dataExport.getDataMappingFieldAlias("dueDate")]);
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("language") && reader[dataExport.getDataMappingFieldAlias("language")] != DBNull.Value)
                            { orderPurchaseRecord.language = reader[dataExport.getDataMappingFieldAlias("language")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("locationCode") && reader[dataExport.getDataMappingFieldAlias("locationCode")] != DBNull.Value)
                            { orderPurchaseRecord.locationCode = reader[dataExport.getDataMappingFieldAlias("locationCode")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("keyLocationID") && reader[dataExport.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value)
                            { orderPurchaseRecord.keyLocationID = reader[dataExport.getDataMappingFieldAlias("keyLocationID")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("locationLabel") && reader[dataExport.getDataMappingFieldAlias("locationLabel")] != DBNull.Value)
                            { orderPurchaseRecord.locationLabel = reader[dataExport.getDataMappingFieldAlias("locationLabel")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("locationType") && reader[dataExport.getDataMappingFieldAlias("locationType")] != DBNull.Value)
                            { orderPurchaseRecord.locationType = reader[dataExport.getDataMappingFieldAlias("locationType")].ToString(); }

							if (dataExport.exportFieldMap.ContainsKey("purchaserCode") && reader[dataExport.getDataMappingFieldAlias("purchaserCode")] != DBNull.Value)
                            { orderPurchaseRecord.purchaserCode = reader[dataExport.getDataMappingFieldAlias("purchaserCode")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("purchaserName") && reader[dataExport.getDataMappingFieldAlias("purchaserName")] != DBNull.Value)
                            { orderPurchaseRecord.purchaserName = reader[dataExport.getDataMappingFieldAlias("purchaserName")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("taxNumber") && reader[dataExport.getDataMappingFieldAlias("taxNumber")] != DBNull.Value)
                            { orderPurchaseRecord.taxNumber = reader[dataExport.getDataMappingFieldAlias("taxNumber")].ToString(); }

                            if (dataExport.exportFieldMap.ContainsKey("taxLabel") && reader[dataExport.getDataMappingFieldAlias("taxLabel")] != DBNull.Value)
                            { orderPurchaseRecord.taxLabel = reader[dataExport.getDataMappingFieldAlias("taxLabel")].ToString(); }

                            // Monetary and rate fields go through Convert.ToDecimal. Numeric
                            // strings are parsed with the current culture, and an unconvertible
                            // value fails the whole read.
                            if (dataExport.exportFieldMap.ContainsKey("taxRate") && reader[dataExport.getDataMappingFieldAlias("taxRate")] != DBNull.Value)
                            { orderPurchaseRecord.taxRate = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("taxRate")]); }

                            if (dataExport.exportFieldMap.ContainsKey("totalDiscountsExTax") && reader[dataExport.getDataMappingFieldAlias("totalDiscountsExTax")] != DBNull.Value)
                            { orderPurchaseRecord.totalDiscountsExTax = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("totalDiscountsExTax")]); }

                            if (dataExport.exportFieldMap.ContainsKey("totalDiscountsIncTax") && reader[dataExport.getDataMappingFieldAlias("totalDiscountsIncTax")] != DBNull.Value)
                            { orderPurchaseRecord.totalDiscountsIncTax = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("totalDiscountsIncTax")]); }

                            if (dataExport.exportFieldMap.ContainsKey("totalExTax") && reader[dataExport.getDataMappingFieldAlias("totalExTax")] != DBNull.Value)
                            { orderPurchaseRecord.totalExTax = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("totalExTax")]); }

                            if (dataExport.exportFieldMap.ContainsKey("totalExtraChargesExTax") && reader[dataExport.getDataMappingFieldAlias("totalExtraChargesExTax")] != DBNull.Value)
                            { orderPurchaseRecord.totalExtraChargesExTax = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("totalExtraChargesExTax")]); }

							if (dataExport.exportFieldMap.ContainsKey("totalExtraChargesIncTax") && reader[dataExport.getDataMappingFieldAlias("totalExtraChargesIncTax")] != DBNull.Value)
                            { orderPurchaseRecord.totalExtraChargesIncTax = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("totalExtraChargesIncTax")]); }

							if (dataExport.exportFieldMap.ContainsKey("totalFreightExTax") && reader[dataExport.getDataMappingFieldAlias("totalFreightExTax")] != DBNull.Value)
                            { orderPurchaseRecord.totalFreightExTax = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("totalFreightExTax")]); }

                            if (dataExport.exportFieldMap.ContainsKey("totalFreightIncTax") && reader[dataExport.getDataMappingFieldAlias("totalFreightIncTax")] != DBNull.Value)
                            { orderPurchaseRecord.totalFreightIncTax = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("totalFreightIncTax")]); }

                            if (dataExport.exportFieldMap.ContainsKey("totalIncTax") && reader[dataExport.getDataMappingFieldAlias("totalIncTax")] != DBNull.Value)
                            { orderPurchaseRecord.totalIncTax = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("totalIncTax")]); }

                            if (dataExport.exportFieldMap.ContainsKey("totalLeviesExTax") && reader[dataExport.getDataMappingFieldAlias("totalLeviesExTax")] != DBNull.Value)
                            { orderPurchaseRecord.totalLeviesExTax = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("totalLeviesExTax")]); }

                            if (dataExport.exportFieldMap.ContainsKey("totalLeviesIncTax") && reader[dataExport.getDataMappingFieldAlias("totalLeviesIncTax")] != DBNull.Value)
                            { orderPurchaseRecord.totalLeviesIncTax = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("totalLeviesIncTax")]); }

							if (dataExport.exportFieldMap.ContainsKey("totalPaid") && reader[dataExport.getDataMappingFieldAlias("totalPaid")] != DBNull.Value)
                            { orderPurchaseRecord.totalPaid = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("totalPaid")]); }

							if (dataExport.exportFieldMap.ContainsKey("totalQuantity") && reader[dataExport.getDataMappingFieldAlias("totalQuantity")] != DBNull.Value)
                            { orderPurchaseRecord.totalQuantity = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("totalQuantity")]); }

                            if (dataExport.exportFieldMap.ContainsKey("totalTax") && reader[dataExport.getDataMappingFieldAlias("totalTax")] != DBNull.Value)
                            { orderPurchaseRecord.totalTax = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("totalTax")]); }

							// balance is read like the other decimal fields. It is also the column
							// that the outstanding filter compares against zero.
							if (dataExport.exportFieldMap.ContainsKey("balance") && reader[dataExport.getDataMappingFieldAlias("balance")] != DBNull.Value)
                            { orderPurchaseRecord.balance = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("balance")]); }

                            // Records are added in the order the query returns rows, so the sort
                            // clause determines the output order.
                            orderPurchaseRecords.Add(orderPurchaseRecord);
                        }

                        // The dataFields entry lists the mapped columns for the response. Because
                        // recordConfigs is new on every call, this Add cannot hit a duplicate key.
                        recordConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));

                        exportSuccess = true;
                        // Message code 1 here includes the executed SQL. On success, the block
                        // after the outer try replaces it with a message that has an empty detail.
                        adapterObject.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 1, strSQLQuery, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception exc)
                    {
                        // 26/08/2019 - Improve Adaptor Error Message to provide more information on the function that was executed.
                        adapterObject.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 4, exc.Message + " query: " + strSQLQuery, DATA_SOURCE_INTERNAL_NAME);
                        // The message for this failure includes both the exception text and the
                        // full query, which helps diagnose mapping or SQL template problems.
                        adapterObject.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    // This runs after the inner catch has handled any query failure, so the
                    // connection is closed on both paths that reach it.
                    DbConnection.Close();
                }
            }
            catch (Exception exc)
            {
                // The outer catch covers errors before the query runs, such as a null account ID,
                // a wrong data source type or a failed connection, and reports them with message
                // code 2.
                adapterObject.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 2, exc.Message, DATA_SOURCE_INTERNAL_NAME);
                adapterObject.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // The record list and configs are attached only when the reader loop completed. Error
            // results carry no records.
            if (exportSuccess)
            {
                if (recordType == "ORDER_PURCHASE" && orderPurchaseRecords != null)
                {
                    // totalDataRecords counts only the rows returned for this call, which means
                    // just the current page when a LIMIT applied, not every match in the source.
                    adapterObject.orderPurchaseRecords = orderPurchaseRecords.ToArray();
                    adapterObject.totalDataRecords = adapterObject.orderPurchaseRecords.Length;
                }

                adapterObject.configs = recordConfigs;

                adapterObject.resultStatus = WebResultConstants.RESULT_SUCCESS;
                // The final success message uses code 1 with an empty detail, replacing the
                // message set inside the inner try.
                adapterObject.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 1, "", DATA_SOURCE_INTERNAL_NAME);
            }

            // The same document object is returned on every path, carrying either the records or
            // the status and message of the first failure.
            return adapterObject;
        }
    }
}
