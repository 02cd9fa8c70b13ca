/*
 * Maps one ecommerce sales order onto the warehouse system's order structures and submits it
 * through its web API. importOrderSale first works out the payment fields, the notes text, the
 * sales person and the store code. The sales person may come from a lookup in a SQL Server data
 * source. It then fills a WMSOrderSaleQueue with a header, one line per order line and per
 * surcharge, an optional payment and the ship-to customer. Every setting is read from the
 * properties field. An API session is opened first, and its cookie header is passed to the order
 * submission, whose status becomes the returned ESDocument result.
 */
namespace AdaptorWelbedexWMS9
{
    using ConnectorLibrary;
    using EcommerceStandardsDocuments;
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Text.RegularExpressions;
    using System.Xml.Serialization;

    public partial class AdaptorWelbedexWMS9 : Adaptor
    {
        /// <summary>
        /// Used as the source name on every log message written by importOrderSale.
        /// </summary>
        public const string CONNECTOR_INTERNAL_NAME = "WelbedexWMS9 Adaptor";
        public const string CONNECTOR_EXTERNAL_NAME = "Welbedex Warehouse Management System";
        public const string KEY_SELL_UNIT_ID_EACH = "1";
        public const string KEY_SELL_UNIT_ID_PACK = "2";
        /// <summary>
        /// Adaptor settings read by key: data source credentials, API address and credentials,
        /// default location and pricing flags. It starts null and is dereferenced unconditionally
        /// while the order header is built, so it has to be assigned before an import runs.
        /// </summary>
        public AdaptorPropertiesWelbedexWMS9 properties = null;
        private Dictionary<string, AdaptorDataMapping> adaptorDataMappingList = null;

        /// <summary>
        /// Stores the identifiers in fields inherited from Adaptor; properties is not set here.
        /// </summary>
        public AdaptorWelbedexWMS9(int adaptorID, string connectorKey)
        {
            this.connectorAdaptorID = adaptorID;
            this.connectorKey = connectorKey;
        }

        #region Sales Orders

