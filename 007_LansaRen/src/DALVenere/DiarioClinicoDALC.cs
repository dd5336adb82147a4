/*
 * Reads a patient's clinical record from the Venere database over OleDb and maps each result row
 * into valvivex.Integra model objects: lab tests and their results, allergies, drug therapies,
 * problems, anthropometry and blood pressure, vaccinations and visits. Each public method checks
 * that the patient code is an integer, runs one or more parameterized queries through
 * Utils.ExecuteReader, and turns the rows into entries in the Dati list of an Osservazione. The
 * Osservazione objects are returned in an AttoClinicoCollection. Codes are decoded through
 * Codifiche lookups. Readers are closed in finally blocks. Most methods wrap failures in a
 * DALException with their own code; the vaccination and visit methods rethrow the original
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.OleDb;
using System.Data;
using LansaRen.Models;

namespace LansaRen.DALVenere
{
    /// <summary>
    /// Classe per l'accesso ai dati del diario clinico del paziente
    /// </summary>
    internal class DiarioClinicoDALC
    {
        /// <summary>
        /// Lista degli esami di laboratorio
        /// </summary>
        /// <param name="codePaziente"></param>
        /// <returns></returns>
        internal valvivex.Integra.Model.Liste.AttoClinicoCollection GetAccertamenti(string codePaziente)
        {
            //controllo
            int CodePaziente;
            // Rejects a null, empty or non-integer code with INTDAL_02000 before any database
            // work; the parsed integer, not the raw string, is what the query parameter gets.
            if (String.IsNullOrEmpty(codePaziente) || !int.TryParse(codePaziente, out CodePaziente))
                throw new DALException(DALException.ExceptionCode.INTDAL_02000);
                       
            //creo il valore di ritorno
            valvivex.Integra.Model.Liste.AttoClinicoCollection ac = new valvivex.Integra.Model.Liste.AttoClinicoCollection();

            //query
            IDataReader drs = null;
            // The finally block closes the reader whether the loop ends normally or an exception
            // is wrapped and rethrown.
            try
            {
                // TIPO must be between 1 and 16 and not 8, 9, 11 or 13. isdate keeps only rows
                // whose DATA_EFF converts to a date. Because the joins to SUGGERIT and INF_GEN are
                // inner joins, a RIEPIL row with no match in either table is dropped.
                string dbQuery = "SELECT RIEPIL.*, Riepil2.*, SUGGERIT.* FROM ((RIEPIL INNER JOIN Riepil2 ON RIEPIL.MINSAN = Riepil2.COD_RIE) INNER JOIN SUGGERIT ON RIEPIL.COD_PRE = SUGGERIT.COD_PRE) INNER JOIN INF_GEN ON RIEPIL.COD_PAZ = INF_GEN.COD_PAZ WHERE (RIEPIL.COD_PAZ=@cod_paz) AND (RIEPIL.TIPO>0) AND (RIEPIL.TIPO<17) AND (RIEPIL.TIPO<>8) AND (RIEPIL.TIPO<>9) AND (RIEPIL.TIPO<>11) AND (RIEPIL.TIPO<>13) AND (isdate(Riepil2.DATA_EFF)) ORDER BY RIEPIL.DA_PRE";

                //creo un osservazione per ogni esame
                valvivex.Integra.Model.AttiClinici.Osservazione o = new valvivex.Integra.Model.AttiClinici.Osservazione();
                // A single Osservazione, created before the loop, collects every exam row, so all
                // tests end up in one observation in DA_PRE order.
                drs = Utils.ExecuteReader(dbQuery, Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE), new List<IDbDataParameter> { new OleDbParameter("cod_paz", CodePaziente) });
                while (drs.Read())
                {
                    //campi query
                    string Codice = Utils.GetValueOrDefault<string>(drs, "codice");
                    // Column lookups go by name through Utils.GetValueOrDefault, so the same call
                    // works on joined tables that expose these columns.
                    string Esame = Utils.GetValueOrDefault<string>(drs, "esame");
                    //compongo il risultato
                    valvivex.Integra.Model.AttiClinici.PatientSummary.Accertamento ra = new valvivex.Integra.Model.AttiClinici.PatientSummary.Accertamento();
                    // The exam code and name become one ID in the internal application code
                    // system; see ComposePrestazione.
                    ra.Prestazione = ComposePrestazione(Codice, Esame);
                    ra.DataRilevazione = Utils.GetValueOrDefault<DateTime>(drs, "data_eff");
                    // No normal/abnormal judgement is derived from the row, so the flag stays
                    // unset.
                    ra.EsitoNormale = null;
                    string um = Utils.GetValueOrDefault<string>(drs, "unita");
                    // The result value comes from the "unita" column and the unit from
                    // "unita_mis"; a null or empty value is stored as an empty string rather than
                    // null.
                    ra.Esito = String.IsNullOrEmpty(um) ? string.Empty : um;
                    ra.UnitaDiMisura = Utils.GetValueOrDefault<string>(drs, "unita_mis");
                    o.Dati.Add(ra);
                }
                // The observation is added even when the reader returned no rows, so the
                // collection always holds exactly one Osservazione, possibly with empty Dati.
                ac.Add(o);

                return ac;
            }
            catch (Exception ex)
            {
                // Any failure in query or mapping reaches the caller as a DALException with code
                // INTDAL_02230 and the original exception inside.
                throw new DALException(ex, DALException.ExceptionCode.INTDAL_02230);
            }
            finally
            {
                // drs is still null if ExecuteReader threw, so Utils.CloseReader is reached with
                // null in that case.
                Utils.CloseReader(drs);
            }
        }

        /// <summary>
        /// Restituisce le allergie e intolleranze del paziente
        /// </summary>
        /// <param name="codePaziente">Codice del paziente</param>
        /// <returns></returns>
        internal valvivex.Integra.Model.Liste.AttoClinicoCollection GetAllergie(string codePaziente)
        {
            //controllo
            int CodePaziente;
            // Same integer check as the other methods; failure is INTDAL_02000.
            if (String.IsNullOrEmpty(codePaziente) || !int.TryParse(codePaziente, out CodePaziente))
                throw new DALException(DALException.ExceptionCode.INTDAL_02000);

            //creo il valore di ritorno
            valvivex.Integra.Model.Liste.AttoClinicoCollection ac = new valvivex.Integra.Model.Liste.AttoClinicoCollection();

            //parametri
            IList<IDbDataParameter> paramList = new List<IDbDataParameter>();

            //query
            IDataReader drs = null;
            // Two passes over two tables, each adding allergies to the same collection: coded drug
            // allergies first, then substance allergies packed into a fixed-width string.
            try
            {
                //========
                //allergie
                //========
                string dbQuery = "SELECT pr2.*, ig.* FROM PAT_REM2 pr2, INF_GEN ig WHERE (pr2.num_rem=6) and (pr2.COD_PAZ=ig.COD_PAZ) and (ig.cod_paz = @cod_paz)";
                //creo un'osservazione per ogni allergia definita
                valvivex.Integra.Model.AttiClinici.Osservazione oA;
                // Only PAT_REM2 rows with num_rem=6 for this patient are read here.
                drs = Utils.ExecuteReader(dbQuery, Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE), new List<IDbDataParameter> { new OleDbParameter("cod_paz", CodePaziente) });
                while (drs.Read())
                {
                    //creo l'inforazione sanitaria
                    oA = new valvivex.Integra.Model.AttiClinici.Osservazione();

                    //principio attivo ?
                    double DCI = Utils.GetValueOrDefault<double>(drs, "princ");
                    // A positive "princ" means the row names an active ingredient. Its number is
                    // turned into text (for example 1234 becomes "1234") and looked up as coddci
                    // in the DCI table of the VDB_VENWORK database. The ATC column found there is
                    // decoded into an ID for the substance.
                    if (DCI>0)
                    {
                        string cod_atc = Codifiche.SearchTableItem(Utils.TipoDbVenere.VDB_VENWORK, "DCI", "coddci", DCI.ToString(), "ATC");
                        valvivex.Integra.Model.Entita.ID idAtc = Codifiche.DecodificaATC(cod_atc);
                        valvivex.Integra.Model.AttiClinici.PatientSummary.Allergia a = new valvivex.Integra.Model.AttiClinici.PatientSummary.Allergia();
                        a.Sostanza = new valvivex.Integra.Model.AttiClinici.PatientSummary.Sostanza();
                        a.Sostanza.IDs.Add(idAtc);
                        a.Tipo = valvivex.Integra.Model.AttiClinici.PatientSummary.TipoAllergia.Farmaco;
                        a.Reazione = "Reazione avversa a principio attivo";
                        oA.Dati.Add(a);
                        // Unlike the other methods, each allergy gets its own Osservazione, so the
                        // collection holds one entry per allergy row.
                        ac.Add(oA);
                    }
                    else
                    {
                        // With no active ingredient the row points to a specific drug: PROGRE is
                        // looked up as codspe in SPEFAR to get codsan, and the drug decoded from
                        // that code supplies the substance IDs.
                        string cod_spefar = Utils.GetValueOrDefault<string>(drs, "PROGRE");
                        string cod_san = Codifiche.SearchTableItem(Utils.TipoDbVenere.VDB_VENWORK, "SPEFAR", "codspe", cod_spefar, "codsan");
                        valvivex.Integra.Model.CustomTypes.Farmaco ffar = Codifiche.DecodificaFarmaco("SPEFAR", cod_san);
                        valvivex.Integra.Model.AttiClinici.PatientSummary.Allergia a = new valvivex.Integra.Model.AttiClinici.PatientSummary.Allergia();
                        a.Sostanza = new valvivex.Integra.Model.AttiClinici.PatientSummary.Sostanza();
                        a.Sostanza.IDs = ffar.IDs;
                        a.Tipo = valvivex.Integra.Model.AttiClinici.PatientSummary.TipoAllergia.Farmaco;
                        a.Reazione = "Reazione avversa a farmaco";
                        oA.Dati.Add(a);
                        ac.Add(oA);
                    }
                }
                // The first reader must be closed here, because drs is reassigned next and the
                // finally block can only reach the reader it holds last.
                Utils.CloseReader(drs);

                //======
                //reazioni avverse
                //======
                dbQuery = "SELECT esame_ob.DATI_PAZ, esame_ob.DATA_REG FROM esame_ob INNER JOIN INF_GEN ON esame_ob.COD_PAZ = INF_GEN.COD_PAZ WHERE ((esame_ob.TIPO_DATI Like 'X') AND (INF_GEN.COD_PAZ=@cod_paz))";
                //creo un'osservazione per ogni allergia definita
                drs = Utils.ExecuteReader(dbQuery, Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE), new List<IDbDataParameter> { new OleDbParameter("cod_paz", CodePaziente) });
                // Rows of esame_ob with TIPO_DATI 'X' carry the substance allergies for this
                // patient.
                while (drs.Read())
                {
                    string DATI_PAZ = Utils.GetValueOrDefault<string>(drs, "DATI_PAZ");
                    // A null or empty DATI_PAZ adds nothing; any other value must be at least 230
                    // characters long. A shorter one makes Substring throw, and the catch reports
                    // that as INTDAL_02200.
                    if (!string.IsNullOrEmpty(DATI_PAZ))
                    {
                        //scorro tutti i tipi
                        for (int i = 0; i < 115; i++)
                        {
                            // DATI_PAZ is read as 115 two-character slots, slot i at offset i*2; a
                            // slot holding "99" is skipped and every other slot becomes one
                            // allergy.
                            if (DATI_PAZ.Substring((i * 2), 2) != "99")
                            {
                                //creo l'inforazione sanitaria
                                oA = new valvivex.Integra.Model.AttiClinici.Osservazione();

                                // The slot index picks the substance category through
                                // DecodificaTipoAllergia. The two digits plus one pick the
                                // substance within it: for example slot 3 reads characters 6 and
                                // 7, and "04" asks DecodificaSostanza for item 5. A slot that is
                                // not two digits makes Int32.Parse throw.
                                string TipoSostanza = Codifiche.DecodificaTipoAllergia(i);
                                valvivex.Integra.Model.AttiClinici.PatientSummary.Allergia a = new valvivex.Integra.Model.AttiClinici.PatientSummary.Allergia();
                                valvivex.Integra.Model.Entita.ID idSostanza = Codifiche.DecodificaSostanza(TipoSostanza, Int32.Parse(DATI_PAZ.Substring((i * 2), 2)) + 1);
                                a.Sostanza = new valvivex.Integra.Model.AttiClinici.PatientSummary.Sostanza();
                                a.Sostanza.IDs.Add(idSostanza);
                                a.Tipo = valvivex.Integra.Model.AttiClinici.PatientSummary.TipoAllergia.AltraSostanza;
                                // The reaction text is the category name prefixed with "Allergia a
                                // ", since the row gives no reaction description.
                                a.Reazione = "Allergia a " + TipoSostanza;
                                oA.Dati.Add(a);
                                ac.Add(oA);
                            }
                        }
                    }
                }
                // Closes the second reader on the normal path; the finally block calls CloseReader
                // again on the same reference.
                Utils.CloseReader(drs);

                //ritorno
                return ac;
            }
            catch (Exception ex)
            {
                // Failures in either pass are reported as INTDAL_02200.
                throw new DALException(ex, DALException.ExceptionCode.INTDAL_02200);
            }
            finally
            {
                Utils.CloseReader(drs);
            }
        }

        /// <summary>
        /// Restituisce gli esiti degli esami di laboratorio
        /// </summary>
        /// <param name="codePaziente">Codice del paziente</param>
        /// <param name="DataInizio">Data da cui considerare la finestra temporale</param>
        /// <param name="DataFine">Data ultima della finestra temporale</param>
        /// <param name="ultimeNRilevazioni">numero delle ultime N rilevazioni da restituire (valore di default = 1)</param>
        /// <param name="important">true per mostrare solo i risultati importanti altrimenti false</param>
        /// <returns>AttoType con gli esiti degli esami di laboratorio</returns>
        internal valvivex.Integra.Model.Liste.AttoClinicoCollection GetEsitoEsamiDiLaboratorio(string codePaziente, DateTime DataInizio, DateTime DataFine, int? ultimeNRilevazioni, bool important)
        {
            //controllo
            int CodePaziente;
            // Patient code must parse as an integer, otherwise INTDAL_02000.
            if (String.IsNullOrEmpty(codePaziente) || !int.TryParse(codePaziente, out CodePaziente))
                throw new DALException(DALException.ExceptionCode.INTDAL_02000);

            //creo il valore di ritorno
            valvivex.Integra.Model.Liste.AttoClinicoCollection ac = new valvivex.Integra.Model.Liste.AttoClinicoCollection();
            
            //query
            IDataReader drs = null;
            try
            {
                //variabili temporanee
                List<IDbDataParameter> paramList = new List<IDbDataParameter>();

                //==============
                //risultati solo degli ultimi N esami
                //==============
                string dbQuery = "SELECT RIEPIL.*, Riepil2.* FROM ((RIEPIL INNER JOIN Riepil2 ON RIEPIL.MINSAN = Riepil2.COD_RIE))  INNER JOIN INF_GEN ON RIEPIL.COD_PAZ = INF_GEN.COD_PAZ WHERE (RIEPIL.COD_PAZ= @cod_paz ) AND (RIEPIL.TIPO=1 OR Riepil2.sCodBranca = 'P00011') AND (isdate(Riepil2.DATA_EFF)) ";
                // OleDb binds these parameters by position, so the patient code is added first,
                // then the start and end bounds, in the same order their placeholders are appended
                // to the query.
                paramList.Add(new OleDbParameter("@cod_paz", CodePaziente));
                //aggiungo condizione in AND sulle date
                string whereCondition = "";
                // A default DateTime means "no lower bound": nothing is added to the query or to
                // the parameters.
                if (DataInizio != new DateTime())
                {
                    // Dates are compared as yyyyMMdd text, whose order matches calendar order:
                    // "20240105" sorts before "20240210".
                    whereCondition += " AND (FORMAT(Riepil2.DATA_EFF,'yyyyMMdd') >= @dRegInizio)";
                    paramList.Add(new OleDbParameter("@dRegInizio", DataInizio.ToString("yyyyMMdd")));
                }
                // Likewise a default DataFine leaves the range open at the top.
                if (DataFine != new DateTime())
                {
                    whereCondition += "  AND (FORMAT(Riepil2.DATA_EFF, 'yyyyMMdd') <=  @dRegFine)";
                    paramList.Add(new OleDbParameter("@dRegFine", DataFine.ToString("yyyyMMdd")));
                }
                // The same date condition text is kept in whereCondition so the subquery below can
                // repeat it.
                dbQuery += whereCondition;
                // A null or Int32.MinValue count means every matching date is returned.
                if ((ultimeNRilevazioni != null) && (ultimeNRilevazioni != Int32.MinValue))
                {
                    // The subquery repeats the patient, type and date filters and takes the N most
                    // recent distinct DATA_EFF values. The outer query then keeps every row on
                    // those dates. For example, with N=2 and dates 1 Mar, 1 Mar, 10 Feb, 5 Jan,
                    // the three rows of 1 Mar and 10 Feb are kept. Here the patient code and N are
                    // written into the SQL text instead of being passed as parameters.
                    dbQuery += string.Format(" AND Riepil2.DATA_EFF IN (Select DISTINCT TOP {0} Riepil2.DATA_EFF FROM ((RIEPIL INNER JOIN Riepil2 ON RIEPIL.MINSAN = Riepil2.COD_RIE)) INNER JOIN INF_GEN ON RIEPIL.COD_PAZ = INF_GEN.COD_PAZ  WHERE (RIEPIL.COD_PAZ= {1} ) AND (RIEPIL.TIPO=1 OR Riepil2.sCodBranca = 'P00011') AND (isdate(Riepil2.DATA_EFF)) {2} ORDER BY Riepil2.DATA_EFF DESC) ", ultimeNRilevazioni.ToString(), codePaziente, whereCondition);
                }
                
                // paramList holds one to three parameters, depending on which date bounds were
                // set.
                drs = Utils.ExecuteReader(dbQuery, Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE), paramList);
                valvivex.Integra.Model.AttiClinici.Osservazione o = new valvivex.Integra.Model.AttiClinici.Osservazione();
                // As in GetAccertamenti, one Osservazione gathers all results of the patient.
                while (drs.Read())
                {
                    //query
                    var prescriptionItemUid = Utils.GetValueOrDefault<String>(drs, "RIEPIL2.sPrescriptionItemUid");
                    // Code and name are read before the component lookup because they give the
                    // parent name that component results are prefixed with.
                    string Codice = Utils.GetValueOrDefault<string>(drs, "codice");
                    string Esame = Utils.GetValueOrDefault<string>(drs, "esame");
                    var prestazione = ComposePrestazione(Codice, Esame);
                    var data = Utils.GetValueOrDefault<DateTime>(drs, "data_eff");

                    // Each row's sPrescriptionItemUid is used to fetch its component results from
                    // RIEPIL2_ESITI; this opens a second reader while drs is still open.
                    List<valvivex.Integra.Model.AttiClinici.PatientSummary.Accertamento> esiti = getEsitiComposti(prescriptionItemUid, prestazione, data);
                    // When component results exist they replace the row's own value, so a panel
                    // yields one Accertamento per component and none for the panel itself.
                    if (esiti.Any())
                    {
                        foreach (var esito in esiti)
                        {
                            o.Dati.Add(esito);
                        }
                    }
                    else
                    {
                        //compongo il risultato
                        String um = Utils.GetValueOrDefault<string>(drs, "unita");
                        // Without components, the row becomes a single result only if its "unita"
                        // value is not empty; otherwise the row adds nothing.
                        if (!String.IsNullOrEmpty(um))
                        {
                            valvivex.Integra.Model.AttiClinici.PatientSummary.Accertamento ar = new valvivex.Integra.Model.AttiClinici.PatientSummary.Accertamento();
                            ar.Prestazione = prestazione;
                            ar.DataRilevazione = data;
                            ar.EsitoNormale = null;
                            ar.Esito = String.IsNullOrEmpty(um) ? string.Empty : um;
                            ar.UnitaDiMisura = Utils.GetValueOrDefault<string>(drs, "unita_mis");
                            o.Dati.Add(ar);
                        }
                    }
                }

                // Added even if empty, so the collection always contains one observation.
                ac.Add(o);
                return ac;


            }
            catch (Exception ex)
            {
                // Errors from this method or from getEsitiComposti arrive here and are wrapped as
                // INTDAL_02230.
                throw new DALException(ex, DALException.ExceptionCode.INTDAL_02230);
            }
            finally 
            { 
                Utils.CloseReader(drs);
            }
        }

        // crea una lista di osservazioni per i riepiloghi composti
        private List<valvivex.Integra.Model.AttiClinici.PatientSummary.Accertamento> getEsitiComposti(String prescriptionItemUid, valvivex.Integra.Model.CustomTypes.Prestazione prestaz, DateTime data)
        {
            // Builds one Accertamento per RIEPIL2_ESITI row of the given prescription item. Each
            // gets the parent row's date, and its exam ID is renamed after the parent exam. An
            // empty list tells the caller to fall back to the parent row's own value.
            var esiti = new List<valvivex.Integra.Model.AttiClinici.PatientSummary.Accertamento>();

            // queyr per risultati prestazioni analisi di laboratorio
            var dbQuery = "SELECT * FROM RIEPIL2_ESITI where sPrescriptionItemUid = @uid";
            IDataReader drs = null;

            try
            {
                // A null uid is sent as an empty string, so the query still gets a value for its
                // one parameter.
                drs = Utils.ExecuteReader(dbQuery, Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE), new List<IDbDataParameter> { new OleDbParameter("@uid", (object)prescriptionItemUid ?? string.Empty) });
                while (drs.Read())
                {
                    var esito = new valvivex.Integra.Model.AttiClinici.PatientSummary.Accertamento();
                    //compongo il risultato
                    var sCodPrestaAnalita = Utils.GetValueOrDefault<String>(drs, "sCodPrestaAnalita");
                    // Each row names its analyte by sCodPrestaAnalita, which Codifiche decodes
                    // into a full Prestazione.
                    var prestazAnalita = Codifiche.DecodificaPrestazione(sCodPrestaAnalita);

                    // Both this ID and the parent's are looked up in the internal application code
                    // system, which is where ComposePrestazione puts the exam code.
                    var idISSPrestaz = prestazAnalita.IDs.GetIDbyCodeSystem(valvivex.Integra.Model.Entita.CodeSystemName.CODICEINTERNOAPPLICATIVOCC);

                    // remove generic id
                    prestazAnalita.IDs.Remove(idISSPrestaz);

                    // compose ID with original prestaz
                    valvivex.Integra.Model.Entita.ID origPrest = prestaz.IDs.GetIDbyCodeSystem(valvivex.Integra.Model.Entita.CodeSystemName.CODICEINTERNOAPPLICATIVOCC);
                    // The analyte's display name is prefixed with the parent exam's name, for
                    // example "Emocromo" and "Hb" give "Emocromo-Hb". The ID is removed before the
                    // edit and added back after it.
                    idISSPrestaz.DisplayName = origPrest.DisplayName + "-" + idISSPrestaz.DisplayName;
                    prestazAnalita.IDs.Add(idISSPrestaz);

                    // The date comes from the parent row, since this query supplies none.
                    esito.Prestazione = prestazAnalita;
                    esito.DataRilevazione = data;
                    esito.EsitoNormale = null;
                    String um = Utils.GetValueOrDefault<string>(drs, "unita");
                    esito.Esito = String.IsNullOrEmpty(um) ? string.Empty : um;
                    esito.UnitaDiMisura = Utils.GetValueOrDefault<string>(drs, "unita_mis");
                    esiti.Add(esito);
                }
            }
            finally 
            { 
                // There is no catch here; exceptions go to GetEsitoEsamiDiLaboratorio, which wraps
                // them.
                Utils.CloseReader(drs); 
            }

            // Empty when the uid has no rows in RIEPIL2_ESITI.
            return esiti;
        }

        /// <summary>
        /// Restituisce la lista completa delle terapieFarmacologiche del paziente
        /// </summary>
        /// <param name="codePaziente">Codice del paziente</param>
        /// <param name="soloAttiveECroniche">Indica se considerare solo le terapie attive o croniche oppure se estrarre tutte</param>
        /// <returns></returns>
        internal valvivex.Integra.Model.Liste.AttoClinicoCollection GetFarmacoTerapie(string codePaziente, bool soloAttiveECroniche)
        {
            //controllo
            int CodePaziente;
            // Non-integer or empty patient codes raise INTDAL_02000.
            if (String.IsNullOrEmpty(codePaziente) || !int.TryParse(codePaziente,out CodePaziente))
                throw new DALException(DALException.ExceptionCode.INTDAL_02000);

            //creo il valore di ritorno
            valvivex.Integra.Model.Liste.AttoClinicoCollection ac = new valvivex.Integra.Model.Liste.AttoClinicoCollection();

            //parametri
            IList<IDbDataParameter> paramList = new List<IDbDataParameter>();

            //query
            IDataReader drs = null;
            try
            {
                // The query joins archivio, inf_gen and farm_terapie on cod_paz and does no other
                // filtering; drug type and active/chronic status are checked per row in code.
                string dbQuery = "SELECT a.*, ig.*, ft.* FROM archivio AS a, inf_gen AS ig, farm_terapie AS ft WHERE (ig.cod_paz=@cod_paz) and (ig.cod_paz=a.cod_paz) and (ig.cod_paz=ft.cod_paz)";

                //creo un'osservazione per tutte le terapieFarmacologiche
                valvivex.Integra.Model.AttiClinici.Osservazione o;
                drs = Utils.ExecuteReader(dbQuery, Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE), new List<IDbDataParameter> { new OleDbParameter("cod_paz", CodePaziente) });
                // All therapies of the patient go into this one observation.
                o = new valvivex.Integra.Model.AttiClinici.Osservazione();
                while (drs.Read())
                {
                    //escludo se non soddisfa le condizioni
                    bool esclusioneRecord = false;
                    // Only rows whose codspe decodes to the "SPEFAR" drug type are considered;
                    // other rows are skipped whatever the filter flag.
                    if (Codifiche.DecodificaTipoFarmaco(Utils.GetValueOrDefault<int>(drs, "codspe")) == "SPEFAR")
                    {
                        // Excludes a therapy that starts after now, or that has an end date (not
                        // MinValue) earlier than now. For example, a start of yesterday with no
                        // end is kept, and an end of last week is dropped. The single | and &
                        // evaluate both sides, which changes nothing in the result here.
                        if (soloAttiveECroniche)
                            esclusioneRecord = ((Utils.GetValueOrDefault<System.DateTime>(drs, "data_Inizio") > System.DateTime.Now) | (Utils.GetValueOrDefault<System.DateTime>(drs, "data_Fine") != System.DateTime.MinValue & Utils.GetValueOrDefault<System.DateTime>(drs, "data_Fine") < System.DateTime.Now));
                        if (!esclusioneRecord)
                        {
                            valvivex.Integra.Model.AttiClinici.PatientSummary.TerapiaFarmacologica tf = new valvivex.Integra.Model.AttiClinici.PatientSummary.TerapiaFarmacologica();
                            // The drug is decoded from the numeric codspe; start, end and dosage
                            // are copied from the row as they are.
                            tf.Farmaco = Codifiche.DecodificaFarmaco(Utils.GetValueOrDefault<int>(drs, "codspe"));
                            tf.DataInizio = Utils.GetValueOrDefault<DateTime>(drs, "data_Inizio");
                            tf.DataFine = Utils.GetValueOrDefault<DateTime>(drs, "data_Fine");
                            tf.Posologia = Utils.GetValueOrDefault<string>(drs, "Posologia");
                            o.Dati.Add(tf);
                        }
                    }
                }
                // The observation is added even with no therapies, so the collection always has
                // one entry.
                ac.Add(o);
                return ac;
            }
            catch (Exception ex)
            {
                // Failures are wrapped as INTDAL_02210.
                throw new DALException(ex, DALException.ExceptionCode.INTDAL_02210);
            }
            finally
            {
                Utils.CloseReader(drs);
            }
        }

        /// <summary>
        /// Restituisce la lista dei problemi del paziente
        /// </summary>
        /// <param name="codePaziente">Codice del paziente</param>
        /// <param name="soloAttiviECronici">Indica se considerare solo i problemi attivi e cronici oppure se estrarre tutti</param>
        /// <returns></returns>
        internal valvivex.Integra.Model.Liste.AttoClinicoCollection GetListaProblemi(string codePaziente, bool soloAttiviECronici)
        {
            //controllo
            int CodePaziente;
            // Patient code check, INTDAL_02000 on failure.
            if (String.IsNullOrEmpty(codePaziente) || !int.TryParse(codePaziente, out CodePaziente))
                throw new DALException(DALException.ExceptionCode.INTDAL_02000);

            //creo il valore di ritorno
            valvivex.Integra.Model.Liste.AttoClinicoCollection ac = new valvivex.Integra.Model.Liste.AttoClinicoCollection();

            //parametri
            IList<IDbDataParameter> paramList = new List<IDbDataParameter>();

            //query
            IDataReader drs = null;
            try
            {
                //----------------
                //problemi
                //----------------
                string dbQuery = "SELECT ig.*, p.* FROM inf_gen AS ig, problems AS p WHERE (ig.cod_paz=@cod_paz) and (ig.cod_paz=p.cod_paz)";
                // With the filter on, only problems with stato_probl 3 are selected by the query
                // itself.
                if (soloAttiviECronici)
                {
                    dbQuery += " and (p.stato_probl=3)";
                }
                //creo un'osservazione per ogni problema
                valvivex.Integra.Model.AttiClinici.Osservazione o;
                drs = Utils.ExecuteReader(dbQuery, Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE), new List<IDbDataParameter> { new OleDbParameter("cod_paz", CodePaziente) });
                o = new valvivex.Integra.Model.AttiClinici.Osservazione();
                while (drs.Read())
                {
                    //escludo se non soddisfa le condizioni
                    bool esclusioneRecord = false;
                    // With the filter on, a problem whose DataInizio is in the future is also
                    // skipped.
                    if (soloAttiviECronici)
                        esclusioneRecord = ((Utils.GetValueOrDefault<System.DateTime>(drs, "DataInizio") > System.DateTime.Now));
                    if (!esclusioneRecord)
                    {
                        //campi query
                        string codICD9Sospetto = Utils.GetValueOrDefault<string>(drs, "CodICDSospetto");
                        string descrizioneLibera = Utils.GetValueOrDefault<string>(drs, "descr_mal");
                        // A row with an ICD9 code is treated as a coded problem. A row with only
                        // free text is kept as a description. A row with neither produces nothing.
                        if (!string.IsNullOrEmpty(codICD9Sospetto))
                        {
                            //problema codificato
                            valvivex.Integra.Model.CustomTypes.Problema p;
                            // If the ICD9 code does not decode, DecodificaProblemaICD9 returns
                            // null and the row is dropped without error.
                            p = Codifiche.DecodificaProblemaICD9(codICD9Sospetto);
                            if (p != null)
                            {
                                valvivex.Integra.Model.AttiClinici.PatientSummary.IstanzaProblema ip = new valvivex.Integra.Model.AttiClinici.PatientSummary.IstanzaProblema();
                                int statoProblema = Utils.GetValueOrDefault<int>(drs, "stato_probl");
                                ip.DataInizio = Utils.GetValueOrDefault<DateTime>(drs, "DataInizio");
                                // A closing date is copied only when stato_probl is 2, so with the
                                // active/chronic filter, which keeps only state 3, DataChiusura is
                                // never set.
                                if (statoProblema == 2)
                                {
                                    ip.DataChiusura = Utils.GetValueOrDefault<DateTime>(drs, "DataChiusura");
                                }
                                ip.Problema = p;
                                o.Dati.Add(ip);
                            }
                        }
                        else if (string.IsNullOrEmpty(codICD9Sospetto) && !string.IsNullOrEmpty(descrizioneLibera))
                        {
                            //problema da testo libero
                            valvivex.Integra.Model.CustomTypes.Problema p = new valvivex.Integra.Model.CustomTypes.Problema();
                            // Free-text problems get one ID with an empty code in the
                            // NONSPECIFICATO code system, and the description as display text.
                            p.AddID(string.Empty,valvivex.Integra.Model.Entita.CodeSystemName.NONSPECIFICATO, descrizioneLibera);
                            valvivex.Integra.Model.AttiClinici.PatientSummary.IstanzaProblema ip = new valvivex.Integra.Model.AttiClinici.PatientSummary.IstanzaProblema();
                            int statoProblema = Utils.GetValueOrDefault<int>(drs, "stato_probl");
                            ip.DataInizio = Utils.GetValueOrDefault<DateTime>(drs, "DataInizio");
                            if (statoProblema == 2)
                            {
                                ip.DataChiusura = Utils.GetValueOrDefault<DateTime>(drs, "DataChiusura");
                            }
                            ip.Problema = p;
                            o.Dati.Add(ip);
                        }
                    }
                }
                // One observation holds all problems and is added even when empty.
                ac.Add(o);
                
                //ritorno
                return ac;
            }
            catch (Exception ex)
            {
                // Failures are wrapped as INTDAL_02220.
                throw new DALException(ex, DALException.ExceptionCode.INTDAL_02220);
            }
            finally
            {
                Utils.CloseReader(drs);
            }
        }

        /// <summary>
        /// Restituisce il monitoraggio andamentale del paziente (ultima rilevazione di peso, altezza e pressione)
        /// </summary>
        /// <param name="codePaziente"></param>
        /// <returns></returns>
        internal static valvivex.Integra.Model.Liste.AttoClinicoCollection GetMonitoraggio(string codePaziente)
        {
            //controllo
            int CodePaziente;
            // The method is static, unlike GetAccertamenti and the other instance methods, and
            // checks the patient code in the same way.
            if (String.IsNullOrEmpty(codePaziente) || !int.TryParse(codePaziente, out CodePaziente))
                throw new DALException(DALException.ExceptionCode.INTDAL_02000);

            //creo il valore di ritorno
            valvivex.Integra.Model.Liste.AttoClinicoCollection ac = new valvivex.Integra.Model.Liste.AttoClinicoCollection();

            //parametri
            IList<IDbDataParameter> paramList = new List<IDbDataParameter>();

            //query
            IDataReader drs = null;
            // Two separate reader variables keep both readers reachable so the finally block can
            // close each one.
            IDataReader drs2 = null;
            try
            {
                //--------
                //PESO E ALTEZZA
                //--------
                string dbQuery1 = "SELECT TOP 1 DATI_PAZ, DATA_REG FROM Esame_OB  WHERE cod_paz = @cod_paz AND tipo_dati = 'A' ORDER BY DATA_REG DESC";
                //aggiungo parametri query
                //creo un'antropometria per l'ultimo dataset
                valvivex.Integra.Model.AttiClinici.Osservazione o = new valvivex.Integra.Model.AttiClinici.Osservazione();
                //campi query
                drs = Utils.ExecuteReader(dbQuery1, Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE), new List<IDbDataParameter> { new OleDbParameter("cod_paz", CodePaziente) });
                // Because of TOP 1 with DATA_REG DESC, at most one row is read: the latest
                // anthropometric record of type 'A'.
                while (drs.Read())
                {
                    string dt = Utils.GetValueOrDefault<string>(drs, "DATI_PAZ");
                    // DATI_PAZ is fixed-width: three characters of height, then five of weight.
                    // For "17072.50", height is "170" and weight "72.50". A value shorter than
                    // eight characters or null throws, and the catch reports it as INTDAL_02240.
                    string altezza = dt.Substring(0, 3);
                    string peso = dt.Substring(3, 5);
                    //componi antropometria
                    valvivex.Integra.Model.AttiClinici.PatientSummary.Antropometria ranthro = new valvivex.Integra.Model.AttiClinici.PatientSummary.Antropometria();
                    ranthro.DataRilevazione = Utils.GetValueOrDefault<DateTime>(drs, "DATA_REG");
                    float pesof;
                    // float.TryParse uses the current culture, so the decimal separator must match
                    // it. A slot that does not parse leaves that measure unset instead of failing.
                    if (float.TryParse(peso, out pesof))
                        ranthro.Peso = pesof;
                    float altezzaf;
                    if (float.TryParse(altezza, out altezzaf))
                        ranthro.Altezza = altezzaf;
                    o.Dati.Add(ranthro);
                }

                //--------
                //PA
                //--------
                string dbQuery2 = "SELECT TOP 1 a.*, ig.*, eo.* FROM archivio AS a, inf_gen AS ig, esa_ob AS eo WHERE (ig.cod_paz=@cod_paz) and (ig.cod_paz=a.cod_paz) and (ig.cod_paz=eo.cod_paz) and (not isnull(eo.presmax) or not isnull(eo.presmin)) ORDER BY eo.data_ob desc";
                //campi query
                drs2 = Utils.ExecuteReader(dbQuery2, Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE), new List<IDbDataParameter> { new OleDbParameter("cod_paz", CodePaziente) });
                // At most one row again, the latest esa_ob visit with at least one pressure value.
                while (drs2.Read())
                {
                    //compongo criterio informativo
                    valvivex.Integra.Model.AttiClinici.PatientSummary.Pressione rpress = new valvivex.Integra.Model.AttiClinici.PatientSummary.Pressione();
                    rpress.DataRilevazione = Utils.GetValueOrDefault<System.DateTime>(drs2, "data_ob");
                    // The query accepts rows where only one of presmin or presmax is present, so
                    // the other goes through GetValueOrDefault. Convert.ToInt16 rounds to the
                    // nearest whole number, halves to even (120.5 gives 120), and throws
                    // OverflowException beyond the Int16 range.
                    rpress.Diastolica = System.Convert.ToInt16(Utils.GetValueOrDefault<double>(drs2, "presmin"));
                    rpress.Sistolica = System.Convert.ToInt16(Utils.GetValueOrDefault<double>(drs2, "presmax"));
                    o.Dati.Add(rpress);
                }
                // Anthropometry and pressure share one observation, which may hold zero, one or
                // two entries.
                ac.Add(o);
                return ac;
            }
            catch (Exception ex)
            {
                // Failures are wrapped as INTDAL_02240.
                throw new DALException(ex, DALException.ExceptionCode.INTDAL_02240);
            }
            finally
            {
                // Both readers are closed on every path; either may still be null if its query was
                // never run.
                Utils.CloseReader(drs);
                Utils.CloseReader(drs2);
            }
        }
        /// <summary>
        /// Wraps an exam code and name as a Prestazione with one ID in the internal application
        /// code system, the same system getEsitiComposti searches to find the parent exam's name.
        /// </summary>
        private valvivex.Integra.Model.CustomTypes.Prestazione ComposePrestazione(string codPrestazione, string nomePrestazione)
        {
            valvivex.Integra.Model.CustomTypes.Prestazione output = new valvivex.Integra.Model.CustomTypes.Prestazione();
            output.AddID(codPrestazione, valvivex.Integra.Model.Entita.CodeSystemName.CODICEINTERNOAPPLICATIVOCC, nomePrestazione);
            return output;
        }
        /// <summary>
        /// Restituisce la lista completa delle vaccinazioni del paziente in base alla data
        /// </summary>
        /// <param name="codePaziente">Codice del paziente</param>
        /// <param name="DataInizio">Da data</param>
        /// <param name="DataFine">A Data</param>
        /// <returns></returns>
        internal valvivex.Integra.Model.Liste.AttoClinicoCollection GetVaccinazioniAssistito(string codePaziente, DateTime DataInizio, DateTime DataFine)
        {
            //controllo
            int CodePaziente;
            // Patient code must be an integer, although the query parameters below carry the
            // original string.
            if (String.IsNullOrEmpty(codePaziente) || !int.TryParse(codePaziente, out CodePaziente))
                throw new DALException(DALException.ExceptionCode.INTDAL_02000);

            //creo il valore di ritorno
            valvivex.Integra.Model.Liste.AttoClinicoCollection ac = new valvivex.Integra.Model.Liste.AttoClinicoCollection();

            //query
            IDataReader drs = null;
            List<valvivex.Integra.Model.AttiClinici.Vaccinazioni.Vaccinazione> vaccAssistito = new List<valvivex.Integra.Model.AttiClinici.Vaccinazioni.Vaccinazione>();
            try
            {
                //parametri
                IList<IDbDataParameter> paramList = new List<IDbDataParameter>();

                //query
                //i parametri sono legati per posizione: paziente e date per ciascuna delle due query dell'UNION
                paramList.Add(new OleDbParameter("@codPaz", codePaziente));
                // Date bounds apply only when both are set; the non-short-circuit & still gives
                // the plain logical AND. With only one bound given, no date filter is used at all.
                if (DataInizio != DateTime.MinValue & DataFine != DateTime.MinValue)
                {
                    paramList.Add(new OleDbParameter("@dataInizio", DataInizio.ToString("yyyyMMdd")));
                    paramList.Add(new OleDbParameter("@dataFine", DataFine.ToString("yyyyMMdd")));
                }
                // The second patient parameter and second pair of dates feed the second SELECT of
                // the UNION, in the order their placeholders appear.
                paramList.Add(new OleDbParameter("@codPaz1", codePaziente));
                if (DataInizio != DateTime.MinValue & DataFine != DateTime.MinValue)
                {
                    paramList.Add(new OleDbParameter("@dataInizio", DataInizio.ToString("yyyyMMdd")));
                    paramList.Add(new OleDbParameter("@dataFine", DataFine.ToString("yyyyMMdd")));
                }
                // The first branch reads flu vaccinations from ANTINFLUENZA and fills Codice_vac
                // and Nota with empty strings. The second reads coded vaccinations from PAZVAC and
                // leaves TipoVaccino and Somministrato empty. Both branches have the same column
                // list, so UNION can merge them, and UNION drops duplicate rows.
                string dbQuery = "SELECT ig.cod_fisc as CF, ar.cognome as Cognome, ar.nome as Nome, ar.sesso as Sesso, ar.data_nasc as DataNascita, ig.luogo_nas as LuogoNascita, an.data_somm as DataVaccino, an.data_ins as DataReg, an.tipo_vaccino as TipoVaccino, '' as Codice_vac, an.vaccinato as Somministrato, '' as Nota FROM ANTINFLUENZA AS an, ARCHIVIO AS ar, INF_GEN AS ig WHERE (an.cod_paz=@codPpaz) and (ar.cod_paz=an.cod_paz) and (ig.cod_paz=an.cod_paz) and (an.data_somm is not null) ";
                // The date condition is appended to each branch separately, just before its end,
                // so each branch filters its own date column.
                if (DataInizio != DateTime.MinValue & DataFine != DateTime.MinValue) dbQuery += " AND FORMAT(an.data_somm,'yyyyMMdd') >= @dataInizio AND FORMAT(an.data_somm,'yyyyMMdd') <= @dataFine ";
                // The UNION keyword goes straight after the first branch's conditions, which is
                // why each condition string ends with a space.
                dbQuery += "UNION SELECT ig.cod_fisc as CF, ar.cognome as Cognome, ar.nome as Nome, ar.sesso as Sesso, ar.data_nasc as DataNascita, ig.luogo_nas as LuogoNascita, pv.datavac as DataVaccino, pv.datavac as DataReg, '' as TipoVaccino, pv.codice as Codice_vac, '' as Somministrato, pv.sNote as Nota FROM PAZVAC AS pv, ARCHIVIO AS ar, INF_GEN AS ig WHERE (pv.cod_paz=@codPaz1) and (ar.cod_paz=pv.cod_paz) and (ig.cod_paz=ar.cod_paz) and (pv.datavac is not null) ";
                if (DataInizio != DateTime.MinValue & DataFine != DateTime.MinValue) dbQuery += " AND FORMAT(pv.datavac,'yyyyMMdd') >= @dataInizio AND FORMAT(pv.datavac,'yyyyMMdd') <= @dataFine ";

                //creo una vaccinazione per ogni record
                drs = Utils.ExecuteReader(dbQuery, Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE), paramList);
                // Every vaccination record becomes its own Vaccinazione entry inside this one
                // observation.
                valvivex.Integra.Model.AttiClinici.Osservazione o = new valvivex.Integra.Model.AttiClinici.Osservazione();
                while (drs.Read())
                {
                    valvivex.Integra.Model.AttiClinici.Vaccinazioni.Vaccinazione cVaccinazione = new valvivex.Integra.Model.AttiClinici.Vaccinazioni.Vaccinazione();
                    //paziente
                    valvivex.Integra.Model.Soggetti.Paziente pazRicetta = new valvivex.Integra.Model.Soggetti.Paziente();
                    // The patient is rebuilt from each row: the tax code becomes an ID in the
                    // MEFCF code system, and sex and birthplace are decoded through Codifiche. The
                    // birthplace is decoded only when present.
                    pazRicetta.AddID(Utils.GetValueOrDefault<string>(drs, "CF"), valvivex.Integra.Model.Entita.CodeSystemName.MEFCF);
                    pazRicetta.Cognome = Utils.GetValueOrDefault<string>(drs, "Cognome");
                    pazRicetta.Nome = Utils.GetValueOrDefault<string>(drs, "Nome");
                    pazRicetta.Sesso = Codifiche.DecodificaSesso(Utils.GetValueOrDefault<string>(drs, "Sesso"));
                    Utils.GetValueOrDefault<System.DateTime>(drs, "DataNascita");
                    pazRicetta.DataNascita = Utils.GetValueOrDefault<System.DateTime>(drs, "DataNascita");
                    if (!string.IsNullOrEmpty(Utils.GetValueOrDefault<string>(drs, "LuogoNascita")))
                        pazRicetta.ComuneNascita = Codifiche.DecodificaNomeComune(Utils.GetValueOrDefault<string>(drs, "LuogoNascita"), true);
                    //compongo il partecipante paziente
                    valvivex.Integra.Model.AttiClinici.Partecipanti.Partecipante pPaziente = new valvivex.Integra.Model.AttiClinici.Partecipanti.Partecipante(valvivex.Integra.Model.AttiClinici.Partecipanti.RuoloPartecipazione.SOGGETTO, pazRicetta);
                    //componi la lista di partecipanti
                    valvivex.Integra.Model.Liste.PartecipantiCollection lPart = new valvivex.Integra.Model.Liste.PartecipantiCollection();
                    lPart.Add(pPaziente);
                    cVaccinazione.Partecipanti = lPart;
                    // Each entry carries the patient as its only participant, in the SOGGETTO
                    // role, and is typed as a VACCINAZIONE document.
                    cVaccinazione.Tipo = valvivex.Integra.Model.AttiClinici.TipoDocumento.VACCINAZIONE;
                    //dettagli documento vaccinazione
                    cVaccinazione.DataEffettuazione = Utils.GetValueOrDefault<System.DateTime>(drs, "DataVaccino");
                    cVaccinazione.DataCreazione = Utils.GetValueOrDefault<System.DateTime>(drs, "DataReg");
                    cVaccinazione.Note = Utils.GetValueOrDefault<string>(drs, "Nota");
                    //vaccini
                    string VaccinoAntinfluenzale = Utils.GetValueOrDefault<string>(drs, "TipoVaccino");
                    string VaccinoCodice = Utils.GetValueOrDefault<string>(drs, "Codice_vac");

                    string tipoVaccinoCodificato = String.Empty;
                    // Which column is filled shows which branch the row came from. A flu type
                    // alone is decoded as a flu vaccine, and a vaccine code alone through
                    // DecodificaCodiceVaccino. If both or neither are present, the type stays
                    // empty.
                    if (!String.IsNullOrEmpty(VaccinoAntinfluenzale) && String.IsNullOrEmpty(VaccinoCodice))
                    {
                        //Vaccino antinfluenzale
                        tipoVaccinoCodificato = Codifiche.DecodificaTipoVaccinoAntinfluenzale(VaccinoAntinfluenzale);
                    } else if (String.IsNullOrEmpty(VaccinoAntinfluenzale) && !String.IsNullOrEmpty(VaccinoCodice))
                    {
                        //Vaccino da codice
                        tipoVaccinoCodificato = Codifiche.DecodificaCodiceVaccino(VaccinoCodice);
                    }
                    valvivex.Integra.Model.CustomTypes.Vaccino vacc = new valvivex.Integra.Model.CustomTypes.Vaccino();
                    // The vaccine gets a type ID only when decoding gave a non-empty value;
                    // otherwise it is attached with an empty Tipo list.
                    if (!String.IsNullOrEmpty(tipoVaccinoCodificato))
                    {
                        vacc.Tipo.Add(new valvivex.Integra.Model.Entita.ID("", valvivex.Integra.Model.Entita.CodeSystemName.CATALOGOREGIONALETIPOVACCINO, tipoVaccinoCodificato));
                    }
                    cVaccinazione.VaccinoSomministrato = vacc;
                    o.Dati.Add(cVaccinazione);
                }
                // Here the observation is added only when at least one vaccination was read, so an
                // empty result gives an empty collection.
                if (o.Dati.Count > 0)
                    ac.Add(o);
                //ritorno
                return ac;
            }
            catch (Exception)
            {
                // Errors are rethrown unchanged, not wrapped in a DALException.
                throw;
            }
            finally
            {
                Utils.CloseReader(drs);
            }
        }

        /// <summary>
        /// Restituisce la lista completa degli accessi del paziente  in base alla data
        /// </summary>
        /// <param name="codePaziente">Codice del paziente</param>
        /// <param name="DataInizio">Da data</param>
        /// <param name="DataFine">A Data</param>
        /// <returns></returns>
        internal static valvivex.Integra.Model.Liste.AttoClinicoCollection GetAccessiAssistito(string codePaziente, DateTime DataInizio, DateTime DataFine)
        {
            //controllo
            int CodePaziente;
            // Static method with the same integer check on the patient code; the query gets the
            // original string.
            if (String.IsNullOrEmpty(codePaziente) || !int.TryParse(codePaziente, out CodePaziente))
                throw new DALException(DALException.ExceptionCode.INTDAL_02000);

            //creo il valore di ritorno
            valvivex.Integra.Model.Liste.AttoClinicoCollection ac = new valvivex.Integra.Model.Liste.AttoClinicoCollection();

            //query
            IDataReader drs = null;
            try
            {
                //parametri
                IList<IDbDataParameter> paramList = new List<IDbDataParameter>();

                //query
                paramList.Add(new OleDbParameter("@codPaz", codePaziente));
                // As for vaccinations, the date range is applied only when both bounds are set,
                // and the order of parameters follows the order of placeholders.
                if (DataInizio != DateTime.MinValue & DataFine != DateTime.MinValue)
                {
                    paramList.Add(new OleDbParameter("@dataInizio", DataInizio.ToString("yyyyMMdd")));
                    paramList.Add(new OleDbParameter("@dataFine", DataFine.ToString("yyyyMMdd")));
                }
                // Reads VISITAPROBL rows that have a registration date, joined to the patient's
                // archive and general data.
                string dbQuery = "SELECT vp.datareg, vp.idtipo, vp.id_probl, vp.problema, ig.cod_fisc, ar.cognome, ar.nome, ar.sesso,  ar.data_nasc, ig.luogo_nas, vp.sowneruid  FROM VISITAPROBL AS vp, ARCHIVIO AS ar, INF_GEN AS ig  WHERE (vp.cod_paz=@codPaz) and (ar.cod_paz=vp.cod_paz) and (ig.cod_paz=vp.cod_paz) and (vp.datareg is not null)";
                if (DataInizio != DateTime.MinValue & DataFine != DateTime.MinValue) dbQuery += " AND FORMAT(vp.datareg,'yyyyMMdd') >= @dataInizio AND FORMAT(vp.datareg,'yyyyMMdd') <= @dataFine ";

                //creo una prestazione per ogni record
                drs = Utils.ExecuteReader(dbQuery, Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE), paramList);
                valvivex.Integra.Model.AttiClinici.Osservazione o = new valvivex.Integra.Model.AttiClinici.Osservazione();
                while (drs.Read())
                {
                    // Each row becomes one Visita entry, holding its registration date and decoded
                    // visit type.
                    Visita visita = new Visita();
                    visita.DataPrestazione = Utils.GetValueOrDefault<System.DateTime>(drs, "datareg");
                    int tipoRegistrazione = Utils.GetValueOrDefault<int>(drs, "idtipo");
                    // idtipo is mapped to the access type by Codifiche.DecodificaTipoVisita.
                    visita.TipoAccesso = Codifiche.DecodificaTipoVisita(tipoRegistrazione);
                    //paziente
                    valvivex.Integra.Model.Soggetti.Paziente pazRicetta = new valvivex.Integra.Model.Soggetti.Paziente();
                    pazRicetta.AddID(Utils.GetValueOrDefault<string>(drs, "cod_fisc"), valvivex.Integra.Model.Entita.CodeSystemName.MEFCF);
                    pazRicetta.Cognome = Utils.GetValueOrDefault<string>(drs, "cognome");
                    pazRicetta.Nome = Utils.GetValueOrDefault<string>(drs, "nome");
                    pazRicetta.Sesso = Codifiche.DecodificaSesso(Utils.GetValueOrDefault<string>(drs, "sesso"));
                    Utils.GetValueOrDefault<System.DateTime>(drs, "data_nasc");
                    pazRicetta.DataNascita = Utils.GetValueOrDefault<System.DateTime>(drs, "data_nasc");
                    if (!string.IsNullOrEmpty(Utils.GetValueOrDefault<string>(drs, "luogo_nas")))
                        pazRicetta.ComuneNascita = Codifiche.DecodificaNomeComune(Utils.GetValueOrDefault<string>(drs, "luogo_nas"), true);
                    // All visits go into a single observation.
                    o.Dati.Add(visita);
                }
                // An empty result gives an empty collection, as in GetVaccinazioniAssistito.
                if (o.Dati.Count > 0)
                    ac.Add(o);
                //ritorno
                return ac;
            }
            catch (Exception)
            {
                // Errors propagate as they are, without a DALException code.
                throw;
            }
            finally
            {
                Utils.CloseReader(drs);
            }
        }
    }
}
