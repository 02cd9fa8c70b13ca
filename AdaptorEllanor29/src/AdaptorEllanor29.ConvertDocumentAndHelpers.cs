using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using System.Net;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Data.Odbc;
using System.Xml;
using System.Xml.Serialization;

using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorEllanor29
{
    public partial class AdaptorEllanor29 : Adaptor
    {
        // ellanor has 16 price levels ("00" - "17")
        public static readonly string[] ELLANOR_PRICE_LEVELS = new string[] {"00", "01", "02", "03", "04", "05", "06", "07", 
            "10", "11", "12", "13", "14", "15", "16", "17"};
        public static readonly string PRODUCT_PRICE_KEY_SELL_UNIT_ID = "1";
        
        public override MemoryStream convertDocument(Stream rawDocumentBody, Dictionary<string, string> requestParams)
        {
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to convert a document.", "Adaptor: " + this.connectorKey, MessageLogEvent.DEBUG);

            string returnMessage = "failure";
            string contentTypeFrom = "";
            string contentTypeTo = "";
            string documentType = "";
            string userAccountID = "";

            // retrieve the request params passed
            requestParams.TryGetValue("content_type_from", out contentTypeFrom);
            requestParams.TryGetValue("content_type_to", out contentTypeTo);
            requestParams.TryGetValue("documentType", out documentType);
            requestParams.TryGetValue("userAccountID", out userAccountID);

            // check the params have been entered
            if (!string.IsNullOrWhiteSpace(contentTypeFrom) && !string.IsNullOrWhiteSpace(contentTypeTo) && !string.IsNullOrWhiteSpace(documentType))
            {
                // routine to handle a xCBL3.0 XML to WebOrder (xCBL3.0 Purchase Order)
                if (contentTypeFrom == "xCBL3.0" && contentTypeTo == "WebOrder" && documentType == "purchase_order")
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    AdaptorRecordOrderSale webOrder = new AdaptorRecordOrderSale();
                    ESDRecordOrderSale orderSaleRecord = null;

                    // attempt to load the XML order file
                    try
                    {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to create a Web order from the given xCBL XML file.", "Document Type: " + documentType + " Adaptor: " + this.connectorKey, MessageLogEvent.DEBUG);

                        xmlDocument.Load(rawDocumentBody);
                        orderSaleRecord = OrderHandler.parsexCBL3Order(xmlDocument, userAccountID, out ESDRecordCustomerAccountAddress orderAddress);

                        // A null record from the parser means no order could be read, so the
                        // document is reported as unparsable.
                        if(orderSaleRecord != null)
                        {
                            webOrder.esdOrderSaleRecord = orderSaleRecord;
                            webOrder.connectorAdaptorID = this.connectorAdaptorID;
                        }
                        else
                        {
                            throw new InvalidDataException("No order could be read from the xCBL document.");
                        }

                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Web order has been created for the xCBL XML file.", "Document Type: " + documentType + " Adaptor: " + this.connectorKey + " " + webOrder.connectorAdaptorID, MessageLogEvent.DEBUG);
                    }
                    catch (System.Exception loadDocumentException)
                    {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to convert the xCBL document given since its XML data could not be parsed.", "Document Type: " + documentType + " Adaptor: " + this.connectorKey + " Error: " + loadDocumentException.Message, MessageLogEvent.ERROR);
                        throw new WebFaultException<string>(CONNECTOR_INTERNAL_NAME + ": Unable to convert the xCBL document given since its XML data could not be parsed.", HttpStatusCode.BadRequest);
                    }

                    // create the xCBL3.0 purchase order, then save it
                    try
                    {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to save the original xCBL XML file.", "Document Type: " + documentType + " Adaptor: " + this.connectorKey, MessageLogEvent.DEBUG);

                        // save the xCBL3.0 purchase order to the generated documents
                        if(orderSaleRecord != null)
                        {
                            // The timestamp suffix keeps repeated orders from the same customer
                            // from overwriting each other's archive file.
                            string fileName = "PO-" + orderSaleRecord.customerAccountCode + "-" + orderSaleRecord.salesOrderCode + "-" + DateTime.Now.ToString("yyyyMMdd-HHmmsFF");
                            // The customer and order codes come from the incoming XML. This check
                            // stops separators or other invalid characters from reaching the path
                            // built below. Its exception is caught further down and reported as a
                            // save failure.
                            if (!isPlainOrderFileName(fileName))
                            {
                                throw new InvalidDataException("The order's customer account code or sales order code contains characters that are not allowed in a file name.");
                            }
                            string fileDirectory = this.properties.getAdaptorProperty("DocumentFolderLocationXCBL3PO") + "\\" + fileName;
                            xmlDocument.Save(fileDirectory + ".xml");

                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Original xCBL XML file has been saved into: " + fileDirectory + ".xml", "Document Type: " + documentType + " Adaptor: " + this.connectorKey, MessageLogEvent.DEBUG);

                            // import the order
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to save the web order to the accounting connector.", "Order ID: " + orderSaleRecord.salesOrderNumber, MessageLogEvent.DEBUG);

                            // The XML is saved before the insert, and it is renamed to "-GEN" only
                            // after the insert succeeds. A file left without "-GEN" therefore
                            // marks an order that never reached the connector database.
                            dbResult insertResult = AdaptorRecordOrderSale.saveWebDataOrderToDatabase(webOrder, ConnectorHostConfig.localDataSourceLocation);  // insert the web order into the connector

                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "The web order has been saved to the accounting connector.", "Order ID: " + orderSaleRecord.salesOrderNumber, MessageLogEvent.DEBUG);

                            // check if the insertion to the connector was successful
                            if (insertResult.result)
                            {
                                // rename the file to indicate the file has been generated
                                System.IO.File.Move(fileDirectory + ".xml", fileDirectory + "-GEN.xml");

                                // if the order can be imported automatically then start that imporation after moving the file
                                if(this.properties.getAdaptorProperty("OrdersImportAutomatically") == "Y")
                                {
                                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to import the web order to Ellanor.", "Order ID: " + orderSaleRecord.salesOrderNumber, MessageLogEvent.DEBUG);

                                    // import the order
                                    ESDocument importOrderResult = this.importOrderSale(orderSaleRecord);

                                    // A failed Ellanor import throws nothing here. The order
                                    // stays in the connector with imported unset, so it can be
                                    // imported later.
                                    if(importOrderResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                                    {
                                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "The web order successfully imported to Ellanor.", "Order ID: " + orderSaleRecord.salesOrderNumber, MessageLogEvent.DEBUG);

                                        // lock the web order, update the imported flag and update the web order in the connector database
                                        if (this.lockImportedOrders == "Y")
                                            webOrder.isLocked = "Y"; // set to locked if we must lock imported orders from modifications
                                        webOrder.imported = "Y";

                                        // update the order in the connector to indicate that the order has been imported
                                        AdaptorRecordOrderSale.updateWebOrderToDatabase(webOrder, ConnectorHostConfig.localDataSourceLocation);

                                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "The web order's import status has successfully been updated.", "Order ID: " + orderSaleRecord.salesOrderNumber, MessageLogEvent.DEBUG);
                                    }
                                }
                            }
                            else
                            {
                                // we could not save the web order into the connector so return false
                                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "The ellanor order could not be inerted into the accounting connector.", insertResult.message, MessageLogEvent.ERROR);
                                throw new WebFaultException<string>(CONNECTOR_INTERNAL_NAME + ": The ellanor order could not be inserted into the accounting connector.", HttpStatusCode.BadRequest);
                            }
                        }
                    }
                    catch (System.Exception docSaveException)
                    {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to save the converted xCBL purchase order since the outputted file could not be saved. Please check the adaptor's settings.", "Document Type: " + documentType + " Adaptor: " + this.connectorKey + " Error: " + docSaveException.Message, MessageLogEvent.ERROR);
                        throw new WebFaultException<string>(CONNECTOR_INTERNAL_NAME + ": Unable to save the converted xCBL purchase order since the outputted file could not be saved.", HttpStatusCode.BadRequest);
                    }

                    returnMessage = "success";

                    // log this activity
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "A xCBL document has been converted to a xCBL purchase order and saved to the file system.", "Document Type: " + documentType + " Adaptor: " + this.connectorKey, MessageLogEvent.INFO);
                }
            }
            else
            {
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to convert a document given since its content type or document type has not been defined.", " Adaptor: " + this.connectorKey, MessageLogEvent.ERROR);
                throw new WebFaultException<string>(CONNECTOR_INTERNAL_NAME + ": Unable to convert a document given since its content type or document type has not been defined.", HttpStatusCode.BadRequest);
            }

            return new MemoryStream(Encoding.UTF8.GetBytes(returnMessage));
        }

        private static bool isPlainOrderFileName(string fileName)
        {
            // An empty name counts as not plain. Only characters invalid in a file name are
            // checked, not the full path.
            return !string.IsNullOrEmpty(fileName) && fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }

        public override WebResult exportDocument()
        {
            // This adaptor exports nothing through this call, so it always returns this error.
            return new WebResult(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to export any documents");
        }

        public override WebResult runRoutine(int adaptorRoutineID)
        {
            WebResult webResult = new WebResult();
            webResult.resultStatus = WebResult.WEB_RESULT_STATUS_FAIL;
            webResult.message = "The adaptor routine was not found or could not be run.";

            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to run a routine for " + CONNECTOR_INTERNAL_NAME + " adaptor.", "", MessageLogEvent.DEBUG);

            // load the adaptor routine object from the database
            if(AccountingAdaptorRoutine.loadAdaptorRoutine(adaptorRoutineID, ConnectorHostConfig.localDataSourceLocation, out AccountingAdaptorRoutine adaptorRoutine))
            {
                // Labels are matched exactly, spelling included. An unmatched label, or a routine
                // that fails to load, returns the default failure result set above.
                switch(adaptorRoutine.routineTypeLabel)
                {
                    case "Text File Order Import":
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to run text file order import.", "", MessageLogEvent.DEBUG);
                        webResult = AdaptorRoutineTextFileOrderImport.runRoutine(adaptorRoutine, CONNECTOR_INTERNAL_NAME, getDatabaseConnectionString(this.properties), this, true, null, true, out Dictionary<string, List<AdaptorRecordOrderSale>> importedOrders);
                        // These routines return a count in resultStatus, so the log messages read
                        // it as a number of orders or files.
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "The text file order import routine has finished. Orders imported: " + webResult.resultStatus, "Routine: " + adaptorRoutine.routineLabel, MessageLogEvent.INFO);
                        break;

                    case "Text File Order Invoice Receipt Export":
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to run text file order invoice receipt export.", "", MessageLogEvent.DEBUG);
                        webResult = AdaptorRoutineTextFileOrderInvoiceReceipt.runRoutine(adaptorRoutine, getDatabaseConnectionString(this.properties), this);
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "The order invoice receipt routine has finished. " + webResult.resultStatus + " order file(s) had been successfully processed.", "Routine: " + adaptorRoutine.routineLabel, MessageLogEvent.INFO);
                        break;

                    case "Order Product Deliveries Text File Export":
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to run text file order product deliveries text file export.", "", MessageLogEvent.DEBUG);
                        webResult = AdaptorRoutineTextFileOrderProductDelivery.runRoutine(adaptorRoutine, getDatabaseConnectionString(this.properties), this);
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "The order product deliveries text file export routine has finished. " + webResult.resultStatus + " delivery text file(s) had been successfully processed.", "Routine: " + adaptorRoutine.routineLabel, MessageLogEvent.INFO);
                        break;

                    case "xCBL3.0 Reconcilliation Invoice Export":
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Attempting to run xCBL3.0 reconcilliation invoices export routine.", "", MessageLogEvent.DEBUG);
                        webResult = AdaptorRoutineXCBL3InvoiceExport.runRoutine(adaptorRoutine, getDatabaseConnectionString(this.properties), this);
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "The xCBL3.0 reconcilliation invoices export routine has finished. " + webResult.resultStatus + " sales order had been successfully been sent out as invoices.", "Routine: " + adaptorRoutine.routineLabel, MessageLogEvent.INFO);
                        break;
                }
            }

            return webResult;
        }

        public static string getDatabaseConnectionString(AdaptorPropertiesEllanor29 adaptorProperties)
        {
            return "dsn=" + adaptorProperties.getAdaptorProperty("DataSourceName") + ";UID=" + adaptorProperties.getAdaptorProperty("DataSourceUser") + ";PWD=" + adaptorProperties.getAdaptorProperty("DataSourcePass");
        }

        /* generates a comma seperated list of values from a list of list keys */
        public string generateColumnList(Dictionary<string, string[]> columnDictionary)
        {
            string columnList = "";
            string delimiter = "";

            foreach (KeyValuePair<string, string[]> entry in columnDictionary)
            {
                columnList = columnList + delimiter + entry.Key;
                delimiter = ",";
            }

            return columnList;
        }

        /* attempts to connect to the ODBC database to see if it can connect or not. */
        public static WebResult testAccountingSystemConnection(string datasourceName, string datasourceUser, string datasourcePass)
        {
            WebResult webResult = new WebResult(WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING, "Unable to connect to Ellanor.");

            // SUPPRESS_WARNINGS is added only to this test connection, not to
            // getDatabaseConnectionString.
            string connectionString = "DSN=" + datasourceName + ";UID=" + datasourceUser + ";PWD=" + datasourcePass + ";SUPPRESS_WARNINGS=true;";

            try
            {
                OdbcConnection odbcConnection = new OdbcConnection(connectionString);
                // The query only proves the DSN, credentials and company table are reachable. The
                // returned rows are never read.
                OdbcCommand odbcCommand = new OdbcCommand("SELECT COMP_TAX0 FROM COMPANY_CONTROL_FILE", odbcConnection);
                odbcConnection.Open();
                odbcCommand.ExecuteReader();

                odbcConnection.Close();
                webResult.message = "successfully connected to Ellanor.";
                webResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }
            catch (System.Exception exception)
            {
                webResult.message = "Unable to connect to Ellanor, please check the creditials have been set up correctly and that Ellanor is running.\n\nTechnical Details: " + exception.Message;
            }

            return webResult;
        }

        /* calculates the balance due date from the account terms due day which is the expected number of days (or day of the month) the customer should pay and the account terms start date.
         * If the terms ID "NDAE" is used then it calulcates the day of the following month that the payment is dued.
         * If the terms ID "GND" is used then we simply add the days to the account terms start date (which is original sale date) to get the due date.
         */
        public static DateTime getAccountRecordTermsDueDate(string termsID, string termsDay, DateTime termsStartDate)
        {
            DateTime dueDate = DateTime.MinValue;

            // An unknown or null termsID returns DateTime.MinValue. Callers must treat that as "no
            // due date".
            if (termsID == "NDAE")
            {
                // we will start on the 1st day of the current month (not the day the actual records were created for beginning of month)
                dueDate = new DateTime(termsStartDate.Year, termsStartDate.Month, 1);
                dueDate = dueDate.AddMonths(1);
                // Under NDAE, termsDay counts from the 1st of the month after the sale, not from
                // the sale date. With termsDay "20", any sale in a month falls due on the 21st of
                // the next month. Convert.ToInt32 throws on non-numeric text and gives 0 for null.
                dueDate = dueDate.AddDays(Convert.ToInt32(termsDay)); // add the number of days to the given day on the next month
            }
            else if (termsID == "GND")
            {
                // Under GND the count runs from the start date itself, so termsDay "30" gives the
                // start date plus 30 days, time of day kept.
                dueDate = termsStartDate.AddDays(Convert.ToInt32(termsDay)); // add days to the original sales date to get the due date
            }

            return dueDate;
        }
    }
}
