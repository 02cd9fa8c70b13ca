/*
 * Exports stock levels and sales representatives from the accounting data source over ODBC, and
 * answers the other export requests with fixed or empty documents. The two querying methods share
 * one shape: start from an error-status document, pick or build a query, open an ODBC connection
 * from the adaptor's DataSourceName, DataSourceUser and DataSourcePass properties, and read each
 * row into a record. Only when reading finishes do they replace the error with the records, a
 * "dataFields" config and a success status. Configured exports come from adaptorDataMappingList,
 * whose builtDataQuery and exportFieldMap decide which columns are read. Payment types are a
 * hard-coded list, alternate codes and locations return empty successes, and the remaining exports
 * return an unsupported-export message.
 */
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using System;
using System.Collections.Generic;
using System.Data.Odbc;

namespace AdaptorMYOBRM12 {
    public partial class AdaptorMYOBRM12 : Adaptor {
        /// <summary>
        /// Any obtainAll other than exactly "Y" (including "y" or null) takes the single-product
        /// path, which uses a built-in query filtered by keyProductID. "Y" instead runs the
        /// configured "productstock" mapping and ignores keyProductID.
        /// </summary>
        public override ESDocumentStockQuantity getProductStockQuantities(string keyProductID, string obtainAll) {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get Stock Levels in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);
            // The result starts as an unknown-error document with no records. Each failure branch
            // overwrites only its message and status, and only the success block at the end
            // installs records and configs.
            ESDocumentStockQuantity eSDocumentStockQuantity = new ESDocumentStockQuantity(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain Stock Levels from the accounting system. Please inform us of this issue.", new ESDRecordStockQuantity[0], null);
            List<ESDRecordStockQuantity> eSDRecordStockQuantities = new List<ESDRecordStockQuantity>();
            ESDRecordStockQuantity eSDRecordStockQuantity = null;
            // Set true only after every row has been read and the dataFields config added, so any
            // exception before that point leaves the document in its error state.
            bool flag = false;
            Dictionary<string, string> strs = new Dictionary<string, string>();
            string str = "";
            AdaptorDataMapping adaptorDataMapping = null;
            // Records that the configured mapping path was chosen, which later switches row
            // reading from fixed column names to the mapping's field aliases.
            bool flag1 = false;
            // A null ID becomes "" so that Convert.ToInt32 throws and the always-false filter
            // below is used. Convert.ToInt32 of a null string returns 0, so without this line a
            // null ID would quietly query stock_id 0.
            if (keyProductID == null) {
                keyProductID = "";
            }
            if (obtainAll != "Y") {
                string str1 = "";
                try {
                    // The ID is converted to an int before concatenation, so only its numeric
                    // value reaches the SQL text, e.g. "42" gives "clng(Stock.stock_id) =42".
                    str1 = string.Concat("clng(Stock.stock_id) =", Convert.ToInt32(keyProductID));
                } catch (Exception exception) {
                    // Non-numeric, empty or out-of-range IDs such as "ABC" get a filter that
                    // matches nothing. The query still runs and the method reports success with
                    // zero records rather than an error.
                    str1 = "1 = 0";
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, string.Concat("Unable to retreive product stock levels from ", CONNECTOR_EXTERNAL_NAME, " with the product ID: ", keyProductID), exception.Message, MessageLogEvent.ERROR);
                }
                // The left join treats a Stock row as a package when a Package row has that ID as
                // Package_id. For plain items the quantity is the item's own Stock.quantity. For
                // packages it is the quantity of the underlying item (Package.Stock_id) divided by
                // the pack size, e.g. 100 base units in packs of 12 gives 100/12. Reserved stock
                // is salesorder_qty plus layby_qty.
                str = string.Concat("SELECT Stock.stock_id, (IIF(Package.Package_id IS NULL,Stock.quantity, (SELECT Stock.quantity FROM Stock WHERE Stock.Stock_id = Package.Stock_id)/Package.quantity)) AS quantity, salesorder_qty + layby_qty AS qty_reserve FROM Stock LEFT OUTER JOIN Package ON (Stock.Stock_id = Package.Package_id) WHERE ", str1);
            }
            else if (adaptorDataMappingList.ContainsKey("productstock")) {
                adaptorDataMapping = adaptorDataMappingList["productstock"];
                // The mapping's prebuilt query is run as is, with no product filter added.
                str = adaptorDataMapping.builtDataQuery;
                flag1 = true;
            }
            // An empty query can only come from the mapping path, because the single-product path
            // always builds a non-empty statement.
            if (str.Length <= 0) {
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                eSDocumentStockQuantity.message = string.Concat("The Stock Levels could not be retrives from ", CONNECTOR_EXTERNAL_NAME, " due to the Stock Levels Export not being configured correctly. Please review the Accounting Connector application's Stock Levels export.");
                eSDocumentStockQuantity.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            } else {
                try {
                    // The connection string is assembled as "DSN=…;UID=…;PWD=…;" from the three
                    // adaptor properties, read fresh on every call.
                    string empty = string.Concat(new string[] { "DSN=", properties.getAdaptorProperty("DataSourceName"), ";UID=", properties.getAdaptorProperty("DataSourceUser"), ";PWD=", properties.getAdaptorProperty("DataSourcePass"), ";" });
                    OdbcConnection odbcConnection = new OdbcConnection(empty);
                    OdbcCommand odbcCommand = new OdbcCommand(str, odbcConnection);
                    // A failure to open jumps to the outer catch and reports a connection problem.
                    // Failures after opening are caught by the inner try, so Close below still
                    // runs for them.
                    odbcConnection.Open();
                    try {
                        OdbcDataReader odbcDataReader = odbcCommand.ExecuteReader();
                        while (odbcDataReader.Read()) {
                            eSDRecordStockQuantity = new ESDRecordStockQuantity();
                            if (!flag1) {
                                // These column names are the aliases produced by the built-in
                                // query. A NULL quantity or reserve value makes Convert.ToDecimal
                                // throw, and the inner catch then abandons the whole export.
                                eSDRecordStockQuantity.keyProductID = odbcDataReader["stock_id"].ToString().Trim();
                                eSDRecordStockQuantity.qtyAvailable = Convert.ToDecimal(odbcDataReader["quantity"]);
                                eSDRecordStockQuantity.qtyReserved = Convert.ToDecimal(odbcDataReader["qty_reserve"]);
                            } else {
                                // Only fields present in exportFieldMap are read, each from the
                                // column named by getDataMappingFieldAlias. Unmapped fields keep
                                // whatever default ESDRecordStockQuantity gives them.
                                if (adaptorDataMapping.exportFieldMap.ContainsKey("keyProductID")) {
                                    eSDRecordStockQuantity.keyProductID = odbcDataReader[adaptorDataMapping.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                                }
                                if (adaptorDataMapping.exportFieldMap.ContainsKey("qtyAvailable")) {
                                    eSDRecordStockQuantity.qtyAvailable = Convert.ToDecimal(odbcDataReader[adaptorDataMapping.getDataMappingFieldAlias("qtyAvailable")]);
                                }
                                if (adaptorDataMapping.exportFieldMap.ContainsKey("qtyReserved")) {
                                    eSDRecordStockQuantity.qtyReserved = Convert.ToDecimal(odbcDataReader[adaptorDataMapping.getDataMappingFieldAlias("qtyReserved")]);
                                }
                            }
                            // Records are collected in the order the reader returns rows, and the
                            // method adds no de-duplication or sorting.
                            eSDRecordStockQuantities.Add(eSDRecordStockQuantity);
                        }
                        // The dataFields config tells the receiver which record fields were
                        // filled: the three fixed names for the built-in query, or the list
                        // generateColumnList derives from the field map.
                        if (!flag1) {
                            strs.Add("dataFields", "keyProductID,qtyAvailable,qtyReserved");
                        } else {
                            strs.Add("dataFields", generateColumnList(adaptorDataMapping.exportFieldMap));
                        }
                        flag = true;
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, string.Concat("Stock Level data obtained from ", CONNECTOR_EXTERNAL_NAME, " data source."), str, MessageLogEvent.DEBUG);
                    } catch (Exception exception1) {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, string.Concat("Error whilst trying to obtain Stock Level data from ", CONNECTOR_EXTERNAL_NAME, " data source."), string.Concat(exception1.Message, " query: ", str), MessageLogEvent.ERROR);
                        eSDocumentStockQuantity.message = string.Concat("An error occurred whilst trying to obtain Stock Level data from ", CONNECTOR_EXTERNAL_NAME, ". Either ", CONNECTOR_EXTERNAL_NAME, "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.");
                        eSDocumentStockQuantity.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    // If Close throws after a successful read, the outer catch sets a connection
                    // error, but flag is already true, so the success block below still overwrites
                    // it with success.
                    odbcConnection.Close();
                } catch (Exception exception2) {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, string.Concat("Unable to connect to ", CONNECTOR_EXTERNAL_NAME, " datasource or close its connection."), exception2.Message, MessageLogEvent.ERROR);
                    eSDocumentStockQuantity.message = string.Concat("The Stock Levels could not be retrived from ", CONNECTOR_EXTERNAL_NAME, " due to Accounting Connector application being unable to connect to ", CONNECTOR_EXTERNAL_NAME, ". Please review the credentials of ", CONNECTOR_EXTERNAL_NAME, " within the Accounting Connector application.");
                    eSDocumentStockQuantity.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            // Success replaces the records, configs, status and message together; on every other
            // path the document keeps the message and status from the last branch that set them,
            // with no records.
            if (flag) {
                eSDocumentStockQuantity.dataRecords = eSDRecordStockQuantities.ToArray();
                eSDocumentStockQuantity.configs = strs;
                eSDocumentStockQuantity.resultStatus = WebResultConstants.RESULT_SUCCESS;
                eSDocumentStockQuantity.message = "Data successfully obtained.";
            }
            return eSDocumentStockQuantity;
        }

