/*
 * Maps the current row of an IDataReader into Medico, Paziente, Esenzione and SettingsAcc model
 * objects. Columns are read by name, and stored codes are turned into model values through the
 * CodificheCC and Codifiche lookups. The caller must already have the reader on a row; the
 * converters read that row and never advance it. ConvertCodiceRegASL is the exception, since it
 * opens and closes its own reader on the RegioniASL table. Both exemption converters finish
 * through ConvertDetailsEsenzione. The region helpers build and split an ASL code whose first
 * three characters are the region part and whose remainder is the ASL number.
 */
using valvivex.Integra.Model.CustomTypes;
using valvivex.Integra.Model.Entita;
using valvivex.Integra.Model.Soggetti;
using System;
using System.Data;
using System.Data.OleDb;
using System.Collections.Generic;
using System.Windows.Forms;
using valvivex.Integra.Model.Settings;

namespace LansaRen.DALVenere
{
    /// <summary>
    /// Stateless helpers; the column names read by each converter must exist in the caller's query.
    /// </summary>
    internal static class DataAdapter
    {
        internal static Medico ConvertMedico(IDataReader reader)
        {
            Medico med = new Medico();

            // The ASL code is the three-character region code from ConvertCodiceISTATRegione
            // followed by the ASL number. For example, region 12 with ASL "201" gives "120201",
            // which ConvertCodiceRegione and ConvertCodiceISTATASL split back into 12 and "201".
            med.CodiceASL = ConvertCodiceISTATRegione(reader.GetValueOrDefault<Int32>("Id_SSNRegione")) + reader.GetValueOrDefault<string>("NumeroASL");

            if (!String.IsNullOrEmpty(reader.GetValueOrDefault<string>("CodiceFiscale")))
                med.AddID(reader.GetValueOrDefault<string>("CodiceFiscale"), CodeSystemName.MEFCF);

            // An Int32 formatted as a string is never empty, so this ID is added for every row.
            if (!String.IsNullOrEmpty(reader.GetValueOrDefault<Int32>("Id_Medico").ToString()))
                med.AddID(reader.GetValueOrDefault<Int32>("Id_Medico").ToString(), CodeSystemName.CODICEINTERNOAPPLICATIVOCC);

            if (!String.IsNullOrEmpty(reader.GetValueOrDefault<string>("NumeroConvenzioneSSN")))
                med.AddID(reader.GetValueOrDefault<string>("NumeroConvenzioneSSN"), CodeSystemName.NUMEROREGIONALEMEDICO);

            // The tax code helps find where the surname ends when the full name is not exactly two
            // words.
            string[] cog_nom = SeparaCognomeNome(reader.GetValueOrDefault<string>("CognomeNome"), reader.GetValueOrDefault<string>("CodiceFiscale"));

            med.Cognome = cog_nom[0];
            med.Nome = cog_nom[1];

            if (!String.IsNullOrEmpty(reader.GetValueOrDefault<string>("Email")))
                med.Recapiti.Add(new Recapito(reader.GetValueOrDefault<string>("Email"), RecapitoTypeName.EMAIL));

            if (!String.IsNullOrEmpty(reader.GetValueOrDefault<string>("Telefono")))
                med.Recapiti.Add(new Recapito(reader.GetValueOrDefault<string>("Telefono"), RecapitoTypeName.TELEFONOUFFICIO));

            if (!String.IsNullOrEmpty(reader.GetValueOrDefault<string>("PEC")))
                med.Recapiti.Add(new Recapito(reader.GetValueOrDefault<string>("PEC"), RecapitoTypeName.PEC));
            
            // Only the Sostituto and Collaboratore flags come from the type. Titolare and unknown
            // types leave both flags unset.
            CodificheCC.TipoMedicoEnum tipomed = CodificheCC.CodificaTipoMedico(reader.GetValueOrDefault<Int32>("Id_TipoMedico"));

            switch (tipomed)
            {
                case CodificheCC.TipoMedicoEnum.Titolare: break;
                case CodificheCC.TipoMedicoEnum.Sostituto: med.Sostituto = true; break;
                case CodificheCC.TipoMedicoEnum.Segretaria:
                case CodificheCC.TipoMedicoEnum.SegretariaDiGruppo:
                    med.Collaboratore = true; break;


                default: break;
            }

            return med;
        }

