-- The data mappings of a Generic1 adaptor (ConnectorKey {key}) whose accounting data is a folder of CSV files (data
-- source type 4; the adaptor's last data source, files of data/generic1ds/csv/). SourceFileLocation: the file (name
-- pattern) in the folder, {#} standing for the adaptor's ID in the files that imports write; SourceField: the column
-- header; DestinationField: the document field. Import files start with a record type column (O/L, P, I...), line
-- files with the line number.
CREATE TEMP TABLE g1_mapping (DataMappingName TEXT, AdaptorDataMappingTemplate_id INTEGER, DataMappingType TEXT, SourceFileLocation TEXT);
CREATE TEMP TABLE g1_field (DataMappingName TEXT, DestinationField TEXT, SourceField TEXT);
INSERT INTO g1_mapping VALUES
    ('products', 1, 'EXPORT', 'products.csv'), ('taxcode', 2, 'EXPORT', 'taxcodes.csv'), ('pricelevel', 3, 'EXPORT', 'pricelevels.csv'),
    ('productpricing', 4, 'EXPORT', 'prices.csv'), ('customeraccount', 5, 'EXPORT', 'customers.csv'), ('productstock', 6, 'EXPORT', 'products.csv'),
    ('category', 7, 'EXPORT', 'categories.csv'), ('categoryproduct', 8, 'EXPORT', 'products.csv'),
    ('importordersale', 9, 'IMPORT', 'order-{#}.csv'), ('importordersaleline', 10, 'IMPORT', 'order-{#}-lines.csv'),
    ('importorderpurchase', 11, 'IMPORT', 'purchase-order-{#}.csv'), ('importorderpurchaseline', 12, 'IMPORT', 'purchase-order-{#}-lines.csv'),
    ('importcustomeraccountpayment', 13, 'IMPORT', 'payment-{#}.csv'),
    ('importsupplierinvoice', 14, 'IMPORT', 'supplier-invoice-{#}.csv'), ('importsupplierinvoiceline', 15, 'IMPORT', 'supplier-invoice-{#}-lines.csv');
INSERT INTO g1_field VALUES
    ('products', 'keyProductID', 'Code'), ('products', 'productCode', 'Code'), ('products', 'name', 'Name'),
    ('products', 'barcode', 'Barcode'), ('products', 'keyTaxcodeID', 'TaxCode'),
    ('taxcode', 'keyTaxcodeID', 'TaxCode'), ('taxcode', 'taxcode', 'TaxCode'), ('taxcode', 'description', 'Description'),
    ('taxcode', 'taxcodePercentageRate', 'Rate'),
    ('pricelevel', 'keyPriceLevelID', 'Level'), ('pricelevel', 'label', 'Name'),
    ('productpricing', 'keyProductID', 'Product'), ('productpricing', 'keyPriceLevelID', 'Level'), ('productpricing', 'price', 'Price'),
    ('customeraccount', 'keyCustomerAccountID', 'Code'), ('customeraccount', 'customerAccountCode', 'Code'),
    ('customeraccount', 'orgName', 'Name'), ('customeraccount', 'email', 'Email'), ('customeraccount', 'keyPriceLevelID', 'PriceLevel'),
    ('customeraccount', 'balance', 'Balance'),
    ('productstock', 'keyProductID', 'Code'), ('productstock', 'qtyAvailable', 'QtyAvailable'),
    ('category', 'keyCategoryID', 'Code'), ('category', 'categoryCode', 'Code'), ('category', 'name', 'Name'),
    ('category', 'keyCategoryParentID', 'Parent'),
    ('categoryproduct', 'keyCategoryID', 'Category'), ('categoryproduct', 'keyProductID', 'Code'),
    ('importordersale', 'salesOrderCode', 'OrderCode'), ('importordersale', 'customerAccountCode', 'Customer'),
    ('importordersale', 'purchaseOrderNumber', 'PONumber'), ('importordersale', 'instructions', 'Instructions'),
    ('importordersaleline', 'productCode', 'Product'), ('importordersaleline', 'quantity', 'Quantity'),
    ('importordersaleline', 'priceExTax', 'Price'),
    ('importorderpurchase', 'purchaseOrderCode', 'OrderCode'), ('importorderpurchase', 'supplierAccountCode', 'Supplier'),
    ('importorderpurchase', 'instructions', 'Instructions'),
    ('importorderpurchaseline', 'productCode', 'Product'),
    ('importorderpurchaseline', 'quantity', 'Quantity'),
    ('importcustomeraccountpayment', 'paymentID', 'Payment'), ('importcustomeraccountpayment', 'customerAccountCode', 'Customer'),
    ('importcustomeraccountpayment', 'paymentAmount', 'Amount'), ('importcustomeraccountpayment', 'paymentReceipt', 'Receipt'),
    ('importsupplierinvoice', 'supplierInvoiceCode', 'InvoiceCode'), ('importsupplierinvoice', 'supplierAccountCode', 'Supplier'),
    ('importsupplierinvoice', 'totalPriceIncTax', 'Total'),
    ('importsupplierinvoiceline', 'productCode', 'Product'),
    ('importsupplierinvoiceline', 'quantityInvoiced', 'Quantity');
INSERT INTO adaptor_data_mapping (ConnectorAdaptor_id, AdaptorDataSource_id, AdaptorDataMappingTemplate_id, DataMappingName, DataMappingLabel, DataMappingType, SourceFileLocation)
SELECT a.ConnectorAdaptor_id, (SELECT MAX(AdaptorDataSource_id) FROM adaptor_data_source s WHERE s.ConnectorAdaptor_id = a.ConnectorAdaptor_id),
    m.AdaptorDataMappingTemplate_id, m.DataMappingName, m.DataMappingName, m.DataMappingType, m.SourceFileLocation
FROM g1_mapping m, connector_adaptor a WHERE a.ConnectorKey = '{key}';
INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, DestinationField, DestinationFieldLabel, SourceField, SourceFieldLabel, IsUserDefined, IsActive)
SELECT d.AdaptorDataMapping_id, f.DestinationField, f.DestinationField, f.SourceField, f.SourceField, 'Y', 'Y'
FROM g1_field f INNER JOIN adaptor_data_mapping d ON (d.DataMappingName = f.DataMappingName)
INNER JOIN connector_adaptor a ON (a.ConnectorAdaptor_id = d.ConnectorAdaptor_id AND a.ConnectorKey = '{key}');
DROP TABLE g1_mapping;
DROP TABLE g1_field;
