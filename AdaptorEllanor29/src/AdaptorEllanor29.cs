/*
 * Turns web sales orders and customer account payments into records for the Ellanor accounting
 * system. importOrderSale builds DataConnect file content in one of two ways. For the CSV file
 * type it hands the order to DataConnectOrderTextFileCreator; otherwise it joins quoted header,
 * text and item rows itself. Either way it then writes that content to a file in the configured
 * folder. importCustomerAccountPayment first checks every payment record's invoice through
 * getCustomerAccountRecord, then posts one row per record over ODBC in a single multi-row INSERT.
 * Both methods read settings through the properties field and report their outcome through the
 * returned ESDocument and MessageLogEvent entries.
 */
using EcommerceStandardsDocuments;
using ConnectorLibrary;
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Windows.Forms;
using System.IO;
using System.Data.SQLite;
using System.Linq;

namespace AdaptorEllanor29
{
    public partial class AdaptorEllanor29 : Adaptor
    {
        //Constants
        public const int ELLANOR_CUSTOMER_ACCOUNT_RECORD_TYPE_QUOTE = 81;

        //*Connector properties
        public readonly string CONNECTOR_INTERNAL_NAME = "Ellanor29 Connector";
        /// <summary>
        /// The external name appears in messages returned to the caller, while
        /// CONNECTOR_INTERNAL_NAME is the source label and text used in log entries.
        /// </summary>
        public readonly string CONNECTOR_EXTERNAL_NAME = "Ellanor";

        //Custom Variables
        public AdaptorPropertiesEllanor29 properties = null;
        private Dictionary<string, AdaptorDataMapping> adaptorDataMappingList = null;//Stores the mapping info for fields coming back from the server!
        private readonly int ELLANOR_PRICE_LEVELS_TOTAL = 16;
        private readonly string ELLANOR_PRICE_LEVEL_PREFIX = "priceLevel";

        /// <summary>
        /// The constructor of all connectors must only take as parameters the two variables: connectorAdaptorID AND connectorKey;
        /// </summary>
        /// <param name="connectorAdaptorID"></param>
        /// <param name="connectorKey"></param>
        public AdaptorEllanor29(int connectorAdaptorID, string connectorKey)
        {
            //Init and setup the adaptor's properties
            this.connectorAdaptorID = connectorAdaptorID;
            // The properties field is not set here, so it must be assigned before either import
            // method runs, because both read their settings through it.
            this.connectorKey = connectorKey;
        }

        /// <summary>
        /// Builds a DataConnect order file for one web order and writes it to the folder named by
        /// the dataConnectFileFullPath setting. It returns success only once that file has been
        /// written. Invalid payment methods, CSV builder failures and any exception each produce an
        /// error result and leave no file behind.
        /// </summary>
        public override ESDocument importOrderSale(ESDRecordOrderSale webDataOrder)
        {
            // Starts as an error and is only switched to RESULT_SUCCESS after the file write, so
            // any path that leaves early without setting a status reports this default.
            ESDocument classResult = new ESDocument(WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING, "Unable to insert order into " + CONNECTOR_EXTERNAL_NAME + ".");

            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to create order using " + CONNECTOR_INTERNAL_NAME + ".",
                "Order ID: " + webDataOrder.salesOrderNumber, MessageLogEvent.DEBUG);

