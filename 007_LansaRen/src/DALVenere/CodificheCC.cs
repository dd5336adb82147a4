/*
 * Translates between the codes stored in the clinical databases and the model's types. Most
 * members run a parameterised OleDb query against a connection string picked through
 * Utils.GetConnectionString, read the first matching row or scalar, and wrap the value in a
 * string, an ID, a Problema or an enum member. Others are plain switch tables that map stored
 * numbers or letters to enum members or Italian labels. Most lookups log failures through
 * Utils.ErrorLogger and return an empty string, an empty ID or null instead of throwing, but the
 * scalar casts for prescription types and the reader methods without a try let errors reach the
 * caller. The branch lookups come in pairs, one opening its own connection and a Static twin using
 * a connection the caller passes in, and the regional variants fall back to the plain ones when no
 * nomenclator or regional row is found.
 */
using valvivex.Integra.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using valvivex.Integra.Model.Entita;
using valvivex.Integra.Model.CustomTypes;
using valvivex.Integra.Model.AttiClinici.CertificatiINAIL;
using valvivex.Integra.Model.AttiClinici.CertificatiINPS;

namespace LansaRen.DALVenere
{
    internal static class CodificheCC
    {
        #region direct codify
        /// <summary>
        /// Each member's number is the Area_Combo value searched in OPZIONI_COMBO.
        /// DecodificaOpzioneCombo casts the member to int and passes it straight to
        /// DecodificaLista, so renumbering a member changes which rows are read. Numbers in the
        /// gaps, such as 19, 20 or 22, have no member here.
        /// </summary>
        internal enum AreaOpzioneCombo
        {
            Professione = 0,
            StatoCivile = 1,
            Parentela = 2,
            MotivoRevoca = 3,
            RitmoCiclo = 4, // mestruo
            FlussoCiclo = 5, // mestruo
            Appetito = 6, // anamnesi fisiologica
            Alvo = 7, // anamnesi fisiologica
            Diuresi = 8, // anamnesi fisiologica
            Digestione = 9, // anamnesi fisiologica
            Sonno = 10, // anamnesi fisiologica
            Nascita = 11,
            Parto = 12,
            Istruzione = 13,
            StrutturaScheletrica = 14,
            TipologiaAssistito = 15,
            Allattamento = 16,
            GruppoSanguigno = 17,
            ServizioMilitare = 18,
            TipoContraccettivo = 21,
            DatiFumo = 27,
            AttivitaFisica = 28,
            CapacitaMotoria = 31
        }

        /// <summary>
        /// Specialistica and Specialistica_Lab both have value 1, so they are one value at run
        /// time. A switch can list only one of them, and converting 1 back to a name cannot tell
        /// them apart. Sconosciuta is -1, outside the range of the real types, which start at 0.
        /// </summary>
        internal enum TipoPrescrizioneEnum
        {
            Sconosciuta = -1,
            Farmaceutica = 0,
            Specialistica = 1,
            Specialistica_Lab = 1,
            Specialistica_Altre = 2,
        }

        /// <summary>
        /// Only the first two values are explicit and the rest count on from 3, so Familiare is 4,
        /// Ginecologica 5 and AbitudiniVita 6. Inserting a member after Fisiologica would shift
        /// those three.
        /// </summary>
        internal enum TipoEsameOb
        {
            Neonatale = 2,
            Fisiologica = 3,
            Familiare,
            Ginecologica,
            AbitudiniVita
        }

        /// <summary>
        /// The values are not in declaration order: Segretaria is 1, SegretariaDiGruppo 2 and
        /// Sostituto 3. Any code that turns these members into numbers gets these values, not their
        /// position in the list.
        /// </summary>
        internal enum TipoMedicoEnum
        {
            Titolare = 0,
            Sostituto = 3,
            Segretaria = 1,
            SegretariaDiGruppo = 2,
        }

        #endregion

        #region privati
        /// <summary>
        /// Looks up one option description by area and option id. It returns an empty string when
        /// no row matches or the query fails; a failure is logged.
        /// </summary>
        static private string DecodificaLista(int Id_Area, int Id_Combo)
        {
            // Starts empty, so a missing row and a failed query both give the same empty
            // description.
            string _descrizioneCombo = string.Empty;
            // Declared null outside the try so the finally block can tell whether ExecuteReader
            // ever returned a reader.
            IDataReader _rid = null;

            try
            {
                IList<IDbDataParameter> _plist = new List<IDbDataParameter>();
                // OleDb binds parameters by position rather than by name, so the two Add calls
                // must stay in the same order as @Area_Combo and @Id_Combo in the query.
                string _sqlQuery = "SELECT * From OPZIONI_COMBO WHERE Area_Combo = @Area_Combo AND Id_Combo = @Id_Combo";
                _plist.Add(new OleDbParameter("Area_Combo", Id_Area));
                _plist.Add(new OleDbParameter("Id_Combo", Id_Combo));
                _rid = Utils.ExecuteReader(_sqlQuery, Utils.GetConnectionString(Utils.TipoDbVenere.Data5), _plist);
                // Only the first matching row is read, and any further rows for the same area and
                // id are ignored.
                if (_rid.Read())
                {
                    _descrizioneCombo = Utils.GetValueOrDefault<string>(_rid, "DESCRIZIONE_COMBO");
                }
            }
            catch (Exception _ex)
            {
                // The exception is logged and not rethrown, so the caller sees only the empty
                // description.
                Utils.ErrorLogger(_ex);
            }

            finally
            {
                // Runs on the normal path and after the catch alike, and releases the reader when
                // the query succeeded. A reader that is already closed is left alone.
                if (_rid != null && !_rid.IsClosed) _rid.Close();
            }

            return _descrizioneCombo;
        }
        #endregion

        #region anagrafica paziente
        internal static string CodificaCodiceIstat(string Comune)
        {
            // A null or empty name returns at once without touching the database.
            if (string.IsNullOrEmpty(Comune)) return string.Empty;

            string _codiceISTAT = string.Empty;
            IDataReader _rid = null;

            try
            {
                IList<IDbDataParameter> _plist = new List<IDbDataParameter>();
                // Looks up the municipality by its exact CITTA text in the VDB_VENWORK database.
                // The reverse lookup, DecodificaComune, reads a different table (COMUNI_SISS) in
                // Data5, so a round trip goes through two separate tables.
                string _sqlQuery = "SELECT * From CODICE WHERE CITTA = @DS_COMUNE";
                _plist.Add(new OleDbParameter("DS_COMUNE", Comune));
                _rid = Utils.ExecuteReader(_sqlQuery, Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK), _plist);
                if (_rid.Read())
                {
                    // COD_ISTAT of the first match is returned. With no match, or after a logged
                    // error, the result stays empty.
                    _codiceISTAT = Utils.GetValueOrDefault<string>(_rid, "COD_ISTAT");
                }
            }
            catch (Exception _ex)
            {
                Utils.ErrorLogger(_ex);
            }

            finally
            {
                if (_rid != null && !_rid.IsClosed) _rid.Close();
            }

            return _codiceISTAT;
        }

        internal static string DecodificaComune(string CodiceISTAT)
        {
            // Same guard as CodificaCodiceIstat: a null or empty code skips the query and gives an
            // empty name.
            if (string.IsNullOrEmpty(CodiceISTAT)) return string.Empty;

            string _comune = string.Empty;
            IDataReader _rid = null;

            try
            {
                IList<IDbDataParameter> _plist = new List<IDbDataParameter>();
                // Keyed on CD_COMUNE, and only DS_COMUNE of the first row is used.
                string _sqlQuery = "SELECT * From COMUNI_SISS WHERE CD_COMUNE = @CD_COMUNE";
                _plist.Add(new OleDbParameter("CD_COMUNE", CodiceISTAT));
                _rid = Utils.ExecuteReader(_sqlQuery, Utils.GetConnectionString(Utils.TipoDbVenere.Data5), _plist);
                if (_rid.Read())
                {
                    _comune = Utils.GetValueOrDefault<string>(_rid, "DS_COMUNE");
                }
            }
            catch (Exception _ex)
            {
                Utils.ErrorLogger(_ex);
            }

            finally
            {
                if (_rid != null && !_rid.IsClosed) _rid.Close();
            }

            return _comune;
        }
        #endregion anagrafica paziente

