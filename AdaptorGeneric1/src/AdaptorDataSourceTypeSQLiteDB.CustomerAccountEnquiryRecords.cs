/*
 * Runs one customer account enquiry against a SQLite database file and returns the rows as an
 * ESDocumentCustomerAccountEnquiry. The recordType string picks one of seven branches: invoice,
 * backorder, order/sale, transaction, credit, payment or quote. Each branch builds filter, date,
 * ORDER BY and LIMIT fragments from the mapped source fields and puts them into the
 * dataExport.builtDataQuery template. It binds @keyCustomerAccountID, @searchString and any
 * @keyRecordIDn values, then copies every mapped column of each row into a record object.
 * successfulResult is set only after a branch's read loop finishes, and the closing block turns
 * that branch's list into the document's array and success status.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Newtonsoft.Json;
using System.Data.SQLite;
using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorGeneric1 {
  internal partial class AdaptorDataSourceTypeSQLiteDB {
    /// <summary>
    /// The returned status tells the caller which path ran. RESULT_SUCCESS means one record array
    /// is filled. RESULT_ERROR_DATA_SOURCE_PROCESSING means executing or reading the query threw.
    /// RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION means something before the query run threw.
    /// The starting RESULT_ERROR_UNKNOWN stays when recordType matches none of the seven branches.
    /// beginDate and endDate go unchanged to the date-clause helpers, pageNumber and
    /// numberOfRecords only shape the LIMIT clause, and keyRecordIDs is a comma-separated list of
    /// record keys.
    /// </summary>
    public static ESDocumentCustomerAccountEnquiry getCustomerAccountEnquiryRecords(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string keyCustomerAccountID, string recordType, long beginDate, long endDate, int pageNumber, int numberOfRecords, string outstandingRecords, string searchString, string keyRecordIDs, string searchType) {
      // Starts as an unknown-error result built with message code 5 and an empty detail. Any path
      // that never reaches the success block at the end, such as a recordType that matches no
      // branch, still returns a non-success status. The empty third argument leaves every record
      // array unset until the success block assigns one.
      ESDocumentCustomerAccountEnquiry returnResult = new ESDocumentCustomerAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 5, ""), null);
      // This flag is set to true only as the last steps of a branch's try block, after every row
      // has been read. The final block checks it before attaching records, so rows collected
      // before a mid-loop exception are never returned to the caller.
      bool successfulResult = false;
      // Receives the single "dataFields" entry from generateColumnList and becomes
      // returnResult.configs on success. Each branch adds that key once and only one branch runs
      // per call, so Dictionary.Add never meets a duplicate key here.
      Dictionary<string, string> searchConfigs = new Dictionary<string, string>();
      Dictionary<string, int> resultInformation = new Dictionary<string, int>();

      // There is one list and record pair per record kind. Only the list for the branch that runs
      // is created; the others stay null. The success block checks both recordType and non-null
      // before converting a list to an array, so the unused pairs never reach the result.
      List<ESDRecordCustomerAccountEnquiryInvoice> invoiceRecords = null;
      ESDRecordCustomerAccountEnquiryInvoice invoiceRecord = null;

      List<ESDRecordCustomerAccountEnquiryOrderSale> orderSaleRecords = null;
      ESDRecordCustomerAccountEnquiryOrderSale orderSaleRecord = null;

      List<ESDRecordCustomerAccountEnquiryTransaction> transactionRecords = null;
      ESDRecordCustomerAccountEnquiryTransaction transactionRecord = null;

      List<ESDRecordCustomerAccountEnquiryBackOrder> backOrderRecords = null;
      ESDRecordCustomerAccountEnquiryBackOrder backOrderRecord = null;

      List<ESDRecordCustomerAccountEnquiryPayment> paymentRecords = null;
      ESDRecordCustomerAccountEnquiryPayment paymentRecord = null;

      List<ESDRecordCustomerAccountEnquiryCredit> creditRecords = null;
      ESDRecordCustomerAccountEnquiryCredit creditRecord = null;

      List<ESDRecordCustomerAccountEnquiryQuote> quoteRecords = null;
      ESDRecordCustomerAccountEnquiryQuote quoteRecord = null;

      // Unix epoch in UTC. Date columns the reader returns as DateTime are subtracted from this to
      // get milliseconds since the epoch; a value exactly one day after it gives 86,400,000.
      // DateTime subtraction ignores Kind, so a value read as local or unspecified time is counted
      // as if it were UTC, with no offset applied.
      DateTime unixRef = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

      // The outer try covers setup and the whole query run of every branch. Exceptions thrown
      // outside a branch's inner try, for example while building clauses, casting the data source
      // or opening the connection, reach the catch at the end. That catch reports them as
      // incorrect configuration rather than as a data source failure.
      try {
        // Asks the export field mapping whether the keyCustomerAccountID column is numeric. The
        // answer decides whether the bound account key is a long or the original text, so the
        // parameter type can follow the mapped column.
        bool keyCustomerAccountIDIsANumber = isDataMappingFieldANumber(dataExport.exportFieldMap, "keyCustomerAccountID", true);
        long keyCustomerAccountIDAsANumber = 0;
        // Shared parameter list. The account key and the search text are added before branching.
        // Branches that support record-ID lookups append @keyRecordIDn entries to it, and the
        // whole list is attached to the command just before the connection opens.
        List<SQLiteParameter> queryParameters = new List<SQLiteParameter>();
        // Only this parameter name goes into the SQL text. The template's {keyCustomerAccountID}
        // token is later replaced by "@keyCustomerAccountID", and the account key itself travels
        // as the bound value.
        string keyCustomerAccountIDFinal = "@keyCustomerAccountID";
        // A long is bound only when the mapping says the field is numeric and the text parses.
        // Otherwise the raw string is bound. With a numeric mapping, "00123" binds 123. "C-123",
        // or any key under a text mapping, binds the string unchanged. Surrounding spaces are
        // accepted by long.TryParse, so " 42 " also binds 42.
        if (keyCustomerAccountIDIsANumber == false || long.TryParse(keyCustomerAccountID, out keyCustomerAccountIDAsANumber) == false) {
          queryParameters.Add(new SQLiteParameter(keyCustomerAccountIDFinal, keyCustomerAccountID));
        } else {
          queryParameters.Add(new SQLiteParameter(keyCustomerAccountIDFinal, keyCustomerAccountIDAsANumber));
        }
        // Always added, even in branches whose SQL never uses it, so any template text that refers
        // to @searchString has a value. A null or whitespace search becomes the empty string. With
        // the '%' || @searchString || '%' pattern, an empty string would match every non-null
        // value, but the branches only add LIKE filters when the search is non-blank.
        queryParameters.Add(new SQLiteParameter("@searchString", string.IsNullOrWhiteSpace(searchString) == false ? searchString : ""));

        // Invoice branch. Every filter fragment built here starts with " AND ", so the template
        // must already have a WHERE condition before the {whereClause} or
        // {whereClauseDateStringMatching} token for the fragments to follow it.
        if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE) {
          invoiceRecords = new List<ESDRecordCustomerAccountEnquiryInvoice>();
          string whereClauseFilters = "";

          //specific invoice search matching
          if (string.IsNullOrWhiteSpace(keyRecordIDs) == false && dataExport.exportFieldMap.ContainsKey("keyInvoiceID")) {
            // Builds one named parameter per requested key, so ID values are bound instead of
            // being written into the SQL. The filter applies only when the mapping has
            // keyInvoiceID. Without that mapping, keyRecordIDs is ignored and the other filters
            // still run.
            List<string> finalRecordIDs = new List<string>();
            // RemoveEmptyEntries drops blanks left by stray commas: "5,,7," yields two entries,
            // "5" and "7", which become @keyRecordID0 and @keyRecordID1. Entries are not trimmed,
            // so " 7" still parses as a number but would stay padded if bound as text.
            string[] recordIDs = keyRecordIDs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            // The numeric-or-text decision for the invoice key column is made once and applied to
            // every ID in the list.
            bool keyBackOrderIDIsANumber = isDataMappingFieldANumber(dataExport.exportFieldMap, "keyInvoiceID", true);
            foreach (string recordID in recordIDs) {
              // The suffix is the number of names already made, so names run @keyRecordID0,
              // @keyRecordID1 and so on and stay unique within the call. Only one branch runs, so
              // no other code adds the same names to queryParameters.
              string finalStringValue = "@keyRecordID" + finalRecordIDs.Count;
              long convertedLongValue = 0;
              // Numeric keys are bound as long without URL decoding. Anything else is URL-decoded
              // first, so "AB%2C12" becomes "AB,12" and a '+' becomes a space. This lets an ID
              // that itself contains a comma survive the comma split when the caller encodes it as
              // %2C.
              if (keyBackOrderIDIsANumber == true && long.TryParse(recordID, out convertedLongValue) == true) {
                queryParameters.Add(new SQLiteParameter(finalStringValue, convertedLongValue));
              } else {
                queryParameters.Add(new SQLiteParameter(finalStringValue, System.Web.HttpUtility.UrlDecode(recordID)));
              }
              // The name is recorded after the parameter is added, so the count used for the next
              // name has already moved on by one.
              finalRecordIDs.Add(finalStringValue);
            }
            // Skips the IN filter when the list held only commas, such as ",,". Example output for
            // two IDs: " AND <invoice key source field> IN(@keyRecordID0,@keyRecordID1) ". The
            // source field text comes from getDataMappingSourceField and is written into the SQL
            // as is.
            if (finalRecordIDs.Count > 0) {
              whereClauseFilters = whereClauseFilters + " AND " + dataExport.getDataMappingSourceField("keyInvoiceID") + " IN(" + String.Join(",", finalRecordIDs) + ") ";
            }
          }
          //search filter matching
          if (string.IsNullOrWhiteSpace(searchType) == false) {
            // searchType is compared in lower case, so "ReferenceRecordID" and "referencerecordid"
            // both select the invoiceID match. A searchType that names none of the three cases, or
            // names a field the mapping lacks, adds no search filter. Because searchType was
            // non-blank, the invoiceNumber fallback further down is skipped as well.
            if (searchType.ToLower() == "referencerecordid" && dataExport.exportFieldMap.ContainsKey("invoiceID")) {
              // Substring match on invoiceID. The SQL concatenates '%' on each side of the bound
              // search text, so "104" matches "INV1042". In SQLite's default LIKE, ASCII letters
              // compare without case, and any % or _ in the search text acts as a wildcard.
              whereClauseFilters = whereClauseFilters + " AND " + dataExport.getDataMappingSourceField("invoiceID") + " LIKE '%' || @searchString || '%' ";
            } else if (searchType.ToLower() == "orderid" && dataExport.exportFieldMap.ContainsKey("referenceNumber") && dataExport.exportFieldMap.ContainsKey("referenceType")) {
              // Keeps invoices whose reference number contains the search text and whose reference
              // type equals the order/sale line-type constant. The constant is written into the
              // SQL inside single quotes, while the search text stays a bound parameter. Both
              // referenceNumber and referenceType must be mapped for this case to apply.
              whereClauseFilters = whereClauseFilters + " AND " + dataExport.getDataMappingSourceField("referenceNumber") + " LIKE '%' || @searchString || '%' AND " + dataExport.getDataMappingSourceField("referenceType") + " = '" + ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE + "' ";
            } else if (searchType.ToLower() == "customerreference" && dataExport.exportFieldMap.ContainsKey("customerReference")) {
              // Matches the search text anywhere inside the mapped customer reference column,
              // using the same bound @searchString pattern as the other LIKE filters in this
              // branch.
              whereClauseFilters = whereClauseFilters + " AND " + dataExport.getDataMappingSourceField("customerReference") + " LIKE '%' || @searchString || '%' ";
            }
          } else if (string.IsNullOrWhiteSpace(searchString) == false && dataExport.exportFieldMap.ContainsKey("invoiceNumber")) {
            // Fallback used only when searchType is blank: the search text is matched inside the
            // invoice number. A blank searchString adds nothing here, and @searchString then goes
            // unused by any filter in this branch.
            whereClauseFilters = whereClauseFilters + " AND " + dataExport.getDataMappingSourceField("invoiceNumber") + " LIKE '%' || @searchString || '%' ";
          }
          //outstanding filter matching
          if (string.IsNullOrWhiteSpace(outstandingRecords) == false && outstandingRecords.ToUpper() == "TRUE" && string.IsNullOrWhiteSpace(outstandingRecords) == false && dataExport.exportFieldMap.ContainsKey("balance")) {
            // Reached only when outstandingRecords equals "true" in any letter case. Other text
            // such as "yes" or "1" leaves the filter off. With the filter on, only rows whose
            // mapped balance is greater than zero remain, so zero and negative balances are
            // dropped.
            whereClauseFilters = whereClauseFilters + " AND " + dataExport.getDataMappingSourceField("balance") + " > 0 ";
          }

          // Two date fragments are built for the same range. {whereClause} receives the first and
          // {whereClauseDateStringMatching} the second, so a template can use either one. Both
          // stay empty when invoiceDate is not mapped, and then no date limit applies at all.
          string whereClauseDates = "";
          string whereClauseDateString = "";
          if (dataExport.exportFieldMap.ContainsKey("invoiceDate")) {
            // The date fragment is placed in front of the filters when the tokens are replaced, so
            // whatever the helper returns is followed directly by the " AND ..." filter text. Both
            // helpers receive the mapped source field, not the alias used when reading rows.
            whereClauseDates = setAccountingRecordDateClause(beginDate, endDate, dataExport.getDataMappingSourceField("invoiceDate")) + " ";
            whereClauseDateString = setRecordDateStringClause(beginDate, endDate, dataExport.getDataMappingSourceField("invoiceDate")) + " ";
          }
          // Paging. A numberOfRecords of zero or less leaves limitClause empty, so every matching
          // row comes back. Otherwise the offset is (pageNumber - 1) * numberOfRecords, and a page
          // of 0 or 1 gives offset 0. Page 3 with 25 per page gives " LIMIT 50, 25", SQLite's
          // offset-then-count form.
          string limitClause = "";
          if (numberOfRecords > 0) {
            int startRecord = 0;
            if (pageNumber > 1) {
              startRecord = (pageNumber - 1) * numberOfRecords;
            }
            limitClause = " LIMIT " + startRecord + ", " + numberOfRecords;
          }
          // Newest invoices come first when invoiceDate is mapped. Without that mapping, the
          // template's {orderByClause} token becomes empty, and row order is whatever the rest of
          // the template and SQLite produce.
          string orderByClause = "";
          if (dataExport.exportFieldMap.ContainsKey("invoiceDate")) {
            orderByClause = " ORDER BY " + dataExport.getDataMappingSourceField("invoiceDate") + " DESC ";
          }

          // Fills the template tokens by plain text replacement. recordType, pageNumber and
          // numberOfRecords are written in as text, while the account key and search text stay as
          // parameter names. "{whereClause}" cannot match inside "{whereClauseDateStringMatching}"
          // because of its closing brace, so the order of those two replacements does not matter.
          // A token missing from the template is simply not found.
          string queryToExecute = dataExport.builtDataQuery.Replace("{keyCustomerAccountID}", keyCustomerAccountIDFinal).Replace("{recordType}", recordType).Replace("{pageNumber}", pageNumber.ToString()).Replace("{numberOfRecords}", numberOfRecords.ToString()).Replace("{orderByClause}", orderByClause).Replace("{limitClause}", limitClause).Replace("{whereClause}", whereClauseDates + whereClauseFilters).Replace("{whereClauseDateStringMatching}", whereClauseDateString + whereClauseFilters);

          // The cast expects the export's data source to be the SQLite type. Any other type throws
          // InvalidCastException, and the outer catch reports it as a configuration error.
          AdaptorDataSourceSQLiteDB dataSource = (AdaptorDataSourceSQLiteDB)dataExport.adaptorDataSource;
          // A new connection is created for each call, using the connection string that
          // getDatabaseConnectionString builds from the data source's file path.
          SQLiteConnection dbConnection = new SQLiteConnection(getDatabaseConnectionString(dataSource.dataSourceFilePath));
          SQLiteCommand cmd = new SQLiteCommand(queryToExecute, dbConnection);
          // Attaches every parameter collected so far: the account key, @searchString and any
          // @keyRecordIDn values. The record-ID parameters were added while the filters were
          // built, so names and values line up with the IN list in the SQL.
          cmd.Parameters.AddRange(queryParameters.ToArray());

          // Open is outside the inner try. If the database file cannot be opened, the outer catch
          // reports a configuration error instead of the data source error used for query
          // failures.
          dbConnection.Open();
          try {
            // Everything from ExecuteReader through the row loop and the success bookkeeping is
            // inside this try. A SQL error, a missing column alias or a failed conversion on any
            // row jumps to the catch and leaves successfulResult false.
            SQLiteDataReader x = cmd.ExecuteReader();
            while (x.Read()) {
              // A new record per row. Properties whose field is unmapped, or whose value is NULL
              // in this row, keep the record type's default values.
              invoiceRecord = new ESDRecordCustomerAccountEnquiryInvoice();

              // Every field is read the same way. It is read only if the mapping has the key,
              // using the alias the mapping gives that column in the result set, and it is skipped
              // when the value is DBNull. A mapped key whose alias is missing from the query's
              // columns makes the reader's name indexer throw, which ends the whole branch in the
              // catch.
              if (dataExport.exportFieldMap.ContainsKey("keyCustomerAccountID") && x[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")] != System.DBNull.Value) {
                invoiceRecord.keyCustomerAccountID = x[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")].ToString();
              }

              // referenceNumber and referenceType are the same mapped columns the "orderid" search
              // filters on. An invoice found that way shows the matching reference text and the
              // order/sale type value here.
              if (dataExport.exportFieldMap.ContainsKey("referenceNumber") && x[dataExport.getDataMappingFieldAlias("referenceNumber")] != System.DBNull.Value) {
                invoiceRecord.referenceNumber = x[dataExport.getDataMappingFieldAlias("referenceNumber")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("invoiceID") && x[dataExport.getDataMappingFieldAlias("invoiceID")] != System.DBNull.Value) {
                invoiceRecord.invoiceID = x[dataExport.getDataMappingFieldAlias("invoiceID")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("referenceType") && x[dataExport.getDataMappingFieldAlias("referenceType")] != System.DBNull.Value) {
                invoiceRecord.referenceType = x[dataExport.getDataMappingFieldAlias("referenceType")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("keyInvoiceID") && x[dataExport.getDataMappingFieldAlias("keyInvoiceID")] != System.DBNull.Value) {
                invoiceRecord.keyInvoiceID = x[dataExport.getDataMappingFieldAlias("keyInvoiceID")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("referenceKeyID") && x[dataExport.getDataMappingFieldAlias("referenceKeyID")] != System.DBNull.Value) {
                invoiceRecord.referenceKeyID = x[dataExport.getDataMappingFieldAlias("referenceKeyID")].ToString();
              }

              // Text properties are filled with ToString(), so an integer column arrives as its
              // decimal digits: 1042 becomes "1042". A REAL column arrives in the current
              // culture's number format.
              if (dataExport.exportFieldMap.ContainsKey("customerAccountCode") && x[dataExport.getDataMappingFieldAlias("customerAccountCode")] != System.DBNull.Value) {
                invoiceRecord.customerAccountCode = x[dataExport.getDataMappingFieldAlias("customerAccountCode")].ToString();
              }

              // A date is handled one of two ways. A DateTime value is converted to epoch
              // milliseconds using unixRef. Any other value goes through Convert.ToInt64 and is
              // taken as already being a number. A date stored as text, such as an ISO string,
              // fails Convert.ToInt64 with a FormatException and fails the branch.
              if (dataExport.exportFieldMap.ContainsKey("invoiceDate") && x[dataExport.getDataMappingFieldAlias("invoiceDate")] != System.DBNull.Value) {
                if (x[dataExport.getDataMappingFieldAlias("invoiceDate")] is DateTime) {
                  TimeSpan elapsedSpan = Convert.ToDateTime(x[dataExport.getDataMappingFieldAlias("invoiceDate")]) - unixRef;
                  // The cast to long drops any fraction of a millisecond, and dates before the
                  // epoch give negative values. Every other date field in this method uses the
                  // same conversion.
                  invoiceRecord.invoiceDate = (long)elapsedSpan.TotalMilliseconds;
                } else {
                  // For an integer column the stored number passes through unchanged. A REAL value
                  // is rounded to the nearest whole number by Convert.ToInt64.
                  invoiceRecord.invoiceDate = Convert.ToInt64(x[dataExport.getDataMappingFieldAlias("invoiceDate")]);
                }
              }

              if (dataExport.exportFieldMap.ContainsKey("invoiceNumber") && x[dataExport.getDataMappingFieldAlias("invoiceNumber")] != System.DBNull.Value) {
                invoiceRecord.invoiceNumber = x[dataExport.getDataMappingFieldAlias("invoiceNumber")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("billingAddress1") && x[dataExport.getDataMappingFieldAlias("billingAddress1")] != System.DBNull.Value) {
                invoiceRecord.billingAddress1 = x[dataExport.getDataMappingFieldAlias("billingAddress1")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("billingAddress2") && x[dataExport.getDataMappingFieldAlias("billingAddress2")] != System.DBNull.Value) {
                invoiceRecord.billingAddress2 = x[dataExport.getDataMappingFieldAlias("billingAddress2")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("billingAddress3") && x[dataExport.getDataMappingFieldAlias("billingAddress3")] != System.DBNull.Value) {
                invoiceRecord.billingAddress3 = x[dataExport.getDataMappingFieldAlias("billingAddress3")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("billingCountry") && x[dataExport.getDataMappingFieldAlias("billingCountry")] != System.DBNull.Value) {
                invoiceRecord.billingCountry = x[dataExport.getDataMappingFieldAlias("billingCountry")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("billingStateProvince") && x[dataExport.getDataMappingFieldAlias("billingStateProvince")] != System.DBNull.Value) {
                invoiceRecord.billingStateProvince = x[dataExport.getDataMappingFieldAlias("billingStateProvince")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("comment") && x[dataExport.getDataMappingFieldAlias("comment")] != System.DBNull.Value) {
                invoiceRecord.comment = x[dataExport.getDataMappingFieldAlias("comment")].ToString();
              }

              // creationDate uses the same DateTime-or-number rule as invoiceDate. The two columns
              // can differ in storage, since each value is checked for DateTime on its own in
              // every row.
              if (dataExport.exportFieldMap.ContainsKey("creationDate") && x[dataExport.getDataMappingFieldAlias("creationDate")] != System.DBNull.Value) {
                if (x[dataExport.getDataMappingFieldAlias("creationDate")] is DateTime) {
                  TimeSpan elapsedSpan = Convert.ToDateTime(x[dataExport.getDataMappingFieldAlias("creationDate")]) - unixRef;
                  invoiceRecord.creationDate = (long)elapsedSpan.TotalMilliseconds;
                } else {
                  invoiceRecord.creationDate = Convert.ToInt64(x[dataExport.getDataMappingFieldAlias("creationDate")]);
                }
              }

              if (dataExport.exportFieldMap.ContainsKey("currencyCode") && x[dataExport.getDataMappingFieldAlias("currencyCode")] != System.DBNull.Value) {
                invoiceRecord.currencyCode = x[dataExport.getDataMappingFieldAlias("currencyCode")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("customerReference") && x[dataExport.getDataMappingFieldAlias("customerReference")] != System.DBNull.Value) {
                invoiceRecord.customerReference = x[dataExport.getDataMappingFieldAlias("customerReference")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryAddress1") && x[dataExport.getDataMappingFieldAlias("deliveryAddress1")] != System.DBNull.Value) {
                invoiceRecord.deliveryAddress1 = x[dataExport.getDataMappingFieldAlias("deliveryAddress1")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryAddress2") && x[dataExport.getDataMappingFieldAlias("deliveryAddress2")] != System.DBNull.Value) {
                invoiceRecord.deliveryAddress2 = x[dataExport.getDataMappingFieldAlias("deliveryAddress2")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryAddress3") && x[dataExport.getDataMappingFieldAlias("deliveryAddress3")] != System.DBNull.Value) {
                invoiceRecord.deliveryAddress3 = x[dataExport.getDataMappingFieldAlias("deliveryAddress3")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryCountry") && x[dataExport.getDataMappingFieldAlias("deliveryCountry")] != System.DBNull.Value) {
                invoiceRecord.deliveryCountry = x[dataExport.getDataMappingFieldAlias("deliveryCountry")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryStateProvince") && x[dataExport.getDataMappingFieldAlias("deliveryStateProvince")] != System.DBNull.Value) {
                invoiceRecord.deliveryStateProvince = x[dataExport.getDataMappingFieldAlias("deliveryStateProvince")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryContact") && x[dataExport.getDataMappingFieldAlias("deliveryContact")] != System.DBNull.Value) {
                invoiceRecord.deliveryContact = x[dataExport.getDataMappingFieldAlias("deliveryContact")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryOrgName") && x[dataExport.getDataMappingFieldAlias("deliveryOrgName")] != System.DBNull.Value) {
                invoiceRecord.deliveryOrgName = x[dataExport.getDataMappingFieldAlias("deliveryOrgName")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryCountryCodeISO2") && x[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO2")] != System.DBNull.Value) {
                invoiceRecord.deliveryCountryCodeISO2 = x[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO2")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryCountryCodeISO3") && x[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO3")] != System.DBNull.Value) {
                invoiceRecord.deliveryCountryCodeISO3 = x[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO3")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("deliveryPostcode") && x[dataExport.getDataMappingFieldAlias("deliveryPostcode")] != System.DBNull.Value) {
                invoiceRecord.deliveryPostcode = x[dataExport.getDataMappingFieldAlias("deliveryPostcode")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("deliveryPurchaseOrderCode") && x[dataExport.getDataMappingFieldAlias("deliveryPurchaseOrderCode")] != System.DBNull.Value) {
                invoiceRecord.deliveryPurchaseOrderCode = x[dataExport.getDataMappingFieldAlias("deliveryPurchaseOrderCode")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("billingContact") && x[dataExport.getDataMappingFieldAlias("billingContact")] != System.DBNull.Value) {
                invoiceRecord.billingContact = x[dataExport.getDataMappingFieldAlias("billingContact")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("billingOrgName") && x[dataExport.getDataMappingFieldAlias("billingOrgName")] != System.DBNull.Value) {
                invoiceRecord.billingOrgName = x[dataExport.getDataMappingFieldAlias("billingOrgName")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("billingCountryCodeISO2") && x[dataExport.getDataMappingFieldAlias("billingCountryCodeISO2")] != System.DBNull.Value) {
                invoiceRecord.billingCountryCodeISO2 = x[dataExport.getDataMappingFieldAlias("billingCountryCodeISO2")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("billingCountryCodeISO3") && x[dataExport.getDataMappingFieldAlias("billingCountryCodeISO3")] != System.DBNull.Value) {
                invoiceRecord.billingCountryCodeISO3 = x[dataExport.getDataMappingFieldAlias("billingCountryCodeISO3")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("billingPostcode") && x[dataExport.getDataMappingFieldAlias("billingPostcode")] != System.DBNull.Value) {
                invoiceRecord.billingPostcode = x[dataExport.getDataMappingFieldAlias("billingPostcode")].ToString();
              }

              // Delivery dates, and dueDate further down, follow the same conversion. An unmapped
              // or NULL value leaves the property at its default, which callers cannot tell apart
              // from a genuine zero.
              if (dataExport.exportFieldMap.ContainsKey("expectedDeliveryDate") && x[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")] != System.DBNull.Value) {
                if (x[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")] is DateTime) {
                  TimeSpan elapsedSpan = Convert.ToDateTime(x[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")]) - unixRef;
                  invoiceRecord.expectedDeliveryDate = (long)elapsedSpan.TotalMilliseconds;
                } else {
                  invoiceRecord.expectedDeliveryDate = Convert.ToInt64(x[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")]);
                }
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveredDate") && x[dataExport.getDataMappingFieldAlias("deliveredDate")] != System.DBNull.Value) {
                if (x[dataExport.getDataMappingFieldAlias("deliveredDate")] is DateTime) {
                  TimeSpan elapsedSpan = Convert.ToDateTime(x[dataExport.getDataMappingFieldAlias("deliveredDate")]) - unixRef;
                  invoiceRecord.deliveredDate = (long)elapsedSpan.TotalMilliseconds;
                } else {
                  invoiceRecord.deliveredDate = Convert.ToInt64(x[dataExport.getDataMappingFieldAlias("deliveredDate")]);
                }
              }

              if (dataExport.exportFieldMap.ContainsKey("freightCarrierCode") && x[dataExport.getDataMappingFieldAlias("freightCarrierCode")] != System.DBNull.Value) {
                invoiceRecord.freightCarrierCode = x[dataExport.getDataMappingFieldAlias("freightCarrierCode")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("freightCarrierName") && x[dataExport.getDataMappingFieldAlias("freightCarrierName")] != System.DBNull.Value) {
                invoiceRecord.freightCarrierName = x[dataExport.getDataMappingFieldAlias("freightCarrierName")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("freightSystemRefCode") && x[dataExport.getDataMappingFieldAlias("freightSystemRefCode")] != System.DBNull.Value) {
                invoiceRecord.freightSystemRefCode = x[dataExport.getDataMappingFieldAlias("freightSystemRefCode")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("freightCarrierConsignCode") && x[dataExport.getDataMappingFieldAlias("freightCarrierConsignCode")] != System.DBNull.Value) {
                invoiceRecord.freightCarrierConsignCode = x[dataExport.getDataMappingFieldAlias("freightCarrierConsignCode")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("freightCarrierTrackingCode") && x[dataExport.getDataMappingFieldAlias("freightCarrierTrackingCode")] != System.DBNull.Value) {
                invoiceRecord.freightCarrierTrackingCode = x[dataExport.getDataMappingFieldAlias("freightCarrierTrackingCode")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("freightCarrierServiceCode") && x[dataExport.getDataMappingFieldAlias("freightCarrierServiceCode")] != System.DBNull.Value) {
                invoiceRecord.freightCarrierServiceCode = x[dataExport.getDataMappingFieldAlias("freightCarrierServiceCode")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("freightCarrierAccountCode") && x[dataExport.getDataMappingFieldAlias("freightCarrierAccountCode")] != System.DBNull.Value) {
                invoiceRecord.freightCarrierAccountCode = x[dataExport.getDataMappingFieldAlias("freightCarrierAccountCode")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("description") && x[dataExport.getDataMappingFieldAlias("description")] != System.DBNull.Value) {
                invoiceRecord.description = x[dataExport.getDataMappingFieldAlias("description")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("dueDate") && x[dataExport.getDataMappingFieldAlias("dueDate")] != System.DBNull.Value) {
                if (x[dataExport.getDataMappingFieldAlias("dueDate")] is DateTime) {
                  TimeSpan elapsedSpan = Convert.ToDateTime(x[dataExport.getDataMappingFieldAlias("dueDate")]) - unixRef;
                  invoiceRecord.dueDate = (long)elapsedSpan.TotalMilliseconds;
                } else {
                  invoiceRecord.dueDate = Convert.ToInt64(x[dataExport.getDataMappingFieldAlias("dueDate")]);
                }
              }

              if (dataExport.exportFieldMap.ContainsKey("language") && x[dataExport.getDataMappingFieldAlias("language")] != System.DBNull.Value) {
                invoiceRecord.language = x[dataExport.getDataMappingFieldAlias("language")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("locationCode") && x[dataExport.getDataMappingFieldAlias("locationCode")] != System.DBNull.Value) {
                invoiceRecord.locationCode = x[dataExport.getDataMappingFieldAlias("locationCode")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("keyLocationID") && x[dataExport.getDataMappingFieldAlias("keyLocationID")] != System.DBNull.Value) {
                invoiceRecord.keyLocationID = x[dataExport.getDataMappingFieldAlias("keyLocationID")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("locationLabel") && x[dataExport.getDataMappingFieldAlias("locationLabel")] != System.DBNull.Value) {
                invoiceRecord.locationLabel = x[dataExport.getDataMappingFieldAlias("locationLabel")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("locationType") && x[dataExport.getDataMappingFieldAlias("locationType")] != System.DBNull.Value) {
                invoiceRecord.locationType = x[dataExport.getDataMappingFieldAlias("locationType")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("salesRepCode") && x[dataExport.getDataMappingFieldAlias("salesRepCode")] != System.DBNull.Value) {
                invoiceRecord.salesRepCode = x[dataExport.getDataMappingFieldAlias("salesRepCode")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("salesRepName") && x[dataExport.getDataMappingFieldAlias("salesRepName")] != System.DBNull.Value) {
                invoiceRecord.salesRepName = x[dataExport.getDataMappingFieldAlias("salesRepName")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("taxNumber") && x[dataExport.getDataMappingFieldAlias("taxNumber")] != System.DBNull.Value) {
                invoiceRecord.taxNumber = x[dataExport.getDataMappingFieldAlias("taxNumber")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("taxRate") && x[dataExport.getDataMappingFieldAlias("taxRate")] != System.DBNull.Value) {
                // Rate, money and quantity fields use Convert.ToDecimal. It takes integer and real
                // column values directly and parses text with the current culture, so text that
                // cannot be parsed throws and fails the branch. A REAL outside decimal's range
                // throws OverflowException.
                invoiceRecord.taxRate = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("taxRate")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalDiscountsExTax") && x[dataExport.getDataMappingFieldAlias("totalDiscountsExTax")] != System.DBNull.Value) {
                invoiceRecord.totalDiscountsExTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalDiscountsExTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalDiscountsIncTax") && x[dataExport.getDataMappingFieldAlias("totalDiscountsIncTax")] != System.DBNull.Value) {
                invoiceRecord.totalDiscountsIncTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalDiscountsIncTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalExTax") && x[dataExport.getDataMappingFieldAlias("totalExTax")] != System.DBNull.Value) {
                invoiceRecord.totalExTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalExTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalExtraChargesExTax") && x[dataExport.getDataMappingFieldAlias("totalExtraChargesExTax")] != System.DBNull.Value) {
                invoiceRecord.totalExtraChargesExTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalExtraChargesExTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalExtraChargesIncTax") && x[dataExport.getDataMappingFieldAlias("totalExtraChargesIncTax")] != System.DBNull.Value) {
                invoiceRecord.totalExtraChargesIncTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalExtraChargesIncTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalFreightExTax") && x[dataExport.getDataMappingFieldAlias("totalFreightExTax")] != System.DBNull.Value) {
                invoiceRecord.totalFreightExTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalFreightExTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalFreightIncTax") && x[dataExport.getDataMappingFieldAlias("totalFreightIncTax")] != System.DBNull.Value) {
                invoiceRecord.totalFreightIncTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalFreightIncTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalIncTax") && x[dataExport.getDataMappingFieldAlias("totalIncTax")] != System.DBNull.Value) {
                invoiceRecord.totalIncTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalIncTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalLeviesExTax") && x[dataExport.getDataMappingFieldAlias("totalLeviesExTax")] != System.DBNull.Value) {
                invoiceRecord.totalLeviesExTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalLeviesExTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalLeviesIncTax") && x[dataExport.getDataMappingFieldAlias("totalLeviesIncTax")] != System.DBNull.Value) {
                invoiceRecord.totalLeviesIncTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalLeviesIncTax")]);
              }

              // totalPaid is copied as stored. Nothing here derives it from the totals or from
              // balance.
              if (dataExport.exportFieldMap.ContainsKey("totalPaid") && x[dataExport.getDataMappingFieldAlias("totalPaid")] != System.DBNull.Value) {
                invoiceRecord.totalPaid = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalPaid")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalQuantity") && x[dataExport.getDataMappingFieldAlias("totalQuantity")] != System.DBNull.Value) {
                invoiceRecord.totalQuantity = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalQuantity")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalTax") && x[dataExport.getDataMappingFieldAlias("totalTax")] != System.DBNull.Value) {
                invoiceRecord.totalTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalTax")]);
              }

              // balance is read back even when it also drove the outstanding filter. When that
              // filter was on, every returned invoice shows a value above zero here.
              if (dataExport.exportFieldMap.ContainsKey("balance") && x[dataExport.getDataMappingFieldAlias("balance")] != System.DBNull.Value) {
                invoiceRecord.balance = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("balance")]);
              }

              // The record is added only after all its fields are read, so an exception partway
              // through a row drops that row together with the whole result.
              invoiceRecords.Add(invoiceRecord);
            }
            // Reached only when the read loop ends normally, including when it returned no rows,
            // which still counts as success with an empty list. generateColumnList's result is
            // stored under "dataFields", and the code-1 message carries the final SQL text.
            searchConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
            successfulResult = true;
            returnResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, queryToExecute, DATA_SOURCE_INTERNAL_NAME);
          } catch (Exception ex) {
            // The error detail combines the exception text with the executed SQL, under code 4.
            Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, ex.Message + " SQL Query: " + queryToExecute, DATA_SOURCE_INTERNAL_NAME);
            // Marks a data source failure. successfulResult stays false, so the final block
            // attaches no records and this status is what the caller receives.
            returnResult.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
          }
          // Closed after the try/catch, so both the success path and the data-error path release
          // the database file.
          dbConnection.Close();
        }
        else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER) {
          // Backorder branch. It follows the invoice branch's layout but is keyed on
          // keyBackOrderID and dated by backOrderDate. Its number search follows a different rule:
          // it is tied to the absence of record IDs, not to the absence of a searchType.
          backOrderRecords = new List<ESDRecordCustomerAccountEnquiryBackOrder>();
          string whereClauseFilters = "";
          //specific backorder search matching
          if (string.IsNullOrWhiteSpace(keyRecordIDs) == false && dataExport.exportFieldMap.ContainsKey("keyBackOrderID")) {
            // Record-ID lookup for backorders. It runs only when keyRecordIDs is non-blank and
            // keyBackOrderID is mapped, splitting and binding each ID as in the invoice branch.
            List<string> finalRecordIDs = new List<string>();
            string[] recordIDs = keyRecordIDs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            // The numeric-or-text decision for the backorder key column sets whether each listed
            // ID is bound as a long or as URL-decoded text.
            bool keyBackOrderIDIsANumber = isDataMappingFieldANumber(dataExport.exportFieldMap, "keyBackOrderID", true);
            foreach (string recordID in recordIDs) {
              string finalStringValue = "@keyRecordID" + finalRecordIDs.Count;
              long convertedLongValue = 0;
              if (keyBackOrderIDIsANumber == true && long.TryParse(recordID, out convertedLongValue) == true) {
                queryParameters.Add(new SQLiteParameter(finalStringValue, convertedLongValue));
              } else {
                queryParameters.Add(new SQLiteParameter(finalStringValue, System.Web.HttpUtility.UrlDecode(recordID)));
              }
              finalRecordIDs.Add(finalStringValue);
            }
            if (finalRecordIDs.Count > 0) {
              // Restricts rows to the listed backorder keys, using the same @keyRecordIDn names
              // that were added to queryParameters in the loop above.
              whereClauseFilters = whereClauseFilters + " AND " + dataExport.getDataMappingSourceField("keyBackOrderID") + " IN(" + String.Join(",", finalRecordIDs) + ") ";
            }
          } else if (string.IsNullOrWhiteSpace(searchString) == false && dataExport.exportFieldMap.ContainsKey("backOrderNumber")) {
            // The backOrderNumber match here replaces record-ID matching, not searchType. It
            // applies whenever keyRecordIDs is blank or keyBackOrderID is unmapped, even if a
            // searchType is also given. With searchType "referencerecordid" and search "77", a row
            // must then contain 77 in both backOrderNumber and backOrderID.
            whereClauseFilters = whereClauseFilters + " AND " + dataExport.getDataMappingSourceField("backOrderNumber") + " LIKE '%' || @searchString || '%' ";
          }
          //search filter matching
          if (string.IsNullOrWhiteSpace(searchType) == false) {
            // Backorders have only two searchType cases. "customerreference" or any other value
            // adds no search filter here.
            if (searchType.ToLower() == "referencerecordid" && dataExport.exportFieldMap.ContainsKey("backOrderID")) {
              whereClauseFilters = whereClauseFilters + " AND " + dataExport.getDataMappingSourceField("backOrderID") + " LIKE '%' || @searchString || '%' ";
            } else if (searchType.ToLower() == "orderid" && dataExport.exportFieldMap.ContainsKey("referenceNumber") && dataExport.exportFieldMap.ContainsKey("referenceType")) {
              // Order-linked search for backorders. The reference number must contain the search
              // text, and the reference type must equal the order/sale line-type constant written
              // into the SQL as a quoted literal.
              whereClauseFilters = whereClauseFilters + " AND " + dataExport.getDataMappingSourceField("referenceNumber") + " LIKE '%' || @searchString || '%' AND " + dataExport.getDataMappingSourceField("referenceType") + " = '" + ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE + "' ";
            }
          }
          //outstanding filter matching
          if (string.IsNullOrWhiteSpace(outstandingRecords) == false && outstandingRecords.ToUpper() == "TRUE" && string.IsNullOrWhiteSpace(outstandingRecords) == false && dataExport.exportFieldMap.ContainsKey("balance")) {
            // Uses the same case-insensitive "true" test as the invoice branch, applied to the
            // mapped balance column of the backorder data.
            whereClauseFilters = whereClauseFilters + " AND " + dataExport.getDataMappingSourceField("balance") + " > 0 ";
          }

          string whereClauseDates = "";
          string whereClauseDateString = "";
          // backOrderDate drives both date fragments and the descending sort. If it is unmapped,
          // backorders are neither limited by date nor ordered by this code.
          if (dataExport.exportFieldMap.ContainsKey("backOrderDate")) {
            whereClauseDates = setAccountingRecordDateClause(beginDate, endDate, dataExport.getDataMappingSourceField("backOrderDate")) + " ";
            whereClauseDateString = setRecordDateStringClause(beginDate, endDate, dataExport.getDataMappingSourceField("backOrderDate")) + " ";
          }
          string limitClause = "";
          // The same paging rule applies here. Page 2 with 10 per page gives " LIMIT 10, 10", and
          // pageNumber 0 is treated like page 1.
          if (numberOfRecords > 0) {
            int startRecord = 0;
            if (pageNumber > 1) {
              startRecord = (pageNumber - 1) * numberOfRecords;
            }
            limitClause = " LIMIT " + startRecord + ", " + numberOfRecords;
          }
          string orderByClause = "";
          if (dataExport.exportFieldMap.ContainsKey("backOrderDate")) {
            orderByClause = " ORDER BY " + dataExport.getDataMappingSourceField("backOrderDate") + " DESC ";
          }

          // Same token substitution as the invoice query. The record-ID IN list and the search
          // filters exist only inside whereClauseFilters, so a template without {whereClause} or
          // {whereClauseDateStringMatching} applies none of them.
          string queryToExecute = dataExport.builtDataQuery.Replace("{keyCustomerAccountID}", keyCustomerAccountIDFinal).Replace("{recordType}", recordType).Replace("{pageNumber}", pageNumber.ToString()).Replace("{numberOfRecords}", numberOfRecords.ToString()).Replace("{orderByClause}", orderByClause).Replace("{limitClause}", limitClause).Replace("{whereClause}", whereClauseDates + whereClauseFilters).Replace("{whereClauseDateStringMatching}", whereClauseDateString + whereClauseFilters);

          AdaptorDataSourceSQLiteDB dataSource = (AdaptorDataSourceSQLiteDB)dataExport.adaptorDataSource;
          SQLiteConnection dbConnection = new SQLiteConnection(getDatabaseConnectionString(dataSource.dataSourceFilePath));
          SQLiteCommand cmd = new SQLiteCommand(queryToExecute, dbConnection);
          cmd.Parameters.AddRange(queryParameters.ToArray());

          // As in the invoice branch, an open failure escapes to the outer catch, while anything
          // from executing onwards is handled by the inner catch.
          dbConnection.Open();
          try {
            SQLiteDataReader x = cmd.ExecuteReader();
            while (x.Read()) {
              // A new backorder record per row. Its field set matches an invoice's except for the
              // freight and delivery-date columns, which are not read here.
              backOrderRecord = new ESDRecordCustomerAccountEnquiryBackOrder();

              if (dataExport.exportFieldMap.ContainsKey("keyCustomerAccountID") && x[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")] != System.DBNull.Value) {
                backOrderRecord.keyCustomerAccountID = x[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("referenceNumber") && x[dataExport.getDataMappingFieldAlias("referenceNumber")] != System.DBNull.Value) {
                backOrderRecord.referenceNumber = x[dataExport.getDataMappingFieldAlias("referenceNumber")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("customerReference") && x[dataExport.getDataMappingFieldAlias("customerReference")] != System.DBNull.Value) {
                backOrderRecord.customerReference = x[dataExport.getDataMappingFieldAlias("customerReference")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("backOrderID") && x[dataExport.getDataMappingFieldAlias("backOrderID")] != System.DBNull.Value) {
                backOrderRecord.backOrderID = x[dataExport.getDataMappingFieldAlias("backOrderID")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("referenceType") && x[dataExport.getDataMappingFieldAlias("referenceType")] != System.DBNull.Value) {
                backOrderRecord.referenceType = x[dataExport.getDataMappingFieldAlias("referenceType")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("keyBackOrderID") && x[dataExport.getDataMappingFieldAlias("keyBackOrderID")] != System.DBNull.Value) {
                backOrderRecord.keyBackOrderID = x[dataExport.getDataMappingFieldAlias("keyBackOrderID")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("referenceKeyID") && x[dataExport.getDataMappingFieldAlias("referenceKeyID")] != System.DBNull.Value) {
                backOrderRecord.referenceKeyID = x[dataExport.getDataMappingFieldAlias("referenceKeyID")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("customerAccountCode") && x[dataExport.getDataMappingFieldAlias("customerAccountCode")] != System.DBNull.Value) {
                backOrderRecord.customerAccountCode = x[dataExport.getDataMappingFieldAlias("customerAccountCode")].ToString();
              }

              // backOrderDate is converted with the same DateTime-or-number rule, giving epoch
              // milliseconds when the reader returns a DateTime.
              if (dataExport.exportFieldMap.ContainsKey("backOrderDate") && x[dataExport.getDataMappingFieldAlias("backOrderDate")] != System.DBNull.Value) {
                if (x[dataExport.getDataMappingFieldAlias("backOrderDate")] is DateTime) {
                  TimeSpan elapsedSpan = Convert.ToDateTime(x[dataExport.getDataMappingFieldAlias("backOrderDate")]) - unixRef;
                  backOrderRecord.backOrderDate = (long)elapsedSpan.TotalMilliseconds;
                } else {
                  backOrderRecord.backOrderDate = Convert.ToInt64(x[dataExport.getDataMappingFieldAlias("backOrderDate")]);
                }
              }

              if (dataExport.exportFieldMap.ContainsKey("backOrderNumber") && x[dataExport.getDataMappingFieldAlias("backOrderNumber")] != System.DBNull.Value) {
                backOrderRecord.backOrderNumber = x[dataExport.getDataMappingFieldAlias("backOrderNumber")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("billingAddress1") && x[dataExport.getDataMappingFieldAlias("billingAddress1")] != System.DBNull.Value) {
                backOrderRecord.billingAddress1 = x[dataExport.getDataMappingFieldAlias("billingAddress1")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("billingAddress2") && x[dataExport.getDataMappingFieldAlias("billingAddress2")] != System.DBNull.Value) {
                backOrderRecord.billingAddress2 = x[dataExport.getDataMappingFieldAlias("billingAddress2")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("billingAddress3") && x[dataExport.getDataMappingFieldAlias("billingAddress3")] != System.DBNull.Value) {
                backOrderRecord.billingAddress3 = x[dataExport.getDataMappingFieldAlias("billingAddress3")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("billingCountry") && x[dataExport.getDataMappingFieldAlias("billingCountry")] != System.DBNull.Value) {
                backOrderRecord.billingCountry = x[dataExport.getDataMappingFieldAlias("billingCountry")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("billingStateProvince") && x[dataExport.getDataMappingFieldAlias("billingStateProvince")] != System.DBNull.Value) {
                backOrderRecord.billingStateProvince = x[dataExport.getDataMappingFieldAlias("billingStateProvince")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("comment") && x[dataExport.getDataMappingFieldAlias("comment")] != System.DBNull.Value) {
                backOrderRecord.comment = x[dataExport.getDataMappingFieldAlias("comment")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("creationDate") && x[dataExport.getDataMappingFieldAlias("creationDate")] != System.DBNull.Value) {
                if (x[dataExport.getDataMappingFieldAlias("creationDate")] is DateTime) {
                  TimeSpan elapsedSpan = Convert.ToDateTime(x[dataExport.getDataMappingFieldAlias("creationDate")]) - unixRef;
                  backOrderRecord.creationDate = (long)elapsedSpan.TotalMilliseconds;
                } else {
                  backOrderRecord.creationDate = Convert.ToInt64(x[dataExport.getDataMappingFieldAlias("creationDate")]);
                }
              }

              if (dataExport.exportFieldMap.ContainsKey("currencyCode") && x[dataExport.getDataMappingFieldAlias("currencyCode")] != System.DBNull.Value) {
                backOrderRecord.currencyCode = x[dataExport.getDataMappingFieldAlias("currencyCode")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryAddress1") && x[dataExport.getDataMappingFieldAlias("deliveryAddress1")] != System.DBNull.Value) {
                backOrderRecord.deliveryAddress1 = x[dataExport.getDataMappingFieldAlias("deliveryAddress1")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryAddress2") && x[dataExport.getDataMappingFieldAlias("deliveryAddress2")] != System.DBNull.Value) {
                backOrderRecord.deliveryAddress2 = x[dataExport.getDataMappingFieldAlias("deliveryAddress2")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryAddress3") && x[dataExport.getDataMappingFieldAlias("deliveryAddress3")] != System.DBNull.Value) {
                backOrderRecord.deliveryAddress3 = x[dataExport.getDataMappingFieldAlias("deliveryAddress3")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryCountry") && x[dataExport.getDataMappingFieldAlias("deliveryCountry")] != System.DBNull.Value) {
                backOrderRecord.deliveryCountry = x[dataExport.getDataMappingFieldAlias("deliveryCountry")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryStateProvince") && x[dataExport.getDataMappingFieldAlias("deliveryStateProvince")] != System.DBNull.Value) {
                backOrderRecord.deliveryStateProvince = x[dataExport.getDataMappingFieldAlias("deliveryStateProvince")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryContact") && x[dataExport.getDataMappingFieldAlias("deliveryContact")] != System.DBNull.Value) {
                backOrderRecord.deliveryContact = x[dataExport.getDataMappingFieldAlias("deliveryContact")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryOrgName") && x[dataExport.getDataMappingFieldAlias("deliveryOrgName")] != System.DBNull.Value) {
                backOrderRecord.deliveryOrgName = x[dataExport.getDataMappingFieldAlias("deliveryOrgName")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryCountryCodeISO2") && x[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO2")] != System.DBNull.Value) {
                backOrderRecord.deliveryCountryCodeISO2 = x[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO2")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryCountryCodeISO3") && x[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO3")] != System.DBNull.Value) {
                backOrderRecord.deliveryCountryCodeISO3 = x[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO3")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryPostcode") && x[dataExport.getDataMappingFieldAlias("deliveryPostcode")] != System.DBNull.Value) {
                backOrderRecord.deliveryPostcode = x[dataExport.getDataMappingFieldAlias("deliveryPostcode")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("deliveryPurchaseOrderCode") && x[dataExport.getDataMappingFieldAlias("deliveryPurchaseOrderCode")] != System.DBNull.Value) {
                backOrderRecord.deliveryPurchaseOrderCode = x[dataExport.getDataMappingFieldAlias("deliveryPurchaseOrderCode")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("billingContact") && x[dataExport.getDataMappingFieldAlias("billingContact")] != System.DBNull.Value) {
                backOrderRecord.billingContact = x[dataExport.getDataMappingFieldAlias("billingContact")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("billingOrgName") && x[dataExport.getDataMappingFieldAlias("billingOrgName")] != System.DBNull.Value) {
                backOrderRecord.billingOrgName = x[dataExport.getDataMappingFieldAlias("billingOrgName")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("billingCountryCodeISO2") && x[dataExport.getDataMappingFieldAlias("billingCountryCodeISO2")] != System.DBNull.Value) {
                backOrderRecord.billingCountryCodeISO2 = x[dataExport.getDataMappingFieldAlias("billingCountryCodeISO2")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("billingCountryCodeISO3") && x[dataExport.getDataMappingFieldAlias("billingCountryCodeISO3")] != System.DBNull.Value) {
                backOrderRecord.billingCountryCodeISO3 = x[dataExport.getDataMappingFieldAlias("billingCountryCodeISO3")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("billingPostcode") && x[dataExport.getDataMappingFieldAlias("billingPostcode")] != System.DBNull.Value) {
                backOrderRecord.billingPostcode = x[dataExport.getDataMappingFieldAlias("billingPostcode")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("description") && x[dataExport.getDataMappingFieldAlias("description")] != System.DBNull.Value) {
                backOrderRecord.description = x[dataExport.getDataMappingFieldAlias("description")].ToString();
              }

              // dueDate follows the same conversion. An integer column is passed through as is, so
              // it must already be in epoch milliseconds for callers to read it consistently with
              // DateTime columns.
              if (dataExport.exportFieldMap.ContainsKey("dueDate") && x[dataExport.getDataMappingFieldAlias("dueDate")] != System.DBNull.Value) {
                if (x[dataExport.getDataMappingFieldAlias("dueDate")] is DateTime) {
                  TimeSpan elapsedSpan = Convert.ToDateTime(x[dataExport.getDataMappingFieldAlias("dueDate")]) - unixRef;
                  backOrderRecord.dueDate = (long)elapsedSpan.TotalMilliseconds;
                } else {
                  backOrderRecord.dueDate = Convert.ToInt64(x[dataExport.getDataMappingFieldAlias("dueDate")]);
                }
              }

              if (dataExport.exportFieldMap.ContainsKey("language") && x[dataExport.getDataMappingFieldAlias("language")] != System.DBNull.Value) {
                backOrderRecord.language = x[dataExport.getDataMappingFieldAlias("language")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("locationCode") && x[dataExport.getDataMappingFieldAlias("locationCode")] != System.DBNull.Value) {
                backOrderRecord.locationCode = x[dataExport.getDataMappingFieldAlias("locationCode")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("keyLocationID") && x[dataExport.getDataMappingFieldAlias("keyLocationID")] != System.DBNull.Value) {
                backOrderRecord.keyLocationID = x[dataExport.getDataMappingFieldAlias("keyLocationID")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("locationLabel") && x[dataExport.getDataMappingFieldAlias("locationLabel")] != System.DBNull.Value) {
                backOrderRecord.locationLabel = x[dataExport.getDataMappingFieldAlias("locationLabel")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("locationType") && x[dataExport.getDataMappingFieldAlias("locationType")] != System.DBNull.Value) {
                backOrderRecord.locationType = x[dataExport.getDataMappingFieldAlias("locationType")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("salesRepCode") && x[dataExport.getDataMappingFieldAlias("salesRepCode")] != System.DBNull.Value) {
                backOrderRecord.salesRepCode = x[dataExport.getDataMappingFieldAlias("salesRepCode")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("salesRepName") && x[dataExport.getDataMappingFieldAlias("salesRepName")] != System.DBNull.Value) {
                backOrderRecord.salesRepName = x[dataExport.getDataMappingFieldAlias("salesRepName")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("taxNumber") && x[dataExport.getDataMappingFieldAlias("taxNumber")] != System.DBNull.Value) {
                backOrderRecord.taxNumber = x[dataExport.getDataMappingFieldAlias("taxNumber")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("taxRate") && x[dataExport.getDataMappingFieldAlias("taxRate")] != System.DBNull.Value) {
                backOrderRecord.taxRate = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("taxRate")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalDiscountsExTax") && x[dataExport.getDataMappingFieldAlias("totalDiscountsExTax")] != System.DBNull.Value) {
                backOrderRecord.totalDiscountsExTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalDiscountsExTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalDiscountsIncTax") && x[dataExport.getDataMappingFieldAlias("totalDiscountsIncTax")] != System.DBNull.Value) {
                backOrderRecord.totalDiscountsIncTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalDiscountsIncTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalExTax") && x[dataExport.getDataMappingFieldAlias("totalExTax")] != System.DBNull.Value) {
                backOrderRecord.totalExTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalExTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalExtraChargesExTax") && x[dataExport.getDataMappingFieldAlias("totalExtraChargesExTax")] != System.DBNull.Value) {
                backOrderRecord.totalExtraChargesExTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalExtraChargesExTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalExtraChargesIncTax") && x[dataExport.getDataMappingFieldAlias("totalExtraChargesIncTax")] != System.DBNull.Value) {
                backOrderRecord.totalExtraChargesIncTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalExtraChargesIncTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalFreightExTax") && x[dataExport.getDataMappingFieldAlias("totalFreightExTax")] != System.DBNull.Value) {
                backOrderRecord.totalFreightExTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalFreightExTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalFreightIncTax") && x[dataExport.getDataMappingFieldAlias("totalFreightIncTax")] != System.DBNull.Value) {
                backOrderRecord.totalFreightIncTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalFreightIncTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalIncTax") && x[dataExport.getDataMappingFieldAlias("totalIncTax")] != System.DBNull.Value) {
                backOrderRecord.totalIncTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalIncTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalLeviesExTax") && x[dataExport.getDataMappingFieldAlias("totalLeviesExTax")] != System.DBNull.Value) {
                backOrderRecord.totalLeviesExTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalLeviesExTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalLeviesIncTax") && x[dataExport.getDataMappingFieldAlias("totalLeviesIncTax")] != System.DBNull.Value) {
                backOrderRecord.totalLeviesIncTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalLeviesIncTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalPaid") && x[dataExport.getDataMappingFieldAlias("totalPaid")] != System.DBNull.Value) {
                backOrderRecord.totalPaid = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalPaid")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalQuantity") && x[dataExport.getDataMappingFieldAlias("totalQuantity")] != System.DBNull.Value) {
                backOrderRecord.totalQuantity = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalQuantity")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalTax") && x[dataExport.getDataMappingFieldAlias("totalTax")] != System.DBNull.Value) {
                backOrderRecord.totalTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalTax")]);
              }

              // balance is read when mapped. When the outstanding filter was on, every returned
              // backorder shows a value above zero here.
              if (dataExport.exportFieldMap.ContainsKey("balance") && x[dataExport.getDataMappingFieldAlias("balance")] != System.DBNull.Value) {
                backOrderRecord.balance = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("balance")]);
              }

              backOrderRecords.Add(backOrderRecord);
            }
            // Success bookkeeping for backorders, reached only after the loop completes. The
            // column list is stored once under "dataFields".
            searchConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
            successfulResult = true;
            returnResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, queryToExecute, DATA_SOURCE_INTERNAL_NAME);
          } catch (Exception ex) {
            // The error detail joins the exception text to the SQL with the label " Query: ".
            Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, ex.Message + " Query: " + queryToExecute, DATA_SOURCE_INTERNAL_NAME);
            returnResult.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
          }
          // Released on both the success path and the data-error path, as in the invoice branch.
          dbConnection.Close();

        }
        else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE) {
          // Order/sale branch, chosen when recordType equals the order/sale line-type constant. It
          // is keyed on keyOrderSaleID and dated by orderDate.
          orderSaleRecords = new List<ESDRecordCustomerAccountEnquiryOrderSale>();
          //specific order/sale matching
          string whereClauseFilters = "";
          if (string.IsNullOrWhiteSpace(keyRecordIDs) == false && dataExport.exportFieldMap.ContainsKey("keyOrderSaleID")) {
            // Record-ID lookup for orders. It runs only with a non-blank keyRecordIDs and a mapped
            // keyOrderSaleID, and its parameter names restart at @keyRecordID0.
            List<string> finalRecordIDs = new List<string>();
            string[] recordIDs = keyRecordIDs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            // The numeric-or-text decision for the order/sale key column sets how each listed ID
            // is bound.
            bool keyBackOrderIDIsANumber = isDataMappingFieldANumber(dataExport.exportFieldMap, "keyOrderSaleID", true);
            foreach (string recordID in recordIDs) {
              string finalStringValue = "@keyRecordID" + finalRecordIDs.Count;
              long convertedLongValue = 0;
              if (keyBackOrderIDIsANumber == true && long.TryParse(recordID, out convertedLongValue) == true) {
                queryParameters.Add(new SQLiteParameter(finalStringValue, convertedLongValue));
              } else {
                queryParameters.Add(new SQLiteParameter(finalStringValue, System.Web.HttpUtility.UrlDecode(recordID)));
              }
              finalRecordIDs.Add(finalStringValue);
            }
            if (finalRecordIDs.Count > 0) {
              // Restricts rows to the listed order keys through an IN list of the parameter names
              // collected in the loop.
              whereClauseFilters = whereClauseFilters + " AND " + dataExport.getDataMappingSourceField("keyOrderSaleID") + " IN(" + String.Join(",", finalRecordIDs) + ") ";
            }
          }
          //search filter matching
          if (string.IsNullOrWhiteSpace(searchType) == false) {
            // Here "referencerecordid" matches on the orderID field, and "invoiceid" matches
            // referenceNumber restricted to the invoice line type. This branch has no "orderid"
            // search.
            if (searchType.ToLower() == "referencerecordid" && dataExport.exportFieldMap.ContainsKey("orderID")) {
              // Substring match on the mapped orderID column with the bound search text.
              whereClauseFilters = whereClauseFilters + " AND " + dataExport.getDataMappingSourceField("orderID") + " LIKE '%' || @searchString || '%' ";
            } else if (searchType.ToLower() == "invoiceid" && dataExport.exportFieldMap.ContainsKey("referenceNumber") && dataExport.exportFieldMap.ContainsKey("referenceType")) {
              // Invoice-linked search for orders. The reference number must contain the text, and
              // the reference type must equal the invoice line-type constant, written into the SQL
              // as a quoted literal.
              whereClauseFilters = whereClauseFilters + " AND " + dataExport.getDataMappingSourceField("referenceNumber") + " LIKE '%' || @searchString || '%' AND " + dataExport.getDataMappingSourceField("referenceType") + " = '" + ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_INVOICE + "' ";
            }
          } else if (string.IsNullOrWhiteSpace(searchString) == false && dataExport.exportFieldMap.ContainsKey("orderNumber")) {
            // The orderNumber fallback applies only when searchType is blank, as in the invoice
            // and quote branches, and only when the search text is non-blank.
            whereClauseFilters = whereClauseFilters + " AND " + dataExport.getDataMappingSourceField("orderNumber") + " LIKE '%' || @searchString || '%' ";
          }
          //outstanding filter matching
          if (string.IsNullOrWhiteSpace(outstandingRecords) == false && outstandingRecords.ToUpper() == "TRUE" && string.IsNullOrWhiteSpace(outstandingRecords) == false && dataExport.exportFieldMap.ContainsKey("balance")) {
            // Keeps only orders with a mapped balance above zero when outstandingRecords is "true"
            // in any letter case.
            whereClauseFilters = whereClauseFilters + " AND " + dataExport.getDataMappingSourceField("balance") + " > 0 ";
          }

          string whereClauseDates = "";
          string whereClauseDateString = "";
          // orderDate feeds both date fragments. Left unmapped, it removes the date limit and the
          // sort for this branch.
          if (dataExport.exportFieldMap.ContainsKey("orderDate")) {
            whereClauseDates = setAccountingRecordDateClause(beginDate, endDate, dataExport.getDataMappingSourceField("orderDate")) + " ";
            whereClauseDateString = setRecordDateStringClause(beginDate, endDate, dataExport.getDataMappingSourceField("orderDate")) + " ";
          }
          string limitClause = "";
          // Paging is the same. Page 4 with 5 per page gives " LIMIT 15, 5", and a numberOfRecords
          // of 0 returns all matching orders.
          if (numberOfRecords > 0) {
            int startRecord = 0;
            if (pageNumber > 1) {
              startRecord = (pageNumber - 1) * numberOfRecords;
            }
            limitClause = " LIMIT " + startRecord + ", " + numberOfRecords;
          }
          string orderByClause = "";
          if (dataExport.exportFieldMap.ContainsKey("orderDate")) {
            // Newest orders come first by the mapped orderDate source field.
            orderByClause = " ORDER BY " + dataExport.getDataMappingSourceField("orderDate") + " DESC ";
          }

          // Fills the template the same way as the other branches. The recordType text written in
          // is the order/sale line-type constant.
          string queryToExecute = dataExport.builtDataQuery.Replace("{keyCustomerAccountID}", keyCustomerAccountIDFinal).Replace("{recordType}", recordType).Replace("{pageNumber}", pageNumber.ToString()).Replace("{numberOfRecords}", numberOfRecords.ToString()).Replace("{orderByClause}", orderByClause).Replace("{limitClause}", limitClause).Replace("{whereClause}", whereClauseDates + whereClauseFilters).Replace("{whereClauseDateStringMatching}", whereClauseDateString + whereClauseFilters);

          AdaptorDataSourceSQLiteDB dataSource = (AdaptorDataSourceSQLiteDB)dataExport.adaptorDataSource;
          SQLiteConnection dbConnection = new SQLiteConnection(getDatabaseConnectionString(dataSource.dataSourceFilePath));
          SQLiteCommand cmd = new SQLiteCommand(queryToExecute, dbConnection);
          cmd.Parameters.AddRange(queryParameters.ToArray());

          dbConnection.Open();
          try {
            // Everything from ExecuteReader to the success message runs inside this try, so any
            // row-level conversion error fails the whole order/sale result.
            SQLiteDataReader x = cmd.ExecuteReader();
            while (x.Read()) {
              orderSaleRecord = new ESDRecordCustomerAccountEnquiryOrderSale();

              if (dataExport.exportFieldMap.ContainsKey("keyCustomerAccountID") && x[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")] != System.DBNull.Value) {
                orderSaleRecord.keyCustomerAccountID = x[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("referenceNumber") && x[dataExport.getDataMappingFieldAlias("referenceNumber")] != System.DBNull.Value) {
                orderSaleRecord.referenceNumber = x[dataExport.getDataMappingFieldAlias("referenceNumber")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("customerReference") && x[dataExport.getDataMappingFieldAlias("customerReference")] != System.DBNull.Value) {
                orderSaleRecord.customerReference = x[dataExport.getDataMappingFieldAlias("customerReference")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("orderID") && x[dataExport.getDataMappingFieldAlias("orderID")] != System.DBNull.Value) {
                orderSaleRecord.orderID = x[dataExport.getDataMappingFieldAlias("orderID")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("referenceType") && x[dataExport.getDataMappingFieldAlias("referenceType")] != System.DBNull.Value) {
                orderSaleRecord.referenceType = x[dataExport.getDataMappingFieldAlias("referenceType")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("keyOrderSaleID") && x[dataExport.getDataMappingFieldAlias("keyOrderSaleID")] != System.DBNull.Value) {
                orderSaleRecord.keyOrderSaleID = x[dataExport.getDataMappingFieldAlias("keyOrderSaleID")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("referenceKeyID") && x[dataExport.getDataMappingFieldAlias("referenceKeyID")] != System.DBNull.Value) {
                orderSaleRecord.referenceKeyID = x[dataExport.getDataMappingFieldAlias("referenceKeyID")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("customerAccountCode") && x[dataExport.getDataMappingFieldAlias("customerAccountCode")] != System.DBNull.Value) {
                orderSaleRecord.customerAccountCode = x[dataExport.getDataMappingFieldAlias("customerAccountCode")].ToString();
              }

              // orderDate is converted to epoch milliseconds when it is a DateTime and passed
              // through Convert.ToInt64 otherwise.
              if (dataExport.exportFieldMap.ContainsKey("orderDate") && x[dataExport.getDataMappingFieldAlias("orderDate")] != System.DBNull.Value) {
                if (x[dataExport.getDataMappingFieldAlias("orderDate")] is DateTime) {
                  TimeSpan elapsedSpan = Convert.ToDateTime(x[dataExport.getDataMappingFieldAlias("orderDate")]) - unixRef;
                  orderSaleRecord.orderDate = (long)elapsedSpan.TotalMilliseconds;
                } else {
                  orderSaleRecord.orderDate = Convert.ToInt64(x[dataExport.getDataMappingFieldAlias("orderDate")]);
                }
              }

              if (dataExport.exportFieldMap.ContainsKey("orderNumber") && x[dataExport.getDataMappingFieldAlias("orderNumber")] != System.DBNull.Value) {
                orderSaleRecord.orderNumber = x[dataExport.getDataMappingFieldAlias("orderNumber")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("billingAddress1") && x[dataExport.getDataMappingFieldAlias("billingAddress1")] != System.DBNull.Value) {
                orderSaleRecord.billingAddress1 = x[dataExport.getDataMappingFieldAlias("billingAddress1")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("billingAddress2") && x[dataExport.getDataMappingFieldAlias("billingAddress2")] != System.DBNull.Value) {
                orderSaleRecord.billingAddress2 = x[dataExport.getDataMappingFieldAlias("billingAddress2")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("billingAddress3") && x[dataExport.getDataMappingFieldAlias("billingAddress3")] != System.DBNull.Value) {
                orderSaleRecord.billingAddress3 = x[dataExport.getDataMappingFieldAlias("billingAddress3")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("billingCountry") && x[dataExport.getDataMappingFieldAlias("billingCountry")] != System.DBNull.Value) {
                orderSaleRecord.billingCountry = x[dataExport.getDataMappingFieldAlias("billingCountry")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("billingStateProvince") && x[dataExport.getDataMappingFieldAlias("billingStateProvince")] != System.DBNull.Value) {
                orderSaleRecord.billingStateProvince = x[dataExport.getDataMappingFieldAlias("billingStateProvince")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("comment") && x[dataExport.getDataMappingFieldAlias("comment")] != System.DBNull.Value) {
                orderSaleRecord.comment = x[dataExport.getDataMappingFieldAlias("comment")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("creationDate") && x[dataExport.getDataMappingFieldAlias("creationDate")] != System.DBNull.Value) {
                if (x[dataExport.getDataMappingFieldAlias("creationDate")] is DateTime) {
                  TimeSpan elapsedSpan = Convert.ToDateTime(x[dataExport.getDataMappingFieldAlias("creationDate")]) - unixRef;
                  orderSaleRecord.creationDate = (long)elapsedSpan.TotalMilliseconds;
                } else {
                  orderSaleRecord.creationDate = Convert.ToInt64(x[dataExport.getDataMappingFieldAlias("creationDate")]);
                }
              }

              if (dataExport.exportFieldMap.ContainsKey("currencyCode") && x[dataExport.getDataMappingFieldAlias("currencyCode")] != System.DBNull.Value) {
                orderSaleRecord.currencyCode = x[dataExport.getDataMappingFieldAlias("currencyCode")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryAddress1") && x[dataExport.getDataMappingFieldAlias("deliveryAddress1")] != System.DBNull.Value) {
                orderSaleRecord.deliveryAddress1 = x[dataExport.getDataMappingFieldAlias("deliveryAddress1")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryAddress2") && x[dataExport.getDataMappingFieldAlias("deliveryAddress2")] != System.DBNull.Value) {
                orderSaleRecord.deliveryAddress2 = x[dataExport.getDataMappingFieldAlias("deliveryAddress2")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryAddress3") && x[dataExport.getDataMappingFieldAlias("deliveryAddress3")] != System.DBNull.Value) {
                orderSaleRecord.deliveryAddress3 = x[dataExport.getDataMappingFieldAlias("deliveryAddress3")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryCountry") && x[dataExport.getDataMappingFieldAlias("deliveryCountry")] != System.DBNull.Value) {
                orderSaleRecord.deliveryCountry = x[dataExport.getDataMappingFieldAlias("deliveryCountry")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryStateProvince") && x[dataExport.getDataMappingFieldAlias("deliveryStateProvince")] != System.DBNull.Value) {
                orderSaleRecord.deliveryStateProvince = x[dataExport.getDataMappingFieldAlias("deliveryStateProvince")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryContact") && x[dataExport.getDataMappingFieldAlias("deliveryContact")] != System.DBNull.Value) {
                orderSaleRecord.deliveryContact = x[dataExport.getDataMappingFieldAlias("deliveryContact")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryOrgName") && x[dataExport.getDataMappingFieldAlias("deliveryOrgName")] != System.DBNull.Value) {
                orderSaleRecord.deliveryOrgName = x[dataExport.getDataMappingFieldAlias("deliveryOrgName")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryCountryCodeISO2") && x[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO2")] != System.DBNull.Value) {
                orderSaleRecord.deliveryCountryCodeISO2 = x[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO2")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryCountryCodeISO3") && x[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO3")] != System.DBNull.Value) {
                orderSaleRecord.deliveryCountryCodeISO3 = x[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO3")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryPostcode") && x[dataExport.getDataMappingFieldAlias("deliveryPostcode")] != System.DBNull.Value) {
                orderSaleRecord.deliveryPostcode = x[dataExport.getDataMappingFieldAlias("deliveryPostcode")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("deliveryPurchaseOrderCode") && x[dataExport.getDataMappingFieldAlias("deliveryPurchaseOrderCode")] != System.DBNull.Value) {
                orderSaleRecord.deliveryPurchaseOrderCode = x[dataExport.getDataMappingFieldAlias("deliveryPurchaseOrderCode")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("billingContact") && x[dataExport.getDataMappingFieldAlias("billingContact")] != System.DBNull.Value) {
                orderSaleRecord.billingContact = x[dataExport.getDataMappingFieldAlias("billingContact")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("billingOrgName") && x[dataExport.getDataMappingFieldAlias("billingOrgName")] != System.DBNull.Value) {
                orderSaleRecord.billingOrgName = x[dataExport.getDataMappingFieldAlias("billingOrgName")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("billingCountryCodeISO2") && x[dataExport.getDataMappingFieldAlias("billingCountryCodeISO2")] != System.DBNull.Value) {
                orderSaleRecord.billingCountryCodeISO2 = x[dataExport.getDataMappingFieldAlias("billingCountryCodeISO2")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("billingCountryCodeISO3") && x[dataExport.getDataMappingFieldAlias("billingCountryCodeISO3")] != System.DBNull.Value) {
                orderSaleRecord.billingCountryCodeISO3 = x[dataExport.getDataMappingFieldAlias("billingCountryCodeISO3")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("billingPostcode") && x[dataExport.getDataMappingFieldAlias("billingPostcode")] != System.DBNull.Value) {
                orderSaleRecord.billingPostcode = x[dataExport.getDataMappingFieldAlias("billingPostcode")].ToString();
              }

              // Expected and delivered dates use the same conversion and stay at their defaults
              // when unmapped or NULL.
              if (dataExport.exportFieldMap.ContainsKey("expectedDeliveryDate") && x[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")] != System.DBNull.Value) {
                if (x[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")] is DateTime) {
                  TimeSpan elapsedSpan = Convert.ToDateTime(x[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")]) - unixRef;
                  orderSaleRecord.expectedDeliveryDate = (long)elapsedSpan.TotalMilliseconds;
                } else {
                  orderSaleRecord.expectedDeliveryDate = Convert.ToInt64(x[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")]);
                }
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveredDate") && x[dataExport.getDataMappingFieldAlias("deliveredDate")] != System.DBNull.Value) {
                if (x[dataExport.getDataMappingFieldAlias("deliveredDate")] is DateTime) {
                  TimeSpan elapsedSpan = Convert.ToDateTime(x[dataExport.getDataMappingFieldAlias("deliveredDate")]) - unixRef;
                  orderSaleRecord.deliveredDate = (long)elapsedSpan.TotalMilliseconds;
                } else {
                  orderSaleRecord.deliveredDate = Convert.ToInt64(x[dataExport.getDataMappingFieldAlias("deliveredDate")]);
                }
              }

              if (dataExport.exportFieldMap.ContainsKey("freightCarrierCode") && x[dataExport.getDataMappingFieldAlias("freightCarrierCode")] != System.DBNull.Value) {
                orderSaleRecord.freightCarrierCode = x[dataExport.getDataMappingFieldAlias("freightCarrierCode")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("freightCarrierName") && x[dataExport.getDataMappingFieldAlias("freightCarrierName")] != System.DBNull.Value) {
                orderSaleRecord.freightCarrierName = x[dataExport.getDataMappingFieldAlias("freightCarrierName")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("freightSystemRefCode") && x[dataExport.getDataMappingFieldAlias("freightSystemRefCode")] != System.DBNull.Value) {
                orderSaleRecord.freightSystemRefCode = x[dataExport.getDataMappingFieldAlias("freightSystemRefCode")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("freightCarrierConsignCode") && x[dataExport.getDataMappingFieldAlias("freightCarrierConsignCode")] != System.DBNull.Value) {
                orderSaleRecord.freightCarrierConsignCode = x[dataExport.getDataMappingFieldAlias("freightCarrierConsignCode")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("freightCarrierTrackingCode") && x[dataExport.getDataMappingFieldAlias("freightCarrierTrackingCode")] != System.DBNull.Value) {
                orderSaleRecord.freightCarrierTrackingCode = x[dataExport.getDataMappingFieldAlias("freightCarrierTrackingCode")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("freightCarrierServiceCode") && x[dataExport.getDataMappingFieldAlias("freightCarrierServiceCode")] != System.DBNull.Value) {
                orderSaleRecord.freightCarrierServiceCode = x[dataExport.getDataMappingFieldAlias("freightCarrierServiceCode")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("freightCarrierAccountCode") && x[dataExport.getDataMappingFieldAlias("freightCarrierAccountCode")] != System.DBNull.Value) {
                orderSaleRecord.freightCarrierAccountCode = x[dataExport.getDataMappingFieldAlias("freightCarrierAccountCode")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("description") && x[dataExport.getDataMappingFieldAlias("description")] != System.DBNull.Value) {
                orderSaleRecord.description = x[dataExport.getDataMappingFieldAlias("description")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("dueDate") && x[dataExport.getDataMappingFieldAlias("dueDate")] != System.DBNull.Value) {
                if (x[dataExport.getDataMappingFieldAlias("dueDate")] is DateTime) {
                  TimeSpan elapsedSpan = Convert.ToDateTime(x[dataExport.getDataMappingFieldAlias("dueDate")]) - unixRef;
                  orderSaleRecord.dueDate = (long)elapsedSpan.TotalMilliseconds;
                } else {
                  orderSaleRecord.dueDate = Convert.ToInt64(x[dataExport.getDataMappingFieldAlias("dueDate")]);
                }
              }

              if (dataExport.exportFieldMap.ContainsKey("language") && x[dataExport.getDataMappingFieldAlias("language")] != System.DBNull.Value) {
                orderSaleRecord.language = x[dataExport.getDataMappingFieldAlias("language")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("locationCode") && x[dataExport.getDataMappingFieldAlias("locationCode")] != System.DBNull.Value) {
                orderSaleRecord.locationCode = x[dataExport.getDataMappingFieldAlias("locationCode")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("keyLocationID") && x[dataExport.getDataMappingFieldAlias("keyLocationID")] != System.DBNull.Value) {
                orderSaleRecord.keyLocationID = x[dataExport.getDataMappingFieldAlias("keyLocationID")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("locationLabel") && x[dataExport.getDataMappingFieldAlias("locationLabel")] != System.DBNull.Value) {
                orderSaleRecord.locationLabel = x[dataExport.getDataMappingFieldAlias("locationLabel")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("locationType") && x[dataExport.getDataMappingFieldAlias("locationType")] != System.DBNull.Value) {
                orderSaleRecord.locationType = x[dataExport.getDataMappingFieldAlias("locationType")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("salesRepCode") && x[dataExport.getDataMappingFieldAlias("salesRepCode")] != System.DBNull.Value) {
                orderSaleRecord.salesRepCode = x[dataExport.getDataMappingFieldAlias("salesRepCode")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("salesRepName") && x[dataExport.getDataMappingFieldAlias("salesRepName")] != System.DBNull.Value) {
                orderSaleRecord.salesRepName = x[dataExport.getDataMappingFieldAlias("salesRepName")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("taxNumber") && x[dataExport.getDataMappingFieldAlias("taxNumber")] != System.DBNull.Value) {
                orderSaleRecord.taxNumber = x[dataExport.getDataMappingFieldAlias("taxNumber")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("taxRate") && x[dataExport.getDataMappingFieldAlias("taxRate")] != System.DBNull.Value) {
                orderSaleRecord.taxRate = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("taxRate")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalDiscountsExTax") && x[dataExport.getDataMappingFieldAlias("totalDiscountsExTax")] != System.DBNull.Value) {
                orderSaleRecord.totalDiscountsExTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalDiscountsExTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalDiscountsIncTax") && x[dataExport.getDataMappingFieldAlias("totalDiscountsIncTax")] != System.DBNull.Value) {
                orderSaleRecord.totalDiscountsIncTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalDiscountsIncTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalExTax") && x[dataExport.getDataMappingFieldAlias("totalExTax")] != System.DBNull.Value) {
                orderSaleRecord.totalExTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalExTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalExtraChargesExTax") && x[dataExport.getDataMappingFieldAlias("totalExtraChargesExTax")] != System.DBNull.Value) {
                orderSaleRecord.totalExtraChargesExTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalExtraChargesExTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalExtraChargesIncTax") && x[dataExport.getDataMappingFieldAlias("totalExtraChargesIncTax")] != System.DBNull.Value) {
                orderSaleRecord.totalExtraChargesIncTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalExtraChargesIncTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalFreightExTax") && x[dataExport.getDataMappingFieldAlias("totalFreightExTax")] != System.DBNull.Value) {
                orderSaleRecord.totalFreightExTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalFreightExTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalFreightIncTax") && x[dataExport.getDataMappingFieldAlias("totalFreightIncTax")] != System.DBNull.Value) {
                orderSaleRecord.totalFreightIncTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalFreightIncTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalIncTax") && x[dataExport.getDataMappingFieldAlias("totalIncTax")] != System.DBNull.Value) {
                orderSaleRecord.totalIncTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalIncTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalLeviesExTax") && x[dataExport.getDataMappingFieldAlias("totalLeviesExTax")] != System.DBNull.Value) {
                orderSaleRecord.totalLeviesExTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalLeviesExTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalLeviesIncTax") && x[dataExport.getDataMappingFieldAlias("totalLeviesIncTax")] != System.DBNull.Value) {
                orderSaleRecord.totalLeviesIncTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalLeviesIncTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalPaid") && x[dataExport.getDataMappingFieldAlias("totalPaid")] != System.DBNull.Value) {
                orderSaleRecord.totalPaid = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalPaid")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalQuantity") && x[dataExport.getDataMappingFieldAlias("totalQuantity")] != System.DBNull.Value) {
                orderSaleRecord.totalQuantity = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalQuantity")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalTax") && x[dataExport.getDataMappingFieldAlias("totalTax")] != System.DBNull.Value) {
                orderSaleRecord.totalTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalTax")]);
              }

              // balance is copied when mapped; with the outstanding filter on, every returned
              // order has a value above zero.
              if (dataExport.exportFieldMap.ContainsKey("balance") && x[dataExport.getDataMappingFieldAlias("balance")] != System.DBNull.Value) {
                orderSaleRecord.balance = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("balance")]);
              }

              // Each completed order record joins the list; an exception on a later row still
              // discards the whole list.
              orderSaleRecords.Add(orderSaleRecord);
            }
            // Success bookkeeping for orders, with the column list under "dataFields" and the
            // executed SQL in the code-1 message.
            searchConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
            successfulResult = true;
            returnResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, queryToExecute, DATA_SOURCE_INTERNAL_NAME);
          } catch (Exception ex) {
            // The exception text and the executed SQL are both passed for the error message, under
            // code 4.
            Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, ex.Message + " Query: " + queryToExecute, DATA_SOURCE_INTERNAL_NAME);
            returnResult.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
          }
          // The connection is closed on both the success path and the data-error path.
          dbConnection.Close();

        }
        else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_TRANSACTION) {
          // Transaction branch. It builds no record-ID, search or outstanding filters, so
          // keyRecordIDs, searchString, searchType and outstandingRecords do not narrow the rows.
          // Only the date range, paging and sort apply.
          transactionRecords = new List<ESDRecordCustomerAccountEnquiryTransaction>();
          // Stays empty, but is still concatenated into both where-tokens so the template is
          // filled the same way as in the other branches.
          string whereClauseFilters = "";

          string whereClauseDates = "";
          string whereClauseDateString = "";
          // transactionDate drives both date fragments and the descending sort. Without it, every
          // transaction for the account is eligible and the order is left to the template.
          if (dataExport.exportFieldMap.ContainsKey("transactionDate")) {
            whereClauseDates = setAccountingRecordDateClause(beginDate, endDate, dataExport.getDataMappingSourceField("transactionDate")) + " ";
            whereClauseDateString = setRecordDateStringClause(beginDate, endDate, dataExport.getDataMappingSourceField("transactionDate")) + " ";
          }
          string limitClause = "";
          // Same paging rule. Page 1 with 50 per page gives " LIMIT 0, 50".
          if (numberOfRecords > 0) {
            int startRecord = 0;
            if (pageNumber > 1) {
              startRecord = (pageNumber - 1) * numberOfRecords;
            }
            limitClause = " LIMIT " + startRecord + ", " + numberOfRecords;
          }
          string orderByClause = "";
          if (dataExport.exportFieldMap.ContainsKey("transactionDate")) {
            orderByClause = " ORDER BY " + dataExport.getDataMappingSourceField("transactionDate") + " DESC ";
          }

          // Same substitution. Here the where-tokens receive only the date fragment plus a
          // trailing space.
          string queryToExecute = dataExport.builtDataQuery.Replace("{keyCustomerAccountID}", keyCustomerAccountIDFinal).Replace("{recordType}", recordType).Replace("{pageNumber}", pageNumber.ToString()).Replace("{numberOfRecords}", numberOfRecords.ToString()).Replace("{orderByClause}", orderByClause).Replace("{limitClause}", limitClause).Replace("{whereClause}", whereClauseDates + whereClauseFilters).Replace("{whereClauseDateStringMatching}", whereClauseDateString + whereClauseFilters);

          AdaptorDataSourceSQLiteDB dataSource = (AdaptorDataSourceSQLiteDB)dataExport.adaptorDataSource;
          SQLiteConnection dbConnection = new SQLiteConnection(getDatabaseConnectionString(dataSource.dataSourceFilePath));
          SQLiteCommand cmd = new SQLiteCommand(queryToExecute, dbConnection);
          // The parameter list holds just the account key and @searchString in this branch, since
          // no record-ID parameters are created.
          cmd.Parameters.AddRange(queryParameters.ToArray());

          dbConnection.Open();
          try {
            SQLiteDataReader x = cmd.ExecuteReader();
            while (x.Read()) {
              transactionRecord = new ESDRecordCustomerAccountEnquiryTransaction();

              if (dataExport.exportFieldMap.ContainsKey("keyCustomerAccountID") && x[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")] != System.DBNull.Value) {
                transactionRecord.keyCustomerAccountID = x[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")].ToString();
              }

              // transactionDate is converted by the same DateTime-or-number rule as the other date
              // fields.
              if (dataExport.exportFieldMap.ContainsKey("transactionDate") && x[dataExport.getDataMappingFieldAlias("transactionDate")] != System.DBNull.Value) {
                if (x[dataExport.getDataMappingFieldAlias("transactionDate")] is DateTime) {
                  TimeSpan elapsedSpan = Convert.ToDateTime(x[dataExport.getDataMappingFieldAlias("transactionDate")]) - unixRef;
                  transactionRecord.transactionDate = (long)elapsedSpan.TotalMilliseconds;
                } else {
                  transactionRecord.transactionDate = Convert.ToInt64(x[dataExport.getDataMappingFieldAlias("transactionDate")]);
                }
              }

              if (dataExport.exportFieldMap.ContainsKey("referenceNumber") && x[dataExport.getDataMappingFieldAlias("referenceNumber")] != System.DBNull.Value) {
                transactionRecord.referenceNumber = x[dataExport.getDataMappingFieldAlias("referenceNumber")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("transactionID") && x[dataExport.getDataMappingFieldAlias("transactionID")] != System.DBNull.Value) {
                transactionRecord.transactionID = x[dataExport.getDataMappingFieldAlias("transactionID")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("referenceType") && x[dataExport.getDataMappingFieldAlias("referenceType")] != System.DBNull.Value) {
                transactionRecord.referenceType = x[dataExport.getDataMappingFieldAlias("referenceType")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("referenceKeyID") && x[dataExport.getDataMappingFieldAlias("referenceKeyID")] != System.DBNull.Value) {
                transactionRecord.referenceKeyID = x[dataExport.getDataMappingFieldAlias("referenceKeyID")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("transactionNumber") && x[dataExport.getDataMappingFieldAlias("transactionNumber")] != System.DBNull.Value) {
                transactionRecord.transactionNumber = x[dataExport.getDataMappingFieldAlias("transactionNumber")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("keyTransactionID") && x[dataExport.getDataMappingFieldAlias("keyTransactionID")] != System.DBNull.Value) {
                transactionRecord.keyTransactionID = x[dataExport.getDataMappingFieldAlias("keyTransactionID")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("creationDate") && x[dataExport.getDataMappingFieldAlias("creationDate")] != System.DBNull.Value) {
                if (x[dataExport.getDataMappingFieldAlias("creationDate")] is DateTime) {
                  TimeSpan elapsedSpan = Convert.ToDateTime(x[dataExport.getDataMappingFieldAlias("creationDate")]) - unixRef;
                  transactionRecord.creationDate = (long)elapsedSpan.TotalMilliseconds;
                } else {
                  transactionRecord.creationDate = Convert.ToInt64(x[dataExport.getDataMappingFieldAlias("creationDate")]);
                }
              }

              if (dataExport.exportFieldMap.ContainsKey("currencyCode") && x[dataExport.getDataMappingFieldAlias("currencyCode")] != System.DBNull.Value) {
                transactionRecord.currencyCode = x[dataExport.getDataMappingFieldAlias("currencyCode")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("customerAccountCode") && x[dataExport.getDataMappingFieldAlias("customerAccountCode")] != System.DBNull.Value) {
                transactionRecord.customerAccountCode = x[dataExport.getDataMappingFieldAlias("customerAccountCode")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("language") && x[dataExport.getDataMappingFieldAlias("language")] != System.DBNull.Value) {
                transactionRecord.language = x[dataExport.getDataMappingFieldAlias("language")].ToString();
              }

              // balance is read as stored for each transaction. Nothing here computes it from the
              // debit and credit amounts.
              if (dataExport.exportFieldMap.ContainsKey("balance") && x[dataExport.getDataMappingFieldAlias("balance")] != System.DBNull.Value) {
                transactionRecord.balance = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("balance")]);
              }

              // debitAmount and creditAmount are separate decimals, each copied only when mapped
              // and non-null. Neither is derived from the other.
              if (dataExport.exportFieldMap.ContainsKey("debitAmount") && x[dataExport.getDataMappingFieldAlias("debitAmount")] != System.DBNull.Value) {
                transactionRecord.debitAmount = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("debitAmount")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("creditAmount") && x[dataExport.getDataMappingFieldAlias("creditAmount")] != System.DBNull.Value) {
                transactionRecord.creditAmount = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("creditAmount")]);
              }

              // A transaction is added only after all its fields are read; an exception on any row
              // discards the whole list.
              transactionRecords.Add(transactionRecord);
            }
            // Reached only after every transaction row has been read without an exception.
            searchConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
            successfulResult = true;
            returnResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, queryToExecute, DATA_SOURCE_INTERNAL_NAME);
          } catch (Exception ex) {
            // The exception text and the executed SQL are passed for the error message, under code
            // 4.
            Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, ex.Message + " Query: " + queryToExecute, DATA_SOURCE_INTERNAL_NAME);
            returnResult.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
          }
          // Released on both paths, as in the other branches.
          dbConnection.Close();

        }
        else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT) {
          // Credit branch. It is keyed on keyCreditID and dated by creditDate. It has no
          // searchType cases and no outstanding-balance filter, and its records carry
          // appliedAmount but no balance or totalPaid.
          creditRecords = new List<ESDRecordCustomerAccountEnquiryCredit>();
          //specific credit matching
          string whereClauseFilters = "";
          if (string.IsNullOrWhiteSpace(keyRecordIDs) == false && dataExport.exportFieldMap.ContainsKey("keyCreditID")) {
            // Record-ID lookup for credits. It runs only with a non-blank keyRecordIDs and a
            // mapped keyCreditID, and binds each ID the same way as the other branches.
            List<string> finalRecordIDs = new List<string>();
            string[] recordIDs = keyRecordIDs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            // The numeric-or-text decision for the credit key column chooses between a long
            // parameter and URL-decoded text for each ID.
            bool keyCreditIDIsANumber = isDataMappingFieldANumber(dataExport.exportFieldMap, "keyCreditID", true);
            foreach (string recordID in recordIDs) {
              string finalStringValue = "@keyRecordID" + finalRecordIDs.Count;
              long convertedLongValue = 0;
              if (keyCreditIDIsANumber == true && long.TryParse(recordID, out convertedLongValue) == true) {
                queryParameters.Add(new SQLiteParameter(finalStringValue, convertedLongValue));
              } else {
                queryParameters.Add(new SQLiteParameter(finalStringValue, System.Web.HttpUtility.UrlDecode(recordID)));
              }
              finalRecordIDs.Add(finalStringValue);
            }
            if (finalRecordIDs.Count > 0) {
              // Restricts credits to the listed keys through an IN list of @keyRecordIDn names.
              whereClauseFilters = whereClauseFilters + " AND " + dataExport.getDataMappingSourceField("keyCreditID") + " IN(" + String.Join(",", finalRecordIDs) + ") ";
            }
          }

          //search filter matching
          if (string.IsNullOrWhiteSpace(searchString) == false && dataExport.exportFieldMap.ContainsKey("creditNumber")) {
            // The creditNumber substring match applies whenever searchString is non-blank,
            // whatever the searchType, and alongside any record-ID filter. IDs "4,9" plus search
            // "CR" keep only those credits among the two whose number contains CR.
            whereClauseFilters = whereClauseFilters + " AND " + dataExport.getDataMappingSourceField("creditNumber") + " LIKE '%' || @searchString || '%' ";
          }
          string whereClauseDates = "";
          string whereClauseDateString = "";
          // creditDate drives both date fragments and the descending sort below.
          if (dataExport.exportFieldMap.ContainsKey("creditDate")) {
            whereClauseDates = setAccountingRecordDateClause(beginDate, endDate, dataExport.getDataMappingSourceField("creditDate")) + " ";
            whereClauseDateString = setRecordDateStringClause(beginDate, endDate, dataExport.getDataMappingSourceField("creditDate")) + " ";
          }
          string limitClause = "";
          // Same paging rule. Page 2 with 30 per page gives " LIMIT 30, 30".
          if (numberOfRecords > 0) {
            int startRecord = 0;
            if (pageNumber > 1) {
              startRecord = (pageNumber - 1) * numberOfRecords;
            }
            limitClause = " LIMIT " + startRecord + ", " + numberOfRecords;
          }
          string orderByClause = "";
          if (dataExport.exportFieldMap.ContainsKey("creditDate")) {
            orderByClause = " ORDER BY " + dataExport.getDataMappingSourceField("creditDate") + " DESC ";
          }

          // Fills the template. For credits, the filter text can hold an IN list, a creditNumber
          // match, or both.
          string queryToExecute = dataExport.builtDataQuery.Replace("{keyCustomerAccountID}", keyCustomerAccountIDFinal).Replace("{recordType}", recordType).Replace("{pageNumber}", pageNumber.ToString()).Replace("{numberOfRecords}", numberOfRecords.ToString()).Replace("{orderByClause}", orderByClause).Replace("{limitClause}", limitClause).Replace("{whereClause}", whereClauseDates + whereClauseFilters).Replace("{whereClauseDateStringMatching}", whereClauseDateString + whereClauseFilters);

          AdaptorDataSourceSQLiteDB dataSource = (AdaptorDataSourceSQLiteDB)dataExport.adaptorDataSource;
          SQLiteConnection dbConnection = new SQLiteConnection(getDatabaseConnectionString(dataSource.dataSourceFilePath));
          SQLiteCommand cmd = new SQLiteCommand(queryToExecute, dbConnection);
          cmd.Parameters.AddRange(queryParameters.ToArray());

          dbConnection.Open();
          try {
            SQLiteDataReader x = cmd.ExecuteReader();
            while (x.Read()) {
              creditRecord = new ESDRecordCustomerAccountEnquiryCredit();

              if (dataExport.exportFieldMap.ContainsKey("keyCustomerAccountID") && x[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")] != System.DBNull.Value) {
                creditRecord.keyCustomerAccountID = x[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")].ToString();
              }

              // creditDate uses the same DateTime-or-number conversion as every other date field.
              if (dataExport.exportFieldMap.ContainsKey("creditDate") && x[dataExport.getDataMappingFieldAlias("creditDate")] != System.DBNull.Value) {
                if (x[dataExport.getDataMappingFieldAlias("creditDate")] is DateTime) {
                  TimeSpan elapsedSpan = Convert.ToDateTime(x[dataExport.getDataMappingFieldAlias("creditDate")]) - unixRef;
                  creditRecord.creditDate = (long)elapsedSpan.TotalMilliseconds;
                } else {
                  creditRecord.creditDate = Convert.ToInt64(x[dataExport.getDataMappingFieldAlias("creditDate")]);
                }
              }

              if (dataExport.exportFieldMap.ContainsKey("referenceNumber") && x[dataExport.getDataMappingFieldAlias("referenceNumber")] != System.DBNull.Value) {
                creditRecord.referenceNumber = x[dataExport.getDataMappingFieldAlias("referenceNumber")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("customerReference") && x[dataExport.getDataMappingFieldAlias("customerReference")] != System.DBNull.Value) {
                creditRecord.customerReference = x[dataExport.getDataMappingFieldAlias("customerReference")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("creditID") && x[dataExport.getDataMappingFieldAlias("creditID")] != System.DBNull.Value) {
                creditRecord.creditID = x[dataExport.getDataMappingFieldAlias("creditID")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("referenceType") && x[dataExport.getDataMappingFieldAlias("referenceType")] != System.DBNull.Value) {
                creditRecord.referenceType = x[dataExport.getDataMappingFieldAlias("referenceType")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("referenceKeyID") && x[dataExport.getDataMappingFieldAlias("referenceKeyID")] != System.DBNull.Value) {
                creditRecord.referenceKeyID = x[dataExport.getDataMappingFieldAlias("referenceKeyID")].ToString();
              }
              // appliedAmount goes through Convert.ToDecimal like the other money fields, so
              // unparseable text fails the credit result.
              if (dataExport.exportFieldMap.ContainsKey("appliedAmount") && x[dataExport.getDataMappingFieldAlias("appliedAmount")] != System.DBNull.Value) {
                creditRecord.appliedAmount = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("appliedAmount")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("customerAccountCode") && x[dataExport.getDataMappingFieldAlias("customerAccountCode")] != System.DBNull.Value) {
                creditRecord.customerAccountCode = x[dataExport.getDataMappingFieldAlias("customerAccountCode")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("creditNumber") && x[dataExport.getDataMappingFieldAlias("creditNumber")] != System.DBNull.Value) {
                creditRecord.creditNumber = x[dataExport.getDataMappingFieldAlias("creditNumber")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("keyCreditID") && x[dataExport.getDataMappingFieldAlias("keyCreditID")] != System.DBNull.Value) {
                creditRecord.keyCreditID = x[dataExport.getDataMappingFieldAlias("keyCreditID")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("billingAddress1") && x[dataExport.getDataMappingFieldAlias("billingAddress1")] != System.DBNull.Value) {
                creditRecord.billingAddress1 = x[dataExport.getDataMappingFieldAlias("billingAddress1")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("billingAddress2") && x[dataExport.getDataMappingFieldAlias("billingAddress2")] != System.DBNull.Value) {
                creditRecord.billingAddress2 = x[dataExport.getDataMappingFieldAlias("billingAddress2")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("billingAddress3") && x[dataExport.getDataMappingFieldAlias("billingAddress3")] != System.DBNull.Value) {
                creditRecord.billingAddress3 = x[dataExport.getDataMappingFieldAlias("billingAddress3")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("billingCountry") && x[dataExport.getDataMappingFieldAlias("billingCountry")] != System.DBNull.Value) {
                creditRecord.billingCountry = x[dataExport.getDataMappingFieldAlias("billingCountry")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("billingStateProvince") && x[dataExport.getDataMappingFieldAlias("billingStateProvince")] != System.DBNull.Value) {
                creditRecord.billingStateProvince = x[dataExport.getDataMappingFieldAlias("billingStateProvince")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("comment") && x[dataExport.getDataMappingFieldAlias("comment")] != System.DBNull.Value) {
                creditRecord.comment = x[dataExport.getDataMappingFieldAlias("comment")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("creationDate") && x[dataExport.getDataMappingFieldAlias("creationDate")] != System.DBNull.Value) {
                if (x[dataExport.getDataMappingFieldAlias("creationDate")] is DateTime) {
                  TimeSpan elapsedSpan = Convert.ToDateTime(x[dataExport.getDataMappingFieldAlias("creationDate")]) - unixRef;
                  creditRecord.creationDate = (long)elapsedSpan.TotalMilliseconds;
                } else {
                  creditRecord.creationDate = Convert.ToInt64(x[dataExport.getDataMappingFieldAlias("creationDate")]);
                }
              }

              if (dataExport.exportFieldMap.ContainsKey("currencyCode") && x[dataExport.getDataMappingFieldAlias("currencyCode")] != System.DBNull.Value) {
                creditRecord.currencyCode = x[dataExport.getDataMappingFieldAlias("currencyCode")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryAddress1") && x[dataExport.getDataMappingFieldAlias("deliveryAddress1")] != System.DBNull.Value) {
                creditRecord.deliveryAddress1 = x[dataExport.getDataMappingFieldAlias("deliveryAddress1")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryAddress2") && x[dataExport.getDataMappingFieldAlias("deliveryAddress2")] != System.DBNull.Value) {
                creditRecord.deliveryAddress2 = x[dataExport.getDataMappingFieldAlias("deliveryAddress2")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryAddress3") && x[dataExport.getDataMappingFieldAlias("deliveryAddress3")] != System.DBNull.Value) {
                creditRecord.deliveryAddress3 = x[dataExport.getDataMappingFieldAlias("deliveryAddress3")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryCountry") && x[dataExport.getDataMappingFieldAlias("deliveryCountry")] != System.DBNull.Value) {
                creditRecord.deliveryCountry = x[dataExport.getDataMappingFieldAlias("deliveryCountry")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryStateProvince") && x[dataExport.getDataMappingFieldAlias("deliveryStateProvince")] != System.DBNull.Value) {
                creditRecord.deliveryStateProvince = x[dataExport.getDataMappingFieldAlias("deliveryStateProvince")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryContact") && x[dataExport.getDataMappingFieldAlias("deliveryContact")] != System.DBNull.Value) {
                creditRecord.deliveryContact = x[dataExport.getDataMappingFieldAlias("deliveryContact")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryOrgName") && x[dataExport.getDataMappingFieldAlias("deliveryOrgName")] != System.DBNull.Value) {
                creditRecord.deliveryOrgName = x[dataExport.getDataMappingFieldAlias("deliveryOrgName")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryCountryCodeISO2") && x[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO2")] != System.DBNull.Value) {
                creditRecord.deliveryCountryCodeISO2 = x[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO2")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryCountryCodeISO3") && x[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO3")] != System.DBNull.Value) {
                creditRecord.deliveryCountryCodeISO3 = x[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO3")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryPostcode") && x[dataExport.getDataMappingFieldAlias("deliveryPostcode")] != System.DBNull.Value) {
                creditRecord.deliveryPostcode = x[dataExport.getDataMappingFieldAlias("deliveryPostcode")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("deliveryPurchaseOrderCode") && x[dataExport.getDataMappingFieldAlias("deliveryPurchaseOrderCode")] != System.DBNull.Value) {
                creditRecord.deliveryPurchaseOrderCode = x[dataExport.getDataMappingFieldAlias("deliveryPurchaseOrderCode")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("billingContact") && x[dataExport.getDataMappingFieldAlias("billingContact")] != System.DBNull.Value) {
                creditRecord.billingContact = x[dataExport.getDataMappingFieldAlias("billingContact")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("billingOrgName") && x[dataExport.getDataMappingFieldAlias("billingOrgName")] != System.DBNull.Value) {
                creditRecord.billingOrgName = x[dataExport.getDataMappingFieldAlias("billingOrgName")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("billingCountryCodeISO2") && x[dataExport.getDataMappingFieldAlias("billingCountryCodeISO2")] != System.DBNull.Value) {
                creditRecord.billingCountryCodeISO2 = x[dataExport.getDataMappingFieldAlias("billingCountryCodeISO2")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("billingCountryCodeISO3") && x[dataExport.getDataMappingFieldAlias("billingCountryCodeISO3")] != System.DBNull.Value) {
                creditRecord.billingCountryCodeISO3 = x[dataExport.getDataMappingFieldAlias("billingCountryCodeISO3")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("billingPostcode") && x[dataExport.getDataMappingFieldAlias("billingPostcode")] != System.DBNull.Value) {
                creditRecord.billingPostcode = x[dataExport.getDataMappingFieldAlias("billingPostcode")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("description") && x[dataExport.getDataMappingFieldAlias("description")] != System.DBNull.Value) {
                creditRecord.description = x[dataExport.getDataMappingFieldAlias("description")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("language") && x[dataExport.getDataMappingFieldAlias("language")] != System.DBNull.Value) {
                creditRecord.language = x[dataExport.getDataMappingFieldAlias("language")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("locationCode") && x[dataExport.getDataMappingFieldAlias("locationCode")] != System.DBNull.Value) {
                creditRecord.locationCode = x[dataExport.getDataMappingFieldAlias("locationCode")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("keyLocationID") && x[dataExport.getDataMappingFieldAlias("keyLocationID")] != System.DBNull.Value) {
                creditRecord.keyLocationID = x[dataExport.getDataMappingFieldAlias("keyLocationID")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("locationLabel") && x[dataExport.getDataMappingFieldAlias("locationLabel")] != System.DBNull.Value) {
                creditRecord.locationLabel = x[dataExport.getDataMappingFieldAlias("locationLabel")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("locationType") && x[dataExport.getDataMappingFieldAlias("locationType")] != System.DBNull.Value) {
                creditRecord.locationType = x[dataExport.getDataMappingFieldAlias("locationType")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("salesRepCode") && x[dataExport.getDataMappingFieldAlias("salesRepCode")] != System.DBNull.Value) {
                creditRecord.salesRepCode = x[dataExport.getDataMappingFieldAlias("salesRepCode")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("salesRepName") && x[dataExport.getDataMappingFieldAlias("salesRepName")] != System.DBNull.Value) {
                creditRecord.salesRepName = x[dataExport.getDataMappingFieldAlias("salesRepName")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("taxNumber") && x[dataExport.getDataMappingFieldAlias("taxNumber")] != System.DBNull.Value) {
                creditRecord.taxNumber = x[dataExport.getDataMappingFieldAlias("taxNumber")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("taxRate") && x[dataExport.getDataMappingFieldAlias("taxRate")] != System.DBNull.Value) {
                creditRecord.taxRate = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("taxRate")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalDiscountsExTax") && x[dataExport.getDataMappingFieldAlias("totalDiscountsExTax")] != System.DBNull.Value) {
                creditRecord.totalDiscountsExTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalDiscountsExTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalDiscountsIncTax") && x[dataExport.getDataMappingFieldAlias("totalDiscountsIncTax")] != System.DBNull.Value) {
                creditRecord.totalDiscountsIncTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalDiscountsIncTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalExTax") && x[dataExport.getDataMappingFieldAlias("totalExTax")] != System.DBNull.Value) {
                creditRecord.totalExTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalExTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalExtraChargesExTax") && x[dataExport.getDataMappingFieldAlias("totalExtraChargesExTax")] != System.DBNull.Value) {
                creditRecord.totalExtraChargesExTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalExtraChargesExTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalExtraChargesIncTax") && x[dataExport.getDataMappingFieldAlias("totalExtraChargesIncTax")] != System.DBNull.Value) {
                creditRecord.totalExtraChargesIncTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalExtraChargesIncTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalFreightExTax") && x[dataExport.getDataMappingFieldAlias("totalFreightExTax")] != System.DBNull.Value) {
                creditRecord.totalFreightExTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalFreightExTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalFreightIncTax") && x[dataExport.getDataMappingFieldAlias("totalFreightIncTax")] != System.DBNull.Value) {
                creditRecord.totalFreightIncTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalFreightIncTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalIncTax") && x[dataExport.getDataMappingFieldAlias("totalIncTax")] != System.DBNull.Value) {
                creditRecord.totalIncTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalIncTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalLeviesExTax") && x[dataExport.getDataMappingFieldAlias("totalLeviesExTax")] != System.DBNull.Value) {
                creditRecord.totalLeviesExTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalLeviesExTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalLeviesIncTax") && x[dataExport.getDataMappingFieldAlias("totalLeviesIncTax")] != System.DBNull.Value) {
                creditRecord.totalLeviesIncTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalLeviesIncTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalQuantity") && x[dataExport.getDataMappingFieldAlias("totalQuantity")] != System.DBNull.Value) {
                creditRecord.totalQuantity = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalQuantity")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalTax") && x[dataExport.getDataMappingFieldAlias("totalTax")] != System.DBNull.Value) {
                creditRecord.totalTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalTax")]);
              }

              // A credit is added only after every mapped field is read.
              creditRecords.Add(creditRecord);
            }
            // Success bookkeeping for credits, reached only when the read loop ends normally.
            searchConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
            successfulResult = true;
            returnResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, queryToExecute, DATA_SOURCE_INTERNAL_NAME);
          } catch (Exception ex) {
            // The exception text and the executed SQL are passed for the error message, under code
            // 4.
            Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, ex.Message + " Query: " + queryToExecute, DATA_SOURCE_INTERNAL_NAME);
            returnResult.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
          }
          // Closed on both paths, as in the other branches.
          dbConnection.Close();

        }
        else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT) {
          // Payment branch. It is keyed on keyPaymentID and dated by paymentDate. Like credits, it
          // has a number search but no searchType or outstanding filters, and each record carries
          // a single totalAmount.
          paymentRecords = new List<ESDRecordCustomerAccountEnquiryPayment>();
          //specific payment search matching
          string whereClauseFilters = "";
          // Record-ID filtering needs both a non-blank keyRecordIDs and a keyPaymentID mapping. If
          // either is missing, the IDs are ignored and every payment within the date range is
          // eligible.
          if (string.IsNullOrWhiteSpace(keyRecordIDs) == false && dataExport.exportFieldMap.ContainsKey("keyPaymentID")) {
            List<string> finalRecordIDs = new List<string>();
            string[] recordIDs = keyRecordIDs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            // The numeric-or-text decision for the payment key column chooses how each listed ID
            // is bound.
            bool keyPaymentIDIsANumber = isDataMappingFieldANumber(dataExport.exportFieldMap, "keyPaymentID", true);
            foreach (string recordID in recordIDs) {
              string finalStringValue = "@keyRecordID" + finalRecordIDs.Count;
              long convertedLongValue = 0;
              if (keyPaymentIDIsANumber == true && long.TryParse(recordID, out convertedLongValue) == true) {
                queryParameters.Add(new SQLiteParameter(finalStringValue, convertedLongValue));
              } else {
                queryParameters.Add(new SQLiteParameter(finalStringValue, System.Web.HttpUtility.UrlDecode(recordID)));
              }
              finalRecordIDs.Add(finalStringValue);
            }
            if (finalRecordIDs.Count > 0) {
              // Restricts payments to the listed keys, with one parameter name per non-empty entry
              // in keyRecordIDs.
              whereClauseFilters = whereClauseFilters + " AND " + dataExport.getDataMappingSourceField("keyPaymentID") + " IN(" + String.Join(",", finalRecordIDs) + ") ";
            }
          }

          //search filter matching
          if (string.IsNullOrWhiteSpace(searchString) == false && dataExport.exportFieldMap.ContainsKey("paymentNumber")) {
            // The paymentNumber substring match applies whenever searchString is non-blank,
            // regardless of searchType, and combines with any record-ID filter.
            whereClauseFilters = whereClauseFilters + " AND " + dataExport.getDataMappingSourceField("paymentNumber") + " LIKE '%' || @searchString || '%' ";
          }
          string whereClauseDates = "";
          string whereClauseDateString = "";
          // paymentDate drives the date fragments and the descending sort.
          if (dataExport.exportFieldMap.ContainsKey("paymentDate")) {
            whereClauseDates = setAccountingRecordDateClause(beginDate, endDate, dataExport.getDataMappingSourceField("paymentDate")) + " ";
            whereClauseDateString = setRecordDateStringClause(beginDate, endDate, dataExport.getDataMappingSourceField("paymentDate")) + " ";
          }
          string limitClause = "";
          // Same paging rule. Page 5 with 20 per page gives " LIMIT 80, 20".
          if (numberOfRecords > 0) {
            int startRecord = 0;
            if (pageNumber > 1) {
              startRecord = (pageNumber - 1) * numberOfRecords;
            }
            limitClause = " LIMIT " + startRecord + ", " + numberOfRecords;
          }
          string orderByClause = "";
          if (dataExport.exportFieldMap.ContainsKey("paymentDate")) {
            orderByClause = " ORDER BY " + dataExport.getDataMappingSourceField("paymentDate") + " DESC ";
          }

          // Same template substitution, with the payment filters in both where-tokens.
          string queryToExecute = dataExport.builtDataQuery.Replace("{keyCustomerAccountID}", keyCustomerAccountIDFinal).Replace("{recordType}", recordType).Replace("{pageNumber}", pageNumber.ToString()).Replace("{numberOfRecords}", numberOfRecords.ToString()).Replace("{orderByClause}", orderByClause).Replace("{limitClause}", limitClause).Replace("{whereClause}", whereClauseDates + whereClauseFilters).Replace("{whereClauseDateStringMatching}", whereClauseDateString + whereClauseFilters);

          AdaptorDataSourceSQLiteDB dataSource = (AdaptorDataSourceSQLiteDB)dataExport.adaptorDataSource;
          SQLiteConnection dbConnection = new SQLiteConnection(getDatabaseConnectionString(dataSource.dataSourceFilePath));
          SQLiteCommand cmd = new SQLiteCommand(queryToExecute, dbConnection);
          cmd.Parameters.AddRange(queryParameters.ToArray());

          dbConnection.Open();
          try {
            SQLiteDataReader x = cmd.ExecuteReader();
            while (x.Read()) {
              paymentRecord = new ESDRecordCustomerAccountEnquiryPayment();

              if (dataExport.exportFieldMap.ContainsKey("keyCustomerAccountID") && x[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")] != System.DBNull.Value) {
                paymentRecord.keyCustomerAccountID = x[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")].ToString();
              }

              // paymentDate is converted to epoch milliseconds when the reader returns a DateTime
              // and passed through Convert.ToInt64 otherwise.
              if (dataExport.exportFieldMap.ContainsKey("paymentDate") && x[dataExport.getDataMappingFieldAlias("paymentDate")] != System.DBNull.Value) {
                if (x[dataExport.getDataMappingFieldAlias("paymentDate")] is DateTime) {
                  TimeSpan elapsedSpan = Convert.ToDateTime(x[dataExport.getDataMappingFieldAlias("paymentDate")]) - unixRef;
                  paymentRecord.paymentDate = (long)elapsedSpan.TotalMilliseconds;
                } else {
                  paymentRecord.paymentDate = Convert.ToInt64(x[dataExport.getDataMappingFieldAlias("paymentDate")]);
                }
              }

              if (dataExport.exportFieldMap.ContainsKey("referenceNumber") && x[dataExport.getDataMappingFieldAlias("referenceNumber")] != System.DBNull.Value) {
                paymentRecord.referenceNumber = x[dataExport.getDataMappingFieldAlias("referenceNumber")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("customerReference") && x[dataExport.getDataMappingFieldAlias("customerReference")] != System.DBNull.Value) {
                paymentRecord.customerReference = x[dataExport.getDataMappingFieldAlias("customerReference")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("paymentID") && x[dataExport.getDataMappingFieldAlias("paymentID")] != System.DBNull.Value) {
                paymentRecord.paymentID = x[dataExport.getDataMappingFieldAlias("paymentID")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("referenceType") && x[dataExport.getDataMappingFieldAlias("referenceType")] != System.DBNull.Value) {
                paymentRecord.referenceType = x[dataExport.getDataMappingFieldAlias("referenceType")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("referenceKeyID") && x[dataExport.getDataMappingFieldAlias("referenceKeyID")] != System.DBNull.Value) {
                paymentRecord.referenceKeyID = x[dataExport.getDataMappingFieldAlias("referenceKeyID")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("keyPaymentID") && x[dataExport.getDataMappingFieldAlias("keyPaymentID")] != System.DBNull.Value) {
                paymentRecord.keyPaymentID = x[dataExport.getDataMappingFieldAlias("keyPaymentID")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("customerAccountCode") && x[dataExport.getDataMappingFieldAlias("customerAccountCode")] != System.DBNull.Value) {
                paymentRecord.customerAccountCode = x[dataExport.getDataMappingFieldAlias("customerAccountCode")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("comment") && x[dataExport.getDataMappingFieldAlias("comment")] != System.DBNull.Value) {
                paymentRecord.comment = x[dataExport.getDataMappingFieldAlias("comment")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("creationDate") && x[dataExport.getDataMappingFieldAlias("creationDate")] != System.DBNull.Value) {
                if (x[dataExport.getDataMappingFieldAlias("creationDate")] is DateTime) {
                  TimeSpan elapsedSpan = Convert.ToDateTime(x[dataExport.getDataMappingFieldAlias("creationDate")]) - unixRef;
                  paymentRecord.creationDate = (long)elapsedSpan.TotalMilliseconds;
                } else {
                  paymentRecord.creationDate = Convert.ToInt64(x[dataExport.getDataMappingFieldAlias("creationDate")]);
                }
              }

              if (dataExport.exportFieldMap.ContainsKey("currencyCode") && x[dataExport.getDataMappingFieldAlias("currencyCode")] != System.DBNull.Value) {
                paymentRecord.currencyCode = x[dataExport.getDataMappingFieldAlias("currencyCode")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("description") && x[dataExport.getDataMappingFieldAlias("description")] != System.DBNull.Value) {
                paymentRecord.description = x[dataExport.getDataMappingFieldAlias("description")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("language") && x[dataExport.getDataMappingFieldAlias("language")] != System.DBNull.Value) {
                paymentRecord.language = x[dataExport.getDataMappingFieldAlias("language")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("paymentNumber") && x[dataExport.getDataMappingFieldAlias("paymentNumber")] != System.DBNull.Value) {
                paymentRecord.paymentNumber = x[dataExport.getDataMappingFieldAlias("paymentNumber")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("referenceKeyID") && x[dataExport.getDataMappingFieldAlias("referenceKeyID")] != System.DBNull.Value) {
                paymentRecord.referenceKeyID = x[dataExport.getDataMappingFieldAlias("referenceKeyID")].ToString();
              }

              // totalAmount is the only money field on a payment record, copied through
              // Convert.ToDecimal when mapped and non-null.
              if (dataExport.exportFieldMap.ContainsKey("totalAmount") && x[dataExport.getDataMappingFieldAlias("totalAmount")] != System.DBNull.Value) {
                paymentRecord.totalAmount = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalAmount")]);
              }

              // A payment is added once all its fields are read; an exception on any row discards
              // the list.
              paymentRecords.Add(paymentRecord);
            }
            // Success bookkeeping for payments, with the column list under "dataFields".
            searchConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
            successfulResult = true;
            returnResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, queryToExecute, DATA_SOURCE_INTERNAL_NAME);
          } catch (Exception ex) {
            // The exception text and the executed SQL are passed for the error message, under code
            // 4.
            Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, ex.Message + " Query: " + queryToExecute, DATA_SOURCE_INTERNAL_NAME);
            returnResult.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
          }
          // The connection is closed on both paths.
          dbConnection.Close();

        }
        else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_QUOTE) {
          // Quote branch. It mirrors the invoice branch's filters: record IDs, two searchType
          // cases, a quoteNumber fallback and the outstanding balance test. It is keyed on
          // keyQuoteID and dated by quoteDate.
          quoteRecords = new List<ESDRecordCustomerAccountEnquiryQuote>();
          string whereClauseFilters = "";
          // Record-ID lookup for quotes. It runs only with a non-blank keyRecordIDs and a mapped
          // keyQuoteID.
          if (string.IsNullOrWhiteSpace(keyRecordIDs) == false && dataExport.exportFieldMap.ContainsKey("keyQuoteID")) {
            List<string> finalRecordIDs = new List<string>();
            string[] recordIDs = keyRecordIDs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            // The numeric-or-text decision for the quote key column chooses how each ID in the
            // list is bound.
            bool keyQuoteIDIsANumber = isDataMappingFieldANumber(dataExport.exportFieldMap, "keyQuoteID", true);
            foreach (string recordID in recordIDs) {
              string finalStringValue = "@keyRecordID" + finalRecordIDs.Count;
              long convertedLongValue = 0;
              if (keyQuoteIDIsANumber == true && long.TryParse(recordID, out convertedLongValue) == true) {
                queryParameters.Add(new SQLiteParameter(finalStringValue, convertedLongValue));
              } else {
                queryParameters.Add(new SQLiteParameter(finalStringValue, System.Web.HttpUtility.UrlDecode(recordID)));
              }
              finalRecordIDs.Add(finalStringValue);
            }
            if (finalRecordIDs.Count > 0) {
              // Restricts quotes to the listed keys through the @keyRecordIDn IN list.
              whereClauseFilters = whereClauseFilters + " AND " + dataExport.getDataMappingSourceField("keyQuoteID") + " IN(" + String.Join(",", finalRecordIDs) + ") ";
            }
          }
          //search filter matching
          if (string.IsNullOrWhiteSpace(searchType) == false) {
            // "referencerecordid" matches inside quoteID. "orderid" is the only other case, and a
            // blank searchType falls through to the quoteNumber match instead.
            if (searchType.ToLower() == "referencerecordid" && dataExport.exportFieldMap.ContainsKey("quoteID")) {
              whereClauseFilters = whereClauseFilters + " AND " + dataExport.getDataMappingSourceField("quoteID") + " LIKE '%' || @searchString || '%' ";
            } else if (searchType.ToLower() == "orderid" && dataExport.exportFieldMap.ContainsKey("referenceNumber") && dataExport.exportFieldMap.ContainsKey("referenceType")) {
              // Order-linked search for quotes. The reference number must contain the search text,
              // and the reference type must equal the order/sale line-type constant written into
              // the SQL.
              whereClauseFilters = whereClauseFilters + " AND " + dataExport.getDataMappingSourceField("referenceNumber") + " LIKE '%' || @searchString || '%' AND " + dataExport.getDataMappingSourceField("referenceType") + " = '" + ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE + "' ";
            }
          } else if (string.IsNullOrWhiteSpace(searchString) == false && dataExport.exportFieldMap.ContainsKey("quoteNumber")) {
            // Applies only when searchType is blank and the search text is non-blank, matching it
            // anywhere in quoteNumber.
            whereClauseFilters = whereClauseFilters + " AND " + dataExport.getDataMappingSourceField("quoteNumber") + " LIKE '%' || @searchString || '%' ";
          }
          //outstanding filter matching
          if (string.IsNullOrWhiteSpace(outstandingRecords) == false && outstandingRecords.ToUpper() == "TRUE" && string.IsNullOrWhiteSpace(outstandingRecords) == false && dataExport.exportFieldMap.ContainsKey("balance")) {
            // With outstandingRecords "true" in any letter case, only quotes with a mapped balance
            // above zero remain.
            whereClauseFilters = whereClauseFilters + " AND " + dataExport.getDataMappingSourceField("balance") + " > 0 ";
          }

          string whereClauseDates = "";
          string whereClauseDateString = "";
          // quoteDate drives both date fragments and the sort. If it is unmapped, quotes are not
          // limited by date.
          if (dataExport.exportFieldMap.ContainsKey("quoteDate")) {
            whereClauseDates = setAccountingRecordDateClause(beginDate, endDate, dataExport.getDataMappingSourceField("quoteDate")) + " ";
            whereClauseDateString = setRecordDateStringClause(beginDate, endDate, dataExport.getDataMappingSourceField("quoteDate")) + " ";
          }
          string limitClause = "";
          // Same paging rule. Page 3 with 15 per page gives " LIMIT 30, 15".
          if (numberOfRecords > 0) {
            int startRecord = 0;
            if (pageNumber > 1) {
              startRecord = (pageNumber - 1) * numberOfRecords;
            }
            limitClause = " LIMIT " + startRecord + ", " + numberOfRecords;
          }
          string orderByClause = "";
          if (dataExport.exportFieldMap.ContainsKey("quoteDate")) {
            orderByClause = " ORDER BY " + dataExport.getDataMappingSourceField("quoteDate") + " DESC ";
          }

          // Same template substitution, with the quote filters in both where-tokens.
          string queryToExecute = dataExport.builtDataQuery.Replace("{keyCustomerAccountID}", keyCustomerAccountIDFinal).Replace("{recordType}", recordType).Replace("{pageNumber}", pageNumber.ToString()).Replace("{numberOfRecords}", numberOfRecords.ToString()).Replace("{orderByClause}", orderByClause).Replace("{limitClause}", limitClause).Replace("{whereClause}", whereClauseDates + whereClauseFilters).Replace("{whereClauseDateStringMatching}", whereClauseDateString + whereClauseFilters);

          AdaptorDataSourceSQLiteDB dataSource = (AdaptorDataSourceSQLiteDB)dataExport.adaptorDataSource;
          SQLiteConnection dbConnection = new SQLiteConnection(getDatabaseConnectionString(dataSource.dataSourceFilePath));
          SQLiteCommand cmd = new SQLiteCommand(queryToExecute, dbConnection);
          cmd.Parameters.AddRange(queryParameters.ToArray());

          dbConnection.Open();
          try {
            SQLiteDataReader x = cmd.ExecuteReader();
            while (x.Read()) {
              quoteRecord = new ESDRecordCustomerAccountEnquiryQuote();

              if (dataExport.exportFieldMap.ContainsKey("keyCustomerAccountID") && x[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")] != System.DBNull.Value) {
                quoteRecord.keyCustomerAccountID = x[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("referenceNumber") && x[dataExport.getDataMappingFieldAlias("referenceNumber")] != System.DBNull.Value) {
                quoteRecord.referenceNumber = x[dataExport.getDataMappingFieldAlias("referenceNumber")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("customerReference") && x[dataExport.getDataMappingFieldAlias("customerReference")] != System.DBNull.Value) {
                quoteRecord.customerReference = x[dataExport.getDataMappingFieldAlias("customerReference")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("quoteID") && x[dataExport.getDataMappingFieldAlias("quoteID")] != System.DBNull.Value) {
                quoteRecord.quoteID = x[dataExport.getDataMappingFieldAlias("quoteID")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("referenceType") && x[dataExport.getDataMappingFieldAlias("referenceType")] != System.DBNull.Value) {
                quoteRecord.referenceType = x[dataExport.getDataMappingFieldAlias("referenceType")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("keyQuoteID") && x[dataExport.getDataMappingFieldAlias("keyQuoteID")] != System.DBNull.Value) {
                quoteRecord.keyQuoteID = x[dataExport.getDataMappingFieldAlias("keyQuoteID")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("referenceKeyID") && x[dataExport.getDataMappingFieldAlias("referenceKeyID")] != System.DBNull.Value) {
                quoteRecord.referenceKeyID = x[dataExport.getDataMappingFieldAlias("referenceKeyID")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("customerAccountCode") && x[dataExport.getDataMappingFieldAlias("customerAccountCode")] != System.DBNull.Value) {
                quoteRecord.customerAccountCode = x[dataExport.getDataMappingFieldAlias("customerAccountCode")].ToString();
              }

              // quoteDate is converted to epoch milliseconds by the same DateTime-or-number rule.
              if (dataExport.exportFieldMap.ContainsKey("quoteDate") && x[dataExport.getDataMappingFieldAlias("quoteDate")] != System.DBNull.Value) {
                if (x[dataExport.getDataMappingFieldAlias("quoteDate")] is DateTime) {
                  TimeSpan elapsedSpan = Convert.ToDateTime(x[dataExport.getDataMappingFieldAlias("quoteDate")]) - unixRef;
                  quoteRecord.quoteDate = (long)elapsedSpan.TotalMilliseconds;
                } else {
                  quoteRecord.quoteDate = Convert.ToInt64(x[dataExport.getDataMappingFieldAlias("quoteDate")]);
                }
              }

              if (dataExport.exportFieldMap.ContainsKey("quoteNumber") && x[dataExport.getDataMappingFieldAlias("quoteNumber")] != System.DBNull.Value) {
                quoteRecord.quoteNumber = x[dataExport.getDataMappingFieldAlias("quoteNumber")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("billingAddress1") && x[dataExport.getDataMappingFieldAlias("billingAddress1")] != System.DBNull.Value) {
                quoteRecord.billingAddress1 = x[dataExport.getDataMappingFieldAlias("billingAddress1")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("billingAddress2") && x[dataExport.getDataMappingFieldAlias("billingAddress2")] != System.DBNull.Value) {
                quoteRecord.billingAddress2 = x[dataExport.getDataMappingFieldAlias("billingAddress2")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("billingAddress3") && x[dataExport.getDataMappingFieldAlias("billingAddress3")] != System.DBNull.Value) {
                quoteRecord.billingAddress3 = x[dataExport.getDataMappingFieldAlias("billingAddress3")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("billingCountry") && x[dataExport.getDataMappingFieldAlias("billingCountry")] != System.DBNull.Value) {
                quoteRecord.billingCountry = x[dataExport.getDataMappingFieldAlias("billingCountry")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("billingStateProvince") && x[dataExport.getDataMappingFieldAlias("billingStateProvince")] != System.DBNull.Value) {
                quoteRecord.billingStateProvince = x[dataExport.getDataMappingFieldAlias("billingStateProvince")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("comment") && x[dataExport.getDataMappingFieldAlias("comment")] != System.DBNull.Value) {
                quoteRecord.comment = x[dataExport.getDataMappingFieldAlias("comment")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("creationDate") && x[dataExport.getDataMappingFieldAlias("creationDate")] != System.DBNull.Value) {
                if (x[dataExport.getDataMappingFieldAlias("creationDate")] is DateTime) {
                  TimeSpan elapsedSpan = Convert.ToDateTime(x[dataExport.getDataMappingFieldAlias("creationDate")]) - unixRef;
                  quoteRecord.creationDate = (long)elapsedSpan.TotalMilliseconds;
                } else {
                  quoteRecord.creationDate = Convert.ToInt64(x[dataExport.getDataMappingFieldAlias("creationDate")]);
                }
              }

              if (dataExport.exportFieldMap.ContainsKey("currencyCode") && x[dataExport.getDataMappingFieldAlias("currencyCode")] != System.DBNull.Value) {
                quoteRecord.currencyCode = x[dataExport.getDataMappingFieldAlias("currencyCode")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryAddress1") && x[dataExport.getDataMappingFieldAlias("deliveryAddress1")] != System.DBNull.Value) {
                quoteRecord.deliveryAddress1 = x[dataExport.getDataMappingFieldAlias("deliveryAddress1")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryAddress2") && x[dataExport.getDataMappingFieldAlias("deliveryAddress2")] != System.DBNull.Value) {
                quoteRecord.deliveryAddress2 = x[dataExport.getDataMappingFieldAlias("deliveryAddress2")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryAddress3") && x[dataExport.getDataMappingFieldAlias("deliveryAddress3")] != System.DBNull.Value) {
                quoteRecord.deliveryAddress3 = x[dataExport.getDataMappingFieldAlias("deliveryAddress3")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryCountry") && x[dataExport.getDataMappingFieldAlias("deliveryCountry")] != System.DBNull.Value) {
                quoteRecord.deliveryCountry = x[dataExport.getDataMappingFieldAlias("deliveryCountry")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryStateProvince") && x[dataExport.getDataMappingFieldAlias("deliveryStateProvince")] != System.DBNull.Value) {
                quoteRecord.deliveryStateProvince = x[dataExport.getDataMappingFieldAlias("deliveryStateProvince")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryContact") && x[dataExport.getDataMappingFieldAlias("deliveryContact")] != System.DBNull.Value) {
                quoteRecord.deliveryContact = x[dataExport.getDataMappingFieldAlias("deliveryContact")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryOrgName") && x[dataExport.getDataMappingFieldAlias("deliveryOrgName")] != System.DBNull.Value) {
                quoteRecord.deliveryOrgName = x[dataExport.getDataMappingFieldAlias("deliveryOrgName")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryCountryCodeISO2") && x[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO2")] != System.DBNull.Value) {
                quoteRecord.deliveryCountryCodeISO2 = x[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO2")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryCountryCodeISO3") && x[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO3")] != System.DBNull.Value) {
                quoteRecord.deliveryCountryCodeISO3 = x[dataExport.getDataMappingFieldAlias("deliveryCountryCodeISO3")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("deliveryPostcode") && x[dataExport.getDataMappingFieldAlias("deliveryPostcode")] != System.DBNull.Value) {
                quoteRecord.deliveryPostcode = x[dataExport.getDataMappingFieldAlias("deliveryPostcode")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("deliveryPurchaseOrderCode") && x[dataExport.getDataMappingFieldAlias("deliveryPurchaseOrderCode")] != System.DBNull.Value) {
                quoteRecord.deliveryPurchaseOrderCode = x[dataExport.getDataMappingFieldAlias("deliveryPurchaseOrderCode")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("billingContact") && x[dataExport.getDataMappingFieldAlias("billingContact")] != System.DBNull.Value) {
                quoteRecord.billingContact = x[dataExport.getDataMappingFieldAlias("billingContact")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("billingOrgName") && x[dataExport.getDataMappingFieldAlias("billingOrgName")] != System.DBNull.Value) {
                quoteRecord.billingOrgName = x[dataExport.getDataMappingFieldAlias("billingOrgName")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("billingCountryCodeISO2") && x[dataExport.getDataMappingFieldAlias("billingCountryCodeISO2")] != System.DBNull.Value) {
                quoteRecord.billingCountryCodeISO2 = x[dataExport.getDataMappingFieldAlias("billingCountryCodeISO2")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("billingCountryCodeISO3") && x[dataExport.getDataMappingFieldAlias("billingCountryCodeISO3")] != System.DBNull.Value) {
                quoteRecord.billingCountryCodeISO3 = x[dataExport.getDataMappingFieldAlias("billingCountryCodeISO3")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("billingPostcode") && x[dataExport.getDataMappingFieldAlias("billingPostcode")] != System.DBNull.Value) {
                quoteRecord.billingPostcode = x[dataExport.getDataMappingFieldAlias("billingPostcode")].ToString();
              }

              // expectedDeliveryDate is the only delivery date read for quotes; there is no
              // delivered-date field in this branch.
              if (dataExport.exportFieldMap.ContainsKey("expectedDeliveryDate") && x[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")] != System.DBNull.Value) {
                if (x[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")] is DateTime) {
                  TimeSpan elapsedSpan = Convert.ToDateTime(x[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")]) - unixRef;
                  quoteRecord.expectedDeliveryDate = (long)elapsedSpan.TotalMilliseconds;
                } else {
                  quoteRecord.expectedDeliveryDate = Convert.ToInt64(x[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")]);
                }
              }

              if (dataExport.exportFieldMap.ContainsKey("freightCarrierCode") && x[dataExport.getDataMappingFieldAlias("freightCarrierCode")] != System.DBNull.Value) {
                quoteRecord.freightCarrierCode = x[dataExport.getDataMappingFieldAlias("freightCarrierCode")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("freightCarrierName") && x[dataExport.getDataMappingFieldAlias("freightCarrierName")] != System.DBNull.Value) {
                quoteRecord.freightCarrierName = x[dataExport.getDataMappingFieldAlias("freightCarrierName")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("freightSystemRefCode") && x[dataExport.getDataMappingFieldAlias("freightSystemRefCode")] != System.DBNull.Value) {
                quoteRecord.freightSystemRefCode = x[dataExport.getDataMappingFieldAlias("freightSystemRefCode")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("freightCarrierConsignCode") && x[dataExport.getDataMappingFieldAlias("freightCarrierConsignCode")] != System.DBNull.Value) {
                quoteRecord.freightCarrierConsignCode = x[dataExport.getDataMappingFieldAlias("freightCarrierConsignCode")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("freightCarrierTrackingCode") && x[dataExport.getDataMappingFieldAlias("freightCarrierTrackingCode")] != System.DBNull.Value) {
                quoteRecord.freightCarrierTrackingCode = x[dataExport.getDataMappingFieldAlias("freightCarrierTrackingCode")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("freightCarrierServiceCode") && x[dataExport.getDataMappingFieldAlias("freightCarrierServiceCode")] != System.DBNull.Value) {
                quoteRecord.freightCarrierServiceCode = x[dataExport.getDataMappingFieldAlias("freightCarrierServiceCode")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("freightCarrierAccountCode") && x[dataExport.getDataMappingFieldAlias("freightCarrierAccountCode")] != System.DBNull.Value) {
                quoteRecord.freightCarrierAccountCode = x[dataExport.getDataMappingFieldAlias("freightCarrierAccountCode")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("description") && x[dataExport.getDataMappingFieldAlias("description")] != System.DBNull.Value) {
                quoteRecord.description = x[dataExport.getDataMappingFieldAlias("description")].ToString();
              }

              // expiryDate is specific to quotes and uses the same conversion as the other dates.
              if (dataExport.exportFieldMap.ContainsKey("expiryDate") && x[dataExport.getDataMappingFieldAlias("expiryDate")] != System.DBNull.Value) {
                if (x[dataExport.getDataMappingFieldAlias("expiryDate")] is DateTime) {
                  TimeSpan elapsedSpan = Convert.ToDateTime(x[dataExport.getDataMappingFieldAlias("expiryDate")]) - unixRef;
                  quoteRecord.expiryDate = (long)elapsedSpan.TotalMilliseconds;
                } else {
                  quoteRecord.expiryDate = Convert.ToInt64(x[dataExport.getDataMappingFieldAlias("expiryDate")]);
                }
              }

              if (dataExport.exportFieldMap.ContainsKey("language") && x[dataExport.getDataMappingFieldAlias("language")] != System.DBNull.Value) {
                quoteRecord.language = x[dataExport.getDataMappingFieldAlias("language")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("locationCode") && x[dataExport.getDataMappingFieldAlias("locationCode")] != System.DBNull.Value) {
                quoteRecord.locationCode = x[dataExport.getDataMappingFieldAlias("locationCode")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("keyLocationID") && x[dataExport.getDataMappingFieldAlias("keyLocationID")] != System.DBNull.Value) {
                quoteRecord.keyLocationID = x[dataExport.getDataMappingFieldAlias("keyLocationID")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("locationLabel") && x[dataExport.getDataMappingFieldAlias("locationLabel")] != System.DBNull.Value) {
                quoteRecord.locationLabel = x[dataExport.getDataMappingFieldAlias("locationLabel")].ToString();
              }
              if (dataExport.exportFieldMap.ContainsKey("locationType") && x[dataExport.getDataMappingFieldAlias("locationType")] != System.DBNull.Value) {
                quoteRecord.locationType = x[dataExport.getDataMappingFieldAlias("locationType")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("salesRepCode") && x[dataExport.getDataMappingFieldAlias("salesRepCode")] != System.DBNull.Value) {
                quoteRecord.salesRepCode = x[dataExport.getDataMappingFieldAlias("salesRepCode")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("salesRepName") && x[dataExport.getDataMappingFieldAlias("salesRepName")] != System.DBNull.Value) {
                quoteRecord.salesRepName = x[dataExport.getDataMappingFieldAlias("salesRepName")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("taxNumber") && x[dataExport.getDataMappingFieldAlias("taxNumber")] != System.DBNull.Value) {
                quoteRecord.taxNumber = x[dataExport.getDataMappingFieldAlias("taxNumber")].ToString();
              }

              // taxLabel is a text field that only quote records read; the other branches copy
              // taxNumber and taxRate but not a label.
              if (dataExport.exportFieldMap.ContainsKey("taxLabel") && x[dataExport.getDataMappingFieldAlias("taxLabel")] != System.DBNull.Value) {
                quoteRecord.taxLabel = x[dataExport.getDataMappingFieldAlias("taxLabel")].ToString();
              }

              if (dataExport.exportFieldMap.ContainsKey("taxRate") && x[dataExport.getDataMappingFieldAlias("taxRate")] != System.DBNull.Value) {
                quoteRecord.taxRate = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("taxRate")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalDiscountsExTax") && x[dataExport.getDataMappingFieldAlias("totalDiscountsExTax")] != System.DBNull.Value) {
                quoteRecord.totalDiscountsExTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalDiscountsExTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalDiscountsIncTax") && x[dataExport.getDataMappingFieldAlias("totalDiscountsIncTax")] != System.DBNull.Value) {
                quoteRecord.totalDiscountsIncTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalDiscountsIncTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalExTax") && x[dataExport.getDataMappingFieldAlias("totalExTax")] != System.DBNull.Value) {
                quoteRecord.totalExTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalExTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalExtraChargesExTax") && x[dataExport.getDataMappingFieldAlias("totalExtraChargesExTax")] != System.DBNull.Value) {
                quoteRecord.totalExtraChargesExTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalExtraChargesExTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalExtraChargesIncTax") && x[dataExport.getDataMappingFieldAlias("totalExtraChargesIncTax")] != System.DBNull.Value) {
                quoteRecord.totalExtraChargesIncTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalExtraChargesIncTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalFreightExTax") && x[dataExport.getDataMappingFieldAlias("totalFreightExTax")] != System.DBNull.Value) {
                quoteRecord.totalFreightExTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalFreightExTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalFreightIncTax") && x[dataExport.getDataMappingFieldAlias("totalFreightIncTax")] != System.DBNull.Value) {
                quoteRecord.totalFreightIncTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalFreightIncTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalIncTax") && x[dataExport.getDataMappingFieldAlias("totalIncTax")] != System.DBNull.Value) {
                quoteRecord.totalIncTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalIncTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalLeviesExTax") && x[dataExport.getDataMappingFieldAlias("totalLeviesExTax")] != System.DBNull.Value) {
                quoteRecord.totalLeviesExTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalLeviesExTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalLeviesIncTax") && x[dataExport.getDataMappingFieldAlias("totalLeviesIncTax")] != System.DBNull.Value) {
                quoteRecord.totalLeviesIncTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalLeviesIncTax")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalPaid") && x[dataExport.getDataMappingFieldAlias("totalPaid")] != System.DBNull.Value) {
                quoteRecord.totalPaid = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalPaid")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalQuantity") && x[dataExport.getDataMappingFieldAlias("totalQuantity")] != System.DBNull.Value) {
                quoteRecord.totalQuantity = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalQuantity")]);
              }

              if (dataExport.exportFieldMap.ContainsKey("totalTax") && x[dataExport.getDataMappingFieldAlias("totalTax")] != System.DBNull.Value) {
                quoteRecord.totalTax = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("totalTax")]);
              }

              // balance is copied when mapped; with the outstanding filter on, every returned
              // quote shows a value above zero.
              if (dataExport.exportFieldMap.ContainsKey("balance") && x[dataExport.getDataMappingFieldAlias("balance")] != System.DBNull.Value) {
                quoteRecord.balance = Convert.ToDecimal(x[dataExport.getDataMappingFieldAlias("balance")]);
              }

              // A quote is added only after all its fields are read.
              quoteRecords.Add(quoteRecord);
            }
            // Success bookkeeping for quotes, reached only after the read loop completes.
            searchConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
            successfulResult = true;
            returnResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, queryToExecute, DATA_SOURCE_INTERNAL_NAME);
          } catch (Exception ex) {
            // Unlike the other branches, the error detail here is only the exception text, without
            // the SQL that was run.
            Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
            returnResult.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
          }
          // Closed on both the success and data-error paths.
          dbConnection.Close();

        }
      } catch (Exception ex) {
        // Catches anything thrown outside the inner try blocks: the numeric-mapping checks, clause
        // building, the data source cast, connection string building and Open. It reports code 2
        // with a configuration-error status. Records stay unattached because successfulResult is
        // still false at that point.
        returnResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 2, ex.Message, DATA_SOURCE_INTERNAL_NAME);
        returnResult.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
      }

      // Only the branch that ran can have set successfulResult, and each case below repeats that
      // branch's recordType test, so exactly one case matches. The null check on the list is a
      // second guard on the same condition.
      if (successfulResult == true) {
        if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE && invoiceRecords != null) {
          returnResult.invoiceRecords = invoiceRecords.ToArray();
          // totalDataRecords is the number of rows on this page, not a total across pages. With "
          // LIMIT 40, 20" it is at most 20, and with no LIMIT it is every matching row.
          returnResult.totalDataRecords = returnResult.invoiceRecords.Length;
        }
        else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_TRANSACTION && transactionRecords != null) {
          returnResult.transactionRecords = transactionRecords.ToArray();
          returnResult.totalDataRecords = returnResult.transactionRecords.Length;
        }
        else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE && orderSaleRecords != null) {
          returnResult.orderSaleRecords = orderSaleRecords.ToArray();
          returnResult.totalDataRecords = returnResult.orderSaleRecords.Length;
        }
        else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER && backOrderRecords != null) {
          returnResult.backOrderRecords = backOrderRecords.ToArray();
          returnResult.totalDataRecords = returnResult.backOrderRecords.Length;
        }
        else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT && paymentRecords != null) {
          returnResult.paymentRecords = paymentRecords.ToArray();
          returnResult.totalDataRecords = returnResult.paymentRecords.Length;
        }
        else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT && creditRecords != null) {
          returnResult.creditRecords = creditRecords.ToArray();
          returnResult.totalDataRecords = returnResult.creditRecords.Length;
        }
        else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_QUOTE && quoteRecords != null) {
          returnResult.quoteRecords = quoteRecords.ToArray();
          returnResult.totalDataRecords = returnResult.quoteRecords.Length;
        }
        // configs carries the "dataFields" entry added by the branch that ran.
        returnResult.configs = searchConfigs;
        // The success status replaces the initial unknown-error value, whatever the record count,
        // including zero.
        returnResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
        // Replaces the message set inside the branch. This one passes dataExport.builtDataQuery,
        // the template before its tokens were replaced, as the detail.
        returnResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
      }

      //return the object results
      return returnResult;
    }

  }
}
