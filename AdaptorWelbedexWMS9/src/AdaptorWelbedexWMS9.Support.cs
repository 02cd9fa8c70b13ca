/*
 * Supplies the adaptor's configuration handling, status checks against the warehouse database, and
 * helpers for SQL text and payment due dates. loadAdaptorProperties must run first: it creates the
 * properties object from the local database and keeps the caller's data mapping dictionary, which
 * getAdaptorStatus and reloadAdaptorDataMapping then use. getAdaptorStatus passes the four data
 * source properties to testDatasourceConnection, which opens a SQL Server connection and runs a
 * trivial query. The currency rate and sales order exports answer with empty documents marked as
 * not supported. setAccountingRecordDateClause, generateColumnList and
 * getAccountRecordTermsDueDate use no adaptor state and build SQL fragments or compute dates from
 * their arguments.
 */
using System;
using System.Collections.Generic;
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using System.Data.SqlClient;
using Newtonsoft.Json;


namespace AdaptorWelbedexWMS9
{
    /// <summary>
    /// Implementation of Welbedex WMS9 Adaptor.
    /// </summary>
    public partial class AdaptorWelbedexWMS9 : Adaptor
    {

        /// <summary>
        /// Seven price level codes shared by every adaptor instance, kept in this fixed order.
        /// </summary>
        public static readonly string[] WMS_PRICE_LEVELS = { "BSP", "PLA", "PLB", "PLC", "PLD", "PLE", "PLF" };

