/*
 * Checks the adaptor end to end: requests go through the test host's REST service, and results are
 * read straight from the RetailManager database over ODBC. The static constructor runs once for
 * the class: it runs the start script, registers the adaptor, loads its settings and starts the
 * host, and if it throws, every test in the class fails. xUnit builds a new instance for each
 * test, so the instance constructor reloads the schema and the records before each one, and a test
 * may change rows without affecting the next. Results are compared as strings built by text and
 * rows.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using ConnectorLibrary;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ConnectorTests
{
    /// <summary>
    /// AdaptorMYOBRM12 (connector type 3) through the REST service, reading and writing the MYOB RetailManager stand-in
    /// (PostgreSQL started by stubs/MYOBRM12DB/start.sh; DSN MYOBRM12 of stubs/odbc/myobrm12.ini, needs ODBCINI, and the
    /// host in an Australian English culture, LANG=en_AU.UTF-8, as .ci/test runs it), which
    /// each test refills from stubs/MYOBRM12DB/schema.sql and data/myobrm12/records.sql, with the adaptor's settings,
    /// data mappings and routes from data/myobrm12/adaptor.sql.
    /// </summary>
    public class MYOBRM12Tests
    {
        /// <summary>
        /// The adaptor key, sent as the key query parameter and passed to TestHost with each
        /// request.
        /// </summary>
        private const string Key = "MYOBRM12";
        private const string RetailManager = "DSN=MYOBRM12;UID=rm12;PWD=rm12";
        /// <summary>
        /// The enquiry query for customer 1's invoices with no date range; tests append the paging
        /// and key parameters, or swap the zero date pair for real bounds.
        /// </summary>
        private const string Enquiry = "getCustomerAccountEnquiry?adaptorKey=&adaptorPassword=&keyCustomerAccountID=1&recordType=INVOICE&beginDate=0&endDate=0&outstandingRecords=false&searchString=&searchType=";
        /// <summary>
        /// One level above the build output folder; the start script, the schema and the test data
        /// are all found from here.
        /// </summary>
        private static readonly string Repository = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".."));

        static MYOBRM12Tests()
        {
            // UseShellExecute false starts bash directly. WaitForExit holds back the host until
            // the script has finished, and a nonzero exit code fails the type initializer.
            using (Process start = Process.Start(new ProcessStartInfo("bash", Path.Combine(Repository, "stubs/MYOBRM12DB/start.sh")) { UseShellExecute = false }))
            {
                start.WaitForExit();
                Assert.Equal(0, start.ExitCode);
            }
            // The adaptor row is added and adaptor.sql is run before Start, so the settings,
            // mappings and routes are in the host's database when it starts.
            TestHost.AddAdaptor(ConnectorHostConfig.CONNECTOR_TYPE_MYOBRM12, Key);
            TestHost.Execute(File.ReadAllText(Path.Combine(Repository, "tests/ConnectorTests/data/myobrm12/adaptor.sql")));
            TestHost.Start();
        }

        public MYOBRM12Tests()
        {
            // The schema script runs first so that the records script has its tables.
            retailManagerExecute(File.ReadAllText(Path.Combine(Repository, "stubs/MYOBRM12DB/schema.sql")));
            retailManagerExecute(File.ReadAllText(Path.Combine(Repository, "tests/ConnectorTests/data/myobrm12/records.sql")));
        }

        [Fact]
        public void ImportSalesOrder_WritesOrderLinesKitComponentsSurchargeStockAuditAndPromotion()
        {
            // A null change posts order.json unchanged.
            postOrder(null);

            // sent on the 20th, read as day/month in the host's Australian culture
            string sent = new DateTime(2024, 6, 20, 6, 13, 20, DateTimeKind.Utc).ToLocalTime().ToString(CultureInfo.InvariantCulture);
            // text(order, 1) skips salesorder_id, which is kept only to find the order's address,
            // lines, audit and promotion rows.
            DataRow order = retailManagerQuery("SELECT salesorder_id, customer_id, transaction, total_inc, comments, status, salesorder_date FROM SalesOrder WHERE custom = 'WEB1001-PO77'").Rows.Cast<DataRow>().Single();
            Assert.Equal("1|SO|125.9|Instruction: Leave at the gate; Credit Card, Receipt: R123|0|" + sent, text(order, 1));
            int id = Convert.ToInt32(order[0]);
            Assert.Equal("Jane Smith|Green Thumbs|1 Garden St|Unit 2|Springfield NSW|2000", text(retailManagerQuery("SELECT attention, companyname, addr3, suburb, state, postcode FROM SalesOrderAddress WHERE salesorder_id = " + id).Rows[0]));
            // the kit line (3) is followed by its components, priced by their share of the kit's components' sell prices;
            // cost_inc is the cost with the line's tax ratio (12.5% on the first line)
            Assert.Equal(new[] { "2|101|32|36|2|0|22.5", "3|103|49|53.9|1|0|26.4", "4|102|2.5|2.75|2|3|2", "5|101|44|48.4|1|3|22", "6|900|10|11|1|0|11" },
                rows("SELECT line_id, stock_id, sell_ex, sell_inc, quantity, parentline_id, cost_inc FROM SalesOrderLine WHERE salesorder_id = " + id + " ORDER BY line_id"));
            // Stock 101 starts at quantity 12 with 2 on order, as the rollback test reads it. The
            // order's own spade line of 2 gives 12 - 2 = 10 and 2 + 2 = 4, while the kit's spade
            // component moves neither figure.
            Assert.Equal(new[] { "101|10|4", "103|0|1" }, rows("SELECT stock_id, quantity, salesorder_qty FROM Stock WHERE stock_id IN (101, 103) ORDER BY stock_id"));
            // Audit records -2 for the spade line and -1 for the kit, both as TS, and nothing for
            // the kit's components.
            Assert.Equal(new[] { "101|-2|TS", "103|-1|TS" }, rows("SELECT stock_id, movement, tran_type FROM Audit WHERE source_id = " + id + " ORDER BY audit_id"));
            // rrp_gp 39.1111 is the rrp of 44 divided by the line's tax ratio of 1.125, that is 36
            // over 32.
            Assert.Equal("11|101|36|32|39.1111|" + sent, text(retailManagerQuery("SELECT promotions_items_id, stock_id, sell_inc, sell_inc_gp, rrp_gp, activity_date FROM Promotion_Activity WHERE type_id = " + id).Rows.Cast<DataRow>().Single()));
            // the kit's components keep their own units; the promotion's rrp is the spade's stock price with tax
            Assert.Equal(new[] { "102|2", "101|0" }, rows("SELECT stock_id, unitof_measure FROM SalesOrderLine WHERE parentline_id = 3 AND salesorder_id = " + id + " ORDER BY line_id"));
            Assert.Equal(new[] { "44" }, rows("SELECT rrp FROM Promotion_Activity WHERE type_id = " + id));
        }

        [Fact]
        public void ImportSalesOrder_DropshipQuoteIsMarkedByNoteTransactionAndStatus()
        {
            // With isDropship Y, the custom reference gains DS, the transaction is QU with status
            // 3, and the comment starts with Web Quote. and leaves out the payment text.
            postOrder(order => { order["isDropship"] = "Y"; order["paymentStatus"] = "QUOTE"; order["paymentMethod"] = "QUOTE"; });

            Assert.Equal(new[] { "QU|3|Instruction: Web Quote. Leave at the gate;" }, rows("SELECT transaction, status, comments FROM SalesOrder WHERE custom = 'WEB1001DS-PO77'"));
            // a quote is told by its payment method alone
            postOrder(order => { order["salesOrderCode"] = "WEB1002"; order["salesOrderNumber"] = "1002"; order["paymentMethod"] = "QUOTE"; });
            Assert.Equal(new[] { "QU|3" }, rows("SELECT transaction, status FROM SalesOrder WHERE custom = 'WEB1002-PO77'"));
        }

        [Fact]
        public void ImportSalesOrder_SurchargeWithoutStockItem_RollsBackTheWholeOrder()
        {
            // NOSUCH names no stock item. The checks then find no order header, no lines, and
            // stock 101 back at its loaded 12 and 2, so the whole order was undone together.
            postOrder(order => order["surcharges"][0]["surchargeCode"] = "NOSUCH");

            Assert.Empty(rows("SELECT * FROM SalesOrder"));
            Assert.Empty(rows("SELECT * FROM SalesOrderLine"));
            Assert.Equal(new[] { "12|2" }, rows("SELECT quantity, salesorder_qty FROM Stock WHERE stock_id = 101"));
        }

        [Fact]
        public void Products_ActiveStockWithKitFlagAndUnit()
        {
            JArray records = dataRecords("getProducts?key=" + Key);

            // Stock 104, which the pricing tests price, is not among the products.
            Assert.Equal(new[] { "101:SPADE:Each:N", "102:SEED:Gram:N", "103:KIT:Each:Y", "900:FREIGHT:Each:N" }, records.Select(r => r["keyProductID"] + ":" + r["productCode"] + ":" + r["unit"] + ":" + r["isKitted"]));
        }

        [Fact]
        public void Taxcodes_ComeWithTheirRates()
        {
            // A missing rate is counted as 0.
            Assert.Equal(new[] { "GST:10", "FRE:0" }, dataRecords("getTaxcodes?key=" + Key).Select(r => r["keyTaxcodeID"] + ":" + ((decimal?)r["taxcodePercentageRate"] ?? 0m)));
        }

        [Fact]
        public void StockQuantities_OneProductReservesOrdersAndLaybysAKitCountsItsComponents()
        {
            // With obtainAll=N and a key, only that product is returned.
            JObject spade = (JObject)Assert.Single(dataRecords("getProductStockQuantities?key=" + Key + "&keyProductID=101&obtainAll=N"));
            JArray kit = dataRecords("getProductStockQuantities?key=" + Key + "&keyProductID=103&obtainAll=N");
            JArray all = dataRecords("getProductStockQuantities?key=" + Key + "&keyProductID=&obtainAll=Y");

            Assert.Equal("12:3", (decimal)spade["qtyAvailable"] + ":" + (decimal)spade["qtyReserved"]);
            // 12 spades at 1 a kit, 100 seed packets at 2 a kit
            Assert.Equal(new[] { 12m, 50m }, kit.Select(r => (decimal)r["qtyAvailable"]));
            // With obtainAll=Y, the spade shows 9 available, which is 12 less its 3 reserved; the
            // single lookup above reports the 12 and the 3 separately.
            Assert.Equal(new[] { "101:9", "102:100" }, all.Take(2).Select(r => r["keyProductID"] + ":" + (decimal)r["qtyAvailable"]));
            Assert.Equal(3m, (decimal)all[0]["qtyReserved"]);
        }

        [Fact]
        public void Flags_OneMappingPerProductFlagAndOneRecordPerFlag()
        {
            JObject document = get("getProductFlags?key=" + Key);

            // There is one record per product and flag pair, while flagRecords lists each flag
            // once.
            Assert.Equal(new[] { "101:NEW", "101:SALE", "102:SALE" }, document["dataRecords"].Select(r => r["keyProductID"] + ":" + r["keyFlagID"]));
            Assert.Equal(new[] { "NEW", "SALE" }, document["flagRecords"].Select(r => (string)r["keyFlagID"]));
        }

        [Fact]
        public void Kits_AreThePackageComponents()
        {
            Assert.Equal(new[] { "103:101:1", "103:102:2" }, dataRecords("getProductKits?key=" + Key).Select(r => r["keyKitProductID"] + ":" + r["keyComponentProductID"] + ":" + (decimal)r["quantity"]));
        }

        [Fact]
        public void Categories_CategoryUnderDepartmentOrDepartmentUnderRoot()
        {
            // A category's parent is its department name, and a department without a category
            // hangs under 1.
            JObject document = get("getProductCategories?key=" + Key);
            Assert.Equal(new[] { "Digging<Tools:101", "Seeds<Garden:102", "Garden<1:103", "Tools<1:900" },
                document["dataRecords"].Select(r => r["keyCategoryID"] + "<" + r["keyCategoryParentID"] + ":" + string.Join(",", r["keyProductIDs"])));
            // the mapped tree key gives one tree record
            Assert.Equal("RM", (string)Assert.Single(document["categoryTreeRecords"])["keyCategoryTreeID"]);

            // a department name with a space gives its categories the same safe parent key as its own
            retailManagerExecute("INSERT INTO Departments (dept_id, dept_name) VALUES (3, 'Lawn Care'); INSERT INTO Stock (stock_id, Barcode, dept_id, cat1) VALUES (105, 'MOWER', 3, 'Mowers')");
            Assert.Contains("Mowers<Lawn_Care:105", dataRecords("getProductCategories?key=" + Key).Select(r => r["keyCategoryID"] + "<" + r["keyCategoryParentID"] + ":" + string.Join(",", r["keyProductIDs"])));
        }

        [Fact]
        public void CustomerAccounts_GradeBecomesThePriceLevelAfterDefault()
        {
            Assert.Equal(new[] { "1:C001:Jane Smith:2", "2:C002:Tom Jones:1" },
                dataRecords("getCustomerAccounts?key=" + Key).Select(r => r["keyCustomerAccountID"] + ":" + r["customerAccountCode"] + ":" + r["contactName"] + ":" + r["keyPriceLevelID"]));
        }

        [Fact]
        public void CustomerAccountStatus_ReachesRetailManagerWhereLimitIsAReservedWord()
        {
            // TestHost.Get is called directly because get would fail on the error status this test
            // expects; the database's error text is taken from the newest matching connector_log
            // row.
            JObject document = JObject.Parse(TestHost.Get("getCustomerAccountStatus?key=" + Key + "&keyCustomerAccountID=1&checkOnHold=Y&checkBalance=Y&checkTerms=Y", Key));

            Assert.Equal(WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING, (int)document["resultStatus"]);
            Assert.Contains("syntax error at or near \"limit\"", (string)TestHost.Query("SELECT TechnicalMessage FROM connector_log WHERE Message LIKE 'Error whilst trying to obtain user account status%' ORDER BY ConnectorLog_id DESC").Rows[0][0]);
        }

        [Fact]
        public void Pricing_PromotionAtEveryLevelOtherwiseCategoryThenGlobalRules()
        {
            // Worked through: 32 is 44 less 20%, which is 35.2, without 10% tax. For the seeds,
            // level 2 is 5 × 0.9 = 4.5 and level 3 is a cost of 2 plus half, 3.
            string[] prices = levelPrices();

            // spade: promotion 1, 20% off 44 inc tax; seeds: level A 10% off (category), level B cost plus 50% (global);
            // kit: its components' inc-tax sell prices, level B their cost plus 50%
            Assert.Equal(new[] { "101:1:32:P1", "101:2:32:P1", "101:3:32:P1", "101:4:32:P1", "101:5:32:P1" }, prices.Where(p => p.StartsWith("101")));
            Assert.Equal(new[] { "102:1:5:", "102:2:4.5:", "102:3:3:", "102:4:5:", "102:5:5:" }, prices.Where(p => p.StartsWith("102")));
            Assert.Equal(new[] { "103:1:54:", "103:2:54:", "103:3:36:", "103:4:54:", "103:5:54:" }, prices.Where(p => p.StartsWith("103")));
            // Freight, stock 900, gets no price record at any level.
            Assert.DoesNotContain(prices, p => p.StartsWith("900"));
        }

        [Fact]
        public void Pricing_ProductRulesComeBeforeCategoryAndGlobalRules()
        {
            // default: inc-tax price 6.6 (tax free), A: none (category's 10% off), B: cost plus 4, C: 0.5 off, D: none (global none)
            retailManagerExecute("INSERT INTO Pricing_Stock (stock_id, DefaultRule, RuleA, RuleB, RuleC, RuleD, DefaultValue, ValueA, ValueB, ValueC, ValueD) VALUES (102, 3, 0, 5, 2, 0, 6.6, 0, 4, 0.5, 0)");

            // Level 1 follows the default rule and levels 2 to 5 follow rules A to D.
            Assert.Equal(new[] { "102:1:6.6:", "102:2:4.5:", "102:3:6:", "102:4:4.5:", "102:5:5:" }, levelPrices().Where(p => p.StartsWith("102")));
        }

        [Fact]
        public void Pricing_PromotionAmountAndSetPrice_EndedPromotionsLeftOut()
        {
            // rake: 2 off 11 inc tax; seeds: set to 8.8 (tax free), its ended promotion 2 left out
            retailManagerExecute("INSERT INTO Promotions (promotion_id, pricing_type, pricing_value, status, start_date, end_date) VALUES (3, 1, -2, 1, now() - interval '1 day', now() + interval '1 day'), (4, 2, 8.8, 1, now() - interval '1 day', now() + interval '1 day');" +
                " INSERT INTO Promotion_Items (items_id, promotion_id, stock_id, status) VALUES (13, 3, 104, true), (14, 4, 102, true)");
            string[] prices = levelPrices();

            // Worked through: 11 less 2 is 9, and 9 / 1.1 without tax is 8.1818 after levelPrices
            // rounds to four places.
            Assert.Contains("104:1:8.1818:P3", prices);
            // The set price of 8.8 stays as set because the seeds are tax free, and promotion 4 is
            // used in place of the ended promotion 2.
            Assert.Contains("102:1:8.8:P4", prices);
        }

        [Fact]
        public void CustomerAccountEnquiry_InvoicesNewestFirstAndOneWithItsLines()
        {
            // getCustomerAccountRecord takes one key and returns that single invoice with its
            // lines.
            JArray invoices = (JArray)get(Enquiry + "&pageNumber=1&numberOfRecords=10&keyRecordIDs=")["invoiceRecords"];
            JObject invoice = (JObject)Assert.Single(get("getCustomerAccountRecord?adaptorKey=&adaptorPassword=&keyCustomerAccountID=1&recordType=INVOICE&keyRecordID=5001")["invoiceRecords"]);

            Assert.Equal(new[] { "5002:55", "5001:110" }, invoices.Select(r => r["invoiceNumber"] + ":" + (decimal)r["totalIncTax"]));
            // invoiceDate arrives as Unix milliseconds.
            Assert.Equal(new DateTime(2024, 4, 1, 11, 30, 0, DateTimeKind.Utc), DateTimeOffset.FromUnixTimeMilliseconds((long)invoices[0]["invoiceDate"]).UtcDateTime);
            Assert.Equal(new[] { "SPADE:2:80", "SEED:6:30" }, invoice["lines"].Select(l => l["lineItemCode"] + ":" + (decimal)l["quantityOrdered"] + ":" + (decimal)l["totalPriceIncTax"]));
        }

        [Fact]
        public void CustomerAccountEnquiry_PagesAndPicksInvoicesByKeyOrDates()
        {
            // Both bounds are local midnights, because DateTimeOffset reads a DateTime of
            // unspecified kind at the local offset, and are turned into Unix milliseconds.
            string dates = "beginDate=" + new DateTimeOffset(new DateTime(2024, 2, 15)).ToUnixTimeMilliseconds() + "&endDate=" + new DateTimeOffset(new DateTime(2024, 3, 15)).ToUnixTimeMilliseconds();

            // With pages of one record, newest first, page 2 holds the older invoice.
            Assert.Equal(new[] { "5001" }, get(Enquiry + "&pageNumber=2&numberOfRecords=1&keyRecordIDs=")["invoiceRecords"].Select(r => (string)r["keyInvoiceID"]));
            // The non-numeric key abc is passed over, and the call still succeeds.
            Assert.Equal(new[] { "5001" }, get(Enquiry + "&pageNumber=1&numberOfRecords=10&keyRecordIDs=5001,abc")["invoiceRecords"].Select(r => (string)r["keyInvoiceID"]));
            // The date pair replaces the zeros, which leaves only invoice 5001 in the range.
            Assert.Equal(new[] { "5001" }, get(Enquiry.Replace("beginDate=0&endDate=0", dates) + "&pageNumber=1&numberOfRecords=10&keyRecordIDs=")["invoiceRecords"].Select(r => (string)r["keyInvoiceID"]));
        }

        [Fact]
        public void SupplierAccounts_FromSuppliers()
        {
            Assert.Equal(new[] { "1:Seed Wholesalers:Ann Lee" }, dataRecords("getSupplierAccounts").Select(r => r["keySupplierAccountID"] + ":" + r["orgName"] + ":" + r["contactName"]));
        }

        [Fact]
        public void AdaptorStatus_ConnectsToRetailManager()
        {
            JObject status = get("getConnectorStatus?key=" + Key);

            // adaptorStatus must equal the success code, which shows that the adaptor reached the
            // database.
            Assert.Equal(WebResultConstants.RESULT_SUCCESS, (int)status["adaptorStatus"]);
        }

        /// <summary>keyProductID:keyPriceLevelID:price:P and the promotion ID of each price record</summary>
        private static string[] levelPrices()
        {
            // Prices are rounded to four places with trailing zeros dropped. referenceType and
            // referenceID are joined, giving P1 for promotion 1 and nothing when a price has no
            // promotion.
            return dataRecords("getProductPricing?key=" + Key).Select(r => r["keyProductID"] + ":" + r["keyPriceLevelID"] + ":" + ((decimal)r["price"]).ToString("0.####", CultureInfo.InvariantCulture) + ":" + r["referenceType"] + r["referenceID"]).ToArray();
        }

        private static void postOrder(Action<JObject> change)
        {
            // order.json is read afresh on each call, so a change made by one post never carries
            // into the next.
            JObject document = JObject.Parse(File.ReadAllText(Path.Combine(Repository, "tests/ConnectorTests/data/myobrm12/order.json")));
            // change edits the first data record in place before posting, and null posts the file
            // as it stands.
            change?.Invoke((JObject)document["dataRecords"][0]);
            // TestHost.Post returns the body and gives the HTTP status through the out parameter,
            // and the test requires both a 200 status and a success resultStatus.
            string body = TestHost.Post("importSalesOrders?key=" + Key, Key, document.ToString(), out HttpStatusCode status);
            Assert.Equal(HttpStatusCode.OK, status);
            Assert.Equal(WebResultConstants.RESULT_SUCCESS, (int)JObject.Parse(body)["resultStatus"]);
        }

        private static JObject get(string pathAndQuery)
        {
            JObject document = JObject.Parse(TestHost.Get(pathAndQuery, Key));
            // Any non-success status fails the test with the document's message.
            Assert.True((int)document["resultStatus"] == WebResultConstants.RESULT_SUCCESS, (string)document["message"]);
            return document;
        }

        private static JArray dataRecords(string pathAndQuery)
        {
            // A document without dataRecords gives an empty array, so callers can select and count
            // without a null check.
            return (JArray)get(pathAndQuery)["dataRecords"] ?? new JArray();
        }

        private static void retailManagerExecute(string sql)
        {
            // Each call opens and disposes its own connection, and the SQL text may hold several
            // statements, as the schema and records scripts do.
            using (OdbcConnection connection = new OdbcConnection(RetailManager))
            using (OdbcCommand command = new OdbcCommand(sql, connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        private static DataTable retailManagerQuery(string sql)
        {
            using (OdbcConnection connection = new OdbcConnection(RetailManager))
            using (OdbcDataAdapter adapter = new OdbcDataAdapter(sql, connection))
            {
                // Fill opens and closes the connection itself, so no Open call is needed here.
                DataTable table = new DataTable();
                adapter.Fill(table);
                return table;
            }
        }

        /// <summary>Each row's values from the given column on, joined by |, numbers without trailing zeros.</summary>
        private static string[] rows(string sql)
        {
            // rows uses every column, starting from the first.
            return retailManagerQuery(sql).Rows.Cast<DataRow>().Select(r => text(r)).ToArray();
        }

        private static string text(DataRow row, int firstColumn = 0)
        {
            // Decimals use 0.####, so 125.90 becomes 125.9 and 39.11111 becomes 39.1111; other
            // values go through Convert.ToString with the invariant culture, which turns DBNull
            // into an empty string.
            return string.Join("|", row.ItemArray.Skip(firstColumn).Select(v => v is decimal d ? d.ToString("0.####", CultureInfo.InvariantCulture) : Convert.ToString(v, CultureInfo.InvariantCulture)));
        }
    }
}
