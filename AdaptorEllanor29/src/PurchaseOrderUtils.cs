/*
 * Builds a map from each product code to the due date of a purchase order line, formatted as text.
 * It runs one query over header status 0 or null and type '79' headers, filtered by fromDateTime
 * and the current time, then reads rows in due-date order.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;

namespace AdaptorEllanor29
{
    public class PurchaseOrderUtils
    {
        public static Dictionary<string, string> getProductStockNextArrivalDates(OdbcCommand databaseCommand, string dateFormat, DateTime fromDateTime)
        {
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            Dictionary<string, string> productCodeDate = new Dictionary<string, string>();

            string sqlCommand = "SELECT POL_ITMNO, POL_DUEDATE FROM PURCHASE_ORDER_LINE_FILE INNER JOIN PURCHASE_ORDER_HEADER_FILE ON (POL_LINK = POH_LINK) WHERE (POH_STATUS = 0 OR POH_STATUS IS NULL) ";
            // The date clause takes milliseconds since the Unix epoch, so 1970-01-02 00:00 gives
            // 86400000.
            sqlCommand += AdaptorEllanor29.setAccountingRecordDateClause((long)(fromDateTime - epoch).TotalMilliseconds, 0L, "POH_DATE");
            sqlCommand += " AND POL_DUEDATE IS NOT NULL AND POH_TYPE='79' ";
            // This second clause is built against the current time.
            sqlCommand += AdaptorEllanor29.setAccountingRecordDateClause((long)(DateTime.Now - epoch).TotalMilliseconds, 0L, "POL_DUEDATE");
            sqlCommand += " ORDER BY POL_DUEDATE";
            databaseCommand.CommandText = sqlCommand;

            OdbcDataReader sqlReader = databaseCommand.ExecuteReader();

            while (sqlReader.Read())
            {
                string productCode = sqlReader["POL_ITMNO"].ToString();
                // Nulls are excluded in the query, so the conversion gets a date.
                string stockNextArrivalDate = Convert.ToDateTime(sqlReader["POL_DUEDATE"]).ToString(dateFormat);

                // Rows come in ascending due-date order, so the first date stored per product is
                // its earliest; later rows leave it unchanged.
                if (productCodeDate.ContainsKey(productCode))
                {
                    productCodeDate[productCode] = productCodeDate[productCode];
                }
                else
                    productCodeDate.Add(productCode, stockNextArrivalDate);

            }

            sqlReader.Close();

            return productCodeDate;
        }
    }
}
