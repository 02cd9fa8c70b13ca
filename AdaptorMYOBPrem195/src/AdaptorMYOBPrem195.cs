/*
 * Imports a web sales order into an accounting database over ODBC, writing one row per order line
 * into an item-sales import table and, when a card or proprietary payment was taken, one row into
 * a receive-payments import table. importOrderSale reads its settings from the properties field,
 * which must be assigned before the call. It derives header values such as invoice number, comment
 * text, freight totals and delivery address, then fills a shared string array whose header slots
 * stay fixed while the line slots are overwritten for each order line. All line inserts share one
 * transaction that commits only if every insert reports a row, and the payment row goes in a
 * second transaction afterwards. Outcomes are reported through the status and message of the
 * returned ESDocument.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using EcommerceStandardsDocuments;
using ConnectorLibrary;

namespace AdaptorMYOBPrem195
{
    public partial class AdaptorMYOBPrem195 : Adaptor
    {
        /// <summary>
        /// The internal name is the log source and appears in log text, while the external name is
        /// what callers see in the returned result messages.
        /// </summary>
        private readonly String CONNECTOR_INTERNAL_NAME = "MYOBPrem195 Connector";
        private readonly String CONNECTOR_EXTERNAL_NAME = "MYOB Premier";

        public const String KEY_SELL_UNIT_ID_EACH = "1";
        public const String KEY_SELL_UNIT_ID_PACK = "2";

        /// <summary>
        /// Compared against the SalesOrderCustomerIDField property; only the org-name value changes
        /// the lookup column, and any other value keeps the account ID default.
        /// </summary>
        public const String SALES_ORDER_CUSTOMER_ID_FIELD_KEY_CUSTOMER_ACCOUNT_ID = "keyCustomerAccountID";
        public const String SALES_ORDER_CUSTOMER_ID_FIELD_CUSTOMER_ORG_NAME = "customerOrgName";

        /// <summary>
        /// Every setting in importOrderSale is read through getAdaptorProperty on this object, so
        /// it must be assigned before any import is attempted.
        /// </summary>
        public AdaptorPropertiesMYOBPrem195 properties = null;

        private Dictionary<String, AdaptorDataMapping> adaptorDataMappingList = null;

        /// <summary>
        /// Stores the identifiers in fields inherited from Adaptor; properties are not loaded here.
        /// </summary>
        public AdaptorMYOBPrem195(int connectorAdaptorID, String connectorKey)
        {
            this.connectorAdaptorID = connectorAdaptorID;
            this.connectorKey = connectorKey;
        }

        public override ESDocument importOrderSale(ESDRecordOrderSale webDataOrder)
        {
            // Starting result; each later branch overwrites the status and message with a more
            // specific outcome.
            ESDocument importResult = new ESDocument(WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING, "Unable to insert order into " + CONNECTOR_EXTERNAL_NAME + ".");

            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to create order using " + CONNECTOR_INTERNAL_NAME + ".", "Order ID: " + webDataOrder.salesOrderNumber, MessageLogEvent.DEBUG);

            // True only once every order line has been inserted; it decides between commit and
            // rollback and whether the payment row is attempted.
            bool result = false;

            // These flags shape the column list, the placeholder list and the size of the values
            // array, so they must be settled before the query text is built.
            bool includeWebDescription = false;
            bool setPricingLevel = false;
            // Declared outside the try blocks so the transaction catch can include the last SQL
            // text built in its error message.
            String query = "";

            try
            {
                String customerOrganisationName = webDataOrder.customerOrgName;
                // For example, salesOrderCode "SO12" and purchase order "PO7" give "SO12-PO7", and
                // a dropship order gives "SO12DS-PO7" instead.
                String invoiceNumber = webDataOrder.salesOrderCode + "-" + webDataOrder.purchaseOrderNumber;
                String salesRepCode = "0";
                String salesRepFirstName = "";
                // The rep last name defaults to the full rep name even when no rep code is sent;
                // it is only split when the rep is an individual with a multi-word name.
                String salesRepLastName = webDataOrder.salesRepName;
                String salesRepNamePrefix = "";
                String salesRepCommentAppend = "";
                // Always replaced by the order territory or the OrderWarehouseLocation property
                // further down; a line with its own location code overrides either.
                String warehouseLocation = "Location1";
                String webDescriptionField = "";
                String webDescriptionFieldValue = "";

                // The Location column and its placeholder are included by default, and both
                // fragments end in a comma so they can be spliced into the column and value lists.
                bool setWarehouseLocation = true;
                String setWarehouseLocationField = "Location,";
                String setWarehouseLocationFieldParam = "?,";
                // Sent in the Inclusive column; OrdersDisplayTaxInclusive set to "N" blanks it,
                // and any other value keeps "1".
                String inclusiveSet = "1";

                //Read In Order import properties
                String orderDescriptionPrefix = properties.getAdaptorProperty("OrderDescriptionPrefix");
                String webOrderSalesRepNamePrefix = properties.getAdaptorProperty("SalesOrderSalesRepPrefix");
                String webOrderSalesRepShowEnabled = properties.getAdaptorProperty("SalesOrderSalesRepCommentShow");
                String webOrderECommerceUserNamePrefix = properties.getAdaptorProperty("SalesOrderEcommerceUserPrefix");
                String webOrderECommerceUserNameShowEnabled = properties.getAdaptorProperty("SalesOrderEcommerceUserCommentShow");
                String webOrderImportStatusType = properties.getAdaptorProperty("SalesOrderImportSaleStatus");
                String orderLineTextProductCode = properties.getAdaptorProperty("OrderLineTextProductCode");
                String customerIDField = properties.getAdaptorProperty("SalesOrderCustomerIDField");

                // Adds a Description column at the end of the column list; its value goes in slot
                // 37, so the values array grows to 38 slots.
                if (properties.getAdaptorProperty("UseWebProductDesc") == "Y")
                {
                    includeWebDescription = true;
                    webDescriptionField = ",Description";
                    webDescriptionFieldValue = ",?";
                }
                
                // Any value other than "Y", including a missing one, drops the Location column,
                // and slot 23 is then left out of the parameters.
                if (properties.getAdaptorProperty("SalesOrderSetLocation") != "Y")
                {
                    setWarehouseLocation = false;
                    setWarehouseLocationField = "";
                    setWarehouseLocationFieldParam = "";
                }

                // With multiple warehouses the order's account territory becomes the default line
                // location; otherwise a single configured location is used.
                if (properties.getAdaptorProperty("MultiWareHouseOn") == "Y")
                {
                    warehouseLocation = webDataOrder.accountTerritory;
                }
                else
                {
                    warehouseLocation = properties.getAdaptorProperty("OrderWarehouseLocation");
                }

                if (properties.getAdaptorProperty("OrdersDisplayTaxInclusive") == "N")
                {
                    inclusiveSet = "";
                }

                // A non-blank delivery contact replaces the organisation name in the first address
                // line (slot 2).
                if (!string.IsNullOrWhiteSpace(webDataOrder.deliveryContact))
                {
                    customerOrganisationName = webDataOrder.deliveryContact;
                }

                if (webDataOrder.isDropship == "Y")
                {
                    invoiceNumber = webDataOrder.salesOrderCode + "DS-" + webDataOrder.purchaseOrderNumber;
                }

                // Quotes always import with sale status "Q", overriding the configured status.
                if (webDataOrder.paymentMethod == ESDRecordOrderSale.PAYMENT_METHOD_QUOTE)
                {
                    webOrderImportStatusType = "Q";
                }

                // Rep details are shown unless the property is exactly "N". For an individual rep
                // named "A B C", the first name becomes "A" and the last name "C", and the middle
                // part is dropped.
                if (!string.IsNullOrWhiteSpace(webDataOrder.salesRepCode) && webOrderSalesRepShowEnabled != "N")
                {
                    salesRepCode = webDataOrder.salesRepCode;
                    if (webDataOrder.salesRepIndividual == "Y" && webDataOrder.salesRepName.Split(' ').Length > 1)
                    {
                        salesRepFirstName = webDataOrder.salesRepName.Split(' ')[0];
                        salesRepLastName = webDataOrder.salesRepName.Split(' ')[webDataOrder.salesRepName.Split(' ').Length - 1];
                    }

                    // The comment then reads the configured prefix, the rep last name and a
                    // trailing space.
                    salesRepCommentAppend = webOrderSalesRepNamePrefix + salesRepLastName + " ";
                }

                // The e-commerce user is only added to the comment when the property is exactly
                // "Y".
                if (!string.IsNullOrWhiteSpace(webDataOrder.eCommerceUserName) && webOrderECommerceUserNameShowEnabled == "Y")
                {
                    salesRepNamePrefix = webOrderECommerceUserNamePrefix + webDataOrder.eCommerceUserName.Trim() + " ";
                }


                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Setting payment method for " + CONNECTOR_INTERNAL_NAME + " order.", "Order ID: " + webDataOrder.salesOrderNumber, MessageLogEvent.DEBUG);

                String orderPaymentMethodCode = "";
                double paymentAmount = 0;
                String comment = "";
                // Only credit and proprietary payments set paymentAmount, and a positive amount
                // later triggers the payment row. Account orders add nothing, direct deposit and
                // quote orders only add comment text, and any other method returns invalid-data
                // before a connection is opened.
                if (webDataOrder.paymentMethod == ESDRecordOrderSale.PAYMENT_METHOD_CREDIT)
                {
                    orderPaymentMethodCode = "Web Credit";
                    paymentAmount = Convert.ToDouble(webDataOrder.paymentAmount);
                    comment = "Credit Card payment. ";
                }
                else if (webDataOrder.paymentMethod == ESDRecordOrderSale.PAYMENT_METHOD_PROPRIETARY)
                {
                    // A proprietary code "PayX" gives payment method "Web PayX" and comment "PayX
                    // payment. ".
                    orderPaymentMethodCode = "Web " + webDataOrder.paymentProprietaryCode;
                    paymentAmount = Convert.ToDouble(webDataOrder.paymentAmount);
                    comment = webDataOrder.paymentProprietaryCode + " payment. ";
                }
                else if (webDataOrder.paymentMethod == ESDRecordOrderSale.PAYMENT_METHOD_ACCOUNT)
                {   // no action required for accounts.
                }
                else if (webDataOrder.paymentMethod == ESDRecordOrderSale.PAYMENT_METHOD_DIRECTDEPOSIT)
                {
                    comment = "Direct Deposit payment. ";
                }
                else if (webDataOrder.paymentMethod == ESDRecordOrderSale.PAYMENT_METHOD_QUOTE)
                {
                    comment = "Web quote. ";
                }
                else
                {
                    importResult.message = "The web order cannot be imported since it does not contain a valid payment method. The payment method given was: " + webDataOrder.paymentMethod + ". The payment method must be " + ESDRecordOrderSale.PAYMENT_METHOD_CREDIT + ", " + ESDRecordOrderSale.PAYMENT_METHOD_PROPRIETARY + ", " + ESDRecordOrderSale.PAYMENT_METHOD_ACCOUNT + ", " + ESDRecordOrderSale.PAYMENT_METHOD_DIRECTDEPOSIT + " or " + ESDRecordOrderSale.PAYMENT_METHOD_QUOTE + ". Please update the payment method of the order before trying to import it again.";
                    importResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                    return importResult;
                }

                String paymentTerms = "";
                // Adds five payment-terms columns. Slots 16 to 20 are filled only under the same
                // setting, and the parameter loop skips them otherwise.
                if (properties.getAdaptorProperty("SetPaymentTerms") == "Y")
                {
                    paymentTerms = "PaymentIsDue,DiscountDays,BalanceDueDays,PercentDiscount,PercentMonthlyCharge,";
                }

                //Calculate Freight totals
                decimal surFreightExTax = 0;
                decimal surFreightIncTax = 0;
                decimal surFreightTax = 0;
                String surFreightCode = "GST";
                for (int surs = 0; surs < webDataOrder.surcharges.Count; surs++)
                {
                    if (webDataOrder.surcharges[surs].surchargeCode.Trim() == "WEB_FREIGHT")
                    {
                        surFreightExTax = surFreightExTax + webDataOrder.surcharges[surs].priceExTax;
                        surFreightIncTax = surFreightIncTax + webDataOrder.surcharges[surs].priceIncTax;
                        surFreightTax = surFreightTax + webDataOrder.surcharges[surs].priceTax;
                        if (webDataOrder.surcharges[surs].taxes != null && webDataOrder.surcharges[surs].taxes.Count > 0 && !String.IsNullOrWhiteSpace(webDataOrder.surcharges[surs].taxes[0].taxcode))
                        {
                            surFreightCode = webDataOrder.surcharges[surs].taxes[0].taxcode;
                        }
                    }
                }

                // get the sent order date
                DateTime orderDateTime = DateTime.Now;
                try
                {
                    System.DateTime sentDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    orderDateTime = sentDate.AddMilliseconds(webDataOrder.sentDate).ToLocalTime();
                }
                catch (Exception) { /* sentDate not set use system time instead */ }

                // Setup Delivery Address for invoice insert, combine the Org Name and Address fields if entered for full delivery address
                String deliveryStreetAddressX = "";
                // Both parts present gives "OrgName Address1", otherwise whichever is non-blank. A
                // null field makes Trim throw, which the outermost catch reports as a processing
                // error.
                if (webDataOrder.deliveryOrgName.Trim().Length > 0 && webDataOrder.deliveryAddress1.Trim().Length > 0)
                {
                    deliveryStreetAddressX = webDataOrder.deliveryOrgName.Trim() + " " + webDataOrder.deliveryAddress1.Trim();
                }
                else if (webDataOrder.deliveryOrgName.Trim().Length > 0)
                {
                    deliveryStreetAddressX = webDataOrder.deliveryOrgName.Trim();
                }
                else if (webDataOrder.deliveryAddress1.Trim().Length > 0)
                {
                    deliveryStreetAddressX = webDataOrder.deliveryAddress1.Trim();
                }

                // check if region is sent and place it before the postcode if there
                String regionName = "";
                // With address2 "Unit 1", an empty address3, region "NSW" and postcode "2000",
                // slot 4 becomes "Unit 1  NSW 2000"; the parameter loop trims only the ends.
                if (webDataOrder.deliveryRegionName.Trim().Length > 0)
                {
                    regionName = webDataOrder.deliveryRegionName.Trim() + " ";
                }

                String customerIDFieldName;
                String customerIDFieldValue;
                // By default the customer is matched on RecordID using keyCustomerAccountID; the
                // org-name setting switches to CoLastName with the organisation name.
                customerIDFieldName = "RecordID";  // default customerAccount ID field
                customerIDFieldValue = webDataOrder.keyCustomerAccountID;
                if (customerIDField == SALES_ORDER_CUSTOMER_ID_FIELD_CUSTOMER_ORG_NAME)  // organisation name ID field
                {
                    customerIDFieldName = "CoLastName";
                    customerIDFieldValue = webDataOrder.customerOrgName;
                }

                // The optional fragments carry their own trailing commas, so omitting them leaves
                // a valid list. Column order must match the slot indexes used below (0 customer ID
                // through 36 freight tax amount, then 37 description).
                String itemSalesQuery = "INSERT INTO IMPORT_ITEM_SALES (" + customerIDFieldName + ",FirstName,AddressLine1,AddressLine2,AddressLine3,AddressLine4,Inclusive,InvoiceNumber,SaleDate,CustomersNumber,ShipVia,Comment,Memo,SalespersonLastName,SalespersonFirstName,SaleStatus," + paymentTerms + "Category,DeliveryStatus," + setWarehouseLocationField + "ItemNumber,Quantity,ExTaxPrice,IncTaxPrice,ExTaxTotal,IncTaxTotal,TaxCode,GSTAmount,Discount,FreightExTaxAmount,FreightIncTaxAmount,FreightTaxCode,FreightGSTAmount" + webDescriptionField + ") ";

                // One slot per column in the full list; slots for omitted columns are filled or
                // left null but are never bound as parameters.
                String[] values = new String[37];
                if (setPricingLevel)
                {
                    
                    itemSalesQuery = itemSalesQuery + "VALUES(?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?," + setWarehouseLocationFieldParam + "?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?" + webDescriptionFieldValue + ")";
                }
                else
                {
                    
                    // The description value needs slot 37, so the array grows by one.
                    if (includeWebDescription)
                    {
                        values = new String[38];
                    }
                }

                try
                {
                    result = false;
                    
                    //Get a connection to the database.
                    String conn = "dsn=" + properties.getAdaptorProperty("DataSourceNameWrite") + ";SUPPRESS_WARNINGS=true;";
                    OdbcConnection winConnect = new OdbcConnection(conn);
                    winConnect.Open();

                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Setting details of " + CONNECTOR_INTERNAL_NAME + " order.", "Order ID: " + webDataOrder.salesOrderNumber, MessageLogEvent.DEBUG);
                    try
                    {   //Assemble the WebOrder   
                        // One transaction covers all item-sales rows, so a failed line undoes the
                        // lines already inserted for this order.
                        OdbcTransaction winTransaction = winConnect.BeginTransaction();
                        OdbcCommand cmd = winConnect.CreateCommand();
                        cmd.Transaction = winTransaction;
                        // Header slots are set once and sent unchanged with every line row; only
                        // slots 23 to 31 and 37 change inside the loop.
                        values[0] = customerIDFieldValue;
                        values[1] = "";
                        values[2] = customerOrganisationName;
                        values[3] = deliveryStreetAddressX;
                        values[4] = webDataOrder.deliveryAddress2 + " " + webDataOrder.deliveryAddress3 + " " + regionName + webDataOrder.deliveryPostcode;
                        values[5] = webDataOrder.deliveryCountryName;
                        values[6] = inclusiveSet;
                        // The InvoiceNumber column receives an empty string, while the composed
                        // invoice number goes to CustomersNumber in slot 9, the same value the
                        // payment row uses.
                        values[7] = "";
                        values[8] = orderDateTime.ToString("d");
                        values[9] = invoiceNumber;
                        values[10] = webDataOrder.shippingMethod;
                        // Comment order is description prefix, e-commerce user, rep, payment text
                        // and then instructions; line breaks become spaces so the comment stays on
                        // one line.
                        values[11] = (orderDescriptionPrefix + salesRepNamePrefix + salesRepCommentAppend + comment + webDataOrder.instructions).Replace("\r\n", " ").Replace("\n", " ").Replace("\r", " ");
                        values[12] = webDataOrder.freightCarrierCode;
                        values[13] = salesRepLastName;
                        values[14] = salesRepFirstName;
                        values[15] = webOrderImportStatusType;

                        // Without payment terms, slots 16 to 20 stay null, which is harmless only
                        // because the parameter loop never reads them in that case.
                        if (properties.getAdaptorProperty("SetPaymentTerms") == "Y")
                        {
                            values[16] = properties.getAdaptorProperty("PaymentTermsRule");
                            values[17] = properties.getAdaptorProperty("PaymentTermsDiscountDays");
                            values[18] = properties.getAdaptorProperty("PaymentTermsDueDays");
                            values[19] = properties.getAdaptorProperty("PaymentTermsEarlyDiscount");
                            values[20] = properties.getAdaptorProperty("PaymentTermsLateCharge");
                        }

                        values[21] = properties.getAdaptorProperty("OrderCategory");
                        values[22] = properties.getAdaptorProperty("OrderDeliveryStatus");

                        // Order-level discount is always sent as zero, and freight in slots 33 to
                        // 36 repeats on every line row.
                        values[32] = Convert.ToDouble(0).ToString(); //order discount is handled by line product code product discount, not the Web Discount
                        values[33] = Convert.ToDouble(surFreightExTax).ToString();
                        values[34] = Convert.ToDouble(surFreightIncTax).ToString();
                        values[35] = surFreightCode;
                        values[36] = Convert.ToDouble(surFreightTax).ToString();

                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Setting products for " + CONNECTOR_INTERNAL_NAME + " order.", "Order ID: " + webDataOrder.salesOrderNumber, MessageLogEvent.DEBUG);
                        // An order with no lines leaves result false, so the transaction rolls
                        // back and an error is returned.
                        for (int id = 0; id < webDataOrder.lines.Count; id++)
                        {
                            if (webDataOrder.lines[id].lineType == "PRODUCT")
                            {
                                // Totals are rounded to cents away from zero, so 10.125 becomes
                                // 10.13; the GST amount in slot 31 is then derived from these
                                // rounded values.
                                decimal productLineTotalExTax = Math.Round(webDataOrder.lines[id].priceTotalExTax, 2, MidpointRounding.AwayFromZero);
                                decimal productLineTotalIncTax = Math.Round(webDataOrder.lines[id].priceTotalIncTax, 2, MidpointRounding.AwayFromZero);

                                //Check if warehouse location should be used, and if the line location is set. If it isn't set, use warehouse location.
                                if (setWarehouseLocation)
                                {
                                    // A line location code wins over the order-level location; a
                                    // blank one falls back to warehouseLocation.
                                    if (String.IsNullOrWhiteSpace(webDataOrder.lines[id].locationCode))
                                    {
                                        values[23] = warehouseLocation;
                                    }
                                    else
                                    {
                                        values[23] = webDataOrder.lines[id].locationCode;
                                    }
                                }
                                else
                                {
                                    values[23] = "";
                                }

                                values[24] = (webDataOrder.lines[id].productCode);
                                values[25] = Convert.ToDouble(webDataOrder.lines[id].quantity).ToString();
                                values[26] = webDataOrder.lines[id].priceExTax.ToString();
                                values[27] = webDataOrder.lines[id].priceIncTax.ToString();
                                values[28] = productLineTotalExTax.ToString("F2");
                                values[29] = productLineTotalIncTax.ToString("F2");

                                // Only the first tax on a line is used, and a line with no taxes
                                // gets a blank tax code.
                                values[30] = (webDataOrder.lines[id].taxes.Count > 0 ? webDataOrder.lines[id].taxes[0].taxcode : "");

                                // For example, 11.00 inc tax less 10.00 ex tax gives "1.00".
                                values[31] = (productLineTotalIncTax - productLineTotalExTax).ToString("F2");

                                if (includeWebDescription)
                                {
                                    values[37] = (webDataOrder.lines[id].productDescription);
                                }
                            }
                            else
                            {
                                // Non-product lines are inserted as the configured text item with
                                // quantity 1 and zero prices; their text is only carried when web
                                // descriptions are enabled.
                                values[23] = ("");
                                values[24] = (orderLineTextProductCode);
                                values[25] = (1).ToString();
                                values[26] = (0).ToString();
                                values[27] = (0).ToString();
                                values[28] = (0).ToString("F2");
                                values[29] = (0).ToString("F2");
                                values[30] = "";
                                values[31] = (0).ToString("F2");
                                if (includeWebDescription)
                                {
                                    values[37] = (webDataOrder.lines[id].textDescription);
                                }
                            }

                            // ODBC binds "?" markers by position, so the placeholders and
                            // AddWithValue calls must be built in the same order; the "@p" names
                            // do not affect binding.
                            String param = "";
                            cmd.Parameters.Clear();
                            for(int a = 0; a < values.Length; a++)
                            {
                                // Slot 23 is bound only when the Location column is in the column
                                // list.
                                if (a == 23)
                                {
                                    if (setWarehouseLocation)
                                    {
                                        param = param + "?,";
                                        cmd.Parameters.AddWithValue("@p" + a, values[a].Replace("\r", "").Replace("\n", " ").Trim());
                                    }
                                }
                                else
                                {
                                    // Slots 16 to 20 are bound only with payment terms on. With
                                    // neither terms nor location, 31 of the 37 slots are bound.
                                    if((a < 16 || a > 20) || properties.getAdaptorProperty("SetPaymentTerms") == "Y")
                                    {
                                        param = param + "?,";
                                        cmd.Parameters.AddWithValue("@p" + a, values[a].Replace("\r", "").Replace("\n", " ").Trim());
                                    }
                                }
                            }

                            // Drops the trailing comma left by the loop.
                            query = itemSalesQuery + "VALUES(" + param.Remove(param.Length - 1, 1) + ")";
                            
                            cmd.CommandText = query;

                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to create order line for " + CONNECTOR_EXTERNAL_NAME + " order.", "Order ID: " + webDataOrder.salesOrderNumber + " query: " + cmd.CommandText, MessageLogEvent.DEBUG);
                            // A line that affects no rows stops the loop with result false, which
                            // leads to a rollback of the whole order.
                            if (cmd.ExecuteNonQuery() <= 0)
                            {
                                result = false;
                                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "A product line within the " + CONNECTOR_EXTERNAL_NAME + " order could not be inserted, order import aborting.", "Order ID: " + webDataOrder.salesOrderNumber + " Product Item ID: " + webDataOrder.lines[id].productCode, MessageLogEvent.ERROR);
                                break;
                            }

                            result = true;
                        }

                        // Commit happens only after every line succeeded, and the success status
                        // is set before the payment step.
                        if (result)
                        {
                            winTransaction.Commit();
                            importResult.message = "An order has been successfully been inserted into " + CONNECTOR_EXTERNAL_NAME + ".";
                            importResult.resultStatus = WebResultConstants.RESULT_SUCCESS;

                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Order successfully inserted into " + CONNECTOR_EXTERNAL_NAME + ".", "Order ID: " + webDataOrder.salesOrderNumber, MessageLogEvent.INFO);
                        }
                        else
                        {
                            winTransaction.Rollback();
                            result = false;
                        }

                        // The payment uses its own transaction after the sale commit, so a payment
                        // failure is logged but leaves the committed sale and the success result
                        // in place.
                        if(result)
                        {
                            try
                            {
                                if(paymentAmount > 0)
                                {
                                    winTransaction = winConnect.BeginTransaction();

                                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Setting payment details of " + CONNECTOR_INTERNAL_NAME + " order.", "Order ID: " + webDataOrder.salesOrderNumber, MessageLogEvent.DEBUG);

                                    query = "INSERT INTO IMPORT_RECEIVE_PAYMENTS(CoLastName, FirstName, DepositAccount, ReceiptDate, CustomersNumber, AmountApplied, PaymentMethod, PaymentNotes) ";
                                    values = new String[8];
                                    cmd.Transaction = winTransaction;
                                    // The payment row names the customer by organisation name,
                                    // whichever customer ID field the sale rows used.
                                    values[0] = webDataOrder.customerOrgName;
                                    values[1] = "";
                                    // Dashes are removed before integer conversion, so "1-1110"
                                    // becomes "11110"; a non-numeric account throws and lands in
                                    // the payment catch.
                                    values[2] = Convert.ToInt32(properties.getAdaptorProperty("DepositGLAccount").Replace("-","")).ToString();
                                    values[3] = orderDateTime.ToString("d");
                                    values[4] = invoiceNumber;
                                    values[5] = paymentAmount.ToString();
                                    values[6] = orderPaymentMethodCode;
                                    values[7] = comment;

                                    String param = "";
                                    cmd.Parameters.Clear();
                                    for (int a = 0; a < values.Length; a++)
                                    {
                                        param = param + "?,";
                                        cmd.Parameters.AddWithValue("@p" + a, values[a].Replace("\r", "").Replace("\n", " ").Trim());
                                    }

                                    query = query + "VALUES(" + param.Remove(param.Length - 1, 1) + ")";

                                    cmd.CommandText = query;

                                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to create payment record for " + CONNECTOR_EXTERNAL_NAME + " order.", "Order ID: " + webDataOrder.salesOrderNumber + " query: " + cmd.CommandText, MessageLogEvent.DEBUG);

                                    // Any affected row counts as success; otherwise only the
                                    // payment is rolled back.
                                    if (cmd.ExecuteNonQuery() >= 1)
                                    {
                                        winTransaction.Commit();

                                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Order has successfully had a payment of " + paymentAmount + " applied to " + CONNECTOR_EXTERNAL_NAME + " order.", "Order ID: " + webDataOrder.salesOrderNumber, MessageLogEvent.INFO);
                                    }
                                    else
                                    {
                                        winTransaction.Rollback();
                                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error occurred whilst trying to assign a payment against the inserted " + CONNECTOR_EXTERNAL_NAME + " order ID: " + webDataOrder.salesOrderNumber + ". To fix manually create a payment against the order in " + CONNECTOR_EXTERNAL_NAME + ".", "The result of inserting the order payment did not return the correct amount of records updated.", MessageLogEvent.ERROR);

                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Rolls back the payment transaction and logs the error so the
                                // payment can be entered by hand.
                                winTransaction.Rollback();
                                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error occurred whilst trying to assign a payment against the inserted " + CONNECTOR_EXTERNAL_NAME + " order ID: " + webDataOrder.salesOrderNumber + ". To fix manually create a payment against the order in " + CONNECTOR_EXTERNAL_NAME + ".", ex.Message, MessageLogEvent.ERROR);
                            }
                        }

                        // Reached after a line failure or an empty order; the item-sales
                        // transaction has already been rolled back.
                        if (!result)
                        {
                            importResult.message = "An error occurred whilst trying to insert an order into " + CONNECTOR_EXTERNAL_NAME + ". Please check the message logs within the Accounting Connector for more details.";
                            importResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error occurred whilst trying to insert an order into " + CONNECTOR_EXTERNAL_NAME + ", order ID: " + webDataOrder.salesOrderNumber, "Order insertion transaction was rolled back. Either Item Sales records did not get inserted correctly ro the Received Payment record did not get inserted correctly.", MessageLogEvent.ERROR);
                        }
                    }
                    catch (Exception e)
                    {
                        // Errors during line or payment work land here, and the message includes
                        // the last SQL text held in query.
                        result = false;
                        importResult.message = "An error occurred whilst trying to insert an order into " + CONNECTOR_EXTERNAL_NAME + ". Technical Details: " + e.Message + ", SQL Query: " + query;
                        importResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error occurred whilst trying to insert an order into " + CONNECTOR_EXTERNAL_NAME + ", order ID: " + webDataOrder.salesOrderNumber, e.Message, MessageLogEvent.ERROR);
                    }

                    // Closes the connection after both transactions have finished.
                    winConnect.Close();
                }
                catch (Exception e)
                {
                    // Failures opening or closing the connection are reported as a missing data
                    // source connection.
                    result = false;
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_INTERNAL_NAME + " datasource or close its connection when creating an order. for order ID: " + webDataOrder.salesOrderNumber, e.Message, MessageLogEvent.ERROR);
                    importResult.message = "An order could not be inserted into " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials within the Accounting Connector application.";
                    importResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            catch (Exception e)
            {
                // Catches errors raised while preparing values, for example null order fields or
                // an unparsable payment amount.
                result = false;
                importResult.message = "An error occurred whilst trying to create the " + CONNECTOR_EXTERNAL_NAME + " order. Technical Details: " + e.Message;
                importResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error occurred whilst trying to create the order using " + CONNECTOR_INTERNAL_NAME + " for order ID: " + webDataOrder.salesOrderNumber, e.Message, MessageLogEvent.ERROR);
            }

            return importResult;
        }
    }
}
