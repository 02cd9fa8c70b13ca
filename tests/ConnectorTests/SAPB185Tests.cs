/*
 * Tests the SAP Business One adaptor on two paths. Order imports are checked against the JSON
 * documents the DI API layer writes under the company folder. The read jobs are each expected to
 * fail against the unreachable SQL Server with a specific status and message. The static
 * constructor builds the company database, points SAPBOBSCOM_FOLDER at it and loads the connector
 * configuration before starting the host. Every posted order gets a fresh code from a shared
 * counter, so each test finds its own saved document by Reference1 and its own Imported flag in
 * the connector database.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using ConnectorLibrary;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ConnectorTests
{
    /// <summary>
    /// AdaptorSAPB185 (connector type 1), set up by data/sapb185/connector.sql. Sales orders go through SAP Business
    /// One's DI API: the stand-in stubs/SAPbobsCOM, pointed by SAPBOBSCOM_FOLDER at a folder holding the company
    /// SBODEMO (SBODEMO.db from stubs/SAPbobsCOM/company.sql and data/sapb185/company.sql), keeps each order added as
    /// SBODEMO/ORDR/&lt;DocEntry&gt;.json. The other jobs read SQL Server, and no SQL Server runs here: the adaptor's
    /// server is 127.0.0.1 on closed port 1, so each must reach SqlClient with that connection and report its failure.
    /// </summary>
    public class SAPB185Tests
    {
        private const string Key = "sapb185";
        /// <summary>
        /// A second adaptor where instructions map to a field that is not text, used for the cut
        /// Comments path.
        /// </summary>
        private const string KeyInstructionsNotText = "sapb185memo";
        private static readonly string Repository = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".."));
        private static readonly string Data = Path.Combine(Repository, "tests/ConnectorTests/data/sapb185");
        /// <summary>
        /// Folder inside TestHost.Folder that holds SBODEMO.db and, once orders are added, the
        /// SBODEMO/ORDR documents.
        /// </summary>
        private static readonly string Server = Path.Combine(TestHost.Folder, "sapb1");
        /// <summary>
        /// Counter behind the SAP-SO-n order codes. It is static, so codes stay distinct across
        /// every test in the class.
        /// </summary>
        private static int orderNumber = 0;

        /// <summary>
        /// Builds SBODEMO.db, then sets SAPBOBSCOM_FOLDER and loads connector.sql. All of this
        /// happens before TestHost.Start, so the host starts with both the folder and the
        /// configuration in place.
        /// </summary>
        static SAPB185Tests()
        {
            Directory.CreateDirectory(Server);
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + Path.Combine(Server, "SBODEMO.db")))
            {
                connection.Open();
                // The two scripts are joined into one command, so the stubs' company.sql runs
                // first and creates the tables that the test data fills.
                new SQLiteCommand(File.ReadAllText(Path.Combine(Repository, "stubs/SAPbobsCOM/company.sql")) + File.ReadAllText(Path.Combine(Data, "company.sql")), connection).ExecuteNonQuery();
            }
            Environment.SetEnvironmentVariable("SAPBOBSCOM_FOLDER", Server);
            TestHost.Execute(File.ReadAllText(Path.Combine(Data, "connector.sql")));
            TestHost.Start();
        }

        /// <summary>
        /// Posts the test order (data/sapb185/order.json, changed by the caller) with a new order code; returns the
        /// document the DI API stand-in kept for it, or null.
        /// </summary>
        private static JObject postOrder(string key, Action<JObject> change, out string orderCode)
        {
            JObject document = JObject.Parse(File.ReadAllText(Path.Combine(Data, "order.json")));
            JObject order = (JObject)document["dataRecords"][0];
            // Pre-increment makes the first code SAP-SO-1.
            orderCode = "SAP-SO-" + (++orderNumber);
            order["salesOrderCode"] = orderCode;
            change?.Invoke(order);
            // Only resultStatus is required to be success. An order the DI API refuses still
            // passes this check, as the unknown-customer test shows.
            JObject response = JObject.Parse(TestHost.Post("importSalesOrders?key=" + key, key, document.ToString(), out HttpStatusCode status));
            Assert.Equal(WebResultConstants.RESULT_SUCCESS, (int)response["resultStatus"]);
            // Copied to a local because an out parameter cannot be used inside the lambda below.
            string code = orderCode;
            string folder = Path.Combine(Server, "SBODEMO", "ORDR");
            // Returns null when ORDR does not exist yet or when no saved document has Reference1
            // equal to this code, which is how a refused order shows.
            return !Directory.Exists(folder) ? null : Directory.GetFiles(folder, "*.json").Select(f => JObject.Parse(File.ReadAllText(f))).FirstOrDefault(d => (string)d["Reference1"] == code);
        }

        /// <summary>
        /// Reads the Imported flag the connector stored for the order. Rows[0] throws if no row
        /// exists for the code.
        /// </summary>
        private static string imported(string orderCode)
        {
            return TestHost.Query("SELECT Imported FROM adaptor_order_sale WHERE SalesOrderCode = @code", ("@code", orderCode)).Rows[0][0].ToString();
        }

        [Fact]
        public void ImportSalesOrder_ReachesTheDIAPIWithItsLinesAndFields()
        {
            JObject order = postOrder(Key, null, out string orderCode);

            Assert.Equal("Y", imported(orderCode));
            Assert.Equal("C20000", (string)order["CardCode"]);
            Assert.Equal("dDocument_Items", (string)order["DocType"]);
            // The same 126.5 appears as the credit card payment inside U_WebComments.
            Assert.Equal(126.5, (double)order["DocTotal"]);
            Assert.Equal("WEB-PO-77", (string)order["NumAtCard"]);
            Assert.Equal("RCPT-5", (string)order["PaymentReference"]);
            // U_WebComments joins the order code, the login, the payment and the instructions with
            // newlines, and Comments stays empty for this adaptor.
            Assert.Equal(orderCode + "\nSubmitted by login:jo.buyer\nCredit Card Payment: 126.5\nLeave at back door", (string)order["UserFields"]["U_WebComments"]);
            Assert.Null((string)order["Comments"]);
            Assert.Equal(2, (int)order["TransportationCode"]);
            Assert.Equal(7, (int)order["SalesPersonCode"]);
            // Both address blocks end with a newline; Address2 has no organisation or country
            // line.
            Assert.Equal("Jo Buyer\nAcme Pty Ltd\n1 Main St\nVIC 3101\nAustralia\n", (string)order["Address"]);
            Assert.Equal("Sam Store\n9 Dock Rd\nNSW 2000\n", (string)order["Address2"]);

            JToken[] lines = order["Lines"].ToArray();
            // Freight travels as a third line coded FREIGHT, checked through Price rather than
            // UnitPrice.
            Assert.Equal(new[] { "A1001", "A1002", "FREIGHT" }, lines.Select(l => (string)l["ItemCode"]));
            Assert.Equal(2.0, (double)lines[0]["Quantity"]);
            Assert.Equal(25.0, (double)lines[0]["UnitPrice"]);
            Assert.Equal(55.0, (double)lines[0]["PriceAfterVAT"]);
            Assert.Equal(50.0, (double)lines[0]["LineTotal"]);
            Assert.Equal(1.5, (double)lines[0]["Weight1"]);
            Assert.Equal(1.0, (double)lines[2]["Quantity"]);
            Assert.Equal(15.0, (double)lines[2]["Price"]);
            Assert.Equal(16.5, (double)lines[2]["PriceAfterVAT"]);
        }

        [Fact]
        public void Carrier_IsMatchedByNameWhenItsCodeIsUnknown()
        {
            // ROAD is not a known carrier code, so the name Road Express selects transportation
            // code 1.
            JObject order = postOrder(Key, o => { o["freightCarrierCode"] = "ROAD"; o["freightCarrierName"] = "Road Express"; }, out string orderCode);

            Assert.Equal(1, (int)order["TransportationCode"]);
        }

        [Fact]
        public void UnknownCarrierAndNonNumericSalesRep_AreLeftUnsetAndTheOrderStillGoesIn()
        {
            // Carrier 9 and Sea Freight match nothing, and J.SMITH cannot be read as a number.
            // Both fields stay -1, yet the order is still imported.
            JObject order = postOrder(Key, o => { o["freightCarrierCode"] = "9"; o["freightCarrierName"] = "Sea Freight"; o["salesRepCode"] = "J.SMITH"; }, out string orderCode);

            Assert.Equal("Y", imported(orderCode));
            Assert.Equal(-1, (int)order["TransportationCode"]);
            Assert.Equal(-1, (int)order["SalesPersonCode"]);
        }

        [Fact]
        public void Instructions_GoToCommentsCutTo254CharactersWhenTheirFieldIsNotText()
        {
            // The sapb185memo adaptor is sent 300 characters of instructions.
            JObject order = postOrder(KeyInstructionsNotText, o => o["instructions"] = new string('x', 300), out string orderCode);

            Assert.Null((string)order["UserFields"]["U_WebWeight"]);
            // Comments is cut to exactly 254 characters and begins with the same header lines
            // U_WebComments has in the main test.
            Assert.Equal(254, ((string)order["Comments"]).Length);
            Assert.StartsWith(orderCode + "\nSubmitted by login:jo.buyer\n", (string)order["Comments"]);
        }

        [Fact]
        public void OrderForAnUnknownCustomer_IsRefusedByTheDIAPIAndNotImported()
        {
            // C99999 is not in the company data, so the DI API refuses the order.
            JObject order = postOrder(Key, o => o["customerAccountCode"] = "C99999", out string orderCode);

            Assert.Null(order);
            Assert.Equal("N", imported(orderCode));
            // The newest matching log row carries the DI API's error text in TechnicalMessage.
            Assert.Contains("Technical Details: Invalid BP code 'C99999'.", (string)TestHost.Query("SELECT TechnicalMessage FROM connector_log WHERE Message LIKE 'Sales Order: % was unable to be imported%' ORDER BY ConnectorLog_id DESC").Rows[0][0]);
        }

        [Theory]
        [InlineData("b1secret", WebResultConstants.RESULT_SUCCESS, "successfully connected to SAP Business One")]
        [InlineData("wrong", WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING, "Unable to connecto to SAP Business One, please check the creditials have been set up correctly and that SAP Business One is running. Technical Details: Invalid user name or password for company 'SBODEMO'.")]
        public void WriteConnectionTest_LogsInThroughTheDIAPI(string password, int resultStatus, string message)
        {
            // The write-connection check is called directly, without the REST host. Only the
            // password varies, and a wrong one appends the DI API's login error to the adaptor's
            // message.
            WebResult result = AdaptorSAPB185.AdaptorSAPB185.testAccountingSystemWriteConnection("Demo Company", "manager", password, "sapserver", "SBODEMO", false, "sa", "sqlsecret", "MS SQL Server 2016");

            Assert.Equal(resultStatus, result.resultStatus);
            Assert.Equal(message, result.message);
        }

        [Fact]
        public void ConnectorStatus_ChecksTheSqlServerConnection()
        {
            // Parsed directly instead of through a success check, because the status here reports
            // a failure.
            JObject status = JObject.Parse(TestHost.Get("getConnectorStatus?key=" + Key, Key));

            Assert.Equal(WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING, (int)status["adaptorStatus"]);
            Assert.Equal("Unable to connect to the accounting system, please check your accounting system and ensure it has been set up in the connector correctly.", (string)status["message"]);
        }

        [Theory]
        [InlineData("getProducts?key=sapb185", WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING, "The products could not be retrived from SAP Business One due to Accounting connector application being unable to connect to SAP Business One.")]
        [InlineData("getTaxcodes?key=sapb185", WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING, "The taxcodes could not be retrived from SAP Business One due to Accounting connector application being unable to connect to SAP Business One.")]
        [InlineData("getCustomerAccounts?key=sapb185", WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING, "The user accounts could not be retrived from SAP Business One due to Accounting connector application being unable to connect to SAP Business One.")]
        [InlineData("getSalesReps?key=sapb185", WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING, "The Sales Representatives could not be retrived from SAP Business One due to Accounting connector application being unable to connect to SAP Business One.")]
        [InlineData("getCustomerAccountStatus?key=sapb185&keyCustomerAccountID=C20000&checkOnHold=Y&checkBalance=Y&checkTerms=Y", WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING, "The user account status could not be retrived from SAP Business One due to Accounting connector application being unable to connect to SAP Business One.")]
        [InlineData("getCustomerAccountRecord?adaptorKey=&adaptorPassword=&keyCustomerAccountID=C20000&recordType=INVOICE&keyRecordID=5", WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING, "The accounting record could not be retrived from the accounting system due to a connection issue.")]
        [InlineData("getCustomerAccountEnquiry?adaptorKey=&adaptorPassword=&keyCustomerAccountID=C20000&recordType=INVOICE&beginDate=0&endDate=0&pageNumber=1&numberOfRecords=10&outstandingRecords=false&searchString=&keyRecordIDs=&searchType=", WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING, "The Customer Account Enquiry records could not be retrived from the accounting/ERP system due to a connection issue.")]
        [InlineData("getSupplierAccounts", WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION, "SAPB185 Adaptor: Supplier Accounts data export from SAP Business One: The adaptor could not connect to its data source.")]
        public void Export_ReachesSqlServerAndReportsItsConnectionFailure(string pathAndQuery, int resultStatus, string message)
        {
            // Each job must fail with its own status and a message that begins with the expected
            // text; StartsWith allows extra detail after it. getSupplierAccounts carries no key
            // parameter and reports a configuration error instead of a missing connection.
            JObject document = JObject.Parse(TestHost.Get(pathAndQuery, Key));

            Assert.Equal(resultStatus, (int)document["resultStatus"]);
            Assert.StartsWith(message, (string)document["message"]);
        }
    }
}
