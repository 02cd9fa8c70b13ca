-- MYOB AccountRight 2016 adaptor (connector type 9) for a run from the start: the adaptor row, its properties (the
-- AccountRight API stand-in stubs/AccountRightAPI on 127.0.0.1:18500, company file 6d2e1b7a-4c3f-4e8b-9a21-5f0c8d9e1a01) and its data
-- mappings (paths of the AccountRight API, JSON paths of its answers). Run on a local database the host created.
INSERT INTO connector_adaptor (ConnectorAdaptor_id, ConnectorType_id, ConnectorKey, AdaptorName, AdaptorAuthenticationKey, CustomerAccountPaymentsImportAutomatically, PurchaseOrdersImportAutomatically)
    VALUES (5, 9, 'AR2016-KEY', 'MYOB AccountRight', 'ar2016-auth-key', 'Y', 'Y');
INSERT INTO adaptor_properties_MYOBAccountRight2016 (ConnectorAdaptor_id, AccountRightAPIURI, AccountRightCompanyFileGUID, AccountRightUserName, AccountRightUserPassword, MYOBDeveloperKey, MYOBDeveloperPass, AccountRightEnvironment, CloudAuthenticationURI, CloudAppRedirectURL, CloudOAuthRefreshToken, OrdersImportAutomatically, SalesOrderImportSaleStatus, POImportPurchaseStatus, OrdersDisplayTaxInclusive, PODisplayTaxInclusive, OrderDescriptionPrefix, SalesOrderFreightSurchargeCode, OrderLineTextProductUID, TaxcodeTaxFreeUID, DepositGLAccount, PaymentGLAccountDespositType)
    VALUES (5, 'http://127.0.0.1:18500/AccountRight', '6d2e1b7a-4c3f-4e8b-9a21-5f0c8d9e1a01', 'Administrator', '', 'ar-developer-key', 'ar-developer-secret', 'SELF', 'http://127.0.0.1:18500', 'http://127.0.0.1:18500/signed-in', '', 'Y', 'O', 'O', 'Y', 'Y', 'Web order. ', 'FREIGHT', '11111111-0000-0000-0000-000000000005', '55555555-0000-0000-0000-000000000002', '99999999-0000-0000-0000-000000000001', 'Account');
INSERT INTO adaptor_data_mapping (AdaptorDataMapping_id, ConnectorAdaptor_id, DataMappingName, DataMappingLabel, DataMappingType, SourceTable, SourceURILocation) VALUES (501, 5, 'exportproduct', 'Products', 'EXPORT', '$.Items[*]', '/Inventory/Item?$filter=IsActive eq true and IsSold eq true&$top={recordsPerPage}&$skip={pageOffset}');
INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, SourceField, DestinationField, DestinationFieldLabel, IsUserDefined, IsActive) VALUES
    (501, 'UID', 'keyProductID', 'keyProductID', 'Y', 'Y'),
    (501, 'Number', 'productCode', 'productCode', 'Y', 'Y'),
    (501, 'Name', 'name', 'name', 'Y', 'Y'),
    (501, 'Description', 'description1', 'description1', 'Y', 'Y'),
    (501, 'SellingDetails.TaxCode.UID', 'keyTaxcodeID', 'keyTaxcodeID', 'Y', 'Y');
INSERT INTO adaptor_data_mapping (AdaptorDataMapping_id, ConnectorAdaptor_id, DataMappingName, DataMappingLabel, DataMappingType, SourceTable, SourceURILocation) VALUES (502, 5, 'exporttaxcode', 'Taxcodes', 'EXPORT', '$.Items[*]', '/GeneralLedger/TaxCode?$top={recordsPerPage}&$skip={pageOffset}');
INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, SourceField, DestinationField, DestinationFieldLabel, IsUserDefined, IsActive) VALUES
    (502, 'UID', 'keyTaxcodeID', 'keyTaxcodeID', 'Y', 'Y'),
    (502, 'Code', 'taxcode', 'taxcode', 'Y', 'Y'),
    (502, 'Description', 'description', 'description', 'Y', 'Y'),
    (502, 'Rate', 'taxcodePercentageRate', 'taxcodePercentageRate', 'Y', 'Y');
