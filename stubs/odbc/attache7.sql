-- Stand-in for the Attache accounting system's database, as AdaptorAttache7 reaches it through ODBC:
-- an SQLite database read through unixODBC's SQLite3 driver (DSN in stubs/odbc/attache7.ini). It holds only the
-- tables and columns that the adaptor's own SQL names, plus the few that the data mappings of the tests name
-- (marked "mapping"). The table names carry no prefix here: leave the adaptor's DataTableNamePrefix setting empty.
-- Types are the ones the adaptor reads them as: DOUBLE for amounts (GetDouble), DATE for dates (GetDate,
-- Convert.ToDateTime), BIT for flags read as "True"/"False", CHAR(1) for single-character categories (GetChar).

-- system settings; the row with RecType 2 holds the 12 tax rates and their descriptions
CREATE TABLE SYSFILE (
    RecType INTEGER NOT NULL,
    TaxRate01 DOUBLE NOT NULL DEFAULT 0,
    TaxRate02 DOUBLE NOT NULL DEFAULT 0,
    TaxRate03 DOUBLE NOT NULL DEFAULT 0,
    TaxRate04 DOUBLE NOT NULL DEFAULT 0,
    TaxRate05 DOUBLE NOT NULL DEFAULT 0,
    TaxRate06 DOUBLE NOT NULL DEFAULT 0,
    TaxRate07 DOUBLE NOT NULL DEFAULT 0,
    TaxRate08 DOUBLE NOT NULL DEFAULT 0,
    TaxRate09 DOUBLE NOT NULL DEFAULT 0,
    TaxRate10 DOUBLE NOT NULL DEFAULT 0,
    TaxRate11 DOUBLE NOT NULL DEFAULT 0,
    TaxRate12 DOUBLE NOT NULL DEFAULT 0,
    TaxDesc01 TEXT,
    TaxDesc02 TEXT,
    TaxDesc03 TEXT,
    TaxDesc04 TEXT,
    TaxDesc05 TEXT,
    TaxDesc06 TEXT,
    TaxDesc07 TEXT,
    TaxDesc08 TEXT,
    TaxDesc09 TEXT,
    TaxDesc10 TEXT,
    TaxDesc11 TEXT,
    TaxDesc12 TEXT
);

CREATE TABLE CUSTOMER_MASTER (
    Code TEXT PRIMARY KEY,
    Name TEXT,
    CurrentBal DOUBLE NOT NULL DEFAULT 0,
    Period1Bal DOUBLE NOT NULL DEFAULT 0,
    Period2Bal DOUBLE NOT NULL DEFAULT 0,
    Period3Bal DOUBLE NOT NULL DEFAULT 0,
    UnallocBal DOUBLE NOT NULL DEFAULT 0,
    CreditLimit DOUBLE NOT NULL DEFAULT 0,
    -- 1 cash on delivery, 2 day of this month, 3 day of next month, 4 day of the month after, 5 days, 6 days after month end
    PaymentTerms INTEGER,
    TermsDays INTEGER NOT NULL DEFAULT 0,
    DiscCat CHAR(1) NOT NULL DEFAULT '1',
    SpecialPriceCat TEXT,
    Cat TEXT,
    -- price level '1' to '6'
    PriceCat CHAR(1) NOT NULL DEFAULT '1',
    -- mapping: billing address
    Addr1 TEXT, Addr2 TEXT, Addr3 TEXT, Postcode TEXT, Phone TEXT
);

CREATE TABLE CUSTOMER_MASTEXT (
    Code TEXT PRIMARY KEY,
    InDispute BIT NOT NULL DEFAULT 0,
    -- mapping: delivery address
    DelAddr1 TEXT, DelAddr2 TEXT, DelAddr3 TEXT, DelPostcode TEXT
);

