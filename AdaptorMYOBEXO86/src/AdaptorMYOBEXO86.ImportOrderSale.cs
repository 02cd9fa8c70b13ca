/*
 * Imports one web sales order into the accounting database inside a single SQL transaction. It
 * reads adaptor properties and SQL mappings, derives the order and due dates, checks the payment
 * method and composes a narrative. It then opens a connection to load the currency number and
 * rate, all tax rates and, when discounts are calculated, the customer's price expression. In the
 * transaction it inserts the narrative, the order header, each line with its taxes and attributes,
 * then surcharges and payments, using either fixed parameterised SQL or mapped templates in custom
 * mode. It commits only while allSuccessfullyInserted stays true, otherwise it rolls back.
 */
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;

namespace AdaptorMYOBEXO86
{
    public partial class AdaptorMYOBEXO86 : Adaptor
    {
        /// <summary>
        /// Import an order sale (typically from a web site)
        /// </summary>
        public override ESDocument importOrderSale(ESDRecordOrderSale webDataOrder)
        {
            // The next statement seeds the result as a data-source processing error, so any return
            // that happens before the commit branch reports failure. Only the commit branch near
            // the end replaces it with RESULT_SUCCESS; catch blocks and validation overwrite the
            // message and status with more specific errors.
            ESDocument result;

            // Create esd response doc.
            result = new ESDocument(WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING, "Unable to insert order into " + CONNECTOR_EXTERNAL_NAME + ".");

            // Log start to import.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to create order using " + CONNECTOR_INTERNAL_NAME + ".", "Order ID: " + webDataOrder.salesOrderNumber, MessageLogEvent.DEBUG);

            // financialsTaxRate, taxCode, taxCodeKey and taxableDate act as filler for the unused
            // slots of each insertFields tuple. A tuple carries one value per slot type, but only
            // the slot chosen by its type character is ever bound, so for an 'S' field the zero
            // int, zero decimal and current time are ignored.
            decimal financialsTaxRate;
            financialsTaxRate = 0;
            int taxCode = 0;
            string taxCodeKey = "";
            DateTime taxableDate = DateTime.Now;
            // These defaults are replaced by the CURRENCIES lookup. If that lookup finds no row or
            // fails, the method returns before any insert, so the code 0 and rate 1 never reach
            // the database.
            int currencyCode = 0;
            decimal currencyRate = 1;
            // This single flag gates every later stage: the header execution, the extra header
            // queries, line, surcharge and payment inserts, and the final choice between Commit
            // and Rollback. Any stage that fails sets it to false so the whole transaction is
            // undone.
            bool allSuccessfullyInserted = true;
            // Keyed by the TAX_RATES SEQNO converted to text, because line and product tax codes
            // arrive as strings and are matched with TryGetValue. A duplicate SEQNO would make Add
            // throw, which the tax-rate catch reports as a processing error and returns.
            Dictionary<string, decimal> taxRates = new Dictionary<string, decimal>(); 
            string salesOrderNarrative = "";
            string paymentMethodNarrative = "";
            // Caps the narrative text written by the default narrative insert; the combined
            // narrative is cut to its first 4096 characters. Custom narrative SQL built from a
            // mapping is not truncated by this value.
            int narrativeLengthLimit = 4096;
            // Holds a SQL column expression that is pasted into the product price SELECT. It stays
            // empty unless discount calculation is on and the customer account row is found, and
            // an empty value disables the per-product price lookup.
            string customerPriceCalc = "";

            // Flag properties are compared with the exact string "Y", so any other value,
            // including lowercase "y", leaves the feature off. All properties are read once here
            // and reused for every line, surcharge and payment.
            string salesOrderProductCalculateDiscount = properties.getAdaptorProperty("SalesOrderProductCalculateDiscount");
            bool salesOrderCustomImport = (properties.getAdaptorProperty("SalesOrderCustomImport") == "Y");
            // Convert.ToInt32 runs before any try block in this method, so a non-numeric
            // SalesOrderImportDueDays value throws out of the method rather than being turned into
            // an ESDocument error.
            int salesOrderImportDueDays = Convert.ToInt32(properties.getAdaptorProperty("SalesOrderImportDueDays"));
            bool salesOrderImportShowIncTax = (properties.getAdaptorProperty("SalesOrderImportShowIncTax") == "Y");
            string salesOrderImportProductIncTaxField = properties.getAdaptorProperty("SalesOrderImportProductIncTaxField");
            bool applyPayments = (properties.getAdaptorProperty("SalesOrderImportApplyPayments") == "Y");
            string paymentGLCode = properties.getAdaptorProperty("SalesOrderImportPaymentGLCode");
            string paymentStaffNumber = properties.getAdaptorProperty("SalesOrderImportPaymentStaffNumber");
            string paymentNumberProprietary = properties.getAdaptorProperty("SalesOrderImportPaymentNumberProprietary");
            string paymentNumberCreditCard = properties.getAdaptorProperty("SalesOrderImportPaymentNumberCreditCard");

            // The request parameters token becomes the root that JSON expressions in mapped SQL
            // are evaluated against; the serialized order is attached to it under "orderRecord"
            // before any template is evaluated.
            JToken webRecord = UtilsDataParserWebServiceJSON.getRequestParams();

            // Each mapping supplies a sourceCondition SQL template that is only read when
            // SalesOrderCustomImport is "Y". Templates are filled by replacing brace placeholders
            // and then evaluating JSON expressions against the relevant order, line, tax,
            // attribute, surcharge or payment token.
            AdaptorDataMapping cmdConv = adaptorDataMappingList["importordersale"];
            AdaptorDataMapping cmdConvNote = adaptorDataMappingList["importordersalenarrative"];
            AdaptorDataMapping cmdConvLine = adaptorDataMappingList["importordersaleline"];
            AdaptorDataMapping cmdConvLineText = adaptorDataMappingList["importordersalelinetext"];
            AdaptorDataMapping cmdConvLineTaxes = adaptorDataMappingList["importordersalelinetaxes"];
            AdaptorDataMapping cmdConvLineAttribute = adaptorDataMappingList["importordersalelineattribute"];
            AdaptorDataMapping cmdConvLineAttributeProfile = adaptorDataMappingList["importordersalelineattributeprofile"];
            AdaptorDataMapping cmdConvPayment = adaptorDataMappingList["importordersalepayment"];
            AdaptorDataMapping cmdConvSurcharge = adaptorDataMappingList["importordersalesurcharge"];
            AdaptorDataMapping cmdConvSurchargeTax = adaptorDataMappingList["importordersalesurchargetax"];

            // Format order 'taken' date.
            DateTime dateOrder = DateTime.Now;
            // sentDate is treated as milliseconds since the Unix epoch in UTC and then converted
            // to local time; for example 3,600,000 gives one hour after the epoch before the local
            // offset is applied. If the value is out of DateTime's range the exception is
            // swallowed and dateOrder stays at the current local time.
            try
            {
                var dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                dateOrder = dtDateTime.AddMilliseconds(webDataOrder.sentDate).ToLocalTime();
            }
            catch (Exception) 
            {
            }    

            // The due date keeps the order's time of day and moves it by the configured number of
            // days; with 30 days an order taken at 10:15 is due 30 days later at 10:15. A negative
            // setting moves the due date before the order date.
            DateTime dateDueBy = dateOrder.AddDays(salesOrderImportDueDays);

            // Get the payment method.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Setting payment method for " + CONNECTOR_INTERNAL_NAME + " order.", "Order ID: " + webDataOrder.salesOrderNumber, MessageLogEvent.DEBUG);          
            // These two values are filled only for the credit card and proprietary methods;
            // paymentAmount is a double and appears in the narrative with default number
            // formatting.
            string paymentProprietaryCode = "";
            double paymentAmount = 0;

            // Prepare orders sales rep narrative.
            if (!String.IsNullOrWhiteSpace(webDataOrder.salesRepCode))
            {
                // The condition tests the sales rep code but the text prints the rep name, so a
                // rep with a code and no name still produces the prefix line with nothing after
                // it.
                salesOrderNarrative = "Submitted by sales rep: " + webDataOrder.salesRepName + "\r\n";
            }

            // Setting payment details
            if (webDataOrder.paymentMethod == ESDRecordOrderSale.PAYMENT_METHOD_CREDIT)
            {
                // For example an amount of 25.5 in currency code XYZ with receipt R1 gives the
                // narrative "Credit Card payment. Amount: 25.5(XYZ) Receipt: R1" followed by CRLF.
                paymentProprietaryCode = "Web Credit";
                paymentAmount = Convert.ToDouble(webDataOrder.paymentAmount);
                paymentMethodNarrative = "Credit Card payment. Amount: " + paymentAmount + "(" + webDataOrder.currencyISOCode + ") Receipt: " + webDataOrder.paymentReceipt + "\r\n";
            }
            else if (webDataOrder.paymentMethod == ESDRecordOrderSale.PAYMENT_METHOD_PROPRIETARY)
            {
                // The proprietary code from the order is prefixed with "Web ", while the narrative
                // text for this branch is fixed and does not include that code.
                paymentProprietaryCode = "Web " + webDataOrder.paymentProprietaryCode;
                paymentAmount = Convert.ToDouble(webDataOrder.paymentAmount);
                paymentMethodNarrative = "Paypal payment. Amount: " + paymentAmount + "(" + webDataOrder.currencyISOCode + ")\r\n";
            }
            else if (webDataOrder.paymentMethod == ESDRecordOrderSale.PAYMENT_METHOD_ACCOUNT)
            {
            }
            else if (webDataOrder.paymentMethod == ESDRecordOrderSale.PAYMENT_METHOD_DIRECTDEPOSIT)
            {
                // Direct deposit, quote and cash on delivery only add a fixed narrative sentence,
                // and the account method adds nothing; none of these set a payment amount.
                paymentMethodNarrative = "Direct Deposit payment.\r\n";
            }
            else if (webDataOrder.paymentMethod == ESDRecordOrderSale.PAYMENT_METHOD_QUOTE)
            {
                paymentMethodNarrative = "Web quote.\r\n";
            }
            else if (webDataOrder.paymentMethod == ESDRecordOrderSale.PAYMENT_METHOD_CASHONDELIVERY)
            {
                paymentMethodNarrative = "Cash on delivery payment.\r\n";
            }
            else
            {
                // Any unrecognised payment method returns RESULT_ERROR_CONNECTOR_INVALID_DATA
                // here, before a database connection is opened, so nothing is written for the
                // order.
                result.message = "The web order cannot be imported since it does not contain a valid payment method. The payment method given was: " + webDataOrder.paymentMethod + ". The payment method must be " + ESDRecordOrderSale.PAYMENT_METHOD_CREDIT + ", " + ESDRecordOrderSale.PAYMENT_METHOD_PROPRIETARY + ", " + ESDRecordOrderSale.PAYMENT_METHOD_ACCOUNT + ", " + ESDRecordOrderSale.PAYMENT_METHOD_DIRECTDEPOSIT + " or " + ESDRecordOrderSale.PAYMENT_METHOD_QUOTE + ". Please update the payment method of the order before trying to import it again.";
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                return result;
            }

            // Format order shipping method.
            string shippingMethod = "";
            // Each optional narrative section is added only when its source field is not blank, is
            // trimmed, and ends with CRLF so the sections stack as separate lines.
            if (!String.IsNullOrWhiteSpace(webDataOrder.shippingMethod))
            {
                shippingMethod = "Shipping Method: " + webDataOrder.shippingMethod.Trim() + "\r\n";
            }
            
            // Format order shipping carrier.
            string shippingCarrier = "";
            if (!String.IsNullOrWhiteSpace(webDataOrder.freightCarrierCode))
            {
                shippingCarrier = "Carrier: " + webDataOrder.freightCarrierCode.Trim() + "\r\n";
            }
            
            // Format order account login id
            string accountLoginID = "";
            // The sections are concatenated in the order payment, login, sales rep, carrier,
            // shipping method and then the raw instructions, which are neither trimmed nor
            // terminated. The combined narrative is therefore non-empty whenever any section or
            // the instructions contain text, which later decides whether a narrative row is
            // inserted.
            if (!String.IsNullOrWhiteSpace(webDataOrder.eCommerceUserName))
            {
                accountLoginID = "Web User Login ID: " + webDataOrder.eCommerceUserName.Trim() + "\r\n";
            }

            // Format order consolidated narrative.
            string combineOrderNarrative = paymentMethodNarrative + accountLoginID + salesOrderNarrative + shippingCarrier + shippingMethod + webDataOrder.instructions;

            // Order insert fields.
            var insertFields = new List<Tuple<string, char, string, int, decimal, DateTime>>();
            //             New row (all null): Name, Type,   Stringvalue,     Intvalue, Decimalvalue, Datevalue

            try
            {
                // Set the import order data.
                // Extract item data from JSON and update source query with data.
                JsonSerializer set = new JsonSerializer();
                // Both settings keep properties whose values are null or defaults in the
                // serialized token, so JSON expressions in mapped SQL can address every order
                // field even when it was never set.
                set.DefaultValueHandling = DefaultValueHandling.Populate;
                set.NullValueHandling = NullValueHandling.Include;
                JToken webRecordJ = JToken.FromObject(webDataOrder, set);
                // The later SelectTokens paths "orderRecord.lines[*]", "orderRecord.surcharges[*]"
                // and "orderRecord.payments[*]" depend on the order being stored under this exact
                // key.
                webRecord["orderRecord"] = webRecordJ;

                // Log whole order record.
                setDataImportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, "Original JSON Data:\n\n" + webRecordJ.ToString());


                // Open datasource connection.
                try
                {
                    // Prepare datasource connection string.
                    SqlConnectionStringBuilder dbBuilder = new SqlConnectionStringBuilder();
                    // The connection string uses SQL authentication from four adaptor properties;
                    // the same connection serves every lookup and the whole insert transaction.
                    dbBuilder.DataSource = properties.getAdaptorProperty("DataSourceURI");
                    dbBuilder.InitialCatalog = properties.getAdaptorProperty("DataSourceSchema");
                    dbBuilder.UserID = properties.getAdaptorProperty("DataSourceUserID");
                    dbBuilder.Password = properties.getAdaptorProperty("DataSourcePassword");

                    // Create and open datasource connection.
                    SqlConnection dbCon = new SqlConnection(dbBuilder.ConnectionString);
                    // A failure to open throws SqlException, which the SqlException catch near the
                    // end reports as a missing data-source connection. From here on each
                    // early-return path closes the connection itself before returning.
                    dbCon.Open();


                    // Create currency data query.
                    string queryCurrencyData = "SELECT CURRENCYNO, SELLRATE FROM CURRENCIES WHERE CURRCODE=@CURRCODE";

                    // Log for client.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Obtaining currency data for the given currency assigned to the " + CONNECTOR_INTERNAL_NAME + " order.", "Order ID: " + webDataOrder.salesOrderNumber + " SQL Query: " + queryCurrencyData, MessageLogEvent.DEBUG);

                    // Execute query.
                    try
                    {
                        // The currency code is bound as a VarChar parameter; only the first
                        // returned row is used, and no row throws inside this try so the catch
                        // below returns a processing error.
                        SqlCommand dbCmd = new SqlCommand(queryCurrencyData, dbCon);
                        dbCmd.Parameters.Add("@CURRCODE", System.Data.SqlDbType.VarChar).Value = webDataOrder.currencyISOCode;
                        SqlDataReader dbRdr = dbCmd.ExecuteReader();

                        if (dbRdr.Read())
                        {
                            // CURRENCYNO feeds the header CURRENCYNO field and the {currencyCode}
                            // placeholder, and SELLRATE feeds EXCHRATE and {exchangeRate}. The
                            // reader is closed before the next command because the connection can
                            // only have one open reader here.
                            currencyCode = Convert.ToInt32(dbRdr["CURRENCYNO"]);
                            currencyRate = Convert.ToDecimal(dbRdr["SELLRATE"]);
                            dbRdr.Close();
                        }
                        else
                        {
                            dbRdr.Close();
                            throw new Exception("A currency with the code: '" + webDataOrder.currencyISOCode + "' has not been defined in " + CONNECTOR_EXTERNAL_NAME);
                        }
                    }
                    catch (Exception ex)
                    {
                        // No transaction exists yet, so nothing needs undoing; the method closes
                        // the connection and returns RESULT_ERROR_CONNECTOR_PROCESSING with the
                        // cause written to the log.
                        allSuccessfullyInserted = false;
                        result.message = "An error occurred before trying to create an order in " + CONNECTOR_EXTERNAL_NAME + ".";
                        result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error occurred whilst trying to get currency data before inserting an order into " + CONNECTOR_EXTERNAL_NAME + ", order ID: " + webDataOrder.salesOrderNumber, " Error Msg: " + ex.Message + ", SQL Query: " + queryCurrencyData, MessageLogEvent.ERROR);
                        dbCon.Close();
                        return result;
                    }

                    // Create taxcode data query.
                    string queryTaxCodeData = "SELECT SEQNO, RATE FROM TAX_RATES";

                    // Log for client.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Obtaining tax rate data from " + CONNECTOR_INTERNAL_NAME + " to calculate order totals.", "Order ID: " + webDataOrder.salesOrderNumber + " SQL Query: " + queryTaxCodeData, MessageLogEvent.DEBUG);

                    // Obtain tax rates from connector datasource using tax rate mapping.
                    try
                    {
                        // Loads every tax rate regardless of the order's lines; for example a row
                        // with SEQNO 2 and RATE 10 becomes the entry "2" mapped to 10, later used
                        // as a percentage.
                        SqlCommand dbCmd = new SqlCommand(queryTaxCodeData, dbCon);
                        SqlDataReader dbRdr = dbCmd.ExecuteReader();

                        while (dbRdr.Read())
                        {
                            taxRates.Add(dbRdr["SEQNO"].ToString(), Convert.ToDecimal(dbRdr["RATE"]));
                        }
                        dbRdr.Close();
                    }
                    catch (Exception ex)
                    {
                        allSuccessfullyInserted = false;
                        result.message = "An error occurred before trying to create an order in " + CONNECTOR_EXTERNAL_NAME + ".";
                        result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error occurred whilst trying to get taxcode data before inserting an order into " + CONNECTOR_EXTERNAL_NAME + ", order ID: " + webDataOrder.salesOrderNumber, ex.Message, MessageLogEvent.ERROR);
                        dbCon.Close();
                        return result;
                    }

                    // Obtain account data.
                    if(salesOrderProductCalculateDiscount == "Y")
                    {
                        // Joins the customer's account to its price name; column 0 is PRICENO and
                        // column 1 is PRICE_CALC_SQL, read by index below.
                        string queryAccountData = "SELECT PRICE_NAMES.PRICENO, PRICE_CALC_SQL FROM DR_ACCS INNER JOIN PRICE_NAMES ON (PRICE_NAMES.PRICENO = DR_ACCS.PRICENO) WHERE ACCNO = @ACCNO";

                        // Log for client.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Obtaining account data from " + CONNECTOR_INTERNAL_NAME + " to calculate product discounts.", "Order ID: " + webDataOrder.salesOrderNumber + " SQL Query: " + queryAccountData, MessageLogEvent.DEBUG);

                        // Execute query.
                        try
                        {
                            SqlCommand dbCmd = new SqlCommand(queryAccountData, dbCon);
                            dbCmd.Parameters.Add("@ACCNO", System.Data.SqlDbType.VarChar).Value = webDataOrder.keyCustomerAccountID;
                            SqlDataReader dbRdr = dbCmd.ExecuteReader();

                            if (dbRdr.Read())
                            {
                                // A stored price expression is used as given; when it is NULL a
                                // column name is formed from the price number, so PRICENO 3 gives
                                // "SELLPRICE3". If the account has no row, customerPriceCalc stays
                                // empty and the per-product price lookup is skipped.
                                if (dbRdr[1] != System.DBNull.Value)
                                {
                                    customerPriceCalc = dbRdr[1].ToString();
                                }
                                else
                                {
                                    customerPriceCalc = "SELLPRICE" + dbRdr[0].ToString();
                                }
                            }
                            dbRdr.Close();
                        }
                        catch (Exception ex)
                        {
                            // As with the earlier lookups, failure here returns before the
                            // transaction starts and closes the connection.
                            allSuccessfullyInserted = false;
                            result.message = "An error occurred before trying to trying to create an order in " + CONNECTOR_EXTERNAL_NAME + ".";
                            result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error occurred whilst trying to get account data before inserting an order into " + CONNECTOR_EXTERNAL_NAME + ", order ID: " + webDataOrder.salesOrderNumber, ex.Message, MessageLogEvent.ERROR);
                            dbCon.Close();
                            return result;
                        }
                    }


                    // Format fields for delivery same as order & deliverycontact.
                    string deliveryOrgName = "";
                    // Organisation and contact are joined with a hyphen when both exist, for
                    // example "Shop" and "Sam" give "Shop-Sam". Trim is called on the raw fields,
                    // so a null field throws and is reported through the general catch at the end
                    // of the method.
                    if (webDataOrder.deliveryOrgName.Trim().Length > 0 && webDataOrder.deliveryContact.Trim().Length > 0)
                    {
                        deliveryOrgName = webDataOrder.deliveryOrgName.Trim() + "-" + webDataOrder.deliveryContact.Trim();
                    }
                    else if (webDataOrder.deliveryOrgName.Trim().Length > 0)
                    {
                        deliveryOrgName = webDataOrder.deliveryOrgName.Trim();
                    }
                    else if (webDataOrder.deliveryContact.Trim().Length > 0)
                    {
                        deliveryOrgName = webDataOrder.deliveryContact.Trim();
                    }

                    // Format delivery same as state & postcode.
                    string deliveryState = "";
                    // Region comes before postcode when both are present, for example "Region" and
                    // "1234" give "Region 1234"; either alone is used as is.
                    if (webDataOrder.deliveryPostcode.Trim().Length > 0 && webDataOrder.deliveryRegionName.Trim().Length > 0)
                    {
                        deliveryState = webDataOrder.deliveryRegionName.Trim() + " " + webDataOrder.deliveryPostcode.Trim();
                    }
                    else if (webDataOrder.deliveryPostcode.Trim().Length > 0)
                    {
                        deliveryState = webDataOrder.deliveryPostcode.Trim();
                    }
                    else if (webDataOrder.deliveryRegionName.Trim().Length > 0)
                    {
                        deliveryState = webDataOrder.deliveryRegionName.Trim();
                    }

                    // Format delivery method data.
                    string freightMethod = "";
                    // The dispatch text is a template from SalesOrderDispatchFieldFormat with
                    // three placeholders replaced by the order's location fields. The same
                    // non-blank check decides below whether DISPATCH_INFO is added to the header.
                    if (!String.IsNullOrWhiteSpace(webDataOrder.externalLocationCode))
                    {
                        freightMethod = properties.getAdaptorProperty("SalesOrderDispatchFieldFormat");
                        freightMethod = freightMethod.Replace("{externalLocationCode}", webDataOrder.externalLocationCode);
                        freightMethod = freightMethod.Replace("{externalLocationName}", webDataOrder.externalLocationName);
                        freightMethod = freightMethod.Replace("{externalKeyLocationID}", webDataOrder.externalKeyLocationID);
                    }

                    // Log for client.
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Setting data for the " + CONNECTOR_INTERNAL_NAME + " order.", "Order ID: " + webDataOrder.salesOrderNumber, MessageLogEvent.DEBUG);

                    // Setting insert for the order header data.
                    insertFields.Add(new Tuple<string, char, string, int, decimal, DateTime>("STATUS", 'I', taxCodeKey, 0, financialsTaxRate, taxableDate));
                    // Each tuple is column name, type character, string, int, decimal and DateTime
                    // value; 'S', 'I', 'D' and 'T' select which slot is bound. Text is cut with
                    // Substring and Math.Min to the column width, for example a 25-character
                    // purchase order number keeps its first 20 characters; a shorter value is kept
                    // whole.
                    insertFields.Add(new Tuple<string, char, string, int, decimal, DateTime>("ACCNO", 'S', webDataOrder.keyCustomerAccountID, taxCode, financialsTaxRate, taxableDate));
                    insertFields.Add(new Tuple<string, char, string, int, decimal, DateTime>("ORDERDATE", 'T', taxCodeKey, taxCode, financialsTaxRate, dateOrder));
                    insertFields.Add(new Tuple<string, char, string, int, decimal, DateTime>("DUEDATE", 'T', taxCodeKey, taxCode, financialsTaxRate, dateDueBy));
                    insertFields.Add(new Tuple<string, char, string, int, decimal, DateTime>("CUSTORDERNO", 'S', webDataOrder.purchaseOrderNumber.Substring(0, Math.Min(webDataOrder.purchaseOrderNumber.Length, 20)), taxCode, financialsTaxRate, taxableDate));
                    insertFields.Add(new Tuple<string, char, string, int, decimal, DateTime>("REFERENCE", 'S', webDataOrder.salesOrderCode.Substring(0, Math.Min(webDataOrder.salesOrderCode.Length, 20)), taxCode, financialsTaxRate, taxableDate));
                    insertFields.Add(new Tuple<string, char, string, int, decimal, DateTime>("ADDRESS1", 'S', deliveryOrgName.Substring(0, Math.Min(deliveryOrgName.Length, 30)), taxCode, financialsTaxRate, taxableDate));
                    insertFields.Add(new Tuple<string, char, string, int, decimal, DateTime>("ADDRESS2", 'S', webDataOrder.deliveryAddress1.Substring(0, Math.Min(webDataOrder.deliveryAddress1.Length, 30)), taxCode, financialsTaxRate, taxableDate));
                    insertFields.Add(new Tuple<string, char, string, int, decimal, DateTime>("ADDRESS3", 'S', webDataOrder.deliveryAddress2.Substring(0, Math.Min(webDataOrder.deliveryAddress2.Length, 30)), taxCode, financialsTaxRate, taxableDate));
                    insertFields.Add(new Tuple<string, char, string, int, decimal, DateTime>("ADDRESS4", 'S', webDataOrder.deliveryAddress3.Substring(0, Math.Min(webDataOrder.deliveryAddress3.Length, 30)), taxCode, financialsTaxRate, taxableDate));
                    insertFields.Add(new Tuple<string, char, string, int, decimal, DateTime>("ADDRESS5", 'S', deliveryState.Substring(0, Math.Min(deliveryState.Length, 30)), taxCode, financialsTaxRate, taxableDate));
                    insertFields.Add(new Tuple<string, char, string, int, decimal, DateTime>("ADDRESS6", 'S', webDataOrder.deliveryCountryName.Substring(0, Math.Min(webDataOrder.deliveryCountryName.Length, 30)), taxCode, financialsTaxRate, taxableDate));
                    insertFields.Add(new Tuple<string, char, string, int, decimal, DateTime>("INSTRUCTIONS", 'S', webDataOrder.instructions.Substring(0, Math.Min(webDataOrder.instructions.Length, 255)), taxCode, financialsTaxRate, taxableDate));
                    // The subtotal is taken inc or ex tax according to SalesOrderImportShowIncTax,
                    // and TAXINC below records the same choice as "Y" or "N" so the two stay
                    // consistent.
                    insertFields.Add(new Tuple<string, char, string, int, decimal, DateTime>("SUBTOTAL", 'D', taxCodeKey, taxCode, salesOrderImportShowIncTax ? webDataOrder.totalPriceIncTax : webDataOrder.totalPriceExTax, taxableDate));
                    insertFields.Add(new Tuple<string, char, string, int, decimal, DateTime>("TAXTOTAL", 'D', taxCodeKey, taxCode, webDataOrder.totalTax, taxableDate));
                    insertFields.Add(new Tuple<string, char, string, int, decimal, DateTime>("SALESNO", 'S', webDataOrder.salesRepCode, taxCode, financialsTaxRate, taxableDate));
                    // These two fields carry the values read from CURRENCIES; EXCHRATE is bound as
                    // a Decimal using the decimal slot.
                    insertFields.Add(new Tuple<string, char, string, int, decimal, DateTime>("CURRENCYNO", 'I', taxCodeKey, currencyCode, financialsTaxRate, taxableDate));
                    insertFields.Add(new Tuple<string, char, string, int, decimal, DateTime>("EXCHRATE", 'D', taxCodeKey, taxCode, currencyRate, taxableDate));
                    insertFields.Add(new Tuple<string, char, string, int, decimal, DateTime>("TAXINC", 'S', (salesOrderImportShowIncTax ? "Y" : "N"), taxCode, financialsTaxRate, taxableDate));
                    insertFields.Add(new Tuple<string, char, string, int, decimal, DateTime>("BACKORDER", 'S', "N", taxCode, financialsTaxRate, taxableDate));
                    if (!String.IsNullOrWhiteSpace(webDataOrder.externalLocationCode) ){
                        insertFields.Add(new Tuple<string, char, string, int, decimal, DateTime>("DISPATCH_INFO", 'S', freightMethod.Substring(0, Math.Min(freightMethod.Length, 70)), taxCode, financialsTaxRate, taxableDate));
                    }
                    // PAYMENT_STATUS and ORDSTATUS are written as the fixed integers given here
                    // through the int slot, while SALESNO above is written untrimmed and uncut.
                    insertFields.Add(new Tuple<string, char, string, int, decimal, DateTime>("PAYMENT_STATUS", 'I', taxCodeKey, 0, financialsTaxRate, taxableDate));
                    insertFields.Add(new Tuple<string, char, string, int, decimal, DateTime>("ORDSTATUS", 'I', taxCodeKey, 20, financialsTaxRate, taxableDate));
                    insertFields.Add(new Tuple<string, char, string, int, decimal, DateTime>("SHIP_COMPLETE", 'S', "N", taxCode, financialsTaxRate, taxableDate));

                    // Prepare insert order query.
                    string fieldNames = "";
                    string fieldLabels = "";
                    string queryData = "";

                    // Column names and "@IDn" labels are built from the same index, with n equal
                    // to the tuple's position plus one. The binding loop for the default insert
                    // uses the same i + 1 rule, which keeps each label paired with its tuple; a
                    // tuple with an unrecognised type character would be left out of both.
                    for (int i = 0; i < insertFields.Count; i++)
                    {
                        if (insertFields[i].Item2 == 'S' || insertFields[i].Item2 == 'I' || insertFields[i].Item2 == 'D' || insertFields[i].Item2 == 'T')
                        {
                            fieldNames += insertFields[i].Item1 + ",";
                            fieldLabels += "@ID" + (i + 1) + ",";
                        }
                    }
                    // The header tuples above are always added, so this branch is taken in
                    // practice; the else branch throws and is reported by the general catch.
                    if (fieldNames.Length > 0)
                    {
                        try
                        {
                            // All narrative, header, line, tax, attribute, surcharge and payment
                            // writes run in this transaction. Every SqlCommand created after this
                            // point must have its Transaction set to dbTr, because SqlClient
                            // refuses to execute a command on a connection with a pending local
                            // transaction otherwise.
                            SqlTransaction dbTr = dbCon.BeginTransaction();
                            int orderHeaderID = 0;
                            // -1 marks that no narrative row was inserted; in that case the
                            // {narrativeSequenceNumber} placeholder is replaced with "-1".
                            int salesOrderNarrativeID = -1;
                            SqlCommand dbCm = null;
                            string[] orderSourceQueryArray = {};


                            // Insert narrative data for sales order.
                            if (!String.IsNullOrEmpty(combineOrderNarrative) || (salesOrderCustomImport && cmdConvNote != null && !String.IsNullOrWhiteSpace(cmdConvNote.sourceCondition)))
                            {
                                if (salesOrderCustomImport)
                                {
                                    // Custom import
                                    queryData = cmdConvNote.sourceCondition;
                                    // The custom narrative template is filled from the whole
                                    // request token. Appending SCOPE_IDENTITY returns the identity
                                    // created by that template's insert in the same batch, which
                                    // ExecuteScalar reads from the first column of the first row.
                                    string queryDataEval = UtilsDataParserWebServiceJSON.evaluateJSONExpression(queryData, webRecord, 0, 0, 1);
                                    queryData = queryDataEval;

                                    // Log.
                                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Sales Order Narrative Insert Query", "Sales Order Code: " + webDataOrder.salesOrderCode + ", SQL Query: " + queryDataEval, MessageLogEvent.DEBUG);

                                    // Create command & retrieve iden.
                                    dbCm = new SqlCommand(queryDataEval + "; SELECT SCOPE_IDENTITY();", dbCon);
                                }
                                else
                                {
                                    // Default import
                                    dbCm = new SqlCommand("INSERT INTO NARRATIVES(NARRATIVE) VALUES(@ID1); SELECT SCOPE_IDENTITY();", dbCon);
                                    // The default insert binds the narrative as a parameter, cut
                                    // to narrativeLengthLimit characters.
                                    dbCm.Parameters.Add("@ID1", System.Data.SqlDbType.VarChar).Value = combineOrderNarrative.Substring(0, Math.Min(combineOrderNarrative.Length, narrativeLengthLimit));
                                }

                                // Assign transaction, execute and get sequence number.
                                dbCm.Transaction = dbTr;
                                // If the executed SQL inserted no identity row, ExecuteScalar
                                // returns DBNull and Convert.ToInt32 throws, which the catch
                                // around the transaction reports with the current query text.
                                salesOrderNarrativeID = Convert.ToInt32(dbCm.ExecuteScalar());
                                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Order narrative record created for " + CONNECTOR_INTERNAL_NAME + " order.", "Order ID: " + webDataOrder.salesOrderNumber + " Narrative: " + combineOrderNarrative + " Narrative Sequence Number: " + salesOrderNarrativeID, MessageLogEvent.DEBUG);
                            }

                            // The narrative link is appended after the label loop, so its label
                            // uses the new count: with 23 header tuples the new tuple sits at
                            // index 23 and gets "@ID24", matching the binding loop's i + 1.
                            if (salesOrderNarrativeID > 0)
                            {
                                insertFields.Add(new Tuple<string, char, string, int, decimal, DateTime>("NARRATIVE_SEQNO", 'I', taxCodeKey, salesOrderNarrativeID, financialsTaxRate, taxableDate));
                                fieldNames += "NARRATIVE_SEQNO,";
                                fieldLabels += "@ID" + insertFields.Count + ",";
                            }
                            
                            // Update insert data with combined narrative sequence.
                            fieldNames = fieldNames.Substring(0, fieldNames.Length - 1);
                            // Both strings always end in a comma at this point, so dropping the
                            // last character leaves valid comma-separated lists.
                            fieldLabels = fieldLabels.Substring(0, fieldLabels.Length - 1);



                            // Assign and execute import query based on custom or not.
                            if (salesOrderCustomImport && cmdConv != null && !String.IsNullOrWhiteSpace(cmdConv.sourceCondition))
                            {
                                // Parse cmd around query separator.
                                orderSourceQueryArray = cmdConv.sourceCondition.Split(new string[] { QUERY_SEPARATOR }, StringSplitOptions.None);

                                // First query is order header.
                                string queryDataEval = (orderSourceQueryArray.Length > 0 ? orderSourceQueryArray[0] : "");

                                // Update query for narrative.
                                queryDataEval = queryDataEval.Replace("{narrativeSequenceNumber}", salesOrderNarrativeID.ToString());
                                // In custom mode the header template is split on QUERY_SEPARATOR;
                                // element 0 is the header insert prepared here and elements 1
                                // onward run after the header has its new ID. Placeholders are
                                // replaced by plain text substitution, so the template must supply
                                // any quoting around values such as the currency code.
                                queryDataEval = queryDataEval.Replace("{currencyCode}", currencyCode.ToString());
                                // The exchange rate is formatted with four decimals, for example a
                                // rate of 0.75 becomes "0.7500".
                                queryDataEval = queryDataEval.Replace("{exchangeRate}", currencyRate.ToString("F4"));
                                queryDataEval = queryDataEval.Replace("{setPricingIncTax}", (salesOrderImportShowIncTax ? "Y" : "N"));
                                queryDataEval = queryDataEval.Replace("{orderDueDays}", salesOrderImportDueDays.ToString());
                                // {orderSubTotalPrice} follows the same inc or ex tax choice as
                                // the default SUBTOTAL field, formatted with four decimals.
                                queryDataEval = queryDataEval.Replace("{orderSubTotalPrice}", (salesOrderImportShowIncTax ? webDataOrder.totalPriceIncTax : webDataOrder.totalPriceExTax).ToString("F4"));

                                // Update query for payment options.
                                queryDataEval = queryDataEval.Replace("{applyPayments}", (applyPayments ? "Y" : "N"));
                                // Payment placeholders receive the raw property strings unchanged;
                                // {applyPayments} becomes "Y" or "N".
                                queryDataEval = queryDataEval.Replace("{paymentGLCode}", paymentGLCode);
                                queryDataEval = queryDataEval.Replace("{paymentStaffNumber}", paymentStaffNumber);
                                queryDataEval = queryDataEval.Replace("{paymentNumberProprietary}", paymentNumberProprietary);
                                queryDataEval = queryDataEval.Replace("{paymentNumberCreditCard}", paymentNumberCreditCard);

                                queryData = queryDataEval;
                                // Placeholders are replaced before the JSON expressions are
                                // evaluated, and queryData keeps the latest text so error messages
                                // can show the query that failed.
                                queryDataEval = UtilsDataParserWebServiceJSON.evaluateJSONExpression(queryDataEval, webRecord, 0, 0, 1);
                                queryData = queryDataEval;

                                // Log.
                                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Sales Order Insert Query", "Sales Order Code: " + webDataOrder.salesOrderCode + ", SQL Query: " + queryDataEval, MessageLogEvent.DEBUG);

                                // Check resulting SQL
                                if (!String.IsNullOrWhiteSpace(queryDataEval))
                                {
                                    // SCOPE_IDENTITY is appended so ExecuteScalar returns the new
                                    // header row ID needed by the line and extra queries.
                                    dbCm = new SqlCommand(queryDataEval + "; SELECT SCOPE_IDENTITY();", dbCon);
                                    dbCm.Transaction = dbTr;
                                }
                                else
                                {
                                    // A blank evaluated header query clears the flag, so the
                                    // header is never executed and every later stage is skipped,
                                    // ending in a rollback.
                                    allSuccessfullyInserted = false;
                                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "The " + CONNECTOR_EXTERNAL_NAME + " sales order could not be inserted due to empty query.", "Sales Order Code: " + webDataOrder.salesOrderCode + ", SQL Query: " + queryData, MessageLogEvent.ERROR);
                                }
                            }
                            else
                            {
                                // Create order header insert command.
                                dbCm = new SqlCommand("INSERT INTO SALESORD_HDR(" + fieldNames + ") VALUES(" + fieldLabels + "); SELECT SCOPE_IDENTITY();", dbCon);
                                // The default header insert uses the generated column list and @ID
                                // labels, with SCOPE_IDENTITY returning the new SALESORD_HDR row
                                // ID.
                                dbCm.Transaction = dbTr;

                                // Prepare insert order query.
                                for (int i = 0; i < insertFields.Count; i++)
                                {
                                    // The type character picks both the SqlDbType and the tuple
                                    // slot bound to the parameter. In parallel a literal SQL text
                                    // is built only for log and error messages, doubling single
                                    // quotes so "O'Neil" appears as 'O''Neil'; dates there use the
                                    // short date format although the parameter carries the full
                                    // DateTime.
                                    if (insertFields[i].Item2 == 'S')
                                    {
                                        dbCm.Parameters.Add("@ID" + (i + 1), System.Data.SqlDbType.VarChar).Value = insertFields[i].Item3;
                                        queryData += "'" + insertFields[i].Item3.Replace("'", "''") + "',";
                                    }
                                    else if (insertFields[i].Item2 == 'I')
                                    {
                                        dbCm.Parameters.Add("@ID" + (i + 1), System.Data.SqlDbType.Int).Value = insertFields[i].Item4;
                                        queryData += insertFields[i].Item4 + ",";
                                    }
                                    else if (insertFields[i].Item2 == 'D')
                                    {
                                        dbCm.Parameters.Add("@ID" + (i + 1), System.Data.SqlDbType.Decimal).Value = insertFields[i].Item5;
                                        queryData += insertFields[i].Item5 + ",";
                                    }
                                    else if (insertFields[i].Item2 == 'T')
                                    {
                                        dbCm.Parameters.Add("@ID" + (i + 1), System.Data.SqlDbType.DateTime).Value = insertFields[i].Item6;
                                        queryData += insertFields[i].Item6.ToString("d") + ",";
                                    }
                                }
                                // This literal text is only used in messages; the parameterised
                                // command built above is the one executed.
                                queryData = "INSERT INTO SALESORD_HDR(" + fieldNames + ") VALUES(" + queryData.Substring(0, queryData.Length - 1) + ")";
                            }


                            // Execute sales order insert query.
                            if (allSuccessfullyInserted && dbCm != null)
                            {
                                // The header ID returned by SCOPE_IDENTITY is substituted as
                                // {newOrderID} and bound to HDR_SEQNO for every line and
                                // surcharge; a value of zero or less is treated as a failed
                                // insert.
                                orderHeaderID = Convert.ToInt32(dbCm.ExecuteScalar());

                                if (orderHeaderID <= 0)
                                {
                                    allSuccessfullyInserted = false;
                                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "The " + CONNECTOR_EXTERNAL_NAME + " sales order could not be inserted, order import aborting.", "Sales Order Code: " + webDataOrder.salesOrderCode + ", SQL Query: " + queryData, MessageLogEvent.ERROR);
                                }
                                else
                                {
                                    allSuccessfullyInserted = true;
                                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Order header data record created for " + CONNECTOR_INTERNAL_NAME + " order.", "Sales Order Code: " + webDataOrder.salesOrderCode + " Order Header ID: " + orderHeaderID + " SQL Query: " + queryData, MessageLogEvent.DEBUG);
                                }
                            }


                            // Execute the extra order queries.
                            if (allSuccessfullyInserted && salesOrderCustomImport && orderSourceQueryArray.Length > 1)
                            {
                                // Extra header queries get the same placeholders as the header
                                // plus {newOrderID}, so they can reference the new row. A blank
                                // evaluated query is skipped; otherwise ExecuteNonQuery must
                                // report at least one affected row, and statements that return -1
                                // or 0 count as failures and stop the loop.
                                for (int q = 1; q < orderSourceQueryArray.Length; q++)
                                {
                                    string queryDataEval = orderSourceQueryArray[q];

                                    queryDataEval = queryDataEval.Replace("{narrativeSequenceNumber}", salesOrderNarrativeID.ToString());
                                    queryDataEval = queryDataEval.Replace("{currencyCode}", currencyCode.ToString());
                                    queryDataEval = queryDataEval.Replace("{exchangeRate}", currencyRate.ToString("F4"));
                                    queryDataEval = queryDataEval.Replace("{setPricingIncTax}", (salesOrderImportShowIncTax ? "Y" : "N"));
                                    queryDataEval = queryDataEval.Replace("{orderDueDays}", salesOrderImportDueDays.ToString());
                                    queryDataEval = queryDataEval.Replace("{orderSubTotalPrice}", (salesOrderImportShowIncTax ? webDataOrder.totalPriceIncTax : webDataOrder.totalPriceExTax).ToString("F4"));
                                    queryDataEval = queryDataEval.Replace("{newOrderID}", orderHeaderID.ToString());
                                    queryDataEval = queryDataEval.Replace("{applyPayments}", (applyPayments ? "Y" : "N"));
                                    queryDataEval = queryDataEval.Replace("{paymentGLCode}", paymentGLCode);
                                    queryDataEval = queryDataEval.Replace("{paymentStaffNumber}", paymentStaffNumber);
                                    queryDataEval = queryDataEval.Replace("{paymentNumberProprietary}", paymentNumberProprietary);
                                    queryDataEval = queryDataEval.Replace("{paymentNumberCreditCard}", paymentNumberCreditCard);

                                    queryData = queryDataEval;
                                    queryDataEval = UtilsDataParserWebServiceJSON.evaluateJSONExpression(queryDataEval, webRecord, 0, 0, 1);
                                    queryData = queryDataEval;

                                    // Log.
                                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Sales Order Insert Query", "Sales Order Code: " + webDataOrder.salesOrderCode + ", SQL Query: " + queryDataEval, MessageLogEvent.DEBUG);

                                    if (!String.IsNullOrWhiteSpace(queryDataEval))
                                    {
                                        dbCm = new SqlCommand(queryDataEval, dbCon);
                                        dbCm.Transaction = dbTr;

                                        if (!(dbCm.ExecuteNonQuery() > 0))
                                        {
                                            allSuccessfullyInserted = false;
                                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "The " + CONNECTOR_EXTERNAL_NAME + " sales order could not be inserted, sales order import aborting.", "Sales Order Code: " + webDataOrder.salesOrderCode + " Order Query Index: " + q, MessageLogEvent.ERROR);
                                            break;
                                        }
                                    }
                                }
                            }


                            // Structure the line item insert query.
                            if (allSuccessfullyInserted)
                            {
                                // The default line insert has fifteen columns bound positionally
                                // to @ID1 through @ID15; surcharges in default mode reuse the same
                                // statement and order.
                                string queryTextLine = "INSERT INTO SALESORD_LINES(ACCNO,HDR_SEQNO,STOCKCODE,DESCRIPTION,ORD_QUANT,UNITPRICE,TAXRATE_NO,TAXRATE,LINKED_STOCKCODE,LINKED_QTY,HDR_STATUS,SHOWLINE,CUSTORDERNO,DUEDATE,DISCOUNT)";
                                string queryColumnLine = "VALUES (@ID1,@ID2,@ID3,@ID4,@ID5,@ID6,@ID7,@ID8,@ID9,@ID10,@ID11,@ID12,@ID13,@ID14,@ID15)";

                                // Define item values.
                                string orderLineTaxCode;
                                string productDiscount;
                                decimal productTaxRate = 0;
                                decimal productItemDiscount = 0;
                                decimal productItemPrice = 0;
                                // lineCount starts at -1 and is incremented before use, so the
                                // first line has index 0. It indexes both the JSON lines and
                                // webDataOrder.lines, which stay aligned because the JSON was
                                // serialized from the same object.
                                int lineCount = -1;
                                string orderItemQuery = queryTextLine + " " + queryColumnLine;

                                // Pass values of line items to insert data.
                                JToken webRecordLineItem = null;
                                // In default mode this one command is reused for every product
                                // line, with its parameters cleared after each execution. In
                                // custom mode the variable is replaced by a new command per
                                // template, and orderItemQuery is overwritten with the evaluated
                                // text.
                                SqlCommand dbCmPrice = new SqlCommand(orderItemQuery, dbCon);
                                dbCmPrice.Transaction = dbTr;
                                SqlCommand dbCmProductPrice = null;
                                // The per-product price command is only created when discount
                                // calculation is on and a price expression was found for the
                                // customer; otherwise every line keeps the web price with zero
                                // discount.
                                if (salesOrderProductCalculateDiscount == "Y" && !string.IsNullOrWhiteSpace(customerPriceCalc))
                                {
                                    dbCmProductPrice = new SqlCommand("", dbCon);
                                    dbCmProductPrice.Transaction = dbTr;
                                }

                                // Log.
                                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Setting products for " + CONNECTOR_INTERNAL_NAME + " order.", "Order ID: " + webDataOrder.salesOrderNumber, MessageLogEvent.DEBUG);

                                // Create line items.
                                var storeLines = webRecord.SelectTokens("orderRecord.lines[*]");
                                foreach (var storeLine in storeLines)
                                {
                                    // Obtain selected record data set.
                                    lineCount++;
                                    // The typed line at the same index supplies product code,
                                    // prices, quantity and taxes, while storeLine is the JSON
                                    // token used for template evaluation.
                                    ESDRecordOrderSaleLine webDataLine = webDataOrder.lines[lineCount];

                                    // Add line item if is product.
                                    if(webDataLine.lineType.ToUpper() == "PRODUCT")
                                    {
                                        // Check tax codes to ensure line item item tax code is valid in the system.
                                        productTaxRate = 0;
                                        // Line types are compared in upper case, so "Product" also
                                        // matches. Each product line resets its rate and discount
                                        // and starts from the web price inc or ex tax according to
                                        // the setting, with tax code "0" until a valid code is
                                        // found.
                                        productItemDiscount = 0;
                                        productItemPrice = (salesOrderImportShowIncTax ? webDataLine.priceIncTax : webDataLine.priceExTax);
                                        orderLineTaxCode = "0";
                                        decimal productPrice = 0;

                                        // Only the first tax entry is considered. When its code
                                        // exists in taxRates the code and rate are used, for
                                        // example code "2" with rate 10; when it does not,
                                        // TryGetValue leaves the rate at 0 and the code stays "0".
                                        if (webDataLine.taxes.Count > 0 && taxRates.TryGetValue(webDataLine.taxes[0].keyTaxcodeID, out productTaxRate))
                                        {
                                            orderLineTaxCode = webDataLine.taxes[0].keyTaxcodeID;
                                        }
                                        
                                        // Get product price from price field.
                                        if (dbCmProductPrice != null)
                                        {
                                            // Create query to obtain product price.
                                            string queryProductPrice = "SELECT " + customerPriceCalc + ", " + salesOrderImportProductIncTaxField + ", SALESTAXRATE FROM STOCK_ITEMS WHERE STOCKCODE = @STOCKCODE";

                                            // Log for client.
                                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Obtaining product price data from " + CONNECTOR_INTERNAL_NAME + " to calculate product discount.", "Sales Order Code: " + webDataOrder.salesOrderCode + " Product Code: " + webDataLine.productCode + " SQL Query: " + queryProductPrice, MessageLogEvent.DEBUG);

                                            // Execute query.
                                            try
                                            {
                                                // The SELECT is assembled from the customer price
                                                // expression and the inc-tax field property,
                                                // returning price, inc-tax flag and SALESTAXRATE in
                                                // columns 0 to 2. Parameters are cleared before
                                                // adding @STOCKCODE because the same command object
                                                // serves every line.
                                                dbCmProductPrice.CommandText = queryProductPrice;
                                                dbCmProductPrice.Parameters.Clear();
                                                dbCmProductPrice.Parameters.Add("@STOCKCODE", System.Data.SqlDbType.VarChar).Value = webDataLine.productCode;
                                                SqlDataReader dbRdr = dbCmProductPrice.ExecuteReader();

                                                if (dbRdr.Read())
                                                {
                                                    // Column 1 is cast directly to string, so a NULL
                                                    // there throws and the catch below aborts the line
                                                    // loop.
                                                    bool productCustomerIncTax = ((string) dbRdr[1]).ToUpper() == "Y";
                                                    productPrice = Convert.ToDecimal(dbRdr[0]);
                                                    // A stock price of zero or less keeps the web price
                                                    // with no discount. When the customer and product
                                                    // tax settings agree, discount is (list - web) /
                                                    // list * 100: list 50 and web 40 give 20, and the
                                                    // unit price becomes 50 so the stored price less 20
                                                    // percent equals the web price.
                                                    if (productPrice > 0)
                                                    {
                                                        // Match prices based on customer inc tax and whether products have inc tax.
                                                        if ((productCustomerIncTax && salesOrderImportShowIncTax) || (!productCustomerIncTax && !salesOrderImportShowIncTax))
                                                        {
                                                            // Set discount and price if customer and product have the same tax setting.
                                                            productItemDiscount = (productPrice - productItemPrice) / productPrice * 100;
                                                            productItemPrice = productPrice;
                                                        }
                                                        else
                                                        {
                                                            // Use product tax and set discount and price. Use tax rate from product to display online price.
                                                            decimal productTax = 0;
                                                            // With differing tax settings the stock price is
                                                            // converted using the product's SALESTAXRATE looked
                                                            // up in taxRates, and only when the line has at
                                                            // least one tax. If that lookup fails the web price
                                                            // is kept with no discount.
                                                            if (webDataLine.taxes.Count > 0 && taxRates.TryGetValue(dbRdr[2].ToString(), out productTax))
                                                            {
                                                                // Convert price to match tax settings of customer account.
                                                                if (productCustomerIncTax == true)
                                                                {
                                                                    // An inc-tax stock price is reduced to ex tax, for
                                                                    // example 110 at 10 percent gives 100; compared with
                                                                    // a web ex-tax price of 90 the discount is 10
                                                                    // percent.
                                                                    productPrice = productPrice / (1 + productTax / 100);
                                                                }
                                                                else
                                                                {
                                                                    // An ex-tax stock price is raised to inc tax, for
                                                                    // example 100 at 10 percent gives 110.
                                                                    productPrice = productPrice * (1 + productTax / 100);
                                                                }

                                                                // Calculate discount based on product default price.
                                                                if (productPrice > 0)
                                                                {
                                                                    productItemDiscount = (productPrice - productItemPrice) / productPrice * 100;
                                                                    productItemPrice = productPrice;
                                                                }
                                                            }

                                                        }

                                                    }
                                                }
                                                // The reader is closed before the line insert runs
                                                // on the same connection, which allows only one open
                                                // reader here.
                                                dbRdr.Close();
                                            }
                                            catch (Exception ex)
                                            {
                                                // A price lookup failure clears the flag and break
                                                // leaves the line loop; the surcharge and payment
                                                // stages are then skipped and the transaction is
                                                // rolled back.
                                                allSuccessfullyInserted = false;
                                                result.message = "An error occurred while trying to create an order in " + CONNECTOR_EXTERNAL_NAME + ".";
                                                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
                                                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error occurred whilst trying to get account data before inserting an order into " + CONNECTOR_EXTERNAL_NAME + ", Sales Order Code: " + webDataOrder.salesOrderCode + " product code: " + webDataLine.productCode, ex.Message, MessageLogEvent.ERROR);
                                                break;
                                            }
                                        }


                                        // Add item
                                        if (salesOrderCustomImport)
                                        {
                                            // Add custom line
                                            if (cmdConvLine != null && !String.IsNullOrWhiteSpace(cmdConvLine.sourceCondition))
                                            {
                                                // Cleaup key fields.
                                                queryData = cmdConvLine.sourceCondition.Replace("{newOrderID}", orderHeaderID.ToString());
                                                // Both unit price placeholders receive the same
                                                // value, the possibly adjusted price, and numeric
                                                // placeholders use four decimals, so 12.5 becomes
                                                // "12.5000". The template is evaluated against this
                                                // line's token with lineCount as the index.
                                                queryData = queryData.Replace("{orderLineUnitPrice}", productItemPrice.ToString("F4"));
                                                queryData = queryData.Replace("{priceLevelUnitPrice}", productItemPrice.ToString("F4"));
                                                queryData = queryData.Replace("{taxRateNumber}", orderLineTaxCode);
                                                queryData = queryData.Replace("{productTaxRate}", productTaxRate.ToString("F4"));
                                                queryData = queryData.Replace("{productDiscount}", productItemDiscount.ToString("F4"));
                                                queryData = queryData.Replace("{setPricingIncTax}", (salesOrderImportShowIncTax ? "Y" : "N"));
                                                queryData = queryData.Replace("{orderDueDays}", salesOrderImportDueDays.ToString());
                                                
                                                // Evaluate full query.
                                                orderItemQuery = UtilsDataParserWebServiceJSON.evaluateJSONExpression(queryData, storeLine, lineCount, 0, 1);
                                                queryData = orderItemQuery;

                                                // Log.
                                                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Sales Order Line Insert Query", "Sales Order Code: " + webDataOrder.salesOrderCode + ", Line Index: " + lineCount + ", SQL Query: " + orderItemQuery, MessageLogEvent.DEBUG);

                                                if (!String.IsNullOrWhiteSpace(orderItemQuery))
                                                {
                                                    dbCmPrice = new SqlCommand(orderItemQuery, dbCon);
                                                    dbCmPrice.Transaction = dbTr;
                                                }
                                                else
                                                {
                                                    // A blank evaluated line query skips the line
                                                    // entirely, including its tax and attribute steps.
                                                    continue;
                                                }
                                            }
                                            else
                                            {
                                                // Skip.
                                                continue;
                                            }
                                        }
                                        else
                                        {
                                            // Add product. Check stock item to get product price to compair with customer price.
                                            dbCmPrice.Parameters.Add("@ID1", System.Data.SqlDbType.VarChar).Value = webDataOrder.keyCustomerAccountID;
                                            // ACCNO is the customer, HDR_SEQNO the new header, and
                                            // the stock code is also written as LINKED_STOCKCODE
                                            // with LINKED_QTY 1. The description is cut to 40
                                            // characters, HDR_STATUS is 0, SHOWLINE is "Y", the
                                            // purchase order number is cut to 20, and DISCOUNT is
                                            // the percentage computed above.
                                            dbCmPrice.Parameters.Add("@ID2", System.Data.SqlDbType.Int).Value = orderHeaderID;
                                            dbCmPrice.Parameters.Add("@ID3", System.Data.SqlDbType.VarChar).Value = webDataLine.productCode;
                                            dbCmPrice.Parameters.Add("@ID4", System.Data.SqlDbType.VarChar).Value = webDataLine.productDescription.Substring(0, Math.Min(webDataLine.productDescription.Length, 40));
                                            dbCmPrice.Parameters.Add("@ID5", System.Data.SqlDbType.Decimal).Value = webDataLine.quantity;
                                            dbCmPrice.Parameters.Add("@ID6", System.Data.SqlDbType.Decimal).Value = productItemPrice;
                                            dbCmPrice.Parameters.Add("@ID7", System.Data.SqlDbType.VarChar).Value = orderLineTaxCode;
                                            dbCmPrice.Parameters.Add("@ID8", System.Data.SqlDbType.Decimal).Value = productTaxRate;
                                            dbCmPrice.Parameters.Add("@ID9", System.Data.SqlDbType.VarChar).Value = webDataLine.productCode;
                                            dbCmPrice.Parameters.Add("@ID10", System.Data.SqlDbType.Decimal).Value = 1;
                                            dbCmPrice.Parameters.Add("@ID11", System.Data.SqlDbType.Int).Value = 0;
                                            dbCmPrice.Parameters.Add("@ID12", System.Data.SqlDbType.VarChar).Value = "Y";
                                            dbCmPrice.Parameters.Add("@ID13", System.Data.SqlDbType.VarChar).Value = webDataOrder.purchaseOrderNumber.Substring(0, Math.Min(webDataOrder.purchaseOrderNumber.Length, 20));
                                            dbCmPrice.Parameters.Add("@ID14", System.Data.SqlDbType.DateTime).Value = dateDueBy;
                                            dbCmPrice.Parameters.Add("@ID15", System.Data.SqlDbType.Decimal).Value = productItemDiscount;
                                        }
                                        // A line must affect at least one row or the import
                                        // aborts. Parameters are cleared after success so the next
                                        // line can add @ID1 to @ID15 again on the same command.
                                        if (!(dbCmPrice.ExecuteNonQuery() > 0))
                                        {
                                            allSuccessfullyInserted = false;
                                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "The " + CONNECTOR_EXTERNAL_NAME + " sales order could not be inserted, sales order import aborting.", "Sales Order Code: " + webDataOrder.salesOrderCode + " Product Code: " + webDataLine.productCode, MessageLogEvent.ERROR);
                                            break;
                                        }
                                        dbCmPrice.Parameters.Clear();
                                    }
                                    else if (webDataLine.lineType.ToUpper() == "TEXT")
                                    {
                                        // Add text.
                                        if (salesOrderCustomImport)
                                        {
                                            // Text lines are only written in custom mode with a
                                            // text template; otherwise they are skipped with
                                            // continue, which also skips the tax and attribute
                                            // steps for that line.
                                            if (cmdConvLineText != null && !String.IsNullOrWhiteSpace(cmdConvLineText.sourceCondition))
                                            {
                                                // Cleaup key fields.
                                                queryData = cmdConvLineText.sourceCondition.Replace("{newOrderID}", orderHeaderID.ToString());
                                                queryData = queryData.Replace("{setPricingIncTax}", (salesOrderImportShowIncTax ? "Y" : "N"));
                                                queryData = queryData.Replace("{orderDueDays}", salesOrderImportDueDays.ToString());

                                                string queryDataEval = UtilsDataParserWebServiceJSON.evaluateJSONExpression(queryData, storeLine, lineCount, 0, 1);
                                                queryData = queryDataEval;

                                                // Log.
                                                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Sales Order Text Line Insert Query", "Sales Order Code: " + webDataOrder.salesOrderCode + ", Line Index: " + lineCount + ", SQL Query: " + queryDataEval, MessageLogEvent.DEBUG);

                                                if (!String.IsNullOrWhiteSpace(queryDataEval))
                                                {
                                                    dbCmPrice = new SqlCommand(queryDataEval, dbCon);
                                                    dbCmPrice.Transaction = dbTr;

                                                    if (!(dbCmPrice.ExecuteNonQuery() > 0))
                                                    {
                                                        allSuccessfullyInserted = false;
                                                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "The " + CONNECTOR_EXTERNAL_NAME + " sales order could not be inserted, sales order import aborting.", "Sales Order Code: " + webDataOrder.salesOrderCode + " Order Line Index: " + lineCount, MessageLogEvent.ERROR);
                                                        break;
                                                    }
                                                    dbCmPrice.Parameters.Clear();
                                                }
                                                else
                                                {
                                                    continue;
                                                }
                                            }
                                            else
                                            {
                                                // Skip.
                                                continue;
                                            }                                            
                                        }
                                        else
                                        {
                                            // Skipp import line item text for default setup.
                                            continue;
                                        }
                                    }


                                    // Add line item taxes if is product.
                                    if ((allSuccessfullyInserted && webDataLine.taxes != null))
                                    {
                                        // This step runs for product lines and for line types
                                        // other than PRODUCT and TEXT, which insert nothing above
                                        // but still reach the tax and attribute steps. In default
                                        // mode no tax rows are written; tax is carried by the
                                        // line's TAXRATE and the header TAXTOTAL.
                                        if (salesOrderCustomImport)
                                        {
                                            // Add custom tax line item
                                            if (cmdConvLineTaxes != null && !String.IsNullOrWhiteSpace(cmdConvLineTaxes.sourceCondition))
                                            {
                                                // Each entry of the line's taxes array gets its own
                                                // insert, evaluated against the tax token but with
                                                // lineCount as the index. A failure stops this tax
                                                // loop and the cleared flag leads to rollback.
                                                int taxLineCount = -1;
                                                var storeLineTaxs = storeLine.SelectTokens("taxes[*]");
                                                foreach (var storeLineTax in storeLineTaxs)
                                                {
                                                    // Cleaup key fields.
                                                    taxLineCount++;
                                                    queryData = cmdConvLineTaxes.sourceCondition.Replace("{newOrderID}", orderHeaderID.ToString());
                                                    queryData = queryData.Replace("{setPricingIncTax}", (salesOrderImportShowIncTax ? "Y" : "N"));
                                                    queryData = queryData.Replace("{orderDueDays}", salesOrderImportDueDays.ToString());

                                                    string queryDataEval = UtilsDataParserWebServiceJSON.evaluateJSONExpression(queryData, storeLineTax, lineCount, 0, 1);
                                                    queryData = queryDataEval;

                                                    // Log.
                                                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Sales Order Line Tax Insert Query", "Sales Order Code: " + webDataOrder.salesOrderCode + ", Line Index: " + lineCount + " Line Tax Index: " + taxLineCount + ", SQL Query: " + queryDataEval, MessageLogEvent.DEBUG);

                                                    if (!String.IsNullOrWhiteSpace(queryDataEval))
                                                    {
                                                        dbCmPrice = new SqlCommand(queryDataEval, dbCon);
                                                        dbCmPrice.Transaction = dbTr;

                                                        if (!(dbCmPrice.ExecuteNonQuery() > 0))
                                                        {
                                                            allSuccessfullyInserted = false;
                                                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "The " + CONNECTOR_EXTERNAL_NAME + " sales order line tax could not be inserted, sales order import aborting.", "Sales Order Code: " + webDataOrder.salesOrderCode + " Line Index: " + lineCount + " Line Tax Index: " + taxLineCount, MessageLogEvent.ERROR);
                                                            break;
                                                        }
                                                        dbCmPrice.Parameters.Clear();
                                                    }
                                                    else
                                                    {
                                                        continue;
                                                    }                                                                                        
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Default adds tax as an order header instead of as an item tax.
                                        }
                                    }


                                    // Add line item attribute profiles.
                                    if (allSuccessfullyInserted && salesOrderCustomImport && webDataLine.attributes != null)
                                    {
                                        // Each attribute token gets one profile insert followed by
                                        // one insert per entry in its values array. A blank
                                        // profile query skips only the profile row; its values are
                                        // still processed.
                                        if (cmdConvLineAttributeProfile != null && !String.IsNullOrWhiteSpace(cmdConvLineAttributeProfile.sourceCondition))
                                        {
                                            // Loop cat atturibute profiles.
                                            int attributeProfileCount = -1;
                                            var storeLineAttributes = storeLine.SelectTokens("attributes[*]");
                                            foreach (var storeLineAttribute in storeLineAttributes)
                                            {
                                                attributeProfileCount++;

                                                // Cleaup key fields.
                                                queryData = cmdConvLineAttributeProfile.sourceCondition.Replace("{newOrderID}", orderHeaderID.ToString());
                                                queryData = queryData.Replace("{setPricingIncTax}", (salesOrderImportShowIncTax ? "Y" : "N"));
                                                queryData = queryData.Replace("{orderDueDays}", salesOrderImportDueDays.ToString());

                                                // The profile index advances once per profile and
                                                // also once per value inside the inner loop; a
                                                // profile with two values moves it from 0 to 2, so
                                                // the next profile is evaluated with index 3.
                                                string queryDataEval = UtilsDataParserWebServiceJSON.evaluateJSONExpression(queryData, storeLineAttribute, attributeProfileCount, 0, 1);
                                                queryData = queryDataEval;

                                                // Log.
                                                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Sales Order Line Attribute Profile Insert Query", "Sales Order Code: " + webDataOrder.salesOrderCode + ", Line Index: " + lineCount + ", SQL Query: " + queryDataEval, MessageLogEvent.DEBUG);

                                                if (!String.IsNullOrWhiteSpace(queryDataEval))
                                                {
                                                    dbCmPrice = new SqlCommand(queryDataEval, dbCon);
                                                    dbCmPrice.Transaction = dbTr;

                                                    if (!(dbCmPrice.ExecuteNonQuery() > 0))
                                                    {
                                                        allSuccessfullyInserted = false;
                                                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "The " + CONNECTOR_EXTERNAL_NAME + " sales order line attribute profile could not be inserted, sales order import aborting.", "Sales Order Code: " + webDataOrder.salesOrderCode + " Product Code: " + webDataLine.productCode + " Line Index: " + lineCount + " Attribute Profile Index: " + attributeProfileCount, MessageLogEvent.ERROR);
                                                        break;
                                                    }
                                                }

                                                // Add line item attributes.
                                                if (cmdConvLineAttribute != null && !String.IsNullOrWhiteSpace(cmdConvLineAttribute.sourceCondition))
                                                {
                                                    // Loop item attributes.
                                                    int attributeCount = -1;
                                                    var storeLineAttributeValues = storeLineAttribute.SelectTokens("values[*]");
                                                    foreach (var storeLineAttributeValue in storeLineAttributeValues)
                                                    {
                                                        attributeProfileCount ++;
                                                        attributeCount ++;

                                                        // Cleaup key fields.
                                                        queryData = cmdConvLineAttribute.sourceCondition.Replace("{newOrderID}", orderHeaderID.ToString());
                                                        queryData = queryData.Replace("{setPricingIncTax}", (salesOrderImportShowIncTax ? "Y" : "N"));
                                                        queryData = queryData.Replace("{orderDueDays}", salesOrderImportDueDays.ToString());

                                                        // Values are evaluated against their own token with
                                                        // attributeCount, which restarts at 0 for each
                                                        // profile.
                                                        queryDataEval = UtilsDataParserWebServiceJSON.evaluateJSONExpression(queryData, storeLineAttributeValue, attributeCount, 0, 1);
                                                        queryData = queryDataEval;

                                                        // Log.
                                                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Sales Order Line Attribute Insert Query", "Sales Order Code: " + webDataOrder.salesOrderCode + ", Line Index: " + lineCount + " Attribute Profile Index: " + attributeProfileCount + " Attribute Index: " + attributeCount + ", SQL Query: " + queryDataEval, MessageLogEvent.DEBUG);

                                                        if (!String.IsNullOrWhiteSpace(queryDataEval))
                                                        {
                                                            dbCmPrice = new SqlCommand(queryDataEval, dbCon);
                                                            dbCmPrice.Transaction = dbTr;

                                                            if (!(dbCmPrice.ExecuteNonQuery() > 0))
                                                            {
                                                                allSuccessfullyInserted = false;
                                                                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "The " + CONNECTOR_EXTERNAL_NAME + " sales order line attribute profile could not be inserted, sales order import aborting.", "Sales Order Code: " + webDataOrder.salesOrderCode + " Product Code: " + webDataLine.productCode + " Line Index: " + lineCount + " Attribute Profile Index: " + attributeProfileCount + " Attribute Index: " + attributeCount, MessageLogEvent.ERROR);
                                                                break;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            continue;
                                                        }

                                                    }
                                                }
                                            }
                                        }
                                    }

                                }
                                        

