/*
 * Runs Generic1 adaptor routines end to end. Each test adds an adaptor to the connector database
 * through TestHost, creates one routine of one type and sets its properties and fields with direct
 * SQL. It then posts runRoutine to the REST service and checks the result status and the side
 * effects. The static constructor loads the routine types and starts one platform server that
 * every test shares, so every adaptor made by addAdaptor points at the same port and the same
 * received folder. Accounting data lives in a SQLite file per adaptor key, and the platform
 * routine tests need postOrder and addInvoice to run before runRoutine.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using AdaptorGeneric1;
using PlatformStandIn;
using ConnectorLibrary;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ConnectorTests
{
    /// <summary>
    /// AdaptorGeneric1 (connector type 8) routines run through the REST service's runRoutine. The routine types come
    /// from AdaptorGeneric1/database/generic1_routine_types.sql; routines that reach the accounting system use an
    /// SQLite accounting database made from data/generic1/accounting.sql with the data source and mappings of
    /// data/generic1/adaptor.sql; the platform is the stand-in of stubs/PlatformServer.
    /// </summary>
    public class Generic1Tests
    {
        /// <summary>
        /// The parent of the test binary's base directory. Every SQL and data file below is read
        /// relative to it, so a different output folder layout breaks those reads.
        /// </summary>
        private static readonly string Repository = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".."));
        /// <summary>
        /// Holds this class's scripts, reports, accounting databases and preset JSON, below the
        /// shared TestHost folder.
        /// </summary>
        private static readonly string Folder = Path.Combine(TestHost.Folder, "generic1");
        private static readonly string PlatformFolder = Path.Combine(Folder, "platform");
        /// <summary>
        /// Set once in the static constructor and read by addAdaptor, which gives each adaptor an
        /// API URL on this port.
        /// </summary>
        private static readonly int PlatformPort;

        /// <summary>
        /// Runs once before the first test. The platform folder must exist before
        /// organisations.json is written into it, and the port must be picked before the server is
        /// built on it.
        /// </summary>
        static Generic1Tests()
        {
            Directory.CreateDirectory(PlatformFolder);
            TestHost.Execute(File.ReadAllText(Path.Combine(Repository, "AdaptorGeneric1/database/generic1_routine_types.sql")));
            // The only organisation the platform server is given. Its key and password match what
            // addAdaptor writes into each adaptor, and it links customer CUSTORG to the single
            // supplier account SUPP-ACC-1, so a routine sent with any other account code gets
            // SERVER_ERROR_SUPPLIER_ACCOUNT_NOT_FOUND, as the refusal test asserts.
            File.WriteAllText(Path.Combine(PlatformFolder, "organisations.json"), "{\"SUPPLIERORG\": {\"api_org_key\": \"apikey1\", \"api_org_password\": \"apipass1\", \"customers\": {\"CUSTORG\": [\"SUPP-ACC-1\"]}}}");
            PlatformPort = TestHost.FreePort();
            PlatformServer platform = new PlatformServer(PlatformPort, PlatformFolder);
            // A background thread, so the server's run loop does not keep the test process alive;
            // the server is never stopped.
            new Thread(platform.run) { IsBackground = true }.Start();
        }

        [Fact]
        public void HttpGetRoutine_PassesOnlyWhenTheBodyMatches()
        {
            // Written by the listener thread and read after runRoutine returns. The assertion
            // relies on the request having been handled before the REST call answers.
            string receivedHeader = null;
            int port = TestHost.FreePort();
            HttpListener server = new HttpListener();
            server.Prefixes.Add("http://127.0.0.1:" + port + "/");
            server.Start();
            new Thread(() =>
            {
                try
                {
                    // Serves every request until server.Stop() makes GetContext throw
                    // HttpListenerException, which ends the loop and the thread.
                    while (true)
                    {
                        HttpListenerContext context = server.GetContext();
                        // Only the latest request's X-Check header is kept; each routine run
                        // overwrites it.
                        receivedHeader = context.Request.Headers["X-Check"];
                        byte[] body = Encoding.UTF8.GetBytes("STATUS OK");
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                }
                catch (HttpListenerException)
                {
                    // stopped
                }
            }) { IsBackground = true }.Start();
            int adaptorID = addAdaptor("gen1http", false);
            int routineID = createRoutine(adaptorID, AdaptorRoutineHTTPRequestGetGeneric.ROUTINE_TYPE_ID_GENERIC_HTTP_GET_REQUEST);
            // The URL is given without a scheme.
            setProperty(routineID, "requestURL", "127.0.0.1:" + port + "/status");
            setProperty(routineID, "expectedResponseRegex", "STATUS OK");
            // The active field's SourceField and DestinationField are the header name and value
            // that the routine sends, as the receivedHeader assertion shows.
            TestHost.Execute("INSERT INTO adaptor_routine_field (AdaptorRoutine_id, SourceField, DestinationField, IsActive) VALUES (@id, 'X-Check', 'generic1', 'Y')", ("@id", routineID));

            // First run: the regex STATUS OK matches the body STATUS OK, so the routine succeeds.
            Assert.Equal(WebResult.WEB_RESULT_STATUS_SUCCESS, (int)runRoutine("gen1http", routineID)["resultStatus"]);
            Assert.Equal("generic1", receivedHeader);

            // Same server and body; only the regex changes. ^DOWN is anchored at the start and
            // cannot match STATUS OK, so the second run fails.
            setProperty(routineID, "expectedResponseRegex", "^DOWN");
            Assert.Equal(WebResult.WEB_RESULT_STATUS_FAIL, (int)runRoutine("gen1http", routineID)["resultStatus"]);
            // Makes the listener thread's GetContext throw, ending that thread.
            server.Stop();
        }

        [Fact]
        public void BatchScriptRoutine_RunsTheScriptWithTheActiveFieldsAsArguments()
        {
            string output = Path.Combine(Folder, "script-output.txt");
            string script = Path.Combine(Folder, "script.sh");
            // echo "$@" writes all arguments, space separated, to the output file. Its content
            // therefore shows which fields were passed and in what order.
            File.WriteAllText(script, "#!/bin/sh\necho \"$@\" > " + output + "\n");
            // Sets the executable bit with a Unix chmod. WaitForExit makes sure the bit is set
            // before the routine starts the script.
            System.Diagnostics.Process.Start("chmod", "+x " + script).WaitForExit();
            int adaptorID = addAdaptor("gen1script", false);
            int routineID = createRoutine(adaptorID, AdaptorRoutineRunBatchScript.ROUTINE_TYPE_ID_RUN_BATCH_SCRIPT);
            setProperty(routineID, "batchFilePath", script);
            // Three fields in insertion order, with 'skipped' inactive. The expected arguments are
            // the two active ones in that order: "first second".
            TestHost.Execute("INSERT INTO adaptor_routine_field (AdaptorRoutine_id, SourceField, IsActive) VALUES (@id, 'first', 'Y'), (@id, 'skipped', 'N'), (@id, 'second', 'Y')", ("@id", routineID));

            Assert.Equal(WebResult.WEB_RESULT_STATUS_SUCCESS, (int)runRoutine("gen1script", routineID)["resultStatus"]);

            // Polls for up to 10 s, since the script may still be running after runRoutine
            // returns. Length > 0 waits until echo has written, not just until the file exists.
            Assert.True(SpinWait.SpinUntil(() => File.Exists(output) && new FileInfo(output).Length > 0, 10000));
            Assert.Equal("first second", File.ReadAllText(output).Trim());
        }

        [Fact]
        public void MissingDataReportRoutine_WritesTheProductsMissingDataAndMailsTheReport()
        {
            string dataSet = Path.Combine(Folder, "dataset.db");
            // dataSetProductID is the integer primary key, so the rows get 1 to 4. P1 has both
            // description1 and barcode and is not reported. P2 lacks description1 and P3 lacks
            // barcode. P4 lacks both, but its IsActive is 'N' and it is left out.
            sqlite(dataSet, "CREATE TABLE product (dataSetProductID INTEGER PRIMARY KEY, keyProductID TEXT, productCode TEXT, name TEXT, description1 TEXT, barcode TEXT, IsActive TEXT, IsUpdated TEXT);" +
                "INSERT INTO product (keyProductID, productCode, name, description1, barcode, IsActive, IsUpdated) VALUES ('P1', 'C1', 'Widget', 'A widget', '111', 'Y', 'N'), ('P2', 'C2', 'Gadget', '', '222', 'Y', 'N'), ('P3', 'C3', 'Gizmo', 'Text', '', 'Y', 'N'), ('P4', 'C4', 'Retired', '', '', 'N', 'N');");
            // mail collects the messages that reach mail.port, which the adaptor gets through its
            // EmailSMTPPort column.
            SmtpSink mail = new SmtpSink();
            int adaptorID = addAdaptor("gen1report", false, ("EmailSMTP", "127.0.0.1"), ("EmailSMTPPort", mail.port.ToString()));
            int routineID = createRoutine(adaptorID, AdaptorRoutineGenerateDataSetMissingDataReport.ROUTINE_TYPE_ID_DATA_SET_REPORT_MISSING_DATA_PRODUCT);
            string report = Path.Combine(Folder, "missing-report.csv");
            setProperty(routineID, "datasetSQLiteDBPath", dataSet);
            setProperty(routineID, "fileSavePath", report);
            setProperty(routineID, "sendEmailNotifcation", "true");
            setProperty(routineID, "notificationEmailAddress", "buyer@example.test");
            setProperty(routineID, "emailFromAddress", "connector@example.test");
            // DestinationFieldLabel gives the report's column headers, and the order of the fields
            // gives the column order after the fixed product columns.
            TestHost.Execute("INSERT INTO adaptor_routine_field (AdaptorRoutine_id, SourceField, DestinationFieldLabel, IsActive) VALUES (@id, 'description1', 'Description', 'Y'), (@id, 'barcode', 'Barcode', 'Y')", ("@id", routineID));

            Assert.Equal(WebResult.WEB_RESULT_STATUS_SUCCESS, (int)runRoutine("gen1report", routineID)["resultStatus"]);

            // Traced: P2 has description1 '' and barcode '222', giving Description "Y" and Barcode
            // "". P3 has 'Text' and '', giving "" and "Y". So "Y" marks a missing value and an
            // empty cell marks a present one. Rows are split on CRLF, and empty entries are
            // dropped.
            Assert.Equal(new[] {
                "\"dataSetProductID\",\"keyProductID\",\"productCode\",\"name\",\"Description\",\"Barcode\"",
                "\"2\",\"P2\",\"C2\",\"Gadget\",\"Y\",\"\"",
                "\"3\",\"P3\",\"C3\",\"Gizmo\",\"\",\"Y\"" }, File.ReadAllText(report).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries));
            // Waits up to 10 s for exactly one message. Its attachment must carry the report's
            // file name.
            Assert.True(SpinWait.SpinUntil(() => mail.messages.Count == 1, 10000));
            Assert.Contains("filename=missing-report.csv", mail.messages[0]);
            // the report file is closed after mailing, so the routine runs again
            Assert.Equal(WebResult.WEB_RESULT_STATUS_SUCCESS, (int)runRoutine("gen1report", routineID)["resultStatus"]);
        }

        [Fact]
        public void SalesOrderImportRoutine_WritesTheStoredOrderIntoTheAccountingSystem()
        {
            string accounting;
            // withAccounting is true, so a new accounting database with customer CUST1 and the
            // adaptor's data mappings is made for this key.
            int adaptorID = addAdaptor("gen1import", true, out accounting);
            int routineID = createRoutine(adaptorID, AdaptorRoutineImportSalesOrder.ROUTINE_TYPE_ID_SALES_ORDER_IMPORT);
            // Stores the order in the connector database through importSalesOrders before the
            // routine runs; the routine takes it from there.
            postOrder("gen1import", "SO-7", "PO-7");

            JObject result = runRoutine("gen1import", routineID);

            Assert.Equal(WebResult.WEB_RESULT_STATUS_SUCCESS, (int)result["resultStatus"]);
            Assert.Contains("The routine has run successfully.", (string)result["message"]);
            // The order code, customer and purchase order number of the posted order reach the
            // sales_order header.
            Assert.Equal("SO-7|CUST1|PO-7", sqliteScalar(accounting, "SELECT order_code || '|' || customer_id || '|' || po_number FROM sales_order"));
            Assert.Equal("1:WID:5|2:GAD:2", sqliteScalar(accounting, "SELECT group_concat(line_number || ':' || product_code || ':' || quantity, '|') FROM (SELECT * FROM sales_order_line ORDER BY line_number)"));
            // Each adaptor key gets one posted order here, so row 0 is that order, flagged as
            // imported.
            Assert.Equal("Y", TestHost.Query("SELECT Imported FROM adaptor_order_sale WHERE ConnectorAdaptor_id = @id", ("@id", adaptorID)).Rows[0][0]);
        }

        [Fact]
        public void CustomerInvoiceExportRoutine_SendsTheInvoiceAndMarksTheOrderFullyInvoiced()
        {
            string accounting;
            int adaptorID = addAdaptor("gen1invoice", true, out accounting);
            int routineID = createRoutine(adaptorID, AdaptorRoutineSquizzCustomerInvoiceExport.ROUTINE_TYPE_ID_SQUIZZ_CUSTOMER_INVOICE_EXPORT);
            // The account code that organisations.json links to CUSTORG, so the platform accepts
            // the invoice.
            setPlatformProperties(routineID, "SUPP-ACC-1");
            postOrder("gen1invoice", "SO-6", "PO-6");
            // The invoice matches the order by customer_reference PO-6 and delivers the full 5
            // widgets and 2 gadgets, so both order lines are covered.
            addInvoice(accounting, "INV-6", "PO-6", "CN-6", 5, 2);

            Assert.Equal(WebResult.WEB_RESULT_STATUS_SUCCESS, (int)runRoutine("gen1invoice", routineID)["resultStatus"]);

            // InvoiceNumber holds both the order's invoiced state and the invoice code.
            Assert.Equal("FULLY INVOICED: INV-6", TestHost.Query("SELECT InvoiceNumber FROM adaptor_order_sale WHERE ConnectorAdaptor_id = @id", ("@id", adaptorID)).Rows[0][0]);
            // Finds the single send_customer_invoice request holding "INV-6", then checks the
            // customer organisation it was routed to and its two lines.
            JObject sent = received("send_customer_invoice", "INV-6");
            Assert.Equal("CUSTORG", (string)sent["customer_org_id"]);
            Assert.Equal(2, ((JArray)sent["esDocument"]["dataRecords"][0]["lines"]).Count);
        }

        [Fact]
        public void DeliveryNoticeRoutine_SendsEachConsignmentOnceUntilTheOrderIsDelivered()
        {
            string accounting;
            int adaptorID = addAdaptor("gen1notice", true, out accounting);
            int routineID = createRoutine(adaptorID, AdaptorRoutineSquizzSmartFreightCustomerDeliveryNoticeExport.ROUTINE_TYPE_ID_SQUIZZ_SMART_FREIGHT_CUSTOMER_DELIVERY_NOTICE_EXPORT);
            setPlatformProperties(routineID, "SUPP-ACC-1");
            postOrder("gen1notice", "SO-10", "PO-10");
            // The first consignment delivers 5 widgets and no gadgets, so its notice has only the
            // WID line. The order stays partly delivered, giving IsProductsDelivered N.
            addInvoice(accounting, "INV-10A", "PO-10", "CN-10A", 5, 0);

            Assert.Equal(WebResult.WEB_RESULT_STATUS_SUCCESS, (int)runRoutine("gen1notice", routineID)["resultStatus"]);
            Assert.Equal("N", isProductsDelivered(adaptorID));
            JObject notice = (JObject)received("send_customer_delivery_notice", "CN-10A")["esDocument"]["dataRecords"][0];
            // addInvoice builds the tracking code as TRK- followed by the consignment.
            Assert.Equal("TRK-CN-10A", (string)notice["freightCarrierTrackingCode"]);
            Assert.Equal("WID", (string)notice["lines"].Single()["productCode"]);

            // The second consignment delivers the remaining 2 gadgets. Together the two invoices
            // deliver every ordered quantity.
            addInvoice(accounting, "INV-10B", "PO-10", "CN-10B", 0, 2);
            Assert.Equal(WebResult.WEB_RESULT_STATUS_SUCCESS, (int)runRoutine("gen1notice", routineID)["resultStatus"]);

            Assert.Equal("Y", isProductsDelivered(adaptorID));
            // The second run sends CN-10B but does not resend CN-10A. Each code is counted across
            // all received files, whatever the endpoint.
            Assert.Equal(1, receivedCount("CN-10A"));
            Assert.Equal(1, receivedCount("CN-10B"));
        }

        [Fact]
        public void DeliveryNoticeRoutine_ANoticeThePlatformRefusesIsNotRecordedAsSent()
        {
            string accounting;
            int adaptorID = addAdaptor("gen1refused", true, out accounting);
            int routineID = createRoutine(adaptorID, AdaptorRoutineSquizzSmartFreightCustomerDeliveryNoticeExport.ROUTINE_TYPE_ID_SQUIZZ_SMART_FREIGHT_CUSTOMER_DELIVERY_NOTICE_EXPORT);
            // UNKNOWN-ACC is not linked to CUSTORG in organisations.json, so the platform refuses
            // the notice.
            setPlatformProperties(routineID, "UNKNOWN-ACC");
            postOrder("gen1refused", "SO-11", "PO-11");
            addInvoice(accounting, "INV-11", "PO-11", "CN-11", 5, 2);

            JObject result = runRoutine("gen1refused", routineID);

            Assert.NotEqual(WebResult.WEB_RESULT_STATUS_SUCCESS, (int)result["resultStatus"]);
            Assert.Contains("SERVER_ERROR_SUPPLIER_ACCOUNT_NOT_FOUND", (string)result["message"]);
            // Joins deliveries to lines to orders so that only this adaptor's rows are counted;
            // the refused send left none. COUNT comes back as a 64-bit value, hence 0L.
            Assert.Equal(0L, TestHost.Query("SELECT COUNT(*) FROM adaptor_order_sale_product_delivery INNER JOIN adaptor_order_sale_line USING (AdaptorOrderSaleLine_id) INNER JOIN adaptor_order_sale USING (AdaptorOrderSale_id) WHERE ConnectorAdaptor_id = @id", ("@id", adaptorID)).Rows[0][0]);

            // With the linked account, the same invoice is sent on the next run and the order
            // becomes fully delivered. This shows the refused attempt left nothing marked as sent.
            setPlatformProperties(routineID, "SUPP-ACC-1");
            Assert.Equal(WebResult.WEB_RESULT_STATUS_SUCCESS, (int)runRoutine("gen1refused", routineID)["resultStatus"]);
            Assert.Equal("Y", isProductsDelivered(adaptorID));
        }

        [Fact]
        public void Preset_SavedFromOneAdaptorLoadsIntoAnotherWithItsDataHooksFilled()
        {
            string accounting;
            int sourceID = addAdaptor("gen1presetfrom", true, out accounting);
            // Puts the {{accountingFolder}} placeholder into the source adaptor's data source
            // path. After the hook calls below, dataHooks holds that name, as the next assertion
            // checks.
            TestHost.Execute("UPDATE adaptor_data_source_sqlite_db SET DataSourceFilePath = '{{accountingFolder}}/accounting.db' WHERE AdaptorDataSource_id IN (SELECT AdaptorDataSource_id FROM adaptor_data_source WHERE ConnectorAdaptor_id = @id)", ("@id", sourceID));
            AdaptorPresetGeneric1 preset = new AdaptorPresetGeneric1();
            preset.adaptorTypeID = AdaptorSettingsForm.ADAPTOR_TYPE_ID;
            preset.presetName = "Accounting preset";
            // Loads the adaptor's data first, then collects hooks from that data, then from the
            // data sources. Saving afterwards writes preset.json under Folder.
            preset.loadPresetDataFromAdaptor(TestHost.Database, sourceID);
            preset.addPresetHooksFromPresetData();
            preset.addPresetHooksFromGenericAdaptorDataSources();
            Assert.Contains("accountingFolder", preset.dataHooks.Keys);
            Assert.True(preset.saveAdaptorPresetToConnector(TestHost.Database, Path.Combine(Folder, "preset.json")).result);
            // the other adaptor has the same kinds of mappings from the same example data, its fields turned off
            int targetID = addAdaptor("gen1presetto", true);
            // Turns off every mapping field of the target adaptor. The final count of inactive
            // fields can then be zero only if the loaded preset's mappings replaced or reactivated
            // them.
            TestHost.Execute("UPDATE adaptor_data_mapping_field SET IsActive = 'N' WHERE AdaptorDataMapping_id IN (SELECT AdaptorDataMapping_id FROM adaptor_data_mapping WHERE ConnectorAdaptor_id = @id)", ("@id", targetID));

            // The dictionary key and hookName are the same name, and its value replaces the
            // placeholder.
            dbResult loaded = AdaptorPresetGeneric1.loadPresetIntoAdaptor(TestHost.Database, preset.adaptorPresetID, AdaptorSettingsForm.ADAPTOR_TYPE_ID, targetID,
                new Dictionary<string, AdaptorPresetDataHook> { { "accountingFolder", new AdaptorPresetDataHook { hookName = "accountingFolder", hookValue = "/srv/accounts" } } }, Folder);

            Assert.True(loaded.result, loaded.message);
            // Sorted by id, newest first, so row 0 is the data source the preset added. Its path
            // is the hook value followed by /accounting.db.
            System.Data.DataTable dataSource = TestHost.Query("SELECT AdaptorDataSource_id, DataSourceFilePath FROM adaptor_data_source_sqlite_db INNER JOIN adaptor_data_source USING (AdaptorDataSource_id) WHERE ConnectorAdaptor_id = @id ORDER BY AdaptorDataSource_id DESC", ("@id", targetID));
            Assert.Equal("/srv/accounts/accounting.db", dataSource.Rows[0]["DataSourceFilePath"]);
            // each mapping its own, on the preset's data source
            Assert.Equal("customeraccountrecordinvoice:invoice,customeraccountrecordinvoiceline:invoice_line,customeraccountstatus:customer,importordersale:sales_order,importordersaleline:sales_order_line",
                TestHost.Query("SELECT group_concat(DataMappingName || ':' || SourceTable) FROM (SELECT * FROM adaptor_data_mapping WHERE ConnectorAdaptor_id = @id AND AdaptorDataSource_id = @source ORDER BY DataMappingName)", ("@id", targetID), ("@source", dataSource.Rows[0]["AdaptorDataSource_id"])).Rows[0][0]);
            // No inactive mapping field is left on the target adaptor after the load.
            Assert.Equal(0L, TestHost.Query("SELECT COUNT(*) FROM adaptor_data_mapping_field INNER JOIN adaptor_data_mapping USING (AdaptorDataMapping_id) WHERE ConnectorAdaptor_id = @id AND adaptor_data_mapping_field.IsActive = 'N'", ("@id", targetID)).Rows[0][0]);
        }

        /// <summary>
        /// Adds a Generic1 adaptor whose platform settings point at the platform stand-in; with the accounting data
        /// source, a new accounting database with customer CUST1 and the mappings of data/generic1/adaptor.sql.
        /// </summary>
        private static int addAdaptor(string key, bool withAccounting, params (string column, object value)[] columns)
        {
            // Same as the overload below, but discards the accounting database path.
            string accounting;
            return addAdaptor(key, withAccounting, out accounting, columns);
        }

        private static int addAdaptor(string key, bool withAccounting, out string accounting, params (string column, object value)[] columns)
        {
            // The platform settings come first and the caller's columns are appended after them,
            // as the report test does with its SMTP columns.
            List<(string, object)> allColumns = new List<(string, object)> { ("EcommerceSquizzAPIURL", "http://127.0.0.1:" + PlatformPort + "/"), ("EcommerceSquizzOrgID", "SUPPLIERORG"), ("EcommerceSquizzAPIKey", "apikey1"), ("EcommerceSquizzAPIPassword", "apipass1") };
            allColumns.AddRange(columns);
            int adaptorID = TestHost.AddAdaptor(ConnectorHostConfig.CONNECTOR_TYPE_GENERIC1, key, allColumns.ToArray());
            // Each Generic1 adaptor needs its own row in the properties table, keyed by the new
            // adaptor id.
            TestHost.Execute("INSERT INTO adaptor_properties_Generic1 (ConnectorAdaptor_id) VALUES (@id)", ("@id", adaptorID));
            // The path is set for every key, but a file is written there only when withAccounting
            // is true.
            accounting = Path.Combine(Folder, key + "-accounting.db");
            if (withAccounting)
            {
                // sqlite opens an existing file, so deleting first means a rerun starts from the
                // bare schema, without rows left by earlier runs.
                File.Delete(accounting);
                // The schema script plus one customer row, with values in the table's column
                // order.
                sqlite(accounting, File.ReadAllText(Path.Combine(Repository, "tests/ConnectorTests/data/generic1/accounting.sql")) +
                    "INSERT INTO customer VALUES ('CUST1', 'CUST1', 'Customer One', 'Customer One Pty Ltd', 'Jo Buyer', 0);");
                // The adaptor id and database path replace the script's placeholders, so the
                // mappings belong to this adaptor and read this file.
                TestHost.Execute(File.ReadAllText(Path.Combine(Repository, "tests/ConnectorTests/data/generic1/adaptor.sql")).Replace("{{ADAPTOR_ID}}", adaptorID.ToString()).Replace("{{ACCOUNTING_DB}}", accounting));
            }
            TestHost.Start();
            return adaptorID;
        }

        /// <summary>
        /// The new id is read back as the highest routine id of the adaptor. Each test creates one
        /// routine per adaptor, so that id is the routine just made.
        /// </summary>
        private static int createRoutine(int adaptorID, int routineTypeID)
        {
            string message;
            Assert.True(AdaptorRoutine.createRoutine(adaptorID, routineTypeID, TestHost.Database, out message), message);
            return Convert.ToInt32(TestHost.Query("SELECT MAX(AdaptorRoutine_id) FROM adaptor_routine WHERE ConnectorAdaptor_id = @id", ("@id", adaptorID)).Rows[0][0]);
        }

        /// <summary>
        /// Only updates an existing property row. A name that createRoutine did not add changes
        /// nothing and raises no error.
        /// </summary>
        private static void setProperty(int routineID, string propertyName, string value)
        {
            TestHost.Execute("UPDATE adaptor_routine_property SET PropertyValue = @value WHERE AdaptorRoutine_id = @id AND PropertyName = @name", ("@value", value), ("@id", routineID), ("@name", propertyName));
        }

        /// <summary>
        /// The customer id and organisation match organisations.json; only the supplier account
        /// code varies between tests.
        /// </summary>
        private static void setPlatformProperties(int routineID, string supplierAccountCode)
        {
            setProperty(routineID, "keyCustomerAccountID", "CUST1");
            setProperty(routineID, "squizzCustomerOrgID", "CUSTORG");
            setProperty(routineID, "supplierAccountCode", supplierAccountCode);
        }

        /// <summary>
        /// The key goes in the query string and as TestHost.Post's second argument. The HTTP status
        /// is ignored, and the answer is parsed for resultStatus and message.
        /// </summary>
        private static JObject runRoutine(string key, int routineID)
        {
            HttpStatusCode status;
            return JObject.Parse(TestHost.Post("runRoutine?key=" + key + "&adaptorRoutineID=" + routineID, key, "{}", out status));
        }

        /// <summary>
        /// Posts a sales order of CUST1 with lines 001 (WID x5) and 002 (GAD x2) to the adaptor through the REST service.
        /// </summary>
        private static void postOrder(string key, string orderCode, string purchaseOrderNumber)
        {
            HttpStatusCode status;
            // The order's key and code are the same value, so tests can find it in the accounting
            // system by either.
            string answer = TestHost.Post("importSalesOrders?key=" + key, key, "{\"resultStatus\":1,\"message\":\"\",\"dataRecords\":[{\"keySalesOrderID\":\"" + orderCode + "\",\"salesOrderCode\":\"" + orderCode + "\",\"keyCustomerAccountID\":\"CUST1\",\"customerAccountCode\":\"CUST1\",\"purchaseOrderNumber\":\"" + purchaseOrderNumber + "\",\"instructions\":\"\"," +
                "\"lines\":[{\"lineType\":\"PRODUCT\",\"productCode\":\"WID\",\"productName\":\"Widget\",\"quantity\":5,\"purchaseOrderLineNumber\":\"001\"},{\"lineType\":\"PRODUCT\",\"productCode\":\"GAD\",\"productName\":\"Gadget\",\"quantity\":2,\"purchaseOrderLineNumber\":\"002\"}]}]}", out status);
            Assert.Equal(WebResultConstants.RESULT_SUCCESS, (int)JObject.Parse(answer)["resultStatus"]);
        }

        /// <summary>
        /// Adds an invoice of CUST1 for the purchase order, shipped in the consignment, delivering the quantities of
        /// order lines 1 (WID) and 2 (GAD); a quantity of 0 leaves the line out.
        /// </summary>
        private static void addInvoice(string accounting, string invoiceCode, string purchaseOrderNumber, string consignment, int widgets, int gadgets)
        {
            sqlite(accounting, "INSERT INTO invoice (invoice_code, customer_id, customer_reference, delivered_date, carrier_name, consign_code, tracking_code) VALUES ('" + invoiceCode + "', 'CUST1', '" + purchaseOrderNumber + "', 1765700000000, 'SmartFreight Couriers', '" + consignment + "', 'TRK-" + consignment + "');" +
                (widgets > 0 ? "INSERT INTO invoice_line (invoice_code, product_code, description, quantity_ordered, quantity_delivered, reference_line_code) VALUES ('" + invoiceCode + "', 'WID', 'Widget', 5, " + widgets + ", '1');" : "") +
                (gadgets > 0 ? "INSERT INTO invoice_line (invoice_code, product_code, description, quantity_ordered, quantity_delivered, reference_line_code) VALUES ('" + invoiceCode + "', 'GAD', 'Gadget', 2, " + gadgets + ", '2');" : ""));
        }

        /// <summary>
        /// Row 0 is the adaptor's one order, since each test posts a single order per key.
        /// </summary>
        private static string isProductsDelivered(int adaptorID)
        {
            return (string)TestHost.Query("SELECT IsProductsDelivered FROM adaptor_order_sale WHERE ConnectorAdaptor_id = @id", ("@id", adaptorID)).Rows[0][0];
        }

        /// <summary>
        /// The one request kept by the platform stand-in at the endpoint that holds the text.
        /// </summary>
        private static JObject received(string endpoint, string text)
        {
            JObject found = null;
            // Only files named after the endpoint are searched, and the text is matched with its
            // quotes. "INV-6" therefore matches the value INV-6 but not a longer value such as
            // INV-60.
            foreach (string file in Directory.GetFiles(Path.Combine(PlatformFolder, "received"), endpoint + "-*.json"))
            {
                string content = File.ReadAllText(file);
                if (content.Contains("\"" + text + "\""))
                {
                    // A second match fails the test, so exactly one request may hold the text.
                    Assert.Null(found);
                    found = JObject.Parse(content);
                }
            }
            Assert.NotNull(found);
            return found;
        }

        /// <summary>
        /// Counts matching files in every endpoint's received files.
        /// </summary>
        private static int receivedCount(string text)
        {
            int count = 0;
            foreach (string file in Directory.GetFiles(Path.Combine(PlatformFolder, "received")))
            {
                // The match needs the deliveryNoticeCode property written as name, colon, space
                // and quoted value; a file written without that space would not count.
                if (File.ReadAllText(file).Contains("\"deliveryNoticeCode\": \"" + text + "\""))
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Runs the whole multi-statement script in one ExecuteNonQuery; SQLite creates the file if
        /// it does not exist.
        /// </summary>
        private static void sqlite(string file, string sql)
        {
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + file))
            {
                connection.Open();
                new SQLiteCommand(sql, connection).ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns the first column of the first row as text. Convert.ToString turns null or DBNull
        /// into an empty string.
        /// </summary>
        private static string sqliteScalar(string file, string sql)
        {
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + file))
            {
                connection.Open();
                return Convert.ToString(new SQLiteCommand(sql, connection).ExecuteScalar());
            }
        }
    }
}
