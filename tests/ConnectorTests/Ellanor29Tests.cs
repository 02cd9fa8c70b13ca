/*
 * Runs the Ellanor29 adaptor end to end against a running connector host. The static constructor
 * first builds the folders, then recreates the SQLite Ellanor database from a schema script and a
 * data script, and starts an invoice receiver on a free port. It then loads the connector SQL with
 * folder and port placeholders filled in, looks up the adaptor id and starts the host, once for
 * the whole class. Each test drives the host over HTTP through get, dataRecords, postOrder and
 * runRoutine, then checks the DataConnect folder, the routine folders, Ellanor tables (via
 * ellanorExecute and ellanorRows), connector tables or the receiver's posted list. All tests share
 * one database and one set of folders, so tests that change Ellanor rows restore them in a finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows.Forms;
using Ellanor29InvoicePost;
using ConnectorLibrary;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ConnectorTests
{
    /// <summary>
    /// AdaptorEllanor29 (connector type 5) through the REST service, reading the Ellanor stand-in database (schema
    /// stubs/odbc/ellanor29.sql, DSN Ellanor29 of stubs/odbc/ellanor29.ini, needs ODBCINI) filled from
    /// data/ellanor29/ellanor.sql, with the adaptor's settings, data mappings, routes and routines from
    /// data/ellanor29/connector.sql on the routine types of AdaptorEllanor29/database/ellanor29_routine_types.sql;
    /// xCBL invoices are posted to the stand-in receiver of stubs/Ellanor29InvoicePost.
    /// </summary>
    public class Ellanor29Tests
    {
        /// <summary>
        /// Sent both as the key query value and as the credential argument of every TestHost
        /// request; the settings form and routine lookups use the adaptor found under the key
        /// 'ellanor29'.
        /// </summary>
        private const string Key = "ell29key";
        /// <summary>
        /// SQLite file the static constructor deletes and rebuilds on each run; ellanorExecute and
        /// ellanorRows open it directly to seed, change or read rows outside the adaptor.
        /// </summary>
        private const string EllanorDatabase = "/tmp/connector-odbc/ellanor29.db";
        /// <summary>
        /// Parent of the test binaries' base folder; every script and sample path below is joined
        /// onto it, so the binaries must sit one level under the repository root.
        /// </summary>
        private static readonly string Repository = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".."));
        /// <summary>
        /// Folder that receives DataConnect order files. Tests find their own file by carrier code
        /// or by content, because files from other tests stay here.
        /// </summary>
        private static readonly string DataConnectFolder = Path.Combine(TestHost.Folder, "ellanor29-dataconnect");
        private static readonly string RoutineFolder = Path.Combine(TestHost.Folder, "ellanor29-routines");
        // the xCBL routine takes the account from between the first two dashes of the order file's name, whatever dashes its folder has
        private static readonly string XcblFolder = Path.Combine(TestHost.Folder, "ellanor29-xcbl");
        /// <summary>
        /// Started once and never cleared, so its posted list collects every invoice posted by any
        /// test; assertions look for a distinctive RefNum rather than counting posts.
        /// </summary>
        private static readonly InvoicePostServer InvoiceReceiver;
        /// <summary>
        /// Read from connector_adaptor after connector.sql has run; used to pick routines by label
        /// and to open the settings form.
        /// </summary>
        private static readonly int AdaptorID;

        static Ellanor29Tests()
        {
            Directory.CreateDirectory(DataConnectFolder);
            // The *_done and *_audit folders take files after a routine has processed them;
            // receipt_orders_done is checked by the receipt test.
            foreach (string folder in new[] { "orders", "orders_done", "receipt_orders", "receipt_orders_done", "receipts", "receipts_audit", "deliveries", "deliveries_audit" })
            {
                Directory.CreateDirectory(Path.Combine(RoutineFolder, folder));
            }
            Directory.CreateDirectory(Path.Combine(XcblFolder, "po"));
            Directory.CreateDirectory(Path.Combine(XcblFolder, "invoices"));
            Directory.CreateDirectory(Path.GetDirectoryName(EllanorDatabase));
            // File.Delete does nothing when the file is absent, so the first run and every later
            // run both start from an empty database.
            File.Delete(EllanorDatabase);
            // Schema and data are joined into one batch with the schema first, so the data inserts
            // find their tables.
            ellanorExecute(File.ReadAllText(Path.Combine(Repository, "stubs/odbc/ellanor29.sql")) + File.ReadAllText(Path.Combine(Repository, "tests/ConnectorTests/data/ellanor29/ellanor.sql")));

            int httpPort = TestHost.FreePort();
            // The user name "poster" is the one the xCBL test expects on posted invoices and the
            // settings form shows in txtDocumentXCBL3InvoicePostUser.
            InvoiceReceiver = new InvoicePostServer(httpPort, "poster", "postpass", null);
            InvoiceReceiver.start();
            // Routine types are loaded before connector.sql, whose routines are defined on these
            // types.
            TestHost.Execute(File.ReadAllText(Path.Combine(Repository, "AdaptorEllanor29/database/ellanor29_routine_types.sql")));
            // Each {name} placeholder is replaced textually before execution, which points the
            // adaptor's settings at the folders made above and at the receiver's port.
            TestHost.Execute(File.ReadAllText(Path.Combine(Repository, "tests/ConnectorTests/data/ellanor29/connector.sql"))
                .Replace("{dataConnectFolder}", DataConnectFolder).Replace("{routineFolder}", RoutineFolder).Replace("{httpPort}", httpPort.ToString())
                .Replace("{xcblPOFolder}", Path.Combine(XcblFolder, "po")).Replace("{xcblInvoiceFolder}", Path.Combine(XcblFolder, "invoices")));
            // Rows[0][0] throws if connector.sql did not create an adaptor with this key, which
            // stops every test in the class early.
            AdaptorID = Convert.ToInt32(TestHost.Query("SELECT ConnectorAdaptor_id FROM connector_adaptor WHERE ConnectorKey = 'ellanor29'").Rows[0][0]);
            // The host starts only after the database, folders, receiver and connector data are in
            // place.
            TestHost.Start();
        }

        [Fact]
        public void ImportSalesOrder_WritesDataConnectOrderFile()
        {
            JObject result = postOrder("ACCOUNT", "TNT1", "");

            Assert.Equal(WebResultConstants.RESULT_SUCCESS, (int)result["resultStatus"]);
            // The header line's reference joins the sales order code and the purchase order
            // number. The TEXT line comes after its item as a T line, and the freight surcharge
            // becomes an item line whose last flag is N instead of Y.
            Assert.Equal(new[] {
                "\"V,B,1\"",
                "\"H\",\"O\",\"WEB\",\"C100\",\"SO-10-PO77\",\"1 Main St\",\"Sydney\",\"NSW\",\"2000\",\"\",\"ann@example.com\",\"PO77\",\"\",\"\",\"\",\"\"",
                "\"T\",\"WEB ORDER NO: 10\"",
                "\"T\",\"PAYMENT TYPE: Account\"",
                "\"T\",\"PURCH ORD NO: PO77    SUBMITTED BY: Ann\"",
                "\"T\",\"CARRIER: TNT1\"",
                "\"I\",9,18.00,\"P1\",3,\"\",\"Y\"",
                "\"T\",\"Gift wrap\"",
                "\"I\",9,9.50,\"FREIGHT\",1,\"\",\"N\"" }, File.ReadAllLines(orderFile("TNT1")));
        }

        [Fact]
        public void OrderFile_SplitsInstructionsIntoFourLinesOf70AndNotesCreditPayment()
        {
            // The 76-character text fills line one with the 70 a's. In the remainder the comma and
            // the double quote are dropped and the asterisk becomes a space, giving "bc d", and
            // two empty T lines pad the block to four.
            postOrder("CREDIT", "TNT2", new string('a', 70) + "b,\"c*d");

            string[] lines = File.ReadAllLines(orderFile("TNT2"));
            // A credit card payment puts the fixed 45.45 from postOrder into both the RECEIPT and
            // TOTAL PAID figures.
            Assert.Contains("\"T\",\"PAYMENT TYPE: Credit Card    RECEIPT: 45.45    TOTAL PAID: 45.45\"", lines);
            int instructions = Array.IndexOf(lines, "\"T\",\"INSTRUCTIONS\"");
            Assert.Equal(new[] { "\"T\",\"" + new string('a', 70) + "\"", "\"T\",\"bc d\"", "\"T\",\"\"", "\"T\",\"\"" }, lines.Skip(instructions + 1).Take(4));
        }

        [Fact]
        public void ImportSalesOrder_UnknownPaymentMethod_WritesNoFile()
        {
            // CHEQUE has no payment mapping, yet the request still reports success.
            JObject result = postOrder("CHEQUE", "TNT3", "");

            Assert.Equal(WebResultConstants.RESULT_SUCCESS, (int)result["resultStatus"]);
            Assert.Empty(Directory.GetFiles(DataConnectFolder, "weborder-*-TNT3.txt"));
            // The stored order is found by searching its saved JSON for the carrier code, which
            // only this test uses.
            Assert.Equal("N", (string)TestHost.Query("SELECT Imported FROM adaptor_order_sale WHERE OrderSaleData LIKE '%TNT3%'").Rows[0][0]);
        }

        [Fact]
        public void ImportCustomerAccountPayment_QueuesInvoicePaymentForDataConnect()
        {
            string body = TestHost.Post("importCustomerAccountPayment", Key, "{\"dataRecords\":[{\"paymentID\":\"PAY-1\",\"keyCustomerAccountID\":\"C100\",\"customerAccountCode\":\"C100\",\"paymentMethod\":\"ACCOUNT\",\"paymentAmount\":29.6," +
                "\"records\":[{\"keyRecordID\":\"5001\",\"recordType\":\"INVOICE\",\"amount\":29.6}]}]}", out HttpStatusCode status);

            Assert.Equal(WebResultConstants.RESULT_SUCCESS, (int)JObject.Parse(body)["resultStatus"]);
            // SQLite's || joins the six columns into one string, so a single comparison checks
            // type, debtor, invoice, invoice type, amount and spare value together.
            Assert.Equal(new[] { "4|C100|5001|73|29.6|0" }, ellanorRows("SELECT dcp_type || '|' || dcp_dbtno || '|' || dcp_invno || '|' || dcp_invtype || '|' || dcp_invamt || '|' || dcp_spare0 FROM Data_Connect_Process_File WHERE dcp_invno = '5001'"));
        }

        [Fact]
        public void Products_AreInventoryWithKitsFlagged()
        {
            JArray records = dataRecords("getProducts?key=" + Key);

            // A null isKitted concatenates as empty, so only the kit product shows Y.
            Assert.Equal(new[] { "P1:Widget:", "P2:Gadget:", "P3:Gizmo Kit:Y" }, records.Select(r => r["keyProductID"] + ":" + r["name"] + ":" + r["isKitted"]));
        }

        [Fact]
        public void Taxcodes_AreRateColumnsOfCompanyRowWithTheirLabels()
        {
            JArray records = dataRecords("getTaxcodes?key=" + Key);

            // A missing rate falls back to 0 before the decimal cast, so the cast never receives
            // null.
            Assert.Equal(new[] { "1:GST:10", "2:GST Free:0" }, records.Select(r => r["keyTaxcodeID"] + ":" + r["taxcode"] + ":" + (decimal)(r["taxcodePercentageRate"] ?? 0)));
        }

        [Fact]
        public void PriceLevels_AreLabelsOfCompanyRow()
        {
            JArray records = dataRecords("getPriceLevels?key=" + Key);

            Assert.Equal(new[] { "priceLevel00:Trade 0", "priceLevel02:Trade 2", "priceLevel13:Retail 3" }, records.Select(r => r["keyPriceLevelID"] + ":" + r["label"]));
        }

        [Fact]
        public void StockQuantities_OfOneProductAndOfAll()
        {
            // Assert.Single both checks that asking for one product returns exactly one record and
            // hands that record back.
            JObject p1 = (JObject)Assert.Single(dataRecords("getProductStockQuantities?key=" + Key + "&keyProductID=P1&obtainAll=N"));
            JArray all = dataRecords("getProductStockQuantities?key=" + Key + "&keyProductID=&obtainAll=Y");

            // The four quantities are joined so one comparison checks available, on hand,
            // backordered and reserved together.
            Assert.Equal("35/40/2/5", (decimal)p1["qtyAvailable"] + "/" + (decimal)p1["qtyOnHand"] + "/" + (decimal)p1["qtyBackordered"] + "/" + (decimal)p1["qtyReserved"]);
            // With obtainAll=Y and an empty product id every product comes back; a product with no
            // stock shows 0, also when qtyAvailable is absent.
            Assert.Equal(new[] { "P1:35", "P2:10", "P3:0" }, all.Select(r => r["keyProductID"] + ":" + (decimal)(r["qtyAvailable"] ?? 0)));
        }

        [Fact]
        public void ProductPricing_IsPriceOfEachLevelWithPrice()
        {
            JArray records = dataRecords("getProductPricing?key=" + Key);

            Assert.Equal(18m, (decimal)records.Single(r => (string)r["keyProductID"] == "P1" && (string)r["keyPriceLevelID"] == "priceLevel02")["price"]);
            Assert.Equal(66m, (decimal)records.Single(r => (string)r["keyProductID"] == "P2" && (string)r["keyPriceLevelID"] == "priceLevel13")["price"]);
            // A level without a price for a product produces no pricing record at all.
            Assert.DoesNotContain(records, r => (string)r["keyPriceLevelID"] == "priceLevel04");
        }

        [Fact]
        public void AccountPricing_IsContractPricesAndDiscountMatrixPriceGroups()
        {
            JObject document = get("getProductAccountPricing?key=" + Key);
            // Keys have the form account-or-group/product/reference, built by accountPrices.
            Dictionary<string, decimal> prices = accountPrices(document);

            // C300's contract K1 fixes P2 at 40; C100 (level 02, matrix D1) takes 10% off the widgets category
            Assert.Equal(40m, prices["C300/P2/K1"]);
            // P1 costs 18 at level 02, and 10% off gives 18 × 0.9 = 16.2.
            Assert.Equal(16.2m, prices["D2-1-D1/P1/"]);
            Assert.Equal(9m, prices["D2-1-D1/P3/"]);
            // The group is expected to hold C100 only.
            Assert.Equal(new[] { "C100" }, document["priceGroups"]["D2-1-D1"].Select(a => (string)a));
        }

        [Fact]
        public void AccountPricing_DiscountOnlyContractLine_TakesPercentOffAccountLevel()
        {
            ellanorExecute("INSERT INTO CONTRACT_APPLICATION_FILE (CONTA_NO, CONTA_DBTNO) VALUES ('K2', 'C300'); " +
                "INSERT INTO CONTRACT_DETAIL_FILE (CONTD_NO, CONTD_ITMNO, CONTD_CAT, CONTD_LINETYPE, CONTD_DISCTYPE, CONTD_DISC0, CONTD_DISC1) VALUES ('K2', 'P1', '', 1, 80, 20, 5)");
            // The two discounts add up to 25%, so 20 × 0.75 = 15; taking them one after the other
            // would give 20 × 0.8 × 0.95 = 15.2.
            try
            {
                // level 00 price 20 less 20% + 5%
                Assert.Equal(15m, accountPrices(get("getProductAccountPricing?key=" + Key))["C300/P1/K2"]);
            }
            finally
            {
                // Removing K2 again keeps the added contract out of the other account-pricing
                // tests, which share this database.
                ellanorExecute("DELETE FROM CONTRACT_APPLICATION_FILE WHERE CONTA_NO = 'K2'; DELETE FROM CONTRACT_DETAIL_FILE WHERE CONTD_NO = 'K2'");
            }
        }

        [Fact]
        public void AccountPricing_DollarMatrixDiscount_OnPriceGroupOneUsesRetailLevel()
        {
            // Changes matrix D1's first category and gives C200 that matrix, so C200 joins a
            // matrix price group.
            ellanorExecute("UPDATE DISCOUNT_MATRIX_FILE SET DSCNT_TYPE1 = 68, DSCNT_CAT1 = 2 WHERE DSCNT_NO = 'D1'; UPDATE DEBTORS_MASTER_FILE SET DBT_DSCNT = 'D1' WHERE DBT_NO = 'C200'");
            try
            {
                JObject document = get("getProductAccountPricing?key=" + Key);
                Dictionary<string, decimal> prices = accountPrices(document);

                // C200 is price group 1 level 3: RETAIL3 66 less 2.00, and 27 less 10% for the widgets
                Assert.Equal(64m, prices["D11-2-D1/P2/"]);
                // 27 less 10% gives 27 × 0.9 = 24.3.
                Assert.Equal(24.3m, prices["D11-1-D1/P1/"]);
                Assert.Equal(44m, prices["D2-2-D1/P2/"]);
                // After the update C200 is the only account in this group.
                Assert.Equal(new[] { "C200" }, document["priceGroups"]["D11-2-D1"].Select(a => (string)a));
            }
            finally
            {
                // Puts the matrix columns and C200's matrix back to the values the other tests
                // expect.
                ellanorExecute("UPDATE DISCOUNT_MATRIX_FILE SET DSCNT_TYPE1 = 0, DSCNT_CAT1 = 0 WHERE DSCNT_NO = 'D1'; UPDATE DEBTORS_MASTER_FILE SET DBT_DSCNT = '' WHERE DBT_NO = 'C200'");
            }
        }

        [Fact]
        public void CustomerAccounts_AreDebtorsWithPriceGroupLevelAndMatrix()
        {
            JArray records = dataRecords("getCustomerAccounts?key=" + Key);

            // C200 and C300 have no matrix, so their territory is empty; a null balance prints as
            // 0.
            Assert.Equal(new[] { "C100:Corner Store:0:2:D1:150.5", "C200:Retail Barn:1:3::0", "C300:Contract Co:0:0::0" },
                records.Select(r => r["keyCustomerAccountID"] + ":" + r["accountName"] + ":" + r["accountClass"] + ":" + r["keyPriceLevelID"] + ":" + r["territory"] + ":" + (decimal)(r["balance"] ?? 0)));
        }

        [Fact]
        public void CustomerAccountEnquiry_InvoiceWithLinesAndOutstandingBalance()
        {
            // Record and enquiry calls authenticate with adaptorKey and an empty adaptorPassword
            // in the query instead of key.
            JObject invoice = (JObject)get("getCustomerAccountRecord?adaptorKey=" + Key + "&adaptorPassword=&keyCustomerAccountID=C100&recordType=INVOICE&keyRecordID=5001")["invoiceRecords"].Single();
            // Both dates are 0 here; the ids are sorted before comparing because the response
            // order is not asserted.
            JArray invoices = (JArray)get("getCustomerAccountEnquiry?adaptorKey=" + Key + "&adaptorPassword=&keyCustomerAccountID=C100&recordType=INVOICE&beginDate=0&endDate=0&pageNumber=1&numberOfRecords=10&outstandingRecords=N&searchString=&keyRecordIDs=&searchType=")["invoiceRecords"];
            // March 2024 holds order 6001 only
            JArray orders = (JArray)get("getCustomerAccountEnquiry?adaptorKey=" + Key + "&adaptorPassword=&keyCustomerAccountID=C100&recordType=ORDER_SALE&beginDate=1709251200000&endDate=1711843200000&pageNumber=1&numberOfRecords=10&outstandingRecords=N&searchString=&keyRecordIDs=&searchType=")["orderSaleRecords"];

            Assert.Equal("SO-9", (string)invoice["customerReference"]);
            // The 29.6 balance is the same amount the account payment test queues against invoice
            // 5001.
            Assert.Equal(29.6m, (decimal)invoice["balance"]);
            // The line total 36 is 2 × 18 for P1.
            Assert.Equal("P1:2:36", string.Join(",", invoice["lines"].Select(l => l["lineItemCode"] + ":" + (decimal)l["quantityOrdered"] + ":" + (decimal)l["totalPriceExTax"])));
            Assert.Equal(new[] { "5001", "5003" }, invoices.Select(i => (string)i["keyInvoiceID"]).OrderBy(i => i));
            Assert.Equal(new[] { "6001" }, orders.Select(o => (string)o["keyOrderSaleID"]));
        }

        [Fact]
        public void SupplierAccounts_AreCreditorsOfMapping_AndEnquiryIsNotSupported()
        {
            // No key query value is sent here; only the credential argument of TestHost.Get
            // carries Key.
            JObject supplier = (JObject)Assert.Single(dataRecords("getSupplierAccounts"));
            JObject enquiry = get("getSupplierAccountRecord?keySupplierAccountID=S1&recordType=ORDER_PURCHASE&keyRecordID=1");

            Assert.Equal("S1:Supply Co:420", supplier["keySupplierAccountID"] + ":" + supplier["orgName"] + ":" + (decimal)supplier["balance"]);
            Assert.NotEqual(WebResultConstants.RESULT_SUCCESS, (int)enquiry["resultStatus"]);
            // An unsupported supplier enquiry is reported through resultStatus and a message, not
            // an HTTP error.
            Assert.Contains("does not support", (string)enquiry["message"]);
        }

        [Fact]
        public void OrderImportRoutine_ImportsTextFileOrdersIntoDataConnect()
        {
            // Both rows belong to order SO-11, so the routine groups them into a single
            // DataConnect order whose reference joins TF-11 and PO88.
            File.WriteAllText(Path.Combine(RoutineFolder, "orders", "orders11.csv"), "OrderNo,OrderCode,PONumber,Account,Item,Qty,UnitPrice\nSO-11,11,PO88,C200,P2,4,66\nSO-11,11,PO88,C200,P1,1,27\n");

            runRoutine("Order Text Files");

            // Processed text files leave the orders folder, so a later run does not import them
            // again.
            Assert.Empty(Directory.GetFiles(Path.Combine(RoutineFolder, "orders")));
            // The file is chosen by content because names in the shared folder do not carry the
            // order number.
            string file = Directory.GetFiles(DataConnectFolder, "weborder-*.txt").Single(f => File.ReadAllText(f).Contains("TF-11-PO88"));
            Assert.Equal(new[] { "\"I\",9,66.00,\"P2\",4,\"\",\"Y\"", "\"I\",9,27.00,\"P1\",1,\"\",\"Y\"" }, File.ReadAllLines(file).Where(l => l.StartsWith("\"I\"")));
        }

        [Fact]
        public void OrderImportRoutine_UnknownProduct_KeepsOrderInConnectorOnly()
        {
            // The NOPE product matches no Ellanor item, so the order stays in the connector with
            // Imported N and no DataConnect file is written.
            File.WriteAllText(Path.Combine(RoutineFolder, "orders", "orders13.csv"), "OrderNo,OrderCode,PONumber,Account,Item,Qty,UnitPrice\nSO-13,13,PO99,C200,NOPE,1,5\n");

            runRoutine("Order Text Files");

            Assert.Equal("N", (string)TestHost.Query("SELECT Imported FROM adaptor_order_sale WHERE OrderSaleData LIKE '%\"TF-13\"%'").Rows[0][0]);
            Assert.DoesNotContain(Directory.GetFiles(DataConnectFolder, "weborder-*.txt"), f => File.ReadAllText(f).Contains("TF-13-PO99"));
        }

        [Fact]
        public void InvoiceReceiptRoutine_WritesReceiptOfOrdersInvoice()
        {
            File.WriteAllText(Path.Combine(RoutineFolder, "receipt_orders", "orders9.csv"), "OrderNo,OrderCode,PONumber,Account,Item,Qty,UnitPrice\nSO-9,9,PO55,C100,P1,2,18\n");

            runRoutine("Invoice Receipts");

            // The receipt is named after invoice 5001, the invoice whose customer reference is
            // SO-9 in the enquiry test.
            string[] receipt = File.ReadAllLines(Directory.GetFiles(Path.Combine(RoutineFolder, "receipts"), "receipt_5001_*.csv").Single());
            Assert.Equal("\"OrderNo\",\"PONumber\",\"InvoiceNo\",\"InvoiceDate\",\"Item\",\"QtyOrdered\",\"QtyDelivered\",\"QtyBackordered\"", receipt[0]);
            Assert.StartsWith("\"SO-9\",\"PO55\",\"5001\",", receipt[1]);
            // Ordered 2, delivered 2, backordered 0; the invoice date between them is not
            // compared.
            Assert.EndsWith(",\"P1\",\"2\",\"2\",\"0\"", receipt[1]);
            // The order file handled by the receipt run moves to receipt_orders_done.
            Assert.True(File.Exists(Path.Combine(RoutineFolder, "receipt_orders_done", "orders9.csv")));
        }

        [Fact]
        public void ProductDeliveryRoutine_WritesDeliveryOfFullyInvoicedOrder()
        {
            File.WriteAllText(Path.Combine(RoutineFolder, "orders", "orders12.csv"), "OrderNo,OrderCode,PONumber,Account,Item,Qty,UnitPrice\nSO-12,12,PO66,C200,P2,4,66\n");
            // The order must be imported first so the connector holds TF-12 for the delivery
            // routine to match.
            runRoutine("Order Text Files");

            runRoutine("Product Deliveries");

            // Lines from every delivery file are pooled, since each run can write its own file.
            string[] delivery = Directory.GetFiles(Path.Combine(RoutineFolder, "deliveries"), "delivery_*.csv").SelectMany(File.ReadAllLines).ToArray();
            Assert.Contains(delivery, l => l.EndsWith(",\"SO-12\",\"TF-12\",\"5002\",\"P2\",\"4\",\"\""));
            // A delivery fully covered by invoice 5002 flags the connector order as delivered.
            Assert.Equal("Y", (string)TestHost.Query("SELECT IsProductsDelivered FROM adaptor_order_sale WHERE OrderSaleData LIKE '%\"TF-12\"%'").Rows[0][0]);
        }

        [Fact]
        public void XcblInvoiceExportRoutine_PostsInvoiceOfPurchaseOrder()
        {
            File.Copy(Path.Combine(Repository, "tests/ConnectorTests/data/ellanor29/PO-C100-GEN.xml"), Path.Combine(XcblFolder, "po", "PO-C100-GEN.xml"));

            runRoutine("xCBL Invoices");

            Assert.Contains(InvoiceReceiver.posted, p => p.userName == "poster" && p.body.Contains("<RefNum>5003</RefNum>") && p.body.Contains("<RefNum>PO777</RefNum>") && p.body.Contains("<ItemDescription>Widget</ItemDescription>"));
            // Once its invoice is posted, the purchase order file moves to po/orders_sent.
            Assert.True(File.Exists(Path.Combine(XcblFolder, "po", "orders_sent", "PO-C100-GEN.xml")));

            // an order of 2 delivered over invoices 5005 and 5004 (5004 bills the 1 it delivered, not the 2 ordered): a receiver
            // that takes 5005 and refuses 5004 keeps the order file, and the next run posts 5004 alone
            File.WriteAllText(Path.Combine(XcblFolder, "po", "PO-C200-GEN.xml"), File.ReadAllText(Path.Combine(Repository, "tests/ConnectorTests/data/ellanor29/PO-C100-GEN.xml")).Replace("PO777", "PO888").Replace("<QuantityValue>1<", "<QuantityValue>2<"));
            using (HttpListener receiver = new HttpListener())
            {
                receiver.Prefixes.Add("http://127.0.0.1:" + TestHost.FreePort() + "/");
                receiver.Start();
                // The background loop answers the first request with 200 and every later one with
                // 500, reading each body before replying. When the using block disposes the
                // listener, GetContext throws and the loop ends.
                Task.Run(() => { for (int status = 200; ; status = 500) { HttpListenerContext context = receiver.GetContext(); new StreamReader(context.Request.InputStream).ReadToEnd(); context.Response.StatusCode = status; context.Response.Close(); } });
                // Every routine property named documentXCBL3InvoicePostURL is pointed at the
                // temporary listener for one run.
                TestHost.Execute("UPDATE adaptor_routine_property SET PropertyValue = @url WHERE PropertyName = 'documentXCBL3InvoicePostURL'", ("@url", receiver.Prefixes.Single() + "invoices"));
                runRoutine("xCBL Invoices");
                // The URL is set back to the main receiver before the listener is disposed, so the
                // next run posts there.
                TestHost.Execute("UPDATE adaptor_routine_property SET PropertyValue = @url WHERE PropertyName = 'documentXCBL3InvoicePostURL'", ("@url", InvoiceReceiver.url + "invoices"));
            }
            // A refused post keeps the order file in po for a later run.
            Assert.True(File.Exists(Path.Combine(XcblFolder, "po", "PO-C200-GEN.xml")));

            runRoutine("xCBL Invoices");

            // Invoice 5005 was accepted by the temporary listener, so the rerun does not send it
            // again.
            Assert.DoesNotContain(InvoiceReceiver.posted, p => p.body.Contains("<RefNum>5005</RefNum>"));
            // 5004 bills the 1 it delivered, as the quantity shows.
            Assert.Contains(InvoiceReceiver.posted, p => p.body.Contains("<RefNum>5004</RefNum>") && p.body.Contains("<QuantityValue>1</QuantityValue>"));
            Assert.True(File.Exists(Path.Combine(XcblFolder, "po", "orders_sent", "PO-C200-GEN.xml")));
        }

        [Fact]
        public void ConvertDocument_XcblPurchaseOrderBecomesImportedWebOrder()
        {
            // A raw request is used because the body is a binary upload and the key travels in the
            // Authorization header after "Basic ".
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://localhost:" + TestHost.Port + "/convertDocument?content_type_from=xCBL3.0&content_type_to=WebOrder&documentType=purchase_order&userAccountID=C100");
            request.Method = "POST";
            request.ContentType = "application/octet-stream";
            // Lets a gzip-compressed reply be read as plain text.
            request.AutomaticDecompression = DecompressionMethods.GZip;
            request.Headers["Authorization"] = "Basic " + Key;
            byte[] purchaseOrder = File.ReadAllBytes(Path.Combine(Repository, "tests/ConnectorTests/data/ellanor29/PO-C100-GEN.xml"));
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(purchaseOrder, 0, purchaseOrder.Length);
            }
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                // This endpoint answers with the bare word success, not a JSON result.
                Assert.Equal("success", reader.ReadToEnd());
            }

            // The converted purchase order is saved in the po folder under a name holding the
            // account, WEBEDI and the PO number; the * part varies.
            Assert.Single(Directory.GetFiles(Path.Combine(XcblFolder, "po"), "PO-C100-WEBEDI-PO777-*-GEN.xml"));
            string[] order = File.ReadAllLines(Directory.GetFiles(DataConnectFolder, "weborder-*.txt").Single(f => File.ReadAllText(f).Contains("WEBEDI-PO777")));
            Assert.Contains("\"T\",\"Dock 2\"", order);
            // The imported item line carries quantity 1 at a price of 0.00.
            Assert.Contains("\"I\",9,0.00,\"P1\",1,\"\",\"Y\"", order);
        }

        [Fact]
        public void SettingsForm_ShowsTheAdaptorsSettings()
        {
            Dictionary<string, string> shown = new Dictionary<string, string>();
            // The form is built and read inside TestHost.OnWindowThread; the dictionary it fills
            // is compared once that call returns.
            TestHost.OnWindowThread(() =>
            {
                // The form type is loaded by name at run time, and Activator picks the constructor
                // that matches the database, adaptor id, key and name arguments.
                using (Form form = (Form)Activator.CreateInstance(Type.GetType("AdaptorEllanor29.AccountingSettingsForm, AdaptorEllanor29"), TestHost.Database, AdaptorID, "ellanor29", "Ellanor"))
                {
                    foreach (string name in new[] { "txtDataSourceName", "cmbDataConnectFileType", "cmbExportCategoryDiscountMatrixProductPricing", "txtDocumentXCBL3InvoicePostUser" })
                    {
                        // Find with true also searches nested containers, and Single requires
                        // exactly one control of each name.
                        shown[name] = form.Controls.Find(name, true).Single().Text;
                    }
                }
            });
            Assert.Equal(new Dictionary<string, string> { { "txtDataSourceName", "Ellanor29" }, { "cmbDataConnectFileType", "V,B,1" }, { "cmbExportCategoryDiscountMatrixProductPricing", "Yes" }, { "txtDocumentXCBL3InvoicePostUser", "poster" } }, shown);
        }

        private static JObject postOrder(string paymentMethod, string carrier, string instructions)
        {
            // Only the instructions go through JValue, which escapes quotes and backslashes for
            // JSON; the payment method and carrier are inserted as they are. The 45.45 payment
            // amount is fixed for every call.
            string order = "{\"dataRecords\":[{\"salesOrderCode\":\"SO-10\",\"salesOrderNumber\":\"10\",\"customerAccountCode\":\"C100\",\"keyCustomerAccountID\":\"C100\",\"purchaseOrderNumber\":\"PO77\"," +
                "\"paymentMethod\":\"" + paymentMethod + "\",\"paymentAmount\":45.45,\"freightCarrierCode\":\"" + carrier + "\",\"deliveryContact\":\"Ann\",\"eCommerceUserName\":\"ann@example.com\"," +
                "\"deliveryAddress1\":\"1 Main St\",\"deliveryAddress2\":\"Sydney\",\"deliveryRegionName\":\"NSW\",\"deliveryPostcode\":\"2000\",\"instructions\":" + new JValue(instructions).ToString(Newtonsoft.Json.Formatting.None) + "," +
                "\"lines\":[{\"lineType\":\"ITEM\",\"productCode\":\"P1\",\"keyProductID\":\"P1\",\"quantity\":3,\"priceExTax\":18,\"priceIncTax\":19.8},{\"lineType\":\"TEXT\",\"textDescription\":\"Gift wrap\"}]," +
                "\"surcharges\":[{\"surchargeCode\":\"FREIGHT\",\"priceExTax\":9.5,\"priceIncTax\":10.45}]}]}";
            // The HTTP status is ignored; callers judge the result by resultStatus or by the files
            // written.
            return JObject.Parse(TestHost.Post("importSalesOrders?key=" + Key, Key, order, out HttpStatusCode status));
        }

        private static string orderFile(string carrier)
        {
            // Single needs exactly one file for the carrier, which is why each order test uses its
            // own carrier code.
            return Directory.GetFiles(DataConnectFolder, "weborder-*-" + carrier + ".txt").Single();
        }

        private static void runRoutine(string label)
        {
            // The routine is chosen by label within this adaptor only, so labels in other adaptors
            // cannot match.
            int routineID = Convert.ToInt32(TestHost.Query("SELECT AdaptorRoutine_id FROM adaptor_routine WHERE RoutineLabel = @label AND ConnectorAdaptor_id = @id", ("@label", label), ("@id", AdaptorID)).Rows[0][0]);
            // The response is discarded; tests judge a routine by the files and rows it leaves.
            TestHost.Get("runRoutine?key=" + Key + "&adaptorRoutineID=" + routineID, Key);
        }

        private static Dictionary<string, decimal> accountPrices(JObject document)
        {
            // Records with an account id key on it, and the others on their price group id, giving
            // keys such as C300/P2/K1 or D2-1-D1/P1/. ToDictionary throws on a repeated key, so
            // two records for the same account, product and reference fail the test.
            return document["dataRecords"].ToDictionary(r => (r["keyAccountID"] ?? r["keyPriceGroupID"]) + "/" + r["keyProductID"] + "/" + r["referenceID"], r => (decimal)r["price"]);
        }

        private static JObject get(string pathAndQuery)
        {
            return JObject.Parse(TestHost.Get(pathAndQuery, Key));
        }

        private static JArray dataRecords(string pathAndQuery)
        {
            JObject document = get(pathAndQuery);
            // On failure the service's message becomes the assertion text.
            Assert.True((int)document["resultStatus"] == WebResultConstants.RESULT_SUCCESS, (string)document["message"]);
            return (JArray)document["dataRecords"];
        }

        private static void ellanorExecute(string sql)
        {
            // Each call opens its own connection. The sql may hold several statements separated by
            // semicolons, as the tests' seed and restore strings do.
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + EllanorDatabase))
            {
                connection.Open();
                using (SQLiteCommand command = new SQLiteCommand(sql, connection))
                {
                    command.ExecuteNonQuery();
                }
            }
        }

        private static List<string> ellanorRows(string sql)
        {
            List<string> rows = new List<string>();
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + EllanorDatabase))
            {
                connection.Open();
                using (SQLiteCommand command = new SQLiteCommand(sql, connection))
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Only the first column is read, so queries that need several values
                        // concatenate them into one.
                        rows.Add(Convert.ToString(reader[0]));
                    }
                }
            }
            return rows;
        }
    }
}
