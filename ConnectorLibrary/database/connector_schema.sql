-- The connector's local database (SQLite): every table and column that the connector, its
-- services and its adaptors read or write. LocalDatabaseConnector.createDatabaseIfMissing runs
-- this file on a new database file, then adds connector_properties row 1 and one connector_type
-- row per adaptor.
-- Types follow how the code reads each column: TEXT for values read as strings (also dates and
-- times, which the code parses itself), INTEGER for IDs, counts and epoch milliseconds, NUMERIC
-- for amounts and rates. Text columns default to '' and flags to 'N' so that string casts of
-- columns left out of an INSERT do not meet NULL.

CREATE TABLE connector_properties (
    ConnectorProperties_id INTEGER PRIMARY KEY,
    ConnectorVersion TEXT NOT NULL DEFAULT '',
    NetworkHost TEXT NOT NULL DEFAULT 'localhost',
    NetworkPort TEXT NOT NULL DEFAULT '8080',
    NetworkSecurityMode TEXT NOT NULL DEFAULT '',
    NetworkSecurityThumbprint TEXT NOT NULL DEFAULT '',
    EmailSMTP TEXT NOT NULL DEFAULT '',
    EmailSMTPUser TEXT NOT NULL DEFAULT '',
    EmailSMTPPass TEXT NOT NULL DEFAULT '',
    EmailSMTPEnableSSL TEXT NOT NULL DEFAULT 'N',
    EmailSMTPPort TEXT NOT NULL DEFAULT '25',
    EmailSMTPTimeoutSeconds TEXT NOT NULL DEFAULT '20',
    EmailFromAddress TEXT NOT NULL DEFAULT '',
    EmailToAddress TEXT NOT NULL DEFAULT '',
    EmailSubjectPrefix TEXT NOT NULL DEFAULT '',
    -- comma separated message types (DEBUG, INFO, WARNING, ERROR, ERROR_SEVERE, UPDATE) that
    -- MessageLogEvent saves to connector_log / sends to the subscribed user interfaces
    SavedLogMessageTypes TEXT NOT NULL DEFAULT '',
    BoardcastLogMessageTypes TEXT NOT NULL DEFAULT ''
);

CREATE TABLE connector_log (
    ConnectorLog_id INTEGER PRIMARY KEY AUTOINCREMENT,
    LogDateTime TEXT NOT NULL DEFAULT '',
    MessageSource TEXT NOT NULL DEFAULT '',
    Message TEXT NOT NULL DEFAULT '',
    TechnicalMessage TEXT NOT NULL DEFAULT '',
    MessageType TEXT NOT NULL DEFAULT ''
);

-- one row per adaptor kind: the host loads ClassName from the DLL named DLLName
CREATE TABLE connector_type (
    ConnectorType_id INTEGER PRIMARY KEY,
    ClassName TEXT NOT NULL DEFAULT '',
    DLLName TEXT NOT NULL DEFAULT ''
);

CREATE TABLE connector_adaptor (
    ConnectorAdaptor_id INTEGER PRIMARY KEY AUTOINCREMENT,
    ConnectorType_id INTEGER NOT NULL REFERENCES connector_type (ConnectorType_id),
    ConnectorKey TEXT NOT NULL DEFAULT '',
    AdaptorName TEXT NOT NULL DEFAULT '',
    AdaptorAuthenticationKey TEXT NOT NULL DEFAULT '',
    OosURI TEXT NOT NULL DEFAULT '',
    OosNetworkPort TEXT NOT NULL DEFAULT '',
    OosAdminUserLoginID TEXT NOT NULL DEFAULT '',
    OosAdminUserPassword TEXT NOT NULL DEFAULT '',
    OOSProjectKey TEXT NOT NULL DEFAULT '',
    EcommerceSquizzAPIURL TEXT NOT NULL DEFAULT '',
    EcommerceSquizzAPIPort TEXT NOT NULL DEFAULT '',
    EcommerceSquizzOrgID TEXT NOT NULL DEFAULT '',
    EcommerceSquizzAPIKey TEXT NOT NULL DEFAULT '',
    EcommerceSquizzAPIPassword TEXT NOT NULL DEFAULT '',
    EcommerceSquizzRepriceExportedSalesOrders TEXT NOT NULL DEFAULT 'N',
    SendOrderEmail TEXT NOT NULL DEFAULT 'N',
    LockImportedOrders TEXT NOT NULL DEFAULT 'N',
    SendCustomerAccountPaymentEmail TEXT NOT NULL DEFAULT 'N',
    LockImportedCustomerAccountPayments TEXT NOT NULL DEFAULT 'N',
    CustomerAccountPaymentsImportAutomatically TEXT NOT NULL DEFAULT 'N',
    SendPurchaseOrderImportEmail TEXT NOT NULL DEFAULT 'N',
    PurchaseOrdersImportAutomatically TEXT NOT NULL DEFAULT 'N',
    LockImportedPurchaseOrders TEXT NOT NULL DEFAULT 'N',
    SendSupplierInvoiceImportEmail TEXT NOT NULL DEFAULT 'N',
    SupplierInvoicesImportAutomatically TEXT NOT NULL DEFAULT 'N',
    LockImportedSupplierInvoices TEXT NOT NULL DEFAULT 'N',
    EmailSMTP TEXT NOT NULL DEFAULT '',
    EmailSMTPUser TEXT NOT NULL DEFAULT '',
    EmailSMTPPass TEXT NOT NULL DEFAULT '',
    EmailSMTPEnableSSL TEXT NOT NULL DEFAULT 'N',
    EmailSMTPPort TEXT NOT NULL DEFAULT '25',
    EmailSMTPTimeoutSeconds TEXT NOT NULL DEFAULT '20',
    EmailFromAddress TEXT NOT NULL DEFAULT '',
    EmailToAddress TEXT NOT NULL DEFAULT '',
    EmailSubjectPrefix TEXT NOT NULL DEFAULT ''
);

-- ecommerce standards document data set files that exports can write to
CREATE TABLE connector_esd_data_set (
    ConnectorESDDataSetID INTEGER PRIMARY KEY AUTOINCREMENT,
    FilePath TEXT NOT NULL DEFAULT ''
);

-- the kinds of data exports and imports; DataMappingName is the name the code uses (such as
-- "productstock", "importordersale")
CREATE TABLE data_mapping (
    DataMapping_id INTEGER PRIMARY KEY,
    DataMappingName TEXT NOT NULL DEFAULT '',
    DataMappingLabel TEXT NOT NULL DEFAULT ''
);

-- the document fields of a data mapping kind
CREATE TABLE data_mapping_field (
    DataMappingField_id INTEGER PRIMARY KEY,
    DataMapping_id INTEGER REFERENCES data_mapping (DataMapping_id),
    FieldName TEXT NOT NULL DEFAULT '',
    FieldLabel TEXT NOT NULL DEFAULT ''
);

