-- The settings and routes of a Generic1 adaptor (ConnectorKey {key}) whose exports and imports its own data mappings
-- answer: orders imported as they arrive, every REST call routed to the adaptor itself (data_mapping names of the
-- connector's catalogue).
INSERT INTO adaptor_properties_Generic1 (ConnectorAdaptor_id, OrdersImportAutomatically)
SELECT ConnectorAdaptor_id, 'Y' FROM connector_adaptor WHERE ConnectorKey = '{key}';
INSERT INTO adaptor_route_data_mapping (ConnectorAdaptor_id, DataMapping_id, RoutingMethod)
SELECT a.ConnectorAdaptor_id, d.DataMapping_id, 'NO ROUTING' FROM connector_adaptor a, data_mapping d
WHERE a.ConnectorKey = '{key}' AND d.DataMappingName IN ('inventory', 'taxcode', 'pricelevel', 'productpricing', 'useraccount',
    'productstock', 'category', 'importordersale', 'importorderpurchase', 'importcustomeraccountpayment', 'importsupplierinvoice',
    'exportlocationcontact', 'exportsupplieraccountcontact', 'exportcustomeraccountstatus', 'exportadaptorstatus');
