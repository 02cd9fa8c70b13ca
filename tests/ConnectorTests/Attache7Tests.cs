/*
 * Runs the adaptor end to end over REST against a SQLite database that its ODBC DSN reads, plus a
 * local SMTP sink. The static constructor runs once, before any test, and builds everything the
 * tests share. It rebuilds the database from the schema and data scripts, starts the sink,
 * registers the adaptor with mail settings aimed at the sink, loads the connector script and
 * starts the host. Tests then query endpoints through get and dataRecords, which fail on any
 * non-success resultStatus, or post orders and inspect the KFI files and captured mail.
 * accountPrices changes PRODUCT_SPECIAL_PRICES only for the span of one call, so pricing tests
 * stay independent.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ConnectorLibrary;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ConnectorTests
{
    /// <summary>
    /// AdaptorAttache7 (connector type 2) through the REST service, reading the Attache stand-in database (schema
    /// stubs/odbc/attache7.sql, DSN Attache7 of stubs/odbc/attache7.ini, needs ODBCINI) filled from data/attache7/attache.sql,
    /// with the adaptor's settings, data mappings and routes from data/attache7/connector.sql.
    /// </summary>
    public class Attache7Tests
    {
        /// <summary>
        /// Serves both as the adaptor key registered with the host and as the key query parameter
        /// most requests carry.
        /// </summary>
        private const string Key = "attache7";
        /// <summary>
        /// Deleted and rebuilt by the static constructor, so every test run starts from the seed
        /// data.
        /// </summary>
        private const string AttacheDatabase = "/tmp/connector-odbc/attache7.db";
        /// <summary>
        /// The parent of the test output folder; every script path below is resolved against it.
        /// </summary>
        private static readonly string Repository = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".."));
        /// <summary>
        /// Receives the KFI files written for imported orders, through the {kfiFolder} placeholder
        /// in the connector script.
        /// </summary>
        private static readonly string KfiFolder = Path.Combine(TestHost.Folder, "attache7-kfi");
        /// <summary>
        /// Collects every mail the adaptor sends, so tests can check notifications through its
        /// messages.
        /// </summary>
        private static readonly SmtpSink Smtp;

        static Attache7Tests()
        {
            // The database directory must exist before File.Delete, which throws when the
            // directory is missing but not when only the file is.
            Directory.CreateDirectory(KfiFolder);
            Directory.CreateDirectory(Path.GetDirectoryName(AttacheDatabase));
            File.Delete(AttacheDatabase);
            // Schema and seed data are joined into one batch and run as a single command.
            attacheExecute(File.ReadAllText(Path.Combine(Repository, "stubs/odbc/attache7.sql")) + File.ReadAllText(Path.Combine(Repository, "tests/ConnectorTests/data/attache7/attache.sql")));
            Smtp = new SmtpSink();
            // Points the adaptor's mail settings at the sink's local port, so order notifications
            // land in Smtp.messages instead of leaving the machine.
            TestHost.AddAdaptor(ConnectorHostConfig.CONNECTOR_TYPE_ATTACHE7, Key, ("EmailSMTP", "127.0.0.1"), ("EmailSMTPPort", Smtp.port.ToString()), ("EmailFromAddress", "connector@example.com"), ("EmailToAddress", "accounts@example.com"));
            // Substitutes the real KFI folder into the routes before they are stored, then the
            // host starts only once all data is in place.
            TestHost.Execute(File.ReadAllText(Path.Combine(Repository, "tests/ConnectorTests/data/attache7/connector.sql")).Replace("{kfiFolder}", KfiFolder));
            TestHost.Start();
        }

        [Fact]
        public void ImportSalesOrder_WritesKfiFileIntoFolder()
        {
            // C100 is within its terms, so this import must write the file without any mail.
            string body = postOrder("5101", "C100");

            Assert.Equal(WebResultConstants.RESULT_SUCCESS, (int)JObject.Parse(body)["resultStatus"]);
            // The file name joins the sales order number with the order's locationCode, MAIN.
            string[] kfi = File.ReadAllLines(Path.Combine(KfiFolder, "weborder-5101-MAIN.kfi"));
            Assert.Equal("<KFI_version=1.0>", kfi[0]);
            Assert.Contains("\"C100\",,,", kfi);
            // Comes from the order's paymentMethod ACCOUNT.
            Assert.Contains("\"Payment:Account\",<F9>", kfi);
            // Mirrors the posted P1 line: quantity 3, price 11 inc tax, tax 3 and total 33.
            Assert.Contains("\"P1\",\"3\",\"11\", \"0\",\"3\",\"33\",\"Y\",<F9>", kfi);
            // The FREIGHT surcharge becomes a line of quantity 1, price 5.5 inc tax and tax 0.5.
            Assert.Contains("\"FREIGHT\",\"1\",\"5.5\", \"0\",\"0.5\",\"5.5\",\"Y\",<F9>", kfi);
            Assert.DoesNotContain(Smtp.messages, m => m.Contains("5101"));
        }

        [Fact]
        public void ImportSalesOrder_AccountOutsideTerms_MailsNotification()
        {
            // C200 is in dispute and over its balance, yet the KFI file is still written; the
            // notification comes on top of it.
            postOrder("5202", "C200");

            Assert.True(File.Exists(Path.Combine(KfiFolder, "weborder-5202-MAIN.kfi")));
            // Assert.Single requires exactly one mail naming this order number.
            string mail = Assert.Single(Smtp.messages, m => m.Contains("Accounting Connector Order Number: 5202"));
            Assert.Contains("Ordering Account Is Outside its Limits or In Dispute", mail);
            Assert.Contains("Status: The account has been marked in dispute.", mail);
        }

        [Fact]
        public void Products_AreActiveProductsOfMapping()
        {
            JArray records = dataRecords("getProducts?key=" + Key);

            // P2 has no barcode, so its barcode part is empty.
            Assert.Equal(new[] { "P1:Widget:9300000000011", "P2:Gadget:" }, records.Select(r => r["keyProductID"] + ":" + r["name"] + ":" + r["barcode"]));
        }

        [Fact]
        public void Taxcodes_AreTwelveRatesOfSystemFile()
        {
            JArray records = dataRecords("getTaxcodes?key=" + Key);

            Assert.Equal(12, records.Count);
            Assert.Equal("GST", (string)records[0]["taxcode"]);
            Assert.Equal(10m, (decimal)records[0]["taxcodePercentageRate"]);
            Assert.Equal("Taxcode03", (string)records[2]["taxcode"]);
        }

        [Fact]
        public void PriceLevels_AreSixLevels()
        {
            Assert.Equal(new[] { "1", "2", "3", "4", "5", "6" }, dataRecords("getPriceLevels?key=" + Key).Select(r => (string)r["keyPriceLevelID"]));
        }

        [Fact]
        public void ProductPricing_IsPriceOfEachLevel()
        {
            JArray records = dataRecords("getProductPricing?key=" + Key);

            // Two products at six price levels give the 12 records.
            Assert.Equal(12, records.Count);
            Assert.Equal(9m, (decimal)records.Single(r => (string)r["keyProductID"] == "P1" && (string)r["keyPriceLevelID"] == "2")["price"]);
        }

        [Theory]
        [InlineData("productpricing")]
        [InlineData("productaccountpricing")]
        public void PricingIncrementExport_SendsNothingWhenNoPriceChanged(string exportType)
        {
            // Each export type writes to its own file, so the two theory cases can't collide.
            string exportFile = Path.Combine(TestHost.Folder, "attache7-" + exportType + ".json");
            ConnectorServiceContract.InternalCommunicator service = new ConnectorServiceContract.InternalCommunicator();

            // The first INCREMENT run must send records, and its file is deleted so that the
            // second run's output can be told apart.
            Assert.True(service.runDataExport(Key, exportType, -1, "INCREMENT", ConnectorLibrary.EcommerceSystem.ECOMMERCE_SYSTEM_ID_ESD_JSON_FILE, 0, exportFile));
            Assert.NotEmpty(JObject.Parse(File.ReadAllText(exportFile))["dataRecords"]);
            File.Delete(exportFile);
            Assert.True(service.runDataExport(Key, exportType, -1, "INCREMENT", ConnectorLibrary.EcommerceSystem.ECOMMERCE_SYSTEM_ID_ESD_JSON_FILE, 0, exportFile));

            // No file after the second run shows that nothing was sent, because no price changed
            // between the runs.
            Assert.False(File.Exists(exportFile));
        }

        [Fact]
        public void AccountPricing_KeepsLowestPriceOfRulesInDate()
        {
            // C100/P1: fixed 7.50 beats TRADE's 10% off level 2 (8.10); P2 takes no discount (AllowDisc 0) but every
            // account's level 3 rule; C200's fixed P1 rule has expired
            Assert.Equal(new Dictionary<string, decimal> { { "C100/P1/0", 7.5m }, { "C100/P2/0", 16m }, { "C200/P2/0", 16m } }, accountPrices());
        }

        [Fact]
        public void Contracts_ArePreferredProductLists()
        {
            JObject contract = (JObject)Assert.Single(dataRecords("getUserAccountProductContracts?key=" + Key));

            Assert.Equal("preferedlist501", (string)contract["keyContractID"]);
            Assert.Equal("Preferred 501", (string)contract["description"]);
            Assert.Equal(new[] { "C100" }, contract["keyAccountIDs"].Select(a => (string)a));
            Assert.Equal(new[] { "P1", "P2" }, contract["keyProductIDs"].Select(p => (string)p));
            // expireDate is in milliseconds since the Unix epoch; the expected value is taken as
            // midnight of the contract's expiry day.
            Assert.Equal((long)(new DateTime(2030, 6, 30) - new DateTime(1970, 1, 1)).TotalMilliseconds, (long)contract["expireDate"]);
        }

        [Fact]
        public void StockQuantities_OfOneProductAndOfAll()
        {
            // obtainAll=N restricts to the one product, while obtainAll=Y with an empty product ID
            // returns every product.
            JObject p1 = (JObject)Assert.Single(dataRecords("getProductStockQuantities?key=" + Key + "&keyProductID=P1&obtainAll=N"));
            JArray all = dataRecords("getProductStockQuantities?key=" + Key + "&keyProductID=&obtainAll=Y");

            Assert.Equal(85m, (decimal)p1["qtyAvailable"]);
            Assert.Equal(20m, (decimal)p1["qtyOrdered"]);
            Assert.Equal(new[] { "P1:85", "P2:50" }, all.Select(r => r["keyProductID"] + ":" + (decimal)r["qtyAvailable"]));
        }

        [Fact]
        public void Categories_AreProductGroupsWithTheirProducts()
        {
            JObject document = get("getProductCategories?key=" + Key);

            JToken tools = document["dataRecords"].Single(r => (string)r["keyCategoryID"] == "TOOLS");
            Assert.Equal(new[] { "P1", "P2" }, tools["keyProductIDs"].Select(p => (string)p));
            Assert.Equal("Products", (string)document["categoryTreeRecords"].Single()["name"]);
        }

        [Fact]
        public void AlternateCodes_AreBarcodes()
        {
            JObject code = (JObject)Assert.Single(dataRecords("getProductAlternateCodes?key=" + Key));

            Assert.Equal("P1", (string)code["keyProductID"]);
            Assert.Equal("9300000000011", (string)code["alternateCode"]);
        }

        [Fact]
        public void Flags_MarkProductsWithSpecialPriceForEveryAccount()
        {
            JObject document = get("getProductFlags?key=" + Key);

            // Joining the records into one string also checks that P2 is the only product flagged.
            Assert.Equal("P2:SPECIAL", string.Join(",", document["dataRecords"].Select(r => r["keyProductID"] + ":" + r["keyFlagID"])));
            Assert.Equal("SPECIAL", (string)document["flagRecords"].Single()["keyFlagID"]);
        }

        [Fact]
        public void CustomerAccounts_AreCustomersOfMapping()
        {
            JArray records = dataRecords("getCustomerAccounts?key=" + Key);

            Assert.Equal(new[] { "C100:Acme Pty Ltd:2:-500:1000", "C200:Overdue Co:1:-1300:1000" }, records.Select(r => r["keyCustomerAccountID"] + ":" + r["orgName"] + ":" + r["keyPriceLevelID"] + ":" + (decimal)r["balance"] + ":" + (decimal)r["limit"]));
        }

        [Fact]
        public void WarehousesAndCombinations_AreNoneWithSuccess()
        {
            Assert.Empty(dataRecords("getProductWarehouses?key=" + Key));
            Assert.Empty(dataRecords("getProductCombinations?key=" + Key));
        }

        [Fact]
        public void CustomerAccountAddresses_AreBillingThenDeliveryAddresses()
        {
            JArray records = dataRecords("getCustomerAccountAddresses?key=" + Key);

            // Billing addresses come first and are primary, followed by delivery addresses, which
            // are not.
            Assert.Equal(new[] { "C100-B:Y:1 Main St", "C200-B:Y:9 Late Rd", "C100-D:N:Dock 4" }, records.Select(r => r["keyAddressID"] + ":" + r["isPrimary"] + ":" + r["address1"]));
        }

        [Fact]
        public void CustomerAccountStatus_ReportsDisputeBalanceAndTerms()
        {
            JObject account = (JObject)Assert.Single(dataRecords("getCustomerAccountStatus?key=" + Key + "&keyCustomerAccountID=C200&checkOnHold=Y&checkBalance=Y&checkTerms=Y"));

            Assert.Equal("Y", (string)account["isOnHold"]);
            Assert.Equal("Y", (string)account["isOutsideBalance"]);
            Assert.Equal(-1300m, (decimal)account["balance"]);
            Assert.Equal("NDAE", (string)account["termsType"]);
            Assert.Equal("30", (string)account["termsValue1"]);
        }

        [Fact]
        public void SalesReps_AreSalesRepsOfMapping()
        {
            Assert.Equal(new[] { "R1:Rita Rep", "R2:Sam Sales" }, dataRecords("getSalesReps?key=" + Key).Select(r => r["keySalesRepID"] + ":" + r["name"]));
        }

        [Fact]
        public void CustomerAccountEnquiry_InvoicesAndPaymentsOfAccount()
        {
            // The query ends with an empty recordType, so appending INVOICE, PAYMENT or
            // TRANSACTION completes it.
            string query = "getCustomerAccountEnquiry?adaptorKey=&adaptorPassword=&keyCustomerAccountID=C100&beginDate=0&endDate=0&pageNumber=1&numberOfRecords=10&outstandingRecords=false&searchString=&keyRecordIDs=&searchType=&recordType=";

            JObject invoice = (JObject)Assert.Single(get(query + "INVOICE")["invoiceRecords"]);
            JObject payment = (JObject)Assert.Single(get(query + "PAYMENT")["paymentRecords"]);
            JArray transactions = (JArray)get(query + "TRANSACTION")["transactionRecords"];

            Assert.Equal("INV1001", (string)invoice["invoiceNumber"]);
            Assert.Equal(100m, (decimal)invoice["totalExTax"]);
            Assert.Equal("SO900", (string)invoice["referenceNumber"]);
            Assert.Equal("PAY1", (string)payment["paymentID"]);
            Assert.Equal(-50m, (decimal)payment["totalAmount"]);
            Assert.Equal(110m, (decimal)transactions.Single(t => (string)t["description"] == "Invoice")["debitAmount"]);
            // The last transaction carries the account's running balance.
            Assert.Equal(-440m, (decimal)transactions.Last()["balance"]);
        }

        [Fact]
        public void SupplierAccounts_AreSuppliersOfMapping()
        {
            // The supplier endpoints are called without a key query parameter, although Key is
            // still passed to TestHost.Get.
            JObject supplier = (JObject)Assert.Single(dataRecords("getSupplierAccounts"));

            Assert.Equal("S1", (string)supplier["keySupplierAccountID"]);
            Assert.Equal("Parts Supplier", (string)supplier["orgName"]);
        }

        [Fact]
        public void SupplierAccountAddresses_AreSupplierAddressesOfMapping()
        {
            JObject address = (JObject)Assert.Single(dataRecords("getSupplierAccountAddresses"));

            Assert.Equal("S1", (string)address["keySupplierAccountID"]);
            Assert.Equal("7 Factory Ln", (string)address["address1"]);
        }

        [Fact]
        public void SupplierAccountEnquiry_PurchaseOrdersAndOneWithItsLines()
        {
            JObject order = (JObject)Assert.Single(get("getSupplierAccountEnquiry?keySupplierAccountID=S1&recordType=ORDER_PURCHASE&beginDate=0&endDate=0&pageNumber=1&numberOfRecords=10&outstandingRecords=&searchString=&keyRecordIDs=&searchType=&orderByField=&orderByDirection=")["orderPurchaseRecords"]);
            // keyRecordID 2001 fetches the one purchase order with its lines and comment, which
            // the enquiry above lists without them.
            JObject record = (JObject)Assert.Single(get("getSupplierAccountRecord?keySupplierAccountID=S1&recordType=ORDER_PURCHASE&keyRecordID=2001")["orderPurchaseRecords"]);

            Assert.Equal("PO2001", (string)order["orderNumber"]);
            Assert.Equal(200m, (decimal)order["totalExTax"]);
            JObject line = (JObject)Assert.Single(record["lines"]);
            Assert.Equal(200m, (decimal)line["totalPriceExTax"]);
            Assert.Equal("Deliver to back door", (string)record["comment"]);
        }

        [Fact]
        public void AdaptorStatus_ConnectsToAttache()
        {
            JObject status = get("getConnectorStatus?key=" + Key);

            Assert.Equal(WebResultConstants.RESULT_SUCCESS, (int)status["adaptorStatus"]);
            Assert.Equal("successfully connected to Attache", (string)status["message"]);
        }

        [Fact]
        public void SpecialPriceRule_QuantityTiersGiveAPricePerQuantity()
        {
            // The rule gives price code 9 prices of 15 up to quantity 5 and 14 up to quantity 10,
            // keyed by those quantities. The account-wide level 3 rule still gives 16 at quantity
            // 0.
            Dictionary<string, decimal> prices = accountPrices("(2, 10, 'C100', 10, 'P2', 5, 9, 15, 0, 0, 0, 0, 10, 9, 14, 0, 0, 0, 0)");

            Assert.Equal(15m, prices["C100/P2/5"]);
            Assert.Equal(14m, prices["C100/P2/10"]);
            Assert.Equal(16m, prices["C100/P2/0"]);
        }

        [Fact]
        public void SpecialPriceRule_AccountCategoryAndProductPriceCategoryAdjustAccountLevel()
        {
            // price code 0 is the account's level (C100: level 2, 9.00) for the accounts of Cat RETAIL and the products
            // of PriceCat A, less 1
            Dictionary<string, decimal> prices = accountPrices("(1, 30, 'RETAIL', 20, 'A', 1, 0, 0, 0, 1, 0, 0, NULL, NULL, NULL, NULL, NULL, NULL, NULL)");

            Assert.Equal(8m, prices["C100/P1/1"]);
            // The rule must not apply to C200, which gets no quantity-1 price.
            Assert.False(prices.ContainsKey("C200/P1/1"));
        }

        [Fact]
        public void SpecialPriceRule_DiscountCodeTakesProductPercentageOffAccountLevel()
        {
            // disc code 2 is P1's DiscPerc2 (10%) off C200's level 1 price (10.00)
            Dictionary<string, decimal> prices = accountPrices("(1, 10, 'C200', 10, 'P1', 3, 0, 0, 0, 0, 2, 0, NULL, NULL, NULL, NULL, NULL, NULL, NULL)");

            // 10.00 less 10% gives 9.00 at the rule's quantity 3.
            Assert.Equal(9m, prices["C200/P1/3"]);
        }

        [Fact]
        public void SpecialPriceRule_PriceIgnoresDiscountOfSameRule()
        {
            // The rule's fixed 12 wins, although disc code 9 at 50% on the same tier would have
            // made it 6.
            Dictionary<string, decimal> prices = accountPrices("(1, 10, 'C200', 10, 'P1', 4, 9, 12, 0, 0, 9, 50, NULL, NULL, NULL, NULL, NULL, NULL, NULL)");

            Assert.Equal(12m, prices["C200/P1/4"]);
        }

        /// <summary>
        /// The account prices by "account/product/quantity", with the given PRODUCT_SPECIAL_PRICES rows (LevelNum,
        /// CustomerType, Customer, ProductType, Product, then tiers 1 and 2) added for the call only.
        /// </summary>
        private static Dictionary<string, decimal> accountPrices(params string[] ruleRows)
        {
            // With no rows given, as in AccountPricing_KeepsLowestPriceOfRulesInDate, only the
            // seed rules apply.
            if (ruleRows.Length > 0)
            {
                attacheExecute("INSERT INTO PRODUCT_SPECIAL_PRICES (LevelNum, CustomerType, Customer, ProductType, Product, MaxQty1, PriceCode1, Price1, PriceAdd1, PriceReduce1, DiscCode1, DiscPerc1, MaxQty2, PriceCode2, Price2, PriceAdd2, PriceReduce2, DiscCode2, DiscPerc2) VALUES " + string.Join(", ", ruleRows));
            }
            try
            {
                // A record without a quantity is keyed with 0, so C100's P1 price becomes
                // "C100/P1/0". ToDictionary throws if two records share a key, which fails the
                // test.
                return dataRecords("getProductAccountPricing?key=" + Key).ToDictionary(r => r["keyAccountID"] + "/" + r["keyProductID"] + "/" + (decimal)(r["quantity"] ?? 0), r => (decimal)r["price"]);
            }
            finally
            {
                // Runs even when the request or its assertion fails, so later tests see only the
                // seed rules. The delete keeps rowids 1 to 4, where the seed rows are expected to
                // sit.
                attacheExecute("DELETE FROM PRODUCT_SPECIAL_PRICES WHERE rowid > 4");
            }
        }

        private static string postOrder(string salesOrderNumber, string customerAccountCode)
        {
            // The order number fills both salesOrderNumber and the WEB- code, and the customer
            // code is inserted as given. Each order has one P1 line and one FREIGHT surcharge.
            string order = "{\"dataRecords\":[{\"salesOrderCode\":\"WEB-" + salesOrderNumber + "\",\"salesOrderNumber\":\"" + salesOrderNumber + "\",\"customerAccountCode\":\"" + customerAccountCode + "\",\"locationCode\":\"MAIN\","
                + "\"deliveryOrgName\":\"Acme\",\"deliveryAddress1\":\"1 Main St\",\"deliveryRegionName\":\"NSW\",\"deliveryPostcode\":\"2000\",\"deliveryContact\":\"Jo\",\"salesRepCode\":\"R1\",\"instructions\":\"Side gate\",\"purchaseOrderNumber\":\"PO-1\",\"paymentMethod\":\"ACCOUNT\",\"freightCarrierCode\":\"TNT\","
                + "\"lines\":[{\"lineType\":\"PRODUCT\",\"productCode\":\"P1\",\"quantity\":3,\"priceIncTax\":11,\"priceTotalTax\":3,\"priceTotalIncTax\":33}],"
                + "\"surcharges\":[{\"surchargeCode\":\"FREIGHT\",\"priceIncTax\":5.5,\"priceTax\":0.5}]}]}";
            // Only the HTTP status is checked here; callers check resultStatus in the returned
            // body.
            string body = TestHost.Post("importSalesOrders?key=" + Key, Key, order, out HttpStatusCode status);
            Assert.Equal(HttpStatusCode.OK, status);
            return body;
        }

        private static JObject get(string pathAndQuery)
        {
            JObject document = JObject.Parse(TestHost.Get(pathAndQuery, Key));
            // On failure the adaptor's message becomes the assertion text, so the cause shows in
            // the test output.
            Assert.True((int)document["resultStatus"] == WebResultConstants.RESULT_SUCCESS, (string)document["message"]);
            return document;
        }

        private static JArray dataRecords(string pathAndQuery)
        {
            return (JArray)get(pathAndQuery)["dataRecords"];
        }

        private static void attacheExecute(string sql)
        {
            // Each call opens and disposes its own connection, so no connection stays open between
            // statements or tests.
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + AttacheDatabase))
            {
                connection.Open();
                using (SQLiteCommand command = new SQLiteCommand(sql, connection))
                {
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