        internal static Paziente ConvertAnagraficaPaziente(IDataReader reader)
        {
            Paziente pz = new Paziente();

            // The assistance type is decoded first because it decides which code systems the
            // tax-code column is stored under.
            pz.Tipo = CodificheCC.DecodificaTipoAssistito(reader.GetValueOrDefault<string>("TIPO_RICETTA"));

            pz.AddID(reader.GetValueOrDefault<Int32>("archivio.cod_paz").ToString(), CodeSystemName.CODICEINTERNOAPPLICATIVOCC);


            // Temporarily present foreigners get the same code under both STP and MEFCF; every
            // other type gets it only as MEFCF.
            if (pz.Tipo == TipoAssistito.STP_STRANIEROTEMPORANEAMENTEPRESENTE)
            {

                pz.IDs.Add(new ID(reader.GetValueOrDefault<string>("cod_fisc"), CodeSystemName.STP));
                pz.IDs.Add(new ID(reader.GetValueOrDefault<string>("cod_fisc"), CodeSystemName.MEFCF));
            }
            else
                pz.IDs.Add(new ID(reader.GetValueOrDefault<string>("cod_fisc"), CodeSystemName.MEFCF));

            pz.Cognome = reader.GetValueOrDefault<string>("Cognome");
            pz.Nome = reader.GetValueOrDefault<string>("Nome");

            // A date equal to Utils.MinDateVB6 is treated as "no date", so DataNascita is left
            // unset.
            if (reader.GetValueOrDefault<DateTime>("Data_Nasc") != Utils.MinDateVB6)
                pz.DataNascita = reader.GetValueOrDefault<DateTime>("Data_Nasc");

            pz.CodiceASLAppartenenza = Codifiche.DecodificaAslByDescr(reader.GetValueOrDefault<string>("DESCR_ASL"));

            pz.Privato = reader.GetValueOrDefault<bool>("lPrivato");

            pz.Sesso = Codifiche.DecodificaSesso(reader.GetValueOrDefault<string>("Sesso"));


            if (reader.GetValueOrDefault<DateTime>("primascel") != Utils.MinDateVB6){

                pz.DatiSceltaRevoca.DataScelta = reader.GetValueOrDefault<DateTime>("primascel");
            }
            else
            {
                // With no first-choice date, the birth date is used; it may itself be unset if the
                // birth column held the sentinel.
                pz.DatiSceltaRevoca.DataScelta = pz.DataNascita;

            }


            // Both the VB6 sentinel and DateTime.MinValue count as "no revocation".
            if (reader.GetValueOrDefault<DateTime>("data_rev") != Utils.MinDateVB6
                && reader.GetValueOrDefault<DateTime>("data_rev") != DateTime.MinValue)
            {
                pz.DatiSceltaRevoca.DataRevoca = reader.GetValueOrDefault<DateTime>("data_rev");
            }


            pz.DatiSceltaRevoca.MotivoRevoca = Codifiche.DecodificaMotivoRevocaByCode(reader.GetValueOrDefault<string>("motivo_rev"));

            // The comune objects are always created, so callers get a non-null ComuneNascita and
            // ComuneResidenza even when every source column is blank.
            pz.ComuneNascita = new Comune();

            if (!String.IsNullOrEmpty(reader.GetValueOrDefault<string>("luogo_nas")))
                pz.ComuneNascita = Codifiche.DecodificaNomeComune(reader.GetValueOrDefault<string>("luogo_nas"));

            pz.ComuneResidenza = new Comune();

            if (!String.IsNullOrEmpty(reader.GetValueOrDefault<string>("Citta")))
            {
                string Codice = CodificheCC.CodificaCodiceIstat(reader.GetValueOrDefault<string>("Citta"));
                // The ISTAT ID is added only when the city name resolves to a code; the raw city
                // name becomes its display name.
                if (!String.IsNullOrEmpty(Codice))
                    pz.ComuneResidenza.IDs.Add(new ID(Codice, CodeSystemName.ISTATCOMUNI, reader.GetValueOrDefault<string>("Citta")));
            }

            if (!String.IsNullOrEmpty(reader.GetValueOrDefault<string>("Prov")))
                pz.ComuneResidenza.Provincia = reader.GetValueOrDefault<string>("Prov");

            if (!String.IsNullOrEmpty(reader.GetValueOrDefault<string>("Cap")))
                pz.ComuneResidenza.CAP = reader.GetValueOrDefault<string>("Cap");

            pz.IndirizzoResidenza = reader.GetValueOrDefault<string>("Indirizzo");

            if (!String.IsNullOrEmpty(reader.GetValueOrDefault<string>("Telefono")))
                pz.Recapiti.Add(new Recapito(reader.GetValueOrDefault<string>("Telefono"), RecapitoTypeName.TELEFONORESIDENZA));

            if (!String.IsNullOrEmpty(reader.GetValueOrDefault<string>("num_cell")))
                pz.Recapiti.Add(new Recapito(reader.GetValueOrDefault<string>("num_cell"), RecapitoTypeName.TELEFONOCELLULARE));

            if (!String.IsNullOrEmpty(reader.GetValueOrDefault<string>("E-mail")))
                pz.Recapiti.Add(new Recapito(reader.GetValueOrDefault<string>("E-mail"), RecapitoTypeName.EMAIL));

            return pz;
        }