        /// <summary>
        /// Sales reps come only from the "salesrep" mapping. With no mapping, or one whose
        /// builtDataQuery is empty, a configuration error is returned and the data source is never
        /// contacted.
        /// </summary>
        public override ESDocumentSalesRep getSalesReps() {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get sales reps in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);
            // As in the stock export, the document starts in an unknown-error state and becomes a
            // success only when the flag below is set.
            ESDocumentSalesRep eSDocumentSalesRep = new ESDocumentSalesRep(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain sales representatives from the accounting system. Please inform us of this issue.", new ESDRecordSalesRep[0], null);
            List<ESDRecordSalesRep> eSDRecordSalesReps = new List<ESDRecordSalesRep>();
            ESDRecordSalesRep eSDRecordSalesRep = null;
            bool flag = false;
            Dictionary<string, string> strs = new Dictionary<string, string>();
            AdaptorDataMapping item = null;
            if (adaptorDataMappingList.ContainsKey("salesrep")) {
                item = adaptorDataMappingList["salesrep"];
            }
            // The null check comes first, so the query length is only read when a mapping exists.
            if (item != null && item.builtDataQuery.Length > 0) {
                try {
                    string empty = string.Concat(new string[] { "DSN=", properties.getAdaptorProperty("DataSourceName"), ";UID=", properties.getAdaptorProperty("DataSourceUser"), ";PWD=", properties.getAdaptorProperty("DataSourcePass"), ";" });
                    OdbcConnection odbcConnection = new OdbcConnection(empty);
                    OdbcCommand odbcCommand = new OdbcCommand(item.builtDataQuery, odbcConnection);
                    odbcConnection.Open();
                    try {
                        OdbcDataReader odbcDataReader = odbcCommand.ExecuteReader();
                        // Each row yields one record, and each text field is read only when
                        // exportFieldMap contains its key, trimmed of surrounding spaces.
                        while (odbcDataReader.Read()) {
                            eSDRecordSalesRep = new ESDRecordSalesRep();
                            if (item.exportFieldMap.ContainsKey("keySalesRepID")) {
                                eSDRecordSalesRep.keySalesRepID = odbcDataReader[item.getDataMappingFieldAlias("keySalesRepID")].ToString().Trim();
                            }
                            if (item.exportFieldMap.ContainsKey("salesRepCode")) {
                                eSDRecordSalesRep.salesRepCode = odbcDataReader[item.getDataMappingFieldAlias("salesRepCode")].ToString().Trim();
                            }
                            if (item.exportFieldMap.ContainsKey("contact")) {
                                eSDRecordSalesRep.contact = odbcDataReader[item.getDataMappingFieldAlias("contact")].ToString().Trim();
                            }
                            if (item.exportFieldMap.ContainsKey("name")) {
                                eSDRecordSalesRep.name = odbcDataReader[item.getDataMappingFieldAlias("name")].ToString().Trim();
                            }
                            // isIndividual defaults to false and becomes true only when the mapped
                            // column, trimmed, is exactly "Y". Values such as "y", "Yes" or "1"
                            // stay false.
                            eSDRecordSalesRep.isIndividual = false;
                            if (item.exportFieldMap.ContainsKey("isIndividual") && odbcDataReader[item.getDataMappingFieldAlias("isIndividual")].ToString().Trim() == "Y") {
                                eSDRecordSalesRep.isIndividual = true;
                            }
                            eSDRecordSalesReps.Add(eSDRecordSalesRep);
                        }
                        // The dataFields config is generated from the same field map that
                        // controlled which columns were read.
                        strs.Add("dataFields", generateColumnList(item.exportFieldMap));
                        flag = true;
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, string.Concat("Salesrep data obtained from ", CONNECTOR_INTERNAL_NAME, " data source."), item.builtDataQuery, MessageLogEvent.DEBUG);
                    } catch (Exception exception1) {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, string.Concat("Error whilst trying to obtain Sales Representative data from ", CONNECTOR_INTERNAL_NAME, " data source."), exception1.Message, MessageLogEvent.ERROR);
                        eSDocumentSalesRep.message = string.Concat("An error occurred whilst trying to obtain Sales Representative data from ", CONNECTOR_EXTERNAL_NAME, ". Either ", CONNECTOR_EXTERNAL_NAME, "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.");
                        eSDocumentSalesRep.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    // Reached after both a successful read and a caught read failure. A Close
                    // failure goes to the outer catch, but a completed read still ends as success.
                    odbcConnection.Close();
                } catch (Exception exception2) {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, string.Concat("Unable to connect to ", CONNECTOR_EXTERNAL_NAME, " datasource or close its connection."), exception2.Message, MessageLogEvent.ERROR);
                    eSDocumentSalesRep.message = string.Concat("The Sales Representatives could not be retrived from ", CONNECTOR_EXTERNAL_NAME, " due to Accounting connector application being unable to connect to ", CONNECTOR_EXTERNAL_NAME, ". Please review the credentials of the accounting system within the Accounting Connector application.");
                    eSDocumentSalesRep.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            } else {
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                eSDocumentSalesRep.message = string.Concat("The Sales Representatives could not be retrives from ", CONNECTOR_EXTERNAL_NAME, " due to the Sales Representatives Export not being configured correctly. Please review the Accounting Connector application's Sales Representatives export.");
                eSDocumentSalesRep.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            // Installs records, configs, success status and message only when every row was read
            // without an exception.
            if (flag) {
                eSDocumentSalesRep.dataRecords = eSDRecordSalesReps.ToArray();
                eSDocumentSalesRep.configs = strs;
                eSDocumentSalesRep.resultStatus = WebResultConstants.RESULT_SUCCESS;
                eSDocumentSalesRep.message = "Data successfully obtained.";
            }
            return eSDocumentSalesRep;
        }

