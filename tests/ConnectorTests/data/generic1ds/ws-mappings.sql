-- The data mappings of a Generic1 adaptor (ConnectorKey {key}) whose accounting system is a JSON web service (data
-- source type 5, the adaptor's last data source; the stand-in answers GETs from data/generic1ds/ws/ and keeps what is
-- posted). Exports: SourceURILocation is the path after the data source's address, SourceTable the JSON path of the
-- records in the response, SourceField the JSON path of a field in a record. Imports: SourceContent is the body sent
-- (SourceMethod) to SourceURILocation, {field} standing for the document field's value (its SourceField is the JSON
-- path in the document record) and {lines} for the line bodies; SourceResult is the pattern a good answer matches.
CREATE TEMP TABLE g1_mapping (DataMappingName TEXT, AdaptorDataMappingTemplate_id INTEGER, DataMappingType TEXT, SourceURILocation TEXT, SourceTable TEXT, SourceMethod TEXT, SourceContent TEXT, SourceResult TEXT);
CREATE TEMP TABLE g1_field (DataMappingName TEXT, DestinationField TEXT, SourceField TEXT);
INSERT INTO g1_mapping VALUES
    ('products', 1, 'EXPORT', '/products.json', 'products[*]', 'GET', '', ''),
    ('taxcode', 2, 'EXPORT', '/taxcodes.json', 'taxcodes[*]', 'GET', '', ''),
    ('pricelevel', 3, 'EXPORT', '/pricelevels.json', 'levels[*]', 'GET', '', ''),
    ('productpricing', 4, 'EXPORT', '/prices.json', 'prices[*]', 'GET', '', ''),
    ('customeraccount', 5, 'EXPORT', '/customers.json', 'data.customers[*]', 'GET', '', ''),
    ('productstock', 6, 'EXPORT', '/products.json', 'products[?(@.id == ''{keyProductIDRaw}'')]', 'GET', '', ''),
    ('category', 7, 'EXPORT', '/categories.json', 'categories[*]', 'GET', '', ''),
    ('categoryproduct', 8, 'EXPORT', '/products.json', 'products[*]', 'GET', '', ''),
    ('importordersale', 9, 'IMPORT', '/orders', '', 'POST', '{"orderCode": "{salesOrderCode}", "customer": "{customerAccountCode}", "reference": "{purchaseOrderNumber}", "lines": [{lines}]}', '"accepted"'),
    ('importordersaleline', 10, 'IMPORT', '', '', '', '{"product": "{productCode}", "quantity": {quantity}, "price": {priceExTax}}', ''),
    ('importorderpurchase', 11, 'IMPORT', '/purchase-orders', '', 'POST', '{"orderCode": "{purchaseOrderCode}", "supplier": "{supplierAccountCode}", "lines": [{lines}]}', '"accepted"'),
    ('importorderpurchaseline', 12, 'IMPORT', '', '', '', '{"product": "{productCode}", "quantity": {quantity}}', ''),
    ('importcustomeraccountpayment', 13, 'IMPORT', '/payments', '', 'POST', '{"payment": "{paymentID}", "customer": "{customerAccountCode}", "amount": {paymentAmount}}', '"accepted"'),
    ('importsupplierinvoice', 14, 'IMPORT', '/supplier-invoices', '', 'POST', '{"invoice": "{supplierInvoiceCode}", "supplier": "{supplierAccountCode}", "lines": [{lines}]}', '"accepted"'),
    ('importsupplierinvoiceline', 15, 'IMPORT', '', '', '', '{"product": "{productCode}", "quantity": {quantityInvoiced}}', '');
