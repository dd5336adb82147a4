using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization.Json;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Runtime.Serialization;
using System.Diagnostics.Contracts;
using valvivex.Integra.Model.AttiClinici.Prescrizione;
using valvivex.Integra.Model.Entita;
using System.Data;
using System.Data.SqlClient;
using valvivex.Integra.Model.Soggetti;
using valvivex.Integra.Model.AttiClinici.Partecipanti;
using valvivex.Integra.Model.Liste;
using valvivex.Integra.Model.CustomTypes;
using System.Collections;

namespace LansaRen.DALVenere
{
    /// <summary>
    /// Error whose message is looked up by enum name in an embedded resource set and prefixed with
    /// that name.
    /// </summary>
    public class DALException : Exception
    {
        private String _code;

        /// <summary>
        /// Holds the enum member name, so renaming a member changes the code reported and breaks
        /// its resource lookup.
        /// </summary>
        [DataMember]
        public string Code
        {
            get
            {
                return this._code;
            }

        }

        [DataMember]
        public override string Message
        {
            get
            {
                // With code INTDAL_02060 and message "Errore", this gives "[INTDAL_02060] Errore".
                return string.Format("[{0}] {1}", this._code, base.Message);
            }
        }

        // Name of the external resource file holding the messages.
        static readonly String ExternalExceptionResourceName = "ExceptionMessages";

        // Cache resource manager (singleton) for each file in memory cache
        static IDictionary<Type, ResourceManager> _cacheResources = new Dictionary<Type, ResourceManager>();

        /// <summary>
        /// Constructor for new instance of <c>DALException</c> class
        /// </summary>
        /// <param name="code"><c>enum</c> ExceptionCode</param>
        /// <param name="paramsDescr">Param array</param>
        public DALException(System.Enum code, params String[] paramsDescr)
            : base(
               string.Format(DecodeException(code), paramsDescr)
               )
        {
            // Set after the base constructor has formatted the message; Message reads it only when
            // asked, so the prefix is in place by then.
            this._code = code.ToString();
        }

        /// <summary>
        /// Constructor for new instance of <c>DALException</c> class with inner exception.
        /// </summary>
        /// <param name="innerException">The inner exception</param>
        /// <param name="code"><c>enum</c> ExceptionCode</param>
        /// <param name="paramsDescr">Param array</param>
        public DALException(Exception innerException, System.Enum code, params String[] paramsDescr)
            : base(
               string.Format(DecodeException(code), paramsDescr)
               , innerException)
        {
            // Stored as the enum name, the same key used to find the message text.
            this._code = code.ToString();
        }

        /// <summary>
        ///  This method decode the code.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <returns>Returns decode message.</returns>
        static String DecodeException(System.Enum code)
        {
            // Resources are found per enum type, so each enum needs its own resource file in its
            // own namespace.
            ResourceManager objResourceManager = GetResource(code.GetType());

            // Messages are always read in Italian whatever the current culture. A missing key
            // returns null, and formatting null in the constructor throws instead of building this
            // exception.
            String exMsg = objResourceManager.GetString(code.ToString(), System.Globalization.CultureInfo.GetCultureInfo("it-IT"));
            return exMsg;
        }

        /// <summary>
        /// Gets the resource.
        /// </summary>
        /// <returns></returns>
        private static ResourceManager GetResource(Type type)
        {
            ResourceManager objResourceManager = null;

            // The shared dictionary is locked, so concurrent first use of a type from several
            // threads creates and stores one manager.
            lock (_cacheResources)
            {
                _cacheResources.TryGetValue(type, out objResourceManager);
                if (objResourceManager == null)
                {
                    objResourceManager = CreateResourceManager(type);
                    // Stored only on a miss, so each type gets one manager for the life of the
                    // process.
                    _cacheResources.Add(type, objResourceManager);
                }
            }

            return objResourceManager;
        }

        /// <summary>
        /// Creates the resource manager.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        private static ResourceManager CreateResourceManager(Type type)
        {
            // The resource must be embedded in the assembly that declares the enum, not
            // necessarily this one.
            Assembly currentAssembly = Assembly.GetAssembly(type);
            // For a nested enum this uses the declaring namespace, so ExceptionCode resolves to
            // LansaRen.DALVenere.ExceptionMessages.
            String resourceFileName = string.Format("{0}.{1}", type.Namespace, ExternalExceptionResourceName);
            return new ResourceManager(resourceFileName, currentAssembly);
        }

