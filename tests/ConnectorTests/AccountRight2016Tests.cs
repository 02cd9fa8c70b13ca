using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using AccountRightAPI;
using ConnectorLibrary;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ConnectorTests
{
    /// <summary>
    /// AdaptorMYOBAccountRight2016 (connector type 9) through the host's REST service against the AccountRight API
    /// stand-in (stubs/AccountRightAPI, on 127.0.0.1:18500) serving data/accountright2016/api, with the adaptor's settings,
    /// data mappings and routes from data/accountright2016/adaptor.sql; its settings window driven in-process.
    /// </summary>
    public class AccountRight2016Tests
    {
        /// <summary>
        /// Adaptor keys registered in the static constructor. The second argument of get and
        /// TestHost.Get/Post picks which adaptor answers; the key in the query string does not
        /// decide it (see the bad-password test, which passes key=x).
        /// </summary>
        private const string Key = "ar2016";
        private const string KeyCloud = "ar2016cloud";
        private const string KeyPaging = "ar2016paging";
        private const string KeyForm = "ar2016form";
        private const int APIPort = 18500;
        private const string CompanyFile = "6d2e1b7a-4c3f-4e8b-9a21-5f0c8d9e1a01";
        private const string CloudCompanyFile = "6d2e1b7a-4c3f-4e8b-9a21-5f0c8d9e1a02";
        private const string PagingCompanyFile = "6d2e1b7a-4c3f-4e8b-9a21-5f0c8d9e1a03";
        private const string Customer1 = "22222222-0000-0000-0000-000000000001";
        private const string Supplier1 = "33333333-0000-0000-0000-000000000001";
        /// <summary>
        /// The parent folder of the test binaries' base directory.
        /// </summary>
        private static readonly string Repository = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".."));
        private static readonly string DataFolder = Path.Combine(Repository, "tests/ConnectorTests/data/accountright2016");
        /// <summary>
        /// Shared by every test; it is started once here and never stopped.
        /// </summary>
        private static readonly AccountRightAPIServer api;
        private static readonly int formAdaptorID;
        /// <summary>
        /// Raised only through Interlocked.Increment in postOrder, so each posted order gets its
        /// own code (SO6001, SO6002, ...) even when tests run in parallel.
        /// </summary>
        private static int orderNumber = 0;

        /// <summary>
        /// Runs once, before the class's first test.
        /// </summary>
        static AccountRight2016Tests()
        {
            // The stand-in's data plus a company file of 1001 sold items for the paging test.
            string apiFolder = Path.Combine(TestHost.Folder, "accountright-api");
            // Copies each file to the same relative path under apiFolder. The Substring keeps the
            // leading separator, e.g. "\<guid>\companyfile.json", so plain concatenation gives the
            // target path.
            foreach (string file in Directory.GetFiles(Path.Combine(DataFolder, "api"), "*", SearchOption.AllDirectories))
            {
                string copy = apiFolder + file.Substring(Path.Combine(DataFolder, "api").Length);
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy, true);
            }
            Directory.CreateDirectory(Path.Combine(apiFolder, PagingCompanyFile, "Inventory"));
            // The paging company file is not a cloud file and has user Administrator with an empty
            // password.
            File.WriteAllText(Path.Combine(apiFolder, PagingCompanyFile, "companyfile.json"), "{\"Cloud\": false, \"Users\": {\"Administrator\": \"\"}}");
            // 1001 items, numbered P0001 to P1001 by the D4 format, all active and sold, so every
            // one is exported. That is one more than the 1000-record page, so the export needs a
            // second page.
            File.WriteAllText(Path.Combine(apiFolder, PagingCompanyFile, "Inventory", "Item.json"), new JArray(Enumerable.Range(1, 1001).Select(i =>
                new JObject { ["UID"] = Guid.NewGuid().ToString(), ["Number"] = "P" + i.ToString("D4"), ["Name"] = "Part " + i, ["IsActive"] = true, ["IsSold"] = true })).ToString());
            Directory.CreateDirectory(Path.Combine(apiFolder, PagingCompanyFile, "Purchase", "Order"));
            // 1001 purchase orders numbered 00000001 to 00001001, dated one day apart from
            // 2020-01-02, all for Supplier1. Distinct numbers let the paging test detect a record
            // repeated across pages.
            File.WriteAllText(Path.Combine(apiFolder, PagingCompanyFile, "Purchase", "Order", "Item.json"), new JArray(Enumerable.Range(1, 1001).Select(i =>
                new JObject { ["UID"] = Guid.NewGuid().ToString(), ["Number"] = i.ToString("D8"), ["Date"] = new DateTime(2020, 1, 1).AddDays(i).ToString("s"), ["Supplier"] = new JObject { ["UID"] = Supplier1 } })).ToString());
            Directory.CreateDirectory(Path.Combine(apiFolder, PagingCompanyFile, "Sale", "Invoice"));
            // Same scheme for 1001 invoices of Customer1, used by the customer enquiry paging
            // test.
            File.WriteAllText(Path.Combine(apiFolder, PagingCompanyFile, "Sale", "Invoice", "Item.json"), new JArray(Enumerable.Range(1, 1001).Select(i =>
                new JObject { ["UID"] = Guid.NewGuid().ToString(), ["Number"] = i.ToString("D8"), ["Date"] = new DateTime(2020, 1, 1).AddDays(i).ToString("s"), ["Customer"] = new JObject { ["UID"] = Customer1 } })).ToString());
            // Started before any adaptor is registered.
            api = new AccountRightAPIServer(apiFolder, APIPort);
            api.start();

            // adaptor.sql holds an {adaptorID} placeholder that is replaced for each adaptor in
            // turn.
            string adaptorSQL = File.ReadAllText(Path.Combine(DataFolder, "adaptor.sql"));
            // The main adaptor, with the two settings passed as name-value pairs set to "Y".
            int id = TestHost.AddAdaptor(ConnectorHostConfig.CONNECTOR_TYPE_MYOBACCOUNTRIGHT2016, Key, ("CustomerAccountPaymentsImportAutomatically", "Y"), ("PurchaseOrdersImportAutomatically", "Y"));
            TestHost.Execute(adaptorSQL.Replace("{adaptorID}", id.ToString()));
            id = TestHost.AddAdaptor(ConnectorHostConfig.CONNECTOR_TYPE_MYOBACCOUNTRIGHT2016, KeyCloud);
            TestHost.Execute(adaptorSQL.Replace("{adaptorID}", id.ToString()));
            // Turns the second adaptor into a cloud one: CLOUD environment, its own company file,
            // its own password and a refresh token. The cloud status test expects this to lead to
            // an OAuth authorize request.
            TestHost.Execute("UPDATE adaptor_properties_MYOBAccountRight2016 SET AccountRightEnvironment = 'CLOUD', AccountRightCompanyFileGUID = @guid, AccountRightUserPassword = 'cloudpass', CloudOAuthRefreshToken = 'ar-refresh-token-1' WHERE ConnectorAdaptor_id = @id",
                ("@guid", CloudCompanyFile), ("@id", id));
            id = TestHost.AddAdaptor(ConnectorHostConfig.CONNECTOR_TYPE_MYOBACCOUNTRIGHT2016, KeyPaging);
            TestHost.Execute(adaptorSQL.Replace("{adaptorID}", id.ToString()));
            // The paging adaptor differs from the main one only in its company file.
            TestHost.Execute("UPDATE adaptor_properties_MYOBAccountRight2016 SET AccountRightCompanyFileGUID = @guid WHERE ConnectorAdaptor_id = @id", ("@guid", PagingCompanyFile), ("@id", id));
            // Kept for the settings-window tests, which open the form for this adaptor.
            formAdaptorID = TestHost.AddAdaptor(ConnectorHostConfig.CONNECTOR_TYPE_MYOBACCOUNTRIGHT2016, KeyForm);
            TestHost.Execute(adaptorSQL.Replace("{adaptorID}", formAdaptorID.ToString()));
            // Called after every AddAdaptor here. The bad-password test adds an adaptor later and
            // calls Start again.
            TestHost.Start();
        }

        /// <summary>
        /// Parses the host's JSON answer. key picks the adaptor and defaults to the main one.
        /// </summary>
        private static JObject get(string pathAndQuery, string key = Key)
        {
            return JObject.Parse(TestHost.Get(pathAndQuery, key));
        }

        /// <summary>
        /// Always posts as the main adaptor. The HTTP status is discarded; tests check resultStatus
        /// in the body instead.
        /// </summary>
        private static JObject post(string pathAndQuery, JObject document)
        {
            return JObject.Parse(TestHost.Post(pathAndQuery, Key, document.ToString(), out HttpStatusCode status));
        }

        /// <summary>
        /// Reads a JSON fixture from the data folder.
        /// </summary>
        private static JObject data(string file)
        {
            return JObject.Parse(File.ReadAllText(Path.Combine(DataFolder, file)));
        }

        /// <summary>
        /// One entry per record under records. A record without the field gives null, because
        /// casting a missing JToken to string yields null.
        /// </summary>
        private static List<string> values(JObject document, string records, string field)
        {
            return document[records].Select(record => (string)record[field]).ToList();
        }

        /// <summary>
        /// Posts the test sales order (data/accountright2016/order_sale.json, changed by the caller) with a new order
        /// code; returns the customer purchase order number AccountRight keeps it under.
        /// </summary>
        private static string postOrder(Action<JObject> change, out string imported)
        {
            // Each call reads a fresh copy of the fixture, so one caller's change never reaches
            // the next.
            JObject document = data("order_sale.json");
            string orderCode = "SO" + (6000 + Interlocked.Increment(ref orderNumber));
            document["dataRecords"][0]["salesOrderCode"] = orderCode;
            // change edits the first data record after the new code is set. It can be null for the
            // unchanged order.
            change?.Invoke((JObject)document["dataRecords"][0]);
            // The post itself succeeds even when the order is then refused. Whether it was
            // imported shows only in the Imported column read next ("Y" or "N").
            Assert.Equal(WebResultConstants.RESULT_SUCCESS, (int)post("importSalesOrders?key=" + Key, document)["resultStatus"]);
            imported = TestHost.Query("SELECT Imported FROM adaptor_order_sale WHERE SalesOrderCode = @code", ("@code", orderCode)).Rows[0][0].ToString();
            // Gives the code with "-PO-77" appended, e.g. SO6001-PO-77. The tests look this value
            // up in CustomerPurchaseOrderNumber.
            return orderCode + "-PO-77";
        }

        private static JObject apiRecord(string resource, string field, string value)
        {
            // Gives null when no record matches, and throws when more than one does; the unique
            // order codes keep the lookup to one.
            return api.getRecords(CompanyFile, resource).SingleOrDefault(record => (string)record[field] == value);
        }

        #region imports

        [Fact]
        public void ImportSalesOrder_PostsTheOrderAndPaysItByCreditCard()
        {
            string poNumber = postOrder(null, out string imported);

            Assert.Equal("Y", imported);
            JObject order = apiRecord("Sale/Order/Item", "CustomerPurchaseOrderNumber", poNumber);
            Assert.Equal(Customer1, (string)order["Customer"]["UID"]);
            Assert.Equal(15.55m, (decimal)order["Freight"]);
            // Each line as item number|ship quantity|total, joined with "|".
            Assert.Equal("HAM-16|2|49.9", string.Join("|", order["Lines"].Select(l => l["Item"]["Number"] + "|" + l["ShipQuantity"] + "|" + l["Total"])));
            // The payment found the new order by its purchase order number and paid it off.
            Assert.Equal(0m, (decimal)order["BalanceDueAmount"]);
            // Single requires exactly one payment whose first line refers to the new order's UID.
            JObject payment = api.getRecords(CompanyFile, "Sale/CustomerPayment").Single(p => (string)p["Lines"][0]["Sale"]["UID"] == (string)order["UID"]);
            // 65.45 is the line total 49.9 plus the freight 15.55, i.e. the whole order.
            Assert.Equal("Order|65.45", payment["Lines"][0]["Type"] + "|" + payment["Lines"][0]["AmountApplied"]);
        }

        [Fact]
        public void ImportSalesOrder_CustomerUnknownToAccountRight_IsNotImported()
        {
            string poNumber = postOrder(order => order["keyCustomerAccountID"] = "22222222-0000-0000-0000-000000000099", out string imported);

            Assert.Equal("N", imported);
            Assert.Null(apiRecord("Sale/Order/Item", "CustomerPurchaseOrderNumber", poNumber));
        }

        [Fact]
        public void ImportSalesOrder_UnknownPaymentMethod_SendsNothing()
        {
            // Takes the request count first. An unchanged count afterwards shows the adaptor sent
            // no request at all for this order.
            int requests = api.getRequests().Count;
            postOrder(order => order["paymentMethod"] = "BARTER", out string imported);

            Assert.Equal("N", imported);
            Assert.Equal(requests, api.getRequests().Count);
        }

        [Fact]
        public void ImportPurchaseOrder_PostsThePurchaseOrder()
        {
            // Empty adaptorKey and adaptorPassword values.
            JObject body = post("importPurchaseOrders?adaptorKey=&adaptorPassword=", data("order_purchase.json"));

            Assert.Equal(WebResultConstants.RESULT_SUCCESS, (int)body["resultStatus"]);
            Assert.Equal("Y", TestHost.Query("SELECT Imported FROM adaptor_order_purchase WHERE PurchaseOrderCode = 'PO9001'").Rows[0][0].ToString());
            // Found by the supplier invoice number PO9001-SO5001 set from the fixture, with total
            // 126.
            JObject order = apiRecord("Purchase/Order/Item", "SupplierInvoiceNumber", "PO9001-SO5001");
            Assert.Equal(Supplier1 + "|126", order["Supplier"]["UID"] + "|" + order["TotalAmount"]);
        }

        [Fact]
        public void ImportCustomerAccountPayment_PaysTheInvoice()
        {
            JObject body = post("importCustomerAccountPayment", data("customer_payment.json"));

            Assert.Equal(WebResultConstants.RESULT_SUCCESS, (int)body["resultStatus"]);
            Assert.Equal("Y", TestHost.Query("SELECT Imported FROM adaptor_customer_account_payment WHERE Payment_id = 'PAY-9002'").Rows[0][0].ToString());
            // Invoice 00000102 is left with a 300 balance after the payment.
            Assert.Equal(300m, (decimal)apiRecord("Sale/Invoice/Item", "Number", "00000102")["BalanceDueAmount"]);
        }

        [Fact]
        public void ImportCustomerAccountPayment_RecordFailingAfterAnImportedOne_IsNotImported()
        {
            // Two payments of 25.00 on the same invoice. The first is for Customer1; the second is
            // for an unknown customer and must fail on its own.
            JObject document = JObject.Parse("{\"dataRecords\": [" +
                "{\"keyCustomerAccountID\": \"" + Customer1 + "\", \"paymentID\": \"PAY-9003\", \"paymentAmount\": 25.00, \"records\": [{\"keyRecordID\": \"66666666-0000-0000-0000-000000000001\", \"recordType\": \"INVOICE\", \"amount\": 25.00}]}," +
                "{\"keyCustomerAccountID\": \"22222222-0000-0000-0000-000000000099\", \"paymentID\": \"PAY-9004\", \"paymentAmount\": 25.00, \"records\": [{\"keyRecordID\": \"66666666-0000-0000-0000-000000000001\", \"recordType\": \"INVOICE\", \"amount\": 25.00}]}]}");

            Assert.Equal(WebResultConstants.RESULT_SUCCESS, (int)post("importCustomerAccountPayment", document)["resultStatus"]);
            // The first payment stays imported ("Y") while the second is marked "N". The whole
            // request still reports success. The SQL uses || to join the code and flag.
            Assert.Equal(new[] { "PAY-9003|Y", "PAY-9004|N" }, TestHost.Query("SELECT Payment_id || '|' || Imported FROM adaptor_customer_account_payment WHERE Payment_id IN ('PAY-9003', 'PAY-9004') ORDER BY Payment_id").Rows.Cast<System.Data.DataRow>().Select(r => r[0].ToString()));
        }

        #endregion

        #region exports

        [Fact]
        public void ExportProducts_ActiveSoldItems()
        {
            JObject body = get("getProducts?key=" + Key);

            Assert.Equal(WebResultConstants.RESULT_SUCCESS, (int)body["resultStatus"]);
            Assert.Equal(new[] { "HAM-16", "SCR-PH2", "DRL-18V" }, values(body, "dataRecords", "productCode"));
        }

        [Fact]
        public void ExportTaxcodes()
        {
            JObject body = get("getTaxcodes?key=" + Key);

            // FRE has no rate, so its null value joins as an empty string.
            Assert.Equal(new[] { "GST|10", "FRE|" }, body["dataRecords"].Select(r => r["taxcode"] + "|" + r["taxcodePercentageRate"]));
        }

        [Fact]
        public void ExportCategories_TreeFromTheCategoryPaths()
        {
            JObject body = get("getProductCategories?key=" + Key);

            // Each category as id<parent: Tools sits under "1", and the other two sit under Tools.
            Assert.Equal(new[] { "Tools<1", "Hand-Tools<Tools", "Power-Tools<Tools" }, body["dataRecords"].Select(r => r["keyCategoryID"] + "<" + r["keyCategoryParentID"]));
            // Hand-Tools lists two products.
            Assert.Equal(2, body["dataRecords"][1]["keyProductIDs"].Count());
        }

        [Fact]
        public void ExportStockQuantities_AllInventoriedItems()
        {
            JObject body = get("getProductStockQuantities?key=" + Key + "&keyProductID=&obtainAll=Y");

            // Four inventoried items. The fourth has no qtyAvailable, so its null is mapped to ""
            // for the comparison.
            Assert.Equal(new[] { "35", "12", "3", "" }, values(body, "dataRecords", "qtyAvailable").Select(v => v ?? ""));
        }

        [Fact]
        public void ExportProductPricing_BaseSellingPrices()
        {
            JObject body = get("getProductPricing?key=" + Key);

            // One base selling price per exported item, under price level BASE.
            Assert.Equal(new[] { "BASE|24.95", "BASE|9.5", "BASE|189" }, body["dataRecords"].Select(r => r["keyPriceLevelID"] + "|" + r["price"]));
        }

        [Fact]
        public void ExportSalesReps()
        {
            JObject body = get("getSalesReps?key=" + Key);

            Assert.Equal("REP01|Jane Smith", body["dataRecords"][0]["salesRepCode"] + "|" + body["dataRecords"][0]["name"]);
        }

        [Fact]
        public void ExportCustomerAccounts()
        {
            JObject body = get("getCustomerAccounts?key=" + Key);

            // CUS002 has no balance, so it joins as "".
            Assert.Equal(new[] { "CUS001|5000|440", "CUS002|1000|" }, body["dataRecords"].Select(r => r["customerAccountCode"] + "|" + r["limit"] + "|" + r["balance"]));
        }

        [Fact]
        public void ExportCustomerAccountAddresses()
        {
            JObject body = get("getCustomerAccountAddresses?key=" + Key);

            // The address ID is the customer UID with "-1" appended.
            Assert.Equal(Customer1 + "-1|12 Wharf Road|VIC|3186", string.Join("|", new[] { "keyAddressID", "address1", "region", "postcode" }.Select(f => body["dataRecords"][0][f])));
        }

        [Fact]
        public void ExportCustomerAccountStatus_OnHoldAccount()
        {
            // Customer 2 is checked with all three checks on, and is reported on hold.
            JObject body = get("getCustomerAccountStatus?key=" + Key + "&keyCustomerAccountID=22222222-0000-0000-0000-000000000002&checkOnHold=Y&checkBalance=Y&checkTerms=Y");

            Assert.Equal("CUS002|Y", body["dataRecords"].Single()["customerAccountCode"] + "|" + body["dataRecords"][0]["isOnHold"]);
        }

        #endregion

        #region enquiries

        [Fact]
        public void CustomerAccountEnquiry_InvoicesNewestFirst()
        {
            // Zero dates, page 1 of 10: both invoices come back, 00000102 ahead of 00000101.
            JObject body = get("getCustomerAccountEnquiry?adaptorKey=&adaptorPassword=&keyCustomerAccountID=" + Customer1 + "&recordType=INVOICE&beginDate=0&endDate=0&pageNumber=1&numberOfRecords=10&outstandingRecords=&searchString=&keyRecordIDs=&searchType=");

            Assert.Equal(new[] { "00000102", "00000101" }, values(body, "invoiceRecords", "invoiceNumber"));
        }

        [Fact]
        public void CustomerAccountEnquiry_SalesOrderWithItsLines()
        {
            // Fetches one sales order by its ID, with its delivery address and lines.
            JObject body = get("getCustomerAccountRecord?adaptorKey=&adaptorPassword=&keyCustomerAccountID=" + Customer1 + "&recordType=ORDER_SALE&keyRecordID=77777777-0000-0000-0000-000000000001");

            JToken order = body["orderSaleRecords"].Single();
            Assert.Equal("00000201|12 Wharf Road", order["orderNumber"] + "|" + order["deliveryAddress1"]);
            Assert.Equal("SCR-PH2|10|95", order["lines"].Single()["lineItemCode"] + "|" + order["lines"][0]["quantityOrdered"] + "|" + order["lines"][0]["totalPriceIncTax"]);
        }

        [Fact]
        public void SupplierAccountEnquiry_PurchaseOrders()
        {
            // keyRecordIDs names two IDs, but only one purchase order, 00000301, comes back.
            JObject body = get("getSupplierAccountEnquiry?keySupplierAccountID=" + Supplier1 + "&recordType=ORDER_PURCHASE&beginDate=0&endDate=0&pageNumber=1&numberOfRecords=10&outstandingRecords=&searchString=&keyRecordIDs=33333333-0000-0000-0000-000000000009,88888888-0000-0000-0000-000000000001&searchType=&orderByField=&orderByDirection=");

            Assert.Equal(new[] { "00000301" }, values(body, "orderPurchaseRecords", "orderNumber"));
        }

        [Fact]
        public void SupplierAccountEnquiry_PurchaseOrderWithItsLines()
        {
            JObject body = get("getSupplierAccountRecord?keySupplierAccountID=" + Supplier1 + "&recordType=ORDER_PURCHASE&keyRecordID=88888888-0000-0000-0000-000000000001");

            Assert.Equal("DRL-18V|3", body["orderPurchaseRecords"].Single()["lines"].Single()["lineItemCode"] + "|" + body["orderPurchaseRecords"][0]["lines"][0]["quantityOrdered"]);
        }

        #endregion

        #region connection

        [Fact]
        public void ConnectorStatus_ReachesTheCompanyFile()
        {
            // Status comes back in adaptorStatus, not resultStatus.
            Assert.Equal(WebResultConstants.RESULT_SUCCESS, (int)get("getConnectorStatus?key=" + Key)["adaptorStatus"]);
        }

        [Fact]
        public void ConnectorStatus_CloudCompanyFileThroughTheRefreshToken()
        {
            // Counted first, so only requests made by this call are searched for the OAuth token
            // request.
            int requests = api.getRequests().Count;
            Assert.Equal(WebResultConstants.RESULT_SUCCESS, (int)get("getConnectorStatus?key=" + KeyCloud, KeyCloud)["adaptorStatus"]);
            Assert.Contains(api.getRequests().Skip(requests), r => r.StartsWith("POST /oauth2/v1/authorize"));
        }

        [Fact]
        public void Taxcodes_WrongCompanyFilePassword_FailWithTheAPIAnswer()
        {
            // An extra adaptor, set up like the main one but with a wrong company file password.
            int id = TestHost.AddAdaptor(ConnectorHostConfig.CONNECTOR_TYPE_MYOBACCOUNTRIGHT2016, "ar2016badpass");
            TestHost.Execute(File.ReadAllText(Path.Combine(DataFolder, "adaptor.sql")).Replace("{adaptorID}", id.ToString()));
            TestHost.Execute("UPDATE adaptor_properties_MYOBAccountRight2016 SET AccountRightUserPassword = 'wrong' WHERE ConnectorAdaptor_id = @id", ("@id", id));
            TestHost.Start();

            // The adaptor comes from the second argument; key=x is ignored.
            JObject body = get("getTaxcodes?key=x", "ar2016badpass");

            Assert.NotEqual(WebResultConstants.RESULT_SUCCESS, (int)body["resultStatus"]);
            Assert.Contains("401", (string)body["message"]);
        }

        #endregion

        #region paging and filters

        [Fact]
        public void ExportProducts_FullPageAsksForTheNext()
        {
            // Counted first; after that, only requests naming PagingCompanyFile are counted, so
            // traffic from parallel tests is ignored.
            int requests = api.getRequests().Count;

            JObject body = get("getProducts?key=" + KeyPaging, KeyPaging);

            // The first page of 1000 is full, so a second page is asked for and returns the last
            // record: 1000 + 1 = 1001.
            Assert.Equal(1001, body["dataRecords"].Count());
            List<string> pages = api.getRequests().Skip(requests).Where(r => r.Contains(PagingCompanyFile)).ToList();
            Assert.Equal(2, pages.Count);
            // The page offset steps by the page size: skip 0, then skip 1000.
            Assert.EndsWith("$top=1000&$skip=0", pages[0]);
            Assert.EndsWith("$top=1000&$skip=1000", pages[1]);
        }

        [Fact]
        public void SupplierAccountEnquiry_PageZeroFullPageAsksForTheNext()
        {
            // pageNumber=0 with 1000 records per page asks for everything. It takes two API pages
            // to collect all 1001 purchase orders.
            JObject body = get("getSupplierAccountEnquiry?keySupplierAccountID=" + Supplier1 + "&recordType=ORDER_PURCHASE&beginDate=0&endDate=0&pageNumber=0&numberOfRecords=1000&outstandingRecords=&searchString=&keyRecordIDs=&searchType=&orderByField=&orderByDirection=", KeyPaging);

            // A count of 1001 distinct numbers, equal to the total, shows no order was repeated
            // across pages.
            Assert.Equal(1001, values(body, "orderPurchaseRecords", "orderNumber").Distinct().Count());
            Assert.Equal(1001, body["orderPurchaseRecords"].Count());
        }

        [Fact]
        public void CustomerAccountEnquiry_PageZeroFullPageAsksForTheNext()
        {
            // Same pageNumber=0 paging for invoices, on the paging adaptor.
            JObject body = get("getCustomerAccountEnquiry?adaptorKey=&adaptorPassword=&keyCustomerAccountID=" + Customer1 + "&recordType=INVOICE&beginDate=0&endDate=0&pageNumber=0&numberOfRecords=1000&outstandingRecords=&searchString=&keyRecordIDs=&searchType=", KeyPaging);

            Assert.Equal(1001, values(body, "invoiceRecords", "invoiceNumber").Distinct().Count());
            Assert.Equal(1001, body["invoiceRecords"].Count());
        }

        [Fact]
        public void CustomerAccountEnquiry_DateRangeOutstandingAndPage()
        {
            // 2024-02-01 to 2024-04-30, outstanding only: the invoice of 2024-03-11 (the 2024-02-05 one is paid).
            string query = "getCustomerAccountEnquiry?adaptorKey=&adaptorPassword=&keyCustomerAccountID=" + Customer1 + "&recordType=INVOICE&beginDate=1706745600000&endDate=1714435200000&pageNumber={page}&numberOfRecords=1&outstandingRecords=TRUE&searchString=&keyRecordIDs=&searchType=";

            // Page 1 of size 1 holds the only matching invoice.
            Assert.Equal(new[] { "00000102" }, values(get(query.Replace("{page}", "1")), "invoiceRecords", "invoiceNumber"));
            // Page 2 may give an empty list or no field at all; both count as empty.
            Assert.Empty(get(query.Replace("{page}", "2"))["invoiceRecords"] ?? new JArray());
            // Page 2 of size 1 skips (2 - 1) × 1 = 1 record. The date range and the outstanding
            // flag reach the API as OData filters.
            Assert.Contains(api.getRequests(), r => r.Contains("Date ge datetime'2024-02-01T00:00:00' and Date le datetime'2024-04-30T00:00:00'") && r.Contains("BalanceDueAmount gt 0") && r.Contains("$skip=1"));
        }

        [Fact]
        public void ExportStockQuantities_OneProduct()
        {
            // Asks for a single item by its UID with obtainAll=N. It has 3 available.
            JObject body = get("getProductStockQuantities?key=" + Key + "&keyProductID=11111111-0000-0000-0000-000000000003&obtainAll=N");

            Assert.Equal("11111111-0000-0000-0000-000000000003|3", body["dataRecords"].Single()["keyProductID"] + "|" + body["dataRecords"][0]["qtyAvailable"]);
        }

        #endregion

        #region settings window

        /// <summary>
        /// Opens the adaptor's settings window on a thread of its own, runs the action on it and closes the window;
        /// returns the captions of the message boxes that came up (each is closed at once).
        /// </summary>
        private static List<string> onSettingsForm(Action<Form> action)
        {
            // Filled only on the window thread, by the timer, and read after OnWindowThread
            // returns.
            List<string> dialogs = new List<string>();
            TestHost.OnWindowThread(() =>
            {
                // The form is created by reflection from its type name, with the host database,
                // the form adaptor's ID and its key.
                Form form = (Form)Activator.CreateInstance(Type.GetType("AdaptorMYOBAccountRight2016.AdaptorSettingsForm, AdaptorMYOBAccountRight2016"), TestHost.Database, formAdaptorID, KeyForm, KeyForm);
                form.Show();
                // A WinForms timer ticks on the window thread's message loop. So it also fires
                // while a button click is held up in a modal loop, and closing the dialog lets the
                // click return.
                System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 200 };
                closer.Tick += (sender, e) =>
                {
                    foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
                    {
                        // CloudAccessForm is spared so the cloud-access test can drive it. Every
                        // other extra form is recorded by caption and closed.
                        if (open != form && open.GetType().Name != "CloudAccessForm")
                        {
                            dialogs.Add(open.Text);
                            open.Close();
                        }
                    }
                };
                closer.Start();
                action(form);
                // Stopped before the form closes, so no tick runs after the action.
                closer.Stop();
                form.Close();
            });
            return dialogs;
        }

        private static T control<T>(Form form, string name) where T : Control
        {
            // Searches child controls at any depth. Throws unless exactly one control has the
            // name.
            return (T)form.Controls.Find(name, true).Single();
        }

        [Fact]
        public void SettingsForm_SaveSettings_WritesTheProperties()
        {
            List<string> dialogs = onSettingsForm(form =>
            {
                // Shows the form loaded the adaptor's settings from adaptor.sql.
                Assert.Equal("http://127.0.0.1:18500/AccountRight", control<TextBox>(form, "txtAccountRightAPIURI").Text);
                control<TextBox>(form, "txtCloudOAuthRefreshToken").Text = "saved-refresh-token";
                // A refused value leaves Update usable: corrected, the next press saves.
                control<TextBox>(form, "txtPaymentDiscountDays").Text = "abc";
                control<Button>(form, "btnUpdateGeneralSettings").PerformClick();
                control<TextBox>(form, "txtPaymentDiscountDays").Text = "7";
                control<Button>(form, "btnUpdateGeneralSettings").PerformClick();
            });

            // The refused "abc" raised the first dialog.
            Assert.Equal("Incorrect Value", dialogs[0]);
            // Both the token and the corrected 7 were saved by the second press.
            Assert.Equal("saved-refresh-token|7", string.Join("|", TestHost.Query("SELECT CloudOAuthRefreshToken, PaymentTermsDiscountDays FROM adaptor_properties_MYOBAccountRight2016 WHERE ConnectorAdaptor_id = @id", ("@id", formAdaptorID)).Rows[0].ItemArray));
        }

        [Fact]
        public void SettingsForm_EditMapping_WritesTheSourceURI()
        {
            onSettingsForm(form =>
            {
                // Entering the Data Exports tab loads the mappings, the first (by label) shown.
                TabControl tabs = control<TabControl>(form, "tabSettings");
                tabs.SelectedTab = control<TabPage>(form, "tabExports");
                // Calls the tab's private Enter handler through reflection, with the form as
                // sender, so the mappings are loaded before the text box is edited.
                form.GetType().GetMethod("tabExports_Enter", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(form, new object[] { form, EventArgs.Empty });
                control<TextBox>(form, "txtDataExportSourceURILocation").Text = "/Contact/Customer?$top={recordsPerPage}&$skip={pageOffset}";
                control<Button>(form, "btnUpdateExportSettings").PerformClick();
            });

            // The mapping shown first, Customer Account Addresses, gets the new address.
            Assert.Equal("/Contact/Customer?$top={recordsPerPage}&$skip={pageOffset}", TestHost.Query("SELECT SourceURILocation FROM adaptor_data_mapping WHERE ConnectorAdaptor_id = @id AND DataMappingLabel = 'Customer Account Addresses'", ("@id", formAdaptorID)).Rows[0][0]);
        }

        [Fact]
        public void SettingsForm_TestConnection_ReportsSuccessThenFailure()
        {
            List<string> dialogs = onSettingsForm(form =>
            {
                // The first click uses the loaded settings and succeeds.
                control<Button>(form, "btnTestConnection").PerformClick();
                control<TextBox>(form, "txtAccountRightCompanyFileGUID").Text = "6d2e1b7a-4c3f-4e8b-9a21-5f0c8d9e1a99";
                control<Button>(form, "btnTestConnection").PerformClick();
            });

            Assert.Equal(new[] { "Successful Connection", "Error" }, dialogs);
        }

        [Fact]
        public void SettingsForm_CloudAccess_ExchangesTheSignInCodeForARefreshToken()
        {
            // The sign-in (consent taken as given) sends the browser to the redirect URL with the access code.
            HttpWebRequest signIn = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + APIPort + "/oauth2/account/authorize?client_id=ar-developer-key&redirect_uri=" + Uri.EscapeDataString("http://127.0.0.1:18500/signed-in") + "&response_type=code&scope=CompanyFile");
            // Keeps the 302 answer so the Location header, which holds the access code, can be
            // read.
            signIn.AllowAutoRedirect = false;
            string redirect;
            using (HttpWebResponse response = (HttpWebResponse)signIn.GetResponse())
            {
                redirect = response.Headers["Location"];
            }
            string refreshToken = null;

            onSettingsForm(form =>
            {
                // Runs on the window thread while the click below opens CloudAccessForm. It checks
                // every 300 ms until the form is open.
                System.Windows.Forms.Timer driver = new System.Windows.Forms.Timer { Interval = 300 };
                driver.Tick += (sender, e) =>
                {
                    Form cloudForm = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "CloudAccessForm");
                    if (cloudForm != null)
                    {
                        // Stopped first so the form is driven only once.
                        driver.Stop();
                        // The whole redirect URL goes in as the access code.
                        control<TextBox>(cloudForm, "txtAccessCode").Text = redirect;
                        control<Button>(cloudForm, "btnGetRefreshToken").PerformClick();
                        // Read before the form is closed.
                        refreshToken = control<TextBox>(cloudForm, "txtRefreshToken").Text;
                        cloudForm.Close();
                    }
                };
                driver.Start();
                control<Button>(form, "btnMYOBCloudAccessUtility").PerformClick();
            });

            // The token must be 32 lower-case hexadecimal characters.
            Assert.Matches("^[0-9a-f]{32}$", refreshToken);
        }

        #endregion
    }
}
