/*
 * Runs a filtered, optionally paged SQL Server query for the purchase order records of one
 * supplier account and copies each returned row into an order purchase record of the returned
 * enquiry document. Only the "ORDER_PURCHASE" record type is handled; any other type returns the
 * document in its initial unknown-error state. The SQL text comes from the data mapping's prebuilt
 * query, into which the method substitutes where, order by and limit clauses built from the
 * request arguments and from the fields the mapping exports. Search and key values travel as SQL
 * parameters, while column names come from the mapping. Failures while running or reading the
 * query set a data source processing status; earlier failures, such as opening the connection, set
 * an incorrect configuration status.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeMSSQLServer
    {
         /// <summary>
         /// Reads purchase orders for keySupplierAccountID from the mapped SQL Server source.
         /// pageNumber counts from 1 and numberOfRecords of zero or less turns paging off.
         /// keyRecordIDs is a comma separated list of URL-encoded keys. outstandingRecords only has
         /// an effect when it equals "true" in any letter case. orderByField must be one of the
         /// exported field names, otherwise a default order is used. The result carries the
         /// records, a "dataFields" config entry and a status; on any failure no records are
         /// attached.
         /// </summary>
         public static ESDocumentSupplierAccountEnquiry getSupplierAccountEnquiryRecords(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string keySupplierAccountID, string recordType, long beginDate, long endDate, int pageNumber, int numberOfRecords, string outstandingRecords, string searchString, string keyRecordIDs, string searchType, string orderByField, string orderByDirection)
        {
            // Starts as an unknown-error result with no records, so every path that neither
            // succeeds nor reaches a catch block returns this value unchanged, including an
            // unsupported recordType.
            ESDocumentSupplierAccountEnquiry returnValue = new ESDocumentSupplierAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 5,""), null);
            // Set only after the reader has consumed every row; it gates the block at the end that
            // attaches records and marks success.
            bool resultSuccess = false;
            // Carries the "dataFields" entry added after a successful read; it is attached to the
            // result only on success.
            Dictionary<string, string> configReturn = new Dictionary<string, string>();
            Dictionary<string, int> configCountReturn = new Dictionary<string, int>();

            // Stays null unless recordType is "ORDER_PURCHASE", which is why the final block
            // checks it for null before converting it to an array.
            List<ESDRecordSupplierAccountEnquiryOrderPurchase> orderPurchaseList = null;
            // Reassigned to a fresh instance for each row, so values from one row never carry over
            // into the next.
            ESDRecordSupplierAccountEnquiryOrderPurchase orderPurchaseRecord = null;

            //used to calculate milliseconds from date time
            DateTime startDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            // Any exception escaping this block, from the cast of the data source, the connection
            // open or clause building, is reported as an incorrect connector configuration rather
            // than a data source processing error.
            try
            {
                //Check if supported Ecommerce Standards record type 
                if (recordType == "ORDER_PURCHASE")
                {
                    // Created before the connection is opened, so a successful query with zero
                    // rows still yields an empty array instead of null.
                    orderPurchaseList = new List<ESDRecordSupplierAccountEnquiryOrderPurchase>();

                    // The mapping's data source must be the SQL Server type; any other type throws
                    // an invalid cast exception here, which the outer catch turns into the
                    // configuration error status.
                    AdaptorDataSourceMSSQLServer ds = (AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource;
                    // The connection string uses SQL Server authentication with the user name and
                    // password held on the data source; no other connection options are set.
                    SqlConnectionStringBuilder sqlConnectionStringBuilder = new SqlConnectionStringBuilder();
                    sqlConnectionStringBuilder.DataSource = ds.dataSourceLocation;
                    sqlConnectionStringBuilder.InitialCatalog = ds.dataSourceName;
                    sqlConnectionStringBuilder.UserID = ds.dataSourceUserName;
                    sqlConnectionStringBuilder.Password = ds.dataSourceUserPassword;

                    //Create source data connection
                    SqlConnection sqlConnection = new SqlConnection(sqlConnectionStringBuilder.ConnectionString);
                    // Opened before any query text is built; an exception here goes to the outer
                    // catch and its configuration error status.
                    sqlConnection.Open();

                    //WHERE CLAUSE
                    string whereClause = "";
                    // Holds every value bound into the query. Names used here must match the names
                    // written into whereClause, because the command gets both from this same list.
                    List<SqlParameter> queryParameters = new List<SqlParameter>();

                    //Set date clause, if supported
                    if (dataExport.exportFieldMap.ContainsKey("orderDate"))
                    {
                        // The date clause, when the mapping exports orderDate, begins the where
                        // text; every later condition is appended after it, led by AND. Without
                        // orderDate the where text starts empty, so the first appended condition
                        // begins with AND.
                        whereClause = setAccountingRecordDateClause(beginDate, endDate, dataExport.getDataMappingSourceField("orderDate")) + " ";
                    }

                    //Check if keyRecordIDs is in use for record selection
                    if (!string.IsNullOrWhiteSpace(keyRecordIDs) && dataExport.exportFieldMap.ContainsKey("keyOrderPurchaseID"))
                    {
                        // Collects the parameter names, not the values, so the IN list below is
                        // built only from generated names.
                        List<string> keyRecordList = new List<string>();
                        // Empty entries are dropped, so "A1,,B2" gives two keys; entries made only
                        // of spaces are kept and become parameters.
                        var keyRecordIDArray = keyRecordIDs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        int keyRecordIndex = 0;
                        foreach (string keyRecordID in keyRecordIDArray)
                        {
                            // Names are numbered by position among the kept entries: "A1,B%202"
                            // gives @keyRecordID0 = "A1" and @keyRecordID1 = "B 2".
                            string parameterName = "@keyRecordID" + keyRecordIndex;
                            keyRecordIndex++;
                            // Each key is URL-decoded and bound as a parameter value, so its text
                            // never becomes part of the SQL statement itself.
                            queryParameters.Add(new SqlParameter(parameterName, System.Web.HttpUtility.UrlDecode(keyRecordID)));
                            keyRecordList.Add(parameterName);
                        }
                        // Guards against an empty list such as ",,", which would otherwise produce
                        // "IN()" and an invalid statement.
                        if (keyRecordList.Count > 0)
                        {
                            // For two keys this appends " AND <mapped key column>
                            // IN(@keyRecordID0,@keyRecordID1) ", using the source column name from
                            // the mapping.
                            whereClause = whereClause + " AND " + dataExport.getDataMappingSourceField("keyOrderPurchaseID") + " IN(" + String.Join(",", keyRecordList) + ") ";
                        }
                    }

                    //Check for search optional parameters
                    if (!string.IsNullOrWhiteSpace(searchType))
                    {
                        // searchType is matched in lower case, so any letter case works. A blank
                        // searchString becomes an empty parameter, and LIKE '%' + '' + '%' then
                        // matches every non-null value in the column.
                        if ((searchType.ToLower() == "referencerecordid") && (dataExport.exportFieldMap.ContainsKey("invoiceID")))
                        {
                            // @searchString is added at most once, because the searchType branches
                            // and the plain search branch below exclude each other.
                            queryParameters.Add(new SqlParameter("@searchString", string.IsNullOrWhiteSpace(searchString) ? "" : searchString));
                            whereClause = whereClause + " AND " + dataExport.getDataMappingSourceField("invoiceID") + " LIKE '%' + @searchString + '%' ";
                        }
                        else if ((searchType.ToLower() == "invoiceid") && (dataExport.exportFieldMap.ContainsKey("referenceNumber") && (dataExport.exportFieldMap.ContainsKey("referenceType"))))
                        {
                            // Same empty-string rule as the branch above; this branch needs both
                            // referenceNumber and referenceType to be exported, otherwise no
                            // search condition is added.
                            queryParameters.Add(new SqlParameter("@searchString", string.IsNullOrWhiteSpace(searchString) ? "" : searchString));
                            // The reference type comparison is written into the SQL as a quoted
                            // literal taken from a library constant, while the search text itself
                            // stays a parameter.
                            whereClause = whereClause + " AND " + dataExport.getDataMappingSourceField("referenceNumber") + " LIKE '%' + @searchString + '%' AND " + dataExport.getDataMappingSourceField("referenceType") + " = '" + ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_INVOICE + "'";
                        }
                       
                    }
                    else if (!string.IsNullOrWhiteSpace(searchString) && (dataExport.exportFieldMap.ContainsKey("orderNumber")))
                    {
                        // Matches searchString anywhere in the mapped order number column, for
                        // example "123" matches "PO-1234".
                        queryParameters.Add(new SqlParameter("@searchString", searchString));
                        whereClause = whereClause + " AND " + dataExport.getDataMappingSourceField("orderNumber") + " LIKE '%' + @searchString + '%' ";
                    }

                    //Check for search "outstanding records"
                    if ((!string.IsNullOrWhiteSpace(outstandingRecords)) && (outstandingRecords.ToUpper() == "TRUE"))
                    {
                        if (!string.IsNullOrWhiteSpace(outstandingRecords))
                        {
                            if (dataExport.exportFieldMap.ContainsKey("balance"))
                            {
                                // Keeps only rows with a positive balance; the filter is skipped
                                // when the mapping does not export balance.
                                whereClause = whereClause + " AND " + dataExport.getDataMappingSourceField("balance") + " > 0 ";
                            }
                        }
                    }

                    //LIMIT CLAUSE
                    //Check for row paging 
                    string limitClause = "";
                    // With zero or a negative count no limit text is produced and the query
                    // returns every matching row.
                    if (numberOfRecords > 0)
                    {
                        int recordOffset = 0;
                        if (pageNumber > 1)
                        {
                            // For example pageNumber 3 with numberOfRecords 20 gives offset 40, so
                            // rows 41 to 60 are fetched; a pageNumber of 0 or 1 gives offset 0.
                            recordOffset = (pageNumber - 1) * numberOfRecords;
                        }
                        // In SQL Server, OFFSET and FETCH belong to the ORDER BY clause, so the
                        // mapped query has to place {limitClause} after {orderByClause}.
                        limitClause = " OFFSET " + recordOffset + " ROWS FETCH NEXT " + numberOfRecords + " ROWS ONLY ";
                    }

                    //Order by
                    string orderByClause = "";
                    // orderByField is only used when it is a key of the export map, and the SQL
                    // receives the mapped source column name rather than the caller's text.
                    if (!string.IsNullOrEmpty(orderByField) && dataExport.exportFieldMap.ContainsKey(orderByField))
                    {
                        // Only "DESC" in some letter case gives a descending order; any other
                        // direction, including blank, gives ascending.
                        orderByClause = " ORDER BY " + dataExport.getDataMappingSourceField(orderByField) + (!string.IsNullOrWhiteSpace(orderByDirection) && (orderByDirection.ToUpper() == "DESC") ? " DESC " : " ASC ");
                    }
                    else
                    {
                        // Without a usable orderByField the records come newest order date first;
                        // when orderDate is not exported either, no ORDER BY text is produced.
                        if (dataExport.exportFieldMap.ContainsKey("orderDate"))
                        {
                            orderByClause = " ORDER BY " + dataExport.getDataMappingSourceField("orderDate") + " DESC ";
                        }
                    }

                    //Get data export query
                    Dictionary<string, string> placeholderValues = new Dictionary<string, string>();
                    // The supplier account ID is written into the query text rather than bound as
                    // a parameter, so single quotes are doubled for use inside a quoted SQL
                    // literal: "AB'C" becomes "AB''C". A null ID throws here and ends in the outer
                    // catch.
                    placeholderValues.Add("{keySupplierAccountID}", keySupplierAccountID.Replace("'", "''"));
                    // recordType, pageNumber and numberOfRecords are inserted into the text as
                    // they are; the two numbers come from integers, so they contain only digits
                    // and a possible minus sign.
                    placeholderValues.Add("{recordType}", recordType);
                    placeholderValues.Add("{pageNumber}", pageNumber.ToString());
                    placeholderValues.Add("{numberOfRecords}", numberOfRecords.ToString());
                    placeholderValues.Add("{orderByClause}", orderByClause);
                    placeholderValues.Add("{limitClause}", limitClause);
                    placeholderValues.Add("{whereClause}", whereClause);
                    // A single regular expression pass replaces each of the seven placeholders
                    // with its value. The lookup always finds a key because the pattern matches
                    // only those names, inserted text is not scanned again, and other braces are
                    // left untouched.
                    string sourceDataQuery = Regex.Replace(dataExport.builtDataQuery, @"\{(keySupplierAccountID|recordType|pageNumber|numberOfRecords|orderByClause|limitClause|whereClause)\}", m => placeholderValues[m.Value]);

                    // The finished SQL text is passed to the message helper before execution; its
                    // return value is not stored on the result.
                    Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 10, "SQL: "+sourceDataQuery);

                    // Errors from here on, such as invalid SQL, a missing column alias or a failed
                    // conversion, are reported as data source processing errors with the query
                    // text attached.
                    try
                    {
                        SqlCommand sqlCommand = new SqlCommand(sourceDataQuery, sqlConnection);
                        // Attaches every key and search parameter collected while building the
                        // where text; the query refers to them by the same names.
                        sqlCommand.Parameters.AddRange(queryParameters.ToArray());
                        // Rows are read forward only, one at a time; each field below is looked up
                        // by the column alias from the mapping, not by the source column name.
                        SqlDataReader recordSetData = sqlCommand.ExecuteReader();
                        while (recordSetData.Read())
                        {
                            orderPurchaseRecord = new ESDRecordSupplierAccountEnquiryOrderPurchase();
                            // Each field follows the same rule: it is copied only when the mapping
                            // exports it and the row's value is not database null, otherwise the
                            // property keeps its default. A mapped alias missing from the result
                            // set throws and ends the read.
                            if ((dataExport.exportFieldMap.ContainsKey("keySupplierAccountID")) && (recordSetData[dataExport.getDataMappingFieldAlias("keySupplierAccountID")] != DBNull.Value))
                            {
                                orderPurchaseRecord.keySupplierAccountID = recordSetData[dataExport.getDataMappingFieldAlias("keySupplierAccountID")].ToString();
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("referenceNumber")) && (recordSetData[dataExport.getDataMappingFieldAlias("referenceNumber")] != DBNull.Value))
                            {
                                orderPurchaseRecord.referenceNumber = recordSetData[dataExport.getDataMappingFieldAlias("referenceNumber")].ToString();
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("orderID")) && (recordSetData[dataExport.getDataMappingFieldAlias("orderID")] != DBNull.Value))
                            {
                                orderPurchaseRecord.orderID = recordSetData[dataExport.getDataMappingFieldAlias("orderID")].ToString();
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("referenceType")) && (recordSetData[dataExport.getDataMappingFieldAlias("referenceType")] != DBNull.Value))
                            {
                                orderPurchaseRecord.referenceType = recordSetData[dataExport.getDataMappingFieldAlias("referenceType")].ToString();
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("keyOrderPurchaseID")) && (recordSetData[dataExport.getDataMappingFieldAlias("keyOrderPurchaseID")] != DBNull.Value))
                            {
                                orderPurchaseRecord.keyOrderPurchaseID = recordSetData[dataExport.getDataMappingFieldAlias("keyOrderPurchaseID")].ToString();
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("referenceKeyID")) && (recordSetData[dataExport.getDataMappingFieldAlias("referenceKeyID")] != DBNull.Value))
                            {
                                orderPurchaseRecord.referenceKeyID = recordSetData[dataExport.getDataMappingFieldAlias("referenceKeyID")].ToString();
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("supplierAccountCode")) && (recordSetData[dataExport.getDataMappingFieldAlias("supplierAccountCode")] != DBNull.Value))
                            {
                                orderPurchaseRecord.supplierAccountCode = recordSetData[dataExport.getDataMappingFieldAlias("supplierAccountCode")].ToString();
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("orderDate")) && (recordSetData[dataExport.getDataMappingFieldAlias("orderDate")] != DBNull.Value))
                            {
                                // orderDate is converted straight to a long, so the column must
                                // already hold a number; a date value throws an invalid cast
                                // exception and ends the whole read.
                                orderPurchaseRecord.orderDate = Convert.ToInt64(recordSetData[dataExport.getDataMappingFieldAlias("orderDate")]);
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("orderNumber")) && (recordSetData[dataExport.getDataMappingFieldAlias("orderNumber")] != DBNull.Value))
                            {
                                orderPurchaseRecord.orderNumber = recordSetData[dataExport.getDataMappingFieldAlias("orderNumber")].ToString();
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("billingAddress1")) && (recordSetData[dataExport.getDataMappingFieldAlias("billingAddress1")] != DBNull.Value))
                            {
                                orderPurchaseRecord.billingAddress1 = recordSetData[dataExport.getDataMappingFieldAlias("billingAddress1")].ToString();
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("billingAddress2")) && (recordSetData[dataExport.getDataMappingFieldAlias("billingAddress2")] != DBNull.Value))
                            {
                                orderPurchaseRecord.billingAddress2 = recordSetData[dataExport.getDataMappingFieldAlias("billingAddress2")].ToString();
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("billingAddress3")) && (recordSetData[dataExport.getDataMappingFieldAlias("billingAddress3")] != DBNull.Value))
                            {
                                orderPurchaseRecord.billingAddress3 = recordSetData[dataExport.getDataMappingFieldAlias("billingAddress3")].ToString();
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("billingCountry")) && (recordSetData[dataExport.getDataMappingFieldAlias("billingCountry")] != DBNull.Value))
                            {
                                orderPurchaseRecord.billingCountry = recordSetData[dataExport.getDataMappingFieldAlias("billingCountry")].ToString();
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("billingStateProvince")) && (recordSetData[dataExport.getDataMappingFieldAlias("billingStateProvince")] != DBNull.Value))
                            {
                                orderPurchaseRecord.billingStateProvince = recordSetData[dataExport.getDataMappingFieldAlias("billingStateProvince")].ToString();
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("comment")) && (recordSetData[dataExport.getDataMappingFieldAlias("comment")] != DBNull.Value))
                            {
                                orderPurchaseRecord.comment = recordSetData[dataExport.getDataMappingFieldAlias("comment")].ToString();
                            }
                            // Like orderDate, creationDate must arrive as a number; unlike the
                            // expected and delivered dates below, no date value is converted here.
                            if ((dataExport.exportFieldMap.ContainsKey("creationDate")) && (recordSetData[dataExport.getDataMappingFieldAlias("creationDate")] != DBNull.Value))
                            {
                                orderPurchaseRecord.creationDate = Convert.ToInt64(recordSetData[dataExport.getDataMappingFieldAlias("creationDate")]);
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("currencyCode")) && (recordSetData[dataExport.getDataMappingFieldAlias("currencyCode")] != DBNull.Value))
                            {
                                orderPurchaseRecord.currencyCode = recordSetData[dataExport.getDataMappingFieldAlias("currencyCode")].ToString();
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("deliveryAddress1")) && (recordSetData[dataExport.getDataMappingFieldAlias("deliveryAddress1")] != DBNull.Value))
                            {
                                orderPurchaseRecord.deliveryAddress1 = recordSetData[dataExport.getDataMappingFieldAlias("deliveryAddress1")].ToString();
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("deliveryAddress2")) && (recordSetData[dataExport.getDataMappingFieldAlias("deliveryAddress2")] != DBNull.Value))
                            {
                                orderPurchaseRecord.deliveryAddress2 = recordSetData[dataExport.getDataMappingFieldAlias("deliveryAddress2")].ToString();
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("deliveryAddress3")) && (recordSetData[dataExport.getDataMappingFieldAlias("deliveryAddress3")] != DBNull.Value))
                            {
                                orderPurchaseRecord.deliveryAddress3 = recordSetData[dataExport.getDataMappingFieldAlias("deliveryAddress3")].ToString();
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("deliveryCountry")) && (recordSetData[dataExport.getDataMappingFieldAlias("deliveryCountry")] != DBNull.Value))
                            {
                                orderPurchaseRecord.deliveryCountry = recordSetData[dataExport.getDataMappingFieldAlias("deliveryCountry")].ToString();
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("deliveryStateProvince")) && (recordSetData[dataExport.getDataMappingFieldAlias("deliveryStateProvince")] != DBNull.Value))
                            {
                                orderPurchaseRecord.deliveryStateProvince = recordSetData[dataExport.getDataMappingFieldAlias("deliveryStateProvince")].ToString();
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("deliveryPurchaseOrderCode")) && (recordSetData[dataExport.getDataMappingFieldAlias("deliveryPurchaseOrderCode")] != DBNull.Value))
                            {
                                orderPurchaseRecord.deliveryPurchaseOrderCode = recordSetData[dataExport.getDataMappingFieldAlias("deliveryPurchaseOrderCode")].ToString();
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("billingContact")) && (recordSetData[dataExport.getDataMappingFieldAlias("billingContact")] != DBNull.Value))
                            {
                                orderPurchaseRecord.billingContact = recordSetData[dataExport.getDataMappingFieldAlias("billingContact")].ToString();
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("billingOrgName")) && (recordSetData[dataExport.getDataMappingFieldAlias("billingOrgName")] != DBNull.Value))
                            {
                                orderPurchaseRecord.billingOrgName = recordSetData[dataExport.getDataMappingFieldAlias("billingOrgName")].ToString();
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("billingCountryCodeISO2")) && (recordSetData[dataExport.getDataMappingFieldAlias("billingCountryCodeISO2")] != DBNull.Value))
                            {
                                orderPurchaseRecord.billingCountryCodeISO2 = recordSetData[dataExport.getDataMappingFieldAlias("billingCountryCodeISO2")].ToString();
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("billingCountryCodeISO3")) && (recordSetData[dataExport.getDataMappingFieldAlias("billingCountryCodeISO3")] != DBNull.Value))
                            {
                                orderPurchaseRecord.billingCountryCodeISO3 = recordSetData[dataExport.getDataMappingFieldAlias("billingCountryCodeISO3")].ToString();
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("billingPostcode")) && (recordSetData[dataExport.getDataMappingFieldAlias("billingPostcode")] != DBNull.Value))
                            {
                                orderPurchaseRecord.billingPostcode = recordSetData[dataExport.getDataMappingFieldAlias("billingPostcode")].ToString();
                            }
                            // expectedDeliveryDate accepts either a SQL date value or a number
                            // already in milliseconds.
                            if ((dataExport.exportFieldMap.ContainsKey("expectedDeliveryDate")) && (recordSetData[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")] != DBNull.Value))
                            {
                                if (recordSetData[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")] is DateTime)
                                {
                                    // A date value is turned into milliseconds since 1970-01-01
                                    // 00:00 UTC; for example 1970-01-02 00:00 gives 86,400,000.
                                    // Subtraction ignores the DateTime kind, so a value read from
                                    // the database is treated as if it were UTC.
                                    TimeSpan span = (Convert.ToDateTime(recordSetData[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")]) - startDateTime);
                                    // The cast to long drops any fractional part of a millisecond.
                                    orderPurchaseRecord.expectedDeliveryDate = (long)span.TotalMilliseconds;
                                }
                                else
                                {
                                    orderPurchaseRecord.expectedDeliveryDate = Convert.ToInt64(recordSetData[dataExport.getDataMappingFieldAlias("expectedDeliveryDate")]);
                                }
                            }
                            // deliveredDate follows the same date-or-number rule as
                            // expectedDeliveryDate, using the same 1970 UTC base.
                            if ((dataExport.exportFieldMap.ContainsKey("deliveredDate")) && (recordSetData[dataExport.getDataMappingFieldAlias("deliveredDate")] != DBNull.Value))
                            {
                                if (recordSetData[dataExport.getDataMappingFieldAlias("deliveredDate")] is DateTime)
                                {
                                    TimeSpan span = (Convert.ToDateTime(recordSetData[dataExport.getDataMappingFieldAlias("deliveredDate")]) - startDateTime);
                                    orderPurchaseRecord.deliveredDate = (long)span.TotalMilliseconds;
                                }
                                else
                                {
                                    orderPurchaseRecord.deliveredDate = Convert.ToInt64(recordSetData[dataExport.getDataMappingFieldAlias("deliveredDate")]);
                                }
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("freightCarrierCode")) && (recordSetData[dataExport.getDataMappingFieldAlias("freightCarrierCode")] != DBNull.Value))
                            {
                                orderPurchaseRecord.freightCarrierCode = recordSetData[dataExport.getDataMappingFieldAlias("freightCarrierCode")].ToString();
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("freightCarrierName")) && (recordSetData[dataExport.getDataMappingFieldAlias("freightCarrierName")] != DBNull.Value))
                            {
                                orderPurchaseRecord.freightCarrierName = recordSetData[dataExport.getDataMappingFieldAlias("freightCarrierName")].ToString();
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("freightSystemRefCode")) && (recordSetData[dataExport.getDataMappingFieldAlias("freightSystemRefCode")] != DBNull.Value))
                            {
                                orderPurchaseRecord.freightSystemRefCode = recordSetData[dataExport.getDataMappingFieldAlias("freightSystemRefCode")].ToString();
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("freightCarrierConsignCode")) && (recordSetData[dataExport.getDataMappingFieldAlias("freightCarrierConsignCode")] != DBNull.Value))
                            {
                                orderPurchaseRecord.freightCarrierConsignCode = recordSetData[dataExport.getDataMappingFieldAlias("freightCarrierConsignCode")].ToString();
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("freightCarrierTrackingCode")) && (recordSetData[dataExport.getDataMappingFieldAlias("freightCarrierTrackingCode")] != DBNull.Value))
                            {
                                orderPurchaseRecord.freightCarrierTrackingCode = recordSetData[dataExport.getDataMappingFieldAlias("freightCarrierTrackingCode")].ToString();
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("freightCarrierServiceCode")) && (recordSetData[dataExport.getDataMappingFieldAlias("freightCarrierServiceCode")] != DBNull.Value))
                            {
                                orderPurchaseRecord.freightCarrierServiceCode = recordSetData[dataExport.getDataMappingFieldAlias("freightCarrierServiceCode")].ToString();
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("freightCarrierAccountCode")) && (recordSetData[dataExport.getDataMappingFieldAlias("freightCarrierAccountCode")] != DBNull.Value))
                            {
                                orderPurchaseRecord.freightCarrierAccountCode = recordSetData[dataExport.getDataMappingFieldAlias("freightCarrierAccountCode")].ToString();
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("description")) && (recordSetData[dataExport.getDataMappingFieldAlias("description")] != DBNull.Value))
                            {
                                orderPurchaseRecord.description = recordSetData[dataExport.getDataMappingFieldAlias("description")].ToString();
                            }
                            // dueDate must arrive as a number, as orderDate and creationDate do.
                            if ((dataExport.exportFieldMap.ContainsKey("dueDate")) && (recordSetData[dataExport.getDataMappingFieldAlias("dueDate")] != DBNull.Value))
                            {
                                orderPurchaseRecord.dueDate = Convert.ToInt64(recordSetData[dataExport.getDataMappingFieldAlias("dueDate")]);
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("language")) && (recordSetData[dataExport.getDataMappingFieldAlias("language")] != DBNull.Value))
                            {
                                orderPurchaseRecord.language = recordSetData[dataExport.getDataMappingFieldAlias("language")].ToString();
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("locationCode")) && (recordSetData[dataExport.getDataMappingFieldAlias("locationCode")] != DBNull.Value))
                            {
                                orderPurchaseRecord.locationCode = recordSetData[dataExport.getDataMappingFieldAlias("locationCode")].ToString();
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("keyLocationID")) && (recordSetData[dataExport.getDataMappingFieldAlias("keyLocationID")] != DBNull.Value))
                            {
                                orderPurchaseRecord.keyLocationID = recordSetData[dataExport.getDataMappingFieldAlias("keyLocationID")].ToString();
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("locationLabel")) && (recordSetData[dataExport.getDataMappingFieldAlias("locationLabel")] != DBNull.Value))
                            {
                                orderPurchaseRecord.locationLabel = recordSetData[dataExport.getDataMappingFieldAlias("locationLabel")].ToString();
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("locationType")) && (recordSetData[dataExport.getDataMappingFieldAlias("locationType")] != DBNull.Value))
                            {
                                orderPurchaseRecord.locationType = recordSetData[dataExport.getDataMappingFieldAlias("locationType")].ToString();
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("purchaserCode")) && (recordSetData[dataExport.getDataMappingFieldAlias("purchaserCode")] != DBNull.Value))
                            {
                                orderPurchaseRecord.purchaserCode = recordSetData[dataExport.getDataMappingFieldAlias("purchaserCode")].ToString();
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("purchaserName")) && (recordSetData[dataExport.getDataMappingFieldAlias("purchaserName")] != DBNull.Value))
                            {
                                orderPurchaseRecord.purchaserName = recordSetData[dataExport.getDataMappingFieldAlias("purchaserName")].ToString();
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("taxNumber")) && (recordSetData[dataExport.getDataMappingFieldAlias("taxNumber")] != DBNull.Value))
                            {
                                orderPurchaseRecord.taxNumber = recordSetData[dataExport.getDataMappingFieldAlias("taxNumber")].ToString();
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("taxLabel")) && (recordSetData[dataExport.getDataMappingFieldAlias("taxLabel")] != DBNull.Value))
                            {
                                orderPurchaseRecord.taxLabel = recordSetData[dataExport.getDataMappingFieldAlias("taxLabel")].ToString();
                            }
                            // Money, rate and quantity values are converted to decimal from
                            // whatever numeric type the column holds; a value that cannot be
                            // converted throws and ends the read.
                            if ((dataExport.exportFieldMap.ContainsKey("taxRate")) && (recordSetData[dataExport.getDataMappingFieldAlias("taxRate")] != DBNull.Value))
                            {
                                orderPurchaseRecord.taxRate = Convert.ToDecimal(recordSetData[dataExport.getDataMappingFieldAlias("taxRate")]);
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("totalDiscountsExTax")) && (recordSetData[dataExport.getDataMappingFieldAlias("totalDiscountsExTax")] != DBNull.Value))
                            {
                                orderPurchaseRecord.totalDiscountsExTax = Convert.ToDecimal(recordSetData[dataExport.getDataMappingFieldAlias("totalDiscountsExTax")]);
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("totalDiscountsIncTax")) && (recordSetData[dataExport.getDataMappingFieldAlias("totalDiscountsIncTax")] != DBNull.Value))
                            {
                                orderPurchaseRecord.totalDiscountsIncTax = Convert.ToDecimal(recordSetData[dataExport.getDataMappingFieldAlias("totalDiscountsIncTax")]);
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("totalExTax")) && (recordSetData[dataExport.getDataMappingFieldAlias("totalExTax")] != DBNull.Value))
                            {
                                orderPurchaseRecord.totalExTax = Convert.ToDecimal(recordSetData[dataExport.getDataMappingFieldAlias("totalExTax")]);
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("totalExtraChargesExTax")) && (recordSetData[dataExport.getDataMappingFieldAlias("totalExtraChargesExTax")] != DBNull.Value))
                            {
                                orderPurchaseRecord.totalExtraChargesExTax = Convert.ToDecimal(recordSetData[dataExport.getDataMappingFieldAlias("totalExtraChargesExTax")]);
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("totalExtraChargesIncTax")) && (recordSetData[dataExport.getDataMappingFieldAlias("totalExtraChargesIncTax")] != DBNull.Value))
                            {
                                orderPurchaseRecord.totalExtraChargesIncTax = Convert.ToDecimal(recordSetData[dataExport.getDataMappingFieldAlias("totalExtraChargesIncTax")]);
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("totalFreightExTax")) && (recordSetData[dataExport.getDataMappingFieldAlias("totalFreightExTax")] != DBNull.Value))
                            {
                                orderPurchaseRecord.totalFreightExTax = Convert.ToDecimal(recordSetData[dataExport.getDataMappingFieldAlias("totalFreightExTax")]);
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("totalFreightIncTax")) && (recordSetData[dataExport.getDataMappingFieldAlias("totalFreightIncTax")] != DBNull.Value))
                            {
                                orderPurchaseRecord.totalFreightIncTax = Convert.ToDecimal(recordSetData[dataExport.getDataMappingFieldAlias("totalFreightIncTax")]);
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("totalIncTax")) && (recordSetData[dataExport.getDataMappingFieldAlias("totalIncTax")] != DBNull.Value))
                            {
                                orderPurchaseRecord.totalIncTax = Convert.ToDecimal(recordSetData[dataExport.getDataMappingFieldAlias("totalIncTax")]);
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("totalLeviesExTax")) && (recordSetData[dataExport.getDataMappingFieldAlias("totalLeviesExTax")] != DBNull.Value))
                            {
                                orderPurchaseRecord.totalLeviesExTax = Convert.ToDecimal(recordSetData[dataExport.getDataMappingFieldAlias("totalLeviesExTax")]);
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("totalLeviesIncTax")) && (recordSetData[dataExport.getDataMappingFieldAlias("totalLeviesIncTax")] != DBNull.Value))
                            {
                                orderPurchaseRecord.totalLeviesIncTax = Convert.ToDecimal(recordSetData[dataExport.getDataMappingFieldAlias("totalLeviesIncTax")]);
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("totalPaid")) && (recordSetData[dataExport.getDataMappingFieldAlias("totalPaid")] != DBNull.Value))
                            {
                                orderPurchaseRecord.totalPaid = Convert.ToDecimal(recordSetData[dataExport.getDataMappingFieldAlias("totalPaid")]);
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("totalQuantity")) && (recordSetData[dataExport.getDataMappingFieldAlias("totalQuantity")] != DBNull.Value))
                            {
                                orderPurchaseRecord.totalQuantity = Convert.ToDecimal(recordSetData[dataExport.getDataMappingFieldAlias("totalQuantity")]);
                            }
                            if ((dataExport.exportFieldMap.ContainsKey("totalTax")) && (recordSetData[dataExport.getDataMappingFieldAlias("totalTax")] != DBNull.Value))
                            {
                                orderPurchaseRecord.totalTax = Convert.ToDecimal(recordSetData[dataExport.getDataMappingFieldAlias("totalTax")]);
                            }
                            // balance is copied here, and when outstandingRecords is "true" the
                            // where clause has already limited rows to those with a positive
                            // balance.
                            if ((dataExport.exportFieldMap.ContainsKey("balance")) && (recordSetData[dataExport.getDataMappingFieldAlias("balance")] != DBNull.Value))
                            {
                                orderPurchaseRecord.balance = Convert.ToDecimal(recordSetData[dataExport.getDataMappingFieldAlias("balance")]);
                            }
                            
                            //Add the order purchase record to the list
                            orderPurchaseList.Add(orderPurchaseRecord);
                        }

                        //Add config options to return JSON
                        configReturn.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                        // Reached only after the last row has been read, so a failure on any row
                        // leaves this false and no partial list is returned.
                        resultSuccess = true;
                        // Sets a success message that includes the executed query text.
                        returnValue.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 1, sourceDataQuery, DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception sqlE)
                    {
                        // The error message includes the exception text and the full query, so the
                        // failing SQL can be seen alongside the error.
                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 4, sqlE.Message + " query: " + sourceDataQuery, DATA_SOURCE_INTERNAL_NAME);
                        // resultSuccess stays false on this path, so the final block is skipped
                        // and the result carries no records.
                        returnValue.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    // Reached after both a successful read and a failure caught just above,
                    // because the inner catch does not rethrow.
                    sqlConnection.Close();
                }
            }
            catch (Exception e)
            {
                // Replaces the initial message with the exception text; the status marks the
                // connector configuration as incorrect.
                returnValue.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 2, e.Message, DATA_SOURCE_INTERNAL_NAME);
                returnValue.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            //Process return result
            if (resultSuccess == true)
            {
                // recordType is checked again because only "ORDER_PURCHASE" creates the list; the
                // null check also covers any other path.
                if (recordType == "ORDER_PURCHASE" && (orderPurchaseList != null))
                {
                    // The array keeps the order in which the reader returned the rows, so the
                    // ORDER BY built above decides the record order.
                    returnValue.orderPurchaseRecords = orderPurchaseList.ToArray();
                    // Counts only the rows returned by this query, so with paging it is at most
                    // numberOfRecords rather than the number of all matching records.
                    returnValue.totalDataRecords = returnValue.orderPurchaseRecords.Length;
                }
                // configs, status and message are set only on success; failure paths return the
                // configs and records left empty.
                returnValue.configs = configReturn;
                returnValue.resultStatus = WebResultConstants.RESULT_SUCCESS;
                // Replaces the message set after reading with one that carries no query text.
                returnValue.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 1,"", DATA_SOURCE_INTERNAL_NAME);
            }
            // Always returns a document; failures are reported through its status and message
            // rather than through exceptions.
            return returnValue;
        }
    }
   }
