namespace ConnectorLibrary
{
    public partial class AdaptorDataMappingRoute
    {
        /// <summary>
        /// The record types that data exports handle by type rather than by name. The values are
        /// the document type IDs that AdaptorESDCacher keeps an adaptor's cache under; the image
        /// types match the IDs the cacher switches on (16, WebResultConstants.ESD_RESULT_TYPE_CATEGORY_IMAGE
        /// and ESD_RESULT_TYPE_CATEGORY_TREE_IMAGE).
        /// </summary>
        public enum DataMappingRecordType
        {
            PRODUCT_PRICE_LEVEL_PRICING = 4,
            PRODUCT_ACCOUNT_PRICING = 5,
            PRODUCT_IMAGE = 16,
            EXPORT_CATEGORY_IMAGE = 109,
            EXPORT_CATEGORY_TREE_IMAGE = 110
        }
    }
}