INSERT INTO adaptor_data_mapping (AdaptorDataMapping_id, ConnectorAdaptor_id, DataMappingName, DataMappingLabel, DataMappingType, SourceTable, SourceURILocation) VALUES (503, 5, 'exportcategoryproduct', 'Product Categories', 'EXPORT', '$.Items[*]', '/Inventory/Item?$filter=IsActive eq true and IsSold eq true&$top={recordsPerPage}&$skip={pageOffset}');
INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, SourceField, DestinationField, DestinationFieldLabel, IsUserDefined, IsActive) VALUES
    (503, 'UID', 'keyProductID', 'keyProductID', 'Y', 'Y'),
    (503, 'CustomField1.Value', 'categoryPath', 'categoryPath', 'Y', 'Y');
INSERT INTO adaptor_data_mapping (AdaptorDataMapping_id, ConnectorAdaptor_id, DataMappingName, DataMappingLabel, DataMappingType, SourceTable, SourceURILocation) VALUES (504, 5, 'exportproductstockquantity', 'Product Stock Quantities', 'EXPORT', '$.Items[*]', '/Inventory/Item?$filter=IsInventoried eq true{whereClause}&$top={recordsPerPage}&$skip={pageOffset}');
INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, SourceField, DestinationField, DestinationFieldLabel, IsUserDefined, IsActive) VALUES
    (504, 'UID', 'keyProductID', 'keyProductID', 'Y', 'Y'),
    (504, 'QuantityAvailable', 'qtyAvailable', 'qtyAvailable', 'Y', 'Y');
INSERT INTO adaptor_data_mapping (AdaptorDataMapping_id, ConnectorAdaptor_id, DataMappingName, DataMappingLabel, DataMappingType, SourceTable, SourceURILocation) VALUES (505, 5, 'exportproductpricelevelpricing', 'Product Price Level Pricing', 'EXPORT', '$.Items[*]', '/Inventory/Item?$filter=IsActive eq true and IsSold eq true&$top={recordsPerPage}&$skip={pageOffset}');
INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, SourceField, DestinationField, DestinationFieldLabel, IsUserDefined, IsActive) VALUES
    (505, 'UID', 'keyProductID', 'keyProductID', 'Y', 'Y'),
    (505, '==JSON-FUNC-EVAL==BASE', 'keyPriceLevelID', 'keyPriceLevelID', 'Y', 'Y'),
    (505, 'SellingDetails.BaseSellingPrice', 'price', 'price', 'Y', 'Y');
INSERT INTO adaptor_data_mapping (AdaptorDataMapping_id, ConnectorAdaptor_id, DataMappingName, DataMappingLabel, DataMappingType, SourceTable, SourceURILocation) VALUES (506, 5, 'exportsalesrep', 'Sales Representatives', 'EXPORT', '$.Items[*]', '/Contact/Employee?$filter=IsActive eq true&$top={recordsPerPage}&$skip={pageOffset}');
INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, SourceField, DestinationField, DestinationFieldLabel, IsUserDefined, IsActive) VALUES
    (506, 'UID', 'keySalesRepID', 'keySalesRepID', 'Y', 'Y'),
    (506, 'DisplayID', 'salesRepCode', 'salesRepCode', 'Y', 'Y'),
    (506, '==JSON-FUNC-EVAL==<<FirstName>> <<LastName>>', 'name', 'name', 'Y', 'Y');
