using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Windows.Forms;
using ConnectorLibrary;
using System.IO;
using EcommerceStandardsDocuments;

namespace AdaptorAttache7
{
    public partial class AdaptorAttache7 : Adaptor
    {
        /// <summary>
        /// Overriding the base method used to request product images from an eCommerce platform.
        /// </summary>
        public override ESDocumentImage getProductImages()
        {
            // A success status with an empty record array means "nothing to send" rather than
            // failure, and callers can iterate the records without a null check.
            return new ESDocumentImage(WebResultConstants.RESULT_SUCCESS, "No product image data is set to return from the adaptor.", new ESDRecordImage[0], null);
        }

        /// <summary>
        /// Overriding the base method used to request product attachments from an eCommerce platform.
        /// </summary>
        public override ESDocumentAttachment getProductAttachments()
        {
            return new ESDocumentAttachment(WebResultConstants.RESULT_SUCCESS, "No product attachment data is set to return from the adaptor.", new ESDRecordAttachment[0], null);
        }

        /// <summary>
        /// Overriding the base method used to request product warehouse data from an eCommerce platform.
        /// </summary>
        public override ESDocumentLocation getLocations()
        {
            return new ESDocumentLocation(WebResultConstants.RESULT_SUCCESS, "No product warehouse data is set to return from the adaptor.", new ESDRecordLocation[0], null);
        }
       
        /// <summary>
        /// Method used to convert a rawDocumentBody from one plugin format into another.  This is used as a means
        /// of translation.
        /// </summary>
        public override MemoryStream convertDocument(Stream rawDocumentBody, Dictionary<string, string> requestParams)
        {
            // Returns a zero-length stream rather than null, and never reads rawDocumentBody or
            // requestParams.
            return new MemoryStream(new byte[0]);
        }

        /// <summary>
        /// Method used to export an Standards document from the Connector
        /// </summary>
        public override WebResult exportDocument()
        {
            // Export always reports a connector processing error, so callers never treat an export
            // as having succeeded.
            return new WebResult(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to export any documents");
        }

        /// <summary>
        /// Overriding the base method used to request product attribute data from an eCommerce platform.
        /// </summary>
        public override ESDocumentAttribute getProductAttributes()
        {
            return new ESDocumentAttribute(WebResultConstants.RESULT_SUCCESS, "No product attribute data is set to return from the adaptor.", new ESDRecordAttributeProfile[0], new ESDRecordAttributeValue[0], null);
        }

        /// <summary>
        /// Overriding the base method used to request product combination, attribute relationship data from an eCommerce platform.
        /// </summary>
        public override ESDocumentProductCombination getProductCombinations()
        {
            // Both the parent and profile arrays are empty, so no combination references any
            // attribute profile.
            return new ESDocumentProductCombination(WebResultConstants.RESULT_SUCCESS, "No product attribute data is set to return from the adaptor in the adaptor.", new ESDRecordProductCombinationParent[0], new ESDRecordCombinationProfile[0], null);
        }

        /// <summary>
        /// Method to run a routine in the eCommerce platform
        /// </summary>
        public override ConnectorLibrary.WebResult runRoutine(int adaptorRoutineID)
        {
            WebResult webResult = new WebResult();

            // Every adaptorRoutineID, including zero or negative values, gets a failure status,
            // because this adaptor runs no routines.
            webResult.resultStatus = WebResult.WEB_RESULT_STATUS_FAIL;
            webResult.message = "The adaptor routine was not found or could not be run.";
            // Logged at DEBUG level only, so the request leaves a trace without raising a visible
            // error.
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to run a routine for " + CONNECTOR_INTERNAL_NAME + " adaptor.", "", MessageLogEvent.DEBUG);        
            return webResult;
        }
    }
}
