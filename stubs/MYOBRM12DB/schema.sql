-- Stand-in for MYOB RetailManager's database (a Jet/Access file reached through ODBC), as AdaptorMYOBRM12
-- reaches it: a PostgreSQL database (start.sh) read through unixODBC's PostgreSQL driver (DSN in
-- stubs/odbc/myobrm12.ini). It holds only the tables and columns that the adaptor's own SQL names, plus the few that
-- the data mappings of the tests name (marked "mapping").
-- The adaptor's SQL is written in the Access dialect; three Access functions are added below so that it runs as
-- written: IIF(), CLNG() and the & operator that joins text. Types follow Access: Long Integer -> integer,
-- Currency -> numeric(19,4), Double -> double precision, Yes/No -> boolean, Date/Time -> timestamp, Text -> varchar.
-- Running this file again drops and recreates every table (the tests do so before each test).

SET client_min_messages = warning;
SET lock_timeout = '10s';

DROP TABLE IF EXISTS Stock, Package, TaxCodes, Departments, Customer, Docket, DocketLine, Supplier, SalesOrder,
    SalesOrderLine, SalesOrderAddress, Audit, Payments, Promotions, Promotion_Items, Promotion_Activity,
    Pricing_Stock, Pricing_Categories, Pricing_global CASCADE;

-- IIF(condition, whenTrue, whenFalse); a NULL condition gives whenFalse, as in Access
CREATE OR REPLACE FUNCTION iif(boolean, anycompatible, anycompatible) RETURNS anycompatible
    LANGUAGE sql IMMUTABLE AS 'SELECT CASE WHEN $1 THEN $2 ELSE $3 END';

-- CLNG(number): rounds to a Long Integer
CREATE OR REPLACE FUNCTION clng(numeric) RETURNS integer
    LANGUAGE sql IMMUTABLE AS 'SELECT round($1)::integer';

-- text & text joins the two as text, as Access's & does (NULL counts as empty)
CREATE OR REPLACE FUNCTION access_concat(text, text) RETURNS text
    LANGUAGE sql IMMUTABLE AS 'SELECT coalesce($1, '''') || coalesce($2, '''')';
DROP OPERATOR IF EXISTS & (text, text);
CREATE OPERATOR & (LEFTARG = text, RIGHTARG = text, FUNCTION = access_concat);

-- stock items; a stock item with package = true is a kit whose components are its Package rows
CREATE TABLE Stock (
    stock_id integer PRIMARY KEY,
    Barcode varchar(20) NOT NULL DEFAULT '',
    description varchar(40) NOT NULL DEFAULT '',      -- mapping
    dept_id integer NOT NULL DEFAULT 0,
    cat1 varchar(20) NOT NULL DEFAULT '',
    cat2 varchar(20) NOT NULL DEFAULT '',
    custom1 varchar(20) NOT NULL DEFAULT '',          -- mapping (flags)
    cost numeric(19,4) NOT NULL DEFAULT 0,
    sell numeric(19,4) NOT NULL DEFAULT 0,
    sales_tax varchar(3) NOT NULL DEFAULT '',
    quantity double precision NOT NULL DEFAULT 0,
    salesorder_qty double precision NOT NULL DEFAULT 0,
    layby_qty double precision NOT NULL DEFAULT 0,
    unitof_measure smallint NOT NULL DEFAULT 0,
    package boolean NOT NULL DEFAULT false,
    tax_components boolean NOT NULL DEFAULT false,
    inactive boolean NOT NULL DEFAULT false           -- mapping
);

-- kit components: package_id is the kit's stock_id, stock_id the component's
CREATE TABLE Package (
    package_id integer NOT NULL,
    stock_id integer NOT NULL,
    quantity double precision NOT NULL DEFAULT 1,
    sell_inc numeric(19,4) NOT NULL DEFAULT 0
);

CREATE TABLE TaxCodes (
    code varchar(3) PRIMARY KEY,
    description varchar(30) NOT NULL DEFAULT '',      -- mapping
    percentage double precision NOT NULL DEFAULT 0,
    tax_type integer NOT NULL DEFAULT 0
);

