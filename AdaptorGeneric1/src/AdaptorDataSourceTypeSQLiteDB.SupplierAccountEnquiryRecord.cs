/*
 * Fetches one purchase order, with its lines, for a supplier account enquiry when the record type
 * is "ORDER_PURCHASE". The header record comes from getSupplierAccountEnquiryRecords, filtered by
 * the requested record ID. The lines come from a second query that the lines mapping builds and
 * runs against its own SQLite file. Each line row is copied field by field through the lines
 * export field map. A text line can be folded into the header's comment instead of being kept as a
 * line. The result document starts as an unknown error and becomes a success only after the line
 * query has been read without an exception.
 */
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Web;
using System.Windows.Forms;

namespace AdaptorGeneric1 {
    // SQLite Database - allows for the extraction of data within a SQLite database file. 
    internal partial class AdaptorDataSourceTypeSQLiteDB {

        // SUPPLIER ACCOUNT ENQUIRY - get record
        public static ESDocumentSupplierAccountEnquiry getSupplierAccountEnquiryRecord(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, AdaptorDataMapping dataLinesExport, String keySupplierAccountID, String recordType,
                                                                                       String keyRecordID, String supplierAccountEnquiryPOSetTextLinesInInstructions) {
            // The document starts as RESULT_ERROR_UNKNOWN with message code 5, and it is returned
            // like that when recordType is anything other than "ORDER_PURCHASE", because nothing
            // below changes it in that case.
            ESDocumentSupplierAccountEnquiry eSDocumentSupplierAccountEnquiry = new ESDocumentSupplierAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN,
                                                                                                                     Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 5, ""));

            // Set to true in only one place, after the line reader has been read to the end; the
            // final block that marks the document a success depends on it.
            bool results = false;

