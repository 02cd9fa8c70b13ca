-- An ESD data set (SQLite): every table and column that the ESDocumentDataSetImport* classes
-- read and write when EcommerceSystemESDDataSet imports a document into the data set named by
-- connector_esd_data_set.FilePath. Create a data set with `sqlite3 file.db < esd_data_set_schema.sql`.
-- Each table holds the records of one kind, keyed by the document's key field(s) (compared
-- without case); an import marks the records it writes isUpdated 'Y' and, in COMPLETE transfer
-- mode, the records missing from the document isActive 'N'. Dates are epoch milliseconds.
-- Text columns default to '' (or the field's default in ESDocumentDataSetRecordField) and number
-- columns to 0, since the imports read them with GetString/GetDecimal, which do not take NULL;
-- quantities are NUMERIC so that the decimals the imports bind (as text) are stored as numbers.

CREATE TABLE product (
    dataSetProductID INTEGER PRIMARY KEY AUTOINCREMENT,
    keyProductID TEXT NOT NULL DEFAULT '',
    productCode TEXT NOT NULL DEFAULT '',
    productSearchCode TEXT NOT NULL DEFAULT '',
    name TEXT NOT NULL DEFAULT '',
    description1 TEXT NOT NULL DEFAULT '',
    description2 TEXT NOT NULL DEFAULT '',
    description3 TEXT NOT NULL DEFAULT '',
    description4 TEXT NOT NULL DEFAULT '',
    metaTitle TEXT NOT NULL DEFAULT '',
    metaKeywords TEXT NOT NULL DEFAULT '',
    metaDescription TEXT NOT NULL DEFAULT '',
    barcode TEXT NOT NULL DEFAULT '',
    barcodeInner TEXT NOT NULL DEFAULT '',
    brand TEXT NOT NULL DEFAULT '',
    productClass TEXT NOT NULL DEFAULT '',
    stockQuantity NUMERIC NOT NULL DEFAULT 0,
    stockLowQuantity NUMERIC NOT NULL DEFAULT 0,
    stockNoneQuantity NUMERIC NOT NULL DEFAULT 0,
    stockAvailableSinceDate INTEGER NOT NULL DEFAULT 0,
    unit TEXT NOT NULL DEFAULT '',
    keySellUnitID TEXT NOT NULL DEFAULT '',
    packUnit TEXT NOT NULL DEFAULT '',
    packQuantity NUMERIC NOT NULL DEFAULT 0,
    supplier TEXT NOT NULL DEFAULT '',
    warehouse TEXT NOT NULL DEFAULT '',
    keyTaxcodeID TEXT NOT NULL DEFAULT '',
    isPriceTaxInclusive TEXT NOT NULL DEFAULT 'N',
    averageCost NUMERIC NOT NULL DEFAULT 0,
    width NUMERIC NOT NULL DEFAULT 0,
    widthUnitMeasureCode TEXT NOT NULL DEFAULT 'M',
    height NUMERIC NOT NULL DEFAULT 0,
    heightUnitMeasureCode TEXT NOT NULL DEFAULT 'M',
    depth NUMERIC NOT NULL DEFAULT 0,
    depthUnitMeasureCode TEXT NOT NULL DEFAULT 'M',
    weight NUMERIC NOT NULL DEFAULT 0,
    weightUnitMeasureCode TEXT NOT NULL DEFAULT 'KG',
    UNSPSC TEXT NOT NULL DEFAULT '',
    isKitted TEXT NOT NULL DEFAULT 'N',
    deliveryTimeInStock TEXT NOT NULL DEFAULT '',
    deliveryTimeNoStock TEXT NOT NULL DEFAULT '',
    kitProductsSetPrice TEXT NOT NULL DEFAULT 'N',
    ordering INTEGER NOT NULL DEFAULT 0,
    isActive TEXT NOT NULL DEFAULT 'Y',
    isUpdated TEXT NOT NULL DEFAULT 'Y',
    createdDateTime INTEGER NOT NULL DEFAULT 0,
    lastModifiedDateTime INTEGER NOT NULL DEFAULT 0,
    notes TEXT NOT NULL DEFAULT ''
);

CREATE TABLE product_sell_unit (
    dataSetProductSellUnitID INTEGER PRIMARY KEY AUTOINCREMENT,
    keyProductID TEXT NOT NULL DEFAULT '',
    keySellUnitID TEXT NOT NULL DEFAULT '',
    sellUnitLabel TEXT NOT NULL DEFAULT '',
    isBaseUnit TEXT NOT NULL DEFAULT 'Y',
    isPricedOffBaseUnit TEXT NOT NULL DEFAULT 'Y',
    baseQuantity NUMERIC NOT NULL DEFAULT 0,
    parentQuantity NUMERIC NOT NULL DEFAULT 0,
    keySellUnitParentID TEXT NOT NULL DEFAULT '',
    minOrderQuantity NUMERIC NOT NULL DEFAULT 1,
    incrementOrderQuantity NUMERIC NOT NULL DEFAULT 1,
    width NUMERIC NOT NULL DEFAULT 0,
    packageWidth NUMERIC NOT NULL DEFAULT 0,
    widthUnitMeasureCode TEXT NOT NULL DEFAULT 'M',
    height NUMERIC NOT NULL DEFAULT 0,
    packageHeight NUMERIC NOT NULL DEFAULT 0,
    heightUnitMeasureCode TEXT NOT NULL DEFAULT 'M',
    depth NUMERIC NOT NULL DEFAULT 0,
    packageDepth NUMERIC NOT NULL DEFAULT 0,
    depthUnitMeasureCode TEXT NOT NULL DEFAULT 'M',
    weight NUMERIC NOT NULL DEFAULT 0,
    packageWeight NUMERIC NOT NULL DEFAULT 0,
    weightUnitMeasureCode TEXT NOT NULL DEFAULT 'KG',
    isActive TEXT NOT NULL DEFAULT 'Y',
    isUpdated TEXT NOT NULL DEFAULT 'Y',
    createdDateTime INTEGER NOT NULL DEFAULT 0,
    lastModifiedDateTime INTEGER NOT NULL DEFAULT 0,
    notes TEXT NOT NULL DEFAULT ''
);

CREATE TABLE sell_unit (
    dataSetSellUnitID INTEGER PRIMARY KEY AUTOINCREMENT,
    keySellUnitID TEXT NOT NULL DEFAULT '',
    sellUnitCode TEXT NOT NULL DEFAULT '',
    sellUnitLabel TEXT NOT NULL DEFAULT '',
    isBaseUnit TEXT NOT NULL DEFAULT 'Y',
    isPricedOffBaseUnit TEXT NOT NULL DEFAULT 'Y',
    baseQuantity NUMERIC NOT NULL DEFAULT 0,
    parentQuantity NUMERIC NOT NULL DEFAULT 0,
    keySellUnitParentID TEXT NOT NULL DEFAULT '',
    isActive TEXT NOT NULL DEFAULT 'Y',
    isUpdated TEXT NOT NULL DEFAULT 'Y',
    createdDateTime INTEGER NOT NULL DEFAULT 0,
    lastModifiedDateTime INTEGER NOT NULL DEFAULT 0,
    notes TEXT NOT NULL DEFAULT ''
);

CREATE TABLE category_tree (
    dataSetCategoryTreeID INTEGER PRIMARY KEY AUTOINCREMENT,
    keyCategoryTreeID TEXT NOT NULL DEFAULT '',
    categoryTreeCode TEXT NOT NULL DEFAULT '',
    name TEXT NOT NULL DEFAULT '',
    description TEXT NOT NULL DEFAULT '',
    ordering NUMERIC NOT NULL DEFAULT 0,
    isMakerModelCategoryTree TEXT NOT NULL DEFAULT 'N',
    isActive TEXT NOT NULL DEFAULT 'Y',
    isUpdated TEXT NOT NULL DEFAULT 'Y',
    createdDateTime INTEGER NOT NULL DEFAULT 0,
    lastModifiedDateTime INTEGER NOT NULL DEFAULT 0,
    notes TEXT NOT NULL DEFAULT ''
);

CREATE TABLE category (
    dataSetCategoryID INTEGER PRIMARY KEY AUTOINCREMENT,
    keyCategoryID TEXT NOT NULL DEFAULT '',
    keyCategoryParentID TEXT NOT NULL DEFAULT '',
    keyCategoryTreeID TEXT NOT NULL DEFAULT '',
    categoryCode TEXT NOT NULL DEFAULT '',
    name TEXT NOT NULL DEFAULT '',
    description1 TEXT NOT NULL DEFAULT '',
    description2 TEXT NOT NULL DEFAULT '',
    description3 TEXT NOT NULL DEFAULT '',
    description4 TEXT NOT NULL DEFAULT '',
    metaTitle TEXT NOT NULL DEFAULT '',
    metaDescription TEXT NOT NULL DEFAULT '',
    metaKeywords TEXT NOT NULL DEFAULT '',
    ordering INTEGER NOT NULL DEFAULT 0,
    colour TEXT NOT NULL DEFAULT '',
    isActive TEXT NOT NULL DEFAULT 'Y',
    isUpdated TEXT NOT NULL DEFAULT 'Y',
    createdDateTime INTEGER NOT NULL DEFAULT 0,
    lastModifiedDateTime INTEGER NOT NULL DEFAULT 0,
    notes TEXT NOT NULL DEFAULT ''
);

CREATE TABLE category_image (
    dataSetCategoryImageID INTEGER PRIMARY KEY AUTOINCREMENT,
    keyCategoryID TEXT NOT NULL DEFAULT '',
    keyImageID TEXT NOT NULL DEFAULT '',
    imageFullFilePath TEXT NOT NULL DEFAULT '',
    title TEXT NOT NULL DEFAULT '',
    description TEXT NOT NULL DEFAULT '',
    ordering INTEGER NOT NULL DEFAULT 0,
    isPrimary TEXT NOT NULL DEFAULT 'Y',
    isActive TEXT NOT NULL DEFAULT 'Y',
    isUpdated TEXT NOT NULL DEFAULT 'Y',
    createdDateTime INTEGER NOT NULL DEFAULT 0,
    lastModifiedDateTime INTEGER NOT NULL DEFAULT 0,
    notes TEXT NOT NULL DEFAULT ''
);

CREATE TABLE category_tree_image (
    dataSetCategoryTreeImageID INTEGER PRIMARY KEY AUTOINCREMENT,
    keyCategoryTreeID TEXT NOT NULL DEFAULT '',
    keyImageID TEXT NOT NULL DEFAULT '',
    imageFullFilePath TEXT NOT NULL DEFAULT '',
    title TEXT NOT NULL DEFAULT '',
    description TEXT NOT NULL DEFAULT '',
    ordering INTEGER NOT NULL DEFAULT 0,
    isPrimary TEXT NOT NULL DEFAULT 'Y',
    isActive TEXT NOT NULL DEFAULT 'Y',
    isUpdated TEXT NOT NULL DEFAULT 'Y',
    createdDateTime INTEGER NOT NULL DEFAULT 0,
    lastModifiedDateTime INTEGER NOT NULL DEFAULT 0,
    notes TEXT NOT NULL DEFAULT ''
);

CREATE TABLE attribute_profile (
    dataSetAttributeProfileID INTEGER PRIMARY KEY AUTOINCREMENT,
    keyAttributeProfileID TEXT NOT NULL DEFAULT '',
    name TEXT NOT NULL DEFAULT '',
    description TEXT NOT NULL DEFAULT '',
    isActive TEXT NOT NULL DEFAULT 'Y',
    isUpdated TEXT NOT NULL DEFAULT 'Y',
    createdDateTime INTEGER NOT NULL DEFAULT 0,
    lastModifiedDateTime INTEGER NOT NULL DEFAULT 0,
    notes TEXT NOT NULL DEFAULT ''
);

CREATE TABLE attribute (
    dataSetAttributeID INTEGER PRIMARY KEY AUTOINCREMENT,
    keyAttributeProfileID TEXT NOT NULL DEFAULT '',
    keyAttributeID TEXT NOT NULL DEFAULT '',
    name TEXT NOT NULL DEFAULT '',
    dataType TEXT NOT NULL DEFAULT 'STRING',
    useForProducts TEXT NOT NULL DEFAULT 'Y',
    useForLocations TEXT NOT NULL DEFAULT 'N',
    useForMakerModels TEXT NOT NULL DEFAULT 'N',
    useForMakerModelMappings TEXT NOT NULL DEFAULT 'N',
    colour TEXT NOT NULL DEFAULT '',
    isActive TEXT NOT NULL DEFAULT 'Y',
    isUpdated TEXT NOT NULL DEFAULT 'Y',
    createdDateTime INTEGER NOT NULL DEFAULT 0,
    lastModifiedDateTime INTEGER NOT NULL DEFAULT 0,
    notes TEXT NOT NULL DEFAULT ''
);

CREATE TABLE combination_profile (
    dataSetCombinationProfileID INTEGER PRIMARY KEY AUTOINCREMENT,
    keyComboProfileID TEXT NOT NULL DEFAULT '',
    profileName TEXT NOT NULL DEFAULT '',
    description TEXT NOT NULL DEFAULT '',
    isActive TEXT NOT NULL DEFAULT 'Y',
    isUpdated TEXT NOT NULL DEFAULT 'Y',
    createdDateTime INTEGER NOT NULL DEFAULT 0,
    lastModifiedDateTime INTEGER NOT NULL DEFAULT 0,
    notes TEXT NOT NULL DEFAULT ''
);

CREATE TABLE combination_profile_field (
    dataSetCombinationProfileFieldID INTEGER PRIMARY KEY AUTOINCREMENT,
    keyComboProfileID TEXT NOT NULL DEFAULT '',
    keyComboProfileFieldID TEXT NOT NULL DEFAULT '',
    fieldName TEXT NOT NULL DEFAULT '',
    ordering NUMERIC NOT NULL DEFAULT 0,
    isActive TEXT NOT NULL DEFAULT 'Y',
    isUpdated TEXT NOT NULL DEFAULT 'Y',
    createdDateTime INTEGER NOT NULL DEFAULT 0,
    lastModifiedDateTime INTEGER NOT NULL DEFAULT 0,
    notes TEXT NOT NULL DEFAULT ''
);

CREATE TABLE combination_profile_field_value (
    dataSetCombinationProfileFieldValueID INTEGER PRIMARY KEY AUTOINCREMENT,
    keyComboProfileFieldID TEXT NOT NULL DEFAULT '',
    keyComboProfileFieldValueID TEXT NOT NULL DEFAULT '',
    fieldValue TEXT NOT NULL DEFAULT '',
    ordering INTEGER NOT NULL DEFAULT 0,
    isActive TEXT NOT NULL DEFAULT 'Y',
    isUpdated TEXT NOT NULL DEFAULT 'Y',
    createdDateTime INTEGER NOT NULL DEFAULT 0,
    lastModifiedDateTime INTEGER NOT NULL DEFAULT 0,
    notes TEXT NOT NULL DEFAULT ''
);

CREATE TABLE product_combination_parent (
    dataSetProductCombinationParentID INTEGER PRIMARY KEY AUTOINCREMENT,
    keyComboProfileID TEXT NOT NULL DEFAULT '',
    keyProductID TEXT NOT NULL DEFAULT '',
    isActive TEXT NOT NULL DEFAULT 'Y',
    isUpdated TEXT NOT NULL DEFAULT 'Y',
    createdDateTime INTEGER NOT NULL DEFAULT 0,
    lastModifiedDateTime INTEGER NOT NULL DEFAULT 0,
    notes TEXT NOT NULL DEFAULT ''
);

CREATE TABLE product_image (
    dataSetProductImageID INTEGER PRIMARY KEY AUTOINCREMENT,
    keyProductID TEXT NOT NULL DEFAULT '',
    keyImageID TEXT NOT NULL DEFAULT '',
    imageFullFilePath TEXT NOT NULL DEFAULT '',
    title TEXT NOT NULL DEFAULT '',
    description TEXT NOT NULL DEFAULT '',
    ordering INTEGER NOT NULL DEFAULT 0,
    isPrimary TEXT NOT NULL DEFAULT 'Y',
    isActive TEXT NOT NULL DEFAULT 'Y',
    isUpdated TEXT NOT NULL DEFAULT 'Y',
    createdDateTime INTEGER NOT NULL DEFAULT 0,
    lastModifiedDateTime INTEGER NOT NULL DEFAULT 0,
    notes TEXT NOT NULL DEFAULT ''
);

CREATE TABLE product_attachment (
    dataSetProductAttachmentID INTEGER PRIMARY KEY AUTOINCREMENT,
    keyProductID TEXT NOT NULL DEFAULT '',
    keyAttachmentID TEXT NOT NULL DEFAULT '',
    fullFilePath TEXT NOT NULL DEFAULT '',
    title TEXT NOT NULL DEFAULT '',
    isActive TEXT NOT NULL DEFAULT 'Y',
    isUpdated TEXT NOT NULL DEFAULT 'Y',
    createdDateTime INTEGER NOT NULL DEFAULT 0,
    lastModifiedDateTime INTEGER NOT NULL DEFAULT 0,
    notes TEXT NOT NULL DEFAULT ''
);

CREATE TABLE item_relation (
    dataSetItemRelationID INTEGER PRIMARY KEY AUTOINCREMENT,
    keyProductID TEXT NOT NULL DEFAULT '',
    keyRelatedProductID TEXT NOT NULL DEFAULT '',
    isActive TEXT NOT NULL DEFAULT 'Y',
    isUpdated TEXT NOT NULL DEFAULT 'Y',
    createdDateTime INTEGER NOT NULL DEFAULT 0,
    lastModifiedDateTime INTEGER NOT NULL DEFAULT 0,
    notes TEXT NOT NULL DEFAULT ''
);

CREATE TABLE product_alternate_code (
    dataSetProductAlternateCodeID INTEGER PRIMARY KEY AUTOINCREMENT,
    keyProductID TEXT NOT NULL DEFAULT '',
    alternateCode TEXT NOT NULL DEFAULT '',
    isUseCode TEXT NOT NULL DEFAULT 'N',
    isSupplierCode TEXT NOT NULL DEFAULT 'N',
    keySupplierAccountID TEXT NOT NULL DEFAULT '',
    keyCustomerAccountID TEXT NOT NULL DEFAULT '',
    isActive TEXT NOT NULL DEFAULT 'Y',
    isUpdated TEXT NOT NULL DEFAULT 'Y',
    createdDateTime INTEGER NOT NULL DEFAULT 0,
    lastModifiedDateTime INTEGER NOT NULL DEFAULT 0,
    notes TEXT NOT NULL DEFAULT ''
);

CREATE TABLE product_kit_component (
    dataSetProductKitComponentID INTEGER PRIMARY KEY AUTOINCREMENT,
    keyComponentProductID TEXT NOT NULL DEFAULT '',
    keyKitProductID TEXT NOT NULL DEFAULT '',
    quantity NUMERIC NOT NULL DEFAULT 1,
    ordering INTEGER NOT NULL DEFAULT 0,
    isActive TEXT NOT NULL DEFAULT 'Y',
    isUpdated TEXT NOT NULL DEFAULT 'Y',
    createdDateTime INTEGER NOT NULL DEFAULT 0,
    lastModifiedDateTime INTEGER NOT NULL DEFAULT 0,
    notes TEXT NOT NULL DEFAULT ''
);

CREATE TABLE flag (
    dataSetFlagID INTEGER PRIMARY KEY AUTOINCREMENT,
    keyFlagID TEXT NOT NULL DEFAULT '',
    flagCode TEXT NOT NULL DEFAULT '',
    flagName TEXT NOT NULL DEFAULT '',
    description TEXT NOT NULL DEFAULT '',
    isActive TEXT NOT NULL DEFAULT 'Y',
    isUpdated TEXT NOT NULL DEFAULT 'Y',
    createdDateTime INTEGER NOT NULL DEFAULT 0,
    lastModifiedDateTime INTEGER NOT NULL DEFAULT 0,
    notes TEXT NOT NULL DEFAULT ''
);

CREATE TABLE product_flag (
    dataSetProductFlagID INTEGER PRIMARY KEY AUTOINCREMENT,
    keyProductID TEXT NOT NULL DEFAULT '',
    keyFlagID TEXT NOT NULL DEFAULT '',
    isActive TEXT NOT NULL DEFAULT 'Y',
    isUpdated TEXT NOT NULL DEFAULT 'Y',
    createdDateTime INTEGER NOT NULL DEFAULT 0,
    lastModifiedDateTime INTEGER NOT NULL DEFAULT 0,
    notes TEXT NOT NULL DEFAULT ''
);

CREATE TABLE location (
    dataSetLocationID INTEGER PRIMARY KEY AUTOINCREMENT,
    keyLocationID TEXT NOT NULL DEFAULT '',
    locationCode TEXT NOT NULL DEFAULT '',
    locationName TEXT NOT NULL DEFAULT '',
    address1 TEXT NOT NULL DEFAULT '',
    address2 TEXT NOT NULL DEFAULT '',
    address3 TEXT NOT NULL DEFAULT '',
    region TEXT NOT NULL DEFAULT '',
    country TEXT NOT NULL DEFAULT '',
    postcode TEXT NOT NULL DEFAULT '',
    latitude NUMERIC NOT NULL DEFAULT 0,
    longitude NUMERIC NOT NULL DEFAULT 0,
    locationType TEXT NOT NULL DEFAULT '',
    contact TEXT NOT NULL DEFAULT '',
    phone TEXT NOT NULL DEFAULT '',
    fax TEXT NOT NULL DEFAULT '',
    email TEXT NOT NULL DEFAULT '',
    website TEXT NOT NULL DEFAULT '',
    isGeographic TEXT NOT NULL DEFAULT 'Y',
    isActive TEXT NOT NULL DEFAULT 'Y',
    isUpdated TEXT NOT NULL DEFAULT 'Y',
    createdDateTime INTEGER NOT NULL DEFAULT 0,
    lastModifiedDateTime INTEGER NOT NULL DEFAULT 0,
    notes TEXT NOT NULL DEFAULT ''
);

CREATE TABLE location_stock_quantity (
    dataSetLocationStockQuantityID INTEGER PRIMARY KEY AUTOINCREMENT,
    keyProductID TEXT NOT NULL DEFAULT '',
    keyLocationID TEXT NOT NULL DEFAULT '',
    qtyAvailable NUMERIC NOT NULL DEFAULT 0,
    qtyOnHand NUMERIC NOT NULL DEFAULT 0,
    qtyOrdered NUMERIC NOT NULL DEFAULT 0,
    qtyOrderable NUMERIC NOT NULL DEFAULT 0,
    qtyBackordered NUMERIC NOT NULL DEFAULT 0,
    qtyReserved NUMERIC NOT NULL DEFAULT 0,
    qtyConsigned NUMERIC NOT NULL DEFAULT 0,
    isActive TEXT NOT NULL DEFAULT 'Y',
    isUpdated TEXT NOT NULL DEFAULT 'Y',
    createdDateTime INTEGER NOT NULL DEFAULT 0,
    lastModifiedDateTime INTEGER NOT NULL DEFAULT 0,
    notes TEXT NOT NULL DEFAULT ''
);

CREATE TABLE maker (
    dataSetMakerID INTEGER PRIMARY KEY AUTOINCREMENT,
    keyMakerID TEXT NOT NULL DEFAULT '',
    makerCode TEXT NOT NULL DEFAULT '',
    makerSearchCode TEXT NOT NULL DEFAULT '',
    name TEXT NOT NULL DEFAULT '',
    groupClass TEXT NOT NULL DEFAULT '',
    ordering NUMERIC NOT NULL DEFAULT 0,
    orgName TEXT NOT NULL DEFAULT '',
    authorityNumbers TEXT NOT NULL DEFAULT '',
    authorityNumberLabels TEXT NOT NULL DEFAULT '',
    authorityNumberTypes NUMERIC NOT NULL DEFAULT 0,
    establishedDate INTEGER NOT NULL DEFAULT 0,
    isActive TEXT NOT NULL DEFAULT 'Y',
    isUpdated TEXT NOT NULL DEFAULT 'Y',
    createdDateTime INTEGER NOT NULL DEFAULT 0,
    lastModifiedDateTime INTEGER NOT NULL DEFAULT 0,
    notes TEXT NOT NULL DEFAULT ''
);

CREATE TABLE maker_model (
    dataSetMakerModelID INTEGER PRIMARY KEY AUTOINCREMENT,
    keyMakerID TEXT NOT NULL DEFAULT '',
    keyMakerModelID TEXT NOT NULL DEFAULT '',
    modelCode TEXT NOT NULL DEFAULT '',
    modelSubCode TEXT NOT NULL DEFAULT '',
    modelSearchCode TEXT NOT NULL DEFAULT '',
    name TEXT NOT NULL DEFAULT '',
    groupClass TEXT NOT NULL DEFAULT '',
    releasedDate INTEGER NOT NULL DEFAULT 0,
    createdDate INTEGER NOT NULL DEFAULT 0,
    isActive TEXT NOT NULL DEFAULT 'Y',
    isUpdated TEXT NOT NULL DEFAULT 'Y',
    createdDateTime INTEGER NOT NULL DEFAULT 0,
    lastModifiedDateTime INTEGER NOT NULL DEFAULT 0,
    notes TEXT NOT NULL DEFAULT ''
);

CREATE TABLE maker_model_mapping (
    dataSetMakerModelMappingID INTEGER PRIMARY KEY AUTOINCREMENT,
    keyMakerModelID TEXT NOT NULL DEFAULT '',
    keyCategoryID TEXT NOT NULL DEFAULT '',
    keyProductID TEXT NOT NULL DEFAULT '',
    quantity NUMERIC NOT NULL DEFAULT 0,
    isActive TEXT NOT NULL DEFAULT 'Y',
    isUpdated TEXT NOT NULL DEFAULT 'Y',
    createdDateTime INTEGER NOT NULL DEFAULT 0,
    lastModifiedDateTime INTEGER NOT NULL DEFAULT 0,
    notes TEXT NOT NULL DEFAULT ''
);

CREATE TABLE product_category (
    dataSetProductCategoryID INTEGER PRIMARY KEY AUTOINCREMENT,
    keyCategoryID TEXT NOT NULL DEFAULT '',
    keyProductID TEXT NOT NULL DEFAULT '',
    isActive TEXT NOT NULL DEFAULT 'Y',
    isUpdated TEXT NOT NULL DEFAULT 'Y',
    createdDateTime INTEGER NOT NULL DEFAULT 0,
    lastModifiedDateTime INTEGER NOT NULL DEFAULT 0,
    notes TEXT NOT NULL DEFAULT ''
);

CREATE TABLE product_combination (
    dataSetProductCombinationID INTEGER PRIMARY KEY AUTOINCREMENT,
    keyComboProfileFieldID TEXT NOT NULL DEFAULT '',
    keyFieldValueID TEXT NOT NULL DEFAULT '',
    keyParentProductID TEXT NOT NULL DEFAULT '',
    keyProductID TEXT NOT NULL DEFAULT '',
    isDefault TEXT NOT NULL DEFAULT 'N',
    isActive TEXT NOT NULL DEFAULT 'Y',
    isUpdated TEXT NOT NULL DEFAULT 'Y',
    createdDateTime INTEGER NOT NULL DEFAULT 0,
    lastModifiedDateTime INTEGER NOT NULL DEFAULT 0,
    notes TEXT NOT NULL DEFAULT ''
);

-- attribute values: numberValue holds the value of NUMBER attributes (attribute.dataType), stringValue the others

CREATE TABLE product_attribute_value (
    dataSetProductAttributeValueID INTEGER PRIMARY KEY AUTOINCREMENT,
    keyAttributeProfileID TEXT NOT NULL DEFAULT '',
    keyAttributeID TEXT NOT NULL DEFAULT '',
    keyProductID TEXT NOT NULL DEFAULT '',
    numberValue NUMERIC NOT NULL DEFAULT 0,
    stringValue TEXT NOT NULL DEFAULT '',
    isActive TEXT NOT NULL DEFAULT 'Y',
    isUpdated TEXT NOT NULL DEFAULT 'Y',
    createdDateTime INTEGER NOT NULL DEFAULT 0,
    lastModifiedDateTime INTEGER NOT NULL DEFAULT 0,
    notes TEXT NOT NULL DEFAULT ''
);

CREATE TABLE location_attribute_value (
    dataSetLocationAttributeValueID INTEGER PRIMARY KEY AUTOINCREMENT,
    keyAttributeProfileID TEXT NOT NULL DEFAULT '',
    keyAttributeID TEXT NOT NULL DEFAULT '',
    keyLocationID TEXT NOT NULL DEFAULT '',
    numberValue NUMERIC NOT NULL DEFAULT 0,
    stringValue TEXT NOT NULL DEFAULT '',
    isActive TEXT NOT NULL DEFAULT 'Y',
    isUpdated TEXT NOT NULL DEFAULT 'Y',
    createdDateTime INTEGER NOT NULL DEFAULT 0,
    lastModifiedDateTime INTEGER NOT NULL DEFAULT 0,
    notes TEXT NOT NULL DEFAULT ''
);

CREATE TABLE maker_model_attribute_value (
    dataSetMakerModelAttributeValueID INTEGER PRIMARY KEY AUTOINCREMENT,
    keyAttributeProfileID TEXT NOT NULL DEFAULT '',
    keyAttributeID TEXT NOT NULL DEFAULT '',
    keyMakerModelID TEXT NOT NULL DEFAULT '',
    numberValue NUMERIC NOT NULL DEFAULT 0,
    stringValue TEXT NOT NULL DEFAULT '',
    isActive TEXT NOT NULL DEFAULT 'Y',
    isUpdated TEXT NOT NULL DEFAULT 'Y',
    createdDateTime INTEGER NOT NULL DEFAULT 0,
    lastModifiedDateTime INTEGER NOT NULL DEFAULT 0,
    notes TEXT NOT NULL DEFAULT ''
);

CREATE TABLE maker_model_mapping_attribute_value (
    dataSetMakerModelMappingAttributeValueID INTEGER PRIMARY KEY AUTOINCREMENT,
    keyAttributeProfileID TEXT NOT NULL DEFAULT '',
    keyAttributeID TEXT NOT NULL DEFAULT '',
    keyProductID TEXT NOT NULL DEFAULT '',
    keyMakerModelID TEXT NOT NULL DEFAULT '',
    keyCategoryID TEXT NOT NULL DEFAULT '',
    numberValue NUMERIC NOT NULL DEFAULT 0,
    stringValue TEXT NOT NULL DEFAULT '',
    isActive TEXT NOT NULL DEFAULT 'Y',
    isUpdated TEXT NOT NULL DEFAULT 'Y',
    createdDateTime INTEGER NOT NULL DEFAULT 0,
    lastModifiedDateTime INTEGER NOT NULL DEFAULT 0,
    notes TEXT NOT NULL DEFAULT ''
);
