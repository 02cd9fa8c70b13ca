/*
 * Reads sales orders from delimited text files in one folder and stages them in the connector,
 * optionally pushing each one on into the accounting system. runRoutine validates the routine's
 * settings, data-field mappings and folders, then parses each file whose extension is listed. It
 * calls parseWebOrder once per row, grouping rows into orders keyed by order number, and adds each
 * fully parsed file's orders to the textFileOrders out dictionary. When processOrders is set, each
 * order may first be checked by checkOrderProductsInAccountingSystem over ODBC, is saved to the
 * local connector store, and may then be imported into the accounting system; a file is moved to
 * the success folder when every one of its orders saved. An HTML table per file is collected and
 * sent through sendEmailNotification when both the routine and the caller allow notifications. The
 * returned resultStatus ends as the count of orders saved to the connector, or as the fail status
 * when setup or the run fails.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using ConnectorLibrary;
using System.Net.Mail;
using System.Net;
using System.Web;
using System.Data.Odbc;
using System.Linq;
using System.Data;
using EcommerceStandardsDocuments;

namespace AdaptorEllanor29 {
    public class AdaptorRoutineTextFileOrderImport {
        /// <summary>
        /// fileDirectory, when not null, replaces the routine's folder setting. With processOrders
        /// false, files are only parsed and returned through textFileOrders: nothing is saved and
        /// no file is moved. textFileOrders is keyed by full file path, and each value lists the
        /// orders found in that file.
        /// </summary>
        public static WebResult runRoutine(AccountingAdaptorRoutine routine, string adaptorInternalName, string databaseConnectionString, AdaptorEllanor29 adaptor, bool processOrders, string fileDirectory, bool allowEmailNotifications, out Dictionary<string, List<AdaptorRecordOrderSale>> textFileOrders) {

            WebResult routineResult = new WebResult();
            bool canRoutineRun = true;
            // Fail status and a generic message are the defaults, so any setup step that stops the
            // run reports failure unless a later step overwrites them.
            routineResult.resultStatus = WebResult.WEB_RESULT_STATUS_FAIL;
            routineResult.message = "The adaptor routine was not found or could not be run.";

            string importDirectory = "";
            string successDirectory = "";
            
            bool sendNotification = false;
            string notificationEmailAddress = "";

            string emailedMessageBody = "";

            // These counters only feed the summary in the notification email: every file seen,
            // files moved to the success folder, and orders pushed into the accounting system.
            int totalFiles = 0;

            int filesExported = 0;
            int ordersImported = 0;

            // Reset for every file; it goes false when a row cannot be parsed or an order cannot
            // be saved, and it then keeps that file from being moved.
            bool orderSuccessfulyParsed = true;

            // The out parameter is assigned before the try block, so callers get an empty
            // dictionary even when validation fails or an exception aborts the run.
            textFileOrders = new Dictionary<string, List<AdaptorRecordOrderSale>>();



            // Any exception thrown inside is turned into a fail result with its message, and the
            // email step after the catch still runs with whatever body was built up to that point.
            try {

                //Check to see if all the settings needed for the sync to commence are set

                MessageLogEvent.addMessage(adaptorInternalName, "Checking routine for all required settings.", "", MessageLogEvent.DEBUG);

                AccountingAdaptorRoutineProperty foundProperty = new AccountingAdaptorRoutineProperty();
                string[] mandatorySettings = { "textFileFolderLocation", "dataFieldDelimiter", "dataRowDelimiter", "dataFieldCellEncloser", "dataFieldCellEscaper",
                                                    "receiptFileNamePrefix", "receiptFileExtension", "validateProductsExist", "validateProductPricingMatch", "sendOrderImportNotification",
                                                    "notificationEmailAddress", "textFileFolderLocationSuccess", "dateDataFieldFormat", "orderingAccountID", "orderCodePrefix"};
                for (int i = 0; i < mandatorySettings.Length; i++) {
                    if (!routine.routineProperties.TryGetValue("dataFieldDelimiter", out foundProperty)) {
                        // Once canRoutineRun is false, every later stage is skipped and the else
                        // branch near the end logs the stored message and forces the fail status.
                        routineResult.message = "Unable to run \"" + routine.routineLabel + "\" due to settings that cannot be found. Please notify us about this issue.";
                        canRoutineRun = false;
                    }
                }



                //Check to see if product and order mandatory data fields have been set

                if (canRoutineRun) {

                    MessageLogEvent.addMessage(adaptorInternalName, "Checking routine for all mandatory data fields.", "", MessageLogEvent.DEBUG);

                    // A routine with no data fields at all gets its own message, since no column
                    // of the file could then be mapped to any order value.
                    if (routine.routineDataFields.Count > 0) {

                        // These destination names must each be mapped by at least one routine
                        // field; parseWebOrder relies on them to build an order code, a product
                        // code and a quantity for each line.
                        string[] allMandatoryDataFieldNames = new string[] { "orderCode", "orderProductItemID", "orderProductQuantity" };

                        bool isMandatoryDataFieldSet = false;
                        for (int i = 0; i < allMandatoryDataFieldNames.Length; i++) {

                            isMandatoryDataFieldSet = false;

                            // Mappings are matched on destinationField only, and the first hit is
                            // enough; the source column name is not checked here.
                            foreach (AccountingAdaptorRoutineField thisDataField in routine.routineDataFields) {
                                if (thisDataField.destinationField == allMandatoryDataFieldNames[i]) {
                                    isMandatoryDataFieldSet = true;
                                    break;
                                }
                            }


                            if (!isMandatoryDataFieldSet) {
                                routineResult.message = "Unable to run \"" + routine.routineLabel + "\" due to not being able to find the mandatory data field \"" + allMandatoryDataFieldNames[i] + "\".";
                                MessageLogEvent.addMessage(adaptorInternalName, "Unable to run \"" + routine.routineLabel + "\" due to not being able to find the mandatory data field \"" + allMandatoryDataFieldNames[i] + "\".", "", MessageLogEvent.ERROR);
                                canRoutineRun = false;
                                // Stops at the first missing name, so the message only ever names
                                // one field even when several are missing.
                                break;
                            }

                        }

                    } else {
                        routineResult.message = "Unable to run \"" + routine.routineLabel + "\" routine due to no data fields being configured. Please add data fields to the routine.";
                        MessageLogEvent.addMessage(adaptorInternalName, "Unable to run \"" + routine.routineLabel + "\" routine due to no data fields being configured. Please add data fields to the routine.", "", MessageLogEvent.ERROR);
                        canRoutineRun = false;
                    }

                }



                //Check to see that the folder where the import text files are/will be found is believed to exist

                if (canRoutineRun) {

                    // Only a null argument falls back to the routine property; an empty string is
                    // used as given and then fails the Directory.Exists check below.
                    if (fileDirectory != null) {
                        importDirectory = fileDirectory;
                    } else {
                        importDirectory = routine.routineProperties["textFileFolderLocation"].propertyValue;
                    }

                    MessageLogEvent.addMessage(adaptorInternalName, "Checking the directory where text files are read from.", "Directory: " + importDirectory, MessageLogEvent.DEBUG);
                    // Directory.Exists also returns false when the folder cannot be read with the
                    // process's permissions, which is why the message names both causes.
                    if (!Directory.Exists(importDirectory)) {
                        routineResult.message = "Unable to run \"" + routine.routineLabel + "\" routine due to the order text file directory not existing or not having permissions to be viewed. Directory: " + importDirectory;
                        MessageLogEvent.addMessage(adaptorInternalName, "Unable to run \"" + routine.routineLabel + "\" routine due to the order text file directory not existing or not having permissions to be viewed.", "Directory: " + importDirectory, MessageLogEvent.ERROR);
                        canRoutineRun = false;
                    }
                }




                //Check to see that the folder where the success import text files will be saved to exists

                if (canRoutineRun) {
                    // The success folder always comes from the routine property; the fileDirectory
                    // argument does not affect it.
                    successDirectory = routine.routineProperties["textFileFolderLocationSuccess"].propertyValue;
                    MessageLogEvent.addMessage(adaptorInternalName, "Checking the directory where text files are saved to.", "Directory: " + successDirectory, MessageLogEvent.DEBUG);
                    if (!Directory.Exists(successDirectory)) {
                        routineResult.message = "Unable to run \"" + routine.routineLabel + "\" routine due to the text file success directory not existing or not having permissions to be viewed. Directory: " + successDirectory;
                        MessageLogEvent.addMessage(adaptorInternalName, "Unable to run \"" + routine.routineLabel + "\" routine due to the text file success directory not existing or not having permissions to be viewed.", "Directory: " + successDirectory, MessageLogEvent.ERROR);
                        canRoutineRun = false;
                    }
                }


                // These settings are read whether or not the earlier checks passed, so the
                // notification can still report a setup failure.
                notificationEmailAddress = routine.routineProperties["notificationEmailAddress"].propertyValue.Trim();

                // Notification needs the flag to read "true" after trimming and lowercasing, e.g.
                // " TRUE " qualifies, and a non-blank address; otherwise sendNotification stays
                // false and no email is sent.
                if (routine.routineProperties["sendOrderImportNotification"].propertyValue.Trim().ToLower() == "true" && !string.IsNullOrWhiteSpace(notificationEmailAddress)) {
                    sendNotification = true;
                }



                // Kept as a lowered string and compared with "true" later; the pricing flag is
                // turned into a bool here. Either one being on makes each order go through the
                // accounting database check.
                string checkProductsExists = routine.routineProperties["validateProductsExist"].propertyValue.Trim().ToLower();
                bool checkProductsPricingMatch = false;
                if (routine.routineProperties["validateProductPricingMatch"].propertyValue.Trim().ToLower() == "true") {
                    checkProductsPricingMatch = true;
                }




                //Start the import process

                if (canRoutineRun) {


                    //Get the file settings
                    string dataRowDelimiter = routine.routineProperties["dataRowDelimiter"].propertyValue.Replace("\\r", "\r").Replace("\\n", "\n").Replace("\\t", "\t");
                    // Settings hold escape sequences as literal backslash text, so "\\r\\n" typed
                    // into a setting becomes a real carriage return and line feed here; only \r,
                    // \n and \t are turned into control characters.
                    string dataCellDelimiter = routine.routineProperties["dataFieldDelimiter"].propertyValue.Replace("\\r", "\r").Replace("\\n", "\n").Replace("\\t", "\t");
                    string dataCellEncloser = routine.routineProperties["dataFieldCellEncloser"].propertyValue.Replace("\\r", "\r").Replace("\\n", "\n").Replace("\\t", "\t");
                    string dataCellEscaper = routine.routineProperties["dataFieldCellEscaper"].propertyValue.Replace("\\r", "\r").Replace("\\n", "\n").Replace("\\t", "\t");

                    // Extensions are given as a pipe-separated list and lowered, e.g. "CSV||txt"
                    // becomes {"csv", "txt"} because empty entries are dropped. They are compared
                    // without a dot against each file's own extension.
                    string[] possibleExtensions = routine.routineProperties["orderFileExtension"].propertyValue.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

                    for (int i = 0; i < possibleExtensions.Length; i++) {
                        possibleExtensions[i] = possibleExtensions[i].ToLower();
                    }



                    MessageLogEvent.addMessage(adaptorInternalName, "Iterating through files in text file directory.", "", MessageLogEvent.DEBUG);


                    //Get the files to import in the import directory
                    string[] dataFiles = Directory.GetFiles(importDirectory);
                    // From here the result counts the orders saved, so reading files without importing them is not a failure.
                    routineResult.resultStatus = 0;
                    
                    string resultMessage = "";
                    string itemsResultMessage = "";
                    bool success = false;

                    // Directory.GetFiles lists only the top folder, and every file counts toward
                    // the total, including files later skipped for a wrong extension, so the
                    // summary reads e.g. "Files Processed: 2/5".
                    totalFiles = dataFiles.Length;
                    foreach (string filePath in dataFiles) {

                        // These per-file values feed the email table for this file, so they must
                        // be cleared or the previous file's text and status would show against
                        // this one.
                        resultMessage = "";
                        itemsResultMessage = "";
                        orderSuccessfulyParsed = true;
                        success = false;



                        // The lowered extension of the file with its dot removed, e.g.
                        // "Orders.CSV" gives "csv", must be in the configured list; a file with no
                        // extension gives an empty string and is skipped.
                        if (possibleExtensions.Contains(Path.GetExtension(filePath).ToLower().Replace(".", ""))) {

                            MessageLogEvent.addMessage(adaptorInternalName, "Attempting to read an order text file", "File Path: " + filePath, MessageLogEvent.DEBUG);


                            //Attempt to parse the file
                            if (UtilsDataParserTextFile.tryParseTextFile(filePath, dataRowDelimiter, dataCellDelimiter, dataCellEncloser, dataCellEscaper, true, new string[] { }, out string[] headerRow, out DataTable dataTable, out string errorMessage)) {


                                // On a successful parse headerRow holds the column names and
                                // dataTable the rows; parseWebOrder matches routine fields against
                                // these names.
                                MessageLogEvent.addMessage(adaptorInternalName, "Order text file parsed. Attempting to find orders and products from each row.", "File Path: " + filePath, MessageLogEvent.DEBUG);


                                // Orders are keyed by order number within this file only, so rows
                                // sharing a number become lines of one order, while the same
                                // number in another file yields a separate order.
                                Dictionary<string, AdaptorRecordOrderSale> ordersToInsert = new Dictionary<string, AdaptorRecordOrderSale>();


                                //Attempt to get the order and products set from read file
                                int rowNum = 1;
                                // rowNum counts data-table rows from 1 and is used only in the
                                // error text for the first row that fails.
                                foreach (DataRow row in dataTable.Rows) {

                                    // parseWebOrder adds or extends orders directly in
                                    // ordersToInsert; the three routine settings give the date
                                    // format, a fallback customer account and a prefix for order
                                    // codes.
                                    WebResult parseWebOrderResult = parseWebOrder(row, ordersToInsert, routine, headerRow, routine.routineProperties["dateDataFieldFormat"].propertyValue, routine.routineProperties["orderingAccountID"].propertyValue, routine.routineProperties["orderCodePrefix"].propertyValue);

                                    if (parseWebOrderResult.resultStatus != WebResult.WEB_RESULT_STATUS_SUCCESS) {
                                        orderSuccessfulyParsed = false;
                                        resultMessage = "Row " + rowNum + " could not be processed in file, aborted processing the rest of the file. Error:" + parseWebOrderResult.message;
                                        MessageLogEvent.addMessage(adaptorInternalName, "Unable to find an order or products from a row in the order text file.", "Error: " + parseWebOrderResult.message + " File Path: " + filePath, MessageLogEvent.ERROR);
                                        // One bad row abandons the whole file: its orders are not
                                        // returned, not saved and the file is not moved, even for
                                        // rows that parsed before it.
                                        break;
                                    }

                                    rowNum++;
                                }


                                if (orderSuccessfulyParsed) {

                                    // The file is returned to the caller as soon as all rows
                                    // parse, before and regardless of any saving below.
                                    textFileOrders.Add(filePath, ordersToInsert.Values.ToList());


                                    // With processOrders false the file stays where it is and its
                                    // email row shows it as not processed.
                                    if (processOrders) {
                                        MessageLogEvent.addMessage(adaptorInternalName, "Attempting to process each order from the text file.", "File Path: " + filePath, MessageLogEvent.DEBUG);

                                        // This header row starts the per-order part of the file's
                                        // email table; each order appends its own rows below it.
                                        itemsResultMessage = "<tr><td align=\"right\"><b>Orders:<b></td></tr>";


                                        // The orders are copied to an array, so the loop walks a
                                        // fixed snapshot of the dictionary's values.
                                        foreach (AdaptorRecordOrderSale order in ordersToInsert.Values.ToArray()) {


                                            // tempOrder is the same record the order holds, so the
                                            // date, payment and price changes made below are what
                                            // gets saved and imported.
                                            EcommerceStandardsDocuments.ESDRecordOrderSale tempOrder = order.esdOrderSaleRecord;

                                            MessageLogEvent.addMessage(adaptorInternalName, "Attempting to process an order.", "File Path: " + filePath + " Order ID: " + tempOrder.salesOrderNumber, MessageLogEvent.DEBUG);


                                            // Rows of label and value for the email: index 2 gets
                                            // the internal ID and indexes 3 and 4 the status and
                                            // message once the outcome is known.
                                            string[,] orderProcessingDetails = new string[,]
												{
                                                { "Order Code:", tempOrder.salesOrderCode },
												{ "Purchase Order Number:", tempOrder.purchaseOrderNumber },
												{ "Connector Internal ID:", "" },
												{ "Status:", "Not Imported" },
												{ "Message:", "Not processed yet." } }
                                            ;

                                            bool canInsertIntoAccounting = true;
                                            string orderInsertIntoAccountingErrorMessage = "";

                                            //Check if products exist
                                            if ((checkProductsExists == "true" || checkProductsPricingMatch)) {


                                                // The check below queries the accounting database
                                                // for every line; with pricing validation on it also
                                                // overwrites the line prices with the ones the
                                                // accounting system returns.
                                                MessageLogEvent.addMessage(adaptorInternalName, "Attempting to check that products exist in the accounting for an order.", "Order ID: " + tempOrder.salesOrderNumber, MessageLogEvent.DEBUG);

                                                WebResult getProductsCodesInAccountingResult = new WebResult();
                                                getProductsCodesInAccountingResult.resultStatus = WebResult.WEB_RESULT_STATUS_SUCCESS;

                                                // The result replaces the success default set above,
                                                // so only the check's own outcome decides
                                                // canInsertIntoAccounting.
                                                getProductsCodesInAccountingResult = checkOrderProductsInAccountingSystem(tempOrder, checkProductsPricingMatch, databaseConnectionString);

                                                if (getProductsCodesInAccountingResult.resultStatus != WebResult.WEB_RESULT_STATUS_SUCCESS) {
                                                    // A failed product or pricing check does not stop
                                                    // the order being saved to the connector; it only
                                                    // blocks the automatic import further down, and the
                                                    // message is kept for that order's email row.
                                                    canInsertIntoAccounting = false;

                                                    MessageLogEvent.addMessage(adaptorInternalName, "Order contains products that could not be found in " + adaptor.CONNECTOR_EXTERNAL_NAME + " or have a pricing mismatch.", "Order ID: " + tempOrder.salesOrderNumber + " Filename: " + filePath + " Routine: " + routine.routineLabel + " Error: " + getProductsCodesInAccountingResult.message, MessageLogEvent.ERROR);
                                                    orderInsertIntoAccountingErrorMessage = "Cancelled importing order into " + adaptor.CONNECTOR_EXTERNAL_NAME + ". Error: " + getProductsCodesInAccountingResult.message.Replace("\n", "<br/>");
                                                }


                                            }


                                            // Ties the staged order to this adaptor before it is
                                            // saved.
                                            order.connectorAdaptorID = adaptor.connectorAdaptorID;


                                            // Orders whose file gave no created date, or a date at
                                            // or before 1970, are stamped with the current time as
                                            // milliseconds since 1970-01-01. The current time is
                                            // taken in UTC, as the reference date is.
                                            if (tempOrder.sentDate <= 0) {
                                                DateTime date_1970_01_01 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                                                tempOrder.sentDate = (long)DateTime.UtcNow.Subtract(date_1970_01_01).TotalMilliseconds;
                                            }


                                            // An order with no payment method is treated as an
                                            // account order whose payment is not required; a given
                                            // method keeps whatever payment status it already has.
                                            if (string.IsNullOrWhiteSpace(tempOrder.paymentMethod)) {
                                                tempOrder.paymentMethod = ESDRecordOrderSale.PAYMENT_METHOD_ACCOUNT;
                                                tempOrder.paymentStatus = ESDRecordOrderSale.PAYMENT_STATUS_NONREQUIRED;
                                            }




                                            // The message is logged here even when the product
                                            // check failed, since that failure only blocks the
                                            // accounting import.
                                            MessageLogEvent.addMessage(adaptorInternalName, "Products have passed accounting system validation for an order. Attempting to save the order to the Accounting Connector", "Order ID: " + tempOrder.internalID, MessageLogEvent.DEBUG);

                                            //Import the order into the connector

                                            dbResult stageWebOrdersDatabaseResult = AdaptorRecordOrderSale.saveWebDataOrderToDatabase(order, ConnectorHostConfig.localDataSourceLocation);

                                            // Each saved order adds one to resultStatus, which was
                                            // set to 0 before the file loop, e.g. three orders
                                            // saved across two files leave it at 3.
                                            if (stageWebOrdersDatabaseResult.result) {


                                                routineResult.resultStatus++;

                                                // The order's internalID is put into the email row
                                                // so the staged order can be found in the connector.
                                                orderProcessingDetails[2, 1] = tempOrder.internalID.ToString();
                                                MessageLogEvent.addMessage(adaptorInternalName, "The order has been saved to the Accounting Connector.", "Internal Order ID: " + tempOrder.internalID, MessageLogEvent.DEBUG);



                                                // Automatic import runs only when the adaptor
                                                // property is exactly "Y"; any other value leaves
                                                // the order staged in the connector only.
                                                if (adaptor.properties.getAdaptorProperty("OrdersImportAutomatically") == "Y") {
                                                    if (canInsertIntoAccounting) {


                                                        MessageLogEvent.addMessage(adaptorInternalName, "Attempting to import the order to Ellanor.", "Internal Order ID: " + tempOrder.internalID, MessageLogEvent.DEBUG);


                                                        // The order is sent as its record; only a result
                                                        // status equal to RESULT_SUCCESS counts as imported.
                                                        ESDocument importOrderResult = adaptor.importOrderSale(tempOrder);

                                                        if (importOrderResult.resultStatus == WebResultConstants.RESULT_SUCCESS) {

                                                            MessageLogEvent.addMessage(adaptorInternalName, "An order has successfully been imported to Ellanor.", "Internal Order ID: " + tempOrder.internalID, MessageLogEvent.INFO);

                                                            // The imported flag, and the lock when the adaptor
                                                            // has lockImportedOrders set to "Y", are only in
                                                            // memory until the update call below writes them
                                                            // back to the connector.
                                                            order.imported = "Y";
                                                            ordersImported++;

                                                            if (adaptor.lockImportedOrders == "Y") {
                                                                order.isLocked = "Y";
                                                            }

                                                            dbResult updateWebOrdersDatabaseResult = AdaptorRecordOrderSale.updateWebOrderToDatabase(order, ConnectorHostConfig.localDataSourceLocation);


                                                            // If the update fails the order is in the accounting
                                                            // system but not marked imported in the connector,
                                                            // shown as an orange status with the database error.
                                                            if (updateWebOrdersDatabaseResult.result) {
                                                                orderProcessingDetails[3, 1] = "<span style=\"color:green\">Imported Into Connector And " + adaptor.CONNECTOR_EXTERNAL_NAME + "</span>";
                                                                orderProcessingDetails[4, 1] = "The order has been imported into connector and " + adaptor.CONNECTOR_EXTERNAL_NAME;
                                                            } else {
                                                                orderProcessingDetails[3, 1] = "<span style=\"color:orange\">Imported Into Connector And " + adaptor.CONNECTOR_EXTERNAL_NAME + "</span>";
                                                                orderProcessingDetails[4, 1] = "The order has been imported into connector and " + adaptor.CONNECTOR_EXTERNAL_NAME + " however it could not be marked as imported in the connector. Error: " + updateWebOrdersDatabaseResult.message;
                                                                MessageLogEvent.addMessage(adaptorInternalName, "An order was successfully imported but its import status could not be updated.", "Internal Order ID: " + tempOrder.internalID, MessageLogEvent.ERROR);
                                                            }
                                                        } else {
                                                            // An import failure here does not clear
                                                            // orderSuccessfulyParsed: the order is staged, so
                                                            // the file is still moved and the order must be
                                                            // imported by hand.
                                                            MessageLogEvent.addMessage(adaptorInternalName, "The order could not be imported into Ellanor. Please manually do this within the Accounting Connector.", "Internal Order ID: " + tempOrder.internalID + " Error: " + importOrderResult.message, MessageLogEvent.ERROR);

                                                            orderProcessingDetails[3, 1] = "<span style=\"color:green\">Imported Into Connector But Not " + adaptor.CONNECTOR_EXTERNAL_NAME + "</span>";
                                                            orderProcessingDetails[4, 1] = "The order been imported into connector but could not be imported into " + adaptor.CONNECTOR_EXTERNAL_NAME + " Error: " + importOrderResult.message;
                                                        }
                                                    } else {
                                                        // The product or pricing check failed earlier, so
                                                        // the import was skipped and its stored error
                                                        // becomes the message for this order.
                                                        orderProcessingDetails[3, 1] = "<span style=\"color:orange\">Imported Into Connector But Not " + adaptor.CONNECTOR_EXTERNAL_NAME + "</span>";
                                                        orderProcessingDetails[4, 1] = orderInsertIntoAccountingErrorMessage;
                                                    }

                                                } else {
                                                    // Automatic import is off, so saving to the
                                                    // connector is the whole outcome for this order.
                                                    MessageLogEvent.addMessage(adaptorInternalName, "Order with the order ID: " + tempOrder.salesOrderNumber + " has been successfully import into the Accounting Connector.", "Order ID: " + tempOrder.salesOrderNumber, MessageLogEvent.INFO);

                                                    orderProcessingDetails[3, 1] = "<span style=\"color:green\">Imported Into Connector</span>";
                                                    orderProcessingDetails[4, 1] = "Order has successfully been imported into the Accounting Connector";
                                                }
                                            } else {
                                                // A failed save keeps the file in the import folder,
                                                // but the remaining orders of the file are still
                                                // attempted.
                                                orderSuccessfulyParsed = false;

                                                MessageLogEvent.addMessage(adaptorInternalName, "Unable to import order with the order ID: " + tempOrder.salesOrderNumber, "Order ID: " + tempOrder.salesOrderNumber + " Error: " + stageWebOrdersDatabaseResult.message, MessageLogEvent.ERROR);

                                                orderProcessingDetails[3, 1] = "<span style=\"color:red\">Failed To Import</span>";
                                                orderProcessingDetails[4, 1] = "The order could not be saved to the Accounting Connector, check the settings of the connector. Error: " + stageWebOrdersDatabaseResult.message;
                                            }


                                            // A rule line and then one table row per label and
                                            // value pair is appended for every order in the file.
                                            itemsResultMessage += "<tr><td colspan=\"2\"><hr/></td></tr>";
                                            for (int i = 0; i < orderProcessingDetails.GetLength(0); i++) {
                                                itemsResultMessage += "<tr><td align=\"right\">" + orderProcessingDetails[i, 0] + "</td><td>" + orderProcessingDetails[i, 1] + "</td></tr>";
                                            }

                                        }

                                        // The file is moved only when every order in it was saved
                                        // to the connector; accounting import outcomes do not
                                        // affect this.
                                        if (orderSuccessfulyParsed) {

                                            //Move the file to the to the success folder
                                            try {
                                                // The new name adds a 14-digit local-time stamp
                                                // before the extension, e.g. "orders.csv" becomes
                                                // "orders" plus the yyyyMMddHHmmss stamp plus
                                                // ".csv", placed in the success folder.
                                                string newFilePath = successDirectory + "\\" + Path.GetFileNameWithoutExtension(filePath) + DateTime.Now.ToString("yyyyMMddHHmmss") + Path.GetExtension(filePath);

                                                // File.Move throws when the destination already
                                                // exists, so a file of the same name from the same
                                                // second is deleted first.
                                                if (File.Exists(newFilePath)) {
                                                    File.Delete(newFilePath);
                                                }

                                                File.Move(filePath, newFilePath);
                                                // Only a completed move counts toward "Files
                                                // Processed" and marks the file as processed in the
                                                // email.
                                                filesExported++;

                                                success = true;
                                            } catch (Exception ex) {
                                                // The file's orders are already saved at this point;
                                                // only the move failed, so the file stays in the
                                                // import folder and the message asks for it to be
                                                // moved by hand.
                                                resultMessage = "Unable to move the file to the success directory: " + successDirectory + ". Please manually move this file. Error: " + ex.Message + "<br/>";
                                                MessageLogEvent.addMessage(adaptorInternalName, "Unable to move the order text file: " + filePath + " to the success directory: " + successDirectory + " for order text file import routine. Please manually move this file", "Routine: " + routine.routineLabel + " Error: " + ex.Message, MessageLogEvent.ERROR);
                                            }
                                        } else {
                                            // Some order in this file could not be saved, so the
                                            // file is left in place for the orders to be
                                            // reconciled before another run.
                                            MessageLogEvent.addMessage(adaptorInternalName, "Unable to move the order text file: " + filePath + " to the success directory since not all orders inside the file could be processed.", "Please manually reconcile the orders in the file with the Accounting Connector and remove order lines that have already been processed before running the routine again.", MessageLogEvent.ERROR);
                                            resultMessage += "<br/>Unable to move the file to the success directory since not all orders inside the file were successfully processed.<br/><br/>";
                                        }

                                    }
                                }
                            } else {
                                // The parser's own error text is added to the file's email row.
                                MessageLogEvent.addMessage(adaptorInternalName, "An order text file could not be processed by text file order import routine since the file could not be parsed correctly.", "File Path: " + filePath + " Routine: " + routine.routineLabel, MessageLogEvent.ERROR);
                                resultMessage = resultMessage + "File could not be processed since its data could not be parsed correctly. Error: " + errorMessage;
                            }
                        } else {
                            // Files with an unlisted extension are logged and reported in the
                            // email but otherwise left untouched.
                            MessageLogEvent.addMessage(adaptorInternalName, "An order text file could not be processed by text file order import routine since its file doesn't contain a valid extension (" + string.Join(", ", possibleExtensions) + ").", "File Path: " + filePath + " Routine: " + routine.routineLabel, MessageLogEvent.ERROR);
                            resultMessage = "File could not be processed since it does not contain a valid extension (" + string.Join(", ", possibleExtensions) + ").";
                        }

                        // Every file in the folder, processed or skipped, gets its own table in
                        // the email body with its status, message and any per-order rows.
                        emailedMessageBody += "<br/>" +
                            "<table width=\"640\" align=\"center\" style=\"background-color: #ffffff;\">" +
                                "<tr><td width=\"150\" align=\"right\"><b>File:</b></td><td>" + Path.GetFileName(filePath) + "</td></tr>" +
                                "<tr><td align=\"right\">File Processed:</td><td>" + (success ? "<span style=\"color:green\">Yes</span>" : "<span style=\"color:red\">No</span>") + "</td></tr>" +
                                "<tr><td align=\"right\">Message:</td><td>" + resultMessage + "</td></tr>" +
                                itemsResultMessage +
                            "</table>";
                    }
                } else {
                    // When setup failed, the email body is just the stored failure message, and
                    // the status is put back to fail in case it had been changed.
                    emailedMessageBody = routineResult.message;
                    routineResult.resultStatus = WebResult.WEB_RESULT_STATUS_FAIL;
                    MessageLogEvent.addMessage(adaptorInternalName, "Text file order import routine could not be run.", " Routine: " + routine.routineLabel + " Error: " + routineResult.message, MessageLogEvent.ERROR);
                }

            } catch (Exception ex) {
                // The exception text is appended to the tables built so far, and the fail status
                // replaces the count of saved orders.
                routineResult.message = "An error occurred while trying to run \"" + routine.routineLabel + "\" routine, the routine has been aborted. Error Message: " + ex.Message;
                emailedMessageBody += routineResult.message;

                routineResult.resultStatus = WebResult.WEB_RESULT_STATUS_FAIL;
                MessageLogEvent.addMessage(adaptorInternalName, "An error occurred while trying to run \"" + routine.routineLabel + "\" routine.", "Error Message: " + ex.Message, MessageLogEvent.ERROR);
            }




            // Both the routine setting and the caller's flag must allow it; sendNotification stays
            // false if an exception was thrown before it was set.
            if (sendNotification && allowEmailNotifications) {
                //Sent out an email notification as to how many files were imported
                MessageLogEvent.addMessage(adaptorInternalName, "Attempting to send out an email notification for the \"" + routine.routineLabel + "\" routine.", "Routine: " + routine.routineLabel + " SMTP: " + adaptor.emailSMTP + " To Email Addresses: " + routine.routineProperties["notificationEmailAddress"].propertyValue + " From Email Address: " + adaptor.emailFromAddress, MessageLogEvent.DEBUG);

                // The subject is the host's configured prefix followed by the routine label.
                string emailMessageSubject = ConnectorHostConfig.connectorProperties["EmailSubjectPrefix"] + routine.routineLabel + " routine results";
                // Summary lines are put before the per-file tables; "Orders Imported Into
                // Connector" prints resultStatus, which holds the fail constant rather than a
                // count when the run failed.
                emailedMessageBody = "The " + routine.routineLabel + " routine has been just been run.<br/>" +
                    "Belew view the results of order files being attempted to import into the Accounting Connctor/Accounting System:<br/><br/>" +
                    "Import Directory: " + importDirectory + "<br/>" +
                    "Files Processed: " + filesExported + "/" + totalFiles + "<br/>" +
                    "Orders Imported Into Connector: " + routineResult.resultStatus + "<br/>" +
                    "Orders Imported Into " + adaptor.CONNECTOR_EXTERNAL_NAME + ": " + ordersImported + "<br/>" +
                    "<br/>" + emailedMessageBody;

                // The untrimmed address setting is passed on, and sendEmailNotification splits it
                // on commas into separate recipients.
                WebResult sendNotificationEmailResult = sendEmailNotification(adaptor.emailSMTP, adaptor.emailSMTPUser, adaptor.emailSMTPPass, adaptor.emailSMTPEnableSSL, adaptor.emailSMTPPort, routine.routineProperties["notificationEmailAddress"].propertyValue, adaptor.emailFromAddress, emailMessageSubject, emailedMessageBody);

                if (sendNotificationEmailResult.resultStatus == WebResult.WEB_RESULT_STATUS_SUCCESS) {
                    MessageLogEvent.addMessage(adaptorInternalName, "An email notification has been sent out for the \"" + routine.routineLabel + "\" routine.", "Routine: " + routine.routineLabel, MessageLogEvent.DEBUG);
                } else {
                    MessageLogEvent.addMessage(adaptorInternalName, "An error occurred while trying to send out an email notification for the \"" + routine.routineLabel + "\" routine.", "Routine: " + routine.routineLabel + " Error: " + sendNotificationEmailResult.message, MessageLogEvent.ERROR);
                }
            }

            // resultStatus is either the saved-order count, starting from 0, or the fail status
            // set by a setup failure or exception.
            return routineResult;
        }


        //Parses a given data row as an product and order and compose it in the order collection. If another row in the table has the
        //same order ID it will use the product specified in the given row to add to this prvious order. If no order with the same ID exists
        //a new ESD order will be composed for this row
        static WebResult parseWebOrder(DataRow textFileRow, Dictionary<string, AdaptorRecordOrderSale> orders, AccountingAdaptorRoutine routine, string[] headerColumnNames, string dateDataFieldFormat, string orderingAccountID, string orderCodePrefix) {

            // Starts as success; only a conversion error, missing order number or account, or a
            // non-positive quantity changes it.
            WebResult webResult = new WebResult();
            webResult.resultStatus = WebResult.WEB_RESULT_STATUS_SUCCESS;
            webResult.message = "";


            // A fresh order and line are built for every row; when the row's order number already
            // exists, this order is dropped and only the line is added, so order-level values in
            // later rows of that order are ignored.
            EcommerceStandardsDocuments.ESDRecordOrderSale esdOrder = new EcommerceStandardsDocuments.ESDRecordOrderSale();
            AdaptorRecordOrderSale order = new AdaptorRecordOrderSale();

            EcommerceStandardsDocuments.ESDRecordOrderSaleLine esdOrderLine = new EcommerceStandardsDocuments.ESDRecordOrderSaleLine();
            // Every line made from a text file row is a product line.
            esdOrderLine.lineType = "PRODUCT";

            // Holds the destination field being converted, so the catch below can name the column
            // that failed.
            string currentColumn = "";

            order.esdOrderSaleRecord = esdOrder;

            //Go through the routine data fields and the parsed text file header row to see which index of the data row is a data field
            List<Tuple<int, string>> dataRowDataFieldIndexes = new List<Tuple<int, string>>();
            // Maps each header position to the routine's destination field; it is rebuilt on every
            // row. E.g. header ["Ref", "SKU", "Qty"] with Ref mapped to orderID and SKU to
            // orderProductItemID gives (0, "orderID"), (1, "orderProductItemID"), (2, "").
            for (int i = 0; i < headerColumnNames.Length; i++) {

                string headerColumnName = headerColumnNames[i];

                bool foundMatchedColumn = false;

                foreach (AccountingAdaptorRoutineField thisDataField in routine.routineDataFields) {

                    // Matching is exact and case-sensitive, and the loop does not stop at the
                    // first match, so one column mapped to two destinations fills both.
                    if (headerColumnName == thisDataField.sourceField) {

                        dataRowDataFieldIndexes.Add(new Tuple<int, string>(i, thisDataField.destinationField));

                        foundMatchedColumn = true;
                    }

                }

                //If we couldn't find a data field that matches the header column name that means we are going to skip this column
                if (!foundMatchedColumn) {
                    // Unmapped columns get an empty destination, which falls through to the
                    // switch's default and is ignored.
                    dataRowDataFieldIndexes.Add(new Tuple<int, string>(i, ""));
                }
            }



            //Now the array index has been built that indicates in the given parsed data row which columns are data fields use it to place
            //each data field to the correct manner
            try {
                // Fields are filled in header order, so when two columns map to the same
                // destination the later column's value wins.
                foreach (Tuple<int, string> dataRowIndexAndDataField in dataRowDataFieldIndexes) {

                    currentColumn = dataRowIndexAndDataField.Item2;

                    int dataRowIndex = dataRowIndexAndDataField.Item1;

                    switch (currentColumn) {

                        //order data fields
                        case "orderID":
                            esdOrder.salesOrderNumber = textFileRow[dataRowIndex].ToString();
                            break;
                        case "orderCode":
                            // The configured prefix goes before the file's value, e.g. prefix
                            // "TXT-" and value "1001" give "TXT-1001".
                            esdOrder.salesOrderCode = orderCodePrefix + textFileRow[dataRowIndex].ToString();
                            break;
                        case "orderPONumber":
                            esdOrder.purchaseOrderNumber = textFileRow[dataRowIndex].ToString();
                            break;
                        case "orderCreatedDate":
                            DateTime date_1970_01_01 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                            // ParseExact throws on any text not matching the configured format.
                            // The parsed value is subtracted from the UTC epoch without
                            // conversion, so the file's time is taken as UTC and stored as
                            // milliseconds since 1970.
                            esdOrder.sentDate = (long)DateTime.ParseExact(textFileRow[dataRowIndex].ToString(), dateDataFieldFormat, System.Globalization.CultureInfo.InvariantCulture).Subtract(date_1970_01_01).TotalMilliseconds;
                            break;
                        case "orderAccountingAccountID":
                            esdOrder.keyCustomerAccountID = textFileRow[dataRowIndex].ToString();
                            break;
                        case "orderAccountID":
                            esdOrder.customerAccountCode = textFileRow[dataRowIndex].ToString();
                            break;
                        case "orderInstructions":
                            esdOrder.instructions = textFileRow[dataRowIndex].ToString();
                            break;

                        //product data fields

                        case "orderProductItemID":
                            esdOrderLine.productCode = textFileRow[dataRowIndex].ToString();
                            break;
                        case "orderProductQuantity":
                            // Convert.ToDecimal parses strings with the current culture; an empty
                            // cell throws, and the catch then reports this column.
                            esdOrderLine.quantity = Convert.ToDecimal(textFileRow[dataRowIndex]);
                            break;
                        case "orderProductDescription":
                            esdOrderLine.productDescription = textFileRow[dataRowIndex].ToString();
                            break;
                        case "orderProductUnit":
                            esdOrderLine.unitName = textFileRow[dataRowIndex].ToString();
                            break;
                        case "orderProductUnitPriceExTax":
                            esdOrderLine.priceExTax = Convert.ToDecimal(textFileRow[dataRowIndex]);
                            break;
                        case "orderProductUnitPriceIncTax":
                            esdOrderLine.priceIncTax = Convert.ToDecimal(textFileRow[dataRowIndex]);
                            break;
                        case "orderProductUnitPriceTax":
                            esdOrderLine.priceTax = Convert.ToDecimal(textFileRow[dataRowIndex]);
                            break;
                        case "orderProductTotalIncTax":
                            esdOrderLine.priceTotalIncTax = Convert.ToDecimal(textFileRow[dataRowIndex]);
                            break;
                        case "orderProductTotalExTax":
                            esdOrderLine.priceTotalExTax = Convert.ToDecimal(textFileRow[dataRowIndex]);
                            break;
                        case "orderProductTotalTax":
                            esdOrderLine.priceTotalTax = Convert.ToDecimal(textFileRow[dataRowIndex]);
                            break;
                        case "orderProductPurchaseOrderLineID":
                            esdOrderLine.purchaseOrderLineNumber = textFileRow[dataRowIndex].ToString();
                            break;
                        case "orderProductPurchaseOrderItemID":
                            esdOrderLine.purchaseOrderProductCode = textFileRow[dataRowIndex].ToString();
                            break;
                        case "orderCurrency":
                            esdOrder.currencyISOCode = textFileRow[dataRowIndex].ToString();
                            break;
                        default:
                            break;
                    }
                }
            } catch (Exception) {
                // Nothing has been added to the orders dictionary yet at this point, so a
                // conversion failure leaves earlier orders untouched.
                webResult.resultStatus = WebResult.WEB_RESULT_STATUS_FAIL;
                webResult.message = "The order could not be parsed since data could not be correctly converted from the \"" + currentColumn + "\" column.";
                return webResult;
            }


            // The routine's ordering account is used only when the row gave no account code.
            if (string.IsNullOrWhiteSpace(esdOrder.customerAccountCode) && !string.IsNullOrWhiteSpace(orderingAccountID)) {
                esdOrder.customerAccountCode = orderingAccountID;
            }


            //Add the order to the search collection if it has an order number and an account code
            if (!string.IsNullOrWhiteSpace(esdOrder.salesOrderNumber) && !string.IsNullOrWhiteSpace(esdOrder.customerAccountCode)) {


                //Check to see if the order already exists by its number

                bool canAddLine = true;

                AdaptorRecordOrderSale matchedOrderByID;
                // A matching order number switches to the existing order so that this row's line
                // joins it.
                if (orders.TryGetValue(esdOrder.salesOrderNumber, out matchedOrderByID)) {
                    esdOrder = matchedOrderByID.esdOrderSaleRecord;
                    order = matchedOrderByID;
                } else {
                    //Add the order to the search collection
                    orders.Add(esdOrder.salesOrderNumber, order);
                }

                //Add up the price totals ex tax and inc tax for this order line
                if (canAddLine) {

                    // Only positive quantities are accepted; zero, negative or unmapped quantities
                    // fail the row.
                    if (esdOrderLine.quantity > 0) {

                        // Missing totals are derived from unit prices, e.g. priceIncTax 11 and
                        // quantity 3 with no total give priceTotalIncTax 33; a total given in the
                        // file is kept as is, and a zero unit price leaves the total at 0.
                        if (esdOrderLine.priceTotalIncTax == 0) {
                            if (esdOrderLine.priceIncTax > 0) {
                                esdOrderLine.priceTotalIncTax = esdOrderLine.priceIncTax * esdOrderLine.quantity;
                            }
                        }

                        if (esdOrderLine.priceTotalExTax == 0) {
                            if (esdOrderLine.priceExTax > 0) {
                                esdOrderLine.priceTotalExTax = esdOrderLine.priceExTax * esdOrderLine.quantity;
                            }
                        }

                        if (esdOrderLine.priceTotalTax == 0) {
                            if (esdOrderLine.priceTax > 0) {
                                esdOrderLine.priceTotalTax = esdOrderLine.priceTax * esdOrderLine.quantity;
                            }
                        }
                    } else {
                        // The product code is included so the bad line can be found in the file.
                        webResult.message = "The order contains a product " + esdOrderLine.productCode + " that does not have a quantity, or a quantity over 0.";

                        canAddLine = false;
                    }
                }



                if (canAddLine) {
                    // Lines are appended to the matched or new order in row order.
                    esdOrder.lines.Add(esdOrderLine);
                } else {
                    webResult.resultStatus = WebResult.WEB_RESULT_STATUS_FAIL;
                }


            } else {
                // Both a missing order number and a missing account code end up here, with one
                // shared message.
                webResult.resultStatus = WebResult.WEB_RESULT_STATUS_FAIL;
                webResult.message = "The order does not have an order code or an account ID.";
            }




            return webResult;
        }




        /// <summary>
        /// Looks up each line's product in the accounting database over ODBC and, when pricing
        /// validation is on, compares the line's prices with the database pricing and overwrites
        /// them with its values. The result starts as fail and becomes success only when product
        /// lookups and pricing checks all passed; otherwise the message lists each problem on its
        /// own line.
        /// </summary>
        private static WebResult checkOrderProductsInAccountingSystem(EcommerceStandardsDocuments.ESDRecordOrderSale order, bool checkProductPricingMatches, string databaseConnectionString) {
            WebResult webResult = new WebResult();
            webResult.resultStatus = WebResult.WEB_RESULT_STATUS_FAIL;



            // allProductsExist starts false and is overwritten line by line, so an order with no
            // lines, or only lines without a product code, never passes.
            bool allProductsExist = false;
            bool allProductsPricingMatch = true;
            string errorMessage = "";

            try {
                //Connect to the accounting database

                string connectionString = databaseConnectionString;

                // One connection is opened per order and used for every line's queries.
                OdbcConnection productSearchConnection = new OdbcConnection(connectionString);
                productSearchConnection.Open();


                //Find the products

                OdbcCommand dbCommander;
                OdbcDataReader dbReader;

                int lineNum = 0;
                foreach (EcommerceStandardsDocuments.ESDRecordOrderSaleLine line in order.lines) {

                    lineNum++;

                    if (!string.IsNullOrWhiteSpace(line.productCode)) {

                        //Check that a product exists within the accounting system
                        try {
                            // ODBC binds parameters by position to the "?" marker, so the name
                            // given to AddWithValue has no effect on the binding.
                            dbCommander = new OdbcCommand("SELECT ITM_NO FROM INVENTORY_MASTER_FILE WHERE" +
                                " ITM_NO = ?", productSearchConnection);
                            dbCommander.Parameters.AddWithValue("@itemNo", line.productCode);

                            dbReader = dbCommander.ExecuteReader();

                            // Any returned row means the product exists; a missing product stops
                            // the loop, so later lines are neither checked nor repriced.
                            if (dbReader.Read()) {
                                allProductsExist = true;
                            } else {
                                allProductsExist = false;
                                errorMessage += "Unable to find a product in the accounting system for an order. Product Item ID: " + line.productCode + "\n";
                                break;
                            }
                            dbReader.Close();



                            //Check that the product priced matches the accounting system if validation is set
                            if (allProductsExist & checkProductPricingMatches) {
                                // The customer code and product code go into the CALL text as
                                // literals with single quotes doubled, e.g. AB'C becomes AB''C,
                                // and the quantity is appended as decimal text.
                                dbCommander = new OdbcCommand("CALL getpricing('" + order.customerAccountCode.Replace("'", "''") + "','" + line.productCode.Replace("'", "''") + "','01/01/01','',"
                                 + line.quantity + ")", productSearchConnection);

                                dbReader = dbCommander.ExecuteReader();

                                bool foundValidPrices = false;

                                if (dbReader.Read()) {

                                    // Columns 1, 4 and 5 of the first returned row are read as the
                                    // unit ex-tax, total ex-tax and total inc-tax prices compared
                                    // below.
                                    decimal unitExTaxPrice = Convert.ToDecimal(dbReader[1]);
                                    decimal totalExTaxPrice = Convert.ToDecimal(dbReader[4]);
                                    decimal totalIncTaxPrice = Convert.ToDecimal(dbReader[5]);

                                    // The first of the three comparisons that matches is enough,
                                    // and a line value of 0 skips its comparison. E.g. priceExTax
                                    // 0 and priceTotalExTax 30 against a database total of 30
                                    // passes; equality is exact, with no rounding.
                                    if (line.priceExTax > 0 && unitExTaxPrice == line.priceExTax) {
                                        foundValidPrices = true;
                                    } else if (line.priceTotalExTax > 0 && totalExTaxPrice == line.priceTotalExTax) {
                                        foundValidPrices = true;
                                    } else if (line.priceTotalIncTax > 0 && totalIncTaxPrice == line.priceTotalIncTax) {
                                        foundValidPrices = true;
                                    } else {
                                        allProductsPricingMatch = false;
                                        errorMessage += "Unable to find matching product pricing in the accounting system. Product Item ID: " + line.productCode + " Order Unit Ex Tax Price: " + line.priceExTax.ToString("F2") + " Total Ex Tax Price: " + line.priceTotalExTax.ToString("F2") + " Inc Tax Price: " + line.priceTotalIncTax.ToString("F2") + " Accounting System Unit Ex Tax Price: " + unitExTaxPrice + " Total Ex Tax Price: " + totalExTaxPrice + " Inc Tax Price: " + totalIncTaxPrice + "\n";
                                    }

                                    //Update the order prices with the actual  values from the accounting system that the connector will use to
                                    //force the accounting system to use the pricing the order has been placed under at the correct discount

                                    if (foundValidPrices) {
                                        // Matched lines take the database prices, and tax is
                                        // derived from them: totals 30 ex and 33 inc give total
                                        // tax 3; with quantity 3 that is unit tax 1 and unit
                                        // inc-tax price 1 + 10 = 11 for a unit ex-tax price of 10.
                                        line.priceExTax = unitExTaxPrice;
                                        line.priceTotalExTax = totalExTaxPrice;
                                        line.priceTotalIncTax = totalIncTaxPrice;
                                        line.priceTotalTax = line.priceTotalIncTax - line.priceTotalExTax;

                                        if (line.quantity > 0) {
                                            line.priceTax = line.priceTotalTax / line.quantity;
                                            line.priceIncTax = line.priceTax + line.priceExTax;
                                        }
                                    }

                                } else {
                                    // No pricing row counts as a pricing mismatch for the whole
                                    // order.
                                    errorMessage += "Unable to obtain a product's pricing in the accounting system. Product Item ID: " + line.productCode + "\n";
                                    allProductsPricingMatch = false;
                                }
                            }


                            dbReader.Close();
                        } catch (Exception ex) {
                            // A query error on any line fails the order and stops checking the
                            // remaining lines.
                            allProductsExist = false;
                            errorMessage += "An error occurred whilst trying to check a product in the accounting system. Product Item ID: " + line.productCode + " Error: " + ex.Message + "\n";
                            break;
                        }

                    } else {
                        // A line without a product code is not looked up, but it fails the order
                        // through the pricing flag.
                        allProductsPricingMatch = false;
                        errorMessage += "Unable to check that a product exists in the accounting system since its item ID has not been set in the order. Order product line: " + lineNum + ". \n";
                    }
                }



                // The collected problems become the message; it is replaced below if the order
                // passes.
                if (!string.IsNullOrWhiteSpace(errorMessage)) {
                    webResult.message = errorMessage;
                }

                productSearchConnection.Close();
            } catch (Exception ex) {
                // Covers failure to open or close the connection; allProductsExist is still false
                // here when the open failed, so the result stays fail.
                webResult.message = "An error occurred whilst trying to open or close a connection to the accounting system to check products for an order. Error: " + ex.Message;
            }


            //Only set the result status if we are going to successfully insert
            if (allProductsExist & allProductsPricingMatch) {
                // Passing replaces any collected messages with a fixed success message.
                webResult.resultStatus = WebResult.WEB_RESULT_STATUS_SUCCESS;
                webResult.message = "Products for an order have been successfully found and checked in the accounting system.";
            }


            return webResult;
        }



        /// <summary>
        /// Sends an HTML email through SMTP to a comma-separated list of recipients. Any error,
        /// including an empty recipient list, is caught and returned as a fail result whose message
        /// carries the exception text; success is set only after Send returns.
        /// </summary>
        public static WebResult sendEmailNotification(string outgoingSMTP, string outgoingSMTPUser, string outgoingSMTPPass, string emailSMTPEnableSSL, string emailSMTPPort, string toEmailAddresses, string fromEmailAddress, string subject, string messageBody) {

            WebResult sendMailResponse = new WebResult(WebResult.WEB_RESULT_STATUS_FAIL, "Email could not be sent out");
            try {

                string[] toAddresses = toEmailAddresses.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

                SmtpClient smtp = new SmtpClient(outgoingSMTP);
                // The first recipient goes into the constructor and the loop below adds the rest
                // to To.
                MailMessage mail = new MailMessage(fromEmailAddress, toAddresses[0]);


                for (int i = 1; i < toAddresses.Length; i++) {
                    mail.To.Add(toAddresses[i]);
                }


                // Credentials are set when either the user or the password is given; with both
                // blank the client keeps its default credential settings.
                if (!String.IsNullOrWhiteSpace(outgoingSMTPUser) || !String.IsNullOrWhiteSpace(outgoingSMTPPass)) {
                    NetworkCredential smtpUserInfo = new NetworkCredential(outgoingSMTPUser, outgoingSMTPPass);
                    smtp.UseDefaultCredentials = false;
                    smtp.Credentials = smtpUserInfo;
                }

                // SSL is enabled only for the exact value "Y".
                smtp.EnableSsl = emailSMTPEnableSSL == "Y" ? true : false;

                if (!string.IsNullOrWhiteSpace(emailSMTPPort)) {
                    try {
                        // A port that does not parse is ignored, leaving SmtpClient's default port
                        // in place.
                        smtp.Port = int.Parse(emailSMTPPort);
                    } catch { }
                }


                // The message body is wrapped in a full XHTML page with a grey background and a
                // fixed font, since the routine's tables are HTML fragments.
                string messageBodyOpen = @"<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Transitional//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd"">" +
                                        @"<html>" +
                                            @"<head>" +
                                                @"<meta http-equiv=""Content-Type"" content=""text/html; charset=utf-8"" />" +
                                                @"<style>body{font-family: arial; font-size: 12px;}</style>" +
                                            @"</head>" +
                                            @"<body style=""margin: 0;padding: 0; background-color: #ececec; font-family: arial; font-size: 12px; text-align: justify;"">";

                string messageBodyClose = @"</body></html>";


                mail.Subject = subject;
                mail.Body =
                    messageBodyOpen +
                    messageBody
                    + messageBodyClose;

                // The body is sent as HTML so the routine's tables and coloured status spans
                // render.
                mail.IsBodyHtml = true;

                // Send is synchronous, so the routine waits for the SMTP exchange to finish or
                // fail.
                smtp.Send(mail);

                // Success is set only after Send returns; the default message from construction is
                // left unchanged.
                sendMailResponse.resultStatus = WebResult.WEB_RESULT_STATUS_SUCCESS;
            } catch (Exception ex) {
                sendMailResponse.message = "Unable to send out an email notification. Error: " + ex.Message;
            }

            return sendMailResponse;
        }
    }
}
