/*
 * Reads rows from ODBC data sources and turns them into standard e-commerce documents: paged and
 * sorted invoice lines for a customer account enquiry, item relation records, and item groups.
 * Each method creates its document in an unknown-error state and opens a connection from the
 * mapping's ODBC settings through getODBCConnectionString. It then runs the mapping's built query
 * and copies each mapped, non-null column, looked up by its alias, into a record. Success is
 * marked only once the whole reader has been consumed. Item groups first runs an optional second
 * query to gather product IDs per group and then joins them in memory.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Linq;

namespace AdaptorGeneric1
{
	public partial class AdaptorDataSourceTypeODBC
	{
		// ##################################################################################################################################################################################
		// Customer Account Enquiries
		// ##################################################################################################################################################################################

		public static EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiryLine getCustomerAccountEnquiryLineReport(AdaptorGeneric1 adaptor, ConnectorLibrary.AdaptorDataMapping dataExport, String keyCustomerAccountID, String recordType, String reportID, String orderByField, String orderByDirection, int pageNumber, int numberOfRecords)
		{
			// The document starts as RESULT_ERROR_UNKNOWN with a code-5 message, and only the
			// branches below replace that status. A recordType that skips every branch therefore
			// returns it unchanged.
			var dataDocument = new EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiryLine(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry Line Report", 5, "", DATA_SOURCE_INTERNAL_NAME), null);
			List<EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryInvoiceLine> dataInvoiceLineRecords = null;
			EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryInvoiceLine dataRecord = null;
			// proceed becomes true only after every row has been read and the success message
			// written. It alone decides whether configs and RESULT_SUCCESS are applied at the end.
			bool proceed = false;
			Dictionary<String, String> configs = new Dictionary<String, String>();

			// Check Whether Any Configurations or Connection Strings Were Provided
			if (dataExport.builtDataQuery.Length > 0)
			{
				// The outer try catches failures outside the reader's own try, such as building
				// the query text, the cast to AdaptorDataSourceODBC, or creating or opening the
				// connection, and reports them as RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING. A
				// null keyCustomerAccountID or reportID makes its Replace call throw and lands
				// here too.
				try
				{
					// Only the invoice record type is handled; any other value leaves proceed
					// false and the invoice list null, so no line records are produced.
					if (recordType == EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE)
					{
						dataInvoiceLineRecords = new List<EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryInvoiceLine>();

						// Check For Limit Clause
						String limitClause = "";
						// Paging applies only when numberOfRecords is positive; zero or a negative
						// count leaves the clause empty so every matching row is returned.
						if (numberOfRecords > 0)
						{
							int startRow = 0;
							if (pageNumber > 1)
							{
								startRow = ((pageNumber - 1) * numberOfRecords);
							}
							// For example, pageNumber 3 with numberOfRecords 20 gives startRow 40
							// and " LIMIT 40, 20", offset first and then row count; pageNumber 1,
							// 0 or negative starts at row 0.
							limitClause = " LIMIT " + startRow.ToString() + ", " + numberOfRecords.ToString();
						}

						// Check For Sorting Requirements8
						String orderByClause = "";
						// Sorting is applied only when orderByField is a key of the export field
						// map, and the request name is translated to the source column through
						// getDataMappingSourceField, so the clause names the mapped source column
						// rather than the requested text.
						if (!String.IsNullOrEmpty(orderByField) && dataExport.exportFieldMap.ContainsKey(orderByField))
						{
							// Direction is DESC only for a value that upper-cases to "DESC", so
							// "desc" also works; null, blank or any other text gives ASC.
							orderByClause = " ORDER BY " + dataExport.getDataMappingSourceField(orderByField) + (((!String.IsNullOrWhiteSpace(orderByDirection)) && (orderByDirection.ToUpper() == "DESC")) ? " DESC " : " ASC ");
						}

						// Build Data Source Query
						String sourceQuery = dataExport.builtDataQuery;
						// The account ID is wrapped in single quotes with embedded quotes doubled,
						// so O'Neil becomes 'O''Neil'; the template therefore uses the placeholder
						// bare, without quotes of its own.
						sourceQuery = sourceQuery.Replace("{keyCustomerAccountID}", "'" + keyCustomerAccountID.Replace("'", "''") + "'");
						// Inserted as it stands; inside this branch it always equals the invoice
						// record type constant.
						sourceQuery = sourceQuery.Replace("{recordType}", recordType);
						// Quotes inside reportID are doubled but no surrounding quotes are added,
						// so the template supplies them where the value is used as a string.
						sourceQuery = sourceQuery.Replace("{reportID}", reportID.Replace("'", "''"));
						// Receives the requested field name, not the source column, and only when
						// that name is mapped; otherwise the placeholder is removed.
						sourceQuery = sourceQuery.Replace("{orderByField}", (!String.IsNullOrEmpty(orderByField) && dataExport.exportFieldMap.ContainsKey(orderByField)) ? orderByField : "");
						sourceQuery = sourceQuery.Replace("{pageNumber}", pageNumber.ToString());
						sourceQuery = sourceQuery.Replace("{numberOfRecords}", numberOfRecords.ToString());
						// The clauses built above take effect only if the template contains these
						// placeholders; without them the query runs unsorted and unpaged.
						sourceQuery = sourceQuery.Replace("{orderByClause}", orderByClause);
						sourceQuery = sourceQuery.Replace("{limitClause}", limitClause);

						// Open Database Connection
						var dataSourceODBC = ((ConnectorLibrary.AdaptorDataSourceODBC)dataExport.adaptorDataSource);
						var connectionString = getODBCConnectionString(dataSourceODBC.dataSourceName, dataSourceODBC.dataSourceUserName, dataSourceODBC.dataSourceUserPassword);
						var connection = new OdbcConnection(connectionString);
						var command = new OdbcCommand(sourceQuery, connection);
						connection.Open();
						// The inner try covers executing the query and reading rows. A failure
						// here is reported as RESULT_ERROR_DATA_SOURCE_PROCESSING, and execution
						// still continues to connection.Close below.
						try
						{
							// Retrieve Source Data
							OdbcDataReader reader = command.ExecuteReader();
							while (reader.Read())
							{
								// Build Data Record
								dataRecord = new EcommerceStandardsDocuments.ESDRecordCustomerAccountEnquiryInvoiceLine();
								// Each field is assigned only when its name is a key of
								// exportFieldMap and the aliased column is not DBNull, so unmapped
								// or null columns keep the record's default value.
								if (dataExport.exportFieldMap.ContainsKey("keyInvoiceLineID") && reader[dataExport.getDataMappingFieldAlias("keyInvoiceLineID")] != System.DBNull.Value)
								{
									// Text values are taken as returned, without trimming, unlike
									// the item relation and item group readers below.
									dataRecord.keyInvoiceLineID = reader[dataExport.getDataMappingFieldAlias("keyInvoiceLineID")].ToString();
								}
								if (dataExport.exportFieldMap.ContainsKey("description") && reader[dataExport.getDataMappingFieldAlias("description")] != System.DBNull.Value)
								{
									dataRecord.description = reader[dataExport.getDataMappingFieldAlias("description")].ToString();
								}
								if (dataExport.exportFieldMap.ContainsKey("currencyCode") && reader[dataExport.getDataMappingFieldAlias("currencyCode")] != System.DBNull.Value)
								{
									dataRecord.currencyCode = reader[dataExport.getDataMappingFieldAlias("currencyCode")].ToString();
								}
								if (dataExport.exportFieldMap.ContainsKey("lineItemCode") && reader[dataExport.getDataMappingFieldAlias("lineItemCode")] != System.DBNull.Value)
								{
									dataRecord.lineItemCode = reader[dataExport.getDataMappingFieldAlias("lineItemCode")].ToString();
								}
								if (dataExport.exportFieldMap.ContainsKey("lineItemID") && reader[dataExport.getDataMappingFieldAlias("lineItemID")] != System.DBNull.Value)
								{
									dataRecord.lineItemID = reader[dataExport.getDataMappingFieldAlias("lineItemID")].ToString();
								}
								if (dataExport.exportFieldMap.ContainsKey("lineType") && reader[dataExport.getDataMappingFieldAlias("lineType")] != System.DBNull.Value)
								{
									dataRecord.lineType = reader[dataExport.getDataMappingFieldAlias("lineType")].ToString();
								}
								if (dataExport.exportFieldMap.ContainsKey("locationCode") && reader[dataExport.getDataMappingFieldAlias("locationCode")] != System.DBNull.Value)
								{
									dataRecord.locationCode = reader[dataExport.getDataMappingFieldAlias("locationCode")].ToString();
								}
								if (dataExport.exportFieldMap.ContainsKey("keyLocationID") && reader[dataExport.getDataMappingFieldAlias("keyLocationID")] != System.DBNull.Value)
								{
									dataRecord.keyLocationID = reader[dataExport.getDataMappingFieldAlias("keyLocationID")].ToString();
								}
								if (dataExport.exportFieldMap.ContainsKey("quantityBackordered") && reader[dataExport.getDataMappingFieldAlias("quantityBackordered")] != System.DBNull.Value)
								{
									// Numeric columns go through Convert.ToDecimal; a value that
									// cannot convert, such as non-numeric text, throws and fails
									// the whole report with RESULT_ERROR_DATA_SOURCE_PROCESSING
									// rather than skipping the row.
									dataRecord.quantityBackordered = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("quantityBackordered")]);
								}
								if (dataExport.exportFieldMap.ContainsKey("quantityDelivered") && reader[dataExport.getDataMappingFieldAlias("quantityDelivered")] != System.DBNull.Value)
								{
									dataRecord.quantityDelivered = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("quantityDelivered")]);
								}
								if (dataExport.exportFieldMap.ContainsKey("quantityOrdered") && reader[dataExport.getDataMappingFieldAlias("quantityOrdered")] != System.DBNull.Value)
								{
									dataRecord.quantityOrdered = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("quantityOrdered")]);
								}
								if (dataExport.exportFieldMap.ContainsKey("taxCode") && reader[dataExport.getDataMappingFieldAlias("taxCode")] != System.DBNull.Value)
								{
									dataRecord.taxCode = reader[dataExport.getDataMappingFieldAlias("taxCode")].ToString();
								}
								if (dataExport.exportFieldMap.ContainsKey("totalPriceExTax") && reader[dataExport.getDataMappingFieldAlias("totalPriceExTax")] != System.DBNull.Value)
								{
									dataRecord.totalPriceExTax = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("totalPriceExTax")]);
								}
								if (dataExport.exportFieldMap.ContainsKey("totalPriceIncTax") && reader[dataExport.getDataMappingFieldAlias("totalPriceIncTax")] != System.DBNull.Value)
								{
									dataRecord.totalPriceIncTax = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("totalPriceIncTax")]);
								}
								if (dataExport.exportFieldMap.ContainsKey("totalPriceTax") && reader[dataExport.getDataMappingFieldAlias("totalPriceTax")] != System.DBNull.Value)
								{
									dataRecord.totalPriceTax = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("totalPriceTax")]);
								}
								if (dataExport.exportFieldMap.ContainsKey("unit") && reader[dataExport.getDataMappingFieldAlias("unit")] != System.DBNull.Value)
								{
									dataRecord.unit = reader[dataExport.getDataMappingFieldAlias("unit")].ToString();
								}
								if (dataExport.exportFieldMap.ContainsKey("priceExTax") && reader[dataExport.getDataMappingFieldAlias("priceExTax")] != System.DBNull.Value)
								{
									dataRecord.priceExTax = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("priceExTax")]);
								}
								if (dataExport.exportFieldMap.ContainsKey("priceIncTax") && reader[dataExport.getDataMappingFieldAlias("priceIncTax")] != System.DBNull.Value)
								{
									dataRecord.priceIncTax = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("priceIncTax")]);
								}
								if (dataExport.exportFieldMap.ContainsKey("priceTax") && reader[dataExport.getDataMappingFieldAlias("priceTax")] != System.DBNull.Value)
								{
									dataRecord.priceTax = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("priceTax")]);
								}
								if (dataExport.exportFieldMap.ContainsKey("language") && reader[dataExport.getDataMappingFieldAlias("language")] != System.DBNull.Value)
								{
									dataRecord.language = reader[dataExport.getDataMappingFieldAlias("language")].ToString();
								}
								if (dataExport.exportFieldMap.ContainsKey("referenceLineCode") && reader[dataExport.getDataMappingFieldAlias("referenceLineCode")] != System.DBNull.Value)
								{
									dataRecord.referenceLineCode = reader[dataExport.getDataMappingFieldAlias("referenceLineCode")].ToString();
								}
								if (dataExport.exportFieldMap.ContainsKey("referenceLineItemCode") && reader[dataExport.getDataMappingFieldAlias("referenceLineItemCode")] != System.DBNull.Value)
								{
									dataRecord.referenceLineItemCode = reader[dataExport.getDataMappingFieldAlias("referenceLineItemCode")].ToString();
								}
								// Rows are added in reader order, so the query's ORDER BY and
								// LIMIT decide the order and page of the returned lines.
								dataInvoiceLineRecords.Add(dataRecord);
							}

							// Add Record Descriptor Fields
							configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
							// Unlike the other two methods, the records are attached here inside
							// the try, before proceed is set.
							dataDocument.invoiceLineRecords = dataInvoiceLineRecords.ToArray();

							// Update Flag
							proceed = true;

							// Document Processed Successfully
							dataDocument.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry Line Report", 1, sourceQuery, DATA_SOURCE_INTERNAL_NAME);
						}
						catch (System.Exception ee)
						{
							// Data source processing error
							ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry Line Report", 4, ee.Message, DATA_SOURCE_INTERNAL_NAME);
							// proceed stays false on this path, so configs are not attached and
							// this processing status is what the caller receives.
							dataDocument.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
						}
						connection.Close();
					}
				}
				catch (System.Exception eex)
				{
					// Data Source Connection Problem
					ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry Line Report", 3, eex.Message, DATA_SOURCE_INTERNAL_NAME);
					dataDocument.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
				}
			}
			else
			{
				// No Configurations or Connection Strings Were Provided
				ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Enquiry Line Report", 2, "", DATA_SOURCE_INTERNAL_NAME);
				// An empty built query is treated as missing configuration, and no connection is
				// attempted.
				dataDocument.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
			}

			// Check Whether Processed Successfully
			if (proceed)
			{
				// configs carries the single "dataFields" entry that generateColumnList derives
				// from the export field map.
				dataDocument.configs = configs;
				dataDocument.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_SUCCESS;
			}
			// The same document object is returned on every path; only its status, message and
			// attached data differ.
			return dataDocument;
		}

		// ##################################################################################################################################################################################
		// Item Relations
		// ##################################################################################################################################################################################

		public static EcommerceStandardsDocuments.ESDocumentItemRelation getItemRelations(AdaptorGeneric1 adaptor, ConnectorLibrary.AdaptorDataMapping dataExport)
		{
			// Starts in the unknown-error state like the enquiry report. builtDataQuery is run as
			// given, with no length check, placeholder substitution, paging or sorting.
			var dataDocument = new EcommerceStandardsDocuments.ESDocumentItemRelation(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Relations", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);
			// Records are collected here but attached only when proceed is true, so a failure
			// partway through returns none of the rows already read.
			List<EcommerceStandardsDocuments.ESDRecordItemRelation> dataRecords = new List<EcommerceStandardsDocuments.ESDRecordItemRelation>();
			EcommerceStandardsDocuments.ESDRecordItemRelation dataRecord = null;
			bool proceed = false;
			Dictionary<String, String> configs = new Dictionary<String, String>();

			// Open Database Connection
			try
			{
				// A failure in the cast, in building the connection string or in opening the
				// connection goes to the outer catch, which reports
				// RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION rather than the
				// connection-missing status used by the enquiry report.
				var dataSourceODBC = ((ConnectorLibrary.AdaptorDataSourceODBC)dataExport.adaptorDataSource);
				var connectionString = getODBCConnectionString(dataSourceODBC.dataSourceName, dataSourceODBC.dataSourceUserName, dataSourceODBC.dataSourceUserPassword);
				var connection = new OdbcConnection(connectionString);
				var command = new OdbcCommand(dataExport.builtDataQuery, connection);
				connection.Open();
				try
				{
					OdbcDataReader reader = command.ExecuteReader();
					while (reader.Read())
					{
						dataRecord = new EcommerceStandardsDocuments.ESDRecordItemRelation();
						// Each ID field is optional and is copied, trimmed of surrounding
						// whitespace, only when it is mapped and non-null; a row with none of them
						// still yields an empty record.
						if (dataExport.exportFieldMap.ContainsKey("keyProductID") && reader[dataExport.getDataMappingFieldAlias("keyProductID")] != System.DBNull.Value)
						{
							dataRecord.keyProductID = reader[dataExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
						}
						if (dataExport.exportFieldMap.ContainsKey("keyDownloadID") && reader[dataExport.getDataMappingFieldAlias("keyDownloadID")] != System.DBNull.Value)
						{
							dataRecord.keyDownloadID = reader[dataExport.getDataMappingFieldAlias("keyDownloadID")].ToString().Trim();
						}
						if (dataExport.exportFieldMap.ContainsKey("keyLabourID") && reader[dataExport.getDataMappingFieldAlias("keyLabourID")] != System.DBNull.Value)
						{
							dataRecord.keyLabourID = reader[dataExport.getDataMappingFieldAlias("keyLabourID")].ToString().Trim();
						}
						if (dataExport.exportFieldMap.ContainsKey("keyRelatedProductID") && reader[dataExport.getDataMappingFieldAlias("keyRelatedProductID")] != System.DBNull.Value)
						{
							dataRecord.keyRelatedProductID = reader[dataExport.getDataMappingFieldAlias("keyRelatedProductID")].ToString().Trim();
						}
						if (dataExport.exportFieldMap.ContainsKey("keyRelatedDownloadID") && reader[dataExport.getDataMappingFieldAlias("keyRelatedDownloadID")] != System.DBNull.Value)
						{
							dataRecord.keyRelatedDownloadID = reader[dataExport.getDataMappingFieldAlias("keyRelatedDownloadID")].ToString().Trim();
						}
						if (dataExport.exportFieldMap.ContainsKey("keyRelatedLabourID") && reader[dataExport.getDataMappingFieldAlias("keyRelatedLabourID")] != System.DBNull.Value)
						{
							dataRecord.keyRelatedLabourID = reader[dataExport.getDataMappingFieldAlias("keyRelatedLabourID")].ToString().Trim();
						}
						// Rows are kept as read, including duplicates; the key pairs are not
						// de-duplicated or checked.
						dataRecords.Add(dataRecord);
					}

					// Add Record Descriptor Fields
					configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));

					// Update Flag
					proceed = true;

					// Document Processed Successfully
					dataDocument.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Relations", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
				}
				catch (System.Exception ee)
				{
					// Data source processing error
					dataDocument.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Relations", 4, ee.Message, DATA_SOURCE_INTERNAL_NAME);
					// The message is replaced with the exception text, and proceed stays false, so
					// no records are attached.
					dataDocument.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
				}
				connection.Close();
			}
			catch (System.Exception eex)
			{
				// Data Source Connection Problem
				dataDocument.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Relations", 3, eex.Message, DATA_SOURCE_INTERNAL_NAME);
				dataDocument.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
			}

			// Check Whether Processed Successfully
			if (proceed)
			{
				// Records, configs and success are set together only after the full read, keeping
				// the document either complete or empty of records.
				dataDocument.dataRecords = dataRecords.ToArray();
				dataDocument.configs = configs;
				dataDocument.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_SUCCESS;
			}
			return dataDocument;
		}

		// ##################################################################################################################################################################################
		// Item Groups
		// ##################################################################################################################################################################################

		public static EcommerceStandardsDocuments.ESDocumentItemGroup getItemGroups(AdaptorGeneric1 adaptor, ConnectorLibrary.AdaptorDataMapping dataExport, ConnectorLibrary.AdaptorDataMapping groupProductsExport)
		{
			// Starts in the unknown-error state; the two null constructor arguments are filled
			// only on success.
			var dataDocument = new EcommerceStandardsDocuments.ESDocumentItemGroup(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Groups", 5, "", DATA_SOURCE_INTERNAL_NAME), null, null);
			List<EcommerceStandardsDocuments.ESDRecordItemGroup> dataRecords = new List<EcommerceStandardsDocuments.ESDRecordItemGroup>();
			EcommerceStandardsDocuments.ESDRecordItemGroup dataRecord = null;
			bool proceed = false;
			// fullyProceed gates the group query. It starts true and is cleared only when reading
			// the group-product relations fails, so a missing relation mapping still lets groups
			// load.
			bool fullyProceed = true;
			Dictionary<String, String> configs = new Dictionary<String, String>();
			// Maps a trimmed group ID to the product IDs read for it, in reader order; the
			// relation query fills it and the group query reads it for each record.
			Dictionary<string, List<string>> itemGroupProducts = new Dictionary<string, List<string>>();

			try
			{
				// ---------------------------------------------------------------------------------------------------------------------------------------
				// Item Group Product Relations

				// Load Product Relations
				if ((groupProductsExport != null) && (groupProductsExport.adaptorDataSource != null) && (groupProductsExport.adaptorDataSource.dataSourceTypeID == (int)ConnectorLibrary.AdaptorDataSource.DataSourceTypes.ODBC) && (groupProductsExport.exportFieldMap.ContainsKey("keyItemGroupID")) && (groupProductsExport.exportFieldMap.ContainsKey("keyProductID")))
				{
					// Open Database Connection
					var dataSourceODBC = ((ConnectorLibrary.AdaptorDataSourceODBC)groupProductsExport.adaptorDataSource);
					// The relation query runs only when groupProductsExport exists, has an ODBC
					// data source and maps both keyItemGroupID and keyProductID. Otherwise this
					// phase is skipped silently and groups come back without product lists.
					var connectionString = getODBCConnectionString(dataSourceODBC.dataSourceName, dataSourceODBC.dataSourceUserName, dataSourceODBC.dataSourceUserPassword);
					var connection = new OdbcConnection(connectionString);
					var command = new OdbcCommand(groupProductsExport.builtDataQuery, connection);
					connection.Open();
					try
					{
						OdbcDataReader reader = command.ExecuteReader();
						while (reader.Read())
						{
							// Both columns must be non-null, and after trimming neither may be
							// blank, or the row is dropped.
							if ((reader[groupProductsExport.getDataMappingFieldAlias("keyItemGroupID")] != System.DBNull.Value) && (reader[groupProductsExport.getDataMappingFieldAlias("keyProductID")] != System.DBNull.Value))
							{
								string keyItemGroupID = reader[groupProductsExport.getDataMappingFieldAlias("keyItemGroupID")].ToString().Trim();
								string keyProductID = reader[groupProductsExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
								if(!String.IsNullOrWhiteSpace(keyItemGroupID)&&!String.IsNullOrWhiteSpace(keyProductID))
								{
									List<string> productList;
									// For example, rows (G1,P1), (G1,P2), (G2,P1) produce G1 →
									// [P1, P2] and G2 → [P1]. A repeated pair is appended again,
									// and keys are compared case-sensitively by the default string
									// comparer.
									if (itemGroupProducts.TryGetValue(keyItemGroupID, out productList))
									{
										productList.Add(keyProductID);
									}
									else
									{
										itemGroupProducts.Add(keyItemGroupID, new List<string> { keyProductID });
									}
								}
							}
						}
						// The reader is closed before the connection so the relation phase
						// finishes before the group query opens its own connection.
						reader.Close();
					}
					catch (System.Exception eee)
					{
						// Data source processing error
						dataDocument.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Groups", 4, eee.Message, DATA_SOURCE_INTERNAL_NAME);
						dataDocument.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
						// Clearing fullyProceed skips the group query, so proceed stays false and
						// the processing error from this phase is returned.
						fullyProceed = false;
					}
					connection.Close();
				}

				// ---------------------------------------------------------------------------------------------------------------------------------------
				// Item Groups
				if (fullyProceed)
				{
					// Open Database Connection
					var dataSourceODBC = ((ConnectorLibrary.AdaptorDataSourceODBC)dataExport.adaptorDataSource);
					// The group query uses dataExport's own data source, which may differ from the
					// relation source. Its cast has no type check beforehand, so a non-ODBC source
					// throws into the outer catch.
					var connectionString = getODBCConnectionString(dataSourceODBC.dataSourceName, dataSourceODBC.dataSourceUserName, dataSourceODBC.dataSourceUserPassword);
					var connection = new OdbcConnection(connectionString);
					var command = new OdbcCommand(dataExport.builtDataQuery, connection);
					connection.Open();
					try
					{
						OdbcDataReader reader = command.ExecuteReader();
						while (reader.Read())
						{
							// A row becomes a record only when keyItemGroupID is mapped and
							// non-null; other rows are dropped, while a group ID that trims to
							// empty is still kept.
							if ((dataExport.exportFieldMap.ContainsKey("keyItemGroupID") && (reader[dataExport.getDataMappingFieldAlias("keyItemGroupID")] != System.DBNull.Value)))
							{
								dataRecord = new EcommerceStandardsDocuments.ESDRecordItemGroup();
								dataRecord.keyItemGroupID = reader[dataExport.getDataMappingFieldAlias("keyItemGroupID")].ToString().Trim();
								if (dataExport.exportFieldMap.ContainsKey("groupCode") && reader[dataExport.getDataMappingFieldAlias("groupCode")] != System.DBNull.Value)
								{
									dataRecord.groupCode = reader[dataExport.getDataMappingFieldAlias("groupCode")].ToString().Trim();
								}
								if (dataExport.exportFieldMap.ContainsKey("groupLabel") && reader[dataExport.getDataMappingFieldAlias("groupLabel")] != System.DBNull.Value)
								{
									dataRecord.groupLabel = reader[dataExport.getDataMappingFieldAlias("groupLabel")].ToString().Trim();
								}
								if (dataExport.exportFieldMap.ContainsKey("groupDescription") && reader[dataExport.getDataMappingFieldAlias("groupDescription")] != System.DBNull.Value)
								{
									dataRecord.groupDescription = reader[dataExport.getDataMappingFieldAlias("groupDescription")].ToString().Trim();
								}
								if (dataExport.exportFieldMap.ContainsKey("keyDefaultProductID") && reader[dataExport.getDataMappingFieldAlias("keyDefaultProductID")] != System.DBNull.Value)
								{
									dataRecord.keyDefaultProductID = reader[dataExport.getDataMappingFieldAlias("keyDefaultProductID")].ToString().Trim();
								}
								if (dataExport.exportFieldMap.ContainsKey("keyDefaultDownloadID") && reader[dataExport.getDataMappingFieldAlias("keyDefaultDownloadID")] != System.DBNull.Value)
								{
									dataRecord.keyDefaultDownloadID = reader[dataExport.getDataMappingFieldAlias("keyDefaultDownloadID")].ToString().Trim();
								}
								if (dataExport.exportFieldMap.ContainsKey("keyDefaultLabourID") && reader[dataExport.getDataMappingFieldAlias("keyDefaultLabourID")] != System.DBNull.Value)
								{
									dataRecord.keyDefaultLabourID = reader[dataExport.getDataMappingFieldAlias("keyDefaultLabourID")].ToString().Trim();
								}
								List<string> productList2 = null;
								// The join uses the trimmed group ID on both sides. Groups with no
								// relation rows leave keyProductIDs unassigned rather than
								// receiving an empty array.
								if (itemGroupProducts.TryGetValue(dataRecord.keyItemGroupID, out productList2))
								{
									dataRecord.keyProductIDs = productList2.ToArray();
								}
								dataRecords.Add(dataRecord);
							}
						}

						// Add Record Descriptor Fields
						configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));

						// Update Flag
						proceed = true;

						// Document Processed Successfully
						dataDocument.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Groups", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
					}
					catch (System.Exception ee)
					{
						// Data source processing error
						dataDocument.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Groups", 4, ee.Message, DATA_SOURCE_INTERNAL_NAME);
						// A failure while reading groups discards every record read so far,
						// because proceed is never set.
						dataDocument.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
					}
					connection.Close();
				}
			}
			catch (System.Exception eex)
			{
				// Data Source Connection Problem
				dataDocument.message = ConnectorLibrary.Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Groups", 2, eex.Message, DATA_SOURCE_INTERNAL_NAME);
				// Failures outside the two inner reads, including opening either connection or the
				// unchecked cast, are reported as incorrect configuration.
				dataDocument.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
			}

			// Check Whether Processed Successfully
			if (proceed)
			{
				// Records, configs and success are attached together only after the group query
				// has been read to the end.
				dataDocument.dataRecords = dataRecords.ToArray();
				dataDocument.configs = configs;
				dataDocument.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_SUCCESS;
			}
			return dataDocument;
		}
	}
}
