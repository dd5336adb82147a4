-- PROFB000.mdb: the users of Infantia / Profim and their settings (folder "Path Archivi Base").
-- sqlite3 PROFB000.mdb < PROFB000.sql
CREATE TABLE UTENTI (
    Rec_Id INT PRIMARY KEY,
    nRecIdExt INT,
    idRowGuid GUID,
    codice_ut TEXT,
    sLivello TEXT,
    sNomeUten TEXT,
    sCognUten TEXT,
    sCodFisc TEXT,
    sRegione TEXT,
    sCodRegAsl TEXT,
    sLuogoStud TEXT
);
CREATE TABLE SETTINGS (sCodUtente TEXT, sCategoria TEXT, sChiave TEXT, sValore TEXT);
