using System;
using System.Collections.Generic;
using System.Data.Odbc;

namespace AdaptorMYOBPrem195
{
    /// <summary>
    /// Helpers that read pending purchase orders from the accounting data source through ODBC.
    /// </summary>
    public class PurchaseOrderUtils
    {

        /// <summary>
        /// Manage the Product Incoming Purchase Orders if required. Imports details 
        /// about Pending Purchase Orders against particular products in order for the Web
        /// Administrators to input the arrival dates automatically.
        /// </summary>
        public static Dictionary<string, string> getProductNextArrivalDates(OdbcCommand databaseCommand, string dateDelimiter, DateTime fromDateTime)
        {

            // Maps each product ID to its arrival dates joined by the delimiter. It is empty when
            // no orders qualify.
            Dictionary<string, string> productResults = new Dictionary<string, string>();

            // Only purchases after fromDateTime whose promised date is still in the future are
            // included. Ordering by PromisedDate makes each product's list earliest first.
            string getProductPurchaseOrdersQuery = "SELECT ItemID, PromisedDate FROM ItemPurchaseLines "
                                                    + "INNER JOIN Purchases "
                                                    + "ON (ItemPurchaseLines.PurchaseID = Purchases.PurchaseID) "
                                                    + "WHERE PurchaseDate > '" + fromDateTime.ToString("yyyy-MM-dd HH:mm:ss") + "' "
                                                    + "AND PromisedDate IS NOT NULL "
                                                    + "AND PromisedDate > '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "' "
                                                    + "ORDER BY PromisedDate";

            // This overwrites the caller's command text, so the shared command is left holding
            // this query.
            databaseCommand.CommandText = getProductPurchaseOrdersQuery;
            OdbcDataReader productPurchaseOrderReader = databaseCommand.ExecuteReader();

            // Store the arrival dates against each product ID
            while (productPurchaseOrderReader.Read())
            {

                // Get the MYOB Product ID
                string productId = productPurchaseOrderReader["ItemID"].ToString();
                // The date is formatted as day/month/year with the time dropped, so two orders due
                // on the same day produce the same date twice.
                string productArrivalDate = Convert.ToDateTime(productPurchaseOrderReader["PromisedDate"]).ToString("dd/MM/yyyy");

                // If the Product ID already exists in the dictionary append the new web arrival date
                // otherwise create a new index based on the product ID.
                if (productResults.ContainsKey(productId))
                {

                    // With delimiter ";", dates 01/03/2024 then 15/03/2024 become
                    // "01/03/2024;15/03/2024".
                    productResults[productId] = productResults[productId] + dateDelimiter + productArrivalDate;

                }
                else
                {
                    productResults.Add(productId, productArrivalDate);
                }

            }

            // The reader must be closed before the same command or connection runs another query.
            // If an exception occurs earlier, this line is never reached.
            productPurchaseOrderReader.Close();

            return productResults;
        }

    }

}
