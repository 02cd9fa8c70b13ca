/*
 * Turns one supplier invoice record into delimited text files in the folder of the invoice
 * mapping's CSV data source. The invoice and each optional part are built as string-array rows in
 * DataTables: lines, text lines, line taxes, payments, surcharges, surcharge taxes, line attribute
 * profiles and attributes. Cell 0 of each row holds a row-type code, and the other cells sit at
 * positions that getDataMappingColumnNamePositions derives from that part's exportFieldMap. A part
 * whose substituted file path is empty or matches the invoice path, ignoring case, is appended to
 * the invoice table and written in the invoice file; any other part gets its own table and file.
 * The sections must run in their written order, because dataTableColumnMax carries the invoice
 * table's width from one merged section to the next. The invoice file is written first, then each
 * separate part file in a fixed order, stopping at the first failed write; the returned ESDocument
 * carries the final status and message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.IO;

using System.Data.SQLite;

using EcommerceStandardsDocuments;
using ConnectorLibrary;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeCSV
    {

        // Data in to the adaptor program.
        // ---------------------------------------------------------------------------------------------

        public static ESDocument importSupplierInvoice(AdaptorGeneric1 adaptor, ESDRecordSupplierInvoice esRecordSupplierInvoice, AdaptorDataMapping supplierInvoiceImport, AdaptorDataMapping supplierInvoiceImportLine, AdaptorDataMapping supplierInvoiceImportLineText, AdaptorDataMapping supplierInvoiceImportLineTax, AdaptorDataMapping supplierInvoiceImportLineAttribute, AdaptorDataMapping supplierInvoiceImportLineAttributeProfile, AdaptorDataMapping supplierInvoiceImportPayment, AdaptorDataMapping supplierInvoiceImportSurcharge, AdaptorDataMapping supplierInvoiceImportSurchargeTax)
        {
            // The result starts as an unknown error carrying the start message. Every later branch
            // overwrites the status: success at the end, or a processing or configuration error
            // from a failed write, a caught exception or a missing folder. A caller never sees
            // RESULT_ERROR_UNKNOWN unless something between here and the try block throws outside
            // the catches.
            ESDocument eSDImportResult = new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", WebResultConstants.DATA_SOURCE_IMPORT_START_CODE, "", DATA_SOURCE_INTERNAL_NAME));

            // Set to true only after every attempted file write has succeeded. It is read once at
            // the end to promote the status to success, so the success status is applied after all
            // message handling is finished.
            bool csvExtractionComplete = false;

            // The outer try catches anything thrown before the inner try starts, such as the cast
            // of the data source or building the invoice path. These errors are reported as an
            // incorrect connector configuration using the literal code 102, not as a data source
            // processing error.
            try
            {
                // Get the CSV export settings.
                AdaptorDataSourceCSV CSVDataSource = (AdaptorDataSourceCSV)supplierInvoiceImport.adaptorDataSource;

                // If the folder does not exist, no tables are built and the else branch reports a
                // configuration error. The check covers only the folder itself; any subfolder
                // inside the mapping's sourceFileLocation is not checked here.
                if (Directory.Exists(CSVDataSource.folderLocation))
                {
                    // The folder and the mapped file name are joined by plain string concatenation
                    // with no separator inserted. For example, "C:\exports\" plus "inv_{#}.csv"
                    // gives "C:\exports\inv_{#}.csv", so the folder value must end with a
                    // separator or the mapped path must begin with one.
                    string sourceFileLocation = CSVDataSource.folderLocation + supplierInvoiceImport.sourceFileLocation;

                    // Each part's path stays empty unless that part's section runs and decides on
                    // a separate file. The write blocks near the end skip any part whose path is
                    // empty, so an empty path covers both an unmapped part and a part merged into
                    // the invoice file.
                    string sourceFileLocationLine = "";
                    string sourceFileLocationText = "";
                    string sourceFileLocationTax = "";
                    string sourceFileLocationPayment = "";
                    string sourceFileLocationSurcharge = "";
                    string sourceFileLocationSurchargeTax = "";
                    string sourceFileLocationAttributeProfile = "";
                    string sourceFileLocationAttribute = "";

                    // The {#} placeholder becomes the invoice's internalID. For example,
                    // "inv_{#}.csv" with internalID "1007" becomes "inv_1007.csv". Every part path
                    // gets the same substitution before it is compared with this one, so the merge
                    // decisions compare fully resolved paths.
                    sourceFileLocation = sourceFileLocation.Replace("{#}", esRecordSupplierInvoice.internalID);

                    // Each header array starts empty and stays empty when its section is skipped.
                    // When the section runs, the array is rebuilt with the section's header cells.
                    // It is later passed as the header argument of that part's own file write.
                    string[] headerImportDocument = new string[] { };
                    string[] headerImportLine = new string[] { };
                    string[] headerImportText = new string[] { };
                    string[] headerImportTax = new string[] { };
                    string[] headerImportPayment = new string[] { };
                    string[] headerImportSurcharge = new string[] { };
                    string[] headerImportSurchargeTax = new string[] { };
                    string[] headerImportAttributeProfile = new string[] { };
                    string[] headerImportAttribute = new string[] { };

                    // This will hold the maximum number of file columns.
                    int dataTableColumnMax = 0;

                    // Each part's settings object is set only when that part's mapping is a CSV
                    // source. A separate part file is written only when both its settings object
                    // is non-null and its path is non-empty, so the settings supply the delimiters
                    // and the path supplies the target.
                    AdaptorDataSourceCSV exportSettingsLines = null;
                    AdaptorDataSourceCSV exportSettingsText = null;
                    AdaptorDataSourceCSV exportSettingsTaxes = null;
                    AdaptorDataSourceCSV exportSettingsPayments = null;
                    AdaptorDataSourceCSV exportSettingsSurcharges = null;
                    AdaptorDataSourceCSV exportSettingsSurchargeTaxes = null;
                    AdaptorDataSourceCSV exportSettingsLineAttributeProfiles = null;
                    AdaptorDataSourceCSV exportSettingsLineAttributes = null;

                    // The inner try covers table building and all file writes. An exception here,
                    // such as a KeyNotFoundException from a position lookup or a
                    // NullReferenceException from an unguarded field, is reported as a data source
                    // processing error with the exception's message.
                    try
                    {
                        // Nine tables are created up front. When a section merges into the invoice
                        // file, its variable is pointed at dataTableDocument, so that part's rows
                        // are appended to the same table object instead of this one.
                        DataTable dataTableDocument = new DataTable();
                        DataTable dataTableLine = new DataTable();
                        DataTable dataTableText = new DataTable();
                        DataTable dataTableTax = new DataTable();
                        DataTable dataTablePayment = new DataTable();
                        DataTable dataTableSurcharge = new DataTable();
                        DataTable dataTableSurchargeTax = new DataTable();
                        DataTable dataTableAttributeProfile = new DataTable();
                        DataTable dataTableAttribute = new DataTable();
                        
                        // Get the header row.
                        // ------------------------------------------------------------------------------------------------------

                        headerImportDocument = new string[supplierInvoiceImport.exportFieldMap.Count() + 1];
                        // Get the CSV export field to position mapping. Position will correspond to the position in the header line.
                        Dictionary<string, int> postionDocument = getDataMappingColumnNamePositions(supplierInvoiceImport.exportFieldMap, 1);
                        // Cell 0 of the invoice header holds INVOICE_ROW_HEADER, and column "0" is
                        // created for it. This is why the positions above were requested with
                        // offset 1: mapped fields start after the reserved row-type cell. The
                        // header array was sized exportFieldMap.Count() + 1 for the same reason,
                        // so 12 mapped fields give 13 cells.
                        headerImportDocument[0] = INVOICE_ROW_HEADER;
                        // Columns are named by ordinal strings rather than by source field names.
                        // Rows are added as arrays filled by position, so later code never depends
                        // on header text that a mapping could change.
                        dataTableDocument.Columns.Add("0", typeof(System.String));
                        int columnNumber = 1;
                        // One column is added per mapped field, named "1" to "Count", so the table
                        // has exactly as many columns as the header array has cells. The header
                        // text is written at the field's mapped position, not at the loop counter,
                        // so the loop order does not have to match the column order.
                        foreach (KeyValuePair<string, int> columnPosition in postionDocument)
                        {
                            dataTableDocument.Columns.Add(columnNumber.ToString(), typeof(System.String));
                            // Each header cell takes whatever getDataMappingSourceField returns
                            // for the field key. That is the same text a reader of the file would
                            // see as the column heading for that field.
                            headerImportDocument[columnPosition.Value] = supplierInvoiceImport.getDataMappingSourceField(columnPosition.Key);
                            columnNumber++;
                        }
                        // The header is stored as the first data row of the table, not as
                        // DataTable column names. In the merged case, later sections append their
                        // own header rows after the invoice row in this same table.
                        dataTableDocument.Rows.Add(headerImportDocument);
                        // dataTableColumnMax starts at the invoice row width. Merged sections
                        // compare their own row width against it and add only the columns still
                        // missing, then raise it. The footer array passed to the invoice file
                        // write is sized from its final value.
                        dataTableColumnMax = headerImportDocument.Length;

                        // Get the document as a row. Keep in mind the first character is a document type.
                        string[] supplierInvoiceAsRow = new string[headerImportDocument.Length];

                        // "I" marks the invoice data row. Every other cell is filled only when its
                        // field is mapped, and cells for unmapped fields stay null.
                        supplierInvoiceAsRow[0] = "I";
                        // Each assignment is guarded by ContainsKey on the same exportFieldMap
                        // that postionDocument was built from, so the position lookup cannot miss.
                        // Reference fields are also checked for null, and a null value leaves its
                        // cell null rather than writing the text "null".
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("keySupplierInvoiceID") && esRecordSupplierInvoice.keySupplierInvoiceID != null) { supplierInvoiceAsRow[postionDocument["keySupplierInvoiceID"]] = esRecordSupplierInvoice.keySupplierInvoiceID; }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("supplierInvoiceCode") && esRecordSupplierInvoice.supplierInvoiceCode != null) { supplierInvoiceAsRow[postionDocument["supplierInvoiceCode"]] = esRecordSupplierInvoice.supplierInvoiceCode; }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("supplierInvoiceNumber") && esRecordSupplierInvoice.supplierInvoiceNumber != null) { supplierInvoiceAsRow[postionDocument["supplierInvoiceNumber"]] = esRecordSupplierInvoice.supplierInvoiceNumber; }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("keyPurchaseOrderID") && esRecordSupplierInvoice.keyPurchaseOrderID != null) { supplierInvoiceAsRow[postionDocument["keyPurchaseOrderID"]] = esRecordSupplierInvoice.keyPurchaseOrderID; }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("purchaseOrderCode") && esRecordSupplierInvoice.purchaseOrderCode != null) { supplierInvoiceAsRow[postionDocument["purchaseOrderCode"]] = esRecordSupplierInvoice.purchaseOrderCode; }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("purchaseOrderNumber") && esRecordSupplierInvoice.purchaseOrderNumber != null) { supplierInvoiceAsRow[postionDocument["purchaseOrderNumber"]] = esRecordSupplierInvoice.purchaseOrderNumber; }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("salesOrderCode") && esRecordSupplierInvoice.salesOrderCode != null) { supplierInvoiceAsRow[postionDocument["salesOrderCode"]] = esRecordSupplierInvoice.salesOrderCode; }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("supplierCustomerInvoiceCode") && esRecordSupplierInvoice.supplierCustomerInvoiceCode != null) { supplierInvoiceAsRow[postionDocument["supplierCustomerInvoiceCode"]] = esRecordSupplierInvoice.supplierCustomerInvoiceCode; }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("supplierCustomerInvoiceNumber") && esRecordSupplierInvoice.supplierCustomerInvoiceNumber != null) { supplierInvoiceAsRow[postionDocument["supplierCustomerInvoiceNumber"]] = esRecordSupplierInvoice.supplierCustomerInvoiceNumber; }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("keySupplierAccountID") && esRecordSupplierInvoice.keySupplierAccountID != null) { supplierInvoiceAsRow[postionDocument["keySupplierAccountID"]] = esRecordSupplierInvoice.keySupplierAccountID; }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("supplierAccountCode") && esRecordSupplierInvoice.supplierAccountCode != null) { supplierInvoiceAsRow[postionDocument["supplierAccountCode"]] = esRecordSupplierInvoice.supplierAccountCode; }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("supplierAccountName") && esRecordSupplierInvoice.supplierAccountName != null) { supplierInvoiceAsRow[postionDocument["supplierAccountName"]] = esRecordSupplierInvoice.supplierAccountName; }
                        // Date fields have no null check; each is written through its own
                        // ToString() with no format argument. The resulting text therefore depends
                        // on the field's type and the current culture.
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("sentDate")) { supplierInvoiceAsRow[postionDocument["sentDate"]] = esRecordSupplierInvoice.sentDate.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("processedDate")) { supplierInvoiceAsRow[postionDocument["processedDate"]] = esRecordSupplierInvoice.processedDate.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("dispatchedDate")) { supplierInvoiceAsRow[postionDocument["dispatchedDate"]] = esRecordSupplierInvoice.dispatchedDate.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("receivedDate")) { supplierInvoiceAsRow[postionDocument["receivedDate"]] = esRecordSupplierInvoice.receivedDate.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("modifiedDate")) { supplierInvoiceAsRow[postionDocument["modifiedDate"]] = esRecordSupplierInvoice.modifiedDate.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("createdDate")) { supplierInvoiceAsRow[postionDocument["createdDate"]] = esRecordSupplierInvoice.createdDate.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("fullyPaidDate")) { supplierInvoiceAsRow[postionDocument["fullyPaidDate"]] = esRecordSupplierInvoice.fullyPaidDate.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("paymentDueDate")) { supplierInvoiceAsRow[postionDocument["paymentDueDate"]] = esRecordSupplierInvoice.paymentDueDate.ToString(); }
                        // From here on many fields are passed through ToString() even when they
                        // are already strings. For a string, this returns the same text and
                        // changes nothing in the output.
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("eCommerceUserID") && esRecordSupplierInvoice.eCommerceUserID != null) { supplierInvoiceAsRow[postionDocument["eCommerceUserID"]] = esRecordSupplierInvoice.eCommerceUserID.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("eCommerceUserName") && esRecordSupplierInvoice.eCommerceUserName != null) { supplierInvoiceAsRow[postionDocument["eCommerceUserName"]] = esRecordSupplierInvoice.eCommerceUserName.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("eCommerceSystemID") && esRecordSupplierInvoice.eCommerceSystemID != null) { supplierInvoiceAsRow[postionDocument["eCommerceSystemID"]] = esRecordSupplierInvoice.eCommerceSystemID.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("keyPurchaserID") && esRecordSupplierInvoice.keyPurchaserID != null) { supplierInvoiceAsRow[postionDocument["keyPurchaserID"]] = esRecordSupplierInvoice.keyPurchaserID.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("purchaserCode") && esRecordSupplierInvoice.purchaserCode != null) { supplierInvoiceAsRow[postionDocument["purchaserCode"]] = esRecordSupplierInvoice.purchaserCode.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("purchaserName") && esRecordSupplierInvoice.purchaserName != null) { supplierInvoiceAsRow[postionDocument["purchaserName"]] = esRecordSupplierInvoice.purchaserName.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("purchaserIndividual") && esRecordSupplierInvoice.purchaserIndividual != null) { supplierInvoiceAsRow[postionDocument["purchaserIndividual"]] = esRecordSupplierInvoice.purchaserIndividual.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("supplierEntity") && esRecordSupplierInvoice.supplierEntity != null) { supplierInvoiceAsRow[postionDocument["supplierEntity"]] = esRecordSupplierInvoice.supplierEntity.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("supplierPersonName") && esRecordSupplierInvoice.supplierPersonName != null) { supplierInvoiceAsRow[postionDocument["supplierPersonName"]] = esRecordSupplierInvoice.supplierPersonName.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("supplierOrgName") && esRecordSupplierInvoice.supplierOrgName != null) { supplierInvoiceAsRow[postionDocument["supplierOrgName"]] = esRecordSupplierInvoice.supplierOrgName.ToString(); }
                        // Only the first entry of the list is written. For example, ["A1","B2"]
                        // writes "A1", an empty list writes "", and a null list leaves the cell
                        // null.
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("supplierAuthorityNumbers") && esRecordSupplierInvoice.supplierAuthorityNumbers != null) { supplierInvoiceAsRow[postionDocument["supplierAuthorityNumbers"]] = esRecordSupplierInvoice.supplierAuthorityNumbers.Count() > 0 ? esRecordSupplierInvoice.supplierAuthorityNumbers[0] : ""; }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("supplierAuthorityNumberLabels") && esRecordSupplierInvoice.supplierAuthorityNumberLabels != null) { supplierInvoiceAsRow[postionDocument["supplierAuthorityNumberLabels"]] = esRecordSupplierInvoice.supplierAuthorityNumberLabels.Count() > 0 ? esRecordSupplierInvoice.supplierAuthorityNumberLabels[0] : ""; }
                        // The types list follows the same first-entry rule, but its element is
                        // passed through ToString(), so a non-string element type is converted to
                        // text here.
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("supplierAuthorityNumberTypes") && esRecordSupplierInvoice.supplierAuthorityNumberTypes != null) { supplierInvoiceAsRow[postionDocument["supplierAuthorityNumberTypes"]] = esRecordSupplierInvoice.supplierAuthorityNumberTypes.Count() > 0 ? esRecordSupplierInvoice.supplierAuthorityNumberTypes[0].ToString() : ""; }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("currencyISOCode") && esRecordSupplierInvoice.currencyISOCode != null) { supplierInvoiceAsRow[postionDocument["currencyISOCode"]] = esRecordSupplierInvoice.currencyISOCode.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("keyPaymentTypeID") && esRecordSupplierInvoice.keyPaymentTypeID != null) { supplierInvoiceAsRow[postionDocument["keyPaymentTypeID"]] = esRecordSupplierInvoice.keyPaymentTypeID.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("paymentStatus") && esRecordSupplierInvoice.paymentStatus != null) { supplierInvoiceAsRow[postionDocument["paymentStatus"]] = esRecordSupplierInvoice.paymentStatus.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("paymentMethod") && esRecordSupplierInvoice.paymentMethod != null) { supplierInvoiceAsRow[postionDocument["paymentMethod"]] = esRecordSupplierInvoice.paymentMethod.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("paymentProprietaryCode") && esRecordSupplierInvoice.paymentProprietaryCode != null) { supplierInvoiceAsRow[postionDocument["paymentProprietaryCode"]] = esRecordSupplierInvoice.paymentProprietaryCode.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("paymentReceipt") && esRecordSupplierInvoice.paymentReceipt != null) { supplierInvoiceAsRow[postionDocument["paymentReceipt"]] = esRecordSupplierInvoice.paymentReceipt.ToString(); }
                        // Format "F4" always writes four decimal places. For example, 1234.5
                        // becomes "1234.5000", using the current culture's decimal separator.
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("paymentAmount")) { supplierInvoiceAsRow[postionDocument["paymentAmount"]] = esRecordSupplierInvoice.paymentAmount.ToString("F4"); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("salesOrderNumber") && esRecordSupplierInvoice.salesOrderNumber != null) { supplierInvoiceAsRow[postionDocument["salesOrderNumber"]] = esRecordSupplierInvoice.salesOrderNumber.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("purchaserSystemID") && esRecordSupplierInvoice.purchaserSystemID != null) { supplierInvoiceAsRow[postionDocument["purchaserSystemID"]] = esRecordSupplierInvoice.purchaserSystemID.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("purchaserSystemName") && esRecordSupplierInvoice.purchaserSystemName != null) { supplierInvoiceAsRow[postionDocument["purchaserSystemName"]] = esRecordSupplierInvoice.purchaserSystemName.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("purchaserSystemCode") && esRecordSupplierInvoice.purchaserSystemCode != null) { supplierInvoiceAsRow[postionDocument["purchaserSystemCode"]] = esRecordSupplierInvoice.purchaserSystemCode.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("sellerSystemID") && esRecordSupplierInvoice.sellerSystemID != null) { supplierInvoiceAsRow[postionDocument["sellerSystemID"]] = esRecordSupplierInvoice.sellerSystemID.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("sellerSystemName") && esRecordSupplierInvoice.sellerSystemName != null) { supplierInvoiceAsRow[postionDocument["sellerSystemName"]] = esRecordSupplierInvoice.sellerSystemName.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("sellerSystemCode") && esRecordSupplierInvoice.sellerSystemCode != null) { supplierInvoiceAsRow[postionDocument["sellerSystemCode"]] = esRecordSupplierInvoice.sellerSystemCode.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("deliveryDescription") && esRecordSupplierInvoice.deliveryDescription != null) { supplierInvoiceAsRow[postionDocument["deliveryDescription"]] = esRecordSupplierInvoice.deliveryDescription.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("deliveryContact") && esRecordSupplierInvoice.deliveryContact != null) { supplierInvoiceAsRow[postionDocument["deliveryContact"]] = esRecordSupplierInvoice.deliveryContact.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("deliveryOrgName") && esRecordSupplierInvoice.deliveryOrgName != null) { supplierInvoiceAsRow[postionDocument["deliveryOrgName"]] = esRecordSupplierInvoice.deliveryOrgName.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("deliveryEmail") && esRecordSupplierInvoice.deliveryEmail != null) { supplierInvoiceAsRow[postionDocument["deliveryEmail"]] = esRecordSupplierInvoice.deliveryEmail.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("deliveryPhone") && esRecordSupplierInvoice.deliveryPhone != null) { supplierInvoiceAsRow[postionDocument["deliveryPhone"]] = esRecordSupplierInvoice.deliveryPhone.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("deliveryFax") && esRecordSupplierInvoice.deliveryFax != null) { supplierInvoiceAsRow[postionDocument["deliveryFax"]] = esRecordSupplierInvoice.deliveryFax.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("deliveryAddress1") && esRecordSupplierInvoice.deliveryAddress1 != null) { supplierInvoiceAsRow[postionDocument["deliveryAddress1"]] = esRecordSupplierInvoice.deliveryAddress1.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("deliveryAddress2") && esRecordSupplierInvoice.deliveryAddress2 != null) { supplierInvoiceAsRow[postionDocument["deliveryAddress2"]] = esRecordSupplierInvoice.deliveryAddress2.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("deliveryAddress3") && esRecordSupplierInvoice.deliveryAddress3 != null) { supplierInvoiceAsRow[postionDocument["deliveryAddress3"]] = esRecordSupplierInvoice.deliveryAddress3.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("deliveryPostcode") && esRecordSupplierInvoice.deliveryPostcode != null) { supplierInvoiceAsRow[postionDocument["deliveryPostcode"]] = esRecordSupplierInvoice.deliveryPostcode.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("deliveryRegionName") && esRecordSupplierInvoice.deliveryRegionName != null) { supplierInvoiceAsRow[postionDocument["deliveryRegionName"]] = esRecordSupplierInvoice.deliveryRegionName.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("deliveryCountryName") && esRecordSupplierInvoice.deliveryCountryName != null) { supplierInvoiceAsRow[postionDocument["deliveryCountryName"]] = esRecordSupplierInvoice.deliveryCountryName.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("deliveryCountryCodeISO2") && esRecordSupplierInvoice.deliveryCountryCodeISO2 != null) { supplierInvoiceAsRow[postionDocument["deliveryCountryCodeISO2"]] = esRecordSupplierInvoice.deliveryCountryCodeISO2.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("deliveryCountryCodeISO3") && esRecordSupplierInvoice.deliveryCountryCodeISO3 != null) { supplierInvoiceAsRow[postionDocument["deliveryCountryCodeISO3"]] = esRecordSupplierInvoice.deliveryCountryCodeISO3.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("deliveryPurchaseOrderCode") && esRecordSupplierInvoice.deliveryCountryCodeISO3 != null) { supplierInvoiceAsRow[postionDocument["deliveryPurchaseOrderCode"]] = esRecordSupplierInvoice.deliveryCountryCodeISO3.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("billingDescription") && esRecordSupplierInvoice.billingDescription != null) { supplierInvoiceAsRow[postionDocument["billingDescription"]] = esRecordSupplierInvoice.billingDescription.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("billingContact") && esRecordSupplierInvoice.billingContact != null) { supplierInvoiceAsRow[postionDocument["billingContact"]] = esRecordSupplierInvoice.billingContact.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("billingOrgName") && esRecordSupplierInvoice.billingOrgName != null) { supplierInvoiceAsRow[postionDocument["billingOrgName"]] = esRecordSupplierInvoice.billingOrgName.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("billingEmail") && esRecordSupplierInvoice.billingEmail != null) { supplierInvoiceAsRow[postionDocument["billingEmail"]] = esRecordSupplierInvoice.billingEmail.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("billingPhone") && esRecordSupplierInvoice.billingPhone != null) { supplierInvoiceAsRow[postionDocument["billingPhone"]] = esRecordSupplierInvoice.billingPhone.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("billingFax") && esRecordSupplierInvoice.billingFax != null) { supplierInvoiceAsRow[postionDocument["billingFax"]] = esRecordSupplierInvoice.billingFax.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("billingAddress1") && esRecordSupplierInvoice.billingAddress1 != null) { supplierInvoiceAsRow[postionDocument["billingAddress1"]] = esRecordSupplierInvoice.billingAddress1.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("billingAddress2") && esRecordSupplierInvoice.billingAddress2 != null) { supplierInvoiceAsRow[postionDocument["billingAddress2"]] = esRecordSupplierInvoice.billingAddress2.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("billingAddress3") && esRecordSupplierInvoice.billingAddress3 != null) { supplierInvoiceAsRow[postionDocument["billingAddress3"]] = esRecordSupplierInvoice.billingAddress3.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("billingPostcode") && esRecordSupplierInvoice.billingPostcode != null) { supplierInvoiceAsRow[postionDocument["billingPostcode"]] = esRecordSupplierInvoice.billingPostcode.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("billingRegionName") && esRecordSupplierInvoice.billingRegionName != null) { supplierInvoiceAsRow[postionDocument["billingRegionName"]] = esRecordSupplierInvoice.billingRegionName.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("billingCountryName") && esRecordSupplierInvoice.billingCountryName != null) { supplierInvoiceAsRow[postionDocument["billingCountryName"]] = esRecordSupplierInvoice.billingCountryName.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("billingCountryCodeISO2") && esRecordSupplierInvoice.billingCountryCodeISO2 != null) { supplierInvoiceAsRow[postionDocument["billingCountryCodeISO2"]] = esRecordSupplierInvoice.billingCountryCodeISO2.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("billingCountryCodeISO3") && esRecordSupplierInvoice.billingCountryCodeISO3 != null) { supplierInvoiceAsRow[postionDocument["billingCountryCodeISO3"]] = esRecordSupplierInvoice.billingCountryCodeISO3.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("email") && esRecordSupplierInvoice.email != null) { supplierInvoiceAsRow[postionDocument["email"]] = esRecordSupplierInvoice.email.ToString(); }
                        // Count totals such as totalLines use ToString() with no format, while the
                        // money, weight and volume totals that follow use "F4". For example, 3
                        // lines are written as "3", and a total of 99.9 is written as "99.9000".
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("totalLines")) { supplierInvoiceAsRow[postionDocument["totalLines"]] = esRecordSupplierInvoice.totalLines.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("totalProducts")) { supplierInvoiceAsRow[postionDocument["totalProducts"]] = esRecordSupplierInvoice.totalProducts.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("totalLabour")) { supplierInvoiceAsRow[postionDocument["totalLabour"]] = esRecordSupplierInvoice.totalLabour.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("totalDownloads")) { supplierInvoiceAsRow[postionDocument["totalDownloads"]] = esRecordSupplierInvoice.totalDownloads.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("totalPriceExTax")) { supplierInvoiceAsRow[postionDocument["totalPriceExTax"]] = esRecordSupplierInvoice.totalPriceExTax.ToString("F4"); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("totalPriceIncTax")) { supplierInvoiceAsRow[postionDocument["totalPriceIncTax"]] = esRecordSupplierInvoice.totalPriceIncTax.ToString("F4"); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("totalTax")) { supplierInvoiceAsRow[postionDocument["totalTax"]] = esRecordSupplierInvoice.totalTax.ToString("F4"); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("totalWeight")) { supplierInvoiceAsRow[postionDocument["totalWeight"]] = esRecordSupplierInvoice.totalWeight.ToString("F4"); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("totalVolume")) { supplierInvoiceAsRow[postionDocument["totalVolume"]] = esRecordSupplierInvoice.totalVolume.ToString("F4"); }
                        // totalSurchargeItems is also formatted with "F4", so a value of 2 is
                        // written as "2.0000", unlike the count fields above it.
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("totalSurchargeItems")) { supplierInvoiceAsRow[postionDocument["totalSurchargeItems"]] = esRecordSupplierInvoice.totalSurchargeItems.ToString("F4"); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("totalSurchargeExTax")) { supplierInvoiceAsRow[postionDocument["totalSurchargeExTax"]] = esRecordSupplierInvoice.totalSurchargeExTax.ToString("F4"); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("totalSurchargeIncTax")) { supplierInvoiceAsRow[postionDocument["totalSurchargeIncTax"]] = esRecordSupplierInvoice.totalSurchargeIncTax.ToString("F4"); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("totalSurchargeTax")) { supplierInvoiceAsRow[postionDocument["totalSurchargeTax"]] = esRecordSupplierInvoice.totalSurchargeTax.ToString("F4"); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("totalPriceUndiscountedExTax")) { supplierInvoiceAsRow[postionDocument["totalPriceUndiscountedExTax"]] = esRecordSupplierInvoice.totalPriceUndiscountedExTax.ToString("F4"); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("totalPriceUndiscountedIncTax")) { supplierInvoiceAsRow[postionDocument["totalPriceUndiscountedIncTax"]] = esRecordSupplierInvoice.totalPriceUndiscountedIncTax.ToString("F4"); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("totalPriceUndiscountedTax")) { supplierInvoiceAsRow[postionDocument["totalPriceUndiscountedTax"]] = esRecordSupplierInvoice.totalPriceUndiscountedTax.ToString("F4"); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("instructions") && esRecordSupplierInvoice.instructions != null) { supplierInvoiceAsRow[postionDocument["instructions"]] = esRecordSupplierInvoice.instructions.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("freightCarrierCode") && esRecordSupplierInvoice.freightCarrierCode != null) { supplierInvoiceAsRow[postionDocument["freightCarrierCode"]] = esRecordSupplierInvoice.freightCarrierCode.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("freightCarrierName") && esRecordSupplierInvoice.freightCarrierName != null) { supplierInvoiceAsRow[postionDocument["freightCarrierName"]] = esRecordSupplierInvoice.freightCarrierName.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("freightSystemRefCode") && esRecordSupplierInvoice.freightSystemRefCode != null) { supplierInvoiceAsRow[postionDocument["freightSystemRefCode"]] = esRecordSupplierInvoice.freightSystemRefCode.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("freightCarrierConsignCode") && esRecordSupplierInvoice.freightCarrierConsignCode != null) { supplierInvoiceAsRow[postionDocument["freightCarrierConsignCode"]] = esRecordSupplierInvoice.freightCarrierConsignCode.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("freightCarrierTrackingCode") && esRecordSupplierInvoice.freightCarrierTrackingCode != null) { supplierInvoiceAsRow[postionDocument["freightCarrierTrackingCode"]] = esRecordSupplierInvoice.freightCarrierTrackingCode.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("freightCarrierServiceCode") && esRecordSupplierInvoice.freightCarrierServiceCode != null) { supplierInvoiceAsRow[postionDocument["freightCarrierServiceCode"]] = esRecordSupplierInvoice.freightCarrierServiceCode.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("freightCarrierAccountCode") && esRecordSupplierInvoice.freightCarrierAccountCode != null) { supplierInvoiceAsRow[postionDocument["freightCarrierAccountCode"]] = esRecordSupplierInvoice.freightCarrierAccountCode.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("isDropship") && esRecordSupplierInvoice.isDropship != null) { supplierInvoiceAsRow[postionDocument["isDropship"]] = esRecordSupplierInvoice.isDropship.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("keyLocationID") && esRecordSupplierInvoice.keyLocationID != null) { supplierInvoiceAsRow[postionDocument["keyLocationID"]] = esRecordSupplierInvoice.keyLocationID.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("locationCode") && esRecordSupplierInvoice.locationCode != null) { supplierInvoiceAsRow[postionDocument["locationCode"]] = esRecordSupplierInvoice.locationCode.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("locationName") && esRecordSupplierInvoice.locationName != null) { supplierInvoiceAsRow[postionDocument["locationName"]] = esRecordSupplierInvoice.locationName.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("isMultiLocation") && esRecordSupplierInvoice.isMultiLocation != null) { supplierInvoiceAsRow[postionDocument["isMultiLocation"]] = esRecordSupplierInvoice.isMultiLocation.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("externalKeyLocationID") && esRecordSupplierInvoice.externalKeyLocationID != null) { supplierInvoiceAsRow[postionDocument["externalKeyLocationID"]] = esRecordSupplierInvoice.externalKeyLocationID.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("externalLocationCode") && esRecordSupplierInvoice.externalLocationCode != null) { supplierInvoiceAsRow[postionDocument["externalLocationCode"]] = esRecordSupplierInvoice.externalLocationCode.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("externalLocationName") && esRecordSupplierInvoice.externalLocationName != null) { supplierInvoiceAsRow[postionDocument["externalLocationName"]] = esRecordSupplierInvoice.externalLocationName.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("shippingMethod") && esRecordSupplierInvoice.shippingMethod != null) { supplierInvoiceAsRow[postionDocument["shippingMethod"]] = esRecordSupplierInvoice.shippingMethod.ToString(); }
                        // accountDiscountRate is written with ToString() and no format, so its
                        // number of decimals follows the value itself rather than the fixed four
                        // places used by the price fields.
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("accountDiscountRate")) { supplierInvoiceAsRow[postionDocument["accountDiscountRate"]] = esRecordSupplierInvoice.accountDiscountRate.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("accountTerritory") && esRecordSupplierInvoice.accountTerritory != null) { supplierInvoiceAsRow[postionDocument["accountTerritory"]] = esRecordSupplierInvoice.accountTerritory.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("isProductsDelivered") && esRecordSupplierInvoice.isProductsDelivered != null) { supplierInvoiceAsRow[postionDocument["isProductsDelivered"]] = esRecordSupplierInvoice.isProductsDelivered.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("totalVolumeMeasureCode") && esRecordSupplierInvoice.totalVolumeMeasureCode != null) { supplierInvoiceAsRow[postionDocument["totalVolumeMeasureCode"]] = esRecordSupplierInvoice.totalVolumeMeasureCode.ToString(); }
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("totalWeightMeasureCode") && esRecordSupplierInvoice.totalWeightMeasureCode != null) { supplierInvoiceAsRow[postionDocument["totalWeightMeasureCode"]] = esRecordSupplierInvoice.totalWeightMeasureCode.ToString(); }
                        // internalID is the same value substituted for {#} in every file path.
                        // Mapping it puts the identifier used in the file names into the row as
                        // well.
                        if (supplierInvoiceImport.exportFieldMap.ContainsKey("internalID") && esRecordSupplierInvoice.internalID != null) { supplierInvoiceAsRow[postionDocument["internalID"]] = esRecordSupplierInvoice.internalID.ToString(); }
                        // Add the supplierInvoice as a row.
                        dataTableDocument.Rows.Add(supplierInvoiceAsRow);

                        // Get the header row, and get the rows to fill for the supplier invoice line import.
                        //
                        if (supplierInvoiceImportLine != null && supplierInvoiceImportLine.adaptorDataSource != null && supplierInvoiceImportLine.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
                        {
                            // The line section runs only when a line mapping exists and its data
                            // source is CSV. The text-line section is nested inside it, so text
                            // lines are exported only when line export is also configured.
                            exportSettingsLines = (AdaptorDataSourceCSV)supplierInvoiceImportLine.adaptorDataSource;
                            // The folder comes from the invoice's data source, not from
                            // exportSettingsLines. Only the delimiters used for a separate line
                            // file come from the line settings.
                            sourceFileLocationLine = CSVDataSource.folderLocation + supplierInvoiceImportLine.sourceFileLocation.Replace("{#}", esRecordSupplierInvoice.internalID);

                            // Line positions use offset 2, because cell 0 holds the row type and
                            // cell 1 holds the running line number. Text-line positions are
                            // computed here with the same offset. They are an empty dictionary
                            // when there is no text mapping.
                            Dictionary<string, int> supplierInvoiceImportLinePosition = getDataMappingColumnNamePositions(supplierInvoiceImportLine.exportFieldMap, 2);
                            Dictionary<string, int> supplierInvoiceImportLineTextPosition = (supplierInvoiceImportLineText != null) ? getDataMappingColumnNamePositions(supplierInvoiceImportLineText.exportFieldMap, 2) : new Dictionary<string, int>();

                            // If the line file location is the same as the supplier invoice filename, then we are 
                            // using one single supplier invoice file for all this data,
                            // therefore the line columns are added to the invoice table.
                            if (String.IsNullOrEmpty(supplierInvoiceImportLine.sourceFileLocation) || sourceFileLocationLine.ToUpper() == sourceFileLocation.ToUpper())
                            {
                                // Clearing the path makes the line write block skip, because these
                                // rows go out with the invoice file. From here on dataTableLine
                                // and dataTableDocument are the same table.
                                sourceFileLocationLine = "";
                                dataTableLine = dataTableDocument;
                                headerImportDocument = new string[supplierInvoiceImportLinePosition.Keys.Count + 2];

                                // Create the columns for the data in advance, so we don't have to refer to the column header names later,
                                // which might change.
                                for (int numberColumns = dataTableColumnMax + 1; numberColumns < supplierInvoiceImportLinePosition.Keys.Count + 3; numberColumns++)
                                {
                                    // Columns are added from dataTableColumnMax + 1 up to
                                    // Keys.Count + 2. For example, with 3 invoice fields the table
                                    // has columns "0" to "3" and a maximum of 4; with 5 line
                                    // fields the loop adds "5", "6" and "7", giving 7 columns for
                                    // a 7-cell line row. Rows.Add throws if a row has more cells
                                    // than the table has columns. When the line row is no wider
                                    // than the table, the loop adds nothing.
                                    dataTableLine.Columns.Add(numberColumns.ToString(), typeof(System.String));
                                }
                                // Keep track of the number columns for header or footer insertion.
                                if (supplierInvoiceImportLinePosition.Keys.Count + 2 > dataTableColumnMax) dataTableColumnMax = supplierInvoiceImportLinePosition.Keys.Count + 2;
                            }
                            else
                            {
                                // For a separate file, the line table gets its two fixed columns
                                // plus one per mapped field, so its width is Keys.Count + 2. This
                                // matches the header and line row arrays built below.
                                dataTableLine.Columns.Add("0", typeof(System.String));
                                dataTableLine.Columns.Add("1", typeof(System.String));
                                columnNumber = 2;
                                foreach (KeyValuePair<string, int> columnPosition in supplierInvoiceImportLinePosition)
                                {
                                    dataTableLine.Columns.Add(columnNumber.ToString(), typeof(System.String));
                                    columnNumber++;
                                }
                            }

                            // Get the line header row.
                            headerImportLine = new string[supplierInvoiceImportLine.exportFieldMap.Count() + 2];
                            // "HL" marks the line header. Cell 1 is given the literal label
                            // "lineNumber" because every L and T row puts its running line number
                            // in that fixed cell.
                            headerImportLine[0] = "HL";
                            headerImportLine[1] = "lineNumber";
                            foreach (KeyValuePair<string, int> columnPosition in supplierInvoiceImportLinePosition)
                            {
                                // Header cells are placed at the positions computed with offset 2,
                                // so they never overwrite the two fixed cells.
                                headerImportLine[columnPosition.Value] = supplierInvoiceImportLine.getDataMappingSourceField(columnPosition.Key);
                            }
                            // In the merged case the invoice table now holds, in order, the
                            // invoice header, the invoice row and this line header. The line and
                            // text rows follow it.
                            dataTableLine.Rows.Add(headerImportLine);

                            // Get the header row for the supplier invoice text line import.
                            //
                            if (supplierInvoiceImportLineText != null && supplierInvoiceImportLineText.adaptorDataSource != null && supplierInvoiceImportLineText.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
                            {
                                // The text-line mapping must also be a CSV source. Its settings
                                // are kept for a separate text-line file.
                                exportSettingsText = (AdaptorDataSourceCSV)supplierInvoiceImportLineText.adaptorDataSource;
                                // As with lines, the folder is the invoice's folder. The text
                                // mapping supplies only the file name pattern, with {#} replaced
                                // by the invoice's internalID.
                                sourceFileLocationText = CSVDataSource.folderLocation + supplierInvoiceImportLineText.sourceFileLocation.Replace("{#}", esRecordSupplierInvoice.internalID);

                                // The text path is compared only with the invoice path, not with
                                // the line path. Text rows therefore merge into the invoice table,
                                // or get their own table, independently of where the line rows
                                // went.
                                if (String.IsNullOrEmpty(supplierInvoiceImportLineText.sourceFileLocation) || sourceFileLocationText.ToUpper() == sourceFileLocation.ToUpper())
                                {
                                    sourceFileLocationText = "";
                                    dataTableText = dataTableDocument;
                                    headerImportDocument = new string[supplierInvoiceImportLineTextPosition.Keys.Count + 2];

                                    // Create the columns for the data in advance, so we don't have to refer to the column header names later,
                                    // which might change.
                                    for (int numberColumns = dataTableColumnMax + 1; numberColumns < supplierInvoiceImportLineTextPosition.Keys.Count + 3; numberColumns++)
                                    {
                                        // This is the same width extension as for lines, using the
                                        // text row width Keys.Count + 2. It builds on the
                                        // dataTableColumnMax value that the line section may
                                        // already have raised.
                                        dataTableText.Columns.Add(numberColumns.ToString(), typeof(System.String));
                                    }
                                    // Keep track of the number columns for header or footer insertion.
                                    if (supplierInvoiceImportLineTextPosition.Keys.Count + 2 > dataTableColumnMax) dataTableColumnMax = supplierInvoiceImportLineTextPosition.Keys.Count + 2;
                                }
                                else
                                {
                                    // For a separate text file, the table gets the two fixed
                                    // columns plus one per mapped text field.
                                    dataTableText.Columns.Add("0", typeof(System.String));
                                    dataTableText.Columns.Add("1", typeof(System.String));
                                    columnNumber = 2;
                                    foreach (KeyValuePair<string, int> columnPosition in supplierInvoiceImportLineTextPosition)
                                    {
                                        dataTableText.Columns.Add(columnNumber.ToString(), typeof(System.String));
                                        columnNumber++;
                                    }
                                }

                                headerImportText = new string[supplierInvoiceImportLineText.exportFieldMap.Count() + 2];
                                // "HLT" marks the text-line header. Cell 1 again labels the fixed
                                // line-number cell that T rows fill.
                                headerImportText[0] = "HLT";
                                headerImportText[1] = "lineNumber";
                                foreach (KeyValuePair<string, int> columnPosition in supplierInvoiceImportLineTextPosition)
                                {
                                    headerImportText[columnPosition.Value] = supplierInvoiceImportLineText.getDataMappingSourceField(columnPosition.Key);
                                }
                                // The text header row is appended to whichever table dataTableText
                                // points at: the invoice table when merged, or its own table
                                // otherwise.
                                dataTableText.Rows.Add(headerImportText);
                            }

                            // countLine counts every invoice line in order, text or not, so L and
                            // T rows share one numbering. For example, lines [product, text,
                            // product] become L 1, T 2, L 3.
                            int countLine = 0;
                            // For each supplier invoice line we use the document id, plus each line number.
                            foreach (ESDRecordSupplierInvoiceLine supplierInvoiceLine in esRecordSupplierInvoice.lines)
                            {
                                // The counter is incremented before either branch runs, so
                                // numbering starts at 1 and does not skip text lines.
                                countLine++;

                                // The lines plus header combined, we treat as the actual documents. This is where each line is exported.
                                //
                                if (supplierInvoiceLine.lineType.ToUpper() == "TEXT")
                                {
                                    // Get the supplier invoice text line as a row.
                                    string[] supplierInvoiceLineTextAsRow = new string[headerImportText.Length];
                                    // A line is treated as text when its lineType, uppercased,
                                    // equals "TEXT". Any other value takes the L branch. A null
                                    // lineType throws here and ends in the inner catch. T rows are
                                    // sized to the text header and filled from the text positions.
                                    supplierInvoiceLineTextAsRow[0] = "T";
                                    // Cell 1 receives the shared running number, not any number
                                    // stored on the record.
                                    supplierInvoiceLineTextAsRow[1] = countLine.ToString();
                                    // Fields in the text row follow the same rule as the invoice
                                    // row: write only when mapped, and for reference fields only
                                    // when non-null.
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("lineType") && supplierInvoiceLine.lineType != null) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["lineType"]] = supplierInvoiceLine.lineType.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("locationCode") && supplierInvoiceLine.locationCode != null) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["locationCode"]] = supplierInvoiceLine.locationCode.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("locationName") && supplierInvoiceLine.locationName != null) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["locationName"]] = supplierInvoiceLine.locationName.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("keyLocationID") && supplierInvoiceLine.keyLocationID != null) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["keyLocationID"]] = supplierInvoiceLine.keyLocationID.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("UNSPSC") && supplierInvoiceLine.UNSPSC != null) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["UNSPSC"]] = supplierInvoiceLine.UNSPSC.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("language") && supplierInvoiceLine.language != null) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["language"]] = supplierInvoiceLine.language.ToString(); }
                                    // Quantities are written with ToString() and no format, so
                                    // whole numbers stay whole. For example, 2 becomes "2".
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("quantityBackordered")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["quantityBackordered"]] = supplierInvoiceLine.quantityBackordered.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("quantityDelivered")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["quantityDelivered"]] = supplierInvoiceLine.quantityDelivered.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("quantityInvoiced")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["quantityInvoiced"]] = supplierInvoiceLine.quantityInvoiced.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("quantityOrdered")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["quantityOrdered"]] = supplierInvoiceLine.quantityOrdered.ToString(); }
                                    // Line prices use "F4". For example, 15 becomes "15.0000".
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("priceExTax")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["priceExTax"]] = supplierInvoiceLine.priceExTax.ToString("F4"); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("priceIncTax")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["priceIncTax"]] = supplierInvoiceLine.priceIncTax.ToString("F4"); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("priceTax")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["priceTax"]] = supplierInvoiceLine.priceTax.ToString("F4"); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("priceUndiscountedExTax")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["priceUndiscountedExTax"]] = supplierInvoiceLine.priceUndiscountedExTax.ToString("F4"); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("priceUndiscountedIncTax")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["priceUndiscountedIncTax"]] = supplierInvoiceLine.priceUndiscountedIncTax.ToString("F4"); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("priceUndiscountedTax")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["priceUndiscountedTax"]] = supplierInvoiceLine.priceUndiscountedTax.ToString("F4"); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("priceTotalExTax")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["priceTotalExTax"]] = supplierInvoiceLine.priceTotalExTax.ToString("F4"); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("priceTotalIncTax")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["priceTotalIncTax"]] = supplierInvoiceLine.priceTotalIncTax.ToString("F4"); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("priceTotalTax")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["priceTotalTax"]] = supplierInvoiceLine.priceTotalTax.ToString("F4"); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("priceTotalUndiscountedExTax")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["priceTotalUndiscountedExTax"]] = supplierInvoiceLine.priceTotalUndiscountedExTax.ToString("F4"); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("priceTotalUndiscountedIncTax")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["priceTotalUndiscountedIncTax"]] = supplierInvoiceLine.priceTotalUndiscountedIncTax.ToString("F4"); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("priceTotalUndiscountedTax")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["priceTotalUndiscountedTax"]] = supplierInvoiceLine.priceTotalUndiscountedTax.ToString("F4"); }
                                    // Flag fields such as isPriceFree are null-checked and then
                                    // written with ToString(), so the cell carries the flag's own
                                    // text form.
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("isPriceFree") && supplierInvoiceLine.isPriceFree != null) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["isPriceFree"]] = supplierInvoiceLine.isPriceFree.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("entitySetPrice") && supplierInvoiceLine.entitySetPrice != null) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["entitySetPrice"]] = supplierInvoiceLine.entitySetPrice.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("keySellUnitID") && supplierInvoiceLine.keySellUnitID != null) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["keySellUnitID"]] = supplierInvoiceLine.keySellUnitID.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("sellUnitBaseQuantity")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["sellUnitBaseQuantity"]] = supplierInvoiceLine.sellUnitBaseQuantity.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("unitName") && supplierInvoiceLine.unitName != null) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["unitName"]] = supplierInvoiceLine.unitName.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("priceReferenceCode") && supplierInvoiceLine.priceReferenceCode != null) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["priceReferenceCode"]] = supplierInvoiceLine.priceReferenceCode.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("priceReferenceType") && supplierInvoiceLine.priceReferenceType != null) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["priceReferenceType"]] = supplierInvoiceLine.priceReferenceType.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("isKitted") && supplierInvoiceLine.isKitted != null) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["isKitted"]] = supplierInvoiceLine.isKitted.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("kittedProductSetPrice") && supplierInvoiceLine.kittedProductSetPrice != null) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["kittedProductSetPrice"]] = supplierInvoiceLine.kittedProductSetPrice.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("isReserved") && supplierInvoiceLine.isReserved != null) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["isReserved"]] = supplierInvoiceLine.isReserved.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("keyProductID") && supplierInvoiceLine.keyProductID != null) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["keyProductID"]] = supplierInvoiceLine.keyProductID.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("productCode") && supplierInvoiceLine.productCode != null) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["productCode"]] = supplierInvoiceLine.productCode.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("productName") && supplierInvoiceLine.productName != null) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["productName"]] = supplierInvoiceLine.productName.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("productDescription") && supplierInvoiceLine.productDescription != null) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["productDescription"]] = supplierInvoiceLine.productDescription.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("salesOrderProductCode") && supplierInvoiceLine.salesOrderProductCode != null) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["salesOrderProductCode"]] = supplierInvoiceLine.salesOrderProductCode.ToString(); }
                                    // Dimensions use "F4", while the unit-of-measure codes after
                                    // them are written with ToString() and no null check.
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("width")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["width"]] = supplierInvoiceLine.width.ToString("F4"); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("height")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["height"]] = supplierInvoiceLine.height.ToString("F4"); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("depth")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["depth"]] = supplierInvoiceLine.depth.ToString("F4"); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("volume")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["volume"]] = supplierInvoiceLine.volume.ToString("F4"); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("weight")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["weight"]] = supplierInvoiceLine.weight.ToString("F4"); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("widthUnitMeasureCode")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["widthUnitMeasureCode"]] = supplierInvoiceLine.widthUnitMeasureCode.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("heightUnitMeasureCode")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["heightUnitMeasureCode"]] = supplierInvoiceLine.heightUnitMeasureCode.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("depthUnitMeasureCode")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["depthUnitMeasureCode"]] = supplierInvoiceLine.depthUnitMeasureCode.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("volumeUnitMeasureCode")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["volumeUnitMeasureCode"]] = supplierInvoiceLine.volumeUnitMeasureCode.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("weightUnitMeasureCode")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["weightUnitMeasureCode"]] = supplierInvoiceLine.weightUnitMeasureCode.ToString(); }
                                    // The download and labour fields below have no null check, so
                                    // a mapped field with a null value throws and ends the whole
                                    // export in the inner catch.
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("keyDownloadID")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["keyDownloadID"]] = supplierInvoiceLine.keyDownloadID.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("downloadCode")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["downloadCode"]] = supplierInvoiceLine.downloadCode.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("downloadName")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["downloadName"]] = supplierInvoiceLine.downloadName.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("downloadDescription")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["downloadDescription"]] = supplierInvoiceLine.downloadDescription.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("purchaseOrderDownloadCode")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["purchaseOrderDownloadCode"]] = supplierInvoiceLine.purchaseOrderDownloadCode.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("salesOrderDownloadCode")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["salesOrderDownloadCode"]] = supplierInvoiceLine.salesOrderDownloadCode.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("keyLabourID")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["keyLabourID"]] = supplierInvoiceLine.keyLabourID.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("labourCode")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["labourCode"]] = supplierInvoiceLine.labourCode.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("labourName")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["labourName"]] = supplierInvoiceLine.labourName.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("labourDescription")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["labourDescription"]] = supplierInvoiceLine.labourDescription.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("purchaseOrderLabourCode")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["purchaseOrderLabourCode"]] = supplierInvoiceLine.purchaseOrderLabourCode.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("salesOrderLabourCode")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["salesOrderLabourCode"]] = supplierInvoiceLine.salesOrderLabourCode.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("purchaseOrderProductCode")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["purchaseOrderProductCode"]] = supplierInvoiceLine.purchaseOrderProductCode.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("supplierItemCode")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["supplierItemCode"]] = supplierInvoiceLine.supplierItemCode.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("internalID")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["internalID"]] = supplierInvoiceLine.internalID.ToString(); }
                                    // textDescription is written only in text rows. The L branch
                                    // has no assignment for it.
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("textDescription")) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["textDescription"]] = supplierInvoiceLine.textDescription.ToString(); }
                                    // These customer invoice references are null-checked again, so
                                    // a missing value leaves the cell empty instead of failing.
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("customerInvoiceDownloadCode") && supplierInvoiceLine.customerInvoiceDownloadCode != null) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["customerInvoiceDownloadCode"]] = supplierInvoiceLine.customerInvoiceDownloadCode.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("customerInvoiceLabourCode") && supplierInvoiceLine.customerInvoiceLabourCode != null) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["customerInvoiceLabourCode"]] = supplierInvoiceLine.customerInvoiceLabourCode.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("customerInvoiceLineCode") && supplierInvoiceLine.customerInvoiceLineCode != null) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["customerInvoiceLineCode"]] = supplierInvoiceLine.customerInvoiceLineCode.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("customerInvoiceLineNumber") && supplierInvoiceLine.customerInvoiceLineNumber != null) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["customerInvoiceLineNumber"]] = supplierInvoiceLine.customerInvoiceLineNumber.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("customerInvoiceProductCode") && supplierInvoiceLine.customerInvoiceProductCode != null) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["customerInvoiceProductCode"]] = supplierInvoiceLine.customerInvoiceProductCode.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("externalKeyLocationID") && supplierInvoiceLine.externalKeyLocationID != null) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["externalKeyLocationID"]] = supplierInvoiceLine.externalKeyLocationID.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("externalLocationCode") && supplierInvoiceLine.externalLocationCode != null) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["externalLocationCode"]] = supplierInvoiceLine.externalLocationCode.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("externalLocationName") && supplierInvoiceLine.externalLocationName != null) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["externalLocationName"]] = supplierInvoiceLine.externalLocationName.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("isInventoried") && supplierInvoiceLine.isInventoried != null) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["isInventoried"]] = supplierInvoiceLine.isInventoried.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("purchaseOrderLineCode") && supplierInvoiceLine.purchaseOrderLineCode != null) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["purchaseOrderLineCode"]] = supplierInvoiceLine.purchaseOrderLineCode.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("purchaseOrderLineNumber") && supplierInvoiceLine.purchaseOrderLineNumber != null) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["purchaseOrderLineNumber"]] = supplierInvoiceLine.purchaseOrderLineNumber.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("salesOrderLineCode") && supplierInvoiceLine.salesOrderLineCode != null) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["salesOrderLineCode"]] = supplierInvoiceLine.salesOrderLineCode.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("salesOrderLineNumber") && supplierInvoiceLine.salesOrderLineNumber != null) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["salesOrderLineNumber"]] = supplierInvoiceLine.salesOrderLineNumber.ToString(); }
                                    // General-ledger fields close the text row. A null value
                                    // leaves its cell null.
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("keyGLAccountID") && supplierInvoiceLine.keyGLAccountID != null) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["keyGLAccountID"]] = supplierInvoiceLine.keyGLAccountID.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("glAccountCode") && supplierInvoiceLine.glAccountCode != null) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["glAccountCode"]] = supplierInvoiceLine.glAccountCode.ToString(); }
                                    if (supplierInvoiceImportLineText.exportFieldMap.ContainsKey("glAccountName") && supplierInvoiceLine.glAccountName != null) { supplierInvoiceLineTextAsRow[supplierInvoiceImportLineTextPosition["glAccountName"]] = supplierInvoiceLine.glAccountName.ToString(); }
                                    // Add the supplierInvoiceLineText as a row.
                                    dataTableText.Rows.Add(supplierInvoiceLineTextAsRow);
                                }
                                else
                                {
                                    // Get the supplier invoice line as a row.
                                    string[] supplierInvoiceLineAsRow = new string[headerImportLine.Length];
                                    // "L" marks a non-text line row. It is sized to the line
                                    // header and filled from the line positions, with the shared
                                    // running number in cell 1.
                                    supplierInvoiceLineAsRow[0] = "L";
                                    supplierInvoiceLineAsRow[1] = countLine.ToString();
                                    // The L row mirrors the T row field by field, except that it
                                    // has no textDescription and sellUnitBaseQuantity is
                                    // null-checked here.
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("lineType") && supplierInvoiceLine.lineType != null) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["lineType"]] = supplierInvoiceLine.lineType.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("locationCode") && supplierInvoiceLine.locationCode != null) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["locationCode"]] = supplierInvoiceLine.locationCode.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("locationName") && supplierInvoiceLine.locationName != null) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["locationName"]] = supplierInvoiceLine.locationName.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("keyLocationID") && supplierInvoiceLine.keyLocationID != null) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["keyLocationID"]] = supplierInvoiceLine.keyLocationID.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("UNSPSC") && supplierInvoiceLine.UNSPSC != null) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["UNSPSC"]] = supplierInvoiceLine.UNSPSC.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("language") && supplierInvoiceLine.language != null) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["language"]] = supplierInvoiceLine.language.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("quantityBackordered")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["quantityBackordered"]] = supplierInvoiceLine.quantityBackordered.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("quantityDelivered")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["quantityDelivered"]] = supplierInvoiceLine.quantityDelivered.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("quantityInvoiced")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["quantityInvoiced"]] = supplierInvoiceLine.quantityInvoiced.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("quantityOrdered")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["quantityOrdered"]] = supplierInvoiceLine.quantityOrdered.ToString(); }
                                    // Prices again use "F4". For example, 0 becomes "0.0000".
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("priceExTax")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["priceExTax"]] = supplierInvoiceLine.priceExTax.ToString("F4"); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("priceIncTax")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["priceIncTax"]] = supplierInvoiceLine.priceIncTax.ToString("F4"); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("priceTax")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["priceTax"]] = supplierInvoiceLine.priceTax.ToString("F4"); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("priceUndiscountedExTax")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["priceUndiscountedExTax"]] = supplierInvoiceLine.priceUndiscountedExTax.ToString("F4"); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("priceUndiscountedIncTax")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["priceUndiscountedIncTax"]] = supplierInvoiceLine.priceUndiscountedIncTax.ToString("F4"); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("priceUndiscountedTax")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["priceUndiscountedTax"]] = supplierInvoiceLine.priceUndiscountedTax.ToString("F4"); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("priceTotalExTax")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["priceTotalExTax"]] = supplierInvoiceLine.priceTotalExTax.ToString("F4"); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("priceTotalIncTax")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["priceTotalIncTax"]] = supplierInvoiceLine.priceTotalIncTax.ToString("F4"); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("priceTotalTax")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["priceTotalTax"]] = supplierInvoiceLine.priceTotalTax.ToString("F4"); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("priceTotalUndiscountedExTax")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["priceTotalUndiscountedExTax"]] = supplierInvoiceLine.priceTotalUndiscountedExTax.ToString("F4"); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("priceTotalUndiscountedIncTax")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["priceTotalUndiscountedIncTax"]] = supplierInvoiceLine.priceTotalUndiscountedIncTax.ToString("F4"); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("priceTotalUndiscountedTax")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["priceTotalUndiscountedTax"]] = supplierInvoiceLine.priceTotalUndiscountedTax.ToString("F4"); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("isPriceFree") && supplierInvoiceLine.isPriceFree != null) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["isPriceFree"]] = supplierInvoiceLine.isPriceFree.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("entitySetPrice") && supplierInvoiceLine.entitySetPrice != null) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["entitySetPrice"]] = supplierInvoiceLine.entitySetPrice.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("keySellUnitID") && supplierInvoiceLine.keySellUnitID != null) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["keySellUnitID"]] = supplierInvoiceLine.keySellUnitID.ToString(); }
                                    // Unlike the text branch, sellUnitBaseQuantity is written only
                                    // when it is non-null.
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("sellUnitBaseQuantity") && supplierInvoiceLine.sellUnitBaseQuantity != null) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["sellUnitBaseQuantity"]] = supplierInvoiceLine.sellUnitBaseQuantity.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("unitName") && supplierInvoiceLine.unitName != null) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["unitName"]] = supplierInvoiceLine.unitName.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("priceReferenceCode") && supplierInvoiceLine.priceReferenceCode != null) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["priceReferenceCode"]] = supplierInvoiceLine.priceReferenceCode.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("priceReferenceType") && supplierInvoiceLine.priceReferenceType != null) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["priceReferenceType"]] = supplierInvoiceLine.priceReferenceType.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("isKitted") && supplierInvoiceLine.isKitted != null) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["isKitted"]] = supplierInvoiceLine.isKitted.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("kittedProductSetPrice") && supplierInvoiceLine.kittedProductSetPrice != null) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["kittedProductSetPrice"]] = supplierInvoiceLine.kittedProductSetPrice.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("isReserved") && supplierInvoiceLine.isReserved != null) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["isReserved"]] = supplierInvoiceLine.isReserved.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("keyProductID") && supplierInvoiceLine.keyProductID != null) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["keyProductID"]] = supplierInvoiceLine.keyProductID.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("productCode") && supplierInvoiceLine.productCode != null) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["productCode"]] = supplierInvoiceLine.productCode.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("productName") && supplierInvoiceLine.productName != null) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["productName"]] = supplierInvoiceLine.productName.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("productDescription") && supplierInvoiceLine.productDescription != null) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["productDescription"]] = supplierInvoiceLine.productDescription.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("salesOrderProductCode") && supplierInvoiceLine.salesOrderProductCode != null) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["salesOrderProductCode"]] = supplierInvoiceLine.salesOrderProductCode.ToString(); }
                                    // Dimensions use "F4". For example, 1.25 becomes "1.2500".
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("width")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["width"]] = supplierInvoiceLine.width.ToString("F4"); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("height")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["height"]] = supplierInvoiceLine.height.ToString("F4"); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("depth")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["depth"]] = supplierInvoiceLine.depth.ToString("F4"); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("volume")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["volume"]] = supplierInvoiceLine.volume.ToString("F4"); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("weight")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["weight"]] = supplierInvoiceLine.weight.ToString("F4"); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("widthUnitMeasureCode")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["widthUnitMeasureCode"]] = supplierInvoiceLine.widthUnitMeasureCode.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("heightUnitMeasureCode")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["heightUnitMeasureCode"]] = supplierInvoiceLine.heightUnitMeasureCode.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("depthUnitMeasureCode")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["depthUnitMeasureCode"]] = supplierInvoiceLine.depthUnitMeasureCode.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("volumeUnitMeasureCode")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["volumeUnitMeasureCode"]] = supplierInvoiceLine.volumeUnitMeasureCode.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("weightUnitMeasureCode")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["weightUnitMeasureCode"]] = supplierInvoiceLine.weightUnitMeasureCode.ToString(); }
                                    // Download and labour fields are written without a null check.
                                    // A null in a mapped field throws and ends in the inner catch.
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("keyDownloadID")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["keyDownloadID"]] = supplierInvoiceLine.keyDownloadID.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("downloadCode")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["downloadCode"]] = supplierInvoiceLine.downloadCode.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("downloadName")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["downloadName"]] = supplierInvoiceLine.downloadName.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("downloadDescription")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["downloadDescription"]] = supplierInvoiceLine.downloadDescription.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("purchaseOrderDownloadCode")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["purchaseOrderDownloadCode"]] = supplierInvoiceLine.purchaseOrderDownloadCode.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("salesOrderDownloadCode")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["salesOrderDownloadCode"]] = supplierInvoiceLine.salesOrderDownloadCode.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("keyLabourID")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["keyLabourID"]] = supplierInvoiceLine.keyLabourID.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("labourCode")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["labourCode"]] = supplierInvoiceLine.labourCode.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("labourName")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["labourName"]] = supplierInvoiceLine.labourName.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("labourDescription")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["labourDescription"]] = supplierInvoiceLine.labourDescription.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("purchaseOrderLabourCode")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["purchaseOrderLabourCode"]] = supplierInvoiceLine.purchaseOrderLabourCode.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("salesOrderLabourCode")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["salesOrderLabourCode"]] = supplierInvoiceLine.salesOrderLabourCode.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("purchaseOrderProductCode")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["purchaseOrderProductCode"]] = supplierInvoiceLine.purchaseOrderProductCode.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("supplierItemCode")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["supplierItemCode"]] = supplierInvoiceLine.supplierItemCode.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("internalID")) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["internalID"]] = supplierInvoiceLine.internalID.ToString(); }
                                    // These customer invoice references keep their null checks and
                                    // are left empty when missing.
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("customerInvoiceDownloadCode") && supplierInvoiceLine.customerInvoiceDownloadCode != null) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["customerInvoiceDownloadCode"]] = supplierInvoiceLine.customerInvoiceDownloadCode.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("customerInvoiceLabourCode") && supplierInvoiceLine.customerInvoiceLabourCode != null) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["customerInvoiceLabourCode"]] = supplierInvoiceLine.customerInvoiceLabourCode.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("customerInvoiceLineCode") && supplierInvoiceLine.customerInvoiceLineCode != null) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["customerInvoiceLineCode"]] = supplierInvoiceLine.customerInvoiceLineCode.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("customerInvoiceLineNumber") && supplierInvoiceLine.customerInvoiceLineNumber != null) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["customerInvoiceLineNumber"]] = supplierInvoiceLine.customerInvoiceLineNumber.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("customerInvoiceProductCode") && supplierInvoiceLine.customerInvoiceProductCode != null) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["customerInvoiceProductCode"]] = supplierInvoiceLine.customerInvoiceProductCode.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("externalKeyLocationID") && supplierInvoiceLine.externalKeyLocationID != null) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["externalKeyLocationID"]] = supplierInvoiceLine.externalKeyLocationID.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("externalLocationCode") && supplierInvoiceLine.externalLocationCode != null) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["externalLocationCode"]] = supplierInvoiceLine.externalLocationCode.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("externalLocationName") && supplierInvoiceLine.externalLocationName != null) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["externalLocationName"]] = supplierInvoiceLine.externalLocationName.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("isInventoried") && supplierInvoiceLine.isInventoried != null) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["isInventoried"]] = supplierInvoiceLine.isInventoried.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("purchaseOrderLineCode") && supplierInvoiceLine.purchaseOrderLineCode != null) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["purchaseOrderLineCode"]] = supplierInvoiceLine.purchaseOrderLineCode.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("purchaseOrderLineNumber") && supplierInvoiceLine.purchaseOrderLineNumber != null) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["purchaseOrderLineNumber"]] = supplierInvoiceLine.purchaseOrderLineNumber.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("salesOrderLineCode") && supplierInvoiceLine.salesOrderLineCode != null) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["salesOrderLineCode"]] = supplierInvoiceLine.salesOrderLineCode.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("salesOrderLineNumber") && supplierInvoiceLine.salesOrderLineNumber != null) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["salesOrderLineNumber"]] = supplierInvoiceLine.salesOrderLineNumber.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("keyGLAccountID") && supplierInvoiceLine.keyGLAccountID != null) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["keyGLAccountID"]] = supplierInvoiceLine.keyGLAccountID.ToString(); }
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("glAccountCode") && supplierInvoiceLine.glAccountCode != null) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["glAccountCode"]] = supplierInvoiceLine.glAccountCode.ToString(); }
                                    // The last mapped line field. The finished row is then
                                    // appended to dataTableLine, which in the merged case is the
                                    // invoice table.
                                    if (supplierInvoiceImportLine.exportFieldMap.ContainsKey("glAccountName") && supplierInvoiceLine.glAccountName != null) { supplierInvoiceLineAsRow[supplierInvoiceImportLinePosition["glAccountName"]] = supplierInvoiceLine.glAccountName.ToString(); }
                                    // Add the supplierInvoiceLine as a row.
                                    dataTableLine.Rows.Add(supplierInvoiceLineAsRow);
                                }

                            }


                        }

                        // Get the header row, and get the rows to fill for the supplier invoice line tax import.
                        //
                        if (supplierInvoiceImportLineTax != null && supplierInvoiceImportLineTax.adaptorDataSource != null && supplierInvoiceImportLineTax.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
                        {
                            // The line tax section does not depend on the line section. It runs
                            // whenever the tax mapping is a CSV source and walks
                            // esRecordSupplierInvoice.lines by itself.
                            exportSettingsTaxes = (AdaptorDataSourceCSV)supplierInvoiceImportLineTax.adaptorDataSource;
                            // The tax file path uses the invoice folder and the {#} substitution,
                            // like every other part.
                            sourceFileLocationTax = CSVDataSource.folderLocation + supplierInvoiceImportLineTax.sourceFileLocation.Replace("{#}", esRecordSupplierInvoice.internalID);

                            // If the line tax file location is the same as the supplier invoice filename, then we are 
                            // using one single supplier invoice file for all this data,
                            // therefore the line tax columns are added to the invoice table.
                            Dictionary<string, int> supplierInvoiceLineTaxExportPosition = getDataMappingColumnNamePositions(supplierInvoiceImportLineTax.exportFieldMap, 1);

                            // Same merge rule: an empty mapped path, or a resolved path equal to
                            // the invoice path ignoring case, sends tax rows into the invoice
                            // table.
                            if (String.IsNullOrEmpty(supplierInvoiceImportLineTax.sourceFileLocation) || sourceFileLocationTax.ToUpper() == sourceFileLocation.ToUpper())
                            {
                                sourceFileLocationTax = "";
                                // When merged, the path is cleared so no separate tax file is
                                // written, and tax rows join the invoice table after any line
                                // rows.
                                dataTableTax = dataTableDocument;
                                headerImportDocument = new string[supplierInvoiceLineTaxExportPosition.Keys.Count + 1];

                                // Create the columns for the data in advance, so we don't have to refer to the column header names later,
                                // which might change.
                                for (int numberColumns = dataTableColumnMax + 1; numberColumns < supplierInvoiceLineTaxExportPosition.Keys.Count + 2; numberColumns++)
                                {
                                    // Tax rows need Keys.Count + 1 columns, because only cell 0 is
                                    // reserved. For example, if the table already has 7 columns
                                    // and the tax mapping has 4 keys, the loop runs from 8 while
                                    // below 6, so it adds nothing.
                                    dataTableTax.Columns.Add(numberColumns.ToString(), typeof(System.String));
                                }
                                // Keep track of the number columns for header or footer insertion.
                                if (supplierInvoiceLineTaxExportPosition.Keys.Count + 1 > dataTableColumnMax) dataTableColumnMax = supplierInvoiceLineTaxExportPosition.Keys.Count + 1;
                            }
                            else
                            {
                                // For a separate file, one fixed column for the row type is added,
                                // plus one per mapped tax field.
                                dataTableTax.Columns.Add("0", typeof(System.String));
                                columnNumber = 1;
                                foreach (KeyValuePair<string, int> columnPosition in supplierInvoiceLineTaxExportPosition)
                                {
                                    dataTableTax.Columns.Add(columnNumber.ToString(), typeof(System.String));
                                    columnNumber++;
                                }
                            }

                            // "HLT" sits in cell 0 of the tax header. There is no fixed
                            // line-number cell; a line number appears only when lineNumber is one
                            // of the mapped fields.
                            headerImportTax = new string[supplierInvoiceImportLineTax.exportFieldMap.Count() + 1];
                            headerImportTax[0] = "HLT";
                            foreach (KeyValuePair<string, int> columnPosition in supplierInvoiceLineTaxExportPosition)
                            {
                                headerImportTax[columnPosition.Value] = supplierInvoiceImportLineTax.getDataMappingSourceField(columnPosition.Key);
                            }
                            dataTableTax.Rows.Add(headerImportTax);

                            // Get the CSV export field to position mapping. Position will correspond to the position in the header line.
                            Dictionary<string, int> postionTax = supplierInvoiceLineTaxExportPosition;



                            int countLine = 0;
                            // For each line we will validate the tax specified & import it.
                            foreach (ESDRecordSupplierInvoiceLine supplierInvoiceLine in esRecordSupplierInvoice.lines)
                            {
                                countLine++;

                                // Each tax on a line becomes its own row, so a line with three
                                // taxes produces three LT rows with the same lineNumber.
                                foreach (ESDRecordInvoiceLineTax supplierInvoiceLineTax in supplierInvoiceLine.taxes)
                                {
                                    // Get the supplierInvoice line tax as a row.
                                    string[] supplierInvoiceLineTaxAsRow = new string[headerImportTax.Length];
                                    // "LT" marks a line tax row, sized to the tax header.
                                    supplierInvoiceLineTaxAsRow[0] = "LT";

                                    if (supplierInvoiceImportLineTax.exportFieldMap.ContainsKey("keyTaxcodeID") && supplierInvoiceLineTax.keyTaxcodeID != null) { supplierInvoiceLineTaxAsRow[postionTax["keyTaxcodeID"]] = supplierInvoiceLineTax.keyTaxcodeID.ToString(); }
                                    if (supplierInvoiceImportLineTax.exportFieldMap.ContainsKey("taxcode") && supplierInvoiceLineTax.taxcode != null) { supplierInvoiceLineTaxAsRow[postionTax["taxcode"]] = supplierInvoiceLineTax.taxcode.ToString(); }
                                    if (supplierInvoiceImportLineTax.exportFieldMap.ContainsKey("taxcodeLabel") && supplierInvoiceLineTax.taxcodeLabel != null) { supplierInvoiceLineTaxAsRow[postionTax["taxcodeLabel"]] = supplierInvoiceLineTax.taxcodeLabel.ToString(); }
                                    // taxRate uses "F4". For example, 10 becomes "10.0000".
                                    if (supplierInvoiceImportLineTax.exportFieldMap.ContainsKey("taxRate")) { supplierInvoiceLineTaxAsRow[postionTax["taxRate"]] = supplierInvoiceLineTax.taxRate.ToString("F4"); }
                                    if (supplierInvoiceImportLineTax.exportFieldMap.ContainsKey("language") && supplierInvoiceLineTax.language != null) { supplierInvoiceLineTaxAsRow[postionTax["language"]] = supplierInvoiceLineTax.language.ToString(); }
                                    if (supplierInvoiceImportLineTax.exportFieldMap.ContainsKey("quantity")) { supplierInvoiceLineTaxAsRow[postionTax["quantity"]] = supplierInvoiceLineTax.quantity.ToString("F4"); }
                                    if (supplierInvoiceImportLineTax.exportFieldMap.ContainsKey("priceTax")) { supplierInvoiceLineTaxAsRow[postionTax["priceTax"]] = supplierInvoiceLineTax.priceTax.ToString("F4"); }
                                    if (supplierInvoiceImportLineTax.exportFieldMap.ContainsKey("priceTotalTax")) { supplierInvoiceLineTaxAsRow[postionTax["priceTotalTax"]] = supplierInvoiceLineTax.priceTotalTax.ToString("F4"); }
                                    if (supplierInvoiceImportLineTax.exportFieldMap.ContainsKey("internalID") && supplierInvoiceLineTax.internalID != null) { supplierInvoiceLineTaxAsRow[postionTax["internalID"]] = supplierInvoiceLineTax.internalID.ToString(); }
                                    // lineNumber comes from the walk counter, not from any field
                                    // on the tax record.
                                    if (supplierInvoiceImportLineTax.exportFieldMap.ContainsKey("lineNumber")) { supplierInvoiceLineTaxAsRow[postionTax["lineNumber"]] = countLine.ToString(); }
                                    // Add the supplier invoice line tax as a row.
                                    dataTableTax.Rows.Add(supplierInvoiceLineTaxAsRow);
                                }
                            }
                        }

                        // Get the header row, and get the rows to fill for the supplier invoice payment import.
                        //
                        if (supplierInvoiceImportPayment != null && supplierInvoiceImportPayment.adaptorDataSource != null && supplierInvoiceImportPayment.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
                        {
                            // The payment section runs when the payment mapping is a CSV source,
                            // independently of the line sections.
                            exportSettingsPayments = (AdaptorDataSourceCSV)supplierInvoiceImportPayment.adaptorDataSource;
                            sourceFileLocationPayment = CSVDataSource.folderLocation + supplierInvoiceImportPayment.sourceFileLocation.Replace("{#}", esRecordSupplierInvoice.internalID);

                            // Payment positions use offset 1, because only the row-type cell is
                            // reserved.
                            Dictionary<string, int> purchaseProcessPaymentExportPosition = getDataMappingColumnNamePositions(supplierInvoiceImportPayment.exportFieldMap, 1);

                            // Same merge rule: payment rows join the invoice table when the mapped
                            // path is empty or resolves to the invoice path.
                            if (String.IsNullOrEmpty(supplierInvoiceImportPayment.sourceFileLocation) || sourceFileLocationPayment.ToUpper() == sourceFileLocation.ToUpper())
                            {
                                sourceFileLocationPayment = "";
                                dataTablePayment = dataTableDocument;
                                headerImportDocument = new string[purchaseProcessPaymentExportPosition.Keys.Count + 1];
                            
                                // Create the columns for the data in advance, so we don't have to refer to the column header names later,
                                // which might change.
                                for (int numberColumns = dataTableColumnMax + 1; numberColumns < purchaseProcessPaymentExportPosition.Keys.Count + 2; numberColumns++)
                                {
                                    // This extends the invoice table so payment rows of Keys.Count
                                    // + 1 cells fit. Column names continue on from
                                    // dataTableColumnMax + 1.
                                    dataTablePayment.Columns.Add(numberColumns.ToString(), typeof(System.String));
                                }
                                // Keep track of the number columns for header or footer insertion.
                                if (purchaseProcessPaymentExportPosition.Keys.Count + 2 > dataTableColumnMax) dataTableColumnMax = purchaseProcessPaymentExportPosition.Keys.Count + 1;
                            }
                            else
                            {
                                // For a separate payment file, one row-type column is added plus
                                // one per mapped payment field.
                                dataTablePayment.Columns.Add("0", typeof(System.String));
                                columnNumber = 1;
                                foreach (KeyValuePair<string, int> columnPosition in purchaseProcessPaymentExportPosition)
                                {
                                    dataTablePayment.Columns.Add(columnNumber.ToString(), typeof(System.String));
                                    columnNumber++;
                                }
                            }

                            headerImportPayment = new string[supplierInvoiceImportPayment.exportFieldMap.Count() + 1];
                            // "HP" marks the payment header.
                            headerImportPayment[0] = "HP";
                            foreach (KeyValuePair<string, int> columnPosition in purchaseProcessPaymentExportPosition)
                            {
                                headerImportPayment[columnPosition.Value] = supplierInvoiceImportPayment.getDataMappingSourceField(columnPosition.Key);
                            }
                            dataTablePayment.Rows.Add(headerImportPayment);

                            // Get the CSV export field to position mapping. Position will correspond to the position in the header line.
                            Dictionary<string, int> postionPayment = purchaseProcessPaymentExportPosition;

                            // Each payment becomes one "P" row. There is no counter, so payment
                            // rows carry no sequence number.
                            foreach (ESDRecordInvoicePayment supplierInvoicePayment in esRecordSupplierInvoice.payments)
                            {
                                // Get the supplierInvoice payment as a row.
                                string[] supplierInvoicePaymentAsRow = new string[headerImportPayment.Length];
                                supplierInvoicePaymentAsRow[0] = "P";

                                if (supplierInvoiceImportPayment.exportFieldMap.ContainsKey("paymentMethod") && supplierInvoicePayment.paymentMethod != null) { supplierInvoicePaymentAsRow[postionPayment["paymentMethod"]] = supplierInvoicePayment.paymentMethod.ToString(); }
                                // paymentAmount uses "F4" and has no null check, so it is written
                                // whenever it is mapped.
                                if (supplierInvoiceImportPayment.exportFieldMap.ContainsKey("paymentAmount")) { supplierInvoicePaymentAsRow[postionPayment["paymentAmount"]] = supplierInvoicePayment.paymentAmount.ToString("F4"); }
                                if (supplierInvoiceImportPayment.exportFieldMap.ContainsKey("paymentReceipt") && supplierInvoicePayment.paymentReceipt != null) { supplierInvoicePaymentAsRow[postionPayment["paymentReceipt"]] = supplierInvoicePayment.paymentReceipt.ToString(); }
                                if (supplierInvoiceImportPayment.exportFieldMap.ContainsKey("paymentProprietaryCode") && supplierInvoicePayment.paymentProprietaryCode != null) { supplierInvoicePaymentAsRow[postionPayment["paymentProprietaryCode"]] = supplierInvoicePayment.paymentProprietaryCode.ToString(); }
                                // internalID is the last payment field. The row is then appended
                                // to dataTablePayment.
                                if (supplierInvoiceImportPayment.exportFieldMap.ContainsKey("internalID") && supplierInvoicePayment.internalID != null) { supplierInvoicePaymentAsRow[postionPayment["internalID"]] = supplierInvoicePayment.internalID.ToString(); }
                                // Add the supplierInvoice payment as a row.
                                dataTablePayment.Rows.Add(supplierInvoicePaymentAsRow);

                            }
                        }

                        // Get the header row, and get the rows to fill for the supplierInvoice surcharge import.
                        //
                        if (supplierInvoiceImportSurcharge != null && supplierInvoiceImportSurcharge.adaptorDataSource != null && supplierInvoiceImportSurcharge.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
                        {
                            // The surcharge section runs when the surcharge mapping is a CSV
                            // source.
                            exportSettingsSurcharges = (AdaptorDataSourceCSV)supplierInvoiceImportSurcharge.adaptorDataSource;
                            sourceFileLocationSurcharge = CSVDataSource.folderLocation + supplierInvoiceImportSurcharge.sourceFileLocation.Replace("{#}", esRecordSupplierInvoice.internalID);

                            Dictionary<string, int> supplierInvoiceSurchargeExportPosition = getDataMappingColumnNamePositions(supplierInvoiceImportSurcharge.exportFieldMap, 1);

                            // Same merge rule as the other parts, comparing against the invoice
                            // path only.
                            if (String.IsNullOrEmpty(supplierInvoiceImportSurcharge.sourceFileLocation) || sourceFileLocationSurcharge.ToUpper() == sourceFileLocation.ToUpper())
                            {
                                sourceFileLocationSurcharge = "";
                                dataTableSurcharge = dataTableDocument;
                                headerImportDocument = new string[supplierInvoiceSurchargeExportPosition.Keys.Count + 1];

                                // Create the columns for the data in advance, so we don't have to refer to the column header names later,
                                // which might change.
                                for (int numberColumns = dataTableColumnMax + 1; numberColumns < supplierInvoiceSurchargeExportPosition.Keys.Count + 2; numberColumns++)
                                {
                                    // This extends the invoice table for surcharge rows of
                                    // Keys.Count + 1 cells.
                                    dataTableSurcharge.Columns.Add(numberColumns.ToString(), typeof(System.String));
                                }
                                // Keep track of the number columns for header or footer insertion.
                                if (supplierInvoiceSurchargeExportPosition.Keys.Count + 2 > dataTableColumnMax) dataTableColumnMax = supplierInvoiceSurchargeExportPosition.Keys.Count + 1;
                            }
                            else
                            {
                                // For a separate surcharge file, one row-type column is added plus
                                // one per mapped surcharge field.
                                dataTableSurcharge.Columns.Add("0", typeof(System.String));
                                columnNumber = 1;
                                foreach (KeyValuePair<string, int> columnPosition in supplierInvoiceSurchargeExportPosition)
                                {
                                    dataTableSurcharge.Columns.Add(columnNumber.ToString(), typeof(System.String));
                                    columnNumber++;
                                }
                            }

                            headerImportSurcharge = new string[supplierInvoiceImportSurcharge.exportFieldMap.Count() + 1];
                            // "HS" marks the surcharge header.
                            headerImportSurcharge[0] = "HS";
                            foreach (KeyValuePair<string, int> columnPosition in supplierInvoiceSurchargeExportPosition)
                            {
                                headerImportSurcharge[columnPosition.Value] = supplierInvoiceImportSurcharge.getDataMappingSourceField(columnPosition.Key);
                            }
                            dataTableSurcharge.Rows.Add(headerImportSurcharge);

                            // Get the CSV export field to position mapping. Position will correspond to the position in the header line.
                            Dictionary<string, int> positionSurcharge = supplierInvoiceSurchargeExportPosition;



                            // countLine numbers surcharges from 1. It is incremented before the
                            // row is filled, so the first surcharge is "1".
                            int countLine = 0;
                            foreach (ESDRecordInvoiceSurcharge esdRecordSupplierInvoiceSurcharge in esRecordSupplierInvoice.surcharges)
                            {
                                // Get the supplierInvoice surcharge as a row.
                                string[] supplierInvoiceLineSurchargeAsRow = new string[headerImportSurcharge.Length];
                                // "S" marks a surcharge row, sized to the surcharge header.
                                supplierInvoiceLineSurchargeAsRow[0] = "S";
                                countLine++;

                                if (supplierInvoiceImportSurcharge.exportFieldMap.ContainsKey("keySurchargeID") && esdRecordSupplierInvoiceSurcharge.keySurchargeID != null) { supplierInvoiceLineSurchargeAsRow[positionSurcharge["keySurchargeID"]] = esdRecordSupplierInvoiceSurcharge.keySurchargeID.ToString(); }
                                if (supplierInvoiceImportSurcharge.exportFieldMap.ContainsKey("surchargeCode") && esdRecordSupplierInvoiceSurcharge.surchargeCode != null) { supplierInvoiceLineSurchargeAsRow[positionSurcharge["surchargeCode"]] = esdRecordSupplierInvoiceSurcharge.surchargeCode.ToString(); }
                                if (supplierInvoiceImportSurcharge.exportFieldMap.ContainsKey("surchargeLabel") && esdRecordSupplierInvoiceSurcharge.surchargeLabel != null) { supplierInvoiceLineSurchargeAsRow[positionSurcharge["surchargeLabel"]] = esdRecordSupplierInvoiceSurcharge.surchargeLabel.ToString(); }
                                if (supplierInvoiceImportSurcharge.exportFieldMap.ContainsKey("surchargeDescription") && esdRecordSupplierInvoiceSurcharge.surchargeDescription != null) { supplierInvoiceLineSurchargeAsRow[positionSurcharge["surchargeDescription"]] = esdRecordSupplierInvoiceSurcharge.surchargeDescription.ToString(); }
                                if (supplierInvoiceImportSurcharge.exportFieldMap.ContainsKey("language") && esdRecordSupplierInvoiceSurcharge.language != null) { supplierInvoiceLineSurchargeAsRow[positionSurcharge["language"]] = esdRecordSupplierInvoiceSurcharge.language.ToString(); }
                                // Surcharge prices use "F4" with no null check.
                                if (supplierInvoiceImportSurcharge.exportFieldMap.ContainsKey("priceExTax")) { supplierInvoiceLineSurchargeAsRow[positionSurcharge["priceExTax"]] = esdRecordSupplierInvoiceSurcharge.priceExTax.ToString("F4"); }
                                if (supplierInvoiceImportSurcharge.exportFieldMap.ContainsKey("priceIncTax")) { supplierInvoiceLineSurchargeAsRow[positionSurcharge["priceIncTax"]] = esdRecordSupplierInvoiceSurcharge.priceIncTax.ToString("F4"); }
                                if (supplierInvoiceImportSurcharge.exportFieldMap.ContainsKey("priceTax")) { supplierInvoiceLineSurchargeAsRow[positionSurcharge["priceTax"]] = esdRecordSupplierInvoiceSurcharge.priceTax.ToString("F4"); }
                                if (supplierInvoiceImportSurcharge.exportFieldMap.ContainsKey("priceUndiscountedExTax")) { supplierInvoiceLineSurchargeAsRow[positionSurcharge["priceUndiscountedExTax"]] = esdRecordSupplierInvoiceSurcharge.priceUndiscountedExTax.ToString("F4"); }
                                if (supplierInvoiceImportSurcharge.exportFieldMap.ContainsKey("priceUndiscountedIncTax")) { supplierInvoiceLineSurchargeAsRow[positionSurcharge["priceUndiscountedIncTax"]] = esdRecordSupplierInvoiceSurcharge.priceUndiscountedIncTax.ToString("F4"); }
                                if (supplierInvoiceImportSurcharge.exportFieldMap.ContainsKey("priceUndiscountedTax")) { supplierInvoiceLineSurchargeAsRow[positionSurcharge["priceUndiscountedTax"]] = esdRecordSupplierInvoiceSurcharge.priceUndiscountedTax.ToString("F4"); }
                                if (supplierInvoiceImportSurcharge.exportFieldMap.ContainsKey("internalID") && esdRecordSupplierInvoiceSurcharge.internalID != null) { supplierInvoiceLineSurchargeAsRow[positionSurcharge["internalID"]] = esdRecordSupplierInvoiceSurcharge.internalID.ToString(); }
                                // surchargeLineNumber comes from the counter. The surcharge tax
                                // section recomputes the same number, which links each ST row to
                                // its S row.
                                if (supplierInvoiceImportSurcharge.exportFieldMap.ContainsKey("surchargeLineNumber")) { supplierInvoiceLineSurchargeAsRow[positionSurcharge["surchargeLineNumber"]] = countLine.ToString(); }
                                // Add the supplierInvoice surcharge as a row.
                                dataTableSurcharge.Rows.Add(supplierInvoiceLineSurchargeAsRow);
                            }

                        }

                        // Get the header row, and get the rows to fill for the supplier invoice surcharge tax import.
                        //
                        if (supplierInvoiceImportSurchargeTax != null && supplierInvoiceImportSurchargeTax.adaptorDataSource != null && supplierInvoiceImportSurchargeTax.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
                        {
                            // The surcharge tax section runs when its mapping is a CSV source,
                            // independently of the surcharge section.
                            exportSettingsSurchargeTaxes = (AdaptorDataSourceCSV)supplierInvoiceImportSurchargeTax.adaptorDataSource;
                            sourceFileLocationSurchargeTax = CSVDataSource.folderLocation + supplierInvoiceImportSurchargeTax.sourceFileLocation.Replace("{#}", esRecordSupplierInvoice.internalID);

                            // If the surcharge tax file location is the same as the supplier invoice filename, then we are 
                            // using one single supplier invoice file for all this data,
                            // therefore the surcharge tax columns are added to the invoice table.
                            Dictionary<string, int> supplierInvoiceSurchargeTaxExportPosition = getDataMappingColumnNamePositions(supplierInvoiceImportSurchargeTax.exportFieldMap, 1);

                            // Same merge rule, based on the resolved surcharge tax path.
                            if (String.IsNullOrEmpty(supplierInvoiceImportSurchargeTax.sourceFileLocation) || sourceFileLocationSurchargeTax.ToUpper() == sourceFileLocation.ToUpper())
                            {
                                sourceFileLocationSurchargeTax = "";
                                dataTableSurchargeTax = dataTableDocument;
                                headerImportDocument = new string[supplierInvoiceSurchargeTaxExportPosition.Keys.Count + 1];

                                // Create the columns for the data in advance, so we don't have to refer to the column header names later,
                                // which might change.
                                for (int numberColumns = dataTableColumnMax + 1; numberColumns < supplierInvoiceSurchargeTaxExportPosition.Keys.Count + 2; numberColumns++)
                                {
                                    // This extends the invoice table for surcharge tax rows of
                                    // Keys.Count + 1 cells.
                                    dataTableSurchargeTax.Columns.Add(numberColumns.ToString(), typeof(System.String));
                                }
                                // Keep track of the number columns for header or footer insertion.
                                if (supplierInvoiceSurchargeTaxExportPosition.Keys.Count + 1 > dataTableColumnMax) dataTableColumnMax = supplierInvoiceSurchargeTaxExportPosition.Keys.Count + 1;
                            }
                            else
                            {
                                // For a separate surcharge tax file, one row-type column is added
                                // plus one per mapped field.
                                dataTableSurchargeTax.Columns.Add("0", typeof(System.String));
                                columnNumber = 1;
                                foreach (KeyValuePair<string, int> columnPosition in supplierInvoiceSurchargeTaxExportPosition)
                                {
                                    dataTableSurchargeTax.Columns.Add(columnNumber.ToString(), typeof(System.String));
                                    columnNumber++;
                                }
                            }

                            headerImportSurchargeTax = new string[supplierInvoiceImportSurchargeTax.exportFieldMap.Count() + 1];
                            // "HST" marks the surcharge tax header.
                            headerImportSurchargeTax[0] = "HST";
                            foreach (KeyValuePair<string, int> columnPosition in supplierInvoiceSurchargeTaxExportPosition)
                            {
                                headerImportSurchargeTax[columnPosition.Value] = supplierInvoiceImportSurchargeTax.getDataMappingSourceField(columnPosition.Key);
                            }
                            dataTableSurchargeTax.Rows.Add(headerImportSurchargeTax);

                            // Get the CSV export field to position mapping. Position will correspond to the position in the header line.
                            Dictionary<string, int> postionSurchargeTax = supplierInvoiceSurchargeTaxExportPosition;



                            // The counter walks the surcharges in the same order as the surcharge
                            // section, so surcharges without taxes still advance it. For example,
                            // if surcharge 1 has no taxes and surcharge 2 has one, a single ST row
                            // carries "2".
                            int countLine = 0;
                            // For each surcharge we will export each of its taxes.
                            foreach (ESDRecordInvoiceSurcharge esdRecordSupplierInvoiceSurcharge in esRecordSupplierInvoice.surcharges)
                            {
                                countLine++;

                                // Each tax on a surcharge becomes its own ST row.
                                foreach (ESDRecordInvoiceLineTax esdRecordSupplierInvoiceSurchargeTax in esdRecordSupplierInvoiceSurcharge.taxes)
                                {
                                    // Get the supplierInvoice surcharge tax as a row.
                                    string[] supplierInvoiceSurchargeTaxAsRow = new string[headerImportSurchargeTax.Length];
                                    // "ST" marks a surcharge tax row, sized to its header.
                                    supplierInvoiceSurchargeTaxAsRow[0] = "ST";

                                    if (supplierInvoiceImportSurchargeTax.exportFieldMap.ContainsKey("keyTaxcodeID") && esdRecordSupplierInvoiceSurchargeTax.keyTaxcodeID != null) { supplierInvoiceSurchargeTaxAsRow[postionSurchargeTax["keyTaxcodeID"]] = esdRecordSupplierInvoiceSurchargeTax.keyTaxcodeID.ToString(); }
                                    if (supplierInvoiceImportSurchargeTax.exportFieldMap.ContainsKey("taxcode") && esdRecordSupplierInvoiceSurchargeTax.taxcode != null) { supplierInvoiceSurchargeTaxAsRow[postionSurchargeTax["taxcode"]] = esdRecordSupplierInvoiceSurchargeTax.taxcode.ToString(); }
                                    if (supplierInvoiceImportSurchargeTax.exportFieldMap.ContainsKey("taxcodeLabel") && esdRecordSupplierInvoiceSurchargeTax.taxcodeLabel != null) { supplierInvoiceSurchargeTaxAsRow[postionSurchargeTax["taxcodeLabel"]] = esdRecordSupplierInvoiceSurchargeTax.taxcodeLabel.ToString(); }
                                    // taxRate uses "F4". For example, 12.5 becomes "12.5000".
                                    if (supplierInvoiceImportSurchargeTax.exportFieldMap.ContainsKey("taxRate")) { supplierInvoiceSurchargeTaxAsRow[postionSurchargeTax["taxRate"]] = esdRecordSupplierInvoiceSurchargeTax.taxRate.ToString("F4"); }
                                    if (supplierInvoiceImportSurchargeTax.exportFieldMap.ContainsKey("language") && esdRecordSupplierInvoiceSurchargeTax.language != null) { supplierInvoiceSurchargeTaxAsRow[postionSurchargeTax["language"]] = esdRecordSupplierInvoiceSurchargeTax.language.ToString(); }
                                    if (supplierInvoiceImportSurchargeTax.exportFieldMap.ContainsKey("quantity")) { supplierInvoiceSurchargeTaxAsRow[postionSurchargeTax["quantity"]] = esdRecordSupplierInvoiceSurchargeTax.quantity.ToString("F4"); }
                                    if (supplierInvoiceImportSurchargeTax.exportFieldMap.ContainsKey("priceTax")) { supplierInvoiceSurchargeTaxAsRow[postionSurchargeTax["priceTax"]] = esdRecordSupplierInvoiceSurchargeTax.priceTax.ToString("F4"); }
                                    if (supplierInvoiceImportSurchargeTax.exportFieldMap.ContainsKey("priceTotalTax")) { supplierInvoiceSurchargeTaxAsRow[postionSurchargeTax["priceTotalTax"]] = esdRecordSupplierInvoiceSurchargeTax.priceTotalTax.ToString("F4"); }
                                    if (supplierInvoiceImportSurchargeTax.exportFieldMap.ContainsKey("internalID") && esdRecordSupplierInvoiceSurchargeTax.internalID != null) { supplierInvoiceSurchargeTaxAsRow[postionSurchargeTax["internalID"]] = esdRecordSupplierInvoiceSurchargeTax.internalID.ToString(); }
                                    // This carries the parent surcharge's number from the counter
                                    // above.
                                    if (supplierInvoiceImportSurchargeTax.exportFieldMap.ContainsKey("surchargeLineNumber")) { supplierInvoiceSurchargeTaxAsRow[postionSurchargeTax["surchargeLineNumber"]] = countLine.ToString(); }
                                    // Add the surcharge tax as a row.
                                    dataTableSurchargeTax.Rows.Add(supplierInvoiceSurchargeTaxAsRow);
                                }
                            }

                        }

                        // Get the header row, and get the rows to fill for the supplier invoice line attribute profile import.
                        //
                        if (supplierInvoiceImportLineAttributeProfile != null && supplierInvoiceImportLineAttributeProfile.adaptorDataSource != null && supplierInvoiceImportLineAttributeProfile.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
                        {
                            // The attribute profile section runs when its mapping is a CSV source,
                            // and walks the invoice lines by itself.
                            exportSettingsLineAttributeProfiles = (AdaptorDataSourceCSV)supplierInvoiceImportLineAttributeProfile.adaptorDataSource;
                            sourceFileLocationAttributeProfile = CSVDataSource.folderLocation + supplierInvoiceImportLineAttributeProfile.sourceFileLocation.Replace("{#}", esRecordSupplierInvoice.internalID);

                            Dictionary<string, int> supplierInvoiceLineAttributeProfileExportPosition = getDataMappingColumnNamePositions(supplierInvoiceImportLineAttributeProfile.exportFieldMap, 1);

                            // Same merge rule, based on the resolved attribute profile path.
                            if (String.IsNullOrEmpty(supplierInvoiceImportLineAttributeProfile.sourceFileLocation) || sourceFileLocationAttributeProfile.ToUpper() == sourceFileLocation.ToUpper())
                            {
                                sourceFileLocationAttributeProfile = "";
                                dataTableAttributeProfile = dataTableDocument;
                                headerImportDocument = new string[supplierInvoiceLineAttributeProfileExportPosition.Keys.Count + 1];

                                // Create the columns for the data in advance, so we don't have to refer to the column header names later,
                                // which might change.
                                for (int numberColumns = dataTableColumnMax + 1; numberColumns < supplierInvoiceLineAttributeProfileExportPosition.Keys.Count + 2; numberColumns++)
                                {
                                    // This extends the invoice table for profile rows of
                                    // Keys.Count + 1 cells.
                                    dataTableAttributeProfile.Columns.Add(numberColumns.ToString(), typeof(System.String));
                                }
                                // Keep track of the number columns for header or footer insertion.
                                if (supplierInvoiceLineAttributeProfileExportPosition.Keys.Count + 2 > dataTableColumnMax) dataTableColumnMax = supplierInvoiceLineAttributeProfileExportPosition.Keys.Count + 1;
                            }
                            else
                            {
                                // For a separate profile file, one row-type column is added plus
                                // one per mapped profile field.
                                dataTableAttributeProfile.Columns.Add("0", typeof(System.String));
                                columnNumber = 1;
                                foreach (KeyValuePair<string, int> columnPosition in supplierInvoiceLineAttributeProfileExportPosition)
                                {
                                    dataTableAttributeProfile.Columns.Add(columnNumber.ToString(), typeof(System.String));
                                    columnNumber++;
                                }
                            }

                            headerImportAttributeProfile = new string[supplierInvoiceImportLineAttributeProfile.exportFieldMap.Count() + 1];
                            // "HLAP" marks the line attribute profile header.
                            headerImportAttributeProfile[0] = "HLAP";
                            foreach (KeyValuePair<string, int> columnPosition in supplierInvoiceLineAttributeProfileExportPosition)
                            {
                                headerImportAttributeProfile[columnPosition.Value] = supplierInvoiceImportLineAttributeProfile.getDataMappingSourceField(columnPosition.Key);
                            }
                            dataTableAttributeProfile.Rows.Add(headerImportAttributeProfile);

                            // Get the CSV export field to position mapping. Position will correspond to the position in the header line.
                            Dictionary<string, int> postionAttributeProfile = supplierInvoiceLineAttributeProfileExportPosition;

                            // Two counters run here. countLine follows the invoice line sequence
                            // used by L and T rows. countLineAttributeProfile numbers profiles
                            // across the whole invoice and is never reset per line.
                            int countLine = 0;
                            int countLineAttributeProfile = 0;
                            foreach (ESDRecordSupplierInvoiceLine supplierInvoiceLine in esRecordSupplierInvoice.lines)
                            {
                                countLine++;

                                // A line's attributes collection holds profiles, and each profile
                                // holds its attribute values.
                                foreach (ESDRecordInvoiceLineAttributeProfile supplierInvoiceLineAttributeProfile in supplierInvoiceLine.attributes)
                                {
                                    // Get the supplier invoice line attribute profile as a row.
                                    string[] supplierInvoiceLineAttributeProfileAsRow = new string[headerImportAttributeProfile.Length];
                                    supplierInvoiceLineAttributeProfileAsRow[0] = "LAP";
                                    countLineAttributeProfile++;

                                    if (supplierInvoiceImportLineAttributeProfile.exportFieldMap.ContainsKey("keyAttributeProfileID") && supplierInvoiceLineAttributeProfile.keyAttributeProfileID != null) { supplierInvoiceLineAttributeProfileAsRow[postionAttributeProfile["keyAttributeProfileID"]] = supplierInvoiceLineAttributeProfile.keyAttributeProfileID.ToString(); }
                                    if (supplierInvoiceImportLineAttributeProfile.exportFieldMap.ContainsKey("profileCode") && supplierInvoiceLineAttributeProfile.profileCode != null) { supplierInvoiceLineAttributeProfileAsRow[postionAttributeProfile["profileCode"]] = supplierInvoiceLineAttributeProfile.profileCode.ToString(); }
                                    if (supplierInvoiceImportLineAttributeProfile.exportFieldMap.ContainsKey("profileName") && supplierInvoiceLineAttributeProfile.profileName != null) { supplierInvoiceLineAttributeProfileAsRow[postionAttributeProfile["profileName"]] = supplierInvoiceLineAttributeProfile.profileName.ToString(); }
                                    if (supplierInvoiceImportLineAttributeProfile.exportFieldMap.ContainsKey("internalID") && supplierInvoiceLineAttributeProfile.internalID != null) { supplierInvoiceLineAttributeProfileAsRow[postionAttributeProfile["internalID"]] = supplierInvoiceLineAttributeProfile.internalID.ToString(); }
                                    if (supplierInvoiceImportLineAttributeProfile.exportFieldMap.ContainsKey("lineNumber")) { supplierInvoiceLineAttributeProfileAsRow[postionAttributeProfile["lineNumber"]] = countLine.ToString(); }
                                    // attributeProfileLineNumber is the invoice-wide profile
                                    // number. LA rows reproduce it so they can be linked back to
                                    // this row.
                                    if (supplierInvoiceImportLineAttributeProfile.exportFieldMap.ContainsKey("attributeProfileLineNumber")) { supplierInvoiceLineAttributeProfileAsRow[postionAttributeProfile["attributeProfileLineNumber"]] = countLineAttributeProfile.ToString(); }
                                    // Add the supplier invoice line attribute profile as a row.
                                    dataTableAttributeProfile.Rows.Add(supplierInvoiceLineAttributeProfileAsRow);
                                }
                            }

                        }

                        // Get the header row, and get the rows to fill for the supplier invoice line attribute import.
                        //
                        if (supplierInvoiceImportLineAttribute != null && supplierInvoiceImportLineAttribute.adaptorDataSource != null && supplierInvoiceImportLineAttribute.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
                        {
                            // The attribute section runs when its mapping is a CSV source,
                            // independently of the profile section.
                            exportSettingsLineAttributes = (AdaptorDataSourceCSV)supplierInvoiceImportLineAttribute.adaptorDataSource;
                            sourceFileLocationAttribute = CSVDataSource.folderLocation + supplierInvoiceImportLineAttribute.sourceFileLocation.Replace("{#}", esRecordSupplierInvoice.internalID);

                            Dictionary<string, int> supplierInvoiceLineAttributeExportPosition = getDataMappingColumnNamePositions(supplierInvoiceImportLineAttribute.exportFieldMap, 1);

                            // Same merge rule, based on the resolved attribute path.
                            if (String.IsNullOrEmpty(supplierInvoiceImportLineAttribute.sourceFileLocation) || sourceFileLocationAttribute.ToUpper() == sourceFileLocation.ToUpper())
                            {
                                sourceFileLocationAttribute = "";
                                dataTableAttribute = dataTableDocument;
                                headerImportDocument = new string[supplierInvoiceLineAttributeExportPosition.Keys.Count + 1];

                                // Create the columns for the data in advance, so we don't have to refer to the column header names later,
                                // which might change.
                                for (int numberColumns = dataTableColumnMax + 1; numberColumns < supplierInvoiceLineAttributeExportPosition.Keys.Count + 2; numberColumns++)
                                {
                                    // This extends the invoice table for attribute rows of
                                    // Keys.Count + 1 cells.
                                    dataTableAttribute.Columns.Add(numberColumns.ToString(), typeof(System.String));
                                }
                                // Keep track of the number columns for header or footer insertion.
                                if (supplierInvoiceLineAttributeExportPosition.Keys.Count + 2 > dataTableColumnMax) dataTableColumnMax = supplierInvoiceLineAttributeExportPosition.Keys.Count + 1;
                            }
                            else
                            {
                                // For a separate attribute file, one row-type column is added plus
                                // one per mapped attribute field.
                                dataTableAttribute.Columns.Add("0", typeof(System.String));
                                columnNumber = 1;
                                foreach (KeyValuePair<string, int> columnPosition in supplierInvoiceLineAttributeExportPosition)
                                {
                                    dataTableAttribute.Columns.Add(columnNumber.ToString(), typeof(System.String));
                                    columnNumber++;
                                }
                            }

                            headerImportAttribute = new string[supplierInvoiceImportLineAttribute.exportFieldMap.Count() + 1];
                            // "HLA" marks the line attribute header.
                            headerImportAttribute[0] = "HLA";
                            foreach (KeyValuePair<string, int> columnPosition in supplierInvoiceLineAttributeExportPosition)
                            {
                                headerImportAttribute[columnPosition.Value] = supplierInvoiceImportLineAttribute.getDataMappingSourceField(columnPosition.Key);
                            }
                            dataTableAttribute.Rows.Add(headerImportAttribute);

                            // Get the CSV export field to position mapping. Position will correspond to the position in the header line.
                            Dictionary<string, int> postionAttribute = supplierInvoiceLineAttributeExportPosition;

                            // Both counters are recomputed by walking the same nested loops as the
                            // profile section, so each LA row carries the same line and profile
                            // numbers as its parent LAP row.
                            int countLine = 0;
                            int countLineAttributeProfile = 0;
                            foreach (ESDRecordSupplierInvoiceLine supplierInvoiceLine in esRecordSupplierInvoice.lines)
                            {
                                countLine++;

                                foreach (ESDRecordInvoiceLineAttributeProfile supplierInvoiceLineAttributeProfile in supplierInvoiceLine.attributes)
                                {
                                    // The profile counter advances for every profile, even one
                                    // with no values, so the numbering stays in step with the LAP
                                    // rows.
                                    countLineAttributeProfile++;

                                    // Each value inside a profile becomes one LA row.
                                    foreach (ESDRecordInvoiceLineAttribute supplierInvoiceLineAttribute in supplierInvoiceLineAttributeProfile.values)
                                    {
                                        // Get the supplierInvoice line attribute as a row.
                                        string[] supplierInvoiceLineAttributeAsRow = new string[headerImportAttribute.Length];
                                        // "LA" marks a line attribute row, sized to the attribute
                                        // header.
                                        supplierInvoiceLineAttributeAsRow[0] = "LA";

                                        if (supplierInvoiceImportLineAttribute.exportFieldMap.ContainsKey("keyAttributeID") && supplierInvoiceLineAttribute.keyAttributeID != null) { supplierInvoiceLineAttributeAsRow[postionAttribute["keyAttributeID"]] = supplierInvoiceLineAttribute.keyAttributeID.ToString(); }
                                        if (supplierInvoiceImportLineAttribute.exportFieldMap.ContainsKey("attributeCode") && supplierInvoiceLineAttribute.attributeCode != null) { supplierInvoiceLineAttributeAsRow[postionAttribute["attributeCode"]] = supplierInvoiceLineAttribute.attributeCode.ToString(); }
                                        if (supplierInvoiceImportLineAttribute.exportFieldMap.ContainsKey("attributeName") && supplierInvoiceLineAttribute.attributeName != null) { supplierInvoiceLineAttributeAsRow[postionAttribute["attributeName"]] = supplierInvoiceLineAttribute.attributeName.ToString(); }
                                        if (supplierInvoiceImportLineAttribute.exportFieldMap.ContainsKey("attributeValue") && supplierInvoiceLineAttribute.attributeValue != null) { supplierInvoiceLineAttributeAsRow[postionAttribute["attributeValue"]] = supplierInvoiceLineAttribute.attributeValue.ToString(); }
                                        if (supplierInvoiceImportLineAttribute.exportFieldMap.ContainsKey("internalID") && supplierInvoiceLineAttribute.internalID != null) { supplierInvoiceLineAttributeAsRow[postionAttribute["internalID"]] = supplierInvoiceLineAttribute.internalID.ToString(); }
                                        // lineNumber matches the L or T row of the line that owns
                                        // the profile.
                                        if (supplierInvoiceImportLineAttribute.exportFieldMap.ContainsKey("lineNumber")) { supplierInvoiceLineAttributeAsRow[postionAttribute["lineNumber"]] = countLine.ToString(); }
                                        // This links the attribute to its profile's invoice-wide
                                        // number. For example, the third profile's values all
                                        // carry "3".
                                        if (supplierInvoiceImportLineAttribute.exportFieldMap.ContainsKey("attributeProfileLineNumber")) { supplierInvoiceLineAttributeAsRow[postionAttribute["attributeProfileLineNumber"]] = countLineAttributeProfile.ToString(); }
                                        // Add the line attribute as a row.
                                        dataTableAttribute.Rows.Add(supplierInvoiceLineAttributeAsRow);
                                    }
                                }
                            }
                        }

                        // Export the supplier invoices
                        //
                        string[] footerForImport = new string[dataTableColumnMax];
                        // The same result variable is reassigned by each write. Because later
                        // writes are skipped once one fails, it ends up holding the result of the
                        // last write that was attempted.
                        WebResult writeFileResult;

                        // Builds the content message naming the resolved invoice file path. It
                        // runs before the invoice file write.
                        Adaptor.setDataImportMessage(
                                    adaptor.CONNECTOR_INTERNAL_NAME,
                                    adaptor.CONNECTOR_EXTERNAL_NAME,
                                    "Supplier Invoice",
                                    WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT,
                                    "Supplier Invoice File: " + sourceFileLocation,
                                    DATA_SOURCE_INTERNAL_NAME);

                        // Write the data into a file.
                        writeFileResult = UtilsDataWriterTextFile.writeTextFile(sourceFileLocation, replaceControlChars(CSVDataSource.dataRowDelimiter), replaceControlChars(CSVDataSource.dataFieldDelimiter), replaceControlChars(CSVDataSource.dataFieldEnclosingCharacter), replaceControlChars(CSVDataSource.dataFieldEscapingCharacter), false, footerForImport, dataTableDocument);

                        // The invoice file has just been written from dataTableDocument, with the
                        // invoice data source's delimiters passed through replaceControlChars. Any
                        // merged parts went out in that same file. footerForImport is an array of
                        // dataTableColumnMax null entries, passed in the slot where each part
                        // write passes its header array.
                        bool exportSucess = true;
                        // If the invoice file failed, the flag is cleared so none of the part
                        // files below are attempted.
                        if (writeFileResult.resultStatus != WebResultConstants.RESULT_SUCCESS)
                        {
                            exportSucess = false;
                            // The failure message carries the writer's own message text.
                            eSDImportResult.message = Adaptor.setDataImportMessage(
                                        adaptor.CONNECTOR_INTERNAL_NAME,
                                        adaptor.CONNECTOR_EXTERNAL_NAME,
                                        "Supplier Invoice",
                                        WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_REQUEST_FAIL,
                                        writeFileResult.message,
                                        DATA_SOURCE_INTERNAL_NAME);
                            // This records the failure status now. The final else block sets the
                            // same status again.
                            eSDImportResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }

                        // Write the data into a file.
                        if (exportSucess && !String.IsNullOrEmpty(sourceFileLocationLine) && exportSettingsLines != null)
                        {
                            // A separate line file is written only after the invoice file
                            // succeeded, and only when the line path survived the merge check and
                            // line settings exist.
                            Adaptor.setDataImportMessage(
                                        adaptor.CONNECTOR_INTERNAL_NAME,
                                        adaptor.CONNECTOR_EXTERNAL_NAME,
                                        "Supplier Invoice",
                                        WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT,
                                        "Supplier Invoice Line File: " + sourceFileLocationLine,
                                        DATA_SOURCE_INTERNAL_NAME);

                            // The line file uses the line data source's delimiters and the invoice
                            // folder. headerImportLine is passed as the header argument, and the
                            // line table also holds that header as its first row.
                            writeFileResult = UtilsDataWriterTextFile.writeTextFile(sourceFileLocationLine, replaceControlChars(exportSettingsLines.dataRowDelimiter), replaceControlChars(exportSettingsLines.dataFieldDelimiter), replaceControlChars(exportSettingsLines.dataFieldEnclosingCharacter), replaceControlChars(exportSettingsLines.dataFieldEscapingCharacter), false, headerImportLine, dataTableLine);
                            // A failed line write clears the flag, so every later part write is
                            // skipped. Files already written earlier are not removed by this
                            // method.
                            if (writeFileResult.resultStatus != WebResultConstants.RESULT_SUCCESS)
                            {
                                exportSucess = false;
                            }
                        }

                        // Write the data into a file.
                        if (exportSucess && !String.IsNullOrEmpty(sourceFileLocationText) && exportSettingsText != null)
                        {
                            // The text-line file is attempted only while every earlier write has
                            // succeeded and text lines were not merged.
                            Adaptor.setDataImportMessage(
                                        adaptor.CONNECTOR_INTERNAL_NAME,
                                        adaptor.CONNECTOR_EXTERNAL_NAME,
                                        "Supplier Invoice",
                                        WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT,
                                        "Supplier Invoice Text Line File: " + sourceFileLocationText,
                                        DATA_SOURCE_INTERNAL_NAME);

                            // The text rows are written with the text data source's delimiters and
                            // the text header array.
                            writeFileResult = UtilsDataWriterTextFile.writeTextFile(sourceFileLocationText, replaceControlChars(exportSettingsText.dataRowDelimiter), replaceControlChars(exportSettingsText.dataFieldDelimiter), replaceControlChars(exportSettingsText.dataFieldEnclosingCharacter), replaceControlChars(exportSettingsText.dataFieldEscapingCharacter), false, headerImportText, dataTableText);
                            // A failure here stops the tax, payment, surcharge and attribute
                            // writes that follow.
                            if (writeFileResult.resultStatus != WebResultConstants.RESULT_SUCCESS)
                            {
                                exportSucess = false;
                            }
                        }

                        // Write the data into a file.
                        if (exportSucess && !String.IsNullOrEmpty(sourceFileLocationTax) && exportSettingsTaxes != null)
                        {
                            // The line tax file comes next in the fixed write order, under the
                            // same conditions as the earlier parts.
                            Adaptor.setDataImportMessage(
                                        adaptor.CONNECTOR_INTERNAL_NAME,
                                        adaptor.CONNECTOR_EXTERNAL_NAME,
                                        "Supplier Invoice",
                                        WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT,
                                        "Supplier Invoice Line Tax File: " + sourceFileLocationTax,
                                        DATA_SOURCE_INTERNAL_NAME);

                            // The line tax file uses the tax data source's delimiters, with
                            // headerImportTax as the header argument.
                            writeFileResult = UtilsDataWriterTextFile.writeTextFile(sourceFileLocationTax, replaceControlChars(exportSettingsTaxes.dataRowDelimiter), replaceControlChars(exportSettingsTaxes.dataFieldDelimiter), replaceControlChars(exportSettingsTaxes.dataFieldEnclosingCharacter), replaceControlChars(exportSettingsTaxes.dataFieldEscapingCharacter), false, headerImportTax, dataTableTax);
                            // A failure here stops the later writes and leaves this result as the
                            // one reported.
                            if (writeFileResult.resultStatus != WebResultConstants.RESULT_SUCCESS)
                            {
                                exportSucess = false;
                            }
                        }

                        // Write the data into a file.
                        if (exportSucess && !String.IsNullOrEmpty(sourceFileLocationPayment) && exportSettingsPayments != null)
                        {
                            // The payment file is attempted only while all earlier writes have
                            // succeeded and payments were not merged.
                            Adaptor.setDataImportMessage(
                                        adaptor.CONNECTOR_INTERNAL_NAME,
                                        adaptor.CONNECTOR_EXTERNAL_NAME,
                                        "Supplier Invoice",
                                        WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT,
                                        "Supplier Invoice Payment File: " + sourceFileLocationPayment,
                                        DATA_SOURCE_INTERNAL_NAME);

                            // The payment file uses the payment data source's delimiters and the
                            // payment header.
                            writeFileResult = UtilsDataWriterTextFile.writeTextFile(sourceFileLocationPayment, replaceControlChars(exportSettingsPayments.dataRowDelimiter), replaceControlChars(exportSettingsPayments.dataFieldDelimiter), replaceControlChars(exportSettingsPayments.dataFieldEnclosingCharacter), replaceControlChars(exportSettingsPayments.dataFieldEscapingCharacter), false, headerImportPayment, dataTablePayment);
                            // A failure here stops the remaining surcharge and attribute writes.
                            if (writeFileResult.resultStatus != WebResultConstants.RESULT_SUCCESS)
                            {
                                exportSucess = false;
                            }
                        }

                        // Write the data into a file.
                        if (exportSucess && !String.IsNullOrEmpty(sourceFileLocationSurcharge) && exportSettingsSurcharges != null)
                        {
                            // The surcharge file comes next, under the same success, path and
                            // settings conditions.
                            Adaptor.setDataImportMessage(
                                        adaptor.CONNECTOR_INTERNAL_NAME,
                                        adaptor.CONNECTOR_EXTERNAL_NAME,
                                        "Supplier Invoice",
                                        WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT,
                                        "Supplier Invoice Surcharge File: " + sourceFileLocationSurcharge,
                                        DATA_SOURCE_INTERNAL_NAME);

                            // The surcharge file uses the surcharge data source's delimiters and
                            // the surcharge header.
                            writeFileResult = UtilsDataWriterTextFile.writeTextFile(sourceFileLocationSurcharge, replaceControlChars(exportSettingsSurcharges.dataRowDelimiter), replaceControlChars(exportSettingsSurcharges.dataFieldDelimiter), replaceControlChars(exportSettingsSurcharges.dataFieldEnclosingCharacter), replaceControlChars(exportSettingsSurcharges.dataFieldEscapingCharacter), false, headerImportSurcharge, dataTableSurcharge);
                            // A failure here stops the surcharge tax and attribute writes.
                            if (writeFileResult.resultStatus != WebResultConstants.RESULT_SUCCESS)
                            {
                                exportSucess = false;
                            }
                        }

                        // Write the data into a file.
                        if (exportSucess && !String.IsNullOrEmpty(sourceFileLocationSurchargeTax) && exportSettingsSurchargeTaxes != null)
                        {
                            // The surcharge tax file is attempted only when its path is separate
                            // and all earlier writes succeeded.
                            Adaptor.setDataImportMessage(
                                        adaptor.CONNECTOR_INTERNAL_NAME,
                                        adaptor.CONNECTOR_EXTERNAL_NAME,
                                        "Supplier Invoice",
                                        WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT,
                                        "Supplier Invoice Surcharge Tax File: " + sourceFileLocationSurchargeTax,
                                        DATA_SOURCE_INTERNAL_NAME);

                            // The surcharge tax file uses the surcharge tax data source's
                            // delimiters and its header.
                            writeFileResult = UtilsDataWriterTextFile.writeTextFile(sourceFileLocationSurchargeTax, replaceControlChars(exportSettingsSurchargeTaxes.dataRowDelimiter), replaceControlChars(exportSettingsSurchargeTaxes.dataFieldDelimiter), replaceControlChars(exportSettingsSurchargeTaxes.dataFieldEnclosingCharacter), replaceControlChars(exportSettingsSurchargeTaxes.dataFieldEscapingCharacter), false, headerImportSurchargeTax, dataTableSurchargeTax);
                            // A failure here stops the two attribute writes.
                            if (writeFileResult.resultStatus != WebResultConstants.RESULT_SUCCESS)
                            {
                                exportSucess = false;
                            }
                        }

                        // Write the data into a file.
                        if (exportSucess && !String.IsNullOrEmpty(sourceFileLocationAttributeProfile) && exportSettingsLineAttributeProfiles != null)
                        {
                            // The attribute profile file is attempted only when its path is
                            // separate and all earlier writes succeeded.
                            Adaptor.setDataImportMessage(
                                        adaptor.CONNECTOR_INTERNAL_NAME,
                                        adaptor.CONNECTOR_EXTERNAL_NAME,
                                        "Supplier Invoice",
                                        WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT,
                                        "Supplier Invoice Line Attribute Profiles File: " + sourceFileLocationAttributeProfile,
                                        DATA_SOURCE_INTERNAL_NAME);

                            // The profile file uses the profile data source's delimiters and the
                            // HLAP header array.
                            writeFileResult = UtilsDataWriterTextFile.writeTextFile(sourceFileLocationAttributeProfile, replaceControlChars(exportSettingsLineAttributeProfiles.dataRowDelimiter), replaceControlChars(exportSettingsLineAttributeProfiles.dataFieldDelimiter), replaceControlChars(exportSettingsLineAttributeProfiles.dataFieldEnclosingCharacter), replaceControlChars(exportSettingsLineAttributeProfiles.dataFieldEscapingCharacter), false, headerImportAttributeProfile, dataTableAttributeProfile);
                            // A failure here stops the attribute write.
                            if (writeFileResult.resultStatus != WebResultConstants.RESULT_SUCCESS)
                            {
                                exportSucess = false;
                            }
                        }

                        // Write the data into a file.
                        if (exportSucess && !String.IsNullOrEmpty(sourceFileLocationAttribute) && exportSettingsLineAttributes != null)
                        {
                            // The attribute file is the last write in the order. Its log text
                            // reuses the profile wording, while the path shown is the attribute
                            // file's path.
                            Adaptor.setDataImportMessage(
                                        adaptor.CONNECTOR_INTERNAL_NAME,
                                        adaptor.CONNECTOR_EXTERNAL_NAME,
                                        "Supplier Invoice",
                                        WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT,
                                        "Supplier Invoice Line Attribute Profiles File: " + sourceFileLocationAttribute,
                                        DATA_SOURCE_INTERNAL_NAME);

                            // The attribute file uses the attribute data source's delimiters and
                            // the HLA header array.
                            writeFileResult = UtilsDataWriterTextFile.writeTextFile(sourceFileLocationAttribute, replaceControlChars(exportSettingsLineAttributes.dataRowDelimiter), replaceControlChars(exportSettingsLineAttributes.dataFieldDelimiter), replaceControlChars(exportSettingsLineAttributes.dataFieldEnclosingCharacter), replaceControlChars(exportSettingsLineAttributes.dataFieldEscapingCharacter), false, headerImportAttribute, dataTableAttribute);
                            // This is the last flag check. A failure here is reported in the block
                            // below.
                            if (writeFileResult.resultStatus != WebResultConstants.RESULT_SUCCESS)
                            {
                                exportSucess = false;
                            }
                        }

                        // The flag is still true only if every write that was attempted succeeded.
                        // Parts that were merged or not mapped were never attempted, so they
                        // cannot clear it.
                        if (exportSucess)
                        {

                            // The success message passes the literal code 101 and the invoice file
                            // path. The success status itself is applied later, through
                            // csvExtractionComplete.
                            eSDImportResult.message = Adaptor.setDataImportMessage(
                                        adaptor.CONNECTOR_INTERNAL_NAME,
                                        adaptor.CONNECTOR_EXTERNAL_NAME,
                                        "Supplier Invoice",
                                        101,
                                        sourceFileLocation,
                                        DATA_SOURCE_INTERNAL_NAME);

                            // This is the only place the completion flag is set.
                            csvExtractionComplete = true;
                        }
                        else
                        {
                            // The failure message uses the message of the write that failed, since
                            // no later write ran. For example, if the invoice file succeeds and
                            // the line file fails, the line writer's message is reported.
                            eSDImportResult.message = Adaptor.setDataImportMessage(
                                        adaptor.CONNECTOR_INTERNAL_NAME,
                                        adaptor.CONNECTOR_EXTERNAL_NAME,
                                        "Supplier Invoice",
                                        WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_REQUEST_FAIL,
                                        writeFileResult.message,
                                        DATA_SOURCE_INTERNAL_NAME);

                            // This status stays in place, because csvExtractionComplete remains
                            // false.
                            eSDImportResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                        }

                    }
                    catch (Exception e)
                    {
                        // The exception message is reported as a processing failure. Files written
                        // before the exception are not removed here.
                        eSDImportResult.message = Adaptor.setDataImportMessage(
                                    adaptor.CONNECTOR_INTERNAL_NAME,
                                    adaptor.CONNECTOR_EXTERNAL_NAME,
                                    "Supplier Invoice",
                                    WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_REQUEST_FAIL,
                                    e.Message,
                                    DATA_SOURCE_INTERNAL_NAME);
                        eSDImportResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                }
                else
                {
                    // A missing folder is reported with the literal code 102. The message joins
                    // the folder with the raw mapped path, before any {#} substitution.
                    eSDImportResult.message = Adaptor.setDataImportMessage(
                                        adaptor.CONNECTOR_INTERNAL_NAME,
                                        adaptor.CONNECTOR_EXTERNAL_NAME,
                                        "Supplier Invoice",
                                        102,
                                        "The CSV folder directory could not be found, directory: " + CSVDataSource.folderLocation + supplierInvoiceImport.sourceFileLocation,
                                        DATA_SOURCE_INTERNAL_NAME);

                    // A missing folder is treated as a configuration problem, not as a data source
                    // processing error.
                    eSDImportResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                }
            }
            catch (Exception e)
            {
                // The outer catch reports exceptions raised outside the inner try, such as an
                // invalid data source cast, using the literal code 102.
                eSDImportResult.message = Adaptor.setDataImportMessage(
                                        adaptor.CONNECTOR_INTERNAL_NAME,
                                        adaptor.CONNECTOR_EXTERNAL_NAME,
                                        "Supplier Invoice",
                                        102,
                                        e.Message,
                                        DATA_SOURCE_INTERNAL_NAME);
                // This uses the same configuration status as the missing-folder branch.
                eSDImportResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;

            }

            // The success status is set only here, so no earlier branch can report success unless
            // every attempted write succeeded.
            if (csvExtractionComplete)
            {
                eSDImportResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            // The returned document carries the status and message set by whichever branch ran.
            // The invoice record passed in is only read, never changed.
            return eSDImportResult;
        }
    }
}
