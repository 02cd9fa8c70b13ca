/*
 * Fetches one purchase order for a supplier account and fills in its lines from a SQL Server
 * database. It first calls getSupplierAccountEnquiryRecords, filtered by the record ID, to get the
 * order header. It then builds a lines query from the lines mapping's query template and maps each
 * row to a line object through that mapping's field aliases. Text lines can be folded into the
 * order's comment instead of being kept as lines. The returned document reports success only when
 * the line read finishes without an exception.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using System.Data.SqlClient;

#endregion

namespace AdaptorGeneric1
{
	#region Class AdaptorDataSourceTypeMSSQLServer
	public partial class AdaptorDataSourceTypeMSSQLServer
	{
		#region Static Methods
		/// <summary>
		/// Only recordType "ORDER_PURCHASE" is handled. For any other value no query runs, and the
		/// document comes back with the RESULT_ERROR_UNKNOWN status it is created with. The last
		/// argument must be exactly "Y" for text lines to be merged into the order comment.
		/// </summary>
		public static EcommerceStandardsDocuments.ESDocumentSupplierAccountEnquiry getSupplierAccountEnquiryRecord(AdaptorGeneric1 adaptor, ConnectorLibrary.AdaptorDataMapping dataExport, ConnectorLibrary.AdaptorDataMapping dataLinesExport, string keySupplierAccountID, string recordType, string keyRecordID, string supplierAccountEnquiryPOSetTextLinesInInstructions)
		{
			// The status stays RESULT_ERROR_UNKNOWN unless one of the later steps replaces it.
			EcommerceStandardsDocuments.ESDocumentSupplierAccountEnquiry returnValue = new EcommerceStandardsDocuments.ESDocumentSupplierAccountEnquiry(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 5, ""), null);
			// Set only after every row has been mapped. It gates the final block that attaches the
			// order and marks success.
			bool subResultOK = false;
			// Becomes the document's configs, but only on success.
			Dictionary<string, string> retrievedConfigs = new Dictionary<string, string>();
			Dictionary<string, int> columnIndex = new Dictionary<string, int>();

			// orderPurchase is shared with the row loop, which appends text-line descriptions to
			// its comment.
			List<EcommerceStandardsDocuments.ESDRecordSupplierAccountEnquiryOrderPurchase> orderPurchases = null;
			EcommerceStandardsDocuments.ESDRecordSupplierAccountEnquiryOrderPurchase orderPurchase = null;
			List<EcommerceStandardsDocuments.ESDRecordSupplierAccountEnquiryOrderPurchaseLine> orderLines = null;
			EcommerceStandardsDocuments.ESDRecordSupplierAccountEnquiryOrderPurchaseLine orderLine = null;
			DateTime unixEpochStartDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

			try
			{
				// Any other record type skips straight to the final check, where subResultOK is
				// still false.
				if(recordType == "ORDER_PURCHASE")
				{
					// check orders
					EcommerceStandardsDocuments.ESDocumentSupplierAccountEnquiry orders = getSupplierAccountEnquiryRecords(adaptor, dataExport, keySupplierAccountID, recordType, 0, 0, 0, 0, "false", "", System.Web.HttpUtility.UrlEncode(keyRecordID), "", "", "");

					// The header lookup passes the URL-encoded record ID as its filter. It must
					// succeed and return at least one order, and the lines mapping must point at
					// an MSSQLSERVER source. Otherwise the header result is returned unchanged.
					// That result may be an error, an empty success, or a success with no lines
					// read.
					if (orders.resultStatus == ConnectorLibrary.WebResultConstants.RESULT_SUCCESS && orders.orderPurchaseRecords.Length >= 1 && dataLinesExport.adaptorDataSource != null && dataLinesExport.adaptorDataSource.dataSourceTypeID == (int)ConnectorLibrary.AdaptorDataSource.DataSourceTypes.MSSQLSERVER)
					{
						orderPurchases = new List<EcommerceStandardsDocuments.ESDRecordSupplierAccountEnquiryOrderPurchase>();
						orderLines = new List<EcommerceStandardsDocuments.ESDRecordSupplierAccountEnquiryOrderPurchaseLine>();

                        // Only the first matching order is used. Any further records are ignored.
                        orderPurchase = orders.orderPurchaseRecords[0];
						orderPurchases.Add(orderPurchase);

						// This cast holds because the data source type ID was checked in the
						// condition above.
						ConnectorLibrary.AdaptorDataSourceMSSQLServer connectionDetails = (ConnectorLibrary.AdaptorDataSourceMSSQLServer)dataLinesExport.adaptorDataSource;
						// Uses SQL authentication with the user name and password stored in the
						// lines data source.
						SqlConnectionStringBuilder scsBuilder = new SqlConnectionStringBuilder();
						scsBuilder.DataSource = connectionDetails.dataSourceLocation;
						scsBuilder.InitialCatalog = connectionDetails.dataSourceName;
						scsBuilder.UserID = connectionDetails.dataSourceUserName;
						scsBuilder.Password = connectionDetails.dataSourceUserPassword;

						SqlConnection sqlConn = new SqlConnection(scsBuilder.ConnectionString);
						// If opening the connection throws, the outer catch sets the
						// incorrect-configuration status.
						sqlConn.Open();

						// built where clause
						string whereClause = "";
						// Single quotes in the ID are doubled, so "PO'1" becomes 'PO''1'. Because
						// the clause starts with " AND ", the template's {whereClause} placeholder
						// must follow an existing condition.
						whereClause += " AND " + dataLinesExport.getDataMappingSourceField("keyOrderPurchaseID") + " = '" + keyRecordID.Replace("'", "''") + "'";
						// recordType is inserted as is; at this point it is always
						// "ORDER_PURCHASE". When keySupplierAccountID is null, String.Replace with
						// a null value removes the {keySupplierAccountID} placeholder entirely.
						string sql = dataLinesExport.builtDataQuery.Replace("{recordType}", recordType).Replace("{keyRecordID}", keyRecordID.Replace("'", "''")).Replace("{whereClause}", whereClause).Replace("{keySupplierAccountID}", keySupplierAccountID == null ? null : keySupplierAccountID.Replace("'", "''"));

						// Logs the final SQL. The return value is discarded, so the document's
						// message is not changed here.
						ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 10, "SQL: " + sql);

						try
						{
							// Any failure from here to the end of the loop is caught below. In
							// that case the order gets no lines and subResultOK stays false.
							SqlCommand cm = new SqlCommand(sql, sqlConn);
							SqlDataReader dr = cm.ExecuteReader();

							while (dr.Read())
							{
								// A fresh line object is made for each row, so unmapped or NULL
								// columns keep the object's default values.
								orderLine = new EcommerceStandardsDocuments.ESDRecordSupplierAccountEnquiryOrderPurchaseLine();

								// required columns
								if (dataLinesExport.exportFieldMap.ContainsKey("keyOrderPurchaseLineID") && dr[dataLinesExport.getDataMappingFieldAlias("keyOrderPurchaseLineID")] != DBNull.Value) { orderLine.keyOrderPurchaseLineID = dr[dataLinesExport.getDataMappingFieldAlias("keyOrderPurchaseLineID")].ToString(); }
								// Each field is read only if the mapping contains its key and the
								// column is not NULL. The column is found by the mapping's alias,
								// so a mapped key whose alias is missing from the result set makes
								// the reader's indexer throw.
								if (dataLinesExport.exportFieldMap.ContainsKey("description") && dr[dataLinesExport.getDataMappingFieldAlias("description")] != DBNull.Value) { orderLine.description = dr[dataLinesExport.getDataMappingFieldAlias("description")].ToString(); }
								if (dataLinesExport.exportFieldMap.ContainsKey("currencyCode") && dr[dataLinesExport.getDataMappingFieldAlias("currencyCode")] != DBNull.Value) { orderLine.currencyCode = dr[dataLinesExport.getDataMappingFieldAlias("currencyCode")].ToString(); }
								if (dataLinesExport.exportFieldMap.ContainsKey("lineItemCode") && dr[dataLinesExport.getDataMappingFieldAlias("lineItemCode")] != DBNull.Value) { orderLine.lineItemCode = dr[dataLinesExport.getDataMappingFieldAlias("lineItemCode")].ToString(); }
								if (dataLinesExport.exportFieldMap.ContainsKey("lineItemID") && dr[dataLinesExport.getDataMappingFieldAlias("lineItemID")] != DBNull.Value) { orderLine.lineItemID = dr[dataLinesExport.getDataMappingFieldAlias("lineItemID")].ToString(); }
								if (dataLinesExport.exportFieldMap.ContainsKey("lineType") && dr[dataLinesExport.getDataMappingFieldAlias("lineType")] != DBNull.Value) { orderLine.lineType = dr[dataLinesExport.getDataMappingFieldAlias("lineType")].ToString(); }
								if (dataLinesExport.exportFieldMap.ContainsKey("locationCode") && dr[dataLinesExport.getDataMappingFieldAlias("locationCode")] != DBNull.Value) { orderLine.locationCode = dr[dataLinesExport.getDataMappingFieldAlias("locationCode")].ToString(); }
								if (dataLinesExport.exportFieldMap.ContainsKey("keyLocationID") && dr[dataLinesExport.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value) { orderLine.keyLocationID = dr[dataLinesExport.getDataMappingFieldAlias("keyLocationID")].ToString(); }
								// Quantities and prices go through Convert.ToDecimal. A value that
								// cannot convert throws and ends the whole read with the
								// data-source-processing status.
								if (dataLinesExport.exportFieldMap.ContainsKey("quantityBackordered") && dr[dataLinesExport.getDataMappingFieldAlias("quantityBackordered")] != DBNull.Value) { orderLine.quantityBackordered = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("quantityBackordered")]); }
								if (dataLinesExport.exportFieldMap.ContainsKey("quantityDelivered") && dr[dataLinesExport.getDataMappingFieldAlias("quantityDelivered")] != DBNull.Value) { orderLine.quantityDelivered = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("quantityDelivered")]); }
								if (dataLinesExport.exportFieldMap.ContainsKey("quantityOrdered") && dr[dataLinesExport.getDataMappingFieldAlias("quantityOrdered")] != DBNull.Value) { orderLine.quantityOrdered = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("quantityOrdered")]); }
								if (dataLinesExport.exportFieldMap.ContainsKey("taxCode") && dr[dataLinesExport.getDataMappingFieldAlias("taxCode")] != DBNull.Value) { orderLine.taxCode = dr[dataLinesExport.getDataMappingFieldAlias("taxCode")].ToString(); }
								if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceExTax") && dr[dataLinesExport.getDataMappingFieldAlias("totalPriceExTax")] != DBNull.Value) { orderLine.totalPriceExTax = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("totalPriceExTax")]); }
								if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceIncTax") && dr[dataLinesExport.getDataMappingFieldAlias("totalPriceIncTax")] != DBNull.Value) { orderLine.totalPriceIncTax = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("totalPriceIncTax")]); }
								if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceTax") && dr[dataLinesExport.getDataMappingFieldAlias("totalPriceTax")] != DBNull.Value) { orderLine.totalPriceTax = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("totalPriceTax")]); }
								if (dataLinesExport.exportFieldMap.ContainsKey("unit") && dr[dataLinesExport.getDataMappingFieldAlias("unit")] != DBNull.Value) { orderLine.unit = dr[dataLinesExport.getDataMappingFieldAlias("unit")].ToString(); }
								if (dataLinesExport.exportFieldMap.ContainsKey("priceExTax") && dr[dataLinesExport.getDataMappingFieldAlias("priceExTax")] != DBNull.Value) { orderLine.priceExTax = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("priceExTax")]); }
								if (dataLinesExport.exportFieldMap.ContainsKey("priceIncTax") && dr[dataLinesExport.getDataMappingFieldAlias("priceIncTax")] != DBNull.Value) { orderLine.priceIncTax = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("priceIncTax")]); }
								if (dataLinesExport.exportFieldMap.ContainsKey("priceTax") && dr[dataLinesExport.getDataMappingFieldAlias("priceTax")] != DBNull.Value) { orderLine.priceTax = Convert.ToDecimal(dr[dataLinesExport.getDataMappingFieldAlias("priceTax")]); }
								if (dataLinesExport.exportFieldMap.ContainsKey("language") && dr[dataLinesExport.getDataMappingFieldAlias("language")] != DBNull.Value) { orderLine.language = dr[dataLinesExport.getDataMappingFieldAlias("language")].ToString(); }
								if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineCode") && dr[dataLinesExport.getDataMappingFieldAlias("referenceLineCode")] != DBNull.Value) { orderLine.referenceLineCode = dr[dataLinesExport.getDataMappingFieldAlias("referenceLineCode")].ToString(); }
								if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineItemCode") && dr[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")] != DBNull.Value) { orderLine.referenceLineItemCode = dr[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")].ToString(); }
								if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineItemCode") && dr[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")] != DBNull.Value) { orderLine.referenceLineItemCode = dr[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")].ToString(); }
								if (dataLinesExport.exportFieldMap.ContainsKey("supplierItemCode") && dr[dataLinesExport.getDataMappingFieldAlias("supplierItemCode")] != DBNull.Value) { orderLine.supplierItemCode = dr[dataLinesExport.getDataMappingFieldAlias("supplierItemCode")].ToString(); }

								// add to collection
								if (orderLine.lineType != null && orderLine.lineType.ToUpper() == "TEXT" && supplierAccountEnquiryPOSetTextLinesInInstructions == "Y")
								{
									// A line is folded in when its type is "TEXT" in any letter
									// case and the flag is "Y". For example, a null comment
									// followed by descriptions "Deliver AM " and "Gate 2" gives "
									// Deliver AM Gate 2". The folded line is not added to the
									// lines.
									orderPurchase.comment = (orderPurchase.comment != null ? orderPurchase.comment : "") + " " + (orderLine.description != null ? orderLine.description.Trim() : "");
								}
								else
								{
									// Non-text lines, and all lines when the flag is not "Y", are
									// kept in reader order.
									orderLines.Add(orderLine);
								}
							}

							// flag the routine as done ok
							retrievedConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
							// If the query returns no rows, the order gets an empty lines array
							// rather than null.
							orderPurchase.lines = orderLines.ToArray();
							subResultOK = true;
							// When subResultOK is set, this message is replaced by the one built
							// at the end.
							returnValue.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 1, sql, DATA_SOURCE_INTERNAL_NAME);
						}
						catch (Exception ex)
						{
							// Logs the exception, but returnValue.message keeps the value it was
							// created with.
							ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
							returnValue.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
						}

						// Reached both after success and after the inner catch. An exception from
						// the outer steps skips it.
						sqlConn.Close();
					}
					else
					{
						// Returns straight out, bypassing the final success block and the configs.
						return orders;
					}
				}
			}
			catch (Exception ex)
			{
				// Catches failures in the header lookup, the cast, building the connection or
				// opening it.
				returnValue.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 3, ex.Message, DATA_SOURCE_INTERNAL_NAME);
				returnValue.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
			}

			// Reached with subResultOK false after any caught error or an unhandled record type.
			// The status set earlier is then kept.
			if (subResultOK)
			{
				if (recordType == "ORDER_PURCHASE" && orderPurchases != null)
				{
					returnValue.orderPurchaseRecords = orderPurchases.ToArray();
					// This count is always 1 here, since only one order is ever added.
					returnValue.totalDataRecords = returnValue.orderPurchaseRecords.Length;
				}

				returnValue.configs = retrievedConfigs;
				returnValue.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_SUCCESS;
				// The final success message is built from the header mapping's query, not from the
				// lines SQL.
				returnValue.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
			}

			// The caller receives the document with the status, message and records set along
			// whichever path was taken.
			return returnValue;
		}
		#endregion
	}
	#endregion
}
