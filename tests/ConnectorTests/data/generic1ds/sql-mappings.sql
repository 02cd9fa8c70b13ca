-- The data mappings of a Generic1 adaptor (ConnectorKey {key}) whose accounting data is the SQL stand-in
-- (stubs/odbc/generic1.sql), all on the adaptor's last data source (SQLite or ODBC), with the routes of the REST calls.
-- SourceField: the accounting column or expression; DestinationField: the document field. An import's SourceCondition
-- is the query that gives the ID of the row just inserted.
CREATE TEMP TABLE g1_mapping (DataMappingName TEXT, AdaptorDataMappingTemplate_id INTEGER, DataMappingType TEXT, SourceTable TEXT, SourceCondition TEXT);
CREATE TEMP TABLE g1_field (DataMappingName TEXT, DestinationField TEXT, SourceField TEXT);
INSERT INTO g1_mapping VALUES
    ('exportlocationcontact', 16, 'EXPORT', 'contact', 'contact_id = ''K1'''),
    ('exportsupplieraccountcontact', 17, 'EXPORT', 'contact', 'contact_id = ''K2'''),
    ('products', 1, 'EXPORT', 'product', 'active = ''Y'' ORDER BY product_id'),
    ('taxcode', 2, 'EXPORT', 'taxcode', ''),
    ('pricelevel', 3, 'EXPORT', 'price_level', ''),
    ('productpricing', 4, 'EXPORT', 'product_price', ''),
    ('customeraccount', 5, 'EXPORT', 'customer', ''),
    ('customeraccountstatus', 18, 'EXPORT', 'customer', '{whereClause}'),
    ('adaptorstatus', 21, 'EXPORT', 'taxcode', 'taxcode = ''GST'''),
    ('productstock', 6, 'EXPORT', 'product', '{whereClause} ORDER BY product_id'),
    ('category', 7, 'EXPORT', 'category', ''),
    ('categoryproduct', 8, 'EXPORT', 'product', 'active = ''Y'''),
    ('importordersale', 9, 'IMPORT', 'sales_order', 'SELECT last_insert_rowid()'),
    ('importordersaleline', 10, 'IMPORT', 'sales_order_line', ''),
    ('importorderpurchase', 11, 'IMPORT', 'purchase_order', 'SELECT last_insert_rowid()'),
    ('importorderpurchaseline', 12, 'IMPORT', 'purchase_order_line', ''),
    ('importcustomeraccountpayment', 13, 'IMPORT', 'customer_payment', ''),
    ('importsupplierinvoice', 14, 'IMPORT', 'supplier_invoice', 'SELECT last_insert_rowid()'),
    ('importsupplierinvoiceline', 15, 'IMPORT', 'supplier_invoice_line', '');
