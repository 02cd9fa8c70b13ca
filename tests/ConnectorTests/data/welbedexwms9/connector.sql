-- Rows of the connector's local database for the AdaptorWelbedexWMS9 tests, for two adaptors (connector type 7):
-- 'WMS9TEST' and 'WMS9BADPASS' (the same but with a warehouse API password the stand-in refuses). Their settings
-- (warehouse API stand-in at {wmsURI}, AccountRight DSN WelbedexWMS9AccountRight), the one data mapping an adaptor needs
-- to load (its SQL Server exports are not run here) and the routes of the REST calls the tests make.
INSERT INTO adaptor_properties_WelbedexWMS9 (ConnectorAdaptor_id, OrdersImportAutomatically, WMSAPIURIAddress, WMSAPIURIUsername, WMSAPIURIPassword, ODBCAccountRightDSN, SalesOrderDefaultLocation, WMSCurrencyCode, WMSPaymentMethodCredit, WMSSalesOrderImportMode, SalesOrderImportRecalculatePricing, OrderLineTextProductCode, SalesOrderImportShowKitComponents)
SELECT ConnectorAdaptor_id, 'Y', '{wmsURI}', 'wmsapi', CASE ConnectorKey WHEN 'WMS9TEST' THEN 'wmsapi-secret' ELSE 'wrong' END, 'WelbedexWMS9AccountRight', 'MAIN', 'AUD', 'CC', 'QUEUE', 'N', 'TEXT', 'Y'
FROM connector_adaptor WHERE ConnectorKey IN ('WMS9TEST', 'WMS9BADPASS');
INSERT INTO adaptor_data_mapping (ConnectorAdaptor_id, DataMappingName, DataMappingLabel, SourceTable)
SELECT ConnectorAdaptor_id, 'useraccount', 'Customer Accounts', 'CRD_Cards' FROM connector_adaptor WHERE ConnectorKey IN ('WMS9TEST', 'WMS9BADPASS');
-- the data mapping kinds the REST calls route through (added when missing), each processed by the adaptor itself
INSERT INTO data_mapping (DataMappingName, DataMappingLabel) SELECT column1, column1 FROM (VALUES ('importordersale'), ('exportcustomeraccountstatus'), ('customeraccountrecordinvoice'), ('customeraccountrecordinvoiceline'), ('customeraccountrecordpaymentline'))
WHERE column1 NOT IN (SELECT DataMappingName FROM data_mapping);
INSERT INTO adaptor_route_data_mapping (ConnectorAdaptor_id, DataMapping_id, RoutingMethod)
SELECT connector_adaptor.ConnectorAdaptor_id, MIN(DataMapping_id), 'NO ROUTING' FROM connector_adaptor, data_mapping
WHERE ConnectorKey IN ('WMS9TEST', 'WMS9BADPASS') AND DataMappingName IN ('importordersale', 'exportcustomeraccountstatus', 'customeraccountrecordinvoice', 'customeraccountrecordinvoiceline', 'customeraccountrecordpaymentline')
GROUP BY connector_adaptor.ConnectorAdaptor_id, DataMappingName;
