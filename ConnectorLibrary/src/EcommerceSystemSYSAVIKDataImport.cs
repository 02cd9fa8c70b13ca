/*
 * Maps each kind of exported document to a fixed integer import type ID, numbered 1 to 28 with no
 * gaps or duplicates. The class holds only constants, so it has no state and needs no call order.
 * C# copies const values into each assembly that reads them at compile time, so a changed number
 * reaches callers only once they are rebuilt.
 */
namespace ConnectorLibrary
{
    /// <summary>
    /// The SYSAVIK platform's data import types: the import_type_id that push_import_data is given for each kind of
    /// ESD document the connector exports.
    /// </summary>
    public static class EcommerceSystemSYSAVIKDataImport
    {
        /// <summary>
        /// Numbering starts at 1, so 0 matches no import type here.
        /// </summary>
        public const int DATA_IMPORT_JSON_PRODUCT_ID = 1;
        public const int DATA_IMPORT_JSON_TAXCODE_ID = 2;
        public const int DATA_IMPORT_JSON_PRODUCT_PRICE_LEVEL_ID = 3;
        public const int DATA_IMPORT_JSON_PRODUCT_PRICING_ID = 4;
        public const int DATA_IMPORT_JSON_USER_ACCOUNT_ID = 5;
        public const int DATA_IMPORT_JSON_PRODUCT_CATEGORY_ID = 6;
        public const int DATA_IMPORT_JSON_PRODUCT_FLAG_ID = 7;
        public const int DATA_IMPORT_JSON_PRODUCT_KIT_ID = 8;
        public const int DATA_IMPORT_JSON_PRODUCT_STOCK_ID = 9;
        public const int DATA_IMPORT_JSON_SALESREP_ID = 10;
        /// <summary>
        /// Although the name lacks the _ID suffix, this is still an ID in the same sequence,
        /// between 10 and 12.
        /// </summary>
        public const int DATA_IMPORT_JSON_USER_ACCOUNT_ADDRESS = 11;
        public const int DATA_IMPORT_JSON_PRODUCT_ALTERNATE_ID = 12;
        public const int DATA_IMPORT_JSON_PRODUCT_PRICING_QUANTITY_ID = 13;
        public const int DATA_IMPORT_JSON_PRODUCT_PRICING_ACCOUNT_ID = 14;
        public const int DATA_IMPORT_JSON_PRODUCT_WAREHOUSE_ID = 15;
        public const int DATA_IMPORT_JSON_PRODUCT_ATTRIBUTE_ID = 16;
        public const int DATA_IMPORT_JSON_USER_ACCOUNT_CONTRACT_ID = 17;
        public const int DATA_IMPORT_JSON_PRODUCT_COMBINATION_ID = 18;
        public const int DATA_IMPORT_JSON_PRODUCT_RELATION_ID = 19;
        public const int DATA_IMPORT_JSON_PRODUCT_GROUP_ID = 20;
        public const int DATA_IMPORT_JSON_SELL_UNIT_ID = 21;
        public const int DATA_IMPORT_JSON_SURCHARGE_ID = 22;
        public const int DATA_IMPORT_JSON_PAYMENT_TYPE_ID = 23;
        public const int DATA_IMPORT_JSON_MAKER_ID = 24;
        public const int DATA_IMPORT_JSON_MAKER_MODEL_ID = 25;
        public const int DATA_IMPORT_JSON_MAKER_MODEL_MAPPING_ID = 26;
        public const int DATA_IMPORT_JSON_CURRENCY_EXCHANGE_RATE_ID = 27;
        /// <summary>
        /// This name also lacks the _ID suffix, yet it is the highest ID, 28.
        /// </summary>
        public const int DATA_IMPORT_JSON_CUSTOMER_ACCOUNT_CONTACT = 28;
    }
}