INSERT INTO g1_field VALUES
    ('exportlocationcontact', 'keyContactID', 'contact_id'), ('exportlocationcontact', 'keyLocationID', 'owner_id'), ('exportlocationcontact', 'name1', 'name'),
    ('exportsupplieraccountcontact', 'keyContactID', 'contact_id'), ('exportsupplieraccountcontact', 'keySupplierAccountID', 'owner_id'), ('exportsupplieraccountcontact', 'name1', 'name'),
    ('products', 'keyProductID', 'product_id'), ('products', 'productCode', 'product_code'), ('products', 'name', 'name'),
    ('products', 'barcode', 'barcode'), ('products', 'keyTaxcodeID', 'tax_code'),
    ('taxcode', 'keyTaxcodeID', 'taxcode'), ('taxcode', 'taxcode', 'taxcode'), ('taxcode', 'description', 'description'),
    ('taxcode', 'taxcodePercentageRate', 'rate'), ('taxcode', 'taxcodeLabel', 'description'),
    ('pricelevel', 'keyPriceLevelID', 'price_level_id'), ('pricelevel', 'label', 'name'),
    ('productpricing', 'keyProductID', 'product_id'), ('productpricing', 'keyPriceLevelID', 'price_level_id'), ('productpricing', 'price', 'price'),
    ('customeraccount', 'keyCustomerAccountID', 'customer_id'), ('customeraccount', 'customerAccountCode', 'customer_code'),
    ('customeraccount', 'orgName', 'org_name'), ('customeraccount', 'email', 'email'), ('customeraccount', 'keyPriceLevelID', 'price_level_id'),
    ('customeraccount', 'balance', 'balance'),
    ('customeraccountstatus', 'keyCustomerAccountID', 'customer_id'), ('customeraccountstatus', 'balance', 'balance'),
    ('adaptorstatus', 'isAvailable', '''Y'''),
    ('productstock', 'keyProductID', 'product_id'), ('productstock', 'qtyAvailable', 'qty_available'),
    ('category', 'keyCategoryID', 'category_id'), ('category', 'categoryCode', 'category_code'), ('category', 'name', 'name'),
    ('category', 'keyCategoryParentID', 'parent_id'),
    ('categoryproduct', 'keyCategoryID', 'category_id'), ('categoryproduct', 'keyProductID', 'product_id'),
    ('importordersale', 'salesOrderCode', 'order_code'), ('importordersale', 'customerAccountCode', 'customer_code'),
    ('importordersale', 'purchaseOrderNumber', 'po_number'), ('importordersale', 'instructions', 'instructions'),
    ('importordersaleline', 'keySalesOrderID', 'sales_order_id'), ('importordersaleline', 'lineNumber', 'line_number'),
    ('importordersaleline', 'productCode', 'product_code'), ('importordersaleline', 'quantity', 'quantity'),
    ('importordersaleline', 'priceExTax', 'price_ex_tax'),
    ('importorderpurchase', 'purchaseOrderCode', 'order_code'), ('importorderpurchase', 'supplierAccountCode', 'supplier_code'),
    ('importorderpurchase', 'instructions', 'instructions'),
    ('importorderpurchaseline', 'keyPurchaseOrderID', 'purchase_order_id'), ('importorderpurchaseline', 'productCode', 'product_code'),
    ('importorderpurchaseline', 'quantity', 'quantity'),
    ('importcustomeraccountpayment', 'paymentID', 'payment_code'), ('importcustomeraccountpayment', 'customerAccountCode', 'customer_code'),
    ('importcustomeraccountpayment', 'paymentAmount', 'amount'), ('importcustomeraccountpayment', 'paymentReceipt', 'receipt'),
    ('importsupplierinvoice', 'supplierInvoiceCode', 'invoice_code'), ('importsupplierinvoice', 'supplierAccountCode', 'supplier_code'),
    ('importsupplierinvoice', 'totalPriceIncTax', 'total_inc_tax'),
    ('importsupplierinvoiceline', 'keySupplierInvoiceID', 'supplier_invoice_id'), ('importsupplierinvoiceline', 'productCode', 'product_code'),
    ('importsupplierinvoiceline', 'quantityInvoiced', 'quantity');
INSERT INTO adaptor_data_mapping (ConnectorAdaptor_id, AdaptorDataSource_id, AdaptorDataMappingTemplate_id, DataMappingName, DataMappingLabel, DataMappingType, SourceTable, SourceCondition)
SELECT a.ConnectorAdaptor_id, (SELECT MAX(AdaptorDataSource_id) FROM adaptor_data_source s WHERE s.ConnectorAdaptor_id = a.ConnectorAdaptor_id),
    m.AdaptorDataMappingTemplate_id, m.DataMappingName, m.DataMappingName, m.DataMappingType, m.SourceTable, m.SourceCondition
FROM g1_mapping m, connector_adaptor a WHERE a.ConnectorKey = '{key}';
INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, DestinationField, DestinationFieldLabel, SourceField, SourceFieldLabel, IsUserDefined, IsActive)
SELECT d.AdaptorDataMapping_id, f.DestinationField, f.DestinationField, f.SourceField, f.SourceField, 'Y', 'Y'
FROM g1_field f INNER JOIN adaptor_data_mapping d ON (d.DataMappingName = f.DataMappingName)
INNER JOIN connector_adaptor a ON (a.ConnectorAdaptor_id = d.ConnectorAdaptor_id AND a.ConnectorKey = '{key}');
DROP TABLE g1_mapping;
DROP TABLE g1_field;
