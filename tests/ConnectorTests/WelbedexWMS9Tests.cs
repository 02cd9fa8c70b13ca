/*
 * Tests AdaptorWelbedexWMS9 end to end through the host's REST service. The static constructor
 * runs once for the class and in this order: it rebuilds the SQLite account database from two SQL
 * scripts, adds two adaptors of type CONNECTOR_TYPE_WELBEDEXWMS9, and runs connector.sql with the
 * warehouse URI filled in. Then it starts WelbedexWMSServer on WMSPort and only then calls
 * TestHost.Start, so the host loads adaptors whose settings are already stored. Order tests post
 * order.json through postOrder and check the Imported flag and the XML the server received.
 * Account tests GET the customer account endpoints and check the JSON fields.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using ConnectorLibrary;
using Newtonsoft.Json.Linq;
using WelbedexWMS;
using Xunit;

namespace ConnectorTests
{
    /// <summary>
    /// AdaptorWelbedexWMS9 (connector type 7) through the host's REST service: sales orders reach the warehouse API stand-in
    /// (stubs/WelbedexWMS) as the order XML; customer account status and enquiries answer from the AccountRight
    /// stand-in (stubs/odbc/welbedexwms9.*, DSN WelbedexWMS9AccountRight, ODBCINI naming stubs/odbc/*.ini).
    /// </summary>
    public class WelbedexWMS9Tests
    {
        /// <summary>
        /// Adaptor keys double as authentication keys, because AddAdaptor stores the key in
        /// AdaptorAuthenticationKey.
        /// </summary>
        private const string Key = "WMS9TEST";
        /// <summary>
        /// Orders posted under this key are expected to be marked not imported and never to reach
        /// the server.
        /// </summary>
        private const string KeyWrongAPIPassword = "WMS9BADPASS";
        /// <summary>
        /// This port goes both into the URI written by connector.sql and into WelbedexWMSServer, so
        /// the two always agree.
        /// </summary>
        private const int WMSPort = 18290;
        /// <summary>
        /// The file is deleted and rebuilt on every run, so tests start from the scripts' data.
        /// </summary>
        private const string AccountRightDatabase = "/tmp/connector-odbc/welbedexwms9.db";
        /// <summary>
        /// The repository root is taken as the parent of the test binaries' folder.
        /// </summary>
        private static readonly string Repository = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".."));
        private static readonly string DataFolder = Path.Combine(Repository, "tests/ConnectorTests/data/welbedexwms9");
        private static readonly WelbedexWMSServer wms;
        /// <summary>
        /// Incremented before use, so codes run WMS9-SO-1, WMS9-SO-2 and so on, unique within the
        /// run.
        /// </summary>
        private static int orderNumber = 0;

        static WelbedexWMS9Tests()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(AccountRightDatabase));
            // File.Delete does not throw for a missing file, but its directory must exist, which
            // the line above ensures.
            File.Delete(AccountRightDatabase);
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + AccountRightDatabase))
            {
                connection.Open();
                // The schema script and the data script run together as one command.
                new SQLiteCommand(File.ReadAllText(Path.Combine(Repository, "stubs/odbc/welbedexwms9.sql")) + File.ReadAllText(Path.Combine(DataFolder, "accountright.sql")), connection).ExecuteNonQuery();
            }

            TestHost.AddAdaptor(ConnectorHostConfig.CONNECTOR_TYPE_WELBEDEXWMS9, Key);
            TestHost.AddAdaptor(ConnectorHostConfig.CONNECTOR_TYPE_WELBEDEXWMS9, KeyWrongAPIPassword);
            TestHost.Execute(File.ReadAllText(Path.Combine(DataFolder, "connector.sql")).Replace("{wmsURI}", "http://127.0.0.1:" + WMSPort + "/"));
            wms = new WelbedexWMSServer(Path.Combine(DataFolder, "wms"), WMSPort);
            wms.start();
            TestHost.Start();
        }

        /// <summary>
        /// Posts the test order (data/welbedexwms9/order.json, changed by the caller) with a new order code; returns the code.
        /// </summary>
        private static string postOrder(string key, Action<JObject> change)
        {
            JObject document = JObject.Parse(File.ReadAllText(Path.Combine(DataFolder, "order.json")));
            JObject order = (JObject)document["dataRecords"][0];
            string orderCode = "WMS9-SO-" + (++orderNumber);
            order["salesOrderCode"] = orderCode;
            // The change runs after the code is set and may be null; it could overwrite
            // salesOrderCode.
            change?.Invoke(order);
            // The key is sent both in the query string and as the Authorization value. The call
            // must report success even for orders that are not sent, whose outcome shows in
            // Imported.
            JObject response = JObject.Parse(TestHost.Post("importSalesOrders?key=" + key, key, document.ToString(), out HttpStatusCode status));
            Assert.Equal(WebResultConstants.RESULT_SUCCESS, (int)response["resultStatus"]);
            return orderCode;
        }

        private static string imported(string orderCode)
        {
            // Rows[0] throws if no adaptor_order_sale row has the code.
            return TestHost.Query("SELECT Imported FROM adaptor_order_sale WHERE SalesOrderCode = @code", ("@code", orderCode)).Rows[0][0].ToString();
        }

        /// <summary>
        /// The warehouse's copy of the order whose Notes name the order code, or null.
        /// </summary>
        private static XElement postedOrder(string orderCode)
        {
            // The order is matched by the Notes text "Order Code: " plus its code; FirstOrDefault
            // gives null when the server received no such order.
            return wms.getPostedOrders().Select(o => XElement.Parse(o.xml)).FirstOrDefault(x => (string)x.Element("tREMOTETransHeader").Element("Notes") == "Order Code: " + orderCode);
        }

        [Fact]
        public void ImportSalesOrder_ReachesTheWarehouseAsTheOrderXML()
        {
            string orderCode = postOrder(Key, o => { o["salesRepCode"] = "REP7"; o["salesRepName"] = "Sam Seller"; });

            Assert.Equal("Y", imported(orderCode));
            // Last() is the most recently received order, which is this test's order when tests
            // run one at a time.
            Assert.Equal("QUEUE", wms.getPostedOrders().Last().importMode);
            XElement order = postedOrder(orderCode);
            XElement header = order.Element("tREMOTETransHeader");
            Assert.Equal("MAIN", (string)header.Element("StoreCode"));
            Assert.Equal("S", (string)header.Element("Saletype"));
            Assert.Equal("1001", (string)header.Element("CustomerID"));
            Assert.Equal("ACME01", (string)header.Element("CardIdentification"));
            Assert.Equal("PO55 urgent  co", (string)header.Element("Special2"));
            Assert.Equal("FALSE", (string)header.Element("SuppressKits"));
            Assert.Equal("REP7", (string)header.Element("SalesPerson"));

            XElement[] lines = order.Elements("tREMOTETransSaleLines").ToArray();
            // Lines keep the order of the posted record, numbered from 0.
            Assert.Equal(new[] { "WIDGET", "TEXT", "FREIGHT" }, lines.Select(l => (string)l.Element("SKU")));
            Assert.Equal(new[] { "0", "1", "2" }, lines.Select(l => (string)l.Element("SaleLineNo")));
            Assert.Equal("2.0000", (string)lines[0].Element("SaleUnitQty"));
            // These figures agree: 22.0000 including tax at a rate of 10 carries 22 × 10 / 110 =
            // 2.0000 tax.
            Assert.Equal("22.0000", (string)lines[0].Element("SaleUnitAmountIncTax"));
            Assert.Equal("2.0000", (string)lines[0].Element("SaleTaxUnitAmount"));
            Assert.Equal("10.0000", (string)lines[0].Element("SaleTaxRate"));
            Assert.Equal("Colour-Shade:Blue ", (string)lines[0].Element("LineNote"));
            Assert.Equal("Gift wrap please", (string)lines[1].Element("SKUDescription"));
            Assert.Equal("1.0000", (string)lines[2].Element("SaleTaxUnitAmount"));

            XElement tender = order.Element("tREMOTETransSaleTenders");
            Assert.Equal("CC", (string)tender.Element("TenderType"));
            Assert.Equal("59.0000", (string)tender.Element("TenderAmount"));
            XElement customer = order.Element("tREMOTETransCustomer");
            Assert.Equal("Acme Pty Ltd 1 Main St", (string)customer.Element("ShipToAddress1"));
            Assert.Equal("Kew VIC Australia", (string)customer.Element("ShipToSuburb"));
            Assert.NotNull(customer.Element("FaxNo"));
        }

        [Fact]
        public void QuoteOrder_IsSentAsSaleTypeQWithoutTender()
        {
            string orderCode = postOrder(Key, o => o["paymentMethod"] = "QUOTE");

            XElement order = postedOrder(orderCode);
            Assert.Equal("Q", (string)order.Element("tREMOTETransHeader").Element("Saletype"));
            // A QUOTE order has sale type Q and no tender element at all.
            Assert.Null(order.Element("tREMOTETransSaleTenders"));
        }

        [Fact]
        public void OrderWithUnknownPaymentMethod_IsNotSent()
        {
            string orderCode = postOrder(Key, o => o["paymentMethod"] = "BARTER");

            // An unknown payment method leaves the order at Imported 'N', with nothing posted.
            Assert.Equal("N", imported(orderCode));
            Assert.Null(postedOrder(orderCode));
        }

        [Fact]
        public void OrderWithWrongAPIPassword_IsNotSent()
        {
            string orderCode = postOrder(KeyWrongAPIPassword, null);

            Assert.Equal("N", imported(orderCode));
            Assert.Null(postedOrder(orderCode));
        }

        [Fact]
        public void CustomerAccountStatus_AnswersFromAccountRight()
        {
            JObject response = JObject.Parse(TestHost.Get("getCustomerAccountStatus?key=" + Key + "&keyCustomerAccountID=1001&checkOnHold=Y&checkBalance=Y&checkTerms=Y", Key));

            Assert.Equal(WebResultConstants.RESULT_SUCCESS, (int)response["resultStatus"]);
            JToken account = response["dataRecords"][0];
            Assert.Equal("Acme Pty Ltd", (string)account["orgName"]);
            Assert.Equal(-1200m, (decimal)account["balance"]);
            Assert.Equal("Y", (string)account["isOnHold"]);
            Assert.Equal("Y", (string)account["isOutsideBalance"]);
            Assert.Equal("GND", (string)account["termsType"]);
            Assert.Equal("30", (string)account["termsValue1"]);
        }

        [Fact]
        public void CustomerAccountEnquiry_ListsOutstandingInvoicesWithTheirDueDates()
        {
            JObject response = JObject.Parse(TestHost.Get("getCustomerAccountEnquiry?adaptorKey=&adaptorPassword=&keyCustomerAccountID=1001&recordType=INVOICE&beginDate=0&endDate=0&pageNumber=1&numberOfRecords=10&outstandingRecords=true&searchString=&keyRecordIDs=&searchType=", Key));

            Assert.Equal(WebResultConstants.RESULT_SUCCESS, (int)response["resultStatus"]);
            // Single() also checks that exactly one invoice is outstanding for account 1001.
            JToken invoice = response["invoiceRecords"].Single();
            Assert.Equal("INV-100", (string)invoice["invoiceNumber"]);
            Assert.Equal(115m, (decimal)invoice["totalIncTax"]);
            // The balance 40 equals the 115 total less the 75 of payment 7001, checked in the last
            // test.
            Assert.Equal(40m, (decimal)invoice["balance"]);
            // Dates are epoch milliseconds; 86400000 ms is one day, so the invoice is due 30 days
            // after its date.
            Assert.Equal((long)invoice["invoiceDate"] + 30L * 86400000, (long)invoice["dueDate"]);

            // due on day 31 of the month: the last day of a 30-day April
            invoice = JObject.Parse(TestHost.Get("getCustomerAccountEnquiry?adaptorKey=&adaptorPassword=&keyCustomerAccountID=1001&recordType=INVOICE&beginDate=0&endDate=0&pageNumber=1&numberOfRecords=10&outstandingRecords=false&searchString=&keyRecordIDs=INV-102&searchType=", Key))["invoiceRecords"].Single();
            Assert.Equal((long)invoice["invoiceDate"] + 25L * 86400000, (long)invoice["dueDate"]);
        }

        [Fact]
        public void CustomerAccountRecord_ReturnsTheInvoiceWithItsLines()
        {
            JObject response = JObject.Parse(TestHost.Get("getCustomerAccountRecord?adaptorKey=&adaptorPassword=&keyCustomerAccountID=1001&recordType=INVOICE&keyRecordID=INV-100", Key));

            Assert.Equal(WebResultConstants.RESULT_SUCCESS, (int)response["resultStatus"]);
            JToken invoice = response["invoiceRecords"].Single();
            Assert.Equal("VIC Australia", (string)invoice["billingAddress3"]);
            // Single() checks that the invoice comes back with exactly one line.
            JToken line = invoice["lines"].Single();
            Assert.Equal("WIDGET", (string)line["lineItemCode"]);
            Assert.Equal(4m, (decimal)line["quantityOrdered"]);
            Assert.Equal(100m, (decimal)line["totalPriceExTax"]);

            // a professional invoice (type P) has no line query and comes without lines
            JObject professional = JObject.Parse(TestHost.Get("getCustomerAccountRecord?adaptorKey=&adaptorPassword=&keyCustomerAccountID=1001&recordType=INVOICE&keyRecordID=INV-102", Key));
            // Only the invoice number is checked, because this invoice comes back without lines.
            Assert.Equal("INV-102", (string)professional["invoiceRecords"].Single()["invoiceNumber"]);
        }

        [Fact]
        public void CustomerAccountRecord_ReturnsThePaymentWithTheInvoicesItPaid()
        {
            JObject response = JObject.Parse(TestHost.Get("getCustomerAccountRecord?adaptorKey=&adaptorPassword=&keyCustomerAccountID=1001&recordType=PAYMENT&keyRecordID=7001", Key));

            Assert.Equal(WebResultConstants.RESULT_SUCCESS, (int)response["resultStatus"]);
            JToken payment = response["paymentRecords"].Single();
            Assert.Equal(75m, (decimal)payment["totalAmount"]);
            // Each payment line names an invoice it paid: INV-100, with its 115 total as amount.
            JToken line = payment["lines"].Single();
            Assert.Equal("INV-100", (string)line["lineItemCode"]);
            Assert.Equal(115m, (decimal)line["amount"]);
        }
    }
}
