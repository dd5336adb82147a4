-- Data3.mdb: the practice's users and their printers (folder "Path Applicativo").
-- sqlite3 Data3.mdb < Data3.sql
CREATE TABLE UTENTE (
    Id_Medico INT PRIMARY KEY,
    Id_TipoMedico INT,
    Id_MedicoProprietario INT,
    PathArchivio TEXT,
    CognomeNome TEXT,
    CodiceFiscale TEXT,
    Id_SSNRegione INT,
    NumeroASL TEXT,
    NumeroConvenzioneSSN TEXT,
    Email TEXT,
    Telefono TEXT,
    PEC TEXT
);
CREATE TABLE Stampanti (
    Id_Medico INT,
    TipoStampante INT,
    StampanteNome TEXT,
    FoglioNome TEXT,
    CassettoNome TEXT,
    FoglioOrientamento TINYINT
);
