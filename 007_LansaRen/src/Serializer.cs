/*
 * Exposes a COM-creatable facade whose methods mostly fetch medical, patient, prescription,
 * vaccination and certificate data through the DAL and return it as XML strings, logging each
 * non-null result through Utils.LoggerXML under the method's own name. SetCurrentUser writes the
 * doctor id and the user's database folder into static Utils fields, so that state is shared by
 * the whole process rather than held per Serializer instance. A second group takes XML text from
 * the caller, deserializes it with DataContractSerializer into ID or IntegraResponse, and returns
 * one field, mapping any exception to an empty string. The verification methods normalise codes
 * through CodificheCC before handing them to BloccoPrescrittivo. GetPatientSummary builds a
 * complete CartellaClinicaPaziente from many DAL queries and returns it serialized.
 */
using System;
using System.Text;
using System.IO;

using System.Xml;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

using valvivex.Integra.Model;
using valvivex.Integra.Model.AttiClinici;
using valvivex.Integra.Model.AttiClinici.Partecipanti;
using valvivex.Integra.Model.AttiClinici.Prescrizione;
using valvivex.Integra.Model.Entita;
using valvivex.Integra.Model.Soggetti;

using LansaRen.DALVenere;
using LansaRen.Helpers;
using LansaRen.Models;
namespace LansaRen
{
    /// <summary>
    /// These attributes register the class under the ProgId "IntegraLansaRen" and generate a dual
    /// class interface, so COM clients can bind either early or late to every public method below.
    /// </summary>
    [ComVisible(true)]
    [ComSourceInterfaces(typeof(ISerializer))]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("IntegraLansaRen")]
    public class Serializer : ISerializer
    {
        #region Costruttori
        /// <summary>
        /// COM activation needs a public parameterless constructor; the instance holds no state of
        /// its own, because user context lives in the static Utils fields.
        /// </summary>
        public Serializer()
        {
        }
        #endregion

        #region Common
        /// <summary>
        /// Returns false instead of throwing when the database path lookup fails. IdMedico is
        /// assigned first, so on failure it already holds the new id while FolderDBUser keeps its
        /// previous value.
        /// </summary>
        public bool SetCurrentUser(int UserId)
        {
            try
            {
                Utils.IdMedico = UserId;
                Utils.FolderDBUser = DAL.GetPathDBUser(UserId);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        public string GetMedico(int UserId)
        {
            // The result of ToXmlString is checked for null, but a null result is returned to the
            // caller unchanged, unlike the vaccination methods, which turn null into an empty
            // string.
            string res = DAL.GetMedico(UserId).ToXmlString();
            if (res != null) Utils.LoggerXML("GetMedico", res);
            return res;
        }
        public string GetPaziente(int PatientId)
        {
            string res = DAL.GetPaziente(PatientId).ToXmlString();
            if (res != null) Utils.LoggerXML("GetPaziente", res);
            return res;
        }
        public Guid? GetPrescriptionGUID(int value)
        {
            return DAL.GetPrescriptionGUID(value);
        }
        /// <summary>
        /// The out parameter is forwarded directly, so whatever value the DAL assigns is what the
        /// COM caller receives.
        /// </summary>
        public void WritePrescriptionGUID(int PrescriptionId, out Guid? IdRowGuid)
        {
            DAL.WritePrescriptionGUID(PrescriptionId, out IdRowGuid);
        }
        public bool ExistPrescriptionGUID()
        {
            return DAL.ExistPrescriptionGUID();
        }
        #endregion

        #region GENERALI

        public string RegistraPrescrizione(int OwnerId, int UserId, int PatientId, int PrescriptionId)
        {
            // Loading with null print flags and empty print-code and extra-info strings matches
            // what the delete hooks below use.
            Prescrizione prescrizione = DAL.GetPrescrizione(OwnerId, UserId, PatientId, PrescriptionId, null, null, null, "", "");
            // Only prescriptions flagged SSN go through the SIST check. It runs before either
            // serialization, so the logged and returned XML both reflect the object after the
            // check.
            if (prescrizione != null && prescrizione.SSN) BloccoPrescrittivo.VerificaPrescrizioneSIST(prescrizione);
            if (prescrizione != null) Utils.LoggerXML("RegistraPrescrizione", prescrizione.ToXmlString());
            // A missing prescription yields an empty string, and ToXmlString is evaluated a second
            // time for the return value.
            return prescrizione == null ? string.Empty : prescrizione.ToXmlString();
        }
        public string GetCertificatoINPS(int OwnerId, int UserId, int PatientId, int INPSId)
        {
            string res = DAL.GetCertificatoINPS(OwnerId, UserId, PatientId, INPSId).ToXmlString();
            if (res != null) Utils.LoggerXML("GetCertificatoINPS", res);
            return res;
        }
        public string GetCertificatoINAIL(int OwnerId, int UserId, int PatientId, int INAILId)
        {
            string res = DAL.GetCertificatoINAIL(OwnerId, UserId, PatientId, INAILId).ToXmlString();
            if (res != null) Utils.LoggerXML("GetCertificatoINAIL", res);
            return res;
        }
        public string RegistraVaccinazionePre(int OwnerId, int UserId, int PatientId, int VaccinazioneId)
        {
            // All six vaccination hooks, Pre and Post, register, delete and modify, run the same
            // query and differ only in the log title. Each returns the current stored state of the
            // vaccination, or an empty string when serialization gives null.
            string ret = DAL.GetVaccinazione(OwnerId, UserId, PatientId, VaccinazioneId).ToXmlString();
            if (ret != null) Utils.LoggerXML("RegistraVaccinazionePre", ret);
            return ret == null ? string.Empty : ret;
        }
        public string RegistraVaccinazionePost(int OwnerId, int UserId, int PatientId, int VaccinazioneId)
        {
            string ret = DAL.GetVaccinazione(OwnerId, UserId, PatientId, VaccinazioneId).ToXmlString();
            if (ret != null) Utils.LoggerXML("RegistraVaccinazionePost", ret);
            return ret == null ? string.Empty : ret;
        }
        public string EliminaVaccinazionePre(int OwnerId, int UserId, int PatientId, int VaccinazioneId)
        {
            string ret = DAL.GetVaccinazione(OwnerId, UserId, PatientId, VaccinazioneId).ToXmlString();
            if (ret != null) Utils.LoggerXML("EliminaVaccinazionePre", ret);
            return ret == null ? string.Empty : ret;
        }
        public string EliminaVaccinazionePost(int OwnerId, int UserId, int PatientId, int VaccinazioneId)
        {
            string ret = DAL.GetVaccinazione(OwnerId, UserId, PatientId, VaccinazioneId).ToXmlString();
            if (ret != null) Utils.LoggerXML("EliminaVaccinazionePost", ret);
            return ret == null ? string.Empty : ret;
        }
        public string ModificaVaccinazionePre(int OwnerId, int UserId, int PatientId, int VaccinazioneId)
        {
            string ret = DAL.GetVaccinazione(OwnerId, UserId, PatientId, VaccinazioneId).ToXmlString();
            if (ret != null) Utils.LoggerXML("ModificaVaccinazionePre", ret);
            return ret == null ? string.Empty : ret;
        }
        public string ModificaVaccinazionePost(int OwnerId, int UserId, int PatientId, int VaccinazioneId)
        {
            string ret = DAL.GetVaccinazione(OwnerId, UserId, PatientId, VaccinazioneId).ToXmlString();
            if (ret != null) Utils.LoggerXML("ModificaVaccinazionePost", ret);
            return ret == null ? string.Empty : ret;
        }
        /// <summary>
        /// Keys in a StringDictionary are case-insensitive and stored in lower case. Add throws on
        /// a duplicate key, which cannot happen here because the five keys are distinct literals.
        /// </summary>
        public string GetApplicationStartParameter(string applicationCode, string codiceRegionaleMedico, string codiceFiscaleMedico, string versioneCatalogo, string versioneApplicativo)
        {
            // Response dictionary
            StringDictionary response = new StringDictionary();

            // Aggiungo il codice applicazione
            response.Add("appcode", applicationCode);

            // Aggiungo i dati del medico
            response.Add("regcode", codiceRegionaleMedico);
            response.Add("cfmedico", codiceFiscaleMedico);

            // Aggiungo la versione del catalogo Regionale
            response.Add("versionecatalogoprestazioni", versioneCatalogo);

            // Versione Applicativo
            response.Add("aisversion", versioneApplicativo);

            // Restituisco la risposta serializzata
            DataContractSerializer serializer = new DataContractSerializer(typeof(StringDictionary));
            StringBuilder output = new StringBuilder();
            // An XmlWriter built over a StringBuilder writes a declaration with encoding utf-16.
            // The using block must close before ToString so the writer flushes everything into
            // output.
            using (XmlWriter writer = XmlWriter.Create(output))
            {
                serializer.WriteObject(writer, response);
            }

            // Restituisco la stringa
            string ret = output.ToString();
            // StringBuilder.ToString never returns null, so this log call always runs.
            if (ret != null) Utils.LoggerXML("GetApplicationStartParameter", ret);
            return ret;
        }
        /// <summary>
        /// Serializes a lone bool in data-contract form, a boolean element in the Microsoft
        /// serialization namespace holding true or false. Unlike its neighbours, it writes nothing
        /// to the log.
        /// </summary>
        public string GetFirmaeInvioParameter(bool value)
        {
            // Serializzo la reponse
            DataContractSerializer serializer = new DataContractSerializer(typeof(bool));
            StringBuilder output = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(output))
            {
                // Passing the bool as object boxes it, and the serializer was built for
                // typeof(bool), so the root element matches.
                serializer.WriteObject(writer, value);
            }

            // Restituisco la stringa
            string ret = output.ToString();
            return ret;
        }

        #endregion

        #region Integrazioni CCBASIC
        /// <summary>
        /// The argument is the XML text of a serialized ID data contract, not a numeric key.
        /// Malformed XML, a wrong root element or a type mismatch all end in the catch and yield an
        /// empty string, while a valid ID with a null Code returns null.
        /// </summary>
        public string GetCodeByID(string id)
        {
            try
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(ID));
                MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(id));
                ID resultID = (ID)serializer.ReadObject(stream);
                return resultID.Code;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Same parsing as GetCodeByID, but returns DisplayName, with the same empty-string result
        /// on any parse failure.
        /// </summary>
        public string GetDisplayNameByID(string id)
        {
            try
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(ID));
                MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(id));
                ID resultID = (ID)serializer.ReadObject(stream);
                return resultID.DisplayName;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
        public string GetCodMedCCBASIC(int IDutente, string CF)
        {
            string CodMedCcBasic = string.Empty;
            try
            {
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
            }
            return CodMedCcBasic;
        }
        /// <summary>
        /// The Pre and Post register hooks are identical apart from the log title: both pass the
        /// print exemption code and leave the three print flags null.
        /// </summary>
        public string RegistraPrescrizionePre(int OwnerId, int UserId, int PatientId, int PrescriptionId, string CodEseStampa)
        {
            Prescrizione prescrizione =
                DAL.GetPrescrizione(OwnerId, UserId, PatientId, PrescriptionId, null, null, null, CodEseStampa, "");
            if (prescrizione != null) Utils.LoggerXML("RegistraPrescrizionePre", prescrizione.ToXmlString());
            return prescrizione == null ? string.Empty : prescrizione.ToXmlString();
        }
        public string RegistraPrescrizionePost(int OwnerId, int UserId, int PatientId, int PrescriptionId, string CodEseStampa)
        {
            Prescrizione prescrizione =
                DAL.GetPrescrizione(OwnerId, UserId, PatientId, PrescriptionId, null, null, null, CodEseStampa, "");
            if (prescrizione != null) Utils.LoggerXML("RegistraPrescrizionePost", prescrizione.ToXmlString());
            return prescrizione == null ? string.Empty : prescrizione.ToXmlString();
        }
        /// <summary>
        /// The print hooks are the only callers that forward all three flags and the extra print
        /// information, which reach the DAL exactly as given.
        /// </summary>
        public string StampaPrescrizionePre(int OwnerId, int UserId, int PatientId, int PrescriptionId, bool biffaR, bool BiffaN, bool DPC, string CodEseStampa, string AltreInfoRicettaStampa)
        {
            Prescrizione prescrizione =
                LansaRen.DALVenere.DAL.GetPrescrizione(OwnerId, UserId, PatientId, PrescriptionId, biffaR, BiffaN, DPC, CodEseStampa, AltreInfoRicettaStampa);
            if (prescrizione != null) Utils.LoggerXML("StampaPrescrizionePre", prescrizione.ToXmlString());
            return prescrizione == null ? string.Empty : prescrizione.ToXmlString();
        }
        public string StampaPrescrizionePost(int OwnerId, int UserId, int PatientId, int PrescriptionId, bool biffaR, bool BiffaN, bool DPC, string CodEseStampa, string AltreInfoRicettaStampa)
        {
            Prescrizione prescrizione =
                LansaRen.DALVenere.DAL.GetPrescrizione(OwnerId, UserId, PatientId, PrescriptionId, biffaR, BiffaN, DPC, CodEseStampa, AltreInfoRicettaStampa);
            if (prescrizione != null) Utils.LoggerXML("StampaPrescrizionePost", prescrizione.ToXmlString());
            return prescrizione == null ? string.Empty : prescrizione.ToXmlString();
        }
        /// <summary>
        /// Same DAL call as RegistraPrescrizione, but without the SIST check, so even SSN
        /// prescriptions are serialized as loaded.
        /// </summary>
        public string EliminaPrescrizionePre(int OwnerId, int UserId, int PatientId, int PrescriptionId)
        {
            Prescrizione prescrizione =
                DAL.GetPrescrizione(OwnerId, UserId, PatientId, PrescriptionId, null, null, null, "", "");
            if (prescrizione != null) Utils.LoggerXML("EliminaPrescrizionePre", prescrizione.ToXmlString());
            return prescrizione == null ? string.Empty : prescrizione.ToXmlString();
        }
        public string EliminaPrescrizionePost(int OwnerId, int UserId, int PatientId, int PrescriptionId)
        {
            Prescrizione prescrizione = DAL.GetPrescrizione(OwnerId, UserId, PatientId, PrescriptionId, null, null, null, "", "");
            if (prescrizione != null) Utils.LoggerXML("EliminaPrescrizionePost", prescrizione.ToXmlString());
            return prescrizione == null ? string.Empty : prescrizione.ToXmlString();
        }
        /// <summary>
        /// The modify hooks forward the flags and the exemption code but always pass an empty
        /// extra-information string.
        /// </summary>
        public string ModificaPrescrizionePre(int OwnerId, int UserId, int PatientId, int PrescriptionId, bool biffaR, bool BiffaN, bool DPC, string CodEseStampa)
        {
            Prescrizione prescrizione =
                DAL.GetPrescrizione(OwnerId, UserId, PatientId, PrescriptionId, biffaR, BiffaN, DPC, CodEseStampa, "");
            if (prescrizione != null) Utils.LoggerXML("ModificaPrescrizionePre", prescrizione.ToXmlString());
            return prescrizione == null ? string.Empty : prescrizione.ToXmlString();
        }
        public string ModificaPrescrizionePost(int OwnerId, int UserId, int PatientId, int PrescriptionId, bool biffaR, bool BiffaN, bool DPC, string CodEseStampa)
        {
            Prescrizione prescrizione =
                DAL.GetPrescrizione(OwnerId, UserId, PatientId, PrescriptionId, biffaR, BiffaN, DPC, CodEseStampa, "");
            if (prescrizione != null) Utils.LoggerXML("ModificaPrescrizionePost", prescrizione.ToXmlString());
            return prescrizione == null ? string.Empty : prescrizione.ToXmlString();
        }
        #endregion

        #region Prestazioni Specialistiche
        /// <summary>
        /// Any missing piece, whether bad XML, null Messages, a slot not found or a null value,
        /// raises an exception that the catch turns into an empty string. Otherwise the slot value
        /// comes back without leading or trailing whitespace.
        /// </summary>
        public string GetMessage(string IntegraResponse, string Slot)
        {
            try
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(IntegraResponse));
                MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(IntegraResponse));
                IntegraResponse intResponse = (IntegraResponse)serializer.ReadObject(stream);
                return intResponse.Messages.GetBySlotName(Slot).Valore.Trim();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Each AppendLine adds a newline, so every key, comma, value and separator sits on its own
        /// line. For errors (A,x) and (B,y) the result is the lines A , x | B , y, with the pipe
        /// only between entries. No errors gives an empty string.
        /// </summary>
        public string GetErrors(string IntegraResponse, string Slot)
        {
            try
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(IntegraResponse));
                MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(IntegraResponse));
                IntegraResponse intResponse = (IntegraResponse)serializer.ReadObject(stream);
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < intResponse.Errors.Count; i++)
                {
                    Slot slot = intResponse.Errors[i];
                    builder.AppendLine(slot.Chiave);
                    builder.AppendLine(",");
                    builder.AppendLine(slot.Valore);
                    // Comparing i + 1 with Count keeps a separator from following the last entry.
                    if ((i + 1) != intResponse.Errors.Count)
                        builder.AppendLine("|");
                }
                return builder.ToString();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// There are three possible results: "true" only when Result is exactly "0", "false" for
        /// any other value including null, and an empty string when the XML cannot be parsed.
        /// </summary>
        public string GetResult(string IntegraResponse)
        {
            try
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(IntegraResponse));
                MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(IntegraResponse));
                IntegraResponse intResponse = (IntegraResponse)serializer.ReadObject(stream);
                return (intResponse.Result == "0") ? "true" : "false";
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
        #endregion

        #region Stampante
        public string GetPrinterSettings(int UserId)
        {
            // Follows the GetMedico pattern: serialize, log when non-null, and return the XML or
            // null.
            string result = DAL.GetPrinterSettings(UserId).ToXmlString();
            if (result != null) Utils.LoggerXML("GetPrinterSettings", result);
            return result;
        }
        #endregion

        #region Verifiche
        /// <summary>
        /// Exceptions from normalisation are logged and reported as an empty string, so callers
        /// cannot tell a failure from a code that normalises to empty.
        /// </summary>
        public string NormalizzaCodicePrestazione(string codice)
        {
            string result;
            try
            {
                result = CodificheCC.NormalizedCodicePrestazione(codice);
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
                return string.Empty;
            }

            return result;
        }
        /// <summary>
        /// A lookup failure is logged and returns false, which looks the same to the caller as a
        /// service that is not in the regional catalogue.
        /// </summary>
        public bool IsPrestazioneCatalogoRegionale(int IdPrestazione)
        {
            bool result;
            try
            {
                result = CodificheCC.IsPrestazioneCatalogoRegionale(IdPrestazione);
            }
            catch (Exception ex)
            {
                Utils.ErrorLogger(ex);
                return false;
            }

            return result;
        }
        /// <summary>
        /// Only the exemption code is normalised, while the ATC code goes through as given. These
        /// Verifica methods do not catch, so a normalisation or lookup exception reaches the COM
        /// caller as a failed HRESULT.
        /// </summary>
        public bool VerificaBloccoFarmaco(string codiceEsenzione, string ATC)
        {
            bool result = false;
            result = BloccoPrescrittivo.VerificaBloccoFarmaco(
                CodificheCC.NormalizedCodiceEsenzione(codiceEsenzione),
                ATC);
            
            return result;
        }
        /// <summary>
        /// Both codes are normalised before the check, so callers may pass them in any form
        /// CodificheCC accepts.
        /// </summary>
        public bool VerificaBloccoSpecialistica(string codiceEsenzione, string codicePrestazione)
        {
            bool result = false;
            result = BloccoPrescrittivo.VerificaBloccoSpecialistica(
                CodificheCC.NormalizedCodiceEsenzione(codiceEsenzione),
                CodificheCC.NormalizedCodicePrestazione(codicePrestazione));
            return result;
        }
        /// <summary>
        /// Same check as VerificaBloccoSpecialistica, except that the service code goes through
        /// unnormalised, so it must already be in the form BloccoPrescrittivo expects.
        /// </summary>
        public bool VerificaBloccoSpecialisticaCatalogoRegionale(string codiceEsenzione, string codicePrestazione)
        {
            bool result = false;
            result = BloccoPrescrittivo.VerificaBloccoSpecialistica(
                CodificheCC.NormalizedCodiceEsenzione(codiceEsenzione),
                codicePrestazione);
            return result;
        }
        #endregion

        #region IIS
        public void ErrorLogger(string message)
        {
            // The message is wrapped in an Exception that is never thrown, so the logged exception
            // carries no stack trace.
            Utils.ErrorLogger(new Exception(message));
        }
        public void MessageLogger(string title, string message)
        {
            // Caller-supplied entries go to the same XML log sink the methods above use, under the
            // caller's title.
            Utils.LoggerXML(title, message);
        }
        #endregion

        #region FSE
        public string GetPatientSummary(int OwnerId, int UserId, int PatientId)
        {
            CartellaClinicaPaziente cc = new CartellaClinicaPaziente();
            cc.Tipo = TipoDocumento.CARTELLACLINICA;
            // DataCreazione takes local machine time, not UTC.
            cc.DataCreazione = DateTime.Now;

            // The regional doctor code is fetched once and is used only by GetPrestazioniExtra
            // below.
            string codiceRegionaleMedico = Utils.GetCodiceRegioneMedico(UserId);

            // Recupero l'assistito
            Paziente paziente = DAL.GetPaziente(PatientId);

            // Aggiungo il paziente ai parteciapnti
            Partecipante partecipanteAssistito = new Partecipante(RuoloPartecipazione.SOGGETTO, paziente);
            // The patient is the only participant added, in the SOGGETTO role.
            cc.Partecipanti.Add(partecipanteAssistito);

            // Diario Clinico - Riepilogo Clinico
            cc.AnamnesiGenerale = DAL.GetAnamnesiPersonale(OwnerId, UserId, PatientId);
            // This examination data is fetched once with the "H" argument and shared by the next
            // four sections, so they all come from the same single query.
            string datiEsameOb = DAL.GetDatiEsameOb(OwnerId, UserId, PatientId, "H");
            cc.AnamnesiFisiologica = DAL.GetAnamnesiFisiologica(OwnerId, UserId, PatientId, datiEsameOb);
            cc.AbitudiniDiVita = DAL.GetAbitudiniVita(OwnerId, UserId, PatientId, datiEsameOb);
            cc.AnamnesiNeonatale = DAL.GetAnamnesiNeonatale(OwnerId, UserId, PatientId, datiEsameOb);
            cc.AnamnesiGinecologica = DAL.GetAnamnesiGinecologica(OwnerId, UserId, PatientId, datiEsameOb);
            cc.Allergie = DAL.GetAllergie(OwnerId, UserId, PatientId);
            cc.ListaProblemi = DAL.GetListaProblemi(OwnerId, UserId, PatientId, false);
            cc.Accertamenti = DAL.GetAccertamenti(OwnerId, UserId, PatientId);
            cc.FarmacoTerapie = DAL.GetFarmacoTerapie(OwnerId, UserId, PatientId, false);
            cc.Monitoraggio = DAL.GetMonitoraggio(OwnerId, UserId, PatientId);
            // default(DateTime) is DateTime.MinValue and is passed as both date bounds here and in
            // the prescription queries below; how that range is read depends on the DAL.
            cc.Vaccinazioni = DAL.GetVaccinazioniAssistito(OwnerId, UserId, PatientId, default(DateTime), default(DateTime));

            // Prescrizioni Cliniche
            cc.Visite = DAL.GetAccessiAssistito(OwnerId, UserId, PatientId, default(DateTime), default(DateTime));
            cc.PrescrizioniFarmaceutiche = DAL.GetPrescrizioniFarmaceutiche(OwnerId, UserId, PatientId, default(DateTime), default(DateTime));
            cc.PrescrizioniSpecialistiche = DAL.GetPrescrizioniSpecialistiche(OwnerId, UserId, PatientId, default(DateTime), default(DateTime));
            cc.PrescrizioniLibere = DAL.GetPrescrizioniLibere(OwnerId, UserId, PatientId, default(DateTime), default(DateTime));
            cc.PrestazioniExtra = DAL.GetPrestazioniExtra(OwnerId, UserId, PatientId, codiceRegionaleMedico, default(DateTime), default(DateTime));

            // Amministrative
            cc.CertificatiINPS = DAL.GetCertificatiINPS(OwnerId, UserId, PatientId);
            cc.CertificatiINAIL = DAL.GetCertificatiINAIL(OwnerId, UserId, PatientId);
            cc.AltriCertificati = DAL.GetAltriCertificati(OwnerId, UserId, PatientId);
            
            // Serializzo la cartella
            string ret = cc.ToXmlString();
            if (ret != null) Utils.LoggerXML("GetPatientSummary", ret);
            // A null serialization becomes an empty string, so callers always receive a non-null
            // string.
            return ret == null ? string.Empty : ret;
        }
        #endregion
    }
}
