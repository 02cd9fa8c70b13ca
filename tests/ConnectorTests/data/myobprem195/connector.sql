-- Rows of the connector's local database for the AdaptorMYOBPrem195 tests and runs: the adaptor (connector type 4),
-- its settings (read DSN MYOBPrem195, write DSN MYOBPrem195Write, orders imported as they arrive) and the data
-- mappings its exports read from the MYOB Premier stand-in (stubs/odbc/myobprem195.sql).
INSERT INTO connector_adaptor (ConnectorType_id, ConnectorKey, AdaptorName, AdaptorAuthenticationKey) VALUES (4, 'myobprem195', 'MYOB Premier', 'myobprem195');
INSERT INTO adaptor_properties_MYOBPrem195 (ConnectorAdaptor_id, OrdersImportAutomatically, DataSourceName, DataSourceNameWrite, DepositGLAccount, MultiWareHouseOn, OrderWarehouseLocation, OrderCategory, OrderDeliveryStatus, UseWebProductDesc, OrdersDisplayTaxInclusive, SetPaymentTerms, OrderDescriptionPrefix, GetProductPOArrivalDates, ProductPOArrivalFromDateTime, ProductPOArrivalWebField, ProductPOArrivalDateDelimiter, SalesOrderSetLocation, AccountEnquiryInvoiceDescPrefix, SalesOrderSalesRepPrefix, SalesOrderSalesRepCommentShow, SalesOrderEcommerceUserPrefix, SalesOrderEcommerceUserCommentShow, SalesOrderImportSaleStatus, OrderDeliveryAddressOrgNameLineNumber, RecordCommentItemNumber, OrderDeliveryAddressContactPrefix, OrderLineTextProductCode, SalesOrderCustomerIDField)
VALUES ((SELECT MAX(ConnectorAdaptor_id) FROM connector_adaptor), 'Y', 'MYOBPrem195', 'MYOBPrem195Write', '1-1200', 'N', 'MAIN', 'WEB', 'P', 'Y', 'N', 'N', 'Web order ', 'Y', 600, 'description4', ';', 'Y', '', 'Rep: ', 'Y', 'User: ', 'Y', 'O', 1, '', 'Attn: ', 'TEXT', 'keyCustomerAccountID');

