-- AdaptorMYOBRM12's settings in the connector's local database, for the adaptor whose ConnectorKey is 'MYOBRM12':
-- its properties (DSN MYOBRM12 of stubs/odbc/myobrm12.ini) and the data mappings of its exports, written in
-- RetailManager's Access dialect against the tables of stubs/MYOBRM12DB/schema.sql.

INSERT INTO adaptor_properties_MYOBRM12 (ConnectorAdaptor_id, OrdersImportAutomatically, DataSourceName, DataSourceUser, DataSourcePass, UseOrderProductItemIDForBarcode, UseCategoryIDForName, AssignParentCategoryID)
SELECT ConnectorAdaptor_id, 'Y', 'MYOBRM12', 'rm12', 'rm12', 'N', 'Y', 'Y' FROM connector_adaptor WHERE ConnectorKey = 'MYOBRM12';

INSERT INTO adaptor_data_mapping (ConnectorAdaptor_id, DataMappingName, DataMappingLabel, DataMappingType, SourceTable, SourceTableJoins, SourceCondition)
SELECT a.ConnectorAdaptor_id, m.column1, m.column2, 'EXPORT', m.column3, m.column4, m.column5
FROM connector_adaptor a, (VALUES
    ('inventory', 'Products', 'Stock', '', 'Stock.inactive = FALSE ORDER BY Stock.stock_id'),
    ('taxcode', 'Taxcodes', 'TaxCodes', '', ''),
    ('productstock', 'Stock Quantities', 'Stock', '', 'Stock.inactive = FALSE ORDER BY Stock.stock_id'),
    ('productflag', 'Product Flags', 'Stock', '', 'Stock.custom1 <> '''' ORDER BY Stock.stock_id'),
    ('productkit', 'Product Kits', '((Package INNER JOIN Stock AS Kit ON Kit.stock_id = Package.package_id) INNER JOIN Stock ON Stock.stock_id = Package.stock_id)', '', 'Kit.package = TRUE ORDER BY Package.package_id, Package.stock_id'),
    ('categoryproduct', 'Product Categories', '(Stock INNER JOIN Departments ON Departments.dept_id = Stock.dept_id)', '', 'Stock.inactive = FALSE ORDER BY Stock.stock_id'),
    ('useraccount', 'Customer Accounts', 'Customer', '', 'Customer.inactive = FALSE ORDER BY Customer.customer_id'),
    ('exportsupplieraccount', 'Supplier Accounts', 'Supplier', '', '1 = 1 ORDER BY Supplier.supplier_id'),
    ('exportcustomeraccountrecordinvoice', 'Customer Account Invoices', '(Docket INNER JOIN Customer ON Customer.customer_id = Docket.customer_id)', '', 'Docket.customer_id = {keyCustomerAccountID} AND Docket.transaction = ''IV'' {whereClauseDateStringMatching} {orderByClause} {limitClause}'),
    ('exportcustomeraccountrecordinvoiceline', 'Customer Account Invoice Lines', '(DocketLine INNER JOIN Stock ON Stock.stock_id = DocketLine.stock_id)', '', 'DocketLine.docket_id > 0 {whereClause} ORDER BY DocketLine.line_id')
) m
WHERE a.ConnectorKey = 'MYOBRM12';

INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, DestinationField, SourceField, IsActive)
SELECT m.AdaptorDataMapping_id, f.column2, f.column3, 'Y'
FROM adaptor_data_mapping m INNER JOIN connector_adaptor a ON (a.ConnectorAdaptor_id = m.ConnectorAdaptor_id), (VALUES
    ('inventory', 'keyProductID', 'Stock.stock_id'),
    ('inventory', 'productCode', 'Stock.Barcode'),
    ('inventory', 'name', 'Stock.description'),
    ('inventory', 'keyTaxcodeID', 'Stock.sales_tax'),
    ('inventory', 'unit', 'Stock.unitof_measure'),
    ('inventory', 'isKitted', 'IIF(Stock.package, ''Y'', ''N'')'),
    ('inventory', 'stockQuantity', 'Stock.quantity'),
    ('taxcode', 'keyTaxcodeID', 'TaxCodes.code'),
    ('taxcode', 'taxcode', 'TaxCodes.code'),
    ('taxcode', 'description', 'TaxCodes.description'),
    ('taxcode', 'taxcodeLabel', 'TaxCodes.description'),
    ('taxcode', 'taxcodePercentageRate', 'TaxCodes.percentage'),
    ('productstock', 'keyProductID', 'Stock.stock_id'),
    ('productstock', 'qtyAvailable', 'Stock.quantity - Stock.salesorder_qty - Stock.layby_qty'),
    ('productstock', 'qtyReserved', 'Stock.salesorder_qty + Stock.layby_qty'),
    ('productflag', 'keyProductID', 'Stock.stock_id'),
    ('productflag', 'keyFlagIDs', 'Stock.custom1'),
    ('productkit', 'keyKitProductID', 'Package.package_id'),
    ('productkit', 'keyComponentProductID', 'Package.stock_id'),
    ('productkit', 'quantity', 'Package.quantity'),
    ('categoryproduct', 'keyProductID', 'Stock.stock_id'),
    ('categoryproduct', 'categoryID1', 'Departments.dept_name'),
    ('categoryproduct', 'categoryID2', 'Stock.cat1'),
    ('categoryproduct', 'keyCategoryTreeID', '''RM'''),
    ('useraccount', 'keyCustomerAccountID', 'Customer.customer_id'),
    ('useraccount', 'customerAccountCode', 'Customer.barcode'),
    ('useraccount', 'accountName', 'Customer.company'),
    ('useraccount', 'orgName', 'Customer.company'),
    ('useraccount', 'contactName', 'Customer.given_names & '' '' & Customer.surname'),
    ('useraccount', 'email', 'Customer.email'),
    ('useraccount', 'phone', 'Customer.phone'),
    ('useraccount', 'keyPriceLevelID', 'Customer.grade'),
    ('exportsupplieraccount', 'keySupplierAccountID', 'Supplier.supplier_id'),
    ('exportsupplieraccount', 'supplierAccountCode', 'Supplier.supplier_id'),
    ('exportsupplieraccount', 'orgName', 'Supplier.supplier'),
    ('exportsupplieraccount', 'contactName', 'Supplier.contact'),
    ('exportsupplieraccount', 'phone', 'Supplier.phone'),
    ('exportsupplieraccount', 'email', 'Supplier.email'),
    ('exportcustomeraccountrecordinvoice', 'keyInvoiceID', 'Docket.docket_id'),
    ('exportcustomeraccountrecordinvoice', 'invoiceID', 'Docket.docket_id'),
    ('exportcustomeraccountrecordinvoice', 'invoiceNumber', 'Docket.docket_id'),
    ('exportcustomeraccountrecordinvoice', 'keyCustomerAccountID', 'Docket.customer_id'),
    ('exportcustomeraccountrecordinvoice', 'customerAccountCode', 'Customer.barcode'),
    ('exportcustomeraccountrecordinvoice', 'invoiceDate', 'Docket.docket_date'),
    ('exportcustomeraccountrecordinvoice', 'totalExTax', 'Docket.total_ex'),
    ('exportcustomeraccountrecordinvoice', 'totalIncTax', 'Docket.total_inc'),
    ('exportcustomeraccountrecordinvoiceline', 'keyInvoiceID', 'DocketLine.docket_id'),
    ('exportcustomeraccountrecordinvoiceline', 'keyInvoiceLineID', 'DocketLine.line_id'),
    ('exportcustomeraccountrecordinvoiceline', 'lineItemCode', 'Stock.Barcode'),
    ('exportcustomeraccountrecordinvoiceline', 'description', 'Stock.description'),
    ('exportcustomeraccountrecordinvoiceline', 'quantityOrdered', 'DocketLine.quantity'),
    ('exportcustomeraccountrecordinvoiceline', 'priceExTax', 'DocketLine.sell_ex'),
    ('exportcustomeraccountrecordinvoiceline', 'priceIncTax', 'DocketLine.sell_inc'),
    ('exportcustomeraccountrecordinvoiceline', 'totalPriceIncTax', 'DocketLine.sell_inc * DocketLine.quantity')
) f
WHERE a.ConnectorKey = 'MYOBRM12' AND m.DataMappingName = f.column1;

-- every data export and import of the adaptor is answered by the adaptor itself
INSERT INTO adaptor_route_data_mapping (ConnectorAdaptor_id, DataMapping_id, RoutingMethod)
SELECT a.ConnectorAdaptor_id, d.DataMapping_id, 'NO ROUTING' FROM connector_adaptor a, data_mapping d WHERE a.ConnectorKey = 'MYOBRM12';
