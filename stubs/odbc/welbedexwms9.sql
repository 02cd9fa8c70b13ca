-- Stand-in for the MYOB AccountRight company file that AdaptorWelbedexWMS9 reads through ODBC (adaptor
-- setting ODBCAccountRightDSN) for customer account status and enquiries: an SQLite database read through
-- unixODBC's SQLite3 driver (DSN WelbedexWMS9AccountRight in stubs/odbc/welbedexwms9.ini). It holds only the
-- tables and columns that the adaptor's own SQL names. Amounts are DOUBLE, dates TIMESTAMP, flags and codes TEXT.
-- Column names that the adaptor's joins leave unqualified appear in one table only.

-- customer cards
CREATE TABLE Customers (
    CardRecordID INTEGER PRIMARY KEY,
    CardIdentification TEXT,
    Name TEXT,
    CurrentBalance DOUBLE NOT NULL DEFAULT 0,
    CreditLimit DOUBLE NOT NULL DEFAULT 0,
    OnHold TEXT NOT NULL DEFAULT 'N',
    TermsID INTEGER
);

-- payment terms (TermsOfPaymentID: NDAE, GND, DMAE, DOM, COD; BalanceDueDate: a day number or EOM)
CREATE TABLE Terms (
    TermsID INTEGER PRIMARY KEY,
    TermsOfPaymentID TEXT,
    BalanceDueDays INTEGER,
    BalanceDueDate TEXT
);

-- a customer's card address
CREATE TABLE Address (
    CardRecordID INTEGER,
    Street TEXT,
    City TEXT,
    State TEXT,
    Country TEXT
);

-- employee cards (sales people)
CREATE TABLE Employees (
    CardRecordID INTEGER PRIMARY KEY,
    Name TEXT
);

-- sales: invoices, orders and credits (InvoiceTypeID S = service, I = item; InvoiceStatusID OR = order)
CREATE TABLE Sales (
    SaleID INTEGER PRIMARY KEY,
    CardRecordID INTEGER,
    InvoiceNumber TEXT,
    InvoiceTypeID TEXT,
    InvoiceStatusID TEXT,
    InvoiceDate TIMESTAMP,
    CustomerPONumber TEXT,
    ShipToAddress TEXT,
    ShipToAddressLine1 TEXT,
    ShipToAddressLine2 TEXT,
    ShipToAddressLine3 TEXT,
    ShipToAddressLine4 TEXT,
    TotalLines DOUBLE NOT NULL DEFAULT 0,
    TotalTax DOUBLE NOT NULL DEFAULT 0,
    TaxExclusiveFreight DOUBLE NOT NULL DEFAULT 0,
    TotalCredits DOUBLE NOT NULL DEFAULT 0,
    OutstandingBalance DOUBLE NOT NULL DEFAULT 0,
    Comment TEXT,
    TermsID INTEGER,
    SalespersonID INTEGER
);

-- lines of service sales, with their jobs
CREATE TABLE ServiceSaleLines (
    SaleID INTEGER,
    JobID INTEGER,
    Description TEXT,
    TaxExclusiveAmount DOUBLE NOT NULL DEFAULT 0
);

CREATE TABLE Jobs (
    JobID INTEGER PRIMARY KEY,
    JobNumber TEXT,
    JobName TEXT
);

-- lines of item sales, with their items
CREATE TABLE ItemSaleLines (
    SaleID INTEGER,
    ItemID INTEGER,
    Description TEXT,
    Quantity DOUBLE NOT NULL DEFAULT 0,
    TaxExclusiveUnitPrice DOUBLE NOT NULL DEFAULT 0,
    TaxExclusiveTotal DOUBLE NOT NULL DEFAULT 0
);

CREATE TABLE Items (
    ItemID INTEGER PRIMARY KEY,
    ItemNumber TEXT
);

-- customer payments and the sales each one pays
CREATE TABLE CustomerPayments (
    CustomerPaymentID INTEGER PRIMARY KEY,
    CardRecordID INTEGER,
    CustomerPaymentNumber TEXT,
    TransactionDate TIMESTAMP,
    Memo TEXT,
    TotalCustomerPayment DOUBLE NOT NULL DEFAULT 0
);

CREATE TABLE CustomerPaymentLines (
    CustomerPaymentID INTEGER,
    SaleID INTEGER,
    Date TIMESTAMP
);

-- tax codes (the adaptor's ODBC connection test reads this table)
CREATE TABLE taxcodes (
    taxcode TEXT
);
