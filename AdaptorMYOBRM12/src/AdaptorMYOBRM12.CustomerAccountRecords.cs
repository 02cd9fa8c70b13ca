/*
 * Reads one customer account's invoice records from an ODBC data source and returns them in a
 * Customer Account Enquiry document. The method takes its SQL template and field map from the
 * "exportcustomeraccountrecordinvoice" data mapping. It builds filter, date, having, paging and
 * ordering fragments from the request parameters, but only for fields that the map contains. It
 * then substitutes those fragments into the template's {placeholders}, runs the query and copies
 * each row's mapped columns into an invoice record. The document starts in an unknown-error state
 * and becomes a success only when every row has been read without an exception. Any other outcome
 * returns it with an error status and no records.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Web;
using System.Xml.Serialization;
using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorMYOBRM12
{
    public partial class AdaptorMYOBRM12 : Adaptor
    {
        #region Member Variables
        #endregion

        /// <summary>
        /// Gets the customer account invoice records from the data source
        /// </summary>
        public override ESDocumentCustomerAccountEnquiry getCustomerAccountRecords(string keyCustomerAccountID, string recordType, long beginDate, long endDate, int pageNumber, int numberOfRecords, string outstandingRecords, string searchString, string keyRecordIDs, string searchType)
        {
            // This starting state is what the caller gets back if the mapping is missing, if its
            // query is empty, or if recordType is not the invoice type. Only the success block at
            // the end replaces this status and attaches records.
            ESDocumentCustomerAccountEnquiry esdReturn = new ESDocumentCustomerAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 5, ""), null);

            // This flag is set only after the reader loop and the configs step both finish. The
            // final block reads it to decide whether to publish the list, so a failure partway
            // through discards any rows already read.
            bool successfulRetrieval = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();
            Dictionary<string, int> adaptorDataMappingTableIndexes = new Dictionary<string, int>();
            // The list stays null unless recordType is the invoice type. The final block checks
            // for null before it converts the list to an array.
            List<ESDRecordCustomerAccountEnquiryInvoice> tempInvoiceList = null;
            ESDRecordCustomerAccountEnquiryInvoice theInvoiceItem = null;
            // This is the Unix epoch in UTC, and every date column is returned as milliseconds
            // since it. Subtracting two DateTime values compares ticks only, so a database value
            // is counted as if its clock time were UTC. For example, 1970-01-02 00:00 gives
            // 86,400,000.
            DateTime dtEpoch = new DateTime(1970, 01, 01, 0, 0, 0, DateTimeKind.Utc);
            // The value is 0 unless keyCustomerAccountID parses as a long. If it does not parse,
            // the query still runs, with 0 put into {keyCustomerAccountID}.
            long lTempKeyID = 0;

            //Determine which datamapping file to use
            AdaptorDataMapping adm = null;
            // The ContainsKey check avoids the KeyNotFoundException that the indexer would throw
            // for a mapping that is not configured. When the mapping is absent, adm stays null.
            if (adaptorDataMappingList.ContainsKey("exportcustomeraccountrecordinvoice"))
            {
                adm = this.adaptorDataMappingList["exportcustomeraccountrecordinvoice"];
            }

            // Both a mapping and a non-empty built query are required. Otherwise nothing runs and
            // the unknown-error document from above is returned unchanged.
            if (adm != null && adm.builtDataQuery.Length > 0)
            {
                try
                {
                    // Convert.ToInt64 returns 0 for a null string and throws for text that is not
                    // an integer, and the empty catch leaves the value at 0. For example, "42"
                    // gives 42 and "abc" gives 0.
                    try { lTempKeyID = Convert.ToInt64(keyCustomerAccountID); }  catch (Exception) {}
                    
                    // The only record type handled is invoices. For any other type
                    // successfulRetrieval stays false, so the caller receives the unknown-error
                    // result.
                    if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE)
                    {
                        // The list is created before the clauses are built, so it exists and is
                        // empty even if the query later returns no rows.
                        tempInvoiceList = new List<ESDRecordCustomerAccountEnquiryInvoice>();

                        //--- Build the search 
                        string whereClause1 = "";

                        //------ Key record ID search
                        if (!String.IsNullOrWhiteSpace(keyRecordIDs) && adm.exportFieldMap.ContainsKey("keyInvoiceID"))
                        {
                            // The key-ID filter is built only when keyRecordIDs has content and
                            // the map defines keyInvoiceID. Without that mapping the IDs are
                            // ignored and no filter on them is applied.
                            List<string> keyIDs = new List<string>();
                            // RemoveEmptyEntries drops empty pieces, so "12,,34," yields just "12"
                            // and "34".
                            string[] itemIDs = keyRecordIDs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                            // Every piece becomes exactly one entry in keyIDs, so duplicates are
                            // kept and are passed into the IN list as they are.
                            foreach (string itemID in itemIDs) 
                            { 
                                // iKeyID always receives a digit string from one of the two
                                // branches below, so the IN list holds only numbers.
                                string iKeyID = "";
                                // Each piece is URL-decoded and parsed as a long, then written
                                // back as plain digits. Any piece that fails to parse becomes "0",
                                // so the input "12,abc" produces IN(12,0).
                                try { iKeyID = Convert.ToInt64(HttpUtility.UrlDecode(itemID)).ToString(); }
                                catch (Exception) { iKeyID = "0"; }
                                // Entries are added in the order they appear in the request. That
                                // order has no effect on the rows returned, because the query
                                // sorts only by invoice date.
                                keyIDs.Add(iKeyID);
                            }

                            // This check is false when the input held only commas, such as ",,,".
                            // In that case no IN clause is added.
                            if (keyIDs.Count > 0)
                            {
                                // The fragment begins with " AND ", so the template must already
                                // have a WHERE condition in front of the placeholder. whereClause1
                                // is later appended to both the date clause and the date-string
                                // clause.
                                whereClause1 = " AND " + adm.getDataMappingSourceField("keyInvoiceID") + " IN(" + String.Join(",", keyIDs) + ") ";
                            }
                        }

                        //------ Reference or Invoice number Search
                        if (!String.IsNullOrWhiteSpace(searchType))
                        {
                            // searchType is compared in lower case. "referencerecordid" performs a
                            // substring LIKE on the invoiceID field, with single quotes doubled so
                            // that the text stays inside the SQL literal. An empty searchString
                            // yields LIKE '%%', which matches every non-null value.
                            if (searchType.ToLower() == "referencerecordid" && adm.exportFieldMap.ContainsKey("invoiceID"))
                            {
                                whereClause1 += " AND " + adm.getDataMappingSourceField("invoiceID") + " LIKE '%" + (!String.IsNullOrWhiteSpace(searchString) ? searchString.Replace("'", "''") : "") + "%' ";
                            }
                            else if (searchType.ToLower() == "orderid" && adm.exportFieldMap.ContainsKey("referenceNumber") && adm.exportFieldMap.ContainsKey("referenceType"))
                            {
                                // "orderid" needs both referenceNumber and referenceType to be
                                // mapped. It matches the reference number as a substring and also
                                // requires the reference type to equal the sale-order constant.
                                // Any other searchType value adds no clause, and searchString is
                                // then ignored.
                                whereClause1 += " AND " + adm.getDataMappingSourceField("referenceNumber") + " LIKE '%" + (!String.IsNullOrWhiteSpace(searchString) ? searchString.Replace("'", "''") : "") + "%' AND " + adm.getDataMappingSourceField("referenceType") + " = '" + ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE + "' ";
                            }
                        } 
                        else if (!String.IsNullOrWhiteSpace(searchString) && adm.exportFieldMap.ContainsKey("invoiceNumber"))
                        {
                            // When no searchType is given, searchString is matched as a substring
                            // of the invoice number. For example, "O'Brien" becomes LIKE
                            // '%O''Brien%'.
                            whereClause1 += " AND " + adm.getDataMappingSourceField("invoiceNumber") + " LIKE '%" + searchString.Replace("'", "''") + "%' ";
                        }

                        //------ Outstanding Search
                        string havingClause = "";
                        // The outstanding-only filter applies only when outstandingRecords equals
                        // "true" in any letter case and balance is mapped. It becomes a HAVING
                        // condition on the balance source field and is placed where the template
                        // has {havingClause}.
                        if (!String.IsNullOrWhiteSpace(outstandingRecords) && outstandingRecords.ToUpper() == "TRUE" && !String.IsNullOrWhiteSpace(outstandingRecords) && adm.exportFieldMap.ContainsKey("balance"))
                        {
                            // The comparison is strictly greater than zero, so fully paid invoices
                            // are excluded and so are invoices with a credit (negative) balance.
                            havingClause = " HAVING " + adm.getDataMappingSourceField("balance") + " > 0 ";
                        }

                        //------ Build the search clauses
                        string searchClauses = "";
                        // Both date fragments stay empty when invoiceDate is not mapped. In that
                        // case the query has no date range, and its only filters are those in
                        // whereClause1.
                        string whereClause = "";
                        // This second date form fills a separate placeholder,
                        // {whereClauseDateStringMatching}. The template decides which of the two
                        // date forms it actually uses.
                        string whereClauseDateStringMatching = "";
                        // Both date clauses get the same begin and end values and the same source
                        // field. They differ only in the helper that formats them.
                        if (adm.exportFieldMap.ContainsKey("invoiceDate"))
                        {
                            //------ Build query date clause
                            whereClause = setAccountingRecordDateClause(beginDate, endDate, adm.getDataMappingSourceField("invoiceDate")) + " ";

                            //------ Getting the Date Search Clause
                            whereClauseDateStringMatching = setRecordDateStringClause(beginDate, endDate, adm.getDataMappingSourceField("invoiceDate")) + " ";

                        }

                        //------ Build Limit clause
                        string limitClause = "";
                        // A numberOfRecords of zero or less produces no limit clause, so every
                        // matching row is returned.
                        if (numberOfRecords > 0) 
                        {
                            // The offset defaults to 0, so the first page and any page number
                            // below 1 both start at the first row.
                            int nOffset = 0;
                            // For example, page 3 with 20 records per page gives an offset of (3 -
                            // 1) × 20 = 40, so rows 41 to 60 are fetched.
                            if (pageNumber > 1) { nOffset = (pageNumber - 1) * numberOfRecords; }
                            // This is OFFSET/FETCH paging text placed verbatim at {limitClause}.
                            // Its position relative to {orderByClause} depends on the template.
                            limitClause = " OFFSET " + nOffset.ToString() + " ROWS FETCH NEXT " + numberOfRecords.ToString() + " ROWS ONLY "; 
                        }

                        //------ Build the order by
                        string orderbyClause = "";
                        // Ordering depends on the same invoiceDate mapping as the date filter.
                        // Without that mapping the order clause is empty and the row order is
                        // whatever the data source returns.
                        if (adm.exportFieldMap.ContainsKey("invoiceDate"))
                        {
                            // Newest invoices come first, which determines which rows fall on each
                            // page when a limit clause is used.
                            orderbyClause = " ORDER BY " + adm.getDataMappingSourceField("invoiceDate") + " DESC ";
                        }

                        //------ Build the query for the data out of the main datasource
                        string mainQuery = adm.builtDataQuery.Replace("{keyCustomerAccountID}", lTempKeyID.ToString()).Replace("{recordType}", recordType).Replace("{pageNumber}", pageNumber.ToString()).Replace("{numberOfRecords}", numberOfRecords.ToString()).Replace("{orderByClause}", orderbyClause).Replace("{limitClause}", limitClause).Replace("{whereClause}", whereClause + whereClause1).Replace("{whereClauseDateStringMatching}", whereClauseDateStringMatching + whereClause1).Replace("{havingClause}", havingClause);

                        //------ Build Connection String
                        string connectionString = "DSN=" + properties.getAdaptorProperty("DataSourceName") + ";UID=" + properties.getAdaptorProperty("DataSourceUser") + ";PWD=" + properties.getAdaptorProperty("DataSourcePass") + ";";
                        // mainQuery is builtDataQuery with every {placeholder} replaced, including
                        // {recordType}, {pageNumber} and {numberOfRecords}. A placeholder that the
                        // template lacks is simply not inserted. The finished SQL text is passed
                        // to setDataExportMessage, and the return value of this call is not kept.
                        setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 10, "SQL Query: " + mainQuery);

                        //------ Build the main datasource connection
                        AdaptorDataSourceODBC myDataSource = (AdaptorDataSourceODBC)adm.adaptorDataSource;

                        // The connection string is assembled from the DataSourceName,
                        // DataSourceUser and DataSourcePass adaptor properties, which become DSN,
                        // UID and PWD.
                        OdbcConnection mySQLConnection = new OdbcConnection(connectionString);
                        // The command is tied to this connection and carries the fully substituted
                        // query. No parameters are bound, because all values were written into the
                        // SQL text above.
                        OdbcCommand myCommand = new OdbcCommand(mainQuery, mySQLConnection);
                        // Open sits outside the inner try, so a failure to connect reaches the
                        // outer catch. The result status then reports an incorrect configuration
                        // rather than a data source processing error.
                        mySQLConnection.Open();

                        // This inner try separates failures in running the query or reading rows
                        // from setup failures. Its catch sets the data source processing error
                        // status.
                        try
                        {
                            // The reader is forward-only, and each pass through the loop turns the
                            // current row into one invoice record.
                            OdbcDataReader mySQLDataReader = myCommand.ExecuteReader();
                            // Rows are added to the list in the order the reader returns them,
                            // which is the query's ORDER BY order when one was built.
                            while (mySQLDataReader.Read())
                            {
                                //------ Builds a tempory item from this record extract
                                theInvoiceItem = new ESDRecordCustomerAccountEnquiryInvoice();
                                // Each field follows the same rule: it is read only when the map
                                // defines it and the column is not DBNull, and it is looked up by
                                // the alias from getDataMappingFieldAlias. Unmapped or null
                                // columns keep the record's default values. A mapped alias that
                                // the result set lacks throws, and that throw fails the whole
                                // retrieval.
                                if (adm.exportFieldMap.ContainsKey("keyCustomerAccountID") && mySQLDataReader[adm.getDataMappingFieldAlias("keyCustomerAccountID")] != DBNull.Value) { theInvoiceItem.keyCustomerAccountID = mySQLDataReader[adm.getDataMappingFieldAlias("keyCustomerAccountID")].ToString(); } 
                                // Text fields are copied with ToString, so a numeric column is
                                // returned in its default string form.
                                if (adm.exportFieldMap.ContainsKey("referenceNumber") && mySQLDataReader[adm.getDataMappingFieldAlias("referenceNumber")] != DBNull.Value) { theInvoiceItem.referenceNumber = mySQLDataReader[adm.getDataMappingFieldAlias("referenceNumber")].ToString(); } 
                                // invoiceID is the same field that the "referencerecordid" search
                                // filters on.
                                if (adm.exportFieldMap.ContainsKey("invoiceID") && mySQLDataReader[adm.getDataMappingFieldAlias("invoiceID")] != DBNull.Value) { theInvoiceItem.invoiceID = mySQLDataReader[adm.getDataMappingFieldAlias("invoiceID")].ToString(); }
                                if (adm.exportFieldMap.ContainsKey("referenceType") && mySQLDataReader[adm.getDataMappingFieldAlias("referenceType")] != DBNull.Value) { theInvoiceItem.referenceType = mySQLDataReader[adm.getDataMappingFieldAlias("referenceType")].ToString(); } 
                                // keyInvoiceID is the same field that the keyRecordIDs IN list
                                // filters on.
                                if (adm.exportFieldMap.ContainsKey("keyInvoiceID") && mySQLDataReader[adm.getDataMappingFieldAlias("keyInvoiceID")] != DBNull.Value) { theInvoiceItem.keyInvoiceID = mySQLDataReader[adm.getDataMappingFieldAlias("keyInvoiceID")].ToString(); } 
                                if (adm.exportFieldMap.ContainsKey("referenceKeyID") && mySQLDataReader[adm.getDataMappingFieldAlias("referenceKeyID")] != DBNull.Value) { theInvoiceItem.referenceKeyID = mySQLDataReader[adm.getDataMappingFieldAlias("referenceKeyID")].ToString(); }
                                if (adm.exportFieldMap.ContainsKey("customerAccountCode") && mySQLDataReader[adm.getDataMappingFieldAlias("customerAccountCode")] != DBNull.Value) { theInvoiceItem.customerAccountCode = mySQLDataReader[adm.getDataMappingFieldAlias("customerAccountCode")].ToString(); } 
                                // Date fields accept either a DateTime or a value that is already
                                // numeric.
                                if (adm.exportFieldMap.ContainsKey("invoiceDate") && mySQLDataReader[adm.getDataMappingFieldAlias("invoiceDate")] != DBNull.Value) 
                                { 
                                    // A DateTime value becomes milliseconds since the epoch, and
                                    // the fractional part is dropped by the cast. Any other type
                                    // is passed to Convert.ToInt64 and assumed to be milliseconds
                                    // already. For example, 2000-01-01 00:00 gives
                                    // 946,684,800,000.
                                    if (mySQLDataReader[adm.getDataMappingFieldAlias("invoiceDate")] is System.DateTime) { TimeSpan ts = Convert.ToDateTime(mySQLDataReader[adm.getDataMappingFieldAlias("invoiceDate")]) - dtEpoch; theInvoiceItem.invoiceDate = (long)ts.TotalMilliseconds; }
                                    else { theInvoiceItem.invoiceDate = Convert.ToInt64(mySQLDataReader[adm.getDataMappingFieldAlias("invoiceDate")]); }
                                } 
                                if (adm.exportFieldMap.ContainsKey("invoiceNumber") && mySQLDataReader[adm.getDataMappingFieldAlias("invoiceNumber")] != DBNull.Value) { theInvoiceItem.invoiceNumber = mySQLDataReader[adm.getDataMappingFieldAlias("invoiceNumber")].ToString(); } 
                                if (adm.exportFieldMap.ContainsKey("billingAddress1") && mySQLDataReader[adm.getDataMappingFieldAlias("billingAddress1")] != DBNull.Value) { theInvoiceItem.billingAddress1 = mySQLDataReader[adm.getDataMappingFieldAlias("billingAddress1")].ToString(); } 
                                if (adm.exportFieldMap.ContainsKey("billingAddress2") && mySQLDataReader[adm.getDataMappingFieldAlias("billingAddress2")] != DBNull.Value) { theInvoiceItem.billingAddress2 = mySQLDataReader[adm.getDataMappingFieldAlias("billingAddress2")].ToString(); } 
                                if (adm.exportFieldMap.ContainsKey("billingAddress3") && mySQLDataReader[adm.getDataMappingFieldAlias("billingAddress3")] != DBNull.Value) { theInvoiceItem.billingAddress3 = mySQLDataReader[adm.getDataMappingFieldAlias("billingAddress3")].ToString(); } 
                                if (adm.exportFieldMap.ContainsKey("billingCountry") && mySQLDataReader[adm.getDataMappingFieldAlias("billingCountry")] != DBNull.Value) { theInvoiceItem.billingCountry = mySQLDataReader[adm.getDataMappingFieldAlias("billingCountry")].ToString(); } 
                                if (adm.exportFieldMap.ContainsKey("billingStateProvince") && mySQLDataReader[adm.getDataMappingFieldAlias("billingStateProvince")] != DBNull.Value) { theInvoiceItem.billingStateProvince = mySQLDataReader[adm.getDataMappingFieldAlias("billingStateProvince")].ToString(); }
                                if (adm.exportFieldMap.ContainsKey("comment") && mySQLDataReader[adm.getDataMappingFieldAlias("comment")] != DBNull.Value) { theInvoiceItem.comment = mySQLDataReader[adm.getDataMappingFieldAlias("comment")].ToString(); }
                                // creationDate uses the same DateTime-or-number conversion as
                                // invoiceDate.
                                if (adm.exportFieldMap.ContainsKey("creationDate") && mySQLDataReader[adm.getDataMappingFieldAlias("creationDate")] != DBNull.Value) 
                                { 
                                    // This follows the same epoch-millisecond rule. A column
                                    // holding text that cannot be parsed throws, and the inner
                                    // catch then fails the retrieval.
                                    if (mySQLDataReader[adm.getDataMappingFieldAlias("creationDate")] is System.DateTime) { TimeSpan ts = Convert.ToDateTime(mySQLDataReader[adm.getDataMappingFieldAlias("creationDate")]) - dtEpoch; theInvoiceItem.creationDate = (long)ts.TotalMilliseconds; } else { theInvoiceItem.creationDate = Convert.ToInt64(mySQLDataReader[adm.getDataMappingFieldAlias("creationDate")]); }
                                } 
                                if (adm.exportFieldMap.ContainsKey("currencyCode") && mySQLDataReader[adm.getDataMappingFieldAlias("currencyCode")] != DBNull.Value) { theInvoiceItem.currencyCode = mySQLDataReader[adm.getDataMappingFieldAlias("currencyCode")].ToString(); } 
                                if (adm.exportFieldMap.ContainsKey("customerReference") && mySQLDataReader[adm.getDataMappingFieldAlias("customerReference")] != DBNull.Value) { theInvoiceItem.customerReference = mySQLDataReader[adm.getDataMappingFieldAlias("customerReference")].ToString(); } 
                                if (adm.exportFieldMap.ContainsKey("deliveryAddress1") && mySQLDataReader[adm.getDataMappingFieldAlias("deliveryAddress1")] != DBNull.Value) { theInvoiceItem.deliveryAddress1 = mySQLDataReader[adm.getDataMappingFieldAlias("deliveryAddress1")].ToString(); } 
                                if (adm.exportFieldMap.ContainsKey("deliveryAddress2") && mySQLDataReader[adm.getDataMappingFieldAlias("deliveryAddress2")] != DBNull.Value) { theInvoiceItem.deliveryAddress2 = mySQLDataReader[adm.getDataMappingFieldAlias("deliveryAddress2")].ToString(); } 
                                if (adm.exportFieldMap.ContainsKey("deliveryAddress3") && mySQLDataReader[adm.getDataMappingFieldAlias("deliveryAddress3")] != DBNull.Value) { theInvoiceItem.deliveryAddress3 = mySQLDataReader[adm.getDataMappingFieldAlias("deliveryAddress3")].ToString(); } 
                                if (adm.exportFieldMap.ContainsKey("deliveryCountry") && mySQLDataReader[adm.getDataMappingFieldAlias("deliveryCountry")] != DBNull.Value) { theInvoiceItem.deliveryCountry = mySQLDataReader[adm.getDataMappingFieldAlias("deliveryCountry")].ToString(); } 
                                if (adm.exportFieldMap.ContainsKey("deliveryStateProvince") && mySQLDataReader[adm.getDataMappingFieldAlias("deliveryStateProvince")] != DBNull.Value) { theInvoiceItem.deliveryStateProvince = mySQLDataReader[adm.getDataMappingFieldAlias("deliveryStateProvince")].ToString(); }
                                if (adm.exportFieldMap.ContainsKey("deliveryContact") && mySQLDataReader[adm.getDataMappingFieldAlias("deliveryContact")] != DBNull.Value) { theInvoiceItem.deliveryContact = mySQLDataReader[adm.getDataMappingFieldAlias("deliveryContact")].ToString(); } 
                                if (adm.exportFieldMap.ContainsKey("deliveryOrgName") && mySQLDataReader[adm.getDataMappingFieldAlias("deliveryOrgName")] != DBNull.Value) { theInvoiceItem.deliveryOrgName = mySQLDataReader[adm.getDataMappingFieldAlias("deliveryOrgName")].ToString(); }
                                if (adm.exportFieldMap.ContainsKey("deliveryCountryCodeISO2") && mySQLDataReader[adm.getDataMappingFieldAlias("deliveryCountryCodeISO2")] != DBNull.Value) { theInvoiceItem.deliveryCountryCodeISO2 = mySQLDataReader[adm.getDataMappingFieldAlias("deliveryCountryCodeISO2")].ToString(); } 
                                if (adm.exportFieldMap.ContainsKey("deliveryCountryCodeISO3") && mySQLDataReader[adm.getDataMappingFieldAlias("deliveryCountryCodeISO3")] != DBNull.Value) { theInvoiceItem.deliveryCountryCodeISO3 = mySQLDataReader[adm.getDataMappingFieldAlias("deliveryCountryCodeISO3")].ToString(); }
                                if (adm.exportFieldMap.ContainsKey("deliveryPostcode") && mySQLDataReader[adm.getDataMappingFieldAlias("deliveryPostcode")] != DBNull.Value) { theInvoiceItem.deliveryPostcode = mySQLDataReader[adm.getDataMappingFieldAlias("deliveryPostcode")].ToString(); } 
                                if (adm.exportFieldMap.ContainsKey("deliveryPurchaseOrderCode") && mySQLDataReader[adm.getDataMappingFieldAlias("deliveryPurchaseOrderCode")] != DBNull.Value) { theInvoiceItem.deliveryPurchaseOrderCode = mySQLDataReader[adm.getDataMappingFieldAlias("deliveryPurchaseOrderCode")].ToString(); }
                                if (adm.exportFieldMap.ContainsKey("billingContact") && mySQLDataReader[adm.getDataMappingFieldAlias("billingContact")] != DBNull.Value) { theInvoiceItem.billingContact = mySQLDataReader[adm.getDataMappingFieldAlias("billingContact")].ToString(); } 
                                if (adm.exportFieldMap.ContainsKey("billingOrgName") && mySQLDataReader[adm.getDataMappingFieldAlias("billingOrgName")] != DBNull.Value) { theInvoiceItem.billingOrgName = mySQLDataReader[adm.getDataMappingFieldAlias("billingOrgName")].ToString(); } 
                                if (adm.exportFieldMap.ContainsKey("billingCountryCodeISO2") && mySQLDataReader[adm.getDataMappingFieldAlias("billingCountryCodeISO2")] != DBNull.Value) { theInvoiceItem.billingCountryCodeISO2 = mySQLDataReader[adm.getDataMappingFieldAlias("billingCountryCodeISO2")].ToString(); } 
                                if (adm.exportFieldMap.ContainsKey("billingCountryCodeISO3") && mySQLDataReader[adm.getDataMappingFieldAlias("billingCountryCodeISO3")] != DBNull.Value) { theInvoiceItem.billingCountryCodeISO3 = mySQLDataReader[adm.getDataMappingFieldAlias("billingCountryCodeISO3")].ToString(); }
                                if (adm.exportFieldMap.ContainsKey("billingPostcode") && mySQLDataReader[adm.getDataMappingFieldAlias("billingPostcode")] != DBNull.Value) { theInvoiceItem.billingPostcode = mySQLDataReader[adm.getDataMappingFieldAlias("billingPostcode")].ToString(); }
                                // expectedDeliveryDate is converted with the same
                                // DateTime-or-number rule.
                                if (adm.exportFieldMap.ContainsKey("expectedDeliveryDate") && mySQLDataReader[adm.getDataMappingFieldAlias("expectedDeliveryDate")] != DBNull.Value) 
                                { 
                                    if (mySQLDataReader[adm.getDataMappingFieldAlias("expectedDeliveryDate")] is System.DateTime) { TimeSpan ts = Convert.ToDateTime(mySQLDataReader[adm.getDataMappingFieldAlias("expectedDeliveryDate")]) - dtEpoch; theInvoiceItem.expectedDeliveryDate = (long)ts.TotalMilliseconds; } else { theInvoiceItem.expectedDeliveryDate = Convert.ToInt64(mySQLDataReader[adm.getDataMappingFieldAlias("expectedDeliveryDate")]); }
                                } 
                                // deliveredDate is converted with the same DateTime-or-number
                                // rule.
                                if (adm.exportFieldMap.ContainsKey("deliveredDate") && mySQLDataReader[adm.getDataMappingFieldAlias("deliveredDate")] != DBNull.Value) 
                                { 
                                    if (mySQLDataReader[adm.getDataMappingFieldAlias("deliveredDate")] is System.DateTime) { TimeSpan ts = Convert.ToDateTime(mySQLDataReader[adm.getDataMappingFieldAlias("deliveredDate")]) - dtEpoch; theInvoiceItem.deliveredDate = (long)ts.TotalMilliseconds; } else { theInvoiceItem.deliveredDate = Convert.ToInt64(mySQLDataReader[adm.getDataMappingFieldAlias("deliveredDate")]); }
                                } 
                                if (adm.exportFieldMap.ContainsKey("freightCarrierCode") && mySQLDataReader[adm.getDataMappingFieldAlias("freightCarrierCode")] != DBNull.Value) { theInvoiceItem.freightCarrierCode = mySQLDataReader[adm.getDataMappingFieldAlias("freightCarrierCode")].ToString(); }
                                if (adm.exportFieldMap.ContainsKey("freightCarrierName") && mySQLDataReader[adm.getDataMappingFieldAlias("freightCarrierName")] != DBNull.Value) { theInvoiceItem.freightCarrierName = mySQLDataReader[adm.getDataMappingFieldAlias("freightCarrierName")].ToString(); } 
                                if (adm.exportFieldMap.ContainsKey("freightSystemRefCode") && mySQLDataReader[adm.getDataMappingFieldAlias("freightSystemRefCode")] != DBNull.Value) { theInvoiceItem.freightSystemRefCode = mySQLDataReader[adm.getDataMappingFieldAlias("freightSystemRefCode")].ToString(); } 
                                if (adm.exportFieldMap.ContainsKey("freightCarrierConsignCode") && mySQLDataReader[adm.getDataMappingFieldAlias("freightCarrierConsignCode")] != DBNull.Value) { theInvoiceItem.freightCarrierConsignCode = mySQLDataReader[adm.getDataMappingFieldAlias("freightCarrierConsignCode")].ToString(); } 
                                if (adm.exportFieldMap.ContainsKey("freightCarrierTrackingCode") && mySQLDataReader[adm.getDataMappingFieldAlias("freightCarrierTrackingCode")] != DBNull.Value) { theInvoiceItem.freightCarrierTrackingCode = mySQLDataReader[adm.getDataMappingFieldAlias("freightCarrierTrackingCode")].ToString(); } 
                                if (adm.exportFieldMap.ContainsKey("freightCarrierServiceCode") && mySQLDataReader[adm.getDataMappingFieldAlias("freightCarrierServiceCode")] != DBNull.Value) { theInvoiceItem.freightCarrierServiceCode = mySQLDataReader[adm.getDataMappingFieldAlias("freightCarrierServiceCode")].ToString(); } 
                                if (adm.exportFieldMap.ContainsKey("freightCarrierAccountCode") && mySQLDataReader[adm.getDataMappingFieldAlias("freightCarrierAccountCode")] != DBNull.Value) { theInvoiceItem.freightCarrierAccountCode = mySQLDataReader[adm.getDataMappingFieldAlias("freightCarrierAccountCode")].ToString(); } 
                                if (adm.exportFieldMap.ContainsKey("description") && mySQLDataReader[adm.getDataMappingFieldAlias("description")] != DBNull.Value) { theInvoiceItem.description = mySQLDataReader[adm.getDataMappingFieldAlias("description")].ToString(); } 
                                // dueDate is converted with the same DateTime-or-number rule.
                                if (adm.exportFieldMap.ContainsKey("dueDate") && mySQLDataReader[adm.getDataMappingFieldAlias("dueDate")] != DBNull.Value) 
                                { 
                                    if (mySQLDataReader[adm.getDataMappingFieldAlias("dueDate")] is System.DateTime) { TimeSpan ts = Convert.ToDateTime(mySQLDataReader[adm.getDataMappingFieldAlias("dueDate")]) - dtEpoch; theInvoiceItem.dueDate = (long)ts.TotalMilliseconds; } else { theInvoiceItem.dueDate = Convert.ToInt64(mySQLDataReader[adm.getDataMappingFieldAlias("dueDate")]); }
                                } 
                                if (adm.exportFieldMap.ContainsKey("language") && mySQLDataReader[adm.getDataMappingFieldAlias("language")] != DBNull.Value) { theInvoiceItem.language = mySQLDataReader[adm.getDataMappingFieldAlias("language")].ToString(); } 
                                if (adm.exportFieldMap.ContainsKey("locationCode") && mySQLDataReader[adm.getDataMappingFieldAlias("locationCode")] != DBNull.Value) { theInvoiceItem.locationCode = mySQLDataReader[adm.getDataMappingFieldAlias("locationCode")].ToString(); }
                                if (adm.exportFieldMap.ContainsKey("keyLocationID") && mySQLDataReader[adm.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value) { theInvoiceItem.keyLocationID = mySQLDataReader[adm.getDataMappingFieldAlias("keyLocationID")].ToString(); } 
                                if (adm.exportFieldMap.ContainsKey("locationLabel") && mySQLDataReader[adm.getDataMappingFieldAlias("locationLabel")] != DBNull.Value) { theInvoiceItem.locationLabel = mySQLDataReader[adm.getDataMappingFieldAlias("locationLabel")].ToString(); } 
                                if (adm.exportFieldMap.ContainsKey("locationType") && mySQLDataReader[adm.getDataMappingFieldAlias("locationType")] != DBNull.Value) { theInvoiceItem.locationType = mySQLDataReader[adm.getDataMappingFieldAlias("locationType")].ToString(); } 
                                if (adm.exportFieldMap.ContainsKey("salesRepCode") && mySQLDataReader[adm.getDataMappingFieldAlias("salesRepCode")] != DBNull.Value) { theInvoiceItem.salesRepCode = mySQLDataReader[adm.getDataMappingFieldAlias("salesRepCode")].ToString(); } 
                                if (adm.exportFieldMap.ContainsKey("salesRepName") && mySQLDataReader[adm.getDataMappingFieldAlias("salesRepName")] != DBNull.Value) { theInvoiceItem.salesRepName = mySQLDataReader[adm.getDataMappingFieldAlias("salesRepName")].ToString(); }
                                if (adm.exportFieldMap.ContainsKey("taxNumber") && mySQLDataReader[adm.getDataMappingFieldAlias("taxNumber")] != DBNull.Value) { theInvoiceItem.taxNumber = mySQLDataReader[adm.getDataMappingFieldAlias("taxNumber")].ToString(); } 
                                // Numeric fields use Convert.ToDecimal, which accepts numeric
                                // column types and numeric strings. Any other value throws inside
                                // the inner try.
                                if (adm.exportFieldMap.ContainsKey("taxRate") && mySQLDataReader[adm.getDataMappingFieldAlias("taxRate")] != DBNull.Value) { theInvoiceItem.taxRate = Convert.ToDecimal(mySQLDataReader[adm.getDataMappingFieldAlias("taxRate")]); } 
                                if (adm.exportFieldMap.ContainsKey("totalDiscountsExTax") && mySQLDataReader[adm.getDataMappingFieldAlias("totalDiscountsExTax")] != DBNull.Value) { theInvoiceItem.totalDiscountsExTax = Convert.ToDecimal(mySQLDataReader[adm.getDataMappingFieldAlias("totalDiscountsExTax")]); } 
                                if (adm.exportFieldMap.ContainsKey("totalDiscountsIncTax") && mySQLDataReader[adm.getDataMappingFieldAlias("totalDiscountsIncTax")] != DBNull.Value) { theInvoiceItem.totalDiscountsIncTax = Convert.ToDecimal(mySQLDataReader[adm.getDataMappingFieldAlias("totalDiscountsIncTax")]); } 
                                if (adm.exportFieldMap.ContainsKey("totalExTax") && mySQLDataReader[adm.getDataMappingFieldAlias("totalExTax")] != DBNull.Value) { theInvoiceItem.totalExTax = Convert.ToDecimal(mySQLDataReader[adm.getDataMappingFieldAlias("totalExTax")]); } 
                                if (adm.exportFieldMap.ContainsKey("totalExtraChargesExTax") && mySQLDataReader[adm.getDataMappingFieldAlias("totalExtraChargesExTax")] != DBNull.Value) { theInvoiceItem.totalExtraChargesExTax = Convert.ToDecimal(mySQLDataReader[adm.getDataMappingFieldAlias("totalExtraChargesExTax")]); } 
                                if (adm.exportFieldMap.ContainsKey("totalExtraChargesIncTax") && mySQLDataReader[adm.getDataMappingFieldAlias("totalExtraChargesIncTax")] != DBNull.Value) { theInvoiceItem.totalExtraChargesIncTax = Convert.ToDecimal(mySQLDataReader[adm.getDataMappingFieldAlias("totalExtraChargesIncTax")]); }
                                if (adm.exportFieldMap.ContainsKey("totalFreightExTax") && mySQLDataReader[adm.getDataMappingFieldAlias("totalFreightExTax")] != DBNull.Value) { theInvoiceItem.totalFreightExTax = Convert.ToDecimal(mySQLDataReader[adm.getDataMappingFieldAlias("totalFreightExTax")]); }
                                if (adm.exportFieldMap.ContainsKey("totalFreightIncTax") && mySQLDataReader[adm.getDataMappingFieldAlias("totalFreightIncTax")] != DBNull.Value) { theInvoiceItem.totalFreightIncTax = Convert.ToDecimal(mySQLDataReader[adm.getDataMappingFieldAlias("totalFreightIncTax")]); } 
                                // totalIncTax is read on its own and is not computed from the
                                // ex-tax and tax columns. Whatever the source holds is returned as
                                // it is.
                                if (adm.exportFieldMap.ContainsKey("totalIncTax") && mySQLDataReader[adm.getDataMappingFieldAlias("totalIncTax")] != DBNull.Value) { theInvoiceItem.totalIncTax = Convert.ToDecimal(mySQLDataReader[adm.getDataMappingFieldAlias("totalIncTax")]); } 
                                if (adm.exportFieldMap.ContainsKey("totalLeviesExTax") && mySQLDataReader[adm.getDataMappingFieldAlias("totalLeviesExTax")] != DBNull.Value) { theInvoiceItem.totalLeviesExTax = Convert.ToDecimal(mySQLDataReader[adm.getDataMappingFieldAlias("totalLeviesExTax")]); } 
                                if (adm.exportFieldMap.ContainsKey("totalLeviesIncTax") && mySQLDataReader[adm.getDataMappingFieldAlias("totalLeviesIncTax")] != DBNull.Value) { theInvoiceItem.totalLeviesIncTax = Convert.ToDecimal(mySQLDataReader[adm.getDataMappingFieldAlias("totalLeviesIncTax")]); } 
                                if (adm.exportFieldMap.ContainsKey("totalPaid") && mySQLDataReader[adm.getDataMappingFieldAlias("totalPaid")] != DBNull.Value) { theInvoiceItem.totalPaid = Convert.ToDecimal(mySQLDataReader[adm.getDataMappingFieldAlias("totalPaid")]); }
                                if (adm.exportFieldMap.ContainsKey("totalQuantity") && mySQLDataReader[adm.getDataMappingFieldAlias("totalQuantity")] != DBNull.Value) { theInvoiceItem.totalQuantity = Convert.ToDecimal(mySQLDataReader[adm.getDataMappingFieldAlias("totalQuantity")]); } 
                                if (adm.exportFieldMap.ContainsKey("totalTax") && mySQLDataReader[adm.getDataMappingFieldAlias("totalTax")] != DBNull.Value) { theInvoiceItem.totalTax = Convert.ToDecimal(mySQLDataReader[adm.getDataMappingFieldAlias("totalTax")]); }
                                // balance is the same mapped field that the outstanding-only
                                // HAVING clause tests, so when that filter is on, every row
                                // returned has a positive balance.
                                if (adm.exportFieldMap.ContainsKey("balance") && mySQLDataReader[adm.getDataMappingFieldAlias("balance")] != DBNull.Value) { theInvoiceItem.balance = Convert.ToDecimal(mySQLDataReader[adm.getDataMappingFieldAlias("balance")]); }

                                //------ Add the created item to the list
                                tempInvoiceList.Add(theInvoiceItem);
                            }

                            // configs is created fresh on each call, so this single Add cannot
                            // meet a duplicate key. The entry lists the fields the mapping
                            // exports.
                            configs.Add("dataFields", generateColumnList(adm.exportFieldMap));
                            
                            // This line is reached only after every row has been read and the
                            // configs entry added. It is the one place where success is signalled.
                            successfulRetrieval = true;
                            // This message is replaced again in the success block below.
                            esdReturn.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, mainQuery);
                        }
                        catch (Exception e)
                        {
                            // The exception text goes to setDataExportMessage, but the returned
                            // message is not stored in esdReturn. The document therefore keeps its
                            // initial message alongside the new error status.
                            setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, e.Message);
                            // Because successfulRetrieval stays false, any rows collected before
                            // the exception are never returned.
                            esdReturn.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }

                        // Close runs whether or not the inner try succeeded, because it comes
                        // after the inner catch.
                        mySQLConnection.Close();
                    }
                }
                catch (Exception e)
                {
                    // This catch handles exceptions raised outside the reader try, such as during
                    // clause building, connection setup or Open. It stores the message and marks
                    // the result as a configuration error.
                    esdReturn.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 2, e.Message);
                    esdReturn.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                }
            }

            // Success overwrites whatever status and message came before, so the error branches
            // and this block are mutually exclusive.
            if (successfulRetrieval) 
            {
                // recordType is checked again because only invoice requests produce a list. The
                // null check matches the condition under which the list was created.
                if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE && tempInvoiceList != null)
                {
                    // totalDataRecords counts only the rows read into this response, at most one
                    // page when a limit applies. It is not the total number of matching invoices
                    // in the source.
                    esdReturn.invoiceRecords = tempInvoiceList.ToArray(); esdReturn.totalDataRecords = esdReturn.invoiceRecords.Length;
                }

                // The configs dictionary, holding only the "dataFields" entry, is attached to the
                // returned document.
                esdReturn.configs = configs;
                esdReturn.resultStatus = WebResultConstants.RESULT_SUCCESS;
                // The final message carries builtDataQuery, the template before placeholder
                // substitution, not the executed mainQuery.
                esdReturn.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, adm.builtDataQuery);
            }

            // The same document object is returned on every path, filled in according to whichever
            // branch ran.
            return esdReturn;
        }

    }
}
