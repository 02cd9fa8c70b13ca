/*
 * Reads product and tax code lists from a SQL Server data source and returns each as a result
 * document that carries a status, a message and, on success, the records. Both methods take an
 * export mapping ("inventory" or "taxcode") and open a connection built from the adaptor
 * properties. They run the mapping's built query and copy each mapped column into a record,
 * trimming text and skipping database nulls. Before the main product query, getProducts can gather
 * a set of kit product IDs from the "productkit" mapping and next-arrival text from purchase
 * orders, and later uses both on each row. Each product also gets sell units: a shared each unit,
 * plus a pack unit when its pack quantity is above one. A result is marked successful only after
 * every row has been read; otherwise the status names the stage that failed: configuration,
 * connection or query processing.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows.Forms;
using EcommerceStandardsDocuments;
using ConnectorLibrary;
using System.Linq;

namespace AdaptorWelbedexWMS9
{
    public partial class AdaptorWelbedexWMS9 : Adaptor
    {
        /// <summary>
        /// Returns all the product details (e.g. code, name) from the data source.
        /// </summary>
        public override ESDocumentProduct getProducts()
        {
            ConnectorLibrary.MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get products in WelbedexWMS9 Adaptor.", "", ConnectorLibrary.MessageLogEvent.DEBUG);

            // The document starts as an unknown-error result. Each failure branch below replaces
            // the status and message, and only a completed read replaces them with success. A
            // caller therefore never receives records together with an error status.
            ESDocumentProduct esDocument = new ESDocumentProduct(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain products from the accounting/ERP system. Please inform us of this issue.", null);
            List<ESDRecordProduct> dataRecords = new List<ESDRecordProduct>();
            ESDRecordProduct dataRecord = null;
            // On success this holds a single "dataFields" entry listing the mapped columns plus
            // the two fields this method sets on every record.
            Dictionary<string, string> configs = new Dictionary<string, string>();
            // Holds trimmed, upper-cased product IDs that appear as kit products in the kit query.
            // The int value is only a presence marker, so a product listed on several kit rows is
            // stored once.
            Dictionary<string, int> kitProductCodes = new Dictionary<string, int>();
            // Filled from purchase orders only when that feature is switched on. It is keyed by
            // product ID, and the string part of a matching value is later written into one of the
            // description fields.
            Dictionary<string, Tuple<string, int>> productNextArrivalDates = new Dictionary<string, Tuple<string, int>>();

            // Becomes true only after every product row has been read without an exception. It
            // decides whether the records and configs are attached to the returned document.
            bool isDataSet = false;

            AdaptorDataMapping adaptorDataMapping = null;
            // Without an "inventory" mapping the export is treated as not configured, and no
            // connection is attempted.
            if (adaptorDataMappingList.ContainsKey("inventory"))
                adaptorDataMapping = adaptorDataMappingList["inventory"];

            AdaptorDataMapping adaptorDataMappingKit = null;
            // The kit mapping is optional. When it is absent, kitted status can only come from the
            // inventory query's own ISKITTED column.
            if (adaptorDataMappingList.ContainsKey("productkit"))
                adaptorDataMappingKit = adaptorDataMappingList["productkit"];

            // default sellunit
            ESDRecordSellUnit eachSellUnit = new ESDRecordSellUnit();
            // One each sell unit instance is shared by every product record. It is the base unit
            // with quantity 1 that any pack unit points to as its parent, so changing it after the
            // loop would change the sell units of every record.
            eachSellUnit.keySellUnitID = KEY_SELL_UNIT_ID_EACH;
            eachSellUnit.sellUnitCode = "EA";
            eachSellUnit.sellUnitLabel = "EACH";
            eachSellUnit.isBaseUnit = "Y";
            eachSellUnit.baseQuantity = 1;
            eachSellUnit.isPricedOffBaseUnit = "Y";

            // execute product query statement
            if (adaptorDataMapping != null && adaptorDataMapping.builtDataQuery.Length > 0)
            {
                // A failure to build, open or close the connection lands in the outer catch and
                // reports a missing connection. Failures while querying or reading land in the
                // inner catch and report a processing error instead.
                try
                {
                    SqlConnectionStringBuilder sqlDataSourceConnectionStringBuilder = new SqlConnectionStringBuilder();
                    // Connection details are read from the adaptor properties on each call, so
                    // changed credentials take effect on the next export.
                    sqlDataSourceConnectionStringBuilder.DataSource = properties.getAdaptorProperty(AdaptorPropertiesWelbedexWMS9.CLIENTPROPERTY_DATASOURCEURI);
                    sqlDataSourceConnectionStringBuilder.InitialCatalog = properties.getAdaptorProperty(AdaptorPropertiesWelbedexWMS9.CLIENTPROPERTY_DATASOURCESCHEMA);
                    sqlDataSourceConnectionStringBuilder.UserID = properties.getAdaptorProperty(AdaptorPropertiesWelbedexWMS9.CLIENTPROPERTY_DATASOURCEUSERID);
                    sqlDataSourceConnectionStringBuilder.Password = properties.getAdaptorProperty(AdaptorPropertiesWelbedexWMS9.CLIENTPROPERTY_DATASOURCEPASSWORD);

                    SqlConnection sqlConnection = new SqlConnection(sqlDataSourceConnectionStringBuilder.ConnectionString);

                    sqlConnection.Open();

                    // The purchase order lookup and the kit query sit inside this try along with
                    // the product query. An error in either of them discards all products and
                    // reports a processing error, rather than only dropping the extra data.
                    try
                    {
                        // purchase orders
                        string getProductPOArrivalDates = properties.getAdaptorProperty(AdaptorPropertiesWelbedexWMS9.CLIENTPROPERTY_GETPRODUCTPOARRIVALDATES);
                        // Names which description field receives the arrival text. It is compared
                        // further down against the four description system field constants.
                        string productPODatesField = properties.getAdaptorProperty(AdaptorPropertiesWelbedexWMS9.CLIENTPROPERTY_PRODUCTPOARRIVALESDFIELD);
                        if (getProductPOArrivalDates == AdaptorPropertiesWelbedexWMS9.WEBPROPERTYVALUE_YES)
                        {
                            // MinValue stands for "no usable window". The purchase order lookup
                            // runs only when the months setting converts to an integer.
                            DateTime fromDate = DateTime.MinValue;

                            try
                            {
                                // For example, a setting of 3 makes fromDate three months before
                                // now. A non-numeric setting such as an empty string throws, the
                                // catch leaves MinValue, and the arrival step is skipped without a
                                // log entry. A setting of 0 still runs the lookup, with fromDate
                                // equal to now.
                                int fromDateMonths = Convert.ToInt32(properties.getAdaptorProperty(AdaptorPropertiesWelbedexWMS9.CLIENTPROPERTY_PRODUCTPOARRIVALFROMDATETIME));
                                fromDate = DateTime.Now.AddMonths(-fromDateMonths);
                            }
                            catch (Exception) { }

                            if (fromDate != DateTime.MinValue)
                            {
                                // Backslashes in the delimiter are doubled only in the log text,
                                // so an escaped delimiter shows literally there. The lookup itself
                                // receives the raw property value.
                                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to obtain next product stock arrival dates from purchase orders in WelbedexWMS9 Adaptor data source.", " from date: " + fromDate.ToString("yyyy-MM-dd HH:mm:ss") + " Delimiter: " + properties.getAdaptorProperty(AdaptorPropertiesWelbedexWMS9.CLIENTPROPERTY_PRODUCTPOARRIVALDATEDELIMITER).Replace(@"\", @"\\"), MessageLogEvent.DEBUG);

                                // The limit property is converted without a catch of its own, so a
                                // non-numeric limit fails the whole product export through the
                                // inner catch. The lookup runs on the already open connection
                                // before any other reader is opened.
                                productNextArrivalDates = PurchaseOrderUtils.getProductNextArrivalDates(sqlConnection, properties.getAdaptorProperty(AdaptorPropertiesWelbedexWMS9.CLIENTPROPERTY_PRODUCTPOARRIVALDATEDELIMITER), fromDate, Convert.ToInt32(properties.getAdaptorProperty(AdaptorPropertiesWelbedexWMS9.CLIENTPROPERTY_PRODUCTPOARRIVALDATESLIMIT)));
                            }
                        }

                        // get kit data
                        if (adaptorDataMappingKit != null && adaptorDataMappingKit.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_KITACCOUNTINGPRODUCTID))
                        {
                            // execute query statement
                            SqlCommand sqlKitCmd = new SqlCommand(adaptorDataMappingKit.builtDataQuery, sqlConnection);
                            // Kit data is read before the product query so that the kit set is
                            // complete before any product row is checked against it.
                            SqlDataReader sqlKitReader = sqlKitCmd.ExecuteReader();

                            while (sqlKitReader.Read())
                            {
                                // Null kit product IDs are skipped. Other IDs are trimmed and
                                // upper-cased, so the later lookup ignores case and surrounding
                                // spaces.
                                if (sqlKitReader[adaptorDataMappingKit.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_KITACCOUNTINGPRODUCTID)] != DBNull.Value)
                                    kitProductCodes[sqlKitReader[adaptorDataMappingKit.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_KITACCOUNTINGPRODUCTID)].ToString().Trim().ToUpper()] = 1;
                            }

                            // The kit reader must be closed before the product command executes,
                            // because a SqlConnection carries only one open data reader at a time
                            // unless multiple active result sets are enabled.
                            sqlKitReader.Close();
                        }


                        // execute query statement
                        SqlCommand sqlCmd = new SqlCommand(adaptorDataMapping.builtDataQuery, sqlConnection);
                        // Each row becomes at most one product record, and records keep the order
                        // in which the query returns rows.
                        SqlDataReader sqlReader = sqlCmd.ExecuteReader();

                        while (sqlReader.Read())
                        {
                            // A row is skipped when the key product ID is unmapped or null, so
                            // every record has a non-null key. The optional fields below follow
                            // one rule: a field is set only when it is mapped in the export and
                            // not null in the row; otherwise it keeps the record's default.
                            if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_KEYPRODUCTID) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_KEYPRODUCTID)] != DBNull.Value)
                            {

                                dataRecord = new ESDRecordProduct();

                                // The trimmed key is used as-is for the arrival date lookup, and
                                // upper-cased for the kit lookup.
                                dataRecord.keyProductID = sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_KEYPRODUCTID)].ToString().Trim();
                                dataRecord.keySellUnitID = KEY_SELL_UNIT_ID_EACH;

                                // Text fields are produced with ToString and Trim, so a numeric or
                                // date column arrives as text formatted by the current culture.
                                if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_PRODUCTCODE) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_PRODUCTCODE)] != DBNull.Value)
                                    dataRecord.productCode = sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_PRODUCTCODE)].ToString().Trim();

                                if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_PRODUCTSEARCHCODE) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_PRODUCTSEARCHCODE)] != DBNull.Value)
                                    dataRecord.productSearchCode = sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_PRODUCTSEARCHCODE)].ToString().Trim();

                                if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_NAME) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_NAME)] != DBNull.Value)
                                    dataRecord.name = sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_NAME)].ToString().Trim();

                                if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_BARCODE) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_BARCODE)] != DBNull.Value)
                                    dataRecord.barcode = sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_BARCODE)].ToString().Trim();

                                if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_BARCODEINNER) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_BARCODEINNER)] != DBNull.Value)
                                    dataRecord.barcodeInner = sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_BARCODEINNER)].ToString().Trim();

                                if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_DESCRIPTION1) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_DESCRIPTION1)] != DBNull.Value)
                                    dataRecord.description1 = sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_DESCRIPTION1)].ToString().Trim();

                                if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_DESCRIPTION2) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_DESCRIPTION2)] != DBNull.Value)
                                    dataRecord.description2 = sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_DESCRIPTION2)].ToString().Trim();

                                if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_DESCRIPTION3) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_DESCRIPTION3)] != DBNull.Value)
                                    dataRecord.description3 = sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_DESCRIPTION3)].ToString().Trim();

                                if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_DESCRIPTION4) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_DESCRIPTION4)] != DBNull.Value)
                                    dataRecord.description4 = sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_DESCRIPTION4)].ToString().Trim();

                                if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_METATITLE) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_METATITLE)] != DBNull.Value)
                                    dataRecord.metaTitle = sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_METATITLE)].ToString().Trim();

                                if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_METADESCRIPTION) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_METADESCRIPTION)] != DBNull.Value)
                                    dataRecord.metaDescription = sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_METADESCRIPTION)].ToString().Trim();

                                if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_METAKEYWORDS) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_METAKEYWORDS)] != DBNull.Value)
                                    dataRecord.metaKeywords = sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_METAKEYWORDS)].ToString().Trim();

                                if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_PRODUCTCLASS) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_PRODUCTCLASS)] != DBNull.Value)
                                    dataRecord.productClass = sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_PRODUCTCLASS)].ToString().Trim();

                                if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_UNIT) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_UNIT)] != DBNull.Value)
                                    dataRecord.unit = sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_UNIT)].ToString().Trim();

                                if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_PACKQUANTITY) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_PACKQUANTITY)] != DBNull.Value)
                                {
                                    try
                                    {
                                        // The value passes through Convert.ToInt32 before becoming
                                        // a decimal, so a fractional number is rounded to a whole
                                        // number with banker's rounding: 2.5 becomes 2 and 3.5
                                        // becomes 4. A value that will not convert sets 0, which
                                        // later means the product gets no pack sell unit.
                                        dataRecord.packQuantity = (decimal)Convert.ToInt32(sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_PACKQUANTITY)]);
                                    } catch (Exception) { dataRecord.packQuantity = 0; }
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_PACKUNIT) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_PACKUNIT)] != DBNull.Value)
                                    dataRecord.packUnit = sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_PACKUNIT)].ToString().Trim();

                                if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_WEIGHT) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_WEIGHT)] != DBNull.Value)
                                {
                                    try
                                    {
                                        // A value that will not convert to decimal sets 0 instead
                                        // of failing the row. Width, height, depth, average cost
                                        // and the three stock quantities below follow the same
                                        // pattern.
                                        dataRecord.weight = Convert.ToDecimal(sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_WEIGHT)]);
                                    } catch (Exception) { dataRecord.weight = 0; }
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_WEIGHTUNITMEASURECODE) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_WEIGHTUNITMEASURECODE)] != DBNull.Value)
                                    dataRecord.weightUnitMeasureCode = sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_WEIGHTUNITMEASURECODE)].ToString().Trim();

                                if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_WIDTH) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_WIDTH)] != DBNull.Value)
                                {
                                    try
                                    {
                                        dataRecord.width = Convert.ToDecimal(sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_WIDTH)]);
                                    } catch (Exception) { dataRecord.width = 0; }
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_WIDTHUNITMEASURECODE) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_WIDTHUNITMEASURECODE)] != DBNull.Value)
                                    dataRecord.widthUnitMeasureCode = sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_WIDTHUNITMEASURECODE)].ToString().Trim();

                                if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_HEIGHT) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_HEIGHT)] != DBNull.Value)
                                {
                                    try
                                    {
                                        dataRecord.height = Convert.ToDecimal(sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_HEIGHT)]);
                                    } catch (Exception) { dataRecord.height = 0; }
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_HEIGHTUNITMEASURECODE) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_HEIGHTUNITMEASURECODE)] != DBNull.Value)
                                    dataRecord.heightUnitMeasureCode = sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_HEIGHTUNITMEASURECODE)].ToString().Trim();

                                if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_DEPTH) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_DEPTH)] != DBNull.Value)
                                {
                                    try
                                    {
                                        dataRecord.depth = Convert.ToDecimal(sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_DEPTH)]);
                                    } catch (Exception) { dataRecord.depth = 0; }
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_DEPTHUNITMEASURECODE) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_DEPTHUNITMEASURECODE)] != DBNull.Value)
                                    dataRecord.depthUnitMeasureCode = sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_DEPTHUNITMEASURECODE)].ToString().Trim();

                                if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_AVERAGECOST) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_AVERAGECOST)] != DBNull.Value)
                                {
                                    try
                                    {
                                        dataRecord.averageCost = Convert.ToDecimal(sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_AVERAGECOST)]);
                                    } catch (Exception) { dataRecord.averageCost = 0; }
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_WAREHOUSE) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_WAREHOUSE)] != DBNull.Value)
                                    dataRecord.warehouse = sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_WAREHOUSE)].ToString().Trim();

                                if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_SUPPLIER) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_SUPPLIER)] != DBNull.Value)
                                    dataRecord.supplier = sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_SUPPLIER)].ToString().Trim();

                                if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_BRAND) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_BRAND)] != DBNull.Value)
                                    dataRecord.brand = sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_BRAND)].ToString().Trim();
                                
                                if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_DELIVERYTIMENOSTOCK) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_DELIVERYTIMENOSTOCK)] != DBNull.Value)
                                    dataRecord.deliveryTimeNoStock = sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_DELIVERYTIMENOSTOCK)].ToString().Trim();

                                if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_DELIVERYTIMEINSTOCK) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_DELIVERYTIMEINSTOCK)] != DBNull.Value)
                                    dataRecord.deliveryTimeInStock = sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_DELIVERYTIMEINSTOCK)].ToString().Trim();

                                if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_STOCKQUANTITY) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_STOCKQUANTITY)] != DBNull.Value)
                                {
                                    try
                                    {
                                        dataRecord.stockQuantity = Convert.ToDecimal(sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_STOCKQUANTITY)]);
                                    } catch (Exception) { dataRecord.stockQuantity = 0; }
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_STOCKNONEQUANTITY) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_STOCKNONEQUANTITY)] != DBNull.Value)
                                {
                                    try
                                    {
                                        dataRecord.stockNoneQuantity = Convert.ToDecimal(sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_STOCKNONEQUANTITY)]);
                                    } catch (Exception) { dataRecord.stockNoneQuantity = 0; }
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_STOCKLOWQUANTITY) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_STOCKLOWQUANTITY)] != DBNull.Value)
                                {
                                    try
                                    {
                                        dataRecord.stockLowQuantity = Convert.ToDecimal(sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_STOCKLOWQUANTITY)]);
                                    } catch (Exception) { dataRecord.stockLowQuantity = 0; }
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_STOCKAVAILABLESINCEDATE) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_STOCKAVAILABLESINCEDATE)] != DBNull.Value)
                                {
                                    // This field accepts either a number that is already in epoch
                                    // milliseconds or a date string.
                                    string stockAvailableSinceValue = sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_STOCKAVAILABLESINCEDATE)].ToString().Trim();

                                    long stockAvailableSince = 0;
                                    // For example, "1500" is stored as 1500 unchanged. A value
                                    // that fails long parsing is then tried as a date.
                                    if (long.TryParse(stockAvailableSinceValue, out stockAvailableSince))
                                        dataRecord.stockAvailableSinceDate = stockAvailableSince;
                                    else
                                    {
                                        try
                                        {
                                            // DateTime.Parse follows the current culture, and the
                                            // difference from the Unix epoch is taken without any
                                            // time zone conversion. A parsed value exactly one day
                                            // after the epoch therefore gives 86400000.
                                            dataRecord.stockAvailableSinceDate = (long)(DateTime.Parse(stockAvailableSinceValue) - new DateTime(1970, 1, 1)).TotalMilliseconds;
                                        }
                                        catch
                                        {
                                            // A value that is neither a number nor a parsable date
                                            // is stored as the millisecond offset of the fixed
                                            // far-future date built here, rather than failing the
                                            // row.
                                            dataRecord.stockAvailableSinceDate = (long)(new DateTime(9999, 12, 12) - new DateTime(1970, 1, 1)).TotalMilliseconds;
                                        }
                                    }
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_ISPRICETAXINCLUSIVE) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_ISPRICETAXINCLUSIVE)] != DBNull.Value)
                                {
                                    // Any non-null value defaults to yes. Only a value exactly
                                    // equal to the no constant after trimming gives no, so case or
                                    // spelling variants count as yes.
                                    dataRecord.isPriceTaxInclusive = AdaptorPropertiesWelbedexWMS9.WEBPROPERTYVALUE_YES;
                                    if (sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_ISPRICETAXINCLUSIVE)].ToString().Trim() == AdaptorPropertiesWelbedexWMS9.WEBPROPERTYVALUE_NO)
                                        dataRecord.isPriceTaxInclusive = AdaptorPropertiesWelbedexWMS9.WEBPROPERTYVALUE_NO;
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_KEYTAXCODEID) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_KEYTAXCODEID)] != DBNull.Value)
                                    dataRecord.keyTaxcodeID = sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_KEYTAXCODEID)].ToString().Trim();

                                // isKitted is set on every record, which is why it is appended to
                                // the dataFields list below.
                                dataRecord.isKitted = AdaptorPropertiesWelbedexWMS9.WEBPROPERTYVALUE_NO;
                                // When the ISKITTED column is mapped and non-null, it alone
                                // decides the result. Only an exact match with the yes constant
                                // marks the product as kitted, even if the product appears in the
                                // kit query.
                                if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_ISKITTED) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_ISKITTED)] != DBNull.Value)
                                {
                                    if (sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_ISKITTED)].ToString().Trim() == AdaptorPropertiesWelbedexWMS9.WEBPROPERTYVALUE_YES)
                                        dataRecord.isKitted = AdaptorPropertiesWelbedexWMS9.WEBPROPERTYVALUE_YES;
                                }
                                else
                                {
                                    // Reached when ISKITTED is unmapped or null in this row. The
                                    // key is upper-cased to match how kit IDs were stored, so a
                                    // key of "abc" matches a kit row of " ABC ".
                                    if (kitProductCodes.ContainsKey(dataRecord.keyProductID.ToUpper()))
                                        dataRecord.isKitted = AdaptorPropertiesWelbedexWMS9.WEBPROPERTYVALUE_YES;
                                }

                                if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_KITPRODUCTSSETPRICE) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_KITPRODUCTSSETPRICE)] != DBNull.Value)
                                {
                                    // The default is the opposite of tax inclusive: any non-null
                                    // value other than exactly the yes constant gives no. The
                                    // field stays unset when the column is unmapped or null.
                                    dataRecord.kitProductsSetPrice = AdaptorPropertiesWelbedexWMS9.WEBPROPERTYVALUE_NO;
                                    if (sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_KITPRODUCTSSETPRICE)].ToString().Trim() == AdaptorPropertiesWelbedexWMS9.WEBPROPERTYVALUE_YES)
                                        dataRecord.kitProductsSetPrice = AdaptorPropertiesWelbedexWMS9.WEBPROPERTYVALUE_YES;
                                }

                                // Unlike the measurement fields, this conversion has no catch of
                                // its own. A value that cannot convert to an integer ends the
                                // read, and the whole export reports a processing error.
                                if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_ORDERING) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_ORDERING)] != DBNull.Value)
                                    dataRecord.ordering = Convert.ToInt32(sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_ORDERING)]);
                                

                                if (getProductPOArrivalDates == AdaptorPropertiesWelbedexWMS9.WEBPROPERTYVALUE_YES)
                                {
                                    Tuple<string, int> productArrivalValue;
                                    // TryGetValue leaves productArrivalValue null on a miss. The
                                    // lookup uses the trimmed key exactly, without the
                                    // upper-casing used for kits.
                                    productNextArrivalDates.TryGetValue(dataRecord.keyProductID, out productArrivalValue);

                                    if (productArrivalValue != null && !string.IsNullOrWhiteSpace(productArrivalValue.Item1))
                                    {
                                        // This runs after the mapped description columns were
                                        // read, so the arrival text replaces any value already in
                                        // the chosen field. If the property names none of the four
                                        // description fields, nothing is written.
                                        if (productPODatesField == AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_DESCRIPTION1)
                                            dataRecord.description1 = productArrivalValue.Item1;
                                        else if (productPODatesField == AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_DESCRIPTION2)
                                            dataRecord.description2 = productArrivalValue.Item1;
                                        else if (productPODatesField == AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_DESCRIPTION3)
                                            dataRecord.description3 = productArrivalValue.Item1;
                                        else if (productPODatesField == AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_DESCRIPTION4)
                                            dataRecord.description4 = productArrivalValue.Item1;
                                    }
                                }

                                // build sell units
                                dataRecord.keySellUnitID = KEY_SELL_UNIT_ID_EACH;

                                // check if there is a pack size
                                if (dataRecord.packQuantity > 1)
                                {
                                    // For example, a pack quantity of 6 adds a non-base unit
                                    // labelled "6 Pack", whose base and parent quantities are 6
                                    // and whose parent is the shared each unit; sellUnits then
                                    // lists each first, then pack. A pack quantity of 1 or 0, or
                                    // an unmapped one, gives only the each unit.
                                    ESDRecordSellUnit packSellUnit = new ESDRecordSellUnit();
                                    packSellUnit.keySellUnitID = KEY_SELL_UNIT_ID_PACK;
                                    // Because packQuantity was built from an integer, the label
                                    // carries no decimal places.
                                    packSellUnit.sellUnitLabel = dataRecord.packQuantity + " Pack";
                                    packSellUnit.isBaseUnit = "N";
                                    packSellUnit.keySellUnitParentID = eachSellUnit.keySellUnitID;
                                    packSellUnit.baseQuantity = dataRecord.packQuantity;
                                    packSellUnit.parentQuantity = dataRecord.packQuantity;
                                    packSellUnit.isPricedOffBaseUnit = "Y";

                                    dataRecord.sellUnits = new[] { eachSellUnit, packSellUnit };
                                }
                                else
                                    dataRecord.sellUnits = new[] { eachSellUnit };

                                dataRecords.Add(dataRecord);

                            }

                        }

                        // The two names appended here cover fields that are set on every record
                        // regardless of the export mapping.
                        configs.Add("dataFields", generateColumnList(adaptorDataMapping.exportFieldMap) + ",isKitted,keySellUnitID");

                        // This is set only after the reader loop finishes. Any exception above
                        // leaves it false, and the partly built record list is discarded.
                        isDataSet = true;

                        // The built query is logged with the success message so the exact
                        // statement can be checked in the log.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Product data obtained from WelbedexWMS9 Adaptor data source.", adaptorDataMapping.builtDataQuery, ConnectorLibrary.MessageLogEvent.DEBUG);
                    }
                    catch (Exception sqlException)
                    {
                        // The query text is appended to the exception message, so the failing
                        // statement shows up in the error log.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain product data from WelbedexWMS9 Adaptor data source.", sqlException.Message + " Query: " + adaptorDataMapping.builtDataQuery, MessageLogEvent.ERROR);
                        // This status survives to the return unless closing the connection then
                        // also throws. In that case the outer catch overwrites it with the
                        // connection status.
                        esDocument.message = "An error occurred whilst trying to obtain product data from Welbedex Warehouse Management System. Either Welbedex Warehouse Management System's data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        esDocument.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Reached after both a successful read and the inner catch. It is not reached
                    // when Open throws, because that jumps to the outer catch.
                    sqlConnection.Close();
                }
                catch (Exception sqlConnectionException)
                {
                    // This branch also catches a failure of Close after a successful read;
                    // isDataSet is already true then, so the success block below still replaces
                    // this status.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to Welbedex Warehouse Management System datasource or close its connection.", sqlConnectionException.Message, ConnectorLibrary.MessageLogEvent.ERROR);
                    esDocument.message = "The products could not be retrived from Welbedex Warehouse Management System due to Accounting connector application being unable to connect to Welbedex Warehouse Management System. Please review the credentials of Welbedex Warehouse Management System within the Accounting Connector application.";
                    esDocument.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }

            }
            else
            {
                // Reached when the inventory mapping is absent or its built query is empty. No
                // connection is made in that case.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", ConnectorLibrary.MessageLogEvent.ERROR);
                esDocument.message = "The products could not be retrives from Welbedex Warehouse Management System due to the Product Export not being configured correctly. Please review the Accounting Connector application's Product export.";
                esDocument.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }


            if (isDataSet)
            {
                // Records are attached in query order together with the configs, and only here
                // does the status become success.
                esDocument.dataRecords = dataRecords.ToArray();
                esDocument.configs = configs;

                esDocument.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_SUCCESS;
                esDocument.message = "Data successfully obtained.";
            }

            return esDocument;
        }



        /// <summary>
        /// Returns all the taxcode details (e.g. code, description) from the data source.
        /// </summary>
        public override ESDocumentTaxcode getTaxcodes()
        {
            ConnectorLibrary.MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get taxcodes in WelbedexWMS9 Adaptor.", "", ConnectorLibrary.MessageLogEvent.DEBUG);

            // The same status pattern as the product export applies: the result is an unknown
            // error until one branch replaces it.
            ESDocumentTaxcode esDocument = new ESDocumentTaxcode(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain taxcodes from the accounting system. Please inform us of this issue.", null);
            List<ESDRecordTaxcode> dataRecords = new List<ESDRecordTaxcode>();
            ESDRecordTaxcode dataRecord = null;
            bool isDataSet = false;

            Dictionary<string, string> configs = new Dictionary<string, string>();

            AdaptorDataMapping adaptorDataMapping = null;
            // The export needs a "taxcode" mapping with a non-empty built query; otherwise the
            // configuration error branch below runs.
            if (adaptorDataMappingList.ContainsKey("taxcode"))
                adaptorDataMapping = adaptorDataMappingList["taxcode"];

            // execute taxcode query statement
            if (adaptorDataMapping != null && adaptorDataMapping.builtDataQuery.Length > 0)
            {
                try
                {
                    // Uses the same connection settings as the product export, with its own
                    // connection opened on each call.
                    SqlConnectionStringBuilder sqlDataSourceConnectionStringBuilder = new SqlConnectionStringBuilder();
                    sqlDataSourceConnectionStringBuilder.DataSource = properties.getAdaptorProperty(AdaptorPropertiesWelbedexWMS9.CLIENTPROPERTY_DATASOURCEURI);
                    sqlDataSourceConnectionStringBuilder.InitialCatalog = properties.getAdaptorProperty(AdaptorPropertiesWelbedexWMS9.CLIENTPROPERTY_DATASOURCESCHEMA);
                    sqlDataSourceConnectionStringBuilder.UserID = properties.getAdaptorProperty(AdaptorPropertiesWelbedexWMS9.CLIENTPROPERTY_DATASOURCEUSERID);
                    sqlDataSourceConnectionStringBuilder.Password = properties.getAdaptorProperty(AdaptorPropertiesWelbedexWMS9.CLIENTPROPERTY_DATASOURCEPASSWORD);

                    SqlConnection sqlConnection = new SqlConnection(sqlDataSourceConnectionStringBuilder.ConnectionString);
                    

                    sqlConnection.Open();

                    try
                    {
                        // execute query statement
                        SqlCommand sqlCmd = new SqlCommand(adaptorDataMapping.builtDataQuery, sqlConnection);
                        // Unlike the product export, no rows are skipped here: every row becomes a
                        // tax code record.
                        SqlDataReader sqlReader = sqlCmd.ExecuteReader();

                        while (sqlReader.Read())
                        {
                            dataRecord = new ESDRecordTaxcode();

                            // Key, description and rate are read without checking the export map
                            // or nulls. DBNull converts to an empty string, so a null key or
                            // description becomes empty text. Neither value is trimmed.
                            dataRecord.keyTaxcodeID = sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_KEYTAXCODEID)].ToString();
                            dataRecord.description = sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_DESCRIPTION)].ToString();
                            // Convert.ToDecimal raises an InvalidCastException on DBNull and a
                            // FormatException on non-numeric text. Either one ends the loop in the
                            // catch below, and no tax codes are returned. A stored 10, for
                            // example, becomes 10m.
                            dataRecord.taxcodePercentageRate = Convert.ToDecimal(sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_TAXCODEPERCENTAGERATE)]);

                            // Optional fields follow the mapped-and-non-null rule and are trimmed.
                            if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_TAXCODE) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_TAXCODE)] != DBNull.Value)
                                dataRecord.taxcode = sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_TAXCODE)].ToString().Trim();

                            if (adaptorDataMapping.exportFieldMap.ContainsKey(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_TAXCODELABEL) && sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_TAXCODELABEL)] != DBNull.Value)
                                dataRecord.taxcodeLabel = sqlReader[adaptorDataMapping.getDataMappingFieldAlias(AdaptorPropertiesWelbedexWMS9.SYSTEMFIELD_TAXCODELABEL)].ToString().Trim();

                            dataRecords.Add(dataRecord);
                        }

                        // Unlike the product export, no extra field names are appended here.
                        configs.Add("dataFields", generateColumnList(adaptorDataMapping.exportFieldMap));
                        
                        isDataSet = true;

                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Taxcode data obtained from WelbedexWMS9 Adaptor data source.", adaptorDataMapping.builtDataQuery, ConnectorLibrary.MessageLogEvent.DEBUG);
                    }
                    catch (Exception sqlException)
                    {
                        // Unlike the product error log, this entry carries only the exception
                        // message and not the query text.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain taxcode data from WelbedexWMS9 Adaptor data source.", sqlException.Message, ConnectorLibrary.MessageLogEvent.ERROR);
                        esDocument.message = "An error occurred whilst trying to obtain taxcode data from Welbedex Warehouse Management System. Either Welbedex Warehouse Management System's data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        esDocument.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Reached after both a successful read and the inner catch. A failure here
                    // overwrites the status through the outer catch, unless the read had already
                    // finished, in which case success still applies.
                    sqlConnection.Close();
                }
                catch (Exception sqlConnectionException)
                {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to Welbedex Warehouse Management System datasource or close its connection.", sqlConnectionException.Message, ConnectorLibrary.MessageLogEvent.ERROR);
                    esDocument.message = "The taxcodes could not be retrived from Welbedex Warehouse Management System due to Accounting connector application being unable to connect to Welbedex Warehouse Management System. Please review the credentials of Welbedex Warehouse Management System within the Accounting Connector application.";
                    esDocument.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }

            }
            else
            {
                // Reached when the taxcode mapping is absent or its built query is empty. No
                // connection is made in that case.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", ConnectorLibrary.MessageLogEvent.ERROR);
                esDocument.message = "The user accounts could not be retrives from Welbedex Warehouse Management System due to the Taxcode Export not being configured correctly. Please review the Accounting Connector application's Taxcode export.";
                esDocument.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }


            if (isDataSet)
            {
                // Tax code records are attached in query order, and the status becomes success
                // only on this path.
                esDocument.dataRecords = dataRecords.ToArray();
                esDocument.configs = configs;

                esDocument.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_SUCCESS;
                esDocument.message = "Data successfully obtained.";
            }

            return esDocument;
        }
    }
}
