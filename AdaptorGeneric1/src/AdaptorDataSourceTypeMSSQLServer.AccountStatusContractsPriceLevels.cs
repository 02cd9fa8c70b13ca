/*
 * Reads customer account status, contracts and price levels from SQL Server data sources and
 * returns them as ecommerce standards documents, plus a price enquiry that always returns an empty
 * successful document. Each of the three query methods builds a connection from the mapping's data
 * source, runs the mapping's built query and copies only the fields present in the export field
 * map into records, reading each column by its mapped alias. Every method starts from an
 * unknown-error document. A failed query replaces that with a data source processing error. A
 * failed cast or connection replaces it with an incorrect configuration error. Records, the
 * dataFields config and success status are attached only after the main read loop finishes without
 * throwing. Contracts run up to three queries in a fixed order, so product and account links are
 * grouped by contract ID before the contract rows that use them are read.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using EcommerceStandardsDocuments;
using ConnectorLibrary;

namespace AdaptorGeneric1 {
	public partial class AdaptorDataSourceTypeMSSQLServer {
		/// <summary>
		/// Retreive the customer account status based on the Customer ID and the checks (yes or no) for on hold, over balance and outside terms. Always pass the Customer ID field, even if the checks are no.
		/// </summary>
		public static ESDocumentCustomerAccount getCustomerAccountStatus(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, string keyCustomerAccountID, string checkOnHold, string checkBalance, string checkTerms) {
			// we need a blank return document for errors
			ESDocumentCustomerAccount customerAccount = new ESDocumentCustomerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Status", 5, "", AdaptorDataSourceTypeMSSQLServer.DATA_SOURCE_INTERNAL_NAME), null, null);
			// we need a clean collection for holding data
			ESDRecordCustomerAccount parm = null;
			// Collects the mapped records; the loop below stops after the first row, so this list
			// ends with zero or one record.
			List<ESDRecordCustomerAccount> list = new List<ESDRecordCustomerAccount>();
			// Set only after the read loop completes; it alone decides whether records and success
			// status are attached at the end.
			bool successRetval = false;
			// Returned as the document's configs on success, holding the dataFields entry.
			Dictionary<string, string> retvalConfigs = new Dictionary<string, string>();
			// setup the SQL Server connection
			try {
				// The cast assumes the mapping's data source is an SQL Server source; any other
				// type throws here and is reported by the outer catch as incorrect configuration.
				AdaptorDataSourceMSSQLServer adaptorDataSourceMSSQLServer = (AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource;
				// The connection uses SQL Server authentication with the source's stored user name
				// and password, targeting its location as server and its name as database.
				SqlConnectionStringBuilder stringBuilder = new SqlConnectionStringBuilder();
				stringBuilder.DataSource = adaptorDataSourceMSSQLServer.dataSourceLocation;
				stringBuilder.InitialCatalog = adaptorDataSourceMSSQLServer.dataSourceName;
				stringBuilder.UserID = adaptorDataSourceMSSQLServer.dataSourceUserName;
				stringBuilder.Password = adaptorDataSourceMSSQLServer.dataSourceUserPassword;
				SqlConnection sql = new SqlConnection(stringBuilder.ConnectionString);
				// A failure to open lands in the outer catch, so no query message is set and the
				// status becomes incorrect configuration.
				sql.Open();
				// connected
				try {
					// build where clause
					string whereClause = " 1=0 ";
					// The default " 1=0 " is always false, so wherever the built query places
					// {whereClause}, no rows match unless keyCustomerAccountID is mapped.
					if (dataExport.exportFieldMap.ContainsKey("keyCustomerAccountID")) {
						// Only the source column name is spliced in as text; the account ID value
						// itself is bound later through the @keyCustomerAccountID parameter.
						whereClause = " " + dataExport.getDataMappingSourceField("keyCustomerAccountID") + "=@keyCustomerAccountID ";
					}
					// run SQL Server query
					string query = dataExport.builtDataQuery.Replace("N'{keyCustomerAccountID}'", "@keyCustomerAccountID").Replace("'{keyCustomerAccountID}'", "@keyCustomerAccountID").Replace("{keyCustomerAccountID}", "@keyCustomerAccountID").Replace("{checkOnHold}", checkOnHold == "Y" ? "Y" : "N").Replace("{checkBalance}", checkBalance == "Y" ? "Y" : "N").Replace("{checkTerms}", checkTerms == "Y" ? "Y" : "N").Replace("{whereClause}", whereClause);
					// The quoted forms N'{keyCustomerAccountID}' and '{keyCustomerAccountID}' are
					// replaced before the bare token; otherwise the bare replacement would leave
					// quotes around @keyCustomerAccountID and SQL Server would read it as a
					// literal string. Each check flag becomes Y only for exactly "Y" and N for
					// anything else, including null or "y", so {checkOnHold} with checkOnHold =
					// "yes" becomes N.
					SqlCommand cmd = new SqlCommand(query, sql);
					// Binds the caller's account ID to every parameter reference produced by the
					// replacements above, including the one inside the where clause.
					cmd.Parameters.AddWithValue("@keyCustomerAccountID", keyCustomerAccountID);
					// Reading a column by an alias that the result set lacks makes the reader
					// indexer throw, which ends in the inner catch as a processing error.
					SqlDataReader reader = cmd.ExecuteReader();
					// read the result
					while (reader.Read()) {
						// make a temp record
						parm = new ESDRecordCustomerAccount();
						// transfer sql server query fields into record if they are mapped
						if (dataExport.exportFieldMap.ContainsKey("keyCustomerAccountID") && reader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")] != DBNull.Value) {
							// Each mapped text column is converted with ToString and trimmed; the
							// ContainsKey test runs first, so unmapped fields never touch the
							// reader.
							parm.keyCustomerAccountID = reader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")].ToString().Trim();
						}
						if (dataExport.exportFieldMap.ContainsKey("customerAccountCode") && reader[dataExport.getDataMappingFieldAlias("customerAccountCode")] != DBNull.Value) {
							parm.customerAccountCode = reader[dataExport.getDataMappingFieldAlias("customerAccountCode")].ToString().Trim();
						}
						if (dataExport.exportFieldMap.ContainsKey("accountName") && reader[dataExport.getDataMappingFieldAlias("accountName")] != DBNull.Value) {
							parm.accountName = reader[dataExport.getDataMappingFieldAlias("accountName")].ToString().Trim();
						}
						if (dataExport.exportFieldMap.ContainsKey("contactName") && reader[dataExport.getDataMappingFieldAlias("contactName")] != DBNull.Value) {
							parm.contactName = reader[dataExport.getDataMappingFieldAlias("contactName")].ToString().Trim();
						}
						if (dataExport.exportFieldMap.ContainsKey("orgName") && reader[dataExport.getDataMappingFieldAlias("orgName")] != DBNull.Value) {
							parm.orgName = reader[dataExport.getDataMappingFieldAlias("orgName")].ToString().Trim();
						}
						// The on-hold column is read only when the caller asked for that check;
						// when it is not requested, the flag keeps the record's own value and then
						// goes through the Y/N check below.
						if (dataExport.exportFieldMap.ContainsKey("isOnHold") && reader[dataExport.getDataMappingFieldAlias("isOnHold")] != DBNull.Value && checkOnHold == "Y") {
							parm.isOnHold = reader[dataExport.getDataMappingFieldAlias("isOnHold")].ToString().Trim();
						}
						// Same gating as on hold, driven by checkBalance.
						if (dataExport.exportFieldMap.ContainsKey("isOutsideBalance") && reader[dataExport.getDataMappingFieldAlias("isOutsideBalance")] != DBNull.Value && checkBalance == "Y") {
							parm.isOutsideBalance = reader[dataExport.getDataMappingFieldAlias("isOutsideBalance")].ToString().Trim();
						}
						// Same gating as on hold, driven by checkTerms.
						if (dataExport.exportFieldMap.ContainsKey("isOutsideTerms") && reader[dataExport.getDataMappingFieldAlias("isOutsideTerms")] != DBNull.Value && checkTerms == "Y") {
							parm.isOutsideTerms = reader[dataExport.getDataMappingFieldAlias("isOutsideTerms")].ToString().Trim();
						}
						// A mapped balance that Convert.ToDecimal cannot handle, such as the text
						// "n/a", is stored as 0 rather than failing the whole query.
						if (dataExport.exportFieldMap.ContainsKey("balance") && reader[dataExport.getDataMappingFieldAlias("balance")] != DBNull.Value) {
							try {
								parm.balance = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("balance")]);
							}
							catch (Exception) {
								parm.balance = 0M;
							}
						}
						// Limit uses the same conversion rule as balance, falling back to 0 on any
						// conversion error.
						if (dataExport.exportFieldMap.ContainsKey("limit") && reader[dataExport.getDataMappingFieldAlias("limit")] != DBNull.Value) {
							try {
								parm.limit = Convert.ToDecimal(reader[dataExport.getDataMappingFieldAlias("limit")]);
							}
							catch (Exception) {
								parm.limit = 0M;
							}
						}
						// The terms type is read as trimmed text and then checked against the five
						// known payment terms constants.
						if (dataExport.exportFieldMap.ContainsKey("termsType") && reader[dataExport.getDataMappingFieldAlias("termsType")] != DBNull.Value) {
							parm.termsType = reader[dataExport.getDataMappingFieldAlias("termsType")].ToString().Trim();
							// Any value outside those five constants, for example an unrecognised
							// code from the source, becomes the NA terms constant; an unmapped or
							// null column leaves the field untouched.
							if (parm.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_CASH_ON_DELIVERY && parm.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH && parm.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH_AFTER_DAY_OF_MONTH && parm.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_GIVEN_NO_DAYS && parm.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NO_DAYS_AFTER_END_OF_MONTH) {
								parm.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NA;
							}
						}
						if (dataExport.exportFieldMap.ContainsKey("onHoldAction") && reader[dataExport.getDataMappingFieldAlias("onHoldAction")] != DBNull.Value) {
							parm.onHoldAction = reader[dataExport.getDataMappingFieldAlias("onHoldAction")].ToString().Trim();
						}
						if (dataExport.exportFieldMap.ContainsKey("outTermsAction") && reader[dataExport.getDataMappingFieldAlias("outTermsAction")] != DBNull.Value) {
							parm.outTermsAction = reader[dataExport.getDataMappingFieldAlias("outTermsAction")].ToString().Trim();
						}
						if (dataExport.exportFieldMap.ContainsKey("outCreditAction") && reader[dataExport.getDataMappingFieldAlias("outCreditAction")] != DBNull.Value) {
							parm.outCreditAction = reader[dataExport.getDataMappingFieldAlias("outCreditAction")].ToString().Trim();
						}
						// Values other than exactly "Y" or "N" are cleared to null, so "y", "1" or
						// an empty string all become null.
						if (parm.isOnHold != "Y" && parm.isOnHold != "N") {
							parm.isOnHold = null;
						}
						// Actions are matched case-sensitively against OFF, BLOCK, WARN and
						// WARNCC; "warn" or "Block" becomes null, and an unmapped action stays
						// null.
						if (parm.onHoldAction != "OFF" && parm.onHoldAction != "BLOCK" && parm.onHoldAction != "WARN" && parm.onHoldAction != "WARNCC") {
							parm.onHoldAction = null;
						}
						// Out-of-terms action uses the same four allowed values and the same null
						// fallback.
						if (parm.outTermsAction != "OFF" && parm.outTermsAction != "BLOCK" && parm.outTermsAction != "WARN" && parm.outTermsAction != "WARNCC") {
							parm.outTermsAction = null;
						}
						// Out-of-credit action uses the same four allowed values and the same null
						// fallback.
						if (parm.outCreditAction != "OFF" && parm.outCreditAction != "BLOCK" && parm.outCreditAction != "WARN" && parm.outCreditAction != "WARNCC") {
							parm.outCreditAction = null;
						}
						// The terms description and the two terms values are copied as trimmed
						// text without validation.
						if (dataExport.exportFieldMap.ContainsKey("termsDescription") && reader[dataExport.getDataMappingFieldAlias("termsDescription")] != DBNull.Value) {
							parm.termsDescription = reader[dataExport.getDataMappingFieldAlias("termsDescription")].ToString().Trim();
						}
						if (dataExport.exportFieldMap.ContainsKey("termsValue1") && reader[dataExport.getDataMappingFieldAlias("termsValue1")] != DBNull.Value) {
							parm.termsValue1 = reader[dataExport.getDataMappingFieldAlias("termsValue1")].ToString().Trim();
						}
						if (dataExport.exportFieldMap.ContainsKey("termsValue2") && reader[dataExport.getDataMappingFieldAlias("termsValue2")] != DBNull.Value) {
							parm.termsValue2 = reader[dataExport.getDataMappingFieldAlias("termsValue2")].ToString().Trim();
						}
						// After these checks each of the three flags is Y, N or null, whatever
						// text the source returned.
						if (parm.isOnHold != "Y" && parm.isOnHold != "N") {
							parm.isOnHold = null;
						}
						if (parm.isOutsideBalance != "Y" && parm.isOutsideBalance != "N") {
							parm.isOutsideBalance = null;
						}
						if (parm.isOutsideTerms != "Y" && parm.isOutsideTerms != "N") {
							parm.isOutsideTerms = null;
						}
						// add completed temp record to the array
						list.Add(parm);
						// Leaves the loop after the first row, so extra rows returned by the query
						// are ignored.
						break;
					}
					// note all the queried fields for verification and load into a new list document
					retvalConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
					// An empty result also reaches this point, giving success with an empty record
					// array; the success message carries the final query text.
					successRetval = true;
					// add success message to the return document
					customerAccount.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Status", 1, query, AdaptorDataSourceTypeMSSQLServer.DATA_SOURCE_INTERNAL_NAME);
				}
				catch (Exception ex) {
					// add internal error message from query
					customerAccount.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Status", 4, ex.Message, AdaptorDataSourceTypeMSSQLServer.DATA_SOURCE_INTERNAL_NAME);
					// Query-stage failures keep the open connection path and fall through to Close
					// below.
					customerAccount.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
				}
				// Reached after both the successful and the failed query paths, but not when
				// opening or casting threw.
				sql.Close();
			}
			catch (Exception ex) {
				// add internal error message from connection
				customerAccount.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Customer Account Status", 3, ex.Message, AdaptorDataSourceTypeMSSQLServer.DATA_SOURCE_INTERNAL_NAME);
				// Covers a failed cast, connection string build or Open; the document keeps no
				// records.
				customerAccount.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
			}
			// Success overrides whatever status and records were set before; on failure the
			// document returns with its error status and no records attached.
			if (successRetval) {
				customerAccount.dataRecords = list.ToArray();
				customerAccount.configs = retvalConfigs;
				customerAccount.resultStatus = WebResultConstants.RESULT_SUCCESS;
			}
			// finish
			return customerAccount;
		}

		/// <summary>
		/// Retreive the customer account price based on the Customer ID and the Product ID. No data is returned from this data source.
		/// </summary>
		public static ESDocumentCustomerAccountEnquiryProductPrice getProductCustomerAccountPrice(AdaptorGeneric1 adaptor, string keyCustomerAccountID, string keyProductID, decimal quantity) {
			// we need a blank return document
			// The document always reports success with an empty record array. The account, product
			// and quantity arguments are not used.
			return new ESDocumentCustomerAccountEnquiryProductPrice(WebResultConstants.RESULT_SUCCESS, "No data is set to return from the accounting connector.", new ESDRecordCustomerAccountEnquiryProductPrice[] {}, new Dictionary<string, string>());
		}

		/// <summary>
		/// Retreive the list of contracts.
		/// </summary>
		public static ESDocumentCustomerAccountContract getContracts(AdaptorGeneric1 adaptor, AdaptorDataMapping contractExport, AdaptorDataMapping contractCustomerAccountExport, AdaptorDataMapping contractProductExport) {
			// we need a blank return document for errors
			ESDocumentCustomerAccountContract customerAccountContract = new ESDocumentCustomerAccountContract(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Contract", 5, "", AdaptorDataSourceTypeMSSQLServer.DATA_SOURCE_INTERNAL_NAME), null, null);
			// we need a clean collection for holding data
			List<ESDRecordCustomerAccountContract> list = new List<ESDRecordCustomerAccountContract>();
			// Reused for each contract row; a new instance is created per accepted row before
			// being added to the list.
			ESDRecordCustomerAccountContract record = null;
			// Maps each contract ID to the product IDs linked to it, filled by the first stage and
			// read by the main stage.
			Dictionary<string, List<string>> productMapping = new Dictionary<string, List<string>>();
			// Maps each contract ID to the account IDs linked to it, filled by the second stage
			// and read by the main stage.
			Dictionary<string, List<string>> accountMapping = new Dictionary<string, List<string>>();
			bool successRetval = false;
			Dictionary<string, string> retvalConfigs = new Dictionary<string, string>();
			// Cleared by a failed product or account query so later stages are skipped and that
			// stage's error status is returned.
			bool fetchData = true;
			try {
				// product mappings
				if (contractProductExport != null && contractProductExport.adaptorDataSource != null && contractProductExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER && contractProductExport.exportFieldMap.ContainsKey("keyContractID") && contractProductExport.exportFieldMap.ContainsKey("keyProductID")) {
					// Reached only when the product export exists, uses an SQL Server source and
					// maps both keyContractID and keyProductID; otherwise this stage is skipped
					// and no contract gets product IDs.
					AdaptorDataSourceMSSQLServer adaptorDataSourceMSSQLServer = (AdaptorDataSourceMSSQLServer)contractProductExport.adaptorDataSource;
					SqlConnectionStringBuilder stringBuilder = new SqlConnectionStringBuilder();
					stringBuilder.DataSource = adaptorDataSourceMSSQLServer.dataSourceLocation;
					stringBuilder.InitialCatalog = adaptorDataSourceMSSQLServer.dataSourceName;
					stringBuilder.UserID = adaptorDataSourceMSSQLServer.dataSourceUserName;
					stringBuilder.Password = adaptorDataSourceMSSQLServer.dataSourceUserPassword;
					SqlConnection sql = new SqlConnection(stringBuilder.ConnectionString);
					sql.Open();
					// connected
					try {
						// run SQL Server query
						SqlCommand cmd = new SqlCommand(contractProductExport.builtDataQuery, sql);
						// The built query runs unchanged with no parameters bound.
						SqlDataReader reader = cmd.ExecuteReader();
						// read the result
						while (reader.Read()) {
							// Rows where either key is database null are skipped.
							if (reader[contractProductExport.getDataMappingFieldAlias("keyContractID")] != DBNull.Value && reader[contractProductExport.getDataMappingFieldAlias("keyProductID")] != DBNull.Value) {
								string keyContractID = reader[contractProductExport.getDataMappingFieldAlias("keyContractID")].ToString().Trim();
								string keyProductID = reader[contractProductExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
								// Rows where either trimmed key is empty or whitespace are also
								// skipped.
								if (!String.IsNullOrWhiteSpace(keyContractID) && !String.IsNullOrWhiteSpace(keyProductID)) {
									List<string> existing = null;
									// Groups products by contract in read order; rows (C1,P1),
									// (C1,P2), (C2,P3) give C1 → [P1,P2] and C2 → [P3], keeping
									// any repeated pair as a repeat.
									if (productMapping.TryGetValue(keyContractID, out existing)) {
										existing.Add(keyProductID);
									}
									else {
										productMapping.Add(keyContractID, new List<string>() { keyProductID });
									}
								}
							}
						}
						// The reader is closed before the connection so the same pattern can be
						// repeated for the next stage.
						reader.Close();
					}
					catch (Exception ex) {
						customerAccountContract.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Contract", 4, ex.Message, AdaptorDataSourceTypeMSSQLServer.DATA_SOURCE_INTERNAL_NAME);
						customerAccountContract.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
						// Stops the account and contract stages; successRetval stays false, so
						// this error status is returned.
						fetchData = false;
					}
					sql.Close();
				}
				// Runs only if the product stage succeeded or was skipped.
				if (fetchData) {
					// customer account mappings
					if (contractCustomerAccountExport != null && contractCustomerAccountExport.adaptorDataSource != null && contractCustomerAccountExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER && contractCustomerAccountExport.exportFieldMap.ContainsKey("keyContractID") && contractCustomerAccountExport.exportFieldMap.ContainsKey("keyAccountID")) {
						// Same entry rules as the product stage, with keyAccountID in place of
						// keyProductID.
						AdaptorDataSourceMSSQLServer adaptorDataSourceMSSQLServer = (AdaptorDataSourceMSSQLServer)contractCustomerAccountExport.adaptorDataSource;
						SqlConnectionStringBuilder stringBuilder = new SqlConnectionStringBuilder();
						stringBuilder.DataSource = adaptorDataSourceMSSQLServer.dataSourceLocation;
						stringBuilder.InitialCatalog = adaptorDataSourceMSSQLServer.dataSourceName;
						stringBuilder.UserID = adaptorDataSourceMSSQLServer.dataSourceUserName;
						stringBuilder.Password = adaptorDataSourceMSSQLServer.dataSourceUserPassword;
						SqlConnection sql = new SqlConnection(stringBuilder.ConnectionString);
						sql.Open();
						// connected
						try {
							// run SQL Server query
							SqlCommand cmd = new SqlCommand(contractCustomerAccountExport.builtDataQuery, sql);
							SqlDataReader reader = cmd.ExecuteReader();
							// read the result
							while (reader.Read()) {
								// Null keys are skipped here as in the product stage.
								if (reader[contractCustomerAccountExport.getDataMappingFieldAlias("keyContractID")] != DBNull.Value && reader[contractCustomerAccountExport.getDataMappingFieldAlias("keyAccountID")] != DBNull.Value) {
									string keyContractID = reader[contractCustomerAccountExport.getDataMappingFieldAlias("keyContractID")].ToString().Trim();
									string keyAccountID = reader[contractCustomerAccountExport.getDataMappingFieldAlias("keyAccountID")].ToString().Trim();
									// Blank keys are skipped before grouping.
									if (!String.IsNullOrWhiteSpace(keyContractID) && !String.IsNullOrWhiteSpace(keyAccountID)) {
										List<string> existing = null;
										// Groups account IDs by contract the same way as products
										// are grouped above.
										if (accountMapping.TryGetValue(keyContractID, out existing)) {
											existing.Add(keyAccountID);
										}
										else {
											accountMapping.Add(keyContractID, new List<string>() { keyAccountID });
										}
									}
								}
							}
							reader.Close();
						}
						catch (Exception ex) {
							customerAccountContract.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Contract", 4, ex.Message, AdaptorDataSourceTypeMSSQLServer.DATA_SOURCE_INTERNAL_NAME);
							customerAccountContract.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
							// Stops the contract stage and keeps this processing error as the
							// result.
							fetchData = false;
						}
						sql.Close();
					}
				}
				// The main stage has no entry checks of its own; a null contract export or a non
				// SQL Server source throws and ends in the outer catch as incorrect configuration.
				if (fetchData) {
					// main contract process
					AdaptorDataSourceMSSQLServer adaptorDataSourceMSSQLServer = (AdaptorDataSourceMSSQLServer)contractExport.adaptorDataSource;
					SqlConnectionStringBuilder stringBuilder = new SqlConnectionStringBuilder();
					stringBuilder.DataSource = adaptorDataSourceMSSQLServer.dataSourceLocation;
					stringBuilder.InitialCatalog = adaptorDataSourceMSSQLServer.dataSourceName;
					stringBuilder.UserID = adaptorDataSourceMSSQLServer.dataSourceUserName;
					stringBuilder.Password = adaptorDataSourceMSSQLServer.dataSourceUserPassword;
					SqlConnection sql = new SqlConnection(stringBuilder.ConnectionString);
					sql.Open();
					// connected
					try {
						// run SQL Server query
						SqlCommand cmd = new SqlCommand(contractExport.builtDataQuery, sql);
						// The contract query also runs as built, with no parameters.
						SqlDataReader reader = cmd.ExecuteReader();
						// read the result
						while (reader.Read()) {
							// read query fields into record if they are mapped
							if (contractExport.exportFieldMap.ContainsKey("keyContractID") && reader[contractExport.getDataMappingFieldAlias("keyContractID")] != DBNull.Value) {
								// make a temp record
								record = new ESDRecordCustomerAccountContract();
								// Only rows with a mapped, non-null keyContractID become records;
								// rows without it are dropped.
								record.keyContractID = reader[contractExport.getDataMappingFieldAlias("keyContractID")].ToString().Trim();
								if (contractExport.exportFieldMap.ContainsKey("contractCode") && reader[contractExport.getDataMappingFieldAlias("contractCode")] != DBNull.Value) {
									record.contractCode = reader[contractExport.getDataMappingFieldAlias("contractCode")].ToString().Trim();
								}
								if (contractExport.exportFieldMap.ContainsKey("description") && reader[contractExport.getDataMappingFieldAlias("description")] != DBNull.Value) {
									record.description = reader[contractExport.getDataMappingFieldAlias("description")].ToString().Trim();
								}
								if (contractExport.exportFieldMap.ContainsKey("type") && reader[contractExport.getDataMappingFieldAlias("type")] != DBNull.Value) {
									record.type = reader[contractExport.getDataMappingFieldAlias("type")].ToString().Trim();
								}
								// need to convert date
								if (contractExport.exportFieldMap.ContainsKey("expireDate") && reader[contractExport.getDataMappingFieldAlias("expireDate")] != DBNull.Value) {
									// Expiry is stored as milliseconds since the Unix epoch and
									// may arrive either as a number or as a date string.
									string readerExpireDate = reader[contractExport.getDataMappingFieldAlias("expireDate")].ToString().Trim();
									long tmpLong = 0;
									// A value that parses as a whole number, such as
									// "1700000000000", is taken to already be in milliseconds and
									// stored unchanged.
									if (long.TryParse(readerExpireDate, out tmpLong)) {
										record.expireDate = tmpLong;
									}
									else {
										try {
											// Otherwise the text is parsed as a date using the
											// current culture and converted to epoch milliseconds.
											record.expireDate = (long)(DateTime.Parse(readerExpireDate) - new DateTime(1970, 1, 1)).TotalMilliseconds;
										}
										catch {
											// Text that is neither a number nor a parseable date,
											// such as "none", gets a far-future expiry instead of
											// failing the query.
											record.expireDate = (long)(new DateTime(9999, 12, 12) - new DateTime(1970, 1, 1)).TotalMilliseconds;
										}
									}
								}
								// Force contract price becomes "Y" only for exactly "Y" after
								// trimming; any other non-null value, including "y", becomes "N".
								if (contractExport.exportFieldMap.ContainsKey("forceContractPrice") && reader[contractExport.getDataMappingFieldAlias("forceContractPrice")] != DBNull.Value) {
									string forceContractPrice = reader[contractExport.getDataMappingFieldAlias("forceContractPrice")].ToString().Trim();
									record.forceContractPrice = "N";
									if (forceContractPrice == "Y") {
										record.forceContractPrice = "Y";
									}
								}
								List<string> existingProducts = null;
								// The lookup uses the trimmed contract ID, matching how the stage
								// keys were trimmed; contract C1 from the example above receives
								// [P1,P2].
								if (productMapping.TryGetValue(record.keyContractID, out existingProducts)) {
									record.keyProductIDs = existingProducts.ToArray();
								}
								List<string> existingAccounts = null;
								// Contracts with no entry in a mapping keep their product or
								// account ID arrays unset.
								if (accountMapping.TryGetValue(record.keyContractID, out existingAccounts)) {
									record.keyAccountIDs = existingAccounts.ToArray();
								}
								// set the record
								list.Add(record);
							}
						}
						// Reached only when the contract query finished; product and account
						// failures never get this far.
						retvalConfigs.Add("dataFields", generateColumnList(contractExport.exportFieldMap));
						successRetval = true;
						customerAccountContract.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Contract", 1, contractExport.builtDataQuery, AdaptorDataSourceTypeMSSQLServer.DATA_SOURCE_INTERNAL_NAME);
					}
					catch (Exception ex) {
						// A contract query failure returns a processing error and discards the
						// partly filled list.
						customerAccountContract.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Contract", 4, ex.Message, AdaptorDataSourceTypeMSSQLServer.DATA_SOURCE_INTERNAL_NAME);
						customerAccountContract.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
					}
					sql.Close();
				}
			}
			catch (Exception ex) {
				// Catches failures in casting, connecting or opening in any of the three stages,
				// reporting them as incorrect configuration.
				customerAccountContract.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Contract", 3, ex.Message, AdaptorDataSourceTypeMSSQLServer.DATA_SOURCE_INTERNAL_NAME);
				customerAccountContract.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
			}
			// Success attaches every contract read, with the mapped product and account IDs
			// already set.
			if (successRetval) {
				customerAccountContract.dataRecords = list.ToArray();
				customerAccountContract.configs = retvalConfigs;
				customerAccountContract.resultStatus = WebResultConstants.RESULT_SUCCESS;
			}
			// finish
			return customerAccountContract;
		}

		/// <summary>
		/// Setup Price Level data
		/// </summary>
		public static ESDocumentPriceLevel getPriceLevels(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport) {
			// we need a blank return document for errors
			ESDocumentPriceLevel priceLevels = new ESDocumentPriceLevel(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Price Level", 5, "", AdaptorDataSourceTypeMSSQLServer.DATA_SOURCE_INTERNAL_NAME), null, null);
			// we need a clean collection for holding data
			ESDRecordPriceLevel parm = null;
			// Holds one record per row with a non-null price level ID.
			List<ESDRecordPriceLevel> list = new List<ESDRecordPriceLevel>();
			bool successRetval = false;
			Dictionary<string, string> retvalConfigs = new Dictionary<string, string>();
			// setup the SQL Server connection
			try {
				// The data source must be an SQL Server source; otherwise the cast throws into the
				// outer catch.
				AdaptorDataSourceMSSQLServer adaptorDataSourceMSSQLServer = (AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource;
				SqlConnectionStringBuilder stringBuilder = new SqlConnectionStringBuilder();
				stringBuilder.DataSource = adaptorDataSourceMSSQLServer.dataSourceLocation;
				stringBuilder.InitialCatalog = adaptorDataSourceMSSQLServer.dataSourceName;
				stringBuilder.UserID = adaptorDataSourceMSSQLServer.dataSourceUserName;
				stringBuilder.Password = adaptorDataSourceMSSQLServer.dataSourceUserPassword;
				SqlConnection sql = new SqlConnection(stringBuilder.ConnectionString);
				sql.Open();
				// connected
				try {
					// run SQL Server query
					SqlCommand cmd = new SqlCommand(dataExport.builtDataQuery, sql);
					// The built query runs unchanged with no parameters.
					SqlDataReader reader = cmd.ExecuteReader();
					// read the result
					while (reader.Read()) {
						// read query fields into record if they are mapped
						if (dataExport.exportFieldMap.ContainsKey("keyPriceLevelID") && reader[dataExport.getDataMappingFieldAlias("keyPriceLevelID")] != DBNull.Value) {
							// make a temp record
							parm = new ESDRecordPriceLevel();
							// Only rows with a mapped, non-null keyPriceLevelID reach this point;
							// the ID is trimmed text.
							parm.keyPriceLevelID = reader[dataExport.getDataMappingFieldAlias("keyPriceLevelID")].ToString().Trim();
							// The label is optional; when unmapped or null, the record keeps no
							// label.
							if (dataExport.exportFieldMap.ContainsKey("label") && reader[dataExport.getDataMappingFieldAlias("label")] != DBNull.Value) {
								parm.label = reader[dataExport.getDataMappingFieldAlias("label")].ToString().Trim();
							}
							// set the record
							list.Add(parm);
						}
					}
					// Reached after reading all rows; an empty result still counts as success with
					// an empty array.
					retvalConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
					successRetval = true;
					priceLevels.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Price Level", 1, dataExport.builtDataQuery, AdaptorDataSourceTypeMSSQLServer.DATA_SOURCE_INTERNAL_NAME);
				}
				catch (Exception ex) {
					priceLevels.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Price Level", 4, ex.Message, AdaptorDataSourceTypeMSSQLServer.DATA_SOURCE_INTERNAL_NAME);
					// A query or column lookup failure returns a processing error with no records.
					priceLevels.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
				}
				sql.Close();
			}
			catch (Exception ex) {
				priceLevels.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Price Level", 3, ex.Message, AdaptorDataSourceTypeMSSQLServer.DATA_SOURCE_INTERNAL_NAME);
				// Connection, cast or open failures are reported as incorrect configuration.
				priceLevels.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
			}
			// Only a finished read loop attaches the records and config and marks the document
			// successful.
			if (successRetval) {
				priceLevels.dataRecords = list.ToArray();
				priceLevels.configs = retvalConfigs;
				priceLevels.resultStatus = WebResultConstants.RESULT_SUCCESS;
			}
			// finish
			return priceLevels;
		}
	}
}