-- an adaptor's data exports (DataMappingType EXPORT) and imports (IMPORT)
CREATE TABLE adaptor_data_mapping (
    AdaptorDataMapping_id INTEGER PRIMARY KEY AUTOINCREMENT,
    ConnectorAdaptor_id INTEGER NOT NULL REFERENCES connector_adaptor (ConnectorAdaptor_id),
    AdaptorDataMappingTemplate_id INTEGER NOT NULL DEFAULT 0,
    AdaptorDataSource_id INTEGER REFERENCES adaptor_data_source (AdaptorDataSource_id),
    DataMappingName TEXT NOT NULL DEFAULT '',
    DataMappingLabel TEXT NOT NULL DEFAULT '',
    DataMappingType TEXT NOT NULL DEFAULT 'EXPORT',
    SourceTable TEXT NOT NULL DEFAULT '',
    SourceTableJoins TEXT NOT NULL DEFAULT '',
    SourceCondition TEXT NOT NULL DEFAULT '',
    SourceFileLocation TEXT NOT NULL DEFAULT '',
    SourceURILocation TEXT NOT NULL DEFAULT '',
    SourceContent TEXT NOT NULL DEFAULT '',
    SourceHeaders TEXT NOT NULL DEFAULT '',
    SourceMethod TEXT NOT NULL DEFAULT '',
    SourceResult TEXT NOT NULL DEFAULT '',
    SourceResponseStorageLocation TEXT NOT NULL DEFAULT '',
    IntervalTable TEXT NOT NULL DEFAULT '',
    IntervalField TEXT NOT NULL DEFAULT '',
    IntervalDataType TEXT NOT NULL DEFAULT '',
    IntervalSize TEXT NOT NULL DEFAULT '',
    IntervalRefreshMode TEXT NOT NULL DEFAULT '',
    IntervalCache TEXT NOT NULL DEFAULT ''
);

-- the fields of an adaptor's data mapping; a field linked to data_mapping_field maps to that
-- field's FieldName, an unlinked (user defined) field to DestinationField
CREATE TABLE adaptor_data_mapping_field (
    AdaptorDataMappingField_id INTEGER PRIMARY KEY AUTOINCREMENT,
    AdaptorDataMapping_id INTEGER NOT NULL REFERENCES adaptor_data_mapping (AdaptorDataMapping_id),
    DataMappingField_id INTEGER REFERENCES data_mapping_field (DataMappingField_id),
    SourceField TEXT NOT NULL DEFAULT '',
    SourceFieldLabel TEXT NOT NULL DEFAULT '',
    SetCustomSourceField TEXT NOT NULL DEFAULT 'N',
    CustomSourceField TEXT NOT NULL DEFAULT '',
    DestinationField TEXT NOT NULL DEFAULT '',
    DestinationFieldLabel TEXT NOT NULL DEFAULT '',
    -- a key of AdaptorDataMappingField.DB_FIELD_TYPE_LABELS; NULL when not set
    DestinationFieldDataType INTEGER,
    DestinationFieldSize NUMERIC,
    IsUserDefined TEXT NOT NULL DEFAULT 'N',
    IsMandatory TEXT NOT NULL DEFAULT 'N',
    IsEditable TEXT NOT NULL DEFAULT 'Y',
    IsActive TEXT NOT NULL DEFAULT 'N'
);

CREATE TABLE adaptor_data_mapping_product_attribute (
    AdaptorDataMappingProductAttribute_id INTEGER PRIMARY KEY AUTOINCREMENT,
    AdaptorDataMapping_id INTEGER NOT NULL REFERENCES adaptor_data_mapping (AdaptorDataMapping_id),
    AttributeProfileID TEXT NOT NULL DEFAULT '',
    AttributeID TEXT NOT NULL DEFAULT '',
    AttributeName TEXT NOT NULL DEFAULT '',
    AttributeDataField TEXT NOT NULL DEFAULT '',
    AttributeDataType TEXT NOT NULL DEFAULT ''
);

-- which adaptor a data mapping of an adaptor is routed to (RoutingMethod: the
-- AdaptorDataMappingRoute.ROUTING_METHOD_ values)
CREATE TABLE adaptor_route_data_mapping (
    AdaptorRouteDataMapping_id INTEGER PRIMARY KEY AUTOINCREMENT,
    ConnectorAdaptor_id INTEGER NOT NULL REFERENCES connector_adaptor (ConnectorAdaptor_id),
    DataMapping_id INTEGER NOT NULL REFERENCES data_mapping (DataMapping_id),
    RoutingConnectorAdaptor_id INTEGER REFERENCES connector_adaptor (ConnectorAdaptor_id),
    RoutingMethod TEXT NOT NULL DEFAULT ''
);

-- an adaptor's data sources (DataSourceType_id: AdaptorDataSource.DataSourceTypes), with the
-- settings of each type in the table of that type
CREATE TABLE adaptor_data_source (
    AdaptorDataSource_id INTEGER PRIMARY KEY AUTOINCREMENT,
    ConnectorAdaptor_id INTEGER NOT NULL REFERENCES connector_adaptor (ConnectorAdaptor_id),
    DataSourceType_id INTEGER NOT NULL,
    DataSourceName TEXT NOT NULL DEFAULT ''
);

