/*
 * Turns one ecommerce sales order into a JSON sale for the AccountRight API, posts it, and for
 * card or proprietary payments also records a payment against the created transaction.
 * importOrderSale reads its settings from properties, so that field must be assigned before the
 * call. The method first builds the shipping address, order number and comment text, and rejects
 * unknown payment methods before anything is sent. It then adds the header, customer, salesperson,
 * terms, product and text lines, and surcharges, posts the sale, and only on success looks the new
 * transaction up again by order number to attach the payment.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows.Forms;
using System.Web;
using System.Net;

using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

using EcommerceStandardsDocuments;
using ConnectorLibrary;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AdaptorMYOBAccountRight2016
{
    public partial class AdaptorMYOBAccountRight2016 : Adaptor
    {

        #region Constants

        /// <summary>
        /// The internal name is the first argument to every setDataImportMessage and
        /// MessageLogEvent call below, and the external name is passed alongside it.
        /// </summary>
        public const string CONNECTOR_INTERNAL_NAME = "MYOBAccountRight2016 Connector";
        public const string CONNECTOR_EXTERNAL_NAME = "MYOB AccountRight";

        public const string ACCOUNT_RIGHT_ENVIRONMENT_HOSTED_SELF = "SELF";
        public const string ACCOUNT_RIGHT_ENVIRONMENT_HOSTED_CLOUD = "CLOUD";

        #endregion

        #region "SETUP FUNCTIONS"  // ##############################################################################################################


        /// <summary>
        /// Starts as null and is not set by the constructor, so it must be assigned before
        /// importOrderSale runs, because that method calls getAdaptorProperty on it without
        /// checking.
        /// </summary>
        public AdaptorPropertiesMYOBAccountRight2016 properties = null;

        private Dictionary<string, AdaptorDataMapping> adaptorDataMappingList = null;
        /// <summary>
        /// Unix epoch in UTC; importOrderSale adds the order's sentDate to it as milliseconds, so a
        /// sentDate of 0 gives 1970-01-01 00:00 UTC before conversion to local time.
        /// </summary>
        private DateTime epochDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Only stores the two identifiers in inherited fields; properties stays null here.
        /// </summary>
        public AdaptorMYOBAccountRight2016(int connectorAdaptorID, string connectorKey)
        {
            this.connectorAdaptorID = connectorAdaptorID;
            this.connectorKey = connectorKey;
        }

        #endregion


        #region "EXPORT DATA FUNCTIONS"  // ##############################################################################################################

        #region Orders

        public override ESDocument importOrderSale(ESDRecordOrderSale webDataOrder)
        {
            // Starts as an unknown-error result, which every later branch overwrites with a
            // concrete status and message.
            ESDocument result = new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataImportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Order Sale", 105, ""));

            string userNameDescription = "";
            string salesRepDescription = "";

            // Each setting is read once up front; flags such as the "Show" and "TaxInclusive" ones
            // are compared against the literal strings "Y" or "N" below.
            string description = properties.getAdaptorProperty("OrderDescriptionPrefix");
            string salesRepDescriptionPrefix = properties.getAdaptorProperty("SalesOrderSalesRepPrefix");
            string salesRepDescriptionShow = properties.getAdaptorProperty("SalesOrderSalesRepCommentShow");
            string userNameDescriptionPrefix = properties.getAdaptorProperty("SalesOrderEcommerceUserPrefix");
            string userNameDescriptionShow = properties.getAdaptorProperty("SalesOrderEcommerceUserCommentShow");
            string salesOrderStatus = properties.getAdaptorProperty("SalesOrderImportSaleStatus");
            string freightSurchargeCode = properties.getAdaptorProperty("SalesOrderFreightSurchargeCode");
            string setPaymentTerms = properties.getAdaptorProperty("SetPaymentTerms");
            string orderCategory = properties.getAdaptorProperty("OrderCategory");
            string useProductDescription = properties.getAdaptorProperty("UseOrderProductDesc");
            string displayTaxInclusive = properties.getAdaptorProperty("OrdersDisplayTaxInclusive");
            string productUID = properties.getAdaptorProperty("OrderLineTextProductUID");
            string taxcodeUID = properties.getAdaptorProperty("TaxcodeTaxFreeUID");

            // CRLF separates the lines of the multi-line shipping address sent as ShipToAddress.
            string descriptionNewLine = "\r\n";

            string contactName = "";
            if (!String.IsNullOrWhiteSpace(webDataOrder.deliveryContact))
            {
                contactName = webDataOrder.deliveryContact + descriptionNewLine;
            }

            string orgName = "";
            if (!String.IsNullOrWhiteSpace(webDataOrder.deliveryOrgName))
            {
                orgName = webDataOrder.deliveryOrgName + descriptionNewLine;
            }
            // The customer's own organisation name is used only when both the delivery
            // organisation and the delivery contact are blank.
            if (String.IsNullOrWhiteSpace(orgName) && String.IsNullOrWhiteSpace(contactName) && !String.IsNullOrWhiteSpace(webDataOrder.customerOrgName)) {
                orgName = webDataOrder.customerOrgName + descriptionNewLine;
            }

            // Blank parts are skipped, and region and postcode share one line. For example,
            // contact "Jo", address1 "1 Main St", region "NSW", postcode "2000" and country
            // "Australia" give "Jo\r\n1 Main St\r\nNSW 2000\r\nAustralia". A line break is always
            // added before the country, even when region and postcode are both blank.
            string shippingAddress = contactName + orgName + (!String.IsNullOrWhiteSpace(webDataOrder.deliveryAddress1) ? webDataOrder.deliveryAddress1 + descriptionNewLine : "") + (!String.IsNullOrWhiteSpace(webDataOrder.deliveryAddress2) ? webDataOrder.deliveryAddress2 + descriptionNewLine : "") + (!String.IsNullOrWhiteSpace(webDataOrder.deliveryAddress3) ? webDataOrder.deliveryAddress3 + descriptionNewLine : "") + (!String.IsNullOrWhiteSpace(webDataOrder.deliveryRegionName) ? webDataOrder.deliveryRegionName : "") + (!String.IsNullOrWhiteSpace(webDataOrder.deliveryPostcode) ? " " + webDataOrder.deliveryPostcode : "") + descriptionNewLine + webDataOrder.deliveryCountryName;
            string quote = "";

            // The quote marker comes from paymentStatus, not from paymentMethod, so a quote-status
            // order can still carry any accepted payment method.
            if (webDataOrder.paymentStatus == "QUOTE")
            {
                quote = "Q";
            }

            // Example: code "SO100", a quote, and purchase order "PO7" give "SO100Q-PO7", or
            // "SO100QDS-PO7" for a dropship. The value is cut to 20 characters wherever it is
            // sent, and the same cut is used for the payment lookup, so the lookup searches for
            // exactly the number that was stored.
            string orderNumber = webDataOrder.salesOrderCode + quote + "-" + webDataOrder.purchaseOrderNumber;

            if (webDataOrder.isDropship == "Y")
            {
                orderNumber = webDataOrder.salesOrderCode + quote + "DS-" + webDataOrder.purchaseOrderNumber;
            }

            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Setting payment method for MYOBAccountRight2016 Connector order.", "Order ID: " + webDataOrder.salesOrderNumber, MessageLogEvent.DEBUG);

            string paymentMethod = "";
            double paymentAmount = 0;
            string paymentDescription = "";

            //CREDIT
            if (webDataOrder.paymentMethod == ESDRecordOrderSale.PAYMENT_METHOD_CREDIT)
            {
                paymentMethod = "Web Credit";
                paymentAmount = Convert.ToDouble(webDataOrder.paymentAmount);
                paymentDescription = "Credit Card payment. ";
            } else if (webDataOrder.paymentMethod == ESDRecordOrderSale.PAYMENT_METHOD_PROPRIETARY)
            {
                paymentMethod = "Web " + webDataOrder.paymentProprietaryCode;
                paymentAmount = Convert.ToDouble(webDataOrder.paymentAmount);
                paymentDescription = webDataOrder.paymentProprietaryCode + " payment. ";
            }
            //ON ACCOUNT
            else if (webDataOrder.paymentMethod == ESDRecordOrderSale.PAYMENT_METHOD_ACCOUNT)
            {

            }
            //DIRECT DEPOSIT
            else if (webDataOrder.paymentMethod == ESDRecordOrderSale.PAYMENT_METHOD_DIRECTDEPOSIT)
            {
                paymentDescription = "Direct Deposit payment. ";
            }
            //QUOTE
            else if (webDataOrder.paymentMethod == ESDRecordOrderSale.PAYMENT_METHOD_QUOTE)
            {
                paymentDescription = "Web quote. ";
            }
            //NO PAYMENT ACCEPTED
            else
            {
                // Any other payment method returns here with an invalid-data status, before any
                // JSON is built or anything is posted.
                result.message = "The sales order cannot be imported since it does not contain a valid payment method. The payment method given was: " + webDataOrder.paymentMethod + ". The payment method must be " + ESDRecordOrderSale.PAYMENT_METHOD_CREDIT + ", " + ESDRecordOrderSale.PAYMENT_METHOD_PROPRIETARY + ", " + ESDRecordOrderSale.PAYMENT_METHOD_ACCOUNT + ", " + ESDRecordOrderSale.PAYMENT_METHOD_DIRECTDEPOSIT + " or " + ESDRecordOrderSale.PAYMENT_METHOD_QUOTE + ". Please update the payment method of the order before trying to import it again.";
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                return result;
            }

            // The user name is added only when the setting is exactly "Y". The sales rep below is
            // shown unless the setting is exactly "N", so a blank setting still shows it.
            if (!String.IsNullOrWhiteSpace(webDataOrder.eCommerceUserName) && userNameDescriptionShow == "Y")
            {
                userNameDescription = userNameDescriptionPrefix + webDataOrder.eCommerceUserName.Trim();
            }

            if (!String.IsNullOrWhiteSpace(webDataOrder.salesRepCode) && salesRepDescriptionShow != "N")
            {
                string salesRepFirstName = "";
                // Takes the last space-separated word of the rep's name, so "Jane Smith" gives
                // "Smith". A single-word name or a non-individual rep leaves only the prefix and a
                // trailing space.
                if (webDataOrder.salesRepIndividual == "Y" && webDataOrder.salesRepName.Split(' ').Length > 1)
                {
                    salesRepFirstName = webDataOrder.salesRepName.Split(' ')[webDataOrder.salesRepName.Split(' ').Length - 1];
                }
                salesRepDescription = salesRepDescriptionPrefix + salesRepFirstName + " ";
            }
            // The comment is the prefix, user name, sales rep, payment text and the order's
            // instructions joined in that order with no extra separators, then cut to 255
            // characters.
            string orderDescription = description + userNameDescription + salesRepDescription + paymentDescription + webDataOrder.instructions;

            //Build Sale Order and send to MYOB AccountRight.
            JObject orderData = new JObject();
            // Formatted without a time zone offset, so the value sent is the local time of the
            // machine running the connector.
            orderData["Date"] = epochDateTime.AddMilliseconds(webDataOrder.sentDate).ToLocalTime().ToString("yyyy-MM-ddTHH:mm:ss");
            // Each Substring with Math.Min leaves shorter values unchanged and cuts longer ones to
            // the field length. The source string must not be null, or the call throws before the
            // sale is posted.
            orderData["ShipToAddress"] = shippingAddress.Substring(0, Math.Min(shippingAddress.Length, 255)); //255
            orderData["CustomerPurchaseOrderNumber"] = orderNumber.Substring(0, Math.Min(orderNumber.Length, 20)); //20
            // The one tax-inclusive flag picks whether the header total and every line's UnitPrice
            // and Total use the inc-tax or ex-tax figures, keeping them consistent with
            // IsTaxInclusive.
            orderData["IsTaxInclusive"] = (displayTaxInclusive == "Y");
            orderData["TotalTax"] = webDataOrder.totalTax;
            if (displayTaxInclusive == "Y")
            {
                orderData["TotalAmount"] = webDataOrder.totalPriceIncTax;
            }
            else
            {
                orderData["TotalAmount"] = webDataOrder.totalPriceExTax;
            }
            orderData["Comment"] = orderDescription.Substring(0, Math.Min(orderDescription.Length, 255)); //255
            orderData["ShippingMethod"] = webDataOrder.shippingMethod.Substring(0, Math.Min(webDataOrder.shippingMethod.Length, 20)); //20
            orderData["DeliveryStatus"] = properties.getAdaptorProperty("OrderDeliveryStatus");
            // A Category object is added only when a category UID is configured; otherwise the key
            // is left out entirely.
            if (!String.IsNullOrWhiteSpace(orderCategory))
            {
                JObject category = new JObject();
                category["UID"] = orderCategory;
                orderData["Category"] = category;
            }

            JObject customerDetails = new JObject();
            customerDetails["UID"] = webDataOrder.keyCustomerAccountID.Substring(0, Math.Min(webDataOrder.keyCustomerAccountID.Length, 36)); //36
            customerDetails["Name"] = webDataOrder.customerAccountName.Substring(0, Math.Min(webDataOrder.customerAccountName.Length, 50)); //50
            customerDetails["DisplayID"] = webDataOrder.customerAccountCode.Substring(0, Math.Min(webDataOrder.customerAccountCode.Length, 15)); //15
            orderData["Customer"] = customerDetails;

            //Attach Salesperson if there is one.
            if (!String.IsNullOrWhiteSpace(webDataOrder.keySalesRepID))
            {
                JObject salesPersonDetails = new JObject();
                salesPersonDetails["UID"] = webDataOrder.keySalesRepID.Substring(0, Math.Min(webDataOrder.keySalesRepID.Length, 36)); //36
                salesPersonDetails["Name"] = webDataOrder.salesRepName.Substring(0, Math.Min(webDataOrder.salesRepName.Length, 30)); //30
                salesPersonDetails["DisplayID"] = webDataOrder.salesRepCode.Substring(0, Math.Min(webDataOrder.salesRepCode.Length, 15)); //15
                orderData["Salesperson"] = salesPersonDetails;
            }

            if (setPaymentTerms == "Y")
            {
                string rule = "";
                // Maps the configured codes "1" to "6" to AccountRight's payment-due rules. Any
                // other value leaves rule empty, and no Terms object is sent even though
                // SetPaymentTerms is "Y".
                switch (properties.getAdaptorProperty("PaymentTermsRule"))
                {
                    case "1": rule = "CashOnDelivery";
                        break;
                    case "2": rule = "PrePaid";
                        break;
                    case "3": rule = "InAGivenNumberOfDays";
                        break;
                    case "4": rule = "OnADayOfTheMonth";
                        break;
                    case "5": rule = "NumberOfDaysAfterEOM";
                        break;
                    case "6": rule = "DayOfMonthAfterEOM";
                        break;
                }
                if (!String.IsNullOrWhiteSpace(rule))
                {
                    JObject terms = new JObject();
                    terms["PaymentIsDue"] = rule;
                    terms["DiscountDate"] = properties.getAdaptorProperty("PaymentTermsDiscountDays");
                    terms["BalanceDueDate"] = properties.getAdaptorProperty("PaymentTermsDueDays");
                    terms["DiscountForEarlyPayment"] = properties.getAdaptorProperty("PaymentTermsEarlyDiscount");
                    terms["MonthlyChargeForLatePayment"] = properties.getAdaptorProperty("PaymentTermsLateCharge");
                    orderData["Terms"] = terms;
                }
            }
            
            //LINES
            JArray lines = new JArray();
            orderData["Lines"] = lines;
            // Lines of type "PRODUCT" become item lines. Every other line type becomes a
            // zero-priced text line that uses the configured placeholder product and tax-free tax
            // code.
            for (int t = 0; t < webDataOrder.lines.Count; t++)
            {
                if (webDataOrder.lines[t].lineType == "PRODUCT")
                {
                    JObject currentOrderLine = new JObject();
                    // Rounded to cents with halves going away from zero, so 10.005 becomes 10.01.
                    // Only Total uses these rounded values; UnitPrice is sent unrounded.
                    Decimal priceExTaxLineTotal = Math.Round(webDataOrder.lines[t].priceTotalExTax, 2, MidpointRounding.AwayFromZero);
                    Decimal priceIncTaxLineTotal = Math.Round(webDataOrder.lines[t].priceTotalIncTax, 2, MidpointRounding.AwayFromZero); 
                        
                    currentOrderLine["Type"] = "Transaction";
                    if (useProductDescription == "Y")
                    {
                        currentOrderLine["Description"] = webDataOrder.lines[t].productDescription.Substring(0, Math.Min(webDataOrder.lines[t].productDescription.Length, 255));
                    }
                    else
                    {
                        currentOrderLine["Description"] = webDataOrder.lines[t].productName.Substring(0, Math.Min(webDataOrder.lines[t].productName.Length, 255));
                    }
                    currentOrderLine["ShipQuantity"] = webDataOrder.lines[t].quantity;
                    currentOrderLine["UnitPrice"] = (displayTaxInclusive == "Y" ? webDataOrder.lines[t].priceIncTax : webDataOrder.lines[t].priceExTax);
                    currentOrderLine["Total"] = (displayTaxInclusive == "Y" ? priceIncTaxLineTotal : priceExTaxLineTotal);
                    if (displayTaxInclusive == "Y")
                    {
                        if (webDataOrder.lines[t].quantity > 0 && webDataOrder.lines[t].priceIncTax > 0)
                        {
                            // A discount is derived only when quantity and unit price are both
                            // positive and quantity × unit price differs from the rounded line
                            // total. For example, quantity 2 at 10.00 with a total of 18.00 gives
                            // -100×18/20 + 100 = 10 percent.
                            if (webDataOrder.lines[t].quantity * webDataOrder.lines[t].priceIncTax != priceIncTaxLineTotal)
                            {
                                // A zero or negative line total is sent as a 100 percent discount
                                // instead of being computed. The tax-inclusive branch rounds the
                                // percentage to 4 places, while the tax-exclusive branch below
                                // rounds it to 2.
                                if (priceIncTaxLineTotal > 0)
                                {
                                    decimal discount = ((-100 * priceIncTaxLineTotal) / (webDataOrder.lines[t].priceIncTax * webDataOrder.lines[t].quantity)) + 100;
                                    currentOrderLine["DiscountPercent"] = Math.Round(discount, 4, MidpointRounding.AwayFromZero);
                                } else
                                {
                                    currentOrderLine["DiscountPercent"] = 100;
                                }
                            }
                        }
                    } else
                    {
                        if (webDataOrder.lines[t].quantity > 0 && webDataOrder.lines[t].priceExTax > 0)
                        {
                            if (webDataOrder.lines[t].quantity * webDataOrder.lines[t].priceExTax != priceExTaxLineTotal)
                            {
                                if (priceExTaxLineTotal > 0)
                                {
                                    decimal discount = ((-100 * priceExTaxLineTotal) / (webDataOrder.lines[t].priceExTax * webDataOrder.lines[t].quantity)) + 100;
                                    currentOrderLine["DiscountPercent"] = Math.Round(discount, 2, MidpointRounding.AwayFromZero);
                                }
                                else
                                {
                                    currentOrderLine["DiscountPercent"] = 100;
                                }
                            }
                        }
                    }
                    JObject productDetails = new JObject();
                    productDetails["UID"] = webDataOrder.lines[t].keyProductID.Substring(0, Math.Min(webDataOrder.lines[t].keyProductID.Length, 36)); //36
                    productDetails["Number"] = webDataOrder.lines[t].productCode.Substring(0, Math.Min(webDataOrder.lines[t].productCode.Length, 30)); //30
                    productDetails["Name"] = webDataOrder.lines[t].productName.Substring(0, Math.Min(webDataOrder.lines[t].productName.Length, 30)); //30
                    currentOrderLine["Item"] = productDetails;
                    // Only the first tax on the line is used because of the break. A line with no
                    // taxes gets no TaxCode key at all.
                    foreach (var tax in webDataOrder.lines[t].taxes)
                    {
                        JObject taxCodeDetails = new JObject();
                        taxCodeDetails["UID"] = tax.keyTaxcodeID.Substring(0, Math.Min(tax.keyTaxcodeID.Length, 36)); //36
                        taxCodeDetails["Code"] = tax.taxcode.Substring(0, Math.Min(tax.taxcode.Length, 3)); //3
                        currentOrderLine["TaxCode"] = taxCodeDetails;
                        break;
                    }
                    lines.Add(currentOrderLine);
                } else
                {
                    // Text lines carry their description with quantity 1 and zero price and total.
                    // The productUID and taxcodeUID settings supply the item and tax code, and
                    // productUID must not be null for the Substring.
                    JObject currentOrderLine = new JObject();
                    currentOrderLine["Type"] = "Transaction";
                    currentOrderLine["Description"] = webDataOrder.lines[t].textDescription.Substring(0, Math.Min(webDataOrder.lines[t].textDescription.Length, 255));
                    currentOrderLine["ShipQuantity"] = 1;
                    currentOrderLine["UnitPrice"] = 0;
                    currentOrderLine["Total"] = 0;
                    JObject currentTaxCode = new JObject();
                    currentTaxCode["UID"] = taxcodeUID;
                    currentOrderLine["TaxCode"] = currentTaxCode;
                    JObject productDetails = new JObject();
                    productDetails["UID"] = productUID.Substring(0, Math.Min(productUID.Length, 36)); //36
                    productDetails["Number"] = "";
                    productDetails["Name"] = "";
                    currentOrderLine["Item"] = productDetails;
                    lines.Add(currentOrderLine);
                }
            }

            //Add Surcharges
            if (webDataOrder.surcharges.Count > 0)
            {
                // Surcharges follow the product lines, so their lines come after the product and
                // text lines in the Lines array.
                for (int t = 0; t < webDataOrder.surcharges.Count; t++)
                {
                    // A surcharge whose code equals the configured freight code goes into the
                    // header Freight and FreightTaxCode fields instead of becoming a line. An
                    // empty freight setting never matches, and a later matching surcharge
                    // overwrites an earlier one.
                    if (webDataOrder.surcharges[t].surchargeCode == freightSurchargeCode && !String.IsNullOrEmpty(freightSurchargeCode))
                    {
                        // Freight is rounded to cents the same way as line totals, using the
                        // inc-tax or ex-tax price according to the display flag.
                        orderData["Freight"] = Math.Round((displayTaxInclusive == "Y" ? webDataOrder.surcharges[t].priceIncTax : webDataOrder.surcharges[t].priceExTax), 2, MidpointRounding.AwayFromZero);
                        foreach (var tax in webDataOrder.surcharges[t].taxes)
                        {
                            JObject taxCodeDetails = new JObject();
                            taxCodeDetails["UID"] = tax.keyTaxcodeID.Substring(0, Math.Min(tax.keyTaxcodeID.Length, 36)); //36
                            taxCodeDetails["Code"] = tax.taxcode.Substring(0, Math.Min(tax.taxcode.Length, 3)); //3
                            orderData["FreightTaxCode"] = taxCodeDetails;
                            break;
                        }
                    }
                    else
                    {
                        // Other surcharges become single-quantity item lines identified by the
                        // surcharge key, code and label. As with products, Total is rounded but
                        // UnitPrice is not.
                        JObject currentOrderLine = new JObject();
                        Decimal priceExTaxLineTotal = Math.Round(webDataOrder.surcharges[t].priceExTax, 2, MidpointRounding.AwayFromZero);
                        Decimal priceIncTaxLineTotal = Math.Round(webDataOrder.surcharges[t].priceIncTax, 2, MidpointRounding.AwayFromZero);
                        currentOrderLine["Type"] = "Transaction";
                        currentOrderLine["Description"] = webDataOrder.surcharges[t].surchargeDescription.Substring(0, Math.Min(webDataOrder.surcharges[t].surchargeDescription.Length, 255));
                        currentOrderLine["ShipQuantity"] = 1;
                        currentOrderLine["UnitPrice"] = (displayTaxInclusive == "Y" ? webDataOrder.surcharges[t].priceIncTax : webDataOrder.surcharges[t].priceExTax);
                        currentOrderLine["Total"] = (displayTaxInclusive == "Y" ? priceIncTaxLineTotal : priceExTaxLineTotal);
                        JObject productDetails = new JObject();
                        productDetails["UID"] = webDataOrder.surcharges[t].keySurchargeID.Substring(0, Math.Min(webDataOrder.surcharges[t].keySurchargeID.Length, 36)); //36
                        productDetails["Number"] = webDataOrder.surcharges[t].surchargeCode.Substring(0, Math.Min(webDataOrder.surcharges[t].surchargeCode.Length, 30)); //30
                        productDetails["Name"] = webDataOrder.surcharges[t].surchargeLabel.Substring(0, Math.Min(webDataOrder.surcharges[t].surchargeLabel.Length, 30)); //30
                        currentOrderLine["Item"] = productDetails;
                        // As with product lines, only the first tax is attached, and a surcharge
                        // without taxes gets no TaxCode.
                        foreach(var tax in webDataOrder.surcharges[t].taxes)
                        {
                            JObject taxCodeDetails = new JObject();
                            taxCodeDetails["UID"] = tax.keyTaxcodeID.Substring(0, Math.Min(tax.keyTaxcodeID.Length, 36)); //36
                            taxCodeDetails["Code"] = tax.taxcode.Substring(0, Math.Min(tax.taxcode.Length, 3)); //3
                            currentOrderLine["TaxCode"] = taxCodeDetails;
                            break;
                        }
                        lines.Add(currentOrderLine);
                    }
                }
            }

            //Call AccountRight API.
            try { 
                // A status of "I" posts an invoice, and any other value posts a sales order. The
                // payment step later only handles "I" and "O" explicitly.
                string aURI = this.getWebServiceURI() + (salesOrderStatus == "I" ? "/Sale/Invoice/Item" : "/Sale/Order/Item");
                string exportPostData = orderData.ToString();
                string cfID = "";
                
                // The target URI and the full JSON body are passed to setDataImportMessage; its
                // return value is not used here.
                setDataImportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Order Sale", 105, "API URI: " + aURI + "\nPost Data:\n\n" + exportPostData);
                // cfID is passed by reference but is not read afterwards. HttpStatusCode.Created
                // and the configured environment are passed along with the body.
                var createOrderResult = postExportDataFromWebService(null, aURI, "Order Sale", exportPostData, properties.getAdaptorProperty("AccountRightEnvironment"), ref cfID, HttpStatusCode.Created);
                // Only a resultStatus of 1 from the post counts as success. Any other status is
                // reported as invalid data, with the helper's message when it has one.
                if (createOrderResult.resultStatus == 1)
                {
                    result.resultStatus = WebResultConstants.RESULT_SUCCESS;
                    result.message = "The sales order has been successfully imported.";
                }
                else
                {
                    if (createOrderResult.message != null)
                    {
                        result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                        result.message = createOrderResult.message.ToString();
                    } else
                    {
                        result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                        result.message = "Unable to understand the server response after uploading the sales order to the data source.";
                    }
                }
            }
            catch (Exception ex)
            {
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
                result.message = ex.Message;
            }

            //Process Payments
            if (result.resultStatus == 1 && (webDataOrder.paymentMethod == ESDRecordOrderSale.PAYMENT_METHOD_CREDIT || webDataOrder.paymentMethod == ESDRecordOrderSale.PAYMENT_METHOD_PROPRIETARY) && webDataOrder.paymentAmount > 0)
            {
                //Work out if payment should be for Invoice or Sales Order.
                
                var tmpOrderCustomerAccountTrans = getCustomerAccountRecords(webDataOrder.keyCustomerAccountID, (salesOrderStatus == "I" ? "INVOICE" : "ORDER_SALE"), 0, 0, 0, 1, "Y", orderNumber.Substring(0, Math.Min(orderNumber.Length, 20)), "", "customerponumber");
                if (tmpOrderCustomerAccountTrans.resultStatus == 1)
                {
                    // The payment copies the order's currency, dates, customer, amount, method,
                    // receipt and ecommerce user details. The reference is the same truncated
                    // order number used for the lookup.
                    ESDRecordCustomerAccountPayment tmpEntry = new ESDRecordCustomerAccountPayment();
                    tmpEntry.currencyCode = webDataOrder.currencyISOCode;
                    tmpEntry.creationDate = webDataOrder.sentDate;
                    tmpEntry.paymentDate = webDataOrder.sentDate;
                    tmpEntry.customerAccountCode = webDataOrder.customerAccountCode;
                    tmpEntry.keyCustomerAccountID = webDataOrder.keyCustomerAccountID;
                    tmpEntry.paymentAmount = webDataOrder.paymentAmount;
                    tmpEntry.paymentMethod = webDataOrder.paymentMethod;
                    tmpEntry.paymentReceipt = webDataOrder.paymentReceipt;
                    tmpEntry.referenceNumber = orderNumber.Substring(0, Math.Min(orderNumber.Length, 20));
                    tmpEntry.eCommerceSystemID = webDataOrder.eCommerceSystemID;
                    tmpEntry.eCommerceUserID = webDataOrder.eCommerceUserID;
                    tmpEntry.eCommerceUserName = webDataOrder.eCommerceUserName;

                    List<ESDRecordCustomerAccountPaymentRecord> paymentRecordsTmp = new List<ESDRecordCustomerAccountPaymentRecord>();
                    tmpEntry.records = paymentRecordsTmp;

                    bool paymentRecordAdded = false;

                    // Every matching transaction gets a payment record for the full payment
                    // amount, so if two transactions match the number, each is assigned the whole
                    // amount.
                    if (salesOrderStatus == "I" && tmpOrderCustomerAccountTrans.invoiceRecords.Length > 0)
                    {
                        foreach (ESDRecordCustomerAccountEnquiryInvoice tmpInvoiceRecord in tmpOrderCustomerAccountTrans.invoiceRecords)
                        {
                            ESDRecordCustomerAccountPaymentRecord tmpPayRecord = new ESDRecordCustomerAccountPaymentRecord();
                            tmpPayRecord.keyRecordID = tmpInvoiceRecord.keyInvoiceID;
                            tmpPayRecord.recordID = tmpInvoiceRecord.invoiceID;
                            tmpPayRecord.recordType = "INVOICE";
                            tmpPayRecord.amount = webDataOrder.paymentAmount;
                            paymentRecordsTmp.Add(tmpPayRecord);
                        }
                        paymentRecordAdded = true;
                    }
                    else if (salesOrderStatus == "O" && tmpOrderCustomerAccountTrans.orderSaleRecords.Length > 0)
                    {
                        foreach (ESDRecordCustomerAccountEnquiryOrderSale tmpOrderSaleRecord in tmpOrderCustomerAccountTrans.orderSaleRecords)
                        {
                            ESDRecordCustomerAccountPaymentRecord tmpPayRecord = new ESDRecordCustomerAccountPaymentRecord();
                            tmpPayRecord.keyRecordID = tmpOrderSaleRecord.keyOrderSaleID;
                            tmpPayRecord.recordID = tmpOrderSaleRecord.orderID;
                            tmpPayRecord.recordType = "ORDER_SALE";
                            tmpPayRecord.amount = webDataOrder.paymentAmount;
                            paymentRecordsTmp.Add(tmpPayRecord);
                        }
                        paymentRecordAdded = true;
                    }

                    if (paymentRecordAdded)
                    {
                        // importCustomerAccountPayment posts the assembled payment. Success or
                        // failure is only reported through setDataImportMessage with codes 101 or
                        // 104.
                        var paymentResult = importCustomerAccountPayment(tmpEntry);
                        paymentRecordAdded = true;
                        if (paymentResult.resultStatus == 1)
                        {
                            setDataImportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Order Sale", 101, "Sales order payment successfully processed for the order");
                        }
                        else
                        {
                            setDataImportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Order Sale", 104, "Sales order payment failed to import. Error: " + paymentResult.message);
                        }
                    }
                }
            }

            // Returns the outcome of the sale post alone; a payment failure leaves a successful
            // result unchanged.
            return result;
        }

        #endregion

        #endregion

    }
}