        #region prescrizioni
        internal static string DecodificaCodiceEsenzione(int CodiceEsenzioneCC, TipoPrescrizioneEnum tipo)
        {
            // Stays empty when no exemption row exists, when the query fails, or when tipo is a
            // value the switch below does not handle.
            string codiceEsenzione = string.Empty;
            IDataReader _rid = null;

            try
            {
                IList<IDbDataParameter> _plist = new List<IDbDataParameter>();

                string _stringa = "SELECT * From Esenzioni WHERE ID_Esenzione = @ID_Esenzione";
                // CodiceEsenzioneCC is the internal numeric key. The switch below chooses which
                // code column of that row becomes the result.
                _plist.Add(new OleDbParameter("@ID_Esenzione", CodiceEsenzioneCC));
                _rid = Utils.ExecuteReader(_stringa, Utils.GetConnectionString(Utils.TipoDbVenere.Data5), _plist);
                if (_rid.Read())
                {
                    // Specialistica_Lab equals Specialistica; both, and Specialistica_Altre, read
                    // Codice_Prestazioni.
                    switch (tipo)
                    {
                        case TipoPrescrizioneEnum.Sconosciuta:
                            // Sconosciuta reads the generic Codice column of the exemption row.
                            codiceEsenzione = Utils.GetValueOrDefault<string>(_rid, "Codice");
                            break;
                        case TipoPrescrizioneEnum.Farmaceutica:
                            codiceEsenzione = Utils.GetValueOrDefault<string>(_rid, "Codice_Farmaci");
                            break;
                        case TipoPrescrizioneEnum.Specialistica:
                        case TipoPrescrizioneEnum.Specialistica_Altre:
                            codiceEsenzione = Utils.GetValueOrDefault<string>(_rid, "Codice_Prestazioni");
                            break;
                    }
                }
            }
            catch (Exception _ex)
            {
                Utils.ErrorLogger(_ex);
            }

            finally
            {
                if (_rid != null && !_rid.IsClosed) _rid.Close();
            }

            return codiceEsenzione;
        }
        #endregion prescrizioni

        #region cartella clinica
        internal static TipoAssistito DecodificaTipoAssistito(string Id)
        {
            return default(TipoAssistito);
        }

        /// <summary>
        /// Maps the patient category to its stored numeric code. NONDEFINITO and unlisted values give
        /// null, meaning no category. Profugo is 97 and Privo_di_medico 98, not in declaration
        /// order.
        /// </summary>
        internal static int? CodificaTipoAssistito(TipoAssistito tipoassistito)
        {
            // C# matches case labels by value, not by position, so this default listed first is
            // taken only when no listed member matches.
            switch (tipoassistito)
            {
                default:
                    return null;
                case TipoAssistito.NONDEFINITO:
                    return null;
                case TipoAssistito.Aid:
                    return 87;
                case TipoAssistito.Detenuto:
                    return 91;
                case TipoAssistito.EXLSU:
                    return 93;
                case TipoAssistito.EXLSULibero_professionista:
                    return 94;
                case TipoAssistito.Figli_di_madri_con_tbc:
                    return 95;
                case TipoAssistito.Figlio_stessa_azienda:
                    return 96;
                case TipoAssistito.Privo_di_medico:
                    return 98;
                case TipoAssistito.Profugo:
                    return 97;
            }
        }

        internal static ID DecodificaOpzioneCombo(int Id, AreaOpzioneCombo area)
        {
            // -1 means no option was chosen, so no ID is built and no query runs.
            if (Id == -1)
                return null;

            // Menstrual rhythm and flow ids are shifted before use, RitmoCiclo by 42 and
            // FlussoCiclo by 45. For example, a RitmoCiclo id of 2 becomes 44, and that shifted
            // number is both the ID code and the Id_Combo key searched in area 4. Other areas use
            // Id unchanged.
            switch (area)
            {
                case AreaOpzioneCombo.FlussoCiclo:
                    Id += 45;
                    break;
                case AreaOpzioneCombo.RitmoCiclo:
                    Id += 42;
                    break;
            }

            // The description comes from DecodificaLista and is empty when no OPZIONI_COMBO row
            // matches, so the ID is still created with a code but with no text.
            return new ID(Id.ToString(), CodeSystemName.CODICEINTERNOAPPLICATIVOCC, DecodificaLista((int)area, Id));
        }

        internal static string DecodificaMotivoOscurameno(int Id)
        {
            // 0 means no reason, and returns empty without a query.
            if (Id == 0)
                return string.Empty;
            // Area 30 has no AreaOpzioneCombo member, so it is passed as a plain number.
            return DecodificaLista(30, Id);
        }
        #endregion cartella clinica

        #region problemi / diario clinico
        internal static Problema DecodificaProblema(int Id)
        {
            // Id 0 means no coded diagnosis and gives an empty Problema without a query.
            // ConvertProblemaPaziente relies on this and then attaches a free-text description.
            if (Id == 0)
                return new Problema();

            IDataReader _reader = null;
            try
            {
                IList<IDbDataParameter> _plist = new List<IDbDataParameter>();
                string _sqlQuery = "SELECT * FROM ICD9 WHERE ID_ICD9=@ID_ICD9";
                _plist.Add(new OleDbParameter("@ID_ICD9", Id));
                _reader = Utils.ExecuteReader(_sqlQuery, Utils.GetConnectionString(Utils.TipoDbVenere.Data5), _plist);

                if (_reader.Read())
                {
                    // The ICD9 code is rebuilt from its three stored parts. For example, maicod
                    // 250, subcod 0 and prog 1 give 250.01.
                    string _icd9 = ComposeICD9(
                            Utils.GetValueOrDefault<string>(_reader, "maicod"),
                            Utils.GetValueOrDefault<string>(_reader, "subcod"),
                            Utils.GetValueOrDefault<string>(_reader, "prog"));

                    Problema _problema = new Problema(_icd9, Utils.GetValueOrDefault<string>(_reader, "descrizione"));

                    // Returning inside the try still runs the finally block, so the reader is
                    // closed before the caller gets the Problema.
                    return _problema;
                }
            }
            catch (Exception _ex)
            {
                Utils.ErrorLogger(_ex);
            }

            finally
            {
                if (_reader != null && !_reader.IsClosed) _reader.Close();
            }

            // Reached when no row matches or the query failed. Both cases give an empty Problema
            // rather than null.
            return new Problema();
        }

        internal static string GetCodeICD9CM(int Id)
        {
            // Same query and code building as DecodificaProblema, but only the composed code
            // string is returned. Id 0, no row and a failure all give an empty string.
            if (Id == 0)
                return "";

            IDataReader _reader = null;

            try
            {
                IList<IDbDataParameter> _plist = new List<IDbDataParameter>();
                string _sqlQuery = "SELECT * FROM ICD9 WHERE ID_ICD9=@ID_ICD9";
                _plist.Add(new OleDbParameter("@ID_ICD9", Id));
                _reader = Utils.ExecuteReader(_sqlQuery, Utils.GetConnectionString(Utils.TipoDbVenere.Data5), _plist);

                if (_reader.Read())
                {
                    string _icd9 = ComposeICD9(
                            Utils.GetValueOrDefault<string>(_reader, "maicod"),
                            Utils.GetValueOrDefault<string>(_reader, "subcod"),
                            Utils.GetValueOrDefault<string>(_reader, "prog"));

                    return _icd9;
                }
            }
            catch (Exception _ex)
            {
                Utils.ErrorLogger(_ex);
            }

            finally
            {
                if (_reader != null && !_reader.IsClosed) _reader.Close();
            }

            return "";
        }
        #endregion problemi / diario clinico

        #region farmaco
        internal static GruppoEquivalenzaType DecodificaGruppoEquivalenza(string codMinSan)
        {
            IDataReader _reader = null;
            try
            {
                // Finds the product by its code pf_codfar in pronfarm and joins its equivalence
                // group in grpequiv. A product without a matching group yields no joined row and
                // gives null.
                string _sqlQuery = "SELECT pronfarm.pf_codfar, grpequiv.* FROM pronfarm INNER JOIN grpequiv ON pronfarm.pf_grpequiv = grpequiv.tb_codgrpequiv WHERE pronfarm.pf_codfar=@pf_codfar";
                IList<IDbDataParameter> _plist = new List<IDbDataParameter>();
                _plist.Add(new OleDbParameter("@pf_codfar", codMinSan));
                _reader = Utils.ExecuteReader(_sqlQuery, Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK), _plist);
                if (_reader.Read())
                {
                    GruppoEquivalenzaType g = new GruppoEquivalenzaType(
                            Utils.GetValueOrDefault<string>(_reader, "tb_codgrpequiv"),
                            Utils.GetValueOrDefault<string>(_reader, "tb_desgrpequiv"));


                    return g;
                }
            }
            catch (Exception)
            {
                // Errors are not logged here. They give null, the same result as a product that is
                // not found.
                return null;
            }

            finally
            {
                if (_reader != null && !_reader.IsClosed) _reader.Close();
            }

