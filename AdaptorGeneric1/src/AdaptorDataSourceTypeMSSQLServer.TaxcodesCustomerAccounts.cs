/*
 * Reads rows from MS SQL Server through export queries that are already built, and turns them into
 * tax code and customer account documents. Each wanted field is looked up by its alias in the
 * export's field map. Each method starts its result as an unknown error. It switches to success,
 * with the record array and a "dataFields" config, only after every row of the main query has been
 * read. getTaxcodes runs one query. getCustomerAccounts first runs two optional lookups keyed by
 * customer account ID, payment types and then locations, and attaches their results to each
 * account row of its main query; a failure in an earlier query skips the later ones.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorGeneric1 {

	/// <summary>
	/// <c>AdaptorDataSourceTypeMSSQLServer</c> handles the processing of data sources for MS SQL Server for this Adaptor.
	/// </summary>
	public partial class AdaptorDataSourceTypeMSSQLServer {

		/// <summary>
		/// The <c>getTaxcodes</c> function handles queries for Taxcodes via a MS SQL Server connection.
		/// </summary>
		/// <param name="adaptor">Adaptor that will be used to retrieve the status code etc.</param>
		/// <param name="dataExport">The export configuration to extract data from the data source</param>
		/// <returns>Returns the result from the query.</returns>
		public static ESDocumentTaxcode getTaxcodes( AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport ) {
			// The result starts as an unknown-error document with no records. Only the success
			// block at the end replaces the status, records and configs, so any early exit or
			// caught exception leaves this default or the more specific status set in a catch
			// block.
			ESDocumentTaxcode retVal = new ESDocumentTaxcode( WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage( adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Taxcode", 5, "", DATA_SOURCE_INTERNAL_NAME ), null );
			List<ESDRecordTaxcode> dataRecords = new List<ESDRecordTaxcode>();
			ESDRecordTaxcode dataRecord = null;
			bool success = false;

			// Filled only on success, with the column list generated from the same field map that
			// was used to read the rows.
			Dictionary<string, string> configs = new Dictionary<string, string>();

			// An empty built query means there is nothing to run, so no connection is attempted
			// and the incorrect-configuration status is set instead.
			if ( dataExport.builtDataQuery.Length > 0 ) {
				try {
					// The cast throws if the export's data source is not the MS SQL Server type.
					// That, like a failed Open, lands in the outer catch and gives the
					// connection-missing status.
					AdaptorDataSourceMSSQLServer dataSource = (AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource;
					// The connection string is assembled from the data source's location, database
					// name and SQL Server login credentials.
					SqlConnectionStringBuilder conStr = new SqlConnectionStringBuilder();
					conStr.DataSource = dataSource.dataSourceLocation;
					conStr.InitialCatalog = dataSource.dataSourceName;
					conStr.UserID = dataSource.dataSourceUserName;
					conStr.Password = dataSource.dataSourceUserPassword;
					SqlConnection dbConnection = new SqlConnection( conStr.ConnectionString );
					dbConnection.Open();

					try {
						SqlCommand dbCommand = new SqlCommand( dataExport.builtDataQuery, dbConnection );
						SqlDataReader dbReader = dbCommand.ExecuteReader();

						// Each row becomes at most one record. A field is copied only when the
						// field map names it and the row's value is not DBNull, so an unmapped or
						// null field keeps the record's default.
						while ( dbReader.Read() ) {
							// Rows are kept only when keyTaxcodeID is mapped and non-null. If the
							// map lacks keyTaxcodeID, every row is skipped and the method still
							// succeeds with an empty record array.
							if ( dataExport.exportFieldMap.ContainsKey( "keyTaxcodeID" ) == true ) {
								// Indexing the reader by a mapped alias that the query did not
								// return throws, and the inner catch turns that into a processing
								// error for the whole export.
								if ( dbReader[dataExport.getDataMappingFieldAlias( "keyTaxcodeID" )] != System.DBNull.Value ) {
									dataRecord = new ESDRecordTaxcode();
									dataRecord.keyTaxcodeID = dbReader[dataExport.getDataMappingFieldAlias( "keyTaxcodeID" )].ToString();

									if ( dataExport.exportFieldMap.ContainsKey( "taxcode" ) == true ) {
										if ( dbReader[dataExport.getDataMappingFieldAlias( "taxcode" )] != System.DBNull.Value ) {
											dataRecord.taxcode = dbReader[dataExport.getDataMappingFieldAlias( "taxcode" )].ToString();
										}
									}

									if ( dataExport.exportFieldMap.ContainsKey( "taxcodeLabel" ) == true ) {
										if ( dbReader[dataExport.getDataMappingFieldAlias( "taxcodeLabel" )] != System.DBNull.Value ) {
											dataRecord.taxcodeLabel = dbReader[dataExport.getDataMappingFieldAlias( "taxcodeLabel" )].ToString();
										}
									}

									if ( dataExport.exportFieldMap.ContainsKey( "description" ) == true ) {
										if ( dbReader[dataExport.getDataMappingFieldAlias( "description" )] != System.DBNull.Value ) {
											dataRecord.description = dbReader[dataExport.getDataMappingFieldAlias( "description" )].ToString();
										}
									}

									if ( dataExport.exportFieldMap.ContainsKey( "taxcodePercentageRate" ) == true ) {
										if ( dbReader[dataExport.getDataMappingFieldAlias( "taxcodePercentageRate" )] != System.DBNull.Value ) {
											// A rate that cannot be converted to decimal is not
											// defaulted here. The exception ends the read, success
											// stays false, and no records are returned.
											dataRecord.taxcodePercentageRate = System.Convert.ToDecimal( dbReader[dataExport.getDataMappingFieldAlias( "taxcodePercentageRate" )] );
										}
									}

									dataRecords.Add( dataRecord );
								}
							}
						}

						// Reached only after the reader is exhausted, so success is never reported
						// with a partial record list.
						configs.Add( "dataFields", generateColumnList( dataExport.exportFieldMap ) );
						success = true;
						retVal.message = Adaptor.setDataExportMessage( adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Taxcode", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME );
					}
					catch ( Exception ex ) {
						Adaptor.setDataExportMessage( adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Taxcode", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME );
						// Replaces the unknown default with the processing-error status. Because
						// success stays false, the records already read are discarded.
						retVal.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
					}

					// Placed after the inner try and catch, so it runs whether the query succeeded
					// or failed.
					dbConnection.Close();
				}
				catch ( Exception ex ) {
					Adaptor.setDataExportMessage( adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Taxcode", 3, ex.Message, DATA_SOURCE_INTERNAL_NAME );
					// Covers failures outside the query itself, such as the data source cast or
					// opening the connection.
					retVal.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
				}
			}
			else {
				Adaptor.setDataExportMessage( adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Taxcode", 2, "", DATA_SOURCE_INTERNAL_NAME );
				retVal.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
			}

			// success is set only when the query ran to the end, so this is the only place the
			// result can become a success.
			if ( success == true ) {
				retVal.dataRecords = dataRecords.ToArray();
				retVal.configs = configs;
				retVal.resultStatus = WebResultConstants.RESULT_SUCCESS;
			}

			return retVal;
		}

		/// <summary>
		/// The <c>getCustomerAccounts</c> function handles queries for Customer Accounts via a MS SQL Server connection.
		/// </summary>
		/// <param name="adaptor">Adaptor that will be used to retrieve the status code etc.</param>
		/// <param name="dataExport">The export configuration to extract data from the data source</param>
		/// <param name="locationCustomerAccountExport">The export configuration to extract the locations of each customer account</param>
		/// <param name="customerAccountPaymentTypesExport">The export configuration to extract the payment types of each customer account</param>
		/// <returns>Returns the result from the query.</returns>
		public static ESDocumentCustomerAccount getCustomerAccounts( AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, AdaptorDataMapping locationCustomerAccountExport, AdaptorDataMapping customerAccountPaymentTypesExport ) {
			// The document starts as an unknown error with null records and configs. The three
			// queries run in a fixed order: payment types, then locations, then accounts. Each
			// stage runs only if no earlier stage failed.
			ESDocumentCustomerAccount retVal = new ESDocumentCustomerAccount( WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage( adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account", 5, "", DATA_SOURCE_INTERNAL_NAME ), null, null );
			List<ESDRecordCustomerAccount> dataRecords = new List<ESDRecordCustomerAccount>();
			ESDRecordCustomerAccount dataRecord = null;
			bool success = false;

			Dictionary<string, string> configs = new Dictionary<string, string>();
			// Maps a trimmed customer account ID to its location IDs. Keys compare exactly, so
			// "C1" and "c1" count as different accounts here.
			Dictionary<string, List<string>> customerLocationIDs = new Dictionary<string, List<string>>();
			// Maps a trimmed customer account ID to its payment type IDs and ignores case, so a
			// lookup for "c1" finds the list stored under "C1".
			Dictionary<string, List<string>> customerAccountPaymentTypeIDs = new Dictionary<string, List<string>>( StringComparer.OrdinalIgnoreCase );

			// Cleared by a failure in either lookup query, so the later queries are skipped and
			// the error status set there is kept.
			bool proceedWithExport = true;

			try {
				// FIND POSSIBLE PAYMENT TYPES FIRST

				if ( customerAccountPaymentTypesExport != null && customerAccountPaymentTypesExport.adaptorDataSource != null && customerAccountPaymentTypesExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER ) {
					// The payment type lookup is optional. It runs only when its export is given
					// and uses an MS SQL Server data source; otherwise no account gets payment
					// type IDs.
					AdaptorDataSourceMSSQLServer dataSource = (AdaptorDataSourceMSSQLServer)customerAccountPaymentTypesExport.adaptorDataSource;
					SqlConnectionStringBuilder conStr = new SqlConnectionStringBuilder();
					conStr.DataSource = dataSource.dataSourceLocation;
					conStr.InitialCatalog = dataSource.dataSourceName;
					conStr.UserID = dataSource.dataSourceUserName;
					conStr.Password = dataSource.dataSourceUserPassword;
					SqlConnection dbConnection = new SqlConnection( conStr.ConnectionString );
					dbConnection.Open();

					try {
						SqlCommand dbCommand = new SqlCommand( customerAccountPaymentTypesExport.builtDataQuery, dbConnection );
						SqlDataReader dbReader = dbCommand.ExecuteReader();

						// Both IDs must be non-null and, after trimming, non-blank; any row
						// failing either test is dropped. Repeated pairs are not merged, so two
						// rows of payment type P1 for account C1 give C1 the list P1, P1.
						while ( dbReader.Read() ) {
							if ( dbReader[customerAccountPaymentTypesExport.getDataMappingFieldAlias( "keyPaymentTypeID" )] != System.DBNull.Value ) {
								if ( dbReader[customerAccountPaymentTypesExport.getDataMappingFieldAlias( "keyCustomerAccountID" )] != System.DBNull.Value ) {
									string keyPaymentTypeID = dbReader[customerAccountPaymentTypesExport.getDataMappingFieldAlias( "keyPaymentTypeID" )].ToString().Trim();
									string keyCustomerAccountID = dbReader[customerAccountPaymentTypesExport.getDataMappingFieldAlias( "keyCustomerAccountID" )].ToString().Trim();

									if ( ( string.IsNullOrWhiteSpace( keyPaymentTypeID ) == false ) && ( string.IsNullOrWhiteSpace( keyCustomerAccountID ) == false ) ) {
										// The first ID seen for an account creates its list and
										// later ones append to it, so the IDs keep the order of
										// the query's rows.
										if ( customerAccountPaymentTypeIDs.TryGetValue( keyCustomerAccountID, out List<string> locations ) == true ) {
											locations.Add( keyPaymentTypeID );
										}
										else {
											customerAccountPaymentTypeIDs.Add( keyCustomerAccountID, new List<string>() { keyPaymentTypeID } );
										}
									}
								}
							}
						}

						dbReader.Close();
					}
					catch ( Exception ex ) {
						// A failure while reading payment types sets a processing error and clears
						// proceedWithExport, so neither the location query nor the account query
						// runs.
						retVal.message = Adaptor.setDataExportMessage( adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME );
						retVal.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
						proceedWithExport = false;
					}

					// Placed after the catch, so the lookup connection is released before the next
					// stage opens its own.
					dbConnection.Close();
				}

				// FIND LOCATION ACCOUNTS NEXT

				if ( proceedWithExport == true ) {
					// Follows the same optional rule as the payment types. A missing export or a
					// data source that is not MS SQL Server leaves every account without location
					// IDs.
					if ( locationCustomerAccountExport != null && locationCustomerAccountExport.adaptorDataSource != null && locationCustomerAccountExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER ) {
						AdaptorDataSourceMSSQLServer dataSource = (AdaptorDataSourceMSSQLServer)locationCustomerAccountExport.adaptorDataSource;
						SqlConnectionStringBuilder conStr = new SqlConnectionStringBuilder();
						conStr.DataSource = dataSource.dataSourceLocation;
						conStr.InitialCatalog = dataSource.dataSourceName;
						conStr.UserID = dataSource.dataSourceUserName;
						conStr.Password = dataSource.dataSourceUserPassword;
						SqlConnection dbConnection = new SqlConnection( conStr.ConnectionString );
						dbConnection.Open();

						try {
							SqlCommand dbCommand = new SqlCommand( locationCustomerAccountExport.builtDataQuery, dbConnection );
							SqlDataReader dbReader = dbCommand.ExecuteReader();

							while ( dbReader.Read() ) {
								// A row needs a non-null, non-blank location ID and account ID.
								// The account ID stored here is later matched exactly against the
								// main query's trimmed keyCustomerAccountID.
								if ( dbReader[locationCustomerAccountExport.getDataMappingFieldAlias( "keyLocationID" )] != System.DBNull.Value ) {
									if ( dbReader[locationCustomerAccountExport.getDataMappingFieldAlias( "keyAccountID" )] != System.DBNull.Value ) {
										string keyLocationID = dbReader[locationCustomerAccountExport.getDataMappingFieldAlias( "keyLocationID" )].ToString().Trim();
										string keyAccountID = dbReader[locationCustomerAccountExport.getDataMappingFieldAlias( "keyAccountID" )].ToString().Trim();

										if ( ( string.IsNullOrWhiteSpace( keyLocationID ) == false ) && ( string.IsNullOrWhiteSpace( keyAccountID ) == false ) ) {
											// Builds one list per account in row order. Duplicate
											// location rows are appended again rather than merged.
											if ( customerLocationIDs.TryGetValue( keyAccountID, out List<string> locations ) == true ) {
												locations.Add( keyLocationID );
											}
											else {
												customerLocationIDs.Add( keyAccountID, new List<string>() { keyLocationID } );
											}
										}
									}
								}
							}

							dbReader.Close();
						}
						catch ( Exception ex ) {
							// Records the error in the message and status, and stops the main
							// account query from running.
							retVal.message = Adaptor.setDataExportMessage( adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME );
							retVal.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
							proceedWithExport = false;
						}

						dbConnection.Close();
					}
				}


				if ( proceedWithExport == true ) {
					// The main export's data source is cast without a null or type check. A null
					// source or a wrong type throws, and the outer catch reports it as an
					// incorrect configuration.
					AdaptorDataSourceMSSQLServer dataSource = (AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource;
					SqlConnectionStringBuilder conStr = new SqlConnectionStringBuilder();
					conStr.DataSource = dataSource.dataSourceLocation;
					conStr.InitialCatalog = dataSource.dataSourceName;
					conStr.UserID = dataSource.dataSourceUserName;
					conStr.Password = dataSource.dataSourceUserPassword;
					SqlConnection dbConnection = new SqlConnection( conStr.ConnectionString );
					dbConnection.Open();

					try {
						SqlCommand dbCommand = new SqlCommand( dataExport.builtDataQuery, dbConnection );
						SqlDataReader dbReader = dbCommand.ExecuteReader();

						// Every row yields a record, even one whose keyCustomerAccountID is
						// unmapped or DBNull. Such a record simply gets no locations or payment
						// types.
						while ( dbReader.Read() ) {
							dataRecord = new ESDRecordCustomerAccount();

							if ( dataExport.exportFieldMap.ContainsKey( "keyCustomerAccountID" ) == true ) {
								if ( dbReader[dataExport.getDataMappingFieldAlias( "keyCustomerAccountID" )] != System.DBNull.Value ) {
									// Values are trimmed so that they match the trimmed account
									// IDs collected by the two lookup queries.
									dataRecord.keyCustomerAccountID = dbReader[dataExport.getDataMappingFieldAlias( "keyCustomerAccountID" )].ToString().Trim();
								}
							}

							if ( dataExport.exportFieldMap.ContainsKey( "customerAccountCode" ) == true ) {
								if ( dbReader[dataExport.getDataMappingFieldAlias( "customerAccountCode" )] != System.DBNull.Value ) {
									dataRecord.customerAccountCode = dbReader[dataExport.getDataMappingFieldAlias( "customerAccountCode" )].ToString().Trim();
								}
							}

							if ( dataExport.exportFieldMap.ContainsKey( "accountName" ) == true ) {
								if ( dbReader[dataExport.getDataMappingFieldAlias( "accountName" )] != System.DBNull.Value ) {
									dataRecord.accountName = dbReader[dataExport.getDataMappingFieldAlias( "accountName" )].ToString().Trim();
								}
							}

							if ( dataExport.exportFieldMap.ContainsKey( "keyPriceLevelID" ) == true ) {
								if ( dbReader[dataExport.getDataMappingFieldAlias( "keyPriceLevelID" )] != System.DBNull.Value ) {
									dataRecord.keyPriceLevelID = dbReader[dataExport.getDataMappingFieldAlias( "keyPriceLevelID" )].ToString().Trim();
								}
							}

							if ( dataExport.exportFieldMap.ContainsKey( "contactName" ) == true ) {
								if ( dbReader[dataExport.getDataMappingFieldAlias( "contactName" )] != System.DBNull.Value ) {
									dataRecord.contactName = dbReader[dataExport.getDataMappingFieldAlias( "contactName" )].ToString().Trim();
								}
							}

							if ( dataExport.exportFieldMap.ContainsKey( "orgName" ) == true ) {
								if ( dbReader[dataExport.getDataMappingFieldAlias( "orgName" )] != System.DBNull.Value ) {
									dataRecord.orgName = dbReader[dataExport.getDataMappingFieldAlias( "orgName" )].ToString().Trim();
								}
							}

							if ( dataExport.exportFieldMap.ContainsKey( "authorityNumbers" ) == true ) {
								if ( dbReader[dataExport.getDataMappingFieldAlias( "authorityNumbers" )] != System.DBNull.Value ) {
									// The source column holds a single value, so the authority
									// number is wrapped in a one-element array.
									dataRecord.authorityNumbers = new string[] { dbReader[dataExport.getDataMappingFieldAlias( "authorityNumbers" )].ToString().Trim() };
								}
							}

							if ( dataExport.exportFieldMap.ContainsKey( "authorityNumberLabels" ) == true ) {
								if ( dbReader[dataExport.getDataMappingFieldAlias( "authorityNumberLabels" )] != System.DBNull.Value ) {
									dataRecord.authorityNumberLabels = new string[] { dbReader[dataExport.getDataMappingFieldAlias( "authorityNumberLabels" )].ToString().Trim() };
								}
							}

							if ( dataExport.exportFieldMap.ContainsKey( "email" ) == true ) {
								if ( dbReader[dataExport.getDataMappingFieldAlias( "email" )] != System.DBNull.Value ) {
									dataRecord.email = dbReader[dataExport.getDataMappingFieldAlias( "email" )].ToString().Trim();
								}
							}

							if ( dataExport.exportFieldMap.ContainsKey( "phone" ) == true ) {
								if ( dbReader[dataExport.getDataMappingFieldAlias( "phone" )] != System.DBNull.Value ) {
									dataRecord.phone = dbReader[dataExport.getDataMappingFieldAlias( "phone" )].ToString().Trim();
								}
							}

							if ( dataExport.exportFieldMap.ContainsKey( "accountClass" ) == true ) {
								if ( dbReader[dataExport.getDataMappingFieldAlias( "accountClass" )] != System.DBNull.Value ) {
									dataRecord.accountClass = dbReader[dataExport.getDataMappingFieldAlias( "accountClass" )].ToString().Trim();
								}
							}

							if ( dataExport.exportFieldMap.ContainsKey( "paymentTypes" ) == true ) {
								if ( dbReader[dataExport.getDataMappingFieldAlias( "paymentTypes" )] != System.DBNull.Value ) {
									dataRecord.paymentTypes = dbReader[dataExport.getDataMappingFieldAlias( "paymentTypes" )].ToString().Trim();
								}
							}

							if ( dataExport.exportFieldMap.ContainsKey( "keySalesRepID" ) == true ) {
								if ( dbReader[dataExport.getDataMappingFieldAlias( "keySalesRepID" )] != System.DBNull.Value ) {
									dataRecord.keySalesRepID = dbReader[dataExport.getDataMappingFieldAlias( "keySalesRepID" )].ToString().Trim();
								}
							}

							if ( dataExport.exportFieldMap.ContainsKey( "territory" ) == true ) {
								if ( dbReader[dataExport.getDataMappingFieldAlias( "territory" )] != System.DBNull.Value ) {
									dataRecord.territory = dbReader[dataExport.getDataMappingFieldAlias( "territory" )].ToString().Trim();
								}
							}

							if ( dataExport.exportFieldMap.ContainsKey( "discount" ) == true ) {
								if ( dbReader[dataExport.getDataMappingFieldAlias( "discount" )] != System.DBNull.Value ) {
									// Discount, balance and limit fall back to 0 when the value
									// cannot be converted to decimal. A bad number therefore
									// affects only that field, not the whole export.
									try {
										dataRecord.discount = System.Convert.ToDecimal( dbReader[dataExport.getDataMappingFieldAlias( "discount" )] );
									}
									catch ( Exception ) {
										dataRecord.discount = (decimal)0;
									}
								}
							}

							if ( dataExport.exportFieldMap.ContainsKey( "shippingMethod" ) == true ) {
								if ( dbReader[dataExport.getDataMappingFieldAlias( "shippingMethod" )] != System.DBNull.Value ) {
									dataRecord.shippingMethod = dbReader[dataExport.getDataMappingFieldAlias( "shippingMethod" )].ToString().Trim();
								}
							}

							if ( dataExport.exportFieldMap.ContainsKey( "isOnHold" ) == true ) {
								if ( dbReader[dataExport.getDataMappingFieldAlias( "isOnHold" )] != System.DBNull.Value ) {
									dataRecord.isOnHold = dbReader[dataExport.getDataMappingFieldAlias( "isOnHold" )].ToString().Trim();
								}
							}

							if ( dataExport.exportFieldMap.ContainsKey( "isOutsideBalance" ) == true ) {
								if ( dbReader[dataExport.getDataMappingFieldAlias( "isOutsideBalance" )] != System.DBNull.Value ) {
									dataRecord.isOutsideBalance = dbReader[dataExport.getDataMappingFieldAlias( "isOutsideBalance" )].ToString().Trim();
								}
							}

							if ( dataExport.exportFieldMap.ContainsKey( "isOutsideTerms" ) == true ) {
								if ( dbReader[dataExport.getDataMappingFieldAlias( "isOutsideTerms" )] != System.DBNull.Value ) {
									dataRecord.isOutsideTerms = dbReader[dataExport.getDataMappingFieldAlias( "isOutsideTerms" )].ToString().Trim();
								}
							}

							if ( dataExport.exportFieldMap.ContainsKey( "onHoldAction" ) == true ) {
								if ( dbReader[dataExport.getDataMappingFieldAlias( "onHoldAction" )] != System.DBNull.Value ) {
									dataRecord.onHoldAction = dbReader[dataExport.getDataMappingFieldAlias( "onHoldAction" )].ToString().Trim();
								}
							}

							if ( dataExport.exportFieldMap.ContainsKey( "outTermsAction" ) == true ) {
								if ( dbReader[dataExport.getDataMappingFieldAlias( "outTermsAction" )] != System.DBNull.Value ) {
									dataRecord.outTermsAction = dbReader[dataExport.getDataMappingFieldAlias( "outTermsAction" )].ToString().Trim();
								}
							}

							if ( dataExport.exportFieldMap.ContainsKey( "outCreditAction" ) == true ) {
								if ( dbReader[dataExport.getDataMappingFieldAlias( "outCreditAction" )] != System.DBNull.Value ) {
									dataRecord.outCreditAction = dbReader[dataExport.getDataMappingFieldAlias( "outCreditAction" )].ToString().Trim();
								}
							}

							if ( dataExport.exportFieldMap.ContainsKey( "balance" ) == true ) {
								if ( dbReader[dataExport.getDataMappingFieldAlias( "balance" )] != System.DBNull.Value ) {
									try {
										// Same fallback as the discount: an unconvertible value
										// becomes 0 instead of ending the read.
										dataRecord.balance = System.Convert.ToDecimal( dbReader[dataExport.getDataMappingFieldAlias( "balance" )] );
									}
									catch ( Exception ) {
										dataRecord.balance = (decimal)0;
									}
								}
							}

							if ( dataExport.exportFieldMap.ContainsKey( "limit" ) == true ) {
								if ( dbReader[dataExport.getDataMappingFieldAlias( "limit" )] != System.DBNull.Value ) {
									try {
										dataRecord.limit = System.Convert.ToDecimal( dbReader[dataExport.getDataMappingFieldAlias( "limit" )] );
									}
									catch ( Exception ) {
										dataRecord.limit = (decimal)0;
									}
								}
							}

							if ( dataExport.exportFieldMap.ContainsKey( "termsType" ) == true ) {
								if ( dbReader[dataExport.getDataMappingFieldAlias( "termsType" )] != System.DBNull.Value ) {
									dataRecord.termsType = dbReader[dataExport.getDataMappingFieldAlias( "termsType" )].ToString().Trim();

									// Only the five recognised terms constants are kept; any other
									// non-null value becomes the NA constant. When termsType is
									// unmapped or DBNull, it keeps the record's default.
									if ( ( dataRecord.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_CASH_ON_DELIVERY ) || ( dataRecord.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH ) ||
										( dataRecord.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH_AFTER_DAY_OF_MONTH ) || ( dataRecord.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_GIVEN_NO_DAYS ) ||
										( dataRecord.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NO_DAYS_AFTER_END_OF_MONTH ) ) {
										// No change
									}
									else {
										dataRecord.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NA;
									}
								}
							}

							// Action must be one of the following values: OFF, BLOCK, WARN, WARNCC
							if ( ( dataRecord.onHoldAction != "OFF" ) && ( dataRecord.onHoldAction != "BLOCK" ) && ( dataRecord.onHoldAction != "WARN" ) && ( dataRecord.onHoldAction != "WARNCC" ) ) {
								// The comparison is case-sensitive, so "warn" becomes null. An
								// unmapped or DBNull action is already null and stays null.
								dataRecord.onHoldAction = null;
							}

							if ( ( dataRecord.outTermsAction != "OFF" ) && ( dataRecord.outTermsAction != "BLOCK" ) && ( dataRecord.outTermsAction != "WARN" ) && ( dataRecord.outTermsAction != "WARNCC" ) ) {
								// Applies the same four-value rule to the out-of-terms action.
								dataRecord.outTermsAction = null;
							}

							if ( ( dataRecord.outCreditAction != "OFF" ) && ( dataRecord.outCreditAction != "BLOCK" ) && ( dataRecord.outCreditAction != "WARN" ) && ( dataRecord.outCreditAction != "WARNCC" ) ) {
								// Applies the same four-value rule to the out-of-credit action.
								dataRecord.outCreditAction = null;
							}

							if ( dataExport.exportFieldMap.ContainsKey( "termsDescription" ) == true ) {
								if ( dbReader[dataExport.getDataMappingFieldAlias( "termsDescription" )] != System.DBNull.Value ) {
									dataRecord.termsDescription = dbReader[dataExport.getDataMappingFieldAlias( "termsDescription" )].ToString().Trim();
								}
							}

							if ( dataExport.exportFieldMap.ContainsKey( "termsValue1" ) == true ) {
								if ( dbReader[dataExport.getDataMappingFieldAlias( "termsValue1" )] != System.DBNull.Value ) {
									dataRecord.termsValue1 = dbReader[dataExport.getDataMappingFieldAlias( "termsValue1" )].ToString().Trim();
								}
							}

							if ( dataExport.exportFieldMap.ContainsKey( "termsValue2" ) == true ) {
								if ( dbReader[dataExport.getDataMappingFieldAlias( "termsValue2" )] != System.DBNull.Value ) {
									dataRecord.termsValue2 = dbReader[dataExport.getDataMappingFieldAlias( "termsValue2" )].ToString().Trim();
								}
							}

							// Flags must be exactly "Y" or "N". Anything else, such as "y" or
							// "Yes", becomes null, and so does a flag that was never read.
							if ( ( dataRecord.isOnHold != "Y" ) && ( dataRecord.isOnHold != "N" ) ) {
								dataRecord.isOnHold = null;
							}

							if ( ( dataRecord.isOutsideBalance != "Y" ) && ( dataRecord.isOutsideBalance != "N" ) ) {
								dataRecord.isOutsideBalance = null;
							}

							if ( ( dataRecord.isOutsideTerms != "Y" ) && ( dataRecord.isOutsideTerms != "N" ) ) {
								dataRecord.isOutsideTerms = null;
							}

							// APPEND LOCATIONS
							List<string> locations = null;

							// A row with a null keyCustomerAccountID gets no location IDs or
							// payment types.
							if ( dataRecord.keyCustomerAccountID != null && customerLocationIDs.TryGetValue( dataRecord.keyCustomerAccountID, out locations ) == true ) {
								// Only accounts found among the location rows get keyLocationIDs.
								// Others keep the field unset rather than getting an empty array.
								dataRecord.keyLocationIDs = locations.ToArray();
							}

							// APPEND PAYMENT TYPES
							List<string> paymentTypes = null;

							// ToUpper does not change the match, since the dictionary ignores
							// case. An account with no payment type rows keeps keyPaymentTypeIDs
							// unset.
							if ( dataRecord.keyCustomerAccountID != null && customerAccountPaymentTypeIDs.TryGetValue( dataRecord.keyCustomerAccountID.ToUpper(), out paymentTypes ) == true ) {
								dataRecord.keyPaymentTypeIDs = paymentTypes.ToArray();
							}

							dataRecords.Add( dataRecord );
						}

						// Reached only after all account rows are read, so the record list is
						// complete before success is set.
						configs.Add( "dataFields", generateColumnList( dataExport.exportFieldMap ) );
						success = true;
						retVal.message = Adaptor.setDataExportMessage( adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account", 1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME );
					}
					catch ( Exception ex ) {
						// A failure here, including a lookup by an alias the query did not return,
						// discards every record built so far.
						retVal.message = Adaptor.setDataExportMessage( adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account", 4, ex.Message, DATA_SOURCE_INTERNAL_NAME );
						retVal.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
					}

					// Placed after the catch, so the account connection is released whether or not
					// reading succeeded.
					dbConnection.Close();
				}
			}
			catch ( Exception ex ) {
				retVal.message = Adaptor.setDataExportMessage( adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account", 3, ex.Message, DATA_SOURCE_INTERNAL_NAME );
				// Catches errors raised outside the reading loops in any stage, such as opening a
				// connection or a failed data source cast, and reports them with the
				// incorrect-configuration status.
				retVal.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
			}

			// success is set only by the account query finishing. A skipped or failed earlier
			// stage therefore always leaves the error result in place.
			if ( success == true ) {
				retVal.dataRecords = dataRecords.ToArray();
				retVal.configs = configs;
				retVal.resultStatus = WebResultConstants.RESULT_SUCCESS;
			}

			return retVal;
		}
	}
}
