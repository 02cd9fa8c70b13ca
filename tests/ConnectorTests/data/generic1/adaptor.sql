-- The Generic1 adaptor's data source and data mappings for the stand-in accounting database (accounting.sql), for the
-- adaptor with ConnectorAdaptor_id {{ADAPTOR_ID}}; {{ACCOUNTING_DB}} is the accounting database file. Data mapping
-- fields: SourceField is the accounting column (or expression), DestinationField the document field. Each mapping has
-- its own AdaptorDataMappingTemplate_id, the kind of mapping by which a preset finds it in another adaptor.
INSERT INTO adaptor_data_source (ConnectorAdaptor_id, DataSourceType_id, DataSourceName) VALUES ({{ADAPTOR_ID}}, 6, 'Accounting (SQLite)');
INSERT INTO adaptor_data_source_sqlite_db (AdaptorDataSource_id, DataSourceFilePath, ConnectionTestingSQLQuery, WriteDataWithTransactions) VALUES (last_insert_rowid(), '{{ACCOUNTING_DB}}', 'SELECT 1', 1);

CREATE TEMP TABLE mapping_field (DataMappingName TEXT, SourceField TEXT, DestinationField TEXT);
INSERT INTO adaptor_data_mapping (ConnectorAdaptor_id, AdaptorDataSource_id, AdaptorDataMappingTemplate_id, DataMappingName, DataMappingLabel, DataMappingType, SourceTable, SourceCondition)
SELECT {{ADAPTOR_ID}}, (SELECT MAX(AdaptorDataSource_id) FROM adaptor_data_source WHERE ConnectorAdaptor_id = {{ADAPTOR_ID}}), m.* FROM (
    SELECT 9 AS AdaptorDataMappingTemplate_id, 'importordersale' AS DataMappingName, 'Sales Orders' AS DataMappingLabel, 'IMPORT' AS DataMappingType, 'sales_order' AS SourceTable, 'SELECT last_insert_rowid()' AS SourceCondition
    UNION ALL SELECT 10, 'importordersaleline', 'Sales Order Lines', 'IMPORT', 'sales_order_line', ''
    UNION ALL SELECT 18, 'customeraccountstatus', 'Customer Account Status', 'EXPORT', 'customer', '{whereClause}'
    UNION ALL SELECT 19, 'customeraccountrecordinvoice', 'Customer Invoices', 'EXPORT', 'invoice', 'customer_id = {keyCustomerAccountID} {whereClause}'
    UNION ALL SELECT 20, 'customeraccountrecordinvoiceline', 'Customer Invoice Lines', 'EXPORT', 'invoice_line', '1=1 {whereClause}'
) m;
INSERT INTO mapping_field VALUES
    ('importordersale', 'order_code', 'salesOrderCode'), ('importordersale', 'customer_id', 'keyCustomerAccountID'),
    ('importordersale', 'po_number', 'purchaseOrderNumber'), ('importordersale', 'instructions', 'instructions'),
    ('importordersaleline', 'sales_order_id', 'keySalesOrderID'), ('importordersaleline', 'line_number', 'lineNumber'),
    ('importordersaleline', 'product_code', 'productCode'), ('importordersaleline', 'quantity', 'quantity'),
    ('customeraccountstatus', 'customer_id', 'keyCustomerAccountID'), ('customeraccountstatus', 'customer_code', 'customerAccountCode'),
    ('customeraccountstatus', 'customer_name', 'accountName'), ('customeraccountstatus', 'org_name', 'orgName'),
    ('customeraccountstatus', 'contact_name', 'contactName'), ('customeraccountstatus', 'balance', 'balance'),
    ('customeraccountrecordinvoice', 'invoice_code', 'keyInvoiceID'), ('customeraccountrecordinvoice', 'invoice_code', 'invoiceID'),
    ('customeraccountrecordinvoice', 'invoice_code', 'invoiceNumber'), ('customeraccountrecordinvoice', 'customer_id', 'keyCustomerAccountID'),
    ('customeraccountrecordinvoice', 'customer_reference', 'customerReference'), ('customeraccountrecordinvoice', 'delivered_date', 'deliveredDate'),
    ('customeraccountrecordinvoice', 'total_ex_tax', 'totalExTax'), ('customeraccountrecordinvoice', 'total_inc_tax', 'totalIncTax'),
    ('customeraccountrecordinvoice', 'total_tax', 'totalTax'), ('customeraccountrecordinvoice', 'carrier_code', 'freightCarrierCode'),
    ('customeraccountrecordinvoice', 'carrier_name', 'freightCarrierName'), ('customeraccountrecordinvoice', 'consign_code', 'freightCarrierConsignCode'),
    ('customeraccountrecordinvoice', 'tracking_code', 'freightCarrierTrackingCode'), ('customeraccountrecordinvoice', 'freight_system_ref', 'freightSystemRefCode'),
    ('customeraccountrecordinvoice', 'delivery_address1', 'deliveryAddress1'), ('customeraccountrecordinvoice', 'delivery_postcode', 'deliveryPostcode'),
    ('customeraccountrecordinvoiceline', 'invoice_code', 'keyInvoiceID'), ('customeraccountrecordinvoiceline', 'line_type', 'lineType'),
    ('customeraccountrecordinvoiceline', 'product_code', 'lineItemCode'), ('customeraccountrecordinvoiceline', 'description', 'description'),
    ('customeraccountrecordinvoiceline', 'quantity_ordered', 'quantityOrdered'), ('customeraccountrecordinvoiceline', 'quantity_delivered', 'quantityDelivered'),
    ('customeraccountrecordinvoiceline', 'reference_line_code', 'referenceLineCode'), ('customeraccountrecordinvoiceline', 'price_ex_tax', 'priceExTax'),
    ('customeraccountrecordinvoiceline', 'tax_code', 'taxCode');
INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, SourceField, SourceFieldLabel, DestinationField, DestinationFieldLabel, IsUserDefined, IsActive)
SELECT adaptor_data_mapping.AdaptorDataMapping_id, f.SourceField, f.SourceField, f.DestinationField, f.DestinationField, 'Y', 'Y'
FROM mapping_field f INNER JOIN adaptor_data_mapping ON (adaptor_data_mapping.DataMappingName = f.DataMappingName AND adaptor_data_mapping.ConnectorAdaptor_id = {{ADAPTOR_ID}});
DROP TABLE mapping_field;

-- The adaptor answers these data mappings itself (routes with no routing); the routing names that the connector's
-- database lacks are added to data_mapping.
INSERT INTO data_mapping (DataMappingName, DataMappingLabel)
SELECT n.DataMappingName, n.DataMappingLabel FROM (
    SELECT 'customeraccountrecordinvoice' AS DataMappingName, 'Customer Account Invoices' AS DataMappingLabel
    UNION ALL SELECT 'customeraccountrecordinvoiceline', 'Customer Account Invoice Lines'
) n WHERE NOT EXISTS (SELECT 1 FROM data_mapping WHERE data_mapping.DataMappingName = n.DataMappingName);
INSERT INTO adaptor_route_data_mapping (ConnectorAdaptor_id, DataMapping_id, RoutingMethod)
SELECT {{ADAPTOR_ID}}, DataMapping_id, 'NO ROUTING' FROM data_mapping
WHERE DataMappingName IN ('importordersale', 'exportcustomeraccountstatus', 'customeraccountrecordinvoice', 'customeraccountrecordinvoiceline');
