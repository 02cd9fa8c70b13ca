-- Stand-in for a SAP Business One company database (the DI API stand-in's <CompanyDB>.db, see Company.cs): only the
-- tables and columns the stand-in reads. OUSR: users who may log in (PASSWORD in plain text here); OCRD: business
-- partners (customers); OITM: items; OSHP: shipping types (carriers), queried by AdaptorSAPB185 through a Recordset; CUFD: the
-- user-defined fields of a table (TypeID A alphanumeric, M memo, N numeric, D date, B amount).
CREATE TABLE OUSR (USER_CODE TEXT PRIMARY KEY, PASSWORD TEXT NOT NULL);
CREATE TABLE OCRD (CardCode TEXT PRIMARY KEY);
CREATE TABLE OITM (ItemCode TEXT PRIMARY KEY);
CREATE TABLE OSHP (TrnspCode INTEGER PRIMARY KEY, TrnspName TEXT NOT NULL);
CREATE TABLE CUFD (TableID TEXT NOT NULL, AliasID TEXT NOT NULL, TypeID TEXT NOT NULL, PRIMARY KEY (TableID, AliasID));
