/*
 * Runs the Generic1 adaptors end to end against real data sources built fresh for each test run:
 * two SQLite database files, a CSV folder and a local HTTP listener. The static constructor
 * prepares every source and registers every adaptor in the host database before it starts the
 * host. Each test then goes through TestHost's REST calls, or calls the adaptor or settings window
 * directly, and checks either the returned records or what landed in the source. The listener and
 * both databases are shared by all tests, so tests that count requests or posts take a baseline or
 * use a path no other test writes to.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using AdaptorGeneric1;
using ConnectorLibrary;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ConnectorTests
{
    /// <summary>
    /// AdaptorGeneric1 (connector type 8) through the REST service, one adaptor per kind of data source that runs here,
    /// each with the data mappings of data/generic1ds/ and the routes of data/generic1ds/routes.sql: SQLite (6) and ODBC (2)
    /// reading and writing the SQL stand-in (stubs/odbc/generic1.sql, DSN Generic1, needs ODBCINI), a CSV folder (4), and a
    /// JSON web service (5) and an ESD web service (3) answered by a stand-in HTTP server on 127.0.0.1. Two more CSV
    /// adaptors are changed in the settings window while the host runs.
    /// </summary>
    public class Generic1DataSourceTests
    {
        /// <summary>
        /// Fixed file the ODBC adaptors write to; tests open it directly with SQLite to see what
        /// those adaptors inserted.
        /// </summary>
        private const string OdbcDatabase = "/tmp/connector-odbc/generic1.db";
        /// <summary>
        /// Parent of the test binary folder; for example a BaseDirectory of "/r/bin/" combines to
        /// "/r/bin/.." and resolves to "/r".
        /// </summary>
        private static readonly string Repository = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".."));
        private static readonly string Data = Path.Combine(Repository, "tests/ConnectorTests/data/generic1ds");
        private static readonly string Folder = Path.Combine(TestHost.Folder, "generic1ds");
        private static readonly string SqliteDatabase = Path.Combine(Folder, "accounting.db");
        /// <summary>
        /// Kept with a trailing separator, like the folder saved in the settings-window test, and
        /// stored as the CSV adaptors' FolderLocation.
        /// </summary>
        private static readonly string CsvFolder = Path.Combine(Folder, "csv") + Path.DirectorySeparatorChar;
        /// <summary>
        /// One listener for the whole class, so its request and post lists grow across tests.
        /// </summary>
        private static readonly WebServiceStandIn WebService;

        /// <summary>
        /// Runs once before the first test; the order matters, because the listener's port must be
        /// known before the web adaptors' addresses are written, and every adaptor row must exist
        /// before TestHost.Start.
        /// </summary>
        static Generic1DataSourceTests()
        {
            Directory.CreateDirectory(Folder);
            Directory.CreateDirectory(CsvFolder);
            foreach (string file in Directory.GetFiles(Path.Combine(Data, "csv")))
            {
                // Overwrites copies left by an earlier run, since tests also write files into this
                // folder.
                File.Copy(file, Path.Combine(CsvFolder, Path.GetFileName(file)), true);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(OdbcDatabase));
            foreach (string database in new[] { SqliteDatabase, OdbcDatabase })
            {
                // File.Delete does nothing when the file is absent, so the first run and later
                // runs both start from an empty database.
                File.Delete(database);
                // The shared schema script and the accounting data are run as one batch, so the
                // SQLite and ODBC databases start with the same tables and rows.
                accountingExecute(database, File.ReadAllText(Path.Combine(Repository, "stubs/odbc/generic1.sql")) + File.ReadAllText(Path.Combine(Data, "accounting.sql")));
            }
            WebService = new WebServiceStandIn(Data);
            string address = "127.0.0.1:" + WebService.Port;

            addAdaptor("g1ds-sqlite", 6, "INSERT INTO adaptor_data_source_sqlite_db (AdaptorDataSource_id, DataSourceFilePath, WriteDataWithTransactions) VALUES (@source, @value, 1)", SqliteDatabase, "sql-mappings.sql");
            addAdaptor("g1ds-odbc", 2, "INSERT INTO adaptor_data_source_odbc (AdaptorDataSource_id, DataSourceName, WriteDataWithTransactions) VALUES (@source, @value, 1)", "Generic1", "sql-mappings.sql");
            addAdaptor("g1ds-odbc-prepared", 2, "INSERT INTO adaptor_data_source_odbc (AdaptorDataSource_id, DataSourceName, WriteDataWithTransactions, WriteDataWithPreparedStatements) VALUES (@source, @value, 1, 1)", "Generic1", "sql-mappings.sql");
            // Three adaptors on the same folder, so the two settings-window tests can change their
            // own adaptor without touching the one the other CSV tests read.
            foreach (string key in new[] { "g1ds-csv", "g1ds-fields", "g1ds-folder" })
            {
                // The C# escapes leave the SQL holding the backslash text '\r\n' as the row
                // delimiter, not an actual CR LF pair.
                addAdaptor(key, 4, "INSERT INTO adaptor_data_source_csv (AdaptorDataSource_id, FolderLocation, DataFieldDelimiter, DataRowDelimiter, DataFieldEnclosingCharacter, DataFieldEscapingCharacter) VALUES (@source, @value, ',', '\\r\\n', '\"', '\"')", CsvFolder, "csv-mappings.sql");
            }
            addAdaptor("g1ds-json", 5, "INSERT INTO adaptor_data_source_http_json (AdaptorDataSource_id, DataSourceHTTPProtocol, DataSourceAddress, DataSourceDataType) VALUES (@source, 'http://', @value, 'JSON')", address + "/ws", "ws-mappings.sql");
            addAdaptor("g1ds-esd", 3, "INSERT INTO adaptor_data_source_http_esd (AdaptorDataSource_id, DataSourceHTTPProtocol, DataSourceAddress) VALUES (@source, 'http://', @value)", address + "/esd", "esd-mappings.sql");
            // the JSON web service's products again, asked for a page of one record at a time
            addAdaptor("g1ds-paged", 5, "INSERT INTO adaptor_data_source_http_json (AdaptorDataSource_id, DataSourceHTTPProtocol, DataSourceAddress, DataSourceDataType, RecordsPerPageCount) VALUES (@source, 'http://', @value, 'JSON', 1)", address + "/ws", "ws-mappings.sql");
            // Only this adaptor's products mapping gets the templated URI; the paging test expects
            // {pageNumber} to run from 1 and {recordsPerPage} to be 1.
            TestHost.Execute("UPDATE adaptor_data_mapping SET SourceURILocation = '/products.json?page={pageNumber}&size={recordsPerPage}' WHERE DataMappingName = 'products' AND ConnectorAdaptor_id = (SELECT ConnectorAdaptor_id FROM connector_adaptor WHERE ConnectorKey = 'g1ds-paged')");
            // the JSON web service in a data source session, for product attributes and combinations
            addAdaptor("g1ds-session", 5, "INSERT INTO adaptor_data_source_http_json (AdaptorDataSource_id, DataSourceHTTPProtocol, DataSourceAddress, DataSourceDataType) VALUES (@source, 'http://', @value, 'JSON')", address + "/ws", "ws-session-mappings.sql");
            TestHost.Start();
        }

        [Fact]
        public void SQLite_Products_AreActiveProductsOfTable()
        {
            // P2 has no barcode, so its value renders as nothing after the last colon.
            Assert.Equal(new[] { "P1:Widget:9300000000011", "P2:Gadget:" }, dataRecords("g1ds-sqlite", "getProducts?key=x").Select(r => r["keyProductID"] + ":" + r["name"] + ":" + r["barcode"]));
        }

        [Fact]
        public void SQLite_Taxcodes_AreTaxcodesOfTableWithTheirLabels()
        {
            // Sorted here because the assertion should not depend on the order in which the route
            // returns the taxcodes.
            Assert.Equal(new[] { "FRE:Tax free", "GST:Goods and services tax" }, dataRecords("g1ds-sqlite", "getTaxcodes?key=x").Select(r => r["taxcode"] + ":" + r["taxcodeLabel"]).OrderBy(t => t));
        }

        [Fact]
        public void SQLite_ImportSalesOrder_InsertsOrderAndItsLines()
        {
            post("g1ds-sqlite", "importSalesOrders?key=x", "order_sale.json");

            // The join gives one row per order line, and each row is flattened with "|" so two
            // rows show both the header fields and the line fields.
            DataTable lines = accountingQuery(SqliteDatabase, "SELECT order_code, customer_code, po_number, line_number, product_code, quantity, price_ex_tax FROM sales_order INNER JOIN sales_order_line USING (sales_order_id) WHERE order_code = 'WEB-5101' ORDER BY line_number");
            Assert.Equal(new[] { "WEB-5101|C100|PO-1|1|P1|3|9", "WEB-5101|C100|PO-1|2|P2|1|16" }, lines.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)));
        }

        [Fact]
        public void ODBC_CustomerAccounts_AreCustomersOfTable()
        {
            // The cast turns the JSON number into a decimal before formatting, so the balance
            // compares as a number such as "500".
            Assert.Equal(new[] { "C100:Acme Pty Ltd:2:500", "C200:Overdue Co:1:1300" }, dataRecords("g1ds-odbc", "getCustomerAccounts?key=x").Select(r => r["keyCustomerAccountID"] + ":" + r["orgName"] + ":" + r["keyPriceLevelID"] + ":" + (decimal)r["balance"]));
        }

        [Fact]
        public void LocationAndSupplierContacts_AreContactsOfTheirOwner()
        {
            // Both adaptors use sql-mappings.sql over databases built from the same scripts, so
            // the same contact is expected from each.
            foreach (string key in new[] { "g1ds-sqlite", "g1ds-odbc" })
            {
                Assert.Equal(new[] { "K1:MAIN:Sam Store" }, dataRecords(key, "getLocationContacts?key=x").Select(r => r["keyContactID"] + ":" + r["keyLocationID"] + ":" + r["name1"]));
            }
            Assert.Equal(new[] { "K2:S100" }, dataRecords("g1ds-odbc", "getSupplierAccountContacts?key=x").Select(r => r["keyContactID"] + ":" + r["keySupplierAccountID"]));
        }

        [Fact]
        public void ODBC_ImportPurchaseOrder_InsertsOrderAndItsLines()
        {
            // The empty adaptorKey and adaptorPassword parameters are still sent; post asserts an
            // OK status and a successful resultStatus.
            post("g1ds-odbc", "importPurchaseOrders?adaptorKey=&adaptorPassword=", "order_purchase.json");
            // the same order again with prepared statements, whose fields have no database type set
            TestHost.Post("importPurchaseOrders?adaptorKey=&adaptorPassword=", "g1ds-odbc-prepared", File.ReadAllText(Path.Combine(Data, "order_purchase.json")).Replace("PO9001", "PO9002"), out HttpStatusCode status);

            // Both ODBC adaptors write to the same database, so both codes are found; ORDER BY
            // puts PO9001 first.
            DataTable lines = accountingQuery(OdbcDatabase, "SELECT order_code, supplier_code, instructions, product_code, quantity FROM purchase_order INNER JOIN purchase_order_line USING (purchase_order_id) WHERE order_code IN ('PO9001', 'PO9002') ORDER BY order_code");
            Assert.Equal(new[] { "PO9001|S1|Deliver to back door|P2|12", "PO9002|S1|Deliver to back door|P2|12" }, lines.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)));
        }

        [Fact]
        public void CSV_ProductPricing_IsPriceOfEachLevel()
        {
            // Two products at two price levels each give four key/level pairs, formatted after a
            // decimal cast.
            Assert.Equal(new[] { "P1/1:10", "P1/2:9", "P2/1:20", "P2/2:16" }, dataRecords("g1ds-csv", "getProductPricing?key=x").Select(r => r["keyProductID"] + "/" + r["keyPriceLevelID"] + ":" + (decimal)r["price"]));
        }

        [Fact]
        public void CSV_Locations_SkipRowsWithoutLocationKey()
        {
            // the second file has no Code column, so its row has no location key
            File.WriteAllText(Path.Combine(CsvFolder, "locations.csv"), "Code,Name\r\nMAIN,Main store\r\n");
            // Both files match the 'locations*.csv' pattern used below, so the mapping reads them
            // together.
            File.WriteAllText(Path.Combine(CsvFolder, "locations-closed.csv"), "Name\r\nOld store\r\n");
            int adaptorID = Convert.ToInt32(TestHost.Query("SELECT ConnectorAdaptor_id FROM connector_adaptor WHERE ConnectorKey = 'g1ds-csv'").Rows[0][0]);
            // The cross join with VALUES adds one mapping per name for each data source of the
            // adaptor; column1 is SQLite's name for the first VALUES column.
            TestHost.Execute("INSERT INTO adaptor_data_mapping (ConnectorAdaptor_id, AdaptorDataSource_id, DataMappingName, DataMappingLabel, DataMappingType, SourceFileLocation) " +
                "SELECT ConnectorAdaptor_id, AdaptorDataSource_id, column1, column1, 'EXPORT', 'locations*.csv' FROM adaptor_data_source, (VALUES ('warehouse'), ('exportlocationattribute')) WHERE ConnectorAdaptor_id = @adaptor", ("@adaptor", adaptorID));
            // Only the 'warehouse' mapping gets fields: keyLocationID from Code and locationName
            // from Name.
            TestHost.Execute("INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, DestinationField, DestinationFieldLabel, SourceField, SourceFieldLabel, IsUserDefined, IsActive) " +
                "SELECT AdaptorDataMapping_id, column1, column1, column2, column2, 'Y', 'Y' FROM adaptor_data_mapping, (VALUES ('keyLocationID', 'Code'), ('locationName', 'Name')) WHERE ConnectorAdaptor_id = @adaptor AND DataMappingName = 'warehouse'", ("@adaptor", adaptorID));
            foreach (DataRow mapping in TestHost.Query("SELECT AdaptorDataMapping_id FROM adaptor_data_mapping WHERE ConnectorAdaptor_id = @adaptor AND DataMappingName IN ('warehouse', 'exportlocationattribute')", ("@adaptor", adaptorID)).Rows)
            {
                // The running host loads only mappings it is told to reload, so each new mapping
                // is reloaded and must report success.
                Assert.True(ConnectorHostConfig.reloadAdaptorDataMapping(adaptorID, Convert.ToInt32(mapping[0])));
            }

            // The adaptor is called directly, not over REST, and its resultStatus and message are
            // checked before the records are.
            var locations = ConnectorHostConfig.getAccountingAdaptor("g1ds-csv").getLocations();
            Assert.True(locations.resultStatus == WebResultConstants.RESULT_SUCCESS, locations.message);
            // The row from locations-closed.csv has no Code, so it has no keyLocationID and only
            // MAIN is returned.
            Assert.Equal(new[] { "MAIN:Main store" }, locations.dataRecords.Select(l => l.keyLocationID + ":" + l.locationName));
        }

        [Fact]
        public void CSV_ImportPurchaseOrder_WritesOrderAndLineFilesWithoutTextLineMapping()
        {
            post("g1ds-csv", "importPurchaseOrders?adaptorKey=&adaptorPassword=", "order_purchase.json");

            // Exactly one order file may exist; its line file has the same name with "-lines"
            // before ".csv".
            string order = Assert.Single(Directory.GetFiles(CsvFolder, "purchase-order-*.csv"), f => !f.EndsWith("-lines.csv"));
            Assert.Contains("\"PO9001\"", File.ReadAllText(order));
            Assert.Contains("\"S1\"", File.ReadAllText(order));
            string[] lines = File.ReadAllLines(order.Replace(".csv", "-lines.csv"));
            // Two lines in all; the second is the order's single line record, which begins with
            // "L" and line number 1.
            Assert.Equal(2, lines.Length);
            Assert.StartsWith("\"L\",\"1\",", lines[1]);
            Assert.Contains("\"P2\"", lines[1]);
        }

        [Fact]
        public void JSON_CustomerAccounts_ReadFromNestedRecordPath()
        {
            // C200 has no email, so nothing appears between its two colons.
            Assert.Equal(new[] { "C100:Acme Pty Ltd:accounts@acme.example:500", "C200:Overdue Co::1300" }, dataRecords("g1ds-json", "getCustomerAccounts?key=x").Select(r => r["keyCustomerAccountID"] + ":" + r["orgName"] + ":" + r["email"] + ":" + (decimal)r["balance"]));
        }

        [Fact]
        public void JSON_OrderLineAttributeProfileWithoutIdentifier_IsNotAdded()
        {
            // A mapping built in memory, with only the two export fields the method reads, so the
            // test does not depend on any stored mapping.
            AdaptorDataMapping export = new AdaptorDataMapping();
            export.exportFieldMap["keyAttributeProfileID"] = new[] { "id" };
            export.exportFieldMap["profileCode"] = new[] { "code" };
            var profiles = new List<EcommerceStandardsDocuments.ESDRecordOrderLineAttributeProfile>();
            // Passed by ref, so values the method stores from one record carry over to its call
            // for the next.
            string last = "", last2 = "", last3 = "";
            foreach (string record in new[] { "{\"id\": \"SIZE\", \"code\": \"S\"}", "{\"id\": \"\", \"name\": \"Colour\"}" })
            {
                // The second record has an empty id, so it must not be added to the list.
                AdaptorDataSourceTypeWSJSONDataExporter.addSalesOrderLineAttributeProfileRecordToList(export, JObject.Parse(record), 0, 0, 0, 1, ref last, ref last2, ref last3, profiles, new HashSet<string>(), new JObject());
            }

            Assert.Equal(new[] { "SIZE" }, profiles.Select(p => p.keyAttributeProfileID));
        }

        [Fact]
        public void JSON_ImportSupplierInvoice_PostsBodyOfTemplates()
        {
            post("g1ds-json", "importSupplierAccountInvoices", "supplier_invoice.json");

            // Single requires exactly one post to this path across the whole run; no other test
            // posts supplier invoices.
            JObject body = JObject.Parse(WebService.PostedTo("/ws/supplier-invoices").Single());
            Assert.Equal("SI-7001", (string)body["invoice"]);
            Assert.Equal("S1", (string)body["supplier"]);
            // Each posted line becomes product:quantity; the one P2 line of the invoice gives
            // "P2:12".
            Assert.Equal("P2:12", string.Join(",", body["lines"].Select(l => l["product"] + ":" + (decimal)l["quantity"])));
        }

        [Fact]
        public void ESD_Products_AreRecordsOfDocumentServed()
        {
            Assert.Equal(new[] { "P1:Widget", "P2:Gadget" }, dataRecords("g1ds-esd", "getProducts?key=x").Select(r => r["keyProductID"] + ":" + r["name"]));
        }

        [Fact]
        public void ESD_ImportCustomerPayment_PostsPaymentDocument()
        {
            post("g1ds-esd", "importCustomerAccountPayment", "customer_payment.json");

            JObject document = JObject.Parse(WebService.PostedTo("/esd/payments").Single());
            // The posted ESD document must carry exactly one payment record.
            JToken payment = Assert.Single(document["dataRecords"]);
            Assert.Equal("PAY-9002", (string)payment["paymentID"]);
            Assert.Equal(140m, (decimal)payment["paymentAmount"]);
        }

        [Fact]
        public void JsonRecordPath_FilterPicksOneProductsStock()
        {
            // With obtainAll=N and a product key, only that product's record should come back.
            JObject stock = (JObject)Assert.Single(dataRecords("g1ds-json", "getProductStockQuantities?key=x&keyProductID=P2&obtainAll=N"));

            Assert.Equal("P2", (string)stock["keyProductID"]);
            Assert.Equal(50m, (decimal)stock["qtyAvailable"]);
        }

        [Fact]
        public void JsonPaging_AsksPageAfterPageUntilOneComesBackShort()
        {
            // Earlier tests may already have fetched pages, so only requests after this count are
            // compared.
            int before = WebService.Requests.Count(r => r.StartsWith("GET /ws/products.json?page="));

            Assert.Equal(new[] { "P1", "P2" }, dataRecords("g1ds-paged", "getProducts?key=x").Select(r => (string)r["keyProductID"]));
            // With a size of 1, page 1 holds P1, page 2 holds P2, and page 3 skips (3-1)*1 = 2
            // records of two, so it is empty and paging stops after three requests.
            Assert.Equal(new[] { "GET /ws/products.json?page=1&size=1", "GET /ws/products.json?page=2&size=1", "GET /ws/products.json?page=3&size=1" },
                WebService.Requests.Where(r => r.StartsWith("GET /ws/products.json?page=")).Skip(before));
        }

        [Fact]
        public void JsonSession_AttributesAndCombinations_OpenOneSessionAndEndItOnce()
        {
            // Every request the listener receives from here on must be one of the six expected
            // below.
            int before = WebService.Requests.Count;

            Assert.Equal("P1:SIZES:SIZE:Large", string.Join(",", dataRecords("g1ds-session", "getProductAttributes?key=x").Select(r => r["keyProductID"] + ":" + r["keyAttributeProfileID"] + ":" + r["keyAttributeID"] + ":" + r["stringValue"])));
            Assert.Equal("P1:SIZES", string.Join(",", dataRecords("g1ds-session", "getProductCombinations?key=x").Select(r => r["keyProductID"] + ":" + r["keyComboProfileID"])));
            // Each of the two calls opens a session, reads the variants and ends the session; the
            // listener serves session.json for the end request too, since it ignores the query
            // when picking the file.
            string[] session = { "GET /ws/session.json", "GET /ws/variants.json", "GET /ws/session.json?end=S1" };
            Assert.Equal(session.Concat(session), WebService.Requests.Skip(before));
        }

        [Fact]
        public void SqlQuery_StockOfOneProductIsWhereClauseOfItsKey()
        {
            // get is used rather than dataRecords because the message, which holds the SQL run, is
            // checked as well.
            JObject stock = get("g1ds-sqlite", "getProductStockQuantities?key=x&keyProductID=P2&obtainAll=N");

            Assert.Equal("P2:50", string.Join(",", stock["dataRecords"].Select(r => r["keyProductID"] + ":" + (decimal)r["qtyAvailable"])));
            // The query text must match exactly, spacing included, and end with the WHERE clause
            // built from keyProductID.
            Assert.EndsWith("FROM product WHERE  product_id='P2'  ORDER BY product_id", (string)stock["message"]);
        }

        [Fact]
        public void SQLite_ConnectorStatus_IsAvailableOfStatusMapping()
        {
            Assert.Equal(WebResultConstants.RESULT_SUCCESS, (int)get("g1ds-sqlite", "getConnectorStatus?key=x")["adaptorStatus"]);
        }

        [Fact]
        public void SQLite_CustomerAccountStatus_LeavesTheFileWritable()
        {
            Assert.Equal("C100:500", string.Join(",", dataRecords("g1ds-sqlite", "getCustomerAccountStatus?key=x&keyCustomerAccountID=C100&checkOnHold=Y&checkBalance=Y&checkTerms=Y").Select(r => r["keyCustomerAccountID"] + ":" + (decimal)r["balance"])));

            // This write succeeds only if nothing left by the adaptor's read still holds a lock on
            // the file.
            accountingExecute(SqliteDatabase, "UPDATE customer SET email = email WHERE customer_id = 'C100'");
        }

        [Fact]
        public void SQLite_ImportWithFailingLine_RollsBackTheOrder()
        {
            // The trigger stays in the database after this test but only rejects lines for product
            // P9.
            accountingExecute(SqliteDatabase, "CREATE TRIGGER no_p9 BEFORE INSERT ON sales_order_line WHEN NEW.product_code = 'P9' BEGIN SELECT RAISE(ABORT, 'unknown product'); END;");
            // The second line's product becomes P9, so the order header and first line are written
            // before the second line fails.
            string order = File.ReadAllText(Path.Combine(Data, "order_sale.json")).Replace("WEB-5101", "WEB-5999").Replace("\"P2\"", "\"P9\"");

            // Posted directly, not through post, because that helper would fail on the
            // unsuccessful resultStatus.
            TestHost.Post("importSalesOrders?key=x", "g1ds-sqlite", order, out HttpStatusCode status);

            Assert.Equal(HttpStatusCode.OK, status);
            // The adaptor writes with transactions, so the header and first line inserted before
            // the failure must be gone.
            Assert.Empty(accountingQuery(SqliteDatabase, "SELECT * FROM sales_order WHERE order_code = 'WEB-5999'").Rows);
            // The host's own order table keeps the order, marked as not imported.
            Assert.Equal("N", TestHost.Query("SELECT Imported FROM adaptor_order_sale WHERE SalesOrderCode = 'WEB-5999'").Rows[0][0]);
        }

        [Fact]
        public void SettingsWindow_EditedSourceFieldAndDataSource_AreUsedByTheRunningHost()
        {
            onSettingsWindow("g1ds-fields", form =>
            {
                field<TabControl>(form, "tbcSettings").SelectedIndex = 2;
                ComboBox exports = field<ComboBox>(form, "cmbExportType");
                exports.SelectedIndex = exports.FindStringExact("products");
                DataGridView fields = field<DataGridView>(form, "dgvExportDataFields");
                // Picks the row whose third cell is "name" and puts "Category" in its fifth cell.
                fields.CurrentCell = fields.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[2].Value == "name").Cells[4];
                fields.BeginEdit(true);
                fields.EditingControl.Text = "Category";
                fields.EndEdit();
                exports.SelectedIndex = exports.FindStringExact("taxcode");
                // Selecting entry 0 as the taxcode mapping's data source must leave getTaxcodes
                // reporting incorrect configuration below.
                field<ComboBox>(form, "cmbDataExportDataSource").SelectedIndex = 0;
                field<Button>(form, "btnUpdateExportSettings").PerformClick();
            });

            // Both products now return their category, TOOLS, as their name, which shows the
            // running host picked up the edited field.
            Assert.Equal(new[] { "P1:TOOLS", "P2:TOOLS" }, dataRecords("g1ds-fields", "getProducts?key=x").Select(r => r["keyProductID"] + ":" + r["name"]));
            Assert.Equal(WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION, (int)JObject.Parse(TestHost.Get("getTaxcodes?key=x", "g1ds-fields"))["resultStatus"]);
        }

        [Fact]
        public void SettingsWindow_SavedCsvFolder_IsUsedByTheRunningHost()
        {
            string folder = Path.Combine(Folder, "csv-wholesale") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(folder);
            // A folder no other adaptor uses, holding a single price level that the original
            // folder lacks.
            File.WriteAllText(Path.Combine(folder, "pricelevels.csv"), "Level,Name\r\n3,Wholesale\r\n");

            onSettingsWindow("g1ds-folder", form =>
            {
                // Opened for the data source in the first row of the grid, whose first cell holds
                // its id.
                AdaptorDataSourceCSVForm dataSourceForm = new AdaptorDataSourceCSVForm(Convert.ToInt32(field<DataGridView>(form, "dgvDataSources").Rows[0].Cells[0].Value), form, 0, TestHost.Database);
                dataSourceForm.Show();
                field<TextBox>(dataSourceForm, "txtFolderLocation").Text = folder;
                field<Button>(dataSourceForm, "btnSaveSettings").PerformClick();
            });

            // Wholesale exists only in the new folder, so finding it shows the saved folder was
            // applied.
            Assert.Equal(new[] { "3:Wholesale" }, dataRecords("g1ds-folder", "getPriceLevels?key=x").Select(r => r["keyPriceLevelID"] + ":" + r["label"]));
        }

        /// <summary>
        /// Opens the adaptor's settings window with its update requests handed on to the running host as
        /// `ConnectorHost settings` hands them (through the internal service), acts on it, and asserts that no message
        /// box (error, or saved but not reloaded) was shown.
        /// </summary>
        private static void onSettingsWindow(string key, Action<AdaptorSettingsForm> action)
        {
            // Points the form's update requests at the host's private static handler, found by
            // reflection, so saving reaches the running host.
            UpdateRequestEvent.UpdateRequestHandler toHost = (UpdateRequestEvent.UpdateRequestHandler)Delegate.CreateDelegate(typeof(UpdateRequestEvent.UpdateRequestHandler), typeof(ConnectorHost.Program).GetMethod("requestServiceUpdate", BindingFlags.NonPublic | BindingFlags.Static));
            int adaptorID = Convert.ToInt32(TestHost.Query("SELECT ConnectorAdaptor_id FROM connector_adaptor WHERE ConnectorKey = @key", ("@key", key)).Rows[0][0]);
            List<string> dialogs = new List<string>();
            // Subscribed only for this call and removed in finally, so a failing action cannot
            // leave the host handler on the static event for later tests.
            UpdateRequestEvent.updateRequested += toHost;
            try
            {
                // The form is created, shown and driven on TestHost's window thread, then disposed
                // there.
                TestHost.OnWindowThread(() =>
                {
                    using (AdaptorSettingsForm form = new AdaptorSettingsForm(TestHost.Database, adaptorID, key, key))
                    {
                        form.initialiseForm();
                        form.Show();
                        // The timer ticks on the window thread, so it runs only while that thread
                        // pumps messages, such as while a modal dialog is open during the action.
                        System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 200 };
                        closer.Tick += (sender, e) =>
                        {
                            // The matching forms are copied to a list first, because closing a
                            // form changes Application.OpenForms while it is being enumerated.
                            foreach (Form open in Application.OpenForms.Cast<Form>().Where(open => open.GetType().Name.Contains("MessageBox")).ToList())
                            {
                                dialogs.Add(open.Text);
                                open.Close();
                            }
                        };
                        closer.Start();
                        action(form);
                        closer.Stop();
                    }
                });
            }
            finally
            {
                UpdateRequestEvent.updateRequested -= toHost;
            }
            // Checked after unsubscribing, so the list holds the titles of all dialogs that were
            // closed.
            Assert.Empty(dialogs);
        }

        private static T field<T>(object form, string name)
        {
            // Reads a private instance field by name; a wrong name makes GetField return null, and
            // reading it then throws.
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>
        /// Adds a Generic1 adaptor that imports what it is sent, its data source of the type (the settings row of the type
        /// given by the SQL, @source its AdaptorDataSource_id and @value the location), its data mappings and routes.
        /// </summary>
        private static void addAdaptor(string key, int dataSourceType, string dataSourceSql, string location, string mappingsFile)
        {
            // All three automatic-import settings are set to Y for every adaptor, whatever its
            // source type.
            int adaptorID = TestHost.AddAdaptor(ConnectorHostConfig.CONNECTOR_TYPE_GENERIC1, key, ("PurchaseOrdersImportAutomatically", "Y"), ("CustomerAccountPaymentsImportAutomatically", "Y"), ("SupplierInvoicesImportAutomatically", "Y"));
            TestHost.Execute("INSERT INTO adaptor_data_source (ConnectorAdaptor_id, DataSourceType_id, DataSourceName) VALUES (@adaptor, @type, @key)", ("@adaptor", adaptorID), ("@type", dataSourceType), ("@key", key));
            // The largest id is taken to be the row just inserted.
            object source = TestHost.Query("SELECT MAX(AdaptorDataSource_id) FROM adaptor_data_source").Rows[0][0];
            TestHost.Execute(dataSourceSql, ("@source", source), ("@value", location));
            // Every "{key}" in the mappings and routes scripts becomes this adaptor's key, so each
            // adaptor gets its own copy of them.
            TestHost.Execute((File.ReadAllText(Path.Combine(Data, mappingsFile)) + File.ReadAllText(Path.Combine(Data, "routes.sql"))).Replace("{key}", key));
        }

        private static void post(string key, string pathAndQuery, string dataFile)
        {
            JObject result = JObject.Parse(TestHost.Post(pathAndQuery, key, File.ReadAllText(Path.Combine(Data, dataFile)), out HttpStatusCode status));
            Assert.Equal(HttpStatusCode.OK, status);
            // On failure, the service's message is shown as the assertion message.
            Assert.True((int)result["resultStatus"] == WebResultConstants.RESULT_SUCCESS, (string)result["message"]);
        }

        private static JObject get(string key, string pathAndQuery)
        {
            JObject document = JObject.Parse(TestHost.Get(pathAndQuery, key));
            Assert.True((int)document["resultStatus"] == WebResultConstants.RESULT_SUCCESS, (string)document["message"]);
            return document;
        }

        private static JArray dataRecords(string key, string pathAndQuery)
        {
            // The records of a successful reply; a reply without dataRecords gives null.
            return (JArray)get(key, pathAndQuery)["dataRecords"];
        }

        private static void accountingExecute(string database, string sql)
        {
            // A new connection for each call, disposed at the end, so no connection from the tests
            // stays open between steps.
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + database))
            {
                connection.Open();
                using (SQLiteCommand command = new SQLiteCommand(sql, connection))
                {
                    command.ExecuteNonQuery();
                }
            }
        }

        private static DataTable accountingQuery(string database, string sql)
        {
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + database))
            using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(sql, connection))
            {
                DataTable table = new DataTable();
                adapter.Fill(table);
                return table;
            }
        }

        /// <summary>
        /// Stands in for the accounting system's web services (JSON and ESD): answers a GET with the file of its path under
        /// the data folder (with page and size in the query, with that page of the file's first record array) and keeps
        /// the body of every other request, answering that it was accepted.
        /// </summary>
        private class WebServiceStandIn
        {
            /// <summary>
            /// Taken from TestHost.FreePort and fixed for the life of the listener.
            /// </summary>
            public readonly int Port;
            /// <summary>
            /// Every request as "METHOD path?query", in arrival order; it is written under the lock
            /// on posted.
            /// </summary>
            public readonly List<string> Requests = new List<string>();
            /// <summary>
            /// Path and body of each non-GET request, in arrival order.
            /// </summary>
            private readonly List<KeyValuePair<string, string>> posted = new List<KeyValuePair<string, string>>();
            private readonly string root;
            private readonly HttpListener listener = new HttpListener();

            public WebServiceStandIn(string root)
            {
                this.root = root;
                Port = TestHost.FreePort();
                listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
                listener.Start();
                // A background thread, so the endless serve loop does not keep the test process
                // alive.
                new Thread(serve) { IsBackground = true }.Start();
            }

            public List<string> PostedTo(string path)
            {
                lock (posted)
                {
                    // Returns a copy made under the lock, so the caller can enumerate it while the
                    // listener keeps adding.
                    return posted.Where(p => p.Key == path).Select(p => p.Value).ToList();
                }
            }

            private void serve()
            {
                while (true)
                {
                    // Blocks until the next request; requests are handled one at a time.
                    HttpListenerContext context = listener.GetContext();
                    string path = context.Request.Url.AbsolutePath;
                    lock (posted)
                    {
                        Requests.Add(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery);
                    }
                    string answer;
                    if (context.Request.HttpMethod == "GET")
                    {
                        // The URL path maps onto the root folder, so "/ws/products.json" reads
                        // root/ws/products.json; any query is ignored when picking the file.
                        string file = Path.Combine(root, path.TrimStart('/'));
                        if (!File.Exists(file))
                        {
                            context.Response.StatusCode = 404;
                            context.Response.Close();
                            continue;
                        }
                        answer = File.ReadAllText(file);
                        // A slice is taken only when both page and size are in the query;
                        // otherwise the whole file is returned.
                        string page = context.Request.QueryString["page"], size = context.Request.QueryString["size"];
                        if (page != null && size != null)
                        {
                            JObject document = JObject.Parse(answer);
                            // Only the first property whose value is an array is sliced; for
                            // example page=2 and size=1 skip one record and keep the next.
                            JProperty records = document.Properties().First(p => p.Value is JArray);
                            records.Value = new JArray(records.Value.Skip((int.Parse(page) - 1) * int.Parse(size)).Take(int.Parse(size)));
                            answer = document.ToString();
                        }
                    }
                    else
                    {
                        using (StreamReader reader = new StreamReader(context.Request.InputStream))
                        {
                            lock (posted)
                            {
                                posted.Add(new KeyValuePair<string, string>(path, reader.ReadToEnd()));
                            }
                        }
                        // Every non-GET request gets this same fixed reply, whatever was posted.
                        answer = "{\"resultStatus\": 1, \"message\": \"accepted\"}";
                    }
                    byte[] bytes = Encoding.UTF8.GetBytes(answer);
                    context.Response.ContentType = "application/json";
                    // The length is set before the body is written, from the UTF-8 bytes rather
                    // than the string length.
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            }
        }
    }
}
