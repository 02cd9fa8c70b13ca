-- Rows of the connector's local database for the AdaptorSAPB185 tests and runs: two adaptors of connector type 1,
-- 'sapb185' and 'sapb185memo' (the same, but its order instructions field U_WebWeight is numeric, so instructions go
-- to the order's Comments). Sales orders go through SAP Business One's DI API (the stand-in stubs/SAPbobsCOM, company
-- SBODEMO, user manager), imported as they arrive; the other jobs read SQL Server at DataSourceURI, here 127.0.0.1 on
-- closed port 1 as no SQL Server runs here. Then the data mappings of its SQL Server exports and the routes of its jobs.
INSERT INTO connector_adaptor (ConnectorType_id, ConnectorKey, AdaptorName, AdaptorAuthenticationKey) VALUES
    (1, 'sapb185', 'SAP Business One', 'sapb185'),
    (1, 'sapb185memo', 'SAP Business One', 'sapb185memo');
INSERT INTO adaptor_properties_SAPB185 (ConnectorAdaptor_id, OrdersImportAutomatically, DataSourceURI, DataSourceSchema, DataSourceUserID, DataSourcePassword, DataSourceType, SAPB1UserName, SAPB1Password, SAPB1CompanyName, OrderFieldPONumberPrefix, OrderFieldInstructions)
SELECT ConnectorAdaptor_id, 'Y', '127.0.0.1,1', 'SBODEMO', 'sa', 'sqlsecret', 'MS SQL Server 2016', 'manager', 'b1secret', 'Demo Company', 'WEB-',
    CASE ConnectorKey WHEN 'sapb185' THEN 'U_WebComments' ELSE 'U_WebWeight' END
FROM connector_adaptor WHERE ConnectorKey IN ('sapb185', 'sapb185memo');

INSERT INTO adaptor_data_mapping (ConnectorAdaptor_id, DataMappingName, DataMappingLabel, DataMappingType, SourceTable)
SELECT ConnectorAdaptor_id, column1, column1, 'EXPORT', column2 FROM connector_adaptor, (VALUES
    ('inventory', 'OITM'),
    ('taxcode', 'OSTC'),
    ('useraccount', 'OCRD'),
    ('salesrep', 'OSLP'),
    ('exportsupplieraccount', 'OCRD')
) WHERE ConnectorKey IN ('sapb185', 'sapb185memo');
INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, DestinationField, SourceField, IsActive)
SELECT m.AdaptorDataMapping_id, f.column2, f.column3, 'Y' FROM adaptor_data_mapping m INNER JOIN connector_adaptor a ON (a.ConnectorAdaptor_id = m.ConnectorAdaptor_id) INNER JOIN (VALUES
    ('inventory', 'keyProductID', 'ItemCode'),
    ('inventory', 'productCode', 'ItemCode'),
    ('inventory', 'name', 'ItemName'),
    ('taxcode', 'keyTaxcodeID', 'Code'),
    ('taxcode', 'taxcodePercentageRate', 'Rate'),
    ('useraccount', 'keyCustomerAccountID', 'CardCode'),
    ('useraccount', 'customerAccountCode', 'CardCode'),
    ('salesrep', 'keySalesRepID', 'SlpCode'),
    ('salesrep', 'name', 'SlpName'),
    ('exportsupplieraccount', 'keySupplierAccountID', 'CardCode')
) f ON (m.DataMappingName = f.column1)
WHERE a.ConnectorKey IN ('sapb185', 'sapb185memo');

INSERT INTO adaptor_route_data_mapping (ConnectorAdaptor_id, DataMapping_id, RoutingMethod)
SELECT ConnectorAdaptor_id, DataMapping_id, 'NO ROUTING' FROM connector_adaptor, data_mapping
WHERE ConnectorKey IN ('sapb185', 'sapb185memo') AND DataMappingName IN ('importordersale', 'inventory', 'taxcode', 'useraccount', 'salesrep', 'exportsupplieraccount', 'exportcustomeraccountstatus', 'exportadaptorstatus', 'customeraccountrecordinvoice', 'customeraccountrecordinvoiceline');
