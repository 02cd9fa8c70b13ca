using System;
using EcommerceStandardsDocuments;
using Squizz.Platform.API.v1;
using Squizz.Platform.API.v1.endpoint;

namespace ConnectorLibrary
{
    /// <summary>
    /// The platform as an ecommerce system: exported documents are sent to the platform's API over HTTP, at the
    /// address set against the adaptor, within a session of the adaptor's organisation.
    /// </summary>
    public class EcommerceSystemSquizz : EcommerceSystem
    {
        public static readonly int SESSION_REQUEST_TIMEOUT_MILLISECONDS = 20000;

        private String apiURI = "";
        private Int32 apiPort = 0;
        private String apiOrgKey = "";
        private String apiOrgPassword = "";
        private String orgID = "";
        private String repriceExportedSalesOrders = "N";

        /// <summary>
        /// The session used by checkCreateServerSession and the document uploads; null until one has been created, and
        /// cleared when a session or an upload fails so that the next check creates a new one.
        /// </summary>
        private APIv1OrgSession apiOrgSession = null;

        public void updateSettings(String apiURI, String apiPort, String apiOrgKey, String apiOrgPassword, String orgID, String repriceExportedSalesOrders)
        {
            int portInt = 0;
            // An empty or invalid port leaves the port of the API address as it is.
            if (!Int32.TryParse(apiPort, out portInt))
            {
                portInt = 0;
            }
            this.apiURI = apiURI;
            this.apiPort = portInt;
            this.apiOrgKey = apiOrgKey;
            this.apiOrgPassword = apiOrgPassword;
            this.orgID = orgID;
            this.repriceExportedSalesOrders = repriceExportedSalesOrders == "Y" ? "Y" : "N";
            this.apiOrgSession = null;
        }

        /// <summary>
        /// Returns a new, not yet logged in, API session of the adaptor's organisation at the API address. An address
        /// without a scheme is taken as http; a port above 0 replaces the address's port.
        /// </summary>
        public APIv1OrgSession createAPIOrgSession(int sessionTimeoutMilliseconds)
        {
            String apiAddress = apiURI;
            try
            {
                UriBuilder apiAddressBuilder = new UriBuilder(apiURI);
                if (apiPort > 0)
                {
                    apiAddressBuilder.Port = apiPort;
                }
                apiAddress = apiAddressBuilder.Uri.ToString();
            }
            catch (UriFormatException)
            {
                // The session's calls report the invalid address.
            }

            return new APIv1OrgSession(apiAddress, orgID, apiOrgKey, apiOrgPassword, sessionTimeoutMilliseconds);
        }

        public override WebResultHTTPResponse checkCreateServerSession()
        {
            if (apiOrgSession != null && apiOrgSession.doesSessionExist())
            {
                return new WebResultHTTPResponse(WebResultConstants.RESULT_SUCCESS, "Session successfully validated.");
            }

            apiOrgSession = createAPIOrgSession(SESSION_REQUEST_TIMEOUT_MILLISECONDS);
            APIv1EndpointResponse sessionResult = apiOrgSession.createOrgSession();
            if (sessionResult.result == APIv1OrgSession.RESULT_SUCCESS)
            {
                return new WebResultHTTPResponse(WebResultConstants.RESULT_SUCCESS, "Session successfully created.");
            }

            apiOrgSession = null;
            return new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to create a session with the platform API. Please check the adaptor's platform settings. Error: " + sessionResult.result_message + " Error Code: " + sessionResult.result_code);
        }

        /// <summary>
        /// The data set ID, transfer mode and export file path are not used by the platform.
        /// </summary>
        public override WebResultHTTPResponse uploadESDocument(Adaptor adaptor, object ESDocument, int timeoutSeconds, int totalRecords, String esDocumentType, bool alwaysFileStreamDocument, int connectorESDDataSetID, String dataTransferMode, String dataExportFilePath)
        {
            return uploadESDocument(adaptor, ESDocument, timeoutSeconds, totalRecords, esDocumentType, alwaysFileStreamDocument);
        }

        /// <summary>
        /// Sends the document to the platform's import endpoint, named by its export type. The record count and the file
        /// streaming flag are not used.
        /// </summary>
        public override WebResultHTTPResponse uploadESDocument(Adaptor adaptor, object ESDocument, int timeoutSeconds, int totalRecords, String esDocumentType, bool alwaysFileStreamDocument)
        {
            WebResultHTTPResponse responseResult = checkCreateServerSession();
            if (responseResult.resultStatus != WebResultConstants.RESULT_SUCCESS)
            {
                return responseResult;
            }

            APIv1EndpointResponse importResult = APIv1EndpointOrgImportESDocument.call(apiOrgSession, timeoutSeconds * 1000, esDocumentType, ESDocument, repriceExportedSalesOrders);
            if (importResult.result == APIv1OrgSession.RESULT_SUCCESS)
            {
                responseResult = new WebResultHTTPResponse(WebResultConstants.RESULT_SUCCESS, "The data has been successfully uploaded.");
                responseResult.totalDataRecords = totalRecords;
            }
            else
            {
                apiOrgSession = null;
                responseResult = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR, "An error occurred whilst trying to upload the data to the platform. Error: " + importResult.result_message + " Error Code: " + importResult.result_code);
            }

            return responseResult;
        }

        public override WebResultHTTPResponse uploadProductImagesToServer(Adaptor adaptor, ESDocumentImage productImages, String adaptorKey, String dataTransferMode)
        {
            return new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to upload the Product Images to the platform since the connector does not support sending it image files.");
        }

        public override WebResultHTTPResponse uploadProductAttachmentsToServer(Adaptor adaptor, ESDocumentAttachment productAttachments, String adaptorKey, String dataTransferMode)
        {
            return new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to upload the Product Attachments to the platform since the connector does not support sending it attachment files.");
        }

        public override WebResultHTTPResponse uploadCategoryImagesToServer(Adaptor adaptor, ESDocumentImage imageESD, String adaptorKey, String dataTransferMode)
        {
            return new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to upload the Category Images to the platform since the connector does not support sending it image files.");
        }

        public override WebResultHTTPResponse uploadCategoryTreeImagesToServer(Adaptor adaptor, ESDocumentImage imageESD, String adaptorKey, String dataTransferMode)
        {
            return new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to upload the Category Tree Images to the platform since the connector does not support sending it image files.");
        }
    }
}