INSERT INTO adaptor_data_mapping (AdaptorDataMapping_id, ConnectorAdaptor_id, DataMappingName, DataMappingLabel, DataMappingType, SourceTable, SourceURILocation) VALUES (507, 5, 'exportcustomeraccount', 'Customer Accounts', 'EXPORT', '$.Items[*]', '/Contact/Customer?$filter=IsActive eq true&$top={recordsPerPage}&$skip={pageOffset}');
INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, SourceField, DestinationField, DestinationFieldLabel, IsUserDefined, IsActive) VALUES
    (507, 'UID', 'keyCustomerAccountID', 'keyCustomerAccountID', 'Y', 'Y'),
    (507, 'DisplayID', 'customerAccountCode', 'customerAccountCode', 'Y', 'Y'),
    (507, 'CompanyName', 'accountName', 'accountName', 'Y', 'Y'),
    (507, 'CompanyName', 'orgName', 'orgName', 'Y', 'Y'),
    (507, 'Addresses[0].Email', 'email', 'email', 'Y', 'Y'),
    (507, 'Addresses[0].Phone1', 'phone', 'phone', 'Y', 'Y'),
    (507, 'SellingDetails.Credit.Limit', 'limit', 'limit', 'Y', 'Y'),
    (507, 'CurrentBalance', 'balance', 'balance', 'Y', 'Y'),
    (507, 'SellingDetails.SalesPerson.UID', 'keySalesRepID', 'keySalesRepID', 'Y', 'Y');
INSERT INTO adaptor_data_mapping (AdaptorDataMapping_id, ConnectorAdaptor_id, DataMappingName, DataMappingLabel, DataMappingType, SourceTable, SourceURILocation) VALUES (508, 5, 'exportcustomeraccountaddress', 'Customer Account Addresses', 'EXPORT', '$.Items[*]', '/Contact/Customer?$filter=IsActive eq true&$top={recordsPerPage}&$skip={pageOffset}');
INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, SourceField, DestinationField, DestinationFieldLabel, IsUserDefined, IsActive) VALUES
    (508, 'UID', 'keyCustomerAccountID', 'keyCustomerAccountID', 'Y', 'Y'),
    (508, '==JSON-FUNC-EVAL==<<UID>>-<<Addresses[0].Location>>', 'keyAddressID', 'keyAddressID', 'Y', 'Y'),
    (508, 'Addresses[0].ContactName', 'contact', 'contact', 'Y', 'Y'),
    (508, 'Addresses[0].Street', 'address1', 'address1', 'Y', 'Y'),
    (508, 'Addresses[0].City', 'address2', 'address2', 'Y', 'Y'),
    (508, 'Addresses[0].State', 'region', 'region', 'Y', 'Y'),
    (508, 'Addresses[0].PostCode', 'postcode', 'postcode', 'Y', 'Y'),
    (508, 'Addresses[0].Country', 'country', 'country', 'Y', 'Y');
INSERT INTO adaptor_data_mapping (AdaptorDataMapping_id, ConnectorAdaptor_id, DataMappingName, DataMappingLabel, DataMappingType, SourceTable, SourceURILocation) VALUES (509, 5, 'exportcustomeraccountstatus', 'Customer Account Status', 'EXPORT', '$.Items[*]', '/Contact/Customer?$filter=UID eq guid''{keyCustomerAccountID}''');
INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, SourceField, DestinationField, DestinationFieldLabel, IsUserDefined, IsActive) VALUES
    (509, 'UID', 'keyCustomerAccountID', 'keyCustomerAccountID', 'Y', 'Y'),
    (509, 'DisplayID', 'customerAccountCode', 'customerAccountCode', 'Y', 'Y'),
    (509, '==JSON-FUNC-EVAL==<<if(SellingDetails.Credit.OnHold, ''Y'', ''N'')>>', 'isOnHold', 'isOnHold', 'Y', 'Y'),
    (509, 'SellingDetails.Credit.Limit', 'limit', 'limit', 'Y', 'Y'),
    (509, 'CurrentBalance', 'balance', 'balance', 'Y', 'Y');