        /// <summary>
        /// Builds an exemption from a prescription-side row. tipo selects how Id_TblEsenzione is
        /// decoded, and CodEseStampa, when given, is the catalogue code with the row description as
        /// its display name.
        /// </summary>
        internal static Esenzione ConvertEsenzione(IDataReader reader, CodificheCC.TipoPrescrizioneEnum tipo = CodificheCC.TipoPrescrizioneEnum.Sconosciuta, string CodEseStampa = "")
        {
            Esenzione ese = null;
            Problema problema;
			string codice_icd9 = string.Empty;
            string codice_ese = CodificheCC.DecodificaCodiceEsenzione(reader.GetValueOrDefault<Int32>("Id_TblEsenzione"), tipo);

            // Some decoded values are markers rather than codes, meaning the real code is built
            // from other columns. #Q# joins the national code with the ICD9-CM code. #P# takes the
            // ICD9-CM code if one is found. #N# takes the authorisation number. #NE# takes the
            // authorisation number, or the national code when that is empty.
            switch (codice_ese)
            {
                case "#Q#":
                    codice_icd9 = CodificheCC.GetCodeICD9CM(reader.GetValueOrDefault<Int32>("Id_ICD"));
                    // The inner Trim strips the national code before concatenation; the outer one
                    // handles an empty ICD9 code.
                    codice_ese = (reader.GetValueOrDefault<string>("CodicessnNazionale").Trim() + codice_icd9).Trim();
                    break;
                case "#P#":
                    codice_icd9 = CodificheCC.GetCodeICD9CM(reader.GetValueOrDefault<Int32>("Id_ICD"));
                    if (codice_icd9 != string.Empty)
                        codice_ese = codice_icd9;
                    break;
                case "#N#":
                    codice_ese = reader.GetValueOrDefault<string>("NumeroAutorizzazione");
                    break;
                case "#NE#":
                    codice_ese = reader.GetValueOrDefault<string>("NumeroAutorizzazione");
                    if (codice_ese == string.Empty) 
                        codice_ese = reader.GetValueOrDefault<string>("CodicessnNazionale").Trim();
                    break;
                default:
                    break;
            }

            // If the marker path produced nothing, the code is decoded again with the Sconosciuta
            // prescription type.
            if (codice_ese == string.Empty)
                codice_ese = CodificheCC.DecodificaCodiceEsenzione(reader.GetValueOrDefault<Int32>("Id_TblEsenzione"), CodificheCC.TipoPrescrizioneEnum.Sconosciuta);

            // The catalogue ID is created even when CodEseStampa is empty; only its display name
            // is skipped in that case.
            ese = new Esenzione(CodEseStampa, CodeSystemName.CATALOGOREGIONALEESENZIONI);

            ese.AddID(codice_ese, CodeSystemName.CODIFICAREGIONALEESENZIONI);

            if (CodEseStampa != string.Empty)
                ese.IDs.GetIDbyCodeSystem(CodeSystemName.CATALOGOREGIONALEESENZIONI).DisplayName = reader.GetValueOrDefault<string>("DESCRIZIONE");
            ese.IDs.GetIDbyCodeSystem(CodeSystemName.CODIFICAREGIONALEESENZIONI).DisplayName = reader.GetValueOrDefault<string>("DESCRIZIONE");


            // Id_TblEsenzione is stored as the internal ID. ConvertDetailsEsenzione later also
            // adds cod_pat under the same code system.
            ese.AddID(reader.GetValueOrDefault<Int32>("Id_TblEsenzione").ToString(), CodeSystemName.CODICEINTERNOAPPLICATIVOCC, "");

            // This value does not last: ConvertDetailsEsenzione, called below, reassigns
            // Provenienza from the sProvenienza column.
            ese.Provenienza = CodificheCC.CodificaProvenienzaEsenzione(reader.GetValueOrDefault<string>("Provenienza"));

            ese.NumeroAutorizzazione = reader.GetValueOrDefault<string>("NumeroAutorizzazione");

            problema = CodificheCC.DecodificaProblema(reader.GetValueOrDefault<Int32>("Id_ICD"));

            if (problema != null)
                ese.Problema = problema;


            ese = ConvertDetailsEsenzione(reader, ese);

            return ese;
        }

