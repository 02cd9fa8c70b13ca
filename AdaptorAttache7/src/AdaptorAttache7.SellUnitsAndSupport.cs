/*
 * Supplies a fixed three-level sell unit list, answers the maker, model, ledger, exchange rate and
 * sales order exports with empty not-supported documents, and holds the adaptor's setup, status
 * and helper routines. loadAdaptorProperties must run first: it creates the properties object and
 * stores the data mapping dictionary that reloadAdaptorDataMapping, getAdaptorProperty, the
 * single-argument SQL hook method and getAdaptorStatus later read. The status check builds an ODBC
 * connection string from the stored data source settings and tries to open it. Order notification
 * reads a customer account's status and, if the account is over its balance or on hold, emails the
 * configured recipients over SMTP, logging failures instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Odbc;
using System.Net;
using System.Net.Mail;
using ConnectorLibrary;

using EcommerceStandardsDocuments;

namespace AdaptorAttache7
{
    public partial class AdaptorAttache7 : Adaptor
    {
        #region API Export Methods

        /// <summary>
        /// Builds the sell unit export from constants in code rather than a database query, so the
        /// result is the same on every call and never depends on the data source.
        /// </summary>
        public override ESDocumentSellUnit getSellUnits()
        {
            // Starts as an unknown-error document with no records; it is replaced by the success
            // document below, so the error form is only what a caller would see if construction
            // stopped partway.
            ESDocumentSellUnit webDataSellUnitsDOC = new ESDocumentSellUnit(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Sell Units", 5, ""), new ESDRecordSellUnit[] { }, null);
            List<ESDRecordSellUnit> webDataSellUnitsRecords = new List<ESDRecordSellUnit>();
            Dictionary<string, string> webDataSellUnitsProperties = new Dictionary<string, string>();

            // The base unit: isBaseUnit "Y" and baseQuantity 1 make it the root the other two
            // units hang off, keyed by the shared KEY_SELL_UNIT_ID_EACH constant so parent links
            // below match it.
            ESDRecordSellUnit webDataSellUnitRecord = new ESDRecordSellUnit();
            webDataSellUnitRecord.keySellUnitID = KEY_SELL_UNIT_ID_EACH;
            webDataSellUnitRecord.sellUnitCode = "EA";
            webDataSellUnitRecord.sellUnitLabel = "EACH";
            webDataSellUnitRecord.isBaseUnit = "Y";
            webDataSellUnitRecord.baseQuantity = 1;
            webDataSellUnitsRecords.Add(webDataSellUnitRecord);

            // Pack points to EACH as its parent and sets no baseQuantity, so it keeps whatever
            // default the record type gives.
            webDataSellUnitRecord = new ESDRecordSellUnit();
            webDataSellUnitRecord.keySellUnitID = "2";
            webDataSellUnitRecord.sellUnitCode = "PK";
            webDataSellUnitRecord.sellUnitLabel = "PACK";
            webDataSellUnitRecord.isBaseUnit = "N";
            webDataSellUnitRecord.keySellUnitParentID = KEY_SELL_UNIT_ID_EACH;
            webDataSellUnitsRecords.Add(webDataSellUnitRecord);

            // Container points to pack ("2"), not to EACH, giving the chain Container -> Pack ->
            // Each; renumbering the pack key would break this link.
            webDataSellUnitRecord = new ESDRecordSellUnit();
            webDataSellUnitRecord.keySellUnitID = "3";
            webDataSellUnitRecord.sellUnitCode = "CN";
            webDataSellUnitRecord.sellUnitLabel = "Container";
            webDataSellUnitRecord.isBaseUnit = "N";
            webDataSellUnitRecord.keySellUnitParentID = "2";
            webDataSellUnitsRecords.Add(webDataSellUnitRecord);

            // Lists the fields filled in the records above; baseQuantity is set on EACH but is not
            // named here.
            webDataSellUnitsProperties.Add("dataFields", "keySellUnitID,sellUnitCode,sellUnitLabel,isBaseUnit,keySellUnitParentID");

            // Success document carries the three records in insertion order (EA, PK, CN) plus the
            // dataFields property.
            webDataSellUnitsDOC = new ESDocumentSellUnit(ConnectorLibrary.WebResultConstants.RESULT_SUCCESS, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Sell Units", 1, ""), webDataSellUnitsRecords.ToArray(), webDataSellUnitsProperties);


            return webDataSellUnitsDOC;
        }

        /// <summary>
        /// Maker export is not provided: the method always returns an unknown-error result with an
        /// empty record array and a not-supported message.
        /// </summary>
        public override ESDocumentMaker getMakers()
        {
            ESDocumentMaker webDataVehicleMakesDOC = new ESDocumentMaker(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Makers", 5, ""), new ESDRecordMaker[] { }, null);
            bool BolSuccess = false;
            AdaptorDataMapping adaptorDataMapping = null;

            // Replaces the initial document with the same empty shape but a message that tells the
            // caller this export is not supported.
            webDataVehicleMakesDOC = new ESDocumentMaker(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Makers", 1, "Adaptor does not support exporting data."), new ESDRecordMaker[] { }, null);
            return webDataVehicleMakesDOC;
        }

        /// <summary>
        /// Same not-supported pattern as getMakers: empty records, unknown-error status,
        /// explanatory message.
        /// </summary>
        public override ESDocumentMakerModel getMakerModels()
        {
            ESDocumentMakerModel webDataMakerModelsDOC = new ESDocumentMakerModel(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Maker Models", 5, ""), new ESDRecordMakerModel[] { }, null);
            bool BolSuccess = false;
            AdaptorDataMapping adaptorDataMapping = null;

            webDataMakerModelsDOC = new ESDocumentMakerModel(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Maker Models", 1, "Adaptor does not support exporting data."), new ESDRecordMakerModel[] { }, null);
            return webDataMakerModelsDOC;
        }

        /// <summary>
        /// Same not-supported pattern: empty maker model mapping records with an unknown-error
        /// status.
        /// </summary>
        public override ESDocumentMakerModelMapping getMakerModelMappings()
        {
            ESDocumentMakerModelMapping webDataMakerModelMappingsDOC = new ESDocumentMakerModelMapping(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Maker Model Mappings", 5, ""), new ESDRecordMakerModelMapping[] { }, null);
            bool BolSuccess = false;
            AdaptorDataMapping adaptorDataMapping = null;

            webDataMakerModelMappingsDOC = new ESDocumentMakerModelMapping(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Maker Model Mappings", 1, "Adaptor does not support exporting data."), new ESDRecordMakerModelMapping[] { }, null);
            return webDataMakerModelMappingsDOC;
        }

        /// <summary>
        /// Same not-supported pattern for general ledger accounts.
        /// </summary>
        public override ESDocumentGeneralLedgerAccount getGeneralLedgerAccounts()
        {
            ESDocumentGeneralLedgerAccount webDataGeneralLedgerAccountsDOC = new ESDocumentGeneralLedgerAccount(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "General Ledger Accounts", 5, ""), new ESDRecordGeneralLedgerAccount[] { }, null);
            bool BolSuccess = false;
            AdaptorDataMapping adaptorDataMapping = null;

            webDataGeneralLedgerAccountsDOC = new ESDocumentGeneralLedgerAccount(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "General Ledger Accounts", 1, "Adaptor does not support exporting data."), new ESDRecordGeneralLedgerAccount[] { }, null);
            return webDataGeneralLedgerAccountsDOC;
        }

        /// <summary>
        /// Same not-supported pattern for currency exchange rates.
        /// </summary>
        public override ESDocumentCurrencyExchangeRate getCurrencyExchangeRates()
        {
            ESDocumentCurrencyExchangeRate webDataCurrencyExchangeRatesDOC = new ESDocumentCurrencyExchangeRate(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Currency Exchange Rates", 5, ""), new ESDRecordCurrencyExchangeRate[] { }, null);
            bool BolSuccess = false;
            AdaptorDataMapping adaptorDataMapping = null;

            webDataCurrencyExchangeRatesDOC = new ESDocumentCurrencyExchangeRate(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Currency Exchange Rates", 1, "Adaptor does not support exporting data."), new ESDRecordCurrencyExchangeRate[] { }, null);
            return webDataCurrencyExchangeRatesDOC;
        }

        /// <summary>
        /// ecommerceSystemID is accepted to satisfy the override but not read; the result is always
        /// the empty not-supported sales order document.
        /// </summary>
        public override ESDocumentOrderSale getOrderSales(int ecommerceSystemID)
        {
            ESDocumentOrderSale webDataSalesOrdersDOC = new ESDocumentOrderSale(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Sales Orders", 5, ""), new ESDRecordOrderSale[] { }, null);
            bool BolSuccess = false;
            AdaptorDataMapping adaptorDataMapping = null;

            webDataSalesOrdersDOC = new ESDocumentOrderSale(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Sales Orders", 1, "Adaptor does not support exporting data."), new ESDRecordOrderSale[] { }, null);
            return webDataSalesOrdersDOC;
        }

        #endregion

        #region Support Methods

        /// <summary>
        /// Turns two millisecond epoch timestamps into an SQL fragment that begins with " AND ", so
        /// it must be appended after an existing WHERE condition; a zero value means that side is
        /// unbounded and both zero yields an empty string.
        /// </summary>
        public string setAccountingRecordDateClause(long beginDate, long endDate, string columnName)
        {
            string dateClause = "";

            // Unix epoch in UTC; adding the millisecond timestamps to it gives the instant they
            // denote.
            DateTime syncDateSearchStart = new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Branch choice: both non-zero gives a >= and <= range, only begin gives a lower
            // bound, only end gives an upper bound. Example: beginDate 86400000, endDate 0 gives "
            // AND col >= '1970-01-02'" on a machine at UTC+10.
            if (beginDate != 0 && endDate != 0)
            {
                // Each timestamp is moved to local time before formatting as yyyy-MM-dd, so the
                // date compared is the local calendar day and the time of day is dropped; both
                // bounds include that whole day's date value.
                dateClause = " AND " + columnName + " >= '" + syncDateSearchStart.AddMilliseconds(beginDate).ToLocalTime().ToString("yyyy-MM-dd") + "' AND " + columnName + " <='" + syncDateSearchStart.AddMilliseconds(endDate).ToLocalTime().ToString("yyyy-MM-dd") + "'";
            }
            else if (beginDate != 0)
            {
                dateClause = " AND " + columnName + " >= '" + syncDateSearchStart.AddMilliseconds(beginDate).ToLocalTime().ToString("yyyy-MM-dd") + "'";
            }
            else if (endDate != 0)
            {
                dateClause = " AND " + columnName + " <= '" + syncDateSearchStart.AddMilliseconds(endDate).ToLocalTime().ToString("yyyy-MM-dd") + "'";
            }

            return dateClause;
        }

        /// <summary>
        /// Swaps the table-prefix hook token for the DataTableNamePrefix adaptor property, so it
        /// needs loadAdaptorProperties to have created properties first.
        /// </summary>
        private string setDatabaseSQLQueryHooks(string databaseQuerySQL)
        {
            return databaseQuerySQL.Replace(DATA_HOOK_SQL_DATA_TABLE_NAME_PREFIX, properties.getAdaptorProperty("DataTableNamePrefix"));
        }

        /// <summary>
        /// Static form used where no adaptor instance or loaded properties exist, such as the
        /// connection test; the caller supplies the prefix directly.
        /// </summary>
        private static string setDatabaseSQLQueryHooks(string databaseQuerySQL, string dataTableNamePrefix)
        {
            return databaseQuerySQL.Replace(DATA_HOOK_SQL_DATA_TABLE_NAME_PREFIX, dataTableNamePrefix);
        }

        #endregion

        #region General Adaptor Methods

        /// <summary>
        /// Creates a new properties object, loads it for this connector adaptor ID, and stores the
        /// mapping dictionary; returns true only when both the property load succeeded and a
        /// non-null mapping dictionary was given.
        /// </summary>
        public override bool loadAdaptorProperties(Dictionary<string, AdaptorDataMapping> adaptorDataMappings)
        {
            this.properties = new AdaptorPropertiesAttache7();
            bool BolAdaptorPropertiesLoaded = properties.loadAdaptorProperties(this.connectorAdaptorID);
            bool BolDataMappingPropertiesLoaded = false;
            try
            {
                // A null dictionary leaves any earlier mapping list in place and makes the method
                // return false.
                if (adaptorDataMappings != null)
                {
                    this.adaptorDataMappingList = adaptorDataMappings;
                    BolDataMappingPropertiesLoaded = true;
                }
            }
            catch (Exception ex)
            {
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error whilst loading adaptor exports and imports.", ex.Message, MessageLogEvent.ERROR);
            }

            // Both flags are already computed booleans, so the non-short-circuit & gives the same
            // result as &&.
            if (BolAdaptorPropertiesLoaded & BolDataMappingPropertiesLoaded)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Adds or replaces one named mapping through the indexer, so an unknown name is added
        /// rather than rejected; returns false if no mapping dictionary has been loaded yet.
        /// </summary>
        public override bool reloadAdaptorDataMapping(string dataMappingName, AdaptorDataMapping dataMapping)
        {
            if (adaptorDataMappingList != null)
            {
                adaptorDataMappingList[dataMappingName] = dataMapping;
                return true;
            }
            else
            {
                return false;
            }
        }

        //Get key settings from the properties file.
        public override string getAdaptorProperty(string propertyName)
        {
            // Before loadAdaptorProperties has run, every property reads as an empty string rather
            // than throwing.
            if (this.properties != null)
            {
                return this.properties.getAdaptorProperty(propertyName);
            }
            else
            {
                return "";
            }
        }

        // Simple method to return line with a good status.
        // This method should contain some form of status test on the accounting or e-commerce software to verify that we are able to connect.
        public override WebResult getAdaptorStatus()
        {
            // Reads the data source settings straight from properties, so loadAdaptorProperties
            // must have run before this is called.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to adaptor status.", "", MessageLogEvent.DEBUG);
            WebResult testResult = AdaptorAttache7.testAccountingSystemConnection(properties.getAdaptorProperty("DataSourceName"), properties.getAdaptorProperty("DataSourceUserID"), properties.getAdaptorProperty("DataSourceUserPassword"), properties.getAdaptorProperty("DataTableNamePrefix"));
            // On failure the technical message is kept only in the debug log; the caller gets the
            // readable message set on the next line.
            if (testResult.resultStatus != WebResultConstants.RESULT_SUCCESS)
            {
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error occurred whilst accounting status was being checked.", testResult.message,MessageLogEvent.DEBUG);
                testResult.message = "Unable to connect to the accounting system, please check your accounting system and ensure it has been set up in the connector correctly."; // Over-riding technical message with something human readable
            }
            return testResult;
        }

        /// <summary>
        /// Static so it can test settings before they are saved to an adaptor; success means only
        /// that the ODBC connection opened and closed without an exception.
        /// </summary>
        public static WebResult testAccountingSystemConnection(string dataSourceName, string dataSourceUserID, string dataSourceUserPassword, string dataTableNamePrefix)
        {
            WebResult testResult = new WebResult(ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING, "Unable to connect to Attache.");
            OdbcConnection dbConnection = null;
            OdbcCommand dbCommand = null;
            try
            {
                // Connection string takes the form dsn=NAME;UID=USER;PWD=PASS, built by
                // getODBCConnectionString.
                dbConnection = new OdbcConnection(getODBCConnectionString(dataSourceName, dataSourceUserID, dataSourceUserPassword));
                dbCommand = new OdbcCommand(setDatabaseSQLQueryHooks("SELECT TaxRate01 FROM {dataTableNamePrefix}SYSFILE", dataTableNamePrefix), dbConnection); // query a "config" file intened for connecting software which will always have at least 1 row
                // Opening the connection is the step that can throw for a bad DSN, credentials, or
                // an unreachable system; any exception falls to the catch, which keeps the error
                // status and appends the exception text.
                dbConnection.Open();
                dbConnection.Close();
                testResult.message = "successfully connected to Attache";
                testResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }
            catch (Exception ex)
            {
                testResult.message = "Unable to connecto to Attache, please check the creditials have been set up correctly and that Attache is running.\n\nTechnical Details: " + ex.Message;
            }
            return testResult;
        }

        public void notifyOrderingAccountOutsideTerms(ESDRecordOrderSale webDataOrder)
        {
            //* Check if outside and notify via email *//
            if (!string.IsNullOrWhiteSpace(emailSMTP) && !string.IsNullOrWhiteSpace(emailToAddress))
            {
                // outsideTerms collects either condition; the status text variable gathers one
                // paragraph per condition found.
                bool outsideTerms = false;
                string staus = "";
                // Only the first returned record is inspected; an account code that returns no
                // records is treated as within terms.
                EcommerceStandardsDocuments.ESDocumentCustomerAccount webDataCustomerAccountStatusDOC = getCustomerAccountStatus(webDataOrder.customerAccountCode, "Y", "Y", "N");
                if (webDataCustomerAccountStatusDOC.dataRecords.Length > 0)
                {
                    EcommerceStandardsDocuments.ESDRecordCustomerAccount webDataCustomerAccount = webDataCustomerAccountStatusDOC.dataRecords[0];
                    if (webDataCustomerAccount.isOutsideBalance == "Y")
                    {
                        outsideTerms = true;
                        // The limit is negated for display: a stored limit of -5000 shows as 5000,
                        // and a stored limit of 5000 shows as -5000. This assignment replaces the
                        // status text, while the hold check below appends to it.
                        staus = "Status: The account's balance of " + webDataCustomerAccount.balance.ToString() + " is outside its limit of " + (-webDataCustomerAccount.limit).ToString() + ".\n\n";
                    }
                    if (webDataCustomerAccount.isOnHold == "Y")
                    {
                        outsideTerms = true;
                        // An account can be both over balance and on hold; the two paragraphs then
                        // appear in that order.
                        staus += "Status: The account has been marked in dispute.\n\n";
                    }
                }

                if (outsideTerms)
                {
                    try
                    {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "The user account within the order ID: " + webDataOrder.salesOrderNumber + " is outside its balance limit or in dispute", "Connector: " + CONNECTOR_INTERNAL_NAME + " Order ID: " + webDataOrder.salesOrderNumber + " Key:" + connectorKey, ConnectorLibrary.MessageLogEvent.WARNING);
                        // Recipients are comma-separated with empty entries dropped, so "a@x,,b@x"
                        // gives two addresses; if nothing remains, indexing [0] below throws and
                        // the catch logs it.
                        string[] emailToAddresses = emailToAddress.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        SmtpClient smtp = new SmtpClient(emailSMTP);
                        // The first recipient goes into the constructor and the loop below adds
                        // the rest from index 1, so no address is added twice.
                        MailMessage notifyEmail = new MailMessage(emailFromAddress, emailToAddresses[0]);
                        // Credentials are set if either the user or password is non-blank;
                        // otherwise the client's default credential behaviour is left unchanged.
                        if (!string.IsNullOrWhiteSpace(emailSMTPUser) || !string.IsNullOrWhiteSpace(emailSMTPPass))
                        {
                            NetworkCredential credentials = new NetworkCredential(emailSMTPUser, emailSMTPPass);
                            smtp.UseDefaultCredentials = false;
                            smtp.Credentials = credentials;
                        }
                        smtp.EnableSsl = emailSMTPEnableSSL == "Y";

                        if (!string.IsNullOrWhiteSpace(emailSMTPPort))
                        {
                            // A port that does not parse is ignored, leaving the client's default
                            // port.
                            try { smtp.Port = Convert.ToInt32(emailSMTPPort); } catch { }
                        }
                        // Configured seconds are converted to milliseconds, so "30" gives 30000; a
                        // value that fails to convert falls back to 20000 ms.
                        try { smtp.Timeout = Convert.ToInt32(emailSMTPTimeoutSeconds) * 1000; } catch { smtp.Timeout = 20000; }
                        for (int c = 1; c < emailToAddresses.Length; c++)
                        {
                            notifyEmail.To.Add(emailToAddresses[c]);
                        }
                        // Subject prefix comes from the host configuration dictionary; a missing
                        // key throws here and is handled by the catch like any send failure.
                        notifyEmail.Subject = ConnectorHostConfig.connectorProperties["EmailSubjectPrefix"] + " Ordering Account Is Outside its Limits or In Dispute";
                        notifyEmail.Body = "An order has been submitted to the accounting connector that is outside its nominal state in " + CONNECTOR_EXTERNAL_NAME + ".\n\n" + staus + "Order ID: " + webDataOrder.salesOrderCode + "\nAccount ID: " + webDataOrder.customerAccountCode + "\nAccounting Connector Order Number: " + webDataOrder.salesOrderNumber + "\n\nThe order has still been submitted to " + CONNECTOR_EXTERNAL_NAME + " for further processing.";
                        smtp.Send(notifyEmail);

                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Email notification send out for an ordering account outside its balance limit or in dispute", "Connector: " + CONNECTOR_INTERNAL_NAME + " Order ID: " + webDataOrder.salesOrderNumber + " Key:" + connectorKey, ConnectorLibrary.MessageLogEvent.DEBUG);
                    }
                    catch (Exception ex)
                    {
                        // Any failure while building or sending the email is only logged, so order
                        // processing carries on; the inner exception is appended for detail.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error occurred whilst trying to send out an email notification for an ordering account outside its balance limit or in dispute", " Order ID: " + webDataOrder.salesOrderNumber + " Key:" + connectorKey + " Error Message: " + ex.Message + " " + ex.InnerException, ConnectorLibrary.MessageLogEvent.ERROR);
                    }
                }
                else
                {
                    // Reached when the account status shows neither over-balance nor on hold, or
                    // when no account record came back.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Ordering account is within its balance limit or not in dispute", " Order ID: " + webDataOrder.salesOrderNumber + " Key:" + connectorKey, ConnectorLibrary.MessageLogEvent.DEBUG);
                }
            }
            else 
            {
                // Without an SMTP host and recipient list the account status is never fetched, so
                // this path makes no data source call at all.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to check if an account is outside its terms and balance since the email and SMTP noification settings have not been configured.", " Order ID: " + webDataOrder.salesOrderNumber + " Key:" + connectorKey, ConnectorLibrary.MessageLogEvent.ERROR);

            }
        }

        /// <summary>
        /// Joins the dictionary keys with commas in enumeration order and ignores the values; for
        /// keys A and B it returns "A,B", and an empty dictionary gives "".
        /// </summary>
        public string generateColumnList(Dictionary<string, string[]> columnDictionary)
        {
            string columnList = "";
            string seperator = "";
            // The separator is empty for the first key and a comma afterwards, so the list has no
            // leading or trailing comma.
            foreach (KeyValuePair<string, string[]> kvp in columnDictionary)
            {
                columnList += seperator + kvp.Key;
                seperator = ",";
            }
            return columnList;
        }

        /// <summary>
        /// Plain concatenation with no escaping: DSN "ACC", user "u", password "p" give
        /// "dsn=ACC;UID=u;PWD=p".
        /// </summary>
        public static string getODBCConnectionString(string dataSourceName, string dataSourceUserID, string dataSourcePassword)
        {
            return "dsn=" + dataSourceName + ";UID=" + dataSourceUserID + ";PWD=" + dataSourcePassword;
        }

        #endregion
    }
}
