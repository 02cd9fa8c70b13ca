/*
 * Writes one web sales order into the accounting database over ODBC as a single transaction: a
 * SalesOrder header, one SalesOrderAddress row, a SalesOrderLine per product line (plus one child
 * line per package component when the product is kitted), stock quantity updates with matching
 * Audit rows, optional Promotion_Activity rows and one line per surcharge. Before inserting
 * anything it reads the current maximum keys of those tables and hands out new IDs by incrementing
 * local counters, so every later insert depends on those reads. Each step runs only while the
 * shared successful flag is true and leaves a reason in errorMessage when it fails, and the run
 * ends in a commit or a rollback. The outcome is reported through the returned ESDocument and the
 * message log, since every exception is caught here.
 */
using System;
using System.Linq;
using System.Data.Odbc;
using System.Data.SqlClient;
using EcommerceStandardsDocuments;
using System.Windows.Forms;
using ConnectorLibrary;

namespace AdaptorMYOBRM12 {
    public partial class AdaptorMYOBRM12 : ConnectorLibrary.Adaptor {

        /// <summary>
        /// Entry point for pushing one web order into the accounting data source; the returned
        /// document's resultStatus and message tell the caller whether the order was committed,
        /// rolled back, failed while processing or could not reach the data source.
        /// </summary>
        public override ESDocument importOrderSale(ESDRecordOrderSale webDataOrder) {
            // Default response that is returned unchanged only if no later branch overwrites it;
            // each path through the try blocks below replaces both the status and the message.
            ESDocument esdResponse = new ESDocument(WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING, "Unable to insert order into " + CONNECTOR_EXTERNAL_NAME + ".");
            //Write Debug Debug message (message log event): attempting to insert into order into Accounting System, passing in the following data:
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to create order using " + CONNECTOR_INTERNAL_NAME + ".", "Order ID: " + webDataOrder.salesOrderNumber, MessageLogEvent.DEBUG);
            // Gate flag shared by every step below: each step first sets it to false and sets it
            // back to true only when its query returns a row or affects exactly one row, and the
            // next step checks it before running.
            bool successful = false;
            // Holds the reason for the last failed step; it is only written into the log when the
            // transaction is rolled back.
            string errorMessage = "";
            try {
                //Prepare variables before pushing values to MYOB
                string note = "WEB" + webDataOrder.salesOrderNumber + "-" + webDataOrder.purchaseOrderNumber;
                // Transaction type and status default to a normal sales order ("SO", status 0); a
                // quote payment method switches them further down.
                string transaction = "SO";
                int status = 0;
                // sentDate is taken as milliseconds since the Unix epoch in UTC, so it is added to
                // 1970-01-01 UTC and then moved into the machine's local time zone before
                // formatting.
                DateTime dtEPOCHTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                DateTime dtOrderTime = dtEPOCHTime.AddMilliseconds(webDataOrder.sentDate);
                dtOrderTime = dtOrderTime.ToLocalTime();
                // Day-first text form used for the order date, the address delivery date and the
                // promotion activity date; for example a sentDate of 0 on a machine at UTC+10
                // gives "01/01/1970 10:00:00".
                string orderDate = dtOrderTime.ToString("dd/MM/yyyy HH:mm:ss");
                // Sent as the staff_id of the sales order and as the first address column.
                string ourID = "0"; // should always be zero
                // When the adaptor property UseOrderProductItemIDForBarcode is exactly "Y", each
                // product line's productCode is later looked up as a stock barcode to find its
                // stock_id; any other value, or a missing property, keeps the keyProductID sent
                // with the order.
                bool useOrderProductItemIDForBarcode = false;

                //Check if Product Barcode retrieved from Order or Product ProductItemID field
                if (properties.getAdaptorProperty("UseOrderProductItemIDForBarcode") == "Y") {
                    useOrderProductItemIDForBarcode = true;
                }

                // Dropship orders replace the "WEB" reference with the sales order code followed
                // by "DS-" and the purchase order number, for example code "SO88" and PO "PO7"
                // give "SO88DS-PO7".
                if (webDataOrder.isDropship == "Y") {
                    note = webDataOrder.salesOrderCode + "DS" + "-" + webDataOrder.purchaseOrderNumber;
                }

                // A quote is written with transaction type "QU" and status 3 instead of a sales
                // order.
                if (webDataOrder.paymentMethod == ESDRecordOrderSale.PAYMENT_METHOD_QUOTE) {
                    transaction = "QU";
                    status = 3;
                }

                // Comments default to the customer's instructions; the branches below prefix
                // payment details for credit card, proprietary, direct deposit and quote payments,
                // and any other payment method keeps the plain instructions.
                string ourComments = webDataOrder.instructions;
                if (webDataOrder.paymentMethod == ESDRecordOrderSale.PAYMENT_METHOD_CREDIT) {
                    // For credit card orders the payment receipt is appended, for example
                    // instructions "Leave at door" and receipt "R123" give "Instruction: Leave at
                    // door; Credit Card, Receipt: R123".
                    ourComments = "Instruction: " + webDataOrder.instructions + "; Credit Card, Receipt: " + webDataOrder.paymentReceipt;
                }
                else if (webDataOrder.paymentMethod == ESDRecordOrderSale.PAYMENT_METHOD_PROPRIETARY) {
                    ourComments = "Instruction: " + webDataOrder.paymentProprietaryCode + " Payment. " + webDataOrder.instructions + ";";
                }
                else if (webDataOrder.paymentMethod == ESDRecordOrderSale.PAYMENT_METHOD_DIRECTDEPOSIT) {
                    ourComments = "Instruction: Direct Deposit Payment. " + webDataOrder.instructions + ";";
                }
                else if (webDataOrder.paymentMethod == ESDRecordOrderSale.PAYMENT_METHOD_QUOTE) {
                    ourComments = "Instruction: Web Quote. " + webDataOrder.instructions + ";";
                }

                // Inner try covers opening the connection; failures here are reported as a missing
                // data source connection, while failures after the connection is open are caught
                // by the nested handler further down.
                try {
                    //Query database to find max IDs and calulcate next available ID for\ each relevent data entity - Sales Orders, SOLs, SOAs, SO Payments
                    int soID = 0;
                    // Line and audit counters hold the current maximum and are incremented before
                    // each use, whereas the address, payment and activity counters already hold
                    // the next free value.
                    int solID = 0;
                    int soaID = 1;
                    int auditID = 0;
                    int paymentID = 1;
                    int activityID = 0;
                    // Connection string is built from the DataSourceName, DataSourceUser and
                    // DataSourcePass adaptor properties for an ODBC DSN.
                    string connectionString = "DSN=" + properties.getAdaptorProperty("DataSourceName") + ";UID=" + properties.getAdaptorProperty("DataSourceUser") + ";PWD=" + properties.getAdaptorProperty("DataSourcePass") + ";";
                    OdbcConnection dbconn = new OdbcConnection(connectionString);
                    // dbCMA is reused for each single statement in turn; dbCMW is kept for the
                    // whole run as the prepared SalesOrderLine insert shared by product, package
                    // and surcharge lines.
                    OdbcCommand dbCMA = null;
                    OdbcCommand dbCMW = null;
                    OdbcDataReader dbDR = null;
                    dbconn.Open();
                    // Every command below is attached to this transaction, so the ID reads and all
                    // inserts and stock updates either commit together or roll back together.
                    OdbcTransaction dbTransaction = dbconn.BeginTransaction();
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to obtain IDs of records used to create order.", "", MessageLogEvent.DEBUG);
                    //Find max sales order ID
                    try {
                        // Next sales order ID: the current maximum plus one, with an empty table
                        // or a maximum of 0 treated as 1, so an empty table yields 2 and a maximum
                        // of 57 yields 58.
                        dbCMA = new OdbcCommand("SELECT IIF(MAX(salesorder_id)=0 OR MAX(salesorder_id) IS NULL,1,MAX(salesorder_id))+1 FROM SalesOrder", dbconn, dbTransaction);
                        dbDR = dbCMA.ExecuteReader();
                        if (dbDR.Read()) {
                            soID = Convert.ToInt32(dbDR[0]);
                            // If the order's internalID is numerically larger than the computed
                            // ID, it is used instead, for example 120 beats 58 while 10 leaves 58
                            // in place.
                            if (Convert.ToInt32(webDataOrder.internalID) > soID) { soID = (Convert.ToInt32(webDataOrder.internalID)); }
                            successful = true;
                        }
                        else {
                            errorMessage = "Unable to obtain the next sales order ID for the order.";
                        }
                        dbDR.Close();

                        //Find max sales order line ID
                        if (successful) {
                            successful = false;
                            // Returns the current maximum line_id (or 1 when empty or 0) without
                            // adding one; solID is incremented before each line insert, so the
                            // first new line gets max+1, or 2 on an empty table.
                            dbCMA = new OdbcCommand("SELECT IIF(MAX(line_id)=0 OR MAX(line_id) IS NULL,1,MAX(line_id)) FROM SalesOrderLine", dbconn, dbTransaction);
                            dbDR = dbCMA.ExecuteReader();
                            if (dbDR.Read()) {

                                solID = Convert.ToInt32(dbDR[0]);
                                successful = true;
                            }
                            else {
                                errorMessage = "Unable to obtain the next sales order line ID for the order.";
                            }
                            dbDR.Close();
                        }

                        //Find max sales order address line ID
                        if (successful) {
                            successful = false;
                            // Unlike the line query this one adds one in SQL, so soaID is used
                            // as-is: a maximum of 9 gives 10, and an empty table gives 1.
                            dbCMA = new OdbcCommand("SELECT IIF(MAX(line_id)+1=0 OR MAX(line_id) IS NULL,1,MAX(line_id)+1) FROM SalesOrderAddress", dbconn, dbTransaction);
                            dbDR = dbCMA.ExecuteReader();
                            if (dbDR.Read()) {

                                soaID = Convert.ToInt32(dbDR[0]);
                                successful = true;
                            }
                            else {
                                errorMessage = "Unable to obtain the next sales order address ID for the order.";
                            }
                            dbDR.Close();
                        }

                        //Find max stock audit ID
                        if (successful) {
                            successful = false;
                            // Current maximum audit_id, or 1 when empty or 0; like solID it is
                            // incremented before each product line writes its audit row.
                            dbCMA = new OdbcCommand("SELECT IIF(MAX(audit_id)=0 OR MAX(audit_id) IS NULL,1,MAX(audit_id)) FROM Audit", dbconn, dbTransaction);
                            dbDR = dbCMA.ExecuteReader();
                            if (dbDR.Read()) {

                                auditID = Convert.ToInt32(dbDR[0]);
                                successful = true;
                            }
                            else {
                                errorMessage = "Unable to obtain the next audit ID for the order.";
                            }
                            dbDR.Close();
                        }

                        //Find max Payment  ID
                        if (successful) {
                            successful = false;
                            // Next payment_id is read the same way as the address ID; if the query
                            // returns no row the whole order fails at this point.
                            dbCMA = new OdbcCommand("SELECT IIF(MAX(payment_id)+1=0 OR MAX(payment_id)+1 IS NULL,1,MAX(payment_id)+1) FROM Payments", dbconn, dbTransaction);
                            dbDR = dbCMA.ExecuteReader();
                            if (dbDR.Read()) {

                                paymentID = Convert.ToInt32(dbDR[0]);
                                successful = true;
                            }
                            else {
                                errorMessage = "Unable to obtain the next payment ID for the order.";
                            }
                            dbDR.Close();
                        }//Find max AcitivtyID
                        if (successful) {
                            successful = false;
                            // activityID is the next free Promotion_Activity key; each product
                            // line derives its own activity key from it by adding the line's index
                            // in the order.
                            dbCMA = new OdbcCommand("SELECT IIF(MAX(activity_id)+1=0 OR MAX(activity_id)+1 IS NULL,1,MAX(activity_id)+1) FROM Promotion_Activity", dbconn, dbTransaction);
                            dbDR = dbCMA.ExecuteReader();
                            if (dbDR.Read()) {
                                activityID = Convert.ToInt32(dbDR[0]);
                                successful = true;
                            }
                            else {
                                errorMessage = "Unable to obtain the next promotion activity ID for the order.";
                            }
                            dbDR.Close();
                        }

                        //pushing values to MYOB
                        if (successful) {
                            // Header insert: sets successful only when exactly one SalesOrder row
                            // is written.
                            successful = false;
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to create Sales Order.", "", MessageLogEvent.DEBUG);
                            // The line insert is prepared once here and reused for every product,
                            // package component and surcharge line; its 17 placeholders are bound
                            // by position, so the order of Parameters.Add calls must follow the
                            // column list.
                            dbCMW = new OdbcCommand("INSERT INTO SalesOrderLine(line_id, salesorder_id, stock_id,sales_tax, sell_ex, sell_inc, print_ex, print_inc, rrp, quantity, package, status, orderline_id, unitof_measure, cost_ex, cost_inc, parentline_id) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)", dbconn, dbTransaction);
                            dbCMW.Prepare();
                            // ODBC binds "?" placeholders by position, so the parameter names
                            // added below are labels only and the eleven values must stay in the
                            // same order as the column list.
                            dbCMA = new OdbcCommand("INSERT INTO SalesOrder(salesorder_id, salesorder_date,staff_id,customer_id,transaction,subtotal,total_ex,total_inc,custom,comments,status) VALUES (?,?,?,?,?,?,?,?,?,?,?)", dbconn, dbTransaction);
                            dbCMA.Prepare();

                            dbCMA.Parameters.Add("?ID1", OdbcType.Int).Value = soID;
                            dbCMA.Parameters.Add("?ID2", OdbcType.VarChar).Value = orderDate;
                            dbCMA.Parameters.Add("?ID3", OdbcType.Int).Value = ourID;
                            // keyCustomerAccountID is written straight into customer_id, so it
                            // must already be the accounting system's customer key.
                            dbCMA.Parameters.Add("?ID4", OdbcType.Int).Value = webDataOrder.keyCustomerAccountID;
                            dbCMA.Parameters.Add("?ID5", OdbcType.VarChar).Value = transaction;
                            // subtotal is filled from the tax-inclusive total, total_ex from the
                            // tax-exclusive total and total_inc from the tax-inclusive total.
                            dbCMA.Parameters.Add("?ID6", OdbcType.Double).Value = webDataOrder.totalPriceIncTax;
                            dbCMA.Parameters.Add("?ID7", OdbcType.Double).Value = webDataOrder.totalPriceExTax;
                            dbCMA.Parameters.Add("?ID8", OdbcType.Double).Value = webDataOrder.totalPriceIncTax;
                            dbCMA.Parameters.Add("?ID9", OdbcType.VarChar, 20).Value = note;
                            dbCMA.Parameters.Add("?ID10", OdbcType.VarChar, 255).Value = ourComments;
                            dbCMA.Parameters.Add("?ID11", OdbcType.Int).Value = status;

                            // ExecuteNonQuery returns the number of affected rows; anything other
                            // than exactly one leaves successful false and stops every later step.
                            int ret = dbCMA.ExecuteNonQuery();
                            if (ret == 1) {
                                successful = true;
                            }
                            else {
                                errorMessage = "Inserting a new sales order did not return the correct number of records.";
                            }
                        }

                        //pushing values to MYOB
                        if (successful) {
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to create Sales Order Address.", "", MessageLogEvent.DEBUG);

                            // Extra column and placeholder text for the address insert; they stay
                            // empty unless the probe below succeeds.
                            string fAttention = "";
                            string vAttention = "";

                            try {
                                // Probe for the attention, companyname and comment columns: the
                                // query only needs to run without error, and if it throws (for
                                // example because the columns are absent) the catch leaves both
                                // strings empty and the insert uses the eleven base columns.
                                dbCMA = new OdbcCommand("SELECT attention, companyname, comment FROM SalesOrderAddress WHERE line_id = 0", dbconn, dbTransaction);
                                dbDR = dbCMA.ExecuteReader();
                                dbDR.Close();

                                fAttention = ",attention, companyname, comment";
                                vAttention = ",?,?,?";
                            }
                            catch (Exception exca) {

                            }

                            successful = false;
                            // Column list and placeholders are joined with the probe result,
                            // giving either 11 or 14 positional parameters.
                            dbCMA = new OdbcCommand("INSERT INTO SalesOrderAddress (line_id, salesorder_id, addr1, addr2, addr3, suburb, state, postcode, country, phone, delivery_date " + fAttention + ") VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?" + vAttention + ")", dbconn, dbTransaction);
                            dbCMA.Prepare();

                            dbCMA.Parameters.Add("?ID1", OdbcType.Int).Value = soaID;
                            dbCMA.Parameters.Add("?ID2", OdbcType.Int).Value = soID;
                            // Values are bound by position in column order: addr1 receives ourID,
                            // addr2 the delivery organisation name, addr3 the first delivery
                            // address line and suburb the second.
                            dbCMA.Parameters.Add("?ID3", OdbcType.VarChar, 40).Value = ourID;
                            dbCMA.Parameters.Add("?ID4", OdbcType.VarChar, 40).Value = webDataOrder.deliveryOrgName;
                            dbCMA.Parameters.Add("?ID5", OdbcType.VarChar, 40).Value = webDataOrder.deliveryAddress1;
                            dbCMA.Parameters.Add("?ID6", OdbcType.VarChar, 40).Value = webDataOrder.deliveryAddress2;
                            // The state column receives the third address line followed by the
                            // trimmed region name when one exists, for example "Sydney" and " NSW
                            // " give "Sydney NSW"; an empty region adds nothing.
                            dbCMA.Parameters.Add("?ID7", OdbcType.VarChar, 30).Value = webDataOrder.deliveryAddress3 + ((webDataOrder.deliveryRegionName.Trim().Length > 0) ? " " + webDataOrder.deliveryRegionName.Trim() : "");
                            dbCMA.Parameters.Add("?ID8", OdbcType.VarChar, 10).Value = webDataOrder.deliveryPostcode;
                            dbCMA.Parameters.Add("?ID9", OdbcType.VarChar, 20).Value = webDataOrder.deliveryCountryName;
                            dbCMA.Parameters.Add("?ID10", OdbcType.VarChar, 20).Value = webDataOrder.deliveryPhone;
                            dbCMA.Parameters.Add("?ID11", OdbcType.VarChar, 15).Value = orderDate;
                            // The three extra values are added only when the probe found the
                            // columns, keeping the parameter count equal to the placeholder count.
                            if (!(String.IsNullOrWhiteSpace(vAttention))) {
                                dbCMA.Parameters.Add("?ID12", OdbcType.VarChar).Value = webDataOrder.deliveryContact;
                                // Company name prefers the trimmed delivery organisation name and
                                // falls back to the customer organisation name when the delivery
                                // one is blank.
                                dbCMA.Parameters.Add("?ID13", OdbcType.VarChar).Value = webDataOrder.deliveryOrgName.Trim().Length > 0 ? webDataOrder.deliveryOrgName.Trim() : webDataOrder.customerOrgName;
                                dbCMA.Parameters.Add("?ID14", OdbcType.VarChar).Value = "";
                            }
                            int ret = dbCMA.ExecuteNonQuery();
                            if (ret == 1) {
                                successful = true;
                            }
                            else {
                                errorMessage = "Inserting a new sales order address did not return the correct number of records.";
                            }
                        }
                        //pushing values to MYOB
                        if (successful) {
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to create Sales Order Product Line Items.", "", MessageLogEvent.DEBUG);
                            //Prepare query for finding product in Stock
                            OdbcCommand dbCMAST = new OdbcCommand("SELECT stock_id FROM Stock WHERE Barcode=?", dbconn, dbTransaction);
                            dbCMAST.Prepare();

                            //Prepare query for Updating Stock Information on each successful line processed
                            OdbcCommand dbCMU = new OdbcCommand("UPDATE stock SET salesorder_qty= salesorder_qty + ?, quantity = quantity - ? WHERE stock_id = ?", dbconn, dbTransaction);
                            dbCMU.Prepare();

                            //Prepare query for creating new Audits when stock is updated
                            OdbcCommand dbAdt = new OdbcCommand("INSERT INTO Audit(audit_date, audit_id, source_id, tran_type, stock_id, movement, drawer) VALUES (?, ?, ?, ?, ?, ?, ?)", dbconn, dbTransaction);
                            dbAdt.Prepare();

                            //Prepare query for select products from Package
                            OdbcCommand dbxKitProduct = new OdbcCommand("SELECT TaxCodes.code, Stock.stock_id, Package.quantity, Package.sell_inc, Stock.Cost, TaxCodes.percentage, unitof_measure FROM ((Package INNER JOIN Stock ON Stock.stock_id = Package.stock_id) INNER JOIN TaxCodes ON Stock.sales_tax = TaxCodes.code) WHERE package_id=?", dbconn, dbTransaction);
                            dbxKitProduct.Prepare();

                            //Prepare query for insert promotion activity 
                            OdbcCommand dbdt = new OdbcCommand("INSERT INTO Promotion_Activity(activity_id, promotions_items_id, stock_id, type, type_id, typeline_id, activity_date, movement, sell_inc, sell_inc_gp, rrp, rrp_gp, price_type) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)", dbconn, dbTransaction);
                            dbdt.Prepare();

                            //Prepare query to find promotion item
                            OdbcCommand dbprom = new OdbcCommand("SELECT Promotions.pricing_type, Stock.sell*(1+(Taxcodes.Percentage/100)), Promotion_Items.items_id FROM (((Promotions INNER JOIN Promotion_Items ON Promotions.promotion_id = Promotion_Items.promotion_id) INNER JOIN Stock ON Stock.stock_id = Promotion_Items.stock_id) INNER JOIN TaxCodes ON Stock.sales_tax = TaxCodes.code) WHERE Promotions.promotion_id = ? AND Promotion_Items.stock_id = ?", dbconn, dbTransaction);
                            dbprom.Prepare();
                            // Each iteration sets successful afresh, and a false value at the end
                            // of a product line breaks out of the loop so the rollback below runs.
                            for (int i = 0; i < webDataOrder.lines.Count(); i++) {
                                
                                // Only lines whose type is "PRODUCT" in any letter case are
                                // written; other line types are skipped and leave successful
                                // unchanged, so an order without product lines still reaches the
                                // surcharge step.
                                if (webDataOrder.lines[i].lineType.ToUpper() == "PRODUCT") {
                                    successful = false;
                                    // solID and auditID advance before use, turning the stored
                                    // maxima into the keys for this line's SalesOrderLine and
                                    // Audit rows.
                                    solID++;
                                    auditID++;
                                    // Activity key for this line is activityID plus the line's
                                    // index, for example activityID 41 gives 41 for index 0 and 43
                                    // for index 2, with skipped non-product lines still using up
                                    // their index.
                                    int product = i + activityID;
                                    int packageType = 0;
                                    int barcodeStatus = 0;
                                    // Tax code comes from the line's first tax entry, or an empty
                                    // string when the line carries no taxes.
                                    string products_tax = webDataOrder.lines[i].taxes.Count > 0 ? webDataOrder.lines[i].taxes[0].taxcode : "";

                                    // When the barcode lookup finds a non-null stock_id, it
                                    // replaces the line's keyProductID for all later statements on
                                    // this line; when nothing matches, the original keyProductID
                                    // is kept.
                                    if (useOrderProductItemIDForBarcode == true) {
                                        dbCMAST.Parameters.Clear();
                                        dbCMAST.Parameters.Add("?ID1", OdbcType.VarChar).Value = webDataOrder.lines[i].productCode;
                                        dbDR = dbCMAST.ExecuteReader();
                                        if (dbDR.Read() == true) {
                                            if ((dbDR[0]) != DBNull.Value) {
                                                webDataOrder.lines[i].keyProductID = Convert.ToInt32(dbDR[0]).ToString();
                                            }
                                        }
                                        dbDR.Close();
                                    }

                                    // Unit name is mapped case-insensitively to the numeric unit
                                    // of measure written to unitof_measure.
                                    switch (webDataOrder.lines[i].unitName.ToUpper()) {
                                        case "EACH":
                                            packageType = 0;
                                            break;
                                        case "KILOGRAM":
                                            packageType = 1;
                                            break;
                                        case "GRAM":
                                            packageType = 2;
                                            break;
                                        case "POUND":
                                            packageType = 3;
                                            break;
                                        case "OUNCE":
                                            packageType = 4;
                                            break;
                                        case "LITRE":
                                            packageType = 5;
                                            break;
                                        case "MILLILITRE":
                                            packageType = 6;
                                            break;
                                        // Any unit name not listed keeps packageType at 0, the
                                        // same value as EACH.
                                        default:
                                            break;
                                    }

                                    // Kitted lines mark the parent line with -1 in the package
                                    // column, and a kit sold at a set price gets the tax code
                                    // "N/A" instead of its own tax code.
                                    if (webDataOrder.lines[i].isKitted == "Y") {
                                        barcodeStatus = -1;
                                        if (webDataOrder.lines[i].kittedProductSetPrice == "Y") {
                                            products_tax = "N/A";
                                        }
                                    }

                                    decimal productsOriginalPriceIncTax = 0;
                                    decimal productsCost = 0;
                                    decimal productsCostTax = 0;
                                    decimal productsCostPricIncTaxTotal = 0;
                                    // Implied tax percentage of the line, for example priceIncTax
                                    // 11 and priceExTax 10 give 11*100/10-100 = 10; a zero ex-tax
                                    // price gives 0 to avoid dividing by zero.
                                    decimal lineTax = webDataOrder.lines[i].priceExTax != 0 ? (((webDataOrder.lines[i].priceIncTax * 100) / (webDataOrder.lines[i].priceExTax)) - 100) : 0;
                                    if (webDataOrder.lines[i].isKitted == "Y") {
                                        // For a kit, the original tax-inclusive price is the
                                        // package's summed sell_inc times quantity; if no
                                        // component rows exist or the sum is null, successful
                                        // stays false and the order rolls back.
                                        OdbcCommand kKitTotalPrice = new OdbcCommand("SELECT SUM(sell_inc * quantity) FROM Package WHERE package_id=?", dbconn, dbTransaction);
                                        kKitTotalPrice.Parameters.Add("?ID1", OdbcType.VarChar).Value = webDataOrder.lines[i].keyProductID;
                                        dbDR = kKitTotalPrice.ExecuteReader();
                                        if (dbDR.Read()) {
                                            if (dbDR[0] != DBNull.Value) {
                                                productsOriginalPriceIncTax = Convert.ToDecimal(dbDR[0]);
                                                successful = true;
                                            }
                                        }
                                        dbDR.Close();


                                        if (successful) {
                                            successful = false;
                                            // Reads three kit totals: component cost times
                                            // quantity, that cost grossed up by the line's implied
                                            // tax percentage, and the plain sum of component
                                            // sell_inc, which later serves as the denominator for
                                            // splitting the kit price across components.
                                            OdbcCommand kKitTotalCost = new OdbcCommand("SELECT SUM(Stock.cost * Package.quantity), SUM(((Stock.cost * Package.quantity) * (?/100)) + (Stock.cost * Package.quantity)), SUM(Sell_inc) FROM (Package INNER JOIN Stock ON Package.stock_id = Stock.Stock_id) WHERE package_id=?", dbconn, dbTransaction);
                                            kKitTotalCost.Parameters.Add("?ID1", OdbcType.Double).Value = Convert.ToDouble(lineTax);
                                            kKitTotalCost.Parameters.Add("?ID2", OdbcType.VarChar).Value = webDataOrder.lines[i].keyProductID;
                                            dbDR = kKitTotalCost.ExecuteReader();
                                            if (dbDR.Read()) {
                                                // Only the cost total decides success; a null
                                                // grossed-up cost or sell total just leaves that
                                                // value at 0.
                                                if (dbDR[0] != DBNull.Value) {
                                                    productsCost = Convert.ToDecimal(dbDR[0]);
                                                    successful = true;
                                                }
                                                if (dbDR[1] != DBNull.Value) {
                                                    productsCostTax = Convert.ToDecimal(dbDR[1]);
                                                }
                                                if (dbDR[2] != DBNull.Value) {
                                                    productsCostPricIncTaxTotal = Convert.ToDecimal(dbDR[2]);
                                                }
                                            }

                                            dbDR.Close();
                                        }
                                    }
                                    else {
                                        // For a normal product the cost and the cost grossed up by
                                        // the line's implied tax percentage come from its stock
                                        // row, for example cost 20 at 10 percent gives 22.
                                        OdbcCommand stockCostCommand = new OdbcCommand("SELECT Stock.cost, (stock.cost * (?/100) + Stock.cost) FROM Stock WHERE stock_id=?", dbconn, dbTransaction);
                                        stockCostCommand.Parameters.Add("?ID1", OdbcType.Double).Value = Convert.ToDouble(lineTax);
                                        stockCostCommand.Parameters.Add("?ID2", OdbcType.VarChar).Value = webDataOrder.lines[i].keyProductID;
                                        dbDR = stockCostCommand.ExecuteReader();
                                        // If the stock row is not found, both costs stay 0 and
                                        // successful is not changed by this lookup.
                                        if (dbDR.Read()) {
                                            productsCost = Convert.ToDecimal(dbDR[0]);
                                            productsCostTax = Convert.ToDecimal(dbDR[1]);
                                        }
                                        dbDR.Close();
                                        // For normal products the rrp column receives the web
                                        // line's own tax-inclusive price, and successful is not
                                        // set here; the line insert below decides it.
                                        productsOriginalPriceIncTax = webDataOrder.lines[i].priceIncTax;
                                    }
                                    // Parameters are cleared each time because the prepared line
                                    // command is shared across lines.
                                    dbCMW.Parameters.Clear();
                                    dbCMW.Parameters.Add("?ID1", OdbcType.Int).Value = solID;
                                    dbCMW.Parameters.Add("?ID2", OdbcType.Int).Value = soID;
                                    // keyProductID is parsed as an integer here; a value that is
                                    // not a number throws and is reported by the processing-error
                                    // handler below.
                                    dbCMW.Parameters.Add("?ID3", OdbcType.Double).Value = Convert.ToInt32(webDataOrder.lines[i].keyProductID);
                                    dbCMW.Parameters.Add("?ID4", OdbcType.VarChar).Value = products_tax;
                                    // Sell and print prices both receive the web line's prices,
                                    // with the ex-tax value first and the inc-tax value second.
                                    dbCMW.Parameters.Add("?ID5", OdbcType.Numeric).Value = webDataOrder.lines[i].priceExTax;
                                    dbCMW.Parameters.Add("?ID6", OdbcType.Numeric).Value = webDataOrder.lines[i].priceIncTax;
                                    dbCMW.Parameters.Add("?ID7", OdbcType.Numeric).Value = webDataOrder.lines[i].priceExTax;
                                    dbCMW.Parameters.Add("?ID8", OdbcType.Numeric).Value = webDataOrder.lines[i].priceIncTax;
                                    dbCMW.Parameters.Add("?ID9", OdbcType.Numeric).Value = productsOriginalPriceIncTax;
                                    dbCMW.Parameters.Add("?ID10", OdbcType.Double).Value = Convert.ToDouble(webDataOrder.lines[i].quantity);
                                    // barcodeStatus fills the package column: -1 marks a kit
                                    // parent and 0 a plain product; the orderline_id and status
                                    // columns are fixed at 0.
                                    dbCMW.Parameters.Add("?ID11", OdbcType.Int).Value = barcodeStatus;
                                    dbCMW.Parameters.Add("?ID12", OdbcType.Int).Value = 0;
                                    dbCMW.Parameters.Add("?ID13", OdbcType.Int).Value = 0;
                                    dbCMW.Parameters.Add("?ID14", OdbcType.TinyInt).Value = packageType;
                                    dbCMW.Parameters.Add("?ID15", OdbcType.Numeric).Value = productsCost;
                                    dbCMW.Parameters.Add("?ID16", OdbcType.Numeric).Value = productsCostTax;
                                    // parentline_id is 0 for a top-level line; package component
                                    // lines below set it to the kit's line ID.
                                    dbCMW.Parameters.Add("?ID17", OdbcType.Int).Value = 0;
                                    //pushing values to MYOB
                                    int ret = dbCMW.ExecuteNonQuery();
                                    if (ret == 1) {
                                        successful = true;
                                    }
                                    else {
                                        errorMessage = "Inserting a new sales order line item did not return the correct number of records.";
                                    }

                                    // Stock update must touch exactly one Stock row, so a
                                    // keyProductID without a matching stock_id fails the order
                                    // here.
                                    if (successful) {
                                        successful = false;
                                        //update the stock levels (Stock)
                                        dbCMU.Parameters.Clear();
                                        dbCMU.Parameters.Add("?ID1", OdbcType.Double).Value = Convert.ToDouble(webDataOrder.lines[i].quantity);
                                        // A kit reserves its quantity in salesorder_qty but does
                                        // not reduce quantity on hand, since the second value is
                                        // 0.
                                        if (webDataOrder.lines[i].isKitted == "Y") {
                                            dbCMU.Parameters.Add("?ID2", OdbcType.Double).Value = 0;
                                        }
                                        else {
                                            dbCMU.Parameters.Add("?ID2", OdbcType.Double).Value = Convert.ToDouble(webDataOrder.lines[i].quantity);
                                        }
                                        dbCMU.Parameters.Add("?ID3", OdbcType.Double).Value = Convert.ToInt32(webDataOrder.lines[i].keyProductID);

                                        ret = dbCMU.ExecuteNonQuery();
                                        if (ret == 1) {
                                            successful = true;
                                        }
                                        else {
                                            errorMessage = "Updating the stock level of an item did not return the correct number of records.";
                                        }
                                    }

                                    if (successful) {
                                        successful = false;
                                        //add audit records (Stock)
                                        dbAdt.Parameters.Clear();
                                        // Audit values are bound by position, so the repeated
                                        // "?ID3" names do not matter; the order here must follow
                                        // audit_date, audit_id, source_id, tran_type, stock_id,
                                        // movement, drawer.
                                        dbAdt.Parameters.Add("?ID1", OdbcType.DateTime).Value = DateTime.Now;
                                        dbAdt.Parameters.Add("?ID3", OdbcType.Int).Value = auditID;
                                        dbAdt.Parameters.Add("?ID3", OdbcType.Int).Value = soID;
                                        dbAdt.Parameters.Add("?ID3", OdbcType.VarChar).Value = "TS";
                                        dbAdt.Parameters.Add("?ID3", OdbcType.Double).Value = Convert.ToInt32(webDataOrder.lines[i].keyProductID);
                                        // Movement is recorded as the negative line quantity, for
                                        // example 3 units gives -3.
                                        dbAdt.Parameters.Add("?ID3", OdbcType.Double).Value = Convert.ToDouble(0 - webDataOrder.lines[i].quantity);
                                        dbAdt.Parameters.Add("?ID3", OdbcType.VarChar).Value = "A";

                                        ret = dbAdt.ExecuteNonQuery();
                                        if (ret == 1) {
                                            successful = true;
                                        }
                                        else {
                                            errorMessage = "Inserting a new stock audit record did not return the correct number of records.";
                                        }
                                    }

                                    if (successful == true) {
                                        // Kit components are added only after the parent line,
                                        // stock update and audit row have all succeeded.
                                        if (webDataOrder.lines[i].isKitted == "Y") {
                                            successful = false;
                                            dbxKitProduct.Parameters.Clear();
                                            dbxKitProduct.Parameters.Add("?ID1", OdbcType.VarChar).Value = webDataOrder.lines[i].keyProductID;
                                            dbDR = dbxKitProduct.ExecuteReader();

                                            // Remembers the kit parent's line ID before solID is
                                            // advanced for each component, so every component
                                            // points back to it through parentline_id.
                                            int packageidentifer = solID;
                                            // Each component row sets successful to true after a
                                            // one-row insert; a kit whose package query returns no
                                            // rows leaves successful false, which ends the loop
                                            // and rolls the order back.
                                            while (dbDR.Read() == true) {
                                                string kTaxCode = dbDR[0].ToString();
                                                double kStockID = Convert.ToDouble(dbDR[1]);
                                                decimal kQty = Convert.ToDecimal(dbDR[2]);
                                                decimal kSellIncTax = Convert.ToDecimal(dbDR[3]);
                                                decimal kCost = Convert.ToDecimal(dbDR[4]);
                                                decimal kTax = Convert.ToDecimal(dbDR[5]);
                                                int kunitOfMeasre = Convert.ToInt32(dbDR[6]);

                                                // auditID also advances for each component, although
                                                // no audit row is written for components, so the
                                                // next product line's audit key skips those values.
                                                solID++;
                                                auditID++;
                                                #region product package
                                                dbCMW.Parameters.Clear();
                                                dbCMW.Parameters.Add("?ID1", OdbcType.Int).Value = solID;
                                                dbCMW.Parameters.Add("?ID2", OdbcType.Int).Value = soID;
                                                dbCMW.Parameters.Add("?ID3", OdbcType.Double).Value = kStockID;
                                                dbCMW.Parameters.Add("?ID4", OdbcType.VarChar).Value = kTaxCode;
                                                // Each component's unit price is the kit line's
                                                // price scaled by the component's share of the
                                                // summed sell_inc and divided by its quantity per
                                                // kit, for example kit ex-tax 30, component sell_inc
                                                // 5 out of 15 and 2 per kit give 30*(5/15)/2 = 5.
                                                dbCMW.Parameters.Add("?ID5", OdbcType.Numeric).Value = (webDataOrder.lines[i].priceExTax * (kSellIncTax / productsCostPricIncTaxTotal)) / kQty;
                                                dbCMW.Parameters.Add("?ID6", OdbcType.Numeric).Value = (webDataOrder.lines[i].priceIncTax * (kSellIncTax / productsCostPricIncTaxTotal)) / kQty;
                                                dbCMW.Parameters.Add("?ID7", OdbcType.Numeric).Value = (webDataOrder.lines[i].priceExTax * (kSellIncTax / productsCostPricIncTaxTotal)) / kQty;
                                                dbCMW.Parameters.Add("?ID8", OdbcType.Numeric).Value = (webDataOrder.lines[i].priceIncTax * (kSellIncTax / productsCostPricIncTaxTotal)) / kQty;
                                                dbCMW.Parameters.Add("?ID9", OdbcType.Numeric).Value = kSellIncTax;
                                                // Component quantity is its quantity per kit times
                                                // the number of kits ordered, for example 2 per kit
                                                // and 3 kits give 6.
                                                dbCMW.Parameters.Add("?ID10", OdbcType.Double).Value = Convert.ToDouble(kQty * webDataOrder.lines[i].quantity);
                                                dbCMW.Parameters.Add("?ID11", OdbcType.Int).Value = 0;
                                                dbCMW.Parameters.Add("?ID12", OdbcType.Int).Value = 0;
                                                dbCMW.Parameters.Add("?ID13", OdbcType.Int).Value = 0;
                                                dbCMW.Parameters.Add("?ID14", OdbcType.TinyInt).Value = kunitOfMeasre;
                                                dbCMW.Parameters.Add("?ID15", OdbcType.Numeric).Value = kCost;
                                                // Component tax-inclusive cost is its cost grossed
                                                // up by its own tax percentage, for example cost 4
                                                // at 10 percent gives 4.4.
                                                dbCMW.Parameters.Add("?ID16", OdbcType.Numeric).Value = kCost * (kTax / 100) + kCost;
                                                // parentline_id links each component to the kit
                                                // parent line captured before the loop.
                                                dbCMW.Parameters.Add("?ID17", OdbcType.Int).Value = packageidentifer;
                                                //pushing values to MYOB
                                                ret = dbCMW.ExecuteNonQuery();
                                                if (ret == 1) {
                                                    successful = true;
                                                }
                                                else {
                                                    errorMessage = "Inserting a package line item did not return the correct number of records.";
                                                }
                                                #endregion
                                            }
                                            dbDR.Close();
                                        }
                                    }

                                    if (successful == true) {
                                        // A promotion activity row is written only for lines
                                        // priced from a promotion; when the promotion query finds
                                        // no matching row, nothing is written and successful stays
                                        // true.
                                        if (webDataOrder.lines[i].priceReferenceType == ESDRecordPrice.PRICE_PROMOTION) {
                                            dbprom.Parameters.Clear();
                                            dbprom.Parameters.Add("?ID1", OdbcType.Double).Value = webDataOrder.lines[i].priceReferenceCode;
                                            dbprom.Parameters.Add("?ID2", OdbcType.Double).Value = webDataOrder.lines[i].keyProductID;

                                            dbDR = dbprom.ExecuteReader();
                                            if (dbDR.Read() == true) {
                                                successful = false;
                                                int promotionID = Convert.ToInt32(dbDR[2]);
                                                decimal priceIncTax = Convert.ToDecimal(dbDR[1]);
                                                string priceType = dbDR[0].ToString();

                                                dbdt.Parameters.Clear();
                                                // The activity key derived from activityID and the
                                                // line index is used here, so two product lines
                                                // cannot share a key within one order.
                                                dbdt.Parameters.Add("?ID1", OdbcType.Int).Value = product;
                                                dbdt.Parameters.Add("?ID2", OdbcType.Int).Value = promotionID;
                                                dbdt.Parameters.Add("?ID3", OdbcType.Double).Value = webDataOrder.lines[i].keyProductID;
                                                dbdt.Parameters.Add("?ID4", OdbcType.VarChar, 2).Value = "SO";
                                                dbdt.Parameters.Add("?ID5", OdbcType.Int).Value = soID;
                                                // typeline_id receives the current solID, which for
                                                // a kit is its last component's line ID rather than
                                                // the parent's.
                                                dbdt.Parameters.Add("?ID6", OdbcType.Int).Value = solID;
                                                dbdt.Parameters.Add("?ID7", OdbcType.DateTime).Value = orderDate;
                                                dbdt.Parameters.Add("?ID8", OdbcType.Double).Value = Convert.ToDouble(webDataOrder.lines[i].quantity);
                                                dbdt.Parameters.Add("?ID9", OdbcType.Numeric).Value = webDataOrder.lines[i].priceIncTax;
                                                // Ex-tax figures are derived by dividing the
                                                // tax-inclusive price by one plus the line's implied
                                                // tax rate, for example 11 at 10 percent gives 10.
                                                dbdt.Parameters.Add("?ID10", OdbcType.Numeric).Value = webDataOrder.lines[i].priceIncTax / (1 + (lineTax / 100));
                                                // rrp is the stock item's tax-inclusive sell price
                                                // read by the promotion query, not the web price.
                                                dbdt.Parameters.Add("?ID11", OdbcType.Numeric).Value = priceIncTax;
                                                dbdt.Parameters.Add("?ID12", OdbcType.Numeric).Value = priceIncTax / (1 + (lineTax / 100));
                                                dbdt.Parameters.Add("?ID13", OdbcType.TinyInt).Value = priceType;
                                                ret = dbdt.ExecuteNonQuery();
                                                if (ret == 1) {
                                                    successful = true;
                                                }
                                                else {
                                                    errorMessage = "Inserting a new promotional activity record did not return the correct number of records.";
                                                }
                                            }
                                            dbDR.Close();
                                        }
                                    }


                                    // Any failed step on this product line ends the loop with
                                    // successful false, which skips the surcharge step and leads
                                    // to the rollback.
                                    if (successful == false) {
                                        //something failed... break; this will ensure that the rollback will take place...
                                        break;
                                    }
                                }
                            }
                        }

                        //pushing values to MYOB
                        if (successful == true) {
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to create Sales Order Surcharge Line Items.", "", MessageLogEvent.DEBUG);
                            // Surcharges are matched to stock items by barcode, returning the
                            // stock_id, tax code and unit of measure to use on the line.
                            OdbcCommand dbSrc = new OdbcCommand("SELECT Stock_id, Code, unitof_measure FROM (Stock INNER JOIN TaxCodes ON Stock.sales_tax = TaxCodes.code) WHERE barcode=?", dbconn, dbTransaction);
                            dbSrc.Prepare();

                            // Each surcharge becomes one SalesOrderLine; an order with no
                            // surcharges leaves successful as it was after the product lines.
                            for (int i = 0; i < webDataOrder.surcharges.Count(); i++) {
                                successful = false;
                                dbSrc.Parameters.Clear();
                                // The surcharge code is sent as a barcode parameter limited to 15
                                // characters.
                                dbSrc.Parameters.Add("?ID1", OdbcType.VarChar, 15).Value = webDataOrder.surcharges[i].surchargeCode;

                                dbDR = dbSrc.ExecuteReader();
                                // When no stock item has the surcharge code as its barcode, the
                                // order fails with a message naming that barcode, and the loop
                                // stops.
                                if (dbDR.Read() == true) {
                                    int surcharge_id = Convert.ToInt32(dbDR[0]);
                                    string surcharge_tax_code = dbDR[1].ToString();
                                    int unitOfMeasure = Convert.ToInt32(dbDR[2]);
                                    // Surcharge lines take the next line IDs after all product and
                                    // package lines, but no stock update, audit or promotion rows
                                    // are written for them.
                                    solID++;

                                    dbCMW.Parameters.Clear();
                                    dbCMW.Parameters.Add("?ID1", OdbcType.Int).Value = solID;
                                    dbCMW.Parameters.Add("?ID2", OdbcType.Int).Value = soID;
                                    dbCMW.Parameters.Add("?ID3", OdbcType.Double).Value = surcharge_id;
                                    dbCMW.Parameters.Add("?ID4", OdbcType.VarChar).Value = surcharge_tax_code;
                                    // Surcharge prices are rounded to four decimal places and
                                    // reused for the sell, print, rrp and cost columns.
                                    dbCMW.Parameters.Add("?ID5", OdbcType.Numeric).Value = Math.Round(webDataOrder.surcharges[i].priceExTax, 4);
                                    dbCMW.Parameters.Add("?ID6", OdbcType.Numeric).Value = Math.Round(webDataOrder.surcharges[i].priceIncTax, 4);
                                    dbCMW.Parameters.Add("?ID7", OdbcType.Numeric).Value = Math.Round(webDataOrder.surcharges[i].priceExTax, 4);
                                    dbCMW.Parameters.Add("?ID8", OdbcType.Numeric).Value = Math.Round(webDataOrder.surcharges[i].priceIncTax, 4);
                                    dbCMW.Parameters.Add("?ID9", OdbcType.Numeric).Value = Math.Round(webDataOrder.surcharges[i].priceIncTax, 4);
                                    // Quantity is fixed at 1 and parentline_id at 0 for every
                                    // surcharge line.
                                    dbCMW.Parameters.Add("?ID10", OdbcType.Double).Value = 1;
                                    dbCMW.Parameters.Add("?ID11", OdbcType.Int).Value = 0;
                                    dbCMW.Parameters.Add("?ID12", OdbcType.Int).Value = 0;
                                    dbCMW.Parameters.Add("?ID13", OdbcType.Int).Value = 0;
                                    dbCMW.Parameters.Add("?ID14", OdbcType.TinyInt).Value = unitOfMeasure;
                                    dbCMW.Parameters.Add("?ID15", OdbcType.Numeric).Value = Math.Round(webDataOrder.surcharges[i].priceExTax, 4);
                                    dbCMW.Parameters.Add("?ID16", OdbcType.Numeric).Value = Math.Round(webDataOrder.surcharges[i].priceIncTax, 4);
                                    dbCMW.Parameters.Add("?ID17", OdbcType.Int).Value = 0;
                                    //pushing values to MYOB
                                    int ret = dbCMW.ExecuteNonQuery();
                                    if (ret == 1) {
                                        successful = true;
                                    }
                                    else {
                                        errorMessage = "Inserting a new surcharge line item did not return the correct number of records.";
                                    }
                                }
                                else {
                                    errorMessage = "Ensure a stock item with the barcode " + webDataOrder.surcharges[i].surchargeCode + " Exists in " + CONNECTOR_EXTERNAL_NAME + ".";
                                    //Write Log Event of Error trying to retrieve matching Product.
                                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to insert the sales order Order ID:" + webDataOrder.salesOrderNumber + " into " + CONNECTOR_EXTERNAL_NAME + " since a stock item cannot be found for the surcharge ID:" + webDataOrder.surcharges[i].surchargeCode + ".", "Ensure a stock item with the barcode " + webDataOrder.surcharges[i].surchargeCode + " Exists in " + CONNECTOR_EXTERNAL_NAME + ".", MessageLogEvent.ERROR);
                                    successful = false;
                                }
                                dbDR.Close();
                                // Stops at the first surcharge that cannot be found or inserted,
                                // leaving successful false for the rollback.
                                if (successful == false) {
                                    break;
                                }
                            }
                        }
                        // Commit happens only if every step and loop finished with successful
                        // true; otherwise all inserts and stock changes made in this transaction
                        // are rolled back.
                        if (successful == true) {
                            dbTransaction.Commit();
                            esdResponse.message = "An order has been successfully been inserted into " + CONNECTOR_EXTERNAL_NAME + ".";
                            esdResponse.resultStatus = WebResultConstants.RESULT_SUCCESS;
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Sales Order successfully inserted into " + CONNECTOR_INTERNAL_NAME + ".", "Order ID: " + webDataOrder.salesOrderNumber, MessageLogEvent.INFO);
                        }
                        else {
                            // The rollback log entry carries errorMessage, which names the last
                            // step that failed.
                            dbTransaction.Rollback();
                            esdResponse.message = "Error(s) have occurred which caused the order to not allowed to be created in " + CONNECTOR_EXTERNAL_NAME + ". Order ID:" + webDataOrder.salesOrderNumber;
                            esdResponse.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error(s) have occurred which caused the order to not allowed to be created in " + CONNECTOR_EXTERNAL_NAME + ". Order ID:" + webDataOrder.salesOrderNumber, "The order transaction was rolled back. Error Message: " + errorMessage, MessageLogEvent.ERROR);
                        }
                    }
                    catch (Exception ex) {
                        // Any exception after the connection opened, such as a non-numeric ID or a
                        // database error, is reported as a connector processing error with the
                        // exception text.
                        esdResponse.message = "An error occurred whilst trying to insert an order into " + CONNECTOR_EXTERNAL_NAME + ". Technical Details: " + ex.Message;
                        esdResponse.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error occurred whilst trying to insert an order into " + CONNECTOR_EXTERNAL_NAME + ", order ID: " + webDataOrder.salesOrderNumber, ex.Message, MessageLogEvent.ERROR);
                    }
                    // Connection is closed after either the commit, rollback or caught exception;
                    // an error while closing is reported by the connection handler below.
                    dbconn.Close();
                }
                catch (Exception ex) {
                    //Unable to connect to datasource
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_INTERNAL_NAME + " datasource or close its connection when creating an order. for order ID: " + webDataOrder.salesOrderNumber, ex.Message, MessageLogEvent.ERROR);
                    // Reported as a missing data source connection so the caller can tell
                    // credential or DSN problems apart from order processing failures.
                    esdResponse.message = "An order could not be inserted into " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials within the Accounting Connector application.";
                    esdResponse.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            catch (Exception ex) {
                // Outermost handler covers failures while preparing the values, for example
                // reading the adaptor properties or a null field used in the date or comment
                // handling.
                esdResponse.message = "An error occurred whilst trying to create the " + CONNECTOR_EXTERNAL_NAME + " order. Technical Details: " + ex.Message;
                esdResponse.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error occurred whilst trying to create the order using " + CONNECTOR_INTERNAL_NAME + " for order ID: " + webDataOrder.salesOrderNumber, ex.Message, MessageLogEvent.ERROR);
            }

            // Every path ends here with a status and message describing the result instead of
            // throwing to the caller.
            return esdResponse;
        }
    }
}