                                // Insert surcharges.
                                if (allSuccessfullyInserted)
                                {
                                    // Surcharges are inserted after all lines, only while the flag
                                    // is still true, pairing each JSON token with the typed
                                    // surcharge at the same index.
                                    int surchargesCount = -1;
                                    var storeSurcharges = webRecord.SelectTokens("orderRecord.surcharges[*]");
                                    foreach (var storeSurchage in storeSurcharges)
                                    {
                                        string taxCodeSurcharge = "";
                                        decimal taxRateSurcharge = 0;
                                        decimal priceSurcharge = 0;

                                        surchargesCount = surchargesCount + 1;
                                        ESDRecordOrderSurcharge surcharge = webDataOrder.surcharges[surchargesCount];

                                        if (surcharge.priceExTax > 0)
                                        {
                                            // The rate is derived from the two prices: inc 11 and
                                            // ex 10 give 100 * (1.1 - 1) = 10. A zero or negative
                                            // ex-tax price gives rate 0.
                                            taxRateSurcharge = 100 * ((surcharge.priceIncTax / surcharge.priceExTax) - 1);
                                        }
                                        else
                                        {
                                            taxRateSurcharge = 0;
                                        }

                                        if (surcharge.taxes.Count > 0)
                                        {
                                            // Only the first tax code is used, and unlike product
                                            // lines it is not checked against taxRates.
                                            taxCodeSurcharge = surcharge.taxes[0].keyTaxcodeID;
                                        }
                                        else
                                        {
                                            taxCodeSurcharge = "";
                                        }

                                        // The surcharge price follows the same inc or ex tax
                                        // setting as products.
                                        priceSurcharge = salesOrderImportShowIncTax ? surcharge.priceIncTax : surcharge.priceExTax;


                                        if (salesOrderCustomImport)
                                        {
                                            // Add custom surcharge
                                            if (cmdConvSurcharge != null && !String.IsNullOrWhiteSpace(cmdConvSurcharge.sourceCondition))
                                            {
                                                // Cleaup key fields.
                                                queryData = cmdConvSurcharge.sourceCondition.Replace("{newOrderID}", orderHeaderID.ToString());
                                                // Surcharge templates get the price and derived tax
                                                // rate with four decimals, the first tax code, and a
                                                // fixed discount of "0".
                                                queryData = queryData.Replace("{surchargePrice}", priceSurcharge.ToString("F4"));
                                                queryData = queryData.Replace("{taxRateNumber}", taxCodeSurcharge);
                                                queryData = queryData.Replace("{surchargeTaxRate}", taxRateSurcharge.ToString("F4"));
                                                queryData = queryData.Replace("{surchargeDiscount}", "0");
                                                queryData = queryData.Replace("{setPricingIncTax}", (salesOrderImportShowIncTax ? "Y" : "N"));
                                                queryData = queryData.Replace("{orderDueDays}", salesOrderImportDueDays.ToString());
                                                string queryDataEval = UtilsDataParserWebServiceJSON.evaluateJSONExpression(queryData, storeSurchage, surchargesCount, 0, 1);
                                                queryData = queryDataEval;

                                                // Log.
                                                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Sales Order Surcharge Insert Query", "Sales Order Code: " + webDataOrder.salesOrderCode + ", Line Index: " + surchargesCount + ", SQL Query: " + queryDataEval, MessageLogEvent.DEBUG);

                                                if (!String.IsNullOrWhiteSpace(queryDataEval))
                                                {
                                                    dbCm = new SqlCommand(queryDataEval, dbCon);
                                                    dbCm.Transaction = dbTr;
                                                }
                                                else
                                                {
                                                    continue;
                                                }
                                            }
                                            else
                                            {
                                                // Skip.
                                                continue;
                                            }
                                        }
                                        else
                                        {
                                            // Add surchages as a line item.
                                            dbCm = new SqlCommand(orderItemQuery, dbCon);
                                            // In default mode each surcharge becomes a
                                            // SALESORD_LINES row using the fixed line insert: the
                                            // surcharge code is both stock code and linked code,
                                            // the label is cut to 40 characters, quantity and
                                            // LINKED_QTY are 1 and discount is 0.
                                            dbCm.Transaction = dbTr;

                                            dbCm.Parameters.Add("@ID1", System.Data.SqlDbType.VarChar).Value = webDataOrder.keyCustomerAccountID;
                                            dbCm.Parameters.Add("@ID2", System.Data.SqlDbType.Int).Value = orderHeaderID;
                                            dbCm.Parameters.Add("@ID3", System.Data.SqlDbType.VarChar).Value = surcharge.surchargeCode;
                                            dbCm.Parameters.Add("@ID4", System.Data.SqlDbType.VarChar).Value = surcharge.surchargeLabel.Substring(0, Math.Min(surcharge.surchargeLabel.Length, 40));
                                            dbCm.Parameters.Add("@ID5", System.Data.SqlDbType.Decimal).Value = 1;
                                            dbCm.Parameters.Add("@ID6", System.Data.SqlDbType.Decimal).Value = priceSurcharge;
                                            dbCm.Parameters.Add("@ID7", System.Data.SqlDbType.VarChar).Value = taxCodeSurcharge;
                                            dbCm.Parameters.Add("@ID8", System.Data.SqlDbType.Decimal).Value = taxRateSurcharge;
                                            dbCm.Parameters.Add("@ID9", System.Data.SqlDbType.VarChar).Value = surcharge.surchargeCode;
                                            dbCm.Parameters.Add("@ID10", System.Data.SqlDbType.Decimal).Value = 1;
                                            dbCm.Parameters.Add("@ID11", System.Data.SqlDbType.Int).Value = 0;
                                            dbCm.Parameters.Add("@ID12", System.Data.SqlDbType.VarChar).Value = "Y";
                                            dbCm.Parameters.Add("@ID13", System.Data.SqlDbType.VarChar).Value = webDataOrder.purchaseOrderNumber.Substring(0, Math.Min(webDataOrder.purchaseOrderNumber.Length, 20));
                                            dbCm.Parameters.Add("@ID14", System.Data.SqlDbType.DateTime).Value = dateDueBy;
                                            dbCm.Parameters.Add("@ID15", System.Data.SqlDbType.Decimal).Value = 0;
                                        }

                                        // A surcharge affecting no rows clears the flag without
                                        // leaving the loop, so remaining surcharges still run, but
                                        // the transaction is rolled back at the end.
                                        if (!(dbCm.ExecuteNonQuery() > 0))
                                        {
                                            allSuccessfullyInserted = false;
                                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "The " + CONNECTOR_EXTERNAL_NAME + " sales order surcharge could not be inserted, sales order import aborting.", "Order ID: " + webDataOrder.salesOrderNumber + " Surcharge Code: " + surcharge.surchargeCode, MessageLogEvent.ERROR);
                                        }
                                        else
                                        {
                                            dbCm.Parameters.Clear();
                                        } 
                                    }
                                }