CREATE TABLE Departments (
    dept_id integer PRIMARY KEY,
    dept_name varchar(20) NOT NULL DEFAULT ''
);

-- limit is a reserved word here, as in every SQL engine but Access: the account status query can't run on it
CREATE TABLE Customer (
    customer_id integer PRIMARY KEY,
    barcode varchar(20) NOT NULL DEFAULT '',
    company varchar(40) NOT NULL DEFAULT '',
    given_names varchar(30) NOT NULL DEFAULT '',
    surname varchar(30) NOT NULL DEFAULT '',
    email varchar(60) NOT NULL DEFAULT '',            -- mapping
    phone varchar(20) NOT NULL DEFAULT '',            -- mapping
    grade integer NOT NULL DEFAULT 0,                 -- mapping (price level: 0 default, 1-4 levels A-D)
    inactive boolean NOT NULL DEFAULT false,
    days integer,
    fromEOM boolean NOT NULL DEFAULT false,
    "limit" numeric(19,4)
);

-- sales and payments; transaction 'IV' is an invoice, 'IP' a payment against invoices
CREATE TABLE Docket (
    docket_id integer PRIMARY KEY,                    -- mapping
    docket_date timestamp,                            -- mapping
    customer_id integer NOT NULL DEFAULT 0,
    transaction varchar(2) NOT NULL DEFAULT '',
    total_ex numeric(19,4) NOT NULL DEFAULT 0,        -- mapping
    total_inc numeric(19,4) NOT NULL DEFAULT 0
);

-- mapping (invoice lines)
CREATE TABLE DocketLine (
    line_id integer PRIMARY KEY,
    docket_id integer NOT NULL,
    stock_id integer NOT NULL,
    quantity double precision NOT NULL DEFAULT 0,
    sell_ex numeric(19,4) NOT NULL DEFAULT 0,
    sell_inc numeric(19,4) NOT NULL DEFAULT 0
);

-- mapping (supplier accounts)
CREATE TABLE Supplier (
    supplier_id integer PRIMARY KEY,
    supplier varchar(40) NOT NULL DEFAULT '',
    contact varchar(40) NOT NULL DEFAULT '',
    phone varchar(20) NOT NULL DEFAULT '',
    email varchar(60) NOT NULL DEFAULT ''
);

CREATE TABLE SalesOrder (
    salesorder_id integer PRIMARY KEY,
    salesorder_date timestamp,
    staff_id integer NOT NULL DEFAULT 0,
    customer_id integer NOT NULL DEFAULT 0,
    transaction varchar(2) NOT NULL DEFAULT '',
    subtotal numeric(19,4) NOT NULL DEFAULT 0,
    total_ex numeric(19,4) NOT NULL DEFAULT 0,
    total_inc numeric(19,4) NOT NULL DEFAULT 0,
    custom varchar(20) NOT NULL DEFAULT '',
    comments varchar(255) NOT NULL DEFAULT '',
    status integer NOT NULL DEFAULT 0
);

CREATE TABLE SalesOrderLine (
    line_id integer PRIMARY KEY,
    salesorder_id integer NOT NULL,
    stock_id integer NOT NULL,
    sales_tax varchar(3) NOT NULL DEFAULT '',
    sell_ex numeric(19,4) NOT NULL DEFAULT 0,
    sell_inc numeric(19,4) NOT NULL DEFAULT 0,
    print_ex numeric(19,4) NOT NULL DEFAULT 0,
    print_inc numeric(19,4) NOT NULL DEFAULT 0,
    rrp numeric(19,4) NOT NULL DEFAULT 0,
    quantity double precision NOT NULL DEFAULT 0,
    package integer NOT NULL DEFAULT 0,
    status integer NOT NULL DEFAULT 0,
    orderline_id integer NOT NULL DEFAULT 0,
    unitof_measure smallint NOT NULL DEFAULT 0,
    cost_ex numeric(19,4) NOT NULL DEFAULT 0,
    cost_inc numeric(19,4) NOT NULL DEFAULT 0,
    parentline_id integer NOT NULL DEFAULT 0
);