        /// <summary>
        /// Returns a list with at most one exemption. The list is empty when cod_pat does not
        /// decode to an exemption code under the "16" table argument.
        /// </summary>
        internal static List<Esenzione> ConvertEsenzionePaziente(IDataReader reader)
        {
            List<Esenzione> esenzioni = new List<Esenzione>();
            Esenzione esenzione = null;
            Problema problema = null;
            Int32 cod_patVenere = reader.GetValueOrDefault<Int32>("cod_pat");
            string codice_ese = Codifiche.DecodificaCodiceInternoEsenzione(cod_patVenere, "16");

            if (!String.IsNullOrEmpty(codice_ese))
            {
                problema = Codifiche.DecodificaProblemaEsenzione(codice_ese);

                esenzione = new Esenzione(codice_ese, CodeSystemName.CATALOGOREGIONALEESENZIONI);

                esenzione.IDs.GetIDbyCodeSystem(CodeSystemName.CATALOGOREGIONALEESENZIONI).DisplayName = Codifiche.DecodificaEsenzione(codice_ese, "16");

                if (problema != null)
                    esenzione.Problema = problema;

                esenzioni.Add(ConvertDetailsEsenzione(reader, esenzione));
            }

            return esenzioni;
        }

        /// <summary>
        /// Shared finishing step for both exemption converters. It mutates and returns the same
        /// instance, so the row must also expose cod_pat, dInizioValidita, Scadenza and
        /// sProvenienza.
        /// </summary>
        private static Esenzione ConvertDetailsEsenzione(IDataReader reader, Esenzione esenzione)
        {
            esenzione.AddID(reader.GetValueOrDefault<Int32>("cod_pat").ToString(), CodeSystemName.CODICEINTERNOAPPLICATIVOCC);

            // Validity dates are set only when they are neither the VB6 sentinel nor
            // DateTime.MinValue; otherwise the object keeps its own default.
            if (reader.GetValueOrDefault<DateTime>("dInizioValidita") != Utils.MinDateVB6 
                && reader.GetValueOrDefault<DateTime>("dInizioValidita") != DateTime.MinValue)
            {
                esenzione.InizioValidita = reader.GetValueOrDefault<DateTime>("dInizioValidita");
            }

            if (reader.GetValueOrDefault<DateTime>("Scadenza") != Utils.MinDateVB6 
                && reader.GetValueOrDefault<DateTime>("Scadenza") != DateTime.MinValue)
            {
                esenzione.Scadenza = reader.GetValueOrDefault<DateTime>("Scadenza");
            }

            // Only the exact value "REGIONE" gives Regionale; null, any other text or a different
            // casing gives Nazionale.
            if (reader.GetValueOrDefault<string>("sProvenienza")!=null)
            {
                if (reader.GetValueOrDefault<string>("sProvenienza") == "REGIONE")
                    esenzione.Provenienza = ProvenienzaEsenzione.Regionale;
                else
                    esenzione.Provenienza = ProvenienzaEsenzione.Nazionale;
            }
            else
                esenzione.Provenienza = ProvenienzaEsenzione.Nazionale;
            return esenzione;
        }

