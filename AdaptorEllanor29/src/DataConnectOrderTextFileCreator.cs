/*
 * Turns one web sales order into the comma-delimited text that the Ellanor order import reads. The
 * result comes back in two parts: a status document as the return value and the file text through
 * an out parameter. The single static method first checks the payment method. It then works out
 * the header values: surcharge totals, taxability and, when enabled, a rounding difference rebuilt
 * from taxcodes fetched through the adaptor. It writes rows in a fixed order: header field names,
 * line column names, header values, an optional payment comment, instruction comments, product,
 * text and attribute rows, and finally surcharge rows. Adaptor properties read at the start switch
 * prices, warehouses, surcharge rows and the payment comment on or off.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorEllanor29
{
    /// <summary>
    /// Stateless holder for the order text builder; the two constants below cap the length of text
    /// written into description and comment fields.
    /// </summary>
    public class DataConnectOrderTextFileCreator
    {

        /// <summary>
        /// Product and text line descriptions are cut to this many characters, e.g. a 90-character
        /// productDescription keeps only its first 75.
        /// </summary>
        public const int ORDER_LINE_DESCRIPTION_LENGTH = 75;
        /// <summary>
        /// Also used as the chunk size when the instructions are split into comment rows, and as
        /// the cap on the header Instructions value.
        /// </summary>
        public const int ELLANOR_ORDER_COMMENT_LENGTH = 70; //Max length for DataConnect comment

        /// <summary>
        /// Returns RESULT_SUCCESS only when the whole file was built; on an early return
        /// orderTextFileContents may be empty or hold only the header rows, so callers must check
        /// resultStatus before using the text. order.instructions is rewritten in place on the
        /// passed-in order.
        /// </summary>
        public static ESDocument createDataConnectOrderTextFile(ESDRecordOrderSale order, AdaptorEllanor29 adaptor, out string orderTextFileContents)
        {
            // Starts as a processing error so that each early return that does not set its own
            // status still reports failure.
            ESDocument response = new ESDocument(WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING, "Unable to create CSV order file for ." + adaptor.CONNECTOR_EXTERNAL_NAME);

            //Settings
            String delimiter = ",";
            // Carriage return plus line feed ends every row, the header rows included.
            String lineTerminator = "\r\n";
            // Two double-quote characters, written in place of a blank value in the header values
            // row and in detail rows so the importer sees an explicit empty field.
            String nullField = "\"\""; //set to "" for ellanor 29/30

            // Assigned before any return because an out parameter must be set on every path out of
            // the method.
            orderTextFileContents = "";

            // Filled by the payment check below; each accepted method leaves it non-empty.
            string paymentNotes = "";
            string orderStorefrontIDs = "";
            // Product, attribute and surcharge rows collect here and join the file only at the
            // end, after every line has passed the blank product code check.
            string orderTextFileLineContents = "";
            
            //Order action Record type H=heading C=comment D=line detail but always detail for web import for Ellanor29
            string strEllanorOrderType_Order_Heading = "H";            
            // Comment records are used for the payment note, instruction chunks, TEXT lines and
            // line attributes; D is used for products and surcharges.
            string strEllanorOrderType_Order_Comment = "C";
            string strEllanorOrderType_Order_Detail = "D";

            int intEllanorLineNumberCounter = 0;

            //Settings
            string strOrderAddLinePrices = adaptor.properties.getAdaptorProperty("orderAddLinePrices");
            string strMultiWarehousing = adaptor.properties.getAdaptorProperty("multiWarehousing");
            string strOrderMode = adaptor.properties.getAdaptorProperty("orderMode"); //Setting to specify Ellanor autoconfig value for recording sale i.e. Order, pickslip, or invoice       
            string strOrderAllowBackorder = adaptor.properties.getAdaptorProperty("orderAllowBackorder"); //Setting to specify Ellanor autoconfig value for allow automatic backorder generation        
            // Surcharge rows are suppressed only when this setting is exactly N.
            string strOrderSaleSurchargeShow = adaptor.properties.getAdaptorProperty("OrderSaleSurchargeLinesShow");
            string strOrderSaleRecalculate = adaptor.properties.getAdaptorProperty("OrderSaleRoundingRecalculate");
            // Convert.ToInt32 gives 0 for a null property and throws FormatException for
            // non-numeric text. The value sets the rounding of the recalculated totals and the
            // decimal places of OrderDifferenceAmount.
            int intOrderSaleRoundingDecimalPlaces = Convert.ToInt32(adaptor.properties.getAdaptorProperty("OrderSaleRoundingDecimalPlaces"));
            // The payment comment row is written only when this setting is exactly Y.
            string strOrderSalePaymentCommentLineShow = adaptor.properties.getAdaptorProperty("OrderSalePaymentCommentLineShow");

            //Ellanor Surcharge line values
            string surcharge_freight_code = "webfreight";            
            // The three amounts below sum priceExTax of the surcharges by code and go into the
            // header; surcharges with any other code still get their own rows later.
            decimal surcharge_freight = 0;
            decimal surcharge_cc = 0;
            decimal surcharge_minorder = 0;

            // Switched to NONE further down when the order totals show no tax.
            string surcharge_taxable = "TAXABLE";
            // Stays 0 unless recalculation is turned on and finds a nonzero difference.
            decimal order_adjustment = 0;

            //Determine the comment for the payment information            
            string paymentMethodUpper = order.paymentMethod.ToUpper();
            // An order whose upper-cased method matches none of the five constants returns
            // RESULT_ERROR_CONNECTOR_INVALID_DATA before any file text is built.
            if (paymentMethodUpper == ESDRecordOrderSale.PAYMENT_METHOD_CREDIT)
            {
                // Credit card and proprietary notes carry the receipt and amount paid; account,
                // deposit and quote notes carry only the type.
                paymentNotes = "PAYMENT TYPE: Credit Card RECEIPT: " + order.paymentReceipt + " TOTAL PAID: " + order.paymentAmount;
            }
            else if (paymentMethodUpper == ESDRecordOrderSale.PAYMENT_METHOD_PROPRIETARY)
            {
                paymentNotes = "PAYMENT TYPE: " + order.paymentProprietaryCode + " RECEIPT: " + order.paymentReceipt + " TOTAL PAID: " + order.paymentAmount;
            }
            else if (paymentMethodUpper == ESDRecordOrderSale.PAYMENT_METHOD_ACCOUNT)
            {
                paymentNotes = "PAYMENT TYPE: Account";
            }
            else if (paymentMethodUpper == ESDRecordOrderSale.PAYMENT_METHOD_DIRECTDEPOSIT)
            {
                paymentNotes = "PAYMENT TYPE: Direct Deposit";
            }
            else if (paymentMethodUpper == ESDRecordOrderSale.PAYMENT_METHOD_QUOTE)
            {
                paymentNotes = "PAYMENT TYPE: Quote";
            }
            else
            {
                response.message = "The web order cannot be imported since it does not contain a valid payment method. "
                    + "The payment method given was: " + order.paymentMethod + ". "
                    + "The payment method must be " + ESDRecordOrderSale.PAYMENT_METHOD_CREDIT +
                    ", " + ESDRecordOrderSale.PAYMENT_METHOD_PROPRIETARY +
                    ", " + ESDRecordOrderSale.PAYMENT_METHOD_ACCOUNT +
                    ", " + ESDRecordOrderSale.PAYMENT_METHOD_DIRECTDEPOSIT +
                    " or " + ESDRecordOrderSale.PAYMENT_METHOD_QUOTE + ". Please update the payment method of the order before trying to import it again.";
                // The response keeps its message naming the rejected method, so the caller can
                // show why the import stopped.
                response.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                return response;
            }

            //Ellanor type invoice only
            if (order.isDropship == "Y")
            {
                // Dropship orders put DS- between the two codes, e.g. salesOrderCode SO1 and
                // purchase order PO9 give SO1DS-PO9 instead of SO1-PO9; the result becomes the
                // header OrderCodeExtended.
                orderStorefrontIDs = order.salesOrderCode + "DS-" + order.purchaseOrderNumber;
            }
            else
            {
                orderStorefrontIDs = order.salesOrderCode + "-" + order.purchaseOrderNumber;
            }

            //Sales order/Quote                            
            string transType = "O";
            // Quotes are written with TransType Q; every other accepted method is written as O.
            if (order.paymentMethod.ToUpper() == ESDRecordOrderSale.PAYMENT_METHOD_QUOTE)
            {
                transType = "Q";
            }

            //Calculate the surcharge values
            for (int j = 0; j < order.surcharges.Count; j++)
            {
                // Codes are compared exactly and case-sensitively, and several surcharges with the
                // same code add up, e.g. two WEB_FREIGHT entries of 5.00 and 7.50 give 12.50.
                if (order.surcharges[j].surchargeCode == "WEB_FREIGHT")
                {
                    surcharge_freight += order.surcharges[j].priceExTax;
                }
                else if (order.surcharges[j].surchargeCode == "WEB_MIN_ORDER")
                {
                    surcharge_minorder += order.surcharges[j].priceExTax;
                }
                else if (order.surcharges[j].surchargeCode == "WEB_CC_SURCHARGE")
                {
                    surcharge_cc += order.surcharges[j].priceExTax;
                }
            }

            //Determine whether this order is taxable based on whether the incl. and excl. tax amounts are the same
            if (order.totalPriceExTax == order.totalPriceIncTax)
            {
                surcharge_taxable = "NONE";
            }


            //Map ESD payment method to Ellanor30 payment method
            string strPaymentMethodCode = "A"; //Ellanor30 payment method codes are like "A" for account, "C" for Credit Card etc
            // Repeats the payment method check to pick the one-letter PaymentMethodCode. The
            // default A only stands if nothing matches, and the validation above has already
            // returned for that case.
            if (order.paymentMethod.ToUpper() == ESDRecordOrderSale.PAYMENT_METHOD_CREDIT)
            {
                strPaymentMethodCode = "C";
            }
            else if (order.paymentMethod.ToUpper() == ESDRecordOrderSale.PAYMENT_METHOD_PROPRIETARY)
            {
                strPaymentMethodCode = "P";
            }
            else if (order.paymentMethod.ToUpper() == ESDRecordOrderSale.PAYMENT_METHOD_ACCOUNT)
            {
                strPaymentMethodCode = "A";
            }
            else if (order.paymentMethod.ToUpper() == ESDRecordOrderSale.PAYMENT_METHOD_DIRECTDEPOSIT)
            {
                strPaymentMethodCode = "D";
            }
            else if (order.paymentMethod.ToUpper() == ESDRecordOrderSale.PAYMENT_METHOD_QUOTE)
            {
                strPaymentMethodCode = "Q";
            }

            //Determine if we need to recalculate order total
            if (strOrderSaleRecalculate == "Y")
            {
                //Obtain tax information to calculate the excluding tax amount
                MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Attempting to obtain taxcodes to recalculate order for " + adaptor.CONNECTOR_INTERNAL_NAME + ".",
                    "Order ID: " + order.salesOrderNumber, MessageLogEvent.DEBUG);

                // Recalculation fetches the taxcode table through the adaptor. A resultStatus of 1
                // is taken as success; anything else logs an error and returns the initial
                // processing error response.
                ESDocumentTaxcode response_data2 = adaptor.getTaxcodes();

                if (response_data2.resultStatus == 1)
                {
                    // Maps lower-cased taxcode IDs to percentage rates, so lookups ignore case; a
                    // later record with the same lower-cased ID overwrites an earlier one.
                    Dictionary<string, decimal> dictTaxcodePercentages = new Dictionary<string, decimal>();
                    for (int i = 0; i < response_data2.dataRecords.Length; i++)
                    {
                        dictTaxcodePercentages[response_data2.dataRecords[i].keyTaxcodeID.ToLower()] = response_data2.dataRecords[i].taxcodePercentageRate;
                    }

                    // Rebuilds the inc-tax total from every line and surcharge so that its
                    // difference from the order's own totalPriceIncTax can go into the header.
                    decimal calculatedOrderTotalIncTax = 0;

                    //Add the order lines
                    foreach (ESDRecordOrderSaleLine orderLine in order.lines)
                    {
                        // Lines with equal ex-tax and inc-tax totals are untaxed and count at
                        // their given total.
                        if (orderLine.priceTotalExTax == orderLine.priceTotalIncTax)
                        {
                            calculatedOrderTotalIncTax += orderLine.priceTotalIncTax;
                        }
                        else
                        {
                            decimal taxRate = 0;
                            // Only the first tax of a line is used; when the lookup fails, the
                            // line's own priceTotalIncTax counts instead.
                            if (dictTaxcodePercentages.TryGetValue(orderLine.taxes.Count > 0 ? orderLine.taxes[0].keyTaxcodeID.ToLower() : "", out taxRate))
                            {
                                // Each line is rounded after multiplying by quantity, e.g.
                                // priceExTax 10.00, rate 10, quantity 3 and 2 places give (10 +
                                // 0.10 × 10) × 3 = 33.00.
                                calculatedOrderTotalIncTax += System.Math.Round((orderLine.priceExTax + (orderLine.priceExTax / 100) * taxRate) * orderLine.quantity, intOrderSaleRoundingDecimalPlaces);
                            }
                            else
                            {
                                calculatedOrderTotalIncTax += orderLine.priceTotalIncTax;
                            }
                        }
                    }

                    //Add the order surcharges
                    foreach (ESDRecordOrderSurcharge orderSurcharge in order.surcharges)
                    {
                        // Surcharges follow the same rule as lines: equal prices count as given,
                        // otherwise tax is recomputed from the first taxcode.
                        if (orderSurcharge.priceExTax == orderSurcharge.priceIncTax)
                        {
                            calculatedOrderTotalIncTax += orderSurcharge.priceIncTax;
                        }
                        else
                        {
                            decimal taxRate = 0;
                            if (dictTaxcodePercentages.TryGetValue(orderSurcharge.taxes.Count > 0 ? orderSurcharge.taxes[0].keyTaxcodeID.ToLower() : "", out taxRate))
                            {
                                // Surcharges have no quantity factor, e.g. priceExTax 5.00 at rate
                                // 10 with 2 places adds 5.50.
                                calculatedOrderTotalIncTax += System.Math.Round(orderSurcharge.priceExTax + ((orderSurcharge.priceExTax / 100) * taxRate), intOrderSaleRoundingDecimalPlaces);
                            }
                            else
                            {
                                calculatedOrderTotalIncTax += orderSurcharge.priceIncTax;
                            }
                        }
                    }

                    //Get the order difference amount                    
                    order_adjustment = order.totalPriceIncTax - calculatedOrderTotalIncTax;

                    // A zero difference is left as 0 and written as zeros in the header.
                    if (order_adjustment != 0)
                    {
                        // Make an adjustment of 10% to the exVAT difference if required to match the price incVAT
                        decimal adjustment_percentage = 10; 
                        // The difference is divided by 1.1 and kept to two more decimals than the
                        // setting, e.g. a difference of 0.11 with 2 places gives 0.1000, later
                        // written as 0.10; a negative difference stays negative.
                        order_adjustment = System.Math.Round((order_adjustment / (1 + adjustment_percentage / 100)), intOrderSaleRoundingDecimalPlaces + 2);
                    }
                }
                else
                {
                    // Without taxcodes the order total cannot be rebuilt, so no file is produced
                    // and the log carries the message from the taxcode response.
                    MessageLogEvent.addMessage(adaptor.CONNECTOR_INTERNAL_NAME, "Taxcodes could not be obtained to recalculate order for " + adaptor.CONNECTOR_INTERNAL_NAME + ".",
                        "Order ID: " + order.salesOrderNumber + " Error: " + response_data2.message, MessageLogEvent.ERROR);

                    //Cannot obtain tax information
                    return response;
                }
            }

            //If instructions has quotes in it then the text is rendered with quotes!, so better to clear the quotes            
            order.instructions = order.instructions.Replace("\"", "").Replace(",", "").Replace("*", " "); //Dont use z or * for comment consistency

            // sentDate is read as milliseconds since the Unix epoch in UTC, so ArrivalDate and
            // ArrivalTime are written in UTC, not local time.
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            //Setup the document common details
            List<string[]>  orderCommonFields = new List<string[]>();
            // Each entry pairs a header column name with its value. The list order is the column
            // order of the first and third rows, so a new field must go where the import expects
            // it.
            orderCommonFields.Add(new string[] { "LineType", strEllanorOrderType_Order_Heading });
            orderCommonFields.Add(new string[] { "TransType", transType});
            orderCommonFields.Add(new string[] { "PickSlipType", strOrderMode });
            orderCommonFields.Add(new string[] { "OrderCode", order.salesOrderCode });
            orderCommonFields.Add(new string[] { "OrderCodeExtended", orderStorefrontIDs });
            // Numeric IDs are written with their default string form.
            orderCommonFields.Add(new string[] { "OrderID", order.salesOrderNumber.ToString() });
            orderCommonFields.Add(new string[] { "ConnectorOrderID", order.internalID.ToString() });
            orderCommonFields.Add(new string[] { "PurchaseOrderNumber", order.purchaseOrderNumber });
            // In the dd/MM/yyyy format the slash is the current culture's date separator, so the
            // written date depends on the machine's culture settings.
            orderCommonFields.Add(new string[] { "ArrivalDate", epoch.AddMilliseconds(order.sentDate).ToString("dd/MM/yyyy") });
            // "HH" is a 24-hour clock, so 1 am and 1 pm are written differently.
            orderCommonFields.Add(new string[] { "ArrivalTime", epoch.AddMilliseconds(order.sentDate).ToString("HH:mm:ss") });
            orderCommonFields.Add(new string[] { "AccountID", order.customerAccountCode });
            orderCommonFields.Add(new string[] { "LoginID", order.eCommerceUserName });
            orderCommonFields.Add(new string[] { "SalesRepID", order.salesRepCode });
            orderCommonFields.Add(new string[] { "SalesRepName", order.salesRepName });            
            // The header keeps at most the first 70 characters of the instructions; the full text
            // is also split into comment rows further down.
            orderCommonFields.Add(new string[] { "Instructions", order.instructions.Substring(0, Math.Min(order.instructions.Length, ELLANOR_ORDER_COMMENT_LENGTH)) });
            // Only the exact value ON writes the order's locationCode; any other setting leaves
            // Warehouse blank, which becomes the null field.
            if (strMultiWarehousing == "ON")
            {
                orderCommonFields.Add(new string[] { "Warehouse", order.locationCode });
            }
            else
            {
                orderCommonFields.Add(new string[] { "Warehouse", "" });
            }
            orderCommonFields.Add(new string[] { "CompanyName", order.customerOrgName });
            orderCommonFields.Add(new string[] { "DeliveryContact", order.deliveryContact });
            orderCommonFields.Add(new string[] { "DeliveryAddress1", order.deliveryAddress1 });
            orderCommonFields.Add(new string[] { "DeliveryAddress2", order.deliveryAddress2 });
            orderCommonFields.Add(new string[] { "DeliveryAddress3", order.deliveryAddress3 });
            orderCommonFields.Add(new string[] { "DeliveryPostCode", order.deliveryPostcode });
            orderCommonFields.Add(new string[] { "DeliveryCountry", order.deliveryCountryName });
            orderCommonFields.Add(new string[] { "DeliveryPhone", order.deliveryPhone });
            orderCommonFields.Add(new string[] { "DeliveryFax", order.deliveryFax });
            orderCommonFields.Add(new string[] { "BillingContact", order.billingContact });            
            orderCommonFields.Add(new string[] { "BillingAddress1", order.billingAddress1 });
            orderCommonFields.Add(new string[] { "BillingAddress2", order.billingAddress2 });
            orderCommonFields.Add(new string[] { "BillingAddress3", order.billingAddress3 });
            orderCommonFields.Add(new string[] { "BillingPostCode", order.billingPostcode });
            orderCommonFields.Add(new string[] { "BillingCountry", order.billingCountryName });            
            orderCommonFields.Add(new string[] { "BillingPhone", order.billingPhone });
            orderCommonFields.Add(new string[] { "BillingFax", order.billingFax });
            // The method is written lower-cased here, while PaymentMethodCode below carries the
            // one-letter form.
            orderCommonFields.Add(new string[] { "PaymentMethod", order.paymentMethod.ToLower()});
            orderCommonFields.Add(new string[] { "PaymentAmount", order.paymentAmount.ToString("F4") });
            orderCommonFields.Add(new string[] { "PaymentReceipt", order.paymentReceipt });
            orderCommonFields.Add(new string[] { "DeliveryDescription", order.deliveryDescription });
            orderCommonFields.Add(new string[] { "BillingDescription", order.billingDescription });
            orderCommonFields.Add(new string[] { "DeliveryAddress4", order.deliveryRegionName });
            orderCommonFields.Add(new string[] { "DeliveryOrgName", order.deliveryOrgName });
            orderCommonFields.Add(new string[] { "BillingAddress4", order.billingRegionName });
            orderCommonFields.Add(new string[] { "BillingOrgName", order.billingOrgName });
            //Surcharges
            orderCommonFields.Add(new string[] { "SurchargeFreightCode", surcharge_freight_code });
            // F4 writes four decimals, e.g. 12.5 becomes 12.5000.
            orderCommonFields.Add(new string[] { "SurchargeFreightAmount", surcharge_freight.ToString("F4") });
            orderCommonFields.Add(new string[] { "SurchargeCreditCardAmount", surcharge_cc.ToString("F4") });
            orderCommonFields.Add(new string[] { "SurchargeMinOrderAmount", surcharge_minorder.ToString("F4") });
            orderCommonFields.Add(new string[] { "TaxableStatus", surcharge_taxable });
            orderCommonFields.Add(new string[] { "PaymentMethodCode", strPaymentMethodCode });
            // The format string is built from the setting, e.g. F2 for 2 places, so a setting of 0
            // writes a whole number.
            orderCommonFields.Add(new string[] { "OrderDifferenceAmount", order_adjustment.ToString("F" + intOrderSaleRoundingDecimalPlaces) }); //Set to order total - order lines + order surcharges
            orderCommonFields.Add(new string[] { "Email", order.email });
            orderCommonFields.Add(new string[] { "BillingEmail", order.billingEmail });
            orderCommonFields.Add(new string[] { "DeliveryEmail", order.deliveryEmail });
            // Falls back to the delivery contact when the delivery organisation name is null,
            // empty or whitespace.
            orderCommonFields.Add(new string[] { "DeliveryPrimaryName", String.IsNullOrWhiteSpace(order.deliveryOrgName) ? order.deliveryContact : order.deliveryOrgName });

            // Reusable row template. Slot [0] is the column name and [1] the value, and every
            // later row writes values by fixed index, e.g. [4] is Comment and [26] is
            // AllowBackorder. Reordering or inserting entries changes which column each assignment
            // fills.
            string[][] orderLineFields = new string[][] {
                        new string[] { "LineType", ""}, 
                        new string[] { "ItemID", ""},
                        new string[] { "LineNumber", ""}, 
                        new string[] { "Description", "" }, 
                        new string[] { "Comment", "" }, 
                        new string[] { "Quantity", "" }, 
                        new string[] { "Unit", "" }, 
                        new string[] { "PriceExTax", "" }, 
                        new string[] { "PriceIncTax", "" }, 
                        new string[] { "PriceTax", "" },
                        new string[] { "TotalPriceExTax", ""}, 
                        new string[] { "TotalPriceIncTax", ""}, 
                        new string[] { "TotalPriceTax", ""},                                                                                                                                                       
                        new string[] { "Weight", ""}, 
                        new string[] { "TotalWeight", "" },
                        new string[] { "TotalVolume", "" },
                        new string[] { "Warehouse", "" },                        
                        new string[] { "POLineID", "" }, 
                        new string[] { "POItemID", "" }, 
                        new string[] { "ReferenceID", "" }, 
                        new string[] { "ReferenceType", "" },                         
                        new string[] { "IsReserved", "" },
                        new string[] { "AccountingTaxcodeID", "" }, 
                        new string[] { "TaxcodeDesc", "" }, 
                        new string[] { "IsKitted", "" }, 
                        new string[] { "KittedProductSetsPrice", "" },
                        new string[] { "AllowBackorder", "" }
                        };

            //Add the common fields
            string orderHeaderFields = "";
            string orderHeaderValues = "";
            // Names and values are cleaned so they cannot split a row: commas and line feeds
            // become spaces and carriage returns are dropped. Blank or whitespace values become
            // the null field.
            for (int i = 0; i < orderCommonFields.Count; i++)
            {
                //Document fields       
                orderHeaderFields += orderCommonFields[i][0].Replace(delimiter, " ").Replace("\n", " ").Replace("\r", "") + delimiter;
                if (!string.IsNullOrWhiteSpace(orderCommonFields[i][1]))
                {
                    orderHeaderValues += orderCommonFields[i][1].Replace(delimiter, " ").Replace("\n", " ").Replace("\r", "") + delimiter;
                }
                else
                {
                    orderHeaderValues += nullField + delimiter;
                }
            }

            //Main order line columns    
            String orderLinesHeader = "";            
            // Only the names are used here; this second row lists the columns shared by every
            // comment and detail row that follows.
            for (int i = 0; i < orderLineFields.Length; i++)
            {
                orderLinesHeader += orderLineFields[i][0].Replace(delimiter, " ").Replace("\n", " ").Replace("\r", "") + delimiter;
            }

            // Ignoring the first layer of fields, all columns are in the order of the Ellanor order import specification
            orderTextFileContents = orderHeaderFields.Substring(0, orderHeaderFields.Length - delimiter.Length) + lineTerminator; //Add in the common order field names
            orderTextFileContents += orderLinesHeader.Substring(0, orderLinesHeader.Length - delimiter.Length) + lineTerminator; //Add in the headings
            orderTextFileContents += orderHeaderValues.Substring(0, orderHeaderValues.Length - delimiter.Length) + lineTerminator; //Add in the common order field values

            //Add Payment record if required
            if (paymentNotes.Length > 0 && strOrderSalePaymentCommentLineShow == "Y")
            {                
                // The payment row takes the next line number, so when it is written the first
                // instruction chunk or line starts at 20 instead of 10.
                intEllanorLineNumberCounter += 10;

                // ItemID and Description get the null field directly because this row does not
                // turn blank values into it; the other columns are written empty.
                orderLineFields[0][1] = strEllanorOrderType_Order_Comment;
                orderLineFields[1][1] = nullField;
                orderLineFields[2][1] = intEllanorLineNumberCounter.ToString();
                orderLineFields[3][1] = nullField;
                orderLineFields[4][1] = paymentNotes;

                string paymentFieldValues = "";
                foreach (string[] item in orderLineFields)
                {
                    paymentFieldValues += item[1].Replace(delimiter, " ").Replace("\n", " ").Replace("\r", "") + delimiter;
                }

                orderTextFileContents += paymentFieldValues.Substring(0, paymentFieldValues.Length - delimiter.Length) + lineTerminator; //Add the payment details                
                // Clearing LineType and Comment leaves the template blank for the rows built next.
                orderLineFields[0][1] = "";
                orderLineFields[4][1] = "";
            }

            //Add Comment record if required
            if (!string.IsNullOrWhiteSpace(order.instructions))
            {
                // Instructions become up to four chunks of 70 characters, so text past 280
                // characters is not written. For example, 150 characters give chunks of 70, 70 and
                // 10, and i = 3 is skipped because 210 exceeds 150.
                List<string> instructions = new List<string>();

                //Ellanor order comments are limited to 4 lines of 70 characters each
                for (int i = 0; i < 4; i++)
                {
                    // A chunk is taken only while its start offset is within the text length.
                    if (order.instructions.Length >= (i * ELLANOR_ORDER_COMMENT_LENGTH))
                    {
                        if (order.instructions.Length >= (i * ELLANOR_ORDER_COMMENT_LENGTH + ELLANOR_ORDER_COMMENT_LENGTH))
                        { //Retrieve a full comment or partial if there is less than a full comment
                            // A full 70-character chunk when at least that much text remains from
                            // this offset.
                            instructions.Add(order.instructions.Substring(i * ELLANOR_ORDER_COMMENT_LENGTH, ELLANOR_ORDER_COMMENT_LENGTH).Replace("\"", "\"\"")); //Double " for ellanor to render single " in comments            
                        }
                        else
                        {
                            // The last, shorter chunk takes whatever remains, e.g. characters 140
                            // to 149 of a 150-character text.
                            instructions.Add(order.instructions.Substring(i * ELLANOR_ORDER_COMMENT_LENGTH, order.instructions.Length - (i * ELLANOR_ORDER_COMMENT_LENGTH)).Replace("\"", "\"\"")); //Double " for ellanor to render single " in comments                                        
                        }
                    }
                }

                // LineType is set once for all chunks; each chunk then sets its own number,
                // comment and null ItemID and Description.
                orderLineFields[0][1] = strEllanorOrderType_Order_Comment;

                //Add in the order comment lines
                foreach (string instructionLine in instructions)
                {
                    intEllanorLineNumberCounter += 10;

                    // Values in this row are cleaned but not swapped for the null field, so
                    // untouched columns are written empty.
                    orderLineFields[1][1] = nullField;
                    orderLineFields[2][1] = intEllanorLineNumberCounter.ToString();
                    orderLineFields[3][1] = nullField;
                    orderLineFields[4][1] = instructionLine;

                    String strCommentLine = "";
                    foreach (string[] item in orderLineFields)
                    {
                        strCommentLine += item[1].Replace(delimiter, " ").Replace("\n", " ").Replace("\r", "") + delimiter;
                    }

                    // Same trailing delimiter removal as the header rows before the row is
                    // appended.
                    strCommentLine = strCommentLine.Substring(0, strCommentLine.Length - delimiter.Length) + lineTerminator;

                    orderTextFileContents += strCommentLine; 
                }
            }

            // Add Order Lines
            for (int i = 0; i < order.lines.Count; i++)
            {
                //Clear all fields in preperation for adding each order detail line  
                for (int j = 0; j < orderLineFields.Length; j++)
                {
                    // Every template value is cleared first so nothing carries over from the
                    // previous comment, attribute or surcharge row.
                    orderLineFields[j][1] = "";
                }

                //Check if the item id is blank
                if (string.IsNullOrWhiteSpace(order.lines[i].productCode) && order.lines[i].lineType != "TEXT")
                {
                    response.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                    response.message = "Unable to generate the Ellanor order file, since one or more products does not have an item ID set.";
                    return response;
                }

                intEllanorLineNumberCounter += 10;

                // TEXT lines are written as comment records; every other line type is written as a
                // detail record.
                orderLineFields[0][1] = order.lines[i].lineType == "TEXT" ? strEllanorOrderType_Order_Comment : strEllanorOrderType_Order_Detail;
                orderLineFields[2][1] = intEllanorLineNumberCounter.ToString();

                if (order.lines[i].lineType == "TEXT")
                {
                    // TEXT lines put their text, cut to 75 characters, into both Description and
                    // Comment, and leave every other column blank, which becomes the null field.
                    orderLineFields[3][1] = order.lines[i].textDescription.Substring(0, Math.Min(order.lines[i].textDescription.Length, (ORDER_LINE_DESCRIPTION_LENGTH)));
                    orderLineFields[4][1] = orderLineFields[3][1];
                }
                else
                {
                    // Product lines leave Comment empty and fill item, quantity, unit, weight,
                    // warehouse and tax columns.
                    orderLineFields[1][1] = order.lines[i].productCode;
                    orderLineFields[3][1] = order.lines[i].productDescription.Substring(0, Math.Min(order.lines[i].productDescription.Length, (ORDER_LINE_DESCRIPTION_LENGTH)));
                    orderLineFields[4][1] = "";
                    // Quantity is written with four decimals, e.g. 2 becomes 2.0000.
                    orderLineFields[5][1] = order.lines[i].quantity.ToString("F4");
                    orderLineFields[6][1] = order.lines[i].unitName;

                    // Prices are written only when orderAddLinePrices is exactly Y; otherwise the
                    // six price columns stay blank and are written as the null field.
                    if (strOrderAddLinePrices == "Y")
                    {
                        orderLineFields[7][1] = order.lines[i].priceExTax.ToString("F4");
                        orderLineFields[8][1] = order.lines[i].priceIncTax.ToString("F4");
                        orderLineFields[9][1] = order.lines[i].priceTax.ToString("F4");
                        orderLineFields[10][1] = order.lines[i].priceTotalExTax.ToString("F4");
                        orderLineFields[11][1] = order.lines[i].priceTotalIncTax.ToString("F4");
                        orderLineFields[12][1] = order.lines[i].priceTotalTax.ToString("F4");                        
                    }
                    else
                    {
                        orderLineFields[7][1] = "";
                        orderLineFields[8][1] = "";
                        orderLineFields[9][1] = "";
                        orderLineFields[10][1] = "";
                        orderLineFields[11][1] = "";
                        orderLineFields[12][1] = "";
                    }


                    orderLineFields[13][1] = order.lines[i].weight.ToString("F4");
                    // TotalWeight is the unit weight multiplied by the quantity.
                    orderLineFields[14][1] = (order.lines[i].weight * order.lines[i].quantity).ToString("F4");
                    orderLineFields[15][1] = order.lines[i].volume.ToString("F4");
                    orderLineFields[16][1] = order.lines[i].locationCode;
                    orderLineFields[17][1] = order.lines[i].purchaseOrderLineNumber;
                    orderLineFields[18][1] = order.lines[i].purchaseOrderProductCode;
                    orderLineFields[19][1] = order.lines[i].priceReferenceCode;
                    orderLineFields[20][1] = order.lines[i].priceReferenceType;
                    orderLineFields[21][1] = order.lines[i].isReserved;
                    // Only the first tax on the line supplies the taxcode ID and label.
                    orderLineFields[22][1] = order.lines[i].taxes.Count > 0 ? order.lines[i].taxes[0].keyTaxcodeID : "";
                    orderLineFields[23][1] = order.lines[i].taxes.Count > 0 ? order.lines[i].taxes[0].taxcodeLabel : "";  
                    orderLineFields[24][1] = order.lines[i].isKitted;
                    orderLineFields[25][1] = order.lines[i].kittedProductSetPrice;                   
                    // The backorder setting is written on product rows only; comment and surcharge
                    // rows leave it blank.
                    orderLineFields[26][1] = strOrderAllowBackorder;
                }

                String fields = "";
                String values = "";
                foreach (string[] item in orderLineFields)
                {
                    // Unlike the payment and instruction rows, any value blank after cleaning and
                    // trimming becomes the null field here.
                    values = item[1].Replace(delimiter, " ").Replace("\n", " ").Replace("\r", "");
                    if (values.Trim().Length == 0) {
                        values = nullField;
                    }
                    fields += values + delimiter;
                }

                //Replace any carriage returns in fields and the last delimiter with a new line             
                orderTextFileLineContents += fields.Substring(0, fields.Length - delimiter.Length) + lineTerminator;

                // Each value under each attribute profile becomes its own comment row numbered
                // right after its product line, e.g. attributeName Colour and value Red give a
                // Comment of Colour: Red. Null attribute or value lists are skipped.
                if (order.lines[i].attributes != null)
                {
                    foreach (ESDRecordOrderLineAttributeProfile attributeProfile in order.lines[i].attributes)
                    {
                        if (attributeProfile.values != null)
                        {
                            foreach (ESDRecordOrderLineAttribute attributeValue in attributeProfile.values)
                            {

                                //Clear all fields and commence building this order comment line
                                for (int j = 0; j < orderLineFields.Length; j++)
                                {
                                    orderLineFields[j][1] = "";
                                }
                                fields = "";

                                // Attribute rows consume line numbers too, so the next product or
                                // surcharge line is pushed back by 10 for each one.
                                intEllanorLineNumberCounter += 10;

                                orderLineFields[0][1] = strEllanorOrderType_Order_Comment;
                                orderLineFields[2][1] = intEllanorLineNumberCounter.ToString();
                                orderLineFields[4][1] = attributeValue.attributeName + ": " + attributeValue.attributeValue;

                                foreach (string[] item in orderLineFields)
                                {
                                    values = item[1].Replace(delimiter, " ").Replace("\n", " ").Replace("\r", "");
                                    if (values.Trim().Length == 0)
                                    {
                                        values = nullField;
                                    }
                                    fields += values + delimiter;
                                }

                                //Replace any carriage returns in fields and the last delimiter with a new line                                               
                                orderTextFileLineContents += fields.Substring(0, fields.Length - delimiter.Length) + lineTerminator;

                            }
                        }
                    }
                }

            }

            // Surcharge rows are written unless the setting is exactly N, so a missing or other
            // value still shows them.
            if (strOrderSaleSurchargeShow != "N")
            {
                //Add in all fees i.e. Surcharge1, Surcharge2                                 
                for (int i = 0; i < order.surcharges.Count; i++)
                {
                    intEllanorLineNumberCounter += 10;

                    // Each surcharge becomes a detail row with its code as ItemID and a fixed
                    // quantity of 1, so its total price columns repeat its unit prices.
                    orderLineFields[0][1] = strEllanorOrderType_Order_Detail;
                    orderLineFields[1][1] = order.surcharges[i].surchargeCode;
                    orderLineFields[2][1] = intEllanorLineNumberCounter.ToString();
                    orderLineFields[3][1] = order.surcharges[i].surchargeLabel;  
                    orderLineFields[4][1] = "";
                    orderLineFields[5][1] = "1";
                    orderLineFields[6][1] = ""; //Unit

                    // The same Y setting as product lines controls whether surcharge prices are
                    // written.
                    if (strOrderAddLinePrices == "Y")
                    {
                        orderLineFields[7][1] = order.surcharges[i].priceExTax.ToString("F4");
                        orderLineFields[8][1] = order.surcharges[i].priceIncTax.ToString("F4");
                        orderLineFields[9][1] = order.surcharges[i].priceTax.ToString("F4");
                        orderLineFields[10][1] = order.surcharges[i].priceExTax.ToString("F4");
                        orderLineFields[11][1] = order.surcharges[i].priceIncTax.ToString("F4");
                        orderLineFields[12][1] = order.surcharges[i].priceTax.ToString("F4");
                    }
                    else
                    {
                        orderLineFields[7][1] = "";
                        orderLineFields[8][1] = "";
                        orderLineFields[9][1] = "";
                        orderLineFields[10][1] = "";
                        orderLineFields[11][1] = "";
                        orderLineFields[12][1] = "";
                    }

                    orderLineFields[13][1] = ""; //Weight
                    orderLineFields[14][1] = ""; //TotalWeight
                    orderLineFields[15][1] = ""; //TotalVolume
                    orderLineFields[16][1] = ""; //Warehouse
                    orderLineFields[17][1] = ""; //POLine
                    orderLineFields[18][1] = ""; //POItemCode
                    orderLineFields[19][1] = ""; //ReferenceID
                    orderLineFields[20][1] = ""; //ReferenceType                    
                    orderLineFields[21][1] = ""; //IsReserved
                    // Only the first tax of the surcharge supplies the taxcode ID and label.
                    orderLineFields[22][1] = order.surcharges[i].taxes.Count > 0 ? order.surcharges[i].taxes[0].keyTaxcodeID : ""; //TaxCodeSet
                    orderLineFields[23][1] = order.surcharges[i].taxes.Count > 0 ? order.surcharges[i].taxes[0].taxcodeLabel : ""; //TaxCode DescriptionSet
                    orderLineFields[24][1] = ""; //IsKitted                 
                    orderLineFields[25][1] = ""; //KittedProductSetsPrice                   
                    orderLineFields[26][1] = ""; //AllowBackOrder
                    

                    String fields = "";
                    String values = "";
                    // Same cleaning and null field rule as the product rows.
                    foreach (string[] item in orderLineFields)
                    {
                        values = item[1].Replace(delimiter, " ").Replace("\n", " ").Replace("\r", "");
                        if (values.Trim().Length == 0)
                        {
                            values = nullField;
                        }
                        fields += values + delimiter;
                    }

                    //Replace any carriage returns in fields and the last delimiter with a new line             
                    orderTextFileLineContents += fields.Substring(0, fields.Length - delimiter.Length) + lineTerminator;

                }
            }

            //Add all the order lines detail if they have any lines to be added
            if (orderTextFileLineContents.Length > 0)
            {
                // Line rows always follow the header, payment and instruction rows; when the order
                // has no lines and no surcharge rows are written, the file ends after the comment
                // rows.
                orderTextFileContents += orderTextFileLineContents;
            }

            // Reached only when every step above succeeded, so only here is the out text a
            // complete file.
            response.resultStatus = WebResultConstants.RESULT_SUCCESS;
            response.message = "Order File Data generated";

            return response;
        }

    }
}
