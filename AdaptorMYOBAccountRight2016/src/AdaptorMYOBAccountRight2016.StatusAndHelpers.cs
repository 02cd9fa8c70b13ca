using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorMYOBAccountRight2016
{
    /// <summary>
    /// Adaptor for connecting the connector to a accounting system provider.
    /// </summary>
    public partial class AdaptorMYOBAccountRight2016 : Adaptor
    {
        /// <summary>
        /// Checks the current connection status for the adaptor to connect to the accounting provider.
        /// </summary>
        /// <returns>Returns a web result to indicate the status.</returns>
        public override WebResult getAdaptorStatus()
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to adaptor status.", "", MessageLogEvent.DEBUG);

            WebResult wr = new WebResult();

            // The connection check fetches taxcodes, and the status and message returned are those
            // of that taxcode request.
            ESDocumentTaxcode taxcodes = getTaxcodes();

            if (taxcodes.resultStatus != WebResultConstants.RESULT_SUCCESS)
            {
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error occurred whilst accounting status was being checked.", wr.message, MessageLogEvent.DEBUG);
                wr.message = "Unable to connect to the accounting system, please check your accounting system and ensure it has been set up in the connector correctly.";
            }

            wr.message = taxcodes.message;
            wr.resultStatus = taxcodes.resultStatus;

            return wr;
        }

        /// <summary>
        /// Joins the dictionary keys with commas in enumeration order and ignores the string[]
        /// values. An empty dictionary gives "".
        /// </summary>
        public String generateColumnList(Dictionary<string, string[]> columnDictionary)
        {
            String columns = "";
            string delimiter = "";
            foreach (KeyValuePair<string, string[]> entry in columnDictionary)
            {
                columns = columns + delimiter + entry.Key;
                delimiter = ",";
            }
            return columns;
        }

        /// <summary>
        /// Returns max number of records that can be returned from the accounting system provider.
        /// </summary>
        public readonly static int API_RECORDS_PER_PAGE = 1000;

        /// <summary>
        /// Message used when the adaptor does not support exporting data.
        /// </summary>
        public static String MSG_UNSUPPORTED_EXPORT = "Adaptor does not support exporting data.";

        /// <summary>
        /// Generates a record date filter clause.
        /// </summary>
        public static string setRecordDateClause(long beginDate, long endDate, string columnName)
        {
            string filterQuery = "";

            // Both dates are milliseconds since 1970-01-01 UTC. For example, 86400000 formats as
            // 1970-01-02T00:00:00.
            DateTime unixOrigin = DateTime.SpecifyKind(new DateTime(1970, 1, 1), DateTimeKind.Utc);

            // A zero date means no bound on that side, and both zero returns "". The clause starts
            // with " and " so it can be appended to an existing filter, and both bounds are
            // inclusive (ge/le).
            if (beginDate != 0 && endDate != 0)
            {
                DateTime olderDateTime = unixOrigin.AddMilliseconds(beginDate);
                DateTime newerDateTime = unixOrigin.AddMilliseconds(endDate);
                filterQuery = " and " + columnName + " ge datetime'" + olderDateTime.ToString("yyyy-MM-ddTHH:mm:ss") + "' and " + columnName + " le datetime'" + newerDateTime.ToString("yyyy-MM-ddTHH:mm:ss") + "'";
            }
            else if (beginDate != 0)
            {
                DateTime olderDateTime = unixOrigin.AddMilliseconds(beginDate);
                filterQuery = " and " + columnName + " ge datetime'" + olderDateTime.ToString("yyyy-MM-ddTHH:mm:ss") + "'";
            }
            else if (endDate != 0)
            {
                DateTime newerDateTime = unixOrigin.AddMilliseconds(endDate);
                filterQuery = " and " + columnName + " le datetime'" + newerDateTime.ToString("yyyy-MM-ddTHH:mm:ss") + "'";
            }

            return filterQuery;
        }

        /// <summary>
        /// An unrecognised terms ID returns DateTime.MinValue. Numeric terms fields go through
        /// Convert.ToInt32, so non-numeric text throws FormatException.
        /// </summary>
        public static DateTime getAccountRecordTermsDueDate(string termsID, string termsDay, string termsDate, DateTime termsStartDate)
        {
            DateTime dueDate = DateTime.MinValue; // sub a value for null (which is not available with DateTime objects)

            if (termsID == "NDAE")
            {
                // day n of following month after issue
                dueDate = new DateTime(termsStartDate.Year, termsStartDate.Month, 1);
                // If issued 20 March 2016 with termsDay 5, this gives 1 April plus 5 days, which
                // is 6 April 2016.
                dueDate = dueDate.AddMonths(1);
                dueDate = dueDate.AddDays(Convert.ToInt32(termsDay));
            }
            else if (termsID == "GND")
            {
                // n days after issue day (terms_day == number of days)
                dueDate = termsStartDate.AddDays(Convert.ToInt32(termsDay));
            }
            else if (termsID == "DMAE")
            {
                // date after month following sales date, eom = end of following month
                dueDate = new DateTime(termsStartDate.Year, termsStartDate.Month, 1);
                // Starting from the first of the month means AddMonths never has to clamp the day.
                dueDate = dueDate.AddMonths(1);
                if (termsDate == "EOM")
                {
                    dueDate = dueDate.AddMonths(1);
                    // If issued 20 March, this gives 1 April, then 1 May, then 30 April.
                    dueDate = dueDate.AddDays(-1);
                }
                else
                {
                    // If issued 20 March with termsDate 15, this gives 1 April plus 14 days, which
                    // is 15 April.
                    dueDate = dueDate.AddDays(Convert.ToInt32(termsDate) - 1); // add the date and minus 1 day because it starts on the first of the month
                }
            }
            else if (termsID == "DOM")
            {
                // date of month after sales date, if the issue day is later than the specified date in the month then its issue day + a month
                if (termsDate == "EOM")
                {
                    dueDate = new DateTime(termsStartDate.Year, termsStartDate.Month, 1);
                    // if in december then need to increment the date forward
                    dueDate = dueDate.AddMonths(1);
                    // If issued 20 March, this gives 31 March, the last day of the issue month.
                    dueDate = dueDate.AddDays(-1);
                }
                else
                {
                    // Clamped so the DateTime constructor does not throw in short months. For
                    // example, termsDate 31 in April becomes 30.
                    int dayOfMonth = Math.Min(Convert.ToInt32(termsDate), DateTime.DaysInMonth(termsStartDate.Year, termsStartDate.Month));
                    // If issued 20 March with termsDate 15, this gives 15 April. If issued 10
                    // March, it gives 15 March.
                    if (termsStartDate.Day > Convert.ToInt32(termsDate))
                    {
                        dueDate = new DateTime(termsStartDate.Year, termsStartDate.Month, dayOfMonth);
                        dueDate = dueDate.AddMonths(1);
                    }
                    else
                    {
                        dueDate = new DateTime(termsStartDate.Year, termsStartDate.Month, dayOfMonth);
                    }
                }
            }

            return dueDate;
        }
    }
}