INSERT INTO adaptor_data_mapping (AdaptorDataMapping_id, ConnectorAdaptor_id, DataMappingName, DataMappingLabel, DataMappingType, SourceTable, SourceURILocation) VALUES (510, 5, 'exportcustomeraccountrecordinvoice', 'Customer Account Enquiry Invoices', 'EXPORT', '$.Items[*]', '/Sale/Invoice?$filter=Customer/UID eq guid''{keyCustomerAccountID}''{whereClause}{orderByClause}{limitClause}');
INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, SourceField, DestinationField, DestinationFieldLabel, IsUserDefined, IsActive) VALUES
    (510, 'UID', 'keyInvoiceID', 'keyInvoiceID', 'Y', 'Y'),
    (510, 'Customer.UID', 'keyCustomerAccountID', 'keyCustomerAccountID', 'Y', 'Y'),
    (510, 'Number', 'invoiceID', 'invoiceID', 'Y', 'Y'),
    (510, 'Number', 'invoiceNumber', 'invoiceNumber', 'Y', 'Y'),
    (510, 'Customer.DisplayID', 'customerAccountCode', 'customerAccountCode', 'Y', 'Y'),
    (510, 'Date', 'invoiceDate', 'invoiceDate', 'Y', 'Y'),
    (510, 'CustomerPurchaseOrderNumber', 'customerReference', 'customerReference', 'Y', 'Y'),
    (510, 'TotalAmount', 'totalIncTax', 'totalIncTax', 'Y', 'Y'),
    (510, 'TotalTax', 'totalTax', 'totalTax', 'Y', 'Y'),
    (510, 'BalanceDueAmount', 'balance', 'balance', 'Y', 'Y'),
    (510, 'Date', 'record_where_invoice_date_field', 'record_where_invoice_date_field', 'Y', 'N');
INSERT INTO adaptor_data_mapping (AdaptorDataMapping_id, ConnectorAdaptor_id, DataMappingName, DataMappingLabel, DataMappingType, SourceTable, SourceURILocation) VALUES (511, 5, 'exportcustomeraccountrecordinvoiceline', 'Customer Account Enquiry Invoice Lines', 'EXPORT', '$.Lines[*]', '/Sale/Invoice/Item/{keyRecordID}');
INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, SourceField, DestinationField, DestinationFieldLabel, IsUserDefined, IsActive) VALUES
    (511, 'RowID', 'keyInvoiceLineID', 'keyInvoiceLineID', 'Y', 'Y'),
    (511, 'Item.UID', 'lineItemID', 'lineItemID', 'Y', 'Y'),
    (511, 'Item.Number', 'lineItemCode', 'lineItemCode', 'Y', 'Y'),
    (511, 'Description', 'description', 'description', 'Y', 'Y'),
    (511, 'ShipQuantity', 'quantityOrdered', 'quantityOrdered', 'Y', 'Y'),
    (511, 'UnitPrice', 'priceIncTax', 'priceIncTax', 'Y', 'Y'),
    (511, 'Total', 'totalPriceIncTax', 'totalPriceIncTax', 'Y', 'Y'),
    (511, 'TaxCode.Code', 'taxCode', 'taxCode', 'Y', 'Y');
