/*
 * Looks up one purchase order on a supplier account, together with its lines, and returns it as a
 * supplier account enquiry document. The order header comes from the existing list lookup,
 * getSupplierAccountRecords, filtered by the record key. The lines come from a separate ODBC query
 * built from the line data mapping's query template. Each line row is copied onto a line record,
 * field by field, through the mapping's column aliases. Text lines can be folded into the header's
 * comment instead, and the rest are attached to the header. The result status starts as an unknown
 * error and becomes success only after every line row has been read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Web;
using System.Data.SQLite;
using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorAttache7
{
    public partial class AdaptorAttache7 : Adaptor
    {
        #region Common

        #region Supplier

        /// <summary>
        /// Returns a document holding at most one order record, with its lines filled in. The
        /// header fields come from getSupplierAccountRecords and the lines from the line mapping's
        /// query. Only the "ORDER_PURCHASE" record type is handled.
        /// </summary>
        public override ESDocumentSupplierAccountEnquiry getSupplierAccountRecord(string keySupplierAccountID, string recordType, string keyRecordID)
        {
            // This is the default result. Any path that never sets recordsFound returns this
            // document, with at most its status or message changed by a catch block.
            ESDocumentSupplierAccountEnquiry returnDocument = new ESDocumentSupplierAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", (int) DataExportMessageDescriptions.UNKNOWN), null);
            // This flag is set only once the line reader has finished without an exception, and it
            // alone decides whether the final success block runs.
            bool recordsFound = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();
            Dictionary<string, int> recordCounters = new Dictionary<string, int>();
            List<ESDRecordSupplierAccountEnquiryOrderPurchase> records = null;
            ESDRecordSupplierAccountEnquiryOrderPurchase recordOrderPurchase = null;
            List<ESDRecordSupplierAccountEnquiryOrderPurchaseLine> recordLines = null;
            ESDRecordSupplierAccountEnquiryOrderPurchaseLine recordOrderPurchaseLine = null;
            DateTime epochTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            string queryDetails = "";
            // The property is read once per call. Text lines are folded into the header comment
            // only when it is exactly "Y".
            string setPOTextLinesInInstructions = properties.getAdaptorProperty("SupplierAccountEnquiryPOSetTextLinesInInstructions");

            try
            {
                // Any other record type skips all the work, so the caller gets back the
                // unknown-error document unchanged.
                if (recordType == "ORDER_PURCHASE")
                {
                    AdaptorDataMapping dataMappingLines = null;
                    // A missing line mapping throws here. The outer catch turns that into a
                    // configuration error before any query is built.
                    if (adaptorDataMappingList.ContainsKey("exportsupplieraccountrecordorderpurchaseline"))
                    {
                        dataMappingLines = adaptorDataMappingList["exportsupplieraccountrecordorderpurchaseline"];
                    }
                    else
                    {
                        throw new Exception("Data Export Not Found");
                    }

                    AdaptorDataMapping dataMappingOrders = null;
                    // The order mapping is required too, although only its builtDataQuery, its key
                    // source field and its field map are used below.
                    if (adaptorDataMappingList.ContainsKey("exportsupplieraccountrecordorderpurchase"))
                    {
                        dataMappingOrders = adaptorDataMappingList["exportsupplieraccountrecordorderpurchase"];
                    }
                    else
                    {
                        throw new Exception("Data Export Not Found");
                    }

                    // The header is fetched through the list method, with the key URL-encoded and
                    // every other argument zero, "false" or empty. Only the first returned order
                    // record is used.
                    ESDocumentSupplierAccountEnquiry invoiceSummaries = getSupplierAccountRecords(keySupplierAccountID, recordType, 0, 0, 0, 0, "false", "", HttpUtility.UrlEncode(keyRecordID), "", "", "");
                    // Three outcomes count as not found: a failed status, a null array or an empty
                    // array. For each, the message is replaced with NO_RECORDS, but the status
                    // stays the unknown error.
                    if (invoiceSummaries.resultStatus != WebResultConstants.RESULT_SUCCESS || invoiceSummaries.orderPurchaseRecords == null || invoiceSummaries.orderPurchaseRecords.Length < 1)
                    {
                        returnDocument.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", (int) DataExportMessageDescriptions.NO_RECORDS, "Unable to find record.");
                        return returnDocument;
                    }
                    // Only one row returned, so build records list
                    records = new List<ESDRecordSupplierAccountEnquiryOrderPurchase>();
                    recordLines = new List<ESDRecordSupplierAccountEnquiryOrderPurchaseLine>();

                    // The same header object is put in records, gets its lines and comment added
                    // below, and is returned. Later changes to it therefore show up in the result.
                    recordOrderPurchase = invoiceSummaries.orderPurchaseRecords[0];

                    records.Add(recordOrderPurchase);

                    // If this is a number, no encoding necessary
                    // Otherwise VM needs doubling up on apostrophes
                    Int64 check = 0;
                    string keyRecordIDLiteral = "";

                    // A numeric key is normalised and used unquoted. For example, "00123" becomes
                    // 123 for both keyRecordID and the literal. A key like PO'7 has its quotes
                    // doubled to PO''7, and its literal becomes 'PO''7'.
                    if (Int64.TryParse(keyRecordID, out check))
                    {
                        keyRecordID = check.ToString();
                        keyRecordIDLiteral = keyRecordID;
                    }
                    else
                    {
                        keyRecordID = keyRecordID.Replace("'", "''");
                        keyRecordIDLiteral = "'" + keyRecordID + "'";
                    }
                    // The fragment begins with " AND ", so the template's own WHERE clause must
                    // come before {whereClause}. An example result is " AND <mapped key column> =
                    // 123".
                    string whereClauses = "";
                    whereClauses += " AND " + dataMappingOrders.getDataMappingSourceField("keyOrderPurchaseID") + " = " + keyRecordIDLiteral;

                    // This orders query is not run in this method. It is only reported in the
                    // final success message.
                    queryDetails = setDatabaseSQLQueryHooks(dataMappingOrders.builtDataQuery);
                    // Four placeholders are filled in the line template. {keyRecordID} takes the
                    // normalised or quote-doubled key without surrounding quotes, while
                    // {whereClause} takes the quoted literal. The supplier account ID has its
                    // single quotes doubled first.
                    string orderPurchaseLineQuery = setDatabaseSQLQueryHooks(
                        dataMappingLines.builtDataQuery.Replace("{recordType}", recordType)
                        .Replace("{keyRecordID}", keyRecordID)
                        .Replace("{whereClause}", whereClauses)
																				.Replace("{keySupplierAccountID}", keySupplierAccountID.Replace("'", "''"))
                        );
                    try
                    {
                        // Data source name, user ID and password come from adaptor properties on
                        // each call. A failure to build or open the connection is caught by the
                        // handler at the end of this try block.
                        OdbcConnection myConnection = new OdbcConnection(getODBCConnectionString(this.properties.getAdaptorProperty("DataSourceName"),
                                                                                                 this.properties.getAdaptorProperty("DataSourceUserID"),
                                                                                                 this.properties.getAdaptorProperty("DataSourceUserPassword"))
                                                                        );
                        OdbcCommand orderPurchaseLineCommand = new OdbcCommand(orderPurchaseLineQuery, myConnection);
                        // The connection must be open before ExecuteReader. Each row the reader
                        // returns becomes one line record, or one comment fragment.
                        myConnection.Open();
                        try
                        {
                            OdbcCommand myCommand = new OdbcCommand(orderPurchaseLineQuery, myConnection);
                            OdbcDataReader myReader;

                            myReader = myCommand.ExecuteReader();
                            while (myReader.Read())
                            {
                                // A fresh record is made for each row, so fields that are absent
                                // from the mapping or are DBNull keep the record's defaults
                                // instead of the previous row's values.
                                recordOrderPurchaseLine = new ESDRecordSupplierAccountEnquiryOrderPurchaseLine();

                                // Every field below follows the same rule. The field is read only
                                // if the line mapping exports it, and the column is looked up by
                                // its alias. A DBNull value leaves the property unset, and other
                                // values are copied as strings.
                                if (dataMappingLines.exportFieldMap.ContainsKey("keyOrderPurchaseLineID")) {
                                    if (!Convert.IsDBNull(myReader[dataMappingLines.getDataMappingFieldAlias("keyOrderPurchaseLineID")]))
                                        recordOrderPurchaseLine.keyOrderPurchaseLineID = myReader[dataMappingLines.getDataMappingFieldAlias("keyOrderPurchaseLineID")].ToString();
                                }

                                if (dataMappingLines.exportFieldMap.ContainsKey("description"))
                                    if (!Convert.IsDBNull(myReader[dataMappingLines.getDataMappingFieldAlias("description")]))
                                        recordOrderPurchaseLine.description = myReader[dataMappingLines.getDataMappingFieldAlias("description")].ToString();

                                if (dataMappingLines.exportFieldMap.ContainsKey("currencyCode"))
                                    if (!Convert.IsDBNull(myReader[dataMappingLines.getDataMappingFieldAlias("currencyCode")]))
                                        recordOrderPurchaseLine.currencyCode = myReader[dataMappingLines.getDataMappingFieldAlias("currencyCode")].ToString();

                                if (dataMappingLines.exportFieldMap.ContainsKey("lineItemCode"))
                                    if (!Convert.IsDBNull(myReader[dataMappingLines.getDataMappingFieldAlias("lineItemCode")]))
                                        recordOrderPurchaseLine.lineItemCode = myReader[dataMappingLines.getDataMappingFieldAlias("lineItemCode")].ToString();

                                if (dataMappingLines.exportFieldMap.ContainsKey("lineItemID"))
                                    if (!Convert.IsDBNull(myReader[dataMappingLines.getDataMappingFieldAlias("lineItemID")]))
                                        recordOrderPurchaseLine.lineItemID = myReader[dataMappingLines.getDataMappingFieldAlias("lineItemID")].ToString();

                                if (dataMappingLines.exportFieldMap.ContainsKey("lineType"))
                                    if (!Convert.IsDBNull(myReader[dataMappingLines.getDataMappingFieldAlias("lineType")]))
                                        recordOrderPurchaseLine.lineType = myReader[dataMappingLines.getDataMappingFieldAlias("lineType")].ToString();

                                if (dataMappingLines.exportFieldMap.ContainsKey("locationCode"))
                                    if (!Convert.IsDBNull(myReader[dataMappingLines.getDataMappingFieldAlias("locationCode")]))
                                        recordOrderPurchaseLine.locationCode = myReader[dataMappingLines.getDataMappingFieldAlias("locationCode")].ToString();

                                if (dataMappingLines.exportFieldMap.ContainsKey("keyLocationID")) {
                                    if (!Convert.IsDBNull(myReader[dataMappingLines.getDataMappingFieldAlias("keyLocationID")]))
                                        recordOrderPurchaseLine.keyLocationID = myReader[dataMappingLines.getDataMappingFieldAlias("keyLocationID")].ToString();
                                }

                                // Quantity and price columns go through Convert.ToDecimal. A value
                                // that cannot be converted throws, and the inner catch then fails
                                // the whole enquiry rather than skipping the row.
                                if (dataMappingLines.exportFieldMap.ContainsKey("quantityBackordered"))
                                    if (!Convert.IsDBNull(myReader[dataMappingLines.getDataMappingFieldAlias("quantityBackordered")]))
                                        recordOrderPurchaseLine.quantityBackordered = Convert.ToDecimal(myReader[dataMappingLines.getDataMappingFieldAlias("quantityBackordered")]);

                                if (dataMappingLines.exportFieldMap.ContainsKey("quantityDelivered"))
                                    if (!Convert.IsDBNull(myReader[dataMappingLines.getDataMappingFieldAlias("quantityDelivered")]))
                                        recordOrderPurchaseLine.quantityDelivered = Convert.ToDecimal(myReader[dataMappingLines.getDataMappingFieldAlias("quantityDelivered")]);

                                if (dataMappingLines.exportFieldMap.ContainsKey("quantityOrdered"))
                                    if (!Convert.IsDBNull(myReader[dataMappingLines.getDataMappingFieldAlias("quantityOrdered")]))
                                        recordOrderPurchaseLine.quantityOrdered = Convert.ToDecimal(myReader[dataMappingLines.getDataMappingFieldAlias("quantityOrdered")]);

                                if (dataMappingLines.exportFieldMap.ContainsKey("taxCode"))
                                    if (!Convert.IsDBNull(myReader[dataMappingLines.getDataMappingFieldAlias("taxCode")]))
                                        recordOrderPurchaseLine.taxCode = myReader[dataMappingLines.getDataMappingFieldAlias("taxCode")].ToString();

                                if (dataMappingLines.exportFieldMap.ContainsKey("totalPriceExTax"))
                                    if (!Convert.IsDBNull(myReader[dataMappingLines.getDataMappingFieldAlias("totalPriceExTax")]))
                                        recordOrderPurchaseLine.totalPriceExTax = Convert.ToDecimal(myReader[dataMappingLines.getDataMappingFieldAlias("totalPriceExTax")]);

                                if (dataMappingLines.exportFieldMap.ContainsKey("totalPriceIncTax"))
                                    if (!Convert.IsDBNull(myReader[dataMappingLines.getDataMappingFieldAlias("totalPriceIncTax")]))
                                        recordOrderPurchaseLine.totalPriceIncTax = Convert.ToDecimal(myReader[dataMappingLines.getDataMappingFieldAlias("totalPriceIncTax")]);

                                if (dataMappingLines.exportFieldMap.ContainsKey("totalPriceTax"))
                                    if (!Convert.IsDBNull(myReader[dataMappingLines.getDataMappingFieldAlias("totalPriceTax")]))
                                        recordOrderPurchaseLine.totalPriceTax = Convert.ToDecimal(myReader[dataMappingLines.getDataMappingFieldAlias("totalPriceTax")]);

                                if (dataMappingLines.exportFieldMap.ContainsKey("unit"))
                                    if (!Convert.IsDBNull(myReader[dataMappingLines.getDataMappingFieldAlias("unit")]))
                                        recordOrderPurchaseLine.unit = myReader[dataMappingLines.getDataMappingFieldAlias("unit")].ToString();

                                if (dataMappingLines.exportFieldMap.ContainsKey("priceExTax"))
                                    if (!Convert.IsDBNull(myReader[dataMappingLines.getDataMappingFieldAlias("priceExTax")]))
                                        recordOrderPurchaseLine.priceExTax = Convert.ToDecimal(myReader[dataMappingLines.getDataMappingFieldAlias("priceExTax")]);

                                if (dataMappingLines.exportFieldMap.ContainsKey("priceIncTax"))
                                    if (!Convert.IsDBNull(myReader[dataMappingLines.getDataMappingFieldAlias("priceIncTax")]))
                                        recordOrderPurchaseLine.priceIncTax = Convert.ToDecimal(myReader[dataMappingLines.getDataMappingFieldAlias("priceIncTax")]);

                                if (dataMappingLines.exportFieldMap.ContainsKey("priceTax"))
                                    if (!Convert.IsDBNull(myReader[dataMappingLines.getDataMappingFieldAlias("priceTax")]))
                                        recordOrderPurchaseLine.priceTax = Convert.ToDecimal(myReader[dataMappingLines.getDataMappingFieldAlias("priceTax")]);

                                if (dataMappingLines.exportFieldMap.ContainsKey("language"))
                                    if (!Convert.IsDBNull(myReader[dataMappingLines.getDataMappingFieldAlias("language")]))
                                        recordOrderPurchaseLine.language = myReader[dataMappingLines.getDataMappingFieldAlias("language")].ToString();

                                // main line parts
                                if (dataMappingLines.exportFieldMap.ContainsKey("referenceLineCode"))
                                    if (!Convert.IsDBNull(myReader[dataMappingLines.getDataMappingFieldAlias("referenceLineCode")]))
                                        recordOrderPurchaseLine.referenceLineCode = myReader[dataMappingLines.getDataMappingFieldAlias("referenceLineCode")].ToString();
                                if (dataMappingLines.exportFieldMap.ContainsKey("referenceLineItemCode"))
                                    if (!Convert.IsDBNull(myReader[dataMappingLines.getDataMappingFieldAlias("referenceLineItemCode")]))
                                        recordOrderPurchaseLine.referenceLineItemCode = myReader[dataMappingLines.getDataMappingFieldAlias("referenceLineItemCode")].ToString();
                                if (dataMappingLines.exportFieldMap.ContainsKey("referenceLineItemCode"))
                                    if (!Convert.IsDBNull(myReader[dataMappingLines.getDataMappingFieldAlias("referenceLineItemCode")]))
                                        recordOrderPurchaseLine.referenceLineItemCode = myReader[dataMappingLines.getDataMappingFieldAlias("referenceLineItemCode")].ToString();
                                // The supplier item code is mapped in the same way as the
                                // reference fields above.
                                if (dataMappingLines.exportFieldMap.ContainsKey("supplierItemCode"))
                                    if (!Convert.IsDBNull(myReader[dataMappingLines.getDataMappingFieldAlias("supplierItemCode")]))
                                        recordOrderPurchaseLine.supplierItemCode = myReader[dataMappingLines.getDataMappingFieldAlias("supplierItemCode")].ToString();

                                // When folding is on, a TEXT line, compared without regard to
                                // case, is not kept as a line. Its trimmed description is appended
                                // to the header comment. For example, a null comment with the
                                // description " Fragile" becomes "Fragile".
                                if ((recordOrderPurchaseLine.lineType.ToUpper() == "TEXT") && (setPOTextLinesInInstructions == "Y"))
                                {
                                    recordOrderPurchase.comment += (" " + recordOrderPurchaseLine.description).Trim();
                                }
                                else
                                    recordLines.Add(recordOrderPurchaseLine);
                            }
                            // The reported data fields are built from the order mapping's field
                            // map, not the line mapping's.
                            configs.Add("dataFields", generateColumnList(dataMappingOrders.exportFieldMap));
                            // The lines are attached even when no rows came back, which leaves an
                            // empty array. Folded text lines are not included.
                            recordOrderPurchase.lines = recordLines.ToArray();
                            recordsFound = true;
                            // This message names the line query, but the success block at the end
                            // replaces it with the orders query.
                            returnDocument.message = setDataExportMessage( CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME,"Supplier Account Enquiry", (int) DataExportMessageDescriptions.PERFORM_SQL, orderPurchaseLineQuery);
                        }
                        catch (Exception e)
                        {
                            // A read or conversion failure leaves recordsFound false. The caller
                            // then gets a data-source-processing status with no order records.
                            setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", (int) DataExportMessageDescriptions.SQL_ERROR, e.Message + " Query: " + orderPurchaseLineQuery);
                            returnDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }
                        // This is reached after both the success path and the inner catch, since
                        // that catch does not rethrow.
                        myConnection.Close();
                    }
                    catch (Exception e)
                    {
                        // This handles failures to construct, configure or open the connection.
                        // The status is set the same way as for a read failure.
                        setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", (int) DataExportMessageDescriptions.CONNECTOR_ERROR, e.Message + " Query: " + orderPurchaseLineQuery);
                        returnDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                }
            }
            catch (Exception e)
            {
                // This catches the missing mappings, failures in the header lookup, and errors
                // while building the queries. All of them are reported as incorrect connector
                // configuration.
                returnDocument.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", (int) DataExportMessageDescriptions.CONFIGURATION_ERROR_GENERIC, e.Message);
                returnDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            if (recordsFound)
            {
                if (recordType == "ORDER_PURCHASE")
                {
                    if(records != null)
                    {
                        // The records list holds only the single header, so totalDataRecords comes
                        // out as 1 when the method succeeds.
                        returnDocument.orderPurchaseRecords = records.ToArray();
                        returnDocument.totalDataRecords = returnDocument.orderPurchaseRecords.Length;
                    }
                }
                // The configs carry the dataFields column list added after the line rows were
                // read.
                returnDocument.configs = configs;
                returnDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                // Success is reported only here, overwriting any earlier status. The message
                // records the orders query held in queryDetails.
                returnDocument.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME,"Supplier Account Enquiry", (int) DataExportMessageDescriptions.PERFORM_SQL, queryDetails);
            }
            // On every failure path the same document comes back, carrying whatever status and
            // message were set before.
            return returnDocument;
        }
        #endregion
        #endregion
    }
}
