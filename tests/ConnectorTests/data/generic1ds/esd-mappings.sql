-- The data mappings of a Generic1 adaptor (ConnectorKey {key}) whose accounting system answers with ecommerce standards
-- documents (ESD web service, data source type 3, the adaptor's last data source; the stand-in answers GETs from
-- data/generic1ds/esd/ and keeps what is posted). SourceURILocation: the path of the document after the data source's
-- address (exports; imports post the document to it). No fields: the documents already hold the document fields.
INSERT INTO adaptor_data_mapping (ConnectorAdaptor_id, AdaptorDataSource_id, AdaptorDataMappingTemplate_id, DataMappingName, DataMappingLabel, DataMappingType, SourceURILocation)
SELECT a.ConnectorAdaptor_id, (SELECT MAX(AdaptorDataSource_id) FROM adaptor_data_source s WHERE s.ConnectorAdaptor_id = a.ConnectorAdaptor_id),
    m.column2, m.column1, m.column1, m.column3, m.column4
FROM (VALUES ('products', 1, 'EXPORT', 'products.json'), ('customeraccount', 5, 'EXPORT', 'customer_accounts.json'), ('taxcode', 2, 'EXPORT', 'taxcodes.json'),
    ('productstock', 6, 'EXPORT', 'stock.json'), ('importordersale', 9, 'IMPORT', '/orders'), ('importorderpurchase', 11, 'IMPORT', '/purchase-orders'),
    ('importcustomeraccountpayment', 13, 'IMPORT', '/payments'), ('importsupplierinvoice', 14, 'IMPORT', '/supplier-invoices')) m, connector_adaptor a
WHERE a.ConnectorKey = '{key}';
