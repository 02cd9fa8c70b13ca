/*
 * Names the cache's tables and columns as string constants and concatenates them into eight CREATE
 * TABLE statements, one per table. The es_document_cache table holds a document type ID with a Y/N
 * clean flag. Five record tables add a Y/N IsUpdated flag to their key and value columns, while
 * the two price group tables hold key columns only. CACHED_ESDOCUMENT_TYPE_IDS casts five
 * DataMappingRecordType values to int, so the stored type IDs follow that enum's numbering.
 */
namespace ConnectorLibrary
{
    /// <summary>
    /// The tables and fields of an adaptor cache database, which keeps the records last sent to an
    /// ecommerce system so that incremental exports send only the changes. LocalDatabaseConnector
    /// builds the cache template from TABLE_DEFINITIONS.
    /// </summary>
    public static class AdaptorCacheDBDefinitions
    {
        /// <summary>
        /// IsClean and IsUpdated are TEXT columns holding these values. Their DEFAULT 'N' in
        /// TABLE_DEFINITIONS is written as a literal, so changing FIELDVALUE_N leaves the table
        /// defaults unchanged.
        /// </summary>
        public const string FIELDVALUE_Y = "Y";
        public const string FIELDVALUE_N = "N";

        // tables
        public const string TABLE_ES_DOCUMENT_CACHE = "es_document_cache";
        /// <summary>
        /// Each record table's primary key is its name plus "_id": ESDRecordProductPriceLevelPrice
        /// gives ESDRecordProductPriceLevelPrice_id. The ID field constants below spell this out
        /// separately, so renaming a table needs both constants changed.
        /// </summary>
        public const string TABLE_ESDRecordProductPriceLevelPrice = "ESDRecordProductPriceLevelPrice";
        public const string TABLE_ESDRecordAccountProductPrice = "ESDRecordAccountProductPrice";
        /// <summary>
        /// Unlike the pricing and image tables, this table and the next have no IsUpdated column.
        /// This one keeps only KeyPriceGroupID, and the next pairs KeyAccountID with
        /// KeyPriceGroupID.
        /// </summary>
        public const string TABLE_ESDRecordAccountProductPriceGroup = "ESDRecordAccountProductPriceGroup";
        public const string TABLE_ESDRecordAccountProductPriceGroupAccount = "ESDRecordAccountProductPriceGroupAccount";
        /// <summary>
        /// The three image tables share one column layout and differ only in their owner key:
        /// KeyProductID, KeyCategoryID or KeyCategoryTreeID.
        /// </summary>
        public const string TABLE_ESD_PRODUCT_IMAGE = "ESDRecordProductImage";
        public const string TABLE_ESD_CATEGORY_IMAGE = "ESDRecordCategoryImage";
        /// <summary>
        /// TABLE_DEFINITIONS creates the tables in the order these constants are listed, with the
        /// document cache table first.
        /// </summary>
        public const string TABLE_ESD_CATEGORY_TREE_IMAGE = "ESDRecordCategoryTreeImage";

        // record ID fields (the SQL of AdaptorESDCacher also names these directly)
        public const string FIELD_ESDRecordProductPriceLevelPrice_id = "ESDRecordProductPriceLevelPrice_id";
        /// <summary>
        /// These ID columns are INTEGER PRIMARY KEY AUTOINCREMENT, so the database assigns them on
        /// insert and an insert need not supply them.
        /// </summary>
        public const string FIELD_ESDRecordAccountProductPrice_id = "ESDRecordAccountProductPrice_id";
        public const string FIELD_ESDRecordAccountProductPriceGroup_id = "ESDRecordAccountProductPriceGroup_id";
        public const string FIELD_ESDRecordAccountProductPriceGroupAccount_id = "ESDRecordAccountProductPriceGroupAccount_id";
        public const string FIELD_ESDRECORDPRODUCTIMAGE_ID = "ESDRecordProductImage_id";
        public const string FIELD_ESDRECORDCATEGORYIMAGE_ID = "ESDRecordCategoryImage_id";
        public const string FIELD_ESDRECORDCATEGORYTREEIMAGE_ID = "ESDRecordCategoryTreeImage_id";

        // document cache fields
        public const string FIELD_ESDOCUMENT_TYPE_ID = "ESDocumentType_id";
        /// <summary>
        /// Defaults to 'N'. The cache table's own ESDocumentCache_id key is written into its CREATE
        /// TABLE as a literal and has no constant here.
        /// </summary>
        public const string FIELD_IS_CLEAN = "IsClean";