        /// <summary>
        /// Codici delle eccezioni
        /// </summary>
        public enum ExceptionCode 
        {
            /// <summary>
            /// Parametri non settati
            /// </summary>
            INTDAL_02000 = 0,
            /// <summary>
            /// Deserializzazione non riuscita
            /// </summary>
            INTDAL_02010 = 1,
            /// <summary>
            /// Checkout non possibile
            /// </summary>
            INTDAL_02020 = 2,
            /// <summary>
            /// Checkin non possibile
            /// </summary>
            INTDAL_02030 = 3,
            /// <summary>
            /// Cancellazione non possibile
            /// </summary>
            INTDAL_02040 = 4,
            /// <summary>
            /// Errore nell'ottenimento delle prescrizioni specialistiche
            /// </summary>
            INTDAL_02050 = 5,
            /// <summary>
            /// Errore nell'ottenimento delle prestazioni aggiuntive
            /// </summary>
            INTDAL_02060 = 6,
            /// <summary>
            /// Errore nell'ottenimento delle anamnesi fisiologiche
            /// </summary>
            INTDAL_02070 = 7,
            /// <summary>
            /// Modello non trovato
            /// </summary>
            INTDAL_02080 = 8,
            /// <summary>
            /// Errore nell'ottenimento del tipo PPIP
            /// </summary>
            INTDAL_02090 = 9,
            /// <summary>
            /// Errore nell'ottenimento delle prestazioni extra
            /// </summary>
            INTDAL_02100 = 10,
            /// <summary>
            /// Errore nell'ottenimento delle abitudini di vita
            /// </summary>
            INTDAL_02110 = 11,
            /// <summary>
            /// Errore nell'ottenimento delle anamnesi neonatali
            /// </summary>
            INTDAL_02120 = 12,
            /// <summary>
            /// Errore nell'ottenimento dei certificati vari ENEL
            /// </summary>
            INTDAL_02130 = 13,
            /// <summary>
            /// Errore nell'ottenimento dei certificati vari generici
            /// </summary>
            INTDAL_02140 = 14,
            /// <summary>
            /// Errore nell'ottenimento dei certificati anamnestici
            /// </summary>
            INTDAL_02150 = 15,
            /// <summary>
            /// Errore nell'ottenimento dei protocolli
            /// </summary>
            INTDAL_02160 = 16,
            /// <summary>
            /// Errore nell'ottenimento delle misurazioni ausiologiche
            /// </summary>
            INTDAL_02170 = 17,
            /// <summary>
            /// Errore nell'ottenimento dei dati antropometrici
            /// </summary>
            INTDAL_02180 = 18,
            /// <summary>
            /// Errore nell'ottenimento delle vaccinazioni
            /// </summary>
            INTDAL_02190 = 19,
            /// <summary>
            /// Errore nell'ottenimento delle allergie
            /// </summary>
            INTDAL_02200 = 20,
            /// <summary>
            /// Errore nell'ottenimento delle altre misurazioni
            /// </summary>
            INTDAL_02210 = 21,
            /// <summary>
            /// Errore nell'ottenimento delle anamnesi familiari
            /// </summary>
            INTDAL_02220 = 22,
            /// <summary>
            /// Errore nell'ottenimento delle analisi cliniche ambulatoriali
            /// </summary>
            INTDAL_02230 = 23,
            /// <summary>
            /// Errore nell'ottenimento dei medicinali prescritti
            /// </summary>
            INTDAL_02240 = 24,
            /// <summary>
            /// Errore nell'ottenimento della memoria clinica delle patologie
            /// </summary>
            INTDAL_02250 = 25,
            /// <summary>
            /// Errore nell'ottenimento del giudizio clinico
            /// </summary>
            INTDAL_02260 = 26,
            /// <summary>
            /// Errore nell'ottenimento delle pratiche chirurgiche
            /// </summary>
            INTDAL_02270 = 27,
            /// <summary>
            /// Errore nell'ottenimento delle parenti trapassati
            /// </summary>
            INTDAL_02280 = 28,
            /// <summary>
            /// Errore nell'ottenimento del parametri fisici
            /// </summary>
            INTDAL_02290 = 29,
            /// <summary>
            /// Errore in ricerca prescrizioni specialistiche
            /// </summary>
            INTDAL_02300 = 30,
            /// <summary>
            /// Errore in ricerca prescrizioni farmaceutiche
            /// </summary>
            INTDAL_02310 = 31,
            /// <summary>
            /// Errore in ricerca prescrizioni farmaceutiche, farmaco futuro non trovato
            /// </summary>
            INTDAL_02320 = 32,
            /// <summary>
            /// Errore in ricerca prescrizioni farmaceutiche, farmaco futuro non trovato
            /// </summary>
            INTDAL_02321 = 33,
            /// <summary>
            /// Errore in ricerca prescrizioni materiale sanitario, materiale sanitario non trovato
            /// </summary>
            INTDAL_02330 = 34,
            /// <summary>
            /// Errore in ricerca prescrizioni dietetiche
            /// </summary>
            INTDAL_02340 = 35,
            /// <summary>
            /// Errore in ricerca prescrizioni dietetiche, dieta futura non trovata
            /// </summary>
            INTDAL_02341 = 36,
            /// <summary>
            /// Errore in ricerca prescrizioni dietetiche, tipo dieta non trovata
            /// </summary>
            INTDAL_02342 = 37,
            /// <summary>
            /// Errore in ricerca prescrizioni dietetiche, farmaco futuro non trovato
            /// </summary>
            INTDAL_02343 = 38,
            /// <summary>
            /// Errore in ricerca prescrizioni dietetiche, misura di dieta non trovata
            /// </summary>
            INTDAL_02344 = 39,
            /// <summary>
            /// Errore in ricerca altri trapassati
            /// </summary>
            INTDAL_02350 = 40,
            /// <summary>
            /// Errore in ricerca prestazioni extra
            /// </summary>
            INTDAL_02360 = 41,
            /// <summary>
            /// Errore in ricerca prestazioni extra che non sono contributi
            /// </summary>
            INTDAL_02370 = 42
        }
    }
}

