-- utenti.mdb of Venere: the group's physicians (folder VENERE_WORK) and, in each physician's own
-- folder (percorso), the physician.
-- sqlite3 utenti.mdb < utenti.sql
CREATE TABLE Medici_Gruppo (cod_smi INT PRIMARY KEY, percorso TEXT, idRowGuid GUID);
CREATE TABLE Medico (cod_smi INT PRIMARY KEY, nome TEXT, cognome TEXT, NOMIN TEXT, CodFis TEXT, codice_asl INT);
