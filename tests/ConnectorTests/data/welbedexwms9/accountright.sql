-- Rows of the AccountRight stand-in (stubs/odbc/welbedexwms9.sql) that the WelbedexWMS9 tests read.
INSERT INTO Terms VALUES (1, 'GND', 30, '0');
INSERT INTO Terms VALUES (2, 'DOM', 0, '31');
INSERT INTO Customers VALUES (1001, 'ACME01', 'Acme Pty Ltd', 1200, 1000, 'Y', 1);
INSERT INTO Address VALUES (1001, '1 Main St', 'Kew', 'VIC', 'Australia');
INSERT INTO Employees VALUES (2001, 'Sam Seller');
INSERT INTO Items VALUES (3001, 'WIDGET');
INSERT INTO Sales VALUES (5001, 1001, 'INV-100', 'I', 'CL', '2024-03-01 00:00:00', 'PO-77', 'Dock 2', 'Acme Pty Ltd', '1 Main St', 'Kew', 'VIC 3101', 100, 10, 5, 0, 40, 'March order', 1, 2001);
INSERT INTO Sales VALUES (5002, 1001, 'INV-101', 'I', 'CL', '2024-02-01 00:00:00', 'PO-70', 'Dock 2', 'Acme Pty Ltd', '1 Main St', 'Kew', 'VIC 3101', 50, 5, 0, 0, 0, 'February order', 1, 2001);
INSERT INTO Sales VALUES (5003, 1001, 'INV-102', 'P', 'CL', '2024-04-05 00:00:00', 'PO-81', 'Dock 2', 'Acme Pty Ltd', '1 Main St', 'Kew', 'VIC 3101', 80, 8, 0, 0, 0, 'April fees', 2, 2001);
INSERT INTO ItemSaleLines VALUES (5001, 3001, 'Widget blue', 4, 25, 100);
INSERT INTO CustomerPayments VALUES (7001, 1001, 'PAY-1', '2024-03-10 00:00:00', 'Part payment', 75);
INSERT INTO CustomerPaymentLines VALUES (7001, 5001, '2024-03-10 00:00:00');
INSERT INTO taxcodes VALUES ('GST');