CREATE TABLE adaptor_data_source_mssql_server (
    AdaptorDataSourceMSSQLServer_id INTEGER PRIMARY KEY AUTOINCREMENT,
    AdaptorDataSource_id INTEGER NOT NULL REFERENCES adaptor_data_source (AdaptorDataSource_id),
    DataSourceLocation TEXT NOT NULL DEFAULT '',
    DataSourceName TEXT NOT NULL DEFAULT '',
    DataSourceUserName TEXT NOT NULL DEFAULT '',
    DataSourceUserPassword TEXT NOT NULL DEFAULT '',
    ConnectionTestingSQLQuery TEXT NOT NULL DEFAULT '',
    WriteDataWithTransactions INTEGER NOT NULL DEFAULT 0,
    WriteDataWithPreparedStatements INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE adaptor_data_source_odbc (
    AdaptorDataSourceODBC_id INTEGER PRIMARY KEY AUTOINCREMENT,
    AdaptorDataSource_id INTEGER NOT NULL REFERENCES adaptor_data_source (AdaptorDataSource_id),
    DataSourceName TEXT NOT NULL DEFAULT '',
    DataSourceUserName TEXT NOT NULL DEFAULT '',
    DataSourceUserPassword TEXT NOT NULL DEFAULT '',
    ConnectionTestingSQLQuery TEXT NOT NULL DEFAULT '',
    WriteDataWithTransactions INTEGER NOT NULL DEFAULT 0,
    WriteDataWithPreparedStatements INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE adaptor_data_source_http_esd (
    AdaptorDataSourceHTTPESD_id INTEGER PRIMARY KEY AUTOINCREMENT,
    AdaptorDataSource_id INTEGER NOT NULL REFERENCES adaptor_data_source (AdaptorDataSource_id),
    DataSourceHTTPProtocol TEXT NOT NULL DEFAULT '',
    DataSourceAddress TEXT NOT NULL DEFAULT '',
    DataSourceRequestHeaders TEXT NOT NULL DEFAULT '',
    ConnectionTestingURL TEXT NOT NULL DEFAULT '',
    ConnectionTimeoutSeconds INTEGER NOT NULL DEFAULT 30
);

CREATE TABLE adaptor_data_source_csv (
    AdaptorDataSourceCSV_id INTEGER PRIMARY KEY AUTOINCREMENT,
    AdaptorDataSource_id INTEGER NOT NULL REFERENCES adaptor_data_source (AdaptorDataSource_id),
    FolderLocation TEXT NOT NULL DEFAULT '',
    DataFieldDelimiter TEXT NOT NULL DEFAULT '',
    DataRowDelimiter TEXT NOT NULL DEFAULT '',
    DataFieldEnclosingCharacter TEXT NOT NULL DEFAULT '',
    DataFieldEscapingCharacter TEXT NOT NULL DEFAULT ''
);

CREATE TABLE adaptor_data_source_http_json (
    AdaptorDataSourceHTTPJSON_id INTEGER PRIMARY KEY AUTOINCREMENT,
    AdaptorDataSource_id INTEGER NOT NULL REFERENCES adaptor_data_source (AdaptorDataSource_id),
    DataSourceHTTPProtocol TEXT NOT NULL DEFAULT '',
    DataSourceAddress TEXT NOT NULL DEFAULT '',
    DataSourceRequestHeaders TEXT NOT NULL DEFAULT '',
    ConnectionTestingURL TEXT NOT NULL DEFAULT '',
    ConnectionTimeoutSeconds INTEGER NOT NULL DEFAULT 30,
    RecordsPerPageCount INTEGER NOT NULL DEFAULT 0,
    DataSourceDataType TEXT NOT NULL DEFAULT '',
    DataSourceURLLikeOperator TEXT NOT NULL DEFAULT '',
    DataSourceURLWildcardOperator TEXT NOT NULL DEFAULT '',
    DataSourceURLInListOperator TEXT NOT NULL DEFAULT '',
    DataSourceURLClosingListOperator TEXT NOT NULL DEFAULT '',
    DataSourceURLSeparatorListOperator TEXT NOT NULL DEFAULT '',
    DataSourceURLOrderAscendingValue TEXT NOT NULL DEFAULT '',
    DataSourceURLOrderDescendingValue TEXT NOT NULL DEFAULT '',
    DataSourceURLDateFormat TEXT NOT NULL DEFAULT '',
    DataSourceURLGreaterThanOperator TEXT NOT NULL DEFAULT '',
    DataSourceURLGreaterThanEqualOperator TEXT NOT NULL DEFAULT '',
    DataSourceURLLessThanOperator TEXT NOT NULL DEFAULT '',
    DataSourceURLLessThanEqualOperator TEXT NOT NULL DEFAULT '',
    DataSourceURLEqualOperator TEXT NOT NULL DEFAULT '',
    DataSourceURLAndOperator TEXT NOT NULL DEFAULT '',
    DataSourceURLValueEncloser TEXT NOT NULL DEFAULT '',
    DataSourceURLValueEscaper TEXT NOT NULL DEFAULT '',
    DataSourceFilterRecordsAfterRetrieval TEXT NOT NULL DEFAULT 'N',
    DataFieldDelimiter TEXT NOT NULL DEFAULT '',
    DataRowDelimiter TEXT NOT NULL DEFAULT '',
    DataFieldEnclosingCharacter TEXT NOT NULL DEFAULT '',
    DataFieldEscapingCharacter TEXT NOT NULL DEFAULT '',
    DataRowFirstIsHeader TEXT NOT NULL DEFAULT 'N'
);

CREATE TABLE adaptor_data_source_sqlite_db (
    AdaptorDataSourceSQLiteDB_id INTEGER PRIMARY KEY AUTOINCREMENT,
    AdaptorDataSource_id INTEGER NOT NULL REFERENCES adaptor_data_source (AdaptorDataSource_id),
    DataSourceFilePath TEXT NOT NULL DEFAULT '',
    ConnectionTestingSQLQuery TEXT NOT NULL DEFAULT '',
    WriteDataWithTransactions INTEGER NOT NULL DEFAULT 0,
    WriteDataWithPreparedStatements INTEGER NOT NULL DEFAULT 0
);

-- adaptor presets: JSON files of pre-set adaptor settings per connector type
CREATE TABLE adaptor_preset (
    AdaptorPreset_id INTEGER PRIMARY KEY AUTOINCREMENT,
    ConnectorType_id INTEGER NOT NULL REFERENCES connector_type (ConnectorType_id),
    PresetName TEXT NOT NULL DEFAULT '',
    IsBundled TEXT NOT NULL DEFAULT 'N',
    FilePath TEXT NOT NULL DEFAULT ''
);

-- routine types of a connector type, with their default fields and properties
CREATE TABLE adaptor_routine_type (
    AdaptorRoutineType_id INTEGER PRIMARY KEY AUTOINCREMENT,
    ConnectorType_id INTEGER NOT NULL REFERENCES connector_type (ConnectorType_id),
    RoutineTypeLabel TEXT NOT NULL DEFAULT '',
    RoutineTypeDescription TEXT NOT NULL DEFAULT ''
);

CREATE TABLE adaptor_routine_type_field (
    AdaptorRoutineTypeField_id INTEGER PRIMARY KEY AUTOINCREMENT,
    AdaptorRoutineType_id INTEGER NOT NULL REFERENCES adaptor_routine_type (AdaptorRoutineType_id),
    SourceField TEXT NOT NULL DEFAULT '',
    SourceFieldLabel TEXT NOT NULL DEFAULT '',
    DestinationField TEXT NOT NULL DEFAULT '',
    DestinationFieldLabel TEXT NOT NULL DEFAULT '',
    DestinationDataType TEXT NOT NULL DEFAULT '',
    DestinationDataLength TEXT NOT NULL DEFAULT '',
    IsMandatory TEXT NOT NULL DEFAULT 'N',
    IsEditable TEXT NOT NULL DEFAULT 'Y',
    IsActive TEXT NOT NULL DEFAULT 'Y',
    ListedByDefault TEXT NOT NULL DEFAULT 'N'
);

CREATE TABLE adaptor_routine_type_property (
    AdaptorRoutineTypeProperty_id INTEGER PRIMARY KEY AUTOINCREMENT,
    AdaptorRoutineType_id INTEGER NOT NULL REFERENCES adaptor_routine_type (AdaptorRoutineType_id),
    PropertyName TEXT NOT NULL DEFAULT '',
    PropertyLabel TEXT NOT NULL DEFAULT '',
    PropertyValue TEXT NOT NULL DEFAULT '',
    PropertyDescription TEXT NOT NULL DEFAULT '',
    ValueValidationRegex TEXT NOT NULL DEFAULT '',
    IsEditable TEXT NOT NULL DEFAULT 'Y'
);

-- an adaptor's routines, with their fields and properties
CREATE TABLE adaptor_routine (
    AdaptorRoutine_id INTEGER PRIMARY KEY AUTOINCREMENT,
    AdaptorRoutineType_id INTEGER NOT NULL REFERENCES adaptor_routine_type (AdaptorRoutineType_id),
    ConnectorAdaptor_id INTEGER NOT NULL REFERENCES connector_adaptor (ConnectorAdaptor_id),
    RoutineLabel TEXT NOT NULL DEFAULT '',
    DestinationEntity TEXT NOT NULL DEFAULT '',
    DestinationCondition TEXT NOT NULL DEFAULT '',
    IsUserDefined TEXT NOT NULL DEFAULT 'N'
);

CREATE TABLE adaptor_routine_field (
    AdaptorRoutineField_id INTEGER PRIMARY KEY AUTOINCREMENT,
    AdaptorRoutine_id INTEGER NOT NULL REFERENCES adaptor_routine (AdaptorRoutine_id),
    AdaptorRoutineTypeField_id INTEGER REFERENCES adaptor_routine_type_field (AdaptorRoutineTypeField_id),
    SourceField TEXT NOT NULL DEFAULT '',
    SourceFieldLabel TEXT NOT NULL DEFAULT '',
    DestinationField TEXT NOT NULL DEFAULT '',
    DestinationFieldLabel TEXT NOT NULL DEFAULT '',
    DestinationDataType TEXT NOT NULL DEFAULT '',
    DestinationDataLength TEXT NOT NULL DEFAULT '',
    IsUserDefined TEXT NOT NULL DEFAULT 'Y',
    IsMandatory TEXT NOT NULL DEFAULT 'N',
    IsEditable TEXT NOT NULL DEFAULT 'Y',
    IsActive TEXT NOT NULL DEFAULT 'Y'
);

CREATE TABLE adaptor_routine_property (
    AdaptorRoutineProperty_id INTEGER PRIMARY KEY AUTOINCREMENT,
    AdaptorRoutine_id INTEGER NOT NULL REFERENCES adaptor_routine (AdaptorRoutine_id),
    AdaptorRoutineTypeProperty_id INTEGER REFERENCES adaptor_routine_type_property (AdaptorRoutineTypeProperty_id),
    PropertyName TEXT NOT NULL DEFAULT '',
    PropertyLabel TEXT NOT NULL DEFAULT '',
    PropertyValue TEXT NOT NULL DEFAULT '',
    PropertyDescription TEXT NOT NULL DEFAULT '',
    ValueValidationRegex TEXT NOT NULL DEFAULT '',
    IsEditable TEXT NOT NULL DEFAULT 'Y'
);

-- scheduled data exports: NextStartDate 'yyyy-MM-dd', NextStartTime 'HH:mm:ss', SchedulePeriod
-- MINUTE, HOUR or DAY; ExportType_id is a data_mapping row
CREATE TABLE adaptor_schedule_export (
    AdaptorScheduleExport_id INTEGER PRIMARY KEY AUTOINCREMENT,
    ConnectorAdaptor_id INTEGER NOT NULL REFERENCES connector_adaptor (ConnectorAdaptor_id),
    ExportType_id INTEGER NOT NULL REFERENCES data_mapping (DataMapping_id),
    AdaptorRoutine_id INTEGER REFERENCES adaptor_routine (AdaptorRoutine_id),
    Enabled TEXT NOT NULL DEFAULT 'Y',
    NextStartDate TEXT NOT NULL DEFAULT '',
    NextStartTime TEXT NOT NULL DEFAULT '',
    ResetWhenDateMisses TEXT NOT NULL DEFAULT 'Y',
    SchedulePeriod TEXT NOT NULL DEFAULT 'DAY',
    SchedulePeriodInterval INTEGER NOT NULL DEFAULT 1,
    SendEmailNotification TEXT NOT NULL DEFAULT 'N',
    DataTransferMode TEXT NOT NULL DEFAULT '',
    EcommerceSystem_id INTEGER NOT NULL DEFAULT 0,
    ConnectorESDDataSetID INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE adaptor_schedule_export_log (
    AdaptorScheduleExportLog_id INTEGER PRIMARY KEY AUTOINCREMENT,
    AdaptorScheduleExport_id INTEGER NOT NULL DEFAULT 0,
    ConnectorAdaptor_id INTEGER NOT NULL DEFAULT 0,
    ExportType_id INTEGER NOT NULL DEFAULT 0,
    AdaptorRoutine_id INTEGER,
    EcommerceSystem_id INTEGER NOT NULL DEFAULT 0,
    Status TEXT NOT NULL DEFAULT '',
    Body TEXT NOT NULL DEFAULT '',
    RunDateTime TEXT NOT NULL DEFAULT '',
    FinishDateTime TEXT NOT NULL DEFAULT '',
    RecordCount INTEGER NOT NULL DEFAULT 0,
    DataTransferMode TEXT NOT NULL DEFAULT '',
    RecordsAdded INTEGER NOT NULL DEFAULT 0,
    RecordsModified INTEGER NOT NULL DEFAULT 0,
    RecordsDeleted INTEGER NOT NULL DEFAULT 0
);

-- customer account payments received from ecommerce systems, waiting for or imported into an
-- adaptor's accounting system; dates are epoch milliseconds
CREATE TABLE adaptor_customer_account_payment (
    AdaptorCustomerAccountPayment_id INTEGER PRIMARY KEY AUTOINCREMENT,
    ConnectorAdaptor_id INTEGER NOT NULL DEFAULT 0,
    EcommerceSystem_id INTEGER NOT NULL DEFAULT 0,
    Payment_id TEXT NOT NULL DEFAULT '',
    PaymentCode TEXT NOT NULL DEFAULT '',
    PaymentMethod TEXT NOT NULL DEFAULT '',
    PaymentAmount NUMERIC NOT NULL DEFAULT 0,
    PaymentReceipt TEXT NOT NULL DEFAULT '',
    PaymentDate INTEGER NOT NULL DEFAULT 0,
    ArrivalDate INTEGER NOT NULL DEFAULT 0,
    CurrencyCode TEXT NOT NULL DEFAULT '',
    KeyCustomerAccount_id TEXT NOT NULL DEFAULT '',
    customerAccountCode TEXT NOT NULL DEFAULT '',
    EcommerceUser_id TEXT NOT NULL DEFAULT '',
    EcommerceUserName TEXT NOT NULL DEFAULT '',
    ExternalEcommerceSystem_id TEXT NOT NULL DEFAULT '',
    KeyPaymentTypeID TEXT NOT NULL DEFAULT '',
    ReferenceNumber TEXT NOT NULL DEFAULT '',
    Imported TEXT NOT NULL DEFAULT 'N',
    IsLocked TEXT NOT NULL DEFAULT 'N'
);

CREATE TABLE adaptor_customer_account_payment_record (
    AdaptorCustomerAccountPaymentRecord_id INTEGER PRIMARY KEY AUTOINCREMENT,
    AdaptorCustomerAccountPayment_id INTEGER NOT NULL REFERENCES adaptor_customer_account_payment (AdaptorCustomerAccountPayment_id),
    KeyRecord_id TEXT NOT NULL DEFAULT '',
    Amount NUMERIC NOT NULL DEFAULT 0,
    RecordType TEXT NOT NULL DEFAULT '',
    Record_id TEXT NOT NULL DEFAULT ''
);

CREATE TABLE adaptor_customer_account_payment_surcharge (
    AdaptorCustomerAccountPaymentSurcharge_id INTEGER PRIMARY KEY AUTOINCREMENT,
    AdaptorCustomerAccountPayment_id INTEGER NOT NULL REFERENCES adaptor_customer_account_payment (AdaptorCustomerAccountPayment_id),
    KeySurchargeID TEXT NOT NULL DEFAULT '',
    SurchargeCode TEXT NOT NULL DEFAULT '',
    SurchargeLabel TEXT NOT NULL DEFAULT '',
    SurchargeDescription TEXT NOT NULL DEFAULT '',
    PriceExTax NUMERIC NOT NULL DEFAULT 0,
    PriceIncTax NUMERIC NOT NULL DEFAULT 0,
    PriceTax NUMERIC NOT NULL DEFAULT 0,
    PriceUndiscountedExTax NUMERIC NOT NULL DEFAULT 0,
    PriceUndiscountedIncTax NUMERIC NOT NULL DEFAULT 0,
    PriceUndiscountedTax NUMERIC NOT NULL DEFAULT 0
);

CREATE TABLE adaptor_customer_account_payment_surcharge_tax (
    AdaptorCustomerAccountPaymentSurchargeTax_id INTEGER PRIMARY KEY AUTOINCREMENT,
    AdaptorCustomerAccountPaymentSurcharge_id INTEGER NOT NULL REFERENCES adaptor_customer_account_payment_surcharge (AdaptorCustomerAccountPaymentSurcharge_id),
    KeyTaxcodeID TEXT NOT NULL DEFAULT '',
    Taxcode TEXT NOT NULL DEFAULT '',
    TaxcodeLabel TEXT NOT NULL DEFAULT '',
    TaxRate NUMERIC NOT NULL DEFAULT 0,
    Language TEXT NOT NULL DEFAULT '',
    PriceTax NUMERIC NOT NULL DEFAULT 0
);

-- each adaptor's own settings, one row per adaptor of that type
CREATE TABLE adaptor_properties_Attache7 (
    AdaptorPropertiesAttache7_id INTEGER PRIMARY KEY AUTOINCREMENT,
    ConnectorAdaptor_id INTEGER NOT NULL REFERENCES connector_adaptor (ConnectorAdaptor_id),
    OrdersImportAutomatically TEXT NOT NULL DEFAULT '',
    DataSourceName TEXT NOT NULL DEFAULT '',
    FolderPathKFIImport TEXT NOT NULL DEFAULT '',
    FlagSpecialPricedProducts TEXT NOT NULL DEFAULT '',
    SpecialPricedProductFlagID TEXT NOT NULL DEFAULT '',
    PreferredProductsContractLabel TEXT NOT NULL DEFAULT '',
    EmailInvalidAccount TEXT NOT NULL DEFAULT '',
    UseProductCustomField TEXT NOT NULL DEFAULT '',
    ProductCustomFieldID INTEGER NOT NULL DEFAULT 0,
    SupplierAccountEnquiryPOSetTextLinesInInstructions TEXT NOT NULL DEFAULT '',
    DataTableNamePrefix TEXT NOT NULL DEFAULT '',
    DataSourceUserID TEXT NOT NULL DEFAULT '',
    DataSourceUserPassword TEXT NOT NULL DEFAULT ''
);

CREATE TABLE adaptor_properties_Ellanor29 (
    AdaptorPropertiesEllanor29_id INTEGER PRIMARY KEY AUTOINCREMENT,
    ConnectorAdaptor_id INTEGER NOT NULL REFERENCES connector_adaptor (ConnectorAdaptor_id),
    DataSourceName TEXT NOT NULL DEFAULT '',
    DataSourceUser TEXT NOT NULL DEFAULT '',
    DataSourcePass TEXT NOT NULL DEFAULT '',
    DocumentFolderLocationXCBL3PO TEXT NOT NULL DEFAULT '',
    DocumentFolderLocationXCBL3Invoice TEXT NOT NULL DEFAULT '',
    DocumentXCBL3InvoicePostURL TEXT NOT NULL DEFAULT '',
    DocumentXCBL3InvoicePostUser TEXT NOT NULL DEFAULT '',
    DocumentXCBL3InvoicePostPass TEXT NOT NULL DEFAULT '',
    dataConnectReceipt TEXT NOT NULL DEFAULT '',
    dataConnectFileFullPath TEXT NOT NULL DEFAULT '',
    orderAllowBackorder TEXT NOT NULL DEFAULT '',
    orderDataConnectFileType TEXT NOT NULL DEFAULT '',
    orderMode TEXT NOT NULL DEFAULT '',
    multiWarehousing TEXT NOT NULL DEFAULT '',
    orderAddLinePrices TEXT NOT NULL DEFAULT '',
    orderPricesTaxFormat TEXT NOT NULL DEFAULT '',
    DocumentXCBL3InvoiceTaxCategoryCode TEXT NOT NULL DEFAULT '',
    DocumentXCBL3InvoiceTaxCode TEXT NOT NULL DEFAULT '',
    DocumentXCBL3InvoiceTaxRate NUMERIC NOT NULL DEFAULT 0,
    CompanyCurrencyISOCode TEXT NOT NULL DEFAULT '',
    CompanyAccountingCode TEXT NOT NULL DEFAULT '',
    CompanyName TEXT NOT NULL DEFAULT '',
    CompanyBusinessNumber TEXT NOT NULL DEFAULT '',
    ProductPricingStoredFor TEXT NOT NULL DEFAULT '',
    ExportContractProductPricing TEXT NOT NULL DEFAULT '',
    ExportCategoryDiscountMatrixProductPricing TEXT NOT NULL DEFAULT '',
    GetProductPOStockArrivalDates TEXT NOT NULL DEFAULT '',
    ProductPOStockArrivalFromDateTime INTEGER NOT NULL DEFAULT 0,
    ProductPOStockArrivalWebField TEXT NOT NULL DEFAULT '',
    ProductPOStockArrivalDateFormat TEXT NOT NULL DEFAULT '',
    OrderSalePaymentCommentLineShow TEXT NOT NULL DEFAULT '',
    OrderSaleSurchargeLinesShow TEXT NOT NULL DEFAULT '',
    OrderSaleRoundingRecalculate TEXT NOT NULL DEFAULT '',
    OrderSaleRoundingDecimalPlaces INTEGER NOT NULL DEFAULT 0,
    AccountEnquiryRecordLineIsUnitPriceIncTax TEXT NOT NULL DEFAULT '',
    AccountEnquiryInvoiceLineReferenceLineCodeField TEXT NOT NULL DEFAULT '',
    GroupContractCategoryDiscountPricing TEXT NOT NULL DEFAULT '',
    OrdersImportAutomatically TEXT NOT NULL DEFAULT ''
);

CREATE TABLE adaptor_properties_Generic1 (
    AdaptorPropertiesGeneric1_id INTEGER PRIMARY KEY AUTOINCREMENT,
    ConnectorAdaptor_id INTEGER NOT NULL REFERENCES connector_adaptor (ConnectorAdaptor_id),
    ProductImageDirectory TEXT NOT NULL DEFAULT '',
    ProductAttachmentDirectory TEXT NOT NULL DEFAULT '',
    SupplierAccountEnquiryPOSetTextLinesInInstructions TEXT NOT NULL DEFAULT '',
    OrdersImportAutomatically TEXT NOT NULL DEFAULT '',
    CategoryImageDirectory TEXT NOT NULL DEFAULT '',
    CategoryTreeImageDirectory TEXT NOT NULL DEFAULT ''
);

CREATE TABLE adaptor_properties_MYOBAccountRight2016 (
    AdaptorPropertiesMYOBAccountRight2016_id INTEGER PRIMARY KEY AUTOINCREMENT,
    ConnectorAdaptor_id INTEGER NOT NULL REFERENCES connector_adaptor (ConnectorAdaptor_id),
    AccountRightAPIURI TEXT NOT NULL DEFAULT '',
    OrdersImportAutomatically TEXT NOT NULL DEFAULT '',
    AccountRightCompanyFileGUID TEXT NOT NULL DEFAULT '',
    AccountRightUserName TEXT NOT NULL DEFAULT '',
    AccountRightUserPassword TEXT NOT NULL DEFAULT '',
    MYOBDeveloperKey TEXT NOT NULL DEFAULT '',
    OrderCategory TEXT NOT NULL DEFAULT '',
    OrderDeliveryStatus TEXT NOT NULL DEFAULT '',
    OrdersDisplayTaxInclusive TEXT NOT NULL DEFAULT '',
    SetPaymentTerms TEXT NOT NULL DEFAULT '',
    PaymentTermsRule INTEGER NOT NULL DEFAULT 0,
    PaymentTermsDiscountDays INTEGER NOT NULL DEFAULT 0,
    PaymentTermsDueDays INTEGER NOT NULL DEFAULT 0,
    PaymentTermsEarlyDiscount NUMERIC NOT NULL DEFAULT 0,
    PaymentTermsLateCharge NUMERIC NOT NULL DEFAULT 0,
    SalesOrderSalesRepPrefix TEXT NOT NULL DEFAULT '',
    SalesOrderSalesRepCommentShow TEXT NOT NULL DEFAULT '',
    SalesOrderEcommerceUserPrefix TEXT NOT NULL DEFAULT '',
    SalesOrderEcommerceUserCommentShow TEXT NOT NULL DEFAULT '',
    SalesOrderFreightSurchargeCode TEXT NOT NULL DEFAULT '',
    SalesOrderImportSaleStatus TEXT NOT NULL DEFAULT '',
    DepositGLAccount TEXT NOT NULL DEFAULT '',
    UseOrderProductDesc TEXT NOT NULL DEFAULT '',
    OrderDescriptionPrefix TEXT NOT NULL DEFAULT '',
    PODescriptionPrefix TEXT NOT NULL DEFAULT '',
    POPurchaserPrefix TEXT NOT NULL DEFAULT '',
    POPurchaserCommentShow TEXT NOT NULL DEFAULT '',
    POEcommerceUserPrefix TEXT NOT NULL DEFAULT '',
    POEcommerceUserCommentShow TEXT NOT NULL DEFAULT '',
    POImportPurchaseStatus TEXT NOT NULL DEFAULT '',
    POFreightSurchargeCode TEXT NOT NULL DEFAULT '',
    POSetPaymentTerms TEXT NOT NULL DEFAULT '',
    POPaymentTermsRule INTEGER NOT NULL DEFAULT 0,
    POPaymentTermsDiscountDays INTEGER NOT NULL DEFAULT 0,
    POPaymentTermsDueDays INTEGER NOT NULL DEFAULT 0,
    POPaymentTermsEarlyDiscount INTEGER NOT NULL DEFAULT 0,
    POCategory TEXT NOT NULL DEFAULT '',
    POUseOrderProductDesc TEXT NOT NULL DEFAULT '',
    PODisplayTaxInclusive TEXT NOT NULL DEFAULT '',
    PODeliveryStatus TEXT NOT NULL DEFAULT '',
    OrderLineTextProductUID TEXT NOT NULL DEFAULT '',
    TaxcodeTaxFreeUID TEXT NOT NULL DEFAULT '',
    AccountRightEnvironment TEXT NOT NULL DEFAULT '',
    CloudOAuthRefreshToken TEXT NOT NULL DEFAULT '',
    CloudAppRedirectURL TEXT NOT NULL DEFAULT '',
    MYOBDeveloperPass TEXT NOT NULL DEFAULT '',
    CloudAuthenticationURI TEXT NOT NULL DEFAULT '',
    PaymentGLAccountDespositType TEXT NOT NULL DEFAULT ''
);

CREATE TABLE adaptor_properties_MYOBEXO86 (
    AdaptorPropertiesMYOBEXO86_id INTEGER PRIMARY KEY AUTOINCREMENT,
    ConnectorAdaptor_id INTEGER NOT NULL REFERENCES connector_adaptor (ConnectorAdaptor_id),
    OrdersImportAutomatically TEXT NOT NULL DEFAULT '',
    DataSourceURI TEXT NOT NULL DEFAULT '',
    DataSourceSchema TEXT NOT NULL DEFAULT '',
    DataSourceUserID TEXT NOT NULL DEFAULT '',
    DataSourcePassword TEXT NOT NULL DEFAULT '',
    ProductImageExportDirectory TEXT NOT NULL DEFAULT '',
    ProductAttachmentExportDirectory TEXT NOT NULL DEFAULT '',
    SalesOrderProductCalculateDiscount TEXT NOT NULL DEFAULT '',
    SalesOrderDispatchFieldFormat TEXT NOT NULL DEFAULT '',
    SalesOrderCustomImport TEXT NOT NULL DEFAULT '',
    SalesOrderImportDueDays INTEGER NOT NULL DEFAULT 0,
    SalesOrderImportShowIncTax TEXT NOT NULL DEFAULT '',
    SalesOrderImportProductIncTaxField TEXT NOT NULL DEFAULT '',
    SalesOrderImportApplyPayments TEXT NOT NULL DEFAULT '',
    SalesOrderImportPaymentGLCode TEXT NOT NULL DEFAULT '',
    SalesOrderImportPaymentStaffNumber TEXT NOT NULL DEFAULT '',
    SalesOrderImportPaymentNumberProprietary TEXT NOT NULL DEFAULT '',
    SalesOrderImportPaymentNumberCreditCard TEXT NOT NULL DEFAULT ''
);

CREATE TABLE adaptor_properties_MYOBPrem195 (
    AdaptorPropertiesMYOBPrem195_id INTEGER PRIMARY KEY AUTOINCREMENT,
    ConnectorAdaptor_id INTEGER NOT NULL REFERENCES connector_adaptor (ConnectorAdaptor_id),
    OrdersImportAutomatically TEXT NOT NULL DEFAULT '',
    DataSourceName TEXT NOT NULL DEFAULT '',
    DepositGLAccount TEXT NOT NULL DEFAULT '',
    MultiWareHouseOn TEXT NOT NULL DEFAULT '',
    OrderWarehouseLocation TEXT NOT NULL DEFAULT '',
    OrderCategory TEXT NOT NULL DEFAULT '',
    OrderDeliveryStatus TEXT NOT NULL DEFAULT '',
    UseWebProductDesc TEXT NOT NULL DEFAULT '',
    OrdersDisplayTaxInclusive TEXT NOT NULL DEFAULT '',
    InstallDirectory TEXT NOT NULL DEFAULT '',
    DataSourceNameWrite TEXT NOT NULL DEFAULT '',
    SetPaymentTerms TEXT NOT NULL DEFAULT '',
    PaymentTermsRule INTEGER NOT NULL DEFAULT 0,
    PaymentTermsDiscountDays INTEGER NOT NULL DEFAULT 0,
    PaymentTermsDueDays INTEGER NOT NULL DEFAULT 0,
    PaymentTermsEarlyDiscount NUMERIC NOT NULL DEFAULT 0,
    PaymentTermsLateCharge NUMERIC NOT NULL DEFAULT 0,
    OrderDescriptionPrefix TEXT NOT NULL DEFAULT '',
    GetProductPOArrivalDates TEXT NOT NULL DEFAULT '',
    ProductPOArrivalFromDateTime INTEGER NOT NULL DEFAULT 0,
    ProductPOArrivalWebField TEXT NOT NULL DEFAULT '',
    ProductPOArrivalDateDelimiter TEXT NOT NULL DEFAULT '',
    SalesOrderSetLocation TEXT NOT NULL DEFAULT '',
    AccountEnquiryInvoiceDescPrefix TEXT NOT NULL DEFAULT '',
    SalesOrderSalesRepPrefix TEXT NOT NULL DEFAULT '',
    SalesOrderSalesRepCommentShow TEXT NOT NULL DEFAULT '',
    SalesOrderEcommerceUserPrefix TEXT NOT NULL DEFAULT '',
    SalesOrderEcommerceUserCommentShow TEXT NOT NULL DEFAULT '',
    SalesOrderImportSaleStatus TEXT NOT NULL DEFAULT '',
    OrderDeliveryAddressOrgNameLineNumber INTEGER NOT NULL DEFAULT 0,
    RecordCommentItemNumber TEXT NOT NULL DEFAULT '',
    OrderDeliveryAddressContactPrefix TEXT NOT NULL DEFAULT '',
    OrderLineTextProductCode TEXT NOT NULL DEFAULT '',
    SalesOrderCustomerIDField TEXT NOT NULL DEFAULT ''
);

CREATE TABLE adaptor_properties_MYOBRM12 (
    AdaptorPropertiesMYOBRM12_id INTEGER PRIMARY KEY AUTOINCREMENT,
    ConnectorAdaptor_id INTEGER NOT NULL REFERENCES connector_adaptor (ConnectorAdaptor_id),
    OrdersImportAutomatically TEXT NOT NULL DEFAULT '',
    DataSourceName TEXT NOT NULL DEFAULT '',
    DataSourceUser TEXT NOT NULL DEFAULT '',
    DataSourcePass TEXT NOT NULL DEFAULT '',
    UseOrderProductItemIDForBarcode TEXT NOT NULL DEFAULT '',
    UseCategoryIDForName TEXT NOT NULL DEFAULT '',
    AssignParentCategoryID TEXT NOT NULL DEFAULT ''
);

CREATE TABLE adaptor_properties_SAPB185 (
    AdaptorPropertiesSAPB185_id INTEGER PRIMARY KEY AUTOINCREMENT,
    ConnectorAdaptor_id INTEGER NOT NULL REFERENCES connector_adaptor (ConnectorAdaptor_id),
    OrdersImportAutomatically TEXT NOT NULL DEFAULT '',
    DataSourceURI TEXT NOT NULL DEFAULT '',
    DataSourceSchema TEXT NOT NULL DEFAULT '',
    DataSourceUserID TEXT NOT NULL DEFAULT '',
    DataSourcePassword TEXT NOT NULL DEFAULT '',
    DataSourceType TEXT NOT NULL DEFAULT '',
    SAPB1UserName TEXT NOT NULL DEFAULT '',
    SAPB1Password TEXT NOT NULL DEFAULT '',
    SAPB1CompanyName TEXT NOT NULL DEFAULT '',
    OrderFieldPONumberPrefix TEXT NOT NULL DEFAULT '',
    OrderFieldInstructions TEXT NOT NULL DEFAULT ''
);

CREATE TABLE adaptor_properties_WelbedexWMS9 (
    AdaptorPropertiesWelbedexWMS9_id INTEGER PRIMARY KEY AUTOINCREMENT,
    ConnectorAdaptor_id INTEGER NOT NULL REFERENCES connector_adaptor (ConnectorAdaptor_id),
    OrdersImportAutomatically TEXT NOT NULL DEFAULT '',
    DataSourceURI TEXT NOT NULL DEFAULT '',
    DataSourceSchema TEXT NOT NULL DEFAULT '',
    DataSourceUserID TEXT NOT NULL DEFAULT '',
    DataSourcePassword TEXT NOT NULL DEFAULT '',
    WMSAPIURIAddress TEXT NOT NULL DEFAULT '',
    WMSAPIURIUsername TEXT NOT NULL DEFAULT '',
    WMSAPIURIPassword TEXT NOT NULL DEFAULT '',
    ODBCAccountRightDSN TEXT NOT NULL DEFAULT '',
    SalesOrderDefaultLocation TEXT NOT NULL DEFAULT '',
    WMSCurrencyCode TEXT NOT NULL DEFAULT '',
    WMSPaymentMethodCredit TEXT NOT NULL DEFAULT '',
    WMSPaymentMethodPayPal TEXT NOT NULL DEFAULT '',
    WMSSalesOrderImportMode TEXT NOT NULL DEFAULT '',
    GetProductPOArrivalDates TEXT NOT NULL DEFAULT '',
    ProductPOArrivalFromDateTime INTEGER NOT NULL DEFAULT 0,
    ProductPOArrivalESDField TEXT NOT NULL DEFAULT '',
    ProductPOArrivalDateDelimiter TEXT NOT NULL DEFAULT '',
    ProductPOArrivalDatesLimit INTEGER NOT NULL DEFAULT 0,
    SalesOrderImportRecalculatePricing TEXT NOT NULL DEFAULT '',
    OrderLineTextProductCode TEXT NOT NULL DEFAULT '',
    SalesOrderImportShowKitComponents TEXT NOT NULL DEFAULT ''
);

-- sales orders, purchase orders and supplier invoices received from ecommerce systems, waiting for
-- or imported into an adaptor's accounting system; the *Data columns hold each record as JSON and
-- DataImportAttemptLastDateTime / DeliveryDate are epoch milliseconds
CREATE TABLE adaptor_order_sale (
    AdaptorOrderSale_id INTEGER PRIMARY KEY AUTOINCREMENT,
    ConnectorAdaptor_id INTEGER NOT NULL DEFAULT 0,
    EcommerceSystemID TEXT NOT NULL DEFAULT '',
    KeySalesOrderID TEXT NOT NULL DEFAULT '',
    SalesOrderCode TEXT NOT NULL DEFAULT '',
    KeyCustomerAccountID TEXT NOT NULL DEFAULT '',
    CustomerAccountCode TEXT NOT NULL DEFAULT '',
    Instructions TEXT NOT NULL DEFAULT '',
    -- comma separated invoice numbers
    InvoiceNumber TEXT NOT NULL DEFAULT '',
    IsProductsDelivered TEXT NOT NULL DEFAULT 'N',
    Imported TEXT NOT NULL DEFAULT 'N',
    IsLocked TEXT NOT NULL DEFAULT 'N',
    DataImportAttemptCount INTEGER NOT NULL DEFAULT 0,
    DataImportAttemptLastDateTime INTEGER NOT NULL DEFAULT 0,
    OrderSaleData TEXT NOT NULL DEFAULT ''
);

CREATE TABLE adaptor_order_sale_line (
    AdaptorOrderSaleLine_id INTEGER PRIMARY KEY AUTOINCREMENT,
    AdaptorOrderSale_id INTEGER NOT NULL REFERENCES adaptor_order_sale (AdaptorOrderSale_id),
    LineOrder INTEGER NOT NULL DEFAULT 0,
    OrderSaleLineData TEXT NOT NULL DEFAULT ''
);

CREATE TABLE adaptor_order_sale_product_delivery (
    AdaptorOrderSaleProductDelivery_id INTEGER PRIMARY KEY AUTOINCREMENT,
    AdaptorOrderSaleLine_id INTEGER NOT NULL REFERENCES adaptor_order_sale_line (AdaptorOrderSaleLine_id),
    DeliveryCode TEXT NOT NULL DEFAULT '',
    DeliveryDate INTEGER NOT NULL DEFAULT 0,
    DeliveryLineCode TEXT NOT NULL DEFAULT '',
    InvoiceCode TEXT NOT NULL DEFAULT '',
    InvoiceLineCode TEXT NOT NULL DEFAULT '',
    Quantity NUMERIC NOT NULL DEFAULT 0
);

CREATE TABLE adaptor_order_purchase (
    AdaptorOrderPurchase_id INTEGER PRIMARY KEY AUTOINCREMENT,
    ConnectorAdaptor_id INTEGER NOT NULL DEFAULT 0,
    KeyPurchaseOrderID TEXT NOT NULL DEFAULT '',
    PurchaseOrderCode TEXT NOT NULL DEFAULT '',
    PurchaseOrderNumber TEXT NOT NULL DEFAULT '',
    SupplierAccountCode TEXT NOT NULL DEFAULT '',
    Imported TEXT NOT NULL DEFAULT 'N',
    IsLocked TEXT NOT NULL DEFAULT 'N',
    OrderPurchaseData TEXT NOT NULL DEFAULT ''
);

CREATE TABLE adaptor_supplier_invoice (
    AdaptorSupplierInvoice_id INTEGER PRIMARY KEY AUTOINCREMENT,
    ConnectorAdaptor_id INTEGER NOT NULL DEFAULT 0,
    KeySupplierInvoiceID TEXT NOT NULL DEFAULT '',
    SupplierInvoiceCode TEXT NOT NULL DEFAULT '',
    SupplierAccountCode TEXT NOT NULL DEFAULT '',
    Imported TEXT NOT NULL DEFAULT 'N',
    IsLocked TEXT NOT NULL DEFAULT 'N',
    SupplierInvoiceData TEXT NOT NULL DEFAULT ''
);

-- the kinds of data exports and imports that the code runs, keyed by the names it looks them up by; the image,
-- attachment and document kinds keep the ids that AdaptorDataExporter logs them under
INSERT INTO data_mapping (DataMapping_id, DataMappingName, DataMappingLabel) VALUES
    (1, 'inventory', 'Products'),
    (2, 'taxcode', 'Taxcodes'),
    (3, 'pricelevel', 'Price Levels'),
    (4, 'productpricing', 'Product Price Level Pricing'),
    (5, 'productaccountpricing', 'Product Account Pricing'),
    (6, 'useraccount', 'Customer Accounts'),
    (7, 'category', 'Categories'),
    (8, 'productflag', 'Product Flags'),
    (9, 'productkit', 'Product Kits'),
    (10, 'productstock', 'Product Stock Quantities'),
    (11, 'salesrep', 'Sales Representatives'),
    (12, 'productalternatecode', 'Product Alternate Codes'),
    (13, 'useraccountproductcontract', 'Customer Account Contracts'),
    (14, 'productquantitypricing', 'Product Quantity Pricing'),
    (15, 'warehouse', 'Warehouses'),
    (16, 'productimage', 'Product Images'),
    (17, 'productattachment', 'Product Attachments'),
    (18, 'productattribute', 'Product Attributes'),
    (19, 'document', 'Documents'),
    (20, 'productcombination', 'Product Combinations'),
    (21, 'accountaddress', 'Customer Account Addresses'),
    (22, 'exportcustomeraccountcontact', 'Customer Account Contacts'),
    (23, 'exportlocationcontact', 'Location Contacts'),
    (24, 'exportitemrelation', 'Item Relations'),
    (25, 'exportitemgroup', 'Item Groups'),
    (26, 'exportsurcharge', 'Surcharges'),
    (27, 'exportpaymenttype', 'Payment Types'),
    (28, 'exportpurchaser', 'Purchasers'),
    (29, 'exportsupplieraccount', 'Supplier Accounts'),
    (30, 'exportsupplieraccountaddress', 'Supplier Account Addresses'),
    (31, 'exportsupplieraccountcontact', 'Supplier Account Contacts'),
    (32, 'exportsellunit', 'Sell Units'),
    (33, 'exportmaker', 'Makers'),
    (34, 'exportmakermodel', 'Maker Models'),
    (35, 'exportmakermodelmapping', 'Maker Model Mappings'),
    (36, 'exportgeneralledgeraccount', 'General Ledger Accounts'),
    (37, 'exportcurrencyexchangerate', 'Currency Exchange Rates'),
    (38, 'exportordersales', 'Sales Orders'),
    (39, 'exportcustomeraccountstatus', 'Customer Account Status'),
    (40, 'exportadaptorstatus', 'Adaptor Status'),
    (41, 'adaptorroutine', 'Adaptor Routine'),
    (42, 'importordersale', 'Import Sales Orders'),
    (43, 'importorderpurchase', 'Import Purchase Orders'),
    (44, 'importcustomeraccountpayment', 'Import Customer Account Payments'),
    (45, 'importsupplierinvoice', 'Import Supplier Invoices'),
    (109, 'exportcategoryimage', 'Category Images'),
    (110, 'exportcategorytreeimage', 'Category Tree Images'),
    (111, 'customeraccountrecordinvoice', 'Customer Account Invoices'),
    (112, 'customeraccountrecordinvoiceline', 'Customer Account Invoice Lines'),
    (113, 'customeraccountrecordordersale', 'Customer Account Sales Orders'),
    (114, 'customeraccountrecordordersaleline', 'Customer Account Sales Order Lines'),
    (115, 'customeraccountrecordorderback', 'Customer Account Back Orders'),
    (116, 'customeraccountrecordorderbackline', 'Customer Account Back Order Lines'),
    (117, 'customeraccountrecordcredit', 'Customer Account Credits'),
    (118, 'customeraccountrecordcreditline', 'Customer Account Credit Lines'),
    (119, 'customeraccountrecordpayment', 'Customer Account Payments'),
    (120, 'customeraccountrecordpaymentline', 'Customer Account Payment Lines'),
    (121, 'customeraccountrecordtransaction', 'Customer Account Transactions'),
    (122, 'exportcustomeraccountrecordquote', 'Customer Account Quotes'),
    (123, 'exportsupplieraccountrecordorderpurchase', 'Supplier Account Purchase Orders'),
    (124, 'exportsupplieraccountrecordorderpurchaseline', 'Supplier Account Purchase Order Lines');
