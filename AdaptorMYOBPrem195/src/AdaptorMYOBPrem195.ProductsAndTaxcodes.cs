/*
 * Reads products and taxcodes from the accounting system's database over ODBC and returns each set
 * as an ecommerce standards document. Each method looks up its data mapping ("inventory" or
 * "taxcode") in adaptorDataMappingList, opens a connection to the DSN named by the DataSourceName
 * property, runs the mapping's built query and copies each mapped column into a record. The
 * product path also reads the BuiltItems table to flag kitted items, can write next purchase order
 * arrival dates into a description field, and attaches one or two sell units to every record. Both
 * methods start from an unknown-error document and switch it to success only when their read loop
 * finishes. Otherwise the document carries an error status and message chosen by the stage that
 * failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using System.Data.Odbc;
using System.Web;
using System.Data.SQLite;


namespace AdaptorMYOBPrem195{
    public partial class AdaptorMYOBPrem195 : Adaptor{

		/// <summary>
		/// Builds the product document from the "inventory" mapping. Kitting data and optional
		/// purchase order arrival dates are gathered first, then the main query is read row by row
		/// into ESDRecordProduct objects. Only fields present in exportFieldMap are copied. The
		/// result is success only if the whole loop completes; a configuration, connection or
		/// processing error status is returned otherwise.
		/// </summary>
		public override ESDocumentProduct getProducts() {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get products in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);
			// Document object to return
            ESDocumentProduct productsDocument = new ESDocumentProduct(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain products from the accounting system. Please inform us of this issue.", null);
			// List of ESDRecords that will be added to the main document
			List<ESDRecordProduct> productList = new List<ESDRecordProduct>();
			// Single record
			ESDRecordProduct record = null;
			// Gets its single "dataFields" entry only after the read loop completes, and is
			// attached to the document only on success.
			Dictionary<string,string> productConfigList = new Dictionary<string,string>();
			// Product ID to arrival date text. It stays empty unless the arrival-date feature is
			// on and a valid month offset is configured.
			Dictionary<string,string> productPurchaseOrderArrivalDateList = new Dictionary<string,string>();
			// The only switch that turns the unknown-error document into a success at the end.
			// Every failure path leaves it false.
			bool dataRead = false;
			
            // Define main query that will be executed within MYOB Premier

            AdaptorDataMapping productAdaptorDataMapping = null;
			// A missing "inventory" mapping leaves this null, which routes to the
			// incorrect-configuration branch below.
			if (adaptorDataMappingList.ContainsKey("inventory")) {
				productAdaptorDataMapping = adaptorDataMappingList["inventory"];
			}
            
            // This one object is put, by reference, into sellUnits[0] of every product record, and
            // it is the parent of each pack unit. Changing it after the loop would change it for
            // all records.
            ESDRecordSellUnit slsUnit = new ESDRecordSellUnit();
            // Unit ID "1" matches record.keySellUnitID set for every product and
            // keySellUnitParentID on every pack unit.
            slsUnit.keySellUnitID = "1";
            slsUnit.sellUnitCode = "EA";
            slsUnit.sellUnitLabel = "EACH";
            slsUnit.isBaseUnit = "Y";
            slsUnit.baseQuantity = 1;
            slsUnit.isPricedOffBaseUnit = "Y";

			// Open and read from MYOB Sql Premier database connection if data query exists
            if (productAdaptorDataMapping != null && productAdaptorDataMapping.builtDataQuery.Length > 0) {

                try {
                    // The DSN name comes straight from adaptor properties. Both the products and
                    // taxcodes paths build the same connection string.
                    string odbcConnectionString = "dsn="+properties.getAdaptorProperty("DataSourceName")+";SUPPRESS_WARNINGS=true;";
                    OdbcConnection myobsqlOdbcDbConn = new OdbcConnection(odbcConnectionString);
                    // Both commands are bound to the connection before it is opened, and they run
                    // only after Open succeeds.
                    OdbcCommand myobsqlSelectCommand = new OdbcCommand(productAdaptorDataMapping.builtDataQuery, myobsqlOdbcDbConn);

                    //-Experimental - Product Kitting
                    OdbcCommand myobsqlKittingReplaceQueryCommand = new OdbcCommand("SELECT ItemID FROM BuiltItems", myobsqlOdbcDbConn);

                    // A failure here skips everything below and lands in the outer catch, which
                    // reports a missing data source connection.
                    myobsqlOdbcDbConn.Open();

                    //
                    //START - Get next product purchase order arrivals
                    //
                    string getNextPOArrivalDate = properties.getAdaptorProperty("GetProductPOArrivalDates");
                    // Read even when the feature is off. It is only consulted inside the row loop
                    // when GetProductPOArrivalDates is "Y".
                    string nextPOArrivalDateFieldProperty = properties.getAdaptorProperty("ProductPOArrivalWebField");
                    // An exact, case-sensitive match on "Y". Any other value, including "y", turns
                    // the arrival-date lookup and the per-row description overwrite off.
                    if (getNextPOArrivalDate == "Y") {
                        DateTime nextPOArrivalDateFromDate = DateTime.MinValue;
                        try {
                            // The property is a number of months to look back. With 3, the
                            // from-date is three months before now. A value that cannot convert
                            // leaves the from-date at MinValue, which skips the lookup.
                            int monthsToOffset = Convert.ToInt32(properties.getAdaptorProperty("ProductPOArrivalFromDateTime"));
                            nextPOArrivalDateFromDate = DateTime.Now.AddMonths(-monthsToOffset);
                        } catch (Exception) {}

                        // MinValue acts as the "no usable offset" signal from the conversion
                        // above.
                        if (nextPOArrivalDateFromDate != DateTime.MinValue) {
                            // Get next purchase order dates for each product
                            // Most recent PO date will always overwrite a previous value if found
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to obtain next product stock arrival dates from purchase orders in " + CONNECTOR_INTERNAL_NAME + " data source.", " from date: "+nextPOArrivalDateFromDate.ToString("yyyy-MM-dd HH:mm:ss")+" Delimiter: "+properties.getAdaptorProperty("ProductPOArrivalDateDelimiter").Replace(@"\", @"\\"), MessageLogEvent.DEBUG);
                            // Replaces the empty dictionary with the lookup result. The lookup
                            // gets an empty command on the already-open connection, plus the
                            // configured delimiter and from-date. Any exception it throws is
                            // caught by the outer catch, not the inner one.
                            productPurchaseOrderArrivalDateList = PurchaseOrderUtils.getProductNextArrivalDates(new OdbcCommand("", myobsqlOdbcDbConn), properties.getAdaptorProperty("ProductPOArrivalDateDelimiter"), nextPOArrivalDateFromDate);
                        }
                    }
                    //
                    //END - Get next product purchase order arrivals
                    //

                    try {
                        
                        //-Experimental
                        Dictionary<int, int> builtItems = new Dictionary<int, int>();
                        // BuiltItems is read fully before the main query runs. The dictionary is
                        // only used as a set, so the value 1 means nothing. A duplicate ItemID
                        // simply sets the same entry again.
                        OdbcDataReader builtItemsReader = myobsqlKittingReplaceQueryCommand.ExecuteReader();
                        // Every BuiltItems row is consumed before the main product query is
                        // executed.
                        while (builtItemsReader.Read()) {
                            // An ItemID that is DBNull or not convertible throws here. That
                            // abandons the whole product read through the inner catch with a
                            // processing-error status.
                            builtItems[Convert.ToInt32(builtItemsReader["ItemID"])] = 1;
                        }

                        // Runs the mapping's built query. Its column names are reached through
                        // getDataMappingFieldAlias rather than the record field names.
                        OdbcDataReader myobsqlReader = myobsqlSelectCommand.ExecuteReader();
                        // Each row produces one record. A row whose conversions fail is still
                        // added, with 0 or the record's default in the failed field, except for
                        // the cases that throw past the per-field catches.
                        while (myobsqlReader.Read()) {
                            record = new ESDRecordProduct();
                            // Each field follows the same pattern: it is copied only when its name
                            // is a key in exportFieldMap, and it is read through the column alias.
                            // String fields are trimmed, and a DBNull column becomes an empty
                            // string through ToString.
                            if (productAdaptorDataMapping.exportFieldMap.ContainsKey("keyProductID")) {
                                // keyProductID is also the key for the BuiltItems check and the
                                // arrival-date dictionary further down, so it must hold the same
                                // ID those sources use.
                                record.keyProductID = myobsqlReader[productAdaptorDataMapping.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                            }
                            if (productAdaptorDataMapping.exportFieldMap.ContainsKey("productCode")) {
                                record.productCode = myobsqlReader[productAdaptorDataMapping.getDataMappingFieldAlias("productCode")].ToString().Trim();
                            }
                            if (productAdaptorDataMapping.exportFieldMap.ContainsKey("productSearchCode")) {
                                record.productSearchCode = myobsqlReader[productAdaptorDataMapping.getDataMappingFieldAlias("productSearchCode")].ToString().Trim();
                            }
                            if (productAdaptorDataMapping.exportFieldMap.ContainsKey("name")) {
                                record.name = myobsqlReader[productAdaptorDataMapping.getDataMappingFieldAlias("name")].ToString().Trim();
                            }
                            if (productAdaptorDataMapping.exportFieldMap.ContainsKey("barcode")) {
                                record.barcode = myobsqlReader[productAdaptorDataMapping.getDataMappingFieldAlias("barcode")].ToString().Trim();
                            }
                            if (productAdaptorDataMapping.exportFieldMap.ContainsKey("barcodeInner")) {
                                record.barcodeInner = myobsqlReader[productAdaptorDataMapping.getDataMappingFieldAlias("barcodeInner")].ToString().Trim();
                            }
                            if (productAdaptorDataMapping.exportFieldMap.ContainsKey("description1")) {
                                record.description1 = myobsqlReader[productAdaptorDataMapping.getDataMappingFieldAlias("description1")].ToString().Trim();
                            }
                            if (productAdaptorDataMapping.exportFieldMap.ContainsKey("description2")) {
                                record.description2 = myobsqlReader[productAdaptorDataMapping.getDataMappingFieldAlias("description2")].ToString().Trim();
                            }
                            if (productAdaptorDataMapping.exportFieldMap.ContainsKey("description3")) {
                                record.description3 = myobsqlReader[productAdaptorDataMapping.getDataMappingFieldAlias("description3")].ToString().Trim();
                            }
                            if (productAdaptorDataMapping.exportFieldMap.ContainsKey("description4")) {
                                record.description4 = myobsqlReader[productAdaptorDataMapping.getDataMappingFieldAlias("description4")].ToString().Trim();
                            }
                            if (productAdaptorDataMapping.exportFieldMap.ContainsKey("metaTitle")) {
                                record.metaTitle = myobsqlReader[productAdaptorDataMapping.getDataMappingFieldAlias("metaTitle")].ToString().Trim();
                            }
                            if (productAdaptorDataMapping.exportFieldMap.ContainsKey("metaDescription")) {
                                record.metaDescription = myobsqlReader[productAdaptorDataMapping.getDataMappingFieldAlias("metaDescription")].ToString().Trim();
                            }
                            if (productAdaptorDataMapping.exportFieldMap.ContainsKey("metaKeywords")) {
                                record.metaKeywords = myobsqlReader[productAdaptorDataMapping.getDataMappingFieldAlias("metaKeywords")].ToString().Trim();
                            }
                            if (productAdaptorDataMapping.exportFieldMap.ContainsKey("productClass")) {
                                record.productClass = myobsqlReader[productAdaptorDataMapping.getDataMappingFieldAlias("productClass")].ToString().Trim();
                            }
                            if (productAdaptorDataMapping.exportFieldMap.ContainsKey("unit")) {
                                record.unit = myobsqlReader[productAdaptorDataMapping.getDataMappingFieldAlias("unit")].ToString().Trim();
                            }
                            if (productAdaptorDataMapping.exportFieldMap.ContainsKey("packQuantity")) {
                                try { 
                                    // Goes through Convert.ToInt32 and then decimal, so a
                                    // fractional decimal value is rounded to an integer, with ties
                                    // going to even: 2.5 becomes 2 and 3.5 becomes 4. A DBNull or
                                    // non-numeric value falls to the catch.
                                    record.packQuantity = (decimal)Convert.ToInt32(myobsqlReader[productAdaptorDataMapping.getDataMappingFieldAlias("packQuantity")]); 
                                } catch (Exception) { 
                                    // Zero here, like any value of 1 or less, later gives the
                                    // record only the base "EA" sell unit.
                                    record.packQuantity = 0;
                                }
                            }
                            if (productAdaptorDataMapping.exportFieldMap.ContainsKey("packUnit")) {
                                record.packUnit = myobsqlReader[productAdaptorDataMapping.getDataMappingFieldAlias("packUnit")].ToString().Trim();
                            }
                            if (productAdaptorDataMapping.exportFieldMap.ContainsKey("weight")) {
                                try { 
                                    // Convert.ToDecimal throws on DBNull and on text that is not a
                                    // number. Those cases end up as 0 rather than aborting the
                                    // row. The same rule applies to width, height, depth,
                                    // averageCost and the stock quantities below.
                                    record.weight = Convert.ToDecimal(myobsqlReader[productAdaptorDataMapping.getDataMappingFieldAlias("weight")]); 
                                } catch (Exception) { 
                                    record.weight = 0;
                                }
                            }
                            if (productAdaptorDataMapping.exportFieldMap.ContainsKey("weightUnitMeasureCode")) {
                                record.weightUnitMeasureCode = myobsqlReader[productAdaptorDataMapping.getDataMappingFieldAlias("weightUnitMeasureCode")].ToString().Trim();
                            }
                            if (productAdaptorDataMapping.exportFieldMap.ContainsKey("width")) {
                                try { 
                                    record.width = Convert.ToDecimal(myobsqlReader[productAdaptorDataMapping.getDataMappingFieldAlias("width")]);
                                } catch (Exception) {
                                    record.width = 0;
                                }
                            }
                            if (productAdaptorDataMapping.exportFieldMap.ContainsKey("widthUnitMeasureCode")) {
                                record.widthUnitMeasureCode = myobsqlReader[productAdaptorDataMapping.getDataMappingFieldAlias("widthUnitMeasureCode")].ToString().Trim();
                            }
                            if (productAdaptorDataMapping.exportFieldMap.ContainsKey("height")) {
                                try { 
                                    record.height = Convert.ToDecimal(myobsqlReader[productAdaptorDataMapping.getDataMappingFieldAlias("height")]);
                                } catch (Exception) {
                                    record.height = 0;
                                }
                            }
                            if (productAdaptorDataMapping.exportFieldMap.ContainsKey("heightUnitMeasureCode")) {
                                record.heightUnitMeasureCode = myobsqlReader[productAdaptorDataMapping.getDataMappingFieldAlias("heightUnitMeasureCode")].ToString().Trim();
                            }
                            if (productAdaptorDataMapping.exportFieldMap.ContainsKey("depth")) {
                                try { 
                                    record.depth = Convert.ToDecimal(myobsqlReader[productAdaptorDataMapping.getDataMappingFieldAlias("depth")]);
                                } catch (Exception) {
                                    record.depth = 0;
                                }
                            }
                            if (productAdaptorDataMapping.exportFieldMap.ContainsKey("depthUnitMeasureCode")) {
                                record.depthUnitMeasureCode = myobsqlReader[productAdaptorDataMapping.getDataMappingFieldAlias("depthUnitMeasureCode")].ToString().Trim();
                            }
                            if (productAdaptorDataMapping.exportFieldMap.ContainsKey("averageCost")) {
                                try { 
                                    record.averageCost = Convert.ToDecimal(myobsqlReader[productAdaptorDataMapping.getDataMappingFieldAlias("averageCost")]); 
                                } catch (Exception) { 
                                    record.averageCost = 0;
                                }
                            }
                            if (productAdaptorDataMapping.exportFieldMap.ContainsKey("warehouse")) {
                                record.warehouse = myobsqlReader[productAdaptorDataMapping.getDataMappingFieldAlias("warehouse")].ToString().Trim();
                            }
                            if (productAdaptorDataMapping.exportFieldMap.ContainsKey("supplier")) {
                                record.supplier = myobsqlReader[productAdaptorDataMapping.getDataMappingFieldAlias("supplier")].ToString().Trim();
                            }
                            if (productAdaptorDataMapping.exportFieldMap.ContainsKey("brand")) {
                                record.brand = myobsqlReader[productAdaptorDataMapping.getDataMappingFieldAlias("brand")].ToString().Trim();
                            }
                            if (productAdaptorDataMapping.exportFieldMap.ContainsKey("deliveryTimeNoStock")) {
                                record.deliveryTimeNoStock = myobsqlReader[productAdaptorDataMapping.getDataMappingFieldAlias("deliveryTimeNoStock")].ToString().Trim();
                            }
                            if (productAdaptorDataMapping.exportFieldMap.ContainsKey("deliveryTimeInStock")) {
                                record.deliveryTimeInStock = myobsqlReader[productAdaptorDataMapping.getDataMappingFieldAlias("deliveryTimeInStock")].ToString().Trim();
                            }
                            if (productAdaptorDataMapping.exportFieldMap.ContainsKey("stockQuantity")) {
                                try { 
                                    // A failed conversion gives a stock quantity of 0. That cannot
                                    // be told apart from a real zero on hand.
                                    record.stockQuantity = Convert.ToDecimal(myobsqlReader[productAdaptorDataMapping.getDataMappingFieldAlias("stockQuantity")]); 
                                } catch (Exception) { 
                                    record.stockQuantity = 0;
                                }
                            }
                            if (productAdaptorDataMapping.exportFieldMap.ContainsKey("stockNoneQuantity")) {
                                try { 
                                    record.stockNoneQuantity = Convert.ToDecimal(myobsqlReader[productAdaptorDataMapping.getDataMappingFieldAlias("stockNoneQuantity")]); 
                                } catch (Exception) { 
                                    record.stockNoneQuantity = 0;
                                }
                            }
                            if (productAdaptorDataMapping.exportFieldMap.ContainsKey("stockLowQuantity")) {
                                try { 
                                    record.stockLowQuantity = Convert.ToDecimal(myobsqlReader[productAdaptorDataMapping.getDataMappingFieldAlias("stockLowQuantity")]); 
                                } catch (Exception) { 
                                    record.stockLowQuantity = 0;
                                }
                            }
                            // A DBNull value skips this block entirely, so the record keeps its
                            // default stockAvailableSinceDate.
                            if (productAdaptorDataMapping.exportFieldMap.ContainsKey("stockAvailableSinceDate") && myobsqlReader[productAdaptorDataMapping.getDataMappingFieldAlias("stockAvailableSinceDate")] != DBNull.Value) {
                                // examples are:
                                //  2015-11-30 16:39:37.973
                                //  1064437749563, 
                                
                                string tmpDatevalue = myobsqlReader[productAdaptorDataMapping.getDataMappingFieldAlias("stockAvailableSinceDate")].ToString().Trim();
                                long realDateValue = 0;
                                // Integer text is taken to be milliseconds since 1970-01-01
                                // already and is stored unchanged.
                                if (Int64.TryParse(tmpDatevalue, out realDateValue)) {
                                    record.stockAvailableSinceDate = realDateValue;
                                } else {
                                    // Now try to convert a date
                                    try {
                                        // Other text is parsed as a date, and the milliseconds
                                        // since 1970-01-01 are stored. No time zone conversion is
                                        // applied. For example, "1970-01-02 00:00:00" gives
                                        // 86400000.
                                        record.stockAvailableSinceDate = (long)((DateTime.Parse(tmpDatevalue))-(new DateTime(1970, 1, 1))).TotalMilliseconds;
                                    } catch {
                                        // Text that is neither an integer nor a parsable date
                                        // becomes the milliseconds up to 9999-12-12, a date far in
                                        // the future.
                                        record.stockAvailableSinceDate = (long)((new DateTime(9999, 12, 12))-(new DateTime(1970, 1, 1))).TotalMilliseconds;
                                    }
                                }
                            }
                            if (productAdaptorDataMapping.exportFieldMap.ContainsKey("isPriceTaxInclusive")) {
                                // Defaults to "Y". Only an exact trimmed "N" turns it off, so "n"
                                // or an empty value still give "Y".
                                record.isPriceTaxInclusive = "Y";
                                if (myobsqlReader[productAdaptorDataMapping.getDataMappingFieldAlias("isPriceTaxInclusive")].ToString().Trim() == "N") {
                                    record.isPriceTaxInclusive = "N";
                                }
                            }
                            if (productAdaptorDataMapping.exportFieldMap.ContainsKey("keyTaxcodeID")) {
                                // Copied as trimmed text with no check that the code exists among
                                // the taxcodes returned by getTaxcodes.
                                record.keyTaxcodeID = myobsqlReader[productAdaptorDataMapping.getDataMappingFieldAlias("keyTaxcodeID")].ToString().Trim();
                            }
                            //-Experimental
                            if (builtItems.ContainsKey(Convert.ToInt32(record.keyProductID))) {
                                // Reached when keyProductID, converted to an int, is one of the
                                // BuiltItems ItemIDs. A non-numeric keyProductID throws in that
                                // conversion and sends the whole read to the processing-error
                                // catch. Products not in BuiltItems keep the record's default
                                // isKitted.
                                record.isKitted = "Y";
                            }
                            if (productAdaptorDataMapping.exportFieldMap.ContainsKey("kitProductsSetPrice")) {
                                // The reverse default to isPriceTaxInclusive: "N" unless the
                                // column is exactly "Y" after trimming.
                                record.kitProductsSetPrice = "N";
                                if (myobsqlReader[productAdaptorDataMapping.getDataMappingFieldAlias("kitProductsSetPrice")].ToString().Trim() == "Y") {
                                    record.kitProductsSetPrice = "Y";
                                }
                            }
                            if (productAdaptorDataMapping.exportFieldMap.ContainsKey("ordering")) {
                                try { 
                                    // Unlike the numeric fields above, a failed conversion sets
                                    // nothing, so ordering keeps the record's default value.
                                    record.ordering = Convert.ToInt32(myobsqlReader[productAdaptorDataMapping.getDataMappingFieldAlias("ordering")]); 
                                } catch (Exception) { }
                            }
                            //-Experimental

                            //
                            //START - Complete Next PO Arrival fields (if setup)
                            //
                            if (getNextPOArrivalDate == "Y") {
                                string nextPODateStr;
                                // When the product has no entry, TryGetValue leaves nextPODateStr
                                // null, and the check below skips it.
                                productPurchaseOrderArrivalDateList.TryGetValue(record.keyProductID, out nextPODateStr);
                                if (!String.IsNullOrWhiteSpace(nextPODateStr)) {
                                    // The arrival date overwrites whatever the mapping put into
                                    // the chosen description. A field name other than description1
                                    // to description4 leaves the record unchanged.
                                    if (nextPOArrivalDateFieldProperty == "description1") {
                                        record.description1 = nextPODateStr;
                                    } else if (nextPOArrivalDateFieldProperty == "description2") {
                                        record.description2 = nextPODateStr;
                                    } else if (nextPOArrivalDateFieldProperty == "description3") {
                                        record.description3 = nextPODateStr;
                                    } else if (nextPOArrivalDateFieldProperty == "description4") {
                                        record.description4 = nextPODateStr;
                                    }
                                }
                            }
                            //
                            //END - Complete Next PO Arrival fields (if setup)
                            //

                            // Base Sell Unit
                            record.keySellUnitID = "1"; // Base unit is always 1
                            // A pack quantity above 1 adds a second unit made of that many base
                            // units. With packQuantity 12, unit "2" is labelled "12 Pack", has
                            // base and parent quantity 12, and its parent is unit "1".
                            if (record.packQuantity > 1) {
                                // Create SellUnits array
                                ESDRecordSellUnit slsUnitBulk = new ESDRecordSellUnit();
                                slsUnitBulk.keySellUnitID = "2";
                                slsUnitBulk.sellUnitLabel = record.packQuantity+" Pack";
                                slsUnitBulk.isBaseUnit = "N";
                                slsUnitBulk.keySellUnitParentID = slsUnit.keySellUnitID;
                                slsUnitBulk.baseQuantity = record.packQuantity;
                                slsUnitBulk.parentQuantity = record.packQuantity;
                                slsUnitBulk.isPricedOffBaseUnit = "Y";
                                
                                // The base unit always comes first, followed by the pack unit.
                                record.sellUnits = new ESDRecordSellUnit[2];
                                record.sellUnits[0] = slsUnit;
                                record.sellUnits[1] = slsUnitBulk;
                            } else {
                                // Pack quantities of 0 or 1, including failed or unmapped ones,
                                // get only the shared base unit.
                                record.sellUnits = new ESDRecordSellUnit[1];
                                record.sellUnits[0] = slsUnit;
                            }

                            //Add to list
                            productList.Add(record);
                        }

                        // isKitted and keySellUnitID are appended because they are set on every
                        // record whether or not they appear in exportFieldMap.
                        productConfigList.Add("dataFields", generateColumnList(productAdaptorDataMapping.exportFieldMap) + ",isKitted,keySellUnitID");
                        // Set only after every row has been read, so a throw anywhere in the loop
                        // leaves the document in its error state.
                        dataRead = true;
                        
						MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Product data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", productAdaptorDataMapping.builtDataQuery, MessageLogEvent.DEBUG);

                    } catch (Exception initException) {
                        // The query text is logged with the error to help locate mapping problems.
                        // Records already added to productList are discarded, because dataRead
                        // stays false.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain product data from " + CONNECTOR_INTERNAL_NAME + " data source.", initException.Message + " SQL Query: " + productAdaptorDataMapping.builtDataQuery, MessageLogEvent.ERROR);
                        productsDocument.message = "An error occurred whilst trying to obtain product data from " + CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        productsDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }



                    // Reached after the inner catch too, so the connection is closed after a
                    // processing error. If Close itself throws, the outer catch replaces the
                    // message and status.
                    myobsqlOdbcDbConn.Close();

                } catch (Exception globalException) {
                   	// Covers connection creation, Open, the arrival-date lookup and Close. All of
                   	// these report as a missing connection, even though a failure in the lookup is
                   	// not a connection problem.
                   	MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_EXTERNAL_NAME + " datasource or close its connection.", globalException.Message, MessageLogEvent.ERROR);
                   	productsDocument.message = "The products could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                    productsDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }

            } else {

				// Reached when no "inventory" mapping exists or its built query is empty.
				MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                productsDocument.message = "The products could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Product Export not being configured correctly. Please review the Accounting Connector application's Product export.";
                productsDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
				
            }
			
			// Add records to main document and check if successfully read, if not return document with error
			if (dataRead) {
				// Success data is attached only here. Error paths return the document with the
				// fields as the constructor and the catch blocks left them.
				productsDocument.dataRecords = productList.ToArray();
                productsDocument.configs = productConfigList;
				productsDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
				productsDocument.message = "Data successfully obtained.";
			}
			
            return productsDocument; 
        }

		
        /// <summary>
        /// Builds the taxcode document from the "taxcode" mapping. The steps are the same as for
        /// products: check the mapping, open the DSN connection, read each row into an
        /// ESDRecordTaxcode, and mark success only after the loop ends. There is no kitting, sell
        /// unit or arrival-date handling here.
        /// </summary>
        public override ESDocumentTaxcode getTaxcodes() {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get taxcodes in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);
			// Document object to return
            ESDocumentTaxcode taxcodeDocument = new ESDocumentTaxcode(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain taxcodes from the accounting system. Please inform us of this issue.", null);
			// List of ESDRecords that will be added to the main document
			List<ESDRecordTaxcode> taxcodeList = new List<ESDRecordTaxcode>();
			// Single record
			ESDRecordTaxcode record = null;
			// As in getProducts, this flag alone decides whether the document becomes a success.
			bool dataRead = false;
			
            // Define main query that will be executed within MYOB Premier
			Dictionary<string,string> taxcodeConfigList = new Dictionary<string,string>();
			AdaptorDataMapping taxcodeAdaptorDataMapping = null;
			// A missing "taxcode" mapping leaves this null, which routes to the
			// incorrect-configuration branch.
			if (adaptorDataMappingList.ContainsKey("taxcode")) {
				taxcodeAdaptorDataMapping = adaptorDataMappingList["taxcode"];
			}
            
			// Open and read from MYOB Sql Premier database connection if data query exists
            if (taxcodeAdaptorDataMapping != null && taxcodeAdaptorDataMapping.builtDataQuery.Length > 0) {
                // Any failure to create or open the connection, or to close it, is reported by the
                // outer catch as a missing connection.
                try {
                    // Use DSN system name to connect to MYOB Sql Premier local database
                    string odbcConnectionString = "dsn="+properties.getAdaptorProperty("DataSourceName")+";SUPPRESS_WARNINGS=true;";
                    OdbcConnection myobsqlOdbcDbConn = new OdbcConnection(odbcConnectionString);
                    OdbcCommand myobsqlSelectCommand = new OdbcCommand(taxcodeAdaptorDataMapping.builtDataQuery, myobsqlOdbcDbConn);

					// Open connection
					myobsqlOdbcDbConn.Open();

                    try {
						//Initialize MYOB Command Object and execute reader
						OdbcDataReader myobsqlReader = myobsqlSelectCommand.ExecuteReader();
						// Each row yields exactly one record. An exception in any row abandons all
						// rows, because dataRead is never set.
						while (myobsqlReader.Read()) {
							record = new ESDRecordTaxcode();
							// keyTaxcodeID, description and rate are read without an
							// exportFieldMap check, so the mapping must provide aliases for all
							// three. Unlike the product fields, these values are not trimmed.
							record.keyTaxcodeID = myobsqlReader[taxcodeAdaptorDataMapping.getDataMappingFieldAlias("keyTaxcodeID")].ToString();
							record.description = myobsqlReader[taxcodeAdaptorDataMapping.getDataMappingFieldAlias("description")].ToString();
							// There is no fallback here. A DBNull or non-numeric rate throws and
							// fails the whole taxcode read with a processing error. A value of 10
							// is stored as 10m.
							record.taxcodePercentageRate = Convert.ToDecimal(myobsqlReader[taxcodeAdaptorDataMapping.getDataMappingFieldAlias("taxcodePercentageRate")]);
							// Optional: copied only when it is mapped and not DBNull, otherwise
							// the record's default stays.
							if (taxcodeAdaptorDataMapping.exportFieldMap.ContainsKey("taxcode") && myobsqlReader[taxcodeAdaptorDataMapping.getDataMappingFieldAlias("taxcode")] != DBNull.Value) {
								record.taxcode = myobsqlReader[taxcodeAdaptorDataMapping.getDataMappingFieldAlias("taxcode")].ToString();
							}
							// Same rule as taxcode: mapped and non-null only, copied untrimmed.
							if (taxcodeAdaptorDataMapping.exportFieldMap.ContainsKey("taxcodeLabel") && myobsqlReader[taxcodeAdaptorDataMapping.getDataMappingFieldAlias("taxcodeLabel")] != DBNull.Value) {
								record.taxcodeLabel = myobsqlReader[taxcodeAdaptorDataMapping.getDataMappingFieldAlias("taxcodeLabel")].ToString();
							}
							
							//Add to list
							taxcodeList.Add(record);
						}
							
						// Unlike products, no extra column names are appended, because no fields
						// are set here outside the mapping.
						taxcodeConfigList.Add("dataFields", generateColumnList(taxcodeAdaptorDataMapping.exportFieldMap));
						dataRead = true;
							
						MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Taxcode data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", taxcodeAdaptorDataMapping.builtDataQuery, MessageLogEvent.DEBUG);

                    } catch (Exception initException) {
                        // Unlike the product path, only the exception message is logged, not the
                        // query.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain taxcode data from " + CONNECTOR_INTERNAL_NAME + " data source.", initException.Message, MessageLogEvent.ERROR);
                        taxcodeDocument.message = "An error occurred whilst trying to obtain taxcode data from " + CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        taxcodeDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }


                    // Runs after both success and the inner catch, so the connection is closed in
                    // either case unless Close throws.
                    myobsqlOdbcDbConn.Close();

                } catch (Exception globalException) {
                   	MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_EXTERNAL_NAME + " datasource or close its connection.", globalException.Message, MessageLogEvent.ERROR);
                   	taxcodeDocument.message = "The taxcodes could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                    taxcodeDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }

            } else {

				// Reached when the "taxcode" mapping is missing or its built query is empty.
				MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                taxcodeDocument.message = "The user accounts could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Taxcode Export not being configured correctly. Please review the Accounting Connector application's Taxcode export.";
                taxcodeDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
				
            }
			
			// Add records to main document and check if successfully read, if not return document with error
			if (dataRead) {
				// Records and the dataFields config are attached only when the loop completed.
				taxcodeDocument.dataRecords = taxcodeList.ToArray();
                taxcodeDocument.configs = taxcodeConfigList;
				taxcodeDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
				taxcodeDocument.message = "Data successfully obtained.";
			}
			
            return taxcodeDocument; 
        }
	}
}
