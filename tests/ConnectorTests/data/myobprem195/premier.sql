-- Records of the MYOB Premier stand-in database (stubs/odbc/myobprem195.sql) that the AdaptorMYOBPrem195 tests and
-- runs read.
INSERT INTO taxcodes (TaxCodeID, TaxCode, TaxCodeDescription, TaxPercentageRate) VALUES (1, 'GST', 'Goods and Services Tax', 10), (2, 'FRE', 'GST Free', 0);
INSERT INTO Terms (TermsID, TermsOfPaymentID, BalanceDueDays, BalanceDueDate) VALUES (1, 'GND', 30, '0'), (2, 'DOM', 0, '15'), (3, 'COD', 0, '0');

INSERT INTO Customers (CardRecordID, CardIdentification, Name, IsIndividual, CurrentBalance, CreditLimit, OnHold, TermsID, PriceLevelID)
VALUES (101, 'CUST001', 'Acme Pty Ltd', 'N', 1200, 1000, 'N', 1, 'PLA'),
       (102, 'CUST002', 'Jane Citizen', 'Y', 0, 0, 'Y', 2, 'BSP'),
       (103, 'BAD&CODE', 'Odd Code Co', 'N', 0, 0, 'N', 3, 'BSP');
INSERT INTO Suppliers (CardRecordID, CardIdentification, Name, IsIndividual) VALUES (201, 'SUP001', 'Parts Supplier', 'N');
INSERT INTO Employees (CardRecordID, Name) VALUES (301, 'Rita Rep');
INSERT INTO Address (AddressID, CardRecordID, Location, Street, City, State, Postcode, Country)
VALUES (1, 101, 1, '1 Main St', 'Sydney', 'NSW', '2000', 'Australia'),
       (2, 201, 1, '7 Factory Ln', 'Melbourne', 'VIC', '3000', 'Australia');
INSERT INTO ShippingMethods (ShippingMethodID, ShippingMethod) VALUES (1, 'Courier');
INSERT INTO Jobs (JobID, JobNumber, JobName) VALUES (1, 'J100', 'Install');

INSERT INTO Items (ItemID, ItemNumber, ItemName, CustomField1, SellUnitQuantity, QuantityOnHand, QuantityAvailable, SellOnOrder, PurchaseOnOrder, ReceivedOnOrder)
VALUES (1, 'P1', 'Widget', 'Hardware-Power Tools', 6, 100, 90, 5, 20, 0),
       (2, 'P2', 'Gadget', 'Hardware-Hand Tools', 1, 50, 50, 0, 0, 0),
       (3, 'KIT1', 'Widget Kit', 'Hardware', 1, 10, 10, 0, 0, 0);
INSERT INTO ItemPrices (ItemPriceID, ItemID, PriceLevel, QuantityBreak, SellingPrice)
VALUES (1, 1, 'BSP', 1, 12.5), (2, 1, 'PLA', 1, 11), (3, 2, 'BSP', 1, 20), (4, 2, 'PLA', 1, 0), (5, 1, 'BSP', 10, 10);
INSERT INTO BuiltItems (ItemID) VALUES (3);
INSERT INTO BuiltItemComponents (BuiltItemComponentID, ItemID, ComponentID, QuantityUsed) VALUES (1, 3, 1, 2), (2, 3, 2, 1);

