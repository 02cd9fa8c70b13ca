/*
 * Answers three kinds of request against an accounting data source reached over ODBC: one customer
 * account's status, a price for one product and quantity, and the full set of account product
 * contracts. Each method starts with a result document set to an unknown-error status, opens a
 * connection and reads rows into records. An exception inside the read replaces the message and
 * status with a processing error, and one outside it gives a connection error. A local
 * dataObtained flag, set only when the read step finishes, decides whether the records, a
 * dataFields config and a success status overwrite that default. The contracts method runs three
 * configured queries in a fixed order, grouping accounts and products by contract before the
 * contract rows are read and matched to them.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Data.Odbc;
using System.Globalization;
using System.Linq;
using System.ServiceModel.Web;
using System.Windows.Forms;
using System.Web;
using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorEllanor29
{
    public partial class AdaptorEllanor29 : ConnectorLibrary.Adaptor
    {
        /// <summary>
        /// Looks up one debtor by account ID and returns at most one record with balance, limit and
        /// terms. The hold, balance and terms checks run only when their flag argument is exactly
        /// "Y"; otherwise isOnHold, isOutsideBalance or isOutsideTerms is left unset on the record.
        /// </summary>
        public override ESDocumentCustomerAccount getCustomerAccountStatus(string keyCustomerAccountID, string checkOnHold, string checkBalance, string checkTerms)
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get user account status for account ID:" + keyCustomerAccountID + " in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            // Default result, replaced by the success, processing-error or connection-error
            // branches below.
            ESDocumentCustomerAccount objESDocumentCustomerAccount = new ESDocumentCustomerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to get the user account status from the accounting system. Please inform us of this issue.", null, null);

            // Set only after the inner query block runs without an exception; it gates copying the
            // records and the success status at the end.
            bool dataObtained = false;

            List<ESDRecordCustomerAccount> dataRecords = new List<ESDRecordCustomerAccount>();
            ESDRecordCustomerAccount dataRecord = null;
            Dictionary<String, String> adaptorConfigs = new Dictionary<string, string>();

            // DBT_CURRENT is negated, so the returned balance has the opposite sign of the stored
            // value. The single ? is bound to the account ID, and the hold column is aliased so it
            // can be read by name below.
            String accountStatusQuery = @"SELECT DBT_NO, DBT_CONTFIRST, DBT_NAME, DBT_ABN, DBT_CURRENT * -1 AS AccountBalance, DBT_LIMIT, DBT_ACCHOLD AS AccountOnHold, DBT_TERMS, DBT_FROMWHEN FROM DEBTORS_MASTER_FILE WHERE DBT_NO=?";

            try
            {
                // Open connection and add data harvest on success flag
                String strCon = "dsn=" + properties.getAdaptorProperty("DataSourceName") + ";UID=" + properties.getAdaptorProperty("DataSourceUser") + ";PWD=" + properties.getAdaptorProperty("DataSourcePass");
                // Unlike the other two methods, this one builds its connection string from three
                // adaptor properties instead of calling getDatabaseConnectionString.
                OdbcConnection conn = new OdbcConnection(strCon);
                
                OdbcCommand com = new OdbcCommand(accountStatusQuery, conn);
                // OdbcCommand binds parameters by position to the ? markers, so this first
                // parameter fills the only ? in the query; the name given here is not matched
                // against the SQL.
                com.Parameters.AddWithValue("@accountID", keyCustomerAccountID);
                conn.Open();

                try
                {

                    OdbcDataReader dataReader = com.ExecuteReader();

                    // Only the first row is read; any further rows with the same DBT_NO are
                    // ignored.
                    if (dataReader.Read())
                    {

                        dataRecord = new ESDRecordCustomerAccount();

                        dataRecord.customerAccountCode = dataReader["DBT_NO"].ToString();
                        // The debtor number serves as both the visible code and the key ID.
                        dataRecord.keyCustomerAccountID = dataReader["DBT_NO"].ToString();

                        dataRecord.orgName = dataReader["DBT_NAME"].ToString();
                        // Account name mirrors the organisation name, while the contact column
                        // fills only contactName.
                        dataRecord.accountName = dataRecord.orgName;

                        dataRecord.contactName = dataReader["DBT_CONTFIRST"].ToString();

                        // The ABN is wrapped as a one-element array, so the array is never empty
                        // even when the column is null, since DBNull converts to an empty string.
                        dataRecord.authorityNumbers = new string[] { dataReader["DBT_ABN"].ToString() };

                        // Convert.ToDecimal throws on DBNull, which sends control to the inner
                        // catch and fails the whole request with a processing error.
                        dataRecord.balance = Convert.ToDecimal(dataReader["AccountBalance"]);
                        dataRecord.limit = Convert.ToDecimal(dataReader["DBT_LIMIT"]);

                        if (checkOnHold == "Y")
                        {
                            // A hold counts as set when the column is exactly "Y" or trims to "1";
                            // any other value, including a lowercase "y" or an empty value, gives
                            // "N".
                            if (dataReader["AccountOnHold"].ToString() == "Y" || (dataReader["AccountOnHold"].ToString().Trim() == "1"))
                            {
                                dataRecord.isOnHold = "Y";
                            }
                            else
                            {
                                dataRecord.isOnHold = "N";
                            }
                        }

                        if (checkBalance == "Y")
                        {
                            // Outside balance means the negated balance plus the limit is below
                            // zero. For DBT_CURRENT 600 and limit 500, balance is -600 and -600 +
                            // 500 = -100, so the flag is "Y"; at DBT_CURRENT 500 the sum is 0, so
                            // it is "N".
                            if ((dataRecord.balance + dataRecord.limit) < 0)
                            {
                                dataRecord.isOutsideBalance = "Y";
                            }
                            else
                            {
                                dataRecord.isOutsideBalance = "N";
                            }
                        }

                        // Both columns are converted before the terms branch, so a DBNull in
                        // either throws and fails the request even when checkTerms is not "Y".
                        int days = Convert.ToInt32(dataReader["DBT_TERMS"]);
                        int isACashOnDayAccount = Convert.ToInt32(dataReader["DBT_FROMWHEN"]);

                        // DBT_FROMWHEN picks the terms family. A value of 0 gives end-of-month
                        // terms, any positive value gives a plain number of days, and a negative
                        // value leaves terms unspecified.
                        if (isACashOnDayAccount == 0)
                        {
                            // Terms of 0 implies COD
                            if (days == 0)
                            {
                                dataRecord.termsValue1 = days.ToString();
                                dataRecord.termsDescription = "Cash On Delivery";
                                dataRecord.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_CASH_ON_DELIVERY;
                            }
                            else
                            {
                                dataRecord.termsValue1 = days.ToString();
                                dataRecord.termsDescription = "Pay " + days.ToString() + " days after the end of the month";
                                dataRecord.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NO_DAYS_AFTER_END_OF_MONTH;
                            }
                        }
                        else if (isACashOnDayAccount > 0)
                        {
                            dataRecord.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_GIVEN_NO_DAYS;
                            dataRecord.termsValue1 = days.ToString();
                            dataRecord.termsDescription = days.ToString() + " day account";
                        }
                        else
                        {
                            // termsValue1 is left unset here, and the transaction check below is
                            // skipped for this type.
                            dataRecord.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NA;
                            dataRecord.termsDescription = "Unspecified terms.";
                        }

                        // isOutsideTerms starts as "N" and is raised to "Y" only by the first
                        // qualifying transaction found in the loop below.
                        if (checkTerms == "Y" && dataRecord.termsType != ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NA)
                        {
                            dataRecord.isOutsideTerms = "N";

                            String dayRestriction = "";
                            // Only end-of-month terms add a date cutoff to the query, as a
                            // prefilter ahead of the due-date check done per row. For plain-day
                            // terms every outstanding row of the account is returned.
                            if (dataRecord.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NO_DAYS_AFTER_END_OF_MONTH)
                            {
                                // The cutoff is written into the SQL text as a yyyy-MM-dd literal.
                                // With 30 day terms it is the date 30 days before the current
                                // local time, and only rows on or before it are kept.
                                dayRestriction = " AND DTRN_DATE <= '" + DateTime.Now.AddDays(-days).ToString("yyyy-MM-dd") + "'";
                            }

                            // Selects the account's transactions that still have an amount
                            // outstanding, that is DTRN_AMT greater than DTRN_AMTPST.
                            String accountTermsQuery = @"SELECT DTRN_DATE, DTRN_TYPE FROM DEBTORS_TRANSACTION_FILE WHERE DTRN_DBTNO=? AND (DTRN_AMT - DTRN_AMTPST) > 0" + dayRestriction;

                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Checking sales account for overdue invoices from " + CONNECTOR_EXTERNAL_NAME + " data source.", accountTermsQuery, MessageLogEvent.DEBUG);

                            // The already open connection is reused for this second query, again
                            // bound by position to the account ID.
                            com = new OdbcCommand(accountTermsQuery, conn);
                            com.Parameters.AddWithValue("@accountID", keyCustomerAccountID);
                            OdbcDataReader dayDataReader = com.ExecuteReader();

                            while (dayDataReader.Read())
                            {
                                // Only rows whose DTRN_TYPE equals 73 affect the result; rows of
                                // any other type are skipped and the loop continues.
                                if (Convert.ToInt32(dayDataReader["DTRN_TYPE"]) == 73)
                                {
                                    // For plain-day terms, any outstanding row of this type marks
                                    // the account outside terms, with no date comparison.
                                    if (dataRecord.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_GIVEN_NO_DAYS)
                                    {
                                        dataRecord.isOutsideTerms = "Y";
                                        break;
                                    }
                                    else if (dataRecord.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NO_DAYS_AFTER_END_OF_MONTH)
                                    {
                                        DateTime invoiceDate = Convert.ToDateTime(dayDataReader["DTRN_DATE"]);
                                        DateTime endOfMonthInvoice = invoiceDate.AddMonths(1);
                                        // Due date is the first day of the month after the invoice
                                        // plus DBT_TERMS days. An invoice on day 15 with 20 day
                                        // terms moves one month to day 15, steps back 14 days to
                                        // day 1 and adds 20, giving day 21 of the following month.
                                        DateTime dueDate = endOfMonthInvoice.AddDays(-invoiceDate.Day + 1 + days);
                                
                                        // Compared with the current local time, so the flag is
                                        // raised as soon as a due date has passed.
                                        if (dueDate < DateTime.Now)
                                        {
                                            dataRecord.isOutsideTerms = "Y";
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // The only type left here is cash on delivery, for which
                                        // the first matching row ends the loop and isOutsideTerms
                                        // stays "N".
                                        break;
                                    }
                                }
                            }

                        }

                        // Reached only when a debtor row was read, so the list holds zero or one
                        // record.
                        dataRecords.Add(dataRecord);

                    }

                    // Set even when no debtor row matched, so an unknown account ID gives a
                    // success result with an empty record array.
                    dataObtained = true;

                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "User account status data obtained from " + CONNECTOR_EXTERNAL_NAME + " data source.", accountStatusQuery, MessageLogEvent.DEBUG);

                }
                catch (Exception errDist)
                {
                    // Check for error and add log entry
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain user account status data from " + CONNECTOR_EXTERNAL_NAME + " data source.", errDist.Message, MessageLogEvent.ERROR);

                    objESDocumentCustomerAccount.message = "An error occurred whilst trying to obtain user account status data from " + CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                    // Replaces the default status; dataObtained stays false, so no records or
                    // config are attached.
                    objESDocumentCustomerAccount.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                }

                // Also reached after the inner catch, which does not rethrow. An exception before
                // this point skips the close and lands in the outer catch instead.
                conn.Close();
            }
            catch (Exception errConn)
            {
                // Log error message and update information for the returned ESDocument instance.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_INTERNAL_NAME + " datasource or close its connection.", errConn.Message, MessageLogEvent.ERROR);

                objESDocumentCustomerAccount.message = "The user account status could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                // Covers failures in building, opening or closing the connection, and anything
                // else raised outside the inner try.
                objESDocumentCustomerAccount.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
            }

            if (dataObtained)
            {
                // Success overwrites the default message and status. The dataFields config names
                // the record fields this method fills.
                objESDocumentCustomerAccount.dataRecords = dataRecords.ToArray();
                adaptorConfigs.Add("dataFields", "customerAccountCode,keyCustomerAccountID,orgName,accountName,contactName,authorityNumbers,balance,limit,isOnHold,isOutsideBalance,termsType,termsValue1,termsDescription,isOutsideTerms");
                objESDocumentCustomerAccount.configs = adaptorConfigs;

                objESDocumentCustomerAccount.resultStatus = WebResultConstants.RESULT_SUCCESS;
                objESDocumentCustomerAccount.message = "Data successfully obtained.";
            }

            return objESDocumentCustomerAccount;

        }
        
        /// <summary>
        /// Prices one product at one quantity through a stored procedure call and returns at most
        /// one record. The tax figures come from the totals the procedure returns rather than from
        /// separate tax columns.
        /// </summary>
        public override ESDocumentCustomerAccountEnquiryProductPrice getProductCustomerAccountPrice(string keyCustomerAccountID, string keyProductID, decimal quantity)
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get product pricing in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            ESDocumentCustomerAccountEnquiryProductPrice objESDocumentCustomerAccountEnquiryProductPrice = new ESDocumentCustomerAccountEnquiryProductPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain product pricing from the accounting system. Please inform us of this issue.", null, null);

            List<ESDRecordCustomerAccountEnquiryProductPrice> dataRecords = new List<ESDRecordCustomerAccountEnquiryProductPrice>();
            ESDRecordCustomerAccountEnquiryProductPrice dataRecord = null;
            Dictionary<String, String> adaptorConfigs = new Dictionary<string, string>();
            bool dataObtained = false;

            // Zero or negative quantities are priced as 1, and this adjusted quantity is what the
            // record reports.
            decimal qty = quantity <= 0 ? 1 : quantity;

            // The three ? markers are bound below in order: the product ID, the product ID again,
            // then the quantity. The remaining two arguments are fixed literals in the call text.
            String pricingQuery = "CALL getpricing(?,?,'01/01/01','',?)";

            try
            {

                // The connection string comes from the shared getDatabaseConnectionString helper.
                String strCon = getDatabaseConnectionString(properties);
                OdbcConnection conn = new OdbcConnection(strCon);

                OdbcCommand com = new OdbcCommand(pricingQuery, conn);
                com.Parameters.AddWithValue("@productID", keyProductID);
                com.Parameters.AddWithValue("@productCode", keyProductID);
                com.Parameters.AddWithValue("@quantity", qty);
                conn.Open();

                try
                {

                    OdbcDataReader dataReader = com.ExecuteReader();

                    // Only the first row of the procedure's result is used.
                    if (dataReader.Read())
                    {

                        dataRecord = new ESDRecordCustomerAccountEnquiryProductPrice();

                        dataRecord.keyProductID = keyProductID;
                        dataRecord.productCode = keyProductID;
                        dataRecord.quantity = qty;

                        // Currency is taken from adaptor configuration, not from the procedure's
                        // result.
                        dataRecord.currencyCode = properties.getAdaptorProperty("CompanyCurrencyISOCode");

                        // Prices are read by column position from the procedure's output: 3 is
                        // unit ex-tax, 4 is total ex-tax and 5 is total inc-tax. Any change in the
                        // procedure's column order shifts these values.
                        dataRecord.unitPriceExTax = Convert.ToDecimal(dataReader[3]);
                        dataRecord.totalPriceExTax = Convert.ToDecimal(dataReader[4]);
                        dataRecord.totalPriceIncTax = Convert.ToDecimal(dataReader[5]);

                        // Total tax is the difference of the two totals; 110.00 inc minus 100.00
                        // ex gives 10.00.
                        dataRecord.totalPriceTax = dataRecord.totalPriceIncTax - dataRecord.totalPriceExTax;

                        // Unit tax is derived from the total tax and rounded to four places, with
                        // midpoints away from zero. A total tax of 10.00 at quantity 3 gives
                        // 3.3333. The quantity was clamped to at least 1 above, so this division
                        // never divides by zero.
                        dataRecord.unitPriceTax = Decimal.Round((dataRecord.totalPriceTax)/dataRecord.quantity,4,MidpointRounding.AwayFromZero);
                        // Unit price inc-tax is the unit ex-tax price plus that rounded unit tax,
                        // not a share of the inc-tax total.
                        dataRecord.unitPriceIncTax = dataRecord.unitPriceTax + dataRecord.unitPriceExTax;

                        dataRecords.Add(dataRecord);

                    }

                    // Added before dataObtained is set, so the config is present even when the
                    // procedure returned no row.
                    adaptorConfigs.Add("dataFields", "keyProductID,itemID,quantity,currencyCode,unitPriceExTax,totalPriceExTax,totalPriceIncTax,totalPriceTax,unitPriceTax,unitPriceIncTax");

                    // As with the account status, an empty procedure result still yields success
                    // with no records.
                    dataObtained = true;

                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Product pricing data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", pricingQuery, MessageLogEvent.DEBUG);

                }
                catch (Exception errDist)
                {
                    // Check for error and add log entry
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain product pricing data from " + CONNECTOR_INTERNAL_NAME + " data source.", errDist.Message, MessageLogEvent.ERROR);

                    objESDocumentCustomerAccountEnquiryProductPrice.message = "An error occurred whilst trying to obtain product pricing data from " + CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Check your accounting system and inform us of the issue if it still occurs.";
                    objESDocumentCustomerAccountEnquiryProductPrice.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;

                }

                // Also reached after the inner catch. An exception before it goes to the outer
                // catch and skips the close.
                conn.Close();
            }
            catch (Exception errConn)
            {
                // Log error message and update information for the returned ESDocument instance.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_EXTERNAL_NAME + " datasource or close its connection.", errConn.Message, MessageLogEvent.ERROR);

                objESDocumentCustomerAccountEnquiryProductPrice.message = "The product pricing could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                objESDocumentCustomerAccountEnquiryProductPrice.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
            }

            if (dataObtained)
            {
                objESDocumentCustomerAccountEnquiryProductPrice.dataRecords = dataRecords.ToArray();
                objESDocumentCustomerAccountEnquiryProductPrice.configs = adaptorConfigs;

                objESDocumentCustomerAccountEnquiryProductPrice.resultStatus = WebResultConstants.RESULT_SUCCESS;
                objESDocumentCustomerAccountEnquiryProductPrice.message = "Data successfully obtained.";
            }

            return objESDocumentCustomerAccountEnquiryProductPrice;

        }
        
        /// <summary>
        /// Builds one record per contract row and attaches the customer account IDs and product IDs
        /// linked to that contract. It runs only when all three data mappings exist, each has a
        /// built query, and the key fields used below are mapped. Otherwise it returns an
        /// incorrect-configuration result without opening a connection.
        /// </summary>
        public override ESDocumentCustomerAccountContract getUserAccountProductContracts()
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get User Account Product Contracts in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            // Unlike the other two methods, the default document carries an empty record array
            // instead of null.
            ESDocumentCustomerAccountContract objESDocumentCustomerAccountContract = new ESDocumentCustomerAccountContract(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain User Account Product Contracts from the accounting system. Please inform us of this issue.", new ESDRecordCustomerAccountContract[0], null);

            List<ESDRecordCustomerAccountContract> dataRecords = new List<ESDRecordCustomerAccountContract>();
            // Both maps are keyed by contract ID, trimmed and upper-cased, so the contract lookup
            // below matches regardless of case or surrounding spaces. The lists keep duplicates in
            // query order.
            Dictionary<string, List<string>> contractProducts = new Dictionary<string, List<string>>();
            Dictionary<string, List<string>> contractAccounts = new Dictionary<string, List<string>>();
            ESDRecordCustomerAccountContract dataRecord = null;

            bool dataObtained = false;
            Dictionary<String, String> adaptorConfigs = new Dictionary<string, string>();

            AdaptorDataMapping contractDataMapping = null;
            AdaptorDataMapping contractProductDataMapping = null;
            AdaptorDataMapping contractAccountDataMapping = null;

            // Each mapping may be absent from the list. A missing one leaves its variable null,
            // which the combined check below treats as misconfiguration.
            if (adaptorDataMappingList.ContainsKey("useraccountproductcontract"))
            {
                contractDataMapping = adaptorDataMappingList["useraccountproductcontract"];
            }

            if (adaptorDataMappingList.ContainsKey("useraccountproductcontractproduct"))
            {
                contractProductDataMapping = adaptorDataMappingList["useraccountproductcontractproduct"];
            }

            if (adaptorDataMappingList.ContainsKey("useraccountproductcontractaccount"))
            {
                contractAccountDataMapping = adaptorDataMappingList["useraccountproductcontractaccount"];
            }

            // The fields read by name without a further check below are required here: the
            // contract and account IDs, the contract and product IDs, and the contract code.
            // Optional contract fields are checked one by one while the rows are read.
            if (contractDataMapping != null && contractProductDataMapping != null && contractAccountDataMapping != null
                && contractDataMapping.builtDataQuery.Length > 0
                && contractProductDataMapping.builtDataQuery.Length > 0
                && contractAccountDataMapping.builtDataQuery.Length > 0
                && contractAccountDataMapping.exportFieldMap.ContainsKey("keyContractID")
                && contractAccountDataMapping.exportFieldMap.ContainsKey("keyCustomerAccountID")
                && contractProductDataMapping.exportFieldMap.ContainsKey("keyContractID")
                && contractProductDataMapping.exportFieldMap.ContainsKey("keyProductID")
                && contractDataMapping.exportFieldMap.ContainsKey("contractCode"))
            {

                try
                {
                    String strConn = getDatabaseConnectionString(properties);
                    OdbcConnection conn = new OdbcConnection(strConn);
                    OdbcCommand com = new OdbcCommand(contractAccountDataMapping.builtDataQuery, conn);
                    conn.Open();

                    try
                    {
                        // Get all contract accounts for specified contracts
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to obtain contract accounts from " + CONNECTOR_INTERNAL_NAME + " data source for the user account product contract export.", "SQL Query: " + contractAccountDataMapping.builtDataQuery, MessageLogEvent.DEBUG);
                        // Account links are read first, then product links, then contracts,
                        // because the contract pass looks up the two maps filled by the earlier
                        // passes.
                        OdbcDataReader dataReader = com.ExecuteReader();
                        while (dataReader.Read())
                        {
                            // Rows with a null contract ID or account ID are skipped. The contract
                            // ID is normalised, but the account ID is stored exactly as read.
                            if (dataReader[contractAccountDataMapping.getDataMappingFieldAlias("keyContractID")] != DBNull.Value
                                && dataReader[contractAccountDataMapping.getDataMappingFieldAlias("keyCustomerAccountID")] != DBNull.Value)
                            {
                                string keyContractID = dataReader[contractAccountDataMapping.getDataMappingFieldAlias("keyContractID")].ToString().Trim().ToUpper();
                                string keyCustomerAccountID = dataReader[contractAccountDataMapping.getDataMappingFieldAlias("keyCustomerAccountID")].ToString();

                                // The first account for a contract creates its list; later ones
                                // append to it.
                                if (contractAccounts.ContainsKey(keyContractID))
                                {
                                    contractAccounts[keyContractID].Add(keyCustomerAccountID);
                                }
                                else
                                {
                                    List<string> accountList = new List<string>()
                                {
                                    keyCustomerAccountID
                                };
                                    contractAccounts[keyContractID] = accountList;
                                }
                            }
                        }

                        // Get all contract products for specified contracts
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to obtain contract products from " + CONNECTOR_INTERNAL_NAME + " data source for the customer account product contract export.", "SQL Query: " + contractProductDataMapping.builtDataQuery, MessageLogEvent.DEBUG);
                        com = new OdbcCommand(contractProductDataMapping.builtDataQuery, conn);
                        // A new reader for the product links is opened on the same connection.
                        dataReader = com.ExecuteReader();
                        while (dataReader.Read())
                        {
                            // Same grouping as for accounts: rows missing either ID are dropped,
                            // and the product ID is stored untrimmed under the normalised contract
                            // ID.
                            if (dataReader[contractProductDataMapping.getDataMappingFieldAlias("keyContractID")] != DBNull.Value
                                && dataReader[contractProductDataMapping.getDataMappingFieldAlias("keyProductID")] != DBNull.Value)
                            {
                                string keyContractID = dataReader[contractProductDataMapping.getDataMappingFieldAlias("keyContractID")].ToString().Trim().ToUpper();
                                string keyProductID = dataReader[contractProductDataMapping.getDataMappingFieldAlias("keyProductID")].ToString();

                                if (contractProducts.ContainsKey(keyContractID))
                                {
                                    contractProducts[keyContractID].Add(keyProductID);
                                }
                                else
                                {
                                    List<string> productList = new List<string>()
                                {
                                    keyProductID
                                };
                                    contractProducts[keyContractID] = productList;
                                }
                            }
                        }

                        // Export all contracts matched with their accounts and product IDs
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to obtain contracts from " + CONNECTOR_INTERNAL_NAME + " data source for the user account product contract export.", "SQL Query: " + contractDataMapping.builtDataQuery, MessageLogEvent.DEBUG);
                        com = new OdbcCommand(contractDataMapping.builtDataQuery, conn);
                        dataReader = com.ExecuteReader();
                        while (dataReader.Read())
                        {
                            // Contract rows whose code is null, empty or whitespace produce no
                            // record, since a DBNull code converts to an empty string.
                            if (!String.IsNullOrWhiteSpace(dataReader[contractDataMapping.getDataMappingFieldAlias("contractCode")].ToString()))
                            {
                                String expireDate = "";
                                dataRecord = new ESDRecordCustomerAccountContract();

                                dataRecord.contractCode = dataReader[contractDataMapping.getDataMappingFieldAlias("contractCode")].ToString().Trim();
                                // The trimmed code doubles as the contract key and is the value
                                // upper-cased to match against the account and product maps.
                                dataRecord.keyContractID = dataRecord.contractCode;

                                // Non-required fields
                                if (contractDataMapping.exportFieldMap.ContainsKey("description") && dataReader[contractDataMapping.getDataMappingFieldAlias("description")] != DBNull.Value)
                                {
                                    dataRecord.description = dataReader[contractDataMapping.getDataMappingFieldAlias("description")].ToString().Trim();
                                }

                                if (contractDataMapping.exportFieldMap.ContainsKey("forceContractPrice") && dataReader[contractDataMapping.getDataMappingFieldAlias("forceContractPrice")] != DBNull.Value)
                                {
                                    dataRecord.forceContractPrice = dataReader[contractDataMapping.getDataMappingFieldAlias("forceContractPrice")].ToString().Trim();
                                }

                                if (contractDataMapping.exportFieldMap.ContainsKey("type") && dataReader[contractDataMapping.getDataMappingFieldAlias("type")] != DBNull.Value)
                                {
                                    dataRecord.type = dataReader[contractDataMapping.getDataMappingFieldAlias("type")].ToString().Trim();
                                }

                                TimeSpan span;

                                // expireDate stays empty unless the column's text parses exactly
                                // as yyyy-MM-dd. Text in any other form, such as a value that
                                // includes a time, falls into the catch and leaves it empty.
                                if (contractDataMapping.exportFieldMap.ContainsKey("expireDate"))
                                {
                                    if (dataReader[contractDataMapping.getDataMappingFieldAlias("expireDate")] != DBNull.Value)
                                    {
                                        try
                                        {
                                            expireDate = DateTime.ParseExact(dataReader[contractDataMapping.getDataMappingFieldAlias("expireDate")].ToString(), "yyyy-MM-dd", CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
                                        }
                                        catch (Exception)
                                        {

                                        }
                                    }
                                }

                                // get max dateTime in millisecond
                                span = new DateTime(9999, 12, 12) - new DateTime(1970, 1, 1);
                                // Default expiry, used when no date was parsed: the milliseconds
                                // between the two fixed dates above, a far-future value.
                                dataRecord.expireDate = (long)span.TotalMilliseconds;

                                try
                                {
                                    if (!string.IsNullOrEmpty(expireDate))
                                    {
                                        // A parsed date replaces the default with the milliseconds
                                        // from the 1970 start point to midnight of that date.
                                        // DateTime subtraction ignores time zones, so no offset is
                                        // applied.
                                        span = DateTime.Parse(expireDate) - new DateTime(1970, 1, 1);
                                        dataRecord.expireDate = (long)span.TotalMilliseconds;
                                    }
                                }
                                catch
                                {
                                    // fail safe in case of invalid dates
                                }

                                // validate variable
                                if (dataRecord.forceContractPrice != "Y")
                                {
                                    dataRecord.forceContractPrice = "N";
                                }

                                // Contracts with no linked products or accounts get empty arrays
                                // rather than null.
                                if (contractProducts.ContainsKey(dataRecord.contractCode.ToUpper()))
                                {
                                    dataRecord.keyProductIDs = contractProducts[dataRecord.contractCode.ToUpper()].ToArray();
                                }
                                else
                                {
                                    dataRecord.keyProductIDs = new string[0];
                                }

                                if (contractAccounts.ContainsKey(dataRecord.keyContractID.ToUpper()))
                                {
                                    dataRecord.keyAccountIDs = contractAccounts[dataRecord.keyContractID.ToUpper()].ToArray();
                                }
                                else
                                {
                                    dataRecord.keyAccountIDs = new string[0];
                                }

                                dataRecords.Add(dataRecord);

                            }
                        }
                        dataReader.Close();

                        // dataFields is built from the contract mapping's export field map by
                        // generateColumnList, so it follows the configured fields rather than a
                        // fixed list.
                        adaptorConfigs.Add("dataFields", generateColumnList(contractDataMapping.exportFieldMap));

                        dataObtained = true;

                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Customer account contract data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", "", MessageLogEvent.DEBUG);
                    }
                    catch (Exception errDist)
                    {
                        // Check for error and add log entry
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain User Account Product Contract data from " + CONNECTOR_INTERNAL_NAME + " data source.", "Error: " + errDist.Message, MessageLogEvent.ERROR);
                        objESDocumentCustomerAccountContract.message = "An error occurred whilst trying to obtain User Account Product Contract data from " + CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        objESDocumentCustomerAccountContract.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    conn.Close();
                }
                catch (Exception errConn)
                {
                    // Log error message and update information for the returned ESDocument instance.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_EXTERNAL_NAME + " datasource or close its connection.", errConn.Message, MessageLogEvent.ERROR);

                    objESDocumentCustomerAccountContract.message = "The User Account Product Contracts could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Connector application.";
                    objESDocumentCustomerAccountContract.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else
            {
                // Log error message and update information for the returned ESDocument instance.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);

                objESDocumentCustomerAccountContract.message = "The User Account Product Contracts could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the export not being configured correctly. Please review the Accounting Connector application's User Account Product Contract export.";
                // Reached when any mapping, built query or required field key is missing; no
                // connection is attempted.
                objESDocumentCustomerAccountContract.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            if (dataObtained)
            {
                // Success overwrites the default empty array with the records built, which may be
                // none when the contract query returned no usable rows.
                objESDocumentCustomerAccountContract.dataRecords = dataRecords.ToArray();
                objESDocumentCustomerAccountContract.configs = adaptorConfigs;

                objESDocumentCustomerAccountContract.resultStatus = WebResultConstants.RESULT_SUCCESS;
                objESDocumentCustomerAccountContract.message = "Data successfully obtained.";
            }

            return objESDocumentCustomerAccountContract;
        }
        
    }
}
