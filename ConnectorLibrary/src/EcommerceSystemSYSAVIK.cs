/*
 * Talks to a remote Ecommerce system over HTTPS on behalf of an accounting connector: it opens,
 * validates and ends user sessions, posts standards documents as gzip-compressed JSON, uploads
 * product and category images and product attachments as multipart forms, and triggers email
 * sendouts. createServerSession, usually reached through checkCreateServerSession, stores the
 * session ID and the image and attachment folder keys in instance fields that the upload calls
 * then read, so a session must be checked before uploading. The image and attachment exports take
 * the records one at a time. For each record they check the extension, location and size, load the
 * bytes from disk or by download, post them through uploadFileToServer and log the outcome, so one
 * failed record does not stop the batch. The session, JSON and email calls start from a connector
 * processing error and report success only when the parsed JSON reply's result field equals
 * 'success'.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Data;
using System.Xml.Serialization;
using EcommerceStandardsDocuments;
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO.Compression;
using System.Web;

namespace ConnectorLibrary
{
    /// <summary>
    /// This class provides functions and methods that interface with the SYSAVIK Ecommerce System application.
    /// </summary>
    public class EcommerceSystemSYSAVIK : EcommerceSystem
    {

        /// <summary>
        /// 20971520 bytes is 20 × 1024 × 1024, the 20MB limit quoted in the oversize messages. A
        /// local image is refused only when its length is strictly greater than this, so a file of
        /// exactly 20971520 bytes still passes.
        /// </summary>
        public const int IMAGE_MAX_SIZE_BYTES = 20971520;
        /// <summary>
        /// Passed to the inherited prepareImage together with the maximum size, for both product
        /// and category images; this class reads it nowhere else.
        /// </summary>
        public const int IMAGE_RESIZE_SIZE_BYTES = 1900000;
        /// <summary>
        /// Checked twice for attachments: once against the local file length before the bytes are
        /// read, and once against the downloaded byte count for URL attachments, which is only
        /// known after the whole body has been read into memory.
        /// </summary>
        public const int ATTACHMENT_MAX_SIZE_BYTES = 20971520;
        /// <summary>
        /// Seconds. It is multiplied by 1000 for the HttpWebRequest timeout of attachment
        /// downloads, and the raw value is quoted in the timeout error text.
        /// </summary>
        public const int ATTACHMENT_TIMEOUT_SECONDS = 300;

        // ======================================================================================================================
        // Variables
        // ======================================================================================================================

        private String[] INVALID_ATTACHMENT_FILE_EXTENSIONS = new String[] { "EXE", "BAT", "CMD", "OSX", "OUT" };


        /// <summary>
        /// Session state read by the upload calls. createServerSession fills this field and the two
        /// folder keys together from one reply. checkCreateServerSession blanks it when the server
        /// reports the session invalid. Each request URL embeds it as the jsessionid path
        /// parameter, so while it is empty the requests still go out, carrying an empty jsessionid.
        /// </summary>
        private String apiSessionID = "";
        /// <summary>
        /// Sent as the saveid form field on every image upload, naming the folder that the session
        /// reply returned for images.
        /// </summary>
        private String apiSessionProductImageFolderKey = "";
        /// <summary>
        /// Sent as the saveid form field on every attachment upload, in the same way the image
        /// folder key is used for images.
        /// </summary>
        private String apiSessionProductAttachmentFolderKey = "";

        private String apiURI = "";
        /// <summary>
        /// Defaults to 443, which is also the value updateSettings falls back to when the port text
        /// is not an integer.
        /// </summary>
        private Int32 apiPort = 443;
        /// <summary>
        /// The login ID and password are sent URL-encoded as the user and pass query parameters of
        /// the create_user_session call. This happens both here and in testConnectionCredentials.
        /// </summary>
        private String userLoginID = "";
        private String userPassword = "";
        private String projectKey = "";

        // ======================================================================================================================
        // Constants
        // ======================================================================================================================
        public static readonly int REQUEST_TIMEOUT_MILLESECONDS = 50000;
        /// <summary>
        /// Used by the parameterless checkCreateServerSession override. It bounds both the validate
        /// call and any create call that follows it.
        /// </summary>
        public static readonly int SESSION_REQUEST_TIMEOUT_MILLESECONDS = 20000;
        /// <summary>
        /// Passed to WebExportFormUploader.MultipartFormDataPost for every image and attachment
        /// upload.
        /// </summary>
        public static readonly int FILE_UPLOAD_RESPONSE_TIMEOUT_MILLISECONDS = 100000;

        /// <summary>
        /// Compared with exact, case-sensitive string equality against the JSON result token, so a
        /// reply whose result is 'Success' counts as a failure.
        /// </summary>
        public static readonly String RESULT_SUCCESS = "success";
        public static readonly String RESULT_ERROR_INVALID_CREDENTIALS = "ERROR_INVALID_CREDENTIALS";
        public static readonly String RESULT_ERROR_INVALID_ACTION_CALL = "ERROR_INVALID_ACTION_CALL";


        public static readonly String REQUEST_OOS_API_REST_ACTION_URI_PREFIX = "https://{0}/view;jsessionid={1}?pkey={2}&command=util_api_rest&util_api_rest_action=";
        public static readonly String REQUEST_OOS_API_REST_URI_PREFIX = "https://{0}/view;jsessionid={1}?command=";
        /// <summary>
        /// Base URL for multipart uploads. The command and the follow-up REST action travel in the
        /// form fields rather than the query string, so only the host and the session ID are
        /// substituted.
        /// </summary>
        public static readonly String REQUEST_OOS_URI_PREFIX = "https://{0}/view;jsessionid={1}?";

        /// <summary>
        /// Record count above which uploadJSONtoServer serializes to a temporary file instead of
        /// memory. A count of 400,000 takes the in-memory path and 400,001 takes the file path;
        /// alwaysFileStreamDocument forces the file path for any count.
        /// </summary>
        public static readonly int MAX_JSON_RECORDS_BEFORE_FILE_STREAMING = 400000; // Maximum records for a serialized json string before char max limit is reached

        // ======================================================================================================================
        // Functions
        // ======================================================================================================================

        public void updateSettings(String apiURI, String apiPort, String userLoginID, String userPassword, String projectKey)
        {
            int portInt = 0;
            // Port text that is null, empty or not a whole number, such as "https", fails
            // TryParse. TryParse then leaves portInt at 0, and the fallback below replaces it with
            // 443.
            if(!Int32.TryParse(apiPort, out portInt))
            {
                portInt = 443; // Default standard secure port.
            }
            // Only the connection settings change here; apiSessionID and the folder keys are kept.
            // A session opened under earlier settings therefore stays in use until
            // checkCreateServerSession finds it invalid or unset.
            this.apiURI = apiURI;
            this.apiPort = portInt;
            this.userLoginID = userLoginID;
            this.userPassword = userPassword;
            this.projectKey = projectKey;
        }

        // ======================================================================================================================
        // Product Image functions
        // ======================================================================================================================

        /// <summary>
        /// Uploads the contents of a Image ESD containing a set of device resources as files with CDN resource functions
        /// </summary>
        public override WebResultHTTPResponse uploadProductImagesToServer(Adaptor adaptor, EcommerceStandardsDocuments.ESDocumentImage productImages, String adaptorKey, String dataTransferMode)
        {
            int imagesUploaded = 0;

            // Preset to an error, but overwritten with success after the loop whatever the
            // per-record outcomes were. Image failures show up only in the message log written by
            // uploadImageRecordToServer.
            WebResultHTTPResponse responseResult = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to upload the Product Image to the server.");

            foreach (EcommerceStandardsDocuments.ESDRecordImage recordImage in productImages.dataRecords)
            {
                // Each record is handled on its own and its returned result is not inspected, so a
                // failing image does not stop the remaining ones. The product ID becomes the
                // record key sent to the server, and 'Product' labels the log lines.
                uploadImageRecordToServer(adaptor, recordImage, adaptorKey, recordImage.keyProductID, "Product", EcommerceSystemSYSAVIK.IMAGE_MAX_SIZE_BYTES, EcommerceSystemSYSAVIK.IMAGE_RESIZE_SIZE_BYTES, dataTransferMode);
            }

            responseResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
            responseResult.totalDataRecords = imagesUploaded;
            responseResult.message = "Product Image data export completed, view logs to see how many image files were uploaded.";

            return responseResult;
        }

        /// <summary>
        /// Uploads the contents of a Attachment ESD containing a set of device resources as files with CDN resource functions
        /// </summary>
        public override WebResultHTTPResponse uploadProductAttachmentsToServer(Adaptor adaptor, EcommerceStandardsDocuments.ESDocumentAttachment productAttachments, String adaptorKey, String dataTransferMode)
        {
            // As with the image export, the returned status ends as success whatever the
            // individual records did. attachmentsUploaded counts only the records whose server
            // reply had result 'success'.
            WebResultHTTPResponse responseResult = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to upload the Product Attachment to the server.");

            // errorMessage also acts as the per-record failure flag. Each check sets it and clears
            // attachmentProcessed, and the final log picks error or success by whether it is
            // non-empty. Both strings are reset at the end of every iteration so one record's
            // error cannot mark the next.
            String errorMessage = "";
            String innerErrorMessage = "";

            int attachmentsUploaded = 0;

            foreach (EcommerceStandardsDocuments.ESDRecordAttachment recordAttachment in productAttachments.dataRecords)
            {
                bool attachmentProcessed = true;
                bool isURLFilePath = false;

                // A blank file name falls back to the attachment ID; for example, keyAttachmentID
                // 'A17' with no fileName is uploaded as 'A17.<extension>'. A blank extension
                // becomes an empty string, so the ToUpper call below has a value to work on.
                String fileName = String.IsNullOrWhiteSpace(recordAttachment.fileName) ? recordAttachment.keyAttachmentID : recordAttachment.fileName;
                String fileExtension = !String.IsNullOrWhiteSpace(recordAttachment.fileExtension) ? recordAttachment.fileExtension : "";

                // Case-insensitive scheme test. A URL path skips the existence and size checks and
                // is downloaded later by prepareProductAttachment. fullFilePath must be non-null;
                // ToLower on null throws here, outside the try block, which ends the whole export.
                if (recordAttachment.fullFilePath.ToLower().StartsWith("http://".ToLower()) || recordAttachment.fullFilePath.ToLower().StartsWith("https://".ToLower()))
                {
                    isURLFilePath = true;
                }

                // The record's extension is upper-cased and matched against the upper-case list,
                // so 'exe' and 'Exe' are both refused. Only the extension declared on the record
                // is tested at this point.
                if (INVALID_ATTACHMENT_FILE_EXTENSIONS.Contains(fileExtension.ToUpper()))
                {
                    errorMessage = "could not be exported since its file extension is not allowed to be uploaded to the Ecommerce system.";
                    attachmentProcessed = false;
                }

                if (attachmentProcessed)
                {
                    // Local paths must exist on disk; URLs are not probed at this stage.
                    if(!isURLFilePath && !File.Exists(recordAttachment.fullFilePath))
                    {
                        errorMessage = "could not be found during a product attachment data export. Please check the filesystem and data source settings.";
                        attachmentProcessed = false;
                    }
                }

                if (attachmentProcessed)
                {
                    // The size test runs only for files that exist locally. URL attachments are
                    // size-checked after they are downloaded instead.
                    if (File.Exists(recordAttachment.fullFilePath))
                    {
                        if (new FileInfo(recordAttachment.fullFilePath).Length > EcommerceSystemSYSAVIK.ATTACHMENT_MAX_SIZE_BYTES)
                        {
                            errorMessage = "has a filesize too big to be included in the product attachment data export. Please resize the file to be under 20MB.";
                            attachmentProcessed = false;
                        }
                    }
                }

                if (attachmentProcessed)
                {
                    try
                    {
                        String mimeType;
                        // Loads the bytes and, through out parameters, overwrites fileExtension
                        // and errorMessage. For a local file the extension becomes the one in the
                        // path rather than the record's. errorMessage is reset to empty before any
                        // failure text is set, and a null return means nothing is posted.
                        byte[] attachmentFileBytes = EcommerceSystemSYSAVIK.prepareProductAttachment(recordAttachment.fullFilePath, fileName, recordAttachment.fileExtension, adaptorKey, recordAttachment.keyProductID, out mimeType, out fileExtension, out errorMessage);

                        if (attachmentFileBytes != null)
                        {
                            MessageLogEvent.addMessage("Accounting Connector", "Product attachment: " + fileName + "." + fileExtension + " attempting to be uploaded to the server.", "Adaptor key: " + adaptorKey + " Accounting Product ID:" + recordAttachment.keyProductID, MessageLogEvent.DEBUG);

                            Dictionary<String, object> dictionary = new Dictionary<String, object>();
                            // The form combines an upload_item command into the attachment folder
                            // named by saveid with a follow value that points at the
                            // upload_product_attachment REST action, plus the accounting product
                            // and attachment IDs. savefileext carries the leading dot that the
                            // stored extension lacks.
                            dictionary.Add("command", "upload_item");
                            dictionary.Add("savefile", fileName);
                            dictionary.Add("savefileext", "." + fileExtension);
                            dictionary.Add("saveid", apiSessionProductAttachmentFolderKey);
                            dictionary.Add("follow", "util_api_rest");
                            dictionary.Add("util_api_rest_action", "upload_product_attachment");
                            dictionary.Add("accounting_product_id", recordAttachment.keyProductID);
                            dictionary.Add("accounting_product_attachment_id", recordAttachment.keyAttachmentID);

                            // The title is sent only when non-blank, so a missing title is left
                            // out of the form rather than sent empty.
                            if(!String.IsNullOrWhiteSpace(recordAttachment.title))
                            {
                                dictionary.Add("attachment_title", recordAttachment.title);
                            }

                            // The MIME type returned by prepareProductAttachment is not passed on
                            // here; every attachment is posted as application/octet-stream.
                            WebResultHTTPResponse uploadResult = uploadFileToServer(String.Format(REQUEST_OOS_URI_PREFIX, apiURI, apiSessionID), dictionary, attachmentFileBytes, fileName + "." + fileExtension, "application/octet-stream");

                            // Success needs both a completed HTTP exchange and a body that parses
                            // as JSON. uploadFileToServer on its own reports success for any
                            // response body it managed to read.
                            if(uploadResult.resultStatus == WebResultConstants.RESULT_SUCCESS && uploadResult.parseResponse(WebResultConstants.RESULT_RESPONSE_TYPE_JSON))
                            {
                                JToken data = uploadResult.getJSONresponse();

                                JToken result = uploadResult.getJSONresponse().SelectToken("result");
                                JToken message = uploadResult.getJSONresponse().SelectToken("message");

                                // Only a result token equal to 'success' counts as uploaded.
                                // Otherwise the server's message becomes the detail appended to
                                // the error log, or the transport message when the reply has none.
                                if (result != null && result.ToString() == EcommerceSystemSYSAVIK.RESULT_SUCCESS)
                                {
                                    attachmentsUploaded++;
                                }
                                else
                                {
                                    if (message != null)
                                    {
                                        errorMessage = "could not be uploaded to the Ecommerce system.";
                                        innerErrorMessage = " Error: " + message?.ToString();
                                    }
                                    else
                                    {
                                        errorMessage = "could not be uploaded to the Ecommerce system.";
                                        innerErrorMessage = " Error: " + uploadResult.message;
                                    }
                                }
                            }
                            else
                            {
                                errorMessage = "could not be uploaded to the Ecommerce system due to bad response result.";
                                innerErrorMessage = " Error: " + uploadResult.message;
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        // Any exception from loading or posting is reported with this generic
                        // read-failure text; the exception's own message is not carried into the
                        // log.
                        errorMessage = "could not have its file data read for the product attachment data export.";
                    }
                }

                // An empty errorMessage after all steps is logged at DEBUG as uploaded. Any
                // failure is logged at ERROR with the adaptor key, product ID, full path and
                // server detail.
                if(errorMessage.Length > 0)
                {
                    MessageLogEvent.addMessage("Accounting Connector", "Product attachment: " + fileName + "." + fileExtension + " " + errorMessage, 
                                                                        "Adaptor key: " + adaptorKey + " Accounting Product ID:" + recordAttachment.keyProductID + " Full attachment path: " + recordAttachment.fullFilePath + innerErrorMessage, 
                                                                        MessageLogEvent.ERROR);
                }
                else
                {
                    MessageLogEvent.addMessage("Accounting Connector", "Product attachment: " + fileName + "." + fileExtension + " successfully uploaded to the Ecommerce system.",
                                                                        "Adaptor key: " + adaptorKey + " Accounting Product ID:" + recordAttachment.keyProductID + " Full attachment path: " + recordAttachment.fullFilePath,
                                                                        MessageLogEvent.DEBUG);
                }

                // Clearing both strings here is what keeps the failure-flag role of errorMessage
                // per record.
                errorMessage = "";
                innerErrorMessage = "";
            }

            // Reached after every record, so callers get success even when nothing was uploaded;
            // totalDataRecords carries the count of confirmed uploads.
            responseResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
            responseResult.totalDataRecords = attachmentsUploaded;
            responseResult.message = "Product Attachment data export completed, view logs to see how many attachment files were uploaded.";

            return responseResult;
        }
        
        // ---------------------------------------------------------------------------------------------
        // Product Catagory Image functions
        // ---------------------------------------------------------------------------------------------

        /// <summary>
        /// Uploads the contents of a Image ESD containing a set of category resources as files with CDN resource functions
        /// </summary>
        public override WebResultHTTPResponse uploadCategoryImagesToServer(Adaptor adaptor, EcommerceStandardsDocuments.ESDocumentImage imageESD, String adaptorKey, String dataTransferMode)
        {
            int imagesUploaded = 0;

            // Same flow as the product image export, except that each record is keyed by its
            // category ID and labelled 'Category' in log messages.
            WebResultHTTPResponse responseResult = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to upload the Category Image to the server.");

            foreach (EcommerceStandardsDocuments.ESDRecordImage recordImage in imageESD.dataRecords)
            {
                // The category ID is passed as keyRecordID, which uploadImageRecordToServer sends
                // in the same accounting_product_id field that product images use.
                uploadImageRecordToServer(adaptor, recordImage, adaptorKey, recordImage.keyCategoryID, "Category", EcommerceSystemSYSAVIK.IMAGE_MAX_SIZE_BYTES, EcommerceSystemSYSAVIK.IMAGE_RESIZE_SIZE_BYTES, dataTransferMode);
            }

            responseResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
            responseResult.totalDataRecords = imagesUploaded;
            responseResult.message = "Product Image data export completed, view logs to see how many image files were uploaded.";

            return responseResult;
        }
        
        // ---------------------------------------------------------------------------------------------
        // Category Tree Image functions
        // ---------------------------------------------------------------------------------------------

        public override WebResultHTTPResponse uploadCategoryTreeImagesToServer(Adaptor adaptor, EcommerceStandardsDocuments.ESDocumentImage imageESD, String adaptorKey, String dataTransferMode)
        {
            // Returns this preset connector processing error without contacting the server, so
            // callers receive a failure status for category tree images.
            WebResultHTTPResponse responseResult = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to upload the Category Tree Images to the server.");

            // NOT SUPPORTED ON SYSAVIK PLATFORM

            return responseResult;
        }

        // ---------------------------------------------------------------------------------------------
        // Generic Upload and Serialize functions
        // ---------------------------------------------------------------------------------------------
        public static WebResultHTTPResponse uploadFileToServer(String serverRequestURL, Dictionary<String, Object> keyValuePairs, byte[] file, String fileNameWithExtension, String fileType)
        {
            // Reports transport success only. Once a response body has been read, the status
            // becomes success, and the caller must parse responseBodyRaw for the server's own
            // result. Exceptions, including a wait longer than
            // FILE_UPLOAD_RESPONSE_TIMEOUT_MILLISECONDS, become a connector processing error
            // holding the exception text.
            WebResultHTTPResponse responseResult = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to upload the file to the server.");

            HttpWebResponse webResponse = null;
            StreamReader sReader = null;
            Stream responseStream = null;

            try
            {
                // The file is added under the 'file' key of the caller's dictionary, so the same
                // dictionary cannot be passed twice. Dictionary.Add throws on the duplicate key,
                // and the catch turns that into an error result.
                keyValuePairs.Add("file", new WebExportFormUploader.FileParameter(file, fileNameWithExtension, fileType));

                String userAgent = ConnectorHostConfig.CONNECTOR_HTTP_USER_AGENT;

                webResponse = WebExportFormUploader.MultipartFormDataPost(serverRequestURL, userAgent, keyValuePairs, EcommerceSystemSYSAVIK.FILE_UPLOAD_RESPONSE_TIMEOUT_MILLISECONDS);

                // The body is read as UTF-8 into responseBodyRaw, ready for the caller's
                // parseResponse.
                sReader = new StreamReader(webResponse.GetResponseStream(), System.Text.Encoding.UTF8);
                responseResult.responseBodyRaw = sReader.ReadToEnd();

                responseResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                responseResult.message = "";
            }
            catch (Exception ex)
            {
                responseResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
                responseResult.message = ex.Message;
            }
            finally
            {
                // The response is closed before its reader, and both are released whether the post
                // succeeded or threw.
                if (webResponse != null) { webResponse.Close(); webResponse = null; }
                if (sReader != null) { sReader.Close(); sReader = null; }
                if (responseStream != null) { responseStream = null; }
            }

            return responseResult;
        }

        /// <summary>
        /// Given an ESDocument data object it is POST'ed across as Json to SYSAVIK. 
        /// </summary>
        public override WebResultHTTPResponse uploadESDocument(Adaptor adaptor, object ESDocument, int timeoutSeconds, int totalRecords, String esDocumentType, bool alwaysFileStreamDocument, int connectorESDDataSetID, String dataTransferMode, String dataExportFilePath)
        {
            // Forwards only the adaptor, document, timeout, record count, type and streaming flag.
            // connectorESDDataSetID, dataTransferMode and dataExportFilePath play no part in how
            // this system receives a document.
            return uploadESDocument(adaptor, ESDocument, timeoutSeconds, totalRecords, esDocumentType, alwaysFileStreamDocument);
        }

        /// <summary>
        /// Given an ESDocument data object it is POST'ed across as Json to SYSAVIK. 
        /// </summary>
        public override WebResultHTTPResponse uploadESDocument(Adaptor adaptor, object ESDocument, int timeoutSeconds, int totalRecords, String esDocumentType, bool alwaysFileStreamDocument = false)
        {
            // Maps the document type name to a numeric import type ID. The switch matches names
            // exactly and case-sensitively, so 'Inventory' is not recognised.
            WebResultHTTPResponse responseResult = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to upload the ESD Document to the server.");

            // Zero is the 'no mapping' marker, so every import ID constant used below must be
            // non-zero for its type to be sent.
            int dataTypeIDToUpload = 0;

            switch (esDocumentType)
            {
                case "inventory":
                    dataTypeIDToUpload = EcommerceSystemSYSAVIKDataImport.DATA_IMPORT_JSON_PRODUCT_ID;
                    break;

                case "taxcode":
                    dataTypeIDToUpload = EcommerceSystemSYSAVIKDataImport.DATA_IMPORT_JSON_TAXCODE_ID;
                    break;

                case "pricelevel":
                    dataTypeIDToUpload = EcommerceSystemSYSAVIKDataImport.DATA_IMPORT_JSON_PRODUCT_PRICE_LEVEL_ID;
                    break;

                case "productpricing":
                    dataTypeIDToUpload = EcommerceSystemSYSAVIKDataImport.DATA_IMPORT_JSON_PRODUCT_PRICING_ID;
                    break;

                case "useraccount":
                    dataTypeIDToUpload = EcommerceSystemSYSAVIKDataImport.DATA_IMPORT_JSON_USER_ACCOUNT_ID;
                    break;

                case "category":
                    dataTypeIDToUpload = EcommerceSystemSYSAVIKDataImport.DATA_IMPORT_JSON_PRODUCT_CATEGORY_ID;
                    break;

                case "productflag":
                    dataTypeIDToUpload = EcommerceSystemSYSAVIKDataImport.DATA_IMPORT_JSON_PRODUCT_FLAG_ID;
                    break;
                
                case "productkit":
                    dataTypeIDToUpload = EcommerceSystemSYSAVIKDataImport.DATA_IMPORT_JSON_PRODUCT_KIT_ID;
                    break;
                
                case "productstock":
                    dataTypeIDToUpload = EcommerceSystemSYSAVIKDataImport.DATA_IMPORT_JSON_PRODUCT_STOCK_ID;
                    break;

                case "salesrep":
                    dataTypeIDToUpload = EcommerceSystemSYSAVIKDataImport.DATA_IMPORT_JSON_SALESREP_ID;
                    break;
                case "accountaddress":
                    dataTypeIDToUpload = EcommerceSystemSYSAVIKDataImport.DATA_IMPORT_JSON_USER_ACCOUNT_ADDRESS;
                    break;
                
                case "productalternatecode":
                    dataTypeIDToUpload = EcommerceSystemSYSAVIKDataImport.DATA_IMPORT_JSON_PRODUCT_ALTERNATE_ID;
                    break;
               
                case "productquantitypricing":
                    dataTypeIDToUpload = EcommerceSystemSYSAVIKDataImport.DATA_IMPORT_JSON_PRODUCT_PRICING_QUANTITY_ID;
                    break;
               
                case "productaccountpricing":
                    dataTypeIDToUpload = EcommerceSystemSYSAVIKDataImport.DATA_IMPORT_JSON_PRODUCT_PRICING_ACCOUNT_ID;
                    break;

                case "warehouse":
                    dataTypeIDToUpload = EcommerceSystemSYSAVIKDataImport.DATA_IMPORT_JSON_PRODUCT_WAREHOUSE_ID;
                    break;

                case "productattribute":
                    dataTypeIDToUpload = EcommerceSystemSYSAVIKDataImport.DATA_IMPORT_JSON_PRODUCT_ATTRIBUTE_ID;
                    break;

                case "useraccountproductcontract":
                    dataTypeIDToUpload = EcommerceSystemSYSAVIKDataImport.DATA_IMPORT_JSON_USER_ACCOUNT_CONTRACT_ID;
                    break;
                
                case "productcombination":
                    dataTypeIDToUpload = EcommerceSystemSYSAVIKDataImport.DATA_IMPORT_JSON_PRODUCT_COMBINATION_ID;
                    break;
                
                case "exportitemrelation":
                    dataTypeIDToUpload = EcommerceSystemSYSAVIKDataImport.DATA_IMPORT_JSON_PRODUCT_RELATION_ID;
                    break;

                case "exportitemgroup":
                    dataTypeIDToUpload = EcommerceSystemSYSAVIKDataImport.DATA_IMPORT_JSON_PRODUCT_GROUP_ID;
                    break;

                case "exportsellunit":
                    dataTypeIDToUpload = EcommerceSystemSYSAVIKDataImport.DATA_IMPORT_JSON_SELL_UNIT_ID;
                    break;

                case "exportsurcharge":
                    dataTypeIDToUpload = EcommerceSystemSYSAVIKDataImport.DATA_IMPORT_JSON_SURCHARGE_ID;
                    break;

                case "exportpaymenttype":
                    dataTypeIDToUpload = EcommerceSystemSYSAVIKDataImport.DATA_IMPORT_JSON_PAYMENT_TYPE_ID;
                    break;

                case "exportmaker":
                    dataTypeIDToUpload = EcommerceSystemSYSAVIKDataImport.DATA_IMPORT_JSON_MAKER_ID;
                    break;

                case "exportmakermodel":
                    dataTypeIDToUpload = EcommerceSystemSYSAVIKDataImport.DATA_IMPORT_JSON_MAKER_MODEL_ID;
                    break;

                case "exportmakermodelmapping":
                    dataTypeIDToUpload = EcommerceSystemSYSAVIKDataImport.DATA_IMPORT_JSON_MAKER_MODEL_MAPPING_ID;
                    break;

                case "exportcurrencyexchangerate":
                    dataTypeIDToUpload = EcommerceSystemSYSAVIKDataImport.DATA_IMPORT_JSON_CURRENCY_EXCHANGE_RATE_ID;
                    break;

                case "exportcustomeraccountcontact":
                    dataTypeIDToUpload = EcommerceSystemSYSAVIKDataImport.DATA_IMPORT_JSON_CUSTOMER_ACCOUNT_CONTACT;
                    break;

            }

            if (dataTypeIDToUpload != 0)
            {
                // The import ID goes into the query string after the push_import_data action; for
                // example, type 'taxcode' sends import_type_id equal to
                // DATA_IMPORT_JSON_TAXCODE_ID. The document itself becomes the POST body, and from
                // here it is always gzip-compressed.
                String fullGenResultURL = String.Format(REQUEST_OOS_API_REST_ACTION_URI_PREFIX, apiURI, apiSessionID, HttpUtility.UrlEncode(projectKey)) + @"push_import_data&import_type_id=" + dataTypeIDToUpload;
                responseResult = uploadJSONtoServer(fullGenResultURL, ESDocument, true, timeoutSeconds, totalRecords, alwaysFileStreamDocument);
            }
            else
            {
                // Unmapped types never reach the network and come back as a data source invalid
                // data result.
                responseResult = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_DATA_SOURCE_INVALID_DATA, "The data export is not supported by the SYSAVIK Ecommerce platform");
            }

            return responseResult;
        }

        /// <summary>
        /// Given an ESDocument data object it is POST'ed across as Json to SYSAVIK. 
        /// </summary>
        public static WebResultHTTPResponse uploadJSONtoServer(String serverRequestURL, object jsonData, bool compressDataToGZIP, int timeoutSeconds, int recordCount, bool alwaysFileStreamDocument)
        {
            // Serializes the object with Json.NET, skipping null values, into the POST body and
            // then interprets the JSON reply. Only a reply with both result and message present,
            // and result equal to 'success', yields success.
            WebResultHTTPResponse responseResult = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to upload the JSON data to the server.");

            HttpWebRequest webRequest = null;
            HttpWebResponse webResponse = null;
            StreamReader sReader = null;
            Stream responseStream = null;

            try
            {
                webRequest = (HttpWebRequest)WebRequest.Create(serverRequestURL);
                webRequest.ContentType = "application/json; charset=utf-8";
                webRequest.Method = "POST";
                // timeoutSeconds is converted to milliseconds; for example, 600 gives 600000. The
                // timeout message further down quotes the original seconds value.
                webRequest.Timeout = timeoutSeconds * 1000;
                webRequest.UserAgent = ConnectorHostConfig.CONNECTOR_HTTP_USER_AGENT;
                WebHeaderCollection headers = webRequest.Headers;

                // The header only declares the encoding, so the body must really be gzip. Both
                // branches below produce gzip whenever this flag is true.
                if (compressDataToGZIP)
                {
                    headers.Add("Content-Encoding: gzip");
                }

                // stOut wraps the request stream for the uncompressed path. The compressed paths
                // write through a GZipStream opened over GetRequestStream() instead.
                using (StreamWriter stOut = new StreamWriter(webRequest.GetRequestStream()))
                {
                    // The comparison is strictly greater than
                    // MAX_JSON_RECORDS_BEFORE_FILE_STREAMING. recordCount is whatever the caller
                    // reports; it is not counted from the document.
                    if (recordCount > EcommerceSystemSYSAVIK.MAX_JSON_RECORDS_BEFORE_FILE_STREAMING || alwaysFileStreamDocument)
                    {
                        // Large number of records or a streamable document request, instead of serializing all the objects fully in memory, create temporary files
                        // on the filesystem to store the JSON in.. stream the JSON to file and then once complete stream the file in chunks to the server. First layer of GZIP compression will occur during
                        // this file stream to server.

                        String tmpRequestJSONFile = LocalDatabaseConnector.LOCALDBFOLDERPATH + "json_export_data_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".js";

                        // The document is fully serialized to disk, and the writers are closed,
                        // before the file is reopened for reading, so the whole JSON is on disk
                        // when sending starts. The file name carries a timestamp to the second and
                        // sits in the local database folder.
                        using (FileStream fs = File.OpenWrite(tmpRequestJSONFile))
                        {
                            using (StreamWriter sw = new StreamWriter(fs))
                            {
                                using (JsonWriter jw = new JsonTextWriter(sw))
                                {
                                    JsonSerializer ser = new JsonSerializer();
                                    ser.NullValueHandling = NullValueHandling.Ignore;
                                    ser.MissingMemberHandling = MissingMemberHandling.Ignore;
                                    ser.Serialize(jw, jsonData);
                                }
                            }
                        }

                        // This branch writes through a GZipStream whatever compressDataToGZIP
                        // says. Because leaveOpen is false, disposing the GZipStream writes the
                        // gzip trailer and closes the request stream.
                        using (GZipStream gzout = new GZipStream(webRequest.GetRequestStream(), CompressionMode.Compress, false))
                        {
                            using (FileStream fs = File.OpenRead(tmpRequestJSONFile))
                            {
                                long pos = 0;

                                // The 64 MiB buffer holds 67,108,864 bytes. The loop copies until
                                // the bytes read reach the file length, so a 150 MiB file takes
                                // three reads of 64, 64 and 22 MiB.
                                byte[] buffer = new byte[1024 * 1024 * 64];

                                while (pos < fs.Length)
                                {
                                    int read = fs.Read(buffer, 0, buffer.Length);
                                    gzout.Write(buffer, 0, read);
                                    pos += read;
                                }
                            }
                        }

                        // The temporary file is removed after the compressed copy to the request
                        // has finished.
                        File.Delete(tmpRequestJSONFile);
                    }
                    else
                    {
                        // Just a simple request, do serial serialization to a memory buffer and then send out to the server..

                        using (MemoryStream ms = new MemoryStream())
                        {
                            // The smaller-document path builds the whole JSON in a MemoryStream
                            // before any of it is sent.
                            using (StreamWriter sw = new StreamWriter(ms))
                            {
                                using (JsonWriter jw = new JsonTextWriter(sw))
                                {
                                    JsonSerializer ser = new JsonSerializer();
                                    ser.NullValueHandling = NullValueHandling.Ignore;
                                    ser.MissingMemberHandling = MissingMemberHandling.Ignore;
                                    ser.Serialize(jw, jsonData);

                                    // Flushing pushes the JsonTextWriter and StreamWriter buffers
                                    // into the MemoryStream; without it, ms.ToArray() could return
                                    // a truncated or empty document.
                                    jw.Flush();

                                    if (compressDataToGZIP)
                                    {
                                        using (GZipStream gzout = new GZipStream(webRequest.GetRequestStream(), CompressionMode.Compress, false))
                                        {
                                            // Activate the GZIP stream and dump the memory stream content into it and fire it out to the webserver via the HTTP request, GZIP support will be automatic.
                                            byte[] buffer = ms.ToArray();
                                            // The whole serialized buffer is compressed in one
                                            // write. Disposing the GZipStream finishes the gzip
                                            // data and closes the request stream.
                                            gzout.Write(buffer, 0, buffer.Length);
                                        }
                                    }
                                    else
                                    {
                                        // Normal uncompressed JSON

                                        StreamReader sr = new StreamReader(ms, System.Text.Encoding.UTF8);
                                        // The uncompressed body is decoded back into a string and
                                        // written through stOut, whose own encoding produces the
                                        // bytes that are actually sent.
                                        string str = System.Text.Encoding.Default.GetString(ms.ToArray());
                                        sr.Close();
                                        stOut.Write(str);
                                    }

                                }
                            }
                        }
                    }
                    
                    stOut.Flush();
                    stOut.Close();
                }
                
                // Waiting for the response is also bounded by the request timeout. A timeout
                // surfaces as a WebException with status Timeout and is reported with the seconds
                // value.
                webResponse = (HttpWebResponse)webRequest.GetResponse();
                sReader = new StreamReader(webResponse.GetResponseStream(), System.Text.Encoding.UTF8);
                responseResult.responseBodyRaw = sReader.ReadToEnd();

                if (responseResult.parseResponse(WebResultConstants.RESULT_RESPONSE_TYPE_JSON))
                {
                    JToken result = responseResult.getJSONresponse().SelectToken("result");
                    JToken result_code = responseResult.getJSONresponse().SelectToken("result_code");
                    JToken message = responseResult.getJSONresponse().SelectToken("message");

                    // Both result and message must be present for the reply to be judged. A reply
                    // that has only a message becomes invalid data carrying that message.
                    if(result != null && message != null)
                    {
                        if (result.ToString() == EcommerceSystemSYSAVIK.RESULT_SUCCESS)
                        {
                            responseResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                            responseResult.message = "The data has been successfully uploaded.";
                        }
                        else
                        {
                            // ERROR OCCURRED
                            responseResult.resultStatus = WebResultConstants.RESULT_ERROR;
                            responseResult.message = "An error occurred whilst trying to upload the data. Error message: " + message.ToString();
                        }
                    }
                    else
                    {
                        if(message != null)
                        {
                            responseResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                            responseResult.message = message.ToString();
                        }
                        else
                        {
                            responseResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                            responseResult.message = "Unable to understand the server response after uploading the data to the Ecommerce system.";
                        }
                    }
                }
                else
                {
                    // resultStatus stays at the preset connector processing error here; only the
                    // message is replaced.
                    responseResult.message = "Unable to understand the server response after uploading the data to the server since its response was not in the JSON data format.";
                }


            }
            catch (WebException ex)
            {
                responseResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;

                // A timeout gets a message naming the configured seconds. Other web failures, such
                // as HTTP error statuses, pass the exception message through.
                if (ex.Status == WebExceptionStatus.Timeout)
                {
                    responseResult.message = "The data import was aborted since it was taking too long for the server to return a success response. Timed out after: " + timeoutSeconds.ToString() + " seconds";
                }
                else
                {
                    responseResult.message = ex.Message;
                }
            }
            catch (Exception ex)
            {
                responseResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
                responseResult.message = ex.Message;
            }
            finally
            {
                // Abort runs even after a completed exchange to release the connection; the
                // response and reader are closed after it.
                if (webRequest != null) { webRequest.Abort(); webRequest = null; }
                if (webResponse != null) { webResponse.Close(); webResponse = null; }
                if (sReader != null) { sReader.Close(); sReader = null; }
                if (responseStream != null) { responseStream = null; }
            }

            return responseResult;
        }


        // ---------------------------------------------------------------------------------------------
        // Image Record Exporter helper function.
        // ---------------------------------------------------------------------------------------------
        private WebResultHTTPResponse uploadImageRecordToServer(Adaptor adaptor, EcommerceStandardsDocuments.ESDRecordImage imageRecord, String adaptorKey, String keyRecordID, String recordTypeLabel,
                                                                        int imageMaxSizeBytes, int imageResizeBytes, String dataTransferMode)
        {
            // Handles one image record. It checks the record, loads its bytes, and skips the post
            // when an incremental export finds the image unchanged in the adaptor cache; otherwise
            // it uploads the image, caches its hash and logs the outcome. The result is success
            // for uploaded or skipped images and RESULT_ERROR with the reason for failures.
            // Extensions are compared in upper case, so 'jpg' and 'Jpg' pass while 'bmp' is
            // refused.
            String[] validExtensions = new String[] { "JPG", "JPEG", "GIF", "GIFF", "PNG" };

            String errorMessage = "";
            String innerErrorMessage = "";

            bool imageExportable = true;

            String imageMD5Hash = "";
            bool imageRecordMatchesCache = false;
            bool imageUploadedSuccessfully = false;

            WebResultHTTPResponse responseResult = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to upload the " + recordTypeLabel + " Image to the server.");

            imageExportable = true;
            bool isURLFilePath = false;

            // A blank extension becomes an empty string, which fails the valid-extension test for
            // local files. The file name falls back to the image ID, just as attachments fall back
            // to their ID.
            String fileExtension = !string.IsNullOrWhiteSpace(imageRecord.imageFileExtension) ? imageRecord.imageFileExtension : "";
            String fileName = String.IsNullOrWhiteSpace(imageRecord.imageFileName) ? imageRecord.keyImageID : imageRecord.imageFileName;

            // URL images skip the extension, existence and size checks here and go straight to
            // prepareImage. fullFilePath must be non-null for ToLower to succeed.
            if (imageRecord.imageFullFilePath.ToLower().StartsWith("http://".ToLower()) || imageRecord.imageFullFilePath.ToLower().StartsWith("https://".ToLower()))
            {
                isURLFilePath = true;
            }

            if (!isURLFilePath)
            {
                // fileExtension cannot be null after the assignment above, so list membership
                // alone decides.
                if (fileExtension == null || !validExtensions.Contains(fileExtension.ToUpper()))
                {
                    errorMessage = "could not be exported since its file extension is not jpg, gif or png.";
                    imageExportable = false;
                }
            }

            if (imageExportable)
            {
                if (!isURLFilePath)
                {
                    if (!File.Exists(imageRecord.imageFullFilePath))
                    {
                        errorMessage = "could not be found during a " + recordTypeLabel + " Images data export. Please check the filesystem and data source settings.";
                        imageExportable = false;
                    }
                }
            }

            if (imageExportable)
            {
                if (File.Exists(imageRecord.imageFullFilePath))
                {
                    // Strictly greater than the limit fails. The message says 20MB because both
                    // callers pass IMAGE_MAX_SIZE_BYTES as the limit.
                    if (new FileInfo(imageRecord.imageFullFilePath).Length > imageMaxSizeBytes)
                    {
                        errorMessage = "has a filesize too big to be included in the " + recordTypeLabel + " images data export. Please resize the image to be under 20MB.";
                        imageExportable = false;
                    }
                }
            }

            if (imageExportable)
            {
                String mimeType;

                // Returns the bytes to upload and, through out parameters, the MIME type, the
                // final extension, an error message and an MD5 hash; fileExtension and
                // errorMessage are overwritten by it. A null result skips the upload, and whatever
                // errorMessage it set then decides the logged outcome.
                byte[] resourceFileBytes = EcommerceSystem.prepareImage(imageRecord.imageFullFilePath, fileName, fileExtension, adaptorKey, keyRecordID, recordTypeLabel, imageMaxSizeBytes, imageResizeBytes, out mimeType, out fileExtension, out errorMessage, out imageMD5Hash);

                if (resourceFileBytes != null)
                {
                    // Only the two incremental modes consult the cache. In any other mode
                    // imageRecordMatchesCache stays false and the image is uploaded.
                    if (dataTransferMode == WebResultConstants.ESD_DATA_MODE_INCREMENT || dataTransferMode == WebResultConstants.ESD_DATA_MODE_INCREMENT_IF_AVAILABLE)
                    {
                        imageRecordMatchesCache = AdaptorESDCacher.doesImageRecordMatchCache(adaptor.connectorAdaptorID, EcommerceSystem.ECOMMERCE_SYSTEM_ID_SYSAVIK, resourceFileBytes, imageRecord, 16, imageMD5Hash);
                    }

                    // Example: in increment mode an unchanged image matches the cache, so nothing
                    // is posted, and with no error set the record is logged as ignored. A changed
                    // image, or any non-incremental mode, is posted.
                    if(imageRecordMatchesCache == false || dataTransferMode == WebResultConstants.ESD_DATA_MODE_COMPLETE)
                    {

                        MessageLogEvent.addMessage("Accounting Connector", recordTypeLabel + " image: " + fileName + "." + fileExtension + " attempting to be uploaded to the server.", "Adaptor key: " + adaptorKey + " Key " + recordTypeLabel + " ID:" + keyRecordID, MessageLogEvent.DEBUG);

                        Dictionary<String, object> dictionary = new Dictionary<String, object>();
                        dictionary.Add("command", "upload_item");
                        dictionary.Add("savefile", fileName);
                        dictionary.Add("savefileext", "." + fileExtension);
                        // saveid is the image folder key stored by createServerSession. Category
                        // images use the same folder, action name and accounting_product_id field
                        // as product images, with keyRecordID holding the category ID.
                        dictionary.Add("saveid", apiSessionProductImageFolderKey);
                        dictionary.Add("follow", "util_api_rest");
                        dictionary.Add("util_api_rest_action", "upload_product_image");
                        dictionary.Add("accounting_product_id", keyRecordID);
                        dictionary.Add("accounting_product_image_id", imageRecord.keyImageID);

                        // ordering is always sent. isPrimary is sent only when not null, and title
                        // and description only when non-blank, so absent values are left out of
                        // the form rather than sent empty.
                        dictionary.Add("ordering", imageRecord.ordering);

                        if (imageRecord.isPrimary != null)
                        {
                            dictionary.Add("isPrimary", imageRecord.isPrimary);
                        }
                        if (!String.IsNullOrWhiteSpace(imageRecord.title))
                        {
                            dictionary.Add("image_title", imageRecord.title);
                        }
                        if (!String.IsNullOrWhiteSpace(imageRecord.description))
                        {
                            dictionary.Add("image_description", imageRecord.description);
                        }

                        // Unlike attachments, images are posted with the MIME type that
                        // prepareImage reported.
                        WebResultHTTPResponse uploadResult = uploadFileToServer(String.Format(REQUEST_OOS_URI_PREFIX, apiURI, apiSessionID), dictionary, resourceFileBytes, fileName + "." + fileExtension, mimeType);

                        if (uploadResult.resultStatus == WebResultConstants.RESULT_SUCCESS && uploadResult.parseResponse(WebResultConstants.RESULT_RESPONSE_TYPE_JSON))
                        {
                            JToken data = uploadResult.getJSONresponse();

                            JToken result = uploadResult.getJSONresponse().SelectToken("result");
                            JToken message = uploadResult.getJSONresponse().SelectToken("message");

                            // Exact string comparison with RESULT_SUCCESS; any other result, or a
                            // missing one, goes to the error branch.
                            if (result != null && result.ToString() == EcommerceSystemSYSAVIK.RESULT_SUCCESS)
                            {
                                imageUploadedSuccessfully = true;

                                // The cache entry is written only after the server confirms
                                // success, so only confirmed uploads are recorded. A failure to
                                // write the cache is logged at DEBUG and does not turn the upload
                                // into an error.
                                WebResult uploadCacheResponseResult = AdaptorESDCacher.cacheImageRecord(adaptor.connectorAdaptorID, EcommerceSystem.ECOMMERCE_SYSTEM_ID_SYSAVIK, imageRecord, 16, imageMD5Hash, true);

                                if (uploadCacheResponseResult.resultStatus != WebResultConstants.RESULT_SUCCESS)
                                {
                                    MessageLogEvent.addMessage("Accounting Connector", recordTypeLabel + " image: " + fileName + "." + fileExtension + " failed to be stored within the adaptor's cache.", "Error: " + uploadCacheResponseResult.message + "Adaptor ID: " + adaptor.connectorAdaptorID.ToString() + " Key " + recordTypeLabel + " ID:" + keyRecordID + " Full image path: " + imageRecord.imageFullFilePath, MessageLogEvent.DEBUG);
                                }
                            }
                            else
                            {
                                // A non-success reply logs the server's message when it has one,
                                // and otherwise the transport message.
                                if (message != null)
                                {
                                    errorMessage = "could not be uploaded to the Ecommerce system.";
                                    innerErrorMessage = " Error: " + message?.ToString();
                                }
                                else
                                {
                                    errorMessage = "could not be uploaded to the Ecommerce system.";
                                    innerErrorMessage = " Error: " + uploadResult.message;
                                }
                            }
                        }
                        else
                        {
                            errorMessage = "could not be uploaded to the Ecommerce system.";
                            innerErrorMessage = " Error: " + uploadResult.message;
                        }
                    }
                }
            }

            // Failures are logged at ERROR with the key, full path and server detail appended,
            // while the returned result carries only the short reason.
            if (errorMessage.Length > 0)
            {
                MessageLogEvent.addMessage("Accounting Connector", recordTypeLabel + " Image: " + fileName + "." + fileExtension + " " + errorMessage,
                                                                            "Adaptor key: " + adaptorKey + " Key " + recordTypeLabel + " ID:" + keyRecordID + " Full image path: " + imageRecord.imageFullFilePath + innerErrorMessage,
                                                                            MessageLogEvent.ERROR);
                
                responseResult.message = errorMessage;
                responseResult.resultStatus = WebResultConstants.RESULT_ERROR;
            }
            else
            {
                // No error and no upload means either the cache matched or the image had no bytes
                // and no error; both cases are logged as ignored.
                if (imageUploadedSuccessfully)
                { 
                    MessageLogEvent.addMessage("Accounting Connector", recordTypeLabel + " image: " + fileName + "." + fileExtension + " successfully uploaded to the server.",
                                                                        "Adaptor key: " + adaptorKey + " Key " + recordTypeLabel + " ID:" + keyRecordID + " Full image path: " + imageRecord.imageFullFilePath,
                                                                        MessageLogEvent.DEBUG);
                }
                else
                {
                    MessageLogEvent.addMessage("Accounting Connector", recordTypeLabel + " image: " + fileName + "." + fileExtension + " ignored being uploaded to the server since it hasn't changed since last export.",
                                                                        "Adaptor key: " + adaptorKey + " Key " + recordTypeLabel + " ID:" + keyRecordID + " Full image path: " + imageRecord.imageFullFilePath,
                                                                        MessageLogEvent.DEBUG);
                }

                responseResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                responseResult.message = "";
            }

            return responseResult;
        }
        // ---------------------------------------------------------------------------------------------
        // Session functions
        // ---------------------------------------------------------------------------------------------

        public WebResultHTTPResponse createServerSession(int sessionRequestTimeoutMilliseconds)
        {
            // Fire out a create session call, this will provide a session ID and necessary folder keys.
            
            WebResultHTTPResponse responseResult = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to create a server session with SYSAVIK. Please check the adaptor's SYSAVIK credentials.");

            HttpWebRequest webRequest = null;
            HttpWebResponse webResponse = null;
            StreamReader sReader = null;
            Stream responseStream = null;

            try
            {
                // The session call carries no session ID (an empty {1}) and sends the login ID and
                // password URL-encoded as user and pass. For example, a password 'a&b' is sent as
                // pass=a%26b, so the ampersand cannot split the query.
                webRequest = (HttpWebRequest)WebRequest.Create(String.Format(REQUEST_OOS_API_REST_ACTION_URI_PREFIX, apiURI, "", HttpUtility.UrlEncode(projectKey)) + "create_user_session" + "&user=" + HttpUtility.UrlEncode(userLoginID) + "&pass=" + HttpUtility.UrlEncode(userPassword));
                webRequest.UserAgent = ConnectorHostConfig.CONNECTOR_HTTP_USER_AGENT;
                // Bounds the wait for the reply. A timeout or an HTTP error status ends up in the
                // catch as a connector processing error with the exception text.
                webRequest.Timeout = sessionRequestTimeoutMilliseconds;

                // Attempt to send request out
                webResponse = (HttpWebResponse)webRequest.GetResponse();
                sReader = new StreamReader(webResponse.GetResponseStream(), System.Text.Encoding.UTF8);
                responseResult.responseBodyRaw = sReader.ReadToEnd();

                if (responseResult.parseResponse(WebResultConstants.RESULT_RESPONSE_TYPE_JSON))
                {
                    JToken result = responseResult.getJSONresponse().SelectToken("result");
                    JToken result_code = responseResult.getJSONresponse().SelectToken("result_code");
                    JToken message = responseResult.getJSONresponse().SelectToken("message");
                    JToken api_version = responseResult.getJSONresponse().SelectToken("api_version");

                    JToken jsessionid = responseResult.getJSONresponse().SelectToken("jsessionid");
                    JToken product_image_folder_key = responseResult.getJSONresponse().SelectToken("product_image_folder_key");
                    JToken product_attachment_folder_key = responseResult.getJSONresponse().SelectToken("product_attachment_folder_key");
                    
                    // All five tokens must be present before the reply is used. A reply missing
                    // either folder key is treated as invalid data even when result is 'success',
                    // and the stored session stays unchanged.
                    if (result != null && jsessionid != null && product_image_folder_key != null && product_attachment_folder_key != null && message != null)
                    {
                        if (result.ToString() == EcommerceSystemSYSAVIK.RESULT_SUCCESS)
                        {
                            // The three fields are replaced together, so uploads after this call
                            // use a matching session ID and folder keys.
                            this.apiSessionID = jsessionid.ToString();
                            this.apiSessionProductImageFolderKey = product_image_folder_key.ToString();
                            this.apiSessionProductAttachmentFolderKey = product_attachment_folder_key.ToString();

                            responseResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                            responseResult.message = "A session has been successfully made for the adaptor.";
                        }
                        else
                        {
                            // ERROR OCCURRED
                            responseResult.resultStatus = WebResultConstants.RESULT_ERROR;
                            responseResult.message = "A session could not be made for the adaptor. Error message: " + message?.ToString();
                        }
                    }
                    else
                    {
                        if (message != null)
                        {
                            responseResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                            responseResult.message = message.ToString();
                        }
                        else
                        {
                            responseResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                            responseResult.message = "Unable to understand the server response whilst trying to make a connection to the Ecommerce system.";
                        }
                    }
                }
                else
                {
                    // A non-JSON reply keeps the preset processing-error status and gets a more
                    // specific message.
                    responseResult.message = "Unable to understand the server response whilst trying to make a connection to the Ecommerce system. Server response could not be parsed when create the server session.";
                }
            }
            catch (Exception ex)
            {
                responseResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
                responseResult.message = ex.Message;
            }
            finally
            {
                if (webRequest != null) { webRequest.Abort(); webRequest = null; }
                if (webResponse != null) { webResponse.Close(); webResponse = null; }
                if (sReader != null) { sReader.Close(); sReader = null; }
                if (responseStream != null) { responseStream = null; }
            }
            
            return responseResult;
        }

        /// <summary>
        /// Uses the 20-second SESSION_REQUEST_TIMEOUT_MILLESECONDS for both the validation call and
        /// any create call.
        /// </summary>
        public override WebResultHTTPResponse checkCreateServerSession()
        {
            return checkCreateServerSession(EcommerceSystemSYSAVIK.SESSION_REQUEST_TIMEOUT_MILLESECONDS);
        }

        /// <summary>
        /// Validates the stored session when there is one, and creates a new session only when none
        /// is stored or the server answers session_valid with something other than 'Y'. If the
        /// validation call itself fails (a network error, a non-JSON reply or a non-success
        /// result), that error is returned, no new session is created, and the stored ID is kept.
        /// </summary>
        public WebResultHTTPResponse checkCreateServerSession(int sessionRequestTimeoutMilliseconds)
        {
            // Attempt to create a new session from available credentials or validate the connection for a running session instance.

            WebResultHTTPResponse responseResult = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to check on creating a server session to SYSAVIK. No message given when creating the SYSAVIK session.");

            HttpWebRequest webRequest = null;
            HttpWebResponse webResponse = null;
            StreamReader sReader = null;
            Stream responseStream = null;

            bool sessionIsInvalid = false;

            if (!string.IsNullOrWhiteSpace(apiSessionID))
            {
                try
                {
                    // validate_user_session places the stored session ID in the jsessionid slot
                    // and sends no credentials.
                    webRequest = (HttpWebRequest)WebRequest.Create(String.Format(REQUEST_OOS_API_REST_ACTION_URI_PREFIX, apiURI, apiSessionID, HttpUtility.UrlEncode(projectKey)) + "validate_user_session");
                    webRequest.UserAgent = ConnectorHostConfig.CONNECTOR_HTTP_USER_AGENT;
                    webRequest.Timeout = sessionRequestTimeoutMilliseconds;

                    // Attempt to send request out
                    webResponse = (HttpWebResponse)webRequest.GetResponse();
                    sReader = new StreamReader(webResponse.GetResponseStream(), System.Text.Encoding.UTF8);
                    responseResult.responseBodyRaw = sReader.ReadToEnd();

                    if (responseResult.parseResponse(WebResultConstants.RESULT_RESPONSE_TYPE_JSON))
                    {
                        JToken result = responseResult.getJSONresponse().SelectToken("result");
                        JToken result_code = responseResult.getJSONresponse().SelectToken("result_code");
                        JToken message = responseResult.getJSONresponse().SelectToken("message");
                        JToken api_version = responseResult.getJSONresponse().SelectToken("api_version");

                        JToken jsessionid = responseResult.getJSONresponse().SelectToken("jsessionid");
                        JToken sesssion_valid = responseResult.getJSONresponse().SelectToken("session_valid");

                        // session_valid must be present along with result, jsessionid and message;
                        // the jsessionid token is required, but its value is not stored.
                        if (result != null && jsessionid != null && message != null && sesssion_valid != null)
                        {
                            if (result.ToString() == EcommerceSystemSYSAVIK.RESULT_SUCCESS)
                            {
                                // Any value other than exactly 'Y', such as 'N' or 'y', clears the
                                // stored ID and marks the session for recreation below. The
                                // success status set here is then replaced by
                                // createServerSession's result.
                                if (sesssion_valid.ToString() != "Y")
                                {
                                    apiSessionID = "";
                                    sessionIsInvalid = true;
                                }

                                responseResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                                responseResult.message = "A session has been successfully checked for the adaptor.";
                            }
                            else
                            {
                                // ERROR OCCURRED
                                responseResult.resultStatus = WebResultConstants.RESULT_ERROR;
                                responseResult.message = "A session could not be checked for the adaptor. Error message: " + message?.ToString();
                            }
                        }
                        else
                        {
                            if (message != null)
                            {
                                responseResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                                responseResult.message = message.ToString();
                            }
                            else
                            {
                                responseResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                                responseResult.message = "Unable to understand the server response whilst trying to make a connection to the Ecommerce system. No message given when checking the server session.";
                            }
                        }
                    }
                    else
                    {
                        responseResult.message = "Unable to understand the server response whilst trying to make a connection to the Ecommerce system. Server response could not be parsed when checking the server session.";
                    }
                }
                catch (Exception ex)
                {
                    responseResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
                    responseResult.message = ex.Message;
                }
                finally
                {
                    if (webRequest != null) { webRequest.Abort(); webRequest = null; }
                    if (webResponse != null) { webResponse.Close(); webResponse = null; }
                    if (sReader != null) { sReader.Close(); sReader = null; }
                    if (responseStream != null) { responseStream = null; }
                }
            }
            else
            {
                // No session yet, make one.
                sessionIsInvalid = true;
            }

            // The result of createServerSession replaces the validation result, so callers see
            // whether the new session was made.
            if(sessionIsInvalid)
            {
                // create a new session with available credentials.
                responseResult = createServerSession(sessionRequestTimeoutMilliseconds);
            }

            return responseResult;
        }

        /// <summary>
        /// Destroys the given session using only its parameters and leaves instance state
        /// untouched, so it can end a session whose ID is held elsewhere. No timeout is set, so the
        /// HttpWebRequest default applies.
        /// </summary>
        public static WebResultHTTPResponse terminateServerSession(String projectURI, String projectPort, String projectKey, String sessionID)
        {
            WebResultHTTPResponse responseResult = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to terminate server session with SYSAVIK. Please check the adaptor's SYSAVIK credentials.");

            HttpWebRequest webRequest = null;
            HttpWebResponse webResponse = null;
            StreamReader sReader = null;
            Stream responseStream = null;

            try
            {
                // The session to end goes in the jsessionid slot, followed by the
                // destroy_user_session action.
                webRequest = (HttpWebRequest)WebRequest.Create(String.Format(REQUEST_OOS_API_REST_ACTION_URI_PREFIX, projectURI, sessionID, HttpUtility.UrlEncode(projectKey)) + "destroy_user_session");
                webRequest.UserAgent = ConnectorHostConfig.CONNECTOR_HTTP_USER_AGENT;

                // Attempt to send request out
                webResponse = (HttpWebResponse)webRequest.GetResponse();
                sReader = new StreamReader(webResponse.GetResponseStream(), System.Text.Encoding.UTF8);
                responseResult.responseBodyRaw = sReader.ReadToEnd();

                if (responseResult.parseResponse(WebResultConstants.RESULT_RESPONSE_TYPE_JSON))
                {
                    JToken result = responseResult.getJSONresponse().SelectToken("result");
                    JToken result_code = responseResult.getJSONresponse().SelectToken("result_code");
                    JToken message = responseResult.getJSONresponse().SelectToken("message");
                    JToken api_version = responseResult.getJSONresponse().SelectToken("api_version");
                    
                    // Judged like the other calls: result and message are required, and the
                    // outcome is success only when result is 'success'.
                    if (result != null && message != null)
                    {
                        if (result.ToString() == EcommerceSystemSYSAVIK.RESULT_SUCCESS)
                        {
                            responseResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                            responseResult.message = "The session has been successfully terminated.";
                        }
                        else
                        {
                            // ERROR OCCURRED
                            responseResult.resultStatus = WebResultConstants.RESULT_ERROR;
                            responseResult.message = "The session could not be terminated. Error message: " + message?.ToString();
                        }
                    }
                    else
                    {
                        if (message != null)
                        {
                            responseResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                            responseResult.message = message.ToString();
                        }
                        else
                        {
                            responseResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                            responseResult.message = "Unable to understand the server response whilst trying to terminate the session.";
                        }
                    }
                }
                else
                {
                    responseResult.message = "Unable to understand the server response whilst trying to terminate the session. Server response could not be parsed.";
                }
            }
            catch (Exception ex)
            {
                responseResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
                responseResult.message = ex.Message;
            }
            finally
            {
                if (webRequest != null) { webRequest.Abort(); webRequest = null; }
                if (webResponse != null) { webResponse.Close(); webResponse = null; }
                if (sReader != null) { sReader.Close(); sReader = null; }
                if (responseStream != null) { responseStream = null; }
            }

            return responseResult;
        }

        /// <summary>
        /// Ends the session held in apiSessionID. The field is not cleared afterwards, so a later
        /// checkCreateServerSession validates the ended ID and opens a new session if the server
        /// reports it invalid.
        /// </summary>
        public WebResultHTTPResponse terminateServerSession()
        {
            return terminateServerSession(apiURI, apiPort.ToString(), projectKey, apiSessionID);
        }

        /// <summary>
        /// Checks credentials by opening a throwaway session with the given values, without using
        /// this instance's settings or session. When that succeeds, the new session is ended at
        /// once. The folder keys in the reply are not stored; only the success or error result is
        /// returned.
        /// </summary>
        public static WebResultHTTPResponse testConnectionCredentials(String projectURI, String projectPort, String projectKey, String userLoginID, String password)
        {
            WebResultHTTPResponse responseResult = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to upload the file to the server.");

            HttpWebRequest webRequest = null;
            HttpWebResponse webResponse = null;
            StreamReader sReader = null;
            Stream responseStream = null;

            // Holds the throwaway session ID so it can be destroyed after the request objects have
            // been released.
            String sessionID = "";

            try
            {
                // Built like the request in createServerSession, but from the parameters. No
                // timeout is set here, so the default HttpWebRequest timeout applies.
                webRequest = (HttpWebRequest)WebRequest.Create(String.Format(REQUEST_OOS_API_REST_ACTION_URI_PREFIX, projectURI, "", HttpUtility.UrlEncode(projectKey)) + "create_user_session" + "&user=" + HttpUtility.UrlEncode(userLoginID) + "&pass=" + HttpUtility.UrlEncode(password));
                webRequest.UserAgent = ConnectorHostConfig.CONNECTOR_HTTP_USER_AGENT;

                // Attempt to send request out
                webResponse = (HttpWebResponse)webRequest.GetResponse();
                sReader = new StreamReader(webResponse.GetResponseStream(), System.Text.Encoding.UTF8);
                responseResult.responseBodyRaw = sReader.ReadToEnd();

                if (responseResult.parseResponse(WebResultConstants.RESULT_RESPONSE_TYPE_JSON))
                {
                    JToken result = responseResult.getJSONresponse().SelectToken("result");
                    JToken result_code = responseResult.getJSONresponse().SelectToken("result_code");
                    JToken message = responseResult.getJSONresponse().SelectToken("message");
                    JToken api_version = responseResult.getJSONresponse().SelectToken("api_version");
                    
                    JToken jsessionid = responseResult.getJSONresponse().SelectToken("jsessionid");
                    JToken product_image_folder_key = responseResult.getJSONresponse().SelectToken("product_image_folder_key");
                    JToken product_attachment_folder_key = responseResult.getJSONresponse().SelectToken("product_attachment_folder_key");


                    // Requires the same five tokens as createServerSession, so a reply without
                    // folder keys counts as invalid data even with the right credentials.
                    if (result != null && jsessionid != null && product_image_folder_key != null && product_attachment_folder_key != null && message != null)
                    {
                        if (result.ToString() == EcommerceSystemSYSAVIK.RESULT_SUCCESS)
                        {
                            sessionID = jsessionid.ToString();
                            
                            responseResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                            responseResult.message = "A connection has been successfully made to SYSAVIK with the project credentials";
                        }
                        else
                        {
                            // ERROR OCCURRED
                            responseResult.resultStatus = WebResultConstants.RESULT_ERROR;
                            responseResult.message = "A connection was made to SYSAVIK, but the credentials are incorrect or an error occurred on the server. Error message: " + message?.ToString();
                        }
                    }
                    else
                    {
                        if (message != null)
                        {
                            responseResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                            responseResult.message = message.ToString();
                        }
                        else
                        {
                            responseResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                            responseResult.message = "Unable to understand the server response whilst trying to make a connection to SYSAVIK.";
                        }
                    }
                }
                else
                {
                    responseResult.message = "Unable to understand the server response whilst trying to make a connection to SYSAVIK. The server response could not be understood or no response was obtained.";
                }
            }
            catch (Exception ex)
            {
                responseResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
                responseResult.message = ex.Message;
            }
            finally
            {
                if (webRequest != null) { webRequest.Abort(); webRequest = null; }
                if (webResponse != null) { webResponse.Close(); webResponse = null; }
                if (sReader != null) { sReader.Close(); sReader = null; }
                if (responseStream != null) { responseStream = null; }
            }

            // Finally terminate the session since we no longer need it..
            if(responseResult.resultStatus == WebResultConstants.RESULT_SUCCESS)
            {
                // Runs only after a successful login and uses the new session ID. Its own result
                // is discarded, so a failed termination does not change the returned result.
                terminateServerSession(projectURI, projectPort, projectKey, sessionID);
            }

            return responseResult;
        }

        /// <summary>
        /// Asks the server to carry out a media email sendout and returns the attempted and sent
        /// counts from the reply. Unlike the other calls, only the result token is required. A
        /// non-success reply reports both the message and the message_code value.
        /// </summary>
        public WebResultHTTPResponse sendEmediaEmail(String emarketMediaID, int emediaEmailSendingTimeoutMilliseconds, bool sendTestEmail, String testEmailAddress, out int emailsAttemptedSendingCount, out int emailsSentCount)
        {
            // Fire out a eMedia email sending event call, this will trigger the sending of emails within SYSAVIK
            WebResultHTTPResponse responseResult = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to trigger sending the Emedia Emails within the SYSAVIK platform.");

            HttpWebRequest webRequest = null;
            HttpWebResponse webResponse = null;
            StreamReader sReader = null;
            Stream responseStream = null;

            // The out counts start at 0, so any path that does not reach a successful reply
            // returns zeros.
            emailsAttemptedSendingCount = 0;
            emailsSentCount = 0;

            try
            {
                // When sendTestEmail is true, the query gains send_test_email=Y plus the
                // URL-encoded test address; otherwise it sends send_test_email=N and no address.
                // emarketMediaID is appended as given.
                webRequest = (HttpWebRequest)WebRequest.Create(String.Format(REQUEST_OOS_API_REST_ACTION_URI_PREFIX, apiURI, apiSessionID, HttpUtility.UrlEncode(projectKey)) + "send_emedia_email&emarket_media_id=" + emarketMediaID + "&send_test_email=" + (sendTestEmail ? "Y&test_email=" + HttpUtility.UrlEncode(testEmailAddress) : "N"));
                webRequest.UserAgent = ConnectorHostConfig.CONNECTOR_HTTP_USER_AGENT;
                // The caller supplies this timeout in milliseconds; if it runs out, the catch
                // reports the exception text.
                webRequest.Timeout = emediaEmailSendingTimeoutMilliseconds;

                // Attempt to send request out
                webResponse = (HttpWebResponse)webRequest.GetResponse();
                sReader = new StreamReader(webResponse.GetResponseStream(), System.Text.Encoding.UTF8);
                responseResult.responseBodyRaw = sReader.ReadToEnd();

                if (responseResult.parseResponse(WebResultConstants.RESULT_RESPONSE_TYPE_JSON))
                {
                    JToken result = responseResult.getJSONresponse().SelectToken("result");
                    JToken result_code = responseResult.getJSONresponse().SelectToken("message_code");
                    JToken message = responseResult.getJSONresponse().SelectToken("message");

                    JToken emailsAttemptedSending = responseResult.getJSONresponse().SelectToken("emails_attempted_sending");
                    JToken emailsSent = responseResult.getJSONresponse().SelectToken("emails_sent");

                    if (result != null)
                    {
                        if (result.ToString() == EcommerceSystemSYSAVIK.RESULT_SUCCESS)
                        {
                            // Convert.ToInt32 on a missing (null) token gives 0. A token that
                            // cannot be converted throws into the empty catch, leaving that count
                            // and any later one at their earlier values. For example,
                            // emails_attempted_sending 12 and emails_sent 'n/a' give 12 and 0. The
                            // status is success either way.
                            try
                            {
                                emailsAttemptedSendingCount = Convert.ToInt32(emailsAttemptedSending);
                                emailsSentCount = Convert.ToInt32(emailsSent);
                            }
                            catch
                            {

                            }


                            responseResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                            responseResult.message = "The Emedia has successfully been trigged, sending out the emails to targeted recipients.";
                        }
                        else
                        {
                            // ERROR OCCURRED
                            responseResult.resultStatus = WebResultConstants.RESULT_ERROR;
                            // Null-conditional access turns an absent message or message_code into
                            // empty text, so the error string can always be built.
                            responseResult.message = "The Emedia failed to successfully send. Error message: " + message?.ToString() + " Result Code: " + result_code?.ToString();
                        }
                    }
                    else
                    {
                        if (message != null)
                        {
                            responseResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                            responseResult.message = message.ToString();
                        }
                        else
                        {
                            responseResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
                            responseResult.message = "Unable to understand the server response whilst trying to make a connection to the SYSAVIK Ecommerce system. No message given when trying to trigger the Emedia sendout.";
                        }
                    }
                }
                else
                {
                    responseResult.message = "Unable to understand the server response whilst trying to make a connection to the SYSAVIK Ecommerce system. Server response could not be parsed when trying to trigger the Emedia sendout.";
                }
            }
            catch (Exception ex)
            {
                responseResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING;
                responseResult.message = ex.Message;
            }
            finally
            {
                if (webRequest != null) { webRequest.Abort(); webRequest = null; }
                if (webResponse != null) { webResponse.Close(); webResponse = null; }
                if (sReader != null) { sReader.Close(); sReader = null; }
                if (responseStream != null) { responseStream = null; }
            }

            return responseResult;
        }

        // ======================================================================================================================
        // Product Attachment functions
        // ======================================================================================================================
        public static byte[] prepareProductAttachment(String sourceFile, String fileName, String fileExtension, String adaptorKey, String keyProductID, out String mimeType, out String outFileExtension, out String errorMessage)
        {
            // Returns the attachment's bytes, downloading URL sources and reading local paths from
            // disk, and passes back the MIME type and final extension through out parameters. The
            // method catches its own exceptions: a caught failure yields null with errorMessage
            // describing it.
            byte[] resultFileBytes = null;

            errorMessage = "";
            // Local files keep this generic MIME type; only downloads replace it with the server's
            // Content-Type.
            mimeType = "application/octet-stream";

            MemoryStream readAttachmentFileData = null;
            MemoryStream attachmentData = null;

            // The extension passes through unchanged unless a download has to infer it or a local
            // path supplies its own.
            outFileExtension = fileExtension;

            try
            {
                // Get a file byte array representation of the attachment for the WebResult
                if (sourceFile.ToLower().StartsWith("http://".ToLower()) || sourceFile.ToLower().StartsWith("https://".ToLower()))
                {
                    // Web based attachment..
                    MessageLogEvent.addMessage("Accounting Connector", "Downloading attachment: " + sourceFile, "Adaptor key: " + adaptorKey + " Key Product ID:" + keyProductID, MessageLogEvent.DEBUG);

                    HttpWebRequest webRequest = null;
                    HttpWebResponse webResponse = null;
                    HttpStatusCode responseCode = 0;
                    StreamReader responseReader = null;
                    Stream responseStream = null;

                    try
                    {
                        // sourceFile is requested exactly as given. gzip and deflate replies are
                        // decompressed automatically, so the size check below applies to the
                        // decompressed bytes.
                        webRequest = (HttpWebRequest)WebRequest.Create(sourceFile);
                        webRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                        // 300 seconds, converted to milliseconds.
                        webRequest.Timeout = EcommerceSystemSYSAVIK.ATTACHMENT_TIMEOUT_SECONDS * 1000;
                        webRequest.UserAgent = ConnectorHostConfig.CONNECTOR_HTTP_USER_AGENT;
                        webRequest.Method = "GET";

                        webResponse = (HttpWebResponse)webRequest.GetResponse();
                        responseCode = webResponse.StatusCode;

                        // Only 200, 202, 201 and 302 are processed. Any other status that does not
                        // throw leaves the result null.
                        if (responseCode == HttpStatusCode.OK || responseCode == HttpStatusCode.Accepted || responseCode == HttpStatusCode.Created || responseCode == HttpStatusCode.Found)
                        {
                            bool attachmentFileRecognised = true;

                            // Content-Type is lower-cased and compared as a whole, so a header
                            // with parameters, such as 'text/plain; charset=utf-8', matches no
                            // case below.
                            mimeType = webResponse.ContentType.ToLower();

                            // The content type picks the extension only when the record had none.
                            // When an extension was already given, that extension is kept and
                            // the download is accepted.
                            if (String.IsNullOrWhiteSpace(fileExtension))
                            {
                                // Try to calculate the file extension based on the mime type..

                                switch (mimeType)
                                {
                                    // Example: a record with no extension whose download answers
                                    // 'application/pdf' gets extension 'pdf'. One answering
                                    // 'application/octet-stream' reaches the default case and is
                                    // rejected as unknown.
                                    case "text/plain":
                                        outFileExtension = "txt";
                                        break;
                                    case "audio/aac":
                                        outFileExtension = "aac";
                                        break;
                                    case "text/css":
                                        outFileExtension = "css";
                                        break;
                                    case "text/html":
                                        outFileExtension = "html";
                                        break;
                                    case "text/csv":
                                        outFileExtension = "csv";
                                        break;
                                    case "application/msword":
                                        outFileExtension = "doc";
                                        break;
                                    case "application/vnd.openxmlformats-officedocument.wordprocessingml.document":
                                        outFileExtension = "docx";
                                        break;
                                    case "application/epub+zip":
                                        outFileExtension = "epub";
                                        break;
                                    case "image/gif":
                                        outFileExtension = "gif";
                                        break;
                                    case "application/gzip":
                                        outFileExtension = "gz";
                                        break;
                                    case "image/jpeg":
                                        outFileExtension = "jpg";
                                        break;
                                    case "image/png":
                                        outFileExtension = "png";
                                        break;
                                    case "application/json":
                                        outFileExtension = "json";
                                        break;
                                    case "audio/midi":
                                        outFileExtension = "mid";
                                        break;
                                    case "audio/mpeg":
                                        outFileExtension = "mp3";
                                        break;
                                    case "video/mp4":
                                        outFileExtension = "mp4";
                                        break;
                                    case "application/vnd.oasis.opendocument.presentation":
                                        outFileExtension = "odp";
                                        break;
                                    case "application/vnd.oasis.opendocument.spreadsheet":
                                        outFileExtension = "ods";
                                        break;
                                    case "application/vnd.oasis.opendocument.text":
                                        outFileExtension = "odt";
                                        break;
                                    case "application/pdf":
                                        outFileExtension = "pdf";
                                        break;
                                    case "application/vnd.ms-powerpoint":
                                        outFileExtension = "ppt";
                                        break;
                                    case "application/vnd.openxmlformats-officedocument.presentationml.presentation":
                                        outFileExtension = "pptx";
                                        break;
                                    case "application/vnd.rar":
                                        outFileExtension = "rar";
                                        break;
                                    case "application/rtf":
                                        outFileExtension = "rtf";
                                        break;
                                    case "image/svg+xml":
                                        outFileExtension = "svg";
                                        break;
                                    case "application/x-tar":
                                        outFileExtension = "tar";
                                        break;
                                    case "audio/weba":
                                        outFileExtension = "weba";
                                        break;
                                    case "audio/webm":
                                        outFileExtension = "video/webm";
                                        break;
                                    case "audio/webp":
                                        outFileExtension = "video/webp";
                                        break;
                                    case "application/vnd.ms-excel":
                                        outFileExtension = "xls";
                                        break;
                                    case "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet":
                                        outFileExtension = "xlsx";
                                        break;
                                    case "application/xml":
                                        outFileExtension = "xml";
                                        break;
                                    case "text/xml":
                                        outFileExtension = "xml";
                                        break;
                                    case "application/zip":
                                        outFileExtension = "zip";
                                        break;
                                    default:
                                        // Unlisted types are refused only here, which is reached
                                        // only when the record supplied no extension.
                                        attachmentFileRecognised = false;
                                        break;
                                }
                            }

                            if(attachmentFileRecognised)
                            {
                                // OK, file is allowed to be attached, plus appears to be a known attachment file we can understand..

                                readAttachmentFileData = new MemoryStream();

                                // The whole body is buffered in memory before the size limit is
                                // checked, so an oversized download is read in full first.
                                webResponse.GetResponseStream().CopyTo(readAttachmentFileData);

                                resultFileBytes = readAttachmentFileData.ToArray();

                                // Going over the limit throws. The general catch below turns that
                                // into a null result whose message starts 'Unable to download
                                // attachment file' and includes this text.
                                if (resultFileBytes.Length > EcommerceSystemSYSAVIK.ATTACHMENT_MAX_SIZE_BYTES)
                                {
                                    throw new Exception("Attachment file downloaded from the web is too large. Find a smaller image under 20MB in size.");
                                }
                            }
                            else
                            {
                                // The thrown text quotes outFileExtension, which at this point
                                // still holds the record's blank extension, together with the
                                // lower-cased content type.
                                throw new Exception("Attachment file downloaded from the web has an unknown file type, or not in the supported list. File Type: " + outFileExtension + " Content Type: " + webResponse.ContentType.ToLower());
                            }
                        }
                    }
                    catch (WebException webEx)
                    {
                        String webEx_message = webEx.Message;
                        String webEx_responseBody = "";

                        // A timeout gets a message quoting ATTACHMENT_TIMEOUT_SECONDS. Other web
                        // errors that carry a response, such as a 404, have their body read so the
                        // server's error page appears in errorMessage.
                        if (webEx.Status == WebExceptionStatus.Timeout)
                        {
                            webEx_message = "The data export was aborted since it was taking too long for the data source to return a success response. Timed out after: " + ATTACHMENT_TIMEOUT_SECONDS.ToString() + " seconds. " + webEx_message;
                        }
                        else
                        {
                            if (webEx.Response != null)
                            {
                                using (Stream str = webEx.Response.GetResponseStream())
                                {
                                    using (StreamReader sr = new StreamReader(str))
                                    {
                                        webEx_responseBody = sr.ReadToEnd();
                                    }
                                }
                            }
                        }

                        // The URL and any error body are appended so the log shows which download
                        // failed and what the server said.
                        errorMessage = "An error occurred while trying to download an attachment file. Error: " + webEx_message + " URL: " + sourceFile + " Response Body: " + webEx_responseBody;
                        resultFileBytes = null;
                    }
                    catch (Exception ex)
                    {
                        errorMessage = "Unable to download attachment file. Error: " + ex.Message + " URL: " + sourceFile;
                        resultFileBytes = null;
                    }
                    finally
                    {
                        // Closes the download objects whether or not the transfer succeeded.
                        // resultFileBytes already holds its own copy of the data, taken with
                        // ToArray.
                        if (webRequest != null) { webRequest.Abort(); webRequest = null; }
                        if (webResponse != null) { webResponse.Close(); webResponse = null; }
                        if (responseReader != null) { responseReader.Close(); responseReader = null; }
                        if (responseStream != null) { responseStream = null; }
                    }
                }
                else
                {
                    // Local files are read whole. A missing or unreadable file throws into the
                    // outer catch, which gives null and 'Unable to read the attachment file'.
                    resultFileBytes = System.IO.File.ReadAllBytes(sourceFile);
                    // The extension comes from the path and replaces the record's: 'manual.v2.pdf'
                    // gives 'pdf', and a path without an extension gives an empty string.
                    outFileExtension = Path.GetExtension(sourceFile).Replace(".", "");
                }
            }
            catch (Exception ex)
            {
                resultFileBytes = null;
                errorMessage = "Unable to read the attachment file. Error: " + ex.Message;
            }
            finally
            {
                // Releases the memory buffer after its bytes have been copied out, including when
                // a failure occurred.
                if (attachmentData != null) { attachmentData.Dispose(); }
                if (readAttachmentFileData != null) { readAttachmentFileData.Close(); readAttachmentFileData.Dispose(); }
            }

            return resultFileBytes;
        }
    }
}