            // The outer handler catches anything thrown while reading settings or order fields,
            // for example a null address field hit by Replace or a non-numeric rounding setting,
            // and reports RESULT_ERROR_CONNECTOR_PROCESSING.
            try
            {
                // Holds the whole file body; the CSV path fills it through the out parameter and
                // the other path appends rows to it, and both then share the same write step
                // below.
                string microTransactionsToInsert = "";
                string dc_store = "";
                string deliveryOption = "";
                string deliveryContact = "";
                string dc_Invno = "";
                string dc_anal1 = "";
                string dc_anal2 = "";
                string dc_anal3 = "";
                string dc_anal4 = "";
                // File extension for the output, left as .txt unless the CSV path switches it to
                // .csv.
                string dataconnectfilepath = ".txt";
                string allowBackorder = properties.getAdaptorProperty("orderAllowBackorder");
                string dataConnectFileType = properties.getAdaptorProperty("orderDataConnectFileType");
                string orderMode = properties.getAdaptorProperty("orderMode");
                string multiWarehousing = properties.getAdaptorProperty("multiWarehousing");
                string dataConnectReceipt = properties.getAdaptorProperty("dataConnectReceipt");
                string orderAddLinePrices = properties.getAdaptorProperty("orderAddLinePrices");
                string orderPricesTaxFormat = properties.getAdaptorProperty("orderPricesTaxFormat");
                string orderFileLocation = properties.getAdaptorProperty("dataConnectFileFullPath");
                string orderPaymentCommentLineShow = properties.getAdaptorProperty("OrderSalePaymentCommentLineShow");
                string orderSurchargeLinesShow = properties.getAdaptorProperty("OrderSaleSurchargeLinesShow");
                // The payment method is upper-cased before it is compared with the
                // ESDRecordOrderSale payment constants; a null paymentMethod throws here and lands
                // in the outer handler.
                string paymentType = webDataOrder.paymentMethod.ToUpper();
                // Used as the precision in "F" format strings, so a value of 2 prints 12.5 as
                // 12.50; Convert.ToInt32 turns a null setting into 0, giving whole numbers.
                int orderRoundingDecimalPlaces = Convert.ToInt32(properties.getAdaptorProperty("OrderSaleRoundingDecimalPlaces"));

                // The CSV path builds its content elsewhere; every other file type value falls
                // through to the hand-built rows in the else branch.
                if (dataConnectFileType == "CSV") //Create a direct invoice CSV file ready for import
                {
                    // A separate result carries the default error status, so that if the builder
                    // throws, the catch can set a message while the status still reads as failure.
                    ESDocument tempClassResult = new ESDocument(classResult.resultStatus, classResult.message);
                    dataconnectfilepath = ".csv";

                    //Set up the records inside the CSV file
                    try
                    {
                        // On success the builder must report status 1 and leave the file text in
                        // microTransactionsToInsert, which the shared write step below then saves.
                        tempClassResult = DataConnectOrderTextFileCreator.createDataConnectOrderTextFile(webDataOrder, this, out microTransactionsToInsert); ;
                    }
                    catch (Exception e)
                    {
                        //Problem accessing the data
                        tempClassResult.message = "An error occurred whilst trying to create the " + CONNECTOR_EXTERNAL_NAME + " order. Technical Details: " + e.Message;
                    }

                    //Check if successfully proceeded
                    if (tempClassResult.resultStatus != 1)
                    {
                        // Logs the failure and returns straight away, so no file is written for a
                        // failed CSV build.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error occurred whilst trying to create the order using " + CONNECTOR_INTERNAL_NAME + " for order ID: " + webDataOrder.salesOrderNumber,
                            tempClassResult.message, MessageLogEvent.ERROR);

                        //There was an error - return!
                        return tempClassResult;
                    }
                    //Else it was successfull - skip this if and continue on through carrying out the normal operations.
                }
                else //Create the order using the old text file type of creation!
                {
                    // With Type 4, dc_Invno and deliveryOption stay empty, so item rows end right
                    // after the quantity; the header's last two fields become an empty value and
                    // the orderMode setting.
                    if (dataConnectFileType == "Type 4")//The user has requested a blank file - fill with dummy data
                    {
                        dc_Invno = "";
                        deliveryOption = "";
                        dc_anal1 = "";
                        dc_anal2 = orderMode;
                    }
                    else
                    {
                        // For other types, each item row gets two more columns: an empty quoted
                        // invoice number and the quoted orderAllowBackorder setting. The header's
                        // last two fields carry the location and sales rep codes.
                        dc_Invno = ",\"\"";
                        deliveryOption = ",\"" + allowBackorder + "\"";
                        dc_anal1 = webDataOrder.locationCode;
                        dc_anal2 = webDataOrder.salesRepCode;
                    }

                    //Make sure the web order number is a unique invoice number in the Ellanor system!
                    if (webDataOrder.isDropship == "Y")
                    {
                        // Builds the store reference for the header; for example salesOrderCode
                        // "SO" and purchaseOrderNumber "123" give "SODS-123" for a dropship order
                        // and "SO-123" otherwise.
                        dc_store = webDataOrder.salesOrderCode + "DS-" + webDataOrder.purchaseOrderNumber;
                    }
                    else
                    {
                        dc_store = webDataOrder.salesOrderCode + "-" + webDataOrder.purchaseOrderNumber;
                    }

                    // When multiWarehousing is exactly "ON", the location code is prefixed to the
                    // receipt setting, so location "MEL" and receipt "R1" give "MELR1"; any other
                    // value uses the receipt setting alone.
                    if (multiWarehousing == "ON")
                    {
                        deliveryContact = webDataOrder.locationCode + dataConnectReceipt;
                    }
                    else
                    {
                        deliveryContact = dataConnectReceipt;
                    }

                    //Determine the order type
                    if (paymentType == ESDRecordOrderSale.PAYMENT_METHOD_QUOTE)
                    {
                        // The order type is the second field of the header row: "Q" for quotes and
                        // "O" for every other accepted payment method.
                        dc_anal4 = "Q";
                    }
                    else
                    {
                        dc_anal4 = "O";
                    }

                    //Generate the payment comment line based upon the payment onformation returned within the web order
                    if (paymentType == ESDRecordOrderSale.PAYMENT_METHOD_CREDIT)
                    {
                        //Based upon a credit card payment
                        dc_anal3 = "\"T\",\"PAYMENT TYPE: Credit Card    RECEIPT: " + webDataOrder.paymentAmount.ToString("F" + orderRoundingDecimalPlaces) + "    TOTAL PAID: " + webDataOrder.paymentAmount.ToString("F" + orderRoundingDecimalPlaces) + "\"\n";
                    }
                    else if (paymentType == ESDRecordOrderSale.PAYMENT_METHOD_PROPRIETARY)
                    {
                        //Based upon the proprietary payment details
                        dc_anal3 = "\"T\",\"PAYMENT TYPE: " + webDataOrder.paymentProprietaryCode + "    RECEIPT: " + webDataOrder.paymentAmount.ToString("F" + orderRoundingDecimalPlaces) + "    TOTAL PAID: " + webDataOrder.paymentAmount.ToString("F" + orderRoundingDecimalPlaces) + "\"\n";
                    }
                    else if (paymentType == ESDRecordOrderSale.PAYMENT_METHOD_ACCOUNT)
                    {
                        //Based upon account payment
                        dc_anal3 = "\"T\",\"PAYMENT TYPE: Account\"\n";
                    }
                    else if (paymentType == ESDRecordOrderSale.PAYMENT_METHOD_DIRECTDEPOSIT)
                    {
                        //Based upon direct deposit payment
                        dc_anal3 = "\"T\",\"PAYMENT TYPE: Direct Deposit\"\n";
                    }
                    else if (paymentType == ESDRecordOrderSale.PAYMENT_METHOD_QUOTE)
                    {
                        //Based upon a quote
                        dc_anal3 = "\"T\",\"PAYMENT TYPE: Quote\"\n";
                    }
                    else
                    {
                        // Any payment method outside the five accepted ones stops processing
                        // before any content is built. The method returns
                        // RESULT_ERROR_CONNECTOR_INVALID_DATA with this message and writes no
                        // file.
                        classResult.message = "The web order cannot be imported since it does not contain a valid payment method. The payment method given was: " +
                            webDataOrder.paymentMethod + ". The payment method must be " + ESDRecordOrderSale.PAYMENT_METHOD_CREDIT + ", " + ESDRecordOrderSale.PAYMENT_METHOD_PROPRIETARY
                            + ", " + ESDRecordOrderSale.PAYMENT_METHOD_ACCOUNT + ", " + ESDRecordOrderSale.PAYMENT_METHOD_DIRECTDEPOSIT + " or " + ESDRecordOrderSale.PAYMENT_METHOD_QUOTE +
                            ". Please update the payment method of the order before trying to import it again.";

                        classResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                        return classResult;
                    }

                    // The first line of the file is the file type setting alone in quotes, so a
                    // Type 4 file opens with the line "Type 4" in quotes.
                    microTransactionsToInsert = "\"" + dataConnectFileType + "\"\n"; //write the file type of the transactions to be imported

                    // The header row starts with "H", then order type, delivery contact, customer
                    // account, store reference, three address lines, postcode, an empty field,
                    // user name, purchase order, two empty fields and the two analysis values.
                    // Embedded quotes are doubled, and deliveryRegionName stands in when
                    // deliveryAddress3 is blank.
                    microTransactionsToInsert = microTransactionsToInsert + "\"H\",\"" + dc_anal4 + "\",\"" + deliveryContact + "\",\"" + webDataOrder.customerAccountCode.Replace("\"", "\"\"") + "\",\"" + dc_store + "\",\"" +
                                        webDataOrder.deliveryAddress1.Replace("\"", "\"\"") + "\",\"" + webDataOrder.deliveryAddress2.Replace("\"", "\"\"") + "\",\"" + (String.IsNullOrWhiteSpace(webDataOrder.deliveryAddress3) ? webDataOrder.deliveryRegionName.Replace("\"", "\"\"") : webDataOrder.deliveryAddress3.Replace("\"", "\"\"")) + "\",\"" +
                                        webDataOrder.deliveryPostcode.Replace("\"", "\"\"") + "\",\"\",\"" + webDataOrder.eCommerceUserName.Replace("\"", "\"\"") + "\",\"" + webDataOrder.purchaseOrderNumber.Replace("\"", "\"\"") +
                                        "\",\"\",\"\",\"" + dc_anal1 + "\",\"" + dc_anal2 + "\"\n";

                    // Rows starting with "T" are free-text comment lines on the order; the first
                    // one always carries the web order number.
                    microTransactionsToInsert = microTransactionsToInsert + "\"T\",\"WEB ORDER NO: " + webDataOrder.salesOrderNumber + "\"\n";
                    // The payment comment built above is only added when the setting is exactly
                    // "Y"; each dc_anal3 value already ends with its own newline.
                    if (orderPaymentCommentLineShow == "Y")
                    {
                        microTransactionsToInsert = microTransactionsToInsert + dc_anal3;
                    }
                    // Pairs the purchase order number with the delivery contact on one comment
                    // line, doubling any quotes in both.
                    microTransactionsToInsert = microTransactionsToInsert + "\"T\",\"PURCH ORD NO: " + webDataOrder.purchaseOrderNumber.Replace("\"", "\"\"") +
                        "    SUBMITTED BY: " + webDataOrder.deliveryContact.Replace("\"", "\"\"") + "\"\n";
                    // The carrier code gets its own comment line; this same code is also used in
                    // the output file name further down.
                    microTransactionsToInsert = microTransactionsToInsert + "\"T\",\"CARRIER: " + webDataOrder.freightCarrierCode.Replace("\"", "\"\"") + "\"\n";

                    // Instruction lines are only written when there is non-blank text, so orders
                    // without instructions get no INSTRUCTIONS heading at all.
                    if (!String.IsNullOrWhiteSpace(webDataOrder.instructions))
                    {
                        // Quotes and commas are stripped and asterisks become spaces; the cleaned
                        // text is written back onto the order object itself, so the caller sees
                        // the changed instructions afterwards.
                        webDataOrder.instructions = webDataOrder.instructions.Replace("\"", "").Replace(",", "").Replace("*", " ");

                        microTransactionsToInsert += "\"T\",\"INSTRUCTIONS\"\n";
                        // Each instruction line holds at most 70 characters.
                        int lineLength = 70;

                        // Always writes exactly four rows after the heading, and text past 280
                        // characters is dropped. For 150 characters this gives characters 0 to 69,
                        // then 70 to 139, then the last 10, then an empty "T" row.
                        for (int instructionLines = 0; instructionLines < 4; instructionLines++)
                        {
                            // True only when the text ends before this chunk starts. Text exactly
                            // 140 long therefore still takes the else branch on the third pass and
                            // gets an empty substring from position 140.
                            if (webDataOrder.instructions.Length < instructionLines * lineLength)
                            {
                                microTransactionsToInsert += "\"T\",\"\"\n";
                            }
                            else
                            {
                                // A full 70-character chunk is only taken when the text reaches
                                // the end of this chunk. Newlines are replaced after slicing, so
                                // each newline still counts towards the 70.
                                if (webDataOrder.instructions.Length >= (instructionLines * lineLength) + lineLength)
                                {
                                    microTransactionsToInsert = microTransactionsToInsert + "\"T\",\"" + webDataOrder.instructions.Substring(instructionLines * lineLength, lineLength).Replace("\"", "\"\"").Replace("\n", " ").Replace("\r", "") + "\"\n";
                                }
                                else
                                {
                                    // The last partial chunk takes whatever remains from this
                                    // chunk's start to the end of the text.
                                    microTransactionsToInsert = microTransactionsToInsert + "\"T\",\"" + webDataOrder.instructions.Substring(instructionLines * lineLength, webDataOrder.instructions.Length - (instructionLines * lineLength)).Replace("\"", "\"\"").Replace("\n", " ").Replace("\r", "") + "\"\n";
                                }
                            }
                        }
                    }

                    //Loop through each product line within the order
                    for (int i = 0; i < webDataOrder.lines.Count; i++)
                    {

                        // Text lines become comment rows cut to at most 75 characters; Math.Min
                        // keeps Substring within range for shorter descriptions.
                        if (webDataOrder.lines[i].lineType == "TEXT") //It is processing a text line!
                        {
                            microTransactionsToInsert = microTransactionsToInsert + "\"T\",\"" + webDataOrder.lines[i].textDescription.Substring(0, Math.Min(webDataOrder.lines[i].textDescription.Length, 75)).Replace("\"", "\"\"") + "\"\n";
                        }
                        else //It is processing a product/service line!
                        {
                            //Decide if to use Ex Tax or Inc Tax
                            decimal lineActualFigure = webDataOrder.lines[i].priceExTax;
                            // Only the exact value "Inc" selects tax-inclusive prices; any other
                            // value, including a missing setting, keeps the ex-tax price.
                            if (orderPricesTaxFormat == "Inc")
                            {
                                // The chosen figure is only written when orderAddLinePrices is
                                // "Y"; otherwise the item row carries zeros.
                                lineActualFigure = webDataOrder.lines[i].priceIncTax;
                            }

                            //Decide which kind of line prices should be inserted into the Ellanor DataConnect file
                            if (orderAddLinePrices == "Y")
                            {
                                //Add the actual line prices inside the document
                                microTransactionsToInsert = microTransactionsToInsert + "\"I\",9," + lineActualFigure.ToString("F" + orderRoundingDecimalPlaces) + ",\"" + webDataOrder.lines[i].productCode.Replace("\"", "\"\"") + "\"," + webDataOrder.lines[i].quantity + dc_Invno + deliveryOption + "\n";
                            }
                            else
                            {
                                //Add zero amounts on the order - system will read the amount from the product file
                                microTransactionsToInsert = microTransactionsToInsert + "\"I\",0,0,\"" + webDataOrder.lines[i].productCode.Replace("\"", "\"\"") + "\"," +  webDataOrder.lines[i].quantity + dc_Invno + deliveryOption + "\n";
                            }

                            //Add each attribute found within the current order line
                            foreach (ESDRecordOrderLineAttributeProfile attributeProfile in webDataOrder.lines[i].attributes)
                            {
                                // Every value in every attribute profile of the line becomes its
                                // own comment row, "name: value", placed right after the item row
                                // it belongs to.
                                foreach (ESDRecordOrderLineAttribute attributeRecord in attributeProfile.values)
                                {
                                    microTransactionsToInsert = microTransactionsToInsert + "\"T\",\"" + attributeRecord.attributeName.Replace("\"", "\"\"") + ": " + attributeRecord.attributeValue.Replace("\"", "\"\"") + "\"\n";
                                }
                            }
                        }
                    }

                    // Surcharge rows are added for any setting value other than exactly "N".
                    if (orderSurchargeLinesShow != "N") //If surcharges has been set to different from "N" then add the surcharge lines!
                    {
                        //Loop through each surcharge found within the order
                        for (int i = 0; i < webDataOrder.surcharges.Count; i++)
                        {
                            //Decide if to use Ex Tax or Inc Tax
                            decimal lineActualFigure = webDataOrder.surcharges[i].priceExTax;
                            // Uses the same "Inc" rule as product lines, so surcharges and
                            // products always share one tax format.
                            if (orderPricesTaxFormat == "Inc")
                            {
                                lineActualFigure = webDataOrder.surcharges[i].priceIncTax;
                            }

                            //Add the actual line prices inside the document
                            decimal lineVariance = Math.Round(lineActualFigure, orderRoundingDecimalPlaces, MidpointRounding.AwayFromZero);
                            // Surcharge rows always carry quantity 1 and a fixed "N" as the last
                            // field, unlike product rows. This ",\"N\"" is added even for Type 4,
                            // where product rows end at the quantity. The price is rounded half
                            // away from zero before formatting.
                            microTransactionsToInsert = microTransactionsToInsert + "\"I\",9," + lineVariance.ToString("F" + orderRoundingDecimalPlaces) + ",\"" + webDataOrder.surcharges[i].surchargeCode + "\",1" + dc_Invno + ",\"N\"\n";
                        }
                    }
                }

