using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace AdaptorWelbedexWMS9
{
    /// <summary>
    /// Helpers that read pending purchase orders from the warehouse management system's SQL Server database.
    /// </summary>
    public class PurchaseOrderUtils
    {
        /// <summary>
        /// Gets the next arrival dates of each product from the purchase orders placed after fromDateTime whose
        /// promised date is still to come. Each product ID maps to its dates, earliest first, formatted dd/MM/yyyy
        /// and joined by dateDelimiter, paired with the number of dates kept. A dateLimit above 0 keeps at most
        /// that many dates per product.
        /// </summary>
        public static Dictionary<string, Tuple<string, int>> getProductNextArrivalDates(SqlConnection sqlConnection, string dateDelimiter, DateTime fromDateTime, int dateLimit)
        {
            Dictionary<string, Tuple<string, int>> productResults = new Dictionary<string, Tuple<string, int>>();

            string getProductPurchaseOrdersQuery = "SELECT ItemPurchaseLines.ItemID, Purchases.PromisedDate FROM ItemPurchaseLines "
                                                    + "INNER JOIN Purchases ON (ItemPurchaseLines.PurchaseID = Purchases.PurchaseID) "
                                                    + "WHERE Purchases.PurchaseDate > @fromDateTime "
                                                    + "AND Purchases.PromisedDate IS NOT NULL "
                                                    + "AND Purchases.PromisedDate > @nowDateTime "
                                                    + "ORDER BY Purchases.PromisedDate";

            SqlCommand command = new SqlCommand(getProductPurchaseOrdersQuery, sqlConnection);
            command.Parameters.AddWithValue("@fromDateTime", fromDateTime);
            command.Parameters.AddWithValue("@nowDateTime", DateTime.Now);

            // The reader is closed before the caller runs its next query on the same connection.
            using (SqlDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    string productID = reader["ItemID"].ToString().Trim();
                    string arrivalDate = Convert.ToDateTime(reader["PromisedDate"]).ToString("dd/MM/yyyy");

                    Tuple<string, int> productDates;
                    if (!productResults.TryGetValue(productID, out productDates))
                    {
                        productResults[productID] = Tuple.Create(arrivalDate, 1);
                    }
                    else if (dateLimit <= 0 || productDates.Item2 < dateLimit)
                    {
                        productResults[productID] = Tuple.Create(productDates.Item1 + dateDelimiter + arrivalDate, productDates.Item2 + 1);
                    }
                }
            }

            return productResults;
        }
    }
}