INSERT INTO adaptor_data_mapping (AdaptorDataMapping_id, ConnectorAdaptor_id, DataMappingName, DataMappingLabel, DataMappingType, SourceTable, SourceURILocation) VALUES (512, 5, 'exportcustomeraccountrecordordersale', 'Customer Account Enquiry Sales Orders', 'EXPORT', '$.Items[*]', '/Sale/Order?$filter=Customer/UID eq guid''{keyCustomerAccountID}''{whereClause}{orderByClause}{limitClause}');
INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, SourceField, DestinationField, DestinationFieldLabel, IsUserDefined, IsActive) VALUES
    (512, 'UID', 'keyOrderSaleID', 'keyOrderSaleID', 'Y', 'Y'),
    (512, 'Customer.UID', 'keyCustomerAccountID', 'keyCustomerAccountID', 'Y', 'Y'),
    (512, 'Number', 'orderID', 'orderID', 'Y', 'Y'),
    (512, 'Number', 'orderNumber', 'orderNumber', 'Y', 'Y'),
    (512, 'Customer.DisplayID', 'customerAccountCode', 'customerAccountCode', 'Y', 'Y'),
    (512, 'Date', 'orderDate', 'orderDate', 'Y', 'Y'),
    (512, 'CustomerPurchaseOrderNumber', 'customerReference', 'customerReference', 'Y', 'Y'),
    (512, 'TotalAmount', 'totalIncTax', 'totalIncTax', 'Y', 'Y'),
    (512, 'TotalTax', 'totalTax', 'totalTax', 'Y', 'Y'),
    (512, 'BalanceDueAmount', 'balance', 'balance', 'Y', 'Y'),
    (512, 'Date', 'record_where_order_date_field', 'record_where_order_date_field', 'Y', 'N');
INSERT INTO adaptor_data_mapping (AdaptorDataMapping_id, ConnectorAdaptor_id, DataMappingName, DataMappingLabel, DataMappingType, SourceTable, SourceURILocation) VALUES (513, 5, 'exportcustomeraccountrecordordersaleline', 'Customer Account Enquiry Sales Order Lines', 'EXPORT', '$.Lines[*]', '/Sale/Order/Item/{keyRecordID}');
INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, SourceField, DestinationField, DestinationFieldLabel, IsUserDefined, IsActive) VALUES
    (513, 'RowID', 'keyOrderSaleLineID', 'keyOrderSaleLineID', 'Y', 'Y'),
    (513, 'Item.UID', 'lineItemID', 'lineItemID', 'Y', 'Y'),
    (513, 'Item.Number', 'lineItemCode', 'lineItemCode', 'Y', 'Y'),
    (513, 'Description', 'description', 'description', 'Y', 'Y'),
    (513, 'ShipQuantity', 'quantityOrdered', 'quantityOrdered', 'Y', 'Y'),
    (513, 'UnitPrice', 'priceIncTax', 'priceIncTax', 'Y', 'Y'),
    (513, 'Total', 'totalPriceIncTax', 'totalPriceIncTax', 'Y', 'Y'),
    (513, 'TaxCode.Code', 'taxCode', 'taxCode', 'Y', 'Y');
INSERT INTO adaptor_data_mapping (AdaptorDataMapping_id, ConnectorAdaptor_id, DataMappingName, DataMappingLabel, DataMappingType, SourceTable, SourceURILocation) VALUES (514, 5, 'exportsupplieraccountrecordorderpurchase', 'Supplier Account Enquiry Purchase Orders', 'EXPORT', '$.Items[*]', '/Purchase/Order?$filter=Supplier/UID eq guid''{keySupplierAccountID}''{whereClause}{orderByClause}{limitClause}');
INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, SourceField, DestinationField, DestinationFieldLabel, IsUserDefined, IsActive) VALUES
    (514, 'UID', 'keyOrderPurchaseID', 'keyOrderPurchaseID', 'Y', 'Y'),
    (514, 'Supplier.UID', 'keySupplierAccountID', 'keySupplierAccountID', 'Y', 'Y'),
    (514, 'Number', 'orderID', 'orderID', 'Y', 'Y'),
    (514, 'Number', 'orderNumber', 'orderNumber', 'Y', 'Y'),
    (514, 'Supplier.DisplayID', 'supplierAccountCode', 'supplierAccountCode', 'Y', 'Y'),
    (514, 'Date', 'orderDate', 'orderDate', 'Y', 'Y'),
    (514, 'TotalAmount', 'totalIncTax', 'totalIncTax', 'Y', 'Y'),
    (514, 'TotalTax', 'totalTax', 'totalTax', 'Y', 'Y'),
    (514, 'BalanceDueAmount', 'balance', 'balance', 'Y', 'Y'),
    (514, 'Date', 'record_where_order_date_field', 'record_where_order_date_field', 'Y', 'N');