INSERT INTO adaptor_data_mapping (ConnectorAdaptor_id, DataMappingName, DataMappingLabel, SourceTable, SourceTableJoins, SourceCondition)
SELECT (SELECT MAX(ConnectorAdaptor_id) FROM connector_adaptor), column1, column2, column3, column4, column5 FROM (VALUES
    ('inventory', 'Products', 'Items', '', ''),
    ('taxcode', 'Taxcodes', 'taxcodes', '', ''),
    ('productpricing', 'Product Pricing', 'ItemPrices', '', 'QuantityBreak = 1'),
    ('productkit', 'Product Kits', 'BuiltItemComponents', '', ''),
    ('productstock', 'Product Stock', 'Items', '', ''),
    ('categoryproduct', 'Product Categories', 'Items', '', 'CustomField1 IS NOT NULL'),
    ('useraccount', 'Customer Accounts', 'Customers', '', ''),
    ('exportcustomeraccountrecordinvoice', 'Customer Account Invoices', 'Sales', 'INNER JOIN Customers ON (Sales.CardRecordID = Customers.CardRecordID) LEFT JOIN Terms ON (Sales.TermsID = Terms.TermsID)', 'Customers.CardRecordID = ''{keyCustomerAccountID}'' AND Sales.InvoiceStatusID IN (''O'', ''C'') AND Sales.TotalCredits = 0 {whereClause} {orderByClause} {limitClause}'),
    ('exportcustomeraccountrecordordersale', 'Customer Account Sales Orders', 'Sales', 'INNER JOIN Customers ON (Sales.CardRecordID = Customers.CardRecordID) LEFT JOIN Terms ON (Sales.TermsID = Terms.TermsID)', 'Customers.CardRecordID = ''{keyCustomerAccountID}'' AND Sales.InvoiceStatusID = ''OR'' {whereClause} {orderByClause} {limitClause}'),
    ('exportsupplieraccount', 'Supplier Accounts', 'Suppliers', '', '')
);
INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, DestinationField, SourceField, IsActive)
SELECT m.AdaptorDataMapping_id, f.column2, f.column3, 'Y' FROM adaptor_data_mapping m INNER JOIN (VALUES
    ('inventory', 'keyProductID', 'ItemID'),
    ('inventory', 'productCode', 'ItemNumber'),
    ('inventory', 'name', 'ItemName'),
    ('inventory', 'packQuantity', 'SellUnitQuantity'),
    ('taxcode', 'keyTaxcodeID', 'TaxCodeID'),
    ('taxcode', 'taxcode', 'TaxCode'),
    ('taxcode', 'description', 'TaxCodeDescription'),
    ('taxcode', 'taxcodePercentageRate', 'TaxPercentageRate'),
    ('productpricing', 'keyProductID', 'ItemID'),
    ('productpricing', 'keyPriceLevelID', 'PriceLevel'),
    ('productpricing', 'price', 'SellingPrice'),
    ('productkit', 'keyKitProductID', 'ItemID'),
    ('productkit', 'keyComponentProductID', 'ComponentID'),
    ('productkit', 'quantity', 'QuantityUsed'),
    ('productstock', 'keyProductID', 'ItemID'),
    ('productstock', 'qtyAvailable', 'QuantityAvailable'),
    ('productstock', 'qtyOnHand', 'QuantityOnHand'),
    ('categoryproduct', 'keyProductID', 'ItemID'),
    ('categoryproduct', 'categoryPath', 'CustomField1'),
    ('categoryproduct', 'keyCategoryTreeID', '''PRODUCTS'''),
    ('categoryproduct', 'categoryTreeName', '''Products'''),
    ('useraccount', 'keyCustomerAccountID', 'Customers.CardRecordID'),
    ('useraccount', 'customerAccountCode', 'Customers.CardIdentification'),
    ('useraccount', 'accountName', 'Customers.Name'),
    ('useraccount', 'orgName', 'Customers.Name'),
    ('useraccount', 'keyPriceLevelID', 'Customers.PriceLevelID'),
    ('exportcustomeraccountrecordinvoice', 'keyInvoiceID', 'Sales.SaleID'),
    ('exportcustomeraccountrecordinvoice', 'invoiceID', 'Sales.InvoiceNumber'),
    ('exportcustomeraccountrecordinvoice', 'invoiceNumber', 'Sales.InvoiceNumber'),
    ('exportcustomeraccountrecordinvoice', 'invoiceTypeID', 'Sales.InvoiceTypeID'),
    ('exportcustomeraccountrecordinvoice', 'keyCustomerAccountID', 'Customers.CardRecordID'),
    ('exportcustomeraccountrecordinvoice', 'customerAccountCode', 'Customers.CardIdentification'),
    ('exportcustomeraccountrecordinvoice', 'customerReference', 'Sales.CustomerPONumber'),
    ('exportcustomeraccountrecordinvoice', 'invoiceDate', 'Sales.InvoiceDate'),
    ('exportcustomeraccountrecordinvoice', 'termsID', 'Terms.TermsOfPaymentID'),
    ('exportcustomeraccountrecordinvoice', 'termsDueDays', 'Terms.BalanceDueDays'),
    ('exportcustomeraccountrecordinvoice', 'termsDueDate', 'Terms.BalanceDueDate'),
    ('exportcustomeraccountrecordinvoice', 'totalExTax', 'Sales.TotalLines'),
    ('exportcustomeraccountrecordinvoice', 'totalTax', 'Sales.TotalTax'),
    ('exportcustomeraccountrecordinvoice', 'totalIncTax', 'Sales.TotalLines + Sales.TotalTax + Sales.TaxExclusiveFreight'),
    ('exportcustomeraccountrecordinvoice', 'balance', 'Sales.OutstandingBalance'),
    ('exportcustomeraccountrecordordersale', 'keyOrderSaleID', 'Sales.SaleID'),
    ('exportcustomeraccountrecordordersale', 'orderID', 'Sales.InvoiceNumber'),
    ('exportcustomeraccountrecordordersale', 'orderNumber', 'Sales.InvoiceNumber'),
    ('exportcustomeraccountrecordordersale', 'invoiceTypeID', 'Sales.InvoiceTypeID'),
    ('exportcustomeraccountrecordordersale', 'keyCustomerAccountID', 'Customers.CardRecordID'),
    ('exportcustomeraccountrecordordersale', 'customerAccountCode', 'Customers.CardIdentification'),
    ('exportcustomeraccountrecordordersale', 'customerReference', 'Sales.CustomerPONumber'),
    ('exportcustomeraccountrecordordersale', 'orderDate', 'Sales.InvoiceDate'),
    ('exportcustomeraccountrecordordersale', 'termsID', 'Terms.TermsOfPaymentID'),
    ('exportcustomeraccountrecordordersale', 'termsDueDays', 'Terms.BalanceDueDays'),
    ('exportcustomeraccountrecordordersale', 'termsDueDate', 'Terms.BalanceDueDate'),
    ('exportcustomeraccountrecordordersale', 'totalExTax', 'Sales.TotalLines'),
    ('exportcustomeraccountrecordordersale', 'totalTax', 'Sales.TotalTax'),
    ('exportcustomeraccountrecordordersale', 'totalIncTax', 'Sales.TotalLines + Sales.TotalTax + Sales.TaxExclusiveFreight'),
    ('exportcustomeraccountrecordordersale', 'balance', 'Sales.OutstandingBalance'),
    ('exportsupplieraccount', 'keySupplierAccountID', 'CardRecordID'),
    ('exportsupplieraccount', 'supplierAccountCode', 'CardIdentification'),
    ('exportsupplieraccount', 'orgName', 'Name')
) f ON (m.DataMappingName = f.column1)
WHERE m.ConnectorAdaptor_id = (SELECT MAX(ConnectorAdaptor_id) FROM connector_adaptor);

