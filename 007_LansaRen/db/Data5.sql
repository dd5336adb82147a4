-- Data5.mdb: the coding tables (folder "Path Applicativo").
-- sqlite3 Data5.mdb < Data5.sql
CREATE TABLE OPZIONI_COMBO (Area_Combo INT, Id_Combo INT, DESCRIZIONE_COMBO TEXT);
CREATE TABLE COMUNI_SISS (CD_COMUNE TEXT, DS_COMUNE TEXT);
CREATE TABLE Esenzioni (ID_Esenzione INT PRIMARY KEY, Codice TEXT, Codice_Farmaci TEXT, Codice_Prestazioni TEXT);
CREATE TABLE ICD9 (ID_ICD9 INT PRIMARY KEY, maicod TEXT, subcod TEXT, prog TEXT, descrizione TEXT);
CREATE TABLE Prestazioni (
    Id_Prestazione INT PRIMARY KEY,
    Prestazione_Descrizione TEXT,
    Prestazione_Abbreviata TEXT,
    PR_CODE_MW TEXT,
    Id_TipoBranca INT,
    ID_NOMENCLATORE INT
);
CREATE TABLE Tipo_Branca (ID_TipoBranca INT PRIMARY KEY, Codice_TipoBranca TEXT, Descrizione_TipoBranca TEXT);
CREATE TABLE NOMENCLATORI (ID_NOMENCLATORE INT PRIMARY KEY, VERSIONE_NOMENCLATORE TEXT);
CREATE TABLE NOMENCLATORI_REGIONE (ID_NOMENCLATORE INT, ID_REGIONE INT);
CREATE TABLE NOMENCLATORI_TIPO_BRANCA (ID_NOMENCLATORE INT, ID_TipoBranca INT, CODICE_BRANCA_NOMENCLATORE TEXT);
CREATE TABLE VacCatRischio (Codice TEXT, Code TEXT, Descrizione TEXT);
CREATE TABLE Vaccinazioni (id_vaccinazione INT PRIMARY KEY, Tipo TEXT, Codice TEXT, Descrizione_Vaccinazione TEXT);
