/*
 * Reads product records from an ODBC data source into an ESDocumentProduct, with an optional
 * earlier pass that reads sell units from a second ODBC query. The sell-unit pass runs only when
 * that mapping is ODBC-typed and maps both key columns. Its rows are grouped in a dictionary keyed
 * by the upper-cased product key, and the product pass attaches each group to the matching
 * product. A failed sell-unit pass skips the product query entirely. Records, configs and the
 * success status are put on the response only after the whole product result set has been read.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using Newtonsoft.Json.Linq;

namespace AdaptorGeneric1
{
	/// <summary>
	/// The ADO.NET ODBC Data Source Type allows ADO.NET supported ODBC drivers via ODBC connection URL to get data from a ODBC data source.
	/// Data source name and login info are defined in the connector configuration.
	/// Queries are also defined in the connector configuration.
	/// </summary>
	public partial class AdaptorDataSourceTypeODBC
	{
		/// <summary>
		/// Select Product entities from the database via an ODBC connection.
		/// </summary>
		/// <returns>An ESDocumentProduct object with the Product files.</returns>
		public static ESDocumentProduct getProducts(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, AdaptorDataMapping sellUnitsDataExport)
		{
			// The response starts as an unknown-error document with message code 5. Later steps
			// overwrite its message and status when the product pass succeeds or when an error is
			// caught.
			ESDocumentProduct response = new ESDocumentProduct(WebResultConstants.RESULT_ERROR_UNKNOWN, ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product", 5, "", AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME), null, null);
			// Collects one record per accepted product row. Nothing here is returned unless the
			// product loop finishes, so rows gathered before a failure are dropped.
			List<ESDRecordProduct> recordList = new List<ESDRecordProduct>();
			ESDRecordProduct record = null;
			// hasSuccess becomes true only after the product reader loop completes.
			// hasSuccessSellUnits starts true so that the product query still runs when no
			// sell-unit query is configured.
			Boolean hasSuccess = false;
			Boolean hasSuccessSellUnits = true;
			// Holds the response configs. Its only entry is "dataFields", added once after a full
			// product read, so the Add call cannot hit a duplicate key.
			Dictionary<string, string> configResponseConfigs = new Dictionary<string, string>();
			// Maps each upper-cased, trimmed product key to that product's sell units in reader
			// order. The lookup in the product pass upper-cases too, so "ab12" and "AB12" share
			// one list.
			Dictionary<string, List<ESDRecordSellUnit>> sellUnitsRecordsDictionary = new Dictionary<string, List<ESDRecordSellUnit>>();
			
			try
			{
				// The sell-unit pass needs a non-null mapping, an ODBC data source type and
				// mappings for both keySellUnitID and keyProductID. If any condition fails, the
				// pass is skipped silently and products get no sell units. The type-ID check is
				// what the cast below relies on.
				if (sellUnitsDataExport != null && sellUnitsDataExport.adaptorDataSource != null && sellUnitsDataExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC && sellUnitsDataExport.exportFieldMap.ContainsKey("keySellUnitID") && sellUnitsDataExport.exportFieldMap.ContainsKey("keyProductID"))
				{
					AdaptorDataSourceODBC odbcExportDataSource = (AdaptorDataSourceODBC)sellUnitsDataExport.adaptorDataSource;
					odbcExportDataSource = (AdaptorDataSourceODBC)sellUnitsDataExport.adaptorDataSource;
					// The connection string is built from the data source's name, user name and
					// password.
					OdbcConnection exportConnection = new OdbcConnection(getODBCConnectionString(odbcExportDataSource.dataSourceName, odbcExportDataSource.dataSourceUserName, odbcExportDataSource.dataSourceUserPassword));
					OdbcCommand readerCommand = new OdbcCommand(sellUnitsDataExport.builtDataQuery, exportConnection);
					// Open sits outside the inner try. A connection failure here falls to the
					// outer catch, which reports a configuration error (code 3) and also skips the
					// product query.
					exportConnection.Open();
					try
					{
						readerCommand = new OdbcCommand(sellUnitsDataExport.builtDataQuery, exportConnection);
						OdbcDataReader reader = readerCommand.ExecuteReader();
						while (reader.Read())
						{
							// Rows whose key columns hold DBNull are skipped. The trim-and-blank
							// check below also skips keys that are empty or whitespace only.
							if (reader[sellUnitsDataExport.getDataMappingFieldAlias("keySellUnitID")] != DBNull.Value && reader[sellUnitsDataExport.getDataMappingFieldAlias("keyProductID")] != DBNull.Value)
							{
								string keySellUnitID = reader[sellUnitsDataExport.getDataMappingFieldAlias("keySellUnitID")].ToString().Trim();
								string keyProductID = reader[sellUnitsDataExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
								if (!string.IsNullOrWhiteSpace(keySellUnitID) && !string.IsNullOrWhiteSpace(keyProductID))
								{
									List<ESDRecordSellUnit> productSellUnits;
									// A new record is built per row, so two rows with the same
									// keySellUnitID for one product both end up in that product's
									// list.
									ESDRecordSellUnit recordProductSellUnit = new ESDRecordSellUnit();
									recordProductSellUnit.keySellUnitID = keySellUnitID;
									// Each numeric field is read only when mapped. A failed
									// conversion is swallowed and leaves the field as the new
									// record had it. DBNull is not checked first:
									// Convert.ToDecimal throws on it, and that is swallowed the
									// same way.
									if (sellUnitsDataExport.exportFieldMap.ContainsKey("baseQuantity"))
									{
										try
										{
											recordProductSellUnit.baseQuantity = Convert.ToDecimal(reader[sellUnitsDataExport.getDataMappingFieldAlias("baseQuantity")]);
										}
										catch { }
									}
									if (sellUnitsDataExport.exportFieldMap.ContainsKey("parentQuantity"))
									{
										try
										{
											recordProductSellUnit.parentQuantity = Convert.ToDecimal(reader[sellUnitsDataExport.getDataMappingFieldAlias("parentQuantity")]);
										}
										catch { }
									}
									if (sellUnitsDataExport.exportFieldMap.ContainsKey("minOrderQuantity"))
									{
										try
										{
											recordProductSellUnit.minOrderQuantity = Convert.ToDecimal(reader[sellUnitsDataExport.getDataMappingFieldAlias("minOrderQuantity")]);
										}
										catch { }
									}
									if (sellUnitsDataExport.exportFieldMap.ContainsKey("incrementOrderQuantity"))
									{
										try
										{
											recordProductSellUnit.incrementOrderQuantity = Convert.ToDecimal(reader[sellUnitsDataExport.getDataMappingFieldAlias("incrementOrderQuantity")]);
										}
										catch { }
									}
									if (sellUnitsDataExport.exportFieldMap.ContainsKey("width"))
									{
										try
										{
											recordProductSellUnit.width = Convert.ToDecimal(reader[sellUnitsDataExport.getDataMappingFieldAlias("width")]);
										}
										catch { }
									}
									if (sellUnitsDataExport.exportFieldMap.ContainsKey("packageWidth"))
									{
										try
										{
											recordProductSellUnit.packageWidth = Convert.ToDecimal(reader[sellUnitsDataExport.getDataMappingFieldAlias("packageWidth")]);
										}
										catch { }
									}
									// Text fields have no DBNull check. DBNull.ToString() gives an
									// empty string, so a null column becomes "" rather than being
									// left unset.
									if (sellUnitsDataExport.exportFieldMap.ContainsKey("widthUnitMeasureCode"))
									{
										recordProductSellUnit.widthUnitMeasureCode = reader[sellUnitsDataExport.getDataMappingFieldAlias("widthUnitMeasureCode")].ToString().Trim();
									}
									if (sellUnitsDataExport.exportFieldMap.ContainsKey("height"))
									{
										try
										{
											recordProductSellUnit.height = Convert.ToDecimal(reader[sellUnitsDataExport.getDataMappingFieldAlias("height")]);
										}
										catch { }
									}
									if (sellUnitsDataExport.exportFieldMap.ContainsKey("packageHeight"))
									{
										try
										{
											recordProductSellUnit.packageHeight = Convert.ToDecimal(reader[sellUnitsDataExport.getDataMappingFieldAlias("packageHeight")]);
										}
										catch { }
									}
									if (sellUnitsDataExport.exportFieldMap.ContainsKey("heightUnitMeasureCode"))
									{
										recordProductSellUnit.heightUnitMeasureCode = reader[sellUnitsDataExport.getDataMappingFieldAlias("heightUnitMeasureCode")].ToString().Trim();
									}
									if (sellUnitsDataExport.exportFieldMap.ContainsKey("depth"))
									{
										try
										{
											recordProductSellUnit.depth = Convert.ToDecimal(reader[sellUnitsDataExport.getDataMappingFieldAlias("depth")]);
										}
										catch { }
									}
									if (sellUnitsDataExport.exportFieldMap.ContainsKey("packageDepth"))
									{
										try
										{
											recordProductSellUnit.packageDepth = Convert.ToDecimal(reader[sellUnitsDataExport.getDataMappingFieldAlias("packageDepth")]);
										}
										catch { }
									}
									if (sellUnitsDataExport.exportFieldMap.ContainsKey("depthUnitMeasureCode"))
									{
										recordProductSellUnit.depthUnitMeasureCode = reader[sellUnitsDataExport.getDataMappingFieldAlias("depthUnitMeasureCode")].ToString().Trim();
									}
									if (sellUnitsDataExport.exportFieldMap.ContainsKey("weight"))
									{
										try
										{
											recordProductSellUnit.weight = Convert.ToDecimal(reader[sellUnitsDataExport.getDataMappingFieldAlias("weight")]);
										}
										catch { }
									}
									if (sellUnitsDataExport.exportFieldMap.ContainsKey("packageWeight"))
									{
										try
										{
											recordProductSellUnit.packageWeight = Convert.ToDecimal(reader[sellUnitsDataExport.getDataMappingFieldAlias("packageWeight")]);
										}
										catch { }
									}
									if (sellUnitsDataExport.exportFieldMap.ContainsKey("weightUnitMeasureCode"))
									{
										recordProductSellUnit.weightUnitMeasureCode = reader[sellUnitsDataExport.getDataMappingFieldAlias("weightUnitMeasureCode")].ToString().Trim();
									}
									if (sellUnitsDataExport.exportFieldMap.ContainsKey("sellUnitLabel"))
									{
										recordProductSellUnit.sellUnitLabel = reader[sellUnitsDataExport.getDataMappingFieldAlias("sellUnitLabel")].ToString().Trim();
									}
									if (sellUnitsDataExport.exportFieldMap.ContainsKey("keySellUnitParentID"))
									{
										recordProductSellUnit.keySellUnitParentID = reader[sellUnitsDataExport.getDataMappingFieldAlias("keySellUnitParentID")].ToString().Trim();
									}
									// Only the exact trimmed value "Y" gives "Y"; any other
									// non-null value such as "y", "Yes" or "1" gives "N". A null
									// column leaves the field unset.
									if (sellUnitsDataExport.exportFieldMap.ContainsKey("isPricedOffBaseUnit") && reader[sellUnitsDataExport.getDataMappingFieldAlias("isPricedOffBaseUnit")] != DBNull.Value)
									{
										string RECORD_ISPRICEDOFFBASEUNIT = reader[sellUnitsDataExport.getDataMappingFieldAlias("isPricedOffBaseUnit")].ToString().Trim();
										recordProductSellUnit.isPricedOffBaseUnit = "N";
										if (RECORD_ISPRICEDOFFBASEUNIT == "Y")
										{
											recordProductSellUnit.isPricedOffBaseUnit = "Y";
										}
									}
									// Appends to the product's existing list, or starts a new one.
									// This keeps sell units in the order the reader returned them.
									if (sellUnitsRecordsDictionary.TryGetValue(keyProductID.ToUpper(), out productSellUnits))
									{
										productSellUnits.Add(recordProductSellUnit);
									}
									else
									{
										sellUnitsRecordsDictionary.Add(keyProductID.ToUpper(), new List<ESDRecordSellUnit> { recordProductSellUnit });
									}
								}
							}
						}
						reader.Close();
					}
					catch (Exception ex)
					{
						// A sell-unit read failure records the exception text with message code 4
						// and a processing-error status. It clears hasSuccessSellUnits, so the
						// product query below never runs. The catch does not rethrow, so the
						// connection is still closed afterwards.
						response.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product", 4, ex.Message, AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);
						response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
						hasSuccessSellUnits = false;
					}
					exportConnection.Close();
				}
				// The product pass runs when sell units were read or not configured.
				if (hasSuccessSellUnits)
				{
					// Unlike the sell-unit mapping, this cast has no type check. If the data
					// source is not ODBC, or dataExport is null, the exception reaches the outer
					// catch and is reported as a configuration error.
					AdaptorDataSourceODBC odbcExportDataSource = (AdaptorDataSourceODBC)dataExport.adaptorDataSource;
					OdbcConnection exportConnection = new OdbcConnection(getODBCConnectionString(odbcExportDataSource.dataSourceName, odbcExportDataSource.dataSourceUserName, odbcExportDataSource.dataSourceUserPassword));
					OdbcCommand readerCommand = new OdbcCommand(dataExport.builtDataQuery, exportConnection);
					// As with the sell-unit pass, an open failure is handled by the outer catch
					// rather than the inner one.
					exportConnection.Open();
					try
					{
						OdbcDataReader reader = readerCommand.ExecuteReader();
						while (reader.Read())
						{
							// A row is used only when keyProductID is mapped and not DBNull. A
							// whitespace-only key is not rejected here: it trims to an empty key
							// and the record is still added.
							if (dataExport.exportFieldMap.ContainsKey("keyProductID") && reader[dataExport.getDataMappingFieldAlias("keyProductID")] != DBNull.Value)
							{
								record = new ESDRecordProduct();
								record.keyProductID = reader[dataExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
								// String fields are copied only when mapped and non-null, and are
								// trimmed. Otherwise the field stays as ESDRecordProduct's
								// constructor left it.
								if (dataExport.exportFieldMap.ContainsKey("productCode") && reader[dataExport.getDataMappingFieldAlias("productCode")] != DBNull.Value)
								{
									record.productCode = reader[dataExport.getDataMappingFieldAlias("productCode")].ToString().Trim();
								}
								if (dataExport.exportFieldMap.ContainsKey("productSearchCode") && reader[dataExport.getDataMappingFieldAlias("productSearchCode")] != DBNull.Value)
								{
									record.productSearchCode = reader[dataExport.getDataMappingFieldAlias("productSearchCode")].ToString().Trim();
								}
								if (dataExport.exportFieldMap.ContainsKey("name") && reader[dataExport.getDataMappingFieldAlias("name")] != DBNull.Value)
								{
									record.name = reader[dataExport.getDataMappingFieldAlias("name")].ToString().Trim();
								}
								if (dataExport.exportFieldMap.ContainsKey("barcode") && reader[dataExport.getDataMappingFieldAlias("barcode")] != DBNull.Value)
								{
									record.barcode = reader[dataExport.getDataMappingFieldAlias("barcode")].ToString().Trim();
								}
								if (dataExport.exportFieldMap.ContainsKey("barcodeInner") && reader[dataExport.getDataMappingFieldAlias("barcodeInner")] != DBNull.Value)
								{
									record.barcodeInner = reader[dataExport.getDataMappingFieldAlias("barcodeInner")].ToString().Trim();
								}
								if (dataExport.exportFieldMap.ContainsKey("description1") && reader[dataExport.getDataMappingFieldAlias("description1")] != DBNull.Value)
								{
									record.description1 = reader[dataExport.getDataMappingFieldAlias("description1")].ToString().Trim();
								}
								if (dataExport.exportFieldMap.ContainsKey("description2") && reader[dataExport.getDataMappingFieldAlias("description2")] != DBNull.Value)
								{
									record.description2 = reader[dataExport.getDataMappingFieldAlias("description2")].ToString().Trim();
								}
								if (dataExport.exportFieldMap.ContainsKey("description3") && reader[dataExport.getDataMappingFieldAlias("description3")] != DBNull.Value)
								{
									record.description3 = reader[dataExport.getDataMappingFieldAlias("description3")].ToString().Trim();
								}
								if (dataExport.exportFieldMap.ContainsKey("description4") && reader[dataExport.getDataMappingFieldAlias("description4")] != DBNull.Value)
								{
									record.description4 = reader[dataExport.getDataMappingFieldAlias("description4")].ToString().Trim();
								}
								if (dataExport.exportFieldMap.ContainsKey("metaTitle") && reader[dataExport.getDataMappingFieldAlias("metaTitle")] != DBNull.Value)
								{
									record.metaTitle = reader[dataExport.getDataMappingFieldAlias("metaTitle")].ToString().Trim();
								}
								if (dataExport.exportFieldMap.ContainsKey("metaDescription") && reader[dataExport.getDataMappingFieldAlias("metaDescription")] != DBNull.Value)
								{
									record.metaDescription = reader[dataExport.getDataMappingFieldAlias("metaDescription")].ToString().Trim();
								}
								if (dataExport.exportFieldMap.ContainsKey("metaKeywords") && reader[dataExport.getDataMappingFieldAlias("metaKeywords")] != DBNull.Value)
								{
									record.metaKeywords = reader[dataExport.getDataMappingFieldAlias("metaKeywords")].ToString().Trim();
								}
								if (dataExport.exportFieldMap.ContainsKey("productClass") && reader[dataExport.getDataMappingFieldAlias("productClass")] != DBNull.Value)
								{
									record.productClass = reader[dataExport.getDataMappingFieldAlias("productClass")].ToString().Trim();
								}
								if (dataExport.exportFieldMap.ContainsKey("unit") && reader[dataExport.getDataMappingFieldAlias("unit")] != DBNull.Value)
								{
									record.unit = reader[dataExport.getDataMappingFieldAlias("unit")].ToString().Trim();
								}
								// Numeric product fields differ from the sell-unit pass: a value
								// that fails conversion is set to 0 instead of being left alone.
								// For example, the text "12 each" throws FormatException and
								// packQuantity becomes 0.
								if (dataExport.exportFieldMap.ContainsKey("packQuantity") && reader[dataExport.getDataMappingFieldAlias("packQuantity")] != DBNull.Value)
								{
									try
									{
										record.packQuantity = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("packQuantity")]);
									}
									catch {
										record.packQuantity = 0;
									}
								}
								if (dataExport.exportFieldMap.ContainsKey("packUnit") && reader[dataExport.getDataMappingFieldAlias("packUnit")] != DBNull.Value)
								{
									record.packUnit = reader[dataExport.getDataMappingFieldAlias("packUnit")].ToString().Trim();
								}
								if (dataExport.exportFieldMap.ContainsKey("weightUnitMeasureCode") && reader[dataExport.getDataMappingFieldAlias("weightUnitMeasureCode")] != DBNull.Value)
								{
									record.weightUnitMeasureCode = reader[dataExport.getDataMappingFieldAlias("weightUnitMeasureCode")].ToString().Trim();
								}
								if (dataExport.exportFieldMap.ContainsKey("weight") && reader[dataExport.getDataMappingFieldAlias("weight")] != DBNull.Value)
								{
									try
									{
										record.weight = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("weight")]);
									}
									catch
									{
										record.weight = 0;
									}
								}
								if (dataExport.exportFieldMap.ContainsKey("widthUnitMeasureCode") && reader[dataExport.getDataMappingFieldAlias("widthUnitMeasureCode")] != DBNull.Value)
								{
									record.widthUnitMeasureCode = reader[dataExport.getDataMappingFieldAlias("widthUnitMeasureCode")].ToString().Trim();
								}
								if (dataExport.exportFieldMap.ContainsKey("width") && reader[dataExport.getDataMappingFieldAlias("width")] != DBNull.Value)
								{
									try
									{
										record.width = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("width")]);
									}
									catch
									{
										record.width = 0;
									}
								}
								if (dataExport.exportFieldMap.ContainsKey("heightUnitMeasureCode") && reader[dataExport.getDataMappingFieldAlias("heightUnitMeasureCode")] != DBNull.Value)
								{
									record.heightUnitMeasureCode = reader[dataExport.getDataMappingFieldAlias("heightUnitMeasureCode")].ToString().Trim();
								}
								if (dataExport.exportFieldMap.ContainsKey("height") && reader[dataExport.getDataMappingFieldAlias("height")] != DBNull.Value)
								{
									try
									{
										record.height = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("height")]);
									}
									catch
									{
										record.height = 0;
									}
								}
								if (dataExport.exportFieldMap.ContainsKey("depthUnitMeasureCode") && reader[dataExport.getDataMappingFieldAlias("depthUnitMeasureCode")] != DBNull.Value)
								{
									record.depthUnitMeasureCode = reader[dataExport.getDataMappingFieldAlias("depthUnitMeasureCode")].ToString().Trim();
								}
								if (dataExport.exportFieldMap.ContainsKey("depth") && reader[dataExport.getDataMappingFieldAlias("depth")] != DBNull.Value)
								{
									try
									{
										record.depth = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("depth")]);
									}
									catch
									{
										record.depth = 0;
									}
								}
								if (dataExport.exportFieldMap.ContainsKey("averageCost") && reader[dataExport.getDataMappingFieldAlias("averageCost")] != DBNull.Value)
								{
									try
									{
										record.averageCost = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("averageCost")]);
									}
									catch
									{
										record.averageCost = 0;
									}
								}
								if (dataExport.exportFieldMap.ContainsKey("warehouse") && reader[dataExport.getDataMappingFieldAlias("warehouse")] != DBNull.Value)
								{
									record.warehouse = reader[dataExport.getDataMappingFieldAlias("warehouse")].ToString().Trim();
								}
								if (dataExport.exportFieldMap.ContainsKey("supplier") && reader[dataExport.getDataMappingFieldAlias("supplier")] != DBNull.Value)
								{
									record.supplier = reader[dataExport.getDataMappingFieldAlias("supplier")].ToString().Trim();
								}
								if (dataExport.exportFieldMap.ContainsKey("brand") && reader[dataExport.getDataMappingFieldAlias("brand")] != DBNull.Value)
								{
									record.brand = reader[dataExport.getDataMappingFieldAlias("brand")].ToString().Trim();
								}
								if (dataExport.exportFieldMap.ContainsKey("deliveryTimeNoStock") && reader[dataExport.getDataMappingFieldAlias("deliveryTimeNoStock")] != DBNull.Value)
								{
									record.deliveryTimeNoStock = reader[dataExport.getDataMappingFieldAlias("deliveryTimeNoStock")].ToString().Trim();
								}
								if (dataExport.exportFieldMap.ContainsKey("deliveryTimeInStock") && reader[dataExport.getDataMappingFieldAlias("deliveryTimeInStock")] != DBNull.Value)
								{
									record.deliveryTimeInStock = reader[dataExport.getDataMappingFieldAlias("deliveryTimeInStock")].ToString().Trim();
								}
								if (dataExport.exportFieldMap.ContainsKey("stockQuantity") && reader[dataExport.getDataMappingFieldAlias("stockQuantity")] != DBNull.Value)
								{
									try
									{
										record.stockQuantity = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("stockQuantity")]);
									}
									catch
									{
										record.stockQuantity = 0;
									}
								}
								if (dataExport.exportFieldMap.ContainsKey("stockNoneQuantity") && reader[dataExport.getDataMappingFieldAlias("stockNoneQuantity")] != DBNull.Value)
								{
									try
									{
										record.stockNoneQuantity = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("stockNoneQuantity")]);
									}
									catch
									{
										record.stockNoneQuantity = 0;
									}
								}
								if (dataExport.exportFieldMap.ContainsKey("stockLowQuantity") && reader[dataExport.getDataMappingFieldAlias("stockLowQuantity")] != DBNull.Value)
								{
									try
									{
										record.stockLowQuantity = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("stockLowQuantity")]);
									}
									catch
									{
										record.stockLowQuantity = 0;
									}
								}
								// The value is first tried as a whole number of milliseconds since
								// the Unix epoch. For example, "1700000000000" is stored
								// unchanged.
								if (dataExport.exportFieldMap.ContainsKey("stockAvailableSinceDate") && reader[dataExport.getDataMappingFieldAlias("stockAvailableSinceDate")] != DBNull.Value)
								{
									string validatedValue = reader[dataExport.getDataMappingFieldAlias("stockAvailableSinceDate")].ToString().Trim();
									long timeInMillisecondsSince = 0;
									if (long.TryParse(validatedValue, out timeInMillisecondsSince))
									{
										record.stockAvailableSinceDate = timeInMillisecondsSince;
									}
									else
									{
										// Otherwise it is parsed as date text using the current
										// culture, and the time since the epoch is taken without
										// any time-zone conversion. A date one day after the epoch
										// gives 86400000.
										try
										{
											record.stockAvailableSinceDate = (long)(DateTime.Parse(validatedValue) - new DateTime(1970, 1, 1)).TotalMilliseconds;
										}
										catch
										{
											// Unparseable text is stored as the milliseconds to
											// the fixed far-future date below rather than 0, so
											// such products never count as available since a past
											// date.
											record.stockAvailableSinceDate = (long)(new DateTime(9999, 12, 12) - new DateTime(1970, 1, 1)).TotalMilliseconds;
										}
									}
								}
								// The same exact-"Y" rule as the sell-unit flag applies: anything
								// else non-null becomes "N".
								if (dataExport.exportFieldMap.ContainsKey("isPriceTaxInclusive") && reader[dataExport.getDataMappingFieldAlias("isPriceTaxInclusive")] != DBNull.Value)
								{
									string RECORD_ISPRICETAXINCLUSIVE = reader[dataExport.getDataMappingFieldAlias("isPriceTaxInclusive")].ToString().Trim();
									record.isPriceTaxInclusive = "N";
									if (RECORD_ISPRICETAXINCLUSIVE == "Y")
									{
										record.isPriceTaxInclusive = "Y";
									}
								}
								if (dataExport.exportFieldMap.ContainsKey("keyTaxcodeID") && reader[dataExport.getDataMappingFieldAlias("keyTaxcodeID")] != DBNull.Value)
								{
									record.keyTaxcodeID = reader[dataExport.getDataMappingFieldAlias("keyTaxcodeID")].ToString().Trim();
								}
								if (dataExport.exportFieldMap.ContainsKey("keySellUnitID") && reader[dataExport.getDataMappingFieldAlias("keySellUnitID")] != DBNull.Value)
								{
									record.keySellUnitID = reader[dataExport.getDataMappingFieldAlias("keySellUnitID")].ToString().Trim();
								}
								// isKitted and kitProductsSetPrice follow that same rule. Only the
								// exact trimmed "Y" is kept as "Y".
								if (dataExport.exportFieldMap.ContainsKey("isKitted") && reader[dataExport.getDataMappingFieldAlias("isKitted")] != DBNull.Value)
								{
									string RECORD_ISKITTED = reader[dataExport.getDataMappingFieldAlias("isKitted")].ToString().Trim();
									record.isKitted = "N";
									if (RECORD_ISKITTED == "Y")
									{
										record.isKitted = "Y";
									}
								}
								if (dataExport.exportFieldMap.ContainsKey("kitProductsSetPrice") && reader[dataExport.getDataMappingFieldAlias("kitProductsSetPrice")] != DBNull.Value)
								{
									string RECORD_KITPRODUCTSSETPRICE = reader[dataExport.getDataMappingFieldAlias("kitProductsSetPrice")].ToString().Trim();
									record.kitProductsSetPrice = "N";
									if (RECORD_KITPRODUCTSSETPRICE == "Y")
									{
										record.kitProductsSetPrice = "Y";
									}
								}
								// A failed Convert.ToInt32 leaves ordering as constructed rather
								// than 0. If the driver returns a decimal, 2.5 rounds to 2 by
								// banker's rounding. The text "2.5" throws instead and is skipped.
								if (dataExport.exportFieldMap.ContainsKey("ordering") && reader[dataExport.getDataMappingFieldAlias("ordering")] != DBNull.Value)
								{
									try
									{
										record.ordering = Convert.ToInt32(reader[dataExport.getDataMappingFieldAlias("ordering")]);
									}
									catch { }
								}
								// Sell units are attached by the upper-cased product key, matching
								// how the dictionary was filled. Products with no entry keep
								// sellUnits as constructed. Repeated product rows with the same
								// key each get their own array, but the arrays hold the same
								// sell-unit objects.
								List<ESDRecordSellUnit> sellUnitList;
								if (sellUnitsRecordsDictionary.TryGetValue(record.keyProductID.ToUpper(), out sellUnitList))
								{
									record.sellUnits = sellUnitList.ToArray();
								}
								recordList.Add(record);
							}
						}
						// These lines run only after the reader is exhausted without an exception.
						// Only then is the column list recorded, success marked, and the built
						// query text placed in the message with code 1.
						configResponseConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
						hasSuccess = true;
						response.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product", 1, Convert.ToString(dataExport.builtDataQuery), AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);
					}
					catch (Exception ex)
					{
						// A failure while reading products reports code 4 with a processing-error
						// status. hasSuccess stays false, so records collected so far are
						// discarded.
						response.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product", 4, ex.Message, AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);
						response.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
					}
					exportConnection.Close();
				}
			}
			catch (Exception ex)
			{
				// Catches failures outside the inner try blocks, such as connection opens, casts
				// and null mappings. These are reported as a connector configuration error with
				// code 3.
				response.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product", 3, ex.Message, AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);
				response.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
			}
			// Records, configs and the success status are set only here. On any error path,
			// dataRecords and configs stay as the constructor set them.
			if (hasSuccess)
			{
				response.dataRecords = recordList.ToArray();
				response.configs = configResponseConfigs;
				response.resultStatus = WebResultConstants.RESULT_SUCCESS;
			}
			return response;
		}
	}
}