-- the data mapping kinds its REST calls route through, each processed by the adaptor itself
INSERT INTO data_mapping (DataMappingName, DataMappingLabel) SELECT column1, column1 FROM (VALUES ('importordersale'), ('inventory'), ('taxcode'), ('pricelevel'), ('productpricing'), ('productkit'), ('productstock'), ('category'), ('useraccount'), ('exportcustomeraccountstatus'), ('customeraccountrecordinvoice'), ('customeraccountrecordinvoiceline'), ('customeraccountrecordordersale'), ('customeraccountrecordordersaleline'), ('customeraccountrecordorderback'), ('customeraccountrecordorderbackline'), ('customeraccountrecordcredit'), ('customeraccountrecordcreditline'), ('customeraccountrecordpayment'), ('customeraccountrecordpaymentline'), ('exportsupplieraccount'), ('exportsupplieraccountrecordorderpurchase'), ('exportsupplieraccountrecordorderpurchaseline'), ('exportadaptorstatus')) WHERE column1 NOT IN (SELECT DataMappingName FROM data_mapping);
INSERT INTO adaptor_route_data_mapping (ConnectorAdaptor_id, DataMapping_id, RoutingMethod) SELECT (SELECT MAX(ConnectorAdaptor_id) FROM connector_adaptor), DataMapping_id, 'NO ROUTING' FROM data_mapping WHERE DataMappingName IN ('importordersale', 'inventory', 'taxcode', 'pricelevel', 'productpricing', 'productkit', 'productstock', 'category', 'useraccount', 'exportcustomeraccountstatus', 'customeraccountrecordinvoice', 'customeraccountrecordinvoiceline', 'customeraccountrecordordersale', 'customeraccountrecordordersaleline', 'customeraccountrecordorderback', 'customeraccountrecordorderbackline', 'customeraccountrecordcredit', 'customeraccountrecordcreditline', 'customeraccountrecordpayment', 'customeraccountrecordpaymentline', 'exportsupplieraccount', 'exportsupplieraccountrecordorderpurchase', 'exportsupplieraccountrecordorderpurchaseline', 'exportadaptorstatus');