            Dictionary<String, String> dataConfig = new Dictionary<String, String>();
            Dictionary<String, int> messages = new Dictionary<string, int>();
            List<ESDRecordSupplierAccountEnquiryOrderPurchase> dsOrderPurchaseRecords = null;
            ESDRecordSupplierAccountEnquiryOrderPurchase dsOrderPurchaseRecord = null;
            List<ESDRecordSupplierAccountEnquiryOrderPurchaseLine> dsOrderPurchaseLines = null;
            ESDRecordSupplierAccountEnquiryOrderPurchaseLine dsOrderPurchaseLine = null;
            DateTime dateRef = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            try {

                if (recordType == "ORDER_PURCHASE") {
                    // get the parent records
                    ESDocumentSupplierAccountEnquiry getPurchaseOrderRecords = getSupplierAccountEnquiryRecords(adaptor, dataExport, keySupplierAccountID, recordType, 0, 0, 0, 0, "false", "", HttpUtility.UrlEncode(keyRecordID), "", "", "");
                    // The line query runs only if the header lookup succeeded, found at least one
                    // record, and the lines mapping is backed by SQLite; otherwise the header
                    // lookup's own document is returned unchanged at the else branch.
                    if (getPurchaseOrderRecords.resultStatus == WebResultConstants.RESULT_SUCCESS && getPurchaseOrderRecords.orderPurchaseRecords.Length >= 1 &&
                       dataLinesExport.adaptorDataSource != null && dataLinesExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3) {

                        dsOrderPurchaseRecords = new List<ESDRecordSupplierAccountEnquiryOrderPurchase>();
                        dsOrderPurchaseLines = new List<ESDRecordSupplierAccountEnquiryOrderPurchaseLine>();
                        // Only the first header record is used, even if the lookup returned
                        // several. This same object is later given its lines and its merged
                        // comment.
                        dsOrderPurchaseRecord = getPurchaseOrderRecords.orderPurchaseRecords[0];
                        dsOrderPurchaseRecords.Add(dsOrderPurchaseRecord);
                        // The condition starts with AND, so the built query must already hold a
                        // condition ahead of where {whereClause} is placed. The column name comes
                        // from the lines mapping's source field, not its alias.
                        String sqlWhereClause = " AND " + dataLinesExport.getDataMappingSourceField("keyOrderPurchaseID") + " = @keyOrderPurchaseID";

                        // determine if the keyOrderPurchaseID field is a number, to pass it either as a number or as text
                        Boolean isNumeric = isDataMappingFieldANumber(dataLinesExport.exportFieldMap, "keyOrderPurchaseID", true);

                        long keyOrderPurchaseIDIntValue = 0;
                        object keyOrderPurchaseIDValue;
                        // The ID is bound as a number only if the mapping marks the field numeric
                        // and the text parses as a long. For example, "1024" becomes 1024L, while
                        // "PO-1024" stays a string even for a numeric field.
                        if (isNumeric == true && Int64.TryParse(keyRecordID, out keyOrderPurchaseIDIntValue) == true) {
                            keyOrderPurchaseIDValue = keyOrderPurchaseIDIntValue;
                        } else {
                            keyOrderPurchaseIDValue = keyRecordID;
                        }

                        // determine if the keySupplierAccountID field is a number, to pass it either as a number or as text
                        isNumeric = isDataMappingFieldANumber(dataExport.exportFieldMap, "keySupplierAccountID", true);

                        long keySupplierAccountIDIntValue = 0;
                        object keySupplierAccountIDValue;
                        // This is the same test as above with the branches inverted: the account
                        // ID stays text unless the field is numeric and the value parses as a
                        // long.
                        if (isNumeric == false || Int64.TryParse(keySupplierAccountID, out keySupplierAccountIDIntValue) == false) {
                            keySupplierAccountIDValue = keySupplierAccountID;
                        } else {
                            keySupplierAccountIDValue = keySupplierAccountIDIntValue;
                        }

                        // build the SQL from the mapping definitions and the records that have already been extracted. This is to optimise performance
                        String mappingTableSql = dataLinesExport.builtDataQuery.Replace("{recordType}", recordType).Replace("'{keyRecordID}'", "@keyRecordID").Replace("{keyRecordID}", "@keyRecordID").
                                                                                Replace("{whereClause}", sqlWhereClause).Replace("{keySupplierAccountID}", "@keySupplierAccountID");

                        // setup the database connection
                        AdaptorDataSourceSQLiteDB adaptorDataSource = (AdaptorDataSourceSQLiteDB)dataLinesExport.adaptorDataSource;
                        // The connection is opened outside the inner try, so an error opening the
                        // file goes to the outer catch and is reported as a configuration error,
                        // not a processing error.
                        SQLiteConnection dbConnection = new SQLiteConnection(getDatabaseConnectionString(adaptorDataSource.dataSourceFilePath));
                        SQLiteCommand dbCommand = new SQLiteCommand(mappingTableSql, dbConnection);

                        // open the SQLite Database Connectection
                        dbConnection.Open();
                        try {

                            // create the select command
                            SQLiteCommand selectCommand = new SQLiteCommand(mappingTableSql, dbConnection);
                            // All three parameters are bound whether or not the built SQL refers
                            // to them. @keyRecordID is always bound as the raw string, even when
                            // @keyOrderPurchaseID is bound as a long.
                            selectCommand.Parameters.AddWithValue("@keyOrderPurchaseID", keyOrderPurchaseIDValue);
                            selectCommand.Parameters.AddWithValue("@keySupplierAccountID", keySupplierAccountIDValue);
                            selectCommand.Parameters.AddWithValue("@keyRecordID", keyRecordID);

                            // CREATE THE DATA SET
                            SQLiteDataReader dataRecords = selectCommand.ExecuteReader();

                            // When no rows come back, the loop is skipped and the header still
                            // gets an empty lines array and a successful result.
                            while (dataRecords.Read()) {
                                dsOrderPurchaseLine = new ESDRecordSupplierAccountEnquiryOrderPurchaseLine();

                                // generate the record
                                if (dataLinesExport.exportFieldMap.ContainsKey("keyOrderPurchaseLineID") && dataRecords[dataLinesExport.getDataMappingFieldAlias("keyOrderPurchaseLineID")] != System.DBNull.Value)
                                    dsOrderPurchaseLine.keyOrderPurchaseLineID = dataRecords[dataLinesExport.getDataMappingFieldAlias("keyOrderPurchaseLineID")].ToString();
                                if (dataLinesExport.exportFieldMap.ContainsKey("description") && dataRecords[dataLinesExport.getDataMappingFieldAlias("description")] != System.DBNull.Value)
                                    dsOrderPurchaseLine.description = dataRecords[dataLinesExport.getDataMappingFieldAlias("description")].ToString();
                                if (dataLinesExport.exportFieldMap.ContainsKey("currencyCode") && dataRecords[dataLinesExport.getDataMappingFieldAlias("currencyCode")] != System.DBNull.Value)
                                    dsOrderPurchaseLine.currencyCode = dataRecords[dataLinesExport.getDataMappingFieldAlias("currencyCode")].ToString();
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineItemCode") && dataRecords[dataLinesExport.getDataMappingFieldAlias("lineItemCode")] != System.DBNull.Value)
                                    dsOrderPurchaseLine.lineItemCode = dataRecords[dataLinesExport.getDataMappingFieldAlias("lineItemCode")].ToString();
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineItemID") && dataRecords[dataLinesExport.getDataMappingFieldAlias("lineItemID")] != System.DBNull.Value)
                                    dsOrderPurchaseLine.lineItemID = dataRecords[dataLinesExport.getDataMappingFieldAlias("lineItemID")].ToString();
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineType") && dataRecords[dataLinesExport.getDataMappingFieldAlias("lineType")] != System.DBNull.Value)
                                    dsOrderPurchaseLine.lineType = dataRecords[dataLinesExport.getDataMappingFieldAlias("lineType")].ToString();
                                if (dataLinesExport.exportFieldMap.ContainsKey("locationCode") && dataRecords[dataLinesExport.getDataMappingFieldAlias("locationCode")] != System.DBNull.Value)
                                    dsOrderPurchaseLine.locationCode = dataRecords[dataLinesExport.getDataMappingFieldAlias("locationCode")].ToString();
                                if (dataLinesExport.exportFieldMap.ContainsKey("keyLocationID") && dataRecords[dataLinesExport.getDataMappingFieldAlias("keyLocationID")] != System.DBNull.Value)
                                    dsOrderPurchaseLine.keyLocationID = dataRecords[dataLinesExport.getDataMappingFieldAlias("keyLocationID")].ToString();
                                // Quantity and price fields go through Convert.ToDecimal. Column
                                // text that cannot be converted throws, which ends the whole read
                                // with a data source processing error.
                                if (dataLinesExport.exportFieldMap.ContainsKey("quantityBackordered") && dataRecords[dataLinesExport.getDataMappingFieldAlias("quantityBackordered")] != System.DBNull.Value)
                                    dsOrderPurchaseLine.quantityBackordered = Convert.ToDecimal(dataRecords[dataLinesExport.getDataMappingFieldAlias("quantityBackordered")]);
                                if (dataLinesExport.exportFieldMap.ContainsKey("quantityDelivered") && dataRecords[dataLinesExport.getDataMappingFieldAlias("quantityDelivered")] != System.DBNull.Value)
                                    dsOrderPurchaseLine.quantityDelivered = Convert.ToDecimal(dataRecords[dataLinesExport.getDataMappingFieldAlias("quantityDelivered")]);
                                if (dataLinesExport.exportFieldMap.ContainsKey("quantityOrdered") && dataRecords[dataLinesExport.getDataMappingFieldAlias("quantityOrdered")] != System.DBNull.Value)
                                    dsOrderPurchaseLine.quantityOrdered = Convert.ToDecimal(dataRecords[dataLinesExport.getDataMappingFieldAlias("quantityOrdered")]);
                                if (dataLinesExport.exportFieldMap.ContainsKey("taxCode") && dataRecords[dataLinesExport.getDataMappingFieldAlias("taxCode")] != System.DBNull.Value)
                                    dsOrderPurchaseLine.taxCode = dataRecords[dataLinesExport.getDataMappingFieldAlias("taxCode")].ToString();
                                if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceExTax") && dataRecords[dataLinesExport.getDataMappingFieldAlias("totalPriceExTax")] != System.DBNull.Value)
                                    dsOrderPurchaseLine.totalPriceExTax = Convert.ToDecimal(dataRecords[dataLinesExport.getDataMappingFieldAlias("totalPriceExTax")]);
                                if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceIncTax") && dataRecords[dataLinesExport.getDataMappingFieldAlias("totalPriceIncTax")] != System.DBNull.Value)
                                    dsOrderPurchaseLine.totalPriceIncTax = Convert.ToDecimal(dataRecords[dataLinesExport.getDataMappingFieldAlias("totalPriceIncTax")]);
                                if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceTax") && dataRecords[dataLinesExport.getDataMappingFieldAlias("totalPriceTax")] != System.DBNull.Value)
                                    dsOrderPurchaseLine.totalPriceTax = Convert.ToDecimal(dataRecords[dataLinesExport.getDataMappingFieldAlias("totalPriceTax")]);
                                if (dataLinesExport.exportFieldMap.ContainsKey("unit") && dataRecords[dataLinesExport.getDataMappingFieldAlias("unit")] != System.DBNull.Value)
                                    dsOrderPurchaseLine.unit = dataRecords[dataLinesExport.getDataMappingFieldAlias("unit")].ToString();
                                if (dataLinesExport.exportFieldMap.ContainsKey("priceExTax") && dataRecords[dataLinesExport.getDataMappingFieldAlias("priceExTax")] != System.DBNull.Value)
                                    dsOrderPurchaseLine.priceExTax = Convert.ToDecimal(dataRecords[dataLinesExport.getDataMappingFieldAlias("priceExTax")]);
                                if (dataLinesExport.exportFieldMap.ContainsKey("priceIncTax") && dataRecords[dataLinesExport.getDataMappingFieldAlias("priceIncTax")] != System.DBNull.Value)
                                    dsOrderPurchaseLine.priceIncTax = Convert.ToDecimal(dataRecords[dataLinesExport.getDataMappingFieldAlias("priceIncTax")]);
                                if (dataLinesExport.exportFieldMap.ContainsKey("priceTax") && dataRecords[dataLinesExport.getDataMappingFieldAlias("priceTax")] != System.DBNull.Value)
                                    dsOrderPurchaseLine.priceTax = Convert.ToDecimal(dataRecords[dataLinesExport.getDataMappingFieldAlias("priceTax")]);
                                if (dataLinesExport.exportFieldMap.ContainsKey("language") && dataRecords[dataLinesExport.getDataMappingFieldAlias("language")] != System.DBNull.Value)
                                    dsOrderPurchaseLine.language = dataRecords[dataLinesExport.getDataMappingFieldAlias("language")].ToString();
                                if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineCode") && dataRecords[dataLinesExport.getDataMappingFieldAlias("referenceLineCode")] != System.DBNull.Value)
                                    dsOrderPurchaseLine.referenceLineCode = dataRecords[dataLinesExport.getDataMappingFieldAlias("referenceLineCode")].ToString();
                                if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineItemCode") && dataRecords[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")] != System.DBNull.Value)
                                    dsOrderPurchaseLine.referenceLineItemCode = dataRecords[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")].ToString();
                                if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineItemCode") && dataRecords[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")] != System.DBNull.Value)
                                    dsOrderPurchaseLine.referenceLineItemCode = dataRecords[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")].ToString();
                                if (dataLinesExport.exportFieldMap.ContainsKey("supplierItemCode") && dataRecords[dataLinesExport.getDataMappingFieldAlias("supplierItemCode")] != System.DBNull.Value)
                                    dsOrderPurchaseLine.supplierItemCode = dataRecords[dataLinesExport.getDataMappingFieldAlias("supplierItemCode")].ToString();

                                // determine if the text line should be stored in the purchase order instructions or as a line
                                if (dsOrderPurchaseLine.lineType != null && dsOrderPurchaseLine.lineType.ToUpper() == "TEXT" && supplierAccountEnquiryPOSetTextLinesInInstructions == "Y") {
                                    // Each folded description is trimmed and appended after a
                                    // single space, so the comment always gains a leading space.
                                    // For example, a null comment plus " Deliver to rear " gives "
                                    // Deliver to rear", and then adding "Call first" gives "
                                    // Deliver to rear Call first".
                                    dsOrderPurchaseRecord.comment = (dsOrderPurchaseRecord.comment != null ? dsOrderPurchaseRecord.comment : "") + " " + (dsOrderPurchaseLine.description != null ? dsOrderPurchaseLine.description.Trim() : "");
                                } else {
                                    dsOrderPurchaseLines.Add(dsOrderPurchaseLine);
                                }
                            }

