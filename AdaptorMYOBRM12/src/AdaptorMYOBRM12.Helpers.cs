using System.Collections.Generic;
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using System.Xml.Serialization;
using System.Data.Odbc;
using System;

namespace AdaptorMYOBRM12
{
    /// <summary>
    /// Adaptor for the retail accounting database, reached over ODBC. Data exports not handled here
    /// return an error document instead of data.
    /// </summary>
    public partial class AdaptorMYOBRM12 : Adaptor
    {

        /// <summary>
        /// Account method used to recieve accounting system customer account enqury line (report) document. This adaptor does not
        /// support exporting this data, so an error result is always returned.
        /// <camp>API Class: <b>Account.cs</b></camp>
        /// <camd>API Method: <b>getAccount</b></camd>
        /// </summary>
        /// <returns>EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiryLine</returns>
        public override EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiryLine getCustomerAccountEnquiryLineReport(string keyCustomerAccountID, string recordType, string reportID,
                                           string orderByField, string orderByDirection, int pageNumber, int numberOfRecords)
        {

            // This first result is replaced below, so the one returned is always the not-supported
            // error built with code 1.
            EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiryLine results = new EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiryLine(WebResultConstants.RESULT_ERROR_UNKNOWN, 
                                                                                                setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME,
                                                                                                                    "Customer Account Enquiry Line Report", 5, ""), null);

            bool customMethodCalled = false;
            AdaptorDataMapping additionalReasons = null;

            // The error status and message are always returned, whatever arguments are passed.
            results = new EcommerceStandardsDocuments.ESDocumentCustomerAccountEnquiryLine(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME,
                                                                                            "Customer Account Enquiry Line Report", 1, 
                                                                                            "Adaptor does not support exporting data."), null);