CREATE TABLE SalesOrderAddress (
    line_id integer PRIMARY KEY,
    salesorder_id integer NOT NULL,
    addr1 varchar(40) NOT NULL DEFAULT '',
    addr2 varchar(40) NOT NULL DEFAULT '',
    addr3 varchar(40) NOT NULL DEFAULT '',
    suburb varchar(40) NOT NULL DEFAULT '',
    state varchar(30) NOT NULL DEFAULT '',
    postcode varchar(10) NOT NULL DEFAULT '',
    country varchar(20) NOT NULL DEFAULT '',
    phone varchar(20) NOT NULL DEFAULT '',
    delivery_date timestamp,
    attention varchar(40) NOT NULL DEFAULT '',
    companyname varchar(40) NOT NULL DEFAULT '',
    comment varchar(255) NOT NULL DEFAULT ''
);

-- stock movements; tran_type 'TS' with source_id = the sales order
CREATE TABLE Audit (
    audit_id integer PRIMARY KEY,
    audit_date timestamp,
    source_id integer NOT NULL DEFAULT 0,
    tran_type varchar(2) NOT NULL DEFAULT '',
    stock_id integer NOT NULL DEFAULT 0,
    movement double precision NOT NULL DEFAULT 0,
    drawer varchar(1) NOT NULL DEFAULT ''
);

CREATE TABLE Payments (
    payment_id integer PRIMARY KEY
);

-- pricing_type 0: percent change of the inc-tax sell price, 1: amount added to it, 2: the inc-tax price itself
CREATE TABLE Promotions (
    promotion_id integer PRIMARY KEY,
    pricing_type integer NOT NULL DEFAULT 0,
    pricing_value numeric(19,4) NOT NULL DEFAULT 0,
    status integer NOT NULL DEFAULT 0,
    start_date timestamp,
    end_date timestamp
);

CREATE TABLE Promotion_Items (
    items_id integer PRIMARY KEY,
    promotion_id integer NOT NULL,
    stock_id integer NOT NULL,
    status boolean NOT NULL DEFAULT true
);

CREATE TABLE Promotion_Activity (
    activity_id integer PRIMARY KEY,
    promotions_items_id integer NOT NULL DEFAULT 0,
    stock_id integer NOT NULL DEFAULT 0,
    type varchar(2) NOT NULL DEFAULT '',
    type_id integer NOT NULL DEFAULT 0,
    typeline_id integer NOT NULL DEFAULT 0,
    activity_date timestamp,
    movement double precision NOT NULL DEFAULT 0,
    sell_inc numeric(19,4) NOT NULL DEFAULT 0,
    sell_inc_gp numeric(19,4) NOT NULL DEFAULT 0,
    rrp numeric(19,4) NOT NULL DEFAULT 0,
    rrp_gp numeric(19,4) NOT NULL DEFAULT 0,
    price_type smallint NOT NULL DEFAULT 0
);

-- price level rules: DefaultRule and RuleA-D say how each level's price is worked out from
-- DefaultValue and ValueA-D (see PricingProductRule); per stock item, per department and categories, and global
CREATE TABLE Pricing_Stock (
    stock_id integer PRIMARY KEY,
    DefaultRule integer, RuleA integer, RuleB integer, RuleC integer, RuleD integer,
    DefaultValue numeric(19,4), ValueA numeric(19,4), ValueB numeric(19,4), ValueC numeric(19,4), ValueD numeric(19,4)
);

CREATE TABLE Pricing_Categories (
    Dept_Name varchar(20) NOT NULL,
    Cat1 varchar(20) NOT NULL DEFAULT '',
    Cat2 varchar(20) NOT NULL DEFAULT '',
    DefaultRule integer, RuleA integer, RuleB integer, RuleC integer, RuleD integer,
    DefaultValue numeric(19,4), ValueA numeric(19,4), ValueB numeric(19,4), ValueC numeric(19,4), ValueD numeric(19,4)
);

CREATE TABLE Pricing_global (
    DefaultRule integer, RuleA integer, RuleB integer, RuleC integer, RuleD integer,
    DefaultValue numeric(19,4), ValueA numeric(19,4), ValueB numeric(19,4), ValueC numeric(19,4), ValueD numeric(19,4)
);
