/*
 * Builds a product export document from a SQLite database in two passes. When a sell-unit mapping
 * is given, points at a SQLite source and maps both key fields, its query runs first. Each usable
 * row becomes a sell-unit record, grouped under its trimmed, upper-cased product key. The product
 * query then runs: each row with a non-null product key becomes a product record with its mapped
 * columns copied across, and any sell units grouped under that key are attached. The result starts
 * as an unknown-error document and becomes a success, carrying records and the column list, only
 * once the product pass finishes; if the sell-unit pass fails, the product pass is skipped.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Web;
using EcommerceStandardsDocuments;
using ConnectorLibrary;
using System.Data.SQLite;

namespace AdaptorGeneric1
{
    partial class AdaptorDataSourceTypeSQLiteDB
    {
        /// <summary>
        /// Get products
        /// </summary>
        /// <returns>Product document holding the product records and the result status</returns>
        /*
         * ------------------------------------------------------------
         * IMPORTANT!!
         * ------------------------------------------------------------
         * sellUnitsDataExport: it is intended, in the case where the product is set as 'isKitted' to carry additional data 
         * to specify component product and in which quantity are included. This is needed if the dataquery used retrieve a 
         * list of items kit-understanding that those items are records on the product table attached to the main kit-type 
         * product as sell units.
         * 
         * $dataQuerySellUnitsJson parameter needed to complete the combo products additional data. The names of the fields 
         * we need to include in the query are keySellUnitID and keyProductID:
         * 
         * --------------------------------------------------
         * CALL
         * --------------------------------------------------
         * SELECT 
         *   t.pm_11 keySellUnitID
         *   t.pm_10 keyProductID
         *   t.pm_18 baseQuantity
         *   t.pm_19 parentQuantity
         *   t.pm_6 minOrderQuantity
         *   t.pm_7 incrementOrderQuantity
         *   t.pm_75 width
         *   t.pm_78 packageWidth
         *   t.pm_72 widthUnitMeasureCode
         *   t.pm_76 height
         *   t.pm_79 packageHeight
         *   t.pm_73 heightUnitMeasureCode
         *   t.pm_77 depth
         *   t.pm_80 packageDepth
         *   t.pm_74 depthUnitMeasureCode
         *   t.pm_9 weight
         *   t.pm_81 packageWeight
         *   t.pm_71 weightUnitMeasureCode
         *   t.pm_13 isPricedOffBaseUnit
         *   t.pm_12 sellUnitLabel
         *   t.pm_14 keySellUnitParentID
         * FROM tbl_201_65_product t;
         * 
         * --------------------------------------------------
         * LIST
         * --------------------------------------------------
         *  { "fieldDataSetName": "keySellUnitID", "fieldDataSetLabel": "field1", "isMandatory":"Y", "tags": [ "EXPORTABLE" ] },
         *  { "fieldDataSetName": "keyProductID", "fieldDataSetLabel": "field2", "isMandatory":"Y", "tags": [ "EXPORTABLE" ] },
         *  { "fieldDataSetName": "baseQuantity", "fieldDataSetLabel": "field3", "isMandatory":"Y", "tags": [ "EXPORTABLE" ] },
         *  { "fieldDataSetName": "parentQuantity", "fieldDataSetLabel": "field4", "isMandatory":"Y", "tags": [ "EXPORTABLE"] },
         *  { "fieldDataSetName": "minOrderQuantity", "fieldDataSetLabel": "field5", "isMandatory":"Y", "tags": [ "EXPORTABLE"] },
         *  { "fieldDataSetName": "incrementOrderQuantity", "fieldDataSetLabel": "field6", "isMandatory":"Y", "tags": [ "EXPORTABLE"] },
         *  { "fieldDataSetName": "width", "fieldDataSetLabel": "field7", "isMandatory":"N", "tags": [ "EXPORTABLE"] },
         *  { "fieldDataSetName": "packageWidth", "fieldDataSetLabel": "field8", "isMandatory":"N", "tags": [ "EXPORTABLE"] },
         *  { "fieldDataSetName": "widthUnitMeasureCode", "fieldDataSetLabel": "field9", "isMandatory":"N", "tags": [ "EXPORTABLE"] },
         *  { "fieldDataSetName": "height", "fieldDataSetLabel": "field10", "isMandatory":"N", "tags": [ "EXPORTABLE"] },
         *  { "fieldDataSetName": "packageHeight", "fieldDataSetLabel": "field11", "isMandatory":"N", "tags": [ "EXPORTABLE"] },
         *  { "fieldDataSetName": "heightUnitMeasureCode", "fieldDataSetLabel": "field12", "isMandatory":"N", "tags": [ "EXPORTABLE"] },
         *  { "fieldDataSetName": "depth", "fieldDataSetLabel": "field13", "isMandatory":"N", "tags": [ "EXPORTABLE"] },
         *  { "fieldDataSetName": "packageDepth", "fieldDataSetLabel": "field14", "isMandatory":"N", "tags": [ "EXPORTABLE"] },
         *  { "fieldDataSetName": "depthUnitMeasureCode", "fieldDataSetLabel": "field15", "isMandatory":"N", "tags": [ "EXPORTABLE"] },
         *  { "fieldDataSetName": "weight", "fieldDataSetLabel": "field16", "isMandatory":"N", "tags": [ "EXPORTABLE"] },
         *  { "fieldDataSetName": "packageWeight", "fieldDataSetLabel": "field17", "isMandatory":"N", "tags": [ "EXPORTABLE"] },
         *  { "fieldDataSetName": "weightUnitMeasureCode", "fieldDataSetLabel": "field18", "isMandatory":"N", "tags": [ "EXPORTABLE"] },
         *  { "fieldDataSetName": "isPricedOffBaseUnit", "fieldDataSetLabel": "field19", "isMandatory":"N", "tags": [ "EXPORTABLE" ] },
         *  { "fieldDataSetName": "sellUnitLabel", "fieldDataSetLabel": "field20", "isMandatory":"N", "tags": [ "EXPORTABLE" ] },
         *  { "fieldDataSetName": "keySellUnitParentID", "fieldDataSetLabel": "field21", "isMandatory":"N", "tags": [ "EXPORTABLE" ] }
         * 
         * With this call and list the end-system would get the output ready to import them into the `record_sell_units` field of the 
         * de-mined product item in the format:
         * 
         *  "sellUnits": [
              {   
                "keySellUnitID": "PACKONE",
                "keyProductID": "TEXTVARIAN-23-001-BLK-XLGE-1",
                "baseQuantity": 4,
                "parentQuantity": 1,
                "minOrderQuantity": 1,
                "incrementOrderQuantity": 1,
                "width": 0,    
                "packageWidth": 0,
                "widthUnitMeasureCode": "",
                "height": 0,
                "packageHeight": 0,
                "heightUnitMeasureCode": "",
                "depth": 0,
                "packageDepth": 0,
                "depthUnitMeasureCode": "",
                "weight": 0,
                "packageWeight": 0,
                "weightUnitMeasureCode": "",
                "isPricedOffBaseUnit": "",
                "sellUnitLabel": "",
                "keySellUnitParentID": ""
              }
            ]
         * 
         */
        public static ESDocumentProduct getProducts(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, AdaptorDataMapping sellUnitsDataExport)
        {
            // The result starts pessimistic: the status is the unknown-error constant, the message
            // is built with message code 5, and no records or configs are passed in. Each later
            // path either overwrites the message and status with a specific error, or, once
            // resultExport is set, has its status replaced with success and its records and
            // configs filled in at the end of the method.
            ESDocumentProduct result = new ESDocumentProduct(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);

            // Holds one record per accepted product row. It is copied into the result only when
            // the whole product pass completes, so rows read before a mid-loop failure are
            // discarded.
            List<ESDRecordProduct> productRecords = new List<ESDRecordProduct>();
            // Declared outside the read loop but replaced with a fresh instance for each accepted
            // row, so no field values carry over from the previous product.
            ESDRecordProduct productRecord = null;

            // Becomes true only after the product reader has been fully consumed and the configs
            // built without an exception. It alone decides whether the result is turned into a
            // success at the end.
            bool resultExport = false;

            // Starts true, so a skipped sell-unit pass still lets products run. It is cleared only
            // when the sell-unit read throws, and then the product query never runs, so products
            // are not exported after a requested sell-unit pass fails partway.
            bool resultSuccessProcess_Outer = true;

            // Extra settings returned with the document. Only the "dataFields" entry is ever
            // added, and only on the success path.
            Dictionary<string, string> resultConfigs = new Dictionary<string, string>();

            /**
             * Sell units additional information storage
             * 
             * Added to include data for the sell units structure for `record_product`
             */
            Dictionary<string, List<ESDRecordSellUnit>> productSellUnits = new Dictionary<string, List<ESDRecordSellUnit>>();

            // Everything from here to the end of the product pass sits inside one outer try.
            // Exceptions that the two inner handlers do not cover end up in the outer catch at the
            // bottom of the method.
            try
            {
                // The sell-unit pass is optional and is skipped silently unless all of these hold:
                // a mapping is given, it has a data source whose type id is SQLITE3, and both
                // keySellUnitID and keyProductID are mapped. For example, a sell-unit mapping
                // pointing at a non-SQLite source raises no error; products are simply exported
                // without sellUnits.
                if (sellUnitsDataExport != null && sellUnitsDataExport.adaptorDataSource != null && sellUnitsDataExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 && sellUnitsDataExport.exportFieldMap.ContainsKey("keySellUnitID") && sellUnitsDataExport.exportFieldMap.ContainsKey("keyProductID"))
                {
                    // The type id check above is what guards this cast. A source that reports
                    // SQLITE3 but is not an AdaptorDataSourceSQLiteDB would throw here and be
                    // reported by the outer handler as a configuration error.
                    AdaptorDataSourceSQLiteDB dataSourceDatabaseSQLITE_SellUnit = (AdaptorDataSourceSQLiteDB)sellUnitsDataExport.adaptorDataSource;
                    dataSourceDatabaseSQLITE_SellUnit = (AdaptorDataSourceSQLiteDB)sellUnitsDataExport.adaptorDataSource;

                    /**
                     * Read the results setting Data Record as required
                     */
                    SQLiteConnection connectionAdaptorSellUnit = new SQLiteConnection(getDatabaseConnectionString(dataSourceDatabaseSQLITE_SellUnit.dataSourceFilePath));
                    // The connection is built from the source's file path through
                    // getDatabaseConnectionString, so each pass can read its own database file.
                    SQLiteCommand commandAdaptorSellUnit = new SQLiteCommand(sellUnitsDataExport.builtDataQuery, connectionAdaptorSellUnit);

                    // Opened outside the inner try, so a failure to open escapes to the outer
                    // handler and is reported as a configuration error rather than a processing
                    // error.
                    connectionAdaptorSellUnit.Open();
                    try
                    {
                        // This is the command whose reader is consumed below. It is bound to the
                        // opened connection and runs the mapping's builtDataQuery text.
                        commandAdaptorSellUnit = new SQLiteCommand(sellUnitsDataExport.builtDataQuery, connectionAdaptorSellUnit);

                        // Every field below is read by passing the value getDataMappingFieldAlias
                        // returns for its logical name to the reader's column indexer.
                        SQLiteDataReader resultSetAdaptorSellUnit = commandAdaptorSellUnit.ExecuteReader();

                        // Each row yields at most one sell-unit record; rows that fail the key
                        // checks below are skipped without any error or message.
                        while (resultSetAdaptorSellUnit.Read())
                        {
                            // Both key columns must be non-null. A row with a null product or
                            // sell-unit key is dropped rather than grouped under an empty key.
                            if (resultSetAdaptorSellUnit[sellUnitsDataExport.getDataMappingFieldAlias("keySellUnitID")] != System.DBNull.Value && resultSetAdaptorSellUnit[sellUnitsDataExport.getDataMappingFieldAlias("keyProductID")] != System.DBNull.Value)
                            {
                                // Keys are trimmed before use, so " PACKONE " and "PACKONE" become
                                // the same sell-unit id.
                                string productSellUnitRecord_keySellUnitID = resultSetAdaptorSellUnit[sellUnitsDataExport.getDataMappingFieldAlias("keySellUnitID")].ToString().Trim();
                                // The trimmed product key is used only for grouping and is
                                // upper-cased when stored as the dictionary key, so "abc-1 "
                                // groups as "ABC-1".
                                string productSellUnitRecord_keyProductID = resultSetAdaptorSellUnit[sellUnitsDataExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();

                                // A key that is empty or only whitespace after trimming also drops
                                // the row. For example, a keyProductID of "   " passes the null
                                // test above but fails here.
                                if (!string.IsNullOrWhiteSpace(productSellUnitRecord_keySellUnitID) && !string.IsNullOrWhiteSpace(productSellUnitRecord_keyProductID))
                                {
                                    // Of the two keys, only keySellUnitID is copied onto the
                                    // record. The product key just chooses the group in
                                    // productSellUnits and is not stored on the sell-unit record
                                    // itself.
                                    ESDRecordSellUnit productSellUnit = new ESDRecordSellUnit();

                                    productSellUnit.keySellUnitID = productSellUnitRecord_keySellUnitID;

                                    // Each numeric field is copied only when mapped. A
                                    // Convert.ToDecimal failure, for example text such as "abc" or
                                    // a null column (DBNull cannot convert to decimal), is
                                    // swallowed, and the field keeps whatever the new
                                    // ESDRecordSellUnit already holds. There is no DBNull check
                                    // first and no reset to 0 as in the product pass.
                                    if (sellUnitsDataExport.exportFieldMap.ContainsKey("baseQuantity"))
                                    {
                                        try
                                        {
                                            // For example, an integer column holding 4 becomes 4m,
                                            // and the text "4" is parsed to 4m using the current
                                            // culture's number format.
                                            productSellUnit.baseQuantity = Convert.ToDecimal(resultSetAdaptorSellUnit[sellUnitsDataExport.getDataMappingFieldAlias("baseQuantity")]);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    // parentQuantity, minOrderQuantity and incrementOrderQuantity
                                    // follow the same copy-if-mapped, ignore-on-failure rule as
                                    // baseQuantity.
                                    if (sellUnitsDataExport.exportFieldMap.ContainsKey("parentQuantity"))
                                    {
                                        try
                                        {
                                            productSellUnit.parentQuantity = Convert.ToDecimal(resultSetAdaptorSellUnit[sellUnitsDataExport.getDataMappingFieldAlias("parentQuantity")]);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    if (sellUnitsDataExport.exportFieldMap.ContainsKey("minOrderQuantity"))
                                    {
                                        try
                                        {
                                            productSellUnit.minOrderQuantity = Convert.ToDecimal(resultSetAdaptorSellUnit[sellUnitsDataExport.getDataMappingFieldAlias("minOrderQuantity")]);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    if (sellUnitsDataExport.exportFieldMap.ContainsKey("incrementOrderQuantity"))
                                    {
                                        try
                                        {
                                            productSellUnit.incrementOrderQuantity = Convert.ToDecimal(resultSetAdaptorSellUnit[sellUnitsDataExport.getDataMappingFieldAlias("incrementOrderQuantity")]);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    // Width, height, depth, their package variants and the weights
                                    // use the same swallow-on-failure conversion, so a blank or
                                    // non-numeric dimension never stops the row from being added.
                                    if (sellUnitsDataExport.exportFieldMap.ContainsKey("width"))
                                    {
                                        try
                                        {
                                            productSellUnit.width = Convert.ToDecimal(resultSetAdaptorSellUnit[sellUnitsDataExport.getDataMappingFieldAlias("width")]);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    if (sellUnitsDataExport.exportFieldMap.ContainsKey("packageWidth"))
                                    {
                                        try
                                        {
                                            productSellUnit.packageWidth = Convert.ToDecimal(resultSetAdaptorSellUnit[sellUnitsDataExport.getDataMappingFieldAlias("packageWidth")]);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    // Unit-code text fields are read without a DBNull check.
                                    // DBNull.Value.ToString() returns an empty string, so a null
                                    // column becomes "" instead of staying unset as it does in the
                                    // product pass.
                                    if (sellUnitsDataExport.exportFieldMap.ContainsKey("widthUnitMeasureCode"))
                                    {
                                        productSellUnit.widthUnitMeasureCode = resultSetAdaptorSellUnit[sellUnitsDataExport.getDataMappingFieldAlias("widthUnitMeasureCode")].ToString().Trim();
                                    }
                                    if (sellUnitsDataExport.exportFieldMap.ContainsKey("height"))
                                    {
                                        try
                                        {
                                            productSellUnit.height = Convert.ToDecimal(resultSetAdaptorSellUnit[sellUnitsDataExport.getDataMappingFieldAlias("height")]);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    if (sellUnitsDataExport.exportFieldMap.ContainsKey("packageHeight"))
                                    {
                                        try
                                        {
                                            productSellUnit.packageHeight = Convert.ToDecimal(resultSetAdaptorSellUnit[sellUnitsDataExport.getDataMappingFieldAlias("packageHeight")]);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    if (sellUnitsDataExport.exportFieldMap.ContainsKey("heightUnitMeasureCode"))
                                    {
                                        // Same rule as the width code: trimmed text when mapped,
                                        // and an empty string for a null column.
                                        productSellUnit.heightUnitMeasureCode = resultSetAdaptorSellUnit[sellUnitsDataExport.getDataMappingFieldAlias("heightUnitMeasureCode")].ToString().Trim();
                                    }
                                    if (sellUnitsDataExport.exportFieldMap.ContainsKey("depth"))
                                    {
                                        try
                                        {
                                            productSellUnit.depth = Convert.ToDecimal(resultSetAdaptorSellUnit[sellUnitsDataExport.getDataMappingFieldAlias("depth")]);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    if (sellUnitsDataExport.exportFieldMap.ContainsKey("packageDepth"))
                                    {
                                        try
                                        {
                                            productSellUnit.packageDepth = Convert.ToDecimal(resultSetAdaptorSellUnit[sellUnitsDataExport.getDataMappingFieldAlias("packageDepth")]);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    if (sellUnitsDataExport.exportFieldMap.ContainsKey("depthUnitMeasureCode"))
                                    {
                                        productSellUnit.depthUnitMeasureCode = resultSetAdaptorSellUnit[sellUnitsDataExport.getDataMappingFieldAlias("depthUnitMeasureCode")].ToString().Trim();
                                    }
                                    if (sellUnitsDataExport.exportFieldMap.ContainsKey("weight"))
                                    {
                                        try
                                        {
                                            productSellUnit.weight = Convert.ToDecimal(resultSetAdaptorSellUnit[sellUnitsDataExport.getDataMappingFieldAlias("weight")]);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    if (sellUnitsDataExport.exportFieldMap.ContainsKey("packageWeight"))
                                    {
                                        try
                                        {
                                            productSellUnit.packageWeight = Convert.ToDecimal(resultSetAdaptorSellUnit[sellUnitsDataExport.getDataMappingFieldAlias("packageWeight")]);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    if (sellUnitsDataExport.exportFieldMap.ContainsKey("weightUnitMeasureCode"))
                                    {
                                        productSellUnit.weightUnitMeasureCode = resultSetAdaptorSellUnit[sellUnitsDataExport.getDataMappingFieldAlias("weightUnitMeasureCode")].ToString().Trim();
                                    }
                                    // Unlike the other text fields in this pass, this flag is
                                    // skipped when its column is null, leaving it unset; otherwise
                                    // it is reduced to exactly "Y" or "N".
                                    if (sellUnitsDataExport.exportFieldMap.ContainsKey("isPricedOffBaseUnit") && resultSetAdaptorSellUnit[sellUnitsDataExport.getDataMappingFieldAlias("isPricedOffBaseUnit")] != System.DBNull.Value)
                                    {
                                        string isPricedOffBaseUnitData = resultSetAdaptorSellUnit[sellUnitsDataExport.getDataMappingFieldAlias("isPricedOffBaseUnit")].ToString().Trim();
                                        // Any value other than an exact, case-sensitive "Y" after
                                        // trimming becomes "N"; "y", "Yes" and "1" all yield "N".
                                        productSellUnit.isPricedOffBaseUnit = "N";
                                        if (isPricedOffBaseUnitData == "Y")
                                        {
                                            productSellUnit.isPricedOffBaseUnit = "Y";
                                        }
                                    }
                                    // The label and the parent sell-unit id are copied as trimmed
                                    // text, and a null column again becomes an empty string.
                                    if (sellUnitsDataExport.exportFieldMap.ContainsKey("sellUnitLabel"))
                                    {
                                        productSellUnit.sellUnitLabel = resultSetAdaptorSellUnit[sellUnitsDataExport.getDataMappingFieldAlias("sellUnitLabel")].ToString().Trim();
                                    }
                                    if (sellUnitsDataExport.exportFieldMap.ContainsKey("keySellUnitParentID"))
                                    {
                                        // The parent id is stored as given and is not checked
                                        // against the other sell units loaded for the same
                                        // product.
                                        productSellUnit.keySellUnitParentID = resultSetAdaptorSellUnit[sellUnitsDataExport.getDataMappingFieldAlias("keySellUnitParentID")].ToString().Trim();
                                    }

                                    // Groups by upper-cased product key, so rows for "abc-1" and
                                    // "ABC-1" share one list. Entries keep the order in which the
                                    // reader returned them, and duplicate sell-unit ids for the
                                    // same product are not merged: two identical rows give two
                                    // entries.
                                    List<ESDRecordSellUnit> productSellUnitList;
                                    if (productSellUnits.TryGetValue(productSellUnitRecord_keyProductID.ToUpper(), out productSellUnitList))
                                    {
                                        // TryGetValue returns the list already stored in the
                                        // dictionary, so appending here updates that product's
                                        // group directly.
                                        productSellUnitList.Add(productSellUnit);
                                    }
                                    else
                                    {
                                        // The first sell unit seen for a product key creates its
                                        // list; later rows with the same key take the branch
                                        // above.
                                        productSellUnits.Add(productSellUnitRecord_keyProductID.ToUpper(), new List<ESDRecordSellUnit>() { productSellUnit });
                                    }
                                }
                            }
                        }

                        // Reached only when every row was read without an exception.
                        resultSetAdaptorSellUnit.Close();
                    }
                    catch (Exception MyError)
                    {
                        // Any exception while executing or reading the sell-unit query is reported
                        // with message code 4 and the exception's message text.
                        result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product", 4, MyError.Message, DATA_SOURCE_INTERNAL_NAME);
                        result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        // Clearing the flag here is what stops the product query below from
                        // running. Because of this, a failed sell-unit pass returns an error
                        // document with no product records.
                        resultSuccessProcess_Outer = false;
                    }

                    // Runs whether or not the read loop failed, because the inner catch does not
                    // rethrow. Only an exception from opening, or from earlier steps, bypasses it.
                    connectionAdaptorSellUnit.Close();
                }

                // The product pass runs when the sell-unit pass succeeded or was skipped
                // altogether.
                if (resultSuccessProcess_Outer)
                {
                    // The product source is cast without checking its type id. A source of another
                    // class throws InvalidCastException here, which the outer handler reports as a
                    // configuration error.
                    AdaptorDataSourceSQLiteDB dataSourceDatabaseSQLITE = (AdaptorDataSourceSQLiteDB)dataExport.adaptorDataSource;

                    /**
                     * Read the results setting Data Record as required
                     */
                    SQLiteConnection connectionAdaptor = new SQLiteConnection(getDatabaseConnectionString(dataSourceDatabaseSQLITE.dataSourceFilePath));
                    SQLiteCommand commandAdaptor = new SQLiteCommand(dataExport.builtDataQuery, connectionAdaptor);

                    // As in the sell-unit pass, a failure to open escapes to the outer
                    // configuration-error handler rather than the processing-error catch below.
                    connectionAdaptor.Open();
                    try
                    {
                        SQLiteDataReader resultSetAdaptor = commandAdaptor.ExecuteReader();

                        // Products are added in reader order, which becomes the order of the
                        // exported dataRecords.
                        while (resultSetAdaptor.Read())
                        {
                            // A row becomes a product only if keyProductID is mapped and its
                            // column is non-null. If the mapping lacks keyProductID, every row is
                            // skipped and the export still succeeds with an empty record array. An
                            // empty-string key is accepted here, unlike in the sell-unit pass.
                            if (dataExport.exportFieldMap.ContainsKey("keyProductID") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("keyProductID")] != System.DBNull.Value)
                            {
                                productRecord = new ESDRecordProduct();

                                // This trimmed value, upper-cased, is also the key used further
                                // down to look up the product's sell units.
                                productRecord.keyProductID = resultSetAdaptor[dataExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                                // Every optional text field follows one rule: it is copied,
                                // trimmed, only when mapped and non-null; otherwise it keeps
                                // ESDRecordProduct's own initial value. Unlike the sell-unit pass,
                                // a null column does not become an empty string.
                                if (dataExport.exportFieldMap.ContainsKey("productCode") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("productCode")] != System.DBNull.Value)
                                {
                                    productRecord.productCode = resultSetAdaptor[dataExport.getDataMappingFieldAlias("productCode")].ToString().Trim();
                                }
                                if (dataExport.exportFieldMap.ContainsKey("productSearchCode") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("productSearchCode")] != System.DBNull.Value)
                                {
                                    productRecord.productSearchCode = resultSetAdaptor[dataExport.getDataMappingFieldAlias("productSearchCode")].ToString().Trim();
                                }
                                if (dataExport.exportFieldMap.ContainsKey("name") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("name")] != System.DBNull.Value)
                                {
                                    productRecord.name = resultSetAdaptor[dataExport.getDataMappingFieldAlias("name")].ToString().Trim();
                                }
                                if (dataExport.exportFieldMap.ContainsKey("barcode") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("barcode")] != System.DBNull.Value)
                                {
                                    productRecord.barcode = resultSetAdaptor[dataExport.getDataMappingFieldAlias("barcode")].ToString().Trim();
                                }
                                if (dataExport.exportFieldMap.ContainsKey("barcodeInner") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("barcodeInner")] != System.DBNull.Value)
                                {
                                    productRecord.barcodeInner = resultSetAdaptor[dataExport.getDataMappingFieldAlias("barcodeInner")].ToString().Trim();
                                }
                                if (dataExport.exportFieldMap.ContainsKey("description1") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("description1")] != System.DBNull.Value)
                                {
                                    productRecord.description1 = resultSetAdaptor[dataExport.getDataMappingFieldAlias("description1")].ToString().Trim();
                                }
                                if (dataExport.exportFieldMap.ContainsKey("description2") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("description2")] != System.DBNull.Value)
                                {
                                    productRecord.description2 = resultSetAdaptor[dataExport.getDataMappingFieldAlias("description2")].ToString().Trim();
                                }
                                if (dataExport.exportFieldMap.ContainsKey("description3") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("description3")] != System.DBNull.Value)
                                {
                                    productRecord.description3 = resultSetAdaptor[dataExport.getDataMappingFieldAlias("description3")].ToString().Trim();
                                }
                                if (dataExport.exportFieldMap.ContainsKey("description4") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("description4")] != System.DBNull.Value)
                                {
                                    productRecord.description4 = resultSetAdaptor[dataExport.getDataMappingFieldAlias("description4")].ToString().Trim();
                                }
                                if (dataExport.exportFieldMap.ContainsKey("metaTitle") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("metaTitle")] != System.DBNull.Value)
                                {
                                    productRecord.metaTitle = resultSetAdaptor[dataExport.getDataMappingFieldAlias("metaTitle")].ToString().Trim();
                                }
                                if (dataExport.exportFieldMap.ContainsKey("metaDescription") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("metaDescription")] != System.DBNull.Value)
                                {
                                    productRecord.metaDescription = resultSetAdaptor[dataExport.getDataMappingFieldAlias("metaDescription")].ToString().Trim();
                                }
                                if (dataExport.exportFieldMap.ContainsKey("metaKeywords") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("metaKeywords")] != System.DBNull.Value)
                                {
                                    productRecord.metaKeywords = resultSetAdaptor[dataExport.getDataMappingFieldAlias("metaKeywords")].ToString().Trim();
                                }
                                if (dataExport.exportFieldMap.ContainsKey("productClass") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("productClass")] != System.DBNull.Value)
                                {
                                    productRecord.productClass = resultSetAdaptor[dataExport.getDataMappingFieldAlias("productClass")].ToString().Trim();
                                }
                                // unit and packUnit are copied as plain trimmed text; they are not
                                // validated against any list of codes.
                                if (dataExport.exportFieldMap.ContainsKey("unit") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("unit")] != System.DBNull.Value)
                                {
                                    productRecord.unit = resultSetAdaptor[dataExport.getDataMappingFieldAlias("unit")].ToString().Trim();
                                }
                                // Numeric product fields are read only when non-null, so the catch
                                // fires only on values Convert.ToDecimal cannot handle, such as
                                // "n/a". On failure the field is forced to 0 instead of being left
                                // untouched.
                                if (dataExport.exportFieldMap.ContainsKey("packQuantity") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("packQuantity")] != System.DBNull.Value)
                                {
                                    try
                                    {
                                        // For example, an integer column holding 12 gives 12m,
                                        // while text is parsed with the current culture's number
                                        // format.
                                        productRecord.packQuantity = Convert.ToDecimal(resultSetAdaptor[dataExport.getDataMappingFieldAlias("packQuantity")]);
                                    }
                                    catch
                                    {
                                        productRecord.packQuantity = 0;
                                    }
                                }
                                if (dataExport.exportFieldMap.ContainsKey("packUnit") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("packUnit")] != System.DBNull.Value)
                                {
                                    productRecord.packUnit = resultSetAdaptor[dataExport.getDataMappingFieldAlias("packUnit")].ToString().Trim();
                                }
                                if (dataExport.exportFieldMap.ContainsKey("weightUnitMeasureCode") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("weightUnitMeasureCode")] != System.DBNull.Value)
                                {
                                    productRecord.weightUnitMeasureCode = resultSetAdaptor[dataExport.getDataMappingFieldAlias("weightUnitMeasureCode")].ToString().Trim();
                                }
                                // Weight and the three dimensions pair with their unit-code
                                // fields, but each is read on its own, so a weight can be exported
                                // without a unit code and the reverse.
                                if (dataExport.exportFieldMap.ContainsKey("weight") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("weight")] != System.DBNull.Value)
                                {
                                    try
                                    {
                                        productRecord.weight = Convert.ToDecimal(resultSetAdaptor[dataExport.getDataMappingFieldAlias("weight")]);
                                    }
                                    catch
                                    {
                                        productRecord.weight = 0;
                                    }
                                }
                                if (dataExport.exportFieldMap.ContainsKey("widthUnitMeasureCode") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("widthUnitMeasureCode")] != System.DBNull.Value)
                                {
                                    productRecord.widthUnitMeasureCode = resultSetAdaptor[dataExport.getDataMappingFieldAlias("widthUnitMeasureCode")].ToString().Trim();
                                }
                                if (dataExport.exportFieldMap.ContainsKey("width") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("width")] != System.DBNull.Value)
                                {
                                    try
                                    {
                                        productRecord.width = Convert.ToDecimal(resultSetAdaptor[dataExport.getDataMappingFieldAlias("width")]);
                                    }
                                    catch
                                    {
                                        productRecord.width = 0;
                                    }
                                }
                                if (dataExport.exportFieldMap.ContainsKey("heightUnitMeasureCode") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("heightUnitMeasureCode")] != System.DBNull.Value)
                                {
                                    productRecord.heightUnitMeasureCode = resultSetAdaptor[dataExport.getDataMappingFieldAlias("heightUnitMeasureCode")].ToString().Trim();
                                }
                                if (dataExport.exportFieldMap.ContainsKey("height") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("height")] != System.DBNull.Value)
                                {
                                    try
                                    {
                                        productRecord.height = Convert.ToDecimal(resultSetAdaptor[dataExport.getDataMappingFieldAlias("height")]);
                                    }
                                    catch
                                    {
                                        productRecord.height = 0;
                                    }
                                }
                                if (dataExport.exportFieldMap.ContainsKey("depthUnitMeasureCode") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("depthUnitMeasureCode")] != System.DBNull.Value)
                                {
                                    productRecord.depthUnitMeasureCode = resultSetAdaptor[dataExport.getDataMappingFieldAlias("depthUnitMeasureCode")].ToString().Trim();
                                }
                                if (dataExport.exportFieldMap.ContainsKey("depth") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("depth")] != System.DBNull.Value)
                                {
                                    try
                                    {
                                        productRecord.depth = Convert.ToDecimal(resultSetAdaptor[dataExport.getDataMappingFieldAlias("depth")]);
                                    }
                                    catch
                                    {
                                        productRecord.depth = 0;
                                    }
                                }
                                // averageCost follows the convert-or-zero rule, so a cost that
                                // cannot be converted is exported as 0 and looks the same as a
                                // real zero cost.
                                if (dataExport.exportFieldMap.ContainsKey("averageCost") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("averageCost")] != System.DBNull.Value)
                                {
                                    try
                                    {
                                        productRecord.averageCost = Convert.ToDecimal(resultSetAdaptor[dataExport.getDataMappingFieldAlias("averageCost")]);
                                    }
                                    catch
                                    {
                                        productRecord.averageCost = 0;
                                    }
                                }
                                // Warehouse, supplier, brand and both delivery-time fields are
                                // kept as trimmed text, with no numeric conversion of the delivery
                                // times.
                                if (dataExport.exportFieldMap.ContainsKey("warehouse") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("warehouse")] != System.DBNull.Value)
                                {
                                    productRecord.warehouse = resultSetAdaptor[dataExport.getDataMappingFieldAlias("warehouse")].ToString().Trim();
                                }
                                if (dataExport.exportFieldMap.ContainsKey("supplier") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("supplier")] != System.DBNull.Value)
                                {
                                    productRecord.supplier = resultSetAdaptor[dataExport.getDataMappingFieldAlias("supplier")].ToString().Trim();
                                }
                                if (dataExport.exportFieldMap.ContainsKey("brand") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("brand")] != System.DBNull.Value)
                                {
                                    productRecord.brand = resultSetAdaptor[dataExport.getDataMappingFieldAlias("brand")].ToString().Trim();
                                }
                                if (dataExport.exportFieldMap.ContainsKey("deliveryTimeNoStock") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("deliveryTimeNoStock")] != System.DBNull.Value)
                                {
                                    productRecord.deliveryTimeNoStock = resultSetAdaptor[dataExport.getDataMappingFieldAlias("deliveryTimeNoStock")].ToString().Trim();
                                }
                                if (dataExport.exportFieldMap.ContainsKey("deliveryTimeInStock") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("deliveryTimeInStock")] != System.DBNull.Value)
                                {
                                    productRecord.deliveryTimeInStock = resultSetAdaptor[dataExport.getDataMappingFieldAlias("deliveryTimeInStock")].ToString().Trim();
                                }
                                // The three stock quantities use the same convert-or-zero rule;
                                // for example, a stockQuantity of "unknown" is exported as 0.
                                if (dataExport.exportFieldMap.ContainsKey("stockQuantity") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("stockQuantity")] != System.DBNull.Value)
                                {
                                    try
                                    {
                                        productRecord.stockQuantity = Convert.ToDecimal(resultSetAdaptor[dataExport.getDataMappingFieldAlias("stockQuantity")]);
                                    }
                                    catch
                                    {
                                        productRecord.stockQuantity = 0;
                                    }
                                }
                                if (dataExport.exportFieldMap.ContainsKey("stockNoneQuantity") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("stockNoneQuantity")] != System.DBNull.Value)
                                {
                                    try
                                    {
                                        productRecord.stockNoneQuantity = Convert.ToDecimal(resultSetAdaptor[dataExport.getDataMappingFieldAlias("stockNoneQuantity")]);
                                    }
                                    catch
                                    {
                                        productRecord.stockNoneQuantity = 0;
                                    }
                                }
                                if (dataExport.exportFieldMap.ContainsKey("stockLowQuantity") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("stockLowQuantity")] != System.DBNull.Value)
                                {
                                    try
                                    {
                                        productRecord.stockLowQuantity = Convert.ToDecimal(resultSetAdaptor[dataExport.getDataMappingFieldAlias("stockLowQuantity")]);
                                    }
                                    catch
                                    {
                                        productRecord.stockLowQuantity = 0;
                                    }
                                }
                                // The availability date can arrive in two forms and is stored as a
                                // long, either the raw integer or a millisecond offset from the
                                // Unix epoch.
                                if (dataExport.exportFieldMap.ContainsKey("stockAvailableSinceDate") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("stockAvailableSinceDate")] != System.DBNull.Value)
                                {
                                    string dataValue = resultSetAdaptor[dataExport.getDataMappingFieldAlias("stockAvailableSinceDate")].ToString().Trim();

                                    // The trimmed text is first tried as a 64-bit integer. "12345"
                                    // is stored unchanged as 12345, and only text that is not a
                                    // plain integer reaches the date parsing branch.
                                    long dataValueNumeric = 0;
                                    //> Check if it is numeric
                                    if (long.TryParse(dataValue, out dataValueNumeric))
                                    {
                                        productRecord.stockAvailableSinceDate = dataValueNumeric;
                                    }
                                    else
                                    {
                                        //> Parse it as a date, defaulting it to far date 9999-12-12
                                        try
                                        {
                                            // DateTime.Parse reads the text using the current
                                            // culture. The subtraction ignores DateTimeKind, so
                                            // this step does no time-zone conversion. For example,
                                            // a value exactly one day after the epoch gives
                                            // 86400000.
                                            productRecord.stockAvailableSinceDate = (long)(DateTime.Parse(dataValue) - new DateTime(1970, 1, 1)).TotalMilliseconds;
                                        }
                                        catch
                                        {
                                            // Text that parses neither as an integer nor as a
                                            // date, for example "soon", gets a fixed far-future
                                            // millisecond value instead of failing the row or the
                                            // export.
                                            productRecord.stockAvailableSinceDate = (long)(new DateTime(9999, 12, 12) - new DateTime(1970, 1, 1)).TotalMilliseconds;
                                        }
                                    }
                                }
                                // isPriceTaxInclusive, isKitted and kitProductsSetPrice share one
                                // rule: a null column leaves the field unset, an exact "Y" gives
                                // "Y", and any other text, including "y" or "true", gives "N".
                                if (dataExport.exportFieldMap.ContainsKey("isPriceTaxInclusive") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("isPriceTaxInclusive")] != System.DBNull.Value)
                                {
                                    string dataValue = resultSetAdaptor[dataExport.getDataMappingFieldAlias("isPriceTaxInclusive")].ToString().Trim();
                                    productRecord.isPriceTaxInclusive = "N";
                                    if (dataValue == "Y")
                                    {
                                        productRecord.isPriceTaxInclusive = "Y";
                                    }
                                }

                                // The tax code id is copied as trimmed text only; no lookup or
                                // check is done here.
                                if (dataExport.exportFieldMap.ContainsKey("keyTaxcodeID") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("keyTaxcodeID")] != System.DBNull.Value)
                                {
                                    productRecord.keyTaxcodeID = resultSetAdaptor[dataExport.getDataMappingFieldAlias("keyTaxcodeID")].ToString().Trim();
                                }
                                // The product's keySellUnitID is copied as trimmed text and is not
                                // checked against the sell units loaded earlier.
                                if (dataExport.exportFieldMap.ContainsKey("keySellUnitID") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("keySellUnitID")] != System.DBNull.Value)
                                {
                                    productRecord.keySellUnitID = resultSetAdaptor[dataExport.getDataMappingFieldAlias("keySellUnitID")].ToString().Trim();
                                }
                                if (dataExport.exportFieldMap.ContainsKey("isKitted") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("isKitted")] != System.DBNull.Value)
                                {
                                    string dataValue = resultSetAdaptor[dataExport.getDataMappingFieldAlias("isKitted")].ToString().Trim();
                                    productRecord.isKitted = "N";
                                    if (dataValue == "Y")
                                    {
                                        productRecord.isKitted = "Y";
                                    }
                                }
                                if (dataExport.exportFieldMap.ContainsKey("kitProductsSetPrice") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("kitProductsSetPrice")] != System.DBNull.Value)
                                {
                                    string dataValue = resultSetAdaptor[dataExport.getDataMappingFieldAlias("kitProductsSetPrice")].ToString().Trim();
                                    productRecord.kitProductsSetPrice = "N";
                                    if (dataValue == "Y")
                                    {
                                        productRecord.kitProductsSetPrice = "Y";
                                    }
                                }
                                // ordering is the only product numeric field whose conversion
                                // failure is swallowed without a reset. Text that cannot be
                                // converted, or a value outside the Int32 range (Convert.ToInt32
                                // throws OverflowException), leaves the record's initial value.
                                if (dataExport.exportFieldMap.ContainsKey("ordering") && resultSetAdaptor[dataExport.getDataMappingFieldAlias("ordering")] != System.DBNull.Value)
                                {
                                    try
                                    {
                                        productRecord.ordering = Convert.ToInt32(resultSetAdaptor[dataExport.getDataMappingFieldAlias("ordering")]);
                                    }
                                    catch
                                    {
                                    }
                                }

                                //>Setting the Sell units structure if possible
                                List<ESDRecordSellUnit> productSellUnitList = null;
                                // Sell units are attached using the same upper-cased key built
                                // during grouping, so product "Abc-1" picks up the list built for
                                // sell-unit rows keyed "abc-1". Products with no matching group
                                // keep sellUnits at its initial value, and groups whose product
                                // never appears in this query are not exported.
                                if (productSellUnits.TryGetValue(productRecord.keyProductID.ToUpper(), out productSellUnitList))
                                {
                                    // ToArray copies the list. If the product query returns the
                                    // same keyProductID twice, each record gets its own array, but
                                    // both arrays refer to the same sell-unit objects.
                                    productRecord.sellUnits = productSellUnitList.ToArray();
                                }

                                // Added only after all fields and any sell units have been set on
                                // the record.
                                productRecords.Add(productRecord);
                            }
                        }

                        // Reached only after every product row has been read. The value
                        // generateColumnList returns for the export field map is returned to the
                        // caller under "dataFields".
                        resultConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                        // Set after the configs are built, so an exception while generating them
                        // leaves the export marked as failed and the status stays an error.
                        resultExport = true;
                        // The message on the success path uses message code 1 and carries the
                        // executed product query text as its detail.
                        result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception MyError)
                    {
                        // Any failure while executing or reading the product query discards the
                        // rows collected so far, because resultExport stays false and
                        // productRecords is never copied into the result.
                        result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product", 4, MyError.Message, DATA_SOURCE_INTERNAL_NAME);
                        result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Placed after the catch so the connection is closed whether or not reading
                    // succeeded.
                    connectionAdaptor.Close();
                }
            }
            catch (Exception MyError)
            {
                // Covers failures outside the inner handlers, such as casting either data source,
                // building a connection string or opening either connection. These are reported
                // with message code 3 and the incorrect-configuration status.
                result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product", 3, MyError.Message, DATA_SOURCE_INTERNAL_NAME);
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Success requires that the product pass completed. After a sell-unit failure, a
            // product-read failure or a configuration error, this block is skipped and the result
            // keeps the error status and message set on that path, with no records or configs
            // assigned.
            if (resultExport)
            {
                // An export that matched no rows still succeeds, with an empty array rather than
                // no array.
                result.dataRecords = productRecords.ToArray();
                result.configs = resultConfigs;
                // Success is the only status set outside a catch, so it overrides the initial
                // unknown-error status only on the fully completed path.
                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            // Failures caught above are reported to the caller through resultStatus and message
            // rather than rethrown.
            return result;
        }
    }
}
