/*
 * Defines the field layouts of a set of data-set record types as static arrays of field
 * definitions. Each definition holds a field name, a numeric data type code, a default value kept
 * as text and, where it is set, a column expression to use instead of the name. A separate array
 * pairs filter labels with SQL conditions that contain a table-name placeholder. The
 * createDBSearchFieldWhereClause overloads turn a field name, an operator code and a search value
 * into one SQL condition and attach it to an existing WHERE clause. Date-time fields become
 * millisecond counts from the Unix epoch and are compared as numbers, while every other field is
 * compared as quoted text.
 */
using System;

namespace ConnectorLibrary
{
    /// <summary>
    /// Each instance is one field definition. The arrays build their instances with object
    /// initializers, so any member left unset keeps the field defaults below: empty strings, and 0
    /// for dataType.
    /// </summary>
    public class ESDocumentDataSetRecordField
    {
        /// <summary>
        /// Codes stored in dataType. Only DATA_TYPE_LONG_DATETIME changes how
        /// createDBSearchFieldWhereClause behaves. Every other code falls through to the
        /// quoted-text comparison, and so does the 0 that an unset dataType holds.
        /// </summary>
        public const int DATA_TYPE_TEXT = 1;
        public const int DATA_TYPE_INT = 2;
        public const int DATA_TYPE_LONG = 3;
        public const int DATA_TYPE_DECIMAL = 4;
        public const int DATA_TYPE_ENUM_YN = 5;
        /// <summary>
        /// Used for date fields such as stockAvailableSinceDate and, in the maker layouts, for the
        /// created and modified timestamps. The search builder turns values of this type into
        /// milliseconds since 1970-01-01 UTC.
        /// </summary>
        public const int DATA_TYPE_LONG_DATETIME = 6;
        public const int DATA_TYPE_TEXT_COLOUR = 7;

        /// <summary>
        /// Marker that the conditions in RECORD_CHANGE_FILTER_FIELDS carry in place of a table
        /// name. Those conditions write the same text literally rather than referring to this
        /// constant, so the two must stay identical. A real table name has to replace the marker
        /// before a condition is usable as SQL.
        /// </summary>
        public const string DATA_TABLE_NAME_PLACEHOLDER = "<<table_name>>";

        /// <summary>
        /// Operator codes accepted by createDBSearchFieldWhereClause. No code means a plain
        /// contains search. Any code outside 1 to 9, such as 0, keeps the initial LIKE '%value%'
        /// for text fields and a BETWEEN range for date-time fields. Code 1 produces NOT LIKE
        /// '%value%', which excludes every value that contains the text anywhere.
        /// </summary>
        private const int SEARCH_OPERATOR_DOES_NOT_CONTAIN_EXACTLY = 1;
        private const int SEARCH_OPERATOR_EQUAL_TO_EXACTLY = 2;
        private const int SEARCH_OPERATOR_NOT_EQUAL_TO = 3;
        private const int SEARCH_OPERATOR_STARTS_WITH = 4;
        private const int SEARCH_OPERATOR_ENDS_WITH = 5;
        /// <summary>
        /// BETWEEN and NOT BETWEEN read two bounds from the search value, separated by " &amp;&amp;
        /// " with one space on each side.
        /// </summary>
        private const int SEARCH_OPERATOR_BETWEEN = 6;
        private const int SEARCH_OPERATOR_NOT_BETWEEN = 7;
        /// <summary>
        /// IN and NOT IN read a list whose items are separated by " || " exactly, with one space on
        /// each side. Items are not trimmed.
        /// </summary>
        private const int SEARCH_OPERATOR_IN = 8;
        private const int SEARCH_OPERATOR_NOT_IN = 9;

        /// <summary>
        /// Name of the field in a record. In RECORD_CHANGE_FILTER_FIELDS it holds the filter's
        /// display label instead.
        /// </summary>
        public string fieldName = "";
        /// <summary>
        /// One of the DATA_TYPE_ codes; 0 means the initializer did not set one.
        /// </summary>
        public int dataType = 0;
        /// <summary>
        /// Default kept as text whatever the data type, e.g. "0" for numbers, "Y" or "N" for flags,
        /// and "M" or "KG" for unit-of-measure codes.
        /// </summary>
        public string defaultValue = "";
        /// <summary>
        /// Column expression to use in place of fieldName when it is not empty. In
        /// RECORD_CHANGE_FILTER_FIELDS it holds a whole SQL condition instead.
        /// </summary>
        public string dbFieldName = "";