        // record fields
        public const string FIELD_IS_UPDATED = "IsUpdated";
        /// <summary>
        /// Every Key column is declared TEXT in TABLE_DEFINITIONS, including those that hold IDs,
        /// so lookups must match them as text values.
        /// </summary>
        public const string FIELD_KEY_PRODUCT_ID = "KeyProductID";
        public const string FIELD_KEY_PRICE_LEVEL_ID = "KeyPriceLevelID";
        public const string FIELD_KEY_ACCOUNT_ID = "KeyAccountID";
        public const string FIELD_KEY_PRODUCT_UNIT_ID = "KeyProductUnitID";
        /// <summary>
        /// KeyPriceGroupID appears in the account product price table and in both price group
        /// tables, and it is the one column they share.
        /// </summary>
        public const string FIELD_KEY_PRICEGROUP_ID = "KeyPriceGroupID";
        /// <summary>
        /// Only the account product price table has Quantity and KeyAccountID; the price level
        /// table has neither column.
        /// </summary>
        public const string FIELD_QUANTITY = "Quantity";
        /// <summary>
        /// TaxRate and Price are DECIMAL in both pricing tables.
        /// </summary>
        public const string FIELD_TAX_RATE = "TaxRate";
        /// <summary>
        /// ReferenceID and ReferenceType appear only in the two pricing tables.
        /// </summary>
        public const string FIELD_REFERENCE_ID = "ReferenceID";
        public const string FIELD_REFERENCE_TYPE = "ReferenceType";
        public const string FIELD_PRICE = "Price";
        public const string FIELD_KEY_IMAGE_ID = "KeyImageID";
        public const string FIELD_KEY_CATEGORY_ID = "KeyCategoryID";
        public const string FIELD_KEY_CATEGORY_TREE_ID = "KeyCategoryTreeID";
        /// <summary>
        /// ImageFullFilePath, Title and Description are TEXT with no NOT NULL or default, so an
        /// inserted row may leave them null.
        /// </summary>
        public const string FIELD_IMAGE_FULL_FILE_PATH = "ImageFullFilePath";
        public const string FIELD_TITLE = "Title";
        public const string FIELD_DESCRIPTION = "Description";
        /// <summary>
        /// Ordering is the only INTEGER column besides the autoincrement keys. IsPrimary, which
        /// follows it, is TEXT.
        /// </summary>
        public const string FIELD_ORDERING = "Ordering";
        public const string FIELD_IS_PRIMARY = "IsPrimary";
        /// <summary>
        /// FileChecksumID is a TEXT column of each image table and the last column in its CREATE
        /// TABLE.
        /// </summary>
        public const string FIELD_FILE_CHECKSUM_ID = "FileChecksumID";

        /// <summary>
        /// The document types that keep a clean flag in the document cache table, one row each.
        /// </summary>
        public static readonly int[] CACHED_ESDOCUMENT_TYPE_IDS = new int[]
        {
            (int)AdaptorDataMappingRoute.DataMappingRecordType.PRODUCT_PRICE_LEVEL_PRICING,
            (int)AdaptorDataMappingRoute.DataMappingRecordType.PRODUCT_ACCOUNT_PRICING,
            (int)AdaptorDataMappingRoute.DataMappingRecordType.PRODUCT_IMAGE,
            (int)AdaptorDataMappingRoute.DataMappingRecordType.EXPORT_CATEGORY_IMAGE,
            (int)AdaptorDataMappingRoute.DataMappingRecordType.EXPORT_CATEGORY_TREE_IMAGE
        };

