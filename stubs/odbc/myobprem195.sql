-- Stand-in for MYOB Premier's company file as AdaptorMYOBPrem195 reaches it through MYOB's ODBC driver: an
-- SQLite database read through unixODBC's SQLite3 driver (DSNs MYOBPrem195 and MYOBPrem195Write in
-- stubs/odbc/myobprem195.ini), which loads stubs/MYOBPremDB/premier_functions.c for the driver's DECODE and CONCAT.
-- SQLite runs the adaptor's SQL as written: comma joins followed by LEFT JOINs that name the comma-joined table,
-- and "LIMIT offset, count". It holds only the tables and columns that the adaptor's own SQL names, plus the few
-- that the data mappings of the tests name (marked "mapping"). Types are the ones the adaptor reads them as:
-- INTEGER for record IDs, DOUBLE for amounts and quantities, DATE for dates (Convert.ToDateTime), TEXT otherwise.
-- The write DSN's two import tables take every value as text, as the adaptor binds them.

CREATE TABLE taxcodes (
    TaxCodeID INTEGER PRIMARY KEY,
    TaxCode TEXT,
    TaxCodeDescription TEXT,        -- mapping
    TaxPercentageRate DOUBLE        -- mapping
);

CREATE TABLE Terms (
    TermsID INTEGER PRIMARY KEY,
    TermsOfPaymentID TEXT,          -- NDAE, GND, DMAE, DOM, COD
    BalanceDueDays INTEGER,
    BalanceDueDate TEXT             -- a day number or EOM
);

CREATE TABLE Customers (
    CardRecordID INTEGER PRIMARY KEY,
    CardIdentification TEXT,
    Name TEXT,
    IsIndividual TEXT,
    CurrentBalance DOUBLE,
    CreditLimit DOUBLE,
    OnHold TEXT,
    TermsID INTEGER,
    PriceLevelID TEXT               -- mapping
);

CREATE TABLE Suppliers (
    CardRecordID INTEGER PRIMARY KEY,
    CardIdentification TEXT,
    Name TEXT,
    IsIndividual TEXT
);

CREATE TABLE Employees (
    CardRecordID INTEGER PRIMARY KEY,
    Name TEXT
);

-- the addresses of a card (customer, supplier); Location 1 is the billing address
CREATE TABLE Address (
    AddressID INTEGER PRIMARY KEY,
    CardRecordID INTEGER,
    Location INTEGER,
    Street TEXT,
    City TEXT,
    State TEXT,
    Postcode TEXT,                  -- mapping
    Country TEXT
);

CREATE TABLE ShippingMethods (
    ShippingMethodID INTEGER PRIMARY KEY,
    ShippingMethod TEXT
);

CREATE TABLE Jobs (
    JobID INTEGER PRIMARY KEY,
    JobNumber TEXT,
    JobName TEXT
);

CREATE TABLE Items (
    ItemID INTEGER PRIMARY KEY,
    ItemNumber TEXT,
    ItemName TEXT,                  -- mapping
    CustomField1 TEXT,              -- mapping: the category path, such as Hardware-Power Tools
    SellUnitQuantity INTEGER,       -- mapping
    QuantityOnHand DOUBLE,
    QuantityAvailable DOUBLE,
    SellOnOrder DOUBLE,
    PurchaseOnOrder DOUBLE,
    ReceivedOnOrder DOUBLE
);

-- mapping: an item's selling price at each price level (BSP, PLA ... PLF) from a quantity on
CREATE TABLE ItemPrices (
    ItemPriceID INTEGER PRIMARY KEY,
    ItemID INTEGER,
    PriceLevel TEXT,
    QuantityBreak INTEGER,
    SellingPrice DOUBLE
);

-- one row per item that is built from other items
CREATE TABLE BuiltItems (
    ItemID INTEGER PRIMARY KEY
);

-- mapping: the components of a built item
CREATE TABLE BuiltItemComponents (
    BuiltItemComponentID INTEGER PRIMARY KEY,
    ItemID INTEGER,
    ComponentID INTEGER,
    QuantityUsed DOUBLE
);

-- InvoiceTypeID: I item sale, S service sale; InvoiceStatusID: OR order, C closed invoice, O open invoice
CREATE TABLE Sales (
    SaleID INTEGER PRIMARY KEY,
    CardRecordID INTEGER,
    InvoiceTypeID TEXT,
    InvoiceStatusID TEXT,
    InvoiceNumber TEXT,
    CustomerPONumber TEXT,
    InvoiceDate DATE,
    Date DATE,
    PromisedDate DATE,
    ShipToAddress TEXT,
    ShipToAddressLine1 TEXT,
    ShipToAddressLine2 TEXT,
    ShipToAddressLine3 TEXT,
    ShipToAddressLine4 TEXT,
    TotalLines DOUBLE,
    TotalTax DOUBLE,
    TaxExclusiveFreight DOUBLE,
    TotalCredits DOUBLE,
    OutstandingBalance DOUBLE,
    Comment TEXT,
    TermsID INTEGER,
    ShippingMethodID INTEGER,
    SalespersonID INTEGER,
    BackorderSaleID INTEGER
);

