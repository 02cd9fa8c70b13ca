/*
 * Serves a customer account enquiry from a JSON web service data source, one record type per call:
 * invoices, transactions, sales orders, back orders, payments, credits or quotes. The single
 * method first builds filter fragments from its arguments and the data source's operator strings.
 * These cover key record ID lists, text searches, an outstanding balance test, a date range,
 * paging and newest-first ordering. It substitutes them into the mapping's URI, table, content and
 * headers templates. It then passes those templates, a JObject of filter values and the record
 * type's add-to-list callback to requestRecordData. Records gathered into the branch's list are
 * copied into the matching array of the returned ESDocumentCustomerAccountEnquiry, whose status
 * starts as an unknown error and is replaced on success, on a data source error, on an exception
 * or on missing query configuration.
 */
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace AdaptorGeneric1
{
	public partial class AdaptorDataSourceTypeWSJSONDataExporter
	{
		/// <summary>
		/// recordType must equal one of the seven upper-case literals exactly, since the
		/// comparisons are ordinal and case-sensitive. pageNumber and numberOfRecords drive offset
		/// paging. beginDate and endDate go to the date clause helpers as longs and are also
		/// substituted as their decimal text. keyRecordIDs is a comma-separated list of URL-encoded
		/// IDs.
		/// </summary>
		public static ESDocumentCustomerAccountEnquiry getCustomerAccountEnquiryRecords ( AdaptorGeneric1 adaptor , AdaptorDataMapping dataExport , string keyCustomerAccountID , string recordType , long beginDate , long endDate , int pageNumber , int numberOfRecords , string outstandingRecords , string searchString , string keyRecordIDs , string searchType , string dataSourceSessionID )
		{
			// The result starts as an error: if no branch reaches success or sets its own error,
			// this unknown-error status and the code 5 message are returned. That happens, for
			// example, when recordType is any value outside the seven handled below.
			ESDocumentCustomerAccountEnquiry exportResult = new ESDocumentCustomerAccountEnquiry ( WebResultConstants.RESULT_ERROR_UNKNOWN , Adaptor.setDataExportMessage ( adaptor.CONNECTOR_INTERNAL_NAME , adaptor.CONNECTOR_EXTERNAL_NAME , "Customer Account Enquiry" , 5 , "" ) , null );
			// dataMap and dataExport are the same object. The code reads templates through dataMap
			// and field mappings through dataExport, so either name can be used.
			AdaptorDataMapping dataMap = dataExport;

			// Only the list for the requested record type is ever created; the others stay null.
			// The final copy step checks both recordType and non-null, so an untouched list is
			// never converted.
			List<ESDRecordCustomerAccountEnquiryQuote> quoteRecords = null;
			List<ESDRecordCustomerAccountEnquiryInvoice> invoiceRecords = null;
			List<ESDRecordCustomerAccountEnquiryPayment> paymentRecords = null;
			List<ESDRecordCustomerAccountEnquiryCredit> creditRecords = null;
			List<ESDRecordCustomerAccountEnquiryBackOrder> backOrderRecords = null;
			List<ESDRecordCustomerAccountEnquiryOrderSale> orderSaleRecords = null;
			List<ESDRecordCustomerAccountEnquiryTransaction> transRecords = null;

			// Receives a single "dataFields" entry on success. Only one branch runs per call, so
			// the Add below never meets a duplicate key.
			Dictionary<string, string> configs = new Dictionary<string, string> ();
			// Set only after requestRecordData reports RESULT_SUCCESS. It gates the cleanup call
			// and the copy of records into the result, so a failed request leaves every records
			// array unassigned.
			bool dataExportFilesCreated = false;

			// An empty builtDataQuery is treated like a missing mapping and sends control to the
			// incorrect-configuration result without contacting the data source.
			if ( dataMap != null && dataMap.builtDataQuery.Length > 0 )
			{
				try
				{
					// The cast throws InvalidCastException when the mapping's data source is of
					// another kind. The catch below turns that into a data source processing error
					// carrying the exception message.
					AdaptorDataSourceWSJSON dataSource = (AdaptorDataSourceWSJSON)dataExport.adaptorDataSource;

					// This object goes with the request to requestRecordData and is also the value
					// source for the requestFilterClause mappings. Numeric arguments are stored as
					// JSON numbers and string arguments as JSON strings.
					JObject requestFilterValues = new JObject ();
					requestFilterValues.Add ( "keyCustomerAccountID" , keyCustomerAccountID );
					requestFilterValues.Add ( "recordType" , recordType );
					requestFilterValues.Add ( "beginDate" , beginDate );
					requestFilterValues.Add ( "endDate" , endDate );
					// numberOfRecords is stored but pageNumber is not, so anything reading this
					// object sees the page size without the page.
					requestFilterValues.Add ( "numberOfRecords" , numberOfRecords );

					requestFilterValues.Add ( "outstandingRecords" , outstandingRecords );
					requestFilterValues.Add ( "searchString" , searchString );
					requestFilterValues.Add ( "keyRecordIDs" , keyRecordIDs );
					requestFilterValues.Add ( "searchType" , searchType );

					// The session ID is carried here and is also passed as its own argument to
					// requestRecordData.
					requestFilterValues.Add ( "dataSourceSessionID" , dataSourceSessionID );

					// All six flags start false; a flag is switched only by the branch whose
					// clause applies. Each is set to whether dataSourceFilterRecordsAfterRetrieval
					// equals "Y", so under any other setting a flag stays false even when its URL
					// clause is added.
					requestFilterValues [ "filterRecordsByInvoiceID" ] = false;
					requestFilterValues [ "filterRecordsByDate" ] = false;
					requestFilterValues [ "filterRecordsByKeyRecordID" ] = false;
					requestFilterValues [ "filterRecordsByReferenceNumber" ] = false;
					requestFilterValues [ "filterRecordsByOrderNumber" ] = false;
					requestFilterValues [ "filterRecordsByBalance" ] = false;

					// Empty by default. A branch replaces it with the decoded key IDs only when
					// keyRecordIDs is non-blank and that record type's key field is mapped.
					requestFilterValues [ "allowedKeyRecordIDs" ] = new JArray ();

					// Five fixed slots correspond to the mapping fields requestFilterClause1 to
					// requestFilterClause5. A slot without a mapping stays null, and
					// String.Replace with a null replacement later deletes its
					// {requestFilterClauseN} token.
					string[] requestFilterClauses = new string[5];
					for ( int i = 1; i <= requestFilterClauses.Length; i++ )
					{
						// The clauses are evaluated here, before any branch changes the filter
						// flags or allowedKeyRecordIDs. They therefore see every flag false and an
						// empty allowed list, not the values the request finally carries.
						if ( dataMap.allFieldsMap.ContainsKey ( "requestFilterClause" + i ) )
						{
							requestFilterClauses[ i - 1 ] = UtilsDataParserWebServiceJSON.getRecordFieldValueString ( dataMap.getMappingAllSourceField ( "requestFilterClause" + i ) , requestFilterValues , i );
						}
					}

					// Each record type has its own near-identical branch. A change to quoting,
					// paging or template substitution usually has to be repeated in all seven.
					if ( recordType == "INVOICE" )
					{
						// Collects extra conditions, each led by the data source's AND operator.
						// That lets it be appended directly after the date clause in both where
						// tokens, or stand alone when there is no date clause.
						string whereInvoiceOverrideClause = "";

						invoiceRecords = new List<ESDRecordCustomerAccountEnquiryInvoice> ();
						List<string> allowedKeyRecords = new List<string> ();

						// The key ID filter needs both a non-blank keyRecordIDs and a keyInvoiceID
						// mapping. If either is missing, allowedKeyRecordIDs stays empty and no IN
						// clause is built.
						if ( !String.IsNullOrWhiteSpace ( keyRecordIDs ) && dataExport.exportFieldMap.ContainsKey ( "keyInvoiceID" ) )
						{
							requestFilterValues [ "filterRecordsByKeyRecordID" ] = ( dataSource.dataSourceFilterRecordsAfterRetrieval == "Y" );

							List<string> invoiceKeyRecordIDs = new List<string> ();

							// Splitting happens before URL decoding, so an encoded comma stays
							// inside one ID. For example "A%2CB,,C" yields "A%2CB" and "C", the
							// empty entry being dropped, and these decode to "A,B" and "C".
							string[] keyRecordIDList = keyRecordIDs.Split ( new char[] { ',' } , StringSplitOptions.RemoveEmptyEntries );
							foreach ( string invoiceID in keyRecordIDList )
							{
								// allowedKeyRecords holds the decoded IDs without quoting; the
								// next line builds the quoted form that is used only inside the
								// URL clause.
								allowedKeyRecords.Add ( HttpUtility.UrlDecode ( invoiceID ) );

								// Any encloser inside the ID is replaced by the escaper before the
								// ID is wrapped. With an encloser of ' and an escaper of \', the
								// ID AB'C becomes 'AB\'C'.
								string invoiceQuotedID = dataSource.dataSourceURLValueEncloser + HttpUtility.UrlDecode ( invoiceID ).Replace ( dataSource.dataSourceURLValueEncloser , dataSource.dataSourceURLValueEscaper ) + dataSource.dataSourceURLValueEncloser;
								invoiceKeyRecordIDs.Add ( invoiceQuotedID );
							}

							// True whenever at least one non-empty entry survives the split. A
							// keyRecordIDs made only of commas, such as ",,", leaves the list
							// empty and adds no IN clause, although the key ID flag has already
							// been set above.
							if ( invoiceKeyRecordIDs.Count > 0 )
							{
								// The exact text depends entirely on the data source's operator
								// settings. With operators " AND ", " IN (", "," and ")" and a
								// mapped field inv_key, two IDs give " AND inv_key IN ('A','B')".
								whereInvoiceOverrideClause = whereInvoiceOverrideClause + dataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField ( "keyInvoiceID" ) + dataSource.dataSourceURLInListOperator + string.Join ( dataSource.dataSourceURLSeparatorListOperator , invoiceKeyRecordIDs ) + dataSource.dataSourceURLClosingListOperator;
							}

							// Replaces the empty default with the decoded IDs. A client-side key
							// check therefore compares against unquoted, unescaped values.
							requestFilterValues [ "allowedKeyRecordIDs" ] = JArray.FromObject ( allowedKeyRecords );
						}
						// A non-blank searchType takes precedence over the plain invoice number
						// search. If it is set but matches none of the three names, or the needed
						// fields are unmapped, no search clause is added and searchString plays no
						// part in filtering.
						if ( !String.IsNullOrWhiteSpace ( searchType ) )
						{
							// Lower-casing makes the name match case-insensitive, so
							// "ReferenceRecordID" also works. This option searches the mapped
							// invoiceID field and sets the filterRecordsByInvoiceID flag.
							if ( searchType.ToLower () == "referencerecordid" && dataExport.exportFieldMap.ContainsKey ( "invoiceID" ) )
							{
								requestFilterValues [ "filterRecordsByInvoiceID" ] = ( dataSource.dataSourceFilterRecordsAfterRetrieval == "Y" );

								// Builds a contains-style match: the escaped search text sits
								// between two wildcard operators inside enclosers. A blank
								// searchString leaves only the two wildcards between the
								// enclosers.
								whereInvoiceOverrideClause = whereInvoiceOverrideClause + dataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField ( "invoiceID" ) + dataSource.dataSourceURLLikeOperator + dataSource.dataSourceURLValueEncloser + dataSource.dataSourceURLWildcardOperator + ( !String.IsNullOrWhiteSpace ( searchString ) ? searchString.Replace ( dataSource.dataSourceURLValueEncloser , dataSource.dataSourceURLValueEscaper ) : "" ) + dataSource.dataSourceURLWildcardOperator + dataSource.dataSourceURLValueEncloser;
							}
							else if ( searchType.ToLower () == "invoiceid" && dataExport.exportFieldMap.ContainsKey ( "referenceNumber" ) && dataExport.exportFieldMap.ContainsKey ( "referenceType" ) )
							{
								requestFilterValues [ "filterRecordsByReferenceNumber" ] = ( dataSource.dataSourceFilterRecordsAfterRetrieval == "Y" );

								// Searches referenceNumber and also requires referenceType to
								// equal ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_INVOICE,
								// so two conditions are appended, each led by the AND operator.
								whereInvoiceOverrideClause = whereInvoiceOverrideClause + dataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField ( "referenceNumber" ) + dataSource.dataSourceURLLikeOperator + dataSource.dataSourceURLValueEncloser + dataSource.dataSourceURLWildcardOperator + ( !String.IsNullOrWhiteSpace ( searchString ) ? searchString.Replace ( dataSource.dataSourceURLValueEncloser , dataSource.dataSourceURLValueEscaper ) : "" ) + dataSource.dataSourceURLWildcardOperator + dataSource.dataSourceURLValueEncloser + dataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField ( "referenceType" ) + dataSource.dataSourceURLEqualOperator + dataSource.dataSourceURLValueEncloser + ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_INVOICE + dataSource.dataSourceURLValueEncloser;
                            }
							else if ( searchType.ToLower () == "customerreference" && dataExport.exportFieldMap.ContainsKey ( "customerReference" ) )
							{
								// Unlike the two options above, this customer reference search
								// sets no flag in requestFilterValues.
								whereInvoiceOverrideClause = whereInvoiceOverrideClause + dataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField ( "customerReference" ) + dataSource.dataSourceURLLikeOperator + dataSource.dataSourceURLValueEncloser + dataSource.dataSourceURLWildcardOperator + ( searchString ).Replace ( dataSource.dataSourceURLValueEncloser , dataSource.dataSourceURLValueEscaper ) + dataSource.dataSourceURLWildcardOperator + dataSource.dataSourceURLValueEncloser;
							}

						}
						else if ( !String.IsNullOrWhiteSpace ( searchString ) && dataExport.exportFieldMap.ContainsKey ( "invoiceNumber" ) )
						{
							// The plain search, used when searchType is blank, matches
							// invoiceNumber and sets filterRecordsByOrderNumber. The other record
							// types set the same flag for their own number fields.
							requestFilterValues [ "filterRecordsByOrderNumber" ] = ( dataSource.dataSourceFilterRecordsAfterRetrieval == "Y" );

							whereInvoiceOverrideClause = whereInvoiceOverrideClause + dataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField ( "invoiceNumber" ) + dataSource.dataSourceURLLikeOperator + dataSource.dataSourceURLValueEncloser + dataSource.dataSourceURLWildcardOperator + ( searchString ).Replace ( dataSource.dataSourceURLValueEncloser , dataSource.dataSourceURLValueEscaper ) + dataSource.dataSourceURLWildcardOperator + dataSource.dataSourceURLValueEncloser;
						}

						// Applies only when outstandingRecords is "true" in any letter case and a
						// balance field is mapped. It appends a strictly greater-than test against
						// the literal 0, followed by a space.
						if ( !String.IsNullOrWhiteSpace ( outstandingRecords ) && outstandingRecords.ToUpper () == "TRUE" && !String.IsNullOrWhiteSpace ( outstandingRecords ) && dataExport.exportFieldMap.ContainsKey ( "balance" ) )
						{
							requestFilterValues [ "filterRecordsByBalance" ] = ( dataSource.dataSourceFilterRecordsAfterRetrieval == "Y" );

							whereInvoiceOverrideClause = whereInvoiceOverrideClause + dataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField ( "balance" ) + dataSource.dataSourceURLGreaterThanOperator + "0 ";
						}

						// The two variables hold two forms of the same date range, and each
						// template picks one through its token. Both forms get the same additional
						// clause appended.
						string whereClause = "";
						string whereClauseDateStringMatching = "";

						if ( dataExport.exportFieldMap.ContainsKey ( "invoiceDate" ) )
						{
							// When invoiceDate is unmapped, both forms stay empty and no date flag
							// is set, so the where tokens carry only the additional conditions.
							// Each helper result gets a trailing space. Only the string-matching
							// form receives the data source's date format.
							whereClause = setRecordDateClause ( beginDate , endDate , dataExport.getDataMappingSourceField ( "invoiceDate" ) , dataSource.dataSourceURLAndOperator , dataSource.dataSourceURLLessThanEqualOperator , dataSource.dataSourceURLGreaterThanEqualOperator ) + " ";
							whereClauseDateStringMatching = setRecordDateStringClause ( beginDate , endDate , dataExport.getDataMappingSourceField ( "invoiceDate" ) , dataSource.dataSourceURLDateFormat , dataSource.dataSourceURLAndOperator , dataSource.dataSourceURLLessThanEqualOperator , dataSource.dataSourceURLGreaterThanEqualOperator ) + " ";

							requestFilterValues [ "filterRecordsByDate" ] = ( dataSource.dataSourceFilterRecordsAfterRetrieval == "Y" );
						}

						// limitClause stays empty when numberOfRecords is zero or negative, and
						// limitOffset then stays 0. A template's {limitOffsetClause} still becomes
						// "0" in that case.
						string limitClause = "";
						int limitOffset = 0;
						if ( numberOfRecords > 0 )
						{
							if ( pageNumber > 1 )
							{
								// Pages start at 1. With numberOfRecords 25, page 1 gives offset 0
								// and page 3 gives (3 - 1) * 25 = 50; page 0 or a negative page
								// also gives 0. This is int arithmetic, so in the default
								// unchecked context a very large product wraps instead of
								// throwing.
								limitOffset = ( pageNumber - 1 ) * numberOfRecords;
							}

							// The limit is just the page size as text, for example "25". Templates
							// combine it with {limitOffsetClause} themselves.
							limitClause = numberOfRecords.ToString ();
						}

						// Gives newest-first ordering on the mapped date field. With no
						// invoiceDate mapping, {orderByClause} becomes an empty string.
						string orderByClause = "";
						if ( dataExport.exportFieldMap.ContainsKey ( "invoiceDate" ) )
						{
							orderByClause = dataExport.getDataMappingSourceField ( "invoiceDate" ) + dataSource.dataSourceURLOrderDescendingValue;
						}

						List<JToken> invoices = new List<JToken> ();

						// These are local copies of the mapping's templates. dataMap keeps its
						// tokenised text, so the next call starts from the same templates.
						string dataResult = dataMap.sourceResult;
						string dataURILocation = dataMap.sourceURILocation;
						string dataTable = dataMap.sourceTable;
						string dataContent = dataMap.sourceContent;
						string dataHeaders = dataMap.sourceHeaders;

						// The array only supplies the starting text. Results are written back to
						// the named locals by the switch, because assigning to s changes neither
						// the array nor the locals. dataResult is left out and only receives the
						// requestFilterClause substitutions below.
						string[] dataSources = { dataURILocation, dataTable, dataContent, dataHeaders };
						for ( int i = 0; i < dataSources.Length; i++ )
						{
							string s = dataSources[ i ];
							// Each token ends in a brace, so "{whereClause}" never matches inside
							// "{whereClauseDateStringMatching}", and "{keyCustomerAccountID}"
							// never matches inside "{keyCustomerAccountIDRaw}". The account ID is
							// URL-encoded for the plain token and inserted verbatim for the Raw
							// one. Null search arguments become empty text.
							s = s.Replace ( "{keyCustomerAccountID}" , HttpUtility.UrlEncode ( keyCustomerAccountID ) )
							 .Replace ( "{keyCustomerAccountIDRaw}" , keyCustomerAccountID )
							 .Replace ( "{recordType}" , recordType )
							 .Replace ( "{numberOfRecords}" , numberOfRecords.ToString () )
							 .Replace ( "{orderByClause}" , orderByClause )
							 .Replace ( "{limitClause}" , limitClause )
							 .Replace ( "{limitOffsetClause}" , limitOffset.ToString () )
							 .Replace ( "{whereClause}" , whereClause + whereInvoiceOverrideClause )
							 .Replace ( "{whereClauseDateStringMatching}" , whereClauseDateStringMatching + whereInvoiceOverrideClause )
							 .Replace ( "{beginDate}" , beginDate.ToString () )
							 .Replace ( "{endDate}" , endDate.ToString () )
							 .Replace ( "{outstandingRecords}" , outstandingRecords.ToString () )
							 .Replace ( "{searchString}" , searchString != null ? searchString.ToString () : "" )
							 .Replace ( "{keyRecordIDs}" , keyRecordIDs != null ? keyRecordIDs.ToString () : "" )
							 .Replace ( "{searchType}" , searchType != null ? searchType.ToString () : "" );

							// The case indexes must follow the order of the array initialiser: 0
							// URI, 1 table, 2 content, 3 headers. Reordering one without the other
							// would put text into the wrong template.
							switch ( i )
							{
								case 0:
								dataURILocation = s;
								break;
								case 1:
								dataTable = s;
								break;
								case 2:
								dataContent = s;
								break;
								case 3:
								dataHeaders = s;
								break;
							}
						}

						// Runs after the general tokens, so text produced by a requestFilterClause
						// mapping is inserted as it is. Any brace tokens inside that text are not
						// substituted again.
						for ( int i = 1; i <= requestFilterClauses.Length; i++ )
						{
							dataURILocation = dataURILocation.Replace ( "{requestFilterClause" + i + "}" , requestFilterClauses[ i - 1 ] );
							dataTable = dataTable.Replace ( "{requestFilterClause" + i + "}" , requestFilterClauses[ i - 1 ] );
							dataContent = dataContent.Replace ( "{requestFilterClause" + i + "}" , requestFilterClauses[ i - 1 ] );
							dataHeaders = dataHeaders.Replace ( "{requestFilterClause" + i + "}" , requestFilterClauses[ i - 1 ] );
							dataResult = dataResult.Replace ( "{requestFilterClause" + i + "}" , requestFilterClauses[ i - 1 ] );
						}

						// The branch's empty list and its matching add-record callback go to
						// requestRecordData along with the finished templates and filter values.
						// Whatever the list holds afterwards becomes the invoiceRecords array. The
						// returned document is read only for its status and message.
						ESDocument stockDataResult = requestRecordData<ESDRecordCustomerAccountEnquiryInvoice> ( addCustomerAccountEnquiryInvoiceRecordToList , invoiceRecords , null , adaptor , dataMap , "Customer Account Enquiry" , requestFilterValues , dataSourceSessionID , dataURILocation , dataTable , dataContent , dataHeaders , dataResult );
						// Success is judged solely by resultStatus equalling RESULT_SUCCESS; every
						// other value counts as failure.
						if ( stockDataResult.resultStatus == WebResultConstants.RESULT_SUCCESS )
						{
							// The column list is generated from the mapping's export field map and
							// stored once under "dataFields".
							configs.Add ( "dataFields" , generateColumnList ( dataMap.exportFieldMap ) );
							dataExportFilesCreated = true;
						}
						else
						{
							// On failure the data source's status and message are copied over and
							// dataExportFilesCreated stays false. The method then returns that
							// error with no records.
							exportResult.resultStatus = stockDataResult.resultStatus;
							exportResult.message = stockDataResult.message;
						}
					}
					else if ( recordType == "TRANSACTION" )
					{
						// Transactions support key IDs, a plain number search and a date range.
						// They have no searchType options and no outstanding-balance filter.
						string whereAdditionalClause = "";

						transRecords = new List<ESDRecordCustomerAccountEnquiryTransaction> ();
						List<string> allowedKeyRecords = new List<string> ();

						// Uses the keyTransactionID mapping; decoding, quoting and the IN clause
						// follow the invoice branch step for step.
						if ( !String.IsNullOrWhiteSpace ( keyRecordIDs ) && dataExport.exportFieldMap.ContainsKey ( "keyTransactionID" ) )
						{
							requestFilterValues [ "filterRecordsByKeyRecordID" ] = ( dataSource.dataSourceFilterRecordsAfterRetrieval == "Y" );

							List<string> transactionKeyRecordIDs = new List<string> ();

							string[] keyRecordIDList = keyRecordIDs.Split ( new char[] { ',' } , StringSplitOptions.RemoveEmptyEntries );
							foreach ( string transactionID in keyRecordIDList )
							{
								allowedKeyRecords.Add ( HttpUtility.UrlDecode ( transactionID ) );

								string transactionQuotedID = dataSource.dataSourceURLValueEncloser + HttpUtility.UrlDecode ( transactionID ).Replace ( dataSource.dataSourceURLValueEncloser , dataSource.dataSourceURLValueEscaper ) + dataSource.dataSourceURLValueEncloser;
								transactionKeyRecordIDs.Add ( transactionQuotedID );
							}

							if ( transactionKeyRecordIDs.Count > 0 )
							{
								// The IN clause is led by the mapped keyTransactionID source
								// field. With the same example operators as before, a single ID T1
								// gives " AND trn_key IN ('T1')".
								whereAdditionalClause = whereAdditionalClause + dataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField ( "keyTransactionID" ) + dataSource.dataSourceURLInListOperator + string.Join ( dataSource.dataSourceURLSeparatorListOperator , transactionKeyRecordIDs ) + dataSource.dataSourceURLClosingListOperator;
							}

							requestFilterValues [ "allowedKeyRecordIDs" ] = JArray.FromObject ( allowedKeyRecords );
						}
						// Because this branch has no searchType choice, any non-blank searchString
						// matches transactionNumber, whatever searchType holds.
						if ( !String.IsNullOrWhiteSpace ( searchString ) && dataExport.exportFieldMap.ContainsKey ( "transactionNumber" ) )
						{
							requestFilterValues [ "filterRecordsByOrderNumber" ] = ( dataSource.dataSourceFilterRecordsAfterRetrieval == "Y" );

							whereAdditionalClause = whereAdditionalClause + dataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField ( "transactionNumber" ) + dataSource.dataSourceURLLikeOperator + dataSource.dataSourceURLValueEncloser + dataSource.dataSourceURLWildcardOperator + ( searchString ).Replace ( dataSource.dataSourceURLValueEncloser , dataSource.dataSourceURLValueEscaper ) + dataSource.dataSourceURLWildcardOperator + dataSource.dataSourceURLValueEncloser;
						}

						string whereClause = "";
						string whereClauseDateStringMatching = "";

						// transactionDate drives both the date clauses and the descending order.
						// Without that mapping, neither is emitted.
						if ( dataExport.exportFieldMap.ContainsKey ( "transactionDate" ) )
						{
							whereClause = setRecordDateClause ( beginDate , endDate , dataExport.getDataMappingSourceField ( "transactionDate" ) , dataSource.dataSourceURLAndOperator , dataSource.dataSourceURLLessThanEqualOperator , dataSource.dataSourceURLGreaterThanEqualOperator ) + " ";
							whereClauseDateStringMatching = setRecordDateStringClause ( beginDate , endDate , dataExport.getDataMappingSourceField ( "transactionDate" ) , dataSource.dataSourceURLDateFormat , dataSource.dataSourceURLAndOperator , dataSource.dataSourceURLLessThanEqualOperator , dataSource.dataSourceURLGreaterThanEqualOperator ) + " ";

							requestFilterValues [ "filterRecordsByDate" ] = ( dataSource.dataSourceFilterRecordsAfterRetrieval == "Y" );
						}
						 
						string limitClause = "";
						int limitOffset = 0;
						if ( numberOfRecords > 0 )
						{
							if ( pageNumber > 1 )
							{
								// The same offset rule applies: numberOfRecords 10 on page 2 gives
								// offset 10 and limit "10".
								limitOffset = ( pageNumber - 1 ) * numberOfRecords;
							}

							limitClause = numberOfRecords.ToString ();
						}

						string orderByClause = "";
						if ( dataExport.exportFieldMap.ContainsKey ( "transactionDate" ) )
						{
							orderByClause = dataExport.getDataMappingSourceField ( "transactionDate" ) + dataSource.dataSourceURLOrderDescendingValue;
						}

						string dataResult = dataMap.sourceResult;
						string dataURILocation = dataMap.sourceURILocation;
						string dataTable = dataMap.sourceTable;
						string dataContent = dataMap.sourceContent;
						string dataHeaders = dataMap.sourceHeaders;

						string[] dataSources = { dataURILocation, dataTable, dataContent, dataHeaders };
						for ( int i = 0; i < dataSources.Length; i++ )
						{
							string s = dataSources[ i ];
							// The tokens match the invoice chain in a different order. That is
							// harmless because no token name appears inside another.
							s = s.Replace ( "{keyCustomerAccountID}" , HttpUtility.UrlEncode ( keyCustomerAccountID ) )
							 .Replace ( "{keyCustomerAccountIDRaw}" , keyCustomerAccountID )
							 .Replace ( "{recordType}" , recordType )
							 .Replace ( "{numberOfRecords}" , numberOfRecords.ToString () )
							 .Replace ( "{orderByClause}" , orderByClause )
							 .Replace ( "{whereClause}" , whereClause + whereAdditionalClause )
							 .Replace ( "{whereClauseDateStringMatching}" , whereClauseDateStringMatching + whereAdditionalClause )
							 .Replace ( "{limitClause}" , limitClause )
							 .Replace ( "{limitOffsetClause}" , limitOffset.ToString () )
							 .Replace ( "{beginDate}" , beginDate.ToString () )
							 .Replace ( "{endDate}" , endDate.ToString () )
							 .Replace ( "{outstandingRecords}" , outstandingRecords.ToString () )
							 .Replace ( "{searchString}" , searchString != null ? searchString.ToString () : "" )
							 .Replace ( "{keyRecordIDs}" , keyRecordIDs != null ? keyRecordIDs.ToString () : "" )
							 .Replace ( "{searchType}" , searchType != null ? searchType.ToString () : "" );

							switch ( i )
							{
								case 0:
								dataURILocation = s;
								break;
								case 1:
								dataTable = s;
								break;
								case 2:
								dataContent = s;
								break;
								case 3:
								dataHeaders = s;
								break;
							}
						}

						for ( int i = 1; i <= requestFilterClauses.Length; i++ )
						{
							dataURILocation = dataURILocation.Replace ( "{requestFilterClause" + i + "}" , requestFilterClauses[ i - 1 ] );
							dataTable = dataTable.Replace ( "{requestFilterClause" + i + "}" , requestFilterClauses[ i - 1 ] );
							dataContent = dataContent.Replace ( "{requestFilterClause" + i + "}" , requestFilterClauses[ i - 1 ] );
							dataHeaders = dataHeaders.Replace ( "{requestFilterClause" + i + "}" , requestFilterClauses[ i - 1 ] );
							dataResult = dataResult.Replace ( "{requestFilterClause" + i + "}" , requestFilterClauses[ i - 1 ] );
						}

						// Transactions are gathered through
						// addCustomerAccountEnquiryTransactionRecordToList into transRecords,
						// which later fills transactionRecords.
						ESDocument stockDataResult = requestRecordData<ESDRecordCustomerAccountEnquiryTransaction> ( addCustomerAccountEnquiryTransactionRecordToList , transRecords , null , adaptor , dataMap , "Customer Account Enquiry" , requestFilterValues , dataSourceSessionID , dataURILocation , dataTable , dataContent , dataHeaders , dataResult );
						if ( stockDataResult.resultStatus == WebResultConstants.RESULT_SUCCESS )
						{
							configs.Add ( "dataFields" , generateColumnList ( dataMap.exportFieldMap ) );
							dataExportFilesCreated = true;
						}
						else
						{
							exportResult.resultStatus = stockDataResult.resultStatus;
							exportResult.message = stockDataResult.message;
						}
					}
					else if ( recordType == "ORDER_SALE" )
					{
						// Sales orders match key IDs through keyOrderSaleID and offer two
						// searchType options, with orderNumber as the plain search field and
						// orderDate for dates and ordering.
						string whereOrderSaleClause = "";

						orderSaleRecords = new List<ESDRecordCustomerAccountEnquiryOrderSale> ();
						List<string> allowedKeyRecords = new List<string> ();

						if ( !String.IsNullOrWhiteSpace ( keyRecordIDs ) && dataExport.exportFieldMap.ContainsKey ( "keyOrderSaleID" ) )
						{
							requestFilterValues [ "filterRecordsByKeyRecordID" ] = ( dataSource.dataSourceFilterRecordsAfterRetrieval == "Y" );

							List<string> orderSaleKeyRecordIDs = new List<string> ();

							// UrlDecode also turns '+' into a space, so "SO+2,SO%2B3" yields the
							// IDs "SO 2" and "SO+3".
							string[] keyRecordIDList = keyRecordIDs.Split ( new char[] { ',' } , StringSplitOptions.RemoveEmptyEntries );
							foreach ( string orderID in keyRecordIDList )
							{
								allowedKeyRecords.Add ( HttpUtility.UrlDecode ( orderID ) );

								string orderQuotedID = dataSource.dataSourceURLValueEncloser + HttpUtility.UrlDecode ( orderID ).Replace ( dataSource.dataSourceURLValueEncloser , dataSource.dataSourceURLValueEscaper ) + dataSource.dataSourceURLValueEncloser;
								orderSaleKeyRecordIDs.Add ( orderQuotedID );
							}

							if ( orderSaleKeyRecordIDs.Count > 0 )
							{
								whereOrderSaleClause = whereOrderSaleClause + dataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField ( "keyOrderSaleID" ) + dataSource.dataSourceURLInListOperator + string.Join ( dataSource.dataSourceURLSeparatorListOperator , orderSaleKeyRecordIDs ) + dataSource.dataSourceURLClosingListOperator;
							}

							requestFilterValues [ "allowedKeyRecordIDs" ] = JArray.FromObject ( allowedKeyRecords );
						}
						if ( !String.IsNullOrWhiteSpace ( searchType ) )
						{
							// Here referencerecordid searches the mapped orderID field, yet it
							// still sets the filterRecordsByInvoiceID flag.
							if ( searchType.ToLower () == "referencerecordid" && dataExport.exportFieldMap.ContainsKey ( "orderID" ) )
							{
								requestFilterValues [ "filterRecordsByInvoiceID" ] = ( dataSource.dataSourceFilterRecordsAfterRetrieval == "Y" );

								whereOrderSaleClause = whereOrderSaleClause + dataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField ( "orderID" ) + dataSource.dataSourceURLLikeOperator + dataSource.dataSourceURLValueEncloser + dataSource.dataSourceURLWildcardOperator + ( !String.IsNullOrWhiteSpace ( searchString ) ? searchString.Replace ( dataSource.dataSourceURLValueEncloser , dataSource.dataSourceURLValueEscaper ) : "" ) + dataSource.dataSourceURLWildcardOperator + dataSource.dataSourceURLValueEncloser;
							}
							else if ( searchType.ToLower () == "invoiceid" && dataExport.exportFieldMap.ContainsKey ( "referenceNumber" ) && dataExport.exportFieldMap.ContainsKey ( "referenceType" ) )
							{
								requestFilterValues [ "filterRecordsByReferenceNumber" ] = ( dataSource.dataSourceFilterRecordsAfterRetrieval == "Y" );

								// The invoiceid option on orders also compares referenceType with
								// RECORD_LINE_TYPE_INVOICE, so only rows whose mapped
								// referenceType equals that constant qualify.
								whereOrderSaleClause = whereOrderSaleClause + dataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField ( "referenceNumber" ) + dataSource.dataSourceURLLikeOperator + dataSource.dataSourceURLValueEncloser + dataSource.dataSourceURLWildcardOperator + ( !String.IsNullOrWhiteSpace ( searchString ) ? searchString.Replace ( dataSource.dataSourceURLValueEncloser , dataSource.dataSourceURLValueEscaper ) : "" ) + dataSource.dataSourceURLWildcardOperator + dataSource.dataSourceURLValueEncloser + dataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField ( "referenceType" ) + dataSource.dataSourceURLEqualOperator + dataSource.dataSourceURLValueEncloser + ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_INVOICE + dataSource.dataSourceURLValueEncloser;
							}
						}
						else if ( !String.IsNullOrWhiteSpace ( searchString ) && dataExport.exportFieldMap.ContainsKey ( "orderNumber" ) )
						{
							// Reached only when searchType is blank; filterRecordsByOrderNumber
							// marks the orderNumber match.
							requestFilterValues [ "filterRecordsByOrderNumber" ] = ( dataSource.dataSourceFilterRecordsAfterRetrieval == "Y" );

							whereOrderSaleClause = whereOrderSaleClause + dataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField ( "orderNumber" ) + dataSource.dataSourceURLLikeOperator + dataSource.dataSourceURLValueEncloser + dataSource.dataSourceURLWildcardOperator + ( searchString ).Replace ( dataSource.dataSourceURLValueEncloser , dataSource.dataSourceURLValueEscaper ) + dataSource.dataSourceURLWildcardOperator + dataSource.dataSourceURLValueEncloser;
						}

						string whereClause = "";
						string whereClauseDateStringMatching = "";

						// Both date forms and the ordering below use orderDate, and each is
						// emitted only when that field is mapped.
						if ( dataExport.exportFieldMap.ContainsKey ( "orderDate" ) )
						{
							whereClause = setRecordDateClause ( beginDate , endDate , dataExport.getDataMappingSourceField ( "orderDate" ) , dataSource.dataSourceURLAndOperator , dataSource.dataSourceURLLessThanEqualOperator , dataSource.dataSourceURLGreaterThanEqualOperator ) + " ";
							whereClauseDateStringMatching = setRecordDateStringClause ( beginDate , endDate , dataExport.getDataMappingSourceField ( "orderDate" ) , dataSource.dataSourceURLDateFormat , dataSource.dataSourceURLAndOperator , dataSource.dataSourceURLLessThanEqualOperator , dataSource.dataSourceURLGreaterThanEqualOperator ) + " ";

							requestFilterValues [ "filterRecordsByDate" ] = ( dataSource.dataSourceFilterRecordsAfterRetrieval == "Y" );
						}

						string limitClause = "";
						int limitOffset = 0;
						if ( numberOfRecords > 0 )
						{
							if ( pageNumber > 1 )
							{
								limitOffset = ( pageNumber - 1 ) * numberOfRecords;
							}

							limitClause = numberOfRecords.ToString ();
						}

						string orderByClause = "";
						if ( dataExport.exportFieldMap.ContainsKey ( "orderDate" ) )
						{
							orderByClause = dataExport.getDataMappingSourceField ( "orderDate" ) + dataSource.dataSourceURLOrderDescendingValue;
						}

						string dataResult = dataMap.sourceResult;
						string dataURILocation = dataMap.sourceURILocation;
						string dataTable = dataMap.sourceTable;
						string dataContent = dataMap.sourceContent;
						string dataHeaders = dataMap.sourceHeaders;

						string[] dataSources = { dataURILocation, dataTable, dataContent, dataHeaders };
						for ( int i = 0; i < dataSources.Length; i++ )
						{
							string s = dataSources[ i ];
							s = s.Replace ( "{keyCustomerAccountID}" , HttpUtility.UrlEncode ( keyCustomerAccountID ) )
							 .Replace ( "{keyCustomerAccountIDRaw}" , keyCustomerAccountID )
							 .Replace ( "{recordType}" , recordType )
							 .Replace ( "{orderByClause}" , orderByClause )
							 .Replace ( "{whereClause}" , whereClause + whereOrderSaleClause )
							 .Replace ( "{whereClauseDateStringMatching}" , whereClauseDateStringMatching + whereOrderSaleClause )
							 .Replace ( "{limitClause}" , limitClause )
							 .Replace ( "{limitOffsetClause}" , limitOffset.ToString () )
							 .Replace ( "{beginDate}" , beginDate.ToString () )
							 .Replace ( "{endDate}" , endDate.ToString () )
							 .Replace ( "{outstandingRecords}" , outstandingRecords.ToString () )
							 .Replace ( "{searchString}" , searchString != null ? searchString.ToString () : "" )
							 .Replace ( "{keyRecordIDs}" , keyRecordIDs != null ? keyRecordIDs.ToString () : "" )
							 .Replace ( "{searchType}" , searchType != null ? searchType.ToString () : "" );

							switch ( i )
							{
								case 0:
								dataURILocation = s;
								break;
								case 1:
								dataTable = s;
								break;
								case 2:
								dataContent = s;
								break;
								case 3:
								dataHeaders = s;
								break;
							}
						}

						for ( int i = 1; i <= requestFilterClauses.Length; i++ )
						{
							dataURILocation = dataURILocation.Replace ( "{requestFilterClause" + i + "}" , requestFilterClauses[ i - 1 ] );
							dataTable = dataTable.Replace ( "{requestFilterClause" + i + "}" , requestFilterClauses[ i - 1 ] );
							dataContent = dataContent.Replace ( "{requestFilterClause" + i + "}" , requestFilterClauses[ i - 1 ] );
							dataHeaders = dataHeaders.Replace ( "{requestFilterClause" + i + "}" , requestFilterClauses[ i - 1 ] );
							dataResult = dataResult.Replace ( "{requestFilterClause" + i + "}" , requestFilterClauses[ i - 1 ] );
						}

						// Sales orders are gathered through
						// addCustomerAccountEnquiryOrderSaleRecordToList into orderSaleRecords,
						// which later fills orderSaleRecords on the result.
						ESDocument stockDataResult = requestRecordData<ESDRecordCustomerAccountEnquiryOrderSale> ( addCustomerAccountEnquiryOrderSaleRecordToList , orderSaleRecords , null , adaptor , dataMap , "Customer Account Enquiry" , requestFilterValues , dataSourceSessionID , dataURILocation , dataTable , dataContent , dataHeaders , dataResult );
						if ( stockDataResult.resultStatus == WebResultConstants.RESULT_SUCCESS )
						{
							configs.Add ( "dataFields" , generateColumnList ( dataMap.exportFieldMap ) );
							dataExportFilesCreated = true;
						}
						else
						{
							exportResult.resultStatus = stockDataResult.resultStatus;
							exportResult.message = stockDataResult.message;
						}
					}
					else if ( recordType == "BACKORDER" )
					{
						// Back orders follow the order branch. Their key field is keyBackOrderID,
						// referencerecordid searches invoiceID, and the plain search and dates use
						// backOrderNumber and backOrderDate.
						string whereBackOrderClause = "";

						backOrderRecords = new List<ESDRecordCustomerAccountEnquiryBackOrder> ();
						List<string> allowedKeyRecords = new List<string> ();

						if ( !String.IsNullOrWhiteSpace ( keyRecordIDs ) && dataExport.exportFieldMap.ContainsKey ( "keyBackOrderID" ) )
						{
							requestFilterValues [ "filterRecordsByKeyRecordID" ] = ( dataSource.dataSourceFilterRecordsAfterRetrieval == "Y" );

							List<string> backOrderKeyRecordIDs = new List<string> ();

							string[] keyRecordIDList = keyRecordIDs.Split ( new char[] { ',' } , StringSplitOptions.RemoveEmptyEntries );
							foreach ( string backOrderID in keyRecordIDList )
							{
								allowedKeyRecords.Add ( HttpUtility.UrlDecode ( backOrderID ) );

								string backOrderQuotedID = dataSource.dataSourceURLValueEncloser + HttpUtility.UrlDecode ( backOrderID ).Replace ( dataSource.dataSourceURLValueEncloser , dataSource.dataSourceURLValueEscaper ) + dataSource.dataSourceURLValueEncloser;
								backOrderKeyRecordIDs.Add ( backOrderQuotedID );
							}

							if ( backOrderKeyRecordIDs.Count > 0 )
							{
								whereBackOrderClause = whereBackOrderClause + dataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField ( "keyBackOrderID" ) + dataSource.dataSourceURLInListOperator + string.Join ( dataSource.dataSourceURLSeparatorListOperator , backOrderKeyRecordIDs ) + dataSource.dataSourceURLClosingListOperator;
							}

							requestFilterValues [ "allowedKeyRecordIDs" ] = JArray.FromObject ( allowedKeyRecords );
						}
						if ( !String.IsNullOrWhiteSpace ( searchType ) )
						{
							// As in the invoice branch, referencerecordid here matches the mapped
							// invoiceID field.
							if ( searchType.ToLower () == "referencerecordid" && dataExport.exportFieldMap.ContainsKey ( "invoiceID" ) )
							{
								requestFilterValues [ "filterRecordsByInvoiceID" ] = ( dataSource.dataSourceFilterRecordsAfterRetrieval == "Y" );

								whereBackOrderClause = whereBackOrderClause + dataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField ( "invoiceID" ) + dataSource.dataSourceURLLikeOperator + dataSource.dataSourceURLValueEncloser + dataSource.dataSourceURLWildcardOperator + ( !String.IsNullOrWhiteSpace ( searchString ) ? searchString.Replace ( dataSource.dataSourceURLValueEncloser , dataSource.dataSourceURLValueEscaper ) : "" ) + dataSource.dataSourceURLWildcardOperator + dataSource.dataSourceURLValueEncloser;
							}
							else if ( searchType.ToLower () == "invoiceid" && dataExport.exportFieldMap.ContainsKey ( "referenceNumber" ) && dataExport.exportFieldMap.ContainsKey ( "referenceType" ) )
							{
								requestFilterValues [ "filterRecordsByReferenceNumber" ] = ( dataSource.dataSourceFilterRecordsAfterRetrieval == "Y" );

								whereBackOrderClause = whereBackOrderClause + dataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField ( "referenceNumber" ) + dataSource.dataSourceURLLikeOperator + dataSource.dataSourceURLValueEncloser + dataSource.dataSourceURLWildcardOperator + ( !String.IsNullOrWhiteSpace ( searchString ) ? searchString.Replace ( dataSource.dataSourceURLValueEncloser , dataSource.dataSourceURLValueEscaper ) : "" ) + dataSource.dataSourceURLWildcardOperator + dataSource.dataSourceURLValueEncloser + dataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField ( "referenceType" ) + dataSource.dataSourceURLEqualOperator + dataSource.dataSourceURLValueEncloser + ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_INVOICE + dataSource.dataSourceURLValueEncloser;
							}
						}
						else if ( !String.IsNullOrWhiteSpace ( searchString ) && dataExport.exportFieldMap.ContainsKey ( "backOrderNumber" ) )
						{
							requestFilterValues [ "filterRecordsByOrderNumber" ] = ( dataSource.dataSourceFilterRecordsAfterRetrieval == "Y" );

							// With a LIKE operator " LIKE ", a wildcard "%" and an encloser ', a
							// searchString of 12 gives " AND bo_no LIKE '%12%'" for a
							// backOrderNumber mapped to bo_no.
							whereBackOrderClause = whereBackOrderClause + dataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField ( "backOrderNumber" ) + dataSource.dataSourceURLLikeOperator + dataSource.dataSourceURLValueEncloser + dataSource.dataSourceURLWildcardOperator + ( searchString ).Replace ( dataSource.dataSourceURLValueEncloser , dataSource.dataSourceURLValueEscaper ) + dataSource.dataSourceURLWildcardOperator + dataSource.dataSourceURLValueEncloser;
						}

						string whereClause = "";
						string whereClauseDateStringMatching = "";

						// Without a backOrderDate mapping there is no date restriction and
						// {orderByClause} is empty.
						if ( dataExport.exportFieldMap.ContainsKey ( "backOrderDate" ) )
						{
							whereClause = setRecordDateClause ( beginDate , endDate , dataExport.getDataMappingSourceField ( "backOrderDate" ) , dataSource.dataSourceURLAndOperator , dataSource.dataSourceURLLessThanEqualOperator , dataSource.dataSourceURLGreaterThanEqualOperator ) + " ";
							whereClauseDateStringMatching = setRecordDateStringClause ( beginDate , endDate , dataExport.getDataMappingSourceField ( "backOrderDate" ) , dataSource.dataSourceURLDateFormat , dataSource.dataSourceURLAndOperator , dataSource.dataSourceURLLessThanEqualOperator , dataSource.dataSourceURLGreaterThanEqualOperator ) + " ";

							requestFilterValues [ "filterRecordsByDate" ] = ( dataSource.dataSourceFilterRecordsAfterRetrieval == "Y" );
						}

						string limitClause = "";
						int limitOffset = 0;
						if ( numberOfRecords > 0 )
						{
							if ( pageNumber > 1 )
							{
								limitOffset = ( pageNumber - 1 ) * numberOfRecords;
							}

							limitClause = numberOfRecords.ToString ();
						}

						string orderByClause = "";
						if ( dataExport.exportFieldMap.ContainsKey ( "backOrderDate" ) )
						{
							orderByClause = dataExport.getDataMappingSourceField ( "backOrderDate" ) + dataSource.dataSourceURLOrderDescendingValue;
						}

						string dataResult = dataMap.sourceResult;
						string dataURILocation = dataMap.sourceURILocation;
						string dataTable = dataMap.sourceTable;
						string dataContent = dataMap.sourceContent;
						string dataHeaders = dataMap.sourceHeaders;

						string[] dataSources = { dataURILocation, dataTable, dataContent, dataHeaders };
						for ( int i = 0; i < dataSources.Length; i++ )
						{
							string s = dataSources[ i ];
							s = s.Replace ( "{keyCustomerAccountID}" , HttpUtility.UrlEncode ( keyCustomerAccountID ) )
							 .Replace ( "{keyCustomerAccountIDRaw}" , keyCustomerAccountID )
							 .Replace ( "{recordType}" , recordType )
							 .Replace ( "{orderByClause}" , orderByClause )
							 .Replace ( "{whereClause}" , whereClause + whereBackOrderClause )
							 .Replace ( "{whereClauseDateStringMatching}" , whereClauseDateStringMatching + whereBackOrderClause )
							 .Replace ( "{limitClause}" , limitClause )
							 .Replace ( "{limitOffsetClause}" , limitOffset.ToString () )
							 .Replace ( "{beginDate}" , beginDate.ToString () )
							 .Replace ( "{endDate}" , endDate.ToString () )
							 .Replace ( "{outstandingRecords}" , outstandingRecords.ToString () )
							 .Replace ( "{searchString}" , searchString != null ? searchString.ToString () : "" )
							 .Replace ( "{keyRecordIDs}" , keyRecordIDs != null ? keyRecordIDs.ToString () : "" )
							 .Replace ( "{searchType}" , searchType != null ? searchType.ToString () : "" );

							switch ( i )
							{
								case 0:
								dataURILocation = s;
								break;
								case 1:
								dataTable = s;
								break;
								case 2:
								dataContent = s;
								break;
								case 3:
								dataHeaders = s;
								break;
							}
						}

						for ( int i = 1; i <= requestFilterClauses.Length; i++ )
						{
							dataURILocation = dataURILocation.Replace ( "{requestFilterClause" + i + "}" , requestFilterClauses[ i - 1 ] );
							dataTable = dataTable.Replace ( "{requestFilterClause" + i + "}" , requestFilterClauses[ i - 1 ] );
							dataContent = dataContent.Replace ( "{requestFilterClause" + i + "}" , requestFilterClauses[ i - 1 ] );
							dataHeaders = dataHeaders.Replace ( "{requestFilterClause" + i + "}" , requestFilterClauses[ i - 1 ] );
							dataResult = dataResult.Replace ( "{requestFilterClause" + i + "}" , requestFilterClauses[ i - 1 ] );
						}

						// Back orders are gathered through
						// addCustomerAccountEnquiryBackOrderRecordToList into backOrderRecords.
						ESDocument stockDataResult = requestRecordData<ESDRecordCustomerAccountEnquiryBackOrder> ( addCustomerAccountEnquiryBackOrderRecordToList , backOrderRecords , null , adaptor , dataMap , "Customer Account Enquiry" , requestFilterValues , dataSourceSessionID , dataURILocation , dataTable , dataContent , dataHeaders , dataResult );
						if ( stockDataResult.resultStatus == WebResultConstants.RESULT_SUCCESS )
						{
							configs.Add ( "dataFields" , generateColumnList ( dataMap.exportFieldMap ) );
							dataExportFilesCreated = true;
						}
						else
						{
							exportResult.resultStatus = stockDataResult.resultStatus;
							exportResult.message = stockDataResult.message;
						}
					}
					else if ( recordType == "PAYMENT" )
					{
						// Payments use keyPaymentID, paymentNumber and paymentDate. Their
						// searchType names differ: referencerecordid searches paymentID, and
						// paymentid, not invoiceid, searches referenceNumber.
						string wherePaymentClause = "";

						paymentRecords = new List<ESDRecordCustomerAccountEnquiryPayment> ();
						List<string> allowedKeyRecords = new List<string> ();

						if ( !String.IsNullOrWhiteSpace ( keyRecordIDs ) && dataExport.exportFieldMap.ContainsKey ( "keyPaymentID" ) )
						{
							requestFilterValues [ "filterRecordsByKeyRecordID" ] = ( dataSource.dataSourceFilterRecordsAfterRetrieval == "Y" );


							List<string> paymentKeyRecordIDs = new List<string> ();

							string[] keyRecordIDList = keyRecordIDs.Split ( new char[] { ',' } , StringSplitOptions.RemoveEmptyEntries );
							foreach ( string paymentID in keyRecordIDList )
							{
								allowedKeyRecords.Add ( HttpUtility.UrlDecode ( paymentID ) );

								string paymentQuotedID = dataSource.dataSourceURLValueEncloser + HttpUtility.UrlDecode ( paymentID ).Replace ( dataSource.dataSourceURLValueEncloser , dataSource.dataSourceURLValueEscaper ) + dataSource.dataSourceURLValueEncloser;
								paymentKeyRecordIDs.Add ( paymentQuotedID );
							}

							if ( paymentKeyRecordIDs.Count > 0 )
							{
								wherePaymentClause = wherePaymentClause + dataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField ( "keyPaymentID" ) + dataSource.dataSourceURLInListOperator + string.Join ( dataSource.dataSourceURLSeparatorListOperator , paymentKeyRecordIDs ) + dataSource.dataSourceURLClosingListOperator;
							}

							requestFilterValues [ "allowedKeyRecordIDs" ] = JArray.FromObject ( allowedKeyRecords );
						}
						if ( !String.IsNullOrWhiteSpace ( searchType ) )
						{
							if ( searchType.ToLower () == "referencerecordid" && dataExport.exportFieldMap.ContainsKey ( "paymentID" ) )
							{
								requestFilterValues [ "filterRecordsByInvoiceID" ] = ( dataSource.dataSourceFilterRecordsAfterRetrieval == "Y" );

								// Escaping applies to the search text too. With an encloser of '
								// and an escaper of '', a searchString of A'1 ends up as '%A''1%'
								// between the enclosers.
								wherePaymentClause = wherePaymentClause + dataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField ( "paymentID" ) + dataSource.dataSourceURLLikeOperator + dataSource.dataSourceURLValueEncloser + dataSource.dataSourceURLWildcardOperator + ( !String.IsNullOrWhiteSpace ( searchString ) ? searchString.Replace ( dataSource.dataSourceURLValueEncloser , dataSource.dataSourceURLValueEscaper ) : "" ) + dataSource.dataSourceURLWildcardOperator + dataSource.dataSourceURLValueEncloser;
							}
							else if ( searchType.ToLower () == "paymentid" && dataExport.exportFieldMap.ContainsKey ( "referenceNumber" ) && dataExport.exportFieldMap.ContainsKey ( "referenceType" ) )
							{
								// The paymentid option still requires referenceType to equal
								// RECORD_LINE_TYPE_INVOICE in addition to the referenceNumber
								// match.
								requestFilterValues [ "filterRecordsByReferenceNumber" ] = ( dataSource.dataSourceFilterRecordsAfterRetrieval == "Y" );

								wherePaymentClause = wherePaymentClause + dataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField ( "referenceNumber" ) + dataSource.dataSourceURLLikeOperator + dataSource.dataSourceURLValueEncloser + dataSource.dataSourceURLWildcardOperator + ( !String.IsNullOrWhiteSpace ( searchString ) ? searchString.Replace ( dataSource.dataSourceURLValueEncloser , dataSource.dataSourceURLValueEscaper ) : "" ) + dataSource.dataSourceURLWildcardOperator + dataSource.dataSourceURLValueEncloser + dataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField ( "referenceType" ) + dataSource.dataSourceURLEqualOperator + dataSource.dataSourceURLValueEncloser + ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_INVOICE + dataSource.dataSourceURLValueEncloser;
							}
						}
						else if ( !String.IsNullOrWhiteSpace ( searchString ) && dataExport.exportFieldMap.ContainsKey ( "paymentNumber" ) )
						{
							// A plain payment search matches paymentNumber, but it is flagged
							// through filterRecordsByOrderNumber like every other number search.
							requestFilterValues [ "filterRecordsByOrderNumber" ] = ( dataSource.dataSourceFilterRecordsAfterRetrieval == "Y" );

							wherePaymentClause = wherePaymentClause + dataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField ( "paymentNumber" ) + dataSource.dataSourceURLLikeOperator + dataSource.dataSourceURLValueEncloser + dataSource.dataSourceURLWildcardOperator + ( searchString ).Replace ( dataSource.dataSourceURLValueEncloser , dataSource.dataSourceURLValueEscaper ) + dataSource.dataSourceURLWildcardOperator + dataSource.dataSourceURLValueEncloser;
						}

						string whereClause = "";
						string whereClauseDateStringMatching = "";

						// paymentDate supplies the date range, the date flag and, further down,
						// the descending order.
						if ( dataExport.exportFieldMap.ContainsKey ( "paymentDate" ) )
						{
							whereClause = setRecordDateClause ( beginDate , endDate , dataExport.getDataMappingSourceField ( "paymentDate" ) , dataSource.dataSourceURLAndOperator , dataSource.dataSourceURLLessThanEqualOperator , dataSource.dataSourceURLGreaterThanEqualOperator ) + " ";
							whereClauseDateStringMatching = setRecordDateStringClause ( beginDate , endDate , dataExport.getDataMappingSourceField ( "paymentDate" ) , dataSource.dataSourceURLDateFormat , dataSource.dataSourceURLAndOperator , dataSource.dataSourceURLLessThanEqualOperator , dataSource.dataSourceURLGreaterThanEqualOperator ) + " ";

							requestFilterValues [ "filterRecordsByDate" ] = ( dataSource.dataSourceFilterRecordsAfterRetrieval == "Y" );
						}

						string limitClause = "";
						int limitOffset = 0;
						if ( numberOfRecords > 0 )
						{
							if ( pageNumber > 1 )
							{
								limitOffset = ( pageNumber - 1 ) * numberOfRecords;
							}

							limitClause = numberOfRecords.ToString ();
						}

						string orderByClause = "";
						if ( dataExport.exportFieldMap.ContainsKey ( "paymentDate" ) )
						{
							orderByClause = dataExport.getDataMappingSourceField ( "paymentDate" ) + dataSource.dataSourceURLOrderDescendingValue;
						}

						string dataResult = dataMap.sourceResult;
						string dataURILocation = dataMap.sourceURILocation;
						string dataTable = dataMap.sourceTable;
						string dataContent = dataMap.sourceContent;
						string dataHeaders = dataMap.sourceHeaders;

						string[] dataSources = { dataURILocation, dataTable, dataContent, dataHeaders };
						for ( int i = 0; i < dataSources.Length; i++ )
						{
							string s = dataSources[ i ];
							s = s.Replace ( "{keyCustomerAccountID}" , HttpUtility.UrlEncode ( keyCustomerAccountID ) )
							 .Replace ( "{keyCustomerAccountIDRaw}" , keyCustomerAccountID )
							 .Replace ( "{recordType}" , recordType )
							 .Replace ( "{orderByClause}" , orderByClause )
							 .Replace ( "{whereClause}" , whereClause + wherePaymentClause )
							 .Replace ( "{whereClauseDateStringMatching}" , whereClauseDateStringMatching + wherePaymentClause )
							 .Replace ( "{limitClause}" , limitClause )
							 .Replace ( "{limitOffsetClause}" , limitOffset.ToString () )
							 .Replace ( "{beginDate}" , beginDate.ToString () )
							 .Replace ( "{endDate}" , endDate.ToString () )
							 .Replace ( "{outstandingRecords}" , outstandingRecords.ToString () )
							 .Replace ( "{searchString}" , searchString != null ? searchString.ToString () : "" )
							 .Replace ( "{keyRecordIDs}" , keyRecordIDs != null ? keyRecordIDs.ToString () : "" )
							 .Replace ( "{searchType}" , searchType != null ? searchType.ToString () : "" );

							switch ( i )
							{
								case 0:
								dataURILocation = s;
								break;
								case 1:
								dataTable = s;
								break;
								case 2:
								dataContent = s;
								break;
								case 3:
								dataHeaders = s;
								break;
							}
						}

						for ( int i = 1; i <= requestFilterClauses.Length; i++ )
						{
							dataURILocation = dataURILocation.Replace ( "{requestFilterClause" + i + "}" , requestFilterClauses[ i - 1 ] );
							dataTable = dataTable.Replace ( "{requestFilterClause" + i + "}" , requestFilterClauses[ i - 1 ] );
							dataContent = dataContent.Replace ( "{requestFilterClause" + i + "}" , requestFilterClauses[ i - 1 ] );
							dataHeaders = dataHeaders.Replace ( "{requestFilterClause" + i + "}" , requestFilterClauses[ i - 1 ] );
							dataResult = dataResult.Replace ( "{requestFilterClause" + i + "}" , requestFilterClauses[ i - 1 ] );
						}

						// Payments are gathered through
						// addCustomerAccountEnquiryPaymentRecordToList into paymentRecords.
						ESDocument stockDataResult = requestRecordData<ESDRecordCustomerAccountEnquiryPayment> ( addCustomerAccountEnquiryPaymentRecordToList , paymentRecords , null , adaptor , dataMap , "Customer Account Enquiry" , requestFilterValues , dataSourceSessionID , dataURILocation , dataTable , dataContent , dataHeaders , dataResult );
						if ( stockDataResult.resultStatus == WebResultConstants.RESULT_SUCCESS )
						{
							configs.Add ( "dataFields" , generateColumnList ( dataMap.exportFieldMap ) );
							dataExportFilesCreated = true;
						}
						else
						{
							exportResult.resultStatus = stockDataResult.resultStatus;
							exportResult.message = stockDataResult.message;
						}
					}
					else if ( recordType == "CREDIT" )
					{
						// Credits use keyCreditID, creditNumber and creditDate. Here
						// referencerecordid searches creditID and creditid searches
						// referenceNumber.
						string whereCreditClause = "";

						creditRecords = new List<ESDRecordCustomerAccountEnquiryCredit> ();
						List<string> allowedKeyRecords = new List<string> ();

						if ( !String.IsNullOrWhiteSpace ( keyRecordIDs ) && dataExport.exportFieldMap.ContainsKey ( "keyCreditID" ) )
						{
							requestFilterValues [ "filterRecordsByKeyRecordID" ] = ( dataSource.dataSourceFilterRecordsAfterRetrieval == "Y" );

							List<string> creditKeyRecordIDs = new List<string> ();

							string[] keyRecordIDList = keyRecordIDs.Split ( new char[] { ',' } , StringSplitOptions.RemoveEmptyEntries );
							foreach ( string creditID in keyRecordIDList )
							{
								allowedKeyRecords.Add ( HttpUtility.UrlDecode ( creditID ) );

								string creditQuotedID = dataSource.dataSourceURLValueEncloser + HttpUtility.UrlDecode ( creditID ).Replace ( dataSource.dataSourceURLValueEncloser , dataSource.dataSourceURLValueEscaper ) + dataSource.dataSourceURLValueEncloser;
								creditKeyRecordIDs.Add ( creditQuotedID );
							}

							if ( creditKeyRecordIDs.Count > 0 )
							{
								whereCreditClause = whereCreditClause + dataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField ( "keyCreditID" ) + dataSource.dataSourceURLInListOperator + string.Join ( dataSource.dataSourceURLSeparatorListOperator , creditKeyRecordIDs ) + dataSource.dataSourceURLClosingListOperator;
							}

							requestFilterValues [ "allowedKeyRecordIDs" ] = JArray.FromObject ( allowedKeyRecords );
						}
						if ( !String.IsNullOrWhiteSpace ( searchType ) )
						{
							if ( searchType.ToLower () == "referencerecordid" && dataExport.exportFieldMap.ContainsKey ( "creditID" ) )
							{
								requestFilterValues [ "filterRecordsByInvoiceID" ] = ( dataSource.dataSourceFilterRecordsAfterRetrieval == "Y" );

								whereCreditClause = whereCreditClause + dataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField ( "creditID" ) + dataSource.dataSourceURLLikeOperator + dataSource.dataSourceURLValueEncloser + dataSource.dataSourceURLWildcardOperator + ( !String.IsNullOrWhiteSpace ( searchString ) ? searchString.Replace ( dataSource.dataSourceURLValueEncloser , dataSource.dataSourceURLValueEscaper ) : "" ) + dataSource.dataSourceURLWildcardOperator + dataSource.dataSourceURLValueEncloser;
							}
							else if ( searchType.ToLower () == "creditid" && dataExport.exportFieldMap.ContainsKey ( "referenceNumber" ) && dataExport.exportFieldMap.ContainsKey ( "referenceType" ) )
							{
								requestFilterValues [ "filterRecordsByReferenceNumber" ] = ( dataSource.dataSourceFilterRecordsAfterRetrieval == "Y" );

								// As with the other record types, the creditid option pairs the
								// referenceNumber match with referenceType equal to
								// RECORD_LINE_TYPE_INVOICE.
								whereCreditClause = whereCreditClause + dataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField ( "referenceNumber" ) + dataSource.dataSourceURLLikeOperator + dataSource.dataSourceURLValueEncloser + dataSource.dataSourceURLWildcardOperator + ( !String.IsNullOrWhiteSpace ( searchString ) ? searchString.Replace ( dataSource.dataSourceURLValueEncloser , dataSource.dataSourceURLValueEscaper ) : "" ) + dataSource.dataSourceURLWildcardOperator + dataSource.dataSourceURLValueEncloser + dataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField ( "referenceType" ) + dataSource.dataSourceURLEqualOperator + dataSource.dataSourceURLValueEncloser + ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_INVOICE + dataSource.dataSourceURLValueEncloser;
							}
						}
						else if ( !String.IsNullOrWhiteSpace ( searchString ) && dataExport.exportFieldMap.ContainsKey ( "creditNumber" ) )
						{
							requestFilterValues [ "filterRecordsByOrderNumber" ] = ( dataSource.dataSourceFilterRecordsAfterRetrieval == "Y" );

							whereCreditClause = whereCreditClause + dataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField ( "creditNumber" ) + dataSource.dataSourceURLLikeOperator + dataSource.dataSourceURLValueEncloser + dataSource.dataSourceURLWildcardOperator + ( searchString ).Replace ( dataSource.dataSourceURLValueEncloser , dataSource.dataSourceURLValueEscaper ) + dataSource.dataSourceURLWildcardOperator + dataSource.dataSourceURLValueEncloser;
						}

						string whereClause = "";
						string whereClauseDateStringMatching = "";

						if ( dataExport.exportFieldMap.ContainsKey ( "creditDate" ) )
						{
							whereClause = setRecordDateClause ( beginDate , endDate , dataExport.getDataMappingSourceField ( "creditDate" ) , dataSource.dataSourceURLAndOperator , dataSource.dataSourceURLLessThanEqualOperator , dataSource.dataSourceURLGreaterThanEqualOperator ) + " ";
							whereClauseDateStringMatching = setRecordDateStringClause ( beginDate , endDate , dataExport.getDataMappingSourceField ( "creditDate" ) , dataSource.dataSourceURLDateFormat , dataSource.dataSourceURLAndOperator , dataSource.dataSourceURLLessThanEqualOperator , dataSource.dataSourceURLGreaterThanEqualOperator ) + " ";

							requestFilterValues [ "filterRecordsByDate" ] = ( dataSource.dataSourceFilterRecordsAfterRetrieval == "Y" );
						}

						string limitClause = "";
						int limitOffset = 0;
						if ( numberOfRecords > 0 )
						{
							if ( pageNumber > 1 )
							{
								limitOffset = ( pageNumber - 1 ) * numberOfRecords;
							}

							limitClause = numberOfRecords.ToString ();
						}

						string orderByClause = "";
						if ( dataExport.exportFieldMap.ContainsKey ( "creditDate" ) )
						{
							orderByClause = dataExport.getDataMappingSourceField ( "creditDate" ) + dataSource.dataSourceURLOrderDescendingValue;
						}

						string dataResult = dataMap.sourceResult;
						string dataURILocation = dataMap.sourceURILocation;
						string dataTable = dataMap.sourceTable;
						string dataContent = dataMap.sourceContent;
						string dataHeaders = dataMap.sourceHeaders;

						string[] dataSources = { dataURILocation, dataTable, dataContent, dataHeaders };
						for ( int i = 0; i < dataSources.Length; i++ )
						{
							string s = dataSources[ i ];
							// In this chain {limitClause} and {limitOffsetClause} are replaced
							// before the where tokens. As elsewhere, the order does not affect
							// which tokens are found.
							s = s.Replace ( "{keyCustomerAccountID}" , HttpUtility.UrlEncode ( keyCustomerAccountID ) )
							 .Replace ( "{keyCustomerAccountIDRaw}" , keyCustomerAccountID )
							 .Replace ( "{recordType}" , recordType )
							 .Replace ( "{orderByClause}" , orderByClause )
							 .Replace ( "{limitClause}" , limitClause )
							 .Replace ( "{limitOffsetClause}" , limitOffset.ToString () )
							 .Replace ( "{whereClause}" , whereClause + whereCreditClause )
							 .Replace ( "{whereClauseDateStringMatching}" , whereClauseDateStringMatching + whereCreditClause )
							 .Replace ( "{beginDate}" , beginDate.ToString () )
							 .Replace ( "{endDate}" , endDate.ToString () )
							 .Replace ( "{outstandingRecords}" , outstandingRecords.ToString () )
							 .Replace ( "{searchString}" , searchString != null ? searchString.ToString () : "" )
							 .Replace ( "{keyRecordIDs}" , keyRecordIDs != null ? keyRecordIDs.ToString () : "" )
							 .Replace ( "{searchType}" , searchType != null ? searchType.ToString () : "" );

							switch ( i )
							{
								case 0:
								dataURILocation = s;
								break;
								case 1:
								dataTable = s;
								break;
								case 2:
								dataContent = s;
								break;
								case 3:
								dataHeaders = s;
								break;
							}
						}

						for ( int i = 1; i <= requestFilterClauses.Length; i++ )
						{
							dataURILocation = dataURILocation.Replace ( "{requestFilterClause" + i + "}" , requestFilterClauses[ i - 1 ] );
							dataTable = dataTable.Replace ( "{requestFilterClause" + i + "}" , requestFilterClauses[ i - 1 ] );
							dataContent = dataContent.Replace ( "{requestFilterClause" + i + "}" , requestFilterClauses[ i - 1 ] );
							dataHeaders = dataHeaders.Replace ( "{requestFilterClause" + i + "}" , requestFilterClauses[ i - 1 ] );
							dataResult = dataResult.Replace ( "{requestFilterClause" + i + "}" , requestFilterClauses[ i - 1 ] );
						}

						// Credits are gathered through addCustomerAccountEnquiryCreditRecordToList
						// into creditRecords.
						ESDocument stockDataResult = requestRecordData<ESDRecordCustomerAccountEnquiryCredit> ( addCustomerAccountEnquiryCreditRecordToList , creditRecords , null , adaptor , dataMap , "Customer Account Enquiry" , requestFilterValues , dataSourceSessionID , dataURILocation , dataTable , dataContent , dataHeaders , dataResult );
						if ( stockDataResult.resultStatus == WebResultConstants.RESULT_SUCCESS )
						{
							configs.Add ( "dataFields" , generateColumnList ( dataMap.exportFieldMap ) );
							dataExportFilesCreated = true;
						}
						else
						{
							exportResult.resultStatus = stockDataResult.resultStatus;
							exportResult.message = stockDataResult.message;
						}
					}
					else if ( recordType == "QUOTE" )
					{
						// Quotes combine the invoice-style searchType options with the
						// outstanding-balance filter, and use orderNumber for the plain search.
						string whereQuoteClause = "";

						quoteRecords = new List<ESDRecordCustomerAccountEnquiryQuote> ();
						List<string> allowedKeyRecords = new List<string> ();

						if ( !String.IsNullOrWhiteSpace ( keyRecordIDs ) && dataExport.exportFieldMap.ContainsKey ( "keyQuoteID" ) )
						{
							requestFilterValues [ "filterRecordsByKeyRecordID" ] = ( dataSource.dataSourceFilterRecordsAfterRetrieval == "Y" );

							List<string> quoteKeyRecordIDs = new List<string> ();

							string[] keyRecordIDList = keyRecordIDs.Split ( new char[] { ',' } , StringSplitOptions.RemoveEmptyEntries );
							foreach ( string quoteID in keyRecordIDList )
							{
								allowedKeyRecords.Add ( HttpUtility.UrlDecode ( quoteID ) );

								string quoteQuotedID = dataSource.dataSourceURLValueEncloser + HttpUtility.UrlDecode ( quoteID ).Replace ( dataSource.dataSourceURLValueEncloser , dataSource.dataSourceURLValueEscaper ) + dataSource.dataSourceURLValueEncloser;
								quoteKeyRecordIDs.Add ( quoteQuotedID );
							}

							if ( quoteKeyRecordIDs.Count > 0 )
							{
								whereQuoteClause = whereQuoteClause + dataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField ( "keyQuoteID" ) + dataSource.dataSourceURLInListOperator + string.Join ( dataSource.dataSourceURLSeparatorListOperator , quoteKeyRecordIDs ) + dataSource.dataSourceURLClosingListOperator;
							}

							requestFilterValues [ "allowedKeyRecordIDs" ] = JArray.FromObject ( allowedKeyRecords );
						}
						if ( !String.IsNullOrWhiteSpace ( searchType ) )
						{
							if ( searchType.ToLower () == "referencerecordid" && dataExport.exportFieldMap.ContainsKey ( "invoiceID" ) )
							{
								requestFilterValues [ "filterRecordsByInvoiceID" ] = ( dataSource.dataSourceFilterRecordsAfterRetrieval == "Y" );

								// For quotes, referencerecordid searches the invoiceID mapping, as
								// in the invoice and back order branches.
								whereQuoteClause = whereQuoteClause + dataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField ( "invoiceID" ) + dataSource.dataSourceURLLikeOperator + dataSource.dataSourceURLValueEncloser + dataSource.dataSourceURLWildcardOperator + ( !String.IsNullOrWhiteSpace ( searchString ) ? searchString.Replace ( dataSource.dataSourceURLValueEncloser , dataSource.dataSourceURLValueEscaper ) : "" ) + dataSource.dataSourceURLWildcardOperator + dataSource.dataSourceURLValueEncloser;
							}
							else if ( searchType.ToLower () == "invoiceid" && dataExport.exportFieldMap.ContainsKey ( "referenceNumber" ) && dataExport.exportFieldMap.ContainsKey ( "referenceType" ) )
							{
								requestFilterValues [ "filterRecordsByReferenceNumber" ] = ( dataSource.dataSourceFilterRecordsAfterRetrieval == "Y" );

								whereQuoteClause = whereQuoteClause + dataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField ( "referenceNumber" ) + dataSource.dataSourceURLLikeOperator + dataSource.dataSourceURLValueEncloser + dataSource.dataSourceURLWildcardOperator + ( !String.IsNullOrWhiteSpace ( searchString ) ? searchString.Replace ( dataSource.dataSourceURLValueEncloser , dataSource.dataSourceURLValueEscaper ) : "" ) + dataSource.dataSourceURLWildcardOperator + dataSource.dataSourceURLValueEncloser + dataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField ( "referenceType" ) + dataSource.dataSourceURLEqualOperator + dataSource.dataSourceURLValueEncloser + ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_INVOICE + dataSource.dataSourceURLValueEncloser;
							}
						}
						else if ( !String.IsNullOrWhiteSpace ( searchString ) && dataExport.exportFieldMap.ContainsKey ( "orderNumber" ) )
						{
							requestFilterValues [ "filterRecordsByOrderNumber" ] = ( dataSource.dataSourceFilterRecordsAfterRetrieval == "Y" );

							whereQuoteClause = whereQuoteClause + dataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField ( "orderNumber" ) + dataSource.dataSourceURLLikeOperator + dataSource.dataSourceURLValueEncloser + dataSource.dataSourceURLWildcardOperator + ( searchString ).Replace ( dataSource.dataSourceURLValueEncloser , dataSource.dataSourceURLValueEscaper ) + dataSource.dataSourceURLWildcardOperator + dataSource.dataSourceURLValueEncloser;
						}

						// The balance test is the same as for invoices: "True" or "TRUE" qualify,
						// while any other text, such as "yes", adds no clause.
						if ( !String.IsNullOrWhiteSpace ( outstandingRecords ) && outstandingRecords.ToUpper () == "TRUE" && !String.IsNullOrWhiteSpace ( outstandingRecords ) && dataExport.exportFieldMap.ContainsKey ( "balance" ) )
						{
							requestFilterValues [ "filterRecordsByBalance" ] = ( dataSource.dataSourceFilterRecordsAfterRetrieval == "Y" );

							whereQuoteClause = whereQuoteClause + dataSource.dataSourceURLAndOperator + dataExport.getDataMappingSourceField ( "balance" ) + dataSource.dataSourceURLGreaterThanOperator + "0 ";
						}

						string whereClause = "";
						string whereClauseDateStringMatching = "";

						// The date range comes from the orderDate mapping, while the ordering
						// below uses quoteDate. Each is emitted only if its own field is mapped.
						if ( dataExport.exportFieldMap.ContainsKey ( "orderDate" ) )
						{
							whereClause = setRecordDateClause ( beginDate , endDate , dataExport.getDataMappingSourceField ( "orderDate" ) , dataSource.dataSourceURLAndOperator , dataSource.dataSourceURLLessThanEqualOperator , dataSource.dataSourceURLGreaterThanEqualOperator ) + " ";
							whereClauseDateStringMatching = setRecordDateStringClause ( beginDate , endDate , dataExport.getDataMappingSourceField ( "orderDate" ) , dataSource.dataSourceURLDateFormat , dataSource.dataSourceURLAndOperator , dataSource.dataSourceURLLessThanEqualOperator , dataSource.dataSourceURLGreaterThanEqualOperator ) + " ";

							requestFilterValues [ "filterRecordsByDate" ] = ( dataSource.dataSourceFilterRecordsAfterRetrieval == "Y" );
						}

						string limitClause = "";
						int limitOffset = 0;
						if ( numberOfRecords > 0 )
						{
							if ( pageNumber > 1 )
							{
								limitOffset = ( pageNumber - 1 ) * numberOfRecords;
							}

							limitClause = numberOfRecords.ToString ();
						}

						string orderByClause = "";
						if ( dataExport.exportFieldMap.ContainsKey ( "quoteDate" ) )
						{
							orderByClause = dataExport.getDataMappingSourceField ( "quoteDate" ) + dataSource.dataSourceURLOrderDescendingValue;
						}

						string dataResult = dataMap.sourceResult;
						string dataURILocation = dataMap.sourceURILocation;
						string dataTable = dataMap.sourceTable;
						string dataContent = dataMap.sourceContent;
						string dataHeaders = dataMap.sourceHeaders;

						string[] dataSources = { dataURILocation, dataTable, dataContent, dataHeaders };
						for ( int i = 0; i < dataSources.Length; i++ )
						{
							string s = dataSources[ i ];
							s = s.Replace ( "{keyCustomerAccountID}" , HttpUtility.UrlEncode ( keyCustomerAccountID ) )
							 .Replace ( "{keyCustomerAccountIDRaw}" , keyCustomerAccountID )
							 .Replace ( "{recordType}" , recordType )
							 .Replace ( "{orderByClause}" , orderByClause )
							 .Replace ( "{limitClause}" , limitClause )
							 .Replace ( "{limitOffsetClause}" , limitOffset.ToString () )
							 .Replace ( "{whereClause}" , whereClause + whereQuoteClause )
							 .Replace ( "{whereClauseDateStringMatching}" , whereClauseDateStringMatching + whereQuoteClause )
							 .Replace ( "{beginDate}" , beginDate.ToString () )
							 .Replace ( "{endDate}" , endDate.ToString () )
							 .Replace ( "{outstandingRecords}" , outstandingRecords.ToString () )
							 .Replace ( "{searchString}" , searchString != null ? searchString.ToString () : "" )
							 .Replace ( "{keyRecordIDs}" , keyRecordIDs != null ? keyRecordIDs.ToString () : "" )
							 .Replace ( "{searchType}" , searchType != null ? searchType.ToString () : "" );

							switch ( i )
							{
								case 0:
								dataURILocation = s;
								break;
								case 1:
								dataTable = s;
								break;
								case 2:
								dataContent = s;
								break;
								case 3:
								dataHeaders = s;
								break;
							}
						}

						for ( int i = 1; i <= requestFilterClauses.Length; i++ )
						{
							dataURILocation = dataURILocation.Replace ( "{requestFilterClause" + i + "}" , requestFilterClauses[ i - 1 ] );
							dataTable = dataTable.Replace ( "{requestFilterClause" + i + "}" , requestFilterClauses[ i - 1 ] );
							dataContent = dataContent.Replace ( "{requestFilterClause" + i + "}" , requestFilterClauses[ i - 1 ] );
							dataHeaders = dataHeaders.Replace ( "{requestFilterClause" + i + "}" , requestFilterClauses[ i - 1 ] );
							dataResult = dataResult.Replace ( "{requestFilterClause" + i + "}" , requestFilterClauses[ i - 1 ] );
						}

						// Quotes are gathered through addCustomerAccountEnquiryQuoteRecordToList
						// into quoteRecords.
						ESDocument stockDataResult = requestRecordData<ESDRecordCustomerAccountEnquiryQuote> ( addCustomerAccountEnquiryQuoteRecordToList , quoteRecords , null , adaptor , dataMap , "Customer Account Enquiry" , requestFilterValues , dataSourceSessionID , dataURILocation , dataTable , dataContent , dataHeaders , dataResult );
						if ( stockDataResult.resultStatus == WebResultConstants.RESULT_SUCCESS )
						{
							configs.Add ( "dataFields" , generateColumnList ( dataMap.exportFieldMap ) );
							dataExportFilesCreated = true;
						}
						else
						{
							exportResult.resultStatus = stockDataResult.resultStatus;
							exportResult.message = stockDataResult.message;
						}
					}
				}
				catch ( Exception e )
				{
					// Any exception thrown while building clauses or requesting data ends up here,
					// giving message code 4 with the exception text and a data source processing
					// status. dataExportFilesCreated is still false at this point, so no records
					// are returned.
					exportResult.message = Adaptor.setDataExportMessage ( adaptor.CONNECTOR_INTERNAL_NAME , adaptor.CONNECTOR_EXTERNAL_NAME , "Customer Account Enquiry" , 4 , e.Message );
					exportResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
				}
			}
			else
			{
				// Reached when dataMap is null or builtDataQuery is empty; no request is
				// attempted.
				exportResult.message = Adaptor.setDataExportMessage ( adaptor.CONNECTOR_INTERNAL_NAME , adaptor.CONNECTOR_EXTERNAL_NAME , "Customer Account Enquiry" , 6 , "" );
				exportResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
			}

			// Only the success path of a branch sets this flag, so the cleanup and copy steps
			// below never run after an error.
			if ( dataExportFilesCreated )
			{
				// Called with just the single mapping used for this request, before the records
				// are copied into the result.
				removeDataExportsResponseDataDirectoryIncompleteFiles ( dataExportFilesCreated , new List<AdaptorDataMapping> { dataExport } );

				// recordType is tested again to choose the array. The null check guards against
				// copying a list whose branch did not run.
				if ( recordType == "INVOICE" && invoiceRecords != null )
				{
					exportResult.invoiceRecords = invoiceRecords.ToArray ();
					// totalDataRecords is the length of the array just built, so it counts only
					// the records this request returned, for example 20 when a full page of 20
					// came back.
					exportResult.totalDataRecords = exportResult.invoiceRecords.Length;
				}
				else if ( recordType == "PAYMENT" && paymentRecords != null )
				{
					// Each arm mirrors one recordType branch above, and only one can match per
					// call.
					exportResult.paymentRecords = paymentRecords.ToArray ();
					exportResult.totalDataRecords = exportResult.paymentRecords.Length;
				}
				else if ( recordType == "CREDIT" && creditRecords != null )
				{
					exportResult.creditRecords = creditRecords.ToArray ();
					exportResult.totalDataRecords = exportResult.creditRecords.Length;
				}
				else if ( recordType == "BACKORDER" && backOrderRecords != null )
				{
					exportResult.backOrderRecords = backOrderRecords.ToArray ();
					exportResult.totalDataRecords = exportResult.backOrderRecords.Length;
				}
				else if ( recordType == "ORDER_SALE" && orderSaleRecords != null )
				{
					exportResult.orderSaleRecords = orderSaleRecords.ToArray ();
					exportResult.totalDataRecords = exportResult.orderSaleRecords.Length;
				}
				else if ( recordType == "TRANSACTION" && transRecords != null )
				{
					exportResult.transactionRecords = transRecords.ToArray ();
					exportResult.totalDataRecords = exportResult.transactionRecords.Length;
				}
				else if ( recordType == "QUOTE" && quoteRecords != null )
				{
					exportResult.quoteRecords = quoteRecords.ToArray ();
					exportResult.totalDataRecords = exportResult.quoteRecords.Length;
				}

				// Success overwrites any earlier status, attaches configs with its dataFields
				// entry and uses message code 1.
				exportResult.configs = configs;
				exportResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
				exportResult.message = Adaptor.setDataExportMessage ( adaptor.CONNECTOR_INTERNAL_NAME , adaptor.CONNECTOR_EXTERNAL_NAME , "Customer Account Enquiry" , 1 , "" );
			}

			// Returned on every path. Callers should check resultStatus before reading any records
			// array, since only the success path assigns them.
			return exportResult;
		}
	}
}