        /// <summary>
        /// Product record layout. Every record-layout array in this class starts with an integer
        /// dataSet...ID field and ends with isActive, isUpdated, createdDateTime,
        /// lastModifiedDateTime and notes, in that order. Here stockAvailableSinceDate is typed as
        /// a date-time while the two timestamps are plain longs. The short search overloads pick
        /// the type from the name suffix, so they still treat the timestamps as date-times and
        /// treat stockAvailableSinceDate as text. isPriceTaxInclusive has a Y/N default but is
        /// typed as plain text, unlike isKitted.
        /// </summary>
        public static ESDocumentDataSetRecordField[] PRODUCT_FIELDS = {
            new ESDocumentDataSetRecordField{ fieldName="dataSetProductID", dataType=DATA_TYPE_INT, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="keyProductID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="productCode", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="productSearchCode", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="name", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="description1", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="description2", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="description3", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="description4", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="metaTitle", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="metaKeywords", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="metaDescription", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="barcode", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="barcodeInner", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="brand", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="productClass", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="stockQuantity", dataType=DATA_TYPE_DECIMAL, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="stockLowQuantity", dataType=DATA_TYPE_DECIMAL, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="stockNoneQuantity", dataType=DATA_TYPE_DECIMAL, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="stockAvailableSinceDate", dataType=DATA_TYPE_LONG_DATETIME, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="unit", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="keySellUnitID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="packUnit", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="packQuantity", dataType=DATA_TYPE_DECIMAL, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="supplier", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="warehouse", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="keyTaxcodeID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="isPriceTaxInclusive", dataType=DATA_TYPE_TEXT, defaultValue="N" },
            new ESDocumentDataSetRecordField{ fieldName="averageCost", dataType=DATA_TYPE_DECIMAL, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="width", dataType=DATA_TYPE_DECIMAL, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="widthUnitMeasureCode", dataType=DATA_TYPE_TEXT, defaultValue="M" },
            new ESDocumentDataSetRecordField{ fieldName="height", dataType=DATA_TYPE_DECIMAL, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="heightUnitMeasureCode", dataType=DATA_TYPE_TEXT, defaultValue="M" },
            new ESDocumentDataSetRecordField{ fieldName="depth", dataType=DATA_TYPE_DECIMAL, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="depthUnitMeasureCode", dataType=DATA_TYPE_TEXT, defaultValue="M" },
            new ESDocumentDataSetRecordField{ fieldName="weight", dataType=DATA_TYPE_DECIMAL, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="weightUnitMeasureCode", dataType=DATA_TYPE_TEXT, defaultValue="KG" },
            new ESDocumentDataSetRecordField{ fieldName="UNSPSC", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="isKitted", dataType=DATA_TYPE_ENUM_YN, defaultValue="N" },
            new ESDocumentDataSetRecordField{ fieldName="deliveryTimeInStock", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="deliveryTimeNoStock", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="kitProductsSetPrice", dataType=DATA_TYPE_ENUM_YN, defaultValue="N" },
            new ESDocumentDataSetRecordField{ fieldName="ordering", dataType=DATA_TYPE_INT, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="isActive", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="isUpdated", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="createdDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="lastModifiedDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="notes", dataType=DATA_TYPE_TEXT, defaultValue="" }};

        /// <summary>
        /// A subset of the product layout that shares dataSetProductID, keyProductID and the
        /// trailing fields with PRODUCT_FIELDS. qtyAvailable is the only entry with a dbFieldName,
        /// which maps it to the stockQuantity column, itself a field of the product layout.
        /// </summary>
        public static ESDocumentDataSetRecordField[] STOCK_QUANTITY_FIELDS = {
            new ESDocumentDataSetRecordField{ fieldName="dataSetProductID", dataType=DATA_TYPE_INT, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="keyProductID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="qtyAvailable", dataType=DATA_TYPE_DECIMAL, defaultValue="0", dbFieldName="stockQuantity" },
            new ESDocumentDataSetRecordField{ fieldName="stockAvailableSinceDate", dataType=DATA_TYPE_LONG_DATETIME, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="isActive", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="isUpdated", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="createdDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="lastModifiedDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="notes", dataType=DATA_TYPE_TEXT, defaultValue="" }};

        /// <summary>
        /// Category tree layout. ordering is a decimal here and in MAKER_FIELDS, an integer in most
        /// other layouts, and text in COMBINATION_PROFILE_FIELD_FIELDS.
        /// </summary>
        public static ESDocumentDataSetRecordField[] CATEGORY_TREE_FIELDS = {
            new ESDocumentDataSetRecordField{ fieldName="dataSetCategoryTreeID", dataType=DATA_TYPE_INT, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="keyCategoryTreeID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="categoryTreeCode", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="name", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="description", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="ordering", dataType=DATA_TYPE_DECIMAL, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="isMakerModelCategoryTree", dataType=DATA_TYPE_ENUM_YN, defaultValue="N" },
            new ESDocumentDataSetRecordField{ fieldName="isActive", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="isUpdated", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="createdDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="lastModifiedDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="notes", dataType=DATA_TYPE_TEXT, defaultValue="" }};

        /// <summary>
        /// Category layout. keyCategoryTreeID has the same name as the key field of
        /// CATEGORY_TREE_FIELDS, and keyCategoryParentID holds another key as text. colour uses the
        /// colour text type, as the colour field of ATTRIBUTE_FIELDS also does.
        /// </summary>
        public static ESDocumentDataSetRecordField[] CATEGORY_FIELDS = {
            new ESDocumentDataSetRecordField{ fieldName="dataSetCategoryID", dataType=DATA_TYPE_INT, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="keyCategoryID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="keyCategoryParentID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="keyCategoryTreeID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="categoryCode", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="name", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="description1", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="description2", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="description3", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="description4", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="metaTitle", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="metaDescription", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="metaKeywords", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="ordering", dataType=DATA_TYPE_INT, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="colour", dataType=DATA_TYPE_TEXT_COLOUR, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="isActive", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="isUpdated", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="createdDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="lastModifiedDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="notes", dataType=DATA_TYPE_TEXT, defaultValue="" }};

        /// <summary>
        /// Image layout keyed to a category. After the owner key it matches
        /// CATEGORY_TREE_IMAGE_FIELDS and PRODUCT_IMAGE_FIELDS field for field, including isPrimary
        /// defaulting to Y.
        /// </summary>
        public static ESDocumentDataSetRecordField[] CATEGORY_IMAGE_FIELDS = {
            new ESDocumentDataSetRecordField{ fieldName="dataSetCategoryImageID", dataType=DATA_TYPE_INT, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="keyCategoryID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="keyImageID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="imageFullFilePath", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="title", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="description", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="ordering", dataType=DATA_TYPE_INT, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="isPrimary", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="isActive", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="isUpdated", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="createdDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="lastModifiedDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="notes", dataType=DATA_TYPE_TEXT, defaultValue="" }};

        /// <summary>
        /// Same shape as CATEGORY_IMAGE_FIELDS, with keyCategoryTreeID as the owner key.
        /// </summary>
        public static ESDocumentDataSetRecordField[] CATEGORY_TREE_IMAGE_FIELDS = {
            new ESDocumentDataSetRecordField{ fieldName="dataSetCategoryTreeImageID", dataType=DATA_TYPE_INT, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="keyCategoryTreeID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="keyImageID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="imageFullFilePath", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="title", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="description", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="ordering", dataType=DATA_TYPE_INT, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="isPrimary", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="isActive", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="isUpdated", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="createdDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="lastModifiedDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="notes", dataType=DATA_TYPE_TEXT, defaultValue="" }};

        /// <summary>
        /// Sell unit layout. isBaseUnit and isPricedOffBaseUnit default to Y but are typed as text.
        /// baseQuantity and parentQuantity are text with an empty default rather than decimals.
        /// </summary>
        public static ESDocumentDataSetRecordField[] SELL_UNIT_FIELDS = {
            new ESDocumentDataSetRecordField{ fieldName="dataSetSellUnitID", dataType=DATA_TYPE_INT, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="keySellUnitID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="sellUnitCode", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="sellUnitLabel", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="isBaseUnit", dataType=DATA_TYPE_TEXT, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="isPricedOffBaseUnit", dataType=DATA_TYPE_TEXT, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="baseQuantity", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="parentQuantity", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="keySellUnitParentID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="isActive", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="isUpdated", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="createdDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="lastModifiedDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="notes", dataType=DATA_TYPE_TEXT, defaultValue="" }};

        /// <summary>
        /// Per-product form of the sell unit layout. It repeats the label, base-unit and quantity
        /// fields, adds keyProductID, and adds minOrderQuantity and incrementOrderQuantity, both
        /// defaulting to 1. For each of width, height, depth and weight it places a package
        /// measurement beside the plain one, with the same M and KG unit-code defaults as
        /// PRODUCT_FIELDS.
        /// </summary>
        public static ESDocumentDataSetRecordField[] PRODUCT_SELL_UNIT_FIELDS = {
            new ESDocumentDataSetRecordField{ fieldName="dataSetProductSellUnitID", dataType=DATA_TYPE_INT, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="keyProductID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="keySellUnitID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="sellUnitLabel", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="isBaseUnit", dataType=DATA_TYPE_TEXT, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="isPricedOffBaseUnit", dataType=DATA_TYPE_TEXT, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="baseQuantity", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="parentQuantity", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="keySellUnitParentID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="minOrderQuantity", dataType=DATA_TYPE_DECIMAL, defaultValue="1" },
            new ESDocumentDataSetRecordField{ fieldName="incrementOrderQuantity", dataType=DATA_TYPE_DECIMAL, defaultValue="1" },
            new ESDocumentDataSetRecordField{ fieldName="width", dataType=DATA_TYPE_DECIMAL, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="packageWidth", dataType=DATA_TYPE_DECIMAL, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="widthUnitMeasureCode", dataType=DATA_TYPE_TEXT, defaultValue="M" },
            new ESDocumentDataSetRecordField{ fieldName="height", dataType=DATA_TYPE_DECIMAL, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="packageHeight", dataType=DATA_TYPE_DECIMAL, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="heightUnitMeasureCode", dataType=DATA_TYPE_TEXT, defaultValue="M" },
            new ESDocumentDataSetRecordField{ fieldName="depth", dataType=DATA_TYPE_DECIMAL, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="packageDepth", dataType=DATA_TYPE_DECIMAL, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="depthUnitMeasureCode", dataType=DATA_TYPE_TEXT, defaultValue="M" },
            new ESDocumentDataSetRecordField{ fieldName="weight", dataType=DATA_TYPE_DECIMAL, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="packageWeight", dataType=DATA_TYPE_DECIMAL, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="weightUnitMeasureCode", dataType=DATA_TYPE_TEXT, defaultValue="KG" },
            new ESDocumentDataSetRecordField{ fieldName="isActive", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="isUpdated", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="createdDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="lastModifiedDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="notes", dataType=DATA_TYPE_TEXT, defaultValue="" }};

        /// <summary>
        /// In this layout and in the attribute, attribute-category and combination layouts that
        /// follow, isActive and isUpdated are typed as text rather than DATA_TYPE_ENUM_YN, with the
        /// same Y default.
        /// </summary>
        public static ESDocumentDataSetRecordField[] ATTRIBUTE_PROFILE_FIELDS = {
            new ESDocumentDataSetRecordField{ fieldName="dataSetAttributeProfileID", dataType=DATA_TYPE_INT, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="keyAttributeProfileID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="name", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="description", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="isActive", dataType=DATA_TYPE_TEXT, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="isUpdated", dataType=DATA_TYPE_TEXT, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="createdDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="lastModifiedDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="notes", dataType=DATA_TYPE_TEXT, defaultValue="" }};

        /// <summary>
        /// Attribute layout. Its entry named dataType is a record value whose default is the text
        /// STRING, not this class's own dataType member, which is DATA_TYPE_TEXT for that entry. Of
        /// the four useFor flags, products defaults to Y and the other three to N.
        /// </summary>
        public static ESDocumentDataSetRecordField[] ATTRIBUTE_FIELDS = {
            new ESDocumentDataSetRecordField{ fieldName="dataSetAttributeID", dataType=DATA_TYPE_INT, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="keyAttributeProfileID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="keyAttributeID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="name", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="dataType", dataType=DATA_TYPE_TEXT, defaultValue="STRING" },
            new ESDocumentDataSetRecordField{ fieldName="useForProducts", dataType=DATA_TYPE_TEXT, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="useForLocations", dataType=DATA_TYPE_TEXT, defaultValue="N" },
            new ESDocumentDataSetRecordField{ fieldName="useForMakerModels", dataType=DATA_TYPE_TEXT, defaultValue="N" },
            new ESDocumentDataSetRecordField{ fieldName="useForMakerModelMappings", dataType=DATA_TYPE_TEXT, defaultValue="N" },
            new ESDocumentDataSetRecordField{ fieldName="colour", dataType=DATA_TYPE_TEXT_COLOUR, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="isActive", dataType=DATA_TYPE_TEXT, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="isUpdated", dataType=DATA_TYPE_TEXT, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="createdDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="lastModifiedDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="notes", dataType=DATA_TYPE_TEXT, defaultValue="" }};

        /// <summary>
        /// Links an attribute key to a category key. The record holds only the two keys and the
        /// shared trailing fields.
        /// </summary>
        public static ESDocumentDataSetRecordField[] ATTRIBUTE_CATEGORY_FIELDS = {
            new ESDocumentDataSetRecordField{ fieldName="dataSetAttributeCategoryID", dataType=DATA_TYPE_INT, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="keyAttributeID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="keyCategoryID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="isActive", dataType=DATA_TYPE_TEXT, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="isUpdated", dataType=DATA_TYPE_TEXT, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="createdDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="lastModifiedDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="notes", dataType=DATA_TYPE_TEXT, defaultValue="" }};

        /// <summary>
        /// Combination profile layout. Its key field keyComboProfileID also appears, under the same
        /// name, in the profile-field and product-parent layouts.
        /// </summary>
        public static ESDocumentDataSetRecordField[] COMBINATION_PROFILE_FIELDS = {
            new ESDocumentDataSetRecordField{ fieldName="dataSetCombinationProfileID", dataType=DATA_TYPE_INT, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="keyComboProfileID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="profileName", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="description", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="isActive", dataType=DATA_TYPE_TEXT, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="isUpdated", dataType=DATA_TYPE_TEXT, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="createdDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="lastModifiedDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="notes", dataType=DATA_TYPE_TEXT, defaultValue="" }};

        /// <summary>
        /// The entry named fieldName is a record value, not this class's fieldName member. ordering
        /// is text here, with default "0".
        /// </summary>
        public static ESDocumentDataSetRecordField[] COMBINATION_PROFILE_FIELD_FIELDS = {
            new ESDocumentDataSetRecordField{ fieldName="dataSetCombinationProfileFieldID", dataType=DATA_TYPE_INT, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="keyComboProfileID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="keyComboProfileFieldID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="fieldName", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="ordering", dataType=DATA_TYPE_TEXT, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="isActive", dataType=DATA_TYPE_TEXT, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="isUpdated", dataType=DATA_TYPE_TEXT, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="createdDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="lastModifiedDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="notes", dataType=DATA_TYPE_TEXT, defaultValue="" }};

        /// <summary>
        /// Field value layout. It carries keyComboProfileFieldID, as
        /// COMBINATION_PROFILE_FIELD_FIELDS does, plus its own keyComboProfileFieldValueID.
        /// ordering is an integer here.
        /// </summary>
        public static ESDocumentDataSetRecordField[] COMBINATION_PROFILE_FIELD_VALUE_FIELDS = {
            new ESDocumentDataSetRecordField{ fieldName="dataSetCombinationProfileFieldValueID", dataType=DATA_TYPE_INT, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="keyComboProfileFieldID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="keyComboProfileFieldValueID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="fieldValue", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="ordering", dataType=DATA_TYPE_INT, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="isActive", dataType=DATA_TYPE_TEXT, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="isUpdated", dataType=DATA_TYPE_TEXT, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="createdDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="lastModifiedDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="notes", dataType=DATA_TYPE_TEXT, defaultValue="" }};

        /// <summary>
        /// Pairs keyComboProfileID with keyProductID.
        /// </summary>
        public static ESDocumentDataSetRecordField[] COMBINATION_PRODUCT_PARENT_FIELDS = {
            new ESDocumentDataSetRecordField{ fieldName="dataSetProductCombinationParentID", dataType=DATA_TYPE_INT, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="keyComboProfileID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="keyProductID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="isActive", dataType=DATA_TYPE_TEXT, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="isUpdated", dataType=DATA_TYPE_TEXT, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="createdDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="lastModifiedDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="notes", dataType=DATA_TYPE_TEXT, defaultValue="" }};

        /// <summary>
        /// Product image layout, with the same fields as CATEGORY_IMAGE_FIELDS after the owner key.
        /// </summary>
        public static ESDocumentDataSetRecordField[] PRODUCT_IMAGE_FIELDS = {
            new ESDocumentDataSetRecordField{ fieldName="dataSetProductImageID", dataType=DATA_TYPE_INT, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="keyProductID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="keyImageID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="imageFullFilePath", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="title", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="description", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="ordering", dataType=DATA_TYPE_INT, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="isPrimary", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="isActive", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="isUpdated", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="createdDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="lastModifiedDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="notes", dataType=DATA_TYPE_TEXT, defaultValue="" }};

        /// <summary>
        /// Product attachment layout. The path field is named fullFilePath here, not
        /// imageFullFilePath as in the image layouts, and there is no description, ordering or
        /// isPrimary.
        /// </summary>
        public static ESDocumentDataSetRecordField[] PRODUCT_ATTACHMENT_FIELDS = {
            new ESDocumentDataSetRecordField{ fieldName="dataSetProductAttachmentID", dataType=DATA_TYPE_INT, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="keyProductID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="keyAttachmentID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="fullFilePath", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="title", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="isActive", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="isUpdated", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="createdDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="lastModifiedDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="notes", dataType=DATA_TYPE_TEXT, defaultValue="" }};

        /// <summary>
        /// Pairs keyProductID with keyRelatedProductID.
        /// </summary>
        public static ESDocumentDataSetRecordField[] ITEM_RELATION_FIELDS = {
            new ESDocumentDataSetRecordField{ fieldName="dataSetItemRelationID", dataType=DATA_TYPE_INT, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="keyProductID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="keyRelatedProductID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="isActive", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="isUpdated", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="createdDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="lastModifiedDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="notes", dataType=DATA_TYPE_TEXT, defaultValue="" }};

        /// <summary>
        /// Alternate code layout. isUseCode and isSupplierCode default to N, and both account keys
        /// default to an empty string.
        /// </summary>
        public static ESDocumentDataSetRecordField[] PRODUCT_ALTERNATE_CODE_FIELDS = {
            new ESDocumentDataSetRecordField{ fieldName="dataSetProductAlternateCodeID", dataType=DATA_TYPE_INT, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="keyProductID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="alternateCode", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="isUseCode", dataType=DATA_TYPE_ENUM_YN, defaultValue="N" },
            new ESDocumentDataSetRecordField{ fieldName="isSupplierCode", dataType=DATA_TYPE_ENUM_YN, defaultValue="N" },
            new ESDocumentDataSetRecordField{ fieldName="keySupplierAccountID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="keyCustomerAccountID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="isActive", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="isUpdated", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="createdDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="lastModifiedDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="notes", dataType=DATA_TYPE_TEXT, defaultValue="" }};

        /// <summary>
        /// Kit component layout linking keyComponentProductID with keyKitProductID. quantity
        /// defaults to 1.
        /// </summary>
        public static ESDocumentDataSetRecordField[] PRODUCT_KIT_COMPONENT_FIELDS = {
            new ESDocumentDataSetRecordField{ fieldName="dataSetProductKitComponentID", dataType=DATA_TYPE_INT, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="keyComponentProductID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="keyKitProductID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="quantity", dataType=DATA_TYPE_DECIMAL, defaultValue="1" },
            new ESDocumentDataSetRecordField{ fieldName="ordering", dataType=DATA_TYPE_INT, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="isActive", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="isUpdated", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="createdDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="lastModifiedDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="notes", dataType=DATA_TYPE_TEXT, defaultValue="" }};

        /// <summary>
        /// Flag layout. PRODUCT_FLAG_FIELDS carries its keyFlagID under the same name.
        /// </summary>
        public static ESDocumentDataSetRecordField[] FLAG_FIELDS = {
            new ESDocumentDataSetRecordField{ fieldName="dataSetFlagID", dataType=DATA_TYPE_INT, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="keyFlagID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="flagCode", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="flagName", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="description", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="isActive", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="isUpdated", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="createdDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="lastModifiedDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="notes", dataType=DATA_TYPE_TEXT, defaultValue="" }};

        /// <summary>
        /// Pairs keyProductID with keyFlagID.
        /// </summary>
        public static ESDocumentDataSetRecordField[] PRODUCT_FLAG_FIELDS = {
            new ESDocumentDataSetRecordField{ fieldName="dataSetProductFlagID", dataType=DATA_TYPE_INT, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="keyProductID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="keyFlagID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="isActive", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="isUpdated", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="createdDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="lastModifiedDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="notes", dataType=DATA_TYPE_TEXT, defaultValue="" }};

        /// <summary>
        /// Location layout. Unlike every other decimal field in this class, latitude and longitude
        /// default to an empty string rather than a number. isGeographic defaults to Y.
        /// </summary>
        public static ESDocumentDataSetRecordField[] LOCATION_FIELDS = {
            new ESDocumentDataSetRecordField{ fieldName="dataSetLocationID", dataType=DATA_TYPE_INT, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="keyLocationID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="locationCode", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="locationName", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="address1", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="address2", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="address3", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="region", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="country", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="postcode", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="latitude", dataType=DATA_TYPE_DECIMAL, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="longitude", dataType=DATA_TYPE_DECIMAL, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="locationType", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="contact", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="phone", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="fax", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="email", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="website", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="isGeographic", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="isActive", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="isUpdated", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="createdDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="lastModifiedDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="notes", dataType=DATA_TYPE_TEXT, defaultValue="" }};

        /// <summary>
        /// Quantities per product and location. All seven qty fields are decimals defaulting to
        /// "0". qtyAvailable has no dbFieldName here, unlike the field of the same name in
        /// STOCK_QUANTITY_FIELDS.
        /// </summary>
        public static ESDocumentDataSetRecordField[] LOCATION_STOCK_QUANTITY_FIELDS = {
            new ESDocumentDataSetRecordField{ fieldName="dataSetLocationStockQuantityID", dataType=DATA_TYPE_INT, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="keyProductID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="keyLocationID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="qtyAvailable", dataType=DATA_TYPE_DECIMAL, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="qtyOnHand", dataType=DATA_TYPE_DECIMAL, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="qtyOrdered", dataType=DATA_TYPE_DECIMAL, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="qtyOrderable", dataType=DATA_TYPE_DECIMAL, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="qtyBackordered", dataType=DATA_TYPE_DECIMAL, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="qtyReserved", dataType=DATA_TYPE_DECIMAL, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="qtyConsigned", dataType=DATA_TYPE_DECIMAL, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="isActive", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="isUpdated", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="createdDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="lastModifiedDateTime", dataType=DATA_TYPE_LONG, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="notes", dataType=DATA_TYPE_TEXT, defaultValue="" }};

        /// <summary>
        /// Maker layout. Here and in MAKER_MODEL_FIELDS, createdDateTime and lastModifiedDateTime
        /// are typed DATA_TYPE_LONG_DATETIME rather than DATA_TYPE_LONG, and establishedDate is
        /// also a date-time. authorityNumberTypes is a decimal defaulting to 0, while the
        /// authorityNumbers and authorityNumberLabels beside it are text.
        /// </summary>
        public static ESDocumentDataSetRecordField[] MAKER_FIELDS = {
            new ESDocumentDataSetRecordField{ fieldName="dataSetMakerID", dataType=DATA_TYPE_INT, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="keyMakerID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="makerCode", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="makerSearchCode", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="name", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="groupClass", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="ordering", dataType=DATA_TYPE_DECIMAL, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="orgName", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="authorityNumbers", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="authorityNumberLabels", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="authorityNumberTypes", dataType=DATA_TYPE_DECIMAL, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="establishedDate", dataType=DATA_TYPE_LONG_DATETIME, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="isActive", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="isUpdated", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="createdDateTime", dataType=DATA_TYPE_LONG_DATETIME, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="lastModifiedDateTime", dataType=DATA_TYPE_LONG_DATETIME, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="notes", dataType=DATA_TYPE_TEXT, defaultValue="" }};

        /// <summary>
        /// Maker model layout carrying keyMakerID and keyMakerModelID. releasedDate and createdDate
        /// are date-time fields in addition to the shared timestamps.
        /// </summary>
        public static ESDocumentDataSetRecordField[] MAKER_MODEL_FIELDS = {
            new ESDocumentDataSetRecordField{ fieldName="dataSetMakerModelID", dataType=DATA_TYPE_INT, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="keyMakerID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="keyMakerModelID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="modelCode", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="modelSubCode", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="modelSearchCode", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="name", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="groupClass", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="releasedDate", dataType=DATA_TYPE_LONG_DATETIME, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="createdDate", dataType=DATA_TYPE_LONG_DATETIME, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="isActive", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="isUpdated", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y" },
            new ESDocumentDataSetRecordField{ fieldName="createdDateTime", dataType=DATA_TYPE_LONG_DATETIME, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="lastModifiedDateTime", dataType=DATA_TYPE_LONG_DATETIME, defaultValue="0" },
            new ESDocumentDataSetRecordField{ fieldName="notes", dataType=DATA_TYPE_TEXT, defaultValue="" }};

        /// <summary>
        /// Links a model key to a category key and a product key. The ID, quantity and trailing
        /// fields have dbFieldName values prefixed with maker_model_mapping., so those columns are
        /// named together with their table. The three key fields have no dbFieldName.
        /// </summary>
        public static ESDocumentDataSetRecordField[] MAKER_MODEL_MAPPING_FIELDS = {
            new ESDocumentDataSetRecordField{ fieldName="dataSetMakerModelMappingID", dataType=DATA_TYPE_INT, defaultValue="0", dbFieldName="maker_model_mapping.dataSetMakerModelMappingID" },
            new ESDocumentDataSetRecordField{ fieldName="keyMakerModelID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="keyCategoryID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="keyProductID", dataType=DATA_TYPE_TEXT, defaultValue="" },
            new ESDocumentDataSetRecordField{ fieldName="quantity", dataType=DATA_TYPE_DECIMAL, defaultValue="0", dbFieldName="maker_model_mapping.quantity" },
            new ESDocumentDataSetRecordField{ fieldName="isActive", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y", dbFieldName="maker_model_mapping.isActive" },
            new ESDocumentDataSetRecordField{ fieldName="isUpdated", dataType=DATA_TYPE_ENUM_YN, defaultValue="Y", dbFieldName="maker_model_mapping.isUpdated" },
            new ESDocumentDataSetRecordField{ fieldName="createdDateTime", dataType=DATA_TYPE_LONG, defaultValue="0", dbFieldName="maker_model_mapping.createdDateTime" },
            new ESDocumentDataSetRecordField{ fieldName="lastModifiedDateTime", dataType=DATA_TYPE_LONG, defaultValue="0", dbFieldName="maker_model_mapping.lastModifiedDateTime" },
            new ESDocumentDataSetRecordField{ fieldName="notes", dataType=DATA_TYPE_TEXT, defaultValue="", dbFieldName="maker_model_mapping.notes" }};

        /// <summary>
        /// Filter choices rather than record fields. fieldName is the label and dbFieldName is the
        /// SQL condition, with &lt;&lt;table_name&gt;&gt; standing for the table. Show All Records
        /// has an empty condition. With t as the table, Show Active And Updated becomes t.isActive
        /// = 'Y' AND t.isUpdated = 'Y'.
        /// </summary>
        public static ESDocumentDataSetRecordField[] RECORD_CHANGE_FILTER_FIELDS = {
            new ESDocumentDataSetRecordField{ fieldName="Show All Records", dataType=DATA_TYPE_TEXT, defaultValue="", dbFieldName="" },
            new ESDocumentDataSetRecordField{ fieldName="Show Active", dataType=DATA_TYPE_TEXT, defaultValue="", dbFieldName="<<table_name>>.isActive = 'Y'" },
            new ESDocumentDataSetRecordField{ fieldName="Show Active And Updated", dataType=DATA_TYPE_TEXT, defaultValue="", dbFieldName="<<table_name>>.isActive = 'Y' AND <<table_name>>.isUpdated = 'Y'" },
            new ESDocumentDataSetRecordField{ fieldName="Show Inactive", dataType=DATA_TYPE_TEXT, defaultValue="", dbFieldName="<<table_name>>.isActive = 'N'" },
            new ESDocumentDataSetRecordField{ fieldName="Show Inactive And Not Updated", dataType=DATA_TYPE_TEXT, defaultValue="", dbFieldName="<<table_name>>.isActive = 'N' AND <<table_name>>.isUpdated = 'N'" },
            new ESDocumentDataSetRecordField{ fieldName="Show Updated", dataType=DATA_TYPE_TEXT, defaultValue="", dbFieldName="<<table_name>>.isUpdated = 'Y'" },
            new ESDocumentDataSetRecordField{ fieldName="Show Not Updated", dataType=DATA_TYPE_TEXT, defaultValue="", dbFieldName="<<table_name>>.isUpdated = 'N'" }};

        /// <summary>
        /// Short overload with no date format and no prefixing of the existing clause. The data
        /// type comes from the name alone. A name ending in createdDateTime or
        /// lastModifiedDateTime, including a qualified name such as
        /// maker_model_mapping.createdDateTime, is treated as a date-time, and any other name as
        /// text, whatever type the layout arrays give it. fieldName must not be null, because
        /// EndsWith is called on it.
        /// </summary>
        public static string createDBSearchFieldWhereClause(string existingWhereClause, string fieldName, int searchFieldOperatorID, string searchFieldValue)
        {
            return createDBSearchFieldWhereClause(existingWhereClause, fieldName, (fieldName.EndsWith("createdDateTime")
                                                                                   || fieldName.EndsWith("lastModifiedDateTime")) ? DATA_TYPE_LONG_DATETIME : DATA_TYPE_TEXT,
                                                  searchFieldOperatorID, searchFieldValue, "", false);
        }

        /// <summary>
        /// Same type choice as the overload above, but the caller decides whether the result begins
        /// with existingWhereClause or only with the " AND " joiner.
        /// </summary>
        public static string createDBSearchFieldWhereClause(string existingWhereClause, string fieldName, int searchFieldOperatorID, string searchFieldValue, bool prefixExistingWhereClause)
        {
            return createDBSearchFieldWhereClause(existingWhereClause, fieldName, (fieldName.EndsWith("createdDateTime")
                                                                                   || fieldName.EndsWith("lastModifiedDateTime")) ? DATA_TYPE_LONG_DATETIME : DATA_TYPE_TEXT,
                                                  searchFieldOperatorID, searchFieldValue, "", prefixExistingWhereClause);
        }

        /// <summary>
        /// Builds one condition and its joiner. The first switch sets the operator and the wildcard
        /// or bracket text for text fields, and splits range and list values. Then either the
        /// date-time branch rebuilds operator and value as millisecond numbers, or the text branch
        /// wraps the value in quotes. Single quotes in text values are doubled, but the field name
        /// is inserted as given. fieldDataType only matters when it equals DATA_TYPE_LONG_DATETIME.
        /// </summary>
        public static string createDBSearchFieldWhereClause(string existingWhereClause, string fieldName, int fieldDataType, int searchFieldOperatorID, string searchFieldValue, string dateTimeStringFormat, bool prefixExistingWhereClause)
        {
            // The defaults describe a contains search, LIKE '%value%'. For text fields, every
            // operator code not handled in the switch keeps it.
            string operatorString = " LIKE ";
            string operatorValuePrefix = "%";
            string operatorValueSuffix = "%";
            // Set early only by IN and NOT IN. Otherwise the text branch builds it and the
            // date-time branch overwrites it.
            string operatorValue = "";
            string fieldValue = searchFieldValue;
            // Upper bound of a range. It stays empty unless BETWEEN or NOT BETWEEN finds a second
            // piece.
            string fieldValueTo = "";

            // Opening quote for text values. For ranges, rangeOperatorSuffix becomes "' AND '",
            // which closes and reopens the quotes, so a range renders as 'from' AND 'to' inside
            // the single outer pair added at the end.
            string rangeOperatorPrefix = "'";
            string rangeOperatorSuffix = "";
            string[] valueArray;

            // Unix epoch in UTC. Date-time values are compared as whole milliseconds elapsed since
            // this instant.
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            switch (searchFieldOperatorID)
            {
                // Code 1 keeps the %value% wildcards, so it excludes values that contain the text
                // anywhere, not just values equal to it.
                case SEARCH_OPERATOR_DOES_NOT_CONTAIN_EXACTLY:
                    operatorString = " NOT LIKE ";
                    break;
                // Exact comparisons drop the wildcards, e.g. ab becomes = 'ab'.
                case SEARCH_OPERATOR_EQUAL_TO_EXACTLY:
                    operatorString = " = ";
                    operatorValuePrefix = "";
                    operatorValueSuffix = "";
                    break;
                // Exact inequality, without wildcards, e.g. ab becomes != 'ab'.
                case SEARCH_OPERATOR_NOT_EQUAL_TO:
                    operatorString = " != ";
                    operatorValuePrefix = "";
                    operatorValueSuffix = "";
                    break;
                // Wildcard after the value only, e.g. ab becomes LIKE 'ab%'.
                case SEARCH_OPERATOR_STARTS_WITH:
                    operatorString = " LIKE ";
                    operatorValuePrefix = "";
                    operatorValueSuffix = "%";
                    break;
                // Wildcard before the value only, e.g. ab becomes LIKE '%ab'.
                case SEARCH_OPERATOR_ENDS_WITH:
                    operatorString = " LIKE ";
                    operatorValuePrefix = "%";
                    operatorValueSuffix = "";
                    break;
                // Range operator. The value is split on " && " and empty pieces are dropped. "10
                // && 20" gives fieldValue 10 and fieldValueTo 20, which render for text as BETWEEN
                // '10' AND '20'. Pieces after the second are ignored.
                case SEARCH_OPERATOR_BETWEEN:
                    operatorString = " BETWEEN ";
                    operatorValuePrefix = "";
                    operatorValueSuffix = "";
                    rangeOperatorSuffix = "' AND '";
                    valueArray = fieldValue.Split(new[] { " && " }, StringSplitOptions.RemoveEmptyEntries);
                    if (valueArray.Length > 1)
                    {
                        fieldValue = valueArray[0];
                        fieldValueTo = valueArray[1];
                    }
                    else if (valueArray.Length == 1)
                    {
                        // A single piece becomes the lower bound and the upper bound stays empty.
                        // " && 20" drops its empty first piece and so renders for text as BETWEEN
                        // '20' AND ''.
                        fieldValue = valueArray[0];
                    }
                    else
                    {
                        // An empty search value yields no pieces, so the lower bound is empty. For
                        // a date-time field, the later parse of that empty text throws a
                        // FormatException.
                        fieldValue = "";
                    }
                    break;
                // Same splitting as BETWEEN, with the range negated.
                case SEARCH_OPERATOR_NOT_BETWEEN:
                    operatorString = " NOT BETWEEN ";
                    operatorValuePrefix = "";
                    operatorValueSuffix = "";
                    rangeOperatorSuffix = "' AND '";
                    valueArray = fieldValue.Split(new[] { " && " }, StringSplitOptions.RemoveEmptyEntries);
                    if (valueArray.Length > 1)
                    {
                        fieldValue = valueArray[0];
                        fieldValueTo = valueArray[1];
                    }
                    else if (valueArray.Length == 1)
                    {
                        fieldValue = valueArray[0];
                    }
                    else
                    {
                        fieldValue = "";
                    }
                    break;
                // The whole list is rendered here. Quotes are doubled first, then each " || "
                // becomes "','", so "a || b" becomes ('a','b'), giving name IN('a','b') with no
                // space before the bracket. An empty value gives ('').
                case SEARCH_OPERATOR_IN:
                    operatorString = " IN";
                    operatorValuePrefix = "(";
                    operatorValueSuffix = ")";
                    operatorValue = operatorValuePrefix + "'" + fieldValue.Replace("'", "''").Replace(" || ", "','") + "'" + operatorValueSuffix;
                    break;
                // Same rendering as IN, negated.
                case SEARCH_OPERATOR_NOT_IN:
                    operatorString = " NOT IN";
                    operatorValuePrefix = "(";
                    operatorValueSuffix = ")";
                    operatorValue = operatorValuePrefix + "'" + fieldValue.Replace("'", "''").Replace(" || ", "','") + "'" + operatorValueSuffix;
                    break;
            }

            // Date-time fields are compared as numbers, so the quoting and wildcards chosen above
            // are replaced in this branch.
            if (fieldDataType == DATA_TYPE_LONG_DATETIME)
            {
                string[] valueInArray;
                DateTime epochFrom;
                DateTime epochTo;

                // Lists are handled and returned inside this branch, so they never reach the
                // shared return at the end.
                if (searchFieldOperatorID == SEARCH_OPERATOR_IN
                    || searchFieldOperatorID == SEARCH_OPERATOR_NOT_IN)
                {
                    // Only the exact format string yyyy turns on whole-year handling. Any other
                    // format is ignored here, and each item is parsed with Convert.ToDateTime.
                    bool isYearFormat = !string.IsNullOrWhiteSpace(dateTimeStringFormat) && dateTimeStringFormat == "yyyy";
                    // In year mode the operator is empty, because each year becomes its own
                    // BETWEEN condition inside the brackets. Otherwise it is " IN" or " NOT IN".
                    operatorString = isYearFormat
                                      ? "" : (searchFieldOperatorID == SEARCH_OPERATOR_NOT_IN ? " NOT" : "") + " IN";
                    operatorValuePrefix = "(";
                    operatorValueSuffix = ")";
                    // Cleared so the loop can build the converted list in its place.
                    fieldValue = "";

                    // Splits the original search value on " || " and drops empty pieces. With no
                    // pieces, the result is an empty pair of brackets.
                    valueInArray = searchFieldValue.Split(new[] { " || " }, StringSplitOptions.RemoveEmptyEntries);
                    for (int v = 0; v < valueInArray.Length; v++)
                    {
                        if (isYearFormat)
                        {
                            // Each item is trimmed and parsed against the yyyy pattern with the
                            // invariant culture. Text that does not match the pattern throws a
                            // FormatException.
                            epochFrom = DateTime.ParseExact(valueInArray[v].Trim(), dateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
                            // Start of the year, 1 January 00:00:00, with unspecified kind, so
                            // ToUniversalTime below treats it as local time.
                            epochFrom = new DateTime(epochFrom.Year, 1, 1, 0, 0, 0);
                            // The end bound is one second past the start of the next year.
                            epochTo = new DateTime(epochFrom.Year + 1, 1, 1, 0, 0, 1);
                            // timeFrom holds the end bound and timeTo the start bound, the reverse
                            // of their names. The string below prints timeTo first, so each range
                            // still runs upward from the start of the year.
                            TimeSpan timeFrom = (epochTo.ToUniversalTime() - epoch);
                            TimeSpan timeTo = (epochFrom.ToUniversalTime() - epoch);
                            // Each year adds "fieldName BETWEEN start AND end". Years are joined
                            // by OR for IN, and by AND with NOT BETWEEN for NOT IN. On a machine
                            // whose local zone is UTC, "2019 || 2020" with IN gives (
                            // createdDateTime BETWEEN 1546300800000 AND 1577836801000 OR
                            // createdDateTime BETWEEN 1577836800000 AND 1609459201000).
                            fieldValue += (v > 0 ? (searchFieldOperatorID == SEARCH_OPERATOR_NOT_IN ? " AND " : " OR ") : "") + " " + fieldName + " " + (searchFieldOperatorID == SEARCH_OPERATOR_NOT_IN ? "NOT " : "") + "BETWEEN " + ((long)timeTo.TotalMilliseconds).ToString() + " AND " + ((long)timeFrom.TotalMilliseconds).ToString();
                        }
                        else
                        {
                            // Other items are parsed with Convert.ToDateTime, which follows the
                            // current culture, and listed as comma-separated millisecond values.
                            // On a UTC machine, the first days of 2019 and 2020 give
                            // createdDateTime IN(1546300800000,1577836800000).
                            epochFrom = Convert.ToDateTime(valueInArray[v]);
                            TimeSpan time = (epochFrom.ToUniversalTime() - epoch);
                            fieldValue += (v > 0 ? "," : "") + ((long)time.TotalMilliseconds).ToString();
                        }
                    }
                    // With no existing clause this result begins with "WHERE " and no leading
                    // space, unlike the final return. Otherwise the existing clause, when
                    // prefixing, and " AND " come first. In year mode the field name and operator
                    // are left out, because each bracketed condition already contains them.
                    return (!string.IsNullOrWhiteSpace(existingWhereClause) ? (prefixExistingWhereClause ? existingWhereClause : "") + " AND " : "WHERE ")
                           + (isYearFormat ? "" : fieldName + operatorString) + operatorValuePrefix + fieldValue + operatorValueSuffix;
                }
                else
                {
                    // Single-value date comparisons. For yyyy the bounds run from 1 January
                    // 00:00:00 to 00:00:01 on 1 January of the next year; otherwise both bounds
                    // are the same instant. For BETWEEN and NOT BETWEEN, fieldValue already holds
                    // the lower piece split off earlier.
                    if (!string.IsNullOrWhiteSpace(dateTimeStringFormat) && dateTimeStringFormat == "yyyy")
                    {
                        epochFrom = DateTime.ParseExact(fieldValue.Trim(), dateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
                        epochTo = new DateTime(epochFrom.Year + 1, 1, 1, 0, 0, 1);
                    }
                    else
                    {
                        // Convert.ToDateTime uses the current culture. An empty or unparseable
                        // value throws a FormatException.
                        epochFrom = Convert.ToDateTime(fieldValue);
                        epochTo = epochFrom;
                    }

                    // The column holds milliseconds, so every operator becomes a numeric BETWEEN
                    // or NOT BETWEEN over the two bounds. Codes 1, 3 and 7 exclude the range. All
                    // others, unknown codes included, test whether the value falls inside it.
                    switch (searchFieldOperatorID)
                    {
                        case SEARCH_OPERATOR_DOES_NOT_CONTAIN_EXACTLY:
                            operatorString = " NOT BETWEEN ";
                            break;
                        // For a year, equality drops the extra second, so the range ends exactly
                        // at the start of the next year. On a UTC machine, 2019 gives BETWEEN
                        // 1546300800000 AND 1577836800000. Without yyyy both bounds are one
                        // instant, which matches only that exact millisecond.
                        case SEARCH_OPERATOR_EQUAL_TO_EXACTLY:
                            operatorString = " BETWEEN ";
                            operatorValuePrefix = "";
                            operatorValueSuffix = "";
                            if (!string.IsNullOrWhiteSpace(dateTimeStringFormat) && dateTimeStringFormat == "yyyy")
                            {
                                epochTo = new DateTime(epochFrom.Year + 1, 1, 1, 0, 0, 0);
                            }
                            break;
                        // Same bounds as equality, negated.
                        case SEARCH_OPERATOR_NOT_EQUAL_TO:
                            operatorString = " NOT BETWEEN ";
                            operatorValuePrefix = "";
                            operatorValueSuffix = "";
                            if (!string.IsNullOrWhiteSpace(dateTimeStringFormat) && dateTimeStringFormat == "yyyy")
                            {
                                epochTo = new DateTime(epochFrom.Year + 1, 1, 1, 0, 0, 0);
                            }
                            break;
                        // Starts with and ends with test the plain range. For a year this keeps
                        // the extra second on the upper bound.
                        case SEARCH_OPERATOR_STARTS_WITH:
                            operatorString = " BETWEEN ";
                            operatorValuePrefix = "";
                            operatorValueSuffix = "";
                            break;
                        case SEARCH_OPERATOR_ENDS_WITH:
                            operatorString = " BETWEEN ";
                            operatorValuePrefix = "";
                            operatorValueSuffix = "";
                            break;
                        case SEARCH_OPERATOR_BETWEEN:
                            operatorString = " BETWEEN ";
                            operatorValuePrefix = "";
                            operatorValueSuffix = "";
                            break;
                        case SEARCH_OPERATOR_NOT_BETWEEN:
                            operatorString = " NOT BETWEEN ";
                            operatorValuePrefix = "";
                            operatorValueSuffix = "";
                            break;
                        default:
                            operatorString = " BETWEEN ";
                            break;
                    }

                    // Only ranges read a second bound. Without one, the upper bound stays as set
                    // from the first value: the end of that year in yyyy mode, or the same instant
                    // otherwise.
                    if (searchFieldOperatorID == SEARCH_OPERATOR_BETWEEN
                        || searchFieldOperatorID == SEARCH_OPERATOR_NOT_BETWEEN)
                    {
                        if (!string.IsNullOrWhiteSpace(fieldValueTo))
                        {
                            // For years, the upper bound is the start of the year after the second
                            // one, so "2019 && 2020" spans 1 January 2019 to 1 January 2021
                            // 00:00:00.
                            if (!string.IsNullOrWhiteSpace(dateTimeStringFormat) && dateTimeStringFormat == "yyyy")
                            {
                                epochTo = DateTime.ParseExact(fieldValueTo.Trim(), dateTimeStringFormat, System.Globalization.CultureInfo.InvariantCulture);
                                epochTo = new DateTime(epochTo.Year + 1, 1, 1, 0, 0, 0);
                            }
                            else
                            {
                                // A non-year upper bound is used exactly as parsed. The order of
                                // the two bounds is not checked, and in standard SQL a BETWEEN
                                // whose first bound is larger matches nothing.
                                epochTo = Convert.ToDateTime(fieldValueTo);
                            }
                        }
                    }

                    // calculate date-times
                    TimeSpan timeSpanFrom = (epochFrom.ToUniversalTime() - epoch);
                    // Both bounds are converted from local time to UTC before the epoch is
                    // subtracted, so the same input gives different numbers on machines in
                    // different time zones.
                    TimeSpan timeSpanTo = (epochTo.ToUniversalTime() - epoch);
                    // The cast drops fractional milliseconds. The value renders without quotes as
                    // "from AND to", e.g. 1546300800000 AND 1546300800000.
                    operatorValue = (((long)timeSpanFrom.TotalMilliseconds).ToString() + " AND " + ((long)timeSpanTo.TotalMilliseconds).ToString());
                }
            }
            else
            { 
                // if value has not been specified in IN/NOT IN clause
                if (string.IsNullOrWhiteSpace(operatorValue))
                {
                    // The text value sits in one pair of quotes. Contains with ab gives '%ab%',
                    // equality with O'Brien gives 'O''Brien', and a range gives '10' AND '20'. For
                    // non-range operators, rangeOperatorSuffix and fieldValueTo are empty and add
                    // nothing.
                    operatorValue = rangeOperatorPrefix + operatorValuePrefix + fieldValue.Replace("'", "''") + rangeOperatorSuffix + fieldValueTo.Replace("'", "''") + operatorValueSuffix + "'";
                }
            }
            // Attaches the condition. With existing WHERE a = 1 and prefixing, name equal to x
            // gives WHERE a = 1 AND name = 'x'. Without prefixing, the result is " AND name = 'x'"
            // for the caller to append. With a blank existing clause it is " WHERE name = 'x'",
            // with a leading space.
            return (!string.IsNullOrWhiteSpace(existingWhereClause) ? (prefixExistingWhereClause ? existingWhereClause : "") + " AND " : " WHERE ")
                   + fieldName + operatorString + operatorValue;
        }
    }
}
