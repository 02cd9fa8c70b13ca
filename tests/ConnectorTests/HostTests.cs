/*
 * Registers TestAdaptor from ConnectorTests.dll as connector type 100, adds adaptors with their
 * own keys and starts the host. The tests then exercise the host from outside: REST exports and
 * imports, convertDocument, the WCF internal service with a log callback, and a data export to a
 * file. All tests share the TestHost database and host, which is why the type row is inserted only
 * when missing and each test uses its own key.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.ServiceModel;
using ConnectorLibrary;
using ConnectorServiceContract;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ConnectorTests
{
    /// <summary>
    /// The host's jobs: adaptors loaded from the local database, the REST exports and imports, the internal service
    /// and the data exports.
    /// </summary>
    public class HostTests
    {
        private const int TEST_ADAPTOR_TYPE_ID = 100;

        /// <summary>
        /// Adds an adaptor with the key and routes the inventory and importordersale mappings to it
        /// with no routing. It then starts the host so the adaptor is loaded, and returns the key
        /// for use as the credential.
        /// </summary>
        private static string addTestAdaptor(string key)
        {
            // Tests share one database, so the type row is inserted only by the first caller.
            if (TestHost.Query("SELECT * FROM connector_type WHERE ConnectorType_id = @id", ("@id", TEST_ADAPTOR_TYPE_ID)).Rows.Count == 0)
            {
                TestHost.Execute("INSERT INTO connector_type (ConnectorType_id, ClassName, DLLName) VALUES (@id, 'ConnectorTests.TestAdaptor', 'ConnectorTests.dll')", ("@id", TEST_ADAPTOR_TYPE_ID));
            }
            int adaptorID = TestHost.AddAdaptor(TEST_ADAPTOR_TYPE_ID, key);
            foreach (string dataMappingName in new[] { "inventory", "importordersale" })
            {
                // INSERT ... SELECT adds nothing when no data_mapping row has the name.
                TestHost.Execute("INSERT INTO adaptor_route_data_mapping (ConnectorAdaptor_id, DataMapping_id, RoutingMethod) SELECT @adaptorID, DataMapping_id, @method FROM data_mapping WHERE DataMappingName = @name",
                    ("@adaptorID", adaptorID), ("@method", AdaptorDataMappingRoute.ROUTING_METHOD_NO_ROUTING), ("@name", dataMappingName));
            }
            TestHost.Start();
            return key;
        }

        [Fact]
        public void ProductExportAnswersOnlyTheAdaptorsKey()
        {
            string key = addTestAdaptor("host-export");

            // The query's key=x does not decide access: the refusal below uses the same query with
            // a different second argument.
            JObject products = JObject.Parse(TestHost.Get("getProducts?key=x", key));
            Assert.Equal(WebResultConstants.RESULT_SUCCESS, (int)products["resultStatus"]);
            // TestAdaptor's product code is PROD- followed by the adaptor key, as the JSON export
            // test also shows.
            Assert.Equal("PROD-host-export", (string)products["dataRecords"][0]["productCode"]);

            JObject refused = JObject.Parse(TestHost.Get("getProducts?key=x", "wrong-key"));
            Assert.Equal(WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS, (int)refused["resultStatus"]);
            // A refused answer still carries dataRecords, as an empty array.
            Assert.Empty(refused["dataRecords"]);
        }

        [Fact]
        public void PostedSalesOrderIsStoredAndImportedByTheAdaptor()
        {
            string key = addTestAdaptor("host-import");
            string order = "{\"dataRecords\":[{\"salesOrderCode\":\"SO-1\",\"customerAccountCode\":\"ACC1\",\"lines\":[{\"productCode\":\"P1\",\"quantity\":2}]}]}";

            JObject result = JObject.Parse(TestHost.Post("importSalesOrders?key=x", key, order, out HttpStatusCode status));

            Assert.Equal(WebResultConstants.RESULT_SUCCESS, (int)result["resultStatus"]);
            // The inner join needs both the order and its line; Imported Y shows the adaptor
            // already took the order during the POST.
            System.Data.DataTable stored = TestHost.Query("SELECT Imported, OrderSaleLineData FROM adaptor_order_sale INNER JOIN adaptor_order_sale_line USING (AdaptorOrderSale_id) WHERE SalesOrderCode = 'SO-1'");
            Assert.Equal("Y", stored.Rows[0]["Imported"]);
            Assert.Contains("P1", stored.Rows[0]["OrderSaleLineData"].ToString());
        }

        [Fact]
        public void SalesOrderWithoutCustomerAccountIsRefusedAndNotStored()
        {
            string key = addTestAdaptor("host-import-invalid");
            JObject result = JObject.Parse(TestHost.Post("importSalesOrders?key=x", key, "{\"dataRecords\":[{\"salesOrderCode\":\"SO-2\"}]}", out HttpStatusCode status));

            Assert.Equal(WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA, (int)result["resultStatus"]);
            // The order is checked before it is stored, so the missing customerAccountCode leaves
            // no row.
            Assert.Equal(0, TestHost.Query("SELECT * FROM adaptor_order_sale WHERE SalesOrderCode = 'SO-2'").Rows.Count);
        }

        [Fact]
        public void ConvertDocumentRefusesUnknownCredentialsWithABadRequest()
        {
            addTestAdaptor("host-convert");
            // Unlike the JSON endpoints, a credential failure here is an HTTP 400 whose plain-text
            // body names the credentials.
            string body = TestHost.Post("convertDocument?k=x", "wrong-key", "a,b", out HttpStatusCode status, "text/plain");
            Assert.Equal(HttpStatusCode.BadRequest, status);
            Assert.Contains("credentials", body);
        }

        private class LogCallback : IConnectorServiceCallbacks
        {
            /// <summary>
            /// A BlockingCollection lets the test thread wait, with a timeout, for messages the
            /// service callback delivers on another thread.
            /// </summary>
            public readonly BlockingCollection<string> messages = new BlockingCollection<string>();

            public void LogMessage(string message, string technicalMessage, string messageType)
            {
                messages.Add(message);
            }
        }

        [Fact]
        public void InternalServiceReloadsConnectorsReportsItsStatusAndSendsTheLogToSubscribers()
        {
            addTestAdaptor("host-internal-running");
            // a second adaptor with a key already taken is skipped, and the adaptors after it still load
            TestHost.AddAdaptor(TEST_ADAPTOR_TYPE_ID, "host-internal-running");
            // added after the host loaded its adaptors: only a reload brings it in
            TestHost.AddAdaptor(TEST_ADAPTOR_TYPE_ID, "host-internal");
            // Confirms the third adaptor is not loaded before reloadConnectors.
            Assert.Null(ConnectorHostConfig.getAccountingAdaptor("host-internal"));
            LogCallback callback = new LogCallback();
            DuplexChannelFactory<IConnectorService> factory = new DuplexChannelFactory<IConnectorService>(new InstanceContext(callback),
                ConnectorHost.Program.getInternalServiceBinding(), new EndpointAddress(ConnectorHost.Program.getInternalServiceAddress()));
            IConnectorService service = factory.CreateChannel();
            try
            {
                Assert.True(service.reloadConnectors());
                Assert.Equal(ConnectorHostConfig.HOST_VERSION, (string)JObject.Parse(service.getStatus())["version"]);
                Assert.NotNull(ConnectorHostConfig.getAccountingAdaptor("host-internal"));

                Assert.True(service.subscribeConnectorUI());
                TestHost.Get("getProducts?key=x", "wrong-key");
                string message;
                // Drains other log messages until the expected one arrives; after 10 seconds with
                // nothing, TryTake leaves message null and the assertion fails.
                while (callback.messages.TryTake(out message, 10000) && message != "Incoming Data Request Failed Authentication") { }
                Assert.Equal("Incoming Data Request Failed Authentication", message);
            }
            finally
            {
                ((ICommunicationObject)service).Abort();
                // Abort drops the channel and factory at once, without a close handshake.
                factory.Abort();
            }
        }

        [Fact]
        public void DataExportWritesTheProductsToAJSONFile()
        {
            string key = addTestAdaptor("host-json-export");
            string exportFile = Path.Combine(TestHost.Folder, "products.json");

            // Exports the inventory mapping in complete mode through the JSON-file system to
            // exportFile.
            Assert.True(new InternalCommunicator().runDataExport(key, "inventory", -1, ESDConstants.DATA_TRANSFER_MODE_COMPLETE, EcommerceSystem.ECOMMERCE_SYSTEM_ID_ESD_JSON_FILE, 0, exportFile));

            Assert.Contains("PROD-host-json-export", File.ReadAllText(exportFile));
        }
    }
}