CREATE TABLE ItemSaleLines (
    ItemSaleLineID INTEGER PRIMARY KEY,
    SaleID INTEGER,
    ItemID INTEGER,
    Description TEXT,
    Quantity DOUBLE,
    TaxExclusiveUnitPrice DOUBLE,
    TaxExclusiveTotal DOUBLE
);

CREATE TABLE ServiceSaleLines (
    ServiceSaleLineID INTEGER PRIMARY KEY,
    SaleID INTEGER,
    JobID INTEGER,
    Description TEXT,
    TaxExclusiveAmount DOUBLE
);

CREATE TABLE CustomerPayments (
    CustomerPaymentID INTEGER PRIMARY KEY,
    CardRecordID INTEGER,
    CustomerPaymentNumber TEXT,
    TransactionDate DATE,
    Memo TEXT,
    TotalCustomerPayment DOUBLE
);

CREATE TABLE CustomerPaymentLines (
    CustomerPaymentLineID INTEGER PRIMARY KEY,
    CustomerPaymentID INTEGER,
    SaleID INTEGER
);

-- PurchaseStatusID: OR order; InvoiceDeliveryID: A when all of it has arrived
CREATE TABLE Purchases (
    PurchaseID INTEGER PRIMARY KEY,
    CardRecordID INTEGER,
    PurchaseNumber TEXT,
    SupplierInvoiceNumber TEXT,
    PurchaseDate DATE,
    PromisedDate DATE,
    PurchaseStatusID TEXT,
    InvoiceDeliveryID TEXT,
    ShipToAddress TEXT,
    ShipToAddressLine1 TEXT,
    ShipToAddressLine2 TEXT,
    ShipToAddressLine3 TEXT,
    ShipToAddressLine4 TEXT,
    ShipToAddressLine5 TEXT,
    ShipToAddressLine6 TEXT,
    TotalLines DOUBLE,
    TotalTax DOUBLE,
    TaxExclusiveFreight DOUBLE,
    TotalDebits DOUBLE,
    Comment TEXT,
    TermsID INTEGER,
    ShippingMethodID INTEGER
);

CREATE TABLE PurchaseLines (
    PurchaseLineID INTEGER PRIMARY KEY,
    PurchaseID INTEGER,
    LineNumber INTEGER
);

CREATE TABLE ItemPurchaseLines (
    ItemPurchaseLineID INTEGER PRIMARY KEY,
    PurchaseLineID INTEGER,
    PurchaseID INTEGER,
    ItemID INTEGER,
    Description TEXT,
    Quantity DOUBLE,
    TaxExclusiveUnitPrice DOUBLE,
    TaxExclusiveTotal DOUBLE
);

CREATE TABLE ServicePurchaseLines (
    ServicePurchaseLineID INTEGER PRIMARY KEY,
    PurchaseLineID INTEGER,
    JobID INTEGER,
    Description TEXT,
    TaxExclusiveAmount DOUBLE
);

-- write DSN: MYOB imports each row of these tables as a sale line / a customer payment
CREATE TABLE IMPORT_ITEM_SALES (
    RecordID TEXT,
    CoLastName TEXT,
    FirstName TEXT,
    AddressLine1 TEXT,
    AddressLine2 TEXT,
    AddressLine3 TEXT,
    AddressLine4 TEXT,
    Inclusive TEXT,
    InvoiceNumber TEXT,
    SaleDate TEXT,
    CustomersNumber TEXT,
    ShipVia TEXT,
    Comment TEXT,
    Memo TEXT,
    SalespersonLastName TEXT,
    SalespersonFirstName TEXT,
    SaleStatus TEXT,
    PaymentIsDue TEXT,
    DiscountDays TEXT,
    BalanceDueDays TEXT,
    PercentDiscount TEXT,
    PercentMonthlyCharge TEXT,
    Category TEXT,
    DeliveryStatus TEXT,
    Location TEXT,
    ItemNumber TEXT,
    Quantity TEXT,
    ExTaxPrice TEXT,
    IncTaxPrice TEXT,
    ExTaxTotal TEXT,
    IncTaxTotal TEXT,
    TaxCode TEXT,
    GSTAmount TEXT,
    Discount TEXT,
    FreightExTaxAmount TEXT,
    FreightIncTaxAmount TEXT,
    FreightTaxCode TEXT,
    FreightGSTAmount TEXT,
    Description TEXT
);

CREATE TABLE IMPORT_RECEIVE_PAYMENTS (
    CoLastName TEXT,
    FirstName TEXT,
    DepositAccount TEXT,
    ReceiptDate TEXT,
    CustomersNumber TEXT,
    AmountApplied TEXT,
    PaymentMethod TEXT,
    PaymentNotes TEXT
);