namespace LansaRen.DALVenere
{
    /// <summary>
    /// Reads extra services and regional fee codes from the practice databases.
    /// </summary>
    public class PrestazioniExtraDALC
    {
        internal List<PrestazioneExtra> GetPrestazioniExtra(DateTime DataInizio, DateTime DataFine, Medico medico)
        {
            List<PrestazioneExtra> PrestazioniExtraList = new List<PrestazioneExtra>();
            // Dates are compared as yyyyMMdd text, so the range is inclusive by whole day and the
            // time part is ignored on both sides. Only summary rows of type 9 are read.
            string sqlstr = "SELECT Riepil2.CODICE, Riepil2.COD_RIE, Riepil2.dRendicont, RIEPIL.COD_PAZ, RIEPIL.DA_PRE, RIEPIL.COD_DIA, RIEPIL.DIAGNOSI, INF_GEN.COD_FISC, ARCHIVIO.COGNOME, ARCHIVIO.NOME,ARCHIVIO.DATA_NASC, ARCHIVIO.COD_ASL, ARCHIVIO.SESSO, ARCHIVIO.PRIMASCEL, INF_GEN.DATA_REV, INF_GEN.[E-MAIL], INF_GEN.PREFISSO,INF_GEN.TELEFONO, INF_GEN.PREF_CELL, INF_GEN.NUM_CELL, INF_GEN.LUOGO_NAS, ARCHIVIO.CITTA, ARCHIVIO.INDIRIZZO, INF_GEN.MOTIVO_REV,INF_GEN.STATO_CIV, ARCHIVIO.NUM_TES FROM (((RIEPIL INNER JOIN Riepil2 ON RIEPIL.MINSAN = Riepil2.COD_RIE) INNER JOIN ARCHIVIO ON RIEPIL.COD_PAZ = ARCHIVIO.COD_PAZ) INNER JOIN INF_GEN ON ARCHIVIO.COD_PAZ = INF_GEN.COD_PAZ) WHERE(RIEPIL.TIPO = 9) AND FORMAT(RIEPIL.DA_PRE,'yyyyMMdd') >= @dateFrom AND FORMAT(RIEPIL.DA_PRE,'yyyyMMdd') <= @dateTo ";

            // Newest services come first in the returned list.
            sqlstr += " ORDER BY RIEPIL.DA_PRE DESC";


            IDataReader dr = null;
            try
            {
                string sqlstrTmp = sqlstr;

                // OleDb binds parameters by position, not name, so they must stay in the order the
                // placeholders appear in the query.
                dr = Utils.ExecuteReader(sqlstrTmp, Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE),
                    new List<IDbDataParameter>()
                    {
                        new System.Data.OleDb.OleDbParameter("@dateFrom", DataInizio.ToString("yyyyMMdd")),
                        new System.Data.OleDb.OleDbParameter("@dateTo", DataFine.ToString("yyyyMMdd"))
                    });

                //Cache comuni
                Dictionary<string, Comune> comuni = new Dictionary<string, Comune>();

                while (dr.Read())
                {
                    // The decoded service is the base object; its code, ID and date are then
                    // overwritten with values from this row.
                    PrestazioneExtra prestazione = Codifiche.DecodificaPrestazioneExtra(Utils.GetValueOrDefault<string>(dr, "CODICE"), "16");
                    prestazione.CodicePrestazione = Utils.GetValueOrDefault<string>(dr, "CODICE");
                    // COD_RIE is read as an integer and turned into text to form the identifier.
                    prestazione.AddID(Utils.GetValueOrDefault<int>(dr, "COD_RIE").ToString(), valvivex.Integra.Model.Entita.CodeSystemName.IUD);
                    prestazione.DataCreazione = Utils.GetValueOrDefault<DateTime>(dr, "DA_PRE");
                    string CodDiagnosi = Utils.GetValueOrDefault<string>(dr, "COD_DIA");
                    // A diagnosis is attached only when a code is present; a description with no
                    // code is dropped.
                    if (!string.IsNullOrEmpty(CodDiagnosi))
                    {
                        prestazione.Problemi.Add(new Problema(CodDiagnosi, Utils.GetValueOrDefault<string>(dr, "DIAGNOSI")));
                    }
                    var paziente = new Paziente();
                    // The tax code is the only patient identifier exported, even when it is empty.
                    paziente.IDs.Add(new ID(Utils.GetValueOrDefault<string>(dr, "COD_FISC"), CodeSystemName.MEFCF, string.Empty));
                    paziente.Cognome = Utils.GetValueOrDefault<string>(dr, "COGNOME");
                    paziente.Nome = Utils.GetValueOrDefault<string>(dr, "NOME");
                    paziente.Sesso = Utils.GetValueOrDefault<string>(dr, "SESSO");
                    paziente.DataNascita = Utils.GetValueOrDefault<DateTime>(dr, "DATA_NASC");
                    var codComune = Utils.GetValueOrDefault<string>(dr, "LUOGO_NAS");
                    if (!string.IsNullOrEmpty(codComune))
                    {
                        Comune comune = null;
                        // A failed decode is cached too, so the same code is not tried again
                        // within this call.
                        if (!comuni.ContainsKey(codComune))
                        {
                            comune = Codifiche.DecodificaComune(codComune);
                            comuni.Add(codComune, comune);
                        }
                        else
                        {
                            comune = comuni[codComune];
                        }
                        paziente.ComuneNascita = comune;
                    }
                    // Partecipanti
                    Partecipante DestinatarioPart = new Partecipante(RuoloPartecipazione.SOGGETTO, paziente);
                    PartecipantiCollection partecipanti = new PartecipantiCollection();
                    partecipanti.Add(DestinatarioPart);
                    prestazione.Partecipanti = partecipanti;
                    // Every row read here is marked as a contribution, whatever the decoded type.
                    prestazione.Tipo = TipoPrestazioneExtra.Contributo;
                    PrestazioniExtraList.Add(prestazione);
                }
                return PrestazioniExtraList;
            }
            finally
            {
                // Runs even when reading or decoding throws, so the reader is closed on every
                // path.
                Utils.CloseReader(dr);
            }

        }