-- contract (preferred products list) headers and lines; DocType 43 is a preferred products list
CREATE TABLE CRTHDR (
    InternalDocNum INTEGER NOT NULL,
    DocType INTEGER NOT NULL,
    Code TEXT,
    ExpiryDate DATE
);

CREATE TABLE CRTDTL (
    InternalDocNum INTEGER NOT NULL,
    DocType INTEGER NOT NULL,
    Code TEXT
);

-- user defined product fields: FldNo is the field, BooleanFld 'Y' when set for the product Code
CREATE TABLE PRODUDEFDATA (
    Code TEXT NOT NULL,
    FldNo INTEGER NOT NULL,
    BooleanFld CHAR(1)
);

CREATE TABLE PRODUCT_MASTER (
    Code TEXT PRIMARY KEY,
    SalesPrice1 DOUBLE NOT NULL DEFAULT 0,
    SalesPrice2 DOUBLE NOT NULL DEFAULT 0,
    SalesPrice3 DOUBLE NOT NULL DEFAULT 0,
    SalesPrice4 DOUBLE NOT NULL DEFAULT 0,
    SalesPrice5 DOUBLE NOT NULL DEFAULT 0,
    SalesPrice6 DOUBLE NOT NULL DEFAULT 0,
    DiscPerc1 DOUBLE NOT NULL DEFAULT 0,
    DiscPerc2 DOUBLE NOT NULL DEFAULT 0,
    DiscPerc3 DOUBLE NOT NULL DEFAULT 0,
    PriceCat TEXT,
    ProductGroup TEXT,
    -- '1' when discounts may apply
    AllowDisc CHAR(1) NOT NULL DEFAULT '1',
    QtyInStock DOUBLE NOT NULL DEFAULT 0,
    QtyReserve DOUBLE NOT NULL DEFAULT 0,
    QtyOnConsign DOUBLE NOT NULL DEFAULT 0,
    QtyOrder DOUBLE NOT NULL DEFAULT 0,
    QtyBackOrder DOUBLE NOT NULL DEFAULT 0,
    Inactive BIT NOT NULL DEFAULT 0,
    -- mapping: name and alternate code
    Description TEXT, Barcode TEXT
);

-- mapping: product groups, the categories
CREATE TABLE PRODUCT_GROUPS (
    Code TEXT PRIMARY KEY,
    Name TEXT
);

-- special price rules. CustomerType 10 account (Customer empty: every account), 20 account SpecialPriceCat,
-- 30 account Cat; ProductType 10 product (Product empty: every product), 20 product PriceCat, 30 ProductGroup.
-- LevelNum tiers are used; per tier PriceCode 1-6 price level, 7 cost, 8 last cost, 9 fixed Price;
-- DiscCode 1-3 the product's DiscPerc, 9 the tier's own percentage.
CREATE TABLE PRODUCT_SPECIAL_PRICES (
    LevelNum INTEGER NOT NULL DEFAULT 1,
    CustomerType INTEGER NOT NULL,
    Customer TEXT,
    ProductType INTEGER NOT NULL,
    Product TEXT,
    StartDate DATE,
    EndDate DATE,
    MaxQty1 DOUBLE, PriceCode1 INTEGER, Price1 DOUBLE, PriceAdd1 DOUBLE, PriceReduce1 DOUBLE, DiscCode1 INTEGER, DiscPerc1 DOUBLE,
    MaxQty2 DOUBLE, PriceCode2 INTEGER, Price2 DOUBLE, PriceAdd2 DOUBLE, PriceReduce2 DOUBLE, DiscCode2 INTEGER, DiscPerc2 DOUBLE,
    MaxQty3 DOUBLE, PriceCode3 INTEGER, Price3 DOUBLE, PriceAdd3 DOUBLE, PriceReduce3 DOUBLE, DiscCode3 INTEGER, DiscPerc3 DOUBLE,
    MaxQty4 DOUBLE, PriceCode4 INTEGER, Price4 DOUBLE, PriceAdd4 DOUBLE, PriceReduce4 DOUBLE, DiscCode4 INTEGER, DiscPerc4 DOUBLE,
    MaxQty5 DOUBLE, PriceCode5 INTEGER, Price5 DOUBLE, PriceAdd5 DOUBLE, PriceReduce5 DOUBLE, DiscCode5 INTEGER, DiscPerc5 DOUBLE,
    MaxQty6 DOUBLE, PriceCode6 INTEGER, Price6 DOUBLE, PriceAdd6 DOUBLE, PriceReduce6 DOUBLE, DiscCode6 INTEGER, DiscPerc6 DOUBLE,
    MaxQty7 DOUBLE, PriceCode7 INTEGER, Price7 DOUBLE, PriceAdd7 DOUBLE, PriceReduce7 DOUBLE, DiscCode7 INTEGER, DiscPerc7 DOUBLE,
    MaxQty8 DOUBLE, PriceCode8 INTEGER, Price8 DOUBLE, PriceAdd8 DOUBLE, PriceReduce8 DOUBLE, DiscCode8 INTEGER, DiscPerc8 DOUBLE,
    MaxQty9 DOUBLE, PriceCode9 INTEGER, Price9 DOUBLE, PriceAdd9 DOUBLE, PriceReduce9 DOUBLE, DiscCode9 INTEGER, DiscPerc9 DOUBLE,
    MaxQty10 DOUBLE, PriceCode10 INTEGER, Price10 DOUBLE, PriceAddn10 DOUBLE, PriceRedn10 DOUBLE, DiscCode10 INTEGER, DiscPer10 DOUBLE
);