-- an open item invoice, a service invoice, a credit and an order with its back order of customer 101
INSERT INTO Sales (SaleID, CardRecordID, InvoiceTypeID, InvoiceStatusID, InvoiceNumber, CustomerPONumber, InvoiceDate, Date, PromisedDate, ShipToAddress, ShipToAddressLine1, ShipToAddressLine2, ShipToAddressLine3, ShipToAddressLine4, TotalLines, TotalTax, TaxExclusiveFreight, TotalCredits, OutstandingBalance, Comment, TermsID, ShippingMethodID, SalespersonID, BackorderSaleID)
VALUES (1001, 101, 'I', 'O', 'INV1001', 'PO-77', '2024-03-01', '2024-03-01', '2024-03-05', 'Acme Dock 4 Botany', 'Acme', 'Dock 4', 'Botany NSW 2019', 'Australia', 100, 10, 5, 0, 115, 'Thanks', 1, 1, 301, NULL),
       (1002, 101, 'S', 'C', 'INV1002', 'PO-78', '2024-03-02', '2024-03-02', NULL, '', '', '', '', '', 50, 5, 0, 0, 0, 'Install job', 1, NULL, 301, NULL),
       (1003, 101, 'I', 'C', 'CR1003', 'RET-1', '2024-03-04', '2024-03-04', NULL, '', '', '', '', '', -20, -2, 0, 22, 0, 'Returned widgets', 1, NULL, 301, NULL),
       (1004, 101, 'I', 'OR', 'SO1004', 'PO-80', '2024-03-06', '2024-03-06', '2024-03-20', 'Acme Dock 4 Botany', 'Acme', 'Dock 4', 'Botany NSW 2019', 'Australia', 25, 2.5, 0, 0, 27.5, 'First part', 1, 1, 301, 1004),
       (1005, 101, 'I', 'OR', 'SO1005', 'PO-80', '2024-03-07', '2024-03-07', '2024-04-20', 'Acme Dock 4 Botany', 'Acme', 'Dock 4', 'Botany NSW 2019', 'Australia', 25, 2.5, 0, 0, 27.5, 'Back order', 1, 1, 301, 1004);
INSERT INTO ItemSaleLines (ItemSaleLineID, SaleID, ItemID, Description, Quantity, TaxExclusiveUnitPrice, TaxExclusiveTotal)
VALUES (1, 1001, 1, 'Widgets', 8, 12.5, 100), (2, 1003, 1, 'Widgets back', -1.6, 12.5, -20), (3, 1004, 1, 'Widgets', 2, 12.5, 25), (4, 1005, 1, 'Widgets', 2, 12.5, 25);
INSERT INTO ServiceSaleLines (ServiceSaleLineID, SaleID, JobID, Description, TaxExclusiveAmount) VALUES (1, 1002, 1, 'on site', 50);
INSERT INTO CustomerPayments (CustomerPaymentID, CardRecordID, CustomerPaymentNumber, TransactionDate, Memo, TotalCustomerPayment) VALUES (1, 101, 'PAY1', '2024-03-10', 'Part payment', 55);
INSERT INTO CustomerPaymentLines (CustomerPaymentLineID, CustomerPaymentID, SaleID) VALUES (1, 1, 1002);

-- an open purchase order of supplier 201 with an item line and a job line
INSERT INTO Purchases (PurchaseID, CardRecordID, PurchaseNumber, SupplierInvoiceNumber, PurchaseDate, PromisedDate, PurchaseStatusID, InvoiceDeliveryID, ShipToAddress, ShipToAddressLine1, ShipToAddressLine2, ShipToAddressLine3, ShipToAddressLine4, ShipToAddressLine5, ShipToAddressLine6, TotalLines, TotalTax, TaxExclusiveFreight, TotalDebits, Comment, TermsID, ShippingMethodID)
VALUES (5001, 201, 'PO5001', 'SINV9', '2024-04-01', '2030-06-01', 'OR', 'N', 'Main warehouse', 'Main warehouse', '2 Store Rd', 'Sydney NSW 2000', '', '', '', 250, 25, 0, 0, 'Urgent', 1, 1);
INSERT INTO PurchaseLines (PurchaseLineID, PurchaseID, LineNumber) VALUES (1, 5001, 1), (2, 5001, 2);
INSERT INTO ItemPurchaseLines (ItemPurchaseLineID, PurchaseLineID, PurchaseID, ItemID, Description, Quantity, TaxExclusiveUnitPrice, TaxExclusiveTotal) VALUES (1, 1, 5001, 1, 'Widgets', 20, 10, 200);
INSERT INTO ServicePurchaseLines (ServicePurchaseLineID, PurchaseLineID, JobID, Description, TaxExclusiveAmount) VALUES (1, 2, 1, 'labour', 50);