INSERT INTO adaptor_data_mapping (AdaptorDataMapping_id, ConnectorAdaptor_id, DataMappingName, DataMappingLabel, DataMappingType, SourceTable, SourceURILocation) VALUES (515, 5, 'exportsupplieraccountrecordorderpurchaseline', 'Supplier Account Enquiry Purchase Order Lines', 'EXPORT', '$.Lines[*]', '/Purchase/Order/Item/{keyRecordID}');
INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, SourceField, DestinationField, DestinationFieldLabel, IsUserDefined, IsActive) VALUES
    (515, 'RowID', 'keyOrderPurchaseLineID', 'keyOrderPurchaseLineID', 'Y', 'Y'),
    (515, 'Item.UID', 'lineItemID', 'lineItemID', 'Y', 'Y'),
    (515, 'Item.Number', 'lineItemCode', 'lineItemCode', 'Y', 'Y'),
    (515, 'Description', 'description', 'description', 'Y', 'Y'),
    (515, 'BillQuantity', 'quantityOrdered', 'quantityOrdered', 'Y', 'Y'),
    (515, 'UnitPrice', 'priceIncTax', 'priceIncTax', 'Y', 'Y'),
    (515, 'Total', 'totalPriceIncTax', 'totalPriceIncTax', 'Y', 'Y'),
    (515, 'TaxCode.Code', 'taxCode', 'taxCode', 'Y', 'Y');