        /// <summary>
        /// Pads a region number to three characters, with the zero placed by size. For example, 5
        /// gives "050", 12 gives "120" and 21 gives "021". Three or more digits give "", and so do
        /// 10 or 20, because Id &gt; 20 decides the side of the padding.
        /// </summary>
        internal static string ConvertCodiceISTATRegione(Int32 Id)
        {
            string temp = Id.ToString();
            string result = "";
            if (temp.Length == 1)
            {
                result = "0" + temp + "0";
            }
            else if (temp.Length == 2)
            {
                if (Id > 20)
                    result = "0" + temp;
                else
                    result = temp + "0";
            }            
            return result;
        }

        /// <summary>
        /// Looks up the active RegioniASL row for a composite ASL code. For example, "050201"
        /// queries region "05" and ISTAT ASL "201". Returns that row's CodRegASL, or "" when no row
        /// matches or the query throws (the exception is logged).
        /// </summary>
        internal static string ConvertCodiceRegASL(string CodiceASL)
        {
            IDataReader reader = null;
            // These conversions sit outside the try, so a malformed CodiceASL throws to the caller
            // instead of returning "".
            string CodiceRegione = ConvertCodiceRegione(CodiceASL).ToString("00");
            string CodISTATASL = ConvertCodiceISTATASL(CodiceASL);
            try
            {
                string query = "SELECT * FROM RegioniASL WHERE Left(RegioniASL.CodRegASL,2)=@CodRegione AND RegioniASL.CodISTAT=@CodISTATASL AND RegioniASL.EleAtt='S';";



                // OleDb binds parameters by position, so this list must keep the order in which
                // the placeholders appear in the query.
                List<IDbDataParameter> paramList = new List<IDbDataParameter>()
                {
                    new OleDbParameter("@CodRegione", CodiceRegione),
                    new OleDbParameter("@CodISTATASL", CodISTATASL)
                };

                reader = Utils.ExecuteReader(query, Utils.GetConnectionString(Utils.TipoDbVenere.VDB_VENWORK), paramList);
                string result = "";
                // Only the first matching row is used.
                if (reader.Read())
                {
                    result = reader.GetValueOrDefault<string>("CodRegASL");
                }
                return result;
            }
            catch (Exception ex)
            {
                ex.ErrorLogger();
            }
            finally
            {
                // The finally block also runs after the return inside try, so the reader is closed
                // on every path.
                if (reader != null && !reader.IsClosed)
                    reader.Close();
            }

            return "";
        }

        internal static string ConvertCodiceISTATASL(string CodiceASL)
        {
            // Drops the three-character region prefix and keeps the ASL number, e.g. "050201"
            // gives "201".
            string result = CodiceASL.Remove(0, 3);
            return result;
        }