            return null;
        }
        #endregion farmaco

        #region prescrizioni

        internal static int GetIdTipoPrescrizione(int IdTipoEvento, int Id_TipoRicetta)
        {
            // Reads from VDB_VENERE with no try, so a failed query, or a result that cannot be
            // unboxed to int, reaches the caller as an exception.
            string _stringa = "SELECT Id_TipoPrescrizione FROM EVENTI_TIPO WHERE Id_TipoEvento=@Id_TipoEvento AND Id_TipoRicetta=@Id_TipoRicetta";
            string _connection = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE);
            List<IDbDataParameter> _plist = new List<IDbDataParameter>();
            // The parameters are added in the order of the placeholders, which OleDb needs because
            // it binds by position.
            _plist.Add(new OleDbParameter("Id_TipoEvento", IdTipoEvento));
            _plist.Add(new OleDbParameter("Id_TipoRicetta", Id_TipoRicetta));
            return (int)Utils.ExecuteScalar(_stringa, _connection, _plist);
        }

        internal static int GetIdTipoPrescrizione(int IdTipoEvento, string tabellaRiferimento)
        {
            // Works like the other overload, but pairs the event type with a table name instead of
            // a recipe type.
            string _stringa = "SELECT Id_TipoPrescrizione FROM EVENTI_TIPO WHERE Id_TipoEvento=@Id_TipoEvento AND Tabella=@Tabella";
            string _connection = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE);
            List<IDbDataParameter> _plist = new List<IDbDataParameter>();
            _plist.Add(new OleDbParameter("@Id_TipoEvento", IdTipoEvento));
            _plist.Add(new OleDbParameter("@Tabella", tabellaRiferimento));

            return (int)Utils.ExecuteScalar(_stringa, _connection, _plist);
        }

        internal static bool GetOscuramentoPaziente(int Id_Paziente)
        {
            try
            {
                string _stringa = "SELECT OscuramentoDati FROM PAZIENTI WHERE Id_Paziente = @Id_Paziente";
                string _connection = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE);
                List<IDbDataParameter> _plist = new List<IDbDataParameter>();
                _plist.Add(new OleDbParameter("@Id_Paziente", Id_Paziente));

                // Any failure, including a result that is not a boxed bool, is caught below and
                // treated as data not obscured.
                return (bool)Utils.ExecuteScalar(_stringa, _connection, _plist);
            }
            catch (Exception)
            {

                return false;
            }

        }
        #endregion prescrizioni

        #region prestazioni

        internal static int GetIdICD9CM(Problema problema)
        {
            // Reverses ComposeICD9: the code is split at the dot and its parts are matched against
            // the stored columns.
            if (problema.GetICD9CM().Code != string.Empty)
            {
                string[] _icd9arr = problema.GetICD9CM().Code.Split('.');
                string _maicod;
                string _subcod2;
                System.Data.IDataReader _rid = null;
                IList<System.Data.IDbDataParameter> _plist = new List<System.Data.IDbDataParameter>();
                string _sqlQuery = string.Empty;
                // One part, as in 250, matches the major code with an empty endcod. Two parts
                // branch on the length after the dot: 250.0 matches maicod and subcod, while
                // 250.01 splits the two characters into subcod 0 and prog 1.
                switch (_icd9arr.Length)
                {
                    case 1:
                        _maicod = _icd9arr[0];
                        _sqlQuery = "SELECT * FROM ICD9 WHERE maicod=@maicod AND endcod=@endcod";
                        _plist.Add(new OleDbParameter("@maicod", _maicod));
                        _plist.Add(new OleDbParameter("@endcod", string.Empty));
                        break;
                    case 2:
                        _maicod = _icd9arr[0];
                        _subcod2 = _icd9arr[1];
                        switch (_subcod2.Length)
                        {
                            case 1:
                                _sqlQuery = "SELECT * FROM ICD9 WHERE maicod=@maicod AND subcod=@subcod";
                                _plist.Add(new OleDbParameter("@maicod", _maicod));
                                _plist.Add(new OleDbParameter("@subcod", _subcod2));
                                break;
                            case 2:
                                _sqlQuery = "SELECT * FROM ICD9 WHERE maicod=@maicod AND subcod=@subcod AND prog = @prog;";
                                _plist.Add(new OleDbParameter("@maicod", _maicod));
                                // Indexing a string gives a char, so subcod and prog are passed as
                                // single characters here.
                                _plist.Add(new OleDbParameter("@subcod", _subcod2[0]));
                                _plist.Add(new OleDbParameter("@prog", _subcod2[1]));
                                break;
                        }
                        break;
                }
                // The query runs outside the try, so a failure in ExecuteReader goes to the
                // caller. Only a reader that was actually opened reaches the finally that closes
                // it.
                _rid = Utils.ExecuteReader(_sqlQuery, Utils.GetConnectionString(Utils.TipoDbVenere.Data5), _plist);
                try
                {
                    if (_rid.Read())
                    {
                        return Utils.GetValueOrDefault<int>(_rid, "ID_ICD9");
                    }
                }
                finally
                {
                    Utils.CloseReader(_rid);
                }
            }

            // 0 is returned both for an empty code and for a code with no matching row.
            return 0;
        }

        internal static ID DecodificaPrestazione(int Id)
        {
            // No try is used here, so query failures reach the caller.
            string _testataQuery = "SELECT Id_Prestazione, Prestazione_Descrizione FROM Prestazioni WHERE Id_Prestazione=@Id_Prestazione;";
            IList<System.Data.IDbDataParameter> _plist = new List<System.Data.IDbDataParameter>();
            _plist.Add(new OleDbParameter("@Id_Prestazione", Id));
            IDataReader _testataReader = Utils.ExecuteReader(_testataQuery, Utils.GetConnectionString(Utils.TipoDbVenere.Data5), _plist);
            // Both branches close the reader before returning. The ID code is the numeric id
            // written as text.
            if (_testataReader.Read())
            {
                ID _prest = new ID(Utils.GetValueOrDefault<int>(_testataReader, "Id_Prestazione").ToString(),
                     CodeSystemName.CODICEINTERNOAPPLICATIVOCC, Utils.GetValueOrDefault<string>(_testataReader, "Prestazione_Descrizione"));

                Utils.CloseReader(_testataReader);
                return _prest;
            }
            else
            {
                Utils.CloseReader(_testataReader);
                // null, not an empty ID, signals an unknown prestazione.
                return null;
            }
        }

        /// <summary>
        /// Because DecodificaBranca(int) also exists, a call with one argument binds to that
        /// overload and not to this one with IdRegione defaulted. C# prefers the candidate that
        /// needs no omitted optional parameter.
        /// </summary>
        internal static ID DecodificaBranca(int IdPrestazione, int IdRegione = 0)
        {
            if (IdRegione == 0)
            {
                return DecodificaBranca(IdPrestazione);
            }
            else
            {

                IDataReader _testataReader = null;
                // A region without a nomenclator gives 0 here, and the plain non-regional lookup
                // is used instead.
                int iheraId = GetIdNomenclatore(IdRegione);
                if (iheraId == 0)
                {
                    return DecodificaBranca(IdPrestazione);
                }
                try
                {
                    // Joins the prestazione's branch to its code in the regional nomenclator. The
                    // result carries that regional code under CATALOGOREGIONALEBRANCHE, while the
                    // description still comes from Tipo_Branca.
                    string _testataQuery = "SELECT Prestazioni.Id_TipoBranca, Tipo_Branca.Codice_TipoBranca, NOMENCLATORI_TIPO_BRANCA.ID_NOMENCLATORE, NOMENCLATORI_TIPO_BRANCA.CODICE_BRANCA_NOMENCLATORE, Tipo_Branca.Descrizione_TipoBranca FROM (Prestazioni INNER JOIN NOMENCLATORI_TIPO_BRANCA ON Prestazioni.Id_TipoBranca = NOMENCLATORI_TIPO_BRANCA.ID_TipoBranca) INNER JOIN Tipo_Branca ON Prestazioni.Id_TipoBranca = Tipo_Branca.ID_TipoBranca WHERE Prestazioni.Id_Prestazione=@Id_Prestazione AND NOMENCLATORI_TIPO_BRANCA.ID_NOMENCLATORE=@ID_NOMENCLATORE;";

                    _testataReader = Utils.ExecuteReader(_testataQuery, Utils.GetConnectionString(Utils.TipoDbVenere.Data5), new List<IDbDataParameter> { new OleDbParameter("@Id_Prestazione", IdPrestazione), new OleDbParameter("@ID_NOMENCLATORE", iheraId) }); if (_testataReader.Read())
                    {
                        ID _branca = new ID(Utils.GetValueOrDefault<string>(_testataReader, "CODICE_BRANCA_NOMENCLATORE"),
                            CodeSystemName.CATALOGOREGIONALEBRANCHE, Utils.GetValueOrDefault<string>(_testataReader, "Descrizione_TipoBranca"));

                        return _branca;
                    }
                    // With no regional row, the reader is closed before falling back to the plain
                    // lookup, which opens its own reader.
                    Utils.CloseReader(_testataReader);
                    return DecodificaBranca(IdPrestazione);
                }
                catch (Exception ex)
                {
                    Utils.ErrorLogger(ex);
                    // A failure gives an empty ID and does not fall back to the plain lookup.
                    return new ID();
                }
                finally
                {
                    Utils.CloseReader(_testataReader);
                }
            }

        }

        internal static ID DecodificaBranca(int IdPrestazione)
        {
            IDataReader _testataReader = null;
            // Starts as an empty ID, which is what the caller receives when no row matches or the
            // query fails.
            ID prestazione = new ID();
            try
            {
                string _testataQuery = "SELECT Prestazioni.Id_TipoBranca, Tipo_Branca.Codice_TipoBranca, Tipo_Branca.Descrizione_TipoBranca FROM Prestazioni INNER JOIN Tipo_Branca ON Prestazioni.Id_TipoBranca = Tipo_Branca.ID_TipoBranca WHERE Prestazioni.Id_Prestazione=@Id_Prestazione;";
                IList<System.Data.IDbDataParameter> _plist = new List<System.Data.IDbDataParameter>();
                _plist.Add(new OleDbParameter("@Id_Prestazione", IdPrestazione));
                _testataReader = Utils.ExecuteReader(_testataQuery, Utils.GetConnectionString(Utils.TipoDbVenere.Data5), _plist);
                if (_testataReader.Read())
                {
                    // The branch code and description are tagged with the internal code system,
                    // unlike the regional variant, which uses the regional branch catalogue.
                    prestazione = new ID(Utils.GetValueOrDefault<string>(_testataReader, "Codice_TipoBranca").ToString(),
                             CodeSystemName.CODICEINTERNOAPPLICATIVOCC, Utils.GetValueOrDefault<string>(_testataReader, "Descrizione_TipoBranca"));
                    return prestazione;
                }
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
                return prestazione;
            }
            finally
            {
                Utils.CloseReader(_testataReader);
            }
            return prestazione;
        }



        /// <summary>
        /// Looks up a branch directly by its Tipo_Branca id on the caller's open connection. Only
        /// the reader is closed here; the connection stays with the caller.
        /// </summary>
        internal static ID DecodificaBrancaDaIDTipoBranca(int IdTipoBranca, OleDbConnection connection)
        {
            IDataReader _testataReader = null;
            ID branca = new ID();
            try
            {
                string _testataQuery = "SELECT Tipo_Branca.Id_TipoBranca, Tipo_Branca.Codice_TipoBranca, Tipo_Branca.Descrizione_TipoBranca FROM Tipo_Branca WHERE Tipo_Branca.Id_TipoBranca=@Id_TipoBranca;";
                IList<System.Data.IDbDataParameter> _plist = new List<System.Data.IDbDataParameter>();
                _plist.Add(new OleDbParameter("@Id_TipoBranca", IdTipoBranca));
                // ExecuteReaderStatic takes the connection first, the reverse of the argument
                // order of ExecuteReader.
                _testataReader = Utils.ExecuteReaderStatic(connection, _testataQuery, _plist);
                if (_testataReader.Read())
                {
                    branca = new ID(Utils.GetValueOrDefault<string>(_testataReader, "Codice_TipoBranca").ToString(),
                             CodeSystemName.CODICEINTERNOAPPLICATIVOCC, Utils.GetValueOrDefault<string>(_testataReader, "Descrizione_TipoBranca"));
                    return branca;
                }
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
                return branca;
            }
            finally
            {
                Utils.CloseReader(_testataReader);
            }
            return branca;
        }



        /// <summary>
        /// Mirrors DecodificaBranca(int, int) on a connection the caller supplies. The two
        /// DecodificaBrancaStatic overloads are told apart by argument order: the connection comes
        /// first here and second in the plain one.
        /// </summary>
        internal static ID DecodificaBrancaStatic(OleDbConnection connection, int IdPrestazione, int IdRegione = 0)
        {
            if (IdRegione == 0)
            {
                return DecodificaBrancaStatic(IdPrestazione, connection);
            }
            else
            {
                IDataReader _testataReader = null;
                // GetIdNomenclatore still opens its own Data5 connection. Only the branch queries
                // use the connection passed in.
                int iheraId = GetIdNomenclatore(IdRegione);
                if (iheraId == 0)
                {
                    return DecodificaBrancaStatic(IdPrestazione, connection);
                }
                try
                {
                    string _testataQuery = "SELECT Prestazioni.Id_TipoBranca, Tipo_Branca.Codice_TipoBranca, NOMENCLATORI_TIPO_BRANCA.ID_NOMENCLATORE, NOMENCLATORI_TIPO_BRANCA.CODICE_BRANCA_NOMENCLATORE, Tipo_Branca.Descrizione_TipoBranca FROM (Prestazioni INNER JOIN NOMENCLATORI_TIPO_BRANCA ON Prestazioni.Id_TipoBranca = NOMENCLATORI_TIPO_BRANCA.ID_TipoBranca) INNER JOIN Tipo_Branca ON Prestazioni.Id_TipoBranca = Tipo_Branca.ID_TipoBranca WHERE Prestazioni.Id_Prestazione=@Id_Prestazione AND NOMENCLATORI_TIPO_BRANCA.ID_NOMENCLATORE=@ID_NOMENCLATORE;";

                    _testataReader = Utils.ExecuteReaderStatic(connection, _testataQuery, new List<IDbDataParameter> { new OleDbParameter("@Id_Prestazione", IdPrestazione), new OleDbParameter("@ID_NOMENCLATORE", iheraId) });
                    if (_testataReader.Read())
                    {
                        ID _branca = new ID(Utils.GetValueOrDefault<string>(_testataReader, "CODICE_BRANCA_NOMENCLATORE"),
                            CodeSystemName.CATALOGOREGIONALEBRANCHE, Utils.GetValueOrDefault<string>(_testataReader, "Descrizione_TipoBranca"));

                        return _branca;
                    }
                    Utils.CloseReader(_testataReader);
                    // The fallback after a regional query that found no row runs on the same
                    // connection.
                    return DecodificaBrancaStatic(IdPrestazione, connection);
                }
                catch (Exception ex)
                {
                    Utils.ErrorLogger(ex);
                    return new ID();
                }
                finally
                {
                    Utils.CloseReader(_testataReader);
                }
            }
        }


        /// <summary>
        /// Same query and same empty-ID results as DecodificaBranca(int), but run on the given
        /// connection.
        /// </summary>
        internal static ID DecodificaBrancaStatic(int IdPrestazione, OleDbConnection connection)
        {
            IDataReader _testataReader = null;
            ID prestazione = new ID();
            try
            {
                string _testataQuery = "SELECT Prestazioni.Id_TipoBranca, Tipo_Branca.Codice_TipoBranca, Tipo_Branca.Descrizione_TipoBranca FROM Prestazioni INNER JOIN Tipo_Branca ON Prestazioni.Id_TipoBranca = Tipo_Branca.ID_TipoBranca WHERE Prestazioni.Id_Prestazione=@Id_Prestazione;";
                IList<System.Data.IDbDataParameter> _plist = new List<System.Data.IDbDataParameter>();
                _plist.Add(new OleDbParameter("@Id_Prestazione", IdPrestazione));
                _testataReader = Utils.ExecuteReaderStatic(connection, _testataQuery, _plist);
                if (_testataReader.Read())
                {
                    prestazione = new ID(Utils.GetValueOrDefault<string>(_testataReader, "Codice_TipoBranca").ToString(),
                             CodeSystemName.CODICEINTERNOAPPLICATIVOCC, Utils.GetValueOrDefault<string>(_testataReader, "Descrizione_TipoBranca"));
                    return prestazione;
                }
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
                return prestazione;
            }
            finally
            {
                Utils.CloseReader(_testataReader);
            }
            return prestazione;
        }

        internal static int GetIdNomenclatore(int IdRegione)
        {
            int _iheraId = 0;
            try
            {
                // First looks for a nomenclator of the region whose VERSIONE_NOMENCLATORE is not
                // 'E'.
                string _sqlQuery = "Select NOMENCLATORI.ID_NOMENCLATORE FROM NOMENCLATORI Inner Join NOMENCLATORI_REGIONE On NOMENCLATORI.ID_NOMENCLATORE = NOMENCLATORI_REGIONE.ID_NOMENCLATORE WHERE NOMENCLATORI.VERSIONE_NOMENCLATORE <> 'E' AND NOMENCLATORI_REGIONE.ID_REGIONE = @ID_REGIONE;";
                IList<System.Data.IDbDataParameter> _plist = new List<System.Data.IDbDataParameter>();
                _plist.Add(new OleDbParameter("@ID_REGIONE", IdRegione));

                object _derivedValue = Utils.ExecuteScalar(_sqlQuery, Utils.GetConnectionString(Utils.TipoDbVenere.Data5), _plist);
                // When none is found, the second query takes the region's nomenclator with no
                // version filter.
                if (_derivedValue == null)
                {
                    //tento con regione -> nomenclatore diretta
                    _sqlQuery = "SELECT ID_NOMENCLATORE FROM NOMENCLATORI_REGIONE WHERE ID_REGIONE=@ID_REGIONE;";
                    _plist = new List<System.Data.IDbDataParameter>();
                    _plist.Add(new OleDbParameter("@ID_REGIONE", IdRegione));

                    _derivedValue = Utils.ExecuteScalar(_sqlQuery, Utils.GetConnectionString(Utils.TipoDbVenere.Data5), _plist);
                }
                // 0 means no nomenclator, and it makes the branch lookups fall back to the
                // non-regional query. A failure also returns 0, after logging.
                if (_derivedValue == null) return _iheraId;
                return (int)_derivedValue;
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
                return 0;
            }
        }

        #endregion

        #region diario clinico
        #region parametri
        internal static byte CodificaSesso(string sesso)
        {
            // Matching ignores case through ToUpper: MASCHIO gives 0, FEMMINA 1, and anything
            // else, an empty string included, gives 2. A null argument throws on ToUpper.
            if (sesso.ToUpper() == "MASCHIO") return 0;
            if (sesso.ToUpper() == "FEMMINA") return 1;
            return 2;
        }
        #endregion parametri
        #endregion diario clinico

        #region decodifiche generiche

        #region indici
        internal static string ComposeICD9(string maicod, string subcod, string prog)
        {
            // maicod is used as given, while subcod and prog are trimmed, so padding in those two
            // columns never reaches the code. A null subcod or prog throws on Trim.
            string _icd = maicod;
            subcod = subcod.Trim();
            prog = prog.Trim();

            // prog is appended only after a subcode. For example, 250, 0, 1 gives 250.01; 250, 0
            // and a blank prog give 250.0; and 250 with a blank subcode gives 250 even when prog
            // is set.
            if (!string.IsNullOrEmpty(subcod))
            {
                _icd += "." + subcod;
                _icd = string.IsNullOrEmpty(prog) ? _icd : _icd + prog;
            }

            return _icd;
        }

        /// <summary>
        /// "UP" and "BP" are treated as their base classes U and B. Unknown or null codes map to
        /// NONSPECIFICATA.
        /// </summary>
        internal static Differibilita DecodificaDifferibilita(string type)
        {
            // Matching is case-sensitive, so a lowercase u falls through to NONSPECIFICATA.
            switch (type)
            {
                case "U":
                case "UP":
                    return Differibilita.URGENTE;
                case "D":
                    return Differibilita.DIFFERITA;
                case "B":
                case "BP":
                    return Differibilita.BREVE;
                case "P":
                    return Differibilita.PROGRAMMATA;
                default:
                    return Differibilita.NONSPECIFICATA;
            }
        }

        internal static bool DecodificaFarmacoSostituibilita(int value)
        {
            // Only 2 and 4 mean the drug may be substituted. 1, 3 and every other value give
            // false.
            switch (value)
            {
                case 1:
                    return false;
                case 2:
                    return true;
                case 3:
                    return false;
                case 4:
                    return true;
                default:
                    return false;

            }
        }

        internal static TipoCertificatoINPS DecodificaTipoCertificatoINPS(int value)
        {
            // 1 and any unknown value both give PROTOCOLLO, so the result cannot show whether the
            // stored value was recognised.
            switch (value)
            {
                case 1:
                    return TipoCertificatoINPS.PROTOCOLLO;
                case 2:
                    return TipoCertificatoINPS.MALATTIA;
                case 3:
                    return TipoCertificatoINPS.TELEMATICO1;
                default:
                    return TipoCertificatoINPS.PROTOCOLLO;
            }
        }

        internal static TipoNaturaCertificatoINAIL CodificaTipoCertificatoInail(int value)
        {
            // 0 and any unknown value both give SOSPENSIONE, and 1 to 3 map in order to
            // CONTINUATIVO, MODIFICA and RIPRESA.
            switch (value)
            {
                case 0:
                    return TipoNaturaCertificatoINAIL.SOSPENSIONE;
                case 1:
                    return TipoNaturaCertificatoINAIL.CONTINUATIVO;
                case 2:
                    return TipoNaturaCertificatoINAIL.MODIFICA;
                case 3:
                    return TipoNaturaCertificatoINAIL.RIPRESA;
                default:
                    return TipoNaturaCertificatoINAIL.SOSPENSIONE;
            }
        }

        internal static bool DecodificaPrescrizioneSSN(int Tipo)
        {
            // The codes that count as SSN prescriptions are listed one by one. The steps between
            // them (3, 3, 3, 3, 2, 2) follow no single rule, so a new code has to be added to this
            // list.
            if (Tipo == 1 || Tipo == 4 || Tipo == 7
                || Tipo == 10 || Tipo == 13 || Tipo == 15
                || Tipo == 17)
                return true;
            return false;
        }

        /// <summary>
        /// Matching ignores case. Empty, "SCONOSCIUTA" and any unknown value all give Sconosciuta.
        /// A null argument throws.
        /// </summary>
        internal static ProvenienzaEsenzione CodificaProvenienzaEsenzione(string provenienza)
        {


            // Upper-casing first lets values such as asl or Medico match their cases.
            string _provenienza = provenienza.ToUpper();

            switch (_provenienza)
            {
                case "ASL":
                    return ProvenienzaEsenzione.Asl;
                case "MEDICO":
                    return ProvenienzaEsenzione.Medico;
                case "":
                case "SCONOSCIUTA":
                    return ProvenienzaEsenzione.Sconosciuta;
            }

            return ProvenienzaEsenzione.Sconosciuta;
        }

        internal static string DecodificaRTF(string rtf)
        {
            string _testo = string.Empty;
            string _appo = string.Empty;

            // pattern1 finds a \par control word (but not \pard), with an optional number and one
            // trailing space, and replaces it with a line-break marker. pattern2 removes the font
            // table, groups opened with a backslash, other control words, MERGEFIELD and bare
            // braces.
            string _pattern1 = @"(?<!\\)\\\n?(par(?!d))+\n?(?:-?\d+)?[ ]?";
            string _pattern2 = @"(\{\\fonttbl.*(?<=[\{\\fonttbl]);\}\})|(?<!\\)\{\*?(?<!\\)\\[^{}]+}(?<!\\)[{}]|(?<!\\)\\\n?[A-Za-z]+\n?(?:-?\d+)?[ ]?|([0-9]*)([A,I,S,U])([0-9]*)}|MERGEFIELD |(?<!\\)}|(?<!\\){|\{\\";

            System.Text.RegularExpressions.Regex _r = new System.Text.RegularExpressions.Regex(_pattern1, System.Text.RegularExpressions.RegexOptions.Multiline);

            // Splitting on the character array breaks at every \r and every \n separately, so a
            // CRLF yields an extra empty entry that adds nothing. The original line ends are
            // dropped, and only \par marks become line breaks in the output.
            string[] _righe = rtf.Split("\r\n".ToCharArray());

            int _count = 0;
            while (_count < _righe.Length )
            {
             
                string _riga = _righe[_count];

                // Paragraph marks are replaced before pattern2 runs, because pattern2's
                // control-word branch would otherwise strip \par along with the rest.
                _appo = _r.Replace(_riga, " NEWLINEFEED ");

                _appo = _appo.Replace("\r\n", " NEWLINEFEED ");

                System.Text.RegularExpressions.Regex _r2 = new System.Text.RegularExpressions.Regex(_pattern2, System.Text.RegularExpressions.RegexOptions.Multiline);

                _appo = _r2.Replace(_appo, "");

                // The marker was written with a space on each side, and those spaces stay around
                // each break. For example, Ciao\par mondo becomes Ciao, a space, CRLF, a space,
                // mondo.
                _appo = _appo.Replace("NEWLINEFEED", "\r\n");

                // The cleaned pieces are joined with no separator between them.
                _testo = _testo + _appo;

                _appo = string.Empty;
                _count++;
                
            }
            return _testo;
        }
        internal static string NormalizedCodicePrestazione(string codice)
        {
            string _codice = codice;
            // The number of dot-separated parts chooses the rule. Three parts, and any length not
            // listed below, leave the code unchanged.
            string[] _out = codice.Split('.');

            switch (_out.Length)
            {
                case 1:
                    // Only codes that start with a digit are reformatted. An empty code throws
                    // here when its first character is read.
                    if (char.IsNumber(codice[0]))
                    {
                        // Lengths 3 to 5 are split after the second and fourth characters: 123
                        // gives 12.3, 1234 gives 12.34 and 12345 gives 12.34.5. Lengths 6 and 7
                        // first drop the first two characters, so 001234 gives 12.34 and 0012345
                        // gives 12.34.5.
                        switch (codice.Length)
                        {
                            case 3:
                                _codice = new string(codice.ToCharArray(0, 2)) + '.' +
                                            new string(codice.ToCharArray(2, 1));
                                break;
                            case 4:
                                _codice = new string(codice.ToCharArray(0, 2)) + '.' +
                                        new string(codice.ToCharArray(2, 2));
                                break;
                            case 5:
                                _codice = new string(codice.ToCharArray(0, 2)) + '.' +
                                        new string(codice.ToCharArray(2, 2)) + '.' +
                                        new string(codice.ToCharArray(4, 1));
                                break;
                            case 6:
                                _codice = new string(codice.ToCharArray(2, 2)) + '.' +
                                            new string(codice.ToCharArray(4, 2));
                                break;
                            case 7:
                                _codice = new string(codice.ToCharArray(2, 2)) + '.' +
                                            new string(codice.ToCharArray(4, 2)) + '.' +
                                            new string(codice.ToCharArray(6, 1));
                                break;
                        }
                    }
                    break;
                case 2:
                    // With one dot, the part before it decides. Lengths 4 and 6 keep the part
                    // after the dot, so 1234.5 and 001234.5 both give 12.34.5. Lengths 5 and 7
                    // rebuild three groups from the leading characters alone, so 12345.6 gives
                    // 12.34.5 and the 6 is dropped.
                    switch (_out[0].Length)
                    {
                        case 4:
                            _codice = new string(_out[0].ToCharArray(0, 2)) + '.' +
                                        new string(_out[0].ToCharArray(2, 2));
                            _codice = _codice + '.' + _out[1];
                            break;
                        case 5:
                            _codice = new string(codice.ToCharArray(0, 2)) + '.' +
                                    new string(codice.ToCharArray(2, 2)) + '.' +
                                    new string(codice.ToCharArray(4, 1));
                            break;
                        case 6:
                            _codice = new string(codice.ToCharArray(2, 2)) + '.' +
                                        new string(codice.ToCharArray(4, 2));
                            _codice = _codice + '.' + _out[1];
                            break;
                        case 7:
                            _codice = new string(codice.ToCharArray(2, 2)) + '.' +
                                        new string(codice.ToCharArray(4, 2)) + '.' +
                                        new string(codice.ToCharArray(6, 1));
                            break;
                    }
                    
                    break;
                case 3:
                    break;
            }
            return _codice;
        }
        internal static string NormalizedCodiceEsenzione(string codice)
        {
            string _codice = codice;
            // Keeps only the text before the first dot, so 048.250 gives 048, and a code without a
            // dot is returned as it is. A null code throws on Split.
            string[] _out = _codice.Split('.');
            if (_out.Length > 1)
            {
                return _out[0];
            }
            else
            {
                return codice;
            }
        }

        internal static string DecodificaTipoRicetta(string tiporicetta, int regione)
        {
            try
            {
                // IT in any case becomes an empty string, and every other value passes through. A
                // null value throws on ToUpper, and the catch turns that into an empty string.
                if (tiporicetta.ToUpper() == "IT") tiporicetta = string.Empty;
                return tiporicetta;
            }
            catch
            {
                return string.Empty;
            }
        }

        internal static bool DecodificaRicettaSuggerita(byte tipo)
        {
            try
            {
                // Only 0 counts as a suggested recipe. 1 to 3 and every other byte give false.
                switch (tipo)
                {
                    case 0:
                        return true;
                    case 1:
                    case 2:
                    case 3:
                        return false;
                    default:
                        return false;
                }
            }
            catch
            {
                return false;
            }
        }

        internal static string IsLandScape(byte value)
        {
            try
            {
                // Returns the text true or false, not a bool, and only 2 gives true.
                switch (value)
                {
                    case 1:
                        return "false";
                    case 2:
                        return "true";
                    default:
                        return "false";
                }
            }
            catch (Exception)
            {
                return "false";
            }
        }

        internal static TipoMedicoEnum CodificaTipoMedico(int value)
        {
            // 0 and unknown values give Titolare. Input 1 gives Sostituto (value 3), 2 gives
            // Segretaria (value 1) and 3 gives SegretariaDiGruppo (value 2), so the input number
            // and the member's value differ.
            switch (value)
            {
                case 0:
                    return TipoMedicoEnum.Titolare;
                case 1:
                    return TipoMedicoEnum.Sostituto;
                case 2:
                    return TipoMedicoEnum.Segretaria;
                case 3:
                    return TipoMedicoEnum.SegretariaDiGruppo;
                default:
                    return TipoMedicoEnum.Titolare;
            }
        }
        #endregion indici
        #endregion decodifiche generiche

        #region visita
        internal static string GetUnitaDiMisuraEsito(int idPrestazione)
        {
            IDataReader _rid = null;
            string _unitaDiMisura = "";

            try
            {
                // Reads the result unit defined for the prestazione. Without a definition row, or
                // after a logged error, the unit is an empty string.
                string _sqlQuery = "SELECT * FROM Prestazione_DefinisciEsito WHERE Id_Prestazione=@Id_Prestazione";

                IList<IDbDataParameter> _plist = new List<IDbDataParameter>();
                _plist.Add(new OleDbParameter("@Id_Prestazione", idPrestazione));
                _rid = Utils.ExecuteReader(_sqlQuery, Utils.GetConnectionString(Utils.TipoDbVenere.Data5), _plist);
                if (_rid.Read())
                {
                    _unitaDiMisura = Utils.GetValueOrDefault<string>(_rid, "Risultato_UnitaMisura");
                }
            }
            catch (Exception _ex)
            {
                Utils.ErrorLogger(_ex);
            }

            finally
            {
                if (_rid != null && !_rid.IsClosed) _rid.Close();
            }

            return _unitaDiMisura;
        }

        // Prestazioni extra LR
        internal static PrestazioneExtra DecodificaPrestazioneExtra(string InternalId, string Codice, string Descrizione)
        {
            // Trimming happens before the emptiness check, so values that are blank or only
            // whitespace count as missing. A null argument stays null, and because null is not
            // equal to string.Empty it passes the check.
            if (Codice != null) Codice = Codice.Trim();
            if (Descrizione != null) Descrizione = Descrizione.Trim();
            if (InternalId != null) InternalId = InternalId.Trim();

            // All three values must be non-empty, otherwise the result is null. The internal id
            // becomes CodicePrestazione, and the code and description form an ID under
            // NONSPECIFICATO.
            if (Codice != string.Empty && Descrizione != string.Empty && InternalId != string.Empty)
            {
                PrestazioneExtra prestazione = new PrestazioneExtra();
                prestazione.CodicePrestazione = InternalId;
                prestazione.AddID(Codice, CodeSystemName.NONSPECIFICATO, Descrizione);
                return prestazione;
            }
            else
                return null;
        }

        // Prestazioni extra LR
        internal static LansaRen.Models.PrestazioneAggiuntiva DecodificaPrestazioneAggiuntiva(string InternalId, string Codice, string Descrizione)
        {
            // Same trimming and checks as DecodificaPrestazioneExtra, but builds a
            // PrestazioneAggiuntiva instead.
            if (Codice != null) Codice = Codice.Trim();
            if (Descrizione != null) Descrizione = Descrizione.Trim();
            if (InternalId != null) InternalId = InternalId.Trim();

            if (Codice != string.Empty && Descrizione != string.Empty && InternalId != string.Empty)
            {
                LansaRen.Models.PrestazioneAggiuntiva prestazione = new LansaRen.Models.PrestazioneAggiuntiva();
                prestazione.CodicePrestazione = InternalId;
                prestazione.AddID(Codice, CodeSystemName.NONSPECIFICATO, Descrizione);
                return prestazione;
            }
            else
                return null;
        }



        #endregion visita

        internal static Problema ConvertProblemaPaziente(System.Data.IDataReader reader)
        {
            // Expects the reader to sit on a row with Id_ICD and, for uncoded problems,
            // DescrizioneICD. The reader is neither advanced nor closed here.
            int _IDICD = Utils.GetValueOrDefault<int>(reader, "Id_ICD");

            Problema _problema = CodificheCC.DecodificaProblema(_IDICD);

            // An uncoded problem (Id 0) gets an empty Problema from DecodificaProblema, and the
            // free-text description is added to it with an empty code. A non-zero id that is not
            // found also yields an empty Problema, but without this description.
            if (_IDICD == 0)
            {
                _problema.AddID(string.Empty, CodeSystemName.NONSPECIFICATO, Utils.GetValueOrDefault<string>(reader, "DescrizioneICD"));
            }
            return _problema;
        }

        #region vaccinazioni
        internal static bool IsPrestazioneCatalogoRegionale(int IdPrestazione)
        {
            bool isEventoRegionale = false;


            try
            {
                // The inner join returns nothing when the prestazione has no nomenclator in
                // NOMENCLATORI, and the result then stays false.
                string _sqlQuery = "Select Prestazioni.ID_NOMENCLATORE FROM Prestazioni Inner Join NOMENCLATORI On Prestazioni.ID_NOMENCLATORE = NOMENCLATORI.ID_NOMENCLATORE WHERE Prestazioni.Id_Prestazione = @Id_Prestazione;";

                IList<IDbDataParameter> _plist = new List<IDbDataParameter>();
                _plist.Add(new OleDbParameter("@Id_Prestazione", IdPrestazione));
                var IdNomeclatore = Utils.ExecuteScalar(_sqlQuery, Utils.GetConnectionString(Utils.TipoDbVenere.Data5), _plist);

                // The value must be a boxed int, and any other type leaves the result false, as do
                // nomenclator ids 0 and 1. Every other id marks a prestazione from a regional
                // catalogue.
                if ((IdNomeclatore != null) && (IdNomeclatore.GetType() == typeof(int)))
                {
                    int _IdNomeclatore = (int)IdNomeclatore;
                    if ((_IdNomeclatore != 0) && (_IdNomeclatore != 1))
                        isEventoRegionale = true;
                    else
                        isEventoRegionale = false;
                }
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
                isEventoRegionale = false;
            }
            return isEventoRegionale;

        }


        internal static string GetCodicePrestazioneCatalogo(int IdPrestazione)
        {
            try
            {
                string _sqlQuery = "SELECT Prestazioni.PR_CODE_MW FROM Prestazioni WHERE Prestazioni.Id_Prestazione=@Id_Prestazione;";


                IList<IDbDataParameter> _plist = new List<IDbDataParameter>();
                _plist.Add(new OleDbParameter("@Id_Prestazione", IdPrestazione));
                var Codice = Utils.ExecuteScalar(_sqlQuery, Utils.GetConnectionString(Utils.TipoDbVenere.Data5), _plist);

                // PR_CODE_MW is returned only when it is a string. Null, any other type, or a
                // failure gives an empty string.
                if ((Codice != null) && (Codice.GetType() == typeof(string)))
                {
                    return (string)Codice;
                }
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
                return string.Empty;
            }
            return string.Empty;
        }

        internal static string GetDescrizionePrestazioneCatalogo(string codiceRegionale)
        {
            try
            {
                // Reverse lookup by regional code that returns the abbreviated description. A null
                // scalar casts to null and is returned as null. A value that is not a string
                // throws on the cast and, after logging, gives an empty string.
                string _sqlQuery = "SELECT Prestazioni.Prestazione_Abbreviata FROM Prestazioni WHERE Prestazioni.PR_CODE_MW=@codiceRegionale;";


                IList<IDbDataParameter> _plist = new List<IDbDataParameter>();
                _plist.Add(new OleDbParameter("@codiceRegionale", codiceRegionale));
                var Codice = Utils.ExecuteScalar(_sqlQuery, Utils.GetConnectionString(Utils.TipoDbVenere.Data5), _plist);

                return (string)Codice;
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
                return string.Empty;
            }
        }


        internal static string GetCodiceCategoriaRischio(string CodIntCatRischio)
        {
            try
            {
                // Translates the internal risk-category key to its Code column. The same null and
                // cast rules as in GetDescrizionePrestazioneCatalogo apply.
                string _sqlQuery = "SELECT VacCatRischio.Code FROM VacCatRischio WHERE VacCatRischio.Codice=@CodIntCatRischio;";


                IList<IDbDataParameter> _plist = new List<IDbDataParameter>();
                _plist.Add(new OleDbParameter("@CodIntCatRischio", CodIntCatRischio));
                var Codice = Utils.ExecuteScalar(_sqlQuery, Utils.GetConnectionString(Utils.TipoDbVenere.Data5), _plist);

                return (string)Codice;
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
                return string.Empty;
            }
        }


        internal static string GetDescrizioneCategoriaRischio(string CodIntCatRischio)
        {
            try
            {
                // Uses the same key as GetCodiceCategoriaRischio but reads Descrizione instead.
                string _sqlQuery = "SELECT VacCatRischio.Descrizione FROM VacCatRischio WHERE VacCatRischio.Codice=@CodIntCatRischio;";


                IList<IDbDataParameter> _plist = new List<IDbDataParameter>();
                _plist.Add(new OleDbParameter("@CodIntCatRischio", CodIntCatRischio));
                var Des = Utils.ExecuteScalar(_sqlQuery, Utils.GetConnectionString(Utils.TipoDbVenere.Data5), _plist);

                return (string)Des;
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
                return string.Empty;
            }
        }

        internal static ID DecodificaTipologiaVaccinazione(int CodIntTipoVacc, System.Data.OleDb.OleDbConnection connection)
        {
            IDataReader _stat = null;
            ID tipoVacc = new ID();
            try
            {
                string _quer = "SELECT * FROM Vaccinazioni WHERE Vaccinazioni.id_vaccinazione=@CodIntTipoVacc;";

                IList<System.Data.IDbDataParameter> _plist = new List<System.Data.IDbDataParameter>();
                _plist.Add(new OleDbParameter("@CodIntTipoVacc", CodIntTipoVacc));
                // Runs on the caller's connection, and only the reader is closed in finally.
                _stat = Utils.ExecuteReaderStatic(connection, _quer, _plist);
                if (_stat.Read())
                {
                    // in base al tipo di Codice gestisco il ritorno del codice nel Json
                    if (Utils.GetValueOrDefault<string>(_stat, "Tipo") == "P")
                    {
                        tipoVacc = new ID(Utils.GetValueOrDefault<int>(_stat, "id_vaccinazione").ToString(), CodeSystemName.CODICEINTERNOAPPLICATIVOCC, Utils.GetValueOrDefault<string>(_stat, "Descrizione_Vaccinazione"));
                    }
                    else //è C
                    {
                        string _tipoVaccinazione = Utils.GetValueOrDefault<string>(_stat, "Codice").ToString();
                        // Drops everything up to and including the first underscore, so ABC_123
                        // gives 123. With no underscore, IndexOf returns -1, the start becomes 0,
                        // and the whole code is kept.
                        _tipoVaccinazione = _tipoVaccinazione.Substring(_tipoVaccinazione.IndexOf("_") + 1);
                        tipoVacc = new ID(_tipoVaccinazione, CodeSystemName.CATALOGOREGIONALETIPOLOGIAVACCINO, Utils.GetValueOrDefault<string>(_stat, "Descrizione_Vaccinazione"));
                    }
                    return tipoVacc;
                }
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
                return tipoVacc;
            }
            finally
            {
                Utils.CloseReader(_stat);
            }
            // With no row, the result is the empty ID created at the start.
            return tipoVacc;
        }



        internal static string GetCodiceTipoVaccinazione(int CodIntTipoVacc)
        {
            try
            {
                string _codiceTipoVaccinazione = "";
                string _quer = "SELECT Vaccinazioni.Codice FROM Vaccinazioni WHERE Vaccinazioni.id_vaccinazione=@CodIntTipoVacc;";


                IList<IDbDataParameter> _plist = new List<IDbDataParameter>();
                _plist.Add(new OleDbParameter("@CodIntTipoVacc", CodIntTipoVacc));
                // Applies the same underscore rule as DecodificaTipologiaVaccinazione. A null
                // scalar throws on Substring and is logged, giving an empty string.
                _codiceTipoVaccinazione = (string)Utils.ExecuteScalar(_quer, Utils.GetConnectionString(Utils.TipoDbVenere.Data5), _plist);
                _codiceTipoVaccinazione = _codiceTipoVaccinazione.Substring(_codiceTipoVaccinazione.IndexOf("_") + 1);
                return _codiceTipoVaccinazione;
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
                return string.Empty;
            }
        }


        internal static string GetDescrizioneTipoVaccinazione(int CodIntTipoVacc)
        {
            try
            {
                string _codiceTipoVaccinazione = "";
                string _quer = "SELECT Vaccinazioni.Descrizione_Vaccinazione FROM Vaccinazioni WHERE Vaccinazioni.id_vaccinazione=@CodIntTipoVacc;";


                IList<IDbDataParameter> _plist = new List<IDbDataParameter>();
                _plist.Add(new OleDbParameter("@CodIntTipoVacc", CodIntTipoVacc));
                // A null scalar is returned as null. Only a failure or a value that is not a
                // string gives an empty string.
                _codiceTipoVaccinazione = (string)Utils.ExecuteScalar(_quer, Utils.GetConnectionString(Utils.TipoDbVenere.Data5), _plist);
                return _codiceTipoVaccinazione;
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
                return string.Empty;
            }
        }


        internal static string GetDescrizioneViaDiSomministrazione(string value)
        {
            try
            {
                // Letter codes map to Italian labels, and unknown or null codes give an empty
                // string. DecodificaViaDiSomministrazione holds the same labels for numeric codes,
                // and the two tables are independent of each other.
                switch (value)
                {
                    case "I":
                        return "Intramuscolare";
                    case "S":
                        return "Sottocutanea";
                    default:
                        return "";
                }
            }
            catch (Exception)
            {
                return "";
            }

        }


        internal static string GetDescrizioneSitoDiSomministrazione(string value)
        {
            try
            {
                // GD and GS read Gluteo medio, while the numeric DecodificaSitoDiSomministrazione
                // uses Gluteo destro and Gluteo sinistro for 5 and 6. The two tables are
                // maintained separately.
                switch (value)
                {
                    case "BD":
                        return "Braccio destro";
                    case "BS":
                        return "Braccio sinistro";
                    case "CD":
                        return "Coscia destra";
                    case "CS":
                        return "Coscia sinistra";
                    case "GD":
                        return "Gluteo medio destro";
                    case "GS":
                        return "Gluteo medio sinistro";
                    case "N":
                        return "Natica";
                    default:
                        return "";
                }
            }
            catch (Exception)
            {
                return "";
            }

        }



        internal static string GetDescrizioneCompletamentoSomministrazione(string value)
        {
            try
            {
                // C reads Completa here, while the numeric 1 in
                // DecodificaCompletamentoSomministrazione reads Completata. Unknown or null codes
                // give an empty string.
                switch (value)
                {
                    case "C":
                        return "Completa";
                    case "R":
                        return "Rifiutata";
                    case "N":
                        return "Non somministrata";
                    case "P":
                        return "Parzialmente somministrata";
                    default:
                        return "";
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        internal static string DecodificaTipoVisita(int tipo)
        {
            // 4 is not listed and, like any unknown value, gives the same label as 2.
            switch (tipo)
            {
                case 1:
                    return "Visita ambulatoriale";
                    
                case 2:
                    return "Visita controllo";
                    
                case 3:
                    return "Visita domicilio";
                    
                case 5:
                    return "Assistenza telefonica";
                    
                case 6:
                    return "ADI";
                    
                case 7:
                    return "ADP";
                    
                default:
                    return "Visita controllo";
                    
            }
        }
        internal static ID DecodificaCategoriaDiRischio(int Id)
        {
            // Reads from VDB_VENWORK without a try, so a query failure reaches the caller, and no
            // row gives null. The ID is tagged with the vaccine-type code system.
            string _testataQuery = "SELECT Codice, Descrizione  FROM TabVaccCatRis  WHERE Codice=@Codice";
            IList<IDbDataParameter> _plist = new List<IDbDataParameter>();
            _plist.Add(new OleDbParameter("@Codice", Id));

            ID catrisk = null;
            IDataReader _testataReader = Utils.ExecuteReader(_testataQuery, Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK), _plist);
            if (_testataReader.Read())
            {
                catrisk = new ID(Utils.GetValueOrDefault<int>(_testataReader, "Codice").ToString(),
                     CodeSystemName.CATALOGOREGIONALETIPOLOGIAVACCINO, Utils.GetValueOrDefault<string>(_testataReader, "Descrizione"));

            }
            Utils.CloseReader(_testataReader);
            return catrisk;
        }

        internal static ID DecodificaCompletamentoSomministrazione(int Id)
        {
            // 0 and unknown values give null. 2 and 5 share the label Rifiutata but each keeps its
            // own number as the code.
            switch (Id)
            {
                case 0:
                    return null;                    
                case 1:
                    return new ID(Id.ToString(), CodeSystemName.CATALOGOREGIONALECOMPLETAMENTOSOMMINISTRAZIONE, "Completata");
                case 2:
                    return new ID(Id.ToString(), CodeSystemName.CATALOGOREGIONALECOMPLETAMENTOSOMMINISTRAZIONE, "Rifiutata");
                case 3:
                    return new ID(Id.ToString(), CodeSystemName.CATALOGOREGIONALECOMPLETAMENTOSOMMINISTRAZIONE, "Non somministrata");
                case 4:
                    return new ID(Id.ToString(), CodeSystemName.CATALOGOREGIONALECOMPLETAMENTOSOMMINISTRAZIONE, "Parzialmente somministrata");
                case 5:
                    return new ID(Id.ToString(), CodeSystemName.CATALOGOREGIONALECOMPLETAMENTOSOMMINISTRAZIONE, "Rifiutata");          
                default:
                    return null;
            }
        }

        internal static ID DecodificaViaDiSomministrazione(int Id)
        {
            // Only 1 and 2 are known, and every other value gives null.
            switch (Id)
            {
                case 1:
                    return new ID(Id.ToString(), CodeSystemName.CATALOGOREGIONALEVIADISOMMINISTRAZIONE, "Intramuscolare");
                case 2:
                    return new ID(Id.ToString(), CodeSystemName.CATALOGOREGIONALEVIADISOMMINISTRAZIONE, "Sottocutanea");              
                default:
                    return null;
            }
        }

        internal static ID DecodificaSitoDiSomministrazione(int Id)
        {
            // 1 to 7 each map to a site, with the number as text for the code. Every other value
            // gives null.
            switch (Id)
            {
                case 1:
                    return new ID(Id.ToString(), CodeSystemName.CATALOGOREGIONALESITODISOMMINISTRAZIONE, "Braccio destro");
                case 2:
                    return new ID(Id.ToString(), CodeSystemName.CATALOGOREGIONALESITODISOMMINISTRAZIONE, "Braccio sinistro");
                case 3:
                    return new ID(Id.ToString(), CodeSystemName.CATALOGOREGIONALESITODISOMMINISTRAZIONE, "Coscia destra");
                case 4:
                    return new ID(Id.ToString(), CodeSystemName.CATALOGOREGIONALESITODISOMMINISTRAZIONE, "Coscia sinistra");
                case 5:
                    return new ID(Id.ToString(), CodeSystemName.CATALOGOREGIONALESITODISOMMINISTRAZIONE, "Gluteo destro");
                case 6:                
                    return new ID(Id.ToString(), CodeSystemName.CATALOGOREGIONALESITODISOMMINISTRAZIONE, "Gluteo sinistro");
                case 7:
                    return new ID(Id.ToString(), CodeSystemName.CATALOGOREGIONALESITODISOMMINISTRAZIONE, "Natica");
                default:
                    return null;
            }
        }

        internal static ID DecodificaVaccinazione(string Id)
        {
            string _testataQuery = "SELECT codice, Descr, Atc FROM Vacciz WHERE codice=@codice";
            IList<IDbDataParameter> _plist = new List<IDbDataParameter>();
            // A null Id is sent as DBNull, so the parameter carries a SQL NULL. Because codice =
            // NULL matches no row in SQL, the result is then null.
            _plist.Add(new OleDbParameter("@codice", (object)Id ?? DBNull.Value));

            ID vacciz = null;
            IDataReader _testataReader = Utils.ExecuteReader(_testataQuery, Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK), _plist);
            if (_testataReader.Read())
            {
                // The code is read as an int and written back as text, under the vaccine-type code
                // system.
                vacciz = new ID(Utils.GetValueOrDefault<int>(_testataReader, "Codice").ToString(),
                     CodeSystemName.CATALOGOREGIONALETIPOLOGIAVACCINO, Utils.GetValueOrDefault<string>(_testataReader, "Descr"));

            }
            Utils.CloseReader(_testataReader);
            return vacciz;
        }

        #endregion vaccinazioni
    }
}
