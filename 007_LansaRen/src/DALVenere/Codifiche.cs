/*
 * Turns codes read from two OLE DB databases, chosen through Utils.TipoDbVenere (mostly
 * VDB_VENWORK, sometimes VDB_VENERE), into descriptions and model objects such as ID, Comune,
 * Farmaco, Problema and Prestazione. Most lookups declare the columns they want as FieldDecode
 * entries and hand them to InternalDecode. InternalDecode runs one parameterised query and copies
 * the first row's non-null values into those entries, so callers read a null Value as not found.
 * Other methods open their own reader, or go through SearchTableItem for single-column lookups by
 * key. A few map numbers or letters to codes without any query. Error handling differs by method:
 * some log and return null or empty, InternalDecode logs and rethrows, and some let exceptions
 * through unlogged or swallow them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using valvivex.Integra.Model.Entita;
using LansaRen.Models;
using valvivex.Integra.Model.CustomTypes;
using System.Linq;

namespace LansaRen.DALVenere
{
    /// <summary>
    /// Stateless helpers: every member is static and the only state is per call, so methods can be
    /// called in any order. Each method closes the reader or connection it obtains before
    /// returning.
    /// </summary>
    internal static class Codifiche
    {
        /// <summary>
        /// Maps an index to an allergy category using upper bounds checked in ascending order, each
        /// exclusive. For example, 35 fails &lt; 34 but passes &lt; 38, giving DERMATOFAGOIDI. 229
        /// gives EPITELI, and 230 or more gives an empty string. There is no lower bound, so any
        /// negative index gives GRAMINACEE.
        /// </summary>
        internal static string DecodificaCategoriaAllergia(int indice)
        {
            string tipoAllergia = "";

            if (indice < 34) tipoAllergia = "GRAMINACEE";
            else if (indice < 38) tipoAllergia = "DERMATOFAGOIDI";
            else if (indice < 48) tipoAllergia = "POLVERI";
            else if (indice < 130) tipoAllergia = "ALIMENTI";
            else if (indice < 154) tipoAllergia = "MICOFITI";
            else if (indice < 172) tipoAllergia = "COMPOSITE";
            else if (indice < 202) tipoAllergia = "ALBERI";
            else if (indice < 222) tipoAllergia = "ERBE_PIANTE";
            else if (indice < 230) tipoAllergia = "EPITELI";
            else tipoAllergia = "";
            return tipoAllergia;
        }
        /// <summary>
        /// Returns an ID for an allergy substance, or null when the index has no category, no row
        /// matches, or anything fails (the error is logged).
        /// </summary>
        internal static ID DecodificaAllergia(string codice, int indice)
        {
            ID id = null;

            string tipoAllergia = Codifiche.DecodificaCategoriaAllergia(indice);
            // An empty category skips the query entirely, so out-of-range indexes never reach the
            // database.
            if (!String.IsNullOrEmpty(tipoAllergia))
            {
                IDataReader drAllergie = null;
                try
                {
                    // The code must be numeric and is shifted by one before the query: "5" becomes
                    // 6, which is both bound as the code and used as the returned ID's code. A
                    // non-numeric or null code throws here, lands in the catch, and yields null.
                    int idTipoRec = Int32.Parse(codice) + 1;
                    string cmdTextAllergie = "SELECT * FROM ALLERGIE WHERE ALLERGIE.codice=@codice AND ALLERGIE.tipo=@tipo;";
                    // Parameters are listed in the order of the placeholders in the SQL text, code
                    // first and type second; with OLE DB command text they are matched by
                    // position, not by name.
                    var parsAllergie = new List<IDbDataParameter>()
                {
                    new OleDbParameter("@idTipoRec", idTipoRec.ToString()),
                    new OleDbParameter("@tipo", tipoAllergia)
                };
                    drAllergie = Utils.ExecuteReader(cmdTextAllergie, Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK), parsAllergie);
                    if (drAllergie.Read())
                    {
                        // Only the first matching row is read; its descr column becomes the
                        // display name.
                        id = new ID(idTipoRec.ToString(), CodeSystemName.CODICEINTERNOAPPLICATIVOCC, Utils.GetValueOrDefault<string>(drAllergie, "descr"));
                    }
                }
                catch (Exception ex)
                {
                    Utils.ErrorLogger(ex);
                }
                finally
                {
                    // Closing in finally releases the reader on the success, not-found and error
                    // paths alike.
                    if (drAllergie != null && !drAllergie.IsClosed) drAllergie.Close();
                }
            }
            return id;
        }

        /// <summary>
        /// Pulls one field out of a fixed-layout patient data string, using the offset and length
        /// stored in DEFCAMPI for the given record type and description. It then either returns the
        /// raw field or decodes it through ANAMNESI. Returns null when no DEFCAMPI row matches, the
        /// string is too short to reach the offset, or anything fails (logged).
        /// </summary>
        internal static ID DecodificaEsameOb(string datiPaz, string idTipoRec, string idDescrizione)
        {
            // ritorna il così detto ID forte
            // si va a prendere l'idDesc perchè lì dentro c'è proprio la descrizione dell'esame
            ID id = null;
            IDataReader dr = null;
            try
            {
                string cmdText = "SELECT * FROM DEFCAMPI WHERE DEFCAMPI.tiporec=@idTipoRec AND DEFCAMPI.Descrizione=@idDescrizione;";
                var pars = new List<IDbDataParameter>()
                {
                    new OleDbParameter("@idTipoRec", idTipoRec),
                    new OleDbParameter("@idDescrizione", idDescrizione)
                };
                dr = Utils.ExecuteReader(cmdText, Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK), pars);
                if (dr.Read())
                {
                    // Offset and length are stored as doubles and pass through ToString and
                    // Int32.Parse. The stored offset is 1-based, so 12.0 becomes "12", then 12,
                    // then index 11. A fractional value does not parse, ends in the catch, and
                    // gives a null result.
                    int offset = Int32.Parse(Utils.GetValueOrDefault<double>(dr, "offset").ToString()) - 1;
                    int lunghezza = Int32.Parse(Utils.GetValueOrDefault<double>(dr, "lunghezza").ToString());
                    // The field is taken only if the string extends past the offset; otherwise id
                    // stays null.
                    if (datiPaz.Length > offset)
                    {
                        // Clamps a field that runs off the end. With a 15-character string, offset
                        // 11 and length 6, 11 + 6 = 17 exceeds 15, so length becomes 4 and
                        // Substring(11, 4) takes the last four characters.
                        if (datiPaz.Length < offset + lunghezza) lunghezza = datiPaz.Length - offset;
                        string codElemento = datiPaz.Substring(offset, lunghezza);
                        string tabRifer = Utils.GetValueOrDefault<string>(dr, "tabrifer");
                        // tabrifer names the ANAMNESI type used to decode the field. When it is
                        // set, a missing ANAMNESI row makes the whole result null rather than
                        // falling back to the raw code.
                        if (String.IsNullOrEmpty(tabRifer))
                        {
                            // non decodifico, metto il codice qualora filtrata via questa categoria di anamnesi
                            id = new ID(codElemento, CodeSystemName.CODICEINTERNOAPPLICATIVOCC, idDescrizione);
                        }
                        else
                        {
                            // trovata decodifica, ritorno id completo
                            id = Codifiche.DecodificaAnamnesi(codElemento, tabRifer, idDescrizione);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
            }
            finally
            {
                if (dr != null && !dr.IsClosed) dr.Close();
            }
            return id;
        }

        /// <summary>
        /// Looks up the description of an ANAMNESI entry by type and code. Returns null when no row
        /// matches or on a logged error; idDescrizione is passed unchanged as the ID's second
        /// argument.
        /// </summary>
        internal static ID DecodificaAnamnesi(string codElemento, string tabRifer, string idDescrizione)
        {
            ID id = null;
            IDataReader dr = null;
            try
            {
                string cmdText = "SELECT * FROM ANAMNESI WHERE ANAMNESI.tipo=@tabRifer AND ANAMNESI.codice=@codElemento;";
                var pars = new List<IDbDataParameter>()
                {
                    new OleDbParameter("@tabRifer", tabRifer),
                    new OleDbParameter("@codElemento", codElemento)
                };
                dr = Utils.ExecuteReader(cmdText, Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK), pars);
                if (dr.Read())
                {
                    string descrizione = Utils.GetValueOrDefault<string>(dr, "descr");
                    id = new ID(codElemento, idDescrizione, descrizione);
                }
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
            }
            finally
            {
                if (dr != null && !dr.IsClosed) dr.Close();
            }
            return id;
        }

        /// <summary>
        /// Shortcut for the two-argument overload with throwCodCatastaleExc false.
        /// </summary>
        internal static Comune DecodificaComune(string codiceIstatComune)
        {
            return DecodificaComune(codiceIstatComune, false);
        }

        /// <summary>
        /// Builds a Comune from the CODICE row whose cod_istat matches. A null or empty code throws
        /// DALException. A code with no row still gives a Comune, built with the code and null
        /// city, province and CAP, because the FieldDecode values stay null. Database errors
        /// propagate from InternalDecode after being logged.
        /// </summary>
        internal static Comune DecodificaComune(string codiceIstatComune, bool throwCodCatastaleExc)
        {
            if (string.IsNullOrEmpty(codiceIstatComune)) throw new DALException(DALException.ExceptionCode.INTDAL_02000);

            var decodeFields = new Dictionary<string, FieldDecode>();
            decodeFields.Add("citta", new FieldDecode(typeof(string)));
            decodeFields.Add("provincia", new FieldDecode(typeof(string)));
            decodeFields.Add("cap", new FieldDecode(typeof(string)));
            decodeFields.Add("codcitta", new FieldDecode(typeof(string)));

            var dbType = Utils.TipoDbVenere.VDB_VENWORK;
            var query = "Select citta, cap, codcitta, provincia from CODICE where cod_istat=@codiceIstatComune";

            Comune comune;

            // Fills the four entries in place; any column that is absent from the row or null
            // keeps a null Value.
            InternalDecode(dbType, query, ref decodeFields, 
                DataHelper.GetParameter<OleDbParameter>("codiceIstatComune", codiceIstatComune) );

            comune = new Comune(codiceIstatComune, decodeFields["citta"].Value as string, decodeFields["provincia"].Value as string, decodeFields["cap"].Value as string);
            
            // A MEFCF ID is added only for a non-blank string codcitta; a whitespace-only value or
            // a non-string column value adds nothing.
            if (decodeFields["codcitta"].Value is string && !string.IsNullOrWhiteSpace((string)decodeFields["codcitta"].Value))
            {
                comune.AddID((string)decodeFields["codcitta"].Value, CodeSystemName.MEFCF, decodeFields["citta"].Value as string);
            }
            else
            {
                if (throwCodCatastaleExc)
                {
                    string cc = string.Empty;
                    ID idCodCatastale = comune.IDs.GetIDbyCodeSystem(CodeSystemName.ISTATCOMUNI);
                    if (idCodCatastale != null)
                    {
                        cc = idCodCatastale.DisplayName;
                    }
                }
            }            
            return comune;
        }

        /// <summary>
        /// Looks up a municipality by its cadastral code on the VDB_VENERE database, not
        /// VDB_VENWORK like the other methods here. Any error is logged and gives null, as does a
        /// code that is not found.
        /// </summary>
        internal static valvivex.Integra.Model.CustomTypes.Comune DecodificaComuneDaCodFisc(string codeComune)
        {
            // This check runs before the try, so a null or empty code throws DALException instead
            // of being logged and returned as null.
            if (string.IsNullOrEmpty(codeComune)) throw new DALException(DALException.ExceptionCode.INTDAL_02000);

            IDataReader dr = null;
            string query = "Select CITTA, CAP, COD_ISTAT, PROVINCIA from CODICE where CODCITTA=@codeFiscale";
            valvivex.Integra.Model.CustomTypes.Comune comune = null;
            try
            {
                var pars = new List<IDbDataParameter>()
                {
                    new OleDbParameter("@codeFiscale", codeComune)
                };
                dr = Utils.ExecuteReader(query, Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE), pars);
                if (dr.Read())
                {
                    comune = new Comune(Utils.GetValueOrDefault<string>(dr,"COD_ISTAT"), Utils.GetValueOrDefault<string>(dr, "CITTA"),
                        Utils.GetValueOrDefault<string>(dr, "PROVINCIA"), Utils.GetValueOrDefault<string>(dr, "CAP"));
                    // The cadastral code passed in becomes the MEFCF ID, with the city as display
                    // name; the Comune's own code comes from COD_ISTAT.
                    comune.AddID(codeComune, CodeSystemName.MEFCF, Utils.GetValueOrDefault<string>(dr, "CITTA"));
                }
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
                comune = null;
            }
            finally
            {
                if (dr != null && !dr.IsClosed) dr.Close();
            }
            return comune;
        }

        /// <summary>
        /// Returns the sCodAsl whose sDescriz equals the given description, or null when none
        /// matches. Errors are logged and rethrown by InternalDecode.
        /// </summary>
        internal static string DecodificaAslByDescr(string sDescrizASL)
        {
            var dbType = Utils.TipoDbVenere.VDB_VENWORK;
            string cmdText = "SELECT sCodAsl FROM DENOMASL WHERE (sDescriz = @codiceASL) ";

            string decodeFieldName = "sCodAsl";

            string sCodAsl = InternalDecode(dbType, cmdText, decodeFieldName, 
                DataHelper.GetParameter<OleDbParameter>("codiceASL", sDescrizASL) );
            return sCodAsl;
        }

        /// <summary>
        /// codPat is concatenated into the SQL text as an integer, while the region is bound as a
        /// parameter wrapped in dashes. For example, region "05" is bound as "-05-" and compared
        /// for equality with REGIONI. Returns CodOms, or null.
        /// </summary>
        internal static string DecodificaCodiceInternoEsenzione(int codPat, string codRegione)
        {
            var dbType = Utils.TipoDbVenere.VDB_VENWORK;

            string sCodAsl = InternalDecode(dbType, "SELECT CodOms FROM ESENTI_NEW WHERE (CODICE = " + codPat + ") and (REGIONI = [codRegione])", "CodOms",
                DataHelper.GetParameter<OleDbParameter>("codRegione", "-" + codRegione + "-") );
            return sCodAsl;
        }

        /// <summary>
        /// Returns the patologia text for a codoms value and region, or null. The two parameters
        /// are supplied in placeholder order, code first and region second. The region gets the
        /// same dash wrapping as in DecodificaCodiceInternoEsenzione.
        /// </summary>
        internal static string DecodificaEsenzione(string codiceEsenz, string codRegione)
        {
            var decodeFields = new Dictionary<string, FieldDecode>();
            decodeFields.Add("patologia", new FieldDecode(typeof(string)));

            var dbType = Utils.TipoDbVenere.VDB_VENWORK;
            string cmdText = "SELECT patologia FROM ESENTI_NEW where (codoms = [codiceEsenz]) and (REGIONI = [codRegione])";

            InternalDecode(dbType, cmdText, ref decodeFields,
                DataHelper.GetParameter<OleDbParameter>("codiceEsenz", codiceEsenz),
                DataHelper.GetParameter<OleDbParameter>("codRegione", "-" + codRegione + "-") );

            string descr = decodeFields["patologia"].Value as string;
            return descr;
        }

        /// <summary>
        /// Returns null when the code is empty or TAB_BRANCHE has no non-empty descri for it.
        /// </summary>
        internal static ID DecodificaBranca(string idBranca, string IdRegione = "")
        {
            ID id = null;
            if (!String.IsNullOrEmpty(idBranca))
            {
                // SearchTableItem returns an empty string when nothing is found and lets database
                // errors propagate, so the emptiness check below is the only not-found test.
                string descrBranca = Codifiche.SearchTableItem(Utils.TipoDbVenere.VDB_VENWORK, "TAB_BRANCHE", "codice", idBranca, "descri");
                if (!string.IsNullOrEmpty(descrBranca))
                {
                    id = new ID(idBranca, CodeSystemName.CODICEINTERNOAPPLICATIVOCC, descrBranca);
                }
            }
            return id;
        }

        /// <summary> Esegue una query su Venere, su una tabella e restituisce come string il valore del campo specificato </summary>
        private static string InternalDecode(Utils.TipoDbVenere tipoDb, string commandText, string decodeFieldName, params OleDbParameter[] commandParameters)
        {
            var dict = new Dictionary<string, Codifiche.FieldDecode>();
            dict.Add(decodeFieldName, new FieldDecode(typeof(string)));
            InternalDecode(tipoDb, commandText, ref dict, commandParameters);
            return dict[decodeFieldName].Value as string;
        }

        /// <summary>
        /// Runs commandText, reads only the first row, and copies each requested field's value into
        /// its FieldDecode. The keys must be column names returned by the query. Values are stored
        /// as the objects read, so a caller's "as string" yields null for a non-string column.
        /// </summary>
        private static void InternalDecode(Utils.TipoDbVenere tipoDb, string commandText, ref Dictionary<string, FieldDecode> decodeFields, params OleDbParameter[] commandParameters)
        {
            // Legge la tabellina di venere associata ai campi e ne valorizza la decodifica se ha trovato dei dati
            IDataReader dr = null;
            string QueryText = string.Empty;

            try
            {
                // commandParameters are passed in the given order; with OLE DB their order, not
                // their names, must match the placeholders in commandText.
                dr = Utils.ExecuteReader(commandText, Utils.GetConnectionString(tipoDb), commandParameters);
                // Values are gathered here first and assigned only after every field has been
                // read, so an exception while reading leaves all decodeFields untouched.
                var dict = new Dictionary<string, object>();
                if (dr.Read())
                {
                    foreach (string fieldName in decodeFields.Keys)
                    {
                        var decField = decodeFields[fieldName];
                        Type type = decField.Type;
                        var valueInDb = Utils.GetValueOrDefault<object>(dr, fieldName);
                        // Null results are skipped, so a FieldDecode whose column is null keeps
                        // its previous Value, which is null for freshly built entries.
                        if (valueInDb != null)  dict.Add(fieldName, valueInDb);
                    }
                    foreach (string fieldName in dict.Keys)
                    {
                        decodeFields[fieldName].Value = dict[fieldName];
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
                // Rethrown after logging, so every caller of InternalDecode sees database errors;
                // none of the callers in this class catch them.
                throw;
            }
            finally
            {
                // Runs on every path, including the rethrow, so the reader is never left open.
                Utils.CloseReader(dr);
            }
        }

        /// <summary>
        /// Generic lookup of the descr column of any table keyed by a codice column. Returns null
        /// when either argument is empty or no non-empty description is found.
        /// </summary>
        internal static ID DecodificaTabella(string tabella, string idElemento)
        {
            ID id = null;
            if (!String.IsNullOrEmpty(tabella) && !String.IsNullOrEmpty(idElemento))
            {
                string descrizione = Codifiche.SearchTableItem(Utils.TipoDbVenere.VDB_VENWORK, tabella, "codice", idElemento, "descr");
                if (!string.IsNullOrEmpty(descrizione))
                {
                    id = new ID(idElemento, CodeSystemName.CODICEINTERNOAPPLICATIVOCC, descrizione);
                }
            }
            return id;
        }

        /// <summary>
        /// Shortcut for the two-argument overload with throwCodCatastaleExc false, which is the
        /// path that can fall back to a name-only Comune.
        /// </summary>
        internal static Comune DecodificaNomeComune(string nomeComune)
        {
            return DecodificaNomeComune(nomeComune, false);
        }

        /// <summary>
        /// Looks up a Comune by exact city name in CODICE. When the row carries a non-blank
        /// codcitta, it is attached as a MEFCF ID.
        /// </summary>
        internal static Comune DecodificaNomeComune(string nomeComune, bool throwCodCatastaleExc)
        {
            var decodeFields = new Dictionary<string, FieldDecode>();
            decodeFields.Add("cod_istat", new FieldDecode(typeof(string)));
            decodeFields.Add("citta", new FieldDecode(typeof(string)));
            decodeFields.Add("provincia", new FieldDecode(typeof(string)));
            decodeFields.Add("cap", new FieldDecode(typeof(string)));
            decodeFields.Add("codcitta", new FieldDecode(typeof(string)));

            // A null name becomes empty so that a parameter value is always bound; an empty name
            // also skips the name-only fallback below.
            if (nomeComune == null) nomeComune = string.Empty;

            var dbType = Utils.TipoDbVenere.VDB_VENWORK;
            Comune comune;

            InternalDecode(dbType, "Select citta, cap, provincia, codcitta, cod_istat from CODICE where citta=@nomeComune", ref decodeFields,
                DataHelper.GetParameter<OleDbParameter>("nomeComune", nomeComune) );

            // Built before knowing whether a row was found; with no row, all four values are null.
            comune = new Comune(decodeFields["cod_istat"].Value as string, decodeFields["citta"].Value as string, decodeFields["provincia"].Value as string, decodeFields["cap"].Value as string);
            if (decodeFields["codcitta"].Value is string && !String.IsNullOrWhiteSpace((string)decodeFields["codcitta"].Value))
            {
                comune.AddID((string)decodeFields["codcitta"].Value, CodeSystemName.MEFCF, decodeFields["citta"].Value as string);
            }
            else
            {
                if (throwCodCatastaleExc)
                {
                    string cc = string.Empty;
                    ID idCodCatastale = comune.IDs.GetIDbyCodeSystem(CodeSystemName.ISTATCOMUNI);
                    if (idCodCatastale != null)
                    {
                        cc = idCodCatastale.DisplayName;
                    }
                }
                else
                {
                    // With no non-blank codcitta and a non-empty name, the Comune just built is
                    // replaced by one holding only the name. For example, "X" with no matching row
                    // gives Comune(null, "X"). A found row with a blank codcitta also loses its
                    // cod_istat, province and CAP. An empty name keeps the all-null Comune.
                    if (!string.IsNullOrEmpty(nomeComune))
                        comune = new Comune(null, nomeComune);
                }
            }
            return comune;
        }

        /// <summary>
        /// Returns the descr of the revocation reason with the given code, or null when none
        /// matches.
        /// </summary>
        internal static string DecodificaMotivoRevocaByCode(string cod)
        {
            var decodeFields = new Dictionary<string, FieldDecode>();
            decodeFields.Add("descr", new FieldDecode(typeof(string)));

            var dbType = Utils.TipoDbVenere.VDB_VENWORK;
            string cmdText = "SELECT descr FROM MotiviRevoca WHERE [Codice]=@Codice";

            InternalDecode(dbType, cmdText, ref decodeFields,
                DataHelper.GetParameter<OleDbParameter>("Codice", cod) );

            return decodeFields["descr"].Value as string;
        }
        /// <summary>
        /// Reverse lookup. An empty description returns null without a query; otherwise it returns
        /// the first matching codice, or null. The positional ? placeholder takes the single
        /// parameter regardless of its name.
        /// </summary>
        internal static string DecodificaMotivoRevocaByDescription(string descr)
        {
            if (string.IsNullOrEmpty(descr)) return null;
            var decodeFields = new Dictionary<string, FieldDecode>();
            decodeFields.Add("codice", new FieldDecode(typeof(string)));

            var dbType = Utils.TipoDbVenere.VDB_VENWORK;
            string cmdText = "SELECT codice FROM MotiviRevoca WHERE descr=?";

            InternalDecode(dbType, cmdText, ref decodeFields, new OleDbParameter("@descr", descr));

            return decodeFields["codice"].Value as string;
        }

        /// <summary>
        /// Always returns an ID with code system ATC, even when no row matches; in that case its
        /// code and description are both null. Database errors propagate.
        /// </summary>
        internal static ID DecodificaATC(string codiceATC)
        {
            var decodeFields = new Dictionary<string, FieldDecode>();
            decodeFields.Add("ATC", new FieldDecode(typeof(string)));
            decodeFields.Add("descriz", new FieldDecode(typeof(string)));

            var dbType = Utils.TipoDbVenere.VDB_VENWORK;
            string cmdText = "SELECT ATC, descriz FROM ATC where ATC = [codiceATC]";
            ID id;
            string cod, desc;

            InternalDecode(dbType, cmdText, ref decodeFields,
                DataHelper.GetParameter<OleDbParameter>("codiceATC", codiceATC) );

            id = new ID();
            cod = decodeFields["ATC"].Value as string;
            desc = decodeFields["descriz"].Value as string;
            id = new ID(cod, CodeSystemName.ATC, desc);

            return id;
        }

        /// <summary>
        /// Reads one drug record by codsan from the given table, joined to ATC for the description.
        /// Returns null when no row matches or when anything throws; errors here are swallowed
        /// without logging.
        /// </summary>
        internal static Farmaco DecodificaFarmaco(string tabella, string codMinSan)
        {
            IDataReader dr = null;
            try
            {
                // tabella is formatted into the SQL text in four places, so it must be a bare
                // table name. The LEFT JOIN keeps drugs with no ATC row, whose atc and descriz
                // then come from GetValueOrDefault's default.
                string cmdText = string.Format("SELECT {0}.codsan, {0}.specialita, atc.atc, atc.descriz FROM {0} LEFT JOIN atc ON {0}.atc = atc.atc WHERE {0}.codsan=@codsan;", tabella);
                var pars = new List<IDbDataParameter>()
                {
                    new OleDbParameter("@codsan", codMinSan)
                };
                dr = Utils.ExecuteReader(cmdText, Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK), pars);
                if (dr.Read())
                {
                    valvivex.Integra.Model.CustomTypes.Farmaco farmaco = new Farmaco(
                        Utils.GetValueOrDefault<string>(dr, "codsan"),
                        Utils.GetValueOrDefault<string>(dr, "specialita"),
                        Utils.GetValueOrDefault<string>(dr, "atc"),
                        Utils.GetValueOrDefault<string>(dr, "descriz"));
                    // Returning inside the try still runs the finally, so the reader is closed
                    // before the Farmaco reaches the caller.
                    return farmaco;
                }
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (dr != null && !dr.IsClosed) dr.Close();
            }
            return null;
        }

        /// <summary>
        /// Resolves a codspe number in three steps: pick the table from the number's range, find
        /// its codsan there, then load the full record. A codspe with no row gives an empty codsan,
        /// which is still passed to the final lookup. Errors from SearchTableItem propagate.
        /// </summary>
        internal static Farmaco DecodificaFarmaco(int codSpe)
        {
            string tabella = DecodificaTipoFarmaco(codSpe);
            string codMinSan = Codifiche.SearchTableItem(Utils.TipoDbVenere.VDB_VENWORK, tabella, "codspe", codSpe.ToString(), "codsan");
            return DecodificaFarmaco(tabella, codMinSan);
        }

        /// <summary>
        /// Maps a codspe number to its table by range. Leading zeros in these C# literals do not
        /// make them octal, so 000000 and 099999 are plain decimal. For example, 150000 and 1500000
        /// give SPEFAR2, 3500000 gives SPEFAR, 4200000 gives FARM_PER and 6000000 gives SPEFAR4. A
        /// negative number matches no branch and keeps the SPEFAR default.
        /// </summary>
        internal static string DecodificaTipoFarmaco(int codSpe)
        {
            string tabella = "SPEFAR";
            if ((codSpe >= 000000 && codSpe <= 099999) || (codSpe >= 3000000 && codSpe <= 3999999))
            {
                tabella = "SPEFAR";
            }
            else if ((codSpe >= 100000 && codSpe <= 199999) || (codSpe >= 1000000 && codSpe <= 1999999))
            {
                tabella = "SPEFAR2";
            }
            else if ((codSpe >= 200000 && codSpe <= 299999) || (codSpe >= 2000000 && codSpe <= 2999999))
            {
                tabella = "SPEFAR3";
            }
            else if ((codSpe >= 300000 && codSpe <= 999999) || (codSpe >= 5000000))
            {
                tabella = "SPEFAR4";
            }
            else if (codSpe >= 4000000 && codSpe <= 4999999)
            {
                tabella = "FARM_PER";
            }
            return tabella;
        }

        /// <summary>
        /// Maps a progressive item number to a category using inclusive bounds on both ends. For
        /// example, 17 and 18 give DERMATOFAGOIDI, and 114 gives EPITELI. Negatives and anything
        /// above 114 give an empty string. The ranges differ from DecodificaCategoriaAllergia's, so
        /// the two methods are not interchangeable.
        /// </summary>
        internal static string DecodificaTipoAllergia(int progressVoce)
        {
            string tipoAllergia = string.Empty;
            if (progressVoce >= 0 && progressVoce <= 16)
            {
                tipoAllergia = "GRAMINACEE";
            }
            else if (progressVoce >= 17 && progressVoce <= 18)
            {
                tipoAllergia = "DERMATOFAGOIDI";
            }
            else if (progressVoce >= 19 && progressVoce <= 23)
            {
                tipoAllergia = "POLVERI";
            }
            else if (progressVoce >= 24 && progressVoce <= 64)
            {
                tipoAllergia = "ALIMENTI";
            }
            else if (progressVoce >= 65 && progressVoce <= 76)
            {
                tipoAllergia = "MICOFITI";
            }
            else if (progressVoce >= 77 && progressVoce <= 85)
            {
                tipoAllergia = "COMPOSITE";
            }
            else if (progressVoce >= 86 && progressVoce <= 100)
            {
                tipoAllergia = "ALBERI";
            }
            else if (progressVoce >= 101 && progressVoce <= 110)
            {
                tipoAllergia = "ERBE_PIANTE";
            }
            else if (progressVoce >= 111 && progressVoce <= 114)
            {
                tipoAllergia = "EPITELI";
            }
            return tipoAllergia;
        }

        /// <summary>
        /// Adds one ID for each matching row, so duplicate rows give duplicate IDs. A null code is
        /// bound as DBNull. Exceptions propagate after the reader is closed.
        /// </summary>
        internal static Prestazione DecodificaPrestazione(string codiceEsame)
        {
            valvivex.Integra.Model.CustomTypes.Prestazione prestazione = new Prestazione();
            string queryText = "Select * from Prestazion where sCodPresta = @codiceEsame";
            var pars = new List<IDbDataParameter>()
            {
                new OleDbParameter("@codiceEsame", (object)codiceEsame ?? DBNull.Value)
            };
            // The reader is obtained before the try, so a failure here propagates with nothing to
            // close.
            IDataReader dr = Utils.ExecuteReader(queryText, Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK), pars);
            try
            {
                while (dr.Read())
                {
                    string descrizione = Utils.GetValueOrDefault<string>(dr, "sDesPresta");
                    // Each ID reuses the code passed in, not a value read from the row; with no
                    // rows, the Prestazione comes back with no IDs.
                    prestazione.AddID(codiceEsame, CodeSystemName.CODICEINTERNOAPPLICATIVOCC, descrizione);
                }
            }
            finally
            {
                if (dr != null && !dr.IsClosed) dr.Close();
            }
            return prestazione;
        }

        /// <summary>
        /// Looks up a substance description by allergy type and numeric code. Always returns an ID,
        /// with an empty code string and a description that is null when nothing matches. Errors
        /// propagate from InternalDecode.
        /// </summary>
        internal static ID DecodificaSostanza(string tipoAllergia, int codiceSostanza)
        {
            var decodeFields = new Dictionary<string, FieldDecode>();
            decodeFields.Add("descr", new FieldDecode(typeof(string)));

            var dbType = Utils.TipoDbVenere.VDB_VENWORK;
            string cmdText = "SELECT descr FROM ALLERGIE where (tipo = [tipoAllergia]) and (codice = [codiceSostanza])";
            ID id;
            string  desc;

            // The substance code is bound as its decimal string (42 as "42"), in placeholder
            // order: type first, code second.
            InternalDecode(dbType, cmdText, ref decodeFields,
                DataHelper.GetParameter<OleDbParameter>("tipoAllergia", tipoAllergia),
                DataHelper.GetParameter<OleDbParameter>("codiceSostanza", codiceSostanza.ToString()) );

            id = new ID();
            string cod = "";
            desc = decodeFields["descr"].Value as string;
            id = new ID(cod, CodeSystemName.CODICEINTERNOAPPLICATIVOCC, desc);

            return id;
        }

        /// <summary>
        /// Tries ICD9 in VDB_VENWORK first, and MALATTIE in VDB_VENERE only when that gives no
        /// non-empty description. Returns null when both fail; database errors from either query
        /// propagate.
        /// </summary>
        internal static Problema DecodificaProblemaICD9(string codiceProblema)
        {
            Problema problema = null;
            var decodeFields = new Dictionary<string, FieldDecode>();
            decodeFields.Add("des", new FieldDecode(typeof(string)));

            var dbType = Utils.TipoDbVenere.VDB_VENWORK;
            string cmdText = "SELECT des FROM ICD9 where (cod = [codiceProblema])";
            string desc;

            InternalDecode(dbType, cmdText, ref decodeFields,
                DataHelper.GetParameter<OleDbParameter>("codiceProblema", codiceProblema) );

            desc = decodeFields["des"].Value as string;

            if (!String.IsNullOrEmpty(desc)) problema = new Problema(codiceProblema, desc);
            else
            {
                var decodeFields2 = new Dictionary<string, FieldDecode>();
                decodeFields2.Add("DESCR_TIPO", new FieldDecode(typeof(string)));

                cmdText = "SELECT DESCR_TIPO FROM MALATTIE where (codice = [codiceProblema])";
                // The fallback uses a separate FieldDecode map and the other database, so nothing
                // from the first attempt carries over into it.
                InternalDecode(Utils.TipoDbVenere.VDB_VENERE, cmdText, ref decodeFields2,
                    DataHelper.GetParameter<OleDbParameter>("codiceProblema", codiceProblema) );

                desc = decodeFields2["DESCR_TIPO"].Value as string;
                if (!String.IsNullOrEmpty(desc)) problema = new Problema(codiceProblema, desc);
            }
            return problema;
        }

        /// <summary>
        /// Drops the first dot-separated segment of codOms and decodes the rest as an ICD9 code.
        /// For example, "X.250" looks up "250" and "X.250.01" looks up "250.01". A code with no
        /// dot, or with more than two dots, leaves cod empty and returns null without a query. A
        /// null codOms throws NullReferenceException at Split.
        /// </summary>
        internal static Problema DecodificaProblemaEsenzione (string codOms)
        { 
            Problema problema = null;
            string cod = "";
            string[] julianDay = codOms.Split('.');
            switch (julianDay.Length)
            {
                case 1:
                    break;
                case 2:
                    cod = julianDay[1];
                    break;
                case 3:
                    cod = julianDay[1] + "." + julianDay[2];
                    break;
            }
            if(!String.IsNullOrEmpty(cod)) problema = DecodificaProblemaICD9(cod);

            return problema;
        }
        
        /// <summary>
        /// Binds valoreChiave to the [valoreChiave] placeholder. Errors are logged and give an
        /// empty string.
        /// </summary>
        internal static string SearchTableItem0(Utils.TipoDbVenere TipoDbVen, string nomeTabella, string campoChiave, string valoreChiave, string campoCercato)
        {
            string valore = string.Empty;
            // An empty or null key returns the empty string without touching the database.
            if (!String.IsNullOrEmpty(valoreChiave))
            {
                IDataReader dr = null;
                try
                {
                    string cmdText = "";
                    // Table and key field names are formatted into the SQL text; only the key
                    // value is a parameter, and only the first row is read.
                    cmdText = string.Format("SELECT * FROM {0} WHERE {1} = [valoreChiave]", nomeTabella, campoChiave);
                    dr = Utils.ExecuteReader(cmdText, Utils.GetConnectionString(TipoDbVen), new List<IDbDataParameter> { DataHelper.GetParameter<OleDbParameter>("valoreChiave", valoreChiave) });
                    if (dr.Read())
                    {
                        valore = Utils.GetValueOrDefault<string>(dr, campoCercato);
                    }
                }
                catch (Exception ex)
                {
                   Utils.ErrorLogger(ex);
                }
                finally
                {
                    if (dr != null && !dr.IsClosed) dr.Close();
                }
            }
            return valore;
        }

        /// <summary>
        /// Returns the first row's campoCercato value, or an empty string when the key is empty or
        /// nothing is found. The table and field names are put straight into the SQL text. The
        /// connection is closed even when the fill throws.
        /// </summary>
        internal static string SearchTableItem(Utils.TipoDbVenere tipoDbVen, string nomeTabella, string campoChiave, string valoreChiave, string campoCercato)
        {
            string valore = string.Empty;
            if (!String.IsNullOrEmpty(valoreChiave))
            {
                string sql = "";
                OleDbConnection objConn = null;

                sql = string.Format("SELECT * FROM {0} WHERE {1} = [valoreChiave]", nomeTabella, campoChiave);

                // The connection is opened before the try, so a failure to open propagates without
                // a Close call. Later errors also propagate, because there is no catch here,
                // unlike SearchTableItem0.
                objConn = (OleDbConnection)Utils.OpenConnection(tipoDbVen);
                try
                {
                    DataTable dt = new DataTable();
                    OleDbDataAdapter da = new OleDbDataAdapter(sql, objConn);
                    // The bracketed [valoreChiave] in the SQL is the single placeholder, and the
                    // adapter's select command binds this one parameter to it.
                    da.SelectCommand.Parameters.Add(DataHelper.GetParameter<OleDbParameter>("valoreChiave", @valoreChiave) );
                    da.Fill(dt);

                    if (dt.Rows.Count > 0)
                    {
                        DataRow dr = dt.Rows[0];
                        // The DataRow indexer throws ArgumentException when campoCercato is not a
                        // column of the table, and that exception reaches the caller.
                        valore = Utils.GetValueOrDefault<string>(dr[campoCercato]);
                        dr = null;
                    }

                    dt = null;
                    da = null;
                }
                finally
                {
                    objConn.Close();
                }
            }
            return valore;
        }

        /// <summary>
        /// Exact, case-sensitive match on "M" and "F"; lower case, null or any other value gives an
        /// empty string.
        /// </summary>
        internal static string DecodificaSesso(string sesso)
        {
            //Restituisce la decodifica del sesso da lettera (M o F) a stringa per il marshaling su json
            switch (sesso)
            {
                case "M": return "Maschio";
                case "F": return "Femmina";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Only rows with Tipo 1 are considered; returns the descrizione for the code, or null.
        /// </summary>
        internal static string DecodificaTipoVaccinoAntinfluenzale(string codTipo)
        {
            var decodeFields = new Dictionary<string, FieldDecode>();
            decodeFields.Add("descrizione", new FieldDecode(typeof(string)));

            var dbType = Utils.TipoDbVenere.VDB_VENWORK;
            string cmdText = "SELECT descrizione FROM Motivi_Antinfluenzale WHERE [Tipo]=1 AND [Codice]=@Codice";

            InternalDecode(dbType, cmdText, ref decodeFields,
                DataHelper.GetParameter<OleDbParameter>("Codice", codTipo) );

            return decodeFields["descrizione"].Value as string;
        }
        
        /// <summary>
        /// Returns the Vacciz description for a code, or null when none matches.
        /// </summary>
        internal static string DecodificaCodiceVaccino(string codiceVacc)
        {
            var decodeFields = new Dictionary<string, FieldDecode>();
            decodeFields.Add("descr", new FieldDecode(typeof(string)));

            var dbType = Utils.TipoDbVenere.VDB_VENWORK;
            string cmdText = "SELECT descr FROM Vacciz WHERE [Codice]=@Codice";

            InternalDecode(dbType, cmdText, ref decodeFields,
                DataHelper.GetParameter<OleDbParameter>("Codice", codiceVacc) );

            return decodeFields["descr"].Value as string;
        }

        /// <summary>
        /// Always returns an ID in the CATALOGOREGIONALETIPOLOGIAVACCINO code system, whose code
        /// and display name are both the row's cod_reg; with no row, both are null.
        /// </summary>
        internal static ID DecodificaTipologiaCodRegVaccinazione(string codice)
        {
            var decodeFields = new Dictionary<string, FieldDecode>();
            decodeFields.Add("cod_reg", new FieldDecode(typeof(string)));
            decodeFields.Add("descr", new FieldDecode(typeof(string)));

            var dbType = Utils.TipoDbVenere.VDB_VENWORK;
            string cmdText = "SELECT cod_reg, descr FROM Vacciz WHERE [Codice]=@Codice";

            InternalDecode(dbType, cmdText, ref decodeFields,
                DataHelper.GetParameter<OleDbParameter>("Codice", codice) );

            return new ID(decodeFields["cod_reg"].Value as string, CodeSystemName.CATALOGOREGIONALETIPOLOGIAVACCINO, decodeFields["cod_reg"].Value as string);
        }

        /// <summary>
        /// Two separate SPEFAR lookups by codsan fetch specialita and ATC. With no specialita, the
        /// result is an empty Vaccino with no IDs. Otherwise it carries an AIC ID for the code plus
        /// the ID from DecodificaATC. That ID is added even when the ATC code finds nothing,
        /// because DecodificaATC never returns null.
        /// </summary>
        internal static valvivex.Integra.Model.CustomTypes.Vaccino DecodificaFarmacoVaccino(string codMinSan)
        {
            // An empty codMinSan makes both lookups return empty without a query, which leads to
            // the empty Vaccino.
            string spe = Codifiche.SearchTableItem(Utils.TipoDbVenere.VDB_VENWORK, "SPEFAR", "codsan", codMinSan, "specialita");
            string codAtc = Codifiche.SearchTableItem(Utils.TipoDbVenere.VDB_VENWORK, "SPEFAR", "codsan", codMinSan, "ATC");
            Vaccino vaccino = new valvivex.Integra.Model.CustomTypes.Vaccino();
            if (!string.IsNullOrEmpty(spe))
            {
                ID idAtc = Codifiche.DecodificaATC(codAtc);
                vaccino = new Vaccino();
                vaccino.AddID(codMinSan, CodeSystemName.AIC, spe);
                vaccino.IDs.Add(idAtc);
            }

            return vaccino;
        }

        /// <summary>
        /// Fixed mapping with no query: 1 gives "01", 2 and 4 give "04", 3 gives "05", and 5 gives
        /// "06". Anything else, including 7, 8 and 9, falls back to "01".
        /// </summary>
        internal static string DecodificaTipoVisita(int tipo)
        {
            switch (tipo)
            {
                case 1: return "01";
                case 2: return "04";
                case 3: return "05";
                case 4: return "04";
                case 5: return "06";
                default: return "01";
            }
        }

        /// <summary>
        /// Same kind of mapping but wider: 7 and 9 also give "05" and 8 gives "06", so tipo 7 gives
        /// "05" here but "01" from the one-argument overload. This overload queries TipoVisita
        /// through GetInfoTipoVisita first, so a database error propagates before any mapping
        /// happens.
        /// </summary>
        internal static string DecodificaTipoVisita(int tipo, out string codiceTipoVisita, out string descrizioneTipoVisita)
        {
            string result = string.Empty;
            GetInfoTipoVisita(tipo, out codiceTipoVisita, out descrizioneTipoVisita);
            switch (tipo)
            {
                case 1: 
                   result =  "01";
                   break;
                case 2: 
                   result =  "04";
                   break;
                case 3:
                case 7:
                case 9: 
                   result =  "05";
                   break;
                case 4: 
                   result = "04";
                   break;
                case 5:
                case 8: 
                   result = "06";
                   break;
                default: 
                   result =  "01";
                   break;
            }
            return result;
        }

        /// <summary>
        /// Fills both out values from the TipoVisita row whose IdTipo equals tipo, bound as its
        /// decimal string. With no row, both are null; database errors propagate.
        /// </summary>
        internal static void GetInfoTipoVisita(int tipo, out string codiceTipoVisita, out string descrizioneTipoVisita)
        {
            var decodeFields = new Dictionary<string, FieldDecode>();
            decodeFields.Add("codice", new FieldDecode(typeof(string)));
            decodeFields.Add("descr_tipo", new FieldDecode(typeof(string)));

            var dbType = Utils.TipoDbVenere.VDB_VENWORK;
            string cmdText = "SELECT codice, descr_tipo FROM TipoVisita WHERE [IdTipo]=@tipo";

            InternalDecode(dbType, cmdText, ref decodeFields,
                DataHelper.GetParameter<OleDbParameter>("tipo", tipo.ToString()) );

            codiceTipoVisita = decodeFields["codice"].Value as string;
            descrizioneTipoVisita = decodeFields["descr_tipo"].Value as string;
        }

        /// <summary>
        /// Always returns a PrestazioneAggiuntiva with one NONSPECIFICATO ID built from the code.
        /// Its display name is the sDesPresta found for that code and region, or null. Parameters
        /// follow placeholder order, code then region.
        /// </summary>
        internal static LansaRen.Models.PrestazioneAggiuntiva DecodificaPrestazioneAggiuntiva(string codice, string codReg)
        {
            var decodeFields = new Dictionary<string, FieldDecode>();
            decodeFields.Add("sDesPresta", new FieldDecode(typeof(string)));
            
            var dbType = Utils.TipoDbVenere.VDB_VENWORK;
            string cmdText = "SELECT sDesPresta FROM PrestAgReg WHERE (sCodInt=@Codice) and (nCodRegion=@codReg) ";

            InternalDecode(dbType, cmdText, ref decodeFields, 
                DataHelper.GetParameter<OleDbParameter>("Codice", codice),
                DataHelper.GetParameter<OleDbParameter>("codReg", codReg) );

            LansaRen.Models.PrestazioneAggiuntiva pa = new LansaRen.Models.PrestazioneAggiuntiva();
            pa.AddID(codice, CodeSystemName.NONSPECIFICATO, decodeFields["sDesPresta"].Value as string);
            return pa;
        }

        /// <summary>
        /// Same query and result shape as DecodificaPrestazioneAggiuntiva, but builds a
        /// PrestazioneExtra.
        /// </summary>
        internal static valvivex.Integra.Model.CustomTypes.PrestazioneExtra DecodificaPrestazioneExtra(string codice, string codReg)
        {
            var decodeFields = new Dictionary<string, FieldDecode>();
            decodeFields.Add("sDesPresta", new FieldDecode(typeof(string)));

            var dbType = Utils.TipoDbVenere.VDB_VENWORK;
            string cmdText = "SELECT sDesPresta FROM PrestAgReg WHERE (sCodInt=@Codice) and (nCodRegion=@codReg) ";

            InternalDecode(dbType, cmdText, ref decodeFields,
                DataHelper.GetParameter<OleDbParameter>("Codice", codice),
                DataHelper.GetParameter<OleDbParameter>("codReg", codReg) );

            valvivex.Integra.Model.CustomTypes.PrestazioneExtra pe = new valvivex.Integra.Model.CustomTypes.PrestazioneExtra();
            pe.AddID(codice, CodeSystemName.NONSPECIFICATO, decodeFields["sDesPresta"].Value as string);
            return pe;
        }

        /// <summary>
        /// Builds a PrestazioneExtra from values already in hand, with no query. Each argument is
        /// trimmed, and null is returned when any of them is empty after trimming; for example, a
        /// Codice of "  " becomes "" and fails the check.
        /// </summary>
        internal static valvivex.Integra.Model.CustomTypes.PrestazioneExtra DecodificaPrestazioneExtra(string InternalId, string Codice, string Descrizione)
        {
            if (Codice != null) Codice = Codice.Trim();
            if (Descrizione != null) Descrizione = Descrizione.Trim();
            if (InternalId != null) InternalId = InternalId.Trim();

            // A null argument stays null, and null differs from string.Empty, so nulls pass this
            // check and reach the object.
            if (Codice != string.Empty && Descrizione != string.Empty && InternalId != string.Empty)
            {
                valvivex.Integra.Model.CustomTypes.PrestazioneExtra pe = new valvivex.Integra.Model.CustomTypes.PrestazioneExtra();
                pe.CodicePrestazione = InternalId;
                pe.AddID(Codice, CodeSystemName.NONSPECIFICATO, Descrizione);

                return pe;
            }
            else return null;
        }

        /// <summary>
        /// Holds one requested column for InternalDecode: the Type given at construction, and a
        /// Value that starts null. Value is set only when a row supplies a non-null value, so
        /// callers read a null Value as not found.
        /// </summary>
        private class FieldDecode
        {
            private Type _type;
            private object _value;

            public FieldDecode(Type type)
            {
                _type = type;
            }

            public Type Type
            {
                get { return _type; }
            }

            public object Value
            {
                get { return _value; }
                set { _value = value; }
            }

        }
    }
}
