-- MelredexReg.mdb: the registration of Infantia / Profim, serial numbers and subscription
-- (folder "Path Registry").
-- sqlite3 MelredexReg.mdb < MelredexReg.sql
CREATE TABLE FIMEREGAPP (fld_003 TEXT, fld_008 TEXT, fld_012 TEXT, fld_013 TEXT, fld_014 TEXT);
CREATE TABLE FIMEREGEXT (Rec_Id INT PRIMARY KEY, fld_011 TEXT);
