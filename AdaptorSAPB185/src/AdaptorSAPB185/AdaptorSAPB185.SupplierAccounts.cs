/*
 * Implements the supplier-account exports for the SAP adaptor. Every method first builds an
 * Ecommerce Standards document with an unknown-error status, then replaces its message, status and
 * records as the work goes on. The supplier account and address exports look up named data
 * mappings in adaptorDataMappingList and open a SQL Server connection from the adaptor's
 * DataSource properties. They then run each mapping's built query and copy every row that has
 * non-null keys into a record, reading columns through the mapping's field aliases and trimming
 * the text. Success is marked only after the query block finishes, and connection failures and
 * query failures each set their own message and status. Sell units come from a fixed two-entry
 * list, while purchasers, makers and account enquiries return a document saying export is not
 * supported.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace AdaptorSAPB185
{
	public partial class AdaptorSAPB185 : ConnectorLibrary.Adaptor
	{
		/// <summary>
		/// Get the List of Wine/Spirit/Other Purchasers the retailer has an account with
		/// </summary>
		/// <returns>ESDocumentPurchaser with list of Purchasers in a ESDRecordPurchaser[]</returns>
		public override EcommerceStandardsDocuments.ESDocumentPurchaser getPurchasers()
		{
			// Starts with an unknown-error status and an empty record array. The assignment that
			// follows replaces it with a document whose message, built with the success message
			// constant, says the adaptor does not export data, while the status stays
			// RESULT_ERROR_UNKNOWN.
			EcommerceStandardsDocuments.ESDocumentPurchaser responseData = new EcommerceStandardsDocuments.ESDocumentPurchaser(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN,
				setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Purchasers", ConnectorLibrary.WebResultConstants.MESSAGE_ERROR_UNKNOWN, ""),
				new EcommerceStandardsDocuments.ESDRecordPurchaser[0]);

			// Status for processing the data export query
			bool dataRetrieved = false;

			// Setup the data export query
			ConnectorLibrary.AdaptorDataMapping dataExportMapping = null;

			// No ESDocumentPurchaser data to export
			responseData = new EcommerceStandardsDocuments.ESDocumentPurchaser(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN,
				setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Purchasers", ConnectorLibrary.WebResultConstants.MESSAGE_SUCCESS, "Adaptor does not support exporting data."), new EcommerceStandardsDocuments.ESDRecordPurchaser[0]);

			// The caller gets an empty ESDRecordPurchaser array rather than null, so dataRecords
			// can be walked without a null check.
			return responseData;
		}

		/// <summary>
		/// Get the list of linked accounts for the retailer on the Supplier system
		/// </summary>
		/// <returns>ESDocumentSupplierAccount with list of Accounts in a ESDRecordSupplierAccount[]</returns>
		public override EcommerceStandardsDocuments.ESDocumentSupplierAccount getSupplierAccounts()
		{
			// Records start as null, not as an empty array. They are set only in the dataRetrieved
			// block near the end, so every failure path returns null dataRecords together with the
			// error status set in its catch or else branch.
			EcommerceStandardsDocuments.ESDocumentSupplierAccount responseData = new EcommerceStandardsDocuments.ESDocumentSupplierAccount(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN,
				setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Accounts", ConnectorLibrary.WebResultConstants.MESSAGE_ERROR_UNKNOWN, ""), null);

			// Accounts data
			List<EcommerceStandardsDocuments.ESDRecordSupplierAccount> supplierAccountRecords = new List<EcommerceStandardsDocuments.ESDRecordSupplierAccount>();
			// Holds the record for the current row. A fresh instance is created for each kept row
			// before it is added, so entries in the list never share one object.
			EcommerceStandardsDocuments.ESDRecordSupplierAccount supplierAccountRecord = null;

			// Status for processing the data export query
			bool dataRetrieved = false;

			// Store information about the data extracted
			Dictionary<string, string> dataConfigs = new Dictionary<string, string>();

			// Store the field data types - ["string", "boolean", "numeric", "datetime"]
			Dictionary<string, int> dataFieldConfigs = new Dictionary<string, int>();

			// Setup the data export query
			ConnectorLibrary.AdaptorDataMapping dataExportMapping = null;
			// The mapping name must match the configured key exactly. With no entry the mapping
			// stays null and the method reports a mapping setup error instead of running a query.
			if (this.adaptorDataMappingList.ContainsKey("exportsupplieraccount"))
			{
				dataExportMapping = this.adaptorDataMappingList["exportsupplieraccount"];
			}

			// An empty built query is treated like a missing mapping and falls to the else branch,
			// which sets RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION.
			if (dataExportMapping != null && dataExportMapping.builtDataQuery.Length > 0)
			{
				//
				// Extract list of Purchasers - customers
				// Create a separate ESDRecordSupplierAccount for each external application user
				//
				try
				{
					// Create the SQL connection string builder
					SqlConnectionStringBuilder sqlConnectionString = new SqlConnectionStringBuilder();
					// Server, database and SQL login credentials all come from adaptor properties.
					// Any exception while building the string or opening the connection reaches
					// the outer catch and is reported as an adaptor setup error.
					sqlConnectionString.DataSource = properties.getAdaptorProperty("DataSourceURI");
					sqlConnectionString.InitialCatalog = properties.getAdaptorProperty("DataSourceSchema");
					sqlConnectionString.UserID = properties.getAdaptorProperty("DataSourceUserID");
					sqlConnectionString.Password = properties.getAdaptorProperty("DataSourcePassword");

					// Create, open and close the SQL connection
					SqlConnection sqlConnection = new SqlConnection(sqlConnectionString.ConnectionString);
					// Open sits inside the outer try, so an unreachable server or bad credentials
					// reach the exceptionSQLConnect handler and not the query handler.
					sqlConnection.Open();

					//
					// Execute the SQL query
					//
					try
					{
						// The mapping's prebuilt query text is run as it stands, with no
						// parameters added.
						SqlCommand sqlCommand = new SqlCommand(dataExportMapping.builtDataQuery, sqlConnection);
						// Reading and mapping happen inside the inner try, so an error in any row
						// fails the whole export, and rows already collected are dropped because
						// dataRetrieved stays false.
						SqlDataReader sqlReader = sqlCommand.ExecuteReader();

						// Each row yields at most one record. Rows whose key alias is not in
						// exportFieldMap, or whose key column is DBNull, are skipped, so the
						// output can hold fewer records than the query returned rows. If a mapped
						// alias is not a column of the result set, the reader indexer throws and
						// the export ends in the query catch.
						while (sqlReader.Read())
						{
							// Check the key field exists in the results
							if (dataExportMapping.exportFieldMap.ContainsKey("keySupplierAccountID") &&
								sqlReader[dataExportMapping.getDataMappingFieldAlias("keySupplierAccountID")] != System.DBNull.Value)

							// Only add data with a key value
							{
								// Every optional field below follows one rule: it is set only when
								// its name is in exportFieldMap and its column is not DBNull.
								// Otherwise the field keeps the record's default. The ContainsKey
								// test short-circuits, so unmapped fields never touch the reader.
								supplierAccountRecord = new EcommerceStandardsDocuments.ESDRecordSupplierAccount();

								//
								// Map the data obtained from the SQL query to the ESDRecordSupplierAccount
								//

								// keySupplierAccountID
								supplierAccountRecord.keySupplierAccountID
									= sqlReader[dataExportMapping.getDataMappingFieldAlias("keySupplierAccountID")].ToString().Trim();

								// keyPriceLevelID
								if (dataExportMapping.exportFieldMap.ContainsKey("keyPriceLevelID") &&
									sqlReader[dataExportMapping.getDataMappingFieldAlias("keyPriceLevelID")] != System.DBNull.Value)
								{
									// Text values go through ToString and Trim, so a padded
									// fixed-width value such as "PL1   " is stored as "PL1".
									supplierAccountRecord.keyPriceLevelID = sqlReader[dataExportMapping.getDataMappingFieldAlias("keyPriceLevelID")].ToString().Trim();
								}

								// supplierAccountCode
								if (dataExportMapping.exportFieldMap.ContainsKey("supplierAccountCode") &&
									sqlReader[dataExportMapping.getDataMappingFieldAlias("supplierAccountCode")] != System.DBNull.Value)
								{
									// The account code uses the same trim-and-copy mapping as the
									// other text fields. No format or length check is made.
									supplierAccountRecord.supplierAccountCode = sqlReader[dataExportMapping.getDataMappingFieldAlias("supplierAccountCode")].ToString().Trim();
								}

								// accountName
								if (dataExportMapping.exportFieldMap.ContainsKey("accountName") &&
									sqlReader[dataExportMapping.getDataMappingFieldAlias("accountName")] != System.DBNull.Value)
								{
									// The account name is copied as trimmed text, and a column
									// that is present but blank gives an empty string rather than
									// leaving the field unset.
									supplierAccountRecord.accountName = sqlReader[dataExportMapping.getDataMappingFieldAlias("accountName")].ToString().Trim();
								}

								// contactName
								if (dataExportMapping.exportFieldMap.ContainsKey("contactName") &&
									sqlReader[dataExportMapping.getDataMappingFieldAlias("contactName")] != System.DBNull.Value)
								{
									// The contact name maps the same way as the account name.
									supplierAccountRecord.contactName = sqlReader[dataExportMapping.getDataMappingFieldAlias("contactName")].ToString().Trim();
								}

								// orgName
								if (dataExportMapping.exportFieldMap.ContainsKey("orgName") &&
									sqlReader[dataExportMapping.getDataMappingFieldAlias("orgName")] != System.DBNull.Value)
								{
									// orgName is copied as trimmed text from its own alias,
									// separate from accountName.
									supplierAccountRecord.orgName = sqlReader[dataExportMapping.getDataMappingFieldAlias("orgName")].ToString().Trim();
								}

								// authorityNumbers
								if (dataExportMapping.exportFieldMap.ContainsKey("authorityNumbers") &&
									sqlReader[dataExportMapping.getDataMappingFieldAlias("authorityNumbers")] != System.DBNull.Value)
								{
									// The single column value becomes a one-element array. For
									// example, a column value "A1 " yields authorityNumbers = {
									// "A1" }, so this query can supply at most one authority
									// number per account.
									supplierAccountRecord.authorityNumbers = new String[]
									{
										sqlReader[dataExportMapping.getDataMappingFieldAlias("authorityNumbers")].ToString().Trim()
									};
								}

								// authorityNumberLabels
								if (dataExportMapping.exportFieldMap.ContainsKey("authorityNumberLabels") &&
									sqlReader[dataExportMapping.getDataMappingFieldAlias("authorityNumberLabels")] != System.DBNull.Value)
								{
									// Uses the same one-element wrapping as authorityNumbers, so
									// when both columns are present both arrays have length 1.
									supplierAccountRecord.authorityNumberLabels = new String[]
									{
										sqlReader[dataExportMapping.getDataMappingFieldAlias("authorityNumberLabels")].ToString().Trim()
									};
								}

								// authorityNumberTypes
								if (dataExportMapping.exportFieldMap.ContainsKey("authorityNumberTypes") &&
									sqlReader[dataExportMapping.getDataMappingFieldAlias("authorityNumberTypes")] != System.DBNull.Value)
								{
									// Convert.ToInt32 on the text accepts surrounding whitespace,
									// so " 3" becomes { 3 }. A non-numeric value such as "A"
									// throws FormatException, and a value too large for Int32
									// throws OverflowException. Both are swallowed, leaving
									// authorityNumberTypes unset while the rest of the row is
									// still added.
									try
									{
										// The parsed number is wrapped in a one-element array to
										// match the single-value authorityNumbers and
										// authorityNumberLabels above.
										supplierAccountRecord.authorityNumberTypes = new Int32[]
										{
											Convert.ToInt32(sqlReader[dataExportMapping.getDataMappingFieldAlias("authorityNumberTypes")].ToString())
										};
									}
									catch
									{
										//
										// Ignore when authorityNumberTypes was not numeric
										// restriction on data type from transform mapping definition
										//
									}
								}

								// email
								if (dataExportMapping.exportFieldMap.ContainsKey("email") &&
									sqlReader[dataExportMapping.getDataMappingFieldAlias("email")] != System.DBNull.Value)
								{
									// The email is copied as trimmed text with no format check.
									supplierAccountRecord.email = sqlReader[dataExportMapping.getDataMappingFieldAlias("email")].ToString().Trim();
								}

								// phone
								if (dataExportMapping.exportFieldMap.ContainsKey("phone") &&
									sqlReader[dataExportMapping.getDataMappingFieldAlias("phone")] != System.DBNull.Value)
								{
									// The phone number is copied as trimmed text, keeping any
									// spaces or punctuation inside the value.
									supplierAccountRecord.phone = sqlReader[dataExportMapping.getDataMappingFieldAlias("phone")].ToString().Trim();
								}

								// accountClass
								if (dataExportMapping.exportFieldMap.ContainsKey("accountClass") &&
									sqlReader[dataExportMapping.getDataMappingFieldAlias("accountClass")] != System.DBNull.Value)
								{
									// accountClass is copied as text and is not compared against
									// any known set of classes.
									supplierAccountRecord.accountClass = sqlReader[dataExportMapping.getDataMappingFieldAlias("accountClass")].ToString().Trim();
								}

								// paymentTypes
								if (dataExportMapping.exportFieldMap.ContainsKey("paymentTypes") &&
									sqlReader[dataExportMapping.getDataMappingFieldAlias("paymentTypes")] != System.DBNull.Value)
								{
									// paymentTypes is stored as one trimmed string. The code does
									// not split it into separate values.
									supplierAccountRecord.paymentTypes = sqlReader[dataExportMapping.getDataMappingFieldAlias("paymentTypes")].ToString().Trim();
								}

								// keyPurchaserID
								if (dataExportMapping.exportFieldMap.ContainsKey("keyPurchaserID") &&
									sqlReader[dataExportMapping.getDataMappingFieldAlias("keyPurchaserID")] != System.DBNull.Value)
								{
									// keyPurchaserID is optional and, unlike keySupplierAccountID,
									// does not decide whether the row is kept.
									supplierAccountRecord.keyPurchaserID = sqlReader[dataExportMapping.getDataMappingFieldAlias("keyPurchaserID")].ToString().Trim();
								}

								// territory
								if (dataExportMapping.exportFieldMap.ContainsKey("territory") &&
									sqlReader[dataExportMapping.getDataMappingFieldAlias("territory")] != System.DBNull.Value)
								{
									// territory is copied as trimmed text.
									supplierAccountRecord.territory = sqlReader[dataExportMapping.getDataMappingFieldAlias("territory")].ToString().Trim();
								}

								// shippingMethod
								if (dataExportMapping.exportFieldMap.ContainsKey("shippingMethod") &&
									sqlReader[dataExportMapping.getDataMappingFieldAlias("shippingMethod")] != System.DBNull.Value)
								{
									// shippingMethod is copied as trimmed text.
									supplierAccountRecord.shippingMethod = sqlReader[dataExportMapping.getDataMappingFieldAlias("shippingMethod")].ToString().Trim();
								}

								// isOnHold - Default to "N" with nothing present in the export field
								if (dataExportMapping.exportFieldMap.ContainsKey("isOnHold") &&
									sqlReader[dataExportMapping.getDataMappingFieldAlias("isOnHold")] != System.DBNull.Value)
								{
									// Only an exact, case-sensitive "Y" after trimming gives "Y",
									// so "y", "Yes" or "1" all become "N". When the column is
									// unmapped or DBNull this whole block is skipped and isOnHold
									// keeps whatever the record constructor gave it.
									String isOnHoldStatus = sqlReader[dataExportMapping.getDataMappingFieldAlias("isOnHold")].ToString().Trim();
									// Setting "N" first means any value other than "Y" ends up as
									// "N", not as the raw column text.
									supplierAccountRecord.isOnHold = "N";
									if(isOnHoldStatus == "Y")
										supplierAccountRecord.isOnHold = "Y";
								}

								// isOutsideBalance - Default to "N" with nothing present in the export field
								if (dataExportMapping.exportFieldMap.ContainsKey("isOutsideBalance") &&
									sqlReader[dataExportMapping.getDataMappingFieldAlias("isOutsideBalance")] != System.DBNull.Value)
								{
									// isOutsideBalance uses the same strict "Y" test as isOnHold.
									// For example, " Y " trims to "Y" and is kept, while "TRUE"
									// becomes "N".
									String isOutsideBalanceStatus = sqlReader[dataExportMapping.getDataMappingFieldAlias("isOutsideBalance")].ToString().Trim();
									supplierAccountRecord.isOutsideBalance = "N";
									if(isOutsideBalanceStatus == "Y")
										supplierAccountRecord.isOutsideBalance = "Y";
								}

								// isOutsideTerms - Default to "N" with nothing present in the export field
								if (dataExportMapping.exportFieldMap.ContainsKey("isOutsideTerms") &&
									sqlReader[dataExportMapping.getDataMappingFieldAlias("isOutsideTerms")] != System.DBNull.Value)
								{
									// isOutsideTerms uses the same strict "Y" test as isOnHold.
									String isOutsideTermsStatus = sqlReader[dataExportMapping.getDataMappingFieldAlias("isOutsideTerms")].ToString().Trim();
									supplierAccountRecord.isOutsideTerms = "N";
									if(isOutsideTermsStatus == "Y")
										supplierAccountRecord.isOutsideTerms = "Y";
								}

								// balance
								if (dataExportMapping.exportFieldMap.ContainsKey("balance") &&
									sqlReader[dataExportMapping.getDataMappingFieldAlias("balance")] != System.DBNull.Value)
								{
									try
									{
										// Convert.ToDecimal is applied to the raw column object,
										// so numeric SQL types convert directly and a numeric
										// string such as "12.50" converts too. A value that cannot
										// convert falls back to 0.00, and the row is still kept.
										supplierAccountRecord.balance = Convert.ToDecimal(sqlReader[dataExportMapping.getDataMappingFieldAlias("balance")]);
									}
									catch (System.Exception)
									{
										// The fallback of zero makes an unreadable balance look
										// the same as a real zero balance in the output.
										supplierAccountRecord.balance = 0.00M;
									}
								}

								// limit
								if (dataExportMapping.exportFieldMap.ContainsKey("limit") &&
									sqlReader[dataExportMapping.getDataMappingFieldAlias("limit")] != System.DBNull.Value)
								{
									try
									{
										// limit uses the same conversion and zero fallback as
										// balance.
										supplierAccountRecord.limit = Convert.ToDecimal(sqlReader[dataExportMapping.getDataMappingFieldAlias("limit")]);
									}
									catch (System.Exception)
									{
										supplierAccountRecord.limit = 0.00M;
									}
								}

								//
								// Terms of trade
								//

								// termsType
								if (dataExportMapping.exportFieldMap.ContainsKey("termsType") &&
									sqlReader[dataExportMapping.getDataMappingFieldAlias("termsType")] != System.DBNull.Value)
								{
									// Terms of trade come after the balances. The trimmed
									// termsType is kept only when it exactly equals one of the
									// five payment-term constants on ESDRecordCustomerAccount. Any
									// other text is replaced below by ACCOUNT_PAYMENT_TERMS_NA.
									supplierAccountRecord.termsType = sqlReader[dataExportMapping.getDataMappingFieldAlias("termsType")].ToString().Trim();
									// The comparison uses string ==, so it is ordinal and
									// case-sensitive, and a value that differs from a constant
									// only in letter case is mapped to ACCOUNT_PAYMENT_TERMS_NA.
									if (supplierAccountRecord.termsType == EcommerceStandardsDocuments.ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_CASH_ON_DELIVERY ||
										supplierAccountRecord.termsType == EcommerceStandardsDocuments.ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH ||
										supplierAccountRecord.termsType == EcommerceStandardsDocuments.ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH_AFTER_DAY_OF_MONTH ||
										supplierAccountRecord.termsType == EcommerceStandardsDocuments.ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_GIVEN_NO_DAYS ||
										supplierAccountRecord.termsType == EcommerceStandardsDocuments.ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NO_DAYS_AFTER_END_OF_MONTH)
									{
										// Ok, do nothing
									}
									else
									{
										// Unrecognised term codes are normalised here rather than
										// dropped, so termsType is always one of the six known
										// constants whenever its column is mapped and not null.
										supplierAccountRecord.termsType = EcommerceStandardsDocuments.ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NA;
									}
								}

								// termsDescription
								if (dataExportMapping.exportFieldMap.ContainsKey("termsDescription") &&
									sqlReader[dataExportMapping.getDataMappingFieldAlias("termsDescription")] != System.DBNull.Value)
								{
									// termsDescription is copied as trimmed text with no link to
									// termsType.
									supplierAccountRecord.termsDescription = sqlReader[dataExportMapping.getDataMappingFieldAlias("termsDescription")].ToString().Trim();
								}

								// termsValue1
								if (dataExportMapping.exportFieldMap.ContainsKey("termsValue1") &&
									sqlReader[dataExportMapping.getDataMappingFieldAlias("termsValue1")] != System.DBNull.Value)
								{
									// termsValue1 is kept as a string. No numeric parsing or range
									// check is applied, whatever termsType is.
									supplierAccountRecord.termsValue1 = sqlReader[dataExportMapping.getDataMappingFieldAlias("termsValue1")].ToString().Trim();
								}

								// termsValue2
								if (dataExportMapping.exportFieldMap.ContainsKey("termsValue2") &&
									sqlReader[dataExportMapping.getDataMappingFieldAlias("termsValue2")] != System.DBNull.Value)
								{
									// termsValue2 is handled the same way as termsValue1.
									supplierAccountRecord.termsValue2 = sqlReader[dataExportMapping.getDataMappingFieldAlias("termsValue2")].ToString().Trim();
								}

								// Add the data to the ESDRecordSupplierAccount list
								supplierAccountRecords.Add(supplierAccountRecord);
							}
						}

						// Update the configs
						dataConfigs.Add("dataFields", generateColumnList(dataExportMapping.exportFieldMap));

						// dataFields is added once after the loop, from generateColumnList over
						// the whole exportFieldMap, so it lists the mapped fields even when no row
						// qualified. Reaching this line sets dataRetrieved, which later swaps in
						// the records, configs and success status.
						dataRetrieved = true;
						// The success message carries the built query text as its detail.
						responseData.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Accounts",
							ConnectorLibrary.WebResultConstants.MESSAGE_SUCCESS, dataExportMapping.builtDataQuery);
					}
					catch (System.Exception exceptionSQLQuery)
					{
						// Any exception during execution or reading ends here, including a mapped
						// alias that is not a column of the result set. The message records the
						// exception text.
						responseData.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Accounts",
							ConnectorLibrary.WebResultConstants.MESSAGE_ERROR_DATA_SOURCE_PROCESSING, exceptionSQLQuery.Message);
						// This status survives to the return because dataRetrieved is still false.
						responseData.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
					}

					// Close is reached after both a successful query and a handled query failure,
					// because the inner catch does not rethrow.
					sqlConnection.Close();

				}
				catch (System.Exception exceptionSQLConnect)
				{
					// Failures while building the connection string or opening the connection are
					// reported as an adaptor setup error, with the exception text as the detail.
					responseData.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Accounts",
						ConnectorLibrary.WebResultConstants.MESSAGE_ERROR_ADAPTOR_SETUP, exceptionSQLConnect.Message);
					// Connection failures are classed as incorrect connector configuration, which
					// differs from the data-source processing status used for query failures.
					responseData.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
				}
			}
			else
			{
				// Reached when the exportsupplieraccount mapping is absent or its built query is
				// empty. No connection is attempted.
				responseData.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Accounts",
					ConnectorLibrary.WebResultConstants.MESSAGE_ERROR_ADAPTOR_SETUP_MAPPING, "");
				// Uses the same incorrect-configuration status as a connection failure, but with
				// the mapping setup message and an empty detail.
				responseData.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
			}

			// Prepare the response data return
			if (dataRetrieved)
			{
				// Only this block replaces the null dataRecords and the initial
				// RESULT_ERROR_UNKNOWN. A query that ran but produced no keyed rows gives an empty
				// array with a success status.
				responseData.dataRecords = supplierAccountRecords.ToArray<EcommerceStandardsDocuments.ESDRecordSupplierAccount>();
				responseData.configs = dataConfigs;
				responseData.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_SUCCESS;
			}

			// On failure the document keeps null dataRecords and the status and message set on the
			// failing path.
			return responseData;
		}

		/// <summary>
		/// Get the list of linked accounts and the respective address for the retailer on the Supplier system
		/// </summary>
		/// <returns>ESDocumentSupplierAccountAddress with list of Accounts in a ESDRecordSupplierAccountAddress[]</returns>
		public override EcommerceStandardsDocuments.ESDocumentSupplierAccountAddress getSupplierAccountAddresses()
		{
			// As with accounts, records start as null and are filled only when dataRetrieved
			// becomes true.
			EcommerceStandardsDocuments.ESDocumentSupplierAccountAddress responseData = new EcommerceStandardsDocuments.ESDocumentSupplierAccountAddress(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN,
				setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", ConnectorLibrary.WebResultConstants.MESSAGE_ERROR_UNKNOWN, ""), null);

			// Supplier Account addresses data
			List<EcommerceStandardsDocuments.ESDRecordSupplierAccountAddress> supplierAccountAddressRecords = new List<EcommerceStandardsDocuments.ESDRecordSupplierAccountAddress>();
			// Holds the record for the current row. A new instance is created for each kept row in
			// either pass.
			EcommerceStandardsDocuments.ESDRecordSupplierAccountAddress supplierAccountAddressRecord = null;

			// Status for processing the data export query
			bool dataRetrieved = false;

			// Store information about the data extracted
			Dictionary<string, string> dataConfigs = new Dictionary<string, string>();

			// Store the field data types - ["string", "boolean", "numeric", "datetime"]
			Dictionary<string, int> dataFieldConfigs = new Dictionary<string, int>();

			// Setup the data sources - query 0 for billing addresses, query 1 for delivery addresses
			ConnectorLibrary.AdaptorDataMapping dataAddressMapping = null;
			// The delivery mapping is optional. When present and non-empty it drives a second pass
			// over the same connection.
			ConnectorLibrary.AdaptorDataMapping dataAddressDeliveryMapping = null;
			// The billing mapping is required. Without a non-empty billing query the method
			// returns a mapping setup error even if a delivery query is configured.
			ConnectorLibrary.AdaptorDataMapping dataAddressBillingMapping = null;

			// Store the names of the fields exported
			Dictionary<string, bool> dataFieldsExported = new Dictionary<string, bool>();

			// The lookup uses the exact key name. A missing entry leaves the delivery mapping
			// null, so the loop stops after the billing pass.
			if (this.adaptorDataMappingList.ContainsKey("exportsupplieraccountdeliveryaddress"))
			{
				dataAddressDeliveryMapping = this.adaptorDataMappingList["exportsupplieraccountdeliveryaddress"];
			}

			// The lookup uses the exact key name. A missing entry leaves the billing mapping null
			// and sends the method to the configuration-error branch.
			if (this.adaptorDataMappingList.ContainsKey("exportsupplieraccountbillingaddress"))
			{
				dataAddressBillingMapping = this.adaptorDataMappingList["exportsupplieraccountbillingaddress"];
			}

			// The billing address query must be configured
			if (dataAddressBillingMapping != null && dataAddressBillingMapping.builtDataQuery.Length > 0)
			{
				//
				// Extract list of Purchasers - customers
				// Create a separate ESDRecordSupplierAccountAddress for each external
				// application user address
				//
				try
				{
					// Create the SQL connection string builder
					SqlConnectionStringBuilder sqlConnectionString = new SqlConnectionStringBuilder();
					// Builds the same connection settings from the same adaptor properties as the
					// account export, and any failure is handled by the outer catch.
					sqlConnectionString.DataSource = properties.getAdaptorProperty("DataSourceURI");
					sqlConnectionString.InitialCatalog = properties.getAdaptorProperty("DataSourceSchema");
					sqlConnectionString.UserID = properties.getAdaptorProperty("DataSourceUserID");
					sqlConnectionString.Password = properties.getAdaptorProperty("DataSourcePassword");

					// Create, open and close the SQL connection
					SqlConnection sqlConnection = new SqlConnection(sqlConnectionString.ConnectionString);
					// Open sits inside the outer try, so connection failures are reported as setup
					// errors rather than query errors.
					sqlConnection.Open();
					// One connection serves both queries. The connection string does not enable
					// MultipleActiveResultSets, so the billing reader is closed after its loop
					// before the delivery command runs.
					try
					{
						// Setup the data export query - billing addresses must be present
						dataAddressMapping = dataAddressBillingMapping;

						//
						// Execute the SQL queries - first for the billing addresses on the account, then for any delivery addresses
						//

						for (int queryIndex=0; queryIndex < 2; queryIndex++)
						{
							// Check if processing delivery address sections
							if (queryIndex == 1)
							{
								// On the second pass, a delivery mapping with a non-empty query
								// replaces the billing mapping. Otherwise break ends the loop
								// after billing only. For example, with both configured the list
								// holds all billing records followed by all delivery records.
								// Nothing removes duplicates, so an address returned by both
								// queries appears twice.
								if (dataAddressDeliveryMapping != null && dataAddressDeliveryMapping.builtDataQuery.Length > 0)
								{
									// Change to the delivery address data query
									dataAddressMapping = dataAddressDeliveryMapping;
								}
								else
								{
									// No data query for delivery addresses or only primary address configured
									break;
								}
							}

							// Create and execute the SQL command for the configured query
							SqlCommand sqlCommand = new SqlCommand(dataAddressMapping.builtDataQuery, sqlConnection);
							// The command text comes from the mapping chosen for the current pass
							// and is run without parameters.
							SqlDataReader sqlReader = sqlCommand.ExecuteReader();

							// A row is kept only when both keyAddressID and keySupplierAccountID
							// are mapped and non-null. Aliases are resolved through the current
							// pass's mapping, so billing and delivery queries may use different
							// column names.
							while (sqlReader.Read())
							{
								// Check the key field exists in the results
								if (dataAddressMapping.exportFieldMap.ContainsKey("keyAddressID") &&
									sqlReader[dataAddressMapping.getDataMappingFieldAlias("keyAddressID")] != System.DBNull.Value &&

									dataAddressMapping.exportFieldMap.ContainsKey("keySupplierAccountID") &&
									sqlReader[dataAddressMapping.getDataMappingFieldAlias("keySupplierAccountID")] != System.DBNull.Value)
								{
									// The remaining address fields are each set only when mapped
									// and not DBNull, and are trimmed. A mapped alias missing from
									// the result set throws and ends the whole export in the query
									// catch.
									supplierAccountAddressRecord = new EcommerceStandardsDocuments.ESDRecordSupplierAccountAddress();

									// keyAddressID
									supplierAccountAddressRecord.keyAddressID
										= sqlReader[dataAddressMapping.getDataMappingFieldAlias("keyAddressID")].ToString().Trim();

									// keySupplierAccountID
									supplierAccountAddressRecord.keySupplierAccountID = sqlReader[dataAddressMapping.getDataMappingFieldAlias("keySupplierAccountID")].ToString().Trim();

									// description
									if (dataAddressMapping.exportFieldMap.ContainsKey("description") &&
										sqlReader[dataAddressMapping.getDataMappingFieldAlias("description")] != System.DBNull.Value)
										supplierAccountAddressRecord.description = sqlReader[dataAddressMapping.getDataMappingFieldAlias("description")].ToString().Trim();

									// orgName
									if (dataAddressMapping.exportFieldMap.ContainsKey("orgName") &&
										sqlReader[dataAddressMapping.getDataMappingFieldAlias("orgName")] != System.DBNull.Value)
										supplierAccountAddressRecord.orgName = sqlReader[dataAddressMapping.getDataMappingFieldAlias("orgName")].ToString().Trim();

									// contact
									if (dataAddressMapping.exportFieldMap.ContainsKey("contact") &&
										sqlReader[dataAddressMapping.getDataMappingFieldAlias("contact")] != System.DBNull.Value)
										supplierAccountAddressRecord.contact = sqlReader[dataAddressMapping.getDataMappingFieldAlias("contact")].ToString().Trim();

									// phone
									if (dataAddressMapping.exportFieldMap.ContainsKey("phone") &&
										sqlReader[dataAddressMapping.getDataMappingFieldAlias("phone")] != System.DBNull.Value)
										supplierAccountAddressRecord.phone = sqlReader[dataAddressMapping.getDataMappingFieldAlias("phone")].ToString().Trim();

									// fax
									if (dataAddressMapping.exportFieldMap.ContainsKey("fax") &&
										sqlReader[dataAddressMapping.getDataMappingFieldAlias("fax")] != System.DBNull.Value)
										supplierAccountAddressRecord.fax = sqlReader[dataAddressMapping.getDataMappingFieldAlias("fax")].ToString().Trim();

									// address1
									if (dataAddressMapping.exportFieldMap.ContainsKey("address1") &&
										sqlReader[dataAddressMapping.getDataMappingFieldAlias("address1")] != System.DBNull.Value)
										supplierAccountAddressRecord.address1 = sqlReader[dataAddressMapping.getDataMappingFieldAlias("address1")].ToString().Trim();

									// address2
									if (dataAddressMapping.exportFieldMap.ContainsKey("address2") &&
										sqlReader[dataAddressMapping.getDataMappingFieldAlias("address2")] != System.DBNull.Value)
										supplierAccountAddressRecord.address2 = sqlReader[dataAddressMapping.getDataMappingFieldAlias("address2")].ToString().Trim();

									// address3
									if (dataAddressMapping.exportFieldMap.ContainsKey("address3") &&
										sqlReader[dataAddressMapping.getDataMappingFieldAlias("address3")] != System.DBNull.Value)
										supplierAccountAddressRecord.address3 = sqlReader[dataAddressMapping.getDataMappingFieldAlias("address3")].ToString().Trim();

									// region
									if (dataAddressMapping.exportFieldMap.ContainsKey("region") &&
										sqlReader[dataAddressMapping.getDataMappingFieldAlias("region")] != System.DBNull.Value)
										supplierAccountAddressRecord.region = sqlReader[dataAddressMapping.getDataMappingFieldAlias("region")].ToString().Trim();

									// country
									if (dataAddressMapping.exportFieldMap.ContainsKey("country") &&
										sqlReader[dataAddressMapping.getDataMappingFieldAlias("country")] != System.DBNull.Value)
										supplierAccountAddressRecord.country = sqlReader[dataAddressMapping.getDataMappingFieldAlias("country")].ToString().Trim();

									// postcode
									if (dataAddressMapping.exportFieldMap.ContainsKey("postcode") &&
										sqlReader[dataAddressMapping.getDataMappingFieldAlias("postcode")] != System.DBNull.Value)
										supplierAccountAddressRecord.postcode = sqlReader[dataAddressMapping.getDataMappingFieldAlias("postcode")].ToString().Trim();

									// freightCode
									if (dataAddressMapping.exportFieldMap.ContainsKey("freightCode") &&
										sqlReader[dataAddressMapping.getDataMappingFieldAlias("freightCode")] != System.DBNull.Value)
										supplierAccountAddressRecord.freightCode = sqlReader[dataAddressMapping.getDataMappingFieldAlias("freightCode")].ToString().Trim();

									// isPrimary
									if (dataAddressMapping.exportFieldMap.ContainsKey("isPrimary") &&
										sqlReader[dataAddressMapping.getDataMappingFieldAlias("isPrimary")] != System.DBNull.Value)
									{
										// Only an exact, case-sensitive "Y" after trimming gives
										// "Y", and anything else gives "N". When the column is
										// unmapped or DBNull, isPrimary is left at its default.
										String isPrimaryStatus = sqlReader[dataAddressMapping.getDataMappingFieldAlias("isPrimary")].ToString().Trim();
										// Presetting "N" makes any non-"Y" value, such as "y" or
										// "1", end up as "N".
										supplierAccountAddressRecord.isPrimary = "N";
										// The test is an exact string comparison, so the trimmed
										// value must be the single character Y.
										if (isPrimaryStatus == "Y")
											supplierAccountAddressRecord.isPrimary = "Y";
									}

									// isDelivery
									if (dataAddressMapping.exportFieldMap.ContainsKey("isDelivery") &&
										sqlReader[dataAddressMapping.getDataMappingFieldAlias("isDelivery")] != System.DBNull.Value)
									{
										// isDelivery comes only from the row's column, never from
										// which pass produced the row. A delivery-query row
										// without a mapped isDelivery column therefore has no
										// delivery flag set.
										String isDeliveryStatus = sqlReader[dataAddressMapping.getDataMappingFieldAlias("isDelivery")].ToString().Trim();
										// Presetting "N" makes any value other than an exact "Y"
										// end up as "N".
										supplierAccountAddressRecord.isDelivery = "N";
										// Only an exact, case-sensitive match counts, so "Yes" or
										// "y" leave the flag at "N".
										if (isDeliveryStatus == "Y")
											supplierAccountAddressRecord.isDelivery = "Y";
									}

									// Update the configs
									String[] addressDataFields = dataAddressMapping.exportFieldMap.Keys.ToArray();
									// Every field name of the current mapping is recorded once per
									// kept row. The dictionary works as a set, so repeated names
									// just overwrite true. A pass with no keyed rows adds no
									// names.
									for(int addressDataFieldsLoop = 0; addressDataFieldsLoop < addressDataFields.Length; addressDataFieldsLoop++)
									{
										// Indexer assignment rather than Add avoids a
										// duplicate-key exception when the same field name is
										// recorded again.
										dataFieldsExported[addressDataFields[addressDataFieldsLoop]] = true;
									}

									// Add the data to the ESDRecordSupplierAccountAddress list
									supplierAccountAddressRecords.Add(supplierAccountAddressRecord);
								}
							}
							// The reader must be closed before the next pass executes its command
							// on this connection. dataFields is then rewritten after each pass as
							// a comma-joined union. For example, billing fields {keyAddressID,
							// keySupplierAccountID, address1} plus a delivery mapping that adds
							// postcode yields those four names once both passes kept rows.
							sqlReader.Close();

							// Update the configs
							dataConfigs["dataFields"] = String.Join(",", dataFieldsExported.Keys.ToArray());
						}

						// The success detail is the query of the last pass that ran: the delivery
						// query when a delivery mapping was used, otherwise the billing query.
						dataRetrieved = true;
						responseData.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses",
							ConnectorLibrary.WebResultConstants.MESSAGE_SUCCESS, dataAddressMapping.builtDataQuery);
					}
					catch (System.Exception exceptionSQLQuery)
					{
						// A failure in either pass, including the delivery pass, drops every
						// record gathered so far, billing rows included, because dataRetrieved
						// stays false.
						responseData.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses",
							ConnectorLibrary.WebResultConstants.MESSAGE_ERROR_DATA_SOURCE_PROCESSING, exceptionSQLQuery.Message);
						// Query failures get the data-source processing status rather than the
						// configuration status.
						responseData.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
					}

					// Close is reached after a successful run or a handled query failure, because
					// the inner catch does not rethrow.
					sqlConnection.Close();

				}
				catch (System.Exception exceptionSQLConnect)
				{
					// Errors while building the connection string or opening the connection are
					// reported as adaptor setup errors, carrying the exception text.
					responseData.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses",
						ConnectorLibrary.WebResultConstants.MESSAGE_ERROR_ADAPTOR_SETUP, exceptionSQLConnect.Message);
					// Connection failures use the incorrect-configuration status, which stays in
					// place because dataRetrieved is false.
					responseData.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
				}
			}
			else
			{
				// Reached when the billing mapping is missing or has an empty query. Whether a
				// delivery mapping exists is not considered.
				responseData.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses",
					ConnectorLibrary.WebResultConstants.MESSAGE_ERROR_ADAPTOR_SETUP_MAPPING, "");
				// With no query run, this configuration status is what the caller receives, along
				// with null records.
				responseData.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
			}

			// Prepare the response data return
			if (dataRetrieved)
			{
				// Only this block sets the records, configs and success status. When both queries
				// ran but no rows had both keys, dataRecords is an empty array and dataFields
				// stays unset.
				responseData.dataRecords = supplierAccountAddressRecords.ToArray<EcommerceStandardsDocuments.ESDRecordSupplierAccountAddress>();
				responseData.configs = dataConfigs;
				responseData.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_SUCCESS;
			}

			// On failure the document keeps null dataRecords and the status set on the failing
			// path.
			return responseData;
		}

		/// <summary>
		/// Get the single Supplier Account Enquiry details
		/// </summary>
		/// <param name="keySupplierAccountID"></param>
		/// <param name="recordType"></param>
		/// <param name="keyRecordID"></param>
		/// <returns>ESDocumentSupplierAccountEnquiry with list in a ESDocumentSupplierAccountEnquiry[]</returns>
		public override EcommerceStandardsDocuments.ESDocumentSupplierAccountEnquiry getSupplierAccountRecord(String keySupplierAccountID, String recordType, String keyRecordID)
		{
			// keySupplierAccountID, recordType and keyRecordID are not read. The document that
			// replaces this one has status RESULT_ERROR_UNKNOWN, null dataRecords and a message
			// saying export is not supported.
			EcommerceStandardsDocuments.ESDocumentSupplierAccountEnquiry responseData = new EcommerceStandardsDocuments.ESDocumentSupplierAccountEnquiry(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN,
				setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", ConnectorLibrary.WebResultConstants.MESSAGE_ERROR_UNKNOWN, ""), null);

			// Status for processing the data export query
			bool dataRetrieved = false;

			// Setup the data source
			ConnectorLibrary.AdaptorDataMapping dataMapping = null;

			// No ESDocumentSupplierAccountEnquiry data to export
			responseData = new EcommerceStandardsDocuments.ESDocumentSupplierAccountEnquiry(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN,
				setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry",
				ConnectorLibrary.WebResultConstants.MESSAGE_SUCCESS, "Adaptor does not support exporting data."),  null);

			// No data source is contacted, so the result is the same for every argument.
			return responseData;
		}

		/// <summary>
		/// Get the all of the Supplier Account Enquiry details for the account
		/// </summary>
		/// <param name="keySupplierAccountID"></param>
		/// <param name="recordType"></param>
		/// <param name="beginDate"></param>
		/// <param name="endDate"></param>
		/// <param name="pageNumber"></param>
		/// <param name="numberOfRecords"></param>
		/// <param name="outstandingRecords"></param>
		/// <param name="searchString"></param>
		/// <param name="keyRecordIDs"></param>
		/// <param name="searchType"></param>
		/// <param name="orderByField"></param>
		/// <param name="orderByDirection"></param>
		/// <returns>ESDocumentSupplierAccountEnquiry with list in a ESDocumentSupplierAccountEnquiry[]</returns>
		public override EcommerceStandardsDocuments.ESDocumentSupplierAccountEnquiry getSupplierAccountRecords(String keySupplierAccountID, String recordType, Int64 beginDate, Int64 endDate, Int32 pageNumber, Int32 numberOfRecords, String outstandingRecords, String searchString, String keyRecordIDs, String searchType, String orderByField, String orderByDirection)
		{
			// None of the paging, date, search or ordering parameters are read. The replacement
			// document has status RESULT_ERROR_UNKNOWN, null dataRecords and an unsupported-export
			// message.
			EcommerceStandardsDocuments.ESDocumentSupplierAccountEnquiry responseData = new EcommerceStandardsDocuments.ESDocumentSupplierAccountEnquiry(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN,
				setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", ConnectorLibrary.WebResultConstants.MESSAGE_ERROR_UNKNOWN, ""), null);

			// Status for processing the data export query
			bool dataRetrieved = false;

			// Setup the data source
			ConnectorLibrary.AdaptorDataMapping dataMapping = null;

			// No ESDocumentSupplierAccountEnquiry data to export
			responseData = new EcommerceStandardsDocuments.ESDocumentSupplierAccountEnquiry(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN,
				setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry",
				ConnectorLibrary.WebResultConstants.MESSAGE_SUCCESS, "Adaptor does not support exporting data."), null);

			// No data source is contacted, so the result is the same for every argument.
			return responseData;
		}

		/// <summary>
		/// Get the list of Sell Units that the supplier has that can be used to sell products
		/// </summary>
		/// <returns>ESDocumentSellUnit with list in a ESDRecordSellUnit[]</returns>
		public override EcommerceStandardsDocuments.ESDocumentSellUnit getSellUnits()
		{
			// The initial error document is replaced after the fixed list below is built, so this
			// method always returns the two hard-coded sell units.
			EcommerceStandardsDocuments.ESDocumentSellUnit responseData = new EcommerceStandardsDocuments.ESDocumentSellUnit(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN,
				setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Sell Units", ConnectorLibrary.WebResultConstants.MESSAGE_ERROR_UNKNOWN, ""), new EcommerceStandardsDocuments.ESDRecordSellUnit[0]);

			// Sell Unit data
			List<EcommerceStandardsDocuments.ESDRecordSellUnit> sellUnitRecords = new List<EcommerceStandardsDocuments.ESDRecordSellUnit>();



			// Fixed sell unit data to send
			Dictionary<string, string> dataConfigs = new Dictionary<string, string>();
			// dataFields is fixed text naming the five sell-unit fields reported in configs.
			dataConfigs.Add("dataFields", "keySellUnitID,sellUnitCode,sellUnitLabel,isBaseUnit,keySellUnitParentID");

			// EA with key "1" is the base unit, with baseQuantity 1.
			EcommerceStandardsDocuments.ESDRecordSellUnit sellUnitRecord = new EcommerceStandardsDocuments.ESDRecordSellUnit();
			// The string key "1" is the value that PK's keySellUnitParentID points back to.
			sellUnitRecord.keySellUnitID = "1";
			sellUnitRecord.sellUnitCode = "EA";
			sellUnitRecord.sellUnitLabel = "EACH";
			sellUnitRecord.isBaseUnit = "Y";
			// A baseQuantity of 1 gives the base unit's own quantity.
			sellUnitRecord.baseQuantity = 1M;
			sellUnitRecords.Add(sellUnitRecord);
			// A new instance is created, so the EA record already added is left unchanged.
			sellUnitRecord = new EcommerceStandardsDocuments.ESDRecordSellUnit();
			sellUnitRecord.keySellUnitID = "2";
			sellUnitRecord.sellUnitCode = "PK";
			sellUnitRecord.sellUnitLabel = "PACK";
			sellUnitRecord.isBaseUnit = "N";
			// PK is linked to EA through parent key "1". Its baseQuantity is not assigned here, so
			// it keeps the record default.
			sellUnitRecord.keySellUnitParentID = "1";
			sellUnitRecords.Add(sellUnitRecord);

			// This document is built directly with RESULT_SUCCESS, the fixed records and the
			// configs dictionary, using the constructor overload that takes configs. No database
			// or mapping is touched, so it does not depend on configuration.
			responseData = new EcommerceStandardsDocuments.ESDocumentSellUnit(ConnectorLibrary.WebResultConstants.RESULT_SUCCESS,
				setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Sell Units",
				ConnectorLibrary.WebResultConstants.MESSAGE_SUCCESS, ""), sellUnitRecords.ToArray<EcommerceStandardsDocuments.ESDRecordSellUnit>(), dataConfigs);


			// The same two records are returned on every call.
			return responseData;
		}

		/// <summary>
		/// Get the list of Makers the retailer has an account with
		/// </summary>
		/// <returns>ESDocumentMaker with list in a ESDRecordMaker[]</returns>
		public override EcommerceStandardsDocuments.ESDocumentMaker getMakers()
		{
			// The empty record array gives callers a non-null dataRecords. The replacement below
			// keeps RESULT_ERROR_UNKNOWN and sets a message saying export is not supported.
			EcommerceStandardsDocuments.ESDocumentMaker responseData = new EcommerceStandardsDocuments.ESDocumentMaker(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN,
				setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Makers", ConnectorLibrary.WebResultConstants.MESSAGE_ERROR_UNKNOWN, ""),
				new EcommerceStandardsDocuments.ESDRecordMaker[0]);

			// Status for processing the data export query
			bool dataRetrieved = false;

			// Setup the data export query
			ConnectorLibrary.AdaptorDataMapping dataExportMapping = null;


			// No ESDocumentMaker data to export
			responseData = new EcommerceStandardsDocuments.ESDocumentMaker(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN,
				setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Makers", ConnectorLibrary.WebResultConstants.MESSAGE_SUCCESS, "Adaptor does not support exporting data."), new EcommerceStandardsDocuments.ESDRecordMaker[0]);

			// No data source is contacted, so this result is the same on every call.
			return responseData;
		}

	}
}
