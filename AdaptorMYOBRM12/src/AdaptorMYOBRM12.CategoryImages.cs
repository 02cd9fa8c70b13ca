using System.Linq;
using EcommerceStandardsDocuments;
using ConnectorLibrary;

namespace AdaptorMYOBRM12
{
    public partial class AdaptorMYOBRM12
    {
        /// <summary>
        /// no category images handled in this adaptor
        /// </summary>
        public override ESDocumentImage getCategoryImages()
        {
            // Success with no records tells callers there are no category images rather than
            // reporting an error.
            ESDocumentImage imageDocument = new ESDocumentImage(WebResultConstants.RESULT_SUCCESS, "No category image data is set to return from the adaptor.", new ESDRecordImage[] { }, null);
            return imageDocument;
        }// end getCategoryImages

        /// <summary>
        /// no category tree images handled in this adaptor
        /// </summary>
        public override ESDocumentImage getCategoryTreeImages()
        {
            // Category trees get the same treatment: success status, an empty record array and no
            // configs.
            ESDocumentImage imageDocument = new ESDocumentImage(WebResultConstants.RESULT_SUCCESS, "No category tree image data is set to return from the adaptor.", new ESDRecordImage[] { }, null);
            return imageDocument;
        }// end getCategoryTreeImages
    }//end class
}//end namespace
