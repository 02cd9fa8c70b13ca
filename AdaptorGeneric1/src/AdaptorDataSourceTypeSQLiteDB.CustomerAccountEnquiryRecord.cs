/*
 * Loads one customer account enquiry record of a chosen type, together with its line items, from a
 * SQLite data source. getCustomerAccountEnquiryRecords first fetches the header record for
 * keyRecordID. If that succeeds and the lines mapping points at a SQLite3 source, the lines
 * mapping's query template is filled with the record type, the record ID, a generated WHERE
 * fragment and the customer account ID, then run, and each row's mapped columns are copied into a
 * new line object. The lines are attached to the first header record, which becomes the sole
 * record of its type in a newly built result carrying a "dataFields" config entry. If the header
 * lookup fails, finds nothing, or the lines source is not SQLite3, the lookup's own document is
 * returned instead; an unmatched type or an exception leaves an error status.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;

using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorGeneric1
{
    internal partial class AdaptorDataSourceTypeSQLiteDB
    {
        /// <summary>
        /// Returns a document holding at most one header record of recordType with its lines filled
        /// in. dataExport is the header mapping: it is passed to the header lookup and also
        /// supplies the column list stored under "dataFields". dataLinesExport supplies the lines
        /// query template, its field map, the column aliases and the data source.
        /// keyCustomerAccountID goes both to the lookup, unchanged, and into the lines query.
        /// keyRecordID selects the header and, through the WHERE fragment, its lines. On the
        /// early-return paths the returned object is the lookup's document itself, not the one
        /// built here.
        /// </summary>
        public static ESDocumentCustomerAccountEnquiry getCustomerAccountEnquiryRecord(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, AdaptorDataMapping dataLinesExport, string keyCustomerAccountID, string recordType, string keyRecordID)
        {
            // Starts as RESULT_ERROR_UNKNOWN with a status-5 export message and no record arrays.
            // It reaches the caller unchanged when recordType matches none of the six branches,
            // because then isSuccess stays false and nothing else touches it. Later steps replace
            // its status, and on some paths its message, depending on how the chosen branch ends.
            ESDocumentCustomerAccountEnquiry customerAccountEnquiryResult = new ESDocumentCustomerAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 5, ""), null);

            // Becomes true only after a lines query has been read to its end and the lines have
            // been attached to the header. It is the single gate that lets the final block copy
            // the working list into the result, attach configs and switch the status to
            // RESULT_SUCCESS. A branch that ends in its inner catch leaves it false.
            bool isSuccess = false;

            // Extra values handed back to the caller as the result's configs, but only on the
            // success path. Each branch adds one key, "dataFields". Only one branch runs per call,
            // so Dictionary.Add never meets that key twice here; a second Add of the same key
            // would throw.
            Dictionary<string, string> configs = new Dictionary<string, string>();
            Dictionary<string, int> connectorConfigInt = new Dictionary<string, int>();

            // Invoice working state: a list that will hold the single header record, the header
            // itself, the list of line objects, and the line currently being filled from a row.
            // All four stay null unless the invoice branch passes its checks. The final success
            // block tests the header list for null before publishing it.
            List<ESDRecordCustomerAccountEnquiryInvoice> eDocCustomerAccountEnquiryInvoices = null;
            ESDRecordCustomerAccountEnquiryInvoice eDocCustomerAccountEnquiryInvoice = null;
            List<ESDRecordCustomerAccountEnquiryInvoiceLine> eDocCustomerAccountEnquiryInvoiceLines = null;
            ESDRecordCustomerAccountEnquiryInvoiceLine eDocCustomerAccountEnquiryInvoiceLine = null;

            // Order-sale working state, in the same four-part shape as the invoice variables:
            // header list, header taken from the lookup, line list and the row-by-row line object.
            // Only the order-sale branch assigns them, and its line fields match the invoice line
            // fields one for one.
            List<ESDRecordCustomerAccountEnquiryOrderSale> eDocCustomerAccountEnquiryOrderSales = null;
            ESDRecordCustomerAccountEnquiryOrderSale eDocCustomerAccountEnquiryOrderSale = null;
            List<ESDRecordCustomerAccountEnquiryOrderSaleLine> eDocCustomerAccountEnquiryOrderSaleLines = null;
            ESDRecordCustomerAccountEnquiryOrderSaleLine eDocCustomerAccountEnquiryOrderSaleLine = null;

            // Back-order working state in the same four-part shape. Back-order lines read
            // everything an invoice line reads plus a quantityAvailable column, so this is the
            // only line type here that carries an available quantity.
            List<ESDRecordCustomerAccountEnquiryBackOrder> eDocCustomerAccountEnquiryBackOrders = null;
            ESDRecordCustomerAccountEnquiryBackOrder eDocCustomerAccountEnquiryBackOrder = null;
            List<ESDRecordCustomerAccountEnquiryBackOrderLine> eDocCustomerAccountEnquiryBackOrderLines = null;
            ESDRecordCustomerAccountEnquiryBackOrderLine eDocCustomerAccountEnquiryBackOrderLine = null;

            // Payment working state. Payment lines are the leanest here: besides identifiers,
            // description, currency, line type and language they carry reference key, type and
            // number fields and a single amount, with no quantities, unit, tax code or per-unit
            // prices.
            List<ESDRecordCustomerAccountEnquiryPayment> eDocCustomerAccountEnquiryPayments = null;
            ESDRecordCustomerAccountEnquiryPayment eDocCustomerAccountEnquiryPayment = null;
            List<ESDRecordCustomerAccountEnquiryPaymentLine> eDocCustomerAccountEnquiryPaymentLines = null;
            ESDRecordCustomerAccountEnquiryPaymentLine eDocCustomerAccountEnquiryPaymentLine = null;

            // Credit working state. Credit lines carry one quantity field rather than ordered,
            // delivered and backordered quantities. They have no location fields, and they add
            // reference key, type and number fields like payment lines.
            List<ESDRecordCustomerAccountEnquiryCredit> eDocCustomerAccountEnquiryCredits = null;
            ESDRecordCustomerAccountEnquiryCredit eDocCustomerAccountEnquiryCredit = null;
            List<ESDRecordCustomerAccountEnquiryCreditLine> eDocCustomerAccountEnquiryCreditLines = null;
            ESDRecordCustomerAccountEnquiryCreditLine eDocCustomerAccountEnquiryCreditLine = null;

            // Quote working state. Quote lines carry quantityQuoted instead of the order
            // quantities and add UNSPSC and taxCodeRatePercent, which no other line type here
            // reads.
            List<ESDRecordCustomerAccountEnquiryQuote> eDocCustomerAccountEnquiryQuotes = null;
            ESDRecordCustomerAccountEnquiryQuote eDocCustomerAccountEnquiryQuote = null;
            List<ESDRecordCustomerAccountEnquiryQuoteLine> eDocCustomerAccountEnquiryQuoteLines = null;
            ESDRecordCustomerAccountEnquiryQuoteLine eDocCustomerAccountEnquiryQuoteLine = null;

            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            // Outer guard. Anything thrown outside the per-branch inner try lands in the outer
            // catch and is reported as a connector configuration error. Examples are a null
            // dataExport, a failed cast, or a connection that cannot be opened.
            try
            {

                // Asks the header mapping whether keyCustomerAccountID is declared numeric. That
                // answer, combined with whether the text actually parses, decides if the account
                // ID is placed in the lines SQL bare or as a quoted string literal.
                bool isKeyCustomerAccountIDANumber = isDataMappingFieldANumber(dataExport.exportFieldMap, "keyCustomerAccountID", true);
                long keyCustomerAccountIDInNumber = 0;
                // Defaults to the raw ID text. The raw form is kept only when the mapping says
                // numeric and the text parses as a 64-bit integer; otherwise the quoted form below
                // replaces it.
                string whereKeyCustomerAccountID = keyCustomerAccountID;
                // Either test failing forces quoting. With a numeric mapping, "1042" stays 1042
                // unquoted, while "A-1042" fails TryParse and is quoted. A twenty-digit ID
                // overflows long, so TryParse returns false and it is quoted too.
                // keyCustomerAccountIDInNumber only receives the out value and is not read
                // afterwards.
                if (!isKeyCustomerAccountIDANumber || !long.TryParse(keyCustomerAccountID, out keyCustomerAccountIDInNumber))
                {
                    // Doubles each embedded single quote and then wraps the whole value in single
                    // quotes, the SQL way of writing a quote inside a string literal. For example,
                    // AB'C becomes 'AB''C'. Only the {keyCustomerAccountID} substitution uses this
                    // form; the header lookup receives the original keyCustomerAccountID text.
                    whereKeyCustomerAccountID = "'" + keyCustomerAccountID.Replace("'", "''") + "'";
                }

                // Invoice branch. Its steps are shared by every branch: fetch the header through
                // the list lookup, check it, seed the working list with the first header record,
                // and build a WHERE fragment on the header key. It then fills the lines query
                // template, runs it on the lines data source, maps each row to a line, and
                // attaches the lines to the header.
                if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE)
                {
                    // Reuses the header listing query with the same account and record type, all
                    // four numeric arguments set to 0, "false" and empty strings for the other
                    // text arguments, and keyRecordID URL-encoded. The returned document's
                    // invoiceRecords array is what the check below inspects.
                    ESDocumentCustomerAccountEnquiry customerAccountEnquiry = AdaptorDataSourceTypeSQLiteDB.getCustomerAccountEnquiryRecords(adaptor, dataExport, keyCustomerAccountID,
                                                                                                                                            recordType, 0, 0, 0, 0,
                                                                                                                                            "false", "",
                                                                                                                                            System.Web.HttpUtility.UrlEncode(keyRecordID), "");
                    // Continues only if all four hold: the lookup succeeded, it returned at least
                    // one invoice, dataLinesExport has a data source, and that source is SQLite3.
                    // The type check is also what the later cast to AdaptorDataSourceSQLiteDB
                    // relies on. If any condition fails, the else path returns the lookup's
                    // document as it stands.
                    if (customerAccountEnquiry.resultStatus == WebResultConstants.RESULT_SUCCESS &&
                        customerAccountEnquiry.invoiceRecords.Length >= 1 &&
                        dataLinesExport.adaptorDataSource != null &&
                        dataLinesExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3
                    ) {
                        // Fresh lists for this call. The header list only ever receives one
                        // element, so the published invoiceRecords array has length 1.
                        eDocCustomerAccountEnquiryInvoices = new List<ESDRecordCustomerAccountEnquiryInvoice>();
                        eDocCustomerAccountEnquiryInvoiceLines = new List<ESDRecordCustomerAccountEnquiryInvoiceLine>();
                        // Only the first invoice is used, even if the lookup returned several. The
                        // element is a reference to the object inside the lookup's document, so
                        // assigning its lines later changes that same instance.
                        eDocCustomerAccountEnquiryInvoice = customerAccountEnquiry.invoiceRecords[0];
                        eDocCustomerAccountEnquiryInvoices.Add(eDocCustomerAccountEnquiryInvoice);

                        //Build Where clause
                        string whereClause = " AND " + dataLinesExport.getDataMappingSourceField("keyInvoiceID") + " = ";
                        // The fragment compares the lines mapping's source column for keyInvoiceID
                        // with keyRecordID. Because it begins with " AND ", it only forms valid
                        // SQL where the template already has a preceding condition. The parsed
                        // number held in this variable is discarded.
                        long keyInvoiceLineIDInNumber = 0;
                        // Applies the same bare-or-quoted rule as for the account ID, but judged
                        // against the lines mapping's declaration of keyInvoiceID. Both tests must
                        // pass for the ID to go in unquoted.
                        if (isDataMappingFieldANumber(dataLinesExport.exportFieldMap, "keyInvoiceID", true) &&
                            long.TryParse(keyRecordID, out keyInvoiceLineIDInNumber)
                        ) {
                            // Example: with a numeric field and keyRecordID "5531", the fragment
                            // becomes " AND " plus the source column name plus " = 5531".
                            whereClause += keyRecordID;
                        }
                        else
                        {
                            // Example: keyRecordID "INV'7" gives a fragment ending in = 'INV''7'.
                            // A numeric field paired with a non-numeric ID such as "INV7" also
                            // takes this quoted path.
                            whereClause += "'" + keyRecordID.Replace("'", "''") + "'";
                        }

                        // {keyRecordID} receives the ID with quotes doubled but with no
                        // surrounding quotes, so any template that uses it supplies its own
                        // quoting. {whereClause} receives the fragment and {keyCustomerAccountID}
                        // the bare-or-quoted account value. The calls are chained, so each works
                        // on the text produced by the one before; a placeholder absent from the
                        // template has no effect.
                        string query = dataLinesExport.builtDataQuery
                                        .Replace("{recordType}", recordType)
                                        .Replace("{keyRecordID}", keyRecordID.Replace("'", "''"))
                                        .Replace("{whereClause}", whereClause)
                                        .Replace("{keyCustomerAccountID}", whereKeyCustomerAccountID);

                        // The cast depends on the SQLITE3 type ID checked above and gives access
                        // to dataSourceFilePath, the only property of the source used here.
                        var dataSource = (AdaptorDataSourceSQLiteDB)dataLinesExport.adaptorDataSource;
                        // The connection string comes from getDatabaseConnectionString for that
                        // file path. The connection and command are created per call and are not
                        // shared between branches or between calls.
                        SQLiteConnection sqliteConnection = new SQLiteConnection(AdaptorDataSourceTypeSQLiteDB.getDatabaseConnectionString(dataSource.dataSourceFilePath));
                        SQLiteCommand sqliteCommand = new SQLiteCommand(query, sqliteConnection);
                        // Opened before the inner try, so a file that cannot be opened goes to the
                        // outer catch and is reported as incorrect configuration, not as a data
                        // source processing error.
                        sqliteConnection.Open();

                        // Inner guard around execution and row mapping. A SQL error, an alias not
                        // present as a result column, or a value Convert.ToDecimal cannot handle
                        // ends the read. The status becomes RESULT_ERROR_DATA_SOURCE_PROCESSING
                        // and isSuccess stays false, so no partial line list reaches the result.
                        try
                        {
                            // The reader moves forward one row at a time. A query that returns no
                            // rows is not an error: the loop body never runs and the invoice ends
                            // up with a zero-length lines array.
                            SQLiteDataReader queryResult = sqliteCommand.ExecuteReader();
                            while (queryResult.Read())
                            {
                                // A new line object per row. Any property whose field is not in
                                // the map, or whose column holds NULL, keeps the object's default
                                // value.
                                eDocCustomerAccountEnquiryInvoiceLine = new ESDRecordCustomerAccountEnquiryInvoiceLine();

                                // Every field follows this pattern. It is read only if its key is
                                // in the lines field map, and the column is found through the
                                // mapping's alias for that key. A mapped field whose alias is not
                                // a column of the result makes the reader's indexer throw, ending
                                // the branch in the inner catch. NULL skips the assignment.
                                if (dataLinesExport.exportFieldMap.ContainsKey("keyInvoiceLineID") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("keyInvoiceLineID")] != DBNull.Value
                                ) {
                                    // Text fields use ToString on whatever SQLite returned, so an
                                    // INTEGER key column of 901 becomes the string "901" and a
                                    // REAL becomes its decimal text.
                                    eDocCustomerAccountEnquiryInvoiceLine.keyInvoiceLineID = queryResult[dataLinesExport.getDataMappingFieldAlias("keyInvoiceLineID")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("description") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("description")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryInvoiceLine.description = queryResult[dataLinesExport.getDataMappingFieldAlias("description")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("currencyCode") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("currencyCode")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryInvoiceLine.currencyCode = queryResult[dataLinesExport.getDataMappingFieldAlias("currencyCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineItemCode") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("lineItemCode")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryInvoiceLine.lineItemCode = queryResult[dataLinesExport.getDataMappingFieldAlias("lineItemCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineItemID") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("lineItemID")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryInvoiceLine.lineItemID = queryResult[dataLinesExport.getDataMappingFieldAlias("lineItemID")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineType") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("lineType")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryInvoiceLine.lineType = queryResult[dataLinesExport.getDataMappingFieldAlias("lineType")].ToString();
                                }
                                // Location code and key location ID are read separately. Mapping
                                // one does not imply the other, and either can be absent from the
                                // line.
                                if (dataLinesExport.exportFieldMap.ContainsKey("locationCode") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("locationCode")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryInvoiceLine.locationCode = queryResult[dataLinesExport.getDataMappingFieldAlias("locationCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("keyLocationID") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryInvoiceLine.keyLocationID = queryResult[dataLinesExport.getDataMappingFieldAlias("keyLocationID")].ToString();
                                }
                                // The three quantities are independent reads. Nothing relates
                                // backordered to ordered minus delivered; each property holds
                                // exactly what its column holds.
                                if (dataLinesExport.exportFieldMap.ContainsKey("quantityBackordered") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("quantityBackordered")] != DBNull.Value
                                ) {
                                    // Numeric fields go through Convert.ToDecimal: INTEGER 3 gives
                                    // 3, REAL 2.5 gives 2.5, and TEXT "12.50" is parsed with the
                                    // current culture. Text that is not a number throws
                                    // FormatException, and a REAL outside decimal's range throws
                                    // OverflowException; either aborts the whole line read.
                                    eDocCustomerAccountEnquiryInvoiceLine.quantityBackordered = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("quantityBackordered")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("quantityDelivered") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("quantityDelivered")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryInvoiceLine.quantityDelivered = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("quantityDelivered")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("quantityOrdered") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("quantityOrdered")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryInvoiceLine.quantityOrdered = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("quantityOrdered")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("taxCode") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("taxCode")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryInvoiceLine.taxCode = queryResult[dataLinesExport.getDataMappingFieldAlias("taxCode")].ToString();
                                }
                                // The ex-tax, inc-tax and tax totals are read independently. The
                                // code neither computes nor checks one from the others, so
                                // inconsistent source data passes through as is.
                                if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceExTax") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("totalPriceExTax")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryInvoiceLine.totalPriceExTax = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("totalPriceExTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceIncTax") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("totalPriceIncTax")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryInvoiceLine.totalPriceIncTax = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("totalPriceIncTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceTax") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("totalPriceTax")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryInvoiceLine.totalPriceTax = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("totalPriceTax")]);
                                }
                                // Unit is copied as text. It sits between the totals and the
                                // per-unit prices, which use the same decimal conversion as the
                                // totals.
                                if (dataLinesExport.exportFieldMap.ContainsKey("unit") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("unit")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryInvoiceLine.unit = queryResult[dataLinesExport.getDataMappingFieldAlias("unit")].ToString();
                                }
                                // Per-unit prices follow the same rules as the totals: three
                                // separate reads converted to decimal, with NULL leaving the
                                // line's default in place.
                                if (dataLinesExport.exportFieldMap.ContainsKey("priceExTax") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("priceExTax")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryInvoiceLine.priceExTax = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("priceExTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("priceIncTax") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("priceIncTax")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryInvoiceLine.priceIncTax = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("priceIncTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("priceTax") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("priceTax")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryInvoiceLine.priceTax = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("priceTax")]);
                                }
                                // Language and the two reference codes are plain text copies,
                                // taken only when mapped and not NULL.
                                if (dataLinesExport.exportFieldMap.ContainsKey("language") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("language")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryInvoiceLine.language = queryResult[dataLinesExport.getDataMappingFieldAlias("language")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineCode") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("referenceLineCode")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryInvoiceLine.referenceLineCode = queryResult[dataLinesExport.getDataMappingFieldAlias("referenceLineCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineItemCode") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryInvoiceLine.referenceLineItemCode = queryResult[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")].ToString();
                                }

                                if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineItemCode") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryInvoiceLine.referenceLineItemCode = queryResult[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")].ToString();
                                }
                                // The line is added only after every field has been read, so a row
                                // that throws partway through is never added to the list.
                                eDocCustomerAccountEnquiryInvoiceLines.Add(eDocCustomerAccountEnquiryInvoiceLine);
                            }

                            // Stores the header mapping's column list from dataExport, not the
                            // lines mapping, under "dataFields". It reaches the caller only
                            // through the success block at the end.
                            configs.Add("dataFields", AdaptorDataSourceTypeSQLiteDB.generateColumnList(dataExport.exportFieldMap));
                            // ToArray copies the collected lines into the header's lines array. An
                            // empty result set yields a zero-length array rather than null.
                            eDocCustomerAccountEnquiryInvoice.lines = eDocCustomerAccountEnquiryInvoiceLines.ToArray();
                            // Set only after every row has been mapped. From here the final block
                            // builds the returned document from the invoice list.
                            isSuccess = true;
                            customerAccountEnquiryResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, query, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
                        }
                        catch (Exception e)
                        {
                            Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, e.Message + " Query: " + query, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
                            // Marks the result as a data source processing error. With isSuccess
                            // still false the final block is skipped, so the returned document
                            // carries no invoice records.
                            customerAccountEnquiryResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }

                        // Reached whether the read completed or was caught, since the inner catch
                        // takes every exception type.
                        sqliteConnection.Close();
                    }
                    else
                    {
                        // Early exit with the lookup's document. This covers a failed lookup, an
                        // empty invoiceRecords array, and a lines mapping with no SQLite3 source.
                        // In the last two cases the status can still be RESULT_SUCCESS, just
                        // without any lines attached.
                        return customerAccountEnquiry;
                    }
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE)
                {
                    // Order-sale branch. It follows the invoice branch step for step, but reads
                    // headers from orderSaleRecords, builds its WHERE fragment on keyOrderSaleID,
                    // and takes line identifiers from keyOrderSaleLineID. The lookup call receives
                    // the same fixed arguments as in the invoice branch.
                    ESDocumentCustomerAccountEnquiry customerAccountEnquiry = AdaptorDataSourceTypeSQLiteDB.getCustomerAccountEnquiryRecords(adaptor, dataExport, keyCustomerAccountID,
                                                                                                                                            recordType, 0, 0, 0, 0,
                                                                                                                                            "false", "",
                                                                                                                                            System.Web.HttpUtility.UrlEncode(keyRecordID), "");
                    // Same four-part gate as for invoices, checked against orderSaleRecords.
                    // Failing any part sends the lookup document straight back through the else
                    // path.
                    if (customerAccountEnquiry.resultStatus == WebResultConstants.RESULT_SUCCESS &&
                        customerAccountEnquiry.orderSaleRecords.Length >= 1 &&
                        dataLinesExport.adaptorDataSource != null &&
                        dataLinesExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3
                    ) {
                        eDocCustomerAccountEnquiryOrderSales = new List<ESDRecordCustomerAccountEnquiryOrderSale>();
                        eDocCustomerAccountEnquiryOrderSaleLines = new List<ESDRecordCustomerAccountEnquiryOrderSaleLine>();
                        // Only the first order sale from the lookup is used, and it is the same
                        // object held in the lookup's array, so setting its lines affects that
                        // instance.
                        eDocCustomerAccountEnquiryOrderSale = customerAccountEnquiry.orderSaleRecords[0];
                        eDocCustomerAccountEnquiryOrderSales.Add(eDocCustomerAccountEnquiryOrderSale);

                        //Build Where clause
                        string whereClause = " AND " + dataLinesExport.getDataMappingSourceField("keyOrderSaleID") + " = ";
                        long keyOrderSaleLineIDInNumber = 0;
                        // The numeric test looks up keyOrderSaleID in the lines mapping. For
                        // example, a numeric field with ID "880" gives the fragment " AND " +
                        // column + " = 880", while "SO-880" is quoted.
                        if (isDataMappingFieldANumber(dataLinesExport.exportFieldMap, "keyOrderSaleID", true) &&
                            long.TryParse(keyRecordID, out keyOrderSaleLineIDInNumber)
                        ) {
                            whereClause += keyRecordID;
                        }
                        else
                        {
                            whereClause += "'" + keyRecordID.Replace("'", "''") + "'";
                        }

                        // Same chained substitution as the invoice branch. recordType is inserted
                        // verbatim, and the account value is the one already decided bare or
                        // quoted before the branches.
                        string query = dataLinesExport.builtDataQuery
                                        .Replace("{recordType}", recordType)
                                        .Replace("{keyRecordID}", keyRecordID.Replace("'", "''"))
                                        .Replace("{whereClause}", whereClause)
                                        .Replace("{keyCustomerAccountID}", whereKeyCustomerAccountID);

                        var dataSource = (AdaptorDataSourceSQLiteDB)dataLinesExport.adaptorDataSource;
                        SQLiteConnection sqliteConnection = new SQLiteConnection(AdaptorDataSourceTypeSQLiteDB.getDatabaseConnectionString(dataSource.dataSourceFilePath));
                        SQLiteCommand sqliteCommand = new SQLiteCommand(query, sqliteConnection);
                        // Opening here, outside the inner try, sends an open failure to the outer
                        // catch as a configuration error.
                        sqliteConnection.Open();

                        try
                        {
                            SQLiteDataReader queryResult = sqliteCommand.ExecuteReader();
                            // Each row becomes one order-sale line; zero rows give an empty lines
                            // array and still count as success.
                            while (queryResult.Read())
                            {
                                eDocCustomerAccountEnquiryOrderSaleLine = new ESDRecordCustomerAccountEnquiryOrderSaleLine();

                                // The line key is copied as text. Like every other field, it is
                                // skipped when unmapped or NULL, leaving the line's default.
                                if (dataLinesExport.exportFieldMap.ContainsKey("keyOrderSaleLineID") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("keyOrderSaleLineID")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryOrderSaleLine.keyOrderSaleLineID = queryResult[dataLinesExport.getDataMappingFieldAlias("keyOrderSaleLineID")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("description") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("description")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryOrderSaleLine.description = queryResult[dataLinesExport.getDataMappingFieldAlias("description")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("currencyCode") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("currencyCode")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryOrderSaleLine.currencyCode = queryResult[dataLinesExport.getDataMappingFieldAlias("currencyCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineItemCode") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("lineItemCode")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryOrderSaleLine.lineItemCode = queryResult[dataLinesExport.getDataMappingFieldAlias("lineItemCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineItemID") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("lineItemID")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryOrderSaleLine.lineItemID = queryResult[dataLinesExport.getDataMappingFieldAlias("lineItemID")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineType") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("lineType")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryOrderSaleLine.lineType = queryResult[dataLinesExport.getDataMappingFieldAlias("lineType")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("locationCode") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("locationCode")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryOrderSaleLine.locationCode = queryResult[dataLinesExport.getDataMappingFieldAlias("locationCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("keyLocationID") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryOrderSaleLine.keyLocationID = queryResult[dataLinesExport.getDataMappingFieldAlias("keyLocationID")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("quantityBackordered") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("quantityBackordered")] != DBNull.Value
                                ) {
                                    // Quantities use Convert.ToDecimal: numeric columns convert
                                    // directly, and text is parsed with the current culture. A
                                    // value that cannot be converted aborts the entire order-sale
                                    // read through the inner catch.
                                    eDocCustomerAccountEnquiryOrderSaleLine.quantityBackordered = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("quantityBackordered")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("quantityDelivered") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("quantityDelivered")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryOrderSaleLine.quantityDelivered = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("quantityDelivered")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("quantityOrdered") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("quantityOrdered")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryOrderSaleLine.quantityOrdered = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("quantityOrdered")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("taxCode") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("taxCode")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryOrderSaleLine.taxCode = queryResult[dataLinesExport.getDataMappingFieldAlias("taxCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceExTax") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("totalPriceExTax")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryOrderSaleLine.totalPriceExTax = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("totalPriceExTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceIncTax") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("totalPriceIncTax")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryOrderSaleLine.totalPriceIncTax = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("totalPriceIncTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceTax") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("totalPriceTax")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryOrderSaleLine.totalPriceTax = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("totalPriceTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("unit") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("unit")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryOrderSaleLine.unit = queryResult[dataLinesExport.getDataMappingFieldAlias("unit")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("priceExTax") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("priceExTax")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryOrderSaleLine.priceExTax = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("priceExTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("priceIncTax") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("priceIncTax")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryOrderSaleLine.priceIncTax = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("priceIncTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("priceTax") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("priceTax")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryOrderSaleLine.priceTax = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("priceTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("language") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("language")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryOrderSaleLine.language = queryResult[dataLinesExport.getDataMappingFieldAlias("language")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineCode") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("referenceLineCode")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryOrderSaleLine.referenceLineCode = queryResult[dataLinesExport.getDataMappingFieldAlias("referenceLineCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineItemCode") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryOrderSaleLine.referenceLineItemCode = queryResult[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")].ToString();
                                }

                                if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineItemCode") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryOrderSaleLine.referenceLineItemCode = queryResult[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")].ToString();
                                }
                                // Appended only once all field reads for the row have completed.
                                eDocCustomerAccountEnquiryOrderSaleLines.Add(eDocCustomerAccountEnquiryOrderSaleLine);
                            }

                            // Adds the header mapping's column list under "dataFields". This
                            // single Add is the only write to configs in this branch.
                            configs.Add("dataFields", AdaptorDataSourceTypeSQLiteDB.generateColumnList(dataExport.exportFieldMap));
                            // Attaches the collected lines to the order-sale header as a new
                            // array.
                            eDocCustomerAccountEnquiryOrderSale.lines = eDocCustomerAccountEnquiryOrderSaleLines.ToArray();
                            isSuccess = true;
                            customerAccountEnquiryResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, query, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
                        }
                        catch (Exception e)
                        {
                            Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, e.Message + " Query: " + query, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
                            // A read failure sets the data source processing status and leaves
                            // isSuccess false, so no order-sale record is published.
                            customerAccountEnquiryResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }

                        // Closes the connection after the read or its caught failure.
                        sqliteConnection.Close();
                    }
                    else
                    {
                        // Returns the lookup's own document when the gate failed. Its status may
                        // be success with no order sales, or success with the header but no lines.
                        return customerAccountEnquiry;
                    }
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER)
                {
                    // Back-order branch. It mirrors the invoice branch but reads headers from
                    // backOrderRecords, keys the WHERE fragment on keyBackOrderID, and takes each
                    // line key from keyBackOrderLineID.
                    ESDocumentCustomerAccountEnquiry customerAccountEnquiry = AdaptorDataSourceTypeSQLiteDB.getCustomerAccountEnquiryRecords(adaptor, dataExport, keyCustomerAccountID,
                                                                                                                                            recordType, 0, 0, 0, 0,
                                                                                                                                            "false", "",
                                                                                                                                            System.Web.HttpUtility.UrlEncode(keyRecordID), "");
                    // Proceeds only for a successful lookup with at least one back order and a
                    // SQLite3 lines source; otherwise the lookup result is returned.
                    if (customerAccountEnquiry.resultStatus == WebResultConstants.RESULT_SUCCESS &&
                        customerAccountEnquiry.backOrderRecords.Length >= 1 &&
                        dataLinesExport.adaptorDataSource != null &&
                        dataLinesExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3
                    ) {
                        eDocCustomerAccountEnquiryBackOrders = new List<ESDRecordCustomerAccountEnquiryBackOrder>();
                        eDocCustomerAccountEnquiryBackOrderLines = new List<ESDRecordCustomerAccountEnquiryBackOrderLine>();
                        // Takes the first back order from the lookup; any further ones in the
                        // array are ignored.
                        eDocCustomerAccountEnquiryBackOrder = customerAccountEnquiry.backOrderRecords[0];
                        eDocCustomerAccountEnquiryBackOrders.Add(eDocCustomerAccountEnquiryBackOrder);

                        //Build Where clause
                        string whereClause = " AND " + dataLinesExport.getDataMappingSourceField("keyBackOrderID") + " = ";
                        long keyBackOrderLineIDInNumber = 0;
                        // The bare-or-quoted decision for the record ID uses the lines mapping's
                        // keyBackOrderID declaration. For example, "77" under a numeric field
                        // stays 77, and "BO'77" becomes 'BO''77'.
                        if (isDataMappingFieldANumber(dataLinesExport.exportFieldMap, "keyBackOrderID", true) &&
                            long.TryParse(keyRecordID, out keyBackOrderLineIDInNumber)
                        ) {
                            whereClause += keyRecordID;
                        }
                        else
                        {
                            whereClause += "'" + keyRecordID.Replace("'", "''") + "'";
                        }

                        // The template receives the same four substitutions as in the other
                        // branches, in the same order.
                        string query = dataLinesExport.builtDataQuery
                                        .Replace("{recordType}", recordType)
                                        .Replace("{keyRecordID}", keyRecordID.Replace("'", "''"))
                                        .Replace("{whereClause}", whereClause)
                                        .Replace("{keyCustomerAccountID}", whereKeyCustomerAccountID);

                        var dataSource = (AdaptorDataSourceSQLiteDB)dataLinesExport.adaptorDataSource;
                        SQLiteConnection sqliteConnection = new SQLiteConnection(AdaptorDataSourceTypeSQLiteDB.getDatabaseConnectionString(dataSource.dataSourceFilePath));
                        SQLiteCommand sqliteCommand = new SQLiteCommand(query, sqliteConnection);
                        // As in every branch, Open sits outside the inner try.
                        sqliteConnection.Open();

                        try
                        {
                            SQLiteDataReader queryResult = sqliteCommand.ExecuteReader();
                            // One back-order line per row; an empty result leaves the header with
                            // a zero-length lines array.
                            while (queryResult.Read())
                            {
                                eDocCustomerAccountEnquiryBackOrderLine = new ESDRecordCustomerAccountEnquiryBackOrderLine();

                                // The back-order line key is copied as text when mapped and not
                                // NULL.
                                if (dataLinesExport.exportFieldMap.ContainsKey("keyBackOrderLineID") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("keyBackOrderLineID")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryBackOrderLine.keyBackOrderLineID = queryResult[dataLinesExport.getDataMappingFieldAlias("keyBackOrderLineID")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("description") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("description")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryBackOrderLine.description = queryResult[dataLinesExport.getDataMappingFieldAlias("description")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("currencyCode") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("currencyCode")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryBackOrderLine.currencyCode = queryResult[dataLinesExport.getDataMappingFieldAlias("currencyCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineItemCode") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("lineItemCode")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryBackOrderLine.lineItemCode = queryResult[dataLinesExport.getDataMappingFieldAlias("lineItemCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineItemID") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("lineItemID")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryBackOrderLine.lineItemID = queryResult[dataLinesExport.getDataMappingFieldAlias("lineItemID")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineType") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("lineType")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryBackOrderLine.lineType = queryResult[dataLinesExport.getDataMappingFieldAlias("lineType")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("locationCode") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("locationCode")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryBackOrderLine.locationCode = queryResult[dataLinesExport.getDataMappingFieldAlias("locationCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("keyLocationID") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryBackOrderLine.keyLocationID = queryResult[dataLinesExport.getDataMappingFieldAlias("keyLocationID")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("quantityBackordered") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("quantityBackordered")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryBackOrderLine.quantityBackordered = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("quantityBackordered")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("quantityDelivered") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("quantityDelivered")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryBackOrderLine.quantityDelivered = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("quantityDelivered")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("quantityOrdered") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("quantityOrdered")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryBackOrderLine.quantityOrdered = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("quantityOrdered")]);
                                }
                                // quantityAvailable is read only in this branch. Like the other
                                // quantities it is converted to decimal, so a text value that does
                                // not parse aborts the read.
                                if (dataLinesExport.exportFieldMap.ContainsKey("quantityAvailable") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("quantityAvailable")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryBackOrderLine.quantityAvailable = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("quantityAvailable")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("taxCode") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("taxCode")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryBackOrderLine.taxCode = queryResult[dataLinesExport.getDataMappingFieldAlias("taxCode")].ToString();
                                }
                                // Totals and per-unit prices are independent decimal reads,
                                // exactly as in the invoice branch.
                                if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceExTax") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("totalPriceExTax")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryBackOrderLine.totalPriceExTax = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("totalPriceExTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceIncTax") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("totalPriceIncTax")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryBackOrderLine.totalPriceIncTax = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("totalPriceIncTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceTax") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("totalPriceTax")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryBackOrderLine.totalPriceTax = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("totalPriceTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("unit") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("unit")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryBackOrderLine.unit = queryResult[dataLinesExport.getDataMappingFieldAlias("unit")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("priceExTax") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("priceExTax")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryBackOrderLine.priceExTax = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("priceExTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("priceIncTax") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("priceIncTax")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryBackOrderLine.priceIncTax = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("priceIncTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("priceTax") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("priceTax")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryBackOrderLine.priceTax = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("priceTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("language") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("language")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryBackOrderLine.language = queryResult[dataLinesExport.getDataMappingFieldAlias("language")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineCode") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("referenceLineCode")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryBackOrderLine.referenceLineCode = queryResult[dataLinesExport.getDataMappingFieldAlias("referenceLineCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineItemCode") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryBackOrderLine.referenceLineItemCode = queryResult[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")].ToString();
                                }

                                if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineItemCode") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryBackOrderLine.referenceLineItemCode = queryResult[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")].ToString();
                                }
                                // Each fully mapped back-order line is appended in row order, so
                                // lines keep the order the query returned them in.
                                eDocCustomerAccountEnquiryBackOrderLines.Add(eDocCustomerAccountEnquiryBackOrderLine);
                            }

                            // "dataFields" again comes from the header mapping, not the lines
                            // mapping.
                            configs.Add("dataFields", AdaptorDataSourceTypeSQLiteDB.generateColumnList(dataExport.exportFieldMap));
                            // Copies the line list into the header's lines array.
                            eDocCustomerAccountEnquiryBackOrder.lines = eDocCustomerAccountEnquiryBackOrderLines.ToArray();
                            isSuccess = true;
                            customerAccountEnquiryResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, query, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
                        }
                        catch (Exception e)
                        {
                            Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, e.Message + " Query: " + query, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
                            // A failure inside the read sets the processing-error status;
                            // isSuccess stays false and no back-order records are published.
                            customerAccountEnquiryResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }

                        // Closed on both the completed and the caught path.
                        sqliteConnection.Close();
                    }
                    else
                    {
                        // Hands back the lookup document unchanged when the gate fails.
                        return customerAccountEnquiry;
                    }
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT)
                {
                    // Credit branch. It uses creditRecords, keys the WHERE fragment on
                    // keyCreditID, and maps credit lines, which differ from invoice lines in
                    // having a single quantity, no location fields, and reference key, type and
                    // number fields.
                    ESDocumentCustomerAccountEnquiry customerAccountEnquiry = AdaptorDataSourceTypeSQLiteDB.getCustomerAccountEnquiryRecords(adaptor, dataExport, keyCustomerAccountID,
                                                                                                                                            recordType, 0, 0, 0, 0,
                                                                                                                                            "false", "",
                                                                                                                                            System.Web.HttpUtility.UrlEncode(keyRecordID), "");
                    // Same gate as the other branches, applied to creditRecords.
                    if (customerAccountEnquiry.resultStatus == WebResultConstants.RESULT_SUCCESS &&
                        customerAccountEnquiry.creditRecords.Length >= 1 &&
                        dataLinesExport.adaptorDataSource != null &&
                        dataLinesExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3
                    ) {
                        eDocCustomerAccountEnquiryCredits = new List<ESDRecordCustomerAccountEnquiryCredit>();
                        eDocCustomerAccountEnquiryCreditLines = new List<ESDRecordCustomerAccountEnquiryCreditLine>();
                        // Uses the first credit record only; its lines are set on that same
                        // object.
                        eDocCustomerAccountEnquiryCredit = customerAccountEnquiry.creditRecords[0];
                        eDocCustomerAccountEnquiryCredits.Add(eDocCustomerAccountEnquiryCredit);

                        //Build Where clause
                        string whereClause = " AND " + dataLinesExport.getDataMappingSourceField("keyCreditID") + " = ";
                        long keyCreditLineIDInNumber = 0;
                        // The record ID goes in bare only if the lines mapping declares
                        // keyCreditID numeric and the ID parses as a long; otherwise it is quoted
                        // with inner quotes doubled.
                        if (isDataMappingFieldANumber(dataLinesExport.exportFieldMap, "keyCreditID", true) &&
                            long.TryParse(keyRecordID, out keyCreditLineIDInNumber)
                        ) {
                            whereClause += keyRecordID;
                        }
                        else
                        {
                            whereClause += "'" + keyRecordID.Replace("'", "''") + "'";
                        }

                        // Same chained template substitution as the other branches.
                        string query = dataLinesExport.builtDataQuery
                                        .Replace("{recordType}", recordType)
                                        .Replace("{keyRecordID}", keyRecordID.Replace("'", "''"))
                                        .Replace("{whereClause}", whereClause)
                                        .Replace("{keyCustomerAccountID}", whereKeyCustomerAccountID);

                        var dataSource = (AdaptorDataSourceSQLiteDB)dataLinesExport.adaptorDataSource;
                        SQLiteConnection sqliteConnection = new SQLiteConnection(AdaptorDataSourceTypeSQLiteDB.getDatabaseConnectionString(dataSource.dataSourceFilePath));
                        SQLiteCommand sqliteCommand = new SQLiteCommand(query, sqliteConnection);
                        // Open failure here is handled by the outer catch.
                        sqliteConnection.Open();

                        try
                        {
                            SQLiteDataReader queryResult = sqliteCommand.ExecuteReader();
                            // One credit line per row; no rows means an empty lines array and
                            // success.
                            while (queryResult.Read())
                            {
                                eDocCustomerAccountEnquiryCreditLine = new ESDRecordCustomerAccountEnquiryCreditLine();

                                // The credit line key is copied as text when mapped and not NULL.
                                if (dataLinesExport.exportFieldMap.ContainsKey("keyCreditLineID") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("keyCreditLineID")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryCreditLine.keyCreditLineID = queryResult[dataLinesExport.getDataMappingFieldAlias("keyCreditLineID")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("description") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("description")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryCreditLine.description = queryResult[dataLinesExport.getDataMappingFieldAlias("description")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("currencyCode") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("currencyCode")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryCreditLine.currencyCode = queryResult[dataLinesExport.getDataMappingFieldAlias("currencyCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineItemCode") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("lineItemCode")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryCreditLine.lineItemCode = queryResult[dataLinesExport.getDataMappingFieldAlias("lineItemCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineItemID") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("lineItemID")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryCreditLine.lineItemID = queryResult[dataLinesExport.getDataMappingFieldAlias("lineItemID")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineType") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("lineType")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryCreditLine.lineType = queryResult[dataLinesExport.getDataMappingFieldAlias("lineType")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("taxCode") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("taxCode")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryCreditLine.taxCode = queryResult[dataLinesExport.getDataMappingFieldAlias("taxCode")].ToString();
                                }
                                // quantity is the only quantity field on a credit line and is
                                // converted to decimal like the others.
                                if (dataLinesExport.exportFieldMap.ContainsKey("quantity") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("quantity")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryCreditLine.quantity = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("quantity")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceExTax") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("totalPriceExTax")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryCreditLine.totalPriceExTax = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("totalPriceExTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceIncTax") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("totalPriceIncTax")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryCreditLine.totalPriceIncTax = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("totalPriceIncTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceTax") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("totalPriceTax")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryCreditLine.totalPriceTax = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("totalPriceTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("unit") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("unit")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryCreditLine.unit = queryResult[dataLinesExport.getDataMappingFieldAlias("unit")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("priceExTax") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("priceExTax")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryCreditLine.priceExTax = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("priceExTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("priceIncTax") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("priceIncTax")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryCreditLine.priceIncTax = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("priceIncTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("priceTax") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("priceTax")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryCreditLine.priceTax = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("priceTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("language") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("language")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryCreditLine.language = queryResult[dataLinesExport.getDataMappingFieldAlias("language")].ToString();
                                }
                                // The three reference fields are plain text copies, each read only
                                // when mapped and not NULL.
                                if (dataLinesExport.exportFieldMap.ContainsKey("referenceKeyID") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("referenceKeyID")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryCreditLine.referenceKeyID = queryResult[dataLinesExport.getDataMappingFieldAlias("referenceKeyID")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("referenceType") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("referenceType")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryCreditLine.referenceType = queryResult[dataLinesExport.getDataMappingFieldAlias("referenceType")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("referenceNumber") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("referenceNumber")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryCreditLine.referenceNumber = queryResult[dataLinesExport.getDataMappingFieldAlias("referenceNumber")].ToString();
                                }
                                // Appended after all its fields are read.
                                eDocCustomerAccountEnquiryCreditLines.Add(eDocCustomerAccountEnquiryCreditLine);
                            }

                            // Adds "dataFields" from the header mapping's field map.
                            configs.Add("dataFields", AdaptorDataSourceTypeSQLiteDB.generateColumnList(dataExport.exportFieldMap));
                            // Attaches the lines to the credit header as an array.
                            eDocCustomerAccountEnquiryCredit.lines = eDocCustomerAccountEnquiryCreditLines.ToArray();
                            isSuccess = true;
                            customerAccountEnquiryResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, query, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
                        }
                        catch (Exception e)
                        {
                            Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, e.Message + " Query: " + query, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
                            // A read failure sets the processing-error status and prevents
                            // publication of the credit record.
                            customerAccountEnquiryResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }

                        // Connection closed after the read or the caught failure.
                        sqliteConnection.Close();
                    }
                    else
                    {
                        // Lookup document returned as is when the credit gate fails.
                        return customerAccountEnquiry;
                    }
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT)
                {
                    // Payment branch. It uses paymentRecords and keys the WHERE fragment on
                    // keyPaymentID. Its lines have the smallest field set here, ending with a
                    // decimal amount.
                    ESDocumentCustomerAccountEnquiry customerAccountEnquiry = AdaptorDataSourceTypeSQLiteDB.getCustomerAccountEnquiryRecords(adaptor, dataExport, keyCustomerAccountID,
                                                                                                                                            recordType, 0, 0, 0, 0,
                                                                                                                                            "false", "",
                                                                                                                                            System.Web.HttpUtility.UrlEncode(keyRecordID), "");
                    // Same four-part gate, applied to paymentRecords.
                    if (customerAccountEnquiry.resultStatus == WebResultConstants.RESULT_SUCCESS &&
                        customerAccountEnquiry.paymentRecords.Length >= 1 &&
                        dataLinesExport.adaptorDataSource != null &&
                        dataLinesExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3
                    ) {
                        eDocCustomerAccountEnquiryPayments = new List<ESDRecordCustomerAccountEnquiryPayment>();
                        eDocCustomerAccountEnquiryPaymentLines = new List<ESDRecordCustomerAccountEnquiryPaymentLine>();
                        // Only the first payment returned by the lookup receives lines.
                        eDocCustomerAccountEnquiryPayment = customerAccountEnquiry.paymentRecords[0];
                        eDocCustomerAccountEnquiryPayments.Add(eDocCustomerAccountEnquiryPayment);

                        //Build Where clause
                        string whereClause = " AND " + dataLinesExport.getDataMappingSourceField("keyPaymentID") + " = ";
                        long keyPaymentLineIDInNumber = 0;
                        // The bare-or-quoted rule is judged on the lines mapping's keyPaymentID
                        // declaration; a non-numeric or overflowing ID is quoted.
                        if (isDataMappingFieldANumber(dataLinesExport.exportFieldMap, "keyPaymentID", true) &&
                            long.TryParse(keyRecordID, out keyPaymentLineIDInNumber)
                        ) {
                            whereClause += keyRecordID;
                        }
                        else
                        {
                            whereClause += "'" + keyRecordID.Replace("'", "''") + "'";
                        }

                        // Same substitution order as the other branches.
                        string query = dataLinesExport.builtDataQuery
                                        .Replace("{recordType}", recordType)
                                        .Replace("{keyRecordID}", keyRecordID.Replace("'", "''"))
                                        .Replace("{whereClause}", whereClause)
                                        .Replace("{keyCustomerAccountID}", whereKeyCustomerAccountID);

                        var dataSource = (AdaptorDataSourceSQLiteDB)dataLinesExport.adaptorDataSource;
                        SQLiteConnection sqliteConnection = new SQLiteConnection(AdaptorDataSourceTypeSQLiteDB.getDatabaseConnectionString(dataSource.dataSourceFilePath));
                        SQLiteCommand sqliteCommand = new SQLiteCommand(query, sqliteConnection);
                        // Opened outside the inner try, as in every branch.
                        sqliteConnection.Open();

                        try
                        {
                            SQLiteDataReader queryResult = sqliteCommand.ExecuteReader();
                            // One payment line per row.
                            while (queryResult.Read())
                            {
                                eDocCustomerAccountEnquiryPaymentLine = new ESDRecordCustomerAccountEnquiryPaymentLine();

                                // The payment line key is copied as text when mapped and not NULL.
                                if (dataLinesExport.exportFieldMap.ContainsKey("keyPaymentLineID") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("keyPaymentLineID")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryPaymentLine.keyPaymentLineID = queryResult[dataLinesExport.getDataMappingFieldAlias("keyPaymentLineID")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("description") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("description")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryPaymentLine.description = queryResult[dataLinesExport.getDataMappingFieldAlias("description")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("currencyCode") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("currencyCode")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryPaymentLine.currencyCode = queryResult[dataLinesExport.getDataMappingFieldAlias("currencyCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineItemCode") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("lineItemCode")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryPaymentLine.lineItemCode = queryResult[dataLinesExport.getDataMappingFieldAlias("lineItemCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineItemID") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("lineItemID")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryPaymentLine.lineItemID = queryResult[dataLinesExport.getDataMappingFieldAlias("lineItemID")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineType") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("lineType")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryPaymentLine.lineType = queryResult[dataLinesExport.getDataMappingFieldAlias("lineType")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("language") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("language")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryPaymentLine.language = queryResult[dataLinesExport.getDataMappingFieldAlias("language")].ToString();
                                }
                                // Reference key, type and number are copied as text, as in credit
                                // lines.
                                if (dataLinesExport.exportFieldMap.ContainsKey("referenceKeyID") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("referenceKeyID")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryPaymentLine.referenceKeyID = queryResult[dataLinesExport.getDataMappingFieldAlias("referenceKeyID")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("referenceType") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("referenceType")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryPaymentLine.referenceType = queryResult[dataLinesExport.getDataMappingFieldAlias("referenceType")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("referenceNumber") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("referenceNumber")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryPaymentLine.referenceNumber = queryResult[dataLinesExport.getDataMappingFieldAlias("referenceNumber")].ToString();
                                }
                                // amount is the only numeric field on a payment line and uses the
                                // same decimal conversion and failure rules as the others.
                                if (dataLinesExport.exportFieldMap.ContainsKey("amount") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("amount")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryPaymentLine.amount = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("amount")]);
                                }
                                // Appended once all its fields are read.
                                eDocCustomerAccountEnquiryPaymentLines.Add(eDocCustomerAccountEnquiryPaymentLine);
                            }

                            // "dataFields" comes from the header mapping.
                            configs.Add("dataFields", AdaptorDataSourceTypeSQLiteDB.generateColumnList(dataExport.exportFieldMap));
                            // Attaches the lines to the payment header.
                            eDocCustomerAccountEnquiryPayment.lines = eDocCustomerAccountEnquiryPaymentLines.ToArray();
                            isSuccess = true;
                            customerAccountEnquiryResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, query, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
                        }
                        catch (Exception e)
                        {
                            Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, e.Message + " Query: " + query, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
                            // A read failure sets the processing-error status; no payment record
                            // is published.
                            customerAccountEnquiryResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }

                        // Closed after the read or its caught failure.
                        sqliteConnection.Close();
                    }
                    else
                    {
                        // Lookup document returned unchanged when the payment gate fails.
                        return customerAccountEnquiry;
                    }
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_QUOTE)
                {
                    // Quote branch. It uses quoteRecords and keys the WHERE fragment on
                    // keyQuoteID. Quote lines add UNSPSC, quantityQuoted and taxCodeRatePercent to
                    // the usual text, location, total and price fields.
                    ESDocumentCustomerAccountEnquiry customerAccountEnquiry = AdaptorDataSourceTypeSQLiteDB.getCustomerAccountEnquiryRecords(adaptor, dataExport, keyCustomerAccountID,
                                                                                                                                            recordType, 0, 0, 0, 0,
                                                                                                                                            "false", "",
                                                                                                                                            System.Web.HttpUtility.UrlEncode(keyRecordID), "");
                    // Same gate, applied to quoteRecords.
                    if (customerAccountEnquiry.resultStatus == WebResultConstants.RESULT_SUCCESS &&
                        customerAccountEnquiry.quoteRecords.Length >= 1 &&
                        dataLinesExport.adaptorDataSource != null &&
                        dataLinesExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3
                    ) {
                        eDocCustomerAccountEnquiryQuotes = new List<ESDRecordCustomerAccountEnquiryQuote>();
                        eDocCustomerAccountEnquiryQuoteLines = new List<ESDRecordCustomerAccountEnquiryQuoteLine>();
                        // The first quote from the lookup is the one whose lines are loaded.
                        eDocCustomerAccountEnquiryQuote = customerAccountEnquiry.quoteRecords[0];
                        eDocCustomerAccountEnquiryQuotes.Add(eDocCustomerAccountEnquiryQuote);

                        //Build Where clause
                        string whereClause = " AND " + dataLinesExport.getDataMappingSourceField("keyQuoteID") + " = ";
                        long keyQuoteLineIDInNumber = 0;
                        // The record ID is bare only for a numeric keyQuoteID field and an ID that
                        // parses as a long.
                        if (isDataMappingFieldANumber(dataLinesExport.exportFieldMap, "keyQuoteID", true) &&
                            long.TryParse(keyRecordID, out keyQuoteLineIDInNumber)
                        ) {
                            whereClause += keyRecordID;
                        }
                        else
                        {
                            whereClause += "'" + keyRecordID.Replace("'", "''") + "'";
                        }

                        // Same chained template substitution as the other branches.
                        string query = dataLinesExport.builtDataQuery
                                        .Replace("{recordType}", recordType)
                                        .Replace("{keyRecordID}", keyRecordID.Replace("'", "''"))
                                        .Replace("{whereClause}", whereClause)
                                        .Replace("{keyCustomerAccountID}", whereKeyCustomerAccountID);

                        var dataSource = (AdaptorDataSourceSQLiteDB)dataLinesExport.adaptorDataSource;
                        SQLiteConnection sqliteConnection = new SQLiteConnection(AdaptorDataSourceTypeSQLiteDB.getDatabaseConnectionString(dataSource.dataSourceFilePath));
                        SQLiteCommand sqliteCommand = new SQLiteCommand(query, sqliteConnection);
                        // An open failure goes to the outer catch.
                        sqliteConnection.Open();

                        try
                        {
                            SQLiteDataReader queryResult = sqliteCommand.ExecuteReader();
                            // One quote line per row.
                            while (queryResult.Read())
                            {
                                eDocCustomerAccountEnquiryQuoteLine = new ESDRecordCustomerAccountEnquiryQuoteLine();

                                // The quote line key is copied as text when mapped and not NULL.
                                if (dataLinesExport.exportFieldMap.ContainsKey("keyQuoteLineID") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("keyQuoteLineID")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryQuoteLine.keyQuoteLineID = queryResult[dataLinesExport.getDataMappingFieldAlias("keyQuoteLineID")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("description") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("description")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryQuoteLine.description = queryResult[dataLinesExport.getDataMappingFieldAlias("description")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("currencyCode") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("currencyCode")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryQuoteLine.currencyCode = queryResult[dataLinesExport.getDataMappingFieldAlias("currencyCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineItemCode") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("lineItemCode")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryQuoteLine.lineItemCode = queryResult[dataLinesExport.getDataMappingFieldAlias("lineItemCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineItemID") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("lineItemID")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryQuoteLine.lineItemID = queryResult[dataLinesExport.getDataMappingFieldAlias("lineItemID")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineType") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("lineType")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryQuoteLine.lineType = queryResult[dataLinesExport.getDataMappingFieldAlias("lineType")].ToString();
                                }
                                // UNSPSC is copied as text, so a numeric column value keeps its
                                // digits as a string.
                                if (dataLinesExport.exportFieldMap.ContainsKey("UNSPSC") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("UNSPSC")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryQuoteLine.UNSPSC = queryResult[dataLinesExport.getDataMappingFieldAlias("UNSPSC")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("locationCode") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("locationCode")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryQuoteLine.locationCode = queryResult[dataLinesExport.getDataMappingFieldAlias("locationCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("keyLocationID") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryQuoteLine.keyLocationID = queryResult[dataLinesExport.getDataMappingFieldAlias("keyLocationID")].ToString();
                                }
                                // quantityQuoted is the only quantity on a quote line and is
                                // converted to decimal.
                                if (dataLinesExport.exportFieldMap.ContainsKey("quantityQuoted") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("quantityQuoted")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryQuoteLine.quantityQuoted = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("quantityQuoted")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("taxCode") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("taxCode")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryQuoteLine.taxCode = queryResult[dataLinesExport.getDataMappingFieldAlias("taxCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceExTax") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("totalPriceExTax")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryQuoteLine.totalPriceExTax = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("totalPriceExTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceIncTax") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("totalPriceIncTax")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryQuoteLine.totalPriceIncTax = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("totalPriceIncTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceTax") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("totalPriceTax")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryQuoteLine.totalPriceTax = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("totalPriceTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("unit") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("unit")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryQuoteLine.unit = queryResult[dataLinesExport.getDataMappingFieldAlias("unit")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("priceExTax") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("priceExTax")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryQuoteLine.priceExTax = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("priceExTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("priceIncTax") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("priceIncTax")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryQuoteLine.priceIncTax = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("priceIncTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("priceTax") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("priceTax")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryQuoteLine.priceTax = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("priceTax")]);
                                }
                                // taxCodeRatePercent is stored as a decimal exactly as read; the
                                // code does no percentage arithmetic on it.
                                if (dataLinesExport.exportFieldMap.ContainsKey("taxCodeRatePercent") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("taxCodeRatePercent")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryQuoteLine.taxCodeRatePercent = Convert.ToDecimal(queryResult[dataLinesExport.getDataMappingFieldAlias("taxCodeRatePercent")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("language") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("language")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryQuoteLine.language = queryResult[dataLinesExport.getDataMappingFieldAlias("language")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineCode") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("referenceLineCode")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryQuoteLine.referenceLineCode = queryResult[dataLinesExport.getDataMappingFieldAlias("referenceLineCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineItemCode") &&
                                    queryResult[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")] != DBNull.Value
                                ) {
                                    eDocCustomerAccountEnquiryQuoteLine.referenceLineItemCode = queryResult[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")].ToString();
                                }
                                // Appended once all its fields are read.
                                eDocCustomerAccountEnquiryQuoteLines.Add(eDocCustomerAccountEnquiryQuoteLine);
                            }

                            // "dataFields" comes from the header mapping.
                            configs.Add("dataFields", AdaptorDataSourceTypeSQLiteDB.generateColumnList(dataExport.exportFieldMap));
                            // Attaches the lines to the quote header.
                            eDocCustomerAccountEnquiryQuote.lines = eDocCustomerAccountEnquiryQuoteLines.ToArray();
                            isSuccess = true;
                            customerAccountEnquiryResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, query, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
                        }
                        catch (Exception e)
                        {
                            Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 4, e.Message + " Query: " + query, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
                            // A read failure sets the processing-error status; no quote record is
                            // published.
                            customerAccountEnquiryResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }

                        // Closed after the read or its caught failure.
                        sqliteConnection.Close();
                    }
                    else
                    {
                        // Lookup document returned unchanged when the quote gate fails.
                        return customerAccountEnquiry;
                    }
                }
            }
            catch (Exception e)
            {
                // Anything thrown outside the inner tries, such as a null mapping, a failed cast
                // or a connection that will not open, is recorded with status 2 and the exception
                // text.
                customerAccountEnquiryResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 2, e.Message, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
                // The status becomes a connector configuration error, distinct from the processing
                // error set when a lines query itself fails.
                customerAccountEnquiryResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Runs only when a branch finished reading its lines. It copies that branch's header
            // list into the result and overrides whatever status and message the result held until
            // now.
            if (isSuccess)
            {
                // Each condition pairs recordType with the list filled by the matching branch, so
                // exactly one applies on the success path. totalDataRecords equals the array
                // length, which is 1 because each branch adds a single header.
                if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE && eDocCustomerAccountEnquiryInvoices != null)
                {
                    customerAccountEnquiryResult.invoiceRecords = eDocCustomerAccountEnquiryInvoices.ToArray();
                    customerAccountEnquiryResult.totalDataRecords = customerAccountEnquiryResult.invoiceRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_ORDER_SALE && eDocCustomerAccountEnquiryOrderSales != null)
                {
                    customerAccountEnquiryResult.orderSaleRecords = eDocCustomerAccountEnquiryOrderSales.ToArray();
                    customerAccountEnquiryResult.totalDataRecords = customerAccountEnquiryResult.orderSaleRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_BACKORDER && eDocCustomerAccountEnquiryBackOrders != null)
                {
                    customerAccountEnquiryResult.backOrderRecords = eDocCustomerAccountEnquiryBackOrders.ToArray();
                    customerAccountEnquiryResult.totalDataRecords = customerAccountEnquiryResult.backOrderRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_PAYMENT && eDocCustomerAccountEnquiryPayments != null)
                {
                    customerAccountEnquiryResult.paymentRecords = eDocCustomerAccountEnquiryPayments.ToArray();
                    customerAccountEnquiryResult.totalDataRecords = customerAccountEnquiryResult.paymentRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT && eDocCustomerAccountEnquiryCredits != null)
                {
                    customerAccountEnquiryResult.creditRecords = eDocCustomerAccountEnquiryCredits.ToArray();
                    customerAccountEnquiryResult.totalDataRecords = customerAccountEnquiryResult.creditRecords.Length;
                }
                else if (recordType == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_QUOTE && eDocCustomerAccountEnquiryQuotes != null)
                {
                    customerAccountEnquiryResult.quoteRecords = eDocCustomerAccountEnquiryQuotes.ToArray();
                    customerAccountEnquiryResult.totalDataRecords = customerAccountEnquiryResult.quoteRecords.Length;
                }

                // The config dictionary, holding only "dataFields", is attached here, so callers
                // see it only on success.
                customerAccountEnquiryResult.configs = configs;

                // Success is declared after the records and configs are in place.
                customerAccountEnquiryResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                // The final message carries dataExport.builtDataQuery, the header mapping's query
                // as stored on the mapping. It does not include the lines query or the
                // substitutions made for it.
                customerAccountEnquiryResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry", 1, dataExport.builtDataQuery, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
            }

            // Returns one of four outcomes: a success with one header and its lines, a data source
            // processing error, a configuration error from the outer catch, or the initial
            // unknown-error result when recordType matched no branch.
            return customerAccountEnquiryResult;
        }
    }
}
