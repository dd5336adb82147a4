-- FIMP0001.mdb: the ASL of each municipality (folder "Path Archivi Personalizzazione").
-- sqlite3 FIMP0001.mdb < FIMP0001.sql
CREATE TABLE ASLREGION (CodIstatComune TEXT, ASL TEXT);