        /// <summary>
        /// The method used by the Ecommerce adaptor to import a sales order.
        /// </summary>
        public override ESDocument importOrderSale(ESDRecordOrderSale esDocumentSalesOrder)
        {
            // Starting result only: each return path below replaces both its message and its
            // status.
            ESDocument esDocumentResult = new ESDocument(WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING, "Unable to insert sales order into Welbedex Warehouse Management System.");

            // WelbedexWMS9 sales order fields allowable lengths
            int drivingInstructionsLength = 255;
            // logisticsInfoLength is applied to the header Notes value (the order code reference)
            // and drivingInstructionsLength to SaleNote (the combined notes), as the assignments
            // below show.
            int logisticsInfoLength = 2500;
            // customerPOLength limits Special2, the filtered purchase order number;
            // shippingInstructionsLength limits ShipNote; deliveryAddressLength limits each of the
            // three ship-to address values.
            int customerPOLength = 50;
            int shippingInstructionsLength = 200;
            int deliveryAddressLength = 100;

            // wms sales order default fields
            string pointOfSaleCode = "WELBEDEX"; // fixed
            // Filled from the order or the default location property before any line is built.
            string storeCode = "";
            // Stays empty and is written as TransID on the header and on every line.
            string transactionID = ""; // blank
            // Kept when the order has no sales rep code; otherwise replaced by that code and
            // possibly by a value found in the data source.
            string salesPersonCode = "DEFAULT";
            string postingDateStr = "";
            string paymentMethodCode = "";
            double paymentAmount = 0;
            string paymentNote = "";
            // Receives the cookie header returned by the session call and is handed to the order
            // submission.
            string sessionCookieHeader = "";
            string paymentTenderType = "";
            string reference = "";
            string notes = "";

            // determine possibly used dates and times converted to whatever standards
            DateTime sentDate = DateTime.Now;
            // sentDate is milliseconds after the Unix epoch in UTC, so 86,400,000 becomes one day
            // after the epoch before being shifted to local time. If the conversion throws,
            // sentDate keeps the current local time.
            try
            {
                DateTime dateTimeReference = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                sentDate = dateTimeReference.AddMilliseconds(esDocumentSalesOrder.sentDate).ToLocalTime();
            }
            catch (Exception exceptionDateTime)
            {
                // Ignore error and leave the sent date as the date the import file/process was run.
            }
            // The T and the trailing plus sign are literal characters in the output. The same
            // string is used as PostingDate and TransDate on the header and as PostingDate on
            // every line.
            postingDateStr = sentDate.ToString("yyyy-MM-ddTHH:mm:ss+");
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Setting payment method for WelbedexWMS9 Adaptor order.", "Order ID: " + esDocumentSalesOrder.salesOrderNumber, MessageLogEvent.DEBUG);
            // Only the credit and proprietary branches set paymentAmount and a tender type, so
            // only they can produce a payment record below. Account, direct deposit and quote
            // orders carry just a note.
            if (esDocumentSalesOrder.paymentMethod == ESDRecordOrderSale.PAYMENT_METHOD_CREDIT)
            {
                paymentMethodCode = "Web Credit";
                paymentAmount = Convert.ToDouble(esDocumentSalesOrder.paymentAmount);
                paymentNote = "Credit Card payment. ";
                paymentTenderType = properties.getAdaptorProperty("WMSPaymentMethodCredit");
            }
            else if (esDocumentSalesOrder.paymentMethod == ESDRecordOrderSale.PAYMENT_METHOD_PROPRIETARY)
            {
                paymentMethodCode = "Web " + esDocumentSalesOrder.paymentProprietaryCode;
                paymentAmount = Convert.ToDouble(esDocumentSalesOrder.paymentAmount);
                paymentNote = esDocumentSalesOrder.paymentProprietaryCode + " payment. ";
                // The tender type comes from one fixed property whatever proprietary code the
                // order carries.
                paymentTenderType = properties.getAdaptorProperty("WMSPaymentMethodPayPal");
            }
            else if (esDocumentSalesOrder.paymentMethod == ESDRecordOrderSale.PAYMENT_METHOD_ACCOUNT)
            {
                paymentNote = "On Account";
            }
            else if (esDocumentSalesOrder.paymentMethod == ESDRecordOrderSale.PAYMENT_METHOD_DIRECTDEPOSIT)
            {
                paymentNote = "Direct Deposit payment. ";
            }
            else if (esDocumentSalesOrder.paymentMethod == ESDRecordOrderSale.PAYMENT_METHOD_QUOTE)
            {
                paymentNote = "Web quote. ";
            }
            else
            {
                // Any other payment method stops the import before any data source lookup or API
                // call, returning invalid-data status.
                esDocumentResult.message = "The sales order cannot be imported since it does not contain a valid payment method. The payment method given was: " + esDocumentSalesOrder.paymentMethod + ". The payment method must be " + ESDRecordOrderSale.PAYMENT_METHOD_CREDIT + ", " + ESDRecordOrderSale.PAYMENT_METHOD_PROPRIETARY + ", " + ESDRecordOrderSale.PAYMENT_METHOD_ACCOUNT + ", " + ESDRecordOrderSale.PAYMENT_METHOD_DIRECTDEPOSIT + " or " + ESDRecordOrderSale.PAYMENT_METHOD_QUOTE + ". Please update the payment method of the order before trying to import it again.";
                esDocumentResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                return esDocumentResult;
            }
            // reference alone becomes the header Notes, and notes builds on it. For example, code
            // "SO1" with on-account payment, carrier "ABC" and instructions "Leave at door" gives
            // "Order Code: SO1 Payment: On Account Carrier: ABC Leave at door".
            reference = "Order Code: " + esDocumentSalesOrder.salesOrderCode;
            notes = reference;
            if (!String.IsNullOrWhiteSpace(paymentNote))
            {
                notes += " Payment: " + paymentNote;
            }
            if (!String.IsNullOrWhiteSpace(esDocumentSalesOrder.freightCarrierCode))
            {
                notes += " Carrier: " + esDocumentSalesOrder.freightCarrierCode;
            }
            if (!String.IsNullOrWhiteSpace(esDocumentSalesOrder.accountTerritory))
            {
                notes += " Territory: " + esDocumentSalesOrder.accountTerritory;
            }
            if (!String.IsNullOrWhiteSpace(esDocumentSalesOrder.salesRepName))
            {
                notes += " Submitted By: " + esDocumentSalesOrder.salesRepName;
            }
            // Instructions are appended unconditionally after a space, so empty instructions leave
            // a trailing space. The regex that follows keeps only letters, digits, colon, comma,
            // hyphen, exclamation mark, full stop and space from the purchase order number, so
            // "PO#12/3" becomes "PO123".
            notes += " " + esDocumentSalesOrder.instructions;
            // Remove unacceptable characters
            string notesSpecial = Regex.Replace(esDocumentSalesOrder.purchaseOrderNumber, @"[^0-9a-zA-Z:,\-!\. ]+", "");
            // The data source lookup runs only when a sales rep code is present. Without one, the
            // order keeps "DEFAULT" even if keySalesRepID is set.
            if (!String.IsNullOrWhiteSpace(esDocumentSalesOrder.salesRepCode))
            {
                salesPersonCode = esDocumentSalesOrder.salesRepCode;

                // Check for the sales rep within the WelbedexWMS9 data source using the ES sales rep ID for a match and get the name if found.
                long keySalesRepIDTemp = 0;
                // The lookup also needs keySalesRepID to parse as a 64-bit integer. A blank or
                // non-numeric ID leaves salesPersonCode as the order's sales rep code.
                if (!String.IsNullOrWhiteSpace(esDocumentSalesOrder.keySalesRepID) && Int64.TryParse(esDocumentSalesOrder.keySalesRepID, out keySalesRepIDTemp))
                {
                    try
                    {
                        // Left-joins the user to its card record through the stored card record ID
                        // and ignores cards whose identification is '*None', so column 1 is null
                        // when there is no usable card. The ID is bound as a parameter.
                        string queryFindSalesRep = "SELECT USR_User.USR_LastName, CRD_Cards.CRD_CardIdentification FROM USR_User LEFT JOIN CRD_Cards ON (CRD_Cards.CRD_CardRecordID = USR_User.USR_MYOBCardRecordID AND CRD_Cards.CRD_CardIdentification!='*None') WHERE USR_User.USR_MYOBCardRecordID = @keySalesRepID";
                        MessageLogEvent.addMessage(AdaptorWelbedexWMS9.CONNECTOR_INTERNAL_NAME, "Checking the details of the sales rep assigned to the sales order within the WelbedexWMS9 Adaptor data source.", queryFindSalesRep + " (" + keySalesRepIDTemp + ")", MessageLogEvent.DEBUG);

                        // Connection settings are read from the properties on each call, and no
                        // connection is kept between imports.
                        SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder();
                        connectionStringBuilder.DataSource = properties.getAdaptorProperty("DataSourceURI");
                        connectionStringBuilder.InitialCatalog = properties.getAdaptorProperty("DataSourceSchema");
                        connectionStringBuilder.UserID = properties.getAdaptorProperty("DataSourceUserID");
                        connectionStringBuilder.Password = properties.getAdaptorProperty("DataSourcePassword");
                        SqlConnection connection = new SqlConnection(connectionStringBuilder.ConnectionString);
                        // A failure while building or opening the connection lands in the outer
                        // catch, and a failure while querying or reading lands in the inner one.
                        // Either way the import continues with the sales rep code already
                        // assigned.
                        connection.Open();
                        try
                        {
                            SqlCommand command = new SqlCommand(queryFindSalesRep, connection);
                            command.Parameters.AddWithValue("@keySalesRepID", keySalesRepIDTemp);
                            SqlDataReader reader = command.ExecuteReader();
                            // Only the first row is used. The card identification wins; the user's
                            // last name is used only when there is no card and the name is not
                            // blank. With no row, the sales rep code stays.
                            if (reader.Read())
                            {
                                if (reader[1] != System.DBNull.Value)
                                {
                                    salesPersonCode = reader[1].ToString();
                                }
                                else
                                {
                                    if (reader[0] != System.DBNull.Value && !String.IsNullOrWhiteSpace(reader[0].ToString()))
                                    {
                                        salesPersonCode = reader[0].ToString();
                                    }
                                }
                            }
                        }
                        catch (Exception exceptionFoundRep)
                        {
                            // Something is wrong with the query so log the issue and just ignore updating it.
                            MessageLogEvent.addMessage(AdaptorWelbedexWMS9.CONNECTOR_INTERNAL_NAME, "Error whilst trying to find the sales representative in WelbedexWMS9 Adaptor. Ignoring updating the sales rep assigned to the sales order.", exceptionFoundRep.Message, MessageLogEvent.WARNING);
                        }
                        connection.Close();
                    }
                    catch (Exception exceptionDataSourceConnection)
                    {
                        // Something is wrong with connection to the data source so log the issue and just ignore updating the sales rep.
                        MessageLogEvent.addMessage(AdaptorWelbedexWMS9.CONNECTOR_INTERNAL_NAME, "Error whilst trying to find the sales representative in WelbedexWMS9 Adaptor due to a connection issue. Ignoring updating the sales rep assigned to the order.", exceptionDataSourceConnection.Message, MessageLogEvent.WARNING);
                    }
                }
                MessageLogEvent.addMessage(AdaptorWelbedexWMS9.CONNECTOR_INTERNAL_NAME, "The sales rep within the WelbedexWMS9 Adaptor sales order has been set to " + salesPersonCode, "", MessageLogEvent.DEBUG);
            }
            // The order-level location wins over SalesOrderDefaultLocation. The result is the
            // header store, the store of every surcharge line and the fallback for each product
            // line.
            if (!String.IsNullOrWhiteSpace(esDocumentSalesOrder.locationCode))
            {
                storeCode = esDocumentSalesOrder.locationCode;
            }
            else
            {
                storeCode = properties.getAdaptorProperty("SalesOrderDefaultLocation");
            }

            // add the sales order data to the order
            WMSOrderSaleQueue wmsOrderSaleQueue = new WMSOrderSaleQueue();
            WMSOrderSale wmsOrderSale = new WMSOrderSale();

            wmsOrderSaleQueue.orderSale = wmsOrderSale;
            // A blank shipping method is sent as "Default".
            wmsOrderSale.ShippingMethod = (!String.IsNullOrWhiteSpace(esDocumentSalesOrder.shippingMethod)) ? esDocumentSalesOrder.shippingMethod : "Default";
            wmsOrderSale.StoreCode = WMSBreezeAPI.escapeXMLValue(storeCode);
            wmsOrderSale.PostingDate = postingDateStr;
            wmsOrderSale.TransID = WMSBreezeAPI.escapeXMLValue(transactionID);
            wmsOrderSale.TransDate = postingDateStr;
            wmsOrderSale.ClosedYN = "N";
            // Quotes are flagged "Q" and every other accepted payment method "S". The order is
            // always sent as open and not deleted.
            wmsOrderSale.Saletype = esDocumentSalesOrder.paymentMethod == ESDRecordOrderSale.PAYMENT_METHOD_QUOTE ? "Q" : "S";
            wmsOrderSale.Status = "O";
            wmsOrderSale.SalesPerson = WMSBreezeAPI.escapeXMLValue(salesPersonCode);
            wmsOrderSale.CustomerID = WMSBreezeAPI.escapeXMLValue(esDocumentSalesOrder.keyCustomerAccountID);
            wmsOrderSale.CardIdentification = WMSBreezeAPI.escapeXMLValue(esDocumentSalesOrder.customerAccountCode);
            wmsOrderSale.DeletedTransaction = "N";
            // Each value is cut before escapeXMLValue is applied, so the length limits count the
            // raw text.
            wmsOrderSale.Notes = WMSBreezeAPI.escapeXMLValue(reference.Length > logisticsInfoLength ? reference.Substring(0, logisticsInfoLength) : reference);
            wmsOrderSale.SaleNote = WMSBreezeAPI.escapeXMLValue(notes.Length > drivingInstructionsLength ? notes.Substring(0, drivingInstructionsLength) : notes);
            // Instructions are trimmed before being measured and cut; notes on the line above is
            // cut without trimming.
            wmsOrderSale.ShipNote = WMSBreezeAPI.escapeXMLValue(esDocumentSalesOrder.instructions.Trim().Length > shippingInstructionsLength ? esDocumentSalesOrder.instructions.Trim().Substring(0, shippingInstructionsLength) : esDocumentSalesOrder.instructions.Trim());
            // This property is passed through verbatim on the header and on product lines, but not
            // on text or surcharge lines.
            wmsOrderSale.SalePriceByHost = properties.getAdaptorProperty("SalesOrderImportRecalculatePricing");
            // A property value of "N" sets SuppressKits to "TRUE"; any other value, including
            // empty, gives "FALSE".
            wmsOrderSale.SuppressKits = properties.getAdaptorProperty("SalesOrderImportShowKitComponents") == "N" ? "TRUE" : "FALSE";
            wmsOrderSale.Special2 = WMSBreezeAPI.escapeXMLValue(notesSpecial.Length > customerPOLength ? notesSpecial.Substring(0, customerPOLength) : notesSpecial);

            // add the sales order lines and surcharge data to the order
            List<WMSOrderSalesLine> salesOrderLines = new List<WMSOrderSalesLine>();

            // insert the order lines
            for (int lineIndex = 0; lineIndex < esDocumentSalesOrder.lines.Count; lineIndex++)
            {
                // lineType is upper-cased before comparing, so "product" also counts as a product
                // line. Every other type becomes a zero-priced text line.
                if (esDocumentSalesOrder.lines[lineIndex].lineType.ToUpper() == "PRODUCT")
                {
                    ESDRecordOrderSaleLine esDocumentSalesOrderLines = esDocumentSalesOrder.lines[lineIndex];

                    WMSOrderSalesLine orderLine = new WMSOrderSalesLine();
                    // Unit prices are derived from line totals. Totals of 22 inc and 20 ex with
                    // quantity 2 give 11 and 10 per unit, a rate of 100 × (11/10 − 1) = 10.0000
                    // and a unit tax of 1.0000. Equal prices skip the division and leave the rate
                    // at 0.
                    decimal priceNormalIncTax = esDocumentSalesOrderLines.priceTotalIncTax / esDocumentSalesOrderLines.quantity;
                    decimal priceNormalExTax = esDocumentSalesOrderLines.priceTotalExTax / esDocumentSalesOrderLines.quantity;
                    decimal taxRatePercent = (decimal)0;
                    if (priceNormalIncTax != priceNormalExTax)
                    {
                        taxRatePercent = 100 * (priceNormalIncTax / priceNormalExTax - 1);
                    }
                    // A line's own location overrides the order store code for that line only.
                    string orderLineLocationCode = storeCode;
                    if (!String.IsNullOrWhiteSpace(esDocumentSalesOrderLines.locationCode))
                    {
                        orderLineLocationCode = esDocumentSalesOrderLines.locationCode;
                    }

                    // insert the product line
                    orderLine = new WMSOrderSalesLine();
                    orderLine.Company_ID = WMSBreezeAPI.escapeXMLValue(pointOfSaleCode);
                    orderLine.StoreCode = WMSBreezeAPI.escapeXMLValue(orderLineLocationCode);
                    orderLine.PostingDate = postingDateStr;
                    orderLine.TransID = WMSBreezeAPI.escapeXMLValue(transactionID);
                    // This is the zero-based position in the order's lines, counting text lines as
                    // well as product lines.
                    orderLine.SaleLineNo = lineIndex.ToString();
                    orderLine.SKU = WMSBreezeAPI.escapeXMLValue(esDocumentSalesOrderLines.productCode);
                    // SaleQty is fixed at "1" and the real quantity goes into SaleUnitQty with
                    // four decimals, so 2 becomes "2.0000".
                    orderLine.SaleQty = "1";
                    orderLine.SaleUnitQty = esDocumentSalesOrderLines.quantity.ToString("F4");
                    orderLine.SaleTaxUnitAmount = (priceNormalIncTax - priceNormalExTax).ToString("F4");
                    orderLine.SaleUnitAmountIncTax = priceNormalIncTax.ToString("F4");
                    orderLine.SaleUnitAmountExcTax = priceNormalExTax.ToString("F4");
                    orderLine.SaleTaxRate = taxRatePercent.ToString("F4");
                    orderLine.SaleUnitDiscount = "";
                    orderLine.SalesPerson = WMSBreezeAPI.escapeXMLValue(salesPersonCode);
                    // Only the first tax's keyTaxcodeID is sent; a line with no taxes gets an
                    // empty tax code.
                    orderLine.TaxCode = esDocumentSalesOrderLines.taxes.Count > 0 ? esDocumentSalesOrderLines.taxes[0].keyTaxcodeID : "";
                    orderLine.SKUDescription = WMSBreezeAPI.escapeXMLValue(esDocumentSalesOrderLines.productName);
                    orderLine.CurrencyCode = WMSBreezeAPI.escapeXMLValue(esDocumentSalesOrder.currencyISOCode);
                    orderLine.SalePriceByHost = properties.getAdaptorProperty("SalesOrderImportRecalculatePricing");
                    orderLine.ItemID = WMSBreezeAPI.escapeXMLValue(esDocumentSalesOrderLines.keyProductID);

                    // add any product attributes used to the line as a comment
                    string comments = "";
                    // Produces "profile-name:value,name:value " for each profile, with a comma
                    // between values and a space after the last. Profile "Size" with Colour=Red
                    // and Length=2m gives "Size-Colour:Red,Length:2m ", and a profile with no
                    // values adds only "Size-".
                    for (int profiles = 0; profiles < esDocumentSalesOrderLines.attributes.Count; profiles++)
                    {
                        comments = comments + esDocumentSalesOrderLines.attributes[profiles].profileName + "-";
                        for (int attributes = 0; attributes < esDocumentSalesOrderLines.attributes[profiles].values.Count; attributes++)
                        {
                            comments = comments + esDocumentSalesOrderLines.attributes[profiles].values[attributes].attributeName + ":" + esDocumentSalesOrderLines.attributes[profiles].values[attributes].attributeValue + ((attributes + 1 < esDocumentSalesOrderLines.attributes[profiles].values.Count) ? "," : " ");
                        }
                    }
                    orderLine.LineNote = WMSBreezeAPI.escapeXMLValue(comments);

                    // add the sales order data to the order
                    salesOrderLines.Add(orderLine);
                }
                else // insert a text line
                {
                    // Text lines use the OrderLineTextProductCode property as SKU, an empty store
                    // code, quantity 1 and all amounts 0.0000. The text description is repeated in
                    // SKUDescription and LineNote.
                    ESDRecordOrderSaleLine esDocumentSalesOrderLine = esDocumentSalesOrder.lines[lineIndex];
                    WMSOrderSalesLine orderLine = new WMSOrderSalesLine();

                    // insert the text line
                    orderLine = new WMSOrderSalesLine();
                    orderLine.Company_ID = WMSBreezeAPI.escapeXMLValue(pointOfSaleCode);
                    orderLine.StoreCode = WMSBreezeAPI.escapeXMLValue("");
                    orderLine.PostingDate = postingDateStr;
                    orderLine.TransID = WMSBreezeAPI.escapeXMLValue(transactionID);
                    orderLine.SaleLineNo = lineIndex.ToString();
                    orderLine.SKU = WMSBreezeAPI.escapeXMLValue(properties.getAdaptorProperty("OrderLineTextProductCode"));
                    orderLine.SaleQty = "1";
                    orderLine.SaleUnitQty = (1).ToString("F4");
                    orderLine.SaleTaxUnitAmount = (0).ToString("F4");
                    orderLine.SaleUnitAmountIncTax = (0).ToString("F4");
                    orderLine.SaleUnitAmountExcTax = (0).ToString("F4");
                    orderLine.SaleTaxRate = (0).ToString("F4");
                    orderLine.SaleUnitDiscount = "";
                    orderLine.SalesPerson = WMSBreezeAPI.escapeXMLValue(salesPersonCode);
                    orderLine.TaxCode = "";
                    orderLine.SKUDescription = WMSBreezeAPI.escapeXMLValue(esDocumentSalesOrderLine.textDescription);
                    orderLine.CurrencyCode = WMSBreezeAPI.escapeXMLValue(esDocumentSalesOrder.currencyISOCode);
                    orderLine.ItemID = "";
                    orderLine.LineNote = WMSBreezeAPI.escapeXMLValue(esDocumentSalesOrderLine.textDescription);

                    // add the sales order data to the order
                    salesOrderLines.Add(orderLine);
                }
            }
            for (int surchargeIndex = 0; surchargeIndex < esDocumentSalesOrder.surcharges.Count; surchargeIndex++)
            {
                ESDRecordOrderSurcharge esDocumentSalesOrderLines = esDocumentSalesOrder.surcharges[surchargeIndex];
                WMSOrderSalesLine orderLine = new WMSOrderSalesLine();
                decimal taxRatePercent = 0;
                // Uses the same rate rule as product lines, applied to the surcharge prices
                // directly: 5.50 inc and 5.00 ex give 10.0000. The unit tax comes from priceTax
                // rather than from the difference.
                if (esDocumentSalesOrderLines.priceIncTax != esDocumentSalesOrderLines.priceExTax)
                {
                    taxRatePercent = 100 * (esDocumentSalesOrderLines.priceIncTax / esDocumentSalesOrderLines.priceExTax - 1);
                }
                orderLine = new WMSOrderSalesLine();
                orderLine.Company_ID = WMSBreezeAPI.escapeXMLValue(pointOfSaleCode);
                orderLine.StoreCode = WMSBreezeAPI.escapeXMLValue(storeCode);
                orderLine.PostingDate = postingDateStr;
                orderLine.TransID = WMSBreezeAPI.escapeXMLValue(transactionID);
                orderLine.SaleLineNo = esDocumentSalesOrder.lines.Count.ToString();
                // The surcharge code is sent both as SKU and as ItemID.
                orderLine.SKU = WMSBreezeAPI.escapeXMLValue(esDocumentSalesOrderLines.surchargeCode);
                orderLine.SaleQty = "1";
                orderLine.SaleUnitAmountIncTax = esDocumentSalesOrderLines.priceIncTax.ToString("F4");
                orderLine.SaleUnitAmountExcTax = esDocumentSalesOrderLines.priceExTax.ToString("F4");
                orderLine.SaleTaxRate = taxRatePercent.ToString("F4");
                orderLine.SaleUnitDiscount = "";
                orderLine.SalesPerson = WMSBreezeAPI.escapeXMLValue(salesPersonCode);
                orderLine.TaxCode = esDocumentSalesOrderLines.taxes.Count > 0 ? esDocumentSalesOrderLines.taxes[0].keyTaxcodeID : "";
                orderLine.SaleTaxUnitAmount = esDocumentSalesOrderLines.priceTax.ToString("F4");
                orderLine.SKUDescription = WMSBreezeAPI.escapeXMLValue(esDocumentSalesOrderLines.surchargeLabel);
                orderLine.CurrencyCode = WMSBreezeAPI.escapeXMLValue(esDocumentSalesOrder.currencyISOCode);
                orderLine.ItemID = WMSBreezeAPI.escapeXMLValue(esDocumentSalesOrderLines.surchargeCode);

                // add the sales order data to the order
                salesOrderLines.Add(orderLine);
            }

            // Assigned once every product, text and surcharge line is collected; the array keeps
            // the list order.
            wmsOrderSaleQueue.salesOrderLines = salesOrderLines.ToArray();

            // bind the order payment data
            if (paymentAmount > 0)
            {
                // paymentAmount is above zero only for credit and proprietary payments with a
                // positive amount, so other orders send no payment record. The tender amount
                // formats the order's own paymentAmount with four decimals.
                WMSOrderSalePayment orderPayment = new WMSOrderSalePayment();
                orderPayment.TenderLine = "1";
                orderPayment.TenderType = WMSBreezeAPI.escapeXMLValue(paymentTenderType);
                orderPayment.TenderAmount = esDocumentSalesOrder.paymentAmount.ToString("F4");

                wmsOrderSaleQueue.orderSalesPayment = orderPayment;
            }

            // build the delivery address lines
            string localCustomerOrgAdrLine1 = "";
            // Joins the organisation and first address line with a space when both are present, so
            // "Acme" and "1 Main St" give "Acme 1 Main St". Otherwise it uses whichever is
            // non-blank, or stays empty.
            if (esDocumentSalesOrder.deliveryOrgName.Trim().Length > 0 && esDocumentSalesOrder.deliveryAddress1.Trim().Length > 0)
            {
                localCustomerOrgAdrLine1 = esDocumentSalesOrder.deliveryOrgName.Trim() + " " + esDocumentSalesOrder.deliveryAddress1.Trim();
            }
            else if (esDocumentSalesOrder.deliveryOrgName.Trim().Length > 0)
            {
                localCustomerOrgAdrLine1 = esDocumentSalesOrder.deliveryOrgName.Trim();
            }
            else if (esDocumentSalesOrder.deliveryAddress1.Trim().Length > 0)
            {
                localCustomerOrgAdrLine1 = esDocumentSalesOrder.deliveryAddress1.Trim();
            }
            string localCustomerOrgAdrLine32 = "";
            if (esDocumentSalesOrder.deliveryRegionName.Trim().Length > 0)
            {
                localCustomerOrgAdrLine32 = esDocumentSalesOrder.deliveryRegionName.Trim() + " ";
            }
            // Address3 "Northside", region "North" and country "Land" give "Northside North Land".
            // A blank region drops out without a double space, and Trim removes the edge space
            // left by a blank address3 or country. The result is sent as the suburb.
            string localCustomerOrgAdrLine33 = (esDocumentSalesOrder.deliveryAddress3 + " " + localCustomerOrgAdrLine32 + esDocumentSalesOrder.deliveryCountryName).Trim();

            // bind the customer and shipping data
            WMSOrderSaleCustomer orderCustomer = new WMSOrderSaleCustomer();
            orderCustomer.FaxNo = WMSBreezeAPI.escapeXMLValue(esDocumentSalesOrder.billingFax);
            orderCustomer.PhoneNo1 = WMSBreezeAPI.escapeXMLValue(esDocumentSalesOrder.billingPhone);
            orderCustomer.PhoneNo2 = WMSBreezeAPI.escapeXMLValue(esDocumentSalesOrder.deliveryPhone);
            orderCustomer.EmailAddress = WMSBreezeAPI.escapeXMLValue(esDocumentSalesOrder.email);
            orderCustomer.ShipToName = WMSBreezeAPI.escapeXMLValue(esDocumentSalesOrder.deliveryContact);
            // Each of the three ship-to address values is cut to deliveryAddressLength characters.
            // Phone, fax, email, contact and postcode are passed without a length limit.
            orderCustomer.ShipToAddress1 = WMSBreezeAPI.escapeXMLValue(localCustomerOrgAdrLine1.Length > deliveryAddressLength ? localCustomerOrgAdrLine1.Substring(0, deliveryAddressLength) : localCustomerOrgAdrLine1);
            orderCustomer.ShipToAddress2 = WMSBreezeAPI.escapeXMLValue(esDocumentSalesOrder.deliveryAddress2.Trim().Length > deliveryAddressLength ? esDocumentSalesOrder.deliveryAddress2.Trim().Substring(0, deliveryAddressLength) : esDocumentSalesOrder.deliveryAddress2.Trim());
            orderCustomer.ShipToSuburb = WMSBreezeAPI.escapeXMLValue(localCustomerOrgAdrLine33.Length > deliveryAddressLength ? localCustomerOrgAdrLine33.Substring(0, deliveryAddressLength) : localCustomerOrgAdrLine33);
            orderCustomer.ShipToPostCode = WMSBreezeAPI.escapeXMLValue(esDocumentSalesOrder.deliveryPostcode);

            wmsOrderSaleQueue.orderSalesCustomer = orderCustomer;

            // create an API session
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to create an API session to import the sales order into the WelbedexWMS9 Adaptor API.", "Internal Order ID: " + esDocumentSalesOrder.internalID, MessageLogEvent.DEBUG);
            WebResultHTTPResponse sessionHTTPResponse = WMSBreezeAPI.createAPISession(properties.getAdaptorProperty("WMSAPIURIAddress"), properties.getAdaptorProperty("WMSAPIURIUsername"), properties.getAdaptorProperty("WMSAPIURIPassword"));
            // A resultStatus of 1 means the session was created and its message carries the cookie
            // header. With any other status, the repeated check below skips the submission, so the
            // caller gets the session's own status with a generic message.
            if (sessionHTTPResponse.resultStatus == 1)
            {
                sessionCookieHeader = sessionHTTPResponse.message;
            }
            else
            {
                esDocumentResult.message = "Unable to import the sales order.";
                esDocumentResult.resultStatus = sessionHTTPResponse.resultStatus;
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error occurred whilst trying to create an API session to import the sales order into Welbedex Warehouse Management System, order ID: " + esDocumentSalesOrder.salesOrderCode, "Internal Order ID: " + esDocumentSalesOrder.internalID + " " + sessionHTTPResponse.message, MessageLogEvent.ERROR);
            }

            // import the sales order into the API
            if (sessionHTTPResponse.resultStatus == 1)
            {
                // The import mode property and the cookie header are sent with the order. The
                // submission response replaces the session response, and its status alone decides
                // the result.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to import the sales order into the WelbedexWMS9 Adaptor API.", "Internal Order ID: " + esDocumentSalesOrder.internalID, MessageLogEvent.DEBUG);

                // insert the sales order into the API
                sessionHTTPResponse = WMSBreezeAPI.submitOrderSale(properties.getAdaptorProperty("WMSAPIURIAddress"), properties.getAdaptorProperty("WMSAPIURIUsername"), properties.getAdaptorProperty("WMSAPIURIPassword"), sessionCookieHeader, properties.getAdaptorProperty("WMSSalesOrderImportMode"), wmsOrderSaleQueue);

                // Status 1 maps to success. Any other status becomes a connector processing error
                // with the API message appended as technical details.
                if (sessionHTTPResponse.resultStatus == 1)
                {
                    esDocumentResult.message = "A sales order has been successfully been inserted into Welbedex Warehouse Management System.";
                    esDocumentResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Sales order successfully inserted into Welbedex Warehouse Management System.", "Internal Order ID: " + esDocumentSalesOrder.internalID, MessageLogEvent.INFO);
                }
                else
                {
                    esDocumentResult.message = "An error occurred whilst trying to insert a sales order into Welbedex Warehouse Management System. Technical Details: " + sessionHTTPResponse.message;
                    esDocumentResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error occurred whilst trying to insert a sales order into Welbedex Warehouse Management System, order ID: " + esDocumentSalesOrder.salesOrderCode, "Internal Order ID: " + esDocumentSalesOrder.internalID + " " + sessionHTTPResponse.message, MessageLogEvent.ERROR);
                }
            }
            // Reached after a session failure or after the submission; an invalid payment method
            // has already returned.
            return esDocumentResult;
        }

        #endregion
    }
}
