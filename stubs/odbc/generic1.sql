-- Stand-in for an accounting system that the Generic1 adaptor reaches through a SQL data source: SQLite (data
-- source type 6, a file) and ODBC (type 2, DSN Generic1 of generic1.ini through unixODBC's SQLite3 driver). Only the
-- tables and columns that the data mappings of tests/ConnectorTests/data/generic1ds/sql-mappings.sql name; the tests
-- add the rows (data/generic1ds/accounting.sql).
CREATE TABLE product (product_id TEXT PRIMARY KEY, product_code TEXT NOT NULL DEFAULT '', name TEXT NOT NULL DEFAULT '', barcode TEXT NOT NULL DEFAULT '', tax_code TEXT NOT NULL DEFAULT '', category_id TEXT NOT NULL DEFAULT '', qty_available NUMERIC NOT NULL DEFAULT 0, active TEXT NOT NULL DEFAULT 'Y');
CREATE TABLE taxcode (taxcode TEXT PRIMARY KEY, description TEXT NOT NULL DEFAULT '', rate NUMERIC NOT NULL DEFAULT 0);
CREATE TABLE price_level (price_level_id TEXT PRIMARY KEY, name TEXT NOT NULL DEFAULT '');
CREATE TABLE product_price (product_id TEXT NOT NULL, price_level_id TEXT NOT NULL, price NUMERIC NOT NULL DEFAULT 0);
CREATE TABLE customer (customer_id TEXT PRIMARY KEY, customer_code TEXT NOT NULL DEFAULT '', org_name TEXT NOT NULL DEFAULT '', email TEXT NOT NULL DEFAULT '', price_level_id TEXT NOT NULL DEFAULT '', balance NUMERIC NOT NULL DEFAULT 0);
CREATE TABLE category (category_id TEXT PRIMARY KEY, category_code TEXT NOT NULL DEFAULT '', name TEXT NOT NULL DEFAULT '', parent_id TEXT NOT NULL DEFAULT '');
CREATE TABLE sales_order (sales_order_id INTEGER PRIMARY KEY AUTOINCREMENT, order_code TEXT NOT NULL DEFAULT '', customer_code TEXT NOT NULL DEFAULT '', po_number TEXT NOT NULL DEFAULT '', instructions TEXT NOT NULL DEFAULT '');
CREATE TABLE sales_order_line (sales_order_line_id INTEGER PRIMARY KEY AUTOINCREMENT, sales_order_id INTEGER NOT NULL, line_number INTEGER NOT NULL DEFAULT 0, product_code TEXT NOT NULL DEFAULT '', quantity NUMERIC NOT NULL DEFAULT 0, price_ex_tax NUMERIC NOT NULL DEFAULT 0);
CREATE TABLE purchase_order (purchase_order_id INTEGER PRIMARY KEY AUTOINCREMENT, order_code TEXT NOT NULL DEFAULT '', supplier_code TEXT NOT NULL DEFAULT '', instructions TEXT NOT NULL DEFAULT '');
CREATE TABLE purchase_order_line (purchase_order_line_id INTEGER PRIMARY KEY AUTOINCREMENT, purchase_order_id INTEGER NOT NULL, product_code TEXT NOT NULL DEFAULT '', quantity NUMERIC NOT NULL DEFAULT 0);
CREATE TABLE customer_payment (customer_payment_id INTEGER PRIMARY KEY AUTOINCREMENT, payment_code TEXT NOT NULL DEFAULT '', customer_code TEXT NOT NULL DEFAULT '', amount NUMERIC NOT NULL DEFAULT 0, receipt TEXT NOT NULL DEFAULT '');
CREATE TABLE supplier_invoice (supplier_invoice_id INTEGER PRIMARY KEY AUTOINCREMENT, invoice_code TEXT NOT NULL DEFAULT '', supplier_code TEXT NOT NULL DEFAULT '', total_inc_tax NUMERIC NOT NULL DEFAULT 0);
CREATE TABLE contact (contact_id TEXT PRIMARY KEY, owner_id TEXT NOT NULL DEFAULT '', name TEXT NOT NULL DEFAULT '');
CREATE TABLE supplier_invoice_line (supplier_invoice_line_id INTEGER PRIMARY KEY AUTOINCREMENT, supplier_invoice_id INTEGER NOT NULL, product_code TEXT NOT NULL DEFAULT '', quantity NUMERIC NOT NULL DEFAULT 0);
