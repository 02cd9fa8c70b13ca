/*
 * Exports sales representatives and warehouse locations from the accounting system over ODBC,
 * driven by entries in adaptorDataMappingList: "salesrep", "warehouse" and "warehouseproduct".
 * Each mapping supplies a built query and an export field map. Each export method starts from an
 * error document and reads rows into records, filling only the fields present in the field map. It
 * switches the document to success only after every row has been read without an exception. For
 * locations, the stock query runs first and is grouped by location ID, then the warehouse query
 * runs on the same connection and each warehouse picks up its stock list. The remaining overrides
 * return fixed empty or failing results without opening a connection.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;
using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorMYOBPrem195 {
    public partial class AdaptorMYOBPrem195:Adaptor {

        #region Export sales representatives
        /******************************* Export Sales representatives from Accounting System *************************************/
        public override ESDocumentSalesRep getSalesReps() {
            // Runs the "salesrep" mapping's query and turns each row into a sales rep record. It
            // returns success with the records, a processing error if reading throws, a connection
            // error if opening or closing throws, or a configuration error when the mapping is
            // absent or its query is empty.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get sales reps in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);
            // Starts as an unknown-error document with an empty record array, so any path that
            // never reaches the success block still returns an error status and a non-null array.
            ESDocumentSalesRep esDocument = new ESDocumentSalesRep(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain sales representatives from the accounting system. Please inform us of this issue.", new ESDRecordSalesRep[] { }, null);
            // Rows collect here and are copied into the document only on success, so rows read
            // before an exception are dropped rather than returned as a partial export.
            List<ESDRecordSalesRep> records = new List<ESDRecordSalesRep>();
            ESDRecordSalesRep newRecord = null;

            // Dataset
            bool success = false;
            // Filled with a "dataFields" column list built from the field map, and attached to the
            // document only on success.
            Dictionary<string, string> configs = new Dictionary<string, string>();

            /* Sales Rep */
            AdaptorDataMapping adm = null;
            // Checking the key first means an unconfigured mapping leaves adm null and falls into
            // the configuration-error branch instead of throwing KeyNotFoundException.
            if (adaptorDataMappingList.ContainsKey("salesrep")) {
                adm = adaptorDataMappingList["salesrep"];
            }

            // A mapping whose built query is empty is treated the same as a missing mapping, so no
            // connection is attempted.
            if (adm != null && adm.builtDataQuery.Length > 0) {
                try {
                    // The DSN comes from the DataSourceName adaptor property, so the ODBC data
                    // source must be registered under that name on the machine running the
                    // connector.
                    string connString = "dsn=" + properties.getAdaptorProperty("DataSourceName") + ";" +
                        "SUPPRESS_WARNINGS=true;";

                    OdbcConnection dbConn = new OdbcConnection(connString);

                    OdbcCommand dbCmd = new OdbcCommand(adm.builtDataQuery, dbConn);
                    dbConn.Open();
                    // The inner try separates failures while querying or reading rows, reported as
                    // a processing error, from failures opening or closing the connection, which
                    // the outer catch reports.
                    try {
                        OdbcDataReader dbReader = dbCmd.ExecuteReader();
                        while (dbReader.Read()) {
                            newRecord = new ESDRecordSalesRep();

                            // Each field is read only when the field map has that key, and the
                            // column is looked up by the alias from getDataMappingFieldAlias. If a
                            // key is mapped but the result set lacks that alias, the reader
                            // indexer throws and the whole export ends in the processing-error
                            // branch. A DBNull column becomes an empty string through ToString and
                            // Trim.
                            if (adm.exportFieldMap.ContainsKey("keySalesRepID")) {
                                newRecord.keySalesRepID = dbReader[adm.getDataMappingFieldAlias("keySalesRepID")].ToString().Trim();
                            }
                            if (adm.exportFieldMap.ContainsKey("salesRepCode")) {
                                newRecord.salesRepCode = dbReader[adm.getDataMappingFieldAlias("salesRepCode")].ToString().Trim();
                            }
                            if (adm.exportFieldMap.ContainsKey("contact")) {
                                newRecord.contact = dbReader[adm.getDataMappingFieldAlias("contact")].ToString().Trim();
                            }
                            if (adm.exportFieldMap.ContainsKey("name")) {
                                newRecord.name = dbReader[adm.getDataMappingFieldAlias("name")].ToString().Trim();
                            }
                            // The default is false. It becomes true only when the mapped value,
                            // trimmed, is exactly "Y", so "y", "Yes" or "1" all yield false.
                            newRecord.isIndividual = false;
                            if (adm.exportFieldMap.ContainsKey("isIndividual") && dbReader[adm.getDataMappingFieldAlias("isIndividual")].ToString().Trim() == "Y") {
                                newRecord.isIndividual = true;
                            }

                            records.Add(newRecord);
                        }
                        // Added after the loop, so it is present only when every row was read. The
                        // dictionary is fresh on each call, so Add cannot meet a duplicate key
                        // here.
                        configs.Add("dataFields", generateColumnList(adm.exportFieldMap));
                        // Set as the last step of the inner try, so any exception in the loop
                        // leaves it false and keeps the error status set in the catch.
                        success = true;
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Salesrep data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", adm.builtDataQuery, MessageLogEvent.DEBUG);
                    }
                    catch (Exception dEx) {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Sales Representative data from " + CONNECTOR_INTERNAL_NAME + " data source.", dEx.Message, MessageLogEvent.ERROR);
                        esDocument.message = "An error occurred whilst trying to obtain Sales Representative data from " + CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        esDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    // Runs after the inner try whether or not reading failed, because the inner
                    // catch swallows the exception. If Open itself throws, this line is skipped
                    // and the outer catch handles it.
                    dbConn.Close();
                }
                catch (Exception Ex) {
                    // Catches anything thrown outside the inner try, such as a failing Open or
                    // Close, and overrides the unknown-error status with a connection-missing
                    // status.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_EXTERNAL_NAME + " datasource or close its connection.", Ex.Message, MessageLogEvent.ERROR);
                    esDocument.message = "The Sales Representatives could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of the accounting system within the Accounting Connector application.";
                    esDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            } else {
                // Reached when the mapping is missing or its query is empty. No connection is made
                // and the document keeps its empty record array.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                esDocument.message = "The Sales Representatives could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Sales Representatives Export not being configured correctly. Please review the Accounting Connector application's Sales Representatives export.";
                esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // If dataset was retrieved
            if (success) {
                // Replaces the empty array and the error status and message with the collected
                // records. This happens only when the inner try completed.
                esDocument.dataRecords = records.ToArray();
                esDocument.configs = configs;
                esDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                esDocument.message = "Data successfully obtained.";
            }


            return esDocument;
        }
        #endregion
        #region Export product alternate codes
        /******************************* Export Product Alternate Codes from MYOB *************************************/
        public override ESDocumentAlternateCode getProductAlternateCodes() {
            // Returns a success document with no records and an empty config dictionary, without
            // querying the data source.
            ESDocumentAlternateCode esDocument = new ESDocumentAlternateCode(
                WebResultConstants.RESULT_SUCCESS, 
                "No data is set to return from the accounting connector.",
                new ESDRecordAlternateCode[] { },
                new Dictionary<string, string>()
                );
            return esDocument;
        }
        #endregion
        #region Export product images
        /******************************* Export Product Images from MYOB *************************************/
        public override ESDocumentImage getProductImages() {
            // Returns a success document with no image records. Unlike the alternate-codes export,
            // its configs are null rather than an empty dictionary.
            ESDocumentImage esDocument = new ESDocumentImage(
                WebResultConstants.RESULT_SUCCESS, 
                "No product image data is set to return from the accounting connector.", 
                new ESDRecordImage[] { }, 
                null);
            return esDocument;
        }
        #endregion
        #region Export product Documents
        /******************************* Export Product Documents from MYOB *************************************/
        public override ESDocumentAttachment getProductAttachments() {
            // Returns a success document with no attachment records and null configs, without
            // opening a connection.
            ESDocumentAttachment esDocument = new ESDocumentAttachment(
                WebResultConstants.RESULT_SUCCESS,
                "No product attachment data is set to return from the accounting connector.",
                new ESDRecordAttachment[] { },
                null);
            return esDocument;
        }
        #endregion
        #region Export Locations
        /******************************* Export Locations from MYOB *************************************/
        public override ESDocumentLocation getLocations() {
            // Exports warehouses from the "warehouse" mapping. Stock rows from the
            // "warehouseproduct" mapping are attached to each warehouse's productStock. Result
            // statuses follow the same scheme as the sales rep export.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get warehouses in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);
            ESDocumentLocation esDocument = new ESDocumentLocation(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain warehouses from the accounting system. Please inform us of this issue.", new ESDRecordLocation[] { }, null);
            List<ESDRecordLocation> records = new List<ESDRecordLocation>();
            ESDRecordLocation newRecord = null;

            // Dataset
            bool success = false;
            // On success this holds two column lists: one for the warehouse fields and one for the
            // stock fields.
            Dictionary<string, string> configs = new Dictionary<string, string>();

            // All product stock at all warehouses
            Dictionary<string, List<ESDRecordStockQuantity>> warehouseStockMap = new Dictionary<string, List<ESDRecordStockQuantity>>();

            /* Warehouse */
            AdaptorDataMapping admWarehouse = null;
            // Either mapping may be absent. A missing warehouse mapping, or a missing stock
            // mapping, sends the export to the configuration-error branch.
            if (adaptorDataMappingList.ContainsKey("warehouse")) {
                admWarehouse = adaptorDataMappingList["warehouse"];
            }
            /* Warehouse Product */
            AdaptorDataMapping admWarehouseProduct = null;
            if (adaptorDataMappingList.ContainsKey("warehouseproduct")) {
                admWarehouseProduct = adaptorDataMappingList["warehouseproduct"];
            }

            // The stock mapping must exist, but its query may be empty. In that case the stock
            // step is skipped and warehouses are still exported without productStock.
            if (admWarehouse != null && admWarehouse.builtDataQuery.Length > 0 && admWarehouseProduct != null) {
                try {
                    string connString = "dsn=" + properties.getAdaptorProperty("DataSourceName") + ";" +
                        "SUPPRESS_WARNINGS=true;";

                    OdbcConnection dbConn = new OdbcConnection(connString);

                    // One open connection serves both commands. The stock reader is executed
                    // before the warehouse reader.
                    dbConn.Open();
                    try {
                        // Get warehouse's stock
                        if (admWarehouseProduct.builtDataQuery.Length > 0 && admWarehouseProduct.exportFieldMap.ContainsKey("keyLocationID") && admWarehouseProduct.exportFieldMap.ContainsKey("keyProductID")) {
                            // The stock query runs only when its query is non-empty and its field
                            // map has both keyLocationID and keyProductID, because those two keys
                            // are needed to group rows by location.
                            OdbcCommand dbWCmd = new OdbcCommand(admWarehouseProduct.builtDataQuery, dbConn);
                            OdbcDataReader dbWReader = dbWCmd.ExecuteReader();
                            while (dbWReader.Read()) {
                                ESDRecordStockQuantity stockRecord = new ESDRecordStockQuantity();

                                // Rows where either key column is DBNull are skipped entirely, so
                                // they never appear in any warehouse's stock.
                                if (dbWReader[admWarehouseProduct.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value && dbWReader[admWarehouseProduct.getDataMappingFieldAlias("keyProductID")] != DBNull.Value) {
                                    string keyLocationID = dbWReader[admWarehouseProduct.getDataMappingFieldAlias("keyLocationID")].ToString().Trim();
                                    stockRecord.keyProductID = dbWReader[admWarehouseProduct.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                                    if (admWarehouseProduct.exportFieldMap.ContainsKey("qtyAvailable") && dbWReader[admWarehouseProduct.getDataMappingFieldAlias("qtyAvailable")] != DBNull.Value) {
                                        // Convert.ToDecimal turns the column value into a decimal.
                                        // A non-numeric value throws and lands the export in the
                                        // processing-error branch. If the quantity is unmapped or
                                        // DBNull, the field keeps its default.
                                        stockRecord.qtyAvailable = Convert.ToDecimal(dbWReader[admWarehouseProduct.getDataMappingFieldAlias("qtyAvailable")]);
                                    }

                                    // Add to record map
                                    if (warehouseStockMap.ContainsKey(keyLocationID)) {
                                        // Groups stock by trimmed location ID. For example, rows
                                        // (L1,P1,5), (L1,P2,0) and (L2,P1,3) give L1 → [P1,P2] and
                                        // L2 → [P1]. Repeated product rows for one location are
                                        // kept as separate entries, not merged.
                                        warehouseStockMap[keyLocationID].Add(stockRecord);
                                    } else {
                                        warehouseStockMap.Add(keyLocationID, new List<ESDRecordStockQuantity>() { stockRecord });
                                    }
                                }
                            }
                        }

                        // Runs after the stock map is complete, so every warehouse row can look up
                        // its full stock list during the single pass.
                        OdbcCommand dbCmd = new OdbcCommand(admWarehouse.builtDataQuery, dbConn);
                        OdbcDataReader dbReader = dbCmd.ExecuteReader();
                        while (dbReader.Read()) {
                            newRecord = new ESDRecordLocation();

                            if (admWarehouse.exportFieldMap.ContainsKey("keyLocationID")) {
                                newRecord.keyLocationID = dbReader[admWarehouse.getDataMappingFieldAlias("keyLocationID")].ToString().Trim();
                            }
                            if (admWarehouse.exportFieldMap.ContainsKey("locationCode")) {
                                newRecord.locationCode = dbReader[admWarehouse.getDataMappingFieldAlias("locationCode")].ToString().Trim();
                            }
                            if (admWarehouse.exportFieldMap.ContainsKey("locationName")) {
                                newRecord.locationName = dbReader[admWarehouse.getDataMappingFieldAlias("locationName")].ToString().Trim();
                            }
                            if (admWarehouse.exportFieldMap.ContainsKey("address1")) {
                                newRecord.address1 = dbReader[admWarehouse.getDataMappingFieldAlias("address1")].ToString().Trim();
                            }
                            if (admWarehouse.exportFieldMap.ContainsKey("address2")) {
                                newRecord.address2 = dbReader[admWarehouse.getDataMappingFieldAlias("address2")].ToString().Trim();
                            }
                            if (admWarehouse.exportFieldMap.ContainsKey("address3")) {
                                newRecord.address3 = dbReader[admWarehouse.getDataMappingFieldAlias("address3")].ToString().Trim();
                            }
                            if (admWarehouse.exportFieldMap.ContainsKey("region")) {
                                newRecord.region = dbReader[admWarehouse.getDataMappingFieldAlias("region")].ToString().Trim();
                            }
                            if (admWarehouse.exportFieldMap.ContainsKey("country")) {
                                newRecord.country = dbReader[admWarehouse.getDataMappingFieldAlias("country")].ToString().Trim();
                            }
                            if (admWarehouse.exportFieldMap.ContainsKey("postcode")) {
                                newRecord.postcode = dbReader[admWarehouse.getDataMappingFieldAlias("postcode")].ToString().Trim();
                            }
                            if (admWarehouse.exportFieldMap.ContainsKey("contact")) {
                                newRecord.contact = dbReader[admWarehouse.getDataMappingFieldAlias("contact")].ToString().Trim();
                            }
                            if (admWarehouse.exportFieldMap.ContainsKey("phone")) {
                                newRecord.phone = dbReader[admWarehouse.getDataMappingFieldAlias("phone")].ToString().Trim();
                            }
                            if (admWarehouse.exportFieldMap.ContainsKey("fax")) {
                                newRecord.fax = dbReader[admWarehouse.getDataMappingFieldAlias("fax")].ToString().Trim();
                            }
                            if (admWarehouse.exportFieldMap.ContainsKey("email")) {
                                newRecord.email = dbReader[admWarehouse.getDataMappingFieldAlias("email")].ToString().Trim();
                            }
                            if (admWarehouse.exportFieldMap.ContainsKey("website")) {
                                newRecord.website = dbReader[admWarehouse.getDataMappingFieldAlias("website")].ToString().Trim();
                            }
                            if (admWarehouse.exportFieldMap.ContainsKey("locationType")) {
                                newRecord.locationType = dbReader[admWarehouse.getDataMappingFieldAlias("locationType")].ToString().Trim();
                            }
                            if (admWarehouse.exportFieldMap.ContainsKey("isGeographic")) {
                                // Normalised to "Y" or "N": only an exact trimmed "Y" gives "Y",
                                // and anything else, including an empty value from DBNull, gives
                                // "N". When the field isn't mapped, the record keeps its default.
                                string iG = dbReader[admWarehouse.getDataMappingFieldAlias("isGeographic")].ToString().Trim();

                                newRecord.isGeographic = "N";
                                if (iG == "Y") {
                                    newRecord.isGeographic = "Y";
                                }
                            }
                            if (admWarehouse.exportFieldMap.ContainsKey("isActive")) {
                                newRecord.isActive = dbReader[admWarehouse.getDataMappingFieldAlias("isActive")].ToString().Trim();
                            }
                            // Anything other than exactly "N" becomes "Y", including "n", an empty
                            // string or an unmapped field. So warehouses default to active,
                            // whereas isGeographic defaults to "N".
                            if (newRecord.isActive != "N") {
                                newRecord.isActive = "Y";
                            }

                            // Link the product stock to this warehouse record
                            if (warehouseStockMap.ContainsKey(newRecord.keyLocationID)) {
                                // Matching needs the warehouse's keyLocationID to equal the
                                // trimmed stock key exactly, using the dictionary's default
                                // ordinal comparison. Warehouses with no stock rows leave
                                // productStock unset.
                                newRecord.productStock = warehouseStockMap[newRecord.keyLocationID].ToArray();
                            }

                            records.Add(newRecord);
                        }
                        // The two column lists describe the warehouse fields and the stock fields.
                        // They are added only after both readers have finished.
                        configs.Add("dataFieldsLocation", generateColumnList(admWarehouse.exportFieldMap));
                        configs.Add("dataFieldsLocationStock", generateColumnList(admWarehouseProduct.exportFieldMap));
                        success = true;
                        // The debug log records both queries joined with "; ", so the stock query
                        // is logged even when it was empty and skipped.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Warehouse data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", admWarehouse.builtDataQuery + "; " + admWarehouseProduct.builtDataQuery, MessageLogEvent.DEBUG);
                    }
                    catch (Exception dEx) {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Warehouse data from " + CONNECTOR_INTERNAL_NAME + " data source.", dEx.Message, MessageLogEvent.ERROR);
                        esDocument.message = "An error occurred whilst trying to obtain Warehouse data from " + CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        esDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    dbConn.Close();
                }
                catch (Exception Ex) {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_EXTERNAL_NAME + " datasource or close its connection.", Ex.Message, MessageLogEvent.ERROR);
                    // Covers failures opening or closing the shared connection. Any stock already
                    // grouped is discarded, because success stays false.
                    esDocument.message = "The Warehouses could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of the accounting system within the Accounting Connector application.";
                    esDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            } else {
                // Reached when the warehouse mapping is missing, its query is empty, or the stock
                // mapping is missing.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                esDocument.message = "The Warehouses could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Warehouses Export not being configured correctly. Please review the Accounting Connector application's Warehouse export.";
                esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // If dataset was retrieved
            if (success) {
                // Replaces the empty array and the error status with the collected warehouse
                // records, each carrying the stock attached earlier.
                esDocument.dataRecords = records.ToArray();
                esDocument.configs = configs;
                esDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                esDocument.message = "Data successfully obtained.";
            }

            return esDocument;
        }
        #endregion
        #region Convert E-shop Document
        /******************************* Convert E-shop Document *************************************/
        public override MemoryStream convertDocument(Stream rawDocumentBody, Dictionary<string, string> requestParams) {
            // Ignores both the incoming stream and the request parameters, and returns an empty
            // memory stream.
            return new MemoryStream(new byte[] {});
        }
        #endregion
        #region Export documents
        /******************************* Export Documents from Accounting System entered within the date range *************************************/
        public override WebResult exportDocument() {
            // Reports a connector-processing error without exporting anything or touching the data
            // source.
            WebResult result = new WebResult(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to export any documents");
            return result;
        }
        #endregion
        #region Export Product Attributes
        /******************************* Export master product attributes from Accounting System *************************************/
        public override ESDocumentAttribute getProductAttributes() {
            // Returns success with empty attribute profile and value arrays and null configs.
            ESDocumentAttribute esDocument = new ESDocumentAttribute(WebResultConstants.RESULT_SUCCESS, "No product attribute data is set to return from the adaptor in the connector.", new ESDRecordAttributeProfile[] { }, new ESDRecordAttributeValue[] { }, null);
            return esDocument;
        }
        #endregion
        #region Export Product Combinations
        /******************************* Export Product Combinations from Accounting System *************************************/
        public override ESDocumentProductCombination getProductCombinations() {
            // Returns success with empty combination parent and profile arrays and null configs,
            // without querying.
            ESDocumentProductCombination esDocument = new ESDocumentProductCombination(WebResultConstants.RESULT_SUCCESS, "No product attribute data is set to return from the adaptor in the connector.", new ESDRecordProductCombinationParent[] { }, new ESDRecordCombinationProfile[] { }, null);

            return esDocument;
        }
        #endregion
        #region Run Adaptor Routine
        /******************************* Run Adaptor Routine connected to MYOB via ODBCConnections *************************************/
        public override WebResult runRoutine(int adaptorRoutineID) {
            // Ignores adaptorRoutineID. It logs the request and returns a failed result saying the
            // routine was not found or could not be run.
            WebResult result = new WebResult();
            result.resultStatus = WebResult.WEB_RESULT_STATUS_FAIL;
            result.message = "The adaptor routine was not found or could not be run.";

            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to run a routine for " + CONNECTOR_INTERNAL_NAME + " adaptor.", "", MessageLogEvent.DEBUG);

            return result;
        }
        #endregion
    }
}
