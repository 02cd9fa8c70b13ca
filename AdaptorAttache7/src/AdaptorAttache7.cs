/*
 * Connects the program to an Attache accounting system in two directions. importOrderSale turns a
 * web sales order into a KFI text file of quoted, comma-separated fields and bracketed key tokens.
 * It writes that file into the folder named by the FolderPathKFIImport property, with
 * isPathInsideFolder checking the final path first. getProducts opens an ODBC connection from the
 * data source properties, runs the query in the "inventory" data mapping, can filter rows by a
 * product custom field, and maps each row into an ESDRecordProduct with one or two sell units.
 * Both methods read the properties field, so it must be assigned before either is called. Failures
 * caught inside their try blocks are logged through MessageLogEvent and returned as error
 * statuses, not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Data.SQLite;
using System.Linq;
using System.Windows.Forms;
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using System.Web;
using System.IO;

namespace AdaptorAttache7
{
    public partial class AdaptorAttache7 : Adaptor
    {
        /// <summary>
        /// Adaptor settings. Every property read in this class goes through getAdaptorProperty on
        /// this object, including the KFI folder, the ODBC credentials and the custom field
        /// switches.
        /// </summary>
        public AdaptorPropertiesAttache7 properties = null;
        
        /// <summary>
        /// Name used as the source of every MessageLogEvent entry and in debug text, whereas
        /// CONNECTOR_EXTERNAL_NAME appears in the messages returned to the caller.
        /// </summary>
        private readonly string CONNECTOR_INTERNAL_NAME = "Attache7 Connector";
        private readonly string CONNECTOR_EXTERNAL_NAME = "Attache";
        /// <summary>
        /// Sell unit ID given to the default single-item unit. Every exported product's
        /// keySellUnitID is set to it, and a pack unit names it as its parent.
        /// </summary>
        public const string KEY_SELL_UNIT_ID_EACH = "1";

        /// <summary>
        /// Token that SQL text carries in place of a table name prefix; the product custom field
        /// query below contains the same literal, which is why its text goes through
        /// setDatabaseSQLQueryHooks before running.
        /// </summary>
        private const string DATA_HOOK_SQL_DATA_TABLE_NAME_PREFIX = "{dataTableNamePrefix}";

        /// <summary>
        /// Data mappings keyed by section name. getProducts looks only for the "inventory" entry
        /// and reads it without a null check, so the dictionary must be assigned before that call.
        /// </summary>
        private Dictionary<string, AdaptorDataMapping> adaptorDataMappingList = null;

        /// <summary>
        /// Create an instance of AdaptorAttache7.
        /// </summary>
        /// <param name="connectorAdaptorID">The ID of the accounting Adaptor.</param>
        /// <param name="connectorKey">The key of the accounting Adaptor.</param>
        public AdaptorAttache7(int connectorAdaptorID, string connectorKey)
        {
            // The key stored here is appended to the log entries written while the order file is
            // created, so failures can be traced to this adaptor instance.
            this.connectorAdaptorID = connectorAdaptorID;
            this.connectorKey = connectorKey;
        }

        /// <summary>
        /// Inserts the order into Attache in KFI format.
        /// </summary>
        /// <param name="webDataOrder">Web recieved order in XML format.</param>
        /// <returns>Outcome of the insertion.</returns>
        public override ESDocument importOrderSale(ESDRecordOrderSale webDataOrder)
        {
            // Starts as a generic insertion error. Each branch below either returns early with its
            // own message and status or overwrites both, so the caller never sees a partial
            // success.
            ESDocument esDocumentResult = new ESDocument(ESDocument.RESULT_ERROR_DATA_DESTINATION_RECORD_INSERTION, "Unable to insert order into " + CONNECTOR_EXTERNAL_NAME + ".");
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to create order using " + CONNECTOR_INTERNAL_NAME + ".", "Order ID: " + webDataOrder.salesOrderNumber, MessageLogEvent.DEBUG);

            // Read before the main try block and used only after the file has been written, to
            // decide whether the ordering account gets checked.
            string EmailInvalidAccount = properties.getAdaptorProperty("EmailInvalidAccount");
            try
            {
                // Width limit for note lines. Long instructions are split into chunks of this many
                // characters, and the carrier line is truncated against it.
                int allowColumns = 60;

                // Written as the third field of its line, after two empty fields.
                string orderType = "Y";

                string attributes = properties.getAdaptorProperty("FolderPathKFIImport");

                //check KFI file order location is valid:
                if (Directory.Exists(properties.getAdaptorProperty("FolderPathKFIImport")) == false)
                {
                    esDocumentResult.message = "The folder location to save the Attache KFI order file to could not be found. Check that the location has been set in the Attache Settings window. The folder location given was: " + properties.getAdaptorProperty("FolderPathKFIImport") + " Once the location has been set then try to import the order again.";
                    esDocumentResult.resultStatus = ESDocument.RESULT_ERROR_DATA_DESTINATION_CONFIGURATION;
                    return esDocumentResult;
                }

                //DeliveryAddress
                string orgAddress1 = "";
                if ((webDataOrder.deliveryOrgName.Trim().Length > 0) && (webDataOrder.deliveryAddress1.Trim().Length > 0))
                {
                    orgAddress1 = webDataOrder.deliveryOrgName.Trim() + " " + webDataOrder.deliveryAddress1.Trim();
                }
                else if (webDataOrder.deliveryOrgName.Trim().Length > 0)
                {
                    orgAddress1 = webDataOrder.deliveryOrgName.Trim();
                }
                else if (webDataOrder.deliveryAddress1.Trim().Length > 0)
                {
                    orgAddress1 = webDataOrder.deliveryAddress1.Trim();
                }

                string orgAddress3 = "";
                if ((webDataOrder.deliveryAddress3.Trim().Length > 0) && (webDataOrder.deliveryRegionName.Trim().Length > 0))
                {
                    orgAddress3 = webDataOrder.deliveryAddress3.Trim() + " " + webDataOrder.deliveryRegionName.Trim();
                }
                else if (webDataOrder.deliveryAddress3.Trim().Length > 0)
                {
                    orgAddress3 = webDataOrder.deliveryAddress3.Trim();
                }
                else if (webDataOrder.deliveryRegionName.Trim().Length > 0)
                {
                    orgAddress3 = webDataOrder.deliveryRegionName.Trim();
                }

                // Each field is escaped by doubling backslashes first and then prefixing quotes
                // with a backslash. The order matters: escaping quotes first would have its own
                // added backslash doubled. For example, a"b\ becomes a\"b\\.
                string orgLine1 = orgAddress1.Replace("\\", "\\\\").Replace("\"", "\\\"");
                string orgLine2 = webDataOrder.deliveryAddress2.Replace("\\", "\\\\").Replace("\"", "\\\"");
                string orgLine3 = orgAddress3.Replace("\\", "\\\\").Replace("\"", "\\\"");
                string orgPostcode = webDataOrder.deliveryPostcode.Replace("\\", "\\\\").Replace("\"", "\\\"");
                string contact = webDataOrder.deliveryContact.Replace("\\", "\\\\").Replace("\"", "\\\"");

                string kfifile = "";

                //Create and Fill file:
                kfifile = @"<KFI_version=1.0>" + "\n" + @"<Object_Id=107>" + "\n" + @"<Minimize>" + "\n" + "<CloseonSuccess>" + "\n" + "<IgnoreCR>" + "\n"
                        + "\"" + webDataOrder.customerAccountCode.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\",,," + "\n"
                        + "\"" + (orgLine1.Length > 35 ? orgLine1.Substring(0, 35) : orgLine1) + "\"," + "\n"
                        + "\"" + (orgLine2.Length > 35 ? orgLine2.Substring(0, 35) : orgLine2) + "\"," + "\n"
                        + "\"" + (orgLine3.Length + orgPostcode.Length > 34 ? (orgLine3 + " " + orgPostcode).Substring(0, 35) : orgLine3 + " " + orgPostcode) + "\"," + "\n"
                        + "\"" + webDataOrder.salesOrderCode.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"," + "\n"
                        + ",,\"" + orderType + "\"," + "\n"
                        + "\"" + (contact.Length > 20 ? contact.Substring(0, 20) : contact) + "\"," + "\n"
                        + "\"" + webDataOrder.salesRepCode.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"," + "\n";
                
                // Key sequence that separates the header fields from the note lines that follow;
                // each note line ends with <F9>.
                kfifile += "<F4><DOWN><DOWN><DOWN><DOWN><RETURN>" + "\n";
                
                //handle instructions and PO
                string remainingInstructions = webDataOrder.instructions.Trim().Replace("\"", "'");
                // Splits instructions into 60-character note lines. For example, 130 characters
                // give lines of 60, 60 and 10. The final remainder is always written, so empty
                // instructions still produce one empty quoted line. Quotes here become apostrophes
                // rather than being escaped.
                while (remainingInstructions.Length > allowColumns)
                {
                    kfifile += "\"" + remainingInstructions.Substring(0, allowColumns) + "\",<F9>" + "\n";

                    remainingInstructions = remainingInstructions.Substring(allowColumns);
                }
                kfifile += "\"" + remainingInstructions + "\",<F9>" + "\n";

                // The purchase order number goes on its own note line with a fixed label, escaped
                // like the header fields.
                kfifile += "\"Purchase Order No: " + webDataOrder.purchaseOrderNumber.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\",<F9>" + "\n";

                //handle payment method
                MessageLogEvent.addMessage(this.CONNECTOR_INTERNAL_NAME, "Setting payment method for " + this.CONNECTOR_INTERNAL_NAME + " order.", "Order ID: " + webDataOrder.salesOrderNumber, MessageLogEvent.DEBUG);
                // Payment method picks the note lines. Credit card and proprietary methods add
                // receipt and amount lines, while account, deposit and quote add a single label.
                // Any other value returns an invalid data error before the file is written, so
                // nothing reaches disk.
                if (webDataOrder.paymentMethod == ESDRecordOrderSale.PAYMENT_METHOD_CREDIT)
                {
                    kfifile += "\"Payment:Credit Card\",<F9>" + "\n"
                    + "\"RECEIPT: " + webDataOrder.paymentReceipt.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\",<F9>" + "\n"
                    + "\"TOTAL PAID: " + webDataOrder.paymentAmount + "\",<F9>" + "\n";
                }
                else if (webDataOrder.paymentMethod == ESDRecordOrderSale.PAYMENT_METHOD_PROPRIETARY)
                {
                    kfifile += "\"Payment:" + webDataOrder.paymentProprietaryCode.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\",<F9>" + "\n"
                    + "\"RECEIPT: " + webDataOrder.paymentReceipt.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\",<F9>" + "\n"
                    + "\"TOTAL PAID: " + webDataOrder.paymentAmount + "\",<F9>" + "\n";
                }
                else if (webDataOrder.paymentMethod == ESDRecordOrderSale.PAYMENT_METHOD_ACCOUNT)
                {
                    kfifile += "\"Payment:Account\",<F9>" + "\n";
                }
                else if (webDataOrder.paymentMethod == ESDRecordOrderSale.PAYMENT_METHOD_DIRECTDEPOSIT)
                {
                    kfifile += "\"Payment:Deposit\",<F9>" + "\n";
                }
                else if (webDataOrder.paymentMethod == ESDRecordOrderSale.PAYMENT_METHOD_QUOTE)
                {
                    kfifile += "\"Payment:Quote\",<F9>" + "\n";
                }
                else
                {
                    esDocumentResult.message = "The web order cannot be imported since it does not contain a valid payment method. The payment method given was: " + webDataOrder.paymentMethod + ". The payment method must be " +
                        ESDRecordOrderSale.PAYMENT_METHOD_CREDIT + ", " + ESDRecordOrderSale.PAYMENT_METHOD_PROPRIETARY + ", " + ESDRecordOrderSale.PAYMENT_METHOD_ACCOUNT + ", " + ESDRecordOrderSale.PAYMENT_METHOD_DIRECTDEPOSIT + " or "
                        + ESDRecordOrderSale.PAYMENT_METHOD_QUOTE + ". Please update the payment method of the order before trying to import it again.";
                    esDocumentResult.resultStatus = ESDocument.RESULT_ERROR_INVALID_DATA;
                    return esDocumentResult;
                }

                //handle Carrier Code
                kfifile += "\"Carrier: " + (webDataOrder.freightCarrierCode.Length > allowColumns ? webDataOrder.freightCarrierCode.Substring(0, allowColumns - 9) : webDataOrder.freightCarrierCode) + "\",<F9>" + "\n";

                // Key sequence that closes the note lines before the product lines begin.
                kfifile += "<F4><UP><UP><UP><RETURN>" + "\n";

                //handle products
                string reservation = "";
                MessageLogEvent.addMessage(this.CONNECTOR_INTERNAL_NAME, "Setting products for " + this.CONNECTOR_INTERNAL_NAME + " order.", "Order ID: " + webDataOrder.salesOrderNumber, MessageLogEvent.DEBUG);
                // Only lines whose type is "PRODUCT", in any letter case, are written. Other line
                // types are skipped without error.
                for (int i = 0; i < webDataOrder.lines.Count; i++)
                {
                    if (webDataOrder.lines[i].lineType.ToUpper() == "PRODUCT")
                    {
                        reservation = "";
                        // A reserved line gets an extra "0," field before its closing <F9>; other
                        // lines end straight after the "Y" field.
                        if (webDataOrder.lines[i].isReserved == "Y")
                        {
                            reservation = "0,";
                        }

                        // Each product line holds code, whole quantity, unit price inc tax, a
                        // fixed "0", total tax and total inc tax, with prices rounded to 2 places
                        // away from zero (2.345 becomes 2.35). A quantity that Convert.ToInt32
                        // cannot convert throws, and the outer catch then reports an insertion
                        // error.
                        kfifile += "\"" + webDataOrder.lines[i].productCode.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\""
                            + ",\"" + Convert.ToInt32(webDataOrder.lines[i].quantity) + "\""
                            + ",\"" + Math.Round(webDataOrder.lines[i].priceIncTax, 2, MidpointRounding.AwayFromZero)
                            + "\", \"0\",\"" + Math.Round(webDataOrder.lines[i].priceTotalTax, 2, MidpointRounding.AwayFromZero)
                            + "\",\"" + Math.Round(webDataOrder.lines[i].priceTotalIncTax, 2, MidpointRounding.AwayFromZero)
                            + "\",\"Y\"," + reservation + "<F9>" + "\n";
                    }
                }

                MessageLogEvent.addMessage(this.CONNECTOR_INTERNAL_NAME, "Setting surcharges for " + this.CONNECTOR_INTERNAL_NAME + " order.", "Order ID: " + webDataOrder.salesOrderCode, MessageLogEvent.DEBUG);
                // Surcharges are written as product-style lines with quantity 1. priceIncTax
                // serves as both unit price and line total, and priceTax as the tax field.
                for (int i = 0; i < webDataOrder.surcharges.Count; i++)
                {
                    kfifile += "\"" + webDataOrder.surcharges[i].surchargeCode + "\""
                        + ",\"1\""
                        + ",\"" + Math.Round(webDataOrder.surcharges[i].priceIncTax, 2, MidpointRounding.AwayFromZero)
                        + "\", \"0\",\"" + Math.Round(webDataOrder.surcharges[i].priceTax, 2, MidpointRounding.AwayFromZero)
                        + "\",\"" + Math.Round(webDataOrder.surcharges[i].priceIncTax, 2, MidpointRounding.AwayFromZero)
                        + "\",\"Y\",<F9>" + "\n";
                }

                // Closing token sequence of the KFI text; nothing is appended after it.
                kfifile += "<ESC>,<F9>";

                //write KFI contents to KFI file
                try
                {
                    // The file name is built from the order number and location code. Both come
                    // from the order, so the resolved path is checked against the configured
                    // folder before anything is written.
                    string filename = properties.getAdaptorProperty("FolderPathKFIImport") + "\\weborder-" + webDataOrder.salesOrderNumber + "-" + webDataOrder.locationCode + ".kfi";
                    if (!isPathInsideFolder(filename, properties.getAdaptorProperty("FolderPathKFIImport")))
                    {
                        esDocumentResult.message = "The web order cannot be imported since its order number or location code would place the KFI order file outside of the configured folder location. Please update the order before trying to import it again.";
                        esDocumentResult.resultStatus = ESDocument.RESULT_ERROR_INVALID_DATA;
                        return esDocumentResult;
                    }
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Creating KFI order file using " + CONNECTOR_INTERNAL_NAME + ".", "Order ID: " + webDataOrder.salesOrderNumber + " File Location: " + filename + " Key: " + this.connectorKey, MessageLogEvent.DEBUG);
                    // File.CreateText overwrites an existing file of the same name, so
                    // re-importing an order with the same number and location replaces the earlier
                    // file.
                    StreamWriter file = File.CreateText(filename);
                    file.Write(kfifile);
                    file.Close();

                    // Success is set before the optional account check. If that check throws, the
                    // catch below replaces this result with an error even though the file already
                    // exists.
                    esDocumentResult.message = "The Attache KFI order has been successfully created and placed into its configured folder location. Open Attache as the required user to have the KFI import create the order from the file into Attache.";
                    esDocumentResult.resultStatus = ESDocument.RESULT_SUCCESS;
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, @"Order file successfully created using " + CONNECTOR_INTERNAL_NAME + ".", "Order ID: " + webDataOrder.salesOrderNumber + " Key: " + this.connectorKey, MessageLogEvent.DEBUG);

                    //if Email invalid account true then check order's credit account
                    if (EmailInvalidAccount == "Y")
                    {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Checking that the ordering account is not in dispute or outside its balance limit.", "Order ID: " + webDataOrder.salesOrderNumber + " Key: " + this.connectorKey, MessageLogEvent.DEBUG);
                        notifyOrderingAccountOutsideTerms(webDataOrder);
                    }
                }
                catch (Exception e)
                {
                    // Errors while building the path, writing the file or checking the account
                    // land here, keeping the insertion error status with the exception text.
                    esDocumentResult.message = "An error occurred whilst trying to create the Attache KFI order file. Technical Details: " + e.Message;
                    esDocumentResult.resultStatus = ESDocument.RESULT_ERROR_DATA_DESTINATION_RECORD_INSERTION;
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error occurred whilst trying to create the Attache KFI order file for order ID: " + webDataOrder.salesOrderNumber, "Error: " + e.Message + " Key: " + this.connectorKey, MessageLogEvent.ERROR);
                }
            }
            catch (Exception e)
            {
                // Catches anything thrown while building the text, such as a null order field or
                // an unconvertible quantity, so the method returns a document rather than
                // throwing.
                esDocumentResult.message = "An error occurred whilst trying to create the Attache order. Technical Details: " + e.Message;
                esDocumentResult.resultStatus = ESDocument.RESULT_ERROR_DATA_DESTINATION_RECORD_INSERTION;
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error occurred whilst trying to create the order using " + CONNECTOR_INTERNAL_NAME + " for order ID: " + webDataOrder.salesOrderNumber + " Key: " + this.connectorKey, e.Message, MessageLogEvent.ERROR);
            }

            return esDocumentResult;
        }

        /// <summary>
        /// Reports whether a file path resolves to a location under a folder. GetFullPath turns
        /// relative segments such as ".." into an absolute path. The folder is normalised to end in
        /// exactly one separator, so a folder C:\Orders does not match C:\Orders2\x. The prefix
        /// test ignores case, using ordinal comparison.
        /// </summary>
        private static bool isPathInsideFolder(string filePath, string folderPath)
        {
            string folderFullPath = Path.GetFullPath(folderPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fileFullPath = Path.GetFullPath(filePath);
            return fileFullPath.StartsWith(folderFullPath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Return a list of the products in Attache.
        /// </summary>
        /// <returns>The product result.</returns>
        public override ESDocumentProduct getProducts()
        {
            // No product is returned unless the whole read succeeds. Records are collected in a
            // local list and attached to the result only when exportSuccess is set at the end.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get products in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);
            //Prepare variables:
            ESDocumentProduct esDocumentResult = new ESDocumentProduct(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain products from the accounting system. Please inform us of this issue.", null);
            //Prepare variables:
            List<ESDRecordProduct> esDRecordProductsList = new List<ESDRecordProduct>();
            // Reassigned for each matching row; the list holds every instance that was added.
            ESDRecordProduct esDRecordProduct = null;
            Dictionary<string, string> configList = new Dictionary<string, string>();
            // Becomes true only after every row has been read and the config entry added. It is
            // the sole condition for a success result.
            bool exportSuccess = false;

            // Product codes that pass the custom field filter, stored as both key and value. It is
            // filled only when UseProductCustomField is "Y".
            Dictionary<string, string> ProductCustomList = new Dictionary<string, string>();
            string UseProductCustomField = properties.getAdaptorProperty("UseProductCustomField");

            AdaptorDataMapping dataMapping = null;
            // Without an "inventory" mapping, dataMapping stays null and the incorrect
            // configuration branch below is taken.
            if (adaptorDataMappingList.ContainsKey("inventory") == true)
            {
                dataMapping = adaptorDataMappingList["inventory"];
            }

            // One sell unit instance is shared by every product built below. Each product's
            // sellUnits array references this same object.
            ESDRecordSellUnit defaultSellUnit = new ESDRecordSellUnit();
            defaultSellUnit.keySellUnitID = KEY_SELL_UNIT_ID_EACH;
            defaultSellUnit.sellUnitCode = "EA";
            defaultSellUnit.sellUnitLabel = "EACH";
            defaultSellUnit.isBaseUnit = "Y";
            defaultSellUnit.baseQuantity = 1;

            defaultSellUnit.isPricedOffBaseUnit = "Y";
            
            //Check have required data:
            if ((dataMapping != null) && (dataMapping.builtDataQuery.Length > 0))
            {
                try {

                    //Connect to datasource:
                    OdbcConnection conn = new OdbcConnection(getODBCConnectionString(properties.getAdaptorProperty("DataSourceName"), properties.getAdaptorProperty("DataSourceUserID"), properties.getAdaptorProperty("DataSourceUserPassword")));
                    // A failure to open lands in the outer catch and is reported as a missing data
                    // source connection.
                    conn.Open();
                    //get records
                    try
                    {
                        OdbcCommand objCommand;
                        OdbcDataReader objDataReader;
                        // With the custom field switch on, the codes flagged 'Y' in the configured
                        // field are loaded first. Rows whose key is not among them are dropped
                        // below.
                        if (UseProductCustomField == "Y")
                        {
                            //load list of records from Attache
                            string AttacheProductField = "SELECT Code FROM {dataTableNamePrefix}PRODUDEFDATA WHERE FldNo=? AND BooleanFld='Y'";

                            try
                            {
                                // ODBC uses positional ? markers, so the single value added here
                                // binds to FldNo whatever name is given. The query text goes
                                // through setDatabaseSQLQueryHooks for the table prefix token.
                                objCommand = new OdbcCommand(setDatabaseSQLQueryHooks(AttacheProductField), conn);
                                objCommand.Parameters.AddWithValue("FldNo", properties.getAdaptorProperty("ProductCustomFieldID"));
                                objDataReader = objCommand.ExecuteReader();

                                while (objDataReader.Read())
                                {

                                    // Dictionary.Add throws on a repeated code. The catch below
                                    // rethrows it, which ends the whole product read with a data
                                    // source error.
                                    ProductCustomList.Add(objDataReader[0].ToString().Trim(), objDataReader[0].ToString().Trim());
                                }

                            }
                            catch (Exception e)
                            {
                                throw new Exception("An error occurred whilst trying obtain list of export products, error message: " + e.Message, e);
                            }
                        }

                        // The main mapped query runs on the same connection after the optional
                        // filter query.
                        objCommand = new OdbcCommand(setDatabaseSQLQueryHooks(dataMapping.builtDataQuery), conn);
                        objDataReader = objCommand.ExecuteReader();

                        //Go through records recieved:
                        while (objDataReader.Read())
                        {
                            //Check have key field:
                            if (dataMapping.exportFieldMap.ContainsKey("keyProductID"))
                            {
                                string KeyProductId = objDataReader[dataMapping.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                                //Prepare values:
                                if (UseProductCustomField == "N" ||  (UseProductCustomField == "Y" && ProductCustomList.ContainsKey(KeyProductId)))
                                {
                                    esDRecordProduct = new ESDRecordProduct();
                                    
                                    esDRecordProduct.keyProductID = KeyProductId;
                                    // Each optional field is read only when the mapping includes
                                    // it, using the mapped column alias. Unmapped fields keep the
                                    // record's defaults.
                                    if (dataMapping.exportFieldMap.ContainsKey("productCode"))
                                    {
                                        esDRecordProduct.productCode = objDataReader[dataMapping.getDataMappingFieldAlias("productCode")].ToString().Trim();
                                    }
                                  
                                    if (dataMapping.exportFieldMap.ContainsKey("itemSearchID"))
                                    {
                                        esDRecordProduct.productSearchCode = objDataReader[dataMapping.getDataMappingFieldAlias("itemSearchID")].ToString().Trim();
                                    }
                                    if (dataMapping.exportFieldMap.ContainsKey("name"))
                                    {
                                        esDRecordProduct.name = objDataReader[dataMapping.getDataMappingFieldAlias("name")].ToString().Trim();
                                    }
                                    if (dataMapping.exportFieldMap.ContainsKey("barcode"))
                                    {
                                        esDRecordProduct.barcode = objDataReader[dataMapping.getDataMappingFieldAlias("barcode")].ToString().Trim();
                                    }
                                    if (dataMapping.exportFieldMap.ContainsKey("description1"))
                                    {
                                        esDRecordProduct.description1 = objDataReader[dataMapping.getDataMappingFieldAlias("description1")].ToString().Trim();
                                    }
                                    if (dataMapping.exportFieldMap.ContainsKey("description2"))
                                    {
                                        esDRecordProduct.description2 = objDataReader[dataMapping.getDataMappingFieldAlias("description2")].ToString().Trim();
                                    }
                                    if (dataMapping.exportFieldMap.ContainsKey("description3"))
                                    {
                                        esDRecordProduct.description3 = objDataReader[dataMapping.getDataMappingFieldAlias("description3")].ToString().Trim();
                                    }
                                    if (dataMapping.exportFieldMap.ContainsKey("description4"))
                                    {
                                        esDRecordProduct.description4 = objDataReader[dataMapping.getDataMappingFieldAlias("description4")].ToString().Trim();
                                    }
                                    if (dataMapping.exportFieldMap.ContainsKey("metaTitle"))
                                    {
                                        esDRecordProduct.metaTitle = objDataReader[dataMapping.getDataMappingFieldAlias("metaTitle")].ToString().Trim();
                                    }
                                    if (dataMapping.exportFieldMap.ContainsKey("metaDescription"))
                                    {
                                        esDRecordProduct.metaDescription = objDataReader[dataMapping.getDataMappingFieldAlias("metaDescription")].ToString().Trim();
                                    }
                                    if (dataMapping.exportFieldMap.ContainsKey("metaKeywords"))
                                    {
                                        esDRecordProduct.metaKeywords = objDataReader[dataMapping.getDataMappingFieldAlias("metaKeywords")].ToString().Trim();
                                    }
                                    if (dataMapping.exportFieldMap.ContainsKey("productClass"))
                                    {
                                        esDRecordProduct.productClass = objDataReader[dataMapping.getDataMappingFieldAlias("productClass")].ToString().Trim();
                                    }
                                    if (dataMapping.exportFieldMap.ContainsKey("unit"))
                                    {
                                        esDRecordProduct.unit = objDataReader[dataMapping.getDataMappingFieldAlias("unit")].ToString().Trim();
                                    }
                                    if (dataMapping.exportFieldMap.ContainsKey("packQuantity"))
                                    {
                                        // Pack quantity defaults to 1. It keeps that value when
                                        // the column cannot be converted or holds zero or less, so
                                        // it is never below 1 when mapped.
                                        esDRecordProduct.packQuantity = 1;
                                        try { esDRecordProduct.packQuantity = Convert.ToInt32(objDataReader[dataMapping.getDataMappingFieldAlias("packQuantity")]); if (esDRecordProduct.packQuantity <= 0) { esDRecordProduct.packQuantity = 1; } } catch { }
                                    }
                                    if (dataMapping.exportFieldMap.ContainsKey("packUnit"))
                                    {
                                        esDRecordProduct.packUnit = objDataReader[dataMapping.getDataMappingFieldAlias("packUnit")].ToString().Trim();
                                    }
                                    if (dataMapping.exportFieldMap.ContainsKey("weight"))
                                    {
                                        // Numeric fields are converted with Convert.ToDecimal and
                                        // no null check. A DBNull or non-numeric value throws and
                                        // ends the whole read with a data source error.
                                        esDRecordProduct.weight = Convert.ToDecimal(objDataReader[dataMapping.getDataMappingFieldAlias("weight")]);
                                    }
                                    if (dataMapping.exportFieldMap.ContainsKey("weightUnitMeasureCode"))
                                    {
                                        esDRecordProduct.weightUnitMeasureCode = objDataReader[dataMapping.getDataMappingFieldAlias("weightUnitMeasureCode")].ToString().Trim();
                                    }
                                    if (dataMapping.exportFieldMap.ContainsKey("width"))
                                    {
                                        esDRecordProduct.width = Convert.ToDecimal(objDataReader[dataMapping.getDataMappingFieldAlias("width")]);
                                    }
                                    if (dataMapping.exportFieldMap.ContainsKey("widthUnitMeasureCode"))
                                    {
                                        esDRecordProduct.widthUnitMeasureCode = objDataReader[dataMapping.getDataMappingFieldAlias("widthUnitMeasureCode")].ToString().Trim();
                                    }
                                    if (dataMapping.exportFieldMap.ContainsKey("height"))
                                    {
                                        esDRecordProduct.height = Convert.ToDecimal(objDataReader[dataMapping.getDataMappingFieldAlias("height")]);
                                    }
                                    if (dataMapping.exportFieldMap.ContainsKey("heightUnitMeasureCode"))
                                    {
                                        esDRecordProduct.heightUnitMeasureCode = objDataReader[dataMapping.getDataMappingFieldAlias("heightUnitMeasureCode")].ToString().Trim();
                                    }
                                    if (dataMapping.exportFieldMap.ContainsKey("depth"))
                                    {
                                        esDRecordProduct.depth = Convert.ToDecimal(objDataReader[dataMapping.getDataMappingFieldAlias("depth")]);
                                    }
                                    if (dataMapping.exportFieldMap.ContainsKey("depthUnitMeasureCode"))
                                    {
                                        esDRecordProduct.depthUnitMeasureCode = objDataReader[dataMapping.getDataMappingFieldAlias("depthUnitMeasureCode")].ToString().Trim();
                                    }
                                    if (dataMapping.exportFieldMap.ContainsKey("averageCost"))
                                    {
                                        esDRecordProduct.averageCost = Convert.ToDecimal(objDataReader[dataMapping.getDataMappingFieldAlias("averageCost")]);
                                    }

                                    if (dataMapping.exportFieldMap.ContainsKey("warehouse"))
                                    {
                                        esDRecordProduct.warehouse = objDataReader[dataMapping.getDataMappingFieldAlias("warehouse")].ToString().Trim();
                                    }

                                    if (dataMapping.exportFieldMap.ContainsKey("supplier"))
                                    {
                                        esDRecordProduct.supplier = objDataReader[dataMapping.getDataMappingFieldAlias("supplier")].ToString().Trim();
                                    }

                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryTimeNoStock"))
                                    {
                                        esDRecordProduct.deliveryTimeNoStock = objDataReader[dataMapping.getDataMappingFieldAlias("deliveryTimeNoStock")].ToString().Trim();
                                    }
                                    if (dataMapping.exportFieldMap.ContainsKey("deliveryTimeInStock"))
                                    {
                                        esDRecordProduct.deliveryTimeInStock = objDataReader[dataMapping.getDataMappingFieldAlias("deliveryTimeInStock")].ToString().Trim();
                                    }

                                    if (dataMapping.exportFieldMap.ContainsKey("stockQuantity"))
                                    {
                                        esDRecordProduct.stockQuantity = Convert.ToDecimal(objDataReader[dataMapping.getDataMappingFieldAlias("stockQuantity")]);
                                    }
                                    if (dataMapping.exportFieldMap.ContainsKey("stockNoneQuantity"))
                                    {
                                        esDRecordProduct.stockNoneQuantity = Convert.ToDecimal(objDataReader[dataMapping.getDataMappingFieldAlias("stockNoneQuantity")]);
                                    }
                                    if (dataMapping.exportFieldMap.ContainsKey("stockLowQuantity"))
                                    {
                                        esDRecordProduct.stockLowQuantity = Convert.ToDecimal(objDataReader[dataMapping.getDataMappingFieldAlias("stockLowQuantity")]);
                                    }
                                    if (dataMapping.exportFieldMap.ContainsKey("stockAvailableSinceDate"))
                                    {
                                        // Null dates leave the field at its default. An all-digit
                                        // value is taken as-is. Other text is parsed as a date and
                                        // turned into milliseconds since 1970-01-01: a moment one
                                        // day after that gives 86,400,000. Text that fails to
                                        // parse gets a fixed far-future value built from year
                                        // 9999.
                                        if (objDataReader[dataMapping.getDataMappingFieldAlias("stockAvailableSinceDate")] != DBNull.Value)
                                        {
                                            string dateValue = objDataReader[dataMapping.getDataMappingFieldAlias("stockAvailableSinceDate")].ToString().Trim();

                                            long stockAvailableSinceDate = 0;
                                            if (Int64.TryParse(dateValue, out stockAvailableSinceDate))
                                            {
                                                esDRecordProduct.stockAvailableSinceDate = stockAvailableSinceDate;
                                            }
                                            else
                                            {
                                                try
                                                {
                                                    // The parsed value is subtracted with no time zone
                                                    // conversion, so it is treated as if it were in the
                                                    // same zone as the epoch value.
                                                    esDRecordProduct.stockAvailableSinceDate = (long)(DateTime.Parse(dateValue) - (new DateTime(1970, 1, 1))).TotalMilliseconds;
                                                }
                                                catch
                                                {
                                                    esDRecordProduct.stockAvailableSinceDate = (long)(new DateTime(9999, 12, 12) - (new DateTime(1970, 1, 1))).TotalMilliseconds;
                                                }
                                            }
                                        }
                                    }

                                    if (dataMapping.exportFieldMap.ContainsKey("isPriceTaxInclusive"))
                                    {
                                        // Defaults to "Y"; only a stored value of exactly "E",
                                        // after trimming, marks the price as tax exclusive.
                                        esDRecordProduct.isPriceTaxInclusive = "Y";
                                        if (objDataReader[dataMapping.getDataMappingFieldAlias("isPriceTaxInclusive")].ToString().Trim() == "E")
                                        {
                                            esDRecordProduct.isPriceTaxInclusive = "N";
                                        }
                                    }
                                    if (dataMapping.exportFieldMap.ContainsKey("keyTaxcodeID"))
                                    {
                                        esDRecordProduct.keyTaxcodeID = objDataReader[dataMapping.getDataMappingFieldAlias("keyTaxcodeID")].ToString().Trim();
                                    }
                                    if (dataMapping.exportFieldMap.ContainsKey("isKitted"))
                                    {
                                        // Only an exact "Y" sets these flags. Any other value,
                                        // including blanks, gives "N".
                                        esDRecordProduct.isKitted = "N";
                                        if (objDataReader[dataMapping.getDataMappingFieldAlias("isKitted")].ToString().Trim() == "Y")
                                        {
                                            esDRecordProduct.isKitted = "Y";
                                        }
                                    }

                                    if (dataMapping.exportFieldMap.ContainsKey("kitProductsSetPrice"))
                                    {
                                        esDRecordProduct.kitProductsSetPrice = "N";
                                        if (objDataReader[dataMapping.getDataMappingFieldAlias("kitProductsSetPrice")].ToString().Trim() == "Y")
                                        {
                                            esDRecordProduct.kitProductsSetPrice = "Y";
                                        }
                                    }

                                    if (dataMapping.exportFieldMap.ContainsKey("ordering"))
                                    {
                                        // An ordering value that cannot be converted leaves the
                                        // record's default and does not stop the export.
                                        try
                                        {
                                            esDRecordProduct.ordering = Convert.ToInt32(objDataReader[dataMapping.getDataMappingFieldAlias("ordering")]);
                                        }
                                        catch (Exception e) { }
                                    }

                                    //last in case overridden by field values
                                    esDRecordProduct.keySellUnitID = KEY_SELL_UNIT_ID_EACH;

                                    // Products sold in packs of more than one get a second sell
                                    // unit with ID "2" under the default unit. For a pack quantity
                                    // of 6, the label is "6 Pack" and both base and parent
                                    // quantity are 6.
                                    if (esDRecordProduct.packQuantity > 1)
                                    {
                                        ESDRecordSellUnit packSellUnit = new ESDRecordSellUnit();
                                        packSellUnit.keySellUnitID = "2";
                                        packSellUnit.sellUnitLabel = esDRecordProduct.packQuantity + " Pack";
                                        packSellUnit.isBaseUnit = "N";
                                        packSellUnit.keySellUnitParentID = defaultSellUnit.keySellUnitID;
                                        packSellUnit.baseQuantity = esDRecordProduct.packQuantity;
                                        packSellUnit.parentQuantity = esDRecordProduct.packQuantity;
                                        packSellUnit.isPricedOffBaseUnit = "Y";
                                        esDRecordProduct.sellUnits = new ESDRecordSellUnit[] { defaultSellUnit, packSellUnit };
                                    }
                                    else
                                    {
                                        // Pack quantity 1, or no mapped pack quantity, leaves only
                                        // the shared single-item unit.
                                        esDRecordProduct.sellUnits = new ESDRecordSellUnit[] { defaultSellUnit };
                                    }

                                    esDRecordProductsList.Add(esDRecordProduct);
                                }
                            }
                        }

                        // The config lists the mapped columns plus keySellUnitID, because every
                        // record carries that field even though the mapping does not.
                        configList.Add("dataFields", generateColumnList(dataMapping.exportFieldMap) + ",keySellUnitID");
                        exportSuccess = true;
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Product data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", setDatabaseSQLQueryHooks(dataMapping.builtDataQuery), MessageLogEvent.DEBUG);
                    }
                    catch (Exception product_data_read_error)
                    {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain product data from " + CONNECTOR_INTERNAL_NAME + " data source.", product_data_read_error.Message, MessageLogEvent.ERROR);
                        // A read failure leaves exportSuccess false, so any records already
                        // collected are discarded and this error is returned.
                        esDocumentResult.message = "An error occurred whilst trying to obtain product data from Attache. Either Attache's data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        esDocumentResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    //Close the connection:
                    conn.Close();
                }
                catch (Exception attache_datasource_close_error)
                {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to Attache datasource or close its connection.", attache_datasource_close_error.Message, MessageLogEvent.ERROR);
                    esDocumentResult.message = "The products could not be retrived from Attache due to Accounting connector application being unable to connect to Attache. Please review the credentials of Attache within the Accounting Connector application.";
                    esDocumentResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            else {
                // Reached when the "inventory" mapping is missing or its built query is empty; no
                // connection is opened.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                esDocumentResult.message = "The products could not be retrives from Attache due to the Product Export not being configured correctly. Please review the Accounting Connector application's Product export.";
                esDocumentResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            
            // Only a completed read replaces the error prepared earlier. It attaches the records,
            // the config list and a success status.
            if (exportSuccess)
            {
                //Set records and other values:
                esDocumentResult.dataRecords = esDRecordProductsList.ToArray();
                esDocumentResult.configs = configList;
                esDocumentResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                esDocumentResult.message = "Data successfully obtained.";
            }
            return esDocumentResult;
        }
    }
}
