-- Rows of the accounting stand-in (stubs/odbc/generic1.sql) that the Generic1 data source tests read through SQLite and ODBC.
INSERT INTO product (product_id, product_code, name, barcode, tax_code, category_id, qty_available, active) VALUES
    ('P1', 'P1', 'Widget', '9300000000011', 'GST', 'TOOLS', 85, 'Y'),
    ('P2', 'P2', 'Gadget', '', 'GST', 'TOOLS', 50, 'Y'),
    ('P3', 'P3', 'Old part', '', 'FRE', 'PARTS', 0, 'N');
INSERT INTO taxcode (taxcode, description, rate) VALUES ('GST', 'Goods and services tax', 10), ('FRE', 'Tax free', 0);
INSERT INTO price_level (price_level_id, name) VALUES ('1', 'Retail'), ('2', 'Trade');
INSERT INTO product_price (product_id, price_level_id, price) VALUES ('P1', '1', 10), ('P1', '2', 9), ('P2', '1', 20), ('P2', '2', 16);
INSERT INTO customer (customer_id, customer_code, org_name, email, price_level_id, balance) VALUES
    ('C100', 'C100', 'Acme Pty Ltd', 'accounts@acme.example', '2', 500), ('C200', 'C200', 'Overdue Co', '', '1', 1300);
INSERT INTO category (category_id, category_code, name, parent_id) VALUES ('TOOLS', 'TOOLS', 'Tools', ''), ('PARTS', 'PARTS', 'Parts', 'TOOLS');
INSERT INTO contact (contact_id, owner_id, name) VALUES ('K1', 'MAIN', 'Sam Store'), ('K2', 'S100', 'Kim Supplier');