-- DocType 1 invoice, 2 credit note, 9 sales order
CREATE TABLE INVOICE_HEADER (
    InternalDocNum INTEGER NOT NULL,
    DocType INTEGER NOT NULL,
    DocNum TEXT,
    Code TEXT,
    Refer TEXT,
    DocDate DATE,
    InvOrderNum TEXT,
    TaxTotal DOUBLE NOT NULL DEFAULT 0,
    SubTotal DOUBLE NOT NULL DEFAULT 0,
    Completed BIT NOT NULL DEFAULT 0,
    Location TEXT,
    SalesRep TEXT
);

-- TranType 1 invoice, 2 credit, 3 payment, 4 adjustment
CREATE TABLE CUSTOMER_TRANSACTIONS (
    Code TEXT NOT NULL,
    DocNum TEXT,
    InvNum TEXT,
    TranDate DATE,
    TranType INTEGER NOT NULL,
    InvAmt DOUBLE NOT NULL DEFAULT 0,
    Refer TEXT,
    InvEntrySeqNum INTEGER,
    DocEntrySeqNum INTEGER
);

CREATE TABLE SALES_REPS (
    Code TEXT PRIMARY KEY,
    Name TEXT
);

-- mapping: supplier accounts with their address
CREATE TABLE SUPPLIER_MASTER (
    Code TEXT PRIMARY KEY,
    Name TEXT,
    Addr1 TEXT, Addr2 TEXT, Addr3 TEXT, Postcode TEXT, Phone TEXT
);

-- mapping: purchase orders of suppliers and their lines
CREATE TABLE PURCHASE_HEADER (
    InternalDocNum INTEGER PRIMARY KEY,
    Supplier TEXT NOT NULL,
    DocNum TEXT,
    DocDate DATE,
    SubTotal DOUBLE NOT NULL DEFAULT 0,
    TaxTotal DOUBLE NOT NULL DEFAULT 0
);

CREATE TABLE PURCHASE_DETAIL (
    InternalDocNum INTEGER NOT NULL,
    LineNum INTEGER NOT NULL,
    LineType TEXT NOT NULL DEFAULT 'ITEM',
    Product TEXT,
    Description TEXT,
    QtyOrder DOUBLE NOT NULL DEFAULT 0,
    Price DOUBLE NOT NULL DEFAULT 0
);
