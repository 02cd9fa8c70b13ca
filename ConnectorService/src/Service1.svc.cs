/*
 * Exposes a per-call WCF web endpoint through which an eCommerce site pushes sales orders,
 * purchase orders, customer account payments and supplier invoices into the connector, and pulls
 * product, pricing, account and reference data back out. Every operation first calls
 * authenticateAdaptorIncomingRequest, which maps the request's Authorization header to a
 * configured Adaptor, and that adaptor then drives the rest of the call. Import operations parse
 * the JSON body into an ESDocument and default and validate each record. They save it locally,
 * optionally import it into the adaptor's data source, optionally email a notification, and answer
 * with one JSON status document. Export operations start from a prefilled error document, replace
 * it with the result routed through AdaptorDataMappingRoute, and serialize it with the shared
 * Newtonsoft settings into a UTF-8 stream. When building that JSON throws, the endpoints fall back
 * to a hand-built error string, so the caller still gets a JSON-shaped body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Channels;
using System.Text;
using System.Data;

using System.IO;
using System.IO.Compression;
using System.Collections.Specialized;
using System.Net.Mail;
using System.Net;
using System.ServiceModel.Configuration;
using System.ServiceModel.Web;

using Newtonsoft;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;

using System.Runtime.Serialization.Json;

using EcommerceStandardsDocuments;

using ConnectorLibrary;

namespace ConnectorService
{
    /// <summary>
    /// Allowed lets the service run with or without ASP.NET compatibility mode. PerCall gives each
    /// request a fresh Service1 instance, and because the class holds only static readonly fields,
    /// no request state carries from one call to the next.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    public class Service1 : ConnectorServiceContract.IService
    {
        /// <summary>
        /// Fixed JSON error body assembled once, when the type is first initialized.
        /// RESULT_ERROR_UNKNOWN is concatenated without surrounding quotes, so it appears in the
        /// text exactly as its string form.
        /// </summary>
        private static readonly string endpointFailureJSON = "{" + "\"resultStatus\":" + WebResultConstants.RESULT_ERROR_UNKNOWN + ", " + "\"message\":\"Unable to obtain data to due critical error.\"" + "}";
        /// <summary>
        /// Template for String.Format: the doubled braces come out as single literal braces and {0}
        /// receives the exception message. For example, a message of Timeout ends the text with
        /// "Error: Timeout" inside one JSON object. The Message-returning endpoints below fall back
        /// to this when their normal serialization or routing throws.
        /// </summary>
        private static readonly string endpointFailureWithReasonJSON = "{{" + "\"resultStatus\":" + WebResultConstants.RESULT_ERROR_UNKNOWN + ", " + "\"message\":\"Unable to obtain data to due critical error. Error: {0}\"" + "}}";


        /*
         * This is the maximum number of data records to be serialized to a json string within memory before
         * the data is instead written out through a json stream writer.
         */
        public static readonly int MAX_JSON_RECORDS_BEFORE_FILE_STREAMING = 400000;



        /*
         * Import Methods Section.
         * These methods are used to import transactions such as orders and payments from the eCommerce site into
         * the accounting system.
         * 
         */
        public Message importSalesOrders(string key)
        {
            //We must say to the context that zipping should be done.
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";

            // Logged before authentication, so every call, including one that is later rejected,
            // leaves a debug entry.
            MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "Attempting to import a sales order.", "", MessageLogEvent.DEBUG);

            // cdocFailure is the single reply document for the whole request. Each validation,
            // save or error step below overwrites its status and message, so with several records
            // the reply reflects whichever step wrote last. With an empty dataRecords array
            // nothing overwrites it, and the caller gets this processing-error status and text.
            ESDocument cdocFailure = new ESDocument(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to process the imported sales order.");
            MemoryStream responseStream = new MemoryStream();
            // Stays null unless authentication succeeds; the import steps dereference it only
            // inside the authenticated branch.
            Adaptor adaptor = null;
            ESDocumentOrderSale esdImportedOrder = null;
            // Points at the record being processed. Validation sets it back to null to mark a
            // rejected record, and that null is what suppresses saving, automatic import and email
            // for that record.
            ESDRecordOrderSale esdOrderSaleImportedRecord = null;
            // Assigned a new wrapper on each pass of the loop, so flags such as imported and
            // isLocked start over for every record.
            AdaptorRecordOrderSale adaptorOrderSaleRecord;
            // Becomes true only when the local save of the current record succeeds, and gates the
            // automatic import step.
            bool itemSuccessfullyProcessed = false;
            // True only when the current record passed validation; it is reset at the start of
            // every record.
            bool allItemsSuccessfullyProcessed = false;
            // Notification mode copied from the adaptor. 'Y' mails every record that passed
            // validation, 'SUCCESS' only those whose imported flag became 'Y', and 'FAIL' only
            // those whose imported flag is not 'Y'. Any other value sends nothing.
            string sendEmails = "N";

            // Carries the automatic import's message into the email's Details row. It stays empty
            // until an automatic import has run in this request.
            string importDetailsMessage = "";


            // authenticateAdaptorIncomingRequest returns true only with a non-null adaptor, which
            // is why adaptor is dereferenced without checks inside this branch.
            if (authenticateAdaptorIncomingRequest(out adaptor))
            { //We are going to first of all check whether the supplied key is valid, then process the request. 

                // Read once per request, so every record in the batch uses the same email mode.
                sendEmails = adaptor.sendSalesOrderImportEmail;

            
                // Any exception from here on abandons the remaining records. Records saved or
                // imported earlier in the loop stay as they are, while the matching catch block
                // overwrites the reply.
                try
                {
                    //serialize the JSON request to the sales order document object.
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ESDocumentOrderSale));

                    // WCF hands over the request body as an XML reader over the parsed JSON, and
                    // DataContractJsonSerializer builds the sales order document from that reader.
                    esdImportedOrder = (EcommerceStandardsDocuments.ESDocumentOrderSale)serializer.ReadObject(OperationContext.Current.RequestContext.RequestMessage.GetReaderAtBodyContents());


                    // Each record is handled on its own, from defaulting through email. A missing
                    // dataRecords array throws NullReferenceException at Length, and the general
                    // catch below answers it with RESULT_ERROR_CONNECTOR_INVALID_DATA.
                    for (int i = 0; i < esdImportedOrder.dataRecords.Length; i++)
                    {
                        // Both flags are reset per record, so a success on an earlier record
                        // cannot let a later, invalid record through the save or import gates.
                        itemSuccessfullyProcessed = false;
                        allItemsSuccessfullyProcessed = false;

                        esdOrderSaleImportedRecord = esdImportedOrder.dataRecords[i];

                        adaptorOrderSaleRecord = new AdaptorRecordOrderSale();

                        // The wrapper holds the same record object, so the defaulting and
                        // internalID changes made next are visible through the wrapper when it is
                        // saved.
                        adaptorOrderSaleRecord.esdOrderSaleRecord = esdOrderSaleImportedRecord;
                        // Runs before any field is read. The loops below read Count on lines,
                        // surcharges and payments, so if any of these is still null afterwards a
                        // NullReferenceException goes to the general catch and the whole request
                        // stops.
                        esdOrderSaleImportedRecord.setDefaultValuesForNullMembers();

                        // internalID is overwritten with the adaptor's numeric ID as text,
                        // whatever the client sent; for adaptor 7 it becomes "7". The email's
                        // Connector Order Number row shows this field.
                        esdOrderSaleImportedRecord.internalID = adaptor.connectorAdaptorID.ToString();
                        // The numeric ID ties the stored order to the adaptor that received it.
                        adaptorOrderSaleRecord.connectorAdaptorID = adaptor.connectorAdaptorID;

                        // New orders start unlocked. They become locked only after a successful
                        // automatic import when the adaptor's lock setting is 'Y'.
                        adaptorOrderSaleRecord.isLocked = "N"; 


                        // Defaults are applied to each child item separately. An empty lines list
                        // skips this loop, while a null entry inside it throws and ends the
                        // request through the catches.
                        for (int j = 0; j < esdOrderSaleImportedRecord.lines.Count; j++)
                        {
                            esdOrderSaleImportedRecord.lines[j].setDefaultValuesForNullMembers();
                        }

                        // Surcharges get the same per-item defaulting as lines.
                        for (int j = 0; j < esdOrderSaleImportedRecord.surcharges.Count; j++)
                        {
                            esdOrderSaleImportedRecord.surcharges[j].setDefaultValuesForNullMembers();
                        }


                        // Payments attached to the order are defaulted in the same way, in list
                        // order.
                        for (int j = 0; j < esdOrderSaleImportedRecord.payments.Count; j++)
                        {
                            esdOrderSaleImportedRecord.payments[j].setDefaultValuesForNullMembers();
                        }



                        //Verification stuff.
                        bool isVerified = true;
                        // IsNullOrWhiteSpace rejects null, empty and blank codes alike, so a code
                        // made only of spaces fails the same as a missing field.
                        if (String.IsNullOrWhiteSpace(esdOrderSaleImportedRecord.salesOrderCode))
                        {
                            // Both checks run even after one fails. If both codes are missing,
                            // this message is replaced by the customer account message below, so
                            // the caller only sees the last failure.
                            cdocFailure.message = "The sales order is missing the sales order code data field. This field is mandatory to import the sales order.";
                            cdocFailure.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                            MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "Unable to import sales order due to the sales order code missing.", "", MessageLogEvent.ERROR);

                            // A rejected record does not stop the loop; later records are still
                            // defaulted, validated and saved.
                            isVerified = false;
                        }

                        // customerAccountCode is checked independently of the order code, and its
                        // message wins when both fail.
                        if (String.IsNullOrWhiteSpace(esdOrderSaleImportedRecord.customerAccountCode))
                        {
                            cdocFailure.message = "The sales order is missing the customer account code data field. This field is mandatory to import the sales order.";
                            cdocFailure.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                            MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "Unable to import sales order due to the customer account code missing.", "", MessageLogEvent.ERROR);

                            isVerified = false;
                        }


                        // Nulling the record is what disables the save, automatic import and email
                        // steps for it, since each of them is guarded on the record being
                        // non-null.
                        if (isVerified == false)
                        {
                            esdOrderSaleImportedRecord = null;
                        }
                        else
                        {
                            // Marks the record as valid, which together with the non-null record
                            // opens the save step below.
                            allItemsSuccessfullyProcessed = true;
                        }


                        // Both conditions amount to the same test here, since the record is null
                        // exactly when validation failed.
                        if (esdOrderSaleImportedRecord != null && allItemsSuccessfullyProcessed)
                        {
                            // The order code is logged before saving, so a failed save can be
                            // matched to the incoming order.
                            MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "Attempting to save the sales order to the Connector.", "Order ID: " + esdOrderSaleImportedRecord.salesOrderCode, MessageLogEvent.DEBUG);
                            // Writes the wrapper, including the adaptor ID and the unlocked flag,
                            // to the local data source. The returned object carries a result flag
                            // and an error message, both used below.
                            var configFileSave = AdaptorRecordOrderSale.saveWebDataOrderToDatabase(adaptorOrderSaleRecord, ConnectorHostConfig.localDataSourceLocation);
                            // A false result means nothing was stored for this record. The status
                            // becomes RESULT_ERROR and the automatic import is skipped because
                            // itemSuccessfullyProcessed stays false.
                            if (configFileSave.result)
                            {
                                // This success text is sent back only if no later record or
                                // exception overwrites it.
                                cdocFailure.message = "The sales order has been successfully imported into the Connector.";
                                cdocFailure.resultStatus = WebResultConstants.RESULT_SUCCESS;
                                MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "A new sales order has been imported into the Connector.", "Order ID: " + esdOrderSaleImportedRecord.salesOrderCode, MessageLogEvent.INFO);

                                // Only a successful local save lets the automatic import below
                                // run.
                                itemSuccessfullyProcessed = true;
                            }
                            else
                            {
                                //report an irreversible error occurred.
                                cdocFailure.message = "The sales order could not be inserted into the Connector. Please view the Connector application for the cause of this issue.";
                                cdocFailure.resultStatus = WebResultConstants.RESULT_ERROR;
                                // configFileSave.message holds the save error and goes only to the
                                // log; the caller receives the generic text set above.
                                MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "The web order could not be inserted into the connector.", configFileSave.message, MessageLogEvent.ERROR);
                            }
                        }


                        //Now try to save the imported order into the selected data source, if the adapter is set to import orders automatically.
                        if (itemSuccessfullyProcessed && adaptor != null && adaptor.getAdaptorProperty("OrdersImportAutomatically") == "Y")
                        {
                            // The automatic import runs only when the adaptor property
                            // OrdersImportAutomatically is exactly 'Y'. It pushes the stored order
                            // into the adaptor's own data source and returns a document whose
                            // status and message are used here.
                            ESDocument result = AdaptorDataImport.importOrderSaleToAdaptorDataSource(adaptorOrderSaleRecord, adaptor, ConnectorHostConfig.localDataSourceLocation);
                            // The message is kept for the email whether the import succeeded or
                            // failed. The reply to the caller is not changed by this step, so it
                            // still reports the local save result.
                            importDetailsMessage = result.message;

                            // Only RESULT_SUCCESS marks the order imported; any other status
                            // leaves imported and isLocked as they were.
                            if (result.resultStatus == WebResultConstants.RESULT_SUCCESS)
                            {
                                // imported = 'Y' also decides below whether the 'SUCCESS' or
                                // 'FAIL' email mode applies and which header the email carries.
                                adaptorOrderSaleRecord.imported = "Y";

                                // Locking applies only after a successful import and only when
                                // lockImportedOrders is exactly 'Y'.
                                if (adaptor.lockImportedOrders == "Y")
                                {
                                    adaptorOrderSaleRecord.isLocked = "Y";
                                }

                                // Persists the new imported and isLocked values. Without this
                                // update the stored order would keep the values from the first
                                // save, and only this in-memory wrapper would carry the change.
                                AdaptorRecordOrderSale.updateWebOrderToDatabase(adaptorOrderSaleRecord, ConnectorHostConfig.localDataSourceLocation);
                                
                            }
                        }


                        //Send notification emails.
                        if (adaptor != null && esdOrderSaleImportedRecord != null && adaptorOrderSaleRecord != null
                            &&
                            (sendEmails == "Y" || (sendEmails == "SUCCESS" && adaptorOrderSaleRecord.imported == "Y") || (sendEmails == "FAIL" && adaptorOrderSaleRecord.imported != "Y")))
                        {
                            //Log message arguments.
                            string logMessageHeader = "";
                            // Header and intro text depend only on the imported flag. A record
                            // whose imported flag is not 'Y' gets the FAILED wording even though
                            // it was saved locally.
                            string logMessageBodyPreText = "";

                            if (adaptorOrderSaleRecord.imported == "Y")
                            {
                                // The order code goes into the subject as plain text, while the
                                // body below HTML-encodes every record field.
                                logMessageHeader = "SUCCESS Sales Order Imported: Order ID: " + esdOrderSaleImportedRecord.salesOrderCode;
                                logMessageBodyPreText = "A sales order was successfully imported from the connector.<br/><br/>";
                            }
                            else
                            {
                                logMessageHeader = "FAILED Sales Order Import: Order ID: " + esdOrderSaleImportedRecord.salesOrderCode;
                                logMessageBodyPreText = "A sales order failed to import from the connector.<br/><br/>";
                            }


                            // Mail errors are caught right here. An unreachable server or a bad
                            // address is only logged, and neither changes the reply nor stops the
                            // remaining records.
                            try
                            {
                                // Recipients are a comma-separated list. RemoveEmptyEntries drops
                                // blank items, so a setting of "a,,b" yields two entries, and an
                                // empty setting yields none.
                                string[] sendToArray = adaptor.emailToAddress.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                                // The host comes from the adaptor's emailSMTP setting; port, SSL,
                                // credentials and timeout are set on the client before sending.
                                SmtpClient smtpClient = new SmtpClient(adaptor.emailSMTP);

                                // The first recipient goes into the constructor and the rest are
                                // added after it. An empty list throws IndexOutOfRangeException
                                // here, which the catch below logs.
                                MailMessage mailMessage = new MailMessage(adaptor.emailFromAddress, sendToArray[0]);

                                // Starts at 1 because index 0 was already used as the primary
                                // recipient.
                                for (int l = 1; l < sendToArray.Length; l++)
                                {
                                    mailMessage.To.Add(sendToArray[l]);
                                }

                                // Explicit credentials are used when either the user or the
                                // password is non-blank. With both blank the client keeps its
                                // default credential handling.
                                if (!String.IsNullOrWhiteSpace(adaptor.emailSMTPUser) || !String.IsNullOrWhiteSpace(adaptor.emailSMTPPass))
                                {
                                    NetworkCredential SMTPUserInfo = new NetworkCredential(adaptor.emailSMTPUser, adaptor.emailSMTPPass);
                                    // UseDefaultCredentials is turned off so that the
                                    // NetworkCredential built from the adaptor settings is the one
                                    // presented to the server.
                                    smtpClient.UseDefaultCredentials = false;
                                    smtpClient.Credentials = SMTPUserInfo;
                                }

                                // SSL is on only for the exact value 'Y'; 'y' or 'Yes' leave it
                                // off.
                                smtpClient.EnableSsl = (adaptor.emailSMTPEnableSSL == "Y");
                                // A blank port leaves the client's default port in place.
                                if (!String.IsNullOrWhiteSpace(adaptor.emailSMTPPort))
                                {
                                    try
                                    {
                                        // A non-numeric port such as '25a' throws FormatException
                                        // and a value such as '70000' is rejected by the Port
                                        // setter. The empty catch swallows both, so the default
                                        // port stays.
                                        smtpClient.Port = Convert.ToInt32(adaptor.emailSMTPPort);
                                    }
                                    catch { }
                                }
                                try
                                {
                                    // The setting is in seconds: '30' becomes 30000 ms. A
                                    // non-numeric value, or a negative result such as '-5' giving
                                    // -5000 that the Timeout setter rejects, falls through to the
                                    // catch below.
                                    smtpClient.Timeout = Convert.ToInt32(adaptor.emailSMTPTimeoutSeconds) * 1000;
                                }
                                catch
                                {
                                    // Fallback wait of 20000 ms, which is 20 seconds, for the
                                    // send.
                                    smtpClient.Timeout = 20000;
                                }

                                // The adaptor's subject prefix is prepended exactly as stored, so
                                // any separating space must be part of the prefix setting.
                                mailMessage.Subject = adaptor.emailSubjectPrefix + logMessageHeader;
                                // Record fields and the import details are HTML-encoded, so a code
                                // containing angle brackets shows as text instead of becoming
                                // markup. logMessageBodyPreText is fixed text from above and is
                                // inserted with its br tags intact.
                                mailMessage.Body = 
                    "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">" + 
                    "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" /><style>body{font-family: arial; font-size: 12px;}</style></head><body style=\"margin: 0;padding: 0; background-color: #ececec; font-family: arial; font-size: 12px; text-align: justify;\">"+
                    "<table align=\"center\" style=\"background-color: #ffffff;\">" +
                        "<tr><td align=\"left\" colspan=\"2\">" + logMessageBodyPreText + "</td></tr>" +
                        "<tr><td align=\"right\" style=\"width:250px\"><b>Sales Order Code:</b></td><td>" + WebUtility.HtmlEncode(esdOrderSaleImportedRecord.salesOrderCode) + "</td></tr>" +
                        "<tr><td align=\"right\"><b>Sales Order Number:</b></td><td>" + WebUtility.HtmlEncode(esdOrderSaleImportedRecord.salesOrderNumber) + "</td></tr>" +
                        "<tr><td align=\"right\"><b>Customer Account Code:</b></td><td>" + WebUtility.HtmlEncode(esdOrderSaleImportedRecord.customerAccountCode) + "</td></tr>" +
                        "<tr><td align=\"right\"><b>Connector Order Number:</b></td><td>" + WebUtility.HtmlEncode(esdOrderSaleImportedRecord.internalID) + "</td></tr>" +
                        "<tr><td align=\"right\"><b>Purchase Order Number:</b></td><td>" + WebUtility.HtmlEncode(esdOrderSaleImportedRecord.purchaseOrderNumber) + "</td></tr>" +
                        "<tr><td align=\"right\" valign=\"top\"><b>Details:</b></td><td>" + WebUtility.HtmlEncode(importDetailsMessage) + "</td></tr>" +
                    "</table>" + 
                      "</body></html>";
                                // IsBodyHtml makes mail clients render the table instead of
                                // showing the tags.
                                mailMessage.IsBodyHtml = true;
                                // Send blocks until the server accepts the message or the timeout
                                // set above expires, which holds up the remaining records of this
                                // request.
                                smtpClient.Send(mailMessage);
                                // The log line names the order by salesOrderNumber, while the
                                // subject uses salesOrderCode.
                                MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "Email notification sent out for a sales order being imported.", "Accounting Adaptor: " + adaptor.connectorKey + " Order ID: " + esdOrderSaleImportedRecord.salesOrderNumber, MessageLogEvent.DEBUG);

                            }
                            catch (Exception ex)
                            {
                                // ex.InnerException is appended through its string form, which
                                // often carries the underlying SMTP cause. With no inner
                                // exception, concatenating null adds nothing.
                                MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME,
                                            "An error occurred whilst trying to send out a order import email notification. Please check that your email settings are correct and working.",
                                            "Adaptor: " + adaptor.connectorKey + " Order ID: " + esdOrderSaleImportedRecord.salesOrderNumber + " Error Message: " + ex.Message + " " + ex.InnerException, MessageLogEvent.ERROR);
                            }
                        }
                    }


                }
                catch (FormatException formatExcep)
                {
                    // The technical detail goes only to the log; the caller gets the generic
                    // invalid-data text below, and records handled before the exception are not
                    // undone.
                    MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "Unable to import sales order.", "A data value could not be parsed due to it being in the wrong format. " + formatExcep.Message, MessageLogEvent.ERROR);
                    cdocFailure.message = "An error occurred whilst trying to import the sales order. The order contained a data value that was set incorrectly. Please inform us of this issue if it continues.";
                    cdocFailure.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                }
                catch (InvalidCastException cast)
                {
                    // Handled like FormatException, with the cast message logged.
                    MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "Unable to import web order.", "A data value could not be parsed due to it being in the wrong format. " + cast.Message, MessageLogEvent.ERROR);
                    cdocFailure.message = "An error occurred whilst trying to import the sales order. The order contained a data value that was set incorrectly. Please inform us of this issue if it continues.";
                    cdocFailure.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                }
                catch (JsonReaderException jsonRExcep)
                {
                    // JSON reader errors get their own wording that points at the data format.
                    MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "Unable to import web order.", "An error occurred whist trying to read the web order with the " + WebResultConstants.Format.JSON + " data format. " + jsonRExcep.Message, MessageLogEvent.ERROR);
                    cdocFailure.message = "An error occurred whilst trying to import the sales order. This occurred due to the order not being correctly formatted to " + WebResultConstants.Format.JSON + " data format standards. Please inform us of this issue if it continues.";
                    cdocFailure.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                }
                catch (Exception e)
                {
                    // Any other exception, including a NullReferenceException from a missing
                    // collection, is also reported to the caller as invalid data.
                    MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "Unable to import web order.", "An error occurred whist trying to read the web order with the " + WebResultConstants.Format.JSON + " data format. " + e.Message, MessageLogEvent.ERROR);
                    cdocFailure.message = "An error occurred whilst trying to import the sales order. Please view the Accounting connector application log to view details of this error. Please inform us of this issue if it continues.";
                    cdocFailure.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                }
            }
            else
            { //We didn't find the key asked for, or that login details was incorrect.
                // Authentication failed, so no record is read and the body is never parsed.
                cdocFailure.message = "The credentials to import the sales order is incorrect";
                cdocFailure.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
            }


            //Send a message to the server to notify that some orders have been imported.
            MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "UPDATE_ORDERS", "UPDATE_ORDERS", MessageLogEvent.UPDATE);


            // Assigned by one of the two branches below before it is used.
            string sStatus;

            try
            {
                // Serialized with the shared settings, so null members and default-valued members
                // are left out of the reply.
                sStatus = JsonConvert.SerializeObject(cdocFailure, getJSONSerializationSettings());
            }
            catch(Exception ex)
            {
                // Falls back to the hand-built template, with the serializer's exception message
                // embedded, so the caller still receives a JSON-shaped body.
                sStatus = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }


            //Return the state of this import request.
            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(sStatus));
            // A stream built over a byte array already starts at position 0; the reset keeps the
            // read start explicit.
            responseStream.Position = 0;

            // A raw stream response sends the bytes unchanged with the application/json content
            // type, bypassing WCF's own message serialization.
            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }



        /// <summary>
        /// Imports purchase orders along the same path as importSalesOrders, but with only
        /// purchaseOrderCode required and no payments to default. Authentication still comes from
        /// the Authorization header, and the UPDATE_ORDERS_PURCHASE notice is logged only when the
        /// body was processed without an exception.
        /// </summary>
        public Message importPurchaseOrders(string adaptorKey, string adaptorPassword)
        {
            //We must say to the context that zipping should be done (AspNetCompatibility attribute must also be set to true).
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";

            MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "Attempting to import a purchase order.", "", MessageLogEvent.DEBUG);

            // Shared reply document; with several purchase orders the last validation, save or
            // error step to write it decides what the caller sees.
            ESDocument cdocFailure = new ESDocument(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to process the imported purchase order.");
            Adaptor adaptor = null;
            ESDocumentOrderPurchase esdImportedPurchaseOrder = null;
            ESDRecordOrderPurchase esdOrderPurchaseImportedRecord = null;
            // Declared without a value and assigned on each pass before use, so the reads in the
            // import and email blocks always see the current purchase order's wrapper.
            AdaptorRecordOrderPurchase adaptorRecordOrderPurchase;
            MemoryStream responseStream = new MemoryStream();
            bool itemSuccessfullyProcessed = false;
            bool allItemsSuccessfullyProcessed = false;
            // Email mode, overwritten below from sendPurchaseOrderImportEmail once the request is
            // authenticated.
            string sendEmails = "N";

            // Import details for the email's Details row; empty until an automatic import has run
            // in this request.
            string importDetailsMessage = "";


            // On failure the reply uses the shared invalid-credentials message constant instead of
            // purchase-order wording.
            if (authenticateAdaptorIncomingRequest(out adaptor))
            { //We are going to first of all check whether the supplied key is valid, then process the request. 

                // Purchase orders use their own email setting, separate from the sales order one.
                sendEmails = adaptor.sendPurchaseOrderImportEmail;


                // An exception anywhere in parsing or the loop jumps to the catches, so the
                // UPDATE_ORDERS_PURCHASE notice at the end of this block is not logged for that
                // request.
                try
                {
                    //serialize the JSON request to the records object.
                    esdImportedPurchaseOrder = (ESDocumentOrderPurchase)(new DataContractJsonSerializer(typeof(ESDocumentOrderPurchase))).ReadObject(OperationContext.Current.RequestContext.RequestMessage.GetReaderAtBodyContents());


                    // A null dataRecords array throws NullReferenceException at Length and is
                    // answered with RESULT_ERROR_CONNECTOR_INVALID_DATA. An empty array leaves the
                    // initial processing-error reply, but the update notice is still logged.
                    for (int i = 0; i < esdImportedPurchaseOrder.dataRecords.Length; i++)
                    {
                        // Reset per record so the gates below reflect only the current purchase
                        // order.
                        itemSuccessfullyProcessed = false;
                        allItemsSuccessfullyProcessed = false;

                        esdOrderPurchaseImportedRecord = esdImportedPurchaseOrder.dataRecords[i];
                        adaptorRecordOrderPurchase = new AdaptorRecordOrderPurchase();

                        // The wrapper and the parsed record are the same object, so the defaults
                        // applied next are saved with it.
                        adaptorRecordOrderPurchase.esdOrderPurchaseRecord = esdOrderPurchaseImportedRecord;
                        // Unlike sales orders, internalID is not set here; only the numeric
                        // adaptor ID is attached to the wrapper.
                        esdOrderPurchaseImportedRecord.setDefaultValuesForNullMembers();
                        adaptorRecordOrderPurchase.connectorAdaptorID = adaptor.connectorAdaptorID;
                        // Purchase orders start unlocked and are locked only after a successful
                        // automatic import with lockImportedPurchaseOrders set to 'Y'.
                        adaptorRecordOrderPurchase.isLocked = "N";
                        

                        // Lines and surcharges are defaulted item by item; no payments list is
                        // walked for purchase orders.
                        for (int j = 0; j < esdOrderPurchaseImportedRecord.lines.Count; j++)
                        {
                            esdOrderPurchaseImportedRecord.lines[j].setDefaultValuesForNullMembers();
                        }

                        // A null surcharge entry would throw NullReferenceException here and end
                        // the request through the catches.
                        for (int j = 0; j < esdOrderPurchaseImportedRecord.surcharges.Count; j++)
                        {
                            esdOrderPurchaseImportedRecord.surcharges[j].setDefaultValuesForNullMembers();
                        }




                        //Verification stuff.
                        bool isVerified = true;
                        // purchaseOrderCode is the only mandatory field checked; blank or
                        // whitespace-only codes fail as well.
                        if (String.IsNullOrWhiteSpace(esdOrderPurchaseImportedRecord.purchaseOrderCode))
                        {
                            cdocFailure.message = "The order is missing the pruchase order code data field. This field is mandatory to import the purchase order.";
                            cdocFailure.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                            MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "Unable to import purchase order due to the purchase order code missing.", "", MessageLogEvent.ERROR);

                            // The loop goes on to the next purchase order after a rejection.
                            isVerified = false;
                        }

                        // A rejected record is nulled, which also stops its email because the
                        // email guard checks the record.
                        if (isVerified == false)
                        {
                            esdOrderPurchaseImportedRecord = null;
                        }
                        else
                        {
                            allItemsSuccessfullyProcessed = true;
                        }


                        if (esdOrderPurchaseImportedRecord != null && allItemsSuccessfullyProcessed)
                        {
                            // adaptorOrderPurchaseID is read before the save, so this log line
                            // shows the value the new wrapper holds at that point.
                            MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "Attempting to save the purchase order to the Connector.", "Connector Order ID: " + adaptorRecordOrderPurchase.adaptorOrderPurchaseID.ToString(), MessageLogEvent.DEBUG);
                            // savePurchaseOrderToDatabase reports success in result and an error
                            // text in message, which is logged below on failure.
                            var configFileSave = AdaptorRecordOrderPurchase.savePurchaseOrderToDatabase(adaptorRecordOrderPurchase, ConnectorHostConfig.localDataSourceLocation);
                            if (configFileSave.result)
                            {
                                cdocFailure.message = "The purchase order has been successfully imported into the Connector.";
                                cdocFailure.resultStatus = WebResultConstants.RESULT_SUCCESS;
                                // The ID is read again after the save, so it shows whatever value
                                // the save left on the wrapper.
                                MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "A new purchase order has been imported into the Connector.", "Connector Order ID: " + adaptorRecordOrderPurchase.adaptorOrderPurchaseID.ToString(), MessageLogEvent.INFO);

                                // Only after a successful local save can the automatic import run.
                                itemSuccessfullyProcessed = true;
                            }
                            else
                            {
                                //report an irreversible error occurred.
                                cdocFailure.message = "The purchase order could not be inserted into the Connector. Please view the Connector application for the cause of this issue.";
                                // RESULT_ERROR here differs from the invalid-data status used for
                                // validation failures, so the caller can tell a storage problem
                                // from bad input.
                                cdocFailure.resultStatus = WebResultConstants.RESULT_ERROR;
                                MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "The purchase order could not be inserted into the connector.", configFileSave.message, MessageLogEvent.ERROR);
                            }
                        }


                        //Now try to save the imported order into the selected data source, if the adapter is set to import orders automatically.
                        if (itemSuccessfullyProcessed && adaptor != null && adaptor.purchaseOrdersImportAutomatically == "Y")
                        {
                            // Runs only when purchaseOrdersImportAutomatically is exactly 'Y'. The
                            // status of the returned document decides whether the order is marked
                            // imported.
                            ESDocument adaptorDataSaveResult = AdaptorDataImport.importOrderPurchaseToAdaptorDataSource(adaptorRecordOrderPurchase, adaptor, ConnectorHostConfig.localDataSourceLocation);
                            // Kept for the email's Details row whatever the outcome; the reply to
                            // the caller is not changed by this step.
                            importDetailsMessage = adaptorDataSaveResult.message;

                            if(adaptorDataSaveResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                            {
                                // imported = 'Y' selects the SUCCESS subject and satisfies the
                                // 'SUCCESS' email mode below.
                                adaptorRecordOrderPurchase.imported = "Y";

                                // Locking follows the purchase-order lock setting, not the
                                // sales-order one.
                                if(adaptor.lockImportedPurchaseOrders == "Y")
                                {
                                    adaptorRecordOrderPurchase.isLocked = "Y";
                                }

                                // Writes the new imported and isLocked flags back; without it the
                                // stored order would keep the flags from the first save.
                                AdaptorRecordOrderPurchase.updateOrderPurchaseToDatabase(adaptorRecordOrderPurchase, ConnectorHostConfig.localDataSourceLocation);
                            }
                        }



                        //Send notification emails
                        if (adaptor != null && esdOrderPurchaseImportedRecord != null &&
                            (sendEmails == "Y" || (sendEmails == "SUCCESS" && adaptorRecordOrderPurchase.imported == "Y") || (sendEmails == "FAIL" && adaptorRecordOrderPurchase.imported != "Y")))
                        {
                            //Log message arguments.
                            string logMessageHeader = "";
                            // Subject and intro depend only on imported, so a purchase order whose
                            // imported flag is not 'Y' gets the FAILED wording.
                            string logMessageBodyPreText = "";

                            if (adaptorRecordOrderPurchase.imported == "Y")
                            {
                                // The connector ID is used in the subject, whereas sales orders
                                // use the order code.
                                logMessageHeader = "SUCCESS Purchase Order Imported: Connector Order ID: " + adaptorRecordOrderPurchase.adaptorOrderPurchaseID.ToString();
                                logMessageBodyPreText = "A purchase order was successfully imported into the connector.<br/><br/>";
                            }
                            else
                            {
                                logMessageHeader = "FAILED Purchase Order Import: Order ID: " + adaptorRecordOrderPurchase.adaptorOrderPurchaseID.ToString();
                                logMessageBodyPreText = "A purchase order failed to import into the connector.<br/><br/>";
                            }


                            // Any mail failure is logged below and the loop continues with the
                            // next purchase order; the reply is unaffected.
                            try
                            {
                                // Comma-separated recipients with blank entries dropped; "a,,b"
                                // gives two entries, and an empty setting gives none, which fails
                                // at the index below.
                                string[] sendToArray = adaptor.emailToAddress.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                                SmtpClient smtpClient = new SmtpClient(adaptor.emailSMTP);

                                // The constructor needs one recipient, so index 0 is taken here; a
                                // missing first entry throws IndexOutOfRangeException into the
                                // catch.
                                MailMessage mailMessage = new MailMessage(adaptor.emailFromAddress, sendToArray[0]);

                                for (int l = 1; l < sendToArray.Length; l++)
                                {
                                    mailMessage.To.Add(sendToArray[l]);
                                }

                                // Credentials are attached when either field is non-blank, so a
                                // user name with a blank password is still sent.
                                if (!String.IsNullOrWhiteSpace(adaptor.emailSMTPUser) || !String.IsNullOrWhiteSpace(adaptor.emailSMTPPass))
                                {
                                    NetworkCredential SMTPUserInfo = new NetworkCredential(adaptor.emailSMTPUser, adaptor.emailSMTPPass);
                                    smtpClient.UseDefaultCredentials = false;
                                    smtpClient.Credentials = SMTPUserInfo;
                                }

                                // Only the exact value 'Y' enables SSL.
                                smtpClient.EnableSsl = (adaptor.emailSMTPEnableSSL == "Y");
                                if (!String.IsNullOrWhiteSpace(adaptor.emailSMTPPort))
                                {
                                    try
                                    {
                                        // A port that is not a valid number, or lies outside the
                                        // range the Port setter accepts, is ignored and the
                                        // default port stays.
                                        smtpClient.Port = Convert.ToInt32(adaptor.emailSMTPPort);
                                    }
                                    catch { }
                                }
                                try
                                {
                                    // Seconds to milliseconds: '45' gives 45000. Text that is not
                                    // a number falls back to the 20-second value in the catch.
                                    smtpClient.Timeout = Convert.ToInt32(adaptor.emailSMTPTimeoutSeconds) * 1000;
                                }
                                catch
                                {
                                    smtpClient.Timeout = 20000;
                                }

                                // The prefix is concatenated directly, so any separator must be
                                // part of the setting.
                                mailMessage.Subject = adaptor.emailSubjectPrefix + logMessageHeader;
                                // purchaseOrderCode, purchaseOrderNumber, supplierAccountCode and
                                // the import details are HTML-encoded. The connector ID is a
                                // number turned into text and is inserted as is.
                                mailMessage.Body =
                    "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">" +
                    "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" /><style>body{font-family: arial; font-size: 12px;}</style></head><body style=\"margin: 0;padding: 0; background-color: #ececec; font-family: arial; font-size: 12px; text-align: justify;\">" +
                    "<table align=\"center\" style=\"background-color: #ffffff;\">" +
                        "<tr><td align=\"left\" colspan=\"2\">" + logMessageBodyPreText + "</td></tr>" +
                        "<tr><td align=\"right\" style=\"width:250px\"><b>Purchsae Order Code:</b></td><td>" + WebUtility.HtmlEncode(esdOrderPurchaseImportedRecord.purchaseOrderCode) + "</td></tr>" +
                        "<tr><td align=\"right\"><b>Purchsae Order Number:</b></td><td>" + WebUtility.HtmlEncode(esdOrderPurchaseImportedRecord.purchaseOrderNumber) + "</td></tr>" +
                        "<tr><td align=\"right\"><b>Supplier Account Code:</b></td><td>" + WebUtility.HtmlEncode(esdOrderPurchaseImportedRecord.supplierAccountCode) + "</td></tr>" +
                        "<tr><td align=\"right\"><b>Connector Order ID:</b></td><td>" + adaptorRecordOrderPurchase.adaptorOrderPurchaseID.ToString() + "</td></tr>" +
                        "<tr><td align=\"right\" valign=\"top\"><b>Details:</b></td><td>" + WebUtility.HtmlEncode(importDetailsMessage) + "</td></tr>" +
                    "</table>" +
                      "</body></html>";
                                mailMessage.IsBodyHtml = true;
                                // Synchronous send; a slow server delays the next purchase order
                                // until the timeout above expires.
                                smtpClient.Send(mailMessage);
                                MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "Email notification sent out for a purchase order being imported.", "Adaptor: " + adaptor.connectorKey + " Connector Order ID: " + adaptorRecordOrderPurchase.adaptorOrderPurchaseID.ToString(), MessageLogEvent.DEBUG);

                            }
                            catch (Exception ex)
                            {
                                // The inner exception's text is appended, or nothing when there is
                                // none.
                                MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME,
                                            "An error occurred whilst trying to send out a purchase order import email notification. Please check that your email settings are correct and working.",
                                            "Adaptor: " + adaptor.connectorKey + " Connector Order ID: " + adaptorRecordOrderPurchase.adaptorOrderPurchaseID.ToString() + " Error Message: " + ex.Message + " " + ex.InnerException, MessageLogEvent.ERROR);
                            }
                        }
                    }


                    //Send a message to the server to notify that some orders have been imported.
                    MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "UPDATE_ORDERS_PURCHASE", "UPDATE_ORDERS_PURCHASE", MessageLogEvent.UPDATE);
                }
                catch (FormatException formatExcep)
                {
                    // Parse errors end the batch here; purchase orders saved earlier in the loop
                    // are not undone by this handler.
                    MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "Unable to import purchase order.", "A data value could not be parsed due to it being in the wrong format. " + formatExcep.Message, MessageLogEvent.ERROR);
                    cdocFailure.message = "An error occurred whilst trying to import the purchase order. The order contained a data value that was set incorrectly. Please inform us of this issue if it continues.";
                    cdocFailure.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                }
                catch (InvalidCastException cast)
                {
                    // Cast errors are treated the same as format errors.
                    MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "Unable to import purchase order.", "A data value could not be parsed due to it being in the wrong format. " + cast.Message, MessageLogEvent.ERROR);
                    cdocFailure.message = "An error occurred whilst trying to import the purchase order. The order contained a data value that was set incorrectly. Please inform us of this issue if it continues.";
                    cdocFailure.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                }
                catch (JsonReaderException jsonRExcep)
                {
                    // JSON reader errors get wording that points at the data format.
                    MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "Unable to import purchase order.", "An error occurred whist trying to read the purchase order with the " + WebResultConstants.Format.JSON + " data format. " + jsonRExcep.Message, MessageLogEvent.ERROR);
                    cdocFailure.message = "An error occurred whilst trying to import the purchase order. This occurred due to the order not being correctly formatted to " + WebResultConstants.Format.JSON + " data format standards. Please inform us of this issue if it continues.";
                    cdocFailure.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                }
                catch (Exception e)
                {
                    // All remaining exception types, such as a NullReferenceException from a
                    // missing list, are also reported as invalid data.
                    MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "Unable to import purchase order.", "An error occurred whist trying to read the purchase order with the " + WebResultConstants.Format.JSON + " data format. " + e.Message, MessageLogEvent.ERROR);
                    cdocFailure.message = "An error occurred whilst trying to import the purchase order. Please view the Connector application log to view details of this error. Please inform us of this issue if it continues.";
                    cdocFailure.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                }
            }
            else
            { //We didn't find the key asked for, or that login details was incorrect.
                // Uses the shared credentials message constant, while importSalesOrders has its
                // own wording.
                cdocFailure.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                cdocFailure.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
            }



            string sStatus;

            try
            {
                // Null and default-valued members are dropped from the reply by the shared
                // settings.
                sStatus = JsonConvert.SerializeObject(cdocFailure, getJSONSerializationSettings());
            }
            catch (Exception ex)
            {
                // Fallback reply built from the template, with the serializer's exception message
                // embedded.
                sStatus = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            
            //Return the state of this import request.
            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(sStatus));
            // Rewinds to the first byte before WCF reads the stream.
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }



        /// <summary>
        /// Imports customer account payments. It differs from the order imports in requiring only
        /// paymentID, in mapping the eCommerce system code to a numeric index, and in logging
        /// UPDATE_CUSTOMER_ACCOUNT_PAYMENTS once for each payment record reached in the loop.
        /// </summary>
        public Message importCustomerAccountPayment()
        {
            //We must say to the context that zipping should be done (AspNetCompatibility attribute must also be set to true).
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";

            MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "Attempting to import a customer account payment.", "", MessageLogEvent.DEBUG);

            // Reply document shared by all payments in the request; the last step to write it
            // decides the reply.
            ESDocument cdocFailure = new ESDocument(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to process the imported customer account payment.");
            Adaptor adaptor = null;
            // Set back to null when a payment fails validation, which turns off its save, import
            // and email.
            ESDRecordCustomerAccountPayment esdCustomerAccountPaymentImportedRecord = null;
            ESDocumentCustomerAccountPayment esdImportedCustomerAccountPayment = null;
            bool itemSuccessfullyProcessed = false;
            bool allItemsSuccessfullyProcessed = false;
            // Filled from sendCustomerAccountPaymentEmail after authentication; 'Y', 'SUCCESS' and
            // 'FAIL' are the values tested below.
            string sendEmails = "N";

            // Holds the automatic import's message for the email; empty until an import has run in
            // this request.
            string importDetailsMessage = "";
            MemoryStream responseStream = new MemoryStream();


            // A true result guarantees a non-null adaptor for the code inside this branch.
            if (authenticateAdaptorIncomingRequest(out adaptor))
            { //We are going to first of all check whether the supplied key is valid, then process the request. 

                sendEmails = adaptor.sendCustomerAccountPaymentEmail;


                // Exceptions leave the loop at once; payments handled before that point keep their
                // saved state.
                try
                {
                    //serialize the JSON request to the records object.
                    esdImportedCustomerAccountPayment = (ESDocumentCustomerAccountPayment)(new DataContractJsonSerializer(typeof(ESDocumentCustomerAccountPayment))).ReadObject(OperationContext.Current.RequestContext.RequestMessage.GetReaderAtBodyContents());


                    // A null dataRecords throws here and is reported as invalid data. With no
                    // records, neither a save nor any UPDATE notice happens and the initial
                    // processing error is returned.
                    for (int i = 0; i < esdImportedCustomerAccountPayment.dataRecords.Length; i++)
                    {
                        esdCustomerAccountPaymentImportedRecord = esdImportedCustomerAccountPayment.dataRecords[i];
                        // A new wrapper per payment, declared inside the loop, so nothing carries
                        // over between payments.
                        AdaptorRecordCustomerAccountPayment adaptorCustomerAccountPaymentRecord = new AdaptorRecordCustomerAccountPayment();
                        // Defaults are applied before paymentID and eCommerceSystemID are read
                        // below.
                        esdCustomerAccountPaymentImportedRecord.setDefaultValuesForNullMembers();

                        // The wrapper references the parsed record, so the defaults just applied
                        // travel with it.
                        adaptorCustomerAccountPaymentRecord.esdPaymentRecord = esdCustomerAccountPaymentImportedRecord;
                        // Links the stored payment to the adaptor that received it.
                        adaptorCustomerAccountPaymentRecord.connectorAdaptorID = adaptor.connectorAdaptorID;


                        // Reset per payment; only a passed validation and a successful save set
                        // them again.
                        itemSuccessfullyProcessed = false;
                        allItemsSuccessfullyProcessed = false;

                        //Verification stuff.
                        bool isVerified = true;

                        // paymentID is the only mandatory field; null, empty and whitespace-only
                        // values all fail.
                        if (String.IsNullOrWhiteSpace(esdCustomerAccountPaymentImportedRecord.paymentID))
                        {
                            cdocFailure.message = "The customer account payment is missing the paymentID data field. This field is mandatory to import the customer account payment.";
                            cdocFailure.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                            MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "Unable to import customer account payment due to the payment ID missing.", "", MessageLogEvent.ERROR);

                            // Validation failure is recorded, but the system mapping below still
                            // runs before the record is nulled.
                            isVerified = false;
                        }


                        // Convert the eCommerce System string to the matching enum value
                        int systemId = 0;
                        // Linear search of ECOMMERCE_SYSTEM_CODES for the record's
                        // eCommerceSystemID; the position of the match becomes the stored system
                        // ID.
                        for(int j = 0; j < EcommerceSystem.ECOMMERCE_SYSTEM_CODES.Length; j++)
                        {
                            // The comparison is exact, case-sensitive string equality, so a code
                            // differing only in letter case does not match.
                            if(esdCustomerAccountPaymentImportedRecord.eCommerceSystemID == EcommerceSystem.ECOMMERCE_SYSTEM_CODES[j])
                            {
                                // Example: a code equal to the third entry gives systemId 2. break
                                // keeps the first position if the same code appears twice in the
                                // table.
                                systemId = j;
                                break;
                            }
                        }

                        // No match leaves systemId at 0, the same value a match on the first entry
                        // gives, so the two cases cannot be told apart afterwards.
                        adaptorCustomerAccountPaymentRecord.eCommerceSystemID = systemId;


                        if (isVerified == false)
                        {
                            // Nulling marks the payment as rejected for every step that follows,
                            // including the email.
                            esdCustomerAccountPaymentImportedRecord = null;
                        }
                        else
                        {
                            allItemsSuccessfullyProcessed = true;
                        }


                        if (esdCustomerAccountPaymentImportedRecord != null && allItemsSuccessfullyProcessed)
                        {
                            // The payment ID is logged so a failed save can be traced to the
                            // incoming payment.
                            MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "Attempting to save the customer account payment to the connector.", "Payment ID: " + esdCustomerAccountPaymentImportedRecord.paymentID, MessageLogEvent.DEBUG);
                            // Stores the wrapper, including the mapped system index and adaptor
                            // ID, in the local data source.
                            var configFileSave = AdaptorRecordCustomerAccountPayment.saveESDRCustomerAccountPaymentToDatabase(adaptorCustomerAccountPaymentRecord, ConnectorHostConfig.localDataSourceLocation);

                            // A false result keeps itemSuccessfullyProcessed false, so no
                            // automatic import follows.
                            if (configFileSave.result)
                            {
                                cdocFailure.message = "The customer account payment has been successfully imported into the Connector.";
                                cdocFailure.resultStatus = WebResultConstants.RESULT_SUCCESS;
                                MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "A new customer account payment has been imported into the Connector.", "Payment ID: " + esdCustomerAccountPaymentImportedRecord.paymentID, MessageLogEvent.INFO);

                                // Enables the automatic import step below for this payment.
                                itemSuccessfullyProcessed = true;
                            }
                            else
                            {
                                //report an irreversible error occurred.
                                cdocFailure.message = "The customer account payment could not be inserted into the Connector. Please view the Connector application for the cause of this issue.";
                                cdocFailure.resultStatus = WebResultConstants.RESULT_ERROR;
                                // The data-source error text goes to the log only.
                                MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "The customer account payment could not be inserted into the connector.", configFileSave.message, MessageLogEvent.ERROR);
                            }
                        }
                             

                        //Now try to save the imported payment into the selected data source, if the adapter is set to import payments automatically.
                        if (itemSuccessfullyProcessed && adaptor != null && adaptor.customerAccountPaymentsImportAutomatically == "Y")
                        {
                            // Runs only when customerAccountPaymentsImportAutomatically is 'Y';
                            // the status of the returned document decides the imported flag.
                            ESDocument saveResult = AdaptorDataImport.importCustomerAccountPaymentToAdaptorDataSource(adaptorCustomerAccountPaymentRecord, adaptor, ConnectorHostConfig.localDataSourceLocation);
                            // Kept for the email regardless of outcome; the reply stays as the
                            // save step left it.
                            importDetailsMessage = saveResult.message;

                            if (saveResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
                            {
                                // Marks the payment imported, which selects the SUCCESS wording
                                // and satisfies the 'SUCCESS' email mode.
                                adaptorCustomerAccountPaymentRecord.imported = "Y";

                                // Locking is driven by lockImportedCustomerAccountPayments and
                                // happens only after a successful import.
                                if (adaptor.lockImportedCustomerAccountPayments == "Y")
                                {
                                    adaptorCustomerAccountPaymentRecord.isLocked = "Y";
                                }

                                // Saves the changed imported and isLocked values back; otherwise
                                // they would exist only on this in-memory wrapper.
                                AdaptorRecordCustomerAccountPayment.updateESDRCustomerAccountPaymentToDatabase(adaptorCustomerAccountPaymentRecord, ConnectorHostConfig.localDataSourceLocation);
                            }
                        }



                        //Send notification emails.
                        if (adaptor != null && esdCustomerAccountPaymentImportedRecord != null &&
                            (sendEmails == "Y" || (sendEmails == "SUCCESS" && adaptorCustomerAccountPaymentRecord.imported == "Y") || (sendEmails == "FAIL" && adaptorCustomerAccountPaymentRecord.imported != "Y")))
                        {
                            //Log message arguments.
                            string logMessageHeader = "";
                            // Header and intro depend on imported only; the subject names the
                            // payment by paymentCode while the log lines use paymentID.
                            string logMessageBodyPreText = "";

                            if (adaptorCustomerAccountPaymentRecord.imported == "Y")
                            {
                                logMessageHeader = "SUCCESS Customer Account Payment Imported: Payment Code: " + esdCustomerAccountPaymentImportedRecord.paymentCode;
                                logMessageBodyPreText = "A customer account payment was successfully imported from the connector.<br/><br/>";
                            }
                            else
                            {
                                logMessageHeader = "FAILED Customer Account Payment Import: Payment Code: " + esdCustomerAccountPaymentImportedRecord.paymentCode;
                                logMessageBodyPreText = "A customer account payment failed to import from the connector.<br/><br/>";
                            }


                            // Mail problems are logged in the catch below and neither change the
                            // reply nor stop the loop.
                            try
                            {
                                // Comma-separated recipients with blanks removed; an empty list
                                // makes index 0 fail and the error is logged.
                                string[] sendToArray = adaptor.emailToAddress.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                                SmtpClient smtpClient = new SmtpClient(adaptor.emailSMTP);

                                MailMessage mailMessage = new MailMessage(adaptor.emailFromAddress, sendToArray[0]);

                                for (int l = 1; l < sendToArray.Length; l++)
                                {
                                    mailMessage.To.Add(sendToArray[l]);
                                }

                                // Explicit credentials are used when either the user or the
                                // password is non-blank.
                                if (!String.IsNullOrWhiteSpace(adaptor.emailSMTPUser) || !String.IsNullOrWhiteSpace(adaptor.emailSMTPPass))
                                {
                                    NetworkCredential SMTPUserInfo = new NetworkCredential(adaptor.emailSMTPUser, adaptor.emailSMTPPass);
                                    smtpClient.UseDefaultCredentials = false;
                                    smtpClient.Credentials = SMTPUserInfo;
                                }

                                // SSL is turned on only by 'Y'.
                                smtpClient.EnableSsl = (adaptor.emailSMTPEnableSSL == "Y");
                                if (!String.IsNullOrWhiteSpace(adaptor.emailSMTPPort))
                                {
                                    try
                                    {
                                        // An unparsable or out-of-range port is ignored and the
                                        // client keeps its default.
                                        smtpClient.Port = Convert.ToInt32(adaptor.emailSMTPPort);
                                    }
                                    catch { }
                                }
                                try
                                {
                                    // Seconds times 1000: '10' becomes 10000 ms, and a value that
                                    // cannot be converted or is rejected falls back to 20000.
                                    smtpClient.Timeout = Convert.ToInt32(adaptor.emailSMTPTimeoutSeconds) * 1000;
                                }
                                catch
                                {
                                    smtpClient.Timeout = 20000;
                                }

                                mailMessage.Subject = adaptor.emailSubjectPrefix + logMessageHeader;
                                // Text fields are HTML-encoded; the connector payment ID is a
                                // number and goes in as its ToString output.
                                mailMessage.Body =
                    "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">" +
                    "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" /><style>body{font-family: arial; font-size: 12px;}</style></head><body style=\"margin: 0;padding: 0; background-color: #ececec; font-family: arial; font-size: 12px; text-align: justify;\">" +
                    "<table align=\"center\" style=\"background-color: #ffffff;\">" +
                        "<tr><td align=\"left\" colspan=\"2\">" + logMessageBodyPreText + "</td></tr>" +
                        "<tr><td align=\"right\" style=\"width:250px\"><b>Payment Code:</b></td><td>" + WebUtility.HtmlEncode(esdCustomerAccountPaymentImportedRecord.paymentCode) + "</td></tr>" +
                        "<tr><td align=\"right\"><b>Payment ID:</b></td><td>" + WebUtility.HtmlEncode(esdCustomerAccountPaymentImportedRecord.paymentID) + "</td></tr>" +
                        "<tr><td align=\"right\"><b>Customer Account ID:</b></td><td>" + WebUtility.HtmlEncode(esdCustomerAccountPaymentImportedRecord.keyCustomerAccountID) + "</td></tr>" +
                        "<tr><td align=\"right\"><b>Connector Payment ID:</b></td><td>" + adaptorCustomerAccountPaymentRecord.esdRecordCustomerAccountPaymentID.ToString() + "</td></tr>" +
                        "<tr><td align=\"right\" valign=\"top\"><b>Details:</b></td><td>" + WebUtility.HtmlEncode(importDetailsMessage) + "</td></tr>" +
                    "</table>" +
                      "</body></html>";
                                mailMessage.IsBodyHtml = true;
                                // Blocks until the message is sent or the timeout expires.
                                smtpClient.Send(mailMessage);
                                MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "Email notification sent out for a customer account payment being imported.", "Adaptor: " + adaptor.connectorKey + " Payment ID: " + esdCustomerAccountPaymentImportedRecord.paymentID, MessageLogEvent.DEBUG);

                            }
                            catch (Exception ex)
                            {
                                // The inner exception is appended when there is one, which often
                                // holds the SMTP server's reason.
                                MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME,
                                            "An error occurred whilst trying to send out an customer account payment import email notification. Please check that your email settings are correct and working.",
                                            "Adaptor: " + adaptor.connectorKey + " Payment ID: " + esdCustomerAccountPaymentImportedRecord.paymentID + " Error Message: " + ex.Message + " " + ex.InnerException, MessageLogEvent.ERROR);
                            }
                        }


                        //Send a message to the server to notify that some customer account payments have been imported.
                        MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "UPDATE_CUSTOMER_ACCOUNT_PAYMENTS", "UPDATE_CUSTOMER_ACCOUNT_PAYMENTS", MessageLogEvent.UPDATE);
                    }

                }
                catch (FormatException formatExcep)
                {
                    // Any FormatException raised while parsing, saving or importing ends here, and
                    // the rest of the batch is skipped.
                    MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "Unable to import customer account payment.", "A data value could not be parsed due to it being in the wrong format. " + formatExcep.Message, MessageLogEvent.ERROR);
                    cdocFailure.message = "An error occurred whilst trying to import the customer account payment. The payment contained a data value that was set incorrectly. Please inform us of this issue if it continues.";
                    cdocFailure.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                }
                catch (InvalidCastException cast)
                {
                    // Cast errors share the format-error wording.
                    MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "Unable to import customer account payment.", "A data value could not be parsed due to it being in the wrong format. " + cast.Message, MessageLogEvent.ERROR);
                    cdocFailure.message = "An error occurred whilst trying to import the customer account payment. The payment contained a data value that was set incorrectly. Please inform us of this issue if it continues.";
                    cdocFailure.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                }
                catch (JsonReaderException jsonRExcep)
                {
                    // JSON reader errors point the caller at the data format.
                    MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "Unable to import customer account payment.", "An error occurred whist trying to read the payment with the " + WebResultConstants.Format.JSON + " data format. " + jsonRExcep.Message, MessageLogEvent.ERROR);
                    cdocFailure.message = "An error occurred whilst trying to import the customer account payment. This occurred due to the payment not being correctly formatted to " + WebResultConstants.Format.JSON + " data format standards. Please inform us of this issue if it continues.";
                    cdocFailure.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                }
                catch (Exception e)
                {
                    // Everything else is reported as invalid data with a pointer to the connector
                    // log.
                    MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "Unable to import customer account payment.", "An error occurred whist trying to read the payment with the " + WebResultConstants.Format.JSON + " data format. " + e.Message, MessageLogEvent.ERROR);
                    cdocFailure.message = "An error occurred whilst trying to import the customer account payment. Please view the connector application log to view details of this error. Please inform us of this issue if it continues.";
                    cdocFailure.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                }
            }
            else
            { //We didn't find the key asked for, or that login details was incorrect.
                cdocFailure.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                cdocFailure.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
            }


            string sStatus;

            try
            {
                // Same serializer settings as the other endpoints: null and default-valued members
                // are omitted.
                sStatus = JsonConvert.SerializeObject(cdocFailure, getJSONSerializationSettings());
            }
            catch (Exception ex)
            {
                // The template reply carries the serialization exception's message.
                sStatus = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }


            //Return the state of this import request.
            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(sStatus));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }



        /// <summary>
        /// Imports supplier invoices along the same path as sales orders: defaulting, two mandatory
        /// codes, local save, optional automatic import, optional email and a single JSON reply.
        /// </summary>
        public Message importSupplierAccountInvoices()
        {
            //We must say to the context that zipping should be done.
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";

            MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "Attempting to import a supplier invoice.", "", MessageLogEvent.DEBUG);

            // One reply document for the whole request; its final state reflects the last step
            // that wrote it.
            ESDocument cdocFailure = new ESDocument(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to process the imported supplier invoice.");
            MemoryStream responseStream = new MemoryStream();
            Adaptor adaptor = null;
            ESDocumentSupplierInvoice esdImportedSupplierInvoice = null;
            ESDRecordSupplierInvoice esdSupplierInvoiceImportedRecord = null;
            // Assigned a fresh wrapper on every pass, so the imported and isLocked flags start
            // over for each invoice.
            AdaptorRecordSupplierInvoice adaptorSupplierInvoiceRecord;
            bool itemSuccessfullyProcessed = false;
            bool allItemsSuccessfullyProcessed = false;
            // Overwritten from sendSupplierInvoiceImportEmail once the request is authenticated.
            string sendEmails = "N";

            // Details for the email; empty until an automatic import has run in this request.
            string importDetailsMessage = "";


            if (authenticateAdaptorIncomingRequest(out adaptor))
            { //We are going to first of all check whether the supplied key is valid, then process the request. 

                // Supplier invoices have their own email setting.
                sendEmails = adaptor.sendSupplierInvoiceImportEmail;


                // A parse or processing exception stops the loop and is mapped to an invalid-data
                // reply by the catches; the UPDATE_SUPPLIER_INVOICES notice after this block is
                // logged either way.
                try
                {
                    //serialize the JSON request to the supplier invoice document object.
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ESDocumentSupplierInvoice));
                    // The body arrives as an XML reader over the parsed JSON, which
                    // DataContractJsonSerializer turns into the invoice document.
                    esdImportedSupplierInvoice = (ESDocumentSupplierInvoice)serializer.ReadObject(OperationContext.Current.RequestContext.RequestMessage.GetReaderAtBodyContents());

                    // A null array throws at Length; an empty array leaves the initial
                    // processing-error reply.
                    for (int i = 0; i < esdImportedSupplierInvoice.dataRecords.Length; i++)
                    {
                        itemSuccessfullyProcessed = false;
                        allItemsSuccessfullyProcessed = false;

                        esdSupplierInvoiceImportedRecord = esdImportedSupplierInvoice.dataRecords[i];
                        adaptorSupplierInvoiceRecord = new AdaptorRecordSupplierInvoice();

                        // The wrapper shares the parsed record, so the changes below reach the
                        // saved data.
                        adaptorSupplierInvoiceRecord.esdSupplierInvoiceRecord = esdSupplierInvoiceImportedRecord;
                        // Lines, surcharges and payments are read right after this call; any of
                        // them still null throws into the general catch.
                        esdSupplierInvoiceImportedRecord.setDefaultValuesForNullMembers();

                        // internalID is replaced by the adaptor ID as text, so adaptor 12 gives
                        // "12"; the email shows it as the Connector Supplier Invoice Number.
                        esdSupplierInvoiceImportedRecord.internalID = adaptor.connectorAdaptorID.ToString();
                        adaptorSupplierInvoiceRecord.connectorAdaptorID = adaptor.connectorAdaptorID;

                        // Invoices start unlocked and are locked only after a successful automatic
                        // import with the lock setting on.
                        adaptorSupplierInvoiceRecord.isLocked = "N";


                        // Each line is defaulted in turn; an empty list skips the loop.
                        for (int j = 0; j < esdSupplierInvoiceImportedRecord.lines.Count; j++)
                        {
                            esdSupplierInvoiceImportedRecord.lines[j].setDefaultValuesForNullMembers();
                        }

                        // Surcharges are defaulted the same way.
                        for (int j = 0; j < esdSupplierInvoiceImportedRecord.surcharges.Count; j++)
                        {
                            esdSupplierInvoiceImportedRecord.surcharges[j].setDefaultValuesForNullMembers();
                        }


                        // Invoice payments are defaulted like order payments.
                        for (int j = 0; j < esdSupplierInvoiceImportedRecord.payments.Count; j++)
                        {
                            esdSupplierInvoiceImportedRecord.payments[j].setDefaultValuesForNullMembers();
                        }



                        //Verification stuff.
                        bool isVerified = true;
                        // A blank or missing supplierInvoiceCode rejects the invoice.
                        if (String.IsNullOrWhiteSpace(esdSupplierInvoiceImportedRecord.supplierInvoiceCode))
                        {
                            cdocFailure.message = "The supplier invoice is missing the supplier invoice code data field. This field is mandatory to import the supplier invoice.";
                            cdocFailure.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                            MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "Unable to import supplier invoice due to the supplier invoice code missing.", "", MessageLogEvent.ERROR);

                            isVerified = false;
                        }

                        // supplierAccountCode is checked even when the invoice code already
                        // failed, so with both missing the caller sees only this second message.
                        if (String.IsNullOrWhiteSpace(esdSupplierInvoiceImportedRecord.supplierAccountCode))
                        {
                            cdocFailure.message = "The supplier invoice is missing the supplier account code data field. This field is mandatory to import the supplier invoice.";
                            cdocFailure.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                            MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "Unable to import supplier invoice due to the customer account code missing.", "", MessageLogEvent.ERROR);

                            isVerified = false;
                        }


                        // Nulling turns off the save, import and email steps for this invoice.
                        if (isVerified == false)
                        {
                            esdSupplierInvoiceImportedRecord = null;
                        }
                        else
                        {
                            allItemsSuccessfullyProcessed = true;
                        }


                        if (esdSupplierInvoiceImportedRecord != null && allItemsSuccessfullyProcessed)
                        {

                            // The invoice code identifies the record in the log before it is
                            // saved.
                            MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "Attempting to save the supplier invoice to the Connector.", "Supplier Invoice Code: " + esdSupplierInvoiceImportedRecord.supplierInvoiceCode, MessageLogEvent.DEBUG);
                            // Writes the invoice wrapper to the local data source and returns a
                            // result flag plus message.
                            var configFileSave = AdaptorRecordSupplierInvoice.saveSupplierInvoiceToDatabase(adaptorSupplierInvoiceRecord, ConnectorHostConfig.localDataSourceLocation);
                            if (configFileSave.result)
                            {
                                cdocFailure.message = "The supplier invoice has been successfully imported into the Connector.";
                                // Success is reported unless a later invoice or an exception
                                // overwrites it.
                                cdocFailure.resultStatus = WebResultConstants.RESULT_SUCCESS;
                                MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "A new supplier invoice has been imported into the Connector.", "Supplier Invoice Code: " + esdSupplierInvoiceImportedRecord.supplierInvoiceCode, MessageLogEvent.INFO);

                                // Opens the automatic import step for this invoice.
                                itemSuccessfullyProcessed = true;

                            }
                            else
                            {
                                //report an irreversible error occurred.
                                cdocFailure.message = "The supplier invoice could not be inserted into the Connector. Please view the Connector application for the cause of this issue.";
                                cdocFailure.resultStatus = WebResultConstants.RESULT_ERROR;
                                // Storage error details go to the log; the caller gets the generic
                                // message.
                                MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "The supplier invoice could not be inserted into the connector.", configFileSave.message, MessageLogEvent.ERROR);
                            }
                        }


                        //Now try to save the imported supplier invoice into the selected data source, if the adapter is set to import supplier invoices automatically.
                        if (itemSuccessfullyProcessed && adaptor != null && adaptor.supplierInvoicesImportAutomatically == "Y")
                        {
                            // Runs when supplierInvoicesImportAutomatically is 'Y' and pushes the
                            // saved invoice into the adaptor's data source.
                            ESDocument result = AdaptorDataImport.importSupplierInvoiceToAdaptorDataSource(adaptorSupplierInvoiceRecord, adaptor, ConnectorHostConfig.localDataSourceLocation);
                            // The import message goes into the email only; the reply keeps the
                            // save step's status.
                            importDetailsMessage = result.message;

                            if (result.resultStatus == WebResultConstants.RESULT_SUCCESS)
                            {
                                adaptorSupplierInvoiceRecord.imported = "Y";

                                // Locked only after success and only with
                                // lockImportedSupplierInvoices set to 'Y'.
                                if (adaptor.lockImportedSupplierInvoices == "Y")
                                {
                                    adaptorSupplierInvoiceRecord.isLocked = "Y";
                                }

                                // Saves the updated flags back to the local data source.
                                AdaptorRecordSupplierInvoice.updateSupplierInvoiceToDatabase(adaptorSupplierInvoiceRecord, ConnectorHostConfig.localDataSourceLocation);

                            }
                        }


                        //Send notification emails.
                        if (adaptor != null && esdSupplierInvoiceImportedRecord != null && adaptorSupplierInvoiceRecord != null
                            &&
                            (sendEmails == "Y" || (sendEmails == "SUCCESS" && adaptorSupplierInvoiceRecord.imported == "Y") || (sendEmails == "FAIL" && adaptorSupplierInvoiceRecord.imported != "Y")))
                        {
                            //Log message arguments.
                            string logMessageHeader = "";
                            // Wording is chosen from imported alone, so an invoice whose imported
                            // flag is not 'Y' is described as FAILED even when it was saved.
                            string logMessageBodyPreText = "";

                            if (adaptorSupplierInvoiceRecord.imported == "Y")
                            {
                                logMessageHeader = "SUCCESS Supplier Invoice Imported: Supplier Invoie Code: " + esdSupplierInvoiceImportedRecord.supplierInvoiceCode;
                                logMessageBodyPreText = "A supplier invoice was successfully imported from the connector.<br/><br/>";
                            }
                            else
                            {
                                logMessageHeader = "FAILED Supplier Invoice Import: Supplier Invoice Code: " + esdSupplierInvoiceImportedRecord.supplierInvoiceCode;
                                logMessageBodyPreText = "A supplier invoice failed to import from the connector.<br/><br/>";
                            }


                            // Mail errors are caught and logged below, so the remaining invoices
                            // are still handled.
                            try
                            {
                                // Comma-separated recipients with blank items removed.
                                string[] sendToArray = adaptor.emailToAddress.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                                SmtpClient smtpClient = new SmtpClient(adaptor.emailSMTP);

                                // Index 0 is the first recipient; an empty list throws here and is
                                // logged.
                                MailMessage mailMessage = new MailMessage(adaptor.emailFromAddress, sendToArray[0]);

                                for (int l = 1; l < sendToArray.Length; l++)
                                {
                                    mailMessage.To.Add(sendToArray[l]);
                                }

                                // Credentials are set when either the user or the password is
                                // non-blank.
                                if (!String.IsNullOrWhiteSpace(adaptor.emailSMTPUser) || !String.IsNullOrWhiteSpace(adaptor.emailSMTPPass))
                                {
                                    NetworkCredential SMTPUserInfo = new NetworkCredential(adaptor.emailSMTPUser, adaptor.emailSMTPPass);
                                    smtpClient.UseDefaultCredentials = false;
                                    smtpClient.Credentials = SMTPUserInfo;
                                }

                                // SSL only for the exact value 'Y'.
                                smtpClient.EnableSsl = (adaptor.emailSMTPEnableSSL == "Y");
                                if (!String.IsNullOrWhiteSpace(adaptor.emailSMTPPort))
                                {
                                    try
                                    {
                                        // A bad port value is ignored silently and the default
                                        // port is kept.
                                        smtpClient.Port = Convert.ToInt32(adaptor.emailSMTPPort);
                                    }
                                    catch { }
                                }
                                try
                                {
                                    // For example '60' gives 60000 ms; values that cannot be used
                                    // fall back to 20000 ms.
                                    smtpClient.Timeout = Convert.ToInt32(adaptor.emailSMTPTimeoutSeconds) * 1000;
                                }
                                catch
                                {
                                    smtpClient.Timeout = 20000;
                                }

                                mailMessage.Subject = adaptor.emailSubjectPrefix + logMessageHeader;
                                // Invoice code, number, supplier account code, internalID and
                                // details are HTML-encoded before going into the table.
                                mailMessage.Body =
                    "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">" +
                    "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" /><style>body{font-family: arial; font-size: 12px;}</style></head><body style=\"margin: 0;padding: 0; background-color: #ececec; font-family: arial; font-size: 12px; text-align: justify;\">" +
                    "<table align=\"center\" style=\"background-color: #ffffff;\">" +
                        "<tr><td align=\"left\" colspan=\"2\">" + logMessageBodyPreText + "</td></tr>" +
                        "<tr><td align=\"right\" style=\"width:250px\"><b>Invoice Code:</b></td><td>" + WebUtility.HtmlEncode(esdSupplierInvoiceImportedRecord.supplierInvoiceCode) + "</td></tr>" +
                        "<tr><td align=\"right\"><b>Invoice Number:</b></td><td>" + WebUtility.HtmlEncode(esdSupplierInvoiceImportedRecord.supplierInvoiceNumber) + "</td></tr>" +
                        "<tr><td align=\"right\"><b>Supplier Account Code:</b></td><td>" + WebUtility.HtmlEncode(esdSupplierInvoiceImportedRecord.supplierAccountCode) + "</td></tr>" +
                        "<tr><td align=\"right\"><b>Connector Supplier Invoice Number:</b></td><td>" + WebUtility.HtmlEncode(esdSupplierInvoiceImportedRecord.internalID) + "</td></tr>" +
                        "<tr><td align=\"right\" valign=\"top\"><b>Details:</b></td><td>" + WebUtility.HtmlEncode(importDetailsMessage) + "</td></tr>" +
                    "</table>" +
                      "</body></html>";
                                mailMessage.IsBodyHtml = true;
                                // Synchronous send bounded by the timeout above.
                                smtpClient.Send(mailMessage);
                                MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "Email notification sent out for a supplier invoice being imported.", "Accounting Adaptor: " + adaptor.connectorKey + " Supplier Invoice Code: " + esdSupplierInvoiceImportedRecord.supplierInvoiceCode, MessageLogEvent.DEBUG);

                            }
                            catch (Exception ex)
                            {
                                // Logs the adaptor key, the invoice code and the error text,
                                // including any inner exception.
                                MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME,
                                            "An error occurred whilst trying to send out a supplier invoice import email notification. Please check that your email settings are correct and working.",
                                            "Adaptor: " + adaptor.connectorKey + " Supplier Invoice Code: " + esdSupplierInvoiceImportedRecord.supplierInvoiceCode + " Error Message: " + ex.Message + " " + ex.InnerException, MessageLogEvent.ERROR);
                            }
                        }
                    }


                }
                catch (FormatException formatExcep)
                {
                    // A FormatException anywhere in the batch ends up here with an invalid-data
                    // reply; earlier invoices stay saved.
                    MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "Unable to import supplier invoice.", "A data value could not be parsed due to it being in the wrong format. " + formatExcep.Message, MessageLogEvent.ERROR);
                    cdocFailure.message = "An error occurred whilst trying to import the supplier invoice. The supplier invoice contained a data value that was set incorrectly. Please inform us of this issue if it continues.";
                    cdocFailure.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                }
                catch (InvalidCastException cast)
                {
                    // Cast errors use the same wording as format errors.
                    MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "Unable to import supplier invoice.", "A data value could not be parsed due to it being in the wrong format. " + cast.Message, MessageLogEvent.ERROR);
                    cdocFailure.message = "An error occurred whilst trying to import the supplier invoice. The supplier invoice contained a data value that was set incorrectly. Please inform us of this issue if it continues.";
                    cdocFailure.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                }
                catch (JsonReaderException jsonRExcep)
                {
                    // JSON reader errors get wording about the data format.
                    MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "Unable to import supplier invoice.", "An error occurred whist trying to read the supplier invoice with the " + WebResultConstants.Format.JSON + " data format. " + jsonRExcep.Message, MessageLogEvent.ERROR);
                    cdocFailure.message = "An error occurred whilst trying to import the supplier invoice. This occurred due to the supplier invoice not being correctly formatted to " + WebResultConstants.Format.JSON + " data format standards. Please inform us of this issue if it continues.";
                    cdocFailure.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                }
                catch (Exception e)
                {
                    // Other exceptions are treated as invalid data too.
                    MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "Unable to import supplier invoice.", "An error occurred whist trying to read the supplier invoice with the " + WebResultConstants.Format.JSON + " data format. " + e.Message, MessageLogEvent.ERROR);
                    cdocFailure.message = "An error occurred whilst trying to import the supplier invoice. Please view the Connector application log to view details of this error. Please inform us of this issue if it continues.";
                    cdocFailure.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                }
            }
            else
            { //We didn't find the key asked for, or that login details was incorrect.
                // Authentication failed before the body was read.
                cdocFailure.message = "The credentials to import the supplier invoice are incorrect";
                cdocFailure.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
            }


            //Send a message to the server to notify that some supplier invoices have been imported.
            MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "UPDATE_SUPPLIER_INVOICES", "UPDATE_SUPPLIER_INVOICES", MessageLogEvent.UPDATE);


            string sStatus;

            try
            {
                // Uses the shared Newtonsoft settings, omitting null and default-valued members.
                sStatus = JsonConvert.SerializeObject(cdocFailure, getJSONSerializationSettings());
            }
            catch (Exception ex)
            {
                // The template keeps the reply JSON-shaped and carries the exception text.
                sStatus = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }


            //Return the state of this import request.
            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(sStatus));
            // Rewinds before handing the stream to WCF.
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }



        /* 
         * The export methods below are to provide the eCommerce site with data from the EPOS system, 
         * a valid adaptor key string is required to return the information to the site you are connecting. It is 
         * recommended that each eCommerce site should use a different key, this way the connection can be
         * shut down by selecting a site adaptor and clicking close.
         */


        /*
         * This method extracts the products data from the data source EPOS system.
         */
        public Message getProducts(string key)
        {
            //We must say to the context that zipping should be done (AspNetCompatibility attribute must also be set to true).
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";


            // The reply starts as an unknown-error document with an empty record array, so a path
            // that never replaces it still serializes with an empty product list.
            ESDocumentProduct esdDocumentProducts = new ESDocumentProduct(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain products from the accounting system. Please inform us of this issue.", new ESDRecordProduct[0]);
            MemoryStream responseStream = new MemoryStream();
            string responseAsString = "";
            Adaptor adaptor = null;

            // Everything, including authentication, sits inside this try, so any exception becomes
            // the template error reply instead of leaving the operation.
            try
            {

                // Header-based authentication; on success the adaptor determines how products are
                // read.
                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // AdaptorDataMappingRoute picks the export for this adaptor; its result
                    // replaces the prefilled document entirely, including status and message.
                    esdDocumentProducts = AdaptorDataMappingRoute.getRoutedDataExportProducts(adaptor);
                }
                else
                {
                    // Failed authentication keeps the empty product list and only changes status
                    // and message.
                    esdDocumentProducts.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocumentProducts.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }

                // Covers the routing call returning null, which would otherwise serialize as the
                // JSON literal null.
                if (esdDocumentProducts == null)
                {
                    // The replacement document says the error came from the adaptor's data source.
                    esdDocumentProducts = new ESDocumentProduct(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain products from the adaptor's data source. Please inform us of this issue.", new ESDRecordProduct[0]);
                }

                // Null and default-valued members are omitted, which shortens the JSON for large
                // product lists.
                responseAsString = JsonConvert.SerializeObject(esdDocumentProducts, getJSONSerializationSettings());

            }
            catch (Exception ex)
            {
                // Routing or serialization errors produce the template reply with the exception
                // text.
                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            // The whole JSON string is held in memory as UTF-8 bytes before streaming.
            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }


        /* 
         * This method extracts the taxcode data from the data source EPOS system.
         */
        public Message getTaxcodes(string key)
        {
            //We must say to the context that zipping should be done.
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";


            // Starting document: unknown error with an empty taxcode list.
            ESDocumentTaxcode esdDocumentTaxcodes = new ESDocumentTaxcode(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain taxcodes from the adaptor's data source. Please inform us of this issue.", new ESDRecordTaxcode[0]);
            MemoryStream responseStream = new MemoryStream();
            string responseAsString = "";
            Adaptor adaptor = null;

            try
            {

                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // Routed export for taxcodes; a null result is handled below.
                    esdDocumentTaxcodes = AdaptorDataMappingRoute.getRoutedDataExportTaxcodes(adaptor);
                }
                else
                {
                    // Invalid credentials keep the empty list and change only status and message.
                    esdDocumentTaxcodes.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocumentTaxcodes.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }

                // A null routing result is swapped for a fresh unknown-error document.
                if (esdDocumentTaxcodes == null)
                {
                    esdDocumentTaxcodes = new ESDocumentTaxcode(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain taxcodes from the adaptor's data source. Please inform us of this issue.", new ESDRecordTaxcode[0]);
                }

                // Serialized with the shared settings.
                responseAsString = JsonConvert.SerializeObject(esdDocumentTaxcodes, getJSONSerializationSettings());
            }
            catch (Exception ex)
            {
                // Any exception becomes the template error reply.
                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }



        /* 
         * This method extracts the product price level data from the data source EPOS system.
         */
        public Message getPriceLevels(string key)
        {
            //We must say to the context that zipping should be done.
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";


            // The document constructor also takes an empty string dictionary alongside the empty
            // record array.
            ESDocumentPriceLevel esdDocumentPriceLevels = new ESDocumentPriceLevel(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain price levels from the adaptor's data source. Please inform us of this issue.", new ESDRecordPriceLevel[0], new Dictionary<string, string>());
            MemoryStream responseStream = new MemoryStream();
            string responseAsString = "";
            Adaptor adaptor = null;

            try
            {

                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // The routed export decides where price levels come from for this adaptor.
                    esdDocumentPriceLevels = AdaptorDataMappingRoute.getRoutedDataExportPriceLevels(adaptor);
                }
                else
                {
                    // Credentials failure keeps the empty arrays.
                    esdDocumentPriceLevels.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocumentPriceLevels.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }

                // A null result becomes a fresh unknown-error document instead of JSON null.
                if (esdDocumentPriceLevels == null)
                {
                    esdDocumentPriceLevels = new ESDocumentPriceLevel(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain price levels from the adaptor's data source. Please inform us of this issue.", new ESDRecordPriceLevel[0], new Dictionary<string, string>());
                }

                // Default-valued members, such as numbers equal to zero, are left out of the JSON.
                responseAsString = JsonConvert.SerializeObject(esdDocumentPriceLevels, getJSONSerializationSettings());
            }
            catch (Exception ex)
            {
                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }


        /* 
         * This method extracts the customer account data from the data source EPOS system.
         */
        public Message getCustomerAccounts(string key)
        {
            //We must say to the context that zipping should be done.
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";


            // Unknown-error default with an empty customer list and an empty dictionary.
            ESDocumentCustomerAccount esdDocumentCustomerAccounts = new ESDocumentCustomerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain customer accounts from the adaptor's datasource. Please inform us of this issue.", new ESDRecordCustomerAccount[0], new Dictionary<string, string>());
            MemoryStream responseStream = new MemoryStream();
            string responseAsString = "";
            Adaptor adaptor = null;

            try
            {

                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // Replaced wholesale by the routed export result.
                    esdDocumentCustomerAccounts = AdaptorDataMappingRoute.getRoutedDataExportCustomerAccounts(adaptor);
                }
                else
                {
                    // Credentials failure: only status and message change.
                    esdDocumentCustomerAccounts.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocumentCustomerAccounts.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }

                // A null from routing is replaced, so the client always gets a customer account
                // document.
                if (esdDocumentCustomerAccounts == null)
                {
                    esdDocumentCustomerAccounts = new ESDocumentCustomerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain customer accounts from the adaptor's data source. Please inform us of this issue.", new ESDRecordCustomerAccount[0], new Dictionary<string, string>());
                }

                // Serialized with the shared settings.
                responseAsString = JsonConvert.SerializeObject(esdDocumentCustomerAccounts, getJSONSerializationSettings());
            }
            catch (Exception ex)
            {
                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }


        /* 
         * This method extracts the customer account status data from the data source EPOS system.
         */
        public Message getCustomerAccountStatus(string key, string keyCustomerAccountID, string checkOnHold, string checkBalance, string checkTerms)
        {
            //We must say to the context that zipping should be done.
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";


            // Prefilled error document for a single account status lookup.
            ESDocumentCustomerAccount esdDocumentCustomerAccount = new ESDocumentCustomerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain the customer account from the adaptor's datasource. Please inform us of this issue.", new ESDRecordCustomerAccount[0], new Dictionary<string, string>());
            MemoryStream responseStream = new MemoryStream();
            string responseAsString = "";
            Adaptor adaptor = null;

            try
            {

                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // The account ID and the three check flags are passed through unchanged as
                    // text; how they are interpreted depends on the routed export.
                    esdDocumentCustomerAccount = AdaptorDataMappingRoute.getRoutedDataExportCustomerAccountStatus(adaptor, keyCustomerAccountID, checkOnHold, checkBalance, checkTerms);
                }
                else
                {
                    // Credentials failure returns the prefilled document with the credentials
                    // status.
                    esdDocumentCustomerAccount.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocumentCustomerAccount.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }

                // A null lookup result becomes the unknown-error document.
                if (esdDocumentCustomerAccount == null)
                {
                    esdDocumentCustomerAccount = new ESDocumentCustomerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain the customer account from the adaptor's data source. Please inform us of this issue.", new ESDRecordCustomerAccount[0], new Dictionary<string, string>());
                }

                responseAsString = JsonConvert.SerializeObject(esdDocumentCustomerAccount, getJSONSerializationSettings());
            }
            catch (Exception ex)
            {
                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }



        /* 
         * This method extracts the customer account addresses from the data source EPOS system.
         */
        public Message getCustomerAccountAddresses(string key)
        {
            //We must say to the context that zipping should be done.
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";


            // Unknown-error default for the address export.
            ESDocumentCustomerAccountAddress esdDocumentCustomerAccountAddress = new ESDocumentCustomerAccountAddress(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain customer account addresses from the adaptor's data source. Please inform us of this issue.", new ESDRecordCustomerAccountAddress[0], new Dictionary<string, string>());
            MemoryStream responseStream = new MemoryStream();
            string responseAsString = "";
            Adaptor adaptor = null;

            try
            {

                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // Routed address export for this adaptor.
                    esdDocumentCustomerAccountAddress = AdaptorDataMappingRoute.getRoutedDataExportCustomerAccountAddresses(adaptor);
                }
                else
                {
                    esdDocumentCustomerAccountAddress.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocumentCustomerAccountAddress.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }

                // Null results are replaced rather than serialized as null.
                if (esdDocumentCustomerAccountAddress == null)
                {
                    esdDocumentCustomerAccountAddress = new ESDocumentCustomerAccountAddress(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain customer account addresses from the adaptor's data source. Please inform us of this issue.", new ESDRecordCustomerAccountAddress[0], new Dictionary<string, string>());
                }

                responseAsString = JsonConvert.SerializeObject(esdDocumentCustomerAccountAddress, getJSONSerializationSettings());
            }
            catch (Exception ex)
            {
                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }


        /* 
         * This method extracts the customer account contacts from the data source EPOS system.
         */
        public Message getCustomerAccountContacts(string key)
        {
            //We must say to the context that zipping should be done.
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";


            // The contact document carries ESDRecordContact items, the same record type used for
            // location and supplier contacts below.
            ESDocumentCustomerAccountContact esdDocumentCustomerAccountContact = new ESDocumentCustomerAccountContact(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain customer account contacts from the adaptor's data source. Please inform us of this issue.", new ESDRecordContact[0], new Dictionary<string, string>());
            MemoryStream responseStream = new MemoryStream();
            string responseAsString = "";
            Adaptor adaptor = null;

            try
            {

                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // Routed customer contact export.
                    esdDocumentCustomerAccountContact = AdaptorDataMappingRoute.getRoutedDataExportCustomerAccountContacts(adaptor);
                }
                else
                {
                    esdDocumentCustomerAccountContact.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocumentCustomerAccountContact.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }

                // A null routing result is replaced by the unknown-error document.
                if (esdDocumentCustomerAccountContact == null)
                {
                    esdDocumentCustomerAccountContact = new ESDocumentCustomerAccountContact(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain customer account contacts from the adaptor's data source. Please inform us of this issue.", new ESDRecordContact[0], new Dictionary<string, string>());
                }

                responseAsString = JsonConvert.SerializeObject(esdDocumentCustomerAccountContact, getJSONSerializationSettings());
            }
            catch (Exception ex)
            {
                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }


        /* 
         * This method extracts the user account product contracts from the data source EPOS system.
         */
        public Message getUserAccountProductContracts(string key)
        {
            //We must say to the context that zipping should be done (AspNetCompatibility attribute must also be set to true).
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";


            // The reply type is ESDocumentCustomerAccountContract, prefilled with an unknown error
            // and no contracts.
            ESDocumentCustomerAccountContract esdDocumentCustomerAccountContract = new ESDocumentCustomerAccountContract(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain user account product contracts from the accounting system. Please inform us of this issue.", new ESDRecordCustomerAccountContract[0], new Dictionary<string, string>());
            MemoryStream responseStream = new MemoryStream();
            string responseAsString = "";
            Adaptor adaptor = null;

            try
            {

                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // Contracts come from getRoutedDataExportCustomerAccountContracts, and the
                    // result is serialized as returned.
                    esdDocumentCustomerAccountContract = AdaptorDataMappingRoute.getRoutedDataExportCustomerAccountContracts(adaptor);
                }
                else
                {
                    esdDocumentCustomerAccountContract.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocumentCustomerAccountContract.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }


                responseAsString = JsonConvert.SerializeObject(esdDocumentCustomerAccountContract, getJSONSerializationSettings());

            }
            catch (Exception ex)
            {
                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }


        /* 
         * This method extracts the product pricing (based on price level) from the data source EPOS system.
         */
        public Message getProductPricing(string key)
        {
            //We must say to the context that zipping should be done (AspNetCompatibility attribute must also be set to true).
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";


            // Price document prefilled with an unknown error and no prices; the two pricing
            // variants below start the same way.
            ESDocumentPrice esdDocumentPricing = new ESDocumentPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain product pricing from the adaptor's data source. Please inform us of this issue.", new ESDRecordPrice[0], new Dictionary<string, string>());
            MemoryStream responseStream = new MemoryStream();
            string responseAsString = "";
            Adaptor adaptor = null;

            try
            {

                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // Price-level pricing routed for this adaptor.
                    esdDocumentPricing = AdaptorDataMappingRoute.getRoutedDataExportProductPriceLevelPricing(adaptor);
                }
                else
                {
                    esdDocumentPricing.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocumentPricing.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }


                // DefaultValueHandling.Ignore also drops numeric members equal to zero from each
                // price record.
                responseAsString = JsonConvert.SerializeObject(esdDocumentPricing, getJSONSerializationSettings());

            }
            catch (Exception ex)
            {
                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }



        /* 
         * This method extracts the product quantity scale pricing (based on price level) from the data source EPOS system.
         */
        public Message getProductQuantityPricing(string key)
        {
            //We must say to the context that zipping should be done (AspNetCompatibility attribute must also be set to true).
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";


            // Same price document type as plain pricing, here for quantity-break pricing.
            ESDocumentPrice esdDocumentPricing = new ESDocumentPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain product quantity pricing from the adaptor's data source. Please inform us of this issue.", new ESDRecordPrice[0], new Dictionary<string, string>());
            MemoryStream responseStream = new MemoryStream();
            string responseAsString = "";
            Adaptor adaptor = null;

            try
            {

                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // Routed quantity pricing export.
                    esdDocumentPricing = AdaptorDataMappingRoute.getRoutedDataExportProductPriceLevelQuantityPricing(adaptor);
                }
                else
                {
                    esdDocumentPricing.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocumentPricing.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }


                responseAsString = JsonConvert.SerializeObject(esdDocumentPricing, getJSONSerializationSettings());

            }
            catch (Exception ex)
            {
                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }



        /* 
         * This method extracts the product customer account (based on contracts) pricing from the data source EPOS system.
         */
        public Message getProductAccountPricing(string key)
        {
            //We must say to the context that zipping should be done (AspNetCompatibility attribute must also be set to true).
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";


            // Prefilled error document for account-specific pricing.
            ESDocumentPrice esdDocumentPricing = new ESDocumentPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain account product pricing from the adaptor's data source. Please inform us of this issue.", new ESDRecordPrice[0], new Dictionary<string, string>());
            MemoryStream responseStream = new MemoryStream();
            string responseAsString = "";
            Adaptor adaptor = null;

            try
            {

                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // Account pricing routed per adaptor.
                    esdDocumentPricing = AdaptorDataMappingRoute.getRoutedDataExportProductCustomerAccountPricing(adaptor);
                }
                else
                {
                    esdDocumentPricing.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocumentPricing.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }


                responseAsString = JsonConvert.SerializeObject(esdDocumentPricing, getJSONSerializationSettings());

            }
            catch (Exception ex)
            {
                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }



        /// <summary>
        /// Looks up prices for one customer account and product at a given quantity by calling the
        /// adaptor directly rather than AdaptorDataMappingRoute, and fills in totalDataRecords from
        /// the returned array.
        /// </summary>
        public Message getProductCustomerAccountPrice(string key, string keyCustomerAccountID, string keyProductID, decimal quantity)
        {
            //We must say to the context that zipping should be done (AspNetCompatibility attribute must also be set to true).
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";


            // Enquiry price document prefilled with an unknown error and no records.
            ESDocumentCustomerAccountEnquiryProductPrice esdDocumentPricing = new ESDocumentCustomerAccountEnquiryProductPrice(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain account product price(s) from the accounting system. Please inform us of this issue.", new ESDRecordCustomerAccountEnquiryProductPrice[0], new Dictionary<string, string>());
            MemoryStream responseStream = new MemoryStream();
            string responseAsString = "";
            Adaptor adaptor = null;

            try
            {

                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // The adaptor answers the price enquiry itself; the quantity arrives as a
                    // decimal and is passed through unchanged.
                    esdDocumentPricing = adaptor.getProductCustomerAccountPrice(keyCustomerAccountID, keyProductID, quantity);

                    // totalDataRecords is set only when an array came back; a null array leaves
                    // the field as the adaptor set it.
                    if(esdDocumentPricing.dataRecords != null)
                    {
                        // Three returned prices give totalDataRecords 3; an empty array gives 0,
                        // which the shared settings then omit from the JSON.
                        esdDocumentPricing.totalDataRecords = esdDocumentPricing.dataRecords.Length;
                    }
                }
                else
                {
                    esdDocumentPricing.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocumentPricing.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }


                // Serialized with the shared settings.
                responseAsString = JsonConvert.SerializeObject(esdDocumentPricing, getJSONSerializationSettings());

            }
            catch (Exception ex)
            {
                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }



        /* 
         * This method extracts the product categories from the data source EPOS system.
         */
        public Message getProductCategories(string key)
        {
            //We must say to the context that zipping should be done (AspNetCompatibility attribute must also be set to true).
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";


            // Category document prefilled with an unknown error.
            ESDocumentCategory esdDocumentCategory = new ESDocumentCategory(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain categories from the adaptor's data source. Please inform us of this issue.", new ESDRecordCategory[0], new Dictionary<string, string>());
            MemoryStream responseStream = new MemoryStream();
            string responseAsString = "";
            Adaptor adaptor = null;

            try
            {

                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // Routed category export.
                    esdDocumentCategory = AdaptorDataMappingRoute.getRoutedDataExportCategories(adaptor);
                }
                else
                {
                    esdDocumentCategory.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocumentCategory.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }


                responseAsString = JsonConvert.SerializeObject(esdDocumentCategory, getJSONSerializationSettings());

            }
            catch (Exception ex)
            {
                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }


        /* 
         * This method extracts the product flag mappings from the data source EPOS system.
         */
        public Message getProductFlags(string key)
        {
            //We must say to the context that zipping should be done (AspNetCompatibility attribute must also be set to true).
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";


            // The flag document holds flag mapping records and starts empty.
            ESDocumentFlag esdDocument = new ESDocumentFlag(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain product flag mappings from the adaptor's data source. Please inform us of this issue.", new ESDRecordFlagMapping[0], new Dictionary<string, string>());
            MemoryStream responseStream = new MemoryStream();
            string responseAsString = "";
            Adaptor adaptor = null;

            try
            {

                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // Routed flag mapping export.
                    esdDocument = AdaptorDataMappingRoute.getRoutedDataExportFlags(adaptor);
                }
                else
                {
                    esdDocument.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }


                responseAsString = JsonConvert.SerializeObject(esdDocument, getJSONSerializationSettings());

            }
            catch (Exception ex)
            {
                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }


        /* 
         * This method extracts the product kits from the data source EPOS system.
         */
        public Message getProductKits(string key)
        {
            //We must say to the context that zipping should be done (AspNetCompatibility attribute must also be set to true).
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";


            // Kit documents carry component records, starting empty.
            ESDocumentKit esdDocument = new ESDocumentKit(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain product kits from the adaptor's data source. Please inform us of this issue.", new ESDRecordKitComponent[0], new Dictionary<string, string>());
            MemoryStream responseStream = new MemoryStream();
            string responseAsString = "";
            Adaptor adaptor = null;

            try
            {

                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // Routed kit export.
                    esdDocument = AdaptorDataMappingRoute.getRoutedDataExportKits(adaptor);
                }
                else
                {
                    esdDocument.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }


                responseAsString = JsonConvert.SerializeObject(esdDocument, getJSONSerializationSettings());

            }
            catch (Exception ex)
            {
                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }


        /* 
         * This method extracts the product stock quantity levels from the data source EPOS system.
         */
        public Message getProductStockQuantities(string key, string keyProductID, string obtainAll)
        {
            //We must say to the context that zipping should be done (AspNetCompatibility attribute must also be set to true).
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";


            // Stock document prefilled with an unknown error and no quantities.
            ESDocumentStockQuantity esdDocument = new ESDocumentStockQuantity(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain product stock level(s) from the accounting system. Please inform us of this issue.", new ESDRecordStockQuantity[0], new Dictionary<string, string>());
            MemoryStream responseStream = new MemoryStream();
            string responseAsString = "";
            Adaptor adaptor = null;

            try
            {

                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // keyProductID and obtainAll are passed on as received; how they narrow the
                    // export is decided by the routed method.
                    esdDocument = AdaptorDataMappingRoute.getRoutedDataExportStockQuantities(adaptor, keyProductID, obtainAll);
                }
                else
                {
                    esdDocument.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }


                responseAsString = JsonConvert.SerializeObject(esdDocument, getJSONSerializationSettings());

            }
            catch (Exception ex)
            {
                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }


        /* 
         * This method extracts the sale reps from the data source EPOS system.
         */
        public Message getSalesReps(string key)
        {
            //We must say to the context that zipping should be done (AspNetCompatibility attribute must also be set to true).
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";


            // Sales representative document starting as an unknown error.
            ESDocumentSalesRep esdDocument = new ESDocumentSalesRep(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain sales representatives from the accounting system. Please inform us of this issue.", new ESDRecordSalesRep[0], new Dictionary<string, string>());
            MemoryStream responseStream = new MemoryStream();
            string responseAsString = "";
            Adaptor adaptor = null;

            try
            {

                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // Routed sales representative export.
                    esdDocument = AdaptorDataMappingRoute.getRoutedDataExportSalesReps(adaptor);
                }
                else
                {
                    esdDocument.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }


                responseAsString = JsonConvert.SerializeObject(esdDocument, getJSONSerializationSettings());

            }
            catch (Exception ex)
            {
                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }



        /* 
         * This method extracts the product alternate codes from the data source EPOS system.
         */
        public Message getProductAlternateCodes(string key)
        {
            //We must say to the context that zipping should be done.
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";


            // Alternate code document prefilled with an unknown error.
            ESDocumentAlternateCode esdDocument = new ESDocumentAlternateCode(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain alternate product codes from the adaptor's data source. Please inform us of this issue.", new ESDRecordAlternateCode[0], new Dictionary<string, string>());
            MemoryStream responseStream = new MemoryStream();
            string responseAsString = "";
            Adaptor adaptor = null;

            try
            {

                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // Routed alternate code export.
                    esdDocument = AdaptorDataMappingRoute.getRoutedDataExportAlternateCodes(adaptor);
                }
                else
                {
                    esdDocument.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }


                responseAsString = JsonConvert.SerializeObject(esdDocument, getJSONSerializationSettings());

            }
            catch (Exception ex)
            {
                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }


        /* 
         * This method extracts the locations from the data source EPOS system.
         */
        public Message getProductWarehouses(string key)
        {
            //We must say to the context that zipping should be done (AspNetCompatibility attribute must also be set to true).
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";


            // Warehouses are returned as a location document.
            ESDocumentLocation esdDocument = new ESDocumentLocation(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain warehouses from the adaptor's data source. Please inform us of this issue.", new ESDRecordLocation[0], new Dictionary<string, string>());
            MemoryStream responseStream = new MemoryStream();
            string responseAsString = "";
            Adaptor adaptor = null;

            try
            {

                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // Routed location export.
                    esdDocument = AdaptorDataMappingRoute.getRoutedDataExportLocations(adaptor);
                }
                else
                {
                    esdDocument.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }


                responseAsString = JsonConvert.SerializeObject(esdDocument, getJSONSerializationSettings());

            }
            catch (Exception ex)
            {
                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }


        /* 
         * This method extracts the location contacts from the data source EPOS system.
         */
        public Message getLocationContacts(string key)
        {
            //We must say to the context that zipping should be done.
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";


            // Location contacts reuse ESDRecordContact.
            ESDocumentLocationContact esdDocumentLocationContact = new ESDocumentLocationContact(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain location contacts from the adaptor's data source. Please inform us of this issue.", new ESDRecordContact[0], new Dictionary<string, string>());
            MemoryStream responseStream = new MemoryStream();
            string responseAsString = "";
            Adaptor adaptor = null;

            try
            {

                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // Routed location contact export.
                    esdDocumentLocationContact = AdaptorDataMappingRoute.getRoutedDataExportLocationContacts(adaptor);
                }
                else
                {
                    esdDocumentLocationContact.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocumentLocationContact.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }

                // Null results are replaced before serialization.
                if (esdDocumentLocationContact == null)
                {
                    esdDocumentLocationContact = new ESDocumentLocationContact(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain location contacts from the adaptor's data source. Please inform us of this issue.", new ESDRecordContact[0], new Dictionary<string, string>());
                }

                responseAsString = JsonConvert.SerializeObject(esdDocumentLocationContact, getJSONSerializationSettings());
            }
            catch (Exception ex)
            {
                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }


        /* 
         * This method extracts the product attributes from the data source EPOS system.
         */
        public Message getProductAttributes(string key)
        {
            //We must say to the context that zipping should be done (AspNetCompatibility attribute must also be set to true).
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";


            // The attribute document has two arrays, profiles and values, both empty at the start.
            ESDocumentAttribute esdDocument = new ESDocumentAttribute(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain product attributes from the accounting system. Please inform us of this issue.", new ESDRecordAttributeProfile[0], new ESDRecordAttributeValue[0], new Dictionary<string, string>());
            MemoryStream responseStream = new MemoryStream();
            string responseAsString = "";
            Adaptor adaptor = null;

            try
            {

                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // Routed attribute export fills both arrays.
                    esdDocument = AdaptorDataMappingRoute.getRoutedDataExportAttributes(adaptor);
                }
                else
                {
                    esdDocument.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }


                responseAsString = JsonConvert.SerializeObject(esdDocument, getJSONSerializationSettings());

            }
            catch (Exception ex)
            {
                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }


        /* 
         * This method extracts the product combinations from the data source EPOS system.
         */
        public Message getProductCombinations(string key)
        {
            //We must say to the context that zipping should be done (AspNetCompatibility attribute must also be set to true).
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";


            // Combination document with empty parent and profile arrays.
            ESDocumentProductCombination esdDocument = new ESDocumentProductCombination(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain product combinations from the accounting/ERP system. Please inform us of this issue.", new ESDRecordProductCombinationParent[0], new ESDRecordCombinationProfile[0], new Dictionary<string, string>());
            MemoryStream responseStream = new MemoryStream();
            string responseAsString = "";
            Adaptor adaptor = null;

            try
            {

                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // Routed combination export.
                    esdDocument = AdaptorDataMappingRoute.getRoutedDataExportProductCombinations(adaptor);
                }
                else
                {
                    esdDocument.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }


                responseAsString = JsonConvert.SerializeObject(esdDocument, getJSONSerializationSettings());

            }
            catch (Exception ex)
            {
                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }


        /* 
         * This method extracts the customer account record from the data source EPOS system.
         */
        public Message getCustomerAccountRecord(string adaptorKey, string adaptorPassword, string keyCustomerAccountID, string recordType, string keyRecordID)
        {
            //We must say to the context that zipping should be done.
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";

            
            // The null is cast to a dictionary type to pick that constructor overload; the
            // document starts as an unknown error.
            ESDocumentCustomerAccountEnquiry esdDocument = new ESDocumentCustomerAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain an customer account record from the accounting/ERP system. Please inform us of this issue.", (Dictionary<string, string>)null);
            MemoryStream responseStream = new MemoryStream();
            string responseAsString="";
            Adaptor adaptor = null;

            try
            {

                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // Account ID and record type are required; keyRecordID may be null and is
                    // passed on as is.
                    if (keyCustomerAccountID == null || recordType == null)
                    {
                        // Missing inputs give an invalid-data reply without calling the data
                        // source.
                        esdDocument.message = "Not all data was given when trying to obtain the customer account record from the accounting/ERP system. Please inform us of this issue.";
                        esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                    }
                    else
                    {
                        // Record types are upper-cased before routing, so 'invoice' and 'INVOICE'
                        // select the same record type.
                        recordType = recordType.ToUpper();
                        // The routed lookup replaces the whole document.
                        esdDocument = AdaptorDataMappingRoute.getRoutedDataExportCustomerAccountEnquiryRecord(adaptor, keyCustomerAccountID, recordType, keyRecordID);
                    }
                }
                else
                {
                    esdDocument.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }


                // Serialized with the shared settings.
                responseAsString = JsonConvert.SerializeObject(esdDocument, getJSONSerializationSettings());

            }
            catch (Exception ex)
            {
                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }


        /* 
         * This method extracts the customer account enquiry data from the data source EPOS system.
         */
        public Message getCustomerAccountEnquiry(string adaptorKey, string adaptorPassword, string keyCustomerAccountID, string recordType, 
            long beginDate, long endDate, int pageNumber, int numberOfRecords, string outstandingRecords, string searchString, string keyRecordIDs, string searchType)
        {
            //We must say to the context that zipping should be done (AspNetCompatibility attribute must also be set to true).
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";


            // Enquiry document prefilled with an unknown error; the cast null chooses the
            // dictionary constructor overload.
            ESDocumentCustomerAccountEnquiry esdDocument = new ESDocumentCustomerAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain customer account enquiry records from the accounting/ERP system. Please inform us of this issue.", (Dictionary<string, string>)null);
            MemoryStream responseStream = new MemoryStream();
            string responseAsString = "";
            Adaptor adaptor = null;

            try
            {

                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // Only the account ID and record type are checked; dates, paging and search
                    // values go through unchecked.
                    if (keyCustomerAccountID == null || recordType == null)
                    {
                        esdDocument.message = "Not all data was given when trying to obtain customer account enquiry records from the accounting/ERP system. Please inform us of this issue.";
                        esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                    }
                    else
                    {
                        // Upper-casing normalizes the record type, so 'order' becomes 'ORDER'.
                        recordType = recordType.ToUpper();
                        // beginDate and endDate are passed as long values and the paging pair as
                        // ints, untouched by this method.
                        esdDocument = AdaptorDataMappingRoute.getRoutedDataExportCustomerAccountEnquiryRecords(adaptor, keyCustomerAccountID, recordType, beginDate, endDate, pageNumber, numberOfRecords, outstandingRecords, searchString, keyRecordIDs, searchType);
                    }
                }
                else
                {
                    esdDocument.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }


                responseAsString = JsonConvert.SerializeObject(esdDocument, getJSONSerializationSettings());

            }
            catch (Exception ex)
            {
                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }


        /* 
         * This method extracts the customer account enquiry line report from the data source EPOS system.
         */
        public Message getCustomerAccountEnquiryLineReport(string keyCustomerAccountID, string recordType, string reportID,
                                                            string orderByField, string orderByDirection, int pageNumber, int numberOfRecords)
        {
            //We must say to the context that zipping should be done (AspNetCompatibility attribute must also be set to true).
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";


            // Line report document prefilled with an unknown error.
            ESDocumentCustomerAccountEnquiryLine esdDocument = new ESDocumentCustomerAccountEnquiryLine(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain customer account enquiry line report from the accounting/ERP system. Please inform us of this issue.", (Dictionary<string, string>)null);
            MemoryStream responseStream = new MemoryStream();
            string responseAsString = "";
            Adaptor adaptor = null;

            try
            {

                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // Account ID and record type must be present; reportID and the ordering values
                    // are not checked here.
                    if (keyCustomerAccountID == null || recordType == null)
                    {
                        esdDocument.message = "Not all data was given when trying to obtain customer account enquiry line report from the accounting/ERP system. Please inform us of this issue.";
                        esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                    }
                    else
                    {
                        // Record type upper-cased as in the other enquiry endpoints.
                        recordType = recordType.ToUpper();
                        // Ordering and paging arguments are forwarded to the routed report
                        // unchanged.
                        esdDocument = AdaptorDataMappingRoute.getRoutedDataExportCustomerAccountEnquiryLineReport(adaptor, keyCustomerAccountID, recordType, reportID,
                                                                orderByField, orderByDirection, pageNumber, numberOfRecords);
                    }
                }
                else
                {
                    esdDocument.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }


                responseAsString = JsonConvert.SerializeObject(esdDocument, getJSONSerializationSettings());

            }
            catch (Exception ex)
            {
                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }



        /* 
         * This method extracts the item relations from the data source EPOS system.
         */
        public Message getItemRelations()
        {
            //We must say to the context that zipping should be done (AspNetCompatibility attribute must also be set to true).
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";


            // Item relation document starting as an unknown error.
            ESDocumentItemRelation esdDocument = new ESDocumentItemRelation(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain item relations data. Please inform us of this issue.", new ESDRecordItemRelation[0], new Dictionary<string, string>());
            MemoryStream responseStream = new MemoryStream();
            string responseAsString = "";
            Adaptor adaptor = null;

            try
            {

                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // Routed item relation export.
                    esdDocument = AdaptorDataMappingRoute.getRoutedDataExportItemRelations(adaptor);
                }
                else
                {
                    esdDocument.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }


                responseAsString = JsonConvert.SerializeObject(esdDocument, getJSONSerializationSettings());

            }
            catch (Exception ex)
            {
                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }


        /* 
         * This method extracts the item groups data from the data source EPOS system.
         */
        public Message getItemGroups()
        {
            //We must say to the context that zipping should be done.
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";


            // Item group document starting as an unknown error.
            ESDocumentItemGroup esdDocument = new ESDocumentItemGroup(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain item groups data. Please inform us of this issue.", new ESDRecordItemGroup[0], new Dictionary<string, string>());
            MemoryStream responseStream = new MemoryStream();
            string responseAsString = "";
            Adaptor adaptor = null;

            try
            {

                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // Routed item group export.
                    esdDocument = AdaptorDataMappingRoute.getRoutedDataExportItemGroups(adaptor);
                }
                else
                {
                    esdDocument.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }


                responseAsString = JsonConvert.SerializeObject(esdDocument, getJSONSerializationSettings());

            }
            catch (Exception ex)
            {
                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }



        /* 
         * This method extracts the surcharges data from the data source EPOS system.
         */
        public Message getSurcharges()
        {
            //We must say to the context that zipping should be done (AspNetCompatibility attribute must also be set to true).
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";


            // Surcharge document starting as an unknown error.
            ESDocumentSurcharge esdDocument = new ESDocumentSurcharge(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain surcharges data. Please inform us of this issue.", new ESDRecordSurcharge[0], new Dictionary<string, string>());
            MemoryStream responseStream = new MemoryStream();
            string responseAsString = "";
            Adaptor adaptor = null;

            try
            {

                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // Routed surcharge export.
                    esdDocument = AdaptorDataMappingRoute.getRoutedDataExportSurcharges(adaptor);
                }
                else
                {
                    esdDocument.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }


                responseAsString = JsonConvert.SerializeObject(esdDocument, getJSONSerializationSettings());

            }
            catch (Exception ex)
            {
                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }


        /* 
         * This method extracts the payment types data from the data source EPOS system.
         */
        public Message getPaymentTypes()
        {
            //We must say to the context that zipping should be done.
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";


            // Payment type document starting as an unknown error.
            ESDocumentPaymentType esdDocument = new ESDocumentPaymentType(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain payment types data. Please inform us of this issue.", new ESDRecordPaymentType[0], new Dictionary<string, string>());
            MemoryStream responseStream = new MemoryStream();
            string responseAsString = "";
            Adaptor adaptor = null;

            try
            {

                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // Routed payment type export.
                    esdDocument = AdaptorDataMappingRoute.getRoutedDataExportPaymentTypes(adaptor);
                }
                else
                {
                    esdDocument.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }


                responseAsString = JsonConvert.SerializeObject(esdDocument, getJSONSerializationSettings());

            }
            catch (Exception ex)
            {
                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }



        /* 
         * This method extracts the purchasers data from the data source EPOS system.
         */
        public Message getPurchasers()
        {
            //We must say to the context that zipping should be done.
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";


            // Purchaser document starting as an unknown error.
            ESDocumentPurchaser esdDocument = new ESDocumentPurchaser(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain purchasers data. Please inform us of this issue.", new ESDRecordPurchaser[0], new Dictionary<string, string>());
            MemoryStream responseStream = new MemoryStream();
            string responseAsString = "";
            Adaptor adaptor = null;

            try
            {

                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // Routed purchaser export.
                    esdDocument = AdaptorDataMappingRoute.getRoutedDataExportPurchasers(adaptor);
                }
                else
                {
                    esdDocument.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }


                responseAsString = JsonConvert.SerializeObject(esdDocument, getJSONSerializationSettings());

            }
            catch (Exception ex)
            {
                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }



        /* 
         * This method extracts the supplier account data from the data source EPOS system.
         */
        public Message getSupplierAccounts()
        {
            //We must say to the context that zipping should be done.
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";


            // Supplier account document starting as an unknown error.
            ESDocumentSupplierAccount esdDocument = new ESDocumentSupplierAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain supplier accounts data. Please inform us of this issue.", new ESDRecordSupplierAccount[0], new Dictionary<string, string>());
            MemoryStream responseStream = new MemoryStream();
            string responseAsString = "";
            Adaptor adaptor = null;

            try
            {

                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // Routed supplier account export.
                    esdDocument = AdaptorDataMappingRoute.getRoutedDataExportSupplierAccount(adaptor);
                }
                else
                {
                    esdDocument.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }


                responseAsString = JsonConvert.SerializeObject(esdDocument, getJSONSerializationSettings());

            }
            catch (Exception ex)
            {
                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }



        /* 
         * This method extracts the supplier account addresses data from the data source EPOS system.
         */
        public Message getSupplierAccountAddresses()
        {
            //We must say to the context that zipping should be done.
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";


            // Supplier address document starting as an unknown error.
            ESDocumentSupplierAccountAddress esdDocument = new ESDocumentSupplierAccountAddress(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain supplier account addresses data. Please inform us of this issue.", new ESDRecordSupplierAccountAddress[0], new Dictionary<string, string>());
            MemoryStream responseStream = new MemoryStream();
            string responseAsString = "";
            Adaptor adaptor = null;

            try
            {

                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // Routed supplier address export.
                    esdDocument = AdaptorDataMappingRoute.getRoutedDataExportSupplierAccountAddress(adaptor);
                }
                else
                {
                    esdDocument.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }


                responseAsString = JsonConvert.SerializeObject(esdDocument, getJSONSerializationSettings());

            }
            catch (Exception ex)
            {
                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }


        /* 
         * This method extracts the suppiler account contacts from the data source EPOS system.
         */
        public Message getSupplierAccountContacts(string key)
        {
            //We must say to the context that zipping should be done.
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";


            // Supplier contacts reuse ESDRecordContact.
            ESDocumentSupplierAccountContact esdDocumentSupplierAccountContact = new ESDocumentSupplierAccountContact(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain supplier account contacts from the adaptor's data source. Please inform us of this issue.", new ESDRecordContact[0], new Dictionary<string, string>());
            MemoryStream responseStream = new MemoryStream();
            string responseAsString = "";
            Adaptor adaptor = null;

            try
            {

                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // Routed supplier contact export.
                    esdDocumentSupplierAccountContact = AdaptorDataMappingRoute.getRoutedDataExportSupplierAccountContacts(adaptor);
                }
                else
                {
                    esdDocumentSupplierAccountContact.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocumentSupplierAccountContact.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }

                // A null result is replaced by the unknown-error document.
                if (esdDocumentSupplierAccountContact == null)
                {
                    esdDocumentSupplierAccountContact = new ESDocumentSupplierAccountContact(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain supplier account contacts from the adaptor's data source. Please inform us of this issue.", new ESDRecordContact[0], new Dictionary<string, string>());
                }

                responseAsString = JsonConvert.SerializeObject(esdDocumentSupplierAccountContact, getJSONSerializationSettings());
            }
            catch (Exception ex)
            {
                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }



        /* 
         * This method extracts the supplier account record from the data source EPOS system.
         */
        public Message getSupplierAccountRecord(string keySupplierAccountID, string recordType, string keyRecordID)
        {
            //We must say to the context that zipping should be done.
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";


            // Supplier enquiry document prefilled with an unknown error; the cast null picks the
            // dictionary overload.
            ESDocumentSupplierAccountEnquiry esdDocument = new ESDocumentSupplierAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain an supplier account record from the accounting/ERP system. Please inform us of this issue.", (Dictionary<string, string>)null);
            MemoryStream responseStream = new MemoryStream();
            string responseAsString = "";
            Adaptor adaptor = null;

            try
            {

                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // Supplier account ID and record type are required; keyRecordID may be null.
                    if (keySupplierAccountID == null || recordType == null)
                    {
                        esdDocument.message = "Not all data was given when trying to obtain the supplier account record from the accounting/ERP system. Please inform us of this issue.";
                        esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                    }
                    else
                    {
                        // Upper-cased so record types match regardless of the caller's letter
                        // case.
                        recordType = recordType.ToUpper();
                        // The routed lookup replaces the whole document.
                        esdDocument = AdaptorDataMappingRoute.getRoutedDataExportSupplierAccountEnquiryRecord(adaptor, keySupplierAccountID, recordType, keyRecordID);
                    }
                }
                else
                {
                    esdDocument.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }


                responseAsString = JsonConvert.SerializeObject(esdDocument, getJSONSerializationSettings());

            }
            catch (Exception ex)
            {
                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }


        /* 
         * This method extracts the supplier account enquiry data from the data source EPOS system.
         */
        public Message getSupplierAccountEnquiry(string keySupplierAccountID, string recordType,
            long beginDate, long endDate, int pageNumber, int numberOfRecords, string outstandingRecords, string searchString, string keyRecordIDs, string searchType,
            string orderByField, string orderByDirection)
        {
            //We must say to the context that zipping should be done (AspNetCompatibility attribute must also be set to true).
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";


            // Supplier enquiry document prefilled with an unknown error.
            ESDocumentSupplierAccountEnquiry esdDocument = new ESDocumentSupplierAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain supplier account enquiry records from the accounting/ERP system. Please inform us of this issue.", (Dictionary<string, string>)null);
            MemoryStream responseStream = new MemoryStream();
            string responseAsString = "";
            Adaptor adaptor = null;

            try
            {

                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // Only the supplier account ID and record type are validated.
                    if (keySupplierAccountID == null || recordType == null)
                    {
                        esdDocument.message = "Not all data was given when trying to obtain supplier account enquiry records from the accounting/ERP system. Please inform us of this issue.";
                        esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                    }
                    else
                    {
                        // Record type upper-cased before routing.
                        recordType = recordType.ToUpper();
                        // Dates, paging, search and ordering values are forwarded unchanged.
                        esdDocument = AdaptorDataMappingRoute.getRoutedDataExportSupplierAccountEnquiryRecords(adaptor, keySupplierAccountID, recordType, beginDate, endDate, pageNumber, 
                                                                                                               numberOfRecords, outstandingRecords, searchString, keyRecordIDs, searchType,
                                                                                                               orderByField, orderByDirection);
                    }
                }
                else
                {
                    esdDocument.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }


                responseAsString = JsonConvert.SerializeObject(esdDocument, getJSONSerializationSettings());

            }
            catch (Exception ex)
            {
                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }


        /* 
         * This method extracts the sell unit data from the data source EPOS system.
         */
        public Message getSellUnits()
        {
            //We must say to the context that zipping should be done (AspNetCompatibility attribute must also be set to true).
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";


            // Sell unit document starting as an unknown error.
            ESDocumentSellUnit esdDocument = new ESDocumentSellUnit(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain sell unit data. Please inform us of this issue.", new ESDRecordSellUnit[0], new Dictionary<string, string>());
            MemoryStream responseStream = new MemoryStream();
            string responseAsString = "";
            Adaptor adaptor = null;

            try
            {

                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // Routed sell unit export.
                    esdDocument = AdaptorDataMappingRoute.getRoutedDataExportSellUnit(adaptor);
                }
                else
                {
                    esdDocument.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }


                responseAsString = JsonConvert.SerializeObject(esdDocument, getJSONSerializationSettings());

            }
            catch (Exception ex)
            {
                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }


        /* 
         * This method extracts the maker data from the data source EPOS system.
         */
        public Message getMakers()
        {
            //We must say to the context that zipping should be done (AspNetCompatibility attribute must also be set to true).
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";


            // Maker document starting as an unknown error.
            ESDocumentMaker esdDocument = new ESDocumentMaker(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain maker data. Please inform us of this issue.", new ESDRecordMaker[0], new Dictionary<string, string>());
            MemoryStream responseStream = new MemoryStream();
            string responseAsString = "";
            Adaptor adaptor = null;

            try
            {

                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // Routed maker export.
                    esdDocument = AdaptorDataMappingRoute.getRoutedDataExportMaker(adaptor);
                }
                else
                {
                    esdDocument.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }


                responseAsString = JsonConvert.SerializeObject(esdDocument, getJSONSerializationSettings());

            }
            catch (Exception ex)
            {
                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }


        /* 
         * This method extracts the maker model data from the data source EPOS system.
         */
        public Message getMakerModels()
        {
            //We must say to the context that zipping should be done (AspNetCompatibility attribute must also be set to true).
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";


            // Maker model document starting as an unknown error.
            ESDocumentMakerModel esdDocument = new ESDocumentMakerModel(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain maker model data. Please inform us of this issue.", new ESDRecordMakerModel[0], new Dictionary<string, string>());
            MemoryStream responseStream = new MemoryStream();
            string responseAsString = "";
            Adaptor adaptor = null;

            try
            {

                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // Routed maker model export.
                    esdDocument = AdaptorDataMappingRoute.getRoutedDataExportMakerModel(adaptor);
                }
                else
                {
                    esdDocument.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }


                responseAsString = JsonConvert.SerializeObject(esdDocument, getJSONSerializationSettings());

            }
            catch (Exception ex)
            {
                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }

        /* 
         * This method extracts the maker model mappings data from the data source EPOS system.
         */
        public Message getMakerModelMappings()
        {
            //We must say to the context that zipping should be done (AspNetCompatibility attribute must also be set to true).
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";


            // Maker model mapping document starting as an unknown error; this is the one export
            // that can stream large results.
            ESDocumentMakerModelMapping esdDocument = new ESDocumentMakerModelMapping(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain maker model mapping data. Please inform us of this issue.", new ESDRecordMakerModelMapping[0], new Dictionary<string, string>());
            MemoryStream responseStream = new MemoryStream();
            string responseAsString = "";
            Adaptor adaptor = null;
            // Kept outside the try so the catch can dispose it if streaming failed partway.
            StreamWriter streamWriter = null;
            // JSON writer over streamWriter, created only on the streaming path.
            JsonTextWriter jsonWriter = null;

            try
            {

                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // Routed maker model mapping export.
                    esdDocument = AdaptorDataMappingRoute.getRoutedDataExportMakerModelMapping(adaptor);
                }
                else
                {
                    esdDocument.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }


                // Streaming is chosen only for a successful result with more than
                // MAX_JSON_RECORDS_BEFORE_FILE_STREAMING records: 400001 records stream, while
                // 400000 go through an in-memory string.
                if (esdDocument.resultStatus == WebResultConstants.RESULT_SUCCESS && esdDocument.dataRecords != null && esdDocument.dataRecords.Length > MAX_JSON_RECORDS_BEFORE_FILE_STREAMING)
                {
                    // The StreamWriter writes UTF-8 text into responseStream, the same stream
                    // later returned to WCF.
                    streamWriter = new StreamWriter(responseStream);
                    jsonWriter = new JsonTextWriter(streamWriter);
                    // This serializer sets null and missing-member handling but not
                    // DefaultValueHandling, so unlike the string path it writes members that hold
                    // default values.
                    JsonSerializer jsonSerialiser = new JsonSerializer();
                    jsonSerialiser.NullValueHandling = NullValueHandling.Ignore;
                    jsonSerialiser.MissingMemberHandling = MissingMemberHandling.Ignore;

                    jsonSerialiser.Serialize(jsonWriter, esdDocument);

                    // Flush pushes buffered text through to responseStream. The writers are not
                    // disposed because that would close the stream WCF still has to read.
                    jsonWriter.Flush();
                    // Writing left the position at the end; rewinding to 0 lets WCF read the whole
                    // body.
                    responseStream.Position = 0;
                }
                else
                {
                    // Smaller or unsuccessful results use the shared settings and a string, like
                    // the other exports.
                    responseAsString = JsonConvert.SerializeObject(esdDocument, getJSONSerializationSettings());

                    // The string path builds its own stream over the UTF-8 bytes.
                    responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
                    responseStream.Position = 0;
                }

            }
            catch (Exception ex)
            {
                // Only the streaming path creates streamWriter, so it is disposed only when that
                // path was entered.
                if (streamWriter != null)
                {
                    // Disposing also closes the stream it wrapped, which is then replaced below.
                    streamWriter.Dispose();
                }

                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);

                // A fresh stream holds the template error, so partly written streamed JSON is
                // discarded.
                responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
                responseStream.Position = 0;
            }
            

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }


        /* 
         * This method extracts the general ledger account data from the data source EPOS system.
         */
        public Message getGeneralLedgerAccounts()
        {
            //We must say to the context that zipping should be done.
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";


            // General ledger account document starting as an unknown error.
            ESDocumentGeneralLedgerAccount esdDocument = new ESDocumentGeneralLedgerAccount(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain general ledger account data. Please inform us of this issue.", new ESDRecordGeneralLedgerAccount[0], new Dictionary<string, string>());
            MemoryStream responseStream = new MemoryStream();
            string responseAsString = "";
            Adaptor adaptor = null;

            try
            {

                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // Routed general ledger export.
                    esdDocument = AdaptorDataMappingRoute.getRoutedDataExportGeneralLedgerAccount(adaptor);
                }
                else
                {
                    esdDocument.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }


                responseAsString = JsonConvert.SerializeObject(esdDocument, getJSONSerializationSettings());

            }
            catch (Exception ex)
            {
                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }


        /* 
         * This method extracts the currency exchange rate data from the data source EPOS system.
         */
        public Message getCurrencyExchangeRates()
        {
            //We must say to the context that zipping should be done (AspNetCompatibility attribute must also be set to true).
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";


            // Exchange rate document starting as an unknown error.
            ESDocumentCurrencyExchangeRate esdDocument = new ESDocumentCurrencyExchangeRate(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain currency exchange rate data. Please inform us of this issue.", new ESDRecordCurrencyExchangeRate[0], new Dictionary<string, string>());
            MemoryStream responseStream = new MemoryStream();
            string responseAsString = "";
            Adaptor adaptor = null;

            try
            {

                if (authenticateAdaptorIncomingRequest(out adaptor))
                { //We are going to first of all check whether the supplied key is valid, then process the request. 

                    // Routed exchange rate export.
                    esdDocument = AdaptorDataMappingRoute.getRoutedDataExportCurrencyExchangeRate(adaptor);
                }
                else
                {
                    esdDocument.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                    esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
                }


                responseAsString = JsonConvert.SerializeObject(esdDocument, getJSONSerializationSettings());

            }
            catch (Exception ex)
            {
                responseAsString = String.Format(endpointFailureWithReasonJSON, ex.Message);
            }

            responseStream = new MemoryStream(new UTF8Encoding().GetBytes(responseAsString));
            responseStream.Position = 0;

            return WebOperationContext.Current.CreateStreamResponse(responseStream, "application/json");
        }


        /// <summary>
        /// Reports connector health as a typed WebResultConnectorStatus instead of a raw stream;
        /// the top-level status stays RESULT_SUCCESS and only adaptorStatus and message change with
        /// the adaptor's state.
        /// </summary>
        public WebResultConnectorStatus getConnectorStatus(string key)
        {
            //We must say to the context that zipping should be done (AspNetCompatibility attribute must also be set to true).
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";

            // Starts as success; the message is overwritten in both branches below.
            WebResultConnectorStatus result = new WebResultConnectorStatus(WebResultConstants.RESULT_SUCCESS, "Connector up and running", WebResultConstants.RESULT_SUCCESS,
                                                                    WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING);
            Adaptor adaptor = null;

            // adaptorStatus is set to success before either branch replaces it.
            result.adaptorStatus = WebResultConstants.RESULT_SUCCESS;


            if (authenticateAdaptorIncomingRequest(out adaptor))
            {
                // The routed status check returns a WebResult whose status and message are copied
                // onto the reply.
                WebResult adaptorStatus = AdaptorDataMappingRoute.getRoutedDataAdaptorStatus(adaptor);
                result.adaptorStatus = adaptorStatus.resultStatus;
                result.message = adaptorStatus.message;
            }
            else
            {
                // A request that fails authentication is reported as an incorrect configuration on
                // adaptorStatus.
                result.adaptorStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                result.message = "The adaptor has not be configured correctly in the connector.";
            }

            
            return result;
        }



        /// <summary>
        /// Passes the raw request body and all query string parameters to the authenticated
        /// adaptor's converter and returns its stream; failed authentication is signalled as an
        /// HTTP 400 response instead of a JSON document.
        /// </summary>
        public Stream convertDocument(Stream rawDocumentBody)
        {
            //We must say to the context that zipping should be done (AspNetCompatibility attribute must also be set to true).
            WebOperationContext.Current.OutgoingResponse.Headers[HttpResponseHeader.ContentEncoding] = "gzip";

            // Replaced by the adaptor's output when authenticated; otherwise the method throws
            // before returning.
            MemoryStream esdDocument = new MemoryStream();
            Adaptor adaptor = null;
            Dictionary<string, string> incomingParameters = new Dictionary<string, string>();
            // Query string parameters matched by the URI template.
            NameValueCollection tempCollection = WebOperationContext.Current.IncomingRequest.UriTemplateMatch.QueryParameters;

            string key = tempCollection["k"];

            if (authenticateAdaptorIncomingRequest(out adaptor))
            { //We are going to first of all check whether the supplied key is valid, then process the request. 
                
                // Every query parameter, including k, is copied. NameValueCollection keys are
                // unique, so Add never sees a duplicate, and a repeated parameter such as a=1&a=2
                // arrives as one key with the value "1,2".
                foreach (string paramKey in tempCollection.Keys)
                {
                    incomingParameters.Add(paramKey, tempCollection[paramKey]);
                }

                // The adaptor converts the body using these parameters, and its returned stream
                // becomes the response.
                esdDocument = adaptor.convertDocument(rawDocumentBody, incomingParameters);
            }
            else
            {
                // WebFaultException makes WCF reply with status 400 and the credentials message as
                // the body.
                throw new WebFaultException<String>(WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS, System.Net.HttpStatusCode.BadRequest);
            }


            return esdDocument;
        }

        /// <summary>
        /// Runs one adaptor routine by ID and returns its WebResult, falling back to a fixed
        /// failure result when nothing is returned.
        /// </summary>
        public WebResult runRoutine(string key, int adaptorRoutineID)
        {
            // Built as a failure so every path starts from a fail state.
            WebResult result = new WebResult();
            result.resultStatus = WebResult.WEB_RESULT_STATUS_FAIL;
            result.message = "The adaptor routine was not found or could not be run.";

            Adaptor adaptor = null;

            if (authenticateAdaptorIncomingRequest(out adaptor))
            {
                
                // The adaptor's result replaces the default object entirely; a null return is
                // handled below.
                result = adaptor.runRoutine(adaptorRoutineID);
            }
            else
            {
                // Credentials failure keeps the default object with the credentials status.
                result.message = WebResultConstants.RESULT_MESSAGE_CONNECTOR_INVALID_CREDENTIALS;
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_CREDENTIALS;
            }

            // A null adaptor result turns into a new failure result with the same wording as the
            // default.
            if (result != null)
            {
                return result;
            }
            else
                return new WebResult(WebResult.WEB_RESULT_STATUS_FAIL, "The adaptor routine was not found or could not be run.");

        }



        /*
         * Authentication Section of the connector service.
         */

        private bool authenticateAdaptorIncomingRequest(out Adaptor adaptor)
        {
            // Starts false and only turns true when an adaptor is found, so every early exit
            // reports failure.
            bool authenticated = false;
            // out parameters must be assigned on every path; starting with null means callers see
            // null whenever authentication fails, including after an exception.
            adaptor = null;

            // Logged for every incoming request before any check.
            MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "Incomming Data Request", "", MessageLogEvent.DEBUG);

            // Any exception while reading headers or looking up the adaptor is logged as a warning
            // and treated as failed authentication.
            try
            {
                //Here we are going to search for the Authorization header in the request, and match its value to an adaptor's key.
                IncomingWebRequestContext request = WebOperationContext.Current.IncomingRequest;
                WebHeaderCollection requestHeaders = request.Headers;

                // A request with no headers at all fails without a warning being logged.
                if (requestHeaders.HasKeys())
                {
                    // The raw Authorization header value is used as the adaptor key, with no
                    // scheme prefix removed; a missing header gives null.
                    var keyStr = requestHeaders.Get("Authorization");

                    // A null return is treated as no matching adaptor.
                    adaptor = ConnectorHostConfig.tryGetAdaptor(keyStr);
                    if (adaptor != null)
                    {
                        authenticated = true;
                    }
                    else
                    {
                        // The mismatch is logged as a warning without the submitted value.
                        MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "Incoming Data Request Failed Authentication", "Credentials in request failed to match adaptor", MessageLogEvent.WARNING);
                    }
                }
            }
            catch (Exception e)
            {
                MessageLogEvent.addMessage(Connector.ACCOUNTING_CONNECTOR_NAME, "Incoming Data Request Failed Authentication", "Error: " + e.Message, MessageLogEvent.WARNING);
            }

            return authenticated;
        }

        /*
         * Other methods.
         */
        private static JsonSerializerSettings getJSONSerializationSettings()
        {
            // A new settings object is built on each call, so callers never share or change one
            // instance.
            JsonSerializerSettings contractResolver = new JsonSerializerSettings();

            // Null members are left out of the JSON.
            contractResolver.NullValueHandling = NullValueHandling.Ignore;
            contractResolver.MissingMemberHandling = MissingMemberHandling.Ignore;
            // Members equal to their type's default are omitted too, such as an int of 0, a bool
            // of false or a decimal of 0, so clients must treat a missing member as that default.
            contractResolver.DefaultValueHandling = DefaultValueHandling.Ignore;

            return contractResolver;
        }
    }
}
