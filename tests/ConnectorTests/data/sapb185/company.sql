-- Rows of the SAP Business One company SBODEMO in the DI API stand-in (schema: stubs/SAPbobsCOM/company.sql).
INSERT INTO OUSR (USER_CODE, PASSWORD) VALUES ('manager', 'b1secret');
INSERT INTO OCRD (CardCode) VALUES ('C20000');
INSERT INTO OITM (ItemCode) VALUES ('A1001'), ('A1002'), ('FREIGHT');
INSERT INTO OSHP (TrnspCode, TrnspName) VALUES (1, 'Road Express'), (2, 'Air Post');
INSERT INTO CUFD (TableID, AliasID, TypeID) VALUES ('ORDR', 'WebComments', 'M'), ('ORDR', 'WebWeight', 'N');
