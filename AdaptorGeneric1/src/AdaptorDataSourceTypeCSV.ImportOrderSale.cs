/*
 * Writes one sales order record out as delimited text files for a CSV data source, driven by ten
 * field mappings: the order header plus lines, text lines, line taxes, line attributes, attribute
 * profiles, payments, product deliveries, surcharges and surcharge taxes. Each active section
 * builds a DataTable whose first row holds the configured source field names and whose later rows
 * carry a type marker and values at column positions taken from the mapping. Child rows carry
 * line, surcharge or attribute profile counters so they can be tied back to their parent rows. A
 * section whose file path is empty, or equal to the order file path, shares the order table, so
 * its rows land in the order file. Files are then written in a fixed order that stops at the first
 * failed write, and the returned ESDocument carries the final status and message.
 */
using EcommerceStandardsDocuments;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using ConnectorLibrary;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeCSV
    {
        /// <summary>
        /// Only orderSaleImport is required. Each other mapping is used only when it is non-null,
        /// has a data source, and that source's type is CSV; otherwise its whole section is skipped
        /// and no file is written for it. Text lines are handled inside the order line section, so
        /// they are exported only when orderSaleImportLine also qualifies. The result status
        /// becomes success only when every attempted write succeeded; every other path sets a
        /// configuration or processing error instead.
        /// </summary>
        public static ESDocument importOrderSale(AdaptorGeneric1 adaptor, ESDRecordOrderSale esRecordSalesOrder, AdaptorDataMapping orderSaleImport, AdaptorDataMapping orderSaleImportLine, AdaptorDataMapping orderSaleImportLineText, AdaptorDataMapping orderSaleImportLineTax, AdaptorDataMapping orderSaleImportLineAttribute, AdaptorDataMapping orderSaleImportLineAttributeProfile, AdaptorDataMapping orderSaleImportPayment, AdaptorDataMapping orderSaleImportProductDelivery, AdaptorDataMapping orderSaleImportSurcharge, AdaptorDataMapping orderSaleImportSurchargeTax)
        {
            // The document starts as an unknown error with an import-start message. Every path
            // below replaces both the message and the status, covering success, a missing folder,
            // failed writes and exceptions, so a caller never receives this initial state.
            ESDocument esDocument = new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", WebResultConstants.DATA_SOURCE_IMPORT_START_CODE, "", DATA_SOURCE_INTERNAL_NAME));
            // Becomes true only after the order file and every attempted child file were written
            // successfully. It is read after both try blocks, so the success status is applied in
            // one place, outside the error handlers.
            bool tightValidation = false;

            // Outer handler: an exception raised before the inner try, such as a null order
            // mapping or a data source that is not an AdaptorDataSourceCSV, so that the cast below
            // throws, is reported as incorrect connector configuration rather than as a processing
            // error.
            try
            {
                // The order mapping's data source must be the CSV type. Its folderLocation is also
                // the base folder for every child file below; each child's own data source is used
                // only for its delimiter, enclosing and escaping settings at write time.
                AdaptorDataSourceCSV adaptorDataSourceCSV = ((AdaptorDataSourceCSV)orderSaleImport.adaptorDataSource);

                // Directory.Exists returns false both for a folder that does not exist and for a
                // null or empty path, so an unset folder reaches the configuration error branch at
                // the end instead of throwing.
                if (System.IO.Directory.Exists(adaptorDataSourceCSV.folderLocation))
                {
                    //////////////////////////////////////////////
                    // Add order sale (mandatory for dataMaping //
                    //////////////////////////////////////////////
                    string salesOrderCSVFile = adaptorDataSourceCSV.folderLocation + orderSaleImport.sourceFileLocation;
                    // Child file paths stay empty unless their section is active and writes to its
                    // own file. At the write stage an empty path means there is nothing separate
                    // to write, either because the section was skipped or because its rows were
                    // merged into the order table.
                    string salesOrderLineCSVFile = "";
                    string salesOrderLineTextCSVFile = "";
                    string salesOrderLineTaxCSVFile = "";
                    string salesOrderLineAttributeCSVFile = "";
                    string salesOrderLineAttributeProfileCSVFile = "";
                    string salesOrderPaymentCSVFile = "";
                    string salesOrderProductDeliveryCSVFile = "";
                    string salesOrderSurchargeCSVFile = "";
                    string salesOrderSurchargeTaxCSVFile = "";


                    // The {#} token is replaced by the order's internalID so each order gets its
                    // own file, for example orders_{#}.csv with internalID 1001 gives
                    // orders_1001.csv. Here the whole joined path is substituted, whereas child
                    // paths substitute only their file part. Folder and file are joined by plain
                    // concatenation with no separator added, so the folder setting must end with
                    // one.
                    salesOrderCSVFile = salesOrderCSVFile.Replace("{#}", esRecordSalesOrder.internalID);



                    // Header arrays start empty. A section that never runs keeps its empty array,
                    // which is never used, because that section's file path also stays empty and
                    // the write stage skips it.
                    string[] headRowSalesOrder = new string[0];
                    string[] headRowSalesOrderLine = new string[0];
                    string[] headRowSalesOrderLineText = new string[0];
                    string[] headRowSalesOrderLineTax = new string[0];
                    string[] headRowSalesOrderLineAttribute = new string[0];
                    string[] headRowSalesOrderLineAttributeProfile = new string[0];
                    string[] headRowSalesOrderPayment = new string[0];
                    string[] headRowSalesOrderProductDelivery = new string[0];
                    string[] headRowSalesOrderSurcharge = new string[0];
                    string[] headRowSalesOrderSurchargeTax = new string[0];

                    // Tracks the current column count of the order table. Each section that shares
                    // the order file widens that table to fit its own rows and raises this value;
                    // at the end it sizes the column-type array passed to the order file write.
                    int maxFieldCount = 0;

                    

                    // Set only when the matching mapping is a CSV source. The write stage checks
                    // these for null alongside the file path, and reads each child file's
                    // delimiters and enclosing and escaping characters from them.
                    AdaptorDataSourceCSV orderSaleLineCSVDataSource = null;
                    AdaptorDataSourceCSV orderSaleTextLineCSVDataSource = null;
                    AdaptorDataSourceCSV orderSaleLineTaxCSVDataSource = null;
                    AdaptorDataSourceCSV orderSaleLineAttributeCSVDataSource = null;
                    AdaptorDataSourceCSV orderSaleLineAttributeProfileCSVDataSource = null;
                    AdaptorDataSourceCSV orderSalePaymentCSVDataSource = null;
                    AdaptorDataSourceCSV orderSaleProductDeliveryCSVDataSource = null;
                    AdaptorDataSourceCSV orderSaleSurchargeCSVDataSource = null;
                    AdaptorDataSourceCSV orderSaleSurchargeTaxCSVDataSource = null;


                    // Inner handler: any failure while building the tables or writing the files is
                    // reported as a data source processing error, which keeps it apart from the
                    // configuration errors reported by the outer handler.
                    try
                    {
                        // ADD DATA FIELDS

                        DataTable salesOrderDataTable = new DataTable();
                        // One table per section. A section that shares the order file replaces its
                        // table variable with salesOrderDataTable, so the table created here for
                        // it is then left unused.
                        DataTable salesOrderLineDataTable = new DataTable();
                        DataTable salesOrderLineTextDataTable = new DataTable();
                        DataTable salesOrderLineTaxDataTable = new DataTable();
                        DataTable salesOrderLineAttributeDataTable = new DataTable();
                        DataTable salesOrderLineAttributeProfileDataTable = new DataTable();
                        DataTable salesOrderPaymentDataTable = new DataTable();
                        DataTable salesOrderProductDeliveryDataTable = new DataTable();
                        DataTable salesOrderSurchargeDataTable = new DataTable();
                        DataTable salesOrderSurchargeTaxDataTable = new DataTable();



                        // Sized one larger than the mapping's field count because slot 0 holds the
                        // row marker. Every position returned for a mapped field must fall between
                        // 1 and that count, or the array index throws and the inner catch reports
                        // it.
                        headRowSalesOrder = new string[orderSaleImport.exportFieldMap.Count() + 1];

                        // Maps each mapped field key to its column index in the row arrays. The
                        // order and every section without a line-number column call this with 1;
                        // the line and text-line sections call it with 2, because their column 1
                        // holds the line number.
                        Dictionary<string, int> positionSO = getDataMappingColumnNamePositions(orderSaleImport.exportFieldMap, 1);

                        // HO marks the order header row and O its data row. Every section uses its
                        // own marker pair, so rows from several sections can be told apart when
                        // they share one file.
                        headRowSalesOrder[0] = "HO"; // Add header record indicator
                        salesOrderDataTable.Columns.Add("0", typeof(string)); // always add 0 to enclose string columns correctly

                        // Columns are named by position and added one per position entry, so the
                        // order table ends with one more column than there are mapped fields, the
                        // same length as the header and data row arrays.
                        int i = 1;
                        foreach (KeyValuePair<string, int> kvp in positionSO)
                        {
                            salesOrderDataTable.Columns.Add(i.ToString(), typeof(string));
                            // The header cell holds the external source field name configured for
                            // that mapping key, placed at the key's position, so the file's first
                            // row names the external columns in mapped order rather than the
                            // record's property names.
                            headRowSalesOrder[kvp.Value] = orderSaleImport.getDataMappingSourceField(kvp.Key);
                            i++;
                        }

                        // Added first so it becomes the first line of the file. DataTable.Rows.Add
                        // fills columns by position and throws if the array is longer than the
                        // table's column count, which is why every section first makes sure the
                        // table is wide enough.
                        salesOrderDataTable.Rows.Add(headRowSalesOrder);

                        // At this point the order table has exactly this many columns; for
                        // example, 40 mapped fields give 41 columns, counting the marker column.
                        maxFieldCount = headRowSalesOrder.Length;





                        // DATA ROWS

                        string[] dataRowSalesOrder = new string[headRowSalesOrder.Length];

                        // Slots for fields that are not mapped, or whose record value is null, are
                        // left unset in this array, so the row keeps the same width as the header
                        // row with gaps where no value was written.
                        dataRowSalesOrder[0] = "O"; // Add row type indicator

                        // Each block writes a value only when the mapping contains its key and,
                        // for values that can be null, the record value is non-null; positionSO is
                        // indexed only after the key test passes. The order of these blocks does
                        // not decide column order: each value goes to the index positionSO gives
                        // its key.
                        if (orderSaleImport.exportFieldMap.ContainsKey("keySalesOrderID") && esRecordSalesOrder.keySalesOrderID != null)
                        {
                            dataRowSalesOrder[positionSO["keySalesOrderID"]] = esRecordSalesOrder.keySalesOrderID;
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("salesOrderCode") && esRecordSalesOrder.salesOrderCode != null)
                        {
                            dataRowSalesOrder[positionSO["salesOrderCode"]] = esRecordSalesOrder.salesOrderCode;
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("salesOrderNumber") && esRecordSalesOrder.salesOrderNumber != null)
                        {
                            dataRowSalesOrder[positionSO["salesOrderNumber"]] = esRecordSalesOrder.salesOrderNumber;
                        }
                        // Customer account identifiers follow the same pattern; a mapped key whose
                        // record value is null leaves its cell empty while its header cell is
                        // still filled from the mapping.
                        if (orderSaleImport.exportFieldMap.ContainsKey("keyCustomerAccountID") && esRecordSalesOrder.keyCustomerAccountID != null)
                        {
                            dataRowSalesOrder[positionSO["keyCustomerAccountID"]] = esRecordSalesOrder.keyCustomerAccountID;
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("customerAccountCode") && esRecordSalesOrder.customerAccountCode != null)
                        {
                            dataRowSalesOrder[positionSO["customerAccountCode"]] = esRecordSalesOrder.customerAccountCode;
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("customerAccountName") && esRecordSalesOrder.customerAccountName != null)
                        {
                            dataRowSalesOrder[positionSO["customerAccountName"]] = esRecordSalesOrder.customerAccountName;
                        }
                        // Date fields are written without a null test and converted with
                        // ToString() and no format string, unlike the amounts further down, which
                        // use a fixed four-decimal format.
                        if (orderSaleImport.exportFieldMap.ContainsKey("sentDate"))
                        {
                            dataRowSalesOrder[positionSO["sentDate"]] = esRecordSalesOrder.sentDate.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("processedDate"))
                        {
                            dataRowSalesOrder[positionSO["processedDate"]] = esRecordSalesOrder.processedDate.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("dispatchedDate"))
                        {
                            dataRowSalesOrder[positionSO["dispatchedDate"]] = esRecordSalesOrder.dispatchedDate.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("receivedDate"))
                        {
                            dataRowSalesOrder[positionSO["receivedDate"]] = esRecordSalesOrder.receivedDate.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("modifiedDate"))
                        {
                            dataRowSalesOrder[positionSO["modifiedDate"]] = esRecordSalesOrder.modifiedDate.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("createdDate"))
                        {
                            dataRowSalesOrder[positionSO["createdDate"]] = esRecordSalesOrder.createdDate.ToString();
                        }
                        // From here on most values are passed through ToString() after the null
                        // test, so the cell holds the value's default text form.
                        if (orderSaleImport.exportFieldMap.ContainsKey("eCommerceUserID") && esRecordSalesOrder.eCommerceUserID != null)
                        {
                            dataRowSalesOrder[positionSO["eCommerceUserID"]] = esRecordSalesOrder.eCommerceUserID.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("eCommerceUserName") && esRecordSalesOrder.eCommerceUserName != null)
                        {
                            dataRowSalesOrder[positionSO["eCommerceUserName"]] = esRecordSalesOrder.eCommerceUserName.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("eCommerceSystemID") && esRecordSalesOrder.eCommerceSystemID != null)
                        {
                            dataRowSalesOrder[positionSO["eCommerceSystemID"]] = esRecordSalesOrder.eCommerceSystemID.ToString();
                        }
                        // Sales rep fields: each is written independently, so a mapping may export
                        // the code without the name or the other way round.
                        if (orderSaleImport.exportFieldMap.ContainsKey("keySalesRepID") && esRecordSalesOrder.keySalesRepID != null)
                        {
                            dataRowSalesOrder[positionSO["keySalesRepID"]] = esRecordSalesOrder.keySalesRepID.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("salesRepCode") && esRecordSalesOrder.salesRepCode != null)
                        {
                            dataRowSalesOrder[positionSO["salesRepCode"]] = esRecordSalesOrder.salesRepCode.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("salesRepName") && esRecordSalesOrder.salesRepName != null)
                        {
                            dataRowSalesOrder[positionSO["salesRepName"]] = esRecordSalesOrder.salesRepName.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("salesRepIndividual") && esRecordSalesOrder.salesRepIndividual != null)
                        {
                            dataRowSalesOrder[positionSO["salesRepIndividual"]] = esRecordSalesOrder.salesRepIndividual.ToString();
                        }
                        // Customer entity and names: each goes to its own mapped column, with no
                        // combining or fallback between the person name and the organisation name.
                        if (orderSaleImport.exportFieldMap.ContainsKey("customerEntity") && esRecordSalesOrder.customerEntity != null)
                        {
                            dataRowSalesOrder[positionSO["customerEntity"]] = esRecordSalesOrder.customerEntity.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("customerPersonName") && esRecordSalesOrder.customerPersonName != null)
                        {
                            dataRowSalesOrder[positionSO["customerPersonName"]] = esRecordSalesOrder.customerPersonName.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("customerOrgName") && esRecordSalesOrder.customerOrgName != null)
                        {
                            dataRowSalesOrder[positionSO["customerOrgName"]] = esRecordSalesOrder.customerOrgName.ToString();
                        }

                        // Only the first authority number is exported. An empty array writes an
                        // empty string and a null array leaves the cell unset. Labels and types
                        // below are handled the same way, so index 0 of each array is exported
                        // together.
                        if (orderSaleImport.exportFieldMap.ContainsKey("customerAuthorityNumbers") && esRecordSalesOrder.customerAuthorityNumbers != null)
                        {
                            dataRowSalesOrder[positionSO["customerAuthorityNumbers"]] = (esRecordSalesOrder.customerAuthorityNumbers.Length > 0) ? esRecordSalesOrder.customerAuthorityNumbers[0] : "";
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("customerAuthorityNumberLabels") && esRecordSalesOrder.customerAuthorityNumberLabels != null)
                        {
                            dataRowSalesOrder[positionSO["customerAuthorityNumberLabels"]] = (esRecordSalesOrder.customerAuthorityNumberLabels.Length > 0) ? esRecordSalesOrder.customerAuthorityNumberLabels[0] : "";
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("customerAuthorityNumberTypes") && esRecordSalesOrder.customerAuthorityNumberTypes != null)
                        {
                            // Types are converted with ToString(), which gives the element's
                            // default text form; the first element is taken, as for numbers and
                            // labels.
                            dataRowSalesOrder[positionSO["customerAuthorityNumberTypes"]] = (esRecordSalesOrder.customerAuthorityNumberTypes.Length > 0) ? esRecordSalesOrder.customerAuthorityNumberTypes[0].ToString() : "";
                        }


                        // The currency code is written as stored in the record, with no check of
                        // its form.
                        if (orderSaleImport.exportFieldMap.ContainsKey("currencyISOCode") && esRecordSalesOrder.currencyISOCode != null)
                        {
                            dataRowSalesOrder[positionSO["currencyISOCode"]] = esRecordSalesOrder.currencyISOCode.ToString();
                        }

                        // Payment summary fields on the order itself; individual payments are
                        // written by the payment section as separate P rows when that mapping is
                        // active.
                        if (orderSaleImport.exportFieldMap.ContainsKey("paymentStatus") && esRecordSalesOrder.paymentStatus != null)
                        {
                            dataRowSalesOrder[positionSO["paymentStatus"]] = esRecordSalesOrder.paymentStatus.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("paymentMethod") && esRecordSalesOrder.paymentMethod != null)
                        {
                            dataRowSalesOrder[positionSO["paymentMethod"]] = esRecordSalesOrder.paymentMethod.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("paymentProprietaryCode") && esRecordSalesOrder.paymentProprietaryCode != null)
                        {
                            dataRowSalesOrder[positionSO["paymentProprietaryCode"]] = esRecordSalesOrder.paymentProprietaryCode.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("paymentReceipt") && esRecordSalesOrder.paymentReceipt != null)
                        {
                            dataRowSalesOrder[positionSO["paymentReceipt"]] = esRecordSalesOrder.paymentReceipt.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("paymentAmount"))
                        {
                            // Amounts use the F4 fixed-point format, which always shows four
                            // decimals: 12.5 becomes 12.5000 and 3 becomes 3.0000. Like any
                            // ToString with a format, the decimal separator follows the current
                            // culture.
                            dataRowSalesOrder[positionSO["paymentAmount"]] = esRecordSalesOrder.paymentAmount.ToString("F4");
                        }

                        // Purchase order and purchaser system fields, each written only when
                        // mapped and non-null.
                        if (orderSaleImport.exportFieldMap.ContainsKey("purchaseOrderNumber") && esRecordSalesOrder.purchaseOrderNumber != null)
                        {
                            dataRowSalesOrder[positionSO["purchaseOrderNumber"]] = esRecordSalesOrder.purchaseOrderNumber.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("purchaserSystemID") && esRecordSalesOrder.purchaserSystemID != null)
                        {
                            dataRowSalesOrder[positionSO["purchaserSystemID"]] = esRecordSalesOrder.purchaserSystemID.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("purchaserSystemName") && esRecordSalesOrder.purchaserSystemName != null)
                        {
                            dataRowSalesOrder[positionSO["purchaserSystemName"]] = esRecordSalesOrder.purchaserSystemName.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("purchaserSystemCode") && esRecordSalesOrder.purchaserSystemCode != null)
                        {
                            dataRowSalesOrder[positionSO["purchaserSystemCode"]] = esRecordSalesOrder.purchaserSystemCode.ToString();
                        }
                        // Seller system fields follow the same rules as the purchaser fields
                        // above.
                        if (orderSaleImport.exportFieldMap.ContainsKey("sellerSystemID") && esRecordSalesOrder.sellerSystemID != null)
                        {
                            dataRowSalesOrder[positionSO["sellerSystemID"]] = esRecordSalesOrder.sellerSystemID.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("sellerSystemName") && esRecordSalesOrder.sellerSystemName != null)
                        {
                            dataRowSalesOrder[positionSO["sellerSystemName"]] = esRecordSalesOrder.sellerSystemName.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("sellerSystemCode") && esRecordSalesOrder.sellerSystemCode != null)
                        {
                            dataRowSalesOrder[positionSO["sellerSystemCode"]] = esRecordSalesOrder.sellerSystemCode.ToString();
                        }

                        // As with authority numbers, only invoiceNumbers[0] is written; an empty
                        // array gives an empty cell and a null array leaves it unset.
                        if (orderSaleImport.exportFieldMap.ContainsKey("invoiceNumbers") && esRecordSalesOrder.invoiceNumbers != null)
                        {
                            dataRowSalesOrder[positionSO["invoiceNumbers"]] = (esRecordSalesOrder.invoiceNumbers.Length > 0) ? esRecordSalesOrder.invoiceNumbers[0] : "";
                        }

                        // Delivery contact and address fields. A key that the mapping contains but
                        // that has no block here still gets a header cell, yet its data cell stays
                        // empty.
                        if (orderSaleImport.exportFieldMap.ContainsKey("deliveryDescription") && esRecordSalesOrder.deliveryDescription != null)
                        {
                            dataRowSalesOrder[positionSO["deliveryDescription"]] = esRecordSalesOrder.deliveryDescription.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("deliveryContact") && esRecordSalesOrder.deliveryContact != null)
                        {
                            dataRowSalesOrder[positionSO["deliveryContact"]] = esRecordSalesOrder.deliveryContact.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("deliveryOrgName") && esRecordSalesOrder.deliveryOrgName != null)
                        {
                            dataRowSalesOrder[positionSO["deliveryOrgName"]] = esRecordSalesOrder.deliveryOrgName.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("deliveryEmail") && esRecordSalesOrder.deliveryEmail != null)
                        {
                            dataRowSalesOrder[positionSO["deliveryEmail"]] = esRecordSalesOrder.deliveryEmail.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("deliveryPhone") && esRecordSalesOrder.deliveryPhone != null)
                        {
                            dataRowSalesOrder[positionSO["deliveryPhone"]] = esRecordSalesOrder.deliveryPhone.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("deliveryFax") && esRecordSalesOrder.deliveryFax != null)
                        {
                            dataRowSalesOrder[positionSO["deliveryFax"]] = esRecordSalesOrder.deliveryFax.ToString();
                        }
                        // Address lines are exported as separate columns, never joined into one
                        // value.
                        if (orderSaleImport.exportFieldMap.ContainsKey("deliveryAddress1") && esRecordSalesOrder.deliveryAddress1 != null)
                        {
                            dataRowSalesOrder[positionSO["deliveryAddress1"]] = esRecordSalesOrder.deliveryAddress1.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("deliveryAddress2") && esRecordSalesOrder.deliveryAddress2 != null)
                        {
                            dataRowSalesOrder[positionSO["deliveryAddress2"]] = esRecordSalesOrder.deliveryAddress2.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("deliveryAddress3") && esRecordSalesOrder.deliveryAddress3 != null)
                        {
                            dataRowSalesOrder[positionSO["deliveryAddress3"]] = esRecordSalesOrder.deliveryAddress3.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("deliveryPostcode") && esRecordSalesOrder.deliveryPostcode != null)
                        {
                            dataRowSalesOrder[positionSO["deliveryPostcode"]] = esRecordSalesOrder.deliveryPostcode.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("deliveryRegionName") && esRecordSalesOrder.deliveryRegionName != null)
                        {
                            dataRowSalesOrder[positionSO["deliveryRegionName"]] = esRecordSalesOrder.deliveryRegionName.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("deliveryCountryName") && esRecordSalesOrder.deliveryCountryName != null)
                        {
                            dataRowSalesOrder[positionSO["deliveryCountryName"]] = esRecordSalesOrder.deliveryCountryName.ToString();
                        }
                        // Both country code forms may be mapped at once; each goes to its own
                        // column.
                        if (orderSaleImport.exportFieldMap.ContainsKey("deliveryCountryCodeISO2") && esRecordSalesOrder.deliveryCountryCodeISO2 != null)
                        {
                            dataRowSalesOrder[positionSO["deliveryCountryCodeISO2"]] = esRecordSalesOrder.deliveryCountryCodeISO2.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("deliveryCountryCodeISO3") && esRecordSalesOrder.deliveryCountryCodeISO3 != null)
                        {
                            dataRowSalesOrder[positionSO["deliveryCountryCodeISO3"]] = esRecordSalesOrder.deliveryCountryCodeISO3.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("deliveryPurchaseOrderCode") && esRecordSalesOrder.deliveryCountryCodeISO3 != null)
                        {
                            dataRowSalesOrder[positionSO["deliveryPurchaseOrderCode"]] = esRecordSalesOrder.deliveryCountryCodeISO3.ToString();
                        }




                        // Billing fields mirror the delivery fields one to one, each written only
                        // when mapped and non-null.
                        if (orderSaleImport.exportFieldMap.ContainsKey("billingDescription") && esRecordSalesOrder.billingDescription != null)
                        {
                            dataRowSalesOrder[positionSO["billingDescription"]] = esRecordSalesOrder.billingDescription.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("billingContact") && esRecordSalesOrder.billingContact != null)
                        {
                            dataRowSalesOrder[positionSO["billingContact"]] = esRecordSalesOrder.billingContact.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("billingOrgName") && esRecordSalesOrder.billingOrgName != null)
                        {
                            dataRowSalesOrder[positionSO["billingOrgName"]] = esRecordSalesOrder.billingOrgName.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("billingEmail") && esRecordSalesOrder.billingEmail != null)
                        {
                            dataRowSalesOrder[positionSO["billingEmail"]] = esRecordSalesOrder.billingEmail.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("billingPhone") && esRecordSalesOrder.billingPhone != null)
                        {
                            dataRowSalesOrder[positionSO["billingPhone"]] = esRecordSalesOrder.billingPhone.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("billingFax") && esRecordSalesOrder.billingFax != null)
                        {
                            dataRowSalesOrder[positionSO["billingFax"]] = esRecordSalesOrder.billingFax.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("billingAddress1") && esRecordSalesOrder.billingAddress1 != null)
                        {
                            dataRowSalesOrder[positionSO["billingAddress1"]] = esRecordSalesOrder.billingAddress1.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("billingAddress2") && esRecordSalesOrder.billingAddress2 != null)
                        {
                            dataRowSalesOrder[positionSO["billingAddress2"]] = esRecordSalesOrder.billingAddress2.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("billingAddress3") && esRecordSalesOrder.billingAddress3 != null)
                        {
                            dataRowSalesOrder[positionSO["billingAddress3"]] = esRecordSalesOrder.billingAddress3.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("billingPostcode") && esRecordSalesOrder.billingPostcode != null)
                        {
                            dataRowSalesOrder[positionSO["billingPostcode"]] = esRecordSalesOrder.billingPostcode.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("billingRegionName") && esRecordSalesOrder.billingRegionName != null)
                        {
                            dataRowSalesOrder[positionSO["billingRegionName"]] = esRecordSalesOrder.billingRegionName.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("billingCountryName") && esRecordSalesOrder.billingCountryName != null)
                        {
                            dataRowSalesOrder[positionSO["billingCountryName"]] = esRecordSalesOrder.billingCountryName.ToString();
                        }
                        // Billing country codes, written separately like the delivery ones.
                        if (orderSaleImport.exportFieldMap.ContainsKey("billingCountryCodeISO2") && esRecordSalesOrder.billingCountryCodeISO2 != null)
                        {
                            dataRowSalesOrder[positionSO["billingCountryCodeISO2"]] = esRecordSalesOrder.billingCountryCodeISO2.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("billingCountryCodeISO3") && esRecordSalesOrder.billingCountryCodeISO3 != null)
                        {
                            dataRowSalesOrder[positionSO["billingCountryCodeISO3"]] = esRecordSalesOrder.billingCountryCodeISO3.ToString();
                        }
                        // The order-level email, separate from the delivery and billing emails
                        // above.
                        if (orderSaleImport.exportFieldMap.ContainsKey("email") && esRecordSalesOrder.email != null)
                        {
                            dataRowSalesOrder[positionSO["email"]] = esRecordSalesOrder.email.ToString();
                        }
                        // Counts are written with ToString() and no format string, unlike the
                        // money, weight and volume totals below, which use F4.
                        if (orderSaleImport.exportFieldMap.ContainsKey("totalLines"))
                        {
                            dataRowSalesOrder[positionSO["totalLines"]] = esRecordSalesOrder.totalLines.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("totalProducts"))
                        {
                            dataRowSalesOrder[positionSO["totalProducts"]] = esRecordSalesOrder.totalProducts.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("totalLabour"))
                        {
                            dataRowSalesOrder[positionSO["totalLabour"]] = esRecordSalesOrder.totalLabour.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("totalDownloads"))
                        {
                            dataRowSalesOrder[positionSO["totalDownloads"]] = esRecordSalesOrder.totalDownloads.ToString();
                        }
                        // Price totals ex tax, inc tax and tax, each with four fixed decimals.
                        if (orderSaleImport.exportFieldMap.ContainsKey("totalPriceExTax"))
                        {
                            dataRowSalesOrder[positionSO["totalPriceExTax"]] = esRecordSalesOrder.totalPriceExTax.ToString("F4");
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("totalPriceIncTax"))
                        {
                            dataRowSalesOrder[positionSO["totalPriceIncTax"]] = esRecordSalesOrder.totalPriceIncTax.ToString("F4");
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("totalTax"))
                        {
                            dataRowSalesOrder[positionSO["totalTax"]] = esRecordSalesOrder.totalTax.ToString("F4");
                        }
                        // Weight and volume totals also use F4; their measure codes are exported
                        // further down in separate columns.
                        if (orderSaleImport.exportFieldMap.ContainsKey("totalWeight"))
                        {
                            dataRowSalesOrder[positionSO["totalWeight"]] = esRecordSalesOrder.totalWeight.ToString("F4");
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("totalVolume"))
                        {
                            dataRowSalesOrder[positionSO["totalVolume"]] = esRecordSalesOrder.totalVolume.ToString("F4");
                        }
                        // The surcharge item count is formatted with F4 like the surcharge
                        // amounts, so a count of 2 is written as 2.0000.
                        if (orderSaleImport.exportFieldMap.ContainsKey("totalSurchargeItems"))
                        {
                            dataRowSalesOrder[positionSO["totalSurchargeItems"]] = esRecordSalesOrder.totalSurchargeItems.ToString("F4");
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("totalSurchargeExTax"))
                        {
                            dataRowSalesOrder[positionSO["totalSurchargeExTax"]] = esRecordSalesOrder.totalSurchargeExTax.ToString("F4");
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("totalSurchargeIncTax"))
                        {
                            dataRowSalesOrder[positionSO["totalSurchargeIncTax"]] = esRecordSalesOrder.totalSurchargeIncTax.ToString("F4");
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("totalSurchargeTax"))
                        {
                            dataRowSalesOrder[positionSO["totalSurchargeTax"]] = esRecordSalesOrder.totalSurchargeTax.ToString("F4");
                        }

                        // Undiscounted totals are written in the same F4 format as the discounted
                        // totals, in separate columns.
                        if (orderSaleImport.exportFieldMap.ContainsKey("totalPriceUndiscountedExTax"))
                        {
                            dataRowSalesOrder[positionSO["totalPriceUndiscountedExTax"]] = esRecordSalesOrder.totalPriceUndiscountedExTax.ToString("F4");
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("totalPriceUndiscountedIncTax"))
                        {
                            dataRowSalesOrder[positionSO["totalPriceUndiscountedIncTax"]] = esRecordSalesOrder.totalPriceUndiscountedIncTax.ToString("F4");
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("totalPriceUndiscountedTax"))
                        {
                            dataRowSalesOrder[positionSO["totalPriceUndiscountedTax"]] = esRecordSalesOrder.totalPriceUndiscountedTax.ToString("F4");
                        }


                        // Instructions text is copied as is; any delimiter or quote characters in
                        // it are left to the file writer's enclosing and escaping settings.
                        if (orderSaleImport.exportFieldMap.ContainsKey("instructions") && esRecordSalesOrder.instructions != null)
                        {
                            dataRowSalesOrder[positionSO["instructions"]] = esRecordSalesOrder.instructions.ToString();
                        }
                        // Freight carrier details, each a separate mapped column written only when
                        // non-null.
                        if (orderSaleImport.exportFieldMap.ContainsKey("freightCarrierCode") && esRecordSalesOrder.freightCarrierCode != null)
                        {
                            dataRowSalesOrder[positionSO["freightCarrierCode"]] = esRecordSalesOrder.freightCarrierCode.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("freightCarrierName") && esRecordSalesOrder.freightCarrierName != null)
                        {
                            dataRowSalesOrder[positionSO["freightCarrierName"]] = esRecordSalesOrder.freightCarrierName.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("freightSystemRefCode") && esRecordSalesOrder.freightSystemRefCode != null)
                        {
                            dataRowSalesOrder[positionSO["freightSystemRefCode"]] = esRecordSalesOrder.freightSystemRefCode.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("freightCarrierConsignCode") && esRecordSalesOrder.freightCarrierConsignCode != null)
                        {
                            dataRowSalesOrder[positionSO["freightCarrierConsignCode"]] = esRecordSalesOrder.freightCarrierConsignCode.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("freightCarrierTrackingCode") && esRecordSalesOrder.freightCarrierTrackingCode != null)
                        {
                            dataRowSalesOrder[positionSO["freightCarrierTrackingCode"]] = esRecordSalesOrder.freightCarrierTrackingCode.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("freightCarrierServiceCode") && esRecordSalesOrder.freightCarrierServiceCode != null)
                        {
                            dataRowSalesOrder[positionSO["freightCarrierServiceCode"]] = esRecordSalesOrder.freightCarrierServiceCode.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("freightCarrierAccountCode") && esRecordSalesOrder.freightCarrierAccountCode != null)
                        {
                            dataRowSalesOrder[positionSO["freightCarrierAccountCode"]] = esRecordSalesOrder.freightCarrierAccountCode.ToString();
                        }
                        // Flags go through ToString(), so their text is the value's default form
                        // rather than a number.
                        if (orderSaleImport.exportFieldMap.ContainsKey("isDropship") && esRecordSalesOrder.isDropship != null)
                        {
                            dataRowSalesOrder[positionSO["isDropship"]] = esRecordSalesOrder.isDropship.ToString();
                        }
                        // Location fields for the order; lines carry their own location fields in
                        // the line section.
                        if (orderSaleImport.exportFieldMap.ContainsKey("keyLocationID") && esRecordSalesOrder.keyLocationID != null)
                        {
                            dataRowSalesOrder[positionSO["keyLocationID"]] = esRecordSalesOrder.keyLocationID.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("locationCode") && esRecordSalesOrder.locationCode != null)
                        {
                            dataRowSalesOrder[positionSO["locationCode"]] = esRecordSalesOrder.locationCode.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("locationName") && esRecordSalesOrder.locationName != null)
                        {
                            dataRowSalesOrder[positionSO["locationName"]] = esRecordSalesOrder.locationName.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("isMultiLocation") && esRecordSalesOrder.isMultiLocation != null)
                        {
                            dataRowSalesOrder[positionSO["isMultiLocation"]] = esRecordSalesOrder.isMultiLocation.ToString();
                        }
                        // External location fields are written alongside the internal ones, in
                        // their own mapped columns.
                        if (orderSaleImport.exportFieldMap.ContainsKey("externalKeyLocationID") && esRecordSalesOrder.externalKeyLocationID != null)
                        {
                            dataRowSalesOrder[positionSO["externalKeyLocationID"]] = esRecordSalesOrder.externalKeyLocationID.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("externalLocationCode") && esRecordSalesOrder.externalLocationCode != null)
                        {
                            dataRowSalesOrder[positionSO["externalLocationCode"]] = esRecordSalesOrder.externalLocationCode.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("externalLocationName") && esRecordSalesOrder.externalLocationName != null)
                        {
                            dataRowSalesOrder[positionSO["externalLocationName"]] = esRecordSalesOrder.externalLocationName.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("shippingMethod") && esRecordSalesOrder.shippingMethod != null)
                        {
                            dataRowSalesOrder[positionSO["shippingMethod"]] = esRecordSalesOrder.shippingMethod.ToString();
                        }
                        // The discount rate has no format string, unlike the money totals, so it
                        // keeps its default number of decimals.
                        if (orderSaleImport.exportFieldMap.ContainsKey("accountDiscountRate"))
                        {
                            dataRowSalesOrder[positionSO["accountDiscountRate"]] = esRecordSalesOrder.accountDiscountRate.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("accountTerritory") && esRecordSalesOrder.accountTerritory != null)
                        {
                            dataRowSalesOrder[positionSO["accountTerritory"]] = esRecordSalesOrder.accountTerritory.ToString();
                        }

                        if (orderSaleImport.exportFieldMap.ContainsKey("isProductsDelivered") && esRecordSalesOrder.isProductsDelivered != null)
                        {
                            dataRowSalesOrder[positionSO["isProductsDelivered"]] = esRecordSalesOrder.isProductsDelivered.ToString();
                        }

                        // Measure codes accompany the F4 totals for volume and weight written
                        // above.
                        if (orderSaleImport.exportFieldMap.ContainsKey("totalVolumeMeasureCode") && esRecordSalesOrder.totalVolumeMeasureCode != null)
                        {
                            dataRowSalesOrder[positionSO["totalVolumeMeasureCode"]] = esRecordSalesOrder.totalVolumeMeasureCode.ToString();
                        }
                        if (orderSaleImport.exportFieldMap.ContainsKey("totalWeightMeasureCode") && esRecordSalesOrder.totalWeightMeasureCode != null)
                        {
                            dataRowSalesOrder[positionSO["totalWeightMeasureCode"]] = esRecordSalesOrder.totalWeightMeasureCode.ToString();
                        }

                        // The order's internalID is also the value substituted into every {#} file
                        // path, so the row and the file names share the same identifier.
                        if (orderSaleImport.exportFieldMap.ContainsKey("internalID") && esRecordSalesOrder.internalID != null)
                        {
                            dataRowSalesOrder[positionSO["internalID"]] = esRecordSalesOrder.internalID.ToString();
                        }


                        // Added right after the header row, so the order table holds exactly two
                        // rows before any shared section appends its own.
                        salesOrderDataTable.Rows.Add(dataRowSalesOrder);



                        // ********** Order Lines *********** //


                        if (orderSaleImportLine != null && orderSaleImportLine.adaptorDataSource != null && orderSaleImportLine.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
                        {
                            // Reached only when the line mapping is a CSV source. The text-line
                            // section is nested inside this block, so text lines are never
                            // exported without an active line mapping.
                            orderSaleLineCSVDataSource = ((AdaptorDataSourceCSV)orderSaleImportLine.adaptorDataSource);
                            // The line file sits in the order source's folder; only the line file
                            // location has {#} replaced, not the folder.
                            salesOrderLineCSVFile = adaptorDataSourceCSV.folderLocation + orderSaleImportLine.sourceFileLocation.Replace("{#}", esRecordSalesOrder.internalID);

                            // Called with 2 because column 0 holds the row marker and column 1 the
                            // line number that ties line rows to their tax, delivery and attribute
                            // rows.
                            Dictionary<string, int> positionSOL = getDataMappingColumnNamePositions(orderSaleImportLine.exportFieldMap, 2);


                            // Text-line positions are computed whenever a text mapping exists,
                            // even if its source is not CSV; they are used only when textLinesUsed
                            // is set below, and an empty dictionary stands in when there is no
                            // text mapping.
                            Dictionary<string, int> positionSOLT = (orderSaleImportLineText != null) ? getDataMappingColumnNamePositions(orderSaleImportLineText.exportFieldMap, 2) : new Dictionary<string, int>();




                            // An empty file location, or a path equal to the order file path
                            // ignoring case, sends the lines into the order file itself: the path
                            // is cleared so no separate write happens, and the line table becomes
                            // the order table.
                            if (String.IsNullOrEmpty(orderSaleImportLine.sourceFileLocation) || salesOrderLineCSVFile.ToUpper() == salesOrderCSVFile.ToUpper())
                            {
                                salesOrderLineCSVFile = "";

                                // Fields
                                salesOrderLineDataTable = salesOrderDataTable;

                                // Provisional size only; the header array is rebuilt from the
                                // mapping count once the columns are in place.
                                headRowSalesOrderLine = new string[positionSOL.Keys.Count + 2];
                                // Widens the shared table to Count + 2 columns when line rows are
                                // longer than order rows. Names are labels only, because rows fill
                                // by position. Example: 5 order fields give 6 columns, so
                                // maxFieldCount is 6; 8 line fields need 10, so ic runs from 7 to
                                // 10 and adds 4 columns, reaching 10. If line rows are shorter,
                                // nothing is added and their trailing cells stay empty.
                                for (int ic = maxFieldCount + 1; ic < positionSOL.Keys.Count + 3; ic++)
                                {
                                    salesOrderLineDataTable.Columns.Add(ic.ToString(), typeof(string));
                                }

                                // Keeps maxFieldCount equal to the shared table's column count,
                                // which the later shared sections widen from and the order write
                                // sizes colTypes with.
                                if (positionSOL.Keys.Count + 2 > maxFieldCount)
                                {
                                    maxFieldCount = positionSOL.Keys.Count + 2;
                                }
                            }
                            else
                            {
                                // Add data fields
                                salesOrderLineDataTable.Columns.Add("0", typeof(string)); // always add 0 to enclose string columns correctly
                                // A separate line file gets its own table: column 0 for the
                                // marker, column 1 for the line number, then one per mapped field,
                                // Count + 2 in total.
                                salesOrderLineDataTable.Columns.Add("1", typeof(string));

                                i = 2;
                                foreach (KeyValuePair<string, int> kvp in positionSOL)
                                {
                                    salesOrderLineDataTable.Columns.Add(i.ToString(), typeof(string));
                                    i++;
                                }
                            }



                            // Rebuilt from the mapping count, replacing the provisional array; its
                            // length also sets the length of every line data row built below.
                            headRowSalesOrderLine = new string[orderSaleImportLine.exportFieldMap.Count() + 2];

                            // HL marks the line header row and L the line data rows.
                            headRowSalesOrderLine[0] = "HL"; // Add header record indicator
                            // Column 1 is the line-number column, so its header cell is the fixed
                            // name lineNumber rather than a mapped source field.
                            headRowSalesOrderLine[1] = "lineNumber";



                            foreach (KeyValuePair<string, int> kvp in positionSOL)
                            {
                                headRowSalesOrderLine[kvp.Value] = orderSaleImportLine.getDataMappingSourceField(kvp.Key);
                            }

                            // In a shared file this header lands right after the order data row,
                            // so the file begins HO, O, HL.
                            salesOrderLineDataTable.Rows.Add(headRowSalesOrderLine);





                            // Data text fields
                            bool textLinesUsed = false;
                            // Text lines need their own CSV mapping; without it textLinesUsed
                            // stays false and the loop below drops every text line.
                            if (orderSaleImportLineText != null && orderSaleImportLineText.adaptorDataSource != null && orderSaleImportLineText.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
                            {
                                textLinesUsed = true;
                                orderSaleTextLineCSVDataSource = ((AdaptorDataSourceCSV)orderSaleImportLineText.adaptorDataSource);
                                // As for the line file, the text file path joins the order
                                // source's folder with the text file location, with {#} replaced
                                // only in the location part.
                                salesOrderLineTextCSVFile = adaptorDataSourceCSV.folderLocation + orderSaleImportLineText.sourceFileLocation.Replace("{#}", esRecordSalesOrder.internalID);

                                // Same sharing rule as the lines: an empty location or the order
                                // file path, compared ignoring case, merges text rows into the
                                // order table.
                                if (String.IsNullOrEmpty(orderSaleImportLineText.sourceFileLocation) || salesOrderLineTextCSVFile.ToUpper() == salesOrderCSVFile.ToUpper())
                                {
                                    salesOrderLineTextCSVFile = "";

                                    // Fields
                                    salesOrderLineTextDataTable = salesOrderDataTable;

                                    headRowSalesOrderLineText = new string[positionSOLT.Keys.Count + 2];
                                    // Same widening as for lines. If the lines were merged as
                                    // well, maxFieldCount already includes them: with 10 columns
                                    // and 12 text fields needing 14, ic runs from 11 to 14 and
                                    // adds 4 columns.
                                    for (int ic = maxFieldCount + 1; ic < positionSOLT.Keys.Count + 3; ic++)
                                    {
                                        salesOrderLineTextDataTable.Columns.Add(ic.ToString(), typeof(string));
                                    }

                                    // Keeps maxFieldCount equal to the shared table's width after
                                    // the text columns are added.
                                    if (positionSOLT.Keys.Count + 2 > maxFieldCount)
                                    {
                                        maxFieldCount = positionSOLT.Keys.Count + 2;
                                    }
                                }
                                else
                                {
                                    // Add data fields
                                    salesOrderLineTextDataTable.Columns.Add("0", typeof(string)); // always add 0 to enclose string columns correctly
                                    // A separate text file gets a marker column, a line-number
                                    // column and one column per mapped text field.
                                    salesOrderLineTextDataTable.Columns.Add("1", typeof(string));

                                    i = 2;
                                    foreach (KeyValuePair<string, int> kvp in positionSOLT)
                                    {
                                        salesOrderLineTextDataTable.Columns.Add(i.ToString(), typeof(string));
                                        i++;
                                    }


                                }


                                // Rebuilt from the text mapping's count; this length sizes every
                                // text data row below.
                                headRowSalesOrderLineText = new string[orderSaleImportLineText.exportFieldMap.Count() + 2];

                                // Column 1 again carries the fixed lineNumber name so text rows
                                // line up with the line numbering used elsewhere.
                                headRowSalesOrderLineText[0] = "HLT"; // Add header record indicator
                                headRowSalesOrderLineText[1] = "lineNumber";

                                foreach (KeyValuePair<string, int> kvp in positionSOLT)
                                {
                                    headRowSalesOrderLineText[kvp.Value] = orderSaleImportLineText.getDataMappingSourceField(kvp.Key);
                                }

                                // Added before any line data row, so in a file shared by lines and
                                // text lines both headers come first: HO, O, HL, HLT, then L and T
                                // rows in line order.
                                salesOrderLineTextDataTable.Rows.Add(headRowSalesOrderLineText);

                            }



                            // DATA ROWS
                            int ol = 0;
                            // ol counts every line, text or not, so a line's number is its 1-based
                            // position in esRecordSalesOrder.lines. The tax, delivery and
                            // attribute sections repeat the same count, so their lineNumber values
                            // match these rows.
                            foreach (ESDRecordOrderSaleLine li in esRecordSalesOrder.lines)
                            {
                                
                                ++ol; // needs lineNumber for foreign key

                                

                                // Lines whose lineType is TEXT, compared ignoring case, go to the
                                // text table; every other type goes to the product line table. A
                                // null lineType makes ToUpper throw here, which the inner catch
                                // reports as a processing error.
                                if (li.lineType.ToUpper() == "TEXT")
                                {
                                    // TEXT LINES
                                    if (!textLinesUsed)
                                    {
                                        // Skipping after the counter has advanced keeps later
                                        // numbers stable: with lines product, text, product and no
                                        // text mapping, the product rows still carry 1 and 3.
                                        continue;
                                    }



                                    // Sized from the text header so the row matches the text
                                    // section's width, which may differ from the product line
                                    // width.
                                    string[] dataRowSalesOrderLineText = new string[headRowSalesOrderLineText.Length];

                                    dataRowSalesOrderLineText[0] = "T"; // Add row type indicator

                                    // The same 1-based position used by every other section, so a
                                    // text row and any tax or attribute rows for the same line
                                    // share this number.
                                    dataRowSalesOrderLineText[1] = ol.ToString(); // LineNumber foreign key


                                    // Text rows use the same field set and null rules as product
                                    // rows, but take their column positions from positionSOLT and
                                    // fill only the keys the text mapping contains.
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("lineType") && li.lineType != null)
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["lineType"]] = li.lineType.ToString();
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("purchaseOrderLineCode") && li.purchaseOrderLineCode != null)
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["purchaseOrderLineCode"]] = li.purchaseOrderLineCode.ToString();
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("purchaseOrderLineNumber") && li.purchaseOrderLineNumber != null)
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["purchaseOrderLineNumber"]] = li.purchaseOrderLineNumber.ToString();
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("purchaseOrderUnitName") && li.purchaseOrderUnitName != null)
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["purchaseOrderUnitName"]] = li.purchaseOrderUnitName.ToString();
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("purchaseOrderKeyPurchaseUnitID") && li.purchaseOrderKeyPurchaseUnitID != null)
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["purchaseOrderKeyPurchaseUnitID"]] = li.purchaseOrderKeyPurchaseUnitID.ToString();
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("purchaseOrderPriceExTax"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["purchaseOrderPriceExTax"]] = li.priceExTax.ToString("F4");
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("purchaseOrderPriceIncTax"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["purchaseOrderPriceIncTax"]] = li.priceIncTax.ToString("F4");
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("purchaseOrderPriceTax"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["purchaseOrderPriceTax"]] = li.priceTax.ToString("F4");
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("purchaseOrderPriceTotalExTax"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["purchaseOrderPriceTotalExTax"]] = li.priceTotalExTax.ToString("F4");
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("purchaseOrderPriceTotalIncTax"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["purchaseOrderPriceTotalIncTax"]] = li.priceTotalIncTax.ToString("F4");
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("purchaseOrderPriceTotalTax"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["purchaseOrderPriceTotalTax"]] = li.priceTotalTax.ToString("F4");
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("locationCode") && li.locationCode != null)
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["locationCode"]] = li.locationCode.ToString();
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("locationName") && li.locationName != null)
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["locationName"]] = li.locationName.ToString();
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("keyLocationID") && li.keyLocationID != null)
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["keyLocationID"]] = li.keyLocationID.ToString();
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("UNSPSC") && li.UNSPSC != null)
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["UNSPSC"]] = li.UNSPSC.ToString();
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("language") && li.language != null)
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["language"]] = li.language.ToString();
                                    }
                                    // Quantity and the price fields below use four fixed decimals,
                                    // as on the order row.
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("quantity"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["quantity"]] = li.quantity.ToString("F4");
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("priceExTax"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["priceExTax"]] = li.priceExTax.ToString("F4");
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("priceIncTax"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["priceIncTax"]] = li.priceIncTax.ToString("F4");
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("priceTax"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["priceTax"]] = li.priceTax.ToString("F4");
                                    }


                                    // Undiscounted prices sit next to the discounted ones; both
                                    // are exported independently when mapped.
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("priceUndiscountedExTax"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["priceUndiscountedExTax"]] = li.priceUndiscountedExTax.ToString("F4");
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("priceUndiscountedIncTax"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["priceUndiscountedIncTax"]] = li.priceUndiscountedIncTax.ToString("F4");
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("priceUndiscountedTax"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["priceUndiscountedTax"]] = li.priceUndiscountedTax.ToString("F4");
                                    }

                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("priceTotalExTax"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["priceTotalExTax"]] = li.priceTotalExTax.ToString("F4");
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("priceTotalIncTax"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["priceTotalIncTax"]] = li.priceTotalIncTax.ToString("F4");
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("priceTotalTax"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["priceTotalTax"]] = li.priceTotalTax.ToString("F4");
                                    }
                                    
                                    // Undiscounted totals follow the same F4 format as the
                                    // discounted totals.
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("priceTotalUndiscountedExTax"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["priceTotalUndiscountedExTax"]] = li.priceTotalUndiscountedExTax.ToString("F4");
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("priceTotalUndiscountedIncTax"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["priceTotalUndiscountedIncTax"]] = li.priceTotalUndiscountedIncTax.ToString("F4");
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("priceTotalUndiscountedTax"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["priceTotalUndiscountedTax"]] = li.priceTotalUndiscountedTax.ToString("F4");
                                    }



                                    // Flag and pricing reference fields convert with ToString()
                                    // after the null test.
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("isPriceFree") && li.isPriceFree != null)
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["isPriceFree"]] = li.isPriceFree.ToString();
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("entitySetPrice") && li.entitySetPrice != null)
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["entitySetPrice"]] = li.entitySetPrice.ToString();
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("keySellUnitID") && li.keySellUnitID != null)
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["keySellUnitID"]] = li.keySellUnitID.ToString();
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("sellUnitBaseQuantity") && li.sellUnitBaseQuantity != null)
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["sellUnitBaseQuantity"]] = li.sellUnitBaseQuantity.ToString();
                                    }
                                    
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("unitName") && li.unitName != null)
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["unitName"]] = li.unitName.ToString();
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("priceReferenceCode") && li.priceReferenceCode != null)
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["priceReferenceCode"]] = li.priceReferenceCode.ToString();
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("priceReferenceType") && li.priceReferenceType != null)
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["priceReferenceType"]] = li.priceReferenceType.ToString();
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("isKitted") && li.isKitted != null)
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["isKitted"]] = li.isKitted.ToString();
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("kittedProductSetPrice") && li.kittedProductSetPrice != null)
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["kittedProductSetPrice"]] = li.kittedProductSetPrice.ToString();
                                    }


                                    // Product identity fields, each copied as stored when mapped
                                    // and non-null.
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("isReserved") && li.isReserved != null)
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["isReserved"]] = li.isReserved.ToString();
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("keyProductID") && li.keyProductID != null)
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["keyProductID"]] = li.keyProductID.ToString();
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("productCode") && li.productCode != null)
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["productCode"]] = li.productCode.ToString();
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("productName") && li.productName != null)
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["productName"]] = li.productName.ToString();
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("productDescription") && li.productDescription != null)
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["productDescription"]] = li.productDescription.ToString();
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("purchaseOrderProductCode") && li.purchaseOrderProductCode != null)
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["purchaseOrderProductCode"]] = li.purchaseOrderProductCode.ToString();
                                    }


                                    // Dimensions and weight use F4, with their unit measure codes
                                    // exported in separate columns below.
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("width"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["width"]] = li.width.ToString("F4");
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("height"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["height"]] = li.height.ToString("F4");
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("depth"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["depth"]] = li.depth.ToString("F4");
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("volume"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["volume"]] = li.volume.ToString("F4");
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("weight"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["weight"]] = li.weight.ToString("F4");
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("widthUnitMeasureCode"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["widthUnitMeasureCode"]] = li.widthUnitMeasureCode.ToString();
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("heightUnitMeasureCode"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["heightUnitMeasureCode"]] = li.heightUnitMeasureCode.ToString();
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("depthUnitMeasureCode"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["depthUnitMeasureCode"]] = li.depthUnitMeasureCode.ToString();
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("volumeUnitMeasureCode"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["volumeUnitMeasureCode"]] = li.volumeUnitMeasureCode.ToString();
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("weightUnitMeasureCode"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["weightUnitMeasureCode"]] = li.weightUnitMeasureCode.ToString();
                                    }



                                    // Download fields, exported when the text mapping includes
                                    // them.
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("keyDownloadID"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["keyDownloadID"]] = li.keyDownloadID.ToString();
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("downloadCode"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["downloadCode"]] = li.downloadCode.ToString();
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("downloadName"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["downloadName"]] = li.downloadName.ToString();
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("downloadDescription"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["downloadDescription"]] = li.downloadDescription.ToString();
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("purchaseOrderDownloadCode"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["purchaseOrderDownloadCode"]] = li.purchaseOrderDownloadCode.ToString();
                                    }

                                    // Labour fields, exported on the same terms as the download
                                    // fields.
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("keyLabourID"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["keyLabourID"]] = li.keyLabourID.ToString();
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("labourCode"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["labourCode"]] = li.labourCode.ToString();
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("labourName"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["labourName"]] = li.labourName.ToString();
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("labourDescription"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["labourDescription"]] = li.labourDescription.ToString();
                                    }
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("purchaseOrderLabourCode"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["purchaseOrderLabourCode"]] = li.purchaseOrderLabourCode.ToString();
                                    }

                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("internalID"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["internalID"]] = li.internalID.ToString();
                                    }

                                    // textDescription appears only in the text section; product
                                    // rows have no block for it.
                                    if (orderSaleImportLineText.exportFieldMap.ContainsKey("textDescription"))
                                    {
                                        dataRowSalesOrderLineText[positionSOLT["textDescription"]] = li.textDescription.ToString();
                                    }



                                    // Goes to the text table, which is the order table when text
                                    // lines share the order file.
                                    salesOrderLineTextDataTable.Rows.Add(dataRowSalesOrderLineText);
                                }
                                else
                                {
                                    // PRODUCT LINES
                                    string[] dataRowSalesOrderLine = new string[headRowSalesOrderLine.Length];

                                    // L marks product line data rows, matching the HL header
                                    // above.
                                    dataRowSalesOrderLine[0] = "L"; // Add row type indicator
                                    // The same 1-based line position that tax, delivery and
                                    // attribute rows use to point back to this line.
                                    dataRowSalesOrderLine[1] = ol.ToString(); // LineNumber foreign key

                                    // Product rows use positionSOL and the line mapping's keys,
                                    // with the same fields and rules as the text rows above.
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("lineType") && li.lineType != null)
                                    {
                                        dataRowSalesOrderLine[positionSOL["lineType"]] = li.lineType.ToString();
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("purchaseOrderLineCode") && li.purchaseOrderLineCode != null)
                                    {
                                        dataRowSalesOrderLine[positionSOL["purchaseOrderLineCode"]] = li.purchaseOrderLineCode.ToString();
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("purchaseOrderLineNumber") && li.purchaseOrderLineNumber != null)
                                    {
                                        dataRowSalesOrderLine[positionSOL["purchaseOrderLineNumber"]] = li.purchaseOrderLineNumber.ToString();
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("purchaseOrderUnitName") && li.purchaseOrderUnitName != null)
                                    {
                                        dataRowSalesOrderLine[positionSOL["purchaseOrderUnitName"]] = li.purchaseOrderUnitName.ToString();
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("purchaseOrderKeyPurchaseUnitID") && li.purchaseOrderKeyPurchaseUnitID != null)
                                    {
                                        dataRowSalesOrderLine[positionSOL["purchaseOrderKeyPurchaseUnitID"]] = li.purchaseOrderKeyPurchaseUnitID.ToString();
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("purchaseOrderPriceExTax"))
                                    {
                                        dataRowSalesOrderLine[positionSOL["purchaseOrderPriceExTax"]] = li.priceExTax.ToString("F4");
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("purchaseOrderPriceIncTax"))
                                    {
                                        dataRowSalesOrderLine[positionSOL["purchaseOrderPriceIncTax"]] = li.priceIncTax.ToString("F4");
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("purchaseOrderPriceTax"))
                                    {
                                        dataRowSalesOrderLine[positionSOL["purchaseOrderPriceTax"]] = li.priceTax.ToString("F4");
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("purchaseOrderPriceTotalExTax"))
                                    {
                                        dataRowSalesOrderLine[positionSOL["purchaseOrderPriceTotalExTax"]] = li.priceTotalExTax.ToString("F4");
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("purchaseOrderPriceTotalIncTax"))
                                    {
                                        dataRowSalesOrderLine[positionSOL["purchaseOrderPriceTotalIncTax"]] = li.priceTotalIncTax.ToString("F4");
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("purchaseOrderPriceTotalTax"))
                                    {
                                        dataRowSalesOrderLine[positionSOL["purchaseOrderPriceTotalTax"]] = li.priceTotalTax.ToString("F4");
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("locationCode") && li.locationCode != null)
                                    {
                                        dataRowSalesOrderLine[positionSOL["locationCode"]] = li.locationCode.ToString();
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("locationName") && li.locationName != null)
                                    {
                                        dataRowSalesOrderLine[positionSOL["locationName"]] = li.locationName.ToString();
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("keyLocationID") && li.keyLocationID != null)
                                    {
                                        dataRowSalesOrderLine[positionSOL["keyLocationID"]] = li.keyLocationID.ToString();
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("UNSPSC") && li.UNSPSC != null)
                                    {
                                        dataRowSalesOrderLine[positionSOL["UNSPSC"]] = li.UNSPSC.ToString();
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("language") && li.language != null)
                                    {
                                        dataRowSalesOrderLine[positionSOL["language"]] = li.language.ToString();
                                    }
                                    // Quantities and prices are written with four fixed decimals.
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("quantity"))
                                    {
                                        dataRowSalesOrderLine[positionSOL["quantity"]] = li.quantity.ToString("F4");
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("priceExTax"))
                                    {
                                        dataRowSalesOrderLine[positionSOL["priceExTax"]] = li.priceExTax.ToString("F4");
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("priceIncTax"))
                                    {
                                        dataRowSalesOrderLine[positionSOL["priceIncTax"]] = li.priceIncTax.ToString("F4");
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("priceTax"))
                                    {
                                        dataRowSalesOrderLine[positionSOL["priceTax"]] = li.priceTax.ToString("F4");
                                    }


                                    // Undiscounted unit prices, written alongside the discounted
                                    // ones.
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("priceUndiscountedExTax"))
                                    {
                                        dataRowSalesOrderLine[positionSOL["priceUndiscountedExTax"]] = li.priceUndiscountedExTax.ToString("F4");
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("priceUndiscountedIncTax"))
                                    {
                                        dataRowSalesOrderLine[positionSOL["priceUndiscountedIncTax"]] = li.priceUndiscountedIncTax.ToString("F4");
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("priceUndiscountedTax"))
                                    {
                                        dataRowSalesOrderLine[positionSOL["priceUndiscountedTax"]] = li.priceUndiscountedTax.ToString("F4");
                                    }

                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("priceTotalExTax"))
                                    {
                                        dataRowSalesOrderLine[positionSOL["priceTotalExTax"]] = li.priceTotalExTax.ToString("F4");
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("priceTotalIncTax"))
                                    {
                                        dataRowSalesOrderLine[positionSOL["priceTotalIncTax"]] = li.priceTotalIncTax.ToString("F4");
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("priceTotalTax"))
                                    {
                                        dataRowSalesOrderLine[positionSOL["priceTotalTax"]] = li.priceTotalTax.ToString("F4");
                                    }
                                    
                                    // Undiscounted line totals in F4, like the other totals.
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("priceTotalUndiscountedExTax"))
                                    {
                                        dataRowSalesOrderLine[positionSOL["priceTotalUndiscountedExTax"]] = li.priceTotalUndiscountedExTax.ToString("F4");
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("priceTotalUndiscountedIncTax"))
                                    {
                                        dataRowSalesOrderLine[positionSOL["priceTotalUndiscountedIncTax"]] = li.priceTotalUndiscountedIncTax.ToString("F4");
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("priceTotalUndiscountedTax"))
                                    {
                                        dataRowSalesOrderLine[positionSOL["priceTotalUndiscountedTax"]] = li.priceTotalUndiscountedTax.ToString("F4");
                                    }


                                    // Flags and pricing references convert with ToString() after
                                    // the null test.
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("isPriceFree") && li.isPriceFree != null)
                                    {
                                        dataRowSalesOrderLine[positionSOL["isPriceFree"]] = li.isPriceFree.ToString();
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("entitySetPrice") && li.entitySetPrice != null)
                                    {
                                        dataRowSalesOrderLine[positionSOL["entitySetPrice"]] = li.entitySetPrice.ToString();
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("keySellUnitID") && li.keySellUnitID != null)
                                    {
                                        dataRowSalesOrderLine[positionSOL["keySellUnitID"]] = li.keySellUnitID.ToString();
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("sellUnitBaseQuantity") && li.sellUnitBaseQuantity != null)
                                    {
                                        dataRowSalesOrderLine[positionSOL["sellUnitBaseQuantity"]] = li.sellUnitBaseQuantity.ToString();
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("unitName") && li.unitName != null)
                                    {
                                        dataRowSalesOrderLine[positionSOL["unitName"]] = li.unitName.ToString();
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("priceReferenceCode") && li.priceReferenceCode != null)
                                    {
                                        dataRowSalesOrderLine[positionSOL["priceReferenceCode"]] = li.priceReferenceCode.ToString();
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("priceReferenceType") && li.priceReferenceType != null)
                                    {
                                        dataRowSalesOrderLine[positionSOL["priceReferenceType"]] = li.priceReferenceType.ToString();
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("isKitted") && li.isKitted != null)
                                    {
                                        dataRowSalesOrderLine[positionSOL["isKitted"]] = li.isKitted.ToString();
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("kittedProductSetPrice") && li.kittedProductSetPrice != null)
                                    {
                                        dataRowSalesOrderLine[positionSOL["kittedProductSetPrice"]] = li.kittedProductSetPrice.ToString();
                                    }


                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("isReserved") && li.isReserved != null)
                                    {
                                        dataRowSalesOrderLine[positionSOL["isReserved"]] = li.isReserved.ToString();
                                    }
                                    // Product identity fields for the line.
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("keyProductID") && li.keyProductID != null)
                                    {
                                        dataRowSalesOrderLine[positionSOL["keyProductID"]] = li.keyProductID.ToString();
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("productCode") && li.productCode != null)
                                    {
                                        dataRowSalesOrderLine[positionSOL["productCode"]] = li.productCode.ToString();
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("productName") && li.productName != null)
                                    {
                                        dataRowSalesOrderLine[positionSOL["productName"]] = li.productName.ToString();
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("productDescription") && li.productDescription != null)
                                    {
                                        dataRowSalesOrderLine[positionSOL["productDescription"]] = li.productDescription.ToString();
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("purchaseOrderProductCode") && li.purchaseOrderProductCode != null)
                                    {
                                        dataRowSalesOrderLine[positionSOL["purchaseOrderProductCode"]] = li.purchaseOrderProductCode.ToString();
                                    }


                                    // Line dimensions and weight in F4; measure codes follow in
                                    // their own columns.
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("width"))
                                    {
                                        dataRowSalesOrderLine[positionSOL["width"]] = li.width.ToString("F4");
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("height"))
                                    {
                                        dataRowSalesOrderLine[positionSOL["height"]] = li.height.ToString("F4");
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("depth"))
                                    {
                                        dataRowSalesOrderLine[positionSOL["depth"]] = li.depth.ToString("F4");
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("volume"))
                                    {
                                        dataRowSalesOrderLine[positionSOL["volume"]] = li.volume.ToString("F4");
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("weight"))
                                    {
                                        dataRowSalesOrderLine[positionSOL["weight"]] = li.weight.ToString("F4");
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("widthUnitMeasureCode"))
                                    {
                                        dataRowSalesOrderLine[positionSOL["widthUnitMeasureCode"]] = li.widthUnitMeasureCode.ToString();
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("heightUnitMeasureCode"))
                                    {
                                        dataRowSalesOrderLine[positionSOL["heightUnitMeasureCode"]] = li.heightUnitMeasureCode.ToString();
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("depthUnitMeasureCode"))
                                    {
                                        dataRowSalesOrderLine[positionSOL["depthUnitMeasureCode"]] = li.depthUnitMeasureCode.ToString();
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("volumeUnitMeasureCode"))
                                    {
                                        dataRowSalesOrderLine[positionSOL["volumeUnitMeasureCode"]] = li.volumeUnitMeasureCode.ToString();
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("weightUnitMeasureCode"))
                                    {
                                        dataRowSalesOrderLine[positionSOL["weightUnitMeasureCode"]] = li.weightUnitMeasureCode.ToString();
                                    }



                                    // Download and labour fields for the line.
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("keyDownloadID"))
                                    {
                                        dataRowSalesOrderLine[positionSOL["keyDownloadID"]] = li.keyDownloadID.ToString();
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("downloadCode"))
                                    {
                                        dataRowSalesOrderLine[positionSOL["downloadCode"]] = li.downloadCode.ToString();
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("downloadName"))
                                    {
                                        dataRowSalesOrderLine[positionSOL["downloadName"]] = li.downloadName.ToString();
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("downloadDescription"))
                                    {
                                        dataRowSalesOrderLine[positionSOL["downloadDescription"]] = li.downloadDescription.ToString();
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("purchaseOrderDownloadCode"))
                                    {
                                        dataRowSalesOrderLine[positionSOL["purchaseOrderDownloadCode"]] = li.purchaseOrderDownloadCode.ToString();
                                    }

                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("keyLabourID"))
                                    {
                                        dataRowSalesOrderLine[positionSOL["keyLabourID"]] = li.keyLabourID.ToString();
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("labourCode"))
                                    {
                                        dataRowSalesOrderLine[positionSOL["labourCode"]] = li.labourCode.ToString();
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("labourName"))
                                    {
                                        dataRowSalesOrderLine[positionSOL["labourName"]] = li.labourName.ToString();
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("labourDescription"))
                                    {
                                        dataRowSalesOrderLine[positionSOL["labourDescription"]] = li.labourDescription.ToString();
                                    }
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("purchaseOrderLabourCode"))
                                    {
                                        dataRowSalesOrderLine[positionSOL["purchaseOrderLabourCode"]] = li.purchaseOrderLabourCode.ToString();
                                    }

                                    // The line's own internalID, separate from the generated line
                                    // number in column 1.
                                    if (orderSaleImportLine.exportFieldMap.ContainsKey("internalID"))
                                    {
                                        dataRowSalesOrderLine[positionSOL["internalID"]] = li.internalID.ToString();
                                    }

                                    // Added to the line table, which is the order table when lines
                                    // share the order file.
                                    salesOrderLineDataTable.Rows.Add(dataRowSalesOrderLine);
                                }
                            }

                            
                        }



                        // ********** Order Line Taxes *********** //


                        if (orderSaleImportLineTax != null && orderSaleImportLineTax.adaptorDataSource != null && orderSaleImportLineTax.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
                        {
                            // The line tax section runs independently of the line section: it
                            // needs only its own CSV mapping and walks the order's lines itself.
                            orderSaleLineTaxCSVDataSource = ((AdaptorDataSourceCSV)orderSaleImportLineTax.adaptorDataSource);
                            // Path built the same way as the other child files, from the order
                            // source's folder and this mapping's file location with {#} replaced.
                            salesOrderLineTaxCSVFile = adaptorDataSourceCSV.folderLocation + orderSaleImportLineTax.sourceFileLocation.Replace("{#}", esRecordSalesOrder.internalID);

                            // Called with 1: tax rows fix only the marker column, and the line
                            // number is an ordinary mapped field named lineNumber, written only
                            // when mapped.
                            Dictionary<string, int> positionSOT = getDataMappingColumnNamePositions(orderSaleImportLineTax.exportFieldMap, 1);

                            // Same sharing rule: an empty location or the order file path merges
                            // tax rows into the order table.
                            if (String.IsNullOrEmpty(orderSaleImportLineTax.sourceFileLocation) || salesOrderLineTaxCSVFile.ToUpper() == salesOrderCSVFile.ToUpper())
                            {
                                salesOrderLineTaxCSVFile = "";

                                // Fields
                                salesOrderLineTaxDataTable = salesOrderDataTable;

                                headRowSalesOrderLineTax = new string[positionSOT.Keys.Count + 1];
                                // Widens the shared table to Count + 1 columns: with maxFieldCount
                                // 10 and 12 tax fields, ic runs from 11 to 13 and adds 3, giving
                                // 13.
                                for (int ic = maxFieldCount + 1; ic < positionSOT.Keys.Count + 2; ic++)
                                {
                                    salesOrderLineTaxDataTable.Columns.Add(ic.ToString(), typeof(string));
                                }

                                // Keeps maxFieldCount equal to the shared table's width.
                                if (positionSOT.Keys.Count + 1 > maxFieldCount)
                                {
                                    maxFieldCount = positionSOT.Keys.Count + 1;
                                }

                            }
                            else
                            {
                                // Fields
                                salesOrderLineTaxDataTable.Columns.Add("0", typeof(string)); // always add 0 to enclose string columns correctly

                                // A separate tax file gets a marker column plus one column per
                                // mapped field.
                                i = 1;
                                foreach (KeyValuePair<string, int> kvp in positionSOT)
                                {
                                    salesOrderLineTaxDataTable.Columns.Add(i.ToString(), typeof(string));
                                    i++;
                                }

                            }



                            // Rebuilt from the tax mapping count; its length sizes each tax data
                            // row.
                            headRowSalesOrderLineTax = new string[orderSaleImportLineTax.exportFieldMap.Count() + 1];

                            headRowSalesOrderLineTax[0] = "HLT"; // Add header record indicator

                            foreach (KeyValuePair<string, int> kvp in positionSOT)
                            {
                                // Header cells are the configured source field names at each key's
                                // position, as in every other section.
                                headRowSalesOrderLineTax[kvp.Value] = orderSaleImportLineTax.getDataMappingSourceField(kvp.Key);
                            }

                            // In a shared file this header follows the rows of any earlier shared
                            // sections.
                            salesOrderLineTaxDataTable.Rows.Add(headRowSalesOrderLineTax);


                            // DATA ROWS
                            int ol = 0;
                            // Recounts the lines from 1 so tax rows number them exactly as the
                            // line section does, text lines included.
                            foreach (ESDRecordOrderSaleLine li in esRecordSalesOrder.lines)
                            {
                                
                                ++ol; // needs lineNumber for foreign key

                                // Each tax of a line becomes one LT row; a line with no taxes adds
                                // no rows but still advances the count.
                                foreach (ESDRecordOrderLineTax lt in li.taxes)
                                {
                                    string[] dataRowSalesOrderLineTax = new string[headRowSalesOrderLineTax.Length];

                                    dataRowSalesOrderLineTax[0] = "LT"; // Add row type indicator


                                    if (orderSaleImportLineTax.exportFieldMap.ContainsKey("keyTaxcodeID") && lt.keyTaxcodeID != null)
                                    {
                                        dataRowSalesOrderLineTax[positionSOT["keyTaxcodeID"]] = lt.keyTaxcodeID.ToString();
                                    }
                                    if (orderSaleImportLineTax.exportFieldMap.ContainsKey("taxcode") && lt.taxcode != null)
                                    {
                                        dataRowSalesOrderLineTax[positionSOT["taxcode"]] = lt.taxcode.ToString();
                                    }
                                    if (orderSaleImportLineTax.exportFieldMap.ContainsKey("taxcodeLabel") && lt.taxcodeLabel != null)
                                    {
                                        dataRowSalesOrderLineTax[positionSOT["taxcodeLabel"]] = lt.taxcodeLabel.ToString();
                                    }
                                    // Tax rate, quantity and tax amounts use four fixed decimals.
                                    if (orderSaleImportLineTax.exportFieldMap.ContainsKey("taxRate"))
                                    {
                                        dataRowSalesOrderLineTax[positionSOT["taxRate"]] = lt.taxRate.ToString("F4");
                                    }
                                    if (orderSaleImportLineTax.exportFieldMap.ContainsKey("language") && lt.language != null)
                                    {
                                        dataRowSalesOrderLineTax[positionSOT["language"]] = lt.language.ToString();
                                    }
                                    if (orderSaleImportLineTax.exportFieldMap.ContainsKey("quantity"))
                                    {
                                        dataRowSalesOrderLineTax[positionSOT["quantity"]] = lt.quantity.ToString("F4");
                                    }
                                    if (orderSaleImportLineTax.exportFieldMap.ContainsKey("priceTax"))
                                    {
                                        dataRowSalesOrderLineTax[positionSOT["priceTax"]] = lt.priceTax.ToString("F4");
                                    }

                                    if (orderSaleImportLineTax.exportFieldMap.ContainsKey("priceTotalTax"))
                                    {
                                        dataRowSalesOrderLineTax[positionSOT["priceTotalTax"]] = lt.priceTotalTax.ToString("F4");
                                    }

                                    if (orderSaleImportLineTax.exportFieldMap.ContainsKey("internalID") && lt.internalID != null)
                                    {
                                        dataRowSalesOrderLineTax[positionSOT["internalID"]] = lt.internalID.ToString();
                                    }
                                    // The parent line's 1-based position, the link between a tax
                                    // row and its L or T row.
                                    if (orderSaleImportLineTax.exportFieldMap.ContainsKey("lineNumber"))
                                    {
                                        dataRowSalesOrderLineTax[positionSOT["lineNumber"]] = ol.ToString();
                                    }

                                    // Goes to the tax table, or to the order table when shared.
                                    salesOrderLineTaxDataTable.Rows.Add(dataRowSalesOrderLineTax);
                                }
                            }

                            
                        }



                        // ********** Order Payments *********** //


                        if (orderSaleImportPayment != null && orderSaleImportPayment.adaptorDataSource != null && orderSaleImportPayment.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
                        {
                            // The payment section depends only on its own CSV mapping, not on the
                            // line section.
                            orderSalePaymentCSVDataSource = ((AdaptorDataSourceCSV)orderSaleImportPayment.adaptorDataSource);
                            // Payment file path, built from the order source's folder and this
                            // mapping's location with {#} replaced.
                            salesOrderPaymentCSVFile = adaptorDataSourceCSV.folderLocation + orderSaleImportPayment.sourceFileLocation.Replace("{#}", esRecordSalesOrder.internalID);

                            // Called with 1: payments have only the marker column fixed.
                            Dictionary<string, int> positionSOP = getDataMappingColumnNamePositions(orderSaleImportPayment.exportFieldMap, 1);

                            // Same sharing rule as the other sections.
                            if (String.IsNullOrEmpty(orderSaleImportPayment.sourceFileLocation) || salesOrderPaymentCSVFile.ToUpper() == salesOrderCSVFile.ToUpper())
                            {
                                salesOrderPaymentCSVFile = "";

                                // Fields
                                salesOrderPaymentDataTable = salesOrderDataTable;

                                headRowSalesOrderPayment = new string[positionSOP.Keys.Count + 1];
                                // Widens the shared table to Count + 1 columns when payment rows
                                // are the longest so far.
                                for (int ic = maxFieldCount + 1; ic < positionSOP.Keys.Count + 2; ic++)
                                {
                                    salesOrderPaymentDataTable.Columns.Add(ic.ToString(), typeof(string));
                                }

                                // Raises maxFieldCount to Count + 1 only when that is at least the
                                // current value, so it keeps the larger of the two.
                                if (positionSOP.Keys.Count + 2 > maxFieldCount)
                                {
                                    maxFieldCount = positionSOP.Keys.Count + 1;
                                }
                            }
                            else
                            {
                                // Fields
                                salesOrderPaymentDataTable.Columns.Add("0", typeof(string)); // always add 0 to enclose string columns correctly

                                // A separate payment file gets a marker column plus one per mapped
                                // field.
                                i = 1;
                                foreach (KeyValuePair<string, int> kvp in positionSOP)
                                {
                                    salesOrderPaymentDataTable.Columns.Add(i.ToString(), typeof(string));
                                    i++;
                                }
                            }



                            // Rebuilt from the payment mapping count; it sizes each payment row.
                            headRowSalesOrderPayment = new string[orderSaleImportPayment.exportFieldMap.Count() + 1];

                            // HP marks the payment header row and P the payment data rows.
                            headRowSalesOrderPayment[0] = "HP"; // Add header record indicator

                            foreach (KeyValuePair<string, int> kvp in positionSOP)
                            {
                                headRowSalesOrderPayment[kvp.Value] = orderSaleImportPayment.getDataMappingSourceField(kvp.Key);
                            }

                            // Header row for payments, placed after any rows already in a shared
                            // table.
                            salesOrderPaymentDataTable.Rows.Add(headRowSalesOrderPayment);


                            // DATA ROWS
                            foreach (ESDRecordOrderPayment p in esRecordSalesOrder.payments)
                            {
                                // Payments carry no parent counter, since each belongs to the
                                // order itself; every payment becomes one P row.
                                string[] dataRowSalesOrderPayment = new string[headRowSalesOrderPayment.Length];

                                dataRowSalesOrderPayment[0] = "P"; // Add row type indicator


                                if (orderSaleImportPayment.exportFieldMap.ContainsKey("paymentMethod") && p.paymentMethod != null)
                                {
                                    dataRowSalesOrderPayment[positionSOP["paymentMethod"]] = p.paymentMethod.ToString();
                                }
                                if (orderSaleImportPayment.exportFieldMap.ContainsKey("paymentAmount"))
                                {
                                    // Payment amounts use four fixed decimals.
                                    dataRowSalesOrderPayment[positionSOP["paymentAmount"]] = p.paymentAmount.ToString("F4");
                                }
                                if (orderSaleImportPayment.exportFieldMap.ContainsKey("paymentReceipt") && p.paymentReceipt != null)
                                {
                                    dataRowSalesOrderPayment[positionSOP["paymentReceipt"]] = p.paymentReceipt.ToString();
                                }
                                if (orderSaleImportPayment.exportFieldMap.ContainsKey("paymentProprietaryCode") && p.paymentProprietaryCode != null)
                                {
                                    dataRowSalesOrderPayment[positionSOP["paymentProprietaryCode"]] = p.paymentProprietaryCode.ToString();
                                }
                                if (orderSaleImportPayment.exportFieldMap.ContainsKey("internalID") && p.internalID != null)
                                {
                                    dataRowSalesOrderPayment[positionSOP["internalID"]] = p.internalID.ToString();
                                }

                                // Goes to the payment table, or to the order table when shared.
                                salesOrderPaymentDataTable.Rows.Add(dataRowSalesOrderPayment);


                            }

                        }



                        // ********** Order Surcharges *********** //


                        if (orderSaleImportSurcharge != null && orderSaleImportSurcharge.adaptorDataSource != null && orderSaleImportSurcharge.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
                        {
                            // The surcharge section depends only on its own CSV mapping.
                            orderSaleSurchargeCSVDataSource = ((AdaptorDataSourceCSV)orderSaleImportSurcharge.adaptorDataSource);
                            // Surcharge file path, built from the order source's folder and this
                            // location with {#} replaced.
                            salesOrderSurchargeCSVFile = adaptorDataSourceCSV.folderLocation + orderSaleImportSurcharge.sourceFileLocation.Replace("{#}", esRecordSalesOrder.internalID);

                            // Called with 1: surcharges have only the marker column fixed; their
                            // line number is the mapped field surchargeLineNumber.
                            Dictionary<string, int> positionSOS = getDataMappingColumnNamePositions(orderSaleImportSurcharge.exportFieldMap, 1);

                            // Same sharing rule as the other sections.
                            if (String.IsNullOrEmpty(orderSaleImportSurcharge.sourceFileLocation) || salesOrderSurchargeCSVFile.ToUpper() == salesOrderCSVFile.ToUpper())
                            {
                                salesOrderSurchargeCSVFile = "";

                                // Fields
                                salesOrderSurchargeDataTable = salesOrderDataTable;

                                headRowSalesOrderSurcharge = new string[positionSOS.Keys.Count + 1];
                                // Widens the shared table to Count + 1 columns when surcharge rows
                                // are the longest so far.
                                for (int ic = maxFieldCount + 1; ic < positionSOS.Keys.Count + 2; ic++)
                                {
                                    salesOrderSurchargeDataTable.Columns.Add(ic.ToString(), typeof(string));
                                }

                                // Keeps the larger of the current width and Count + 1, as in the
                                // payment section.
                                if (positionSOS.Keys.Count + 2 > maxFieldCount)
                                {
                                    maxFieldCount = positionSOS.Keys.Count + 1;
                                }
                            }
                            else
                            {
                                // Fields
                                salesOrderSurchargeDataTable.Columns.Add("0", typeof(string)); // always add 0 to enclose string columns correctly

                                // A separate surcharge file gets a marker column plus one per
                                // mapped field.
                                i = 1;
                                foreach (KeyValuePair<string, int> kvp in positionSOS)
                                {
                                    salesOrderSurchargeDataTable.Columns.Add(i.ToString(), typeof(string));
                                    i++;
                                }
                            }




                            // Rebuilt from the surcharge mapping count; it sizes each surcharge
                            // row.
                            headRowSalesOrderSurcharge = new string[orderSaleImportSurcharge.exportFieldMap.Count() + 1];

                            // HS marks the surcharge header row and S its data rows.
                            headRowSalesOrderSurcharge[0] = "HS"; // Add header record indicator

                            foreach (KeyValuePair<string, int> kvp in positionSOS)
                            {
                                headRowSalesOrderSurcharge[kvp.Value] = orderSaleImportSurcharge.getDataMappingSourceField(kvp.Key);
                            }

                            salesOrderSurchargeDataTable.Rows.Add(headRowSalesOrderSurcharge);


                            // DATA ROWS
                            int os = 0;
                            // os gives each surcharge its 1-based position in
                            // esRecordSalesOrder.surcharges.
                            foreach (ESDRecordOrderSurcharge s in esRecordSalesOrder.surcharges)
                            {
                                string[] dataRowSalesOrderSurcharge = new string[headRowSalesOrderSurcharge.Length];

                                dataRowSalesOrderSurcharge[0] = "S"; // Add row type indicator

                                ++os; // needs lineNumber for foreign key
                                if (orderSaleImportSurcharge.exportFieldMap.ContainsKey("keySurchargeID") && s.keySurchargeID != null)
                                {
                                    dataRowSalesOrderSurcharge[positionSOS["keySurchargeID"]] = s.keySurchargeID.ToString();
                                }
                                if (orderSaleImportSurcharge.exportFieldMap.ContainsKey("surchargeCode") && s.surchargeCode != null)
                                {
                                    dataRowSalesOrderSurcharge[positionSOS["surchargeCode"]] = s.surchargeCode.ToString();
                                }
                                if (orderSaleImportSurcharge.exportFieldMap.ContainsKey("surchargeLabel") && s.surchargeLabel != null)
                                {
                                    dataRowSalesOrderSurcharge[positionSOS["surchargeLabel"]] = s.surchargeLabel.ToString();
                                }
                                if (orderSaleImportSurcharge.exportFieldMap.ContainsKey("surchargeDescription") && s.surchargeDescription != null)
                                {
                                    dataRowSalesOrderSurcharge[positionSOS["surchargeDescription"]] = s.surchargeDescription.ToString();
                                }


                                if (orderSaleImportSurcharge.exportFieldMap.ContainsKey("language") && s.language != null)
                                {
                                    dataRowSalesOrderSurcharge[positionSOS["language"]] = s.language.ToString();
                                }
                                if (orderSaleImportSurcharge.exportFieldMap.ContainsKey("priceExTax"))
                                {
                                    // Surcharge prices use four fixed decimals.
                                    dataRowSalesOrderSurcharge[positionSOS["priceExTax"]] = s.priceExTax.ToString("F4");
                                }
                                if (orderSaleImportSurcharge.exportFieldMap.ContainsKey("priceIncTax"))
                                {
                                    dataRowSalesOrderSurcharge[positionSOS["priceIncTax"]] = s.priceIncTax.ToString("F4");
                                }
                                if (orderSaleImportSurcharge.exportFieldMap.ContainsKey("priceTax"))
                                {
                                    dataRowSalesOrderSurcharge[positionSOS["priceTax"]] = s.priceTax.ToString("F4");
                                }

                                if (orderSaleImportSurcharge.exportFieldMap.ContainsKey("priceUndiscountedExTax"))
                                {
                                    dataRowSalesOrderSurcharge[positionSOS["priceUndiscountedExTax"]] = s.priceUndiscountedExTax.ToString("F4");
                                }
                                if (orderSaleImportSurcharge.exportFieldMap.ContainsKey("priceUndiscountedIncTax"))
                                {
                                    dataRowSalesOrderSurcharge[positionSOS["priceUndiscountedIncTax"]] = s.priceUndiscountedIncTax.ToString("F4");
                                }
                                if (orderSaleImportSurcharge.exportFieldMap.ContainsKey("priceUndiscountedTax"))
                                {
                                    dataRowSalesOrderSurcharge[positionSOS["priceUndiscountedTax"]] = s.priceUndiscountedTax.ToString("F4");
                                }

                                if (orderSaleImportSurcharge.exportFieldMap.ContainsKey("internalID") && s.internalID != null)
                                {
                                    dataRowSalesOrderSurcharge[positionSOS["internalID"]] = s.internalID.ToString();
                                }
                                // Written only when mapped; it is the same count the surcharge tax
                                // section recomputes, so tax rows can point back to this
                                // surcharge.
                                if (orderSaleImportSurcharge.exportFieldMap.ContainsKey("surchargeLineNumber"))
                                {
                                    dataRowSalesOrderSurcharge[positionSOS["surchargeLineNumber"]] = os.ToString();
                                }

                                // Goes to the surcharge table, or to the order table when shared.
                                salesOrderSurchargeDataTable.Rows.Add(dataRowSalesOrderSurcharge);
                            }

                        }


                        // ********** Order Surcharge Taxes *********** //


                        if (orderSaleImportSurchargeTax != null && orderSaleImportSurchargeTax.adaptorDataSource != null && orderSaleImportSurchargeTax.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
                        {
                            // The surcharge tax section depends only on its own CSV mapping, not
                            // on the surcharge section.
                            orderSaleSurchargeTaxCSVDataSource = ((AdaptorDataSourceCSV)orderSaleImportSurchargeTax.adaptorDataSource);
                            // Surcharge tax file path, built from the order source's folder and
                            // this location with {#} replaced.
                            salesOrderSurchargeTaxCSVFile = adaptorDataSourceCSV.folderLocation + orderSaleImportSurchargeTax.sourceFileLocation.Replace("{#}", esRecordSalesOrder.internalID);

                            // Called with 1: surcharge tax rows fix only the marker column.
                            Dictionary<string, int> positionSOT = getDataMappingColumnNamePositions(orderSaleImportSurchargeTax.exportFieldMap, 1);

                            // Same sharing rule as the other sections.
                            if (String.IsNullOrEmpty(orderSaleImportSurchargeTax.sourceFileLocation) || salesOrderSurchargeTaxCSVFile.ToUpper() == salesOrderCSVFile.ToUpper())
                            {
                                salesOrderSurchargeTaxCSVFile = "";

                                // Fields
                                salesOrderSurchargeTaxDataTable = salesOrderDataTable;

                                headRowSalesOrderSurchargeTax = new string[positionSOT.Keys.Count + 1];
                                // Widens the shared table to Count + 1 columns when these rows are
                                // the longest so far.
                                for (int ic = maxFieldCount + 1; ic < positionSOT.Keys.Count + 2; ic++)
                                {
                                    salesOrderSurchargeTaxDataTable.Columns.Add(ic.ToString(), typeof(string));
                                }

                                // Keeps maxFieldCount equal to the shared table's width.
                                if (positionSOT.Keys.Count + 1 > maxFieldCount)
                                {
                                    maxFieldCount = positionSOT.Keys.Count + 1;
                                }
                            }
                            else
                            {
                                // Fields
                                salesOrderSurchargeTaxDataTable.Columns.Add("0", typeof(string)); // always add 0 to enclose string columns correctly

                                // A separate surcharge tax file gets a marker column plus one per
                                // mapped field.
                                i = 1;
                                foreach (KeyValuePair<string, int> kvp in positionSOT)
                                {
                                    salesOrderSurchargeTaxDataTable.Columns.Add(i.ToString(), typeof(string));
                                    i++;
                                }
                            }


                            // Rebuilt from the surcharge tax mapping count; it sizes each data
                            // row.
                            headRowSalesOrderSurchargeTax = new string[orderSaleImportSurchargeTax.exportFieldMap.Count() + 1];

                            // HST marks this section's header row and ST its data rows.
                            headRowSalesOrderSurchargeTax[0] = "HST"; // Add header record indicator

                            foreach (KeyValuePair<string, int> kvp in positionSOT)
                            {
                                headRowSalesOrderSurchargeTax[kvp.Value] = orderSaleImportSurchargeTax.getDataMappingSourceField(kvp.Key);
                            }

                            salesOrderSurchargeTaxDataTable.Rows.Add(headRowSalesOrderSurchargeTax);


                            // DATA ROWS
                            int os = 0;
                            // os restarts and advances once per surcharge, so each tax row's
                            // surchargeLineNumber matches its surcharge: surcharges A with two
                            // taxes and B with one give ST rows numbered 1, 1, 2.
                            foreach (ESDRecordOrderSurcharge s in esRecordSalesOrder.surcharges)
                            {
                                ++os; // needs lineNumber for foreign key

                                // Surcharge taxes use the same record type as line taxes and
                                // export the same fields, except that the parent number is
                                // surchargeLineNumber instead of lineNumber.
                                foreach (ESDRecordOrderLineTax st in s.taxes)
                                {
                                   
                                    string[] dataRowSalesOrderSurchargeTax = new string[headRowSalesOrderSurchargeTax.Length];

                                    dataRowSalesOrderSurchargeTax[0] = "ST"; // Add row type indicator


                                    if (orderSaleImportSurchargeTax.exportFieldMap.ContainsKey("keyTaxcodeID") && st.keyTaxcodeID != null)
                                    {
                                        dataRowSalesOrderSurchargeTax[positionSOT["keyTaxcodeID"]] = st.keyTaxcodeID.ToString();
                                    }
                                    if (orderSaleImportSurchargeTax.exportFieldMap.ContainsKey("taxcode") && st.taxcode != null)
                                    {
                                        dataRowSalesOrderSurchargeTax[positionSOT["taxcode"]] = st.taxcode.ToString();
                                    }
                                    if (orderSaleImportSurchargeTax.exportFieldMap.ContainsKey("taxcodeLabel") && st.taxcodeLabel != null)
                                    {
                                        dataRowSalesOrderSurchargeTax[positionSOT["taxcodeLabel"]] = st.taxcodeLabel.ToString();
                                    }
                                    if (orderSaleImportSurchargeTax.exportFieldMap.ContainsKey("taxRate"))
                                    {
                                        // Rate, quantity and tax amounts use four fixed decimals.
                                        dataRowSalesOrderSurchargeTax[positionSOT["taxRate"]] = st.taxRate.ToString("F4");
                                    }
                                    if (orderSaleImportSurchargeTax.exportFieldMap.ContainsKey("language") && st.language != null)
                                    {
                                        dataRowSalesOrderSurchargeTax[positionSOT["language"]] = st.language.ToString();
                                    }
                                    if (orderSaleImportSurchargeTax.exportFieldMap.ContainsKey("quantity"))
                                    {
                                        dataRowSalesOrderSurchargeTax[positionSOT["quantity"]] = st.quantity.ToString("F4");
                                    }
                                    if (orderSaleImportSurchargeTax.exportFieldMap.ContainsKey("priceTax"))
                                    {
                                        dataRowSalesOrderSurchargeTax[positionSOT["priceTax"]] = st.priceTax.ToString("F4");
                                    }

                                    if (orderSaleImportSurchargeTax.exportFieldMap.ContainsKey("priceTotalTax"))
                                    {
                                        dataRowSalesOrderSurchargeTax[positionSOT["priceTotalTax"]] = st.priceTotalTax.ToString("F4");
                                    }

                                    if (orderSaleImportSurchargeTax.exportFieldMap.ContainsKey("internalID") && st.internalID != null)
                                    {
                                        dataRowSalesOrderSurchargeTax[positionSOT["internalID"]] = st.internalID.ToString();
                                    }
                                    // The parent surcharge's 1-based position, linking the row to
                                    // its S row.
                                    if (orderSaleImportSurchargeTax.exportFieldMap.ContainsKey("surchargeLineNumber"))
                                    {
                                        dataRowSalesOrderSurchargeTax[positionSOT["surchargeLineNumber"]] = os.ToString();
                                    }

                                    // Goes to the surcharge tax table, or to the order table when
                                    // shared.
                                    salesOrderSurchargeTaxDataTable.Rows.Add(dataRowSalesOrderSurchargeTax);
                                }
                            }

                        }


                        // ********** Order Product Deliveries *********** //



                        if (orderSaleImportProductDelivery != null && orderSaleImportProductDelivery.adaptorDataSource != null && orderSaleImportProductDelivery.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
                        {
                            // The product delivery section depends only on its own CSV mapping.
                            orderSaleProductDeliveryCSVDataSource = ((AdaptorDataSourceCSV)orderSaleImportProductDelivery.adaptorDataSource);
                            // Delivery file path, built from the order source's folder and this
                            // location with {#} replaced.
                            salesOrderProductDeliveryCSVFile = adaptorDataSourceCSV.folderLocation + orderSaleImportProductDelivery.sourceFileLocation.Replace("{#}", esRecordSalesOrder.internalID);

                            // Called with 1: delivery rows fix only the marker column; the line
                            // link is the mapped lineNumber field.
                            Dictionary<string, int> positionSO_PD = getDataMappingColumnNamePositions(orderSaleImportProductDelivery.exportFieldMap, 1);

                            // Same sharing rule as the other sections.
                            if (String.IsNullOrEmpty(orderSaleImportProductDelivery.sourceFileLocation) || salesOrderProductDeliveryCSVFile.ToUpper() == salesOrderCSVFile.ToUpper())
                            {
                                salesOrderProductDeliveryCSVFile = "";
                                // Fields
                                salesOrderProductDeliveryDataTable = salesOrderDataTable;

                                headRowSalesOrderProductDelivery = new string[positionSO_PD.Keys.Count + 1];
                                // Widens the shared table to Count + 1 columns when delivery rows
                                // are the longest so far.
                                for (int ic = maxFieldCount + 1; ic < positionSO_PD.Keys.Count + 2; ic++)
                                {
                                    salesOrderProductDeliveryDataTable.Columns.Add(ic.ToString(), typeof(string));
                                }
                                // Keeps the larger of the current width and Count + 1.
                                if (positionSO_PD.Keys.Count + 2 > maxFieldCount)
                                {
                                    maxFieldCount = positionSO_PD.Keys.Count + 1;
                                }
                            }
                            else
                            {
                                // Fields
                                salesOrderProductDeliveryDataTable.Columns.Add("0", typeof(string)); // always add 0 to enclose string columns correctly

                                // A separate delivery file gets a marker column plus one per
                                // mapped field.
                                i = 1;
                                foreach (KeyValuePair<string, int> kvp in positionSO_PD)
                                {
                                    salesOrderProductDeliveryDataTable.Columns.Add(i.ToString(), typeof(string));
                                    i++;
                                }
                            }




                            // Rebuilt from the delivery mapping count; it sizes each delivery row.
                            headRowSalesOrderProductDelivery = new string[orderSaleImportProductDelivery.exportFieldMap.Count() + 1];

                            // HPD marks the product delivery header row and PD its data rows.
                            headRowSalesOrderProductDelivery[0] = "HPD"; // Add header record indicator

                            foreach (KeyValuePair<string, int> kvp in positionSO_PD)
                            {
                                headRowSalesOrderProductDelivery[kvp.Value] = orderSaleImportProductDelivery.getDataMappingSourceField(kvp.Key);
                            }

                            salesOrderProductDeliveryDataTable.Rows.Add(headRowSalesOrderProductDelivery);


                            // DATA ROWS
                            int ol = 0;
                            // Recounts lines from 1, text lines included, so lineNumber matches
                            // the line section's numbering.
                            foreach (ESDRecordOrderSaleLine li in esRecordSalesOrder.lines)
                            {
                               
                                ++ol; // needs lineNumber for foreign key
                                // Each delivery of a line becomes one PD row; a line with none
                                // adds nothing but still advances the count.
                                foreach (ESDRecordOrderProductDelivery pd in li.productDeliveries)
                                {
                                    string[] dataRowSalesOrderProductDelivery = new string[headRowSalesOrderProductDelivery.Length];

                                    dataRowSalesOrderProductDelivery[0] = "PD"; // Add row type indicator


                                    if (orderSaleImportProductDelivery.exportFieldMap.ContainsKey("quantity"))
                                    {
                                        // Delivered quantity in four fixed decimals.
                                        dataRowSalesOrderProductDelivery[positionSO_PD["quantity"]] = pd.quantity.ToString("F4");
                                    }

                                    if (orderSaleImportProductDelivery.exportFieldMap.ContainsKey("deliveryDate"))
                                    {
                                        // The delivery date has no null test and uses ToString()
                                        // with no format string.
                                        dataRowSalesOrderProductDelivery[positionSO_PD["deliveryDate"]] = pd.deliveryDate.ToString();
                                    }
                                    if (orderSaleImportProductDelivery.exportFieldMap.ContainsKey("invoiceCode") && pd.invoiceCode != null)
                                    {
                                        dataRowSalesOrderProductDelivery[positionSO_PD["invoiceCode"]] = pd.invoiceCode.ToString();
                                    }
                                    if (orderSaleImportProductDelivery.exportFieldMap.ContainsKey("invoiceLineCode") && pd.invoiceLineCode != null)
                                    {
                                        dataRowSalesOrderProductDelivery[positionSO_PD["invoiceLineCode"]] = pd.invoiceLineCode.ToString();
                                    }
                                    if (orderSaleImportProductDelivery.exportFieldMap.ContainsKey("deliveryCode") && pd.deliveryCode != null)
                                    {
                                        dataRowSalesOrderProductDelivery[positionSO_PD["deliveryCode"]] = pd.deliveryCode.ToString();
                                    }
                                    if (orderSaleImportProductDelivery.exportFieldMap.ContainsKey("deliveryLineCode") && pd.deliveryLineCode != null)
                                    {
                                        dataRowSalesOrderProductDelivery[positionSO_PD["deliveryLineCode"]] = pd.deliveryLineCode.ToString();
                                    }
                                    if (orderSaleImportProductDelivery.exportFieldMap.ContainsKey("internalID") && pd.internalID != null)
                                    {
                                        dataRowSalesOrderProductDelivery[positionSO_PD["internalID"]] = pd.internalID.ToString();
                                    }
                                    if (orderSaleImportProductDelivery.exportFieldMap.ContainsKey("lineNumber"))
                                    {
                                        // The parent line's 1-based position, linking the delivery
                                        // to its line row.
                                        dataRowSalesOrderProductDelivery[positionSO_PD["lineNumber"]] = ol.ToString();
                                    }

                                    // Goes to the delivery table, or to the order table when
                                    // shared.
                                    salesOrderProductDeliveryDataTable.Rows.Add(dataRowSalesOrderProductDelivery);
                                }
                            }

                        }




                        // ********** Order Line Attribute Profiles *********** //

                        if (orderSaleImportLineAttributeProfile != null && orderSaleImportLineAttributeProfile.adaptorDataSource != null && orderSaleImportLineAttributeProfile.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
                        {

                            // The attribute profile section depends only on its own CSV mapping.
                            orderSaleLineAttributeProfileCSVDataSource = ((AdaptorDataSourceCSV)orderSaleImportLineAttributeProfile.adaptorDataSource);
                            // Profile file path, built from the order source's folder and this
                            // location with {#} replaced.
                            salesOrderLineAttributeProfileCSVFile = adaptorDataSourceCSV.folderLocation + orderSaleImportLineAttributeProfile.sourceFileLocation.Replace("{#}", esRecordSalesOrder.internalID);

                            // Called with 1: profile rows fix only the marker column; both parent
                            // counters are mapped fields.
                            Dictionary<string, int> positionSOLAP = getDataMappingColumnNamePositions(orderSaleImportLineAttributeProfile.exportFieldMap, 1);

                            // Same sharing rule as the other sections.
                            if (String.IsNullOrEmpty(orderSaleImportLineAttributeProfile.sourceFileLocation) || salesOrderLineAttributeProfileCSVFile.ToUpper() == salesOrderCSVFile.ToUpper())
                            {
                                salesOrderLineAttributeProfileCSVFile = "";

                                // Fields
                                salesOrderLineAttributeProfileDataTable = salesOrderDataTable;

                                headRowSalesOrderLineAttributeProfile = new string[positionSOLAP.Keys.Count + 1];
                                // Widens the shared table to Count + 1 columns when profile rows
                                // are the longest so far.
                                for (int ic = maxFieldCount + 1; ic < positionSOLAP.Keys.Count + 2; ic++)
                                {
                                    salesOrderLineAttributeProfileDataTable.Columns.Add(ic.ToString(), typeof(string));
                                }

                                // Keeps the larger of the current width and Count + 1.
                                if (positionSOLAP.Keys.Count + 2 > maxFieldCount)
                                {
                                    maxFieldCount = positionSOLAP.Keys.Count + 1;
                                }
                            }
                            else
                            {
                                // Fields
                                salesOrderLineAttributeProfileDataTable.Columns.Add("0", typeof(string)); // always add 0 to enclose string columns correctly

                                // A separate profile file gets a marker column plus one per mapped
                                // field.
                                i = 1;
                                foreach (KeyValuePair<string, int> kvp in positionSOLAP)
                                {
                                    salesOrderLineAttributeProfileDataTable.Columns.Add(i.ToString(), typeof(string));
                                    i++;
                                }
                            }



                            // Rebuilt from the profile mapping count; it sizes each profile row.
                            headRowSalesOrderLineAttributeProfile = new string[orderSaleImportLineAttributeProfile.exportFieldMap.Count() + 1];

                            // HLAP marks the profile header row and LAP its data rows.
                            headRowSalesOrderLineAttributeProfile[0] = "HLAP"; // Add header record indicator

                            foreach (KeyValuePair<string, int> kvp in positionSOLAP)
                            {
                                headRowSalesOrderLineAttributeProfile[kvp.Value] = orderSaleImportLineAttributeProfile.getDataMappingSourceField(kvp.Key);
                            }

                            salesOrderLineAttributeProfileDataTable.Rows.Add(headRowSalesOrderLineAttributeProfile);


                            // DATA ROWS
                            int ol = 0;
                            int oap = 0;
                            foreach (ESDRecordOrderSaleLine li in esRecordSalesOrder.lines)
                            {
                                // ol counts all lines, text lines included, as in the other
                                // sections.
                                ++ol; // needs lineNumber for foreign key

                                // attribute profiles and attribute values
                                foreach (ESDRecordOrderLineAttributeProfile ap in li.attributes)
                                {
                                    string[] dataRowSalesOrderLineAttributeProfile = new string[headRowSalesOrderLineAttributeProfile.Length];

                                    dataRowSalesOrderLineAttributeProfile[0] = "LAP"; // Add row type indicator

                                    ++oap; // needs attribute profile line number for foreign key



                                    if (orderSaleImportLineAttributeProfile.exportFieldMap.ContainsKey("keyAttributeProfileID") && ap.keyAttributeProfileID != null)
                                    {
                                        dataRowSalesOrderLineAttributeProfile[positionSOLAP["keyAttributeProfileID"]] = ap.keyAttributeProfileID.ToString();
                                    }
                                    if (orderSaleImportLineAttributeProfile.exportFieldMap.ContainsKey("profileCode") && ap.profileCode != null)
                                    {
                                        dataRowSalesOrderLineAttributeProfile[positionSOLAP["profileCode"]] = ap.profileCode.ToString();
                                    }
                                    if (orderSaleImportLineAttributeProfile.exportFieldMap.ContainsKey("profileName") && ap.profileName != null)
                                    {
                                        dataRowSalesOrderLineAttributeProfile[positionSOLAP["profileName"]] = ap.profileName.ToString();
                                    }
                                    if (orderSaleImportLineAttributeProfile.exportFieldMap.ContainsKey("internalID") && ap.internalID != null)
                                    {
                                        dataRowSalesOrderLineAttributeProfile[positionSOLAP["internalID"]] = ap.internalID.ToString();
                                    }
                                    if (orderSaleImportLineAttributeProfile.exportFieldMap.ContainsKey("lineNumber"))
                                    {
                                        // The parent line's 1-based position.
                                        dataRowSalesOrderLineAttributeProfile[positionSOLAP["lineNumber"]] = ol.ToString();
                                    }
                                    if (orderSaleImportLineAttributeProfile.exportFieldMap.ContainsKey("attributeProfileLineNumber"))
                                    {
                                        // The profile's order-wide number, which attribute value
                                        // rows repeat to point back to this profile.
                                        dataRowSalesOrderLineAttributeProfile[positionSOLAP["attributeProfileLineNumber"]] = oap.ToString();
                                    }

                                    // Goes to the profile table, or to the order table when
                                    // shared.
                                    salesOrderLineAttributeProfileDataTable.Rows.Add(dataRowSalesOrderLineAttributeProfile);
                                }
                            }

                        }




                        // ********** Order Line Attributes *********** //

                        if (orderSaleImportLineAttribute != null && orderSaleImportLineAttribute.adaptorDataSource != null && orderSaleImportLineAttribute.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
                        {

                            // The attribute value section depends only on its own CSV mapping; it
                            // does not need the profile section to be active.
                            orderSaleLineAttributeCSVDataSource = ((AdaptorDataSourceCSV)orderSaleImportLineAttribute.adaptorDataSource);
                            // Attribute file path, built from the order source's folder and this
                            // location with {#} replaced.
                            salesOrderLineAttributeCSVFile = adaptorDataSourceCSV.folderLocation + orderSaleImportLineAttribute.sourceFileLocation.Replace("{#}", esRecordSalesOrder.internalID);

                            // Called with 1: attribute rows fix only the marker column.
                            Dictionary<string, int> positionSOLA = getDataMappingColumnNamePositions(orderSaleImportLineAttribute.exportFieldMap, 1);

                            // Same sharing rule as the other sections.
                            if (String.IsNullOrEmpty(orderSaleImportLineAttribute.sourceFileLocation) || salesOrderLineAttributeCSVFile.ToUpper() == salesOrderCSVFile.ToUpper())
                            {
                                salesOrderLineAttributeCSVFile = "";
                                // Fields
                                salesOrderLineAttributeDataTable = salesOrderDataTable;

                                headRowSalesOrderLineAttribute = new string[positionSOLA.Keys.Count + 1];
                                // Widens the shared table to Count + 1 columns when attribute rows
                                // are the longest so far.
                                for (int ic = maxFieldCount + 1; ic < positionSOLA.Keys.Count + 2; ic++)
                                {
                                    salesOrderLineAttributeDataTable.Columns.Add(ic.ToString(), typeof(string));
                                }


                                // Keeps the larger of the current width and Count + 1.
                                if (positionSOLA.Keys.Count + 2 > maxFieldCount)
                                {
                                    maxFieldCount = positionSOLA.Keys.Count + 1;
                                }
                            }
                            else
                            {
                                // Fields
                                salesOrderLineAttributeDataTable.Columns.Add("0", typeof(string)); // always add 0 to enclose string columns correctly

                                // A separate attribute file gets a marker column plus one per
                                // mapped field.
                                i = 1;
                                foreach (KeyValuePair<string, int> kvp in positionSOLA)
                                {
                                    salesOrderLineAttributeDataTable.Columns.Add(i.ToString(), typeof(string));
                                    i++;
                                }
                            }


                            // Rebuilt from the attribute mapping count; it sizes each attribute
                            // row.
                            headRowSalesOrderLineAttribute = new string[orderSaleImportLineAttribute.exportFieldMap.Count() + 1];

                            // HLA marks the attribute header row and LA its data rows.
                            headRowSalesOrderLineAttribute[0] = "HLA"; // Add header record indicator

                            foreach (KeyValuePair<string, int> kvp in positionSOLA)
                            {
                                headRowSalesOrderLineAttribute[kvp.Value] = orderSaleImportLineAttribute.getDataMappingSourceField(kvp.Key);
                            }

                            salesOrderLineAttributeDataTable.Rows.Add(headRowSalesOrderLineAttribute);


                            // DATA ROWS
                            int ol = 0;
                            // Recomputes the same ol and oap sequence as the profile section, so
                            // each LA row's numbers match the LAP row of its profile.
                            int oap = 0;
                            foreach (ESDRecordOrderSaleLine li in esRecordSalesOrder.lines)
                            {
                                ++ol; 

                                foreach (ESDRecordOrderLineAttributeProfile ap in li.attributes)
                                {
                                    // Advances for every profile, even one with no values, so
                                    // numbering stays in step with the profile section.
                                    ++oap;

                                    // Each value of a profile becomes one LA row; the row carries
                                    // its line and profile numbers but no count of its own.
                                    foreach (ESDRecordOrderLineAttribute a in ap.values)
                                    {
                                        string[] dataRowSalesOrderLineAttribute = new string[headRowSalesOrderLineAttribute.Length];

                                        dataRowSalesOrderLineAttribute[0] = "LA"; // Add row type indicator


                                        if (orderSaleImportLineAttribute.exportFieldMap.ContainsKey("keyAttributeID") && a.keyAttributeID != null)
                                        {
                                            dataRowSalesOrderLineAttribute[positionSOLA["keyAttributeID"]] = a.keyAttributeID.ToString();
                                        }
                                        if (orderSaleImportLineAttribute.exportFieldMap.ContainsKey("attributeCode") && a.attributeCode != null)
                                        {
                                            dataRowSalesOrderLineAttribute[positionSOLA["attributeCode"]] = a.attributeCode.ToString();
                                        }
                                        if (orderSaleImportLineAttribute.exportFieldMap.ContainsKey("attributeName") && a.attributeName != null)
                                        {
                                            dataRowSalesOrderLineAttribute[positionSOLA["attributeName"]] = a.attributeName.ToString();
                                        }
                                        if (orderSaleImportLineAttribute.exportFieldMap.ContainsKey("attributeValue") && a.attributeValue != null)
                                        {
                                            dataRowSalesOrderLineAttribute[positionSOLA["attributeValue"]] = a.attributeValue.ToString();
                                        }
                                        if (orderSaleImportLineAttribute.exportFieldMap.ContainsKey("internalID") && a.internalID != null)
                                        {
                                            dataRowSalesOrderLineAttribute[positionSOLA["internalID"]] = a.internalID.ToString();
                                        }
                                        if (orderSaleImportLineAttribute.exportFieldMap.ContainsKey("lineNumber"))
                                        {
                                            // The parent line's 1-based position.
                                            dataRowSalesOrderLineAttribute[positionSOLA["lineNumber"]] = ol.ToString();
                                        }
                                        if (orderSaleImportLineAttribute.exportFieldMap.ContainsKey("attributeProfileLineNumber"))
                                        {
                                            // The order-wide profile number, equal to the matching
                                            // LAP row's attributeProfileLineNumber.
                                            dataRowSalesOrderLineAttribute[positionSOLA["attributeProfileLineNumber"]] = oap.ToString();
                                        }

                                        // Goes to the attribute table, or to the order table when
                                        // shared.
                                        salesOrderLineAttributeDataTable.Rows.Add(dataRowSalesOrderLineAttribute);
                                    }
                                }
                            }

                        }



                        // SAVE DATA TO FILE

                        string[] colTypes = new string[maxFieldCount];

                        // The message built here is not stored: the return value is discarded,
                        // unlike the calls that assign esDocument.message.
                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, "Sales Order File: " + salesOrderCSVFile, DATA_SOURCE_INTERNAL_NAME);

                        // The order file is written first whenever the tables were built, using
                        // the order source's delimiters passed through replaceControlChars, and
                        // colTypes as the column-type argument, a maxFieldCount-long array whose
                        // entries are all null. Rows of every shared section are already in this
                        // table.
                        WebResult writeDataResult = UtilsDataWriterTextFile.writeTextFile(salesOrderCSVFile, replaceControlChars(adaptorDataSourceCSV.dataRowDelimiter), replaceControlChars(adaptorDataSourceCSV.dataFieldDelimiter), replaceControlChars(adaptorDataSourceCSV.dataFieldEnclosingCharacter), replaceControlChars(adaptorDataSourceCSV.dataFieldEscapingCharacter), false, colTypes, salesOrderDataTable);

                        // Gates the chain of writes: once false, every later write is skipped, so
                        // files after a failure are not created, while files already written stay
                        // on disk.
                        bool allWritesSuccess = true;
                        if (writeDataResult.resultStatus != WebResultConstants.RESULT_SUCCESS)
                        {
                            allWritesSuccess = false;
                            // Records the order file failure at once; the final else branch below
                            // sets the same code and message again from the same result.
                            esDocument.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_REQUEST_FAIL, writeDataResult.message, DATA_SOURCE_INTERNAL_NAME);
                            esDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }


                        // Child files are written in a fixed order: lines, text lines, line taxes,
                        // payments, surcharges, surcharge taxes, product deliveries, attribute
                        // profiles, attributes. A child with an empty path was either skipped or
                        // merged into the order file.
                        if (allWritesSuccess)
                        {
                            if (!String.IsNullOrEmpty(salesOrderLineCSVFile))
                            {
                                // Path and data source are set together in each section, so this
                                // test holds whenever the path is non-empty.
                                if (orderSaleLineCSVDataSource != null)
                                {
                                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, "Sales Order Line File: " + salesOrderLineCSVFile, DATA_SOURCE_INTERNAL_NAME);

                                    // Child writes pass their header row array in the argument
                                    // slot where the order write passes colTypes, and use the
                                    // delimiters of their own data source rather than the order's.
                                    writeDataResult = UtilsDataWriterTextFile.writeTextFile(salesOrderLineCSVFile, replaceControlChars(orderSaleLineCSVDataSource.dataRowDelimiter), replaceControlChars(orderSaleLineCSVDataSource.dataFieldDelimiter), replaceControlChars(orderSaleLineCSVDataSource.dataFieldEnclosingCharacter), replaceControlChars(orderSaleLineCSVDataSource.dataFieldEscapingCharacter), false, headRowSalesOrderLine, salesOrderLineDataTable);
                                    // A failed child write only clears the flag; its message is
                                    // read from writeDataResult after the chain.
                                    if (writeDataResult.resultStatus != WebResultConstants.RESULT_SUCCESS)
                                    {
                                        allWritesSuccess = false;
                                    }
                                }
                            }

                            if (allWritesSuccess)
                            {
                                if (!String.IsNullOrEmpty(salesOrderLineTextCSVFile))
                                {
                                    if (orderSaleTextLineCSVDataSource != null)
                                    {
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, "Sales Order Text Line File: " + salesOrderLineTextCSVFile, DATA_SOURCE_INTERNAL_NAME);

                                        // Text lines get their own file only if their path differs
                                        // from the order file, even when the product lines were
                                        // merged.
                                        writeDataResult = UtilsDataWriterTextFile.writeTextFile(salesOrderLineTextCSVFile, replaceControlChars(orderSaleTextLineCSVDataSource.dataRowDelimiter), replaceControlChars(orderSaleTextLineCSVDataSource.dataFieldDelimiter), replaceControlChars(orderSaleTextLineCSVDataSource.dataFieldEnclosingCharacter), replaceControlChars(orderSaleTextLineCSVDataSource.dataFieldEscapingCharacter), false, headRowSalesOrderLineText, salesOrderLineTextDataTable);
                                        if (writeDataResult.resultStatus != WebResultConstants.RESULT_SUCCESS)
                                        {
                                            allWritesSuccess = false;
                                        }
                                    }
                                }
                            }

                            if (allWritesSuccess)
                            {
                                if (!String.IsNullOrEmpty(salesOrderLineTaxCSVFile))
                                {
                                    if (orderSaleLineTaxCSVDataSource != null)
                                    {
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, "Sales Order Line Tax File: " + salesOrderLineTaxCSVFile, DATA_SOURCE_INTERNAL_NAME);

                                        // Line tax rows, written from their own table unless
                                        // merged into the order file.
                                        writeDataResult = UtilsDataWriterTextFile.writeTextFile(salesOrderLineTaxCSVFile, replaceControlChars(orderSaleLineTaxCSVDataSource.dataRowDelimiter), replaceControlChars(orderSaleLineTaxCSVDataSource.dataFieldDelimiter), replaceControlChars(orderSaleLineTaxCSVDataSource.dataFieldEnclosingCharacter), replaceControlChars(orderSaleLineTaxCSVDataSource.dataFieldEscapingCharacter), false, headRowSalesOrderLineTax, salesOrderLineTaxDataTable);
                                        if (writeDataResult.resultStatus != WebResultConstants.RESULT_SUCCESS)
                                        {
                                            allWritesSuccess = false;
                                        }
                                    }
                                }
                            }

                            if (allWritesSuccess)
                            {
                                if (!String.IsNullOrEmpty(salesOrderPaymentCSVFile))
                                {
                                    if (orderSalePaymentCSVDataSource != null)
                                    {
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, "Sales Order Payment File: " + salesOrderPaymentCSVFile, DATA_SOURCE_INTERNAL_NAME);

                                        // Payment rows, reached only if every earlier write
                                        // succeeded.
                                        writeDataResult = UtilsDataWriterTextFile.writeTextFile(salesOrderPaymentCSVFile, replaceControlChars(orderSalePaymentCSVDataSource.dataRowDelimiter), replaceControlChars(orderSalePaymentCSVDataSource.dataFieldDelimiter), replaceControlChars(orderSalePaymentCSVDataSource.dataFieldEnclosingCharacter), replaceControlChars(orderSalePaymentCSVDataSource.dataFieldEscapingCharacter), false, headRowSalesOrderPayment, salesOrderPaymentDataTable);
                                        if (writeDataResult.resultStatus != WebResultConstants.RESULT_SUCCESS)
                                        {
                                            allWritesSuccess = false;
                                        }
                                    }
                                }
                            }

                            if (allWritesSuccess)
                            {
                                if (!String.IsNullOrEmpty(salesOrderSurchargeCSVFile))
                                {
                                    if (orderSaleSurchargeCSVDataSource != null)
                                    {
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, "Sales Order Surcharge File: " + salesOrderSurchargeCSVFile, DATA_SOURCE_INTERNAL_NAME);

                                        // Surcharge rows, reached only if every earlier write
                                        // succeeded.
                                        writeDataResult = UtilsDataWriterTextFile.writeTextFile(salesOrderSurchargeCSVFile, replaceControlChars(orderSaleSurchargeCSVDataSource.dataRowDelimiter), replaceControlChars(orderSaleSurchargeCSVDataSource.dataFieldDelimiter), replaceControlChars(orderSaleSurchargeCSVDataSource.dataFieldEnclosingCharacter), replaceControlChars(orderSaleSurchargeCSVDataSource.dataFieldEscapingCharacter), false, headRowSalesOrderSurcharge, salesOrderSurchargeDataTable);
                                        if (writeDataResult.resultStatus != WebResultConstants.RESULT_SUCCESS)
                                        {
                                            allWritesSuccess = false;
                                        }
                                    }
                                }
                            }

                            if (allWritesSuccess)
                            {
                                if (!String.IsNullOrEmpty(salesOrderSurchargeTaxCSVFile))
                                {
                                    if (orderSaleSurchargeTaxCSVDataSource != null)
                                    {
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, "Sales Order Surcharge Tax File: " + salesOrderSurchargeTaxCSVFile, DATA_SOURCE_INTERNAL_NAME);

                                        // Surcharge tax rows, written before the product
                                        // deliveries despite being built after them.
                                        writeDataResult = UtilsDataWriterTextFile.writeTextFile(salesOrderSurchargeTaxCSVFile, replaceControlChars(orderSaleSurchargeTaxCSVDataSource.dataRowDelimiter), replaceControlChars(orderSaleSurchargeTaxCSVDataSource.dataFieldDelimiter), replaceControlChars(orderSaleSurchargeTaxCSVDataSource.dataFieldEnclosingCharacter), replaceControlChars(orderSaleSurchargeTaxCSVDataSource.dataFieldEscapingCharacter), false, headRowSalesOrderSurchargeTax, salesOrderSurchargeTaxDataTable);
                                        if (writeDataResult.resultStatus != WebResultConstants.RESULT_SUCCESS)
                                        {
                                            allWritesSuccess = false;
                                        }
                                    }
                                }
                            }

                            if (allWritesSuccess)
                            {
                                if (!String.IsNullOrEmpty(salesOrderProductDeliveryCSVFile))
                                {
                                    if (orderSaleProductDeliveryCSVDataSource != null)
                                    {
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, "Sales Order Product Deliveries File: " + salesOrderProductDeliveryCSVFile, DATA_SOURCE_INTERNAL_NAME);

                                        // Product delivery rows, reached only if every earlier
                                        // write succeeded.
                                        writeDataResult = UtilsDataWriterTextFile.writeTextFile(salesOrderProductDeliveryCSVFile, replaceControlChars(orderSaleProductDeliveryCSVDataSource.dataRowDelimiter), replaceControlChars(orderSaleProductDeliveryCSVDataSource.dataFieldDelimiter), replaceControlChars(orderSaleProductDeliveryCSVDataSource.dataFieldEnclosingCharacter), replaceControlChars(orderSaleProductDeliveryCSVDataSource.dataFieldEscapingCharacter), false, headRowSalesOrderProductDelivery, salesOrderProductDeliveryDataTable);
                                        if (writeDataResult.resultStatus != WebResultConstants.RESULT_SUCCESS)
                                        {
                                            allWritesSuccess = false;
                                        }
                                    }
                                }
                            }

                            if (allWritesSuccess)
                            {
                                if (!String.IsNullOrEmpty(salesOrderLineAttributeProfileCSVFile))
                                {
                                    if (orderSaleLineAttributeProfileCSVDataSource != null)
                                    {
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, "Sales Order Line Attribute Profiles File: " + salesOrderLineAttributeProfileCSVFile, DATA_SOURCE_INTERNAL_NAME);

                                        // Attribute profile rows, written before the attribute
                                        // values that refer to them by profile number.
                                        writeDataResult = UtilsDataWriterTextFile.writeTextFile(salesOrderLineAttributeProfileCSVFile, replaceControlChars(orderSaleLineAttributeProfileCSVDataSource.dataRowDelimiter), replaceControlChars(orderSaleLineAttributeProfileCSVDataSource.dataFieldDelimiter), replaceControlChars(orderSaleLineAttributeProfileCSVDataSource.dataFieldEnclosingCharacter), replaceControlChars(orderSaleLineAttributeProfileCSVDataSource.dataFieldEscapingCharacter), false, headRowSalesOrderLineAttributeProfile, salesOrderLineAttributeProfileDataTable);
                                        if (writeDataResult.resultStatus != WebResultConstants.RESULT_SUCCESS)
                                        {
                                            allWritesSuccess = false;
                                        }
                                    }
                                }
                            }

                            if (allWritesSuccess)
                            {
                                if (!String.IsNullOrEmpty(salesOrderLineAttributeCSVFile))
                                {
                                    if (orderSaleLineAttributeCSVDataSource != null)
                                    {
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, "Sales Order Line Attribute Profiles File: " + salesOrderLineAttributeCSVFile, DATA_SOURCE_INTERNAL_NAME);

                                        // The last file in the chain, the attribute value rows.
                                        writeDataResult = UtilsDataWriterTextFile.writeTextFile(salesOrderLineAttributeCSVFile, replaceControlChars(orderSaleLineAttributeCSVDataSource.dataRowDelimiter), replaceControlChars(orderSaleLineAttributeCSVDataSource.dataFieldDelimiter), replaceControlChars(orderSaleLineAttributeCSVDataSource.dataFieldEnclosingCharacter), replaceControlChars(orderSaleLineAttributeCSVDataSource.dataFieldEscapingCharacter), false, headRowSalesOrderLineAttribute, salesOrderLineAttributeDataTable);
                                        if (writeDataResult.resultStatus != WebResultConstants.RESULT_SUCCESS)
                                        {
                                            allWritesSuccess = false;
                                        }
                                    }
                                }
                            }



                        }


                        // On failure, writeDataResult holds the write that failed, because the
                        // chain stops at the first failure.
                        if (allWritesSuccess)
                        {
                            // Code 101 with the order file path is the success message; the
                            // success status itself is applied after the try blocks through
                            // tightValidation.
                            esDocument.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 101, salesOrderCSVFile, DATA_SOURCE_INTERNAL_NAME);
                            // The only place the flag is set, so only a fully successful write
                            // chain produces a success status.
                            tightValidation = true;
                        }
                        else
                        {
                            // Reports the failed write's own message; the status marks a data
                            // source processing error.
                            esDocument.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_REQUEST_FAIL, writeDataResult.message, DATA_SOURCE_INTERNAL_NAME);
                            esDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }



                    }
                    catch (Exception ex)
                    {
                        // Any exception while building tables or writing files, including a null
                        // lineType or collection, lands here as a processing error with the
                        // exception text.
                        esDocument.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_REQUEST_FAIL, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                        esDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }


                }
                else
                {
                    // Code 102 with the joined path as configured, before {#} substitution; the
                    // status marks incorrect connector configuration.
                    esDocument.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 102, "The CSV folder directory could not be found, directory: " + adaptorDataSourceCSV.folderLocation + orderSaleImport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
                    esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                }

            }
            catch (Exception ex)
            {
                // Exceptions outside the inner try, such as a failed cast or a null mapping, are
                // also reported with code 102 as incorrect configuration.
                esDocument.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 102, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Applied after both handlers, so success is set only when the inner block finished
            // every write without error.
            if (tightValidation)
            {
                esDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }


            // The returned document carries either success with the order file path or the first
            // error's status and message.
            return esDocument;
        }        
    }
}