INSERT INTO g1_field VALUES
    ('products', 'keyProductID', 'id'), ('products', 'productCode', 'code'), ('products', 'name', 'description'),
    ('products', 'barcode', 'barcodes.ean'), ('products', 'keyTaxcodeID', 'tax'),
    ('taxcode', 'keyTaxcodeID', 'code'), ('taxcode', 'taxcode', 'code'), ('taxcode', 'description', 'description'),
    ('taxcode', 'taxcodePercentageRate', 'rate'),
    ('pricelevel', 'keyPriceLevelID', 'id'), ('pricelevel', 'label', 'name'),
    ('productpricing', 'keyProductID', 'product'), ('productpricing', 'keyPriceLevelID', 'level'), ('productpricing', 'price', 'price'),
    ('customeraccount', 'keyCustomerAccountID', 'id'), ('customeraccount', 'customerAccountCode', 'id'),
    ('customeraccount', 'orgName', 'name'), ('customeraccount', 'email', 'email'), ('customeraccount', 'keyPriceLevelID', 'priceLevel'),
    ('customeraccount', 'balance', 'balance'),
    ('productstock', 'keyProductID', 'id'), ('productstock', 'qtyAvailable', 'stock'),
    ('category', 'keyCategoryID', 'id'), ('category', 'categoryCode', 'id'), ('category', 'name', 'name'),
    ('category', 'keyCategoryParentID', 'parent'),
    ('categoryproduct', 'keyCategoryID', 'category'), ('categoryproduct', 'keyProductID', 'id'),
    ('importordersale', 'salesOrderCode', 'salesOrderCode'), ('importordersale', 'customerAccountCode', 'customerAccountCode'),
    ('importordersale', 'purchaseOrderNumber', 'purchaseOrderNumber'),
    ('importordersaleline', 'productCode', 'productCode'), ('importordersaleline', 'quantity', 'quantity'), ('importordersaleline', 'priceExTax', 'priceExTax'),
    ('importorderpurchase', 'purchaseOrderCode', 'purchaseOrderCode'), ('importorderpurchase', 'supplierAccountCode', 'supplierAccountCode'),
    ('importorderpurchaseline', 'productCode', 'productCode'), ('importorderpurchaseline', 'quantity', 'quantity'),
    ('importcustomeraccountpayment', 'paymentID', 'paymentID'), ('importcustomeraccountpayment', 'customerAccountCode', 'customerAccountCode'),
    ('importcustomeraccountpayment', 'paymentAmount', 'paymentAmount'),
    ('importsupplierinvoice', 'supplierInvoiceCode', 'supplierInvoiceCode'), ('importsupplierinvoice', 'supplierAccountCode', 'supplierAccountCode'),
    ('importsupplierinvoiceline', 'productCode', 'productCode'), ('importsupplierinvoiceline', 'quantityInvoiced', 'quantityInvoiced');
INSERT INTO adaptor_data_mapping (ConnectorAdaptor_id, AdaptorDataSource_id, AdaptorDataMappingTemplate_id, DataMappingName, DataMappingLabel, DataMappingType, SourceURILocation, SourceTable, SourceMethod, SourceContent, SourceResult)
SELECT a.ConnectorAdaptor_id, (SELECT MAX(AdaptorDataSource_id) FROM adaptor_data_source s WHERE s.ConnectorAdaptor_id = a.ConnectorAdaptor_id),
    m.AdaptorDataMappingTemplate_id, m.DataMappingName, m.DataMappingName, m.DataMappingType, m.SourceURILocation, m.SourceTable, m.SourceMethod, m.SourceContent, m.SourceResult
FROM g1_mapping m, connector_adaptor a WHERE a.ConnectorKey = '{key}';
INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, DestinationField, DestinationFieldLabel, SourceField, SourceFieldLabel, IsUserDefined, IsActive)
SELECT d.AdaptorDataMapping_id, f.DestinationField, f.DestinationField, f.SourceField, f.SourceField, 'Y', 'Y'
FROM g1_field f INNER JOIN adaptor_data_mapping d ON (d.DataMappingName = f.DataMappingName)
INNER JOIN connector_adaptor a ON (a.ConnectorAdaptor_id = d.ConnectorAdaptor_id AND a.ConnectorKey = '{key}');
DROP TABLE g1_mapping;
DROP TABLE g1_field;
