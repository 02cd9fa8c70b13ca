-- Records of the Attache stand-in database (stubs/odbc/attache7.sql) that the AdaptorAttache7 tests and runs read.
INSERT INTO SYSFILE (RecType, TaxRate01, TaxDesc01, TaxRate02, TaxDesc02) VALUES (2, 10, 'GST', 0, 'GST Free');

INSERT INTO CUSTOMER_MASTER (Code, Name, CurrentBal, Period1Bal, CreditLimit, PaymentTerms, TermsDays, DiscCat, SpecialPriceCat, Cat, PriceCat, Addr1, Addr2, Addr3, Postcode, Phone)
VALUES ('C100', 'Acme Pty Ltd', 500, 0, 1000, 5, 30, '1', 'TRADE', 'RETAIL', '2', '1 Main St', 'Sydney', 'NSW', '2000', '0299990000'),
       ('C200', 'Overdue Co', 900, 400, 1000, 6, 30, '1', NULL, NULL, '1', '9 Late Rd', 'Perth', 'WA', '6000', '0899990000');
INSERT INTO CUSTOMER_MASTEXT (Code, InDispute, DelAddr1, DelAddr2, DelAddr3, DelPostcode)
VALUES ('C100', 0, 'Dock 4', 'Botany', 'NSW', '2019'),
       ('C200', 1, NULL, NULL, NULL, NULL);

INSERT INTO CRTHDR (InternalDocNum, DocType, Code, ExpiryDate) VALUES (501, 43, 'C100', '2030-06-30');
INSERT INTO CRTDTL (InternalDocNum, DocType, Code) VALUES (501, 43, 'P1'), (501, 43, 'P2');

INSERT INTO PRODUDEFDATA (Code, FldNo, BooleanFld) VALUES ('P1', 5, 'Y');

INSERT INTO PRODUCT_MASTER (Code, Description, Barcode, SalesPrice1, SalesPrice2, SalesPrice3, SalesPrice4, SalesPrice5, SalesPrice6, DiscPerc1, DiscPerc2, DiscPerc3, PriceCat, ProductGroup, AllowDisc, QtyInStock, QtyReserve, QtyOnConsign, QtyOrder, QtyBackOrder, Inactive)
VALUES ('P1', 'Widget', '9300000000011', 10, 9, 8, 7, 6, 5, 5, 10, 15, 'A', 'TOOLS', '1', 100, 10, 5, 20, 2, 0),
       ('P2', 'Gadget', NULL, 20, 18, 16, 14, 12, 10, 0, 0, 0, 'B', 'TOOLS', '0', 50, 0, 0, 0, 0, 0),
       ('P3', 'Old thing', NULL, 5, 5, 5, 5, 5, 5, 0, 0, 0, 'B', 'MISC', '1', 3, 0, 0, 0, 0, 1);
INSERT INTO PRODUCT_GROUPS (Code, Name) VALUES ('TOOLS', 'Tools'), ('MISC', 'Miscellaneous');

-- C100 pays a fixed 7.50 for P1; accounts of special price category TRADE get 10% off the TOOLS group;
-- every account pays level 3 for P2; an expired rule that must not count
INSERT INTO PRODUCT_SPECIAL_PRICES (LevelNum, CustomerType, Customer, ProductType, Product, StartDate, EndDate, MaxQty1, PriceCode1, Price1, PriceAdd1, PriceReduce1, DiscCode1, DiscPerc1)
VALUES (1, 10, 'C100', 10, 'P1', NULL, NULL, 0, 9, 7.5, 0, 0, 0, 0),
       (1, 20, 'TRADE', 30, 'TOOLS', NULL, NULL, 0, 0, 0, 0, 0, 9, 10),
       (1, 10, NULL, 10, 'P2', '2000-01-01', '2099-12-31', 0, 3, 0, 0, 0, 0, 0),
       (1, 10, 'C200', 10, 'P1', '2000-01-01', '2001-01-01', 0, 9, 1, 0, 0, 0, 0);

INSERT INTO INVOICE_HEADER (InternalDocNum, DocType, DocNum, Code, Refer, DocDate, InvOrderNum, TaxTotal, SubTotal, Completed, Location, SalesRep)
VALUES (1001, 1, 'INV1001', 'C100', 'PO-77', '2024-03-01', 'SO900', 10, 110, 0, 'MAIN', 'R1'),
       (1002, 2, 'CR1002', 'C100', NULL, '2024-03-05', '', 1, 11, 1, 'MAIN', 'R1'),
       (1003, 9, 'SO900', 'C100', 'WEB-1', '2024-02-28', '', 10, 110, 0, 'MAIN', 'R1');
INSERT INTO CUSTOMER_TRANSACTIONS (Code, DocNum, InvNum, TranDate, TranType, InvAmt, Refer, InvEntrySeqNum, DocEntrySeqNum)
VALUES ('C100', 'INV1001', 'INV1001', '2024-03-01', 1, 110, 'PO-77', 1, 1),
       ('C100', 'PAY1', 'unalloc', '2024-03-10', 3, -50, NULL, 2, 2);
INSERT INTO SALES_REPS (Code, Name) VALUES ('R1', 'Rita Rep'), ('R2', 'Sam Sales');

INSERT INTO SUPPLIER_MASTER (Code, Name, Addr1, Addr2, Addr3, Postcode, Phone) VALUES ('S1', 'Parts Supplier', '7 Factory Ln', 'Melbourne', 'VIC', '3000', '0399990000');
INSERT INTO PURCHASE_HEADER (InternalDocNum, Supplier, DocNum, DocDate, SubTotal, TaxTotal) VALUES (2001, 'S1', 'PO2001', '2024-04-01', 220, 20);
INSERT INTO PURCHASE_DETAIL (InternalDocNum, LineNum, LineType, Product, Description, QtyOrder, Price)
VALUES (2001, 1, 'ITEM', 'P1', 'Widgets', 20, 10),
       (2001, 2, 'TEXT', NULL, 'Deliver to back door', 0, 0);