        /// <summary>
        /// The codProdotto argument is never used; the query always returns all rows of convention
        /// type 1, ordered by regional code.
        /// </summary>
        internal List<PrestazioneExtra> GetTipoPPIP(string codProdotto)
        {
            var strCmd = "SELECT sCodInt, sCodPresta, sDesPresta FROM PrestAgReg WHERE nTipoConv = 1 ORDER BY sCodInt";
            System.Data.IDataReader dr = null;
            try
            {
                var PrestazioniPPIP = new List<PrestazioneExtra>();
                dr = Utils.ExecuteReader(strCmd, Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK), null);
                while (dr.Read())
                {
                    var CodVenere = Utils.GetValueOrDefault<string>(dr, "sCodPresta");
                    var CodRegione = Utils.GetValueOrDefault<string>(dr, "sCodInt");
                    var DescRegione = Utils.GetValueOrDefault<string>(dr, "sDesPresta");
                    // Rows with any null field are skipped before trimming so Trim cannot fail on
                    // null.
                    if (CodRegione != null && DescRegione != null && CodVenere != null)
                    {
                        CodRegione = CodRegione.Trim();
                        DescRegione = DescRegione.Trim();
                        CodVenere = CodVenere.Trim();
                        // Blank or whitespace-only values count as missing and skip the row.
                        if (CodRegione != string.Empty && DescRegione != string.Empty && CodVenere != string.Empty)
                        {
                            var PrestazionePPIP = new PrestazioneExtra();
                            PrestazionePPIP.CodicePrestazione = CodRegione;
                            // The practice code becomes the ID and the regional description is
                            // stored with it.
                            PrestazionePPIP.AddID(CodVenere, CodeSystemName.NONSPECIFICATO, DescRegione);
                            PrestazioniPPIP.Add(PrestazionePPIP);
                            
                        }
                    }
                }
                return PrestazioniPPIP;
            }
            finally
            {
                Utils.CloseReader(dr);
            }
        }
    }
}
