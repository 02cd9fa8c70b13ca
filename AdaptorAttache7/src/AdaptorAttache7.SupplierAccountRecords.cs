/*
 * Answers a supplier account enquiry for purchase orders by turning request parameters into SQL
 * run over ODBC and mapping each returned row into a purchase order record. The method looks up
 * the configured export mapping and builds where, date, order and limit fragments from the
 * caller's filters. It substitutes these, with the supplier account ID, into the mapping's query
 * template, then reads rows through the mapping's column aliases. The response starts as an
 * unknown error, each failure stage overwrites its message and status, and only a fully read
 * result set switches it to success. Any other record type returns the initial error response.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Web;
using EcommerceStandardsDocuments;
using ConnectorLibrary;

namespace AdaptorAttache7
{
	public partial class  AdaptorAttache7 : Adaptor
	{
		/// <summary>
		/// Only recordType ORDER_PURCHASE produces data. keyRecordIDs is a comma-separated list,
		/// and searchType chooses which mapped column searchString is matched against.
		/// outstandingRecords is compared case-insensitively with TRUE, and pageNumber with
		/// numberOfRecords drives the LIMIT clause. orderByField is honoured only when it is a key
		/// of the mapping's export field map. Returned date fields are milliseconds since the Unix
		/// epoch.
		/// </summary>
		public override ESDocumentSupplierAccountEnquiry getSupplierAccountRecords(string keySupplierAccountID, string recordType, long beginDate, long endDate, int pageNumber, int numberOfRecords, string outstandingRecords, string searchString, string keyRecordIDs, string searchType, string orderByField, string orderByDirection)
		{
			
			// The initial response carries RESULT_ERROR_UNKNOWN and no records. It is returned
			// unchanged when recordType is not ORDER_PURCHASE, because nothing else in the method
			// touches it then.
			ESDocumentSupplierAccountEnquiry statementResponse = new ESDocumentSupplierAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 5, ""), null);

			// Set only after every row has been read and mapped. It gates the success block at the
			// end, so a failure anywhere leaves the error status chosen by whichever catch handled
			// it.
			bool dataProcessed = false;

			Dictionary<string, string> configs = new Dictionary<string, string>();
			Dictionary<string, int> countResults = new Dictionary<string, int>();						
			// Stays null unless the ORDER_PURCHASE branch runs; the success block checks for null
			// before copying it into the response.
			List<ESDRecordSupplierAccountEnquiryOrderPurchase> orderPurchaseRecords = null;			
			ESDRecordSupplierAccountEnquiryOrderPurchase orderPurchaseRecord = null;
			
			// Unix epoch in UTC. Database DateTime values are measured from it to produce the
			// millisecond timestamps stored on the records.
			DateTime utcDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

			try
			{
				// The comparison is exact and case-sensitive, so a value such as order_purchase
				// skips this branch and gets the initial unknown error response.
				if (recordType == "ORDER_PURCHASE")
				{
					AdaptorDataMapping dataMapping = null;
					if (this.adaptorDataMappingList.ContainsKey("exportsupplieraccountrecordorderpurchase"))
					{
						dataMapping = this.adaptorDataMappingList["exportsupplieraccountrecordorderpurchase"];
					}
					else
					{
						// A missing mapping throws here so that the outer catch reports
						// RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION rather than a data source
						// error.
						throw new Exception("Data Export Not Found");
					}

					orderPurchaseRecords = new List<ESDRecordSupplierAccountEnquiryOrderPurchase>();

					//prep the where clause
					string whereClause = "";
					if (!String.IsNullOrWhiteSpace(keyRecordIDs))
					{
						// Record ID filtering applies only when the mapping exposes
						// keyOrderPurchaseID. Without that mapping the IDs are ignored and no ID
						// filter is added.
						if (dataMapping.exportFieldMap.ContainsKey("keyOrderPurchaseID"))
						{
							List<string> keyRecordIDValues = new List<string>();
							// Empty entries are dropped, so a trailing or doubled comma adds
							// nothing to the IN list.
							String[] keyRecordIDArr = keyRecordIDs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
							foreach (string keyRecordIDStr in keyRecordIDArr)
							{
								// By default each ID is URL-decoded, has its single quotes doubled
								// and is wrapped as a SQL string literal.
								string keyRecordIDValue = "'" + HttpUtility.UrlDecode(keyRecordIDStr).Replace("'", "''") + "'";
								long keyRecordIDLong = 0;
								// TryParse runs on the raw, undecoded text, and a whole number
								// replaces the quoted literal with an unquoted one. For the input
								// 12,abc,O'Neil the list becomes 12,'abc','O''Neil'. Encoded text
								// such as %31 does not parse, so it stays quoted as '1'.
								if (long.TryParse(keyRecordIDStr, out keyRecordIDLong))
								{
									keyRecordIDValue = keyRecordIDLong.ToString();
								}

								keyRecordIDValues.Add(keyRecordIDValue);
							}

							// Guards against emitting an empty IN() when every entry was blank.
							if (keyRecordIDValues.Count > 0)
							{
								// Filter and sort fragments name columns through
								// getDataMappingSourceField, while row reading later uses
								// getDataMappingFieldAlias. Every filter fragment starts with AND,
								// so the fragments chain onto each other in whatever order they
								// are added.
								whereClause = whereClause + " AND " + dataMapping.getDataMappingSourceField("keyOrderPurchaseID") + " IN(" + String.Join(",", keyRecordIDValues) + ") ";
							}
						}
					}
					// Records whether a text search filter was added. A search with no date range
					// then skips the date clause further down.
					bool searchUsed = false;
					if (!String.IsNullOrWhiteSpace(searchType))
					{
						// searchType is compared in lower case. A referencerecordid search matches
						// searchString anywhere in the mapped invoiceID column. A blank
						// searchString yields LIKE '%%', which adds a clause that does not narrow
						// by text but still counts as a search.
						if (searchType.ToLower() == "referencerecordid")
						{
							if (dataMapping.exportFieldMap.ContainsKey("invoiceID"))
							{
								whereClause = whereClause + " AND " + dataMapping.getDataMappingSourceField("invoiceID") + " LIKE '%" + (!String.IsNullOrWhiteSpace(searchString) ? searchString.Replace("'", "''") : "") + "%' ";
								searchUsed = true;
							}
						}
						else if (searchType.ToLower() == "invoiceid")
						{
							// An invoiceid search needs both the referenceNumber and referenceType
							// mappings. It matches searchString within referenceNumber and
							// restricts referenceType to the invoice line type constant. If either
							// mapping is missing, no clause is added and searchUsed stays false.
							if (dataMapping.exportFieldMap.ContainsKey("referenceNumber")
								&& dataMapping.exportFieldMap.ContainsKey("referenceType"))
							{
								whereClause = whereClause + " AND " + dataMapping.getDataMappingSourceField("referenceNumber") + " LIKE '%" + (!String.IsNullOrWhiteSpace(searchString) ? searchString.Replace("'", "''") : "") + "%' AND " + dataMapping.getDataMappingSourceField("referenceType") + " = '" + ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_INVOICE + "' ";
								searchUsed = true;
							}
						}
					}
					else if (!String.IsNullOrWhiteSpace(searchString))
					{
						// With no searchType, a non-blank searchString falls back to a contains
						// match on the mapped orderNumber column. An unrecognised searchType adds
						// no text filter at all, because this fallback runs only when searchType
						// is blank.
						if (dataMapping.exportFieldMap.ContainsKey("orderNumber"))
						{
							whereClause = whereClause + " AND " + dataMapping.getDataMappingSourceField("orderNumber") + " LIKE '%" + searchString.Replace("'", "''") + "%' ";
							searchUsed = true;
						}						
					}

					// Only the text TRUE, in any letter case, limits results to rows whose mapped
					// balance is above zero. Without a balance mapping the flag has no effect.
					if (!String.IsNullOrWhiteSpace(outstandingRecords) && outstandingRecords.ToUpper() == "TRUE")
					{
						if (!String.IsNullOrWhiteSpace(outstandingRecords))
						{
							if (dataMapping.exportFieldMap.ContainsKey("balance"))
							{
								whereClause = whereClause + " AND " + dataMapping.getDataMappingSourceField("balance") + " > 0 ";
							}
						}
					}

					//set date clause
					string recordDateClause = "";
					// The date clause is built whenever orderDate is mapped, except when both
					// dates are zero and a search filter was added, so a plain search is not cut
					// down to a date range. It is placed ahead of the other filters in the where
					// placeholder.
					if (dataMapping.exportFieldMap.ContainsKey("orderDate") && !(beginDate == 0 && endDate == 0 && searchUsed))
					{
						recordDateClause = setAccountingRecordDateClause(beginDate, endDate, dataMapping.getDataMappingSourceField("orderDate")) + " ";
					}


					//set limit clause
					string limitClause = "";
					// A zero or negative numberOfRecords leaves the limit out and returns every
					// matching row.
					if (numberOfRecords > 0)
					{
						int offset = 0;
						// Pages are 1-based, and page numbers of 1 or less start at offset 0. For
						// pageNumber 3 and numberOfRecords 20, the offset is 40 and the clause is
						// LIMIT 40, 20, in offset-then-count form.
						if (pageNumber > 1)
						{
							offset = (pageNumber - 1) * numberOfRecords;
						}

						limitClause = " LIMIT " + offset.ToString() + ", " + numberOfRecords.ToString();
					}

					//set oersting clause
					string orderClause = "";
					// Only keys present in the export field map are accepted, so the ORDER BY
					// column always comes from the mapping and never from caller text. DESC in any
					// case sorts descending; anything else, including a blank value, sorts
					// ascending.
					if (!String.IsNullOrEmpty(orderByField) && dataMapping.exportFieldMap.ContainsKey(orderByField))
					{
						orderClause = " ORDER BY " + dataMapping.getDataMappingSourceField(orderByField) + (!String.IsNullOrWhiteSpace(orderByDirection) && orderByDirection.ToUpper() == "DESC" ? " DESC " : " ASC ") + "";
					}
					else
					{
						// Without a usable orderByField, the newest order dates come first when
						// orderDate is mapped. Otherwise no ORDER BY is added.
						if (dataMapping.exportFieldMap.ContainsKey("orderDate"))
						{
							orderClause = " ORDER BY " + dataMapping.getDataMappingSourceField("orderDate") + " DESC ";
						}						
					}

					// Placeholders in the mapping's prebuilt query are replaced by plain text
					// substitution, and the result passes through setDatabaseSQLQueryHooks before
					// it runs. Only the supplier account ID has its quotes doubled here. A null
					// keySupplierAccountID throws at this point, outside the inner try blocks, so
					// it is reported as incorrect configuration.
					string queryToRun = this.setDatabaseSQLQueryHooks(dataMapping.builtDataQuery
						.Replace("{keySupplierAccountID}", keySupplierAccountID.Replace("'", "''"))
						.Replace("{recordType}", recordType)
						.Replace("{pageNumber}", pageNumber.ToString())
						.Replace("{numberOfRecords}", numberOfRecords.ToString())
						.Replace("{orderByClause}", orderClause)
						.Replace("{limitClause}", limitClause)
						.Replace("{whereClause}", recordDateClause + whereClause));

					//execute the query
					try
					{
						// The connection string comes from the adaptor's DataSourceName,
						// DataSourceUserID and DataSourceUserPassword properties. A failure while
						// opening the connection is handled by the outer of the two catches below,
						// which reports a data source processing error.
						OdbcConnection connection = new OdbcConnection(AdaptorAttache7.getODBCConnectionString(this.properties.getAdaptorProperty("DataSourceName"), this.properties.getAdaptorProperty("DataSourceUserID"), this.properties.getAdaptorProperty("DataSourceUserPassword")));
						OdbcCommand comGetData = new OdbcCommand(queryToRun, connection);
						connection.Open();


						//use retrieved values to construct the Esd
						try
						{
							OdbcCommand comGetClientSoftwareExportData = new OdbcCommand(queryToRun, connection);


							// Any exception while reading or converting rows lands in the inner
							// catch, which skips the success path and still lets the connection
							// close afterwards. Examples are a mapped alias missing from the
							// result set or non-numeric text in a decimal field.
							OdbcDataReader reader = comGetClientSoftwareExportData.ExecuteReader();
							while (reader.Read())
							{
								// A fresh record is created for each row. Each property is set
								// only when its field is mapped and the column is not DBNull, so
								// unmapped or null columns keep the record type's default values.
								orderPurchaseRecord = new ESDRecordSupplierAccountEnquiryOrderPurchase();
								//map the columns that exist and have values to the orderPurchaseRecord object
								if (dataMapping.exportFieldMap.ContainsKey("keySupplierAccountID") && reader[dataMapping.getDataMappingFieldAlias("keySupplierAccountID")] != System.DBNull.Value)
								{
									orderPurchaseRecord.keySupplierAccountID = reader[dataMapping.getDataMappingFieldAlias("keySupplierAccountID")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("referenceNumber") && reader[dataMapping.getDataMappingFieldAlias("referenceNumber")] != System.DBNull.Value)
								{
									orderPurchaseRecord.referenceNumber = reader[dataMapping.getDataMappingFieldAlias("referenceNumber")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("orderID") && reader[dataMapping.getDataMappingFieldAlias("orderID")] != System.DBNull.Value)
								{
									orderPurchaseRecord.orderID = reader[dataMapping.getDataMappingFieldAlias("orderID")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("referenceType") && reader[dataMapping.getDataMappingFieldAlias("referenceType")] != System.DBNull.Value)
								{
									orderPurchaseRecord.referenceType = reader[dataMapping.getDataMappingFieldAlias("referenceType")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("keyOrderPurchaseID") && reader[dataMapping.getDataMappingFieldAlias("keyOrderPurchaseID")] != System.DBNull.Value)
								{
									orderPurchaseRecord.keyOrderPurchaseID = reader[dataMapping.getDataMappingFieldAlias("keyOrderPurchaseID")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("referenceKeyID") && reader[dataMapping.getDataMappingFieldAlias("referenceKeyID")] != System.DBNull.Value)
								{
									orderPurchaseRecord.referenceKeyID = reader[dataMapping.getDataMappingFieldAlias("referenceKeyID")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("supplierAccountCode") && reader[dataMapping.getDataMappingFieldAlias("supplierAccountCode")] != System.DBNull.Value)
								{
									orderPurchaseRecord.supplierAccountCode = reader[dataMapping.getDataMappingFieldAlias("supplierAccountCode")].ToString();
								}
								// A date column may hold a DateTime, which is converted to
								// milliseconds since the Unix epoch, or any value Convert.ToInt64
								// accepts, which is taken as already being such a number. A
								// DateTime exactly one day after the epoch gives 86400000.
								if (dataMapping.exportFieldMap.ContainsKey("orderDate") && reader[dataMapping.getDataMappingFieldAlias("orderDate")] != System.DBNull.Value)
								{
									if (reader[dataMapping.getDataMappingFieldAlias("orderDate")] is System.DateTime)
									{
										// DateTime subtraction ignores Kind, so a reader value
										// with no time zone is treated as if it were UTC.
										TimeSpan span = Convert.ToDateTime(reader[dataMapping.getDataMappingFieldAlias("orderDate")]) - utcDate;
										orderPurchaseRecord.orderDate = (long)span.TotalMilliseconds;
									}
									else
									{
										orderPurchaseRecord.orderDate = Convert.ToInt64(reader[dataMapping.getDataMappingFieldAlias("orderDate")]);
									}
								}
								if (dataMapping.exportFieldMap.ContainsKey("orderNumber") && reader[dataMapping.getDataMappingFieldAlias("orderNumber")] != System.DBNull.Value)
								{
									orderPurchaseRecord.orderNumber = reader[dataMapping.getDataMappingFieldAlias("orderNumber")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("billingAddress1") && reader[dataMapping.getDataMappingFieldAlias("billingAddress1")] != System.DBNull.Value)
								{
									orderPurchaseRecord.billingAddress1 = reader[dataMapping.getDataMappingFieldAlias("billingAddress1")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("billingAddress2") && reader[dataMapping.getDataMappingFieldAlias("billingAddress2")] != System.DBNull.Value)
								{
									orderPurchaseRecord.billingAddress2 = reader[dataMapping.getDataMappingFieldAlias("billingAddress2")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("billingAddress3") && reader[dataMapping.getDataMappingFieldAlias("billingAddress3")] != System.DBNull.Value)
								{
									orderPurchaseRecord.billingAddress3 = reader[dataMapping.getDataMappingFieldAlias("billingAddress3")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("billingCountry") && reader[dataMapping.getDataMappingFieldAlias("billingCountry")] != System.DBNull.Value)
								{
									orderPurchaseRecord.billingCountry = reader[dataMapping.getDataMappingFieldAlias("billingCountry")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("billingStateProvince") && reader[dataMapping.getDataMappingFieldAlias("billingStateProvince")] != System.DBNull.Value)
								{
									orderPurchaseRecord.billingStateProvince = reader[dataMapping.getDataMappingFieldAlias("billingStateProvince")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("comment") && reader[dataMapping.getDataMappingFieldAlias("comment")] != System.DBNull.Value)
								{
									orderPurchaseRecord.comment = reader[dataMapping.getDataMappingFieldAlias("comment")].ToString();
								}
								// creationDate, expectedDeliveryDate, deliveredDate and dueDate
								// use the same DateTime-or-integer conversion as orderDate.
								if (dataMapping.exportFieldMap.ContainsKey("creationDate") && reader[dataMapping.getDataMappingFieldAlias("creationDate")] != System.DBNull.Value)
								{
									if (reader[dataMapping.getDataMappingFieldAlias("creationDate")] is System.DateTime)
									{
										TimeSpan span = Convert.ToDateTime(reader[dataMapping.getDataMappingFieldAlias("creationDate")]) - utcDate;
										orderPurchaseRecord.creationDate = (long)span.TotalMilliseconds;
									}
									else
									{
										orderPurchaseRecord.creationDate = Convert.ToInt64(reader[dataMapping.getDataMappingFieldAlias("creationDate")]);
									}
								}
								if (dataMapping.exportFieldMap.ContainsKey("currencyCode") && reader[dataMapping.getDataMappingFieldAlias("currencyCode")] != System.DBNull.Value)
								{
									orderPurchaseRecord.currencyCode = reader[dataMapping.getDataMappingFieldAlias("currencyCode")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("deliveryAddress1") && reader[dataMapping.getDataMappingFieldAlias("deliveryAddress1")] != System.DBNull.Value)
								{
									orderPurchaseRecord.deliveryAddress1 = reader[dataMapping.getDataMappingFieldAlias("deliveryAddress1")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("deliveryAddress2") && reader[dataMapping.getDataMappingFieldAlias("deliveryAddress2")] != System.DBNull.Value)
								{
									orderPurchaseRecord.deliveryAddress2 = reader[dataMapping.getDataMappingFieldAlias("deliveryAddress2")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("deliveryAddress3") && reader[dataMapping.getDataMappingFieldAlias("deliveryAddress3")] != System.DBNull.Value)
								{
									orderPurchaseRecord.deliveryAddress3 = reader[dataMapping.getDataMappingFieldAlias("deliveryAddress3")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("deliveryCountry") && reader[dataMapping.getDataMappingFieldAlias("deliveryCountry")] != System.DBNull.Value)
								{
									orderPurchaseRecord.deliveryCountry = reader[dataMapping.getDataMappingFieldAlias("deliveryCountry")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("deliveryStateProvince") && reader[dataMapping.getDataMappingFieldAlias("deliveryStateProvince")] != System.DBNull.Value)
								{
									orderPurchaseRecord.deliveryStateProvince = reader[dataMapping.getDataMappingFieldAlias("deliveryStateProvince")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("deliveryContact") && reader[dataMapping.getDataMappingFieldAlias("deliveryContact")] != System.DBNull.Value)
								{
									orderPurchaseRecord.deliveryContact = reader[dataMapping.getDataMappingFieldAlias("deliveryContact")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("deliveryOrgName") && reader[dataMapping.getDataMappingFieldAlias("deliveryOrgName")] != System.DBNull.Value)
								{
									orderPurchaseRecord.deliveryOrgName = reader[dataMapping.getDataMappingFieldAlias("deliveryOrgName")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("deliveryCountryCodeISO2") && reader[dataMapping.getDataMappingFieldAlias("deliveryCountryCodeISO2")] != System.DBNull.Value)
								{
									orderPurchaseRecord.deliveryCountryCodeISO2 = reader[dataMapping.getDataMappingFieldAlias("deliveryCountryCodeISO2")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("deliveryCountryCodeISO3") && reader[dataMapping.getDataMappingFieldAlias("deliveryCountryCodeISO3")] != System.DBNull.Value)
								{
									orderPurchaseRecord.deliveryCountryCodeISO3 = reader[dataMapping.getDataMappingFieldAlias("deliveryCountryCodeISO3")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("deliveryPostcode") && reader[dataMapping.getDataMappingFieldAlias("deliveryPostcode")] != System.DBNull.Value)
								{
									orderPurchaseRecord.deliveryPostcode = reader[dataMapping.getDataMappingFieldAlias("deliveryPostcode")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("billingContact") && reader[dataMapping.getDataMappingFieldAlias("billingContact")] != System.DBNull.Value)
								{
									orderPurchaseRecord.billingContact = reader[dataMapping.getDataMappingFieldAlias("billingContact")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("billingOrgName") && reader[dataMapping.getDataMappingFieldAlias("billingOrgName")] != System.DBNull.Value)
								{
									orderPurchaseRecord.billingOrgName = reader[dataMapping.getDataMappingFieldAlias("billingOrgName")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("billingCountryCodeISO2") && reader[dataMapping.getDataMappingFieldAlias("billingCountryCodeISO2")] != System.DBNull.Value)
								{
									orderPurchaseRecord.billingCountryCodeISO2 = reader[dataMapping.getDataMappingFieldAlias("billingCountryCodeISO2")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("billingCountryCodeISO3") && reader[dataMapping.getDataMappingFieldAlias("billingCountryCodeISO3")] != System.DBNull.Value)
								{
									orderPurchaseRecord.billingCountryCodeISO3 = reader[dataMapping.getDataMappingFieldAlias("billingCountryCodeISO3")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("billingPostcode") && reader[dataMapping.getDataMappingFieldAlias("billingPostcode")] != System.DBNull.Value)
								{
									orderPurchaseRecord.billingPostcode = reader[dataMapping.getDataMappingFieldAlias("billingPostcode")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("expectedDeliveryDate") && reader[dataMapping.getDataMappingFieldAlias("expectedDeliveryDate")] != System.DBNull.Value)
								{
									if (reader[dataMapping.getDataMappingFieldAlias("expectedDeliveryDate")] is System.DateTime)
									{
										TimeSpan span = Convert.ToDateTime(reader[dataMapping.getDataMappingFieldAlias("expectedDeliveryDate")]) - utcDate;
										orderPurchaseRecord.expectedDeliveryDate = (long)span.TotalMilliseconds;
									}
									else
									{
										orderPurchaseRecord.expectedDeliveryDate = Convert.ToInt64(reader[dataMapping.getDataMappingFieldAlias("expectedDeliveryDate")]);
									}
								}
								if (dataMapping.exportFieldMap.ContainsKey("deliveredDate") && reader[dataMapping.getDataMappingFieldAlias("deliveredDate")] != System.DBNull.Value)
								{
									if (reader[dataMapping.getDataMappingFieldAlias("deliveredDate")] is System.DateTime)
									{
										TimeSpan span = Convert.ToDateTime(reader[dataMapping.getDataMappingFieldAlias("deliveredDate")]) - utcDate;
										orderPurchaseRecord.deliveredDate = (long)span.TotalMilliseconds;
									}
									else
									{
										orderPurchaseRecord.deliveredDate = Convert.ToInt64(reader[dataMapping.getDataMappingFieldAlias("deliveredDate")]);
									}
								}
								if (dataMapping.exportFieldMap.ContainsKey("freightCarrierCode") && reader[dataMapping.getDataMappingFieldAlias("freightCarrierCode")] != System.DBNull.Value)
								{
									orderPurchaseRecord.freightCarrierCode = reader[dataMapping.getDataMappingFieldAlias("freightCarrierCode")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("freightCarrierName") && reader[dataMapping.getDataMappingFieldAlias("freightCarrierName")] != System.DBNull.Value)
								{
									orderPurchaseRecord.freightCarrierName = reader[dataMapping.getDataMappingFieldAlias("freightCarrierName")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("freightSystemRefCode") && reader[dataMapping.getDataMappingFieldAlias("freightSystemRefCode")] != System.DBNull.Value)
								{
									orderPurchaseRecord.freightSystemRefCode = reader[dataMapping.getDataMappingFieldAlias("freightSystemRefCode")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("freightCarrierConsignCode") && reader[dataMapping.getDataMappingFieldAlias("freightCarrierConsignCode")] != System.DBNull.Value)
								{
									orderPurchaseRecord.freightCarrierConsignCode = reader[dataMapping.getDataMappingFieldAlias("freightCarrierConsignCode")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("freightCarrierTrackingCode") && reader[dataMapping.getDataMappingFieldAlias("freightCarrierTrackingCode")] != System.DBNull.Value)
								{
									orderPurchaseRecord.freightCarrierTrackingCode = reader[dataMapping.getDataMappingFieldAlias("freightCarrierTrackingCode")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("freightCarrierServiceCode") && reader[dataMapping.getDataMappingFieldAlias("freightCarrierServiceCode")] != System.DBNull.Value)
								{
									orderPurchaseRecord.freightCarrierServiceCode = reader[dataMapping.getDataMappingFieldAlias("freightCarrierServiceCode")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("freightCarrierAccountCode") && reader[dataMapping.getDataMappingFieldAlias("freightCarrierAccountCode")] != System.DBNull.Value)
								{
									orderPurchaseRecord.freightCarrierAccountCode = reader[dataMapping.getDataMappingFieldAlias("freightCarrierAccountCode")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("description") && reader[dataMapping.getDataMappingFieldAlias("description")] != System.DBNull.Value)
								{
									orderPurchaseRecord.description = reader[dataMapping.getDataMappingFieldAlias("description")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("dueDate") && reader[dataMapping.getDataMappingFieldAlias("dueDate")] != System.DBNull.Value)
								{
									if (reader[dataMapping.getDataMappingFieldAlias("dueDate")] is System.DateTime)
									{
										TimeSpan span = Convert.ToDateTime(reader[dataMapping.getDataMappingFieldAlias("dueDate")]) - utcDate;
										orderPurchaseRecord.dueDate = (long)span.TotalMilliseconds;
									}
									else
									{
										orderPurchaseRecord.dueDate = Convert.ToInt64(reader[dataMapping.getDataMappingFieldAlias("dueDate")]);
									}
								}
								if (dataMapping.exportFieldMap.ContainsKey("language") && reader[dataMapping.getDataMappingFieldAlias("language")] != System.DBNull.Value)
								{
									orderPurchaseRecord.language = reader[dataMapping.getDataMappingFieldAlias("language")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("locationCode") && reader[dataMapping.getDataMappingFieldAlias("locationCode")] != System.DBNull.Value)
								{
									orderPurchaseRecord.locationCode = reader[dataMapping.getDataMappingFieldAlias("locationCode")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("keyLocationID") && reader[dataMapping.getDataMappingFieldAlias("keyLocationID")] != System.DBNull.Value)
								{
									orderPurchaseRecord.keyLocationID = reader[dataMapping.getDataMappingFieldAlias("keyLocationID")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("locationLabel") && reader[dataMapping.getDataMappingFieldAlias("locationLabel")] != System.DBNull.Value)
								{
									orderPurchaseRecord.locationLabel = reader[dataMapping.getDataMappingFieldAlias("locationLabel")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("locationType") && reader[dataMapping.getDataMappingFieldAlias("locationType")] != System.DBNull.Value)
								{
									orderPurchaseRecord.locationType = reader[dataMapping.getDataMappingFieldAlias("locationType")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("purchaserCode") && reader[dataMapping.getDataMappingFieldAlias("purchaserCode")] != System.DBNull.Value)
								{
									orderPurchaseRecord.purchaserCode = reader[dataMapping.getDataMappingFieldAlias("purchaserCode")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("purchaserName") && reader[dataMapping.getDataMappingFieldAlias("purchaserName")] != System.DBNull.Value)
								{
									orderPurchaseRecord.purchaserName = reader[dataMapping.getDataMappingFieldAlias("purchaserName")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("taxNumber") && reader[dataMapping.getDataMappingFieldAlias("taxNumber")] != System.DBNull.Value)
								{
									orderPurchaseRecord.taxNumber = reader[dataMapping.getDataMappingFieldAlias("taxNumber")].ToString();
								}
								if (dataMapping.exportFieldMap.ContainsKey("taxLabel") && reader[dataMapping.getDataMappingFieldAlias("taxLabel")] != System.DBNull.Value)
								{
									orderPurchaseRecord.taxLabel = reader[dataMapping.getDataMappingFieldAlias("taxLabel")].ToString();
								}
								// Rates, totals, quantity and balance go through
								// Convert.ToDecimal. It accepts numeric values and numeric
								// strings, and any other text throws, ending the read in the inner
								// catch.
								if (dataMapping.exportFieldMap.ContainsKey("taxRate") && reader[dataMapping.getDataMappingFieldAlias("taxRate")] != System.DBNull.Value)
								{
									orderPurchaseRecord.taxRate = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("taxRate")]);
								}
								if (dataMapping.exportFieldMap.ContainsKey("totalDiscountsExTax") && reader[dataMapping.getDataMappingFieldAlias("totalDiscountsExTax")] != System.DBNull.Value)
								{
									orderPurchaseRecord.totalDiscountsExTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalDiscountsExTax")]);
								}
								if (dataMapping.exportFieldMap.ContainsKey("totalDiscountsIncTax") && reader[dataMapping.getDataMappingFieldAlias("totalDiscountsIncTax")] != System.DBNull.Value)
								{
									orderPurchaseRecord.totalDiscountsIncTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalDiscountsIncTax")]);
								}
								if (dataMapping.exportFieldMap.ContainsKey("totalExTax") && reader[dataMapping.getDataMappingFieldAlias("totalExTax")] != System.DBNull.Value)
								{
									orderPurchaseRecord.totalExTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalExTax")]);
								}
								if (dataMapping.exportFieldMap.ContainsKey("totalExtraChargesExTax") && reader[dataMapping.getDataMappingFieldAlias("totalExtraChargesExTax")] != System.DBNull.Value)
								{
									orderPurchaseRecord.totalExtraChargesExTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalExtraChargesExTax")]);
								}
								if (dataMapping.exportFieldMap.ContainsKey("totalExtraChargesIncTax") && reader[dataMapping.getDataMappingFieldAlias("totalExtraChargesIncTax")] != System.DBNull.Value)
								{
									orderPurchaseRecord.totalExtraChargesIncTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalExtraChargesIncTax")]);
								}
								if (dataMapping.exportFieldMap.ContainsKey("totalFreightExTax") && reader[dataMapping.getDataMappingFieldAlias("totalFreightExTax")] != System.DBNull.Value)
								{
									orderPurchaseRecord.totalFreightExTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalFreightExTax")]);
								}
								if (dataMapping.exportFieldMap.ContainsKey("totalFreightIncTax") && reader[dataMapping.getDataMappingFieldAlias("totalFreightIncTax")] != System.DBNull.Value)
								{
									orderPurchaseRecord.totalFreightIncTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalFreightIncTax")]);
								}
								if (dataMapping.exportFieldMap.ContainsKey("totalIncTax") && reader[dataMapping.getDataMappingFieldAlias("totalIncTax")] != System.DBNull.Value)
								{
									orderPurchaseRecord.totalIncTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalIncTax")]);
								}
								if (dataMapping.exportFieldMap.ContainsKey("totalLeviesExTax") && reader[dataMapping.getDataMappingFieldAlias("totalLeviesExTax")] != System.DBNull.Value)
								{
									orderPurchaseRecord.totalLeviesExTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalLeviesExTax")]);
								}
								if (dataMapping.exportFieldMap.ContainsKey("totalLeviesIncTax") && reader[dataMapping.getDataMappingFieldAlias("totalLeviesIncTax")] != System.DBNull.Value)
								{
									orderPurchaseRecord.totalLeviesIncTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalLeviesIncTax")]);
								}
								if (dataMapping.exportFieldMap.ContainsKey("totalPaid") && reader[dataMapping.getDataMappingFieldAlias("totalPaid")] != System.DBNull.Value)
								{
									orderPurchaseRecord.totalPaid = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalPaid")]);
								}
								if (dataMapping.exportFieldMap.ContainsKey("totalQuantity") && reader[dataMapping.getDataMappingFieldAlias("totalQuantity")] != System.DBNull.Value)
								{
									orderPurchaseRecord.totalQuantity = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalQuantity")]);
								}
								if (dataMapping.exportFieldMap.ContainsKey("totalTax") && reader[dataMapping.getDataMappingFieldAlias("totalTax")] != System.DBNull.Value)
								{
									orderPurchaseRecord.totalTax = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("totalTax")]);
								}
								if (dataMapping.exportFieldMap.ContainsKey("balance") && reader[dataMapping.getDataMappingFieldAlias("balance")] != System.DBNull.Value)
								{
									orderPurchaseRecord.balance = Convert.ToDecimal(reader[dataMapping.getDataMappingFieldAlias("balance")]);
								}


								// Records are added in reader order, which follows the ORDER BY
								// built above.
								orderPurchaseRecords.Add(orderPurchaseRecord);
							}

							// Added once after all rows. generateColumnList receives the whole
							// export field map, so the list reflects the mapped fields even when
							// no row was returned.
							configs.Add("dataFields", generateColumnList(dataMapping.exportFieldMap));

							// Zero rows still counts as processed and yields a successful empty
							// result.
							dataProcessed = true;
							// This message carries the executed query, but the success block after
							// the outer try replaces it with one whose detail is empty.
							statementResponse.message = Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 1, queryToRun);
						}
						catch (Exception e)
						{
							// Read and mapping failures report
							// RESULT_ERROR_DATA_SOURCE_PROCESSING, with the exception text and the
							// query appended. Records collected before the failure are not
							// returned, because dataProcessed stays false.
							statementResponse.message = Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 4, e.Message + " query: " + queryToRun);
							statementResponse.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
						}

						//close data source connection
						connection.Close();
					}
					catch (Exception e)
					{
						// Reached when the connection or command cannot be created or opened. It
						// uses the same data source status as read failures but passes a different
						// stage code.
						statementResponse.message = Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 3, e.Message + " query: " + queryToRun);
						statementResponse.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

					}
				}
			}
			catch (Exception e)
			{
				// Catches a missing mapping, a null keySupplierAccountID and other failures while
				// building the query. These are reported as incorrect connector configuration,
				// without the query text.
				statementResponse.message = Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 2, e.Message);
				statementResponse.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
			}

			// Only a fully read result set reaches this block. Error responses keep the status and
			// message set by whichever catch ran.
			if (dataProcessed)
			{
				if (recordType == "ORDER_PURCHASE" && orderPurchaseRecords != null)
				{
					statementResponse.orderPurchaseRecords = orderPurchaseRecords.ToArray();
					// totalDataRecords is the number of rows returned for this page, not a count
					// of all matching rows.
					statementResponse.totalDataRecords = statementResponse.orderPurchaseRecords.Length;
				}

				statementResponse.configs = configs;
				statementResponse.resultStatus = WebResultConstants.RESULT_SUCCESS;
				statementResponse.message = Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 1, "");
			}

			// Failures caught above come back through resultStatus and message rather than being
			// rethrown to the caller.
			return statementResponse;
		}
	}
}
