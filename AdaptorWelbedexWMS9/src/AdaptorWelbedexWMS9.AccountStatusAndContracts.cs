/*
 * Reads customer and contract data from the warehouse system's databases and turns it into
 * standard ecommerce documents for the connector. Account status is fetched for one customer over
 * ODBC by card record ID. Its on-hold flag, credit limit and payment-terms code are then
 * translated into the record's fields. Contracts come from three SQL Server queries built from the
 * configured data mappings, run one after another on one connection and joined in memory by
 * contract code and customer account key, with group contracts expanded to every account sharing a
 * group identifier. Customer-specific pricing returns an empty successful document, and price
 * levels are a fixed list. Each data-reading method starts from an error result and replaces it
 * with data only when every step has succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data.Odbc;
using System.Data.SqlClient;
using EcommerceStandardsDocuments;
using ConnectorLibrary;


namespace AdaptorWelbedexWMS9
{
    /// <summary>
    /// Adaptor class for a connector for the Accounting System "AdaptorWelbedexWMS9"
    /// </summary>
    public partial class AdaptorWelbedexWMS9 : Adaptor
    {
        /// <summary>
        /// Get a user account's current status.
        /// </summary>
        /// <param name="keyCustomerAccountID"></param>
        /// <param name="checkOnHold"></param>
        /// <param name="checkBalance"></param>
        /// <param name="checkTerms"></param>
        /// <returns></returns>
        public override ESDocumentCustomerAccount getCustomerAccountStatus(string keyCustomerAccountID, string checkOnHold, string checkBalance, string checkTerms)
        {
            // The three check flags are compared with the exact string "Y" below, so any other
            // value, including "y" or null, turns that check off.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get user account status for account ID:" + keyCustomerAccountID + " in WelbedexWMS9 Adaptor.", "", MessageLogEvent.DEBUG);

            // Each failure branch below rewrites this result's message and status; only the
            // success block at the end attaches records and configs.
            ESDocumentCustomerAccount result = new ESDocumentCustomerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to get the user account status from the accounting system. Please inform us of this issue.", null, null);

            bool success = false;

            // At most one record is ever added, because only the first row of the reader is
            // consumed.
            List<ESDRecordCustomerAccount> dataRecords = new List<ESDRecordCustomerAccount>();
            ESDRecordCustomerAccount dataRecord = null;

            Dictionary<string, string> configs = new Dictionary<string, string>();

            // A null, empty or whitespace-only ID skips the database entirely and returns a
            // configuration error.
            if (!String.IsNullOrWhiteSpace(keyCustomerAccountID))
            {
                // Build Query
                string sqlQuery = "SELECT Customers.CardIdentification AS UserAccountID, CardRecordID, Name, CurrentBalance * -1 AS Balance, CreditLimit, OnHold, Terms.TermsOfPaymentID AS TermsID, Terms.BalanceDueDays AS TermsDueDays, Terms.BalanceDueDate AS TermsDueDate " +
                    "FROM Customers " +
                    "INNER JOIN Terms ON (Customers.termsId=Terms.termsId) " +
                    "WHERE Customers.CardRecordID = ?";

                try
                {
                    // Only the DSN name comes from the adaptor properties; the ODBC data source
                    // registered under that name decides which database is reached.
                    string accountConnectionString = "UID=;PWD=;DSN=" + properties.getAdaptorProperty("ODBCAccountRightDSN") + ";";

                    OdbcConnection conn = new OdbcConnection(accountConnectionString);

                    OdbcCommand Comm = new OdbcCommand(sqlQuery, conn);
                    // ODBC binds parameters by position to "?" placeholders, so the name given
                    // here is not used; what matters is that this single parameter lines up with
                    // the single "?" in the WHERE clause.
                    Comm.Parameters.AddWithValue("@CardRecordID", keyCustomerAccountID);

                    // Opening sits inside the outer try, so a missing DSN or a failed open is
                    // reported as a missing data source connection rather than as a processing
                    // error.
                    conn.Open();

                    // Anything thrown while reading or converting columns lands in the inner
                    // catch, which reports a processing error and still lets the connection close
                    // below.
                    try
                    {

                        OdbcDataReader Reader = Comm.ExecuteReader();

                        // False when no customer has this card record ID, or when the inner join
                        // finds no Terms row for the customer; both cases leave the record list
                        // empty yet still count as success.
                        if (Reader.Read())
                        {
                            dataRecord = new ESDRecordCustomerAccount();
                            // The record key comes from CardRecordID, the column matched against
                            // the input, not from the card identification selected as
                            // UserAccountID.
                            dataRecord.keyCustomerAccountID = Reader["CardRecordID"].ToString().Trim();
                            dataRecord.orgName = Reader["Name"].ToString().Trim();
                            dataRecord.accountName = dataRecord.orgName;
                            // Balance is the stored current balance negated by the query;
                            // Convert.ToDecimal throws on a DBNull column, which sends control to
                            // the inner catch and fails the whole call.
                            dataRecord.balance = Convert.ToDecimal(Reader["Balance"]);
                            dataRecord.limit = Convert.ToDecimal(Reader["CreditLimit"]);
                            //Is account on hold. Y=Bad, N=Good
                            dataRecord.isOnHold = "N";
                            // A held account is reported only when the database flag is exactly
                            // "Y" and the caller asked for the check; with checkOnHold "N" the
                            // record always reads "N".
                            if (Reader["OnHold"].ToString() == "Y" && checkOnHold == "Y")
                            {
                                dataRecord.isOnHold = "Y";
                            }
                            // Does account have a balance over limit. Y=Bad, N=Good
                            if (checkBalance == "Y" && dataRecord.limit != 0 && dataRecord.limit + dataRecord.balance < 0)
                            {
                                // Reached only when the check is requested and the limit is
                                // non-zero, so a zero limit disables the check. Example: limit
                                // 1000 and balance -1200 sum to -200, below zero, so the account
                                // is flagged; with balance -800 the sum is 200 and
                                // isOutsideBalance keeps whatever the new record held.
                                dataRecord.isOutsideBalance = "Y";
                            }
                            if (Reader["TermsID"] != null)
                            {
                                // The trimmed terms code is compared case-sensitively against five
                                // fixed codes below.
                                string termsName = Reader["TermsID"].ToString().Trim();
                                // Due days are converted before the code is matched, so every
                                // terms row needs a numeric due-days value, even for codes such as
                                // COD that do not use it; a DBNull value throws into the inner
                                // catch.
                                int termsDueDays = Convert.ToInt32(Reader["TermsDueDays"]);
                                string termsDueDate = Reader["TermsDueDate"].ToString();

                                if (termsName == "NDAE")
                                {
                                    dataRecord.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NO_DAYS_AFTER_END_OF_MONTH;
                                    // Example: NDAE with 30 due days gives termsValue1 "30",
                                    // counted from the end of the month.
                                    dataRecord.termsValue1 = termsDueDays.ToString();
                                    dataRecord.termsDescription = "Pay " + termsDueDays.ToString() + "days after the end of the month";
                                }
                                else if (termsName == "GND")
                                {
                                    dataRecord.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_GIVEN_NO_DAYS;
                                    dataRecord.termsValue1 = termsDueDays.ToString();
                                    // Example: GND with 14 due days gives termsValue1 "14" and the
                                    // description "Pay within 14 days".
                                    dataRecord.termsDescription = "Pay within " + termsDueDays.ToString() + " days";
                                }
                                else if (termsName == "DMAE")
                                {
                                    // DMAE and DOM share the day-of-month terms type, so
                                    // termsValue2 is what tells them apart: "1" here, for a day
                                    // after the end of the month, and "0" under DOM, for a day of
                                    // the current month.
                                    dataRecord.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH;
                                    // The due-date text "EOM" becomes day "1"; any other text is
                                    // passed through unchanged. Example: "15" gives termsValue1
                                    // "15" and "Pay on day 15 after the end of the month".
                                    if (termsDueDate == "EOM")
                                    {
                                        dataRecord.termsValue1 = "1";
                                    }
                                    else
                                    {
                                        dataRecord.termsValue1 = termsDueDate;
                                    }
                                    dataRecord.termsValue2 = "1";
                                    dataRecord.termsDescription = "Pay on day " + dataRecord.termsValue1 + " after the end of the month";
                                }
                                else if (termsName == "DOM")
                                {
                                    dataRecord.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH;
                                    if (termsDueDate == "EOM")
                                    {
                                        dataRecord.termsValue1 = "1";
                                    }
                                    else
                                    {
                                        dataRecord.termsValue1 = termsDueDate;
                                    }
                                    // Example: DOM with due date "20" gives termsValue1 "20",
                                    // termsValue2 "0" and "Pay due on day 20 of the month".
                                    dataRecord.termsValue2 = "0";
                                    dataRecord.termsDescription = "Pay due on day " + dataRecord.termsValue1 + " of the month";
                                }
                                else if (termsName == "COD")
                                {
                                    dataRecord.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_CASH_ON_DELIVERY;
                                    // Cash on delivery carries zero days in termsValue1 and sets
                                    // no termsValue2.
                                    dataRecord.termsValue1 = "0";
                                    dataRecord.termsDescription = "Pay Cash On Delivery.";
                                }
                                else
                                {
                                    // Unrecognised codes, including a lowercase spelling of a
                                    // known one, get type "NA" with both term values left unset.
                                    dataRecord.termsType = "NA";
                                    dataRecord.termsDescription = "Unspecified terms.";
                                }
                            }
                            else
                            {
                                dataRecord.termsType = "NA";
                                dataRecord.termsDescription = "Unspecified terms.";
                            }

                            dataRecords.Add(dataRecord);

                        }

                        // Set even when no row matched, so an unknown ID returns success with an
                        // empty record array.
                        success = true;
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "User account status data obtained from WelbedexWMS9 Adaptor data source.", sqlQuery, MessageLogEvent.DEBUG);

                    }
                    catch (Exception e)
                    {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain user account status data from WelbedexWMS9 Adaptor data source.", e.Message, MessageLogEvent.ERROR);
                        result.message = "An error occurred whilst trying to obtain user account status data from Attache. Either Attache's data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // The inner catch handles every reading error, so this close is reached
                    // whenever the open succeeded; an exception from Close itself goes to the
                    // outer catch.
                    conn.Close();

                }
                catch (Exception e)
                {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to WelbedexWMS9 Adaptor datasource or close its connection.", e.Message, MessageLogEvent.ERROR);
                    result.message = "The user account status could not be retrived from Welbedex Warehouse Management System due to Accounting connector application being unable to connect to Welbedex Warehouse Management System. Please review the credentials of Welbedex Warehouse Management System within the Accounting Connector application.";
                    result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Accounting record cannot be obtained when trying to get an account's status.", "Unable to determine the account ID field used to match an account with, please check the User Accounts Export settings.", MessageLogEvent.ERROR);
                result.message = "The user account status could not be retrived from the accounting system due to configuration issue. Please inform us of this issue.";
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // On failure the caller gets the status and message set by the failing branch, with
            // the records left as constructed.
            if (success)
            {
                result.dataRecords = dataRecords.ToArray();
                result.configs = configs;
                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
                result.message = "Data successfully obtained.";
            }

            return result;
        }

        /// <summary>
        /// Gets User Account Specific Pricing
        /// </summary>
        /// <param name="keyCustomerAccountID"></param>
        /// <param name="keyProductID"></param>
        /// <param name="quantity"></param>
        /// <returns></returns>
        public override ESDocumentCustomerAccountEnquiryProductPrice getProductCustomerAccountPrice(string keyCustomerAccountID, string keyProductID, decimal quantity)
        {
            // Returns a successful status with zero records and empty configs without reading any
            // data source, whatever account, product or quantity is passed.
            ESDocumentCustomerAccountEnquiryProductPrice result = new ESDocumentCustomerAccountEnquiryProductPrice(WebResultConstants.RESULT_SUCCESS, "No data is set to return from the accounting connector.", new ESDRecordCustomerAccountEnquiryProductPrice[0], new Dictionary<string, string>());

            return result;
        }

        /// <summary>
        /// Get User Account Product Contracts
        /// </summary>
        /// <returns></returns>
        public override ESDocumentCustomerAccountContract getUserAccountProductContracts()
        {
            // The three queries run in a fixed order: customer accounts, then contract products,
            // then contracts. The last query needs both lookups the first two fill.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get User Account Product Contracts in WelbedexWMS9 Adaptor.", "", MessageLogEvent.DEBUG);

            // Starts as an error with an empty record array and null configs; configs are attached
            // only on success.
            ESDocumentCustomerAccountContract result = new ESDocumentCustomerAccountContract(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain User Account Product Contracts from the accounting system. Please inform us of this issue.", new ESDRecordCustomerAccountContract[0], null);

            List<ESDRecordCustomerAccountContract> dataRecords = new List<ESDRecordCustomerAccountContract>();

            // Trimmed, uppercased contract code mapped to product IDs as read, filled by the
            // second query and looked up for each contract in the third.
            Dictionary<string, List<string>> productIdsByContractCode = new Dictionary<string, List<string>>();

            // Trimmed, uppercased account key mapped to the key exactly as read; used to check
            // that a contract's account exists and to return the database spelling of it.
            Dictionary<string, string> customerAccountIDByCustomerAccountCode = new Dictionary<String, string>();

            // Uppercased group identifier mapped to every account key carrying it, in query order;
            // used to expand group contracts.
            Dictionary<string, List<string>> accountIDsByTypeCodeWithoutWhiteSpace = new Dictionary<string, List<string>>();

            ESDRecordCustomerAccountContract dataRecord = null;

            Dictionary<Tuple<string, string>, List<ESDRecordPrice>> productCustomerPrices = new Dictionary<Tuple<string, string>, List<ESDRecordPrice>>();

            bool success = false;

            Dictionary<string, string> configs = new Dictionary<string, string>();

            // A contract whose customer account code starts with this six-character prefix is a
            // group contract, and the rest of the code names the group. Example: "*GROUPRETAIL"
            // names group "RETAIL".
            string customerTypePrefix = "*GROUP";

            AdaptorDataMapping contractDataMapping = null;
            AdaptorDataMapping contractProductsDataMapping = null;
            AdaptorDataMapping customerAccountDataMapping = null;

            // Find data mapping for contract and contract products export
            if (adaptorDataMappingList.ContainsKey("useraccountproductcontract"))
            {
                contractDataMapping = adaptorDataMappingList["useraccountproductcontract"];
            }
            if (adaptorDataMappingList.ContainsKey("useraccountproductcontractproduct"))
            {
                contractProductsDataMapping = adaptorDataMappingList["useraccountproductcontractproduct"];
            }
            if (adaptorDataMappingList.ContainsKey("useraccount"))
            {
                customerAccountDataMapping = adaptorDataMappingList["useraccount"];
            }

            // All three mappings must exist with non-empty built queries and must map the key
            // fields read below. The contract mapping's description, type, forceContractPrice,
            // expireDate, keyCustomerAccountID and customerAccountCode are optional and are
            // checked row by row.
            if (contractDataMapping != null && contractProductsDataMapping != null && customerAccountDataMapping != null && contractDataMapping.builtDataQuery.Length > 0 && contractProductsDataMapping.builtDataQuery.Length > 0 && customerAccountDataMapping.builtDataQuery.Length > 0 && customerAccountDataMapping.exportFieldMap.ContainsKey("keyCustomerAccountID") && contractProductsDataMapping.exportFieldMap.ContainsKey("keyContractID") && contractProductsDataMapping.exportFieldMap.ContainsKey("keyProductID") && contractDataMapping.exportFieldMap.ContainsKey("contractCode"))
            {
                try
                {
                    // database setup
                    SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder();
                    // The builder quotes each property value, so characters such as semicolons in
                    // the password do not break the connection string.
                    connectionStringBuilder.DataSource = properties.getAdaptorProperty("DataSourceURI");
                    connectionStringBuilder.InitialCatalog = properties.getAdaptorProperty("DataSourceSchema");
                    connectionStringBuilder.UserID = properties.getAdaptorProperty("DataSourceUserID");
                    connectionStringBuilder.Password = properties.getAdaptorProperty("DataSourcePassword");

                    SqlConnection conn = new SqlConnection(connectionStringBuilder.ConnectionString);

                    // A failed open goes to the outer catch, which reports a missing connection.
                    conn.Open();

                    // Keeps the account mapping's FROM clause and everything after it, but
                    // replaces its select list with the first mapped key column and
                    // CRD_IdentifierID. Example: "SELECT Name, Code FROM Cards WHERE Active=1"
                    // with key column Code becomes "SELECT Code, CRD_IdentifierID FROM Cards WHERE
                    // Active=1". The search is case-sensitive and takes the first "FROM"; if none
                    // is found Substring throws and the outer catch reports it.
                    string customerAccountSQL = "SELECT "+customerAccountDataMapping.exportFieldMap["keyCustomerAccountID"][0]+", CRD_IdentifierID " + customerAccountDataMapping.builtDataQuery.Substring(customerAccountDataMapping.builtDataQuery.IndexOf("FROM"));

                    SqlCommand Comm2 = new SqlCommand(customerAccountSQL, conn);

                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to obtain customer accounts WelbedexWMS9 Adaptor.", "SQL Query: " + customerAccountSQL, MessageLogEvent.DEBUG);

                    try
                    {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to obtain customer accounts from WelbedexWMS9 Adaptor data source for the customer account product contract export.", "SQL Query: " + customerAccountDataMapping.builtDataQuery, MessageLogEvent.DEBUG);

                        // Each reader is closed before the next command runs, since a
                        // SqlConnection without multiple active result sets allows only one open
                        // reader at a time.
                        SqlDataReader Reader2 = Comm2.ExecuteReader();

                        while (Reader2.Read())
                        {
                            // Column 0 is the mapped key column placed first in the select list
                            // above; rows with a null key are skipped.
                            if (Reader2[0] != DBNull.Value)
                            {
                                // Keys that differ only by case or outer spaces collide and the
                                // last one read wins. Example: "ab1 " followed by "AB1" both land
                                // on "AB1", mapped to "AB1".
                                string customerIDValue = Reader2[0].ToString();
                                // Maps the trimmed upper-case key to the key as read. Accounts sharing an
                                // uppercased CRD_IdentifierID are gathered under that value for
                                // group contracts. Group keys are not trimmed.
                                customerAccountIDByCustomerAccountCode[customerIDValue.Trim().ToUpper()] = customerIDValue;
                                // Dictionary of group to list accounts
                                if (Reader2["CRD_IdentifierID"] != DBNull.Value)
                                {
                                    string groupName = Reader2["CRD_IdentifierID"].ToString().ToUpper();

                                    List<string> keyAccountsList;
                                    // The first account seen for a group creates its list; an
                                    // account returned twice appears twice in that list.
                                    if (!accountIDsByTypeCodeWithoutWhiteSpace.TryGetValue(groupName, out keyAccountsList))
                                    {
                                        keyAccountsList = new List<string>();
                                        accountIDsByTypeCodeWithoutWhiteSpace.Add(groupName, keyAccountsList);
                                    }
                                    keyAccountsList.Add(customerIDValue);
                                }
                            }
                        }

                        Reader2.Close();

                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to obtain contract products from WelbedexWMS9 Adaptor data source for the customer account product contract export.", "SQL Query: " + contractProductsDataMapping.builtDataQuery, MessageLogEvent.DEBUG);

                        // The contract products query runs exactly as built, with its columns read
                        // through the mapping's field aliases.
                        SqlCommand Comm = new SqlCommand(contractProductsDataMapping.builtDataQuery, conn);

                        SqlDataReader Reader = Comm.ExecuteReader();

                        while (Reader.Read())
                        {
                            // Rows missing either the contract or the product are skipped.
                            if (Reader[contractProductsDataMapping.getDataMappingFieldAlias("keyContractID")] != DBNull.Value && Reader[contractProductsDataMapping.getDataMappingFieldAlias("keyProductID")] != DBNull.Value)
                            {
                                string keyContractID = Reader[contractProductsDataMapping.getDataMappingFieldAlias("keyContractID")].ToString().Trim().ToUpper();
                                // Product IDs keep their original case and spacing, so they are
                                // exported exactly as stored.
                                string keyProductID = Reader[contractProductsDataMapping.getDataMappingFieldAlias("keyProductID")].ToString();

                                List<string> keyProductIDs;
                                // Later rows for the same contract append, so product order
                                // follows query order and duplicate rows give duplicate IDs.
                                if (!productIdsByContractCode.TryGetValue(keyContractID, out keyProductIDs)) {
                                    keyProductIDs = new List<string>();
                                    productIdsByContractCode[keyContractID] = keyProductIDs;
                                }
                                productIdsByContractCode[keyContractID] = keyProductIDs;
                                keyProductIDs.Add(keyProductID);
                            }
                        }
                        Reader.Close();


                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to obtain contracts from WelbedexWMS9 Adaptor data source for the customer account product contract export.", "SQL Query: " + contractDataMapping.builtDataQuery, MessageLogEvent.DEBUG);

                        // The contract query runs last, once both lookups are complete.
                        Comm = new SqlCommand(contractDataMapping.builtDataQuery, conn);

                        Reader = Comm.ExecuteReader();

                        while (Reader.Read())
                        {
                            // DBNull.ToString returns an empty string, so rows with a null
                            // contract code are skipped along with blank ones.
                            if (!String.IsNullOrWhiteSpace(Reader[contractDataMapping.getDataMappingFieldAlias("contractCode")].ToString()))
                            {
                                dataRecord = new ESDRecordCustomerAccountContract();

                                dataRecord.contractCode = Reader[contractDataMapping.getDataMappingFieldAlias("contractCode")].ToString().Trim();
                                // The contract ID keeps the trimmed code in its original case;
                                // matching against the product lookup uppercases it.
                                dataRecord.keyContractID = dataRecord.contractCode;
                                // Each optional field is read only when the contract mapping
                                // exports it and the column is not null.
                                if (contractDataMapping.exportFieldMap.ContainsKey("description") && Reader[contractDataMapping.getDataMappingFieldAlias("description")] != DBNull.Value)
                                {
                                    dataRecord.description = Reader[contractDataMapping.getDataMappingFieldAlias("description")].ToString().Trim();
                                }
                                if (contractDataMapping.exportFieldMap.ContainsKey("forceContractPrice") && Reader[contractDataMapping.getDataMappingFieldAlias("forceContractPrice")] != DBNull.Value)
                                {
                                    dataRecord.forceContractPrice = Reader[contractDataMapping.getDataMappingFieldAlias("forceContractPrice")].ToString().Trim();
                                }
                                if (contractDataMapping.exportFieldMap.ContainsKey("type") && Reader[contractDataMapping.getDataMappingFieldAlias("type")] != DBNull.Value)
                                {
                                    dataRecord.type = Reader[contractDataMapping.getDataMappingFieldAlias("type")].ToString().Trim();
                                }
                                if (contractDataMapping.exportFieldMap.ContainsKey("expireDate"))
                                {
                                    if (Reader[contractDataMapping.getDataMappingFieldAlias("expireDate")] != DBNull.Value)
                                    {
                                        try
                                        {
                                            // Stored as milliseconds since the Unix epoch at
                                            // midnight of that date. The text must be exactly a
                                            // four-digit year, month and day joined by hyphens;
                                            // any other text throws, the exception is ignored, and
                                            // the value is left as it was.
                                            dataRecord.expireDate = (long)(DateTime.ParseExact(Reader[contractDataMapping.getDataMappingFieldAlias("expireDate")].ToString(), "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) - new DateTime(1970, 1, 1)).TotalMilliseconds;
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                }
                                // A missing or unparsable date ends here and gets a far-future
                                // expiry, so such a contract is exported as not expiring.
                                if (dataRecord.expireDate == 0)
                                {
                                    dataRecord.expireDate = (long)(new DateTime(9999, 12, 12) - new DateTime(1970, 1, 1)).TotalMilliseconds;
                                }
                                // Only an exact "Y" survives; "y", "Yes" or an unset value all
                                // become "N".
                                if (dataRecord.forceContractPrice != "Y")
                                {
                                    dataRecord.forceContractPrice = "N";
                                }
                                // Example: code " ab1 " is trimmed to "ab1" and looked up as
                                // "AB1", which matches product rows whose contract read " Ab1". A
                                // contract with no product rows is still exported, with an empty
                                // product list.
                                if (productIdsByContractCode.ContainsKey(dataRecord.keyContractID.ToUpper()))
                                {
                                    dataRecord.keyProductIDs = productIdsByContractCode[dataRecord.keyContractID.ToUpper()].ToArray();
                                }
                                else
                                {
                                    dataRecord.keyProductIDs = new string[0];
                                }

                                // Get account IDs
                                string accountID = "";
                                string typeCode = "";
                                // The account code is read only when the contract also has an
                                // account ID; without one, typeCode stays empty and no group
                                // expansion happens.
                                if (contractDataMapping.exportFieldMap.ContainsKey("keyCustomerAccountID") && Reader[contractDataMapping.getDataMappingFieldAlias("keyCustomerAccountID")] != DBNull.Value)
                                {
                                    accountID = Reader[contractDataMapping.getDataMappingFieldAlias("keyCustomerAccountID")].ToString().Trim();

                                    if (contractDataMapping.exportFieldMap.ContainsKey("customerAccountCode") && Reader[contractDataMapping.getDataMappingFieldAlias("customerAccountCode")] != DBNull.Value)
                                    {
                                        typeCode = Reader[contractDataMapping.getDataMappingFieldAlias("customerAccountCode")].ToString().Trim();
                                    }
                                }
                                // A contract whose account key is not among the accounts read is
                                // still exported, with an empty account list.
                                if (customerAccountIDByCustomerAccountCode.ContainsKey(accountID.ToUpper()))
                                {
                                    string databaseCustomerID = customerAccountIDByCustomerAccountCode[accountID.ToUpper()];
                                    // The prefix check is case-sensitive, so "*group..." is not
                                    // treated as a group. Example: "*GROUPretail" yields "RETAIL"
                                    // and, if any account carries that identifier, all such
                                    // accounts.
                                    if (typeCode.StartsWith(customerTypePrefix) && accountIDsByTypeCodeWithoutWhiteSpace.ContainsKey(typeCode.Substring(customerTypePrefix.Length).ToUpper())) {
                                        // The group's accounts replace the contract's own account,
                                        // which is included only if it carries that identifier
                                        // itself.
                                        dataRecord.keyAccountIDs = accountIDsByTypeCodeWithoutWhiteSpace[typeCode.Substring(customerTypePrefix.Length).ToUpper()].ToArray();
                                    }
                                    else
                                    {
                                        // A plain contract, or a group code naming no known group,
                                        // gets just its own account, in the spelling the database
                                        // returned.
                                        dataRecord.keyAccountIDs = new string[] { databaseCustomerID };
                                    }
                                }
                                else
                                {
                                    dataRecord.keyAccountIDs = new string[0];
                                }
                                //Add record
                                dataRecords.Add(dataRecord);

                            }
                        }
                        Reader.Close();

                        //Define return properties/configs.
                        configs.Add("dataFields", generateColumnList(contractDataMapping.exportFieldMap));
                        // The dataFields entry is generated from the contract mapping's export
                        // fields; hasPricing is always reported as true.
                        configs.Add("hasPricing", "true");

                        // Reached only after all three readers have finished without an exception.
                        success = true;
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Customer account contract data obtained from WelbedexWMS9 Adaptor data source.", "", MessageLogEvent.DEBUG);
                    }
                    catch (Exception e)
                    {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain User Account Product Contract data from WelbedexWMS9 Adaptor data source.", "Error: " + e.Message, MessageLogEvent.ERROR);
                        result.message = "An error occurred whilst trying to obtain User Account Product Contract data from Welbedex Warehouse Management System. Either Welbedex Warehouse Management System's data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // The inner catch handles every reading error, so this close runs whenever the
                    // open succeeded.
                    conn.Close();

                }
                catch (Exception e)
                {
                    // Covers building the connection, opening it, building the account SQL and
                    // closing; none of these failures is reported as a processing error.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to Attache datasource or close its connection.", e.Message, MessageLogEvent.ERROR);
                    result.message = "The User Account Product Contracts could not be retrived from Welbedex Warehouse Management System due to Accounting connector application being unable to connect to Welbedex Warehouse Management System. Please review the credentials of Attache within the Accounting Connector application.";
                    result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // A missing mapping, an empty built query or a missing required field lands here,
                // and no database is contacted.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                result.message = "The User Account Product Contracts could not be retrives from Welbedex Warehouse Management System due to the export not being configured correctly. Please review the Accounting Connector application's User Account Product Contract export.";
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Records and configs are attached only when all three queries succeeded; otherwise
            // the failing branch's status and message are returned.
            if (success)
            {
                result.dataRecords = dataRecords.ToArray();
                result.configs = configs;
                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
                result.message = "Data successfully obtained.";
            }

            return result;
        }

        /// <summary>
        /// Get Price Levels
        /// </summary>
        /// <returns></returns>
        public override ESDocumentPriceLevel getPriceLevels()
        {
            // No data source is read; the same seven levels are returned on every call, always
            // with a success status.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get price levels in WelbedexWMS9 Adaptor.", "", MessageLogEvent.DEBUG);

            ESDocumentPriceLevel result = new ESDocumentPriceLevel(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain price levels from the accounting/ERP system. Please inform us of this issue.", null, null);

            List<ESDRecordPriceLevel> dataRecords = new List<ESDRecordPriceLevel>();

            ESDRecordPriceLevel dataRecord = null;

            // Levels are returned in the order they are added: base selling price first, then A
            // through F.
            dataRecord = new ESDRecordPriceLevel();
            dataRecord.keyPriceLevelID = "BSP";
            dataRecord.label = "Price Level Base Selling Price";
            dataRecords.Add(dataRecord);

            dataRecord = new ESDRecordPriceLevel();
            dataRecord.keyPriceLevelID = "PLA";
            dataRecord.label = "Price Level A";
            dataRecords.Add(dataRecord);

            dataRecord = new ESDRecordPriceLevel();
            dataRecord.keyPriceLevelID = "PLB";
            dataRecord.label = "Price Level B";
            dataRecords.Add(dataRecord);

            dataRecord = new ESDRecordPriceLevel();
            dataRecord.keyPriceLevelID = "PLC";
            dataRecord.label = "Price Level C";
            dataRecords.Add(dataRecord);

            dataRecord = new ESDRecordPriceLevel();
            dataRecord.keyPriceLevelID = "PLD";
            dataRecord.label = "Price Level D";
            dataRecords.Add(dataRecord);

            dataRecord = new ESDRecordPriceLevel();
            dataRecord.keyPriceLevelID = "PLE";
            dataRecord.label = "Price Level E";
            dataRecords.Add(dataRecord);

            dataRecord = new ESDRecordPriceLevel();
            dataRecord.keyPriceLevelID = "PLF";
            dataRecord.label = "Price Level F";
            dataRecords.Add(dataRecord);


            //Define return properties/configs.
            Dictionary<string, string> configs = new Dictionary<string, string>();
            // Names the two fields set on each price level record.
            configs.Add("dataFields", "keyPriceLevelID,label");

            result.dataRecords = dataRecords.ToArray();
            result.configs = configs;
            result.resultStatus = WebResultConstants.RESULT_SUCCESS;
            result.message = "Data successfully obtained.";
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Price level data obtained from WelbedexWMS9 Adaptor data source.", "", MessageLogEvent.DEBUG);

            return result;
        }



    }
}
