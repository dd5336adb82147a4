/*
 * Reads clinical and administrative records from several OLE DB databases, chosen through
 * Utils.GetConnectionString, and turns them into clinical-document model objects: doctors,
 * patients, exemptions, prescriptions, vaccinations, INPS and INAIL certificates, and the lists
 * that make up a patient's history. Each querying method builds a parameterised statement, runs it
 * through Utils.ExecuteReader, maps the columns with Utils.GetValueOrDefault and the DataAdapter,
 * Codifiche and CodificheCC decoders, and closes its reader when it is done. The single-document
 * builders call GetMedico and GetPaziente to fill the participants. They call the three drug
 * classifiers for every drug line. They also call the GetCodiceInternoApplicativo family, which
 * may write a GUID into the event row and then poll until it reads back. Most methods log errors
 * and return null, an empty result or a partly built object, while GetFarmacoTerapie,
 * GetListaProblemi and GetAccertamenti rethrow them as DALException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Xml;
using valvivex.Integra.Model.AttiClinici;
using valvivex.Integra.Model.AttiClinici.CertificatiINAIL;
using valvivex.Integra.Model.AttiClinici.CertificatiINPS;
using valvivex.Integra.Model.AttiClinici.Partecipanti;
using valvivex.Integra.Model.AttiClinici.PatientSummary;
using valvivex.Integra.Model.AttiClinici.Prescrizione;
using valvivex.Integra.Model.AttiClinici.Vaccinazioni;
using valvivex.Integra.Model.CustomTypes;
using valvivex.Integra.Model.Entita;
using valvivex.Integra.Model.Liste;
using valvivex.Integra.Model.Settings;
using valvivex.Integra.Model.Soggetti;

namespace LansaRen.DALVenere
{
    /// <summary>
    /// The class has no fields, so every call opens its own readers and the methods can be called
    /// in any order. Only the GUID helpers depend on each other: the GetCodiceInternoApplicativo
    /// methods chain an existence check, a read, an optional write and a polling loop over the same
    /// event row.
    /// </summary>
    internal static class DAL
    {
        /// <summary>
        /// Returns the archive path for a user from UTENTE in the Data3 database. When the user's
        /// Id_TipoMedico is non-zero, the row's Id_MedicoProprietario is looked up and that owner's
        /// PathArchivio is returned instead. This follows one level only. Otherwise the user's own
        /// PathArchivio is returned. An unknown user, an unknown owner or a logged exception all
        /// give an empty string.
        /// </summary>
        internal static string GetPathDBUser(int UserId)
        {
            // drReadError holds the user's row and stays open while the owner's row is read into
            // drRead. The finally block closes whichever of the two is still open.
            IDataReader drReadError = null;
            IDataReader drRead = null;
            try
            {
                string sql = "SELECT * FROM UTENTE WHERE Id_Medico = @Id_Medico;";
                string connectionString = Utils.GetConnectionString(Utils.TipoDbVenere.Data3);

                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(new OleDbParameter("@Id_Medico", UserId));

                drReadError = Utils.ExecuteReader(sql, connectionString, parameters);
                if (drReadError.Read())
                {
                    // Example: Id_TipoMedico 0 returns the user's own path. Any other value, such
                    // as 2, switches to the path stored on the owner's row.
                    if (Utils.GetValueOrDefault<int>(drReadError, "Id_TipoMedico") != 0)
                    {
                        int ownerId = Utils.GetValueOrDefault<int>(drReadError, "Id_MedicoProprietario");

                        sql = "SELECT * FROM UTENTE WHERE Id_Medico = @Id_Medico;";
                        connectionString = Utils.GetConnectionString(Utils.TipoDbVenere.Data3);

                        parameters = new List<IDbDataParameter>();
                        parameters.Add(new OleDbParameter("@Id_Medico", ownerId));

                        // The second query is the same statement with the owner id. If it finds no
                        // row, control falls out of both branches and ends at the empty-string
                        // return.
                        drRead = Utils.ExecuteReader(sql, connectionString, parameters);
                        if (drRead.Read())
                        {
                            return Utils.GetValueOrDefault<string>(drRead, "PathArchivio");
                        }
                    }
                    else
                    {
                        return Utils.GetValueOrDefault<string>(drReadError, "PathArchivio");
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
            }
            finally
            {
                if (drReadError != null && !drReadError.IsClosed)
                    drReadError.Close();
                if (drRead != null && !drRead.IsClosed)
                    drRead.Close();
            }
            // Reached when the user row is missing, when the owner row is missing, or after an
            // exception has been logged.
            return "";
        }

        /// <summary>
        /// Loads a doctor from UTENTE through DataAdapter.ConvertMedico. For a substitute
        /// (Sostituto), the method calls itself with Id_MedicoProprietario and attaches the result
        /// as MedicoTitolare. A chain of substitutes is therefore resolved one row per call until
        /// it reaches a doctor who is not a substitute. Null is returned when the id has no row or
        /// after a logged error.
        /// </summary>
        internal static Medico GetMedico(int UserId)
        {
            IDataReader drRead = null;

            try
            {
                string sql = "SELECT * FROM UTENTE WHERE Id_Medico = @Id_Medico;";
                string connectionString = Utils.GetConnectionString(Utils.TipoDbVenere.Data3);

                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(new OleDbParameter("@Id_Medico", UserId));

                drRead = Utils.ExecuteReader(sql, connectionString, parameters);
                if (drRead.Read())
                {
                    // The reader is still positioned on this row, so the owner id can be read from
                    // it after the conversion.
                    Medico medico = DataAdapter.ConvertMedico(drRead);

                    // Cerco il medico proprietario (titolare)
                    if (medico.Sostituto)
                    {
                        // The recursive call runs while this reader is still open. An owner id
                        // with no UTENTE row gives a null MedicoTitolare rather than an exception.
                        int ownerId = Utils.GetValueOrDefault<int>(drRead, "Id_MedicoProprietario");
                        medico.MedicoTitolare = GetMedico(ownerId);
                    }
                    return medico;
                }
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
            }
            finally
            {
                if (drRead != null && !drRead.IsClosed)
                    drRead.Close();
            }
            return null;
        }

        /// <summary>
        /// Loads a patient from ARCHIVIO inner-joined with INF_GEN, so the patient needs a row in
        /// both tables. DataAdapter.ConvertAnagraficaPaziente builds the patient, and the CRONPAT
        /// exemptions from GetEsenzioniPaziente are then appended. Null is returned when no joined
        /// row exists or after a logged error.
        /// </summary>
        internal static Paziente GetPaziente(int PatientId)
        {
            IDataReader drRead = null;
            try
            {
                string sql = "SELECT ARCHIVIO.*, INF_GEN.* " +
                             " FROM ARCHIVIO INNER JOIN INF_GEN ON ARCHIVIO.COD_PAZ = INF_GEN.COD_PAZ " +
                             " WHERE ARCHIVIO.cod_paz = @Id_Paziente";

                string connectionString = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE);

                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                // The parameter name differs from the @Id_Paziente placeholder. OleDb binds by
                // position, so this single value still fills the single placeholder. Adding
                // another placeholder before it would shift the binding.
                parameters.Add(new OleDbParameter("@cod_paz", PatientId));
                
                drRead = Utils.ExecuteReader(sql, connectionString, parameters);
                if (drRead.Read())
                {
                    Paziente paziente = DataAdapter.ConvertAnagraficaPaziente(drRead);
                    // Exemptions are appended only to a converted patient. A null from the
                    // converter is returned as it is.
                    if (paziente != null)
                    {
                        paziente.Esenzioni.AddRange(GetEsenzioniPaziente(PatientId));
                    }
                    return paziente;
                }
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
            }
            finally
            {
                if (drRead != null && !drRead.IsClosed)
                    drRead.Close();
            }
            return null;
        }

        /// <summary>
        /// Tells whether the drug with ministerial code CodMinsan needs a therapeutic plan for the
        /// ASL in CodiceASL. Classification codes are taken in turn from DatiASL (ASL level),
        /// DatiReg (region level), the drug's own Pronfarm/Parti row and finally PartAgg. A code
        /// counts when it is D5, DD or VA in any letter case, or when a parti row with that
        /// tb_codpar has PT in its description. PT is only ever set to true, so the result is the
        /// OR of the stages that run, and vFarm decides whether the later stages still run.
        /// </summary>
        internal static bool IsFarmacoPT(string CodMinsan, string CodiceASL)
        {
            IDataReader drClass = null;
            IDataReader drPart = null;

            string Sql = "";
            string Part = "";
            bool vFarm = false;
            bool PT = false;

            try
            {
                // CodRegione is the number that ConvertCodiceRegione derives from CodiceASL,
                // padded to two digits, so 8 becomes "08". It is matched against CodReg in
                // DatiReg. CodRegASL is the code matched against CodRegASL in DatiASL.
                string CodRegione = DataAdapter.ConvertCodiceRegione(CodiceASL).ToString("00");
                string CodRegASL = DataAdapter.ConvertCodiceRegASL(CodiceASL);

                // vFarm starts true here and means "keep searching". Each later stage runs only
                // while it is still true.
                if (CodMinsan != string.Empty && CodRegione != string.Empty)
                {
                    vFarm = true;
                    // The ASL-level table is consulted only when a region-ASL code could be
                    // derived. Otherwise the search begins at region level.
                    if (CodRegASL != string.Empty)
                    {
                        Sql = "SELECT * FROM DatiASL WHERE CodProd = @CodMinsan AND CodRegASL = @CodRegASL";
                        string connectionString = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK);

                        List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                        parameters.Add(new OleDbParameter("@CodMinsan", CodMinsan));
                        parameters.Add(new OleDbParameter("@CodRegASL", CodRegASL));

                        drClass = Utils.ExecuteReader(Sql, connectionString, parameters);
                        if (drClass.Read())
                        {
                            // Each row offers up to five classification slots, Part_1 to Part_5. A
                            // match on one pass is acted on at the top of the next pass: vFarm is
                            // cleared and the loop stops, which also skips the region-level stage.
                            for (int k = 1; k <= 5; k++)
                            {
                                if (PT)
                                {
                                    vFarm = false;
                                    break;
                                }

                                Part = Utils.GetValueOrDefault<string>(drClass, "Part_" + k.ToString());

                                if (Part != string.Empty)
                                {
                                    // After upper-casing, the fixed codes D5, DD and VA count
                                    // directly, so "dd" matches too. Every other code goes to the
                                    // parti lookup.
                                    switch (Part.ToUpper())
                                    {
                                        case "D5":
                                        case "DD":
                                        case "VA":
                                            PT = true;
                                            break;
                                        default:
                                            // LIKE '%PT%' accepts a description containing PT
                                            // anywhere. The code is passed as read, not
                                            // upper-cased. Each lookup reader is closed and set to
                                            // null at once, so the finally block only handles a
                                            // reader left open by an exception.
                                            Sql = "SELECT * FROM parti WHERE tb_codpar = @CodPart AND tb_despar like '%PT%'";
                                            string connectionString2 = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK);

                                            List<IDbDataParameter> parameters2 = new List<IDbDataParameter>();
                                            parameters2.Add(new OleDbParameter("@CodPart", Part));

                                            drPart = Utils.ExecuteReader(Sql, connectionString2, parameters2);
                                            if (drPart.Read())
                                            {
                                                PT = true;
                                            }
                                            drPart.Close();
                                            drPart = null;
                                            break;
                                    }
                                }
                            }
                        }
                        // The reader is closed whether or not a row was read, because drClass is
                        // reused by every later stage.
                        drClass.Close();
                        drClass = null;
                    }

                    // The region-level stage repeats the five-slot scan on DatiReg for the
                    // two-digit region code. It runs only while vFarm is still true.
                    if (vFarm)
                    {
                        if (CodRegione != string.Empty)
                        {
                            Sql = "SELECT * FROM DatiReg WHERE CodProd = @CodMinsan AND CodReg = @CodReg";
                            string connectionString = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK);

                            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                            parameters.Add(new OleDbParameter("@CodMinsan", CodMinsan));
                            parameters.Add(new OleDbParameter("@CodReg", CodRegione));

                            drClass = Utils.ExecuteReader(Sql, connectionString, parameters);
                            if (drClass.Read())
                            {
                                for (int k = 1; k <= 5; k++)
                                {
                                    if (PT)
                                    {
                                        vFarm = false;
                                        break;
                                    }

                                    Part = Utils.GetValueOrDefault<string>(drClass, "Part_" + k.ToString());

                                    if (Part != string.Empty)
                                    {
                                        switch (Part.ToUpper())
                                        {
                                            case "D5":
                                            case "DD":
                                            case "VA":
                                                PT = true;
                                                break;
                                            default:
                                                Sql = "SELECT * FROM parti WHERE tb_codpar = @CodPart AND tb_despar like '%PT%'";
                                                string connectionString2 = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK);

                                                List<IDbDataParameter> parameters2 = new List<IDbDataParameter>();
                                                parameters2.Add(new OleDbParameter("@CodPart", Part));

                                                drPart = Utils.ExecuteReader(Sql, connectionString2, parameters2);
                                                if (drPart.Read())
                                                {
                                                    PT = true;
                                                }
                                                drPart.Close();
                                                drPart = null;
                                                break;
                                        }
                                    }
                                }
                            }
                            drClass.Close();
                            drClass = null;
                        }
                    }

                    // The third stage reads the classification linked to the drug's own Pronfarm
                    // row. Only the first row returned is examined, and it holds a single code.
                    if (vFarm)
                    {
                        Sql = "SELECT Parti.tb_codpar FROM Pronfarm INNER JOIN Parti " +
                              "ON Pronfarm.id_parti = Parti.id_parti WHERE pf_codfar = @CodMinsan";
                        string connectionString = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK);

                        List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                        parameters.Add(new OleDbParameter("@CodMinsan", CodMinsan));

                        drClass = Utils.ExecuteReader(Sql, connectionString, parameters);
                        if (drClass.Read())
                        {
                            Part = Utils.GetValueOrDefault<string>(drClass, "tb_codpar");
                            if (Part != string.Empty)
                            {
                                switch (Part.ToUpper())
                                {
                                    case "D5":
                                    case "DD":
                                    case "VA":
                                        PT = true;
                                        break;
                                    default:
                                        Sql = "SELECT * FROM parti WHERE tb_codpar = @CodPart AND tb_despar like '%PT%'";
                                        string connectionString2 = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK);

                                        List<IDbDataParameter> parameters2 = new List<IDbDataParameter>();
                                        parameters2.Add(new OleDbParameter("@CodPart", Part));

                                        drPart = Utils.ExecuteReader(Sql, connectionString2, parameters2);
                                        if (drPart.Read())
                                        {
                                            PT = true;
                                        }
                                        drPart.Close();
                                        drPart = null;
                                        break;
                                }
                            }
                        }
                        drClass.Close();
                        drClass = null;

                        // The last stage scans PartAgg, which holds up to five further codes for
                        // the product. It runs only when nothing has matched yet. Here a match
                        // only stops the loop.
                        if (!PT)
                        {
                            Sql = "SELECT * FROM PartAgg WHERE CodProd = @CodMinsan";

                            string connectionString1 = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK);

                            List<IDbDataParameter> parameters1 = new List<IDbDataParameter>();
                            parameters1.Add(new OleDbParameter("@CodMinsan", CodMinsan));

                            drClass = Utils.ExecuteReader(Sql, connectionString1, parameters1);
                            if (drClass.Read())
                            {
                                for (int k = 1; k <= 5; k++)
                                {
                                    if (PT)
                                    {
                                        break;
                                    }

                                    Part = Utils.GetValueOrDefault<string>(drClass, "Part_" + k.ToString());

                                    if (Part != string.Empty)
                                    {
                                        switch (Part.ToUpper())
                                        {
                                            case "D5":
                                            case "DD":
                                            case "VA":
                                                PT = true;
                                                break;
                                            default:
                                                Sql = "SELECT * FROM parti WHERE tb_codpar = @CodPart AND tb_despar like '%PT%'";
                                                string connectionString2 = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK);

                                                List<IDbDataParameter> parameters2 = new List<IDbDataParameter>();
                                                parameters2.Add(new OleDbParameter("@CodPart", Part));

                                                drPart = Utils.ExecuteReader(Sql, connectionString2, parameters2);
                                                if (drPart.Read())
                                                {
                                                    PT = true;
                                                }
                                                drPart.Close();
                                                drPart = null;
                                                break;
                                        }
                                    }
                                }
                            }
                            drClass.Close();
                            drClass = null;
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
                // On the normal path every reader has already been closed and set to null, so this
                // block only closes a reader left open by an exception.
                if (drClass != null && !drClass.IsClosed)
                    drClass.Close();

                if (drPart != null && !drPart.IsClosed)
                    drPart.Close();
            }

            // The result is false when CodMinsan is empty, when no stage matched, or when an
            // exception occurred before any match.
            return PT;
        }

        /// <summary>
        /// Tells whether a drug is under direct distribution for the ASL in CodiceASL. It walks the
        /// same sources as IsFarmacoPT: DatiASL, DatiReg, Pronfarm/Parti and PartAgg. Each
        /// non-empty code is matched against the up to ten Part_DisDir entries of the RegioniASL
        /// row for the ASL with EleAtt 'S'. If that row is missing or all its entries are empty,
        /// the region's own two-character RegioniASL row is checked instead. DisDir is only ever
        /// set to true.
        /// </summary>
        internal static bool IsFarmacoDistribDiretta(string CodMinsan, string CodiceASL)
        {
            IDataReader drClass = null;
            IDataReader drRegASL = null;

            string Sql = "";
            string Part = "";
            // SPart and SPart2 collect the codes found in DatiASL and DatiReg. A non-empty total
            // means that table classified the drug, and the following stages are skipped.
            string SPart = "";
            string SPart2 = "";
            // These strings collect the ASL row's Part_DisDir entries only to tell "the ASL has
            // its own list" apart from "the ASL list is empty". Their text is not used otherwise.
            string sPartASL = "";
            string sPartReg = "";
            string sPartReg2 = "";
            bool vFarm = false;
            // vDisDir means "no ASL-level answer yet, fall back to the region row". DisDir is the
            // value returned.
            bool vDisDir = false;
            bool DisDir = false;

            try
            {
                string CodRegione = DataAdapter.ConvertCodiceRegione(CodiceASL).ToString("00");
                string CodRegASL = DataAdapter.ConvertCodiceRegASL(CodiceASL);

                if (CodMinsan != string.Empty && CodRegione != string.Empty)
                {
                    vFarm = true;
                    if (CodRegASL != string.Empty)
                    {
                        Sql = "SELECT * FROM DatiASL WHERE CodProd = @CodMinsan AND CodRegASL = @CodRegASL";
                        string connectionString = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK);

                        List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                        parameters.Add(new OleDbParameter("@CodMinsan", CodMinsan));
                        parameters.Add(new OleDbParameter("@CodRegASL", CodRegASL));

                        drClass = Utils.ExecuteReader(Sql, connectionString, parameters);
                        if (drClass.Read())
                        {
                            SPart = "";
                            for (int k = 1; k <= 5; k++)
                            {
                                if (DisDir)
                                {
                                    vFarm = false;
                                    break;
                                }

                                Part = Utils.GetValueOrDefault<string>(drClass, "Part_" + k.ToString());

                                // vDisDir is raised for every code. It is cleared again either by
                                // an ASL match or by finding that the ASL row has a non-empty
                                // list.
                                if (Part != string.Empty)
                                {
                                    vDisDir = true;
                                    Sql = "SELECT * FROM RegioniASL WHERE CodRegASL = @CodRegASL AND EleAtt = 'S'";
                                    string connectionString2 = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK);

                                    List<IDbDataParameter> parameters2 = new List<IDbDataParameter>();
                                    parameters2.Add(new OleDbParameter("@CodRegASL", CodRegASL));

                                    drRegASL = Utils.ExecuteReader(Sql, connectionString2, parameters2);
                                    if (drRegASL.Read())
                                    {
                                        sPartASL = "";
                                        for (int y2 = 1; y2 <= 10; y2++)
                                        {
                                            // The comparison is exact and case-sensitive. The
                                            // Part_DisDir values are trimmed but Part is used as
                                            // read. Example: Part "A1" matches a stored entry " A1
                                            // ".
                                            if (Part == Utils.GetValueOrDefault<string>(drRegASL, "Part_DisDir_" + y2.ToString()).Trim())
                                            {
                                                DisDir = true;
                                                vDisDir = false;
                                                break;
                                            }
                                            else
                                            {
                                                // Entries are concatenated until a match occurs.
                                                // Without a match, all ten entries end up in
                                                // sPartASL, and the emptiness test below uses that
                                                // string.
                                                sPartASL = sPartASL + Utils.GetValueOrDefault<string>(drRegASL, "Part_DisDir_" + y2.ToString()).Trim();
                                            }
                                        }
                                        // If the ASL list is non-empty but has no match, vDisDir
                                        // turns false and the region row is not consulted. An ASL
                                        // that lists its own codes therefore overrides its region.
                                        // Example: ASL entries X1 and X2 with Part R7 give no
                                        // direct distribution, even if the region lists R7.
                                        if (vDisDir)
                                        {
                                            vDisDir = (sPartASL == "");
                                        }
                                    }
                                    drRegASL.Close();
                                    drRegASL = null;

                                    // The region row is the RegioniASL row whose first two
                                    // characters equal the region code and whose trimmed code is
                                    // two characters long. Its ten entries are scanned without the
                                    // emptiness test.
                                    if (vDisDir)
                                    {
                                        Sql = "SELECT * FROM RegioniASL WHERE Left(CodRegASL,2) = @CodRegione " +
                                              "AND EleAtt = 'S' AND Len(Trim(CodRegASL))=2";
                                        string connectionString3 = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK);

                                        List<IDbDataParameter> parameters3 = new List<IDbDataParameter>();
                                        parameters3.Add(new OleDbParameter("@CodRegione", CodRegione));

                                        drRegASL = Utils.ExecuteReader(Sql, connectionString3, parameters3);
                                        if (drRegASL.Read())
                                        {
                                            for (int y2 = 1; y2 <= 10; y2++)
                                            {
                                                if (Part == Utils.GetValueOrDefault<string>(drRegASL, "Part_DisDir_" + y2.ToString()).Trim())
                                                {
                                                    DisDir = true;
                                                    break;
                                                }
                                            }
                                        }
                                        drRegASL.Close();
                                        drRegASL = null;
                                    }
                                }
                                // Empty slots add nothing, so SPart stays "" only when all five
                                // Part columns were empty.
                                SPart = SPart + Part;
                            }
                            // vFarm is still true only if no match stopped the loop. It then stays
                            // true only when the DatiASL row had no codes, so DatiReg is read only
                            // for drugs that DatiASL lacks or leaves unclassified.
                            if (vFarm)
                            {
                                vFarm = (SPart == "");
                            }
                        }
                        drClass.Close();
                        drClass = null;
                    }

                    // The region-level stage follows the same rules as the ASL-level stage. The
                    // only difference is that the ASL row is checked only when a region-ASL code
                    // exists.
                    if (vFarm)
                    {
                        Sql = "SELECT * FROM DatiReg WHERE CodProd = @CodMinsan AND CodReg = @CodReg";
                        string connectionString = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK);

                        List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                        parameters.Add(new OleDbParameter("@CodMinsan", CodMinsan));
                        parameters.Add(new OleDbParameter("@CodReg", CodRegione));

                        drClass = Utils.ExecuteReader(Sql, connectionString, parameters);
                        if (drClass.Read())
                        {
                            SPart2 = "";
                            for (int k = 1; k <= 5; k++)
                            {
                                if (DisDir)
                                {
                                    vFarm = false;
                                    break;
                                }

                                Part = Utils.GetValueOrDefault<string>(drClass, "Part_" + k.ToString());

                                if (Part != string.Empty)
                                {
                                    vDisDir = true;
                                    // Without a region-ASL code, vDisDir stays true and the region
                                    // row decides.
                                    if (CodRegASL != string.Empty)
                                    {
                                        Sql = "SELECT * FROM RegioniASL WHERE CodRegASL = @CodRegASL AND EleAtt = 'S'";
                                        string connectionString2 = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK);

                                        List<IDbDataParameter> parameters2 = new List<IDbDataParameter>();
                                        parameters2.Add(new OleDbParameter("@CodRegASL", CodRegASL));

                                        drRegASL = Utils.ExecuteReader(Sql, connectionString2, parameters2);
                                        if (drRegASL.Read())
                                        {
                                            sPartReg = "";
                                            for (int y2 = 1; y2 <= 10; y2++)
                                            {
                                                if (Part == Utils.GetValueOrDefault<string>(drRegASL, "Part_DisDir_" + y2.ToString()).Trim())
                                                {
                                                    DisDir = true;
                                                    vDisDir = false;
                                                    break;
                                                }
                                                else
                                                {
                                                    sPartReg = sPartReg + Utils.GetValueOrDefault<string>(drRegASL, "Part_DisDir_" + y2.ToString()).Trim();
                                                }
                                            }
                                            if (vDisDir)
                                            {
                                                vDisDir = (sPartReg == "");
                                            }
                                        }
                                        drRegASL.Close();
                                        drRegASL = null;
                                    }

                                    if (vDisDir)
                                    {
                                        Sql = "SELECT * FROM RegioniASL WHERE Left(CodRegASL,2) = @CodRegione " +
                                              "AND EleAtt = 'S' AND Len(Trim(CodRegASL))=2";
                                        string connectionString3 = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK);

                                        List<IDbDataParameter> parameters3 = new List<IDbDataParameter>();
                                        parameters3.Add(new OleDbParameter("@CodRegione", CodRegione));

                                        drRegASL = Utils.ExecuteReader(Sql, connectionString3, parameters3);
                                        if (drRegASL.Read())
                                        {
                                            for (int y2 = 1; y2 <= 10; y2++)
                                            {
                                                if (Part == Utils.GetValueOrDefault<string>(drRegASL, "Part_DisDir_" + y2.ToString()).Trim())
                                                {
                                                    DisDir = true;
                                                    break;
                                                }
                                            }
                                        }
                                        drRegASL.Close();
                                        drRegASL = null;
                                    }
                                }
                                SPart2 = SPart2 + Part;
                            }
                            if (vFarm)
                            {
                                vFarm = (SPart2 == "");
                            }
                        }
                        drClass.Close();
                        drClass = null;
                    }

                    // The Pronfarm stage checks the single classification code from the drug's own
                    // row, using the same ASL-then-region matching.
                    if (vFarm)
                    {
                        Sql = "SELECT Parti.tb_codpar FROM Pronfarm INNER JOIN Parti " +
                              "ON Pronfarm.id_parti = Parti.id_parti WHERE pf_codfar = @CodMinsan";
                        string connectionString = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK);

                        List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                        parameters.Add(new OleDbParameter("@CodMinsan", CodMinsan));

                        drClass = Utils.ExecuteReader(Sql, connectionString, parameters);
                        if (drClass.Read())
                        {
                            Part = Utils.GetValueOrDefault<string>(drClass, "tb_codpar");
                            if (Part != string.Empty)
                            {
                                vDisDir = true;
                                if (CodRegASL != string.Empty)
                                {
                                    Sql = "SELECT * FROM RegioniASL WHERE CodRegASL = @CodRegASL AND EleAtt = 'S'";
                                    string connectionString2 = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK);

                                    List<IDbDataParameter> parameters2 = new List<IDbDataParameter>();
                                    parameters2.Add(new OleDbParameter("@CodRegASL", CodRegASL));

                                    drRegASL = Utils.ExecuteReader(Sql, connectionString2, parameters2);
                                    if (drRegASL.Read())
                                    {
                                        sPartReg2 = "";
                                        for (int y2 = 1; y2 <= 10; y2++)
                                        {
                                            if (Part == Utils.GetValueOrDefault<string>(drRegASL, "Part_DisDir_" + y2.ToString()).Trim())
                                            {
                                                DisDir = true;
                                                vDisDir = false;
                                                break;
                                            }
                                            else
                                            {
                                                sPartReg2 = sPartReg2 + Utils.GetValueOrDefault<string>(drRegASL, "Part_DisDir_" + y2.ToString()).Trim();
                                            }
                                        }
                                        if (vDisDir)
                                        {
                                            vDisDir = (sPartReg2 == "");
                                        }
                                    }
                                    drRegASL.Close();
                                    drRegASL = null;
                                }

                                if (vDisDir)
                                {
                                    Sql = "SELECT * FROM RegioniASL WHERE Left(CodRegASL,2) = @CodRegione " +
                                          "AND EleAtt = 'S' AND Len(Trim(CodRegASL))=2";
                                    string connectionString2 = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK);

                                    List<IDbDataParameter> parameters2 = new List<IDbDataParameter>();
                                    parameters2.Add(new OleDbParameter("@CodRegione", CodRegione));

                                    drRegASL = Utils.ExecuteReader(Sql, connectionString2, parameters2);
                                    if (drRegASL.Read())
                                    {
                                        for (int y2 = 1; y2 <= 10; y2++)
                                        {
                                            if (Part == Utils.GetValueOrDefault<string>(drRegASL, "Part_DisDir_" + y2.ToString()).Trim())
                                            {
                                                DisDir = true;
                                                break;
                                            }
                                        }
                                    }
                                    drRegASL.Close();
                                    drRegASL = null;
                                }
                            }
                        }
                        drClass.Close();
                        drClass = null;

                        // PartAgg adds up to five more codes. They are scanned only when nothing
                        // has matched yet, and a match simply ends the loop.
                        if (!DisDir)
                        {
                            Sql = "SELECT * FROM PartAgg WHERE CodProd = @CodMinsan";
                            string connectionString2 = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK);

                            List<IDbDataParameter> parameters2 = new List<IDbDataParameter>();
                            parameters2.Add(new OleDbParameter("@CodMinsan", CodMinsan));

                            drClass = Utils.ExecuteReader(Sql, connectionString2, parameters2);
                            if (drClass.Read())
                            {
                                for (int k = 1; k <= 5; k++)
                                {
                                    if (DisDir)
                                    {
                                        break;
                                    }
                                    Part = Utils.GetValueOrDefault<string>(drClass, "Part_" + k.ToString());

                                    if (Part != string.Empty)
                                    {
                                        vDisDir = true;
                                        if (CodRegASL != string.Empty)
                                        {
                                            Sql = "SELECT * FROM RegioniASL WHERE CodRegASL = @CodRegASL AND EleAtt = 'S'";
                                            string connectionString3 = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK);

                                            List<IDbDataParameter> parameters3 = new List<IDbDataParameter>();
                                            parameters3.Add(new OleDbParameter("@CodRegASL", CodRegASL));

                                            drRegASL = Utils.ExecuteReader(Sql, connectionString3, parameters3);
                                            if (drRegASL.Read())
                                            {
                                                sPartASL = "";
                                                for (int y2 = 1; y2 <= 10; y2++)
                                                {
                                                    if (Part == Utils.GetValueOrDefault<string>(drRegASL, "Part_DisDir_" + y2.ToString()).Trim())
                                                    {
                                                        DisDir = true;
                                                        vDisDir = false;
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        sPartASL = sPartASL + Utils.GetValueOrDefault<string>(drRegASL, "Part_DisDir_" + y2.ToString()).Trim();
                                                    }
                                                }
                                                if (vDisDir)
                                                {
                                                    vDisDir = (sPartASL == "");
                                                }
                                            }
                                            drRegASL.Close();
                                            drRegASL = null;
                                        }

                                        if (vDisDir)
                                        {
                                            Sql = "SELECT * FROM RegioniASL WHERE Left(CodRegASL,2) = @CodRegione " +
                                                  "AND EleAtt = 'S' AND Len(Trim(CodRegASL))=2";
                                            string connectionString4 = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK);

                                            List<IDbDataParameter> parameters4 = new List<IDbDataParameter>();
                                            parameters4.Add(new OleDbParameter("@CodRegione", CodRegione));

                                            drRegASL = Utils.ExecuteReader(Sql, connectionString4, parameters4);
                                            if (drRegASL.Read())
                                            {
                                                for (int y2 = 1; y2 <= 10; y2++)
                                                {
                                                    if (Part == Utils.GetValueOrDefault<string>(drRegASL, "Part_DisDir_" + y2.ToString()).Trim())
                                                    {
                                                        DisDir = true;
                                                        break;
                                                    }
                                                }
                                            }
                                            drRegASL.Close();
                                            drRegASL = null;
                                        }
                                    }
                                }
                            }
                            drClass.Close();
                            drClass = null;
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
                if (drClass != null && !drClass.IsClosed)
                    drClass.Close();
                if (drRegASL != null && !drRegASL.IsClosed)
                    drRegASL.Close();
            }
            // The result is false when CodMinsan is empty, when no source produced a match, or
            // when an exception occurred before one.
            return DisDir;
        }

        /// <summary>
        /// Follows the same walk and precedence rules as IsFarmacoDistribDiretta, but each code is
        /// matched against the Part_DPC_1 to Part_DPC_10 columns of RegioniASL. GetPrescrizione
        /// calls it for each drug line only when no DPC override is passed in.
        /// </summary>
        internal static bool IsFarmacoDPC(string CodMinsan, string CodiceASL)
        {
            IDataReader drClass = null;
            IDataReader drRegASL = null;

            string Sql = "";
            string Part = "";
            string SPart = "";
            string SPart2 = "";
            string sPartASL = "";
            string sPartReg = "";
            string sPartReg2 = "";
            bool vFarm = false;
            bool vDPC = false;
            bool DPC = false;

            try
            {
                string CodRegione = DataAdapter.ConvertCodiceRegione(CodiceASL).ToString("00");
                string CodRegASL = DataAdapter.ConvertCodiceRegASL(CodiceASL);

                if (CodMinsan != string.Empty && CodRegione != string.Empty)
                {
                    vFarm = true;
                    if (CodRegASL != string.Empty)
                    {
                        Sql = "SELECT * FROM DatiASL WHERE CodProd = @CodMinsan AND CodRegASL = @CodRegASL";
                        string connectionString = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK);

                        List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                        parameters.Add(new OleDbParameter("@CodMinsan", CodMinsan));
                        parameters.Add(new OleDbParameter("@CodRegASL", CodRegASL));

                        drClass = Utils.ExecuteReader(Sql, connectionString, parameters);
                        if (drClass.Read())
                        {
                            SPart = "";
                            for (int k = 1; k <= 5; k++)
                            {
                                if (DPC)
                                {
                                    vFarm = false;
                                    break;
                                }

                                Part = Utils.GetValueOrDefault<string>(drClass, "Part_" + k.ToString());

                                if (Part != string.Empty)
                                {
                                    vDPC = true;
                                    Sql = "SELECT * FROM RegioniASL WHERE CodRegASL = @CodRegASL AND EleAtt = 'S'";
                                    string connectionString2 = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK);

                                    List<IDbDataParameter> parameters2 = new List<IDbDataParameter>();
                                    parameters2.Add(new OleDbParameter("@CodRegASL", CodRegASL));

                                    drRegASL = Utils.ExecuteReader(Sql, connectionString2, parameters2);
                                    if (drRegASL.Read())
                                    {
                                        sPartASL = "";
                                        for (int y2 = 1; y2 <= 10; y2++)
                                        {
                                            // The match is exact after trimming the stored value.
                                            // When the ASL row's DPC entries are all blank, the
                                            // code falls through to the region row.
                                            if (Part == Utils.GetValueOrDefault<string>(drRegASL, "Part_DPC_" + y2.ToString()).Trim())
                                            {
                                                DPC = true;
                                                vDPC = false;
                                                break;
                                            }
                                            else
                                            {
                                                sPartASL = sPartASL + Utils.GetValueOrDefault<string>(drRegASL, "Part_DPC_" + y2.ToString()).Trim();
                                            }
                                        }
                                        if (vDPC)
                                        {
                                            vDPC = (sPartASL == "");
                                        }
                                    }
                                    drRegASL.Close();
                                    drRegASL = null;

                                    if (vDPC)
                                    {
                                        Sql = "SELECT * FROM RegioniASL WHERE Left(CodRegASL,2) = @CodRegione " +
                                              "AND EleAtt = 'S' AND Len(Trim(CodRegASL))=2";
                                        string connectionString3 = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK);

                                        List<IDbDataParameter> parameters3 = new List<IDbDataParameter>();
                                        parameters3.Add(new OleDbParameter("@CodRegione", CodRegione));

                                        drRegASL = Utils.ExecuteReader(Sql, connectionString3, parameters3);
                                        if (drRegASL.Read())
                                        {
                                            for (int y2 = 1; y2 <= 10; y2++)
                                            {
                                                if (Part == Utils.GetValueOrDefault<string>(drRegASL, "Part_DPC_" + y2.ToString()).Trim())
                                                {
                                                    DPC = true;
                                                    break;
                                                }
                                            }
                                        }
                                        drRegASL.Close();
                                        drRegASL = null;
                                    }
                                }
                                SPart = SPart + Part;
                            }
                            if (vFarm)
                            {
                                vFarm = (SPart == "");
                            }
                        }
                        drClass.Close();
                        drClass = null;
                    }

                    if (vFarm)
                    {
                        Sql = "SELECT * FROM DatiReg WHERE CodProd = @CodMinsan AND CodReg = @CodReg";
                        string connectionString = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK);

                        List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                        parameters.Add(new OleDbParameter("@CodMinsan", CodMinsan));
                        parameters.Add(new OleDbParameter("@CodReg", CodRegione));

                        drClass = Utils.ExecuteReader(Sql, connectionString, parameters);
                        if (drClass.Read())
                        {
                            SPart2 = "";
                            for (int k = 1; k <= 5; k++)
                            {
                                if (DPC)
                                {
                                    vFarm = false;
                                    break;
                                }

                                Part = Utils.GetValueOrDefault<string>(drClass, "Part_" + k.ToString());

                                if (Part != string.Empty)
                                {
                                    vDPC = true;
                                    if (CodRegASL != string.Empty)
                                    {
                                        Sql = "SELECT * FROM RegioniASL WHERE CodRegASL = @CodRegASL AND EleAtt = 'S'";
                                        string connectionString2 = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK);

                                        List<IDbDataParameter> parameters2 = new List<IDbDataParameter>();
                                        parameters2.Add(new OleDbParameter("@CodRegASL", CodRegASL));

                                        drRegASL = Utils.ExecuteReader(Sql, connectionString2, parameters2);
                                        if (drRegASL.Read())
                                        {
                                            sPartReg = "";
                                            for (int y2 = 1; y2 <= 10; y2++)
                                            {
                                                if (Part == Utils.GetValueOrDefault<string>(drRegASL, "Part_DPC_" + y2.ToString()).Trim())
                                                {
                                                    DPC = true;
                                                    vDPC = false;
                                                    break;
                                                }
                                                else
                                                {
                                                    sPartReg = sPartReg + Utils.GetValueOrDefault<string>(drRegASL, "Part_DPC_" + y2.ToString()).Trim();
                                                }
                                            }
                                            if (vDPC)
                                            {
                                                vDPC = (sPartReg == "");
                                            }
                                        }
                                        drRegASL.Close();
                                        drRegASL = null;
                                    }

                                    if (vDPC)
                                    {
                                        Sql = "SELECT * FROM RegioniASL WHERE Left(CodRegASL,2) = @CodRegione " +
                                              "AND EleAtt = 'S' AND Len(Trim(CodRegASL))=2";
                                        string connectionString3 = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK);

                                        List<IDbDataParameter> parameters3 = new List<IDbDataParameter>();
                                        parameters3.Add(new OleDbParameter("@CodRegione", CodRegione));

                                        drRegASL = Utils.ExecuteReader(Sql, connectionString3, parameters3);
                                        if (drRegASL.Read())
                                        {
                                            for (int y2 = 1; y2 <= 10; y2++)
                                            {
                                                if (Part == Utils.GetValueOrDefault<string>(drRegASL, "Part_DPC_" + y2.ToString()).Trim())
                                                {
                                                    DPC = true;
                                                    break;
                                                }
                                            }
                                        }
                                        drRegASL.Close();
                                        drRegASL = null;
                                    }
                                }
                                SPart2 = SPart2 + Part;
                            }
                            if (vFarm)
                            {
                                vFarm = (SPart2 == "");
                            }
                        }
                        drClass.Close();
                        drClass = null;
                    }

                    if (vFarm)
                    {
                        Sql = "SELECT Parti.tb_codpar FROM Pronfarm INNER JOIN Parti " +
                              "ON Pronfarm.id_parti = Parti.id_parti WHERE pf_codfar = @CodMinsan";
                        string connectionString = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK);

                        List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                        parameters.Add(new OleDbParameter("@CodMinsan", CodMinsan));

                        drClass = Utils.ExecuteReader(Sql, connectionString, parameters);
                        if (drClass.Read())
                        {
                            Part = Utils.GetValueOrDefault<string>(drClass, "tb_codpar");
                            if (Part != string.Empty)
                            {
                                vDPC = true;
                                if (CodRegASL != string.Empty)
                                {
                                    Sql = "SELECT * FROM RegioniASL WHERE CodRegASL = @CodRegASL AND EleAtt = 'S'";
                                    string connectionString2 = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK);

                                    List<IDbDataParameter> parameters2 = new List<IDbDataParameter>();
                                    parameters2.Add(new OleDbParameter("@CodRegASL", CodRegASL));

                                    drRegASL = Utils.ExecuteReader(Sql, connectionString2, parameters2);
                                    if (drRegASL.Read())
                                    {
                                        sPartReg2 = "";
                                        for (int y2 = 1; y2 <= 10; y2++)
                                        {
                                            if (Part == Utils.GetValueOrDefault<string>(drRegASL, "Part_DPC_" + y2.ToString()).Trim())
                                            {
                                                DPC = true;
                                                vDPC = false;
                                                break;
                                            }
                                            else
                                            {
                                                sPartReg2 = sPartReg2 + Utils.GetValueOrDefault<string>(drRegASL, "Part_DPC_" + y2.ToString()).Trim();
                                            }
                                        }
                                        if (vDPC)
                                        {
                                            vDPC = (sPartReg2 == "");
                                        }
                                    }
                                    drRegASL.Close();
                                    drRegASL = null;
                                }

                                if (vDPC)
                                {
                                    Sql = "SELECT * FROM RegioniASL WHERE Left(CodRegASL,2) = @CodRegione " +
                                          "AND EleAtt = 'S' AND Len(Trim(CodRegASL))=2";
                                    string connectionString2 = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK);

                                    List<IDbDataParameter> parameters2 = new List<IDbDataParameter>();
                                    parameters2.Add(new OleDbParameter("@CodRegione", CodRegione));

                                    drRegASL = Utils.ExecuteReader(Sql, connectionString2, parameters2);
                                    if (drRegASL.Read())
                                    {
                                        for (int y2 = 1; y2 <= 10; y2++)
                                        {
                                            if (Part == Utils.GetValueOrDefault<string>(drRegASL, "Part_DPC_" + y2.ToString()).Trim())
                                            {
                                                DPC = true;
                                                break;
                                            }
                                        }
                                    }
                                    drRegASL.Close();
                                    drRegASL = null;
                                }
                            }
                        }
                        drClass.Close();
                        drClass = null;

                        // PartAgg is consulted only when no earlier stage matched.
                        if (!DPC)
                        {
                            Sql = "SELECT * FROM PartAgg WHERE CodProd = @CodMinsan";
                            string connectionString2 = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK);

                            List<IDbDataParameter> parameters2 = new List<IDbDataParameter>();
                            parameters2.Add(new OleDbParameter("@CodMinsan", CodMinsan));

                            drClass = Utils.ExecuteReader(Sql, connectionString2, parameters2);
                            if (drClass.Read())
                            {
                                for (int k = 1; k <= 5; k++)
                                {
                                    if (DPC)
                                    {
                                        break;
                                    }

                                    Part = Utils.GetValueOrDefault<string>(drClass, "Part_" + k.ToString());

                                    if (Part != string.Empty)
                                    {
                                        vDPC = true;
                                        if (CodRegASL != string.Empty)
                                        {
                                            Sql = "SELECT * FROM RegioniASL WHERE CodRegASL = @CodRegASL AND EleAtt = 'S'";
                                            string connectionString3 = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK);

                                            List<IDbDataParameter> parameters3 = new List<IDbDataParameter>();
                                            parameters3.Add(new OleDbParameter("@CodRegASL", CodRegASL));

                                            drRegASL = Utils.ExecuteReader(Sql, connectionString3, parameters3);
                                            if (drRegASL.Read())
                                            {
                                                sPartASL = "";
                                                for (int y2 = 1; y2 <= 10; y2++)
                                                {
                                                    if (Part == Utils.GetValueOrDefault<string>(drRegASL, "Part_DPC_" + y2.ToString()).Trim())
                                                    {
                                                        DPC = true;
                                                        vDPC = false;
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        sPartASL = sPartASL + Utils.GetValueOrDefault<string>(drRegASL, "Part_DPC_" + y2.ToString()).Trim();
                                                    }
                                                }
                                                if (vDPC)
                                                {
                                                    vDPC = (sPartASL == "");
                                                }
                                            }
                                            drRegASL.Close();
                                            drRegASL = null;
                                        }

                                        if (vDPC)
                                        {
                                            Sql = "SELECT * FROM RegioniASL WHERE Left(CodRegASL,2) = @CodRegione " +
                                                  "AND EleAtt = 'S' AND Len(Trim(CodRegASL))=2";
                                            string connectionString4 = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK);

                                            List<IDbDataParameter> parameters4 = new List<IDbDataParameter>();
                                            parameters4.Add(new OleDbParameter("@CodRegione", CodRegione));

                                            drRegASL = Utils.ExecuteReader(Sql, connectionString4, parameters4);
                                            if (drRegASL.Read())
                                            {
                                                for (int y2 = 1; y2 <= 10; y2++)
                                                {
                                                    if (Part == Utils.GetValueOrDefault<string>(drRegASL, "Part_DPC_" + y2.ToString()).Trim())
                                                    {
                                                        DPC = true;
                                                        break;
                                                    }
                                                }
                                            }
                                            drRegASL.Close();
                                            drRegASL = null;
                                        }
                                    }
                                }
                            }
                            drClass.Close();
                            drClass = null;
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
                if (drClass != null && !drClass.IsClosed)
                    drClass.Close();

                if (drRegASL != null && !drRegASL.IsClosed)
                    drRegASL.Close();
            }
            // The result is false for empty input, for no match, or after a logged exception that
            // occurred before a match.
            return DPC;
        }

        /// <summary>
        /// Returns tb_abbstu from the tipostup row linked to the drug's Pronfarm row, taking the
        /// first row only. The result is "" for an empty CodMinsan, for no linked row, or after a
        /// logged error.
        /// </summary>
        internal static string GetInfoStupefacente00(string CodMinsan)
        {
            IDataReader drStu = null;
            string Sql = "";
            string vStup = "";
            try
            {
                if (CodMinsan != string.Empty)
                {
                    Sql = "SELECT tipostup.tb_codstu, tipostup.tb_desstu, tipostup.tb_abbstu FROM pronfarm " +
                          "INNER JOIN tipostup ON pronfarm.id_tipostup = tipostup.id_tipostup WHERE pf_codfar = @CodMinsan";
                    string connectionString = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK);

                    List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                    parameters.Add(new OleDbParameter("@CodMinsan", CodMinsan));

                    drStu = Utils.ExecuteReader(Sql, connectionString, parameters);
                    if (drStu.Read())
                    {
                        vStup = Utils.GetValueOrDefault<string>(drStu, "tb_abbstu");
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
            }
            finally
            {
                if (drStu != null && !drStu.IsClosed)
                    drStu.Close();
            }
            return vStup;
        }

        /// <summary>
        /// Collects a patient's exemptions from CRONPAT. A single row can yield several exemptions,
        /// because ConvertEsenzionePaziente returns a list, and all of them are appended in row
        /// order. No rows give an empty collection, while a logged error gives null.
        /// </summary>
        internal static EsenzioniCollection GetEsenzioniPaziente(int codPaziente)
        {
            IDataReader drRead = null;
            try
            {
                IList<IDbDataParameter> parameters = new List<IDbDataParameter>();

                string sql = "SELECT CRONPAT.* " +
                             "FROM CRONPAT WHERE CRONPAT.cod_paz=@Id_Paziente;";

                parameters.Add(new OleDbParameter("@Id_Paziente", codPaziente));

                drRead = Utils.ExecuteReader(sql, Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE), parameters);
                
                EsenzioniCollection esenzioni = new EsenzioniCollection();
                // Every CRONPAT row for the patient is read, not only the first.
                while (drRead.Read())
                {
                    System.Collections.Generic.List<valvivex.Integra.Model.CustomTypes.Esenzione> esenzioneList = DataAdapter.ConvertEsenzionePaziente(drRead);
                    esenzioni.AddRange(esenzioneList);
                }
                return esenzioni;
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
            }
            finally
            {
                if (drRead != null && !drRead.IsClosed)
                    drRead.Close();
            }
            return null;
        }

        /// <summary>
        /// Loads one exemption from EVENTI_ESENZIONI, adding the ICD id of its linked diagnosis
        /// through a LEFT JOIN so that an exemption without a diagnosis still loads. tipo and
        /// CodEseStampa are passed on to DataAdapter.ConvertEsenzione. An unknown id returns the
        /// placeholder Esenzione("", "") rather than null, and null comes only after a logged
        /// error.
        /// </summary>
        internal static valvivex.Integra.Model.CustomTypes.Esenzione GetEsenzione(int EsenzioneId, CodificheCC.TipoPrescrizioneEnum tipo = CodificheCC.TipoPrescrizioneEnum.Sconosciuta,
                                                                             string CodEseStampa="")
        {
            IDataReader drRead = null;
            valvivex.Integra.Model.CustomTypes.Esenzione esenzione = new valvivex.Integra.Model.CustomTypes.Esenzione("", "");
            try
            {
                string sql = "SELECT EVENTI_ESENZIONI.*, EVENTI_DIAGNOSI.Id_ICD " +
                             "FROM (EVENTI_PRINCIPALE INNER JOIN EVENTI_ESENZIONI ON EVENTI_PRINCIPALE.Id_Eventi = EVENTI_ESENZIONI.Id_Evento) " +
                             "LEFT JOIN EVENTI_DIAGNOSI ON EVENTI_ESENZIONI.Id_Patologia = EVENTI_DIAGNOSI.Id_Diagnosi " +
                             "WHERE EVENTI_ESENZIONI.Id_Esenzione=@Id_Esenzione;";

                string connectionString = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE);

                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(new OleDbParameter("@Id_Esenzione", EsenzioneId));

                drRead = Utils.ExecuteReader(sql, connectionString, parameters);
                if (drRead.Read())
                {
                    esenzione = DataAdapter.ConvertEsenzione(drRead, tipo, CodEseStampa);
                }
                return esenzione;
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
            }
            finally
            {
                if (drRead != null && !drRead.IsClosed)
                    drRead.Close();
            }
            return null;
        }

        /// <summary>
        /// Builds one prescription document. The optional biffaR and biffaN flags override the
        /// exemption tick-boxes, and DPC overrides the per-drug DPC lookup. CodEseStampa is passed
        /// to the exemption decoder. AltreInfoRicettaStampa carries extra "$"-separated records of
        /// "|"-separated fields. A missing prescription gives null; on error, a prescription with
        /// only SSN = false is returned.
        /// </summary>
        internal static Prescrizione GetPrescrizione(int OwnerId, int UserId, int PatientId, int PrescriptionId, bool? biffaR=null, bool? biffaN=null, bool? DPC=null,
                                                     string CodEseStampa="", string AltreInfoRicettaStampa="")
        {
            // drReadError holds the EVENTI_RICETTA header row for the whole method. The item loops
            // read diagnosis, priority and TestoCasellaAltro from it. drRead holds the item rows.
            IDataReader drRead = null;
            IDataReader drReadError = null;
            string sql;
            Prescrizione prescrizione = new Prescrizione();

            System.Data.OleDb.OleDbConnection dbconn = null;
            // SSN is set before the try block, so the object returned after an error carries SSN
            // false.
            prescrizione.SSN = false;
            try
            {
                dbconn = new System.Data.OleDb.OleDbConnection(Utils.GetConnectionString(Utils.TipoDbVenere.Data5));
                dbconn.Open();

                // A null requester makes the Collaboratore check throw, and a null owner makes the
                // CodiceASL read throw. In both cases the catch returns the bare prescription.
                Medico ownerInfo = GetMedico(OwnerId);
                Medico requesterInfo = GetMedico(UserId);
                Paziente patientInfo = GetPaziente(PatientId);

                // Custodian, author and signer are all built from the requester. The owner only
                // supplies the CodiceASL used for regional decoding and for the drug classifiers.
                Partecipante medicoPart = new Partecipante(RuoloPartecipazione.CUSTODE, requesterInfo);
                Partecipante richiedentePart = new Partecipante(RuoloPartecipazione.AUTORE, requesterInfo);
                Partecipante collaboratorePart = new Partecipante(RuoloPartecipazione.FIRMATARIO, requesterInfo);
                Partecipante patientPart = new Partecipante(RuoloPartecipazione.SOGGETTO, patientInfo);

                // For a collaborator only the patient and the signer are added. Otherwise the
                // order is custodian, author, patient, signer.
                if (!requesterInfo.Collaboratore)
                {
                    prescrizione.Partecipanti.Add(medicoPart);
                    prescrizione.Partecipanti.Add(richiedentePart);
                }
                prescrizione.Partecipanti.Add(patientPart);
                prescrizione.Partecipanti.Add(collaboratorePart);

                // asl holds the number that ConvertCodiceRegione derives from the owner's
                // CodiceASL. It is later passed to DecodificaTipoRicetta and DecodificaBranca.
                int asl = DataAdapter.ConvertCodiceRegione(ownerInfo.CodiceASL);

                sql = "SELECT EVENTI_RICETTA.*, EVENTI_DIAGNOSI.Id_ICD, EVENTI_DIAGNOSI.DescrizioneICD, EVENTI_PRINCIPALE.IUP " +
                      "FROM (EVENTI_PRINCIPALE INNER JOIN EVENTI_RICETTA ON EVENTI_PRINCIPALE.Id_Eventi = EVENTI_RICETTA.Id_Evento) " +
                      "LEFT JOIN EVENTI_DIAGNOSI ON EVENTI_PRINCIPALE.Id_Diagnosi = EVENTI_DIAGNOSI.Id_Diagnosi WHERE Id_Ricetta = @Id_Ricetta";

                string connectionString = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE);

                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(new OleDbParameter("@Id_Ricetta", PrescriptionId));

                drReadError = Utils.ExecuteReader(sql, connectionString, parameters);
                // No header row means the id is unknown, and the method returns null after the if
                // block.
                if (drReadError.Read())
                {
                    string IUP = Utils.GetValueOrDefault<string>(drReadError, "IUP");
                    bool Registered = Utils.GetValueOrDefault<bool>(drReadError, "TSCLIENT_REGISTRATA");

                    // IUP and TSCLIENT_REGISTRATA decide which code is issued.
                    // GetCodiceInternoApplicativo may write a GUID to this row and wait up to five
                    // seconds for it to read back.
                    string CodInterno = GetCodiceInternoApplicativo(PrescriptionId, IUP, Registered);
                    prescrizione.AddID(CodInterno, CodeSystemName.CODICEINTERNOAPPLICATIVOCC);

                    // Records are split on '$' and fields on '|'. Example:
                    // "CRITERIO_EROGAB|X|Text" gives a code slot "X" and a description slot
                    // "Text". An empty string yields one empty record, which matches no case. A
                    // CRITERIO_EROGAB record needs three fields; with fewer, the indexing throws
                    // and the partly built prescription is returned.
                    string[] altreInfo1 = AltreInfoRicettaStampa.Split(new char[] { '$' });
                    foreach (string altreInfo2 in altreInfo1)
                    {
                        string[] altreInfo = altreInfo2.Split(new char[] { '|' });
                        switch (altreInfo[0])
                        {
                            case "CRITERIO_EROGAB":
                                string CriterioErogab = altreInfo[1];
                                string CriterioErogabDesc = altreInfo[2];
                                prescrizione.Slots.Add(new Slot("CODICE_CRITERIO_EROGABILITA", (!String.IsNullOrEmpty(CriterioErogab)) ? CriterioErogab : String.Empty));
                                prescrizione.Slots.Add(new Slot("DESCRIZIONE_CRITERIO_EROGABILITA", (String.IsNullOrEmpty(CriterioErogabDesc)) ? String.Empty : CriterioErogabDesc ));
                                break;
                        }
                    }

                    // Identity data is hidden when either the patient-level setting or the row's
                    // OscuramentoDati flag is set.
                    prescrizione.OscuraDatiAnagraficiSoggetto = CodificheCC.GetOscuramentoPaziente(PatientId) || Utils.GetValueOrDefault<bool>(drReadError, "OscuramentoDati");
                    string MotivoOscura = Utils.GetValueOrDefault<string>(drReadError, "MotivoOscuramento");
                    int MotivoOscura2 = 0;
                    // Non-numeric reason text leaves MotivoOscura2 at 0, which is still decoded.
                    // The two slots are added only when the text is non-empty.
                    Int32.TryParse(MotivoOscura, out MotivoOscura2);
                    string MotivoOscuraD = CodificheCC.DecodificaMotivoOscurameno(MotivoOscura2);
                    if (!string.IsNullOrEmpty(MotivoOscura))
                    {
                        prescrizione.Slots.Add(new Slot("CODICE_MOTIVO_OSCURAMENTO", MotivoOscura));
                        prescrizione.Slots.Add(new Slot("DESCRIZIONE_MOTIVO_OSCURAMENTO", MotivoOscuraD));
                    }
                    prescrizione.TipoAssistitoRicetta = CodificheCC.DecodificaTipoRicetta(Utils.GetValueOrDefault<string>(drReadError, "TipoRicetta"), asl);
                    // IDrow carries the prescription row id, and IUD carries the IUP read above,
                    // or an empty string.
                    prescrizione.Slots.Add(new Slot("IDrow", PrescriptionId.ToString()));
                    prescrizione.Slots.Add(new Slot("IUD", (string.IsNullOrEmpty(IUP)) ? string.Empty : IUP));
                    prescrizione.Suggerita = CodificheCC.DecodificaRicettaSuggerita(Utils.GetValueOrDefault<byte>(drReadError, "Id_FlagTipoPrescrizione"));
                    prescrizione.DataCreazione = Utils.GetValueOrDefault<DateTime>(drReadError, "Data");
                    prescrizione.LivelloRiservatezza = LivelloRiservatezzaDocumento.NORMALE;
                    prescrizione.Stato = StatoDocumento.COMPLETATO;
                    prescrizione.CampoRegionale = Utils.GetValueOrDefault<string>(drReadError, "CODICE_REGIONALE");
                    string Annotazioni = String.IsNullOrEmpty(Utils.GetValueOrDefault<string>(drReadError, "NoteRicetta"))
                                        ? "" : Utils.GetValueOrDefault<string>(drReadError, "NoteRicetta");
                    prescrizione.Slots.Add(new Slot("Annotazioni", (String.IsNullOrEmpty(Annotazioni)) ? string.Empty : Annotazioni));

                    int TipoEvento = Utils.GetValueOrDefault<int>(drReadError, "Id_TipoEvento");

                    // Id_TipoEvento selects the item source: drug lines, specialist services, or
                    // an admission request. Every branch returns, so the switch ends the method.
                    switch (TipoEvento)
                    {
                        case (int)Utils.TipoRicetta.Farmaceutica:
                        case (int)Utils.TipoRicetta.PrestazioneFarmaceutica:

                            prescrizione.Esenzione = GetEsenzione(Utils.GetValueOrDefault<int>(drReadError, "Id_Esenzione"), CodificheCC.TipoPrescrizioneEnum.Farmaceutica, CodEseStampa);
                            if (biffaN != null) prescrizione.BiffaturaNonEsente = ((bool)biffaN);
                            if (biffaR != null) prescrizione.BiffaturaReddito = ((bool)biffaR);
                            // The LEFT JOINs keep drug lines that have no note row or no diagnosis
                            // row.
                            sql = "SELECT EVENTI_FARMACI.*, EVENTI_FARMACI_NOTE.id_opzionegenerico, EVENTI_FARMACI_NOTE.NoteSulFarmaco, " +
                                  "EVENTI_FARMACI_NOTE.motivonongenerico, EVENTI_FARMACI_NOTE.codmotivonongenerico, " +
                                  "EVENTI_DIAGNOSI.Id_ICD, EVENTI_DIAGNOSI.DescrizioneICD " +
                                  "FROM (EVENTI_FARMACI LEFT JOIN EVENTI_FARMACI_NOTE ON EVENTI_FARMACI.Id_Farmaci = EVENTI_FARMACI_NOTE.id_farmaci_note) "+
                                  "LEFT JOIN EVENTI_DIAGNOSI ON EVENTI_FARMACI.Id_Diagnosi = EVENTI_DIAGNOSI.Id_Diagnosi " +
                                  "WHERE Id_Ricetta = @Id_Ricetta";

                            connectionString = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE);

                            List<IDbDataParameter> parameters1 = new List<IDbDataParameter>();
                            parameters1.Add(new OleDbParameter("@Id_Ricetta", PrescriptionId));

                            drRead = Utils.ExecuteReader(sql, connectionString, parameters1);
                            while (drRead.Read())
                            {
                                ItemPrescrizioneFarmaceutica item = new ItemPrescrizioneFarmaceutica();
                                // The drug is decoded from the numeric MinSan column, while the
                                // classifiers and the equivalence group use the text column
                                // CodMinSan.
                                item.Farmaco = Codifiche.DecodificaFarmaco(Utils.GetValueOrDefault<int>(drRead, "MinSan"));
                                item.Confezioni = Utils.GetValueOrDefault<int>(drRead, "Pezzi");
                                item.NotaAIFA = Utils.GetValueOrDefault<string>(drRead, "CodiceNota");
                                item.Posologia = Utils.GetValueOrDefault<string>(drRead, "Posologia");
                                // A non-zero ICD id gives a coded problem. Otherwise only the
                                // free-text description is stored as Diagnosi.
                                if (Utils.GetValueOrDefault<int>(drRead, "Id_ICD") != 0)
                                {
                                    item.Problema = CodificheCC.DecodificaProblema(Utils.GetValueOrDefault<int>(drRead, "Id_ICD"));
                                }
                                else
                                {
                                    item.Diagnosi = Utils.GetValueOrDefault<string>(drRead, "DescrizioneICD");
                                }
                                // Every drug line runs the direct-distribution and PT walks, and
                                // the DPC walk unless it is overridden, against the owner's ASL.
                                // Each walk issues several queries.
                                item.DistribuzioneDiretta = IsFarmacoDistribDiretta(Utils.GetValueOrDefault<string>(drRead, "CodMinSan"), ownerInfo.CodiceASL);
                                item.PianoTerapeutico = IsFarmacoPT(Utils.GetValueOrDefault<string>(drRead, "CodMinSan"), ownerInfo.CodiceASL);
                                if (DPC != null)
                                {
                                    item.DPC = ((bool)DPC);
                                }
                                else
                                {
                                    item.DPC = IsFarmacoDPC(Utils.GetValueOrDefault<string>(drRead, "CodMinSan"), ownerInfo.CodiceASL);
                                }
                                item.GruppoEquivalenza = CodificheCC.DecodificaGruppoEquivalenza(Utils.GetValueOrDefault<string>(drRead, "CodMinSan"));
                                item.NonSostituibile = CodificheCC.DecodificaFarmacoSostituibilita(Utils.GetValueOrDefault<int>(drRead, "id_opzionegenerico"));
                                item.MotivoNonSostituibile = Utils.GetValueOrDefault<string>(drRead, "motivonongenerico");
                                // A zero code leaves CodiceMotivoNonSostituibile unset.
                                if (Utils.GetValueOrDefault<int>(drRead, "codmotivonongenerico") != 0)
                                    item.CodiceMotivoNonSostituibile = Utils.GetValueOrDefault<int>(drRead, "codmotivonongenerico").ToString();

                                string NoteFarmaco = String.IsNullOrEmpty(Utils.GetValueOrDefault<string>(drRead, "NoteSulFarmaco"))
                                                    ? "" : Utils.GetValueOrDefault<string>(drRead, "NoteSulFarmaco");
                                // Only the text after the first '|' is kept, so "A|twice a day"
                                // becomes "twice a day". A note without '|' becomes empty.
                                if (!string.IsNullOrEmpty(NoteFarmaco) && NoteFarmaco.Contains('|'))
                                    NoteFarmaco = NoteFarmaco.Substring(NoteFarmaco.IndexOf('|') + 1);
                                else
                                    NoteFarmaco = "";
                                item.Note = NoteFarmaco;
                                // SSN and CampoAltro are set inside the loop, so a prescription
                                // with no drug rows keeps SSN false and CampoAltro unset.
                                prescrizione.SSN = CodificheCC.DecodificaPrescrizioneSSN(TipoEvento);
                                prescrizione.CampoAltro = Utils.GetValueOrDefault<string>(drReadError, "TestoCasellaAltro");
                                prescrizione.ListaItemPrescrizione.Add(item);
                            }
                            return prescrizione;

                        case (int)Utils.TipoRicetta.PrestazioneSpecialisticaZ1:
                        case (int)Utils.TipoRicetta.PrestazioneSpecialisticaZ2:
                        case (int)Utils.TipoRicetta.PrestazioneSpecialisticaZ3:
                        case (int)Utils.TipoRicetta.PrestazioneSpecialistica:
                        case (int)Utils.TipoRicetta.PrestazioniOds1:
                        case (int)Utils.TipoRicetta.PrestazioniOds2:
                        case (int)Utils.TipoRicetta.PrestazioniOds3:
                        case (int)Utils.TipoRicetta.PrestazioneSpecialistica1:
                        case (int)Utils.TipoRicetta.PrestazioneSpecialistica2:
                        case (int)Utils.TipoRicetta.PrestazioneSpecialistica3:

                            prescrizione.Esenzione = GetEsenzione(Utils.GetValueOrDefault<int>(drReadError, "Id_Esenzione"), CodificheCC.TipoPrescrizioneEnum.Specialistica, CodEseStampa);
                            if (biffaN != null) prescrizione.BiffaturaNonEsente = ((bool)biffaN);
                            if (biffaR != null) prescrizione.BiffaturaReddito = ((bool)biffaR);
                            // EVENTI_PRESCRIZIONI holds one row per requested service of this
                            // prescription.
                            sql = "SELECT * FROM EVENTI_PRESCRIZIONI WHERE ID_Ricetta = @ID_Ricetta";
                            connectionString = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE);

                            List<IDbDataParameter> parameters2 = new List<IDbDataParameter>();
                            parameters2.Add(new OleDbParameter("@ID_Ricetta", PrescriptionId));

                            drRead = Utils.ExecuteReader(sql, connectionString, parameters2);
                            while (drRead.Read())
                            {
                                ItemPrescrizioneSpecialistica item = new ItemPrescrizioneSpecialistica();
                                // The document type is set for each row. With no rows, Tipo keeps
                                // the value the Prescrizione object starts with.
                                prescrizione.Tipo = TipoDocumento.PRESCRIZIONESPECIALISTICA;
                                // The internal service id always comes first. The national,
                                // regional-catalogue and package codes follow only when Cod_SSN is
                                // filled.
                                item.Prestazione.AddID(Utils.GetValueOrDefault<int>(drRead, "ID_TblPrestazione").ToString(), CodeSystemName.CODICEINTERNOAPPLICATIVOCC,
                                                                                    Utils.GetValueOrDefault<string>(drRead, "Descrizione"));

                                if (Utils.GetValueOrDefault<string>(drRead, "Cod_SSN") != string.Empty)
                                {
                                    // Catalogue services keep their Cod_SSN exactly as stored.
                                    // Other services go through NormalizedCodicePrestazione before
                                    // being added as the national code.
                                    if (CodificheCC.IsPrestazioneCatalogoRegionale(Utils.GetValueOrDefault<int>(drRead, "ID_TblPrestazione")))
                                    {
                                        item.Prestazione.AddID(Utils.GetValueOrDefault<string>(drRead, "Cod_SSN"), CodeSystemName.NOMENCLATORENAZIONALEPRESTAZIONI,
                                                                                    Utils.GetValueOrDefault<string>(drRead, "Descrizione"));
                                    }
                                    else
                                    {
                                        item.Prestazione.AddID(CodificheCC.NormalizedCodicePrestazione(Utils.GetValueOrDefault<string>(drRead, "Cod_SSN")), CodeSystemName.NOMENCLATORENAZIONALEPRESTAZIONI,
                                                                                    Utils.GetValueOrDefault<string>(drRead, "Descrizione"));
                                    }
                                    item.Prestazione.AddID(CodificheCC.GetCodicePrestazioneCatalogo(Utils.GetValueOrDefault<int>(drRead, "ID_TblPrestazione")), CodeSystemName.CATALOGOREGIONALEPRESTAZIONI,
                                                                                    Utils.GetValueOrDefault<string>(drRead, "Descrizione"));
                                    item.Prestazione.AddID(Utils.GetValueOrDefault<string>(drRead, "CodPacchetto"), CodeSystemName.PACCHETTOPRESTAZIONI,
                                                                                    CodificheCC.GetDescrizionePrestazioneCatalogo(Utils.GetValueOrDefault<string>(drRead, "CodPacchetto")));
                                }
                                // The service's branch, from the region's catalogue when it has one:
                                // the SIST check looks for it there.
                                ID branca = CodificheCC.DecodificaBranca(Utils.GetValueOrDefault<int>(drRead, "ID_TblPrestazione"), asl);
                                item.Prestazione.Branche.Add(new Branca(branca.Code, branca.CodeSystemName, branca.DisplayName));

                                prescrizione.SSN = CodificheCC.DecodificaPrescrizioneSSN(TipoEvento);
                                            
                                // Diagnosis and priority come from the header row, so every
                                // service in the prescription shares them.
                                if (Utils.GetValueOrDefault<int>(drReadError, "Id_ICD") != 0)
                                {
                                    item.Problema = CodificheCC.DecodificaProblema(Utils.GetValueOrDefault<int>(drReadError, "Id_ICD"));
                                }
                                else
                                {
                                    item.Diagnosi = Utils.GetValueOrDefault<string>(drReadError, "DescrizioneICD");
                                }
                                // Ripetizioni is the count of the service requested on this line.
                                item.NumeroPrestazioni = Utils.GetValueOrDefault<int>(drRead, "Ripetizioni");
                                item.Differibilita = CodificheCC.DecodificaDifferibilita(Utils.GetValueOrDefault<string>(drReadError, "sPriorita"));
                                item.TipoAccesso = Utils.GetValueOrDefault<string>(drRead, "TipoAccesso");
                                prescrizione.CampoAltro = Utils.GetValueOrDefault<string>(drReadError, "TestoCasellaAltro");
                                item.Note = Utils.GetValueOrDefault<string>(drRead, "Nota");
                                // The appropriateness record is keyed on this row's
                                // Id_Prescrizioni. A null result leaves the item's own default.
                                Appropriatezza apprMod = GetAppropriatezza(Utils.GetValueOrDefault<int>(drRead, "Id_Prescrizioni"));
                                if (apprMod != null) item.Appropriatezza = apprMod;
                                prescrizione.ListaItemPrescrizione.Add(item);
                            }
                            return prescrizione;

                        case (int)Utils.TipoRicetta.RicoveroNuova:
                            // Only the Proattivo flag value builds an admission item. The query
                            // joins EVENTI_LIBERA as well, and only its first row is used.
                            if (Utils.GetValueOrDefault<byte>(drReadError, "Id_FlagTipoPrescrizione") == (int)Utils.TipoComWeb.Proattivo)
                            {

                                prescrizione.Esenzione = GetEsenzione(Utils.GetValueOrDefault<int>(drReadError, "Id_Esenzione"), CodificheCC.TipoPrescrizioneEnum.Sconosciuta, CodEseStampa);
                                if (biffaN != null) prescrizione.BiffaturaNonEsente = ((bool)biffaN);
                                if (biffaR != null) prescrizione.BiffaturaReddito = ((bool)biffaR);
                                prescrizione.Tipo = TipoDocumento.PRESCRIZIONERICOVERO;
                                sql = "SELECT EVENTI_PRINCIPALE.*, EVENTI_RICETTA.*, EVENTI_DIAGNOSI.Id_ICD, EVENTI_DIAGNOSI.DescrizioneICD " +
                                      "FROM ((EVENTI_PRINCIPALE INNER JOIN EVENTI_RICETTA ON EVENTI_PRINCIPALE.Id_Eventi = EVENTI_RICETTA.Id_Evento) " +
                                      "LEFT JOIN EVENTI_DIAGNOSI ON EVENTI_PRINCIPALE.Id_Diagnosi = EVENTI_DIAGNOSI.Id_Diagnosi) " +
                                      "LEFT JOIN EVENTI_LIBERA ON EVENTI_RICETTA.Id_Ricetta = EVENTI_LIBERA.Id_Ricetta " +
                                      "WHERE EVENTI_RICETTA.Id_Ricetta=@Id_Ricetta;";

                                connectionString = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE);

                                List<IDbDataParameter> parameters3 = new List<IDbDataParameter>();
                                parameters3.Add(new OleDbParameter("@Id_Ricetta", PrescriptionId));

                                drRead = Utils.ExecuteReader(sql, connectionString, parameters3);
                                // The item is created before the read, but it is added only when
                                // the join returns a row.
                                ItemPrescrizioneRicovero item = new ItemPrescrizioneRicovero();
                                if (drRead.Read())
                                {
                                    item.TestoRichiesta = Utils.GetValueOrDefault<string>(drRead, "Note");
                                    item.Note = Utils.GetValueOrDefault<string>(drRead, "NoteRicetta");
                                    if (Utils.GetValueOrDefault<int>(drRead, "Id_ICD") != 0)
                                    {
                                        item.Problema = CodificheCC.DecodificaProblema(Utils.GetValueOrDefault<int>(drRead, "Id_ICD"));
                                    }
                                    else
                                    {
                                        item.Diagnosi = Utils.GetValueOrDefault<string>(drRead, "DescrizioneICD");
                                    }
                                    item.Differibilita = CodificheCC.DecodificaDifferibilita(Utils.GetValueOrDefault<string>(drRead, "sPriorita"));
                                    prescrizione.SSN = CodificheCC.DecodificaPrescrizioneSSN(TipoEvento);
                                    prescrizione.ListaItemPrescrizione.Add(item);
                                }
                            }
                            else
                            {
                                prescrizione.SSN = false;    // Il Ricovero ordinario assistito non e' in SSN
                            }
                            return prescrizione;

                        default:

                            // SSN va valorizzato anche per i documenti generati manualmente con tipi "not in SSN"
                            prescrizione.SSN = CodificheCC.DecodificaPrescrizioneSSN(TipoEvento);
                            return prescrizione;
                    }
                }
                // No prescription with this id.
                return null;
            }
            catch (Exception ex)
            {
                // After logging, the method falls through and returns the object as built so far.
                Utils.ErrorLogger(ex);
            }
            finally
            {
                if (drRead != null && !drRead.IsClosed)
                    drRead.Close();
                if (drReadError != null && !drReadError.IsClosed)
                    drReadError.Close();
                // The Data5 connection opened at the start is closed here on every path.
                if (dbconn != null)
                    dbconn.Close();
            }
            // Reached after a logged error.
            return prescrizione;
        }

        /// <summary>
        /// Builds one vaccination document. Unlike GetPrescrizione, the owner is the related party
        /// here. A collaborator is left out as author. A missing row gives null; on error, the
        /// partly built object is returned.
        /// </summary>
        internal static Vaccinazione GetVaccinazione(int OwnerId, int UserId, int PatientId, int VaccinazioneId)
        {
            // Builds one vaccination document from EVENTI_VACCINI joined to EVENTI_PRINCIPALE,
            // with the patient row taken through a LEFT JOIN.
            IDataReader drRead = null;
            Vaccinazione vaccinazione = new Vaccinazione();

            System.Data.OleDb.OleDbConnection dbconn = null;
            try
            {
                // This connection is passed to DecodificaTipologiaVaccinazione further down and
                // closed in the finally block.
                dbconn = new System.Data.OleDb.OleDbConnection(Utils.GetConnectionString(Utils.TipoDbVenere.Data5));
                dbconn.Open();

                Medico ownerInfo = GetMedico(OwnerId);
                Medico requesterInfo = GetMedico(UserId);
                Paziente patientInfo = GetPaziente(PatientId);

                Partecipante medicoPart = new Partecipante(RuoloPartecipazione.CUSTODE, ownerInfo);
                Partecipante richiedentePart = new Partecipante(RuoloPartecipazione.AUTORE, requesterInfo);
                Partecipante patientPart = new Partecipante(RuoloPartecipazione.SOGGETTO, patientInfo);

                // The participant order is custodian, then author when the requester is not a
                // collaborator, then patient.
                vaccinazione.Partecipanti.Add(medicoPart);
                if (!requesterInfo.Collaboratore) vaccinazione.Partecipanti.Add(richiedentePart);
                vaccinazione.Partecipanti.Add(patientPart);
                vaccinazione.Tipo = TipoDocumento.VACCINAZIONE;

                // Recupero dati relativi alla vaccinazione
                string sql = "SELECT EVENTI_VACCINI.*, EVENTI_PRINCIPALE.DataInserimento AS DataCreazione, PAZIENTI.* " +
                             "FROM (EVENTI_VACCINI INNER JOIN EVENTI_PRINCIPALE ON EVENTI_VACCINI.Id_Evento = EVENTI_PRINCIPALE.Id_Eventi) " +
                             "LEFT JOIN PAZIENTI ON EVENTI_PRINCIPALE.Id_Paziente = PAZIENTI.Id_Paziente " +
                             "WHERE EVENTI_VACCINI.ID_Vaccini=@ID_Vaccinazione;";

                string connectionString = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE);

                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(new OleDbParameter("@ID_Vaccinazione", VaccinazioneId));

                drRead = Utils.ExecuteReader(sql, connectionString, parameters);
                if (drRead.Read())
                {
                    // This may write a GUID to EVENTI_VACCINI and wait up to five seconds for it.
                    string CodInterno = GetCodiceInternoApplicativo_Vaccinazione(VaccinazioneId);
                    vaccinazione.AddID(CodInterno, CodeSystemName.CODICEINTERNOAPPLICATIVOCC);

                    vaccinazione.DataCreazione = Utils.GetValueOrDefault<DateTime>(drRead, "DataCreazione");
                    vaccinazione.LivelloRiservatezza = LivelloRiservatezzaDocumento.NORMALE;
                    vaccinazione.Stato = StatoDocumento.COMPLETATO;

                    vaccinazione.DataEffettuazione = Utils.GetValueOrDefault<DateTime>(drRead, "DataCreazione");

                    // The risk category is stored twice: as the internal code and as the regional
                    // catalogue code. Both carry the same description.
                    vaccinazione.CategoriaDiRischio = new IDCollection();
                    vaccinazione.CategoriaDiRischio.Add(new ID(Utils.GetValueOrDefault<string>(drRead, "CatRischio"), CodeSystemName.CODICEINTERNOAPPLICATIVOCC,
                                                               CodificheCC.GetDescrizioneCategoriaRischio(Utils.GetValueOrDefault<string>(drRead, "CatRischio"))));
                    vaccinazione.CategoriaDiRischio.Add(new ID(CodificheCC.GetCodiceCategoriaRischio(Utils.GetValueOrDefault<string>(drRead, "CatRischio")), CodeSystemName.CATALOGOREGIONALECATEGORIEDIRISCHIO,
                                                               CodificheCC.GetDescrizioneCategoriaRischio(Utils.GetValueOrDefault<string>(drRead, "CatRischio"))));

                    CampagnaVaccinale campagna = new CampagnaVaccinale();
                    int InizioCampagnaVaccinale;
                    // Campaign years are stored as text. "2023" becomes 1 January 2023, and
                    // non-numeric text leaves the bound unset. A year outside 1 to 9999 makes the
                    // DateTime constructor throw, and the partly built object is returned.
                    if (Int32.TryParse(Utils.GetValueOrDefault<string>(drRead, "AnnoCampagnaDa"), out InizioCampagnaVaccinale))
                        campagna.InizioCampagnaVaccinale = new DateTime(InizioCampagnaVaccinale, 1, 1);

                    int FineCampagnaVaccinale;
                    if (Int32.TryParse(Utils.GetValueOrDefault<string>(drRead, "AnnoCampagnaA"), out FineCampagnaVaccinale))
                        campagna.FineCampagnaVaccinale = new DateTime(FineCampagnaVaccinale, 1, 1);

                    vaccinazione.Campagna = campagna;

                    vaccinazione.VaccinoFornitoDaAUSL = Utils.GetValueOrDefault<bool>(drRead, "VaccASL");

                    Vaccino vaccino = new Vaccino();

                    string varNomeProdotto = Utils.GetValueOrDefault<string>(drRead, "NomeProdotto");
                    // A "[AIC]" prefix marks a product stored by code. Removing the first five
                    // characters turns "[AIC]012345" into "012345", which is then looked up in the
                    // SPEFAR catalogue for its display name.
                    if (!string.IsNullOrEmpty(varNomeProdotto) && varNomeProdotto.StartsWith("[AIC]"))
                    {
                        varNomeProdotto = varNomeProdotto.Remove(0, 5);
                        Farmaco farmaco = Codifiche.DecodificaFarmaco("SPEFAR", varNomeProdotto);
                        string display = "";
                        // The AIC id is added even when the catalogue has no match; its display
                        // name then stays empty.
                        if ((farmaco != null) && (farmaco.IDs != null) && (farmaco.IDs.GetIDbyCodeSystem(CodeSystemName.AIC) != null))
                            display = farmaco.IDs.GetIDbyCodeSystem(CodeSystemName.AIC).DisplayName;
                        vaccino.AddID(varNomeProdotto, CodeSystemName.AIC, display);
                        // A code unknown to the catalogue, or one without an ATC id, adds no ATC.
                        if ((farmaco != null) && (farmaco.IDs != null) && (farmaco.IDs.GetIDbyCodeSystem(CodeSystemName.ATC) != null))
                            vaccino.AddID(farmaco.IDs.GetIDbyCodeSystem(CodeSystemName.ATC).Code, CodeSystemName.ATC, farmaco.IDs.GetIDbyCodeSystem(CodeSystemName.ATC).DisplayName);
                    }
                    else if (!string.IsNullOrEmpty(varNomeProdotto) && !varNomeProdotto.StartsWith("[AIC]"))
                    {
                        // A name without the prefix is free text. It becomes an AIC id with an
                        // empty code and the name as its display.
                        vaccino.AddID("", CodeSystemName.AIC, varNomeProdotto);
                    }

                    vaccino.Stupefacente = false;

                    vaccino.Lotto = Utils.GetValueOrDefault<string>(drRead, "Lotto");

                    vaccino.Tipologia = new IDCollection();
                    // The vaccine type is decoded using the open Data5 connection.
                    ID tipologia = CodificheCC.DecodificaTipologiaVaccinazione(Utils.GetValueOrDefault<int>(drRead, "ID_TipoVaccino"), dbconn);
                    vaccino.Tipologia.Add(new ID(tipologia.Code, tipologia.CodeSystemName, tipologia.DisplayName));

                    vaccinazione.VaccinoSomministrato = vaccino;

                    vaccinazione.Note = Utils.GetValueOrDefault<string>(drRead, "Note");

                    vaccinazione.ViaDiSomministrazione = new IDCollection();
                    vaccinazione.ViaDiSomministrazione.Add(new ID(Utils.GetValueOrDefault<string>(drRead, "ViaSomm"), CodeSystemName.CODICEINTERNOAPPLICATIVOCC,
                                                                  CodificheCC.GetDescrizioneViaDiSomministrazione(Utils.GetValueOrDefault<string>(drRead, "ViaSomm"))));

                    vaccinazione.SitoDiSomministrazione = new IDCollection();
                    vaccinazione.SitoDiSomministrazione.Add(new ID(Utils.GetValueOrDefault<string>(drRead, "SitoSomm"), CodeSystemName.CODICEINTERNOAPPLICATIVOCC,
                                                                   CodificheCC.GetDescrizioneSitoDiSomministrazione(Utils.GetValueOrDefault<string>(drRead, "SitoSomm"))));

                    vaccinazione.CompletamentoSomministrazione = new IDCollection();
                    vaccinazione.CompletamentoSomministrazione.Add(new ID(Utils.GetValueOrDefault<string>(drRead, "ComplSomm"), CodeSystemName.CODICEINTERNOAPPLICATIVOCC,
                                                                          CodificheCC.GetDescrizioneCompletamentoSomministrazione(Utils.GetValueOrDefault<string>(drRead, "ComplSomm"))));

                    // Dose is the integer NumeroSomministrazione written as text, so a missing
                    // value reads back as "0" when the helper returns 0.
                    vaccinazione.Dose = Utils.GetValueOrDefault<int>(drRead, "NumeroSomministrazione").ToString();

                    return vaccinazione;
                }
                // No row for this id gives null. The bare object is returned only after an error.
                return null;
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
            }
            finally
            {
                if (drRead != null && !drRead.IsClosed)
                    drRead.Close();
                if (dbconn != null)
                    dbconn.Close();
            }
            return vaccinazione;
        }

        /// <summary>
        /// Builds one INPS certificate from EVENTI_INPS joined with CertificatiINPS,
        /// EVENTI_PRINCIPALE and PAZIENTI, plus a LEFT JOIN to EVENTI_DIAGNOSI. Because of the
        /// inner joins, a certificate without its CertificatiINPS or patient row is not found. The
        /// participants follow the GetVaccinazione pattern. Null is returned when nothing is found
        /// or after a logged error.
        /// </summary>
        internal static CertificatoINPS GetCertificatoINPS(int OwnerId, int UserId, int PatientId, int INPSId)
        {
            IDataReader drReadError = null;
            try
            {
                Medico ownerInfo = GetMedico(OwnerId);
                Medico requesterInfo = GetMedico(UserId);
                Paziente patientInfo = GetPaziente(PatientId);

                CertificatoINPS certificato = new CertificatoINPS();
                Partecipante medicoPart = new Partecipante(RuoloPartecipazione.CUSTODE, ownerInfo);
                Partecipante richiedentePart = new Partecipante(RuoloPartecipazione.AUTORE, requesterInfo);
                Partecipante patientPart = new Partecipante(RuoloPartecipazione.SOGGETTO, patientInfo);
                certificato.Partecipanti.Add(medicoPart);

                if (!requesterInfo.Collaboratore) certificato.Partecipanti.Add(richiedentePart);
                certificato.Partecipanti.Add(patientPart);
                certificato.Tipo = TipoDocumento.CERTIFICATOINPS;

                // The patient's domicile columns are aliased as Residenza*, so DomicilioAbituale
                // is filled from PAZIENTI's domicile fields.
                string sql = "SELECT EVENTI_INPS.*, EVENTI_PRINCIPALE.Id_Diagnosi, EVENTI_PRINCIPALE.DataInserimento, CertificatiINPS.*, " +
                      "EVENTI_DIAGNOSI.Id_ICD, EVENTI_DIAGNOSI.DescrizioneICD, " +
                      "PAZIENTI.DomicilioIndirizzo As ResidenzaIndirizzo, " +
                      "PAZIENTI.DomicilioCivico As ResidenzaCivico, " +
                      "PAZIENTI.DomicilioProv As ResidenzaProvincia, " +
                      "PAZIENTI.DomicilioCitta As ResidenzaComune, " +
                      "PAZIENTI.DomicilioCap As ResidenzaCAP " +
                      "FROM (((EVENTI_INPS INNER JOIN CertificatiINPS ON EVENTI_INPS.ID_INPS = CertificatiINPS.IdInps) " +
                      "INNER JOIN EVENTI_PRINCIPALE ON EVENTI_INPS.Id_Evento = EVENTI_PRINCIPALE.Id_Eventi) " +
                      "LEFT JOIN EVENTI_DIAGNOSI ON EVENTI_PRINCIPALE.Id_Diagnosi = EVENTI_DIAGNOSI.ID_Diagnosi) " +
                      "INNER JOIN PAZIENTI ON EVENTI_PRINCIPALE.Id_Paziente = PAZIENTI.Id_Paziente WHERE EVENTI_INPS.ID_INPS=@ID_INPS;";

                string connectionString = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE);
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(new OleDbParameter("@ID_INPS", INPSId));

                drReadError = Utils.ExecuteReader(sql, connectionString, parameters);
                if (drReadError.Read())
                {
                    // This may write a GUID to EVENTI_INPS and wait up to five seconds for it.
                    string CodInterno = GetCodiceInternoApplicativo_INPS(INPSId);
                    certificato.AddID(CodInterno, CodeSystemName.CODICEINTERNOAPPLICATIVOCC);
                    certificato.DataCreazione = Utils.GetValueOrDefault<DateTime>(drReadError, "DataInserimento");
                    certificato.Stato = StatoDocumento.COMPLETATO;
                    certificato.LivelloRiservatezza = LivelloRiservatezzaDocumento.NORMALE;

                    // .Date drops any time part, so the day count below is whole days.
                    certificato.AmmalatoDal = Utils.GetValueOrDefault<DateTime>(drReadError, "DataInizioPrognosi").Date;
                    certificato.Prognosi = Utils.GetValueOrDefault<DateTime>(drReadError, "DataFinePrognosi").Date;
                    TimeSpan tempo = (TimeSpan)(certificato.Prognosi.Value.Date - certificato.AmmalatoDal.Value.Date);
                    // The count is inclusive and does not depend on the order of the dates. From 3
                    // March to 5 March the difference is 2, giving 3 days. Swapped, the difference
                    // is -2, which is negated and also gives 3. The same day gives 1.
                    certificato.GiorniPrognosi = (tempo.Days >= 0) ? tempo.Days + 1 : tempo.Negate().Days + 1;
                    certificato.Diagnosi = Utils.GetValueOrDefault<string>(drReadError, "DescrizioneICD");
                    certificato.MalattiaInTurno = false;
                    certificato.TipoCertificato = CodificheCC.DecodificaTipoCertificatoINPS(Utils.GetValueOrDefault<int>(drReadError, "Id_TipoEvento"));
                    IndirizzoINPS residenza = new IndirizzoINPS();
                    residenza.Comune = Utils.GetValueOrDefault<string>(drReadError, "ResidenzaComune");
                    residenza.Provincia = Utils.GetValueOrDefault<string>(drReadError, "ResidenzaProvincia");
                    residenza.CAP = Utils.GetValueOrDefault<string>(drReadError, "ResidenzaCAP");
                    residenza.Indirizzo = Utils.GetValueOrDefault<string>(drReadError, "ResidenzaIndirizzo");
                    residenza.Civico = Utils.GetValueOrDefault<string>(drReadError, "ResidenzaCivico");
                    certificato.DomicilioAbituale = residenza;
                    IndirizzoINPS reperibilita = null;
                    // A reachability address is built only when province, city, CAP and street are
                    // all filled. The name and civic number are optional.
                    if (!string.IsNullOrEmpty(Utils.GetValueOrDefault<string>(drReadError, "ReperibilitaProv"))
                            && !string.IsNullOrEmpty(Utils.GetValueOrDefault<string>(drReadError, "ReperibilitaCitta"))
                            && !string.IsNullOrEmpty(Utils.GetValueOrDefault<string>(drReadError, "ReperibilitaCap"))
                            && !string.IsNullOrEmpty(Utils.GetValueOrDefault<string>(drReadError, "ReperibilitaIndirizzo")))
                    {
                        reperibilita = new IndirizzoINPS();
                        reperibilita.Nominativo = Utils.GetValueOrDefault<string>(drReadError, "ReperibilitaNome");
                        reperibilita.Comune = Utils.GetValueOrDefault<string>(drReadError, "ReperibilitaCitta");
                        reperibilita.Provincia = Utils.GetValueOrDefault<string>(drReadError, "ReperibilitaProv");
                        reperibilita.CAP = Utils.GetValueOrDefault<string>(drReadError, "ReperibilitaCap");
                        reperibilita.Indirizzo = Utils.GetValueOrDefault<string>(drReadError, "ReperibilitaIndirizzo");
                        reperibilita.Civico = Utils.GetValueOrDefault<string>(drReadError, "ReperibilitaCivico");
                    }
                    certificato.Reperibilita = reperibilita;

                    // Known visit types map to the letters A, D and P. Any other value gives an
                    // empty TipoVisita.
                    switch (Utils.GetValueOrDefault<int>(drReadError, "ID_TIPO_VISITA_INPS"))
                    {
                        case (int)Utils.VisitaType.Ambulatoriale:
                            certificato.TipoVisita = "A";
                            break;
                        case (int)Utils.VisitaType.Domiciliare:
                            certificato.TipoVisita = "D";
                            break;
                        case (int)Utils.VisitaType.AmbulatorialeSpecialistica:
                            certificato.TipoVisita = "P";
                            break;
                        default:
                            certificato.TipoVisita = "";
                            break;
                    }
                    certificato.Agevolazioni = Utils.GetValueOrDefault<string>(drReadError, "Agevolazioni");
                    certificato.Trauma = Utils.GetValueOrDefault<bool>(drReadError, "Trauma");
                    certificato.GiornataLavorata = Utils.GetValueOrDefault<bool>(drReadError, "GiornataLavorata");
                    // A coded problem is added only when the event has a diagnosis and that
                    // diagnosis carries an ICD id.
                    if (Utils.GetValueOrDefault<int>(drReadError, "Id_Diagnosi") != 0)
                        if (Utils.GetValueOrDefault<int>(drReadError, "Id_ICD") != 0)
                            certificato.Problemi.Add(CodificheCC.DecodificaProblema(Utils.GetValueOrDefault<int>(drReadError, "Id_ICD")));

                    return certificato;
                }
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
            }
            finally
            {
                if (drReadError != null && !drReadError.IsClosed)
                    drReadError.Close();
            }
            return null;
        }

        /// <summary>
        /// Builds one INAIL certificate from EVENTI_INAIL joined to EVENTI_PRINCIPALE, with the
        /// diagnosis taken through a LEFT JOIN. The participants follow the GetVaccinazione
        /// pattern. Null is returned when not found or after a logged error.
        /// </summary>
        internal static CertificatoINAIL GetCertificatoINAIL(int OwnerId, int UserId, int PatientId, int INAILId)
        {
            IDataReader drReadError = null;
            try
            {
                Medico ownerInfo = GetMedico(OwnerId);
                Medico requesterInfo = GetMedico(UserId);
                Paziente patientInfo = GetPaziente(PatientId);

                CertificatoINAIL certINAIL = new CertificatoINAIL();
                Partecipante medicoPart = new Partecipante(RuoloPartecipazione.CUSTODE, ownerInfo);
                Partecipante richiedentePart = new Partecipante(RuoloPartecipazione.AUTORE, requesterInfo);
                Partecipante patientPart = new Partecipante(RuoloPartecipazione.SOGGETTO, patientInfo);
                certINAIL.Partecipanti.Add(medicoPart);

                if (!requesterInfo.Collaboratore) certINAIL.Partecipanti.Add(richiedentePart);
                certINAIL.Partecipanti.Add(patientPart);
                certINAIL.Tipo = TipoDocumento.CERTIFICATOINAIL;

                string sql = "SELECT EVENTI_INAIL.*, EVENTI_PRINCIPALE.Id_Diagnosi, EVENTI_PRINCIPALE.DataInserimento, " +
                             "EVENTI_DIAGNOSI.Id_ICD, EVENTI_DIAGNOSI.DescrizioneICD " +
                             "FROM (EVENTI_INAIL INNER JOIN EVENTI_PRINCIPALE On EVENTI_INAIL.Id_Evento = EVENTI_PRINCIPALE.Id_Eventi) " +
                             "LEFT JOIN EVENTI_DIAGNOSI ON EVENTI_PRINCIPALE.ID_Diagnosi = EVENTI_DIAGNOSI.Id_Diagnosi WHERE Id_Inail=@Id_Inail";

                string connectionString = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE);

                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(new OleDbParameter("@Id_Inail", INAILId));

                drReadError = Utils.ExecuteReader(sql, connectionString, parameters);
                if (drReadError.Read())
                {
                    // Diagnosi is set in both branches. A non-zero ICD id additionally adds the
                    // coded problem.
                    if (Utils.GetValueOrDefault<int>(drReadError, "Id_ICD") != 0)
                    {
                        certINAIL.Problemi.Add(CodificheCC.DecodificaProblema(Utils.GetValueOrDefault<int>(drReadError, "Id_ICD")));
                        certINAIL.Diagnosi = Utils.GetValueOrDefault<string>(drReadError, "DescrizioneICD");
                    }
                    else
                    {
                        certINAIL.Diagnosi = Utils.GetValueOrDefault<string>(drReadError, "DescrizioneICD");
                    }
                    certINAIL.DataCreazione = Utils.GetValueOrDefault<DateTime>(drReadError, "DataInserimento");
                    certINAIL.LivelloRiservatezza = LivelloRiservatezzaDocumento.NORMALE;
                    certINAIL.Stato = StatoDocumento.COMPLETATO;

                    // The notes are stored as RTF and converted to text first. A blank result
                    // leaves AltreAnnotazioni unset.
                    string varAltreAnnotazioni = CodificheCC.DecodificaRTF(Utils.GetValueOrDefault<string>(drReadError, "NoteReferti"));
                    if (varAltreAnnotazioni.Trim() != string.Empty) certINAIL.AltreAnnotazioni = varAltreAnnotazioni;

                    DateTime DataAbbandono = Utils.GetValueOrDefault<DateTime>(drReadError, "DataAbbandono");
                    DateTime OraAbbandono = Utils.GetValueOrDefault<DateTime>(drReadError, "OraAbbandono");
                    // The date comes from DataAbbandono and the time from OraAbbandono, with
                    // seconds set to zero. Example: 12 May with 08:45:30 gives 12 May 08:45:00.
                    certINAIL.DataAbbandonoLavoro = new DateTime(DataAbbandono.Year, DataAbbandono.Month, DataAbbandono.Day, OraAbbandono.Hour, OraAbbandono.Minute, 0);
                    certINAIL.DataRilascio = Utils.GetValueOrDefault<DateTime>(drReadError, "DataRilascio").Date;
                    certINAIL.DataRipresaLavoro = Utils.GetValueOrDefault<DateTime>(drReadError, "DataTermine").Date;

                    string esameSpectmp = CodificheCC.DecodificaRTF(Utils.GetValueOrDefault<string>(drReadError, "EsamiNecessari"));
                    if (esameSpectmp.Trim() != string.Empty) certINAIL.EsamiSpecialistici = esameSpectmp;

                    // Here the prognosis days are read as stored. GetCertificatiINAIL instead
                    // computes them from the two work dates.
                    certINAIL.GiorniPrognosi = Utils.GetValueOrDefault<short>(drReadError, "GiorniPrognosi");
                    certINAIL.NaturaCertificato = CodificheCC.CodificaTipoCertificatoInail(Utils.GetValueOrDefault<int>(drReadError, "Id_TipoEvento"));
                    certINAIL.OsservazioniMedico = Utils.GetValueOrDefault<string>(drReadError, "Osservazioni");
                    certINAIL.PericoloDiVita = Utils.GetValueOrDefault<bool>(drReadError, "PericoloVita");

                    string postumitmp = CodificheCC.DecodificaRTF(Utils.GetValueOrDefault<string>(drReadError, "Postumi"));
                    if (postumitmp.Trim() != string.Empty) certINAIL.PostumiLesioniEOMalattie = postumitmp;
                    
                    certINAIL.PresuntaInvaliditaPermanente = Utils.GetValueOrDefault<bool>(drReadError, "InvaliditaPermanente");
                    certINAIL.RicoveroPresso = Utils.GetValueOrDefault<string>(drReadError, "OspedaleRicovero");
                    return certINAIL;
                }
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
            }
            finally
            {
                if (drReadError != null && !drReadError.IsClosed)
                    drReadError.Close();
            }
            return null;
        }

        /// <summary>
        /// Reads the settings row for printer type 4 of a user in Data3. When there is no row or
        /// after a logged error, it returns a new SettingsAcc rather than null.
        /// </summary>
        internal static SettingsAcc GetPrinterSettings(int UserId)
        {
            IDataReader drRead = null;
            try
            {
                string sql = "SELECT * FROM Stampanti WHERE TipoStampante = 4 And Id_Medico = @Id_Medico;";
                string connectionString = Utils.GetConnectionString(Utils.TipoDbVenere.Data3);

                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(new OleDbParameter("@Id_Medico", UserId));

                drRead = Utils.ExecuteReader(sql, connectionString, parameters);
                if (drRead.Read())
                {
                    return DataAdapter.ConvertPrinter(drRead);
                }
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
            }
            finally
            {
                if (drRead != null && !drRead.IsClosed)
                    drRead.Close();
            }
            return new SettingsAcc();
        }

        /// <summary>
        /// Reads the appropriateness data for one specialist-service row: the XML in
        /// PrescrizioniKeyValue of the first 'Appropriateness' row. Indication, Condition and Code
        /// come from the c attribute of c elements inside an n element, and Practice comes from the
        /// Code element one n level deeper. The description stays empty. Null is returned when
        /// there is no row, or when a node or attribute is absent, in which case the exception is
        /// logged.
        /// </summary>
        internal static Appropriatezza GetAppropriatezza(int idPrescrizioni)
        {
            IDataReader drRead = null;

            try
            {
                string sql = "SELECT * FROM EVENTI_PRESCRIZIONI_INFO WHERE Id_Prescrizioni = @ID_Prescrizioni AND PrescrizioniKeyId = 'Appropriateness'";

                string connectionString = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE);

                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(new OleDbParameter("@ID_Prescrizioni", idPrescrizioni));

                drRead = Utils.ExecuteReader(sql, connectionString, parameters);
                while (drRead.Read())
                {
                    string appropriateness = Utils.GetValueOrDefault<string>(drRead, "PrescrizioniKeyValue");

                    XmlDocument xmlDoc = new XmlDocument();
                    // With no resolver, loading the XML fetches no external DTDs or entities.
                    xmlDoc.XmlResolver = null;
                    xmlDoc.LoadXml(appropriateness);

                    // SelectSingleNode takes the first match in document order. Because //n/c also
                    // reaches c elements inside nested n elements, the outer Code element must
                    // come before the nested one for Class to be read from the outer level.
                    string Indication = xmlDoc.SelectSingleNode(@"//n/c[@n='Indication']").Attributes.GetNamedItem("c").Value.ToString();
                    string Condition = xmlDoc.SelectSingleNode(@"//n/c[@n='Condition']").Attributes.GetNamedItem("c").Value.ToString();
                    string Class = xmlDoc.SelectSingleNode(@"//n/c[@n='Code']").Attributes.GetNamedItem("c").Value.ToString();
                    string Practice = xmlDoc.SelectSingleNode(@"//n/n/c[@n='Code']").Attributes.GetNamedItem("c").Value.ToString();
                    string description = "";
                    // The return inside the loop means only the first matching row is used.
                    return new Appropriatezza(Indication, Practice, Condition, description, Class);
                }
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
            }
            finally
            {
                if (drRead != null && !drRead.IsClosed)
                    drRead.Close();
            }
            return null;
        }

        /// <summary>
        /// Delegates to DiarioClinicoDALC.GetAccessiAssistito, passing the patient id as a string
        /// and the date range unchanged.
        /// </summary>
        internal static AttoClinicoCollection GetAccessiAssistito(int OwnerId, int UserId, int PatientId, DateTime DataInizio, DateTime DataFine)
        {
            AttoClinicoCollection diario = DiarioClinicoDALC.GetAccessiAssistito(PatientId.ToString(), DataInizio, DataFine);
            return (diario);
        }

        /// <summary>
        /// Returns a collection with one allergy observation, or an empty collection when the
        /// patient has no decodable allergy codes.
        /// </summary>
        internal static AttoClinicoCollection GetAllergie(int OwnerId, int UserId, int PatientId)
        {
            AttoClinicoCollection atti = new AttoClinicoCollection();

            GetAllergieAllergeni(OwnerId, UserId, PatientId, atti);

            return (atti);
        }

        /// <summary>
        /// Decodes the ESAME_OB string of type "X" into allergy items, one shared observation
        /// holding them all. The observation is added to atti only when at least one code was
        /// decoded.
        /// </summary>
        internal static void GetAllergieAllergeni(int OwnerId, int UserId, int PatientId, AttoClinicoCollection atti)
        {
            Osservazione osservazione = new Osservazione();

            string allergie = "";
            allergie = GetDatiEsameOb(OwnerId, UserId, PatientId, "X");
            if (!string.IsNullOrEmpty(allergie))
            {
                // The string is read as two-character codes. Example: "0599" gives "05" at K = 0,
                // which is decoded, and "99" at K = 2, which is skipped. An odd length makes the
                // last Substring throw, and there is no catch here.
                for (int K = 0; K < allergie.Length; K += 2)
                {
                    string drugTag = allergie.Substring(K, 2);
                    if (drugTag != "99")
                    {
                        // The position K is passed to both decoders, so the same code can mean
                        // different things in different positions. A null decode skips the code.
                        ID allergia = Codifiche.DecodificaAllergia(drugTag, K);
                        if (allergia != null)
                        {
                            Allergia item = new Allergia();
                            item.Sostanza = new Sostanza();
                            item.Sostanza.IDs.Add(allergia);
                            item.Tipo = TipoAllergia.AltraSostanza;
                            item.Annotazioni = Codifiche.DecodificaCategoriaAllergia(K);
                            osservazione.Dati.Add(item);
                        }
                    }
                }
            }
            if (osservazione.Dati.Count > 0) atti.Add(osservazione);
        }

        /// <summary>
        /// Lists the patient's drug therapies from archivio, inf_gen and farm_terapie, joined in
        /// the WHERE clause. Only rows whose codspe decodes to the SPEFAR type are kept. All kept
        /// therapies share one observation, which is added even when empty.
        /// </summary>
        internal static AttoClinicoCollection GetFarmacoTerapie(int OwnerId, int UserId, int codPaz, bool soloAttiveECroniche)
        {
            AttoClinicoCollection diario = new AttoClinicoCollection();
            IList<IDbDataParameter> parameters = new List<IDbDataParameter>();
            IDataReader drRead = null;
            try
            {
                string sql = "SELECT a.*, ig.*, ft.* "
                             + "FROM archivio AS a, inf_gen AS ig, farm_terapie AS ft WHERE (ig.cod_paz=@cod_paz) and (ig.cod_paz=a.cod_paz) and (ig.cod_paz=ft.cod_paz)";

                string connectionString = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE);

                // The parameter name has no '@' but still fills the single placeholder, because
                // OleDb binds by position.
                parameters.Add(new OleDbParameter("cod_paz", codPaz));
                drRead = Utils.ExecuteReader(sql, connectionString, parameters);
                Osservazione item = new Osservazione();
                while (drRead.Read())
                {
                    bool exclude = false;
                    if (Codifiche.DecodificaTipoFarmaco(Utils.GetValueOrDefault<int>(drRead, "codspe")) == "SPEFAR")
                    {
                        if (soloAttiveECroniche)
                        {
                            // With today at 10 June, a therapy starting 1 July is excluded, and
                            // one ending 1 May is excluded. One that started in the past with an
                            // end equal to DateTime.MinValue counts as open and is kept.
                            exclude = ((Utils.GetValueOrDefault<DateTime>(drRead, "data_Inizio") > DateTime.Now)
                                        || ((Utils.GetValueOrDefault<DateTime>(drRead, "data_Fine") != DateTime.MinValue) && (Utils.GetValueOrDefault<DateTime>(drRead, "data_Fine") < DateTime.Now)));
                        }
                        if (!exclude)
                        {
                            TerapiaFarmacologica farmacoTerapia = new TerapiaFarmacologica();
                            farmacoTerapia.Farmaco = Codifiche.DecodificaFarmaco(Utils.GetValueOrDefault<int>(drRead, "codspe"));
                            farmacoTerapia.DataInizio = Utils.GetValueOrDefault<DateTime>(drRead, "data_Inizio");
                            farmacoTerapia.DataFine = Utils.GetValueOrDefault<DateTime>(drRead, "data_Fine");
                            farmacoTerapia.Posologia = Utils.GetValueOrDefault<string>(drRead, "Posologia");
                            item.Dati.Add(farmacoTerapia);
                        }
                    }
                }
                diario.Add(item);

                return (diario);
            }
            catch (Exception ex)
            {
                // Unlike most methods here, errors are rethrown as DALException with code
                // INTDAL_02210. Utils.CloseReader in the finally block releases the reader in
                // every case.
                throw new DALException(ex, DALException.ExceptionCode.INTDAL_02210);
            }
            finally
            {
                Utils.CloseReader(drRead);
            }
        }

        /// <summary>
        /// Lists the patient's problems from inf_gen joined with problems. When soloAttiviECronici
        /// is true, the SQL keeps only stato_probl 3 and the loop drops problems that start in the
        /// future. Errors are rethrown as DALException INTDAL_02220.
        /// </summary>
        internal static AttoClinicoCollection GetListaProblemi(int OwnerId, int UserId, int codPaz, bool soloAttiviECronici)
        {
            AttoClinicoCollection diario = new AttoClinicoCollection();
            IList<IDbDataParameter> parameters = new List<IDbDataParameter>();
            IDataReader drRead = null;
            try
            {
                string sql = "SELECT ig.*, p.* "
                             + "FROM inf_gen AS ig, problems AS p WHERE (ig.cod_paz=@cod_paz) and (ig.cod_paz=p.cod_paz)";
                if (soloAttiviECronici)
                {
                    // The filter is appended to the statement text, so the single parameter still
                    // matches the single placeholder.
                    sql += " and (p.stato_probl=3)";
                }

                string connectionString = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE);

                parameters.Add(new OleDbParameter("cod_paz", codPaz));
                drRead = Utils.ExecuteReader(sql, connectionString, parameters);
                Osservazione item = new Osservazione();
                while (drRead.Read())
                {
                    bool exclude = false;
                    if (soloAttiviECronici)
                    {
                        exclude = (Utils.GetValueOrDefault<DateTime>(drRead, "DataInizio") > DateTime.Now);
                    }
                    if (!exclude)
                    {
                        string CodICDSospetto = Utils.GetValueOrDefault<string>(drRead, "CodICDSospetto");
                        string Descrizione = Utils.GetValueOrDefault<string>(drRead, "descr_mal");
                        if (!string.IsNullOrEmpty(CodICDSospetto))
                        {
                            // A coded problem whose ICD9 code does not decode is dropped.
                            Problema problema = Codifiche.DecodificaProblemaICD9(CodICDSospetto);
                            if (problema != null)
                            {
                                IstanzaProblema istanza = new IstanzaProblema();
                                int stato = Utils.GetValueOrDefault<int>(drRead, "stato_probl");
                                istanza.DataInizio = Utils.GetValueOrDefault<DateTime>(drRead, "DataInizio");
                                // DataChiusura is filled only for the closed state. Other states
                                // leave it unset even if the column holds a date.
                                if (stato == (int)Utils.StatoProblema.Chiuso)
                                {
                                    istanza.DataChiusura = Utils.GetValueOrDefault<DateTime>(drRead, "DataChiusura");
                                }
                                istanza.Problema = problema;
                                item.Dati.Add(istanza);
                            }
                        }
                        else if (string.IsNullOrEmpty(CodICDSospetto) && !string.IsNullOrEmpty(Descrizione))
                        {
                            Problema problema = new Problema();
                            problema.AddID(string.Empty, CodeSystemName.NONSPECIFICATO, Descrizione);
                            IstanzaProblema istanza = new IstanzaProblema();
                            int stato = Utils.GetValueOrDefault<int>(drRead, "stato_probl");
                            istanza.DataInizio = Utils.GetValueOrDefault<DateTime>(drRead, "DataInizio");
                            if (stato == (int)Utils.StatoProblema.Chiuso)
                            {
                                istanza.DataChiusura = Utils.GetValueOrDefault<DateTime>(drRead, "DataChiusura");
                            }
                            istanza.Problema = problema;
                            item.Dati.Add(istanza);
                        }
                    }
                }
                diario.Add(item);

                return (diario);
            }
            catch (Exception ex)
            {
                throw new DALException(ex, DALException.ExceptionCode.INTDAL_02220);
            }
            finally
            {
                Utils.CloseReader(drRead);
            }
        }

        /// <summary>
        /// Lists past examinations from RIEPIL joined with Riepil2, SUGGERIT and INF_GEN. Each row
        /// becomes an Accertamento inside one observation, which is added even when empty. Errors
        /// are rethrown as DALException INTDAL_02230.
        /// </summary>
        internal static AttoClinicoCollection GetAccertamenti(int OwnerId, int UserId, int codPaz)
        {
            AttoClinicoCollection diario = new AttoClinicoCollection();
            IDataReader drRead = null;

            try
            {
                // Kept types are 1 to 16 except 8, 9, 11 and 13. Only rows whose DATA_EFF holds a
                // date are kept, ordered by DA_PRE.
                string sql = "SELECT RIEPIL.*, Riepil2.*, SUGGERIT.* " +
                             "FROM ((RIEPIL INNER JOIN Riepil2 ON RIEPIL.MINSAN = Riepil2.COD_RIE) " +
                             "INNER JOIN SUGGERIT ON RIEPIL.COD_PRE = SUGGERIT.COD_PRE) " +
                             "INNER JOIN INF_GEN ON RIEPIL.COD_PAZ = INF_GEN.COD_PAZ " +
                             "WHERE (RIEPIL.COD_PAZ=@cod_paz) AND (RIEPIL.TIPO>0) AND (RIEPIL.TIPO<17) " +
                             "AND (RIEPIL.TIPO<>8) AND (RIEPIL.TIPO<>9) AND (RIEPIL.TIPO<>11) AND (RIEPIL.TIPO<>13) " +
                             "AND (isdate(Riepil2.DATA_EFF)) ORDER BY RIEPIL.DA_PRE";

                string connectionString = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE);

                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(new OleDbParameter("cod_paz", codPaz));

                drRead = Utils.ExecuteReader(sql, connectionString, parameters);
                Osservazione item = new Osservazione();
                while (drRead.Read())
                {
                    string codice = Utils.GetValueOrDefault<string>(drRead, "codice");
                    string esame = Utils.GetValueOrDefault<string>(drRead, "esame");
                    Accertamento prestazione = new Accertamento();
                    prestazione.Prestazione = ComposePrestazione(codice, esame);
                    prestazione.DataRilevazione = Utils.GetValueOrDefault<DateTime>(drRead, "data_eff");
                    // No normal-range flag is available, so EsitoNormale stays null.
                    prestazione.EsitoNormale = null;
                    // The result text is read from the unita column and the unit of measure from
                    // unita_mis.
                    string varEsito = Utils.GetValueOrDefault<string>(drRead, "unita");
                    prestazione.Esito = (String.IsNullOrEmpty(varEsito)) ? string.Empty : varEsito;
                    prestazione.UnitaDiMisura = Utils.GetValueOrDefault<string>(drRead, "unita_mis");
                    item.Dati.Add(prestazione);
                }
                diario.Add(item);

                return (diario);
            }
            catch (Exception ex)
            {
                throw new DALException(ex, DALException.ExceptionCode.INTDAL_02230);
            }
            finally
            {
                Utils.CloseReader(drRead);
            }
        }

        /// <summary>
        /// Wraps a code and a name into a Prestazione with a single internal-code id, using the
        /// name as its display.
        /// </summary>
        private static Prestazione ComposePrestazione(string codPrestazione, string nomePrestazione)
        {
            Prestazione prestazione = new Prestazione();

            prestazione.AddID(codPrestazione, CodeSystemName.CODICEINTERNOAPPLICATIVOCC, nomePrestazione);

            return (prestazione);
        }
        /// <summary>
        /// Delegates to DiarioClinicoDALC.GetMonitoraggio with the patient id as a string.
        /// </summary>
        internal static AttoClinicoCollection GetMonitoraggio(int OwnerId, int UserId, int PatientId)
        {
            AttoClinicoCollection monitoraggio = DiarioClinicoDALC.GetMonitoraggio(PatientId.ToString());
            return (monitoraggio);
        }

        /// <summary>
        /// Lists the patient's vaccinations by combining ANTINFLUENZA and PAZVAC rows, renamed to
        /// the same columns, in order of creation date. Each row becomes a Vaccinaz inside one
        /// observation, added only when rows exist. After a logged error the collection is returned
        /// empty, because the observation is added only after the loop.
        /// </summary>
        internal static AttoClinicoCollection GetVaccinazioniAssistito(int OwnerId, int UserId, int PatientId, DateTime DataInizio, DateTime DataFine)
        {
            AttoClinicoCollection diario = new AttoClinicoCollection();
            Osservazione item = new Osservazione();

            IDataReader drRead = null;
            try
            {
                // ANTINFLUENZA rows receive the fixed Codice_vac '14'. UNION, unlike UNION ALL,
                // drops rows that are identical in every selected column.
                string sql = "SELECT ANTINFLUENZA.IdRowGuid as CodInterno, ANTINFLUENZA.data_ins as DataCreazione, ANTINFLUENZA.data_somm as DataEff, " +
                             "ANTINFLUENZA.motivo as motivo, ANTINFLUENZA.lFornitoAsl as Fornito, '14' as Codice_vac, ANTINFLUENZA.CodSanVac as CodSanVac, " +
                             "ANTINFLUENZA.iDose as Dose, ANTINFLUENZA.iCompletam as iCompletam, ANTINFLUENZA.iViaSomm as iViaSomm, ANTINFLUENZA.iSito as iSito, " +
                             "ANTINFLUENZA.sNote as Nota, ANTINFLUENZA.sSerieLott as Lotto, ANTINFLUENZA.dCampagnA as CampagnaA, " +
                             "ANTINFLUENZA.dCampagnDA as CampagnaDA, ANTINFLUENZA.dRendicont as dataRendicont " +
                             "FROM ANTINFLUENZA WHERE (ANTINFLUENZA.cod_paz = @codePaziente) " +
                             "UNION " +
                             "SELECT PAZVAC.IdRowGuid as CodInterno, PAZVAC.datavac as DataCreazione, PAZVAC.data_somm as DataEff, " +
                             "PAZVAC.motivo as motivo, PAZVAC.lFornitoAsl as Fornito, PAZVAC.codice as Codice_vac, " +
                             "PAZVAC.CodSanVac as CodSanVac, PAZVAC.iDose as Dose, PAZVAC.iCompletam as iCompletam, PAZVAC.iViaSomm as iViaSomm, PAZVAC.iSito as iSito, " +
                             "PAZVAC.sNote as Nota, PAZVAC.sSerieLott as Lotto, PAZVAC.dCampagnA as CampagnaA, " +
                             "PAZVAC.dCampagnDA as CampagnaDA, PAZVAC.dRendicont as dataRendicont " +
                             "FROM PAZVAC WHERE (PAZVAC.cod_paz = @codePaziente) ORDER BY DataCreazione";

                string connectionString = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE);

                // Jet binds by position: each half of the UNION takes the patient in turn.
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(new OleDbParameter("@codePaziente", PatientId));
                parameters.Add(new OleDbParameter("@codePaziente", PatientId));

                if (DataInizio == DateTime.MinValue)
                {
                    DataInizio = new DateTime(1999, 12, 31);
                }
                if (DataFine == DateTime.MinValue)
                {
                    DataFine = DateTime.Now;
                }

                parameters.Add(new OleDbParameter("@dRegInizio", DataInizio.ToString("yyyyMMdd")));
                parameters.Add(new OleDbParameter("@dRegFine", DataFine.ToString("yyyyMMdd")));

                drRead = Utils.ExecuteReader(sql, connectionString, parameters);

                while (drRead.Read())
                {
                    LansaRen.Models.Vaccinaz vaccinaz = new LansaRen.Models.Vaccinaz();

                    vaccinaz.Tipo = TipoDocumento.VACCINAZIONE;
                    vaccinaz.DataEffettuazione = Utils.GetValueOrDefault<DateTime>(drRead, "DataEff");
                    vaccinaz.DataCreazione = Utils.GetValueOrDefault<DateTime>(drRead, "DataCreazione");

                    // Each decoded value is added only when the decoder returns non-null, so
                    // unknown codes leave their collection empty.
                    ID categoria = CodificheCC.DecodificaCategoriaDiRischio(Utils.GetValueOrDefault<short>(drRead, "motivo"));
                    if (categoria != null) vaccinaz.CategoriaDiRischio.Add(categoria);

                    ID completamento = CodificheCC.DecodificaCompletamentoSomministrazione(Utils.GetValueOrDefault<int>(drRead, "iCompletam"));
                    if (completamento != null) vaccinaz.CompletamentoSomministrazione.Add(completamento);

                    ID viaSomministrazione = CodificheCC.DecodificaViaDiSomministrazione(Utils.GetValueOrDefault<int>(drRead, "iViaSomm"));
                    if (viaSomministrazione != null) vaccinaz.ViaDiSomministrazione.Add(viaSomministrazione);

                    ID sitoSomministrazione = CodificheCC.DecodificaSitoDiSomministrazione(Utils.GetValueOrDefault<int>(drRead, "iSito"));
                    if (sitoSomministrazione != null) vaccinaz.SitoDiSomministrazione.Add(sitoSomministrazione);

                    CampagnaVaccinale campagna = new CampagnaVaccinale();
                    // Only the year is kept. A campaign date of 15 October 2021 gives a start of 1
                    // January 2021. A year of 1999 or earlier leaves the bound unset.
                    int CampagnaDa = Utils.GetValueOrDefault<DateTime>(drRead, "CampagnaDa").Year;
                    if (CampagnaDa > 1999) campagna.InizioCampagnaVaccinale = new DateTime(CampagnaDa, 1, 1);

                    int CampagnaA = Utils.GetValueOrDefault<DateTime>(drRead, "CampagnaA").Year;
                    if (CampagnaA > 1999) campagna.FineCampagnaVaccinale = new DateTime(CampagnaA, 1, 1);
                    vaccinaz.Campagna = campagna;

                    vaccinaz.Note = Utils.GetValueOrDefault<string>(drRead, "Nota");
                    vaccinaz.VaccinoFornitoDaAUSL = Utils.GetValueOrDefault<bool>(drRead, "Fornito");

                    Vaccino vaccino = new Vaccino();
                    // The vaccine type comes from Codice_vac. CodSanVac, when filled, adds the
                    // regional type id with the SPEFAR display name.
                    vaccino.Tipologia.Add(CodificheCC.DecodificaVaccinazione(Utils.GetValueOrDefault<string>(drRead, "Codice_vac")));
                    string varIDcodifica = Utils.GetValueOrDefault<string>(drRead, "CodSanVac");
                    if (!string.IsNullOrEmpty(varIDcodifica))
                    {
                        Farmaco varFarmaco = Codifiche.DecodificaFarmaco("SPEFAR", varIDcodifica);
                        string display = "";
                        if ((varFarmaco != null) && (varFarmaco.IDs != null) && (varFarmaco.IDs.GetIDbyCodeSystem(CodeSystemName.AIC) != null))
                            display = varFarmaco.IDs.GetIDbyCodeSystem(CodeSystemName.AIC).DisplayName;
                        vaccino.Tipo.Add(new ID(varIDcodifica, CodeSystemName.CATALOGOREGIONALETIPOVACCINO, display));
                        // An unknown CodSanVac gives no drug, so no ATC id.
                        ID varID = ((varFarmaco != null) && (varFarmaco.IDs != null)) ? varFarmaco.IDs.GetIDbyCodeSystem(CodeSystemName.ATC) : null;
                        if ((varID != null) && (!string.IsNullOrEmpty(varID.Code)))
                            vaccino.Tipo.Add(new ID(varFarmaco.IDs.GetIDbyCodeSystem(CodeSystemName.ATC).Code, CodeSystemName.ATC,
                                                     varFarmaco.IDs.GetIDbyCodeSystem(CodeSystemName.ATC).DisplayName));
                    }
                    vaccino.Lotto = Utils.GetValueOrDefault<string>(drRead, "Lotto");

                    vaccinaz.VaccinoSomministrato = vaccino;

                    item.Dati.Add(vaccinaz);
                }
                if (item.Dati.Count > 0) diario.Add(item);
                return (diario);
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
            }
            finally
            {
                if (drRead != null && !drRead.IsClosed)
                    drRead.Close();
            }
            return (diario);
        }

        /// <summary>
        /// Lists family-history entries from ANAMNESI_FAMILIARE, one AnamnesiFamiliare per row
        /// inside one observation. The observation is added only when rows exist, and the
        /// collection is empty after a logged error.
        /// </summary>
        internal static AttoClinicoCollection GetAnamnesiFamiliare(int OwnerId, int UserId, int PatientId)
        {
            AttoClinicoCollection diario = new AttoClinicoCollection();
            Osservazione item = new Osservazione();

            IDataReader drRead = null;
            try
            {
                string SQL = "SELECT ANAMNESI_FAMILIARE.* FROM ANAMNESI_FAMILIARE WHERE ANAMNESI_FAMILIARE.Id_Paziente=@Id_Paziente;";

                string connectionString = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE);

                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(new OleDbParameter("@Id_Paziente", PatientId));

                drRead = Utils.ExecuteReader(SQL, connectionString, parameters);

                while (drRead.Read())
                {
                    LansaRen.Models.AnamnesiFamiliare info = new LansaRen.Models.AnamnesiFamiliare();
                    // The relationship id is decoded from the Parentela combo area. Null adds
                    // nothing.
                    ID parentela = CodificheCC.DecodificaOpzioneCombo(Utils.GetValueOrDefault<int>(drRead, "ID_Parentela"), CodificheCC.AreaOpzioneCombo.Parentela);
                    if (parentela != null) info.Parentela.Add(parentela);

                    // Patologia is always stored as Diagnosi. A non-zero ICD9 id additionally sets
                    // the coded problem.
                    if (Utils.GetValueOrDefault<int>(drRead, "Id_ICD9") != 0)
                    {
                        info.Problema = CodificheCC.DecodificaProblema(Utils.GetValueOrDefault<int>(drRead, "Id_ICD9"));
                        info.Diagnosi = Utils.GetValueOrDefault<string>(drRead, "Patologia");
                    }
                    else
                    {
                        info.Diagnosi = Utils.GetValueOrDefault<string>(drRead, "Patologia");
                    }

                    info.CausaMorte = Utils.GetValueOrDefault<bool>(drRead, "CausaMorte");

                    item.Dati.Add(info);
                }
                if (item.Dati.Count > 0) diario.Add(item);
                return (diario);
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
            }
            finally
            {
                if (drRead != null && !drRead.IsClosed)
                    drRead.Close();
            }
            return (diario);
        }

        /// <summary>
        /// Reads marital status, education and profession from the same ARCHIVIO and INF_GEN join
        /// as GetPaziente, using the first row only. Each value is decoded through
        /// Codifiche.DecodificaTabella with its table name, and only decoded values are added.
        /// </summary>
        internal static AttoClinicoCollection GetAnamnesiPersonale(int OwnerId, int UserId, int PatientId)
        {
            AttoClinicoCollection diario = new AttoClinicoCollection();
            Osservazione item = new Osservazione();

            IDataReader drRead = null;
            try
            {
                string SQL = "SELECT ARCHIVIO.*, INF_GEN.* " +
                             " FROM ARCHIVIO INNER JOIN INF_GEN ON ARCHIVIO.COD_PAZ = INF_GEN.COD_PAZ " +
                             " WHERE ARCHIVIO.cod_paz = @Id_Paziente";

                string connectionString = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE);

                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                // As in GetPaziente, the parameter name differs from the placeholder, but
                // positional binding fills it.
                parameters.Add(new OleDbParameter("@cod_paz", PatientId));

                drRead = Utils.ExecuteReader(SQL, connectionString, parameters);

                if (drRead.Read())
                {
                    LansaRen.Models.AnamnesiGenerale info = new LansaRen.Models.AnamnesiGenerale();
                    ID stato_civ = Codifiche.DecodificaTabella("STATOCIV", Utils.GetValueOrDefault<string>(drRead, "Stato_Civ"));
                    if (stato_civ != null) info.StatoCivile.Add(stato_civ);

                    ID scolarita = Codifiche.DecodificaTabella("SCOLAR", Utils.GetValueOrDefault<string>(drRead, "Scolarita"));
                    if (scolarita != null) info.Istruzione.Add(scolarita);

                    ID profession = Codifiche.DecodificaTabella("PROFES", Utils.GetValueOrDefault<string>(drRead, "Profession"));
                    if (profession != null) info.Professione.Add(profession);

                    item.Dati.Add(info);
                }
                if (item.Dati.Count > 0) diario.Add(item);
                return (diario);
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
            }
            finally
            {
                if (drRead != null && !drRead.IsClosed)
                    drRead.Close();
            }
            return (diario);
        }

        /// <summary>
        /// Returns dati_paz from the first ESAME_OB row for the given data type and patient. The
        /// result is an empty string when there is no row or after a logged error.
        /// GetAllergieAllergeni passes "X" and decodes the result in two-character steps.
        /// </summary>
        internal static string GetDatiEsameOb(int OwnerId, int UserId, int PatientId, string tipoDati)
        {
            string result = "";
            IDataReader drRead = null;
            try
            {
                string SQL = "SELECT ESAME_OB.* FROM ESAME_OB WHERE ESAME_OB.tipo_dati=@tipoDati AND ESAME_OB.cod_paz=@Id_Paziente;";

                string connectionString = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE);

                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                // The parameters are added in placeholder order, type first and patient second,
                // because OleDb binds them by position.
                parameters.Add(new OleDbParameter("@tipoDati", tipoDati));
                parameters.Add(new OleDbParameter("@Id_Paziente", PatientId));

                drRead = Utils.ExecuteReader(SQL, connectionString, parameters);

                if (drRead.Read())
                {
                    result = Utils.GetValueOrDefault<string>(drRead, "dati_paz");
                }
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
            }
            finally
            {
                if (drRead != null && !drRead.IsClosed)
                    drRead.Close();
            }
            return result;
        }
        /// <summary>
        /// Decodes an encoded datiPaz string into one AnamnesiFisiologica. Each key is looked up in
        /// section "H" through Codifiche.DecodificaEsameOb and added only when found. An empty
        /// datiPaz gives an empty collection, otherwise the single item is returned even if no key
        /// decoded.
        /// </summary>
        internal static AttoClinicoCollection GetAnamnesiFisiologica(int OwnerId, int UserId, int PatientId, string datiPaz)
        {
            AttoClinicoCollection diario = new AttoClinicoCollection();
            Osservazione item = new Osservazione();
            if (!string.IsNullOrEmpty(datiPaz))
            {
                LansaRen.Models.AnamnesiFisiologica info = new LansaRen.Models.AnamnesiFisiologica();

                ID emogruppo = Codifiche.DecodificaEsameOb(datiPaz, "H", "emogruppo");
                if (emogruppo != null)
                {
                    // The Rh value is appended to the group's display text with a space. An Rh
                    // value without a blood group is dropped.
                    ID rh = Codifiche.DecodificaEsameOb(datiPaz, "H", "rh");
                    if (rh != null)
                        emogruppo.DisplayName = emogruppo.DisplayName + " " + rh.DisplayName;
                    info.GruppoSanguigno.Add(emogruppo);
                }

                ID capacita_motoria = Codifiche.DecodificaEsameOb(datiPaz, "H", "capacita motoria");
                if (capacita_motoria != null) info.CapacitaMotoria.Add(capacita_motoria);

                ID appetito = Codifiche.DecodificaEsameOb(datiPaz, "H", "appetito");
                if (appetito != null) info.Appetito.Add(appetito);

                ID alvo = Codifiche.DecodificaEsameOb(datiPaz, "H", "alvo");
                if (alvo != null) info.Alvo.Add(alvo);

                ID diuresi = Codifiche.DecodificaEsameOb(datiPaz, "H", "diuresi");
                if (diuresi != null) info.Diuresi.Add(diuresi);

                ID digestione = Codifiche.DecodificaEsameOb(datiPaz, "H", "digestione");
                if (digestione != null) info.Digestione.Add(digestione);

                ID sonno = Codifiche.DecodificaEsameOb(datiPaz, "H", "sonno");
                if (sonno != null) info.Sonno.Add(sonno);

                item.Dati.Add(info);
            }

            if (item.Dati.Count > 0) diario.Add(item);
            return (diario);
        }

        /// <summary>
        /// Decodes smoking and physical-activity data from section "H" of datiPaz. The four smoking
        /// values share DatiFumo in the fixed order tabagismo, nsigarette, anni, smesso, each added
        /// only when found.
        /// </summary>
        internal static AttoClinicoCollection GetAbitudiniVita(int OwnerId, int UserId, int PatientId, string datiPaz)
        {
            AttoClinicoCollection diario = new AttoClinicoCollection();
            Osservazione item = new Osservazione();
            if (!string.IsNullOrEmpty(datiPaz))
            {
                LansaRen.Models.AbitudiniVita info = new LansaRen.Models.AbitudiniVita();

                ID fumo = Codifiche.DecodificaEsameOb(datiPaz, "H", "tabagismo");
                if (fumo != null) info.DatiFumo.Add(fumo);

                ID n_sigarette = Codifiche.DecodificaEsameOb(datiPaz, "H", "nsigarette");
                if (n_sigarette != null) info.DatiFumo.Add(n_sigarette);

                ID durata_fumo = Codifiche.DecodificaEsameOb(datiPaz, "H", "anni");
                if (durata_fumo != null) info.DatiFumo.Add(durata_fumo);

                ID data_fine_fumo = Codifiche.DecodificaEsameOb(datiPaz, "H", "smesso");
                if (data_fine_fumo != null) info.DatiFumo.Add(data_fine_fumo);

                ID attivita_fisica = Codifiche.DecodificaEsameOb(datiPaz, "H", "attivfisica");
                if (attivita_fisica != null) info.AttivitaFisica.Add(attivita_fisica);

                item.Dati.Add(info);
            }

            if (item.Dati.Count > 0) diario.Add(item);
            return (diario);
        }

        /// <summary>
        /// Decodes feeding, birth type and birth weight from section "H" of datiPaz into one
        /// AnamnesiNeonatale.
        /// </summary>
        internal static AttoClinicoCollection GetAnamnesiNeonatale(int OwnerId, int UserId, int PatientId, string datiPaz)
        {
            AttoClinicoCollection diario = new AttoClinicoCollection();
            Osservazione item = new Osservazione();
            if (!string.IsNullOrEmpty(datiPaz))
            {
                LansaRen.Models.AnamnesiNeonatale info = new LansaRen.Models.AnamnesiNeonatale();

                ID allattamento = Codifiche.DecodificaEsameOb(datiPaz, "H", "allatamento");
                if (allattamento != null) info.Allattamento.Add(allattamento);

                ID parto = Codifiche.DecodificaEsameOb(datiPaz, "H", "parto");
                if (parto != null) info.Parto.Add(parto);

                ID peso = Codifiche.DecodificaEsameOb(datiPaz, "H", "pesonasc");
                // The weight code must parse as a float under the current culture. Otherwise
                // float.Parse throws to the caller, as this method has no catch.
                if (peso != null) info.PesoNascita = float.Parse(peso.Code);

                item.Dati.Add(info);
            }

            if (item.Dati.Count > 0) diario.Add(item);
            return (diario);
        }

        /// <summary>
        /// Decodes gynaecological history from section "H" of datiPaz. The variable menarca is
        /// reused for every key. The ages come from DisplayName, while the pregnancy, child and
        /// miscarriage counts come from Code, all converted with Utils.ConvertStringToShort.
        /// </summary>
        internal static AttoClinicoCollection GetAnamnesiGinecologica(int OwnerId, int UserId, int PatientId, string datiPaz)
        {
            AttoClinicoCollection diario = new AttoClinicoCollection();
            Osservazione item = new Osservazione();
            if (!string.IsNullOrEmpty(datiPaz))
            {
                LansaRen.Models.AnamnesiGinecologica info = new LansaRen.Models.AnamnesiGinecologica();

                ID menarca = null;

                menarca = Codifiche.DecodificaEsameOb(datiPaz, "H", "menarca");
                if (menarca != null)
                    info.EtaMenarca = Utils.ConvertStringToShort(menarca.DisplayName);

                menarca = Codifiche.DecodificaEsameOb(datiPaz, "H", "epocamenop");
                if (menarca != null)
                    info.EtaMenopausa = Utils.ConvertStringToShort(menarca.DisplayName);

                ID ritmo_ciclo = Codifiche.DecodificaEsameOb(datiPaz, "H", "ciclomestruale");
                if (ritmo_ciclo != null) info.RitmoCiclo.Add(ritmo_ciclo);

                // A decoded contraceptive becomes a single Contraccettivo whose only id is the
                // decoded value.
                menarca = Codifiche.DecodificaEsameOb(datiPaz, "H", "contrac");
                if (menarca != null)
                {
                    LansaRen.Models.Contraccettivo contraccettivo = new LansaRen.Models.Contraccettivo();
                    contraccettivo.IDs.Add(menarca);
                    info.Contraccettivi.Add(contraccettivo);
                }

                menarca = Codifiche.DecodificaEsameOb(datiPaz, "H", "numgrav");
                if (menarca != null)
                    info.NumeroGravidanze = Utils.ConvertStringToShort(menarca.Code);

                menarca = Codifiche.DecodificaEsameOb(datiPaz, "H", "gravidanze");
                if (menarca != null)
                    info.NumeroFigli = Utils.ConvertStringToShort(menarca.Code);

                menarca = Codifiche.DecodificaEsameOb(datiPaz, "H", "naborti");
                if (menarca != null)
                    info.NumeroAbortiSpontanei = Utils.ConvertStringToShort(menarca.Code);

                item.Dati.Add(info);
            }

            if (item.Dati.Count > 0) diario.Add(item);
            return (diario);
        }

        /// <summary>
        /// Lists drug prescriptions of the patient from RIEPIL rows of type 0 joined with SUGGERIT,
        /// in order of DA_PRE. Each row becomes a PrescrizioneFarmaceutica inside one observation,
        /// added only when rows exist. The collection is empty after a logged error.
        /// </summary>
        internal static AttoClinicoCollection GetPrescrizioniFarmaceutiche(int OwnerId, int UserId, int PatientId, DateTime DataInizio, DateTime DataFine)
        {
            AttoClinicoCollection diario = new AttoClinicoCollection();
            Osservazione item = new Osservazione();

            IDataReader drRead = null;
            try
            {
                string SQL = string.Format(
                "SELECT EVENTI_FARMACI.*, EVENTI_PRINCIPALE.DataInserimento AS DataCreazione, EVENTI_FARMACI_NOTE.id_opzionegenerico, EVENTI_FARMACI_NOTE.NoteSulFarmaco, " +
                "EVENTI_FARMACI_NOTE.motivonongenerico, EVENTI_FARMACI_NOTE.codmotivonongenerico, " +
                "EVENTI_DIAGNOSI.Id_ICD, EVENTI_DIAGNOSI.DescrizioneICD " +
                "FROM (((EVENTI_FARMACI LEFT JOIN EVENTI_RICETTA ON EVENTI_FARMACI.Id_Ricetta = EVENTI_RICETTA.Id_Ricetta) " +
                "LEFT JOIN EVENTI_PRINCIPALE ON EVENTI_PRINCIPALE.Id_Eventi = EVENTI_RICETTA.Id_Evento) " +
                "LEFT JOIN EVENTI_FARMACI_NOTE ON EVENTI_FARMACI.Id_Farmaci = EVENTI_FARMACI_NOTE.id_farmaci_note) " + 
                "LEFT JOIN EVENTI_DIAGNOSI ON EVENTI_FARMACI.Id_Diagnosi = EVENTI_DIAGNOSI.Id_Diagnosi " +
                "WHERE EVENTI_PRINCIPALE.Id_Paziente = @codePaziente {0}", "");

                string SQL1 = "SELECT Riepil.*, SUGGERIT.* FROM RIEPIL INNER JOIN SUGGERIT " +
                              "ON RIEPIL.cod_pre = SUGGERIT.cod_pre WHERE " +
                              "(RIEPIL.TIPO = 0) AND (RIEPIL.cod_paz = @codePaziente) ";

                DateTime inizio = DataInizio;
                // The date filter is applied only when both bounds are set. Both dates are
                // compared as yyyyMMdd text, which sorts in the same order as the dates: 1 March
                // 2024 becomes "20240301", and both bounds are inclusive.
                if ((inizio != DateTime.MinValue) && (DataFine != DateTime.MinValue))
                {
                    SQL1 += "AND ((FORMAT(RIEPIL.DA_PRE,'yyyyMMdd') >= @dRegInizio) AND (FORMAT(RIEPIL.DA_PRE,'yyyyMMdd') <= @dRegFine)) ";
                }
                SQL1 += " ORDER BY RIEPIL.DA_PRE ";

                // The parameter order is patient, start, end, which is the order of the
                // placeholders in SQL1.
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(new OleDbParameter("@codePaziente", PatientId));

                if ((inizio != DateTime.MinValue) && (DataFine != DateTime.MinValue))
                {
                    parameters.Add(new OleDbParameter("@dRegInizio", DataInizio.ToString("yyyyMMdd")));
                    parameters.Add(new OleDbParameter("@dRegFine", DataFine.ToString("yyyyMMdd")));
                }

                drRead = Utils.ExecuteReader(SQL1, Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE), parameters);
                while (drRead.Read())
                {
                    LansaRen.Models.PrescrizioneFarmaceutica prescrizione = new LansaRen.Models.PrescrizioneFarmaceutica();
                    prescrizione.DataCreazione = Utils.GetValueOrDefault<DateTime>(drRead, "da_pre");
                    ItemPrescrizioneFarmaceutica item1 = new ItemPrescrizioneFarmaceutica();
                    item1.Farmaco = Codifiche.DecodificaFarmaco(Utils.GetValueOrDefault<int>(drRead, "MinSan"));
                    item1.Confezioni = Utils.GetValueOrDefault<int>(drRead, "num_conf");
                    item1.NotaAIFA = Utils.GetValueOrDefault<string>(drRead, "nota_cuf");
                    item1.Posologia = Utils.GetValueOrDefault<string>(drRead, "Posologia");
                    // A non-empty cod_dia gives a coded ICD9 problem. Otherwise only the diagnosis
                    // text is kept.
                    if (Utils.GetValueOrDefault<string>(drRead, "cod_dia") != "")
                    {
                        item1.Problema = Codifiche.DecodificaProblemaICD9(Utils.GetValueOrDefault<string>(drRead, "cod_dia"));
                    }
                    else
                    {
                        item1.Diagnosi = Utils.GetValueOrDefault<string>(drRead, "diagnosi");
                    }
                    item1.NonSostituibile = Utils.GetValueOrDefault<bool>(drRead, "bNonSostituibile");
                    item1.MotivoNonSostituibile = Utils.GetValueOrDefault<string>(drRead, "motivoNonSost");
                    prescrizione.ElementoPrescritto = item1;
                    item.Dati.Add(prescrizione);
                }
                if (item.Dati.Count > 0) diario.Add(item);
                return (diario);
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
            }
            finally
            {
                if (drRead != null && !drRead.IsClosed)
                    drRead.Close();
            }
            return (diario);
        }

        /// <summary>
        /// Lists specialist prescriptions from RIEPIL types 1 to 19 except 8 and 9, joined with
        /// SUGGERIT and Riepil2 and ordered by DA_PRE. The date filter and parameter order are the
        /// same as in GetPrescrizioniFarmaceutiche. One observation holds them all and is added
        /// only when rows exist.
        /// </summary>
        internal static AttoClinicoCollection GetPrescrizioniSpecialistiche(int OwnerId, int UserId, int PatientId, DateTime DataInizio, DateTime DataFine)
        {
            AttoClinicoCollection diario = new AttoClinicoCollection();
            Osservazione item = new Osservazione();

            IDataReader drRead = null;

            System.Data.OleDb.OleDbConnection dbconn = null;
            try
            {
                // The region of the requesting user is used to decode the service branch.
                string codregione = Utils.GetCodiceRegioneMedico(UserId);
                string SQL1 = "SELECT Riepil.*, SUGGERIT.*, Riepil2.* FROM (RIEPIL " +
                              "INNER JOIN SUGGERIT ON RIEPIL.cod_pre = SUGGERIT.cod_pre) " +
                              "INNER JOIN Riepil2 ON RIEPIL.MINSAN = Riepil2.COD_RIE WHERE (RIEPIL.TIPO > 0) AND (RIEPIL.TIPO < 20) " +
                              "AND (RIEPIL.TIPO <> 8) AND (RIEPIL.TIPO <> 9) AND (RIEPIL.cod_paz = @codePaziente) ";

                DateTime inizio = DataInizio;
                if ((inizio != DateTime.MinValue) && (DataFine != DateTime.MinValue))
                {
                    SQL1 += "AND ((FORMAT(RIEPIL.DA_PRE,'yyyyMMdd') >= @dRegInizio) AND (FORMAT(RIEPIL.DA_PRE,'yyyyMMdd') <= @dRegFine)) ";
                }
                SQL1 += " ORDER BY RIEPIL.DA_PRE ";

                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(new OleDbParameter("@codePaziente", PatientId));

                if ((inizio != DateTime.MinValue) && (DataFine != DateTime.MinValue))
                {
                    parameters.Add(new OleDbParameter("@dRegInizio", DataInizio.ToString("yyyyMMdd")));
                    parameters.Add(new OleDbParameter("@dRegFine", DataFine.ToString("yyyyMMdd")));
                }

                drRead = Utils.ExecuteReader(SQL1, Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE), parameters);
                while (drRead.Read())
                {
                    LansaRen.Models.PrescrizioneSpecialistica prescrizione = new LansaRen.Models.PrescrizioneSpecialistica();
                    prescrizione.DataCreazione = Utils.GetValueOrDefault<DateTime>(drRead, "da_pre");
                    ItemPrescrizioneSpecialistica item1 = new ItemPrescrizioneSpecialistica();

                    // codice becomes the normalized national code and codice2 the regional
                    // catalogue code. Either is added only when non-empty.
                    if (Utils.GetValueOrDefault<string>(drRead, "codice") != string.Empty)
                    {
                        item1.Prestazione.AddID(CodificheCC.NormalizedCodicePrestazione(Utils.GetValueOrDefault<string>(drRead, "codice")), CodeSystemName.NOMENCLATORENAZIONALEPRESTAZIONI,
                        Utils.GetValueOrDefault<string>(drRead, "esame"));
                    }
                    if (Utils.GetValueOrDefault<string>(drRead, "codice2") != string.Empty)
                    {
                        item1.Prestazione.AddID(Utils.GetValueOrDefault<string>(drRead, "codice2"), CodeSystemName.CATALOGOREGIONALEPRESTAZIONI,
                        Utils.GetValueOrDefault<string>(drRead, "esame"));
                    }

                    // A branch that does not decode adds no Branca.
                    ID branca = Codifiche.DecodificaBranca(Utils.GetValueOrDefault<string>(drRead, "sCodBranca"), codregione);
                    if (branca != null)
                    {
                        Branca branca1 = new Branca(branca.Code, branca.CodeSystemName, branca.DisplayName);
                        item1.Prestazione.Branche.Add(branca1);
                    }
                    // Here Problema and Diagnosi can both be set, since the diagnosis text is
                    // stored whether or not a code exists.
                    if (Utils.GetValueOrDefault<string>(drRead, "cod_dia") != string.Empty)
                    {
                        item1.Problema = Codifiche.DecodificaProblemaICD9(Utils.GetValueOrDefault<string>(drRead, "cod_dia"));
                    }

                    item1.Diagnosi = Utils.GetValueOrDefault<string>(drRead, "diagnosi");
                    item1.NumeroPrestazioni = Utils.GetValueOrDefault<int>(drRead, "NUM_CONF");
                    item1.Differibilita = CodificheCC.DecodificaDifferibilita(Utils.GetValueOrDefault<string>(drRead, "sPriorita"));
                    prescrizione.ElementoPrescritto = item1;
                    item.Dati.Add(prescrizione);
                }
                if (item.Dati.Count > 0) diario.Add(item);
                return (diario);
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
            }
            finally
            {
                if (drRead != null && !drRead.IsClosed)
                    drRead.Close();
                if (dbconn != null) dbconn.Close();
            }
            return (diario);
        }

        /// <summary>
        /// Lists free-text prescriptions: RIEPIL type 8 rows whose OSPEDAL flag is false, with the
        /// same date filter and parameter order as the other RIEPIL lists. The request text comes
        /// from the esame column.
        /// </summary>
        internal static AttoClinicoCollection GetPrescrizioniLibere(int OwnerId, int UserId, int PatientId, DateTime DataInizio, DateTime DataFine)
        {
            AttoClinicoCollection diario = new AttoClinicoCollection();
            Osservazione item = new Osservazione();

            IDataReader drRead = null;
            try
            {
                string SQL1 = "SELECT Riepil.*, SUGGERIT.*, Riepil2.* FROM (RIEPIL " +
                              "INNER JOIN SUGGERIT ON RIEPIL.cod_pre = SUGGERIT.cod_pre) " +
                              "INNER JOIN Riepil2 ON RIEPIL.MINSAN = Riepil2.COD_RIE " +
                              "WHERE (RIEPIL.TIPO = 8) AND (not OSPEDAL) AND (RIEPIL.cod_paz = @codePaziente) ";

                DateTime inizio = DataInizio;
                if ((inizio != DateTime.MinValue) && (DataFine != DateTime.MinValue))
                {
                    SQL1 += "AND ((FORMAT(RIEPIL.DA_PRE,'yyyyMMdd') >= @dRegInizio) AND (FORMAT(RIEPIL.DA_PRE,'yyyyMMdd') <= @dRegFine)) ";
                }
                SQL1 += " ORDER BY RIEPIL.DA_PRE ";

                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(new OleDbParameter("@codePaziente", PatientId));

                if ((inizio != DateTime.MinValue) && (DataFine != DateTime.MinValue))
                {
                    parameters.Add(new OleDbParameter("@dRegInizio", DataInizio.ToString("yyyyMMdd")));
                    parameters.Add(new OleDbParameter("@dRegFine", DataFine.ToString("yyyyMMdd")));
                }

                drRead = Utils.ExecuteReader(SQL1, Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE), parameters);
                while (drRead.Read())
                {
                    LansaRen.Models.PrescrizioneLibera prescrizione = new LansaRen.Models.PrescrizioneLibera();
                    prescrizione.DataCreazione = Utils.GetValueOrDefault<DateTime>(drRead, "da_pre");
                    if (Utils.GetValueOrDefault<string>(drRead, "cod_dia") != "")
                    {
                        prescrizione.Problema = Codifiche.DecodificaProblemaICD9(Utils.GetValueOrDefault<string>(drRead, "cod_dia"));
                    }
                    else
                    {
                        prescrizione.Diagnosi = Utils.GetValueOrDefault<string>(drRead, "diagnosi");
                    }
                    prescrizione.Differibilita = CodificheCC.DecodificaDifferibilita(Utils.GetValueOrDefault<string>(drRead, "sPriorita"));
                    prescrizione.TestoRicetta = Utils.GetValueOrDefault<string>(drRead, "esame");

                    item.Dati.Add(prescrizione);
                }
                if (item.Dati.Count > 0) diario.Add(item);
                return (diario);
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
            }
            finally
            {
                if (drRead != null && !drRead.IsClosed)
                    drRead.Close();
            }
            return (diario);
        }

        /// <summary>
        /// Lists additional services (RIEPIL type 9). codReg must be numeric or empty (no region
        /// marked). int.Parse runs before the try block, so a bad value throws to the caller.
        /// </summary>
        internal static AttoClinicoCollection GetPrestazioniExtra(int OwnerId, int UserId, int PatientId, string codReg, DateTime DataInizio, DateTime DataFine)
        {
            // Starts the list of additional services. As an example of the parsing, "05" becomes
            // "5" and an empty codReg stays empty.
            AttoClinicoCollection diario = new AttoClinicoCollection();
            Osservazione item = new Osservazione();

            IDataReader drRead = null;
            string codRegIdem = string.IsNullOrEmpty(codReg) ? codReg : int.Parse(codReg).ToString();
            try
            {
                // Type 9 rows are joined with SUGGERIT and Riepil2. The date filter and parameter
                // order are the same as in the other RIEPIL lists.
                string sql = "SELECT Riepil.*, SUGGERIT.*, Riepil2.* FROM (RIEPIL " +
                             "INNER JOIN SUGGERIT ON RIEPIL.cod_pre = SUGGERIT.cod_pre) " +
                             "INNER JOIN Riepil2 ON RIEPIL.MINSAN = Riepil2.COD_RIE " +
                             "WHERE (RIEPIL.TIPO = 9) AND (RIEPIL.cod_paz = @codePaziente) ";

                if ((DataInizio != DateTime.MinValue) && (DataFine != DateTime.MinValue))
                {
                    sql += "AND ((FORMAT(RIEPIL.DA_PRE,'yyyyMMdd') >= @dRegInizio) AND (FORMAT(RIEPIL.DA_PRE,'yyyyMMdd') <= @dRegFine)) ";
                }
                sql += " ORDER BY RIEPIL.DA_PRE ";

                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(new OleDbParameter("@codePaziente", PatientId));

                if ((DataInizio != DateTime.MinValue) && (DataFine != DateTime.MinValue))
                {
                    parameters.Add(new OleDbParameter("@dRegInizio", DataInizio.ToString("yyyyMMdd")));
                    parameters.Add(new OleDbParameter("@dRegFine", DataFine.ToString("yyyyMMdd")));
                }

                drRead = Utils.ExecuteReader(sql, Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE), parameters);
                while (drRead.Read())
                {
                    LansaRen.Models.PrestazioneAggiuntiva prestazione = new LansaRen.Models.PrestazioneAggiuntiva();

                    ((Identifiable)prestazione).AddID(Utils.GetValueOrDefault<string>(drRead, "codice"), CodeSystemName.CODICEINTERNOAPPLICATIVOCC,
                                         Utils.GetValueOrDefault<string>(drRead, "esame"));

                    if (prestazione != null)
                    {
                        prestazione.DataCreazione = Utils.GetValueOrDefault<DateTime>(drRead, "da_pre");
                        prestazione.Diagnosi = Utils.GetValueOrDefault<string>(drRead, "diagnosi");

                        item.Dati.Add(prestazione);
                    }
                }
                if (item.Dati.Count > 0) diario.Add(item);
                return (diario);
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
            }
            finally
            {
                if (drRead != null && !drRead.IsClosed)
                    drRead.Close();
            }
            return (diario);
        }

        /// <summary>
        /// Lists INPS certificates (RIEPIL type 40), one certificate object per row.
        /// </summary>
        internal static AttoClinicoCollection GetCertificatiINPS(int OwnerId, int UserId, int PatientId)
        {
            // Reads RIEPIL type 40 rows inner-joined with CERT_INPS. SUGGERIT is joined with LEFT
            // JOIN, so certificates without a SUGGERIT row are still listed.
            AttoClinicoCollection diario = new AttoClinicoCollection();
            Osservazione item = new Osservazione();

            IDataReader drRead = null;
            try
            {
                string SQL1 = "SELECT Riepil.*, SUGGERIT.*, CERT_INPS.* FROM (RIEPIL LEFT JOIN SUGGERIT " +
                              "ON RIEPIL.cod_pre = SUGGERIT.cod_pre) " +
                              "INNER JOIN CERT_INPS ON RIEPIL.cod_pre = CERT_INPS.cod_pre " +
                              "WHERE (RIEPIL.TIPO = 40) AND (RIEPIL.cod_paz = @codePaziente) ";

                SQL1 += " ORDER BY RIEPIL.DA_PRE ";

                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(new OleDbParameter("@codePaziente", PatientId));

                string connectionString = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE);
                drRead = Utils.ExecuteReader(SQL1, connectionString, parameters);

                while (drRead.Read())
                {
                    CertificatoINPS certINPS = new CertificatoINPS();
                    certINPS.Tipo = TipoDocumento.CERTIFICATOINPS;
                    // Column names are qualified because the joined tables share names such as
                    // cod_pre and diagnosi. Reading the list may write a GUID into EVENTI_INPS for
                    // this cod_pre value and wait for it.
                    string CodInterno = GetCodiceInternoApplicativo_INPS(Utils.GetValueOrDefault<int>(drRead, "RIEPIL.cod_pre"));
                    certINPS.AddID(CodInterno, CodeSystemName.CODICEINTERNOAPPLICATIVOCC);
                    certINPS.DataCreazione = Utils.GetValueOrDefault<DateTime>(drRead, "da_pre");

                    certINPS.Stato = StatoDocumento.COMPLETATO;
                    certINPS.LivelloRiservatezza = LivelloRiservatezzaDocumento.NORMALE;

                    certINPS.AmmalatoDal = Utils.GetValueOrDefault<DateTime>(drRead, "data_mal").Date;
                    certINPS.Prognosi = Utils.GetValueOrDefault<DateTime>(drRead, "data_progn").Date;

                    // The count is inclusive and independent of order, as in GetCertificatoINPS:
                    // from 10 to 12 April it gives 3.
                    TimeSpan tempo = (TimeSpan)(certINPS.Prognosi.Value.Date - certINPS.AmmalatoDal.Value.Date);
                    certINPS.GiorniPrognosi = (tempo.Days >= 0) ? tempo.Days + 1 : tempo.Negate().Days + 1;

                    certINPS.Diagnosi = Utils.GetValueOrDefault<string>(drRead, "CERT_INPS.diagnosi");
                    certINPS.MalattiaInTurno = false;
                    IndirizzoINPS reperibilita = null;
                    // The reachability address needs province, city, CAP and street, with the
                    // street taken from the reperibilita column.
                    if (!string.IsNullOrEmpty(Utils.GetValueOrDefault<string>(drRead, "repProv"))
                            && !string.IsNullOrEmpty(Utils.GetValueOrDefault<string>(drRead, "repCitta"))
                            && !string.IsNullOrEmpty(Utils.GetValueOrDefault<string>(drRead, "repCAP"))
                            && !string.IsNullOrEmpty(Utils.GetValueOrDefault<string>(drRead, "reperibilita")))
                    {
                        reperibilita = new IndirizzoINPS();
                        reperibilita.Nominativo = Utils.GetValueOrDefault<string>(drRead, "repNome");
                        reperibilita.Comune = Utils.GetValueOrDefault<string>(drRead, "repCitta");
                        reperibilita.Provincia = Utils.GetValueOrDefault<string>(drRead, "repProv");
                        reperibilita.CAP = Utils.GetValueOrDefault<string>(drRead, "repCAP");
                        reperibilita.Indirizzo = Utils.GetValueOrDefault<string>(drRead, "reperibilita");
                        reperibilita.Civico = Utils.GetValueOrDefault<string>(drRead, "repCivico");
                    }
                    certINPS.Reperibilita = reperibilita;

                    certINPS.Agevolazioni = Utils.GetValueOrDefault<string>(drRead, "Agevolazione");
                    certINPS.Trauma = Utils.GetValueOrDefault<bool>(drRead, "Trauma");
                    certINPS.GiornataLavorata = Utils.GetValueOrDefault<bool>(drRead, "GiornLavorata");
                    // A problem is added only when both the text and its ICD9 code are filled.
                    if (Utils.GetValueOrDefault<string>(drRead, "sProblema") != "")
                        if (Utils.GetValueOrDefault<string>(drRead, "sCodProbl") != "")
                            certINPS.Problemi.Add(Codifiche.DecodificaProblemaICD9(Utils.GetValueOrDefault<string>(drRead, "sCodProbl")));
   
                    item.Dati.Add(certINPS);
                }
                if (item.Dati.Count > 0) diario.Add(item);
                return (diario);
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
            }
            finally
            {
                if (drRead != null && !drRead.IsClosed) drRead.Close();
            }
            return (diario);
        }

        /// <summary>
        /// Lists INAIL certificates (RIEPIL type 41), one certificate object per row.
        /// </summary>
        internal static AttoClinicoCollection GetCertificatiINAIL(int OwnerId, int UserId, int PatientId)
        {
            // Reads RIEPIL type 41 rows inner-joined with CERT_INAIL. SUGGERIT is joined with LEFT
            // JOIN.
            AttoClinicoCollection diario = new AttoClinicoCollection();
            Osservazione item = new Osservazione();

            IDataReader drRead = null;
            try
            {
                string SQL1 = "SELECT Riepil.*, SUGGERIT.*, CERT_INAIL.* FROM (RIEPIL LEFT JOIN SUGGERIT " +
                              "ON RIEPIL.cod_pre = SUGGERIT.cod_pre) " +
                              "INNER JOIN CERT_INAIL ON RIEPIL.cod_pre = CERT_INAIL.cod_pre " +
                              "WHERE (RIEPIL.TIPO = 41) AND (RIEPIL.cod_paz = @codePaziente) ";

                SQL1 += " ORDER BY RIEPIL.DA_PRE ";

                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(new OleDbParameter("@codePaziente", PatientId));

                drRead = Utils.ExecuteReader(SQL1, Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE), parameters);
                while (drRead.Read())
                {
                    CertificatoINAIL certInail = new CertificatoINAIL();
                    certInail.Tipo = TipoDocumento.CERTIFICATOINAIL;
                    certInail.Diagnosi = Utils.GetValueOrDefault<string>(drRead, "sDiagnosi");

                    certInail.DataCreazione = Utils.GetValueOrDefault<DateTime>(drRead, "da_pre");
                    certInail.LivelloRiservatezza = LivelloRiservatezzaDocumento.NORMALE;
                    certInail.Stato = StatoDocumento.COMPLETATO;

                    string varAltreAnnotazioni = Utils.GetValueOrDefault<string>(drRead, "sNoteAgg");
                    if (varAltreAnnotazioni.Trim() != string.Empty) certInail.AltreAnnotazioni = varAltreAnnotazioni;

                    // The leave date keeps its time part, but the day count below uses only the
                    // two dates.
                    certInail.DataAbbandonoLavoro = Utils.GetValueOrDefault<DateTime>(drRead, "dAbbLavo");
                    certInail.DataRilascio = Utils.GetValueOrDefault<DateTime>(drRead, "data_cert").Date;
                    certInail.DataRipresaLavoro = Utils.GetValueOrDefault<DateTime>(drRead, "dRiprLavo").Date;

                    string esameSpectmp = Utils.GetValueOrDefault<string>(drRead, "sEsamSpec");
                    if (esameSpectmp.Trim() != string.Empty) certInail.EsamiSpecialistici = esameSpectmp;

                    // Days from leaving work to resuming, inclusive and independent of order: 10
                    // to 14 January gives 5.
                    TimeSpan tempo = (TimeSpan)(certInail.DataRipresaLavoro.Value.Date - certInail.DataAbbandonoLavoro.Value.Date);
                    certInail.GiorniPrognosi = (tempo.Days >= 0) ? tempo.Days + 1 : tempo.Negate().Days + 1;

                    certInail.NaturaCertificato = CodificheCC.CodificaTipoCertificatoInail(Utils.GetValueOrDefault<int>(drRead, "nTipoInail"));
                    certInail.OsservazioniMedico = Utils.GetValueOrDefault<string>(drRead, "sOsservaz");
                    certInail.PericoloDiVita = Utils.GetValueOrDefault<bool>(drRead, "lPericolo");

                    // Among these text fields, only the postumi pass through DecodificaRTF.
                    string postumitmp = CodificheCC.DecodificaRTF(Utils.GetValueOrDefault<string>(drRead, "sPostumi"));
                    if (postumitmp.Trim() != string.Empty) certInail.PostumiLesioniEOMalattie = postumitmp;

                    certInail.PresuntaInvaliditaPermanente = Utils.GetValueOrDefault<bool>(drRead, "lInvalidita");
                    certInail.RicoveroPresso = Utils.GetValueOrDefault<string>(drRead, "sPresso");

                    item.Dati.Add(certInail);
                }
                if (item.Dati.Count > 0) diario.Add(item);
                return (diario);
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
            }
            finally
            {
                if (drRead != null && !drRead.IsClosed) drRead.Close();
            }
            return (diario);
        }

        /// <summary>
        /// Lists other certificates: RIEPIL types above 19 except 40 and 41, one object per row.
        /// </summary>
        internal static AttoClinicoCollection GetAltriCertificati(int OwnerId, int UserId, int PatientId)
        {
            // Lists certificates whose RIEPIL type is above 19 other than 40 and 41, joined to
            // RIEPIL3 through minsan = codice. Each row keeps only its date and the certificate
            // name from descr.
            AttoClinicoCollection diario = new AttoClinicoCollection();
            Osservazione item = new Osservazione();

            IDataReader drRead = null;
            try
            {
                string SQL1 = "SELECT Riepil.*, SUGGERIT.*, RIEPIL3.* FROM (RIEPIL LEFT JOIN SUGGERIT " +
                              "ON RIEPIL.cod_pre = SUGGERIT.cod_pre) " +
                              "INNER JOIN RIEPIL3 ON RIEPIL.minsan = RIEPIL3.codice " +
                              "WHERE (RIEPIL.TIPO > 19) AND (RIEPIL.TIPO <> 40) AND (RIEPIL.TIPO <> 41) AND (RIEPIL.cod_paz = @codePaziente) ";

                SQL1 += " ORDER BY RIEPIL.DA_PRE ";

                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(new OleDbParameter("@codePaziente", PatientId));

                drRead = Utils.ExecuteReader(SQL1, Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE), parameters);
                while (drRead.Read())
                {
                    LansaRen.Models.AltroCertificato certAltro = new LansaRen.Models.AltroCertificato();
                    certAltro.DataCreazione = Utils.GetValueOrDefault<DateTime>(drRead, "da_pre");
                    certAltro.NomeCertificato = Utils.GetValueOrDefault<string>(drRead, "descr");

                    item.Dati.Add(certAltro);
                }
                if (item.Dati.Count > 0) diario.Add(item);
                return (diario);
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
            }
            finally
            {
                if (drRead != null && !drRead.IsClosed) drRead.Close();
            }
            return (diario);
        }

        /// <summary>
        /// Returns the internal document code of a vaccination. Without an IdRowGuid column in
        /// EVENTI_VACCINI it returns the numeric id. Otherwise it returns the stored GUID, or it
        /// writes a new GUID and returns that.
        /// </summary>
        internal static string GetCodiceInternoApplicativo_Vaccinazione(int VaccinazioneId)
        {
            if (ExistVaccinazioneGUID())
            {
                Guid? IdRowGuid = GetVaccinazioneGUID(VaccinazioneId);
                if (IdRowGuid == null)
                {
                    WriteVaccinazioneGUID(VaccinazioneId, out IdRowGuid);
                    // Waits up to 20 × 250 ms = 5 s for the written GUID to be readable. The
                    // generated value is returned even if it never appears; a failed write gives "".
                    PoolingVaccinazioneGUID(VaccinazioneId, 250, 20);
                    return IdRowGuid.ToString();
                }
                else
                {
                    // An existing GUID is returned as it is, with no write.
                    return IdRowGuid.ToString();
                }
            }
            else
                return VaccinazioneId.ToString();
        }

        /// <summary>
        /// Works like the vaccination version but on EVENTI_INPS: the numeric id when the column is
        /// absent, the stored GUID, or a newly written one.
        /// </summary>
        internal static string GetCodiceInternoApplicativo_INPS(int INPSId)
        {
            if (ExistINPSGUID())
            {
                Guid? IdRowGuid = GetINPSGUID(INPSId);
                if (IdRowGuid == null)
                {
                    WriteINPSGUID(INPSId, out IdRowGuid);
                    // The wait is bounded at 20 × 250 ms, as for vaccinations. If the write
                    // failed, IdRowGuid is null and the returned text is empty.
                    PoolingINPSGUID(INPSId, 250, 20);
                    return IdRowGuid.ToString();
                }
                else
                {
                    return IdRowGuid.ToString();
                }
            }
            else
                return INPSId.ToString();
        }

        /// <summary>
        /// Chooses the internal code of a prescription. No GUID column gives the numeric id.
        /// Without a GUID, a prescription with an IUD gets the numeric id, and one without gets a
        /// new GUID that is also marked registered. With a GUID and no IUD, the GUID is returned
        /// after making sure the registered flag is set. With a GUID and an IUD, the GUID is
        /// returned only when registered, otherwise the numeric id.
        /// </summary>
        internal static string GetCodiceInternoApplicativo(int PrescriptionId, string IUD, bool Registered)
        {
            if (ExistPrescriptionGUID())
            {
                Guid? IdRowGuid = GetPrescriptionGUID(PrescriptionId);
                if (IdRowGuid == null)
                {
                    if (!String.IsNullOrEmpty(IUD))
                        return PrescriptionId.ToString();
                    else
                    {
                        WritePrescriptionGUID(PrescriptionId, out IdRowGuid);
                        // This waits up to 5 s for the GUID to read back. A failed write leaves
                        // IdRowGuid null, so the returned text is empty.
                        PoolingGUID(PrescriptionId, 250, 20);
                        return IdRowGuid.ToString();
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(IUD) )
                    {
                        // Scrivo Registrata=True se non l'ho ancora fatto
                        if (!Registered)
                        {
                            // The flag is set and then polled until it reads true, for at most 20
                            // × 250 ms.
                            WritePrescriptionRegistered(PrescriptionId);
                            PoolingRegistered(PrescriptionId, 250, 20);
                        }
                        return IdRowGuid.ToString();
                    }
                    else
                    {
                        if (Registered)
                            return IdRowGuid.ToString();
                        else
                            return PrescriptionId.ToString();
                    }
                }
            }
            else
                return PrescriptionId.ToString();
        }

        /// <summary>
        /// Reads IdRowGuid for one vaccination. Every returned row is examined and the last
        /// non-empty GUID wins, while Guid.Empty counts as "no GUID". The result is null when there
        /// is no reader, no row, no filled value, or after a logged error.
        /// </summary>
        internal static Guid? GetVaccinazioneGUID(int VaccinazioneId)
        {
            IDataReader drRead = null;
            Guid? returnValue = null;
            try
            {
                string sql = "SELECT IdRowGuid FROM EVENTI_VACCINI WHERE ID_Vaccini = @ID_Vaccini";

                string connectionString = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE);

                List<IDbDataParameter> parameters2 = new List<IDbDataParameter>();
                parameters2.Add(new OleDbParameter("@ID_Vaccini", VaccinazioneId));

                drRead = Utils.ExecuteReader(sql, connectionString, parameters2);
                if (drRead == null) return null;
                while (drRead.Read())
                {
                    Guid g = Utils.GetValueOrDefault<Guid>(drRead, "IdRowGuid");
                    if (!g.Equals(Guid.Empty))
                        returnValue = g;
                }
                return returnValue;
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
            }
            finally
            {
                if (drRead != null && !drRead.IsClosed)
                    drRead.Close();
            }
            return returnValue;
        }

        /// <summary>
        /// Reads IdRowGuid for one INPS event with the same rules: the last non-empty GUID wins,
        /// otherwise null.
        /// </summary>
        internal static Guid? GetINPSGUID(int INPSId)
        {
            IDataReader drRead = null;
            Guid? returnValue = null;
            try
            {
                string sql = "SELECT IdRowGuid FROM EVENTI_INPS WHERE Id_INPS = @Id_INPS";

                string connectionString = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE);

                List<IDbDataParameter> parameters2 = new List<IDbDataParameter>();
                parameters2.Add(new OleDbParameter("@Id_INPS", INPSId));

                drRead = Utils.ExecuteReader(sql, connectionString, parameters2);
                if (drRead == null) return null;
                while (drRead.Read())
                {
                    Guid g = Utils.GetValueOrDefault<Guid>(drRead, "IdRowGuid");
                    if (!g.Equals(Guid.Empty))
                        returnValue = g;
                }
                return returnValue;
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
            }
            finally
            {
                if (drRead != null && !drRead.IsClosed)
                    drRead.Close();
            }
            return returnValue;
        }

        /// <summary>
        /// Reads IdRowGuid for one prescription with the same rules. PoolingGUID calls it
        /// repeatedly until it returns non-null.
        /// </summary>
        internal static Guid? GetPrescriptionGUID(int PrescriptionId)
        {
            IDataReader drRead = null;
            Guid? returnValue = null;
            try
            {
                string sql = "SELECT IdRowGuid FROM EVENTI_RICETTA WHERE Id_Ricetta = @Id_Ricetta";

                string connectionString = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE);

                List<IDbDataParameter> parameters2 = new List<IDbDataParameter>();
                parameters2.Add(new OleDbParameter("@Id_Ricetta", PrescriptionId));

                drRead = Utils.ExecuteReader(sql, connectionString, parameters2);
                if (drRead == null) return null;
                while (drRead.Read())
                {
                    Guid g = Utils.GetValueOrDefault<Guid>(drRead, "IdRowGuid");
                    if (!g.Equals(Guid.Empty))
                        returnValue = g;
                }
                return returnValue;
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
            }
            finally
            {
                if (drRead != null && !drRead.IsClosed)
                    drRead.Close();
            }
            return returnValue;
        }

        /// <summary>
        /// Sets TSCLIENT_REGISTRATA to true for one prescription. A failure is only logged, so the
        /// caller's polling then runs its full length.
        /// </summary>
        internal static void WritePrescriptionRegistered(int PrescriptionId)
        {
            try
            {
                string sql = string.Format("UPDATE EVENTI_RICETTA SET TSCLIENT_REGISTRATA=@registered Where Id_Ricetta=@Id_Ricetta;"
                                          );

                string connectionString = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE);

                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                // The parameters are added in placeholder order: the flag first, then the row id.
                parameters.Add(new OleDbParameter("@registered", true));
                parameters.Add(new OleDbParameter("@Id_Ricetta", PrescriptionId));

                Utils.ExecuteNonQuery(sql, connectionString, parameters);
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
            }
        }

        /// <summary>
        /// The GUID is generated before the write; if the UPDATE fails it is logged and IdRowGuid
        /// is null.
        /// </summary>
        internal static void WriteVaccinazioneGUID(int VaccinazioneId, out Guid? IdRowGuid)
        {
            IdRowGuid = Guid.NewGuid();
            try
            {
                string sql = string.Format("UPDATE EVENTI_VACCINI SET IdRowGuid=@IdRowGuid Where ID_Vaccini=@ID_Vaccini;"
                                          );

                string connectionString = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE);

                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(new OleDbParameter("@IdRowGuid", IdRowGuid));
                parameters.Add(new OleDbParameter("@ID_Vaccini", VaccinazioneId));

                Utils.ExecuteNonQuery(sql, connectionString, parameters);
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
                IdRowGuid = null;
            }
        }

        /// <summary>
        /// Generates a GUID and stores it on the EVENTI_INPS row. If the UPDATE fails, the error is
        /// logged and IdRowGuid is set to null.
        /// </summary>
        internal static void WriteINPSGUID(int INPSId, out Guid? IdRowGuid)
        {
            IdRowGuid = Guid.NewGuid();
            try
            {
                string sql = string.Format("UPDATE EVENTI_INPS SET IdRowGuid=@IdRowGuid Where Id_INPS=@Id_INPS;"
                                          );

                string connectionString = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE);

                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(new OleDbParameter("@IdRowGuid", IdRowGuid));
                parameters.Add(new OleDbParameter("@Id_INPS", INPSId));

                Utils.ExecuteNonQuery(sql, connectionString, parameters);
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
                IdRowGuid = null;
            }
        }

        /// <summary>
        /// The GUID and the registered flag are written in one UPDATE, so a prescription that
        /// receives a GUID here is also registered; if the UPDATE fails, IdRowGuid is null.
        /// </summary>
        internal static void WritePrescriptionGUID(int PrescriptionId, out Guid? IdRowGuid)
        {
            IdRowGuid = Guid.NewGuid();
            try
            {
                // The parameter order is GUID, flag, id, matching the placeholders, because
                // binding is positional.
                string sql = string.Format("UPDATE EVENTI_RICETTA SET IdRowGuid=@IdRowGuid, TSCLIENT_REGISTRATA=@registered Where Id_Ricetta=@Id_Ricetta;"
                                          );

                string connectionString = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE);

                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(new OleDbParameter("@IdRowGuid", IdRowGuid));
                parameters.Add(new OleDbParameter("@registered", true));
                parameters.Add(new OleDbParameter("@Id_Ricetta", PrescriptionId));

                Utils.ExecuteNonQuery(sql, connectionString, parameters);
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
                IdRowGuid = null;
            }
        }

        /// <summary>
        /// Checks on every call whether EVENTI_VACCINI has the IdRowGuid column. This decides
        /// between GUID codes and numeric ids.
        /// </summary>
        internal static bool ExistVaccinazioneGUID()
        {
            return Utils.DoesFieldExist(@"EVENTI_VACCINI", @"IdRowGuid", Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE));
        }

        /// <summary>
        /// The same column check for EVENTI_INPS.
        /// </summary>
        internal static bool ExistINPSGUID()
        {
            return Utils.DoesFieldExist(@"EVENTI_INPS", @"IdRowGuid", Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE));
        }

        /// <summary>
        /// The same column check for EVENTI_RICETTA.
        /// </summary>
        internal static bool ExistPrescriptionGUID()
        {
            return Utils.DoesFieldExist(@"EVENTI_RICETTA", @"IdRowGuid", Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE));
        }

        /// <summary>
        /// Re-reads the vaccination GUID up to tentativi times and returns as soon as one is found.
        /// It sleeps attesa milliseconds after every miss, including the last. With the defaults
        /// the calling thread can block for 20 × 250 ms = 5 s, and the method reports nothing
        /// either way.
        /// </summary>
        internal static void PoolingVaccinazioneGUID(int VaccinazioneId, int attesa = 250, int tentativi = 20)
        {
            for (int i = 0; i < tentativi; i++)
            {
                var v = GetVaccinazioneGUID(VaccinazioneId);
                if (v != null) return;
                System.Threading.Thread.Sleep(attesa);
            }
        }

        /// <summary>
        /// Same loop for the INPS GUID, with the same worst-case wait of tentativi × attesa.
        /// </summary>
        internal static void PoolingINPSGUID(int INPSId, int attesa = 250, int tentativi = 20)
        {
            for (int i = 0; i < tentativi; i++)
            {
                var v = GetINPSGUID(INPSId);
                if (v != null) return;
                System.Threading.Thread.Sleep(attesa);
            }
        }

        /// <summary>
        /// Same loop for the prescription GUID. Each attempt opens a fresh reader through
        /// GetPrescriptionGUID.
        /// </summary>
        internal static void PoolingGUID(int PrescriptionId, int attesa = 250, int tentativi = 20)
        {
            for (int i = 0; i < tentativi; i++)
            {
                var v = GetPrescriptionGUID(PrescriptionId);
                if (v != null) return;
                System.Threading.Thread.Sleep(attesa);
            }
        }

        /// <summary>
        /// Reads TSCLIENT_REGISTRATA for one prescription, with the last row winning. Null means
        /// there was no reader, no row, or a logged error, so callers can tell "not registered"
        /// from "unknown".
        /// </summary>
        internal static bool? GetPrescriptionRegistered(int PrescriptionId)
        {
            IDataReader drRead = null;
            bool? returnValue = null;
            try
            {
                string sql = "SELECT TSCLIENT_REGISTRATA FROM EVENTI_RICETTA WHERE Id_Ricetta = @Id_Ricetta";

                string connectionString = Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENERE);

                List<IDbDataParameter> parameters2 = new List<IDbDataParameter>();
                parameters2.Add(new OleDbParameter("@Id_Ricetta", PrescriptionId));

                drRead = Utils.ExecuteReader(sql, connectionString, parameters2);
                if (drRead == null) return null;
                while (drRead.Read())
                {
                    bool o = Utils.GetValueOrDefault<bool>(drRead, "TSCLIENT_REGISTRATA");
                    returnValue = o;
                }
                return returnValue;
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
            }
            finally
            {
                if (drRead != null && !drRead.IsClosed)
                    drRead.Close();
            }
            return returnValue;
        }

        /// <summary>
        /// Polls the registered flag until it reads true. False and null both keep waiting, so a
        /// write that never lands costs tentativi × attesa milliseconds.
        /// </summary>
        internal static void PoolingRegistered(int PrescriptionId, int attesa = 250, int tentativi = 20)
        {
            for (int i = 0; i < tentativi; i++)
            {
                var v1 = GetPrescriptionRegistered(PrescriptionId);
                // Only a true value ends the wait early.
                if (v1 != null) {  var v2 = ((bool?)v1); if ((bool)v2) return; }                
                System.Threading.Thread.Sleep(attesa);
            }
        }

    }
}
