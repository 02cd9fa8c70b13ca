/*
 * Supplies the adaptor's locations, payment types and several unsupported export documents to the
 * connector framework. getLocations is the only method here that reads the warehouse database. It
 * opens a SQL Server connection from adaptor properties and runs the "warehouseproduct" mapped
 * query first, grouping stock quantities by location ID. It then runs the "warehouse" mapped query
 * on the same connection and attaches each location's grouped stock to the matching location
 * record. getPaymentTypes returns a fixed list built in code, while the item relation, item group,
 * surcharge and purchaser methods return empty documents whose status stays at the unknown-error
 * result.
 */
using System;
using EcommerceStandardsDocuments;
using ConnectorLibrary;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace AdaptorWelbedexWMS9
{
    public partial class AdaptorWelbedexWMS9 : ConnectorLibrary.Adaptor
    {
        /// <summary>
        /// Builds the location export in two passes over one connection. The result document starts
        /// as an unknown error and only the dataProcessed flag at the end switches it to success,
        /// so each failure keeps the error status and message set by its own branch.
        /// </summary>
        public override ESDocumentLocation getLocations()
        {
            // Logged at debug level before any mapping check, so every call is logged even when
            // configuration is incomplete.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get warehouses in WelbedexWMS9 Adaptor.", "", MessageLogEvent.DEBUG);

            // Setup return values
            ESDocumentLocation doc = new ESDocumentLocation(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain warehouses from the accounting/ERP system. Please inform us of this issue.", new ESDRecordLocation[] { }, null);
            List<ESDRecordLocation> dataRecords = new List<ESDRecordLocation>();
            ESDRecordLocation dataRecord = null;
            Boolean dataProcessed = false;
            // Filled only after both queries succeed; it carries the column lists for the location
            // and stock fields in the returned document.
            Dictionary<string, string> locConfigList = new Dictionary<string, string>();
            // Stock rows grouped by trimmed location ID, built by the first query and read while
            // processing the second. For example, rows (W1,P1,5), (W1,P2,0), (W2,P1,3) give W1 ->
            // [P1,P2] and W2 -> [P1].
            Dictionary<string, List<ESDRecordStockQuantity>> productList = new Dictionary<string, List<ESDRecordStockQuantity>>();

            AdaptorDataMapping warehouseDataMapping = null;
            AdaptorDataMapping warehouseProductDataMapping = null;
            // Check if data maps are loaded
            if (adaptorDataMappingList.ContainsKey("warehouse"))
            {
                warehouseDataMapping = adaptorDataMappingList["warehouse"];
            }
            if (adaptorDataMappingList.ContainsKey("warehouseproduct"))
            {
                warehouseProductDataMapping = adaptorDataMappingList["warehouseproduct"];
            }

            // The warehouse mapping needs a non-empty built query, while the stock mapping only
            // has to exist here. Its own query and key fields are checked later, so a stock
            // mapping with an empty query still yields locations, just without stock.
            if (warehouseDataMapping != null && warehouseDataMapping.builtDataQuery.Length > 0 && warehouseProductDataMapping != null)
            {
                try
                {

                    // Build WelbedexWMS9 SQL Connection String
                    SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder();
                    // Connection details come from four adaptor properties and use SQL Server user
                    // ID and password authentication.
                    csb.DataSource = this.properties.getAdaptorProperty("DataSourceURI");
                    csb.InitialCatalog = this.properties.getAdaptorProperty("DataSourceSchema");
                    csb.UserID = this.properties.getAdaptorProperty("DataSourceUserID");
                    csb.Password = this.properties.getAdaptorProperty("DataSourcePassword");

                    SqlConnection conn = new SqlConnection(csb.ConnectionString);
                    // A failure to open lands in the outer catch, which reports a connection
                    // problem rather than a data error.
                    conn.Open();

                    try
                    {
                        // Get Product Stock Levels
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to obtain warehouse product data in WelbedexWMS9 Adaptor.", "", MessageLogEvent.DEBUG);
                        // Stock is loaded only when the stock query was built and it maps both key
                        // fields; otherwise this pass is skipped and locations are returned
                        // without productStock.
                        if (warehouseProductDataMapping.builtDataQuery.Length > 0 && warehouseProductDataMapping.exportFieldMap.ContainsKey("keyLocationID") && warehouseProductDataMapping.exportFieldMap.ContainsKey("keyProductID"))
                        {
                            SqlCommand onlineCatalogCmd1 = new SqlCommand(warehouseProductDataMapping.builtDataQuery, conn);
                            SqlDataReader onlineCatalogReader1 = onlineCatalogCmd1.ExecuteReader();

                            while (onlineCatalogReader1.Read())
                            {
                                ESDRecordStockQuantity prodStock = new ESDRecordStockQuantity();

                                // Rows with a null location ID or product ID are dropped, since
                                // they could be neither grouped nor matched to a location.
                                if (onlineCatalogReader1[warehouseProductDataMapping.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value && onlineCatalogReader1[warehouseProductDataMapping.getDataMappingFieldAlias("keyProductID")] != DBNull.Value)
                                {
                                    // Trimmed so that it matches the trimmed keyLocationID read
                                    // from the warehouse query; a padded value such as "W1 " still
                                    // groups under "W1".
                                    string keyLocationID = onlineCatalogReader1[warehouseProductDataMapping.getDataMappingFieldAlias("keyLocationID")].ToString().Trim();
                                    prodStock.keyProductID = onlineCatalogReader1[warehouseProductDataMapping.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                                    // qtyAvailable is set only when it is mapped and non-null;
                                    // otherwise the record keeps its default quantity.
                                    if (warehouseProductDataMapping.exportFieldMap.ContainsKey("qtyAvailable") && onlineCatalogReader1[warehouseProductDataMapping.getDataMappingFieldAlias("qtyAvailable")] != DBNull.Value)
                                    {
                                        prodStock.qtyAvailable = Convert.ToDecimal(onlineCatalogReader1[warehouseProductDataMapping.getDataMappingFieldAlias("qtyAvailable")]);
                                    }

                                    // Appends to an existing group or starts a new one, so
                                    // repeated location IDs accumulate all their products in query
                                    // order.
                                    if (productList.ContainsKey(keyLocationID))
                                    {
                                        productList[keyLocationID].Add(prodStock);
                                    }
                                    else
                                    {
                                        productList.Add(keyLocationID, new List<ESDRecordStockQuantity> { prodStock });
                                    }
                                }
                            }
                            // The reader must be closed before the warehouse query runs. A
                            // SqlConnection without multiple active result sets allows only one
                            // open reader at a time, so the second ExecuteReader on this
                            // connection would otherwise fail.
                            onlineCatalogReader1.Close();
                        }

                        // Get Record data
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to obtain warehouse data in WelbedexWMS9 Adaptor.", "", MessageLogEvent.DEBUG);
                        // The warehouse query runs even when the stock pass was skipped, in which
                        // case locations are exported without stock.
                        SqlCommand onlineCatalogCmd = new SqlCommand(warehouseDataMapping.builtDataQuery, conn);
                        SqlDataReader onlineCatalogReader = onlineCatalogCmd.ExecuteReader();

                        while (onlineCatalogReader.Read())
                        {
                            // A fresh record is made for each row. Each field below is copied only
                            // when the mapping defines it and the column is non-null; otherwise it
                            // keeps the record's default.
                            dataRecord = new ESDRecordLocation();

                            if (warehouseDataMapping.exportFieldMap.ContainsKey("keyLocationID") && onlineCatalogReader[warehouseDataMapping.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value)
                            {
                                // Trimmed like the stock query's value, because this is the key
                                // used to attach the grouped stock further down.
                                dataRecord.keyLocationID = onlineCatalogReader[warehouseDataMapping.getDataMappingFieldAlias("keyLocationID")].ToString().Trim();
                            }

                            if (warehouseDataMapping.exportFieldMap.ContainsKey("locationCode") && onlineCatalogReader[warehouseDataMapping.getDataMappingFieldAlias("locationCode")] != DBNull.Value)
                            {
                                dataRecord.locationCode = onlineCatalogReader[warehouseDataMapping.getDataMappingFieldAlias("locationCode")].ToString().Trim();
                            }

                            if (warehouseDataMapping.exportFieldMap.ContainsKey("locationName") && onlineCatalogReader[warehouseDataMapping.getDataMappingFieldAlias("locationName")] != DBNull.Value)
                            {
                                dataRecord.locationName = onlineCatalogReader[warehouseDataMapping.getDataMappingFieldAlias("locationName")].ToString().Trim();
                            }

                            if (warehouseDataMapping.exportFieldMap.ContainsKey("address1") && onlineCatalogReader[warehouseDataMapping.getDataMappingFieldAlias("address1")] != DBNull.Value)
                            {
                                dataRecord.address1 = onlineCatalogReader[warehouseDataMapping.getDataMappingFieldAlias("address1")].ToString().Trim();
                            }

                            if (warehouseDataMapping.exportFieldMap.ContainsKey("address2") && onlineCatalogReader[warehouseDataMapping.getDataMappingFieldAlias("address2")] != DBNull.Value)
                            {
                                dataRecord.address2 = onlineCatalogReader[warehouseDataMapping.getDataMappingFieldAlias("address2")].ToString().Trim();
                            }

                            if (warehouseDataMapping.exportFieldMap.ContainsKey("address3") && onlineCatalogReader[warehouseDataMapping.getDataMappingFieldAlias("address3")] != DBNull.Value)
                            {
                                dataRecord.address3 = onlineCatalogReader[warehouseDataMapping.getDataMappingFieldAlias("address3")].ToString().Trim();
                            }

                            if (warehouseDataMapping.exportFieldMap.ContainsKey("region") && onlineCatalogReader[warehouseDataMapping.getDataMappingFieldAlias("region")] != DBNull.Value)
                            {
                                dataRecord.region = onlineCatalogReader[warehouseDataMapping.getDataMappingFieldAlias("region")].ToString().Trim();
                            }

                            if (warehouseDataMapping.exportFieldMap.ContainsKey("country") && onlineCatalogReader[warehouseDataMapping.getDataMappingFieldAlias("country")] != DBNull.Value)
                            {
                                dataRecord.country = onlineCatalogReader[warehouseDataMapping.getDataMappingFieldAlias("country")].ToString().Trim();
                            }

                            if (warehouseDataMapping.exportFieldMap.ContainsKey("postcode") && onlineCatalogReader[warehouseDataMapping.getDataMappingFieldAlias("postcode")] != DBNull.Value)
                            {
                                dataRecord.postcode = onlineCatalogReader[warehouseDataMapping.getDataMappingFieldAlias("postcode")].ToString().Trim();
                            }

                            if (warehouseDataMapping.exportFieldMap.ContainsKey("contact") && onlineCatalogReader[warehouseDataMapping.getDataMappingFieldAlias("contact")] != DBNull.Value)
                            {
                                dataRecord.contact = onlineCatalogReader[warehouseDataMapping.getDataMappingFieldAlias("contact")].ToString().Trim();
                            }

                            if (warehouseDataMapping.exportFieldMap.ContainsKey("phone") && onlineCatalogReader[warehouseDataMapping.getDataMappingFieldAlias("phone")] != DBNull.Value)
                            {
                                dataRecord.phone = onlineCatalogReader[warehouseDataMapping.getDataMappingFieldAlias("phone")].ToString().Trim();
                            }

                            if (warehouseDataMapping.exportFieldMap.ContainsKey("fax") && onlineCatalogReader[warehouseDataMapping.getDataMappingFieldAlias("fax")] != DBNull.Value)
                            {
                                dataRecord.fax = onlineCatalogReader[warehouseDataMapping.getDataMappingFieldAlias("fax")].ToString().Trim();
                            }

                            if (warehouseDataMapping.exportFieldMap.ContainsKey("email") && onlineCatalogReader[warehouseDataMapping.getDataMappingFieldAlias("email")] != DBNull.Value)
                            {
                                dataRecord.email = onlineCatalogReader[warehouseDataMapping.getDataMappingFieldAlias("email")].ToString().Trim();
                            }

                            if (warehouseDataMapping.exportFieldMap.ContainsKey("website") && onlineCatalogReader[warehouseDataMapping.getDataMappingFieldAlias("website")] != DBNull.Value)
                            {
                                dataRecord.website = onlineCatalogReader[warehouseDataMapping.getDataMappingFieldAlias("website")].ToString().Trim();
                            }

                            if (warehouseDataMapping.exportFieldMap.ContainsKey("locationType") && onlineCatalogReader[warehouseDataMapping.getDataMappingFieldAlias("locationType")] != DBNull.Value)
                            {
                                dataRecord.locationType = onlineCatalogReader[warehouseDataMapping.getDataMappingFieldAlias("locationType")].ToString().Trim();
                            }

                            if (warehouseDataMapping.exportFieldMap.ContainsKey("isGeographic") && onlineCatalogReader[warehouseDataMapping.getDataMappingFieldAlias("isGeographic")] != DBNull.Value)
                            {
                                // The value is normalized: only an exact trimmed "Y" gives "Y", so
                                // "y", "1" or "Yes" become "N". When the field is unmapped or
                                // null, the record's value is left untouched.
                                String tmpIsGeographic = onlineCatalogReader[warehouseDataMapping.getDataMappingFieldAlias("isGeographic")].ToString().Trim();

                                dataRecord.isGeographic = "N";
                                if (tmpIsGeographic == "Y")
                                {
                                    dataRecord.isGeographic = "Y";
                                }
                            }

                            if (warehouseDataMapping.exportFieldMap.ContainsKey("isActive") && onlineCatalogReader[warehouseDataMapping.getDataMappingFieldAlias("isActive")] != DBNull.Value)
                            {
                                dataRecord.isActive = onlineCatalogReader[warehouseDataMapping.getDataMappingFieldAlias("isActive")].ToString().Trim();
                            }

                            // Any value other than exactly "N" becomes "Y"; "n", "0" and "Active"
                            // all become "Y", so only an explicit "N" marks a location inactive.
                            if (dataRecord.isActive != "N")
                            {
                                dataRecord.isActive = "Y";
                            }

                            // Attaches the stock grouped in the first pass. A location with no
                            // stock rows keeps its default productStock, and stock rows whose
                            // location ID this query does not return are never exported.
                            if (productList.ContainsKey(dataRecord.keyLocationID))
                            {
                                dataRecord.productStock = productList[dataRecord.keyLocationID].ToArray();
                            }

                            dataRecords.Add(dataRecord);
                        }

                        // Both keys go into a dictionary created fresh for this call, so no
                        // duplicate-key case arises here.
                        locConfigList.Add("dataFieldsLocation", generateColumnList(warehouseDataMapping.exportFieldMap));
                        locConfigList.Add("dataFieldsLocationStock", generateColumnList(warehouseProductDataMapping.exportFieldMap));
                        // Set only after both passes and the config building finish; any exception
                        // before this point leaves it false and keeps the error status.
                        dataProcessed = true;

                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Warehouse data obtained from WelbedexWMS9 Adaptor data source.", warehouseDataMapping.builtDataQuery + "; " + warehouseProductDataMapping.builtDataQuery, MessageLogEvent.DEBUG);
                    }
                    catch (Exception exc1)
                    {
                        // The inner catch covers query and mapping errors raised after the
                        // connection opened. It records a data source processing error, and
                        // execution then continues to Close.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Warehouse data from WelbedexWMS9 Adaptor data source.", exc1.Message, MessageLogEvent.ERROR);

                        doc.message = "An error occurred whilst trying to obtain Warehouse data from Welbedex Warehouse Management System. Either Welbedex Warehouse Management System's data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        doc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    
                    // Runs after both normal completion and the inner catch. If Close throws after
                    // the data was read, the outer catch sets a connection error, but
                    // dataProcessed is already true, so the final block still replaces it with
                    // success.
                    conn.Close();
                }
                catch (Exception exc)
                {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to Welbedex Warehouse Management System datasource or close its connection.", exc.Message, MessageLogEvent.ERROR);

                    doc.message = "The Warehouses could not be retrived from Welbedex Warehouse Management System due to Connector application being unable to connect to Welbedex Warehouse Management System. Please review the credentials of the accounting/ERP system within the Connector application.";
                    doc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
                
            }
            else
            {
                // Reached when either mapping is missing or the warehouse query is empty; no
                // connection is attempted.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);

                doc.message = "The Warehouses could not be retrives from Welbedex Warehouse Management System due to the Warehouses Export not being configured correctly. Please review the Connector application's Warehouse export.";
                doc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            
            // Overwrites whatever status and message were set above, and is the only path that
            // puts records and configs into the document.
            if (dataProcessed)
            {
                doc.dataRecords = dataRecords.ToArray();
                doc.configs = locConfigList;
                doc.resultStatus = WebResultConstants.RESULT_SUCCESS;
                doc.message = "Data successfully obtained.";
            }

            return doc;
        }

        /// <summary>
        /// Returns an empty relation list with the unknown-error status and touches no database.
        /// The document returned is the second one built, whose message is made with the
        /// not-supported text.
        /// </summary>
        public override ESDocumentItemRelation getItemRelations()
        {
            ESDocumentItemRelation doc = new ESDocumentItemRelation(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Item Relations", 5, ""), new ESDRecordItemRelation[] { });

            doc = new ESDocumentItemRelation(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Item Relations", 1, "Adaptor does not support exporting data."), new ESDRecordItemRelation[] { });
            
            return doc;
        }

        /// <summary>
        /// Follows the same pattern as getItemRelations for item groups: no query, an empty record
        /// array and the unknown-error status with the not-supported message.
        /// </summary>
        public override ESDocumentItemGroup getItemGroups()
        {
            ESDocumentItemGroup doc = new ESDocumentItemGroup(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Item Groups", 5, ""), new ESDRecordItemGroup[] { });

            doc = new ESDocumentItemGroup(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Item Groups", 1, "Adaptor does not support exporting data."), new ESDRecordItemGroup[] { });
            
            return doc;
        }

        /// <summary>
        /// Follows the same pattern for surcharges: an empty record array, no database access and
        /// the unknown-error status.
        /// </summary>
        public override ESDocumentSurcharge getSurcharges()
        {
            ESDocumentSurcharge doc = new ESDocumentSurcharge(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Surcharges", 5, ""), new ESDRecordSurcharge[] { });

            doc = new ESDocumentSurcharge(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Surcharges", 1, "Adaptor does not support exporting data."), new ESDRecordSurcharge[] { });
            
            return doc;
        }

        /// <summary>
        /// Payment types are fixed in code rather than read from the warehouse database, so the
        /// same seven records come back on every call.
        /// </summary>
        public override ESDocumentPaymentType getPaymentTypes()
        {
            ESDocumentPaymentType doc = new ESDocumentPaymentType(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Payment Types", 5, ""), new ESDRecordPaymentType[] { });
            List<ESDRecordPaymentType> dataRecords = new List<ESDRecordPaymentType>();
            Dictionary<string, string> configRecords = new Dictionary<string, string>();
            
            ESDRecordPaymentType dataRecord = new ESDRecordPaymentType();
            // Each record uses the same two-letter value for keyPaymentTypeID and paymentTypeCode,
            // while paymentMethod carries the category name.
            dataRecord.keyPaymentTypeID = "CC";
            dataRecord.paymentMethod = "CREDITCARD";
            dataRecord.paymentTypeCode = "CC";
            dataRecord.paymentTypeLabel = "Credit Card";
            dataRecord.description = "Pay By Credit Card";
            dataRecords.Add(dataRecord);

            dataRecord = new ESDRecordPaymentType();
            dataRecord.keyPaymentTypeID = "DD";
            dataRecord.paymentMethod = "DIRECTDEPOSIT";
            dataRecord.paymentTypeCode = "DD";
            dataRecord.paymentTypeLabel = "Direct Deposit";
            dataRecord.description = "Pay By Direct Deposit";
            dataRecords.Add(dataRecord);

            dataRecord = new ESDRecordPaymentType();
            dataRecord.keyPaymentTypeID = "PP";
            dataRecord.paymentMethod = "PROPRIETARY";
            dataRecord.paymentTypeCode = "PP";
            // PayPal is listed under the PROPRIETARY method category rather than under a method of
            // its own.
            dataRecord.paymentTypeLabel = "PayPal";
            dataRecord.description = "Pay By PayPal";
            dataRecords.Add(dataRecord);

            dataRecord = new ESDRecordPaymentType();
            dataRecord.keyPaymentTypeID = "RQ";
            dataRecord.paymentMethod = "QUOTE";
            dataRecord.paymentTypeCode = "RQ";
            dataRecord.paymentTypeLabel = "Running Quote";
            dataRecord.description = "Request A Quote";
            dataRecords.Add(dataRecord);

            dataRecord = new ESDRecordPaymentType();
            dataRecord.keyPaymentTypeID = "AC";
            dataRecord.paymentMethod = "ACCOUNT";
            dataRecord.paymentTypeCode = "AC";
            dataRecord.paymentTypeLabel = "On Account";
            dataRecord.description = "Pay Later On Account";
            dataRecords.Add(dataRecord);

            dataRecord = new ESDRecordPaymentType();
            dataRecord.keyPaymentTypeID = "CD";
            dataRecord.paymentMethod = "COD";
            dataRecord.paymentTypeCode = "CD";
            dataRecord.paymentTypeLabel = "Cash On Delivery";
            dataRecord.description = "Pay Cash On Delivery";
            dataRecords.Add(dataRecord);

            dataRecord = new ESDRecordPaymentType();
            dataRecord.keyPaymentTypeID = "NA";
            dataRecord.paymentMethod = "NONE";
            dataRecord.paymentTypeCode = "NA";
            dataRecord.paymentTypeLabel = "No Payment";
            dataRecord.description = "No Payment Required";
            dataRecords.Add(dataRecord);
            
            // The dataFields value names the five fields set on every record, in the same order,
            // as one comma-separated string with no spaces.
            configRecords.Add("dataFields", "keyPaymentTypeID,paymentMethod,paymentTypeCode,paymentTypeLabel,description");
            // Replaces the initial unknown-error document with a success result. The record array
            // keeps the order in which records were added: CC, DD, PP, RQ, AC, CD, NA.
            doc = new ESDocumentPaymentType(WebResultConstants.RESULT_SUCCESS, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Payment Types", 1, ""), dataRecords.ToArray(), configRecords);

            return doc;
        }

        /// <summary>
        /// Follows the same pattern for purchasers: an empty record array with the unknown-error
        /// status and no database access.
        /// </summary>
        public override ESDocumentPurchaser getPurchasers()
        {
            ESDocumentPurchaser doc = new ESDocumentPurchaser(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Purchasers", 5, ""), new ESDRecordPurchaser[] { });

            doc = new ESDocumentPurchaser(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Purchasers", 1, "Adaptor does not support exporting data."), new ESDRecordPurchaser[] { });
            
            return doc;
        }
    }
}