        /// <summary>
        /// Returns a currency exchange rates document stating that exporting is not supported.
        /// </summary>
        /// <returns>An empty currency exchange rates document.</returns>
        public override ESDocumentCurrencyExchangeRate getCurrencyExchangeRates()
        {
            // The returned document carries RESULT_ERROR_UNKNOWN, an empty record array and
            // message code 1 with the not-supported text.
            ESDocumentCurrencyExchangeRate esd = new ESDocumentCurrencyExchangeRate(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Currency Exchange Rates", 5, ""), new ESDRecordCurrencyExchangeRate[0], null);


            esd = new ESDocumentCurrencyExchangeRate(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Currency Exchange Rates", 1, "Adaptor does not support exporting data."), new ESDRecordCurrencyExchangeRate[0], null);
            return esd;

        }

        /// <summary>
        /// Returns a sales orders document stating that exporting is not supported.
        /// </summary>
        /// <returns>An empty sales orders document.</returns>
        public override ESDocumentOrderSale getOrderSales(int ecommerceSystemID)
        {
            ESDocumentOrderSale esd = new ESDocumentOrderSale(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Sales Orders", 5, ""), new ESDRecordOrderSale[0], null);


            esd = new ESDocumentOrderSale(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Sales Orders", 1, "Adaptor does not support exporting data."), new ESDRecordOrderSale[0], null);
            return esd;
        }

        /// <summary>
        /// Builds an optional SQL condition for a date column from two Unix timestamps in
        /// milliseconds, where 0 means that bound is absent. The result starts with " AND " so it
        /// is appended after an existing WHERE condition, and it is empty when both bounds are 0.
        /// </summary>
        public String setAccountingRecordDateClause(long beginDate, long endDate, string columnName)
        {
            string orderDateClause = "";

            // Each timestamp is added to the UTC epoch, converted to the host's local time and cut
            // to its date, so the day written depends on the host's time zone.
            DateTime unixOEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);


            // Example: with columnName orderDate and only endDate set, the third branch gives "
            // AND orderDate <= '...'" holding endDate's local date in yyyy-MM-dd form; any time of
            // day is dropped.
            if (beginDate != 0 && endDate != 0)
            {
                orderDateClause = " AND " + columnName + " >= '" + unixOEpoch.AddMilliseconds(beginDate).ToLocalTime().ToString("yyyy-MM-dd") + "' AND " + columnName + " <='" + unixOEpoch.AddMilliseconds(endDate).ToLocalTime().ToString("yyyy-MM-dd") + "'";
            }
            else if (beginDate != 0)
            {

                orderDateClause = " AND " + columnName + " >= '" + unixOEpoch.AddMilliseconds(beginDate).ToLocalTime().ToString("yyyy-MM-dd") + "'";

            }
            else if (endDate != 0)
            {
                orderDateClause = " AND " + columnName + " <= '" + unixOEpoch.AddMilliseconds(endDate).ToLocalTime().ToString("yyyy-MM-dd") + "'";
            }

            return orderDateClause;
        }

        /// <summary>
        /// Loads the adaptor properties. This function must be called after the constructor.
        /// </summary>
        /// <returns>
        /// True if the adaptor  loaded correctly and can be used, otherwise false.
        /// </returns>
        public override bool loadAdaptorProperties(Dictionary<string, AdaptorDataMapping> adaptorDataMappings)
        {
            // A new properties object is created on every call, replacing any earlier one even if
            // this load then fails, after which getAdaptorProperty returns empty strings.
            properties = new AdaptorPropertiesWelbedexWMS9();
            bool adaptorPropertiesLoadStatus = properties.loadAdaptorProperties(this.connectorAdaptorID);

            bool adaptorDataMappingStatus = false;

            try
            {
                // The caller's dictionary is held by reference, so reloadAdaptorDataMapping
                // changes the same dictionary the caller passed in. A null argument leaves any
                // earlier mappings in place and makes the method return false.
                if (adaptorDataMappings != null)
                {
                    this.adaptorDataMappingList = adaptorDataMappings;
                    adaptorDataMappingStatus = true;
                }
            }
            catch (Exception e)
            {
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error whilst loading adaptor exports and imports.", e.Message, MessageLogEvent.ERROR);
            }

            // The properties may still be loaded when this returns false because the mappings were
            // null.
            if (adaptorPropertiesLoadStatus && adaptorDataMappingStatus)
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Replaces the data mapping stored under the given name.
        /// </summary>
        /// <param name="dataMappingName">The name of the data mapping.</param>
        /// <param name="dataMapping">The new data mapping.</param>
        /// <returns>True if the data mapping was set, otherwise false.</returns>
        public override bool reloadAdaptorDataMapping(string dataMappingName, AdaptorDataMapping dataMapping)
        {
            if (this.adaptorDataMappingList != null)
            {

                // The indexer adds the name when it is new and overwrites it when it exists, so
                // one call serves both cases.
                this.adaptorDataMappingList[dataMappingName] = dataMapping;

                return true;
            }
            else
                return false;

        }

        /// <summary>
        /// Gets an adaptor property based on an input.
        /// </summary>
        /// <param name="propertyName">The property name to get.</param>
        /// <returns>The value stored related to the property name.</returns>
        public override string getAdaptorProperty(string propertyName)
        {
            // The null check covers calls made before loadAdaptorProperties; unknown names also
            // give an empty string from the properties object.
            if (properties != null)
            {
                return properties.getAdaptorProperty(propertyName);
            }
            else
                return "";

        }


        /// <summary>
        /// Requires loadAdaptorProperties to have run, since properties is used here without the
        /// null check that getAdaptorProperty applies.
        /// </summary>
        public override WebResult getAdaptorStatus()
        {

            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to adaptor status.", "", MessageLogEvent.DEBUG);

            WebResult webResult = testDatasourceConnection(properties.getAdaptorProperty("DataSourceURI"), properties.getAdaptorProperty("DataSourceSchema"), properties.getAdaptorProperty("DataSourceUserID"), properties.getAdaptorProperty("DataSourcePassword"));


            if (webResult.resultStatus != WebResultConstants.RESULT_SUCCESS)
            {
                // The technical detail is only logged, at DEBUG level, and the returned message is
                // replaced with a general one; resultStatus keeps the error code set by the test.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error occurred whilst accounting/ERP system status was being checked.", webResult.message, MessageLogEvent.DEBUG);
                webResult.message = "Unable to connect to the accounting/ERP system, please check your accounting/ERP system and ensure it has been set up in the connector correctly.";
            }


            return webResult;
        }

        /// <summary>
        /// Builds a comma separated list of the column names held as the dictionary keys.
        /// </summary>
        /// <param name="columnDictionary">The columns keyed by name.</param>
        /// <returns>The comma separated column list.</returns>
        public string generateColumnList(Dictionary<string, string[]> columnDictionary)
        {

            // Keys are joined in the dictionary's enumeration order and the arrays held as values
            // are ignored; keys a and b give "a,b", and an empty dictionary gives an empty string.
            string newColumnList = "";
            // The delimiter is empty for the first key and a comma afterwards, so no separator
            // leads the list.
            string columnListDelimiter = "";
            //Create Collumn list from dictionary.
            foreach (KeyValuePair<string, string[]> item in columnDictionary)
            {
                newColumnList += columnListDelimiter + item.Key;
                columnListDelimiter = ",";
            }
            return newColumnList;
        }


        /// <summary>
        /// Tests the connection to the warehouse management system database.
        /// </summary>
        public static WebResult testDatasourceConnection(string dataSourcelocation, string datasourceSchema, string databaseUser, string databasePassword)
        {
            // The result starts as a data source error and becomes RESULT_SUCCESS only when the
            // test query returns a row; every failure path replaces the message with its own text.
            WebResult webResult = new WebResult(WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING, "Unable to connect to SAP Business One.");

            bool proceedImport = false;

            try
            {
                SqlConnectionStringBuilder connectionStr = new SqlConnectionStringBuilder();
                connectionStr.DataSource = dataSourcelocation;
                connectionStr.InitialCatalog = datasourceSchema;
                connectionStr.UserID = databaseUser;
                connectionStr.Password = databasePassword;
                SqlConnection con = new SqlConnection(connectionStr.ConnectionString);

                con.Open();


                try
                {

                    // SELECT 1 returns one row on any working connection, so Read returning true
                    // confirms that the login and database opened.
                    SqlCommand command = new SqlCommand("SELECT 1", con);
                    SqlDataReader datalist = command.ExecuteReader();
                    proceedImport = datalist.Read();
                    if (proceedImport)
                    {
                        webResult.message = "successfully connected to Welbedex WMS";
                        webResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                    }
                    else
                    {
                        webResult.message = "Unable to connect to Welbedex WMS, please check the creditials have been set up correctly and that Welbedex WMS is running. Technical Details: Unable to read testing query.";
                    }
                }
                catch (Exception e)
                {
                    webResult.message = "An error occurred whilst trying to connect to Welbedex WMS. Technical Details: " + e.Message;
                }

                // Reached whether the inner try succeeded or caught an error, so the connection is
                // closed after a failed query as well.
                con.Close();

            }
            catch (Exception e)
            {
                webResult.message = "An error occurred whilst trying to set up connection to Welbedex WMS. Technical Details: " + e.Message;
            }

            return webResult;
        }
        /// <summary>
        /// Tests the ODBC connection to the accounting system.
        /// </summary>
        public static WebResult testODBCConnection(string datasourceName)
        {
            // Success here means only that the query ran without an exception; the reader is never
            // read, so an empty table still counts as connected.
            WebResult webResult = new WebResult(WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING, "Unable to connect to MYOB AccountRight.");
            // The argument names an ODBC data source configured on the host; SUPPRESS_WARNINGS is
            // passed through in the same connection string.
            string connectionStr = "DSN=" + datasourceName + ";SUPPRESS_WARNINGS=true;";

            //Block for handling running import functions.
            try
            {
                System.Data.Odbc.OdbcConnection connection = new System.Data.Odbc.OdbcConnection(connectionStr);
                System.Data.Odbc.OdbcCommand command = new System.Data.Odbc.OdbcCommand("SELECT taxcode FROM taxcodes", connection);
                connection.Open();
                System.Data.Odbc.OdbcDataReader dataReader = command.ExecuteReader();
                connection.Close();
                webResult.message = "successfully connected to MYOB AccountRight";
                webResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }
            catch (Exception e)
            {
                webResult.message = "Unable to connecto to MYOB AccountRight, please check the creditials have been set up correctly and that MYOB AccountRight is running.\n\nTechnical Details: " + e.Message;
            }
            return webResult;
        }

        /// <summary>
        /// Computes a payment due date from a terms code and a start date; termsDay and termsDate
        /// are numeric text, except that termsDate may be EOM. An unknown termsID returns
        /// DateTime.MinValue, and non-numeric text makes Convert.ToInt32 throw FormatException.
        /// </summary>
        public static DateTime getAccountRecordTermsDueDate(string termsID, string termsDay, string termsDate, DateTime termsStartDate)
        {
            DateTime dueDate = DateTime.MinValue;

            switch (termsID)
            {
                // Example: termsDay 7 gives the first of the next month plus 7 days, day 8 of that
                // month, whatever day the start date falls on.
                case "NDAE": //X days after Monthly - Invoice Date
                    dueDate = new DateTime(termsStartDate.Year, termsStartDate.Month, 1);
                    dueDate = dueDate.AddMonths(1);
                    dueDate = dueDate.AddDays(Convert.ToInt32(termsDay));
                    break;
                case "GND": //Custom days after Invoice Date
                    dueDate = termsStartDate.AddDays(Convert.ToInt32(termsDay));
                    break;
                case "DMAE": //Day x of next Month, End of Month
                    dueDate = new DateTime(termsStartDate.Year, termsStartDate.Month, 1);
                    dueDate = dueDate.AddMonths(1);

                    // EOM adds a further month and steps back one day, giving the last day of the
                    // month after the start date's month.
                    if (termsDate == "EOM")
                    {
                        dueDate = dueDate.AddMonths(1);
                        dueDate = dueDate.AddDays(-1);
                    }
                    else
                    {
                        // Adding termsDate minus 1 days to the first lands on that day number, so
                        // 10 gives day 10 of the next month; a number beyond that month's length
                        // runs into the following month.
                        dueDate = dueDate.AddDays(Convert.ToInt32(termsDate) - 1);
                    }
                    break;
                case "DOM": //Custom Day of Month
                    if (termsDate == "EOM")
                    {
                        // EOM here means the last day of the start date's own month.
                        dueDate = new DateTime(termsStartDate.Year, termsStartDate.Month, 1);
                        dueDate = dueDate.AddMonths(1);
                        dueDate = dueDate.AddDays(-1);
                    }
                    else
                    {
                        // Example: a start on day 20 with termsDate 15 has passed the 15th, so the
                        // due date is day 15 of the next month; a start on day 10 stays in the
                        // same month.
                        if (termsStartDate.Day > Convert.ToInt32(termsDate))
                        {
                            // A positive termsDate below the start day always exists in the start
                            // month; AddMonths then clamps to the last day when the next month is
                            // shorter.
                            dueDate = new DateTime(termsStartDate.Year, termsStartDate.Month, Convert.ToInt32(termsDate));
                            dueDate = dueDate.AddMonths(1);
                        }
                        else
                        {
                            // A termsDate past the days in the invoice month gives its last day,
                            // for example 31 in a 30-day month gives the 30th.
                            dueDate = new DateTime(termsStartDate.Year, termsStartDate.Month, Math.Min(Convert.ToInt32(termsDate), DateTime.DaysInMonth(termsStartDate.Year, termsStartDate.Month)));
                        }
                    }
                    break;
            }

            return dueDate;
        }

    }
}
