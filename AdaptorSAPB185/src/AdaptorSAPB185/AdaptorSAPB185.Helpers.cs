/*
 * Implements helper members of the SAP Business One adaptor. It answers five export requests with
 * an empty "not supported" result, builds date filters and column lists for SQL text, and keeps
 * the loaded adaptor properties and data mappings in the class's shared fields. It also offers two
 * connection checks: one logs in through the SAPbobsCOM Company object, and the other runs a
 * trivial query over a direct SQL Server connection. loadAdaptorProperties must run before
 * getAdaptorStatus or getAdaptorProperty can read real settings, because both read the properties
 * field that it assigns.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace AdaptorSAPB185
{
    public partial class AdaptorSAPB185 : ConnectorLibrary.Adaptor
    {
        /// <summary>
        /// Exporting maker models is not supported by this adaptor, so the caller always gets an
        /// error document with an empty record array instead of data. The other export methods
        /// below follow the same pattern.
        /// </summary>
        public override EcommerceStandardsDocuments.ESDocumentMakerModel getMakerModels()
        {
            EcommerceStandardsDocuments.ESDocumentMakerModel esDocumentMakerModelResult = new EcommerceStandardsDocuments.ESDocumentMakerModel
                (ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Maker Models", 5, ""), new EcommerceStandardsDocuments.ESDRecordMakerModel[0], null);

            // The returned document combines RESULT_ERROR_UNKNOWN, a message built from the
            // connector names, the record type label and the explanatory text, an empty record
            // array, and null for the last argument.
            esDocumentMakerModelResult = new EcommerceStandardsDocuments.ESDocumentMakerModel(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Maker Models", 1, "Adaptor does not support exporting data."), new EcommerceStandardsDocuments.ESDRecordMakerModel[0], null);
            return esDocumentMakerModelResult;
        }

        /// <summary>
        /// Same unsupported-export result as getMakerModels, labelled "Maker Model Mappings", with
        /// an empty mapping array.
        /// </summary>
        public override EcommerceStandardsDocuments.ESDocumentMakerModelMapping getMakerModelMappings()
        {
            EcommerceStandardsDocuments.ESDocumentMakerModelMapping ESDocumentMakerModelMappingResult = new EcommerceStandardsDocuments.ESDocumentMakerModelMapping
                (ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Maker Model Mappings", 5, ""), new EcommerceStandardsDocuments.ESDRecordMakerModelMapping[0], null);

            ESDocumentMakerModelMappingResult = new EcommerceStandardsDocuments.ESDocumentMakerModelMapping(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Maker Model Mappings", 1, "Adaptor does not support exporting data."), new EcommerceStandardsDocuments.ESDRecordMakerModelMapping[0], null);
            return ESDocumentMakerModelMappingResult;
        }

        /// <summary>
        /// Same unsupported-export result, labelled "General Ledger Accounts", with no ledger
        /// records.
        /// </summary>
        public override EcommerceStandardsDocuments.ESDocumentGeneralLedgerAccount getGeneralLedgerAccounts()
        {
            EcommerceStandardsDocuments.ESDocumentGeneralLedgerAccount esDocumentGeneralLedgerAccountResult = new EcommerceStandardsDocuments.ESDocumentGeneralLedgerAccount
                (ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "General Ledger Accounts", 5, ""), new EcommerceStandardsDocuments.ESDRecordGeneralLedgerAccount[0], null);

            esDocumentGeneralLedgerAccountResult = new EcommerceStandardsDocuments.ESDocumentGeneralLedgerAccount(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "General Ledger Accounts", 1, "Adaptor does not support exporting data."), new EcommerceStandardsDocuments.ESDRecordGeneralLedgerAccount[0], null);
            return esDocumentGeneralLedgerAccountResult;
        }

        /// <summary>
        /// Same unsupported-export result, labelled "Currency Exchange Rates", with no rate
        /// records.
        /// </summary>
        public override EcommerceStandardsDocuments.ESDocumentCurrencyExchangeRate getCurrencyExchangeRates()
        {
            EcommerceStandardsDocuments.ESDocumentCurrencyExchangeRate esDocumentCurrencyExchangeRateResult = new EcommerceStandardsDocuments.ESDocumentCurrencyExchangeRate
                (ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Currency Exchange Rates", 5, ""), new EcommerceStandardsDocuments.ESDRecordCurrencyExchangeRate[0], null);

            esDocumentCurrencyExchangeRateResult = new EcommerceStandardsDocuments.ESDocumentCurrencyExchangeRate(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Currency Exchange Rates", 1, "Adaptor does not support exporting data."), new EcommerceStandardsDocuments.ESDRecordCurrencyExchangeRate[0], null);
            return esDocumentCurrencyExchangeRateResult;
        }

        /// <summary>
        /// Same unsupported-export result, labelled "Sales Orders"; ecommerceSystemID does not
        /// change the outcome.
        /// </summary>
        public override EcommerceStandardsDocuments.ESDocumentOrderSale getOrderSales(int ecommerceSystemID)
        {
            EcommerceStandardsDocuments.ESDocumentOrderSale esDocumentOrderSaleResult = new EcommerceStandardsDocuments.ESDocumentOrderSale
                (ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Sales Orders", 5, ""), new EcommerceStandardsDocuments.ESDRecordOrderSale[0], null);

            esDocumentOrderSaleResult = new EcommerceStandardsDocuments.ESDocumentOrderSale(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Sales Orders", 1, "Adaptor does not support exporting data."), new EcommerceStandardsDocuments.ESDRecordOrderSale[0], null);
            return esDocumentOrderSaleResult;
        }

        /// <summary>
        /// Builds an SQL filter fragment from Unix epoch millisecond bounds, where zero means "no
        /// bound". Both zero gives "", only begin gives a &gt;= test, only end gives a &lt;= test,
        /// and both give both tests. The fragment starts with " AND ", so it must be appended after
        /// an existing WHERE condition. columnName is inserted into the text exactly as given.
        /// </summary>
        public string setAccountingRecordDateClause(long beginDate, long endDate, string columnName)
        {
            string recordDateClause = "";
            // The epoch base is UTC, and AddMilliseconds keeps the UTC kind. ToLocalTime then
            // shifts the result into the machine's time zone before the time of day is dropped.
            // For example, beginDate 86400000 is 1970-01-02 00:00 UTC; on a UTC-5 machine it
            // becomes 1970-01-01 19:00, so the clause reads " AND col >= '1970-01-01'".
            DateTime baseDateForConversions = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            //date conditional
            if ((beginDate != 0) && (endDate != 0))
            {
                // Both bounds are inclusive and are written as date-only literals in yyyy-MM-dd
                // form.
                recordDateClause = " AND " + columnName + " >= '" + baseDateForConversions.AddMilliseconds(beginDate).ToLocalTime().ToString("yyyy-MM-dd") + "' AND " + columnName + " <='" + baseDateForConversions.AddMilliseconds(endDate).ToLocalTime().ToString("yyyy-MM-dd") + "'";
            }
            else if (beginDate != 0)
            {
                recordDateClause = " AND " + columnName + " >= '" + baseDateForConversions.AddMilliseconds(beginDate).ToLocalTime().ToString("yyyy-MM-dd") + "'";
            }
            else if (endDate != 0)
            {
                recordDateClause = " AND " + columnName + " <= '" + baseDateForConversions.AddMilliseconds(endDate).ToLocalTime().ToString("yyyy-MM-dd") + "'";
            }
            return recordDateClause;
        }

        /// <summary>
        /// Reports whether the accounting database can be reached, using the direct SQL check with
        /// settings read from the loaded properties. Trusted authentication is passed as false.
        /// </summary>
        public override ConnectorLibrary.WebResult getAdaptorStatus()
        {
            ConnectorLibrary.MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to adaptor status.", "", ConnectorLibrary.MessageLogEvent.DEBUG);
            ConnectorLibrary.WebResult adaptorOnlineStatus = testAccountingSystemConnection(properties.getAdaptorProperty("SAPB1CompanyName"),
                                                                                                                        properties.getAdaptorProperty("SAPB1UserName"),
                                                                                                                        properties.getAdaptorProperty("SAPB1Password"),
                                                                                                                        properties.getAdaptorProperty("DataSourceURI"),
                                                                                                                        properties.getAdaptorProperty("DataSourceSchema"),
                                                                                                                        false,
                                                                                                                        properties.getAdaptorProperty("DataSourceUserID"),
                                                                                                                        properties.getAdaptorProperty("DataSourcePassword"),
                                                                                                                        properties.getAdaptorProperty("DataSourceType"));

            // The technical failure text is logged at DEBUG level only. The caller then sees a
            // generic message, while the failing result status is left unchanged.
            if (adaptorOnlineStatus.resultStatus != ConnectorLibrary.WebResultConstants.RESULT_SUCCESS)
            {
                ConnectorLibrary.MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error occurred whilst accounting status was being checked.", adaptorOnlineStatus.message, ConnectorLibrary.MessageLogEvent.DEBUG);
                adaptorOnlineStatus.message = "Unable to connect to the accounting system, please check your accounting system and ensure it has been set up in the connector correctly.";
            }

            return adaptorOnlineStatus;
        }

        /// <summary>
        /// Creates a fresh properties object on every call and loads it for connectorAdaptorID. It
        /// then keeps a reference to the caller's mapping dictionary. The method returns true only
        /// when the properties load succeeds and the dictionary is non-null. With a null dictionary
        /// it returns false, but the new properties stay assigned.
        /// </summary>
        public override Boolean loadAdaptorProperties(Dictionary<string, ConnectorLibrary.AdaptorDataMapping> adaptorDataMappings)
        {
            properties = new AdaptorPropertiesSAPB185();
            Boolean adaptorPropertyResult = properties.loadAdaptorProperties(connectorAdaptorID);

            //Load Adaptors DataMappingList
            Boolean dataMappingsResult = false;
            try
            {
                if (adaptorDataMappings != null)
                {
                    // The dictionary is stored by reference, so later changes made through
                    // reloadAdaptorDataMapping are also seen by whoever passed it in.
                    adaptorDataMappingList = adaptorDataMappings;
                    dataMappingsResult = true;
                }
            }
            catch (Exception err)
            {
                ConnectorLibrary.MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error whilst loading adaptor exports and imports.", err.Message, ConnectorLibrary.MessageLogEvent.ERROR);
            }

            if (adaptorPropertyResult && dataMappingsResult)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Adds or replaces one named mapping in the stored dictionary through its indexer. It
        /// returns false, changing nothing, until loadAdaptorProperties has stored a non-null
        /// dictionary. A null name makes the Dictionary indexer throw ArgumentNullException.
        /// </summary>
        public override Boolean reloadAdaptorDataMapping(string dataMappingName, ConnectorLibrary.AdaptorDataMapping dataMapping)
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

        /// <summary>
        /// Before loadAdaptorProperties has run, every property name reads as an empty string
        /// rather than failing.
        /// </summary>
        public override string getAdaptorProperty(string propertyName)
        {
            if (properties != null)
            {
                return properties.getAdaptorProperty(propertyName);
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Joins only the dictionary keys into a comma-separated SQL column list; the string array
        /// values are not used. For example, keys ItemCode and ItemName give "ItemCode,ItemName".
        /// An empty dictionary gives "", and a null dictionary throws when the foreach starts.
        /// </summary>
        public string generateColumnList(Dictionary<string, string[]> columnDictionary)
        {
            string columnList = "";
            string seperator = "";
            foreach (KeyValuePair<string, string[]> column in columnDictionary) {
                columnList = columnList + seperator + column.Key;
                // The separator is empty for the first key only, so the list has no leading or
                // trailing comma.
                seperator = ",";
            }

            return columnList;
        }

        /// <summary>
        /// Tests a real login through the SAP Business One DI API Company COM object, in contrast
        /// to the plain SQL check below. The result keeps its error status unless Connect returns
        /// 0. Failures while configuring the object and failures during Connect are caught
        /// separately, so each gets its own message.
        /// </summary>
        public static ConnectorLibrary.WebResult testAccountingSystemWriteConnection(string companyName, string userName, string password, string dataSourcelocation, string datasourceSchema, Boolean trustedAuthentication, string databaseUser, string databasePassword, string dataSourceType)
        {
            ConnectorLibrary.WebResult checkResult = new ConnectorLibrary.WebResult(ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING, "Unable to connect to SAP Business One.");

            int isConnected = 0;
            try
            {
                SAPbobsCOM.Company oCompany = null;
                oCompany = new SAPbobsCOM.Company();
                oCompany.Server = dataSourcelocation;
                // The data source type must match one of these exact labels. Any other text,
                // including "MS SQL Server 2008" or a misspelling, falls through to the 2008
                // server type.
                if (dataSourceType == "MS SQL Server 2016")
                {
                    oCompany.DbServerType = SAPbobsCOM.BoDataServerTypes.dst_MSSQL2016;
                }
                else if (dataSourceType == "MS SQL Server 2014")
                {
                    oCompany.DbServerType = SAPbobsCOM.BoDataServerTypes.dst_MSSQL2014;
                }
                else if (dataSourceType == "MS SQL Server 2012")
                {
                    oCompany.DbServerType = SAPbobsCOM.BoDataServerTypes.dst_MSSQL2012;
                }
                else if (dataSourceType == "MS SQL Server 2005")
                {
                    oCompany.DbServerType = SAPbobsCOM.BoDataServerTypes.dst_MSSQL2005;
                }
                else if (dataSourceType == "MS SQL Server 2000")
                {
                    oCompany.DbServerType = SAPbobsCOM.BoDataServerTypes.dst_MSSQL;
                }
                else
                {
                    oCompany.DbServerType = SAPbobsCOM.BoDataServerTypes.dst_MSSQL2008;
                }

                oCompany.language = SAPbobsCOM.BoSuppLangs.ln_English;
                oCompany.CompanyDB = datasourceSchema;
                oCompany.UserName = userName;
                oCompany.Password = password;
                // With trusted authentication the database user and password are left unset on the
                // Company object.
                oCompany.UseTrusted = trustedAuthentication;
                if (!trustedAuthentication)
                {
                    oCompany.DbUserName = databaseUser;
                    oCompany.DbPassword = databasePassword;
                }

                try
                {
                    // Connect returns 0 on success. Any other value is treated as failure, and
                    // GetLastErrorDescription supplies the detail appended to the message.
                    isConnected = oCompany.Connect();
                    if (isConnected == 0)
                    {
                        checkResult.message = "successfully connected to SAP Business One";
                        checkResult.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_SUCCESS;
                    }
                    else
                    {
                        checkResult.message = "Unable to connecto to SAP Business One, please check the creditials have been set up correctly and that SAP Business One is running. Technical Details: " + oCompany.GetLastErrorDescription();
                    }
                }
                catch (Exception exceptionObj)
                {
                    checkResult.message = "An error occurred whilst trying to connect to SAP Business One. Technical Details: " + exceptionObj.Message;
                }
                finally
                {
                    // Disconnect runs whether Connect succeeded, failed or threw. Dropping the
                    // reference and forcing a collection lets the COM object be released promptly
                    // after each test.
                    oCompany.Disconnect();
                    GC.Collect();
                    oCompany = null;
                }

            }
            catch (Exception exceptionObj)
            {
                checkResult.message = "An error occurred whilst trying to set up connection to SAP Business One. Technical Details: " + exceptionObj.Message;
            }

            return checkResult;
        }

        /// <summary>
        /// Checks database reachability by opening a SqlConnection and running a query, without
        /// logging in to the SAP company itself. Setup or open failures and query failures are
        /// caught separately, so each gets its own message, and the status becomes RESULT_SUCCESS
        /// only when a row is read.
        /// </summary>
        public static ConnectorLibrary.WebResult testAccountingSystemConnection(string companyName, string userName, string password, string dataSourcelocation, string datasourceSchema, Boolean trustedAuthentication, string databaseUser, string databasePassword, string dataSourceType)
        {
            ConnectorLibrary.WebResult checkResult = new ConnectorLibrary.WebResult(ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING, "Unable to connect to SAP Business One.");

            int isConnected = 0;
            // The connection string always uses SQL Server authentication with the given database
            // user and password.
            SqlConnectionStringBuilder connectionString = new SqlConnectionStringBuilder();
            connectionString.DataSource = dataSourcelocation;
            connectionString.InitialCatalog = datasourceSchema;
            connectionString.UserID = databaseUser;
            connectionString.Password = databasePassword;

            try
            {
                SqlConnection myConnection = new SqlConnection(connectionString.ConnectionString);
                myConnection.Open();
                try {
                    // "SELECT 1" always returns one row, so reading any row proves the query
                    // executed and sets isConnected.
                    SqlCommand myCommand = new SqlCommand("SELECT 1", myConnection);
                    SqlDataReader myReader = myCommand.ExecuteReader();
                    while (myReader.Read())
                    {
                        isConnected = 1;
                    }

                    if (isConnected == 1)
                    {
                        checkResult.message = "successfully connected to SAP Business One";
                        checkResult.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_SUCCESS;
                    }
                    else
                    {
                        // This branch covers a query that ran but produced no rows, which is
                        // reported as an error.
                        checkResult.message = "An error occurred whilst trying to connect to SAP Business One database. Technical Details: Connection was sucessfully made but no data was returned.";
                    }

                    
                }
                catch (Exception exceptionObj)
                {
                    checkResult.message = "An error occurred whilst trying to connect to SAP Business One database. Technical Details: " + exceptionObj.Message;
                }
                // Close is reached after the query or its handled failure. If Open throws, control
                // goes to the outer catch instead.
                myConnection.Close();
            }

            catch (Exception exceptionObj)
            {
                checkResult.message = "An error occurred whilst trying to set up connection to SAP Business One database. Technical Details: " + exceptionObj.Message;
            }

            return checkResult;
        }
    }
}
