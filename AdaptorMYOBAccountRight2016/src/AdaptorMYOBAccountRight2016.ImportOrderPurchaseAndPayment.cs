/*
 * Turns ecommerce purchase order and customer account payment records into JSON payloads and posts
 * them to an accounting web service. The purchase order becomes a purchase bill or purchase order.
 * The payment becomes a customer payment applied to invoices or orders. Both methods start from an
 * unknown-error result and read adaptor properties to shape the payload. They build it with
 * Newtonsoft.Json, send it through postExportDataFromWebService, and turn the response status into
 * a success or invalid-data result. An exception raised while posting becomes a processing error
 * that carries the exception message.
 */
using System;
using System.Net;
using System.Web;
using EcommerceStandardsDocuments;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AdaptorMYOBAccountRight2016
{
    public partial class AdaptorMYOBAccountRight2016 : ConnectorLibrary.Adaptor
    {
        /// <summary>
        /// Builds one bill object in stages: header fields (date, address, invoice number, totals,
        /// memo, supplier, optional category and terms), then one line per order line, then each
        /// surcharge as either header freight or another line. It posts to /Purchase/Bill/Item or
        /// /Purchase/Order/Item and expects HTTP 201 Created. It returns early with invalid data,
        /// before anything is built, when the payment method is not recognised.
        /// </summary>
        public override ESDocument importOrderPurchase(ESDRecordOrderPurchase esRecordPurchaseOrder)
        {
            // assume the data cannot be imported
            ESDocument result = new ESDocument(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, setDataImportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Order Purchase", 105, ""));

            // create the variables to hold adaptor property values
            string eCommerceUserStr = "";
            string purchaserStr = "";
            // Most of these flags count as on only when they equal "Y" exactly, so an empty or
            // missing property means off. POPurchaserCommentShow is the exception: it is on unless
            // it equals "N".
            string poDescriptionPrefix = properties.getAdaptorProperty("PODescriptionPrefix");
            string poPurchaserPrefix = properties.getAdaptorProperty("POPurchaserPrefix");
            string poPurchaserShow = properties.getAdaptorProperty("POPurchaserCommentShow");
            string poEcommerceUserPrefix = properties.getAdaptorProperty("POEcommerceUserPrefix");
            string poEcommerceUserShow = properties.getAdaptorProperty("POEcommerceUserCommentShow");
            string poImportStatus = properties.getAdaptorProperty("POImportPurchaseStatus");
            string poFreightSurchargeCode = properties.getAdaptorProperty("POFreightSurchargeCode");
            string poSetPaymentTerms = properties.getAdaptorProperty("POSetPaymentTerms");
            string poCategory = properties.getAdaptorProperty("POCategory");
            string poUseOrderProductDesc = properties.getAdaptorProperty("POUseOrderProductDesc");
            string poDisplayInclusive = properties.getAdaptorProperty("PODisplayTaxInclusive");
            string productUIDStr = properties.getAdaptorProperty("OrderLineTextProductUID");
            string taxFreeUIDStr = properties.getAdaptorProperty("TaxcodeTaxFreeUID");

            // set the purchase/quote note
            string quoteAppendage = "";
            // A quote gets a "Q" marker in the supplier invoice number, so a quote and an order
            // for the same codes give different numbers.
            if (esRecordPurchaseOrder.paymentStatus == "QUOTE")
            {
                quoteAppendage = "Q";
            }
            string poNumber = esRecordPurchaseOrder.purchaseOrderCode + quoteAppendage + "-" + esRecordPurchaseOrder.salesOrderNumber; // the invoice number must be unique,
            if (esRecordPurchaseOrder.isDropship == "Y")
            {
                // A dropship order adds "DS" before the dash. Example: "PO7DS-123", or
                // "PO7QDS-123" for a quote.
                poNumber = esRecordPurchaseOrder.purchaseOrderCode + quoteAppendage + "DS-" + esRecordPurchaseOrder.salesOrderNumber; // the invoice number must be unique,
            }

            // PO shipping address
            string deliveryContactName = "";
            // Each non-blank part is followed by CRLF, and blank parts are dropped entirely. The
            // country is appended last with no check and no trailing break. Example: contact
            // "Receiving", address1 "1 Main St", country "Australia" give "Receiving\r\n1 Main
            // St\r\nAustralia".
            string lineBreak = "\r\n";
            if (!string.IsNullOrWhiteSpace(esRecordPurchaseOrder.deliveryContact))
                deliveryContactName = esRecordPurchaseOrder.deliveryContact + lineBreak;
            string deliveryOrgName = "";
            if (!string.IsNullOrWhiteSpace(esRecordPurchaseOrder.deliveryOrgName))
                deliveryOrgName = esRecordPurchaseOrder.deliveryOrgName + lineBreak;
            string dAddress = deliveryContactName +
                              deliveryOrgName +
                              (string.IsNullOrWhiteSpace(esRecordPurchaseOrder.deliveryAddress1) ? "" : esRecordPurchaseOrder.deliveryAddress1 + lineBreak) +
                              (string.IsNullOrWhiteSpace(esRecordPurchaseOrder.deliveryAddress2) ? "" : esRecordPurchaseOrder.deliveryAddress2 + lineBreak) +
                              (string.IsNullOrWhiteSpace(esRecordPurchaseOrder.deliveryAddress3) ? "" : esRecordPurchaseOrder.deliveryAddress3 + lineBreak) +
                              (string.IsNullOrWhiteSpace(esRecordPurchaseOrder.deliveryRegionName) ? "" : esRecordPurchaseOrder.deliveryRegionName + lineBreak) +
                              (string.IsNullOrWhiteSpace(esRecordPurchaseOrder.deliveryPostcode) ? "" : esRecordPurchaseOrder.deliveryPostcode + lineBreak) +
                              (esRecordPurchaseOrder.deliveryCountryName);


            // get the payment method string and payment amount that will be used for the memo field
            ConnectorLibrary.MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Setting payment method for MYOBAccountRight2016 Connector order.", "Order ID: " + esRecordPurchaseOrder.purchaseOrderNumber, ConnectorLibrary.MessageLogEvent.DEBUG);
            string paymentMethodString = "";

            double paymentAmount = 0;
            string paymentMethodDesc = "";
            // Sets the payment text for the memo. Credit and proprietary payments also read
            // paymentAmount as a double. An account payment leaves the text empty. Any value other
            // than the five constants ends the import here with invalid data.
            if (esRecordPurchaseOrder.paymentMethod == ESDRecordOrderPurchase.PAYMENT_METHOD_CREDIT)
            {
                paymentMethodString = "Web Credit";
                paymentAmount = Convert.ToDouble(esRecordPurchaseOrder.paymentAmount);
                paymentMethodDesc = "Credit Card payment. ";
            }
            else if (esRecordPurchaseOrder.paymentMethod == ESDRecordOrderPurchase.PAYMENT_METHOD_PROPRIETARY)
            {
                // The proprietary code is used as given in the memo text. Example: code "PayLater"
                // gives "PayLater payment. ".
                paymentMethodString = "Web " + esRecordPurchaseOrder.paymentProprietaryCode;
                paymentAmount = Convert.ToDouble(esRecordPurchaseOrder.paymentAmount);
                paymentMethodDesc = esRecordPurchaseOrder.paymentProprietaryCode + " payment. ";
            }
            else if (esRecordPurchaseOrder.paymentMethod == ESDRecordOrderPurchase.PAYMENT_METHOD_ACCOUNT)
            {
            }
            else if (esRecordPurchaseOrder.paymentMethod == ESDRecordOrderPurchase.PAYMENT_METHOD_DIRECTDEPOSIT)
            {
                paymentMethodDesc = "Direct Deposit payment. ";
            }
            else if (esRecordPurchaseOrder.paymentMethod == ESDRecordOrderPurchase.PAYMENT_METHOD_QUOTE)
            {
                paymentMethodDesc = "Web quote. ";
            }
            else
            {
                // The message names the rejected value and all five accepted constants, so the
                // caller can correct the order before retrying.
                result.message = "The purchase order cannot be imported since it does not contain a valid payment method. The payment method given was: " + esRecordPurchaseOrder.paymentMethod + ". The payment method must be " + ESDRecordOrderPurchase.PAYMENT_METHOD_CREDIT + ", " + ESDRecordOrderPurchase.PAYMENT_METHOD_PROPRIETARY + ", " + ESDRecordOrderPurchase.PAYMENT_METHOD_ACCOUNT + ", " + ESDRecordOrderPurchase.PAYMENT_METHOD_DIRECTDEPOSIT + " or " + ESDRecordOrderPurchase.PAYMENT_METHOD_QUOTE + ". Please update the payment method of the order before trying to import it again.";
                result.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                return result;
            }

            // set up the eCommerceUserString and PurchaseOrderString for inclusion in the memo field
            if (!string.IsNullOrWhiteSpace(esRecordPurchaseOrder.eCommerceUserName) && poEcommerceUserShow == "Y")
            {
                // The prefix and the trimmed user name are joined with no separator and no
                // trailing space. Any spacing must come from the POEcommerceUserPrefix property
                // itself.
                eCommerceUserStr = poEcommerceUserPrefix + esRecordPurchaseOrder.eCommerceUserName.Trim();
            }
            // if there is a purchaser code then use it
            if (!string.IsNullOrWhiteSpace(esRecordPurchaseOrder.purchaserCode) && poPurchaserShow != "N")
            {
                // use the last word in the purchaserName, which will typically be a surname
                string nameToShow = "";
                // Only individual purchasers with more than one space-separated word show a name.
                // Example: "Anna Lee Brown" splits into three words, and index 2 gives "Brown". A
                // single-word or organisation name leaves nameToShow empty, so purchaserStr is
                // just the prefix plus a space.
                if (esRecordPurchaseOrder.purchaserIndividual == "Y" && esRecordPurchaseOrder.purchaserName.Split(' ').Length > 1)
                {
                    nameToShow = esRecordPurchaseOrder.purchaserName.Split(' ')[esRecordPurchaseOrder.purchaserName.Split(' ').Length - 1];
                }
                purchaserStr = poPurchaserPrefix + nameToShow + " ";
            }

            // set the memo used for the comment
            string memo = poDescriptionPrefix + eCommerceUserStr + purchaserStr + paymentMethodDesc + esRecordPurchaseOrder.instructions;

            JObject billObject = new JObject();
            // sentDate is milliseconds added to epochDateTime. The result is converted to local
            // time and formatted without an offset, so the date posted depends on the machine's
            // time zone.
            billObject["Date"] = epochDateTime.AddMilliseconds(esRecordPurchaseOrder.sentDate).ToLocalTime().ToString("yyyy-MM-ddTHH:mm:ss");
            // Math.Min keeps Substring within bounds when the text is already shorter than the
            // limit. Text longer than 255 characters is cut at 255.
            billObject["ShipToAddress"] = dAddress.Substring(0, Math.Min(dAddress.Length, 255));
            billObject["SupplierInvoiceNumber"] = poNumber.Substring(0, Math.Min(poNumber.Length, 20));
            // The same "Y" test chooses between inclusive and exclusive amounts for TotalAmount,
            // line unit prices, line totals and freight. All of these stay on one tax basis,
            // matching IsTaxInclusive.
            billObject["IsTaxInclusive"] = (poDisplayInclusive == "Y");
            billObject["TotalTax"] = esRecordPurchaseOrder.totalTax;
            if (poDisplayInclusive == "Y")
            {
                billObject["TotalAmount"] = esRecordPurchaseOrder.totalPriceIncTax;
            }
            else
            {
                billObject["TotalAmount"] = esRecordPurchaseOrder.totalPriceExTax;
            }
            billObject["Comment"] = memo.Substring(0, Math.Min(memo.Length, 255));

            // shipping method
            billObject["ShippingMethod"] = esRecordPurchaseOrder.shippingMethod.Substring(0, Math.Min(esRecordPurchaseOrder.shippingMethod.Length, 20));

            // delivery status
            billObject["DeliveryStatus"] = properties.getAdaptorProperty("PODeliveryStatus");

            // category
            if (!string.IsNullOrWhiteSpace(poCategory))
            {
                // The Category reference is added only when POCategory is not blank, and its UID
                // is passed untruncated.
                JObject category = new JObject();
                category["UID"] = poCategory;
                billObject["Category"] = category;
            }

            // supplier accounts
            JObject supplierAccount = new JObject();
            // Supplier fields are capped at 36 characters for the UID, 50 for the name and 15 for
            // the display code.
            supplierAccount["UID"] = esRecordPurchaseOrder.keySupplierAccountID.Substring(0, Math.Min(esRecordPurchaseOrder.keySupplierAccountID.Length, 36));
            supplierAccount["Name"] = esRecordPurchaseOrder.supplierAccountName.Substring(0, Math.Min(esRecordPurchaseOrder.supplierAccountName.Length, 50));
            supplierAccount["DisplayID"] = esRecordPurchaseOrder.supplierAccountCode.Substring(0, Math.Min(esRecordPurchaseOrder.supplierAccountCode.Length, 15));
            billObject["Supplier"] = supplierAccount;

            // Terms are sent only when POSetPaymentTerms is "Y" and POPaymentTermsRule is "1" to
            // "6". Any other rule leaves paymentIsDue empty, and the Terms object is omitted.
            if (poSetPaymentTerms == "Y")
            {
                string paymentIsDue = "";

                switch (properties.getAdaptorProperty("POPaymentTermsRule"))
                {
                    case "1":
                        paymentIsDue = "CashOnDelivery";
                        break;
                    case "2":
                        paymentIsDue = "PrePaid";
                        break;
                    case "3":
                        paymentIsDue = "InAGivenNumberOfDays";
                        break;
                    case "4":
                        paymentIsDue = "OnADayOfTheMonth";
                        break;
                    case "5":
                        paymentIsDue = "NumberOfDaysAfterEOM";
                        break;
                    case "6":
                        paymentIsDue = "DayOfMonthAfterEOM";
                        break;
                    default:
                        break;
                }
                if (!string.IsNullOrWhiteSpace(paymentIsDue))
                {
                    JObject terms = new JObject();
                    terms["PaymentIsDue"] = paymentIsDue;
                    // Discount days, due days and early-payment discount are copied as property
                    // strings, with no parsing or range check.
                    terms["DiscountDate"] = properties.getAdaptorProperty("POPaymentTermsDiscountDays");
                    terms["BalanceDueDate"] = properties.getAdaptorProperty("POPaymentTermsDueDays");
                    terms["DiscountForEarlyPayment"] = properties.getAdaptorProperty("POPaymentTermsEarlyDiscount");
                    billObject["Terms"] = terms;
                }
            }

            // create Lines array
            JArray lines = new JArray();
            // The new array has no parent yet, so it is attached itself rather than copied. Lines
            // added later in the loops therefore appear in billObject.
            billObject["Lines"] = lines;

            // get the order lines
            for (int l = 0; l < esRecordPurchaseOrder.lines.Count; l++)
            {
                // if the line is a product
                if (esRecordPurchaseOrder.lines[l].lineType == "PRODUCT")
                {
                    // create a transaction line, containing an item, with an associated tax code
                    JObject line = new JObject();
                    // Totals are rounded to 2 places away from zero. Example: 10.125 becomes
                    // 10.13, where the default banker's rounding would give 10.12.
                    decimal totalExTax = Math.Round(esRecordPurchaseOrder.lines[l].priceTotalExTax, 2,MidpointRounding.AwayFromZero);
                    decimal totalIncTax = Math.Round(esRecordPurchaseOrder.lines[l].priceTotalIncTax, 2, MidpointRounding.AwayFromZero);

                    line["Type"] = "Transaction";
                    if (poUseOrderProductDesc == "Y")
                    {
                        line["Description"] = esRecordPurchaseOrder.lines[l].productDescription.Substring(0, Math.Min(esRecordPurchaseOrder.lines[l].productDescription.Length, 255));
                    }
                    else
                    {
                        line["Description"] = esRecordPurchaseOrder.lines[l].productName.Substring(0, Math.Min(esRecordPurchaseOrder.lines[l].productName.Length, 255));
                    }
                    // UnitPrice below is sent unrounded, while Total uses the rounded value. The
                    // two can differ in the third decimal place.
                    line["ShipQuantity"] = esRecordPurchaseOrder.lines[l].quantity;
                    line["UnitPrice"] = (poDisplayInclusive == "Y" ? esRecordPurchaseOrder.lines[l].priceIncTax : esRecordPurchaseOrder.lines[l].priceExTax);
                    line["Total"] = (poDisplayInclusive == "Y" ? totalIncTax : totalExTax);

                    // setup item
                    JObject itemLine = new JObject();
                    // The item reference is capped at 36 characters for the UID, 30 for the number
                    // and 30 for the name. The name is cut to 30 even when the line description
                    // used the full name up to 255.
                    itemLine["UID"] = esRecordPurchaseOrder.lines[l].keyProductID.Substring(0, Math.Min(esRecordPurchaseOrder.lines[l].keyProductID.Length, 36));
                    itemLine["Number"] = esRecordPurchaseOrder.lines[l].productCode.Substring(0, Math.Min(esRecordPurchaseOrder.lines[l].productCode.Length, 30));
                    itemLine["Name"] = esRecordPurchaseOrder.lines[l].productName.Substring(0, Math.Min(esRecordPurchaseOrder.lines[l].productName.Length, 30));
                    line["Item"] = itemLine;

                    // setup tax code for item
                    foreach (ESDRecordOrderLineTax tax in esRecordPurchaseOrder.lines[l].taxes)
                    {
                        // A line with an empty taxes collection gets no TaxCode key at all. The
                        // UID is capped at 36 characters and the code at 3.
                        JObject taxCode = new JObject();
                        taxCode["UID"] = tax.keyTaxcodeID.Substring(0, Math.Min(tax.keyTaxcodeID.Length, 36));
                        taxCode["Code"] = tax.taxcode.Substring(0, Math.Min(tax.taxcode.Length, 3));
                        line["TaxCode"] = taxCode;
                        break; // assume only one tax applies
                    }

                    // add the line to the array
                    lines.Add(line);
                }
                else // use the adaptor default product for adding a text line
                {
                    // create a transaction line, containing an item, with zero totals
                    JObject line = new JObject();

                    // Any lineType other than "PRODUCT" takes this path. The line has quantity 1,
                    // zero price and total, the tax-free code, and the OrderLineTextProductUID
                    // item. Description is set only when POUseOrderProductDesc is "Y".
                    line["Type"] = "Transaction";
                    if (poUseOrderProductDesc == "Y")
                    {
                        line["Description"] = esRecordPurchaseOrder.lines[l].textDescription.Substring(0, Math.Min(esRecordPurchaseOrder.lines[l].textDescription.Length, 255));
                    }
                    line["ShipQuantity"] = 1;
                    line["UnitPrice"] = 0;
                    line["Total"] = 0;

                    // use the adaptor defaults for the tax exempt code
                    JObject taxCode = new JObject();
                    // The tax-free UID goes in as read from the property, without the 36-character
                    // cap that is applied to the item UID.
                    taxCode["UID"] = taxFreeUIDStr;
                    line["TaxCode"] = taxCode;

                    // use the adaptor defaults for the item UID
                    JObject itemLine = new JObject();
                    itemLine["UID"] = productUIDStr.Substring(0, Math.Min(productUIDStr.Length, 36));
                    itemLine["Number"] = "";
                    itemLine["Name"] = "";
                    line["Item"] = itemLine;

                    // add the line to the array
                    lines.Add(line);
                }
            }

            // get the surcharges/freight lines
            for (int s = 0; s < esRecordPurchaseOrder.surcharges.Count; s++)
            {
                // if the surchage is a freight surcharge and there is a matching freight code set in the adaptor properties
                if (esRecordPurchaseOrder.surcharges[s].surchargeCode == poFreightSurchargeCode && !String.IsNullOrEmpty(poFreightSurchargeCode))
                {
                    // create a freight entry on the order
                    billObject["Freight"] = Math.Round(poDisplayInclusive == "Y" ? esRecordPurchaseOrder.surcharges[s].priceIncTax : esRecordPurchaseOrder.surcharges[s].priceExTax, 2, MidpointRounding.AwayFromZero);

                    // add the tax
                    foreach (ESDRecordOrderLineTax tax in esRecordPurchaseOrder.surcharges[s].taxes)
                    {
                        // A matching surcharge becomes bill-level Freight and FreightTaxCode, not
                        // a line. If several surcharges match the code, each one overwrites
                        // Freight, so the last match's rounded amount is posted.
                        JObject taxCode = new JObject();
                        taxCode["UID"] = tax.keyTaxcodeID.Substring(0, Math.Min(tax.keyTaxcodeID.Length, 36));
                        taxCode["Code"] = tax.taxcode.Substring(0, Math.Min(tax.taxcode.Length, 3));
                        billObject["FreightTaxCode"] = taxCode;
                        break; // assume only one tax applies
                    }

                }
                else
                {
                    // else the surcharge will be represented as a line

                    // create a transaction line, containing an item, with an associated tax code
                    JObject line = new JObject();
                    // This branch runs for every non-freight surcharge, and for all surcharges
                    // when POFreightSurchargeCode is empty. Each one becomes a single-quantity
                    // line. Example: a priceExTax of 4.995 gives a Total of 5.00, while UnitPrice
                    // keeps 4.995.
                    decimal priceTotalExTax = Math.Round(esRecordPurchaseOrder.surcharges[s].priceExTax, 2, MidpointRounding.AwayFromZero);
                    decimal priceTotalIncTax = Math.Round(esRecordPurchaseOrder.surcharges[s].priceIncTax, 2, MidpointRounding.AwayFromZero);

                    line["Type"] = "Transaction";
                    line["Description"] = esRecordPurchaseOrder.surcharges[s].surchargeDescription.Substring(0, Math.Min(esRecordPurchaseOrder.surcharges[s].surchargeDescription.Length, 255));
                    line["ShipQuantity"] = 1;
                    line["UnitPrice"] = (poDisplayInclusive == "Y" ? esRecordPurchaseOrder.surcharges[s].priceIncTax : esRecordPurchaseOrder.surcharges[s].priceExTax);
                    line["Total"] = (poDisplayInclusive == "Y" ? priceTotalIncTax : priceTotalExTax);

                    // setup item
                    JObject itemLine = new JObject();
                    // The surcharge's key, code and label fill the item reference, with the same
                    // 36, 30 and 30 character caps used for product items.
                    itemLine["UID"] = esRecordPurchaseOrder.surcharges[s].keySurchargeID.Substring(0, Math.Min(esRecordPurchaseOrder.surcharges[s].keySurchargeID.Length, 36));
                    itemLine["Number"] = esRecordPurchaseOrder.surcharges[s].surchargeCode.Substring(0, Math.Min(esRecordPurchaseOrder.surcharges[s].surchargeCode.Length, 30));
                    itemLine["Name"] = esRecordPurchaseOrder.surcharges[s].surchargeLabel.Substring(0, Math.Min(esRecordPurchaseOrder.surcharges[s].surchargeLabel.Length, 30));
                    line["Item"] = itemLine;

                    // setup tax code for item
                    foreach (ESDRecordOrderLineTax tax in esRecordPurchaseOrder.surcharges[s].taxes)
                    {
                        JObject taxCode = new JObject();
                        taxCode["UID"] = tax.keyTaxcodeID.Substring(0, Math.Min(tax.keyTaxcodeID.Length, 36));
                        taxCode["Code"] = tax.taxcode.Substring(0, Math.Min(tax.taxcode.Length, 3));
                        line["TaxCode"] = taxCode;
                        break; // assume only one tax applies
                    }

                    // add the line to the array
                    lines.Add(line);
                }
            }

            // write the purchase order to the web service
            try
            {
                // POImportPurchaseStatus "B" posts a bill; any other value, including empty, posts
                // an order. Example: "B" gives base + "/Purchase/Bill/Item".
                string poType = poImportStatus == "B" ? "Bill":"Order";
                string url = getWebServiceURI() + "/Purchase/"+ poType + "/Item";
                string data = billObject.ToString();
                string returnData = "";

                setDataImportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Order Purchase", 105, "API URI: " + url + " Post Body: " + data);

                // HttpStatusCode.Created is passed as the expected status, and any response body
                // comes back through returnData.
                ConnectorLibrary.WebResultHTTPResponse webResponse = postExportDataFromWebService(null, url, "Order Purchase", data, properties.getAdaptorProperty("AccountRightEnvironment"), ref returnData, HttpStatusCode.Created);

                // Only resultStatus 1 counts as success. Every other status is reported as invalid
                // data, using the web response message when there is one and a generic message
                // otherwise.
                if (webResponse.resultStatus == 1)
                {
                    result.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_SUCCESS;
                    result.message = "The purchase order has been successfully imported.";
                }
                else
                {
                    if (webResponse.message != null)
                    {
                        result.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                        result.message = webResponse.message.ToString();
                    }
                    else
                    {
                        result.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                        result.message = "Unable to understand the server response after uploading the purchase order to the data source.";
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception thrown while building the URL or posting becomes a processing
                // error, with the exception text as the message.
                result.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
                result.message = e.Message;
            }

            // return the result of the importOrderPurchase
            return result;
        }

        /// <summary>
        /// Builds a customer payment into the deposit account set in the properties, with one
        /// applied line per payment record, and posts it to
        /// /Sale/CustomerPayment/RecordWithDiscountsAndFees. This endpoint is expected to answer
        /// HTTP 200 OK. The payload has no discounts, fees or finance charges.
        /// </summary>
        public override ESDocument importCustomerAccountPayment(ESDRecordCustomerAccountPayment customerAccountPayment)
        {
            // assume the data cannot be imported
            ESDocument result = new ESDocument(ConnectorLibrary.WebResultConstants.RESULT_ERROR_UNKNOWN, setDataImportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 105, ""));

            // create the variables to hold adaptor property values
            string depositGLAccountUIDStr = properties.getAdaptorProperty("DepositGLAccount");
            // The property name is read exactly as spelled here. Its value goes straight into
            // DepositTo.
            string depositGLAccountTypeStr = properties.getAdaptorProperty("PaymentGLAccountDespositType");

            // create the data needed to upload to the service
            JObject cpObject = new JObject();
            cpObject["DepositTo"] = depositGLAccountTypeStr;
            // paymentDate is converted the same way as the purchase order date: milliseconds from
            // epochDateTime, shifted to local time and formatted without an offset.
            cpObject["Date"] = epochDateTime.AddMilliseconds(customerAccountPayment.paymentDate).ToLocalTime().ToString("yyyy-MM-ddTHH:mm:ss");
            cpObject["FinanceCharge"] = 0;
            // The receipt is prefixed with "Receipt: ". Example: receipt "R100" gives the memo
            // "Receipt: R100".
            cpObject["Memo"] = "Receipt: " + customerAccountPayment.paymentReceipt;

            JObject depositGLAccount = new JObject();
            // The deposit account UID is capped at 36 characters. If the property is empty, an
            // empty UID is sent.
            depositGLAccount["UID"] = depositGLAccountUIDStr.Substring(0, Math.Min(depositGLAccountUIDStr.Length, 36));
            cpObject["Account"] = depositGLAccount;

            JObject customerAccount = new JObject();
            // The customer UID is capped at 36 characters, like the other UIDs in this file.
            customerAccount["UID"] = customerAccountPayment.keyCustomerAccountID.Substring(0, Math.Min(customerAccountPayment.keyCustomerAccountID.Length, 36));
            cpObject["Customer"] = customerAccount;

            // create lines array
            JArray cpLines = new JArray();
            cpObject["Lines"] = cpLines;

            // get the sales/invoice lines
            for (int s = 0; s < customerAccountPayment.records.Count; s++)
            {
                // create a transaction line for the invoice or order
                JObject line = new JObject();
                // Each applied amount is rounded to 2 places away from zero, and DiscountApplied
                // is always 0. Example: 99.995 is applied as 100.00.
                decimal priceTotal = Math.Round(customerAccountPayment.records[s].amount, 2, MidpointRounding.AwayFromZero);

                // invoice or order sale
                JObject sale = new JObject();
                // The sale UID is passed as given, without the 36-character cap used elsewhere.
                sale["UID"] = customerAccountPayment.records[s].keyRecordID;

                line["Sale"] = sale;
                line["AmountApplied"] = priceTotal;
                line["DiscountApplied"] = 0;
                // Each line is an invoice unless its recordType is exactly "ORDER_SALE". Any other
                // value, including empty, stays "Invoice".
                line["Type"] = "Invoice";

                // is this an order?
                if (customerAccountPayment.records[s].recordType == "ORDER_SALE")
                {
                    line["Type"] = "Order";
                }

                cpLines.Add(line);
            }

            // write the customer account payment to the web service
            try
            {
                string url = getWebServiceURI() + "/Sale/CustomerPayment/RecordWithDiscountsAndFees";
                string data = cpObject.ToString();
                string returnData = "";

                setDataImportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Customer Account Payment", 105, "API URI: " + url);

                // Unlike the purchase order post, HttpStatusCode.OK is the expected status here.
                ConnectorLibrary.WebResultHTTPResponse webResponse = postExportDataFromWebService(null, url, "Customer Account Payment", data, properties.getAdaptorProperty("AccountRightEnvironment"), ref returnData, HttpStatusCode.OK);

                // Results map the same way as for purchase orders. Status 1 is success; any other
                // status is invalid data, with the response message or a generic one.
                if (webResponse.resultStatus == 1)
                {
                    result.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_SUCCESS;
                    result.message = "The customer account payment has been successfully imported.";
                }
                else
                {
                    if (webResponse.message != null)
                    {
                        result.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                        result.message = webResponse.message.ToString();
                    }
                    else
                    {
                        result.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                        result.message = "Unable to understand the server response after uploading the customer account payment to the data source.";
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception raised while posting becomes a processing error that reports the
                // exception message.
                result.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
                result.message = e.Message;
            }

            // return the result of the importCustomerAccountPayment
            return result;
        }
    }
}