        /// <summary>
        /// Reverses ConvertCodiceISTATRegione from the first three characters. "050" gives 5, "021"
        /// gives 21, and "120" gives 12 (leading non-zero: the first two digits are kept).
        /// </summary>
        internal static Int32 ConvertCodiceRegione(string CodiceASL)
        {
            string temp = CodiceASL.Remove(3);
            Int32 result;
            if (temp[0].ToString() == "0")
            {
                if (temp[2].ToString() == "0")
                    result = Int32.Parse(temp[1].ToString());
                else
                    result = Int32.Parse(temp.ToString());
            }
            else 
            {
                temp = temp.Remove(2);
                result = Int32.Parse(temp);
            }
            return result;
        }

        /// <summary>
        /// Returns {surname, name}, upper-cased and trimmed. Both arguments must be non-null,
        /// because ToUpper runs before any try.
        /// </summary>
        internal static string[] SeparaCognomeNome(string CognomeNome, string CodiceFiscale = "")
        {
            string cognome = "";
            string nome = "";

            CognomeNome = CognomeNome.ToUpper();
            CodiceFiscale = CodiceFiscale.ToUpper();

            string[] CognomeNomeArray = CognomeNome.Split(' ');

            // Exactly two space-separated words are taken as surname then name.
            if (CognomeNomeArray.Length == 2)
            {
                cognome = CognomeNomeArray[0];
                nome = CognomeNomeArray[1];
            }
            else
            {
                try
                {
                    // Uses the tax code's second and third surname letters, then a space, then the
                    // first name-code letter. For "DE ROSSI MARIO" with code "DRSMRA…", R is at 3,
                    // S at 5, the space at 8 and M at 9. That gives "DE ROSSI" and " MARIO", which
                    // is trimmed to "MARIO".
                    if (CodiceFiscale != string.Empty)
                    {
                        Int32 numlett = 0;
                        numlett = CognomeNome.IndexOf(CodiceFiscale[1]);
                        numlett = CognomeNome.IndexOf(CodiceFiscale[2], numlett + 1);
                        numlett = CognomeNome.IndexOf(' ', numlett + 1);
                        numlett = CognomeNome.IndexOf(CodiceFiscale[3], numlett + 1);
                        // numlett - 1 puts the split at the space before the matched name letter,
                        // so the name keeps its first letter.
                        cognome = CognomeNome.Substring(0, numlett - 1);
                        nome = CognomeNome.Substring(numlett - 1);
                    }
                }
                catch (Exception)
                {
                    // A search miss gives -1 and makes Substring throw; a tax code shorter than
                    // four characters also throws. In both cases the first two words are used, or
                    // both parts stay empty when there are fewer than two words.
                    if (CognomeNomeArray.Length >= 2)
                    {
                        cognome = CognomeNomeArray[0];
                        nome = CognomeNomeArray[1];
                    }
                }
            }

            string[] CognomeNomeOut = { cognome.Trim(), nome.Trim() };
            return CognomeNomeOut;
        }

        /// <summary>
        /// Builds the reminder-printer settings from a printer row. The copy count is always "1",
        /// and the orientation byte goes through CodificheCC.IsLandScape.
        /// </summary>
        internal static SettingsAcc ConvertPrinter(IDataReader reader)
        {
            try
            {
                SettingsAcc pr = new SettingsAcc();

                pr.Scope = "PRINTERSETTINGSPROMEMORIA";

                pr.Slots.Add(new Slot("stPromCopies", "1"));

                pr.Slots.Add(new Slot("stPromPaperSize", reader.GetValueOrDefault<string>("FoglioNome")));

                pr.Slots.Add(new Slot("stPromPaperSource", reader.GetValueOrDefault<string>("CassettoNome")));

                pr.Slots.Add(new Slot("stPromPrinterName", reader.GetValueOrDefault<string>("StampanteNome")));

                pr.Slots.Add(new Slot("stPromIsLandscape", CodificheCC.IsLandScape(reader.GetValueOrDefault<Byte>("FoglioOrientamento")))); 
            
                return pr;
            }
            catch (Exception)
            {
                // Any failure while reading columns yields a new SettingsAcc without the scope or
                // slots set above.
                return new SettingsAcc(); 
            }
 
        }
    }
}
