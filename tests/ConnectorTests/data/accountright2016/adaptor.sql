-- MYOB AccountRight 2016 adaptor (connector type 9) for a run from the start: its properties (the
-- AccountRight API stand-in stubs/AccountRightAPI on 127.0.0.1:18500, company file 6d2e1b7a-4c3f-4e8b-9a21-5f0c8d9e1a01) and its data
-- mappings (paths of the AccountRight API, JSON paths of its answers), for the connector_adaptor row whose
-- ConnectorAdaptor_id replaces {adaptorID}.
INSERT INTO adaptor_properties_MYOBAccountRight2016 (ConnectorAdaptor_id, AccountRightAPIURI, AccountRightCompanyFileGUID, AccountRightUserName, AccountRightUserPassword, MYOBDeveloperKey, MYOBDeveloperPass, AccountRightEnvironment, CloudAuthenticationURI, CloudAppRedirectURL, CloudOAuthRefreshToken, OrdersImportAutomatically, SalesOrderImportSaleStatus, POImportPurchaseStatus, OrdersDisplayTaxInclusive, PODisplayTaxInclusive, OrderDescriptionPrefix, SalesOrderFreightSurchargeCode, OrderLineTextProductUID, TaxcodeTaxFreeUID, DepositGLAccount, PaymentGLAccountDespositType)
    VALUES ({adaptorID}, 'http://127.0.0.1:18500/AccountRight', '6d2e1b7a-4c3f-4e8b-9a21-5f0c8d9e1a01', 'Administrator', '', 'ar-developer-key', 'ar-developer-secret', 'SELF', 'http://127.0.0.1:18500', 'http://127.0.0.1:18500/signed-in', '', 'Y', 'O', 'O', 'Y', 'Y', 'Web order. ', 'FREIGHT', '11111111-0000-0000-0000-000000000005', '55555555-0000-0000-0000-000000000002', '99999999-0000-0000-0000-000000000001', 'Account');
