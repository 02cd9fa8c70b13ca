/*
 * Reads one customer account's enquiry records from delimited text files in a configured folder
 * and returns them in an ESDocumentCustomerAccountEnquiry. One static method branches on the
 * requested record type. Each branch lists the files that match the export's file pattern and
 * parses each one into a DataTable. It keeps rows whose mapped account column equals the requested
 * ID, filters them by key record IDs, date range or search text, and maps the remaining columns
 * onto typed records. Records from all files collect in one list per branch. They reach the
 * document only when at least one file was found and every file parsed and mapped without error.
 */
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using static ConnectorLibrary.Adaptor;
using System.Web;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeCSV
    {
        /// <summary>
        /// Returns a document whose resultStatus reports the outcome, so callers must check it
        /// rather than expect an exception. recordType selects one of seven branches; any other
        /// value leaves successfulResult false, so the starting error document comes back
        /// unchanged. outstandingRecords is compared against the exact lowercase text "true".
        /// keyRecordIDs is a comma-separated list whose entries are URL-decoded before matching.
        /// beginDate and endDate are passed unchanged to checkAccountEnquiryRecordDateClause.
        /// searchType is compared against fixed words such as "referenceRecordID", "orderID" and
        /// "customerReference".
        /// </summary>
        public static ESDocumentCustomerAccountEnquiry getCustomerAccountEnquiryRecords(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string keyCustomerAccountID, string recordType, long beginDate, long endDate, int pageNumber, int numberOfRecords, string outstandingRecords, string searchString, string keyRecordIDs, string searchType)
        {
            // The document starts as an unknown error with message code 5. Any path that never
            // sets its own status returns this error rather than an empty success. That includes
            // an unrecognised record type, or a folder where no file matches the pattern. Every
            // later branch either overwrites the message and status with its own outcome or leaves
            // this starting state in place.
            ESDocumentCustomerAccountEnquiry results = new ESDocumentCustomerAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 5, ""));

            // Set to true after each file's rows are all processed, and back to false by any
            // failure. Only its value after the branch finishes decides whether the collected list
            // is copied onto the document. A failure in a later file therefore discards records
            // already gathered from earlier files.
            bool successfulResult = false;
            // Holds one entry, "dataFields", written after each successfully processed file. It is
            // attached to the document as configs only on the success path at the end. On failure
            // the document keeps whatever configs it had from construction.
            Dictionary<string, string> dataConfigs = new Dictionary<string, string>();
            // Maps header names to column indexes. It is rebuilt from each file's own header row,
            // so rows are read using that file's column positions even when files order their
            // columns differently. Lookups use the mapped source field name trimmed and
            // upper-cased, so the map is expected to use keys in that form.
            Dictionary<string, int> dataColumns = new Dictionary<string, int>();

            // INVOICE
            List<ESDRecordCustomerAccountEnquiryInvoice> invoiceRecordList = null;
            // Reassigned to a new object for every matching row before that row is added to the
            // list. Each list entry is therefore a distinct record, even though this variable
            // lives outside the loop. Rows rejected by a filter leave a half-filled object here
            // that is simply replaced on the next match.
            ESDRecordCustomerAccountEnquiryInvoice invoiceRecord = null;

            // ORDER SALE
            List<ESDRecordCustomerAccountEnquiryOrderSale> orderSaleRecordList = null;
            // Used the same way as the invoice record: a fresh object per matching row in the
            // order sale branch. Its list stays null unless that branch runs, and the final copy
            // step relies on that null to skip it.
            ESDRecordCustomerAccountEnquiryOrderSale orderSaleRecord = null;

            // TRANSACTION
            List<ESDRecordCustomerAccountEnquiryTransaction> transactionRecordList = null;
            // Transaction record holder for the transaction branch. That branch applies fewer
            // filters than the others, so more rows reach the point where this object is added to
            // its list.
            ESDRecordCustomerAccountEnquiryTransaction transactionRecord = null;

            // BACK ORDER
            List<ESDRecordCustomerAccountEnquiryBackOrder> backOrderRecordList = null;
            // Back order record holder. Like the others, its list is created only inside its own
            // branch, so the null check in the final copy step tells the branches apart.
            ESDRecordCustomerAccountEnquiryBackOrder backOrderRecord = null;

            // PAYMENT
            List<ESDRecordCustomerAccountEnquiryPayment> paymentRecordList = null;
            // Payment record holder. The payment branch fills only a small set of fields before
            // adding the record, so unmapped properties keep whatever the record's constructor
            // gives them.
            ESDRecordCustomerAccountEnquiryPayment paymentRecord = null;

            // CREDIT
            List<ESDRecordCustomerAccountEnquiryCredit> creditRecordList = null;
            // Credit record holder. The credit branch reads an appliedAmount but no balance, so
            // the outstanding-records filter never removes credit rows.
            ESDRecordCustomerAccountEnquiryCredit creditRecord = null;

            // QUOTE
            List<ESDRecordCustomerAccountEnquiryQuote> quoteRecordList = null;
            // Quote record holder, filled by the last branch. It reads expiryDate and taxLabel,
            // which the invoice and order branches do not read.
            ESDRecordCustomerAccountEnquiryQuote quoteRecord = null;

            // This outer try catches anything thrown outside a branch's inner per-file try.
            // Examples are the cast of the data source, listing the folder, parsing a file, or
            // building the column map. The catch at the bottom reports all of these as incorrect
            // configuration, not as processing errors.
            try
            {
                if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE)
                {
                    // The cast throws InvalidCastException if the export's data source is not a
                    // CSV source. That exception escapes to the outer catch, which returns an
                    // incorrect-configuration status.
                    AdaptorDataSourceCSV dataSource = (AdaptorDataSourceCSV)dataExport.adaptorDataSource;

                    // The list is created before the folder check. It is therefore non-null
                    // whenever this branch ran, even if no file was found. The final copy step
                    // tests both the record type and this non-null list.
                    invoiceRecordList = new List<ESDRecordCustomerAccountEnquiryInvoice>();

                    // The folder is checked before listing files. A missing folder produces an
                    // incorrect-configuration status instead of a DirectoryNotFoundException from
                    // Directory.GetFiles.
                    if (Directory.Exists(dataSource.folderLocation))
                    {
                        // sourceFileLocation is used as a search pattern, not a path. With the
                        // two-argument overload, Directory.GetFiles searches only the top folder.
                        // For example, "inv*.csv" matches inv_jan.csv and inv_feb.csv, but not
                        // files in subfolders. Returned order is not guaranteed. An empty result
                        // skips the loop, leaving the starting unknown-error status.
                        var csvFiles = Directory.GetFiles(dataSource.folderLocation, dataExport.sourceFileLocation);

                        // Files are processed one after another into the same list, so matches
                        // from every file are combined. The first parse or processing failure
                        // breaks out of this loop, and remaining files are not read.
                        foreach (var csvFile in csvFiles)
                        {
                            // Each delimiter setting passes through replaceControlChars before
                            // parsing. On success the parser yields the header names in columnData
                            // and the rows in tableData. A false return sends control to the else
                            // branch, which records a processing error and stops processing
                            // further files.
                            if (UtilsDataParserTextFile.tryParseTextFile(csvFile, replaceControlChars(dataSource.dataRowDelimiter), replaceControlChars(dataSource.dataFieldDelimiter), replaceControlChars(dataSource.dataFieldEnclosingCharacter), replaceControlChars(dataSource.dataFieldEscapingCharacter), true, new string[] { }, out string[] columnData, out DataTable tableData, out string responseMessage))
                            {
                                // The column map is replaced with this file's header layout before
                                // any of its rows are read. Keeping the previous file's map would
                                // read cells from the wrong positions.
                                dataColumns = getDataColumns(columnData);

                                // This inner try covers row processing for this one file. A
                                // failure here, such as a lookup or conversion error inside a
                                // helper, records a processing error and stops the file loop.
                                // Records already added to the list are not removed, but they are
                                // not returned either.
                                try
                                {
                                    // Every row of the parsed table is examined. Rows for other
                                    // accounts are skipped by the equality check below, so the
                                    // whole file is scanned for one account.
                                    foreach (DataRow dataRow in tableData.Rows)
                                    {
                                        // Rows whose mapped account column holds no data are
                                        // skipped before the direct lookup below. That lookup
                                        // indexes the column map without its own guard.
                                        if (doesDataRowContainsFieldData("keyCustomerAccountID", dataExport, dataColumns, dataRow))
                                        {
                                            // Finds the account cell by trimming and upper-casing
                                            // the mapped source name. For example, a mapping of "
                                            // CustAcc " becomes "CUSTACC", which gives its column
                                            // index in the map. That index picks the cell, whose
                                            // text comes from ToString.
                                            string value = dataRow[dataColumns[dataExport.getDataMappingSourceField("keyCustomerAccountID").Trim().ToUpper()]].ToString();

                                            // Plain string equality is ordinal and case-sensitive,
                                            // and the cell is not trimmed. So "c100" or "C100 " in
                                            // the file does not match a requested "C100".
                                            if (keyCustomerAccountID == value)
                                            {
                                                // Only the fields that the filters need are read
                                                // first. The other mapped fields are read after the
                                                // row passes, which avoids reading about fifty
                                                // columns for rows that are then thrown away.
                                                invoiceRecord = new ESDRecordCustomerAccountEnquiryInvoice();

                                                // Taken from the parameter rather than re-read from
                                                // the cell. The equality check has just shown the
                                                // two are the same text.
                                                invoiceRecord.keyCustomerAccountID = keyCustomerAccountID;
                                                // getDataSourceFieldLong receives two fallbacks:
                                                // zero, and the current UTC time as a Windows file
                                                // time (100-nanosecond ticks since 1601). Which one
                                                // is used for an absent or unreadable value is
                                                // decided inside the helper. This date feeds the
                                                // date-range check when no key IDs or search text
                                                // are given.
                                                invoiceRecord.invoiceDate = getDataSourceFieldLong("invoiceDate", dataExport, dataColumns, dataRow, 0L, DateTime.UtcNow.ToFileTimeUtc());
                                                // referenceNumber and referenceType are read now
                                                // because the "orderID" search type compares both of
                                                // them.
                                                invoiceRecord.referenceNumber = getDataSourceFieldString("referenceNumber", dataExport, dataColumns, dataRow, "");
                                                // invoiceID is the field matched by the
                                                // "referenceRecordID" search type and by the default
                                                // substring search.
                                                invoiceRecord.invoiceID = getDataSourceFieldString("invoiceID", dataExport, dataColumns, dataRow, "");
                                                invoiceRecord.referenceType = getDataSourceFieldString("referenceType", dataExport, dataColumns, dataRow, "");
                                                // keyInvoiceID is the identifier compared against
                                                // each entry of keyRecordIDs.
                                                invoiceRecord.keyInvoiceID = getDataSourceFieldString("keyInvoiceID", dataExport, dataColumns, dataRow, "");
                                                // Read early for the "customerReference" search
                                                // type. It is read again with the other fields after
                                                // filtering, with the same helper and arguments.
                                                invoiceRecord.customerReference = getDataSourceFieldString("customerReference", dataExport, dataColumns, dataRow, "");

                                                // Filters are applied in a fixed order of
                                                // precedence. A non-blank keyRecordIDs list
                                                // overrides both the date range and the search text.
                                                // Without key IDs, a blank search string selects the
                                                // date range. Otherwise the search text is used and
                                                // the dates are ignored.
                                                if (!string.IsNullOrWhiteSpace(keyRecordIDs))
                                                {
                                                    // The list is split on raw commas before decoding,
                                                    // so an encoded comma survives inside one entry. For
                                                    // example, "INV%2C7,INV8" splits into "INV%2C7" and
                                                    // "INV8". The first entry then decodes to "INV,7".
                                                    // Entries are not trimmed, so "INV8, INV9" yields "
                                                    // INV9", which never equals "INV9".
                                                    string[] keyRecordIDList = keyRecordIDs.Split(',');

                                                    // Cleared for each row, so a match found for one row
                                                    // does not carry over to the next.
                                                    bool found = false;

                                                    foreach (string keyRecordID in keyRecordIDList)
                                                    {
                                                        // HttpUtility.UrlDecode turns percent escapes into
                                                        // characters and a plus sign into a space. For
                                                        // example, "A+B%2FC" becomes "A B/C". Callers must
                                                        // encode any literal plus sign in a key ID as "%2B",
                                                        // or it will not match.
                                                        string checkForKeyRecordID = HttpUtility.UrlDecode(keyRecordID);

                                                        // Exact, case-sensitive comparison, stopping at the
                                                        // first hit. An empty entry, such as the middle of
                                                        // "K1,,K2", equals a record whose keyInvoiceID is
                                                        // empty. Such records are therefore kept.
                                                        if (invoiceRecord.keyInvoiceID == checkForKeyRecordID)
                                                        {
                                                            found = true;
                                                            break;
                                                        }
                                                    }

                                                    // A row whose key ID is not in the list is dropped.
                                                    // None of the remaining fields are read for it.
                                                    if (found == false)
                                                    {
                                                        // BECAUSE ONLY RECORDS THAT MATCH OUR REQUEST ARE REQUIRED, WE DO NOT ADD UNWATED RECORDS TO THE RETURN SET
                                                        continue;
                                                    }
                                                }
                                                else if (string.IsNullOrWhiteSpace(searchString))
                                                {
                                                    // Used only when neither key IDs nor search text
                                                    // were given. A false result from the shared date
                                                    // helper drops the row. The comparison uses the
                                                    // invoiceDate read above, which may be a helper
                                                    // fallback if the column was empty.
                                                    if (checkAccountEnquiryRecordDateClause(beginDate, endDate, invoiceRecord.invoiceDate) == false)
                                                    {
                                                        // BECAUSE ONLY RECORDS THAT MATCH OUR REQUEST ARE REQUIRED, WE DO NOT ADD UNWATED RECORDS TO THE RETURN SET
                                                        continue;
                                                    }
                                                }
                                                else
                                                {
                                                    // Each search type compares text exactly and
                                                    // case-sensitively. Three names are recognised here:
                                                    // "referenceRecordID", "orderID" and
                                                    // "customerReference". Any other or blank searchType
                                                    // falls through to a substring test of invoiceID.
                                                    // For example, search text "10" keeps invoice
                                                    // "INV1045" and drops "INV2201".
                                                    if (!string.IsNullOrWhiteSpace(searchType) && searchType == "referenceRecordID")
                                                    {
                                                        // "referenceRecordID" needs the whole invoiceID to
                                                        // equal the search text. So "INV10" does not match
                                                        // "INV1045".
                                                        if (invoiceRecord.invoiceID != searchString)
                                                        {
                                                            // BECAUSE ONLY RECORDS THAT MATCH OUR REQUEST ARE REQUIRED, WE DO NOT ADD UNWATED RECORDS TO THE RETURN SET
                                                            continue;
                                                        }
                                                    }
                                                    else if (!string.IsNullOrWhiteSpace(searchType) && searchType == "orderID")
                                                    {
                                                        // "orderID" keeps an invoice only when its
                                                        // referenceNumber equals the search text and its
                                                        // referenceType equals the order-sale line type
                                                        // constant. An invoice with the right number but
                                                        // another reference type is dropped.
                                                        if (invoiceRecord.referenceNumber != searchString || invoiceRecord.referenceType != ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE)
                                                        {
                                                            // BECAUSE ONLY RECORDS THAT MATCH OUR REQUEST ARE REQUIRED, WE DO NOT ADD UNWATED RECORDS TO THE RETURN SET
                                                            continue;
                                                        }
                                                    }
                                                    else if (!string.IsNullOrWhiteSpace(searchType) && searchType == "customerReference")
                                                    {
                                                        // "customerReference" needs an exact match on the
                                                        // customer reference read above. Partial text such
                                                        // as "PO-12" does not match "PO-1234".
                                                        if (invoiceRecord.customerReference != searchString)
                                                        {
                                                            // BECAUSE ONLY RECORDS THAT MATCH OUR REQUEST ARE REQUIRED, WE DO NOT ADD UNWATED RECORDS TO THE RETURN SET
                                                            continue;
                                                        }
                                                    }
                                                    else if (!string.IsNullOrWhiteSpace(searchString) && !invoiceRecord.invoiceID.Contains(searchString))
                                                    {
                                                        // BECAUSE ONLY RECORDS THAT MATCH OUR REQUEST ARE REQUIRED, WE DO NOT ADD UNWATED RECORDS TO THE RETURN SET
                                                        continue;
                                                    }
                                                }

                                                // Balance is read only after the ID, date and search
                                                // filters pass. Both fallbacks are zero, so a
                                                // balance the helper cannot supply counts as zero
                                                // for the outstanding test below.
                                                invoiceRecord.balance = getDataSourceFieldDecimal("balance", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);

                                                // Applies only when outstandingRecords is exactly
                                                // "true"; "True" or "1" keep all rows. Decimal
                                                // equality ignores scale, so 0.0000 equals 0 and
                                                // such rows are dropped. Negative balances such as
                                                // -12.50 are not zero and are kept.
                                                if (outstandingRecords == "true" && invoiceRecord.balance == 0) // ONLY WANT OUTSTANDINT RECORDS (which are non equal to zero values)
                                                {
                                                    // BECAUSE ONLY RECORDS THAT MATCH OUR REQUEST ARE REQUIRED, WE DO NOT ADD UNWATED RECORDS TO THE RETURN SET
                                                    continue;
                                                }

                                                // The rest of the invoice is mapped only for rows
                                                // that passed every filter. Each helper call looks
                                                // up its mapped column in the current file's column
                                                // map.
                                                invoiceRecord.referenceKeyID = getDataSourceFieldString("referenceKeyID", dataExport, dataColumns, dataRow, "");
                                                invoiceRecord.customerAccountCode = getDataSourceFieldString("customerAccountCode", dataExport, dataColumns, dataRow, "");
                                                // The invoice date is read a second time with the
                                                // same helper and fallbacks, replacing the value
                                                // used by the date filter.
                                                invoiceRecord.invoiceDate = getDataSourceFieldLong("invoiceDate", dataExport, dataColumns, dataRow, 0L, DateTime.UtcNow.ToFileTimeUtc());
                                                invoiceRecord.invoiceNumber = getDataSourceFieldString("invoiceNumber", dataExport, dataColumns, dataRow, "");
                                                invoiceRecord.billingAddress1 = getDataSourceFieldString("billingAddress1", dataExport, dataColumns, dataRow, "");
                                                invoiceRecord.billingAddress2 = getDataSourceFieldString("billingAddress2", dataExport, dataColumns, dataRow, "");
                                                invoiceRecord.billingAddress3 = getDataSourceFieldString("billingAddress3", dataExport, dataColumns, dataRow, "");
                                                invoiceRecord.billingCountry = getDataSourceFieldString("billingCountry", dataExport, dataColumns, dataRow, "");
                                                invoiceRecord.billingStateProvince = getDataSourceFieldString("billingStateProvince", dataExport, dataColumns, dataRow, "");
                                                invoiceRecord.comment = getDataSourceFieldString("comment", dataExport, dataColumns, dataRow, "");
                                                // creationDate uses the same pair of fallbacks as
                                                // the other dates: zero or the current UTC file
                                                // time.
                                                invoiceRecord.creationDate = getDataSourceFieldLong("creationDate", dataExport, dataColumns, dataRow, 0L, DateTime.UtcNow.ToFileTimeUtc());
                                                // Text fields fall back to an empty string when the
                                                // helper has no value. The record therefore gets
                                                // empty text rather than whatever its constructor
                                                // set.
                                                invoiceRecord.currencyCode = getDataSourceFieldString("currencyCode", dataExport, dataColumns, dataRow, "");
                                                // customerReference is read again here, after its
                                                // first read for the search filter.
                                                invoiceRecord.customerReference = getDataSourceFieldString("customerReference", dataExport, dataColumns, dataRow, "");
                                                invoiceRecord.deliveryAddress1 = getDataSourceFieldString("deliveryAddress1", dataExport, dataColumns, dataRow, "");
                                                invoiceRecord.deliveryAddress2 = getDataSourceFieldString("deliveryAddress2", dataExport, dataColumns, dataRow, "");
                                                invoiceRecord.deliveryAddress3 = getDataSourceFieldString("deliveryAddress3", dataExport, dataColumns, dataRow, "");
                                                invoiceRecord.deliveryCountry = getDataSourceFieldString("deliveryCountry", dataExport, dataColumns, dataRow, "");
                                                invoiceRecord.deliveryStateProvince = getDataSourceFieldString("deliveryStateProvince", dataExport, dataColumns, dataRow, "");
                                                invoiceRecord.deliveryPurchaseOrderCode = getDataSourceFieldString("deliveryPurchaseOrderCode", dataExport, dataColumns, dataRow, "");
                                                invoiceRecord.description = getDataSourceFieldString("description", dataExport, dataColumns, dataRow, "");
                                                // dueDate is read with the same helper and fallbacks
                                                // as invoiceDate. A blank due date may therefore
                                                // become either zero or the time of the request,
                                                // depending on the helper.
                                                invoiceRecord.dueDate = getDataSourceFieldLong("dueDate", dataExport, dataColumns, dataRow, 0L, DateTime.UtcNow.ToFileTimeUtc());
                                                invoiceRecord.language = getDataSourceFieldString("language", dataExport, dataColumns, dataRow, "");
                                                invoiceRecord.locationCode = getDataSourceFieldString("locationCode", dataExport, dataColumns, dataRow, "");
                                                invoiceRecord.keyLocationID = getDataSourceFieldString("keyLocationID", dataExport, dataColumns, dataRow, "");
                                                invoiceRecord.locationLabel = getDataSourceFieldString("locationLabel", dataExport, dataColumns, dataRow, "");
                                                invoiceRecord.locationType = getDataSourceFieldString("locationType", dataExport, dataColumns, dataRow, "");
                                                invoiceRecord.salesRepCode = getDataSourceFieldString("salesRepCode", dataExport, dataColumns, dataRow, "");
                                                invoiceRecord.salesRepName = getDataSourceFieldString("salesRepName", dataExport, dataColumns, dataRow, "");
                                                invoiceRecord.taxNumber = getDataSourceFieldString("taxNumber", dataExport, dataColumns, dataRow, "");
                                                // Monetary and rate fields use 0.0000m as both
                                                // fallbacks. The four-decimal scale carries into the
                                                // value's text form, so a missing total prints as
                                                // "0.0000".
                                                invoiceRecord.taxRate = getDataSourceFieldDecimal("taxRate", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                invoiceRecord.totalDiscountsExTax = getDataSourceFieldDecimal("totalDiscountsExTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                invoiceRecord.totalDiscountsIncTax = getDataSourceFieldDecimal("totalDiscountsIncTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                invoiceRecord.totalExTax = getDataSourceFieldDecimal("totalExTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                invoiceRecord.totalExtraChargesExTax = getDataSourceFieldDecimal("totalExtraChargesExTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                invoiceRecord.totalExtraChargesIncTax = getDataSourceFieldDecimal("totalExtraChargesIncTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                invoiceRecord.totalFreightExTax = getDataSourceFieldDecimal("totalFreightExTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                invoiceRecord.totalFreightIncTax = getDataSourceFieldDecimal("totalFreightIncTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                invoiceRecord.totalIncTax = getDataSourceFieldDecimal("totalIncTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                invoiceRecord.totalLeviesExTax = getDataSourceFieldDecimal("totalLeviesExTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                invoiceRecord.totalLeviesIncTax = getDataSourceFieldDecimal("totalLeviesIncTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                invoiceRecord.totalPaid = getDataSourceFieldDecimal("totalPaid", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                // totalQuantity falls back to 0m rather than
                                                // 0.0000m. The two are numerically equal, but a
                                                // missing quantity formats as "0" instead of
                                                // "0.0000".
                                                invoiceRecord.totalQuantity = getDataSourceFieldDecimal("totalQuantity", dataExport, dataColumns, dataRow, 0m, 0m);
                                                invoiceRecord.totalTax = getDataSourceFieldDecimal("totalTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                // The delivery and billing contact, organisation,
                                                // country code and postcode fields come after the
                                                // totals. Their order does not matter, because each
                                                // helper call reads only its own mapped column.
                                                invoiceRecord.deliveryContact = getDataSourceFieldString("deliveryContact", dataExport, dataColumns, dataRow, "");
                                                invoiceRecord.deliveryOrgName = getDataSourceFieldString("deliveryOrgName", dataExport, dataColumns, dataRow, "");
                                                invoiceRecord.deliveryCountryCodeISO2 = getDataSourceFieldString("deliveryCountryCodeISO2", dataExport, dataColumns, dataRow, "");
                                                invoiceRecord.deliveryCountryCodeISO3 = getDataSourceFieldString("deliveryCountryCodeISO3", dataExport, dataColumns, dataRow, "");
                                                invoiceRecord.deliveryPostcode = getDataSourceFieldString("deliveryPostcode", dataExport, dataColumns, dataRow, "");
                                                invoiceRecord.billingContact = getDataSourceFieldString("billingContact", dataExport, dataColumns, dataRow, "");
                                                invoiceRecord.billingOrgName = getDataSourceFieldString("billingOrgName", dataExport, dataColumns, dataRow, "");
                                                invoiceRecord.billingCountryCodeISO2 = getDataSourceFieldString("billingCountryCodeISO2", dataExport, dataColumns, dataRow, "");
                                                invoiceRecord.billingCountryCodeISO3 = getDataSourceFieldString("billingCountryCodeISO3", dataExport, dataColumns, dataRow, "");
                                                invoiceRecord.billingPostcode = getDataSourceFieldString("billingPostcode", dataExport, dataColumns, dataRow, "");
                                                // The expected and delivered dates use the same
                                                // fallback pair as the other dates. A blank
                                                // delivered date is not kept as blank.
                                                invoiceRecord.expectedDeliveryDate = getDataSourceFieldLong("expectedDeliveryDate", dataExport, dataColumns, dataRow, 0L, DateTime.UtcNow.ToFileTimeUtc());
                                                invoiceRecord.deliveredDate = getDataSourceFieldLong("deliveredDate", dataExport, dataColumns, dataRow, 0L, DateTime.UtcNow.ToFileTimeUtc());
                                                // Freight carrier details are plain text fields. An
                                                // unmapped or empty column leaves each one as an
                                                // empty string.
                                                invoiceRecord.freightCarrierCode = getDataSourceFieldString("freightCarrierCode", dataExport, dataColumns, dataRow, "");
                                                invoiceRecord.freightCarrierName = getDataSourceFieldString("freightCarrierName", dataExport, dataColumns, dataRow, "");
                                                invoiceRecord.freightSystemRefCode = getDataSourceFieldString("freightSystemRefCode", dataExport, dataColumns, dataRow, "");
                                                invoiceRecord.freightCarrierConsignCode = getDataSourceFieldString("freightCarrierConsignCode", dataExport, dataColumns, dataRow, "");
                                                invoiceRecord.freightCarrierTrackingCode = getDataSourceFieldString("freightCarrierTrackingCode", dataExport, dataColumns, dataRow, "");
                                                invoiceRecord.freightCarrierServiceCode = getDataSourceFieldString("freightCarrierServiceCode", dataExport, dataColumns, dataRow, "");
                                                invoiceRecord.freightCarrierAccountCode = getDataSourceFieldString("freightCarrierAccountCode", dataExport, dataColumns, dataRow, "");

                                                // Added only after all filters pass. The list keeps
                                                // file order, and within each file it keeps row
                                                // order.
                                                invoiceRecordList.Add(invoiceRecord);
                                            }
                                        }
                                    }

                                    // The field list comes from the export's field map, not from
                                    // the file headers. It is rewritten with the same value after
                                    // each file, so the last successful file leaves the entry in
                                    // place.
                                    dataConfigs["dataFields"] = generateColumnList(dataExport.exportFieldMap);

                                    // Marks this file as done. A later file that fails resets the
                                    // flag and stops the loop.
                                    successfulResult = true;

                                    // Message code 1 is paired with the built query text on the
                                    // success path. The final block after the loop writes the same
                                    // message again.
                                    results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                                }
                                catch (Exception e)
                                {
                                    // Message code 4 carries the exception text, and the status
                                    // becomes a processing error. The break skips any remaining
                                    // files. Records already added stay in the list, but the false
                                    // flag keeps them off the document.
                                    results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                                    results.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                    successfulResult = false;
                                    break;
                                }
                            }
                            else
                            {
                                // A file that cannot be parsed stops all further files. Its full
                                // path goes into the message, under the same processing-error
                                // status as a row failure.
                                results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, "Could not parse the CSV file that was located at: " + csvFile + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                                results.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                successfulResult = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Message code 2 and the incorrect-configuration status mark a missing
                        // folder. The loop never runs, and the list stays empty but non-null.
                        results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 2, "The CSV folder directory could not be found, directory: " + dataExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                        results.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                        successfulResult = false;
                    }
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE)
                {
                    // The order sale branch is selected by the line-type constant
                    // RECORD_LINE_TYPE_ORDER_SALE, not a record-type constant. The final copy step
                    // tests the same constant, so the two checks must match or the records are
                    // never attached.
                    AdaptorDataSourceCSV dataSource = (AdaptorDataSourceCSV)dataExport.adaptorDataSource;

                    // Like the other branches, the list is created before the folder check so that
                    // the final copy step sees it as non-null.
                    orderSaleRecordList = new List<ESDRecordCustomerAccountEnquiryOrderSale>();

                    // A missing folder gives the same incorrect-configuration result as in the
                    // invoice branch.
                    if (Directory.Exists(dataSource.folderLocation))
                    {
                        // The file pattern is applied in the same way: top folder only, and
                        // wildcards such as "orders*.csv" select several files whose records are
                        // combined.
                        var csvFiles = Directory.GetFiles(dataSource.folderLocation, dataExport.sourceFileLocation);

                        foreach (var csvFile in csvFiles)
                        {
                            // Parsing uses the same delimiter settings after replaceControlChars.
                            // A false return records a processing error and stops the file loop.
                            if (UtilsDataParserTextFile.tryParseTextFile(csvFile, replaceControlChars(dataSource.dataRowDelimiter), replaceControlChars(dataSource.dataFieldDelimiter), replaceControlChars(dataSource.dataFieldEnclosingCharacter), replaceControlChars(dataSource.dataFieldEscapingCharacter), true, new string[] { }, out string[] columnData, out DataTable tableData, out string responseMessage))
                            {
                                // The column map is rebuilt from this file's header before its
                                // rows are read.
                                dataColumns = getDataColumns(columnData);

                                // Row processing failures in this file are caught below. They end
                                // the whole request with a processing error.
                                try
                                {
                                    foreach (DataRow dataRow in tableData.Rows)
                                    {
                                        // Rows without account data are skipped before the direct
                                        // column lookup.
                                        if (doesDataRowContainsFieldData("keyCustomerAccountID", dataExport, dataColumns, dataRow))
                                        {
                                            // The mapped account column is looked up by its
                                            // trimmed, upper-cased source name, as in the invoice
                                            // branch.
                                            string value = dataRow[dataColumns[dataExport.getDataMappingSourceField("keyCustomerAccountID").Trim().ToUpper()]].ToString();

                                            // Exact, case-sensitive match on the untrimmed cell
                                            // text.
                                            if (keyCustomerAccountID == value)
                                            {
                                                // Only the fields the filters need are read first.
                                                // The remaining fields are read after the row
                                                // passes.
                                                orderSaleRecord = new ESDRecordCustomerAccountEnquiryOrderSale();

                                                orderSaleRecord.keyCustomerAccountID = keyCustomerAccountID;
                                                // orderDate feeds the date-range check. Its
                                                // fallbacks are zero or the current UTC file time,
                                                // chosen inside the helper.
                                                orderSaleRecord.orderDate = getDataSourceFieldLong("orderDate", dataExport, dataColumns, dataRow, 0L, DateTime.UtcNow.ToFileTimeUtc());
                                                orderSaleRecord.referenceNumber = getDataSourceFieldString("referenceNumber", dataExport, dataColumns, dataRow, "");
                                                // orderID is the field used by the
                                                // "referenceRecordID" exact match and by the default
                                                // substring search.
                                                orderSaleRecord.orderID = getDataSourceFieldString("orderID", dataExport, dataColumns, dataRow, "");
                                                orderSaleRecord.referenceType = getDataSourceFieldString("referenceType", dataExport, dataColumns, dataRow, "");
                                                // keyOrderSaleID is the identifier matched against
                                                // the decoded keyRecordIDs entries.
                                                orderSaleRecord.keyOrderSaleID = getDataSourceFieldString("keyOrderSaleID", dataExport, dataColumns, dataRow, "");

                                                // Key IDs, if given, take precedence over both the
                                                // date range and the search text, as in the invoice
                                                // branch.
                                                if (!string.IsNullOrWhiteSpace(keyRecordIDs))
                                                {
                                                    // Splits on raw commas, so an encoded comma such as
                                                    // "%2C" stays inside its entry until decoding.
                                                    string[] keyRecordIDList = keyRecordIDs.Split(',');

                                                    bool found = false;

                                                    foreach (string keyRecordID in keyRecordIDList)
                                                    {
                                                        // Each entry is URL-decoded before comparison. For
                                                        // example, "SO%20100" becomes "SO 100" and matches
                                                        // an order key with a space.
                                                        string checkForKeyRecordID = HttpUtility.UrlDecode(keyRecordID);

                                                        // Exact, case-sensitive comparison. The first match
                                                        // ends the scan.
                                                        if (orderSaleRecord.keyOrderSaleID == checkForKeyRecordID)
                                                        {
                                                            found = true;
                                                            break;
                                                        }
                                                    }

                                                    // A row whose order key is not listed is dropped
                                                    // before its other fields are read.
                                                    if (found == false)
                                                    {
                                                        // BECAUSE ONLY RECORDS THAT MATCH OUR REQUEST ARE REQUIRED, WE DO NOT ADD UNWATED RECORDS TO THE RETURN SET
                                                        continue;
                                                    }
                                                }
                                                else if (string.IsNullOrWhiteSpace(searchString))
                                                {
                                                    // The date range applies only when no key IDs and no
                                                    // search text were given.
                                                    if (checkAccountEnquiryRecordDateClause(beginDate, endDate, orderSaleRecord.orderDate) == false)
                                                    {
                                                        // BECAUSE ONLY RECORDS THAT MATCH OUR REQUEST ARE REQUIRED, WE DO NOT ADD UNWATED RECORDS TO THE RETURN SET
                                                        continue;
                                                    }
                                                }
                                                else
                                                {
                                                    // The order sale branch recognises two search types.
                                                    // A searchType of "customerReference" is not handled
                                                    // here, so it falls through to the substring test on
                                                    // orderID.
                                                    if (!string.IsNullOrWhiteSpace(searchType) && searchType == "referenceRecordID")
                                                    {
                                                        // "referenceRecordID" requires the whole orderID to
                                                        // equal the search text.
                                                        if (orderSaleRecord.orderID != searchString)
                                                        {
                                                            // BECAUSE ONLY RECORDS THAT MATCH OUR REQUEST ARE REQUIRED, WE DO NOT ADD UNWATED RECORDS TO THE RETURN SET
                                                            continue;
                                                        }
                                                    }
                                                    else if (!string.IsNullOrWhiteSpace(searchType) && searchType == "orderID")
                                                    {
                                                        // "orderID" compares referenceNumber with the search
                                                        // text and requires the reference type to equal the
                                                        // order-sale line type constant.
                                                        if (orderSaleRecord.referenceNumber != searchString || orderSaleRecord.referenceType != ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE)
                                                        {
                                                            // BECAUSE ONLY RECORDS THAT MATCH OUR REQUEST ARE REQUIRED, WE DO NOT ADD UNWATED RECORDS TO THE RETURN SET
                                                            continue;
                                                        }
                                                    }
                                                    else if (!string.IsNullOrWhiteSpace(searchString) && !orderSaleRecord.orderID.Contains(searchString))
                                                    {
                                                        // BECAUSE ONLY RECORDS THAT MATCH OUR REQUEST ARE REQUIRED, WE DO NOT ADD UNWATED RECORDS TO THE RETURN SET
                                                        continue;
                                                    }
                                                }

                                                // The balance is read after the search filters. A
                                                // balance the helper cannot supply becomes zero.
                                                orderSaleRecord.balance = getDataSourceFieldDecimal("balance", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);

                                                // With outstandingRecords "true", orders whose
                                                // balance is zero, such as 0.00 or 0.0000, are
                                                // dropped. Non-zero balances of either sign are
                                                // kept.
                                                if (outstandingRecords == "true" && orderSaleRecord.balance == 0) // ONLY WANT OUTSTANDINT RECORDS (which are non equal to zero values)
                                                {
                                                    // BECAUSE ONLY RECORDS THAT MATCH OUR REQUEST ARE REQUIRED, WE DO NOT ADD UNWATED RECORDS TO THE RETURN SET
                                                    continue;
                                                }

                                                // Here customerReference is read only after
                                                // filtering, because no order sale search type uses
                                                // it.
                                                orderSaleRecord.customerReference = getDataSourceFieldString("customerReference", dataExport, dataColumns, dataRow, "");
                                                orderSaleRecord.referenceKeyID = getDataSourceFieldString("referenceKeyID", dataExport, dataColumns, dataRow, "");
                                                orderSaleRecord.customerAccountCode = getDataSourceFieldString("customerAccountCode", dataExport, dataColumns, dataRow, "");
                                                // orderDate is read again after filtering, replacing
                                                // the value used by the date check.
                                                orderSaleRecord.orderDate = getDataSourceFieldLong("orderDate", dataExport, dataColumns, dataRow, 0L, DateTime.UtcNow.ToFileTimeUtc());
                                                orderSaleRecord.orderNumber = getDataSourceFieldString("orderNumber", dataExport, dataColumns, dataRow, "");
                                                orderSaleRecord.billingAddress1 = getDataSourceFieldString("billingAddress1", dataExport, dataColumns, dataRow, "");
                                                orderSaleRecord.billingAddress2 = getDataSourceFieldString("billingAddress2", dataExport, dataColumns, dataRow, "");
                                                orderSaleRecord.billingAddress3 = getDataSourceFieldString("billingAddress3", dataExport, dataColumns, dataRow, "");
                                                orderSaleRecord.billingCountry = getDataSourceFieldString("billingCountry", dataExport, dataColumns, dataRow, "");
                                                orderSaleRecord.billingStateProvince = getDataSourceFieldString("billingStateProvince", dataExport, dataColumns, dataRow, "");
                                                orderSaleRecord.billingContact = getDataSourceFieldString("billingContact", dataExport, dataColumns, dataRow, "");
                                                orderSaleRecord.billingOrgName = getDataSourceFieldString("billingOrgName", dataExport, dataColumns, dataRow, "");
                                                orderSaleRecord.billingCountryCodeISO2 = getDataSourceFieldString("billingCountryCodeISO2", dataExport, dataColumns, dataRow, "");
                                                orderSaleRecord.billingCountryCodeISO3 = getDataSourceFieldString("billingCountryCodeISO3", dataExport, dataColumns, dataRow, "");
                                                orderSaleRecord.billingPostcode = getDataSourceFieldString("billingPostcode", dataExport, dataColumns, dataRow, "");
                                                orderSaleRecord.comment = getDataSourceFieldString("comment", dataExport, dataColumns, dataRow, "");
                                                orderSaleRecord.creationDate = getDataSourceFieldLong("creationDate", dataExport, dataColumns, dataRow, 0L, DateTime.UtcNow.ToFileTimeUtc());
                                                orderSaleRecord.currencyCode = getDataSourceFieldString("currencyCode", dataExport, dataColumns, dataRow, "");
                                                orderSaleRecord.deliveryAddress1 = getDataSourceFieldString("deliveryAddress1", dataExport, dataColumns, dataRow, "");
                                                orderSaleRecord.deliveryAddress2 = getDataSourceFieldString("deliveryAddress2", dataExport, dataColumns, dataRow, "");
                                                orderSaleRecord.deliveryAddress3 = getDataSourceFieldString("deliveryAddress3", dataExport, dataColumns, dataRow, "");
                                                orderSaleRecord.deliveryCountry = getDataSourceFieldString("deliveryCountry", dataExport, dataColumns, dataRow, "");
                                                orderSaleRecord.deliveryStateProvince = getDataSourceFieldString("deliveryStateProvince", dataExport, dataColumns, dataRow, "");
                                                orderSaleRecord.deliveryContact = getDataSourceFieldString("deliveryContact", dataExport, dataColumns, dataRow, "");
                                                orderSaleRecord.deliveryOrgName = getDataSourceFieldString("deliveryOrgName", dataExport, dataColumns, dataRow, "");
                                                orderSaleRecord.deliveryCountryCodeISO2 = getDataSourceFieldString("deliveryCountryCodeISO2", dataExport, dataColumns, dataRow, "");
                                                orderSaleRecord.deliveryCountryCodeISO3 = getDataSourceFieldString("deliveryCountryCodeISO3", dataExport, dataColumns, dataRow, "");
                                                orderSaleRecord.deliveryPostcode = getDataSourceFieldString("deliveryPostcode", dataExport, dataColumns, dataRow, "");
                                                orderSaleRecord.deliveryPurchaseOrderCode = getDataSourceFieldString("deliveryPurchaseOrderCode", dataExport, dataColumns, dataRow, "");
                                                orderSaleRecord.description = getDataSourceFieldString("description", dataExport, dataColumns, dataRow, "");
                                                // dueDate uses the zero or current-time fallbacks,
                                                // like the other dates.
                                                orderSaleRecord.dueDate = getDataSourceFieldLong("dueDate", dataExport, dataColumns, dataRow, 0L, DateTime.UtcNow.ToFileTimeUtc());
                                                orderSaleRecord.language = getDataSourceFieldString("language", dataExport, dataColumns, dataRow, "");
                                                orderSaleRecord.locationCode = getDataSourceFieldString("locationCode", dataExport, dataColumns, dataRow, "");
                                                orderSaleRecord.keyLocationID = getDataSourceFieldString("keyLocationID", dataExport, dataColumns, dataRow, "");
                                                orderSaleRecord.locationLabel = getDataSourceFieldString("locationLabel", dataExport, dataColumns, dataRow, "");
                                                orderSaleRecord.locationType = getDataSourceFieldString("locationType", dataExport, dataColumns, dataRow, "");
                                                orderSaleRecord.salesRepCode = getDataSourceFieldString("salesRepCode", dataExport, dataColumns, dataRow, "");
                                                orderSaleRecord.salesRepName = getDataSourceFieldString("salesRepName", dataExport, dataColumns, dataRow, "");
                                                orderSaleRecord.taxNumber = getDataSourceFieldString("taxNumber", dataExport, dataColumns, dataRow, "");
                                                // Monetary fields fall back to 0.0000m. Only
                                                // totalQuantity below uses 0m.
                                                orderSaleRecord.taxRate = getDataSourceFieldDecimal("taxRate", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                orderSaleRecord.totalDiscountsExTax = getDataSourceFieldDecimal("totalDiscountsExTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                orderSaleRecord.totalDiscountsIncTax = getDataSourceFieldDecimal("totalDiscountsIncTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                orderSaleRecord.totalExTax = getDataSourceFieldDecimal("totalExTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                orderSaleRecord.totalExtraChargesExTax = getDataSourceFieldDecimal("totalExtraChargesExTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                orderSaleRecord.totalExtraChargesIncTax = getDataSourceFieldDecimal("totalExtraChargesIncTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                orderSaleRecord.totalFreightExTax = getDataSourceFieldDecimal("totalFreightExTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                orderSaleRecord.totalFreightIncTax = getDataSourceFieldDecimal("totalFreightIncTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                orderSaleRecord.totalIncTax = getDataSourceFieldDecimal("totalIncTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                orderSaleRecord.totalLeviesExTax = getDataSourceFieldDecimal("totalLeviesExTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                orderSaleRecord.totalLeviesIncTax = getDataSourceFieldDecimal("totalLeviesIncTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                orderSaleRecord.totalPaid = getDataSourceFieldDecimal("totalPaid", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                // totalQuantity falls back to 0m, the same as in the
                                                // invoice branch.
                                                orderSaleRecord.totalQuantity = getDataSourceFieldDecimal("totalQuantity", dataExport, dataColumns, dataRow, 0m, 0m);
                                                orderSaleRecord.totalTax = getDataSourceFieldDecimal("totalTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                // The expected and delivered dates follow the date
                                                // fallback rules above.
                                                orderSaleRecord.expectedDeliveryDate = getDataSourceFieldLong("expectedDeliveryDate", dataExport, dataColumns, dataRow, 0L, DateTime.UtcNow.ToFileTimeUtc());
                                                orderSaleRecord.deliveredDate = getDataSourceFieldLong("deliveredDate", dataExport, dataColumns, dataRow, 0L, DateTime.UtcNow.ToFileTimeUtc());
                                                orderSaleRecord.freightCarrierCode = getDataSourceFieldString("freightCarrierCode", dataExport, dataColumns, dataRow, "");
                                                orderSaleRecord.freightCarrierName = getDataSourceFieldString("freightCarrierName", dataExport, dataColumns, dataRow, "");
                                                orderSaleRecord.freightSystemRefCode = getDataSourceFieldString("freightSystemRefCode", dataExport, dataColumns, dataRow, "");
                                                orderSaleRecord.freightCarrierConsignCode = getDataSourceFieldString("freightCarrierConsignCode", dataExport, dataColumns, dataRow, "");
                                                orderSaleRecord.freightCarrierTrackingCode = getDataSourceFieldString("freightCarrierTrackingCode", dataExport, dataColumns, dataRow, "");
                                                orderSaleRecord.freightCarrierServiceCode = getDataSourceFieldString("freightCarrierServiceCode", dataExport, dataColumns, dataRow, "");
                                                orderSaleRecord.freightCarrierAccountCode = getDataSourceFieldString("freightCarrierAccountCode", dataExport, dataColumns, dataRow, "");

                                                // Each kept order sale is appended in file and row
                                                // order.
                                                orderSaleRecordList.Add(orderSaleRecord);
                                            }
                                        }
                                    }

                                    // The field list is rewritten after each processed file,
                                    // always from the export's field map.
                                    dataConfigs["dataFields"] = generateColumnList(dataExport.exportFieldMap);

                                    // The success flag is set per file. A later failure clears it
                                    // again.
                                    successfulResult = true;

                                    // Interim success message, overwritten by the final block when
                                    // the whole request succeeds.
                                    results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                                }
                                catch (Exception e)
                                {
                                    // A row failure records message code 4 with the exception
                                    // text, then stops reading files.
                                    results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                                    results.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                    successfulResult = false;
                                    break;
                                }
                            }
                            else
                            {
                                // An unparseable file stops the request with its path in the
                                // message.
                                results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, "Could not parse the CSV file that was located at: " + csvFile + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                                results.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                successfulResult = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // A missing folder returns the incorrect-configuration status with message
                        // code 2.
                        results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 2, "The CSV folder directory could not be found, directory: " + dataExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                        results.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                        successfulResult = false;
                    }
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER)
                {
                    // The back order branch is selected by RECORD_TYPE_BACKORDER. It reads no
                    // freight or delivery-date fields.
                    AdaptorDataSourceCSV dataSource = (AdaptorDataSourceCSV)dataExport.adaptorDataSource;

                    // The list is created before the folder check so the final copy step can
                    // attach it.
                    backOrderRecordList = new List<ESDRecordCustomerAccountEnquiryBackOrder>();

                    // A missing folder produces the incorrect-configuration result.
                    if (Directory.Exists(dataSource.folderLocation))
                    {
                        // Files matching the pattern are listed from the top folder only.
                        var csvFiles = Directory.GetFiles(dataSource.folderLocation, dataExport.sourceFileLocation);

                        foreach (var csvFile in csvFiles)
                        {
                            // Parsing failure is reported as a processing error and stops further
                            // files.
                            if (UtilsDataParserTextFile.tryParseTextFile(csvFile, replaceControlChars(dataSource.dataRowDelimiter), replaceControlChars(dataSource.dataFieldDelimiter), replaceControlChars(dataSource.dataFieldEnclosingCharacter), replaceControlChars(dataSource.dataFieldEscapingCharacter), true, new string[] { }, out string[] columnData, out DataTable tableData, out string responseMessage))
                            {
                                // Each file gets its own column map before its rows are read.
                                dataColumns = getDataColumns(columnData);

                                // Errors while mapping this file's rows are caught below and end
                                // the request.
                                try
                                {
                                    foreach (DataRow dataRow in tableData.Rows)
                                    {
                                        // Rows with an empty account column are skipped before the
                                        // direct lookup.
                                        if (doesDataRowContainsFieldData("keyCustomerAccountID", dataExport, dataColumns, dataRow))
                                        {
                                            // The account cell is found through the trimmed,
                                            // upper-cased mapped column name.
                                            string value = dataRow[dataColumns[dataExport.getDataMappingSourceField("keyCustomerAccountID").Trim().ToUpper()]].ToString();

                                            // Exact, case-sensitive equality with the requested
                                            // account ID.
                                            if (keyCustomerAccountID == value)
                                            {
                                                backOrderRecord = new ESDRecordCustomerAccountEnquiryBackOrder();

                                                backOrderRecord.keyCustomerAccountID = keyCustomerAccountID;
                                                // backOrderDate drives the date-range filter. It is
                                                // read again after filtering.
                                                backOrderRecord.backOrderDate = getDataSourceFieldLong("backOrderDate", dataExport, dataColumns, dataRow, 0L, DateTime.UtcNow.ToFileTimeUtc());
                                                backOrderRecord.referenceNumber = getDataSourceFieldString("referenceNumber", dataExport, dataColumns, dataRow, "");
                                                // backOrderID is the target for the exact and
                                                // substring searches.
                                                backOrderRecord.backOrderID = getDataSourceFieldString("backOrderID", dataExport, dataColumns, dataRow, "");
                                                backOrderRecord.referenceType = getDataSourceFieldString("referenceType", dataExport, dataColumns, dataRow, "");
                                                // keyBackOrderID is matched against the decoded key
                                                // record IDs.
                                                backOrderRecord.keyBackOrderID = getDataSourceFieldString("keyBackOrderID", dataExport, dataColumns, dataRow, "");

                                                // A key ID list, if present, replaces both the date
                                                // and search filters for this row.
                                                if (!string.IsNullOrWhiteSpace(keyRecordIDs))
                                                {
                                                    // Split on raw commas, then each piece is decoded in
                                                    // the loop below.
                                                    string[] keyRecordIDList = keyRecordIDs.Split(',');

                                                    bool found = false;

                                                    foreach (string keyRecordID in keyRecordIDList)
                                                    {
                                                        // URL decoding turns "%2B" into "+" and a bare "+"
                                                        // into a space before comparing.
                                                        string checkForKeyRecordID = HttpUtility.UrlDecode(keyRecordID);

                                                        // Exact, case-sensitive comparison. An empty list
                                                        // entry matches a back order whose key is empty.
                                                        if (backOrderRecord.keyBackOrderID == checkForKeyRecordID)
                                                        {
                                                            found = true;
                                                            break;
                                                        }
                                                    }

                                                    // Unlisted back orders are dropped before their
                                                    // remaining fields are read.
                                                    if (found == false)
                                                    {
                                                        // BECAUSE ONLY RECORDS THAT MATCH OUR REQUEST ARE REQUIRED, WE DO NOT ADD UNWATED RECORDS TO THE RETURN SET
                                                        continue;
                                                    }
                                                }
                                                else if (string.IsNullOrWhiteSpace(searchString))
                                                {
                                                    // Applied only when neither key IDs nor search text
                                                    // were supplied.
                                                    if (checkAccountEnquiryRecordDateClause(beginDate, endDate, backOrderRecord.backOrderDate) == false)
                                                    {
                                                        // BECAUSE ONLY RECORDS THAT MATCH OUR REQUEST ARE REQUIRED, WE DO NOT ADD UNWATED RECORDS TO THE RETURN SET
                                                        continue;
                                                    }
                                                }
                                                else
                                                {
                                                    // Same search types as the order sale branch. Any
                                                    // other searchType uses a substring match on
                                                    // backOrderID.
                                                    if (!string.IsNullOrWhiteSpace(searchType) && searchType == "referenceRecordID")
                                                    {
                                                        // "referenceRecordID" needs backOrderID to equal the
                                                        // search text exactly.
                                                        if (backOrderRecord.backOrderID != searchString)
                                                        {
                                                            // BECAUSE ONLY RECORDS THAT MATCH OUR REQUEST ARE REQUIRED, WE DO NOT ADD UNWATED RECORDS TO THE RETURN SET
                                                            continue;
                                                        }
                                                    }
                                                    else if (!string.IsNullOrWhiteSpace(searchType) && searchType == "orderID")
                                                    {
                                                        // "orderID" compares referenceNumber with the search
                                                        // text. Here the reference type must equal
                                                        // RECORD_TYPE_ORDER_SALE, whereas the invoice, order
                                                        // sale and quote branches compare against
                                                        // RECORD_LINE_TYPE_ORDER_SALE.
                                                        if (backOrderRecord.referenceNumber != searchString || backOrderRecord.referenceType != ESDocumentCustomerAccountEnquiry.RECORD_TYPE_ORDER_SALE)
                                                        {
                                                            // BECAUSE ONLY RECORDS THAT MATCH OUR REQUEST ARE REQUIRED, WE DO NOT ADD UNWATED RECORDS TO THE RETURN SET
                                                            continue;
                                                        }
                                                    }
                                                    else if (!string.IsNullOrWhiteSpace(searchString) && !backOrderRecord.backOrderID.Contains(searchString))
                                                    {
                                                        // BECAUSE ONLY RECORDS THAT MATCH OUR REQUEST ARE REQUIRED, WE DO NOT ADD UNWATED RECORDS TO THE RETURN SET
                                                        continue;
                                                    }
                                                }

                                                // The balance is read after the search filters, and
                                                // it is zero when the helper falls back.
                                                backOrderRecord.balance = getDataSourceFieldDecimal("balance", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);

                                                // With outstandingRecords exactly "true", back
                                                // orders with a zero balance are dropped.
                                                if (outstandingRecords == "true" && backOrderRecord.balance == 0) // ONLY WANT OUTSTANDINT RECORDS (which are non equal to zero values)
                                                {
                                                    // BECAUSE ONLY RECORDS THAT MATCH OUR REQUEST ARE REQUIRED, WE DO NOT ADD UNWATED RECORDS TO THE RETURN SET
                                                    continue;
                                                }

                                                // The remaining fields are mapped only for back
                                                // orders that passed all filters.
                                                backOrderRecord.customerReference = getDataSourceFieldString("customerReference", dataExport, dataColumns, dataRow, "");
                                                backOrderRecord.referenceKeyID = getDataSourceFieldString("referenceKeyID", dataExport, dataColumns, dataRow, "");
                                                backOrderRecord.customerAccountCode = getDataSourceFieldString("customerAccountCode", dataExport, dataColumns, dataRow, "");
                                                // The back order date is re-read with the same
                                                // helper and fallbacks.
                                                backOrderRecord.backOrderDate = getDataSourceFieldLong("backOrderDate", dataExport, dataColumns, dataRow, 0L, DateTime.UtcNow.ToFileTimeUtc());
                                                backOrderRecord.backOrderNumber = getDataSourceFieldString("backOrderNumber", dataExport, dataColumns, dataRow, "");
                                                backOrderRecord.billingAddress1 = getDataSourceFieldString("billingAddress1", dataExport, dataColumns, dataRow, "");
                                                backOrderRecord.billingAddress2 = getDataSourceFieldString("billingAddress2", dataExport, dataColumns, dataRow, "");
                                                backOrderRecord.billingAddress3 = getDataSourceFieldString("billingAddress3", dataExport, dataColumns, dataRow, "");
                                                backOrderRecord.billingCountry = getDataSourceFieldString("billingCountry", dataExport, dataColumns, dataRow, "");
                                                backOrderRecord.billingStateProvince = getDataSourceFieldString("billingStateProvince", dataExport, dataColumns, dataRow, "");
                                                backOrderRecord.billingContact = getDataSourceFieldString("billingContact", dataExport, dataColumns, dataRow, "");
                                                backOrderRecord.billingOrgName = getDataSourceFieldString("billingOrgName", dataExport, dataColumns, dataRow, "");
                                                backOrderRecord.billingCountryCodeISO2 = getDataSourceFieldString("billingCountryCodeISO2", dataExport, dataColumns, dataRow, "");
                                                backOrderRecord.billingCountryCodeISO3 = getDataSourceFieldString("billingCountryCodeISO3", dataExport, dataColumns, dataRow, "");
                                                backOrderRecord.billingPostcode = getDataSourceFieldString("billingPostcode", dataExport, dataColumns, dataRow, "");
                                                backOrderRecord.comment = getDataSourceFieldString("comment", dataExport, dataColumns, dataRow, "");
                                                backOrderRecord.creationDate = getDataSourceFieldLong("creationDate", dataExport, dataColumns, dataRow, 0L, DateTime.UtcNow.ToFileTimeUtc());
                                                backOrderRecord.currencyCode = getDataSourceFieldString("currencyCode", dataExport, dataColumns, dataRow, "");
                                                backOrderRecord.deliveryAddress1 = getDataSourceFieldString("deliveryAddress1", dataExport, dataColumns, dataRow, "");
                                                backOrderRecord.deliveryAddress2 = getDataSourceFieldString("deliveryAddress2", dataExport, dataColumns, dataRow, "");
                                                backOrderRecord.deliveryAddress3 = getDataSourceFieldString("deliveryAddress3", dataExport, dataColumns, dataRow, "");
                                                backOrderRecord.deliveryCountry = getDataSourceFieldString("deliveryCountry", dataExport, dataColumns, dataRow, "");
                                                backOrderRecord.deliveryStateProvince = getDataSourceFieldString("deliveryStateProvince", dataExport, dataColumns, dataRow, "");
                                                backOrderRecord.deliveryContact = getDataSourceFieldString("deliveryContact", dataExport, dataColumns, dataRow, "");
                                                backOrderRecord.deliveryOrgName = getDataSourceFieldString("deliveryOrgName", dataExport, dataColumns, dataRow, "");
                                                backOrderRecord.deliveryCountryCodeISO2 = getDataSourceFieldString("deliveryCountryCodeISO2", dataExport, dataColumns, dataRow, "");
                                                backOrderRecord.deliveryCountryCodeISO3 = getDataSourceFieldString("deliveryCountryCodeISO3", dataExport, dataColumns, dataRow, "");
                                                backOrderRecord.deliveryPostcode = getDataSourceFieldString("deliveryPostcode", dataExport, dataColumns, dataRow, "");
                                                backOrderRecord.deliveryPurchaseOrderCode = getDataSourceFieldString("deliveryPurchaseOrderCode", dataExport, dataColumns, dataRow, "");
                                                backOrderRecord.description = getDataSourceFieldString("description", dataExport, dataColumns, dataRow, "");
                                                // dueDate follows the same date fallback pair.
                                                backOrderRecord.dueDate = getDataSourceFieldLong("dueDate", dataExport, dataColumns, dataRow, 0L, DateTime.UtcNow.ToFileTimeUtc());
                                                backOrderRecord.language = getDataSourceFieldString("language", dataExport, dataColumns, dataRow, "");
                                                backOrderRecord.locationCode = getDataSourceFieldString("locationCode", dataExport, dataColumns, dataRow, "");
                                                backOrderRecord.keyLocationID = getDataSourceFieldString("keyLocationID", dataExport, dataColumns, dataRow, "");
                                                backOrderRecord.locationLabel = getDataSourceFieldString("locationLabel", dataExport, dataColumns, dataRow, "");
                                                backOrderRecord.locationType = getDataSourceFieldString("locationType", dataExport, dataColumns, dataRow, "");
                                                backOrderRecord.salesRepCode = getDataSourceFieldString("salesRepCode", dataExport, dataColumns, dataRow, "");
                                                backOrderRecord.salesRepName = getDataSourceFieldString("salesRepName", dataExport, dataColumns, dataRow, "");
                                                backOrderRecord.taxNumber = getDataSourceFieldString("taxNumber", dataExport, dataColumns, dataRow, "");
                                                // Rates and totals fall back to 0.0000m, and
                                                // totalQuantity to 0m.
                                                backOrderRecord.taxRate = getDataSourceFieldDecimal("taxRate", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                backOrderRecord.totalDiscountsExTax = getDataSourceFieldDecimal("totalDiscountsExTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                backOrderRecord.totalDiscountsIncTax = getDataSourceFieldDecimal("totalDiscountsIncTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                backOrderRecord.totalExTax = getDataSourceFieldDecimal("totalExTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                backOrderRecord.totalExtraChargesExTax = getDataSourceFieldDecimal("totalExtraChargesExTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                backOrderRecord.totalExtraChargesIncTax = getDataSourceFieldDecimal("totalExtraChargesIncTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                backOrderRecord.totalFreightExTax = getDataSourceFieldDecimal("totalFreightExTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                backOrderRecord.totalFreightIncTax = getDataSourceFieldDecimal("totalFreightIncTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                backOrderRecord.totalIncTax = getDataSourceFieldDecimal("totalIncTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                backOrderRecord.totalLeviesExTax = getDataSourceFieldDecimal("totalLeviesExTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                backOrderRecord.totalLeviesIncTax = getDataSourceFieldDecimal("totalLeviesIncTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                backOrderRecord.totalPaid = getDataSourceFieldDecimal("totalPaid", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                // The quantity fallback is 0m, matching the invoice
                                                // and order branches.
                                                backOrderRecord.totalQuantity = getDataSourceFieldDecimal("totalQuantity", dataExport, dataColumns, dataRow, 0m, 0m);
                                                backOrderRecord.totalTax = getDataSourceFieldDecimal("totalTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);

                                                // Kept back orders are appended in file and row
                                                // order.
                                                backOrderRecordList.Add(backOrderRecord);
                                            }
                                        }
                                    }

                                    // The field list comes from the export's field map and is
                                    // rewritten per file.
                                    dataConfigs["dataFields"] = generateColumnList(dataExport.exportFieldMap);

                                    // Marks this file as complete. A later failure clears the
                                    // flag.
                                    successfulResult = true;

                                    // Interim message, replaced at the end on full success.
                                    results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                                }
                                catch (Exception e)
                                {
                                    // A row error records message code 4 and stops the file loop.
                                    results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                                    results.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                    successfulResult = false;
                                    break;
                                }
                            }
                            else
                            {
                                // An unparseable file stops processing and reports its path.
                                results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, "Could not parse the CSV file that was located at: " + csvFile + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                                results.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                successfulResult = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // A missing folder returns the incorrect-configuration status.
                        results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 2, "The CSV folder directory could not be found, directory: " + dataExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                        results.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                        successfulResult = false;
                    }
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT)
                {
                    // The credit branch has no balance and no outstanding filter. Its search
                    // ignores searchType.
                    AdaptorDataSourceCSV dataSource = (AdaptorDataSourceCSV)dataExport.adaptorDataSource;

                    // The list is created up front so the final copy step sees it as non-null.
                    creditRecordList = new List<ESDRecordCustomerAccountEnquiryCredit>();

                    // A missing folder gives an incorrect-configuration result.
                    if (Directory.Exists(dataSource.folderLocation))
                    {
                        // Files are matched in the top folder by the export's pattern.
                        var csvFiles = Directory.GetFiles(dataSource.folderLocation, dataExport.sourceFileLocation);

                        foreach (var csvFile in csvFiles)
                        {
                            // A parse failure ends processing with a processing error.
                            if (UtilsDataParserTextFile.tryParseTextFile(csvFile, replaceControlChars(dataSource.dataRowDelimiter), replaceControlChars(dataSource.dataFieldDelimiter), replaceControlChars(dataSource.dataFieldEnclosingCharacter), replaceControlChars(dataSource.dataFieldEscapingCharacter), true, new string[] { }, out string[] columnData, out DataTable tableData, out string responseMessage))
                            {
                                // The column map is rebuilt for this file's header.
                                dataColumns = getDataColumns(columnData);

                                // Row errors in this file end the request as a processing error.
                                try
                                {
                                    foreach (DataRow dataRow in tableData.Rows)
                                    {
                                        // Rows with no account value are skipped before the
                                        // lookup.
                                        if (doesDataRowContainsFieldData("keyCustomerAccountID", dataExport, dataColumns, dataRow))
                                        {
                                            // Account lookup through the trimmed, upper-cased
                                            // mapped column name.
                                            string value = dataRow[dataColumns[dataExport.getDataMappingSourceField("keyCustomerAccountID").Trim().ToUpper()]].ToString();

                                            // Exact, case-sensitive comparison with the requested
                                            // account.
                                            if (keyCustomerAccountID == value)
                                            {
                                                creditRecord = new ESDRecordCustomerAccountEnquiryCredit();

                                                creditRecord.keyCustomerAccountID = keyCustomerAccountID;
                                                // creditDate drives the date filter, and it is read
                                                // again after filtering.
                                                creditRecord.creditDate = getDataSourceFieldLong("creditDate", dataExport, dataColumns, dataRow, 0L, DateTime.UtcNow.ToFileTimeUtc());
                                                creditRecord.referenceNumber = getDataSourceFieldString("referenceNumber", dataExport, dataColumns, dataRow, "");
                                                // creditID is the target of the substring search.
                                                creditRecord.creditID = getDataSourceFieldString("creditID", dataExport, dataColumns, dataRow, "");
                                                creditRecord.referenceType = getDataSourceFieldString("referenceType", dataExport, dataColumns, dataRow, "");
                                                // keyCreditID is matched against the decoded key
                                                // record IDs.
                                                creditRecord.keyCreditID = getDataSourceFieldString("keyCreditID", dataExport, dataColumns, dataRow, "");

                                                // Key IDs take precedence over the date range and
                                                // search text.
                                                if (!string.IsNullOrWhiteSpace(keyRecordIDs))
                                                {
                                                    // Raw comma split. Each entry is decoded separately
                                                    // below.
                                                    string[] keyRecordIDList = keyRecordIDs.Split(',');

                                                    bool found = false;

                                                    foreach (string keyRecordID in keyRecordIDList)
                                                    {
                                                        // Each entry is URL-decoded before the exact
                                                        // comparison.
                                                        string checkForKeyRecordID = HttpUtility.UrlDecode(keyRecordID);

                                                        // The first exact, case-sensitive match ends the
                                                        // scan.
                                                        if (creditRecord.keyCreditID == checkForKeyRecordID)
                                                        {
                                                            found = true;
                                                            break;
                                                        }
                                                    }

                                                    // Unlisted credits are dropped.
                                                    if (found == false)
                                                    {
                                                        // BECAUSE ONLY RECORDS THAT MATCH OUR REQUEST ARE REQUIRED, WE DO NOT ADD UNWATED RECORDS TO THE RETURN SET
                                                        continue;
                                                    }
                                                }
                                                else if (string.IsNullOrWhiteSpace(searchString))
                                                {
                                                    // Date filtering applies only without key IDs and
                                                    // search text.
                                                    if (checkAccountEnquiryRecordDateClause(beginDate, endDate, creditRecord.creditDate) == false)
                                                    {
                                                        // BECAUSE ONLY RECORDS THAT MATCH OUR REQUEST ARE REQUIRED, WE DO NOT ADD UNWATED RECORDS TO THE RETURN SET
                                                        continue;
                                                    }
                                                }
                                                else
                                                {
                                                    // Credits match search text only as a substring of
                                                    // creditID, whatever searchType says. For example,
                                                    // "77" keeps "CR-1077" and drops "CR-1088".
                                                    if (!string.IsNullOrWhiteSpace(searchString) && !creditRecord.creditID.Contains(searchString))
                                                    {
                                                        // BECAUSE ONLY RECORDS THAT MATCH OUR REQUEST ARE REQUIRED, WE DO NOT ADD UNWATED RECORDS TO THE RETURN SET
                                                        continue;
                                                    }
                                                }
                                                
                                                // No filter removes credits after the search, so
                                                // every credit reaching this point is mapped and
                                                // kept.
                                                creditRecord.customerReference = getDataSourceFieldString("customerReference", dataExport, dataColumns, dataRow, "");
                                                // appliedAmount falls back to 0.0000m when the
                                                // helper has no value.
                                                creditRecord.appliedAmount = getDataSourceFieldDecimal("appliedAmount", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                creditRecord.referenceKeyID = getDataSourceFieldString("referenceKeyID", dataExport, dataColumns, dataRow, "");
                                                creditRecord.customerAccountCode = getDataSourceFieldString("customerAccountCode", dataExport, dataColumns, dataRow, "");
                                                // creditDate is re-read with the same helper and
                                                // fallbacks.
                                                creditRecord.creditDate = getDataSourceFieldLong("creditDate", dataExport, dataColumns, dataRow, 0L, DateTime.UtcNow.ToFileTimeUtc());
                                                creditRecord.creditNumber = getDataSourceFieldString("creditNumber", dataExport, dataColumns, dataRow, "");
                                                creditRecord.billingAddress1 = getDataSourceFieldString("billingAddress1", dataExport, dataColumns, dataRow, "");
                                                creditRecord.billingAddress2 = getDataSourceFieldString("billingAddress2", dataExport, dataColumns, dataRow, "");
                                                creditRecord.billingAddress3 = getDataSourceFieldString("billingAddress3", dataExport, dataColumns, dataRow, "");
                                                creditRecord.billingCountry = getDataSourceFieldString("billingCountry", dataExport, dataColumns, dataRow, "");
                                                creditRecord.billingStateProvince = getDataSourceFieldString("billingStateProvince", dataExport, dataColumns, dataRow, "");
                                                creditRecord.billingContact = getDataSourceFieldString("billingContact", dataExport, dataColumns, dataRow, "");
                                                creditRecord.billingOrgName = getDataSourceFieldString("billingOrgName", dataExport, dataColumns, dataRow, "");
                                                creditRecord.billingCountryCodeISO2 = getDataSourceFieldString("billingCountryCodeISO2", dataExport, dataColumns, dataRow, "");
                                                creditRecord.billingCountryCodeISO3 = getDataSourceFieldString("billingCountryCodeISO3", dataExport, dataColumns, dataRow, "");
                                                creditRecord.billingPostcode = getDataSourceFieldString("billingPostcode", dataExport, dataColumns, dataRow, "");
                                                creditRecord.comment = getDataSourceFieldString("comment", dataExport, dataColumns, dataRow, "");
                                                // creationDate uses the date fallback pair of zero
                                                // or the current UTC file time.
                                                creditRecord.creationDate = getDataSourceFieldLong("creationDate", dataExport, dataColumns, dataRow, 0L, DateTime.UtcNow.ToFileTimeUtc());
                                                creditRecord.currencyCode = getDataSourceFieldString("currencyCode", dataExport, dataColumns, dataRow, "");
                                                creditRecord.deliveryAddress1 = getDataSourceFieldString("deliveryAddress1", dataExport, dataColumns, dataRow, "");
                                                creditRecord.deliveryAddress2 = getDataSourceFieldString("deliveryAddress2", dataExport, dataColumns, dataRow, "");
                                                creditRecord.deliveryAddress3 = getDataSourceFieldString("deliveryAddress3", dataExport, dataColumns, dataRow, "");
                                                creditRecord.deliveryCountry = getDataSourceFieldString("deliveryCountry", dataExport, dataColumns, dataRow, "");
                                                creditRecord.deliveryStateProvince = getDataSourceFieldString("deliveryStateProvince", dataExport, dataColumns, dataRow, "");
                                                creditRecord.deliveryContact = getDataSourceFieldString("deliveryContact", dataExport, dataColumns, dataRow, "");
                                                creditRecord.deliveryOrgName = getDataSourceFieldString("deliveryOrgName", dataExport, dataColumns, dataRow, "");
                                                creditRecord.deliveryCountryCodeISO2 = getDataSourceFieldString("deliveryCountryCodeISO2", dataExport, dataColumns, dataRow, "");
                                                creditRecord.deliveryCountryCodeISO3 = getDataSourceFieldString("deliveryCountryCodeISO3", dataExport, dataColumns, dataRow, "");
                                                creditRecord.deliveryPostcode = getDataSourceFieldString("deliveryPostcode", dataExport, dataColumns, dataRow, "");
                                                creditRecord.deliveryPurchaseOrderCode = getDataSourceFieldString("deliveryPurchaseOrderCode", dataExport, dataColumns, dataRow, "");
                                                creditRecord.description = getDataSourceFieldString("description", dataExport, dataColumns, dataRow, "");
                                                creditRecord.language = getDataSourceFieldString("language", dataExport, dataColumns, dataRow, "");
                                                creditRecord.locationCode = getDataSourceFieldString("locationCode", dataExport, dataColumns, dataRow, "");
                                                creditRecord.keyLocationID = getDataSourceFieldString("keyLocationID", dataExport, dataColumns, dataRow, "");
                                                creditRecord.locationLabel = getDataSourceFieldString("locationLabel", dataExport, dataColumns, dataRow, "");
                                                creditRecord.locationType = getDataSourceFieldString("locationType", dataExport, dataColumns, dataRow, "");
                                                creditRecord.salesRepCode = getDataSourceFieldString("salesRepCode", dataExport, dataColumns, dataRow, "");
                                                creditRecord.salesRepName = getDataSourceFieldString("salesRepName", dataExport, dataColumns, dataRow, "");
                                                creditRecord.taxNumber = getDataSourceFieldString("taxNumber", dataExport, dataColumns, dataRow, "");
                                                // Rates and totals fall back to 0.0000m. The credit
                                                // branch reads no totalPaid.
                                                creditRecord.taxRate = getDataSourceFieldDecimal("taxRate", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                creditRecord.totalDiscountsExTax = getDataSourceFieldDecimal("totalDiscountsExTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                creditRecord.totalDiscountsIncTax = getDataSourceFieldDecimal("totalDiscountsIncTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                creditRecord.totalExTax = getDataSourceFieldDecimal("totalExTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                creditRecord.totalExtraChargesExTax = getDataSourceFieldDecimal("totalExtraChargesExTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                creditRecord.totalExtraChargesIncTax = getDataSourceFieldDecimal("totalExtraChargesIncTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                creditRecord.totalFreightExTax = getDataSourceFieldDecimal("totalFreightExTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                creditRecord.totalFreightIncTax = getDataSourceFieldDecimal("totalFreightIncTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                creditRecord.totalIncTax = getDataSourceFieldDecimal("totalIncTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                creditRecord.totalLeviesExTax = getDataSourceFieldDecimal("totalLeviesExTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                creditRecord.totalLeviesIncTax = getDataSourceFieldDecimal("totalLeviesIncTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                // totalQuantity falls back to 0m.
                                                creditRecord.totalQuantity = getDataSourceFieldDecimal("totalQuantity", dataExport, dataColumns, dataRow, 0m, 0m);
                                                creditRecord.totalTax = getDataSourceFieldDecimal("totalTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);

                                                // Kept credits are appended in file and row order.
                                                creditRecordList.Add(creditRecord);
                                            }
                                        }
                                    }

                                    // The field list is rewritten per processed file from the
                                    // export's field map.
                                    dataConfigs["dataFields"] = generateColumnList(dataExport.exportFieldMap);

                                    // The success flag is set per file and cleared by any later
                                    // failure.
                                    successfulResult = true;

                                    // Interim message, replaced by the final block.
                                    results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                                }
                                catch (Exception e)
                                {
                                    // A row error ends the request with message code 4.
                                    results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                                    results.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                    successfulResult = false;
                                    break;
                                }
                            }
                            else
                            {
                                // An unparseable file stops processing, with its path in the
                                // message.
                                results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, "Could not parse the CSV file that was located at: " + csvFile + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                                results.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                successfulResult = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // A missing folder returns the incorrect-configuration status.
                        results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 2, "The CSV folder directory could not be found, directory: " + dataExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                        results.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                        successfulResult = false;
                    }
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT)
                {
                    // The payment branch maps only a dozen fields. It has no outstanding filter
                    // and no search-type handling.
                    AdaptorDataSourceCSV dataSource = (AdaptorDataSourceCSV)dataExport.adaptorDataSource;

                    // The list is created before the folder check for the final null test.
                    paymentRecordList = new List<ESDRecordCustomerAccountEnquiryPayment>();

                    // A missing folder gives the incorrect-configuration result.
                    if (Directory.Exists(dataSource.folderLocation))
                    {
                        // Top-folder file listing by pattern.
                        var csvFiles = Directory.GetFiles(dataSource.folderLocation, dataExport.sourceFileLocation);

                        foreach (var csvFile in csvFiles)
                        {
                            // A parse failure stops the request as a processing error.
                            if (UtilsDataParserTextFile.tryParseTextFile(csvFile, replaceControlChars(dataSource.dataRowDelimiter), replaceControlChars(dataSource.dataFieldDelimiter), replaceControlChars(dataSource.dataFieldEnclosingCharacter), replaceControlChars(dataSource.dataFieldEscapingCharacter), true, new string[] { }, out string[] columnData, out DataTable tableData, out string responseMessage))
                            {
                                // The column map is rebuilt from this file's header.
                                dataColumns = getDataColumns(columnData);

                                // Row errors in this file end the request.
                                try
                                {
                                    foreach (DataRow dataRow in tableData.Rows)
                                    {
                                        // Rows without account data are skipped.
                                        if (doesDataRowContainsFieldData("keyCustomerAccountID", dataExport, dataColumns, dataRow))
                                        {
                                            // Mapped account column lookup, using the trimmed,
                                            // upper-cased name.
                                            string value = dataRow[dataColumns[dataExport.getDataMappingSourceField("keyCustomerAccountID").Trim().ToUpper()]].ToString();

                                            // Exact, case-sensitive account match.
                                            if (keyCustomerAccountID == value)
                                            {
                                                paymentRecord = new ESDRecordCustomerAccountEnquiryPayment();

                                                paymentRecord.keyCustomerAccountID = keyCustomerAccountID;
                                                // paymentDate is used by the date filter. Unlike
                                                // other branches, it is not re-read after filtering.
                                                paymentRecord.paymentDate = getDataSourceFieldLong("paymentDate", dataExport, dataColumns, dataRow, 0L, DateTime.UtcNow.ToFileTimeUtc());
                                                paymentRecord.referenceNumber = getDataSourceFieldString("referenceNumber", dataExport, dataColumns, dataRow, "");
                                                // paymentID is the target of the substring search.
                                                paymentRecord.paymentID = getDataSourceFieldString("paymentID", dataExport, dataColumns, dataRow, "");
                                                paymentRecord.referenceType = getDataSourceFieldString("referenceType", dataExport, dataColumns, dataRow, "");
                                                // keyPaymentID is matched against the decoded key
                                                // record IDs.
                                                paymentRecord.keyPaymentID = getDataSourceFieldString("keyPaymentID", dataExport, dataColumns, dataRow, "");

                                                // Key IDs override the date and search filters.
                                                if (!string.IsNullOrWhiteSpace(keyRecordIDs))
                                                {
                                                    // Raw comma split before decoding.
                                                    string[] keyRecordIDList = keyRecordIDs.Split(',');

                                                    bool found = false;

                                                    foreach (string keyRecordID in keyRecordIDList)
                                                    {
                                                        // Each entry is URL-decoded, so "%2C" inside an
                                                        // entry becomes a comma.
                                                        string checkForKeyRecordID = HttpUtility.UrlDecode(keyRecordID);

                                                        // Exact, case-sensitive comparison, stopping at the
                                                        // first match.
                                                        if (paymentRecord.keyPaymentID == checkForKeyRecordID)
                                                        {
                                                            found = true;
                                                            break;
                                                        }
                                                    }

                                                    // Unlisted payments are dropped.
                                                    if (found == false)
                                                    {
                                                        // BECAUSE ONLY RECORDS THAT MATCH OUR REQUEST ARE REQUIRED, WE DO NOT ADD UNWATED RECORDS TO THE RETURN SET
                                                        continue;
                                                    }
                                                }
                                                else if (string.IsNullOrWhiteSpace(searchString))
                                                {
                                                    // The date range applies only without key IDs or
                                                    // search text.
                                                    if (checkAccountEnquiryRecordDateClause(beginDate, endDate, paymentRecord.paymentDate) == false)
                                                    {
                                                        // BECAUSE ONLY RECORDS THAT MATCH OUR REQUEST ARE REQUIRED, WE DO NOT ADD UNWATED RECORDS TO THE RETURN SET
                                                        continue;
                                                    }
                                                }
                                                else
                                                {
                                                    // Payments match search text only as a substring of
                                                    // paymentID. searchType is not consulted.
                                                    if (!string.IsNullOrWhiteSpace(searchString) && !paymentRecord.paymentID.Contains(searchString))
                                                    {
                                                        // BECAUSE ONLY RECORDS THAT MATCH OUR REQUEST ARE REQUIRED, WE DO NOT ADD UNWATED RECORDS TO THE RETURN SET
                                                        continue;
                                                    }
                                                }

                                                // Remaining payment fields are mapped for every
                                                // payment that passed the filters.
                                                paymentRecord.customerReference = getDataSourceFieldString("customerReference", dataExport, dataColumns, dataRow, "");
                                                paymentRecord.customerAccountCode = getDataSourceFieldString("customerAccountCode", dataExport, dataColumns, dataRow, "");
                                                paymentRecord.comment = getDataSourceFieldString("comment", dataExport, dataColumns, dataRow, "");
                                                // creationDate uses zero or the current UTC file
                                                // time as fallbacks.
                                                paymentRecord.creationDate = getDataSourceFieldLong("creationDate", dataExport, dataColumns, dataRow, 0L, DateTime.UtcNow.ToFileTimeUtc());
                                                paymentRecord.currencyCode = getDataSourceFieldString("currencyCode", dataExport, dataColumns, dataRow, "");
                                                paymentRecord.description = getDataSourceFieldString("description", dataExport, dataColumns, dataRow, "");
                                                paymentRecord.language = getDataSourceFieldString("language", dataExport, dataColumns, dataRow, "");
                                                paymentRecord.paymentNumber = getDataSourceFieldString("paymentNumber", dataExport, dataColumns, dataRow, "");
                                                paymentRecord.referenceKeyID = getDataSourceFieldString("referenceKeyID", dataExport, dataColumns, dataRow, "");
                                                // totalAmount falls back to 0.0000m. No balance is
                                                // read, so outstanding filtering does not apply.
                                                paymentRecord.totalAmount = getDataSourceFieldDecimal("totalAmount", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);

                                                // Kept payments are appended in file and row order.
                                                paymentRecordList.Add(paymentRecord);
                                            }
                                        }
                                    }

                                    // The field list is rewritten per processed file.
                                    dataConfigs["dataFields"] = generateColumnList(dataExport.exportFieldMap);

                                    // Per-file success flag, cleared by any later failure.
                                    successfulResult = true;

                                    // Interim message, replaced at the end on success.
                                    results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                                }
                                catch (Exception e)
                                {
                                    // A row error ends the request with message code 4.
                                    results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                                    results.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                    successfulResult = false;
                                    break;
                                }
                            }
                            else
                            {
                                // An unparseable file stops processing.
                                results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, "Could not parse the CSV file that was located at: " + csvFile + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                                results.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                successfulResult = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // A missing folder returns the incorrect-configuration status.
                        results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 2, "The CSV folder directory could not be found, directory: " + dataExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                        results.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                        successfulResult = false;
                    }
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_TRANSACTION)
                {
                    // The transaction branch reads no key ID and applies no key record ID filter,
                    // no search-type filter and no outstanding filter.
                    AdaptorDataSourceCSV dataSource = (AdaptorDataSourceCSV)dataExport.adaptorDataSource;

                    // The list is created before the folder check so it can be attached at the
                    // end.
                    transactionRecordList = new List<ESDRecordCustomerAccountEnquiryTransaction>();

                    // A missing folder gives the incorrect-configuration result.
                    if (Directory.Exists(dataSource.folderLocation))
                    {
                        // Top-folder listing by the export's file pattern.
                        var csvFiles = Directory.GetFiles(dataSource.folderLocation, dataExport.sourceFileLocation);

                        foreach (var csvFile in csvFiles)
                        {
                            // A parse failure stops the request as a processing error.
                            if (UtilsDataParserTextFile.tryParseTextFile(csvFile, replaceControlChars(dataSource.dataRowDelimiter), replaceControlChars(dataSource.dataFieldDelimiter), replaceControlChars(dataSource.dataFieldEnclosingCharacter), replaceControlChars(dataSource.dataFieldEscapingCharacter), true, new string[] { }, out string[] columnData, out DataTable tableData, out string responseMessage))
                            {
                                // The column map is rebuilt for this file.
                                dataColumns = getDataColumns(columnData);

                                // Row errors in this file end the request.
                                try
                                {
                                    foreach (DataRow dataRow in tableData.Rows)
                                    {
                                        // Rows without account data are skipped.
                                        if (doesDataRowContainsFieldData("keyCustomerAccountID", dataExport, dataColumns, dataRow))
                                        {
                                            // Account lookup through the mapped, trimmed,
                                            // upper-cased column name.
                                            string value = dataRow[dataColumns[dataExport.getDataMappingSourceField("keyCustomerAccountID").Trim().ToUpper()]].ToString();

                                            // Exact, case-sensitive account match.
                                            if (keyCustomerAccountID == value)
                                            {
                                                transactionRecord = new ESDRecordCustomerAccountEnquiryTransaction();

                                                transactionRecord.keyCustomerAccountID = keyCustomerAccountID;
                                                // transactionDate is the only field the date filter
                                                // needs, so it is read before the check.
                                                transactionRecord.transactionDate = getDataSourceFieldLong("transactionDate", dataExport, dataColumns, dataRow, 0L, DateTime.UtcNow.ToFileTimeUtc());
                                                transactionRecord.referenceNumber = getDataSourceFieldString("referenceNumber", dataExport, dataColumns, dataRow, "");
                                                transactionRecord.transactionID = getDataSourceFieldString("transactionID", dataExport, dataColumns, dataRow, "");
                                                transactionRecord.referenceType = getDataSourceFieldString("referenceType", dataExport, dataColumns, dataRow, "");

                                                // The date range is applied only when the search
                                                // string is blank. When search text is given,
                                                // nothing else filters the row, so every transaction
                                                // for the account is kept whatever the text says.
                                                if (string.IsNullOrWhiteSpace(searchString))
                                                {
                                                    if (checkAccountEnquiryRecordDateClause(beginDate, endDate, transactionRecord.transactionDate) == false)
                                                    {
                                                        // BECAUSE ONLY RECORDS THAT MATCH OUR REQUEST ARE REQUIRED, WE DO NOT ADD UNWATED RECORDS TO THE RETURN SET
                                                        continue;
                                                    }
                                                }

                                                // The remaining fields are read only for rows kept.
                                                // keyTransactionID is read here, after filtering.
                                                transactionRecord.referenceKeyID = getDataSourceFieldString("referenceKeyID", dataExport, dataColumns, dataRow, "");
                                                transactionRecord.transactionNumber = getDataSourceFieldString("transactionNumber", dataExport, dataColumns, dataRow, "");
                                                transactionRecord.keyTransactionID = getDataSourceFieldString("keyTransactionID", dataExport, dataColumns, dataRow, "");
                                                // balance, debitAmount and creditAmount fall back to
                                                // 0.0000m. For example, a row with debit 50.00 and
                                                // an empty credit column gets creditAmount 0.0000.
                                                transactionRecord.balance = getDataSourceFieldDecimal("balance", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                transactionRecord.debitAmount = getDataSourceFieldDecimal("debitAmount", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                transactionRecord.creditAmount = getDataSourceFieldDecimal("creditAmount", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                // creationDate uses the zero or current UTC file
                                                // time fallbacks.
                                                transactionRecord.creationDate = getDataSourceFieldLong("creationDate", dataExport, dataColumns, dataRow, 0L, DateTime.UtcNow.ToFileTimeUtc());
                                                transactionRecord.currencyCode = getDataSourceFieldString("currencyCode", dataExport, dataColumns, dataRow, "");
                                                transactionRecord.customerAccountCode = getDataSourceFieldString("customerAccountCode", dataExport, dataColumns, dataRow, "");
                                                transactionRecord.language = getDataSourceFieldString("language", dataExport, dataColumns, dataRow, "");

                                                // Kept transactions are appended in file and row
                                                // order.
                                                transactionRecordList.Add(transactionRecord);
                                            }
                                        }
                                    }

                                    // The field list is rewritten per processed file.
                                    dataConfigs["dataFields"] = generateColumnList(dataExport.exportFieldMap);

                                    // Per-file success flag, cleared by any later failure.
                                    successfulResult = true;

                                    // Interim message, replaced at the end on success.
                                    results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                                }
                                catch (Exception e)
                                {
                                    // A row error ends the request with message code 4.
                                    results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                                    results.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                    successfulResult = false;
                                    break;
                                }
                            }
                            else
                            {
                                // An unparseable file stops processing and names the file.
                                results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, "Could not parse the CSV file that was located at: " + csvFile + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                                results.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                successfulResult = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // A missing folder returns the incorrect-configuration status.
                        results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 2, "The CSV folder directory could not be found, directory: " + dataExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                        results.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                        successfulResult = false;
                    }
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_QUOTE)
                {
                    // The quote branch reads expiryDate and taxLabel, which the other branches do
                    // not read.
                    AdaptorDataSourceCSV dataSource = (AdaptorDataSourceCSV)dataExport.adaptorDataSource;

                    // The list is created before the folder check for the final null test.
                    quoteRecordList = new List<ESDRecordCustomerAccountEnquiryQuote>();

                    // A missing folder gives the incorrect-configuration result.
                    if (Directory.Exists(dataSource.folderLocation))
                    {
                        // Top-folder listing by pattern.
                        var csvFiles = Directory.GetFiles(dataSource.folderLocation, dataExport.sourceFileLocation);

                        foreach (var csvFile in csvFiles)
                        {
                            // A parse failure stops the request as a processing error.
                            if (UtilsDataParserTextFile.tryParseTextFile(csvFile, replaceControlChars(dataSource.dataRowDelimiter), replaceControlChars(dataSource.dataFieldDelimiter), replaceControlChars(dataSource.dataFieldEnclosingCharacter), replaceControlChars(dataSource.dataFieldEscapingCharacter), true, new string[] { }, out string[] columnData, out DataTable tableData, out string responseMessage))
                            {
                                // The column map is rebuilt for this file.
                                dataColumns = getDataColumns(columnData);

                                // Row errors in this file end the request.
                                try
                                {
                                    foreach (DataRow dataRow in tableData.Rows)
                                    {
                                        // Rows without account data are skipped.
                                        if (doesDataRowContainsFieldData("keyCustomerAccountID", dataExport, dataColumns, dataRow))
                                        {
                                            // Account lookup through the trimmed, upper-cased
                                            // mapped column name.
                                            string value = dataRow[dataColumns[dataExport.getDataMappingSourceField("keyCustomerAccountID").Trim().ToUpper()]].ToString();

                                            // Exact, case-sensitive account match.
                                            if (keyCustomerAccountID == value)
                                            {
                                                quoteRecord = new ESDRecordCustomerAccountEnquiryQuote();

                                                quoteRecord.keyCustomerAccountID = keyCustomerAccountID;
                                                // quoteDate drives the date filter and is re-read
                                                // after filtering.
                                                quoteRecord.quoteDate = getDataSourceFieldLong("quoteDate", dataExport, dataColumns, dataRow, 0L, DateTime.UtcNow.ToFileTimeUtc());
                                                quoteRecord.referenceNumber = getDataSourceFieldString("referenceNumber", dataExport, dataColumns, dataRow, "");
                                                // quoteID is the target of the exact and substring
                                                // searches.
                                                quoteRecord.quoteID = getDataSourceFieldString("quoteID", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.referenceType = getDataSourceFieldString("referenceType", dataExport, dataColumns, dataRow, "");
                                                // keyQuoteID is matched against the decoded key
                                                // record IDs.
                                                quoteRecord.keyQuoteID = getDataSourceFieldString("keyQuoteID", dataExport, dataColumns, dataRow, "");

                                                // Key IDs override the date and search filters.
                                                if (!string.IsNullOrWhiteSpace(keyRecordIDs))
                                                {
                                                    // Raw comma split before decoding.
                                                    string[] keyRecordIDList = keyRecordIDs.Split(',');

                                                    bool found = false;

                                                    foreach (string keyRecordID in keyRecordIDList)
                                                    {
                                                        // Each entry is URL-decoded before comparison.
                                                        string checkForKeyRecordID = HttpUtility.UrlDecode(keyRecordID);

                                                        // Exact, case-sensitive match. The first hit ends
                                                        // the scan.
                                                        if (quoteRecord.keyQuoteID == checkForKeyRecordID)
                                                        {
                                                            found = true;
                                                            break;
                                                        }
                                                    }

                                                    // Unlisted quotes are dropped.
                                                    if (found == false)
                                                    {
                                                        // BECAUSE ONLY RECORDS THAT MATCH OUR REQUEST ARE REQUIRED, WE DO NOT ADD UNWATED RECORDS TO THE RETURN SET
                                                        continue;
                                                    }
                                                }
                                                else if (string.IsNullOrWhiteSpace(searchString))
                                                {
                                                    // The date range applies only without key IDs or
                                                    // search text.
                                                    if (checkAccountEnquiryRecordDateClause(beginDate, endDate, quoteRecord.quoteDate) == false)
                                                    {
                                                        // BECAUSE ONLY RECORDS THAT MATCH OUR REQUEST ARE REQUIRED, WE DO NOT ADD UNWATED RECORDS TO THE RETURN SET
                                                        continue;
                                                    }
                                                }
                                                else
                                                {
                                                    // Two named search types are handled. Any other
                                                    // searchType uses a substring match on quoteID.
                                                    if (!string.IsNullOrWhiteSpace(searchType) && searchType == "referenceRecordID")
                                                    {
                                                        // "referenceRecordID" requires quoteID to equal the
                                                        // search text exactly.
                                                        if (quoteRecord.quoteID != searchString)
                                                        {
                                                            // BECAUSE ONLY RECORDS THAT MATCH OUR REQUEST ARE REQUIRED, WE DO NOT ADD UNWATED RECORDS TO THE RETURN SET
                                                            continue;
                                                        }
                                                    }
                                                    else if (!string.IsNullOrWhiteSpace(searchType) && searchType == "orderID")
                                                    {
                                                        // "orderID" keeps quotes whose referenceNumber
                                                        // equals the search text and whose reference type is
                                                        // the order-sale line type constant.
                                                        if (quoteRecord.referenceNumber != searchString || quoteRecord.referenceType != ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE)
                                                        {
                                                            // BECAUSE ONLY RECORDS THAT MATCH OUR REQUEST ARE REQUIRED, WE DO NOT ADD UNWATED RECORDS TO THE RETURN SET
                                                            continue;
                                                        }
                                                    }
                                                    else if (!string.IsNullOrWhiteSpace(searchString) && !quoteRecord.quoteID.Contains(searchString))
                                                    {
                                                        // BECAUSE ONLY RECORDS THAT MATCH OUR REQUEST ARE REQUIRED, WE DO NOT ADD UNWATED RECORDS TO THE RETURN SET
                                                        continue;
                                                    }
                                                }

                                                // The balance is read after the search filters and
                                                // is zero when the helper falls back.
                                                quoteRecord.balance = getDataSourceFieldDecimal("balance", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);

                                                // With outstandingRecords exactly "true", quotes
                                                // with a zero balance are dropped.
                                                if (outstandingRecords == "true" && quoteRecord.balance == 0) // ONLY WANT OUTSTANDINT RECORDS (which are non equal to zero values)
                                                {
                                                    // BECAUSE ONLY RECORDS THAT MATCH OUR REQUEST ARE REQUIRED, WE DO NOT ADD UNWATED RECORDS TO THE RETURN SET
                                                    continue;
                                                }

                                                // The remaining quote fields are mapped only for
                                                // kept rows.
                                                quoteRecord.customerReference = getDataSourceFieldString("customerReference", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.referenceKeyID = getDataSourceFieldString("referenceKeyID", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.customerAccountCode = getDataSourceFieldString("customerAccountCode", dataExport, dataColumns, dataRow, "");
                                                // quoteDate is re-read with the same helper and
                                                // fallbacks.
                                                quoteRecord.quoteDate = getDataSourceFieldLong("quoteDate", dataExport, dataColumns, dataRow, 0L, DateTime.UtcNow.ToFileTimeUtc());
                                                quoteRecord.quoteNumber = getDataSourceFieldString("quoteNumber", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.billingAddress1 = getDataSourceFieldString("billingAddress1", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.billingAddress2 = getDataSourceFieldString("billingAddress2", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.billingAddress3 = getDataSourceFieldString("billingAddress3", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.billingCountry = getDataSourceFieldString("billingCountry", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.billingStateProvince = getDataSourceFieldString("billingStateProvince", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.comment = getDataSourceFieldString("comment", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.creationDate = getDataSourceFieldLong("creationDate", dataExport, dataColumns, dataRow, 0L, DateTime.UtcNow.ToFileTimeUtc());
                                                quoteRecord.currencyCode = getDataSourceFieldString("currencyCode", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.deliveryAddress1 = getDataSourceFieldString("deliveryAddress1", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.deliveryAddress2 = getDataSourceFieldString("deliveryAddress2", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.deliveryAddress3 = getDataSourceFieldString("deliveryAddress3", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.deliveryCountry = getDataSourceFieldString("deliveryCountry", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.deliveryStateProvince = getDataSourceFieldString("deliveryStateProvince", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.deliveryPurchaseOrderCode = getDataSourceFieldString("deliveryPurchaseOrderCode", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.description = getDataSourceFieldString("description", dataExport, dataColumns, dataRow, "");
                                                // expiryDate uses the date fallback pair of zero or
                                                // the current UTC file time.
                                                quoteRecord.expiryDate = getDataSourceFieldLong("expiryDate", dataExport, dataColumns, dataRow, 0L, DateTime.UtcNow.ToFileTimeUtc());
                                                quoteRecord.language = getDataSourceFieldString("language", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.locationCode = getDataSourceFieldString("locationCode", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.keyLocationID = getDataSourceFieldString("keyLocationID", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.locationLabel = getDataSourceFieldString("locationLabel", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.locationType = getDataSourceFieldString("locationType", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.salesRepCode = getDataSourceFieldString("salesRepCode", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.salesRepName = getDataSourceFieldString("salesRepName", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.taxNumber = getDataSourceFieldString("taxNumber", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.taxRate = getDataSourceFieldDecimal("taxRate", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                // taxLabel falls back to an empty string.
                                                quoteRecord.taxLabel = getDataSourceFieldString("taxLabel", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.totalDiscountsExTax = getDataSourceFieldDecimal("totalDiscountsExTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                quoteRecord.totalDiscountsIncTax = getDataSourceFieldDecimal("totalDiscountsIncTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                quoteRecord.totalExTax = getDataSourceFieldDecimal("totalExTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                quoteRecord.totalExtraChargesExTax = getDataSourceFieldDecimal("totalExtraChargesExTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                quoteRecord.totalExtraChargesIncTax = getDataSourceFieldDecimal("totalExtraChargesIncTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                quoteRecord.totalFreightExTax = getDataSourceFieldDecimal("totalFreightExTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                quoteRecord.totalFreightIncTax = getDataSourceFieldDecimal("totalFreightIncTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                quoteRecord.totalIncTax = getDataSourceFieldDecimal("totalIncTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                quoteRecord.totalLeviesExTax = getDataSourceFieldDecimal("totalLeviesExTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                quoteRecord.totalLeviesIncTax = getDataSourceFieldDecimal("totalLeviesIncTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                quoteRecord.totalPaid = getDataSourceFieldDecimal("totalPaid", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                // Unlike the other branches, totalQuantity here
                                                // falls back to 0.0000m. A missing quantity
                                                // therefore formats as "0.0000" rather than "0".
                                                quoteRecord.totalQuantity = getDataSourceFieldDecimal("totalQuantity", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                quoteRecord.totalTax = getDataSourceFieldDecimal("totalTax", dataExport, dataColumns, dataRow, 0.0000m, 0.0000m);
                                                quoteRecord.deliveryContact = getDataSourceFieldString("deliveryContact", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.deliveryOrgName = getDataSourceFieldString("deliveryOrgName", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.deliveryCountryCodeISO2 = getDataSourceFieldString("deliveryCountryCodeISO2", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.deliveryCountryCodeISO3 = getDataSourceFieldString("deliveryCountryCodeISO3", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.deliveryPostcode = getDataSourceFieldString("deliveryPostcode", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.billingContact = getDataSourceFieldString("billingContact", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.billingOrgName = getDataSourceFieldString("billingOrgName", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.billingCountryCodeISO2 = getDataSourceFieldString("billingCountryCodeISO2", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.billingCountryCodeISO3 = getDataSourceFieldString("billingCountryCodeISO3", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.billingPostcode = getDataSourceFieldString("billingPostcode", dataExport, dataColumns, dataRow, "");
                                                // expectedDeliveryDate follows the date fallback
                                                // rules. Quotes read no delivered date.
                                                quoteRecord.expectedDeliveryDate = getDataSourceFieldLong("expectedDeliveryDate", dataExport, dataColumns, dataRow, 0L, DateTime.UtcNow.ToFileTimeUtc());
                                                quoteRecord.freightCarrierCode = getDataSourceFieldString("freightCarrierCode", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.freightCarrierName = getDataSourceFieldString("freightCarrierName", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.freightSystemRefCode = getDataSourceFieldString("freightSystemRefCode", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.freightCarrierConsignCode = getDataSourceFieldString("freightCarrierConsignCode", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.freightCarrierTrackingCode = getDataSourceFieldString("freightCarrierTrackingCode", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.freightCarrierServiceCode = getDataSourceFieldString("freightCarrierServiceCode", dataExport, dataColumns, dataRow, "");
                                                quoteRecord.freightCarrierAccountCode = getDataSourceFieldString("freightCarrierAccountCode", dataExport, dataColumns, dataRow, "");

                                                // Kept quotes are appended in file and row order.
                                                quoteRecordList.Add(quoteRecord);
                                            }
                                        }
                                    }

                                    // The field list is rewritten per processed file.
                                    dataConfigs["dataFields"] = generateColumnList(dataExport.exportFieldMap);

                                    // Per-file success flag, cleared by any later failure.
                                    successfulResult = true;

                                    // Interim message, replaced at the end on success.
                                    results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                                }
                                catch (Exception e)
                                {
                                    // A row error ends the request with message code 4.
                                    results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                                    results.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                    successfulResult = false;
                                    break;
                                }
                            }
                            else
                            {
                                // An unparseable file stops processing and names the file.
                                results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, "Could not parse the CSV file that was located at: " + csvFile + " aborted processing any more files.", DATA_SOURCE_INTERNAL_NAME);
                                results.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                                successfulResult = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // A missing folder returns the incorrect-configuration status.
                        results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 2, "The CSV folder directory could not be found, directory: " + dataExport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                        results.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                        successfulResult = false;
                    }
                }
            }
            catch (Exception e)
            {
                // Failures outside the per-file try land here, such as a bad cast, an unreadable
                // folder listing or a parser exception. They are reported with message code 2 and
                // the incorrect-configuration status.
                results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 2, e.Message, DATA_SOURCE_INTERNAL_NAME);
                results.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                // The flag is cleared so that no partly collected list is attached.
                successfulResult = false;
            }

            // Reached after any branch, or none. Only a true flag copies records, sets configs and
            // reports success.
            if (successfulResult == true)
            {
                // Both the record type and a non-null list are required. Because only the selected
                // branch creates its list, exactly one block below can run.
                if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE && invoiceRecordList != null)
                {
                    // ToArray copies the list into a new array. totalDataRecords counts every
                    // record kept across all files; for example, 3 rows from one file and 2 from
                    // another give 5.
                    results.invoiceRecords = invoiceRecordList.ToArray();
                    results.totalDataRecords = results.invoiceRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_TRANSACTION && transactionRecordList != null)
                {
                    // Transactions are attached the same way, with their count taken from the
                    // array length.
                    results.transactionRecords = transactionRecordList.ToArray();
                    results.totalDataRecords = results.transactionRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE && orderSaleRecordList != null)
                {
                    // Tests the same line-type constant that selected the order sale branch.
                    results.orderSaleRecords = orderSaleRecordList.ToArray();
                    results.totalDataRecords = results.orderSaleRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER && backOrderRecordList != null)
                {
                    // Back orders are attached with their count.
                    results.backOrderRecords = backOrderRecordList.ToArray();
                    results.totalDataRecords = results.backOrderRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT && paymentRecordList != null)
                {
                    // Payments are attached with their count.
                    results.paymentRecords = paymentRecordList.ToArray();
                    results.totalDataRecords = results.paymentRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT && creditRecordList != null)
                {
                    // Credits are attached with their count.
                    results.creditRecords = creditRecordList.ToArray();
                    results.totalDataRecords = results.creditRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_QUOTE && quoteRecordList != null)
                {
                    // Quotes are attached with their count.
                    results.quoteRecords = quoteRecordList.ToArray();
                    results.totalDataRecords = results.quoteRecords.Length;
                }

                // Attaches the dataFields entry written after the last processed file.
                results.configs = dataConfigs;
                // Success replaces the unknown-error status set when the document was created.
                results.resultStatus = WebResultConstants.RESULT_SUCCESS;
                // Message code 1 with the built query, written again after the per-file writes.
                results.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
            }

            // Returns the same document on every path. Callers must read resultStatus and message
            // to learn whether the records are present.
            return results;
        }
    }
}