                                // Insert payments
                                if (allSuccessfullyInserted && salesOrderCustomImport && cmdConvPayment != null && !String.IsNullOrWhiteSpace(cmdConvPayment.sourceCondition))
                                {
                                    // Payments are only written in custom mode with a payment
                                    // template, one insert per entry of the order's payments
                                    // array.
                                    int paymentCount = -1;
                                    var storePayments = webRecord.SelectTokens("orderRecord.payments[*]");
                                    foreach (var storePayment in storePayments)
                                    {
                                        paymentCount = paymentCount + 1;

                                        // Cleaup key fields.
                                        queryData = cmdConvPayment.sourceCondition.Replace("{narrativeSequenceNumber}", salesOrderNarrativeID.ToString());
                                        queryData = queryData.Replace("{currencyCode}", currencyCode.ToString());
                                        queryData = queryData.Replace("{exchangeRate}", currencyRate.ToString("F4"));
                                        queryData = queryData.Replace("{setPricingIncTax}", (salesOrderImportShowIncTax ? "Y" : "N"));
                                        queryData = queryData.Replace("{orderDueDays}", salesOrderImportDueDays.ToString());
                                        queryData = queryData.Replace("{orderSubTotalPrice}", (salesOrderImportShowIncTax ? webDataOrder.totalPriceIncTax : webDataOrder.totalPriceExTax).ToString("F4"));
                                        queryData = queryData.Replace("{newOrderID}", orderHeaderID.ToString());
                                        queryData = queryData.Replace("{applyPayments}", (applyPayments ? "Y" : "N"));
                                        queryData = queryData.Replace("{paymentGLCode}", paymentGLCode);
                                        queryData = queryData.Replace("{paymentStaffNumber}", paymentStaffNumber);
                                        queryData = queryData.Replace("{paymentNumberProprietary}", paymentNumberProprietary);
                                        queryData = queryData.Replace("{paymentNumberCreditCard}", paymentNumberCreditCard);
                                        string queryDataEval = UtilsDataParserWebServiceJSON.evaluateJSONExpression(queryData, storePayment, paymentCount, 0, 1);
                                        queryData = queryDataEval;

                                        // Log.
                                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Sales Order Payment Insert Query", "Sales Order Code: " + webDataOrder.salesOrderCode + ", Payment Index: " + paymentCount + ", SQL Query: " + queryDataEval, MessageLogEvent.DEBUG);

                                        if (!String.IsNullOrWhiteSpace(queryDataEval))
                                        {
                                            dbCm = new SqlCommand(queryDataEval, dbCon);
                                            dbCm.Transaction = dbTr;
                                        }
                                        else
                                        {
                                            continue;
                                        }

                                        // As elsewhere, a payment query must report at least one
                                        // affected row; a failure clears the flag but lets the
                                        // remaining payments run before the rollback.
                                        if (!(dbCm.ExecuteNonQuery() > 0))
                                        {
                                            allSuccessfullyInserted = false;
                                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "The " + CONNECTOR_EXTERNAL_NAME + " sales order payment could not be inserted, sales order import aborting.", "Sales Order Code: " + webDataOrder.salesOrderCode + " Payment Index: " + paymentCount, MessageLogEvent.ERROR);
                                        }
                                        else
                                        {
                                            dbCm.Parameters.Clear();
                                        }
                                    }
                                }
                            }


                            // Commit transaction  to save changes, Otherwise rollback all changes.
                            if (allSuccessfullyInserted)
                            {
                                // Save all data
                                dbTr.Commit();
                                // The success message and status are only set after Commit has
                                // returned.
                                result.message = "An order has been successfully been inserted into " + CONNECTOR_EXTERNAL_NAME + ".";
                                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
                                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Order successfully inserted into " + CONNECTOR_EXTERNAL_NAME + ".", "Order ID: " + webDataOrder.salesOrderNumber, MessageLogEvent.INFO);
                            }
                            else
                            {
                                // Undo all data
                                dbTr.Rollback();
                                // After a rollback the result keeps the last message set, which
                                // for an insert that simply affected no rows is still the initial
                                // "Unable to insert order" error.
                                allSuccessfullyInserted = false;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any exception inside the transaction block lands here with the last
                            // query text in the message. The transaction is not committed, and
                            // closing the connection below ends it, which SQL Server rolls back.
                            allSuccessfullyInserted = false;
                            result.message = "An error occurred whilst trying to insert an order into " + CONNECTOR_EXTERNAL_NAME + ". Technical Details: " + ex.Message + ", SQL Query: " + queryData;
                            result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error occurred whilst trying to insert an order into " + CONNECTOR_EXTERNAL_NAME + ", order ID: " + webDataOrder.salesOrderNumber + ", SQL Query: " + queryData, ex.Message, MessageLogEvent.ERROR);
                        }
                        // The connection is closed after commit, rollback or a caught exception
                        // alike.
                        dbCon.Close();
                    }
                    else
                    {
                        throw new Exception("No data has been set in the order.");
                    }
                }
                catch (SqlException ex)
                {
                    // SqlExceptions that escape the inner catches, mainly from opening or closing
                    // the connection, are reported as a missing data-source connection.
                    allSuccessfullyInserted = false;
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_INTERNAL_NAME + " datasource or close its connection when creating an order. for order ID: " + webDataOrder.salesOrderNumber, ex.Message, MessageLogEvent.ERROR);
                    result.message = "An order could not be inserted into " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials within the Accounting Connector application.";
                    result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }
            }
            catch (Exception ex)
            {
                // Catches everything else, such as null order fields or template evaluation errors
                // outside the transaction block, and reports a processing error with the exception
                // message.
                result.message = "An error occurred whilst trying to create the " + CONNECTOR_EXTERNAL_NAME + " order. Technical Details: " + ex.Message;
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error occurred whilst trying to create the order using " + CONNECTOR_INTERNAL_NAME + " for order ID: " + webDataOrder.salesOrderNumber, ex.Message, MessageLogEvent.ERROR);
            }
            // Every path that did not return early comes here with the result set by the commit
            // branch or by the last error handler.
            return result;
        }
    }
}