INSERT INTO adaptor_data_mapping (ConnectorAdaptor_id, DataMappingName, DataMappingLabel, DataMappingType, SourceTable, SourceURILocation) VALUES ({adaptorID}, 'exportproduct', 'Products', 'EXPORT', '$.Items[*]', '/Inventory/Item?$filter=IsActive eq true and IsSold eq true&$top={recordsPerPage}&$skip={pageOffset}');
INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, SourceField, DestinationField, DestinationFieldLabel, IsUserDefined, IsActive) VALUES
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'UID', 'keyProductID', 'keyProductID', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Number', 'productCode', 'productCode', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Name', 'name', 'name', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Description', 'description1', 'description1', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'SellingDetails.TaxCode.UID', 'keyTaxcodeID', 'keyTaxcodeID', 'Y', 'Y');
INSERT INTO adaptor_data_mapping (ConnectorAdaptor_id, DataMappingName, DataMappingLabel, DataMappingType, SourceTable, SourceURILocation) VALUES ({adaptorID}, 'exporttaxcode', 'Taxcodes', 'EXPORT', '$.Items[*]', '/GeneralLedger/TaxCode?$top={recordsPerPage}&$skip={pageOffset}');
INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, SourceField, DestinationField, DestinationFieldLabel, IsUserDefined, IsActive) VALUES
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'UID', 'keyTaxcodeID', 'keyTaxcodeID', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Code', 'taxcode', 'taxcode', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Description', 'description', 'description', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Rate', 'taxcodePercentageRate', 'taxcodePercentageRate', 'Y', 'Y');
INSERT INTO adaptor_data_mapping (ConnectorAdaptor_id, DataMappingName, DataMappingLabel, DataMappingType, SourceTable, SourceURILocation) VALUES ({adaptorID}, 'exportcategoryproduct', 'Product Categories', 'EXPORT', '$.Items[*]', '/Inventory/Item?$filter=IsActive eq true and IsSold eq true&$top={recordsPerPage}&$skip={pageOffset}');
INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, SourceField, DestinationField, DestinationFieldLabel, IsUserDefined, IsActive) VALUES
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'UID', 'keyProductID', 'keyProductID', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'CustomField1.Value', 'categoryPath', 'categoryPath', 'Y', 'Y');
INSERT INTO adaptor_data_mapping (ConnectorAdaptor_id, DataMappingName, DataMappingLabel, DataMappingType, SourceTable, SourceURILocation) VALUES ({adaptorID}, 'exportproductstockquantity', 'Product Stock Quantities', 'EXPORT', '$.Items[*]', '/Inventory/Item?$filter=IsInventoried eq true{whereClause}&$top={recordsPerPage}&$skip={pageOffset}');
INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, SourceField, DestinationField, DestinationFieldLabel, IsUserDefined, IsActive) VALUES
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'UID', 'keyProductID', 'keyProductID', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'QuantityAvailable', 'qtyAvailable', 'qtyAvailable', 'Y', 'Y');
INSERT INTO adaptor_data_mapping (ConnectorAdaptor_id, DataMappingName, DataMappingLabel, DataMappingType, SourceTable, SourceURILocation) VALUES ({adaptorID}, 'exportproductpricelevelpricing', 'Product Price Level Pricing', 'EXPORT', '$.Items[*]', '/Inventory/Item?$filter=IsActive eq true and IsSold eq true&$top={recordsPerPage}&$skip={pageOffset}');
INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, SourceField, DestinationField, DestinationFieldLabel, IsUserDefined, IsActive) VALUES
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'UID', 'keyProductID', 'keyProductID', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), '==JSON-FUNC-EVAL==BASE', 'keyPriceLevelID', 'keyPriceLevelID', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'SellingDetails.BaseSellingPrice', 'price', 'price', 'Y', 'Y');
INSERT INTO adaptor_data_mapping (ConnectorAdaptor_id, DataMappingName, DataMappingLabel, DataMappingType, SourceTable, SourceURILocation) VALUES ({adaptorID}, 'exportsalesrep', 'Sales Representatives', 'EXPORT', '$.Items[*]', '/Contact/Employee?$filter=IsActive eq true&$top={recordsPerPage}&$skip={pageOffset}');
INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, SourceField, DestinationField, DestinationFieldLabel, IsUserDefined, IsActive) VALUES
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'UID', 'keySalesRepID', 'keySalesRepID', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'DisplayID', 'salesRepCode', 'salesRepCode', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), '==JSON-FUNC-EVAL==<<FirstName>> <<LastName>>', 'name', 'name', 'Y', 'Y');
INSERT INTO adaptor_data_mapping (ConnectorAdaptor_id, DataMappingName, DataMappingLabel, DataMappingType, SourceTable, SourceURILocation) VALUES ({adaptorID}, 'exportcustomeraccount', 'Customer Accounts', 'EXPORT', '$.Items[*]', '/Contact/Customer?$filter=IsActive eq true&$top={recordsPerPage}&$skip={pageOffset}');
INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, SourceField, DestinationField, DestinationFieldLabel, IsUserDefined, IsActive) VALUES
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'UID', 'keyCustomerAccountID', 'keyCustomerAccountID', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'DisplayID', 'customerAccountCode', 'customerAccountCode', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'CompanyName', 'accountName', 'accountName', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'CompanyName', 'orgName', 'orgName', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Addresses[0].Email', 'email', 'email', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Addresses[0].Phone1', 'phone', 'phone', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'SellingDetails.Credit.Limit', 'limit', 'limit', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'CurrentBalance', 'balance', 'balance', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'SellingDetails.SalesPerson.UID', 'keySalesRepID', 'keySalesRepID', 'Y', 'Y');
INSERT INTO adaptor_data_mapping (ConnectorAdaptor_id, DataMappingName, DataMappingLabel, DataMappingType, SourceTable, SourceURILocation) VALUES ({adaptorID}, 'exportcustomeraccountaddress', 'Customer Account Addresses', 'EXPORT', '$.Items[*]', '/Contact/Customer?$filter=IsActive eq true&$top={recordsPerPage}&$skip={pageOffset}');
INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, SourceField, DestinationField, DestinationFieldLabel, IsUserDefined, IsActive) VALUES
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'UID', 'keyCustomerAccountID', 'keyCustomerAccountID', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), '==JSON-FUNC-EVAL==<<UID>>-<<Addresses[0].Location>>', 'keyAddressID', 'keyAddressID', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Addresses[0].ContactName', 'contact', 'contact', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Addresses[0].Street', 'address1', 'address1', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Addresses[0].City', 'address2', 'address2', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Addresses[0].State', 'region', 'region', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Addresses[0].PostCode', 'postcode', 'postcode', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Addresses[0].Country', 'country', 'country', 'Y', 'Y');
INSERT INTO adaptor_data_mapping (ConnectorAdaptor_id, DataMappingName, DataMappingLabel, DataMappingType, SourceTable, SourceURILocation) VALUES ({adaptorID}, 'exportcustomeraccountstatus', 'Customer Account Status', 'EXPORT', '$.Items[*]', '/Contact/Customer?$filter=UID eq guid''{keyCustomerAccountID}''');
INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, SourceField, DestinationField, DestinationFieldLabel, IsUserDefined, IsActive) VALUES
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'UID', 'keyCustomerAccountID', 'keyCustomerAccountID', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'DisplayID', 'customerAccountCode', 'customerAccountCode', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), '==JSON-FUNC-EVAL==<<if(SellingDetails.Credit.OnHold, ''Y'', ''N'')>>', 'isOnHold', 'isOnHold', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'SellingDetails.Credit.Limit', 'limit', 'limit', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'CurrentBalance', 'balance', 'balance', 'Y', 'Y');
INSERT INTO adaptor_data_mapping (ConnectorAdaptor_id, DataMappingName, DataMappingLabel, DataMappingType, SourceTable, SourceURILocation) VALUES ({adaptorID}, 'exportcustomeraccountrecordinvoice', 'Customer Account Enquiry Invoices', 'EXPORT', '$.Items[*]', '/Sale/Invoice?$filter=Customer/UID eq guid''{keyCustomerAccountID}''{whereClause}{orderByClause}{limitClause}');
INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, SourceField, DestinationField, DestinationFieldLabel, IsUserDefined, IsActive) VALUES
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'UID', 'keyInvoiceID', 'keyInvoiceID', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Customer.UID', 'keyCustomerAccountID', 'keyCustomerAccountID', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Number', 'invoiceID', 'invoiceID', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Number', 'invoiceNumber', 'invoiceNumber', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Customer.DisplayID', 'customerAccountCode', 'customerAccountCode', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Date', 'invoiceDate', 'invoiceDate', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'CustomerPurchaseOrderNumber', 'customerReference', 'customerReference', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'TotalAmount', 'totalIncTax', 'totalIncTax', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'TotalTax', 'totalTax', 'totalTax', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'BalanceDueAmount', 'balance', 'balance', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Date', 'record_where_invoice_date_field', 'record_where_invoice_date_field', 'Y', 'N');
INSERT INTO adaptor_data_mapping (ConnectorAdaptor_id, DataMappingName, DataMappingLabel, DataMappingType, SourceTable, SourceURILocation) VALUES ({adaptorID}, 'exportcustomeraccountrecordinvoiceline', 'Customer Account Enquiry Invoice Lines', 'EXPORT', '$.Lines[*]', '/Sale/Invoice/Item/{keyRecordID}');
INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, SourceField, DestinationField, DestinationFieldLabel, IsUserDefined, IsActive) VALUES
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'RowID', 'keyInvoiceLineID', 'keyInvoiceLineID', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Item.UID', 'lineItemID', 'lineItemID', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Item.Number', 'lineItemCode', 'lineItemCode', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Description', 'description', 'description', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'ShipQuantity', 'quantityOrdered', 'quantityOrdered', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'UnitPrice', 'priceIncTax', 'priceIncTax', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Total', 'totalPriceIncTax', 'totalPriceIncTax', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'TaxCode.Code', 'taxCode', 'taxCode', 'Y', 'Y');
INSERT INTO adaptor_data_mapping (ConnectorAdaptor_id, DataMappingName, DataMappingLabel, DataMappingType, SourceTable, SourceURILocation) VALUES ({adaptorID}, 'exportcustomeraccountrecordordersale', 'Customer Account Enquiry Sales Orders', 'EXPORT', '$.Items[*]', '/Sale/Order?$filter=Customer/UID eq guid''{keyCustomerAccountID}''{whereClause}{orderByClause}{limitClause}');
INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, SourceField, DestinationField, DestinationFieldLabel, IsUserDefined, IsActive) VALUES
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'UID', 'keyOrderSaleID', 'keyOrderSaleID', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Customer.UID', 'keyCustomerAccountID', 'keyCustomerAccountID', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Number', 'orderID', 'orderID', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Number', 'orderNumber', 'orderNumber', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Customer.DisplayID', 'customerAccountCode', 'customerAccountCode', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Date', 'orderDate', 'orderDate', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'CustomerPurchaseOrderNumber', 'customerReference', 'customerReference', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'TotalAmount', 'totalIncTax', 'totalIncTax', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'TotalTax', 'totalTax', 'totalTax', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'BalanceDueAmount', 'balance', 'balance', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'ShipToAddress', 'deliveryAddress1', 'deliveryAddress1', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Date', 'record_where_order_date_field', 'record_where_order_date_field', 'Y', 'N');
INSERT INTO adaptor_data_mapping (ConnectorAdaptor_id, DataMappingName, DataMappingLabel, DataMappingType, SourceTable, SourceURILocation) VALUES ({adaptorID}, 'exportcustomeraccountrecordordersaleline', 'Customer Account Enquiry Sales Order Lines', 'EXPORT', '$.Lines[*]', '/Sale/Order/Item/{keyRecordID}');
INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, SourceField, DestinationField, DestinationFieldLabel, IsUserDefined, IsActive) VALUES
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'RowID', 'keyOrderSaleLineID', 'keyOrderSaleLineID', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Item.UID', 'lineItemID', 'lineItemID', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Item.Number', 'lineItemCode', 'lineItemCode', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Description', 'description', 'description', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'ShipQuantity', 'quantityOrdered', 'quantityOrdered', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'UnitPrice', 'priceIncTax', 'priceIncTax', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Total', 'totalPriceIncTax', 'totalPriceIncTax', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'TaxCode.Code', 'taxCode', 'taxCode', 'Y', 'Y');
INSERT INTO adaptor_data_mapping (ConnectorAdaptor_id, DataMappingName, DataMappingLabel, DataMappingType, SourceTable, SourceURILocation) VALUES ({adaptorID}, 'exportsupplieraccountrecordorderpurchase', 'Supplier Account Enquiry Purchase Orders', 'EXPORT', '$.Items[*]', '/Purchase/Order?$filter=Supplier/UID eq guid''{keySupplierAccountID}''{whereClause}{orderByClause}{limitClause}');
INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, SourceField, DestinationField, DestinationFieldLabel, IsUserDefined, IsActive) VALUES
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'UID', 'keyOrderPurchaseID', 'keyOrderPurchaseID', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Supplier.UID', 'keySupplierAccountID', 'keySupplierAccountID', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Number', 'orderID', 'orderID', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Number', 'orderNumber', 'orderNumber', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Supplier.DisplayID', 'supplierAccountCode', 'supplierAccountCode', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Date', 'orderDate', 'orderDate', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'TotalAmount', 'totalIncTax', 'totalIncTax', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'TotalTax', 'totalTax', 'totalTax', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'BalanceDueAmount', 'balance', 'balance', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Date', 'record_where_order_date_field', 'record_where_order_date_field', 'Y', 'N');
INSERT INTO adaptor_data_mapping (ConnectorAdaptor_id, DataMappingName, DataMappingLabel, DataMappingType, SourceTable, SourceURILocation) VALUES ({adaptorID}, 'exportsupplieraccountrecordorderpurchaseline', 'Supplier Account Enquiry Purchase Order Lines', 'EXPORT', '$.Lines[*]', '/Purchase/Order/Item/{keyRecordID}');
INSERT INTO adaptor_data_mapping_field (AdaptorDataMapping_id, SourceField, DestinationField, DestinationFieldLabel, IsUserDefined, IsActive) VALUES
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'RowID', 'keyOrderPurchaseLineID', 'keyOrderPurchaseLineID', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Item.UID', 'lineItemID', 'lineItemID', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Item.Number', 'lineItemCode', 'lineItemCode', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Description', 'description', 'description', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'BillQuantity', 'quantityOrdered', 'quantityOrdered', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'UnitPrice', 'priceIncTax', 'priceIncTax', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'Total', 'totalPriceIncTax', 'totalPriceIncTax', 'Y', 'Y'),
    ((SELECT MAX(AdaptorDataMapping_id) FROM adaptor_data_mapping), 'TaxCode.Code', 'taxCode', 'taxCode', 'Y', 'Y');
-- the data kinds the adaptor serves itself (routing method NO ROUTING)
INSERT INTO adaptor_route_data_mapping (ConnectorAdaptor_id, DataMapping_id, RoutingMethod) SELECT {adaptorID}, DataMapping_id, 'NO ROUTING' FROM data_mapping WHERE DataMappingName IN ('inventory', 'taxcode', 'category', 'productstock', 'productpricing', 'salesrep', 'useraccount', 'accountaddress', 'exportcustomeraccountstatus', 'exportadaptorstatus', 'importordersale', 'importorderpurchase', 'importcustomeraccountpayment', 'customeraccountrecordinvoice', 'customeraccountrecordordersale', 'customeraccountrecordinvoiceline', 'customeraccountrecordordersaleline', 'exportsupplieraccountrecordorderpurchase', 'exportsupplieraccountrecordorderpurchaseline');
