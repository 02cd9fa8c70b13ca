-- Rows of the connector's local database for the AdaptorMYOBEXO86 tests and runs: the adaptor (connector type 6), its
-- settings (SQL Server at DataSourceURI: 127.0.0.1 on closed port 1, as no SQL Server runs here; orders imported as
-- they arrive; the image and attachment folders are set by the tests) and the data mappings and routes of its jobs.
INSERT INTO connector_adaptor (ConnectorType_id, ConnectorKey, AdaptorName, AdaptorAuthenticationKey) VALUES (6, 'myobexo86', 'MYOB EXO', 'myobexo86');
INSERT INTO adaptor_properties_MYOBEXO86 (ConnectorAdaptor_id, OrdersImportAutomatically, DataSourceURI, DataSourceSchema, DataSourceUserID, DataSourcePassword, SalesOrderImportDueDays)
VALUES ((SELECT MAX(ConnectorAdaptor_id) FROM connector_adaptor), 'Y', '127.0.0.1,1', 'EXO', 'exo', 'exo', 14);

INSERT INTO adaptor_data_mapping (ConnectorAdaptor_id, DataMappingName, DataMappingLabel, DataMappingType, SourceTable)
SELECT (SELECT MAX(ConnectorAdaptor_id) FROM connector_adaptor), column1, column1, column2, column3 FROM (VALUES
    ('inventory', 'EXPORT', 'STOCK_ITEMS'),
    ('taxcode', 'EXPORT', 'TAX_RATES'),
    ('productstock', 'EXPORT', 'STOCK_ITEMS'),
    ('salesrep', 'EXPORT', 'STAFF'),
    ('warehouse', 'EXPORT', 'STOCK_LOCATIONS'),
    ('warehouseproduct', 'EXPORT', 'STOCK_ITEMS'),
    ('exportsupplieraccount', 'EXPORT', 'CR_ACCS'),
    ('exportsupplieraccountdeliveryaddress', 'EXPORT', 'CR_ACCS'),
    ('exportsupplieraccountbillingaddress', 'EXPORT', 'CR_ACCS'),
    ('importordersale', 'IMPORT', 'SALESORD_HDR'),
    ('importordersalenarrative', 'IMPORT', 'NARRATIVES'),
    ('importordersaleline', 'IMPORT', 'SALESORD_LINES'),
    ('importordersalelinetext', 'IMPORT', 'SALESORD_LINES'),
    ('importordersalelinetaxes', 'IMPORT', ''),
    ('importordersalelineattribute', 'IMPORT', ''),
    ('importordersalelineattributeprofile', 'IMPORT', ''),
    ('importordersalepayment', 'IMPORT', ''),
    ('importordersalesurcharge', 'IMPORT', ''),
    ('importordersalesurchargetax', 'IMPORT', '')
);
INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, DestinationField, SourceField, IsActive)
SELECT m.AdaptorDataMapping_id, f.column2, f.column3, 'Y' FROM adaptor_data_mapping m INNER JOIN (VALUES
    ('inventory', 'keyProductID', 'STOCKCODE'),
    ('inventory', 'productCode', 'STOCKCODE'),
    ('inventory', 'name', 'DESCRIPTION'),
    ('taxcode', 'keyTaxcodeID', 'SEQNO'),
    ('taxcode', 'taxcode', 'SHORTNAME'),
    ('taxcode', 'taxcodePercentageRate', 'RATE'),
    ('productstock', 'keyProductID', 'STOCKCODE'),
    ('productstock', 'qtyAvailable', 'TOTALSTOCK'),
    ('salesrep', 'keySalesRepID', 'STAFFNO'),
    ('salesrep', 'name', 'NAME'),
    ('warehouse', 'keyLocationID', 'LOCNO'),
    ('warehouse', 'locationCode', 'LCODE'),
    ('warehouseproduct', 'keyProductID', 'STOCKCODE'),
    ('warehouseproduct', 'keyLocationID', 'LOCATION'),
    ('exportsupplieraccount', 'keySupplierAccountID', 'ACCNO'),
    ('exportsupplieraccount', 'supplierAccountName', 'NAME'),
    ('exportsupplieraccountdeliveryaddress', 'keySupplierAccountID', 'ACCNO'),
    ('exportsupplieraccountdeliveryaddress', 'address1', 'DELADDR1'),
    ('exportsupplieraccountbillingaddress', 'keySupplierAccountID', 'ACCNO'),
    ('exportsupplieraccountbillingaddress', 'address1', 'ADDRESS1')
) f ON (m.DataMappingName = f.column1)
WHERE m.ConnectorAdaptor_id = (SELECT MAX(ConnectorAdaptor_id) FROM connector_adaptor);

-- the data mapping kinds its jobs route through, each processed by the adaptor itself
INSERT INTO data_mapping (DataMappingName, DataMappingLabel) SELECT column1, column1 FROM (VALUES ('importordersale'), ('inventory'), ('taxcode'), ('productstock'), ('salesrep'), ('warehouse'), ('productimage'), ('productattachment'), ('exportsupplieraccount'), ('customeraccountrecordinvoice'), ('customeraccountrecordinvoiceline')) WHERE column1 NOT IN (SELECT DataMappingName FROM data_mapping);
INSERT INTO adaptor_route_data_mapping (ConnectorAdaptor_id, DataMapping_id, RoutingMethod) SELECT (SELECT MAX(ConnectorAdaptor_id) FROM connector_adaptor), DataMapping_id, 'NO ROUTING' FROM data_mapping WHERE DataMappingName IN ('importordersale', 'inventory', 'taxcode', 'productstock', 'salesrep', 'warehouse', 'productimage', 'productattachment', 'exportsupplieraccount', 'customeraccountrecordinvoice', 'customeraccountrecordinvoiceline');
