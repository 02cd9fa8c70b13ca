/*
 * Tests the MYOB Premier adaptor end to end, through the REST host and the Premier SQLite file. A
 * static constructor runs once for the class: it rebuilds the Premier database with a shell
 * script, seeds it and the connector's configuration, and then starts the shared test host. Each
 * test calls endpoints through the get, dataRecords and postOrder helpers, which fail unless the
 * call succeeded and then return the parsed JSON. Writes are checked by reading the import tables
 * straight from the SQLite file. Rows a test inserts for itself are deleted again in a finally
 * block, and every imported order uses its own code, because all tests share one database.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using ConnectorLibrary;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ConnectorTests
{
    /// <summary>
    /// AdaptorMYOBPrem195 (connector type 4) through the REST service, reading and writing the MYOB Premier stand-in
    /// (stubs/MYOBPremDB/start.sh makes it from stubs/odbc/myobprem195.sql; DSNs MYOBPrem195 and MYOBPrem195Write of
    /// stubs/odbc/myobprem195.ini, needs ODBCINI) filled from data/myobprem195/premier.sql, with the adaptor's settings,
    /// data mappings and routes from data/myobprem195/connector.sql.
    /// </summary>
    public class MYOBPrem195Tests
    {
        /// <summary>
        /// Adaptor key sent both as the key query parameter and as TestHost's key argument on every
        /// request.
        /// </summary>
        private const string Key = "myobprem195";
        /// <summary>
        /// The file start.sh creates and the adaptor reads; premierExecute and premierQuery open
        /// the same file directly, so tests see what the adaptor wrote.
        /// </summary>
        private const string PremierDatabase = "/tmp/connector-odbc/myobprem195.db";
        /// <summary>
        /// Base customer enquiry for account 101: first page, up to 10 records, zero begin and end
        /// dates. Tests add recordType by replacing "&amp;beginDate" with
        /// "&amp;recordType=...&amp;beginDate", so it lands just before beginDate.
        /// </summary>
        private const string Enquiry = "adaptorKey=&adaptorPassword=&keyCustomerAccountID=101&beginDate=0&endDate=0&pageNumber=1&numberOfRecords=10&outstandingRecords=false&searchString=&keyRecordIDs=&searchType=";
        /// <summary>
        /// Parent of the test binaries' folder, used as the root from which the scripts and data
        /// files are found.
        /// </summary>
        private static readonly string Repository = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".."));

        /// <summary>
        /// Order matters here. The old file must go before start.sh builds a fresh schema, and
        /// premier.sql can only fill that schema once it exists. connector.sql is loaded before
        /// TestHost.Start so the host starts with the adaptor's configuration in place.
        /// </summary>
        static MYOBPrem195Tests()
        {
            // File.Delete does not throw when the file is absent, so the first run works too.
            // Removing the file means every run starts from premier.sql's rows, not from imports
            // left by an earlier run.
            File.Delete(PremierDatabase);
            using (Process start = Process.Start(new ProcessStartInfo("bash", Path.Combine(Repository, "stubs/MYOBPremDB/start.sh")) { UseShellExecute = false }))
            {
                // Waiting here ensures the schema exists before premier.sql runs, and a non-zero
                // exit fails the class setup before any SQL is sent.
                start.WaitForExit();
                Assert.Equal(0, start.ExitCode);
            }
            // The whole script goes through one ExecuteNonQuery, which lets SQLite run each of its
            // statements in turn.
            premierExecute(File.ReadAllText(Path.Combine(Repository, "tests/ConnectorTests/data/myobprem195/premier.sql")));
            TestHost.Execute(File.ReadAllText(Path.Combine(Repository, "tests/ConnectorTests/data/myobprem195/connector.sql")));
            TestHost.Start();
        }

        [Fact]
        public void ImportSalesOrder_WritesSaleLinesAndCreditCardReceipt()
        {
            // The unchanged order_sale.json order is posted as SO7001. Its rows are then looked up
            // under the order code followed by -PO-91.
            string body = postOrder("SO7001", null);

            Assert.Equal(WebResultConstants.RESULT_SUCCESS, (int)JObject.Parse(body)["resultStatus"]);
            // Each row's values are joined with '|' so it compares as one string. The second
            // expected row is a text-only line with an empty tax code and location, and both rows
            // carry the 15.4 freight.
            DataTable lines = premierQuery("SELECT RecordID, ItemNumber, Quantity, ExTaxTotal, IncTaxTotal, TaxCode, GSTAmount, Location, Description, FreightIncTaxAmount FROM IMPORT_ITEM_SALES WHERE CustomersNumber = 'SO7001-PO-91'");
            Assert.Equal(new[] { "101|P1|4|50.00|55.00|GST|5.00|MAIN|Widget, blue|15.4", "101|TEXT|1|0.00|0.00||0.00||Gift wrap please|15.4" },
                lines.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)));
            // Single() requires exactly one receipt row. Its 70.4 equals the item line's 55.00
            // inc-tax total plus the 15.4 freight.
            DataRow receipt = premierQuery("SELECT CoLastName, DepositAccount, AmountApplied, PaymentMethod FROM IMPORT_RECEIVE_PAYMENTS WHERE CustomersNumber = 'SO7001-PO-91'").Rows.Cast<DataRow>().Single();
            Assert.Equal("Acme Pty Ltd|11200|70.4|Web Credit", string.Join("|", receipt.ItemArray));
        }

        [Fact]
        public void ImportSalesOrder_AccountPaymentOfDropshipOrder_HasNoReceipt()
        {
            // With payment method ACCOUNT and isDropship Y, the lines are expected under
            // SO7002DS-PO-91, so the drop-ship order's code gains DS.
            postOrder("SO7002", order => { order["paymentMethod"] = "ACCOUNT"; order["isDropship"] = "Y"; });

            Assert.Equal(2, premierQuery("SELECT * FROM IMPORT_ITEM_SALES WHERE CustomersNumber = 'SO7002DS-PO-91'").Rows.Count);
            // LIKE 'SO7002%' covers both the plain code and the DS code, so a receipt under either
            // one fails the check.
            Assert.Equal(0, premierQuery("SELECT * FROM IMPORT_RECEIVE_PAYMENTS WHERE CustomersNumber LIKE 'SO7002%'").Rows.Count);

            // a quote (told by its payment method) is imported with sale status Q
            postOrder("SO7003", order => order["paymentMethod"] = "QUOTE");
            // Every line of the quote must carry Q, read from the first column of each row.
            Assert.Equal(new[] { "Q", "Q" }, premierQuery("SELECT SaleStatus FROM IMPORT_ITEM_SALES WHERE CustomersNumber = 'SO7003-PO-91'").Rows.Cast<DataRow>().Select(r => (string)r[0]));
        }

        [Fact]
        public void Products_CarryPackSellUnitKitFlagAndNextPurchaseOrderArrival()
        {
            // Records arrive in keyProductID order 1, 2, 3, so records[0] is P1 and records[1] is
            // P2.
            JArray records = dataRecords("getProducts?key=" + Key);

            Assert.Equal(new[] { "1:P1:Widget", "2:P2:Gadget", "3:KIT1:Widget Kit" }, records.Select(r => r["keyProductID"] + ":" + r["productCode"] + ":" + r["name"]));
            // description4 of P1 carries its next purchase-order arrival as date text.
            Assert.Equal("01/06/2030", (string)records[0]["description4"]);
            // P1's second sell unit is the 6 Pack, while P2 has exactly one sell unit.
            Assert.Equal("6 Pack", (string)records[0]["sellUnits"][1]["sellUnitLabel"]);
            Assert.Single(records[1]["sellUnits"]);
            // Of the three products, only KIT1, key 3, is flagged as kitted.
            Assert.Equal(new[] { "3" }, records.Where(r => (string)r["isKitted"] == "Y").Select(r => (string)r["keyProductID"]));
        }

        [Fact]
        public void Kits_AreComponentsOfBuiltItems()
        {
            // Each entry reads kit:component:quantity, so kit 3 is made of 2 of product 1 and 1 of
            // product 2.
            Assert.Equal(new[] { "3:1:2", "3:2:1" }, dataRecords("getProductKits?key=" + Key).Select(r => r["keyKitProductID"] + ":" + r["keyComponentProductID"] + ":" + (decimal)r["quantity"]));
        }

        [Fact]
        public void StockQuantities_OneProductAddsOrdersToReservedAllProductsComeFromMapping()
        {
            // Asking for product 1 with obtainAll=N must return exactly one record. obtainAll=Y
            // with an empty key returns every product.
            JObject p1 = (JObject)Assert.Single(dataRecords("getProductStockQuantities?key=" + Key + "&keyProductID=1&obtainAll=N"));
            JArray all = dataRecords("getProductStockQuantities?key=" + Key + "&keyProductID=&obtainAll=Y");

            // The single-product lookup reports P1 as 90 available, 100 on hand and 25 reserved.
            Assert.Equal(new[] { 90m, 100m, 25m }, new[] { (decimal)p1["qtyAvailable"], (decimal)p1["qtyOnHand"], (decimal)p1["qtyReserved"] });
            // The all-products path is checked only for available and on-hand quantities; the test
            // name says these come from the mapping.
            Assert.Equal(new[] { "1:90", "2:50", "3:10" }, all.Select(r => r["keyProductID"] + ":" + (decimal)r["qtyAvailable"]));
            Assert.Equal(new[] { 100m, 50m, 10m }, all.Select(r => (decimal)r["qtyOnHand"]));
        }

        [Fact]
        public void Categories_AreBuiltFromItemCategoryPaths()
        {
            // get is used rather than dataRecords because the response also carries
            // categoryTreeRecords.
            JObject document = get("getProductCategories?key=" + Key);

            // Each entry reads key<parent:productIDs. Hardware's parent is 1, and both
            // sub-categories have Hardware as parent. Keys use underscores where the names have
            // spaces, as Power_Tools named Power Tools shows.
            Assert.Equal(new[] { "Hardware<1:3", "Power_Tools<Hardware:1", "Hand_Tools<Hardware:2" },
                document["dataRecords"].Select(r => r["keyCategoryID"] + "<" + r["keyCategoryParentID"] + ":" + string.Join(",", r["keyProductIDs"])));
            Assert.Equal("Power Tools", (string)document["dataRecords"][1]["name"]);
            // Exactly one category tree is expected, named Products.
            Assert.Equal("Products", (string)Assert.Single(document["categoryTreeRecords"])["name"]);
        }

        [Fact]
        public void Pricing_LeavesOutZeroPrices()
        {
            // Only three prices come back: product 1 at BSP and PLA, and product 2 at BSP. Zero
            // prices are left out.
            Assert.Equal(new[] { "1:BSP:12.5", "1:PLA:11", "2:BSP:20" }, dataRecords("getProductPricing?key=" + Key).Select(r => r["keyProductID"] + ":" + r["keyPriceLevelID"] + ":" + (decimal)r["price"]));
        }

        [Fact]
        public void CustomerAccounts_SkipAccountCodesWithIllegalCharacters()
        {
            // Only accounts 101 and 102 are listed, each with its price level. An account whose
            // code holds illegal characters is not in the list.
            Assert.Equal(new[] { "101:CUST001:PLA", "102:CUST002:BSP" }, dataRecords("getCustomerAccounts?key=" + Key).Select(r => r["keyCustomerAccountID"] + ":" + r["customerAccountCode"] + ":" + r["keyPriceLevelID"]));
        }

        [Fact]
        public void CustomerAccountStatus_OverLimitAccountIsOutsideBalanceWithItsTerms()
        {
            // All three checks are asked for account 101, which must yield exactly one record.
            JObject account = (JObject)Assert.Single(dataRecords("getCustomerAccountStatus?key=" + Key + "&keyCustomerAccountID=101&checkOnHold=Y&checkBalance=Y&checkTerms=Y"));

            Assert.Equal("Y", (string)account["isOutsideBalance"]);
            Assert.Equal(-1200m, (decimal)account["balance"]);
            // Terms come back as type GND with 30 in termsValue1.
            Assert.Equal("GND:30", account["termsType"] + ":" + account["termsValue1"]);
        }

        [Fact]
        public void CustomerAccountStatus_OnHoldOnlyWhenAskedAndDayOfMonthTerms()
        {
            // The same account is asked twice, differing only in checkOnHold, to show the on-hold
            // flag is set only when it is asked for.
            JObject asked = (JObject)Assert.Single(dataRecords("getCustomerAccountStatus?key=" + Key + "&keyCustomerAccountID=102&checkOnHold=Y&checkBalance=Y&checkTerms=Y"));
            JObject notAsked = (JObject)Assert.Single(dataRecords("getCustomerAccountStatus?key=" + Key + "&keyCustomerAccountID=102&checkOnHold=N&checkBalance=Y&checkTerms=Y"));

            Assert.Equal("Y", (string)asked["isOnHold"]);
            Assert.Equal("N", (string)notAsked["isOnHold"]);
            // Account 102 has DOM terms with day 15 and a second value of 0.
            Assert.Equal("DOM:15:0", asked["termsType"] + ":" + asked["termsValue1"] + ":" + asked["termsValue2"]);
            // An unknown account gives an empty list rather than an error, since get still
            // requires a success result.
            Assert.Empty(dataRecords("getCustomerAccountStatus?key=" + Key + "&keyCustomerAccountID=999&checkOnHold=Y&checkBalance=Y&checkTerms=Y"));
        }

        [Fact]
        public void CustomerAccountEnquiry_InvoicesNewestFirstWithTermsDueDateAndItemOrJobLines()
        {
            // Invoices come back under invoiceRecords, not dataRecords.
            JArray invoices = (JArray)get("getCustomerAccountEnquiry?" + Enquiry.Replace("&beginDate", "&recordType=INVOICE&beginDate"))["invoiceRecords"];
            // Record 1001 is the item invoice and record 1002 is the job invoice, each fetched on
            // its own.
            JObject itemInvoice = (JObject)Assert.Single(get("getCustomerAccountRecord?adaptorKey=&adaptorPassword=&keyCustomerAccountID=101&recordType=INVOICE&keyRecordID=1001")["invoiceRecords"]);
            JObject jobInvoice = (JObject)Assert.Single(get("getCustomerAccountRecord?adaptorKey=&adaptorPassword=&keyCustomerAccountID=101&recordType=INVOICE&keyRecordID=1002")["invoiceRecords"]);

            // Newest first, so INV1002 comes before INV1001.
            Assert.Equal(new[] { "INV1002", "INV1001" }, invoices.Select(r => (string)r["invoiceNumber"]));
            // GND 30 days after 1 March 2024
            Assert.Equal(new DateTime(2024, 3, 31, 0, 0, 0, DateTimeKind.Utc), DateTimeOffset.FromUnixTimeMilliseconds((long)itemInvoice["dueDate"]).UtcDateTime);
            // The item invoice's first line is P1, quantity 8, 100 ex tax.
            Assert.Equal("P1:8:100", itemInvoice["lines"][0]["lineItemCode"] + ":" + (decimal)itemInvoice["lines"][0]["quantityOrdered"] + ":" + (decimal)itemInvoice["lines"][0]["totalPriceExTax"]);
            // A job line uses the job number J100 as its item code and prefixes its description
            // with "Job: ".
            Assert.Equal("J100:Job: Install on site", jobInvoice["lines"][0]["lineItemCode"] + ":" + jobInvoice["lines"][0]["description"]);
        }

        [Fact]
        public void CustomerAccountEnquiry_SalesOrdersNewestFirstAndOneWithItsItemLines()
        {
            JArray orders = (JArray)get("getCustomerAccountEnquiry?" + Enquiry.Replace("&beginDate", "&recordType=ORDER_SALE&beginDate"))["orderSaleRecords"];
            JObject order = (JObject)Assert.Single(get("getCustomerAccountRecord?adaptorKey=&adaptorPassword=&keyCustomerAccountID=101&recordType=ORDER_SALE&keyRecordID=1004")["orderSaleRecords"]);

            // SO1005 comes before SO1004, and order 1004 has a single P1 line of 2 at 25 ex tax.
            Assert.Equal(new[] { "SO1005", "SO1004" }, orders.Select(r => (string)r["orderNumber"]));
            Assert.Equal("P1:2:25", string.Join(",", order["lines"].Select(l => l["lineItemCode"] + ":" + (decimal)l["quantityOrdered"] + ":" + (decimal)l["totalPriceExTax"])));

            // a miscellaneous sale (no line query) on day-of-month terms, due the 15th
            premierExecute("INSERT INTO Sales (SaleID, CardRecordID, InvoiceTypeID, InvoiceStatusID, InvoiceNumber, InvoiceDate, TotalLines, TotalTax, TaxExclusiveFreight, TotalCredits, OutstandingBalance, TermsID) VALUES (1006, 101, 'M', 'OR', 'SO1006', '2024-03-08', 10, 1, 0, 0, 11, 2)");
            try
            {
                JObject other = (JObject)Assert.Single(get("getCustomerAccountRecord?adaptorKey=&adaptorPassword=&keyCustomerAccountID=101&recordType=ORDER_SALE&keyRecordID=1006")["orderSaleRecords"]);
                // The sale is dated 8 March 2024 and due on the 15th of that month.
                Assert.Equal(new DateTime(2024, 3, 15, 0, 0, 0, DateTimeKind.Utc), DateTimeOffset.FromUnixTimeMilliseconds((long)other["dueDate"]).UtcDateTime);
            }
            finally
            {
                premierExecute("DELETE FROM Sales WHERE SaleID = 1006");
            }
        }

        [Fact]
        public void CustomerAccountEnquiry_BackOrdersLeaveOutFirstOrderOfChainAndRecordBillsOrganisation()
        {
            // Only SO1005 is listed, because the first order of its chain is left out.
            JObject backOrder = (JObject)Assert.Single(get("getCustomerAccountEnquiry?" + Enquiry.Replace("&beginDate", "&recordType=BACKORDER&beginDate"))["backOrderRecords"]);
            // Back-order records are fetched by order number SO1005, not by a numeric id.
            JObject record = (JObject)Assert.Single(get("getCustomerAccountRecord?adaptorKey=&adaptorPassword=&keyCustomerAccountID=101&recordType=BACKORDER&keyRecordID=SO1005")["backOrderRecords"]);

            Assert.Equal("SO1005:Rita Rep", backOrder["backOrderNumber"] + ":" + backOrder["salesRepName"]);
            Assert.Equal("Acme Pty Ltd", (string)record["billingOrgName"]);
            // The delivery name and both address lines are joined with '|' so each of the three
            // fields is checked.
            Assert.Equal("Acme|Dock 4|Botany NSW 2019", record["deliveryOrgName"] + "|" + record["deliveryAddress1"] + "|" + record["deliveryAddress2"]);
            Assert.Equal(25m, (decimal)Assert.Single(record["lines"])["totalPriceExTax"]);
        }

        [Fact]
        public void CustomerAccountEnquiry_CreditsAndPaymentsWithThePaidInvoices()
        {
            JObject credit = (JObject)Assert.Single(get("getCustomerAccountEnquiry?" + Enquiry.Replace("&beginDate", "&recordType=CREDIT&beginDate"))["creditRecords"]);
            JObject payment = (JObject)Assert.Single(get("getCustomerAccountRecord?adaptorKey=&adaptorPassword=&keyCustomerAccountID=101&recordType=PAYMENT&keyRecordID=1")["paymentRecords"]);

            // Credit CR1003 totals 22 inc tax.
            Assert.Equal("CR1003:22", credit["creditNumber"] + ":" + (decimal)credit["totalIncTax"]);
            Assert.Equal(55m, (decimal)payment["totalAmount"]);
            // Payment 1 paid exactly one invoice. The paid line's code is the invoice number and
            // its description is the payment date.
            JObject paid = (JObject)Assert.Single(payment["lines"]);
            Assert.Equal("INV1002:2024-03-02:55", paid["lineItemCode"] + ":" + paid["description"] + ":" + (decimal)paid["amount"]);
        }

        [Fact]
        public void SupplierAccountEnquiry_OutstandingPurchaseOrdersAndOneWithItemAndJobLines()
        {
            // PO5002 is dated later than PO5001 and is removed in finally so the seeded purchases
            // are unchanged for other tests.
            premierExecute("INSERT INTO Purchases (PurchaseID, CardRecordID, PurchaseNumber, PurchaseDate, PurchaseStatusID, InvoiceDeliveryID, TotalLines, TotalTax, TaxExclusiveFreight, TotalDebits) VALUES (5002, 201, 'PO5002', '2024-05-01', 'OR', 'A', 10, 1, 0, 0)");
            try
            {
                // {0} is filled with true or false to switch outstandingRecords.
                string query = "getSupplierAccountEnquiry?keySupplierAccountID=201&recordType=ORDER_PURCHASE&beginDate=0&endDate=0&pageNumber=1&numberOfRecords=10&outstandingRecords={0}&searchString=&keyRecordIDs=&searchType=&orderByField=&orderByDirection=";
                JObject order = (JObject)Assert.Single(get(string.Format(query, "true"))["orderPurchaseRecords"]);
                JArray all = (JArray)get(string.Format(query, "false"))["orderPurchaseRecords"];
                JObject record = (JObject)Assert.Single(get("getSupplierAccountRecord?keySupplierAccountID=201&recordType=ORDER_PURCHASE&keyRecordID=5001")["orderPurchaseRecords"]);

                Assert.Equal("PO5001:SUP001:Courier", order["orderNumber"] + ":" + order["supplierAccountCode"] + ":" + order["freightCarrierName"]);
                // The outstanding query returns only PO5001, while the full list puts the newer
                // PO5002 first.
                Assert.Equal(new[] { "PO5002", "PO5001" }, all.Select(r => (string)r["orderNumber"]));
                Assert.Equal("Parts Supplier", (string)record["billingOrgName"]);
                // Purchase 5001 holds one item line for P1 and one job line coded J100.
                Assert.Equal(new[] { "P1:Widgets:200", "J100:Install labour:50" }, record["lines"].Select(l => l["lineItemCode"] + ":" + l["description"] + ":" + (decimal)l["totalPriceExTax"]));
            }
            finally
            {
                premierExecute("DELETE FROM Purchases WHERE PurchaseID = 5002");
            }
        }

        [Fact]
        public void AdaptorStatus_ConnectsToPremier()
        {
            JObject status = get("getConnectorStatus?key=" + Key);

            // get already requires resultStatus success; adaptorStatus reports separately whether
            // the Premier connection worked.
            Assert.Equal(WebResultConstants.RESULT_SUCCESS, (int)status["adaptorStatus"]);
            Assert.Equal("successfully connected to MYOB Premier", (string)status["message"]);
        }

        /// <summary>
        /// Reloads order_sale.json on each call, so edits made by one test never reach another. It
        /// sets the first record's salesOrderCode, lets the caller change that record, then posts
        /// the whole document and requires HTTP 200. It returns the raw body without checking
        /// resultStatus, which callers may check themselves.
        /// </summary>
        private static string postOrder(string salesOrderCode, Action<JObject> change)
        {
            JObject document = JObject.Parse(File.ReadAllText(Path.Combine(Repository, "tests/ConnectorTests/data/myobprem195/order_sale.json")));
            JObject order = (JObject)document["dataRecords"][0];
            order["salesOrderCode"] = salesOrderCode;
            change?.Invoke(order);
            string body = TestHost.Post("importSalesOrders?key=" + Key, Key, document.ToString(), out HttpStatusCode status);
            Assert.Equal(HttpStatusCode.OK, status);
            return body;
        }

        /// <summary>
        /// Parses the response and fails with the response's own message when resultStatus is not
        /// success, so every caller gets a successful document.
        /// </summary>
        private static JObject get(string pathAndQuery)
        {
            JObject document = JObject.Parse(TestHost.Get(pathAndQuery, Key));
            Assert.True((int)document["resultStatus"] == WebResultConstants.RESULT_SUCCESS, (string)document["message"]);
            return document;
        }

        /// <summary>
        /// When the response has no dataRecords field, an empty array is returned, so callers can
        /// treat "nothing found" as a zero-length list.
        /// </summary>
        private static JArray dataRecords(string pathAndQuery)
        {
            return (JArray)get(pathAndQuery)["dataRecords"] ?? new JArray();
        }

        /// <summary>
        /// A new connection is opened for each call and disposed afterwards, so no handle to the
        /// file stays open between calls.
        /// </summary>
        private static void premierExecute(string sql)
        {
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + PremierDatabase))
            {
                connection.Open();
                using (SQLiteCommand command = new SQLiteCommand(sql, connection))
                {
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// SQLiteDataAdapter.Fill opens and closes the connection itself, so no Open call is
        /// needed. Columns keep the order of the SELECT list, which the row-joining asserts rely
        /// on.
        /// </summary>
        private static DataTable premierQuery(string sql)
        {
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + PremierDatabase))
            using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(sql, connection))
            {
                DataTable table = new DataTable();
                adapter.Fill(table);
                return table;
            }
        }
    }
}
