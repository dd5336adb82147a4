-- Venere.mdb: the doctor's archive of patients, their records and the practice program's events
-- (folder VENERE_PATH).
-- sqlite3 Venere.mdb < Venere.sql
CREATE TABLE Regioni (codreg TEXT, controllo TEXT);
CREATE TABLE ARCHIVIO (
    COD_PAZ INT PRIMARY KEY,
    COGNOME TEXT,
    NOME TEXT,
    SESSO TEXT,
    DATA_NASC DATETIME,
    PRIMASCEL DATETIME,
    TIPO_RICETTA TEXT,
    DESCR_ASL TEXT,
    lPrivato BIT,
    INDIRIZZO TEXT,
    CITTA TEXT,
    PROV TEXT,
    CAP TEXT
);
CREATE TABLE INF_GEN (
    COD_PAZ INT PRIMARY KEY,
    COD_FISC TEXT,
    LUOGO_NAS TEXT,
    DATA_REV DATETIME,
    MOTIVO_REV TEXT,
    TELEFONO TEXT,
    NUM_CELL TEXT,
    [E-MAIL] TEXT,
    STATO_CIV TEXT,
    SCOLARITA TEXT,
    PROFESSION TEXT
);
CREATE TABLE CRONPAT (COD_PAZ INT, COD_PAT INT, dInizioValidita DATETIME, Scadenza DATETIME, sProvenienza TEXT);
CREATE TABLE MALATTIE (codice TEXT, DESCR_TIPO TEXT);
CREATE TABLE PAZIENTI (
    Id_Paziente INT PRIMARY KEY,
    OscuramentoDati BIT,
    DomicilioIndirizzo TEXT,
    DomicilioCivico TEXT,
    DomicilioProv TEXT,
    DomicilioCitta TEXT,
    DomicilioCap TEXT
);
CREATE TABLE EVENTI_PRINCIPALE (
    Id_Eventi INT PRIMARY KEY,
    Id_Paziente INT,
    Id_Diagnosi INT,
    IUP TEXT,
    DataInserimento DATETIME,
    Note TEXT
);
CREATE TABLE EVENTI_DIAGNOSI (Id_Diagnosi INT PRIMARY KEY, Id_ICD INT, DescrizioneICD TEXT);
CREATE TABLE EVENTI_RICETTA (
    Id_Ricetta INT PRIMARY KEY,
    Id_Evento INT,
    Id_TipoEvento INT,
    Id_FlagTipoPrescrizione TINYINT,
    Id_Esenzione INT,
    Data DATETIME,
    TipoRicetta TEXT,
    CODICE_REGIONALE TEXT,
    NoteRicetta TEXT,
    TestoCasellaAltro TEXT,
    sPriorita TEXT,
    OscuramentoDati BIT,
    MotivoOscuramento TEXT,
    TSCLIENT_REGISTRATA BIT,
    IdRowGuid GUID
);
CREATE TABLE EVENTI_LIBERA (Id_Ricetta INT);
CREATE TABLE EVENTI_ESENZIONI (
    Id_Esenzione INT PRIMARY KEY,
    Id_Evento INT,
    Id_Patologia INT,
    Id_TblEsenzione INT,
    CodicessnNazionale TEXT,
    NumeroAutorizzazione TEXT,
    DESCRIZIONE TEXT,
    Provenienza TEXT,
    cod_pat INT,
    dInizioValidita DATETIME,
    Scadenza DATETIME,
    sProvenienza TEXT
);
CREATE TABLE EVENTI_FARMACI (
    Id_Farmaci INT PRIMARY KEY,
    Id_Ricetta INT,
    Id_Diagnosi INT,
    MinSan INT,
    CodMinSan TEXT,
    Pezzi INT,
    CodiceNota TEXT,
    Posologia TEXT
);
CREATE TABLE EVENTI_FARMACI_NOTE (
    id_farmaci_note INT,
    id_opzionegenerico INT,
    NoteSulFarmaco TEXT,
    motivonongenerico TEXT,
    codmotivonongenerico INT
);
CREATE TABLE EVENTI_PRESCRIZIONI (
    Id_Prescrizioni INT PRIMARY KEY,
    ID_Ricetta INT,
    ID_TblPrestazione INT,
    Descrizione TEXT,
    Cod_SSN TEXT,
    CodPacchetto TEXT,
    Ripetizioni INT,
    TipoAccesso TEXT,
    Nota TEXT
);
CREATE TABLE EVENTI_PRESCRIZIONI_INFO (Id_Prescrizioni INT, PrescrizioniKeyId TEXT, PrescrizioniKeyValue TEXT);
CREATE TABLE EVENTI_VACCINI (
    ID_Vaccini INT PRIMARY KEY,
    Id_Evento INT,
    ID_TipoVaccino INT,
    NomeProdotto TEXT,
    Lotto TEXT,
    CatRischio TEXT,
    AnnoCampagnaDa TEXT,
    AnnoCampagnaA TEXT,
    VaccASL BIT,
    ViaSomm TEXT,
    SitoSomm TEXT,
    ComplSomm TEXT,
    NumeroSomministrazione INT,
    Note TEXT,
    IdRowGuid GUID
);
CREATE TABLE EVENTI_INPS (ID_INPS INT PRIMARY KEY, Id_Evento INT, Id_TipoEvento INT, IdRowGuid GUID);
CREATE TABLE CertificatiINPS (
    IdInps INT PRIMARY KEY,
    DataInizioPrognosi DATETIME,
    DataFinePrognosi DATETIME,
    ID_TIPO_VISITA_INPS INT,
    Agevolazioni TEXT,
    Trauma BIT,
    GiornataLavorata BIT,
    ReperibilitaNome TEXT,
    ReperibilitaIndirizzo TEXT,
    ReperibilitaCivico TEXT,
    ReperibilitaCap TEXT,
    ReperibilitaCitta TEXT,
    ReperibilitaProv TEXT
);
CREATE TABLE EVENTI_INAIL (
    Id_Inail INT PRIMARY KEY,
    Id_Evento INT,
    Id_TipoEvento INT,
    DataRilascio DATETIME,
    DataAbbandono DATETIME,
    OraAbbandono DATETIME,
    DataTermine DATETIME,
    GiorniPrognosi SMALLINT,
    NoteReferti TEXT,
    EsamiNecessari TEXT,
    Osservazioni TEXT,
    Postumi TEXT,
    PericoloVita BIT,
    InvaliditaPermanente BIT,
    OspedaleRicovero TEXT
);
CREATE TABLE ESAME_OB (COD_PAZ INT, TIPO_DATI TEXT, DATI_PAZ TEXT, DATA_REG DATETIME);
CREATE TABLE ESA_OB (COD_PAZ INT, DATA_OB DATETIME, PRESMAX DOUBLE, PRESMIN DOUBLE);
CREATE TABLE FARM_TERAPIE (COD_PAZ INT, CODSPE INT, DATA_INIZIO DATETIME, DATA_FINE DATETIME, POSOLOGIA TEXT);
CREATE TABLE PROBLEMS (COD_PAZ INT, DESCR_MAL TEXT, CodICDSospetto TEXT, STATO_PROBL INT, DataInizio DATETIME, DataChiusura DATETIME);
CREATE TABLE VISITAPROBL (COD_PAZ INT, DATAREG DATETIME, IDTIPO INT, ID_PROBL INT, PROBLEMA TEXT, sOwnerUid TEXT);
CREATE TABLE RIEPIL (
    COD_PRE INT PRIMARY KEY,
    COD_PAZ INT,
    TIPO INT,
    MINSAN INT,
    DA_PRE DATETIME,
    COD_DIA TEXT,
    DIAGNOSI TEXT,
    NUM_CONF INT,
    NOTA_CUF TEXT,
    POSOLOGIA TEXT,
    bNonSostituibile BIT,
    motivoNonSost TEXT
);
CREATE TABLE Riepil2 (
    COD_RIE INT PRIMARY KEY,
    CODICE TEXT,
    CODICE2 TEXT,
    ESAME TEXT,
    sCodBranca TEXT,
    DATA_EFF DATETIME,
    UNITA TEXT,
    UNITA_MIS TEXT
);
CREATE TABLE SUGGERIT (COD_PRE INT PRIMARY KEY, sPriorita TEXT, OSPEDAL BIT);
CREATE TABLE RIEPIL3 (CODICE INT PRIMARY KEY, DESCR TEXT);
CREATE TABLE CERT_INPS (
    COD_PRE INT PRIMARY KEY,
    DATA_MAL DATETIME,
    DATA_PROGN DATETIME,
    DIAGNOSI TEXT,
    sProblema TEXT,
    sCodProbl TEXT,
    Agevolazione TEXT,
    Trauma BIT,
    GiornLavorata BIT,
    repNome TEXT,
    reperibilita TEXT,
    repCivico TEXT,
    repCAP TEXT,
    repCitta TEXT,
    repProv TEXT
);
CREATE TABLE CERT_INAIL (
    COD_PRE INT PRIMARY KEY,
    data_cert DATETIME,
    dAbbLavo DATETIME,
    dRiprLavo DATETIME,
    nTipoInail INT,
    sDiagnosi TEXT,
    sNoteAgg TEXT,
    sEsamSpec TEXT,
    sOsservaz TEXT,
    sPostumi TEXT,
    lPericolo BIT,
    lInvalidita BIT,
    sPresso TEXT
);
CREATE TABLE ANTINFLUENZA (
    COD_PAZ INT,
    IdRowGuid GUID,
    data_ins DATETIME,
    data_somm DATETIME,
    motivo SMALLINT,
    lFornitoAsl BIT,
    CodSanVac TEXT,
    iDose INT,
    iCompletam INT,
    iViaSomm INT,
    iSito INT,
    sNote TEXT,
    sSerieLott TEXT,
    dCampagnDA DATETIME,
    dCampagnA DATETIME,
    dRendicont DATETIME
);
CREATE TABLE PAZVAC (
    COD_PAZ INT,
    IdRowGuid GUID,
    codice TEXT,
    datavac DATETIME,
    data_somm DATETIME,
    motivo SMALLINT,
    lFornitoAsl BIT,
    CodSanVac TEXT,
    iDose INT,
    iCompletam INT,
    iViaSomm INT,
    iSito INT,
    sNote TEXT,
    sSerieLott TEXT,
    dCampagnDA DATETIME,
    dCampagnA DATETIME,
    dRendicont DATETIME
);