                //Create the notepad text file
                try
                {
                    // The name combines the internal order ID and the carrier code, so ID 42 and
                    // carrier "FAST" give "weborder-42-FAST.txt".
                    string newOrderFileName = "weborder-" + webDataOrder.internalID + "-" + webDataOrder.freightCarrierCode + dataconnectfilepath;
                    // A carrier code holding a character that is not allowed in file names, such
                    // as a slash, makes this throw. The inner catch then turns that into
                    // RESULT_ERROR_CONNECTOR_PROCESSING before any file is created.
                    if (newOrderFileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                    {
                        throw new ArgumentException("The order file name contains characters that are not allowed in a file name: " + newOrderFileName);
                    }
                    // The folder setting and the file name are joined with a single backslash.
                    string newOrderFileLocation = orderFileLocation + "\\" + newOrderFileName;
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Creating " + CONNECTOR_EXTERNAL_NAME + " DataConnect order file using " + CONNECTOR_INTERNAL_NAME + ".",
                        "Order ID: " + webDataOrder.salesOrderNumber + " Internal Order ID: " + webDataOrder.internalID + " File Location: " + newOrderFileLocation, MessageLogEvent.DEBUG);

                    // File.CreateText creates the file or overwrites an existing one, so importing
                    // the same internal ID and carrier again replaces the earlier file.
                    StreamWriter dataconnectfile = File.CreateText(newOrderFileLocation);
                    dataconnectfile.Write(microTransactionsToInsert);
                    dataconnectfile.Close();

                    classResult.message = "The " + CONNECTOR_EXTERNAL_NAME + " DataConnect order has been successfully created and placed into its configured folder location. Open " + CONNECTOR_EXTERNAL_NAME + " to view the order as a picking slip within the Invoice Creation window.";

                    // This is the only place the method reports success, and it is reached only
                    // after the writer has been closed.
                    classResult.resultStatus = WebResultConstants.RESULT_SUCCESS;

                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Order file successfully created using " + CONNECTOR_INTERNAL_NAME + ".",
                        "Order ID: " + webDataOrder.salesOrderNumber + " Internal Order ID: " + webDataOrder.internalID, MessageLogEvent.DEBUG);

                }
                catch (Exception ex)
                {
                    //Failed to create the text file!
                    classResult.message = "An error occurred whilst trying to create the " + CONNECTOR_EXTERNAL_NAME + " DataConnect order file. Technical Details: " + ex.Message;
                    // File name, path and write failures are reported here, separately from the
                    // outer handler's processing errors.
                    classResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;

                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error occurred whilst trying to create the " + CONNECTOR_EXTERNAL_NAME + " DataConnect order file for order ID: " + webDataOrder.salesOrderNumber +
                        " Internal Order ID: " + webDataOrder.internalID, ex.Message, MessageLogEvent.ERROR);
                }
            }
            catch (Exception e)
            {
                // Catches failures from anywhere before the file step, such as settings, null
                // order fields or a null lines or surcharges list.
                classResult.message = "An error occurred whilst trying to create the " + CONNECTOR_EXTERNAL_NAME + " order. Technical Details: " + e.Message;
                classResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;

                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error occurred whilst trying to create the order using " + CONNECTOR_INTERNAL_NAME + " for order ID: " + webDataOrder.salesOrderNumber +
                    " Internal Order ID: " + webDataOrder.internalID, e.Message, MessageLogEvent.ERROR);
            }

            // Returns whatever status the last step set; the invalid payment method and CSV
            // failure paths have already returned earlier.
            return classResult;
        }

        /// <summary>
        /// Checks that every payment record is an invoice that exists in Ellanor, then posts all
        /// records in one INSERT into Data_Connect_Process_File. If the checks fail, nothing is
        /// inserted.
        /// </summary>
        public override ESDocument importCustomerAccountPayment(ESDRecordCustomerAccountPayment customerAccountPayment)
        {
            // The default error message is kept in the result when the check loop rejects a record
            // that is not an invoice, because that branch sets no message of its own.
            ESDocument classResult = new ESDocument(WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING, "Unable to insert order into " + CONNECTOR_EXTERNAL_NAME + ".");

            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to create order using " + CONNECTOR_INTERNAL_NAME + ".",
                "Payment ID: " + customerAccountPayment.paymentID, MessageLogEvent.DEBUG);

            //Flag showing that all the invoices found exist
            bool validInvoiceFound = true;

            // EllanorRecordTypeInvoice is written into dcp_invtype on every inserted row.
            int EllanorRecordTypeInvoice = 73;
            int EllanorRecordTypeCredit = 99;
            // backInvType goes into dcp_spare0 unless the payment method matches the credit record
            // type, in which case backInvTypeCreditNote is used.
            int backInvType = 0;
            int backInvTypeCreditNote = 1;
            int backInvTypeOnAccount = 2;

            //Prefix of the payment reference
            string paymentReferencePrefix = "WEBPAY-";

            // The outer handler catches failures outside the lookup and insert blocks, such as a
            // null records list or an error while opening the ODBC connection.
            try
            {
                //First up make sure the invoices found exist in the system
                try
                {
                    // Checks each record in turn. The first invoice that cannot be fetched as
                    // exactly one record clears the flag and stops the loop. A record that is not
                    // an invoice also clears the flag, but the loop keeps going.
                    for (int i = 0; i < customerAccountPayment.records.Count(); i++)
                    {
                        //Grab the data for processing
                        ESDRecordCustomerAccountPaymentRecord currentRecord = customerAccountPayment.records[i];

                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to check the invoice associated with the " + CONNECTOR_INTERNAL_NAME + " customer account payment.",
                                "Internal payment ID: " + customerAccountPayment.internalID + "Key Invoice ID: " + currentRecord.keyRecordID, MessageLogEvent.DEBUG);

                        //Check if the record is an invoice type
                        if (currentRecord.recordType == ESDRecordCustomerAccountPayment.RECORD_TYPE_INVOICE)
                        {
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME + " invoice has been found for the payment. Attempting to obtain its details.",
                                "Key Invoice ID: " + currentRecord.keyRecordID + "ESD Record Payment ID: " + customerAccountPayment.internalID, MessageLogEvent.DEBUG);

                            //Check the invoice exists within the accounting system
                            ESDocumentCustomerAccountEnquiry invoiceData = getCustomerAccountRecord(customerAccountPayment.keyCustomerAccountID, ESDocumentCustomerAccountEnquiry.RECORD_TYPE_INVOICE, currentRecord.keyRecordID);

                            // The lookup must report success and return exactly one invoice
                            // record; zero, several or a null array all count as not found.
                            if (invoiceData.resultStatus != WebResultConstants.RESULT_SUCCESS || invoiceData.invoiceRecords == null || invoiceData.invoiceRecords.Length != 1)
                            {
                                //Else the invoice was not found
                                classResult.message = "Unable to obtain details of the invoice in " + CONNECTOR_EXTERNAL_NAME + " for the payment. Key Invoice ID: " + currentRecord.keyRecordID + "ESD Record Payment ID: " + customerAccountPayment.internalID;

                                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to obtain details of an invoice in " + CONNECTOR_EXTERNAL_NAME + " for the Payment.",
                                    " Error: " + invoiceData.message + " Key Invoice ID: " + currentRecord.keyRecordID + "ESD Record Payment ID: " + customerAccountPayment.internalID, MessageLogEvent.ERROR);

                                // Once the flag is false the insert branch is skipped and the
                                // method returns this result as it stands.
                                validInvoiceFound = false;
                                // Stops checking the remaining records after the first missing
                                // invoice, so its message is the one reported.
                                break;
                            }
                        }
                        else
                        {
                            // A non-invoice record blocks the whole payment, because every row is
                            // inserted with the invoice record type.
                            validInvoiceFound = false;
                        }
                    }
                }
                catch (Exception e)
                {
                    // An exception during lookup blocks the insert and reports
                    // RESULT_ERROR_DATA_SOURCE_PROCESSING instead of the outer handler's
                    // processing error.
                    validInvoiceFound = false;
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain invoice data from " + CONNECTOR_INTERNAL_NAME + " data source.", e.Message,
                        MessageLogEvent.ERROR);
                    classResult.message = "An error occurred whilst trying to obtain product data from " + CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME +
                                            "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                    classResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                //If the invoice exists 
                if (validInvoiceFound == true)
                {
                    //Make sure records to insert exist
                    if (customerAccountPayment.records.Count() > 0)
                    {
                        // Reached only when every record was a valid invoice; an empty records
                        // list also gets here, because the check loop never ran.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to configure the " + CONNECTOR_INTERNAL_NAME + " customer account payment records.",
                            "Internal payment ID: " + customerAccountPayment.internalID, MessageLogEvent.DEBUG);

                        //Generate an invoice query to insert the payment against each record
                        string sqlClauseBase = "INSERT INTO Data_Connect_Process_File (dcp_type, dcp_dbtno, dcp_invno, dcp_invtype, dcp_invamt, dcp_webref, dcp_spare0) VALUES ";

                        // The connection string is built from the same properties object that
                        // holds the adaptor settings.
                        string OdbcConnectionString = getDatabaseConnectionString(properties);
                        OdbcConnection OdbcConnection = new OdbcConnection(OdbcConnectionString);
                        // Opening happens outside the inner try, so a connection failure is
                        // reported by the outer handler.
                        OdbcConnection.Open();

                        try
                        {
                            // One command holds the whole multi-row INSERT and every parameter for
                            // it.
                            OdbcCommand OdbcCommand = OdbcConnection.CreateCommand();

                            // Adds one VALUES tuple per record. For example, two records of 10 and
                            // 5.5 with internal ID 77 and a non-credit method give
                            // "(4,?,?,73,10.00,77,0),(4,?,?,73,5.50,77,0)". Amounts use invariant
                            // culture with two decimals.
                            for (int i = 0; i < customerAccountPayment.records.Count(); i++)
                            {
                                ESDRecordCustomerAccountPaymentRecord currentRecord = customerAccountPayment.records[i];

                                //Add another value(s) to the insert query
                                sqlClauseBase += ((i == 0) ? "" : ",") +
                                "(4,?,?," +
                                EllanorRecordTypeInvoice + "," + currentRecord.amount.ToString("F2", System.Globalization.CultureInfo.InvariantCulture) + "," + customerAccountPayment.internalID + "," +
                                ((customerAccountPayment.paymentMethod.ToUpper() == ESDocumentCustomerAccountEnquiry.RECORD_TYPE_CREDIT) ? backInvTypeCreditNote : backInvType) + ")";
                                // ODBC binds ? placeholders by position and ignores parameter
                                // names. The account and then the record ID must therefore be
                                // added in this order for each row, matching the two placeholders
                                // in its tuple.
                                OdbcCommand.Parameters.AddWithValue("@dcp_dbtno" + i, customerAccountPayment.keyCustomerAccountID);
                                // The record's keyRecordID fills the second placeholder,
                                // dcp_invno, of the matching tuple.
                                OdbcCommand.Parameters.AddWithValue("@dcp_invno" + i, currentRecord.keyRecordID);
                            }


                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to import the invoice payments " + CONNECTOR_INTERNAL_NAME + " customer account payment against the payment ID: " + customerAccountPayment.paymentID
                                + " Internal payment ID: " + customerAccountPayment.internalID,
                                "SQL Query: " + sqlClauseBase, MessageLogEvent.DEBUG);

                            //Finally post the use the insert statement to post the payment against all the records into Ellanor
                            OdbcCommand.CommandText = sqlClauseBase;

                            // ExecuteNonQuery returns the number of rows inserted; any positive
                            // count counts as success, whether or not it equals the number of
                            // records.
                            if (OdbcCommand.ExecuteNonQuery() > 0)
                            {
                                classResult.message = "The " + CONNECTOR_EXTERNAL_NAME + " customer account payment has been successfully imported against its records.";

                                classResult.resultStatus = WebResultConstants.RESULT_SUCCESS;

                                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Customer account payment has been successfully imported against its records in " + CONNECTOR_INTERNAL_NAME + ".",
                                    "Payment ID: " + customerAccountPayment.paymentID + " Internal payment ID: " + customerAccountPayment.internalID, MessageLogEvent.DEBUG);
                            }
                            else
                            {
                                // The full SQL text is put in the returned message so the failed
                                // statement can be seen; the ? placeholders show there in place of
                                // the bound values.
                                classResult.message = "An error occurred when trying to import the " + CONNECTOR_EXTERNAL_NAME + " customer account payment. Technical Details: Payment against the records failed to be inserted. SQL Query: " + sqlClauseBase;

                                classResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;

                                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error occurred whilst trying to import an customer account invoice payment using " + CONNECTOR_INTERNAL_NAME + " for key payment ID: " + customerAccountPayment.paymentID +
                                    " Internal payment ID: " + customerAccountPayment.internalID, "Invoice payment import query failed to return correct response from the data source. SQL Query: " + sqlClauseBase, MessageLogEvent.ERROR);
                            }
                        }
                        catch (Exception e)
                        {
                            // Errors from building the command or executing it are reported here
                            // together with the SQL text built so far.
                            classResult.message = "An error occurred when trying to import the " + CONNECTOR_EXTERNAL_NAME + " customer account payment. Technical Details: " + e.Message + " SQL Query: " + sqlClauseBase;

                            classResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;

                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error occurred whilst trying to import the customer account payment using " + CONNECTOR_INTERNAL_NAME + " for payment ID: " + customerAccountPayment.paymentID +
                                " Internal payment ID: " + customerAccountPayment.internalID, e.Message, MessageLogEvent.ERROR);
                        }

                        // Reached after both the success path and the caught insert error, since
                        // the inner catch does not rethrow.
                        OdbcConnection.Close();
                    }
                    else
                    {
                        // A payment with no records passes the check loop without being rejected,
                        // so it is turned away here instead.
                        classResult.message = "An error occurred when trying to import the " + CONNECTOR_EXTERNAL_NAME + " customer account payment. Technical Details: The payment contains no records to post the payment against.";

                        classResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;

                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error occurred whilst trying to import an customer account invoice payment using " + CONNECTOR_INTERNAL_NAME + " for key payment ID: " + customerAccountPayment.paymentID +
                            " Internal payment ID: " + customerAccountPayment.internalID, "The payment contains no records to post the payment against.", MessageLogEvent.ERROR);
                    }
                }
            }
            catch (Exception e)
            {
                classResult.message = "Anpayment datarinto thet trying to import the " + CONNECTOR_EXTERNAL_NAME + " customer account payment. Technical Details: " + e.Message;

                classResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;

                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "An error occurred whilst trying to import the customer account payment using " + CONNECTOR_INTERNAL_NAME + " for payment ID: " + customerAccountPayment.paymentID +
                    " Internal payment ID: " + customerAccountPayment.internalID, e.Message, MessageLogEvent.ERROR);
            }

            // Every path ends here; an unchanged default status from the constructor of
            // classResult means no insert was attempted.
            return classResult;
        }
    }
}