-- the data kinds the adaptor serves itself (routing method NO ROUTING)
INSERT INTO data_mapping (DataMappingName, DataMappingLabel) SELECT 'inventory', 'inventory' WHERE NOT EXISTS (SELECT 1 FROM data_mapping WHERE DataMappingName = 'inventory');
INSERT INTO data_mapping (DataMappingName, DataMappingLabel) SELECT 'taxcode', 'taxcode' WHERE NOT EXISTS (SELECT 1 FROM data_mapping WHERE DataMappingName = 'taxcode');
INSERT INTO data_mapping (DataMappingName, DataMappingLabel) SELECT 'category', 'category' WHERE NOT EXISTS (SELECT 1 FROM data_mapping WHERE DataMappingName = 'category');
INSERT INTO data_mapping (DataMappingName, DataMappingLabel) SELECT 'productstock', 'productstock' WHERE NOT EXISTS (SELECT 1 FROM data_mapping WHERE DataMappingName = 'productstock');
INSERT INTO data_mapping (DataMappingName, DataMappingLabel) SELECT 'productpricing', 'productpricing' WHERE NOT EXISTS (SELECT 1 FROM data_mapping WHERE DataMappingName = 'productpricing');
INSERT INTO data_mapping (DataMappingName, DataMappingLabel) SELECT 'salesrep', 'salesrep' WHERE NOT EXISTS (SELECT 1 FROM data_mapping WHERE DataMappingName = 'salesrep');
INSERT INTO data_mapping (DataMappingName, DataMappingLabel) SELECT 'useraccount', 'useraccount' WHERE NOT EXISTS (SELECT 1 FROM data_mapping WHERE DataMappingName = 'useraccount');
INSERT INTO data_mapping (DataMappingName, DataMappingLabel) SELECT 'accountaddress', 'accountaddress' WHERE NOT EXISTS (SELECT 1 FROM data_mapping WHERE DataMappingName = 'accountaddress');
INSERT INTO data_mapping (DataMappingName, DataMappingLabel) SELECT 'exportcustomeraccountstatus', 'exportcustomeraccountstatus' WHERE NOT EXISTS (SELECT 1 FROM data_mapping WHERE DataMappingName = 'exportcustomeraccountstatus');
INSERT INTO data_mapping (DataMappingName, DataMappingLabel) SELECT 'exportadaptorstatus', 'exportadaptorstatus' WHERE NOT EXISTS (SELECT 1 FROM data_mapping WHERE DataMappingName = 'exportadaptorstatus');
INSERT INTO data_mapping (DataMappingName, DataMappingLabel) SELECT 'importordersale', 'importordersale' WHERE NOT EXISTS (SELECT 1 FROM data_mapping WHERE DataMappingName = 'importordersale');
INSERT INTO data_mapping (DataMappingName, DataMappingLabel) SELECT 'importorderpurchase', 'importorderpurchase' WHERE NOT EXISTS (SELECT 1 FROM data_mapping WHERE DataMappingName = 'importorderpurchase');
INSERT INTO data_mapping (DataMappingName, DataMappingLabel) SELECT 'importcustomeraccountpayment', 'importcustomeraccountpayment' WHERE NOT EXISTS (SELECT 1 FROM data_mapping WHERE DataMappingName = 'importcustomeraccountpayment');
INSERT INTO data_mapping (DataMappingName, DataMappingLabel) SELECT 'customeraccountrecordinvoice', 'customeraccountrecordinvoice' WHERE NOT EXISTS (SELECT 1 FROM data_mapping WHERE DataMappingName = 'customeraccountrecordinvoice');
INSERT INTO data_mapping (DataMappingName, DataMappingLabel) SELECT 'customeraccountrecordordersale', 'customeraccountrecordordersale' WHERE NOT EXISTS (SELECT 1 FROM data_mapping WHERE DataMappingName = 'customeraccountrecordordersale');
INSERT INTO data_mapping (DataMappingName, DataMappingLabel) SELECT 'customeraccountrecordinvoiceline', 'customeraccountrecordinvoiceline' WHERE NOT EXISTS (SELECT 1 FROM data_mapping WHERE DataMappingName = 'customeraccountrecordinvoiceline');
INSERT INTO data_mapping (DataMappingName, DataMappingLabel) SELECT 'customeraccountrecordordersaleline', 'customeraccountrecordordersaleline' WHERE NOT EXISTS (SELECT 1 FROM data_mapping WHERE DataMappingName = 'customeraccountrecordordersaleline');
INSERT INTO data_mapping (DataMappingName, DataMappingLabel) SELECT 'exportsupplieraccountrecordorderpurchase', 'exportsupplieraccountrecordorderpurchase' WHERE NOT EXISTS (SELECT 1 FROM data_mapping WHERE DataMappingName = 'exportsupplieraccountrecordorderpurchase');
INSERT INTO data_mapping (DataMappingName, DataMappingLabel) SELECT 'exportsupplieraccountrecordorderpurchaseline', 'exportsupplieraccountrecordorderpurchaseline' WHERE NOT EXISTS (SELECT 1 FROM data_mapping WHERE DataMappingName = 'exportsupplieraccountrecordorderpurchaseline');
INSERT INTO adaptor_route_data_mapping (ConnectorAdaptor_id, DataMapping_id, RoutingMethod) SELECT 5, DataMapping_id, 'NO ROUTING' FROM data_mapping WHERE DataMappingName IN ('inventory', 'taxcode', 'category', 'productstock', 'productpricing', 'salesrep', 'useraccount', 'accountaddress', 'exportcustomeraccountstatus', 'exportadaptorstatus', 'importordersale', 'importorderpurchase', 'importcustomeraccountpayment', 'customeraccountrecordinvoice', 'customeraccountrecordordersale', 'customeraccountrecordinvoiceline', 'customeraccountrecordordersaleline', 'exportsupplieraccountrecordorderpurchase', 'exportsupplieraccountrecordorderpurchaseline');