        /// <summary>
        /// Always succeeds with zero records and an empty, non-null configs dictionary, without
        /// touching the data source.
        /// </summary>
        public override ESDocumentAlternateCode getProductAlternateCodes() {
            ESDocumentAlternateCode eSDocumentAlternateCode = new ESDocumentAlternateCode(WebResultConstants.RESULT_SUCCESS, "No data is set to return from the accounting connector.", new ESDRecordAlternateCode[0], new Dictionary<string, string>());
            return eSDocumentAlternateCode;
        }


        /// <summary>
        /// Always succeeds with zero records and null configs, without touching the data source.
        /// </summary>
        public override ESDocumentLocation getLocations() {
            ESDocumentLocation eSDocumentLocation = new ESDocumentLocation(WebResultConstants.RESULT_SUCCESS, "No product warehouse data is set to return from the accounting connector.", new ESDRecordLocation[0], null);
            return eSDocumentLocation;
        }


        /// <summary>
        /// The returned document has an error status, no records and null configs. Its message
        /// comes from Adaptor.setDataExportMessage with the "does not support exporting data" text
        /// and the Item Relations label.
        /// </summary>
        public override ESDocumentItemRelation getItemRelations() {
            ESDocumentItemRelation eSDocumentItemRelation = new ESDocumentItemRelation(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Item Relations", 5, ""), new ESDRecordItemRelation[0], null);
            eSDocumentItemRelation = new ESDocumentItemRelation(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Item Relations", 1, "Adaptor does not support exporting data."), new ESDRecordItemRelation[0], null);
            return eSDocumentItemRelation;
        }

        /// <summary>
        /// Returns the unsupported-export document for Item Groups, built the same way as for item
        /// relations, with no records and no data source access.
        /// </summary>
        public override ESDocumentItemGroup getItemGroups() {
            ESDocumentItemGroup eSDocumentItemGroup = new ESDocumentItemGroup(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Item Groups", 5, ""), new ESDRecordItemGroup[0], null);
            eSDocumentItemGroup = new ESDocumentItemGroup(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Item Groups", 1, "Adaptor does not support exporting data."), new ESDRecordItemGroup[0], null);
            return eSDocumentItemGroup;
        }

        /// <summary>
        /// Returns the unsupported-export document for Surcharges with no records; nothing is
        /// queried.
        /// </summary>
        public override ESDocumentSurcharge getSurcharges() {
            ESDocumentSurcharge eSDocumentSurcharge = new ESDocumentSurcharge(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Surcharges", 5, ""), new ESDRecordSurcharge[0], null);
            eSDocumentSurcharge = new ESDocumentSurcharge(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Surcharges", 1, "Adaptor does not support exporting data."), new ESDRecordSurcharge[0], null);
            return eSDocumentSurcharge;
        }

        /// <summary>
        /// Payment types are not read from the data source. Seven fixed records are returned in the
        /// order CC, DD, PP, RQ, AC, CD, NA, each using the same value for keyPaymentTypeID and
        /// paymentTypeCode.
        /// </summary>
        public override ESDocumentPaymentType getPaymentTypes() {
            ESDocumentPaymentType eSDocumentPaymentType = new ESDocumentPaymentType(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Payment Types", 5, ""), new ESDRecordPaymentType[0], null);
            List<ESDRecordPaymentType> eSDRecordPaymentTypes = new List<ESDRecordPaymentType>();
            Dictionary<string, string> strs = new Dictionary<string, string>();
            // The same variable is reused, but each entry gets a new ESDRecordPaymentType before
            // its fields are set, so the list holds seven distinct records.
            ESDRecordPaymentType eSDRecordPaymentType = new ESDRecordPaymentType();
            eSDRecordPaymentType.keyPaymentTypeID = "CC";
            eSDRecordPaymentType.paymentMethod = "CREDITCARD";
            eSDRecordPaymentType.paymentTypeCode = "CC";
            eSDRecordPaymentType.paymentTypeLabel = "Credit Card";
            eSDRecordPaymentType.description = "Pay By Credit Card";
            eSDRecordPaymentTypes.Add(eSDRecordPaymentType);
            eSDRecordPaymentType = new ESDRecordPaymentType();
            eSDRecordPaymentType.keyPaymentTypeID = "DD";
            eSDRecordPaymentType.paymentMethod = "DIRECTDEPOSIT";
            eSDRecordPaymentType.paymentTypeCode = "DD";
            eSDRecordPaymentType.paymentTypeLabel = "Direct Deposit";
            eSDRecordPaymentType.description = "Pay By Direct Deposit";
            eSDRecordPaymentTypes.Add(eSDRecordPaymentType);
            eSDRecordPaymentType = new ESDRecordPaymentType();
            eSDRecordPaymentType.keyPaymentTypeID = "PP";
            eSDRecordPaymentType.paymentMethod = "PROPRIETARY";
            eSDRecordPaymentType.paymentTypeCode = "PP";
            eSDRecordPaymentType.paymentTypeLabel = "PayPal";
            eSDRecordPaymentType.description = "Pay By PayPal";
            eSDRecordPaymentTypes.Add(eSDRecordPaymentType);
            eSDRecordPaymentType = new ESDRecordPaymentType();
            eSDRecordPaymentType.keyPaymentTypeID = "RQ";
            eSDRecordPaymentType.paymentMethod = "QUOTE";
            eSDRecordPaymentType.paymentTypeCode = "RQ";
            eSDRecordPaymentType.paymentTypeLabel = "Running Quote";
            eSDRecordPaymentType.description = "Request A Quote";
            eSDRecordPaymentTypes.Add(eSDRecordPaymentType);
            eSDRecordPaymentType = new ESDRecordPaymentType();
            eSDRecordPaymentType.keyPaymentTypeID = "AC";
            eSDRecordPaymentType.paymentMethod = "ACCOUNT";
            eSDRecordPaymentType.paymentTypeCode = "AC";
            eSDRecordPaymentType.paymentTypeLabel = "On Account";
            eSDRecordPaymentType.description = "Pay Later On Account";
            eSDRecordPaymentTypes.Add(eSDRecordPaymentType);
            eSDRecordPaymentType = new ESDRecordPaymentType();
            eSDRecordPaymentType.keyPaymentTypeID = "CD";
            eSDRecordPaymentType.paymentMethod = "COD";
            eSDRecordPaymentType.paymentTypeCode = "CD";
            eSDRecordPaymentType.paymentTypeLabel = "Cash On Delivery";
            eSDRecordPaymentType.description = "Pay Cash On Delivery";
            eSDRecordPaymentTypes.Add(eSDRecordPaymentType);
            eSDRecordPaymentType = new ESDRecordPaymentType();
            eSDRecordPaymentType.keyPaymentTypeID = "NA";
            eSDRecordPaymentType.paymentMethod = "NONE";
            eSDRecordPaymentType.paymentTypeCode = "NA";
            eSDRecordPaymentType.paymentTypeLabel = "No Payment";
            eSDRecordPaymentType.description = "No Payment Required";
            eSDRecordPaymentTypes.Add(eSDRecordPaymentType);
            // Lists exactly the five fields assigned on every record above, in the order they are
            // set.
            strs.Add("dataFields", "keyPaymentTypeID,paymentMethod,paymentTypeCode,paymentTypeLabel,description");
            // The initial error document is replaced by a success document carrying all seven
            // records and the dataFields config.
            eSDocumentPaymentType = new ESDocumentPaymentType(WebResultConstants.RESULT_SUCCESS, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Payment Types", 1, ""), eSDRecordPaymentTypes.ToArray(), strs);
            return eSDocumentPaymentType;
        }

        /// <summary>
        /// Returns the unsupported-export document for Purchasers with no records and null configs;
        /// nothing is queried.
        /// </summary>
        public override ESDocumentPurchaser getPurchasers() {
            ESDocumentPurchaser eSDocumentPurchaser = new ESDocumentPurchaser(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Purchasers", 5, ""), new ESDRecordPurchaser[0], null);
            eSDocumentPurchaser = new ESDocumentPurchaser(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Purchasers", 1, "Adaptor does not support exporting data."), new ESDRecordPurchaser[0], null);
            return eSDocumentPurchaser;
        }
    }
}
