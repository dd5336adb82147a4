-- Ven_Work.mdb: the practice program's working tables: towns, drugs, exemptions, codings
-- (folder "Path Applicativo").
-- sqlite3 Ven_Work.mdb < Ven_Work.sql
CREATE TABLE CODICE (CITTA TEXT, CAP TEXT, PROVINCIA TEXT, CODCITTA TEXT, COD_ISTAT TEXT);
CREATE TABLE DENOMASL (sCodAsl TEXT, sDescriz TEXT);
CREATE TABLE MotiviRevoca (Codice TEXT, descr TEXT);
CREATE TABLE ESENTI_NEW (CODICE INT, CodOms TEXT, REGIONI TEXT, patologia TEXT);
CREATE TABLE ICD9 (cod TEXT, des TEXT);
CREATE TABLE ATC (ATC TEXT, descriz TEXT);
CREATE TABLE SPEFAR (codspe INT, codsan TEXT, specialita TEXT, ATC TEXT);
CREATE TABLE SPEFAR2 (codspe INT, codsan TEXT, specialita TEXT, ATC TEXT);
CREATE TABLE SPEFAR3 (codspe INT, codsan TEXT, specialita TEXT, ATC TEXT);
CREATE TABLE SPEFAR4 (codspe INT, codsan TEXT, specialita TEXT, ATC TEXT);
CREATE TABLE FARM_PER (codspe INT, codsan TEXT, specialita TEXT, ATC TEXT);
CREATE TABLE DCI (coddci TEXT, ATC TEXT);
CREATE TABLE Pronfarm (pf_codfar TEXT, id_parti INT, pf_grpequiv TEXT);
CREATE TABLE Parti (id_parti INT, tb_codpar TEXT, tb_despar TEXT);
CREATE TABLE grpequiv (tb_codgrpequiv TEXT, tb_desgrpequiv TEXT);
CREATE TABLE DatiASL (CodProd TEXT, CodRegASL TEXT, Part_1 TEXT, Part_2 TEXT, Part_3 TEXT, Part_4 TEXT, Part_5 TEXT);
CREATE TABLE DatiReg (CodProd TEXT, CodReg TEXT, Part_1 TEXT, Part_2 TEXT, Part_3 TEXT, Part_4 TEXT, Part_5 TEXT);
CREATE TABLE PartAgg (CodProd TEXT, Part_1 TEXT, Part_2 TEXT, Part_3 TEXT, Part_4 TEXT, Part_5 TEXT);
CREATE TABLE RegioniASL (
    CodRegASL TEXT, CodISTAT TEXT, EleAtt TEXT,
    Part_DisDir_1 TEXT, Part_DisDir_2 TEXT, Part_DisDir_3 TEXT, Part_DisDir_4 TEXT, Part_DisDir_5 TEXT,
    Part_DisDir_6 TEXT, Part_DisDir_7 TEXT, Part_DisDir_8 TEXT, Part_DisDir_9 TEXT, Part_DisDir_10 TEXT,
    Part_DPC_1 TEXT, Part_DPC_2 TEXT, Part_DPC_3 TEXT, Part_DPC_4 TEXT, Part_DPC_5 TEXT,
    Part_DPC_6 TEXT, Part_DPC_7 TEXT, Part_DPC_8 TEXT, Part_DPC_9 TEXT, Part_DPC_10 TEXT
);
CREATE TABLE DEFCAMPI (tiporec TEXT, Descrizione TEXT, offset DOUBLE, lunghezza DOUBLE, tabrifer TEXT);
CREATE TABLE ANAMNESI (tipo TEXT, codice TEXT, descr TEXT);
CREATE TABLE ALLERGIE (tipo TEXT, codice TEXT, descr TEXT);
CREATE TABLE STATOCIV (codice TEXT, descr TEXT);
CREATE TABLE SCOLAR (codice TEXT, descr TEXT);
CREATE TABLE PROFES (codice TEXT, descr TEXT);
CREATE TABLE TAB_BRANCHE (codice TEXT, descri TEXT);
CREATE TABLE TipoVisita (IdTipo INT, codice TEXT, descr_tipo TEXT);
CREATE TABLE Motivi_Antinfluenzale (Tipo INT, Codice INT, descrizione TEXT);
CREATE TABLE Vacciz (Codice INT, Descr TEXT, Atc TEXT, cod_reg TEXT);
CREATE TABLE TabVaccCatRis (Codice INT, Descrizione TEXT);
CREATE TABLE PrestAgReg (sCodInt TEXT, nCodRegion INT, sCodPresta TEXT, sDesPresta TEXT, nTipoConv INT);
