/*
 * Tests AdaptorMYOBEXO86 with no reachable SQL Server; the static constructor loads connector.sql,
 * sets the image and attachment folders and starts the host once for the class. Export tests go
 * through the REST API, while the import and folder tests call the library routines directly, and
 * helpers run public adaptor methods by reflection. Every test uses the same adaptor, so tests
 * that change its database properties reload them and restore the shared values in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using ConnectorLibrary;
using ConnectorServiceContract;
using EcommerceStandardsDocuments;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ConnectorTests
{
    /// <summary>
    /// AdaptorMYOBEXO86 (connector type 6), set up by data/myobexo86/connector.sql. MYOB EXO is a SQL Server database
    /// and no SQL Server runs here, so the adaptor's server is 127.0.0.1 on closed port 1: each job must reach
    /// SqlClient with that connection and answer with the failure as the adaptor reports it. The image and attachment
    /// folders are data/myobexo86/images and attachments.
    /// </summary>
    public class MYOBEXO86Tests
    {
        private const string Key = "myobexo86";
        /// <summary>
        /// The data folder, found from the parent of the test's base directory.
        /// </summary>
        private static readonly string Data = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "tests/ConnectorTests/data/myobexo86"));

        static MYOBEXO86Tests()
        {
            TestHost.Execute(File.ReadAllText(Path.Combine(Data, "connector.sql")));
            // Points the folder properties at the repository's data before the host starts and
            // reads them.
            setProperties(("ProductImageExportDirectory", Path.Combine(Data, "images")), ("ProductAttachmentExportDirectory", Path.Combine(Data, "attachments")));
            TestHost.Start();
        }

        /// <summary>
        /// Each case gives an endpoint, its expected status and a message prefix. The customer
        /// account cases pass empty adaptor credentials in the query, and the supplier exports
        /// answer with an incorrect-configuration status, not a missing-connection one.
        /// </summary>
        [Theory]
        [InlineData("getProducts?key=myobexo86", WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING, "The products could not be retrived from MYOB EXO due to Accounting connector application being unable to connect to MYOB EXO.")]
        [InlineData("getProductStockQuantities?key=myobexo86&keyProductID=ABC123&obtainAll=N", WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING, "The Stock Levels could not be retrived from MYOB EXO due to Accounting connector application being unable to connect to MYOB EXO.")]
        [InlineData("getSalesReps?key=myobexo86", WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING, "The Sales Representatives could not be retrived from MYOB EXO due to Accounting connector application being unable to connect to MYOB EXO.")]
        [InlineData("getProductWarehouses?key=myobexo86", WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING, "The Warehouses could not be retrived from MYOB EXO due to Accounting connector application being unable to connect to MYOB EXO.")]
        [InlineData("getCustomerAccountEnquiry?adaptorKey=&adaptorPassword=&keyCustomerAccountID=10&recordType=INVOICE&beginDate=0&endDate=0&pageNumber=1&numberOfRecords=10&outstandingRecords=false&searchString=&keyRecordIDs=&searchType=", WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING, "The customer account enquiry records could not be retrived from the accounting/ERP system due to a connection issue.")]
        [InlineData("getCustomerAccountRecord?adaptorKey=&adaptorPassword=&keyCustomerAccountID=10&recordType=INVOICE&keyRecordID=5", WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING, "The accounting record could not be retrived from the accounting system due to a connection issue.")]
        [InlineData("getSupplierAccounts", WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION, "MYOBEXO86 Connector: Supplier Accounts data export from MYOB EXO: The adaptor could not connect to its data source.")]
        [InlineData("getSupplierAccountAddresses", WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION, "MYOBEXO86 Connector: Supplier Account Addresses data export from MYOB EXO: The adaptor could not connect to its data source.")]
        public void Export_ReachesSqlServerAndReportsItsConnectionFailure(string pathAndQuery, int resultStatus, string message)
        {
            JObject document = JObject.Parse(TestHost.Get(pathAndQuery, Key));

            Assert.Equal(resultStatus, (int)document["resultStatus"]);
            // StartsWith, because the reported message may continue after this text.
            Assert.StartsWith(message, (string)document["message"]);
        }

        [Fact]
        public void ImportSalesOrder_IsSavedButNotImportedWhenSqlServerCannotBeReached()
        {
            string order = "{\"dataRecords\":[{\"salesOrderCode\":\"EXO-1001\",\"customerAccountCode\":\"10\",\"keyCustomerAccountID\":\"10\",\"paymentMethod\":\"ACCOUNT\",\"currencyISOCode\":\"AUD\",\"lines\":[{\"keyProductID\":\"ABC123\",\"quantity\":2}]}]}";

            JObject saved = JObject.Parse(TestHost.Post("importSalesOrders?key=" + Key, Key, order, out HttpStatusCode status));
            // Imported = 'N' shows the POST stored the order without importing it; its ID is
            // needed to read the order back.
            int id = Convert.ToInt32(TestHost.Query("SELECT AdaptorOrderSale_id FROM adaptor_order_sale WHERE SalesOrderCode = 'EXO-1001' AND Imported = 'N'").Rows[0][0]);
            // Runs the import directly with the stored order and the loaded adaptor, so this
            // answer, not the POST's, shows the connection failure.
            ESDocument import = AdaptorDataImport.importOrderSaleToAdaptorDataSource(AdaptorRecordOrderSale.getWebDataOrderFromDatabase(id, TestHost.Database), ConnectorHostConfig.getAccountingAdaptor(Key), TestHost.Database);

            Assert.Equal(WebResultConstants.RESULT_SUCCESS, (int)saved["resultStatus"]);
            Assert.Equal(WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING, import.resultStatus);
            Assert.Equal("An order could not be inserted into MYOB EXO due to Accounting connector application being unable to connect to MYOB EXO. Please review the credentials within the Accounting Connector application.", import.message);
        }

        [Fact]
        public async Task Export_OpensTdsConnectionToTheServerOfItsProperties()
        {
            // Port 0 lets the system choose a free loopback port, which is read back from
            // LocalEndpoint.
            TcpListener server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            try
            {
                // SqlClient takes the port after a comma in the server name.
                setProperties(("DataSourceURI", "127.0.0.1," + ((IPEndPoint)server.LocalEndpoint).Port));
                // The running adaptor keeps its old properties until this reload.
                Assert.True(new InternalCommunicator().reloadAdaptorProperties(Key));
                // Accepts the one connection SqlClient opens and returns its first byte, or -1 if
                // the stream closes at once.
                Task<int> firstByte = Task.Run(() =>
                {
                    using (TcpClient client = server.AcceptTcpClient())
                    {
                        return client.GetStream().ReadByte();
                    }
                });

                // The accepted client is closed after one byte, so the login cannot complete and
                // the export answers with the missing-connection status.
                JObject document = JObject.Parse(TestHost.Get("getTaxcodes?key=" + Key, Key));

                Assert.Equal(0x12, await firstByte); // a TDS pre-login packet
                Assert.Equal(WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING, (int)document["resultStatus"]);
            }
            finally
            {
                server.Stop();
                // Restores closed port 1, which the other tests rely on, then reloads.
                setProperties(("DataSourceURI", "127.0.0.1,1"));
                new InternalCommunicator().reloadAdaptorProperties(Key);
            }
        }

        [Fact]
        public void ProductImagesAndAttachments_InTheirFoldersReachSqlServerForTheProductKeys()
        {
            Adaptor adaptor = ConnectorHostConfig.getAccountingAdaptor(Key);

            // Both folder exports are called directly through the data mapping route of the loaded
            // adaptor.
            ESDocumentImage images = AdaptorDataMappingRoute.getRoutedDataExportProductImages(adaptor);
            ESDocumentAttachment attachments = AdaptorDataMappingRoute.getRoutedDataExportProductAttachments(adaptor);

            Assert.Equal(WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING, images.resultStatus);
            Assert.StartsWith("The product images could not be retrived from MYOB EXO due to Accounting connector application being unable to connect", images.message);
            Assert.Equal(WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING, attachments.resultStatus);
            Assert.StartsWith("The product attachments could not be retrived from MYOB EXO due to Accounting connector application being unable to connect", attachments.message);
        }

        [Fact]
        public void ProductImagesAndAttachments_MissingFolderIsReportedWithoutConnecting()
        {
            // A folder name under the data folder that the test does not create.
            string missing = Path.Combine(Data, "missing");
            try
            {
                setProperties(("ProductImageExportDirectory", missing), ("ProductAttachmentExportDirectory", missing));
                Assert.True(new InternalCommunicator().reloadAdaptorProperties(Key));
                Adaptor adaptor = ConnectorHostConfig.getAccountingAdaptor(Key);

                ESDocumentImage images = AdaptorDataMappingRoute.getRoutedDataExportProductImages(adaptor);
                ESDocumentAttachment attachments = AdaptorDataMappingRoute.getRoutedDataExportProductAttachments(adaptor);

                // These messages name the folder, not the connection, so the missing folder is
                // reported before any SQL Server attempt.
                Assert.Equal("The product images could not be retrived from MYOB EXO due to image directory being incorrect or inaccessible.", images.message);
                Assert.Equal("The product attachments could not be retrived from MYOB EXO due to attachment directory being incorrect or inaccessible.", attachments.message);
            }
            finally
            {
                // Restores the folders set by the static constructor for the other tests.
                setProperties(("ProductImageExportDirectory", Path.Combine(Data, "images")), ("ProductAttachmentExportDirectory", Path.Combine(Data, "attachments")));
                new InternalCommunicator().reloadAdaptorProperties(Key);
            }
        }

        [Fact]
        public void GenerateColumnList_JoinsTheMappedFieldNamesInOrder()
        {
            // Three fields in insertion order; the SQL column names mapped to them do not appear
            // in the list.
            Dictionary<string, string[]> fields = new Dictionary<string, string[]> { { "keyProductID", new[] { "STOCKCODE" } }, { "name", new[] { "DESCRIPTION" } }, { "qtyAvailable", new[] { "TOTALSTOCK" } } };

            // Joins the dictionary's keys with commas and no spaces; an empty dictionary gives an
            // empty string.
            Assert.Equal("keyProductID,name,qtyAvailable", invoke("generateColumnList", fields));
            Assert.Equal("", invoke("generateColumnList", new Dictionary<string, string[]>()));
        }

        [Fact]
        public void AccountProductPrices_ACheaperRuleAtQuantityOneReplacesTheRuleOfQuantityZero()
        {
            ESDRecordCustomerAccount account = new ESDRecordCustomerAccount { keyCustomerAccountID = "10", keyPriceLevelID = "1" };
            Dictionary<Tuple<string, decimal>, ESDRecordPrice> prices = new Dictionary<Tuple<string, decimal>, ESDRecordPrice>();
            Dictionary<string, List<ESDRecordPrice>> pricesOfProducts = new Dictionary<string, List<ESDRecordPrice>>();
            // The customer's price level 1 lists ABC123 at 12, above all three rule prices.
            Dictionary<Tuple<string, string>, decimal> levelPrices = new Dictionary<Tuple<string, string>, decimal> { { Tuple.Create("ABC123", "1"), 12m } };

            // Rules in order are quantity 0 at 10, quantity 1 at 8 and quantity 5 at 8.5, all
            // sharing the same dictionaries.
            foreach ((decimal minQty, decimal price) in new[] { (0m, 10m), (1m, 8m), (5m, 8.5m) })
            {
                AdaptorMYOBEXO86.AccountProductPriceRule.generateRuleProductPrice(account, new AdaptorMYOBEXO86.AccountProductPriceRule { priceSet = "Y", price = price, minQty = minQty }, "ABC123", prices, levelPrices, pricesOfProducts);
            }

            // Only one price remains, quantity 1 at 8: the rule at 8 replaced the entry at 10, and
            // the rule at 8.5 from quantity 5 added none.
            ESDRecordPrice only = Assert.Single(prices.Values);
            Assert.Equal("1/8", only.quantity + "/" + only.price);
        }

        [Theory]
        [InlineData(0L, 0L, "")]
        [InlineData(1709294400000L, 0L, " AND TRANSDATE >= '{0}'")]
        [InlineData(0L, 1711972800000L, " AND TRANSDATE <= '{1}'")]
        [InlineData(1709294400000L, 1711972800000L, " AND TRANSDATE >= '{0}' AND TRANSDATE <= '{1}'")]
        public void AccountingRecordDateClause_BoundsTheDaysGivenInEpochMilliseconds(long beginDate, long endDate, string clause)
        {
            // noon UTC on 1 March and 1 April 2024, as days of the local time zone
            string begin = DateTimeOffset.FromUnixTimeMilliseconds(beginDate).ToLocalTime().ToString("yyyy-MM-dd");
            // An end of 0 still formats a day here, but the clause for that case has no {1}, so
            // the day is not used.
            string end = DateTimeOffset.FromUnixTimeMilliseconds(endDate).ToLocalTime().ToString("yyyy-MM-dd");

            // Per the cases, a bound of 0 adds nothing, and each non-zero bound adds a comparison
            // on the given column with its day as yyyy-MM-dd.
            Assert.Equal(string.Format(clause, begin, end), invoke("setAccountingRecordDateClause", beginDate, endDate, "TRANSDATE"));
        }

        /// <summary>
        /// Looks up a public method of the loaded adaptor's runtime type by name, calls it on that
        /// instance and returns its result boxed.
        /// </summary>
        private static object invoke(string method, params object[] arguments)
        {
            Adaptor adaptor = ConnectorHostConfig.getAccountingAdaptor(Key);
            return adaptor.GetType().GetMethod(method).Invoke(adaptor, arguments);
        }

        /// <summary>
        /// Column names cannot be SQL parameters, so each one is spliced into the statement while
        /// the value and key are parameters; callers pass only names written in this class. Changes
        /// reach the running adaptor only after a reload.
        /// </summary>
        private static void setProperties(params (string column, string value)[] properties)
        {
            foreach ((string column, string value) in properties)
            {
                TestHost.Execute("UPDATE adaptor_properties_MYOBEXO86 SET " + column + " = @value WHERE ConnectorAdaptor_id = (SELECT ConnectorAdaptor_id FROM connector_adaptor WHERE ConnectorKey = @key)", ("@value", value), ("@key", Key));
            }
        }
    }
}