        /// <summary>
        /// The CREATE TABLE statements of a cache database. Keys are TEXT, prices, rates and
        /// quantities DECIMAL (read back with GetDecimal) and Ordering INTEGER.
        /// </summary>
        public static readonly string[] TABLE_DEFINITIONS = new string[]
        {
            "CREATE TABLE " + TABLE_ES_DOCUMENT_CACHE + " (ESDocumentCache_id INTEGER PRIMARY KEY AUTOINCREMENT, " +
                FIELD_ESDOCUMENT_TYPE_ID + " INTEGER NOT NULL, " +
                FIELD_IS_CLEAN + " TEXT NOT NULL DEFAULT 'N')",
            "CREATE TABLE " + TABLE_ESDRecordProductPriceLevelPrice + " (" + FIELD_ESDRecordProductPriceLevelPrice_id + " INTEGER PRIMARY KEY AUTOINCREMENT, " +
                FIELD_IS_UPDATED + " TEXT NOT NULL DEFAULT 'N', " +
                FIELD_KEY_PRODUCT_ID + " TEXT, " +
                FIELD_KEY_PRICE_LEVEL_ID + " TEXT, " +
                FIELD_KEY_PRODUCT_UNIT_ID + " TEXT, " +
                FIELD_TAX_RATE + " DECIMAL, " +
                FIELD_REFERENCE_ID + " TEXT, " +
                FIELD_REFERENCE_TYPE + " TEXT, " +
                FIELD_PRICE + " DECIMAL)",
            "CREATE TABLE " + TABLE_ESDRecordAccountProductPrice + " (" + FIELD_ESDRecordAccountProductPrice_id + " INTEGER PRIMARY KEY AUTOINCREMENT, " +
                FIELD_IS_UPDATED + " TEXT NOT NULL DEFAULT 'N', " +
                FIELD_KEY_PRODUCT_ID + " TEXT, " +
                FIELD_KEY_PRICE_LEVEL_ID + " TEXT, " +
                FIELD_KEY_ACCOUNT_ID + " TEXT, " +
                FIELD_KEY_PRODUCT_UNIT_ID + " TEXT, " +
                FIELD_QUANTITY + " DECIMAL, " +
                FIELD_TAX_RATE + " DECIMAL, " +
                FIELD_REFERENCE_ID + " TEXT, " +
                FIELD_REFERENCE_TYPE + " TEXT, " +
                FIELD_PRICE + " DECIMAL, " +
                FIELD_KEY_PRICEGROUP_ID + " TEXT)",
            "CREATE TABLE " + TABLE_ESDRecordAccountProductPriceGroup + " (" + FIELD_ESDRecordAccountProductPriceGroup_id + " INTEGER PRIMARY KEY AUTOINCREMENT, " +
                FIELD_KEY_PRICEGROUP_ID + " TEXT)",
            "CREATE TABLE " + TABLE_ESDRecordAccountProductPriceGroupAccount + " (" + FIELD_ESDRecordAccountProductPriceGroupAccount_id + " INTEGER PRIMARY KEY AUTOINCREMENT, " +
                FIELD_KEY_ACCOUNT_ID + " TEXT, " +
                FIELD_KEY_PRICEGROUP_ID + " TEXT)",
            "CREATE TABLE " + TABLE_ESD_PRODUCT_IMAGE + " (" + FIELD_ESDRECORDPRODUCTIMAGE_ID + " INTEGER PRIMARY KEY AUTOINCREMENT, " +
                FIELD_IS_UPDATED + " TEXT NOT NULL DEFAULT 'N', " +
                FIELD_KEY_IMAGE_ID + " TEXT, " +
                FIELD_KEY_PRODUCT_ID + " TEXT, " +
                FIELD_IMAGE_FULL_FILE_PATH + " TEXT, " +
                FIELD_TITLE + " TEXT, " +
                FIELD_DESCRIPTION + " TEXT, " +
                FIELD_ORDERING + " INTEGER, " +
                FIELD_IS_PRIMARY + " TEXT, " +
                FIELD_FILE_CHECKSUM_ID + " TEXT)",
            "CREATE TABLE " + TABLE_ESD_CATEGORY_IMAGE + " (" + FIELD_ESDRECORDCATEGORYIMAGE_ID + " INTEGER PRIMARY KEY AUTOINCREMENT, " +
                FIELD_IS_UPDATED + " TEXT NOT NULL DEFAULT 'N', " +
                FIELD_KEY_IMAGE_ID + " TEXT, " +
                FIELD_KEY_CATEGORY_ID + " TEXT, " +
                FIELD_IMAGE_FULL_FILE_PATH + " TEXT, " +
                FIELD_TITLE + " TEXT, " +
                FIELD_DESCRIPTION + " TEXT, " +
                FIELD_ORDERING + " INTEGER, " +
                FIELD_IS_PRIMARY + " TEXT, " +
                FIELD_FILE_CHECKSUM_ID + " TEXT)",
            "CREATE TABLE " + TABLE_ESD_CATEGORY_TREE_IMAGE + " (" + FIELD_ESDRECORDCATEGORYTREEIMAGE_ID + " INTEGER PRIMARY KEY AUTOINCREMENT, " +
                FIELD_IS_UPDATED + " TEXT NOT NULL DEFAULT 'N', " +
                FIELD_KEY_IMAGE_ID + " TEXT, " +
                FIELD_KEY_CATEGORY_TREE_ID + " TEXT, " +
                FIELD_IMAGE_FULL_FILE_PATH + " TEXT, " +
                FIELD_TITLE + " TEXT, " +
                FIELD_DESCRIPTION + " TEXT, " +
                FIELD_ORDERING + " INTEGER, " +
                FIELD_IS_PRIMARY + " TEXT, " +
                FIELD_FILE_CHECKSUM_ID + " TEXT)"
        };
    }
}