                            // The column list comes from the header mapping's field map, not the
                            // lines mapping.
                            dataConfig.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                            // The header object assigned here is the same one already held in
                            // dsOrderPurchaseRecords, so the lines reach the returned document
                            // through that list.
                            dsOrderPurchaseRecord.lines = dsOrderPurchaseLines.ToArray();
                            results = true;
                            // This message records the line SQL, but when the run succeeds it is
                            // replaced at the end of the method by one built from the header
                            // query.
                            eSDocumentSupplierAccountEnquiry.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 1, mappingTableSql, DATA_SOURCE_INTERNAL_NAME);
                        } catch (Exception e) {
                            // After a read or conversion failure, results stays false, so the
                            // final block is skipped. The document keeps this message and status,
                            // and the connection is still closed below.
                            eSDocumentSupplierAccountEnquiry.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 4, e.Message, DATA_SOURCE_INTERNAL_NAME);
                            eSDocumentSupplierAccountEnquiry.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }

                        // This call is reached after both the success path and the inner catch,
                        // but not when an exception reaches the outer catch.
                        dbConnection.Close();
                    } else {
                        // The header lookup's document is passed back as is, with its own status
                        // and message, so a failed or empty lookup is not reported as an error
                        // from this method.
                        return getPurchaseOrderRecords;
                    }
                }
            } catch (Exception e) {
                // This catches failures outside the line read: the header lookup, the data source
                // cast, and opening the connection. All of them are reported as incorrect
                // connector configuration.
                eSDocumentSupplierAccountEnquiry.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 2, e.Message, DATA_SOURCE_INTERNAL_NAME);
                eSDocumentSupplierAccountEnquiry.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            if (results == true) {
                // A successful run always holds exactly one header record here, so
                // totalDataRecords ends up as 1.
                if (recordType == "ORDER_PURCHASE" && dsOrderPurchaseRecords != null) {
                    eSDocumentSupplierAccountEnquiry.orderPurchaseRecords = dsOrderPurchaseRecords.ToArray();
                    eSDocumentSupplierAccountEnquiry.totalDataRecords = eSDocumentSupplierAccountEnquiry.orderPurchaseRecords.Length;
                }
                // configs holds the single "dataFields" entry that was added only on the success
                // path.
                eSDocumentSupplierAccountEnquiry.configs = dataConfig;
                eSDocumentSupplierAccountEnquiry.resultStatus = WebResultConstants.RESULT_SUCCESS;
                // The success message is rebuilt with the header mapping's built query and
                // replaces the line SQL message set inside the read.
                eSDocumentSupplierAccountEnquiry.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
            }

            // The same document object is returned on the success, inner-failure, outer-failure
            // and non-matching-type paths; only the early return above hands back a different one.
            return eSDocumentSupplierAccountEnquiry;
        }
    }
}