            return results;

        }

        /// <summary>
        /// Supplier method used to recieve accounting system supplier account document. This adaptor does not support
        /// exporting this data, so an error result is always returned.
        /// <supp>API Class: <b>Account.cs</b></supp>
        /// <camd>API Method: <b>getAccount</b></camd>
        /// </summary>
        /// <returns>EcommerceStandardsDocuments.ESDocumentSupplierAccountEnquiry</returns>
        public override EcommerceStandardsDocuments.ESDocumentSupplierAccountEnquiry getSupplierAccountRecord(string keySupplierAccountID, string recordType, string keyRecordID)
        {

            // Replaced below; the returned result is always the not-supported error.
            EcommerceStandardsDocuments.ESDocumentSupplierAccountEnquiry results = new EcommerceStandardsDocuments.ESDocumentSupplierAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN,
                                                                                                setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME,
                                                                                                                    "Supplier Account Enquiry", 5, ""), null);

            bool customMethodCalled = false;
            AdaptorDataMapping additionalReasons = null;

            results = new EcommerceStandardsDocuments.ESDocumentSupplierAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME,
                                                                                            "Supplier Account Enquiry", 1, 
                                                                                            "Adaptor does not support exporting data."), null);

            return results;

        }


        /// <summary>
        /// Supplier method used to recieve accounting system supplier account records. This adaptor does not support
        /// exporting this data, so an error result is always returned.
        /// <supp>API Class: <b>Account.cs</b></supp>
        /// <camd>API Method: <b>getAccount</b></camd>
        /// </summary>
        /// <returns>EcommerceStandardsDocuments.ESDocumentSupplierAccountEnquiry</returns>
        public override EcommerceStandardsDocuments.ESDocumentSupplierAccountEnquiry getSupplierAccountRecords(string keySupplierAccountID, string recordType, long beginDate, long endDate, int pageNumber, int numberOfRecords,
                                                                                                                string outstandingRecords, string searchString, string keyRecordIDs, string searchType, string orderByField, string orderByDirection)
        {

            // Replaced below; the date range, paging and search arguments have no effect on the
            // result.
            EcommerceStandardsDocuments.ESDocumentSupplierAccountEnquiry results = new EcommerceStandardsDocuments.ESDocumentSupplierAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN,
                                                                                                setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME,
                                                                                                                    "Supplier Account Enquiry", 5, ""), null);

            bool customMethodCalled = false;
            AdaptorDataMapping additionalReasons = null;

            results = new EcommerceStandardsDocuments.ESDocumentSupplierAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME,
                                                                                            "Supplier Account Enquiry", 1, 
                                                                                            "Adaptor does not support exporting data."), null);

            return results;

        }



        /// <summary>
        /// Gets the Maker document. This adaptor does not support exporting this data, so an error result with no records is returned.
        /// <camp>API Class: <b>Stockitem.cs</b></camp>
        /// <camd>API Method: <b>getMakers</b></camd>
        /// </summary>
        /// <returns>EcommerceStandardsDocuments.ESDocumentMaker</returns>
        public override EcommerceStandardsDocuments.ESDocumentMaker getMakers()
        {
                // Built with an empty record array rather than null, so callers can iterate the
                // records without a null check.
                EcommerceStandardsDocuments.ESDocumentMaker results = new ESDocumentMaker(WebResultConstants.RESULT_ERROR_UNKNOWN, 
                                                                                        setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME,
                                                                                                             "Makers", 5, ""), 
                                                                                        new ESDRecordMaker[0], null);


                bool customMethodCalled = false;
                AdaptorDataMapping additionalReasons = null;

                // The empty record array is kept in the returned error document as well.
                results = new ESDocumentMaker(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME,
                                                                                        "Makers", 1, "Adaptor does not support exporting data."), 
                                                                                        new ESDRecordMaker[0], null);
 

            return results;

        }



        /// <summary>
        /// Gets the Maker Model document. This adaptor does not support exporting this data, so an error result with no records is returned.
        /// <camp>API Class: <b>Stockitem.cs</b></camp>
        /// </summary>
        /// <returns>EcommerceStandardsDocuments.ESDocumentMakerModel</returns>
        public override EcommerceStandardsDocuments.ESDocumentMakerModel getMakerModels()
        {

            // Replaced below, and both versions carry an empty record array.
            EcommerceStandardsDocuments.ESDocumentMakerModel results = new ESDocumentMakerModel(WebResultConstants.RESULT_ERROR_UNKNOWN, 
                                                                                                    setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME,
                                                                                                                         "Maker Models", 5, ""), 
                                                                                            new ESDRecordMakerModel[0], null);


                bool customMethodCalled = false;
                AdaptorDataMapping additionalReasons = null;

                results = new ESDocumentMakerModel(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME,
                                                                                                         "Maker Models", 1, 
                                                                                                         "Adaptor does not support exporting data."), 
                                                                                        new ESDRecordMakerModel[0], null);

            return results;

        }



        /// <summary>
        /// Gets the Maker Model Mapping document. This adaptor does not support exporting this data, so an error result with no records is returned.
        /// <camp>API Class: <b>Stockitem.cs</b></camp>
        /// </summary>
        /// <returns>EcommerceStandardsDocuments.ESDocumentMakerModelMapping</returns>
        public override EcommerceStandardsDocuments.ESDocumentMakerModelMapping getMakerModelMappings()
        {

            // Replaced below, and both versions carry an empty record array.
            EcommerceStandardsDocuments.ESDocumentMakerModelMapping results = new ESDocumentMakerModelMapping(WebResultConstants.RESULT_ERROR_UNKNOWN, 
                                                                                                    setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME,
                                                                                                                         "Maker Model Mappings", 5, ""), 
                                                                                            new ESDRecordMakerModelMapping[0], null);


                bool customMethodCalled = false;
                AdaptorDataMapping additionalReasons = null;

                results = new ESDocumentMakerModelMapping(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME,
                                                                                                         "Maker Model Mappings", 1, 
                                                                                                         "Adaptor does not support exporting data."), 
                                                                                        new ESDRecordMakerModelMapping[0], null);

            return results;
        }



        /// <summary>
        /// Gets the General Ledger Account document. This adaptor does not support exporting this data, so an error result with no records is returned.
        /// <camp>API Class: <b>Account.cs</b></camp>
        /// <camd>API Method: <b>getGeneralLedgerAccounts</b></camd>
        /// </summary>
        /// <returns>EcommerceStandardsDocuments.ESDocumentGeneralLedgerAccount</returns>
        public override EcommerceStandardsDocuments.ESDocumentGeneralLedgerAccount getGeneralLedgerAccounts()
        {

            // Replaced below, and both versions carry an empty record array.
            EcommerceStandardsDocuments.ESDocumentGeneralLedgerAccount results = new ESDocumentGeneralLedgerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, 
                                                                                                setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME,
                                                                                                                     "General Ledger Accounts", 5, ""), 
                                                                                        new ESDRecordGeneralLedgerAccount[0], null);


                bool customMethodCalled = false;
                AdaptorDataMapping additionalReasons = null;

                results = new ESDocumentGeneralLedgerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME,
                                                                                                     "General Ledger Accounts", 1, 
                                                                                                     "Adaptor does not support exporting data."), 
                                                                                        new ESDRecordGeneralLedgerAccount[0], null);

            return results;

        }



        /// <summary>
        /// Gets the Currency Exchange Rate document. This adaptor does not support exporting this data, so an error result with no records is returned.
        /// </summary>
        /// <returns>EcommerceStandardsDocuments.ESDocumentCurrencyExchangeRate</returns>
        public override EcommerceStandardsDocuments.ESDocumentCurrencyExchangeRate getCurrencyExchangeRates()
        {

            // Replaced below, and both versions carry an empty record array.
            EcommerceStandardsDocuments.ESDocumentCurrencyExchangeRate results = new ESDocumentCurrencyExchangeRate(WebResultConstants.RESULT_ERROR_UNKNOWN, 
                                                                                                setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME,
                                                                                                                     "Currency Exchange Rates", 5, ""), 
                                                                                        new ESDRecordCurrencyExchangeRate[0], null);


                bool customMethodCalled = false;
                AdaptorDataMapping additionalReasons = null;

                results = new ESDocumentCurrencyExchangeRate(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME,
                                                                                                     "Currency Exchange Rates", 1, 
                                                                                                     "Adaptor does not support exporting data."), 
                                                                                        new ESDRecordCurrencyExchangeRate[0], null);

            return results;

        }



        /// <summary>
        /// Gets the sales orders for an ecommerce system. This adaptor does not support exporting this data, so an error
        /// result with no records is returned.
        /// </summary>
        /// <returns>EcommerceStandardsDocuments.ESDocumentOrderSale</returns>
        public override EcommerceStandardsDocuments.ESDocumentOrderSale getOrderSales(int ecommerceSystemID)
        {
            // Replaced below, and ecommerceSystemID has no effect on the result.
            EcommerceStandardsDocuments.ESDocumentOrderSale results = new ESDocumentOrderSale(WebResultConstants.RESULT_ERROR_UNKNOWN,
                                                                                               setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME,
                                                                                               "Sales Orders", 5, ""), new ESDRecordOrderSale[0], null);

            bool customMethodCalled = false;
            AdaptorDataMapping additionalReasons = null;

            results = new ESDocumentOrderSale(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME,
                                              "Sales Orders", 1, "Adaptor does not support exporting data."), new ESDRecordOrderSale[0], null);

            return results;
        }


        #region Additional and Support Methods


        /// <summary>
        /// Dates in the accounting system are stored in integer UTC, so unable to use standard SQL filters, has to be 
        /// manually created, this function returns the date filter SQL statement bases don short date time period set, 
        /// exepcts a columnName with the target date integer fieldname.
        /// </summary>
        /// <returns>string</returns>
        public static string setAccountingRecordDateClause(long beginDate, long endDate, string columnName)
        {

            String dateClause = "";

            // A value of zero means that bound is not applied. Both zero gives an empty string, so
            // the query is left unfiltered. The clause begins with " AND ", so the caller must
            // append it after an existing WHERE condition.
            if (beginDate != 0 && endDate != 0)
            {
                // The numbers are written as they are, with no unit conversion. For example
                // beginDate 1500, endDate 2000 and column "d" give " AND d >= 1500 AND d <= 2000".
                // Both bounds are inclusive.
                dateClause = " AND " + columnName + " >= " + beginDate + " AND " + columnName + " <= " + endDate;
            }
            else if (beginDate != 0)
            {
                dateClause = " AND " + columnName + " >= " + beginDate;
            }
            else if (endDate != 0)
            {
                dateClause = " AND " + columnName + " <= " + endDate;
            }

            return dateClause;

        }


        /// <summary>
        /// Dates in the accounting system are stored in integer UTC, so unable to use standard SQL filters, has to be 
        /// manually created, this function returns the date filter SQL statement based on if a long date time period,
        /// exepcts a columnName with the target date real fieldname.
        /// </summary>
        /// <returns>string</returns>
        public static string setRecordDateStringClause(long beginDate, long endDate, string columnName)
        {
            string dateClause = "";
            // Zero-padded, 24-hour, largest unit first, so the quoted values compare in the same
            // order as the dates they hold.
            string mySQLFormat = "yyyy-MM-dd HH:mm:ss";

            if (beginDate != 0 && endDate != 0)
            {
                // Zero means no bound, as in setAccountingRecordDateClause, but here the bounds
                // are milliseconds since the Unix epoch turned into local date-time text. For
                // example 86400000 is 1970-01-02 00:00:00 UTC, which on a server at UTC+10 becomes
                // '1970-01-02 10:00:00'. The same timestamp can therefore give different text on
                // machines in different time zones.
                dateClause = " AND " + columnName + " >= '" + epochDateTime.AddMilliseconds(Convert.ToDouble(beginDate)).ToLocalTime().ToString(mySQLFormat) + "'"
                            + " AND " + columnName + " <= '" + epochDateTime.AddMilliseconds(Convert.ToDouble(endDate)).ToLocalTime().ToString(mySQLFormat) + "'";
            }
            else if (beginDate != 0)
            {
                dateClause = " AND " + columnName + " >= '" + epochDateTime.AddMilliseconds(Convert.ToDouble(beginDate)).ToLocalTime().ToString(mySQLFormat) + "'";
            }
            else if (endDate != 0)
            {
                dateClause = " AND " + columnName + " <= '" + epochDateTime.AddMilliseconds(Convert.ToDouble(endDate)).ToLocalTime().ToString(mySQLFormat) + "'";
            }

            return dateClause;
        }


        /// <summary>Unix epoch in UTC, used to convert millisecond timestamps to dates.</summary>
        public static DateTime epochDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);


        /// <summary>
        /// Loads all the adaptors connector properites from the datasource.
        /// 
        /// While initialising pass in the connector allocated unique id (foreign key from datasource adaptors table) so
        /// all the connector properties can be loaded and stored locally to the class
        /// </summary>
        /// <returns>Boolean</returns>
        public override bool loadAdaptorProperties(Dictionary<string, AdaptorDataMapping> adaptorDataMappings)
        {

            properties = new AdaptorPropertiesMYOBRM12();
            bool propertiesLoadSuccessful = properties.loadAdaptorProperties(connectorAdaptorID);


            // Stays false when adaptorDataMappings is null, so the method then returns false even
            // if the properties loaded.
            bool dataMappingssLoadSuccessful = false;
            try
            {
                if (adaptorDataMappings != null)
                {                    
                    // Stores a reference to the caller's dictionary rather than a copy. Later
                    // changes made through reloadAdaptorDataMapping are seen by whoever passed it
                    // in.
                    adaptorDataMappingList = adaptorDataMappings;
                    dataMappingssLoadSuccessful = true;
                }
            }
            catch (Exception ex)
            {
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error whilst loading adaptor exports and imports.", ex.Message, MessageLogEvent.ERROR);
            }

            // Both the properties and the mappings must load for the adaptor to report success.
            if (propertiesLoadSuccessful && dataMappingssLoadSuccessful)
            {
                return true;
            }

            return false;

        }


        /// <summary>
        /// Reloads a single adaptor data mapping configuration from the datasource.
        /// </summary>
        /// <returns>Boolean</returns>
        public override bool reloadAdaptorDataMapping(string dataMappingName, AdaptorDataMapping dataMapping)
        {

            // Only works after loadAdaptorProperties has stored a non-null mapping dictionary;
            // before that it returns false.
            if (adaptorDataMappingList != null)
            {
                // The indexer adds the name if it is new and replaces the existing mapping if it
                // is already present.
                adaptorDataMappingList[dataMappingName] = dataMapping;
                return true;
            }
            return false;

        }

            
        

        /// <summary>
        /// Gets a specific connector property from the properties object.
        /// </summary>
        /// <returns>string</returns>
        public override string getAdaptorProperty(string propertyName)
        {
            // Returns an empty string before properties are loaded, which a caller cannot tell
            // apart from a property set to empty.
            if (properties != null)
            {
                return properties.getAdaptorProperty(propertyName);
            }

            return "";

        }
       


        /// <summary>
        /// Test method used to check if the accounting system is turned on and has the correct settings (datasource, userid
        /// password) for the connector to connect to it.  This needs to be build to correctly dsiplay the error message if
        /// something is incorrectly set in the accounting system.
        /// <supp>API Class: <b>Test.cs</b></supp>
        /// <camd>API Method: <b>testConnection</b></camd>
        /// </summary>
        /// <returns>ConnectorLibrary.WebResult</returns>
        public override ConnectorLibrary.WebResult getAdaptorStatus()
        {
            
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to adaptor status.", "", MessageLogEvent.DEBUG);
            
            // Assumes loadAdaptorProperties has already run, since properties is used here
            // directly.
            ConnectorLibrary.WebResult testResults = testAccountingSystemConnection(properties.getAdaptorProperty("DataSourceName"),
                                                                                    properties.getAdaptorProperty("DataSourceUser"),
                                                                                    properties.getAdaptorProperty("DataSourcePass"));

            if (testResults.resultStatus != WebResultConstants.RESULT_SUCCESS)
            {
                // The technical message is kept only in the debug log. The caller gets the general
                // text that replaces it below.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error occurred whilst accounting status was being checked.", testResults.message, MessageLogEvent.DEBUG);
                testResults.message = "Unable to connect to the accounting system, please check your accounting system and ensure it has been set up in the connector correctly.";
            }

            return testResults;
        }


        /// <summary>
        /// Generates a comma delimited list from the keys of a dictionary of table columns
        /// </summary>
        /// <returns>string</returns>
        public string generateColumnList(Dictionary<string, string[]> columnDictionary)         
        {
            string result = "";
            string delimiter = "";
            // Keys are joined in the dictionary's enumeration order and the value arrays are
            // ignored. {"a": ..., "b": ...} gives "a,b", and an empty dictionary gives "".
            foreach (KeyValuePair<string, string[]> dc in columnDictionary)
            {
                result += delimiter + dc.Key;

                delimiter = ",";
            }

            return result;

        }


        /// <summary>
        /// Tests the connection with the supplied datasource name userid and password, excutes a sample query, if the query
        /// fails claims error (simply tests the ODBC connection is active).
        /// </summary>
        /// <returns>ConnectorLibrary.WebResult</returns>
        public static ConnectorLibrary.WebResult testAccountingSystemConnection(string datasourceName, string userID, string password)
        {

            // Starts as an error, so any failure before the last step of the try block leaves the
            // error status in place.
            WebResult testResult = new WebResult(WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING, "Unable to connect to MYOB Retail Manager.");
            // The name, user and password go into the connection string exactly as given, so a
            // value containing ';' changes the string's structure.
            string odbcConnectString = "DSN=" + datasourceName + ";UID=" + userID + ";PWD=" + password + ";";

            try
            {
                OdbcConnection myConnection = new OdbcConnection(odbcConnectString);

                string sqlOperation = "SELECT tax_type FROM taxCodes WHERE tax_type=0";
                OdbcCommand myOdbcCommand = new OdbcCommand(sqlOperation, myConnection);

                // Open and ExecuteReader must both succeed before the status becomes success. The
                // rows returned are never read, so only the running of the query is tested.
                myConnection.Open();
                myOdbcCommand.ExecuteReader();
                myConnection.Close();

                testResult.message = "successfully connected to MYOB Retail Manager";
                testResult.resultStatus = WebResultConstants.RESULT_SUCCESS;

            }
            catch (Exception myException)
            {
                // The status stays at the data source processing error, and the exception text is
                // appended for diagnosis.
                testResult.message = "Unable to connecto to MYOB Retail Manager, please check the creditials have been set up correctly and that MYOB Retail Manager is running.\n\nTechnical Details: " + myException.Message;
            }
            finally
            {
            }

            return testResult;
        }


        #endregion

    }

}
