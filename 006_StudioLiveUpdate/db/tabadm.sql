-- tabadm of Phronesis: the practice's users (codice, tipo 0 or 1 a physician, 2 a substitute,
-- else a secretary), read through the "DBISAM 4 ODBC Driver"; for its stand-in, PostgreSQL, found
-- through libpq's environment:
-- psql -f tabadm.sql
CREATE TABLE tabadm (
    codice INTEGER PRIMARY KEY,
    idrowguid VARCHAR(38),
    nome VARCHAR(40),
    cognome VARCHAR(40),
    codfis VARCHAR(16),
    asl VARCHAR(10),
    tipo SMALLINT
);
