-- Records of a small shop in the MYOB RetailManager stand-in (stubs/MYOBRM12DB/schema.sql), used by the tests of
-- AdaptorMYOBRM12 and for trying the adaptor by hand: run start.sh, then load this file into database rm12.
INSERT INTO TaxCodes (code, description, percentage, tax_type) VALUES ('GST', 'Goods and Services Tax', 10, 0), ('FRE', 'GST Free', 0, 0);
INSERT INTO Departments (dept_id, dept_name) VALUES (1, 'Garden'), (2, 'Tools');
INSERT INTO Stock (stock_id, Barcode, description, dept_id, cat1, cat2, custom1, cost, sell, sales_tax, quantity, salesorder_qty, layby_qty, unitof_measure, package, tax_components, inactive) VALUES
    (101, 'SPADE', 'Garden spade', 2, 'Digging', '', 'NEW,SALE', 20, 40, 'GST', 12, 2, 1, 0, false, false, false),
    (102, 'SEED', 'Tomato seed 50g', 1, 'Seeds', '', 'SALE', 2, 5, 'FRE', 100, 0, 0, 2, false, false, false),
    (103, 'KIT', 'Starter kit', 1, '', '', '', 0, 0, 'GST', 0, 0, 0, 0, true, false, false),
    (104, 'OLD', 'Discontinued rake', 2, 'Raking', '', '', 5, 10, 'GST', 3, 0, 0, 0, false, false, true),
    (900, 'FREIGHT', 'Freight', 2, '', '', '', 0, 0, 'GST', 0, 0, 0, 0, false, false, false);
INSERT INTO Package (package_id, stock_id, quantity, sell_inc) VALUES (103, 101, 1, 44), (103, 102, 2, 5);
INSERT INTO Customer (customer_id, barcode, company, given_names, surname, email, phone, grade, inactive, days, fromEOM, "limit") VALUES
    (1, 'C001', 'Green Thumbs Pty Ltd', 'Jane', 'Smith', 'jane@greenthumbs.example', '02 9999 0001', 1, false, 30, true, 1000),
    (2, 'C002', 'Backyard Co', 'Tom', 'Jones', 'tom@backyard.example', '02 9999 0002', 0, false, NULL, false, 0);
INSERT INTO Docket (docket_id, docket_date, customer_id, transaction, total_ex, total_inc) VALUES
    (5001, '2024-03-01 10:00:00', 1, 'IV', 100, 110), (5002, '2024-04-01 11:30:00', 1, 'IV', 50, 55), (5003, '2024-04-15 09:00:00', 1, 'IP', 0, 60);
INSERT INTO DocketLine (line_id, docket_id, stock_id, quantity, sell_ex, sell_inc) VALUES
    (1, 5001, 101, 2, 36.3636, 40), (2, 5001, 102, 6, 5, 5), (3, 5002, 102, 10, 5, 5);
INSERT INTO Supplier (supplier_id, supplier, contact, phone, email) VALUES (1, 'Seed Wholesalers', 'Ann Lee', '03 8888 0001', 'sales@seeds.example');
-- promotion 1 takes 20% off the spade; promotion 2 has ended
INSERT INTO Promotions (promotion_id, pricing_type, pricing_value, status, start_date, end_date) VALUES
    (1, 0, -20, 1, now() - interval '1 day', now() + interval '30 days'), (2, 2, 1, 1, now() - interval '30 days', now() - interval '1 day');
INSERT INTO Promotion_Items (items_id, promotion_id, stock_id, status) VALUES (11, 1, 101, true), (12, 2, 102, true);
-- every level: the global rules; seeds (Garden/Seeds): level A 10% off the sell price
INSERT INTO Pricing_global (DefaultRule, RuleA, RuleB, RuleC, RuleD, DefaultValue, ValueA, ValueB, ValueC, ValueD) VALUES (0, 0, 4, 0, 0, 0, 0, 50, 0, 0);
INSERT INTO Pricing_Categories (Dept_Name, Cat1, Cat2, DefaultRule, RuleA, RuleB, RuleC, RuleD, DefaultValue, ValueA, ValueB, ValueC, ValueD) VALUES ('Garden', 'Seeds', '', 0, 1, 0, 0, 0, 0, 10, 0, 0, 0);
