/*
 * Reads product rows from a SQL Server export query and returns them as a product document, with
 * each product carrying the sell units gathered from a second, optional query. getProducts first
 * runs the sell-unit query, if one is mapped, and groups its rows into a dictionary keyed by
 * upper-cased product key. It then runs the product query, builds one record per row that has a
 * product key, and attaches the matching sell-unit list from that dictionary. The sell-unit pass
 * must finish first, since the product pass only reads it, and a failed sell-unit query stops the
 * product query from running at all. The document starts as an unknown error and becomes success
 * only once the product query has been read to its end.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Policy;

namespace AdaptorGeneric1 {
    public partial class AdaptorDataSourceTypeMSSQLServer {
        /// <summary>
        /// Builds the whole product document in one call; sellUnitsDataExport may be null, in which
        /// case products are returned without sell units, while dataExport must hold a SQL Server
        /// data source with a built query.
        /// </summary>
        public static EcommerceStandardsDocuments.ESDocumentProduct getProducts(AdaptorGeneric1 adaptor, ConnectorLibrary.AdaptorDataMapping dataExport, ConnectorLibrary.AdaptorDataMapping sellUnitsDataExport) {
            // Starts as an unknown-error result with no records and no configs, so any path that
            // does not reach the success block at the end still returns this status or a more
            // specific error set in one of the catch blocks.
            EcommerceStandardsDocuments.ESDocumentProduct document = new EcommerceStandardsDocuments.ESDocumentProduct(
                ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN,
                ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product", 5, "", DATA_SOURCE_INTERNAL_NAME),
                null,
                null
            );

            // Filled only by the product pass and copied into the document only when that pass
            // reads every row without an exception.
            List<EcommerceStandardsDocuments.ESDRecordProduct> records = new List<EcommerceStandardsDocuments.ESDRecordProduct>();
            // Reused across rows; each qualifying product row replaces it with a new record before
            // it is added to the list.
            EcommerceStandardsDocuments.ESDRecordProduct record = null;
            // Set true only after the product reader loop ends without error; it alone decides
            // whether records, configs and the success status go into the document.
            bool importSuccessStatus = false;
            // Stays true when the sell-unit pass is skipped or succeeds; only a caught sell-unit
            // query error sets it false, which skips the product query entirely.
            bool isImportableSellUnits = true;
            // Gets a single "dataFields" entry on success; a fresh dictionary each call means the
            // Add below cannot meet an existing key.
            Dictionary<string, string> configs = new Dictionary<string, string>();
            // Maps an upper-cased product key to every sell unit read for it, so lookups from the
            // product pass are case-insensitive for keys that differ only in letter case.
            Dictionary<string, List<EcommerceStandardsDocuments.ESDRecordSellUnit>> productSellUnits = new Dictionary<string, List<EcommerceStandardsDocuments.ESDRecordSellUnit>>();

            try {
                //generate sell unit dictionaries
                if (sellUnitsDataExport != null && sellUnitsDataExport.adaptorDataSource != null && sellUnitsDataExport.adaptorDataSource.dataSourceTypeID == (int)ConnectorLibrary.AdaptorDataSource.DataSourceTypes.MSSQLSERVER && sellUnitsDataExport.exportFieldMap.ContainsKey("keySellUnitID") && sellUnitsDataExport.exportFieldMap.ContainsKey("keyProductID")) {
                    // The cast is safe here because the condition above has already checked the
                    // data source type ID.
                    ConnectorLibrary.AdaptorDataSourceMSSQLServer sellUnitDataSource = (ConnectorLibrary.AdaptorDataSourceMSSQLServer)sellUnitsDataExport.adaptorDataSource;
                    // The connection string is built from the mapped location, catalog, user name
                    // and password, so SQL login credentials are used for this connection.
                    SqlConnectionStringBuilder sellUnitSqlConnectionStringBuilder = new SqlConnectionStringBuilder();
                    sellUnitSqlConnectionStringBuilder.DataSource = sellUnitDataSource.dataSourceLocation;
                    sellUnitSqlConnectionStringBuilder.InitialCatalog = sellUnitDataSource.dataSourceName;
                    sellUnitSqlConnectionStringBuilder.UserID = sellUnitDataSource.dataSourceUserName;
                    sellUnitSqlConnectionStringBuilder.Password = sellUnitDataSource.dataSourceUserPassword;

                    SqlConnection sellUnitSqlConnection = new SqlConnection(sellUnitSqlConnectionStringBuilder.ConnectionString);
                    // A failure to open throws past the inner try, so it lands in the outer catch
                    // and is reported as an incorrect connector configuration rather than a
                    // processing error.
                    sellUnitSqlConnection.Open();

                    try {
                        // Runs the prebuilt query text of the sell-unit export as given; no
                        // parameters are added here.
                        SqlCommand sellUnitSqlCommand = new SqlCommand(sellUnitsDataExport.builtDataQuery, sellUnitSqlConnection);
                        SqlDataReader sellUnitSqlDataReader = sellUnitSqlCommand.ExecuteReader();

                        // Rows are streamed one at a time, so the dictionary grows as the query is
                        // read rather than after it finishes.
                        while (sellUnitSqlDataReader.Read()) {
                            // A row needs non-null values in both key columns; a column alias
                            // missing from the result set makes the indexer throw, which is caught
                            // below as a processing error.
                            if (sellUnitSqlDataReader[sellUnitsDataExport.getDataMappingFieldAlias("keySellUnitID")] != DBNull.Value && sellUnitSqlDataReader[sellUnitsDataExport.getDataMappingFieldAlias("keyProductID")] != DBNull.Value) {
                                // Despite its name, this variable holds the trimmed sell-unit key
                                // of the row, which is stored as keySellUnitID below.
                                String productID = sellUnitSqlDataReader[sellUnitsDataExport.getDataMappingFieldAlias("keySellUnitID")].ToString().Trim();
                                String keyProductID = sellUnitSqlDataReader[sellUnitsDataExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();

                                // Keys that are empty or only whitespace after trimming are
                                // dropped, so such rows add no sell unit to any product.
                                if (!String.IsNullOrWhiteSpace(productID) && !String.IsNullOrWhiteSpace(keyProductID)) {
                                    List<EcommerceStandardsDocuments.ESDRecordSellUnit> sellUnits;
                                    EcommerceStandardsDocuments.ESDRecordSellUnit sellUnit = new EcommerceStandardsDocuments.ESDRecordSellUnit();

                                    sellUnit.keySellUnitID = productID;

                                    // Each optional field is read only when the export maps it;
                                    // unmapped fields are left as the record type's defaults.
                                    if (sellUnitsDataExport.exportFieldMap.ContainsKey("baseQuantity")) {
                                        try {
                                            // Numeric fields have no DBNull check, so a null
                                            // column makes Convert.ToDecimal throw and the empty
                                            // catch leaves the field unassigned instead of setting
                                            // it to zero.
                                            sellUnit.baseQuantity = Convert.ToDecimal(sellUnitSqlDataReader[sellUnitsDataExport.getDataMappingFieldAlias("baseQuantity")]);
                                        }
                                        catch { }
                                    }
                                    if (sellUnitsDataExport.exportFieldMap.ContainsKey("parentQuantity")) {
                                        try {
                                            sellUnit.parentQuantity = Convert.ToDecimal(sellUnitSqlDataReader[sellUnitsDataExport.getDataMappingFieldAlias("parentQuantity")]);
                                        }
                                        catch { }
                                    }
                                    if (sellUnitsDataExport.exportFieldMap.ContainsKey("minOrderQuantity")) {
                                        try {
                                            sellUnit.minOrderQuantity = Convert.ToDecimal(sellUnitSqlDataReader[sellUnitsDataExport.getDataMappingFieldAlias("minOrderQuantity")]);
                                        }
                                        catch { }
                                    }
                                    if (sellUnitsDataExport.exportFieldMap.ContainsKey("incrementOrderQuantity")) {
                                        try {
                                            sellUnit.incrementOrderQuantity = Convert.ToDecimal(sellUnitSqlDataReader[sellUnitsDataExport.getDataMappingFieldAlias("incrementOrderQuantity")]);
                                        }
                                        catch { }
                                    }
                                    if (sellUnitsDataExport.exportFieldMap.ContainsKey("width")) {
                                        try {
                                            sellUnit.width = Convert.ToDecimal(sellUnitSqlDataReader[sellUnitsDataExport.getDataMappingFieldAlias("width")]);
                                        }
                                        catch { }
                                    }
                                    if (sellUnitsDataExport.exportFieldMap.ContainsKey("packageWidth")) {
                                        try {
                                            sellUnit.packageWidth = Convert.ToDecimal(sellUnitSqlDataReader[sellUnitsDataExport.getDataMappingFieldAlias("packageWidth")]);
                                        }
                                        catch { }
                                    }
                                    // Text fields are read without a DBNull check; a null column
                                    // converts through DBNull.ToString to an empty string rather
                                    // than being left unset.
                                    if (sellUnitsDataExport.exportFieldMap.ContainsKey("widthUnitMeasureCode")) {
                                        sellUnit.widthUnitMeasureCode = sellUnitSqlDataReader[sellUnitsDataExport.getDataMappingFieldAlias("widthUnitMeasureCode")].ToString().Trim();
                                    }
                                    if (sellUnitsDataExport.exportFieldMap.ContainsKey("height")) {
                                        try {
                                            sellUnit.height = Convert.ToDecimal(sellUnitSqlDataReader[sellUnitsDataExport.getDataMappingFieldAlias("height")]);
                                        }
                                        catch { }
                                    }
                                    if (sellUnitsDataExport.exportFieldMap.ContainsKey("packageHeight")) {
                                        try {
                                            sellUnit.packageHeight = Convert.ToDecimal(sellUnitSqlDataReader[sellUnitsDataExport.getDataMappingFieldAlias("packageHeight")]);
                                        }
                                        catch { }
                                    }
                                    if (sellUnitsDataExport.exportFieldMap.ContainsKey("heightUnitMeasureCode")) {
                                        sellUnit.heightUnitMeasureCode = sellUnitSqlDataReader[sellUnitsDataExport.getDataMappingFieldAlias("heightUnitMeasureCode")].ToString().Trim();
                                    }
                                    if (sellUnitsDataExport.exportFieldMap.ContainsKey("depth")) {
                                        try {
                                            sellUnit.depth = Convert.ToDecimal(sellUnitSqlDataReader[sellUnitsDataExport.getDataMappingFieldAlias("depth")]);
                                        }
                                        catch { }
                                    }
                                    if (sellUnitsDataExport.exportFieldMap.ContainsKey("packageDepth")) {
                                        try {
                                            sellUnit.packageDepth = Convert.ToDecimal(sellUnitSqlDataReader[sellUnitsDataExport.getDataMappingFieldAlias("packageDepth")]);
                                        }
                                        catch { }
                                    }
                                    if (sellUnitsDataExport.exportFieldMap.ContainsKey("depthUnitMeasureCode")) {
                                        sellUnit.depthUnitMeasureCode = sellUnitSqlDataReader[sellUnitsDataExport.getDataMappingFieldAlias("depthUnitMeasureCode")].ToString().Trim();
                                    }
                                    if (sellUnitsDataExport.exportFieldMap.ContainsKey("weight")) {
                                        try {
                                            sellUnit.weight = Convert.ToDecimal(sellUnitSqlDataReader[sellUnitsDataExport.getDataMappingFieldAlias("weight")]);
                                        }
                                        catch { }
                                    }
                                    if (sellUnitsDataExport.exportFieldMap.ContainsKey("packageWeight")) {
                                        try {
                                            sellUnit.packageWeight = Convert.ToDecimal(sellUnitSqlDataReader[sellUnitsDataExport.getDataMappingFieldAlias("packageWeight")]);
                                        }
                                        catch { }
                                    }
                                    if (sellUnitsDataExport.exportFieldMap.ContainsKey("weightUnitMeasureCode")) {
                                        sellUnit.weightUnitMeasureCode = sellUnitSqlDataReader[sellUnitsDataExport.getDataMappingFieldAlias("weightUnitMeasureCode")].ToString().Trim();
                                    }
                                    // The label is trimmed like the other text fields, so a value
                                    // of "  Box " is stored as "Box".
                                    if (sellUnitsDataExport.exportFieldMap.ContainsKey("sellUnitLabel")) {
                                        sellUnit.sellUnitLabel = sellUnitSqlDataReader[sellUnitsDataExport.getDataMappingFieldAlias("sellUnitLabel")].ToString().Trim();
                                    }
                                    // The parent sell-unit key is copied as text only; no check is
                                    // made here that it matches another sell unit read in this
                                    // pass.
                                    if (sellUnitsDataExport.exportFieldMap.ContainsKey("keySellUnitParentID")) {
                                        sellUnit.keySellUnitParentID = sellUnitSqlDataReader[sellUnitsDataExport.getDataMappingFieldAlias("keySellUnitParentID")].ToString().Trim();
                                    }
                                    // Unlike the other sell-unit fields, this flag is checked for
                                    // DBNull, so a null column leaves it unset instead of becoming
                                    // "N".
                                    if (sellUnitsDataExport.exportFieldMap.ContainsKey("isPricedOffBaseUnit") && sellUnitSqlDataReader[sellUnitsDataExport.getDataMappingFieldAlias("isPricedOffBaseUnit")] != DBNull.Value) {
                                        String valueIsPricedOffBaseUnit = sellUnitSqlDataReader[sellUnitsDataExport.getDataMappingFieldAlias("isPricedOffBaseUnit")].ToString().Trim();
                                        // Normalises the flag to "Y" or "N": only an exact trimmed
                                        // "Y" becomes "Y", so "y", "Yes" or "1" all become "N".
                                        sellUnit.isPricedOffBaseUnit = "N";
                                        if (valueIsPricedOffBaseUnit == "Y") {
                                            sellUnit.isPricedOffBaseUnit = "Y";
                                        }
                                    }

                                    // Keys are upper-cased on both write and lookup, so rows keyed
                                    // "abc" and "ABC" land in the same list; sell units with the
                                    // same key for one product are all kept, in query order.
                                    if (productSellUnits.TryGetValue(keyProductID.ToUpper(), out sellUnits)) {
                                        sellUnits.Add(sellUnit);
                                    }
                                    else {
                                        // The first sell unit seen for a product creates its list,
                                        // so every dictionary entry holds at least one sell unit.
                                        productSellUnits.Add(keyProductID.ToUpper(), new List<EcommerceStandardsDocuments.ESDRecordSellUnit> { sellUnit });
                                    }
                                }
                            }
                        }

                        // Closes the reader before the connection so the product pass starts from
                        // a fully consumed sell-unit result.
                        sellUnitSqlDataReader.Close();
                    }
                    catch (Exception exception) {
                        // A query or read error in the sell-unit pass replaces the message with
                        // the exception text and marks a data source processing error.
                        document.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product", 4, exception.Message, DATA_SOURCE_INTERNAL_NAME);
                        document.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        // Clearing this flag makes the product pass below skip, so the document
                        // returns with the processing error and no records.
                        isImportableSellUnits = false;
                    }

                    // Reached after both a full read and a caught query error, because the inner
                    // catch absorbs those exceptions.
                    sellUnitSqlConnection.Close();
                }

                // Also true when no sell-unit export was configured, since the flag only turns
                // false inside the sell-unit catch.
                if (isImportableSellUnits) {
                    // This cast is not guarded by a type check; a non-SQL Server source throws an
                    // invalid cast exception that the outer catch reports as an incorrect
                    // configuration.
                    ConnectorLibrary.AdaptorDataSourceMSSQLServer productDataSource = (ConnectorLibrary.AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource;
                    SqlConnectionStringBuilder productSqlConnectionStringBuilder = new SqlConnectionStringBuilder();
                    productSqlConnectionStringBuilder.DataSource = productDataSource.dataSourceLocation;
                    productSqlConnectionStringBuilder.InitialCatalog = productDataSource.dataSourceName;
                    productSqlConnectionStringBuilder.UserID = productDataSource.dataSourceUserName;
                    productSqlConnectionStringBuilder.Password = productDataSource.dataSourceUserPassword;

                    SqlConnection productSqlConnection = new SqlConnection(productSqlConnectionStringBuilder.ConnectionString);
                    // As with the sell-unit connection, an open failure here skips the inner catch
                    // and goes to the outer configuration-error handler.
                    productSqlConnection.Open();

                    try {
                        SqlCommand productSqlCommand = new SqlCommand(dataExport.builtDataQuery, productSqlConnection);
                        // Executes the product export's prebuilt query text as given, with no
                        // parameters added.
                        SqlDataReader productSqlDataReader = productSqlCommand.ExecuteReader();

                        while (productSqlDataReader.Read()) {
                            // A row becomes a record only when the key field is mapped and not
                            // null; if keyProductID is unmapped, every row is skipped and the call
                            // still succeeds with zero records.
                            if (dataExport.exportFieldMap.ContainsKey("keyProductID") && productSqlDataReader[dataExport.getDataMappingFieldAlias("keyProductID")] != DBNull.Value) {
                                record = new EcommerceStandardsDocuments.ESDRecordProduct();
                                // The key is trimmed but not checked for blank text, so a key of
                                // spaces gives a record with an empty keyProductID.
                                record.keyProductID = productSqlDataReader[dataExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();

                                // Each text field below is copied only when it is mapped and not
                                // null, then trimmed; unmapped or null columns leave the record
                                // field unset.
                                if (dataExport.exportFieldMap.ContainsKey("productCode") && productSqlDataReader[dataExport.getDataMappingFieldAlias("productCode")] != DBNull.Value) {
                                    record.productCode = productSqlDataReader[dataExport.getDataMappingFieldAlias("productCode")].ToString().Trim();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("productSearchCode") && productSqlDataReader[dataExport.getDataMappingFieldAlias("productSearchCode")] != DBNull.Value) {
                                    record.productSearchCode = productSqlDataReader[dataExport.getDataMappingFieldAlias("productSearchCode")].ToString().Trim();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("name") && productSqlDataReader[dataExport.getDataMappingFieldAlias("name")] != DBNull.Value) {
                                    record.name = productSqlDataReader[dataExport.getDataMappingFieldAlias("name")].ToString().Trim();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("barcode") && productSqlDataReader[dataExport.getDataMappingFieldAlias("barcode")] != DBNull.Value) {
                                    record.barcode = productSqlDataReader[dataExport.getDataMappingFieldAlias("barcode")].ToString().Trim();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("barcodeInner") && productSqlDataReader[dataExport.getDataMappingFieldAlias("barcodeInner")] != DBNull.Value) {
                                    record.barcodeInner = productSqlDataReader[dataExport.getDataMappingFieldAlias("barcodeInner")].ToString().Trim();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("description1") && productSqlDataReader[dataExport.getDataMappingFieldAlias("description1")] != DBNull.Value) {
                                    record.description1 = productSqlDataReader[dataExport.getDataMappingFieldAlias("description1")].ToString().Trim();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("description2") && productSqlDataReader[dataExport.getDataMappingFieldAlias("description2")] != DBNull.Value) {
                                    record.description2 = productSqlDataReader[dataExport.getDataMappingFieldAlias("description2")].ToString().Trim();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("description3") && productSqlDataReader[dataExport.getDataMappingFieldAlias("description3")] != DBNull.Value) {
                                    record.description3 = productSqlDataReader[dataExport.getDataMappingFieldAlias("description3")].ToString().Trim();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("description4") && productSqlDataReader[dataExport.getDataMappingFieldAlias("description4")] != DBNull.Value) {
                                    record.description4 = productSqlDataReader[dataExport.getDataMappingFieldAlias("description4")].ToString().Trim();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("metaTitle") && productSqlDataReader[dataExport.getDataMappingFieldAlias("metaTitle")] != DBNull.Value) {
                                    record.metaTitle = productSqlDataReader[dataExport.getDataMappingFieldAlias("metaTitle")].ToString().Trim();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("metaDescription") && productSqlDataReader[dataExport.getDataMappingFieldAlias("metaDescription")] != DBNull.Value) {
                                    record.metaDescription = productSqlDataReader[dataExport.getDataMappingFieldAlias("metaDescription")].ToString().Trim();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("metaKeywords") && productSqlDataReader[dataExport.getDataMappingFieldAlias("metaKeywords")] != DBNull.Value) {
                                    record.metaKeywords = productSqlDataReader[dataExport.getDataMappingFieldAlias("metaKeywords")].ToString().Trim();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("productClass") && productSqlDataReader[dataExport.getDataMappingFieldAlias("productClass")] != DBNull.Value) {
                                    record.productClass = productSqlDataReader[dataExport.getDataMappingFieldAlias("productClass")].ToString().Trim();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("unit") && productSqlDataReader[dataExport.getDataMappingFieldAlias("unit")] != DBNull.Value) {
                                    record.unit = productSqlDataReader[dataExport.getDataMappingFieldAlias("unit")].ToString().Trim();
                                }

                                // Numeric product fields are guarded against DBNull, so only a
                                // value that is present but cannot convert reaches the catch.
                                if (dataExport.exportFieldMap.ContainsKey("packQuantity") && productSqlDataReader[dataExport.getDataMappingFieldAlias("packQuantity")] != DBNull.Value) {
                                    try {
                                        record.packQuantity = Convert.ToDecimal(productSqlDataReader[dataExport.getDataMappingFieldAlias("packQuantity")]);
                                    }
                                    catch {
                                        // A present but unconvertible value, such as the text
                                        // "abc", becomes zero here, whereas the same failure in
                                        // the sell-unit pass leaves the field unset.
                                        record.packQuantity = 0;
                                    }
                                }

                                if (dataExport.exportFieldMap.ContainsKey("packUnit") && productSqlDataReader[dataExport.getDataMappingFieldAlias("packUnit")] != DBNull.Value) {
                                    record.packUnit = productSqlDataReader[dataExport.getDataMappingFieldAlias("packUnit")].ToString().Trim();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("weightUnitMeasureCode") && productSqlDataReader[dataExport.getDataMappingFieldAlias("weightUnitMeasureCode")] != DBNull.Value) {
                                    record.weightUnitMeasureCode = productSqlDataReader[dataExport.getDataMappingFieldAlias("weightUnitMeasureCode")].ToString().Trim();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("weight") && productSqlDataReader[dataExport.getDataMappingFieldAlias("weight")] != DBNull.Value) {
                                    try {
                                        record.weight = Convert.ToDecimal(productSqlDataReader[dataExport.getDataMappingFieldAlias("weight")]);
                                    }
                                    catch {
                                        record.weight = 0;
                                    }
                                }

                                if (dataExport.exportFieldMap.ContainsKey("widthUnitMeasureCode") && productSqlDataReader[dataExport.getDataMappingFieldAlias("widthUnitMeasureCode")] != DBNull.Value) {
                                    record.widthUnitMeasureCode = productSqlDataReader[dataExport.getDataMappingFieldAlias("widthUnitMeasureCode")].ToString().Trim();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("width") && productSqlDataReader[dataExport.getDataMappingFieldAlias("width")] != DBNull.Value) {
                                    try {
                                        record.width = Convert.ToDecimal(productSqlDataReader[dataExport.getDataMappingFieldAlias("width")]);
                                    }
                                    catch {
                                        record.width = 0;
                                    }
                                }

                                if (dataExport.exportFieldMap.ContainsKey("heightUnitMeasureCode") && productSqlDataReader[dataExport.getDataMappingFieldAlias("heightUnitMeasureCode")] != DBNull.Value) {
                                    record.heightUnitMeasureCode = productSqlDataReader[dataExport.getDataMappingFieldAlias("heightUnitMeasureCode")].ToString().Trim();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("height") && productSqlDataReader[dataExport.getDataMappingFieldAlias("height")] != DBNull.Value) {
                                    try {
                                        record.height = Convert.ToDecimal(productSqlDataReader[dataExport.getDataMappingFieldAlias("height")]);
                                    }
                                    catch {
                                        record.height = 0;
                                    }
                                }

                                if (dataExport.exportFieldMap.ContainsKey("depthUnitMeasureCode") && productSqlDataReader[dataExport.getDataMappingFieldAlias("depthUnitMeasureCode")] != DBNull.Value) {
                                    record.depthUnitMeasureCode = productSqlDataReader[dataExport.getDataMappingFieldAlias("depthUnitMeasureCode")].ToString().Trim();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("depth") && productSqlDataReader[dataExport.getDataMappingFieldAlias("depth")] != DBNull.Value) {
                                    try {
                                        record.depth = Convert.ToDecimal(productSqlDataReader[dataExport.getDataMappingFieldAlias("depth")]);
                                    }
                                    catch {
                                        record.depth = 0;
                                    }
                                }

                                if (dataExport.exportFieldMap.ContainsKey("averageCost") && productSqlDataReader[dataExport.getDataMappingFieldAlias("averageCost")] != DBNull.Value) {
                                    try {
                                        record.averageCost = Convert.ToDecimal(productSqlDataReader[dataExport.getDataMappingFieldAlias("averageCost")]);
                                    }
                                    catch {
                                        record.averageCost = 0;
                                    }
                                }

                                if (dataExport.exportFieldMap.ContainsKey("warehouse") && productSqlDataReader[dataExport.getDataMappingFieldAlias("warehouse")] != DBNull.Value) {
                                    record.warehouse = productSqlDataReader[dataExport.getDataMappingFieldAlias("warehouse")].ToString().Trim();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("supplier") && productSqlDataReader[dataExport.getDataMappingFieldAlias("supplier")] != DBNull.Value) {
                                    record.supplier = productSqlDataReader[dataExport.getDataMappingFieldAlias("supplier")].ToString().Trim();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("brand") && productSqlDataReader[dataExport.getDataMappingFieldAlias("brand")] != DBNull.Value) {
                                    record.brand = productSqlDataReader[dataExport.getDataMappingFieldAlias("brand")].ToString().Trim();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("deliveryTimeNoStock") && productSqlDataReader[dataExport.getDataMappingFieldAlias("deliveryTimeNoStock")] != DBNull.Value) {
                                    record.deliveryTimeNoStock = productSqlDataReader[dataExport.getDataMappingFieldAlias("deliveryTimeNoStock")].ToString().Trim();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("deliveryTimeInStock") && productSqlDataReader[dataExport.getDataMappingFieldAlias("deliveryTimeInStock")] != DBNull.Value) {
                                    record.deliveryTimeInStock = productSqlDataReader[dataExport.getDataMappingFieldAlias("deliveryTimeInStock")].ToString().Trim();
                                }

                                if (dataExport.exportFieldMap.ContainsKey("stockQuantity") && productSqlDataReader[dataExport.getDataMappingFieldAlias("stockQuantity")] != DBNull.Value) {
                                    try {
                                        record.stockQuantity = Convert.ToDecimal(productSqlDataReader[dataExport.getDataMappingFieldAlias("stockQuantity")]);
                                    }
                                    catch {
                                        record.stockQuantity = 0;
                                    }
                                }

                                if (dataExport.exportFieldMap.ContainsKey("stockNoneQuantity") && productSqlDataReader[dataExport.getDataMappingFieldAlias("stockNoneQuantity")] != DBNull.Value) {
                                    try {
                                        record.stockNoneQuantity = Convert.ToDecimal(productSqlDataReader[dataExport.getDataMappingFieldAlias("stockNoneQuantity")]);
                                    }
                                    catch {
                                        record.stockNoneQuantity = 0;
                                    }
                                }

                                if (dataExport.exportFieldMap.ContainsKey("stockLowQuantity") && productSqlDataReader[dataExport.getDataMappingFieldAlias("stockLowQuantity")] != DBNull.Value) {
                                    try {
                                        record.stockLowQuantity = Convert.ToDecimal(productSqlDataReader[dataExport.getDataMappingFieldAlias("stockLowQuantity")]);
                                    }
                                    catch {
                                        record.stockLowQuantity = 0;
                                    }
                                }

                                // The date may arrive either as a number of milliseconds or as
                                // date text; both forms end up as milliseconds since the Unix
                                // epoch.
                                if (dataExport.exportFieldMap.ContainsKey("stockAvailableSinceDate") && productSqlDataReader[dataExport.getDataMappingFieldAlias("stockAvailableSinceDate")] != DBNull.Value) {
                                    String stockAvailableSinceDate = productSqlDataReader[dataExport.getDataMappingFieldAlias("stockAvailableSinceDate")].ToString().Trim();
                                    long longStockAvailableSinceDate = 0;

                                    // A purely numeric value is taken as milliseconds as it
                                    // stands, so "86400000" is stored as 86400000 without any date
                                    // conversion.
                                    if (Int64.TryParse(stockAvailableSinceDate, out longStockAvailableSinceDate)) {
                                        record.stockAvailableSinceDate = longStockAvailableSinceDate;
                                    }
                                    else {
                                        try {
                                            // Date text is parsed with the current culture and
                                            // converted to epoch milliseconds; a value one day
                                            // after the epoch gives 86400000.
                                            record.stockAvailableSinceDate = (long)(DateTime.Parse(stockAvailableSinceDate) - (new DateTime(1970, 1, 1))).TotalMilliseconds;
                                        }
                                        catch {
                                            // Text that is neither a number nor a parsable date is
                                            // stored as the milliseconds of a fixed far-future
                                            // instant instead of failing the row.
                                            record.stockAvailableSinceDate = (long)((new DateTime(9999, 12, 12)) - (new DateTime(1970, 1, 1))).TotalMilliseconds;
                                        }
                                    }
                                }

                                // Only an exact trimmed "Y" gives "Y"; any other non-null value,
                                // including "y" or "true", is stored as "N".
                                if (dataExport.exportFieldMap.ContainsKey("isPriceTaxInclusive") && productSqlDataReader[dataExport.getDataMappingFieldAlias("isPriceTaxInclusive")] != DBNull.Value) {
                                    String valueIsPriceTaxInclusive = productSqlDataReader[dataExport.getDataMappingFieldAlias("isPriceTaxInclusive")].ToString().Trim();
                                    record.isPriceTaxInclusive = "N";
                                    if (valueIsPriceTaxInclusive == "Y") {
                                        record.isPriceTaxInclusive = "Y";
                                    }
                                }

                                if (dataExport.exportFieldMap.ContainsKey("keyTaxcodeID") && productSqlDataReader[dataExport.getDataMappingFieldAlias("keyTaxcodeID")] != DBNull.Value) {
                                    record.keyTaxcodeID = productSqlDataReader[dataExport.getDataMappingFieldAlias("keyTaxcodeID")].ToString().Trim();
                                }

                                // The product's own sell-unit key is copied as text; it is
                                // separate from the sellUnits list attached further down.
                                if (dataExport.exportFieldMap.ContainsKey("keySellUnitID") && productSqlDataReader[dataExport.getDataMappingFieldAlias("keySellUnitID")] != DBNull.Value) {
                                    record.keySellUnitID = productSqlDataReader[dataExport.getDataMappingFieldAlias("keySellUnitID")].ToString().Trim();
                                }

                                // Uses the same exact-"Y" rule as the other flags, so only "Y"
                                // marks the product as kitted.
                                if (dataExport.exportFieldMap.ContainsKey("isKitted") && productSqlDataReader[dataExport.getDataMappingFieldAlias("isKitted")] != DBNull.Value) {
                                    String valueIsKitted = productSqlDataReader[dataExport.getDataMappingFieldAlias("isKitted")].ToString().Trim();
                                    record.isKitted = "N";
                                    if (valueIsKitted == "Y") {
                                        record.isKitted = "Y";
                                    }
                                }

                                // The kit set-price flag follows the same rule: any non-null value
                                // other than a trimmed "Y" becomes "N".
                                if (dataExport.exportFieldMap.ContainsKey("kitProductsSetPrice") && productSqlDataReader[dataExport.getDataMappingFieldAlias("kitProductsSetPrice")] != DBNull.Value) {
                                    String valueIsKittedSetPrice = productSqlDataReader[dataExport.getDataMappingFieldAlias("kitProductsSetPrice")].ToString().Trim();
                                    record.kitProductsSetPrice = "N";
                                    if (valueIsKittedSetPrice == "Y") {
                                        record.kitProductsSetPrice = "Y";
                                    }
                                }

                                // Unlike the other numeric product fields, a failed conversion
                                // here leaves ordering unset rather than zero.
                                if (dataExport.exportFieldMap.ContainsKey("ordering") && productSqlDataReader[dataExport.getDataMappingFieldAlias("ordering")] != DBNull.Value) {
                                    try {
                                        // Convert.ToInt32 rounds a fractional value to the nearest
                                        // even integer, so a decimal 2.5 is stored as 2 and 3.5 as
                                        // 4.
                                        record.ordering = Convert.ToInt32(productSqlDataReader[dataExport.getDataMappingFieldAlias("ordering")]);
                                    }
                                    catch { }
                                }

                                List<EcommerceStandardsDocuments.ESDRecordSellUnit> productSellUnitsList;
                                // The lookup upper-cases the product key to match how the
                                // sell-unit dictionary was filled; products with no sell-unit rows
                                // keep sellUnits unset.
                                if (productSellUnits.TryGetValue(record.keyProductID.ToUpper(), out productSellUnitsList)) {
                                    // Each record gets its own array, but two records with the
                                    // same key share the same sell-unit objects inside those
                                    // arrays.
                                    record.sellUnits = productSellUnitsList.ToArray();
                                }

                                // Records are added in the order the query returns them; no
                                // duplicate check is made on keyProductID.
                                records.Add(record);
                            }
                        }

                        // Records the mapped export fields as a column list, which is attached to
                        // the document as its configs on success.
                        configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                        // Set only after every row is read without an exception, so a failure
                        // partway through discards every record built so far.
                        importSuccessStatus = true;
                        // On success the message carries the query text that was run, in place of
                        // an exception message.
                        document.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception exception) {
                        // A query or read error in the product pass keeps importSuccessStatus
                        // false, so no records go into the document.
                        document.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product", 4, exception.Message, DATA_SOURCE_INTERNAL_NAME);
                        document.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Runs after both a complete read and a caught query error, since the inner
                    // catch does not rethrow.
                    productSqlConnection.Close();
                }
            }
            catch (Exception exception) {
                // Catches errors from outside the inner query blocks, chiefly connection open
                // failures and the unchecked data source cast, and reports them as incorrect
                // connector configuration.
                document.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product", 3, exception.Message, DATA_SOURCE_INTERNAL_NAME);
                document.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Only this block sets success; otherwise the document keeps the status and message
            // from the catch that ran, or the initial unknown error.
            if (importSuccessStatus) {
                // An empty array here still means success, for example when the query returned no
                // rows with a product key.
                document.dataRecords = records.ToArray();
                document.configs = configs;
                document.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_SUCCESS;
            }

            // The document is always returned rather than thrown, so callers must check
            // resultStatus to tell success from any of the error outcomes.
            return document;
        }
    }
}
