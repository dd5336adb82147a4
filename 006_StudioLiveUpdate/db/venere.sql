-- venere.mdb of Venere, in the physician's folder: the practice's region (the row marked 'X').
-- sqlite3 venere.mdb < venere.sql
CREATE TABLE Regioni (codistat TEXT, controllo TEXT);
